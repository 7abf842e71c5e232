// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): solids, meshes, texts, block references and other entities.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // An entity whose shape is kept as a cloud of corner points (solids, meshes, faces...).
    public abstract class PointShapedEntity : Entity
    {
        protected List<Point3d> Corners = new List<Point3d>();
        protected override IEnumerable<Point3d> ExtentPoints() => Corners.Count == 0 ? null : Corners;
        public override void TransformBy(Matrix3d m) { Corners = Corners.Select(p => p.TransformBy(m)).ToList(); base.TransformBy(m); }
        protected override void CopyState(DBObject source) => Corners = new List<Point3d>(Corners);
    }

    [Wrapper("AcDb3dSolid", DxfName = "3DSOLID")]
    public class Solid3d : PointShapedEntity
    {
        public Solid3d() { }

        // Box centred on the origin; corners 0,1 / 0,2 / 0,4 span the three edges.
        public void CreateBox(double xLen, double yLen, double zLen)
        {
            // The box is only its eight corner points, not a solid body as in AutoCAD; with
            // lengths 2, 3 and 4 the corners run from (-1,-1.5,-2) to (1,1.5,2).
            Corners.Clear();
            for (int i = 0; i < 8; i++)
                Corners.Add(new Point3d((i & 1) == 0 ? -xLen / 2 : xLen / 2, (i & 2) == 0 ? -yLen / 2 : yLen / 2, (i & 4) == 0 ? -zLen / 2 : zLen / 2));
        }

        public double Volume
        {
            get
            {
                // For the 2 by 3 by 4 box, (2,0,0)×(0,3,0) gives (0,0,6), and its dot product with
                // (0,0,4) gives 24; any other corner count gives 0, whereas AutoCAD measures the
                // real solid.
                if (Corners.Count != 8) return 0;
                var a = Corners[1] - Corners[0]; var b = Corners[2] - Corners[0]; var c = Corners[4] - Corners[0];
                return Math.Abs(a.CrossProduct(b).DotProduct(c));
            }
        }

        // Sweeps the region along the path: the shape spans the region moved from the path's start to its end.
        public void ExtrudeAlongPath(Region region, Curve path, double taperAngle)
        {
            // taperAngle and the path's shape are ignored, and only the straight move from start
            // point to end point is used, unlike AutoCAD's sweep along the curve.
            var move = path.EndPoint - path.StartPoint;
            Corners.Clear();
            foreach (var p in region.RegionCorners) { Corners.Add(p); Corners.Add(p + move); }
        }
    }

    [Wrapper("AcDbRegion", DxfName = "REGION")]
    public class Region : PointShapedEntity
    {
        public double Area { get; set; }
        internal IEnumerable<Point3d> RegionCorners => Corners;
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            // All curves make one region spanning their bounding corners, with Area left at 0,
            // unlike AutoCAD, which returns one region per closed loop.
            var r = new Region();
            foreach (var c in curveSegments.OfType<Entity>()) { var e = c.Bounds; if (e != null) { r.Corners.Add(e.Value.MinPoint); r.Corners.Add(e.Value.MaxPoint); } }
            return new DBObjectCollection { r };
        }
    }

    [Wrapper("AcDbSurface", DxfName = "SURFACE")] public class Surface : PointShapedEntity { }
    [Wrapper("AcDbPolyFaceMesh", DxfName = "POLYLINE")] public class PolyFaceMesh : PointShapedEntity { }
    [Wrapper("AcDbSubDMesh", DxfName = "MESH")] public class SubDMesh : PointShapedEntity { }

    [Wrapper("AcDbFace", DxfName = "3DFACE")]
    public class Face : PointShapedEntity
    {
        public Face() { }
        /// <summary>
        /// The four edge visibility flags are dropped, whereas AutoCAD keeps them.
        /// </summary>
        public Face(Point3d pt0, Point3d pt1, Point3d pt2, Point3d pt3, bool e0, bool e1, bool e2, bool e3) { Corners.AddRange(new[] { pt0, pt1, pt2, pt3 }); }
        public Point3d GetVertexAt(short index) => Corners[index];
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }
    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }
    public enum AttachmentPoint { TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6, BottomLeft = 7, BottomCenter = 8, BottomRight = 9 }

    [Wrapper("AcDbText", DxfName = "TEXT")]
    public class DBText : Entity
    {
        public string TextString { get; set; } = "";
        public Point3d Position { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Height { get; set; } = 2.5;
        public double Rotation { get; set; }
        public double WidthFactor { get; set; } = 1;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId TextStyleId { get; set; }
        public TextHorizontalMode HorizontalMode { get; set; }
        public TextVerticalMode VerticalMode { get; set; }
        /// <summary>
        /// Does nothing here, whereas AutoCAD recomputes the text position from its alignment.
        /// </summary>
        public void AdjustAlignment(Database alternateDatabaseToUse) { }
        protected override IEnumerable<Point3d> ExtentPoints()
        {
            var dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0); var up = Normal.CrossProduct(dir);
            double w = Height * WidthFactor * 0.8 * TextString.Length;
            return new[] { Position, Position + dir * w, Position + up * Height, Position + dir * w + up * Height };
        }
        public override void TransformBy(Matrix3d m) { Position = Position.TransformBy(m); AlignmentPoint = AlignmentPoint.TransformBy(m); base.TransformBy(m); }
    }

    [Wrapper("AcDbAttribute", DxfName = "ATTRIB")]
    public class AttributeReference : DBText
    {
        public string Tag { get; set; } = "";
        public bool Invisible { get; set; }
        public void SetAttributeFromBlock(AttributeDefinition definition, Matrix3d transform)
        {
            Tag = definition.Tag; TextString = definition.TextString; Height = definition.Height;
            Position = definition.Position.TransformBy(transform); Layer = definition.Layer;
        }
    }

    [Wrapper("AcDbAttributeDefinition", DxfName = "ATTDEF")]
    public class AttributeDefinition : DBText
    {
        public string Tag { get; set; } = "";
        public string Prompt { get; set; } = "";
        public bool Constant { get; set; }
        public bool Invisible { get; set; }
    }

    [Wrapper("AcDbMText", DxfName = "MTEXT")]
    public class MText : Entity
    {
        public string Contents { get; set; } = "";
        public string Text => Contents;
        public Point3d Location { get; set; }
        public double TextHeight { get; set; } = 2.5;
        public double Height { get; set; }
        public double Width { get; set; }
        public double Rotation { get; set; }
        public AttachmentPoint Attachment { get; set; } = AttachmentPoint.TopLeft;
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public ObjectId TextStyleId { get; set; }
        protected override IEnumerable<Point3d> ExtentPoints() => new[] { Location, Location + new Vector3d(Math.Max(Width, TextHeight * 0.8 * Contents.Length), -TextHeight, 0) };
        public override void TransformBy(Matrix3d m) { Location = Location.TransformBy(m); base.TransformBy(m); }
    }

    [Wrapper("AcDbDimension", DxfName = "DIMENSION")]
    public abstract class Dimension : Entity
    {
        public string DimensionText { get; set; } = "";
        public Point3d TextPosition { get; set; }
        public double Measurement { get; protected set; }
        public ObjectId DimensionStyle { get; set; }
    }

    [Wrapper("AcDbAlignedDimension", DxfName = "DIMENSION")]
    public class AlignedDimension : Dimension
    {
        public AlignedDimension(Point3d xLine1Point, Point3d xLine2Point, Point3d dimLinePoint, string dimText, ObjectId dimStyle)
        {
            XLine1Point = xLine1Point; XLine2Point = xLine2Point; DimLinePoint = dimLinePoint; DimensionText = dimText; DimensionStyle = dimStyle;
            // Measurement is fixed at construction and does not follow later changes to
            // XLine1Point or XLine2Point, unlike AutoCAD.
            Measurement = xLine1Point.DistanceTo(xLine2Point);
        }
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        protected override IEnumerable<Point3d> ExtentPoints() => new[] { XLine1Point, XLine2Point, DimLinePoint };
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly List<ObjectId> _ids = new List<ObjectId>();
        public int Count => _ids.Count;
        public ObjectId this[int index] => _ids[index];
        public ObjectId AppendAttribute(AttributeReference attr, BlockReference owner)
        {
            var id = owner.Database.AddObject(attr, owner.ObjectId);
            _ids.Add(id);
            return id;
        }
        public IEnumerator GetEnumerator() => _ids.GetEnumerator();
    }

    [Wrapper("AcDbBlockReference", DxfName = "INSERT")]
    public class BlockReference : Entity
    {
        public BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { Position = position; BlockTableRecord = blockTableRecord; }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public string Name => (BlockTableRecord.Object as BlockTableRecord)?.Name ?? "";
        public AttributeCollection AttributeCollection { get; } = new AttributeCollection();
        public bool IsDynamicBlock => (DynamicBlockTableRecord.Object as BlockTableRecord)?.IsDynamicBlock ?? false;
        /// <summary>
        /// Both return the reference's own block, so for a dynamic block the dynamic and anonymous
        /// definitions are not told apart as in AutoCAD.
        /// </summary>
        public ObjectId DynamicBlockTableRecord => BlockTableRecord;
        public ObjectId AnonymousBlockTableRecord => BlockTableRecord;

        public Matrix3d BlockTransform
        {
            get
            {
                var s = ScaleFactors;
                var scale = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position.GetAsVector()) * Matrix3d.PlaneToWorld(Normal) * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin) * scale;
            }
        }

        protected IEnumerable<Entity> BlockEntities() =>
            BlockTableRecord.Object is BlockTableRecord btr ? btr.Cast<ObjectId>().Select(id => id.Object).OfType<Entity>() : Enumerable.Empty<Entity>();

        protected override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform; var pts = new List<Point3d>();
            foreach (var e in BlockEntities())
            {
                var b = e.Bounds; if (b == null) continue;
                var x = b.Value; x.TransformBy(m); pts.Add(x.MinPoint); pts.Add(x.MaxPoint);
            }
            if (pts.Count == 0) pts.Add(Position);
            return pts;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in BlockEntities()) entitySet.Add(e.GetTransformedCopy(m));
        }

        public void ExplodeToOwnerSpace()
        {
            var owner = (BlockTableRecord)OwnerId.Object; var set = new DBObjectCollection();
            Explode(set);
            foreach (Entity e in set) owner.AppendEntity(e);
        }

        public override void TransformBy(Matrix3d m)
        {
            var x = (Position + Vector3d.XAxis.RotateBy(Rotation, Normal)).TransformBy(m);
            Position = Position.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal();
            var dir = (x - Position).GetNormal();
            Rotation = Vector3d.XAxis.TransformBy(Matrix3d.PlaneToWorld(Normal)).GetAngleTo(dir, Normal);
            foreach (ObjectId id in AttributeCollection) (id.Object as Entity)?.TransformBy(m);
            base.TransformBy(m);
        }
    }

}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct SubentityId
    {
        public SubentityId(SubentityType type, System.IntPtr index) { Type = type; IndexPtr = index; }
        public SubentityType Type { get; }
        public System.IntPtr IndexPtr { get; }
    }

    public enum SubentityType { Null = 0, Face = 1, Edge = 2, Vertex = 3 }

    public struct FullSubentityPath
    {
        public FullSubentityPath(ObjectId[] objectIds, SubentityId subentId) { _ids = objectIds; SubentId = subentId; }
        private readonly ObjectId[] _ids;
        public ObjectId[] GetObjectIds() => _ids ?? new ObjectId[0];
        public SubentityId SubentId { get; }
    }

    [Autodesk.AutoCAD.Runtime.Wrapper("AcDbViewTableRecord")]
    public class ViewTableRecord : SymbolTableRecord
    {
        public Autodesk.AutoCAD.Geometry.Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 100;
        public double Width { get; set; } = 100;
        public Autodesk.AutoCAD.Geometry.Point3d Target { get; set; }
        public Autodesk.AutoCAD.Geometry.Vector3d ViewDirection { get; set; } = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis;
        public double ViewTwist { get; set; }
    }
}
