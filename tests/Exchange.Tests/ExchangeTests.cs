/*
 * Exports a small millimetre drawing with the AutoCAD plug-in, reads the written file back with
 * XmlSerializer as the Revit plug-in's ExportFile, and turns its rows into Revit elements,
 * checking their positions in feet. The two plug-ins share namespace names, so they are loaded
 * side by side under the acad and revit extern aliases and reached through the A, R and RM
 * aliases. Both keep their settings in static globals, so the steps run in a fixed order:
 * ExportDrawing sets the AutoCAD units and selection, OpenProject sets up the Revit globals, and
 * only then does CreateCurrentInstances run its rows inside a transaction on R.LINKo7GV.Doc.
 */
extern alias acad;
extern alias revit;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.Revit.DB;
using GARBELIA.MixedMode;
using RevitStandIn;
using Xunit;
using A = acad::FenveLor.HelperClasses;
using R = revit::FenveLor.HelperClasses;
using RM = revit::FenveLor.Models;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Database = Autodesk.AutoCAD.DatabaseServices.Database;
using Document = Autodesk.Revit.DB.Document;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Pipe = Autodesk.ProcessPower.PnP3dObjects.Pipe;
using RevitTransaction = Autodesk.Revit.DB.Transaction;
using Transaction = Autodesk.AutoCAD.DatabaseServices.Transaction;

namespace Exchange.Tests
{
    public class ExchangeTests
    {
        // The Revit plug-in's globals hold WPF-typed fields; Mono loads them once the names resolve.
        public ExchangeTests()
        {
            // xUnit builds a new instance for each test, so this runs again before every test body
            // touches the Revit plug-in.
            WpfTypes.TypeNames.Install();
        }

        private static void Append(Database db, params Entity[] entities)
        {
            // All entities go in one transaction; if anything throws before Commit, disposing the
            // transaction aborts it and none of them are added.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Model space is opened for write because AppendEntity changes the block table
                // record; AddNewlyCreatedDBObject then registers each new entity with the
                // transaction.
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                foreach (Entity e in entities)
                {
                    ms.AppendEntity(e);
                    tr.AddNewlyCreatedDBObject(e, true);
                }
                tr.Commit();
            }
        }

        private static Pipe NewPipe(Point3d start, Point3d end)
        {
            // The 114.3 given here is the size the imported Revit pipe's Diameter is later checked
            // against, converted to feet.
            Pipe pipe = new Pipe(start, end, 114.3);
            pipe.PartSizeProperties.Type = "Pipe";
            pipe.PartSizeProperties.NominalDiameter = new Autodesk.ProcessPower.PartsRepository.NominalDiameter("mm", 100);
            // Every port is made static before the pipe is appended.
            foreach (Port p in pipe.Ports) p.Type = PortType.Static;
            return pipe;
        }

        // The drawing (in mm): a pipe along X at 3 m, an elbow turning it to Y, a beam, a box, a
        // line, a property line and a level on it. Exported as the export window's OK runs after its
        // window part, into the returned file.
        private static string ExportDrawing()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            // Loads the plug-in's globals for this document, then forces millimetres so the
            // exported coordinates stay in mm and the test can convert them with Ft.
            A.LINKo7PLANTCurrentGlobalVars.Update(doc);
            A.LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = A.REVUnits.Millimeter;
            // The unit multiplier is set from the same enum value, passed as its integer.
            A.LINKo7PLANTCurrentGlobalVars._savedState.SetUnitMultiplier((int)A.REVUnits.Millimeter);
            Database db = doc.Database;

            // The elbow sits at the pipe's corner; port S1 at x 2850 meets the pipe's end, and S2
            // points along Y.
            PipeInlineAsset elbow = new PipeInlineAsset { Position = new Point3d(3000, 0, 3000) };
            elbow.PartSizeProperties.Type = "Elbow";
            elbow.PartSizeProperties.NominalDiameter = new Autodesk.ProcessPower.PartsRepository.NominalDiameter("mm", 100);
            elbow.Ports.Add(new Port("S1", new Point3d(2850, 0, 3000), -Vector3d.XAxis) { Type = PortType.Static });
            elbow.Ports.Add(new Port("S2", new Point3d(3000, 150, 3000), Vector3d.YAxis) { Type = PortType.Static });
            Solid3d box = new Solid3d();
            // CreateBox centres the 1000 mm cube on the origin; the displacement moves it to span
            // 4500 to 5500 in X and Y and 0 to 1000 in Z, the bounds later checked on the
            // DirectShape.
            box.CreateBox(1000, 1000, 1000);
            box.TransformBy(Matrix3d.Displacement(new Vector3d(5000, 5000, 500)));
            // The ents[0] to ents[4] indexing in the test relies on the file listing these
            // entities in this order, which the PnPClass assertion checks.
            Append(db,
                NewPipe(new Point3d(0, 0, 3000), new Point3d(2850, 0, 3000)),
                elbow,
                new StructureMember(new Point3d(0, 2000, 3000), new Point3d(6000, 2000, 3000), 150, 300),
                box,
                new Line(new Point3d(0, -1000, 0), new Point3d(10000, -1000, 0)));
            // The property line and its level, as BoundaryView and CreateLevelView make them.
            Polyline pline = new Polyline();
            // The closed outline spans -1000 to 11000 in X and -2000 to 8000 in Y, enclosing every
            // other entity.
            Point2d[] corners = { new Point2d(-1000, -2000), new Point2d(11000, -2000), new Point2d(11000, 8000), new Point2d(-1000, 8000) };
            for (int i = 0; i < corners.Length; i++) pline.AddVertexAt(i, corners[i], 0, 0, 0);
            pline.Closed = true;
            Append(db, pline);
            // The polyline is queued as the answer to the entity pick that CreatePropertyLine
            // prompts for, so it must be queued first.
            Editor.EnqueueEntity(pline.ObjectId, Point3d.Origin);
            LRCInterfaceWrapper wrapper = new LRCInterfaceWrapper();
            // The first two arguments are the line weight and the offset, in the order
            // GetPropertyLine reads them back in the drawing-job tests.
            wrapper.CreatePropertyLine(7, 0, "Site", false, true);
            ObjectIdCollection bids = new ObjectIdCollection();
            StringCollection names = new StringCollection();
            wrapper.GetAllBoundaries(ref bids, ref names);
            // bids[0] assumes the new site boundary is the first one listed; the level at 3000
            // matches the pipe's elevation and becomes the second Revit level.
            wrapper.CreateLevels(new StringCollection { "Level 2" }, new DoubleCollection { 3000 }, bids[0]);

            // The plug-in's id list is emptied so nothing from an earlier run is exported, and
            // plain AutoCAD entities are included so the box and line are exported alongside the
            // plant parts.
            A.LINKo7PLANTGV._databaseIds.Clear();
            A.LINKo7PLANTGV._bIncludeAcadEntities = true;
            List<acad::FenveLor.Models.SelectedEntity> ids = new List<acad::FenveLor.Models.SelectedEntity>();
            A.GeneralUtils.SetPlantEntities(ref ids, db, false, new List<acad::FenveLor.HelperClasses.Topic>());
            string path = Path.Combine(Path.GetTempPath(), "exchange-test.l7sf");
            // ProgressAllObjectIds writes the file to path; the assertion fails the test if it
            // reports false.
            Assert.True(A.GeneralUtils.ProgressAllObjectIds(path, false));
            return path;
        }

        // The Revit project the import runs in: a pipe type and system, an elbow family and a beam family.
        private static Document OpenProject()
        {
            Host.StartSession();
            // A new project is opened and its application and UI document stored in the Revit
            // globals before Update reads them.
            Document doc = Host.NewProject(Host.CurrentUIApplication);
            R.LINKo7CurrentGlobalVars.m_UIApplication = Host.CurrentUIApplication;
            R.LINKo7CurrentGlobalVars.m_UIDocument = Host.CurrentUIApplication.ActiveUIDocument;
            R.LINKo7CurrentGlobalVars.Update(doc);
            // The pipe type, system type and the family and type names created here are the ones
            // the Map calls in the test refer to.
            Host.AddPipingSystemType(doc, "Domestic Cold Water");
            R.LINKo7CurrentGlobalVars._savedState._PipeType = Host.AddPipeType(doc, "Default");
            Host.AddFamily(doc, "Elbow", BuiltInCategory.OST_PipeFitting, "Standard");
            Host.AddFamily(doc, "W Shapes", BuiltInCategory.OST_StructuralFraming, "W12x26");
            return doc;
        }

        // An import-pane row mapped by the user to a family type, as ImportView.SetOneEntity fills it.
        private static RM.ElementMapping Map(RM.ExportEntity ent, BuiltInCategory category, string family, string type)
        {
            // TypeName and MappedTo both take the type name, and UID comes from the row's curve.
            return new RM.ElementMapping { ExportEnt = ent, UID = ent._Curve.UId, iCategory = category, FamilyName = family, TypeName = type, MappedTo = type };
        }

        // RevitElementCreator.CreateCurrentInstances opens a WPF progress window, which Mono cannot
        // load; this runs its per-row step, as its loop does, in its one transaction.
        private static void CreateCurrentInstances(List<RM.ElementMapping> maps)
        {
            RM.RevitElementCreator creator = new RM.RevitElementCreator();
            // The creator's step methods and fields are not public, so they are reached by
            // reflection; a renamed member makes GetMethod or GetField return null and the call
            // throw.
            object Call(string name, params object[] args) => typeof(RM.RevitElementCreator).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(creator, args);
            void Set(string name, object value) => typeof(RM.RevitElementCreator).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(creator, value);
            // Runs once, before the transaction, as the creator's own loop does.
            Call("SetExistingConnectors");
            using (RevitTransaction t = new RevitTransaction(R.LINKo7GV.Doc))
            {
                t.Start("CreateImportedAcad");
                foreach (RM.ElementMapping map in maps)
                {
                    // The creation methods read the current row and its UID from fields, so both
                    // are set before each row's call.
                    Set("_OneElement", map);
                    Set("csUID", map.UID);
                    // Plant rows and structural rows get their category, and structural rows also
                    // their length and end points, set as fields; any other row is passed to
                    // CreateOneGemotry as an argument.
                    if (map.ExportEnt.IsPlant3d)
                    {
                        Set("Category", map.iCategory);
                        Call("CreatePlantInstance");
                    }
                    else if (map.ExportEnt.IsStructural)
                    {
                        double length = 0; XYZ pt1 = null, pt2 = null; BuiltInCategory category = BuiltInCategory.INVALID;
                        // SetStructuralGemoetrydata fills length, end points and category through
                        // its ref parameters; the test fails if it returns false.
                        Assert.True(R.GeneralUtils.SetStructuralGemoetrydata(map, ref length, ref pt1, ref pt2, ref category));
                        Set("dlength", length); Set("pt1", pt1); Set("pt2", pt2); Set("Category", category);
                        Call("CreateStructuralInstance");
                    }
                    else
                    {
                        Call("CreateOneGemotry", map);
                    }
                }
                // One commit covers every row, so an exception in any row leaves the transaction
                // uncommitted.
                t.Commit();
            }
        }

        /// <summary>
        /// Single throws if the project holds none or more than one element of type T.
        /// </summary>
        private static T Only<T>(Document doc) where T : Autodesk.Revit.DB.Element => Host.Elements<T>(doc).Single();

        // Feet in a millimetre.
        private const double Ft = 1 / 304.8;

        private static void AssertAt(XYZ actual, double xMm, double yMm, double zMm)
        {
            // The tolerance is in feet: 0.01 ft is about 3 mm. For example 3000 mm becomes 3000 /
            // 304.8 = 9.8425 ft.
            Assert.True(actual.IsAlmostEqualTo(new XYZ(xMm * Ft, yMm * Ft, zMm * Ft), 0.01), actual + " is not at " + xMm + "," + yMm + "," + zMm + " mm");
        }

        // A drawing exported by the AutoCAD plug-in is read by the Revit plug-in's import
        // and its entities become Revit elements, in feet.
        [Fact]
        public void ExportedDrawingImportsIntoRevit()
        {
            // Export must run first: it writes the file read below and leaves the AutoCAD globals
            // in millimetres.
            string path = ExportDrawing();

            // ImportView.RefreshList
            RM.ExportFile file;
            using (StreamReader reader = new StreamReader(path))
            {
                file = (RM.ExportFile)new XmlSerializer(typeof(RM.ExportFile)).Deserialize(reader);
            }
            Document doc = OpenProject();
            // The shared parameters file is set on the new project before any element is created.
            R.GeneralUtils.SetSharedParametersFile(R.LINKo7GV._SharedFile, doc);
            // The property line and the level stay in the drawing.
            Assert.Equal(new[] { "Pipe", "Elbow", "StructureMember", "3dSolid", "Line" }, file._AllExportEntity.Select(e => e.PnPClass));

            // ImportView.RefreshPallete's level tolerance (its third entry), then
            // AutoGenerateInstance_Click: the rows mapped, then created
            R.LINKo7GV.LevelTolerance = R.GeneralUtils.GetLengthD1(R.GeneralUtils.GetLengthS(2 * 0.5));
            // Runs before the rows are created, as AutoGenerateInstance_Click does.
            R.GeneralUtils.GetAllImportedEntities();
            List<RM.ExportEntity> ents = file._AllExportEntity;
            // Each row is mapped by its position in the file; the box and line rows carry no
            // category or family.
            CreateCurrentInstances(new List<RM.ElementMapping>
            {
                Map(ents[0], BuiltInCategory.OST_PipeCurves, "", "Default"),
                Map(ents[1], BuiltInCategory.OST_PipeFitting, "Elbow", "Standard"),
                Map(ents[2], BuiltInCategory.OST_StructuralFraming, "W Shapes", "W12x26"),
                Map(ents[3], BuiltInCategory.INVALID, "", ""),
                Map(ents[4], BuiltInCategory.INVALID, "", ""),
            });

            // Drawing millimetres arrive as Revit feet, all on one new level at 3 m.
            Assert.Equal(new[] { 0.0, 3000 }, Host.Elements<Level>(doc).Select(l => System.Math.Round(l.Elevation / Ft)));
            Autodesk.Revit.DB.Plumbing.Pipe pipe = Only<Autodesk.Revit.DB.Plumbing.Pipe>(doc);
            // The pipe's ends keep the drawing's coordinates, 0 and 2850 mm along X at 3000 mm
            // height.
            AssertAt(((LocationCurve)pipe.Location).Curve.GetEndPoint(0), 0, 0, 3000);
            AssertAt(((LocationCurve)pipe.Location).Curve.GetEndPoint(1), 2850, 0, 3000);
            // 114.3 mm is about 0.375 ft, compared to six decimal places.
            Assert.Equal(114.3 * Ft, pipe.Diameter, 6);
            // The elbow is found by its pipe-fitting category and placed at the corner point,
            // 3000, 0, 3000.
            FamilyInstance elbow = Host.Elements<FamilyInstance>(doc).Single(f => f.Category.Id.Value == (long)BuiltInCategory.OST_PipeFitting);
            Assert.Equal("Standard", elbow.Symbol.Name);
            AssertAt(((LocationPoint)elbow.Location).Point, 3000, 0, 3000);
            FamilyInstance beam = Host.Elements<FamilyInstance>(doc).Single(f => f.StructuralType == Autodesk.Revit.DB.Structure.StructuralType.Beam);
            Assert.Equal("W12x26", beam.Symbol.Name);
            // The beam's far end is the structure member's end point, 6000, 2000, 3000.
            AssertAt(((LocationCurve)beam.Location).Curve.GetEndPoint(1), 6000, 2000, 3000);
            // The solid arrives as a DirectShape whose bounding box matches the moved cube.
            BoundingBoxXYZ box = Only<DirectShape>(doc).get_BoundingBox(null);
            AssertAt(box.Min, 4500, 4500, 0);
            AssertAt(box.Max, 5500, 5500, 1000);
            Autodesk.Revit.DB.Curve line = Only<ModelLine>(doc).GeometryCurve;
            AssertAt(line.GetEndPoint(1), 10000, -1000, 0);
        }
    }
}
