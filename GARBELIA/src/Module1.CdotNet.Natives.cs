// Declarations that CdotNet_GARBELIA_2024.Module1 names without a body (its own aliases of the same native calls); not yet given work, they throw NotImplementedException.
using System;
using System.Runtime.InteropServices;

namespace CdotNet_GARBELIA_2024
{
internal unsafe partial class Module1
{
	/// <summary>
	/// This partial is CdotNet_GARBELIA_2024.Module1. It is a different type from the Module1 in
	/// the global namespace, so a signature that appears in both, such as GetTableFromDatabase or
	/// AddRecordToTable, does not clash. Inside this namespace the plain name Module1 resolves to
	/// this class; reaching the other one takes global::Module1.
	/// </summary>
	internal static unsafe void* AddressOfArc(AcGeCircArc3d* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void blq(NativeRecord24F* a0)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The length is a ulong, so a negative int does not convert to it implicitly. Cast in an
	/// unchecked context, -1 becomes 18446744073709551615.
	/// </summary>
	internal static unsafe void DeallocateBytes(void* a0, ulong a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void blx(long a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestroyLinearEnt(AcGeLinearEnt3d* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void SetPointArrayLength(Point3dArray* a0, int a1)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The six values here and the six pointers of GetStoredTextOffsets sit in matching positions.
	/// Keep both lists in the same order whenever either one changes; the compiler cannot catch a
	/// swap, since all six share one type.
	/// </summary>
	internal static unsafe void SetStoredTextOffsets(PL3DefaultValues* a0, double a1, double a2, double a3, double a4, double a5, double a6)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void GetStoredTextOffsets(PL3DefaultValues* a0, double* a1, double* a2, double* a3, double* a4, double* a5, double* a6)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void SetStoredGuid(PL3DefaultValues* a0, Element* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void SetStoredName(PL3DefaultValues* a0, Element* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe int boi(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void boj(PL3DefaultValues* a0, int* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe double bok(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bol(PL3DefaultValues* a0, double* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe int GetStoredUnits(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe int bon(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool boq(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bor(PL3DefaultValues* a0, bool* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool bos(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bot(PL3DefaultValues* a0, bool* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bov(PL3DefaultValues* a0, Element* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bpa(PL3DefaultValues* a0, int* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool bpc(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bpd(PL3DefaultValues* a0, bool* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe int bpf(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bpg(PL3DefaultValues* a0, int* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bpi(PL3DefaultValues* a0, Element* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void SetStoredProperties(PL3DefaultValues* a0, NativeRecord24Q* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void bps(NativeRecord24Q* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void brx(bool a0, double* a1, int a2, double* a3, int a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe IntArray* ccv(IntArray* a0, int a1, int* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyPointsInto(Point3dArray* a0, Point3dArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyDoubleArray(DoubleArray* a0, DoubleArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Element* dmj(CStringArray* a0, long a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Element* dml(CStringArray* a0, long a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe long StringArrayCount(CStringArray* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenLayerTableRecordByName(AcDbSymbolTable* a0, char* a1, AcDbLayerTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Every call throws before returning, so no PL3DefaultValues* ever reaches a caller and
	/// nothing is opened that would need closing.
	/// </summary>
	internal static unsafe PL3DefaultValues* OpenDefaultsObject(AcDb.OpenMode a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dsh(NativeRecord24R* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dso(NativeRecord24B* a0, NativeRecord24B* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dtf(AcGeBoundedPlane* a0, AcGeBoundedPlane* a1, std.ic* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dtg(NativeRecord24D* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dtk(ih* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus dtm(ih* a0, AcDbObjectId a1, AcDb.OpenMode a2, bool a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dtn(ih* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ConstructCircArcCopy(AcGeCircArc3d* a0, AcGeCircArc3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CloseOpenedObject(AcDbObject* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus LookUpRecordIdByName(AcDbSymbolTable* a0, char* a1, AcDbObjectId* a2, bool a3)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// These four overloads differ only in the pointer type of the second argument, and the
	/// compiler picks one by its static type. A plain AcDbSymbolTable** matches none of them,
	/// because no pointer type other than void* converts implicitly.
	/// </summary>
	internal static unsafe Acad.ErrorStatus GetTableFromDatabase(AcDbDatabase* a0, AcDbTextStyleTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetTableFromDatabase(AcDbDatabase* a0, AcDbDimStyleTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetTableFromDatabase(AcDbDatabase* a0, AcDbLayerTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetTableFromDatabase(AcDbDatabase* a0, AcDbLinetypeTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// A three-argument call always binds here, even with null for a1; only dropping the id
	/// argument selects the overload below.
	/// </summary>
	internal static unsafe Acad.ErrorStatus AddRecordToTable(AcDbSymbolTable* a0, AcDbObjectId* a1, AcDbSymbolTableRecord* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus AddRecordToTable(AcDbSymbolTable* a0, AcDbSymbolTableRecord* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ForwardElementStorage(ElementAllocator* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe ElementAllocator* fry(NativeRecord24Q* a0)
	{
		throw new NotImplementedException();
	}

}
}
