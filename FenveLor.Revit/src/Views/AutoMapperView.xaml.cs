/*
 * Builds a Revit mapping window for exported entities. The entities are grouped by category name:
 * each entry in RootListBox has one entity list in _ListedEntities at the same index. Selecting a
 * category makes its list _CurrentDisplayedEntity. GetNextDataSet then turns each of those
 * entities into an ElementMapping row in _ElementMappingCol, which is bound to ElementListView.
 * Each row takes its mapping from the saved MapperObjects, its created state from the saved UIDs,
 * and a Revit category from the entity type. Browsing to a folder of .rfa files with matching .txt
 * files fills in MappedTo and FilePath for rows that are still unmapped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Revit.DB;
using FenveLor.HelperClasses;
using FenveLor.Models;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for AutoMapperView.xaml
    /// </summary>
    public partial class AutoMapperView : Window
    {
        /// <summary>
        /// Stores the inputs for later use: names become the RootListBox entries, and
        /// mapperObjectCollection supplies earlier mappings that GetNextDataSet matches by
        /// _MappingUID.
        /// </summary>
        public AutoMapperView(List<ExportEntity> AllExportEntities, List<string> names, AcadEntityExportedFile acadEntityExportedFile, Document doc, List<MapperObject> mapperObjectCollection)
        {
            InitializeComponent();
            this.Icon = (ImageSource)LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PlantPro3D] Auto Mapper";
            _AllExportEntities = AllExportEntities;
            _AcadEntityExportedFile = acadEntityExportedFile;
            _doc = doc;
            _MapperObjectCollection = mapperObjectCollection;
            _names = names;
        }

        /// <summary>
        /// Sets only the icon, so _doc, _names and _AllExportEntities stay null; DisplayAllData
        /// then returns at once and ListCurrentItems finds no groups.
        /// </summary>
        public AutoMapperView()
        {
            InitializeComponent();
            this.Icon = (ImageSource)LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
        }

        /// <summary>
        /// One entity list per name, in the same order as RootListBox.Items, so a list box index
        /// selects its group in ListCurrentItems.
        /// </summary>
        List<List<ExportEntity>> _ListedEntities = new List<List<ExportEntity>>();
        List<MapperObject> _MapperObjectCollection = new List<MapperObject>();

        List<ExportEntity> _AllExportEntities;
        AcadEntityExportedFile _AcadEntityExportedFile;
        Autodesk.Revit.DB.Document _doc;
        /// <summary>
        /// Entities of the selected category, read by GetNextDataSet and SetCurrentItem; it is
        /// replaced for each name in DisplayAllData and on each selection in ListCurrentItems.
        /// </summary>
        List<ExportEntity> _CurrentDisplayedEntity;
        private void OKButton_Click_1(object sender, RoutedEventArgs e) { Close(); }


        private void Cancel_Click(object sender, RoutedEventArgs e) { Close(); }

        /// <summary>
        /// Rebuilds the category list and the entity groups, then reloads LINKo7GV.PipeSizes from
        /// the document's pipe segments. An exception abandons the remaining work without notice,
        /// which can leave the list box partly filled.
        /// </summary>
        void DisplayAllData()
        {
            try
            {
                if (_doc == null) return;
                // Both collections are cleared together so their indices stay aligned.
                _ListedEntities.Clear();
                RootListBox.Items.Clear();
                foreach (string name in _names)
                {
                    _CurrentDisplayedEntity = new List<ExportEntity>();
                    // The name is added before its group is built, and each branch below adds
                    // exactly one list, so the counts of names and groups stay equal.
                    RootListBox.Items.Add(name);

                    // for TALRINO, getting list form _DataCol, Creating Dummy AcadEntityDataEx and adding details.
                    if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
                    {
                        foreach (var DatData in _AcadEntityExportedFile._TALRINODatadataCol)
                        {
                            if (name.Equals(DatData.Category))
                            {
                                AcadEntityData acadEntityData_DUMMY_TALRINO_ = new AcadEntityData();
                                List<List<StringCollection>> objData5 = new List<List<StringCollection>>();
                                ExportedPartData plant = new ExportedPartData();

                                // Each property becomes "name=value"; for example "Size" and "100"
                                // give "Size=100". Index i reads both lists, so PropValues needs
                                // at least as many items as PropNames, or the outer catch ends the
                                // whole rebuild.
                                for (int i = 0; i < DatData.PropNames.Count; i++)
                                    plant.PropNames.Add(DatData.PropNames[i] + '=' + DatData.PropValues[i]);

                                plant.PnPClassName = "TALRINO";
                                // Start point goes in first and end point second, so port order
                                // follows the record's direction.
                                plant.Ports.Add(DatData.StartPt);
                                plant.Ports.Add(DatData.EndPt);
                                // Each face becomes a list of points, and each point a three-item
                                // StringCollection of x, y and z, each divided by 304.8 and
                                // converted with the current culture; for example, x = 609.6 gives
                                // "2".
                                foreach (var list in DatData._Facepoints)
                                {
                                    List<StringCollection> x_FullDatFace = new List<StringCollection>();
                                    foreach (var point in list)
                                    {
                                        StringCollection one = new StringCollection();
                                        string str = (point.x / 304.8).ToString();
                                        one.Add(str);
                                        str = (point.y / 304.8).ToString();
                                        one.Add(str);
                                        str = (point.z / 304.8).ToString();
                                        one.Add(str);
                                        x_FullDatFace.Add(one);
                                    }
                                    objData5.Add(x_FullDatFace);
                                }

                                acadEntityData_DUMMY_TALRINO_.DisplayedName = DatData.PureRole;
                                acadEntityData_DUMMY_TALRINO_.Discription = "TALRINO";
                                acadEntityData_DUMMY_TALRINO_._plant = plant;
                                acadEntityData_DUMMY_TALRINO_.objData5 = objData5;
                            }
                        }
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                    else
                    {
                        // Matching on PnPClass is exact and case-sensitive; if the same name
                        // appears twice in _names, the same entities form two groups.
                        foreach (ExportEntity export_ent in _AllExportEntities)
                        {
                            if (name.Equals(export_ent.PnPClass))
                            {
                                _CurrentDisplayedEntity.Add(export_ent);
                            }
                        }
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }

                }

                // Selects the first category, if there is one, so a group is current as soon as
                // the list is filled.
                if (RootListBox.Items.Count > 0) RootListBox.SelectedIndex = 0;
                // Clears and refills the pipe sizes on every rebuild; every segment adds all of
                // its nominal diameters, so a size shared by several segments appears more than
                // once.
                LINKo7GV.PipeSizes.Clear();
                FilteredElementCollector CEs = new FilteredElementCollector(_doc);
                CEs.OfClass(typeof(Segment));

                foreach (Element element in CEs)
                {

                    Segment main = (Segment)element;
                    // The try is per segment, so one segment whose sizes cannot be read is skipped
                    // while the others are still collected.
                    try
                    {
                        foreach (MEPSize msize in main.GetSizes())
                        {
                            LINKo7GV.PipeSizes.Add(msize.NominalDiameter);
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


        private void Window_Loaded(object sender, RoutedEventArgs e) { this.Close(); }

        /// <summary>
        /// Lets the user pick a folder, starting at the path saved in the registry, and saves the
        /// choice back. It lists each .rfa file and reads its sibling .txt file to collect element
        /// type names. Rows whose MappedTo is blank and whose ElementType equals one of those
        /// names, ignoring case, receive that name and the .rfa path.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {

            String filename = "";
            // FilesList is emptied before the dialog opens, so cancelling leaves it empty.
            FilesList.Items.Clear();

            System.Windows.Forms.FolderBrowserDialog fldrDlg = new System.Windows.Forms.FolderBrowserDialog();
            String lastuseddirpath = "";
            if (GeneralUtils.ReadFromRegistry("ImportDirectory", "LastMapPath", ref lastuseddirpath))
            {
                fldrDlg.SelectedPath = lastuseddirpath;
            }

            if (fldrDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FolderName.Text = filename = fldrDlg.SelectedPath;
                GeneralUtils.WriteToRegistry("ImportDirectory", "LastMapPath", filename);
                String[] fileEntries = Directory.GetFiles(filename);
                foreach (string fileName in fileEntries)
                {

                    String extension = Path.GetExtension(fileName);
                    // The extension is compared in upper case, so both ".rfa" and ".RFA" qualify.
                    if (extension.ToUpper().Equals(".RFA"))
                    {

                        String justname = Path.GetFileName(fileName);
                        FilesList.Items.Add(justname);
                        List<string> mappingInfo = new List<string>();
                        // The sidecar file has the same folder and base name, with .txt in place
                        // of .rfa; for example, Pump.rfa pairs with Pump.txt.
                        String filepath = Path.GetDirectoryName(fileName) + "\\" + Path.GetFileNameWithoutExtension(fileName) + ".txt";
                        List<String> eletypesNames = new List<string>();
                        if (System.IO.File.Exists(filepath))
                        {

                            String[] lines = File.ReadAllLines(filepath);
                            int chk = 0;
                            foreach (String line in lines)
                            {
                                // The first line of the .txt file is skipped as a header; only the
                                // lines after it are read.
                                if (chk == 0)
                                {
                                    chk++;
                                    continue;
                                }

                                mappingInfo.Add(line);
                                // Only the text before the first comma counts as the type name; a
                                // line that has no comma or starts with one adds nothing to the
                                // names, though it is still added to mappingInfo.
                                int indx = line.IndexOf(",");
                                if (indx > 0)
                                {
                                    String appnd = line.Substring(0, indx);
                                    String name = "";
                                    name = appnd;
                                    // Every double quote is removed and one is appended at the
                                    // end; for example, the field "6""" loses its four quotes to
                                    // give 6, and then becomes 6".
                                    if (appnd.IndexOf("\"") >= 0)
                                    {
                                        name = appnd.Replace("\"", "");
                                        eletypesNames.Add(name + '\"');
                                    }
                                    else
                                        eletypesNames.Add(name);
                                }
                            }
                        }
                        foreach (String elep in eletypesNames)
                        {
                            // Only rows whose MappedTo is still blank are filled, so an earlier
                            // match is never overwritten; when two families list the same type,
                            // the first .rfa in GetFiles order wins.
                            foreach (ElementMapping m in _ElementMappingCol)
                            {
                                if (m.MappedTo.Trim().Length <= 0)
                                {
                                    if (m.ElementType.ToUpper().Equals(elep.ToUpper()))
                                    {
                                        m.MappedTo = elep;
                                        m.FilePath = fileName;
                                    }
                                }
                            }
                        }
                    }
                }
                // The source is reset to null and then set again so the ListView re-reads the
                // plain List, which raises no change notifications of its own.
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

        bool bExists = false;
        bool bCheckExists = false;
        private List<String> _names;
        /// <summary>
        /// Finds s in PASSEDUIDS and reads the ElementId at the same position in the parallel
        /// PASSEDUIDS_ElementIds. It returns true only if that id still resolves to an element in
        /// LINKo7GV.Doc. A match whose id is out of range, missing or throwing keeps the scan going
        /// to later duplicates, and bExists mirrors the result.
        /// </summary>
        private bool ElementExists(string s)
        {
            bExists = false;
            int indx = 0;
            foreach (string str in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                // The Count check guards against the id list being shorter than the UID list.
                if (s.Equals(str) && LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > indx)
                {

                    ElementId eid = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[indx];
                    try
                    {
                        if (LINKo7GV.Doc.GetElement(eid) != null)
                        {
                            bExists = true;
                            return true;
                        }
                    }
                    catch { }
                }
                indx++;
            }
            return false;
        }
        ElementMapping _Selecteditm = null;

        /// <summary>
        /// Records the selected row in _Selecteditm and in LINKo7GV._Selecteditm, and leaves early
        /// when there is no selection or the index is out of range; all exceptions are swallowed.
        /// </summary>
        private void SetCurrentItem()
        {
            try
            {
                _Selecteditm = ElementListView.SelectedItem as ElementMapping;
                if (_Selecteditm == null) return;
                LINKo7GV._Selecteditm = _Selecteditm;
                int ind = ElementListView.SelectedIndex;
                if (ind < 0) return;
                if (_CurrentDisplayedEntity.Count <= ind) return;
                if (_Selecteditm.Description.Equals("TALRINO"))
                {
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Appends one ElementMapping to _ElementMappingCol for each entity in
        /// _CurrentDisplayedEntity. iMode 1 keeps only created rows, 2 only rows not yet created, 3
        /// only mapped rows and 4 only unmapped rows; any other value keeps all rows. It returns
        /// false only when progressView.Update returns true, which stops the loop, and otherwise
        /// returns true. An entity that throws is dropped by the catch.
        /// </summary>
        bool GetNextDataSet( ProgressBarView progressView, bool ShowProgress, int iMode)
        {
            // Counts only the rows that are kept: if A is kept, B is filtered out and C is kept, A
            // gets Index 0 and C gets Index 1. The same counter is passed to the progress view.
            int index = 0;
            foreach (ExportEntity export_Ent in _CurrentDisplayedEntity)
            {
                try
                {
                    ElementMapping emap = new ElementMapping();
                    if (export_Ent.Description.Length > 0) emap.ErrorMessage = export_Ent.ErrorMessage;
                    if (export_Ent.DisplayName.Equals("TALRINO"))
                    {
                        List<PointXYZ> pts = new List<PointXYZ>();

                        if (pts.Count > 1 && pts[0] != null && pts[1] != null)
                        {
                            try
                            {
                                double start = (pts[0].z);
                                double end = (pts[1].z);
                                emap.ElementType = "Beam";
                                emap.iCategory = BuiltInCategory.OST_StructuralFraming;
                                if (Math.Abs(start - end) > 1)
                                {
                                    emap.ElementType = "Column";
                                    emap.iCategory = BuiltInCategory.OST_StructuralColumns;
                                }
                            }
                            catch (Exception)
                            {
                            }

                        }


                    }
                    // ElementExists runs first, but an entity is skipped only when bCheckExists is
                    // also set.
                    if (export_Ent._Curve.UId.Trim().Length > 0)
                    {
                        if (ElementExists(export_Ent._Curve.UId) && bCheckExists) continue;
                    }

                    emap.ExportEnt = export_Ent;
                    if (export_Ent.Description.Length > 0) emap.Description = export_Ent.Description;
                    else emap.Description = export_Ent.Description;

                    emap.RED = export_Ent._Curve.Red;
                    emap.GREEN = export_Ent._Curve.Green;
                    emap.BLUE = export_Ent._Curve.Blue;
                    // Overwrites any type set above with Type followed directly by Units; for
                    // example, "100" and "mm" give "100mm".
                    emap.ElementType = export_Ent.Type + export_Ent.Units;
                    // When the curve has no position, a fallback is chosen from the entity type:
                    // Pt3 for arcs, StartPt for lines, Position for circles and ellipses, and a
                    // new PointXYZ for solids and PID entities. Any other type keeps null and is
                    // skipped below. A cast whose type does not match _ExportedEntityType throws,
                    // and the catch drops the entity.
                    PointXYZ pos = export_Ent._Curve.Position;
                    if (pos == null)
                    {
                        if (export_Ent._ExportedEntityType == ExportedEntityType.Arc)
                        {
                            CEArc arc = (CEArc)export_Ent._Curve;
                            pos = arc.Pt3;
                        }
                        else if (export_Ent._ExportedEntityType == ExportedEntityType.Line)
                        {
                            CELine line = (CELine)export_Ent._Curve;
                            pos = line.StartPt;
                        }
                        else if (export_Ent._ExportedEntityType == ExportedEntityType.Circle)
                        {
                            CECircle cir = (CECircle)export_Ent._Curve;
                            pos = cir.Position;
                        }
                        else if (export_Ent._ExportedEntityType == ExportedEntityType.Ellipse)
                        {
                            CEEllipse elp = (CEEllipse)export_Ent._Curve;
                            pos = elp.Position;
                        }
                        else if (export_Ent._ExportedEntityType == ExportedEntityType.Solid3D)
                        {
                            CESolid3D sld = (CESolid3D)export_Ent._Curve;
                            pos = new PointXYZ();
                        }
                        else if (export_Ent._ExportedEntityType == ExportedEntityType.PID)
                        {
                            CEPID pid = (CEPID)export_Ent._Curve;
                            pos = new PointXYZ();
                        }
                    }
                    if (pos == null) continue;
                    // The position is stored as text in the form "x,y,z" with default formatting;
                    // for example, "1.5,2,0".
                    emap.Position = pos.x + "," + pos.y + "," + pos.z;
                    if (ShowProgress && progressView.Update(index) == true) return false;

                    // The key joins PnPClass, DisplayName and Type with hyphens; for example,
                    // "Pipe", "Pipe" and "100" give "Pipe-Pipe-100". Entities with the same three
                    // values share one saved mapping, and the first matching MapperObject wins.
                    emap._MappingUID = emap.ExportEnt.PnPClass + "-" + emap.ExportEnt.DisplayName + "-" + emap.ExportEnt.Type;

                    foreach (MapperObject m in _MapperObjectCollection)
                    {
                        if (emap._MappingUID.Equals(m._MappingUID))
                        {
                            emap.MappedTo = m.MappedTo;
                            emap.FilePath = m.FilePath;
                            emap.FamilyName = m.FamilyName;
                            emap.TypeName = m.TypeName;
                            emap.EleType = m.EleType;
                            break;
                        }
                    }
                    // The first position where the UID equals a PASSEDUIDS entry gives the
                    // ElementId, and the row is painted green. Unlike ElementExists, there is no
                    // bounds check here, so an index beyond PASSEDUIDS_ElementIds throws and the
                    // entity is dropped.
                    emap.bCreated = false;
                    emap.UID = export_Ent._Curve.UId;
                    int chk = 0;
                    foreach (string s in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
                    {
                        if (emap.UID.Equals(s))
                        {
                            emap.FillColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Green);
                            emap.bCreated = true; emap.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[chk];
                            break;
                        }
                        chk++;
                    }
                    // The filter runs after the created state and the saved mapping are known,
                    // because modes 1 to 4 depend on bCreated and MappedTo.
                    if (iMode == 1) { if (emap.bCreated == false) continue; } else if (iMode == 2) { if (emap.bCreated == true) continue; }
                    else if (iMode == 3) { if (emap.MappedTo.Length <= 0) continue; }
                    else if (iMode == 4) { if (emap.MappedTo.Length > 0) continue; }

                    // Index is assigned only after filtering, so kept rows are numbered without
                    // gaps.
                    emap.Index = index++;
                    if (export_Ent._ExportedEntityType == ExportedEntityType.Equipment)
                    {
                        emap.iCategory = BuiltInCategory.OST_MechanicalEquipment;
                    }

                    else if (export_Ent._ExportedEntityType == ExportedEntityType.Pipe)
                        emap.iCategory = BuiltInCategory.OST_PipeCurves;
                    else if (export_Ent._ExportedEntityType == ExportedEntityType.PipeSupport)
                        emap.iCategory = BuiltInCategory.OST_StructuralColumns;
                    else if (export_Ent._ExportedEntityType == ExportedEntityType.PipeFitting)
                    {
                        emap.iCategory = BuiltInCategory.OST_PipeFitting;
                        // A pipe fitting whose DisplayName is exactly "Valve" becomes a pipe
                        // accessory instead of a fitting.
                        if (emap.ExportEnt.DisplayName.Equals("Valve"))
                            emap.iCategory = BuiltInCategory.OST_PipeAccessory;
                    }
                    else if (export_Ent._ExportedEntityType == ExportedEntityType.PlntFooting)
                        emap.iCategory = BuiltInCategory.OST_StructuralFoundation;
                    else if (export_Ent._ExportedEntityType == ExportedEntityType.PlntSteelEntity)
                    {
                        // Keywords are tested in the order GRATING, RAIL, STAIR, LADDER, and the
                        // first match wins; "HANDRAIL STAIR" contains RAIL and takes that branch
                        // before STAIR. A name with none of these keywords leaves iCategory as the
                        // new row had it.
                        if (export_Ent.DisplayName.ToUpper().Contains("GRATING"))
                            emap.iCategory = BuiltInCategory.OST_StairsRailing;
                        else if (export_Ent.DisplayName.ToUpper().Contains("RAIL"))
                            emap.iCategory = (BuiltInCategory)(-2000175);
                        else if (export_Ent.DisplayName.ToUpper().Contains("STAIR"))
                            emap.iCategory = BuiltInCategory.OST_Stairs;
                        else if (export_Ent.DisplayName.ToUpper().Contains("LADDER"))
                            emap.iCategory = (BuiltInCategory)(-2000128);
                        emap.Description = export_Ent.Description;
                    }
                    else if (export_Ent._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
                    {
                        double targWidth = 0;
                        BuiltInCategory targCat = BuiltInCategory.INVALID;
                        XYZ targPos = XYZ.Zero, targNorm = XYZ.Zero;
                        // The helper fills targCat through a ref parameter; the category is used
                        // only when the helper returns true, and the width, position and normal
                        // are not used here.
                        if (GeneralUtils.SetStructuralGemoetrydata(emap, ref targWidth, ref targPos, ref targNorm, ref targCat))
                        {
                            emap.iCategory = targCat;
                        }
                    }
                    else
                        emap.iCategory = BuiltInCategory.INVALID;
                    // The row joins the shared collection; ListCurrentItems replaces that
                    // collection with a new list before each rebuild.
                    _ElementMappingCol.Add(emap);
                }
                catch
                {
                }
            }
            return true;
        }

        /// <summary>
        /// Under 100 entities the rows are collected without a progress window; at 100 or more, a
        /// ProgressBarView sized to the count is shown and disposed when collection ends. For
        /// example, 99 entities show no bar and 100 do.
        /// </summary>
        bool SetOneRootItems(int iMode)
        {
            bool bOk = true;
            if (_CurrentDisplayedEntity.Count < 100)
            {
                bOk = GetNextDataSet(null, false, iMode);
            }
            else
            {
                using (ProgressBarView progressView = new ProgressBarView("Collecting Data ...", _CurrentDisplayedEntity.Count))
                {
                    bOk = GetNextDataSet(progressView, true, iMode);
                }
            }
            return bOk;

        }

        /// <summary>
        /// Calls GeneralUtils.GetAllImportedEntities, clears the binding, makes the group at the
        /// selected index current, and rebuilds the rows into a new list that is then rebound. An
        /// invalid index returns early with ItemsSource null, leaving the view empty. Because the
        /// list is replaced, BrowseButton_Click later matches only the current category's rows.
        /// </summary>
        void ListCurrentItems(int iMode)
        {
            GeneralUtils.GetAllImportedEntities();
            ElementListView.ItemsSource = null;
            int index = RootListBox.SelectedIndex;
            if (index < 0) { return; }
            if (_ListedEntities.Count <= index) return;
            // This is the same list object held in _ListedEntities, not a copy.
            _CurrentDisplayedEntity = _ListedEntities[index];
            _ElementMappingCol = new List<ElementMapping>();
            SetOneRootItems(iMode);
            ElementListView.ItemsSource = _ElementMappingCol;
        }

        List<ElementMapping> _ElementMappingCol = new List<ElementMapping>();
        /// <summary>
        /// A change of category always lists with mode 0, so every row of the new group is shown.
        /// </summary>
        private void RootListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (RootListBox.SelectedIndex < 0) return;
            ListCurrentItems(0);
        }


        private void RootListBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void RootListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ElementListView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ElementListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
