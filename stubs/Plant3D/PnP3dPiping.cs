// Stand-in for the Plant 3D .NET API (PnP3dDataLinks, PnP3dObjects adders, PnP3dTagUtil, PnP3dContentMgd): adding piping parts with their data.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.PnP3dDataLinks
{
    public class DataLinksManager3d
    {
        private static readonly Dictionary<DataLinksManager, DataLinksManager3d> Managers = new Dictionary<DataLinksManager, DataLinksManager3d>();
        private DataLinksManager3d(DataLinksManager dlm) { DataLinksManager = dlm; }
        public DataLinksManager DataLinksManager { get; }

        public static DataLinksManager3d Get3dManager(DataLinksManager dlm)
        {
            if (!Managers.TryGetValue(dlm, out var m)) Managers[dlm] = m = new DataLinksManager3d(dlm);
            return m;
        }
    }
}

namespace Autodesk.ProcessPower.PnP3dObjects
{
    // Adds parts to a drawing's model space and gives each a data row in the line group LineGroupId.
    public class PipingObjectAdder : System.IDisposable
    {
        private readonly DataLinksManager3d _man;
        private readonly Database _db;

        public PipingObjectAdder(DataLinksManager3d man, Database db) { _man = man; _db = db; }
        public int LineGroupId { get; set; } = -1;

        public void Add(PartSizeProperties partSize, Part part)
        {
            var dlm = _man.DataLinksManager;
            if (part.ObjectId.IsNull)
                ((BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(_db).GetObject(OpenMode.ForWrite)).AppendEntity(part);
            if (!ReferenceEquals(part.PartSizeProperties, partSize) && partSize != null && string.IsNullOrEmpty(part.PartSizeProperties.Type))
                part.PartSizeProperties.AssignFrom(partSize);
            var size = part.PartSizeProperties;
            var values = size.PropNames.Cast<string>().ToDictionary(n => n, n => System.Convert.ToString(size.PropValue(n)));
            values["Spec"] = size.Spec;
            values["NominalDiameter"] = size.NominalDiameter.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (LineGroupId >= 0)
            {
                var line = dlm.GetPnPDatabase().GetRow(LineGroupId);
                if (line?["Tag"] != null) values["LineNumberTag"] = (string)line["Tag"];
            }
            int row = dlm.Link(part.ObjectId, string.IsNullOrEmpty(size.Type) ? part.GetRXClass().Name : size.Type, values);
            size.PartId = row;
            if (LineGroupId >= 0) dlm.Relate("P3dLineGroupPartRelationship", "LineGroup", LineGroupId, "Part", row);
        }

        public void Dispose() { }
    }

    public class ConnectionManager { }
}

namespace Autodesk.ProcessPower.PnP3dTagUtil
{
    public static class PnP3dTagFormat
    {
        // Row id of the line group with this line number in the piping data, made when missing.
        public static int findOrCreateNewLineGroup(string lineNumber)
        {
            var dlm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            var table = dlm.GetPnPDatabase().Tables["PipeLineGroup"];
            var row = table?.Rows.FirstOrDefault(r => (string)r["Tag"] == lineNumber);
            if (row != null) return row.RowId;
            return dlm.GetPnPDatabase().AddRow("PipeLineGroup", new Dictionary<string, string> { ["Tag"] = lineNumber, ["LineNumberTag"] = lineNumber }).RowId;
        }

        /// <summary>
        /// This stub gives back the class name unchanged, whereas Plant 3D looks up the tag format
        /// set for that class.
        /// </summary>
        public static string getTagFormatName(string className) => className;
    }
}

namespace Autodesk.ProcessPower.PnP3dContentMgd
{
    // Makes the block that draws a part (one block per part type and size in a drawing).
    public class ContentManager
    {
        private static readonly ContentManager Instance = new ContentManager();
        public static ContentManager GetContentManager() => Instance;

        public ObjectId GetSymbol(PartSizeProperties part, Database db, Units units)
        {
            var name = "*PNP_" + part.Type + "_" + part.NominalDiameter.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "_" + units;
            var bt = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForWrite);
            return bt.Has(name) ? bt[name] : bt.Add(new BlockTableRecord { Name = name });
        }
    }

    public abstract class PnP3dContentAdapter
    {
        public enum imageType { thumbnail = 0, large = 1 }
        // Catalog pictures are not held by the stand-in.
        public virtual System.Drawing.Bitmap getImage(PartsRepository.Part part, imageType type) => null;
    }

    public class PnP3dACPAdapter : PnP3dContentAdapter { }
}
