/*
 * Plain container for one element's material and quantity details, mostly stored as text. The
 * constructor gives every string property a non-null starting value.
 */
namespace FenveLor.ViewModels
{
    public class MaterialData
    {
        public string Category { get; set; }
        public string Cost { get; set; }
        public string Count { get; set; }
        public string Description { get; set; }
        public string Family { get; set; }
        public string StructuralType { get; set; }
        public string Level { get; set; }
        public string Length { get; set; }
        public string Height { get; set; }
        public string Manufacture { get; set; }
        public string MaterialArea { get; set; }
        public string MaterialName { get; set; }
        public string MaterialUnitWeight { get; set; }
        public string MaterialVolume { get; set; }
        public string Type { get; set; }
        public Autodesk.Revit.DB.ElementId EID { get; set; }
        /// <summary>
        /// Length and Height start as "0.0" and the other strings start as "". EID is not set here,
        /// so it stays null until assigned.
        /// </summary>
        public MaterialData()
        {
            Category = "";
            Cost = "";
            Count = "";
            Description = "";
            Family = "";
            StructuralType = "";
            Level = "";
            Length = "0.0";
            Manufacture = "";
            MaterialArea = "";
            MaterialName = "";
            Height = "0.0";
            MaterialUnitWeight = "";
            MaterialVolume = "";
            Type = "";
        }
    }
}
