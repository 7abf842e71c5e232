// Revit API stand-in: Curve, Line, Arc, Ellipse, NurbSpline, CurveLoop, CurveArray with real evaluation maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class GeometryObject
    {
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Fixed values here; Revit reports whether the geometry comes straight from an element and
        /// whether it is visible, and either can be false.
        /// </summary>
        public bool IsElementGeometry => true;
        public Visibility Visibility => Visibility.Visible;
    }

    public enum Visibility { Invisible = 0, Visible = 1 }

    public enum SetComparisonResult { Disjoint = 4, Overlap = 8, Subset = 16, Superset = 32, Equal = 64 }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
        public double Parameter { get; internal set; }
        public double Distance { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        internal readonly List<IntersectionResult> Items = new List<IntersectionResult>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public IntersectionResult get_Item(int index) => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public abstract class Curve : GeometryObject
    {
        protected double _start, _end;
        public bool IsBound { get; protected set; } = true;
        public Reference Reference { get; internal set; }

        public XYZ GetEndPoint(int index) => Evaluate(index == 0 ? _start : _end, false);
        public abstract XYZ Evaluate(double parameter, bool normalized);
        protected double Param(double p, bool normalized) => normalized ? _start + p * (_end - _start) : p;
        public abstract XYZ Tangent(double rawParameter);

        public virtual double Length => IsBound ? Math.Abs(_end - _start) : double.PositiveInfinity;

        public abstract Curve CreateTransformed(Transform transform);
        public abstract Curve CreateReversed();
        public abstract Curve Clone();

        public virtual IList<XYZ> Tessellate()
        {
            var pts = new List<XYZ>();
            // one-degree steps on arcs, so faceted solids keep their volumes to about 1e-4
            int n = this is Line ? 1 : this is Arc ? Math.Max(4, (int)Math.Ceiling(Math.Abs(_end - _start) / (Math.PI / 180) - 1e-9)) : 128;
            for (int i = 0; i <= n; i++) pts.Add(Evaluate((double)i / n, true));
            return pts;
        }

        /// <summary>
        /// Approximate: the best of 201 samples is refined by 60 local steps whose stride halves
        /// when neither neighbour is closer, and unbound curves are searched only between
        /// parameters -1e6 and 1e6; Revit returns the true closest point.
        /// </summary>
        public IntersectionResult Project(XYZ point)
        {
            // closest point by dense sampling refined by bisection of parameter
            double a = IsBound ? _start : -1e6, b = IsBound ? _end : 1e6;
            double best = a, bestD = double.MaxValue;
            int n = 200;
            for (int i = 0; i <= n; i++)
            {
                double p = a + (b - a) * i / n;
                double d = Evaluate(p, false).DistanceTo(point);
                if (d < bestD) { bestD = d; best = p; }
            }
            double h = (b - a) / n;
            for (int k = 0; k < 60; k++)
            {
                double p1 = Math.Max(a, best - h), p2 = Math.Min(b, best + h);
                double d1 = Evaluate(p1, false).DistanceTo(point), d2 = Evaluate(p2, false).DistanceTo(point);
                if (d1 < bestD) { bestD = d1; best = p1; }
                else if (d2 < bestD) { bestD = d2; best = p2; }
                else h /= 2;
            }
            return new IntersectionResult { Parameter = best, XYZPoint = Evaluate(best, false), Distance = bestD };
        }

        public double Distance(XYZ point) => Project(point).Distance;

        public bool IsInside(double parameter) => !IsBound || (parameter >= Math.Min(_start, _end) - 1e-9 && parameter <= Math.Max(_start, _end) + 1e-9);

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out IntersectionResultArray _);

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = new IntersectionResultArray();
            if (this is Line l1 && curve is Line l2)
            {
                XYZ d1 = l1.Direction, d2 = l2.Direction;
                XYZ r = l2.Origin - l1.Origin;
                XYZ c = d1.CrossProduct(d2);
                // Parallel lines on one axis give Equal with no result points whatever their
                // extents; Revit also compares where the segments start and end.
                if (c.GetLength() < 1e-9)
                {
                    bool colinear = r.CrossProduct(d1).GetLength() < 1e-9;
                    return colinear ? SetComparisonResult.Equal : SetComparisonResult.Disjoint;
                }
                double t = r.CrossProduct(d2).DotProduct(c) / c.DotProduct(c);
                double s = r.CrossProduct(d1).DotProduct(c) / c.DotProduct(c);
                XYZ p1 = l1.Origin + d1 * t, p2 = l2.Origin + d2 * s;
                if (p1.DistanceTo(p2) > 1e-6 || !l1.IsInside(t) || !l2.IsInside(s)) return SetComparisonResult.Disjoint;
                resultArray.Items.Add(new IntersectionResult { XYZPoint = p1, Parameter = t });
                return SetComparisonResult.Overlap;
            }
            // general case: sample both curves
            var pts = curve.Tessellate();
            foreach (var p in pts)
            {
                var pr = Project(p);
                if (pr.Distance < 1e-6) resultArray.Items.Add(pr);
            }
            return resultArray.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }
    }

    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction, double start, double end, bool bound)
        {
            Origin = origin; Direction = direction.Normalize(); _start = start; _end = end; IsBound = bound;
        }

        public XYZ Origin { get; }
        public XYZ Direction { get; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double len = endpoint1.DistanceTo(endpoint2);
            // Only lengths below 1e-9 are rejected; Revit's short-curve tolerance is far larger,
            // so Revit also refuses lines that this check lets through.
            if (len < 1e-9) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            return new Line(endpoint1, endpoint2 - endpoint1, 0, len, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, direction, 0, 0, false);

        public override XYZ Evaluate(double parameter, bool normalized) => Origin + Direction * Param(parameter, normalized);
        public override XYZ Tangent(double rawParameter) => Direction;
        public override Curve CreateTransformed(Transform transform)
        {
            var l = new Line(transform.OfPoint(Origin), transform.OfVector(Direction), _start, _end, IsBound);
            return l;
        }
        public override Curve CreateReversed() => IsBound ? CreateBound(GetEndPoint(1), GetEndPoint(0)) : CreateUnbound(Origin, -Direction);
        public override Curve Clone() => new Line(Origin, Direction, _start, _end, IsBound);
    }

    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xAxis, XYZ yAxis, double start, double end)
        {
            Center = center; Radius = radius; XDirection = xAxis.Normalize(); YDirection = yAxis.Normalize();
            Normal = XDirection.CrossProduct(YDirection).Normalize();
            _start = start; _end = end;
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal { get; }
        public override double Length => Radius * Math.Abs(_end - _start);

        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // circumcircle of the three points
            XYZ a = end0, b = pointOnArc, c = end1;
            XYZ ab = b - a, ac = c - a;
            XYZ n = ab.CrossProduct(ac);
            double n2 = n.DotProduct(n);
            if (n2 < 1e-18) throw new Exceptions.ArgumentsInconsistentException("The points are colinear.");
            XYZ center = a + (n.CrossProduct(ab) * ac.DotProduct(ac) + ac.CrossProduct(n) * ab.DotProduct(ab)) / (2 * n2);
            double r = center.DistanceTo(a);
            XYZ normal = n.Normalize();
            XYZ x = (a - center).Normalize();
            XYZ y = normal.CrossProduct(x);
            double endAng = Angle(c - center, x, y);
            return new Arc(center, r, x, y, 0, endAng);
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
            => new Arc(center, radius, xAxis, yAxis, startAngle, endAngle);

        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
            => new Arc(plane.Origin, radius, plane.XVec, plane.YVec, startAngle, endAngle);

        private static double Angle(XYZ v, XYZ x, XYZ y)
        {
            double ang = Math.Atan2(v.DotProduct(y), v.DotProduct(x));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double t = Param(parameter, normalized);
            return Center + XDirection * (Radius * Math.Cos(t)) + YDirection * (Radius * Math.Sin(t));
        }
        public override XYZ Tangent(double rawParameter) => (XDirection * -Math.Sin(rawParameter) + YDirection * Math.Cos(rawParameter));
        public override Curve CreateTransformed(Transform transform)
            => new Arc(transform.OfPoint(Center), Radius * transform.Scale, transform.OfVector(XDirection), transform.OfVector(YDirection), _start, _end);
        public override Curve CreateReversed() => Create(GetEndPoint(1), GetEndPoint(0), Evaluate(0.5, true));
        public override Curve Clone() => new Arc(Center, Radius, XDirection, YDirection, _start, _end) { IsBound = IsBound };
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> _curves = new List<Curve>();
        public CurveLoop() { }
        /// <summary>
        /// The curves are kept as given with no contiguity check; Revit's CurveLoop.Create throws
        /// when a curve does not start where the previous one ends.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); l._curves.AddRange(curves); return l; }
        public static CurveLoop CreateViaCopy(CurveLoop original) => Create(original._curves.Select(c => c.Clone()).ToList());
        public static CurveLoop CreateViaTransform(CurveLoop loop, Transform transform) => Create(loop._curves.Select(c => c.CreateTransformed(transform)).ToList());
        public void Append(Curve curve) => _curves.Add(curve);
        public int NumberOfCurves() => _curves.Count;
        public void Transform(Transform transform) { for (int i = 0; i < _curves.Count; i++) _curves[i] = _curves[i].CreateTransformed(transform); }
        /// <summary>
        /// Uses the first tessellation point and the first later pair not colinear with it,
        /// checking no other points; an all-colinear loop gets a Z-normal plane at that point.
        /// Revit throws for a loop that is not planar.
        /// </summary>
        public Plane GetPlane()
        {
            var pts = _curves.SelectMany(c => c.Tessellate()).ToList();
            XYZ o = pts[0];
            for (int i = 1; i < pts.Count; i++)
                for (int j = i + 1; j < pts.Count; j++)
                {
                    XYZ n = (pts[i] - o).CrossProduct(pts[j] - o);
                    if (n.GetLength() > 1e-9) return Plane.CreateByThreePoints(o, pts[i], pts[j]);
                }
            return Plane.CreateByNormalAndOrigin(XYZ.BasisZ, o);
        }
        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _curves.GetEnumerator();
    }

    public class CurveArray : IEnumerable
    {
        internal readonly List<Curve> Items = new List<Curve>();
        public CurveArray() { }
        public void Append(Curve item) => Items.Add(item);
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public Curve get_Item(int index) => Items[index];
        public void Clear() => Items.Clear();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class CurveArrArray : IEnumerable
    {
        internal readonly List<CurveArray> Items = new List<CurveArray>();
        public void Append(CurveArray item) => Items.Add(item);
        public int Size => Items.Count;
        public CurveArray get_Item(int index) => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}

namespace Autodesk.Revit.DB
{
    public class Ellipse : Curve
    {
        private Ellipse(XYZ center, double rx, double ry, XYZ x, XYZ y, double start, double end)
        {
            Center = center; RadiusX = rx; RadiusY = ry; XDirection = x.Normalize(); YDirection = y.Normalize();
            Normal = XDirection.CrossProduct(YDirection).Normalize(); _start = start; _end = end;
        }
        public XYZ Center { get; }
        public double RadiusX { get; }
        public double RadiusY { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal { get; }

        public static Curve CreateCurve(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            if (xRadius <= 0 || yRadius <= 0) throw new Exceptions.ArgumentException("The radii must be positive.");
            if (Math.Abs(xAxis.Normalize().DotProduct(yAxis.Normalize())) > 1e-6) throw new Exceptions.ArgumentException("The axes must be perpendicular.");
            return new Ellipse(center, xRadius, yRadius, xAxis, yAxis, startParameter, endParameter);
        }

        public override double Length
        {
            get
            {
                var p = Tessellate(); double l = 0;
                for (int i = 0; i < p.Count - 1; i++) l += p[i].DistanceTo(p[i + 1]);
                return l;
            }
        }
        public override IList<XYZ> Tessellate() { var pts = new List<XYZ>(); int n = Math.Max(8, (int)Math.Ceiling(Math.Abs(_end - _start) / (Math.PI / 180) - 1e-9)); for (int i = 0; i <= n; i++) pts.Add(Evaluate((double)i / n, true)); return pts; }
        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double t = Param(parameter, normalized);
            return Center + XDirection * (RadiusX * Math.Cos(t)) + YDirection * (RadiusY * Math.Sin(t));
        }
        public override XYZ Tangent(double t) => (XDirection * (-RadiusX * Math.Sin(t)) + YDirection * (RadiusY * Math.Cos(t))).Normalize();
        public override Curve CreateTransformed(Transform t) => new Ellipse(t.OfPoint(Center), RadiusX * t.Scale, RadiusY * t.Scale, t.OfVector(XDirection), t.OfVector(YDirection), _start, _end);
        public override Curve CreateReversed() => new Ellipse(Center, RadiusX, RadiusY, XDirection, -YDirection, -_end, -_start);
        public override Curve Clone() => new Ellipse(Center, RadiusX, RadiusY, XDirection, YDirection, _start, _end);
    }

    /// <summary>A rational B-spline (clamped, uniform knots) through its control points.</summary>
    public class NurbSpline : Curve
    {
        private NurbSpline(IList<XYZ> ctrl, IList<double> weights, IList<double> knots, int degree)
        {
            CtrlPoints = ctrl.ToList(); Weights = weights.ToList(); Knots = knots.ToList(); Degree = degree;
            _start = Knots[Degree]; _end = Knots[Knots.Count - Degree - 1];
        }
        public IList<XYZ> CtrlPoints { get; }
        public IList<double> Weights { get; }
        public IList<double> Knots { get; }
        public int Degree { get; }

        public static Curve CreateCurve(IList<XYZ> controlPoints, IList<double> weights)
        {
            if (controlPoints == null || controlPoints.Count < 2 || weights == null || weights.Count != controlPoints.Count)
                throw new Exceptions.ArgumentException("The control points and weights do not match.");
            int degree = Math.Min(3, controlPoints.Count - 1);
            int n = controlPoints.Count;
            var knots = new List<double>();
            for (int i = 0; i <= degree; i++) knots.Add(0);
            for (int i = 1; i < n - degree; i++) knots.Add((double)i / (n - degree));
            for (int i = 0; i <= degree; i++) knots.Add(1);
            return new NurbSpline(controlPoints, weights, knots, degree);
        }

        /// <summary>
        /// Arguments pass through unchecked; Revit rejects a knot count other than control points
        /// plus degree plus one, and weights that do not match the control points.
        /// </summary>
        public static Curve CreateCurve(int degree, IList<double> knots, IList<XYZ> controlPoints, IList<double> weights) =>
            new NurbSpline(controlPoints, weights, knots, degree);

        public override IList<XYZ> Tessellate() { var pts = new List<XYZ>(); for (int i = 0; i <= 256; i++) pts.Add(Evaluate(i / 256.0, true)); return pts; }
        public override double Length { get { var p = Tessellate(); double l = 0; for (int i = 0; i < p.Count - 1; i++) l += p[i].DistanceTo(p[i + 1]); return l; } }

        public override XYZ Evaluate(double parameter, bool normalized)
        {
            double u = Math.Max(_start, Math.Min(_end, Param(parameter, normalized)));
            int n = CtrlPoints.Count - 1, p = Degree;
            int span = p;
            while (span < n && u >= Knots[span + 1]) span++;
            // de Boor on homogeneous points
            var d = new (XYZ pt, double w)[p + 1];
            for (int j = 0; j <= p; j++) { var c = CtrlPoints[span - p + j]; double w = Weights[span - p + j]; d[j] = (c * w, w); }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    int i = span - p + j;
                    double den = Knots[i + p - r + 1] - Knots[i];
                    double a = den < 1e-15 ? 0 : (u - Knots[i]) / den;
                    d[j] = (d[j - 1].pt * (1 - a) + d[j].pt * a, d[j - 1].w * (1 - a) + d[j].w * a);
                }
            return d[p].pt / d[p].w;
        }
        public override XYZ Tangent(double t) => (Evaluate(Math.Min(_end, t + 1e-6), false) - Evaluate(Math.Max(_start, t - 1e-6), false)).Normalize();
        public override Curve CreateTransformed(Transform t) => new NurbSpline(CtrlPoints.Select(t.OfPoint).ToList(), Weights, Knots, Degree);
        public override Curve CreateReversed() => new NurbSpline(CtrlPoints.Reverse().ToList(), Weights.Reverse().ToList(), Knots.Reverse().Select(k => 1 - k).ToList(), Degree);
        public override Curve Clone() => new NurbSpline(CtrlPoints, Weights, Knots, Degree);
    }

    public class CylindricalHelix : Curve
    {
        private CylindricalHelix() { }
        /// <summary>
        /// A placeholder that cannot be built from outside: every parameter evaluates to the
        /// origin, the tangent is always Z, and transform, reverse and clone return the same
        /// object; Revit's helix is a real curve made by CylindricalHelix.Create.
        /// </summary>
        public override XYZ Evaluate(double parameter, bool normalized) => XYZ.Zero;
        public override XYZ Tangent(double rawParameter) => XYZ.BasisZ;
        public override Curve CreateTransformed(Transform transform) => this;
        public override Curve CreateReversed() => this;
        public override Curve Clone() => this;
    }
}
