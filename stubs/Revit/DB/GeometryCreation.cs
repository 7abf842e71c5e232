// Revit API stand-in: GeometryCreationUtilities, BooleanOperationsUtils, SolidUtils, TessellatedShapeBuilder and DirectShape, building real faceted solids.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Frame
    {
        public Frame() : this(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ) { }
        public Frame(XYZ origin, XYZ basisX, XYZ basisY, XYZ basisZ) { Origin = origin; BasisX = basisX; BasisY = basisY; BasisZ = basisZ; }
        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }
        public bool IsOrthonormal() => BasisX.IsUnitLength() && BasisY.IsUnitLength() && BasisZ.IsUnitLength() &&
            Math.Abs(BasisX.DotProduct(BasisY)) < 1e-9 && Math.Abs(BasisY.DotProduct(BasisZ)) < 1e-9 && Math.Abs(BasisZ.DotProduct(BasisX)) < 1e-9;
        public bool IsRightHanded() => BasisX.CrossProduct(BasisY).DotProduct(BasisZ) > 0;
        public static bool CanDefineRevitGeometry(Frame frameOfReference) =>
            frameOfReference.IsOrthonormal() && frameOfReference.IsRightHanded() && frameOfReference.Origin.GetLength() < 1e6;
    }

    public class SolidOptions
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId) { MaterialId = materialId; GraphicsStyleId = graphicsStyleId; }
        public ElementId MaterialId { get; set; }
        public ElementId GraphicsStyleId { get; set; }
    }

    public static class GeometryCreationUtilities
    {
        private const int Segments = 360;

        private static List<List<XYZ>> Polys(IList<CurveLoop> loops) => loops.Select(MeshMath.Polygon).Where(p => p.Count >= 2).ToList();

        private static PlanarFace Cap(List<List<XYZ>> polys, List<CurveLoop> loops, XYZ normal)
        {
            XYZ apex = polys[0][0];
            var tris = polys.SelectMany(p => MeshMath.Fan(apex, p)).ToList();
            // orient the cap so its area vector follows the requested normal
            XYZ av = tris.Aggregate(XYZ.Zero, (s, t) => s + t.AreaVector);
            if (av.DotProduct(normal) < 0) tris = tris.Select(t => t.Flipped).ToList();
            return new PlanarFace(tris, loops, normal, apex) { IsCapFace = true };
        }

        private static bool IsCap(Face f) => f is PlanarFace pf && pf.IsCapFace;

        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) =>
            CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist, null);

        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions solidOptions)
        {
            if (profileLoops == null || profileLoops.Count == 0 || extrusionDist <= 0 || extrusionDir.IsZeroLength())
                throw new Exceptions.ArgumentException("The input profile or extrusion is not valid.");
            XYZ d = extrusionDir.Normalize();
            XYZ v = d * extrusionDist;
            var faces = new List<Face>();
            // orient outer loop (largest) counter-clockwise about d, the others clockwise
            var polys = Polys(profileLoops);
            int outer = polys.Select((p, i) => (Math.Abs(MeshMath.AreaVector(p).DotProduct(d)), i)).Max().Item2;
            var reversed = new bool[polys.Count];
            for (int i = 0; i < polys.Count; i++)
            {
                bool ccw = MeshMath.AreaVector(polys[i]).DotProduct(d) > 0;
                if ((i == outer) != ccw) { polys[i].Reverse(); reversed[i] = true; }
            }
            var mv = Transform.CreateTranslation(v);
            faces.Add(Cap(polys, profileLoops.Select(CurveLoop.CreateViaCopy).ToList(), -d));
            faces.Add(Cap(polys.Select(p => p.Select(x => x + v).ToList()).ToList(), profileLoops.Select(l => CurveLoop.CreateViaTransform(l, mv)).ToList(), d));
            for (int li = 0; li < profileLoops.Count; li++)
                foreach (Curve c in profileLoops[li])
                {
                    var pts = c.Tessellate().ToList();
                    if (reversed[li]) pts.Reverse();
                    var tris = new List<Tri>();
                    for (int i = 0; i < pts.Count - 1; i++)
                    {
                        XYZ a = pts[i], b = pts[i + 1];
                        tris.Add(new Tri(a, b, b + v)); tris.Add(new Tri(a, b + v, a + v));
                    }
                    var edges = CurveLoop.Create(new List<Curve> { c, Line.CreateBound(c.GetEndPoint(1), c.GetEndPoint(1) + v), c.CreateTransformed(mv).CreateReversed(), Line.CreateBound(c.GetEndPoint(0) + v, c.GetEndPoint(0)) });
                    faces.Add(c is Line l ? new PlanarFace(tris, new List<CurveLoop> { edges }, l.Direction.CrossProduct(d), l.GetEndPoint(0)) : c is Arc ar ? new CylindricalFace(tris, new List<CurveLoop> { edges }, ar.Center, d, ar.Radius) : new Face(tris, new List<CurveLoop> { edges }));
                }
            return Finish(faces, solidOptions);
        }

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle) =>
            CreateRevolvedGeometry(coordinateFrame, profileLoops, startAngle, endAngle, null);

        public static Solid CreateRevolvedGeometry(Frame coordinateFrame, IList<CurveLoop> profileLoops, double startAngle, double endAngle, SolidOptions solidOptions)
        {
            if (profileLoops == null || profileLoops.Count == 0 || endAngle <= startAngle)
                throw new Exceptions.ArgumentException("The input profile or angles are not valid.");
            XYZ axis = coordinateFrame.BasisZ.Normalize(), o = coordinateFrame.Origin;
            double sweep = endAngle - startAngle;
            int n = Math.Max(4, (int)Math.Ceiling(Segments * sweep / (2 * Math.PI)));
            Func<double, Transform> rot = a => Transform.CreateRotationAtPoint(axis, a, o);
            var faces = new List<Face>();
            var polys = Polys(profileLoops);
            foreach (var loop in profileLoops)
                foreach (Curve c in loop)
                {
                    var pts = c.Tessellate();
                    var tris = new List<Tri>();
                    for (int k = 0; k < n; k++)
                    {
                        var r0 = rot(startAngle + sweep * k / n); var r1 = rot(startAngle + sweep * (k + 1) / n);
                        for (int i = 0; i < pts.Count - 1; i++)
                        {
                            XYZ a0 = r0.OfPoint(pts[i]), b0 = r0.OfPoint(pts[i + 1]), a1 = r1.OfPoint(pts[i]), b1 = r1.OfPoint(pts[i + 1]);
                            tris.Add(new Tri(a0, b0, b1)); tris.Add(new Tri(a0, b1, a1));
                        }
                    }
                    faces.Add(new Face(tris.Where(t => !t.AreaVector.IsZeroLength()).ToList(), null));
                }
            if (sweep < 2 * Math.PI - 1e-9)
            {
                var rs = rot(startAngle); var re = rot(endAngle);
                faces.Add(Cap(polys.Select(p => p.Select(rs.OfPoint).ToList()).ToList(), profileLoops.Select(l => CurveLoop.CreateViaTransform(l, rs)).ToList(), XYZ.BasisZ));
                faces.Add(Cap(polys.Select(p => p.Select(re.OfPoint).ToList()).ToList(), profileLoops.Select(l => CurveLoop.CreateViaTransform(l, re)).ToList(), XYZ.BasisZ));
            }
            return Finish(faces, solidOptions);
        }

        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops) =>
            CreateSweptGeometry(sweepPath, pathAttachmentCrvIdx, pathAttachmentParam, profileLoops, null);

        /// <summary>
        /// The pathAttachmentCrvIdx and pathAttachmentParam arguments are ignored: the profile is
        /// moved along the path from where it already lies, each ring shifted by path[i] - path[0].
        /// Revit instead uses them to choose the curve and the parameter on it where the profile is
        /// attached to the path.
        /// </summary>
        public static Solid CreateSweptGeometry(CurveLoop sweepPath, int pathAttachmentCrvIdx, double pathAttachmentParam, IList<CurveLoop> profileLoops, SolidOptions solidOptions)
        {
            var path = new List<XYZ>();
            foreach (Curve c in sweepPath) { var t = c.Tessellate(); if (path.Count > 0) t = t.Skip(1).ToList(); path.AddRange(t); }
            if (path.Count < 2 || profileLoops == null || profileLoops.Count == 0) throw new Exceptions.ArgumentException("The sweep path or profile is not valid.");
            var polys = Polys(profileLoops);
            XYZ t0 = (path[1] - path[0]).Normalize();
            var rings = new List<List<List<XYZ>>>();
            for (int i = 0; i < path.Count; i++)
            {
                XYZ ti = i == 0 ? t0 : i == path.Count - 1 ? (path[i] - path[i - 1]).Normalize() : ((path[i] - path[i - 1]).Normalize() + (path[i + 1] - path[i]).Normalize()).Normalize();
                XYZ ax = t0.CrossProduct(ti);
                Transform r = ax.IsZeroLength() ? (t0.DotProduct(ti) > 0 ? Transform.Identity : Transform.CreateRotationAtPoint(Math.Abs(t0.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX, Math.PI, path[0]))
                    : Transform.CreateRotationAtPoint(ax, t0.AngleTo(ti), path[0]);
                var tr = Transform.CreateTranslation(path[i] - path[0]).Multiply(r);
                rings.Add(polys.Select(p => p.Select(tr.OfPoint).ToList()).ToList());
            }
            var faces = new List<Face>();
            for (int li = 0; li < polys.Count; li++)
            {
                var tris = new List<Tri>();
                for (int i = 0; i < rings.Count - 1; i++)
                {
                    var p0 = rings[i][li]; var p1 = rings[i + 1][li];
                    for (int k = 0; k < p0.Count; k++)
                    {
                        int k1 = (k + 1) % p0.Count;
                        tris.Add(new Tri(p0[k], p0[k1], p1[k1])); tris.Add(new Tri(p0[k], p1[k1], p1[k]));
                    }
                }
                faces.Add(new Face(tris, null));
            }
            if (!path[0].IsAlmostEqualTo(path[path.Count - 1]))
            {
                faces.Add(Cap(rings[0], null, XYZ.BasisZ));
                faces.Add(Cap(rings[rings.Count - 1], null, XYZ.BasisZ));
            }
            return Finish(faces, solidOptions);
        }

        public static Solid CreateLoftGeometry(IList<CurveLoop> profileLoops, SolidOptions solidOptions)
        {
            if (profileLoops == null || profileLoops.Count < 2) throw new Exceptions.ArgumentException("A loft needs at least two profiles.");
            const int n = 360;
            var sections = profileLoops.Select(l => MeshMath.Resample(MeshMath.Polygon(l), n)).ToList();
            // keep every section turning the same way as the first
            XYZ refAv = MeshMath.AreaVector(sections[0]);
            for (int i = 1; i < sections.Count; i++) if (MeshMath.AreaVector(sections[i]).DotProduct(refAv) < 0) { sections[i].Reverse(); sections[i] = MeshMath.Resample(sections[i], n); }
            var tris = new List<Tri>();
            for (int i = 0; i < sections.Count - 1; i++)
                for (int k = 0; k < n; k++)
                {
                    int k1 = (k + 1) % n;
                    XYZ a0 = sections[i][k], b0 = sections[i][k1], a1 = sections[i + 1][k], b1 = sections[i + 1][k1];
                    tris.Add(new Tri(a0, b0, b1)); tris.Add(new Tri(a0, b1, a1));
                }
            var faces = new List<Face> { new Face(tris, null) };
            faces.Add(Cap(new List<List<XYZ>> { sections[0] }, new List<CurveLoop> { CurveLoop.CreateViaCopy(profileLoops[0]) }, XYZ.BasisZ));
            faces.Add(Cap(new List<List<XYZ>> { sections[sections.Count - 1] }, new List<CurveLoop> { CurveLoop.CreateViaCopy(profileLoops[profileLoops.Count - 1]) }, XYZ.BasisZ));
            return Finish(faces, solidOptions);
        }

        /// <summary>Orients each cap against the side faces: a closed surface runs every shared edge once each way.</summary>
        private static Solid Finish(List<Face> faces, SolidOptions options, bool fixCaps = true)
        {
            var sideEdges = new HashSet<(long, long, long, long, long, long)>(faces.Where(f => !IsCap(f)).SelectMany(f => f.Tris)
                .SelectMany(t => new[] { MeshMath.Key(t.A, t.B), MeshMath.Key(t.B, t.C), MeshMath.Key(t.C, t.A) }));
            foreach (var cap in faces.Where(IsCap).ToList())
            {
                int same = 0, opposite = 0;
                foreach (var t in cap.Tris)
                    foreach (var e in new[] { (t.A, t.B), (t.B, t.C), (t.C, t.A) })
                    {
                        if (sideEdges.Contains(MeshMath.Key(e.Item1, e.Item2))) same++;
                        if (sideEdges.Contains(MeshMath.Key(e.Item2, e.Item1))) opposite++;
                    }
                if (same > opposite) cap.Tris = cap.Tris.Select(t => t.Flipped).ToList();
            }
            var s = Solid.Oriented(faces);
            if (options != null) foreach (var f in s.FaceList) f.MaterialElementId = options.MaterialId;
            return s;
        }
    }

    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform) => solid.Transformed(transform);
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>Keeps the part of the solid on the positive side of the plane, closing the cut with a planar face.</summary>
        public static void CutWithHalfSpaceModifyingOriginalSolid(Solid solid, Plane plane)
        {
            XYZ n = plane.Normal.Normalize();
            Func<XYZ, double> dist = p => (p - plane.Origin).DotProduct(n);
            var cutEdges = new List<(XYZ a, XYZ b)>();
            var kept = new List<Face>();
            foreach (var f in solid.FaceList)
            {
                var tris = new List<Tri>();
                foreach (var t in f.Tris)
                {
                    var poly = new List<XYZ>();
                    var onPlane = new List<bool>();
                    var v = new[] { t.A, t.B, t.C };
                    for (int i = 0; i < 3; i++)
                    {
                        XYZ a = v[i], b = v[(i + 1) % 3];
                        double da = dist(a), db = dist(b);
                        if (da >= 0) { poly.Add(a); onPlane.Add(Math.Abs(da) < 1e-12); }
                        if ((da >= 0) != (db >= 0))
                        {
                            poly.Add(a + (b - a) * (da / (da - db)));
                            onPlane.Add(true);
                        }
                    }
                    if (poly.Count < 3) continue;
                    for (int i = 1; i < poly.Count - 1; i++) tris.Add(new Tri(poly[0], poly[i], poly[i + 1]));
                    for (int i = 0; i < poly.Count; i++)
                        if (onPlane[i] && onPlane[(i + 1) % poly.Count] && !poly[i].IsAlmostEqualTo(poly[(i + 1) % poly.Count], 1e-12))
                            cutEdges.Add((poly[i], poly[(i + 1) % poly.Count]));
                }
                if (tris.Count == 0) continue;
                f.Tris = tris;
                f.Loops = null;
                kept.Add(f);
            }
            if (cutEdges.Count > 0)
            {
                XYZ apex = cutEdges[0].a;
                var capTris = cutEdges.Where(e => !e.a.IsAlmostEqualTo(apex) && !e.b.IsAlmostEqualTo(apex)).Select(e => new Tri(apex, e.b, e.a)).ToList();
                kept.Add(new PlanarFace(capTris, null, -n, apex));
            }
            solid.FaceList.Clear();
            solid.FaceList.AddRange(kept);
        }
    }

    public enum TessellatedShapeBuilderTarget { AnyGeometry = 0, Solid = 1, Mesh = 2 }
    public enum TessellatedShapeBuilderFallback { Mesh = 0, Abort = 1, Salvage = 2 }
    public enum TessellatedShapeBuilderOutcome { Nothing = 0, Mesh = 1, Solid = 2, SolidOrMesh = 3 }

    public class TessellatedFace
    {
        public TessellatedFace(IList<XYZ> loopVertices, ElementId materialId) { Loops = new List<IList<XYZ>> { loopVertices.ToList() }; MaterialId = materialId; }
        public TessellatedFace(IList<IList<XYZ>> loops, ElementId materialId) { Loops = loops.Select(l => (IList<XYZ>)l.ToList()).ToList(); MaterialId = materialId; }
        internal List<IList<XYZ>> Loops { get; }
        public ElementId MaterialId { get; set; }
    }

    public class TessellatedShapeBuilder
    {
        private readonly List<List<TessellatedFace>> _sets = new List<List<TessellatedFace>>();
        private List<TessellatedFace> _open;
        private TessellatedShapeBuilderResult _result;

        public TessellatedShapeBuilderTarget Target { get; set; } = TessellatedShapeBuilderTarget.Solid;
        public TessellatedShapeBuilderFallback Fallback { get; set; } = TessellatedShapeBuilderFallback.Mesh;
        /// <summary>
        /// Build never reads this property, so the built geometry gets no graphics style, unlike
        /// Revit, where it is applied to the objects the builder creates.
        /// </summary>
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// The isSolid argument is ignored, and each set is judged closed or open only by its
        /// boundary edges in Build, unlike Revit, where the flag says whether the face set is meant
        /// to enclose a volume.
        /// </summary>
        public void OpenConnectedFaceSet(bool isSolid) { _open = new List<TessellatedFace>(); }
        public void AddFace(TessellatedFace face)
        {
            if (_open == null) throw new Exceptions.InvalidOperationException("No face set is open.");
            _open.Add(face);
        }
        public void CloseConnectedFaceSet() { if (_open != null) _sets.Add(_open); _open = null; }
        public void Clear() { _sets.Clear(); _open = null; _result = null; }

        public void Build()
        {
            var objs = new List<GeometryObject>();
            var outcome = TessellatedShapeBuilderOutcome.Nothing;
            foreach (var set in _sets)
            {
                var faces = new List<Face>();
                foreach (var tf in set)
                {
                    var loops = tf.Loops.Where(l => l.Count >= 3).ToList();
                    if (loops.Count == 0) continue;
                    var tris = loops.SelectMany(l => MeshMath.Fan(loops[0][0], l)).ToList();
                    XYZ av = tris.Aggregate(XYZ.Zero, (s, t) => s + t.AreaVector);
                    var curveLoops = loops.Select(l => CurveLoop.Create(Enumerable.Range(0, l.Count).Where(i => !l[i].IsAlmostEqualTo(l[(i + 1) % l.Count]))
                        .Select(i => (Curve)Line.CreateBound(l[i], l[(i + 1) % l.Count])).ToList())).ToList();
                    faces.Add(new PlanarFace(tris, curveLoops, av, loops[0][0]) { MaterialElementId = tf.MaterialId });
                }
                if (faces.Count == 0) continue;
                var allTris = faces.SelectMany(f => f.Tris).ToList();
                bool closed = MeshMath.BoundaryLoops(allTris).Count == 0;
                if (closed && Target != TessellatedShapeBuilderTarget.Mesh)
                {
                    objs.Add(Solid.Oriented(faces));
                    outcome = outcome == TessellatedShapeBuilderOutcome.Mesh ? TessellatedShapeBuilderOutcome.SolidOrMesh : TessellatedShapeBuilderOutcome.Solid;
                }
                else if (Target == TessellatedShapeBuilderTarget.Mesh || Fallback != TessellatedShapeBuilderFallback.Abort)
                {
                    objs.Add(new Mesh(allTris));
                    outcome = outcome == TessellatedShapeBuilderOutcome.Solid ? TessellatedShapeBuilderOutcome.SolidOrMesh : TessellatedShapeBuilderOutcome.Mesh;
                }
            }
            _result = new TessellatedShapeBuilderResult(objs, outcome);
        }

        public TessellatedShapeBuilderResult GetBuildResult() => _result ?? throw new Exceptions.InvalidOperationException("Build has not been called.");
    }

    public class TessellatedShapeBuilderResult
    {
        private readonly List<GeometryObject> _objs;
        internal TessellatedShapeBuilderResult(List<GeometryObject> objs, TessellatedShapeBuilderOutcome outcome) { _objs = objs; Outcome = outcome; }
        public TessellatedShapeBuilderOutcome Outcome { get; }
        public IList<GeometryObject> GetGeometricalObjects() => _objs.ToList();
    }

    public enum DirectShapeTargetViewType { Default = 0, Plan = 1 }

    public class DirectShape : Element
    {
        private DirectShape(Document doc, BuiltInCategory cat) : base(doc, cat) { }

        public string ApplicationId { get; set; } = "";
        public string ApplicationDataId { get; set; } = "";

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            var bic = (BuiltInCategory)categoryId.Value;
            if (!IsValidCategoryId(categoryId, document)) throw new Exceptions.ArgumentException("The category is not valid for a DirectShape.\r\nParameter name: categoryId");
            return new DirectShape(document, bic);
        }

        public static bool IsValidCategoryId(ElementId categoryId, Document document)
        {
            var bic = (BuiltInCategory)categoryId.Value;
            if (!Enum.IsDefined(typeof(BuiltInCategory), bic) || bic == BuiltInCategory.INVALID) return false;
            var cat = document.Settings.Categories.get_Item(bic);
            return cat.CategoryType == CategoryType.Model && bic != BuiltInCategory.OST_Materials && bic != BuiltInCategory.OST_RebarShape;
        }

        public void SetShape(IList<GeometryObject> shape) => SetShape(shape, DirectShapeTargetViewType.Default);
        /// <summary>
        /// The viewType argument is ignored and the geometry is stored without any check of whether
        /// it suits a DirectShape, unlike Revit, which uses Plan to target plan views and rejects
        /// shapes it cannot accept.
        /// </summary>
        public void SetShape(IList<GeometryObject> shape, DirectShapeTargetViewType viewType)
        {
            Document.CheckModifiable();
            GeometryObjects.Clear();
            GeometryObjects.AddRange(shape);
        }
    }
}
