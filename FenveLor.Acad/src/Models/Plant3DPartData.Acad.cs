/*
 * Adds one AutoCAD-only member to Plant3DPartData: a settable ObjectId for a drawing object.
 */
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
    // The AutoCAD-bound part of Plant3DPartData; the rest (Models/Plant3DPartData.cs) is shared with the Revit plug-in.
    public partial class Plant3DPartData
    {
        /// <summary>
        /// Starts as ObjectId.Null, so until a caller sets it, IsNull on this id reports that the
        /// part has no drawing object; being a host type, it stays out of the half shared with
        /// Revit.
        /// </summary>
        public ObjectId ObjectId { get; set; } = ObjectId.Null;
    }
}
