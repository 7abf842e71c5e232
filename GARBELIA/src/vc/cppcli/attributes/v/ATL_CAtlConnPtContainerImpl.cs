/*
 * Declares fixed-size opaque native blocks and a set of assembly-level attribute types. Each
 * OpaqueBlockN takes the byte count set by its StructLayout Size and has one private long as its
 * only field, so managed code can hold or point at the memory without seeing its layout.
 * NativeCppClass marks each block as a native type. The CppInlineNamespaceAttribute classes repeat
 * one shape across several namespaces, which makes each a distinct type that can be applied many
 * times to an assembly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Size 116 sets the total; only the first 8 bytes are named, by storage, and the rest is unnamed
/// space.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 116)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock116
{
    /// <summary>
    /// The long gives the struct 8-byte alignment; no code in this file reads or writes its value.
    /// </summary>
    private long storage;
}

/// <summary>
/// The attribute order differs from OpaqueBlock116, which has no effect; the blocks differ only in
/// Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 118)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock118
{
    private long storage;
}
[StructLayout(LayoutKind.Sequential, Size = 120)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock120
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 122)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock122
{
    private long storage;
}

/// <summary>
/// At 27 bytes this is the smallest block here, still more than the 8 bytes storage takes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 27)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock27
{
    private long storage;
}

/// <summary>
/// Sizes are listed out of numeric order; each block's name suffix matches its Size, so find a
/// block by that number.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 130)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock130
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 134)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock134
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock28
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 29)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock29
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 30)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock30
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 31)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock31
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 174)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock174
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock32
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 33)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock33
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 34)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock34
{
    private long storage;
}

/// <summary>
/// A 204-byte block: storage covers bytes 0 to 7, and the other 196 bytes are reserved space.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 204)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock204
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 35)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock35
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 212)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock212
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock36
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 220)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock220
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 224)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock224
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 37)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock37
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock38
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 39)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock39
{
    private long storage;
}

/// <summary>
/// At 248 bytes, this is the largest of these blocks.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 248)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock248
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock40
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 41)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock41
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 42)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock42
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock43
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock44
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 45)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock45
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 46)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock46
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 47)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock47
{
    private long storage;
}

/// <summary>
/// 48 bytes: the long plus 40 reserved bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock48
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 49)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock49
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 50)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock50
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 51)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock51
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 52)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock52
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 53)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock53
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 54)]
[UnsafeValueType]
[NativeCppClass]
internal unsafe struct OpaqueBlock54
{
    private long storage;
}

[StructLayout(LayoutKind.Sequential, Size = 55)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock55
{
    private long storage;
}

/// <summary>
/// 56 bytes, the end of the unbroken run of blocks from 27 to 56 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
[UnsafeValueType]
internal unsafe struct OpaqueBlock56
{
    private long storage;
}

namespace vc.cppcli.attributes.v
{
    /// <summary>
    /// Usable only on assemblies and more than once, so one assembly can carry several of these.
    /// The single string goes in through the primary constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}

namespace vc.cppcli.attributes.ab
{   
    /// <summary>
    /// Same declaration as in vc.cppcli.attributes.v, but the separate namespace makes it a
    /// different type, so a lookup for one does not find the other.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}
namespace vc.cppcli.attributes.ac
{   
    /// <summary>
    /// Another copy, under namespace ac, that differs from the others only by namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}

namespace vc.cppcli.attributes.aa
{
    /// <summary>
    /// Another copy, under namespace aa, that differs from the others only by namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}

namespace vc.cppcli.attributes.ae
{
    /// <summary>
    /// Another copy, under namespace ae, that differs from the others only by namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}

namespace vc.cppcli.attributes.ak
{
    /// <summary>
    /// Another copy, under namespace ak, that differs from the others only by namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}

namespace vc.cppcli.attributes.am
{
    /// <summary>
    /// Another copy, under namespace am, that differs from the others only by namespace.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute(string value) : Attribute
    {
    }
}
