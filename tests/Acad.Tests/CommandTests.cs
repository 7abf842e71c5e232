/*
 * Runs the plug-in's commands against a new drawing per test and checks what they leave behind.
 * Answers a command would ask the user for, such as points and selections, are queued on the
 * Editor before the command runs. Results are then read back from the drawing's entities, from the
 * Piping DataLinksManager's properties, or from the strings and messages the document recorded.
 * Async commands are waited on so that their effects are visible to the assertions.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using FenveLor;
using FenveLor.HelperClasses;
using FenveLor.Models;
using GARBELIA.MixedMode;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Acad.Tests
{
    /// <summary>
    /// The plug-in's commands: the licence gate, then the command bodies that run without a
    /// window, each on a new drawing.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own drawing from the
        /// constructor.
        /// </summary>
        private readonly Document doc;

        static CommandTests() => WpfTypes.TypeNames.Install();

        public CommandTests()
        {
            // Queued answers are static, so points or selections an earlier test left unused would
            // otherwise be consumed by this test's command.
            Editor.ClearAnswers();
            doc = Application.DocumentManager.Add("acad.dwt");
        }

        /// <summary>
        /// Opens every object, including erased ones (the true argument), then drops the erased
        /// ones. This way entities a command replaced, such as route lines turned into pipes, are
        /// not counted.
        /// </summary>
        private List<T> InDrawing<T>() where T : Entity =>
            doc.Database.GetAllObjectIds().Select(id => id.GetObject(OpenMode.ForRead, true)).OfType<T>().Where(e => !e.IsErased).ToList();

        /// <summary>
        /// Appends to model space and commits, returning the id so that a test can link data to the
        /// new entity.
        /// </summary>
        private ObjectId Append(Entity entity)
        {
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(doc.Database), OpenMode.ForWrite);
                ObjectId id = ms.AppendEntity(entity);
                tr.Commit();
                return id;
            }
        }

        // The ribbon's command string reaches its command, which stops at the licence check.
        [Fact]
        public void RibbonCommandStopsAtTheLicenceCheck()
        {
            // The counter is read first so the test can show the command body never ran past the
            // licence gate.
            int before = LINKo7PLANTGV.bRevmo8CommandIssued;

            doc.SendStringToExecute("._Plo3Units ", true, false, false);

            Assert.Equal(before, LINKo7PLANTGV.bRevmo8CommandIssued);
            Assert.Contains(doc.Editor.Messages, m => m.Contains("licence check did not pass"));
        }

        // Create Member: a steel member along each selected stick-frame element.
        [Fact]
        public void StickFrameBeamBecomesASteelMember()
        {
            // These two points become the beam's start and end; the 3000 passed below is the
            // height the member is expected at.
            Editor.EnqueuePoint(new Point3d(0, 0, 0));
            Editor.EnqueuePoint(new Point3d(6000, 0, 0));
            new LRCInterfaceWrapper().CreateBeamBy2Points(0, 0, new DoubleCollection { 3000 });
            Entity beam = InDrawing<Entity>().Single(e => e.GetRXClass().Name == "LK7MemberEntity");
            // This selection answers the stick-frame command's prompt for elements.
            Editor.EnqueueSelection(beam.ObjectId);

            // Wait blocks until the async command finishes, so InDrawing sees the member.
            Commands.CreateMembersFromStickFrame().Wait();

            StructureMember member = InDrawing<StructureMember>().Single();
            Assert.Equal(new Point3d(0, 0, 3000), member.StartPoint);
            Assert.Equal(new Point3d(6000, 0, 3000), member.EndPoint);
        }

        // Tag/Weld: the drawing's supports are tagged and its welds numbered from the start numbers.
        [Fact]
        public void SupportsAreTaggedAndWeldsNumbered()
        {
            DataLinksManager dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            ObjectId weld = Append(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
            dlm.Link(weld, "Weld", new Dictionary<string, string> { { "WeldNumber", "" } });
            ObjectId[] supports = { Append(new Support()), Append(new Support()) };
            foreach (ObjectId s in supports) dlm.Link(s, "Support", new Dictionary<string, string> { { "Tag", "" } });
            // Support ids left from earlier tests are cleared so they cannot shift the numbering.
            LINKo7PLANTGV._supportIds.Clear();
            LINKo7PLANTGV.m_bAutoTag_Prefix = "S-";
            LINKo7PLANTGV.m_bAutoTag_Number = "10";
            LINKo7PLANTGV.m_bAutoWeld_Number = "5";

            Commands.TagAndNumber();

            // Two supports: the first is 10 + (2 + 1) + 1, the next 10 + 4 + 1.
            Assert.Equal("S-014", dlm.GetProperties(supports[0], new StringCollection { "Tag" }, false)[0]);
            Assert.Equal("S-015", dlm.GetProperties(supports[1], new StringCollection { "Tag" }, false)[0]);
            // The only weld takes the weld start number, 5, as is.
            Assert.Equal("5", dlm.GetProperties(weld, new StringCollection { "WeldNumber" }, false)[0]);
        }

        // Route: the picked route is drawn on PL3_Piping and converted to pipes of the line number.
        [Fact]
        public void RouteBecomesPipesOfTheCurrentLine()
        {
            // These become the current spec, size and line number that the route command uses. The
            // fitting test reads a size back through a new UISettings, which shows the values are
            // shared.
            UISettings ui = new UISettings { CurrentSpec = "CS300", CurrentSize = "100", CurrentLineNumber = "L-100" };
            // Three points make two segments, so two pipes are expected, the second ending at the
            // last point.
            Editor.EnqueuePoint(new Point3d(0, 0, 0));
            Editor.EnqueuePoint(new Point3d(1000, 0, 0));
            Editor.EnqueuePoint(new Point3d(1000, 2000, 0));

            Commands.RoutePipeLine().Wait();

            List<Pipe> pipes = InDrawing<Pipe>();
            Assert.Equal(2, pipes.Count);
            Assert.Equal(new Point3d(1000, 2000, 0), pipes[1].EndPoint);
            // No line of the drawn route may be left once it has been converted to pipes.
            Assert.Empty(InDrawing<Line>());
            DataLinksManager dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            Assert.Equal("L-100", dlm.GetProperties(pipes[0].ObjectId, new StringCollection { "LineNumberTag" }, false)[0]);
        }

        // Insert fitting: Plant's current size stays the size of the fitting inserted, and the
        // command is sent after one cancel for each command still running.
        [Fact]
        public void InsertedFittingKeepsItsSizeCurrent()
        {
            // Naming one running command should put exactly one cancel before the sent string. It
            // is reset in finally so later tests see no command running.
            Application.SetSystemVariable("CMDNAMES", "LINE");
            try
            {
                new PlaceFitting().RunAsync("CS150", "4\"", "L-7", "Gate Valve", "Valve", "Gate valve").Wait();
            }
            finally
            {
                Application.SetSystemVariable("CMDNAMES", "");
            }

            Assert.Equal("4\"", new UISettings().CurrentSize);
            Assert.Equal("\u0003Plo3InsertFitting ", doc.SentStrings.Last());
        }

        // Replace: a member goes back between each pair of kept beam ends.
        [Fact]
        public void ReplacedBeamsAreInsertedBetweenTheirKeptEnds()
        {
            // Entries at the same index in pts1 and pts2 pair up as start and end, so two pairs
            // give two members.
            LINKo7PLANTGV.pts1 = new List<Point3d> { new Point3d(0, 0, 0), new Point3d(0, 0, 3000) };
            LINKo7PLANTGV.pts2 = new List<Point3d> { new Point3d(0, 0, 3000), new Point3d(5000, 0, 3000) };

            Commands.InsertReplacedSteel().Wait();

            List<StructureMember> members = InDrawing<StructureMember>();
            Assert.Equal(2, members.Count);
            Assert.Equal(new Point3d(5000, 0, 3000), members[1].EndPoint);
        }
    }
}
