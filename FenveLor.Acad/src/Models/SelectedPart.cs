/*
 * Data about a selected part: its id, spec, line, size, points and diameter.
 */
using Autodesk.AutoCAD.DatabaseServices; 
using Autodesk.AutoCAD.Geometry;

namespace FenveLor.Models
{ 
    class SelectedPart
    {
        public ObjectId Id { get; set; } = ObjectId.Null;
        public string TypeName { get; set; } = ""; 
        public string Spec { get; set; } = "";  
        public string LineNumber { get; set; } = "";
        public string Size { get; set; } = "";
        public Point3d Postion { get; set; } = Point3d.Origin;
        public Point3d StartPt { get; set; } = Point3d.Origin;
        public Point3d EndPt { get; set; } = Point3d.Origin;
        /// <summary>
        /// Starts true, so a part counts as a pipe unless a caller clears this flag. Dia starts at
        /// 0.
        /// </summary>
        public bool IsPipe { get; set; } = true;
        public double Dia { get; set; }
    }
}
