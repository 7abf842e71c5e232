/*
 * Groups exported plant entities by class name and turns the selected group into ElementMapping
 * rows that the list view shows, each with a Revit category, a position, a created flag and any
 * saved mapping. DisplayAllData fills RootListBox and _ListedEntities together, so a list index
 * picks the matching group. Changing the root selection runs ListCurrentItems, which builds a new
 * _ElementMappingCol through SetOneRootItems and GetNextDataSet and binds it to ElementListView.
 * The created state comes from two parallel lists in LINKo7CurrentGlobalVars._savedState,
 * PASSEDUIDS and PASSEDUIDS_ElementIds, matched by position. BrowseButton_Click can later fill
 * MappedTo on rows that are still unmapped, using family files found in a chosen folder.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Models;
using FenveLor.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using TextBox = System.Windows.Controls.TextBox;

namespace FenveLor.Views
{
    public partial class AutoMapperView : Window
    {
        List<ExportEntity> _AllExportEntities;
        /// <summary>
        /// One entity list per name in _names, in the same order as RootListBox items, so
        /// RootListBox.SelectedIndex indexes straight into it.
        /// </summary>
        List<List<ExportEntity>> _ListedEntities = new List<List<ExportEntity>>();
        AcadEntityExportedFile _AcadEntityExportedFile;
        Autodesk.Revit.DB.Document _doc;
        bool bExists;

        /// <summary>
        /// Holds the group being built while DisplayAllData runs, and afterwards the group picked
        /// in RootListBox that GetNextDataSet reads from.
        /// </summary>
        List<ExportEntity> _CurrentDisplayedEntity;
        ElementMapping _Selecteditm;
        /// <summary>
        /// Rows bound to ElementListView. ListCurrentItems replaces it on each root selection, and
        /// it stays null until the first one.
        /// </summary>
        List<ElementMapping> _ElementMappingCol;
        List<string> _names;
        /// <summary>
        /// Saved mappings, matched to rows by _MappingUID in GetNextDataSet.
        /// </summary>
        List<MapperObject> _MapperObjectCollection = new List<MapperObject>();

        /// <summary>
        /// Keeps references to the caller's lists and document. Nothing is listed until
        /// DisplayAllData runs.
        /// </summary>
        public AutoMapperView(List<ExportEntity> AllExportEntities, List<string> names, AcadEntityExportedFile acadEntityExportedFile, Autodesk.Revit.DB.Document doc, List<MapperObject> mapperObjectCollection)
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PlantPro3D] Auto Mapper";
            _AllExportEntities = AllExportEntities;
            _AcadEntityExportedFile = acadEntityExportedFile;
            _doc = doc;
            _MapperObjectCollection = mapperObjectCollection;
            _names = names;
        }

        /// <summary>
        /// Leaves _doc null, so DisplayAllData returns at once for a window built this way.
        /// </summary>
        public AutoMapperView()
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
        }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds the root list and its parallel groups from _names, then refills
        /// LINKo7GV.PipeSizes from the document's pipe segments. Any exception is swallowed, so a
        /// failure part way can leave the lists only partly filled.
        /// </summary>
        private void DisplayAllData()
        {
            try
            {
                if (_doc == null)
                    return;

                // Both are cleared together so that their indices stay aligned.
                _ListedEntities.Clear();
                RootListBox.Items.Clear();
                foreach (string s in _names)
                {
                    // A new list for each name, so that groups never share storage.
                    _CurrentDisplayedEntity = new List<ExportEntity>();
                    RootListBox.Items.Add(s);
                    // TALRINO files carry their own data collection and are read from it instead of
                    // from _AllExportEntities.
                    if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
                    {
                        foreach (TALRINOData talrinoData in _AcadEntityExportedFile._TALRINODatadataCol)
                        {
                            if (s.Equals(talrinoData.Category))
                            {
                                AcadEntityData acadEntityData = new AcadEntityData();
                                List<List<StringCollection>> Faces = new List<List<StringCollection>>();
                                ExportedPartData exportedPartData = new ExportedPartData();
                                // Pairs each property name with the value at the same index as
                                // "Name=Value", so PropValues must have at least as many entries
                                // as PropNames.
                                for (int i = 0; i < talrinoData.PropNames.Count; i++)
                                {
                                    exportedPartData.PropNames.Add(talrinoData.PropNames[i] + "=" + talrinoData.PropValues[i]);
                                }
                                exportedPartData.PnPClassName = "TALRINO";
                                exportedPartData.Ports.Add(talrinoData.StartPt);
                                exportedPartData.Ports.Add(talrinoData.EndPt);
                                foreach (List<PointXYZ> PointList in talrinoData._Facepoints)
                                {
                                    List<StringCollection> Coll = new List<StringCollection>();
                                    foreach (PointXYZ pt in PointList)
                                    {
                                        StringCollection strCollection = new StringCollection();
                                        // Divides millimetres by 304.8 to get feet, for example
                                        // 3048 becomes 10. ToString uses the current culture for
                                        // the decimal separator.
                                        string val = (pt.x / 304.8).ToString();
                                        strCollection.Add(val);
                                        val = (pt.y / 304.8).ToString();
                                        strCollection.Add(val);
                                        val = (pt.z / 304.8).ToString();
                                        strCollection.Add(val);
                                        Coll.Add(strCollection);
                                    }
                                    Faces.Add(Coll);
                                }
                                acadEntityData.DisplayedName = talrinoData.PureRole;
                                acadEntityData.Discription = "TALRINO";
                                acadEntityData._plant = exportedPartData;
                                acadEntityData.objData5 = Faces;
                            }
                        }

                        // Each name adds exactly one list in both branches, which keeps
                        // _ListedEntities aligned with RootListBox.
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                    else
                    {
                        // Non-TALRINO entities are grouped by an exact, case-sensitive match of
                        // PnPClass against the class name.
                        foreach (ExportEntity ee in _AllExportEntities)
                        {
                            if (s.Equals(ee.PnPClass))
                                _CurrentDisplayedEntity.Add(ee);
                        }
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                }

                // Setting SelectedIndex raises SelectionChanged, which lists the first group
                // straight away.
                if (RootListBox.Items.Count > 0)
                    RootListBox.SelectedIndex = 0;

                // Collects the nominal diameters of every size on every pipe Segment in _doc. A
                // segment whose GetSizes throws is skipped without stopping the rest.
                LINKo7GV.PipeSizes.Clear();
                FilteredElementCollector col = new FilteredElementCollector(_doc);
                col.OfClass(typeof(Segment));
                HashSet<string> DiameterHeirarchy = new HashSet<string>();
                foreach (Element e in col)
                {
                    Segment Segm = (Segment)e;

                    try
                    {
                        IList<MEPSize> Sizes = Segm.GetSizes();
                        foreach (MEPSize size in Sizes)
                        {
                            LINKo7GV.PipeSizes.Add(size.NominalDiameter);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lists the .RFA files in a chosen folder. For each one it reads a same-named .txt file
        /// and maps any unmapped row whose ElementType equals a type name from that file.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string fileName = "";
            FilesList.Items.Clear();
            FolderBrowserDialog folderDlg = new FolderBrowserDialog();
            string s = "";
            // Starts the dialog at the folder saved from the last successful browse, if the
            // registry has one.
            if (GeneralUtils.ReadFromRegistry("ImportDirectory", "LastMapPath", ref s))
            {
                folderDlg.SelectedPath = s;
            }
            if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FolderName.Text = fileName = folderDlg.SelectedPath;
                GeneralUtils.WriteToRegistry("ImportDirectory", "LastMapPath", fileName);
                // Directory.GetFiles without a search option reads only the top level of the
                // folder.
                string[] files = Directory.GetFiles(fileName);
                foreach (string fileName1 in files)
                {
                    // Compares in upper case, so ".rfa" and ".Rfa" also match.
                    if (Path.GetExtension(fileName1).ToUpper().Equals(".RFA"))
                    {
                        string onlyName = Path.GetFileName(fileName1);
                        FilesList.Items.Add(onlyName);
                        List<string> Lines = new List<string>();
                        // The family's type list is expected beside it, for example Valve.rfa with
                        // Valve.txt.
                        string changeddata = Path.GetDirectoryName(fileName1) + "\\" + Path.GetFileNameWithoutExtension(fileName1) + ".txt";
                        List<string> FamilyTypes = new List<string>();
                        if (File.Exists(changeddata))
                        {
                            string[] lines = File.ReadAllLines(changeddata);
                            int i = 0;
                            foreach (string sLine in lines)
                            {
                                // The first line is skipped as a header.
                                if (i == 0)
                                {
                                    i++;
                                }
                                else
                                {
                                    Lines.Add(sLine);

                                    // Takes the text before the first comma as the type name.
                                    // Lines with no comma, or starting with a comma, give no type.
                                    int index = sLine.IndexOf(",");
                                    if (index > 0)
                                    {
                                        string s1 = sLine.Substring(0, index);
                                        string s11 = "";
                                        s11 = s1;
                                        // Removes every quote and then adds one at the end. For
                                        // example, a field "6" becomes 6 followed by a quote.
                                        if (s1.IndexOf("\"") >= 0)
                                        {
                                            s11 = s1.Replace("\"", "");
                                            FamilyTypes.Add(s11 + "\"");
                                        }
                                        else
                                            FamilyTypes.Add(s11);
                                    }
                                }
                            }
                        }

                        // With no rows listed yet, the files are still shown but nothing is
                        // mapped.
                        if (_ElementMappingCol == null)
                            continue;
                        foreach (string familyType in FamilyTypes)
                        {
                            foreach (ElementMapping existingItm in _ElementMappingCol)
                            {
                                // Only blank rows are filled, so when several files hold the same
                                // type name, the first file read keeps the mapping. The name
                                // comparison ignores case.
                                if (existingItm.MappedTo.Trim().Length <= 0)
                                {
                                    if (existingItm.ElementType.ToUpper().Equals(familyType.ToUpper()))
                                    {
                                        existingItm.MappedTo = familyType;
                                        existingItm.FilePath = fileName1;
                                    }
                                }
                            }
                        }
                    }
                }
                // Set to null first because the same list instance is bound again, which makes the
                // view show the changed MappedTo values.
                ElementListView.ItemsSource = null;
                ElementListView.ItemsSource = _ElementMappingCol;
            }
        }

        private void AutoMapButon_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MapButton_Click(object sender, RoutedEventArgs e)
        {
        }

        bool bCheckExists = false;

        /// <summary>
        /// Walks PASSEDUIDS and PASSEDUIDS_ElementIds side by side by position. It returns true
        /// only when a matching UID's element id still resolves to an element in LINKo7GV.Doc.
        /// Lookups that throw are ignored and the search goes on to later entries with the same
        /// UID. It also sets bExists.
        /// </summary>
        bool ElementExists(string s)
        {
            bExists = false;
            int i = 0;
            foreach (string s1 in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                if (s.Equals(s1) && LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > i)
                {
                    ElementId elementid = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[i];
                    try
                    {
                        Element ele = LINKo7GV.Doc.GetElement(elementid);
                        if (ele != null)
                        {
                            bExists = true;
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }
                i++;
            }
            return false;
        }

        /// <summary>
        /// Publishes the selected row to LINKo7GV._Selecteditm so other code can read it.
        /// </summary>
        private void SetCurrentItem()
        {
            try
            {
                _Selecteditm = ElementListView.SelectedItem as ElementMapping;
                if (_Selecteditm == null)
                    return;
                LINKo7GV._Selecteditm = _Selecteditm;
                int iIndex = ElementListView.SelectedIndex;
                if (iIndex < 0)
                    return;
                if (_CurrentDisplayedEntity.Count <= iIndex)
                    return;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one ElementMapping per entity in _CurrentDisplayedEntity and appends it to
        /// _ElementMappingCol, which must already exist. iMode filters the rows: 1 keeps only
        /// created ones, 2 only uncreated, 3 only mapped, 4 only unmapped, and any other value
        /// keeps all. It returns false only when progressView.Update returns true. An exception
        /// skips just that entity.
        /// </summary>
        bool GetNextDataSet(ProgressBarView progressView, bool ShowProgress, int iMode)
        {
            // Counts only the rows that pass the filter, so it is both the progress value and the
            // row's Index in _ElementMappingCol.
            int i = 0;
            foreach (ExportEntity ee in _CurrentDisplayedEntity)
            {
                try
                {
                    ElementMapping Eme = new ElementMapping();

                    if (ee.Description.Length > 0)
                        Eme.ErrorMessage = ee.ErrorMessage;

                    if (ee.DisplayName.Equals("TALRINO"))
                    {
                        XYZ StartPt = XYZ.Zero;
                        XYZ EndPt = XYZ.Zero;
                        CEBase curve = ee._Curve;
                        List<PointXYZ> allpts = new List<PointXYZ>();
                        if (allpts.Count > 1 && allpts[0] != null && allpts[1] != null)
                        {
                            try
                            {
                                double z1 = allpts[0].z;
                                double z2 = allpts[1].z;
                                Eme.ElementType = "Beam";
                                Eme.iCategory = BuiltInCategory.OST_StructuralFraming;
                                if (Math.Abs(z1 - z2) > 1)
                                {
                                    Eme.ElementType = "Column";
                                    Eme.iCategory = BuiltInCategory.OST_StructuralColumns;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }

                    // While bCheckExists is false, entities whose element still exists are listed
                    // anyway.
                    if (ee._Curve.UId.Trim().Length > 0)
                    {
                        if (ElementExists(ee._Curve.UId))
                        {
                            if (bCheckExists)
                                continue;
                        }
                    }

                    Eme.ExportEnt = ee;
                    if (ee.Description.Length > 0)
                        Eme.Description = ee.Description;
                    else
                        Eme.Description = ee.Description;

                    Eme.RED = ee._Curve.Red;
                    Eme.GREEN = ee._Curve.Green;
                    Eme.BLUE = ee._Curve.Blue;
                    // Overwrites any ElementType set above with Type followed by Units.
                    Eme.ElementType = ee.Type + ee.Units;
                    PointXYZ Position = ee._Curve.Position;
                    // With no stored position, one is taken from the curve by entity type. Solid3D
                    // and PID get a new PointXYZ, and any other type with no position is dropped
                    // at the next check.
                    if (Position == null)
                    {
                        if (ee._ExportedEntityType == ExportedEntityType.Arc)
                        {
                            CEArc arc = (CEArc)ee._Curve;
                            Position = arc.Pt3;
                        }
                        else if (ee._ExportedEntityType == ExportedEntityType.Line)
                        {
                            CELine line = (CELine)ee._Curve;
                            Position = line.StartPt;
                        }
                        else if (ee._ExportedEntityType == ExportedEntityType.Circle)
                        {
                            CECircle circle = (CECircle)ee._Curve;
                            Position = circle.Position;
                        }
                        else if (ee._ExportedEntityType == ExportedEntityType.Ellipse)
                        {
                            CEEllipse ellipse = (CEEllipse)ee._Curve;
                            Position = ellipse.Position;
                        }
                        else if (ee._ExportedEntityType == ExportedEntityType.Solid3D)
                        {
                            CESolid3D solid3d = (CESolid3D)ee._Curve;
                            Position = new PointXYZ();
                        }
                        else if (ee._ExportedEntityType == ExportedEntityType.PID)
                        {
                            CEPID pid = (CEPID)ee._Curve;
                            Position = new PointXYZ();
                        }
                    }
                    if (Position == null)
                        continue;
                    // Stored as "x,y,z" text with culture-dependent number formatting.
                    Eme.Position = Position.x + "," + Position.y + "," + Position.z;
                    if (ShowProgress)
                    {
                        if (progressView.Update(i))
                            return false;
                    }

                    // Built as PnPClass-DisplayName-Type. For example, "Pipe", "Valve" and "Gate"
                    // give "Pipe-Valve-Gate". The first saved mapping with an equal key is copied.
                    Eme._MappingUID = Eme.ExportEnt.PnPClass + "-" + Eme.ExportEnt.DisplayName + "-" + Eme.ExportEnt.Type;
                    foreach (MapperObject mapperObject in _MapperObjectCollection)
                    {
                        if (Eme._MappingUID.Equals(mapperObject._MappingUID))
                        {
                            Eme.MappedTo = mapperObject.MappedTo;
                            Eme.FilePath = mapperObject.FilePath;
                            Eme.FamilyName = mapperObject.FamilyName;
                            Eme.TypeName = mapperObject.TypeName;
                            Eme.EleType = mapperObject.EleType;
                            break;
                        }
                    }


                    Eme.bCreated = false;
                    Eme.UID = ee._Curve.UId;
                    int j = 0;
                    // A row is created when its UID is in PASSEDUIDS. Its ElementId comes from the
                    // same position in PASSEDUIDS_ElementIds.
                    foreach (string s in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
                    {
                        if (Eme.UID.Equals(s))
                        {
                            Eme.FillColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                            Eme.bCreated = true;
                            Eme.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[j];
                            break;
                        }
                        j++;
                    }

                    if (iMode == 1)
                    {
                        if (!Eme.bCreated)
                            continue;
                    }
                    else if (iMode == 2)
                    {
                        if (Eme.bCreated)
                            continue;
                    }
                    else if (iMode == 3)
                    {
                        if (Eme.MappedTo.Length == 0)
                            continue;
                    }
                    else if (iMode == 4)
                    {
                        if (Eme.MappedTo.Length > 0)
                            continue;
                    }

                    Eme.Index = i;
                    i++;
                    // Chooses the Revit category from the entity type. Types that no branch
                    // handles get INVALID.
                    if (ee._ExportedEntityType == ExportedEntityType.Equipment)
                        Eme.iCategory = BuiltInCategory.OST_MechanicalEquipment;
                    else if (ee._ExportedEntityType == ExportedEntityType.Pipe)
                        Eme.iCategory = BuiltInCategory.OST_PipeCurves;
                    else if (ee._ExportedEntityType == ExportedEntityType.PipeSupport)
                        Eme.iCategory = BuiltInCategory.OST_StructuralColumns;
                    else if (ee._ExportedEntityType == ExportedEntityType.PipeFitting)
                    {
                        Eme.iCategory = BuiltInCategory.OST_PipeFitting;
                        // Needs an exact, case-sensitive display name of "Valve"; otherwise the
                        // row stays a pipe fitting.
                        if (Eme.ExportEnt.DisplayName.Equals("Valve"))
                            Eme.iCategory = BuiltInCategory.OST_PipeAccessory;
                    }
                    else if (ee._ExportedEntityType == ExportedEntityType.PlntFooting)
                        Eme.iCategory = BuiltInCategory.OST_StructuralFoundation;
                    else if (ee._ExportedEntityType == ExportedEntityType.PlntSteelEntity)
                    {
                        // Checks in order GRATING, RAIL, STAIR, LADDER, ignoring case, and the
                        // first hit wins. For example, "Handrail" gives OST_RailingSystem. With no
                        // hit, the category set earlier is kept.
                        if (ee.DisplayName.ToUpper().Contains("GRATING"))
                            Eme.iCategory = BuiltInCategory.OST_StairsRailing;
                        else if (ee.DisplayName.ToUpper().Contains("RAIL"))
                            Eme.iCategory = BuiltInCategory.OST_RailingSystem;
                        else if (ee.DisplayName.ToUpper().Contains("STAIR"))
                            Eme.iCategory = BuiltInCategory.OST_Stairs;
                        else if (ee.DisplayName.ToUpper().Contains("LADDER"))
                            Eme.iCategory = BuiltInCategory.OST_StairsRailingRail;
                        Eme.Description = ee.Description;
                    }
                    else if (ee._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
                    {
                        double JustInCase = 0F;
                        BuiltInCategory iCash = BuiltInCategory.INVALID;
                        XYZ StartPt = XYZ.Zero;
                        XYZ EndPt = XYZ.Zero;

                        // Takes the category only when the helper reports success. Otherwise the
                        // category set earlier is kept.
                        if (GeneralUtils.SetStructuralGemoetrydata(Eme, ref JustInCase, ref StartPt, ref EndPt, ref iCash))
                            Eme.iCategory = iCash;
                    }
                    else
                        Eme.iCategory = BuiltInCategory.INVALID;

                    _ElementMappingCol.Add(Eme);
                }
                catch
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Groups under 100 entities are processed without a progress bar. Larger ones show a
        /// ProgressBarView that is disposed when processing ends.
        /// </summary>
        bool SetOneRootItems(int iMode)
        {
            bool bDisplayComplete = true;
            if (_CurrentDisplayedEntity.Count < 100)
                bDisplayComplete = GetNextDataSet(null, false, iMode);
            else
            {
                using (ProgressBarView progressView = new ProgressBarView("Collecting Data ...", _CurrentDisplayedEntity.Count))
                {
                    bDisplayComplete = GetNextDataSet(progressView, true, iMode);
                }
            }
            return bDisplayComplete;
        }

        /// <summary>
        /// Shows the group at RootListBox.SelectedIndex as a fresh set of rows. The list view is
        /// emptied first, so an out-of-range index leaves it blank.
        /// </summary>
        void ListCurrentItems(int iMode)
        {
            GeneralUtils.GetAllImportedEntities();
            ElementListView.ItemsSource = null;
            int iIndex = RootListBox.SelectedIndex;
            if (iIndex < 0)
                return;
            if (_ListedEntities.Count <= iIndex)
                return;
            _CurrentDisplayedEntity = _ListedEntities[iIndex];
            _ElementMappingCol = new List<ElementMapping>();

            // The result is ignored, so rows gathered before the progress stop are still bound.
            SetOneRootItems(iMode);
            ElementListView.ItemsSource = _ElementMappingCol;
        }

        /// <summary>
        /// Always lists in mode 0, with no filtering.
        /// </summary>
        private void RootListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (RootListBox.SelectedIndex < 0)
                return;
            ListCurrentItems(0);
        }

        private void RootListBox_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void RootListBox_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void ElementListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        private void ElementListView_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        private void ElementListView_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
    }
}
