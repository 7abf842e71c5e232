/*
 * Plain bag of text fields describing one element's category, family, level, size, cost and
 * material values for display, tied to a Revit ElementId.
 */
using System;
using Autodesk.Revit.DB;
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
        /// <summary>
        /// Links the row back to its Revit element; the caller sets it, since the constructor does
        /// not.
        /// </summary>
        public ElementId EID { get; set; }
        /// <summary>
        /// Every text field starts empty except Length and Height, which start as "0.0"; EID is not
        /// set and stays null.
        /// </summary>
        public MaterialData()
		{
            this.Category = "";
            this.Cost = "";
            this.Count = "";
            this.Description = "";
            this.Family = "";
            this.StructuralType = "";
            this.Level = "";
            this.Length = "0.0";
            this.Manufacture = "";
            this.MaterialArea = "";
            this.MaterialName = "";
            this.Height = "0.0";
            this.MaterialUnitWeight = "";
            this.MaterialVolume = "";
            this.Type = "";
        }


    }
}
