// Revit API stand-in: roofs, ceilings, openings, trusses, rebar, pipe settings and utilities (plumbing caps, formulas, labels, ray casting).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates further Revit classes, from roof and ceiling hosts to trusses and a colour dialog.
    /// ReferenceIntersector tests a ray against the triangles of each non-type, non-view element
    /// that passes its filter. Elements without geometry are tested against their bounding box,
    /// grown by half the diameter for MEP curves. Hits are sorted by distance. FormulaManager uses
    /// a recursive-descent parser whose trigonometric functions work in degrees; any other name is
    /// read from the family's current type. A colour pick is taken from a queued input instead of a
    /// dialog.
    /// </summary>
    public abstract class RoofBase : HostObject { }
    public class FootPrintRoof : RoofBase
    {
        internal readonly List<ModelCurveArray> Profiles = new List<ModelCurveArray>();
        public ModelCurveArrArray GetProfiles() { var a = new ModelCurveArrArray(); foreach (var p in Profiles) a.Append(p); return a; }
    }
    public class ExtrusionRoof : RoofBase
    {
        internal readonly ModelCurveArray Profile = new ModelCurveArray();
        public ModelCurveArray GetProfile() => Profile;
    }
    public class Ceiling : HostObject { }
    public class Opening : Element { }

    public class ModelCurveArray : IEnumerable
    {
        internal readonly List<ModelCurve> Items = new List<ModelCurve>();
        public void Append(ModelCurve item) => Items.Add(item);
        public int Size => Items.Count;
        public ModelCurve get_Item(int index) => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class ModelCurveArrArray : IEnumerable
    {
        internal readonly List<ModelCurveArray> Items = new List<ModelCurveArray>();
        public void Append(ModelCurveArray item) => Items.Add(item);
        public int Size => Items.Count;
        public ModelCurveArray get_Item(int index) => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public enum FindReferenceTarget { Element = 0, Mesh = 1, Edge = 2, Curve = 3, Face = 4, All = 5 }

    public class ReferenceWithContext
    {
        internal ReferenceWithContext(Reference r, double proximity) { _r = r; Proximity = proximity; }
        private readonly Reference _r;
        public double Proximity { get; }
        public Reference GetReference() => _r;
    }

    /// <summary>Casts rays against the triangles of the elements passing the filter (bounding boxes where an element has no geometry).</summary>
    public class ReferenceIntersector
    {
        private readonly ElementFilter _filter;
        private readonly View3D _view;
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget targetType, View3D view3d) { _filter = filter; TargetType = targetType; _view = view3d ?? throw new Exceptions.ArgumentException("The view is null."); }
        public FindReferenceTarget TargetType { get; set; }

        /// <summary>
        /// TargetType is never read here, so every triangle hit comes back as a plain element
        /// reference whatever target is set, unlike Revit, which returns references of the chosen
        /// kind (faces, edges and so on).
        /// </summary>
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var res = new List<ReferenceWithContext>();
            XYZ d = direction.Normalize();
            foreach (var e in _view.Document.Elements.Where(e => !(e is ElementType) && !(e is View) && _filter.PassesElement(e)))
            {
                var tris = GeometryElement.PointsOf(e.get_Geometry(new Options())).Any() ? TrisOf(e.get_Geometry(new Options())).ToList() : BoxTris(e.get_BoundingBox(null), e);
                foreach (var t in tris)
                {
                    double? hit = Ray(origin, d, t);
                    if (hit.HasValue) res.Add(new ReferenceWithContext(new Reference(e) { GlobalPoint = origin + d * hit.Value }, hit.Value));
                }
            }
            return res.OrderBy(r => r.Proximity).ToList();
        }

        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();

        private static IEnumerable<Tri> TrisOf(GeometryObject g)
        {
            switch (g)
            {
                case Solid s: return s.AllTris;
                case Mesh m: return m.Tris;
                case GeometryInstance gi: return gi.GetInstanceGeometry().SelectMany(TrisOf);
                case GeometryElement ge: return ge.SelectMany(TrisOf);
                default: return Enumerable.Empty<Tri>();
            }
        }

        private static List<Tri> BoxTris(BoundingBoxXYZ bb, Element e)
        {
            var tris = new List<Tri>();
            if (bb == null) return tris;
            double r = e is MEPCurve m ? m.Diameter / 2 : 0;
            XYZ a = bb.Min - new XYZ(r, r, r), b = bb.Max + new XYZ(r, r, r);
            var c = new[] { new XYZ(a.X, a.Y, a.Z), new XYZ(b.X, a.Y, a.Z), new XYZ(b.X, b.Y, a.Z), new XYZ(a.X, b.Y, a.Z), new XYZ(a.X, a.Y, b.Z), new XYZ(b.X, a.Y, b.Z), new XYZ(b.X, b.Y, b.Z), new XYZ(a.X, b.Y, b.Z) };
            int[][] q = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
            foreach (var f in q) { tris.Add(new Tri(c[f[0]], c[f[1]], c[f[2]])); tris.Add(new Tri(c[f[0]], c[f[2]], c[f[3]])); }
            return tris;
        }

        private static double? Ray(XYZ o, XYZ d, Tri t)
        {
            XYZ e1 = t.B - t.A, e2 = t.C - t.A, h = d.CrossProduct(e2);
            double a = e1.DotProduct(h);
            if (Math.Abs(a) < 1e-15) return null;
            XYZ s = o - t.A;
            double u = s.DotProduct(h) / a;
            if (u < 0 || u > 1) return null;
            XYZ q = s.CrossProduct(e1);
            double v = d.DotProduct(q) / a;
            if (v < 0 || u + v > 1) return null;
            double dist = e2.DotProduct(q) / a;
            return dist >= 0 ? dist : (double?)null;
        }
    }

    /// <summary>Evaluates and checks family formulas over the current type's parameter values.</summary>
    public static class FormulaManager
    {
        private static readonly string[] Functions = { "sin", "cos", "tan", "asin", "acos", "atan", "sqrt", "abs", "round", "roundup", "rounddown", "exp", "ln", "log", "pi", "if", "and", "or", "not" };
        public static IList<string> GetFunctions() => Functions.ToList();

        /// <summary>
        /// parameterId is ignored here, so the formula is checked only for syntax and known names,
        /// not against the parameter it would drive.
        /// </summary>
        public static string Validate(ElementId parameterId, Document familyDocument, string formula)
        {
            try { new Parser(formula, familyDocument).Run(); return ""; }
            catch (Exception ex) { return ex.Message; }
        }

        public static string Evaluate(ElementId parameterId, Document familyDocument, string formula)
        {
            double v = new Parser(formula, familyDocument).Run();
            return v.ToString(CultureInfo.InvariantCulture);
        }

        private class Parser
        {
            private readonly string _s; private int _i; private readonly Document _doc;
            public Parser(string s, Document doc) { _s = s ?? ""; _doc = doc; }
            public double Run() { double v = Cmp(); Skip(); if (_i < _s.Length) throw new Exceptions.ArgumentException("Unexpected '" + _s[_i] + "' in formula."); return v; }
            private void Skip() { while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++; }
            private bool Eat(char c) { Skip(); if (_i < _s.Length && _s[_i] == c) { _i++; return true; } return false; }
            private double Cmp() { double a = Add(); if (Eat('=')) return a == Add() ? 1 : 0; if (Eat('<')) return a < Add() ? 1 : 0; if (Eat('>')) return a > Add() ? 1 : 0; return a; }
            private double Add() { double a = Mul(); while (true) { if (Eat('+')) a += Mul(); else if (Eat('-')) a -= Mul(); else return a; } }
            private double Mul() { double a = Pow(); while (true) { if (Eat('*')) a *= Pow(); else if (Eat('/')) a /= Pow(); else return a; } }
            private double Pow() { double a = Unary(); return Eat('^') ? Math.Pow(a, Pow()) : a; }
            private double Unary() => Eat('-') ? -Unary() : Atom();
            private double Atom()
            {
                Skip();
                if (Eat('(')) { double v = Cmp(); if (!Eat(')')) throw new Exceptions.ArgumentException("Missing ')' in formula."); return v; }
                int st = _i;
                if (_i < _s.Length && (char.IsDigit(_s[_i]) || _s[_i] == '.'))
                {
                    while (_i < _s.Length && (char.IsDigit(_s[_i]) || _s[_i] == '.')) _i++;
                    return double.Parse(_s.Substring(st, _i - st), CultureInfo.InvariantCulture);
                }
                while (_i < _s.Length && (char.IsLetterOrDigit(_s[_i]) || _s[_i] == '_' || (_s[_i] == ' ' && _i + 1 < _s.Length && char.IsLetterOrDigit(_s[_i + 1])))) _i++;
                string name = _s.Substring(st, _i - st).Trim();
                if (name.Length == 0) throw new Exceptions.ArgumentException("Formula is not valid.");
                if (name == "pi") { Eat('('); Eat(')'); return Math.PI; }
                if (Functions.Contains(name.ToLowerInvariant()) && Eat('('))
                {
                    var args = new List<double> { Cmp() };
                    while (Eat(',')) args.Add(Cmp());
                    if (!Eat(')')) throw new Exceptions.ArgumentException("Missing ')' in formula.");
                    switch (name.ToLowerInvariant())
                    {
                        case "sin": return Math.Sin(args[0] * Math.PI / 180); case "cos": return Math.Cos(args[0] * Math.PI / 180); case "tan": return Math.Tan(args[0] * Math.PI / 180);
                        case "asin": return Math.Asin(args[0]) * 180 / Math.PI; case "acos": return Math.Acos(args[0]) * 180 / Math.PI; case "atan": return Math.Atan(args[0]) * 180 / Math.PI;
                        case "sqrt": return Math.Sqrt(args[0]); case "abs": return Math.Abs(args[0]); case "round": return Math.Round(args[0], MidpointRounding.AwayFromZero);
                        case "roundup": return Math.Ceiling(args[0]); case "rounddown": return Math.Floor(args[0]); case "exp": return Math.Exp(args[0]);
                        case "ln": return Math.Log(args[0]); case "log": return Math.Log10(args[0]);
                        case "if": return args[0] != 0 ? args[1] : args[2]; case "and": return args.All(a => a != 0) ? 1 : 0; case "or": return args.Any(a => a != 0) ? 1 : 0; case "not": return args[0] == 0 ? 1 : 0;
                    }
                }
                var fm = _doc?.FamilyManager;
                var p = fm?.get_Parameter(name) ?? throw new Exceptions.ArgumentException("Unknown parameter '" + name + "' in formula.");
                return fm.CurrentType?.AsDouble(p) ?? fm.CurrentType?.AsInteger(p) ?? 0;
            }
        }
    }

    public static class LabelUtils
    {
        /// <summary>
        /// Only three units get a label here; any other unit gives "", unlike Revit, which has a
        /// label for every unit.
        /// </summary>
        public static string GetLabelForUnit(ForgeTypeId unitTypeId) =>
            unitTypeId.TypeId.Contains(":feet") ? "Feet" : unitTypeId.TypeId.Contains(":degrees") ? "Degrees" : unitTypeId.TypeId.Contains(":millimeters") ? "Millimeters" : "";
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeSettings : Element
    {
        private PipeSettings(Document doc) : base(doc, BuiltInCategory.INVALID) { }
        public static PipeSettings GetPipeSettings(Document document)
        {
            var s = document.Elements.OfType<PipeSettings>().FirstOrDefault();
            if (s != null) return s;
            bool open = document.OpenTransactions == 0;
            if (open) document.OpenTransactions++;
            try { return new PipeSettings(document); }
            finally { if (open) document.OpenTransactions--; }
        }
    }

    public static class PlumbingUtils
    {
        /// <summary>Puts a cap of the given type on each unconnected end of the pipe.</summary>
        public static bool PlaceCapOnOpenEnds(Document document, ElementId elemId, ElementId typeId)
        {
            document.CheckModifiable();
            var pipe = document.GetElement(elemId) as MEPCurve ?? throw new Exceptions.ArgumentException("The element is not a pipe.");
            var symbol = document.GetElement(typeId) as FamilySymbol ?? throw new Exceptions.ArgumentException("The type is not a cap family type.");
            bool any = false;
            foreach (var c in pipe.ConnectorManager.List.Where(c => !c.IsConnected).ToList())
            {
                if (!symbol.IsActive) symbol.Activate();
                var cap = new FamilyInstance(document, symbol, new LocationPoint(c.Origin), document.GetElement(pipe.LevelId) as Level, null, Structure.StructuralType.NonStructural);
                cap.MEPModel.ConnectorManager.Add(c.Origin, -c.Outward, c.Radius).ConnectTo(c);
                any = true;
            }
            return any;
        }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public class Truss : Element
    {
        internal readonly List<ElementId> MemberIds = new List<ElementId>();
        public ICollection<ElementId> Members => MemberIds.ToList();
        public CurveArray Curves { get { var a = new CurveArray(); foreach (var id in MemberIds) if (Document.GetElement(id)?.Location is LocationCurve lc) a.Append(lc.Curve); return a; } }
        public ElementType TrussType => Document.GetElement(GetTypeId()) as ElementType;
    }
    public class Rebar : Element { }
    public class WallFoundationType : ElementType { }
}

namespace Autodesk.Revit.UI
{
    public enum ItemSelectionDialogResult { Canceled = 0, Confirmed = 1 }

    /// <summary>Answers from RevitStandIn.Host.Input: a queued Color is the pick, anything else (or nothing) is Cancel.</summary>
    public class ColorSelectionDialog : IDisposable
    {
        public Autodesk.Revit.DB.Color OriginalColor { get; set; } = Autodesk.Revit.DB.Color.InvalidColorValue;
        public Autodesk.Revit.DB.Color SelectedColor { get; private set; } = Autodesk.Revit.DB.Color.InvalidColorValue;
        public ItemSelectionDialogResult Show()
        {
            if (RevitStandIn.Host.Input.Count > 0 && RevitStandIn.Host.Input.Peek() is Autodesk.Revit.DB.Color c)
            {
                RevitStandIn.Host.Input.Dequeue();
                SelectedColor = c;
                return ItemSelectionDialogResult.Confirmed;
            }
            SelectedColor = OriginalColor;
            return ItemSelectionDialogResult.Canceled;
        }
        public void Dispose() { }
    }
}
