/*
 * Drives column grids, property lines, levels, 2D frames and grid text sizes in an AutoCAD drawing
 * from a WPF page. Each drawing change goes through garbeliaAutoAppLoader._garbeliaWrapper and is
 * wrapped in LockDocument and UnLockDocument(true). Refresh rebuilds three views in turn: the grid
 * list, the level list and the property-line combo. The grid and level lists are filtered by the
 * property line selected in PropLineCombo. The other handlers read those lists' selections to pick
 * grids and levels, and validate the text boxes before calling the wrapper. The fields are shared
 * state kept index-aligned: combo item i matches _allBoundariesIds[i], and GridNames,
 * GridElementIds and BoundaryIds share one index per grid.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FenveLor;
using FenveLor.HelperClasses;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.Runtime;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for GridView_Pro.xaml.
    /// </summary>
    public partial class GridView_Pro : System.Windows.Controls.Page
    {
        #region Initialization
        /// <summary>
        /// Every step sits in one try with an empty catch, so an exception in any label or default
        /// assignment silently skips all later steps, including the closing Refresh.
        /// </summary>
        public GridView_Pro()
        {
            try
            {
                InitializeComponent();
                
                RefreshButton.Content = LINKo7PLANTGV.Translate("Refresh");
                RefreshButton.ToolTip = LINKo7PLANTGV.Translate("Refresh");
                AddBoundaryGrid.Content = LINKo7PLANTGV.Translate("2 Points");
                AddBoundaryGrid.ToolTip= LINKo7PLANTGV.Translate("2 Points");
                EastRadio.Content = LINKo7PLANTGV.Translate("X-Axis");
                EastRadio.ToolTip = LINKo7PLANTGV.Translate("X-Axis");
                NorthRadio.Content = LINKo7PLANTGV.Translate("Y-Axis");
                NorthRadio.ToolTip = LINKo7PLANTGV.Translate("Y-Axis");
                Distances.Header= LINKo7PLANTGV.Translate("Distances");
                AddGrid.Content = LINKo7PLANTGV.Translate("1 Point");
                AddGrid.ToolTip = LINKo7PLANTGV.Translate("1 Point");

                // Defaults are formatted with GeneralUtils.GetLengthS so the boxes show lengths in
                // the same form their handlers parse back; the bubble default is 20 passed through
                // GetScaledNumber first.
                GridManualDistanceEdit.Text = GeneralUtils.GetLengthS(0);
                BubbleEdit.Text = GeneralUtils.GetLengthS(GeneralUtils.GetScaledNumber(20));
                FoundationOffset.Text = GeneralUtils.GetLengthS(0);
                ColumnOffset.Text = GeneralUtils.GetLengthS(0);
                MoveGridDistance.Text= GeneralUtils.GetLengthS(0);
                // The order of these three entries matters: GridNamesSymbol_SelectionChanged maps
                // index 0 to capital letters, 1 to lower-case letters and 2 to the numbers 1 to
                // 100.
                GridNamesSymbol.Items.Add("A");
                GridNamesSymbol.Items.Add("a");
                GridNamesSymbol.Items.Add("1");
                
                GridNamesSymbol.SelectedIndex = 0;
                ElevationValue.Text = Converter.DistanceToString(0);
                Prefix1.Text = LINKo7PLANTGV.Translate("Grid Prefix");
                GridName1.Text = LINKo7PLANTGV.Translate("Grid Name");

                DeleteElevationButton.Content = LINKo7PLANTGV.Translate("Delete");
                Columnh.Content = LINKo7PLANTGV.Translate("Column");

                // The selected index of this combo becomes m_iMode, which AddElevation receives,
                // so the order Piping, Steel, Both gives modes 0, 1 and 2; index 2 matches
                // m_iMode's starting value.
                ElevModeCombo.Items.Add("Piping");
                ElevModeCombo.Items.Add("Steel");
                ElevModeCombo.Items.Add("Both");
                ElevModeCombo.SelectedIndex = 2;
                // Both sliders top out at 100, and their raw values are sent as size factors by
                // SetSize and SetSizeNode.
                TextSizeSlider.Maximum = 100;
                TextSizeSliderNode.Maximum = 100;
                g1.Header = LINKo7PLANTGV.Translate("Property Lines");
                Bubble.Header = LINKo7PLANTGV.Translate("Bubble Size");
                ModifyBubble.Content = LINKo7PLANTGV.Translate("Update");
                RenameGrid.Content = LINKo7PLANTGV.Translate("Rename");
                CheckAllGrid.Content = LINKo7PLANTGV.Translate("Select All");
                g4.Header = LINKo7PLANTGV.Translate("Elevations");
                AddElevationButton.Content= LINKo7PLANTGV.Translate("Add");
                DeleteElevationButton.Content = LINKo7PLANTGV.Translate("Delete");
                g3.Header= LINKo7PLANTGV.Translate("Text Size");
                AddFrame2.Content = LINKo7PLANTGV.Translate("Auto");
                g10.Header = LINKo7PLANTGV.Translate("Column Offset");
                g5.Header = LINKo7PLANTGV.Translate("Foundation");
                g9.Header= LINKo7PLANTGV.Translate("Text Size");

                GridNamesSymbol.IsReadOnly = false;
                // On this first call PropLineCombo is still empty, so FillXList and ListLevels
                // return at once and only GetBoundaryInfo fills anything.
                Refresh();
            }
            catch
            {
            }
        }
        #endregion

        #region Grid Names
        /// <summary>
        /// GridNames and GridElementIds are filled by GetAllGrids together with BoundaryIds, and
        /// entry j of each describes the same grid. They hold the grids of every property line, not
        /// just the selected one.
        /// </summary>
        StringCollection GridNames = new StringCollection();
        ObjectIdCollection GridElementIds = new ObjectIdCollection();
        /// <summary>
        /// The one list bound as XGridListView.ItemsSource; GetAllGrids clears it and FillXList
        /// refills it with the grids of the selected property line only.
        /// </summary>
        List<GridInfo> _AllGrids = new List<GridInfo>();
        ObjectIdCollection selectedIds = new ObjectIdCollection();
        /// <summary>
        /// The name used for new grids and renames; GridName_SelectionChanged and
        /// GridName_LostFocus set it, and GetName rejects it when empty.
        /// </summary>
        string _CurrentGridName = "";
        #endregion

        #region Property Lines
        /// <summary>
        /// Filled by GetBoundaryInfo; entry i of _allBoundariesIds is the property line shown as
        /// PropLineCombo item i, which is why several methods index it with
        /// PropLineCombo.SelectedIndex.
        /// </summary>
        ObjectIdCollection _allBoundariesIds = new ObjectIdCollection();
        StringCollection _Boundaries = new StringCollection();
        #endregion

        #region Lifecycle
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Like the other option handlers, this only pushes settings once _bSetDataActive is true,
        /// so changes made before the first grid is added are not sent.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetGridData();
        }
        private void NorthRadio_Checked(object sender, RoutedEventArgs e)
        {
            SetGridData();
        }
        /// <summary>
        /// Parses the typed text and writes it back formatted, so the box always shows the
        /// canonical length form; parse exceptions are swallowed and leave the text unchanged.
        /// </summary>
        private void GridManualDistanceEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string s = GridManualDistanceEdit.Text.Trim();
                if (s.Length == 0)
                {
                    FenveLor.HelperClasses.GeneralUtils.DisplayMessage("Distance cannot be null");
                    return;
                }
                s = FenveLor.HelperClasses.GeneralUtils.GetLengthS(FenveLor.HelperClasses.GeneralUtils.GetLengthD(s));
                GridManualDistanceEdit.Text = s;
                SetGridData();
            }
            catch
            {
            }
        }
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Refresh();
        }
        #region Data
        /// <summary>
        /// _levelsdata holds the selected property line's levels sorted by elevation. _bid is the
        /// property line that SetPropertyLine last picked.
        /// </summary>
        ObjectIdCollection BoundaryIds = new ObjectIdCollection();
        List<LINKo7Level> _levelsdata = new List<LINKo7Level>();
        ObjectId _bid = ObjectId.Null;
        /// <summary>
        /// While false, SetGridData returns at once, so handlers that fire during construction and
        /// initial selection send nothing; only AddGrid_Click sets it, and nothing here sets it
        /// back.
        /// </summary>
        bool _bSetDataActive = false;

        /// <summary>
        /// Empty text and values of zero or below show a message and return false; an exception
        /// while parsing returns false with no message. For example "0" parses to 0 and is
        /// rejected.
        /// </summary>
        private bool GetBubble(ref double bubble)
        {
            try
            {
                string s = BubbleEdit.Text.Trim();
                if (s.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Bubble Size cannot be null");
                    return false;
                }
                bubble = GeneralUtils.GetLengthD(s);
                if (bubble <= 0)
                {
                    GeneralUtils.DisplayMessage("Bubble Size must be > 0");
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the grid distance. Zero and negative values are accepted, and text that does
        /// not parse reads as 1.0 (GetLengthD).
        /// </summary>
        private bool GetDistance(ref double bubble)
        {
            string s = GridManualDistanceEdit.Text.Trim();
            if (s.Length == 0)
            {
                GeneralUtils.DisplayMessage("Distance cannot be null");
                return false;
            }
            bubble = GeneralUtils.GetLengthD(s);
            return true;
        }
        #endregion

        /// <summary>
        /// Sends axis, distance, bubble size, name and frame flag to the wrapper as one call. It
        /// returns true whenever the inputs pass, whatever the wrapper does.
        /// </summary>
        private bool SetGridData()
        {
            if (_bSetDataActive == false)
                return false;
            // bImperial stays true when the X-Axis radio is checked or neither is, and turns false
            // only when NorthRadio is checked.
            bool bImperial = true;
            if (NorthRadio.IsChecked == true)
                bImperial = false;
            double bubble = 0.0;
            double dist = 0.0;
            string name = "";
            bool bframed = true;
            if (HasFrame.IsChecked == false)
                bframed = false;
            // Checks run left to right and stop at the first failure, so a bad bubble size shows
            // only its own message and leaves distance and name unchecked.
            if (GetBubble(ref bubble) && GetDistance(ref dist) && GetName(ref name))
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.SetColumnGridData(bImperial, dist, bubble, name, bframed);
                garbeliaAutoAppLoader.UnLockDocument(true);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Copies the boundary id at the combo's index into _bid; this relies on GetBoundaryInfo
        /// having rebuilt the combo and _allBoundariesIds together.
        /// </summary>
        private bool SetPropertyLine()
        {
            int i = PropLineCombo.SelectedIndex;
            if (i < 0)
            {
                GeneralUtils.DisplayMessage("No Property Line has been selected");
                return false;
            }
            _bid = _allBoundariesIds[i];
            return true;
        }
        /// <summary>
        /// Order matters: a property line must be chosen, then settings are enabled and pushed, and
        /// only then is CreateGrid called; the grid list is reloaded only when CreateGrid reports
        /// success.
        /// </summary>
        private void AddGrid_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SetPropertyLine() == false)
                    return;

                // Must come before SetGridData, which would otherwise return false and stop
                // CreateGrid from ever running.
                _bSetDataActive = true;

                if (SetGridData())
                {
                    garbeliaAutoAppLoader.LockDocument();
                    bool b = garbeliaAutoAppLoader._garbeliaWrapper.CreateGrid(_bid, true);
                    garbeliaAutoAppLoader.UnLockDocument(true);
                    if (b)
                    {
                        FillXList();
                    }
                }
            }
            catch (System.Exception ex)
            {
                FenveLor.HelperClasses.GeneralUtils.DisplayMessage("Error 120: " + ex.Message);
            }
        }
        /// <summary>
        /// Unlike AddGrid_Click, this neither checks the distance nor calls SetGridData; name,
        /// bubble and frame flag go straight to CreateGrid2Points, and the grid list is not
        /// reloaded afterwards.
        /// </summary>
        private void AddBoundaryGrid_Click_1(object sender, RoutedEventArgs e)
        {
            if (SetPropertyLine() == false)
                return;

            double bubble = 0.0;
            string name = "";
            if (GetBubble(ref bubble) && GetName(ref name))
            {
                bool bFramed = true;
                if (HasFrame.IsChecked == false)
                    bFramed = false;

                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.CreateGrid2Points(name, bubble, bFramed, _bid, true);
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }
        private void BubbleEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            SetGridData();
        }

        /// <summary>
        /// Same checks as the two-point variant, but it calls CreateGrid3Points; the grid list is
        /// not reloaded here either.
        /// </summary>
        private void AddArx_Click(object sender, RoutedEventArgs e)
        {
            if (SetPropertyLine() == false)
                return;

            double bubble = 0.0;
            string name = "";
            if (GetBubble(ref bubble) && GetName(ref name))
            {
                bool bFramed = true;
                if (HasFrame.IsChecked == false)
                    bFramed = false;
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.CreateGrid3Points(name, bubble, bFramed, _bid, true);
                garbeliaAutoAppLoader.UnLockDocument(true);

            }
            return;
        }
        private void RotateGrid_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Rebuilds the name choices for the chosen scheme. Setting GridName.SelectedIndex to 0
        /// then lets GridName_SelectionChanged make the first entry, such as "A", the current name.
        /// </summary>
        private void GridNamesSymbol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GridName.Items.Clear();
            int i = GridNamesSymbol.SelectedIndex;
            if (i < 0)
                return;
            if (i == 0) // Capital Letters
            {
                GridName.Items.Add("A");
                GridName.Items.Add("B");
                GridName.Items.Add("C");
                GridName.Items.Add("D");
                GridName.Items.Add("E");
                GridName.Items.Add("F");
                GridName.Items.Add("G");
                GridName.Items.Add("H");
                GridName.Items.Add("I");
                GridName.Items.Add("J");
                GridName.Items.Add("K");
                GridName.Items.Add("L");
                GridName.Items.Add("M");
                GridName.Items.Add("N");
                GridName.Items.Add("O");
                GridName.Items.Add("P");
                GridName.Items.Add("Q");
                GridName.Items.Add("R");
                GridName.Items.Add("S");
                GridName.Items.Add("T");
                GridName.Items.Add("U");
                GridName.Items.Add("V");
                GridName.Items.Add("W");
                GridName.Items.Add("X");
                GridName.Items.Add("Y");
                GridName.Items.Add("Z");
                GridName.SelectedIndex = 0;
                return;
            }
            else if (i == 1) // Lower Case Letters
            {
                GridName.Items.Add("a");
                GridName.Items.Add("b");
                GridName.Items.Add("c");
                GridName.Items.Add("d");
                GridName.Items.Add("e");
                GridName.Items.Add("f");
                GridName.Items.Add("g");
                GridName.Items.Add("h");
                GridName.Items.Add("i");
                GridName.Items.Add("j");
                GridName.Items.Add("k");
                GridName.Items.Add("l");
                GridName.Items.Add("m");
                GridName.Items.Add("n");
                GridName.Items.Add("o");
                GridName.Items.Add("p");
                GridName.Items.Add("q");
                GridName.Items.Add("r");
                GridName.Items.Add("s");
                GridName.Items.Add("t");
                GridName.Items.Add("u");
                GridName.Items.Add("v");
                GridName.Items.Add("w");
                GridName.Items.Add("x");
                GridName.Items.Add("y");
                GridName.Items.Add("z");
                GridName.SelectedIndex = 0;
                return;
            }
            else if (i == 2)
            {
                // The numeric scheme offers "1" to "100", so index 0 is "1".
                for (int j = 1; j <= 100; j++)
                {
                    GridName.Items.Add(j.ToString());
                }
                GridName.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Reads the name from _CurrentGridName rather than from the GridName control, so the value
        /// is the one last stored by the GridName handlers.
        /// </summary>
        private bool GetName(ref string s)
        {
            try
            {
                s = _CurrentGridName;
                if (s.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Grid Name cannot be null");
                    return false;
                }
            }
            catch (System.Exception )
            {
            }
            return true;
        }
        /// <summary>
        /// Stores the trimmed text of the chosen item as the current name and pushes it through
        /// SetGridData.
        /// </summary>
        private void GridName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int j = GridName.SelectedIndex;
            if (j < 0)
                return;
            Object obj = (GridName.Items[j]);
            string s = obj.ToString().Trim();
            _CurrentGridName = s;
            SetGridData();
        }
        private void HasFrame_Checked(object sender, RoutedEventArgs e)
        {
            SetGridData();
        }
        private void HasFrame_Unchecked(object sender, RoutedEventArgs e)
        {
            SetGridData();
        }
        /// <summary>
        /// Takes whatever was typed, so names outside the list, such as "AA", are accepted as long
        /// as they are not empty.
        /// </summary>
        private void GridName_LostFocus(object sender, RoutedEventArgs e)
        {
            _CurrentGridName = GridName.Text.Trim();
            SetGridData();
        }
        /// <summary>
        /// FillXList and ListLevels use the combo selection as it stands before GetBoundaryInfo
        /// clears and reselects it, so the two lists show the previously selected property line
        /// until a selection change reloads them.
        /// </summary>
        public void Refresh()
        {
            FillXList();
            ListLevels();
            GetBoundaryInfo();
        }

        /// <summary>
        /// Clears both collections and the combo before the wrapper fills them, keeping item i and
        /// id i aligned, then selects the first property line when there is one.
        /// </summary>
        private void GetBoundaryInfo()
        {
            _allBoundariesIds.Clear();
            _Boundaries.Clear();
            PropLineCombo.Items.Clear();
            garbeliaAutoAppLoader._garbeliaWrapper.GetAllBoundaries(ref _allBoundariesIds, ref _Boundaries);
            foreach (string s in _Boundaries)
            {
                PropLineCombo.Items.Add(s);
            }
            if (PropLineCombo.Items.Count > 0)
            {
                PropLineCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Clears all four collections first so the wrapper's results are never appended to stale
        /// entries; a false result from GetGrids leaves them empty.
        /// </summary>
        private bool GetAllGrids()
        {
            _AllGrids.Clear();
            GridNames.Clear();
            GridElementIds.Clear();
            BoundaryIds.Clear();
            if (garbeliaAutoAppLoader._garbeliaWrapper.GetGrids(ref GridNames, ref GridElementIds, ref BoundaryIds) == false)
                return false;
            return true;
        }
        /// <summary>
        /// Shows only the grids whose BoundaryIds entry equals the selected property line; nothing
        /// changes when no line is selected.
        /// </summary>
        private void FillXList()
        {
            int i = PropLineCombo.SelectedIndex;
            if (i < 0)
                return;
            ObjectId id = this._allBoundariesIds[i];

            // Cleared first because _AllGrids is the same list instance each time, and assigning
            // the same reference again would not make the view re-read it. If GetAllGrids fails,
            // the view stays empty.
            XGridListView.ItemsSource = null;
            if (GetAllGrids() == false)
                return;

            for (int j = 0; j < GridNames.Count; j++)
            {
                // For example, GridNames ["A","B","1"] with BoundaryIds [p1,p2,p1] and p1 selected
                // lists A and 1.
                if (BoundaryIds[j] == id)
                {
                    GridInfo gr = new GridInfo();
                    gr.Name = GridNames[j];
                    gr.Id = GridElementIds[j];
                    _AllGrids.Add(gr);
                }
            }
            this.XGridListView.ItemsSource = _AllGrids;
        }

        private void PropLineCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FillXList();
            ListLevels();
        }
        /// <summary>
        /// Points the wrapper at the selected property line, reads every level, keeps those of that
        /// line, sorts them by elevation and works out the storey heights shown in
        /// CTLLevelsListView.
        /// </summary>
        private void ListLevels()
        {
            int i = PropLineCombo.SelectedIndex;
            if (i < 0)
                return;
            ObjectId lid = this._allBoundariesIds[i];
            garbeliaAutoAppLoader._garbeliaWrapper.SetBoundaryId(lid, true);
            _levelsdata.Clear();
            DoubleCollection elevations = new DoubleCollection();
            System.Collections.Specialized.StringCollection texts = new System.Collections.Specialized.StringCollection();
            ObjectIdCollection levelids = new ObjectIdCollection();
            ObjectIdCollection boundaryids = new ObjectIdCollection();

            garbeliaAutoAppLoader._garbeliaWrapper.GetLevels(ref elevations, ref texts, ref levelids, ref boundaryids);
            for (int j = 0; j < texts.Count; j++)
            {
                if (lid == boundaryids[j])
                {
                    LINKo7Level lvl = new LINKo7Level();
                    // A level with empty text is still added, but none of its fields are set here,
                    // so it keeps the type's default values.
                    if (texts[j].Length > 0)
                    {
                        lvl.Name = texts[j];
                        lvl.ElevationS = GeneralUtils.GetLengthS(elevations[j]);
                        lvl.Elevation = elevations[j];
                        lvl.OID = levelids[j];
                        lvl.BoundaryID = lid;
                    }
                    _levelsdata.Add(lvl);
                }
            }
            // ToList builds a new list, so _levelsdata becomes a different object from the one
            // GetLevels may have returned earlier.
            _levelsdata = _levelsdata.OrderBy(el => el.Elevation).ToList<LINKo7Level>();

            // Each level's Height is the gap up to the next one; the top level gets none. For
            // example elevations 0, 3000 and 6500 give heights 3000 and 3500.
            for(int j = 0; j < _levelsdata.Count-1; j++)
            {
                _levelsdata[j].Height = _levelsdata[j + 1].Elevation - _levelsdata[j].Elevation;
                _levelsdata[j].ColumnHeightS = GeneralUtils.GetLengthS(_levelsdata[j].Height);
            }
            CTLLevelsListView.ItemsSource = null;
            CTLLevelsListView.ItemsSource = _levelsdata;
        }

        /// <summary>
        /// Holds the first item added in the latest level selection change; deselecting leaves it
        /// as it was.
        /// </summary>
        LINKo7Level _lvl = null;
        private void LevelsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            _lvl = (LINKo7Level)e.AddedItems[0];
        }

        #region Frame 2D
        /// <summary>
        /// Rebuilt by GetSelctedItems; _elevations holds the elevation of each selected level in
        /// the same order as SelectedLevelIds.
        /// </summary>
        ObjectIdCollection SelectedLevelIds = new ObjectIdCollection();
        ObjectIdCollection SelectedGridIds = new ObjectIdCollection();
        Autodesk.AutoCAD.Geometry.DoubleCollection _elevations = new Autodesk.AutoCAD.Geometry.DoubleCollection();
        /// <summary>
        /// Needs at least one selected level and non-empty offset texts. It stamps a fresh GUID
        /// string on the wrapper before locking, then creates the frame for the selected property
        /// line with the selected grids and level elevations.
        /// </summary>
        private void AddFrame2D_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (GetSelctedItems() == false)
                {
                    FenveLor.HelperClasses.GeneralUtils.DisplayMessage("No levels have been selected");
                    return;
                }
                string footOffset = FoundationOffset.Text.Trim();
                string columnOffset = ColumnOffset.Text.Trim();
                if (footOffset.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                    return;
                }
                if (columnOffset.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Column Offset cannot be null");
                    return;
                }
                try
                {
                 
                    ObjectId id = ObjectId.Null;
                    // id stays ObjectId.Null unless the combo index is inside _allBoundariesIds.
                    int i = PropLineCombo.SelectedIndex;
                    if (i >= 0 && _allBoundariesIds.Count > i)
                        id = _allBoundariesIds[i];
                    ObjectId bid = _allBoundariesIds[i];
                    double d1 = GeneralUtils.GetLengthD(footOffset);
                    double d2 = GeneralUtils.GetLengthD(columnOffset);
                    garbeliaAutoAppLoader._garbeliaWrapper.SetGuid(Guid.NewGuid().ToString());
                    garbeliaAutoAppLoader.LockDocument();
                    // Foundation and column offsets are passed as absolute values, so a typed
                    // "-500" behaves like "500". SelectedGridIds holds the grids selected in the
                    // list (GetSelctedItems); none selected means every grid of the property line.
                    garbeliaAutoAppLoader._garbeliaWrapper.CreateFrame2D(id, SelectedGridIds, _elevations, Math.Abs(d1), Math.Abs(d2));
                    garbeliaAutoAppLoader.UnLockDocument(true);
                }
                catch (System.Exception ex)
                {
                    FenveLor.HelperClasses.GeneralUtils.DisplayMessage(ex.Message);
                    return;
                }
            }
            catch (System.Exception ex)
            {
                FenveLor.HelperClasses.GeneralUtils.DisplayMessage("Error 121: " + ex.Message);
                return;
            }
        }
        /// <summary>
        /// The result of GetSelctedItems is not checked, so this runs even with no levels selected
        /// and passes only the selected grid ids, which may be none.
        /// </summary>
        private void DeleteFrame2D_Click(object sender, RoutedEventArgs e)
        {
            GetSelctedItems();
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.DeleteFrame2D(SelectedGridIds);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }
        /// <summary>
        /// The duplicate check is an exact, case-sensitive match against GridNames as last loaded,
        /// which covers every property line, so "a" passes when "A" exists. Only the name is passed
        /// to SetName.
        /// </summary>
        private void RenameGrid_Click(object sender, RoutedEventArgs e)
        {
            String name = "";
            if (GetName(ref name) == false)
                return;
            foreach (string s in GridNames)
            {
                if (name.Equals(s))
                {
                    GeneralUtils.DisplayMessage("Grid Name " + name + " already exists");
                    return;
                }
            }
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.SetName(name);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }
        /// <summary>
        /// Appends to the caller's collection without clearing it and returns how many ids it then
        /// holds; zero shows a message.
        /// </summary>
        private int GetSelectedGrids(ref ObjectIdCollection ids)
        {
            foreach (GridInfo gi in XGridListView.SelectedItems)
            {
                ids.Add(gi.Id);
            }
            if (ids.Count == 0)
            {
                GeneralUtils.DisplayMessage("No Column Grids Have been selected");
                return 0;
            }
            return ids.Count;
        }
        /// <summary>
        /// Applies the validated bubble size to every grid selected in the list at once.
        /// </summary>
        private void ModifyBubble_Click(object sender, RoutedEventArgs e)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            if (GetSelectedGrids(ref ids) == 0)
                return;
            double bubble = 0.0;
            if (GetBubble(ref bubble))
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.SetBubbleSize(bubble, ids);                
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }
        private void CheckAllGrid_Checked(object sender, RoutedEventArgs e)
        {
            this.XGridListView.SelectAll();
        }
        private void CheckAllLevel_Checked(object sender, RoutedEventArgs e)
        {
            this.CTLLevelsListView.SelectAll();
        }
        /// <summary>
        /// Returns the live list; ListLevels later replaces the field with a new list, so a caller
        /// keeps the list from the time of its call.
        /// </summary>
        public List<LINKo7Level> GetLevels()
        {
            return _levelsdata;
        }
        /// <summary>
        /// Only reports when the last GetAllGrids found no grids at all, across every property
        /// line.
        /// </summary>
        private void ManualFrame2D_Click(object sender, RoutedEventArgs e)
        {
            if (GridElementIds.Count == 0)
            {
                FenveLor.HelperClasses.GeneralUtils.DisplayMessage("No column grids were found in the drawing");
                return;
            }
        }
        private void CheckAllGrid_Unchecked(object sender, RoutedEventArgs e)
        {
            XGridListView.UnselectAll();
        }
        private void CheckAllLevel_Unchecked(object sender, RoutedEventArgs e)
        {
            CTLLevelsListView.UnselectAll();
        }

        /// <summary>
        /// Returns false only when no level is selected; an empty grid selection still returns
        /// true.
        /// </summary>
        private bool GetSelctedItems()
        {
            SelectedLevelIds.Clear();
            SelectedGridIds.Clear();
            _elevations.Clear();
            foreach (LINKo7Level item in this.CTLLevelsListView.SelectedItems)
            {
                SelectedLevelIds.Add(item.OID);
                _elevations.Add(item.Elevation);
            }
            foreach (GridInfo gi in XGridListView.SelectedItems)
            {
                SelectedGridIds.Add(gi.Id);
            }
            if (SelectedLevelIds.Count == 0)
                return false;

            return true;
        }
        #endregion

        private void CreateDimentiond_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.CreateDimension();
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        /// <summary>
        /// Each direction button passes its own code to MoveGrid: North 0, South 1, East 2, West 3.
        /// maxheight stays -1 when no levels are loaded.
        /// </summary>
        private void NorthButton_Click(object sender, RoutedEventArgs e)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            double MoveDistance = 0.0;
            double maxheight = -1.0;
            if (GetMoveGridData(ref ids, ref MoveDistance, ref maxheight) == false)
                return;            

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.MoveGrid(0, MoveDistance, ids[0], maxheight);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void SouthButton_Click(object sender, RoutedEventArgs e)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            double MoveDistance = 0.0;
            double maxheight = -1.0;
            if (GetMoveGridData(ref ids, ref MoveDistance, ref maxheight) == false)
                return;

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.MoveGrid(1, MoveDistance, ids[0], maxheight);
            garbeliaAutoAppLoader.UnLockDocument(true);

            return;
        }
        /// <summary>
        /// Requires exactly one grid selected in the list and a move distance above zero. h is set
        /// only when levels exist.
        /// </summary>
        private bool GetMoveGridData(ref ObjectIdCollection ids, ref double d, ref double h)
        {
            if (_levelsdata.Count > 0)
            {
                // _levelsdata is sorted ascending, so this takes the highest level: an elevation
                // of 10000 gives 12000.
                h = _levelsdata[_levelsdata.Count - 1].Elevation * 1.2;
            }
            int i = GetSelectedGrids(ref ids);
            if (i > 1)
            {
                FenveLor.HelperClasses.GeneralUtils.DisplayMessage("Only one column grid must be selected");
                return false;
            }
            if (i == 0)
                return false;            
            
            if (GetMoveDist(ref d) == false)
                return false;
            return true;
        }

        private void EastButton_Click(object sender, RoutedEventArgs e)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            double MoveDistance = 0.0;
            double maxheight = -1.0;

            if (GetMoveGridData(ref ids, ref MoveDistance, ref maxheight) == false)
                return;

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.MoveGrid(2, MoveDistance, ids[0], maxheight);
            garbeliaAutoAppLoader.UnLockDocument(true);

            return;
        }

        private void WestButton_Click(object sender, RoutedEventArgs e)
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            double MoveDistance = 0.0;
            double maxheight = -1.0;
            if (GetMoveGridData(ref ids, ref MoveDistance, ref maxheight) == false)
                return;

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.MoveGrid(3, MoveDistance, ids[0], maxheight);
            garbeliaAutoAppLoader.UnLockDocument(true);

            return;
        }
        /// <summary>
        /// Unlike the grid distance, a move distance must be positive: "0" or "-5" shows a message
        /// and returns false.
        /// </summary>
        private bool GetMoveDist(ref double d)
        {
            string s = MoveGridDistance.Text.Trim();
            if (s.Length == 0)
            {
                GeneralUtils.DisplayMessage("Distance cannot be null");
                return false;
            }
            d = GeneralUtils.GetLengthD(s);
            if (d <= 0.0)
            {
                GeneralUtils.DisplayMessage("Distance must be greater rhan zero");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reformats the move distance as a canonical length; parse exceptions are swallowed and
        /// leave the text as typed.
        /// </summary>
        private void UpdateMoveDistance()
        {
            try
            {
                string s = MoveGridDistance.Text.Trim();
                if (s.Length == 0)
                {
                    FenveLor.HelperClasses.GeneralUtils.DisplayMessage("Distance cannot be null");
                    return;
                }
                s = FenveLor.HelperClasses.GeneralUtils.GetLengthS(FenveLor.HelperClasses.GeneralUtils.GetLengthD(s));
                MoveGridDistance.Text = s;
            }
            catch
            {
            }
        }
        private void MoveGridDistance_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateMoveDistance();
        }
        /// <summary>
        /// Lets through only digits, '.', '-', the apostrophe and the double quote, the marks used
        /// in feet-and-inch lengths. Char.IsNumber also accepts other Unicode numeric characters.
        /// Pasted text does not pass through this event.
        /// </summary>
        private void GridManualDistanceEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string s1 = e.Text;
            // Text of more than one character, such as IME-composed text, leaves ch as '\0', which
            // is blocked below.
            Char.TryParse(s1, out Char ch);
            if (ch != '.' && ch != '-' && ch != '\'' && ch != '"' && (Char.IsNumber(ch) == false))
            {
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// Same character filter as the grid distance box.
        /// </summary>
        private void BubbleEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string s1 = e.Text;
            Char.TryParse(s1, out Char ch);
            if (ch != '.' && ch != '-' && ch != '\'' && ch != '"' && (Char.IsNumber(ch) == false))
            {
                e.Handled = true;
                return;
            }
        }
        /// <summary>
        /// Same character filter as the grid distance box.
        /// </summary>
        private void MoveGridDistance_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            string s1 = e.Text;
            Char.TryParse(s1, out Char ch);
            if (ch != '.' && ch != '-' && ch != '\'' && ch != '"' && (Char.IsNumber(ch)==false))
            {
                e.Handled = true;
                return;
            }
       }

        /// <summary>
        /// Converter.StringToDistance runs before LockDocument, so a parse exception shows its
        /// message without the document being locked; the elevation is added with the current
        /// m_iMode.
        /// </summary>
        private void AddElevationButton_Click(object sender, RoutedEventArgs e)
        {
            string s = ElevationValue.Text.Trim();
            if (s.Length == 0)
            {
                GeneralUtils.DisplayMessage("Elevation cannot be null");
                return;
            }
            double d;
            try
            {
                d = Converter.StringToDistance(s);
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.AddElevation(d, m_iMode);
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
            catch(System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }

        /// <summary>
        /// No level is passed, so the wrapper decides which elevation to delete.
        /// </summary>
        private void DeleteElevationButton_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.DeleteElevation();
            garbeliaAutoAppLoader.UnLockDocument(true);

        }
        /// <summary>
        /// Follows ElevModeCombo's index: 0 Piping, 1 Steel, 2 Both; it becomes -1 if the combo's
        /// selection is cleared.
        /// </summary>
        int m_iMode = 2;
        private void ElevModeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            m_iMode = ElevModeCombo.SelectedIndex;
        }

        /// <summary>
        /// The label shows the value truncated to a whole number while SetSize sends the unrounded
        /// value: 12.7 shows as 12 but is sent as 12.7. Exceptions are swallowed.
        /// </summary>
        private void TextSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                int i = (int)TextSizeSlider.Value;
                SizeBlock.Text = Converter.DistanceToString((double)i);
                SetSize();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sends the node slider's value for the "PL3_NODE" text; a value of 0 or below sends
        /// nothing.
        /// </summary>
        private void SetSizeNode()
        {
            double NewSizeFactor = TextSizeSliderNode.Value;
            if (NewSizeFactor > 0)
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.UpdateGridText(NewSizeFactor, "PL3_NODE");
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }
        /// <summary>
        /// Sends the grid slider's value for the "PL3_GRID" text; a value of 0 or below sends
        /// nothing.
        /// </summary>
        private void SetSize()
        {
            double NewSizeFactor = TextSizeSlider.Value;
            if (NewSizeFactor > 0)
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.UpdateGridText(NewSizeFactor, "PL3_GRID");
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }
        private void SetTextSize_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same pattern as TextSizeSlider_ValueChanged: the label shows the truncated value,
        /// SetSizeNode sends the unrounded one, and exceptions are swallowed.
        /// </summary>
        private void TextSizeSliderNode_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            try
            {
                int i = (int)TextSizeSliderNode.Value;
                SizeBlockNode.Text = Converter.DistanceToString((double)i);
                SetSizeNode();
            }
            catch
            {
            }

        }
    }
}
