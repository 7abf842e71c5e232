/*
 * Collects imported drawing names with the object id sets brought in from them.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace FenveLor.Models
{
    class ImportedDwgsData
    {   
        public List<string> DwgNames { get; set; }
        public List<ObjectIdCollection> DwgObjects { get; set; }       
        /// <summary>
        /// Both lists start empty, and nothing here keeps them the same length.
        /// </summary>
        public ImportedDwgsData() 
        {
            DwgNames = new List<string>();
            DwgObjects = new List<ObjectIdCollection>();
        }
    }
}
