/*
 * Wraps an 8-byte native block, a size that matches its single long field; Release runs
 * ATL_CWindow_dtor on that block in place.
 */
using static Module1;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GARBELIA.MixedMode;
namespace ATL
{   [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal unsafe struct AtlNativeHandle
    {
        private long storage;

        [SpecialName]
        public static void Release(AtlNativeHandle* handle)
        {
            ATL_CWindow_dtor(handle);
        }
    }
}
