/*
 * Links an ID string to one AutoCAD file and one Revit file.
 */
namespace FenveLor.HelperClasses
{
    public class ProtocolData
    {
        public string ID { get; set; }
        public string AcadFile { get; set; }
        public string RevitFile { get; set; }
    }
}
