// Revit API stand-in: Autodesk.Revit.Creation factories (document items, fittings, family items, application objects), landing in the store.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.Creation
{
    public class ItemFactoryBase
    {
        protected readonly DB.Document Doc;
        internal ItemFactoryBase(DB.Document doc) { Doc = doc; }

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            if (sketchPlane == null) throw new Exceptions.ArgumentException("The sketch plane is null.");
            var pl = sketchPlane.GetPlane();
            foreach (var p in geometryCurve.Tessellate())
                if (Math.Abs((p - pl.Origin).DotProduct(pl.Normal)) > 1e-6)
                    throw new Exceptions.ArgumentException("Curve must be in the plane.\r\nParameter name: pCurveCopy");
            if (geometryCurve is Line) return new ModelLine(Doc, geometryCurve, sketchPlane);
            if (geometryCurve is Arc) return new ModelArc(Doc, geometryCurve, sketchPlane);
            // Any other curve, a NurbSpline included, comes back as a ModelEllipse; Revit returns
            // the model curve class that matches the geometry, such as ModelNurbSpline.
            return new ModelEllipse(Doc, geometryCurve, sketchPlane);
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            if (elementIds == null || elementIds.Count == 0) throw new Exceptions.ArgumentException("The element set is empty.");
            return new Group(Doc, elementIds);
        }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(DB.Document doc) : base(doc) { }

        private FamilyInstance Place(FamilySymbol symbol, Location loc, Level level, Element host, StructuralType st, XYZ refDir = null)
        {
            if (symbol == null) throw new Exceptions.ArgumentException("The symbol is null.");
            if (loc is LocationPoint lp && refDir != null && !refDir.IsZeroLength()) lp.Rotation = Math.Atan2(refDir.Y, refDir.X);
            return new FamilyInstance(Doc, symbol, loc, level ?? host as Level, host is Level ? null : host, st);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) => Place(symbol, new LocationPoint(location), null, null, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(symbol, new LocationPoint(location), level, null, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, StructuralType structuralType) => Place(symbol, new LocationPoint(location), null, host, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Level level, StructuralType structuralType) => Place(symbol, new LocationPoint(location), level, host, structuralType);
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, XYZ referenceDirection, Element host, StructuralType structuralType) => Place(symbol, new LocationPoint(location), null, host, structuralType, referenceDirection);
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) => Place(symbol, new LocationCurve(curve), level, null, structuralType);
        /// <summary>
        /// The face is ignored, so the instance gets no host; Revit hosts a face-based instance on
        /// the given face.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol) => Place(symbol, new LocationPoint(location), null, null, StructuralType.NonStructural, referenceDirection);
        /// <summary>
        /// The view is ignored, so the instance belongs to no view; Revit places this line-based
        /// instance in the given view.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Line line, FamilySymbol symbol, View specView) => Place(symbol, new LocationCurve(line), null, null, StructuralType.NonStructural);

        // ---- pipe fittings: the fitting family comes from the pipe type's routing preferences ----
        private FamilyInstance NewFitting(RoutingPreferenceRuleGroupType group, PartType part, params Connector[] connectors)
        {
            Doc.CheckModifiable();
            foreach (var c in connectors)
                if (c == null) throw new Exceptions.ArgumentException("A connector is null.");
            var owner = connectors.Select(c => c.Owner).OfType<MEPCurve>().FirstOrDefault()
                        ?? throw new Exceptions.ArgumentException("The connectors do not belong to MEP curves.");
            var type = Doc.GetElement(owner.GetTypeId()) as MEPCurveType;
            var symbolId = type?.RoutingPreferenceManager.GetMEPPartId(group, new RoutingConditions(RoutingPreferenceErrorLevel.None) { Size = connectors[0].Diameter }) ?? ElementId.InvalidElementId;
            if (!(Doc.GetElement(symbolId) is FamilySymbol symbol))
                throw new Exceptions.InvalidOperationException("failed to insert " + part.ToString().ToLowerInvariant() + ": no fitting is defined in the routing preferences.");
            for (int i = 0; i < connectors.Length; i++)
                for (int j = i + 1; j < connectors.Length; j++)
                    if (connectors[i] == connectors[j]) throw new Exceptions.ArgumentException("The connectors are the same.");
            foreach (var c in connectors) if (c.IsConnected) throw new Exceptions.InvalidOperationException("The connector is already connected.");

            XYZ pos = FittingPoint(group, connectors);
            if (!symbol.IsActive) symbol.Activate();
            var fi = new FamilyInstance(Doc, symbol, new LocationPoint(pos), Doc.GetElement(owner.LevelId) as Level, null, StructuralType.NonStructural);
            ((MechanicalFitting)fi.MEPModel).PartType = part;
            // Each new fitting connector sits at the matching pipe connector's point and is joined
            // to it; the pipes are neither trimmed nor moved, whereas Revit fits the fitting
            // between them and adjusts the pipe ends.
            foreach (var c in connectors)
            {
                var fc = fi.MEPModel.ConnectorManager.Add(c.Origin, -c.Outward, c.Radius);
                fc.ConnectTo(c);
            }
            return fi;
        }

        private static XYZ FittingPoint(RoutingPreferenceRuleGroupType group, Connector[] cs)
        {
            if (group == RoutingPreferenceRuleGroupType.Elbows || group == RoutingPreferenceRuleGroupType.Junctions || group == RoutingPreferenceRuleGroupType.Crosses)
            {
                // the point where the first two connectors' axes meet (closest approach)
                XYZ p1 = cs[0].Origin, d1 = cs[0].Outward, p2 = cs[1].Origin, d2 = cs[1].Outward;
                if (group != RoutingPreferenceRuleGroupType.Elbows && cs.Length > 2) { p2 = cs[2].Origin; d2 = cs[2].Outward; }
                XYZ w = p1 - p2;
                double a = d1.DotProduct(d1), b = d1.DotProduct(d2), c = d2.DotProduct(d2), d = d1.DotProduct(w), e = d2.DotProduct(w);
                double den = a * c - b * b;
                if (Math.Abs(den) > 1e-12)
                {
                    double s = (b * e - c * d) / den, t = (a * e - b * d) / den;
                    return ((p1 + d1 * s) + (p2 + d2 * t)) / 2;
                }
            }
            return cs.Aggregate(XYZ.Zero, (acc, c) => acc + c.Origin) / cs.Length;
        }

        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Elbows, PartType.Elbow, connector1, connector2);
        public FamilyInstance NewTeeFitting(Connector connector1, Connector connector2, Connector connector3) => NewFitting(RoutingPreferenceRuleGroupType.Junctions, PartType.Tee, connector1, connector2, connector3);
        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) => NewFitting(RoutingPreferenceRuleGroupType.Crosses, PartType.Cross, connector1, connector2, connector3, connector4);
        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Transitions, PartType.Transition, connector1, connector2);
        public FamilyInstance NewUnionFitting(Connector connector1, Connector connector2) => NewFitting(RoutingPreferenceRuleGroupType.Unions, PartType.Union, connector1, connector2);

        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            Doc.CheckModifiable();
            var type = Doc.GetElement(curve.GetTypeId()) as MEPCurveType;
            var symbolId = type?.RoutingPreferenceManager.GetMEPPartId(RoutingPreferenceRuleGroupType.Junctions, new RoutingConditions(RoutingPreferenceErrorLevel.None)) ?? ElementId.InvalidElementId;
            if (!(Doc.GetElement(symbolId) is FamilySymbol symbol)) throw new Exceptions.InvalidOperationException("failed to insert takeoff.");
            XYZ pos = (curve.Location as LocationCurve).Curve.Project(connector.Origin).XYZPoint;
            var fi = new FamilyInstance(Doc, symbol, new LocationPoint(pos), null, curve, StructuralType.NonStructural);
            ((MechanicalFitting)fi.MEPModel).PartType = PartType.TapAdjustable;
            fi.MEPModel.ConnectorManager.Add(connector.Origin, -connector.Outward, connector.Radius).ConnectTo(connector);
            return fi;
        }
    }

    /// <summary>The family editor's item factory (Document.FamilyCreate).</summary>
    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(DB.Document doc) : base(doc) { }
    }

    public class Application
    {
        private readonly ApplicationServices.Application _app;
        internal Application(ApplicationServices.Application app) { _app = app; }
        public Options NewGeometryOptions() => new Options();
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
        public TypeBinding NewTypeBinding(CategorySet categorySet) => new TypeBinding(categorySet);
    }
}
