// Stand-in for the Plant 3D .NET API (Autodesk.ProcessPower.DataLinks, DataObjects): data rows linked to drawing objects.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataObjects;

namespace Autodesk.ProcessPower.DataLinks
{
    // The id of a drawing object as the data layer knows it.
    public struct PpObjectId : IEquatable<PpObjectId>
    {
        public PpObjectId(ObjectId id) { ObjectId = id; }
        public ObjectId ObjectId { get; }
        public string DwgId => ObjectId.Database?.Filename ?? "";
        public long DbHandle => ObjectId.Handle.Value;
        public bool Equals(PpObjectId other) => ObjectId == other.ObjectId;
        public override bool Equals(object obj) => obj is PpObjectId p && Equals(p);
        public override int GetHashCode() => ObjectId.GetHashCode();
    }

    public class PpObjectIdArray : List<PpObjectId> { }

    public class DataLinksManager
    {
        private readonly Dictionary<ObjectId, int> _rowOf = new Dictionary<ObjectId, int>();

        public DataLinksManager(string name) { Name = name; }

        // A saved drawing takes the data rows of its linked objects along; read back, each object is linked to a new row
        // of the same class and values in the same part of the current project.
        static DataLinksManager() => Database.KeepOutsideData("DataLinks", SaveRow, ReadRow);

        private static object SaveRow(ObjectId id)
        {
            var parts = PlantInstance.PlantApplication.CurrentProject?.ProjectParts;
            if (parts == null) return null;
            foreach (var part in parts)
            {
                var row = part.Value.DataLinksManager.Db.GetRow(part.Value.DataLinksManager.FindAcPpRowId(id));
                if (row != null) return new object[] { part.Key, row.Table.Name, new Dictionary<string, string>(row.Values) };
            }
            return null;
        }

        private static void ReadRow(ObjectId id, object data)
        {
            var a = (object[])data;
            PlantInstance.PlantApplication.CurrentProject.ProjectParts[(string)a[0]].DataLinksManager.Link(id, (string)a[1], (Dictionary<string, string>)a[2]);
        }

        public string Name { get; }
        private PnPDatabase Db { get; } = new PnPDatabase();
        public PnPDatabase GetPnPDatabase() => Db;

        // The manager of the project part that holds this drawing (the piping part in the stand-in).
        public static DataLinksManager GetManager(Database db) => PlantInstance.PlantApplication.CurrentProject?.ProjectParts["Piping"].DataLinksManager;

        // Stand-in addition: links a drawing object to a new data row of the given class and returns the row id.
        public int Link(ObjectId id, string className, IDictionary<string, string> properties)
        {
            var row = Db.AddRow(className, properties);
            row.LinkedObject = id;
            _rowOf[id] = row.RowId;
            return row.RowId;
        }

        // Stand-in addition: relates two rows (e.g. "P3dLineGroupPartRelationship", "Part", partRow, "LineGroup", groupRow).
        public void Relate(string relationship, string role1, int rowId1, string role2, int rowId2) => Db.Relations.Add(Tuple.Create(relationship, role1, rowId1, role2, rowId2));

        public bool HasLinks(ObjectId id) => _rowOf.ContainsKey(id);
        public bool HasLinks(PpObjectId id) => HasLinks(id.ObjectId);
        public bool HasLinks(int rowId) => _rowOf.ContainsValue(rowId);
        public int FindAcPpRowId(ObjectId id) => _rowOf.TryGetValue(id, out var r) ? r : -1;
        public int FindAcPpRowId(PpObjectId id) => FindAcPpRowId(id.ObjectId);
        public PpObjectId MakeAcPpObjectId(ObjectId id) => new PpObjectId(id);
        public ObjectId MakeAcDbObjectId(PpObjectId id) => id.ObjectId;
        public PpObjectIdArray FindAcPpObjectIds(int rowId)
        {
            var a = new PpObjectIdArray();
            foreach (var kv in _rowOf) if (kv.Value == rowId) a.Add(new PpObjectId(kv.Key));
            return a;
        }
        public ObjectId FindAcDbObjectId(int rowId) => _rowOf.FirstOrDefault(kv => kv.Value == rowId).Key;

        public string GetObjectClassname(int rowId) => Db.GetRow(rowId)?.Table.Name ?? "";
        public string GetObjectClassname(ObjectId id) => GetObjectClassname(FindAcPpRowId(id));

        /// <summary>
        /// The stub ignores bDisplayName and always returns the stored column names, while the real
        /// call returns display names when it is true.
        /// </summary>
        public List<KeyValuePair<string, string>> GetAllProperties(int rowId, bool bDisplayName)
        {
            var row = Db.GetRow(rowId);
            return row == null ? new List<KeyValuePair<string, string>>() : row.Values.Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value)).ToList();
        }
        public List<KeyValuePair<string, string>> GetAllProperties(ObjectId id, bool bDisplayName) => GetAllProperties(FindAcPpRowId(id), bDisplayName);
        public List<KeyValuePair<string, string>> GetAllProperties(PpObjectId id, bool bDisplayName) => GetAllProperties(id.ObjectId, bDisplayName);

        // Values of the named properties, in order; a name the row lacks gives an empty string.
        public StringCollection GetProperties(int rowId, StringCollection names, bool bDisplayName)
        {
            // bDisplayName is ignored here too, so names are matched against the stored column
            // names only. The real call can use display names.
            var result = new StringCollection();
            var row = Db.GetRow(rowId);
            if (row == null) return result;
            foreach (var n in names) result.Add(row.Values.TryGetValue(n, out var v) ? v : "");
            return result;
        }
        public StringCollection GetProperties(ObjectId id, StringCollection names, bool bDisplayName) => GetProperties(FindAcPpRowId(id), names, bDisplayName);
        public StringCollection GetProperties(PpObjectId id, StringCollection names, bool bDisplayName) => GetProperties(id.ObjectId, names, bDisplayName);

        public void SetProperties(int rowId, StringCollection names, StringCollection values)
        {
            var row = Db.GetRow(rowId) ?? throw new ArgumentException("No data row " + rowId);
            for (int i = 0; i < names.Count; i++) row.Values[names[i]] = i < values.Count ? values[i] : "";
        }
        public void SetProperties(ObjectId id, StringCollection names, StringCollection values) => SetProperties(FindAcPpRowId(id), names, values);
        public void SetProperties(PpObjectId id, StringCollection names, StringCollection values) => SetProperties(id.ObjectId, names, values);

        // Row ids of the objects linked in this drawing.
        public PnPRowIdArray SelectAcPpRowIds(Database db)
        {
            var a = new PnPRowIdArray();
            foreach (var kv in _rowOf) if (kv.Key.Database == db && !kv.Key.IsErased) a.Add(kv.Value);
            return a;
        }

        public PnPRowIdArray GetRelatedRowIds(string relationshipTypeName, string role1, int rowId1, string role2)
        {
            var a = new PnPRowIdArray();
            foreach (var r in Db.Relations)
            {
                if (r.Item1 != relationshipTypeName) continue;
                if (r.Item2 == role1 && r.Item3 == rowId1 && r.Item4 == role2) a.Add(r.Item5);
                else if (r.Item4 == role1 && r.Item5 == rowId1 && r.Item2 == role2) a.Add(r.Item3);
            }
            return a;
        }

        public void AcceptChanges() => Db.AcceptChanges();
    }
}

namespace Autodesk.ProcessPower.DataObjects
{
    public class PnPRowIdArray : LinkedList<int>
    {
        public void Add(int rowId) => AddLast(rowId);
    }

    public class PnPDatabase
    {
        private int _nextRow;
        internal List<Tuple<string, string, int, string, int>> Relations { get; } = new List<Tuple<string, string, int, string, int>>();
        public PnPTableCollection Tables { get; } = new PnPTableCollection();
        public int ChangesAccepted { get; private set; }

        // Stand-in addition: declares a class table under its base class table (every table ends at "PnPBase").
        public PnPTable AddTable(string name, string baseTableName)
        {
            var t = Tables.GetOrAdd(name);
            t.BaseTable = Tables.GetOrAdd(string.IsNullOrEmpty(baseTableName) ? "PnPBase" : baseTableName);
            return t;
        }

        public PnPRow AddRow(string table, IDictionary<string, string> values)
        {
            var t = Tables[table] ?? AddTable(table, "PnPBase");
            var row = new PnPRow(t, ++_nextRow);
            if (values != null) foreach (var kv in values) row.Values[kv.Key] = kv.Value;
            row.Values["PnPID"] = row.RowId.ToString();
            t.Rows.Add(row);
            return row;
        }

        public PnPRow GetRow(int rowId) => Tables.SelectMany(t => t.Rows).FirstOrDefault(r => r.RowId == rowId);
        /// <summary>
        /// Only counts calls here, while the real call writes the pending row changes to the
        /// project database.
        /// </summary>
        public void AcceptChanges() => ChangesAccepted++;
    }

    public class PnPTableCollection : List<PnPTable>
    {
        public PnPTable this[string name] => this.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        internal PnPTable GetOrAdd(string name) { var t = this[name]; if (t == null) { t = new PnPTable(name); Add(t); } return t; }
    }

    public class PnPTable
    {
        internal PnPTable(string name) { Name = name; }
        public string Name { get; }
        public PnPTable BaseTable { get; internal set; }
        public List<PnPRow> Rows { get; } = new List<PnPRow>();

        // Supports "Column=value" conditions joined by AND.
        public PnPRow[] Select(string filterExpression)
        {
            // Other filter syntax, such as OR, LIKE or <, is not parsed here, unlike the real
            // filter. Such text ends up inside a column name or value and matches nothing. A value
            // containing '=' keeps only its part before that sign, so "Tag=A=B" compares Tag with
            // "A".
            var conds = filterExpression.Split(new[] { " AND ", " and " }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Split('=')).Select(p => new { Col = p[0].Trim(), Val = p.Length > 1 ? p[1].Trim().Trim('\'') : "" }).ToList();
            return Rows.Where(r => conds.All(c => r.Values.TryGetValue(c.Col, out var v) && v == c.Val)).ToArray();
        }
    }

    public class PnPRow
    {
        internal PnPRow(PnPTable table, int rowId) { Table = table; RowId = rowId; }
        public PnPTable Table { get; }
        public int RowId { get; }
        internal ObjectId LinkedObject { get; set; }
        internal Dictionary<string, string> Values { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public object this[string columnName]
        {
            get => Values.TryGetValue(columnName, out var v) ? v : null;
            set => Values[columnName] = Convert.ToString(value);
        }
        public void BeginEdit() { }
        public void EndEdit() { }
    }
}
