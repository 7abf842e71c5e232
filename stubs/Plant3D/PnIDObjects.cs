// Stand-in for the Plant 3D .NET API (Autodesk.ProcessPower.PnIDObjects): P&ID line segments and assets.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpLineObject", DxfName = "ACPPLINEOBJECT")]
    public abstract class LineObject : Entity { }

    [Wrapper("AcPpLineSegment", DxfName = "SLINE")]
    public class LineSegment : LineObject
    {
        public Point3dCollection Vertices { get; set; } = new Point3dCollection();
        // Stand-in addition: the line objects (end lines, gaps, intersections) along this segment.
        public LineObjectCollection LineObjects { get; } = new LineObjectCollection();
        /// <summary>
        /// The filter argument is ignored here, so every line object on the segment comes back;
        /// Plant 3D's call narrows the result by the filter.
        /// </summary>
        public LineObjectCollection GetLineObjectCollection(object filter)
        {
            var c = new LineObjectCollection(); c.AddRange(LineObjects); return c;
        }
        protected override IEnumerable<Point3d> ExtentPoints() => Vertices.Count == 0 ? null : Vertices;
        public override void TransformBy(Matrix3d m)
        {
            var v = new Point3dCollection(); foreach (var p in Vertices) v.Add(p.TransformBy(m)); Vertices = v;
            base.TransformBy(m);
        }
    }

    [Wrapper("AcPpEndlineObject", DxfName = "ACPPENDLINEOBJECT")]
    public class EndlineObject : LineObject
    {
        public ObjectId AssetId { get; set; }
    }

    [Wrapper("AcPpAsset", DxfName = "ACPPASSET")]
    public class Asset : BlockReference
    {
        public ObjectIdCollection LineSegmentIds { get; } = new ObjectIdCollection();
        public ObjectIdCollection OwnedAssets { get; } = new ObjectIdCollection();
    }
}

namespace Autodesk.ProcessPower.PnIDObjects
{
    [Wrapper("AcPpInlineGap", DxfName = "ACPPINLINEGAP")]
    public class InlineGap : LineObject { }

    [Wrapper("AcPpInlineIntersection", DxfName = "ACPPINLINEINTERSECTION")]
    public class InlineIntersection : LineObject { }

    public class LineObjectCollection : List<LineObject> { }
}
