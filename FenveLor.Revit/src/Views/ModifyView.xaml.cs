using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveLor.Events;
using FenveLor.HelperClasses;
using FenveLor.Models;
using FenveLor.ViewModels;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for ModifyView_Pro.xaml
    /// </summary>
    public partial class ModifyView : Page, IDockablePaneProvider, INotifyPropertyChanged
    {
        private FilterType _FilterType;
        /// <summary>
        /// Rows bound to the list. Refresh and ListFilterOptions clear and refill this same
        /// instance. UpdateModifyFilter, SetFilter and RemoveCurrentFamilyList instead assign a new
        /// collection and then reset FilterListView.ItemsSource to it.
        /// </summary>
        public ObservableCollection<FamilyInstancedata> _DisplayedfamilyData { get; private set; }
        /// <summary>
        /// Snapshot of the rows that passed the last Refresh or UpdateModifyFilter. SetFilter
        /// searches only inside it and matches rows by _Guid. It stays null until one of those two
        /// has run, and RemoveCurrentFamilyList does not change it.
        /// </summary>
        private ObservableCollection<FamilyInstancedata> tempDisplayedfamilyData;
        /// <summary>
        /// Raised only through NotifyPropertyChanged, which only the DisplayedfamilyData setter
        /// calls, so direct assignments to _DisplayedfamilyData raise nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The external event and its handler come from the constructor. MakeRequest uses both, and
        /// both are also passed to the ModifyElementView and ElementSelectView dialogs.
        /// </summary>
        private ExternalEvent m_ExEvent;
        private RequestHandler m_Handler;
        // Member variables
        // Dockable pane page ID = this class's GUID
        public static DockablePaneId PaneId = new DockablePaneId(new Guid("9054A868-938C-4366-B6BC-E0CA85562576"));
        HashSet<Autodesk.Revit.DB.Grid> _FrameGridsX = new HashSet<Autodesk.Revit.DB.Grid>();
        HashSet<Autodesk.Revit.DB.Grid> _FrameGridsY = new HashSet<Autodesk.Revit.DB.Grid>();
        private List<double> FloorHeights = new List<double>();
        private List<Level> _levels = new List<Level>();
        /// <summary>
        /// Stores the values that SetupDockablePane reads later. Only position decides whether a
        /// floating rectangle is set. Any other value, such as Right, still leaves the pane docked
        /// on the left, because SetupDockablePane writes DockPosition.Left unconditionally.
        /// </summary>
        public void SetInitialDockingParameters(int left, int right, int top, int bottom, DockPosition position)
        {
            m_position = position;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
        }

        /// <summary>
        /// With the default Left and no call to SetInitialDockingParameters with Floating, no
        /// floating rectangle is ever set.
        /// </summary>
        private DockPosition m_position = DockPosition.Left;
        /// <summary>
        /// Set by Deletem_Click just before the delete request. WakeUp reads it to decide on
        /// RefreshPartial, which reads it to take the delete branch. WakeUp, RefreshPartial and the
        /// right-click handler reset it.
        /// </summary>
        private bool _bDeleteMode;
        /// <summary>
        /// Toggled by the Auto check box. When true, each FilterBox selection-changed event runs
        /// SetFilter. When false, only the Return key in FilterBox_KeyDown starts a search.
        /// </summary>
        private bool _bAutoMode;
        /// <summary>
        /// With these defaults a floating pane spans from (1,1) to (10,10).
        /// </summary>
        private int m_left = 1;
        private int m_right = 10;
        private int m_top = 1;
        private int m_bottom = 10;
        private int _DescriptionIndex;
        /// <summary>
        /// Filled from the ModelingViewPath registry value in RefreshPallete, and keeps its
        /// previous value when that read fails.
        /// </summary>
        private string _sFolder = "";
        /// <summary>
        /// The row under the last right-click, set by SetSelectedItem. AddModifyMenuItem offers
        /// Modify only while it is non-null, and reads its FamilyType to leave out the MEP and
        /// ceiling categories.
        /// </summary>
        private FamilyInstancedata _SelectedElement;
        /// <summary>
        /// Category of the element behind the last right-clicked row. Every Is... test and the
        /// generic-model checks in the right-click handler read it. SetSelectedItem changes it only
        /// when the row's element is found, so otherwise the previous row's category stays in
        /// force.
        /// </summary>
        private BuiltInCategory _CurCategory = BuiltInCategory.INVALID;
        /// <summary>
        /// Raw collector result. SetAllFamiliesData replaces it on each rebuild and turns each
        /// entry into a row.
        /// </summary>
        private List<ElementData> _AllFamilyInstances = new List<ElementData>();
        /// <summary>
        /// Every row for the document, sorted by Name once SetAllFamiliesData finishes. All filters
        /// start from this list. RefreshPartial replaces it after a delete, and
        /// SetCurrentFamilyList edits it in place after a replace.
        /// </summary>
        private List<FamilyInstancedata> _AllfamilyData = new List<FamilyInstancedata>();
        /// <summary>
        /// Rows whose elements SetSelectedFilterItems found, cleared on every call of that method.
        /// SetCurrentFamilyList rebuilds exactly these rows after a replace, so it relies on them
        /// still describing the replaced elements.
        /// </summary>
        private List<FamilyInstancedata> _SelectedfamilyData = new List<FamilyInstancedata>();
        /// <summary>
        /// Set only by RefreshPallete. Most element lookups here go through it, so a command used
        /// before the first RefreshPallete throws on the null reference and usually ends in its
        /// catch block.
        /// </summary>
        private Document _doc;
        /// <summary>
        /// Set by ReplaceCMD before the replace dialog opens. WakeUp and the right-click handler
        /// reset it.
        /// </summary>
        private bool _bReplaceMode;
        /// <summary>
        /// When true, the right-click menu leaves out Replace.
        /// </summary>
        private bool _ShowIFCOnly;
        private IList<string> LocalGroupDesc = new List<string>();
        private bool bTansparent;
        /// <summary>
        /// The external event and handler are only stored here; nothing is requested until a
        /// command calls MakeRequest.
        /// </summary>
        public ModifyView(ExternalEvent exEvent, RequestHandler handler)
        {
            // Named controls such as RefreshButton and the column headers exist only after
            // InitializeComponent, so it must run first.
            InitializeComponent();
            // With the page as its own DataContext, XAML bindings such as DisplayedfamilyData
            // resolve against this instance.
            this.DataContext = this;
            // The Refresh label is fixed text, unlike the labels below, which pass through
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
            // Created here so that Refresh and ListFilterOptions, which only clear and add, have a
            // collection to work on before any filter replaces it.
            _DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
        }
        /// <summary>
        /// The setter raises a change only when the new collection is a different instance. Methods
        /// that assign _DisplayedfamilyData directly reset ItemsSource instead.
        /// </summary>
        public ObservableCollection<FamilyInstancedata> DisplayedfamilyData
        {
            get => _DisplayedfamilyData;
            set
            {
                if (value != _DisplayedfamilyData)
                {
                    _DisplayedfamilyData = value;
                    NotifyPropertyChanged("DisplayedfamilyData");
                }
            }
        }
        /// <summary>
        /// The ?. makes this a no-op while nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        /// <summary>
        /// The pane is hidden on start-up and docks left. The floating rectangle is used only when
        /// a floating position was set before registration.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // Remain in its docking postion on start-up by default?
            data.VisibleByDefault = false;

            // The implementation IFrameworkElement.
            data.FrameworkElement = this as FrameworkElement;

            // Set up the pane initial state, as well as your buttons. 
            data.InitialState = new DockablePaneState();
            // The docked position is fixed to Left whatever m_position holds. m_position only
            // switches the floating rectangle on.
            data.InitialState.DockPosition = DockPosition.Left;
            if (m_position == Autodesk.Revit.UI.DockPosition.Floating)
            {
                // Rectangle takes left, top, right and bottom, so m_right and m_bottom are edge
                // coordinates, not a width and height.
                data.InitialState.SetFloatingRectangle(new Rectangle(m_left, m_top, m_right, m_bottom));
            }
        }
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
        /// The order matters: the request is stored before the event is raised, so the handler sees
        /// it.
        /// </summary>
        private void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
            DozeOff();
        }
        /// <summary>
        /// Writes the ids to the shared state and then makes them the Revit selection, so the
        /// panel's record and Revit's selection hold the same ids.
        /// </summary>
        private void HighLightElements(List<ElementId> elementIds)
        {
            // The shared id list is overwritten, so ids collected in SetAllFamiliesData are lost
            // after highlighting.
            LINKo7CurrentGlobalVars._savedState.m_SeclectedIds = elementIds;
            LINKo7CurrentGlobalVars.m_UIDocument.Selection.SetElementIds(elementIds);
        }
        /// <summary>
        /// Selects in Revit every element behind the list's selected rows. Because it reuses
        /// SetSelectedFilterItems, child elements such as truss members are selected along with
        /// their parent.
        /// </summary>
        private void HighlightElementOnScreen()
        {
            try
            {
                SetSelectedFilterItems(true);
                List<ElementId> elementIds = new List<ElementId>();
                foreach (Element element in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    if (element == null) continue;
                    elementIds.Add(element.Id);
                }
                HighLightElements(elementIds);
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 86: " + ex.Message); }
        }
        /// <summary>
        /// Zoom uses visibility mode 4 and frames the selected elements. Nothing happens with an
        /// empty selection.
        /// </summary>
        private void Zoom()
        {
            try
            {
                // Refreshing the shared list first means the zoom uses the rows selected now.
                // Entries need no null check here, because SetSelectedFilterItems adds only
                // elements that GetElement found.
                SetSelectedFilterItems(true);
                // The mode is stored even when nothing ends up shown.
                LINKo7CurrentGlobalVars._savedState.VisibilityMode = 4;
                List<ElementId> elementIds = new List<ElementId>();
                foreach (Element element in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    elementIds.Add(element.Id);
                }
                if (elementIds.Count > 0)
                {
                    // ShowElements frames the elements in the active view, and HighLightElements
                    // then also makes them the Revit selection.
                    LINKo7CurrentGlobalVars.m_UIDocument.ShowElements(elementIds);
                    HighLightElements(elementIds);
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 13: " + ex.Message); }

        }
        /// <summary>
        /// The menu entry and a double-click on the list both lead to Zoom.
        /// </summary>
        private void Zoommmnu_Click(object sender, RoutedEventArgs e)
        {
            Zoom();
        }
        /// <summary>
        /// Selects the row matching the pending id, then clears the id so each id is applied once.
        /// </summary>
        public void HighlightElement()
        {
            try
            {
                // Nothing happens while no id is pending.
                if (LINKo7CurrentGlobalVars._savedState.m_SeclectedId != null)
                {
                    // All rows are deselected first, so at most one row ends up selected. If no
                    // row has the pending id, every row stays deselected and the id stays pending
                    // for the next call.
                    foreach (FamilyInstancedata fam in _AllfamilyData)
                    {
                        fam.IsSelected = false;
                    }
                    foreach (FamilyInstancedata fam in _AllfamilyData)
                    {
                        if (fam.Eid.Equals(LINKo7CurrentGlobalVars._savedState.m_SeclectedId))
                        {
                            fam.IsSelected = true;
                            LINKo7CurrentGlobalVars._savedState.m_SeclectedId = null;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 87: " + ex.Message); }
        }
        /// <summary>
        /// Uses SelectedIndex into DisplayedfamilyData, so it relies on the list being bound to
        /// that collection in the same order.
        /// </summary>
        private void SetSelectedItem()
        {
            try
            {
                // The two guards return early for -1, meaning nothing is selected, and for an
                // index past the end of DisplayedfamilyData.
                int index = FilterListView.SelectedIndex;
                if (index < 0) return;
                if (DisplayedfamilyData.Count <= index) return;
                FamilyInstancedata fm = DisplayedfamilyData[index];
                if (fm != null)
                {
                    // The shared list is cleared before the lookup. If the element is gone, the
                    // list ends empty while _SelectedElement still gets the row.
                    LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                    Element ele = _doc.GetElement(fm.Eid);
                    if (ele != null)
                    {
                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                        // The category cast assumes the element has a category; a null category
                        // falls into the catch.
                        _CurCategory = (BuiltInCategory)ele.Category.Id.Value;
                    }
                    _SelectedElement = fm;
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 88: " + ex.Message); }
        }
        /// <summary>
        /// Auto mode on means FilterBox changes filter at once.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            _bAutoMode = true;
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _bAutoMode = false;
        }
        /// <summary>
        /// Hide stores mode 1 before MakeRequest, because the request is raised inside MakeRequest.
        /// </summary>
        private void FilterHide()
        {
            try
            {
                SetSelectedFilterItems(true);
                LINKo7CurrentGlobalVars._savedState.VisibilityMode = 1;
                MakeRequest(RequestId.ViewSelectedElements);
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 89: " + ex.Message); }

        }
        /// <summary>
        /// These tests read _CurCategory, taken from the right-clicked row by SetSelectedItem, so
        /// they describe that row and not each selected element. Columns cover both the structural
        /// and the architectural category.
        /// </summary>
        private bool IsColumn()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_StructuralColumns ||
                (int)_CurCategory == (int)BuiltInCategory.OST_Columns;
        }

        private bool IsBeam()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_StructuralFraming;
        }
        private bool IsWall()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_Walls;
        }
        private bool IsDoor()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_Doors;
        }
        private bool IsWindow()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_Windows;
        }
        private bool IsFooting()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_StructuralFoundation;
        }
        private bool IsStair()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_Stairs;
        }
        private bool IsRailing()
        {
            // A railing is matched either by its raw category value or by OST_StairsRailing.
            return (long)_CurCategory == -2000175L ||
                (int)_CurCategory == (int)BuiltInCategory.OST_StairsRailing;
        }
        private bool IsFloor()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_Floors;
        }
        private bool IsRoof()
        {
            return (int)_CurCategory == (int)BuiltInCategory.OST_Roofs;
        }
        /// <summary>
        /// Adds Modify only when there is one selected element, or when all selected elements share
        /// a category name, and the first selected row is not one of the listed MEP or ceiling
        /// types. The submenu depends on the category of the row that was right-clicked.
        /// </summary>
        private void AddModifyMenuItem(ref ContextMenu menu)
        {
            try
            {
                // This refresh also serves the Modify commands, because ApplyUpdate only counts
                // m_SelectedObjects and does not refresh it.
                SetSelectedFilterItems(true);
                bool AllAreTheSame = false;
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count == 1)
                {
                    AllAreTheSame = true; // only one element selected
                }
                else
                {
                    // With no selected objects the set stays empty, Names.Count is 0 and Modify is
                    // left out.
                    HashSet<string> Names = new HashSet<string>();
                    foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                    {
                        if (ele != null)
                        {
                            string name = ele.Name;
                            // Grouping uses the category name, not the element name, so different
                            // types in one category still count as the same.
                            Names.Add(ele.Category.Name);
                        }
                    }
                    if (Names.Count == 1)
                    {
                        AllAreTheSame = true;
                    }
                }
                // FamilyType holds the BuiltInCategory name written by SetMaterialData, for
                // example "OST_Ducts", so these are plain string comparisons.
                if (AllAreTheSame && _SelectedElement != null &&
                    _SelectedElement.FamilyType != "OST_Ceilings" &&
                    _SelectedElement.FamilyType != "OST_PipeAccessory" &&
                    _SelectedElement.FamilyType != "OST_PipeFitting" &&
                    _SelectedElement.FamilyType != "OST_DuctFittings" &&
                    _SelectedElement.FamilyType != "OST_FlexDucts" &&
                    _SelectedElement.FamilyType != "OST_DuctFitting" &&
                    _SelectedElement.FamilyType != "OST_Ducts" &&
                    _SelectedElement.FamilyType != "OST_DuctTerminal" &&
                    _SelectedElement.FamilyType != "OST_MechanicalEquipment" &&
                    _SelectedElement.FamilyType != "OST_Conduit" &&
                    _SelectedElement.FamilyType != "OST_DuctCurves" &&
                    _SelectedElement.FamilyType != "OST_PipeCurves")
                {
                    // The Modify item is added before its sub-items. For a category that none of
                    // the tests in AddModifyMenus match, such as furniture, it appears with no
                    // sub-items.
                    MenuItem modifyMnu = new MenuItem();
                    modifyMnu.Header = LINKo7GV.Translate("Modify");
                    menu.Items.Add(modifyMnu);
                    AddModifyMenus(ref modifyMnu);
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 90: " + ex.Message); }
        }
        /// <summary>
        /// Each category gets only the modes it supports, and the category tests return after the
        /// first match. For example, floors and roofs get only Z Offset. The order matters when a
        /// category matches more than one test.
        /// </summary>
        private void AddModifyMenus(ref MenuItem menu)
        {
            // Roofs and floors are tested first and offer only Z Offset.
            if (IsRoof() || IsFloor())
            {
                MenuItem offsetZFloorMnu = new MenuItem();
                offsetZFloorMnu.Header = LINKo7GV.Translate("Z Offset");
                offsetZFloorMnu.Click += OffsetZFloor_Click;
                menu.Items.Add(offsetZFloorMnu);
                return;
            }
            // Columns offer rotation, X, Y and Z offsets, and height.
            if (IsColumn())
            {
                MenuItem angleColumnMnu = new MenuItem();
                angleColumnMnu.Header = LINKo7GV.Translate("Rotation Angle");
                angleColumnMnu.Click += AngleColumn_Click;
                menu.Items.Add(angleColumnMnu);

                MenuItem offsetXColumnMnu = new MenuItem();
                offsetXColumnMnu.Header = LINKo7GV.Translate("X Offset");
                offsetXColumnMnu.Click += OffsetXColumn_Click;
                menu.Items.Add(offsetXColumnMnu);

                MenuItem offsetYColumnMnu = new MenuItem();
                offsetYColumnMnu.Header = LINKo7GV.Translate("Y Offset");
                offsetYColumnMnu.Click += OffsetYColumn_Click;
                menu.Items.Add(offsetYColumnMnu);

                MenuItem offsetZColumnMnu = new MenuItem();
                offsetZColumnMnu.Header = LINKo7GV.Translate("Z Offset");
                offsetZColumnMnu.Click += OffsetZColumn_Click;
                menu.Items.Add(offsetZColumnMnu);

                MenuItem heightColumnMnu = new MenuItem();
                heightColumnMnu.Header = LINKo7GV.Translate("Height");
                heightColumnMnu.Click += HeightColumn_Click;
                menu.Items.Add(heightColumnMnu);
                return;
            }
            // Beams offer Beta Angle, which sets the same Angle mode as column rotation. They also
            // offer offsets, Length and Z Justification, and Z Justification is offered nowhere
            // else.
            if (IsBeam())
            {
                MenuItem angleBeamMnu = new MenuItem();
                angleBeamMnu.Header = LINKo7GV.Translate("Beta Angle");
                angleBeamMnu.Click += AngleBeam_Click;
                menu.Items.Add(angleBeamMnu);

                MenuItem offsetXBeamMnu = new MenuItem();
                offsetXBeamMnu.Header = LINKo7GV.Translate("X Offset");
                offsetXBeamMnu.Click += OffsetXBeam_Click;
                menu.Items.Add(offsetXBeamMnu);

                MenuItem offsetYBeamMnu = new MenuItem();
                offsetYBeamMnu.Header = LINKo7GV.Translate("Y Offset");
                offsetYBeamMnu.Click += OffsetYBeam_Click;
                menu.Items.Add(offsetYBeamMnu);

                MenuItem offsetZBeamMnu = new MenuItem();
                offsetZBeamMnu.Header = LINKo7GV.Translate("Z Offset");
                offsetZBeamMnu.Click += OffsetZBeam_Click;
                menu.Items.Add(offsetZBeamMnu);

                MenuItem lengthBeamMnu = new MenuItem();
                lengthBeamMnu.Header = LINKo7GV.Translate("Length");
                lengthBeamMnu.Click += LengthBeam_Click;
                menu.Items.Add(lengthBeamMnu);
                MenuItem ZJustMnu = new MenuItem();
                ZJustMnu.Header = LINKo7GV.Translate("Z Justification");
                ZJustMnu.Click += ZJust_Click;
                menu.Items.Add(ZJustMnu);
                return;
            }
            // Walls offer X, Y and Z offsets, length and height, but no angle.
            if (IsWall())
            {
                MenuItem offsetXWallMnu = new MenuItem();
                offsetXWallMnu.Header = LINKo7GV.Translate("X Offset");
                offsetXWallMnu.Click += OffsetXWall_Click;
                menu.Items.Add(offsetXWallMnu);

                MenuItem offsetYWallMnu = new MenuItem();
                offsetYWallMnu.Header = LINKo7GV.Translate("Y Offset");
                offsetYWallMnu.Click += OffsetYWall_Click;
                menu.Items.Add(offsetYWallMnu);

                MenuItem offsetZWallMnu = new MenuItem();
                offsetZWallMnu.Header = LINKo7GV.Translate("Z Offset");
                // Walls reuse the beam Z handler; both only set the ZOffset mode.
                offsetZWallMnu.Click += OffsetZBeam_Click;
                menu.Items.Add(offsetZWallMnu);

                MenuItem lengthWallMnu = new MenuItem();
                lengthWallMnu.Header = LINKo7GV.Translate("Length");
                lengthWallMnu.Click += LengthWall_Click;
                menu.Items.Add(lengthWallMnu);

                MenuItem heightWallMnu = new MenuItem();
                heightWallMnu.Header = LINKo7GV.Translate("Height");
                heightWallMnu.Click += HeightWall_Click;
                menu.Items.Add(heightWallMnu);
                return;
            }
            // Doors and windows offer X and Z offsets only, with no Y.
            if (IsDoor() || IsWindow())
            {
                MenuItem offsetXDoor = new MenuItem();
                offsetXDoor.Header = LINKo7GV.Translate("X Offset");
                offsetXDoor.Click += OffsetXDoor_Click;
                menu.Items.Add(offsetXDoor);
                MenuItem offsetZDoor = new MenuItem();
                offsetZDoor.Header = LINKo7GV.Translate("Z Offset");
                offsetZDoor.Click += OffsetZDoor_Click;
                menu.Items.Add(offsetZDoor);
                return;
            }
            if (IsFooting())
            {
                // Foundation slabs and bearing footings get Z Offset only; rotation and X/Y
                // offsets are offered only for other footings.
                if (LINKo7CurrentGlobalVars._savedState.IsFoundationSlab || LINKo7CurrentGlobalVars._savedState.IsBearingFooting) { }
                else
                {
                    MenuItem angleFootMnu = new MenuItem();
                    angleFootMnu.Header = LINKo7GV.Translate("Rotation Angle");
                    angleFootMnu.Click += AngleFoot_Click;
                    menu.Items.Add(angleFootMnu);

                    MenuItem offsetXFootMnu = new MenuItem();
                    offsetXFootMnu.Header = LINKo7GV.Translate("X Offset");
                    offsetXFootMnu.Click += OffsetXFoot_Click;
                    menu.Items.Add(offsetXFootMnu);

                    MenuItem offsetYFootMnu = new MenuItem();
                    offsetYFootMnu.Header = LINKo7GV.Translate("Y Offset");
                    offsetYFootMnu.Click += OffsetYFoot_Click;
                    menu.Items.Add(offsetYFootMnu);
                }

                MenuItem offsetZFootMnu = new MenuItem();
                offsetZFootMnu.Header = LINKo7GV.Translate("Z Offset");
                offsetZFootMnu.Click += OffsetZFoot_Click;
                menu.Items.Add(offsetZFootMnu);
                return;
            }
            // Railings offer Z offset only.
            if (IsRailing())
            {
                MenuItem offsetZRailingMnu = new MenuItem();
                offsetZRailingMnu.Header = LINKo7GV.Translate("Z Offset");
                offsetZRailingMnu.Click += OffsetZFootRailing_Click;
                menu.Items.Add(offsetZRailingMnu);
                return;
            }
            // Stairs are tested last and get X and Y offsets. No return is needed because nothing
            // follows this block.
            if (IsStair())
            {
                MenuItem offsetXStair = new MenuItem();
                offsetXStair.Header = LINKo7GV.Translate("X Offset");
                offsetXStair.Click += OffsetXStair_Click;
                menu.Items.Add(offsetXStair);
                MenuItem offsetYStair = new MenuItem();
                offsetYStair.Header = LINKo7GV.Translate("Y Offset");
                // Stair Y reuses the footing Y handler. Both only set YOffset before opening the
                // dialog.
                offsetYStair.Click += OffsetYFoot_Click;
                menu.Items.Add(offsetYStair);
            }

        }

        /// <summary>
        /// Each click handler below follows the same pattern. It writes _ElementModifyMode to the
        /// shared state and then calls ApplyUpdate, so the mode is set before the dialog is
        /// created.
        /// </summary>
        private void OffsetZFootRailing_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        /// <summary>
        /// Flip appears only when every non-null selected element is a wall, door or window. chk is
        /// compared with the full count, so any null entry hides it.
        /// </summary>
        private void AddFlipMenuItem(ref ContextMenu menu)
        {
            try
            {
                // Returns without a Flip item when no selected row has an existing element.
                if (!SetSelectedFilterItems(true)) return;
                int size = LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count;
                int chk = 0;
                foreach (Element ele in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    if (ele == null) continue;
                    // An element with no category throws on this line. The catch then reports
                    // Error 91 and no Flip item is added.
                    BuiltInCategory cg = (BuiltInCategory)ele.Category.Id.Value;
                    if (cg == BuiltInCategory.OST_Walls || cg == BuiltInCategory.OST_Doors || cg == BuiltInCategory.OST_Windows)
                    {
                        chk++;
                    }
                }
                // For example, three rows holding two walls and one floor give chk 2 and size 3,
                // so no Flip.
                if (chk == size && chk > 0)
                {
                    MenuItem flipmnu = new MenuItem() { Header = LINKo7GV.Translate("Flip") };
                    flipmnu.Click += Flipm_Click;
                    menu.Items.Add(flipmnu);
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 91: " + ex.Message); }

        }
        private void Flipm_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelectedFilterItems(true);
                // The selection is copied again at click time, so the flip acts on the rows
                // selected when the item is clicked.
                MakeRequest(RequestId.FlipWalls);
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 92: " + ex.Message); }

        }
        private void AddTransparencyMenuItem(ref ContextMenu menu)
        {
            // Offers eleven fixed levels from 0% to 95%. Each has its own handler, which stores
            // the percentage in the shared state.
            MenuItem modifyMnu = new MenuItem();
            modifyMnu.Header = LINKo7GV.Translate("Transparency");
            menu.Items.Add(modifyMnu);

            MenuItem offset0menu = new MenuItem() { Header = "0%" };
            offset0menu.Click += TranspItemmnu0_Click;
            modifyMnu.Items.Add(offset0menu);

            MenuItem offset10menu = new MenuItem() { Header = "10%" };
            offset10menu.Click += TranspItemmnu10_Click;
            modifyMnu.Items.Add(offset10menu);

            MenuItem offset20menu = new MenuItem() { Header = "20%" };
            offset20menu.Click += TranspItemmnu20_Click;
            modifyMnu.Items.Add(offset20menu);

            MenuItem offset30menu = new MenuItem() { Header = "30%" };
            offset30menu.Click += TranspItemmnu30_Click;
            modifyMnu.Items.Add(offset30menu);

            MenuItem offset40menu = new MenuItem() { Header = "40%" };
            offset40menu.Click += TranspItemmnu40_Click;
            modifyMnu.Items.Add(offset40menu);

            MenuItem offset50menu = new MenuItem() { Header = "50%" };
            offset50menu.Click += TranspItemmnu50_Click;
            modifyMnu.Items.Add(offset50menu);

            MenuItem offset60menu = new MenuItem() { Header = "60%" };
            offset60menu.Click += TranspItemmnu60_Click;
            modifyMnu.Items.Add(offset60menu);

            MenuItem offset70menu = new MenuItem() { Header = "70%" };
            offset70menu.Click += TranspItemmnu70_Click;
            modifyMnu.Items.Add(offset70menu);

            MenuItem offset80menu = new MenuItem() { Header = "80%" };
            offset80menu.Click += TranspItemmnu80_Click;
            modifyMnu.Items.Add(offset80menu);

            MenuItem offset90menu = new MenuItem() { Header = "90%" };
            offset90menu.Click += TranspItemmnu90_Click;
            modifyMnu.Items.Add(offset90menu);

            // This entry is labelled 95% and sends 95, not the 99 in its variable and handler
            // names.
            MenuItem offset99menu = new MenuItem() { Header = "95%" };
            offset99menu.Click += TranspItemmnu99_Click;
            modifyMnu.Items.Add(offset99menu);

        }
        private void AddToDeleteMenuItem(ref ContextMenu menu)
        {
            // Shown in bold red. Its handler asks for confirmation before any request is made.
            MenuItem deloptions = new MenuItem() { Header = LINKo7GV.Translate("Delete") };
            deloptions.Foreground = System.Windows.Media.Brushes.Red;
            deloptions.FontWeight = FontWeights.Bold;
            deloptions.Click += new RoutedEventHandler(Deletem_Click);
            menu.Items.Add(deloptions);
        }
        private void Deletem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SetSelectedFilterItems(true);
                // With nothing selected the click does nothing and no confirmation is shown.
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0)
                {
                    if (!GeneralUtils.MessageAsk("Are you sure you want to delete selected elements?")) return;
                    // The flag is set before the request, so the WakeUp after this delete runs
                    // RefreshPartial with the delete branch.
                    _bDeleteMode = true;
                    MakeRequest(RequestId.DeleteSelectedElements);
                }

            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 93: " + ex.Message); }

        }

        private void TranspItemmnu90_Click(object sender, RoutedEventArgs e)
        {
            // Each transparency handler returns without a request when SetSelectedFilterItems
            // finds nothing. Otherwise it stores its percentage before MakeRequest.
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
        private void AddToSelectAllMenuItem(ref ContextMenu menu)
        {
            // Selects every row in the list. It does not touch the shared selection; the next
            // command copies it.
            MenuItem selectallmenu = new MenuItem() { Header = LINKo7GV.Translate("Select All") };
            selectallmenu.Foreground = System.Windows.Media.Brushes.Blue;
            selectallmenu.FontWeight = FontWeights.Bold;
            selectallmenu.Click += new RoutedEventHandler(SelectAllm_Click);
            menu.Items.Add(selectallmenu);
        }
        private void AddFitMenuItem(ref ContextMenu menu)
        {
            // Labelled Restore Color; it runs Fitmnu_Click, which reads the stored colours.
            MenuItem fitmnu = new MenuItem() { Header = LINKo7GV.Translate("Restore Color") };
            fitmnu.Click += Fitmnu_Click;
            menu.Items.Add(fitmnu);
        }
        /// <summary>
        /// Restores each selected element's colour from the "COLOR" entity, stored as "r,g,b".
        /// Entries that do not split into exactly three parts, or that fail to convert, are
        /// skipped. The request is sent only when at least one colour was read.
        /// </summary>
        private void Fitmnu_Click(object sender, RoutedEventArgs e)
        {
            // The return value is ignored. With nothing selected the loop below has no elements,
            // Reds stays empty and no request is sent.
            SetSelectedFilterItems(true);
            // The three lists are cleared first, so they hold only colours read in this call, one
            // entry per element in loop order.
            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();
            string guid = SchemaUtils.m_csAutoCADPlant3DGUID;
            Entity entity = null;
            // If the schema is not found, the method returns with the colour lists already empty.
            Schema schema = Schema.Lookup(new Guid(guid));
            if (schema == null) return;
            foreach (Element element in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
            {
                // Elements no longer valid, such as deleted ones, are skipped.
                if (!element.IsValidObject) continue;
                entity = element.GetEntity(schema);
                if (entity.IsValid())
                {
                    string sValue = entity.Get<string>("COLOR");
                    if (sValue != null)
                    {
                        String[] strlist = sValue.Split(',');
                        if (strlist.Length == 3)
                        {
                            try
                            {
                                LINKo7GV.Reds.Add(Convert.ToInt32(strlist[0]));
                                LINKo7GV.Greens.Add(Convert.ToInt32(strlist[1]));
                                LINKo7GV.Blues.Add(Convert.ToInt32(strlist[2]));
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }
            try
            {
                // If no colour was read, no request is sent, so elements without a usable COLOR
                // entry leave the view unchanged.
                if (LINKo7GV.Reds.Count > 0)
                {
                    MakeRequest(RequestId.ApplyColorInVew);
                }
            }
            catch (Exception) { }
        }
        private void AddSeperator(ref ContextMenu menu)
        {
            Separator menuSeparator = new Separator();
            menu.Items.Add(menuSeparator);
        }
        private void DisplyMenu(ref ContextMenu menu)
        {

            // View items come first, then Select All.
            AddViewMenuItems(ref menu);
            AddToSelectAllMenuItem(ref menu);

        }
        private void FilterIsolate_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedFilterItems(true);
            // Isolate stores mode 0. Hide, Show, Show All and Zoom use 1, 2, 3 and 4.
            LINKo7CurrentGlobalVars._savedState.VisibilityMode = 0;
            MakeRequest(RequestId.ViewSelectedElements);
        }
        private void FilterHide_Click(object sender, RoutedEventArgs e)
        {
            FilterHide();
        }
        private void AddViewMenuItems(ref ContextMenu menu)
        {
            // Menu order: Isolate, Hide, Show, Zoom, Show All, then a separator.
            MenuItem isomnu = new MenuItem() { Header = LINKo7GV.Translate("Isolate") };
            isomnu.Click += FilterIsolate_Click;
            menu.Items.Add(isomnu);

            MenuItem hidemnu = new MenuItem() { Header = LINKo7GV.Translate("Hide") };
            hidemnu.Click += FilterHide_Click;
            menu.Items.Add(hidemnu);

            // The hidemnu variable is reused for Show. The Hide item was already added, so it is
            // unaffected.
            hidemnu = new MenuItem() { Header = LINKo7GV.Translate("Show") };
            hidemnu.Click += FilterShow_Click;
            menu.Items.Add(hidemnu);

            MenuItem zoomnu = new MenuItem() { Header = LINKo7GV.Translate("Zoom") };
            zoomnu.Click += Zoommmnu_Click;
            menu.Items.Add(zoomnu);


            MenuItem shownu = new MenuItem() { Header = LINKo7GV.Translate("Show All") };
            shownu.Click += FilterShowAll_Click;
            menu.Items.Add(shownu);
            AddSeperator(ref menu);
        }
        private void FilterShow_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedFilterItems(true);
            LINKo7CurrentGlobalVars._savedState.VisibilityMode = 2;
            MakeRequest(RequestId.ViewSelectedElements);
        }
        private void FilterShowAll_Click(object sender, RoutedEventArgs e)
        {
            // Show All still copies the list's selection into the shared list, the same as the
            // other view items.
            SetSelectedFilterItems(false);
            LINKo7CurrentGlobalVars._savedState.VisibilityMode = 3;
            MakeRequest(RequestId.ViewSelectedElements);
        }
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
        /// <summary>
        /// Stairs reuse XOffset here and the footing Y handler for Y. The stair menu has no Z
        /// entry.
        /// </summary>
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
        /// <summary>
        /// Doors and windows share ZOffset with columns, beams, walls, footings, floors and
        /// railings. Each category has its own handler, but they store the same value.
        /// </summary>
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
        /// <summary>
        /// Z Justification is offered only for beams.
        /// </summary>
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
        /// <summary>
        /// Beta Angle for beams stores the same Angle mode that column and footing rotation use.
        /// </summary>
        private void AngleBeam_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Angle;
            ApplyUpdate();
        }

        /// <summary>
        /// Opens the modeless modify dialog, owned by the main window, for the mode set just before
        /// the call. Show returns at once, so result is read before the user has answered. Nothing
        /// opens with no selection.
        /// </summary>
        private void ApplyUpdate()
        {
            // No selection refresh happens here. m_SelectedObjects still holds what
            // SetSelectedFilterItems found when AddModifyMenuItem built the menu.
            if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0)
            {
                ModifyElementView dlg = new ModifyElementView(m_ExEvent, m_Handler);
                // The owner window is taken from the Revit process's main window handle, so the
                // dialog stays in front of it.
                System.Windows.Interop.HwndSource parent = System.Windows.Interop.HwndSource.FromHwnd(Process.GetCurrentProcess().MainWindowHandle);
                dlg.Owner = parent.RootVisual as System.Windows.Window;
                dlg.Show();
                Boolean result = dlg.OK;
            }
        }
        private void AddReplaceMenuItem(ref ContextMenu menu)
        {
            // Replace is followed by a separator, which sets it apart from Flip and the colour
            // items.
            MenuItem replaceMnu = new MenuItem();
            replaceMnu.Header = LINKo7GV.Translate("Replace");
            replaceMnu.Click += Replacem_Click;
            menu.Items.Add(replaceMnu);
            AddSeperator(ref menu);
        }
        private void Replacem_Click(object sender, RoutedEventArgs e)
        {
            ReplaceCMD();
        }


        private void OffsetZFloor_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.ZOffset;
            ApplyUpdate();
        }
        private void Colorcmnu1_Click(object sender, RoutedEventArgs e)
        {
            ColorCMD();
        }
        /// <summary>
        /// Applies a picked colour to the selection. Pure black (0,0,0) is treated the same as no
        /// choice, so black cannot be applied here.
        /// </summary>
        private void ColorCMD()
        {
            try
            {
                ColorSelectionDialog dlg = new ColorSelectionDialog();
                dlg.Show();
                Autodesk.Revit.DB.Color clr = dlg.SelectedColor;
                if (clr != null)
                {
                    if (clr.Red > 0 || clr.Blue > 0 || clr.Green > 0)
                    {
                        // The selection is read after a colour is chosen, so the colour goes to
                        // the rows selected at that point. An empty selection sends nothing.
                        SetSelectedFilterItems(true);
                        if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count > 0)
                        {
                            // The three channels are stored before MakeRequest raises the event.
                            LINKo7CurrentGlobalVars._savedState.R = clr.Red;
                            LINKo7CurrentGlobalVars._savedState.B = clr.Blue;
                            LINKo7CurrentGlobalVars._savedState.G = clr.Green;
                            MakeRequest(RequestId.ChangeElementColor);
                        }
                    }
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 94: " + ex.Message); }
        }


        /// <summary>
        /// Shows every row that has a name and marks the filter as on.
        /// </summary>
        private void ListFilterOptions()
        {
            try
            {
                // The same instance is cleared and refilled, so the bound list updates through
                // collection-change notifications without an ItemsSource reset.
                _DisplayedfamilyData.Clear();
                foreach (FamilyInstancedata lvi in _AllfamilyData)
                {
                    // Rows with a null Name are left out, here and in UpdateModifyFilter.
                    if (lvi.Name == null) continue;
                    _DisplayedfamilyData.Add(lvi);
                }
                // The counter shows the number of displayed rows.
                NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
                LINKo7CurrentGlobalVars._savedState.IsFilterOn = true;
            }
            catch { }
        }
        /// <summary>
        /// Reads the saved folder, then rebuilds all rows for the document.
        /// </summary>
        public void RefreshPallete(Document doc)
        {
            // _doc is set before the try, so even if the refresh fails, later commands work
            // against this document.
            _doc = doc;
            try
            {
                String sFoldername = "";
                // When the registry read fails, _sFolder keeps its previous value.
                if (GeneralUtils.ReadFromRegistry("ModelingViewPath", "Path", ref sFoldername))
                {
                    _sFolder = sFoldername;
                }
                Refresh();
            }
            catch { }
        }
        /// <summary>
        /// Called after a request has been handled: redraws the view, then performs a partial
        /// refresh only if the last action was a replace or a delete.
        /// </summary>
        public void WakeUp()
        {
            try
            {
                // If redrawing throws, the catch swallows the exception and both flags stay set
                // until the next right-click or WakeUp.
                LINKo7CurrentGlobalVars.m_UIDocument.RefreshActiveView();
                if (_bReplaceMode || _bDeleteMode) RefreshPartial();
                _bReplaceMode = false;
                _bDeleteMode = false;
            }
            catch (Exception ex)
            {

            }
        }
        private void SelectAllm_Click(object sender, RoutedEventArgs e)
        {
            FilterListView.SelectAll();
        }
        private void Refresh()
        {
            GeneralUtils.Refresh(FilterListView);
            // Clears through the property, so the bound collection empties before the rows are
            // rebuilt.
            DisplayedfamilyData.Clear();
            // Rows are rebuilt first, then copied into the display list, then snapshotted, because
            // ListFilterOptions reads the new _AllfamilyData.
            SetAllFamiliesData();
            ListFilterOptions();
            // The snapshot is a new collection of the same row objects, so SetFilter's Guid match
            // finds every displayed row.
            tempDisplayedfamilyData = new ObservableCollection<FamilyInstancedata>(_DisplayedfamilyData);
        }
        /// <summary>
        /// Called from WakeUp after a delete or replace has run. After a delete, rows whose element
        /// is gone are dropped from both the full and the displayed list. Rows that were not
        /// displayed are kept without checking whether their element still exists.
        /// </summary>
        public void RefreshPartial()
        {
            if (_bDeleteMode)
            {
                List<FamilyInstancedata> tempFamilies = new List<FamilyInstancedata>();
                // Each row of the full list is compared with every displayed row, so the work
                // grows with the product of the two counts.
                for (int i = 0; i < _AllfamilyData.Count; i++)
                {
                    bool b = false;
                    for (int j = 0; j < _DisplayedfamilyData.Count; j++)
                    {
                        if (_AllfamilyData[i].IsEqualTo(_DisplayedfamilyData[j]))
                        {
                            // A displayed row survives only if its element can still be fetched.
                            if (_doc.GetElement(_AllfamilyData[i].Eid) != null) tempFamilies.Add(_AllfamilyData[i]);
                            b = true;
                        }
                    }
                    if (!b) tempFamilies.Add(_AllfamilyData[i]);
                }
                _AllfamilyData = tempFamilies;
                // RemoveCurrentFamilyList then rebuilds the displayed list from the trimmed
                // _AllfamilyData. The snapshot is left as it was, but SetFilter walks
                // _AllfamilyData, so deleted rows do not come back through it.
                RemoveCurrentFamilyList();
                _bDeleteMode = false;
            }
            else
            {
                // Any call that does not follow a delete is handled as one following a replace.
                SetCurrentFamilyList();
            }

        }
        /// <summary>
        /// Keeps newly selected rows in view.
        /// </summary>
        private void FilterListView_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            System.Collections.IList items = e.AddedItems;
            if (items != null) (sender as ListView).ScrollIntoView(items);
        }
        /// <summary>
        /// Builds a new context menu each time a row is right-clicked, from the selected rows.
        /// Modify and Replace appear only when every selected row has the same family type. Generic
        /// models are limited to the transparency, colour, view and delete items.
        /// </summary>
        private void FilterListView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Collects the FamilyType of each selected row. One distinct value means every
                // selected row shares a category.
                HashSet<string> cats = new HashSet<string>();
                System.Collections.IList items = FilterListView.SelectedItems;
                if (items == null) return;

                try
                {
                    // A selected item that is not a FamilyInstancedata ends the loop in the inner
                    // catch, and cats keeps the values gathered so far.
                    foreach (FamilyInstancedata dt in items)
                    {
                        cats.Add(dt.FamilyType);
                    }
                }
                catch (Exception ex)
                {
                }
                // This must run before the menu is built: it sets _CurCategory and
                // _SelectedElement, which the category tests and AddModifyMenuItem read.
                SetSelectedItem();
                // Any pending replace or delete flag is reset here, so WakeUp only does a partial
                // refresh for the action started from this menu.
                _bReplaceMode = false;
                _bDeleteMode = false;
                LINKo7CurrentGlobalVars._savedState.menumode = 4;
                // A fresh menu is built on every right-click and attached to the sender cast to
                // ListViewItem, so the handler is expected on the list's items and the menu
                // reflects the selection at the moment of the click.
                ContextMenu cmenu = new ContextMenu();

                // With no rows selected, cats is empty and neither Modify nor Replace is offered.
                if (cats.Count == 1 && (int)_CurCategory != (int)BuiltInCategory.OST_GenericModel)
                {
                    AddModifyMenuItem(ref cmenu);
                }
                if (!_ShowIFCOnly && cats.Count == 1 && (int)_CurCategory != (int)BuiltInCategory.OST_GenericModel)
                {
                    AddReplaceMenuItem(ref cmenu);
                }
                // Generic models get no Flip or Restore Color.
                if ((int)_CurCategory != (int)BuiltInCategory.OST_GenericModel)
                {
                    AddFlipMenuItem(ref cmenu);
                    AddFitMenuItem(ref cmenu);
                }

                // Transparency, Change Color, the view items, Select All and Delete are added for
                // every category.
                AddTransparencyMenuItem(ref cmenu);
                MenuItem clrmenu = new MenuItem() { Header = LINKo7GV.Translate("Change Color") };
                clrmenu.Click += Colorcmnu1_Click;
                cmenu.Items.Add(clrmenu);
                AddSeperator(ref cmenu);
                DisplyMenu(ref cmenu);
                AddSeperator(ref cmenu);
                AddToDeleteMenuItem(ref cmenu);

                (sender as ListViewItem).ContextMenu = cmenu;

            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 82: " + ex.Message); }

        }
        /// <summary>
        /// Checking or clearing Select All selects or deselects every row. FilterBox changes clear
        /// the check.
        /// </summary>
        private void CheckAll_Checked(object sender, RoutedEventArgs e)
        {
            FilterListView.SelectAll();
        }

        private void CheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            FilterListView.UnselectAll();
        }
        public void ShowPane()
        {
        }
        /// <summary>
        /// Adds picked elements to the shared profile list and copies the whole list out, so the
        /// caller clears it first. Cancelling the pick returns false.
        /// </summary>
        private bool SelectAnyElements(ref IList<Element> elements)
        {
            try
            {
                // The pick runs in the active UI document, while the picked references are
                // resolved through LINKo7GV.Doc.
                UIDocument uiDoc = LINKo7CurrentGlobalVars.m_UIApplication.ActiveUIDocument;
                List<string> Discipline2 = new List<string>();
                Discipline2.Add("GENERAL");
                IList<Reference> eRefSelects = uiDoc.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, "Pick Elements");
                foreach (Reference er in eRefSelects)
                {
                    LINKo7CurrentGlobalVars._savedState.m_ProfileElements.Add(LINKo7GV.Doc.GetElement(er));
                }
                int iSize = LINKo7CurrentGlobalVars._savedState.m_ProfileElements.Count;
                for (int i = 0; i < iSize; i++)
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
        /// Lists the rows that match each picked element: pipes by name and diameter, other plant
        /// parts by family and name or by short description, and everything else by
        /// case-insensitive name. An element that matches several rows adds each of them.
        /// </summary>
        private void SelectByElement_Click(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState.m_ProfileElements.Clear();
            IList<Element> elements = new List<Element>();
            if (SelectAnyElements(ref elements))
            {
                // The displayed rows are cleared only after a successful pick, so cancelling
                // leaves the list as it was.
                _DisplayedfamilyData.Clear();
                foreach (Element ele in elements)
                {
                    BuiltInCategory cg = (BuiltInCategory)ele.Category.Id.Value;
                    foreach (FamilyInstancedata Fmd in _AllfamilyData)
                    {
                        try
                        {
                            // A row with a null Name throws here. The catch skips that row and the
                            // search continues.
                            string sName = Fmd.Name.ToUpper();
                            if ((int)cg == (int)BuiltInCategory.OST_PipeCurves ||
                                (int)cg == (int)BuiltInCategory.OST_PipeFitting ||
                                (int)cg == (int)BuiltInCategory.OST_MechanicalEquipment ||
                                (int)cg == (int)BuiltInCategory.OST_PipeAccessory)
                            {
                                // For these MEP categories only rows of the same category are
                                // compared, because FamilyType holds the category name.
                                if (cg.ToString() == Fmd.FamilyType)
                                {
                                    Plant3DPartData pd = new Plant3DPartData();
                                    GeneralUtils.GetPlant3DData(ele, ref pd);
                                    string sName2 = pd.ShortDescription;
                                    // Rows that came from the collector are compared with their
                                    // own element. Rows without ElementData fall back to
                                    // description or name.
                                    if (Fmd.ElementData != null)
                                    {
                                        ElementId eid = Fmd.ElementData.EleID;
                                        if ((int)cg == (int)BuiltInCategory.OST_PipeCurves)
                                        {
                                            Autodesk.Revit.DB.Plumbing.Pipe p1 = ele as Autodesk.Revit.DB.Plumbing.Pipe;
                                            Autodesk.Revit.DB.Plumbing.Pipe p2 = _doc.GetElement(eid) as Autodesk.Revit.DB.Plumbing.Pipe;
                                            // Two pipes match when name and diameter are equal,
                                            // whatever their lengths. For example, two "Standard"
                                            // pipes of the same diameter, 2 m and 5 m long, both
                                            // match.
                                            if ((p1.Name.Equals(p2.Name)) && (p1.Diameter == p2.Diameter))
                                            {
                                                _DisplayedfamilyData.Add(Fmd);
                                            }
                                        }
                                        else
                                        {
                                            Autodesk.Revit.DB.FamilyInstance p1 = ele as Autodesk.Revit.DB.FamilyInstance;
                                            Autodesk.Revit.DB.FamilyInstance p2 = _doc.GetElement(eid) as Autodesk.Revit.DB.FamilyInstance;
                                            // Fittings, accessories and equipment match on family
                                            // name and a case-insensitive element name.
                                            if ((p1 != null) && (p2 != null) && (p1.Symbol.FamilyName.Equals(p2.Symbol.FamilyName)) && (ele.Name.ToUpper().Equals(p2.Name.ToUpper())))
                                            {
                                                _DisplayedfamilyData.Add(Fmd);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without ElementData, a non-blank short description is
                                        // compared with the row's UserData. Otherwise the element
                                        // name is compared with the row name.
                                        if (sName2.Trim().Length > 0)
                                        {
                                            if (sName2.Equals(Fmd.UserData))
                                            {
                                                _DisplayedfamilyData.Add(Fmd);
                                            }
                                        }
                                        else
                                        {
                                            if (ele.Name.ToUpper().Equals(sName))
                                            {
                                                _DisplayedfamilyData.Add(Fmd);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Other categories match by name alone, across rows of every
                                // category. For example, an element named "W1" matches any row
                                // named "w1".
                                if (ele.Name.ToUpper().Equals(sName))
                                {
                                    _DisplayedfamilyData.Add(Fmd);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                    // These lines run inside the loop over picked elements, so the count and
                    // binding are refreshed after each element and the last pass shows the total.
                    NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
                    LINKo7CurrentGlobalVars._savedState.IsFilterOn = true;
                    // Setting ItemsSource to null first forces the list to rebind even though the
                    // collection instance is unchanged.
                    FilterListView.ItemsSource = null;
                    FilterListView.ItemsSource = _DisplayedfamilyData;
                }
            }
        }
        private void RefreshButton_Click_1(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// Rebuilds _AllfamilyData from the document and refills the shared id list with the
        /// elements that can be hidden in the active view. The result is sorted by Name, so list
        /// positions do not match collector order.
        /// </summary>
        private void SetAllFamiliesData()
        {
            try
            {
                // The rows and the shared id list both start empty, so a rebuild does not mix in
                // rows from an earlier document.
                _AllfamilyData.Clear();
                LINKo7CurrentGlobalVars._savedState.m_SeclectedIds.Clear();
                _AllFamilyInstances = GetAllFamilyInstances(_doc);
                foreach (ElementData eleData in _AllFamilyInstances)
                {
                    ElementId eleId = eleData.EleID;
                    Element ele = _doc.GetElement(eleId);
                    // Entries whose element is gone or has no category are skipped.
                    if (ele == null) continue;
                    Category cat_ = ele.Category;
                    if (cat_ == null) continue;
                    BuiltInCategory cg = (BuiltInCategory)cat_.Id.Value;
                    // Only model elements that can be hidden in the active view go into the shared
                    // id list, but every remaining entry still becomes a row.
                    if (ele.CanBeHidden(_doc.ActiveView) && cat_.CategoryType == CategoryType.Model)
                    {
                        LINKo7CurrentGlobalVars._savedState.m_SeclectedIds.Add(ele.Id);
                    }
                    FamilyInstancedata fm;
                    SetFamilyInstance(eleData,out fm, ele);
                    _AllfamilyData.Add(fm);
                }
                // OrderBy is a stable sort, so rows with the same Name keep their collector order.
                // The sorted copy replaces the list.
                var orderedDTO = _AllfamilyData.OrderBy(name => name.Name).ToList();
                _AllfamilyData = orderedDTO;
            }
            catch { }
        }

        /// <summary>
        /// Builds the raw list the panel shows: non-type, view-independent model elements that are
        /// family instances, MEP curves, direct shapes or host objects. A family instance hosted by
        /// a truss is replaced by one entry for the truss, so the returned list can hold fewer
        /// entries than matching elements.
        /// </summary>
        private List<ElementData> GetAllFamilyInstances(Document doc)
        {
            // Every host id passes through this set, not only trusses, but only the truss branch
            // acts on the result.
            HashSet<int> ids = new HashSet<int>();
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            // Element types and view-specific elements are left out.
            fec = fec.WhereElementIsNotElementType().WhereElementIsViewIndependent();
            List<ElementData> _AllInstances = new List<ElementData>();
            foreach (Element element in fec)       // Filtered Element Collector is Iterable
            {
                if (element == null) continue;
                // Only these four kinds are considered. For example, a model line is none of them
                // and is not listed.
                if (element is FamilyInstance || element is MEPCurve || element is DirectShape || element is HostObject)
                {
                    if (element.Category != null && element.Category.CategoryType == CategoryType.Model)
                    {
                        BuiltInCategory ceg = (BuiltInCategory)element.Category.Id.Value;
                        // Because && binds tighter than ||, the long chain of != tests forms a
                        // single alternative. So any category not in that exclusion list passes,
                        // not only the categories named with ==. Regrouping this condition with
                        // parentheses would shrink what the panel lists.
                        if ((long)ceg == -2009030L || (int)ceg == (int)BuiltInCategory.OST_Walls ||
                            (int)ceg == (int)BuiltInCategory.OST_Floors || (int)ceg == (int)BuiltInCategory.OST_Roofs ||
                            (int)ceg == (int)BuiltInCategory.OST_Windows || (int)ceg == (int)BuiltInCategory.OST_Doors ||
                            (int)ceg == (int)BuiltInCategory.OST_Columns || (int)ceg == (int)BuiltInCategory.OST_StructuralColumns ||
                            (int)ceg == (int)BuiltInCategory.OST_Ceilings || (int)ceg == (int)BuiltInCategory.OST_Furniture ||
                            (int)ceg == (int)BuiltInCategory.OST_Planting || (int)ceg == (int)BuiltInCategory.OST_StructuralFraming ||
                            (int)ceg == (int)BuiltInCategory.OST_Stairs || (int)ceg == (int)BuiltInCategory.OST_StructuralFoundation ||
                            (long)ceg == -2009600L || (int)ceg == (int)BuiltInCategory.OST_StairsRailing ||
                            (long)ceg == -2000175L || (int)ceg == (int)BuiltInCategory.OST_PipeAccessory ||
                            (int)ceg == (int)BuiltInCategory.OST_PipeFitting || (int)ceg == (int)BuiltInCategory.OST_DuctTerminal ||
                            (int)ceg == (int)BuiltInCategory.OST_DuctCurves || (int)ceg == (int)BuiltInCategory.OST_DuctFitting ||
                            (int)ceg == (int)BuiltInCategory.OST_PipeCurves || (int)ceg == (int)BuiltInCategory.OST_MechanicalEquipment ||
                            (int)ceg == (int)BuiltInCategory.OST_Ramps ||
                            (int)ceg != (int)BuiltInCategory.OST_Materials &&
                            (long)ceg != -2000278L &&
                            (long)ceg != -2003201L &&
                            (long)ceg != -2001342L &&
                            (long)ceg != -2000112L &&
                            (long)ceg != -2000110L &&
                            (long)ceg != -2000055L &&
                            (long)ceg != -2006070L &&
                            (long)ceg != -2000279L &&
                            (long)ceg != -2003101L &&
                            (long)ceg != -2009609L &&
                            (long)ceg != -2000977L &&
                            (long)ceg != -2000552L &&
                            (long)ceg != -2008107L &&
                            (long)ceg != -2008121L &&
                            (long)ceg != -2005210L &&
                            (long)ceg != -2001272L &&
                            (long)ceg != -2001271L &&
                            (long)ceg != -2000924L &&
                            (long)ceg != -2008120L &&
                            (long)ceg != -2000576L &&
                            (long)ceg != -2008163L &&
                            (long)ceg != -2003100L &&
                            (long)ceg != -2000500L &&
                            (long)ceg != -2000051L &&
                            (long)ceg != -2000510L &&
                            (int)ceg != (int)BuiltInCategory.OST_Levels &&
                            (long)ceg != -2000530L &&
                            (long)ceg != -2008142L &&
                            (long)ceg != -2008143L &&
                            (long)ceg != -2000301L &&
                            (long)ceg != -2000262L &&
                            (long)ceg != -2008148L &&
                            (long)ceg != -2000535L
                            )
                        {
                            // Name, UserData and the ids are filled per branch below. CategoryName
                            // starts empty, and some branches leave it that way.
                            ElementData ed = new ElementData();
                            ed.CategoryName = "";
                            Plant3DPartData pd = new Plant3DPartData();
                            // Pipe, fitting, accessory and equipment entries take their name and
                            // user data from the part data. Pipes also get a formatted diameter
                            // and length appended; for example, a 100 mm pipe 3 m long shows "Name
                            // [Dia. 100 mm] [Len. 3000 mm]" in the document's length units.
                            if ((int)ceg == (int)BuiltInCategory.OST_PipeAccessory ||
                                (int)ceg == (int)BuiltInCategory.OST_PipeFitting ||
                                (int)ceg == (int)BuiltInCategory.OST_MechanicalEquipment ||
                                (int)ceg == (int)BuiltInCategory.OST_PipeCurves)
                            {
                                GeneralUtils.GetPlant3DData(element, ref pd);
                                if (element is Autodesk.Revit.DB.Plumbing.Pipe)
                                {
                                    Autodesk.Revit.DB.Plumbing.Pipe p = (Autodesk.Revit.DB.Plumbing.Pipe)element;
                                    // Pipes are located by a LocationCurve, and its two end points
                                    // give the straight-line length.
                                    Curve curv = (p.Location as LocationCurve).Curve;
                                    double dist = curv.GetEndPoint(1).DistanceTo(curv.GetEndPoint(0));
                                    // The last argument, false, formats the value for display
                                    // rather than for editing.
                                    string sDist = UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, dist, false);
                                    string sSize = UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, p.Diameter, false);
                                    ed.Name = p.Name + " [Dia. " + sSize + "] [Len. " + sDist + "]";
                                    ed.CategoryName = "Pipe";
                                }
                                else if (element is FamilyInstance)
                                {
                                    FamilyInstance fi = element as FamilyInstance;
                                    FamilySymbol fs = fi.Symbol;
                                    ed.Name = fs.FamilyName;
                                    // The part type is read from the family element, not the
                                    // instance. When it is missing, CategoryName stays empty.
                                    Parameter pr = (fs.Family as Element).LookupParameter("Part Type");
                                    if (pr != null)
                                    {
                                        ed.CategoryName = pr.AsValueString();
                                    }
                                    pr = (fi as Element).LookupParameter("Nominal Radius");
                                    if (pr != null)
                                    {
                                        // The parameter holds a radius, so it is doubled to show a
                                        // diameter. A 50 mm radius is shown as "Dia. 100".
                                        double dia = pr.AsDouble() * 2.0;
                                        string sSize = UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, dia, false);
                                        ed.Name = fs.FamilyName + " [Dia. " + sSize + "]";
                                    }
                                    if (ed.CategoryName.Length == 0)
                                    {

                                    }
                                }
                                else if (element is DirectShape)
                                {
                                    // A direct shape in one of these categories is named from the
                                    // part data's short description.
                                    ed.Name = pd.ShortDescription;
                                    ed.CategoryName = "DirectShape";
                                }
                                // Every MEP entry takes UserData and LineNumber from the part
                                // data, whichever branch named it.
                                ed.UserData = pd.PartSizeLongDesc;
                                ed.LineNumber = pd.LineNumberTag;
                                ed.EleID = element.Id;
                                ed.LevelId = element.LevelId;
                                _AllInstances.Add(ed);
                            }
                            else if (element is FamilyInstance)
                            {
                                FamilyInstance fi = element as FamilyInstance;
                                // Because IsTruss gates the instance branch below, no truss member
                                // is listed on its own, the first member included; the first
                                // member only produces the truss entry.
                                bool IsTruss = fi.Host is Autodesk.Revit.DB.Structure.Truss;
                                // HashSet.Add returns false for a host already seen, so each truss
                                // is listed once, however many of its members are collected; its
                                // later members are not listed on their own.
                                if (fi.Host != null && ids.Add((int)fi.Host.Id.Value))
                                {
                                    if (IsTruss)
                                    {
                                        // The entry takes the truss id and records its members as
                                        // ChildrenIds. SetSelectedFilterItems later expands these
                                        // into the selection, and SetFamilyInstance appends the
                                        // member count to the name.
                                        ed.EleID = fi.Host.Id;
                                        Autodesk.Revit.DB.Structure.Truss truss_ = fi.Host as Autodesk.Revit.DB.Structure.Truss;
                                        ed.Name = truss_.TrussType.FamilyName;
                                        ed.ChildrenIds = new List<ElementId>();
                                        foreach (ElementId id in truss_.Members)
                                        {
                                            ed.ChildrenIds.Add(id);
                                        }
                                        ed.LevelId = fi.LevelId;
                                        _AllInstances.Add(ed);
                                    }
                                }
                                if (!IsTruss)
                                {
                                    // Non-truss instances are named by the instance name and
                                    // grouped by family name.
                                    ed.Name = fi.Name;
                                    ed.CategoryName = fi.Symbol.FamilyName;
                                    ed.EleID = fi.Id;
                                    ed.LevelId = fi.LevelId;
                                    GeneralUtils.GetPlant3DData(element, ref pd);
                                    ed.UserData = pd.PartSizeLongDesc;
                                    // A non-positive level id here means the element has no level.
                                    // In that case the line number tag is tried as a level name,
                                    // so elements with no level can still be grouped by level.
                                    if (ed.LevelId.Value <= 0 && pd.LineNumberTag.Length > 0)
                                    {
                                        Level level_ = null;
                                        if (GeneralUtils.GetLevelFromName(pd.LineNumberTag, ref level_))
                                        {
                                            ed.LevelId = level_.Id;
                                        }
                                    }
                                    _AllInstances.Add(ed);
                                }
                            }
                            else
                            {
                                // Remaining elements, such as walls, floors, ducts and direct
                                // shapes outside the MEP categories, start from the part data's
                                // short description.
                                GeneralUtils.GetPlant3DData(element, ref pd);
                                ed.UserData = pd.PartSizeLongDesc;
                                ed.Name = pd.ShortDescription;
                                ed.EleID = element.Id;
                                ed.LevelId = element.LevelId;
                                // The fallbacks run in order: the part data's short description,
                                // then the named parameters, then the element name.
                                // PartSizeLongDesc is checked after ShortDescription in the same
                                // loop, so when both are present it wins.
                                if (ed.Name.Length == 0)
                                {
                                    foreach (Parameter param in element.Parameters)
                                    {
                                        if ((param.Definition.Name.Equals("ShortDescription")) && (param.AsString() != null)) ed.Name = param.AsString();
                                        if ((param.Definition.Name.Equals("PartFamilyLongDesc")) && (param.AsString() != null)) ed.UserData = param.AsString();
                                        if ((param.Definition.Name.Equals("PartSizeLongDesc")) && (param.AsString() != null)) ed.Name = param.AsString();
                                    }
                                }
                                // The last fallback is the Revit element name.
                                if (ed.Name.Length == 0)
                                {
                                    ed.Name = element.Name;
                                }
                                if (ed.UserData.Length > 0)
                                {

                                }
                                _AllInstances.Add(ed);
                            }

                        }
                    }
                }
            }
            return _AllInstances;
        }
        /// <summary>
        /// Returns one component of the "r,g,b" Color property, where imode is 0, 1 or 2. Returns
        /// 255 when the property is missing or cannot be read; it also returns 255 when the value
        /// does not have three parts.
        /// </summary>
        private int GetIFCColor(int imode, FamilyInstancedata lvi)
        {
            try
            {
                // For example, a Color of "10,20,30" with imode 1 returns 20, while "10,20"
                // returns 255.
                int qq = 255;
                string sColor = lvi.ElementData.GetProp("Color");
                if (sColor != null)
                {
                    String[] strlist = sColor.Split(',');
                    if (strlist.Length == 3)
                    {
                        // An imode outside 0 to 2 throws here, and the catch returns 255.
                        qq = Convert.ToInt32(strlist[imode]);
                    }
                    return qq;
                }
                else
                {
                    return 255;
                }
            }
            catch
            {
                return 255;
            }
        }

        /// <summary>
        /// Double-clicking a row zooms to the selected rows.
        /// </summary>
        private void FilterListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Zoom();
        }
        /// <summary>
        /// Collects every element that has a stored colour, adding to the colour lists and the
        /// selection in the same order so that their indexes match. On error the colour lists are
        /// cleared.
        /// </summary>
        private bool GetAllImportedElements()
        {
            try
            {
                // The shared selection and the colour lists are emptied first, so after the scan
                // they hold only elements with a readable stored colour.
                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                LINKo7GV.Reds.Clear();
                LINKo7GV.Greens.Clear();
                LINKo7GV.Blues.Clear();
                FilteredElementCollector fec = new FilteredElementCollector(LINKo7GV.Doc);
                // Unlike GetAllFamilyInstances, this collector keeps view-specific elements.
                fec = fec.WhereElementIsNotElementType();
                string guid = SchemaUtils.m_csAutoCADPlant3DGUID;
                Entity entity = null;
                Schema schema = Schema.Lookup(new Guid(guid));
                if (schema != null)
                {
                    foreach (Element element in fec)       // Filtered Element Collector is Iterable
                    {
                        if (!element.IsValidObject) continue;
                        entity = element.GetEntity(schema);
                        if (entity.IsValid())
                        {
                            string sColor = entity.Get<string>("COLOR");
                            if (sColor != null)
                            {
                                String[] strlist = sColor.Split(',');
                                if (strlist.Length == 3)
                                {
                                    try
                                    {
                                        LINKo7GV.Reds.Add(Convert.ToInt32(strlist[0]));
                                        LINKo7GV.Greens.Add(Convert.ToInt32(strlist[1]));
                                        LINKo7GV.Blues.Add(Convert.ToInt32(strlist[2]));
                                        // The element is added only after all three channels have
                                        // converted.
                                        LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(element);
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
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
        /// <summary>
        /// These filters follow one rule: when no topic is checked the row passes; otherwise the
        /// row passes only if it equals a checked topic's name.
        /// </summary>
        private bool IsSameType(FamilyInstancedata fm, List<Topic> typesTopic1)
        {
            // For example, with topic A checked, topic B unchecked and a row whose category is B,
            // bFound turns true but nothing matches, so the row is rejected. With no topic
            // checked, the row passes.
            bool bFound = false;
            foreach (Topic tp in typesTopic1)
            {
                if (tp.IsChecked) bFound = true;
                if (tp.IsChecked && fm.Category.Equals(tp.Name)) return true;
            }
            if (bFound) return false;
            return true;
        }
        /// <summary>
        /// Compares the row's Level text, which SetMaterialData sets to "-" when no level is found.
        /// </summary>
        private bool IsSameLevel(FamilyInstancedata fm, List<Topic> levelsTopic1)
        {
            bool bFound = false;
            foreach (Topic tp in levelsTopic1)
            {
                if (tp.IsChecked) bFound = true;
                if (tp.IsChecked && fm.Level.Equals(tp.Name)) return true;
            }
            if (bFound) return false;
            return true;
        }
        /// <summary>
        /// Compares the line-number tag held in the row's ElementData.
        /// </summary>
        private bool IsSameLineNumber(FamilyInstancedata fm, List<Topic> lineNumbersTopic1)
        {
            bool bFound = false;
            foreach (Topic tp in lineNumbersTopic1)
            {
                if (tp.IsChecked) bFound = true;
                if (tp.IsChecked && fm.ElementData.LineNumber.Equals(tp.Name)) return true;
            }
            if (bFound) return false;
            return true;
        }
        private bool IsSameMaterial(FamilyInstancedata fm, List<Topic> MaterialTopic1)
        {
            bool bFound = false;
            foreach (Topic tp in MaterialTopic1)
            {
                if (tp.IsChecked) bFound = true;
                // A row with no Material matches no checked topic.
                if (fm.Material != null && tp.IsChecked && fm.Material.Equals(tp.Name)) return true;
            }
            if (bFound) return false;
            return true;
        }
        /// <summary>
        /// Rebuilds the displayed rows from the four topic lists and also keeps a copy in
        /// tempDisplayedfamilyData, which the text search narrows further.
        /// </summary>
        public void UpdateModifyFilter(List<Topic> typesTopic1, List<Topic> lineNumbersTopic1, List<Topic> levelsTopic1, List<Topic> MaterialTopic1)
        {
            try
            {
                // A new collection is assigned to the field directly, not through the property, so
                // no change notification is raised. The ItemsSource reset below is what updates
                // the list.
                _DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
                tempDisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
                foreach (FamilyInstancedata lvi in _AllfamilyData)
                {
                    if (lvi.Name == null) continue;
                    // All four topic lists must accept the row, and && stops at the first list
                    // that rejects it.
                    if (IsSameType(lvi, typesTopic1) && IsSameLevel(lvi, levelsTopic1) && IsSameLineNumber(lvi, lineNumbersTopic1) && IsSameMaterial(lvi, MaterialTopic1))
                    {
                        _DisplayedfamilyData.Add(lvi);
                        tempDisplayedfamilyData.Add(lvi);
                    }
                }
                NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
                LINKo7CurrentGlobalVars._savedState.IsFilterOn = true;
                FilterListView.ItemsSource = null;
                FilterListView.ItemsSource = _DisplayedfamilyData;
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 83: " + ex.Message); }
        }
        private void ListAllButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the filter window closes. The window receives the full row
            // list, not the displayed subset.
            new FilterView(_AllfamilyData).ShowDialog();
        }
        /// <summary>
        /// Copies the list's selected rows into the shared selected-object list, adding child
        /// elements such as truss members before their parent. Rows whose element no longer exists
        /// are skipped. Returns false when nothing is left or an error occurs. Both branches
        /// currently behave the same, so bcheck does not change the result.
        /// </summary>
        private bool SetSelectedFilterItems(bool bcheck)
        {
            try
            {
                // The shared list is cleared first, so every menu action works on the list's
                // current selection and not on a previous pick.
                LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Clear();
                // The row list is emptied together with the shared list, so it holds only rows
                // from this selection.
                _SelectedfamilyData.Clear();
                if (bcheck)
                {
                    foreach (FamilyInstancedata fm in FilterListView.SelectedItems)
                    {
                        Element ele = _doc.GetElement(fm.Eid);
                        if (ele != null)
                        {
                            if (fm.ElementData != null)
                            {
                                if (fm.ElementData.ChildrenIds != null)
                                {
                                    foreach (ElementId eid in fm.ElementData.ChildrenIds)
                                    {
                                        Element ele2 = _doc.GetElement(eid);
                                        if (ele2 != null)
                                        {
                                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele2);
                                        }
                                    }
                                }
                            }
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                            _SelectedfamilyData.Add(fm);
                        }
                    }
                }
                else
                {
                    foreach (FamilyInstancedata fm in FilterListView.SelectedItems)
                    {
                        Element ele = _doc.GetElement(fm.Eid);
                        if (ele != null)
                        {
                            if (fm.ElementData != null)
                            {
                                if (fm.ElementData.ChildrenIds != null)
                                {
                                    foreach (ElementId eid in fm.ElementData.ChildrenIds)
                                    {
                                        Element ele2 = _doc.GetElement(eid);
                                        if (ele2 != null)
                                        {
                                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele2);
                                        }
                                    }
                                }
                            }
                            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Add(ele);
                            _SelectedfamilyData.Add(fm);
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
        /// Collects the type of each selected element, using the family's "Part Type" for family
        /// symbols and the family name otherwise. Stops when the types span more than one category.
        /// Candidate types are split into matches on the first selected name and the rest, and both
        /// are passed to the selection dialog.
        /// </summary>
        private void ReplaceCMD()
        {
            try
            {
                SetSelectedFilterItems(true);
                // With nothing selected there is nothing to replace.
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count == 0) return;
                List<ElementId> elementIds = new List<ElementId>();
                HashSet<BuiltInCategory> cats = new HashSet<BuiltInCategory>();
                List<string> typeNames = new List<string>();
                BuiltInCategory cg = BuiltInCategory.INVALID;
                foreach (Element fm in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                {
                    // An element with no type gives InvalidElementId, which GetElement resolves to
                    // null, so that element adds nothing.
                    ElementId eid = fm.GetTypeId();
                    if (eid != null)
                    {
                        ElementType et = _doc.GetElement(eid) as ElementType;
                        if (et != null)
                        {
                            if (et is FamilySymbol)
                            {
                                FamilySymbol ce = et as FamilySymbol;
                                Parameter pr = (ce.Family as Element).LookupParameter("Part Type");
                                // Family symbols with no "Part Type" parameter add nothing, so a
                                // selection made only of those returns at the category check.
                                if (pr != null)
                                {
                                    string pt_ = pr.AsValueString();
                                    if (et.Category != null)
                                    {
                                        String sFamilyName = ce.FamilyName;
                                        cats.Add((BuiltInCategory)et.Category.Id.Value);
                                        cg = (BuiltInCategory)et.Category.Id.Value;
                                        typeNames.Add(pt_);
                                    }
                                }
                            }
                            else
                            {

                                // Other element types, such as wall types, are grouped by their
                                // family name.
                                cats.Add((BuiltInCategory)et.Category.Id.Value);
                                cg = (BuiltInCategory)et.Category.Id.Value;
                                typeNames.Add(et.FamilyName);
                            }

                        }
                    }
                }
                // An empty set returns quietly, with no message.
                if (cats.Count == 0) return;
                if (cats.Count > 1)
                {
                    GeneralUtils.DisplayMessage("Selected elements must have the same type to be replaced");
                    return;
                }
                // After the checks above, this loop runs exactly once.
                foreach (BuiltInCategory cat in cats)
                {
                    IList<ElementType> types = new List<ElementType>();
                    IList<ElementType> types2 = new List<ElementType>();
                    FilteredElementCollector FamilyCollector = null;
                    // GetCategoryFamilies fills the collector for the category through the ref
                    // argument.
                    GeneralUtils.GetCategoryFamilies(ref FamilyCollector, cat);
                    List<int> indxs = new List<int>();
                    int i = 0;
                    // First pass: types whose part type or family name equals the first collected
                    // name go to types, and their positions are kept in indxs.
                    foreach (ElementType et in FamilyCollector)
                    {
                        // Only the first collected name is compared, so a mixed selection within
                        // one category matches on whichever element came first.
                        String sFamilyName = typeNames[0].ToUpper();
                        string sTypeName = "";
                        if (et is FamilySymbol)
                        {
                            sTypeName = GeneralUtils.GetPartType(et as Autodesk.Revit.DB.FamilySymbol);
                        }
                        else
                        {
                            sTypeName = et.FamilyName;
                        }
                        // For example, a first name of "Elbow" matches a type whose part type is
                        // "ELBOW".
                        if (sTypeName.Equals(sFamilyName, StringComparison.OrdinalIgnoreCase))
                        {
                            indxs.Add(i);
                            types.Add(et);
                        }
                        i++;
                    }
                    i = 0;
                    // Second pass: every other type goes to types2. It matches by position i, so
                    // it relies on the collector yielding the types in the same order again.
                    foreach (ElementType et in FamilyCollector)
                    {
                        if (!indxs.Contains(i))
                        {
                            types2.Add(et);
                        }
                        i++;
                    }
                    // The shared size list is emptied for every category, so sizes from an earlier
                    // pipe replace are not carried over.
                    LINKo7GV.PipeSizes.Clear();
                    // For pipes, the nominal diameters of every segment are loaded into the shared
                    // size list before the dialog opens; segments that fail to report sizes are
                    // skipped.
                    if ((int)cat == (int)BuiltInCategory.OST_PipeCurves)
                    {
                        FilteredElementCollector fec = new FilteredElementCollector(_doc);
                        fec.OfClass(typeof(Segment));
                        HashSet<string> eleMaterialNames = new HashSet<string>();
                        foreach (Element elem in fec)
                        {
                            Segment segment = (Segment)elem;
                            try
                            {
                                foreach (MEPSize ms in segment.GetSizes())
                                {
                                    double dia = ms.NominalDiameter;
                                    LINKo7GV.PipeSizes.Add(dia);
                                }
                            }
                            catch { }
                        }
                    }
                    // cg holds the last category seen in the loop above, and that equals cat
                    // because only one category is left.
                    ElementSelectView dlg = new ElementSelectView(types, types2, m_ExEvent, m_Handler, (int)cg, 0, true);
                    // Setting the flag makes the next WakeUp rebuild the replaced rows.
                    _bReplaceMode = true;
                    // The owner is taken from the process main window, as in ApplyUpdate.
                    System.Windows.Interop.HwndSource parent = System.Windows.Interop.HwndSource.FromHwnd(Process.GetCurrentProcess().MainWindowHandle);
                    dlg.Owner = parent.RootVisual as System.Windows.Window;
                    dlg.Show();
                    Boolean result = dlg.OK;
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 84: " + ex.Message); }
        }
        /// <summary>
        /// Keeps only the displayed rows whose element still exists. Rows are added in
        /// _AllfamilyData order, so the sorted order is kept.
        /// </summary>
        private void RemoveCurrentFamilyList()
        {
            ObservableCollection<FamilyInstancedata> tempFamilies = new ObservableCollection<FamilyInstancedata>();
            // Rows are taken in _AllfamilyData order and kept only if they are displayed and their
            // element still exists.
            for (int i = 0; i < _AllfamilyData.Count; i++)
            {
                for (int j = 0; j < _DisplayedfamilyData.Count; j++)
                {
                    if (_AllfamilyData[i].IsEqualTo(_DisplayedfamilyData[j]))
                    {
                        if (_doc.GetElement(_AllfamilyData[i].Eid) != null) tempFamilies.Add(_AllfamilyData[i]);
                    }
                }
            }
            // A new collection replaces the field and is bound through ItemsSource. The snapshot
            // is not touched.
            _DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
            foreach (FamilyInstancedata fd in tempFamilies)
            {
                _DisplayedfamilyData.Add(fd);
            }
            NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
            FilterListView.ItemsSource = null;
            FilterListView.ItemsSource = _DisplayedfamilyData;
        }
        /// <summary>
        /// Builds a row for one element: name, category, level, material and family type. When
        /// nothing else is found, UserData falls back to Material, Category falls back to the
        /// category name, and Name falls back to the element name and then Category. Returns null
        /// for a null element.
        /// </summary>
        private FamilyInstancedata SetMaterialData(Element ele)
        {
            if (ele == null) return null;
            Category cat = ele.Category;
            // The category is used without a null check, so the element must have one.
            // SetAllFamiliesData skips elements without a category.
            BuiltInCategory cg = (BuiltInCategory)cat.Id.Value;
            string catName = cat.Name;
            string sMaterial = "";
            // false leaves out paint materials, and the first material with a non-empty name wins.
            foreach (ElementId eid in ele.GetMaterialIds(false))
            {
                Material mt = _doc.GetElement(eid) as Material;
                if (mt != null)
                {
                    sMaterial = mt.Name;
                    if (sMaterial.Length > 0) break;
                }
            }
            FamilyInstancedata Fmd = new FamilyInstancedata();
            // This MEP list includes duct curves, unlike the MEP branch in GetAllFamilyInstances.
            if ((int)cg == (int)BuiltInCategory.OST_PipeAccessory ||
                (int)cg == (int)BuiltInCategory.OST_PipeFitting ||
                (int)cg == (int)BuiltInCategory.OST_DuctCurves ||
                (int)cg == (int)BuiltInCategory.OST_MechanicalEquipment ||
                (int)cg == (int)BuiltInCategory.OST_PipeCurves)
            {
                Plant3DPartData pd = new Plant3DPartData();
                GeneralUtils.GetPlant3DData(ele, ref pd);
                Fmd.Name = ele.Name;
                if (ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    // Family instances are named by their family name.
                    if (fi.Symbol != null) Fmd.Name = fi.Symbol.FamilyName;
                }
                Fmd.Eid = ele.Id;
                Fmd.Category = catName;
                Fmd.Material = sMaterial;
                // For example, a pipe fitting gets FamilyType "OST_PipeFitting". The right-click
                // menu and the picked-element matching compare against this text.
                Fmd.FamilyType = cg.ToString();
                // Index is taken as the current count minus one, so it depends on how full
                // _AllfamilyData is at the time of the call; it is -1 when the list is empty.
                Fmd.Index = _AllfamilyData.Count - 1;
                ElementId levid = ele.LevelId;
                Level lev = _doc.GetElement(levid) as Level;
                if (lev != null)
                {
                    Fmd.Level = lev.Name;
                }
                else
                {
                    // SetFamilyInstance retries a "-" level from the ElementData level id.
                    Fmd.Level = "-";
                }
                // Pipes take the material of their segment, which overrides the first material
                // found above.
                if ((int)cg == (int)BuiltInCategory.OST_PipeCurves && ele is Autodesk.Revit.DB.Plumbing.Pipe)
                {
                    Autodesk.Revit.DB.Plumbing.PipeSegment pps = (ele as Autodesk.Revit.DB.Plumbing.Pipe).PipeSegment;
                    if (pps != null)
                    {
                        ElementId id_ = pps.MaterialId;
                        Material mtl_ = LINKo7GV.Doc.GetElement(id_) as Material;
                        if (mtl_ != null)
                        {
                            Fmd.Material = mtl_.Name;
                        }
                    }
                }
                else if (ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    if (fi != null)
                    {
                        // Fittings and equipment use the text of their Material parameter when it
                        // is present.
                        Parameter pr = (fi as Element).LookupParameter("Material");
                        if (pr != null)
                        {
                            Fmd.Material = pr.AsValueString();
                        }
                    }
                }
                else if (ele is DirectShape)
                {
                    Fmd.Material = "Generic Shape";
                }
            }
            else
            {
                // Non-MEP family instances are named by type name and categorised by family name.
                // For other elements, Category is left to the fallback at the end.
                Fmd.Name = ele.Name;
                if (ele is FamilyInstance)
                {
                    FamilyInstance fi = ele as FamilyInstance;
                    Fmd.Name = fi.Symbol.Name;
                    Fmd.Category = fi.Symbol.FamilyName;
                }
                Fmd.Eid = ele.Id;
                Fmd.Material = sMaterial;
                Fmd.FamilyType = cg.ToString();
                Fmd.Index = _AllfamilyData.Count - 1;
                ElementId levid = ele.LevelId;
                if (levid != null)
                {
                    Level lev = _doc.GetElement(levid) as Level;
                    if (lev != null)
                    {
                        Fmd.Level = lev.Name;
                    }
                    else
                    {
                        Fmd.Level = "-";
                    }
                }
            }
            // Direct shapes in any category end with an empty Name, so the fallback below names
            // them by element name or by Category.
            if (ele is DirectShape)
            {
                Fmd.Material = "Generic Shape";
                Fmd.Name = "";
            }
            // Every call makes a new _Guid. SetFilter matches rows against tempDisplayedfamilyData
            // by this Guid, so a rebuilt row no longer matches any snapshot taken before it was
            // rebuilt.
            Fmd._Guid = Guid.NewGuid();
            if (Fmd.UserData.Length == 0) Fmd.UserData = Fmd.Material;
            if (Fmd.Category.Length == 0 && ele.Category != null) Fmd.Category = ele.Category.Name;
            if (Fmd.Name.Length == 0)
            {
                if (ele.Name.Length > 0)
                {
                    Fmd.Name = ele.Name;
                }
                else
                {
                    Fmd.Name = Fmd.Category;
                }
            }
            return Fmd;
        }
        /// <summary>
        /// Merges the collector's ElementData into the row built from the element. Values from the
        /// element take precedence, and ElementData only fills fields left empty. A level of "-" is
        /// retried from the ElementData level id, which may have been resolved from the line number
        /// tag.
        /// </summary>
        private void SetFamilyInstance(ElementData eleData,out FamilyInstancedata fmd, Element ele)
        {
            fmd = SetMaterialData(ele);
            fmd.ElementData = eleData;
            String sname = eleData.Name;
            if (eleData.ChildrenIds != null)
            {
                if (eleData.ChildrenIds.Count > 0) sname = sname + "[" + eleData.ChildrenIds.Count.ToString() + " Members]";
            }
            // UserData is the one field taken from ElementData without an emptiness check.
            // Material fills it only when that value is empty.
            fmd.UserData = fmd.ElementData.UserData;
            if(fmd.UserData.Length == 0) fmd.UserData = fmd.Material;
            if (fmd.Name.Length == 0) fmd.Name = fmd.ElementData.Name;
            if(fmd.Category.Length == 0) fmd.Category = eleData.CategoryName;
            // For example, an element with no level, whose line number tag names a level, gets "-"
            // from SetMaterialData and then that level's name here.
            if (fmd.Level.Equals("-"))
            {
                // This lookup uses LINKo7GV.Doc rather than _doc.
                Level lev = LINKo7GV.Doc.GetElement(eleData.LevelId) as Level;
                if (lev != null)
                {
                    fmd.Level = lev.Name;
                }
            }
        }
        /// <summary>
        /// After a replace, rebuilds the rows for the elements that were acted on and writes them
        /// back into the full, displayed and snapshot lists by element id. The category shown
        /// before is kept.
        /// </summary>
        private void SetCurrentFamilyList()
        {
            for (int i = 0; i < _SelectedfamilyData.Count; i++)
            {
                FamilyInstancedata fOld = _SelectedfamilyData[i];
                string oldCategory = fOld.Category;
                ElementId eid = fOld.Eid;
                Element ele = _doc.GetElement(eid);
                if (ele != null)
                {
                    // SetMaterialData produces a new Guid. Any of the three lists not updated here
                    // would stop matching the other two in SetFilter.
                    ElementData oldData = fOld.ElementData;
                    // Rows from the collector are rebuilt with their ElementData; other rows are
                    // rebuilt from the element alone.
                    if (oldData != null) SetFamilyInstance(oldData, out fOld, ele);
                    else fOld = SetMaterialData(ele);
                    fOld.Category = oldCategory;
                    _SelectedfamilyData[i] = fOld;
                    for (int j = 0; j < _AllfamilyData.Count; j++)
                    {
                        // Only the first row with this element id is replaced in each list.
                        if (_AllfamilyData[j].Eid.Equals(ele.Id))
                        {
                            _AllfamilyData[j] = fOld;
                            break;
                        }
                    }
                    for (int j = 0; j < _DisplayedfamilyData.Count; j++)
                    {
                        if (_DisplayedfamilyData[j].Eid.Equals(ele.Id))
                        {
                            _DisplayedfamilyData[j] = fOld;
                            break;
                        }
                    }
                    if (tempDisplayedfamilyData != null)
                    {
                        for (int j = 0; j < tempDisplayedfamilyData.Count; j++)
                        {
                            if (tempDisplayedfamilyData[j].Eid.Equals(ele.Id))
                            {
                                tempDisplayedfamilyData[j] = fOld;
                                break;
                            }
                        }

                    }

                }
            }

        }
        private void FilterBox_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Only Return starts a search here. In Auto mode the search runs from
                // FilterBox_SelectionChanged.
                if (e.Key.ToString() == "Return")
                {
                    SetFilter();
                }
            }
            catch (Exception ex) { GeneralUtils.DisplayMessage("Error 85: " + ex.Message); }
        }
        /// <summary>
        /// Filters by a case-insensitive substring of Name, but only within the rows in
        /// tempDisplayedfamilyData. That collection is set by UpdateModifyFilter and Refresh; while
        /// it is null the search does nothing and the list stays unchanged.
        /// </summary>
        private void SetFilter()
        {
            try
            {
                if (tempDisplayedfamilyData == null) return;
                // The text is upper-cased once and compared with each upper-cased name, so, for
                // example, "beam" matches "W-Beam 200".
                string sFilter = FilterBox.Text.ToUpper();
                _DisplayedfamilyData = new ObservableCollection<FamilyInstancedata>();
                // Walking _AllfamilyData keeps the sorted order and drops rows that have been
                // removed from it.
                foreach (FamilyInstancedata fm in _AllfamilyData)
                {
                    bool bFound = false;
                    foreach (FamilyInstancedata fmx in tempDisplayedfamilyData)
                    {
                        if (fm._Guid.ToString().Equals(fmx._Guid.ToString()))
                        {
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound)
                    {
                        // An empty search box shows the whole snapshot again.
                        if (sFilter.Length == 0) _DisplayedfamilyData.Add(fm);
                        else if (fm.Name.ToUpper().Contains(sFilter)) _DisplayedfamilyData.Add(fm);
                    }
                }
                FilterListView.ItemsSource = null;
                FilterListView.ItemsSource = _DisplayedfamilyData;
                NumberObjects.Text = Convert.ToString(_DisplayedfamilyData.Count);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clears Select All on every text change. Filtering runs on each keystroke only in Auto
        /// mode; otherwise it runs when Return is pressed.
        /// </summary>
        private void FilterBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            CheckAll.IsChecked = false;
            if (!_bAutoMode) return;
            SetFilter();
        }

        /// <summary>
        /// Stores the chosen folder for the next use and loads symbols only if a type was
        /// confirmed. The symbol path and family type are reset first so that an earlier pick is
        /// not reused.
        /// </summary>
        private void MapLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LINKo7GV._SymbolPath = "";
                LINKo7CurrentGlobalVars._savedState.familyType = null;
                OpenFileDialog openFileDialog = new OpenFileDialog();
                string sdirr = "";
                // Only .rfa files are offered.
                openFileDialog.Filter = "Revit Family Type (*.rfa)|*.rfa";
                string sLibFile = "";
                // The registry value is written below as a folder, and GetDirectoryName of it
                // gives that folder's parent. For example, a stored Lib\Beams opens the dialog in
                // Lib.
                if (GeneralUtils.ReadFromRegistry("LibraryFamilyFilePath", "Path", ref sLibFile))
                {
                    sdirr = Path.GetDirectoryName(sLibFile);
                    openFileDialog.InitialDirectory = sdirr;
                }
                if (openFileDialog.ShowDialog() == true)
                {
                    string sfile = openFileDialog.FileName;
                    string sFoldername = Path.GetDirectoryName(sfile);
                    // The folder of the chosen file is stored for the next opening.
                    GeneralUtils.WriteToRegistry("LibraryFamilyFilePath", "Path", sFoldername);
                    LINKo7GV._SymbolPath = sfile;
                    PickTypeView ptv = new PickTypeView();
                    ptv.ShowAllCheck = false;
                    // ShowDialog blocks, so OK is read after the user has answered.
                    ptv.ShowDialog();
                    if (ptv.OK)
                    {
                        MakeRequest(RequestId.LoadFamilySysmbols);
                    }
                }
            }
            catch { }
        }
    }

}
