// Declarations the decompiled module names without a body: the plug-in's own native types and functions, and the module's local (obfuscated) aliases of ObjectARX and C++ runtime calls; those not yet given work throw NotImplementedException.
using System;
using System.Runtime.InteropServices;

internal unsafe struct a1
{
}

internal unsafe struct CEBoltDataUnmgd
{
}

internal unsafe struct CurveData
{
}

internal unsafe struct ElementData
{
}

/// <summary>
/// Size = 400 gives the type a sizeof of 400 bytes even though it declares no fields, so arrays,
/// stackalloc and pointer steps over it move in 400-byte units; changing the number changes every
/// such offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 400)]
internal unsafe struct ExplodedSolidsBrep
{
}

internal unsafe struct FrameMemberType
{
}

/// <summary>
/// Size = 24 makes each value of this type take 24 bytes, the same as the brace and column level
/// types below; ecc takes a pointer to one of these.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal unsafe struct garbeliaBeamLevel
{
}

/// <summary>
/// 24 bytes by Size, like the beam and column level types; ebo takes a pointer to one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal unsafe struct garbeliaBraceLevel
{
}

/// <summary>
/// 24 bytes by Size, like the beam and brace level types; ebv takes a pointer to one.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
internal unsafe struct garbeliaColumnLevel
{
}

/// <summary>
/// 560 bytes by Size with no declared fields, so it can only be reached through a pointer;
/// DestructStickFrameElement takes one that way.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 560)]
internal unsafe struct garbeliaStickFrameElement
{
}

/// <summary>
/// No fields and no Size, so C# gives it a sizeof of 1; CopyKernelDescriptor and
/// ReleaseKernelDescriptorBase only pass it by pointer, so its layout is never read here.
/// </summary>
internal unsafe struct KernelDescriptorBase
{
}

internal unsafe struct Level
{
}

/// <summary>
/// The 80 must stay equal to the 80UL byte counts in CopyConstructFrameMember and CopyFrameMember,
/// which copy a whole member with memcpy. MoveMembersRange works out the byte length from the
/// pointer gap, so a range of 3 members moves 3 × 80 = 240 bytes and returns dest + 240.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 80)]
internal unsafe struct LRC2DFrameMember
{
}

/// <summary>
/// The 64 must stay equal to the 64UL byte counts in CopyConstructFrameNode and CopyFrameNode.
/// MoveNodesRange moves a range of 3 nodes as 3 × 64 = 192 bytes and returns dest + 192.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 64)]
internal unsafe struct LRC2DFrameNode
{
}

/// <summary>
/// Public and only one byte in size. The grid functions take it as LRCInterface* and never
/// dereference it: they pass it to DataOf and read or write the InterfaceData that DataOf returns,
/// such as GridAlongX and GridDistance, which LRCInterface_SetColumnGridData sets and
/// LRCInterface_CreateGrid reads.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
public unsafe struct LRCInterface
{
}

/// <summary>
/// 72 bytes by Size; InitPL3Boundary takes and returns a pointer of this type.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 72)]
internal unsafe struct PL3Boundary
{
}

/// <summary>
/// 296 bytes by Size; InitPL3ColumnGrid takes and returns a pointer of this type.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 296)]
internal unsafe struct PL3ColumnGrid
{
}

internal unsafe struct PL3Grid
{
}

/// <summary>
/// 80 bytes by Size, the same as LRC2DFrameMember, but it is a separate type, so a pointer to one
/// does not convert to the other without a cast; InitPL3Level takes and returns a pointer of this
/// type.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 80)]
internal unsafe struct PL3Level
{
}

internal unsafe struct PL3Utils
{
}

internal unsafe struct Progress
{
}

namespace f
{
	/// <summary>
	/// The same empty struct name is declared in namespaces ah and af as well. Each namespace makes
	/// it a distinct type, so code outside these namespaces must qualify the name, and pointers to
	/// the three do not convert to one another.
	/// </summary>
	internal unsafe struct __clr_placement_new_t
	{
	}

}

namespace ah
{
	internal unsafe struct __clr_placement_new_t
	{
	}

}

namespace af
{
	internal unsafe struct __clr_placement_new_t
	{
	}

}

namespace PLANTo3_2026
{
}

internal unsafe partial class Module1
{
	internal static unsafe void AcGeCurve3d_dtor(AcGeEntity3d* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe resbuf* acutBuildList(int a0, ATL.AtlNativeHandle a1, int a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AppendPoint(Point3dArray* a0, AcGePoint3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* ArcDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AssertReadEnabled(AcDbObject* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AssertWriteEnabled(AcDbObject* a0, bool a1, bool a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AssignPointArrayValue(std.AllocatorHolder* a0, Point3dArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ATL_CWindow_dtor(ATL.AtlNativeHandle* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AttachPointBuffer(std.StdBufferCore* a0, PointBuffer* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AdoptIterator(std._Iterator_base0* a0, std._Container_base0* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* BlockReferenceDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool IsKindOfClass(AcRxObject* a0, void* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* DefaultValuesDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* BodyDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyVector3d(AcGeVector3d* a0, AcGeVector3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* BoundaryDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CheckIntCopy(bool a0, int* a1, int a2, int* a3, int a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CheckObjectIdCopyArgs(bool a0, AcDbObjectId* a1, int a2, AcDbObjectId* a3, int a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CheckPoint3dCopyArgs(bool a0, AcGePoint3d* a1, int a2, AcGePoint3d* a3, int a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* LevelDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* CircleDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* ClassDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* ColumnGridDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyConstructElem(std.GroupBlock* a0, std.GroupBlock* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyConstructGn(ATL.AtlNativeHandle* a0, ATL.AtlNativeHandle* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyConstructLineSeg(AcGeLineSeg3d* a0, AcGeLineSeg3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyConstructNode(std.HashBlock* a0, std.HashBlock* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyConstructPointArray(Point3dArray* a0, Point3dArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyKernelDescriptor(KernelDescriptorBase* a0, KernelDescriptorBase* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyObjectIdArrayFrom(ObjectIdArray* a0, ObjectIdArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyObjectIdBuffer(ObjectIdBuffer* a0, ObjectIdBuffer* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyPointArray(Point3dArray* a0, Point3dArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyPointBuffer(PointBuffer* a0, PointBuffer* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Point3dArray* UninitializedCopyPoints(Point3dArray* a0, Point3dArray* a1, Point3dArray* a2, std.AllocatorRef* a3)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Takes the same std.MemberAllocator pointer type as MoveMembersRange, so member ranges and
	/// their allocator stay typed apart from the node forms.
	/// </summary>
	internal static unsafe void DestroyMemberRange(LRC2DFrameMember* a0, LRC2DFrameMember* a1, std.MemberAllocator* a2)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Pairs with MoveNodesRange through the shared std.NodeAllocator pointer type.
	/// </summary>
	internal static unsafe void DestroyNodeRange(LRC2DFrameNode* a0, LRC2DFrameNode* a1, std.NodeAllocator* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestroyPointRange(Point3dArray* a0, Point3dArray* a1, std.AllocatorRef* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestroySurface(AcGeSurface* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestructAcString(AcString* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestructElem(std.GroupBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestructGeEntity(AcGeEntity3d* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestructNode(std.HashBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestroyOwnedObject(long a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dhk(NativeRecord24C* a0, long a1, long a2, long a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dhk(NativeRecord24C* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* DictionaryDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenDictionaryEntry(AcDbDictionary* a0, char* a1, AcDbObject** a2, AcDb.OpenMode a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenViewportTableRecordByName(AcDbSymbolTable* a0, char* a1, AcDbViewportTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenUcsTableRecordByName(AcDbSymbolTable* a0, char* a1, AcDbUCSTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenIteratorViewportRecord(AcDbSymbolTableIterator* a0, AcDbViewportTableRecord** a1, AcDb.OpenMode a2, bool a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dxv(CurveData* a0, Point3dArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dxw(CurveData* a0, Point3dArray* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dxx(CurveData* a0, Point3dArray* a1, AcGePoint3d* a2, AcGeMatrix3d* a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void dxy(CurveData* a0, Point3dArray* a1, AcGePoint3d* a2, AcGeMatrix3d* a3)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Takes the same AcGeMatrix3d pointer type that TransformPoint reads as sixteen row-major
	/// entries.
	/// </summary>
	internal static unsafe void TransformCurveData(CurveData* a0, AcGeMatrix3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DrawCurveData(CurveData* a0, AcGiWorldDraw* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ebo(NativeRecord24Z* a0, garbeliaBraceLevel* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ebv(NativeRecord24AA* a0, garbeliaColumnLevel* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ecc(NativeRecord24Y* a0, garbeliaBeamLevel* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe ulong LevelElementCount(NativeRecord24AB* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyLevelElements(NativeRecord24AB* a0, NativeRecord24AB* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ConstructLevelElements(NativeRecord24AB* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void AssignLevelElements(NativeRecord24AB* a0, NativeRecord24AB* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* EllipseDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void epk(Element* a0)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Two overloads that differ only in the table pointer type of a1, so the compiler picks one
	/// from whether an AcDbUCSTable** or an AcDbViewportTable** is passed.
	/// </summary>
	internal static unsafe Acad.ErrorStatus GetTableFromDatabase(AcDbDatabase* a0, AcDbUCSTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetTableFromDatabase(AcDbDatabase* a0, AcDbViewportTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus AddRecordToTable(AcDbSymbolTable* a0, AcDbObjectId* a1, AcDbSymbolTableRecord* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* FaceDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe int FindValue(ObjectIdArray* a0, AcDbObjectId* a1, int a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ThrowAllocationTooLarge()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void fog(ulong a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ForwardMemberAllocator(std.MemberAllocator* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ForwardNodeAllocator(std.NodeAllocator* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void WriteGuid(PL3DefaultValues* a0, ATL.AtlNativeHandle* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void WriteName(PL3DefaultValues* a0, ATL.AtlNativeHandle* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe int fqr(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void fqs(PL3DefaultValues* a0, int* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe double fqt(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void fqu(PL3DefaultValues* a0, double* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool fqz(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void fra(PL3DefaultValues* a0, bool* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool frb(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void frc(PL3DefaultValues* a0, bool* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void fre(PL3DefaultValues* a0, ATL.AtlNativeHandle* a1)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Overloaded on the argument type: a ulong argument picks this form, and a std.KernelBlock
	/// pointer picks the next one.
	/// </summary>
	internal static unsafe void FreeFrameMembers(ulong a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void FreeFrameMembers(std.KernelBlock* a0)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// A ulong argument picks this form, and a std.KeyEntryBlock pointer picks the next one.
	/// </summary>
	internal static unsafe void FreeFrameNodes(ulong a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void FreeFrameNodes(std.KeyEntryBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool ReadIsDefaultPl3Set(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void frj(PL3DefaultValues* a0, int* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe int ReadTextSize(PL3DefaultValues* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void frp(PL3DefaultValues* a0, int* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void frr(PL3DefaultValues* a0, ATL.AtlNativeHandle* a1)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// The four value types of the out-pointers (bool, double, double, bool) come in the same order
	/// as the bImperial, dist, bubble and bFramed parameters of LRCInterface_SetColumnGridData,
	/// with the name handle in the same fourth place as name there.
	/// </summary>
	internal static unsafe void ReadGridBubbleSettings(PL3DefaultValues* a0, bool* a1, double* a2, double* a3, ATL.AtlNativeHandle* a4, bool* a5)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void WritePropertiesList(PL3DefaultValues* a0, std.GroupBlock* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void MoveLevelElements(NativeRecord24AB* a0, NativeRecord24AB* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void MoveAssignLevelElements(NativeRecord24AB* a0, NativeRecord24AB* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ThrowGenerationBlockLengthError()
	{
		throw new NotImplementedException();
	}

	internal static unsafe IntBuffer* gep(IntBuffer* a0, int a1, int* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetBlockTable(AcDbDatabase* a0, AcDbBlockTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe std.AllocatorRef* GetPointStorage(AllocatorHolder* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetSymbolTableRecord(AcDbSymbolTable* a0, char* a1, AcDbBlockTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ThrowBufferCoreLengthError()
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool hft(LRCInterface* a0, PointBuffer* a1, PointBuffer* a2, DoubleBuffer* a3, ObjectIdBuffer* a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hja(std.KeyBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hjb(ulong a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hjb(std.StdBufferCore* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hju(std.KeyBlock* a0, AcGeCircArc3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hjx(std.GenerationBlock* a0, AcGeLineSeg3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hna(std.ListBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hno(std.LexBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestructStickFrameElement(garbeliaStickFrameElement* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestructLevel(std.MatrixBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hop(std.MetaBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hpd(std.MemoryBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyDoubleBufferContents(DoubleBuffer* a0, DoubleBuffer* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenLayerRecordByName(AcDbSymbolTable* a0, char* a1, AcDbLayerTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool hqs(ATL.AtlNativeHandle* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool hsg(AcDbObjectId* a0, PointBuffer* a1, PointBuffer* a2, PointBuffer* a3, PointBuffer* a4, PointBuffer* a5)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool hsj(PointBuffer* a0, PointBuffer* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void huy(DoubleBuffer* a0, CStringArray* a1, ObjectIdBuffer* a2, ObjectIdBuffer* a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hvk(std.MarkerBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hwk(std.GenerationBlock* a0, ulong a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hwq(NativeRecordBlock* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenViewportRecordByName(AcDbSymbolTable* a0, char* a1, AcDbViewportTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus OpenUcsRecordByName(AcDbSymbolTable* a0, char* a1, AcDbUCSTableRecord** a2, AcDb.OpenMode a3, bool a4)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetIteratorViewportRecord(AcDbSymbolTableIterator* a0, AcDbViewportTableRecord** a1, AcDb.OpenMode a2, bool a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void hye(std.StdBufferCore* a0, ulong a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void InitMemberStorage(std.NativeRecord24G* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void InitNodeStorage(std.NativeRecord24H* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe PL3Boundary* InitPL3Boundary(PL3Boundary* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe PL3ColumnGrid* InitPL3ColumnGrid(PL3ColumnGrid* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe PL3Level* InitPL3Level(PL3Level* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe bool IsKindOf(AcRxObject* a0, void* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void DestroyGeEntity(AcGeEntity3d* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void jbw(ATL.AtlNativeHandle* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyLineSeg(AcGeLineSeg3d* a0, AcGeLineSeg3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void CopyCircArc(AcGeCircArc3d* a0, AcGeCircArc3d* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetRecordIdByName(AcDbSymbolTable* a0, char* a1, AcDbObjectId* a2, bool a3)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Six overloads, one for each table pointer type (text style, dimension style, layer,
	/// linetype, UCS and viewport). The compiler picks the overload from the type of the a1
	/// argument, so the caller's variable type decides which table is asked for.
	/// </summary>
	internal static unsafe Acad.ErrorStatus GetSymbolTable(AcDbDatabase* a0, AcDbTextStyleTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetSymbolTable(AcDbDatabase* a0, AcDbDimStyleTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetSymbolTable(AcDbDatabase* a0, AcDbLayerTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetSymbolTable(AcDbDatabase* a0, AcDbLinetypeTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetSymbolTable(AcDbDatabase* a0, AcDbUCSTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus GetSymbolTable(AcDbDatabase* a0, AcDbViewportTable** a1, AcDb.OpenMode a2)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Two overloads: the three-argument form also takes an AcDbObjectId pointer between the table
	/// and the record, and the two-argument form does not.
	/// </summary>
	internal static unsafe Acad.ErrorStatus AddTableRecord(AcDbSymbolTable* a0, AcDbObjectId* a1, AcDbSymbolTableRecord* a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Acad.ErrorStatus AddTableRecord(AcDbSymbolTable* a0, AcDbSymbolTableRecord* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void RemoveStringRange(CStringArray* a0, long a1, long a2)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* LineDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_ManualCope(LRCInterface* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetDefaultValues(LRCInterface* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetInsertionIndex(LRCInterface* a0, int a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void LRCInterface_SetRotationAngle(LRCInterface* a0, double a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ConstructPointBufferCopy(PointBuffer* a0, PointBuffer* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void MoveElem(std.GroupBlock* a0, std.GroupBlock* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void MoveNode(std.HashBlock* a0, std.HashBlock* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe Point3dArray* MovePointsRange(Point3dArray* a0, Point3dArray* a1, Point3dArray* a2, std.AllocatorRef* a3)
	{
		throw new NotImplementedException();
	}

	internal static unsafe ulong NodeAllocBytes(ulong a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* PolyFaceMeshDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* Polyline3dDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* PolylineDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void PrepareEntity(AcDbEntity* a0)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// PushMember and TidyMemberList share the std.NativeRecord24U pointer type, and PushNode and
	/// TidyNodeList share std.NativeRecord24V, so passing a member list to a node function, or the
	/// reverse, fails to compile.
	/// </summary>
	internal static unsafe void PushMember(std.NativeRecord24U* a0, LRC2DFrameMember* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void PushNode(std.NativeRecord24V* a0, LRC2DFrameNode* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ReallocateNodes(std.HashBlock* a0, ulong a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* RegionDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ReleaseEntity(AcDbEntity* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ReleaseFrameMember(LRC2DFrameMember* a0)
	{
		throw new NotImplementedException();
	}

	/// <summary>
	/// Takes the 64-byte node type, while ReleaseFrameMember above takes the 80-byte member type.
	/// </summary>
	internal static unsafe void ReleaseFrameNode(LRC2DFrameNode* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ReleaseKernelDescriptorBase(KernelDescriptorBase* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ReleaseLinearEnt3d(AcGeLinearEnt3d* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void RemoveAt(ObjectIdArray* a0, int a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void ResetObjectId(AcDbObjectId* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* Solid3dDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void std_basic_ios_std_char_traits_char__dtor(std.StdBufferCore* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void std_basic_istream_std_char_traits_char__copy_ctor(std.StdBufferCore* a0, std.StdBufferCore* a1)
	{
		throw new NotImplementedException();
	}

	internal static unsafe AcRxClass* SubDMeshDesc()
	{
		throw new NotImplementedException();
	}

	internal static unsafe void TidyMemberList(std.NativeRecord24U* a0)
	{
		throw new NotImplementedException();
	}

	internal static unsafe void TidyNodeList(std.NativeRecord24V* a0)
	{
		throw new NotImplementedException();
	}

}
