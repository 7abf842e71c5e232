// The plug-in's own drawing objects (property lines, levels, column grids, stick-frame members): custom entities whose data is held as plain managed fields.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace GARBELIA.Drawing
{
    /// <summary>
    /// A custom entity whose shape is a list of points (outline, grid line or member axis).
    /// </summary>
    internal abstract class PointListEntity : Entity
    {
        internal List<Point3d> Points = new List<Point3d>();

        protected override IEnumerable<Point3d> ExtentPoints() => Points.Count == 0 ? null : Points;

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < Points.Count; i++)
            {
                Points[i] = Points[i].TransformBy(transform);
            }
            base.TransformBy(transform);
        }

        protected override void CopyState(DBObject source)
        {
            Points = new List<Point3d>(((PointListEntity)source).Points);
        }
    }

    /// <summary>
    /// A property line: a closed outline with a name, the offset of its dimensions and its
    /// line-weight index.
    /// </summary>
    [Wrapper("PL3Boundary", DxfName = "PL3BOUNDARY")]
    internal sealed class PropertyLineEntity : PointListEntity
    {
        internal string Name = "";
        internal double DimensionOffset;
        internal int Weight;
        internal bool IsInner;
    }

    /// <summary>
    /// A level of a property line: the outline of its boundary at the level's elevation.
    /// </summary>
    [Wrapper("PL3Level", DxfName = "PL3LEVEL")]
    internal sealed class LevelEntity : PointListEntity
    {
        internal string Name = "";
        internal double Elevation;
        internal ObjectId BoundaryId;
    }

    /// <summary>
    /// One named column grid line of a property line (two points, or three for an arc grid), with
    /// its bubble, label, the labels of its nodes and the elevations marked on it.
    /// </summary>
    [Wrapper("PL3ColumnGrid", DxfName = "PL3COLUMNGRID")]
    internal sealed class ColumnGridEntity : PointListEntity
    {
        internal string Name = "";
        internal ObjectId BoundaryId;
        internal double BubbleSize;
        internal bool Framed;
        internal bool IsArc;
        internal ObjectId BubbleId;
        internal ObjectId TextId;
        internal List<ObjectId> NodeTextIds = new List<ObjectId>();
        internal List<double> Elevations = new List<double>();
        internal List<int> ElevationModes = new List<int>();

        internal Point3d Start => Points[0];
        internal Point3d End => Points[Points.Count - 1];
    }

    /// <summary>
    /// A stick-frame member (column, beam, girder, cantilever or brace) between two points, tied
    /// to its property line, the grids it stands on and the level it was made for.
    /// </summary>
    [Wrapper("LK7MemberEntity", DxfName = "LK7MEMBERENTITY")]
    internal sealed class MemberEntity : PointListEntity
    {
        internal string Kind = "";
        internal ObjectId BoundaryId;
        internal List<ObjectId> GridIds = new List<ObjectId>();
        internal double Level;
        internal string Guid = "";
        internal double Rotation;

        internal Point3d Start => Points[0];
        internal Point3d End => Points[1];

        /// <summary>
        /// The member's axis: one line from its start to its end, with the member's properties.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            Line axis = new Line(Start, End);
            axis.SetPropertiesFrom(this);
            entitySet.Add(axis);
        }
    }
}
