// Revit API stand-in: MEP curves, connectors, fittings' MEPModel, segments and routing preferences, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorType { Invalid = 0, End = 1, Curve = 2, Physical = 19, Logical = 64 }
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }
    public enum MEPSystemClassification { UndefinedSystemClassification = 0, OtherPipe = 21 }
    public enum RoutingPreferenceRuleGroupType { Undefined = -1, Segments = 0, Elbows = 1, Junctions = 2, Crosses = 3, Transitions = 4, Unions = 5, MechanicalJoints = 6, TransitionsRectangularToRound = 7, TransitionsRectangularToOval = 8, TransitionsOvalToRound = 9, Caps = 10 }

    public class Connector
    {
        private XYZ _origin;
        internal readonly List<Connector> ConnectedTo = new List<Connector>();

        internal Connector(ConnectorManager manager, int id, XYZ origin, XYZ outward, double radius)
        {
            ConnectorManager = manager; Id = id; _origin = origin; Outward = outward.Normalize(); Radius = radius;
        }

        internal XYZ Outward;
        public int Id { get; }
        public ConnectorManager ConnectorManager { get; }
        public Element Owner => ConnectorManager.Owner;
        public XYZ Origin { get => _origin; set => _origin = value; }
        public double Radius { get; set; }
        public double Diameter { get => Radius * 2; set => Radius = value / 2; }
        public ConnectorType ConnectorType { get; internal set; } = ConnectorType.End;
        /// <summary>
        /// Always Round in this stub, whereas Revit reports the connector's actual profile, which
        /// can also be rectangular or oval.
        /// </summary>
        public ConnectorProfileType Shape => ConnectorProfileType.Round;
        public bool IsConnected => ConnectedTo.Count > 0;
        /// <summary>
        /// Always null in this stub, whereas Revit returns the system the connector belongs to, if
        /// it has one.
        /// </summary>
        public MEPSystem MEPSystem => null;
        /// <summary>
        /// Fixed at OtherPipe in this stub, whereas Revit reports the pipe system type the
        /// connector actually has.
        /// </summary>
        public Plumbing.PipeSystemType PipeSystemType => Plumbing.PipeSystemType.OtherPipe;

        public Transform CoordinateSystem
        {
            get
            {
                var t = Transform.Identity;
                XYZ z = Outward;
                XYZ x = Math.Abs(z.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(z).Normalize() : XYZ.BasisX;
                t.BasisZ = z; t.BasisX = x; t.BasisY = z.CrossProduct(x); t.Origin = Origin;
                return t;
            }
        }

        public ConnectorSet AllRefs { get { var s = new ConnectorSet(); foreach (var c in ConnectedTo) s.Insert(c); return s; } }

        public void ConnectTo(Connector connector)
        {
            Owner.Document.CheckModifiable();
            if (connector == this || ConnectedTo.Contains(connector)) throw new Exceptions.InvalidOperationException("The connectors are already connected.");
            ConnectedTo.Add(connector);
            connector.ConnectedTo.Add(this);
        }

        /// <summary>
        /// Unlike ConnectTo, this does not call CheckModifiable. Revit requires an open transaction
        /// for this change as well.
        /// </summary>
        public void DisconnectFrom(Connector connector)
        {
            if (!ConnectedTo.Contains(connector)) throw new Exceptions.InvalidOperationException("The connectors are not connected.");
            ConnectedTo.Remove(connector);
            connector.ConnectedTo.Remove(this);
        }

    }

    public class ConnectorSet : IEnumerable
    {
        internal readonly List<Connector> Items = new List<Connector>();
        public bool Insert(Connector item) { if (Items.Contains(item)) return false; Items.Add(item); return true; }
        public bool Contains(Connector item) => Items.Contains(item);
        public bool Erase(Connector item) => Items.Remove(item);
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public ConnectorSetIterator ForwardIterator() => new ConnectorSetIterator(Items.ToList());
        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class ConnectorSetIterator : IEnumerator
    {
        private readonly List<Connector> _items;
        private int _pos = -1;
        internal ConnectorSetIterator(List<Connector> items) { _items = items; }
        public bool MoveNext() => ++_pos < _items.Count;
        public void Reset() => _pos = -1;
        public object Current => _items[_pos];
    }

    public class ConnectorManager
    {
        internal readonly List<Connector> List = new List<Connector>();
        internal ConnectorManager(Element owner) { Owner = owner; }
        public Element Owner { get; }
        public ConnectorSet Connectors { get { var s = new ConnectorSet(); foreach (var c in List) s.Insert(c); return s; } }
        public Connector Lookup(int index) => List.FirstOrDefault(c => c.Id == index);
        internal Connector Add(XYZ origin, XYZ outward, double radius) { var c = new Connector(this, List.Count, origin, outward, radius); List.Add(c); return c; }
    }

    public abstract class MEPModel
    {
        protected MEPModel(Element owner) { ConnectorManager = new ConnectorManager(owner); }
        public ConnectorManager ConnectorManager { get; }
    }

    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(Element owner) : base(owner) { }
        public PartType PartType { get; internal set; } = PartType.Undefined;
    }

    public enum PartType { Undefined = 0, Elbow = 5, Tee = 6, Cross = 8, Transition = 7, Union = 10, TapAdjustable = 12 }

    /// <summary>A straight MEP element (pipe, duct) between two end connectors.</summary>
    public abstract class MEPCurve : Element
    {
        protected MEPCurve(Document doc, BuiltInCategory cat, Curve curve, double diameter) : base(doc, cat)
        {
            Location = new LocationCurve(curve);
            ConnectorManager = new ConnectorManager(this);
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1), d = (b - a).Normalize();
            ConnectorManager.Add(a, -d, diameter / 2);
            ConnectorManager.Add(b, d, diameter / 2);
            var dp = get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
            dp.Getter = () => Diameter;
            dp.Setter = v => Diameter = (double)v;
        }

        public ConnectorManager ConnectorManager { get; }
        public double Diameter
        {
            get => ConnectorManager.List[0].Radius * 2;
            set { foreach (var c in ConnectorManager.List) c.Radius = value / 2; }
        }
        /// <summary>
        /// Always null in this stub, whereas Revit returns the system the pipe or duct belongs to.
        /// </summary>
        public MEPSystem MEPSystem => null;

        internal void UpdateConnectorOrigins()
        {
            var curve = (Location as LocationCurve).Curve;
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1), d = (b - a).Normalize();
            ConnectorManager.List[0].Origin = a; ConnectorManager.List[0].Outward = -d;
            ConnectorManager.List[1].Origin = b; ConnectorManager.List[1].Outward = d;
        }
    }

    public class MEPSystem : Element
    {
        /// <summary>
        /// Both the connector manager and the classification are fixed here: null and OtherPipe.
        /// Revit reports the system's own connectors and classification.
        /// </summary>
        public ConnectorManager ConnectorManager { get; } = null;
        public MEPSystemClassification SystemClassification => MEPSystemClassification.OtherPipe;
    }

    public abstract class MEPSystemType : ElementType
    {
        protected MEPSystemType(Document doc, BuiltInCategory cat) : base(doc, cat) { }
        public MEPSystemClassification SystemClassification { get; internal set; } = MEPSystemClassification.OtherPipe;
    }

    public abstract class MEPCurveType : ElementType
    {
        protected MEPCurveType(Document doc, BuiltInCategory cat) : base(doc, cat) { RoutingPreferenceManager = new RoutingPreferenceManager(); }
        public RoutingPreferenceManager RoutingPreferenceManager { get; }
    }

    public class MEPSize
    {
        /// <summary>
        /// The usedInSizeLists and usedInSizing arguments are dropped in this stub. Revit keeps
        /// them and exposes them as UsedInSizeLists and UsedInSizing.
        /// </summary>
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter; InnerDiameter = innerDiameter; OuterDiameter = outerDiameter; 
        }
        public double NominalDiameter { get; }
        public double InnerDiameter { get; }
        public double OuterDiameter { get; }
    }

    public abstract class Segment : Element
    {
        private readonly List<MEPSize> _sizes = new List<MEPSize>();
        protected Segment(Document doc, BuiltInCategory cat) : base(doc, cat) { }
        public ICollection<MEPSize> GetSizes() => _sizes.ToList();
        public void AddSize(MEPSize size) { Document.CheckModifiable(); _sizes.RemoveAll(s => Math.Abs(s.NominalDiameter - size.NominalDiameter) < 1e-9); _sizes.Add(size); }
    }

    public abstract class RoutingCriterionBase { }

    public class PrimarySizeCriterion : RoutingCriterionBase
    {
        public PrimarySizeCriterion(double minimumSize, double maximumSize) { MinimumSize = minimumSize; MaximumSize = maximumSize; }
        public double MinimumSize { get; set; }
        public double MaximumSize { get; set; }
        public static PrimarySizeCriterion All() => new PrimarySizeCriterion(0, double.MaxValue);
        internal bool Accepts(double size) => size >= MinimumSize - 1e-9 && size <= MaximumSize + 1e-9;
    }

    public enum PreferredJunctionType { Tee = 0, Tap = 1 }

    public class RoutingPreferenceRule
    {
        internal readonly List<RoutingCriterionBase> Criteria = new List<RoutingCriterionBase>();
        public void AddCriterion(RoutingCriterionBase criterion) => Criteria.Add(criterion);
        public RoutingPreferenceRule(ElementId MEPPartId, string description) { this.MEPPartId = MEPPartId; Description = description; }
        public ElementId MEPPartId { get; set; }
        public string Description { get; set; }
    }

    public class RoutingPreferenceManager
    {
        public PreferredJunctionType PreferredJunctionType { get; set; } = PreferredJunctionType.Tee;
        private readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> _rules = new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();
        private List<RoutingPreferenceRule> Group(RoutingPreferenceRuleGroupType g) { if (!_rules.TryGetValue(g, out var l)) _rules[g] = l = new List<RoutingPreferenceRule>(); return l; }
        public int GetNumberOfRules(RoutingPreferenceRuleGroupType groupType) => Group(groupType).Count;
        /// <summary>
        /// These rule edits do not check that the document is modifiable, whereas Revit needs an
        /// open transaction to change a type's routing preferences.
        /// </summary>
        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule) => Group(groupType).Add(rule);
        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule, int index) => Group(groupType).Insert(index, rule);
        public void RemoveRule(RoutingPreferenceRuleGroupType groupType, int index) => Group(groupType).RemoveAt(index);
        public ElementId GetMEPPartId(RoutingPreferenceRuleGroupType groupType, RoutingConditions conditions) =>
            Group(groupType).Where(r => conditions.Size < 0 || r.Criteria.OfType<PrimarySizeCriterion>().All(c => c.Accepts(conditions.Size)))
                .Select(r => r.MEPPartId).FirstOrDefault() ?? ElementId.InvalidElementId;
    }

    public class RoutingConditions
    {
        /// <summary>
        /// The error level is ignored in this stub. Size starts at -1, which makes GetMEPPartId
        /// accept every rule in the group until a size is set.
        /// </summary>
        public RoutingConditions(RoutingPreferenceErrorLevel errorLevel) { }
        internal double Size = -1;
    }
    public enum RoutingPreferenceErrorLevel { None = -1, OnlyErrors = 0 }

    /// <summary>A connector placed in a family document.</summary>
    public class ConnectorElement : Element
    {
        private ConnectorElement(Document doc, Reference reference, Plumbing.PipeSystemType systemType) : base(doc, BuiltInCategory.OST_Connector)
        {
            SystemType = systemType;
            var face = reference?.GeometryObject as PlanarFace;
            Origin = face?.Origin ?? XYZ.Zero;
            Direction = face?.FaceNormal ?? XYZ.BasisZ;
            Location = new LocationPoint(Origin);
        }
        public Plumbing.PipeSystemType SystemType { get; }
        public XYZ Origin { get; }
        public XYZ Direction { get; }
        public double Radius { get => get_Parameter(BuiltInParameter.CONNECTOR_RADIUS_PARAM).AsDouble(); set => get_Parameter(BuiltInParameter.CONNECTOR_RADIUS_PARAM).Set(value); }
        public static ConnectorElement CreatePipeConnector(Document document, Plumbing.PipeSystemType pipeSystemType, Reference planarFace)
        {
            if (!document.IsFamilyDocument) throw new Exceptions.ArgumentException("The document is not a family document.");
            return new ConnectorElement(document, planarFace, pipeSystemType);
        }
    }

    internal static class ConnectorExtensions
    {
        internal static IEnumerable<Connector> ConnectorsOf(this Element e) =>
            e is MEPCurve m ? m.ConnectorManager.List : e is FamilyInstance fi ? fi.MEPModel.ConnectorManager.List : Enumerable.Empty<Connector>();
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public enum PipeSystemType { UndefinedSystemType = 0, SupplyHydronic = 7, ReturnHydronic = 8, OtherPipe = 21, Fitting = 26 }

    public class Pipe : MEPCurve
    {
        private Pipe(Document doc, Curve curve, double diameter) : base(doc, BuiltInCategory.OST_PipeCurves, curve, diameter) { }

        public PipeType PipeType => Document.GetElement(GetTypeId()) as PipeType;
        /// <summary>The pipe type's segment rule (RoutingPreferenceRuleGroupType.Segments) of this size.</summary>
        public PipeSegment PipeSegment
        {
            get
            {
                var rpm = PipeType?.RoutingPreferenceManager;
                if (rpm == null) return null;
                var cond = new RoutingConditions(RoutingPreferenceErrorLevel.None) { Size = Diameter };
                return Document.GetElement(rpm.GetMEPPartId(RoutingPreferenceRuleGroupType.Segments, cond)) as PipeSegment;
            }
        }
        public PipingSystemType SystemType => Document.GetElement(_systemTypeId) as PipingSystemType;
        private ElementId _systemTypeId = ElementId.InvalidElementId;
        public override string Name { get => PipeType?.Name ?? base.Name; set => base.Name = value; }

        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            if (!(document.GetElement(pipeTypeId) is PipeType)) throw new Exceptions.ArgumentException("The pipeTypeId is not valid pipe type.");
            if (!(document.GetElement(systemTypeId) is PipingSystemType)) throw new Exceptions.ArgumentException("The systemTypeId is not valid piping system type.");
            if (!(document.GetElement(levelId) is Level)) throw new Exceptions.ArgumentException("The levelId is not a valid level.");
            var p = new Pipe(document, Line.CreateBound(startPoint, endPoint), 1.0 / 12.0);
            p.SetTypeId(pipeTypeId);
            p.LevelId = levelId;
            p._systemTypeId = systemTypeId;
            return p;
        }

        /// <summary>
        /// Unlike the first overload and unlike Revit, this overload and the next do not validate
        /// pipeTypeId or levelId. They also leave the system type unset, so SystemType gives null.
        /// </summary>
        public static Pipe Create(Document document, ElementId pipeTypeId, ElementId levelId, Connector startConnector, XYZ endPoint)
        {
            var p = new Pipe(document, Line.CreateBound(startConnector.Origin, endPoint), startConnector.Diameter);
            p.SetTypeId(pipeTypeId);
            p.LevelId = levelId;
            p.ConnectorManager.List[0].ConnectTo(startConnector);
            return p;
        }

        public static Pipe Create(Document document, ElementId pipeTypeId, ElementId levelId, Connector startConnector, Connector endConnector)
        {
            var p = new Pipe(document, Line.CreateBound(startConnector.Origin, endConnector.Origin), startConnector.Diameter);
            p.SetTypeId(pipeTypeId);
            p.LevelId = levelId;
            p.ConnectorManager.List[0].ConnectTo(startConnector);
            p.ConnectorManager.List[1].ConnectTo(endConnector);
            return p;
        }
    }

    public class PipeType : MEPCurveType
    {
        /// <summary>Stand-in: a pipe type in the document (the host or a test puts the project's types in place).</summary>
        internal PipeType(Document document, string name) : base(document, BuiltInCategory.OST_PipeCurves) { Name = name; }
    }

    public class PipingSystemType : MEPSystemType
    {
        /// <summary>Stand-in: a piping system type in the document.</summary>
        internal PipingSystemType(Document document, string name) : base(document, BuiltInCategory.OST_PipingSystem) { Name = name; }
    }

    public class PipeSegment : Segment
    {
        /// <summary>Stand-in: a pipe segment (its sizes added with AddSize).</summary>
        internal PipeSegment(Document document, string name) : base(document, BuiltInCategory.OST_PipeSegments) { Name = name; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        private Duct(Document doc, Curve curve, double diameter) : base(doc, BuiltInCategory.OST_DuctCurves, curve, diameter) { }
        public DuctType DuctType => Document.GetElement(GetTypeId()) as DuctType;
    }

    public class DuctType : MEPCurveType
    {
        internal DuctType(Document document, string name) : base(document, BuiltInCategory.OST_DuctCurves) { Name = name; }
    }
}
