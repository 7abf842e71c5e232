// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime): runtime classes, errors, command and extension attributes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }
        /// <summary>
        /// Always zero here, while the real property gives the address of the wrapped native
        /// object.
        /// </summary>
        public IntPtr UnmanagedObject => IntPtr.Zero;
        public void Dispose() { Dispose(true); IsDisposed = true; }
        protected virtual void Dispose(bool disposing) { }
    }

    public abstract class RXObject : DisposableWrapper
    {
        public virtual RXClass GetRXClass() => RXClass.GetClass(GetType());
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
        /// <summary>
        /// Here this is a shallow copy of the managed wrapper. The real Clone copies the wrapped
        /// native object.
        /// </summary>
        public virtual object Clone() => MemberwiseClone();
    }

    // The runtime class of an object: Name is the native class name (e.g. "AcDbLine"), DxfName its DXF name ("LINE").
    public class RXClass
    {
        private static readonly Dictionary<Type, RXClass> ByType = new Dictionary<Type, RXClass>();

        // Stand-in addition: a class known only by name (a custom object of another module).
        public RXClass(string name, string dxfName, RXClass myParent)
        {
            Name = name; DxfName = dxfName; MyParent = myParent;
        }

        public string Name { get; }
        public string DxfName { get; }
        public RXClass MyParent { get; }
        public string AppName => "";

        public bool IsDerivedFrom(RXClass other)
        {
            for (var c = this; c != null; c = c.MyParent)
                if (c.Name == other.Name) return true;
            return false;
        }

        public static RXClass GetClass(Type type)
        {
            lock (ByType)
            {
                if (ByType.TryGetValue(type, out var c)) return c;
                var attr = type.GetCustomAttribute<WrapperAttribute>(false);
                var parent = type.BaseType != null && typeof(RXObject).IsAssignableFrom(type.BaseType) && type.BaseType != typeof(RXObject)
                    ? GetClass(type.BaseType) : null;
                c = attr != null ? new RXClass(attr.NativeClassName, attr.DxfName ?? "", parent) : parent ?? new RXClass("AcRxObject", "", null);
                ByType[type] = c;
                return c;
            }
        }

        public override string ToString() => Name;
    }

    public enum ErrorStatus
    {
        OK = 0, NotApplicable = 3, InvalidInput = 4, KeyNotFound = 18, DuplicateKey = 19, InvalidIndex = 21,
        WasErased = 52, NotOpenForWrite = 55, NullObjectId = 60, WrongObjectType = 62, NullEntityPointer = 83,
        InvalidKey = 68, NotImplementedYet = 85, DuplicateRecordName = 120, LockViolation = 126,
        UserBreak = 200, InvalidDwgVersion = 160, FileNotFound = 189
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(ErrorStatus errorStatus) : base(errorStatus.ToString()) { ErrorStatus = errorStatus; }
        public Exception(ErrorStatus errorStatus, string message) : base(message) { ErrorStatus = errorStatus; }
        public ErrorStatus ErrorStatus { get; }
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoPerspective = 8, NoMultiple = 16, NoTileMode = 32,
        NoPaperSpace = 64, NoOem = 256, Undefined = 512, InProgress = 1024, Defun = 2048, NoNewStack = 65536,
        NoInternalLock = 131072, DocReadLock = 524288, DocExclusiveLock = 1048576, Session = 2097152,
        Interruptible = 4194304, NoHistory = 8388608, NoUndoMarker = 16777216, NoBlockEditor = 33554432
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { Flags = flags; }
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags) : this(globalName, flags) { GroupName = groupName; }
        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags) : this(groupName, globalName, flags) { LocalizedNameId = localizedNameId; }
        public string GlobalName { get; }
        public string GroupName { get; }
        public string LocalizedNameId { get; }
        public CommandFlags Flags { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CommandClassAttribute : Attribute
    {
        public CommandClassAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
