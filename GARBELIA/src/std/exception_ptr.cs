/*
 * Reserves 16 bytes for a native exception pointer; Release passes its address as void* to
 * __ExceptionPtrDestroy, which destroys it in place.
 */
using static Module1;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GARBELIA.MixedMode;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal unsafe struct exception_ptr
    {
        private long storage;

        [SpecialName]
        public static void Release(exception_ptr* pointer)
        {
            __ExceptionPtrDestroy((void*)(pointer));
        }
    }
}
