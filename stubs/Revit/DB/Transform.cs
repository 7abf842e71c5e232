// Revit API stand-in: Transform, Plane and BoundingBoxXYZ with real affine maths.
using System;

namespace Autodesk.Revit.DB
{
    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ;
        }
        private Transform() { Origin = XYZ.Zero; BasisX = XYZ.BasisX; BasisY = XYZ.BasisY; BasisZ = XYZ.BasisZ; }

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public static Transform Identity => new Transform();
        public double Scale => BasisX.GetLength();
        public double Determinant => BasisX.TripleProduct(BasisY, BasisZ);

        public static Transform CreateTranslation(XYZ vector) => new Transform { Origin = vector };

        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);

        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            XYZ a = axis.Normalize();
            Func<XYZ, XYZ> rot = v =>
            {
                double c = Math.Cos(angle), s = Math.Sin(angle);
                return v.Multiply(c).Add(a.CrossProduct(v).Multiply(s)).Add(a.Multiply(a.DotProduct(v) * (1 - c)));
            };
            var t = new Transform { BasisX = rot(XYZ.BasisX), BasisY = rot(XYZ.BasisY), BasisZ = rot(XYZ.BasisZ) };
            t.Origin = origin.Subtract(t.OfVector(origin));
            return t;
        }

        public XYZ OfVector(XYZ v) => BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z));
        public XYZ OfPoint(XYZ p) => Origin.Add(OfVector(p));

        public Transform Multiply(Transform right) => new Transform
        {
            Origin = OfPoint(right.Origin),
            BasisX = OfVector(right.BasisX),
            BasisY = OfVector(right.BasisY),
            BasisZ = OfVector(right.BasisZ)
        };
        public static Transform operator *(Transform left, Transform right) => left.Multiply(right);


        public Transform Inverse
        {
            get
            {
                // rows of the inverse 3x3 = cross products / determinant
                double det = Determinant;
                // A singular basis gives infinite or NaN entries in this stub, unlike Revit, which
                // throws rather than invert.
                XYZ r0 = BasisY.CrossProduct(BasisZ) / det;
                XYZ r1 = BasisZ.CrossProduct(BasisX) / det;
                XYZ r2 = BasisX.CrossProduct(BasisY) / det;
                var t = new Transform
                {
                    BasisX = new XYZ(r0.X, r1.X, r2.X),
                    BasisY = new XYZ(r0.Y, r1.Y, r2.Y),
                    BasisZ = new XYZ(r0.Z, r1.Z, r2.Z)
                };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }

    }

    public class Plane : Surface
    {
        private Plane(XYZ normal, XYZ origin, XYZ xVec)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = xVec.Normalize();
            YVec = Normal.CrossProduct(XVec).Normalize();
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n) : n.CrossProduct(XYZ.BasisX).CrossProduct(n);
            if (Math.Abs(n.Z - 1) < 1e-9) x = XYZ.BasisX;
            return new Plane(n, origin, x);
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            // Collinear points reach the constructor with a zero normal, unlike Revit, which
            // rejects them with an exception.
            XYZ x = point2 - point1;
            XYZ n = x.CrossProduct(point3 - point1);
            return new Plane(n, point1, x);
        }


    }

    public abstract class Surface : GeometryObject { }

    public class BoundingBoxXYZ
    {
        public BoundingBoxXYZ() { Min = XYZ.Zero; Max = XYZ.Zero; Transform = Transform.Identity; }
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
        public Transform Transform { get; set; }
    }
}
