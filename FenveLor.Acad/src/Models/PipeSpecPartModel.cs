/*
 * Size data for a pipe spec part, and a name/size pair that refers to a SpecPart.
 */
using FenveLor.HelperClasses;
using Autodesk.ProcessPower.PnP3dObjects;
 
namespace FenveLor.Models
{
    public class PipeSpecPart 
    {
        
        public string Size { get; set; } = "";
        public string NominalUnits { get; set; } = "";
        public double SizeD { get; set; }
        /// <summary>
        /// Has no default, so it stays null until set.
        /// </summary>
        public SpecPart _specPart { get; set; }
    }

    public class LongDesc
    {
        public string Name { get; set; } = "";
        public string Size { get; set; } = "";
        public SpecPart PartSize { get; set; }

    }

}
