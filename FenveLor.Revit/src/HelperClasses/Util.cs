using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Connector lookups for pipes and MEP family instances, and a vector test.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The connector manager of a pipe (any MEP curve) or of an MEP family instance; null for
        /// any other element.
        /// </summary>
        public static ConnectorManager GetConnectorManager(Element e)
        {
            if (e is MEPCurve mc)
            {
                return mc.ConnectorManager;
            }

            if (e is FamilyInstance fi && fi.MEPModel != null)
            {
                return fi.MEPModel.ConnectorManager;
            }

            return null;
        }

        /// <summary>
        /// The connector nearest to p, or null when none lies within maxDist.
        /// </summary>
        public static Connector GetConnectorClosestTo(ConnectorSet connectors, XYZ p, double maxDist)
        {
            List<Connector> list = new List<Connector>();
            foreach (Connector c in connectors)
            {
                list.Add(c);
            }

            return GetConnectorClosestTo(list, p, maxDist);
        }

        public static Connector GetConnectorClosestTo(List<Connector> connectors, XYZ p, double maxDist)
        {
            Connector found = null;
            double minDist = maxDist;
            foreach (Connector c in connectors)
            {
                double d = c.Origin.DistanceTo(p);
                if (d <= minDist)
                {
                    minDist = d;
                    found = c;
                }
            }

            return found;
        }

        /// <summary>
        /// The connector nearest to con among those of other elements.
        /// </summary>
        public static Connector GetConnectorClosestTo(List<Connector> connectors, Connector con)
        {
            Connector found = null;
            double minDist = double.MaxValue;
            foreach (Connector c in connectors)
            {
                if (c.Owner.Id == con.Owner.Id)
                {
                    continue;
                }

                double d = c.Origin.DistanceTo(con.Origin);
                if (d < minDist)
                {
                    minDist = d;
                    found = c;
                }
            }

            return found;
        }

        /// <summary>
        /// closest is the element's connector nearest to location; it is returned only when it
        /// lies within tolerance, otherwise null.
        /// </summary>
        public static Connector GetConnectorAt(Element e, XYZ location, out Connector closest, double tolerance)
        {
            closest = null;
            ConnectorManager cm = GetConnectorManager(e);
            if (cm == null)
            {
                return null;
            }

            double minDist = double.MaxValue;
            foreach (Connector c in cm.Connectors)
            {
                double d = c.Origin.DistanceTo(location);
                if (d < minDist)
                {
                    minDist = d;
                    closest = c;
                }
            }

            return minDist <= tolerance ? closest : null;
        }

        /// <summary>
        /// Every element of the active document that has connectors.
        /// </summary>
        public static List<Element> GetConnectorElements()
        {
            return new FilteredElementCollector(LINKo7GV.Doc)
                .WhereElementIsNotElementType()
                .Where(e => GetConnectorManager(e) != null)
                .ToList();
        }

        /// <summary>
        /// True when the two vectors point along one line, either way.
        /// </summary>
        public static bool IsParallel(XYZ a, XYZ b)
        {
            return GeomUtil.IsEqual(a.Normalize().CrossProduct(b.Normalize()).GetLength(), 0);
        }
    }

    /// <summary>
    /// Comparisons within a fixed tolerance.
    /// </summary>
    public static class GeomUtil
    {
        private const double _eps = 1.0e-9;

        public static bool IsEqual(double a, double b)
        {
            return System.Math.Abs(a - b) < _eps;
        }

        public static bool IsEqual(XYZ p, XYZ q)
        {
            return IsEqual(p.X, q.X) && IsEqual(p.Y, q.Y) && IsEqual(p.Z, q.Z);
        }
    }

    public static class RevmoEqual
    {
        public static bool Point(XYZ p, XYZ q)
        {
            return GeomUtil.IsEqual(p, q);
        }
    }
}
