using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using FenveLor.Models;
using FenveLor.HelperClasses;
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Input;
using System.Linq;
using System.IO;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Threading.Tasks;
using System.ComponentModel;

namespace FenveLor.Views
{
    public partial class ModifyView : Page
    {

        /// <summary>
        /// Names of the line number topics that were checked when Export was pressed.
        /// GetCheckedLineNumberTags clears and refills it, and ExportButton_Click reads it right
        /// after.
        /// </summary>
        private List<string> checkLineNumbers = new List<string>();
        /// <summary>
        /// Paths of exported drawings that were confirmed on disk at the end of an export run. The
        /// final message lists them, one per line.
        /// </summary>
        private List<string> drawingExported = new List<string>();
        /// <summary>
        /// Lines of ExportDataFile.txt, each "&lt;path&gt;=&lt;line number&gt;". A HashSet keeps a
        /// line once even when the file is read back in and the same drawing is exported again.
        /// </summary>
        private HashSet<string> drawingExportedDataFile = new HashSet<string>();

        /// <summary>
        /// Size factor for nozzle labels, chosen in the scale box of the nozzle menu.
        /// DrawNozzleText multiplies the text height by it, and it stays at 1.0 until a choice is
        /// made.
        /// </summary>
        private double scale = 1.0;
        /// <summary>
        /// With g and b, the channel values for nozzle label text and the colour swatch. They start
        /// at 255 each, may be replaced from the registry in the constructor, and are rewritten by
        /// Lbl_Click.
        /// </summary>
        private int r = 255;
        private int g = 255;
        private int b = 255;


        /// <summary>
        /// Line numbers that matched at least one entity in the current export. Entry i belongs to
        /// collection i of the list handed to ExportSelectedLineNumbers, which names each file
        /// after its entry.
        /// </summary>
        private List<string> exportedLNs = new List<string>();

        /// <summary>
        /// Folder picked by GetImportFolder. Imports read drawings from it, and exports write
        /// drawings and ExportDataFile.txt into it.
        /// </summary>
        string sImportFolder = "";
        /// <summary>
        /// Tab index that CompListTabCtrl_SelectionChanged last handled. It starts at -1, so the
        /// first real tab selection is always processed.
        /// </summary>
        int ilastindex = -1;

        /// <summary>
        /// Raised when the context menu came from a line number entry. SetSelectedItem then gathers
        /// ids by Level, and SetSelectedFilterItems keeps those ids instead of reading list rows.
        /// </summary>
        bool bFromLN = false;
        /// <summary>
        /// Raised when the context menu came from the type list. Selection then works on every
        /// displayed entity whose PnPClass equals the clicked type, not on selected rows.
        /// </summary>
        bool bFromTypeBox = false;
        /// <summary>
        /// Whether Checkbx_Click last drew labels for every nozzle, so that the next click clears
        /// them instead of drawing them again.
        /// </summary>
        bool bShowAllmode = false;

        /// <summary>
        /// One flag per tab. While a flag is false, that tab's List method still adds its matches
        /// to the tab's "All" cache. SetOtherValues raises it after the first listing, and Refresh
        /// lowers all five.
        /// </summary>
        private bool bAllPipingSet = false;
        private bool bAllStructSet = false;
        private bool bAllEquipmentSet = false;
        private bool bAllSupportSet = false;
        private bool bAllAcadSet = false;
        /// <summary>
        /// Set by the view menu handlers just before ViewEntity or ShowHideEntity runs. It is never
        /// reset, so it holds the last view action chosen.
        /// </summary>
        private int VisibilityMode = 0;
        private int _DescriptionIndex;


        /// <summary>
        /// Percentage stored by the transparency handlers for SetTransparancy to convert. It shares
        /// its name with the AutoCAD Transparency type, but new Transparency(...) still names the
        /// type, because C# looks only for types in that position.
        /// </summary>
        private int Transparency = 0;

        /// <summary>
        /// Raised when a replace starts. ExecuteReplace, ExecuteReplaceFooting and ReplacePlates
        /// return at once while it is false, and each lowers it as it starts working, so one start
        /// runs one capture.
        /// </summary>
        private bool replcmdStarted = false;
        /// <summary>
        /// Record which kind of structure replacement ReplaceCMD started last. Both are reset to
        /// false at the start of every ReplaceCMD call.
        /// </summary>
        private bool isFooting = false;
        private bool isMember = false;

        private BuiltInCategory _CurCategory = BuiltInCategory.INVALID;
        /// <summary>
        /// Every loaded entity, sorted by PnPClass. First listings, line number highlighting and
        /// exports from the line number menu all read it. SetAllFamiliesData sets it to null when
        /// no Plant project is open.
        /// </summary>
        private List<ExportEntity> _AllFamilyInstances = new List<ExportEntity>();
        /// <summary>
        /// Line number names already registered by SetAllLineNumbers for the Piping group. The
        /// equipment and support sets below do the same for their tabs, so each name gets one Topic
        /// per group.
        /// </summary>
        HashSet<string> _linenumbers = new HashSet<string>();
        HashSet<string> _linenumbers_Equipment = new HashSet<string>();
        HashSet<string> _linenumbers_Support = new HashSet<string>();
        /// <summary>
        /// Line number topics currently shown for each group. The matching "All" lists keep every
        /// topic, so ApplyFilterLineNumber can narrow and widen the shown list again.
        /// </summary>
        private List<Topic> _lineNumbersTopic = new List<Topic>();
        private List<Topic> _lineNumbersTopicAll = new List<Topic>();
        private List<Topic> _lineNumbersTopic_Equipment = new List<Topic>();
        private List<Topic> _lineNumbersTopicAll_Equipment = new List<Topic>();
        private List<Topic> _lineNumbersTopic_Support = new List<Topic>();
        private List<Topic> _lineNumbersTopicAll_Support = new List<Topic>();

        /// <summary>
        /// Type topics per tab, one per distinct class name. Each topic also keeps the ID of one
        /// entity of that class, and ListPiping compares DXF classes through it.
        /// </summary>
        private List<Topic> _typesTopic = new List<Topic>();
        private List<Topic> _typesTopicAcad = new List<Topic>();
        private List<Topic> _typesTopicStructure = new List<Topic>();
        private List<Topic> _typesTopicSupport = new List<Topic>();
        private List<Topic> _typesTopicEquipment = new List<Topic>();
        List<SelectedEntity> _allElements = new List<SelectedEntity>();

        /// <summary>
        /// Class names already turned into topics. Structure and AutoCAD each have their own set,
        /// while equipment, supports and piping share _types, so a name goes to the first of those
        /// three groups that meets it.
        /// </summary>
        HashSet<string> _types = new HashSet<string>();
        HashSet<string> _typesAcad = new HashSet<string>();
        HashSet<string> _typesStructure = new HashSet<string>();
        HashSet<string> _typesEquipment = new HashSet<string>();
        HashSet<string> _typesSupport = new HashSet<string>();

        /// <summary>
        /// Ids that every menu action works on. SetSelectedFilterItems refills it from list rows,
        /// and SetSelectedItem or the line number double-click fill it from a topic.
        /// </summary>
        ObjectIdCollection m_SelectedObjects = new ObjectIdCollection();
        IList<string> LocalGroupDesc = new List<string>();
        /// <summary>
        /// Line number or type entry last clicked. SetSelectedItem reads its Name when bFromLN or
        /// bFromTypeBox is raised.
        /// </summary>
        private Topic _SelectedTopic = null;
        /// <summary>
        /// Piping data links manager taken when an import begins. AddLNTags uses it to find line
        /// groups and write numbers into them.
        /// </summary>
        private DataLinksManager _dlm = null;
        /// <summary>
        /// File names and cloned ids of the drawings imported in the current run. A new instance is
        /// made at the start of each run, so earlier imports are not tagged again.
        /// </summary>
        private ImportedDwgsData _ImportedDwgsData = null;

        /// <summary>
        /// Row that the context menu refers to. Its class and structural flag decide which menu
        /// items appear, and Setting_Click and the nozzle handlers read it.
        /// </summary>
        private ExportEntity _SelectedElement = null;
        /// <summary>
        /// Rows shown on each tab. The "All" lists below cache the rows matched in a tab's first
        /// listing, and later listings and ApplyFilter read from that cache.
        /// </summary>
        private List<ExportEntity> _DisplayedfamilyData = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_Structure = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_Acad = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_Equipment = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_Support = new List<ExportEntity>();

        private List<ExportEntity> _DisplayedfamilyDataAll = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_StructureAll = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_AcadAll = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_EquipmentAll = new List<ExportEntity>();
        private List<ExportEntity> _DisplayedfamilyData_SupportAll = new List<ExportEntity>();

        /// <summary>
        /// True until SetAllFamiliesData has built the line number lists. While it is true,
        /// LineNumberChecked turns every entity away.
        /// </summary>
        private bool bStarted = true;
        private double fact = 1000;
        private bool IsFilterOn = true;

        /// <summary>
        /// Builds the page, fills the filter-field list, sets the text-height factor from the saved
        /// unit setting and loads the nozzle label colour from the registry.
        /// </summary>
        public ModifyView()
        {
            InitializeComponent();
            // Bindings in the page resolve against this instance, which is why the list properties
            // below raise PropertyChanged.
            this.DataContext = this;

            RefreshButton.Content = "Refresh";

            n1.Header = "Name";
            n2.Header = "Type";
            n4.Header = "Description";


            // The order of these entries matters: ApplyFilter reads FilterTypeBox.SelectedIndex as
            // 0=Name, 1=Type, 2=Tag, 3=Description, 4=Line Number.
            FilterTypeBox.Items.Add("Name");
            FilterTypeBox.Items.Add("Type");
            FilterTypeBox.Items.Add("Tag");
            FilterTypeBox.Items.Add("Description");
            FilterTypeBox.Items.Add("Line Number");
            FilterTypeBox.SelectedIndex = 0;


            // Left-clicking a type entry builds the context menu in "type" mode, with bFromTypeBox
            // set, so actions apply to every listed entity of that type.
            TypeComboBox.MouseUp += new System.Windows.Input.MouseButtonEventHandler(TypeComboBox_MouseUp);

            // fact scales the nozzle label height in DrawNozzleText. It stays 1000 unless one of
            // these units is saved. For example, Inch gives 40 * 0.12 * 1.0 = 4.8 drawing units at
            // 1X scale.
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                fact = 40;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                fact = 5;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
            {
                fact = 50;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
            {
                // For millimetres the label height at 1X is 0.3 * 0.12 * 1.0 = 0.036 drawing
                // units, against 120 for the default factor of 1000.
                fact = 0.3;
            }
            string s = "";
            // A stored value that does not parse leaves n at 0, so that channel becomes 0 rather
            // than keeping the default 255.
            if (GeneralUtils.ReadFromRegistry("Settings", "R", ref s))
            {
                int n;
                int.TryParse(s, out n);
                r = n;
            }
            s = "";
            // Each channel is read on its own, so a missing value leaves that channel at 255 while
            // the others change.
            if (GeneralUtils.ReadFromRegistry("Settings", "B", ref s))
            {
                int n;
                int.TryParse(s, out n);
                b = n;
            }
            s = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "G", ref s))
            {
                int n;
                int.TryParse(s, out n);
                g = n;
            }
        }

        /// <summary>
        /// The five DisplayedfamilyData* properties hold the rows shown on each tab. The setter
        /// raises a change notice only when a different list instance is assigned. Calling Clear()
        /// on the same instance raises none, so ListCurrentData rebinds ItemsSource explicitly.
        /// </summary>
        public List<ExportEntity> DisplayedfamilyData_Support
        {
            get { return _DisplayedfamilyData_Support; }
            set
            {
                if (value != _DisplayedfamilyData_Support)
                {
                    _DisplayedfamilyData_Support = value;
                    NotifyPropertyChanged("DisplayedfamilyData_Support");
                }
            }
        }

        public List<ExportEntity> DisplayedfamilyData_Equipment
        {
            get { return _DisplayedfamilyData_Equipment; }
            set
            {
                if (value != _DisplayedfamilyData_Equipment)
                {
                    _DisplayedfamilyData_Equipment = value;
                    NotifyPropertyChanged("DisplayedfamilyData_Equipment");
                }
            }
        }
        public List<ExportEntity> DisplayedfamilyData_Structure
        {
            get { return _DisplayedfamilyData_Structure; }
            set
            {
                if (value != _DisplayedfamilyData_Structure)
                {
                    _DisplayedfamilyData_Structure = value;
                    NotifyPropertyChanged("DisplayedfamilyData_Structure");
                }
            }
        }
        public List<ExportEntity> DisplayedfamilyData_Acad
        {
            get { return _DisplayedfamilyData_Acad; }
            set
            {
                if (value != _DisplayedfamilyData_Acad)
                {
                    _DisplayedfamilyData_Acad = value;
                    NotifyPropertyChanged("DisplayedfamilyData_Acad");
                }
            }
        }

        public List<ExportEntity> DisplayedfamilyData
        {
            get { return _DisplayedfamilyData; }
            set
            {
                if (value != _DisplayedfamilyData)
                {
                    _DisplayedfamilyData = value;
                    NotifyPropertyChanged("DisplayedfamilyData");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the property name so that bindings on that name read it
        /// again. With no handler attached it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }

        }




        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }



        /// <summary>
        /// Highlights or unhighlights the entities in m_SelectedObjects, then zooms to the box that
        /// encloses them. The ids argument is not read; the member collection is always used.
        /// </summary>
        private void HighLightElements(ObjectIdCollection ids, bool bhighlight)
        {

            // Without this check, an empty selection would send no zoom but would still lock the
            // document.
            if (m_SelectedObjects.Count == 0)
            {
                return;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // The document is locked because this code runs from a page event, outside any
            // command, and opens entities for write.
            using (DocumentLock dl = doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Corners of each entity's extents in UCS coordinates. They are gathered for
                    // all entities to build one zoom window.
                    List<Autodesk.AutoCAD.Geometry.Point3d> pmins = new List<Autodesk.AutoCAD.Geometry.Point3d>();
                    List<Autodesk.AutoCAD.Geometry.Point3d> pmaxs = new List<Autodesk.AutoCAD.Geometry.Point3d>();

                    // Entities are opened ForWrite because Highlight and Unhighlight are called on
                    // them.
                    foreach (ObjectId id in m_SelectedObjects)
                    {
                        // Ids that are not valid or not loaded in memory are skipped without being
                        // opened.
                        if (id.IsValid && id.IsResident)
                        {
                            try
                            {
                                Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                                if (fe == null)
                                {
                                    continue;
                                }
                                Extents3d ext = fe.GeometricExtents;
                                // The extents are brought into the current UCS because the ZOOM
                                // window points typed below are read in UCS coordinates.
                                ext.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                                pmins.Add(ext.MinPoint);
                                pmaxs.Add(ext.MaxPoint);

                                if (bhighlight)
                                {
                                    fe.Highlight();
                                }
                                else
                                {
                                    fe.Unhighlight();
                                }
                            }
                            catch
                            {
                                // The first entity that throws, for example one without valid
                                // extents, ends the loop. Entities after it are neither
                                // highlighted nor counted in the zoom box.
                                break;
                            }

                        }
                    }

                    if (pmins.Count > 0 && pmaxs.Count > 0)
                    {
                        // The corner is taken as the first sorted minimum and the last sorted
                        // maximum, measured against a far-off reference point. The ordering rule
                        // lives in GeneralUtils.SortPoints.
                        GeneralUtils.SortPoints(ref pmins, new Autodesk.AutoCAD.Geometry.Point3d(-1000000, -1000000, -1000000));
                        GeneralUtils.SortPoints(ref pmaxs, new Autodesk.AutoCAD.Geometry.Point3d(-1000000, -1000000, -1000000));
                        Autodesk.AutoCAD.Geometry.Point3d pmin = pmins[0];
                        Autodesk.AutoCAD.Geometry.Point3d pmax = pmaxs[pmaxs.Count - 1];

                        // Point3d.ToString gives "(x,y,z)". Stripping the outer parentheses leaves
                        // "x,y,z", which the ZOOM prompt accepts as a point.
                        string spmins = pmin.ToString().Substring(1, pmin.ToString().Length - 2);
                        string spmaxs = pmax.ToString().Substring(1, pmax.ToString().Length - 2);
                        // "_W" asks ZOOM for a window given by two corners, and each space ends
                        // one input, as Enter would.
                        string command2 = "_.ZOOM _W " + spmins + " " + spmaxs + " ";
                        // The command is queued and runs after this handler returns, so the zoom
                        // happens after the transaction is disposed.
                        ed.Document.SendStringToExecute(command2, true, false, true);

                    }
                }
            }
        }



        /// <summary>
        /// Zoom reads the current selection itself, so this handler passes nothing on.
        /// </summary>
        private void Zoommmnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Zoom();
        }
        /// <summary>
        /// Hides the chosen entities. VisibilityMode 1 tells ViewEntity to set Visible to false.
        /// </summary>
        private void FilterHide()
        {
            try
            {
                // SetSelectedFilterItems refreshes m_SelectedObjects from the rows, or keeps the
                // topic ids, before ViewEntity reads them.
                SetSelectedFilterItems(true);
                VisibilityMode = 1;
                ViewEntity();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 95: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a "Modify" submenu only for a single selection, or when every selected entity
        /// shares one type.
        /// </summary>
        private void AddModifyMenuItem(ref System.Windows.Controls.ContextMenu menu)
        {
            try
            {
                System.Windows.Controls.MenuItem itemModify;
                // The selection is refreshed first so that the class test below sees the rows
                // selected now.
                SetSelectedFilterItems(true);
                bool bEnableModify = false;
                if (m_SelectedObjects.Count == 1)
                {
                    bEnableModify = true;
                }

                else
                {
                    // Distinct DXF class names of the selection. A single name means every
                    // selected entity has the same class.
                    HashSet<string> types = new HashSet<string>();

                    foreach (ObjectId id in m_SelectedObjects)
                    {
                        types.Add(id.ObjectClass.DxfName);
                    }
                    if (types.Count == 1)
                    {
                        bEnableModify = true;
                    }
                }

                // _SelectedElement must also be set, which SetSelectedItem does while the context
                // menu is built.
                if (bEnableModify && _SelectedElement != null)
                {
                    itemModify = new System.Windows.Controls.MenuItem();
                    itemModify.Header = "Modify";
                    menu.Items.Add(itemModify);
                    AddModifyMenus(ref itemModify);


                }



                return;
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error 96: " + e.Message);
            }
        }

        /// <summary>
        /// Each item sets a different _ElementModifyMode, which ApplyUpdate asks for and applies.
        /// </summary>
        private void AddModifyMenus(ref System.Windows.Controls.MenuItem menu)
        {
            System.Windows.Controls.MenuItem itemm = new System.Windows.Controls.MenuItem();

            itemm.Header = "Rotation Angle";

            // All five items lead to ApplyUpdate, which asks for one number and branches on the
            // mode that each handler stores first.
            itemm.Click += new System.Windows.RoutedEventHandler(AngleColumn_Click);
            menu.Items.Add(itemm);

            itemm = new System.Windows.Controls.MenuItem();
            itemm.Header = "X Offset";

            itemm.Click += new System.Windows.RoutedEventHandler(OffsetXColumn_Click);
            menu.Items.Add(itemm);

            itemm = new System.Windows.Controls.MenuItem();
            itemm.Header = "Y Offset";

            itemm.Click += new System.Windows.RoutedEventHandler(OffsetYColumn_Click);
            menu.Items.Add(itemm);

            itemm = new System.Windows.Controls.MenuItem();
            itemm.Header = "Z Offset";

            itemm.Click += new System.Windows.RoutedEventHandler(OffsetZColumn_Click);
            menu.Items.Add(itemm);

            itemm = new System.Windows.Controls.MenuItem();
            itemm.Header = "Height";

            itemm.Click += new System.Windows.RoutedEventHandler(HeightColumn_Click);
            menu.Items.Add(itemm);

        }

        private void Flipm_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                SetSelectedFilterItems(true);
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 98: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the Transparency submenu. Every handler sets the Transparency field and then
        /// calls SetTransparancy. The 95% item is wired to the handler named ...99.
        /// </summary>
        private void AddTransparencyMenuItem(ref System.Windows.Controls.ContextMenu menu)
        {


            System.Windows.Controls.MenuItem itemTransp = new System.Windows.Controls.MenuItem();
            itemTransp.Header = "Transparency";

            menu.Items.Add(itemTransp);

            System.Windows.Controls.MenuItem item0 = new System.Windows.Controls.MenuItem();
            item0.Header = "0%";
            // Each percentage has its own handler. The handlers differ only in the value they
            // store in Transparency before calling SetTransparancy.
            item0.Click += new System.Windows.RoutedEventHandler(TranspItemmnu0_Click);
            itemTransp.Items.Add(item0);
            System.Windows.Controls.MenuItem item10 = new System.Windows.Controls.MenuItem();
            item10.Header = "10%";
            item10.Click += new System.Windows.RoutedEventHandler(TranspItemmnu10_Click);
            itemTransp.Items.Add(item10);
            System.Windows.Controls.MenuItem item20 = new System.Windows.Controls.MenuItem();
            item20.Header = "20%";
            item20.Click += new System.Windows.RoutedEventHandler(TranspItemmnu20_Click);
            itemTransp.Items.Add(item20);
            System.Windows.Controls.MenuItem item30 = new System.Windows.Controls.MenuItem();
            item30.Header = "30%";
            item30.Click += new System.Windows.RoutedEventHandler(TranspItemmnu30_Click);
            itemTransp.Items.Add(item30);
            System.Windows.Controls.MenuItem item40 = new System.Windows.Controls.MenuItem();
            item40.Header = "40%";
            item40.Click += new System.Windows.RoutedEventHandler(TranspItemmnu40_Click);
            itemTransp.Items.Add(item40);
            System.Windows.Controls.MenuItem item50 = new System.Windows.Controls.MenuItem();
            item50.Header = "50%";
            item50.Click += new System.Windows.RoutedEventHandler(TranspItemmnu50_Click);
            itemTransp.Items.Add(item50);
            System.Windows.Controls.MenuItem item60 = new System.Windows.Controls.MenuItem();
            item60.Header = "60%";
            item60.Click += new System.Windows.RoutedEventHandler(TranspItemmnu60_Click);
            itemTransp.Items.Add(item60);
            System.Windows.Controls.MenuItem item70 = new System.Windows.Controls.MenuItem();
            item70.Header = "70%";
            item70.Click += new System.Windows.RoutedEventHandler(TranspItemmnu70_Click);
            itemTransp.Items.Add(item70);
            System.Windows.Controls.MenuItem item80 = new System.Windows.Controls.MenuItem();
            item80.Header = "80%";
            item80.Click += new System.Windows.RoutedEventHandler(TranspItemmnu80_Click);
            itemTransp.Items.Add(item80);
            System.Windows.Controls.MenuItem item90 = new System.Windows.Controls.MenuItem();
            item90.Header = "90%";
            item90.Click += new System.Windows.RoutedEventHandler(TranspItemmnu90_Click);
            itemTransp.Items.Add(item90);
            System.Windows.Controls.MenuItem item95 = new System.Windows.Controls.MenuItem();
            item95.Header = "95%";
            item95.Click += new System.Windows.RoutedEventHandler(TranspItemmnu99_Click);
            itemTransp.Items.Add(item95);

            return;
        }



        private void AddToDeleteMenuItem(ref System.Windows.Controls.ContextMenu menu)
        {
            System.Windows.Controls.MenuItem itemDelete = new System.Windows.Controls.MenuItem();
            itemDelete.Header = "Delete";
            // The red, bold header sets the delete item apart from the others in the menu.
            itemDelete.Foreground = System.Windows.Media.Brushes.Red;
            itemDelete.FontWeight = System.Windows.FontWeights.Bold;

            itemDelete.Click += new System.Windows.RoutedEventHandler(Deletem_Click);
            menu.Items.Add(itemDelete);





            return;
        }

        /// <summary>
        /// Erases the selected entities after the user confirms. An entity that fails to open or
        /// erase is skipped silently, and the rest are still committed.
        /// </summary>
        private void Deletem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                SetSelectedFilterItems(true);
                // SetSelectedFilterItems keeps the previous m_SelectedObjects when the menu came
                // from a line number or type list. In that case the delete covers every entity
                // gathered for that topic.
                if (m_SelectedObjects.Count > 0)
                {
                    // Confirmation is asked once for the whole set. Declining returns before the
                    // document is locked, so nothing is opened.
                    bool bret = GeneralUtils.MessageAsk("Are you sure you want to delete selected entities?");
                    if (bret == false)
                    {
                        return;
                    }


                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
                    Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
                    using (DocumentLock dl = doc.LockDocument())
                    {
                        Autodesk.AutoCAD.Geometry.Point3d pt1 = Autodesk.AutoCAD.Geometry.Point3d.Origin;
                        Autodesk.AutoCAD.Geometry.Point3d pt2 = Autodesk.AutoCAD.Geometry.Point3d.Origin;

                        using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                        {



                            // Ids that are not valid or not loaded are passed over without a
                            // message.
                            foreach (ObjectId id in m_SelectedObjects)
                            {
                                if (id.IsValid && id.IsResident)
                                {
                                    try
                                    {
                                        // The entity is opened for write because Erase needs write
                                        // access.
                                        Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                                        if (fe == null)
                                        {
                                            continue;
                                        }
                                        fe.Erase();
                                    }
                                    catch
                                    {
                                    }

                                }
                            }

                            acTrans.Commit();

                        }

                    }


                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 99: " + ex.Message);
            }
        }



        /// <summary>
        /// The transparency handlers stop when SetSelectedFilterItems returns false, which happens
        /// in row mode with no rows selected or when reading the selection throws.
        /// </summary>
        private void TranspItemmnu90_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            Transparency = 90;

            SetTransparancy();
        }

        /// <summary>
        /// Applies the current Transparency percentage to each selected entity and also to that
        /// entity's layer, so every other entity on the same layer picks up the layer value.
        /// </summary>
        private void SetTransparancy()
        {
            try
            {
                // An empty selection skips the lock and the transaction altogether.
                if (m_SelectedObjects.Count > 0)
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

                    using (DocumentLock dl = doc.LockDocument())
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                        {

                            foreach (ObjectId id in m_SelectedObjects)
                            {

                                if (id.IsValid && id.IsResident)
                                {
                                    try
                                    {
                                        // Opened for write so that both the transparency and the
                                        // graphics-modified flag can be set.
                                        Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;
                                        if (fe == null)
                                        {
                                            continue;
                                        }

                                        // Maps percent transparency to the alpha byte
                                        // Transparency(byte) takes, where 255 is opaque. Integer
                                        // math: 0% gives 255, 50% gives 127, 90% gives 25
                                        // (2550/100), 95% gives 12 (1275/100).
                                        byte percent = (byte)((255 * (100 - Transparency)) / 100);
                                        Transparency transp = new Transparency(percent);
                                        fe.Transparency = transp;
                                        // The layer is opened for write as well. When several
                                        // entities share a layer, it is set again for each of
                                        // them, always to the same value.
                                        LayerTableRecord ltr = acTrans.GetObject(fe.LayerId, OpenMode.ForWrite) as LayerTableRecord;
                                        if (ltr != null)
                                        {
                                            ltr.Transparency = transp;
                                        }
                                        // Flags the graphics as changed so the viewport redraws
                                        // with the new transparency once the transaction commits.
                                        fe.RecordGraphicsModified(true);

                                    }
                                    catch
                                    {

                                    }
                                }

                            }

                            // A single commit covers all entities. Per-entity failures are
                            // swallowed above, so a partial result still commits.
                            acTrans.Commit();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 100: " + ex.Message);
            }
        }


        private void TranspItemmnu99_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            Transparency = 95;

            SetTransparancy();
        }

        private void TranspItemmnu80_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 80 percent gives alpha (255 * 20) / 100 = 51 in SetTransparancy.
            Transparency = 80;

            SetTransparancy();
        }

        private void TranspItemmnu70_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 70 percent gives alpha (255 * 30) / 100 = 7650 / 100 = 76, since integer division
            // drops the fraction.
            Transparency = 70;

            SetTransparancy();
        }

        private void TranspItemmnu60_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 60 percent gives alpha (255 * 40) / 100 = 102.
            Transparency = 60;

            SetTransparancy();
        }

        private void TranspItemmnu50_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 50 percent gives alpha 12750 / 100 = 127, about half opaque.
            Transparency = 50;

            SetTransparancy();
        }

        private void TranspItemmnu40_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 40 percent gives alpha (255 * 60) / 100 = 153.
            Transparency = 40;

            SetTransparancy();
        }

        private void TranspItemmnu30_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 30 percent gives alpha 17850 / 100 = 178.
            Transparency = 30;

            SetTransparancy();
        }


        private void TranspItemmnu20_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 20 percent gives alpha (255 * 80) / 100 = 204.
            Transparency = 20;

            SetTransparancy();
        }

        private void TranspItemmnu10_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 10 percent gives alpha 22950 / 100 = 229.
            Transparency = 10;

            SetTransparancy();
        }

        private void TranspItemmnu0_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bret = SetSelectedFilterItems(true);
            if (bret == false)
            {
                return;
            }

            // 0 percent gives alpha 255, fully opaque. This is what ResetTransAllButton_Click
            // applies to the whole drawing, here applied only to the selection.
            Transparency = 0;

            SetTransparancy();
        }


        /// <summary>
        /// "Select All" is left out when the menu comes from a line number or type entry. In those
        /// modes the selection is already the whole topic, not list rows.
        /// </summary>
        private void AddToSelectAllMenuItem(ref System.Windows.Controls.ContextMenu menu)
        {
            if (this.bFromLN || this.bFromTypeBox)
            {
                return;
            }

            System.Windows.Controls.MenuItem itemSelAll = new System.Windows.Controls.MenuItem();
            itemSelAll.Header = "Select All";

            itemSelAll.Foreground = System.Windows.Media.Brushes.Blue;
            itemSelAll.FontWeight = System.Windows.FontWeights.Bold;

            itemSelAll.Click += new System.Windows.RoutedEventHandler(SelectAllm_Click);
            menu.Items.Add(itemSelAll);





            return;
        }

        private void Fitmnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            SetSelectedFilterItems(true);


        }



        private void AddSeperator(ref System.Windows.Controls.ContextMenu menu)
        {
            System.Windows.Controls.Separator itemSep = new System.Windows.Controls.Separator();


            menu.Items.Add(itemSep);
        }

        /// <summary>
        /// The view items (Isolate, Hide, Show, Zoom, Show All) come first, then Select All when
        /// that applies.
        /// </summary>
        private void DisplyMenu(ref System.Windows.Controls.ContextMenu menu)
        {

            AddViewMenuItems(ref menu);

            AddToSelectAllMenuItem(ref menu);

        }



        /// <summary>
        /// Isolate is done in two passes. First every entity in the drawing is hidden, then
        /// ViewEntity makes only the chosen ones visible again (mode 0). Reversing the order would
        /// leave everything hidden.
        /// </summary>
        private void FilterIsolate_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // The ids are read before the hide pass, so the chosen set is fixed before anything in
            // the drawing changes.
            SetSelectedFilterItems(true);
            VisibilityMode = 0;
            ShowHideEntity(false);
            ViewEntity();
        }

        /// <summary>
        /// Sets Visible on every entity that Editor.SelectAll returns. If SelectAll does not return
        /// OK, for example in an empty drawing, nothing changes and the empty transaction still
        /// commits.
        /// </summary>
        private void ShowHideEntity(bool bshow)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            using (DocumentLock dl = doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // SelectAll runs inside the lock and the transaction, so every id it returns
                    // can be opened for write here.
                    PromptSelectionResult ss = doc.Editor.SelectAll();

                    if (ss.Status == PromptStatus.OK)
                    {
                        SelectionSet set = ss.Value;
                        // The progress meter ranges over the selection count. The position only
                        // advances for entities that opened, so it can stop short of the end.
                        GeneralUtils.acedSetStatusBarProgressMeter("Processing " + set.Count + " entities", 0, set.Count);
                        // Counts the entities handled and serves as the progress meter position.
                        int iii = 0;
                        foreach (SelectedObject so in set)
                        {
                            if (so.ObjectId.IsValid)
                            {
                                if (so.ObjectId.IsResident)
                                {
                                    try
                                    {
                                        Entity fe = acTrans.GetObject(so.ObjectId, OpenMode.ForWrite) as Entity;
                                        if (fe == null)
                                        {
                                            continue;
                                        }
                                        // Visible false hides an entity without erasing it, and
                                        // Visible true shows it again.
                                        fe.Visible = bshow;
                                        GeneralUtils.acedSetStatusBarProgressMeterPos(iii);
                                        iii = iii + 1;

                                    }
                                    catch
                                    { }
                                }
                            }

                        }
                    }
                    // Commit comes before the status bar is restored, so the meter stays up while
                    // the changes are written.
                    acTrans.Commit();
                    GeneralUtils.acedRestoreStatusBar();
                }
            }
        }

        /// <summary>
        /// Applies VisibilityMode to m_SelectedObjects: 1 hides, 0 and 2 show. Mode 3, set by Show
        /// All, matches no branch here; Show All goes through ShowHideEntity instead.
        /// </summary>
        private void ViewEntity()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            // The meter is set up before the lock, ranging from 0 to the selection count.
            GeneralUtils.acedSetStatusBarProgressMeter("Processing " + m_SelectedObjects.Count + " entities", 0, m_SelectedObjects.Count);
            using (DocumentLock dl = doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    int iii = 0;
                    foreach (ObjectId id in m_SelectedObjects)
                    {

                        try
                        {
                            // Invalid and unloaded ids are skipped inside the try, so they do not
                            // move the meter either.
                            if (!id.IsValid)
                            {
                                continue;
                            }
                            if (!id.IsResident)
                            {
                                continue;
                            }

                            Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                            if (fe == null)
                            {
                                continue;
                            }
                            if (VisibilityMode == 1)
                            {
                                fe.Visible = false;
                            }
                            else if (VisibilityMode == 2)
                            {
                                fe.Visible = true;
                            }
                            else if (VisibilityMode == 0)
                            {
                                fe.Visible = true;
                            }

                            // The meter only advances for entities that were opened and changed.
                            GeneralUtils.acedSetStatusBarProgressMeterPos(iii);
                            iii = iii + 1;


                        }
                        catch
                        {
                        }
                    }
                    // One commit covers every entity, and a failure on one entity leaves the
                    // others changed.
                    acTrans.Commit();
                    GeneralUtils.acedRestoreStatusBar();
                }
            }
        }
        private void FilterHide_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FilterHide();
        }
        private void AddViewMenuItems(ref System.Windows.Controls.ContextMenu menu)
        {
            // Isolate, Hide and Show act on the selection, while Show All acts on the whole
            // drawing.
            System.Windows.Controls.MenuItem itemIsolate = new System.Windows.Controls.MenuItem();
            itemIsolate.Header = "Isolate";
            itemIsolate.Click += new System.Windows.RoutedEventHandler(FilterIsolate_Click);
            menu.Items.Add(itemIsolate);





            System.Windows.Controls.MenuItem itemHide = new System.Windows.Controls.MenuItem();
            itemHide.Header = "Hide";

            itemHide.Click += new System.Windows.RoutedEventHandler(FilterHide_Click);
            menu.Items.Add(itemHide);

            // The same variable is reused for the Show item. Each MenuItem is a new object, so
            // Hide keeps its own handler.
            itemHide = new System.Windows.Controls.MenuItem();
            itemHide.Header = "Show";

            itemHide.Click += new System.Windows.RoutedEventHandler(FilterShow_Click);
            menu.Items.Add(itemHide);

            

            // Zoom is left out for type entries, because a whole type can cover the model.
            if (this.bFromTypeBox == false)
            {

                System.Windows.Controls.MenuItem itemm = new System.Windows.Controls.MenuItem();

                itemm.Header = "Zoom";

                itemm.Click += new System.Windows.RoutedEventHandler(Zoommmnu_Click);
                menu.Items.Add(itemm);
            }




            // Show All is always offered, whatever mode the menu was built in.
            System.Windows.Controls.MenuItem itemShow = new System.Windows.Controls.MenuItem();
            itemShow.Header = "Show All";

            itemShow.Click += new System.Windows.RoutedEventHandler(FilterShowAll_Click);
            menu.Items.Add(itemShow);

            AddSeperator(ref menu);

        }

        /// <summary>
        /// Mode 2 shows the chosen entities and leaves every other entity as it is, unlike Isolate.
        /// </summary>
        private void FilterShow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetSelectedFilterItems(true);
            VisibilityMode = 2;
            ViewEntity();
        }

        /// <summary>
        /// Passing false still gathers the list selection. VisibilityMode 3 is stored, and
        /// ShowHideEntity(true) makes every entity in the drawing visible.
        /// </summary>
        private void FilterShowAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SetSelectedFilterItems(false);
            VisibilityMode = 3;
            ShowHideEntity(true);
        }

        /// <summary>
        /// Which value ApplyUpdate asks for. Each Modify menu handler sets it right before the
        /// call.
        /// </summary>
        private ElementModifyMode _ElementModifyMode;
        private void AngleColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _ElementModifyMode = ElementModifyMode.Angle;


            ApplyUpdate();
        }
        private void OffsetYColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _ElementModifyMode = ElementModifyMode.YOffset;

            ApplyUpdate();
        }

        private void OffsetXColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _ElementModifyMode = ElementModifyMode.XOffset;

            ApplyUpdate();
        }


        private void OffsetZColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _ElementModifyMode = ElementModifyMode.ZOffset;

            ApplyUpdate();
        }

        private void HeightColumn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _ElementModifyMode = ElementModifyMode.Height;

            ApplyUpdate();
        }

        /// <summary>
        /// Asks for the value of _ElementModifyMode: an angle in degrees rotates each selected
        /// structure beam, anchorage or plate; an offset moves each selected element along X, Y or
        /// Z; a height puts each selected member's end point that far above its start point.
        /// </summary>
        private void ApplyUpdate()
        {
            // The ids are refreshed first, so the dialog opens only when something is selected.
            SetSelectedFilterItems(true);
            if (m_SelectedObjects.Count > 0)
            {

                // Dialog for a single numeric value. Apply-to-all is turned off, ModeValue is set
                // to 2, and the entry starts at "0.0".
                EditOneField efld = new EditOneField();

                efld.bShowApplyToAll = false;
                // Title example: YOffset becomes "Y Offset" by inserting a space before "Offset",
                // while Angle and Height get fixed titles.
                efld.DlgTitle = _ElementModifyMode == ElementModifyMode.Angle ? "Rotation Angle" : _ElementModifyMode == ElementModifyMode.Height ? "Height" : _ElementModifyMode.ToString().Replace("Offset", " Offset");
                efld.DlgLabel = _ElementModifyMode == ElementModifyMode.Angle ? "Angle" : _ElementModifyMode == ElementModifyMode.Height ? "Height" : "Length";
                efld.ModeValue = 2;
                efld.Value = "0.0";

                // ShowDialog is modal, so the code below runs only after the dialog closes.
                efld.ShowDialog();

                // Only an OK close goes on. DblValue is then read as the entered number.
                if (efld.OK)
                {
                    // The value is named angle but also serves as the offset and the height, which
                    // read efld.DblValue directly.
                    double angle = efld.DblValue;

                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;


                    using (DocumentLock dl = doc.LockDocument())
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                        {

                            foreach (ObjectId id in m_SelectedObjects)
                            {

                                if (id.IsValid && id.IsResident)
                                {
                                    try
                                    {
                                        Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;
                                        if (fe == null)
                                        {
                                            continue;
                                        }
                                        // Degrees to radians. For example, 90 gives pi/2, about
                                        // 1.5708.
                                        double dangle = angle * Math.PI / 180.0;

                                        // Offsets move every selected entity, whatever its class,
                                        // along one world axis. For example, XOffset 250 moves by
                                        // (250, 0, 0).
                                        if (_ElementModifyMode == ElementModifyMode.XOffset || _ElementModifyMode == ElementModifyMode.YOffset || _ElementModifyMode == ElementModifyMode.ZOffset)
                                        {
                                            Vector3d voff = _ElementModifyMode == ElementModifyMode.XOffset ? Vector3d.XAxis : _ElementModifyMode == ElementModifyMode.YOffset ? Vector3d.YAxis : Vector3d.ZAxis;
                                            fe.TransformBy(Matrix3d.Displacement(voff * efld.DblValue));
                                        }
                                        else if (_ElementModifyMode == ElementModifyMode.Height)
                                        {
                                            // Height changes beams only. Other classes in the
                                            // selection are left as they are.
                                            if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREBEAM"))
                                            {
                                                Curve cv = fe as Curve;
                                                // The end point becomes the start point plus the
                                                // height along world Z. A beam starting at (0, 0,
                                                // 100) with height 3000 ends at (0, 0, 3100) and
                                                // stands vertical.
                                                cv.EndPoint = cv.StartPoint + Vector3d.ZAxis * efld.DblValue;
                                            }
                                        }
                                        // Beams rotate about their own axis, the start-to-end
                                        // direction, with the start point as the pivot, so the
                                        // beam stays in place and only spins.
                                        else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREBEAM"))
                                        {
                                            Curve cv = fe as Curve;
                                            Vector3d vdir = (cv.EndPoint - cv.StartPoint).GetNormal();
                                            Matrix3d mtx = Matrix3d.Rotation(dangle, vdir, cv.StartPoint);
                                            fe.TransformBy(mtx);
                                        }
                                        else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREANCHORAGE"))
                                        {

                                            // The anchorage position is read through the COM
                                            // object with dynamic binding. A footing that is not a
                                            // Curve, or has no PositionPoint, throws, and the
                                            // catch below skips it.
                                            dynamic acadObj = (fe as Curve).AcadObject;
                                            if (acadObj != null)
                                            {
                                                // PositionPoint comes back as an array of doubles,
                                                // x, y and z.
                                                double[] pos = acadObj.PositionPoint;
                                                if (pos.Length == 3)
                                                {
                                                    Point3d pt1 = new Point3d(pos[0], pos[1], pos[2]);
                                                    // Footings and plates turn about the world Z axis.
                                                    // For a plate, the pivot is the midpoint of its
                                                    // bounding-box diagonal.
                                                    Matrix3d mtx = Matrix3d.Rotation(dangle, Vector3d.ZAxis, pt1);
                                                    fe.TransformBy(mtx);
                                                }
                                            }
                                        }
                                        else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREPLATE"))
                                        {
                                            Extents3d ext = fe.GeometricExtents;
                                            LineSegment3d ls = new LineSegment3d(ext.MinPoint, ext.MaxPoint);

                                            Matrix3d mtx = Matrix3d.Rotation(dangle, Vector3d.ZAxis, ls.MidPoint);
                                            fe.TransformBy(mtx);
                                        }

                                    }
                                    catch
                                    { }
                                }

                            }

                            // One commit for all entities. Any entity whose step threw is left as
                            // it was, and no message says so.
                            acTrans.Commit();

                        }
                    }
                }
            }
        }

        private void Replacem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReplaceCMD();
        }

        private void Colorcmnu1_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            ColorCMD();
        }

        /// <summary>
        /// Lets the user pick a colour and applies it as an ACI index to the selection. True-colour
        /// or colour-book picks fail the IsByAci test and change nothing.
        /// </summary>
        private void ColorCMD()
        {
            try
            {
                // AutoCAD's colour dialog returns a WinForms DialogResult, hence the comparison
                // with System.Windows.Forms.DialogResult.OK.
                ColorDialog cdlg = new ColorDialog();
                if (cdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    global::Autodesk.AutoCAD.Colors.Color color = cdlg.Color;
                    if (color.IsByAci)
                    {
                        short caci = color.ColorIndex;

                        // The selection is read after a colour is chosen, so cancelling the dialog
                        // leaves m_SelectedObjects untouched.
                        SetSelectedFilterItems(true);
                        if (m_SelectedObjects.Count > 0)
                        {
                            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

                            using (DocumentLock dl = doc.LockDocument())
                            {
                                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                                {

                                    foreach (ObjectId id in m_SelectedObjects)
                                    {

                                        if (id.IsValid && id.IsResident)
                                        {
                                            try
                                            {
                                                Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;
                                                if (fe == null)
                                                {
                                                    continue;
                                                }


                                                // Sets the entity's own colour, replacing ByLayer or
                                                // any colour it had before.
                                                fe.ColorIndex = caci;


                                            }
                                            catch
                                            {

                                            }
                                        }

                                    }

                                    acTrans.Commit();

                                }
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 102: " + ex.Message);
            }
        }

        /// <summary>
        /// The tab indexes follow the XAML order: 0 Piping, 1 Structure, 2 Equipment, 3 Supports, 4
        /// AutoCAD. The same mapping is used throughout this class.
        /// </summary>
        private void SelectAllm_Click(object sender, System.Windows.RoutedEventArgs e)
        {


            if (CompListTabCtrl.SelectedIndex == 0)
            {
                this.FilterListView.SelectAll();
            }
            else if (CompListTabCtrl.SelectedIndex == 1)
            {
                this.FilterListView_Structue.SelectAll();
            }
            else if (CompListTabCtrl.SelectedIndex == 2)
            {
                this.FilterListView_Equipment.SelectAll();
            }
            else if (CompListTabCtrl.SelectedIndex == 3)
            {
                this.FilterListView_Support.SelectAll();
            }
            else if (CompListTabCtrl.SelectedIndex == 4)
            {
                this.FilterListView_Acad.SelectAll();
            }
        }

        /// <summary>
        /// Rows added by the latest selection change on the Piping list.
        /// </summary>
        private List<ExportEntity> PipingSelected;
        /// <summary>
        /// Records only the items added by this change, not the whole selection. Items that were
        /// already selected before are not included.
        /// </summary>
        private void FilterListView_SelectionChanged_1(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Collections.IList list = e.AddedItems;
            if (PipingSelected == null)
            {
                PipingSelected = new List<ExportEntity>();
            }
            else
            {
                PipingSelected.Clear();
            }
            foreach (ExportEntity item in list)
            {

                PipingSelected.Add(item);

            }
            if (PipingSelected != null)
            {
                (sender as System.Windows.Controls.ListView).ScrollIntoView(PipingSelected);
            }
        }

        /// <summary>
        /// Acts on the Piping list whichever tab is shown.
        /// </summary>
        private void CheckAll_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            FilterListView.SelectAll();
        }

        private void CheckAll_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            FilterListView.UnselectAll();
        }
        /// <summary>
        /// Returns whether the list holds any ids and leaves the list unchanged. A null list throws
        /// inside the try and gives false.
        /// </summary>
        private bool SelectAnyElements(ref List<ObjectId> elements)
        {
            try
            {
                if (elements.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        private void RefreshButton_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Collects the export entities gathered for every tracked database into one list. It
        /// returns null, not an empty list, when no Plant project is open, and callers test for
        /// that.
        /// </summary>
        private List<ExportEntity> GetAllFamilyInstances()
        {
            if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
            {
                return null;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            _allElements.Clear();
            List<ExportEntity> families = new List<ExportEntity>();

            // The transaction is never used or committed here. The entities come from
            // LINKo7PLANTGV, which is filled elsewhere.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // Entities from every entry in LINKo7PLANTGV._databaseIds go into one list, in the
                // order the entries and their entities are stored.
                foreach (DatabaseIds bd in LINKo7PLANTGV._databaseIds)
                {
                    foreach (ExportEntity ce in bd._AllExportEnts)
                    {
                        families.Add(ce);
                    }
                }
            }
            return families;
        }

        private void FilterListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Zoom();
        }


        /// <summary>
        /// Clears highlighting on every entity in the drawing, not just the ones this page
        /// highlighted.
        /// </summary>
        private void UnHighlightElements()
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
                using (DocumentLock dl = doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        // Goes through every entity in the drawing, so highlights set by other
                        // code are cleared as well.
                        PromptSelectionResult ss = doc.Editor.SelectAll();

                        if (ss.Status == PromptStatus.OK)
                        {
                            foreach (SelectedObject so in ss.Value)
                            {
                                if (so.ObjectId.IsValid)
                                {
                                    if (so.ObjectId.IsResident)
                                    {
                                        try
                                        {
                                            Entity fe = acTrans.GetObject(so.ObjectId, OpenMode.ForWrite) as Entity;
                                            if (fe == null)
                                            {
                                                continue;
                                            }
                                            fe.Unhighlight();
                                        }
                                        catch
                                        { }
                                    }
                                }

                            }
                        }
                        // Committing is harmless here, because only highlight state was touched.
                        acTrans.Commit();

                    }
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 103: " + ex.Message);
            }
        }

        /// <summary>
        /// These queue host commands and return at once. The work happens after the handler ends,
        /// inside the commands.
        /// </summary>
        private void Settings()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The leading "_." asks for the global, unredefined command name, and the trailing
            // space acts as Enter.
            string command2 = "_.PlantSteelSelectShape ";
            // The flags ask AutoCAD to activate the document, not to wrap up an inactive one, and
            // to echo the command.
            ed.Document.SendStringToExecute(command2, true, false, true);


        }

        private void SettingsFooting()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // Opens the footing setup command in the same queued way as Settings.
            string command2 = "_.PlantSteelSetupFootage ";
            ed.Document.SendStringToExecute(command2, true, false, true);


        }

        /// <summary>
        /// Plate replacement records each old plate's centre in pts2, raises the replace flags, and
        /// then starts the plate command. ReplacePlates is expected to run once the new plate
        /// exists.
        /// </summary>
        private void SettingsPlate()
        {
            // Centres must be read before the plate command starts, while the old plates still
            // exist.
            SetPlatePoints();
            replcmdStarted = true;
            // currentId is cleared and replaceStarted raised, so the shared state shows a replace
            // in progress before the command runs.
            LINKo7PLANTGV.currentId = ObjectId.Null;
            LINKo7PLANTGV.replaceStarted = true;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string command2 = "_.PlantSteelPlate ";
            ed.Document.SendStringToExecute(command2, true, false, true);


        }


        /// <summary>
        /// Starts replacement of the selected entities. Every entity must have the same DXF class.
        /// Beams and footings are erased and their points saved for an insert command; plates go
        /// through the plate command; pipes get a new outer diameter.
        /// </summary>
        private void ReplaceCMD()
        {
            try
            {
                // New ids left over from an earlier run are dropped before anything else happens.
                LINKo7PLANTGV._replacenewIds.Clear();
                isFooting = false;
                isMember = false;

                // The ids come from the selected rows, or from the topic in line number or type
                // mode.
                SetSelectedFilterItems(true);
                if (m_SelectedObjects.Count == 0)
                {
                    return;
                }
                string s = "";
                HashSet<string> types = new HashSet<string>();

                // After this loop, s holds the DXF name of the last non-null id. It is used below
                // as the one shared type, which is valid only because types.Count is then 1.
                foreach (ObjectId id in m_SelectedObjects)
                {
                    // Null ids add no class name and are skipped.
                    if (id == ObjectId.Null)
                    {
                        continue;
                    }
                    s = id.ObjectClass.DxfName;
                    types.Add(s);
                }
                if (types.Count == 0)
                {
                    return;
                }
                // Mixed classes are refused, and the message lists each class found, for example
                // "ACPPSTRUCTUREBEAM ACPPPIPE ".
                if (types.Count > 1)
                {
                    string cstr = "";

                    foreach (string ss in types)
                    {
                        cstr = cstr + ss + " ";
                    }
                    GeneralUtils.DisplayMessage("Selected elements must have the same type to be replaced " + cstr);
                    return;
                }
                // These flags are set before the branches because ExecuteReplace and
                // ExecuteReplaceFooting return at once unless replcmdStarted is true.
                LINKo7PLANTGV.currentId = ObjectId.Null;
                LINKo7PLANTGV.replaceStarted = true;
                replcmdStarted = true;







                // Beams are captured and erased by ExecuteReplace inside InsertSteel, which queues
                // the insert command only if a beam was captured.
                if (s.Equals("ACPPSTRUCTUREBEAM"))
                {
                    isMember = true;

                    // The old and new id lists are cleared together so that RefreshReplaced can
                    // pair them by position.
                    LINKo7PLANTGV.replaceOldIds.Clear();
                    LINKo7PLANTGV._replacenewIds.Clear();

                    InsertSteel();
                }
                else if (s.Equals("ACPPSTRUCTUREANCHORAGE"))
                {
                    isFooting = true;

                    LINKo7PLANTGV.replaceOldIds.Clear();
                    LINKo7PLANTGV._replacenewIds.Clear();

                    InsertFooting();
                }
                else if (s.Equals("ACPPSTRUCTUREPLATE"))
                {

                    // Plates need a new plate from the host command before any old plate is
                    // touched, so only the setup runs here.
                    SettingsPlate();

                }

                else if (s.Equals("ACPPPIPE"))
                {
                    // Pipe mode of EditSpecView asks for the new size. Its Value is read only
                    // after an OK close.
                    EditSpecView efld = new EditSpecView();
                    efld.bPipeMpde = true;

                    efld.ShowDialog();

                    if (efld.OK)
                    {



                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
                        using (DocumentLock dl = doc.LockDocument())
                        {
                            DataLinksManager _mgr = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                            // The entry is parsed once per pipe, and the same diameter goes to
                            // every selected pipe.
                            string s1 = efld.Value;


                            // An open-close transaction is used for the diameter change. A
                            // non-pipe id or an entry that does not parse as a double leaves that
                            // entity unchanged.
                            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
                            {

                                foreach (ObjectId id in m_SelectedObjects)
                                {

                                    Pipe pe = acTrans.GetObject(id, OpenMode.ForWrite) as Pipe;

                                    double dia;
                                    if (pe != null && double.TryParse(s1, out dia))
                                    {
                                        // OuterDiameter takes the typed number as it is; for
                                        // example "168.3" gives 168.3 in drawing units.
                                        pe.OuterDiameter = dia;
                                    }

                                }

                                // One commit covers every pipe that took the new diameter.
                                acTrans.Commit();

                            }

                        }



                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error 11: " + e.Message);
            }

        }

        /// <summary>
        /// Wraps two points as one segment list for GeneralUtils.CreateSteelMember. Exceptions,
        /// including ones thrown after the await, are shown as messages.
        /// </summary>
        private async Task PlantPro3DCreateMember(Point3d pt1, Point3d pt2)
        {


            try
            {

                // One inner list per member; here a single member runs from pt1 to pt2.
                List<List<Point3d>> pts = new List<List<Point3d>>();
                List<Point3d> p1s = new List<Point3d>();
                p1s.Add(pt1);
                p1s.Add(pt2);
                pts.Add(p1s);



                // Awaiting keeps the try active, so a failure inside CreateSteelMember reaches the
                // catch below.
                await GeneralUtils.CreateSteelMember(pts);

            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error 133: " + e.Message);
            }


        }
        /// <summary>
        /// ExecuteReplace erases the old beams and saves their end points first. The insert command
        /// is sent only if at least one beam was captured, so an empty capture starts nothing.
        /// </summary>
        private void InsertSteel()
        {
            ExecuteReplace();

            if (LINKo7PLANTGV.pts1.Count > 0)
            {

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                // The insert command is queued and runs after this handler returns, when the old
                // beams are already erased.
                string command2 = "_.Plnt3SteelInsert ";
                ed.Document.SendStringToExecute(command2, true, false, true);
            }

        }

        private void InsertFooting()
        {
            // Same pattern as InsertSteel: capture and erase the footings first, then queue the
            // footing command only if a position was saved.
            ExecuteReplaceFooting();

            if (LINKo7PLANTGV.pts1.Count > 0)
            {

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                string command2 = "_.Plnt3SteelFooting ";
                ed.Document.SendStringToExecute(command2, true, false, true);


            }

        }

        /// <summary>
        /// For each selected anchorage, records its position, keeps its id as an old id and erases
        /// it. It runs at most once per replace start, because replcmdStarted is reset at the top.
        /// </summary>
        public void ExecuteReplaceFooting()
        {

            if (replcmdStarted == false)
            {
                return;
            }
            // The flag is lowered before any work, so a second call during the same replace
            // returns at once.
            replcmdStarted = false;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // Both point lists are cleared. Footings fill only pts1, so pts2 stays empty.
            LINKo7PLANTGV.pts1.Clear();
            LINKo7PLANTGV.pts2.Clear();



            using (DocumentLock dl = doc.LockDocument())
            {

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in m_SelectedObjects)
                    {
                        // Ids already erased, for example by an earlier capture, are skipped.
                        if (!id.IsErased)
                        {
                            try
                            {

                                // Opened for write because the footing is erased once its position
                                // is recorded.
                                Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                                if (fe == null)
                                {

                                    continue;
                                }

                                // The class name is upper-cased before the comparison.
                                if (id.ObjectClass.DxfName.ToUpper().Equals("ACPPSTRUCTUREANCHORAGE"))
                                {
                                    try
                                    {
                                        dynamic acadObj = (fe as Curve).AcadObject;
                                        if (acadObj != null)
                                        {
                                            // Depth is read but not used. A failure anywhere in
                                            // this block skips the footing and leaves it unerased.
                                            double dep = acadObj.Depth;
                                            double[] pos = acadObj.PositionPoint;
                                            if (pos.Length == 3)
                                            {
                                                LINKo7PLANTGV.pts1.Add(new Autodesk.AutoCAD.Geometry.Point3d(pos[0], pos[1], pos[2]));
                                                // replaceOldIds is added to here, not cleared;
                                                // ReplaceCMD clears it before the call.
                                                LINKo7PLANTGV.replaceOldIds.Add(id);
                                                // The footing is erased only after its position and
                                                // id are both recorded, so the lists stay in step.
                                                fe.Erase();
                                            }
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
                    }





                    // Commits the erasures. Footings that failed to read remain in the drawing.
                    acTrans.Commit();
                }
            }


        }

        /// <summary>
        /// Beam version of the footing capture. pts1[i] and pts2[i] are the start and end of the
        /// i-th erased beam, in the same order as replaceOldIds.
        /// </summary>
        public void ExecuteReplace()
        {

            if (replcmdStarted == false)
            {
                return;
            }
            replcmdStarted = false;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // Both point lists start empty, so their index i matches the i-th beam erased in this
            // call.
            LINKo7PLANTGV.pts1.Clear();
            LINKo7PLANTGV.pts2.Clear();



            using (DocumentLock dl = doc.LockDocument())
            {

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // The order of m_SelectedObjects sets the order of pts1, pts2 and
                    // replaceOldIds.
                    foreach (ObjectId id in m_SelectedObjects)
                    {
                        if (!id.IsErased)
                        {
                            try
                            {

                                Entity fe = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                                if (fe == null)
                                {

                                    continue;
                                }

                                // Only beams are captured. Other classes in the selection are left
                                // in place and unrecorded.
                                if (id.ObjectClass.DxfName.ToUpper().Equals("ACPPSTRUCTUREBEAM"))
                                {
                                    // The cast assumes every ACPPSTRUCTUREBEAM is a Curve. If it
                                    // is not, the resulting exception is swallowed and that beam
                                    // is skipped.
                                    Curve cv = fe as Curve;
                                    LINKo7PLANTGV.pts1.Add(cv.StartPoint);
                                    LINKo7PLANTGV.pts2.Add(cv.EndPoint);
                                    LINKo7PLANTGV.replaceOldIds.Add(id);
                                    // Erased after its end points and id are stored.
                                    fe.Erase();
                                }

                            }
                            catch
                            {

                            }
                        }
                    }





                    // One commit erases every captured beam together.
                    acTrans.Commit();
                }
            }



        }

        private void AddReplaceMenuItem(ref System.Windows.Controls.ContextMenu menu)
        {
            // Builds a "Change Type" submenu with Settings and Replace, followed by a separator.
            System.Windows.Controls.MenuItem itemChangeType = new System.Windows.Controls.MenuItem();
            itemChangeType.Header = "Change Type";

            menu.Items.Add(itemChangeType);

            System.Windows.Controls.MenuItem itemSetting = new System.Windows.Controls.MenuItem();
            itemSetting.Header = "Settings";
            itemSetting.Click += new System.Windows.RoutedEventHandler(Setting_Click);
            itemChangeType.Items.Add(itemSetting);

            System.Windows.Controls.MenuItem itemRepl = new System.Windows.Controls.MenuItem();
            itemRepl.Header = "Replace";
            itemRepl.Click += new System.Windows.RoutedEventHandler(Replacem_Click);
            itemChangeType.Items.Add(itemRepl);

            AddSeperator(ref menu);

            return;
        }

        /// <summary>
        /// Any element that is not a structural member, such as a footing, opens the footing setup.
        /// </summary>
        private void Setting_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // _SelectedElement is set whenever this menu exists, because ShowContextMenu returns
            // before building any items when it is null.
            if (this._SelectedElement._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
            {
                Settings();
            }
            else
            {
                SettingsFooting();
            }

        }

        /// <summary>
        /// Remaps list rows from old ids to new ids once the host command has made the
        /// replacements. The two lists are paired by index.
        /// </summary>
        public void RefreshReplaced()
        {

            LINKo7PLANTGV.currentId = ObjectId.Null;
            // The replace is marked as finished before any pairing, so it ends even when the
            // counts do not match.
            LINKo7PLANTGV.replaceStarted = false;


            // Equal counts pair old id i with new id i.
            if (LINKo7PLANTGV.replaceOldIds.Count == LINKo7PLANTGV._replacenewIds.Count)
            {
                UpdateListReplaced(LINKo7PLANTGV.replaceOldIds, LINKo7PLANTGV._replacenewIds);
            }
            else if (LINKo7PLANTGV.replaceOldIds.Count == LINKo7PLANTGV._replacenewIds.Count - 1)
            {
                // With one extra new id, the first new id is dropped and the rest shift down. With
                // 3 old and 4 new ids, new ids 1 to 3 pair with old ids 0 to 2.
                ObjectIdCollection _oldids = LINKo7PLANTGV.replaceOldIds;
                ObjectIdCollection _newids = new ObjectIdCollection();

                for (int i = 1; i < LINKo7PLANTGV._replacenewIds.Count; i++)
                {
                    ObjectId id = LINKo7PLANTGV._replacenewIds[i];
                    _newids.Add(id);
                }


                // The old collection is passed as it is; only the new ids are copied into a
                // shorter collection.
                UpdateListReplaced(_oldids, _newids);

            }

            // Any other count mismatch leaves the list unchanged. Both id lists are cleared here
            // in every case.
            LINKo7PLANTGV.replaceOldIds.Clear();
            LINKo7PLANTGV._replacenewIds.Clear();


        }


        /// <summary>
        /// Rebuilds all lists from the drawing. The "All" caches and their set flags are reset
        /// first, so each tab refills its cache from scratch on its next listing.
        /// </summary>
        public void Refresh()
        {

            // The global flag is raised only while the GeneralUtils calls run, and it is lowered
            // at the end.
            LINKo7PLANTGV.bCalledFromModify = true;
            // The five flags are lowered so that the next listing of each tab fills its cache
            // again.
            bAllPipingSet = false;
            bAllStructSet = false;
            bAllEquipmentSet = false;
            bAllSupportSet = false;
            bAllAcadSet = false;
            // The caches are emptied so that the next listings read every entity again.
            _DisplayedfamilyDataAll.Clear();
            _DisplayedfamilyData_StructureAll.Clear();
            _DisplayedfamilyData_AcadAll.Clear();
            _DisplayedfamilyData_EquipmentAll.Clear();
            _DisplayedfamilyData_SupportAll.Clear();


            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;





            // Scratch lists for GeneralUtils.SetPlantEntities; only what it leaves in
            // LINKo7PLANTGV is read later.
            List<SelectedEntity> Entities = new List<SelectedEntity>();
            List<Topic> dbTopics = new List<Topic>();
            // Cleared before SetPlantEntities runs with this database; GetAllFamilyInstances later
            // reads whatever _databaseIds then holds.
            LINKo7PLANTGV._databaseIds.Clear();
            GeneralUtils.SetPlantEntities(ref Entities, db, false, dbTopics);
            // The shown lists are emptied in place before SetAllFamiliesData lists the current tab
            // again.
            DisplayedfamilyData.Clear();
            DisplayedfamilyData_Structure.Clear();
            DisplayedfamilyData_Acad.Clear();
            DisplayedfamilyData_Support.Clear();
            DisplayedfamilyData_Equipment.Clear();

            SetAllFamiliesData();
            LINKo7PLANTGV.bCalledFromModify = false;

        }


        /// <summary>
        /// Records the bounding-box centre of each selected entity in pts2, in the order of
        /// m_SelectedObjects. Extents from (0, 0, 0) to (100, 200, 10) give (50, 100, 5). Entities
        /// without extents are skipped.
        /// </summary>
        private void SetPlatePoints()
        {
            LINKo7PLANTGV.pts2.Clear();
            // Used only for reading, so the transaction is disposed without a commit.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                foreach (ObjectId id in m_SelectedObjects)
                {

                    try
                    {
                        Entity fe = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                        if (fe != null)
                        {

                            Extents3d ext = fe.GeometricExtents;
                            LineSegment3d ls = new LineSegment3d(ext.MinPoint, ext.MaxPoint);
                            LINKo7PLANTGV.pts2.Add(ls.MidPoint);

                        }
                    }
                    catch
                    {

                    }



                }
            }
        }

        /// <summary>
        /// Puts a copy of the single new plate at each old plate's location, then erases the old
        /// plates and the template plate.
        /// </summary>
        private void ReplateExistingPlates()
        {
            // Old ids are rebuilt below from the plates that are actually handled.
            LINKo7PLANTGV.replaceOldIds.Clear();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            using (DocumentLock dl = doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                {



                    // This relies on ReplacePlates having confirmed exactly one new id.
                    ObjectId newid = LINKo7PLANTGV._replacenewIds[0];
                    // An erased template plate skips all the work, though the empty transaction
                    // still commits.
                    if (!newid.IsErased)
                    {
                        try
                        {
                            Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false) as Autodesk.AutoCAD.DatabaseServices.BlockTable;

                            // Open the Block table record Model space for write
                            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], OpenMode.ForWrite
                            , false) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                            // The template plate is opened for write because it is erased at the
                            // end.
                            Entity fe = acTrans.GetObject(newid, OpenMode.ForWrite) as Entity;

                            if (fe != null)
                            {


                                foreach (ObjectId id in m_SelectedObjects)
                                {
                                    try
                                    {
                                        // Plates already erased are neither recorded nor replaced.
                                        if (id.IsErased)
                                        {
                                            continue;
                                        }
                                        // The id is recorded before the plate is opened, so a
                                        // plate that then fails to open still counts as an old id.
                                        LINKo7PLANTGV.replaceOldIds.Add(id);
                                        Entity ee = acTrans.GetObject(id, OpenMode.ForWrite) as Entity;

                                        if (ee != null)
                                        {
                                            // Z of the template plate's centre, which
                                            // ReplacePlates stored as the only entry of pts1.
                                            double oldz = LINKo7PLANTGV.pts1[0].Z;
                                            Extents3d ext3d = ee.GeometricExtents;
                                            LineSegment3d ls = new LineSegment3d(ext3d.MinPoint, ext3d.MaxPoint);

                                            // Moves the copy from the template plate's centre,
                                            // pts1[0], to the old plate's bounding-box centre.
                                            Matrix3d displacement = Matrix3d.Displacement(ls.MidPoint - LINKo7PLANTGV.pts1[0]);



                                            Point3d ptmax = ext3d.MaxPoint;

                                            double old_Z = ptmax.Z;
                                            Point3d ptmin = ext3d.MinPoint;

                                            // new_Z is the old plate's height (max Z minus min Z).
                                            // The second move shifts the copy by that height minus
                                            // the template centre's Z. For example, a
                                            // 10-unit-thick old plate and a template centred at
                                            // Z=4 give a shift of 6 along Z.
                                            double new_Z = old_Z - ptmin.Z;

                                            // The template is cloned once for each old plate.
                                            ObjectIdCollection objs = new ObjectIdCollection();
                                            objs.Add(newid);
                                            // Receives the pairs of source and clone ids from
                                            // DeepCloneObjects.
                                            IdMapping idmap = new IdMapping();
                                            // Copies go into the current space and pick up their
                                            // own ids. Only primary cloned pairs are the copied
                                            // plate itself.
                                            db.DeepCloneObjects(objs, db.CurrentSpaceId, idmap, false);
                                            foreach (IdPair idp in idmap)
                                            {

                                                // Only the primary clone is moved; other objects
                                                // copied along with it are left alone.
                                                if (idp.IsPrimary == true && idp.IsCloned == true)
                                                {
                                                    Entity cloneEnt = (Entity)acTrans.GetObject(idp.Value, OpenMode.ForWrite);

                                                    // First move: from the template's centre to the old
                                                    // plate's centre.
                                                    cloneEnt.TransformBy(displacement);

                                                    displacement = Matrix3d.Displacement(new Vector3d(0, 0, new_Z - oldz));
                                                    cloneEnt.TransformBy(displacement);

                                                }
                                            }




                                            // The old plate is erased only after its copy is in
                                            // place.
                                            ee.Erase();
                                        }


                                    }

                                    catch
                                    {

                                    }

                                }
                                // The template is erased once every old plate has its copy.
                                fe.Erase();
                            }

                        }
                        catch
                        {

                        }


                    }
                    // One commit places every copy and erases the old plates and the template
                    // together.
                    acTrans.Commit();
                    // RefreshReplaced runs while the transaction is still open, after the commit.
                    RefreshReplaced();
                }
            }


            // New ids are cleared here as well, after RefreshReplaced has used them and already
            // cleared them itself.
            LINKo7PLANTGV._replacenewIds.Clear();
        }
        /// <summary>
        /// Continues plate replacement once the plate command has made exactly one new plate. Any
        /// other count leaves the state unchanged.
        /// </summary>
        public void ReplacePlates()
        {

            // Returns unless a replace is running, so calls outside a replace do nothing.
            if (replcmdStarted == false)
            {
                return;
            }
            // The count must be exactly one; 0 or several new plates leave everything for a later
            // call.
            if (LINKo7PLANTGV._replacenewIds.Count == 1)
            {
                LINKo7PLANTGV.pts1.Clear();

                ObjectId id = LINKo7PLANTGV._replacenewIds[0];

                // Lowered only once a single new id exists, so earlier calls with 0 or several ids
                // leave it raised.
                replcmdStarted = false;
                // Used only for reading, so the transaction is disposed without a commit.
                using (var acTrans = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    if (!id.IsErased)
                    {
                        try
                        {
                            Entity fe = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                            if (fe != null)
                            {

                                Extents3d ext = fe.GeometricExtents;
                                LineSegment3d ls = new LineSegment3d(ext.MinPoint, ext.MaxPoint);
                                // The centre of the new plate's bounding box becomes the reference
                                // point for moving each copy.
                                LINKo7PLANTGV.pts1.Add(ls.MidPoint);

                            }
                        }
                        catch
                        {

                        }
                    }


                }
                // pts1 stays empty if the new plate is erased or has no extents, and then nothing
                // is replaced.
                if (LINKo7PLANTGV.pts1.Count > 0)
                {
                    ReplateExistingPlates();
                }

            }





        }



        private void FilterTypeBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void FilterBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            try
            {
                // Filtering runs on Enter. The text is upper-cased because ApplyFilter compares
                // against upper-cased field values.
                if (e.Key.ToString() == "Return")
                {
                    string ss = FilterBox.Text.ToUpper();
                    ApplyFilter(ss);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 900: " + ex.Message);
            }


        }


        /// <summary>
        /// Only stores the check state in the shared flag; nothing is relisted here.
        /// </summary>
        private void IncludeAcadEnts_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LINKo7PLANTGV.IncludeConnector = true;
        }

        private void IncludeAcadEnts_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {

            LINKo7PLANTGV.IncludeConnector = false;
        }

        private void FilterListView_PreviewMouseRightButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Double-clicking a line number highlights and zooms to every loaded entity whose Level
        /// equals that name, on any tab.
        /// </summary>
        private void LineNumberComboBox_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The previous selection is unhighlighted first. HighLightElements zooms in that call
            // too, so a zoom to the old selection is queued before the new one.
            HighLightElements(m_SelectedObjects, false);
            object oc = LineNumberComboBox.SelectedItem;
            if (oc != null)
            {
                Topic tp = oc as Topic;
                if (tp != null)
                {

                    // The old ids are replaced, so later menu actions also work on this line
                    // number's entities.
                    m_SelectedObjects.Clear();
                    foreach (ExportEntity ed in _AllFamilyInstances)
                    {
                        // Exact, case-sensitive match of the topic name against Level, over the
                        // entities of every tab.
                        if (tp.Name.Equals(ed.Level))
                        {
                            m_SelectedObjects.Add(ed.ID);
                        }
                    }
                    if (m_SelectedObjects.Count > 0)
                    {
                        HighLightElements(m_SelectedObjects, true);

                    }
                }
            }

        }

        private List<ExportEntity> StructueSelected;
        private void FilterListView_Structue_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // AddedItems is not a List<ExportEntity>, so this cast gives null.
            StructueSelected = (e.AddedItems as List<ExportEntity>);

            if (StructueSelected != null)
            {
                (sender as System.Windows.Controls.ListView).ScrollIntoView(PipingSelected);
            }
        }

        /// <summary>
        /// Zoom uses the selected Structure rows, just as a double-click on any other list uses its
        /// own rows.
        /// </summary>
        private void FilterListView_Structue_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Zoom();
        }

        private void ListViewItem_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Finds the entity a context menu acts on. For a line number or type entry, it gathers
        /// every displayed entity that matches the topic, and _SelectedElement ends as the last
        /// match. For a list row, it clears m_SelectedObjects and uses the focused row, leaving
        /// SetSelectedFilterItems to refill the ids.
        /// </summary>
        private void SetSelectedItem()
        {
            try
            {
                // The shown list of the current tab is the pool that topic matching searches.
                List<ExportEntity> displayedEnts = null;
                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    // Piping reads the field directly and the other tabs go through their
                    // properties; both return the same lists.
                    displayedEnts = this._DisplayedfamilyData;

                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    displayedEnts = this.DisplayedfamilyData_Structure;
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    displayedEnts = this.DisplayedfamilyData_Equipment;

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    displayedEnts = this.DisplayedfamilyData_Support;

                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    displayedEnts = this.DisplayedfamilyData_Acad;

                }
                // Line number and type matches are exact and case-sensitive, against Level and
                // PnPClass respectively.
                if (bFromLN && _SelectedTopic != null)
                {


                    // The old ids are dropped, so only this line number's entities are chosen.
                    m_SelectedObjects.Clear();

                    foreach (ExportEntity ed in displayedEnts)
                    {
                        if (ed.Level.Equals(_SelectedTopic.Name))
                        {
                            m_SelectedObjects.Add(ed.ID);
                            this._SelectedElement = ed;
                        }
                    }


                    // Returns without reading any rows, so row selection plays no part in topic
                    // mode.
                    return;
                }
                else if (bFromTypeBox && _SelectedTopic != null)
                {


                    // The old ids are dropped, so only entities of this type are chosen.
                    m_SelectedObjects.Clear();

                    foreach (ExportEntity ed in displayedEnts)
                    {
                        if (ed.PnPClass.Equals(_SelectedTopic.Name))
                        {
                            m_SelectedObjects.Add(ed.ID);
                            this._SelectedElement = ed;
                        }
                    }


                    // As in line number mode, selected rows are ignored.
                    return;
                }

                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    // The focused Piping row decides the menu; -1 means no row is selected.
                    int pipingIndex = this.FilterListView.SelectedIndex;
                    if (pipingIndex < 0)
                    {
                        return;

                    }
                    else
                    {
                        // SelectedIndex can outrun the list after a rebind. This guard avoids an
                        // out-of-range read.
                        if (displayedEnts.Count <= pipingIndex)
                        {
                            return;
                        }
                        ExportEntity eb2 = displayedEnts[pipingIndex];
                        if (eb2 != null)
                        {
                            // Clearing here leaves SetSelectedFilterItems, which every action
                            // calls, to gather the ids of all selected rows. The focused row only
                            // decides which menu is built.
                            this.m_SelectedObjects.Clear();
                            this._SelectedElement = eb2;

                        }
                    }
                }

                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    // Same row lookup for the Structure list.
                    int bdd1 = this.FilterListView_Structue.SelectedIndex;
                    if (bdd1 < 0)
                    {
                        return;

                    }
                    else
                    {
                        if (displayedEnts.Count <= bdd1)
                        {
                            return;
                        }
                        ExportEntity es = displayedEnts[bdd1];
                        if (es != null)
                        {
                            this.m_SelectedObjects.Clear();
                            this._SelectedElement = es;

                        }
                    }




                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    // Same row lookup for the Equipment list.
                    int bdd2 = this.FilterListView_Equipment.SelectedIndex;
                    if (bdd2 < 0)
                    {
                        return;

                    }
                    else
                    {
                        if (displayedEnts.Count <= bdd2)
                        {
                            return;
                        }
                        ExportEntity ese = displayedEnts[bdd2];
                        if (ese != null)
                        {
                            this.m_SelectedObjects.Clear();
                            this._SelectedElement = ese;
                        }
                    }

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    // Same row lookup for the Support list.
                    int bdd3 = this.FilterListView_Support.SelectedIndex;
                    if (bdd3 < 0)
                    {
                        return;

                    }
                    else
                    {
                        if (displayedEnts.Count <= bdd3)
                        {
                            return;
                        }
                        ExportEntity ees = displayedEnts[bdd3];

                        if (ees != null)
                        {
                            this.m_SelectedObjects.Clear();
                            this._SelectedElement = ees;
                        }
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    // Same row lookup for the AutoCAD list.
                    int acadIndex = this.FilterListView_Acad.SelectedIndex;
                    if (acadIndex < 0)
                    {
                        return;

                    }
                    else
                    {
                        if (displayedEnts.Count <= acadIndex)
                        {
                            return;
                        }
                        ExportEntity ecc = displayedEnts[acadIndex];
                        if (ecc != null)
                        {
                            this.m_SelectedObjects.Clear();
                            this._SelectedElement = ecc;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error 104: " + e.Message);
            }


        }

        /// <summary>
        /// Points a piping row at its replacement id and reloads its properties when the new entity
        /// has data links. The row object is updated in place, so its old properties stay if it has
        /// no links.
        /// </summary>
        private void UpdatePiping(DataLinksManager dbm, Transaction acTrans, ObjectId oldId, ObjectId newId)
        {

            for (int i = 0; i < DisplayedfamilyData.Count; i++)
            {
                ExportEntity ed = DisplayedfamilyData[i];

                if (ed.ID == oldId)
                {
                    // The ID is switched even if the new entity turns out to be erased or cannot
                    // be read.
                    ed.ID = newId;
                    if (!newId.IsErased)
                    {
                        try
                        {
                            Entity fe = acTrans.GetObject(newId, OpenMode.ForRead) as Entity;

                            if (fe == null)
                            {
                                // continue is safe here because the row's ID is already switched
                                // before the read.
                                continue;
                            }

                            // Links are looked up for the new id, because ed.ID was just switched.
                            if (dbm.HasLinks(ed.ID))
                            {
                                // SetBasicProps receives every property of the linked entity and
                                // the row by reference.
                                GeneralUtils.SetBasicProps(dbm.GetAllProperties(ed.ID, true), ref ed);
                                // The row is written back at the same index, so the list keeps its
                                // order.
                                DisplayedfamilyData[i] = ed;

                            }





                        }
                        catch
                        {

                        }
                    }

                }


            }
        }

        /// <summary>
        /// Same as UpdatePiping but for Structure rows. It still uses the data links manager passed
        /// in, which is the piping one.
        /// </summary>
        private void UpdateStructure(DataLinksManager dbm, Transaction acTrans, ObjectId oldId, ObjectId newId)
        {
            for (int i = 0; i < DisplayedfamilyData_Structure.Count; i++)
            {

                ExportEntity ed = DisplayedfamilyData_Structure[i];
                if (ed.ID == oldId)
                {
                    ed.ID = newId;
                    if (!newId.IsErased)
                    {
                        try
                        {
                            Entity fe = acTrans.GetObject(newId, OpenMode.ForRead) as Entity;

                            if (fe == null)
                            {
                                continue;
                            }
                            if (dbm.HasLinks(ed.ID))
                            {
                                GeneralUtils.SetBasicProps(dbm.GetAllProperties(ed.ID, true), ref ed);
                                DisplayedfamilyData_Structure[i] = ed;
                            }

                        }
                        catch
                        {
                        }
                    }

                }

            }

        }
        /// <summary>
        /// Only the Piping and Structure tabs are remapped. The index pairing means new id i
        /// replaces old id i.
        /// </summary>
        private void UpdateListReplaced(ObjectIdCollection replaceOldIds, ObjectIdCollection _replacenewIds)
        {
            if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
            {
                return;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // The piping data links manager serves both tabs.
            DataLinksManager dbm = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < replaceOldIds.Count; i++)
                {
                    ObjectId oldid = replaceOldIds[i];
                    // Guards against fewer new ids than old ones; unmatched old ids keep their
                    // rows.
                    if (_replacenewIds.Count > i)
                    {
                        ObjectId newid = _replacenewIds[i];
                        // The tab shown at the time of the call decides which list is remapped;
                        // the others keep their old ids.
                        if (CompListTabCtrl.SelectedIndex == 0)
                        {
                            UpdatePiping(dbm, acTrans, oldid, newid);
                        }
                        else if (CompListTabCtrl.SelectedIndex == 1)
                        {
                            UpdateStructure(dbm, acTrans, oldid, newid);
                        }

                    }
                }
                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    // Setting ItemsSource to null and then reassigning it forces the view to
                    // re-read rows that were changed in place.
                    this.FilterListView.ItemsSource = null;
                    this.FilterListView.ItemsSource = this._DisplayedfamilyData;
                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    this.FilterListView_Structue.ItemsSource = null;
                    this.FilterListView_Structue.ItemsSource = this.DisplayedfamilyData_Structure;

                }





            }



        }

        /// <summary>
        /// Resets the filter field choices and line-number panel for the tab. The line-number panel
        /// shows only on Piping, Equipment and Supports, because those are the only tabs with line
        /// number lists.
        /// </summary>
        private void CompListTabCtrl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // -1 means no tab is selected, for example while the control is being built.
            int i = CompListTabCtrl.SelectedIndex;
            if (i == -1)
            {
                return;
            }
            // Re-selecting the same tab does nothing, so existing filters are kept.
            if (this.ilastindex == i)
            {
                return;
            }
            this.ilastindex = i;
            if (i == 0 || i == 2 || i == 3)
            {
                // Rebuilt from scratch, so leaving the AutoCAD tab brings back all five fields.
                this.FilterTypeBox.Items.Clear();
                this.FilterTypeBox.Items.Add("Name");
                this.FilterTypeBox.Items.Add("Type");
                this.FilterTypeBox.Items.Add("Tag");
                this.FilterTypeBox.Items.Add("Description");
                this.FilterTypeBox.Items.Add("Line Number");
                this.FilterTypeBox.SelectedIndex = 0;

                // The line number panel is shown for the tabs that have line numbers.
                this.LNGrid.Visibility = System.Windows.Visibility.Visible;

                if (i == 0)
                {
                    // Sorted by name into a new list before binding.
                    this._lineNumbersTopic = this._lineNumbersTopic.OrderBy(et => et.Name).ToList<Topic>();
                    this.LineNumberComboBox.ItemsSource = null;
                    this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic;
                }
                else if (i == 2)
                {
                    this._lineNumbersTopic_Equipment = this._lineNumbersTopic_Equipment.OrderBy(et => et.Name).ToList<Topic>();
                    this.LineNumberComboBox.ItemsSource = null;
                    this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic_Equipment;
                }
                else if (i == 3)
                {
                    this._lineNumbersTopic_Support = this._lineNumbersTopic_Support.OrderBy(et => et.Name).ToList<Topic>();
                    this.LineNumberComboBox.ItemsSource = null;
                    this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic_Support;
                }
            }
            else if (i == 1)
            {
                // Structure offers four fields, without Line Number.
                this.FilterTypeBox.Items.Clear();
                this.FilterTypeBox.Items.Add("Name");
                this.FilterTypeBox.Items.Add("Type");
                this.FilterTypeBox.Items.Add("Tag");
                this.FilterTypeBox.Items.Add("Description");
                this.FilterTypeBox.SelectedIndex = 0;

                this.LNGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (i == 4)
            {
                // AutoCAD rows have no tag, description or line number, so only Name is offered.
                this.FilterTypeBox.Items.Clear();
                this.FilterTypeBox.Items.Add("Name");
                this.FilterTypeBox.SelectedIndex = 0;
                this.LNGrid.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Before the first Refresh there is nothing to list.
            if (this._AllFamilyInstances.Count == 0)
            {
                return;
            }
            // Lists the newly selected tab from its own checks and cache.
            this.ListFilteredEntities(false);
        }


        private List<ExportEntity> AcadSelected;
        private void FilterListView_Acad_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            AcadSelected = (e.AddedItems as List<ExportEntity>);

            if (AcadSelected != null)
            {
                (sender as System.Windows.Controls.ListView).ScrollIntoView(PipingSelected);
            }

        }

        private void FilterListView_Acad_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Zoom();
        }

        /// <summary>
        /// Row right-click: both topic modes are cleared, so the menu and its actions use the
        /// selected rows. The finished menu is attached to the clicked item.
        /// </summary>
        private void ListViewItem_PreviewMouseRightButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                bFromTypeBox = false;
                bFromLN = false;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);


                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch
            {
            }



        }

        /// <summary>
        /// Same as the handler above, for another list's items. If ShowContextMenu returns early,
        /// menu stays null and the item's menu is cleared.
        /// </summary>
        private void ListViewItem_PreviewMouseRightButtonDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                bFromTypeBox = false;
                bFromLN = false;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);
                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch
            {
            }

        }

        /// <summary>
        /// Brings every model space entity from the chosen .dwg files into this drawing. It can
        /// then set each file's line number from ExportDataFile.txt, which has lines of the form
        /// "&lt;path&gt;=&lt;line number&gt;" written by ExportSelectedLineNumbers.
        /// </summary>
        private void ImportButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject == null)
            {
                return;
            }
            if (!GetImportFolder())
            {
                return;
            }
            // Only files directly in the folder are listed; subfolders are not searched.
            string[] filePaths = Directory.GetFiles(sImportFolder);
            StringCollection strs = new StringCollection();
            foreach (string s in filePaths)
            {
                // The extension test is case-insensitive, so both ".dwg" and ".DWG" files are
                // offered.
                if (Path.GetExtension(s).ToUpper().Equals(".DWG"))
                {
                    strs.Add(s);
                }
            }
            // Import mode of EditSpecView lets the user choose among the listed drawings;
            // selectedImprted holds the chosen paths.
            EditSpecView efld = new EditSpecView();
            efld.allspecs = strs;

            efld.bimportMode = true;

            efld.ShowDialog();

            // Cancelling the dialog leaves selectedImprted null and imports nothing.
            if (efld.selectedImprted != null)
            {
                // A new record for each run, so only this run's drawings are tagged.
                this._ImportedDwgsData = new ImportedDwgsData();
                // The piping data links manager is taken once and reused for every tag in
                // AddLNTags.
                this._dlm = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                if (this._dlm != null)
                {

                    // Export entries from an earlier run are dropped before the folder's file is
                    // read.
                    this.drawingExportedDataFile.Clear();
                    // The data file is read from the import folder. Drawings exported elsewhere
                    // have no entry there and get no line number.
                    string sfl = Path.Combine(sImportFolder, "ExportDataFile.txt");
                    if (File.Exists(sfl))
                    {
                        foreach (string st in File.ReadAllLines(sfl))
                        {
                            this.drawingExportedDataFile.Add(st);
                        }
                    }
                    int ii;
                    // The meter ranges over the number of chosen drawings.
                    GeneralUtils.acedSetStatusBarProgressMeter("Importing from " + efld.selectedImprted.Count + " Drawings", 0, efld.selectedImprted.Count);
                    int iii = 0;


                    // ImportDrawing catches its own errors and returns false, so one failed
                    // drawing does not stop the loop.
                    foreach (string s in efld.selectedImprted)
                    {
                        try
                        {
                            ImportDrawing(s);
                            GeneralUtils.acedSetStatusBarProgressMeterPos(iii);
                            iii = iii + 1;
                        }
                        catch
                        {
                        }
                    }

                    GeneralUtils.acedRestoreStatusBar();



                    // Counts only drawings whose import succeeded.
                    if (_ImportedDwgsData.DwgNames.Count > 0)
                    {
                        ii = _ImportedDwgsData.DwgNames.Count;

                        // Example prompt: "3 drawings have been imported." followed by the tag
                        // question on a new line.
                        if (GeneralUtils.MessageAsk(ii + " drawings have been imported.\nDo you want to update their line number tags? "))
                        {

                            // Without a data file there is nothing to match against, so tagging
                            // stops with a message.
                            if (this.drawingExportedDataFile.Count == 0)
                            {
                                GeneralUtils.DisplayMessage("No Export Data File was found in the selected directory.\nCannot get the Line Number Tags.");
                                return;
                            }


                            int iiii = 0;
                            int tstotal = 0;
                            // The meter total is the count of all cloned objects, but the position
                            // advances per drawing, so the bar stops well short of the total.
                            foreach (ObjectIdCollection ooo in _ImportedDwgsData.DwgObjects)
                            {
                                tstotal += ooo.Count;
                            }
                            GeneralUtils.acedSetStatusBarProgressMeter("Assigning Line Number Tags " + tstotal + " ", 0, tstotal);
                            // Locked once for every write that AddLNTags makes.
                            using (DocumentLock dl = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                            {

                                // DwgNames and DwgObjects are appended together in ImportDrawing,
                                // so index iiii pairs a file name with its cloned ids.
                                foreach (string s in this._ImportedDwgsData.DwgNames)
                                {
                                    // Guards the index read, although names and collections are
                                    // added in pairs.
                                    if (this._ImportedDwgsData.DwgObjects.Count > iiii)
                                    {
                                        ObjectIdCollection col = this._ImportedDwgsData.DwgObjects[iiii];
                                        string linenum = "";
                                        GeneralUtils.acedSetStatusBarProgressMeterPos(iiii);
                                        foreach (string s1 in this.drawingExportedDataFile)
                                        {

                                            // Lines without exactly one '=' are skipped. The file
                                            // name is matched case-insensitively against the full
                                            // path stored at export.
                                            string[] dat = s1.Split(new char[] { '=' });
                                            if (dat.Length == 2)
                                            {
                                                if (dat[0].ToUpper().Equals(s.ToUpper()))
                                                {
                                                    linenum = dat[1];
                                                    this.AddLNTags(col, linenum);
                                                    break;
                                                }
                                            }
                                        }

                                        // Advances once per drawing, whether or not a matching
                                        // line was found.
                                        iiii = iiii + 1;
                                    }
                                }
                            }
                            GeneralUtils.acedRestoreStatusBar();
                            // Returns after tagging; the message in the else branch is only for a
                            // run with no imported drawings.
                            return;
                        }
                    }
                    else
                    {
                        // Shown when every chosen drawing failed to import.
                        GeneralUtils.DisplayMessage("No imported drawings have been imported.");
                    }
                }
            }
        }

        /// <summary>
        /// For each linked component, finds its LineGroup through the part relationship and writes
        /// linenum into the group's Number field. Components without links or without a group are
        /// skipped.
        /// </summary>
        private void AddLNTags(ObjectIdCollection col, string linenum)
        {

            foreach (ObjectId id in col)
            {
                if (this._dlm.HasLinks(id))
                {
                    // The component's row id in the Plant database, needed to follow
                    // relationships.
                    int prowid = this._dlm.FindAcPpRowId(id);
                    // Follows the P3dLineGroupPartRelationship relationship from the Part role to
                    // the LineGroup role.
                    PnPRowIdArray linegrppartrids = this._dlm.GetRelatedRowIds("P3dLineGroupPartRelationship", "Part", prowid, "LineGroup");

                    if (linegrppartrids != null && linegrppartrids.Count > 0)
                    {
                        // When a part belongs to several line groups, only the first is changed.
                        int rowid = linegrppartrids.First.Value;
                        this._dlm.GetAllProperties(rowid, false);

                        try
                        {
                            // The LineGroup row is fetched from the Plant database to be edited.
                            PnPRow partRow = this._dlm.GetPnPDatabase().GetRow(rowid);

                            string sOrigLN_Tag = partRow["Tag"].ToString();

                            // BeginEdit and EndEdit bracket the change to the Number field; an
                            // exception in between is swallowed and that group keeps its number.
                            partRow.BeginEdit();
                            partRow["Number"] = linenum;
                            partRow.EndEdit();


                            string snewLN_Tag = partRow["Tag"].ToString();

                        }
                        catch (Exception)
                        {

                        }


                    }
                }
            }
        }
        /// <summary>
        /// Asks for a folder, starting from the last one used. Cancelling returns false, and the
        /// chosen path is stored for next time.
        /// </summary>
        private bool GetImportFolder()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();

                string s = "";
                folderDlg.Description = "Select drawings folder";
                // The last folder comes from the registry value Path under ImportFolder. If it is
                // missing, the dialog opens at its default.
                if (GeneralUtils.ReadFromRegistry("ImportFolder", "Path", ref s))
                {

                    folderDlg.SelectedPath = s;
                }

                if (folderDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.sImportFolder = folderDlg.SelectedPath;
                    // Saved at once, so the next import or export starts here.
                    GeneralUtils.WriteToRegistry("ImportFolder", "Path", folderDlg.SelectedPath);
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }




        /// <summary>
        /// Copies the given entities into a new database and saves it as dwg.
        /// DuplicateRecordCloning.Ignore keeps existing symbol records in the new database rather
        /// than overwriting them.
        /// </summary>
        private bool ExportDrawing(ObjectIdCollection sourceIds, string dwg)
        {
            Document dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database sourceDb;
            sourceDb = dm.Database;
            try
            {

                // The constructor with (true, true) gives a database with default tables, so the
                // model space id below exists before the save.
                using (Autodesk.AutoCAD.DatabaseServices.Database destDb = new Autodesk.AutoCAD.DatabaseServices.Database(true, true))
                {

                    // Model space of the new database receives the copies.
                    ObjectId destId = SymbolUtilityServices.GetBlockModelSpaceId(destDb);

                    //Use IDMap to map between the object itself 
                    IdMapping iMap = new IdMapping();
                    // WblockCloneObjects copies the entities, together with the records they
                    // depend on, into the other database.
                    sourceDb.WblockCloneObjects(sourceIds, destId, iMap, DuplicateRecordCloning.Ignore, false);


                    // Saved in the current format, before the using block disposes destDb.
                    destDb.SaveAs(dwg, DwgVersion.Current);

                    return true;
                }
            }
            catch (Exception ex)
            {
                // The whole exception text is shown, and the caller gets false.
                GeneralUtils.DisplayMessage(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reads dwg with shared access, clones its whole model space into this drawing's model
        /// space and records the cloned ids for line number tagging. A failure shows the exception
        /// and returns false, and nothing is recorded for that file.
        /// </summary>
        private bool ImportDrawing(string dwg)
        {
            Document dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database destDb;
            destDb = dm.Database;
            try
            {
                // Locked because entities are cloned into the active drawing from a page event.
                using (DocumentLock dl = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {

                    using (Autodesk.AutoCAD.DatabaseServices.Database sourceDb = new Autodesk.AutoCAD.DatabaseServices.Database(true, true))
                    {

                        // Opens the file for reading while allowing other programs to read and
                        // write it.
                        sourceDb.ReadDwgFile(dwg, FileOpenMode.OpenForReadAndAllShare, false, null);





                        ObjectId sourceId = SymbolUtilityServices.GetBlockModelSpaceId(sourceDb);

                        ObjectId destId = SymbolUtilityServices.GetBlockModelSpaceId(destDb);
                        // Opened with Open rather than through a transaction; the using block
                        // closes it.
                        using (BlockTableRecord bltr = sourceId.Open(OpenMode.ForRead) as BlockTableRecord)
                        {
                            ObjectIdCollection collectionIds = new ObjectIdCollection();



                            // Every model space entity is collected, whatever its type.
                            foreach (ObjectId id in bltr)
                            {
                                collectionIds.Add(id);
                            }



                            //Use IDMap to map between the object itself 
                            IdMapping iMap = new IdMapping();
                            // Clones go into this drawing's model space; records that already
                            // exist here are kept.
                            sourceDb.WblockCloneObjects(collectionIds, destId, iMap, DuplicateRecordCloning.Ignore, false);
                            ObjectIdCollection clonedIDS = new ObjectIdCollection();
                            foreach (IdPair idp in iMap)
                            {

                                // IdMapping also holds pairs that were not cloned, such as
                                // existing symbol records. Only cloned values are new objects in
                                // this drawing.
                                if (idp.IsCloned == true)
                                {
                                    clonedIDS.Add(idp.Value);
                                }
                            }
                            // The cloned ids of this file are stored, and its name is added
                            // straight after so the two lists stay paired.
                            this._ImportedDwgsData.DwgObjects.Add(clonedIDS);
                            this._ImportedDwgsData.DwgNames.Add(dwg);
                            return true;
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Builds the context menu for the current tab or topic. The steel, pipe-size and nozzle
        /// items appear only when the selected rows share one PnPClass and the menu did not come
        /// from a line number.
        /// </summary>
        private void ShowContextMenu(ref System.Windows.Controls.ContextMenu menu)
        {
            try
            {
                // Sets _SelectedElement and, in topic mode, m_SelectedObjects.
                SetSelectedItem();
                if (_SelectedElement == null)
                {
                    return;
                }
                string sDXFName = "";

                HashSet<string> DXFNames = new HashSet<string>();

                // Row selections are always read here, even for a topic menu. With nothing
                // selected, DXFNames stays empty and only the shared items are added.
                System.Collections.IList selectedItems = this.FilterListView.SelectedItems;
                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    selectedItems = this.FilterListView.SelectedItems;
                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    selectedItems = this.FilterListView_Structue.SelectedItems;
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    selectedItems = this.FilterListView_Equipment.SelectedItems;

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    selectedItems = this.FilterListView_Support.SelectedItems;

                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    selectedItems = this.FilterListView_Acad.SelectedItems;

                }
                // With no list to read, no menu is built.
                if (selectedItems == null)
                {
                    return;
                }
                try
                {
                    // Collects each selected row's PnPClass, and sDXFName ends as the last one. A
                    // row that is not an ExportEntity ends the loop in the catch.
                    foreach (ExportEntity ed in selectedItems)
                    {
                        DXFNames.Add(ed.PnPClass);
                        sDXFName = ed.PnPClass;
                    }
                }
                catch (Exception)
                {

                }




                // The menu is created only here, so every earlier return leaves the caller's menu
                // null.
                menu = new System.Windows.Controls.ContextMenu();
                if (DXFNames.Count == 1)
                {
                    if (this._SelectedElement != null && this.bFromLN == false)
                    {
                        string s = "";
                        // Takes the single name in the set.
                        foreach (string ss in DXFNames)
                        {
                            s = ss;
                        }


                        if (this._SelectedElement.IsStructural)
                        {
                            // Only members and anchorages get rotate and replace. Plate rows are
                            // not matched by this test.
                            if (this._SelectedElement.PnPClass.Equals("StructureMember") || this._SelectedElement.PnPClass.Equals("StructureAnchorage"))
                            {
                                System.Windows.Controls.MenuItem itmH = new System.Windows.Controls.MenuItem();
                                itmH.Header = "Rotation Angle";
                                itmH.Click += new System.Windows.RoutedEventHandler(AngleColumn_Click);

                                menu.Items.Add(itmH);

                                System.Windows.Controls.MenuItem itemChangeType = new System.Windows.Controls.MenuItem();
                                itemChangeType.Header = "Change Type";

                                menu.Items.Add(itemChangeType);

                                // Settings is left out when the last selected class is
                                // StructurePlate.
                                if (sDXFName.ToUpper().Equals("STRUCTUREPLATE") == false)
                                {
                                    System.Windows.Controls.MenuItem itemSetting = new System.Windows.Controls.MenuItem();
                                    itemSetting.Header = "Settings";
                                    itemSetting.Click += new System.Windows.RoutedEventHandler(Setting_Click);
                                    itemChangeType.Items.Add(itemSetting);
                                }
                                System.Windows.Controls.MenuItem itemRepl = new System.Windows.Controls.MenuItem();
                                itemRepl.Header = "Replace";
                                itemRepl.Click += new System.Windows.RoutedEventHandler(Replacem_Click);
                                itemChangeType.Items.Add(itemRepl);

                                // Separates the structure items from the pipe size and
                                // transparency items.
                                AddSeperator(ref menu);



                            }

                        }



                        // "Change Pipe Size" reuses the replace handler. ReplaceCMD sends ACPPPIPE
                        // entities to the diameter dialog.
                        if (s.ToUpper().Equals("PIPE"))
                        {
                            System.Windows.Controls.MenuItem itemChange = new System.Windows.Controls.MenuItem();
                            itemChange.Header = "Change Pipe Size";
                            itemChange.Click += new System.Windows.RoutedEventHandler(Replacem_Click);
                            menu.Items.Add(itemChange);

                            AddSeperator(ref menu);

                        }
                    }
                }


                // Transparency, Color, the view items and Delete are offered in every mode.
                AddTransparencyMenuItem(ref menu);


                System.Windows.Controls.MenuItem itemcol = new System.Windows.Controls.MenuItem();
                itemcol.Header = "Color";
                itemcol.Click += new System.Windows.RoutedEventHandler(Colorcmnu1_Click);
                menu.Items.Add(itemcol);

                AddSeperator(ref menu);

                DisplyMenu(ref menu);

                AddSeperator(ref menu);




                // Nozzle labels are offered only on the Equipment tab, for a row that has nozzle
                // data.
                if (this.bFromLN == false && CompListTabCtrl.SelectedIndex == 2)
                {
                    if (this._SelectedElement != null && this._SelectedElement.NozzlesProperties.Count > 0)
                    {
                        System.Windows.Controls.MenuItem itemNozzle = new System.Windows.Controls.MenuItem();
                        System.Windows.Controls.StackPanel sp = new System.Windows.Controls.StackPanel();
                        System.Windows.Controls.Button lbl = new System.Windows.Controls.Button();
                        SolidColorBrush scbNew = new SolidColorBrush();
                        // The swatch shows the colour saved for labels. The r, g and b fields are
                        // cast to byte, so any value outside 0 to 255 wraps.
                        scbNew.Color = System.Windows.Media.Color.FromArgb(255, (byte)r, (byte)g, (byte)b);
                        lbl.Background = scbNew;
                        lbl.Width = 20;
                        lbl.Height = 20;
                        // Clicking the swatch opens the colour dialog that sets the label colour.
                        lbl.Click += new System.Windows.RoutedEventHandler(Lbl_Click);
                        lbl.Name = "NozzleClr";
                        sp.Children.Add(lbl);


                        System.Windows.Controls.ComboBox cmb = new System.Windows.Controls.ComboBox();
                        // Text in the nozzle and scale lists is drawn white.
                        cmb.Foreground = System.Windows.Media.Brushes.White;

                        // One entry per nozzle tag, in the order of NozzlesProperties, so the list
                        // index matches the nozzle index.
                        foreach (NozzleData nd in this._SelectedElement.NozzlesProperties)
                        {
                            cmb.Items.Add(nd.TagName);

                        }
                        sp.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        cmb.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Cmb_SelectionChanged);
                        itemNozzle.Header = "Zoom to Nozzle";
                        sp.Children.Add(cmb);



                        System.Windows.Controls.Button chkb = new System.Windows.Controls.Button();
                        chkb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        chkb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        chkb.Click += new System.Windows.RoutedEventHandler(Checkbx_Click);
                        chkb.Content = "Show/Hide All";

                        itemNozzle.Click += new System.Windows.RoutedEventHandler(Nozm_Click);


                        System.Windows.Controls.ComboBox scalebx = new System.Windows.Controls.ComboBox();
                        scalebx.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        scalebx.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        scalebx.Foreground = System.Windows.Media.Brushes.White;
                        scalebx.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(Scalebx_SelectionChanged);

                        // The entries must stay in this order, because Scalebx_SelectionChanged
                        // maps scales by index.
                        scalebx.Items.Add("0.25X");
                        scalebx.Items.Add("0.5X");
                        scalebx.Items.Add("1X");
                        scalebx.Items.Add("1.5X");
                        scalebx.Items.Add("2X");
                        scalebx.Items.Add("3X");
                        scalebx.Items.Add("4X");



                        sp.Children.Add(chkb);
                        sp.Children.Add(scalebx);

                        // The stack panel holds the swatch, the nozzle list, the show/hide button
                        // and the scale list, and is the item's only child.
                        itemNozzle.Items.Add(sp);




                        menu.Items.Add(itemNozzle);

                        AddSeperator(ref menu);
                    }
                }
                // Export to a drawing is offered only for line number entries, because it writes
                // one file per line number.
                if (this.bFromLN == true)
                {
                    System.Windows.Controls.MenuItem itemExport = new System.Windows.Controls.MenuItem();
                    itemExport.Header = "Export";


                    itemExport.Click += new System.Windows.RoutedEventHandler(Exppmnu_Click);
                    menu.Items.Add(itemExport);

                    AddSeperator(ref menu);
                }


                // Delete is always the last item.
                AddToDeleteMenuItem(ref menu);
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage("Error 101: " + e.Message);
            }

         
        }

        /// <summary>
        /// Maps the list index to a label size factor, from 0.25X to 4X. It applies to labels drawn
        /// after the change.
        /// </summary>
        private void Scalebx_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;
            if (comboBox != null)
            {
                if (comboBox.SelectedIndex == 0)
                {
                    // 0.25X with fact 1000 gives 1000 * 0.12 * 0.25 = 30.
                    this.scale = 0.25;
                }
                else if (comboBox.SelectedIndex == 1)
                {
                    this.scale = 0.5;

                }
                else if (comboBox.SelectedIndex == 2)
                {
                    this.scale = 1.0;
                }
                else if (comboBox.SelectedIndex == 3)
                {
                    this.scale = 1.5;
                }
                else if (comboBox.SelectedIndex == 4)
                {
                    this.scale = 2.0;
                }
                else if (comboBox.SelectedIndex == 5)
                {
                    this.scale = 3.0;
                }
                else if (comboBox.SelectedIndex == 6)
                {
                    // 4X with the foot factor of 5 gives 5 * 0.12 * 4 = 2.4.
                    this.scale = 4.0;
                }

            }
        }

        /// <summary>
        /// Toggles labels for all nozzles. Both paths first clear every transient, including a
        /// single-nozzle label.
        /// </summary>
        private void Checkbx_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.bShowAllmode == true)
            {
                GeneralUtils.ClearTransientGraphics();
                this.bShowAllmode = false;

                return;
            }
            else
            {
                GeneralUtils.ClearTransientGraphics();
                // A new collection is started so the markers list holds only the labels drawn now.
                LINKo7PLANTGV._markers = new DBObjectCollection();
                // Reads _SelectedElement, which was set when the menu was built.
                foreach (NozzleData nd in this._SelectedElement.NozzlesProperties)
                {
                    DrawNozzleText(nd.Position, nd.TagName);
                }
                this.bShowAllmode = true;
            }
        }

        private void Lbl_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ColorDialog cdlg = new ColorDialog();
            if (cdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                global::Autodesk.AutoCAD.Colors.Color color = cdlg.Color;
                // Only ACI colours are stored. The RGB values of the ACI colour are saved, and
                // DrawNozzleText uses them as a true colour.
                if (color.IsByAci)

                {
                    r = color.ColorValue.R;
                    g = color.ColorValue.G;
                    b = color.ColorValue.B;
                    // Stored as decimal strings, which the constructor parses the next time the
                    // page is built.
                    GeneralUtils.WriteToRegistry("Settings", "R", r.ToString());
                    GeneralUtils.WriteToRegistry("Settings", "G", g.ToString());
                    GeneralUtils.WriteToRegistry("Settings", "B", b.ToString());


                }
            }


        }

        /// <summary>
        /// Draws a tag as transient text, which is not saved in the drawing. Height = fact * 0.12 *
        /// scale; for example 1000 * 0.12 * 1.5 = 180. Each DBText is kept in _markers so it can be
        /// cleared later.
        /// </summary>
        private void DrawNozzleText(global::Autodesk.AutoCAD.Geometry.Point3d pos, string s)
        {
            try
            {
                if (LINKo7PLANTGV._markers == null)
                {
                    LINKo7PLANTGV._markers = new DBObjectCollection();
                }


                // The text exists only in memory and is never added to a database.
                DBText tdbb = new DBText();
                tdbb.Position = pos;
                tdbb.TextString = s;

                tdbb.Height = this.fact * 0.12 * this.scale;


                // The stored channels become a true colour.
                tdbb.Color = global::Autodesk.AutoCAD.Colors.Color.FromRgb((byte)r, (byte)g, (byte)b);
                LINKo7PLANTGV._markers.Add(tdbb);
                IntegerCollection num2 = new IntegerCollection();
                // An empty viewport list with TransientDrawingMode.Main draws the text in every
                // viewport.
                TransientManager.CurrentTransientManager.AddTransient(tdbb, TransientDrawingMode.Main, 128, num2);
            }
            catch
            {
            }

        }

        /// <summary>
        /// Zooms to the chosen nozzle's extents and labels it. The ZOOM points are converted into
        /// the current UCS, and "_.UCS _W" is then sent after the zoom.
        /// </summary>
        private void Cmb_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Earlier labels are cleared, so only the chosen nozzle is labelled.
            GeneralUtils.ClearTransientGraphics();
            var comboBox = sender as System.Windows.Controls.ComboBox;
            if (comboBox != null)
            {
                int ind = comboBox.SelectedIndex;
                // SelectedIndex is -1 when the list clears. That passes this check and fails the
                // index read below, which the catch absorbs.
                if (this._SelectedElement.NozzlesProperties.Count > ind)
                {
                    try
                    {
                        Document doc = Application.DocumentManager.MdiActiveDocument;
                        Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
                        Editor ed = doc.Editor;


                        // Nozzle position as stored with the row.
                        global::Autodesk.AutoCAD.Geometry.Point3d pos = this._SelectedElement.NozzlesProperties[ind].Position;

                        global::Autodesk.AutoCAD.Geometry.Point3d pos1 = pos.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());

                        Autodesk.AutoCAD.Geometry.Point3d ptmin = this._SelectedElement.NozzlesProperties[ind].ExtMin;
                        Autodesk.AutoCAD.Geometry.Point3d ptmax = this._SelectedElement.NozzlesProperties[ind].ExtMax;
                        // The nozzle extents are brought into the UCS, as the ZOOM window points
                        // are.
                        ptmin = ptmin.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                        ptmax = ptmax.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                        string spmins = ptmin.ToString().Substring(1, ptmin.ToString().Length - 2);
                        string spmaxs = ptmax.ToString().Substring(1, ptmax.ToString().Length - 2);

                        // The label is placed at the UCS-converted position, but DBText positions
                        // are in world coordinates, so the two match only while the UCS is World.
                        this.DrawNozzleText(pos1, this._SelectedElement.NozzlesProperties[ind].TagName);



                        // Both commands go in one string and run in order: the zoom first, then
                        // the UCS is set to World.
                        string command2 = "_.ZOOM _W " + spmins + " " + spmaxs + " " + "_.UCS _W ";
                        ed.Document.SendStringToExecute(command2, true, false, true);
                    }
                    catch
                    {

                    }
                }
            }



        }

        private void Nozm_Click(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Same as the row handlers: both topic modes are cleared and the menu is attached to the
        /// clicked item.
        /// </summary>
        private void FilterListView_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                bFromTypeBox = false;
                bFromLN = false;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);
                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch
            {
            }

        }

        private void FilterListView_Equipment_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Zoom uses the selected Equipment rows.
        /// </summary>
        private void FilterListView_Equipment_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Zoom();
        }

        /// <summary>
        /// Row right-click for another list, handled as in the other row handlers.
        /// </summary>
        private void ListViewItem_PreviewMouseRightButtonDown_4(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                bFromTypeBox = false;
                bFromLN = false;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);
                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Checks every type on the current tab, then relists. Each Topic change can also fire the
        /// item checkbox handlers, which list again.
        /// </summary>
        private void TypeCheckAll_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Guards against a call before CompListTabCtrl is assigned, such as during
            // InitializeComponent.
            if (CompListTabCtrl == null)
            {
                return;
            }
            if (CompListTabCtrl.SelectedIndex == 0)
            {
                foreach (Topic tp in this._typesTopic)
                {
                    tp.IsChecked = true;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 1)
            {
                foreach (Topic tp in this._typesTopicStructure)
                {
                    tp.IsChecked = true;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 2)
            {
                foreach (Topic tp in this._typesTopicEquipment)
                {
                    tp.IsChecked = true;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 3)
            {
                foreach (Topic tp in this._typesTopicSupport)
                {
                    tp.IsChecked = true;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 4)
            {
                foreach (Topic tp in this._typesTopicAcad)
                {
                    tp.IsChecked = true;
                }
            }
            ListFilteredEntities(false);
        }

        /// <summary>
        /// Unchecks every type on the current tab, then lists again.
        /// </summary>
        private void TypeCheckAll_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CompListTabCtrl == null)
            {
                return;
            }
            if (CompListTabCtrl.SelectedIndex == 0)
            {
                foreach (Topic tp in this._typesTopic)
                {
                    tp.IsChecked = false;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 1)
            {
                foreach (Topic tp in this._typesTopicStructure)
                {
                    tp.IsChecked = false;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 2)
            {
                foreach (Topic tp in this._typesTopicEquipment)
                {
                    tp.IsChecked = false;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 3)
            {
                foreach (Topic tp in this._typesTopicSupport)
                {
                    tp.IsChecked = false;
                }
            }
            else if (CompListTabCtrl.SelectedIndex == 4)
            {
                foreach (Topic tp in this._typesTopicAcad)
                {
                    tp.IsChecked = false;
                }
            }
            ListFilteredEntities(false);
        }

        private void FilterListView_Support_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Zoom uses the selected Support rows.
        /// </summary>
        private void FilterListView_Support_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Zoom();
        }

        /// <summary>
        /// Row right-click for another list, handled as in the other row handlers.
        /// </summary>
        private void ListViewItem_PreviewMouseRightButtonDown_5(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                bFromTypeBox = false;
                bFromLN = false;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);
                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills m_SelectedObjects from the selected rows of the current tab. For a line number or
        /// type menu, the ids from SetSelectedItem are kept and true is returned even if there are
        /// none. Transient labels are cleared in every case.
        /// </summary>
        private bool SetSelectedFilterItems(bool bcheck)
        {
            try
            {
                GeneralUtils.ClearTransientGraphics();
                if (bFromLN || bFromTypeBox)
                {
                    return true;
                }
                // Row mode rebuilds the ids every time, so each action sees the rows selected when
                // it runs.
                m_SelectedObjects.Clear();
                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    // All selected rows of the current tab are used, not just the focused one.
                    foreach (ExportEntity ed in FilterListView.SelectedItems)
                    {
                        m_SelectedObjects.Add(ed.ID);
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    foreach (ExportEntity ed in FilterListView_Structue.SelectedItems)
                    {
                        m_SelectedObjects.Add(ed.ID);
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    foreach (ExportEntity ed in FilterListView_Equipment.SelectedItems)
                    {
                        m_SelectedObjects.Add(ed.ID);
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    foreach (ExportEntity ed in FilterListView_Support.SelectedItems)
                    {
                        m_SelectedObjects.Add(ed.ID);
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    foreach (ExportEntity ed in FilterListView_Acad.SelectedItems)
                    {
                        m_SelectedObjects.Add(ed.ID);
                    }
                }
                return m_SelectedObjects.Count > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Unhighlights the previous selection before reading the new one, so only the current rows
        /// stay highlighted.
        /// </summary>
        private void Zoom()
        {
            try
            {
                GeneralUtils.ClearTransientGraphics();
                HighLightElements(m_SelectedObjects, false);
                // The new ids are read after the old ones were unhighlighted.
                SetSelectedFilterItems(true);
                if (m_SelectedObjects.Count > 0)
                {
                    HighLightElements(m_SelectedObjects, true);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 13: " + ex.Message);
            }
        }

        /// <summary>
        /// Refills the current tab's shown list from its "All" cache. An empty filter shows
        /// everything. Piping, Structure and AutoCAD match by prefix, while Equipment and Supports
        /// match by substring. Rows with a null PnPClass are always left out.
        /// </summary>
        private void ApplyFilter(string s)
        {
            try
            {
                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    // The shown list is emptied in place; ListCurrentData later sorts it into a
                    // new list.
                    _DisplayedfamilyData.Clear();
                    foreach (ExportEntity ed in _DisplayedfamilyDataAll)
                    {
                        if (ed.PnPClass == null)
                        {
                            continue;
                        }
                        // Type is the default field, so an out-of-range filter index still filters
                        // by type.
                        string sval = ed.PnPClass.ToUpper();
                        // Empty filter text keeps every row that has a class.
                        if (s.Length == 0)
                        {
                            _DisplayedfamilyData.Add(ed);
                            continue;
                        }
                        if (FilterTypeBox.SelectedIndex == 0)
                        {
                            sval = ed.DisplayName.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 1)
                        {
                            sval = ed.PnPClass.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 2)
                        {
                            sval = ed.Tag.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 3)
                        {
                            sval = ed.Description.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 4)
                        {
                            sval = ed.Level.ToUpper();
                        }
                        // Prefix match on the upper-cased field: "PI" keeps "PIPE" but not
                        // "SPIPE".
                        if (sval.StartsWith(s))
                        {
                            _DisplayedfamilyData.Add(ed);
                        }
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    // Structure rows use the same prefix rules as Piping.
                    DisplayedfamilyData_Structure.Clear();
                    foreach (ExportEntity ed in _DisplayedfamilyData_StructureAll)
                    {
                        if (ed.PnPClass == null)
                        {
                            continue;
                        }
                        string sval = ed.PnPClass.ToUpper();
                        if (s.Length == 0)
                        {
                            DisplayedfamilyData_Structure.Add(ed);
                            continue;
                        }
                        if (FilterTypeBox.SelectedIndex == 0)
                        {
                            sval = ed.DisplayName.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 1)
                        {
                            sval = ed.PnPClass.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 2)
                        {
                            sval = ed.Tag.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 3)
                        {
                            sval = ed.Description.ToUpper();
                        }
                        else if (FilterTypeBox.SelectedIndex == 4)
                        {
                            sval = ed.Level.ToUpper();
                        }
                        if (sval.StartsWith(s))
                        {
                            DisplayedfamilyData_Structure.Add(ed);
                        }
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    DisplayedfamilyData_Equipment.Clear();
                    foreach (ExportEntity ed in _DisplayedfamilyData_EquipmentAll)
                    {
                        if (ed.PnPClass == null)
                        {
                            continue;
                        }
                        string sval = ed.PnPClass.ToUpper();
                        if (s.Length == 0)
                        {
                            DisplayedfamilyData_Equipment.Add(ed);
                            continue;
                        }
                        // Equipment filters only by name. Any other field choice falls back to
                        // matching the type.
                        if (FilterTypeBox.SelectedIndex == 0)
                        {
                            sval = ed.DisplayName.ToUpper();
                        }
                        // Substring match: "UMP" keeps a name such as "PUMP-101".
                        if (sval.Contains(s))
                        {
                            DisplayedfamilyData_Equipment.Add(ed);
                        }
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    DisplayedfamilyData_Support.Clear();
                    foreach (ExportEntity ed in _DisplayedfamilyData_SupportAll)
                    {
                        if (ed.PnPClass == null)
                        {
                            continue;
                        }
                        if (s.Length == 0)
                        {
                            DisplayedfamilyData_Support.Add(ed);
                            continue;
                        }
                        // Supports test the chosen field by substring, and an index outside 0 to 4
                        // keeps no rows.
                        if (FilterTypeBox.SelectedIndex == 0)
                        {
                            if (ed.DisplayName.ToUpper().Contains(s))
                            {
                                DisplayedfamilyData_Support.Add(ed);
                            }
                        }
                        else if (FilterTypeBox.SelectedIndex == 1)
                        {
                            if (ed.PnPClass.ToUpper().Contains(s))
                            {
                                DisplayedfamilyData_Support.Add(ed);
                            }
                        }
                        else if (FilterTypeBox.SelectedIndex == 2)
                        {
                            if (ed.Tag.ToUpper().Contains(s))
                            {
                                DisplayedfamilyData_Support.Add(ed);
                            }
                        }
                        else if (FilterTypeBox.SelectedIndex == 3)
                        {
                            if (ed.Description.ToUpper().Contains(s))
                            {
                                DisplayedfamilyData_Support.Add(ed);
                            }
                        }
                        else if (FilterTypeBox.SelectedIndex == 4)
                        {
                            if (ed.Level.ToUpper().Contains(s))
                            {
                                DisplayedfamilyData_Support.Add(ed);
                            }
                        }
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    DisplayedfamilyData_Acad.Clear();
                    foreach (ExportEntity ed in _DisplayedfamilyData_AcadAll)
                    {
                        if (ed.PnPClass == null)
                        {
                            continue;
                        }
                        string sval = ed.PnPClass.ToUpper();
                        if (s.Length == 0)
                        {
                            DisplayedfamilyData_Acad.Add(ed);
                            continue;
                        }
                        // AutoCAD rows filter by name only, which matches the single field offered
                        // on that tab.
                        if (FilterTypeBox.SelectedIndex == 0)
                        {
                            sval = ed.DisplayName.ToUpper();
                        }
                        if (sval.StartsWith(s))
                        {
                            DisplayedfamilyData_Acad.Add(ed);
                        }
                    }
                }
                // Sorts and rebinds the tab that the filter just rebuilt.
                ListCurrentData();
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 902: " + ex.Message);
            }
        }

        /// <summary>
        /// This fires on caret and text selection moves as well, so the filter runs often as the
        /// user types.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Upper-cased to match the upper-cased field values in ApplyFilter.
                string ss = FilterBox.Text.ToUpper();
                ApplyFilter(ss);
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error898: " + ex.Message);
            }
        }

        /// <summary>
        /// Left-click on a type entry builds the topic-mode menu and attaches it to the type list.
        /// </summary>
        private void TypeComboBox_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListBox lb = sender as System.Windows.Controls.ListBox;
                if (lb == null)
                {
                    return;
                }
                object oc = lb.SelectedItem;
                if (oc == null)
                {
                    return;
                }
                // The clicked type is kept for SetSelectedItem.
                _SelectedTopic = oc as Topic;
                if (_SelectedTopic == null)
                {
                    return;
                }
                // Type mode clears line number mode, so only one topic mode is active.
                bFromTypeBox = true;
                bFromLN = false;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);
                (sender as System.Windows.Controls.ListBox).ContextMenu = menu;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Right-clicking a line number sets line number mode, so actions apply to every displayed
        /// entity on that line.
        /// </summary>
        private void ListViewItem_PreviewMouseRightButtonDown_3(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem item = sender as System.Windows.Controls.ListViewItem;
                // The clicked item's Content is the Topic it shows.
                _SelectedTopic = item.Content as Topic;
                if (_SelectedTopic == null)
                {
                    return;
                }
                bFromTypeBox = false;
                bFromLN = true;

                System.Windows.Controls.ContextMenu menu = null;
                ShowContextMenu(ref menu);
                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets every entity in the drawing, and each entity's layer, to 0% transparency (alpha
        /// 255).
        /// </summary>
        private void ResetTransAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

                using (DocumentLock dl = doc.LockDocument())
                {
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        PromptSelectionResult ss = doc.Editor.SelectAll();

                        if (ss.Status == PromptStatus.OK)
                        {
                            SelectionSet set = ss.Value;
                            GeneralUtils.acedSetStatusBarProgressMeter("Processing " + set.Count + " entities", 0, set.Count);
                            int iii = 0;
                            foreach (SelectedObject so in set)
                            {
                                try
                                {
                                    // Set to 0 for each entity, so the field is left at 0
                                    // afterwards.
                                    Transparency = 0;
                                    Entity fe = acTrans.GetObject(so.ObjectId, OpenMode.ForWrite) as Entity;
                                    if (fe == null)
                                    {
                                        continue;
                                    }
                                    // Always 255 here: (255 * 100) / 100.
                                    byte percent = (byte)((255 * (100 - Transparency)) / 100);
                                    Transparency transp = new Transparency(percent);
                                    GeneralUtils.acedSetStatusBarProgressMeterPos(iii);
                                    fe.Transparency = transp;
                                    // Each entity's layer is reset too, so layer-level
                                    // transparency is removed as well.
                                    LayerTableRecord ltr = acTrans.GetObject(fe.LayerId, OpenMode.ForWrite) as LayerTableRecord;
                                    if (ltr != null)
                                    {
                                        ltr.Transparency = transp;
                                    }
                                    iii = iii + 1;
                                    fe.RecordGraphicsModified(true);
                                }
                                catch
                                {
                                }
                            }
                            // Commit and the status bar reset sit inside the OK branch; when
                            // SelectAll fails, the transaction is disposed without a commit.
                            acTrans.Commit();
                            GeneralUtils.acedRestoreStatusBar();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 160: " + ex.Message);
            }
        }

        /// <summary>
        /// Exports every checked line number on the current tab to its own drawing, using the tab's
        /// full cache. Line numbers with no matching entity are skipped, so exportedLNs and cols
        /// stay aligned by index.
        /// </summary>
        private void ExportButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Returns when no line number is checked or the tab has no line numbers.
            if (!GetCheckedLineNumberTags())
            {
                return;
            }



            this.drawingExported.Clear();
            this.exportedLNs.Clear();
            List<ObjectIdCollection> cols = new List<ObjectIdCollection>();
            foreach (string ln in this.checkLineNumbers)
            {
                ObjectIdCollection dcol = new ObjectIdCollection();
                // Only tabs 0, 2 and 3 have line numbers; GetCheckedLineNumberTags has already
                // returned false for the others.
                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    foreach (ExportEntity ed in this._DisplayedfamilyDataAll)
                    {
                        // Rows without a line number are skipped before matching.
                        if (ed.Level.Trim().Length == 0)
                        {
                            continue;
                        }
                        // The match upper-cases and trims both the Level and the topic name.
                        if (ed.Level.ToUpper().Trim().Equals(ln.ToUpper().Trim()))
                        {
                            dcol.Add(ed.ID);
                        }
                    }
                    if (dcol.Count > 0)
                    {
                        this.exportedLNs.Add(ln);
                        cols.Add(dcol);
                    }
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    foreach (ExportEntity ed in this._DisplayedfamilyData_EquipmentAll)
                    {
                        if (ed.Level.Trim().Length == 0)
                        {
                            continue;
                        }
                        if (ed.Level.ToUpper().Trim().Equals(ln.ToUpper().Trim()))
                        {
                            dcol.Add(ed.ID);
                        }
                    }
                    if (dcol.Count > 0)
                    {
                        this.exportedLNs.Add(ln);
                        cols.Add(dcol);
                    }
                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    foreach (ExportEntity ed in this._DisplayedfamilyData_SupportAll)
                    {
                        if (ed.Level.Trim().Length == 0)
                        {
                            continue;
                        }
                        if (ed.Level.ToUpper().Trim().Equals(ln.ToUpper().Trim()))
                        {
                            dcol.Add(ed.ID);
                        }
                    }
                    if (dcol.Count > 0)
                    {
                        this.exportedLNs.Add(ln);
                        cols.Add(dcol);
                    }
                }


            }



            // The folder is asked for after matching, so a cancel still leaves exportedLNs filled.
            if (!GetImportFolder())
            {
                return;
            }
            // Checked after the folder prompt, so the user picks a folder before learning that
            // nothing matched.
            if (cols.Count == 0)
            {
                GeneralUtils.DisplayMessage("No components with checked line numbers were found!");
                return;
            }
            // cols and exportedLNs were filled together, so their entries pair by index.
            ExportSelectedLineNumbers(cols);
        }

        /// <summary>
        /// Reads the checked line numbers for tabs 0, 2 and 3. Other tabs return false with no
        /// message.
        /// </summary>
        private bool GetCheckedLineNumberTags()
        {
            this.checkLineNumbers.Clear();
            if (CompListTabCtrl.SelectedIndex == 0)
            {
                // Reads the shown topics, so a checked line number hidden by the line number
                // filter is not exported.
                foreach (Topic tp in this._lineNumbersTopic)
                {
                    if (tp.IsChecked)
                    {
                        this.checkLineNumbers.Add(tp.Name);
                    }
                }

                if (this.checkLineNumbers.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No Line Number Tags were checked.");
                    return false;
                }
                return true;
            }
            else if (CompListTabCtrl.SelectedIndex == 2)
            {
                foreach (Topic tp in this._lineNumbersTopic_Equipment)
                {
                    if (tp.IsChecked)
                    {
                        this.checkLineNumbers.Add(tp.Name);
                    }
                }

                if (this.checkLineNumbers.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No Line Number Tags were checked.");
                    return false;
                }
                return true;
            }

            else if (CompListTabCtrl.SelectedIndex == 3)
            {
                foreach (Topic tp in this._lineNumbersTopic_Support)
                {
                    if (tp.IsChecked)
                    {
                        this.checkLineNumbers.Add(tp.Name);
                    }
                }

                if (this.checkLineNumbers.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No Line Number Tags were checked.");
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exports the line numbers selected in the list, matched against all loaded entities on
        /// every tab. The folder from the last import or export is reused when it still exists.
        /// </summary>
        private void Exppmnu_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            this.drawingExported.Clear();
            this.exportedLNs.Clear();
            // Uses the line numbers selected in the list, not the checked ones.
            System.Collections.IList selectedItems = LineNumberComboBox.SelectedItems;

            if (selectedItems == null || selectedItems.Count == 0)
            {
                return;
            }
            List<string> lns = new List<string>();
            foreach (Topic tp in selectedItems)
            {
                lns.Add(tp.Name);
            }


            // The folder is asked for only when the stored one does not exist.
            if (!Directory.Exists(sImportFolder))
            {


                if (!GetImportFolder())
                {
                    return;
                }
            }

            List<ObjectIdCollection> cols = new List<ObjectIdCollection>();
            foreach (string ln in lns)
            {
                ObjectIdCollection dcol = new ObjectIdCollection();
                // _AllFamilyInstances covers every tab, so equipment and supports on the line go
                // into the same drawing as its piping.
                foreach (ExportEntity ed in this._AllFamilyInstances)
                {
                    if (ed.Level.Trim().Length == 0)
                    {
                        continue;
                    }
                    if (ed.Level.ToUpper().Trim().Equals(ln.ToUpper().Trim()))
                    {
                        dcol.Add(ed.ID);
                    }
                }
                // Only line numbers with entities go into exportedLNs, so cols[i] belongs to
                // exportedLNs[i].
                if (dcol.Count > 0)
                {
                    this.exportedLNs.Add(ln);
                    cols.Add(dcol);

                }
            }
            ExportSelectedLineNumbers(cols);
        }

        /// <summary>
        /// Filters the line number list by prefix, ignoring case and outer spaces. The filter text is
        /// upper-cased and trimmed by the caller.
        /// </summary>
        private void ApplyFilterLineNumber(string s)
        {
            try
            {
              

                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    HashSet<string> names = new HashSet<string>();

                    // The shown list is rebuilt from the All list on every change of the filter
                    // text.
                    _lineNumbersTopic.Clear();
                    foreach (Topic bb in _lineNumbersTopicAll)
                    {
                        if (s.Length == 0)
                        {
                            _lineNumbersTopic.Add(bb);
                            continue;
                        }
                        // Filter "L1" keeps " l100 ", because the name is upper-cased and trimmed
                        // before the prefix test.
                        if (bb.Name.ToUpper().Trim().StartsWith(s))
                        {
                            _lineNumbersTopic.Add(bb);
                        }
                    }

                    // Reassigning the list replaces the reference held in _lineNumbersTopic. Check
                    // state lives in the Topic objects, which are shared with the All list.
                    this._lineNumbersTopic = this._lineNumbersTopic.OrderBy(et => et.Name).ToList<Topic>();
                    this.LineNumberComboBox.ItemsSource = null;
                    this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic;
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    HashSet<string> names = new HashSet<string>();

                    _lineNumbersTopic_Equipment.Clear();
                    foreach (Topic bb in _lineNumbersTopicAll_Equipment)
                    {
                        if (s.Length == 0)
                        {
                            _lineNumbersTopic_Equipment.Add(bb);
                            continue;
                        }
                        if (bb.Name.ToUpper().Trim().StartsWith(s))
                        {
                            _lineNumbersTopic_Equipment.Add(bb);
                        }
                    }

                    // Sorting copies into a new list each time, and the box is rebound to that
                    // copy.
                    this._lineNumbersTopic_Equipment = this._lineNumbersTopic_Equipment.OrderBy(et => et.Name).ToList<Topic>();
                    this.LineNumberComboBox.ItemsSource = null;
                    this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic_Equipment;

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    HashSet<string> names = new HashSet<string>();

                    _lineNumbersTopic_Support.Clear();
                    foreach (Topic bb in _lineNumbersTopicAll_Support)
                    {
                        if (s.Length == 0)
                        {
                            _lineNumbersTopic_Support.Add(bb);
                            continue;
                        }
                        if (bb.Name.ToUpper().Trim().StartsWith(s))
                        {
                            _lineNumbersTopic_Support.Add(bb);
                        }
                    }

                    this._lineNumbersTopic_Support = this._lineNumbersTopic_Support.OrderBy(et => et.Name).ToList<Topic>();
                    this.LineNumberComboBox.ItemsSource = null;
                    this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic_Support;

                }



            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 902: " + ex.Message);
            }


        }

        /// <summary>
        /// Rebuilds a tab's line number list from the given entities, using copies of the master
        /// topics. Each Level is added once.
        /// </summary>
        private void SetCurrentLineNumbers(List<ExportEntity> displayedEnts, int index)
        {
            if (index == 0)
            {
                this._lineNumbersTopic.Clear();
                HashSet<string> lnss = new HashSet<string>();
                foreach (ExportEntity ed in displayedEnts)
                {
                    // An empty Level is skipped, and the HashSet lets each name through once.
                    if (ed.Level.Length > 0)
                        if (lnss.Add(ed.Level))
                        {
                            Topic tpln = null;
                            // A name without a master topic is left out.
                            if (GetLineNumber(ed.Level, ref tpln, index))
                            {
                                this._lineNumbersTopic.Add(tpln);
                            }

                        }
                }
                this._lineNumbersTopic = this._lineNumbersTopic.OrderBy(et => et.Name).ToList<Topic>();
                this.LineNumberComboBox.ItemsSource = null;
                this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic;
            }
            else if (index == 2)
            {
                this._lineNumbersTopic_Equipment.Clear();
                HashSet<string> lnss = new HashSet<string>();
                foreach (ExportEntity ed in displayedEnts)
                {
                    if (ed.Level.Length > 0)
                        if (lnss.Add(ed.Level))
                        {
                            Topic tpln = null;
                            if (GetLineNumber(ed.Level, ref tpln, index))
                            {
                                this._lineNumbersTopic_Equipment.Add(tpln);
                            }
                        }
                }
                this._lineNumbersTopic_Equipment = this._lineNumbersTopic_Equipment.OrderBy(et => et.Name).ToList<Topic>();

                this.LineNumberComboBox.ItemsSource = null;
                this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic_Equipment;
            }

            else if (index == 3)
            {
                this._lineNumbersTopic_Support.Clear();
                HashSet<string> lnss = new HashSet<string>();
                foreach (ExportEntity ed in displayedEnts)
                {
                    if (ed.Level.Length > 0)
                        if (lnss.Add(ed.Level))
                        {
                            Topic tpln = null;
                            if (GetLineNumber(ed.Level, ref tpln, index))
                            {
                                this._lineNumbersTopic_Support.Add(tpln);
                            }
                        }
                }
                this._lineNumbersTopic_Support = this._lineNumbersTopic_Support.OrderBy(et => et.Name).ToList<Topic>();
                this.LineNumberComboBox.ItemsSource = null;
                this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic_Support;
            }


        }

        /// <summary>
        /// Reloads all entities and rebuilds the type and line number lists. Types are split into
        /// AutoCAD, structural, equipment/instrument, support and piping. Each type name is listed
        /// once, in the first category it appears in.
        /// </summary>
        private void SetAllFamiliesData()
        {

            try
            {
                // Labels from before the reload are removed.
                GeneralUtils.ClearTransientGraphics();
                this._AllFamilyInstances.Clear();
                this._types.Clear();
                this._typesAcad.Clear();


                this._linenumbers.Clear();
                this._linenumbers_Equipment.Clear();
                this._linenumbers_Support.Clear();
                this._typesTopic.Clear();
                this._typesTopicAcad.Clear();
                this._typesTopicStructure.Clear();
                this._typesTopicEquipment.Clear();
                this._typesTopicSupport.Clear();
                this._typesStructure.Clear();
                this._typesSupport.Clear();
                this._typesEquipment.Clear();
                this._lineNumbersTopic.Clear();
                this._lineNumbersTopicAll.Clear();

                // Sorting by PnPClass fixes which entity's ID each type topic keeps: the first of
                // that class in sort order.
                this._AllFamilyInstances = GetAllFamilyInstances();


                // With no open project, every list stays cleared and nothing is shown.
                if (this._AllFamilyInstances == null)
                {
                    return;
                }


                this._AllFamilyInstances = this._AllFamilyInstances.OrderBy(name => name.PnPClass).ToList<ExportEntity>();

                foreach (ExportEntity ed in this._AllFamilyInstances)
                {



                    // The entity's line number is registered before its type.
                    SetAllLineNumbers(ed);
                    string scls = ed.PnPClass;

                    // An empty class name falls back to the display name, so AutoCAD primitives
                    // are grouped by display name.
                    if (scls.Trim().Length == 0)
                    {
                        scls = ed.DisplayName;
                    }
                    // AutoCAD primitives go to their own tab whatever their class.
                    if (GeneralUtils.IsAcadPrimitive(ed._ExportedEntityType))
                    {
                        if (this._typesAcad.Add(scls))
                        {
                            Topic et = new Topic();
                            et.Name = scls;
                            et.ID = ed.ID;
                            et.IsChecked = true;
                            this._typesTopicAcad.Add(et);
                        }
                    }

                    else
                    {
                        // A non-primitive with neither a class nor a display name gets no type
                        // topic.
                        if (scls.Trim().Length == 0)
                        {
                            continue;
                        }

                        // Structure keeps its own name set, separate from the one that equipment,
                        // supports and piping share.
                        if (ed.IsStructural)
                        {
                            if (this._typesStructure.Add(scls))
                            {
                                Topic et = new Topic();
                                et.Name = scls;
                                et.ID = ed.ID;
                                et.IsChecked = true;
                                this._typesTopicStructure.Add(et);
                            }
                        }
                        else if (this._types.Add(scls))
                        {
                            Topic et = new Topic();
                            et.Name = scls;
                            et.ID = ed.ID;
                            et.IsChecked = true;

                            // Equipment and instruments share one tab.
                            if (ed._ExportedEntityType == ExportedEntityType.Equipment || ed._ExportedEntityType == ExportedEntityType.Instrument)
                            {
                                this._typesTopicEquipment.Add(et);
                            }
                            else if (ed._ExportedEntityType == ExportedEntityType.PipeSupport)
                            {
                                this._typesTopicSupport.Add(et);
                            }
                            else
                            {
                                // Every other non-structural class goes to Piping.
                                this._typesTopic.Add(et);
                            }

                        }
                    }

                }

                // The type list starts on the Piping topics; ListCurrentData later swaps in the
                // current tab's list.
                this.TypeComboBox.ItemsSource = null;

                this.TypeComboBox.ItemsSource = this._typesTopic;

                this.TypeComboBox.SelectedIndex = 0;

                this._lineNumbersTopic = this._lineNumbersTopic.OrderBy(et => et.Name).ToList<Topic>();
                this.LineNumberComboBox.ItemsSource = null;
                this.LineNumberComboBox.ItemsSource = this._lineNumbersTopic;
                // The first line number is preselected.
                this.LineNumberComboBox.SelectedIndex = 0;
                // Line number checks apply from here on.
                bStarted = false;




                // true is passed but ListFilteredEntities does not use its argument.
                this.ListFilteredEntities(true);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Relists the current tab from its type and line number checks, marks that tab's cache as
        /// filled, and then rebinds the view.
        /// </summary>
        private void ListFilteredEntities(bool bSetLn)
        {


            // Null when no project was open at the last refresh.
            if (_AllFamilyInstances == null)
            {
                return;
            }
            if (CompListTabCtrl == null)
            {
                return;
            }

            try
            {
                // Only the current tab's list is emptied.
                ClearArrays();

                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    ListPiping();

                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {


                    ListStructures();

                }

                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    ListEquipments();
                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    ListSupports();
                }

                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    ListAcadEnts();
                }

                // Marks the tab's cache as filled once its first listing is done.
                SetOtherValues();
            }
            catch
            {

            }


            // Rebinds even when listing threw.
            ListCurrentData();


        }

        /// <summary>
        /// Registers ed's line number in its group's list. The same Topic object goes into both the
        /// shown list and the All list, so a check set in one shows in the other until the shown
        /// list is rebuilt with copies.
        /// </summary>
        private void SetAllLineNumbers(ExportEntity ed)
        {
            // Entities without a line number add no topic.
            if (ed.Level.Trim().Length == 0)
            {
                return;
            }
            if (ed._ExportedEntityType == ExportedEntityType.Equipment || ed._ExportedEntityType == ExportedEntityType.Instrument)
            {
                // Equipment and instruments share one line number group.
                if (this._linenumbers_Equipment.Add(ed.Level))
                {
                    Topic tp = new Topic();
                    tp.Name = ed.Level;
                    tp.IsChecked = true;
                    this._lineNumbersTopic_Equipment.Add(tp);
                    this._lineNumbersTopicAll_Equipment.Add(tp);
                }
            }
            else if (ed._ExportedEntityType == ExportedEntityType.PipeSupport)
            {
                if (this._linenumbers_Support.Add(ed.Level))
                {
                    Topic tp = new Topic();
                    tp.Name = ed.Level;
                    tp.IsChecked = true;
                    this._lineNumbersTopic_Support.Add(tp);
                    this._lineNumbersTopicAll_Support.Add(tp);
                }
            }
            else if (this._linenumbers.Add(ed.Level))
            {
                Topic tp = new Topic();
                tp.Name = ed.Level;
                tp.IsChecked = true;
                this._lineNumbersTopic.Add(tp);
                this._lineNumbersTopicAll.Add(tp);
            }
        }

        /// <summary>
        /// Empties only the current tab's shown list, in place, before that tab is listed again.
        /// </summary>
        private void ClearArrays()
        {
            if (CompListTabCtrl.SelectedIndex == 0)
            {
                _DisplayedfamilyData.Clear();
            }
            else if (CompListTabCtrl.SelectedIndex == 1)
            {
                DisplayedfamilyData_Structure.Clear();
            }
            else if (CompListTabCtrl.SelectedIndex == 2)
            {
                DisplayedfamilyData_Equipment.Clear();
            }
            else if (CompListTabCtrl.SelectedIndex == 3)
            {
                DisplayedfamilyData_Support.Clear();
            }
            else if (CompListTabCtrl.SelectedIndex == 4)
            {
                DisplayedfamilyData_Acad.Clear();
            }
        }

        /// <summary>
        /// The first pass reads all entities. Later passes read the cache of rows that matched at
        /// least once. The cache is filled only until SetOtherValues sets bAllPipingSet, so it
        /// keeps the first pass's matches.
        /// </summary>
        private void ListPiping()
        {
            List<ExportEntity> ents;
            // An empty cache, even after a listing that matched nothing, sends the next listing
            // back to all entities.
            if (this._DisplayedfamilyDataAll.Count == 0)
            {
                ents = this._AllFamilyInstances;
            }
            else
            {
                ents = this._DisplayedfamilyDataAll;
            }

            foreach (ExportEntity ed in ents)
            {
                // IsMesh marks rows matched in this listing, and it is reset for every candidate.
                ed.IsMesh = false;
                foreach (Topic tp in this._typesTopic)
                {
                    if (tp.IsChecked == false)
                    {
                        continue;
                    }


                    // Types are first matched by DXF class through the topic's sample ID, then by
                    // class name. P3dConnector rows are also accepted by an AcPpConnector type.
                    if (ed.ID.ObjectClass.DxfName.Equals(tp.ID.ObjectClass.DxfName))
                    {
                        // Only Plant 3D entities qualify for Piping.
                        if (ed.IsPlant3d == false)
                        {
                            continue;
                        }



                        // LineNumberChecked returns false only until SetAllFamiliesData has built
                        // the line number lists and cleared bStarted; then unchecked numbers drop.
                        if (!LineNumberChecked(ed, 0))
                        {
                            continue;
                        }

                        if ((ed.PnPClass.ToUpper().Equals("P3DCONNECTOR") && tp.Name.ToUpper().Equals("ACPPCONNECTOR")) ||
                            (ed.PnPClass.ToUpper().Equals(tp.Name.ToUpper())))
                        {
                            ed.IsMesh = true;
                            if (this.bAllPipingSet == false)
                            {
                                _DisplayedfamilyDataAll.Add(ed);
                            }
                            _DisplayedfamilyData.Add(ed);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Same cache pattern as ListPiping, for Structure. A row must not be Plant 3D, must be of
        /// a structural entity type or flagged structural, and its PnPClass must equal a checked
        /// type name. No line number check applies.
        /// </summary>
        private void ListStructures()
        {
            List<ExportEntity> ents;
            if (this._DisplayedfamilyData_StructureAll.Count == 0)
            {
                ents = this._AllFamilyInstances;
            }
            else
            {
                ents = this._DisplayedfamilyData_StructureAll;
            }

            foreach (ExportEntity ed in ents)
            {
                ed.IsMesh = false;

                foreach (Topic tp in this._typesTopicStructure)
                {
                    if (!tp.IsChecked)
                        continue;



                    // Plant 3D piping entities never appear on the structure tab.
                    if (ed.IsPlant3d)
                    {
                        continue;
                    }

                    if (ed._ExportedEntityType == ExportedEntityType.PlntStructuralMember || ed._ExportedEntityType == ExportedEntityType.PlntFooting
                        || ed._ExportedEntityType == ExportedEntityType.PlntSteelEntity || ed._ExportedEntityType == ExportedEntityType.PlntPlate
                        || ed._ExportedEntityType == ExportedEntityType.StructureStep || ed._ExportedEntityType == ExportedEntityType.StructureGrid || ed.IsStructural)
                    {

                    }
                    else
                    {
                        continue;
                    }


                    // Exact, case-sensitive class match.
                    if (ed.PnPClass.Equals(tp.Name))
                    {
                        ed.IsMesh = true;

                        if (this.bAllStructSet == false)
                        {
                            _DisplayedfamilyData_StructureAll.Add(ed);
                        }
                        _DisplayedfamilyData_Structure.Add(ed);
                    }
                }
            }
        }

        /// <summary>
        /// Lists equipment and instruments whose class equals a checked type name and whose line
        /// number passes, with the same cache pattern.
        /// </summary>
        private void ListEquipments()
        {
            List<ExportEntity> ents;
            if (this._DisplayedfamilyData_EquipmentAll.Count == 0)
            {
                ents = this._AllFamilyInstances;
            }
            else
            {
                ents = this._DisplayedfamilyData_EquipmentAll;
            }


            foreach (ExportEntity ed in ents)
            {
                ed.IsMesh = false;
                foreach (Topic tp in this._typesTopicEquipment)
                {
                    if (!tp.IsChecked)
                        continue;
                    if (ed._ExportedEntityType == ExportedEntityType.Equipment || ed._ExportedEntityType == ExportedEntityType.Instrument)
                    {


                        // The line number is tested before the class.
                        if (!LineNumberChecked(ed, 2))
                        {
                            continue;
                        }



                        if (ed.PnPClass.Equals(tp.Name))
                        {
                            ed.IsMesh = true;
                            if (this.bAllEquipmentSet == false)
                            {
                                _DisplayedfamilyData_EquipmentAll.Add(ed);
                            }
                            _DisplayedfamilyData_Equipment.Add(ed);
                        }

                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }


        private void ListSupports()
        {
            // Same cache choice as the other tabs.
            List<ExportEntity> ents;
            if (this._DisplayedfamilyData_SupportAll.Count == 0)
            {
                ents = this._AllFamilyInstances;
            }
            else
            {
                ents = this._DisplayedfamilyData_SupportAll;
            }

            // A support is added once even when several checked types match, because bChecked is
            // tested after the type loop.
            foreach (ExportEntity ed in ents)
            {
                bool bChecked = false;
                ed.IsMesh = false;
                foreach (Topic tp in this._typesTopicSupport)
                {
                    if (!tp.IsChecked)
                        continue;
                    if (ed._ExportedEntityType == ExportedEntityType.PipeSupport)
                    {


                        if (ed.PnPClass.Equals(tp.Name))
                        {

                            // The line number is tested only after the class matches.
                            if (!LineNumberChecked(ed, 3))
                            {
                                continue;
                            }
                            ed.IsMesh = true;
                            bChecked = true;
                        }

                    }
                    else
                    {
                        continue;
                    }
                }
                if (bChecked)
                {
                    if (this.bAllSupportSet == false)
                    {
                        _DisplayedfamilyData_SupportAll.Add(ed);
                    }
                    _DisplayedfamilyData_Support.Add(ed);
                }


            }
        }

        /// <summary>
        /// Looks up the master topic for a line number and returns a copy. The copy starts with the
        /// master's check state, but later changes to it do not reach the master.
        /// </summary>
        private bool GetLineNumber(string sln, ref Topic tpln, int index)
        {
            if (index == 0)
            {
                foreach (Topic tp in this._lineNumbersTopicAll)
                {
                    // Exact, case-sensitive name match; the first master found is used.
                    if (tp.Name.Equals(sln))
                    {
                        tpln = new Topic(tp);
                        return true;
                    }
                }
                return false;
            }
            else if (index == 2)
            {
                foreach (Topic tp in this._lineNumbersTopicAll_Equipment)
                {
                    if (tp.Name.Equals(sln))
                    {
                        tpln = new Topic(tp);
                        return true;
                    }
                }
                return false;
            }
            else if (index == 3)
            {
                foreach (Topic tp in this._lineNumbersTopicAll_Support)
                {
                    if (tp.Name.Equals(sln))
                    {
                        tpln = new Topic(tp);
                        return true;
                    }
                }
                return false;
            }
            return false;


        }

        /// <summary>
        /// Unlike the other tabs, this reads the shown list, not the cache, and then appends to
        /// that same list. It relies on ClearArrays having emptied it first, so the first branch is
        /// always taken.
        /// </summary>
        private void ListAcadEnts()
        {
            List<ExportEntity> ents;
            if (this._DisplayedfamilyData_Acad.Count == 0)
            {
                ents = this._AllFamilyInstances;
            }
            else
            {
                ents = this._DisplayedfamilyData_Acad;
            }
            foreach (ExportEntity ed in ents)
            {
                ed.IsMesh = false;
                foreach (Topic tp in this._typesTopicAcad)
                {
                    // Plant 3D and structural entities never reach this tab.
                    if (ed.IsPlant3d)
                    {
                        continue;
                    }
                    if (ed.IsStructural)
                    {
                        continue;
                    }

                    if (tp.IsChecked == false)
                        continue;
                    // The match is on the display name, ignoring case, not on PnPClass.
                    if (tp.Name.ToUpper().Equals(ed.DisplayName.ToUpper()))
                    {


                        ed.IsMesh = true;
                        if (this.bAllAcadSet == false)
                        {
                            _DisplayedfamilyData_AcadAll.Add(ed);
                        }
                        _DisplayedfamilyData_Acad.Add(ed);
                    }

                }
            }
        }



        /// <summary>
        /// Marks the current tab's cache as filled, so later listings read from the cache and no
        /// longer add to it.
        /// </summary>
        private void SetOtherValues()
        {
            var blnn = this.LineNumberComboBox.ItemsSource;
            if (CompListTabCtrl.SelectedIndex == 0)
            {
                bAllPipingSet = true;
            }
            else if (CompListTabCtrl.SelectedIndex == 1)
            {
                bAllStructSet = true;
            }
            else if (CompListTabCtrl.SelectedIndex == 2)
            {
                bAllEquipmentSet = true;
            }
            else if (CompListTabCtrl.SelectedIndex == 3)
            {
                bAllSupportSet = true;
            }
            else if (CompListTabCtrl.SelectedIndex == 4)
            {
                bAllAcadSet = true;
            }
        }

        /// <summary>
        /// Sorts the current tab by name, rebinds it and its type list, and shows "&lt;shown&gt; of
        /// &lt;total loaded&gt;". The total counts every loaded entity, not just those for this
        /// tab.
        /// </summary>
        private void ListCurrentData()
        {
            if (CompListTabCtrl == null)
            {
                return;
            }
            try
            {

                if (CompListTabCtrl.SelectedIndex == 0)
                {
                    // ItemsSource is cleared before the list is replaced by a sorted copy, then
                    // set to that copy.
                    this.FilterListView.ItemsSource = null;
                    // OrderBy makes a new list, so the field now points elsewhere. The property
                    // setter is bypassed and raises nothing.
                    this._DisplayedfamilyData = this._DisplayedfamilyData.OrderBy(el => el.DisplayName).ToList<ExportEntity>();


                    this.FilterListView.ItemsSource = this._DisplayedfamilyData;
                    this.TypeComboBox.ItemsSource = null;
                    // The type list follows the tab shown.
                    this.TypeComboBox.ItemsSource = this._typesTopic;
                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {
                    this.FilterListView_Structue.ItemsSource = null;
                    this._DisplayedfamilyData_Structure = this._DisplayedfamilyData_Structure.OrderBy(el => el.DisplayName).ToList<ExportEntity>();


                    this.FilterListView_Structue.ItemsSource = this._DisplayedfamilyData_Structure;
                    this.TypeComboBox.ItemsSource = null;
                    this.TypeComboBox.ItemsSource = this._typesTopicStructure;
                }

                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    this.FilterListView_Equipment.ItemsSource = null;
                    this._DisplayedfamilyData_Equipment = this._DisplayedfamilyData_Equipment.OrderBy(el => el.DisplayName).ToList<ExportEntity>();


                    this.FilterListView_Equipment.ItemsSource = this._DisplayedfamilyData_Equipment;
                    this.TypeComboBox.ItemsSource = null;
                    this.TypeComboBox.ItemsSource = this._typesTopicEquipment;

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {

                    this.FilterListView_Support.ItemsSource = null;
                    this._DisplayedfamilyData_Support = this._DisplayedfamilyData_Support.OrderBy(el => el.DisplayName).ToList<ExportEntity>();


                    this.FilterListView_Support.ItemsSource = this._DisplayedfamilyData_Support;
                    this.TypeComboBox.ItemsSource = null;
                    this.TypeComboBox.ItemsSource = this._typesTopicSupport;
                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    this.FilterListView_Acad.ItemsSource = null;
                    this._DisplayedfamilyData_Acad = this._DisplayedfamilyData_Acad.OrderBy(el => el.DisplayName).ToList<ExportEntity>();


                    this.FilterListView_Acad.ItemsSource = this._DisplayedfamilyData_Acad;
                    this.TypeComboBox.ItemsSource = null;
                    this.TypeComboBox.ItemsSource = this._typesTopicAcad;
                }
                if (CompListTabCtrl.SelectedIndex == 0)
                {

                    // Example text: "12 of 340".
                    this.NumberObjects.Text = Convert.ToString(this._DisplayedfamilyData.Count) + " of " + this._AllFamilyInstances.Count;
                }
                else if (CompListTabCtrl.SelectedIndex == 1)
                {

                    this.NumberObjects.Text = Convert.ToString(this._DisplayedfamilyData_Structure.Count) + " of " + this._AllFamilyInstances.Count;
                }


                else if (CompListTabCtrl.SelectedIndex == 2)
                {

                    this.NumberObjects.Text = Convert.ToString(this._DisplayedfamilyData_Equipment.Count) + " of " + this._AllFamilyInstances.Count;
                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {
                    this.NumberObjects.Text = Convert.ToString(this._DisplayedfamilyData_Support.Count) + " of " + this._AllFamilyInstances.Count;

                }
                else if (CompListTabCtrl.SelectedIndex == 4)
                {
                    this.NumberObjects.Text = Convert.ToString(this._DisplayedfamilyData_Acad.Count) + " of " + this._AllFamilyInstances.Count;

                }

                this.IsFilterOn = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Filters the line number list as the text changes. Trimming means leading and trailing
        /// spaces are ignored.
        /// </summary>
        private void FilterBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {

                // Reads FilterBoxLN, the box for the line number filter, not FilterBox.
                string ss = this.FilterBoxLN.Text.ToUpper().Trim();
                ApplyFilterLineNumber(ss);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns whether ed passes the line number filter. An entity without a line number always
        /// passes, and tabs without line number lists pass everything.
        /// </summary>
        private bool LineNumberChecked(ExportEntity ed, int index)
        {
            if (bStarted)
            {
                return false;
            }
            if (ed.Level.Trim().Length == 0)
            {
                return true;
            }

            // Picks the shown line number list of the tab.
            List<Topic> tpcs = null;
            if (index == 0)
            {
                tpcs = _lineNumbersTopic;
            }
            else if (index == 2)
            {
                tpcs = _lineNumbersTopic_Equipment;
            }

            else if (index == 3)
            {
                tpcs = _lineNumbersTopic_Support;
            }

            else
            {
                return true;
            }
            foreach (Topic tp in tpcs)
            {
                if (tp.IsChecked == false)
                {
                    continue;
                }
                // Exact, case-sensitive match, and only checked topics count.
                if (tp.Name.Equals(ed.Level))
                {
                    return true;
                }
            }
            // A line number missing from the shown list, for example one hidden by the line number
            // filter, fails.
            return false;
        }

        private void LNCheckBox_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // During a check-all or uncheck-all, each Topic change would fire this handler.
                // The flag suppresses those calls so the list is rebuilt only once at the end.
                if (bCheckedAll)
                {
                    return;
                }
                ListFilteredEntities(false);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Same as LNCheckBox_Checked, for an unchecked box.
        /// </summary>
        private void LNCheckBox_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {

            try
            {
                if (bCheckedAll)
                {
                    return;
                }
                ListFilteredEntities(false);
            }
            catch
            {

            }
        }

        private bool bCheckedAll = false;
        /// <summary>
        /// The flag is raised before the loop and lowered after the single relist. If an exception
        /// is thrown, it stays raised and item checkboxes stop relisting.
        /// </summary>
        private void LineCheckAll_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                bCheckedAll = true;
                if (CompListTabCtrl.SelectedIndex == 0)
                {


                    // Each change may fire LNCheckBox_Unchecked, which returns because the flag is
                    // raised.
                    foreach (Topic tp in this._lineNumbersTopic)
                    {
                        tp.IsChecked = false;
                    }
                    // One listing after all the changes.
                    ListFilteredEntities(false);
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {
                    foreach (Topic tp in this._lineNumbersTopic_Equipment)
                    {
                        tp.IsChecked = false;
                    }
                    ListFilteredEntities(false);

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {

                    foreach (Topic tp in this._lineNumbersTopic_Support)
                    {
                        tp.IsChecked = false;
                    }
                    ListFilteredEntities(false);
                }
                // Lowered after the listing, so single checks list again from here on.
                bCheckedAll = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Lists again on each single check change; unlike the line number boxes, it has no
        /// check-all guard.
        /// </summary>
        private void CheckBox_Unchecked_1(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                ListFilteredEntities(false);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as CheckBox_Unchecked_1, for a checked box.
        /// </summary>
        private void CheckBox_Checked_2(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {

                ListFilteredEntities(false);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same as LineCheckAll_Unchecked, but it checks every topic, and it returns early when the
        /// tab control is not yet assigned.
        /// </summary>
        private void LineCheckAll_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (CompListTabCtrl == null)
                {
                    return;
                }
                // Raised before the loop, so single-box handlers stay quiet.
                bCheckedAll = true;
                if (CompListTabCtrl.SelectedIndex == 0)
                {

                    foreach (Topic tp in this._lineNumbersTopic)
                    {
                        tp.IsChecked = true;
                    }
                    ListFilteredEntities(false);
                }
                else if (CompListTabCtrl.SelectedIndex == 2)
                {

                    foreach (Topic tp in this._lineNumbersTopic_Equipment)
                    {
                        tp.IsChecked = true;
                    }
                    ListFilteredEntities(false);

                }

                else if (CompListTabCtrl.SelectedIndex == 3)
                {

                    foreach (Topic tp in this._lineNumbersTopic_Support)
                    {
                        tp.IsChecked = true;
                    }
                    ListFilteredEntities(false);
                }
                bCheckedAll = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Writes each line number's entities to &lt;folder&gt;\&lt;name&gt;.dwg and records
        /// "&lt;path&gt;=&lt;line number&gt;" in ExportDataFile.txt so a later import can restore
        /// the numbers. allcol[i] is taken to belong to exportedLNs[i].
        /// </summary>
        private void ExportSelectedLineNumbers(List<ObjectIdCollection> allcol)
        {


            if (allcol.Count > 0)
            {

                // Existing entries are read back in, so the rewritten file keeps earlier exports.
                this.drawingExportedDataFile.Clear();
                string sfl = Path.Combine(sImportFolder, "ExportDataFile.txt");
                if (File.Exists(sfl))
                {
                    foreach (string st in File.ReadAllLines(sfl))
                    {
                        this.drawingExportedDataFile.Add(st);
                    }
                }

                List<string> snewfiles = new List<string>();

                int i = 0;
                // Number of line numbers to export, used in the meter text and range.
                int ii = this.exportedLNs.Count;
                GeneralUtils.acedSetStatusBarProgressMeter("Exporting to " + ii + " Drawings", 0, this.exportedLNs.Count);
                foreach (string s in this.exportedLNs)
                {
                    try
                    {

                        GeneralUtils.acedSetStatusBarProgressMeterPos(i);
                        // The quote-stripped result is replaced on the next line, which splits the
                        // raw name again. Only invalid path characters and "/" are removed from
                        // the file name.
                        string snew = s.Replace("\"", "");

                        snew = string.Join("", s.Split(Path.GetInvalidPathChars()));
                        snew = snew.Replace("/", "");

                        // Line number "6-P/101" gives "6-P101.dwg" in the folder.
                        string filename = System.IO.Path.Combine(sImportFolder, snew + ".dwg");

                        if (System.IO.File.Exists(filename))
                        {
                            // The user decides per file. Declining, or a failed delete, skips that
                            // line number but still advances i so later names keep their
                            // collection.
                            bool bres = GeneralUtils.MessageAsk("Drawing :" + filename + " already exists. Do you want to overwrite it?");

                            if (bres == true)
                            {
                                try
                                {
                                    System.IO.File.Delete(filename);
                                }
                                catch (Exception erx)
                                {
                                    GeneralUtils.DisplayMessage(erx.Message);
                                    i = i + 1;
                                    continue;

                                }
                            }
                            else
                            {
                                i = i + 1;
                                continue;
                            }
                        }

                        // A declined or failed delete has already moved on, so here the file is
                        // either new or just deleted.
                        if (!System.IO.File.Exists(filename))
                        {
                            snewfiles.Add(filename);

                            // allcol[i] must belong to this name; i also advances on every skip to
                            // keep the pairing.
                            this.ExportDrawing(allcol[i], filename);
                            // The entry pairs the full path with the raw line number, for example
                            // "<folder>\L1.dwg=L1".
                            this.drawingExportedDataFile.Add(filename + "=" + s);


                            // The data file is rewritten after every drawing, so an interrupted
                            // run still records the files written so far. The HashSet prevents
                            // duplicate entries.
                            File.WriteAllLines(sfl, drawingExportedDataFile);
                        }
                    }
                    catch
                    { }
                    // Advances for every name that is not skipped.
                    i = i + 1;
                }
                GeneralUtils.acedRestoreStatusBar();



                // Only files present on disk count as exported. ExportDrawing's return value is
                // not checked.
                foreach (string s in snewfiles)
                {
                    if (System.IO.File.Exists(s))
                    {
                        this.drawingExported.Add(s);
                    }
                }
                if (this.drawingExported.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No drawings have been exported");
                    return;
                }

                string str = "";
                foreach (string s in this.drawingExported)
                {
                    str = str + s + "\n";
                }



                // Lists each exported path on its own line.
                GeneralUtils.DisplayMessage("The following drawings have been exported\n" + str);
                return;

            }

            // Reached only when the collection list is empty.
            GeneralUtils.DisplayMessage("No components found with selected line number tags");




        }


    }
}
