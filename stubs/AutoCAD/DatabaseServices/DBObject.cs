// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): database objects, transactions, xdata.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Wrapper("AcDbObject")]
    public class DBObject : Drawable
    {
        private ResultBuffer _xdata;

        public ObjectId ObjectId { get; internal set; }
        public ObjectId Id => ObjectId;
        public Database Database { get; internal set; }
        public ObjectId OwnerId { get; internal set; }
        public Handle Handle => ObjectId.Handle;
        public bool IsErased { get; private set; }
        public bool IsWriteEnabled { get; internal set; } = true;
        public bool IsReadEnabled => true;
        public bool IsNewObject => ObjectId.IsNull;
        public bool IsAProxy => false;

        internal virtual void OnAdded() { }

        public void Erase() => Erase(true);
        public virtual void Erase(bool erasing)
        {
            IsErased = erasing;
            Database?.RaiseErased(this, erasing);
        }

        public void UpgradeOpen() => IsWriteEnabled = true;
        public void DowngradeOpen() => IsWriteEnabled = false;
        /// <summary>
        /// Close and Cancel do nothing in this stub, so Cancel keeps every change, whereas
        /// AutoCAD's Cancel discards changes made since the object was opened.
        /// </summary>
        public void Close() { }
        public void Cancel() { }

        // Xdata: the whole buffer is groups of (1001 app name, values...).
        public ResultBuffer XData
        {
            get => _xdata == null ? null : new ResultBuffer(_xdata.AsArray());
            set
            {
                if (value == null) return;
                var groups = SplitXData(_xdata);
                foreach (var g in SplitXData(value)) groups[g.Key] = g.Value;
                var all = groups.Where(g => g.Value.Count > 1).SelectMany(g => g.Value).ToArray();
                _xdata = all.Length == 0 ? null : new ResultBuffer(all);
                Database?.RaiseModified(this);
            }
        }

        public ResultBuffer GetXDataForApplication(string applicationName)
        {
            var groups = SplitXData(_xdata);
            var key = groups.Keys.FirstOrDefault(k => string.Equals(k, applicationName, StringComparison.OrdinalIgnoreCase));
            return key == null ? null : new ResultBuffer(groups[key].ToArray());
        }

        private static Dictionary<string, List<TypedValue>> SplitXData(ResultBuffer rb)
        {
            var groups = new Dictionary<string, List<TypedValue>>(StringComparer.OrdinalIgnoreCase);
            if (rb == null) return groups;
            List<TypedValue> cur = null;
            foreach (TypedValue tv in rb)
            {
                if (tv.TypeCode == (short)DxfCode.ExtendedDataRegAppName)
                {
                    cur = new List<TypedValue> { tv };
                    groups[(string)tv.Value] = cur;
                }
                else cur?.Add(tv);
            }
            return groups;
        }

        // Copy of this object, not yet in a drawing.
        internal DBObject CloneObject()
        {
            var c = (DBObject)MemberwiseClone();
            c.ObjectId = ObjectId.Null; c.Database = null; c.OwnerId = ObjectId.Null;
            c.IsErased = false;
            c.CopyState(this);
            return c;
        }

        // Deep-copies mutable state held by reference.
        protected virtual void CopyState(DBObject source) { }

        public override object Clone() => CloneObject();
    }

    public abstract class Drawable : RXObject
    {
        public virtual ObjectId Id => ObjectId.Null;
        public virtual bool IsPersistent => true;
    }

    public class TransactionManager : RXObject
    {
        private readonly List<Transaction> _stack = new List<Transaction>();
        internal TransactionManager(Database db) { Database = db; }
        public Database Database { get; }
        public int NumberOfActiveTransactions => _stack.Count;
        public Transaction TopTransaction => _stack.Count == 0 ? null : _stack[_stack.Count - 1];

        public Transaction StartTransaction() { var t = new Transaction(this); _stack.Add(t); return t; }
        public OpenCloseTransaction StartOpenCloseTransaction() => new OpenCloseTransaction(this);
        internal void End(Transaction t) => _stack.Remove(t);

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);
        public void QueueForGraphicsFlush() { }
        public void FlushGraphics() { }
        public void EnableGraphicsFlush(bool enable) { }
    }

    // Objects read and changed in place; ones added under the transaction are taken out again if it is not committed.
    public class Transaction : RXObject
    {
        private readonly TransactionManager _tm;
        private readonly List<DBObject> _added = new List<DBObject>();
        private bool _done;

        internal Transaction(TransactionManager tm) { _tm = tm; }
        public TransactionManager TransactionManager => _tm;
        public bool IsCommitted { get; private set; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);
        /// <summary>
        /// This stub ignores forceOpenOnLockedLayer, while AutoCAD refuses a write open of an
        /// entity on a locked layer unless it is true.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer) => id.GetObject(mode, openErased);

        // Objects put into the drawing while this transaction is open; AddNewlyCreatedDBObject(obj, false) keeps one on abort.
        internal void Track(DBObject obj) { if (!_added.Contains(obj)) _added.Add(obj); }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) Track(obj);
            else _added.Remove(obj);
        }

        public virtual void Commit() { IsCommitted = true; Finish(); }
        public virtual void Abort()
        {
            if (_done) return;
            foreach (var o in _added)
            {
                if (o.Database == null) continue;
                if (o.OwnerId.Object is BlockTableRecord btr) btr.Remove(o.ObjectId);
                o.Database.RemoveObject(o);
            }
            Finish();
        }

        private void Finish() { _done = true; _tm.End(this); }

        protected override void Dispose(bool disposing) { if (!_done) Abort(); }
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager tm) : base(tm) { }
    }
}
