// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry): 4x4 transformation matrix, coordinate systems and planes.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Matrix3d
    {
        private readonly double[] _m; // row-major 4x4; null means identity

        public Matrix3d(double[] data) { _m = (double[])data.Clone(); }

        private double[] M => _m ?? new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        public double this[int row, int col] => M[row * 4 + col];
        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        internal Point3d Apply(Point3d p)
        {
            var m = M;
            return new Point3d(m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                               m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                               m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }

        internal Vector3d ApplyVector(Vector3d v)
        {
            var m = M;
            return new Vector3d(m[0] * v.X + m[1] * v.Y + m[2] * v.Z,
                                m[4] * v.X + m[5] * v.Y + m[6] * v.Z,
                                m[8] * v.X + m[9] * v.Y + m[10] * v.Z);
        }

        public Vector3d Translation => new Vector3d(M[3], M[7], M[11]);
        public double GetScale() => ApplyVector(Vector3d.XAxis).Length;

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var x = a.M; var y = b.M; var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++) r[i * 4 + j] += x[i * 4 + k] * y[k * 4 + j];
            return new Matrix3d(r);
        }

        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;

        public Matrix3d Inverse()
        {
            var a = (double[])M.Clone(); var inv = Identity.M;
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c])) p = r;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new InvalidOperationException("Singular matrix");
                for (int k = 0; k < 4; k++) { Swap(a, c * 4 + k, p * 4 + k); Swap(inv, c * 4 + k, p * 4 + k); }
                double d = a[c * 4 + c];
                for (int k = 0; k < 4; k++) { a[c * 4 + k] /= d; inv[c * 4 + k] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    double f = a[r * 4 + c];
                    for (int k = 0; k < 4; k++) { a[r * 4 + k] -= f * a[c * 4 + k]; inv[r * 4 + k] -= f * inv[c * 4 + k]; }
                }
            }
            return new Matrix3d(inv);
        }

        private static void Swap(double[] a, int i, int j) { var t = a[i]; a[i] = a[j]; a[j] = t; }

        public Matrix3d Transpose()
        {
            var m = M; var r = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) r[j * 4 + i] = m[i * 4 + j];
            return new Matrix3d(r);
        }

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double f, Point3d center) =>
            new Matrix3d(new double[] { f, 0, 0, center.X * (1 - f), 0, f, 0, center.Y * (1 - f), 0, 0, f, center.Z * (1 - f), 0, 0, 0, 1 });

        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var u = axis.GetNormal(); double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new double[]
            {
                t*u.X*u.X + c,     t*u.X*u.Y - s*u.Z, t*u.X*u.Z + s*u.Y, 0,
                t*u.X*u.Y + s*u.Z, t*u.Y*u.Y + c,     t*u.Y*u.Z - s*u.X, 0,
                t*u.X*u.Z - s*u.Y, t*u.Y*u.Z + s*u.X, t*u.Z*u.Z + c,     0,
                0, 0, 0, 1
            };
            return Displacement(center.GetAsVector()) * new Matrix3d(r) * Displacement(center.GetAsVector().Negate());
        }

        public static Matrix3d Mirroring(Plane plane)
        {
            var n = plane.Normal.GetNormal();
            var r = new double[]
            {
                1 - 2*n.X*n.X, -2*n.X*n.Y, -2*n.X*n.Z, 0,
                -2*n.X*n.Y, 1 - 2*n.Y*n.Y, -2*n.Y*n.Z, 0,
                -2*n.X*n.Z, -2*n.Y*n.Z, 1 - 2*n.Z*n.Z, 0,
                0, 0, 0, 1
            };
            var o = plane.PointOnPlane.GetAsVector();
            return Displacement(o) * new Matrix3d(r) * Displacement(o.Negate());
        }

        // Maps the "from" coordinate system onto the "to" coordinate system.
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
                                                     Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
            => CoordinateSystemToWorld(toOrigin, toXAxis, toYAxis, toZAxis) * CoordinateSystemToWorld(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

        private static Matrix3d CoordinateSystemToWorld(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        public static Matrix3d PlaneToWorld(Plane plane)
        {
            var cs = plane.GetCoordinateSystem();
            return CoordinateSystemToWorld(cs.Origin, cs.Xaxis, cs.Yaxis, cs.Zaxis);
        }
        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();

        public CoordinateSystem3d CoordinateSystem3d =>
            new CoordinateSystem3d(Translation.ToPoint3d(), ApplyVector(Vector3d.XAxis), ApplyVector(Vector3d.YAxis));

        public override string ToString() => string.Join(",", M);
    }

    public struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis)
        {
            Origin = origin; Xaxis = xAxis; Yaxis = yAxis;
        }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis);
    }

    public abstract class Entity3d : IDisposable
    {
        /// <summary>
        /// Does nothing here; in AutoCAD disposing releases the underlying native geometry object.
        /// </summary>
        public void Dispose() { }
    }

    public class Plane : Entity3d
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal.GetNormal(); }
        public Plane(Point3d pntU, Point3d origin, Point3d pntV) : this(origin, pntU - origin, pntV - origin) { }
        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis)
        {
            PointOnPlane = origin; _u = uAxis.GetNormal(); Normal = uAxis.CrossProduct(vAxis).GetNormal();
        }
        private Vector3d? _u;
        public Point3d PointOnPlane { get; protected set; }
        public Vector3d Normal { get; protected set; }
        public double DistanceTo(Point3d p) => Math.Abs((p - PointOnPlane).DotProduct(Normal));
        public CoordinateSystem3d GetCoordinateSystem()
        {
            var x = _u ?? Normal.GetPerpendicularVector();
            return new CoordinateSystem3d(PointOnPlane, x, Normal.CrossProduct(x).GetNormal());
        }
        // Where the line meets the plane (a bounded segment only between its ends); null when they do not meet.
        public Point3d[] IntersectWith(LinearEntity3d line)
        {
            var d = line.EndPoint - line.StartPoint; double den = d.DotProduct(Normal);
            if (Math.Abs(den) < 1e-12) return null;
            double t = (PointOnPlane - line.StartPoint).DotProduct(Normal) / den;
            if (line.IsBounded && (t < -1e-9 || t > 1 + 1e-9)) return null;
            if (line is Ray3d && t < -1e-9) return null;
            return new[] { line.StartPoint + d * t };
        }
    }

    public class BoundedPlane : Plane
    {
        public BoundedPlane(Point3d p1, Point3d p2, Point3d p3) : base(p1, (p2 - p1), (p3 - p1)) { }
    }

    public abstract class Curve3d : Entity3d { }

    public class LinearEntity3d : Curve3d
    {
        public Point3d StartPoint { get; protected set; }
        public Point3d EndPoint { get; protected set; }
        public virtual bool IsBounded => true;
        public Vector3d Direction => (EndPoint - StartPoint).GetNormal();
        public Point3d MidPoint => StartPoint + (EndPoint - StartPoint) * 0.5;
        public double Length => StartPoint.DistanceTo(EndPoint);
        /// <summary>
        /// The parameter is clamped to [0, 1] for every subclass. So for Line3d and Ray3d, which
        /// AutoCAD extends past their defining points, the closest point, GetDistanceTo and IsOn
        /// all stop at those two points here.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d p)
        {
            var d = EndPoint - StartPoint; double l2 = d.LengthSqrd;
            if (l2 == 0) return StartPoint;
            double t = Math.Max(0, Math.Min(1, (p - StartPoint).DotProduct(d) / l2));
            return StartPoint + d * t;
        }
        public double GetDistanceTo(Point3d p) => p.DistanceTo(GetClosestPointTo(p));
        public bool IsOn(Point3d p) => GetDistanceTo(p) <= 1e-9;
        public bool IsParallelTo(LinearEntity3d other) => Direction.IsParallelTo(other.Direction);

        /// <summary>
        /// Both operands are treated as segments whatever IsBounded says. So two Line3d objects
        /// that meet outside their defining points give null here, whereas AutoCAD intersects the
        /// infinite lines.
        /// </summary>
        public Point3d[] IntersectWith(LinearEntity3d other)
        {
            // closest points of the two supporting lines; an intersection when they meet within both segments
            var p = StartPoint; var r = EndPoint - StartPoint; var q = other.StartPoint; var s = other.EndPoint - other.StartPoint;
            double a = r.DotProduct(r), b = r.DotProduct(s), c = s.DotProduct(s), d = r.DotProduct(p - q), e = s.DotProduct(p - q);
            double den = a * c - b * b;
            if (Math.Abs(den) < 1e-12) return null;
            double t = (b * e - c * d) / den, u = (a * e - b * d) / den;
            if (t < -1e-9 || t > 1 + 1e-9 || u < -1e-9 || u > 1 + 1e-9) return null;
            var p1 = p + r * t; var p2 = q + s * u;
            return p1.DistanceTo(p2) <= 1e-6 ? new[] { p1 } : null;
        }
    }

    public class LineSegment3d : LinearEntity3d
    {
        public LineSegment3d() { }
        public LineSegment3d(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public void Set(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        public LineSegment3d TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); return this; }
    }

    public class Line3d : LinearEntity3d
    {
        public Line3d(Point3d point, Vector3d direction) { StartPoint = point; EndPoint = point + direction; }
        public Line3d(Point3d point1, Point3d point2) { StartPoint = point1; EndPoint = point2; }
        public override bool IsBounded => false;
    }

    public class Ray3d : LinearEntity3d
    {
        public Ray3d(Point3d point, Vector3d direction) { StartPoint = point; EndPoint = point + direction; }
        public override bool IsBounded => false;
    }
}
