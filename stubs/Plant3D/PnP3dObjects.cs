// Stand-in for the Plant 3D .NET API (Autodesk.ProcessPower.PnP3dObjects, PartsRepository): piping parts, ports, sizes and specs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.PartsRepository;

namespace Autodesk.ProcessPower.PartsRepository
{
    public enum Units { Inch = 0, Mm = 1, Metric = 1, Imperial = 0 }

    // The project's units (Units values as ints).
    public static class ProjectUnits
    {
        /// <summary>
        /// The units here are a settable static that starts at millimetres, whereas Plant 3D takes
        /// them from the open project.
        /// </summary>
        public static int CurrentLinearUnit { get; set; } = (int)Units.Mm;
    }

    public class NominalDiameterMap { }

    // A nominal size: value and units ("in" or "mm").
    public class NominalDiameter
    {
        public NominalDiameter() : this("mm", 0) { }
        public NominalDiameter(string units, double value) { Units = units; Value = value; }
        public string Units { get; set; }
        public double Value { get; set; }
        public Units EUnits => this.Units == "in" ? global::Autodesk.ProcessPower.PartsRepository.Units.Inch : global::Autodesk.ProcessPower.PartsRepository.Units.Mm;
        public string DisplayString => EUnits == global::Autodesk.ProcessPower.PartsRepository.Units.Inch ? Value + "\"" : Value + " mm";

        // "4\"" or "100 mm" or "100"; a quote or "in" marks inches.
        public static NominalDiameter FromDisplayString(NominalDiameterMap map, string displayString)
        {
            var s = (displayString ?? "").Trim();
            var inch = s.Contains("\"") || s.EndsWith("in", StringComparison.OrdinalIgnoreCase);
            var num = new string(s.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '/' || c == ' ' || c == '-').ToArray()).Trim();
            return new NominalDiameter(inch ? "in" : "mm", ParseNumber(num));
        }

        private static double ParseNumber(string s)
        {
            double total = 0;
            foreach (var piece in s.Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var f = piece.Split('/');
                total += f.Length == 2 ? double.Parse(f[0], System.Globalization.CultureInfo.InvariantCulture) / double.Parse(f[1], System.Globalization.CultureInfo.InvariantCulture)
                                       : double.Parse(piece, System.Globalization.CultureInfo.InvariantCulture);
            }
            return total;
        }

        public override bool Equals(object obj) => obj is NominalDiameter n && n.EUnits == EUnits && Math.Abs(n.Value - Value) < 1e-9;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => DisplayString;
    }

    // The catalogs (parts repositories) of the project, by file name; the host or a test adds parts.
    public class PartsRepository
    {
        private static readonly Dictionary<string, PartsRepository> Open_ = new Dictionary<string, PartsRepository>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Part> _parts = new Dictionary<string, Part>(StringComparer.OrdinalIgnoreCase);

        public static PartsRepository Open(string fileName)
        {
            if (!Open_.TryGetValue(fileName ?? "", out var r)) Open_[fileName ?? ""] = r = new PartsRepository();
            return r;
        }

        public void AddPart(string guid, Part part) { part.PartSizeId = guid; _parts[guid] = part; }
        public Part FindPart(string guid) => _parts.TryGetValue(guid ?? "", out var p) ? p : null;
    }

    // A part of the catalog.
    public class Part
    {
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public object this[string propName] { get => Properties.TryGetValue(propName, out var v) ? v : null; set => Properties[propName] = value; }
        public string PartFamilyId { get; set; }
        public string PartSizeId { get; set; }
    }
}

namespace Autodesk.ProcessPower.PnP3dObjects
{
    public enum PortType { Static = 1, Process = 2, Both = 3, All = 3 }

    public class Port : SubPart
    {
        public Port() { }
        public Port(string name, Point3d position, Vector3d direction) { Name = name; Position = position; Direction = direction; }
        public string Name { get; set; }
        public Point3d Position { get; set; }
        public Vector3d Direction { get; set; }
        public PortType Type { get; set; } = PortType.Process;
        public NominalDiameter NominalDiameter { get; set; }
        public string EndType { get; set; }
    }

    public class PortCollection : List<Port>
    {
        public Port this[string name] => this.FirstOrDefault(p => p.Name == name);
    }

    // The size and catalog properties of a part: named values plus the part type (class name).
    public class PartSizeProperties
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public string Type { get; set; } = "";
        public string Spec { get; set; } = "";
        public int PartId { get; set; } = -1;
        public string Definition { get; set; } = "";
        public NominalDiameter NominalDiameter { get; set; } = new NominalDiameter();
        public StringCollection PropNames { get { var s = new StringCollection(); s.AddRange(_values.Keys.ToArray()); return s; } }
        public object PropValue(string propName) => _values.TryGetValue(propName, out var v) ? v : null;
        public void SetPropValue(string propName, object value) => _values[propName] = value;
        public void AssignFrom(PartSizeProperties source)
        {
            Type = source.Type; Spec = source.Spec; PartId = source.PartId; Definition = source.Definition;
            NominalDiameter = new NominalDiameter(source.NominalDiameter.Units, source.NominalDiameter.Value);
            _values.Clear();
            foreach (var kv in source._values) _values[kv.Key] = kv.Value;
        }

        public PartSizeProperties Clone()
        {
            var c = (PartSizeProperties)MemberwiseClone();
            foreach (var kv in _values) c._values[kv.Key] = kv.Value;
            return c;
        }
    }

    public class SpecPart : PartSizeProperties { }

    public class SpecPartReader : IEnumerable<SpecPart>
    {
        private readonly List<SpecPart> _parts;
        internal SpecPartReader(IEnumerable<SpecPart> parts) { _parts = parts.ToList(); }
        private int _pos = -1;
        public bool Next() => ++_pos < _parts.Count;
        public SpecPart Current => _parts[_pos];
        public int Count => _parts.Count;
        public IEnumerator<SpecPart> GetEnumerator() => _parts.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    // The loaded specs of the project: parts by spec name (the host or a test adds them).
    public class SpecManager
    {
        private static readonly SpecManager Instance = new SpecManager();
        private readonly Dictionary<string, List<SpecPart>> _specs = new Dictionary<string, List<SpecPart>>(StringComparer.OrdinalIgnoreCase);

        public static SpecManager GetSpecManager() => Instance;

        // Stand-in addition: puts a part into a spec.
        public void AddPart(string spec, SpecPart part)
        {
            part.Spec = spec;
            if (!_specs.TryGetValue(spec, out var l)) _specs[spec] = l = new List<SpecPart>();
            l.Add(part);
        }

        public StringCollection SpecNames { get { var s = new StringCollection(); s.AddRange(_specs.Keys.ToArray()); return s; } }
        public bool LoadSpec(string specName) => _specs.ContainsKey(specName);
        public bool HasType(string spec, string type) => Parts(spec, type).Any();
        public string[] GetAvailablePartTypes(string spec) => Parts(spec, null).Select(p => p.Type).Distinct().ToArray();

        private IEnumerable<SpecPart> Parts(string spec, string type) =>
            _specs.TryGetValue(spec ?? "", out var l) ? l.Where(p => string.IsNullOrEmpty(type) || string.Equals(p.Type, type, StringComparison.OrdinalIgnoreCase)) : Enumerable.Empty<SpecPart>();

        public SpecPartReader SelectParts(string spec, string type) => new SpecPartReader(Parts(spec, type));
        public SpecPartReader SelectParts(string spec, string type, NominalDiameter nd) => new SpecPartReader(Parts(spec, type).Where(p => nd == null || p.NominalDiameter.Equals(nd)));
        public SpecPartReader SelectParts(string spec, string type, StringCollection propNames, StringCollection propValues) =>
            new SpecPartReader(Parts(spec, type).Where(p => Enumerable.Range(0, propNames.Count).All(i => string.Equals(Convert.ToString(p.PropValue(propNames[i])), propValues[i], StringComparison.OrdinalIgnoreCase))));
        /// <summary>
        /// filterOn is ignored in this stub, so only the part type and the sortBy ordering shape
        /// the result; Plant 3D's call applies the filter as well.
        /// </summary>
        public SpecPartReader SelectParts(string spec, string type, string filterOn, string sortBy) =>
            new SpecPartReader(Parts(spec, type).OrderBy(p => Convert.ToString(p.PropValue(sortBy ?? ""))));
    }

    // A Plant 3D part in the drawing: its size properties (a spec part), ports and placement.
    [Wrapper("AcPpDb3dPart", DxfName = "ACPPPART")]
    public class Part : Entity
    {
        public PartSizeProperties PartSizeProperties { get; set; } = new SpecPart();
        public PortCollection Ports { get; set; } = new PortCollection();
        public Point3d Position { get; set; }
        public Vector3d XAxis { get; set; } = Vector3d.XAxis;
        public Vector3d ZAxis { get; set; } = Vector3d.ZAxis;
        public double Rotation { get; set; }
        public Point3d CenterOfGravity => Bounds is Extents3d e ? e.MinPoint + (e.MaxPoint - e.MinPoint) * 0.5 : Position;
        public string Spec { get => PartSizeProperties.Spec; set => PartSizeProperties.Spec = value; }

        public PortCollection GetPorts(PortType type)
        {
            var r = new PortCollection();
            r.AddRange(Ports.Where(p => (p.Type & type) != 0));
            return r;
        }

        protected override IEnumerable<Point3d> ExtentPoints() => Ports.Count == 0 ? new[] { Position } : Ports.Select(p => p.Position).Concat(new[] { Position });
        public override void TransformBy(Matrix3d m)
        {
            Position = Position.TransformBy(m); XAxis = XAxis.TransformBy(m).GetNormal(); ZAxis = ZAxis.TransformBy(m).GetNormal();
            foreach (var p in Ports) { p.Position = p.Position.TransformBy(m); p.Direction = p.Direction.TransformBy(m).GetNormal(); }
            base.TransformBy(m);
        }
        protected override void CopyState(DBObject source)
        {
            PartSizeProperties = PartSizeProperties.Clone();
            Ports = new PortCollection(); Ports.AddRange(((Part)source).Ports.Select(p => new Port(p.Name, p.Position, p.Direction) { Type = p.Type, NominalDiameter = p.NominalDiameter }));
        }
    }

    [Wrapper("AcPpDb3dPipe", DxfName = "ACPPPIPE")]
    public class Pipe : Part
    {
        // A pipe's ends are its static ports S1 and S2.
        public Pipe() : this(Point3d.Origin, Point3d.Origin, 0) { }
        public Pipe(Point3d start, Point3d end, double outerDiameter)
        {
            Ports.Add(new Port("S1", start, (start - end).GetNormal()) { Type = PortType.Static });
            Ports.Add(new Port("S2", end, (end - start).GetNormal()) { Type = PortType.Static });
            OuterDiameter = outerDiameter; Position = start;
        }
        public Point3d StartPoint { get => Ports.Count > 0 ? Ports[0].Position : Position; set { if (Ports.Count > 0) Ports[0].Position = value; } }
        public Point3d EndPoint { get => Ports.Count > 1 ? Ports[1].Position : Position; set { if (Ports.Count > 1) Ports[1].Position = value; } }
        public double OuterDiameter { get; set; }
        public double Length => StartPoint.DistanceTo(EndPoint);
    }

    [Wrapper("AcPpDb3dConnector", DxfName = "ACPPCONNECTOR")]
    public class Connector : Part
    {
        public SubPartCollection AllSubParts { get; } = new SubPartCollection();
    }

    [Wrapper("AcPpDb3dPipeInlineAsset", DxfName = "ACPPPIPEINLINEASSET")]
    public class PipeInlineAsset : Part
    {
        // The block that draws the fitting.
        public ObjectId SymbolId { get; set; }
    }

    [Wrapper("AcPpDb3dEquipment", DxfName = "ACPPEQUIPMENT")]
    public class Equipment : Part
    {
        public NozzleSubPartCollection AllSubParts { get; } = new NozzleSubPartCollection();
    }

    [Wrapper("AcPpDb3dSupport", DxfName = "ACPPSUPPORT")]
    public class Support : Part { }

    public class SubPart
    {
        public PartSizeProperties PartSizeProperties { get; set; } = new PartSizeProperties();
    }

    public class SubPartCollection : List<SubPart> { }
    public class NozzleSubPart : SubPart { }
    // Sub-parts of equipment: nozzles and ports; the indexer gives the nozzles (null for other sub-parts).
    public class NozzleSubPartCollection : IEnumerable<SubPart>
    {
        private readonly List<SubPart> _items = new List<SubPart>();
        public void Add(SubPart item) => _items.Add(item);
        public int Count => _items.Count;
        public NozzleSubPart this[int index] => _items[index] as NozzleSubPart;
        public IEnumerator<SubPart> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
