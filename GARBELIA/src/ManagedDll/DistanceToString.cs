/*
 * Forwards to ManagedCSharp. Convert dereferences its pointer without a null check, and CreateGUID
 * returns that library's result unchanged.
 */
using FenveLor;

namespace ManagedDll;

public unsafe class DistanceToString
{
    public string Convert(double* value)
    {
        return ManagedCSharp.ConvertUnit((double)(*value));
    }

    public string CreateGUID()
    {
        return ManagedCSharp.CreateGUID();
    }
}
