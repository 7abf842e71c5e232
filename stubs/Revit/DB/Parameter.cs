// Revit API stand-in: Parameter, definitions, shared parameter files and bindings, held on elements in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Parameter
    {
        private object _value;
        internal Func<object> Getter;
        internal Action<object> Setter;

        internal Parameter(Element element, Definition definition, StorageType storageType, bool readOnly)
        {
            Element = element; Definition = definition; StorageType = storageType; IsReadOnly = readOnly;
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; internal set; }
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => (Definition as ExternalDefinition)?.GUID ?? throw new Exceptions.InvalidOperationException("The parameter is not a shared parameter.");
        public ElementId Id => Definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID ? new ElementId(d.BuiltInParameter) : Definition.Id;
        public bool HasValue => Raw != null;

        private object Raw => Getter != null ? Getter() : _value;

        public double AsDouble() => Raw is double d ? d : Raw is int i ? i : 0.0;
        public int AsInteger() => Raw is int i ? i : 0;
        public string AsString() => StorageType == StorageType.String ? Raw as string : null;
        public ElementId AsElementId() => Raw as ElementId ?? ElementId.InvalidElementId;
        public ForgeTypeId GetUnitTypeId() => Definition.UnitTypeId;

        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double:
                    var spec = Definition.GetDataType();
                    // Only length and angle values go through unit formatting here, and any other
                    // double comes back as the bare invariant number, whereas Revit formats every
                    // measurable spec in the document's display units.
                    if (spec == SpecTypeId.Length || spec == SpecTypeId.Angle)
                        return UnitFormatUtils.Format(Element?.Document?.GetUnits() ?? new Units(UnitSystem.Imperial), spec, AsDouble(), false);
                    return AsDouble().ToString(CultureInfo.InvariantCulture);
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.String: return AsString();
                case StorageType.ElementId:
                    var e = Element?.Document?.GetElement(AsElementId());
                    return e?.Name ?? (AsElementId() == ElementId.InvalidElementId ? "<None>" : AsElementId().ToString());
                default: return null;
            }
        }

        private bool Store(object v)
        {
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            Element?.Document?.CheckModifiable();
            if (Setter != null) Setter(v); else _value = v;
            if (Element != null) Element.Document?.Modified.Add(Element.Id);
            return true;
        }

        public bool Set(double value) => StorageType == StorageType.Double ? Store(value) : StorageType == StorageType.Integer ? Store((int)value) : throw new Exceptions.InvalidOperationException("The storage type of the parameter is not Double.");
        public bool Set(int value) => StorageType == StorageType.Integer ? Store(value) : StorageType == StorageType.Double ? Store((double)value) : throw new Exceptions.InvalidOperationException("The storage type of the parameter is not Integer.");
        public bool Set(string value) => StorageType == StorageType.String ? Store(value) : throw new Exceptions.InvalidOperationException("The storage type of the parameter is not String.");
        public bool Set(ElementId value) => StorageType == StorageType.ElementId ? Store(value) : throw new Exceptions.InvalidOperationException("The storage type of the parameter is not ElementId.");

        internal Parameter CopyTo(Element owner) => new Parameter(owner, Definition, StorageType, IsReadOnly) { _value = Raw };
        internal void InitValue(object v) { _value = v; }
    }

    public class ParameterSet : IEnumerable
    {
        internal readonly List<Parameter> Items = new List<Parameter>();
        public bool Insert(Parameter item) { if (Items.Contains(item)) return false; Items.Add(item); return true; }
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public abstract class Definition
    {
        protected Definition(string name, ForgeTypeId dataType) { Name = name; DataType = dataType ?? new ForgeTypeId(); }
        public string Name { get; }
        internal ForgeTypeId DataType { get; }
        internal ForgeTypeId Group { get; set; } = new ForgeTypeId();
        internal ElementId Id { get; set; } = ElementId.InvalidElementId;
        public ForgeTypeId GetDataType() => DataType;
        // The internal unit of a length (feet) or an angle (degrees); none for other data types.
        internal ForgeTypeId UnitTypeId => DataType == SpecTypeId.Angle ? new ForgeTypeId("autodesk.unit.unit:degrees-1.0.1")
            : DataType == SpecTypeId.Length ? new ForgeTypeId("autodesk.unit.unit:feet-1.0.1") : new ForgeTypeId();
        public ForgeTypeId GetGroupTypeId() => Group;
        internal static StorageType StorageOf(ForgeTypeId spec) => spec == SpecTypeId.String.Text ? StorageType.String : StorageType.Double;
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, ForgeTypeId dataType, BuiltInParameter bip) : base(name, dataType) { BuiltInParameter = bip; }
        public BuiltInParameter BuiltInParameter { get; }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId dataType, Guid guid, DefinitionGroup group) : base(name, dataType) { GUID = guid; OwnerGroup = group; }
        public Guid GUID { get; }
        public DefinitionGroup OwnerGroup { get; }
        public bool HideWhenNoValue { get; set; }
        public bool Visible { get; internal set; } = true;
        public string Description { get; internal set; } = "";
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType) { Name = name; Type = dataType; }
        public string Name { get; set; }
        public ForgeTypeId Type { get; set; }
        public Guid? GUID { get; set; }
        public bool Visible { get; set; } = true;
        public string Description { get; set; } = "";
        public bool HideWhenNoValue { get; set; }
    }

    /// <summary>A shared parameter file: read from and written back to its text file.</summary>
    public class DefinitionFile
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            if (File.Exists(filename))
            {
                var groupNames = new Dictionary<string, string>();
                foreach (var line in File.ReadAllLines(filename))
                {
                    var f = line.Split('\t');
                    if (f.Length >= 3 && f[0] == "GROUP") groupNames[f[1]] = f[2];
                    else if (f.Length >= 6 && f[0] == "PARAM")
                    {
                        string gname = groupNames.TryGetValue(f[5], out var g) ? g : "Default";
                        var grp = Groups.get_Item(gname) ?? Groups.CreateNoSave(gname);
                        // Only the GUID, name, data type and group columns are read, so a
                        // definition loaded here is visible, has an empty description and has
                        // hide-when-no-value off whatever the file says, while Revit takes those
                        // values from the file.
                        grp.Definitions.AddNoSave(new ExternalDefinition(f[2], new ForgeTypeId(f[3]), Guid.Parse(f[1]), grp));
                    }
                }
            }
        }
        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal void Save()
        {
            var lines = new List<string> { "# This is a Revit shared parameter file.", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            int gi = 1;
            var ids = new Dictionary<DefinitionGroup, int>();
            foreach (DefinitionGroup g in Groups) { ids[g] = gi; lines.Add($"GROUP\t{gi++}\t{g.Name}"); }
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE\tHIDEWHENNOVALUE");
            foreach (DefinitionGroup g in Groups)
                foreach (ExternalDefinition d in g.Definitions)
                    lines.Add($"PARAM\t{d.GUID}\t{d.Name}\t{d.GetDataType().TypeId}\t\t{ids[g]}\t{(d.Visible ? 1 : 0)}\t{d.Description}\t1\t{(d.HideWhenNoValue ? 1 : 0)}");
            File.WriteAllLines(Filename, lines);
        }
    }

    public class DefinitionGroups : IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { _file = file; }
        public DefinitionGroup get_Item(string name) => _items.FirstOrDefault(g => g.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Items")] public DefinitionGroup this[string name] => get_Item(name);
        public DefinitionGroup Create(string name) { var g = CreateNoSave(name); _file.Save(); return g; }
        internal DefinitionGroup CreateNoSave(string name) { var g = new DefinitionGroup(name, _file); _items.Add(g); return g; }
        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name, DefinitionFile file) { Name = name; Definitions = new Definitions(this, file); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions : IEnumerable
    {
        private readonly DefinitionGroup _group;
        private readonly DefinitionFile _file;
        private readonly List<Definition> _items = new List<Definition>();
        internal Definitions(DefinitionGroup group, DefinitionFile file) { _group = group; _file = file; }
        public Definition get_Item(string name) => _items.FirstOrDefault(d => d.Name == name);
        [System.Runtime.CompilerServices.IndexerName("Items")] public Definition this[string name] => get_Item(name);
        public Definition Create(ExternalDefinitionCreationOptions option)
        {
            if (get_Item(option.Name) != null) throw new Exceptions.ArgumentException("A definition with that name already exists.");
            var d = new ExternalDefinition(option.Name, option.Type, option.GUID ?? Guid.NewGuid(), _group)
            { HideWhenNoValue = option.HideWhenNoValue, Visible = option.Visible, Description = option.Description ?? "" };
            _items.Add(d);
            _file?.Save();
            return d;
        }
        internal void AddNoSave(Definition d) => _items.Add(d);
        public int Size => _items.Count;
        public bool Contains(Definition d) => _items.Contains(d);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public abstract class Binding { }
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }
    public class InstanceBinding : ElementBinding { public InstanceBinding(CategorySet categories) : base(categories) { } public InstanceBinding() : base(null) { } }
    public class TypeBinding : ElementBinding { public TypeBinding(CategorySet categories) : base(categories) { } public TypeBinding() : base(null) { } }

    /// <summary>The document's parameter bindings; binding a definition adds the parameter to the bound categories' elements.</summary>
    public class BindingMap : IEnumerable
    {
        internal readonly Dictionary<Definition, Binding> Map = new Dictionary<Definition, Binding>();
        internal Document Document { get; set; }
        public bool Insert(Definition key, Binding item) => Insert(key, item, new ForgeTypeId());
        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            if (Map.Keys.Any(k => k.Name == key.Name)) return false;
            key.Group = groupTypeId ?? new ForgeTypeId();
            Map[key] = item;
            return true;
        }
        public bool ReInsert(Definition key, Binding item) { var k = Map.Keys.FirstOrDefault(x => x.Name == key.Name) ?? key; Map[k] = item; return true; }
        public bool ReInsert(Definition key, Binding item, ForgeTypeId groupTypeId) { key.Group = groupTypeId; return ReInsert(key, item); }
        public bool Contains(Definition key) => Map.Keys.Any(k => k.Name == key.Name);
        public Binding get_Item(Definition key) => Map.FirstOrDefault(k => k.Key.Name == key.Name).Value;
        public bool Remove(Definition key) => Map.Remove(Map.Keys.FirstOrDefault(x => x.Name == key.Name) ?? key);
        public int Size => Map.Count;
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(Map.ToList());
        public IEnumerator GetEnumerator() => Map.Values.GetEnumerator();

        /// <summary>Stand-in: the shared/project parameters bound to this element's category.</summary>
        internal IEnumerable<Definition> DefinitionsFor(Element e, bool type) =>
            Map.Where(kv => (type ? kv.Value is TypeBinding : kv.Value is InstanceBinding) && e.Category != null && ((ElementBinding)kv.Value).Categories.Contains(e.Category)).Select(kv => kv.Key);
    }

    public class DefinitionBindingMapIterator
    {
        private readonly List<KeyValuePair<Definition, Binding>> _items;
        private int _pos = -1;
        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { _items = items; }
        public bool MoveNext() => ++_pos < _items.Count;
        public void Reset() => _pos = -1;
        public Definition Key => _items[_pos].Key;
        public object Current => _items[_pos].Value;
    }

    /// <summary>Stand-in: the built-in parameters an element carries, with their names and storage, created on first use.</summary>
    internal static class BuiltInParameters
    {
        private static readonly Dictionary<BuiltInParameter, (string name, StorageType st, ForgeTypeId spec)> Table = new Dictionary<BuiltInParameter, (string, StorageType, ForgeTypeId)>
        {
            { BuiltInParameter.CONNECTOR_RADIUS_PARAM, ("Radius", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.CURVE_ELEM_LENGTH, ("Length", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.ELEM_TYPE_PARAM, ("Type", StorageType.ElementId, new ForgeTypeId()) },
            { BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM, ("Base Offset", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.FAMILY_BASE_LEVEL_PARAM, ("Base Level", StorageType.ElementId, new ForgeTypeId()) },
            { BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM, ("Top Offset", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.FAMILY_TOP_LEVEL_PARAM, ("Top Level", StorageType.ElementId, new ForgeTypeId()) },
            { BuiltInParameter.FAMILY_WIDTH_PARAM, ("Width", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.RBS_DUCT_FITTING_FLOW_CONFIGURATION_PARAM, ("Flow Configuration", StorageType.Integer, new ForgeTypeId()) },
            { BuiltInParameter.RBS_PIPE_DIAMETER_PARAM, ("Diameter", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM, ("Flow Direction", StorageType.Integer, new ForgeTypeId()) },
            { BuiltInParameter.ROTATION_ANGLE, ("Rotation", StorageType.Double, SpecTypeId.Angle) },
            { BuiltInParameter.SLAB_BOTTOM_OFFSET, ("Height Offset From Level", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.STRUCTURAL_BEAM_END_ELEVATION, ("Elevation at Bottom", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM, ("End Level Offset", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_PARAM, ("Reference Level", StorageType.ElementId, new ForgeTypeId()) },
            { BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE, ("Cross-Section Rotation", StorageType.Double, SpecTypeId.Angle) },
            { BuiltInParameter.STRUCTURAL_FRAMING_CUT_PLANE_OFFSET, ("Cut Plane Offset", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.WALL_ATTR_HEIGHT_PARAM, ("Unconnected Height", StorageType.Double, SpecTypeId.Length) },
            { BuiltInParameter.WALL_USER_HEIGHT_PARAM, ("Unconnected Height", StorageType.Double, SpecTypeId.Length) },
        };

        /// <summary>Which elements carry the parameter (others give null, as Revit does).</summary>
        private static bool Carries(Element e, BuiltInParameter bip)
        {
            var fi = e as FamilyInstance;
            switch (bip)
            {
                case BuiltInParameter.CONNECTOR_RADIUS_PARAM: return e is ConnectorElement;
                case BuiltInParameter.CURVE_ELEM_LENGTH: return e.Location is LocationCurve;
                case BuiltInParameter.ELEM_TYPE_PARAM: return !(e is ElementType) && !(e is Family);
                case BuiltInParameter.FAMILY_BASE_LEVEL_PARAM:
                case BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM:
                case BuiltInParameter.FAMILY_TOP_LEVEL_PARAM:
                case BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM: return fi != null && fi.StructuralType == Structure.StructuralType.Column;
                case BuiltInParameter.FAMILY_WIDTH_PARAM: return e is FamilySymbol;
                case BuiltInParameter.RBS_DUCT_FITTING_FLOW_CONFIGURATION_PARAM: return fi != null;
                case BuiltInParameter.RBS_PIPE_DIAMETER_PARAM:
                case BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM: return e is MEPCurve;
                case BuiltInParameter.ROTATION_ANGLE: return fi != null && fi.Location is LocationPoint;
                case BuiltInParameter.SLAB_BOTTOM_OFFSET: return e is Floor;
                case BuiltInParameter.STRUCTURAL_BEAM_END_ELEVATION:
                case BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM:
                case BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_PARAM:
                case BuiltInParameter.STRUCTURAL_BEND_DIR_ANGLE:
                case BuiltInParameter.STRUCTURAL_FRAMING_CUT_PLANE_OFFSET: return fi != null && fi.Location is LocationCurve;
                case BuiltInParameter.WALL_ATTR_HEIGHT_PARAM:
                case BuiltInParameter.WALL_USER_HEIGHT_PARAM: return e is Wall;
                default: return false;
            }
        }

        internal static Parameter Create(Element e, BuiltInParameter bip)
        {
            // Only the twenty built-in parameters in the table exist here, so any other one gives
            // null even on an element that carries it in Revit.
            if (!Table.TryGetValue(bip, out var info) || !Carries(e, bip)) return null;
            var p = new Parameter(e, new InternalDefinition(info.name, info.spec, bip), info.st, false);
            switch (bip)
            {
                case BuiltInParameter.ELEM_TYPE_PARAM:
                    p.Getter = () => e.GetTypeId();
                    p.Setter = v => e.ChangeTypeId((ElementId)v);
                    break;
                case BuiltInParameter.CURVE_ELEM_LENGTH:
                    p.Getter = () => (e.Location as LocationCurve)?.Curve.Length ?? 0.0;
                    p.IsReadOnly = true;
                    break;
                case BuiltInParameter.FAMILY_BASE_LEVEL_PARAM:
                case BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_PARAM:
                    p.Getter = () => e.LevelId;
                    p.Setter = v => e.LevelId = (ElementId)v;
                    break;
                case BuiltInParameter.ROTATION_ANGLE:
                    p.Getter = () => (e.Location as LocationPoint)?.Rotation ?? 0.0;
                    p.Setter = v => { var lp = (LocationPoint)e.Location; lp.Rotate(Line.CreateUnbound(lp.Point, XYZ.BasisZ), (double)v - lp.Rotation); };
                    break;
                default:
                    // Parameters without a getter hold a plain stored value that starts at zero or
                    // the invalid id, so widths, diameters, radii, offsets and heights neither
                    // follow nor move the element's geometry, unlike in Revit.
                    if (info.st == StorageType.Double) p.InitValue(0.0);
                    else if (info.st == StorageType.Integer) p.InitValue(0);
                    else if (info.st == StorageType.ElementId) p.InitValue(ElementId.InvalidElementId);
                    break;
            }
            return p;
        }
    }
}
