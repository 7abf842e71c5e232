// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Geometry): a list of 3D points.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
    public class Point3dCollection : Collection<Point3d>
    {
    }
}
