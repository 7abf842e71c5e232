// The plug-in's own native helpers that the decompiled IL names without a body: geometry accessors, C++ throw helpers, placement-new and static teardown thunks.
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The runtime's operator new/delete and CRT functions are inherited, so Module1's own placement
/// overloads of delete don't hide the sized one.
/// </summary>
internal unsafe partial class Module1 : CppRuntime
{
	/// <summary>
	/// AcGePoint3d::distanceTo.
	/// </summary>
	internal static double DistanceBetween(AcGePoint3d* from, AcGePoint3d* to)
	{
		double dx = to->x - from->x;
		double dy = to->y - from->y;
		double dz = to->z - from->z;
		return Math.Sqrt(dx * dx + dy * dy + dz * dz);
	}

	/// <summary>
	/// AcDbArc::startAngle.
	/// </summary>
	internal static double ArcStartAngle(AcDbArc* arc)
	{
		return arc->startAngle;
	}

	/// <summary>
	/// AcDbArc::endAngle.
	/// </summary>
	internal static double ArcEndAngle(AcDbArc* arc)
	{
		return arc->endAngle;
	}

	/// <summary>
	/// CString::GetString: the character buffer sits at offset 0.
	/// </summary>
	internal static char* GetStringBuffer(ATL.ha* s)
	{
		return *(char**)s;
	}

	internal static Acad.ErrorStatus acdbOpenObject(AcDbObject** pObj, AcDbObjectId id, AcDb.OpenMode mode, bool openErased, long reserved)
	{
		return ObjectArx.acdbOpenObject(pObj, id, mode, openErased);
	}

	internal static void* PlacementNew(ulong size, void* _Where)
	{
		return _Where;
	}

	internal static AcGeCircArc3d* AllocateArray16(std.lf* allocator, ulong _Count)
	{
		return AllocateArray16((std.ArcAllocator*)allocator, _Count);
	}

	internal static ExplodedSolidsBrep* ExplodedSolidsBrep_ctor(ExplodedSolidsBrep* brep)
	{
		memset(brep, 0, 400ul);
		brepData.Remove((IntPtr)brep);
		return brep;
	}

	internal static void ExplodedSolidsBrep_dtor(ExplodedSolidsBrep* brep)
	{
		brepData.Remove((IntPtr)brep);
	}

	internal static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* obj)
	{
		dtor(obj);
	}

	internal static void FreeRxObject(void* obj)
	{
		delete(obj, 0ul);
	}

	// Teardown of function-local statics registered with _atexit_m; the statics hold no native
	// memory here, so there is nothing to release.
	internal static void DestroyStaticA()
	{
	}

	internal static void DestroyStaticB()
	{
	}

	internal static void TeardownRegisteredStatic()
	{
	}

	internal static void TeardownRegisteredStaticA()
	{
	}

	internal static void TeardownRegisteredStaticB()
	{
	}

	internal static void ThrowBadArrayLength()
	{
		throw new OutOfMemoryException("bad array new length");
	}

	internal static void ThrowBadArrayNewLength()
	{
		throw new OutOfMemoryException("bad array new length");
	}

	internal static void ThrowFrameMemberLengthError()
	{
		throw new InvalidOperationException("vector<LRC2DFrameMember> too long");
	}

	internal static void ThrowFrameNodeLengthError()
	{
		throw new InvalidOperationException("vector<LRC2DFrameNode> too long");
	}

	internal static void ThrowNodeLengthError()
	{
		throw new InvalidOperationException("vector too long");
	}
}
