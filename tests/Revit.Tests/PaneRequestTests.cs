/*
 * Runs the panes' actions and commands on a new project. OpenProject starts a session, creates a
 * project and points the static globals and LINKo7GV.Doc at it, and AddShape creates generic-model
 * DirectShapes to act on. Most tests put their inputs (selection, colour, modify mode) on
 * LINKo7CurrentGlobalVars._savedState, call a CommandExecuter, GeneralUtils or creator method
 * directly, and read the result back from the document. One test raises the shared ExternalEvent
 * to show that a refused request stays untaken, and one starts the application to follow project
 * switches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using FenveLor;
using FenveLor.Commands;
using FenveLor.Events;
using FenveLor.HelperClasses;
using FenveLor.Models;
using RevitStandIn;
using Xunit;

namespace Revit.Tests
{
    /// <summary>
    /// The panes' requests and the 3D command: the licence gate in front of them, then the code they
    /// run behind it, on a project open in the stand-in Revit.
    /// </summary>
    [Collection("Revit document")]
    public class PaneRequestTests
    {
        // The plug-in's application and globals hold WPF-typed fields; Mono loads them once the names resolve.
        public PaneRequestTests()
        {
            // xUnit builds a new instance for every test, so Install runs before each one.
            WpfTypes.TypeNames.Install();
        }

        private static Document OpenProject()
        {
            Host.StartSession();
            UIApplication uiapp = Host.CurrentUIApplication;
            Document doc = Host.NewProject(uiapp);
            LINKo7CurrentGlobalVars.m_UIApplication = uiapp;
            LINKo7CurrentGlobalVars.m_UIDocument = uiapp.ActiveUIDocument;
            LINKo7CurrentGlobalVars.Update(doc);
            LINKo7GV.Doc = doc;
            return doc;
        }

        private static DirectShape AddShape(Document doc)
        {
            using (Transaction t = new Transaction(doc, "CreateImportedAcad"))
            {
                t.Start();
                // Created with no geometry; the tests that need a body call SetShape on it later.
                DirectShape ds = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                t.Commit();
                return ds;
            }
        }

        [Fact]
        public void RequestStopsAtTheLicenceFlag()
        {
            Document doc = OpenProject();
            DirectShape imported = AddShape(doc);
            // _ElementMaps is static, so it is cleared before the one mapped element is added.
            LINKo7GV._ElementMaps.Clear();
            LINKo7GV._ElementMaps.Add(new ElementMapping { ElementId = imported.Id });
            // The Import command runs the licence check; the stand-in licence client refuses.
            Host.RunCommand(new ImportLINKo7(), Host.CurrentUIApplication, out _);
            // The refused command leaves m_bExactPoint false, and the handler checks that flag.
            Assert.False(LINKo7GV.m_bExactPoint);

            // Both panes share this handler and event (PLANTo3Application.RegisterRevmoPanes).
            RequestHandler handler = new RequestHandler();
            // Create binds the handler to the event; Raise asks the host to run it.
            ExternalEvent exEvent = ExternalEvent.Create(handler);
            handler.Request.Make(RequestId.DeleteImportedElements);
            // Without the flag the handler opens the mapping dialog, a WPF window Mono lacks.
            Record.Exception(() => exEvent.Raise());

            // Take still returns the request, so the handler never consumed it, and the mapped
            // shape is still in the document.
            Assert.Equal(RequestId.DeleteImportedElements, handler.Request.Take());
            Assert.NotNull(doc.GetElement(imported.Id));
        }

        [Fact]
        public void DeleteImportedElementsDeletesTheMappedElementsOnly()
        {
            Document doc = OpenProject();
            DirectShape imported = AddShape(doc);
            DirectShape other = AddShape(doc);
            LINKo7GV._ElementMaps.Clear();
            LINKo7GV._ElementMaps.Add(new ElementMapping { ElementId = imported.Id });

            // No transaction is opened here, so the method opens its own; it deletes by the ids in
            // _ElementMaps.
            new RevitElementCreator().DeleteImportedElements();

            Assert.Null(doc.GetElement(imported.Id));
            Assert.NotNull(doc.GetElement(other.Id));
        }

        [Fact]
        public void ChangeElementColorOverridesTheSelectionInTheActiveView()
        {
            Document doc = OpenProject();
            DirectShape shape = AddShape(doc);
            // The selection and the RGB values come from the saved state, not from the UI.
            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects = new[] { (Element)shape }.ToList();
            LINKo7CurrentGlobalVars._savedState.R = 200;
            LINKo7CurrentGlobalVars._savedState.G = 10;
            LINKo7CurrentGlobalVars._savedState.B = 20;

            CommandExecuter.ChangeElementColor();

            OverrideGraphicSettings ogs = doc.ActiveView.GetElementOverrides(shape.Id);
            Assert.Equal(new[] { 200, 10, 20 }, new int[] { ogs.ProjectionLineColor.Red, ogs.ProjectionLineColor.Green, ogs.ProjectionLineColor.Blue });
            // Surfaces are filled with the document's solid fill pattern, looked up here by its
            // name.
            Assert.Equal("<Solid fill>", doc.GetElement(ogs.SurfaceForegroundPatternId).Name);
        }

        // A curved wall stays an arc and takes its height from the beam above its middle; the
        // height mode puts a beam's end that far above its reference level.
        [Fact]
        public void AutoFitKeepsACurvedWallAnArcAndHeightModeSetsABeamsOffset()
        {
            Document doc = OpenProject();
            ElementId level = Host.Elements<Level>(doc).Single().Id;
            WallType type = Host.AddWallType(doc, "Generic", 0.5);
            Host.AddFamily(doc, "W-Wide Flange", BuiltInCategory.OST_StructuralFraming, "W10x12");
            Wall wall;
            FamilyInstance beam;
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                // An arc wall of radius 4 about the origin, from (4, 0, 0) to (0, 4, 0), 8 high.
                wall = Wall.Create(doc, Arc.Create(new XYZ(4, 0, 0), new XYZ(0, 4, 0), new XYZ(2.8284, 2.8284, 0)), type.Id, level, 8, 0, false, false);
                // A beam at height 10; auto-fit is expected to raise the wall from 8 to 10.
                beam = doc.Create.NewFamilyInstance(Line.CreateBound(new XYZ(0, 6, 10), new XYZ(6, 0, 10)), Host.Elements<FamilySymbol>(doc).Single(), doc.GetElement(level) as Level, StructuralType.Beam);
                t.Commit();
            }
            // SetAutoFit runs with the plug-in's 3D view active.
            LINKo7CurrentGlobalVars.m_UIDocument.ActiveView = GeneralUtils.CreateLINKo7View1();

            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects = new[] { (Element)wall }.ToList();
            CommandExecuter.SetAutoFit();
            Arc arc = Assert.IsType<Arc>((wall.Location as LocationCurve).Curve);
            Assert.Equal(4, arc.Radius, 3);
            // With its base on level 0, the wall reaches the beam at 10.
            Assert.Equal(10, wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble(), 6);

            LINKo7CurrentGlobalVars._savedState.m_SelectedObjects = new[] { (Element)beam }.ToList();
            LINKo7CurrentGlobalVars._savedState._ElementModifyMode = ElementModifyMode.Height;
            // In height mode WallHeight is the value used, and it becomes the beam's end offset of
            // 3.
            LINKo7CurrentGlobalVars._savedState.WallHeight = 3;
            CommandExecuter.UpdateElement();
            Assert.Equal(3, beam.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM).AsDouble(), 6);
        }

        // The export takes an element's view override colour for that element only; the next
        // element without one keeps its material colour.
        [Fact]
        public void OverrideColourStaysWithItsExportedElement()
        {
            Document doc = OpenProject();
            DirectShape red = AddShape(doc), plain = AddShape(doc);
            using (Transaction t = new Transaction(doc, "Shapes"))
            {
                t.Start();
                ElementId steel = Material.Create(doc, "Steel");
                ((Material)doc.GetElement(steel)).Color = new Color(10, 20, 30);
                XYZ[] c = { XYZ.Zero, new XYZ(1, 0, 0), new XYZ(1, 1, 0), new XYZ(0, 1, 0) };
                CurveLoop square = CurveLoop.Create(new List<Curve> { Line.CreateBound(c[0], c[1]), Line.CreateBound(c[1], c[2]), Line.CreateBound(c[2], c[3]), Line.CreateBound(c[3], c[0]) });
                // Both shapes get the same extruded unit box made of Steel, whose colour has a red
                // of 10.
                Solid box = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { square }, XYZ.BasisZ, 1, new SolidOptions(steel, ElementId.InvalidElementId));
                red.SetShape(new GeometryObject[] { box });
                plain.SetShape(new GeometryObject[] { box });
                // Only the first shape gets a surface-pattern colour override, red 255.
                doc.ActiveView.SetElementOverrides(red.Id, new OverrideGraphicSettings().SetSurfaceForegroundPatternColor(new Color(255, 0, 0)));
                t.Commit();
            }

            // One generator is reused for both shapes, so the second check shows the override
            // colour does not carry over from the first Generate.
            MeshGenrator gen = new MeshGenrator();
            Assert.True(gen.Generate(Host.ReferenceTo(red, XYZ.Zero)));
            Assert.All(gen.Solids.Faces, f => Assert.Equal(255, f.Red));
            Assert.True(gen.Generate(Host.ReferenceTo(plain, XYZ.Zero)));
            Assert.All(gen.Solids.Faces, f => Assert.Equal(10, f.Red));
        }

        [Fact]
        public void ThreeDViewIsCreatedOnceAndMadeActive()
        {
            Document doc = OpenProject();

            // What Set3DView runs behind the gate, twice: the second run finds the view.
            LINKo7CurrentGlobalVars.m_UIDocument.ActiveView = GeneralUtils.CreateLINKo7View1();
            // The second call must find the view made by the first instead of creating another;
            // Assert.Single below confirms there is only one View3D.
            LINKo7CurrentGlobalVars.m_UIDocument.ActiveView = GeneralUtils.CreateLINKo7View1();

            View3D view = Assert.IsType<View3D>(doc.ActiveView);
            Assert.Equal(LINKo7GV.View3D, view.Name);
            Assert.Single(Host.Elements<View3D>(doc));
        }

        [Fact]
        public void SwitchingProjectsFollowsTheActiveDocument()
        {
            UIControlledApplication app = Host.StartSession();
            // Starting the application on the session's controlled application hooks the plug-in
            // up before any project opens.
            new PLANTo3Application().OnStartup(app);

            // Each new project becomes the active one (ViewActivated).
            Host.NewProject(Host.CurrentUIApplication, "Plant A");
            Document b = Host.NewProject(Host.CurrentUIApplication, "Plant B");

            // ?. gives null instead of throwing when no UI document has been set.
            Assert.Same(b, LINKo7CurrentGlobalVars.m_UIDocument?.Document);
            // An imperial project keeps feet; a metric one takes millimetres.
            Assert.Equal(IFCUnits.Foot, LINKo7CurrentGlobalVars._savedState._IFCUnitsRevit);
            b.DisplayUnitSystem = DisplayUnit.METRIC;
            // Changing DisplayUnitSystem does not refresh the globals here, so Update is called
            // again to read the units once more.
            LINKo7CurrentGlobalVars.Update(b);
            Assert.Equal(IFCUnits.Millimetre, LINKo7CurrentGlobalVars._savedState._IFCUnitsRevit);
        }

        [Fact]
        public void ConnectionPointTakesTheNearestConnectorsDiameter()
        {
            Document doc = OpenProject();
            PipeType type = Host.AddPipeType(doc, "Default");
            ElementId system = Host.AddPipingSystemType(doc, "Domestic Cold Water").Id, level = Host.Elements<Level>(doc).Single().Id;
            Host.AddFamily(doc, "Reducer", BuiltInCategory.OST_PipeFitting);
            FamilyInstance reducer;
            using (Transaction t = new Transaction(doc, "CreatePipe"))
            {
                t.Start();
                // The reducer family becomes the pipe type's transition rule, so
                // NewTransitionFitting can place it between the two diameters.
                type.RoutingPreferenceManager.AddRule(RoutingPreferenceRuleGroupType.Transitions, new RoutingPreferenceRule(Host.Elements<FamilySymbol>(doc).Single().Id, ""));
                Pipe wide = Pipe.Create(doc, system, type.Id, level, new XYZ(-5, 0, 0), XYZ.Zero);
                Pipe narrow = Pipe.Create(doc, system, type.Id, level, new XYZ(1, 0, 0), new XYZ(5, 0, 0));
                // The wide pipe, diameter 2, ends at the origin; the narrow pipe, diameter 1,
                // starts at x = 1.
                wide.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(2.0);
                narrow.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(1.0);
                reducer = doc.Create.NewTransitionFitting(wide.ConnectorManager.Lookup(1), narrow.ConnectorManager.Lookup(0));
                t.Commit();
            }

            // The Import pane's manual pipe starts at the reducer's end nearest the pick.
            XYZ pick = new XYZ(-0.1, 0, 0);
            // pick is passed by ref and replaced with the connector point; x = -0.1 is closest to
            // the wide end at the origin, so TempDia becomes 2.
            GeneralUtils.GetConnectionPt(reducer, ref pick);

            Assert.True(pick.IsAlmostEqualTo(XYZ.Zero));
            Assert.Equal(2.0, LINKo7CurrentGlobalVars._savedState.TempDia);
        }
    }
}
