/*
 * Dockable Revit pane that lists the model's elements as rows and runs view, color, transparency,
 * flip, delete, replace and modify commands on the rows the user selects. RefreshPallete stores
 * the document and builds the master list through GetAllFamilyInstances, SetAllFamiliesData and
 * SetMaterialData. UpdateModifyFilter and SetFilter then narrow that list into the displayed
 * collection that FilterListView shows. A right click rebuilds a context menu whose entries depend
 * on the category of the clicked row, and each command first turns the selected rows into Revit
 * elements with SetSelectedFilterItems. The model itself is changed elsewhere: handlers write
 * their parameters into LINKo7CurrentGlobalVars._savedState and raise an external event through
 * MakeRequest, and WakeUp refreshes the list after a delete or replace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Interop;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;
using FenveLor.HelperClasses;
using FenveLor.ViewModels;
using FenveLor.Models;
using System.Windows.Controls.Primitives;
using Color = Autodesk.Revit.DB.Color;
using FenveLor.Events;
using FenveLor.Views;

#region Namespace Declarations
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
#endregion

namespace FenveLor.Views
{
    public partial class ModifyView : Page, IDockablePaneProvider, INotifyPropertyChanged
    {
        /// <summary>
        /// Collection the list shows. The constructor creates it, and later filtering either
        /// refills it in place or replaces it with a new instance.
        /// </summary>
        public ObservableCollection<FamilyInstancedata> _DisplayedfamilyData
        {
            get;
            private set;
        }
        FilterType _FilterType;
        /// <summary>
        /// Fixed identifier of this dockable pane. Revit finds the pane by this id, so registration
        /// and any later lookup must use the same value.
        /// </summary>
        public static DockablePaneId PaneId = new DockablePaneId(new Guid("{9054A868-938C-4366-B6BC-E0CA85562576}"));

        #region Field variables
        
        private HashSet<Autodesk.Revit.DB.Grid> _FrameGridsX = new HashSet<Autodesk.Revit.DB.Grid>();
        private HashSet<Autodesk.Revit.DB.Grid> _FrameGridsY = new HashSet<Autodesk.Revit.DB.Grid>();
        private List<double> FloorHeights = new List<double>();
        private List<Level> _levels = new List<Level>();

        /// <summary>
        /// Docking values that SetInitialDockingParameters stores for SetupDockablePane. The four
        /// coordinates only matter when the position is Floating.
        /// </summary>
        private DockPosition m_position = DockPosition.Left;

        private int m_left = 1;
        private int m_right = 10;
        private int m_top = 1;
        private int m_bottom = 10;
        private string _sFolder = "";
        
        #endregion
        
        #region Properties
        /// <summary>
        /// Must run before Revit calls SetupDockablePane, since that method reads these fields when
        /// the pane is registered.
        /// </summary>
        public void SetInitialDockingParameters(int left, int right, int top, int bottom, DockPosition position)
        {
            // Set up initial docking position parameters (left, top, etc.)...
            // Backup the position to use for set up.
            m_position = position;
            m_left = left; m_right = right; m_top = top; m_bottom = bottom;
        }
        /// <summary>
        /// Built-in category of the element behind the row last resolved by SetSelectedItem. The
        /// Is* tests, and therefore the Modify submenu, depend on it. It starts as INVALID.
        /// </summary>
        BuiltInCategory _CurCategory = BuiltInCategory.INVALID;
        #endregion

        #region class variables
 
        /// <summary>
        /// ElementData records produced by GetAllFamilyInstances during the last
        /// SetAllFamiliesData.
        /// </summary>
        List<ElementData> _AllFamilyInstances = new List<ElementData>();
 
        /// <summary>
        /// Master list of rows, one per ElementData, sorted by Name. Every filter and search starts
        /// from it, and rows are matched against it by Eid or by _Guid.
        /// </summary>
        List<FamilyInstancedata> _AllfamilyData = new List<FamilyInstancedata>();

        /// <summary>
        /// Rows whose elements still existed when SetSelectedFilterItems last ran. After a replace,
        /// SetCurrentFamilyList rebuilds exactly these rows.
        /// </summary>
        List<FamilyInstancedata> _SelectedfamilyData = new List<FamilyInstancedata>();

        IList<string> LocalGroupDesc = new List<string>();

        #endregion
        /// <summary>
        /// The external event and handler are kept so that every command can queue work through
        /// MakeRequest. The displayed collection is created here so that bindings have a non-null
        /// source before the first refresh.
        /// </summary>
        public ModifyView(ExternalEvent exEvent, RequestHandler handler)
        {
            InitializeComponent();
            // Data bindings on the page resolve against this instance, so DisplayedfamilyData and
            // the other public members can be reached from the markup.
            DataContext = this;
            // The refresh caption is fixed text, while the captions set after it go through
            // LINKo7GV.Translate.
            RefreshButton.Content = "Refresh";
            a1.Content = LINKo7GV.Translate("Auto");
            txt1.Text = LINKo7GV.Translate("Search");
            n1.Header = LINKo7GV.Translate("Name");
            n2.Header = LINKo7GV.Translate("Type");
            n3.Header = LINKo7GV.Translate("Level");
            n4.Header = LINKo7GV.Translate("User data");
            m_ExEvent = exEvent;
            m_Handler = handler;
            _DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
        }
        /// <summary>
        /// Setting this property raises PropertyChanged. The methods below, however, replace the
        /// collection through _DisplayedfamilyData, which raises nothing, so those methods reset
        /// FilterListView.ItemsSource themselves to make the list show the new collection.
        /// </summary>
        public ObservableCollection<FamilyInstancedata> DisplayedfamilyData
        {
            get { return _DisplayedfamilyData;}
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
        private void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        /// <summary>
        /// Revit calls this when the pane is registered. The pane starts hidden and docked on the
        /// left whatever m_position holds. m_position only decides whether a floating rectangle is
        /// also set from the stored coordinates, for example left 1, top 1, right 10, bottom 10
        /// with the defaults.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.VisibleByDefault = false;
            data.FrameworkElement = this as FrameworkElement;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Left;

            if (m_position == DockPosition.Floating)
            {
                data.InitialState.SetFloatingRectangle(new Autodesk.Revit.DB.Rectangle(m_left, m_top, m_right, m_bottom));
            }
        }
        #region Event Functions
        void Page_Loaded(object sender, RoutedEventArgs e)
        {
           
        } 
        #endregion

        /// <summary>
        /// ReplaceCMD sets this flag and Deletem_Click sets _bDeleteMode. WakeUp reads both to
        /// decide whether to call RefreshPartial and then clears them, and a right click clears
        /// them before it builds a new menu.
        /// </summary>
        public bool _bReplaceMode = false;
        private ExternalEvent m_ExEvent;
        private RequestHandler m_Handler;
        private bool _bDeleteMode;
        private bool _ShowIFCOnly = false;
        /// <summary>
        /// When true, every text change in FilterBox reruns SetFilter; otherwise the search runs
        /// only on Return.
        /// </summary>
        private bool _bAutoMode = false;
        private bool bTansparent;
        private int _DescriptionIndex = 0;
        private FamilyInstancedata _SelectedElement = null;

        #region Commands
        private void EnableCommands(bool status)
        {
        }
        private void DozeOff()
        {
            EnableCommands(false);
        }
        /// <summary>
        /// Stores the request in the handler and raises the external event. The handler runs later,
        /// when Revit grants API access, so every value it needs must already be in _savedState
        /// before this call, as each caller here arranges.
        /// </summary>
        private void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
            DozeOff();
        }
        #endregion
        Document _doc = null;
        /// <summary>
        /// The ids are kept in _savedState as well as being made Revit's current selection, so
        /// later requests can read the same list.
        /// </summary>
        void HighLightElements(List<ElementId> elementIds)
        {
            LINKo7CurrentGlobalVars._savedState.m_SeclectedIds = elementIds;
            LINKo7CurrentGlobalVars.m_UIDocument.Selection.SetElementIds(elementIds);
        }
        /// <summary>
        /// Resolves the selected rows to elements, which also brings in truss member elements, and
        /// makes them Revit's selection. Null entries are skipped.
        /// </summary>
        void HighlightElementOnScreen()
        {
            try
            {
                SetSelectedFilterItems(true);
                List<ElementId> ids = new List<ElementId>();
                foreach(Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    if (ele == null) continue;
                    ids.Add(ele.Id);
                }
                HighLightElements(ids);
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 86: " + ex.Message);
            }
        }
        /// <summary>
        /// Resolves the selected rows, records VisibilityMode 4 and asks Revit to show the
        /// elements, which zooms the active view to them. The selection is set only when at least
        /// one element was found, so an empty list leaves both the view and the selection
        /// unchanged.
        /// </summary>
        void Zoom()
        {
            try
            {
                SetSelectedFilterItems(true);
                LINKo7CurrentGlobalVars._savedState.VisibilityMode = 4;
                List<ElementId> ids = new List<ElementId>();
                foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    ids.Add(ele.Id);
                }
                if (ids.Count > 0)
                {
                    LINKo7CurrentGlobalVars.m_UIDocument.ShowElements(ids);
                    HighLightElements(ids);
                }
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 13: " + ex.Message);
            }
        }
        private void Zoommmnu_Click(object sender, RoutedEventArgs e)
        {
            Zoom();
        }
        /// <summary>
        /// Marks as selected the row whose Eid equals the id stored in _savedState, then clears
        /// that id so each stored id is used once. Every row is unselected first. When no row
        /// matches, the id stays set and all rows end up unselected.
        /// </summary>
        public void HighlightElement()
        {
            try
            {
                if(LINKo7CurrentGlobalVars._savedState.m_SeclectedId != null)
                {
                    foreach(FamilyInstancedata fid in _AllfamilyData)
                    {
                        fid.IsSelected = false;
                    }
                    foreach(FamilyInstancedata fid in _AllfamilyData)
                    {
                        if (fid.Eid.Equals(LINKo7CurrentGlobalVars._savedState.m_SeclectedId))
                        {
                            fid.IsSelected = true;
                            LINKo7CurrentGlobalVars._savedState.m_SeclectedId = null;
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 87: " + ex.Message);
            }
        }
        /// <summary>
        /// Takes the ListView's first selected index, which indexes DisplayedfamilyData, and from
        /// that row fills m_SelectedObjects with one element, sets _CurCategory from its category
        /// and remembers the row in _SelectedElement. No selection (-1) or an index past the end
        /// returns without changes.
        /// </summary>
        void SetSelectedItem()
        {
            try
            {
                int index = FilterListView.SelectedIndex;
                if (index < 0) return;
                if (DisplayedfamilyData.Count <= index) return;
                FamilyInstancedata fd = DisplayedfamilyData[index];
                if (fd != null)
                {
                    LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                    // The row is remembered even when its element has been deleted. In that case
                    // m_SelectedObjects stays empty and _CurCategory keeps its previous value.
                    Element ele = _doc.GetElement(fd.Eid);
                    if(ele != null)
                    {
                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                        _CurCategory = (BuiltInCategory)ele.Category.Id.IntegerValue;
                    }
                    _SelectedElement = fd;
                }
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 88: " + ex.Message);
            }
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _bAutoMode = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _bAutoMode = false;
        }
        /// <summary>
        /// VisibilityMode 1 is the hide case of the ViewSelectedElements request; the isolate, show
        /// and show-all handlers below set 0, 2 and 3.
        /// </summary>
        void FilterHide()
        {
            try
            {
                SetSelectedFilterItems(true);
                LINKo7CurrentGlobalVars._savedState.VisibilityMode = 1;
                MakeRequest(RequestId.ViewSelectedElements);
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 89: " + ex.Message);
            }
        }
        /// <summary>
        /// Each Is* test compares only _CurCategory, so it describes the right-clicked row and not
        /// every selected row.
        /// </summary>
        bool IsColumn()
        {
            return _CurCategory == BuiltInCategory.OST_StructuralColumns || _CurCategory == BuiltInCategory.OST_Columns;
        }
        bool IsBeam()
        {
            return _CurCategory == BuiltInCategory.OST_StructuralFraming;
        }
        bool IsWall()
        {
            return _CurCategory == BuiltInCategory.OST_Walls;
        }
        bool IsDoor()
        {
            return _CurCategory == BuiltInCategory.OST_Doors;
        }
        bool IsWindow()
        {
            return _CurCategory == BuiltInCategory.OST_Windows;
        }
        bool IsFooting()
        {
            return _CurCategory == BuiltInCategory.OST_StructuralFoundation;
        }
        bool IsStair()
        {
            return _CurCategory == BuiltInCategory.OST_Stairs;
        }
        bool IsRailing()
        {
            return _CurCategory == BuiltInCategory.OST_StairsRailing || _CurCategory == BuiltInCategory.OST_Railings;
        }
        bool IsFloor()
        {
            return _CurCategory == BuiltInCategory.OST_Floors;
        }
        bool IsRoof()
        {
            return _CurCategory == BuiltInCategory.OST_Roofs;
        }
        /// <summary>
        /// Adds the Modify submenu only when one element is selected or all selected elements share
        /// a category name, and the right-clicked row's FamilyType is not one of the MEP category
        /// names listed. For example, two walls and one door give two category names, so there is
        /// no Modify entry.
        /// </summary>
        void AddModifyMenuItem(ref ContextMenu menu)
        {
            try
            {
                SetSelectedFilterItems(true);
                bool msgShow = false;
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count == 1)
                    msgShow = true;
                else
                {
                    HashSet<string> cats = new HashSet<string>();
                    foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                    {
                        if (ele != null)
                        {
                            cats.Add(ele.Category.Name);
                        }
                    }
                    if (cats.Count == 1) msgShow = true;
                }
                // FamilyType holds BuiltInCategory.ToString() as set in SetMaterialData, which is
                // why it is compared with text such as OST_Ducts.
                if (msgShow && _SelectedElement != null && _SelectedElement.FamilyType != "OST_Ceilings" && _SelectedElement.FamilyType != "OST_PipeAccessory" && _SelectedElement.FamilyType != "OST_PipeFitting" && _SelectedElement.FamilyType != "OST_DuctFittings" && _SelectedElement.FamilyType != "OST_FlexDucts" && _SelectedElement.FamilyType != "OST_DuctFitting" && _SelectedElement.FamilyType != "OST_Ducts" && _SelectedElement.FamilyType != "OST_DuctTerminal" && _SelectedElement.FamilyType != "OST_MechanicalEquipment" && _SelectedElement.FamilyType != "OST_Conduit" && _SelectedElement.FamilyType != "OST_DuctCurves" && _SelectedElement.FamilyType != "OST_PipeCurves")
                {
                    MenuItem mi = new MenuItem();
                    mi.Header = LINKo7GV.Translate("Modify");
                    menu.Items.Add(mi);
                    AddModifyMenus(ref mi);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 90: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the submenu for the category in _CurCategory; only the first matching branch
        /// runs. Each click handler only writes an ElementModifyMode and calls ApplyUpdate, so
        /// branches can share handlers: walls use OffsetZBeam_Click and stairs use
        /// OffsetYFoot_Click.
        /// </summary>
        void AddModifyMenus(ref MenuItem menu)
        {

            if (IsRoof() || IsFloor())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Offset");
                mi.Click += OffsetZFloor_Click;
                menu.Items.Add(mi);
            }
            else if (IsColumn())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Rotation Angle");
                mi.Click += AngleColumn_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("X Offset");
                mi.Click += OffsetXColumn_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Y Offset");
                mi.Click += OffsetYColumn_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Offset");
                mi.Click += OffsetZColumn_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Height");
                mi.Click += HeightColumn_Click;
                menu.Items.Add(mi);
            }
            else if (IsBeam())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Beta Angle");
                mi.Click += AngleBeam_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("X Offset");
                mi.Click += OffsetXBeam_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Y Offset");
                mi.Click += OffsetYBeam_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Offset");
                mi.Click += OffsetZBeam_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Length");
                mi.Click += LengthBeam_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Justification");
                mi.Click += ZJust_Click;
                menu.Items.Add(mi);
            }
            else if (IsWall())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("X Offset");
                mi.Click += OffsetXWall_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Y Offset");
                mi.Click += OffsetYWall_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Offset");
                mi.Click += OffsetZBeam_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Length");
                mi.Click += LengthWall_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Height");
                mi.Click += HeightWall_Click;
                menu.Items.Add(mi);
            }
            else if (IsDoor() || IsWindow())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("X Offset");
                mi.Click += OffsetXDoor_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Offset");
                mi.Click += OffsetZDoor_Click;
                menu.Items.Add(mi);
            }
            else if (IsFooting())
            {
                // Foundation slabs and bearing footings get only the Z Offset entry; other
                // footings also get rotation and X and Y offsets.
                if (!(LINKo7CurrentGlobalVars._savedState.IsFoundationSlab || LINKo7CurrentGlobalVars._savedState.IsBearingFooting))
                {
                    MenuItem mi = new MenuItem();
                    mi.Header = LINKo7GV.Translate("Rotation Angle");
                    mi.Click += AngleFoot_Click;
                    menu.Items.Add(mi);
                    mi = new MenuItem();
                    mi.Header = LINKo7GV.Translate("X Offset");
                    mi.Click += OffsetXFoot_Click;
                    menu.Items.Add(mi);
                    mi = new MenuItem();
                    mi.Header = LINKo7GV.Translate("Y Offset");
                    mi.Click += OffsetYFoot_Click;
                    menu.Items.Add(mi);
                }
                MenuItem mi1 = new MenuItem();
                mi1.Header = LINKo7GV.Translate("Z Offset");
                mi1.Click += OffsetZFoot_Click;
                menu.Items.Add(mi1);
            }
            else if (IsRailing())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Z Offset");
                mi.Click += OffsetZFootRailing_Click;
                menu.Items.Add(mi);
            }
            else if (IsStair())
            {
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("X Offset");
                mi.Click += OffsetXStair_Click;
                menu.Items.Add(mi);
                mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Y Offset");
                mi.Click += OffsetYFoot_Click;
                menu.Items.Add(mi);
            }
        }
        /// <summary>
        /// This handler and the ones below record which dimension ModifyElementView should edit,
        /// then open it. ApplyUpdate works on m_SelectedObjects as it was filled when the menu was
        /// built.
        /// </summary>
        private void OffsetZFootRailing_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        /// <summary>
        /// Offers Flip only when every selected object is a wall, door or window. cnt counts those
        /// categories and sel counts all objects, so three walls and a floor give cnt 3 and sel 4,
        /// and no Flip. An empty selection returns early.
        /// </summary>
        void AddFlipMenuItem(ref ContextMenu menu)
        {
            try
            {
                if (!SetSelectedFilterItems(true)) return;
                int cnt = 0;
                int sel = LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count;
                foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    if (ele == null) continue;
                    BuiltInCategory cat = (BuiltInCategory)ele.Category.Id.IntegerValue;
                    if (cat == BuiltInCategory.OST_Walls || cat == BuiltInCategory.OST_Doors || cat == BuiltInCategory.OST_Windows)
                        cnt++;
                }
                if (cnt == sel && cnt > 0)
                {
                    MenuItem mi = new MenuItem();
                    mi.Header = LINKo7GV.Translate("Flip");
                    mi.Click += Flipm_Click;
                    menu.Items.Add(mi);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 91: " + ex.Message);
            }
        }
        /// <summary>
        /// The selection is rebuilt from the rows at click time, so any change of list selection
        /// after the menu opened is taken into account.
        /// </summary>
        void Flipm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelectedFilterItems(true);
                MakeRequest(RequestId.FlipWalls);
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 92: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds eleven fixed transparency entries from 0% to 95%. Each click handler stores the
        /// matching integer in _savedState.Transparency before raising the Tranceperancy request;
        /// the last entry is labelled 95% and stores 95.
        /// </summary>
        void AddTransparencyMenuItem(ref ContextMenu menu)
        {
            MenuItem mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Transparency");
            menu.Items.Add(mi);
            MenuItem mnusvr = new MenuItem();
            mnusvr.Header = "0%";
            mnusvr.Click += TranspItemmnu0_Click;
            mi.Items.Add(mnusvr);

            MenuItem mnu10 = new MenuItem();
            mnu10.Header = "10%";
            mnu10.Click += TranspItemmnu10_Click;
            mi.Items.Add(mnu10);

            MenuItem mnu20 = new MenuItem();
            mnu20.Header = "20%";
            mnu20.Click += TranspItemmnu20_Click;
            mi.Items.Add(mnu20);

            MenuItem mnu30 = new MenuItem();
            mnu30.Header = "30%";
            mnu30.Click += TranspItemmnu30_Click;
            mi.Items.Add(mnu30);

            MenuItem mnu40 = new MenuItem();
            mnu40.Header = "40%";
            mnu40.Click += TranspItemmnu40_Click;
            mi.Items.Add(mnu40);

            MenuItem mnu50 = new MenuItem();
            mnu50.Header = "50%";
            mnu50.Click += TranspItemmnu50_Click;
            mi.Items.Add(mnu50);

            MenuItem mnu60 = new MenuItem();
            mnu60.Header = "60%";
            mnu60.Click += TranspItemmnu60_Click;
            mi.Items.Add(mnu60);

            MenuItem mnu70 = new MenuItem();
            mnu70.Header = "70%";
            mnu70.Click += TranspItemmnu70_Click;
            mi.Items.Add(mnu70);

            MenuItem mnu80 = new MenuItem();
            mnu80.Header = "80%";
            mnu80.Click += TranspItemmnu80_Click;
            mi.Items.Add(mnu80);

            MenuItem mnu90 = new MenuItem();
            mnu90.Header = "90%";
            mnu90.Click += TranspItemmnu90_Click;
            mi.Items.Add(mnu90);

            MenuItem mnu99 = new MenuItem();
            mnu99.Header = "95%";
            mnu99.Click += TranspItemmnu99_Click;
            mi.Items.Add(mnu99);
        }
        void AddToDeleteMenuItem(ref ContextMenu menu)
        {
            MenuItem mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Delete");
            mi.Foreground = Brushes.Red;
            mi.FontWeight = FontWeights.Bold;
            mi.Click += Deletem_Click;
            menu.Items.Add(mi);
        }
        /// <summary>
        /// Asks for confirmation only when at least one selected row still has an element.
        /// _bDeleteMode makes WakeUp call RefreshPartial, which removes rows whose elements are
        /// gone.
        /// </summary>
        void Deletem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelectedFilterItems(true);
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0)
                {
                    if (!GeneralUtils.MessageAsk("Are you sure you want to delete selected elements?")) return;
                    _bDeleteMode = true;
                    MakeRequest(RequestId.DeleteSelectedElements);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 93: " + ex.Message);
            }
        }
        /// <summary>
        /// Returns without a request when no selected row resolves to an existing element.
        /// </summary>
        private void TranspItemmnu90_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 90;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu99_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 95;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu80_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 80;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu70_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 70;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu60_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 60;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu50_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 50;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu40_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 40;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu30_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 30;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu20_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 20;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu10_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 10;
            MakeRequest(RequestId.Tranceperancy);
        }
        private void TranspItemmnu0_Click(object sender, RoutedEventArgs e)
        {
            if (!SetSelectedFilterItems(true)) return;
            LINKo7CurrentGlobalVars._savedState.Transparency = 0;
            MakeRequest(RequestId.Tranceperancy);
        }
        void AddToSelectAllMenuItem(ref ContextMenu menu)
        {
            MenuItem mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Select All");
            mi.Foreground = Brushes.Blue;
            mi.FontWeight = FontWeights.Bold;
            mi.Click += SelectAllm_Click;
            menu.Items.Add(mi);
        }
        void AddFitMenuItem(ref ContextMenu menu)
        {
            MenuItem mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Restore Color");
            mi.Click += Fitmnu_Click;
            menu.Items.Add(mi);
        }
        /// <summary>
        /// Rebuilds the selection and reads each element's COLOR string from the extensible-storage
        /// schema identified by SchemaUtils.m_csAutoCADPlant3DGUID. A value such as "255,128,0"
        /// adds 255, 128 and 0 to Reds, Greens and Blues. Elements without an entity, or whose
        /// string has a different number of parts, are skipped. The request is raised only when at
        /// least one color was read, and a missing schema ends the method with the lists cleared.
        /// </summary>
        void Fitmnu_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedFilterItems(true);
            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();
            string guid = SchemaUtils.m_csAutoCADPlant3DGUID;
            Entity ent = null;
            Schema schema = Schema.Lookup(new Guid(guid));
            if (schema == null) return;
            foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
            {
                if (!ele.IsValidObject) continue;
                ent = ele.GetEntity(schema);
                // GetEntity returns an invalid entity, not null, for an element that has no data
                // in the schema, which is why IsValid is checked.
                if (!ent.IsValid()) continue;
                string sColor = ent.Get<string>("COLOR");
                if (sColor == null) continue;
                string[] sps = sColor.Split(',');
                if (sps.Length != 3) continue;
                try
                {
                    LINKo7GV.Reds.Add(Convert.ToInt32(sps[0]));
                    LINKo7GV.Greens.Add(Convert.ToInt32(sps[1]));
                    LINKo7GV.Blues.Add(Convert.ToInt32(sps[2]));
                }
                catch(Exception)
                { }
            }
            try
            {
                if(LINKo7GV.Reds.Count > 0)
                    MakeRequest(RequestId.ApplyColorInVew);
            }
            catch(Exception) { }
        }
        void AddSeperator(ref ContextMenu menu)
        {
            Separator mi = new Separator();
            menu.Items.Add(mi);
        }
        /// <summary>
        /// The view entries come first, followed by Select All.
        /// </summary>
        void DisplyMenu(ref ContextMenu menu)
        {
            AddViewMenuItems(ref menu);
            AddToSelectAllMenuItem(ref menu);
        }
        /// <summary>
        /// VisibilityMode 0 asks for the resolved elements to be isolated.
        /// </summary>
        void FilterIsolate_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedFilterItems(true);
            LINKo7CurrentGlobalVars._savedState.VisibilityMode = 0;
            MakeRequest(RequestId.ViewSelectedElements);
        }
        void FilterHide_Click(object sender, RoutedEventArgs e)
        {
            FilterHide();
        }
        void AddViewMenuItems(ref ContextMenu menu)
        {
            MenuItem mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Isolate");
            mi.Click += FilterIsolate_Click;
            menu.Items.Add(mi);
            mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Hide");
            mi.Click += FilterHide_Click;
            menu.Items.Add(mi);
            mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Show");
            mi.Click += FilterShow_Click;
            menu.Items.Add(mi);
            mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Zoom");
            mi.Click += Zoommmnu_Click;
            menu.Items.Add(mi);
            mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Show All");
            mi.Click += FilterShowAll_Click;
            menu.Items.Add(mi);
            AddSeperator(ref menu);
        }
        void FilterShow_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedFilterItems(true);
            LINKo7CurrentGlobalVars._savedState.VisibilityMode = 2;
            MakeRequest(RequestId.ViewSelectedElements);
        }
        /// <summary>
        /// Sets VisibilityMode 3 for the show-all case; the selection is still resolved from the
        /// rows before the request.
        /// </summary>
        void FilterShowAll_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedFilterItems(false);
            LINKo7CurrentGlobalVars._savedState.VisibilityMode = 3;
            MakeRequest(RequestId.ViewSelectedElements);
        }
        /// <summary>
        /// Like the handlers above, these only set _ElementModifyMode; AddModifyMenus decides which
        /// of them are offered for a category.
        /// </summary>
        private void AngleColumn_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Angle;
            ApplyUpdate();
        }
        private void OffsetYColumn_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.YOffset;
            ApplyUpdate();
        }
        private void OffsetXColumn_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.XOffset;
            ApplyUpdate();
        }
        private void OffsetZColumn_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        private void HeightColumn_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Height;
            ApplyUpdate();
        }
        private void OffsetXStair_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.XOffset;
            ApplyUpdate();
        }
        private void OffsetYFoot_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.YOffset;
            ApplyUpdate();
        }
        private void OffsetXFoot_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.XOffset;
            ApplyUpdate();
        }
        private void AngleFoot_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Angle;
            ApplyUpdate();
        }
        private void OffsetZFoot_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        private void OffsetZDoor_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        private void OffsetXDoor_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.XOffset;
            ApplyUpdate();
        }
        private void OffsetXWall_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.XOffset;
            ApplyUpdate();
        }
        private void OffsetYWall_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.YOffset;
            ApplyUpdate();
        }
        private void LengthWall_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Length;
            ApplyUpdate();
        }
        private void HeightWall_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Height;
            ApplyUpdate();
        }
        private void ZJust_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZJustification;
            ApplyUpdate();
        }
        private void LengthBeam_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Length;
            ApplyUpdate();
        }
        private void OffsetZBeam_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        private void OffsetYBeam_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.YOffset;
            ApplyUpdate();
        }
        private void OffsetXBeam_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.XOffset;
            ApplyUpdate();
        }
        private void AngleBeam_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Angle;
            ApplyUpdate();
        }
        /// <summary>
        /// Opens ModifyElementView without blocking, owned by the root visual of the Revit process
        /// main window, when m_SelectedObjects is not empty. It does not rebuild the selection
        /// itself and relies on AddModifyMenuItem having called SetSelectedFilterItems when the
        /// menu was created. If the root visual is not a Window, Owner stays null.
        /// </summary>
        void ApplyUpdate()
        {
            if(LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0)
            {
                ModifyElementView objForm = new ModifyElementView(m_ExEvent, m_Handler);
                Process process = Process.GetCurrentProcess();
                IntPtr h = process.MainWindowHandle;
                HwndSource hWndSource = HwndSource.FromHwnd(h);
                objForm.Owner = hWndSource.RootVisual as Window;
                objForm.Show();
            }
        }
        /// <summary>
        /// The Replace entry is followed by a separator.
        /// </summary>
        void AddReplaceMenuItem(ref ContextMenu menu)
        {
            MenuItem mi = new MenuItem();
            mi.Header = LINKo7GV.Translate("Replace");
            mi.Click += Replacem_Click;
            menu.Items.Add(mi);
            AddSeperator(ref menu);
        }
        void Replacem_Click(object sender ,RoutedEventArgs e)
        {
            ReplaceCMD();
        }
        void OffsetZFloor_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        void Colorcmnu1_Click(object sender, RoutedEventArgs e)
        {
            ColorCMD();
        }
        /// <summary>
        /// Shows Revit's color dialog and then reads SelectedColor. A color with all three channels
        /// below 1, that is black, counts as no choice. The rows are resolved only after the dialog
        /// closes, and the chosen channels are stored in _savedState before ChangeElementColor is
        /// requested.
        /// </summary>
        void ColorCMD()
        {
            try
            {
                Autodesk.Revit.UI.ColorSelectionDialog dlg = new ColorSelectionDialog();
                dlg.Show();
                Color color =  dlg.SelectedColor;
                if (color == null) return;
                if (color.Red < 1 && color.Blue < 1 && color.Green < 1) return;
                SetSelectedFilterItems(true);
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0)
                {
                    LINKo7CurrentGlobalVars._savedState.R = color.Red;
                    LINKo7CurrentGlobalVars._savedState.B = color.Blue;
                    LINKo7CurrentGlobalVars._savedState.G = color.Green;
                    MakeRequest(RequestId.ChangeElementColor);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 94: " + ex.Message);
            }
        }
        /// <summary>
        /// Refills the current displayed collection in place from the master list, skipping rows
        /// with a null Name, and updates the counter. The collection instance is kept, so the
        /// list's existing binding shows the new rows without resetting ItemsSource. Exceptions are
        /// swallowed and can leave the list partly filled.
        /// </summary>
        void ListFilterOptions()
        {
            try
            {
                _DisplayedfamilyData.Clear();
                foreach (FamilyInstancedata fm in _AllfamilyData)
                {
                    if (fm.Name == null) continue;
                    _DisplayedfamilyData.Add(fm);
                }
                NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
                LINKo7CurrentGlobalVars._savedState.IsFilterOn = true;
            }
            catch { }
        }
        /// <summary>
        /// Entry point for loading a document. The document must be stored before Refresh, since
        /// the element lookups use _doc. The working folder is read from the registry only when the
        /// value exists; otherwise _sFolder keeps its previous text.
        /// </summary>
        public void RefreshPallete(Document doc)
        {
            _doc = doc;
            try
            {
                string workDir = "";
                if (GeneralUtils.ReadFromRegistry("ModelingViewPath", "Path", ref workDir))
                    _sFolder = workDir;
                Refresh();
            }
            catch { }
        }
        /// <summary>
        /// Refreshes Revit's active view and, after a replace or delete, updates the list through
        /// RefreshPartial. The flags are cleared only after that call, because RefreshPartial reads
        /// _bDeleteMode to choose between removing deleted rows and rebuilding replaced ones.
        /// </summary>
        public void WakeUp()
        {
            try
            {
                LINKo7CurrentGlobalVars.m_UIDocument.RefreshActiveView();
                if (_bReplaceMode || _bDeleteMode)
                {
                    RefreshPartial();
                }
                _bReplaceMode = false;
                _bDeleteMode = false;
            }
            catch (Exception) { }
        }
        void SelectAllm_Click(object sender, RoutedEventArgs e)
        {
            FilterListView.SelectAll();
        }
        /// <summary>
        /// Full rebuild. It clears the displayed rows, reloads the master list from the document,
        /// shows every named row and copies the result into tempDisplayedfamilyData, so a later
        /// text search covers all rows.
        /// </summary>
        void Refresh()
        {
            GeneralUtils.Refresh(FilterListView);
            DisplayedfamilyData.Clear();
            SetAllFamiliesData();
            ListFilterOptions();
            // This is a copy, not the same instance, so SetFilter can replace _DisplayedfamilyData
            // while this snapshot keeps the full set.
            tempDisplayedfamilyData = new ObservableCollection<FamilyInstancedata>(_DisplayedfamilyData);
        }
        /// <summary>
        /// After a delete, keeps each master row that was not displayed, or that was displayed and
        /// still has an element, then narrows the displayed rows the same way. A row outside the
        /// displayed set is kept without checking its element. After a replace, it rebuilds the
        /// rows of the selected entries instead.
        /// </summary>
        public void RefreshPartial()
        {
            if(_bDeleteMode)
            {
                // A displayed row whose element was deleted matches a displayed entry but fails
                // the GetElement test, so it is left out of the new master list.
                List<FamilyInstancedata> TempFamilyData = new List<FamilyInstancedata>();
                for (int i = 0; i < _AllfamilyData.Count; i++)
                {
                    bool bfound = false;
                    for (int j = 0; j < _DisplayedfamilyData.Count; j++)
                    {
                        if (_AllfamilyData[i].IsEqualTo(_DisplayedfamilyData[j]))
                        {
                            if (_doc.GetElement(_AllfamilyData[i].Eid) != null)
                            {
                                TempFamilyData.Add(_AllfamilyData[i]);
                            }
                            bfound = true;
                        }
                    }
                    if (!bfound)
                    {
                        TempFamilyData.Add(_AllfamilyData[i]);
                    }
                }
                _AllfamilyData = TempFamilyData;
                // The displayed rows are then narrowed against the updated master list.
                RemoveCurrentFamilyList();
                _bDeleteMode = false;
            }
            else
            {
                SetCurrentFamilyList();
            }
        }
        // make the scroll follow the selected row in the list
        private void FilterListView_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            System.Collections.IList AddedItems = e.AddedItems;
            if (AddedItems != null && AddedItems.Count > 0)
            {
                ListView registeredListView = sender as ListView;
                registeredListView.ScrollIntoView(AddedItems[0]);
            }
        }
        /// <summary>
        /// Builds a fresh context menu on every right press, before WPF opens it, so the entries
        /// match the current selection. selFamilyNames collects the FamilyType of each selected
        /// row; Modify and Replace are offered only when that set has one entry and the
        /// right-clicked row is not a generic model.
        /// </summary>
        private void FilterListView_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                HashSet<string> selFamilyNames = new HashSet<string>();
                System.Collections.IList SelectedItems = FilterListView.SelectedItems;
                if(SelectedItems == null)
                {
                    return;
                }
                try
                {
                    foreach (FamilyInstancedata fid in SelectedItems)
                    {
                        selFamilyNames.Add(fid.FamilyType);
                    }
                }
                catch(Exception) { }
                // _CurCategory and _SelectedElement come from the list's first selected row, and
                // the menu builders below read them.
                SetSelectedItem();
                _bReplaceMode = false;
                _bDeleteMode = false;
                LINKo7CurrentGlobalVars._savedState.menumode = 4;
                ContextMenu menu = new ContextMenu();
                
                if (selFamilyNames.Count == 1 && this._CurCategory != BuiltInCategory.OST_GenericModel)
                {
                    AddModifyMenuItem(ref menu);
                }
                if (!_ShowIFCOnly && selFamilyNames.Count == 1 && this._CurCategory != BuiltInCategory.OST_GenericModel)
                {
                    AddReplaceMenuItem(ref menu);
                }
                // Generic models get no Flip or Restore Color entry. Transparency, color, view,
                // select-all and delete entries are added for every category.
                if (this._CurCategory != BuiltInCategory.OST_GenericModel)
                {
                    AddFlipMenuItem(ref menu);
                    AddFitMenuItem(ref menu);
                }
                AddTransparencyMenuItem(ref menu);
                MenuItem mi = new MenuItem();
                mi.Header = LINKo7GV.Translate("Change Color");
                mi.Click += Colorcmnu1_Click;
                menu.Items.Add(mi);
                AddSeperator(ref menu);
                DisplyMenu(ref menu);
                AddSeperator(ref menu);
                AddToDeleteMenuItem(ref menu);

                (sender as System.Windows.Controls.ListViewItem).ContextMenu = menu;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 82: " + ex.Message);
            }
        }
        /// <summary>
        /// The CheckAll box selects or clears every row in the list.
        /// </summary>
        private void CheckAll_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            FilterListView.SelectAll();
        }

        private void CheckAll_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            FilterListView.UnselectAll();
        }
        public void ShowPane()
        {
        }
        #region Select Element
        /// <summary>
        /// Lets the user pick elements in the model and appends them to
        /// _savedState.m_ProfileElements, then copies that whole list into elements. The caller
        /// must clear m_ProfileElements first to get only the new picks. Cancelling the pick makes
        /// PickObjects throw, and the method then returns false.
        /// </summary>
        bool SelectAnyElements(ref IList<Element> elements)
        {
            try
            {

                UIDocument uidoc = LINKo7CurrentGlobalVars.m_UIApplication.ActiveUIDocument;
                IList<Reference> references = uidoc.Selection.PickObjects(ObjectType.Element, "Pick Elements");
                foreach (Reference r in references)
                {
                    LINKo7CurrentGlobalVars._savedState.m_ProfileElements.Add(LINKo7GV.Doc.GetElement(r));
                }
                int cnt = LINKo7CurrentGlobalVars._savedState.m_ProfileElements.Count;
                for (int i = 0; i < cnt; i++)
                {
                    Element ele = LINKo7CurrentGlobalVars._savedState.m_ProfileElements[i];
                    elements.Add(ele);
                }
                return elements.Count > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Lists the rows that match elements picked in the model. Piping categories first match by
        /// category string, then by name and diameter for pipes, by family and type name for other
        /// instances, or, when the row has no ElementData, by the part's ShortDescription against
        /// UserData or by name. All other categories match when the element name equals the row
        /// Name, ignoring case.
        /// </summary>
        void SelectByElement_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState.m_ProfileElements.Clear();
            IList<Element> elements = new List<Element>();
            
            if (SelectAnyElements(ref elements))
            {
                _DisplayedfamilyData.Clear();
                string fName = "";
                foreach (Element ele in elements)
                {
                    BuiltInCategory cat = (BuiltInCategory)ele.Category.Id.IntegerValue;
                    foreach (FamilyInstancedata fmd in _AllfamilyData)
                    {
                        try
                        {
                            // fName is the row Name in upper case, so the comparison with ele.Name
                            // ignores case. A row with a null Name throws here and is skipped by
                            // the catch.
                            fName = fmd.Name.ToUpper();
                            if (cat == BuiltInCategory.OST_PipeCurves || cat == BuiltInCategory.OST_PipeFitting || cat == BuiltInCategory.OST_MechanicalEquipment || cat == BuiltInCategory.OST_PipeAccessory)
                            {
                                if (cat.ToString() == fmd.FamilyType)
                                {
                                    Plant3DPartData pd = new Plant3DPartData();
                                    GeneralUtils.GetPlant3DData(ele, ref pd);
                                    string tstFamn = pd.ShortDescription;
                                    if (fmd.ElementData != null)
                                    {
                                        ElementId eleId = fmd.ElementData.EleID;
                                        if (cat == BuiltInCategory.OST_PipeCurves)
                                        {
                                            Pipe pipe = ele as Pipe;
                                            Pipe pipe1 = _doc.GetElement(eleId) as Pipe;
                                            // A pipe matches only when both its type name and its
                                            // Diameter equal those of the row's element, with the
                                            // diameters compared exactly as doubles.
                                            if (pipe.Name.Equals(pipe1.Name) && pipe.Diameter == pipe1.Diameter)
                                                _DisplayedfamilyData.Add(fmd);
                                        }
                                        else
                                        {
                                            var fph = ele as FamilyInstance;
                                            FamilyInstance fc = _doc.GetElement(eleId) as FamilyInstance;
                                            if (fph != null && fc != null && fph.Symbol.FamilyName.Equals(fc.Symbol.FamilyName))
                                            {
                                                if (ele.Name.ToUpper().Equals(fc.Name.ToUpper()))
                                                {
                                                    _DisplayedfamilyData.Add(fmd);
                                                }
                                            }
                                        }
                                    }
                                    else if (tstFamn.Trim().Length > 0)
                                    {
                                        if (tstFamn.Equals(fmd.UserData)) _DisplayedfamilyData.Add(fmd);
                                    }
                                    else
                                        if (ele.Name.ToUpper().Equals(fName))
                                        _DisplayedfamilyData.Add(fmd);
                                }
                            }
                            else if (ele.Name.ToUpper().Equals(fName))
                                _DisplayedfamilyData.Add(fmd);
                        }
                        catch { }
                    }
                    // The counter and the ItemsSource reset run after each picked element, so the
                    // list shows the collection built so far.
                    NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
                    LINKo7CurrentGlobalVars._savedState.IsFilterOn = true;
                    FilterListView.ItemsSource = null;
                    FilterListView.ItemsSource = _DisplayedfamilyData;
                }
            }
        }
        #endregion
        private void RefreshButton_Click_1(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// Clears and reloads the master list from _doc. In the same pass it refills
        /// _savedState.m_SeclectedIds with each element that can be hidden in the active view and
        /// has a model category. Elements that no longer exist or have no category are skipped. An
        /// exception leaves the list as far as it got, unsorted.
        /// </summary>
        void SetAllFamiliesData()
        {
            try
            {
                _AllfamilyData.Clear();
                LINKo7CurrentGlobalVars._savedState.m_SeclectedIds.Clear();
                _AllFamilyInstances = GetAllFamilyInstances(_doc);
                foreach (ElementData eleData in _AllFamilyInstances)
                {
                    ElementId eleId = eleData.EleID;
                    Element ele = _doc.GetElement(eleId);
                    if (ele == null) continue;
                    Category cat = ele.Category;
                    if (cat == null) continue;
                    if(ele.CanBeHidden(_doc.ActiveView) && cat.CategoryType == CategoryType.Model)
                    {
                        LINKo7CurrentGlobalVars._savedState.m_SeclectedIds.Add(ele.Id);
                    }
                    FamilyInstancedata fmd;
                    SetFamilyInstance(eleData, out fmd, ele);
                    _AllfamilyData.Add(fmd);
                }
                // OrderBy is a stable sort, so rows with the same Name keep the order in which
                // GetAllFamilyInstances produced them.
                var sortedList = _AllfamilyData.OrderBy( name => name.Name).ToList();
                _AllfamilyData = sortedList;
            }
            catch
            {

            }
        }
        // Category ids that are never listed in the panel
        private static readonly HashSet<int> _ExcludedCategoryIds = new HashSet<int>
        {
            -2000700, -2000278, -2003201, -2001342, -2000112, -2000110, -2000055, -2006070, -2000279,
            -2003101, -2009609, -2000977, -2000552, -2008107, -2008121, -2005210, -2001272, -2001271,
            -2000924, -2008120, -2000576, -2008163, -2003100, -2000500, -2000051, -2000510, -2000240,
            -2000530, -2008142, -2008143, -2000301, -2000262, -2008148, -2000535
        };
        /// <summary>
        /// Collects every view-independent instance element that is a family instance, MEP curve,
        /// direct shape or host object, has a model category and is not in _ExcludedCategoryIds,
        /// and describes each one with an ElementData. Piping categories take names from part data
        /// and pipe geometry. Other family instances use the type name, except those hosted on
        /// trusses, which give one record per truss. Everything else takes ShortDescription, with
        /// parameter and element-name fallbacks.
        /// </summary>
        List<ElementData> GetAllFamilyInstances(Document doc)
        {
            HashSet<int> uniqueTruss = new HashSet<int>();
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.WhereElementIsNotElementType().WhereElementIsViewIndependent();
            List<ElementData> EleData = new List<ElementData>();
            foreach (Element ele in collector)
            {
                if (ele == null) continue;
                if (!(ele is FamilyInstance || ele is MEPCurve || ele is DirectShape || ele is HostObject)) continue;
                if (ele.Category == null) continue;
                if (ele.Category.CategoryType != CategoryType.Model) continue;
                BuiltInCategory bCat = (BuiltInCategory)ele.Category.Id.IntegerValue;
                if (_ExcludedCategoryIds.Contains(ele.Category.Id.IntegerValue))
                    continue;
                ElementData elDat = new ElementData();
                elDat.CategoryName = "";
                
                Plant3DPartData pd = new Plant3DPartData();
                // Pipes, pipe fittings, mechanical equipment and pipe accessories take this branch
                // even when they are family instances, so the truss handling below never applies
                // to them.
                if (bCat == BuiltInCategory.OST_PipeCurves || bCat == BuiltInCategory.OST_PipeFitting || bCat == BuiltInCategory.OST_MechanicalEquipment || bCat == BuiltInCategory.OST_PipeAccessory)
                {
                    GeneralUtils.GetPlant3DData(ele, ref pd);
                    if (ele is Pipe)
                    {
                        Pipe pipe = (Pipe)ele;
                        // The length is the straight distance between the two end points of the
                        // location curve, in internal feet, formatted with the document's length
                        // units. The record name becomes the pipe type name followed by "[Dia. …]"
                        // and "[Len. …]".
                        Curve pipeCurve = (pipe.Location as LocationCurve).Curve;
                        XYZ pt1 = pipeCurve.GetEndPoint(1);
                        XYZ pt2 = pipeCurve.GetEndPoint(0);
                        double len = pt1.DistanceTo(pt2);
                        string sLen = UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, len, false);
                        string sDia = UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, pipe.Diameter, false);
                        elDat.Name = pipe.Name + " [Dia. " + sDia + "]" + " [Len. " + sLen + "]";
                        elDat.CategoryName = "Pipe";
                    }
                    else if (ele is FamilyInstance)
                    {
                        var fc = ele as FamilyInstance;
                        FamilySymbol fSymbol = fc.Symbol;
                        elDat.Name = fSymbol.FamilyName;
                        
                        Parameter ps = fSymbol.Family.LookupParameter("Part Type");
                        if (ps != null) elDat.CategoryName = ps.AsValueString();
                        // Nominal Radius is doubled to a diameter before formatting, so a radius
                        // of 0.25 ft is shown as the document's text for 0.5 ft.
                        ps = fc.LookupParameter("Nominal Radius");
                        if (ps != null)
                        {
                            double val = ps.AsDouble() * 2d;
                            string sval = UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, val, false);
                            elDat.Name = fSymbol.FamilyName + " [Dia. " + sval + "]";
                        }
                    }
                    else if (ele is DirectShape)
                    {
                        elDat.Name = pd.ShortDescription;
                        elDat.CategoryName = "DirectShape";
                    }
                    // Each record from this branch keeps the part's long size description as
                    // UserData and its line number tag, along with the element and level ids.
                    elDat.UserData = pd.PartSizeLongDesc;
                    elDat.LineNumber = pd.LineNumberTag;
                    elDat.EleID = ele.Id;
                    elDat.LevelId = ele.LevelId;
                    EleData.Add(elDat);
                }
                else if (ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    // bAdded is true for every instance hosted by a truss, so such members never
                    // get a record of their own. SetSelectedFilterItems reaches them through the
                    // truss record's ChildrenIds.
                    bool bAdded = fi.Host is Truss;
                    // The order of the tests matters. uniqueTruss.Add runs before the Truss type
                    // check, so any host id is recorded the first time it is seen, even when the
                    // host is not a truss. A second family instance on the same truss is not
                    // listed again, as bAdded already holds for every truss member.
                    if(fi.Host != null && uniqueTruss.Add(fi.Host.Id.IntegerValue) && fi.Host is Truss)
                    {
                        // The truss record carries the truss id as EleID, the family name of its
                        // truss type as Name, and the level of the first member instance seen.
                        elDat.EleID = fi.Host.Id;
                        Truss truss = fi.Host as Truss;
                        elDat.Name = truss.TrussType.FamilyName;
                        elDat.ChildrenIds = new List<ElementId>();
                        foreach(ElementId id in truss.Members)
                        {
                            elDat.ChildrenIds.Add(id);
                        }
                        elDat.LevelId = fi.LevelId;
                        EleData.Add(elDat);
                    }
                    if(!bAdded)
                    {
                        elDat.Name = fi.Name;
                        elDat.CategoryName = fi.Symbol.FamilyName;
                        elDat.EleID = fi.Id;
                        elDat.LevelId = fi.LevelId;
                        GeneralUtils.GetPlant3DData(ele, ref pd);
                        elDat.UserData = pd.PartSizeLongDesc;
                        // An instance with no valid level (InvalidElementId has a negative value)
                        // but with a line number tag gets the level that
                        // GeneralUtils.GetLevelFromName finds for that tag, when it finds one.
                        if(elDat.LevelId.IntegerValue <= 0 && pd.LineNumberTag.Length > 0)
                        {
                            Level level = null;
                            if(GeneralUtils.GetLevelFromName(pd.LineNumberTag, ref level))
                            {
                                elDat.LevelId = level.Id;
                            }
                        }
                        EleData.Add(elDat);
                    }
                }
                else
                {
                    // Host objects, MEP curves outside the piping categories and direct shapes
                    // take this branch. When ShortDescription is empty, Name falls back to the
                    // ShortDescription and PartSizeLongDesc parameters, and then to the element
                    // name. When both parameters have values, whichever comes later in the
                    // parameter set wins.
                    GeneralUtils.GetPlant3DData(ele, ref pd);
                    elDat.UserData = pd.PartSizeLongDesc;
                    elDat.Name = pd.ShortDescription;
                    elDat.EleID = ele.Id;
                    elDat.LevelId = ele.LevelId;
                    if (elDat.Name.Length == 0)
                    {
                        foreach (Parameter p in ele.Parameters)
                        {
                            if (p.Definition.Name.Equals("ShortDescription") && p.AsString() != null) elDat.Name = p.AsString();
                            if (p.Definition.Name.Equals("PartFamilyLongDesc") && p.AsString() != null) elDat.UserData = p.AsString();
                            if (p.Definition.Name.Equals("PartSizeLongDesc") && p.AsString() != null) elDat.Name = p.AsString();
                        }
                    }
                    if (elDat.Name.Length == 0)
                    {
                        elDat.Name = ele.Name;
                    }
                    EleData.Add(elDat);
                }
            }
            return EleData;
        }
        /// <summary>
        /// Returns one channel of the "r,g,b" string in the row's Color property, with imode 0, 1
        /// or 2 choosing red, green or blue; "10,20,30" with imode 1 gives 20. A missing property,
        /// a string without three parts, a conversion error or an imode outside 0 to 2 gives 255.
        /// </summary>
        int GetIFCColor(int imode, FamilyInstancedata lvi)
        {
            try
            {
                int val = 255;
                string sColor = lvi.ElementData.GetProp("Color");
                if (sColor != null)
                {
                    string[] sps = sColor.Split(',');
                    if (sps.Length == 3)
                    {
                        val = Convert.ToInt32(sps[imode]);
                    }
                }
                else return 255;
                return val;
            }
            catch
            {
                return 255;
            }
        }
        /// <summary>
        /// Double-clicking a row zooms to the elements of the selected rows.
        /// </summary>
        private void FilterListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Zoom();
        }
        #region FilterType Functions
        /// <summary>
        /// Scans every non-type element of LINKo7GV.Doc and collects those whose schema entity
        /// holds a valid "r,g,b" COLOR string into m_SelectedObjects, adding their channels to the
        /// three color lists in the same order. It returns true when at least one element was
        /// collected. If an exception escapes the loop, the color lists are cleared again.
        /// </summary>
        bool GetAllImportedElements()
        {
            try
            {
                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                LINKo7GV.Reds.Clear();
                LINKo7GV.Greens.Clear();
                LINKo7GV.Blues.Clear();
                string guid = SchemaUtils.m_csAutoCADPlant3DGUID;
                Entity ent = null;
                Schema schema = Schema.Lookup(new Guid(guid));
                if (schema != null)
                {
                    FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
                    collector = collector.WhereElementIsNotElementType();
                    foreach (Element ele in collector)
                    {
                        if (!ele.IsValidObject) continue;
                        ent = ele.GetEntity(schema);
                        if (!ent.IsValid()) continue;
                        string sColor = ent.Get<string>("COLOR");
                        if (sColor == null) continue;
                        string[] sps = sColor.Split(',');
                        if (sps.Length != 3) continue;
                        try
                        {
                            LINKo7GV.Reds.Add(Convert.ToInt32(sps[0]));
                            LINKo7GV.Greens.Add(Convert.ToInt32(sps[1]));
                            LINKo7GV.Blues.Add(Convert.ToInt32(sps[2]));
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                        }
                        catch (Exception) { }
                    }
                }
                return LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0;
            }
            catch (Exception)
            {
                LINKo7GV.Reds.Clear();
                LINKo7GV.Greens.Clear();
                LINKo7GV.Blues.Clear();
                return false;
            }
        }
        #endregion
        #region FilterCases
        /// <summary>
        /// A checked topic whose Name equals the row's Category accepts the row; when no topic is
        /// checked at all, every row is accepted. With Walls checked and Floors unchecked, a Walls
        /// row passes and a Floors row fails.
        /// </summary>
        private bool IsSameType(FamilyInstancedata fm, List<Topic> typesTopic1)
        {
            bool bTopicChecked = false;
            foreach (Topic tp in typesTopic1)
            {
                if (tp.IsChecked) bTopicChecked = true;
                if (tp.IsChecked && fm.Category.Equals(tp.Name))
                {
                    return true;
                }
            }
            if (bTopicChecked) return false;
            return true;
        }
        /// <summary>
        /// Same rule as IsSameType, applied to the row's Level.
        /// </summary>
        private bool IsSameLevel(FamilyInstancedata fm, List<Topic> levelsTopic1)
        {
            bool bTopicChecked = false;
            foreach (Topic tp in levelsTopic1)
            {
                if (tp.IsChecked) bTopicChecked = true;
                if (tp.IsChecked && fm.Level.Equals(tp.Name))
                {
                    return true;
                }
            }
            if (bTopicChecked) return false;
            return true;
        }
        /// <summary>
        /// Same rule, applied to the line number held in the row's ElementData.
        /// </summary>
        private bool IsSameLineNumber(FamilyInstancedata fm, List<Topic> lineNumbersTopic1)
        {
            bool bTopicChecked = false;
            foreach (Topic tp in lineNumbersTopic1)
            {
                if (tp.IsChecked) bTopicChecked = true;
                if (tp.IsChecked && fm.ElementData.LineNumber.Equals(tp.Name))
                {
                    return true;
                }
            }
            if (bTopicChecked) return false;
            return true;
        }
        /// <summary>
        /// Same rule, applied to Material. A row with a null Material passes only when no material
        /// topic is checked.
        /// </summary>
        private bool IsSameMaterial(FamilyInstancedata fm, List<Topic> MaterialTopic1)
        {
            bool bTopicChecked = false;
            foreach (Topic tp in MaterialTopic1)
            {
                if (tp.IsChecked) bTopicChecked = true;
                if (tp.IsChecked && (fm.Material != null) && fm.Material.Equals(tp.Name))
                {
                    return true;
                }
            }
            if (bTopicChecked) return false;
            return true;
        }
        #endregion
        /// <summary>
        /// Builds new displayed and search-base collections holding the rows that pass all four
        /// topic tests, then points the list at the new collection. Because tempDisplayedfamilyData
        /// gets the same rows, a later text search only narrows this filtered set.
        /// </summary>
        public void UpdateModifyFilter(List<Topic> typesTopic1, List<Topic> lineNumbersTopic1, List<Topic> levelsTopic1, List<Topic> MaterialTopic1)
        {
           
            try
            {
                _DisplayedfamilyData =  new ObservableCollection<FamilyInstancedata>();
                tempDisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
                foreach (FamilyInstancedata fm in _AllfamilyData)
                {
                    if (fm.Name == null) continue;
                    if (IsSameType(fm, typesTopic1) && IsSameLevel(fm, levelsTopic1) && IsSameLineNumber(fm, lineNumbersTopic1) && IsSameMaterial(fm, MaterialTopic1))
                    {
                        _DisplayedfamilyData.Add(fm);
                        tempDisplayedfamilyData.Add(fm);
                    }
                }
                NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
                LINKo7CurrentGlobalVars._savedState.IsFilterOn = true;
                FilterListView.ItemsSource = null;
                FilterListView.ItemsSource = _DisplayedfamilyData;
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 83: " + ex.Message);
            }
        }
        /// <summary>
        /// Opens FilterView modally on the full master list.
        /// </summary>
        private void ListAllButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            FilterView filterView = new FilterView(_AllfamilyData);
            filterView.ShowDialog();
        }
        
        /// <summary>
        /// Rebuilds _savedState.m_SelectedObjects and _SelectedfamilyData from the list's selected
        /// rows. For a truss row, the existing member elements are added before the truss itself.
        /// Rows whose element no longer exists are left out of both lists. Returns true when at
        /// least one element was added, and false for an empty selection or on any exception.
        /// </summary>
        bool SetSelectedFilterItems(bool bcheck)
        {
            try
            {
                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                _SelectedfamilyData.Clear();
                System.Collections.IList SelectedItems = FilterListView.SelectedItems;
                if(bcheck)
                {
                    foreach(FamilyInstancedata fid in SelectedItems)
                    {
                        Element ele = _doc.GetElement(fid.Eid);
                        if(ele != null)
                        {
                            if (fid.ElementData != null)
                            {
                                if (fid.ElementData.ChildrenIds != null)
                                {
                                    foreach (ElementId id in fid.ElementData.ChildrenIds)
                                    {
                                        Element child = _doc.GetElement(id);
                                        if (child != null)
                                        {
                                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(child);
                                        }
                                    }
                                }
                            }
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                            _SelectedfamilyData.Add(fid);
                        }
                    }
                }
                else
                {
                    foreach (FamilyInstancedata fid in FilterListView.SelectedItems)
                    {
                        Element ele = _doc.GetElement(fid.Eid);
                        if (ele != null)
                        {
                            if(fid.ElementData != null && fid.ElementData.ChildrenIds != null)
                            {
                                foreach(ElementId id in fid.ElementData.ChildrenIds)
                                {
                                    Element child = _doc.GetElement(id);
                                    if (child != null)
                                    {
                                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(child);
                                    }
                                }
                            }
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                            _SelectedfamilyData.Add(fid);
                        }
                    }
                }
                return LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Prepares the replace dialog for the selected elements. Each element's type gives a
        /// category and a name: the Part Type value for family symbols that have one, and the
        /// family name for other types. An element whose type cannot be found adds nothing, and a
        /// selection that spans several categories is refused with a message.
        /// </summary>
        void ReplaceCMD()
        {
            try
            {
                SetSelectedFilterItems(true);
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count == 0) return;
                HashSet<BuiltInCategory> categories = new HashSet<BuiltInCategory>();
                List<string> names = new List<string>();
                BuiltInCategory bictg = BuiltInCategory.INVALID;
                foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                { 
                    ElementId id = ele.GetTypeId();
                    if(id != null)
                    {
                        ElementType et = _doc.GetElement(id) as ElementType;
                        if (et != null)
                        {
                            if (et is FamilySymbol)
                            {
                                var fSymbol = et as FamilySymbol;
                                Parameter ps = fSymbol.Family.LookupParameter("Part Type");
                                if (ps != null)
                                {
                                    string fTypeName = ps.AsValueString();
                                    if (et.Category != null)
                                    {
                                        categories.Add((BuiltInCategory)et.Category.Id.IntegerValue);
                                        bictg = (BuiltInCategory)et.Category.Id.IntegerValue;
                                        names.Add(fTypeName);
                                    }
                                }
                            }
                            else
                            {
                                categories.Add((BuiltInCategory)et.Category.Id.IntegerValue);
                                bictg = (BuiltInCategory)et.Category.Id.IntegerValue;
                                names.Add(et.FamilyName);
                            }
                        }
                    }
                }
                // names has an entry whenever categories does, since both are added together, so
                // names[0] below exists.
                if (categories.Count == 0) return;
                if(categories.Count > 1)
                {
                    GeneralUtils.DisplayMessage("Selected elements must have the same type to be replaced");
                    return;
                }
                // The types of the category are split by position into typesEx, whose part type or
                // family name equals the first selected element's name ignoring case, and types,
                // which holds the rest. The collector is walked twice in the same order so that
                // the saved indices line up.
                foreach(BuiltInCategory bi in categories)
                {
                    IList<ElementType> typesEx = new List<ElementType>();
                    IList<ElementType> types = new List<ElementType>();
                    FilteredElementCollector fec = null;
                    GeneralUtils.GetCategoryFamilies(ref fec, bi);
                    List<int> indices = new List<int>();
                    int index = 0;
                    foreach (ElementType ele in fec)
                    {
                        string f = names[0].ToUpper();

                        string famName = "";
                        if (ele is FamilySymbol)
                        {
                            famName = GeneralUtils.GetPartType(ele as FamilySymbol);
                        }
                        else
                        {
                            famName = ele.FamilyName;
                        }
                            if (famName.Equals(f, StringComparison.OrdinalIgnoreCase))
                        {
                            indices.Add(index);
                            typesEx.Add(ele);
                        }
                        index++;
                    }
                    index = 0;
                    foreach (ElementType ele in fec)
                    {
                        if (!indices.Contains(index))
                        {
                            types.Add(ele);
                        }
                        index++;
                    }
                    // For pipes, the nominal diameters of every size of every pipe segment in the
                    // document go into LINKo7GV.PipeSizes for the dialog, and a segment whose
                    // sizes cannot be read is skipped. The list is cleared for other categories
                    // too.
                    LINKo7GV.PipeSizes.Clear();
                    if (bi == BuiltInCategory.OST_PipeCurves)
                    {
                        FilteredElementCollector fec1 = new FilteredElementCollector(_doc);
                        fec1.OfClass(typeof(Segment));
                        foreach (Element e in fec1)
                        {
                            Segment s1 = (Segment)e;
                            try
                            {
                                foreach (MEPSize ms in s1.GetSizes())
                                {
                                    LINKo7GV.PipeSizes.Add(ms.NominalDiameter);
                                }
                            }
                            catch { }
                        }

                    }
                    // _bReplaceMode makes WakeUp rebuild the selected rows with
                    // SetCurrentFamilyList once the replace has run. The dialog does not block, so
                    // this method returns before any choice is made.
                    ElementSelectView objForm = new ElementSelectView(typesEx, types, m_ExEvent, m_Handler, (int)bictg, 0, true);
                    _bReplaceMode = true;
                    {
                        Process process = Process.GetCurrentProcess();
                        IntPtr h = process.MainWindowHandle;
                        HwndSource hWndSource = HwndSource.FromHwnd(h);
                        objForm.Owner = hWndSource.RootVisual as Window;
                        objForm.Show();
                    }
                }
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 84: " + ex.Message);
            }
        }
        /// <summary>
        /// Keeps only the displayed rows that are still in the master list and whose element still
        /// exists, in master-list order, in a new collection, then rebinds the list and updates the
        /// counter. tempDisplayedfamilyData is left unchanged.
        /// </summary>
        void RemoveCurrentFamilyList()
        {
            ObservableCollection<FamilyInstancedata> TempFamilyData = new ObservableCollection<FamilyInstancedata>();
            for (int i = 0; i < _AllfamilyData.Count; i++)
            {
                for (int j = 0; j < _DisplayedfamilyData.Count; j++)
                {
                    if (_AllfamilyData[i].IsEqualTo(_DisplayedfamilyData[j]) && _doc.GetElement(_AllfamilyData[i].Eid) != null)
                    {
                        TempFamilyData.Add(_AllfamilyData[i]);
                    }
                }
            }
            _DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
            foreach (FamilyInstancedata fid in TempFamilyData)
            {
                _DisplayedfamilyData.Add(fid);
            }
            NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
            FilterListView.ItemsSource = null;
            FilterListView.ItemsSource = _DisplayedfamilyData;
        }
        /// <summary>
        /// Creates a row for an element from the first non-paint material with a non-empty name,
        /// the level name or "-", and the BuiltInCategory name as FamilyType. Piping categories and
        /// duct curves take family names and the pipe segment material or the instance's Material
        /// parameter. Other family instances use the type name as Name and the family name as
        /// Category. Empty UserData, Category and Name are then filled from the material, the
        /// category name and the element name.
        /// </summary>
        FamilyInstancedata SetMaterialData(Element ele)
        {
            if (ele == null) return null;
            Category cat = ele.Category;
            BuiltInCategory gCatId = (BuiltInCategory)cat.Id.IntegerValue;
            String categoryname = cat.Name;
            String materialname = "";
            // GetMaterialIds(false) leaves out paint materials; the loop stops at the first
            // material with a non-empty name.
            foreach (ElementId matId in ele.GetMaterialIds(false))
                /* we simply get the first material */
            {
                Material mater = _doc.GetElement(matId) as Material;
                if(mater != null)
                {
                    materialname = mater.Name;
                    if (materialname.Length > 0) break;
                }
            }
            FamilyInstancedata fmd = new FamilyInstancedata();
            if (gCatId == BuiltInCategory.OST_PipeAccessory || gCatId == BuiltInCategory.OST_PipeFitting || gCatId == BuiltInCategory.OST_DuctCurves || gCatId == BuiltInCategory.OST_MechanicalEquipment || gCatId == BuiltInCategory.OST_PipeCurves)
            {
                Plant3DPartData pd = new Plant3DPartData();
                GeneralUtils.GetPlant3DData(ele, ref pd);
                fmd.Name = ele.Name;
                if (ele is FamilyInstance)
                {
                    FamilyInstance fc = ele as FamilyInstance;
                    if (fc.Symbol != null)
                    {
                        fmd.Name = fc.Symbol.FamilyName;
                    }
                }
                fmd.Eid = ele.Id;
                fmd.Category = categoryname;
                fmd.Material = materialname;
                fmd.FamilyType = gCatId.ToString();
                fmd.Index = _AllfamilyData.Count - 1;
                ElementId lvlId = ele.LevelId;
                Level ll = _doc.GetElement(lvlId) as Level;
                if (ll != null)
                    fmd.Level = ll.Name;
                else fmd.Level = "-";
                if (gCatId == BuiltInCategory.OST_PipeCurves && ele is Pipe)
                {
                    Pipe pipe1 = (ele as Pipe);
                    Autodesk.Revit.DB.Plumbing.PipeSegment segm = pipe1.PipeSegment;
                    if (segm != null)
                    {
                        ElementId matId = segm.MaterialId;
                        Material mat = LINKo7GV.Doc.GetElement(matId) as Material;
                        if (mat != null) fmd.Material = mat.Name;
                    }
                }
                else if(ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    if(fi != null)
                    {
                        Parameter pm = fi.LookupParameter("Material");
                        if (pm != null) fmd.Material = pm.AsValueString();
                    }
                }
                else if (ele is DirectShape)
                {
                    fmd.Material = "Generic Shape";
                }
            }
            else
            {
                fmd.Name = ele.Name;
                if (ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    fmd.Name = fi.Symbol.Name;
                    fmd.Category = fi.Symbol.FamilyName;
                }
                fmd.Eid = ele.Id;
                fmd.Material = materialname;
                fmd.FamilyType = gCatId.ToString();
                fmd.Index = _AllfamilyData.Count - 1;
                ElementId lvlId = ele.LevelId;
                if (lvlId != null)
                {
                    Level ll = _doc.GetElement(lvlId) as Level;
                    if (ll != null)
                    {
                        fmd.Level = ll.Name;
                    }
                    else fmd.Level = "-";
                }
            }
            // Direct shapes get the material "Generic Shape" and an empty Name here, so the Name
            // fallback below gives the element name or, if that is empty, the category.
            if(ele is DirectShape)
            {
                fmd.Material = "Generic Shape";
                fmd.Name = "";
            }
            // Each row gets a fresh Guid. SetFilter matches rows by it, so a rebuilt row must also
            // be put into tempDisplayedfamilyData, as SetCurrentFamilyList does.
            fmd._Guid = Guid.NewGuid();

            if (fmd.UserData.Length == 0)
            {
                fmd.UserData = fmd.Material;
            }
            if (fmd.Category.Length == 0)
            {
                if (ele.Category != null) fmd.Category = ele.Category.Name;
            }
            if (fmd.Name.Length == 0)
            {
                if(ele.Name.Length > 0)
                    fmd.Name = ele.Name;
                else
                    fmd.Name = fmd.Category;
            }
            return fmd;
        }
        /// <summary>
        /// Builds the row with SetMaterialData, then lets the ElementData from
        /// GetAllFamilyInstances supply UserData, falling back to the material when that is empty.
        /// The ElementData's Name and Category are used only when the row has none. A level of "-"
        /// is replaced by the name of the ElementData's level when that id resolves to a Level.
        /// </summary>
        void SetFamilyInstance(ElementData eleData, out FamilyInstancedata fmd, Element ele)
        {
            fmd = SetMaterialData(ele);

            fmd.ElementData = eleData;
            fmd.UserData = fmd.ElementData.UserData;
            if (fmd.UserData.Length == 0)
            {
                fmd.UserData = fmd.Material;
            }
            if (fmd.Name.Length == 0)
            {
                fmd.Name = fmd.ElementData.Name;
            }
            if (fmd.Category.Length == 0)
            {
                fmd.Category = eleData.CategoryName;
            }
            if(fmd.Level.Equals("-"))
            {
                Level level = LINKo7GV.Doc.GetElement(eleData.LevelId) as Level;
                if(level != null)
                {
                    fmd.Level = level.Name;
                }
            }
        }
        /// <summary>
        /// After a replace, rebuilds each selected row from its element. The new row is written
        /// into the master, displayed and search-base lists at the first position with the same
        /// Eid. The old Category text is kept, and rows whose element no longer exists are skipped.
        /// </summary>
        void SetCurrentFamilyList()
        {
            for (int i = 0; i < _SelectedfamilyData.Count; i++)
            {
                FamilyInstancedata fmd = _SelectedfamilyData[i];
                string smyCategory = fmd.Category;
                ElementData smyData = fmd.ElementData;
                ElementId eid = fmd.Eid;
                Element ele = _doc.GetElement(eid);
                if (ele == null) continue;
                
                // Rows without ElementData are rebuilt from the element alone.
                if (smyData != null) SetFamilyInstance(smyData, out fmd, ele);
                else fmd = SetMaterialData(ele);
                fmd.Category = smyCategory;
                _SelectedfamilyData[i] = fmd;
                for (int j = 0; j < this._AllfamilyData.Count; j++)
                {
                    if (_AllfamilyData[j].Eid.Equals(ele.Id))
                    {
                        _AllfamilyData[j] = fmd;
                        break;
                    }
                }
                for (int j = 0; j < this._DisplayedfamilyData.Count; j++)
                {
                    if (_DisplayedfamilyData[j].Eid.Equals(ele.Id))
                    {
                        _DisplayedfamilyData[j] = fmd;
                        break;
                    }
                }
                if (tempDisplayedfamilyData != null)
                {
                    for (int j = 0; j < this.tempDisplayedfamilyData.Count; j++)
                    {
                        if (tempDisplayedfamilyData[j].Eid.Equals(ele.Id))
                        {
                            tempDisplayedfamilyData[j] = fmd;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Search base for SetFilter, holding the rows produced by the last Refresh or
        /// UpdateModifyFilter.
        /// </summary>
        private ObservableCollection<FamilyInstancedata> tempDisplayedfamilyData;
        /// <summary>
        /// Return runs the text search; other keys do nothing here.
        /// </summary>
        private void FilterBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                if(e.Key.ToString() == "Return")
                {
                    SetFilter();
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 85: " + ex.Message);
            }
        }
        /// <summary>
        /// The text search only narrows the set last produced by UpdateModifyFilter or Refresh. It
        /// matches by _Guid against tempDisplayedfamilyData, so an element not in that set never
        /// shows, whatever the search text. tempDisplayedfamilyData is assigned in
        /// UpdateModifyFilter and Refresh. While it is null the search does nothing and the list
        /// stays as it was.
        /// </summary>
        void SetFilter()
        {
            try
            {
                if (tempDisplayedfamilyData == null) return;
                string sfilter = FilterBox.Text.ToUpper();
                this._DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
                foreach (FamilyInstancedata fm in _AllfamilyData)
                {
                    bool bFound = false;
                    foreach (FamilyInstancedata ftm in tempDisplayedfamilyData)
                    {
                        if (fm._Guid.ToString().Equals(ftm._Guid.ToString()))
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound)
                    {
                        if (sfilter.Length == 0) this._DisplayedfamilyData.Add(fm);
                        else
                        {
                            // Matching is a case-insensitive substring test on Name, so "beam"
                            // matches "Concrete BEAM 300". An empty box shows the whole search
                            // base.
                            if (fm.Name.ToUpper().Contains(sfilter)) this._DisplayedfamilyData.Add(fm);
                        }
                    }
                }
                FilterListView.ItemsSource = null;
                FilterListView.ItemsSource = _DisplayedfamilyData;
                NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
            }
            catch(Exception) { }
        }
        /// <summary>
        /// Any change in the box unchecks CheckAll; if it was checked, CheckAll_Unchecked then
        /// clears the list selection. With auto mode on, the search also runs on every change.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            CheckAll.IsChecked = false;
            if (!_bAutoMode) return;
            SetFilter();
        }
        /// <summary>
        /// Clears the stored symbol path and family type, then lets the user choose an .rfa file,
        /// starting in a folder derived from the registry, and saves the chosen file's folder. The
        /// file path goes into LINKo7GV._SymbolPath and PickTypeView is shown modally.
        /// LoadFamilySysmbols is requested only when that dialog reports OK, and exceptions are
        /// swallowed.
        /// </summary>
        private void MapLibraryButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                LINKo7GV._SymbolPath = "";
                LINKo7CurrentGlobalVars._savedState.familyType = null;
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                string filepath = "";
                dlg.Filter = "Revit Family Type (*.rfa)|*.rfa";
                if (GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref filepath))
                {
                    string dir = System.IO.Path.GetDirectoryName(filepath);
                    dlg.InitialDirectory = dir;
                }
                Nullable<bool> result = dlg.ShowDialog();

                if (result == true)
                {
                    string filename = dlg.FileName;
                    string path = System.IO.Path.GetDirectoryName(filename);
                    GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", path);
                    LINKo7GV._SymbolPath = filename;


                    PickTypeView fs = new PickTypeView() { ShowAllCheck = false };
                    fs.ShowDialog();
                    if(fs.OK)
                    {
                        MakeRequest(RequestId.LoadFamilySysmbols);
                    }
                }
            }
            catch { }
        }
    }
}
