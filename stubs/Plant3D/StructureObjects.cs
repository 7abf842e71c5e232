// Stand-in for a Plant 3D structure member (AcPpDb3dStructureMember): a steel member from its start to its end point, with its section's size.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnP3dObjects
{
    // What the host's member command (PLANTSTEELMEMBER) leaves in the drawing; the plug-in reads it as a curve.
    [Wrapper("AcPpDb3dStructureMember", DxfName = "ACPPSTRUCTUREMEMBER")]
    public class StructureMember : Curve
    {
        public StructureMember() { }
        public StructureMember(Point3d start, Point3d end, double width, double depth)
        {
            StartPoint = start; EndPoint = end; Width = width; Depth = depth;
        }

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
    }
}
