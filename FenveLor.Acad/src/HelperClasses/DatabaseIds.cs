/*
 * Holds the state gathered for one drawing during export: its file name and database, the object
 * ids of supports and welds, the Plant row ids, the file export data, and the export entities
 * collected for it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System.Collections.Generic;


namespace FenveLor.HelperClasses
{
    internal class DatabaseIds
    {
        internal string FileName { get; set; } = "";
        internal Database db;
        internal ObjectIdCollection SupportIds { get; set; } = new ObjectIdCollection();
        internal ObjectIdCollection WeldsIds { get; set; } = new ObjectIdCollection();
        internal PnPRowIdArray AllIds;
        internal ExportFileData FileExport { get; set; }
        internal List<ExportEntity> _AllExportEnts = new List<ExportEntity>();
    }


}
