/*
 * Each test builds a new drawing from acad.dwt, queues the answers the wrapper's prompts will read
 * (picked points, entities or a selection) on the static Editor queue, calls LRCInterfaceWrapper
 * in the order a user would, and checks the entities left in the drawing. The queue is
 * process-wide and cleared before each test, and the assembly attribute stops tests running at
 * once so none reads another's answers. Answers are queued before the call that prompts for them,
 * first answer first. PropertyLine and Grid build the 100 by 50 lot and its grids that most tests
 * start from, looking up the new ids by name in the lists the wrapper returns.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dObjects;
using GARBELIA.ExplodedSolids;
using GARBELIA.MixedMode;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

// The editor's answer queue is shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARBELIA.Tests
{
    /// <summary>
    /// Each test drives LRCInterfaceWrapper as 001's views do, on a new stand-in drawing whose
    /// editor answers from the queue, and reads back what landed in the drawing.
    /// </summary>
    public class DrawingJobTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own document and wrapper.
        /// </summary>
        private readonly Document doc;
        private readonly LRCInterfaceWrapper wrapper = new LRCInterfaceWrapper();

        public DrawingJobTests()
        {
            // Clears any answers an earlier test left unread before the new document is made.
            Editor.ClearAnswers();
            doc = AcadApp.DocumentManager.Add("acad.dwt");
        }

        /// <summary>
        /// Returns the new id so a test can queue the entity as a pick or selection answer.
        /// </summary>
        private ObjectId Append(Entity entity)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForWrite);
                ObjectId id = ms.AppendEntity(entity);
                tr.Commit();
                return id;
            }
        }

        /// <summary>
        /// Objects are opened even if erased, then erased ones are dropped, so entities the wrapper
        /// erased, such as the picked polyline, are not counted.
        /// </summary>
        private List<T> InDrawing<T>() where T : Entity =>
            doc.Database.GetAllObjectIds().Select(id => id.GetObject(OpenMode.ForRead, true)).OfType<T>().Where(e => !e.IsErased).ToList();

        /// <summary>
        /// Matches the runtime class name exactly, which is how the wrapper's own entity types are
        /// found.
        /// </summary>
        private List<Entity> OfClass(string className) =>
            InDrawing<Entity>().Where(e => e.GetRXClass().Name == className).ToList();

        /// <summary>
        /// A 100 x 50 property line made from a picked polyline; returns its id.
        /// </summary>
        private ObjectId PropertyLine(string name = "Lot")
        {
            var pline = new Polyline();
            var corners = new[] { new Point2d(0, 0), new Point2d(100, 0), new Point2d(100, 50), new Point2d(0, 50) };
            for (int i = 0; i < corners.Length; i++) pline.AddVertexAt(i, corners[i], 0, 0, 0);
            pline.Closed = true;
            // The polyline is queued as the entity CreatePropertyLine picks.
            Editor.EnqueueEntity(Append(pline), Point3d.Origin);
            // Weight 7 and offset 2.5 are the values the first test reads back.
            wrapper.CreatePropertyLine(7, 2.5, name, false, true);
            var ids = new ObjectIdCollection();
            var names = new StringCollection();
            wrapper.GetAllBoundaries(ref ids, ref names);
            // If the name is missing IndexOf returns -1 and the indexer throws.
            return ids[names.IndexOf(name)];
        }

        private ObjectId Grid(bool alongX, double at, string name, ObjectId boundaryId)
        {
            // Sets the direction and name the next CreateGrid uses; the queued point puts a grid
            // along X at x = at, or one along Y at y = at, inside the lot.
            wrapper.SetColumnGridData(alongX, 0, 10, name, true);
            Editor.EnqueuePoint(alongX ? new Point3d(at, 5, 0) : new Point3d(5, at, 0));
            Assert.True(wrapper.CreateGrid(boundaryId, true));
            var names = new StringCollection(); var ids = new ObjectIdCollection(); var bids = new ObjectIdCollection();
            wrapper.GetGrids(ref names, ref ids, ref bids);
            // The grid id is looked up by name among all grids the wrapper lists.
            return ids[names.IndexOf(name)];
        }

        private static DoubleCollection Doubles(params double[] values)
        {
            var c = new DoubleCollection();
            foreach (var v in values) c.Add(v);
            return c;
        }

        private static StringCollection Strings(params string[] values)
        {
            var c = new StringCollection();
            c.AddRange(values);
            return c;
        }

        [Fact]
        public void PropertyLineIsMadeFromThePickedPolylineAndUpdated()
        {
            ObjectId bid = PropertyLine("North lot");

            // The picked polyline is replaced by a boundary object, so none is left in the
            // drawing.
            Assert.Equal("PL3Boundary", bid.ObjectClass.Name);
            Assert.Empty(InDrawing<Polyline>());
            double offset = 0; int weight = 0;
            wrapper.GetPropertyLine(bid, ref offset, ref weight);
            Assert.Equal(2.5, offset);
            Assert.Equal(7, weight);
            // The weight 7 given at creation shows up as LineWeight025 on the boundary entity.
            Assert.Equal(LineWeight.LineWeight025, ((Entity)bid.GetObject(OpenMode.ForRead)).LineWeight);

            // The update renames the boundary and changes its offset, leaving one boundary listed.
            wrapper.UpdatePropertyLine(bid, 9, 4.0, "South lot");
            var ids = new ObjectIdCollection(); var names = new StringCollection();
            wrapper.GetAllBoundaries(ref ids, ref names);
            Assert.Equal(new[] { "South lot" }, names.Cast<string>());
            wrapper.GetPropertyLine(bid, ref offset, ref weight);
            Assert.Equal(4.0, offset);
        }

        [Fact]
        public void LevelsAreCreatedOnTheirPropertyLineUpdatedAndDeleted()
        {
            ObjectId bid = PropertyLine();
            wrapper.CreateLevels(Strings("Level-1", "Level-2"), Doubles(0, 3000), bid);

            var elevations = new DoubleCollection(); var names = new StringCollection(); var ids = new ObjectIdCollection(); var bids = new ObjectIdCollection();
            wrapper.GetLevels(ref elevations, ref names, ref ids, ref bids);
            Assert.Equal(new[] { "Level-1", "Level-2" }, names.Cast<string>());
            Assert.Equal(new[] { 0.0, 3000.0 }, elevations.Cast<double>());
            Assert.All(bids.Cast<ObjectId>(), b => Assert.Equal(bid, b));
            // The level's DXF name is checked in capitals, while OfClass elsewhere matches the
            // class name PL3Level.
            Assert.Equal("PL3LEVEL", ids[1].ObjectClass.DxfName);

            // ids[1] is renamed and moved to 3500, then ids[0] is deleted, so only Roof at 3500 is
            // left.
            wrapper.UpdateLevel("Level-2", "Roof", 3500, ids[1]);
            wrapper.DeleteLevels(new ObjectIdCollection(new[] { ids[0] }));
            elevations.Clear(); names.Clear(); ids.Clear(); bids.Clear();
            wrapper.GetLevels(ref elevations, ref names, ref ids, ref bids);
            Assert.Equal(new[] { "Roof" }, names.Cast<string>());
            Assert.Equal(new[] { 3500.0 }, elevations.Cast<double>());
        }

        [Fact]
        public void ALevelNameThePropertyLineHasMovesThatLevel()
        {
            ObjectId bid = PropertyLine();
            wrapper.CreateLevels(Strings("Level-1"), Doubles(0), bid);
            // LEVEL-1 matches the existing Level-1 regardless of case, so that level moves from 0
            // to 500 and keeps its spelling, while Level-2 is new at 3000.
            wrapper.CreateLevels(Strings("LEVEL-1", "Level-2"), Doubles(500, 3000), bid);

            var elevations = new DoubleCollection(); var names = new StringCollection(); var ids = new ObjectIdCollection(); var bids = new ObjectIdCollection();
            wrapper.GetLevels(ref elevations, ref names, ref ids, ref bids);
            Assert.Equal(new[] { "Level-1", "Level-2" }, names.Cast<string>());
            Assert.Equal(new[] { 500.0, 3000.0 }, elevations.Cast<double>());
        }

        [Fact]
        public void WithoutAPropertyLineNoLevelOrGridIsMade()
        {
            // With a null boundary the level call makes nothing and CreateGrid returns false, even
            // though a point was queued for it.
            wrapper.CreateLevels(Strings("Level-1"), Doubles(0), ObjectId.Null);
            Editor.EnqueuePoint(new Point3d(5, 5, 0));

            Assert.False(wrapper.CreateGrid(ObjectId.Null, true));
            Assert.Empty(OfClass("PL3Level"));
            Assert.Empty(OfClass("PL3ColumnGrid"));
            Assert.Contains(doc.Editor.Messages, m => m.Contains("Please create property line first"));
        }

        [Fact]
        public void GridsAreDrawnWithBubblesAndNodeLabelsAndMoved()
        {
            ObjectId bid = PropertyLine();
            // Grid A runs along Y at x 20 across the 50-deep lot, and grid 1 along X at y 30.
            ObjectId a = Grid(true, 20, "A", bid);
            Grid(false, 30, "1", bid);

            var grid = (Entity)a.GetObject(OpenMode.ForRead);
            Assert.Equal("PL3_GRID", grid.Layer);
            Assert.Equal(new Point3d(20, 0, 0), grid.GeometricExtents.MinPoint);
            Assert.Equal(new Point3d(20, 50, 0), grid.GeometricExtents.MaxPoint);
            // Two bubbles of radius 5 are drawn on the PL3_GRID layer.
            Assert.Equal(2, InDrawing<Circle>().Count(c => c.Layer == "PL3_GRID" && c.Radius == 5));
            DBText node = InDrawing<DBText>().Single(t => t.Layer == "PL3_NODE");
            // The node label joins the two grid names and sits at their crossing, 20, 30.
            Assert.Equal("A-1", node.TextString);
            Assert.Equal(new Point3d(20, 30, 0), node.Position);

            // After the move grid A's X goes from 20 to 30 and its node label follows;
            // UpdateGridText sets the PL3_NODE labels' height to 4.
            wrapper.MoveGrid(2, 10, a, -1);
            wrapper.UpdateGridText(4, "PL3_NODE");
            Assert.Equal(30, grid.GeometricExtents.MinPoint.X);
            node = InDrawing<DBText>().Single(t => t.Layer == "PL3_NODE");
            Assert.Equal(new Point3d(30, 30, 0), node.Position);
            Assert.Equal(4, node.Height);
        }

        [Fact]
        public void ColumnsAndABeamGoBetweenPickedPointsOnTheLevels()
        {
            Editor.EnqueuePoint(new Point3d(0, 0, 0));
            Editor.EnqueuePoint(new Point3d(6000, 0, 0));
            // Two picked points, levels at 0 and 3000 with heights 3000 and 0: the zero height
            // makes no column, so the three members are two columns and the beam. The column spans
            // 0 - 200 = -200 to 3000 - 100 = 2900.
            wrapper.CreateColumnHeightWithLevels(Doubles(0, 3000), Doubles(3000, 0), 200, 100);
            Editor.EnqueuePoint(new Point3d(0, 0, 0));
            Editor.EnqueuePoint(new Point3d(6000, 0, 0));
            // The beam runs between the two picked points at the 3000 elevation.
            wrapper.CreateBeamBy2Points(0, 0, Doubles(3000));

            var members = OfClass("LK7MemberEntity");
            Assert.Equal(3, members.Count);
            Assert.Equal(new Point3d(0, 0, -200), members[0].GeometricExtents.MinPoint);
            Assert.Equal(new Point3d(0, 0, 2900), members[0].GeometricExtents.MaxPoint);
            Assert.Equal(new Point3d(6000, 0, 3000), members[2].GeometricExtents.MaxPoint);
            Assert.Equal(3000, members[2].GeometricExtents.MinPoint.Z);
        }

        [Fact]
        public void VBracesMeetEitherSideOfMidBayInEachStorey()
        {
            Editor.EnqueuePoint(new Point3d(0, 0, 0));
            Editor.EnqueuePoint(new Point3d(6000, 0, 0));
            // Makes two 6000 tall columns at the picked points, which are then queued as the two
            // members CreateBrace picks.
            wrapper.CreateColumnHeight(6000, 0, 0);
            var columns = OfClass("LK7MemberEntity");
            Editor.EnqueueEntity(columns[0].ObjectId, Point3d.Origin);
            Editor.EnqueueEntity(columns[1].ObjectId, Point3d.Origin);
            // Storeys run 0 to 3000 and 3000 to 6000; with mid-bay at x 3000 and 500 given, each
            // storey gets two braces meeting at 2500 and 3500, four in all.
            wrapper.CreateBrace(Doubles(3000, 0, 6000), 3, 500);

            // The first two members are the columns, so skipping them leaves the braces.
            var braces = OfClass("LK7MemberEntity").Skip(2).ToList();
            Assert.Equal(4, braces.Count);
            Assert.Equal(new Point3d(0, 0, 0), braces[0].GeometricExtents.MinPoint);
            Assert.Equal(new Point3d(2500, 0, 3000), braces[0].GeometricExtents.MaxPoint);
            Assert.Equal(new Point3d(3500, 0, 0), braces[1].GeometricExtents.MinPoint);
            Assert.Equal(6000, braces[3].GeometricExtents.MaxPoint.Z);
        }

        [Fact]
        public void AutomaticFrameStandsOnTheGridNodes()
        {
            ObjectId bid = PropertyLine();
            // Grids at x 20 and 80 and y 10 and 40 give four nodes, so the frame has four columns
            // from 0 to 3000 and four beams at 3000, such as the one from 20, 10 to 80, 10.
            Grid(true, 20, "A", bid); Grid(true, 80, "B", bid);
            Grid(false, 10, "1", bid); Grid(false, 40, "2", bid);
            wrapper.SetGuid("frame-1");
            wrapper.CreateFrame2D(bid, new ObjectIdCollection(), Doubles(0, 3000), 0, 0);

            var members = OfClass("LK7MemberEntity");
            Assert.Equal(4 + 4, members.Count);
            Assert.Equal(4, members.Count(m => m.GeometricExtents.MinPoint.Z == 0 && m.GeometricExtents.MaxPoint.Z == 3000));
            Assert.Contains(members, m => m.GeometricExtents.MinPoint == new Point3d(20, 10, 3000) && m.GeometricExtents.MaxPoint == new Point3d(80, 10, 3000));

            // The boundary is set before DeleteFrame2D, which then removes every member of the
            // frame.
            wrapper.SetBoundaryId(bid, true);
            wrapper.DeleteFrame2D(new ObjectIdCollection());
            Assert.Empty(OfClass("LK7MemberEntity"));
        }

        [Fact]
        public void FrameElementsAndLevelsAreHiddenAndShown()
        {
            ObjectId bid = PropertyLine();
            wrapper.CreateLevels(Strings("Level-1", "Level-2"), Doubles(0, 3000), bid);
            wrapper.SetBoundaryId(bid, true);
            Editor.EnqueuePoint(new Point3d(10, 10, 0));
            // One picked point with levels at 0 and 3000 gives two columns, one per level.
            wrapper.CreateColumnHeightWithLevels(Doubles(0, 3000), Doubles(3000, 3000), 0, 0);
            var columns = OfClass("LK7MemberEntity");

            // The column of the level at 0 stays visible while the one at 3000 is hidden.
            wrapper.ViewFrameElements(1, new ObjectIdCollection(), new ObjectIdCollection(), Doubles(3000), Doubles(0, 3000), bid);
            Assert.True(columns[0].Visible);
            Assert.False(columns[1].Visible);
            wrapper.ShowAllLevels(0);
            Assert.All(OfClass("PL3Level"), l => Assert.False(l.Visible));

            // ShowAll(true) makes every entity visible again, including the hidden levels.
            wrapper.ShowAll(true);
            Assert.All(InDrawing<Entity>(), e => Assert.True(e.Visible));
        }

        // The palette's Include grids box starts unticked: its grids are hidden only once it is ticked.
        [Fact]
        public void FrameGridsAreHiddenOnlyWhenIncluded()
        {
            ObjectId bid = PropertyLine();
            var grid = (Entity)Grid(true, 20, "A", bid).GetObject(OpenMode.ForRead);
            // The grid entity opened before the calls is read again afterwards to see the change.
            wrapper.ViewFrameElements(1, new ObjectIdCollection(), new ObjectIdCollection(), Doubles(0), Doubles(0), bid);
            Assert.True(grid.Visible);
            wrapper.SetIncludeGrids(true);
            wrapper.ViewFrameElements(1, new ObjectIdCollection(), new ObjectIdCollection(), Doubles(0), Doubles(0), bid);
            Assert.False(grid.Visible);
        }

        // Show grids brings back the grids that Hide grids hid.
        [Fact]
        public void HiddenGridsAreShownAgain()
        {
            var grid = (Entity)Grid(true, 20, "A", PropertyLine()).GetObject(OpenMode.ForRead);
            // Mode 1 hides the grid and mode 2 shows it again.
            wrapper.ShowStickFrame(1);
            Assert.False(grid.Visible);
            wrapper.ShowStickFrame(2);
            Assert.True(grid.Visible);
        }

        [Fact]
        public void AnEmptySelectionDeletesNothing()
        {
            Editor.EnqueuePoint(new Point3d(10, 10, 0));
            wrapper.CreateColumnHeight(3000, 0, 0);
            // The only selected entity is a plain line, not a frame element, so nothing is deleted
            // and the wrapper prints its message.
            Editor.EnqueueSelection(Append(new Line(Point3d.Origin, new Point3d(1, 0, 0))));
            wrapper.DelteFrameElement();

            Assert.Single(OfClass("LK7MemberEntity"));
            Assert.Contains(doc.Editor.Messages, m => m.Contains("No frame elements have been selected"));
        }

        [Fact]
        public void PickedFittingIsPlacedFromItsSpec()
        {
            var part = new SpecPart { Type = "Valve" };
            part.SetPropValue("PartFamilyLongDesc", "Gate valve");
            part.SetPropValue("Size", "4\"");
            // The part is registered in spec CS150 under the same type, description and size that
            // InsertFitting asks for.
            SpecManager.GetSpecManager().AddPart("CS150", part);
            // The current line number is set before inserting so the fitting carries LineNumberTag
            // L-7.
            new Autodesk.ProcessPower.P3dUI.UISettings().CurrentLineNumber = "L-7";
            Editor.EnqueuePoint(new Point3d(5, 6, 7));
            wrapper.LockDocument();
            // The document lock is counted, and the insert runs while the count is 1.
            Assert.Equal(1, doc.LockCount);
            wrapper.InsertFitting("Valve", "Gate valve", "CS150", "4\"");
            wrapper.UnlockDocument();
            Assert.Equal(0, doc.LockCount);

            var fitting = InDrawing<PipeInlineAsset>().Single();
            Assert.Equal(new Point3d(5, 6, 7), fitting.Position);
            Assert.Equal("Gate valve", fitting.PartSizeProperties.PropValue("PartFamilyLongDesc"));
            var dlm = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            // The line number is read back through the Piping project's data links manager.
            Assert.Equal("L-7", dlm.GetProperties(fitting.ObjectId, new StringCollection { "LineNumberTag" }, false)[0]);
            ObjectId id = ObjectId.Null; Point3d pt = Point3d.Origin;
            Editor.EnqueueEntity(fitting.ObjectId, new Point3d(5, 6, 7));
            // GetSingleSelect returns the picked entity's id from the queued answer.
            Assert.True(wrapper.GetSingleSelect("\nSelect: ", ref id, ref pt));
            Assert.Equal(fitting.ObjectId, id);
        }

        [Fact]
        public void SolidIsExplodedIntoTessellatedFacesAndItsCentroid()
        {
            var box = new Solid3d();
            // CreateBox centres the 2 by 4 by 6 box on the origin; moving it by 10 along each axis
            // puts its centroid at 10, 10, 10 and its X range at 9 to 11.
            box.CreateBox(2, 4, 6);
            box.TransformBy(Matrix3d.Displacement(new Vector3d(10, 10, 10)));
            ObjectId id = Append(box);
            var data = new List<List<StringCollection>>();
            var layers = new StringCollection();
            int counter = 0;
            using (var solids = new MgExplodedSolids())
            {
                solids.ExplodeSolid(id, 2.0, "Solid", "", 10000, 0, ref layers, true, false, ref counter, false, new Vector3d());
                solids.ConvertFromMgdClass5(ref data);
                Assert.Equal(new Point3d(10, 10, 10), solids.GetCentroid());
            }

            StringCollection record = data.Single().Single();
            Assert.Equal("TESSELLATE", record[0]);
            // A box has six faces, each split into two triangles, giving 12 faces both in the
            // counter and in the FACE= entries.
            Assert.Equal(12, counter);
            Assert.Equal(12, record.Cast<string>().Count(t => t.StartsWith("FACE=")));
            // The first entry is the TESSELLATE tag and FACE= entries are skipped, leaving vertex
            // entries whose first comma field is X, parsed with the invariant culture.
            var xs = record.Cast<string>().Skip(1).Where(t => !t.StartsWith("FACE=")).Select(t => double.Parse(t.Split(',')[0], CultureInfo.InvariantCulture)).ToList();
            // The written X values are 18 and 22, twice the box's 9 and 11.
            Assert.Equal(new[] { 18.0, 22.0 }, xs.Distinct().OrderBy(x => x));
            // The box was appended without a layer of its own, so layer 0 is the one listed.
            Assert.Equal(new[] { "0" }, layers.Cast<string>());
        }
    }
}
