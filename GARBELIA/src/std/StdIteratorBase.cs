/*
 * A memberless native type whose CopyFrom leaves destination untouched.
 */
using System.Runtime.CompilerServices;

namespace std;
[NativeCppClass]
internal unsafe struct StdIteratorBase
{
    [SpecialName]
    public static void CopyFrom(StdIteratorBase* destination, StdIteratorBase* source)
    {
    }
}
