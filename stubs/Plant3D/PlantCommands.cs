// Stand-in for Plant 3D's built-in commands that the plug-in runs (steel member, footing, footing settings, member shape, line to pipe) and the structure objects they draw; each takes its input through the editor's prompts.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dTagUtil;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    // A steel member along its axis, drawn with the shape chosen for new members.
    [Wrapper("AcPpDb3dStructureMember", DxfName = "ACPPSTRUCTUREBEAM")]
    public class StructureMember : Curve
    {
        public StructureMember() { }
        public StructureMember(Point3d start, Point3d end, string shape) { StartPoint = start; EndPoint = end; Shape = shape; }
        public StructureMember(Point3d start, Point3d end, double width, double depth)
        {
            StartPoint = start; EndPoint = end; Width = width; Depth = depth;
        }
        public string Shape { get; set; } = "";
        public double Width { get; set; }
        public double Depth { get; set; }

        // The member's body: its section (width across, depth up) swept from start to end.
        protected override IEnumerable<Point3d> ExtentPoints()
        {
            Vector3d along = (EndPoint - StartPoint).GetNormal();
            Vector3d across = along.IsParallelTo(Vector3d.ZAxis) ? Vector3d.XAxis : along.CrossProduct(Vector3d.ZAxis).GetNormal();
            Vector3d up = across.CrossProduct(along).GetNormal();
            foreach (Point3d p in new[] { StartPoint, EndPoint })
                foreach (int i in new[] { -1, 1 })
                    foreach (int j in new[] { -1, 1 })
                        yield return p + across * (i * Width / 2) + up * (j * Depth / 2);
        }
        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = StartPoint.TransformBy(transform); EndPoint = EndPoint.TransformBy(transform);
            base.TransformBy(transform);
        }
    }

    // A footing whose top is at its position, its depth below it.
    [Wrapper("AcPpDb3dStructureAnchorage", DxfName = "ACPPSTRUCTUREANCHORAGE")]
    public class StructureFooting : Curve
    {
        public StructureFooting() { }
        public StructureFooting(Point3d position) { StartPoint = EndPoint = position; }
        public Point3d Position => StartPoint;
        public double Depth { get; set; }
        public override object AcadObject => new AcadStructureAnchorage(this);
        protected override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint };
        public override void TransformBy(Matrix3d transform)
        {
            StartPoint = EndPoint = StartPoint.TransformBy(transform);
            base.TransformBy(transform);
        }
    }

    // The footing's COM automation object: the members the plug-in reads, from the footing as it is now.
    public class AcadStructureAnchorage
    {
        private readonly StructureFooting _footing;
        internal AcadStructureAnchorage(StructureFooting footing) { _footing = footing; }
        public double[] PositionPoint => new[] { _footing.Position.X, _footing.Position.Y, _footing.Position.Z };
        public double Depth => _footing.Depth;
    }

    // Plant 3D's commands, as the host runs them when a command line names them.
    public class PlantCommands
    {
        // The shape the member-shape command chose last; new members take it.
        public static string CurrentShape { get; set; } = "";
        // The footing depth the footing settings command set last; new footings take it.
        public static double CurrentFootingDepth { get; set; }

        private static Editor Ed => Application.DocumentManager.MdiActiveDocument.Editor;

        private static void Append(Entity entity)
        {
            Database db = Ed.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                ms.AppendEntity(entity);
                tr.AddNewlyCreatedDBObject(entity, true);
                tr.Commit();
            }
        }

        // A member from each point to the next, until Enter.
        [CommandMethod("PLANTSTEELMEMBER")]
        public static void SteelMember()
        {
            PromptPointResult from = Ed.GetPoint("\nSpecify start point: ");
            if (from.Status != PromptStatus.OK) return;
            PromptPointOptions next = new PromptPointOptions("\nSpecify endpoint: ") { UseBasePoint = true, BasePoint = from.Value };
            PromptPointResult to;
            while ((to = Ed.GetPoint(next)).Status == PromptStatus.OK)
            {
                Append(new StructureMember(next.BasePoint, to.Value, CurrentShape));
                next.BasePoint = to.Value;
            }
        }

        [CommandMethod("PLANTSTEELFOOTING")]
        public static void SteelFooting()
        {
            PromptPointResult at = Ed.GetPoint("\nSpecify insertion point: ");
            if (at.Status == PromptStatus.OK) Append(new StructureFooting(at.Value) { Depth = CurrentFootingDepth });
        }

        [CommandMethod("PlantSteelSetupFootage")]
        public static void SteelSetupFooting()
        {
            PromptDoubleResult depth = Ed.GetDistance("\nSpecify footing depth: ");
            if (depth.Status == PromptStatus.OK) CurrentFootingDepth = depth.Value;
        }

        [CommandMethod("PlantSteelSelectShape")]
        public static void SteelSelectShape()
        {
            PromptResult shape = Ed.GetString(new PromptStringOptions("\nSelect shape: ") { AllowSpaces = true });
            if (shape.Status == PromptStatus.OK && shape.StringResult.Length > 0) CurrentShape = shape.StringResult;
        }

        // Each selected line becomes a pipe of the current spec, size and line number, in its place.
        [CommandMethod("PLANTCONVERTLINETOPIPE")]
        public static void ConvertLineToPipe()
        {
            PromptSelectionResult sel = Ed.GetSelection(new PromptSelectionOptions { MessageForAdding = "\nSelect lines: " },
                new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LINE") }));
            if (sel.Status != PromptStatus.OK) return;
            UISettings ui = new UISettings();
            NominalDiameter nd = NominalDiameter.FromDisplayString(null, ui.CurrentSize);
            PartSizeProperties size = SpecManager.GetSpecManager().SelectParts(ui.CurrentSpec, "Pipe", nd).FirstOrDefault()
                ?? new PartSizeProperties { Type = "Pipe", Spec = ui.CurrentSpec, NominalDiameter = nd };
            double od = Convert.ToDouble(size.PropValue("MatchingPipeOd") ?? nd.Value, System.Globalization.CultureInfo.InvariantCulture);
            Database db = Ed.Document.Database;
            var dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            using (PipingObjectAdder adder = new PipingObjectAdder(DataLinksManager3d.Get3dManager(dlm), db))
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                if (ui.CurrentLineNumber.Length > 0) adder.LineGroupId = PnP3dTagFormat.findOrCreateNewLineGroup(ui.CurrentLineNumber);
                foreach (ObjectId id in sel.Value.GetObjectIds())
                {
                    Line line = (Line)tr.GetObject(id, OpenMode.ForWrite);
                    Pipe pipe = new Pipe(line.StartPoint, line.EndPoint, od);
                    adder.Add(size, pipe);
                    line.Erase();
                }
                tr.Commit();
            }
        }
    }
}
