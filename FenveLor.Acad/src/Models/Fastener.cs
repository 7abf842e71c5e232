/*
 * A fastener record tying a drawing object to its weld and line data. The strings start empty, not
 * null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace FenveLor.Models
{
    public class Fastener
    {
        public ObjectId ID { get; set; } = ObjectId.Null;
        /// <summary>
        /// PartId and WeldNumber have no initializer, so they read 0 until assigned.
        /// </summary>
        public int PartId { get; set; }
        public int WeldNumber { get; set; }
        public string LineNumber { get; set; } = "";
        public string Size { get; set; } = "";
        public string PnPClass { get; set; } = "";
        public string Service { get; set; } = "";
        public string Spec { get; set; } = "";
        public string Shop_Field { get; set; } = "";
        public string SpoolNumber { get; set; } = "";

        public Fastener()
        {
        }


    }
}
