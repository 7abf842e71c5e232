using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PlantInstance;
using FenveLor.HelperClasses;
using FenveLor.Models;
using FenveLor.Views;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CommandClass(typeof(FenveLor.Commands))]

namespace FenveLor
{
    /// <summary>
    /// The commands the ribbon buttons and the palettes send. Each one but Help runs only when the
    /// licence check passes, as the Revit commands do.
    /// </summary>
    public class Commands
    {
        private static Editor Ed => Application.DocumentManager.MdiActiveDocument.Editor;

        /// <summary>
        /// Runs job when the licence check passes, and counts the run for the usage ping.
        /// </summary>
        private static async void Gated(Func<Task> job)
        {
            try
            {
                if (await garbeliaAutoAppLoader.IsValidVersionAsync())
                {
                    LINKo7PLANTGV.bRevmo8CommandIssued++;
                    await job();
                }
                else
                {
                    Ed.WriteMessage("\n[PLANTo3] The licence check did not pass; the command does not run.\n");
                }
            }
            catch (System.Exception ex)
            {
                Ed.WriteMessage("\nError: " + ex.Message + "\n");
            }
        }

        [CommandMethod("Plo3Units")]
        public void Units() => Gated(async () => new UnitsView().ShowDialog());

        [CommandMethod("Plo3PropertyLine")]
        public void PropertyLine() => Gated(async () => new BoundaryView_Pro().ShowDialog());

        [CommandMethod("Plo3CreateGrid")]
        public void CreateGrid() => Gated(async () => garbeliaAutoAppLoader.LoadGridPalette());

        // The view does not use the levels it is given.
        [CommandMethod("Plo3CreateLevel")]
        public void CreateLevel() => Gated(async () => new CreateLevelView_Pro(new ObservableCollection<LINKo7Level>()).ShowDialog());

        [CommandMethod("Plo3ViewLevel")]
        public void ViewLevel() => Gated(async () => garbeliaAutoAppLoader.LoadViewPalette());

        // Plant 3D's member shape dialog, sent as the Modify pane's Settings sends it.
        [CommandMethod("Plo3Setting")]
        public void Setting() => Gated(async () => Ed.Document.SendStringToExecute("_.PlantSteelSelectShape ", true, false, true));

        [CommandMethod("Plo3CreateMember")]
        public void CreateMember() => Gated(CreateMembersFromStickFrame);

        [CommandMethod("Plo3CreatePipe")]
        public void CreatePipe() => Gated(async () => garbeliaAutoAppLoader.LoadPipePalette());

        [CommandMethod("PLo3AutoCompTag")]
        public void AutoCompTag() => Gated(async () => TagAndNumber());

        [CommandMethod("Plo3Modify")]
        public void Modify() => Gated(async () => garbeliaAutoAppLoader.LoadModifyPalette());

        [CommandMethod("Plo3BOMReport")]
        public void BOMReport() => Gated(async () => new ReportRunForFilesView().ShowDialog());

        // The export view reads the property list, which SetBasicExportData fills.
        [CommandMethod("Plo3Export")]
        public void Export() => Gated(async () =>
        {
            List<string> props = new List<string>();
            List<string> types = new List<string>();
            GeneralUtils.SetAllProps(ref props);
            GeneralUtils.SetAllTypes(ref types);
            GeneralUtils.SetBasicExportData(props, types);
            new ExportView_Auto_Pro(PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager).ShowDialog();
        });

        [CommandMethod("Plo3PIDExport")]
        public void PIDExport() => Gated(async () => new ExportViewPID().ShowDialog());

        [CommandMethod("PLo3Language")]
        public void Language() => Gated(async () => new CommonUtils().SetLanguage());

        // No AutoCAD help address exists; the vendor's help page is the Revit side's.
        [CommandMethod("Plo3Help")]
        public void Help()
        {
            LINKo7PLANTGV.bRevmo8CommandIssued++;
            try
            {
                Process.Start(new ProcessStartInfo { FileName = "https://www.vendor.example/planto3revithelp", UseShellExecute = true });
            }
            catch (System.Exception e)
            {
                Ed.WriteMessage("\nError: " + e.Message + "\n");
            }
        }

        // Sent by PlaceFitting with the part chosen in the piping pane.
        [CommandMethod("Plo3InsertFitting")]
        public void InsertFitting() => Gated(async () =>
            garbeliaAutoAppLoader.InsertFitting(LINKo7PLANTGV.spec, LINKo7PLANTGV.CurrentSize, LINKo7PLANTGV.partType, LINKo7PLANTGV.longdesc));

        // Sent by the piping pane's Route button.
        [CommandMethod("Plo3CreatePipeLine")]
        public void CreatePipeLine() => Gated(RoutePipeLine);

        // Sent by the Modify pane's replace, after it erased the old beams and kept their ends.
        [CommandMethod("Plnt3SteelInsert")]
        public void SteelInsert() => Gated(InsertReplacedSteel);

        // Sent by the Modify pane's replace, after it erased the old footings and kept their positions.
        [CommandMethod("Plnt3SteelFooting")]
        public void SteelFooting() => Gated(async () =>
        {
            foreach (Point3d pt in LINKo7PLANTGV.pts1.ToList())
            {
                await GeneralUtils.CreateFootingMember(pt);
            }
        });

        /// <summary>
        /// A structure member along each stick-frame element the user selects.
        /// </summary>
        internal static async Task CreateMembersFromStickFrame()
        {
            PromptSelectionOptions opts = new PromptSelectionOptions { MessageForAdding = "\nSelect stick frame elements: " };
            PromptSelectionResult sel = Ed.GetSelection(opts, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LK7MEMBERENTITY") }));
            if (sel.Status != PromptStatus.OK) return;
            List<List<Point3d>> pts = new List<List<Point3d>>();
            foreach (ObjectId id in sel.Value.GetObjectIds())
            {
                DBObjectCollection axis = new DBObjectCollection();
                ((Entity)id.GetObject(OpenMode.ForRead)).Explode(axis);
                foreach (Curve cv in axis.OfType<Curve>())
                {
                    pts.Add(new List<Point3d> { cv.StartPoint, cv.EndPoint });
                }
            }
            await GeneralUtils.CreateSteelMember(pts);
        }

        /// <summary>
        /// Tags every support of the drawing and numbers the welds from the stored start number.
        /// </summary>
        internal static void TagAndNumber()
        {
            DataLinksManager dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            ObjectIdCollection supports = GeneralUtils.GetAppSupports(Ed.Document.Database);
            foreach (ObjectId id in supports)
            {
                if (!LINKo7PLANTGV._supportIds.Contains(id)) LINKo7PLANTGV._supportIds.Add(id);
            }
            GeneralUtils.AutoTag(supports);
            int wn;
            int.TryParse(LINKo7PLANTGV.m_bAutoWeld_Number, out wn);
            GeneralUtils.AutoWeldNumber(dlm, GeneralUtils.GetWeldMembers(dlm), wn);
        }

        /// <summary>
        /// The route the user picks, drawn as lines on layer PL3_Piping, then converted to pipe.
        /// </summary>
        internal static async Task RoutePipeLine()
        {
            Document doc = Ed.Document;
            Database db = doc.Database;
            PromptPointResult from = Ed.GetPoint("\nSpecify the start point of the route: ");
            if (from.Status != PromptStatus.OK) return;
            DBObjectCollection lines = new DBObjectCollection();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                if (!layers.Has("PL3_Piping"))
                {
                    layers.UpgradeOpen();
                    LayerTableRecord layer = new LayerTableRecord { Name = "PL3_Piping" };
                    layers.Add(layer);
                    tr.AddNewlyCreatedDBObject(layer, true);
                }
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                PromptPointOptions next = new PromptPointOptions("\nSpecify the next point of the route: ") { UseBasePoint = true, BasePoint = from.Value };
                PromptPointResult to;
                while ((to = Ed.GetPoint(next)).Status == PromptStatus.OK)
                {
                    Line line = new Line(next.BasePoint, to.Value) { Layer = "PL3_Piping" };
                    ms.AppendEntity(line);
                    tr.AddNewlyCreatedDBObject(line, true);
                    XData.SetXDataPipiLine(line, doc);
                    lines.Add(line);
                    next.BasePoint = to.Value;
                }
                tr.Commit();
            }
            await GeneralUtils.CreatePipe(lines);
        }

        /// <summary>
        /// A structure member between each pair of kept ends (pts1[i] to pts2[i]).
        /// </summary>
        internal static async Task InsertReplacedSteel()
        {
            await GeneralUtils.CreateSteelMember(LINKo7PLANTGV.pts1.Zip(LINKo7PLANTGV.pts2, (a, b) => new List<Point3d> { a, b }).ToList());
        }
    }
}
