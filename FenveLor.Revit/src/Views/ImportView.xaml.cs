/*
 * Loads an exported entity file into a dockable Revit pane, groups its entities into root
 * categories, and lists them as ElementMapping rows under a filter. It also lets the user map rows
 * to Revit family or pipe types, which are kept in an XML mapper file. RefreshPallete leads to
 * RefreshList, which deserializes the file and calls DisplayAllData; selecting a root then runs
 * ListCurrentItems, GetNextDataSet and SetOneEntity to build rows. For creation, deletion and
 * colouring, handlers fill shared state in LINKo7GV and LINKo7CurrentGlobalVars._savedState, then
 * MakeRequest stores a RequestId and raises the external event. RootListBox items and
 * _ListedEntities must stay index-aligned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Serialization;
using Microsoft.Win32;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveLor.Events;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.UI.Selection;
using System.Windows.Media;
using System.Xml;
using Autodesk.Revit.DB.Structure;
using FenveLor.ViewModels;
using System.Collections.Specialized;
namespace FenveLor.Views
{
    public partial class ImportView : System.Windows.Controls.Page, IDockablePaneProvider, INotifyPropertyChanged
   {
        /// <summary>
        /// Records the docking side and rectangle that SetupDockablePane reads later, so it only
        /// has an effect if called before Revit queries the provider. The four edges matter only
        /// when position is Floating; for any other position they are stored but not used.
        /// </summary>
        public void SetInitialDockingParameters(int left, int right, int top, int bottom, DockPosition position)
      {
         m_position = position;

          m_left = left;
          m_right = right;
         m_top = top;
          m_bottom = bottom;

      }
        #region class members
        /// <summary>
        /// When true, SetMappedTo applies the chosen type to every row of the current list. When
        /// false, it applies it only to rows whose SetMappedName equals the selected row's. It is
        /// copied from ElementSelectView or PickTypeView and reset to false by both map commands.
        /// </summary>
        private bool bApplyToAll = false;
        /// <summary>
        /// Fixed identifier under which this pane is registered and found; a different value
        /// registers a different pane.
        /// </summary>
        public static DockablePaneId PaneId = new DockablePaneId(new Guid("{944743E3-396E-4545-BC6D-1F9A25EA5F7D}"));
        /// <summary>
        /// Docking defaults used by SetupDockablePane when SetInitialDockingParameters is never
        /// called: left side, with a floating rectangle spanning 1 to 10 on both axes.
        /// </summary>
        private DockPosition m_position = DockPosition.Left;

        private int m_left = 1;

        private int m_right = 10;

       private int m_top = 1;

        private int m_bottom = 10;
        /// <summary>
        /// Mapping records read from and written to the mapper XML. _uniquenames holds their
        /// _MappingUID values and is the only guard against adding a record twice, so the two must
        /// be changed together.
        /// </summary>
        private List<MapperObject> _MapperObjectCollection = new List<MapperObject>();
        /// <summary>
        /// Rows bound to ElementListView for the selected root and filter. ListCurrentItems and
        /// GetNextDataSet rebuild and replace it. It stays null until the first listing, so
        /// handlers that loop over it need a listing first.
        /// </summary>
        private List<ElementMapping> _ElementMappingCol;
    
        /// <summary>
        /// Every entity from the loaded export file, in file order; RefreshList clears and refills
        /// it.
        /// </summary>
        private List<ExportEntity> _AllExportEntities = new List<ExportEntity>();
        /// <summary>
        /// One entity list per root name, added in the same sorted order as the RootListBox items,
        /// so RootListBox.SelectedIndex picks the matching list.
        /// </summary>
        private List<List<ExportEntity>> _ListedEntities = new List<List<ExportEntity>>();
        private Document _familyDocument;
        private Autodesk.Revit.Creation.FamilyItemFactory _creationFamily;
        /// <summary>
        /// Distinct root names built by SetRootItems and sorted before display.
        /// </summary>
        private List<string> _names = new List<string>();
        /// <summary>
        /// Set of _MappingUID values present in _MapperObjectCollection; UpdateMappingCollection
        /// adds a record only when its UID is new here.
        /// </summary>
        private HashSet<string> _uniquenames = new HashSet<string>();
        /// <summary>
        /// Path of the export file; RefreshList does nothing while it names no existing file.
        /// </summary>
        string ExportPath = "";
        /// <summary>
        /// Mapper XML path used by ReadMapper and SaveMappingToFile; it is set from the registry or
        /// from a file dialog.
        /// </summary>
        string _MappingFilePath = "";
        /// <summary>
        /// Entity list of the selected root. DisplayAllData also uses it as the list being filled
        /// for each name, until selecting the first root points it back at that root's list.
        /// </summary>
        List<ExportEntity> _CurrentDisplayedEntity;
        /// <summary>
        /// _SelectedElements and _pickedPoints are filled together by PickObject, so index i of
        /// both lists refers to the same pick. PickObjects clears both before a new series.
        /// </summary>
        private List<Element> _SelectedElements = new List<Element>();
        private List<XYZ> _pickedPoints = new List<XYZ>();
        /// <summary>
        /// Scratch list for the fallback path of GetConnectors; each fallback call clears it.
        /// </summary>
        private List<Connector> AllConnectors = new List<Connector>();
        private List<EntProperties> _ListedEntProperties;
        private Document _doc;
        /// <summary>
        /// External event raised by MakeRequest; its handler, m_Handler, carries the pending
        /// RequestId.
        /// </summary>
        private ExternalEvent m_ExEvent;
        private RequestHandler m_Handler;
        /// <summary>
        /// Row the menu commands act on. Selection and right-click both set it, so it follows the
        /// most recently clicked row.
        /// </summary>
        private ElementMapping _Selecteditm;
        /// <summary>
        /// Copy of the last ElementExists result.
        /// </summary>
        private bool bExists = false;
        private AcadEntityExportedFile _AcadEntityExportedFile;
        private Element SelectedElement;
        /// <summary>
        /// True only while SetTypeButton_Click runs ShowSelectElements. It is passed to
        /// ElementSelectView and reset once the modal dialog has closed.
        /// </summary>
        private bool bSetSingleType = false;
        /// <summary>
        /// True when the loaded file type is PID. GetNextDataSet then builds plain rows, the
        /// auto-generate-instance button is disabled, and no mapper file is loaded.
        /// </summary>
        private bool _bPid = false;
        private bool bCheckExists = false;
        #endregion
        #region construction
        /// <summary>
        /// Setting DataContext to the page itself lets XAML bindings reach its properties. The
        /// FilterCombo order defines the iMode values used by SetOneEntity: 0 All, 1 Created Only,
        /// 2 Not Created, 3 Mapped Only, 4 Not Mapped. The ManualType order defines the pickType
        /// and icat indices used by AddConnectionButton_Click and ShowSelectElements. Reordering
        /// either list therefore changes behaviour.
        /// </summary>
        public ImportView(ExternalEvent exEvent, RequestHandler handler)
        {
            InitializeComponent();
            this.DataContext = this;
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
            FilterCombo.Items.Add("All");
            FilterCombo.Items.Add("Created Only");
            FilterCombo.Items.Add("Not Created");
            FilterCombo.Items.Add("Mapped Only");
            FilterCombo.Items.Add("Not Mapped");
            // Selecting index 0 raises FilterCombo_SelectionChanged, which returns early unless
            // LINKo7GV.Import is set.
            FilterCombo.SelectedIndex = 0;
            this.ManualType.Items.Clear();
            this.ManualType.Items.Add("Pipe");
            this.ManualType.Items.Add("Elbow");
            this.ManualType.Items.Add("Reducer");
            this.ManualType.Items.Add("Tee");
            this.ManualType.Items.Add("Cross");
            this.ManualType.Items.Add("Coupling");
            this.ManualType.Items.Add("Cap");
            this.ManualType.Items.Add("Valve");
            this.ManualType.Items.Add("Flange");
            // Index 0 (Pipe) is preselected, so ShowSelectElements offers pipe types until the
            // user picks another kind.
            this.ManualType.SelectedIndex = 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name; nothing happens when no binding has
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// Revit calls this when the pane is registered. The pane starts hidden, with this page as
        /// its content, docked on the left. A floating rectangle is added only when
        /// SetInitialDockingParameters recorded Floating. Revit's Rectangle takes left, top, right,
        /// bottom, so the defaults give a box from 1,1 to 10,10.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
         
        data.VisibleByDefault = false;
        data.FrameworkElement = this;
        data.InitialState = new DockablePaneState();
        data.InitialState.DockPosition = DockPosition.Left;
        if(m_position==DockPosition.Floating)
        data.InitialState.SetFloatingRectangle(new  Autodesk.Revit.DB.Rectangle(m_left, m_top, m_right, m_bottom));
            
        }
        #endregion
        #region methods
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void EnableCommands(bool status)
        {
        }
        private void DozeOff()
        {
            EnableCommands(false);
        }
        /// <summary>
        /// Stores the request in the handler and raises the external event, so the handler runs
        /// later inside a valid Revit API context. Everything the handler needs must be placed in
        /// the shared LINKo7GV and _savedState fields before this call. Code after the call cannot
        /// assume the request has already run.
        /// </summary>
        private void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
            DozeOff();
        }
        /// <summary>
        /// Entry point for showing a document's data: stores the document, refills both tolerance
        /// lists and reloads the export file through RefreshList.
        /// </summary>
        public void RefreshPallete(Document doc)
        {
            _doc = doc;
            double dTol = 0.0;

            ToleranceCombo.Items.Clear();
            // Builds 21 tolerance entries from 0 to 0.8 in steps of 0.04, because dTol grows by
            // 0.01 and is multiplied by 4 before GeneralUtils.GetLengthS formats it. Index 6
            // preselects 0.24.
            for (int i = 0; i < 21; i++)
            {
                ToleranceCombo.Items.Add(GeneralUtils.GetLengthS(dTol * 4));
                dTol = dTol + 0.01;
            }
            // Setting the index raises ToleranceCombo_SelectionChanged, which parses the entry
            // back into LINKo7GV.dTol. Clearing the items first drops the selection to -1, which
            // that handler ignores.
            ToleranceCombo.SelectedIndex = 6;
            LevelTolerance.Items.Clear();
            // Ten level tolerances from 0 to 4.5 in steps of 0.5. Index 2 preselects 1.0 and,
            // through LevelTolerance_SelectionChanged, sets LINKo7GV.LevelTolerance.
            for (int i = 0; i < 10; i++)
            {
                LevelTolerance.Items.Add(GeneralUtils.GetLengthS(i * 0.5));
            }
            LevelTolerance.SelectedIndex = 2;
            RefreshList();
        }
        #endregion
        #region User command Actions
        /// <summary>
        /// Clears the root names and both lists before the dialog opens, so they stay empty even if
        /// the user cancels. The dialog starts in the folder of the last export file stored in the
        /// registry. On OK the new path is saved and RefreshPallete reloads everything with the
        /// current document.
        /// </summary>
        private void BrowseFileButton_Click(object sender, RoutedEventArgs e)
        {
            _names.Clear();
           RootListBox.Items.Clear();
            ElementListView.ItemsSource = null;
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "LINKo7 Export File (*.l7sf)|*.l7sf";
            string sPath = "";

            if (GeneralUtils.ReadFromRegistry("ExportFile", "Path", ref sPath))
            {
                string pathOnly = System.IO.Path.GetDirectoryName(sPath);
                openFileDialog.InitialDirectory = pathOnly;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                ExportPath = openFileDialog.FileName;
                GeneralUtils.WriteToRegistry("ExportFile", "Path", ExportPath);
                RefreshPallete(_doc);
            }
        }
        #endregion
        #region Misc UI eventHandlers
        /// <summary>
        /// Lists the selected root using the FilterCombo index as the filter mode; nothing happens
        /// while no filter is selected.
        /// </summary>
        public void ListSubItems()
        {
            int iIndex = FilterCombo.SelectedIndex;
            if (iIndex < 0)
            {
                return;
            }

            ListCurrentItems(iIndex);
        }
        /// <summary>
        /// Relists rows whenever another root is picked; a cleared list (index -1) is ignored.
        /// </summary>
        private void RootListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iIndex = RootListBox.SelectedIndex;
            if (iIndex < 0)
            {
                return;
            }

            ListSubItems();
        }
        /// <summary>
        /// Shows the selected row's details and publishes the row as LINKo7GV._Selecteditm. It
        /// returns early, with the property list already cleared, when the row index lies beyond
        /// the displayed entity list. Any exception is swallowed, which can leave the property and
        /// geometry panels partly filled.
        /// </summary>
        private void SetCurrentItem()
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
                
                int iIndex = ElementListView.SelectedIndex;
                if (iIndex < 0)
                {
                    return;
                }
                if (_CurrentDisplayedEntity.Count <= iIndex)
                {
                    return;
                }
                // TALRINO rows show no properties or geometry. For other rows, the selected row's
                // own export entity is shown.
                if (!_Selecteditm.Description.Equals("TALRINO"))
                {
                    _ListedEntProperties = new List<EntProperties>();
                    // Properties are stored as name=value strings, and only entries that split
                    // into exactly two parts are shown. So "Size=6" becomes Size / 6, while "Note"
                    // or "a=b=c" are skipped.
                    foreach (string sVal in _Selecteditm.ExportEnt.Properties)
                    {
                        string[] sk = sVal.Split('=');
                        if (sk.Length == 2)
                        {
                            EntProperties en = new EntProperties();
                            en.Name = sk[0];
                            en.Value = sk[1];
                            _ListedEntProperties.Add(en);
                        }

                    }
                    PropertyListView.ItemsSource = _ListedEntProperties;
                    GeometryListBox.Items.Clear();
                    // The geometry panel flattens _objData5, a list of lists of string
                    // collections, and adds each string as its own line. With no data the panel
                    // stays empty after being cleared.
                    if (_Selecteditm.ExportEnt._Curve._objData5 != null)
                    {
                        foreach (List<StringCollection> val in _Selecteditm.ExportEnt._Curve._objData5)
                        {
                            foreach (StringCollection vd in val)
                            {
                                foreach (string vl in vd)
                                {
                                    GeometryListBox.Items.Add(vl);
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
        private void ElementListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetCurrentItem();
        }
        /// <summary>
        /// Sets the general row menu items to bVal, so passing true enables them. CreateInstance
        /// and CreateFamily are not included and keep whatever state the last right-click gave
        /// them.
        /// </summary>
        private void DisableMenu(bool bVal)
        {
            this.MapFromSystem.IsEnabled = bVal;
            this.MapFromLibrary.IsEnabled = bVal;
            this.ZoomToElement.IsEnabled = bVal;
            this.UnMapFromLibrary.IsEnabled = bVal;
            this.DeleteElement.IsEnabled = bVal;
            this.CreateGemoetry.IsEnabled = bVal;
            this.RefreshElementList.IsEnabled = bVal;
        }
        /// <summary>
        /// Sets the two root-level menu items to bVal.
        /// </summary>
        private void DisableTypeMenu(bool bVal)
        {
            this.CreateInstanceRootAll.IsEnabled = bVal;
            this.CreateGeometryAll.IsEnabled = bVal;
        }
        /// <summary>
        /// Returns true as soon as one displayed entity has a non-empty MappedTo. It returns false
        /// when none does or the list is empty.
        /// </summary>
        private bool AreAllMappedTo()
        {
            foreach (ExportEntity entp in _CurrentDisplayedEntity)
            {
                if (entp.MappedTo.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Prepares the root context menu before it opens. Both items start disabled and are
        /// enabled only when a root is selected and its list is non-empty. Only the first entity is
        /// inspected, so a mixed group is judged by its first member. CreateInstanceRootAll then
        /// stays enabled only for non-PID files whose first entity has IsPlant3d or IsStructural
        /// set.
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
            bool bStructural = false;
            if (_CurrentDisplayedEntity[0].IsPlant3d||_CurrentDisplayedEntity[0].IsStructural)
            {
                bStructural = true;
            }

            if (_bPid||!bStructural)
            {
                this.CreateInstanceRootAll.IsEnabled = false;
            }

        }

        /// <summary>
        /// Removes the mapping of every selected row after confirmation. Mapper records are cleared
        /// before rows because the rows' _MappingUID values are the match keys, and the second loop
        /// empties them. Matching ignores case. The final SaveMappingToFile drops the now blank
        /// records, because SaveMappingOptions keeps only records with a non-blank MappedTo.
        /// </summary>
        private void UnMapFromLibrary_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList items = this.ElementListView.SelectedItems;
            if (items == null)
            {
                return;
            }
            if (!GeneralUtils.MessageAsk("Are you sure you want to remove mapping for the selected element?"))
            {
                return;
            }
            foreach (MapperObject obj in _MapperObjectCollection)
            {
                foreach (ElementMapping cm1 in items)
                {
                    if (obj._MappingUID.ToUpper().Equals(cm1._MappingUID.ToUpper()))
                    {
                        obj.MappedTo = "";
                        obj.TypeName ="";
                        obj.FilePath = "";
                        obj.EleType = null;
                        obj.FilePath = "";
                        _uniquenames.Remove(obj._MappingUID);
                        obj._MappingUID = "";
                        obj.FamilyName = "";
                    } 
                    
                }
            }
            foreach (ElementMapping cm in _ElementMappingCol)
            {
                foreach (ElementMapping cm1 in items)
                {
                    if (cm._MappingUID.ToUpper().Equals(cm1._MappingUID.ToUpper()))
                    {
                        cm.MappedTo = "";
                        cm.TypeName = "";
                        cm.EleType = null;
                        cm.FilePath = "";
                        cm._MappingUID = "";
                        cm.FamilyName = "";
                    }
                  
                }
            }
            _uniquenames.Remove(_Selecteditm._MappingUID);
            SaveMappingToFile();
        }
        #endregion
        #region Mapping Stuff
        /// <summary>
        /// Asks where to save the mapper file, starting from the last path in the registry. On OK
        /// it updates _MappingFilePath and the registry and returns true. On cancel both stay
        /// unchanged and it returns false.
        /// </summary>
        private bool GetSaveLocation()
        {
            string mapPath = "";
            SaveFileDialog openFileDialog = new SaveFileDialog();
            if (GeneralUtils.ReadFromRegistry("ElementMapper", "Path", ref mapPath))
            {

                openFileDialog.FileName = mapPath;
            }
            openFileDialog.Filter = "Element Map File (*.xml)|*.xml";

            if (openFileDialog.ShowDialog() == true)
            {
                _MappingFilePath = openFileDialog.FileName;
                GeneralUtils.WriteToRegistry("ElementMapper", "Path", _MappingFilePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes mapping records to MappingFilePath, or to a location chosen through
        /// GetSaveLocation when that file does not exist. Records with a blank MappedTo are dropped
        /// from both the file and _MapperObjectCollection: three records with one blank leave two
        /// in memory and two in the file. An empty collection returns false without writing; errors
        /// are shown as a message and return false.
        /// </summary>
        private bool SaveMappingOptions(string MappingFilePath)
        {
            try
            {
                if (_MapperObjectCollection.Count == 0)
                {
                    return false;
                }
               
                // If the target file does not exist, the user is asked for a location, and the
                // data is written there.
                if (!File.Exists(MappingFilePath))
                {
                    if (!GetSaveLocation())
                    {
                        return false;
                    }
                    MappingFilePath = _MappingFilePath;
                }
                // The file is a plain XML serialization of List<MapperObject>, the same shape
                // ReadMapper deserializes.
                XmlSerializer xSer = new XmlSerializer(typeof(List<MapperObject>));
                StreamWriter tw2 = new StreamWriter(MappingFilePath);
                List<MapperObject> copyCol = new List<MapperObject>();
                foreach (MapperObject bm in _MapperObjectCollection)
                {
                    if (bm.MappedTo.Trim().Length > 0)
                    {
                        copyCol.Add(bm);
                    }
                }
                _MapperObjectCollection.Clear();
                foreach (MapperObject bm1 in copyCol)
                {
                    _MapperObjectCollection.Add(bm1);
                }
                xSer.Serialize(tw2, copyCol);
                tw2.Close();
                return true;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
            return false;
        }
        /// <summary>
        /// Rebuilds _uniquenames from the loaded records, then rewrites each entity's MappedTo. A
        /// non-blank value is treated as a _MappingUID and, on the first record with that UID,
        /// replaced by the record's MappedTo text. Entities with no matching record keep their
        /// value, and blank ones are skipped.
        /// </summary>
        private void SetMapper()
        {
            _uniquenames.Clear();
            foreach (MapperObject obj in _MapperObjectCollection)
            {
                _uniquenames.Add(obj._MappingUID);
            }
            foreach (ExportEntity ent in _AllExportEntities)
            {
                if (ent.MappedTo.Trim().Length == 0)
                {
                    continue;
                }
                foreach (MapperObject elems in _MapperObjectCollection)
                {
                    if (ent.MappedTo.Equals(elems._MappingUID))
                    {
                        ent.MappedTo = elems.MappedTo;
                        break;
                    }
                }

            }

        }

        /// <summary>
        /// Saves the current records to _MappingFilePath. A missing file or an empty collection
        /// first asks for a location, and cancelling aborts. With an empty collection,
        /// SaveMappingOptions then writes nothing. Errors are swallowed.
        /// </summary>
        private void SaveMappingToFile()
        {
            try
            {
                if (!File.Exists(_MappingFilePath)||_MapperObjectCollection.Count==0)
                {
                    if (!GetSaveLocation())
                    {
                        return ;
                    }
                }
                SaveMappingOptions(_MappingFilePath);
            }
            catch (Exception)
            {

            }

        }
        /// <summary>
        /// Merges one record into the collection. The first record with the same _MappingUID
        /// (ordinal comparison) has its mapped text, family, type, description and path
        /// overwritten. ent itself is added only if its UID is new to _uniquenames, so an existing
        /// UID is updated in place and ent is discarded, while a new UID appends ent. This relies
        /// on _uniquenames matching the collection.
        /// </summary>
        private void UpdateMappingCollection(MapperObject ent)
        {
            try
            {
                foreach (MapperObject ck in _MapperObjectCollection)
                {
                    if (ck._MappingUID == ent._MappingUID)
                    {
                        ck.MappedTo = ent.MappedTo;
                        ck.FamilyName = ent.FamilyName;
                        ck.TypeName = ent.TypeName;
                        ck.Description = ent.Description;
                        ck.FilePath = ent.FilePath;
                        break;
                    }
                }
                if (_uniquenames.Add(ent._MappingUID))
                {
                    _MapperObjectCollection.Add(ent);
                }
            }
            catch
            {

            }
        }
        #endregion
        #region Misc handlers
        private void ElementListView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Runs only when the selected root is named StructureMember. A folder dialog is offered
        /// for each library path; cancelling moves to the next path, and the first OK processes the
        /// rows and stops. Rows without an entity, a curve or at least eight properties are skipped
        /// before GeneralUtils.SetStructuralGemoetrydata is called. A null root selection raises an
        /// exception that the empty catch absorbs.
        /// </summary>
        private void AutoMapping_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (RootListBox.SelectedItem.Equals("StructureMember"))
                {
                    LINKo7GV.GetRevitLib();
                    foreach (object obj in LINKo7CurrentGlobalVars.m_UIApplication.Application.GetLibraryPaths().Values)
                    {
                        System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                        folderBrowserDialog1.SelectedPath = (string)obj;
                        if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            foreach (ElementMapping map in _ElementMappingCol)
                            {

                                if (map.ExportEnt == null || map.ExportEnt._Curve == null)
                                {
                                    continue;
                                   
                                }
                                if (map.ExportEnt.Properties.Count < 8)
                                {
                                    continue;
                                }
                                    double dAngle = 0.0;
                                    BuiltInCategory category = BuiltInCategory.INVALID;
                                    XYZ startPt = XYZ.Zero;
                                    XYZ endPt = XYZ.Zero;
                                    GeneralUtils.SetStructuralGemoetrydata(map, ref dAngle, ref startPt, ref endPt, ref category);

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
        #endregion
        #region protected Methods
        /// <summary>
        /// Relists the current root with the new filter. It does nothing while LINKo7GV.Import is
        /// false, including any selection made before that flag is set.
        /// </summary>
        private void FilterCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!LINKo7GV.Import)
            {
                return;
            }
            bCheckExists = false;

            int iIndex = FilterCombo.SelectedIndex;
            if (iIndex < 0)
            {
                return;
            }

            ListCurrentItems(iIndex);
        }
        /// <summary>
        /// Reloads the export file from disk and rebuilds all lists.
        /// </summary>
        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }

        private void RootListBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion
        #region Element Stuff
        /// <summary>
        /// Tells whether an imported element for UID s still exists. PASSEDUIDS and
        /// PASSEDUIDS_ElementIds are parallel lists, so the id at the matching position is resolved
        /// in LINKo7GV.Doc. Every position holding s is tried: with UIDs [A, B, A] and the first
        /// A's element deleted, the second A can still give true. Positions beyond the id list and
        /// lookup errors count as not found.
        /// </summary>
        private bool ElementExists(string s)
        {
            bExists = false;
            int iVal = 0;

            foreach (string sVal in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                if (s.Equals(sVal)&& LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > iVal)
                {
                    ElementId eid = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[iVal];
                    try
                    {
                        Element el = LINKo7GV.Doc.GetElement(eid);
                        if (el != null)
                        {
                            bExists = true;
                            return true;
                        }
                    }
                    catch
                    {

                    }
                }
                iVal++;
            }
            return false;
        }
        /// <summary>
        /// Collects the selected rows into LINKo7GV._ElementMaps for a creation request, returning
        /// false only when the user declines a duplicate. Only the focus row _Selecteditm is
        /// checked for an existing element, after GeneralUtils.ResetPassedElements; other selected
        /// rows are queued without that check. For rows with a non-empty entity Description, each
        /// name=value property is passed to CreateSharedParameter with the entity's DisplayName.
        /// </summary>
        private bool SetSelcetdItes()
        {

            LINKo7GV._ElementMaps.Clear();
            if (_Selecteditm.UID.Length != 0)
            {
                GeneralUtils.ResetPassedElements();
                if (ElementExists(_Selecteditm.UID))
                {
                    if (!GeneralUtils.MessageAsk("Element already exists!. Are you sure you want to create a duplicate?"))
                    {
                        return false;
                    }
                }
            }
            foreach (ElementMapping map in ElementListView.SelectedItems)
            {
                LINKo7GV._ElementMaps.Add(map);
                foreach (string sVal in map.ExportEnt.Properties)
                {
                    string[] vList = sVal.Split('=');
                    if (vList.Length == 2&&map.ExportEnt.Description.Length>0)
                    {
                        GeneralUtils.CreateSharedParameter(vList[0], map.ExportEnt.DisplayName, SpecTypeId.String.Text);
                    }
                }
            }
            return true;
        }
       
        /// <summary>
        /// bSetSingleType is true only while ShowSelectElements runs. This works because
        /// ElementSelectView is shown modally, so ShowSelectElements returns only after the dialog
        /// closes.
        /// </summary>
        private void SetTypeButton_Click(object sender, RoutedEventArgs e)
        {
            bSetSingleType = true;
            ShowSelectElements();
            bSetSingleType = false;
        }
        #endregion
        /// <summary>
        /// Asks the user for a point on an element. On success the global point and the element are
        /// appended to _pickedPoints and _SelectedElements, and the element is kept in
        /// SelectedElement. Pressing Escape makes Revit throw, which is caught and reported as
        /// false.
        /// </summary>
        private bool PickObject(string sPrompt1)
        {
            try
            {
                Reference r1 = LINKo7CurrentGlobalVars.m_UIDocument.Selection.PickObject(ObjectType.PointOnElement, sPrompt1);
                if (r1 != null)
                {
                    XYZ pt1 = r1.GlobalPoint;
                    _pickedPoints.Add(pt1);
                    ElementId eid1 = r1.ElementId;
                    SelectedElement = LINKo7GV.Doc.GetElement(eid1);
                    _SelectedElements.Add(SelectedElement as Element);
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
        /// Clears earlier picks, then asks for iCount points (1 to 4) using the prompts in order,
        /// stopping at the first failed or cancelled pick. For iCount 3, prompts one to three are
        /// used and the fourth is ignored. Any other count returns false without asking. The final
        /// count check confirms that exactly iCount elements were collected.
        /// </summary>
        private bool PickObjects(string sPrompt1, string sPrompt2, string sPrompt3, string sPrompt4, int iCount)
        {

            _pickedPoints.Clear();
            _SelectedElements.Clear();
            if (iCount == 2)
            {
                if (!PickObject(sPrompt1))
                {
                    return false;
                }
                if (!PickObject(sPrompt2))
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
                if (!PickObject(sPrompt1))
                {
                    return false;
                }
                if (!PickObject(sPrompt2))
                {
                    return false;
                }
                if (!PickObject(sPrompt3))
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
                if (!PickObject(sPrompt1))
                {
                    return false;
                }
                if (!PickObject(sPrompt2))
                {
                    return false;
                }
                if (!PickObject(sPrompt3))
                {
                    return false;
                }
                if (!PickObject(sPrompt4))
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
                if (!PickObject(sPrompt1))
                {
                    return false;
                }

                if (_SelectedElements.Count == 1)
                {
                    return true;
                }
                return false;

            }
            return false;
        }

        /// <summary>
        /// Finds the connector of ele nearest the picked point. Util.GetConnectorAt is tried first
        /// with a 0.001 tolerance and is accepted only when both its result and its out connector
        /// are non-null. Otherwise the connectors of a pipe, or of a family instance with an MEP
        /// model, are read. With exactly two, the one whose origin is closer to pt wins (ties go to
        /// the second); with one, it is used; anything else returns false.
        /// </summary>
        private bool GetConnectors(Element ele, int icount, XYZ pt, ref Connector con)
        {
            try
            {
                Connector dConnector = null;
                #region actual call
                Connector newCon = Util.GetConnectorAt(ele, pt, out dConnector, 0.001);
                #endregion
                if (newCon != null && dConnector != null)
                {
                    // con is written only on success, so a static field passed by ref keeps its
                    // previous value when the lookup fails.
                    con = newCon;
                    return true;
                }

                #region Manual
                AllConnectors.Clear();
                if (ele == null)
                {
                    return false;
                }
                ConnectorSet cons = null;
                if (ele is Autodesk.Revit.DB.Plumbing.Pipe)
                {
                    cons = (ele as Autodesk.Revit.DB.Plumbing.Pipe).ConnectorManager.Connectors;
                }
                else if (ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    if (fi.MEPModel != null)
                    {
                        cons = fi.MEPModel.ConnectorManager.Connectors;
                    }

                }
                if (cons != null)
                {

                    foreach (Connector con1 in cons)
                    {
                        AllConnectors.Add(con1);
                    }
                    // Example: connector origins 2 and 5 away from the pick point select the first
                    // connector.
                    if (AllConnectors.Count == 2)
                    {
                        double dist1 = AllConnectors[0].Origin.DistanceTo(pt);
                        double dist2 = AllConnectors[1].Origin.DistanceTo(pt);
                        if (dist1 < dist2)
                        {
                            con = AllConnectors[0];
                            return true;
                        }
                        else
                        {
                            con = AllConnectors[1];
                            return true;
                        }
                    }
                    if (AllConnectors.Count == 1)
                    {
                        con = AllConnectors[0];
                        return true;
                    }
                }
                #endregion
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Adjusts the row menu before it opens. DisableMenu enables its items first, so a later
        /// failure leaves them enabled. ZoomToElement is disabled when the scaled position lies
        /// within 0.001 of the origin. For a single row, drawing-type entities lose creation and
        /// mapping items, pipe fittings enable CreateFamily, and rows unmapped on both entity and
        /// row disable UnMapFromLibrary and CreateInstance. With several rows selected, these extra
        /// items are left as they were.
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
                PointXYZ pos = _Selecteditm.ExportEnt._Curve.Position;
                if (pos == null)
                {
                    return;
                }
                // The stored position is multiplied by GeneralUtils.GetScalefactor on each axis,
                // as in ZoomToElement_Click, so both work from the same point.
                XYZ zoomPt = new XYZ(pos.x * GeneralUtils.GetScalefactor(), pos.y * GeneralUtils.GetScalefactor(), pos.z * GeneralUtils.GetScalefactor());
                if (zoomPt.DistanceTo(XYZ.Zero) < 0.001)
                {
                    ZoomToElement.IsEnabled = false;
                }
                else
                {
                    ZoomToElement.IsEnabled = true;
                }
                if (ElementListView.SelectedItems.Count<=1)
                {
                    if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PID || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Arc || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Line || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Circle || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Ellipse || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Text  || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Dimension|| _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Solid3D || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Polyline || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Face || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.SubDMesh)
                    {
                        this.CreateInstance.IsEnabled = false;
                        this.MapFromSystem.IsEnabled = false;
                        this.MapFromLibrary.IsEnabled = false;
                        this.CreateFamily.IsEnabled = false;
                        UnMapFromLibrary.IsEnabled = false;
                    }
                    else
                    {
                        if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting)
                        {
                            CreateFamily.IsEnabled = true;
                        }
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
        /// Derives a new type only for pipe fittings, equipment, instruments, connectors and pipe
        /// supports; other rows get a message. Both _Selecteditm and LINKo7GV._Selecteditm are
        /// first refreshed from the current selection. AddNewType may queue GenerateNewType, and
        /// LINKo7GV.OpenFromLibrary is set to false after it returns.
        /// </summary>
        private void CreateFamily_Click(object sender, RoutedEventArgs e)
        {
            _Selecteditm = LINKo7GV._Selecteditm = ElementListView.SelectedItem as ElementMapping;
            if (_Selecteditm != null)
            {
                if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Equipment || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Instrument || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.Connector || _Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeSupport)
                {
                    AddNewType();
                    LINKo7GV.OpenFromLibrary = false;

                }
                else
                {
                    GeneralUtils.DisplayMessage("Selected type is not valid to derive new types from");
                }
            }

        }

        /// <summary>
        /// Converts the chosen display string back into a length with GeneralUtils.GetLengthD1 and
        /// stores it in LINKo7GV.dTol. Parse errors are ignored, and the old value stays.
        /// </summary>
        private void ToleranceCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int iIndex = ToleranceCombo.SelectedIndex;
                if (iIndex < 0)
                {
                    return;
                }
                LINKo7GV.dTol = GeneralUtils.GetLengthD1(ToleranceCombo.Items[iIndex].ToString());
            }
            catch
            {
            }
        }
        /// <summary>
        /// Marks rows white whose ElementId no longer resolves in the document; rows whose element
        /// still exists keep their colour. The list is then rebound to the view.
        /// </summary>
        private void RefreshList_Click(object sender, RoutedEventArgs e)
        {
          
            foreach (ElementMapping elm in _ElementMappingCol)
            {
                ElementId ely = elm.ElementId;
                Element elt = LINKo7GV.Doc.GetElement(ely);
                if (elt == null)
                {
                    elm.FillColor = new SolidColorBrush(Colors.White);
                }

            }
            ElementListView.ItemsSource = _ElementMappingCol;
        }
        /// <summary>
        /// Starts Revit's interactive placement for the given type through
        /// PostRequestForElementTypePlacement. A null symbol or any error is silently ignored.
        /// </summary>
        private void InsertAsCommand(FamilySymbol _Symbol)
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
        /// Works like ToleranceCombo_SelectionChanged but writes LINKo7GV.LevelTolerance.
        /// </summary>
        private void LevelTolerance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int iIndex = LevelTolerance.SelectedIndex;
                if (iIndex < 0)
                {
                    return;
                }
                LINKo7GV.LevelTolerance = GeneralUtils.GetLengthD1(LevelTolerance.Items[iIndex].ToString());
            }
            catch (Exception)
            {


            }
        }
      
        /// <summary>
        /// Returns the value of the first name=value entry whose name equals sval exactly
        /// (case-sensitive), or an empty string. Only the text between the first and second '=' is
        /// returned, so for "Len=5=6" with sval Len the result is 5.
        /// </summary>
        public string GetProp(string sval, List<string> PropNames)
        {
            for (int i = 0; i < PropNames.Count; i++)
            {
                string[] vals = PropNames[i].ToString().Split('=');
                if (vals.Length > 1)
                {
                    if (sval.Equals(vals[0]))
                    {
                        return vals[1];
                    }
                }
            }
            return "";

        }
        /// <summary>
        /// Builds the sorted, distinct root names. For TALRINO files with data they come from each
        /// record's Category. Otherwise each entity's PnPClass is used, falling back to
        /// DisplayName, and that fallback is written back into PnPClass so DisplayAllData can group
        /// by PnPClass alone. Entities with both empty join no group. DisplayAllData follows the
        /// sorted order for RootListBox and _ListedEntities.
        /// </summary>
        private void SetRootItems()
        {
            _names.Clear();
            HashSet<string> names1 = new HashSet<string>();
            if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
            {
                foreach (TALRINOData talrino in _AcadEntityExportedFile._TALRINODatadataCol)
                {
                    string sVal = talrino.Category;
                    if (sVal.Length > 0)
                    {
                        if (names1.Add(sVal))
                        {
                            _names.Add(sVal);
                        }
                    }
                }
               
                
              
            }
            else
            {
                foreach (ExportEntity ent in _AllExportEntities)
                {
                    string sVal = ent.PnPClass;
                    if (sVal.Length == 0)
                    {
                        sVal = ent.DisplayName;
                    }
                    if (sVal.Length > 0)
                    {

                        if (names1.Add(sVal))
                        {
                            _names.Add(sVal);
                        }
                        ent.PnPClass = sVal;
                    }
                }
            }
            _names = _names.OrderBy(q => q).ToList<string>();
        }
        /// <summary>
        /// Builds rows for the current root and shows a progress window only from 100 entities up;
        /// 99 entities run silently. Returns false when the user cancels the progress window, which
        /// is disposed either way.
        /// </summary>
        private bool SetOneRootItems(int iMode)
        {
          
            bool bResult = true;
            if (_CurrentDisplayedEntity.Count < 100)
            {
                bResult = GetNextDataSet(null, false, iMode);
            }
            else
            {
                using (ProgressBarView progView = new ProgressBarView("Collecting Data ...", _CurrentDisplayedEntity.Count))
                {
                    bResult = GetNextDataSet(progView, true, iMode);
                }

            }
            return bResult;
        }

        /// <summary>
        /// Shows the rows of the selected root under filter iMode. Binding happens after
        /// SetOneRootItems because GetNextDataSet replaces _ElementMappingCol with a sorted list;
        /// binding earlier would keep the unsorted one. The count box shows the accepted rows. A
        /// cancelled progress window leaves the partial set bound.
        /// </summary>
        private void ListCurrentItems(int iMode)
        {
            GeneralUtils.GetAllImportedEntities();
            ElementListView.ItemsSource = null;
            int iIndex = RootListBox.SelectedIndex;
            if (iIndex < 0)
            {
                return;
            }
            // Guards against a RootListBox index that has no matching entity list.
            if (_ListedEntities.Count <= iIndex)
            {
                return;
            }
            _CurrentDisplayedEntity = _ListedEntities[iIndex];
            _ElementMappingCol = new List<ElementMapping>();
            SetOneRootItems(iMode);
           
            
            ElementListView.ItemsSource = _ElementMappingCol;
            NumberBox.Text = _ElementMappingCol.Count.ToString();
        }
        /// <summary>
        /// Replaces _MapperObjectCollection with the records in _MappingFilePath and returns true,
        /// or returns false without change when the file is missing. Parse errors are not caught
        /// here and reach the caller. _uniquenames is not touched, so SetMapper must follow to
        /// rebuild it.
        /// </summary>
        private bool ReadMapper()
        {
            if (!File.Exists(_MappingFilePath))
            {
                return false;
            }
            XmlSerializer xSer = new XmlSerializer(typeof(List<MapperObject>));
            FileStream fs = new FileStream(_MappingFilePath, FileMode.Open);
            XmlReader reader = XmlReader.Create(fs);
            _MapperObjectCollection = (List<MapperObject>)xSer.Deserialize(reader);
            fs.Close();
            return true;
        }
        /// <summary>
        /// Rebuilds the root list and the per-root entity lists in step, one list per name, so
        /// their indices match. Nothing happens without a document. Selecting the first root raises
        /// RootListBox_SelectionChanged, which lists that root. Finally LINKo7GV.PipeSizes is
        /// refilled with the nominal diameter of every size of every pipe segment, so a diameter
        /// shared by several segments appears more than once. Any error is swallowed.
        /// </summary>
        private void DisplayAllData()
        {

            try
            {
                if (_doc == null)
                {
                    return;
                }
                _ListedEntities.Clear();

                SetRootItems();
                RootListBox.Items.Clear();
                foreach (string s1 in _names)
                {
                    _CurrentDisplayedEntity = new List<ExportEntity>();
                    RootListBox.Items.Add(s1);
                    if (_AcadEntityExportedFile.FileType.Equals("TALRINO") && _AcadEntityExportedFile._TALRINODatadataCol.Count > 0)
                    {

                        // Each TALRINO record of this category becomes an AcadEntityData:
                        // properties are joined as name=value, the start and end points are added
                        // as ports, and each face point is written as three strings.
                        foreach (TALRINOData talrino in _AcadEntityExportedFile._TALRINODatadataCol)
                        {
                            if (s1.Equals(talrino.Category))
                            {
                                AcadEntityData _AcadEntityData = new AcadEntityData();
                                List<List<StringCollection>> faces = new List<List<StringCollection>>();
                                ExportedPartData _plant = new ExportedPartData();
                                // PropNames and PropValues are parallel, and the loop runs over
                                // PropNames. A shorter PropValues list throws, and the outer catch
                                // then ends the whole display.
                                for (int i = 0; i < talrino.PropNames.Count; i++)
                                {
                                    _plant.PropNames.Add(talrino.PropNames[i] + "=" + talrino.PropValues[i]);
                                }
                                _plant.PnPClassName = "TALRINO";
                                _plant.Ports.Add(talrino.StartPt);
                                _plant.Ports.Add(talrino.EndPt);
                                foreach (List<PointXYZ> pts1 in talrino._Facepoints)
                                {
                                    List<StringCollection> values = new List<StringCollection>();
                                    foreach (PointXYZ pt in pts1)
                                    {
                                        StringCollection vals = new StringCollection();
                                        // Face points are divided by 304.8, the number of
                                        // millimetres in one foot, so a 3048 mm coordinate is
                                        // stored as "10". Only TALRINO face points are converted
                                        // here. Ports are added unconverted.
                                        string sVal = (pt.x / 304.8).ToString();
                                        vals.Add(sVal);
                                        sVal = (pt.y / 304.8).ToString();
                                        vals.Add(sVal);
                                        sVal = (pt.z / 304.8).ToString();
                                        vals.Add(sVal);
                                        values.Add(vals);
                                    }
                                    faces.Add(values);
                                }
                                _AcadEntityData.DisplayedName = talrino.PureRole;
                                _AcadEntityData.Discription = "TALRINO";
                                _AcadEntityData._plant = _plant;
                                _AcadEntityData.objData5 = faces;
                                

                            }
                        }
                        // For TALRINO files the group added per category is left empty here. The
                        // AcadEntityData built above is not attached to it.
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                    else
                    {
                        // Non-TALRINO grouping matches PnPClass exactly against the root name.
                        // This relies on SetRootItems having copied DisplayName into empty
                        // PnPClass values.
                        foreach (ExportEntity ent in _AllExportEntities)
                        {
                            if (s1.Equals(ent.PnPClass))
                            {
                                _CurrentDisplayedEntity.Add(ent);
                            }
                        }
                        _ListedEntities.Add(_CurrentDisplayedEntity);
                    }
                }
                // The index is set only when there is at least one root, so an empty file leaves
                // no rows listed.
                if (RootListBox.Items.Count > 0)
                {
                    RootListBox.SelectedIndex = 0;
                }
                LINKo7GV.PipeSizes.Clear();
                FilteredElementCollector segCollection = new FilteredElementCollector(_doc);
                segCollection.OfClass(typeof(Segment));
                foreach (Element ele in segCollection)
                {

                    Segment seg = (Segment)ele;
                    try
                    {
                        foreach (MEPSize siz in seg.GetSizes())
                        {
                            LINKo7GV.PipeSizes.Add(siz.NominalDiameter);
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
        /// Chooses a structural category for a TALRINO row. With exactly eight properties, the
        /// values after '=' in entries 4 and 7 are compared; a difference above 0.01 gives columns,
        /// otherwise framing. So 0 and 3000 give columns, while 1500 and 1500.005 give framing.
        /// When neither case sets it, cat keeps the caller's value.
        /// </summary>
        private void SetTALRINOMapping(ref BuiltInCategory cat)
        {
            if (_Selecteditm.ExportEnt.Properties.Count == 8)
            {
                string[] sSVals = _Selecteditm.ExportEnt.Properties[4].Split('=');
                string[] sEVals = _Selecteditm.ExportEnt.Properties[7].Split('=');
                double dVal1 = GeneralUtils.ConvertToDouble(sSVals[1]);
                double dVal2 = GeneralUtils.ConvertToDouble(sEVals[1]);
                if (Math.Abs(dVal1 - dVal2) > 0.01)
                {
                    cat = BuiltInCategory.OST_StructuralColumns;
                }
                else
                {
                    cat = BuiltInCategory.OST_StructuralFraming;
                }
            }
            else if (_Selecteditm.Description.Equals("TALRINO"))
            {
                List<PointXYZ> pts = new List<PointXYZ>();

                if (pts.Count > 1)
                {
                    if (pts[0] != null && pts[1] != null)
                    {
                        double dz1 = pts[0].z;
                        double dz2 = pts[1].z;
                        if (Math.Abs(dz1 - dz2) > 0.01)
                        {
                            cat = BuiltInCategory.OST_StructuralColumns;
                        }
                        else
                        {
                            cat = BuiltInCategory.OST_StructuralFraming;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Offers existing types of the selected row's category and maps the row to the one chosen.
        /// TALRINO rows get their category from SetTALRINOMapping; other rows use iCategory, and
        /// INVALID stops with a message. Types are split into matching candidates and types from
        /// families with no matching candidate. On OK, bApplyToAll is copied and SetMappedTo reads
        /// the chosen type from _savedState.familyType or _PipeType.
        /// </summary>
        private void DisplayTypes()
        {
            try
            {
                BuiltInCategory cat = BuiltInCategory.INVALID;
                // TALRINO items get their category from the member geometry. All others use the
                // category stored on the row, and INVALID aborts with a message.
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
                IList<ElementType> elTypesI = new List<ElementType>();
                IList<ElementType> elTypesI1 = new List<ElementType>();
                IList<ElementType> allTypes = new List<ElementType>();

                FilteredElementCollector colector = null;
                GeneralUtils.GetCategoryFamilies(ref colector, cat);
                // The collector is counted first so an empty category can stop with a message
                // before any dialog opens.
                int iCount = 0;
                foreach (Element Ele in colector)
                {
                    iCount++;
                }
                if (iCount == 0)
                {
                    GeneralUtils.DisplayMessage("No type have been found for selected element");
                    return;
                }
                // Match rules: TALRINO rows accept every type, and foundations need the family
                // name to contain the entity Description (case-insensitive). Steel families match
                // only structural-member curves, and concrete families only footing curves. Other
                // family symbols match pipe fittings by part type, and pipe types always match.
                foreach (ElementType _ElType in colector)
                {
                    allTypes.Add(_ElType);
                    if (_Selecteditm.Description.Equals("TALRINO"))
                    {
                        elTypesI1.Add(_ElType);
                    }
                    else if (cat == BuiltInCategory.OST_StructuralFoundation)
                    {
                        if (_ElType.FamilyName.ToUpper().Contains(_Selecteditm.ExportEnt.Description.ToUpper()))
                        {
                            elTypesI1.Add(_ElType);
                        }
                    }
                    else
                    {
                        if (_ElType is FamilySymbol)
                        {
                            FamilySymbol _Type = (FamilySymbol)_ElType;
                            if (_Type.Family.StructuralMaterialType == StructuralMaterialType.Steel)
                            {
                                if (_Selecteditm.ExportEnt._Curve is CEStructuralMember)
                                {
                                    elTypesI1.Add(_ElType);
                                }
                            }
                            else if (_Type.Family.StructuralMaterialType == StructuralMaterialType.Concrete)
                            {
                                if (_Selecteditm.ExportEnt._Curve is CEFooting)
                                {
                                    elTypesI1.Add(_ElType);
                                }
                            }
                            else
                            {
                                if (_Selecteditm.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting)
                                {
                                    // The entity class is renamed to the part-type vocabulary
                                    // before comparing: PipeBend becomes Elbow, Reducer becomes
                                    // Transition and Coupling becomes Union. The comparison
                                    // ignores case, so a Reducer row matches a type whose part
                                    // type reads transition.
                                    string sName = _Selecteditm.ExportEnt.PnPClass;
                                    if (sName.Equals("PipeBend"))
                                    {
                                        sName = "Elbow";
                                    }
                                    string sType = GeneralUtils.GetPartType(_Type);
                                    if (sName.Equals("Reducer"))
                                    {
                                        sName = "Transition";
                                    }
                                    if (sName.Equals("Coupling"))
                                    {
                                        sName = "Union";
                                    }
                                    if (sType.Equals(sName, StringComparison.OrdinalIgnoreCase))
                                    {
                                        elTypesI1.Add(_ElType);
                                    }
                                }
                            }
                        }
                        else if (_ElType is Autodesk.Revit.DB.Plumbing.PipeType)
                        {
                            elTypesI1.Add(_ElType);

                        }
                    }

                }
                // The second list holds types whose family name matches no candidate's family
                // name. A non-matching type from a family that also holds a candidate appears in
                // neither list.
                foreach (ElementType elT in allTypes)
                {
                    bool bFound = false;
                    foreach (ElementType elT1 in elTypesI1)
                    {
                        if (elT.FamilyName.Equals(elT1.FamilyName))
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound)
                    {
                        elTypesI.Add(elT);
                    }
                }
                ElementSelectView _ElementSelectView = new ElementSelectView(elTypesI1, elTypesI, m_ExEvent, m_Handler, (int)cat, 1, bSetSingleType);
                _ElementSelectView.ShowDialog();
                if (_ElementSelectView.OK)
                {
                    try
                    {
                        bApplyToAll = _ElementSelectView.bApplyToAll;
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
        /// Zooms the active view to the row's stored position and selects its element. The position
        /// is scaled, then a 10-unit segment along X is built: the corners start at ±5 from the
        /// position and end at -6.5 and +3.5. For a position at x = 100, the rectangle runs from
        /// 93.5 to 103.5, centred on 98.5, with Y and Z unchanged. Only the UIView of the active
        /// view is used.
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
                PointXYZ pos = _Selecteditm.ExportEnt._Curve.Position;
                if (pos == null)
                {
                    return;
                }
                XYZ zoomPt = new XYZ(pos.x * GeneralUtils.GetScalefactor(), pos.y * GeneralUtils.GetScalefactor(), pos.z * GeneralUtils.GetScalefactor());
                if (zoomPt == null)
                {
                    return;
                }
                XYZ newPlus = new XYZ(zoomPt.X + 5, zoomPt.Y, zoomPt.Z);
                XYZ newMinus = new XYZ(zoomPt.X - 5, zoomPt.Y, zoomPt.Z);
                View doc = LINKo7GV.Doc.ActiveView;
                foreach (UIView uiview in LINKo7CurrentGlobalVars.m_UIDocument.GetOpenUIViews())
                {

                    if (uiview.ViewId.Equals(doc.Id))
                    {
                        UIView curView = uiview;

                        // tempVector runs from newPlus to newMinus, -10 in X. The centre moves 65%
                        // of that (6.5) from newPlus, and the halved vector (-5) rebuilds both
                        // corners around it.
                        XYZ tempVector = newMinus - newPlus;
                        XYZ movePoint = newPlus + 0.65 * tempVector;
                        tempVector *= 0.5;
                        newPlus = movePoint - tempVector;
                        newMinus = movePoint + tempVector;
                        curView.ZoomAndCenterRectangle(newPlus, newMinus);
                        LINKo7CurrentGlobalVars.m_UIDocument.RefreshActiveView();

                        // The zoom point is also published as LINKo7GV.PickedPt. The element is
                        // selected only when its ElementId value is positive, and the selection is
                        // stored in _savedState.m_SeclectedIds as well as applied in the UI.
                        LINKo7GV.PickedPt = zoomPt;
                        if (_Selecteditm.ElementId.Value > 0)
                        {
                            List<ElementId> sels = new List<ElementId>();
                            sels.Add(_Selecteditm.ElementId);
                            LINKo7CurrentGlobalVars._savedState.m_SeclectedIds = sels;
                            LINKo7CurrentGlobalVars.m_UIDocument.Selection.SetElementIds(sels);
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
        /// Finds the loaded type a row is mapped to by exact family and type name. Pipe fittings
        /// and connectors search the pipe fitting category, and a Valve class searches pipe
        /// accessories, overriding the fitting choice. Any other row searches all element types.
        /// Returns the first match, or null.
        /// </summary>
        private ElementType GetElementType(ElementMapping map, MapperObject elmap)
        {
            BuiltInCategory category = BuiltInCategory.INVALID;
            if (map.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting || map.ExportEnt._ExportedEntityType == ExportedEntityType.Connector)
            {
                category = BuiltInCategory.OST_PipeFitting;
            }
            if (map.ExportEnt.PnPClass.Equals("Valve"))
            {
                category = BuiltInCategory.OST_PipeAccessory;
            }
            FilteredElementCollector collector1 = new FilteredElementCollector(LINKo7GV.Doc);
            if (category != BuiltInCategory.INVALID)
            {
                collector1.OfCategory(category);
            }
            collector1.OfClass(typeof(ElementType));
            foreach (ElementType t in collector1)
            {
                if (map.FamilyName.Equals(t.FamilyName) && map.TypeName.Equals(t.Name))
                {
                    return t;
                }
            }
            return null;
        }
        /// <summary>
        /// Turns the current root's entities into rows, always skipping ACPPPIPE entities. In PID
        /// mode rows are built directly, with no filter, index or progress, and turn green and
        /// created when their UID is in PASSEDUIDS. Otherwise SetOneEntity decides acceptance, and
        /// index1, which counts accepted rows, drives the progress bar. A cancel returns false and
        /// leaves the rows gathered so far unsorted. An error on one entity skips only that entity.
        /// </summary>
        private bool GetNextDataSet(ProgressBarView progressView, bool ShowProgress, int iMode)
        {
            int index1 = 0;

            foreach (ExportEntity ent in _CurrentDisplayedEntity)
            {

                
                    try
                    {
                    if (ent.DisplayName.Equals("ACPPPIPE"))
                    {
                        continue;
                    }

                    ElementMapping map;
                    if (_bPid)
                    {


                        ElementMapping map20 = new ElementMapping();
                        map20.ExportEnt = ent;

                        if (ent.Description.Length > 0)
                        {
                            map20.Description = ent.Description;
                        }
                        else
                        {
                            map20.Description = ent.Description;
                        }

                        map20.RED = ent._Curve.Red;
                        map20.GREEN = ent._Curve.Green;
                        map20.BLUE = ent._Curve.Blue;
                        map20.ElementType = ent.Type + ent.Units;
                        map20.bCreated = false;
                        map20.UID = ent._Curve.UId;
                        int iVal = 0;

                        // PASSEDUIDS and PASSEDUIDS_ElementIds are parallel, so iVal carries the
                        // position of the matching id.
                        foreach (string sVal in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
                        {
                            if (map20.UID.Equals(sVal))
                            {

                                map20.FillColor = new SolidColorBrush(Colors.Green);
                                map20.bCreated = true;
                                map20.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[iVal];
                                break;
                            }
                            iVal++;
                        }

                        _ElementMappingCol.Add(map20);
                        continue;
                    }
                    else
                    {
                        if (ShowProgress)
                        {
                            if (progressView.Update(index1))
                            {

                                return false;
                            }
                        }
                        map = new ElementMapping();
                        if (SetOneEntity(ref map, ent, iMode, ref index1))
                        {
                            _ElementMappingCol.Add(map);
                        }
                    }
                }
                catch
                {

                }
               
               
            }
            // Rows are sorted by Description. The sort creates a new list, so callers must read
            // _ElementMappingCol only after this returns.
            if (_ElementMappingCol.Count > 0)
            {
                _ElementMappingCol = _ElementMappingCol.OrderBy(el => el.Description).ToList<ElementMapping>();
            }
            return true;

        }
        #region Delete Stuff
        /// <summary>
        /// Queues every selected row for deletion after confirmation. Rows whose UID appears in
        /// PASSEDUIDS are already shown white before the request runs. They are also marked not
        /// created and given the element id at that position. When a UID appears several times, the
        /// last position wins. Rows without a match are queued unchanged. PASSEDUIDS is copied to
        /// sList first, and the id list's length is checked at each position.
        /// </summary>
        private void DeleteElement_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList items = this.ElementListView.SelectedItems;
            if (items.Count == 0)
            {
                return;
            }
            if (!GeneralUtils.MessageAsk("Are you sure you want to delete the selected elements?"))
            {
                return;
            }
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();
            List<string> sList = new List<string>();
            foreach (string sv in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                sList.Add(sv);
            }
            foreach (ElementMapping cm1 in items)
            {
                for (int i = 0; i < LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Count; i++)
                {
                    if (cm1.UID.Equals(sList[i]) && LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > i)
                    {
                        cm1.FillColor = new SolidColorBrush(Colors.White);
                        cm1.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[i];
                        cm1.bCreated = false;
                    }
                }
                LINKo7GV._ElementMaps.Add(cm1);
            }
            MakeRequest(RequestId.DeleteImportedElements);
        }
        #endregion
        #region calorops
        /// <summary>
        /// Queues a colour-by-row request. The shared lists are cleared first, so an empty
        /// selection leaves them empty and returns without a request. For each selected row, every
        /// PASSEDUIDS position holding its UID whose element still exists appends the element and
        /// the row's red, green and blue values in step. Index k of m_SelectedObjects, Reds, Greens
        /// and Blues therefore belongs to the same element.
        /// </summary>
        private void ApplyColorinView_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();
            System.Collections.IList items = this.ElementListView.SelectedItems;
            if (items.Count == 0)
            {
                return;
            }
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMaps.Clear();
            List<string> sList = new List<string>();
            foreach (string sv in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                sList.Add(sv);
            }
            foreach (ElementMapping cm1 in items)
            {
                for (int i = 0; i < LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Count; i++)
                {
                    if (cm1.UID.Equals(sList[i]) && LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Count > i)
                    {
                        ElementId eid = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[i];
                        Element ele = LINKo7GV.Doc.GetElement(eid);
                        if (ele != null)
                        {
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                            LINKo7GV.Reds.Add(cm1.RED);
                            LINKo7GV.Greens.Add(cm1.GREEN);
                            LINKo7GV.Blues.Add(cm1.BLUE);
                        }
                    }
                }
            }
            MakeRequest(RequestId.ApplyColorInVew);
        }
        #endregion
        /// <summary>
        /// Copies results back after a request. For each map in LINKo7GV._ElementMaps, the first
        /// displayed row with the same Index takes its FillColor and ErrorMessage. That message is
        /// then stored on the first entity in _ListedEntities with the same entity type and curve
        /// UId, and the search stops there. Matching relies on Index, which SetOneEntity assigns in
        /// acceptance order.
        /// </summary>
        public void WakeUp1()
        {
            foreach (ElementMapping map in LINKo7GV._ElementMaps)
            {
                foreach (ElementMapping map1 in _ElementMappingCol)
                {
                    if (map.Index == map1.Index)
                    {
                        map1.FillColor = map.FillColor;
                        map1.ErrorMessage = map.ErrorMessage;
                        foreach (var v in _ListedEntities)
                        {
                            bool bFound = false;
                            foreach (var ent in v)
                            {
                                if (map1.ExportEnt._ExportedEntityType == ent._ExportedEntityType)
                                {
                                    if (map1.ExportEnt._Curve.UId.Equals(ent._Curve.UId))
                                    {
                                        ent.ErrorMessage = map1.ErrorMessage;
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
        /// Reapplies the type stored in _savedState to the selected row, or to all rows, through
        /// SetMappedTo.
        /// </summary>
        public void WakeUp()
        {
            SetMappedTo();
        }
        /// <summary>
        /// Lets the user choose a pipe type from a modal list. On OK the choice is stored in
        /// _savedState._PipeType, and the result tells whether it is non-null. Cancelling returns
        /// false and leaves the previous value.
        /// </summary>
        private bool SetPipeType()
        {
            PickTypeView typeView = new PickTypeView();
            typeView.OnlyList = true;
            typeView.ShowDialog();
            if (typeView.OK)
            {
              LINKo7CurrentGlobalVars._savedState._PipeType = typeView.thisType;
                return LINKo7CurrentGlobalVars._savedState._PipeType != null;
            }
            return false;
        }
        /// <summary>
        /// Creation commands first make sure a pipe type exists, asking only when none is stored
        /// yet; a cancelled choice aborts the command. The request is raised only when
        /// SetSelcetdItes succeeds and queued something.
        /// </summary>
        private void CreateInstance_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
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
        /// Maps one row to eletype. The row records the type, its family and type names, the symbol
        /// path in LINKo7GV._SymbolPath and the display text Family [Type], so family Elbow with
        /// type Standard shows Elbow [Standard]. Its _MappingUID is recomputed after these fields
        /// are set, and a MapperObject built from the row is merged by UpdateMappingCollection.
        /// </summary>
        private void UpdateMappedEntity(ElementMapping ent, ElementType eletype)
        {
          MapperObject obj = new MapperObject();
                ent.EleType = eletype;
                ent.FilePath = LINKo7GV._SymbolPath;
                ent.TypeName = eletype.Name;
                ent.FamilyName = eletype.FamilyName;
               ent.MappedTo = eletype.FamilyName + " [" + eletype.Name + "]";
                ent._MappingUID =ent.SetMappedName();
            obj.SetFromElement(ent);
            UpdateMappingCollection(obj);
        }
        /// <summary>
        /// Applies the stored type to rows; nothing happens without a selected row. familyType
        /// takes priority, and _PipeType is used only when no family type is stored. With
        /// bApplyToAll every row is mapped, otherwise only rows whose SetMappedName equals the
        /// selected row's. The list is then rebound and the records saved, which may open a save
        /// dialog.
        /// </summary>
        private void SetMappedTo()
        {
            if (_Selecteditm == null)
            {
                return;
            }
            if (LINKo7CurrentGlobalVars._savedState.familyType != null)
            {
                foreach (ElementMapping ent in _ElementMappingCol)
                {
                    string sVal1 = ent.SetMappedName();
                    if (bApplyToAll)
                    {
                        UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState.familyType);
                    }
                    else
                    {
                        if (_Selecteditm.SetMappedName().Equals(sVal1))
                        {
                            UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState.familyType);
                        }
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
                    else
                    {
                        if (_Selecteditm.SetMappedName().Equals(ent.SetMappedName()))
                        {
                            UpdateMappedEntity(ent, LINKo7CurrentGlobalVars._savedState._PipeType);
                        }
                    }
                }
            }
            ElementListView.ItemsSource = _ElementMappingCol;
            SaveMappingToFile();

        }
       
        /// <summary>
        /// Saves the records under a chosen name, remembered under its own registry key. The main
        /// mapper path is kept unless the chosen file does not exist yet; SaveMappingOptions then
        /// asks again and stores that answer as the main path. Nothing is written while the
        /// collection is empty. A save also drops unmapped records from memory.
        /// </summary>
        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog openFileDialog = new SaveFileDialog();
                string mapPath = "";
                if (GeneralUtils.ReadFromRegistry("ElementMapperAs", "Path", ref mapPath))
                {

                    openFileDialog.FileName = mapPath;
                }
                openFileDialog.Filter = "Element Map File (*.xml)|*.xml";
                string sVa = "";
                if (openFileDialog.ShowDialog() == true)
                {
                    sVa = openFileDialog.FileName;
                    GeneralUtils.WriteToRegistry("ElementMapperAs", "Path", sVa);

                    if (_MapperObjectCollection.Count > 0)
                    {
                        SaveMappingOptions(sVa);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Resets the records and their UID set, then loads the mapper named in the registry, so a
        /// missing entry or file leaves no mappings. The path is read from the registry, not from
        /// _MappingFilePath, which is why LoadMappingButton_Click writes the registry before
        /// calling here. SetMapper runs only after a successful read.
        /// </summary>
        private void LoadMapper()
        {
            _MapperObjectCollection = new List<MapperObject>();
            _uniquenames = new HashSet<string>();
            string mapPath = "";
            if (GeneralUtils.ReadFromRegistry("ElementMapper", "Path", ref mapPath))
            {
                if (File.Exists(mapPath))
                {
                    _MappingFilePath = mapPath;
                    if (ReadMapper())
                    {
                        SetMapper();
                    }
                }
            }
        }

        /// <summary>
        /// Loads another mapper file. Rows already listed keep their MappedTo until the list is
        /// rebuilt.
        /// </summary>
        private void LoadMappingButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Element Map File (*.xml)|*.xml";
            string sPath = "";

            if (GeneralUtils.ReadFromRegistry("ElementMapper", "Path", ref sPath))
            {
                string pathOnly = System.IO.Path.GetDirectoryName(sPath);
                openFileDialog.InitialDirectory = pathOnly;
            }
            if (openFileDialog.ShowDialog() == true)
            {
                _MappingFilePath = openFileDialog.FileName;
                GeneralUtils.WriteToRegistry("ElementMapper", "Path", _MappingFilePath);
                LoadMapper();
            }
        }

        #region MainCalls
        /// <summary>
        /// Opens the modal AutoMapperView with all entities, the root names, the file data, the
        /// document and the current records. Nothing here relists rows after it closes.
        /// </summary>
        private void AutoMapButton_Click(object sender, RoutedEventArgs e)
        {


            AutoMapperView v = new AutoMapperView(_AllExportEntities, _names, _AcadEntityExportedFile, _doc, _MapperObjectCollection);
            v.ShowDialog();


        }
        /// <summary>
        /// Opens NewFamilyView with the application's family template path and the selected row's
        /// Description, and queues GenerateNewType only on OK; errors are swallowed.
        /// </summary>
        private void AddNewType()
        {
            try
            {
                string sPath = LINKo7CurrentGlobalVars.m_revit.FamilyTemplatePath;
                NewFamilyView newFamilyView = new NewFamilyView(m_ExEvent, m_Handler, sPath, LINKo7GV.Doc, LINKo7CurrentGlobalVars.m_revit, _Selecteditm.Description);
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
        /// Reloads the export file at ExportPath; a missing file does nothing, and any error is
        /// swallowed. MixedMode, bTessellate, IncludeColor and dFactor are reset on each load so a
        /// previous file's settings do not carry over. PID files set _bPid, disable
        /// AutoGenerateInstance and skip the mapper; other files load it before display. The shared
        /// parameters file is set after every successful read.
        /// </summary>
        private void RefreshList()
        {
            try
            {
                if (System.IO.File.Exists(ExportPath))
                {
                    XmlSerializer xSer = new XmlSerializer(typeof(ExportFile));
                    ExportFile _ExportFile;
                    using (StreamReader tw2 = new StreamReader(ExportPath))
                    {
                        _ExportFile = (ExportFile)xSer.Deserialize(tw2);
                    }
                    LINKo7GV.MixedMode = false;
                    LINKo7GV.bTessellate = false;
                    _AcadEntityExportedFile = new AcadEntityExportedFile();
                    _AcadEntityExportedFile.FileType = _ExportFile.FileType;
                    // The flags depend on exact strings: Tesselate equal to WITH_TESSELATE turns
                    // on tessellation, and IncludeColor equal to Yes turns on colour.
                    if (_ExportFile.Tesselate.Equals("WITH_TESSELATE"))
                    {
                        _AcadEntityExportedFile.FileType = _ExportFile.FileType;
                        LINKo7GV.bTessellate = true;
                    }
                    LINKo7GV.IncludeColor = false;
                    if (_ExportFile.IncludeColor.Equals("Yes"))
                    {
                        LINKo7GV.IncludeColor = true;
                    }
                    LINKo7GV.dFactor = 1;

                    _AllExportEntities.Clear();
                    _AcadEntityExportedFile._AcadEntityDataCol = new List<AcadEntityData>();
                    // Units is set to Inch here, so double.TryParse fails, dFactor stays 1, and
                    // the chain below picks IFCUnits.Inch.
                    _AcadEntityExportedFile.Units = "Inch";
                    foreach (ExportEntity entp in _ExportFile._AllExportEntity)
                    {
                        _AllExportEntities.Add(entp);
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
                    this.AutoGenerateInstance.IsEnabled = true;
                    _bPid = false;
                    if (_AcadEntityExportedFile.FileType.Equals("PID"))
                    {
                       
                        this.AutoGenerateInstance.IsEnabled = false;
                        _bPid = true;
                    }
                    // Files with entities are displayed. A file without entities is displayed only
                    // when it is TALRINO and has data in _TALRINODatadataCol.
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
                    GeneralUtils.SetSharedParametersFile(LINKo7GV._SharedFile, _doc);
                }
            }
            catch
            {

            }


        }
     
        #region Connectors
        /// <summary>
        /// Lets the user choose the type for the current ManualType kind and stores it in the
        /// matching _savedState slot. Index 0 searches pipe types, indices 1 to 6 and 8 search pipe
        /// fittings, and 7 (Valve) keeps the pipe accessory default. Pipes and valves accept every
        /// type. Other kinds need their keyword in the upper-cased family name, or failing that in
        /// the family's Part Type value. Choosing pipes also refreshes LINKo7GV.PipeSizes.
        /// </summary>
        private void ShowSelectElements()
        {
            BuiltInCategory ecategory = BuiltInCategory.OST_PipeAccessory;
            int icat = this.ManualType.SelectedIndex;
            if (icat == 0)
            {
                ecategory = BuiltInCategory.OST_PipeCurves;
            }
            else if (icat == 1 || icat == 2 || icat == 3 || icat == 4 || icat == 5 || icat == 6 || icat == 8)
            {
                ecategory = BuiltInCategory.OST_PipeFitting;
            }
            FilteredElementCollector colector = new FilteredElementCollector(LINKo7GV.Doc);
            colector.OfCategory(ecategory);
            colector.WhereElementIsElementType();
            IList<ElementType> elTypesI1 = new List<ElementType>();
            foreach (ElementType eler in colector)
            {
                if (icat == 1 && eler.FamilyName.ToUpper().Contains("ELBOW"))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 2 && eler.FamilyName.ToUpper().Contains("REDUCER"))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 3 && eler.FamilyName.ToUpper().Contains("TEE "))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 4 && eler.FamilyName.ToUpper().Contains("CROSS"))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 5 && eler.FamilyName.ToUpper().Contains("COUPLING"))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 6 && eler.FamilyName.ToUpper().Contains("CAP"))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 8 && eler.FamilyName.ToUpper().Contains("FLANGE"))
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else if (icat == 0 || icat == 7)
                {
                    elTypesI1.Add(eler as ElementType);
                }
                else
                {
                    if (eler is FamilySymbol)
                    {
                        // Fallback for families whose name lacks the keyword: the family's Part
                        // Type parameter is read as display text and tested with the same
                        // keywords. Families without that parameter are left out.
                        Parameter parValue = (eler as FamilySymbol).Family.LookupParameter("Part Type");
                        if (parValue != null)
                        {
                            string typeMarkValue = parValue.AsValueString();
                            if (icat == 1 && typeMarkValue.ToUpper().Contains("ELBOW"))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 2 && typeMarkValue.ToUpper().Contains("REDUCER"))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 3 && typeMarkValue.ToUpper().Contains("TEE "))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 4 && typeMarkValue.ToUpper().Contains("CROSS"))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 5 && typeMarkValue.ToUpper().Contains("COUPLING"))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 6 && typeMarkValue.ToUpper().Contains("CAP"))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 8 && typeMarkValue.ToUpper().Contains("FLANGE"))
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                            else if (icat == 0 || icat == 7)
                            {
                                elTypesI1.Add(eler as ElementType);
                            }
                        }
                    }
                }
            }
            if (ecategory == BuiltInCategory.OST_PipeCurves)
            {
                SetAllPipeSegments();
            }
            IList<ElementType> elTypesI = new List<ElementType>();
            // The second list is empty, so the dialog offers only the filtered types.
            ElementSelectView _ElementSelectView = new ElementSelectView(elTypesI1, elTypesI, m_ExEvent, m_Handler, (int)ecategory, 1, bSetSingleType);
            _ElementSelectView.ShowDialog();
            if (_ElementSelectView.OK)
            {
                // Only a non-null familyType is stored, and only for indices 1 to 8; the pipe kind
                // fills no slot here.
                if (LINKo7CurrentGlobalVars._savedState.familyType != null)
                {
                    if (icat == 1)
                    {
                        LINKo7CurrentGlobalVars._savedState._ElbowSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 2)
                    {
                        LINKo7CurrentGlobalVars._savedState._ReducerSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 3)
                    {
                        LINKo7CurrentGlobalVars._savedState._TeeSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 4)
                    {
                        LINKo7CurrentGlobalVars._savedState._CrossSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 5)
                    {
                        LINKo7CurrentGlobalVars._savedState._CouplingSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 6)
                    {
                        LINKo7CurrentGlobalVars._savedState._CapSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 7)
                    {
                        LINKo7CurrentGlobalVars._savedState._ValveSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                    else if (icat == 8)
                    {
                        LINKo7CurrentGlobalVars._savedState._FlangeSymbol = LINKo7CurrentGlobalVars._savedState.familyType;
                    }
                }
            }
        }
        /// <summary>
        /// Refills LINKo7GV.PipeSizes with the nominal diameter of every size of every pipe segment
        /// in LINKo7GV.Doc. Segments whose sizes cannot be read are skipped.
        /// </summary>
        private void SetAllPipeSegments()
        {
            LINKo7GV.PipeSizes.Clear();
            FilteredElementCollector segCollection = new FilteredElementCollector(LINKo7GV.Doc);
            segCollection.OfClass(typeof(Segment));
            foreach (Element ele in segCollection)
            {

                Segment seg = (Segment)ele;
                try
                {
                    foreach (MEPSize siz in seg.GetSizes())
                    {
                        LINKo7GV.PipeSizes.Add(siz.NominalDiameter);
                    }
                }
                catch
                {
                }

            }
        }
        /// <summary>
        /// Picks default fitting types by family name. Seven slots are cleared first, and the
        /// flange slot is left untouched. Each fitting family fills the first empty slot it
        /// matches, in the order Transition, Cross, Tee, Cap, Elbow, Coupling, with case-sensitive
        /// tests. Once a reducer is set, a later Transition Tee family can still become the tee.
        /// The valve slot takes the first pipe accessory whose family name contains Valve.
        /// </summary>
        private void SetFittings()
        {
            FilteredElementCollector fittingCollection = new FilteredElementCollector(LINKo7GV.Doc).OfCategory(BuiltInCategory.OST_PipeFitting).OfClass(typeof(FamilySymbol));
            LINKo7CurrentGlobalVars._savedState._ReducerSymbol = null;
            LINKo7CurrentGlobalVars._savedState._CrossSymbol = null;
            LINKo7CurrentGlobalVars._savedState._TeeSymbol = null;
            LINKo7CurrentGlobalVars._savedState._CapSymbol = null;
            LINKo7CurrentGlobalVars._savedState._ElbowSymbol = null;
            LINKo7CurrentGlobalVars._savedState._CouplingSymbol = null;
            LINKo7CurrentGlobalVars._savedState._ValveSymbol = null;
            foreach (FamilySymbol ele in fittingCollection)
            {
                if (ele.FamilyName.Contains("Transition") && LINKo7CurrentGlobalVars._savedState._ReducerSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ReducerSymbol = ele;
                }
                else if (ele.FamilyName.Contains("Cross") && LINKo7CurrentGlobalVars._savedState._CrossSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CrossSymbol = ele;
                }
                else if (ele.FamilyName.Contains("Tee") && LINKo7CurrentGlobalVars._savedState._TeeSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._TeeSymbol = ele;
                }
                else if (ele.FamilyName.Contains("Cap") && LINKo7CurrentGlobalVars._savedState._CapSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CapSymbol = ele;
                }
                else if (ele.FamilyName.Contains("Elbow") && LINKo7CurrentGlobalVars._savedState._ElbowSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ElbowSymbol = ele;
                }
                else if (ele.FamilyName.Contains("Coupling") && LINKo7CurrentGlobalVars._savedState._CouplingSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CouplingSymbol = ele;
                }
            }
            FilteredElementCollector valveCollection = new FilteredElementCollector(LINKo7GV.Doc).OfCategory(BuiltInCategory.OST_PipeAccessory).OfClass(typeof(FamilySymbol));
            foreach (FamilySymbol ele1 in valveCollection)
            {
                if (ele1.FamilyName.Contains("Valve") && LINKo7CurrentGlobalVars._savedState._ValveSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ValveSymbol = ele1;
                    break;


                }
            }

        }
        /// <summary>
        /// Prepares automatic creation: clears LINKo7GV._ElementMapsCol, refreshes pipe sizes,
        /// resets the pipe type and shows pipe types through ShowSelectElements with index 0. Only
        /// when _savedState._PipeType is non-null afterwards are the routing rules removed and
        /// default fittings chosen by SetFittings.
        /// </summary>
        private void AutoCreateInstances()
        {
            bCheckExists = true;
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMapsCol.Clear();
            SetAllPipeSegments();
            ManualType.SelectedIndex = 0;
            LINKo7CurrentGlobalVars._savedState._PipeType = null;
            ShowSelectElements();
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                return;
            }
            foreach (RoutingPreferenceRuleGroupType value in Enum.GetValues(typeof(RoutingPreferenceRuleGroupType)))
            {
                // Rule 0 is removed once for each rule, so the remaining rules shift down and the
                // group ends up empty without indexing past its end.
                for (int i = LINKo7CurrentGlobalVars._savedState._PipeType.RoutingPreferenceManager.GetNumberOfRules(value); i != 0; i--)
                {
                    LINKo7CurrentGlobalVars._savedState._PipeType.RoutingPreferenceManager.RemoveRule(value, 0);
                }
            }
            SetFittings();
        }
        /// <summary>
        /// Builds rows for every entity with filter mode 2, so entities that already have an
        /// element count as invalid, along with entities without a position. A row counts as mapped
        /// when a type was resolved. After confirmation, rows are bucketed by entity class and
        /// queued in a fixed order: pipes, flanges, elbows, connectors, tees, crosses, reducers,
        /// valves, caps, then the rest. Each row is built with a fresh index of 0, so every queued
        /// row has Index 0.
        /// </summary>
        private void AutoGenerateInstance_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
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
            List<ElementMapping> allingsna = new List<ElementMapping>();

            int iMapped = 0;
            int iNotMapped = 0;
            int inValid = 0;
            List<ElementMapping> elMapList = new List<ElementMapping>();
            foreach (ExportEntity ent in _AllExportEntities)
            {
                ElementMapping map = new ElementMapping();int indx = 0;
                if (SetOneEntity(ref map, ent,2, ref indx) == false)
                {
                    inValid++;
                }
                else
                {
                    if (map.EleType != null)
                    {
                        iMapped++;
                    }
                    else
                    {
                        iNotMapped++;
                    }

                    elMapList.Add(map);
                }
            }
            if (_AllExportEntities.Count > 0)
            {
                // For example, the message could report 120 entities with 80 mapped, 30 unmapped
                // and 10 invalid. With no entities, the question is skipped and nothing is queued.
                if (!GeneralUtils.MessageAsk("You are about to Auto generate " + _AllExportEntities.Count + " this may take a while. Are you sure you want to continue? " + "\nMapped Items = " + iMapped + "\nUN-Mapped Items = " + iNotMapped + "\nInvalid Items = " + inValid))
                {
                    return;
                }
            }
            foreach (ElementMapping map in elMapList)
            {
                ElementMapping map1 = map;
                if (map1.ExportEnt == null || map1.ExportEnt._Curve == null)
                {
                    continue;
                }
                // Class names are compared ignoring case under current culture rules; Plug joins
                // Cap and PipeBend joins Elbow. The bucket lists stay filled in LINKo7GV after the
                // request is raised.
                if (map1.ExportEnt.PnPClass.Equals("Pipe", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllPipes.Add(map);
                }

                else if (map1.ExportEnt.PnPClass.Equals("Cap", StringComparison.CurrentCultureIgnoreCase) || map1.ExportEnt.PnPClass.Equals("Plug", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllCaps.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Connector", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AlConnector.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Elbow", StringComparison.CurrentCultureIgnoreCase) || map1.ExportEnt.PnPClass.Equals("PipeBend", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllEbows.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Flange", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllFlanges.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Tee", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllTees.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Cross", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllCrosses.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Valve", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AllValves.Add(map);
                }
                else if (map1.ExportEnt.PnPClass.Equals("Reducer", StringComparison.CurrentCultureIgnoreCase))
                {
                    LINKo7GV.AlTransition.Add(map);
                }
                else
                {

                    allingsna.Add(map);
                }

            }
            // The order of these loops is the order in which rows appear in LINKo7GV._ElementMaps.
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
            foreach (ElementMapping map in allingsna)
            {
                LINKo7GV._ElementMaps.Add(map);
            }
            if (LINKo7GV._ElementMaps.Count > 0)
            {
                MakeRequest(RequestId.CreateInstances);
            }

 
        }
        #endregion
        // Main calls
        private void MapFromLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Maps the selected row to a type from an external family file. bApplyToAll,
            // LINKo7GV._SymbolPath and _savedState.familyType are cleared before the dialog, so a
            // cancel leaves them cleared. The registry keeps the folder of the chosen file, and
            // the next dialog opens at that folder's parent because GetDirectoryName is applied
            // again. On OK in PickTypeView, LoadFamilySysmbols is queued with the path in
            // LINKo7GV._SymbolPath.
            try
            {
                bApplyToAll = false;
                LINKo7GV._SymbolPath = "";
                // The structural flag comes from the entity. TALRINO items are forced to structural
                // further down after the category warnings.
                LINKo7GV._bStructuralType = _Selecteditm.ExportEnt.IsStructural;
                LINKo7CurrentGlobalVars._savedState.familyType = null;
                string sPath = "";
                OpenFileDialog openFileDialog = new OpenFileDialog();
                string sPath1 = "";
                openFileDialog.Filter = "Revit Family Type (*.rfa)|*.rfa";
                if (GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref sPath1))
                {
                    string pathOnly = System.IO.Path.GetDirectoryName(sPath1);
                    openFileDialog.InitialDirectory = pathOnly;
                }
                if (openFileDialog.ShowDialog() == true)
                {
                    sPath = openFileDialog.FileName;
                  
                    // TALRINO beams expect a path containing STRUCTURAL FRAMING, and columns one
                    // containing STRUCTURAL COLUMNS, compared on the upper-cased path. A mismatch
                    // only warns, and the user may continue.
                    if (_Selecteditm.ExportEnt.Description.Equals("TALRINO"))
                    {
                        if (_Selecteditm.ElementType.Equals("Beam") && !sPath.ToUpper().Contains("STRUCTURAL FRAMING"))
                        {
                            if (!GeneralUtils.MessageAsk("Warning: The selected member is a beam and you selected a different type.\nAre you sure you want to continue?"))
                            {
                                return;
                            }
                        }
                        if (_Selecteditm.ElementType.Equals("Column") && !sPath.ToUpper().Contains("STRUCTURAL COLUMNS"))
                        {
                            if (!GeneralUtils.MessageAsk("Warning: The selected member is a column and you selected a different type.\nAre you sure you want to continue?"))
                            {
                                return;
                            }
                        }                      
                        if (_Selecteditm.ExportEnt.Description.Equals("TALRINO"))
                        {
                            LINKo7GV._bStructuralType = true;
                        }

                    }
                  
                    string NewvarFileName = System.IO.Path.GetDirectoryName(sPath);
                    GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", NewvarFileName);
                    LINKo7GV._SymbolPath = sPath;
                    PickTypeView _PickTypeView = new PickTypeView();
                    _PickTypeView.ShowDialog();
                    if (_PickTypeView.OK)
                    {
                        bApplyToAll = _PickTypeView.bApplyToAll;
                        MakeRequest(RequestId.LoadFamilySysmbols);
                    }

                }
            }
            catch
            {
            }


        }
        /// <summary>
        /// Maps the selected row to an existing type in the document through DisplayTypes. It
        /// affects only that row's mapping group unless the dialog asks to apply to all.
        /// </summary>
        private void MapFromSystem_Click(object sender, RoutedEventArgs e)
        {
            bApplyToAll = false;
            DisplayTypes();
        }

        /// <summary>
        /// Connects or places piping for the current ManualType kind once a pipe type exists. For
        /// kinds 1 to 8, an empty type slot opens ShowSelectElements, which reads the same
        /// ManualType index and so fills this kind's slot. With CommandAsCheck ticked, Revit's
        /// placement starts instead of picking. Picked connectors go to LINKo7GV.con1 to con4
        /// before the matching request is queued; a failed connector lookup queues nothing.
        /// </summary>
        private void AddConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            int pickType = this.ManualType.SelectedIndex;
            if (pickType < 0)
            {
                GeneralUtils.DisplayMessage("Please select a piping type first");
                return;
            }
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
                {
                    return;
                }
            }
            // Pipe kind: two picks. Pipe plus pipe, or pipe plus fitting, extends the first pipe,
            // while two fittings create a new pipe between their connection points. A fitting
            // picked first with a pipe second is rejected with a message.
            if (pickType == 0)
            {
                if (PickObjects("Pick first pipe", "Pick second pipe", "", "", 2))
                {

                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];
                    XYZ pt1 = _pickedPoints[0];
                    XYZ pt2 = _pickedPoints[1];

                    if (ele1 is Autodesk.Revit.DB.Plumbing.Pipe && ele2 is Autodesk.Revit.DB.Plumbing.Pipe)
                    {
                        Autodesk.Revit.DB.Plumbing.Pipe _ele1 = ele1 as Autodesk.Revit.DB.Plumbing.Pipe;
                        Autodesk.Revit.DB.Plumbing.Pipe _ele2 = ele2 as Autodesk.Revit.DB.Plumbing.Pipe;
                        LINKo7CurrentGlobalVars._savedState._PipeType = _ele1.PipeType;
                        Autodesk.Revit.DB.LocationCurve loc1 = (ele1.Location) as Autodesk.Revit.DB.LocationCurve;
                        Autodesk.Revit.DB.LocationCurve loc2 = (ele2.Location) as Autodesk.Revit.DB.LocationCurve;
                        Curve ln1 = loc1.Curve;
                        Curve ln2 = loc2.Curve;
                        XYZ end1 = ln1.GetEndPoint(0);
                        XYZ end2 = ln1.GetEndPoint(1);
                        XYZ end3 = ln2.GetEndPoint(0);
                        XYZ end4 = ln2.GetEndPoint(1);
                        List<XYZ> cons = new List<XYZ>();
                        // npt2 becomes the end of the first pipe farther from the pick. For a pipe
                        // from 0 to 10 along X picked at 9, end1 is 9 away and end2 is 1 away, so
                        // npt2 is end1 at 0. Pt1 and Pt2 take the first and last point of the
                        // order GeneralUtils.SortPoints produces relative to npt2.
                        XYZ npt2 = end2;
                        if (pt1.DistanceTo(end1) > pt1.DistanceTo(end2))
                        {
                            npt2 = end1;
                        }
                        cons.Add(end1);
                        cons.Add(end2);
                        cons.Add(end3);
                        cons.Add(end4);
                        GeneralUtils.SortPoints(ref cons, npt2);
                        LINKo7CurrentGlobalVars._savedState.Pt1 = cons[0];
                        LINKo7CurrentGlobalVars._savedState.Pt2 = cons[cons.Count - 1];

                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(_ele1);
                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(_ele2);
                        MakeRequest(RequestId.ExtendPipe);
                    }
                    else if (ele1 is Autodesk.Revit.DB.Plumbing.Pipe && ele2 is FamilyInstance)
                    {
                        Autodesk.Revit.DB.Plumbing.Pipe _ele1 = ele1 as Autodesk.Revit.DB.Plumbing.Pipe;
                        FamilyInstance fi1 = ele2 as FamilyInstance;
                        LINKo7CurrentGlobalVars._savedState._PipeType = _ele1.PipeType;
                        Autodesk.Revit.DB.LocationCurve loc1 = (ele1.Location) as Autodesk.Revit.DB.LocationCurve;
                        Curve ln1 = loc1.Curve;
                        XYZ end1 = ln1.GetEndPoint(0);
                        XYZ end2 = ln1.GetEndPoint(1);
                        XYZ con1 = XYZ.Zero;
                        XYZ cor = new XYZ(end1.X, end1.Y, end1.Z);
                        // cor is seeded with the pipe's start, and GeneralUtils.GetConnectionPt
                        // replaces it with a point on the fitting. If no point is found, nothing
                        // is queued.
                        if (GeneralUtils.GetConnectionPt(fi1, ref cor))
                        {
                            con1 = cor;
                            List<XYZ> cons = new List<XYZ>();
                          
                            cons.Add(end1);
                            cons.Add(end2);
                            cons.Add(con1);
                            
                            XYZ npt2 = end2;
                            if (pt1.DistanceTo(end1) > pt1.DistanceTo(end2))
                            {
                                npt2 = end1;
                            }
                            GeneralUtils.SortPoints(ref cons, npt2);
                            LINKo7CurrentGlobalVars._savedState.Pt1 = cons[0];
                            LINKo7CurrentGlobalVars._savedState.Pt2 = cons[cons.Count - 1];
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(_ele1);
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(fi1);
                            MakeRequest(RequestId.ExtendPipe);
                        }

                    }

                    else if (ele1 is FamilyInstance && ele2 is FamilyInstance)
                    {

                        FamilyInstance fi1 = ele1 as FamilyInstance;
                        FamilyInstance fi2 = ele2 as FamilyInstance;
                        // Each fitting's connection point is looked up from its own pick point,
                        // and the pipe is created only when both are found.
                        XYZ con1 = new XYZ(pt1.X, pt1.Y, pt1.Z);
                        if (GeneralUtils.GetConnectionPt(fi1, ref con1))
                        {
                            LINKo7CurrentGlobalVars._savedState.Pt1 = con1;
                            con1 = new XYZ(pt2.X, pt2.Y, pt2.Z);
                            if (GeneralUtils.GetConnectionPt(fi2, ref con1))
                            {
                                LINKo7CurrentGlobalVars._savedState.Pt2 = con1;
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
            else if (pickType == 1)
            {
                if (LINKo7CurrentGlobalVars._savedState._ElbowSymbol == null)
                {
                    ShowSelectElements();
                }
                if (this.CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._ElbowSymbol);
                    return;
                }
                if (PickObjects("Pick first piping component", "Pick second piping component", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];
                    // Elbows need two pipes; any other pair of elements queues nothing and shows
                    // no message. The first pipe's type becomes the stored pipe type.
                    if (ele1 is Autodesk.Revit.DB.Plumbing.Pipe && ele2 is Autodesk.Revit.DB.Plumbing.Pipe)
                    {
                        Autodesk.Revit.DB.Plumbing.Pipe _ele1 = ele1 as Autodesk.Revit.DB.Plumbing.Pipe;
                        LINKo7CurrentGlobalVars._savedState._PipeType = _ele1.PipeType;
                        XYZ pt1 = _pickedPoints[0];
                        XYZ pt2 = _pickedPoints[1];
                        Connector con1 = null;
                        Connector con2 = null;
                        if (GetConnectors(ele1, 2, pt1, ref con1) && GetConnectors(ele2, 2, pt2, ref con2))
                        {
                            LINKo7GV.con1 = con1;
                            LINKo7GV.con2 = con2;
                            MakeRequest(RequestId.CreateElbow);
                        }
                    }
                }
            }
            else if (pickType == 2)
            {
                if (LINKo7CurrentGlobalVars._savedState._ReducerSymbol == null)
                {
                    ShowSelectElements();
                }
                if (this.CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._ReducerSymbol);
                    return;
                }
                if (PickObjects("Pick first piping component", "Pick second piping component", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];
                    XYZ pt1 = _pickedPoints[0];
                    XYZ pt2 = _pickedPoints[1];


                    // The static connector fields are passed by ref and written only on success,
                    // so they are reset to null first. A failed lookup leaves them null or only
                    // partly set.
                    LINKo7GV.con1 = null;
                    LINKo7GV.con2 = null;
                    if (GetConnectors(ele1, 2, pt1, ref LINKo7GV.con1) && GetConnectors(ele2, 2, pt2, ref LINKo7GV.con2))
                    {

                        MakeRequest(RequestId.CreateReducer);
                    }
                }



            }
            else if (pickType == 3)
            {
                try
                {
                    if (LINKo7CurrentGlobalVars._savedState._TeeSymbol == null)
                    {
                        ShowSelectElements();
                    }
                    if (this.CommandAsCheck.IsChecked == true)
                    {
                        InsertAsCommand(LINKo7CurrentGlobalVars._savedState._TeeSymbol);
                        return;
                    }

                    // Picks are taken as first main pipe, second main pipe, then branch, and the
                    // connectors keep that order in con1 to con3.
                    if (PickObjects("Pick first main pipe", "Pick second main pipe", "Pick branch pipe", "", 3))
                    {
                        Element ele1 = _SelectedElements[0];
                        Element ele2 = _SelectedElements[1];
                        Element ele3 = _SelectedElements[2];
                        XYZ pt1 = _pickedPoints[0];
                        XYZ pt2 = _pickedPoints[1];
                        XYZ pt3 = _pickedPoints[2];
                        Connector con1 = null;
                        Connector con2 = null;
                        Connector con3 = null;
                        LINKo7GV.con1 = null;
                        LINKo7GV.con2 = null;
                        LINKo7GV.con3 = null;
                        if (GetConnectors(ele1, 2, pt1, ref con1) && GetConnectors(ele2, 2, pt2, ref con2) && GetConnectors(ele3, 2, pt3, ref con3))
                        {
                            LINKo7GV.con1 = con1;
                            LINKo7GV.con2 = con2;
                            LINKo7GV.con3 = con3;

                            MakeRequest(RequestId.CreateTee);
                        }
                    }
                }
                catch (Exception)
                {


                }


            }
            else if (pickType == 4)
            {
                if (LINKo7CurrentGlobalVars._savedState._CrossSymbol == null)
                {
                    ShowSelectElements();
                }
                if (this.CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._CrossSymbol);
                    return;
                }

                if (PickObjects("Pick first pipe", "Pick second pipe", "Pick third pipe", "Pick fourth pipe", 4))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];
                    Element ele3 = _SelectedElements[2];
                    Element ele4 = _SelectedElements[3];
                    XYZ pt1 = _pickedPoints[0];
                    XYZ pt2 = _pickedPoints[1];
                    XYZ pt3 = _pickedPoints[2];
                    XYZ pt4 = _pickedPoints[3];
                    LINKo7GV.con1 = null;
                    LINKo7GV.con2 = null;
                    LINKo7GV.con3 = null;
                    LINKo7GV.con4 = null;
                    if (GetConnectors(ele1, 2, pt1, ref LINKo7GV.con1) && GetConnectors(ele2, 2, pt2, ref LINKo7GV.con2) && GetConnectors(ele3, 2, pt3, ref LINKo7GV.con3) && GetConnectors(ele4, 2, pt4, ref LINKo7GV.con4))
                    {
                        MakeRequest(RequestId.CreateCross);
                    }
                }
            }
            else if (pickType == 5)
            {
                if (LINKo7CurrentGlobalVars._savedState._CouplingSymbol == null)
                {
                    ShowSelectElements();
                }
                if (this.CommandAsCheck.IsChecked == true)
                {
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._CouplingSymbol);
                    return;
                }
                if (PickObjects("Pick first pipe", "Pick second pipe", "", "", 2))
                {
                    Element ele1 = _SelectedElements[0];
                    Element ele2 = _SelectedElements[1];
                    XYZ pt1 = _pickedPoints[0];
                    XYZ pt2 = _pickedPoints[1];

                    LINKo7GV.con1 = null;
                    LINKo7GV.con2 = null;

                    if (GetConnectors(ele1, 2, pt1, ref LINKo7GV.con1) && GetConnectors(ele2, 2, pt2, ref LINKo7GV.con2))
                    {

                        MakeRequest(RequestId.CreateCoupling);
                    }
                }
            }
            else if (pickType == 6)
            {
                try
                {
                    if (LINKo7CurrentGlobalVars._savedState._CapSymbol == null)
                    {
                        ShowSelectElements();
                    }
                    if (this.CommandAsCheck.IsChecked == true)
                    {
                        InsertAsCommand(LINKo7CurrentGlobalVars._savedState._CapSymbol);
                        return;
                    }
                    else
                    {
                        // Caps use a rectangle selection, and every element inside it is passed
                        // on. The request runs only when something was selected. Cancelling the
                        // rectangle throws, and the exception is ignored.
                        LINKo7GV.m_SelectedElements = LINKo7CurrentGlobalVars.m_UIDocument.Selection.PickElementsByRectangle("Pick pipes to add caps on all open ends");
                        if (LINKo7GV.m_SelectedElements.Count > 0)
                        {
                            MakeRequest(RequestId.CreateCap);
                        }

                    }
                }
                catch (Exception)
                {


                }
            }
            else if (pickType == 7)
            {
                if (LINKo7CurrentGlobalVars._savedState._ValveSymbol == null)
                {
                    ShowSelectElements();
                }
                try
                {
                    if (this.CommandAsCheck.IsChecked == true)
                    {
                        InsertAsCommand(LINKo7CurrentGlobalVars._savedState._ValveSymbol);
                        return;
                    }

                    if (PickObjects("Pick first pipe", "Pick second pipe", "", "", 2))
                    {
                        Element ele1 = _SelectedElements[0];
                        Element ele2 = _SelectedElements[1];
                        XYZ pt1 = _pickedPoints[0];
                        XYZ pt2 = _pickedPoints[1];

                        if (GetConnectors(ele1, 2, pt1, ref LINKo7GV.con1) && GetConnectors(ele2, 2, pt2, ref LINKo7GV.con2))
                        {
                            MakeRequest(RequestId.CreateValve);
                        }
                    }
                }
                catch
                {

                }
            }
            else if (pickType == 8)
            {
                try
                {
                    if (LINKo7CurrentGlobalVars._savedState._FlangeSymbol == null)
                    {
                        ShowSelectElements();
                    }
                    // Flanges are always placed through Revit's placement command; CommandAsCheck
                    // is not consulted and nothing is picked.
                    InsertAsCommand(LINKo7CurrentGlobalVars._savedState._FlangeSymbol);

                }
                catch
                {

                }
            }
        }

        #region Revit Interface calls
      
        /// <summary>
        /// Queues every listed row of the current root whose element does not exist yet, after
        /// making sure a pipe type exists. Nothing is queued when all of them exist.
        /// </summary>
        private void CreateInstanceRootAll_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
                {
                    return;
                }
            }
            GeneralUtils.GetAllImportedEntities();
            
            LINKo7GV._ElementMaps.Clear();
            foreach (ElementMapping map in _ElementMappingCol)
            {
                if (!ElementExists(map.UID))
                {
                    LINKo7GV._ElementMaps.Add(map);
                }
            }
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            MakeRequest(RequestId.CreateInstances);
        }

        /// <summary>
        /// Queues the selected rows for creation from their exported geometry. SetSelcetdItes stops
        /// this when the user declines a duplicate.
        /// </summary>
        private void CreateGemoetry_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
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
        /// Builds rows for every entity with filter mode 2, leaving out entities that have an
        /// element or lack a position, and queues them as one group in LINKo7GV._ElementMapsCol.
        /// The group is added even when empty, so the request is always raised. _ElementMappingCol
        /// is replaced, but ElementListView stays bound to the previous list.
        /// </summary>
        private void AutoGenerate_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
                {
                    return;
                }
            }
            bCheckExists = true;
            GeneralUtils.GetAllImportedEntities();
            LINKo7GV._ElementMapsCol = new List<List<ElementMapping>>();
            _ElementMappingCol = new List<ElementMapping>();
            foreach (ExportEntity ent in _AllExportEntities)
            {
                ElementMapping map = new ElementMapping();int indx = 0;
                if (SetOneEntity(ref map, ent,2, ref indx) == false)
                {
                    continue;
                }
                else
                {
                    _ElementMappingCol.Add(map);
                }
            }
            LINKo7GV._ElementMapsCol.Add(_ElementMappingCol);
            if (LINKo7GV._ElementMapsCol.Count > 0)
            {
                MakeRequest(RequestId.CreateFromGeometryAll);
            }

        }
        /// <summary>
        /// Queues the current root's rows for GenerateRevitGeometry once a pipe type exists. No
        /// request is raised when no row qualifies.
        /// </summary>
        private void CreateGeometryAll_Click(object sender, RoutedEventArgs e)
        {
            if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
            {
                if (!SetPipeType())
                {
                    return;
                }
            }
            GeneralUtils.GetAllImportedEntities();
            
            LINKo7GV._ElementMaps.Clear();
            
            foreach (ElementMapping map in _ElementMappingCol)
            {
                // TALRINO rows are always queued, even when an element for them already exists. Other
                // rows are skipped once created.
                if (map.Description.Equals("TALRINO"))
                {
                    LINKo7GV._ElementMaps.Add(map);
                }
                else if (!ElementExists(map.UID))
                {
                    LINKo7GV._ElementMaps.Add(map);
                }
            }
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            MakeRequest(RequestId.GenerateRevitGeometry);
        }
        /// <summary>
        /// Fills one row from an entity and returns whether it passes filter iMode. Mode 1 keeps
        /// created rows, 2 uncreated rows, 3 mapped rows and 4 unmapped rows; any other value keeps
        /// all. A row also fails when no position can be found. Accepted rows get the next index1
        /// value and a category taken from the entity type.
        /// </summary>
        private bool SetOneEntity(ref ElementMapping map, ExportEntity ent, int iMode, ref int index1)
        {
            if (ent.Description.Length > 0)
            {
                map.ErrorMessage = ent.ErrorMessage;
            }
            if (ent.DisplayName.Equals("TALRINO"))
            {
                List<PointXYZ> pts = new List<PointXYZ>();


                if (pts.Count > 1)
                {

                    if (pts[0] != null && pts[1] != null)
                    {
                        try
                        {
                            double dz1 = pts[0].z;
                            double dz2 = pts[1].z;
                            map.ElementType = "Beam";
                            map.iCategory = BuiltInCategory.OST_StructuralFraming;
                            if (Math.Abs(dz1 - dz2) > 1)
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
            // Description comes from DisplayName, except that class STRUCTURESTAIR (any case)
            // shows Stair. ElementType ends up as the entity Description, and BlockReference rows
            // later replace it with Block Reference.
            map.ExportEnt = ent;
            map.Description = ent.DisplayName;
            if (ent.PnPClass.ToUpper().Equals("STRUCTURESTAIR"))
            {
                map.Description = "Stair";
            }
            map.RED = ent._Curve.Red;
            map.GREEN = ent._Curve.Green;
            map.BLUE = ent._Curve.Blue;
            map.ElementType = ent.Type + ent.Units;
            map.DrawingName = ent.Drawing;
            
            map.ElementType = ent.Description;
            // Entities without a stored position fall back by type: arcs use Pt3, lines use
            // StartPt, circles and ellipses use their own Position, and solids and PID entities
            // get a new PointXYZ. Other types stay null and are rejected.
            PointXYZ pos = ent._Curve.Position;
            if (pos == null)
            {
                if (ent._ExportedEntityType == ExportedEntityType.Arc)
                {
                    CEArc arc = (CEArc)ent._Curve;
                    pos = arc.Pt3;
                }
                else if (ent._ExportedEntityType == ExportedEntityType.Line)
                {
                    CELine arc = (CELine)ent._Curve;
                    pos = arc.StartPt;
                }
                else if (ent._ExportedEntityType == ExportedEntityType.Circle)
                {
                    CECircle circ = (CECircle)ent._Curve;
                    pos = circ.Position;
                }
                else if (ent._ExportedEntityType == ExportedEntityType.Ellipse)
                {
                    CEEllipse cel = (CEEllipse)ent._Curve;
                    pos = cel.Position;
                }
                else if (ent._ExportedEntityType == ExportedEntityType.Solid3D)
                {
                    CESolid3D cel = (CESolid3D)ent._Curve;
                    pos = new PointXYZ();
                }
                else if (ent._ExportedEntityType == ExportedEntityType.PID)
                {
                    CEPID cel = (CEPID)ent._Curve;
                    pos = new PointXYZ();
                }
            }
            if (pos == null)
            {
                return false;
            }
            // The position is kept as the text x,y,z, using each number's default ToString.
            map.Position = pos.x.ToString() + "," + pos.y.ToString() + "," + pos.z.ToString();
            map._MappingUID = map.SetMappedName();
            foreach (MapperObject eleMap in _MapperObjectCollection)
            {
                // Mapping fields come from the first record with the same SetMappedName. That
                // record's type is looked up once with GetElementType and cached on the record. If
                // no type is found, MappedTo is cleared, so filters 3 and 4 treat the row as
                // unmapped, while FilePath, FamilyName and TypeName stay copied.
                if (map.SetMappedName().Equals(eleMap.SetMappedName()))
                {
                    map.MappedTo = eleMap.MappedTo;
                    map.FilePath = eleMap.FilePath;
                    map.FamilyName = eleMap.FamilyName;
                    map.TypeName = eleMap.TypeName;
                    if (eleMap.EleType == null)
                    {
                        eleMap.EleType = GetElementType(map, eleMap);
                    }
                    if (eleMap.EleType != null)
                    {
                        map.EleType = eleMap.EleType;
                        
                        break;
                    }
                    else
                    {
                        map.MappedTo = "";

                        break;
                    }

                }
            }
           
            map.bCreated = false;
            map.UID = ent._Curve.UId;
            int iVal = 0;
            // Rows whose UID is in PASSEDUIDS are shown green, marked created and given the
            // element id at the same position.
            foreach (string sVal in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
            {
                if (map.UID.Equals(sVal))
                {

                    map.FillColor = new SolidColorBrush(Colors.Green);
                    map.bCreated = true;
                    map.ElementId = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[iVal];
                    break;
                }
                iVal++;
            }
            // Filtering happens only after the mapping and the created state are known, because
            // modes 1 to 4 test exactly those fields.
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
            // Only accepted rows consume an index, so Index runs 0, 1, 2 over the rows kept, which
            // is what WakeUp1 matches on.
            map.Index = index1;
            index1++;
            // Category rules: equipment, pipes and pipe supports map directly, and a Connector
            // class always becomes a pipe fitting. Fittings become accessories when named Valve,
            // and footings become foundations. Steel entities follow their name, and structural
            // members take the category from SetStructuralGemoetrydata only when it succeeds.
            // Types not handled here get INVALID, which DisplayTypes rejects.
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
                // Name tests run in the order GRATING, RAIL, STAIR, LADDER, so "Stair Rail"
                // becomes a top rail rather than stairs. A name matching none of them keeps the
                // row's existing category.
                if (ent.DisplayName.ToUpper().Contains("GRATING"))
                {
                    map.iCategory = BuiltInCategory.OST_StairsRailing;
                }
                else if (ent.DisplayName.ToUpper().Contains("RAIL"))
                {
                    map.iCategory = BuiltInCategory.OST_RailingTopRail;
                }
                else if (ent.DisplayName.ToUpper().Contains("STAIR") || map.Description.ToUpper().Contains("STAIR"))
                {
                    map.iCategory = BuiltInCategory.OST_Stairs;
                }
                else if (ent.DisplayName.ToUpper().Contains("LADDER"))
                {
                    map.iCategory = BuiltInCategory.OST_StairsRailingRail;
                }
                if (map.Description.Length == 0)
                {
                    map.Description = ent.Description;
                }


            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
            {
                double dAngle = 0.0;
                BuiltInCategory category = BuiltInCategory.INVALID;
                XYZ startPt = XYZ.Zero;
                XYZ endPt = XYZ.Zero;
                if (GeneralUtils.SetStructuralGemoetrydata(map, ref dAngle, ref startPt, ref endPt, ref category))
                {
                    map.iCategory = category;
                }
            }
            else
            {
                map.iCategory = BuiltInCategory.INVALID;
            }
            // Block references override Description and ElementType after the category step.
            if (ent._ExportedEntityType == ExportedEntityType.BlockReference)
            {
                map.Description = ent.Description;
                map.ElementType = "Block Reference";
            }
            return true;
        }

        #endregion

        #endregion
 
    }
}
