/*
 * Reserves 16 bytes for a native object, twice its single long field. Destructor casts the pointer
 * to AcGeEntity3d* and runs AcGeCurve3d_dtor on it.
 */
using static Module1;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GARBELIA.MixedMode;

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal unsafe struct AcGeLineSeg3d
{
    private long storage;

    [SpecialName]
    public static void Destructor(AcGeLineSeg3d* segment)
    {
        AcGeCurve3d_dtor((AcGeEntity3d*)segment);
    }
}
