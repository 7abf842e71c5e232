// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): the id of an object in a drawing, its handle and id lists.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // An id is the object's handle; handles are unique over all drawings of the process, so an id finds its object.
    public struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        internal static readonly Dictionary<long, DBObject> Registry = new Dictionary<long, DBObject>();

        public ObjectId(long handle)
        {
            Value = handle;
        }

        public static readonly ObjectId Null = default;

        private long Value { get; }
        public IntPtr OldIdPtr => new IntPtr(Value);
        public Handle Handle => new Handle(Value);
        public bool IsNull => Value == 0;
        internal DBObject Object { get { lock (Registry) return Registry.TryGetValue(Value, out var o) ? o : null; } }
        public bool IsValid => Object != null;
        public bool IsResident => Object != null;
        public bool IsWellBehaved => Object != null && !Object.IsErased;
        public bool IsErased => Object?.IsErased ?? false;
        public bool IsEffectivelyErased => Object == null || Object.IsErased;
        public Database Database => Object?.Database;
        public Database OriginalDatabase => Database;
        public RXClass ObjectClass => Object?.GetRXClass();

        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        /// <summary>
        /// AutoCAD opens objects through the top transaction and throws when none is active. This
        /// stub returns the registered object itself, and ForWrite only sets IsWriteEnabled.
        /// </summary>
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            var o = Object;
            if (o == null) throw new Runtime.Exception(ErrorStatus.NullObjectId);
            if (o.IsErased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            o.IsWriteEnabled = mode == OpenMode.ForWrite;
            return o;
        }
        [Obsolete("Use a transaction")]
        public DBObject Open(OpenMode mode) => GetObject(mode);
        [Obsolete("Use a transaction")]
        public DBObject Open(OpenMode mode, bool openErased) => GetObject(mode, openErased);

        public bool Equals(ObjectId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ObjectId other) => Value.CompareTo(other.Value);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public static bool operator <(ObjectId a, ObjectId b) => a.Value < b.Value;
        public static bool operator >(ObjectId a, ObjectId b) => a.Value > b.Value;
        public override string ToString() => "(" + Value + ")";
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
    }

    public class ObjectIdCollection : Collection<ObjectId>
    {
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { foreach (var id in ids) Add(id); }
        public void AddRange(IEnumerable<ObjectId> ids) { foreach (var id in ids) Add(id); }
        public void CopyTo(ObjectId[] array) => CopyTo(array, 0);
        public void Dispose() { }
    }

    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
}
