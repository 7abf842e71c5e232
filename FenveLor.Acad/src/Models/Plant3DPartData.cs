/*
 * Serializable part data extending CECurve with Plant 3D class, description, line, diameter and
 * structural details.
 */
using System;
using System.Collections.Generic;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
     [Serializable]
    public partial class Plant3DPartData : CECurve
    {
        /// <summary>
        /// PropNames and PropValues are separate lists. Nothing here keeps them the same length or
        /// pairs them by index. IsPlant3d and IsStructural both default to false.
        /// </summary>
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public string PnPClassName { get; set; } = "";
        public string ShortDescription { get; set; } = "";
        public bool IsStructural { get; set; }
        public string StructuralName { get; set; } = "";
        public bool IsPlant3d { get; set; } = false;
        public string LineNumberTag { get; set; } = "";
        public string NominalDiameter { get; set; } = "";
        public string PartSizeLongDesc { get; set; } = "";
    } 
}
