// Stand-in for AutoCAD .NET API types that GARBELIA's wrapper signatures need and stubs/AutoCAD lacks.
// PENDING for the owner of stubs/AutoCAD: move these to DatabaseServices/ and Geometry/ (and extend them there); this file then goes.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // PENDING: a list of object ids.
    public class ObjectIdCollection : Collection<ObjectId>
    {
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    // PENDING: a list of doubles.
    public class DoubleCollection : Collection<double>
    {
    }

    // PENDING: a 3D vector.
    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
