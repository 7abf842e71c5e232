// Revit API stand-in: levels, grids, views, sketch planes, model curves, text notes, walls, floors, groups, materials and graphic overrides.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit model elements. Creation methods look up the types, levels and views they
    /// reference with GetElement and throw ArgumentException when an id is missing or of the wrong
    /// class. Levels, grids, 3D views and groups take default names from a count of elements of the
    /// same class already in the document. Each view keeps its own graphic overrides and hidden
    /// ids, keyed by ElementId.Value. A wall's two height parameters read and write one stored
    /// value.
    /// </summary>
    public class Level : Element
    {
        private Level(Document doc, double elevation) : base(doc, BuiltInCategory.OST_Levels) { Elevation = elevation; Name = "Level " + (doc.Elements.OfType<Level>().Count()); }
        public double Elevation { get; set; }
        public static Level Create(Document document, double elevation) => new Level(document, elevation);
        public override bool Equals(object obj) => obj is Level l && l.Id == Id && l.Document == Document;
        public override int GetHashCode() => Id.GetHashCode();
    }

    public class Grid : Element
    {
        private Grid(Document doc, Curve curve) : base(doc, BuiltInCategory.OST_Grids)
        {
            Curve = curve;
            int n = doc.Elements.OfType<Grid>().Count();
            Name = n.ToString();
        }
        public Curve Curve { get; }
        public static Grid Create(Document document, Line line) => new Grid(document, line);
        public static Grid Create(Document document, Arc arc) => new Grid(document, arc);
    }

    public enum ViewType { Undefined = 0, FloorPlan = 1, ThreeD = 4, EngineeringPlan = 115 }

    public class View : Element
    {
        private readonly Dictionary<long, OverrideGraphicSettings> _overrides = new Dictionary<long, OverrideGraphicSettings>();
        private readonly HashSet<long> _hidden = new HashSet<long>();
        protected internal View(Document doc, ViewType type) : base(doc, BuiltInCategory.OST_Views) { ViewType = type; }
        public ViewType ViewType { get; }
        /// <summary>
        /// This is always false here, unlike Revit, where a view template reports true.
        /// </summary>
        public bool IsTemplate => false;
        public ViewDiscipline Discipline { get; set; } = ViewDiscipline.Coordination;
        public Level GenLevel { get; internal set; }
        public SketchPlane SketchPlane { get; set; }

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            Document.CheckModifiable();
            _overrides[elementId.Value] = overrideGraphicSettings;
        }
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => _overrides.TryGetValue(elementId.Value, out var o) ? o : new OverrideGraphicSettings();
        public void HideElements(ICollection<ElementId> elementIds) { Document.CheckModifiable(); foreach (var id in elementIds) _hidden.Add(id.Value); }
        public void UnhideElements(ICollection<ElementId> elementIds) { Document.CheckModifiable(); foreach (var id in elementIds) _hidden.Remove(id.Value); }
        public bool IsElementHidden(ElementId id) => _hidden.Contains(id.Value);
    }

    public enum ViewDiscipline { Architectural = 1, Structural = 2, Mechanical = 4, Electrical = 8, Plumbing = 16, Coordination = 4095 }


    public class View3D : View
    {
        private View3D(Document doc) : base(doc, ViewType.ThreeD) { }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType vft) || vft.ViewFamily != ViewFamily.ThreeDimensional)
                throw new Exceptions.ArgumentException("The view family type is not a 3D view type.");
            var v = new View3D(document);
            v.SetTypeId(viewFamilyTypeId);
            v.Name = "{3D " + document.Elements.OfType<View3D>().Count() + "}";
            return v;
        }
    }

    public class ViewPlan : View
    {
        private ViewPlan(Document doc, ViewType t) : base(doc, t) { }
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            var vft = document.GetElement(viewFamilyTypeId) as ViewFamilyType ?? throw new Exceptions.ArgumentException("The view family type is not valid.");
            var level = document.GetElement(levelId) as Level ?? throw new Exceptions.ArgumentException("The level is not valid.");
            var v = new ViewPlan(document, vft.ViewFamily == ViewFamily.StructuralPlan ? ViewType.EngineeringPlan : ViewType.FloorPlan) { GenLevel = level, Discipline = vft.ViewFamily == ViewFamily.StructuralPlan ? ViewDiscipline.Structural : ViewDiscipline.Architectural };
            v.SetTypeId(viewFamilyTypeId);
            v.Name = level.Name;
            return v;
        }
    }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(Document doc, ViewFamily family, string name) : base(doc, BuiltInCategory.INVALID) { ViewFamily = family; Name = name; }
        public ViewFamily ViewFamily { get; }
    }

    public class SketchPlane : Element
    {
        private SketchPlane(Document doc, Plane plane) : base(doc, BuiltInCategory.INVALID) { _plane = plane; }
        private readonly Plane _plane;
        public Plane GetPlane() => _plane;
        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document, plane);
        public static SketchPlane Create(Document document, ElementId levelId)
        {
            var l = document.GetElement(levelId) as Level ?? throw new Exceptions.ArgumentException("The level is not valid.");
            return new SketchPlane(document, Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, l.Elevation)));
        }
    }

    public abstract class CurveElement : Element
    {
        protected CurveElement(Document doc, Curve curve, SketchPlane sketchPlane) : base(doc, BuiltInCategory.OST_Lines)
        {
            Location = new LocationCurve(curve);
            SketchPlane = sketchPlane;
        }
        public Curve GeometryCurve => (Location as LocationCurve).Curve;
        public SketchPlane SketchPlane { get; set; }
        public ElementId LineStyleId { get; set; } = ElementId.InvalidElementId;
    }

    public class ModelCurve : CurveElement
    {
        internal ModelCurve(Document doc, Curve curve, SketchPlane sp) : base(doc, curve, sp) { }
    }
    public class ModelLine : ModelCurve { internal ModelLine(Document doc, Curve curve, SketchPlane sp) : base(doc, curve, sp) { } }
    public class ModelArc : ModelCurve { internal ModelArc(Document doc, Curve curve, SketchPlane sp) : base(doc, curve, sp) { } }
    public class ModelEllipse : ModelCurve { internal ModelEllipse(Document doc, Curve curve, SketchPlane sp) : base(doc, curve, sp) { } }

    public class TextNoteType : ElementType
    {
        internal TextNoteType(Document doc, string name) : base(doc, BuiltInCategory.OST_TextNotes) { Name = name; }
    }

    public enum HorizontalTextAlignment { Left = 1, Center = 2, Right = 3 }

    public class TextNoteOptions
    {
        public TextNoteOptions() { }
        public TextNoteOptions(ElementId typeId) { TypeId = typeId; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public double Rotation { get; set; }
        public HorizontalTextAlignment HorizontalAlignment { get; set; } = HorizontalTextAlignment.Left;
    }

    public class TextNote : Element
    {
        private TextNote(Document doc, ElementId viewId, XYZ position, string text, TextNoteOptions options) : base(doc, BuiltInCategory.OST_TextNotes)
        {
            OwnerViewId = viewId; Coord = position; Text = text;
            SetTypeId(options?.TypeId ?? ElementId.InvalidElementId);
            Location = new LocationPoint(position, options?.Rotation ?? 0);
            HorizontalAlignment = options?.HorizontalAlignment ?? HorizontalTextAlignment.Left;
        }
        public string Text { get; set; }
        public XYZ Coord { get; set; }
        public HorizontalTextAlignment HorizontalAlignment { get; set; }
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, ElementId typeId) =>
            Create(document, viewId, position, text, new TextNoteOptions(typeId));
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            if (!(document.GetElement(viewId) is View)) throw new Exceptions.ArgumentException("The view is not valid.");
            if (!(document.GetElement(options.TypeId) is TextNoteType)) throw new Exceptions.ArgumentException("The text note type is not valid.");
            return new TextNote(document, viewId, position, text, options);
        }
    }


    public class WallType : ElementType
    {
        internal WallType(Document doc, string name, double width) : base(doc, BuiltInCategory.OST_Walls) { Name = name; Width = width; }
        public double Width { get; set; }
    }

    public class HostObject : Element
    {
        protected HostObject() { }
        protected internal HostObject(Document doc, BuiltInCategory cat) : base(doc, cat) { }
    }

    public class Wall : HostObject
    {
        private Wall(Document doc, Curve curve, ElementId typeId, ElementId levelId, double height, double offset, bool flip, bool structural) : base(doc, BuiltInCategory.OST_Walls)
        {
            Location = new LocationCurve(curve);
            SetTypeId(typeId); LevelId = levelId; Flipped = flip; Structural = structural;
            get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).InitValue(height);
            get_Parameter(BuiltInParameter.WALL_ATTR_HEIGHT_PARAM).Getter = () => get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            get_Parameter(BuiltInParameter.WALL_ATTR_HEIGHT_PARAM).Setter = v => get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).InitValue(v);
            Offset = offset;
            Name = WallType?.Name ?? "";
        }
        public WallType WallType { get => Document.GetElement(GetTypeId()) as WallType; set => ChangeTypeId(value.Id); }
        public double Width => WallType?.Width ?? 0;
        public bool Flipped { get; private set; }
        public bool Structural { get; }
        internal double Offset { get; }
        /// <summary>
        /// This only toggles the flag and reads no transaction state, unlike Revit, which refuses
        /// to modify a document outside an open transaction.
        /// </summary>
        public void Flip() { Flipped = !Flipped; }
        public XYZ Orientation
        {
            get
            {
                var c = (Location as LocationCurve).Curve;
                XYZ d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
                XYZ o = d.CrossProduct(XYZ.BasisZ);
                return Flipped ? -o : o;
            }
        }

        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            if (!(document.GetElement(wallTypeId) is WallType)) throw new Exceptions.ArgumentException("The wall type is not valid.");
            if (!(document.GetElement(levelId) is Level)) throw new Exceptions.ArgumentException("The level is not valid.");
            return new Wall(document, curve, wallTypeId, levelId, height, offset, flip, structural);
        }
        /// <summary>
        /// Here the wall's curve is a straight line from the first lowest profile point to the
        /// lowest point farthest from it, and its height is zmax − zmin; the profile itself is only
        /// stored.
        /// </summary>
        public static Wall Create(Document document, IList<Curve> profile, ElementId wallTypeId, ElementId levelId, bool structural)
        {
            if (profile == null || profile.Count == 0) throw new Exceptions.ArgumentException("The profile is empty.");
            var pts = profile.SelectMany(c => new[] { c.GetEndPoint(0), c.GetEndPoint(1) }).ToList();
            double zmin = pts.Min(p => p.Z), zmax = pts.Max(p => p.Z);
            var low = pts.Where(p => Math.Abs(p.Z - zmin) < 1e-9).ToList();
            var a = low.First(); var b = low.OrderByDescending(p => p.DistanceTo(a)).First();
            return new Wall(document, Line.CreateBound(a, b), wallTypeId, levelId, zmax - zmin, 0, false, structural) { Profile = profile.ToList() };
        }
        internal List<Curve> Profile { get; private set; }

        /// <summary>The wall's box: its location curve's box grown by half its width in plan, from its base offset up its
        /// height (a ray intersector meets walls through it).</summary>
        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var bb = base.get_BoundingBox(view);
            double w = Width / 2, h = get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM).AsDouble();
            return new BoundingBoxXYZ { Min = bb.Min + new XYZ(-w, -w, Offset), Max = bb.Max + new XYZ(w, w, Offset + h) };
        }
    }

    public class FloorType : ElementType
    {
        internal FloorType(Document doc, string name) : base(doc, BuiltInCategory.OST_Floors) { Name = name; }
    }

    public class Floor : HostObject
    {
        private Floor(Document doc, IList<CurveLoop> profile, ElementId typeId, ElementId levelId) : base(doc, BuiltInCategory.OST_Floors)
        { Profile = profile.ToList(); SetTypeId(typeId); LevelId = levelId; }
        internal List<CurveLoop> Profile { get; }
        public FloorType FloorType { get => Document.GetElement(GetTypeId()) as FloorType; set => ChangeTypeId(value.Id); }
        /// <summary>
        /// Nothing is checked here: a bad floor type, a bad level or an open loop still gives a
        /// floor, unlike Revit, which rejects them with an exception.
        /// </summary>
        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId) => new Floor(document, profile, floorTypeId, levelId);
    }

    public class Group : Element
    {
        private readonly List<ElementId> _members;
        internal Group(Document doc, ICollection<ElementId> ids) : base(doc, BuiltInCategory.INVALID)
        {
            _members = ids.ToList();
            foreach (var id in _members) { var e = doc.GetElement(id); if (e != null) e.GroupId = Id; }
            Name = "Group " + doc.Elements.OfType<Group>().Count();
        }
        public IList<ElementId> GetMemberIds() => _members.ToList();
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; IsValid = true; }
        private Color() { }
        public static Color InvalidColorValue => new Color();
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsValid { get; private set; }
        public override bool Equals(object obj) => obj is Color c && c.Red == Red && c.Green == Green && c.Blue == Blue;
        public override int GetHashCode() => (Red << 16) | (Green << 8) | Blue;
    }

    public class Material : Element
    {
        private Material(Document doc, string name) : base(doc, BuiltInCategory.OST_Materials) { Name = name; }
        public Color Color { get; set; } = new Color(127, 127, 127);
        public int Transparency { get; set; }
        public string MaterialClass { get; set; } = "";
        public string MaterialCategory { get; set; } = "";
        public static ElementId Create(Document document, string name)
        {
            if (document.Elements.OfType<Material>().Any(m => m.Name == name)) throw new Exceptions.ArgumentException("The name is already in use.");
            return new Material(document, name).Id;
        }
    }

    public class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }
        /// <summary>
        /// Only some fields are copied here: CutBackgroundPatternColor keeps its invalid default.
        /// Revit's copy constructor copies every setting.
        /// </summary>
        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            ProjectionLineColor = other.ProjectionLineColor; CutLineColor = other.CutLineColor; SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor; SurfaceForegroundPatternId = other.SurfaceForegroundPatternId; Transparency = other.Transparency;
        }
        public Color ProjectionLineColor { get; private set; } = InvalidColor();
        public Color CutLineColor { get; private set; } = InvalidColor();
        public Color SurfaceForegroundPatternColor { get; private set; } = InvalidColor();
        public Color SurfaceBackgroundPatternColor { get; private set; } = InvalidColor();
        public Color CutBackgroundPatternColor { get; private set; } = InvalidColor();
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public int Transparency { get; private set; }
        private static Color InvalidColor() => Color.InvalidColorValue;

        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        public OverrideGraphicSettings SetCutLineColor(Color color) { CutLineColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetCutBackgroundPatternColor(Color color) { CutBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) { SurfaceForegroundPatternId = fillPatternId; return this; }
        /// <summary>
        /// Any int is accepted here, unlike Revit, which only allows values from 0 to 100.
        /// </summary>
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { Transparency = transparency; return this; }
    }

    public class FillPatternElement : Element
    {
        internal FillPatternElement(Document doc, string name) : base(doc, BuiltInCategory.INVALID) { Name = name; }
    }

    public class LinePatternElement : Element
    {
        internal LinePatternElement(Document doc, string name) : base(doc, BuiltInCategory.INVALID) { Name = name; }
    }
}
