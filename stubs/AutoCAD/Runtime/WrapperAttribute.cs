// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Runtime): marks a managed wrapper of a native class.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WrapperAttribute : Attribute
    {
        public WrapperAttribute(string nativeClassName)
        {
            NativeClassName = nativeClassName;
        }

        public string NativeClassName { get; }

        // Stand-in addition: the DXF name of the wrapped class (RXClass.DxfName).
        public string DxfName { get; set; }
    }
}
