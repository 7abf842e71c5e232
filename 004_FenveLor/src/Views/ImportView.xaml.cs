/*
 * Drives a dockable Revit page that reads an XML-serialized export file, sorts its entities under
 * root names, and lists them as rows that show whether each one was created and what it is mapped
 * to. RefreshList deserializes the file into _AllExportEntities and, for non-PID files, calls
 * LoadMapper to read the mapping XML into _MapperObjectCollection. DisplayAllData then builds one
 * entity list per root name, and ListCurrentItems turns the chosen root into ElementMapping rows
 * through GetNextDataSet and SetOneEntity, filtered by the FilterCombo index. Mapping changes go
 * through SetMappedTo, UpdateMappingCollection and SaveMappingToFile, which keep the rows, the
 * mapper collection and the XML file in step. Commands that change the model do not edit it here:
 * they first fill static state on LINKo7GV and LINKo7CurrentGlobalVars._savedState, then
 * MakeRequest hands a RequestId to the handler, so that state must be complete before each
 * MakeRequest call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using FenveLor.Views;
using Autodesk.Revit.UI.Selection;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Media;
using FenveLor.Events;
using Autodesk.Revit.Creation;
using System.ComponentModel;
using FenveLor.HelperClasses;
using FenveLor.Models;
using FenveLor.ViewModels;
using System.Windows.Forms;
using System.Xml;
using System.Windows.Media.Media3D;
using Autodesk.Revit.UI.Events;

namespace FenveLor.Views
{
    public partial class ImportView : Page, IDockablePaneProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Saved mappings, one MapperObject per mapping UID. ReadMapper replaces this list
        /// wholesale, SetOneEntity looks rows up in it, and SaveMappingOptions rebuilds it so that
        /// only entries with a non-blank MappedTo remain.
        /// </summary>
        List<MapperObject> _MapperObjectCollection = new List<MapperObject>();
        /// <summary>
        /// Copied from the type-selection dialogs. When true, SetMappedTo maps every listed row to
        /// the chosen type instead of only the rows whose mapped name equals the selected row's.
        /// </summary>
        bool bApplyToAll = false;

        /// <summary>
        /// Rows bound to ElementListView. ListCurrentItems and AutoGenerate_Click assign a new
        /// list, and GetNextDataSet swaps in a sorted copy, so a reference taken before those calls
        /// no longer points at the bound rows.
        /// </summary>
        List<ElementMapping> _ElementMappingCol;
        Autodesk.Revit.DB.Document _familyDocument;
        FamilyItemFactory _creationFamily;
        List<ExportEntity> _CurrentDisplayedEntity;
        List<EntProperties> _ListedEntProperties;

        /// <summary>
        /// Docking values that SetInitialDockingParameters stores and SetupDockablePane reads. With
        /// the defaults, a floating pane would get the rectangle (1, 1, 10, 10) in left, top,
        /// right, bottom order.
        /// </summary>
        DockPosition m_position = DockPosition.Left;
        int m_left = 1;

        int m_right = 10;

        int m_top = 1;

        int m_bottom = 10;

        /// <summary>
        /// Document given to RefreshPallete. DisplayAllData does nothing while it is null, and
        /// other methods use LINKo7GV.Doc instead of this field.
        /// </summary>
        Autodesk.Revit.DB.Document _doc;

        /// <summary>
        /// Every entity from the last export file read. _ListedEntities holds one list per root
        /// name in the same order as the RootListBox items, so list box index i selects
        /// _ListedEntities[i] in ListCurrentItems.
        /// </summary>
        List<ExportEntity> _AllExportEntities = new List<ExportEntity>();
        List<List<ExportEntity>> _ListedEntities = new List<List<ExportEntity>>();
        /// <summary>
        /// _names holds the sorted distinct root names from SetRootItems. _uniquenames holds the
        /// mapping UIDs already present in _MapperObjectCollection, and UpdateMappingCollection
        /// uses it to avoid appending a second entry for the same UID.
        /// </summary>
        List<string> _names = new List<string>();
        HashSet<string> _uniquenames = new HashSet<string>();

        /// <summary>
        /// RefreshList reads the export file only when this path names an existing file, so an
        /// empty or stale path leaves the lists as they were.
        /// </summary>
        string ExportPath = "";
        string _MappingFilePath = "";
        /// <summary>
        /// MakeRequest writes a request id into the handler and raises this event. Revit runs the
        /// handler later, outside this call, so any state the handler reads must be set first.
        /// </summary>
        ExternalEvent m_ExEvent;
        RequestHandler m_Handler;

        /// <summary>
        /// PickObject fills these two lists together, so index i of _pickedPoints is the point
        /// clicked on element i of _SelectedElements.
        /// </summary>
        List<Element> _SelectedElements = new List<Element>();
        List<XYZ> _pickedPoints = new List<XYZ>();

        /// <summary>
        /// Row last selected or right-clicked. Several handlers dereference it without a null check
        /// and rely on a row having been chosen first.
        /// </summary>
        ElementMapping _Selecteditm;
        AcadEntityExportedFile _AcadEntityExportedFile;
        Element SelectedElement;
        /// <summary>
        /// True only while SetTypeButton_Click runs ShowSelectElements, which passes it on to
        /// ElementSelectView.
        /// </summary>
        bool bSetSingleType;
        List<Connector> AllConnectors = new List<Connector>();
        /// <summary>
        /// Static id that names this dockable pane to Revit, so the pane can be referred to without
        /// an instance of the page.
        /// </summary>
        public static DockablePaneId PaneId = new DockablePaneId(new Guid("{944743E3-396E-4545-BC6D-1F9A25EA5F7D}"));
        /// <summary>
        /// ElementExists writes bExists as a side effect. The generate commands set bCheckExists to
        /// true and a filter change sets it to false. RefreshList sets _bPid when the file type is
        /// PID, which switches GetNextDataSet to its simpler row build and disables instance
        /// creation.
        /// </summary>
        bool bExists = false;
        bool _bPid = false;
        bool bCheckExists = false;
        /// <summary>
        /// Binds the page to itself as DataContext, keeps the event and handler for MakeRequest,
        /// loads embedded icons, and fills the two combos. Their item order carries meaning
        /// elsewhere, so items must not be reordered.
        /// </summary>
        public ImportView(ExternalEvent exEvent, RequestHandler handler)
        {
            InitializeComponent();
            DataContext = this;
            m_ExEvent = exEvent;
            m_Handler = handler;

            RefreshImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.Refresh.png");
            UpdateImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.new.png");
            BrowseFileImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.Open-icon.png");

            UpdateImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.sync.png");
            SaveAsImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.saveas.png");
            AutoGenerateImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.autogenerate.png");
            AutoGenerateInstanceImage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.autogenerateinstance.png");
            Automapimage.Source = LINKo7GV.GetEmbeddedImage("FenveLor.Image.connectrvt.png");

            // The selected index of FilterCombo becomes iMode in SetOneEntity: 0 keeps every row,
            // 1 only created, 2 only not created, 3 only mapped, 4 only not mapped.
            FilterCombo.Items.Add("All");
            FilterCombo.Items.Add("Created Only");
            FilterCombo.Items.Add("Not Created");
            FilterCombo.Items.Add("Mapped Only");
            FilterCombo.Items.Add("Not Mapped");
            FilterCombo.SelectedIndex = 0;

            // ShowSelectElements and AddConnectionButton_Click branch on this index: 0 Pipe, 1
            // Elbow, 2 Reducer, 3 Tee, 4 Cross, 5 Coupling, 6 Cap, 7 Valve, 8 Flange.
            ManualType.Items.Clear();
            ManualType.Items.Add("Pipe");

            ManualType.Items.Add("Elbow");
            ManualType.Items.Add("Reducer");
            ManualType.Items.Add("Tee");
            ManualType.Items.Add("Cross");
            ManualType.Items.Add("Coupling");
            ManualType.Items.Add("Cap");
            ManualType.Items.Add("Valve");
            ManualType.Items.Add("Flange");
            ManualType.SelectedIndex = 0;
        }

        /// <summary>
        /// Only sets fields. SetupDockablePane reads them when it is called, so values set after
        /// that call have no effect on the setup already handed to Revit.
        /// </summary>
        public void SetInitialDockingParameters(int left, int right, int top, int bottom, DockPosition position)
        {
            m_position = position;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so nothing happens while no
        /// binding listens.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Keeps the pane hidden until it is shown and always docks it on the left. A floating
        /// rectangle is added only when m_position is Floating.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.VisibleByDefault = false;
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Left;

            if (m_position == DockPosition.Floating)
            {
                data.InitialState.SetFloatingRectangle(new Rectangle(m_left, m_top, m_right, m_bottom));
            }
        }

        // Event handlers 

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void EnableCommands(bool status)
        {
        }

        void DozeOff()
        {
            EnableCommands(false);
        }

        /// <summary>
        /// The request is recorded before Raise so that the handler sees it when Revit runs it, and
        /// then DozeOff is called.
        /// </summary>
        void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
            DozeOff();
        }
        /// <summary>
        /// Fills both tolerance combos from fixed steps before reloading the export file. Each
        /// choice is formatted by GetLengthS and later parsed back by GetLengthD1 in the selection
        /// handlers.
        /// </summary>
        public void RefreshPallete(Autodesk.Revit.DB.Document doc)
        {
            _doc = doc;

            // The tolerance list has 21 entries, each equal to dTol times 4, with dTol growing by
            // 0.010 per step, so the entries run 0, 0.04, 0.08 up to 0.8. Because 0.010 is added
            // repeatedly, each value can carry a small floating-point error before it is
            // formatted.
            double dTol = 0.0;
            ToleranceCombo.Items.Clear();
            for (int i = 0; i < 21; i++)
            {
                ToleranceCombo.Items.Add(GeneralUtils.GetLengthS(dTol * 4.0));
                dTol += 0.010;
            }
            // Index 6 gives dTol ≈ 0.06, so the entry shown is 0.24. Setting SelectedIndex raises
            // ToleranceCombo_SelectionChanged, which stores that value in LINKo7GV.dTol.
            ToleranceCombo.SelectedIndex = 6;


            // The level list has 10 entries, 0 to 4.5 in steps of 0.5. Index 2 selects 1.0, and
            // its selection handler copies that value into LINKo7GV.LevelTolerance.
            LevelTolerance.Items.Clear();
            for (int i = 0; i < 10; i++)
            {
                LevelTolerance.Items.Add(GeneralUtils.GetLengthS(i * 0.5));
            }
            LevelTolerance.SelectedIndex = 2;

            // Runs after the combos are filled, so the tolerance globals already hold their
            // defaults when the file is read and shown.
            RefreshList();
        }

        /// <summary>
        /// Clears the names, the root list and the row binding before the dialog opens, so the
        /// panel stays empty even if the user cancels.
        /// </summary>
        private void BrowseFileButton_Click(object sender, RoutedEventArgs e)
        {
            _names.Clear();

            RootListBox.Items.Clear();
            ElementListView.ItemsSource = null;

            Microsoft.Win32.OpenFileDialog
                opendlg = new Microsoft.Win32.OpenFileDialog();

            opendlg.Filter = "LINKo7 Export File (*.l7sf)|*.l7sf";
            string sPath = "";
            // The last export path stored in the registry only sets the folder the dialog opens
            // in.
            if (GeneralUtils.ReadFromRegistry("ExportFile", "Path", ref sPath))
            {
                string path = System.IO.Path.GetDirectoryName(sPath);
                opendlg.InitialDirectory = path;
            }

            // The chosen path is stored in the registry before the reload, so the next browse
            // opens in the same folder.
            if (opendlg.ShowDialog() == true)
            {
                ExportPath = opendlg.FileName;
                GeneralUtils.WriteToRegistry("ExportFile", "Path", ExportPath);
                RefreshPallete(_doc);
            }
        }

        /// <summary>
        /// Uses the filter index as the list mode. With no filter chosen, the rows are left
        /// unchanged.
        /// </summary>
        public void ListSubItems()
        {
            int index = FilterCombo.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            ListCurrentItems(index);
        }

        /// <summary>
        /// A change of root rebuilds the rows with the current filter. A cleared selection (index
        /// -1) is ignored.
        /// </summary>
        private void RootListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (RootListBox.SelectedIndex < 0)
            {
                return;
            }
            ListSubItems();
        }

        /// <summary>
        /// Fills the property and geometry lists for the selected row. The data is read from the
        /// row's own export entity, because GetNextDataSet filters and sorts the rows, so the row
        /// index does not follow _CurrentDisplayedEntity.
        /// </summary>
        void SetCurrentItem()
        {
            try
            {
                _Selecteditm = ElementListView.SelectedItem as ElementMapping;
                if (_Selecteditm == null)
                {
                    return;
                }

                LINKo7GV._Selecteditm = _Selecteditm;

                PropertyListView.ItemsSource = null;

                // The index is only range-checked against _CurrentDisplayedEntity and never used
                // to read it, so the guard below simply drops the selection when the lists
                // disagree in size.
                int iSelectedIndex = ElementListView.SelectedIndex;

                if (iSelectedIndex < 0)
                {
                    return;
                }

                if (_CurrentDisplayedEntity.Count <= iSelectedIndex)
                {
                    return;
                }

                if (_Selecteditm.Description.Equals("TALRINO") == false)
                {
                    _ListedEntProperties = new List<EntProperties>();
                    // Each property is a "name=value" string. An entry that does not split into
                    // exactly two parts is skipped, so "a=b=c" and "flag" are not shown.
                    foreach (string prop in _Selecteditm.ExportEnt.Properties)
                    {
                        string[] NameVal = prop.Split('=');
                        if (NameVal.Length == 2)
                        {
                            EntProperties entProp = new EntProperties();
                            entProp.Name = NameVal[0];
                            entProp.Value = NameVal[1];
                            _ListedEntProperties.Add(entProp);
                        }
                    }
                    PropertyListView.ItemsSource = _ListedEntProperties;

                    GeometryListBox.Items.Clear();

                    // _objData5 is a list of lists of string collections. Every string is added in
                    // order to one flat list, with no separator between groups.
                    if (_Selecteditm.ExportEnt._Curve._objData5 != null)
                    {
                        foreach (List<StringCollection> objs in _Selecteditm.ExportEnt._Curve._objData5)
                        {
                            foreach (StringCollection objs1 in objs)
                            {
                                foreach (string str in objs1)
                                {
                                    GeometryListBox.Items.Add(str);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every selection change refreshes the detail panes from the newly selected row.
        /// </summary>
        private void ElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCurrentItem();
        }

        /// <summary>
        /// Sets the listed row menu items to bVal, so a true argument enables them. CreateFamily
        /// and CreateInstance are not part of this group.
        /// </summary>
        void DisableMenu(bool bVal)
        {
            MapFromSystem.IsEnabled = bVal;
            MapFromLibrary.IsEnabled = bVal;
            ZoomToElement.IsEnabled = bVal;
            UnMapFromLibrary.IsEnabled = bVal;
            DeleteElement.IsEnabled = bVal;
            CreateGemoetry.IsEnabled = bVal;
            RefreshElementList.IsEnabled = bVal;
        }
        /// <summary>
        /// Sets the two root-level menu items to bVal, so a true argument enables them.
        /// </summary>
        void DisableTypeMenu(bool bVal)
        {
            CreateInstanceRootAll.IsEnabled = bVal;
            CreateGeometryAll.IsEnabled = bVal;
        }

        /// <summary>
        /// Returns true as soon as one entity has a non-empty MappedTo, and false for an empty list
        /// or when none is mapped.
        /// </summary>
        bool AreAllMappedTo()
        {

            foreach (ExportEntity ent in _CurrentDisplayedEntity)
            {
                if (ent.MappedTo.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both root menu items are disabled first and enabled again only when a root is selected
        /// and its list is not empty, so an empty root offers neither.
        /// </summary>
        private void RootListBox_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            DisableTypeMenu(false);

            if (RootListBox.SelectedItem == null)
            {
                return;
            }

            if (_CurrentDisplayedEntity.Count == 0)
            {
                return;
            }

            DisableTypeMenu(true);

            bool bValidElement = false;
            // Only the first entity of the root is tested. A root whose first entity is neither
            // Plant3d nor structural keeps CreateInstanceRootAll disabled, and so does any PID
            // file.
            if (_CurrentDisplayedEntity[0].IsPlant3d || _CurrentDisplayedEntity[0].IsStructural)
            {
                bValidElement = true;
            }

            if (_bPid || !bValidElement)
            {
                CreateInstanceRootAll.IsEnabled = false;
            }
        }

        /// <summary>
        /// Clears the mapping of the selected rows in both the mapper collection and the shown
        /// rows, then saves. UIDs are compared after ToUpper, so "ab" and "AB" match.
        /// </summary>
        private void UnMapFromLibrary_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList MappingsToUnmap = ElementListView.SelectedItems;
            if (MappingsToUnmap == null)
            {
                return;
            }
            if (GeneralUtils.MessageAsk("Are you sure you want to remove mapping for the selected element?") == false)
            {
                return;
            }
            // The mapper entries are cleared first, while the rows still hold their UIDs. The row
            // loop below blanks each matched row's UID, so the order of these two loops matters.
            foreach (MapperObject ent in _MapperObjectCollection)
            {
                foreach (ElementMapping map in MappingsToUnmap)
                {
                    if (ent._MappingUID.ToUpper().Equals(map._MappingUID.ToUpper()))
                    {
                        ent.MappedTo = "";
                        ent.TypeName = "";
                        ent.FilePath = "";
                        ent.EleType = null;
                        ent.FilePath = "";
                        ent._MappingUID = "";
                        ent.FamilyName = "";
                    }
                }
            }
            // SaveMappingOptions later drops entries whose MappedTo is blank, so the mapper
            // entries cleared above are left out of the saved file and removed from the
            // collection.
            foreach (ElementMapping ent in _ElementMappingCol)
            {
                foreach (ElementMapping map in MappingsToUnmap)
                {
                    if (ent._MappingUID.ToUpper().Equals(map._MappingUID.ToUpper()))
                    {
                        ent.MappedTo = "";
                        ent.TypeName = "";
                        ent.EleType = null;
                        ent.FilePath = "";
                        // The UID leaves the set while it is still known, so that a later
                        // UpdateMappingCollection can add a fresh entry for it.
                        _uniquenames.Remove(ent._MappingUID);
                        ent._MappingUID = "";
                        ent.FamilyName = "";
                    }
                }
            }

            // The UIDs of the selected rows were removed from the set above, before the rows were
            // cleared.
            _uniquenames.Remove(_Selecteditm._MappingUID);
            SaveMappingToFile();
        }

        /// <summary>
        /// Proposes the last mapping path from the registry. On OK it stores the choice in
        /// _MappingFilePath and the registry and returns true. On cancel it returns false and
        /// leaves _MappingFilePath unchanged.
        /// </summary>
        bool GetSaveLocation()
        {
            string sPath = "";
            Microsoft.Win32.SaveFileDialog
                savedlg = new Microsoft.Win32.SaveFileDialog();

            if (GeneralUtils.ReadFromRegistry("ElementMapper", "Path", ref sPath))
            {
                savedlg.FileName = sPath;
            }
            savedlg.Filter = "Element Map File (*.xml)|*.xml";

            if (savedlg.ShowDialog() == true)
            {
                _MappingFilePath = savedlg.FileName;
                GeneralUtils.WriteToRegistry("ElementMapper", "Path", _MappingFilePath);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the mapper collection as XML. It returns false without writing when the
        /// collection is empty, when the user cancels the location prompt, or when an exception
        /// occurs.
        /// </summary>
        bool SaveMappingOptions(string MappingFilePath)
        {
            try
            {
                if (_MapperObjectCollection.Count == 0)
                {
                    return false;
                }
                // When the target file does not exist, the user is asked for a location. That sets
                // _MappingFilePath, and the writer then uses that location.
                if (File.Exists(MappingFilePath) == false)
                {
                    if (GetSaveLocation() == false)
                    {
                        return false;
                    }
                    MappingFilePath = _MappingFilePath;
                }
                XmlSerializer x = new XmlSerializer(typeof(List<MapperObject>));
                StreamWriter writer = new StreamWriter(MappingFilePath);
                // Example: three entries where one has MappedTo " " gives two after Trim
                // filtering. Both the file and the in-memory collection then hold those two, so
                // they agree after a save.
                List<MapperObject> TempMapperObjectCollection = new List<MapperObject>();

                foreach (MapperObject ent in _MapperObjectCollection)
                {
                    if (ent.MappedTo.Trim().Length > 0)
                    {
                        TempMapperObjectCollection.Add(ent);
                    }
                }

                // The collection is replaced by the filtered entries. _uniquenames is not touched
                // here, so it can still hold UIDs of entries dropped by this filter.
                _MapperObjectCollection.Clear();
                foreach (MapperObject ent in TempMapperObjectCollection)
                {
                    _MapperObjectCollection.Add(ent);
                }

                // The writer is closed only after a successful Serialize. StreamWriter creates the
                // file or overwrites an existing one.
                x.Serialize(writer, TempMapperObjectCollection);
                writer.Close();
                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Rebuilds _uniquenames from the loaded mappings. Then, for each export entity whose
        /// MappedTo holds a value, it replaces that value with the MappedTo of the first mapper
        /// entry whose UID equals it, compared case-sensitively.
        /// </summary>
        void SetMapper()
        {
            _uniquenames.Clear();

            foreach (MapperObject ent in _MapperObjectCollection)
            {
                _uniquenames.Add(ent._MappingUID);
            }

            // Example: an entity with MappedTo "K1" and an entry with _MappingUID "K1" and
            // MappedTo "Fam [T]" ends with MappedTo "Fam [T]". With no matching entry the value
            // stays "K1".
            foreach (ExportEntity ent in _AllExportEntities)
            {
                if (ent.MappedTo.Trim().Length == 0)
                {
                    continue;
                }
                foreach (MapperObject mapobj in _MapperObjectCollection)
                {
                    if (ent.MappedTo.Equals(mapobj._MappingUID))
                    {
                        ent.MappedTo = mapobj.MappedTo;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a location when the mapping file is missing, or when it exists but no mappings
        /// are loaded. Cancelling either prompt ends the save without writing.
        /// </summary>
        void SaveMappingToFile()
        {
            try
            {
                if (true == File.Exists(_MappingFilePath))
                {
                    if (_MapperObjectCollection.Count == 0)
                    {
                        if (GetSaveLocation() == false)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    if (GetSaveLocation() == false)
                    {
                        return;
                    }
                }
                SaveMappingOptions(_MappingFilePath);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Merges one mapping into the collection. The first entry with the same UID (ordinal ==)
        /// gets the new family, type, description and path values.
        /// </summary>
        void UpdateMappingCollection(MapperObject ent)
        {
            try
            {
                foreach (MapperObject ent1 in _MapperObjectCollection)
                {
                    if (ent1._MappingUID == ent._MappingUID)
                    {
                        ent1.MappedTo = ent.MappedTo;
                        ent1.FamilyName = ent.FamilyName;
                        ent1.TypeName = ent.TypeName;
                        ent1.Description = ent.Description;
                        ent1.FilePath = ent.FilePath;
                        break;
                    }
                }
                // HashSet.Add returns false when the UID is already present, so the object is
                // appended only for a new UID. An existing UID is updated in place above and is
                // not duplicated, as long as _uniquenames mirrors the collection.
                if (_uniquenames.Add(ent._MappingUID))
                {
                    _MapperObjectCollection.Add(ent);
                }
            }
            catch
            {
            }
        }

        private void ElementListView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Runs only when the selected root is "StructureMember". With no root selected, Equals
        /// throws and the catch ends the method silently.
        /// </summary>
        private void AutoMapping_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (RootListBox.SelectedItem.Equals("StructureMember"))
                {
                    LINKo7GV.GetRevitLib();

                    IDictionary<string, string> _libraryPaths = LINKo7CurrentGlobalVars.m_UIApplication.Application.GetLibraryPaths();
                    if (_libraryPaths == null)
                    {
                        return;
                    }

                    // A folder dialog opens for each library path, starting at that path.
                    // Cancelling moves on to the next path, and the first accepted folder
                    // processes the rows and then stops the loop.
                    foreach (string path1 in _libraryPaths.Values)
                    {
                        FolderBrowserDialog fldr = new FolderBrowserDialog();
                        fldr.SelectedPath = path1;

                        if (fldr.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            string path = fldr.SelectedPath;

                            foreach (ElementMapping map in _ElementMappingCol)
                            {
                                if (map.ExportEnt == null)
                                {
                                    continue;
                                }

                                if (map.ExportEnt._Curve == null)
                                {
                                    continue;
                                }
                                // Rows without an export entity or curve, or with fewer than 8
                                // properties, are skipped before the structural data is read.
                                if (map.ExportEnt.Properties.Count < 8)
                                {
                                    continue;
                                }

                                double Angle = 0;
                                BuiltInCategory cat = BuiltInCategory.INVALID;
                                XYZ pt1 = XYZ.Zero;
                                XYZ pt2 = XYZ.Zero;
                                GeneralUtils.SetStructuralGemoetrydata(map, ref Angle, ref pt1, ref pt2, ref cat);
                            }
                            break;
                        }
                    }


                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored unless LINKo7GV.Import is true. Otherwise it resets bCheckExists and relists the
        /// current root with the new mode.
        /// </summary>
        private void FilterCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LINKo7GV.Import == false)
            {
                return;
            }

            bCheckExists = false;
            int index = FilterCombo.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            ListCurrentItems(index);
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }

        private void RootListBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// PASSEDUIDS and PASSEDUIDS_ElementIds are parallel lists, so the id at position i belongs
        /// to UID i. It returns true at the first matching UID whose id resolves to a live element.
        /// If that element was deleted, scanning continues, so a later duplicate UID can still
        /// match.
        /// </summary>
        bool ElementExists(string s)
        {
            bExists = false;

            int index = 0;
            foreach (string str in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                if (s.Equals(str))
                {
                    // The length check guards against an id list shorter than the UID list. In
                    // that case the match is treated as not existing.
                    if (LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > index)
                    {
                        ElementId id = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[index];
                        try
                        {
                            Element ele = LINKo7GV.Doc.GetElement(id);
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
                }
                index++;
            }
            return false;
        }

        /// <summary>
        /// Fills LINKo7GV._ElementMaps with the selected rows and creates a text shared parameter
        /// for each of their properties. It returns false only when the user declines to create a
        /// duplicate.
        /// </summary>
        bool SetSelcetdItes()
        {
            LINKo7GV._ElementMaps.Clear();
            // Only _Selecteditm is checked for an existing element. Other selected rows are added
            // without that check.
            if (_Selecteditm.UID.Length > 0)
            {
                GeneralUtils.ResetPassedElements();
                if (ElementExists(_Selecteditm.UID))
                {
                    if (GeneralUtils.MessageAsk("Element already exists!. Are you sure you want to create a duplicate?") == false)
                    {
                        return false;
                    }
                }
            }
            foreach (ElementMapping map in ElementListView.SelectedItems)
            {
                LINKo7GV._ElementMaps.Add(map);
                foreach (string str in map.ExportEnt.Properties)
                {
                    string[] props = str.Split('=');
                    // A parameter is created only for a "name=value" pair and only when the entity
                    // has a description. It is named by the property name and grouped under the
                    // entity's DisplayName.
                    if (props.Length == 2 && map.ExportEnt.Description.Length > 0)
                    {
                        GeneralUtils.CreateSharedParameter(props[0], map.ExportEnt.DisplayName, SpecTypeId.String.Text);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The flag is raised only for the duration of this one dialog, so other callers of
        /// ShowSelectElements see false.
        /// </summary>
        private void SetTypeButton_Click(object sender, RoutedEventArgs e)
        {
            bSetSingleType = true;
            ShowSelectElements();
            bSetSingleType = false;
        }

        /// <summary>
        /// Prompts for a point on an element and appends the clicked point and element to the
        /// parallel pick lists. It also sets SelectedElement. A cancelled or failed pick throws,
        /// and the catch turns that into false.
        /// </summary>
        bool PickObject(string sPrompt1)
        {
            try
            {
                Reference reference = LINKo7CurrentGlobalVars.m_UIDocument.Selection.PickObject(ObjectType.PointOnElement, sPrompt1);
                if (reference != null)
                {
                    XYZ ptFace1 = reference.GlobalPoint;
                    _pickedPoints.Add(ptFace1);
                    ElementId id = reference.ElementId;
                    SelectedElement = LINKo7GV.Doc.GetElement(id);
                    _SelectedElements.Add(SelectedElement);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Clears both lists, then prompts in order and stops at the first failed pick. Only counts
        /// 1 to 4 are handled, and prompts past iCount are ignored.
        /// </summary>
        bool PickObjects(string sPrompt1, string sPrompt2, string sPrompt3, string sPrompt4, int iCount)
        {
            _pickedPoints.Clear();
            _SelectedElements.Clear();
            if (iCount == 2)
            {
                if (PickObject(sPrompt1) == false)
                {
                    return false;
                }
                if (PickObject(sPrompt2) == false)
                {
                    return false;
                }
                if (_SelectedElements.Count == 2)
                {
                    return true;
                }
                return false;
            }
            if (iCount == 3)
            {
                if (PickObject(sPrompt1) == false)
                {
                    return false;
                }
                if (PickObject(sPrompt2) == false)
                {
                    return false;
                }
                if (PickObject(sPrompt3) == false)
                {
                    return false;
                }
                if (_SelectedElements.Count == 3)
                {
                    return true;
                }
                return false;
            }
            if (iCount == 4)
            {
                if (PickObject(sPrompt1) == false)
                {
                    return false;
                }
                if (PickObject(sPrompt2) == false)
                {
                    return false;
                }
                if (PickObject(sPrompt3) == false)
                {
                    return false;
                }
                if (PickObject(sPrompt4) == false)
                {
                    return false;
                }

                if (_SelectedElements.Count == 4)
                {
                    return true;
                }
                return false;
            }


            if (iCount == 1)
            {
                if (PickObject(sPrompt1) == false)
                {
                    return false;
                }
                if (_SelectedElements.Count == 1)
                {
                    return true;
                }
                return false;
            }

            // Any other count returns false with both lists already cleared.
            return false;
        }
        /// <summary>
        /// Finds the connector of ele to use at pt. A match from Util.GetConnectorAt within 0.001
        /// is accepted only when it also returns a non-null cneg.
        /// </summary>
        bool GetConnectors(Autodesk.Revit.DB.Element ele, int icount, XYZ pt, ref Connector con)
        {
            try
            {

                Connector cneg = null;

                Connector con1 = Util.GetConnectorAt(ele, pt, out cneg, 0.001);

                if (con1 != null && cneg != null)
                {
                    con = con1;
                    return true;
                }

                AllConnectors.Clear();
                if (ele == null)
                {
                    return false;
                }
                ConnectorSet ConnectorList = null;
                // Connectors come from a pipe's manager or from the MEP model of a family
                // instance. Any other element yields no list and returns false.
                if (ele is Autodesk.Revit.DB.Plumbing.Pipe)
                {
                    ConnectorList = (ele as Autodesk.Revit.DB.Plumbing.Pipe).ConnectorManager.Connectors;
                }
                else if (ele is Autodesk.Revit.DB.FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    if (fi.MEPModel != null)
                    {
                        ConnectorList = fi.MEPModel.ConnectorManager.Connectors;
                    }
                }

                if (ConnectorList != null)
                {
                    foreach (Connector ent in ConnectorList)
                    {
                        AllConnectors.Add(ent);
                    }
                    // With exactly two connectors, the one whose origin is nearer to pt wins.
                    // Example: distances 2.0 and 0.5 select the second, and a tie also selects the
                    // second.
                    if (AllConnectors.Count == 2)
                    {
                        double d1 = AllConnectors[0].Origin.DistanceTo(pt);
                        double d2 = AllConnectors[1].Origin.DistanceTo(pt);
                        if (d1 < d2)
                        {
                            con = AllConnectors[0];
                            return true;
                        }
                        con = AllConnectors[1];
                        return true;
                    }

                    // One connector is used as it is. No connectors, or three or more, fall
                    // through to false.
                    if (AllConnectors.Count == 1)
                    {
                        con = AllConnectors[0];
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Re-enables the whole row menu on each right-click and then narrows it for the row
        /// clicked. Menu items not handled by DisableMenu keep their last state unless they are set
        /// below.
        /// </summary>
        private void ElementListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                DisableMenu(true);
                _Selecteditm = ElementListView.SelectedItem as ElementMapping;
                if (_Selecteditm == null)
                {
                    return;
                }
                PointXYZ _p = _Selecteditm.ExportEnt._Curve.Position;
                if (_p == null)
                {
                    return;
                }
                // The stored position is multiplied by GetScalefactor. A point within 0.001 of the
                // origin, such as (0,0,0), disables zooming.
                XYZ thisPt = new XYZ(_p.x * GeneralUtils.GetScalefactor(), _p.y * GeneralUtils.GetScalefactor(), _p.z * GeneralUtils.GetScalefactor());
                if (thisPt.DistanceTo(XYZ.Zero) < 0.001)
                {
                    ZoomToElement.IsEnabled = false;
                }
                else
                {
                    ZoomToElement.IsEnabled = true;
                }

                // These rules apply only when at most one row is selected. With several rows
                // selected, the menu stays as DisableMenu(true) left it.
                if (ElementListView.SelectedItems.Count <= 1)
                {
                    if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PID || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Arc
                        || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Line || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Circle
                        || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Ellipse || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Text
                        || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Dimension || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Solid3D
                        || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Polyline || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Face
                        || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.SubDMesh)
                    {
                        CreateInstance.IsEnabled = false;
                        MapFromSystem.IsEnabled = false;
                        MapFromLibrary.IsEnabled = false;
                        CreateFamily.IsEnabled = false;
                        UnMapFromLibrary.IsEnabled = false;
                    }
                    else
                    {
                        // Creating a family is switched on here only for pipe fittings. For other
                        // types it keeps its last state.
                        if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting)
                        {
                            CreateFamily.IsEnabled = true;
                        }
                        // Create instance needs a mapping on either the entity or the row. When
                        // both are blank, unmapping is also disabled.
                        if (_Selecteditm.ExportEnt.MappedTo.Trim().Length == 0 && _Selecteditm.MappedTo.Trim().Length == 0)
                        {
                            UnMapFromLibrary.IsEnabled = false;
                            CreateInstance.IsEnabled = false;
                        }
                        else
                        {
                            CreateInstance.IsEnabled = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the selected row in both the field and LINKo7GV._Selecteditm before the type
        /// check.
        /// </summary>
        private void CreateFamily_Click(object sender, RoutedEventArgs e)
        {
            _Selecteditm = LINKo7GV._Selecteditm = ElementListView.SelectedItem as ElementMapping;
            if (_Selecteditm != null)
            {
                // Only pipe fittings, equipment, instruments, connectors and pipe supports can
                // start a new type. Any other type gets a message.
                if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting ||
                    _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Equipment ||
                    _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Instrument ||
                    _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Connector ||
                    _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeSupport)
                {
                    AddNewType();
                    // Cleared after the dialog returns, whether or not a new type was requested.
                    LINKo7GV.OpenFromLibrary = false;
                }
                else
                {
                    GeneralUtils.DisplayMessage("Selected type is not valid to derive new types from");
                }
            }
        }

        /// <summary>
        /// Parses the shown text back into a length through GetLengthD1 and stores it in
        /// LINKo7GV.dTol. A parse failure is swallowed and the old value stays.
        /// </summary>
        private void ToleranceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = ToleranceCombo.SelectedIndex;
                if (index < 0)
                {
                    return;
                }
                LINKo7GV.dTol = GeneralUtils.GetLengthD1(ToleranceCombo.Items[index].ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rows whose ElementId no longer resolves in the document turn white, while rows with live
        /// elements keep their color. The same list is then bound again.
        /// </summary>
        private void RefreshList_Click(object sender, RoutedEventArgs e)
        {
            foreach (ElementMapping map in _ElementMappingCol)
            {
                ElementId id = map.ElementId;
                Element ele = LINKo7GV.Doc.GetElement(id);
                if (ele == null)
                {
                    map.FillColor = new SolidColorBrush(Colors.White);
                }
            }
            ElementListView.ItemsSource = _ElementMappingCol;
        }

        /// <summary>
        /// Asks Revit to start interactive placement of the symbol, and the user places it
        /// afterwards. Any exception, such as for a null symbol, is swallowed.
        /// </summary>
        void InsertAsCommand(FamilySymbol _Symbol)
        {
            try
            {
                LINKo7CurrentGlobalVars.m_UIDocument.PostRequestForElementTypePlacement(_Symbol);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same conversion as the tolerance combo, but the result goes to LINKo7GV.LevelTolerance.
        /// </summary>
        private void LevelTolerance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = LevelTolerance.SelectedIndex;
                if (index < 0)
                {
                    return;
                }

                LINKo7GV.LevelTolerance = GeneralUtils.GetLengthD1(LevelTolerance.Items[index].ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the value of the first "name=value" entry whose name equals sval exactly, or ""
        /// when there is none. Example: ["Size=4", "Spec=CS"] with "Spec" gives "CS".
        /// </summary>
        public string GetProp(string sval, List<string> PropNames)
        {
            for (int ja = 0; ja < PropNames.Count; ja++)
            {
                // Any entry with more than one part is accepted, so "a=b=c" with sval "a" returns
                // "b".
                string[] propvals = PropNames[ja].ToString().Split('=');
                if (propvals.Length > 1)
                {
                    if (sval.Equals(propvals[0]))
                    {
                        return propvals[1];
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Builds the sorted list of distinct root names. For TALRINO files these come from the data
        /// categories. Otherwise the PnP class is used, falling back to the display name, and an
        /// empty name is skipped. The fallback name is written back into PnPClass, so later
        /// grouping by PnPClass finds the same key.
        /// </summary>
        void SetRootItems()
        {
            _names.Clear();

            // The set removes duplicates while _names keeps the order in which names were first
            // seen, until the sort at the end.
            HashSet<string> hsNames = new HashSet<string>();

            if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
            {
                foreach (TALRINOData data in _AcadEntityExportedFile._TALRINODatadataCol)
                {
                    string pnpclass = data.Category;

                    if (pnpclass.Length == 0)
                    {
                        continue;
                    }
                    if (hsNames.Add(pnpclass))
                    {
                        _names.Add(pnpclass);
                    }
                }
            }
            else
            {
                foreach (ExportEntity ent in _AllExportEntities)
                {
                    string pnpclass = ent.PnPClass;
                    if (pnpclass.Length == 0)
                    {
                        pnpclass = ent.DisplayName;
                    }
                    if (pnpclass.Length == 0)
                    {
                        continue;
                    }
                    if (pnpclass.Length > 0)
                    {
                        if (hsNames.Add(pnpclass))
                        {
                            _names.Add(pnpclass);
                        }
                        ent.PnPClass = pnpclass;
                    }
                }
            }
            // Sorted with the default culture-aware string comparer. DisplayAllData adds
            // RootListBox items in this order, which _ListedEntities follows.
            _names = _names.OrderBy(q => q).ToList();
        }

        /// <summary>
        /// Fewer than 100 entities are processed without a progress bar. From 100 up, a bar sized
        /// to the entity count is shown and disposed afterwards. It returns false when the progress
        /// bar reports cancellation.
        /// </summary>
        bool SetOneRootItems(int iMode)
        {
            bool bOK = true;

            if (_CurrentDisplayedEntity.Count < 100)
            {
                bOK = GetNextDataSet(null, false, iMode);
            }
            else
            {
                using (ProgressBarView pv = new ProgressBarView("Collecting Data ...", _CurrentDisplayedEntity.Count))
                {
                    bOK = GetNextDataSet(pv, true, iMode);
                }
            }
            return bOK;
        }

        /// <summary>
        /// Builds the rows for the selected root with mode iMode and binds them.
        /// </summary>
        void ListCurrentItems(int iMode)
        {
            // GeneralUtils.GetAllImportedEntities runs before the rows are built, for every mode.
            GeneralUtils.GetAllImportedEntities();

            ElementListView.ItemsSource = null;

            int index = RootListBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (_ListedEntities.Count <= index)
            {
                return;
            }

            // Depends on _ListedEntities following the RootListBox order. Example: selecting the
            // third root shows _ListedEntities[2].
            _CurrentDisplayedEntity = _ListedEntities[index];

            _ElementMappingCol = new List<ElementMapping>();
            SetOneRootItems(iMode);
            // Binding happens after SetOneRootItems, because GetNextDataSet replaces
            // _ElementMappingCol with a sorted copy.
            ElementListView.ItemsSource = _ElementMappingCol;
            NumberBox.Text = _ElementMappingCol.Count.ToString();
        }

        /// <summary>
        /// Replaces the mapper collection with the file's contents and returns false only when the
        /// file is missing. A deserialization error propagates to the caller.
        /// </summary>
        bool ReadMapper()
        {
            if (File.Exists(_MappingFilePath) == false)
            {
                return false;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(List<MapperObject>));
            FileStream fs = new FileStream(_MappingFilePath, FileMode.Open);
            XmlReader reader = XmlReader.Create(fs);

            _MapperObjectCollection = (List<MapperObject>)serializer.Deserialize(reader);
            fs.Close();
            return true;
        }
        /// <summary>
        /// Rebuilds the root names and the per-root entity lists, selects the first root, and fills
        /// LINKo7GV.PipeSizes. Any exception stops it silently, partway through.
        /// </summary>
        void DisplayAllData()
        {
            try
            {
                if (_doc == null)
                {
                    return;
                }
                // The list is cleared here and refilled below in the same order as RootListBox,
                // which is cleared after SetRootItems.
                _ListedEntities.Clear();

                SetRootItems();

                RootListBox.Items.Clear();

                // A new list is created per root so that each entry of _ListedEntities is
                // separate. Non-TALRINO entities join a root when their PnPClass equals the root
                // name.
                foreach (string str in _names)
                {
                    _CurrentDisplayedEntity = new List<ExportEntity>();
                    RootListBox.Items.Add(str);

                    if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
                    {
                        foreach (TALRINOData data in _AcadEntityExportedFile._TALRINODatadataCol)
                        {
                            if (str.Equals(data.Category) == false)
                            {
                                continue;
                            }
                            // For TALRINO data, the AcadEntityData built here is never added to
                            // _CurrentDisplayedEntity, so the TALRINO lists stay empty.
                            AcadEntityData Acadata = new AcadEntityData();
                            List<List<StringCollection>> AllFacePts = new List<List<StringCollection>>();

                            // Each property becomes "name=value" by joining the parallel PropNames
                            // and PropValues lists at the same index.
                            ExportedPartData _plant = new ExportedPartData();
                            for (int i = 0; i < data.PropNames.Count; i++)
                            {
                                _plant.PropNames.Add(data.PropNames[i] + "=" + data.PropValues[i]);
                            }
                            _plant.PnPClassName = "TALRINO";

                            _plant.Ports.Add(data.StartPt);
                            _plant.Ports.Add(data.EndPt);
                            foreach (List<PointXYZ> Pts in data._Facepoints)
                            {
                                List<StringCollection> FacePts = new List<StringCollection>();
                                foreach (PointXYZ Pt in Pts)
                                {
                                    StringCollection sc = new StringCollection();
                                    // Each face-point coordinate is divided by 304.8 and stored as
                                    // text. Example: x = 609.6 becomes "2".
                                    string sVal = (Pt.x / 304.8).ToString();
                                    sc.Add(sVal);

                                    sVal = (Pt.y / 304.8).ToString();
                                    sc.Add(sVal);

                                    sVal = (Pt.z / 304.8).ToString();
                                    sc.Add(sVal);

                                    FacePts.Add(sc);
                                }
                                AllFacePts.Add(FacePts);
                            }

                            Acadata.DisplayedName = data.PureRole;
                            Acadata.Discription = "TALRINO";
                            Acadata._plant = _plant;
                            Acadata.objData5 = AllFacePts;
                        }
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                    else
                    {
                        foreach (ExportEntity ent in _AllExportEntities)
                        {
                            if (str.Equals(ent.PnPClass) == false)
                            {
                                continue;
                            }
                            _CurrentDisplayedEntity.Add(ent);
                        }
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                }

                // Setting SelectedIndex raises SelectionChanged, which lists the rows of the first
                // root with the current filter.
                if (RootListBox.Items.Count > 0)
                {
                    RootListBox.SelectedIndex = 0;
                }

                // Gathers the nominal diameter of every size of every pipe segment, keeping
                // duplicates. A segment whose GetSizes throws is skipped.
                LINKo7GV.PipeSizes.Clear();
                FilteredElementCollector collector = new FilteredElementCollector(_doc);
                collector.OfClass(typeof(Segment));
                HashSet<string> hssizes = new HashSet<string>();
                foreach (Element ele in collector)
                {
                    Segment seg = (Segment)ele;
                    try
                    {
                        IList<MEPSize> sizes = seg.GetSizes();
                        foreach (MEPSize size in sizes)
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

        /// <summary>
        /// Chooses columns when the two end heights differ by more than 0.010, and framing
        /// otherwise. cat is passed by reference, so the caller's variable gets the choice.
        /// </summary>
        void SetTALRINOMapping(ref BuiltInCategory cat)
        {
            // Only entities with exactly 8 properties use this branch. The values of entries 4 and
            // 7 are read as the two heights.
            if (_Selecteditm.ExportEnt.Properties.Count == 8)
            {
                // An entry without '=' leaves one part, so reading [1] throws. DisplayTypes
                // catches that and stops.
                string[] props = _Selecteditm.ExportEnt.Properties[4].Split('=');
                string[] props1 = _Selecteditm.ExportEnt.Properties[7].Split('=');
                double z1 = GeneralUtils.ConvertToDouble(props[1]);
                double z2 = GeneralUtils.ConvertToDouble(props1[1]);

                // Example: values "0" and "3" differ by 3 > 0.010, so columns are chosen. Values 0
                // and 0.005 choose framing.
                if (Math.Abs(z1 - z2) > 0.010)
                {
                    cat = BuiltInCategory.OST_StructuralColumns;
                    return;
                }
                cat = BuiltInCategory.OST_StructuralFraming;
                return;
            }
            else if (_Selecteditm.Description.Equals("TALRINO"))
            {
                List<PointXYZ> points = new List<PointXYZ>();

                if (points.Count > 1)
                {
                    if (points[0] != null && points[1] != null)
                    {
                        double z1 = points[0].z;
                        double z2 = points[1].z;

                        if (Math.Abs(z1 - z2) > 0.010)
                        {
                            cat = BuiltInCategory.OST_StructuralColumns;
                            return;
                        }
                        cat = BuiltInCategory.OST_StructuralFraming;
                    }
                }
            }
        }
        /// <summary>
        /// Collects element types of the row's category, splits them into likely matches and the
        /// rest, shows them in ElementSelectView, and applies the choice with SetMappedTo.
        /// </summary>
        void DisplayTypes()
        {
            try
            {
                // For TALRINO the category comes from SetTALRINOMapping. Otherwise it is the row's
                // iCategory, and INVALID stops with a message.
                BuiltInCategory cat = BuiltInCategory.INVALID;
                if (_Selecteditm.ExportEnt.Description.Equals("TALRINO"))
                {
                    SetTALRINOMapping(ref cat);
                }
                else
                {
                    cat = _Selecteditm.iCategory;
                    if (cat == BuiltInCategory.INVALID)
                    {
                        GeneralUtils.DisplayMessage("Invalid Category to map");
                        return;
                    }
                }

                IList<ElementType> Allelementtypes = new List<ElementType>();
                IList<ElementType> elementtypes = new List<ElementType>();
                IList<ElementType> Allstructuralelementtypes = new List<ElementType>();
                FilteredElementCollector collector = null;
                // GetCategoryFamilies fills the collector for the category through its ref
                // argument.
                GeneralUtils.GetCategoryFamilies(ref collector, cat);
                // The collector is enumerated once only to count. With no types a message is shown
                // and nothing else happens.
                int inter = 0;
                foreach (ElementType ele1 in collector)
                {
                    inter++;
                }

                if (inter == 0)
                {
                    GeneralUtils.DisplayMessage("No type have been found for selected element");
                    return;
                }
                foreach (ElementType ele1 in collector)
                {
                    Allstructuralelementtypes.Add(ele1);
                    // TALRINO rows accept every type. Foundation types match when the family name
                    // contains the entity description, ignoring case.
                    if (_Selecteditm.Description.Equals("TALRINO"))
                    {
                        elementtypes.Add(ele1);
                        continue;
                    }
                    if (cat == BuiltInCategory.OST_StructuralFoundation)
                    {
                        if (ele1.FamilyName.ToUpper().Contains(_Selecteditm.ExportEnt.Description.ToUpper()))
                        {
                            elementtypes.Add(ele1);
                        }
                        continue;
                    }

                    // For a family symbol, steel families match only structural-member curves and
                    // concrete families match only footing curves. Other materials are compared by
                    // part type for pipe fittings only.
                    if (ele1 is FamilySymbol)
                    {
                        FamilySymbol fSym = (FamilySymbol)ele1;
                        if (fSym.Family.StructuralMaterialType == Autodesk.Revit.DB.Structure.StructuralMaterialType.Steel)
                        {
                            if (_Selecteditm.ExportEnt._Curve as CEStructuralMember != null)
                            {
                                elementtypes.Add(ele1);
                            }
                        }
                        else if (fSym.Family.StructuralMaterialType == Autodesk.Revit.DB.Structure.StructuralMaterialType.Concrete)
                        {
                            if (_Selecteditm.ExportEnt._Curve as CEFooting != null)
                            {
                                elementtypes.Add(ele1);
                            }
                        }
                        else if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting)
                        {
                            // The PnP class is renamed to the part-type wording before the
                            // case-insensitive comparison. Example: "PipeBend" → "Elbow",
                            // "Reducer" → "Transition", "Coupling" → "Union".
                            string fittingtype = _Selecteditm.ExportEnt.PnPClass;
                            if (fittingtype.Equals("PipeBend"))
                            {
                                fittingtype = "Elbow";
                            }
                            string sMemberType = GeneralUtils.GetPartType(fSym);
                            if (fittingtype.Equals("Reducer"))
                            {
                                fittingtype = "Transition";
                            }
                            if (fittingtype.Equals("Coupling"))
                            {
                                fittingtype = "Union";
                            }

                            // Example: a part type "elbow" matches the fitting class "Elbow"
                            // because the comparison ignores case.
                            if (sMemberType.Equals(fittingtype, StringComparison.OrdinalIgnoreCase))
                            {
                                elementtypes.Add(ele1);
                            }
                            foreach (Parameter prm in fSym.Family.Parameters)
                            {
                                string s1 = prm.AsString();
                            }
                        }
                    }
                    else if (ele1 is Autodesk.Revit.DB.Plumbing.PipeType)
                    {
                        elementtypes.Add(ele1);
                    }
                }

                // The second list keeps only types whose family has no matched type. If one type
                // of family "F" matched, no type of "F" appears in this list.
                foreach (ElementType ele1 in Allstructuralelementtypes)
                {
                    bool bFound = false;
                    foreach (ElementType ele2 in elementtypes)
                    {
                        if (ele1.FamilyName.Equals(ele2.FamilyName))
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound == false)
                    {
                        Allelementtypes.Add(ele1);
                    }
                }

                // The category is passed as its integer value, along with both lists and
                // bSetSingleType.
                ElementSelectView ESView = new ElementSelectView(elementtypes, Allelementtypes, m_ExEvent, m_Handler, (int)cat, 1, bSetSingleType);

                ESView.ShowDialog();
                // bApplyToAll is copied before SetMappedTo, which reads it.
                if (ESView.OK)
                {

                    try
                    {
                        bApplyToAll = ESView.bApplyToAll;
                        SetMappedTo();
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

        /// <summary>
        /// Zooms the active view around the row's scaled position and selects the row's element if
        /// it has one.
        /// </summary>
        private void ZoomToElement_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _Selecteditm = ElementListView.SelectedItem as ElementMapping;
                if (_Selecteditm == null)
                {
                    return;
                }
                // A row without a stored position cannot be zoomed.
                PointXYZ _p = _Selecteditm.ExportEnt._Curve.Position;
                if (_p == null)
                {
                    return;
                }
                XYZ thisPt = new XYZ(_p.x * GeneralUtils.GetScalefactor(), _p.y * GeneralUtils.GetScalefactor(), _p.z * GeneralUtils.GetScalefactor());
                if (thisPt == null)
                {
                    return;
                }
                // Builds a 10-unit span along X centred on the point, which the lines below shift
                // and rescale.
                XYZ _upper = new XYZ(thisPt.X + 5, thisPt.Y, thisPt.Z);
                XYZ _lower = new XYZ(thisPt.X - 5, thisPt.Y, thisPt.Z);

                Autodesk.Revit.DB.View CurrentView = LINKo7GV.Doc.ActiveView;
                foreach (UIView v in LINKo7CurrentGlobalVars.m_UIDocument.GetOpenUIViews())
                {
                    if (v.ViewId.Equals(CurrentView.Id))
                    {
                        UIView _View = v as UIView;
                        // Trace: diff = (-10,0,0), center = X+5-6.5 = X-1.5, half diff = (-5,0,0).
                        // That gives upper = X+3.5 and lower = X-6.5, so the zoom rectangle is
                        // centred 1.5 units below the point's X.
                        XYZ _diff = _lower - _upper;
                        XYZ _center = _upper + 0.65 * _diff;
                        _diff = 0.5 * _diff;
                        _upper = _center - _diff;
                        _lower = _center + _diff;

                        _View.ZoomAndCenterRectangle(_upper, _lower);
                        LINKo7CurrentGlobalVars.m_UIDocument.RefreshActiveView();
                        LINKo7GV.PickedPt = thisPt;

                        // Only positive ids are selected. The same list is stored in
                        // _savedState.m_SeclectedIds before the selection is set.
                        if (_Selecteditm.ElementId.IntegerValue > 0)
                        {
                            List<ElementId> eleids = new List<ElementId>();
                            eleids.Add(_Selecteditm.ElementId);
                            LINKo7CurrentGlobalVars._savedState.m_SeclectedIds = eleids;
                            LINKo7CurrentGlobalVars.m_UIDocument.Selection.SetElementIds(eleids);
                        }
                        break;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Finds the project type whose family and type names match the mapping. The category is
        /// pipe fitting, or pipe accessory for valves. Any other category stays INVALID and every
        /// element type is searched.
        /// </summary>
        ElementType GetElementType(ElementMapping map, MapperObject elmap)
        {
            // Stays INVALID for anything that is not a fitting, connector or valve, and the
            // collector then searches every ElementType in the document.
            BuiltInCategory builtInCategory = BuiltInCategory.INVALID;

            if (map.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting
                || map.ExportEnt._ExportedEntityType == ExportedEntityType.Connector)
            {
                builtInCategory = BuiltInCategory.OST_PipeFitting;
            }
            // Tested after the fitting check, so a valve gets the accessory category even when it
            // is a pipe fitting.
            if (map.ExportEnt.PnPClass.Equals("Valve"))
            {
                builtInCategory = BuiltInCategory.OST_PipeAccessory;
            }
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            if (builtInCategory != BuiltInCategory.INVALID)
            {
                collector.OfCategory(builtInCategory);
            }
            collector.OfClass(typeof(ElementType));

            // Returns the first type whose family and type names equal the row's,
            // case-sensitively, or null. The row's names must already be set, as SetOneEntity does
            // before calling.
            foreach (ElementType elementtype in collector)
            {
                if (map.FamilyName.Equals(elementtype.FamilyName) == false)
                {
                    continue;
                }
                if (map.TypeName.Equals(elementtype.Name) == false)
                {
                    continue;
                }
                return elementtype;
            }
            return null;
        }

        /// <summary>
        /// Builds rows for _CurrentDisplayedEntity into _ElementMappingCol and finally sorts them
        /// by Description. It returns false only on cancellation, leaving the rows added so far
        /// unsorted.
        /// </summary>
        bool GetNextDataSet(ProgressBarView progressView, bool ShowProgress, int iMode)
        {
            int iProg = 0;

            foreach (ExportEntity ent in _CurrentDisplayedEntity)
            {
                try
                {
                    // Entities whose DisplayName is "ACPPPIPE" never become rows.
                    if (ent.DisplayName.Equals("ACPPPIPE"))
                    {
                        continue;
                    }
                    // PID rows are built directly: the filter mode is not applied, Index is not
                    // assigned, and no progress is shown.
                    if (_bPid)
                    {
                        ElementMapping map1 = new ElementMapping();
                        map1.ExportEnt = ent;
                        if (ent.Description.Length > 0)
                        {
                            map1.Description = ent.Description;
                        }
                        else
                        {
                            map1.Description = ent.Description;
                        }
                        map1.RED = ent._Curve.Red;
                        map1.GREEN = ent._Curve.Green;
                        map1.BLUE = ent._Curve.Blue;
                        map1.ElementType = ent.Type + ent.Units;
                        map1.bCreated = false;

                        map1.UID = ent._Curve.UId;
                        // Example: PASSEDUIDS ["a","b"] with ids [10,20] and UID "b" gives a green
                        // row with ElementId 20 and bCreated true.
                        int index = 0;
                        foreach (string s1 in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
                        {
                            if (map1.UID.Equals(s1))
                            {
                                map1.FillColor = new SolidColorBrush(Colors.Green);
                                map1.bCreated = true;

                                map1.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[index];
                                break;
                            }
                            index++;
                        }
                        _ElementMappingCol.Add(map1);
                    }
                    else
                    {
                        // iProg is passed by ref, and SetOneEntity increments it only for kept
                        // rows, so the progress counts rows rather than entities.
                        if ((ShowProgress == true) && (progressView.Update(iProg)))
                        {
                            return false;
                        }
                        ElementMapping map = new ElementMapping();
                        // Rows rejected by SetOneEntity (no position, or excluded by the mode) are
                        // skipped. An exception skips only that entity.
                        if (SetOneEntity(ref map, ent, iMode, ref iProg))
                        {
                            _ElementMappingCol.Add(map);
                        }
                    }
                }
                catch
                {
                }
            }
            // After this sort, row order no longer follows entity order.
            if (_ElementMappingCol.Count > 0)
            {
                _ElementMappingCol = _ElementMappingCol.OrderBy(el => el.Description).ToList();
            }
            return true;
        }

        /// <summary>
        /// Marks the selected rows as not created, queues them in LINKo7GV._ElementMaps, and
        /// requests deletion. The marking is done before the deletion runs.
        /// </summary>
        private void DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList Mappingstodelete = ElementListView.SelectedItems;
            if (Mappingstodelete.Count == 0)
            {
                return;
            }
            if (GeneralUtils.MessageAsk("Are you sure you want to delete the selected elements?") == false)
            {
                return;
            }
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();
            // Works on a copy of the UIDs. The loop bound uses the original count, which equals
            // the copy's.
            List<string> PassedIds = new List<string>();
            foreach (string s1 in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                PassedIds.Add(s1);
            }

            // Every index whose UID matches sets the row white and points it at that index's
            // element id. Each selected row is queued whether or not it matched.
            foreach (ElementMapping map in Mappingstodelete)
            {
                for (int index1 = 0; index1 < LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Count; index1++)
                {
                    if (map.UID.Equals(PassedIds[index1]))
                    {
                        if (LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > index1)
                        {
                            map.FillColor = new SolidColorBrush(Colors.White);

                            map.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[index1];
                            map.bCreated = false;
                        }
                    }
                }
                LINKo7GV._ElementMaps.Add(map);
            }
            // The handler receives every selected row, including rows that had no created element.
            MakeRequest(RequestId.DeleteImportedElements);
        }

        /// <summary>
        /// Collects the live elements of the selected rows with their colors into parallel lists
        /// and requests that the colors be applied.
        /// </summary>
        private void ApplyColorinView_Click(object sender, RoutedEventArgs e)
        {
            // The selection and color lists are cleared before the empty-selection check, so an
            // empty selection still clears them.
            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();
            System.Collections.IList Mappingstodelete = ElementListView.SelectedItems;
            if (Mappingstodelete.Count == 0)
            {
                return;
            }
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();
            List<string> PassedIds = new List<string>();
            foreach (string s1 in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                PassedIds.Add(s1);
            }

            // Only matched UIDs with a live element add an entry. The element and its RED, GREEN
            // and BLUE go in at the same position in four lists.
            foreach (ElementMapping map in Mappingstodelete)
            {
                for (int index1 = 0; index1 < LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Count; index1++)
                {
                    if (map.UID.Equals(PassedIds[index1]))
                    {
                        if (LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > index1)
                        {
                            ElementId id = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[index1];
                            Element ele = LINKo7GV.Doc.GetElement(id);
                            if (ele != null)
                            {
                                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                                LINKo7GV.Reds.Add(map.RED);
                                LINKo7GV.Greens.Add(map.GREEN);
                                LINKo7GV.Blues.Add(map.BLUE);
                            }
                        }
                    }
                }
            }
            MakeRequest(RequestId.ApplyColorInVew);
        }
        /// <summary>
        /// Copies FillColor and ErrorMessage from each map in LINKo7GV._ElementMaps to the shown
        /// row with the same Index. It stops at the first such row.
        /// </summary>
        public void WakeUp1()
        {
            foreach (ElementMapping map in LINKo7GV._ElementMaps)
            {
                foreach (ElementMapping ent in _ElementMappingCol)
                {
                    if (map.Index == ent.Index)
                    {
                        ent.FillColor = map.FillColor;
                        ent.ErrorMessage = map.ErrorMessage;
                        // The error message also goes to the first entity in _ListedEntities with
                        // the same entity type and curve UID, so it is kept when the rows are
                        // rebuilt.
                        foreach (List<ExportEntity> Entities in _ListedEntities)
                        {
                            bool bFound = false;
                            foreach (ExportEntity e in Entities)
                            {
                                if (ent.ExportEnt._ExportedEntityType == e._ExportedEntityType)
                                {
                                    if (ent.ExportEnt._Curve.UId.Equals(e._Curve.UId))
                                    {
                                        e.ErrorMessage = ent.ErrorMessage;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                            {
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Applies the type already stored in _savedState to the rows and saves, using the same
        /// rules as after a dialog.
        /// </summary>
        public void WakeUp()
        {
            SetMappedTo();
        }
        /// <summary>
        /// Opens the type picker in list-only mode. It returns true only when the user confirms and
        /// a pipe type was actually chosen, which is stored in _savedState._PipeType.
        /// </summary>
        bool SetPipeType()
        {
            PickTypeView typ = new PickTypeView();
            typ.OnlyList = true;
            typ.ShowDialog();
            if (typ.OK)
            {
                LINKo7CurrentGlobalVars._savedState._PipeType = typ.thisType;
                if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs a pipe type first. Then it queues the selected rows, unless the user refuses a
        /// duplicate or nothing ends up queued.
        /// </summary>
        private void CreateInstance_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }
            GeneralUtils.GetAllImportedEntities();
            if (SetSelcetdItes())
            {
                if (LINKo7GV._ElementMaps.Count == 0)
                {
                    return;
                }
                MakeRequest(RequestId.CreateInstances);
            }
        }
        /// <summary>
        /// Writes the chosen type into a row and merges a MapperObject built from the row into the
        /// collection.
        /// </summary>
        void UpdateMappedEntity(ElementMapping ent, ElementType eletype)
        {
            MapperObject map = new MapperObject();
            ent.EleType = eletype;
            ent.FilePath = LINKo7GV._SymbolPath;
            ent.TypeName = eletype.Name;
            ent.FamilyName = eletype.FamilyName;
            // MappedTo reads "Family [Type]". Example: family "Tee" and type "Standard" give "Tee
            // [Standard]".
            ent.MappedTo = eletype.FamilyName + " [" + eletype.Name + "]";
            // The UID is recomputed from the row after the names change, and the MapperObject
            // copies it.
            ent._MappingUID = ent.SetMappedName();
            map.SetFromElement(ent);
            UpdateMappingCollection(map);
        }
        /// <summary>
        /// Maps rows to the type in _savedState, then rebinds and saves. Without a selected row
        /// nothing happens.
        /// </summary>
        void SetMappedTo()
        {
            if (_Selecteditm == null)
            {
                return;
            }

            // A family type takes precedence, and _PipeType is used only when no family type is
            // set.
            if (LINKo7CurrentGlobalVars._savedState.familyType != null)
            {
                foreach (ElementMapping ent in _ElementMappingCol)
                {
                    string selName = ent.SetMappedName();
                    // Without apply-to-all, only rows whose SetMappedName equals the selected
                    // row's are mapped. Example: two rows of the same part and size both take the
                    // new type.
                    if (bApplyToAll)
                    {
                        UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState.familyType);
                    }
                    else if (_Selecteditm.SetMappedName().Equals(selName))
                    {
                        UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState.familyType);
                    }
                }
            }
            else if (LINKo7CurrentGlobalVars._savedState._PipeType != null)
            {
                foreach (ElementMapping ent in _ElementMappingCol)
                {
                    if (bApplyToAll)
                    {
                        UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState._PipeType);
                    }
                    else if (_Selecteditm.SetMappedName().Equals(ent.SetMappedName()))
                    {
                        UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState._PipeType);
                    }
                }
            }
            // The list is bound again before saving, and the save may ask for a file location.
            ElementListView.ItemsSource = _ElementMappingCol;
            SaveMappingToFile();
        }

        /// <summary>
        /// Saves the mappings to a file the user chooses. It uses its own registry key, so the main
        /// mapping path used by later saves stays unchanged.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog
                    savedlg = new Microsoft.Win32.SaveFileDialog();
                string sPath = "";
                if (GeneralUtils.ReadFromRegistry("ElementMapperAs", "Path", ref sPath))
                {
                    savedlg.FileName = sPath;
                }

                savedlg.Filter = "Element Map File (*.xml)|*.xml";

                string sSaveFilePath = "";
                if (savedlg.ShowDialog() == true)
                {
                    sSaveFilePath = savedlg.FileName;
                    GeneralUtils.WriteToRegistry("ElementMapperAs", "Path", sSaveFilePath);
                    // The file is written only when mappings are loaded.
                    if (_MapperObjectCollection.Count > 0)
                    {
                        SaveMappingOptions(sSaveFilePath);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Starts from an empty collection and set, so a missing registry entry or missing file
        /// leaves no mappings at all.
        /// </summary>
        void LoadMapper()
        {
            _MapperObjectCollection = new List<MapperObject>();
            _uniquenames = new HashSet<string>();
            string sPath = "";
            // Reads the path from the registry, not from _MappingFilePath. LoadMappingButton_Click
            // writes the registry first, so both name the same file.
            if (GeneralUtils.ReadFromRegistry("ElementMapper", "Path", ref sPath))
            {
                if (File.Exists(sPath))
                {
                    _MappingFilePath = sPath;
                    if (ReadMapper())
                    {
                        SetMapper();
                    }
                }
            }
        }
        /// <summary>
        /// Lets the user pick a mapping file, records it as the current path in the field and
        /// registry, and loads it.
        /// </summary>
        private void LoadMappingButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog
                opendlg = new Microsoft.Win32.OpenFileDialog();

            opendlg.Filter = "Element Map File (*.xml)|*.xml";
            string sPath = "";
            if (GeneralUtils.ReadFromRegistry("ElementMapper", "Path", ref sPath))
            {
                string path = System.IO.Path.GetDirectoryName(sPath);
                opendlg.InitialDirectory = path;
            }

            if (opendlg.ShowDialog() == true)
            {
                _MappingFilePath = opendlg.FileName;
                GeneralUtils.WriteToRegistry("ElementMapper", "Path", _MappingFilePath);
                LoadMapper();
            }
        }
        /// <summary>
        /// Hands the live lists, including the mapper collection, to the modal auto-mapper dialog.
        /// </summary>
        private void AutoMapButton_Click(object sender, RoutedEventArgs e)
        {
            AutoMapperView autoMapper = new AutoMapperView(_AllExportEntities, _names, _AcadEntityExportedFile, _doc, _MapperObjectCollection);
            autoMapper.ShowDialog();
        }

        /// <summary>
        /// Opens the new-family dialog with Revit's family template path and the selected row's
        /// description. It requests GenerateNewType only on OK.
        /// </summary>
        private void AddNewType()
        {
            try
            {

                string path = LINKo7CurrentGlobalVars.m_revit.FamilyTemplatePath;
                NewFamilyView newFamilyView = new NewFamilyView(m_ExEvent, m_Handler, path, LINKo7GV.Doc, LINKo7CurrentGlobalVars.m_revit, _Selecteditm.Description);
                newFamilyView.ShowDialog();
                if (newFamilyView.OK)
                {
                    MakeRequest(RequestId.GenerateNewType);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Reads the export file into _AllExportEntities, resets the import globals, chooses units
        /// and the PID state, then loads the mappings and shows the data. Any exception, such as
        /// malformed XML, is swallowed and the previous display stays.
        /// </summary>
        private void RefreshList()
        {
            try
            {
                if (File.Exists(ExportPath))
                {
                    XmlSerializer x1 = new XmlSerializer(typeof(ExportFile));
                    ExportFile exportedfile;
                    using (StreamReader reader = new StreamReader(ExportPath))
                    {
                        exportedfile = (ExportFile)x1.Deserialize(reader);
                    }
                    // Tessellation, color and dFactor are reset to their defaults before the
                    // file's flags are read, so settings from an earlier file do not carry over.
                    LINKo7GV.MixedMode = false;
                    LINKo7GV.bTessellate = false;
                    _AcadEntityExportedFile = new AcadEntityExportedFile();
                    _AcadEntityExportedFile.FileType = exportedfile.FileType;
                    // Tessellation is enabled only when the text is exactly "WITH_TESSELATE".
                    // Colors are included only for exactly "Yes".
                    if (exportedfile.Tesselate.Equals("WITH_TESSELATE"))
                    {
                        _AcadEntityExportedFile.FileType = exportedfile.FileType;
                        LINKo7GV.bTessellate = true;
                    }
                    LINKo7GV.IncludeColor = false;
                    if (exportedfile.IncludeColor.Equals("Yes"))
                    {
                        LINKo7GV.IncludeColor = true;
                    }
                    LINKo7GV.dFactor = 1.0;


                    _AllExportEntities.Clear();
                    _AcadEntityExportedFile._AcadEntityDataCol = new List<AcadEntityData>();
                    // Units is set to "Inch" right before being parsed as a number. TryParse fails
                    // on that text, and dFactor then keeps 1.0.
                    _AcadEntityExportedFile.Units = "Inch";
                    foreach (ExportEntity ent in exportedfile._AllExportEntity)
                    {
                        _AllExportEntities.Add(ent);
                    }
                    if (_AllExportEntities.Count > 0)
                    {
                        AutoMapButton.IsEnabled = true;
                    }
                    double dUnitFactor;
                    if (double.TryParse(_AcadEntityExportedFile.Units, out dUnitFactor))
                    {
                        LINKo7GV.dFactor = dUnitFactor;
                    }

                    // The chain maps the unit text to IFCUnits, and Millimetre is used when no
                    // text matches. With the value assigned above, it ends at Inch.
                    LINKo7CurrentGlobalVars._savedState._IFCUnits = IFCUnits.Millimetre;
                    if (_AcadEntityExportedFile.Units.Equals("Meter"))
                    {
                        LINKo7CurrentGlobalVars._savedState._IFCUnits = IFCUnits.Metre;
                    }
                    else if (_AcadEntityExportedFile.Units.Equals("Centimetre"))
                    {
                        LINKo7CurrentGlobalVars._savedState._IFCUnits = IFCUnits.Centimetre;
                    }
                    else if (_AcadEntityExportedFile.Units.Equals("Foot"))
                    {
                        LINKo7CurrentGlobalVars._savedState._IFCUnits = IFCUnits.Foot;
                    }
                    else if (_AcadEntityExportedFile.Units.Equals("Inch"))
                    {
                        LINKo7CurrentGlobalVars._savedState._IFCUnits = IFCUnits.Inch;
                    }
                    AutoGenerateInstance.IsEnabled = true;
                    _bPid = false;
                    // PID files turn off generating instances. _bPid is reset above, so a later
                    // non-PID file is not treated as PID.
                    if (_AcadEntityExportedFile.FileType.Equals("PID"))
                    {
                        AutoGenerateInstance.IsEnabled = false;
                        _bPid = true;
                    }

                    // Non-PID files load the mapping file before DisplayAllData, so the rows see
                    // saved mappings. PID files are shown without mappings.
                    if (_AllExportEntities != null && _AllExportEntities.Count > 0)
                    {
                        if (_AcadEntityExportedFile.FileType.Equals("PID"))
                        {
                            DisplayAllData();
                        }
                        else
                        {
                            LoadMapper();
                            DisplayAllData();
                        }
                    }
                    else if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
                    {
                        DisplayAllData();
                    }
                    // The shared parameter file is set whenever the export file exists, even when
                    // it holds no entities.
                    GeneralUtils.SetSharedParametersFile(LINKo7GV._SharedFile, _doc);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lists the element types that fit the ManualType index, shows them in ElementSelectView,
        /// and stores the chosen type in the matching _savedState slot.
        /// </summary>
        void ShowSelectElements()
        {
            // Accessory is the default and so covers index 7 (Valve). Index 0 uses pipes, and the
            // other indexes use pipe fittings.
            BuiltInCategory cat = BuiltInCategory.OST_PipeAccessory;
            int index = ManualType.SelectedIndex;
            if (index == 0)
            {
                cat = BuiltInCategory.OST_PipeCurves;
            }
            else if (index == 1 || index == 2 || index == 3 || index == 4 || index == 5 || index == 6 || index == 8)
            {
                cat = BuiltInCategory.OST_PipeFitting;
            }

            Autodesk.Revit.DB.FilteredElementCollector collector =
             new Autodesk.Revit.DB.FilteredElementCollector(LINKo7GV.Doc).
             OfCategory(cat).
             WhereElementIsElementType();

            IList<ElementType> elementtypes = new List<ElementType>();
            // A type is kept when its upper-case family name contains the keyword for the index.
            // Pipes and valves keep every type.
            foreach (ElementType elementtype in collector)
            {
                if (index == 1 && elementtype.FamilyName.ToUpper().Contains("ELBOW"))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 if (index == 2 && elementtype.FamilyName.ToUpper().Contains("REDUCER"))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 // The keyword has a trailing space. Example: "TEE - GENERIC" matches, but a
                 // family name ending in "TEE" does not.
                 if (index == 3 && elementtype.FamilyName.ToUpper().Contains("TEE "))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 if (index == 4 && elementtype.FamilyName.ToUpper().Contains("CROSS"))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 if (index == 5 && elementtype.FamilyName.ToUpper().Contains("COUPLING"))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 if (index == 6 && elementtype.FamilyName.ToUpper().Contains("CAP"))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 if (index == 8 && elementtype.FamilyName.ToUpper().Contains("FLANGE"))
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                 // Reached only when no keyword test above matched. Indexes 0 and 7 always keep
                 // the type here.
                 if (index == 0 || index == 7)
                {
                    elementtypes.Add(elementtype);
                    continue;
                }
                // For indexes 1 to 6 and 8, a family symbol whose name did not match gets a second
                // chance through the "Part Type" value of its family, using the same keywords.
                if (elementtype is FamilySymbol)
                {
                    Parameter para = ((FamilySymbol)elementtype).Family.LookupParameter("Part Type");
                    if (para != null)
                    {
                        string val = para.AsValueString();
                        if (index == 1 && val.ToUpper().Contains("ELBOW"))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 2 && val.ToUpper().Contains("REDUCER"))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 3 && val.ToUpper().Contains("TEE "))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 4 && val.ToUpper().Contains("CROSS"))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 5 && val.ToUpper().Contains("COUPLING"))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 6 && val.ToUpper().Contains("CAP"))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 8 && val.ToUpper().Contains("FLANGE"))
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                        if (index == 0 || index == 7)
                        {
                            elementtypes.Add(elementtype);
                            continue;
                        }
                    }
                }
            }

            // Pipe sizes are refreshed before the dialog opens for pipe selection.
            if (cat == BuiltInCategory.OST_PipeCurves)
            {
                SetAllPipeSegments();
            }
            IList<ElementType> elementtypes1 = new List<ElementType>();

            // The second list passed to the dialog is always empty here.
            ElementSelectView ESView = new ElementSelectView(elementtypes, elementtypes1, m_ExEvent, m_Handler, (int)cat, 1, bSetSingleType);
            ESView.ShowDialog();
            if (ESView.OK)
            {
                // Stops if the dialog left no family type. Otherwise the slot chosen by the index
                // receives it, and index 0 fills no slot.
                if (LINKo7CurrentGlobalVars._savedState.familyType == null)
                {
                    return;
                }
                if (index == 1)
                {
                    LINKo7CurrentGlobalVars._savedState._ElbowSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 2)
                {
                    LINKo7CurrentGlobalVars._savedState._ReducerSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 3)
                {
                    LINKo7CurrentGlobalVars._savedState._TeeSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 4)
                {
                    LINKo7CurrentGlobalVars._savedState._CrossSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 5)
                {
                    LINKo7CurrentGlobalVars._savedState._CouplingSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 6)
                {
                    LINKo7CurrentGlobalVars._savedState._CapSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 7)
                {
                    LINKo7CurrentGlobalVars._savedState._ValveSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
                else if (index == 8)
                {
                    LINKo7CurrentGlobalVars._savedState._FlangeSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                }
            }
        }

        /// <summary>
        /// Refills LINKo7GV.PipeSizes with every nominal diameter of every segment in LINKo7GV.Doc,
        /// keeping duplicates. A segment whose GetSizes throws is skipped.
        /// </summary>
        void SetAllPipeSegments()
        {
            LINKo7GV.PipeSizes.Clear();
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            collector.OfClass(typeof(Segment));
            HashSet<string> hssizes = new HashSet<string>();
            foreach (Element ele in collector)
            {
                Segment seg = (Segment)ele;
                try
                {
                    IList<MEPSize> sizes = seg.GetSizes();
                    foreach (MEPSize size in sizes)
                    {
                        LINKo7GV.PipeSizes.Add(size.NominalDiameter);
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Picks default fitting and valve symbols from the document by case-sensitive family-name
        /// keywords.
        /// </summary>
        void SetFittings()
        {
            FilteredElementCollector collector =
            new FilteredElementCollector(LINKo7GV.Doc).
            OfCategory(BuiltInCategory.OST_PipeFitting).
            OfClass(typeof(FamilySymbol));

            // Clears the listed slots first, so a keyword that nothing matches leaves its slot
            // null. The flange slot is not cleared.
            LINKo7CurrentGlobalVars._savedState._ReducerSymbol = null;
            LINKo7CurrentGlobalVars._savedState._CrossSymbol = null;
            LINKo7CurrentGlobalVars._savedState._TeeSymbol = null;
            LINKo7CurrentGlobalVars._savedState._CapSymbol = null;
            LINKo7CurrentGlobalVars._savedState._ElbowSymbol = null;
            LINKo7CurrentGlobalVars._savedState._CouplingSymbol = null;
            LINKo7CurrentGlobalVars._savedState._ValveSymbol = null;

            // Each symbol fills at most one slot, tested in the order Transition, Cross, Tee, Cap,
            // Elbow, Coupling, and only the first match per slot is kept. Example: family "Tee
            // Cross" goes to the cross slot when that slot is empty.
            foreach (FamilySymbol elementtype in collector)
            {
                if (elementtype.FamilyName.Contains("Transition") && LINKo7CurrentGlobalVars._savedState._ReducerSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ReducerSymbol = elementtype;
                    continue;
                }
                if (elementtype.FamilyName.Contains("Cross") && LINKo7CurrentGlobalVars._savedState._CrossSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CrossSymbol = elementtype;
                    continue;
                }
                if (elementtype.FamilyName.Contains("Tee") && LINKo7CurrentGlobalVars._savedState._TeeSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._TeeSymbol = elementtype;
                    continue;
                }
                if (elementtype.FamilyName.Contains("Cap") && LINKo7CurrentGlobalVars._savedState._CapSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CapSymbol = elementtype;
                    continue;
                }
                if (elementtype.FamilyName.Contains("Elbow") && LINKo7CurrentGlobalVars._savedState._ElbowSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ElbowSymbol = elementtype;
                    continue;
                }

                if (elementtype.FamilyName.Contains("Coupling") && LINKo7CurrentGlobalVars._savedState._CouplingSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CouplingSymbol = elementtype;
                    continue;
                }
            }

            collector =
            new FilteredElementCollector(LINKo7GV.Doc).
            OfCategory(BuiltInCategory.OST_PipeAccessory).
            OfClass(typeof(FamilySymbol));

            // Only the first accessory whose family name contains "Valve" is used, and the loop
            // stops there.
            foreach (FamilySymbol elementtype in collector)
            {
                if (elementtype.FamilyName.Contains("Valve"))
                {
                    if (LINKo7CurrentGlobalVars._savedState._ValveSymbol == null)
                    {
                        LINKo7CurrentGlobalVars._savedState._ValveSymbol = elementtype;
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// Clears the pipe type, lets the user choose one through the pipe list, removes every
        /// routing preference rule from it, and picks default fittings.
        /// </summary>
        void AutoCreateInstances()
        {
            bCheckExists = true;
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMapsCol.Clear();
            SetAllPipeSegments();

            // Index 0 makes ShowSelectElements list pipe types. If no pipe type is set afterwards,
            // the method stops.
            ManualType.SelectedIndex = 0;
            LINKo7CurrentGlobalVars._savedState._PipeType = null;
            ShowSelectElements();
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                return;
            }
            foreach (RoutingPreferenceRuleGroupType type in Enum.GetValues(typeof(RoutingPreferenceRuleGroupType)))
            {
                int NoOfRules = LINKo7CurrentGlobalVars._savedState._PipeType.RoutingPreferenceManager.GetNumberOfRules(type);
                // Removing at position 0 as many times as there are rules empties the group.
                // Example: 3 rules gives three removals of the first rule.
                for (int i = 0; i != NoOfRules; ++i)
                {
                    LINKo7CurrentGlobalVars._savedState._PipeType.RoutingPreferenceManager.RemoveRule(type, 0);
                }
            }

            SetFittings();
        }


        /// <summary>
        /// Builds rows for every entity that is not yet created, asks for confirmation with counts,
        /// and queues them grouped by PnP class for CreateInstances.
        /// </summary>
        private void AutoGenerateInstance_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }
            bCheckExists = true;
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();

            LINKo7GV.AllPipes.Clear();
            LINKo7GV.AllEbows.Clear();
            LINKo7GV.AllTees.Clear();
            LINKo7GV.AllCrosses.Clear();
            LINKo7GV.AllFlanges.Clear();
            LINKo7GV.AllValves.Clear();
            LINKo7GV.AllCaps.Clear();
            LINKo7GV.AlCoupling.Clear();
            LINKo7GV.AlTransition.Clear();
            LINKo7GV.AlConnector.Clear();

            List<ElementMapping> AllOthers = new List<ElementMapping>();
            int iMapped = 0, iNotMapped = 0;
            int iDefaults = 0;
            List<ElementMapping> finalelements = new List<ElementMapping>();
            foreach (ExportEntity ent in _AllExportEntities)
            {
                ElementMapping map = new ElementMapping();
                int index1 = 0;
                // Mode 2 rejects entities already created, so they are counted as invalid along
                // with entities that have no position.
                if (SetOneEntity(ref map, ent, 2, ref index1) == false)
                {
                    iDefaults++;
                    continue;
                }
                if (map.EleType != null)
                {
                    iMapped++;
                }
                else
                {
                    iNotMapped++;
                }
                finalelements.Add(map);
            }

            // The message shows the total entity count together with the mapped, unmapped and
            // invalid counts. Cancelling stops before any list is filled.
            if (_AllExportEntities.Count > 0)
            {
                if (GeneralUtils.MessageAsk("You are about to Auto generate " + _AllExportEntities.Count +
                    " this may take a while. Are you sure you want to continue? " +
                    "\nMapped Items = " + iMapped + "\nUN-Mapped Items = " + iNotMapped + "\nInvalid Items = " + iDefaults) == false)
                {
                    return;
                }
            }

            // Rows without an entity or curve are dropped. PnP classes are compared ignoring case,
            // and Plug joins Cap and PipeBend joins Elbow.
            foreach (ElementMapping map in finalelements)
            {
                ElementMapping thisent = map;
                if (thisent.ExportEnt == null)
                {
                    continue;
                }
                if (thisent.ExportEnt._Curve == null)
                {
                    continue;
                }
                if (thisent.ExportEnt.PnPClass.Equals("Pipe", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllPipes.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Cap", StringComparison.CurrentCultureIgnoreCase) ||
                    thisent.ExportEnt.PnPClass.Equals("Plug", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllCaps.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Connector", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AlConnector.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Elbow", StringComparison.CurrentCultureIgnoreCase) ||
                    thisent.ExportEnt.PnPClass.Equals("PipeBend", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllEbows.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Flange", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllFlanges.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Tee", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllTees.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Cross", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllCrosses.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Valve", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllValves.Add(map);
                }
                else if (thisent.ExportEnt.PnPClass.Equals("Reducer", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AlTransition.Add(map);
                }
                else
                {
                    AllOthers.Add(map);
                }
            }

            // The queue order is pipes, flanges, elbows, connectors, tees, crosses, reducers,
            // valves, caps, then everything else. This order is passed to the handler unchanged.
            foreach (ElementMapping map in LINKo7GV.AllPipes)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AllFlanges)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AllEbows)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AlConnector)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AllTees)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AllCrosses)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AlTransition)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AllValves)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in LINKo7GV.AllCaps)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            foreach (ElementMapping map in AllOthers)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            if (LINKo7GV._ElementMaps.Count > 0)
            {
                MakeRequest(RequestId.CreateInstances);
            }
        }

        /// <summary>
        /// Loads a family file and its types through the handler. For TALRINO items, the user is
        /// warned when a beam or column is paired with a file path that does not name the matching
        /// structural category.
        /// </summary>
        private void MapFromLibrary_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resets apply-to-all and the symbol path so that nothing from an earlier mapping
                // carries into this one.
                bApplyToAll = false;
                LINKo7GV._SymbolPath = "";

                // Throws when no row is selected, and the catch then ends the method silently.
                LINKo7GV._bStructuralType = _Selecteditm.ExportEnt.IsStructural;

                // The family type is cleared so that a type from an earlier pick is not applied if
                // loading fails.
                LINKo7CurrentGlobalVars._savedState.familyType = null;
                string SelectFilePath = "";
                Microsoft.Win32.OpenFileDialog
                    opendlg = new Microsoft.Win32.OpenFileDialog();
                string sPath = "";
                opendlg.Filter = "Revit Family Type (*.rfa)|*.rfa";
                // The last family folder from the registry sets where the dialog opens.
                if (GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref sPath))
                {
                    string path = System.IO.Path.GetDirectoryName(sPath);
                    opendlg.InitialDirectory = path;
                }

                if (opendlg.ShowDialog() == true)
                {
                    SelectFilePath = opendlg.FileName;

                    // The path test is an upper-case substring check. Example: a path containing
                    // "Structural Framing" passes for a beam.
                    if (_Selecteditm.ExportEnt.Description.Equals("TALRINO"))
                    {
                        if (_Selecteditm.ElementType.Equals("Beam"))
                        {
                            if (SelectFilePath.ToUpper().Contains("STRUCTURAL FRAMING") == false)
                            {
                                if (GeneralUtils.MessageAsk("Warning: The selected member is a beam and you selected a different type." +
                                "\nAre you sure you want to continue?") == false)
                                {
                                    return;
                                }
                            }
                        }
                        if (_Selecteditm.ElementType.Equals("Column"))
                        {
                            if (SelectFilePath.ToUpper().Contains("STRUCTURAL COLUMNS") == false)
                            {
                                if (GeneralUtils.MessageAsk("Warning: The selected member is a column and you selected a different type." +
                                "\nAre you sure you want to continue?") == false)
                                {
                                    return;
                                }
                            }
                        }
                        if (_Selecteditm.ExportEnt.Description.Equals("TALRINO"))
                        {
                            LINKo7GV._bStructuralType = true;
                        }
                    }

                    // Only the folder is stored in the registry, and the full path goes to
                    // LINKo7GV._SymbolPath for the handler.
                    string path = System.IO.Path.GetDirectoryName(SelectFilePath);
                    GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", path);
                    LINKo7GV._SymbolPath = SelectFilePath;
                    // A second dialog picks the type to load. Its apply-to-all choice is kept
                    // before the request is made.
                    PickTypeView PView = new PickTypeView();
                    PView.ShowDialog();
                    if (PView.OK)
                    {
                        bApplyToAll = PView.bApplyToAll;
                        MakeRequest(RequestId.LoadFamilySysmbols);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Resets apply-to-all so that DisplayTypes starts from single-row mapping.
        /// </summary>
        private void MapFromSystem_Click(object sender, RoutedEventArgs e)
        {
            bApplyToAll = false;
            DisplayTypes();
        }

        /// <summary>
        /// Connects picked elements with the piping part chosen in ManualType by filling the shared
        /// points, connectors or selection, then making the matching request.
        /// </summary>
        private void AddConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            int index = ManualType.SelectedIndex;
            if (index < 0)
            {
                GeneralUtils.DisplayMessage("Please select a piping type first");
                return;
            }
            // Every branch needs a pipe type. If the user cancels the picker, nothing happens.
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }

            // Two pipes are extended or joined through ExtendPipe. A pipe and a family instance
            // also use ExtendPipe, and two family instances use CreatePipe.
            if (index == 0)
            {
                if (PickObjects("Pick first pipe", "Pick second pipe", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];

                    XYZ _pt1 = _pickedPoints[0];
                    XYZ _pt2 = _pickedPoints[1];
                    if ((ele1 is Autodesk.Revit.DB.Plumbing.Pipe) && (ele2 is Autodesk.Revit.DB.Plumbing.Pipe))
                    {
                        Autodesk.Revit.DB.Plumbing.Pipe pipe1 = ele1 as Autodesk.Revit.DB.Plumbing.Pipe;
                        Autodesk.Revit.DB.Plumbing.Pipe pipe2 = ele2 as Autodesk.Revit.DB.Plumbing.Pipe;

                        LINKo7CurrentGlobalVars._savedState._PipeType = pipe1.PipeType;

                        LocationCurve lc1 = pipe1.Location as LocationCurve;
                        LocationCurve lc2 = pipe2.Location as LocationCurve;

                        Curve c1 = lc1.Curve;
                        Curve c2 = lc2.Curve;

                        XYZ p11 = c1.GetEndPoint(0);
                        XYZ p12 = c1.GetEndPoint(1);

                        XYZ p21 = c2.GetEndPoint(0);
                        XYZ p22 = c2.GetEndPoint(1);

                        List<XYZ> Pts = new List<XYZ>();

                        // refpt is the end of the first pipe farther from the pick point. Example:
                        // a pick near p12 makes the distance to p11 larger, so refpt = p11.
                        XYZ refpt = p12;

                        if (_pt1.DistanceTo(p11) > _pt1.DistanceTo(p12))
                        {
                            refpt = p11;
                        }

                        Pts.Add(p11);
                        Pts.Add(p12);

                        Pts.Add(p21);
                        Pts.Add(p22);

                        // After SortPoints orders the four ends against refpt, the first and last
                        // points become Pt1 and Pt2 for the handler.
                        GeneralUtils.SortPoints(ref Pts, refpt);

                        LINKo7CurrentGlobalVars._savedState.Pt1 = Pts[0];
                        LINKo7CurrentGlobalVars._savedState.Pt2 = Pts[Pts.Count - 1];

                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(pipe1);
                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(pipe2);
                        MakeRequest(RequestId.ExtendPipe);
                    }
                    else
                    {
                        // The family's connection point is searched from the pipe's first end. If
                        // none is found, no request is made.
                        if ((ele1 is Autodesk.Revit.DB.Plumbing.Pipe) && (ele2 is FamilyInstance))
                        {
                            Autodesk.Revit.DB.Plumbing.Pipe pipe1 = ele1 as Autodesk.Revit.DB.Plumbing.Pipe;
                            FamilyInstance f1 = ele2 as FamilyInstance;
                            LINKo7CurrentGlobalVars._savedState._PipeType = pipe1.PipeType;


                            LocationCurve lc1 = pipe1.Location as LocationCurve;

                            Curve c1 = lc1.Curve;

                            XYZ p11 = c1.GetEndPoint(0);
                            XYZ p12 = c1.GetEndPoint(1);

                            XYZ MatchedPt = XYZ.Zero;
                            XYZ workingpt = new XYZ(p11.X, p11.Y, p11.Z);
                            if (GeneralUtils.GetConnectionPt(f1, ref workingpt))
                            {
                                MatchedPt = workingpt;

                                List<XYZ> Pts = new List<XYZ>();
                                Pts.Add(p11);
                                Pts.Add(p12);
                                Pts.Add(MatchedPt);

                                XYZ refpt = p12;

                                if (_pt1.DistanceTo(p11) > _pt1.DistanceTo(p12))
                                {
                                    refpt = p11;
                                }

                                GeneralUtils.SortPoints(ref Pts, refpt);

                                LINKo7CurrentGlobalVars._savedState.Pt1 = Pts[0];
                                LINKo7CurrentGlobalVars._savedState.Pt2 = Pts[Pts.Count - 1];

                                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(pipe1);
                                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(f1);
                                MakeRequest(RequestId.ExtendPipe);
                            }
                        }
                        else if ((ele1 is FamilyInstance) && (ele2 is FamilyInstance))
                        {
                            // Both connection points are searched from the picked points.
                            // CreatePipe is requested only when both are found.
                            FamilyInstance f1 = ele1 as FamilyInstance;
                            FamilyInstance f2 = ele2 as FamilyInstance;
                            XYZ workingpt = new XYZ(_pt1.X, _pt1.Y, _pt1.Z);
                            if (GeneralUtils.GetConnectionPt(f1, ref workingpt))
                            {
                                LINKo7CurrentGlobalVars._savedState.Pt1 = workingpt;

                                workingpt = new XYZ(_pt2.X, _pt2.Y, _pt2.Z);
                                if (GeneralUtils.GetConnectionPt(f2, ref workingpt))
                                {
                                    LINKo7CurrentGlobalVars._savedState.Pt2 = workingpt;
                                    MakeRequest(RequestId.CreatePipe);
                                }
                            }
                        }
                        else
                        {
                            GeneralUtils.DisplayMessage("The first selected element must be a pipe.");
                        }
                    }

                }
            }
            else if (index == 1)
            {
                // If no elbow symbol is set, the selection dialog runs first. If the user cancels
                // it, the symbol can still be null below.
                if (LINKo7CurrentGlobalVars._savedState._ElbowSymbol == null)
                {
                    ShowSelectElements();
                }

                // When the check box is on, the symbol is placed interactively and no picking
                // happens.
                if (CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._ElbowSymbol);
                    return;
                }

                if (PickObjects("Pick first piping component", "Pick second piping component", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];

                    XYZ _pt1 = _pickedPoints[0];
                    XYZ _pt2 = _pickedPoints[1];

                    // Elbows are made only between two pipes. Any other pair ends without a
                    // message.
                    if ((ele1 is Autodesk.Revit.DB.Plumbing.Pipe) && (ele2 is Autodesk.Revit.DB.Plumbing.Pipe))
                    {
                        Autodesk.Revit.DB.Plumbing.Pipe pipe1 = ele1 as Autodesk.Revit.DB.Plumbing.Pipe;
                        LINKo7CurrentGlobalVars._savedState._PipeType = pipe1.PipeType;

                        // The two connectors are found nearest each pick point and copied to
                        // LINKo7GV only when both are found.
                        Connector con1 = null;
                        Connector con2 = null;
                        if (GetConnectors(ele1, 2, _pt1, ref con1) == false)
                        {
                            return;
                        }
                        if (GetConnectors(ele2, 2, _pt2, ref con2) == false)
                        {
                            return;
                        }
                        LINKo7GV.con1 = con1;
                        LINKo7GV.con2 = con2;
                        MakeRequest(RequestId.CreateElbow);
                    }
                }
            }
            else if (index == 2)
            {
                if (LINKo7CurrentGlobalVars._savedState._ReducerSymbol == null)
                {
                    ShowSelectElements();
                }

                if (CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._ReducerSymbol);
                    return;
                }

                if (PickObjects("Pick first piping component", "Pick second piping component", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];

                    XYZ _pt1 = _pickedPoints[0];
                    XYZ _pt2 = _pickedPoints[1];

                    LINKo7GV.con1 = null;
                    LINKo7GV.con2 = null;
                    // The connectors are written straight into the static fields through ref, so a
                    // failed second search leaves con1 set and con2 null.
                    if (GetConnectors(ele1, 2, _pt1, ref LINKo7GV.con1) == false)
                    {
                        return;
                    }
                    if (GetConnectors(ele2, 2, _pt2, ref LINKo7GV.con2) == false)
                    {
                        return;
                    }

                    MakeRequest(RequestId.CreateReducer);
                }
            }
            else if (index == 3)
            {
                try
                {

                    if (LINKo7CurrentGlobalVars._savedState._TeeSymbol == null)
                    {
                        ShowSelectElements();
                    }

                    if (CommandAsCheck.IsChecked == true)
                    {
                        InsertAsCommand(LINKo7CurrentGlobalVars._savedState._TeeSymbol);
                        return;
                    }

                    // Three picks are needed: the two main pipes first, then the branch. Any
                    // element with connectors is accepted.
                    if (PickObjects("Pick first main pipe", "Pick second main pipe", "Pick branch pipe", "", 3))
                    {
                        Element ele1 = _SelectedElements[0];
                        Element ele2 = _SelectedElements[1];
                        Element ele3 = _SelectedElements[2];

                        XYZ _pt1 = _pickedPoints[0];
                        XYZ _pt2 = _pickedPoints[1];
                        XYZ _pt3 = _pickedPoints[2];

                        // Locals are used so that the static connectors stay null unless all three
                        // are found.
                        Connector connector1 = null;
                        Connector connector2 = null;
                        Connector connector3 = null;

                        LINKo7GV.con1 = null;
                        LINKo7GV.con2 = null;
                        LINKo7GV.con3 = null;

                        if (GetConnectors(ele1, 2, _pt1, ref connector1) == false)
                        {
                            return;
                        }
                        if (GetConnectors(ele2, 2, _pt2, ref connector2) == false)
                        {
                            return;
                        }
                        if (GetConnectors(ele3, 2, _pt3, ref connector3) == false)
                        {
                            return;
                        }

                        LINKo7GV.con1 = connector1;
                        LINKo7GV.con2 = connector2;
                        LINKo7GV.con3 = connector3;
                        MakeRequest(RequestId.CreateTee);
                    }
                }
                catch (Exception)
                {
                }
            }

            else if (index == 4)
            {
                if (LINKo7CurrentGlobalVars._savedState._CrossSymbol == null)
                {
                    ShowSelectElements();
                }

                if (CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._CrossSymbol);
                    return;
                }


                // A cross needs four picks, each resolved to its nearest connector in pick order.
                if (PickObjects("Pick first pipe", "Pick second pipe", "Pick third pipe", "Pick fourth pipe", 4))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];
                    Element ele3 = _SelectedElements[2];
                    Element ele4 = _SelectedElements[3];

                    XYZ _pt1 = _pickedPoints[0];
                    XYZ _pt2 = _pickedPoints[1];
                    XYZ _pt3 = _pickedPoints[2];
                    XYZ _pt4 = _pickedPoints[3];

                    LINKo7GV.con1 = null;
                    LINKo7GV.con2 = null;
                    LINKo7GV.con3 = null;
                    LINKo7GV.con4 = null;

                    if (GetConnectors(ele1, 2, _pt1, ref LINKo7GV.con1) == false)
                    {
                        return;
                    }
                    if (GetConnectors(ele2, 2, _pt2, ref LINKo7GV.con2) == false)
                    {
                        return;
                    }
                    if (GetConnectors(ele3, 2, _pt3, ref LINKo7GV.con3) == false)
                    {
                        return;
                    }
                    if (GetConnectors(ele4, 2, _pt4, ref LINKo7GV.con4) == false)
                    {
                        return;
                    }
                    MakeRequest(RequestId.CreateCross);
                }
            }

            else if (index == 5)
            {
                if (LINKo7CurrentGlobalVars._savedState._CouplingSymbol == null)
                {
                    ShowSelectElements();
                }

                if (CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._CouplingSymbol);
                    return;
                }

                if (PickObjects("Pick first pipe", "Pick second pipe", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];

                    XYZ _pt1 = _pickedPoints[0];
                    XYZ _pt2 = _pickedPoints[1];

                    LINKo7GV.con1 = null;
                    LINKo7GV.con2 = null;


                    if (GetConnectors(ele1, 2, _pt1, ref LINKo7GV.con1) == false)
                    {
                        return;
                    }
                    if (GetConnectors(ele2, 2, _pt2, ref LINKo7GV.con2) == false)
                    {
                        return;
                    }
                    MakeRequest(RequestId.CreateCoupling);
                }
            }

            else if (index == 6)
            {
                try
                {
                    if (LINKo7CurrentGlobalVars._savedState._CapSymbol == null)
                    {
                        ShowSelectElements();
                    }


                    if (CommandAsCheck.IsChecked == true)
                    {
                        InsertAsCommand(LINKo7CurrentGlobalVars._savedState._CapSymbol);
                        return;
                    }

                    // Caps use a rectangle selection instead of point picks. Cancelling it throws,
                    // and the catch ends the branch.
                    LINKo7GV.m_SelectedElements = LINKo7CurrentGlobalVars.m_UIDocument.Selection.PickElementsByRectangle("Pick pipes to add caps on all open ends");
                    if (LINKo7GV.m_SelectedElements.Count > 0)
                    {
                        MakeRequest(RequestId.CreateCap);
                    }
                }
                catch (Exception)
                {
                }
            }

            else if (index == 7)
            {
                if (LINKo7CurrentGlobalVars._savedState._ValveSymbol == null)
                {
                    ShowSelectElements();
                }
                try
                {
                    if (CommandAsCheck.IsChecked == true)
                    {
                        InsertAsCommand(LINKo7CurrentGlobalVars._savedState._ValveSymbol);
                        return;
                    }
                    if (PickObjects("Pick first pipe", "Pick second pipe", "", "", 2))
                    {
                        Element ele1 = _SelectedElements[0];
                        Element ele2 = _SelectedElements[1];

                        XYZ _pt1 = _pickedPoints[0];
                        XYZ _pt2 = _pickedPoints[1];

                        // Unlike the other branches, con1 and con2 are not reset to null before
                        // the search.
                        if (GetConnectors(ele1, 2, _pt1, ref LINKo7GV.con1) == false)
                        {
                            return;
                        }
                        if (GetConnectors(ele2, 2, _pt2, ref LINKo7GV.con2) == false)
                        {
                            return;
                        }
                        MakeRequest(RequestId.CreateValve);
                    }
                }
                catch
                {

                }
            }

            else if (index == 8)
            {
                try
                {
                    if (LINKo7CurrentGlobalVars._savedState._FlangeSymbol == null)
                    {
                        ShowSelectElements();
                    }

                    // Flanges are always placed interactively, whatever the check box says.
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._FlangeSymbol);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Queues every listed row with no live element in the model and requests CreateInstances.
        /// Nothing is requested when all rows exist.
        /// </summary>
        private void CreateInstanceRootAll_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();
            foreach (ElementMapping ent in _ElementMappingCol)
            {
                if (ElementExists(ent.UID) == false)
                {
                    LINKo7GV._ElementMaps.Add(ent);
                }
            }
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            MakeRequest(RequestId.CreateInstances);
        }

        /// <summary>
        /// Queues the selected rows, with the duplicate prompt from SetSelcetdItes, and requests
        /// creation from geometry.
        /// </summary>
        private void CreateGemoetry_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }
            GeneralUtils.GetAllImportedEntities();
            if (SetSelcetdItes())
            {
                MakeRequest(RequestId.CreateFromGeometry);
            }
        }
        /// <summary>
        /// Builds rows for all entities not yet created and sends them as one group for
        /// CreateFromGeometryAll.
        /// </summary>
        private void AutoGenerate_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }
            bCheckExists = true;
            GeneralUtils.GetAllImportedEntities();
            // _ElementMappingCol gets a new list here, while ElementListView stays bound to the
            // previous list.
            LINKo7GV._ElementMapsCol = new List<List<ElementMapping>>();
            _ElementMappingCol = new List<ElementMapping>();
            foreach (ExportEntity ent in _AllExportEntities)
            {
                ElementMapping map = new ElementMapping();
                int index1 = 0;
                if (SetOneEntity(ref map, ent, 2, ref index1))
                {
                    _ElementMappingCol.Add(map);
                }
            }
            // After this Add the count is at least 1, so the request below is always made.
            LINKo7GV._ElementMapsCol.Add(_ElementMappingCol);
            if (LINKo7GV._ElementMapsCol.Count > 0)
            {
                MakeRequest(RequestId.CreateFromGeometryAll);
            }
        }

        /// <summary>
        /// Queues rows for RequestId.GenerateRevitGeometry, skipping rows whose element already
        /// exists.
        /// </summary>
        private void CreateGeometryAll_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (SetPipeType() == false)
                {
                    return;
                }
            }
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();
            foreach (ElementMapping ent in _ElementMappingCol)
            {
                // TALRINO rows are always passed on. Other rows are passed only when no live element
                // exists for them.
                if (ent.Description.Equals("TALRINO"))
                {
                    LINKo7GV._ElementMaps.Add(ent);
                }
                else if (ElementExists(ent.UID) == false)
                {
                    LINKo7GV._ElementMaps.Add(ent);
                }
            }
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            MakeRequest(RequestId.GenerateRevitGeometry);
        }

        /// <summary>
        /// Fills one row from an export entity and returns false when the row has no position or
        /// iMode excludes it. index1 is the running row number and grows only for kept rows.
        /// </summary>
        bool SetOneEntity(ref ElementMapping map, ExportEntity ent, int iMode, ref int index1)
        {
            // The error message is copied only when the entity has a description.
            if (ent.Description.Length > 0)
            {
                map.ErrorMessage = ent.ErrorMessage;
            }


            if (ent.DisplayName.Equals("TALRINO"))
            {
                XYZ startpt = XYZ.Zero;
                XYZ endpt = XYZ.Zero;
                CurveEnt curenet = ent._Curve;

                List<PointXYZ> points = new List<PointXYZ>();

                if (points.Count > 1)
                {
                    if (points[0] != null && points[1] != null)
                    {
                        try
                        {
                            double z1 = points[0].z;
                            double z2 = points[1].z;
                            map.ElementType = "Beam";
                            map.iCategory = BuiltInCategory.OST_StructuralFraming;
                            if (Math.Abs(z1 - z2) > 1.0)
                            {
                                map.ElementType = "Column";
                                map.iCategory = BuiltInCategory.OST_StructuralColumns;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            map.ExportEnt = ent;
            map.Description = ent.DisplayName;
            if (ent.PnPClass.ToUpper().Equals("STRUCTURESTAIR"))
            {
                map.Description = "Stair";
            }
            map.RED = ent._Curve.Red;
            map.GREEN = ent._Curve.Green;
            map.BLUE = ent._Curve.Blue;
            // ElementType is assigned twice, and the entity's Description assigned next is the
            // value kept.
            map.ElementType = ent.Type + ent.Units;
            map.DrawingName = ent.Drawing;
            map.ElementType = ent.Description;
            // Without a stored position, arcs use Pt3, lines StartPt, and circles and ellipses
            // their own Position. Solids and PID entities get a new PointXYZ, so those rows are
            // kept.
            PointXYZ ThisPt = ent._Curve.Position;
            if (ThisPt == null)
            {
                if (ent._ExportedEntityType == ExportedEntityType.Arc)
                {
                    CEArc data = ent._Curve as CEArc;
                    ThisPt = data.Pt3;
                }
                else if (ent._ExportedEntityType == ExportedEntityType.Line)
                {
                    CELine data = ent._Curve as CELine;
                    ThisPt = data.StartPt;
                }
                if (ent._ExportedEntityType == ExportedEntityType.Circle)
                {
                    CECircle data = ent._Curve as CECircle;
                    ThisPt = data.Position;
                }
                if (ent._ExportedEntityType == ExportedEntityType.Ellipse)
                {
                    CEEllipse data = ent._Curve as CEEllipse;
                    ThisPt = data.Position;
                }
                if (ent._ExportedEntityType == ExportedEntityType.Solid3D)
                {
                    CESolid3D data = ent._Curve as CESolid3D;
                    ThisPt = new PointXYZ();
                }
                if (ent._ExportedEntityType == ExportedEntityType.PID)
                {
                    CEPID data = ent._Curve as CEPID;
                    ThisPt = new PointXYZ();
                }
            }
            if (ThisPt == null)
            {
                return false;
            }
            // Position text is "x,y,z" in the entity's own units, for example "1,2,3".
            map.Position = ThisPt.x.ToString() + "," + ThisPt.y.ToString() + "," + ThisPt.z.ToString();

            // The mapping UID is set before the lookup, which compares SetMappedName values on
            // both sides.
            map._MappingUID = map.SetMappedName();
            foreach (MapperObject elmap in _MapperObjectCollection)
            {
                if (map.SetMappedName().Equals(elmap.SetMappedName()))
                {
                    map.MappedTo = elmap.MappedTo;
                    map.FilePath = elmap.FilePath;
                    map.FamilyName = elmap.FamilyName;
                    map.TypeName = elmap.TypeName;
                    // A type found once is cached on the mapper entry, so later rows with the same
                    // mapping skip the document search.
                    if (elmap.EleType == null)
                    {
                        elmap.EleType = GetElementType(map, elmap);
                    }
                    if (elmap.EleType != null)
                    {
                        map.EleType = elmap.EleType;
                    }
                    else
                    {
                        // Corresponding type not found in Project
                        map.MappedTo = "";
                    }
                    break;
                }
            }

            // Created state comes from the parallel PASSEDUIDS lists. The first matching UID turns
            // the row green and takes the id at the same position.
            map.bCreated = false;

            map.UID = ent._Curve.UId;
            int index = 0;
            foreach (string s1 in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                if (map.UID.Equals(s1))
                {
                    map.FillColor = new SolidColorBrush(Colors.Green);
                    map.bCreated = true;

                    map.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[index];
                    break;
                }
                index++;
            }

            // Example: with iMode 3 a row whose MappedTo is "" is rejected before it gets an
            // Index. Mode 0 keeps every row.
            if (iMode == 1)
            {
                if (map.bCreated == false)
                {
                    return false;
                }
            }
            else if (iMode == 2)
            {
                if (map.bCreated == true)
                {
                    return false;
                }
            }
            else if (iMode == 3)
            {
                if (map.MappedTo.Length == 0)
                {
                    return false;
                }
            }
            else if (iMode == 4)
            {
                if (map.MappedTo.Length > 0)
                {
                    return false;
                }
            }

            // Example: three kept rows get Index 0, 1, 2. A rejected row does not use up a number.
            map.Index = index1++;
            if (ent._ExportedEntityType == ExportedEntityType.Equipment)
            {
                map.iCategory = BuiltInCategory.OST_MechanicalEquipment;
            }
            else if (ent._ExportedEntityType == ExportedEntityType.Pipe)
            {
                map.iCategory = BuiltInCategory.OST_PipeCurves;
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PipeSupport)
            {
                map.iCategory = BuiltInCategory.OST_StructuralColumns;
            }
            else if (ent.PnPClass.Equals("Connector"))
            {
                map.iCategory = BuiltInCategory.OST_PipeFitting;

            }
            else if (ent._ExportedEntityType == ExportedEntityType.PipeFitting || ent._ExportedEntityType == ExportedEntityType.Connector)
            {
                map.iCategory = BuiltInCategory.OST_PipeFitting;
                if (map.ExportEnt.DisplayName.Equals("Valve"))
                {
                    map.iCategory = BuiltInCategory.OST_PipeAccessory;
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntFooting)
            {
                map.iCategory = BuiltInCategory.OST_StructuralFoundation;
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntSteelEntity)
            {
                // The order of these tests decides the category. Example: a name with both
                // "GRATING" and "RAIL" takes the grating branch.
                if (ent.DisplayName.ToUpper().Contains("GRATING"))
                {
                    map.iCategory = BuiltInCategory.OST_StairsRailing;
                }
                else if (ent.DisplayName.ToUpper().Contains("RAIL"))
                {
                    map.iCategory = (BuiltInCategory)(-2000175);
                }
                else if (ent.DisplayName.ToUpper().Contains("STAIR") || map.Description.ToUpper().Contains("STAIR"))
                {
                    map.iCategory = BuiltInCategory.OST_Stairs;
                }
                else if (ent.DisplayName.ToUpper().Contains("LADDER"))
                {
                    map.iCategory = (BuiltInCategory)(-2000128);
                }

                // A steel entity with an empty description falls back to the entity's Description.
                if (map.Description.Length == 0)
                {
                    map.Description = ent.Description;
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
            {
                double Angle = 0;
                BuiltInCategory cat = BuiltInCategory.INVALID;
                XYZ pt1 = XYZ.Zero;
                XYZ pt2 = XYZ.Zero;
                // The category changes only when SetStructuralGemoetrydata succeeds. Otherwise
                // iCategory keeps the value it already had.
                if (GeneralUtils.SetStructuralGemoetrydata(map, ref Angle, ref pt1, ref pt2, ref cat))
                {
                    map.iCategory = cat;
                }
            }
            else
            {
                map.iCategory = BuiltInCategory.INVALID;
            }

            // Block references always end with the entity's description and the type text "Block
            // Reference", replacing the values set above.
            if (ent._ExportedEntityType == ExportedEntityType.BlockReference)
            {
                map.Description = ent.Description;
                map.ElementType = "Block Reference";
            }
            return true;
        }
    }
}
