using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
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
        private static string SamplePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.l7sf");

        private static ExportFile ReadExportFile()
        {
            XmlSerializer xSer = new XmlSerializer(typeof(ExportFile));
            using (StreamReader tw2 = new StreamReader(SamplePath))
            {
                return (ExportFile)xSer.Deserialize(tw2);
            }
        }

        private static Document OpenProject(ExportFile file)
        {
            WpfTypes.TypeNames.Install();
            Host.StartSession();
            UIApplication uiapp = Host.CurrentUIApplication;
            Document doc = Host.NewProject(uiapp);
            LINKo7CurrentGlobalVars.m_UIApplication = uiapp;
            LINKo7CurrentGlobalVars.m_UIDocument = uiapp.ActiveUIDocument;
            LINKo7CurrentGlobalVars.Update(doc);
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
            CECurve curve = file._AllExportEntity.Single(e => e._Curve.UId == uid)._Curve;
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
            return new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();
        }

        private static double ShapeVolume(Document doc)
        {
            DirectShape ds = All<DirectShape>(doc).Single();
            return ds.get_Geometry(new Options()).OfType<Solid>().Sum(s => s.Volume);
        }

        /// <summary>
        /// Curved solids are faceted, so volumes agree within 2 %.
        /// </summary>
        private static void AssertVolume(double expected, double actual)
        {
            Assert.Equal(expected, actual, expected * 0.02);
        }

        [Fact]
        public void ExportFileIsReadWithItsGeometryLists()
        {
            ExportFile file = ReadExportFile();

            Assert.Equal("ACAD", file.FileType);
            Assert.Equal("WITH_TESSELATE", file.Tesselate);
            Assert.Equal("Yes", file.IncludeColor);
            Assert.Equal(7, file._AllExportEntity.Count);
            // The AutoCAD side writes polyface meshes under this name.
            Assert.Equal(ExportedEntityType.PolyFaceMesh, file._AllExportEntity[6]._ExportedEntityType);
            ExportEntity cyl = file._AllExportEntity[1];
            Assert.Equal(ExportedEntityType.Solid3D, cyl._ExportedEntityType);
            Assert.Equal("Nozzle", cyl.DisplayName);
            Assert.Equal(new[] { "CYLINDER", "0,0,0", "5", "2", "0.5", "0,0,1", "0" },
                cyl._Curve._objData5[0][0].Cast<string>().ToArray());
            Assert.True(file._AllExportEntity[0]._Curve.Tesselate);
            Assert.Equal(200, file._AllExportEntity[0]._Curve.Red);
        }

        [Fact]
        public void TessellatedFacesBecomeAClosedDirectShape()
        {
            Document doc = Generate("TESS-1");

            DirectShape ds = All<DirectShape>(doc).Single();
            Assert.Equal("PLANTo3", ds.ApplicationId);
            AssertVolume(1.0 / 6.0, ShapeVolume(doc));
        }

        [Fact]
        public void CylinderRecordBecomesASolidBetweenItsOffsets()
        {
            Document doc = Generate("CYL-1");

            // radius 0.5 from z = 2 to z = 5
            AssertVolume(Math.PI * 0.25 * 3, ShapeVolume(doc));
        }

        [Fact]
        public void SphereRecordBecomesASolidAtItsCentre()
        {
            Document doc = Generate("SPH-1");

            AssertVolume(4.0 / 3.0 * Math.PI * 8, ShapeVolume(doc));
            BoundingBoxXYZ box = All<DirectShape>(doc).Single().get_BoundingBox(null);
            Assert.True(box.Min.IsAlmostEqualTo(new XYZ(-1, 0, 1), 0.05));
            Assert.True(box.Max.IsAlmostEqualTo(new XYZ(3, 4, 5), 0.05));
        }

        [Fact]
        public void ConeRecordIsLoftedBetweenItsTwoCircles()
        {
            ExportFile file = ReadExportFile();
            Document doc = OpenProject(file);
            CECurve curve = file._AllExportEntity.Single(e => e._Curve.UId == "CONE-1")._Curve;
            DirectShapeGenerator generator = new DirectShapeGenerator(doc);
            ICollection<ElementId> ids = new List<ElementId>();
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                Assert.True(generator.ProcessOneElement(curve, curve._objData5[0], ref ids));
                t.Commit();
            }

            // The cone goes to customSolids (the import's slice step adds it to the shape):
            // a frustum of radii 10·tan(0.1) and 6·tan(0.1), 4 long.
            Solid cone = generator.customSolids.Single().solid;
            double r1 = 10 * Math.Tan(0.1), r2 = 6 * Math.Tan(0.1);
            AssertVolume(Math.PI * 4 / 3 * (r1 * r1 + r1 * r2 + r2 * r2), cone.Volume);
        }

        [Fact]
        public void LineRecordBecomesAGroupedModelLine()
        {
            Document doc = Generate("LINE-1");

            ModelLine line = All<ModelLine>(doc).Single();
            Assert.True(line.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(XYZ.Zero));
            Assert.True(line.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(10, 0, 0)));
            Assert.Contains(line.Id, All<Group>(doc).Single().GetMemberIds());
            Assert.Empty(All<DirectShape>(doc));
        }

        [Fact]
        public void ArcRecordBecomesAModelArcThroughItsPoints()
        {
            Document doc = Generate("ARC-1");

            ModelArc arc = All<ModelArc>(doc).Single();
            Arc curve = (Arc)arc.GeometryCurve;
            Assert.True(curve.Center.IsAlmostEqualTo(XYZ.Zero));
            Assert.Equal(1.0, curve.Radius, 6);
            Assert.True(curve.GetEndPoint(0).IsAlmostEqualTo(new XYZ(1, 0, 0)));
        }

        [Fact]
        public void ImportedElementIsFoundAgainByItsUID()
        {
            Document doc = Generate("CYL-1");
            DirectShape ds = All<DirectShape>(doc).Single();
            using (Transaction t = new Transaction(doc, "CreateFromAcad"))
            {
                t.Start();
                GeneralUtils.AddAutoCADGUID(ds, "CYL-1", "2025-06-09 10:00:00");
                t.Commit();
            }

            // The import's re-listing starts from empty lists and reads the tags back from the model.
            GeneralUtils.GetAllImportedEntities();

            Assert.Equal(new[] { "CYL-1" }, LINKo7CurrentGlobalVars._savedState.PASSEDUIDS);
            Assert.Equal(new[] { ds.Id }, LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds);
        }
    }
}
