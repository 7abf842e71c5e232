using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnPDataLinks;
using Autodesk.ProcessPower.PnID;
using Autodesk.ProcessPower.PnP3dCatalog;
using System.Collections.Generic;
using Autodesk.ProcessPower.PnP3dPipeUI;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.ProjectManager;
using PnP = Autodesk.ProcessPower.ProjectManager.Project;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.P3dProjectParts;
using Autodesk.ProcessPower.Parameters;
using Autodesk.ProcessPower.PnP3dDataLinkManager;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.ProcessPower.PnPObjects;
using Autodesk.ProcessPower.DataObjects;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
     /// <summary>
     /// Part data read from a drawing: property names and values, class name, short description and
     /// object id. IsPlant3d and IsStructural mark the kind of part. PropNames and PropValues are
     /// parallel lists, and nothing here keeps them the same length.
     /// </summary>
     [Serializable]
    public class Plant3DPartData : CECurve
    {
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public string PnPClassName { get; set; } = "";
        public string ShortDescription { get; set; } = "";
        public ObjectId ObjectId { get; set; } = ObjectId.Null;
        public bool IsStructural { get; set; }
        public string StructuralName { get; set; } = "";
        public bool IsPlant3d { get; set; } = false;
    } 
}
