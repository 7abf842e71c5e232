/*
 * Reserves 24 bytes for a native object and offers in-place copy and destroy through native
 * functions.
 */
using static Module1;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using GARBELIA.MixedMode;

namespace std;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal unsafe struct StdBufferCore
{
    private long storage;

    [SpecialName]
    public static void CopyFrom(StdBufferCore* destination, StdBufferCore* source)
    {
        // A null destination skips the copy; source is passed on unchecked.
        if (destination != null)
        {
            std_basic_istream_std_char_traits_char__copy_ctor(destination, source);
        }
    }

    [SpecialName]
    public static void Destroy(StdBufferCore* buffer)
    {
        std_basic_ios_std_char_traits_char__dtor(buffer);
    }
}
