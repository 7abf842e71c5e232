// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices): the id of an object in a drawing.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public struct ObjectId : IEquatable<ObjectId>
    {
        public ObjectId(long handle)
        {
            Handle = handle;
        }

        public static readonly ObjectId Null = default;

        public long Handle { get; }
        public bool IsNull => Handle == 0;

        public bool Equals(ObjectId other) => Handle == other.Handle;
        public override bool Equals(object obj) => obj is ObjectId other && Equals(other);
        public override int GetHashCode() => Handle.GetHashCode();
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
    }
}
