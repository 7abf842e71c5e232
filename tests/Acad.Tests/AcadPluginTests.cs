using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FenveLor.HelperClasses;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using FenveLor.Models;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dObjects;
using FenveLor;
using Xunit;

// The plug-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Acad.Tests
{
    public class AcadPluginTests
    {
        // The Modify pane hand-over names the loader, whose class holds WPF-typed fields.
        static AcadPluginTests() => WpfTypes.TypeNames.Install();

        private static Database NewDrawing(params Entity[] entities)
        {
            Database db = new Database(true, true);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                foreach (Entity e in entities)
                {
                    ms.AppendEntity(e);
                    tr.AddNewlyCreatedDBObject(e, true);
                }
                tr.Commit();
            }
            return db;
        }

        // Export PLNT: the drawing's entities are collected as the export window's "All" does and
        // written by the exporter (ProgressAllObjectIds), and the *.l7sf reads back with XmlSerializer.
        [Fact]
        public void DrawingExportsToAnL7sfFileThatReadsBack()
        {
            LINKo7PLANTCurrentGlobalVars._savedState = new LINKo7PLANTGlobalVars();
            LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = REVUnits.Foot;
            LINKo7PLANTGV._bIncludeAcadEntities = true;
            Database db = NewDrawing(
                new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0)),
                new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 2),
                // The lower half circle from (0,0) to (2,0), through (1,-1).
                new Arc(new Point3d(1, 0, 0), 1, System.Math.PI, 2 * System.Math.PI));

            LINKo7PLANTGV._databaseIds.Clear();
            List<SelectedEntity> ids = new List<SelectedEntity>();
            GeneralUtils.SetPlantEntities(ref ids, db, false, new List<Topic>());
            string path = Path.Combine(Path.GetTempPath(), "acad-export-test.l7sf");
            // A path in a folder that does not exist cannot be written: the export reports failure.
            Assert.False(GeneralUtils.ProgressAllObjectIds(Path.Combine(Path.GetTempPath(), "no-such-folder", "x.l7sf"), false));
            Assert.True(GeneralUtils.ProgressAllObjectIds(path, false));

            ExportFile back;
            using (StreamReader reader = new StreamReader(path))
            {
                back = (ExportFile)new XmlSerializer(typeof(ExportFile)).Deserialize(reader);
            }
            Assert.Equal("ACAD", back.FileType);
            Assert.Equal(3, back._AllExportEntity.Count);
            CELine line = back._AllExportEntity.Select(e => e._Curve).OfType<CELine>().Single();
            Assert.Equal(10, line.EndPt.x, 2);
            CECircle circle = back._AllExportEntity.Select(e => e._Curve).OfType<CECircle>().Single();
            Assert.Equal(2, circle.Radius, 6);
            CEArc arc = back._AllExportEntity.Select(e => e._Curve).OfType<CEArc>().Single();
            Assert.Equal(1, arc.Pt3.x, 2);
            Assert.Equal(-1, arc.Pt3.y, 2);
        }

        // Export: with "Include AutoCAD entities" off, a line is taken as handled and not written.
        [Fact]
        public void AcadEntitiesAreLeftOutWhenNotIncluded()
        {
            LINKo7PLANTGV._bIncludeAcadEntities = false;
            Line line = new Line(new Point3d(0, 0, 0), new Point3d(10, 0, 0));
            NewDrawing(line);
            ExportFile file = new ExportFile();
            Assert.True(file.AddedAcadEntity(line, new ExportEntity()));
            Assert.Empty(file._AllExportEntity);
        }

        // Export: a pipe with no usable size is written once, as its solid (a diagonal pipe, so
        // that its extents enclose a volume).
        [Fact]
        public void PipeWithoutSizeIsWrittenOnceAsItsSolid()
        {
            LINKo7PLANTCurrentGlobalVars._savedState = new LINKo7PLANTGlobalVars();
            Pipe pipe = new Pipe(new Point3d(0, 0, 0), new Point3d(1000, 1000, 1000), 114.3);
            pipe.PartSizeProperties.NominalDiameter = new Autodesk.ProcessPower.PartsRepository.NominalDiameter("mm", 0);
            NewDrawing(pipe);
            ExportFile file = new ExportFile();
            file.AddEntityPlant(pipe, new ExportEntity { ID = pipe.ObjectId, _ExportedEntityType = ExportedEntityType.Pipe }, new StringCollection());
            Assert.IsType<CESolid3D>(file._AllExportEntity.Single()._Curve);
        }

        // Export: an entity in a block inside a block is placed through both references.
        [Fact]
        public void NestedBlockEntityTakesBothBlockTransforms()
        {
            Database db = NewDrawing();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                BlockTableRecord inner = new BlockTableRecord { Name = "Inner" }, outer = new BlockTableRecord { Name = "Outer" };
                bt.Add(inner);
                bt.Add(outer);
                inner.AppendEntity(new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0)));
                outer.AppendEntity(new BlockReference(new Point3d(10, 0, 0), inner.ObjectId));
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                ms.AppendEntity(new BlockReference(new Point3d(100, 0, 0), outer.ObjectId));
                tr.Commit();
            }
            List<SelectedEntity> ids = new List<SelectedEntity>();
            GeneralUtils.SetAllEntIds(db, ref ids, false);
            Assert.Equal(new Point3d(110, 0, 0), Point3d.Origin.TransformBy(ids.Single().Mat));
        }

        // Ortho input: a cursor nearly straight above or below the start snaps onto the Y axis.
        [Fact]
        public void OrthoPointSnapsToTheNearerAxis()
        {
            Application.SetSystemVariable("ORTHOMODE", (short)1);
            try
            {
                Point3d p = new Point3d(1, 10, 0);
                Assert.True(GeneralUtils.GetOrthoPoint(ref p, Point3d.Origin));
                Assert.Equal(0, p.X, 6);
                Assert.Equal(System.Math.Sqrt(101), p.Y, 6);
                p = new Point3d(10, -1, 0);
                Assert.True(GeneralUtils.GetOrthoPoint(ref p, Point3d.Origin));
                Assert.Equal(System.Math.Sqrt(101), p.X, 6);
                Assert.Equal(0, p.Y, 6);
            }
            finally
            {
                Application.SetSystemVariable("ORTHOMODE", (short)0);
            }
        }

        // Units: the multiplier picked for the drawing units scales what the exporter writes.
        [Fact]
        public void UnitsSettingScalesExportedGeometryToFeet()
        {
            LINKo7PLANTCurrentGlobalVars._savedState = new LINKo7PLANTGlobalVars();
            LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = REVUnits.Millimeter;
            LINKo7PLANTCurrentGlobalVars._savedState.SetUnitsLabel();

            CECircle c = new CECircle(new Point3d(1000, 0, 0), 500);
            Assert.Equal(" [mm]", LINKo7PLANTCurrentGlobalVars._savedState.sUnitsLabel);
            Assert.Equal(3.28084, c.Position.x, 5);
            Assert.Equal(1.64042, c.Radius, 5);
        }

        // Units: exported line, arc and grid points go from metres and millimetres to feet.
        [Fact]
        public void MetreAndMillimetreLengthsConvertToFeet()
        {
            LINKo7PLANTCurrentGlobalVars._savedState = new LINKo7PLANTGlobalVars();
            LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = REVUnits.Meter;
            Assert.Equal(3.28084, LK7.ConvertLunitsToFeet(1), 5);
            LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = REVUnits.Millimeter;
            Assert.Equal(3.28084, LK7.ConvertLunitsToFeet(1000), 5);
        }

        // BOM: a volume price is per cubic foot when the drawing is in inches.
        [Fact]
        public void VolumeCostIsPricedPerCubicFootInAnInchDrawing()
        {
            LINKo7PLANTCurrentGlobalVars._savedState = new LINKo7PLANTGlobalVars();
            LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = REVUnits.Inch;
            MaterialData md = new MaterialData();
            md.VolumeD = 2 * 1728;

            GeneralUtils.CalculateCost(CostUnit.Volume, ref md, 10, "ft", "ft3", "lb");

            Assert.Equal(20, md.Price, 6);
            Assert.Equal("20.00", md.Cost);
            Assert.Equal("[10.00]/ft3", md.UnitPrice);
        }

        // BOM: with no options file of the user's own, the options come from the one shipped next
        // to the plug-in.
        [Fact]
        public void BomOptionsComeFromTheFileShippedWithThePlugIn()
        {
            LINKo7PLANTGV.Topics.Clear();
            GeneralUtils.GetBOMTotalsOptions();
            Assert.Contains(LINKo7PLANTGV.Topics, t => t.Name == "PartSizeLongDesc" && t.IsChecked);
        }

        // Language: choosing English deletes the stored language, so the next start does not translate.
        [Fact]
        public void DeletedLanguageIsNoLongerRead()
        {
            GeneralUtils.WriteToRegistry("Language", "Key", "de");
            GeneralUtils.DeleteRegistry("Language");
            string key = "";
            Assert.False(GeneralUtils.ReadFromRegistry("Language", "Key", ref key));
        }

        // Weld numbering: numbers run with the ids, so an unlinked id leaves a gap.
        [Fact]
        public void WeldNumbersRunWithTheIdsAndSkipUnlinkedOnes()
        {
            Line a = new Line(new Point3d(0, 0, 0), new Point3d(1, 0, 0));
            Line b = new Line(new Point3d(1, 0, 0), new Point3d(2, 0, 0));
            Line c = new Line(new Point3d(2, 0, 0), new Point3d(3, 0, 0));
            NewDrawing(a, b, c);
            DataLinksManager dlm = new DataLinksManager("Piping");
            dlm.Link(a.ObjectId, "Weld", new Dictionary<string, string> { { "WeldNumber", "" } });
            dlm.Link(c.ObjectId, "Weld", new Dictionary<string, string> { { "WeldNumber", "" } });

            GeneralUtils.AutoWeldNumber(dlm, new ObjectIdCollection { a.ObjectId, b.ObjectId, c.ObjectId }, 1);

            StringCollection names = new StringCollection { "WeldNumber" };
            Assert.Equal("1", dlm.GetProperties(a.ObjectId, names, false)[0]);
            Assert.Equal("3", dlm.GetProperties(c.ObjectId, names, false)[0]);
        }

        // Support tagging: in the drawing open when the plug-in loads, supports a command adds are
        // caught by the database hook and tagged by the document hook when the command ends,
        // numbered after the start number and the supports already in the drawing.
        [Fact]
        public void SupportsAddedByACommandAreTaggedWhenItEnds()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            LINKo7PLANTCurrentGlobalVars.Update(doc);
            LINKo7PLANTGV._supportIds.Clear();
            LINKo7PLANTGV.m_bAutoTag_Prefix = "S-";
            LINKo7PLANTGV.m_bAutoTag_Number = "10";
            new garbeliaAutoAppLoader().Initialize();

            doc.SendStringToExecute("._TESTPLACESUPPORTS ", true, false, false);

            DataLinksManager dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            StringCollection tag = new StringCollection { "Tag" };
            // Two supports in the drawing: the first new one is 10 + (2 + 1) + 1, the next 10 + 4 + 1.
            Assert.Equal("S-014", dlm.GetProperties(TestCommands.Placed[0], tag, false)[0]);
            Assert.Equal("S-015", dlm.GetProperties(TestCommands.Placed[1], tag, false)[0]);
            Assert.Empty(LINKo7PLANTGV._supportIds);
        }
    }

    public class TestCommands
    {
        public static List<ObjectId> Placed = new List<ObjectId>();

        // Plays the host's support command: two linked supports added to model space.
        [CommandMethod("TESTPLACESUPPORTS")]
        public void PlaceSupports()
        {
            Placed.Clear();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            DataLinksManager dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                for (int i = 0; i < 2; i++)
                {
                    Support s = new Support();
                    ms.AppendEntity(s);
                    tr.AddNewlyCreatedDBObject(s, true);
                    dlm.Link(s.ObjectId, "Support", new Dictionary<string, string> { { "Tag", "" } });
                    Placed.Add(s.ObjectId);
                }
                tr.Commit();
            }
        }
    }
}
