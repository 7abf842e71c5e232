/*
 * Nozzle data: a tag, a number, a position and the min/max extent corners, all starting at empty
 * or the origin.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry; 

namespace FenveLor.Models
{
    public class NozzleData
    {
        public string TagName { get; set; } = "";
        public string Number { get; set; } = "";
        public Point3d Position { get; set; } = Point3d.Origin;
        public Point3d ExtMin { get; set; } = Point3d.Origin;
        public Point3d ExtMax { get; set; } = Point3d.Origin;
    }
}
