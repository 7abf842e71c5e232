using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace FenveLor.HelperClasses
{
    // The AutoCAD-bound part of GridData; the rest (HelperClasses/GridData.cs) is shared with the Revit plug-in.
    public partial class GridData
    {
        [XmlIgnore]
        public ObjectId OID { get; set; }
        [XmlIgnore]
        public Point3d StartPt { get; set; }
        [XmlIgnore]
        public Point3d EndPt { get; set; }
    }
}
