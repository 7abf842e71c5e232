/*
 * A WPF page that lets the user pick a boundary from a combo box. It then lists the levels and
 * grids tied to that boundary and passes the user's picks to the shared
 * garbeliaAutoAppLoader._garbeliaWrapper object, which changes what is shown in the active
 * drawing. SetPropertyLine stores the chosen boundary id in _bid, and ListLevels, ListGrids and
 * the view buttons all read it. Before each view call, a view button first refreshes the selected
 * level, grid and elevation collections and, optionally, the member ids and points. Calls that
 * change the drawing sit between LockDocument and UnLockDocument.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.ProcessPower.PnP3dObjects;
using FenveLor.HelperClasses;
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for LevelCreationView_Pro.xaml
    /// </summary>
    public partial class LevelCreationView_Pro : Page
    {
        /// <summary>
        /// Levels of the current boundary, sorted by ascending elevation; bound to
        /// CTLLevelsListView and read back by GetSelctedLevels to build _AllElevations.
        /// </summary>
        private List<LINKo7Level> _Levels = new List<LINKo7Level>();
        private List<GridInfo> _AllGrids = new List<GridInfo>();

        /// <summary>
        /// Filled together with GridNames and _allBoundariesIdsForGrids by GetGrids; index i in
        /// each of the three refers to the same grid.
        /// </summary>
        ObjectIdCollection GridElementIds = new ObjectIdCollection();
        StringCollection GridNames = new StringCollection();

        /// <summary>
        /// Parallel to _Boundaries and to the combo items, so the combo's selected index picks the
        /// matching boundary id here.
        /// </summary>
        private ObjectIdCollection _allBoundariesIds = new ObjectIdCollection();
        private ObjectIdCollection _allBoundariesIdsForGrids = new ObjectIdCollection();
        private StringCollection _Boundaries = new StringCollection();
        /// <summary>
        /// Level ids and grid ids taken from the two list selections; rebuilt before every
        /// ViewFrameElements call.
        /// </summary>
        ObjectIdCollection SelectedElementIds = new ObjectIdCollection();
        ObjectIdCollection SelectedGridIds = new ObjectIdCollection();
        /// <summary>
        /// Ids hidden by the last Hide steel or Hide piping click; the matching Show button
        /// re-shows exactly these, and they stay empty until Hide is first pressed.
        /// </summary>
        ObjectIdCollection IdArraySteel = new ObjectIdCollection();
        ObjectIdCollection IdArrayPiping = new ObjectIdCollection();

        /// <summary>
        /// All level elevations of the boundary and the elevations of the selected levels, both
        /// sent to ViewFrameElements.
        /// </summary>
        DoubleCollection _AllElevations = new DoubleCollection();
        DoubleCollection _SelectedElevations = new DoubleCollection();

        /// <summary>
        /// The current boundary id; it stays Null until SetPropertyLine succeeds, and it keeps its
        /// last value when the combo has no selection.
        /// </summary>
        ObjectId _bid = ObjectId.Null;

        public LevelCreationView_Pro()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region GLOBALS

        /// <summary>
        /// Reloads the boundary list from the wrapper into the combo; setting SelectedIndex to 0
        /// raises the combo's SelectionChanged event, which relists levels and grids for the first
        /// boundary.
        /// </summary>
        private void GetBoundaryInfo()
        {
            CTLLevelsListView.ItemsSource = null;

            _allBoundariesIds.Clear(); _Boundaries.Clear();

            PropLineCombo.Items.Clear();

            // The wrapper fills both collections by ref, with names and ids at the same index,
            // which SetPropertyLine relies on.
            garbeliaAutoAppLoader._garbeliaWrapper.GetAllBoundaries(ref _allBoundariesIds, ref _Boundaries);

            foreach (String _LN in _Boundaries)
            {
                PropLineCombo.Items.Add(_LN);
            }

            if (PropLineCombo.Items.Count > 0)
            {
                PropLineCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Maps the combo's selected index to a boundary id in _bid; returns false when nothing is
        /// selected (index -1, for example with an empty combo), and callers then stop.
        /// </summary>
        private bool SetPropertyLine()
        {
            int sIndex = PropLineCombo.SelectedIndex;

            if (sIndex < 0)
            {
                return false;
            }

            _bid = _allBoundariesIds[sIndex];

            return true;
        }

        /// <summary>
        /// Fetches every level as four parallel collections and keeps those whose boundary id
        /// equals _bid. It sorts them by elevation and gives each level the height up to the next
        /// one. Example: elevations 0, 3000 and 6500 give heights 3000 and 3500, and the top level
        /// keeps its default height.
        /// </summary>
        private void ListLevels()
        {
            _Levels.Clear();
            CTLLevelsListView.ItemsSource = null;
            if (SetPropertyLine() == false)
            {
                return;
            }
            DoubleCollection _Levels_tmp = new DoubleCollection();
            StringCollection _Levels_Names = new StringCollection();
            ObjectIdCollection _Levels_Ids = new ObjectIdCollection();
            ObjectIdCollection _Levels_BoundIds = new ObjectIdCollection();

            garbeliaAutoAppLoader._garbeliaWrapper.GetLevels(ref _Levels_tmp, ref _Levels_Names, ref _Levels_Ids, ref _Levels_BoundIds);
            for (int _LN = 0; _LN < _Levels_Names.Count; _LN++)
            {
                // Filters by boundary: levels of other boundaries are skipped.
                if (_bid == _Levels_BoundIds[_LN])
                {
                    LINKo7Level _tmp_Level = new LINKo7Level();

                    // An entry with an empty name is still added, but only with the object's
                    // default field values.
                    if (_Levels_Names[_LN].Length > 0)
                    {
                        _tmp_Level.Name = _Levels_Names[_LN];
                        _tmp_Level.ElevationS = GeneralUtils.GetLengthS(_Levels_tmp[_LN]);
                        _tmp_Level.Elevation = _Levels_tmp[_LN];
                        _tmp_Level.OID = _Levels_Ids[_LN];
                        _tmp_Level.BoundaryID = _bid;
                    }

                    _Levels.Add(_tmp_Level);
                }


            }
            // The sort must come before the height loop, since each height is the difference to
            // the next entry in this order.
            _Levels = _Levels.OrderBy(el => el.Elevation).ToList();

            // Stops at Count - 1 because the top level has no level above it; with zero or one
            // level the loop does not run.
            for (int idx = 0; idx < _Levels.Count - 1; idx++)
            {
                _Levels[idx].Height = _Levels[idx + 1].Elevation - _Levels[idx].Elevation;
                _Levels[idx].ColumnHeightS = GeneralUtils.GetLengthS(_Levels[idx].Height);
            }

            // Clearing and reassigning ItemsSource makes the list view rebind, since a List<T>
            // raises no change notifications.
            CTLLevelsListView.ItemsSource = null;
            CTLLevelsListView.ItemsSource = _Levels;

            if (_Levels.Count > 0)
            {
                CTLLevelsListView.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Same filtering as ListLevels, but for grids: clears the old data, then keeps only grids
        /// whose boundary id equals _bid and binds them to XGridListView.
        /// </summary>
        private void ListGrids()
        {
            _AllGrids.Clear(); GridNames.Clear(); GridElementIds.Clear(); _allBoundariesIdsForGrids.Clear();
            XGridListView.ItemsSource = null;

            if (SetPropertyLine() == false)
            {
                return;
            }

            // When GetGrids returns false, the grid list stays empty and unbound.
            if (garbeliaAutoAppLoader._garbeliaWrapper.GetGrids(ref GridNames, ref GridElementIds, ref _allBoundariesIdsForGrids) == true)
            {

                for (int i = 0; i < GridNames.Count; i++)
                {
                    if (_allBoundariesIdsForGrids[i] == _bid)
                    {
                        GridInfo gridInfo = new GridInfo() { Name = GridNames[i], Id = GridElementIds[i], BoundaryId = _allBoundariesIdsForGrids[i] };
                        _AllGrids.Add(gridInfo);
                    }
                }

                XGridListView.ItemsSource = null;
                XGridListView.ItemsSource = _AllGrids;
                if (_AllGrids.Count > 0)
                {
                    XGridListView.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Lists levels and grids for the current combo selection, then reloads the boundaries. Any
        /// exception is shown to the user with the "Error 122" prefix instead of being thrown to
        /// WPF.
        /// </summary>
        public void RefreshPane()
        {
            try
            {
                ListLevels();
                ListGrids();

                GetBoundaryInfo();

            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 122: " + ex.Message);
            }
        }

        #endregion

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshPane();
        }

        private void ShowAllButton_Click(object sender, RoutedEventArgs e)
        {
            // The drawing is locked around the wrapper call and unlocked right after, as the other
            // handlers that change the drawing do.
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ShowAll(true);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        /// <summary>
        /// These checkboxes only select or unselect every row of the list; the selection is read
        /// later by GetSelctedLevels and GetSelctedGrids.
        /// </summary>
        private void CheckAllLeveles_Checked(object sender, RoutedEventArgs e)
        {
            CTLLevelsListView.SelectAll();
        }

        private void CheckAllGrids_Checked(object sender, RoutedEventArgs e)
        {
            XGridListView.SelectAll();
        }

        private void CheckAllLeveles_Unchecked(object sender, RoutedEventArgs e)
        {
            CTLLevelsListView.UnselectAll();
        }

        private void CheckAllGrids_Unchecked(object sender, RoutedEventArgs e)
        {
            XGridListView.UnselectAll();
        }

        /// <summary>
        /// A new boundary means a new filter, so both lists are rebuilt from the wrapper.
        /// </summary>
        private void PropLineCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListLevels();
            ListGrids();
        }

        private void ShowPropertyLine_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            // Passes 1 here and 0 in the hide handler, together with _bid, which is Null if no
            // boundary was ever set.
            garbeliaAutoAppLoader._garbeliaWrapper.ShowPropertLine(1, _bid);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void HidePropertyLine_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ShowPropertLine(0, _bid);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }
        #region  ACTIONS ON GRIDS


        private void IsolateGrid_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            // The three grid buttons differ only in the code passed to ShowStickFrame: 0, 1 and 2.
            garbeliaAutoAppLoader._garbeliaWrapper.ShowStickFrame(0);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void HideGrids_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ShowStickFrame(1);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void ShowGrids_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ShowStickFrame(2);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void IncludeMemberCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the wrapper's include-member flag; SetMembersToView reads the checkbox itself
            // to decide whether to gather member data.
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeMember(true);
        }

        private void IncludeMemberCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking also clears the member id array that SetMembersToView stored in the
            // wrapper.
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeMember(false);
            garbeliaAutoAppLoader._garbeliaWrapper.ReSetMembersIdArray();
        }
        /// <summary>
        /// Scans model space in a read transaction. For each non-erased pipe, inline asset,
        /// connector, support, equipment, structure member, plate or anchorage, it appends the id
        /// to IdArray and one point to ptcol at the same index. Pipes, members and plates give the
        /// midpoint of start and end, and the other typed parts give their Position. An exception
        /// ends the scan, leaving the entries already added.
        /// </summary>
        private void SetMembersData(ref ObjectIdCollection IdArray, ref Point3dCollection ptcol)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            // The wrapper's include-member flag is turned on even when the scan later fails.
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeMember(true);


            try
            {

                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (ObjectId testId in blockTableRecord)
                    {
                        if (!testId.IsErased && !testId.IsEffectivelyErased)
                        {
                            // Opens with forceOpenOnLockedLayer true, so entities on locked layers
                            // are included too.
                            Autodesk.AutoCAD.DatabaseServices.Entity ent = trans.GetObject(testId, OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Entity;

                            if (ent is Pipe)
                            {
                                Pipe _tmp = ent as Pipe;
                                IdArray.Add(testId);
                                ptcol.Add(new LineSegment3d(_tmp.StartPoint, _tmp.EndPoint).MidPoint);
                            }
                            else if (ent is PipeInlineAsset)
                            {
                                PipeInlineAsset _tmp = ent as PipeInlineAsset;
                                IdArray.Add(testId);
                                ptcol.Add(_tmp.Position);
                            }
                            else if (ent is Connector)
                            {
                                Connector _tmp = ent as Connector;
                                IdArray.Add(testId);
                                ptcol.Add(_tmp.Position);
                            }
                            else if (ent is Support)
                            {
                                Support _tmp = ent as Support;
                                IdArray.Add(testId);
                                ptcol.Add(_tmp.Position);
                            }
                            else if (ent is Equipment)
                            {
                                Equipment _tmp = ent as Equipment;
                                IdArray.Add(testId);
                                ptcol.Add(_tmp.Position);
                            }
                            else if (testId.ObjectClass.Name.Equals("AcPpDb3dStructureMember", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // A structure member is read as a Curve so that its start and end
                                // points give the midpoint.
                                Curve _tmp = ent as Curve;
                                IdArray.Add(testId);
                                ptcol.Add(new LineSegment3d(_tmp.StartPoint, _tmp.EndPoint).MidPoint);
                            }
                            else if (testId.ObjectClass.Name.Equals("AcPpDb3dStructurePlate", StringComparison.InvariantCultureIgnoreCase))
                            {
                                Curve _tmp = ent as Curve;
                                IdArray.Add(testId);
                                ptcol.Add(new LineSegment3d(_tmp.StartPoint, _tmp.EndPoint).MidPoint);
                            }
                            else if (testId.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage", StringComparison.InvariantCultureIgnoreCase))
                            {
                                Curve _tmp = ent as Curve;
                                IdArray.Add(testId);
                                // An anchorage gets the centre of its bounding box in X and Y, at
                                // the box's top Z. Example: extents (0,0,0) to (2,4,6) give
                                // (1,2,6).
                                Extents3d _tmpe = _tmp.GeometricExtents;
                                Point3d pt = new LineSegment3d(_tmpe.MaxPoint, _tmpe.MinPoint).MidPoint;
                                ptcol.Add(new Point3d(pt.X, pt.Y, _tmpe.MaxPoint.Z));
                            }
                        }
                    }


                }   //using

            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Hide, Show and Isolate differ only in the mode passed to ViewFrameElements: 1, 2 and 0.
        /// </summary>
        private void HideButton_Click(object sender, RoutedEventArgs e)
        {
            // The selections and member data must be refreshed before the call, because
            // ViewFrameElements reads these fields.
            GetSelctedLevels();
            GetSelctedGrids();
            SetMembersToView();

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ViewFrameElements(1, SelectedElementIds, SelectedGridIds, _SelectedElevations, _AllElevations, _bid);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }
        /// <summary>
        /// Rebuilds the selected level ids and elevations from the list selection, and all
        /// elevations from _Levels in ascending order. Returns true when at least one level is
        /// selected.
        /// </summary>
        private bool GetSelctedLevels()
        {
            _SelectedElevations.Clear();
            SelectedElementIds.Clear();
            _AllElevations.Clear();

            // Only the levels selected in the list are taken.
            foreach (LINKo7Level el in CTLLevelsListView.SelectedItems)
            {
                SelectedElementIds.Add(el.OID);
                _SelectedElevations.Add(el.Elevation);
            }

            foreach (LINKo7Level el in _Levels)
            {
                _AllElevations.Add(el.Elevation);
            }
            return SelectedElementIds.Count > 0;
        }
        private void ShowButton_Click(object sender, RoutedEventArgs e)
        {
            GetSelctedLevels();
            GetSelctedGrids();
            SetMembersToView();

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ViewFrameElements(2, SelectedElementIds, SelectedGridIds, _SelectedElevations, _AllElevations, _bid);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        /// <summary>
        /// Rebuilds the selected grid ids from the grid list and returns true when any grid is
        /// selected.
        /// </summary>
        private bool GetSelctedGrids()
        {
            SelectedGridIds.Clear();
            foreach (GridInfo itm in XGridListView.SelectedItems)
            {
                SelectedGridIds.Add(itm.Id);
            }
            // Also refills the level collections through GetSelctedLevels, which clears them
            // first, so the level data matches the list at this moment.
            GetSelctedLevels();
            return SelectedGridIds.Count > 0;
        }

        #endregion

        #region ACTIONS ON LEVELS
        private void HideAllLevels_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            // Passes 0 here and 1 in ShowAllLevels_Click.
            garbeliaAutoAppLoader._garbeliaWrapper.ShowAllLevels(0);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void ShowAllLevels_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ShowAllLevels(1);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }
        #endregion

        private void IncludeGridCheck_Checked(object sender, RoutedEventArgs e)
        {
            // Only toggles the wrapper's include-grids flag; nothing is collected here.
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeGrids(true);
        }

        private void IncludeGridCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeGrids(false);
        }

        /// <summary>
        /// Gathers member ids and points only when the include-member checkbox is checked;
        /// otherwise the wrapper keeps whatever array it last held.
        /// </summary>
        private void SetMembersToView()
        {
            if (IncludeMemberCheck.IsChecked == true)
            {
                // New collections on each call are needed because SetMembersData appends, so
                // reusing old ones would pile up entries across clicks.
                ObjectIdCollection IdArray = new ObjectIdCollection();   //array of object id types
                Point3dCollection ptcol = new Point3dCollection();       //array of points
                SetMembersData(ref IdArray, ref ptcol);
                garbeliaAutoAppLoader._garbeliaWrapper.SetMembersIdArray(IdArray, ptcol);
            }

        }


        #region Levels Grids Properties Line


        private void IsolateButton_Click(object sender, RoutedEventArgs e)
        {
            GetSelctedLevels();
            GetSelctedGrids();
            SetMembersToView();

            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ViewFrameElements(0, SelectedElementIds, SelectedGridIds, _SelectedElevations, _AllElevations, _bid);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        #endregion


        #region ACTIONS ON MEMBERS

        /// <summary>
        /// True when the entity's runtime class name matches one of seven structure class names,
        /// ignoring case.
        /// </summary>
        private bool EntityIsMember(ObjectId id)
        {
            return id.ObjectClass.Name.Equals("AcPpDb3dStructureMember", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dStructureStair", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// True when the entity's runtime class name matches one of five piping and equipment class
        /// names, ignoring case.
        /// </summary>
        private bool EntityIsPiping(ObjectId id)
        {
            return id.ObjectClass.Name.Equals("AcPpDb3dEquipment", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dSupport", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dPipe", StringComparison.InvariantCultureIgnoreCase)
                || id.ObjectClass.Name.Equals("AcPpDb3dConnector", StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// Appends to IdArray each model-space structure entity that is not erased and is currently
        /// visible. An exception ends the scan, keeping the ids found so far.
        /// </summary>
        private void GetVisibleSteel(ref ObjectIdCollection IdArray)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeMember(true);


            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (ObjectId testId in blockTableRecord)
                    {
                        // The && order means erased ids are never opened, and the class-name test
                        // runs only for visible entities.
                        if (!testId.IsErased && !testId.IsEffectivelyErased &&
                            (trans.GetObject(testId, OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Entity).Visible &&
                            EntityIsMember(testId))
                        {
                            IdArray.Add(testId);
                        }
                    }
                }   //using
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// Same scan as GetVisibleSteel, but it keeps piping and equipment entities that pass
        /// EntityIsPiping.
        /// </summary>
        private void GetVisiblePiping(ref ObjectIdCollection IdArray)
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            garbeliaAutoAppLoader._garbeliaWrapper.SetIncludeMember(true);

            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (ObjectId testId in blockTableRecord)
                    {
                        if (!testId.IsErased && !testId.IsEffectivelyErased &&
                            (trans.GetObject(testId, OpenMode.ForRead, false, true) as Autodesk.AutoCAD.DatabaseServices.Entity).Visible &&
                            EntityIsPiping(testId))
                        {
                            IdArray.Add(testId);
                        }
                    }
                }   //using

            }
            catch (System.Exception ex)
            {
            }
        }

        private void ShowSteel_Click(object sender, RoutedEventArgs e)
        {
            // Re-shows only what the last HideSteel_Click hid; it does nothing before a first
            // hide.
            if (IdArraySteel.Count > 0)
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.ShowHideEntities(IdArraySteel, true);
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }

        private void HideSteel_Click(object sender, RoutedEventArgs e)
        {
            // Starting from a new collection replaces the ids of any earlier hide. Taking only
            // visible entities means a later Show reveals nothing that was hidden some other way.
            IdArraySteel = new ObjectIdCollection();
            GetVisibleSteel(ref IdArraySteel);

            if (IdArraySteel.Count > 0)
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.ShowHideEntities(IdArraySteel, false);
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }

        private void ShowPiping_Click(object sender, RoutedEventArgs e)
        {
            // Re-shows only what the last HidePiping_Click hid; it does nothing before a first
            // hide.
            if (IdArrayPiping.Count > 0)
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.ShowHideEntities(IdArrayPiping, true);
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }

        private void HidePiping_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the stored piping ids with the currently visible ones before hiding them,
            // so the matching Show restores exactly this set.
            IdArrayPiping = new ObjectIdCollection();
            GetVisiblePiping(ref IdArrayPiping);

            if (IdArrayPiping.Count > 0)
            {
                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.ShowHideEntities(IdArrayPiping, false);
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
        }
        #endregion
    }
}
