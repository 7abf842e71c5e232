// Revit API stand-in: solids, faces, meshes, geometry elements/instances and references, as triangle meshes with real volume maths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>Stand-in: one oriented triangle of a face or mesh.</summary>
    internal struct Tri
    {
        public XYZ A, B, C;
        public Tri(XYZ a, XYZ b, XYZ c) { A = a; B = b; C = c; }
        public XYZ AreaVector => (B - A).CrossProduct(C - A) * 0.5;
        public Tri Transformed(Transform t) => new Tri(t.OfPoint(A), t.OfPoint(B), t.OfPoint(C));
        public Tri Flipped => new Tri(A, C, B);
    }

    internal static class MeshMath
    {
        /// <summary>Oriented fan over a closed polygon's edges; exact signed area/volume even for concave loops and holes.</summary>
        internal static IEnumerable<Tri> Fan(XYZ apex, IList<XYZ> poly)
        {
            for (int i = 0; i < poly.Count; i++)
            {
                XYZ a = poly[i], b = poly[(i + 1) % poly.Count];
                if (a.IsAlmostEqualTo(apex) || b.IsAlmostEqualTo(apex)) continue;
                yield return new Tri(apex, a, b);
            }
        }

        internal static List<XYZ> Polygon(CurveLoop loop)
        {
            var pts = new List<XYZ>();
            foreach (Curve c in loop)
            {
                var t = c.Tessellate();
                for (int i = 0; i < t.Count - 1; i++) pts.Add(t[i]);
            }
            return pts;
        }

        internal static XYZ AreaVector(IList<XYZ> poly)
        {
            XYZ s = XYZ.Zero;
            for (int i = 0; i < poly.Count; i++) s = s + poly[i].CrossProduct(poly[(i + 1) % poly.Count]);
            return s * 0.5;
        }

        internal static double Volume(IEnumerable<Tri> tris) => tris.Sum(t => t.A.DotProduct(t.B.CrossProduct(t.C))) / 6.0;

        internal static List<XYZ> Resample(IList<XYZ> poly, int n)
        {
            var closed = poly.Concat(new[] { poly[0] }).ToList();
            var cum = new List<double> { 0 };
            for (int i = 1; i < closed.Count; i++) cum.Add(cum[i - 1] + closed[i].DistanceTo(closed[i - 1]));
            double total = cum[cum.Count - 1];
            var res = new List<XYZ>();
            int seg = 1;
            for (int k = 0; k < n; k++)
            {
                double s = total * k / n;
                while (seg < cum.Count - 1 && cum[seg] < s) seg++;
                double l = cum[seg] - cum[seg - 1];
                double f = l < 1e-12 ? 0 : (s - cum[seg - 1]) / l;
                res.Add(closed[seg - 1] + (closed[seg] - closed[seg - 1]) * f);
            }
            return res;
        }

        internal static long R(double v) => (long)Math.Round(v * 1e6);
        internal static (long, long, long, long, long, long) Key(XYZ a, XYZ b) => (R(a.X), R(a.Y), R(a.Z), R(b.X), R(b.Y), R(b.Z));

        internal static List<CurveLoop> BoundaryLoops(IList<Tri> tris)
        {
            // directed edges that are not cancelled by an opposite edge form the boundary
            var count = new Dictionary<(long, long, long, long, long, long), int>();
            var pts = new Dictionary<(long, long, long, long, long, long), (XYZ, XYZ)>();
            foreach (var t in tris)
                foreach (var e in new[] { (t.A, t.B), (t.B, t.C), (t.C, t.A) })
                {
                    var k = Key(e.Item1, e.Item2);
                    if (k.Item1 == k.Item4 && k.Item2 == k.Item5 && k.Item3 == k.Item6) continue;
                    var rk = Key(e.Item2, e.Item1);
                    if (count.TryGetValue(rk, out int c) && c > 0) { count[rk] = c - 1; continue; }
                    count[k] = (count.TryGetValue(k, out int c2) ? c2 : 0) + 1;
                    pts[k] = e;
                }
            var next = new Dictionary<(long, long, long), List<(XYZ a, XYZ b)>>();
            foreach (var kv in count.Where(kv => kv.Value > 0))
            {
                var e = pts[kv.Key];
                var start = (kv.Key.Item1, kv.Key.Item2, kv.Key.Item3);
                if (!next.TryGetValue(start, out var l)) next[start] = l = new List<(XYZ, XYZ)>();
                for (int i = 0; i < kv.Value; i++) l.Add(e);
            }
            var loops = new List<CurveLoop>();
            while (next.Count > 0)
            {
                var first = next.First();
                var cur = first.Value[0];
                var loop = new CurveLoop();
                var startKey = first.Key;
                while (true)
                {
                    var k0 = (R(cur.a.X), R(cur.a.Y), R(cur.a.Z));
                    var l = next[k0]; l.Remove(cur); if (l.Count == 0) next.Remove(k0);
                    loop.Append(Line.CreateBound(cur.a, cur.b));
                    var k1 = (R(cur.b.X), R(cur.b.Y), R(cur.b.Z));
                    if (k1 == startKey || !next.TryGetValue(k1, out var nl)) break;
                    cur = nl[0];
                }
                loops.Add(loop);
            }
            return loops;
        }
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public View View { get; set; }
    }

    public enum GeometryType { Unknown = 0 }

    public class Reference
    {
        internal Reference(Element element) { ElementId = element?.Id ?? ElementId.InvalidElementId; }
        internal Reference(ElementId id) { ElementId = id; }
        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; internal set; }
        internal GeometryObject GeometryObject { get; set; }
    }

    public class Face : GeometryObject
    {
        internal List<Tri> Tris;
        internal List<CurveLoop> Loops;

        internal Face(List<Tri> tris, List<CurveLoop> loops) { Tris = tris; Loops = loops; Reference = new Reference(ElementId.InvalidElementId) { GeometryObject = this }; }

        public Reference Reference { get; internal set; }
        public double Area => Tris.Sum(t => t.AreaVector.GetLength());
        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;

        public IList<CurveLoop> GetEdgesAsCurveLoops() => (Loops ?? MeshMath.BoundaryLoops(Tris)).Select(CurveLoop.CreateViaCopy).ToList();
        public Mesh Triangulate() => new Mesh(Tris);
        /// <summary>
        /// The levelOfDetail argument is ignored and the same triangles as the parameterless
        /// overload come back, unlike Revit, where the value from 0 to 1 sets how finely the face
        /// is tessellated.
        /// </summary>
        public Mesh Triangulate(double levelOfDetail) => new Mesh(Tris);

        internal XYZ Normal()
        {
            XYZ s = XYZ.Zero;
            foreach (var t in Tris) s = s + t.AreaVector;
            return s.Normalize();
        }


        /// <summary>
        /// For each triangle this drops a perpendicular onto that triangle's whole plane and keeps
        /// the nearest foot, without checking that the foot lies inside the triangle, so the result
        /// can fall outside the face, unlike Revit, which projects onto the face itself.
        /// </summary>
        public IntersectionResult Project(XYZ point)
        {
            IntersectionResult best = null;
            foreach (var t in Tris)
            {
                XYZ n = t.AreaVector.Normalize();
                XYZ p = point - n * (point - t.A).DotProduct(n);
                double d = point.DistanceTo(p);
                if (best == null || d < best.Distance) best = new IntersectionResult { XYZPoint = p, Distance = d };
            }
            return best;
        }

        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out IntersectionResultArray _);
        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = new IntersectionResultArray();
            var pts = curve.Tessellate();
            for (int i = 0; i < pts.Count - 1; i++)
                foreach (var t in Tris)
                {
                    XYZ n = t.AreaVector;
                    double d0 = (pts[i] - t.A).DotProduct(n), d1 = (pts[i + 1] - t.A).DotProduct(n);
                    if (d0 * d1 > 0 || Math.Abs(d0 - d1) < 1e-15) continue;
                    XYZ p = pts[i] + (pts[i + 1] - pts[i]) * (d0 / (d0 - d1));
                    double a1 = (t.B - t.A).CrossProduct(p - t.A).DotProduct(n), a2 = (t.C - t.B).CrossProduct(p - t.B).DotProduct(n), a3 = (t.A - t.C).CrossProduct(p - t.C).DotProduct(n);
                    if ((a1 >= -1e-12 && a2 >= -1e-12 && a3 >= -1e-12) || (a1 <= 1e-12 && a2 <= 1e-12 && a3 <= 1e-12))
                        if (!results.Items.Any(r => r.XYZPoint.IsAlmostEqualTo(p, 1e-7))) results.Items.Add(new IntersectionResult { XYZPoint = p });
                }
            return results.Size > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        internal virtual Face Transformed(Transform t) => new Face(Tris.Select(x => x.Transformed(t)).ToList(), Loops?.Select(l => CurveLoop.CreateViaTransform(l, t)).ToList());
    }

    public class PlanarFace : Face
    {
        internal PlanarFace(List<Tri> tris, List<CurveLoop> loops, XYZ normal, XYZ origin) : base(tris, loops)
        {
            FaceNormal = normal.Normalize(); Origin = origin;
        }
        public XYZ FaceNormal { get; }
        internal bool IsCapFace;
        public XYZ Origin { get; }
        internal override Face Transformed(Transform t) =>
            new PlanarFace(Tris.Select(x => x.Transformed(t)).ToList(), Loops?.Select(l => CurveLoop.CreateViaTransform(l, t)).ToList(), t.OfVector(FaceNormal), t.OfPoint(Origin));
    }

    public class CylindricalFace : Face
    {
        internal CylindricalFace(List<Tri> tris, List<CurveLoop> loops, XYZ origin, XYZ axis, double radius) : base(tris, loops) { Origin = origin; Axis = axis; Radius = new XYZ(radius, radius, 0); }
        public XYZ Origin { get; }
        public XYZ Axis { get; }
        internal XYZ Radius { get; }
        internal override Face Transformed(Transform t) => new CylindricalFace(Tris.Select(x => x.Transformed(t)).ToList(), Loops?.Select(l => CurveLoop.CreateViaTransform(l, t)).ToList(), t.OfPoint(Origin), t.OfVector(Axis), Radius.X);
    }

    public class SolidCurveIntersectionOptions
    {
    }

    public class SolidCurveIntersection
    {
        internal readonly List<Curve> Segments = new List<Curve>();
        public int SegmentCount => Segments.Count;
        public Curve GetCurveSegment(int index) => Segments[index];
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> Items = new List<Face>();
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public Face get_Item(int index) => Items[index];
        public void Append(Face item) => Items.Add(item);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        internal readonly List<Face> FaceList;
        internal Solid(IEnumerable<Face> faces) { FaceList = faces.ToList(); }

        internal IEnumerable<Tri> AllTris => FaceList.SelectMany(f => f.Tris);
        public FaceArray Faces { get { var a = new FaceArray(); foreach (var f in FaceList) a.Append(f); return a; } }
        public double Volume => MeshMath.Volume(AllTris);

        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            // the parameters where the curve crosses the boundary, paired into inside segments
            var pts = curve.Tessellate();
            var hits = new List<double>();
            double len0 = 0;
            for (int i = 0; i < pts.Count - 1; i++)
            {
                XYZ a = pts[i], b = pts[i + 1];
                double seg = a.DistanceTo(b);
                foreach (var t in AllTris)
                {
                    XYZ n = t.AreaVector;
                    double da = (a - t.A).DotProduct(n), db = (b - t.A).DotProduct(n);
                    if (da * db > 0 || Math.Abs(da - db) < 1e-15) continue;
                    double f = da / (da - db);
                    XYZ p = a + (b - a) * f;
                    double w1 = (t.B - t.A).CrossProduct(p - t.A).DotProduct(n), w2 = (t.C - t.B).CrossProduct(p - t.B).DotProduct(n), w3 = (t.A - t.C).CrossProduct(p - t.C).DotProduct(n);
                    if (w1 >= -1e-12 && w2 >= -1e-12 && w3 >= -1e-12)
                    {
                        double s = len0 + seg * f;
                        if (!hits.Any(h => Math.Abs(h - s) < 1e-7)) hits.Add(s);
                    }
                }
                len0 += seg;
            }
            hits.Sort();
            var res = new SolidCurveIntersection();
            Func<double, XYZ> at = s =>
            {
                double acc = 0;
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    double seg = pts[i].DistanceTo(pts[i + 1]);
                    if (acc + seg >= s - 1e-12) return pts[i] + (pts[i + 1] - pts[i]) * ((s - acc) / seg);
                    acc += seg;
                }
                return pts[pts.Count - 1];
            };
            bool startInside = IsInside(pts[0]);
            var bounds = new List<double>();
            if (startInside) bounds.Add(0);
            bounds.AddRange(hits);
            if (bounds.Count % 2 == 1) bounds.Add(len0);
            for (int i = 0; i + 1 < bounds.Count; i += 2)
                if (bounds[i + 1] - bounds[i] > 1e-9) res.Segments.Add(Line.CreateBound(at(bounds[i]), at(bounds[i + 1])));
            return res;
        }

        private bool IsInside(XYZ p)
        {
            // parity of crossings of a ray in an oblique direction
            XYZ d = new XYZ(0.5773, 0.5774, 0.5775);
            int n = 0;
            foreach (var t in AllTris)
            {
                XYZ e1 = t.B - t.A, e2 = t.C - t.A, h = d.CrossProduct(e2);
                double a = e1.DotProduct(h);
                if (Math.Abs(a) < 1e-15) continue;
                XYZ s = p - t.A;
                double u = s.DotProduct(h) / a;
                if (u < 0 || u > 1) continue;
                XYZ q = s.CrossProduct(e1);
                double v = d.DotProduct(q) / a;
                if (v < 0 || u + v > 1) continue;
                if (e2.DotProduct(q) / a > 1e-12) n++;
            }
            return n % 2 == 1;
        }

        internal Solid Transformed(Transform t) => new Solid(FaceList.Select(f => f.Transformed(t)));

        /// <summary>Faces oriented so the enclosed volume is positive.</summary>
        internal static Solid Oriented(List<Face> faces)
        {
            var s = new Solid(faces);
            if (s.Volume < 0)
                foreach (var f in faces) f.Tris = f.Tris.Select(t => t.Flipped).ToList();
            foreach (var f in faces.OfType<PlanarFace>().ToList())
            {
                XYZ n = f.Normal();
                if (!n.IsZeroLength() && n.DotProduct(f.FaceNormal) < 0)
                {
                    int i = faces.IndexOf(f);
                    faces[i] = new PlanarFace(f.Tris, f.Loops, n, f.Origin) { MaterialElementId = f.MaterialElementId };
                }
            }
            return new Solid(faces);
        }
    }

    public class Mesh : GeometryObject
    {
        private readonly List<Tri> _tris;
        internal Mesh(IEnumerable<Tri> tris) { _tris = tris.ToList(); }
        public int NumTriangles => _tris.Count;
        public MeshTriangle get_Triangle(int idx) => new MeshTriangle(_tris[idx]);
        public ElementId MaterialElementId { get; internal set; } = ElementId.InvalidElementId;
        internal IEnumerable<Tri> Tris => _tris;

        private class XYZComparer : IEqualityComparer<XYZ>
        {
            public bool Equals(XYZ a, XYZ b) => a.IsAlmostEqualTo(b);
            public int GetHashCode(XYZ p) => 0;
        }
    }

    public class MeshTriangle
    {
        private readonly Tri _t;
        internal MeshTriangle(Tri t) { _t = t; }
        public XYZ get_Vertex(int idx) => idx == 0 ? _t.A : idx == 1 ? _t.B : _t.C;
        /// <summary>
        /// The index returned is just the argument (0, 1 or 2), unlike Revit, where it is the
        /// position of that vertex in the mesh's shared vertex list.
        /// </summary>
        public uint get_Index(int idx) => (uint)idx;
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objs;
        internal GeometryElement(IEnumerable<GeometryObject> objs) { _objs = objs.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => _objs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _objs.GetEnumerator();
        public GeometryElement GetTransformed(Transform transform) => new GeometryElement(_objs.Select(o => TransformObject(o, transform)));

        internal static IEnumerable<XYZ> PointsOf(GeometryObject g)
        {
            switch (g)
            {
                case Solid s: return s.AllTris.SelectMany(t => new[] { t.A, t.B, t.C });
                case Mesh m: return m.Tris.SelectMany(t => new[] { t.A, t.B, t.C });
                case Curve c: return c.Tessellate();
                case Face f: return f.Tris.SelectMany(t => new[] { t.A, t.B, t.C });
                case GeometryInstance gi: return gi.GetInstanceGeometry().SelectMany(PointsOf);
                case GeometryElement ge: return ge.SelectMany(PointsOf);
                case Point p: return new[] { p.Coord };
                default: return Enumerable.Empty<XYZ>();
            }
        }

        internal static GeometryObject TransformObject(GeometryObject g, Transform t)
        {
            switch (g)
            {
                case Solid s: return s.Transformed(t);
                case Mesh m: return new Mesh(m.Tris.Select(x => x.Transformed(t)));
                case Curve c: return c.CreateTransformed(t);
                case Face f: return f.Transformed(t);
                case GeometryInstance gi: return new GeometryInstance(gi.Symbol, gi.SymbolGeometryList, t.Multiply(gi.Transform));
                case GeometryElement ge: return ge.GetTransformed(t);
                case Point p: return Point.Create(t.OfPoint(p.Coord));
                default: return g;
            }
        }
    }

    public class GeometryInstance : GeometryObject
    {
        internal readonly List<GeometryObject> SymbolGeometryList;
        internal GeometryInstance(Element symbol, IEnumerable<GeometryObject> symbolGeometry, Transform transform)
        { Symbol = symbol; SymbolGeometryList = symbolGeometry.ToList(); Transform = transform; }
        public Element Symbol { get; }
        public Transform Transform { get; }
        public GeometryElement SymbolGeometry => new GeometryElement(SymbolGeometryList);
        public GeometryElement GetInstanceGeometry() => new GeometryElement(SymbolGeometryList).GetTransformed(Transform);
    }

    public class Point : GeometryObject
    {
        private Point(XYZ c) { Coord = c; }
        public XYZ Coord { get; }
        public static Point Create(XYZ coord) => new Point(coord);
    }
}
