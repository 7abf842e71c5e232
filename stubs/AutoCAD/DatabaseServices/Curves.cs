// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): curves (line, arc, circle, ellipse, polylines) with their geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Wrapper("AcDbCurve")]
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint { get; set; }
        public virtual Point3d EndPoint { get; set; }
        public virtual bool Closed { get; set; }
        // The COM automation object of the entity; a curve whose COM members the plug-in reads gives its own.
        public virtual object AcadObject => null;
        public virtual double StartParam => 0;
        public virtual double EndParam => 1;
        public virtual Point3d GetPointAtParameter(double value) => StartPoint + (EndPoint - StartPoint) * value;
        /// <summary>
        /// This stub measures the distance as the sum of 64 equal-parameter chords, so curved
        /// lengths come out slightly short, while AutoCAD returns the exact length along the curve.
        /// </summary>
        public double GetDistanceAtParameter(double value) => Length(value);
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            // The extend flag is ignored in this stub, and the answer is the nearest point on the
            // chords or straight segments that Segments yields, unlike AutoCAD, which finds the
            // point on the true curve and can extend it.
            var best = StartPoint; double d = double.MaxValue;
            foreach (var s in Segments()) { var p = s.GetClosestPointTo(givenPoint); var x = p.DistanceTo(givenPoint); if (x < d) { d = x; best = p; } }
            return best;
        }
        private double Length(double param)
        {
            double l = 0; var prev = GetPointAtParameter(StartParam); int n = 64;
            for (int i = 1; i <= n; i++) { var p = GetPointAtParameter(StartParam + (param - StartParam) * i / n); l += prev.DistanceTo(p); prev = p; }
            return l;
        }
        internal override IEnumerable<LineSegment3d> Segments()
        {
            var pts = Enumerable.Range(0, 65).Select(i => GetPointAtParameter(StartParam + (EndParam - StartParam) * i / 64)).ToList();
            for (int i = 1; i < pts.Count; i++) yield return new LineSegment3d(pts[i - 1], pts[i]);
        }
        protected override IEnumerable<Point3d> ExtentPoints() => Enumerable.Range(0, 65).Select(i => GetPointAtParameter(StartParam + (EndParam - StartParam) * i / 64));
    }

    [Wrapper("AcDbLine", DxfName = "LINE")]
    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { StartPoint = pointer1; EndPoint = pointer2; }
        public Vector3d Delta => EndPoint - StartPoint;
        public double Length => StartPoint.DistanceTo(EndPoint);
        public double Angle { get { double a = Math.Atan2(Delta.Y, Delta.X); return a < 0 ? a + 2 * Math.PI : a; } }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Thickness { get; set; }
        internal override IEnumerable<LineSegment3d> Segments() { yield return new LineSegment3d(StartPoint, EndPoint); }
        protected override IEnumerable<Point3d> ExtentPoints() => new[] { StartPoint, EndPoint };
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); base.TransformBy(m); }
    }

    [Wrapper("AcDbCircle", DxfName = "CIRCLE")]
    public class Circle : Curve
    {
        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Normal = normal; Radius = radius; }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double Diameter => 2 * Radius;
        public double Circumference => 2 * Math.PI * Radius;
        public double Area => Math.PI * Radius * Radius;
        public override bool Closed => true;
        public override double EndParam => 2 * Math.PI;
        public override Point3d GetPointAtParameter(double t)
        {
            var cs = new Plane(Center, Normal).GetCoordinateSystem();
            return Center + cs.Xaxis * (Radius * Math.Cos(t)) + cs.Yaxis * (Radius * Math.Sin(t));
        }
        public override Point3d StartPoint { get => GetPointAtParameter(0); set { } }
        public override Point3d EndPoint { get => GetPointAtParameter(0); set { } }
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); Radius *= m.GetScale(); base.TransformBy(m); }
    }

    [Wrapper("AcDbArc", DxfName = "ARC")]
    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center; Normal = normal; Radius = radius; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public double StartAngle { get; set; }
        public double EndAngle { get; set; }
        public double TotalAngle { get { double a = EndAngle - StartAngle; while (a <= 0) a += 2 * Math.PI; return a; } }
        public double Length => Radius * TotalAngle;
        public override double StartParam => StartAngle;
        public override double EndParam => StartAngle + TotalAngle;
        public override Point3d GetPointAtParameter(double t)
        {
            var cs = new Plane(Center, Normal).GetCoordinateSystem();
            return Center + cs.Xaxis * (Radius * Math.Cos(t)) + cs.Yaxis * (Radius * Math.Sin(t));
        }
        public override Point3d StartPoint { get => GetPointAtParameter(StartParam); set { } }
        public override Point3d EndPoint { get => GetPointAtParameter(EndParam); set { } }
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); Radius *= m.GetScale(); base.TransformBy(m); }
    }

    [Wrapper("AcDbEllipse", DxfName = "ELLIPSE")]
    public class Ellipse : Curve
    {
        public Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            Center = center; Normal = unitNormal; MajorAxis = majorAxis; RadiusRatio = radiusRatio; StartAngle = startAngle; EndAngle = endAngle;
        }
        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; }
        public double RadiusRatio { get; set; } = 1;
        public Vector3d MinorAxis => Normal.CrossProduct(MajorAxis) * RadiusRatio;
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public override double StartParam => StartAngle;
        public override double EndParam => EndAngle <= StartAngle ? EndAngle + 2 * Math.PI : EndAngle;
        public override Point3d GetPointAtParameter(double t) => Center + MajorAxis * Math.Cos(t) + MinorAxis * Math.Sin(t);
        public override Point3d StartPoint { get => GetPointAtParameter(StartParam); set { } }
        public override Point3d EndPoint { get => GetPointAtParameter(EndParam); set { } }
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); Normal = Normal.TransformBy(m).GetNormal(); MajorAxis = MajorAxis.TransformBy(m); base.TransformBy(m); }
    }

    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    [Wrapper("AcDbPolyline", DxfName = "LWPOLYLINE")]
    public class Polyline : Curve
    {
        private List<Point2d> _pts = new List<Point2d>();
        private List<double> _bulges = new List<double>();

        public double Elevation { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public int NumberOfVertices => _pts.Count;
        public double ConstantWidth { get; set; }
        /// <summary>
        /// This stub drops startWidth and endWidth, while AutoCAD stores them for each vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) { _pts.Insert(index, pt); _bulges.Insert(index, bulge); }
        public void RemoveVertexAt(int index) { _pts.RemoveAt(index); _bulges.RemoveAt(index); }
        public void SetPointAt(int index, Point2d pt) => _pts[index] = pt;
        public Point2d GetPoint2dAt(int index) => _pts[index];
        public Point3d GetPoint3dAt(int index) => new Point3d(_pts[index].X, _pts[index].Y, Elevation);
        public double GetBulgeAt(int index) => _bulges[index];
        public void SetBulgeAt(int index, double bulge) => _bulges[index] = bulge;
        public SegmentType GetSegmentType(int index) => index >= (Closed ? _pts.Count : _pts.Count - 1) ? SegmentType.Empty : _bulges[index] == 0 ? SegmentType.Line : SegmentType.Arc;
        public LineSegment3d GetLineSegmentAt(int index) => new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % _pts.Count));
        /// <summary>
        /// This stub ignores bulges in Length, Area, GetPointAtParameter and Segments and treats
        /// every segment as straight, whereas AutoCAD follows the arc of any segment with a nonzero
        /// bulge.
        /// </summary>
        public double Length => Segments().Sum(s => s.Length);
        public double Area
        {
            get { double a = 0; for (int i = 0; i < _pts.Count; i++) { var p = _pts[i]; var q = _pts[(i + 1) % _pts.Count]; a += p.X * q.Y - q.X * p.Y; } return Math.Abs(a) / 2; }
        }
        public override double EndParam => Closed ? _pts.Count : _pts.Count - 1;
        public override Point3d GetPointAtParameter(double t)
        {
            int i = Math.Min((int)Math.Floor(t), _pts.Count - 1); double f = t - i;
            var a = GetPoint3dAt(i % _pts.Count); var b = GetPoint3dAt((i + 1) % _pts.Count);
            return a + (b - a) * f;
        }
        public override Point3d StartPoint { get => GetPoint3dAt(0); set { } }
        public override Point3d EndPoint { get => Closed ? GetPoint3dAt(0) : GetPoint3dAt(_pts.Count - 1); set { } }
        internal override IEnumerable<LineSegment3d> Segments()
        {
            int n = Closed ? _pts.Count : _pts.Count - 1;
            for (int i = 0; i < n; i++) yield return GetLineSegmentAt(i);
        }
        protected override IEnumerable<Point3d> ExtentPoints() => _pts.Count == 0 ? null : Enumerable.Range(0, _pts.Count).Select(GetPoint3dAt);
        public override void TransformBy(Matrix3d m)
        {
            // This stub keeps only the XY of each vertex and the first vertex's Z, and leaves
            // Normal unchanged, whereas AutoCAD also transforms the plane and normal.
            for (int i = 0; i < _pts.Count; i++) { var p = GetPoint3dAt(i).TransformBy(m); _pts[i] = new Point2d(p.X, p.Y); if (i == 0) Elevation = p.Z; }
            base.TransformBy(m);
        }
        /// <summary>
        /// Arc segments also become straight Lines in this stub, whereas AutoCAD's Explode gives an
        /// Arc for each segment with a nonzero bulge.
        /// </summary>
        public override void Explode(DBObjectCollection entitySet) { foreach (var s in Segments()) entitySet.Add(new Line(s.StartPoint, s.EndPoint)); }
        protected override void CopyState(DBObject source) { _pts = new List<Point2d>(_pts); _bulges = new List<double>(_bulges); }
    }

    [Wrapper("AcDb3dPolyline", DxfName = "POLYLINE")]
    public class Polyline3d : Curve
    {
        private List<Point3d> _pts = new List<Point3d>();
        public Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed) { foreach (var p in vertices) _pts.Add(p); Closed = closed; }
        public IEnumerable<Point3d> Vertices => _pts;
        public override double EndParam => Closed ? _pts.Count : _pts.Count - 1;
        public override Point3d GetPointAtParameter(double t)
        {
            int i = Math.Min((int)Math.Floor(t), _pts.Count - 1); double f = t - i;
            var a = _pts[i % _pts.Count]; var b = _pts[(i + 1) % _pts.Count];
            return a + (b - a) * f;
        }
        public override Point3d StartPoint { get => _pts[0]; set { } }
        public override Point3d EndPoint { get => Closed ? _pts[0] : _pts[_pts.Count - 1]; set { } }
        internal override IEnumerable<LineSegment3d> Segments()
        {
            int n = Closed ? _pts.Count : _pts.Count - 1;
            for (int i = 0; i < n; i++) yield return new LineSegment3d(_pts[i], _pts[(i + 1) % _pts.Count]);
        }
        protected override IEnumerable<Point3d> ExtentPoints() => _pts.Count == 0 ? null : _pts;
        public override void TransformBy(Matrix3d m) { _pts = _pts.Select(p => p.TransformBy(m)).ToList(); base.TransformBy(m); }
        protected override void CopyState(DBObject source) => _pts = new List<Point3d>(_pts);
    }

    public enum Poly3dType { SimplePoly = 0, QuadSplinePoly = 1, CubicSplinePoly = 2 }
}
