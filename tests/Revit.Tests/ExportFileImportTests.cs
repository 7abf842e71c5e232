/*
 * Runs the plug-in's import code against a Revit session. ReadExportFile deserializes the sample
 * .l7sf file with XmlSerializer. OpenProject starts a session, creates a project and points the
 * plug-in's static globals at it and at the file. Each test then drives one generation step inside
 * its own transaction and reads the resulting elements back with FilteredElementCollector. Private
 * members of RevitElementCreator and FamilyCreator are reached by reflection, so renaming them
 * breaks these tests at run time, not at compile time. Tests that change static settings
 * (UnitMultiplier, IncludeColor, LevelTolerance, the thread culture) set them back, because
 * statics persist between tests in the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Models;
using RevitStandIn;
using Xunit;

namespace Revit.Tests
{
    /// <summary>
    /// The import job after the licence gate: the *.l7sf file read as ImportView.RefreshList reads
    /// it, and each entity's geometry list turned into Revit elements as CECurve.GenerateGemotry
    /// does (through DirectShapeGenerator) inside the import transaction.
    /// </summary>
    [Collection("Revit document")]
    public class ExportFileImportTests
    {
        // The plug-in's rows and globals hold WPF-typed fields; Mono loads them once the names resolve.
        public ExportFileImportTests()
        {
            // xUnit builds a new instance for every test, so Install runs before each test in the
            // class, not only once.
            WpfTypes.TypeNames.Install();
        }

        /// <summary>
        /// Resolved against the test assembly's base directory, so the sample has to be copied to
        /// Data/sample.l7sf in the build output; without it every test that reads the file fails in
        /// the StreamReader constructor.
        /// </summary>
        private static string SamplePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.l7sf");

        private static ExportFile ReadExportFile()
        {
            // Each call deserializes a new object graph, so a test that mutates an entity, as the
            // Talrino theory does, leaves other tests' copies untouched.
            XmlSerializer xSer = new XmlSerializer(typeof(ExportFile));
            using (StreamReader tw2 = new StreamReader(SamplePath))
            {
                // The using block closes the file once deserialization returns, so the next test
                // can open it again.
                return (ExportFile)xSer.Deserialize(tw2);
            }
        }

        private static Document OpenProject(ExportFile file)
        {
            // Every call makes a new project, so a test never counts elements left by an earlier
            // one; the UI globals are repointed at the new active document before Update reads it.
            Host.StartSession();
            UIApplication uiapp = Host.CurrentUIApplication;
            Document doc = Host.NewProject(uiapp);
            LINKo7CurrentGlobalVars.m_UIApplication = uiapp;
            LINKo7CurrentGlobalVars.m_UIDocument = uiapp.ActiveUIDocument;
            LINKo7CurrentGlobalVars.Update(doc);
            // Stored in the saved state so code that reads the current export file from the
            // globals finds the one this test deserialized.
            LINKo7CurrentGlobalVars._savedState._ExportFile = file;
            return doc;
        }

        /// <summary>
        /// Generates the entity with the given UID in one transaction, as the import does.
        /// </summary>
        private static Document Generate(string uid)
        {
            ExportFile file = ReadExportFile();
            Document doc = OpenProject(file);
            // Single throws when no entity or more than one carries the UID, so UIDs in the sample
            // must stay unique; only the entity's _Curve is generated.
            CECurve curve = file._AllExportEntity.Single(e => e._Curve.UId == uid)._Curve;
            // Revit allows model changes only inside a started transaction; if generation throws,
            // disposing the uncommitted transaction rolls its changes back.
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                curve.GenerateGemotry(BuiltInCategory.OST_GenericModel);
                t.Commit();
            }

            return doc;
        }

        private static List<T> All<T>(Document doc) where T : Element
        {
            // Collects every element of class T in the whole document, with no view or category
            // filter, so counts include elements the project starts with, such as its one level.
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
        }

        private static double ShapeVolume(Document doc)
        {
            // Single also asserts that generation made exactly one DirectShape; the volume sums
            // every Solid in its geometry and skips other geometry objects.
            DirectShape ds = All<DirectShape>(doc).Single();
            return ds.get_Geometry(new Options()).OfType<Solid>().Sum(s => s.Volume);
        }

        /// <summary>
        /// Runs one of RevitElementCreator's per-row steps on the row in one transaction, as its
        /// CreateCurrentInstances loop does (that method opens a WPF progress window Mono lacks).
        /// </summary>
        private static object Step(Document doc, ElementMapping map, string step, XYZ pt1 = null)
        {
            RevitElementCreator creator = new RevitElementCreator();
            // GetField and GetMethod return null for an unknown name, so a renamed private member
            // surfaces as a NullReferenceException here; exceptions thrown inside an invoked
            // method arrive wrapped in TargetInvocationException.
            void Set(string name, object value) => typeof(RevitElementCreator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(creator, value);
            object Call(string name, params object[] args) => typeof(RevitElementCreator).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(creator, args);
            // Called before the row fields are assigned and before the transaction starts.
            Call("SetExistingConnectors");
            // These are the fields a per-row step reads; pt1 falls back to the origin when the
            // caller gives no placement point.
            Set("_OneElement", map); Set("csUID", map.UID); Set("Category", map.iCategory); Set("pt1", pt1 ?? XYZ.Zero);
            using (Transaction t = new Transaction(doc, "CreateImportedAcad"))
            {
                t.Start();
                // Only CreateOneGemotry takes the row as an argument; the other steps take none
                // and read it from the fields set above. The result is returned boxed, so callers
                // cast it to bool.
                object result = step == "CreateOneGemotry" ? Call(step, map) : Call(step);
                t.Commit();
                return result;
            }
        }

        /// <summary>
        /// Curved solids are faceted, so volumes agree within 2 %.
        /// </summary>
        private static void AssertVolume(double expected, double actual)
        {
            // The tolerance is 2 % of the expected value: for the cylinder, 3π/4 ≈ 2.356, so
            // anything from about 2.309 to 2.403 passes.
            Assert.Equal(expected, actual, expected * 0.02);
        }

        [Fact]
        public void ExportFileIsReadWithItsGeometryLists()
        {
            ExportFile file = ReadExportFile();

            Assert.Equal("ACAD", file.FileType);
            Assert.Equal("WITH_TESSELATE", file.Tesselate);
            Assert.Equal("Yes", file.IncludeColor);
            // Later checks pick entities by index, so they depend on this count and on the order
            // of entities in the file.
            Assert.Equal(7, file._AllExportEntity.Count);
            // The AutoCAD side writes polyface meshes under this name.
            Assert.Equal(ExportedEntityType.PolyFaceMesh, file._AllExportEntity[6]._ExportedEntityType);
            // Entity 1 is the cylinder; its first geometry record is a keyword followed by
            // positions and numbers, all kept as strings until the generator parses them.
            ExportEntity cyl = file._AllExportEntity[1];
            Assert.Equal(ExportedEntityType.Solid3D, cyl._ExportedEntityType);
            Assert.Equal("Nozzle", cyl.DisplayName);
            Assert.Equal(new[] { "CYLINDER", "0,0,0", "5", "2", "0.5", "0,0,1", "0" },
                cyl._Curve._objData5[0][0].Cast<string>().ToArray());
            // Tesselate and colour are also stored on each entity's curve, not only in the file
            // header.
            Assert.True(file._AllExportEntity[0]._Curve.Tesselate);
            Assert.Equal(200, file._AllExportEntity[0]._Curve.Red);
        }

        [Fact]
        public void TessellatedFacesBecomeAClosedDirectShape()
        {
            // TESS-1's faces must enclose a volume of 1/6; a missing or open face would lower the
            // measured volume or leave no Solid at all.
            Document doc = Generate("TESS-1");

            DirectShape ds = All<DirectShape>(doc).Single();
            // The generator stamps the shapes it creates with this application id.
            Assert.Equal("PLANTo3", ds.ApplicationId);
            AssertVolume(1.0 / 6.0, ShapeVolume(doc));
        }

        [Fact]
        public void CylinderRecordBecomesASolidBetweenItsOffsets()
        {
            // The expected volume is πr²h = π · 0.5² · 3 ≈ 2.356.
            Document doc = Generate("CYL-1");

            // radius 0.5 from z = 2 to z = 5
            AssertVolume(Math.PI * 0.25 * 3, ShapeVolume(doc));
        }

        [Fact]
        public void SphereRecordBecomesASolidAtItsCentre()
        {
            Document doc = Generate("SPH-1");

            // 4/3 · π · 2³ ≈ 33.51, which is a sphere of radius 2.
            AssertVolume(4.0 / 3.0 * Math.PI * 8, ShapeVolume(doc));
            BoundingBoxXYZ box = All<DirectShape>(doc).Single().get_BoundingBox(null);
            // The bounds lie 2 either side of the centre (1, 2, 3), giving min (-1, 0, 1) and max
            // (3, 4, 5); 0.05 allows for faceting.
            Assert.True(box.Min.IsAlmostEqualTo(new XYZ(-1, 0, 1), 0.05));
            Assert.True(box.Max.IsAlmostEqualTo(new XYZ(3, 4, 5), 0.05));
        }

        [Fact]
        public void ConeRecordIsLoftedBetweenItsTwoCircles()
        {
            ExportFile file = ReadExportFile();
            Document doc = OpenProject(file);
            CECurve curve = file._AllExportEntity.Single(e => e._Curve.UId == "CONE-1")._Curve;
            // The generator is called directly instead of through GenerateGemotry so that its
            // customSolids list can be read afterwards.
            DirectShapeGenerator generator = new DirectShapeGenerator(doc);
            // Passed by ref, so the generator can add to the collection or replace it.
            ICollection<ElementId> ids = new List<ElementId>();
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                // Only the cone's first geometry group, [0], is processed.
                Assert.True(generator.ProcessOneElement(curve, curve._objData5[0], ref ids));
                t.Commit();
            }

            // The cone goes to customSolids (the import's slice step adds it to the shape):
            // a frustum of radii 10·tan(0.1) and 6·tan(0.1), 4 long.
            Solid cone = generator.customSolids.Single().solid;
            // tan(0.1) ≈ 0.1003, so r1 ≈ 1.003 and r2 ≈ 0.602; πh/3 · (r1² + r1·r2 + r2²) with h =
            // 4 gives about 8.27.
            double r1 = 10 * Math.Tan(0.1), r2 = 6 * Math.Tan(0.1);
            AssertVolume(Math.PI * 4 / 3 * (r1 * r1 + r1 * r2 + r2 * r2), cone.Volume);
        }

        [Fact]
        public void LineRecordBecomesAGroupedModelLine()
        {
            Document doc = Generate("LINE-1");

            // A line record becomes a ModelLine rather than a DirectShape.
            ModelLine line = All<ModelLine>(doc).Single();
            Assert.True(line.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero));
            Assert.True(line.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            // The project's only group has to contain the line; Single fails if generation made no
            // group or more than one.
            Assert.Contains(line.Id, All<Group>(doc).Single().GetMemberIds());
            Assert.Empty(All<DirectShape>(doc));
        }

        [Fact]
        public void ArcRecordBecomesAModelArcThroughItsPoints()
        {
            Document doc = Generate("ARC-1");

            // A quarter arc of radius 1 about the origin, running from the X axis to the Y axis.
            ModelArc arc = All<ModelArc>(doc).Single();
            Arc curve = (Arc)arc.GeometryCurve;
            Assert.True(curve.Center.IsAlmostEqualTo(XYZ.Zero));
            Assert.Equal(1.0, curve.Radius, 6);
            Assert.True(curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1, 0, 0)));
            Assert.True(curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(0, 1, 0)));
        }

        [Fact]
        public void PlaneRecordBecomesOneSolid()
        {
            Document doc = OpenProject(ReadExportFile());
            DirectShapeGenerator generator = new DirectShapeGenerator(doc);
            ICollection<ElementId> ids = new List<ElementId>();
            // Four LINE entries, each a start x,y,z followed by an end x,y,z, chain corner to
            // corner and return to the start: a closed 10 × 10 square at z = 0.
            StringCollection plane = new StringCollection { "PLANES", "LINE:0,0,0,10,0,0", "LINE:10,0,0,10,10,0", "LINE:10,10,0,0,10,0", "LINE:0,10,0,0,0,0" };
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                // A bare CECurve is enough here, because the whole plane comes from the string
                // collection.
                generator.ProcessOneElement(new CECurve(), new List<StringCollection> { plane }, ref ids);
                t.Commit();
            }

            // Exactly one entry for the four edges, so they are joined into one solid and not kept
            // as separate pieces.
            Assert.Single(generator.pGeomArr);
        }

        [Fact]
        public void ImportedElementIsFoundAgainByItsUID()
        {
            Document doc = Generate("CYL-1");
            DirectShape ds = All<DirectShape>(doc).Single();
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                // Tagged in a separate transaction after generation, with the drawing UID and a
                // time string.
                GeneralUtils.AddAutoCADGUID(ds, "CYL-1", "2025-06-09 10:00:00");
                t.Commit();
            }

            // The import's re-listing starts from empty lists and reads the tags back from the model.
            GeneralUtils.GetAllImportedEntities();

            // Both lists hold exactly one entry: the UID that was found and the id of the shape
            // that carries it.
            Assert.Equal(new[] { "CYL-1" }, LINKo7CurrentGlobalVars._savedState.PASSEDUIDS);
            Assert.Equal(new[] { ds.Id }, LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds);
        }

        [Fact]
        public void PlantPartIsFoundAgainByItsUID()
        {
            Document doc = Generate("CYL-1");
            DirectShape ds = All<DirectShape>(doc).Single();
            using (Transaction t = new Transaction(doc, "CreateImportedAcad"))
            {
                t.Start();
                // The tag the import writes on pipes, fittings and shapes (AddDataToFitting1).
                Entity entity = null;
                // SetPlantGuid builds the entity into the null reference it is given by ref;
                // SetEntity then stores it on the shape.
                SchemaUtils.SetPlantGuid(ref entity, "CYL-1", "L1", "Nozzle", "", "", 0, 0, 0);
                ds.SetEntity(entity);
                t.Commit();
            }

            GeneralUtils.GetAllImportedEntities();

            // Only the ids are checked: a plant tag is found again by the same re-listing as the
            // GUID tag in the previous test.
            Assert.Equal(new[] { ds.Id }, LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds);
        }

        [Fact]
        public void GeneratedLineIsTaggedWithItsUID()
        {
            Document doc = OpenProject(ReadExportFile());
            // The record's colour, 200,10,20, is what the view override must show at the end.
            CELine line = new CELine(new PointXYZ(0, 0, 0), new PointXYZ(10, 0, 0)) { UId = "L-1", Time = "t", Draw = true, Red = 200, Green = 10, Blue = 20 };
            LINKo7GV.IncludeColor = true; // the file says IncludeColor "Yes"
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                line.Generate();
                t.Commit();
            }
            // LINKo7GV is static, so the flag is cleared at once to keep later tests from
            // colouring their output.
            LINKo7GV.IncludeColor = false;

            GeneralUtils.GetAllImportedEntities();

            ElementId id = All<ModelLine>(doc).Single().Id;
            Assert.Equal(new[] { id }, LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds);
            // The colour is applied as a per-element override in the active view, not through a
            // material.
            Color colour = doc.ActiveView.GetElementOverrides(id).ProjectionLineColor;
            Assert.Equal(new[] { 200, 10, 20 }, new int[] { colour.Red, colour.Green, colour.Blue });
        }

        // The mapped type's id is used as it is, and the beam sits on the level of its line.
        [Fact]
        public void BeamOfAMappedTypeIsDrawnOnItsLevel()
        {
            Document doc = OpenProject(ReadExportFile());
            // Adds one framing family with one type, so the Single below finds that type.
            Host.AddFamily(doc, "W-Wide Flange", BuiltInCategory.OST_StructuralFraming, "W10x12");
            int typeId = All<FamilySymbol>(doc).Single().Id.IntegerValue;
            CELine line = new CELine(new PointXYZ(0, 0, 0), new PointXYZ(10, 0, 0));
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                Assert.True(new ElementCreator("B-1", "t", 0, 0, 0).CreateCurveBeam(line, typeId, "", BuiltInCategory.OST_StructuralFraming, "W10x12", null));
                t.Commit();
            }

            // The line lies at z = 0, so the beam must sit on the project's only level.
            Assert.Equal(All<Level>(doc).Single().Id, All<FamilyInstance>(doc).Single().LevelId);
        }

        // A circle becomes two half-circle walls (and beams), each half carrying the drawing id; in a
        // millimetre drawing its centre and radius are scaled, and an arc wall takes the level at
        // its scaled height. An ellipse wall is two half walls of the given height too.
        [Fact]
        public void CircleHalvesAreTaggedAndScaledByTheUnitMultiplier()
        {
            Document doc = OpenProject(ReadExportFile());
            // A wall type 0.5 wide and a framing type are needed for the walls and beams created
            // below.
            int wallType = Host.AddWallType(doc, "Generic", 0.5).Id.IntegerValue;
            Host.AddFamily(doc, "W-Wide Flange", BuiltInCategory.OST_StructuralFraming, "W10x12");
            // 0.00328084 converts millimetres to feet: the centre at 1000 mm becomes 3.28084 ft
            // and the radius of 500 mm becomes 1.64042 ft, the values asserted below.
            LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.0032808400000000002; // Units: Millimeter
            CECircle circle = new CECircle { Position = new PointXYZ(1000, 0, 0), Radius = 500 };
            // 3048 mm × 0.00328084 ≈ 10 ft, the elevation of the level created below, so the arc
            // wall is expected to use that level and not add another.
            CEArc arc = new CEArc(new PointXYZ(0, 0, 3048), new PointXYZ(500, 500, 3048), new PointXYZ(1000, 0, 3048));
            ElementCreator creator = new ElementCreator("C-1", "t", 0, 0, 0);
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                // A second level at elevation 10; the test ends with exactly two levels, so none
                // of the walls creates a further one.
                Level.Create(doc, 10);
                creator.CreateCurveWall(circle, wallType, "", BuiltInCategory.OST_Walls, "Generic", null, 10);
                creator.CreateCurveBeam(circle, All<FamilySymbol>(doc).Single().Id.IntegerValue, "", BuiltInCategory.OST_StructuralFraming, "W10x12", null);
                creator.CreateCurveWall(arc, wallType, "", BuiltInCategory.OST_Walls, "Generic", null, 10);
                // An ellipse with a major radius of 500 along X and a minor radius of 250 along Y,
                // at the same height as the arc.
                creator.CreateCurveWall(new CEEllipse { Position = new PointXYZ(0, 0, 3048), MajorRadius = 500, MinorRadius = 250,
                    MajorAxis = new PointXYZ(1, 0, 0), MinorAxis = new PointXYZ(0, 1, 0) }, wallType, "", BuiltInCategory.OST_Walls, "Generic", null, 10);
                t.Commit();
            }
            LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 1;

            // The basic schema holds the GUID field that each half is tagged with.
            Schema schema = Schema.Lookup(new Guid(SchemaUtils.m_csBasicGUID));
            // Keeps only elements whose curve starts at z = 0: the circle's two wall halves and
            // two beam halves. The arc and ellipse walls start near 10 ft and drop out.
            List<Element> halves = All<Wall>(doc).Cast<Element>().Concat(All<FamilyInstance>(doc)).Where(e => Math.Abs(((LocationCurve)e.Location).Curve.GetEndPoint(0).Z) < 1e-9).ToList();
            Assert.Equal(4, halves.Count);
            Assert.All(halves, h => Assert.Equal("C-1", h.GetEntity(schema).Get<string>("GUID")));
            // Every half keeps the full circle's scaled centre and radius, so each one is a
            // semicircle of the same circle.
            Assert.All(halves.Select(h => (Arc)((LocationCurve)h.Location).Curve), a => Assert.True(a.Center.IsAlmostEqualTo(new XYZ(3.28084, 0, 0)) && Math.Abs(a.Radius - 1.64042) < 1e-6));
            Assert.Equal(2, All<Level>(doc).Count());
            // Ellipse walls are picked out by curve type; the last argument, 10, must come back as
            // each half's user height.
            List<Wall> ellipseHalves = All<Wall>(doc).Where(w => ((LocationCurve)w.Location).Curve is Ellipse).ToList();
            Assert.Equal(2, ellipseHalves.Count);
            Assert.All(ellipseHalves, w => Assert.Equal(10, w.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble()));
        }

        [Fact]
        public void CircleAndEllipseAreScaledOnceByTheUnitMultiplier()
        {
            Document doc = OpenProject(ReadExportFile());
            LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.0032808400000000002; // Units: Millimeter
            CECircle circle = new CECircle { UId = "C-1", Time = "t", Position = new PointXYZ(1000, 0, 0), Radius = 500, Draw = true };
            CEEllipse ellipse = new CEEllipse { UId = "E-1", Time = "t", Position = new PointXYZ(1000, 0, 0), MajorRadius = 500, MinorRadius = 250,
                MajorAxis = new PointXYZ(1, 0, 0), MinorAxis = new PointXYZ(0, 1, 0), Draw = true };
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                circle.Generate();
                // If the second Generate scaled already scaled values, its arc would sit at 1000 ×
                // 0.00328084² ≈ 0.0108 and fail the centre check below.
                circle.Generate(); // a Sync draws it again from the same record
                ellipse.Generate();
                t.Commit();
            }
            LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 1;

            // Two ModelArcs in all for the circle drawn twice, and both must carry the once-scaled
            // centre and radius.
            List<Arc> arcs = All<ModelArc>(doc).Select(a => (Arc)a.GeometryCurve).ToList();
            Assert.Equal(2, arcs.Count);
            Assert.All(arcs, a => Assert.True(a.Center.IsAlmostEqualTo(new XYZ(3.28084, 0, 0)) && Math.Abs(a.Radius - 1.64042) < 1e-6));
            Assert.True(((Ellipse)All<ModelEllipse>(doc).Single().GeometryCurve).Center.IsAlmostEqualTo(new XYZ(3.28084, 0, 0)));
        }

        // A sphere is also recorded for slicing, and the shape still holds it once.
        [Theory]
        [InlineData("CYL-1", Math.PI * 0.25 * 3)]
        [InlineData("SPH-1", 4.0 / 3.0 * Math.PI * 8)]
        public void TalrinoSolidBecomesOneShapeHoldingItOnce(string uid, double volume)
        {
            ExportFile file = ReadExportFile();
            Document doc = OpenProject(file);
            ExportEntity ent = file._AllExportEntity.Single(e => e._Curve.UId == uid);
            // Marks this freshly read entity as a Talrino entity; no other test sees the change.
            ent._ExportedEntityType = ExportedEntityType.TALRINOEntity;

            // Step returns the boxed result of CreateOneGemotry.
            Assert.True((bool)Step(doc, new ElementMapping { ExportEnt = ent, UID = uid }, "CreateOneGemotry"));

            // ShapeVolume's Single also asserts one DirectShape; a solid held twice in the shape
            // would double the measured volume.
            AssertVolume(volume, ShapeVolume(doc));
        }

        // A P&ID circle's radius and a text's angle are written with a dot, whatever the regional settings.
        [Fact]
        public void PidCircleAndTextReadTheirNumbersWithADot()
        {
            Document doc = OpenProject(ReadExportFile());
            // One collection holds two records: CIRCLE with a position and a radius of 1.5, then
            // TEXT with a position, an angle of 10.5 and its string.
            StringCollection pid = new StringCollection { "CIRCLE", "0,0,0", "1.5", "TEXT", "0,0,0", "10.5", "P-101" };
            ElementMapping map = new ElementMapping { ExportEnt = new ExportEntity { _Curve = new CEPID { _objData5 = new List<List<StringCollection>> { new List<StringCollection> { pid } } } }, UID = "PID-1" };
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German culture uses a comma as the decimal separator, so parsing "1.5" by the
            // current culture would give 15; the finally block restores the culture even when the
            // step throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True((bool)Step(doc, map, "CreateOneGemotry"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(1.5, ((Arc)All<ModelArc>(doc).Single().GeometryCurve).Radius, 6);
            Assert.Equal(0, ((LocationPoint)All<TextNote>(doc).Single().Location).Rotation);
        }

        // A new family type's shape stays where its ports are.
        [Fact]
        public void NewTypeShapeStaysAtItsExportedPlace()
        {
            ExportFile file = ReadExportFile();
            Document doc = OpenProject(file);
            // The family document held in LINKo7GV.ExtDoc is where the shape is created, not the
            // project.
            LINKo7CurrentGlobalVars.m_revit = doc.Application;
            LINKo7GV.ExtDoc = doc.Application.NewFamilyDocument(Path.GetTempFileName());
            FamilyCreator creator = new FamilyCreator();
            ElementMapping map = new ElementMapping { ExportEnt = file._AllExportEntity.Single(e => e._Curve.UId == "CYL-1"), iCategory = BuiltInCategory.OST_GenericModel };
            // _ExportedEnt is private, so the mapping row is set by reflection.
            typeof(FamilyCreator).GetField("_ExportedEnt", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(creator, map);
            using (Transaction t = new Transaction(LINKo7GV.ExtDoc, "GenerateNewType"))
            {
                t.Start();
                // CreateDirectShape takes no arguments and returns a boxed bool.
                Assert.True((bool)typeof(FamilyCreator).GetMethod("CreateDirectShape", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(creator, null));
                t.Commit();
            }

            BoundingBoxXYZ box = All<DirectShape>(LINKo7GV.ExtDoc).Single().get_BoundingBox(null);
            // The cylinder has radius 0.5 and starts at z = 2, so its box minimum is (-0.5, -0.5,
            // 2); this holds only if the shape is not moved to the origin. box.Min is printed when
            // the check fails.
            Assert.True(box.Min.IsAlmostEqualTo(new XYZ(-0.5, -0.5, 2), 0.05), box.Min.ToString());
        }

        [Fact]
        public void FootingRowKeepsItsInstance()
        {
            Document doc = OpenProject(ReadExportFile());
            Host.AddFamily(doc, "Footing", BuiltInCategory.OST_StructuralFoundation, "F1");
            // A structural footing row whose type is the F1 symbol.
            ElementMapping map = new ElementMapping { ExportEnt = new ExportEntity { _Curve = new CEFooting { UId = "F-1" }, IsStructural = true },
                UID = "F-1", EleType = All<FamilySymbol>(doc).Single(f => f.Name == "F1") };

            LINKo7GV.LevelTolerance = 1; // the Import pane's default

            // Placed at (1, 2, 0) on the existing level; on success the row's ElementId points at
            // the new instance.
            Assert.True((bool)Step(doc, map, "CreateFoundationInstance", new XYZ(1, 2, 0)));

            Assert.IsType<FamilyInstance>(doc.GetElement(map.ElementId));
            // The project's one level takes the footing on it, and two footings below zero share
            // one new level.
            Step(doc, map, "CreateFoundationInstance", new XYZ(1, 2, -3));
            // The same depth of -3 as the previous footing, so with a tolerance of 1 it has to
            // reuse the level that footing created.
            Step(doc, map, "CreateFoundationInstance", new XYZ(5, 2, -3));
            // Reset before the assertion, so a failing level check does not leave the tolerance
            // set for later tests.
            LINKo7GV.LevelTolerance = 0;
            // Levels come in creation order: the existing one at 0 and one new level at -3; a
            // third entry would mean each footing made its own level.
            Assert.Equal(new[] { 0.0, -3.0 }, All<Level>(doc).Select(l => l.Elevation));
        }

        [Fact]
        public void UnconnectedTeeIsPlacedAloneWithTheChosenSystemType()
        {
            Document doc = OpenProject(ReadExportFile());
            // With a second system type present, the last check shows the tee keeps the chosen
            // type and did not pick up another.
            Host.AddPipingSystemType(doc, "Domestic Cold Water");
            LINKo7CurrentGlobalVars._savedState._pipingSystemType = Host.AddPipingSystemType(doc, "Hydronic Supply"); // ElementSelectView
            LINKo7CurrentGlobalVars._savedState._PipeType = Host.AddPipeType(doc, "Default");
            Host.AddFamily(doc, "Tee", BuiltInCategory.OST_PipeFitting, "Standard");
            // Three ports, two opposite each other along X and one along Y, numbered 1 to 3
            // through Index.
            PointXYZ[] ports = { new PointXYZ(-1, 0, 0), new PointXYZ(1, 0, 0), new PointXYZ(0, 1, 0) };
            CEPipeFitting tee = new CEPipeFitting { UId = "TEE-1", Position = new PointXYZ(0, 0, 0), _dia = 0.5,
                PortsData = ports.Select((p, i) => new PortData { Position = p, Index = i + 1 }).ToList() };
            ElementMapping map = new ElementMapping { ExportEnt = new ExportEntity { _Curve = tee, IsPlant3d = true, PnPClass = "Tee" },
                UID = "TEE-1", iCategory = BuiltInCategory.OST_PipeFitting, FamilyName = "Tee", TypeName = "Standard" };

            // No pipe meets its ports, so the tee is placed through its own temporary pipes.
            Assert.True((bool)Step(doc, map, "CreatePlantInstance"));

            Assert.Contains("TEE-1", LINKo7CurrentGlobalVars._savedState.PASSEDUIDS);
            Assert.Equal("Hydronic Supply", LINKo7CurrentGlobalVars._savedState._pipingSystemType.Name);
        }

        // A shared parameter bound to one more category stays bound to the ones it had.
        [Fact]
        public void SharedParameterKeepsItsCategoriesWhenBoundToAnother()
        {
            Document doc = OpenProject(ReadExportFile());
            // Points the application at an empty temporary shared-parameter file so the definition
            // can be created in it.
            doc.Application.SharedParametersFilename = Path.GetTempFileName();
            Definition def = doc.Application.OpenSharedParameterFile().Groups.Create("Tee").Definitions.Create(new ExternalDefinitionCreationOptions("Tag", SpecTypeId.String.Text));
            Category pipes = doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeCurves), fittings = doc.Settings.Categories.get_Item(BuiltInCategory.OST_PipeFitting);
            // BindSharedParam is private; it is invoked twice with the same definition and a
            // different category each time.
            MethodInfo bind = typeof(RevitElementCreator).GetMethod("BindSharedParam", BindingFlags.NonPublic | BindingFlags.Instance);
            RevitElementCreator creator = new RevitElementCreator();
            using (Transaction t = new Transaction(doc, "CreateImportedAcad"))
            {
                t.Start();
                bind.Invoke(creator, new object[] { doc, def, pipes, true });
                bind.Invoke(creator, new object[] { doc, def, fittings, true });
                t.Commit();
            }

            // After the second call, the binding has to list both categories, not only the last
            // one.
            CategorySet bound = ((ElementBinding)doc.ParameterBindings.get_Item(def)).Categories;
            Assert.True(bound.Contains(pipes) && bound.Contains(fittings));
        }

        // A family instance's faces lie inside its geometry instance; the face found there is reported.
        [Fact]
        public void FaceInsideAFamilyInstanceIsFound()
        {
            Document doc = OpenProject(ReadExportFile());
            Document fam = doc.Application.NewFamilyDocument(Path.GetTempFileName());
            // Two half arcs make a closed unit-circle loop, extruded 2 up Z into a post inside the
            // family document.
            CurveLoop circle = CurveLoop.Create(new List<Curve> { Arc.Create(XYZ.Zero, 1, 0, Math.PI, XYZ.BasisX, XYZ.BasisY), Arc.Create(XYZ.Zero, 1, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY) });
            using (Transaction t = new Transaction(fam, "Shape"))
            {
                t.Start();
                DirectShape.CreateElement(fam, new ElementId(BuiltInCategory.OST_GenericModel)).SetShape(new GeometryObject[] { GeometryCreationUtilities.CreateExtrusionGeometry(new[] { circle }, XYZ.BasisZ, 2) });
                t.Commit();
            }
            FamilyInstance post;
            using (Transaction t = new Transaction(doc, "Place"))
            {
                t.Start();
                Family family = fam.LoadFamily(doc);
                FamilySymbol symbol = All<FamilySymbol>(doc).Single(s => s.Family == family);
                // A family symbol has to be activated before an instance of it can be placed.
                symbol.Activate();
                post = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }

            Face face = null;
            // (0, 0, 2) is the centre of the post's top cap, so the face found there is planar.
            Assert.True(GeneralUtils.GetFaceFromElementByPoint(ref face, post, new XYZ(0, 0, 2)));
            Assert.IsType<PlanarFace>(face);
        }

        [Fact]
        public void DoorPointFindsTheWallAboveIt()
        {
            Document doc = OpenProject(ReadExportFile());
            WallType type = Host.AddWallType(doc, "Generic", 0.5);
            ElementId level = All<Level>(doc).Single().Id;
            Wall above;
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                // The first wall runs along y = 0 and the second along y = 20, both 10 high on the
                // project's one level.
                Wall.Create(doc, Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), type.Id, level, 10, 0, false, false);
                above = Wall.Create(doc, Line.CreateBound(new XYZ(0, 20, 0), new XYZ(10, 20, 0)), type.Id, level, 10, 0, false, false);
                // A 3D view is created in the same transaction; GetWallFromPoint is given no
                // document or view.
                View3D.CreateIsometric(doc, All<ViewFamilyType>(doc).First(v => v.ViewFamily == ViewFamily.ThreeDimensional).Id);
                t.Commit();
            }

            // (5, 20, 0) lies on the second wall's line at its base, so that wall, not the one at
            // y = 0, must be returned.
            Assert.Same(above, GeneralUtils.GetWallFromPoint(new XYZ(5, 20, 0)));
        }
    }
}
