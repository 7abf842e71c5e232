// The native helpers that CdotNet_GARBELIA_2024.Module1 names without a body: its own unit cache, point distance and the five-argument acdbOpenObject.
using System;
using System.Runtime.InteropServices;

namespace CdotNet_GARBELIA_2024
{
    internal unsafe partial class Module1
    {
        internal static int iUnits;

        internal static bool bUnitSet;

        /// <summary>
        /// AcGePoint3d::distanceTo.
        /// </summary>
        internal static double PointDistance(AcGePoint3d* from, AcGePoint3d* to)
        {
            return global::Module1.DistanceBetween(from, to);
        }

        internal static Acad.ErrorStatus acdbOpenObject(AcDbObject** pObj, AcDbObjectId id, AcDb.OpenMode mode, bool openErased, long reserved)
        {
            return ObjectArx.acdbOpenObject(pObj, id, mode, openErased);
        }

        /// <summary>
        /// The global Module1 holds the body; this class is a second decompilation of the same module.
        /// </summary>
        internal static void* ReleaseBoundedPlane(AcGeBoundedPlane* plane, uint flags)
        {
            return global::Module1.ReleaseBoundedPlane(plane, flags);
        }

        internal static void* bmm(NativeRecord24T* container)
        {
            throw new NotImplementedException();
        }

        internal static AcGeLineSeg3d* UninitializedCopyLineSegs(AcGeLineSeg3d* first, AcGeLineSeg3d* last, AcGeLineSeg3d* dest, void* allocator)
        {
            throw new NotImplementedException();
        }
    }
}
