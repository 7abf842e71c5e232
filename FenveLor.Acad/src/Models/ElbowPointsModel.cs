/*
 * Point holders used in pipe geometry work. Every point starts at the origin until it is set.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace FenveLor.Models
{
    class ElbowPoints
    { 
        public Point3d Pos { get; set; } = Point3d.Origin;
        public Point3d StartPt { get; set; } = Point3d.Origin;
        public Point3d EndPt { get; set; } = Point3d.Origin; 
    }

    class PipePoints
    {
        /// <summary>
        /// Starts as ObjectId.Null until it is given a drawing object.
        /// </summary>
        public ObjectId ID { get; set; } = ObjectId.Null;
        public Point3d StartPt { get; set; } = Point3d.Origin;
        public Point3d EndPt { get; set; } = Point3d.Origin; 
    }
}
