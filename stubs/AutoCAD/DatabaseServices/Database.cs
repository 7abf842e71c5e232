// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): an in-memory drawing holding its objects by ObjectId.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion { AC1015 = 23, AC1800 = 27, AC1021 = 27, AC1024 = 29, AC1027 = 31, AC1032 = 33, Current = 33, Newest = 33 }
    public enum FileOpenMode { OpenForReadAndReadShare = 1, OpenForReadAndWriteNoShare = 2, OpenForReadAndAllShare = 3, OpenTryForReadShare = 4 }
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2, XrefMangleName = 3, MangleName = 4, Merge = 5 }

    public partial class Database : RXObject
    {
        /// <summary>
        /// One handle counter is shared by every Database in the process, so a new drawing's
        /// handles carry on from the last one issued anywhere, unlike AutoCAD, where each drawing
        /// has its own handle seed.
        /// </summary>
        private static long _nextHandle = 0x100;
        private readonly List<ObjectId> _ids = new List<ObjectId>();

        public Database() : this(true, false) { }

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            var bt = new BlockTable(); BlockTableId = AddObject(bt, ObjectId.Null);
            var lt = new LayerTable(); LayerTableId = AddObject(lt, ObjectId.Null);
            RegAppTableId = AddObject(new RegAppTable(), ObjectId.Null);
            LinetypeTableId = AddObject(new LinetypeTable(), ObjectId.Null);
            TextStyleTableId = AddObject(new TextStyleTable(), ObjectId.Null);
            UcsTableId = AddObject(new UcsTable(), ObjectId.Null);
            if (!buildDefaultDrawing) return;
            bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            bt.AddRecord(new BlockTableRecord { Name = BlockTableRecord.PaperSpace });
            Clayer = lt.AddRecord(new LayerTableRecord { Name = "0" });
            ((RegAppTable)RegAppTableId.Object).AddRecord(new RegAppTableRecord { Name = "ACAD" });
            ((LinetypeTable)LinetypeTableId.Object).AddRecord(new LinetypeTableRecord { Name = "Continuous" });
            Textstyle = ((TextStyleTable)TextStyleTableId.Object).AddRecord(new TextStyleTableRecord { Name = "Standard" });
            CurrentSpaceId = bt[BlockTableRecord.ModelSpace];
        }

        // Puts an object into this drawing under a new id (owner may be null).
        internal ObjectId AddObject(DBObject obj, ObjectId ownerId)
        {
            if (!obj.ObjectId.IsNull) return obj.ObjectId;
            long h;
            lock (ObjectId.Registry) { h = ++_nextHandle; ObjectId.Registry[h] = obj; }
            var id = new ObjectId(h);
            obj.ObjectId = id; obj.Database = this; obj.OwnerId = ownerId;
            _ids.Add(id);
            TransactionManager.TopTransaction?.Track(obj);
            obj.OnAdded();
            ObjectAppended?.Invoke(this, new ObjectEventArgs(obj));
            return id;
        }

        internal void RemoveObject(DBObject obj)
        {
            _ids.Remove(obj.ObjectId);
            lock (ObjectId.Registry) ObjectId.Registry.Remove(obj.ObjectId.Handle.Value);
        }

        // Stand-in addition: every object id of this drawing, in creation order.
        public IReadOnlyList<ObjectId> GetAllObjectIds() => _ids.ToList();

        public ObjectId AddDBObject(DBObject obj) => AddObject(obj, ObjectId.Null);

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; }
        public ObjectId LayerTableId { get; }
        public ObjectId RegAppTableId { get; }
        public ObjectId LinetypeTableId { get; }
        public ObjectId TextStyleTableId { get; }
        public ObjectId UcsTableId { get; }
        public ObjectId CurrentSpaceId { get; set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public string Filename { get; private set; } = "";
        public string OriginalFileName => Filename;
        public int ApproxNumObjects => _ids.Count;
        public int Insunits { get; set; }
        public int Lunits { get; set; } = 2;
        public int Luprec { get; set; } = 4;
        public double Ltscale { get; set; } = 1;
        public bool TileMode { get; set; } = true;
        public Vector3d Ucsxdir { get; set; } = Vector3d.XAxis;
        public Vector3d Ucsydir { get; set; } = Vector3d.YAxis;
        public Point3d Ucsorg { get; set; }
        public Point3d Extmin { get; private set; } = new Point3d(1e20, 1e20, 1e20);
        public Point3d Extmax { get; private set; } = new Point3d(-1e20, -1e20, -1e20);
        /// <summary>
        /// Paper space extents here simply repeat the model space Extmin and Extmax, whereas
        /// AutoCAD keeps paper space extents separately.
        /// </summary>
        public Point3d Pextmin => Extmin;
        public Point3d Pextmax => Extmax;

        public event ObjectEventHandler ObjectAppended;
        public event ObjectEventHandler ObjectModified;
        public event ObjectErasedEventHandler ObjectErased;
        internal void RaiseModified(DBObject o) => ObjectModified?.Invoke(this, new ObjectEventArgs(o));
        internal void RaiseErased(DBObject o, bool erased) => ObjectErased?.Invoke(this, new ObjectErasedEventArgs(o, erased));

        // Recomputes Extmin/Extmax from the model space entities.
        public void UpdateExt(bool bBestFit)
        {
            // bBestFit is ignored, and if no model space entity has extents, Extmin and Extmax
            // keep their earlier values.
            var ms = (BlockTableRecord)SymbolUtilityServices.GetBlockModelSpaceId(this).Object;
            Extents3d? ext = null;
            foreach (ObjectId id in ms)
            {
                if (!(id.Object is Entity e) || e.IsErased || !e.HasExtents) continue;
                var ee = e.GeometricExtents;
                if (ext == null) ext = ee; else { var x = ext.Value; x.AddExtents(ee); ext = x; }
            }
            if (ext != null) { Extmin = ext.Value.MinPoint; Extmax = ext.Value.MaxPoint; }
        }

        public void ReadDwgFile(string fileName, FileOpenMode mode, bool allowCPConversion, string password)
        {
            // Only files written by this stub's SaveAs can be read, and mode, allowCPConversion
            // and password go unused, unlike AutoCAD, which opens binary DWG files and needs the
            // password for encrypted ones.
            if (!File.Exists(fileName)) throw new Runtime.Exception(ErrorStatus.FileNotFound, fileName);
            ReadFile(fileName);
            Filename = fileName;
        }
        public void ReadDwgFile(string fileName, FileShare share, bool allowCPConversion, string password)
            => ReadDwgFile(fileName, FileOpenMode.OpenForReadAndAllShare, allowCPConversion, password);

        /// <summary>
        /// Does nothing here, whereas AutoCAD loads the remaining objects and releases the file;
        /// ReadFile has already read the whole file.
        /// </summary>
        public void CloseInput(bool closeFile) { }

        // Writes the drawing's objects to a file that ReadDwgFile reads back (the stand-in has no DWG writer).
        public void SaveAs(string fileName, DwgVersion version)
        {
            WriteFile(fileName, version);
            Filename = fileName;
        }
        public void SaveAs(string fileName, bool bBakAndRename, DwgVersion version, object security) => SaveAs(fileName, version);

        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
            => id.Database.CloneInto(identifiers, id, mapping);

        public void DeepCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, bool deferTranslation)
            => CloneInto(identifiers, id, mapping);

        private void CloneInto(ObjectIdCollection identifiers, ObjectId ownerId, IdMapping mapping)
        {
            var owner = ownerId.Object;
            foreach (ObjectId src in identifiers)
            {
                var o = src.Object; if (o == null) continue;
                var copy = o.CloneObject();
                ObjectId newId = owner is BlockTableRecord btr && copy is Entity ent ? btr.AppendEntity(ent) : AddObject(copy, ownerId);
                // Every pair is marked as not primary, whereas AutoCAD marks the objects that were
                // passed in as primary.
                mapping?.Add(new IdPair(src, newId, true, false, true));
            }
        }

        // The host drawing and, under it, one node per block that references an external drawing.
        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts)
        {
            // includeGhosts is ignored, and only blocks of the host are listed, so references
            // nested inside the referenced drawings do not appear as they would in AutoCAD.
            var root = new XrefGraphNode(System.IO.Path.GetFileNameWithoutExtension(Filename), ObjectId.Null, this, XrefStatus.Resolved);
            foreach (ObjectId id in (BlockTable)BlockTableId.Object)
                if (id.Object is BlockTableRecord b && b.IsFromExternalReference)
                    root.Children.Add(new XrefGraphNode(b.Name, id, b.XrefDatabase, b.XrefDatabase != null ? XrefStatus.Resolved : XrefStatus.Unresolved));
            return new XrefGraph(root);
        }
        public object Tables => null;

        public static Database FromObject(DBObject o) => o.Database;
    }

    public enum XrefStatus { NotAnXref = 0, Resolved = 1, Unloaded = 2, Unreferenced = 3, FileNotFound = 4, Unresolved = 5 }

    public class GraphNode
    {
        internal List<GraphNode> Children { get; } = new List<GraphNode>();
        public int NumOut => Children.Count;
        public GraphNode Out(int index) => Children[index];
    }

    public class XrefGraphNode : GraphNode
    {
        internal XrefGraphNode(string name, ObjectId btrId, Database db, XrefStatus status) { Name = name; BlockTableRecordId = btrId; Database = db; XrefStatus = status; }
        public string Name { get; }
        public ObjectId BlockTableRecordId { get; }
        public Database Database { get; }
        public XrefStatus XrefStatus { get; }
    }

    public class XrefGraph
    {
        internal XrefGraph(XrefGraphNode root) { RootNode = root; }
        public XrefGraphNode RootNode { get; }
        public XrefGraphNode HostDrawing => RootNode;
        public int NumNodes => 1 + RootNode.NumOut;
    }

    public class IdPair
    {
        public IdPair(ObjectId key, ObjectId value, bool isCloned, bool isPrimary, bool isOwnerXlated)
        {
            Key = key; Value = value; IsCloned = isCloned; IsPrimary = isPrimary; IsOwnerXlated = isOwnerXlated;
        }
        public ObjectId Key { get; }
        public ObjectId Value { get; }
        public bool IsCloned { get; }
        public bool IsPrimary { get; }
        public bool IsOwnerXlated { get; }
    }

    public class IdMapping : IEnumerable<IdPair>, IDisposable
    {
        private readonly Dictionary<ObjectId, IdPair> _pairs = new Dictionary<ObjectId, IdPair>();
        public void Add(IdPair pair) => _pairs[pair.Key] = pair;
        public IdPair this[ObjectId key] => _pairs[key];
        public bool Contains(ObjectId key) => _pairs.ContainsKey(key);
        public IEnumerator<IdPair> GetEnumerator() => _pairs.Values.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
    }

    public static class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => ((BlockTable)db.BlockTableId.Object)[BlockTableRecord.ModelSpace];
        public static ObjectId GetBlockPaperSpaceId(Database db) => ((BlockTable)db.BlockTableId.Object)[BlockTableRecord.PaperSpace];
        public static bool IsBlockModelSpaceName(string name) => string.Equals(name, BlockTableRecord.ModelSpace, StringComparison.OrdinalIgnoreCase);
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny("<>/\\\":;?*=`".ToCharArray()) >= 0 || (!allowVerticalBar && name.Contains("|")))
                throw new Runtime.Exception(ErrorStatus.InvalidInput, name);
        }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);
    public delegate void ObjectErasedEventHandler(object sender, ObjectErasedEventArgs e);
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject o) { DBObject = o; }
        public DBObject DBObject { get; }
    }
    public class ObjectErasedEventArgs : ObjectEventArgs
    {
        public ObjectErasedEventArgs(DBObject o, bool erased) : base(o) { Erased = erased; }
        public bool Erased { get; }
    }
}
