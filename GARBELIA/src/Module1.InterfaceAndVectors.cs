/*
 * Unsafe helpers for native-style vectors of frame members, frame nodes, points and circular arcs,
 * plus an interface layer over AutoCAD database objects. Each allocation helper checks a count
 * against the largest value whose byte size still fits in 64 bits. It then multiplies by a fixed
 * element size (80 bytes for members, 64 for nodes, 24 for points) and sends the byte count to
 * null, @new or AllocateLarge depending on its size. Many small functions return their argument
 * unchanged, reinterpret one storage pointer type as another, or dereference an iterator slot with
 * a null check. The copy-in helpers ignore their allocator argument and forward to
 * CopyFrameMember, CopyFrameNode, ConstructPointBufferCopy or CopyCircArc. Most LRCInterface
 * functions ignore the interface pointer and work through shared defaults, through the PL3
 * default-values object opened for reading and then closed, or through AutoCAD print and command
 * calls.
 */
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
	/// <summary>
	/// Returns the member pointer stored in the iterator slot. When the slot pointer itself is null
	/// it returns null instead of dereferencing it; the other Deref helpers below follow the same
	/// rule for their own types.
	/// </summary>
	internal static unsafe LRC2DFrameMember* DerefFrameMember(LRC2DFrameMember** _It)
	{
		return (_It == null) ? null : (*_It);
	}

	/// <summary>
	/// Returns its argument unchanged. Every Pass helper in this class does the same for its own
	/// pointer type, so none of them validates or copies anything.
	/// </summary>
	internal static LRC2DFrameMember* PassFrameMemberPtr(LRC2DFrameMember* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.FrameMemberVectorBase* PassMemberAllocator(std.FrameMemberVectorBase* _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameMember** PassFrameMemberPtrPtr(LRC2DFrameMember** _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameNode** PassFrameNodePtrPtr(LRC2DFrameNode** _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameNode* DerefFrameNode(LRC2DFrameNode** _It)
	{
		return (_It == null) ? null : (*_It);
	}

	internal static LRC2DFrameNode* PassFrameNodePtr(LRC2DFrameNode* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.FrameNodeVectorBase* PassNodeAllocator(std.FrameNodeVectorBase* _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameNode** PassFrameNodeIter(LRC2DFrameNode** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Reads the count through _Count and hands it to AllocateMemberArray, which does the bound
	/// check and size routing. _Count must point at a readable value.
	/// </summary>
	internal static unsafe LRC2DFrameMember* AllocateFrameMembers(std.FrameMemberVectorBase* _Al, ulong* _Count)
	{
		return AllocateMemberArray(_Al, *_Count);
	}

	/// <summary>
	/// Reads the count through _Count and forwards it to AllocateNodeArray, which holds the limit
	/// and the 64-byte element size.
	/// </summary>
	internal static unsafe LRC2DFrameNode* AllocateFrameNodes(std.FrameNodeVectorBase* _Al, ulong* _Count)
	{
		return AllocateNodeArray(_Al, *_Count);
	}

	/// <summary>
	/// A plain reinterpretation of the same address as another type. No conversion or check
	/// happens, so the caller must already know the layouts match.
	/// </summary>
	internal static unsafe std.kn* CastToNodeBase(std.StdBufferCore* storage)
	{
		return (std.kn*)storage;
	}

	internal static unsafe void ReleasePointRange(std.StdBufferCore* storage, PointBuffer* first, PointBuffer* last)
	{
	}

	/// <summary>
	/// Returns the same count limit that AllocatePointsRaw enforces for 24-byte points; the storage
	/// argument is not read.
	/// </summary>
	internal static unsafe ulong MaxNodeBaseCount(std.StdBufferCore* storage)
	{
		return 768614336404564650uL;
	}

	internal static unsafe void ReleaseFrameMemberRange(std.KernelBlock* block, LRC2DFrameMember* first, LRC2DFrameMember* last)
	{
	}

	internal static unsafe LRC2DFrameMember* AllocateMemberArray(std.FrameMemberVectorBase* allocator, ulong _Count)
	{
		if (_Count > 230584300921369395uL)
		{
			ThrowAllocationTooLarge();
		}
		ulong num = _Count * 80uL;
		// A zero count yields null with no allocation. Sizes of 4096 bytes or more go through AllocateLarge
		// and smaller ones through @new, so a release path must split on the same 4096 threshold.
		void* ptr = ((num >= 4096) ? AllocateLarge(num) : ((num == 0L) ? ((void*)null) : @new(num)));
		return (LRC2DFrameMember*)ptr;
	}

	internal static unsafe void ReleaseNodeRange(std.KeyEntryBlock* block, LRC2DFrameNode* first, LRC2DFrameNode* last)
	{
	}

	internal static unsafe LRC2DFrameNode* AllocateNodeArray(std.FrameNodeVectorBase* allocator, ulong _Count)
	{
		if (_Count > 288230376151711743uL)
		{
			ThrowAllocationTooLarge();
		}
		ulong num = _Count * 64uL;
		// The same rule as for members: zero gives null, 4096 bytes or more go to AllocateLarge, anything
		// smaller goes to @new.
		void* ptr = ((num >= 4096) ? AllocateLarge(num) : ((num == 0L) ? ((void*)null) : @new(num)));
		return (LRC2DFrameNode*)ptr;
	}

	/// <summary>
	/// Reinterprets the list pointer as the other storage type with no check; the next two casts
	/// work the same way.
	/// </summary>
	internal static unsafe std.kn* CastToListBase(std.ko* list)
	{
		return (std.kn*)list;
	}

	internal static unsafe std.kn* CastToNodeStorage(std.StdBufferCore* storage)
	{
		return (std.kn*)storage;
	}

	/// <summary>
	/// Gives the same limit as MaxNodeBaseCount and AllocatePointsRaw, so a caller can validate a
	/// point count before allocating. The allocator is not read.
	/// </summary>
	internal static unsafe ulong MaxPointCount(std.kn* allocator)
	{
		return 768614336404564650uL;
	}

	internal static unsafe std.kn* CastToPointStorage(std.ko* list)
	{
		return (std.kn*)list;
	}

	internal static unsafe PointBuffer* PassPointPtr(PointBuffer* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Reads the count through _Count and forwards it to AllocatePointsRaw.
	/// </summary>
	internal static unsafe PointBuffer* AllocatePointArray(std.kn* _Al, ulong* _Count)
	{
		return AllocatePointsRaw(_Al, *_Count);
	}

	internal static unsafe PointBuffer* DerefPointPtr(PointBuffer** _It)
	{
		return (_It == null) ? null : (*_It);
	}

	internal static unsafe PointBuffer* DerefPointIter(PointBuffer** _It)
	{
		return (_It == null) ? null : (*_It);
	}

	/// <summary>
	/// Copies source into the single member slot at _Ptr through CopyFrameMember; the allocator is
	/// not read. _Ptr must already point at storage for one member, such as a slot in a block from
	/// AllocateMemberArray.
	/// </summary>
	internal static unsafe void InsertFrameMembers(std.FrameMemberVectorBase* allocator, LRC2DFrameMember* _Ptr, LRC2DFrameMember* source)
	{
		CopyFrameMember(_Ptr, source);
	}

	internal static unsafe LRC2DFrameMember* DerefMemberIterValue(LRC2DFrameMember** _It)
	{
		return (_It == null) ? null : (*_It);
	}

	/// <summary>
	/// Copies source into the node slot at _Ptr through CopyFrameNode; the allocator is ignored, as
	/// in the member version.
	/// </summary>
	internal static unsafe void InsertFrameNodes(std.FrameNodeVectorBase* allocator, LRC2DFrameNode* _Ptr, LRC2DFrameNode* source)
	{
		CopyFrameNode(_Ptr, source);
	}

	internal static unsafe LRC2DFrameNode* DerefNodeIterValue(LRC2DFrameNode** _It)
	{
		return (_It == null) ? null : (*_It);
	}

	/// <summary>
	/// Applies the same limit and the same 80-byte multiplication as AllocateMemberArray but only
	/// returns the byte count, without allocating. For example, 3 members give 240 bytes. That
	/// count is the one that decides which side of the 4096 threshold the block was allocated on.
	/// </summary>
	internal static ulong MemberBytesForCount(ulong _Count)
	{
		if (_Count > 230584300921369395uL)
		{
			ThrowAllocationTooLarge();
		}
		return _Count * 80uL;
	}

	/// <summary>
	/// The byte-count twin of AllocateNodeArray; for example, 3 nodes give 192 bytes, and 64 nodes
	/// give 4096, which is the AllocateLarge side.
	/// </summary>
	internal static ulong NodeBytesForCount(ulong _Count)
	{
		if (_Count > 288230376151711743uL)
		{
			ThrowAllocationTooLarge();
		}
		return _Count * 64uL;
	}

	/// <summary>
	/// The limit 768614336404564650 times 24 gives 18446744073709551600, the largest multiple of 24
	/// that fits in a ulong, so any count that passes the check multiplies without wrapping.
	/// </summary>
	internal static unsafe PointBuffer* AllocatePointsRaw(std.kn* allocator, ulong _Count)
	{
		if (_Count > 768614336404564650uL)
		{
			ThrowAllocationTooLarge();
		}
		// Each point takes 24 bytes, so 100 points need 2400 bytes and go to @new, while 200
		// points need 4800 bytes and go to AllocateLarge.
		ulong num = _Count * 24uL;
		void* ptr = ((num >= 4096) ? AllocateLarge(num) : ((num == 0L) ? ((void*)null) : @new(num)));
		return (PointBuffer*)ptr;
	}

	internal static unsafe PointBuffer** PassPointIter(PointBuffer** _Arg)
	{
		return _Arg;
	}

	internal static unsafe PointBuffer* PassPoint(PointBuffer* _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameMember* PassMember(LRC2DFrameMember* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Has the same body as InsertFrameMembers. InsertMembersRange, InsertNodesAt, InsertNodesRange
	/// and InsertPointsAt likewise copy one element and ignore the allocator.
	/// </summary>
	internal static unsafe void InsertMembersAt(std.FrameMemberVectorBase* allocator, LRC2DFrameMember* _Ptr, LRC2DFrameMember* source)
	{
		CopyFrameMember(_Ptr, source);
	}

	internal static unsafe LRC2DFrameMember* PassMemberPtr(LRC2DFrameMember* _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameNode* PassNode(LRC2DFrameNode* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void InsertNodesAt(std.FrameNodeVectorBase* allocator, LRC2DFrameNode* _Ptr, LRC2DFrameNode* source)
	{
		CopyFrameNode(_Ptr, source);
	}

	internal static unsafe LRC2DFrameNode* PassNodePtr(LRC2DFrameNode* _Arg)
	{
		return _Arg;
	}

	internal static unsafe PointBuffer* PassPointRef(PointBuffer* _Arg)
	{
		return _Arg;
	}

	internal static unsafe PointBuffer* PassPointValue(PointBuffer* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copy-constructs one point buffer at _Ptr from source through ConstructPointBufferCopy. _Ptr
	/// must address uninitialised storage for one element.
	/// </summary>
	internal static unsafe void InsertPointsAt(std.kn* allocator, PointBuffer* _Ptr, PointBuffer* source)
	{
		ConstructPointBufferCopy(_Ptr, source);
	}

	internal static unsafe LRC2DFrameMember* PassMemberRef(LRC2DFrameMember* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void InsertMembersRange(std.FrameMemberVectorBase* allocator, LRC2DFrameMember* _Ptr, LRC2DFrameMember* source)
	{
		CopyFrameMember(_Ptr, source);
	}

	internal static unsafe LRC2DFrameNode* PassNodeRef(LRC2DFrameNode* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void InsertNodesRange(std.FrameNodeVectorBase* allocator, LRC2DFrameNode* _Ptr, LRC2DFrameNode* source)
	{
		CopyFrameNode(_Ptr, source);
	}

	/// <summary>
	/// Returns _Where unchanged; size and tag are not read, so the caller must already own at least
	/// size bytes at that address.
	/// </summary>
	internal static unsafe void* PlacementNew(ulong size, void* _Where, af.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Writes the stub pointer into the first 8 bytes of id and returns id so the call can be
	/// chained. id must point at writable storage.
	/// </summary>
	internal static unsafe AcDbObjectId* AssignObjectIdStub(AcDbObjectId* id, AcDbStub* stub)
	{
		*(AcDbStub**)id = stub;
		return id;
	}

	/// <summary>
	/// Reads the first 8 bytes of buffer as the address of its first double and adds index × 8. For
	/// example, a base of 0x1000 with index 3 gives 0x1018. No range check is made here, so index
	/// must lie within the buffer's element count; a negative index gives an address before the
	/// base.
	/// </summary>
	internal static unsafe double* ElementAddress(DoubleBuffer* buffer, int index)
	{
		return (double*)(*(long*)buffer + index * 8L);
	}

	internal static unsafe std.FrameNodeVectorBase* PassNodeStorage(std.FrameNodeVectorBase* vector)
	{
		return vector;
	}

	/// <summary>
	/// Copies only the first 8 bytes of source over target and returns target for chaining.
	/// </summary>
	internal static unsafe AcDbSoftPointerId* AssignSoftPointerId(AcDbSoftPointerId* target, AcDbSoftPointerId* source)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	/// <summary>
	/// Follows the memcpy_s contract, and the order of the checks matters. A zero source size
	/// returns 0 before any pointer is checked, so null pointers with size 0 succeed. A null
	/// destination or source sets errno to 22 (EINVAL). A destination smaller than the source sets
	/// 34 (ERANGE) and copies nothing; for example, a destination of 16 bytes and a source of 24
	/// bytes gives 34.
	/// </summary>
	internal static unsafe int SafeMemoryCopy(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
	{
		if (_SourceSize == 0L)
		{
			return 0;
		}
		if (_Destination == null)
		{
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		if (_Source == null)
		{
			*_errno() = 22;
			_invalid_parameter_noinfo();
			return 22;
		}
		if (_DestinationSize < _SourceSize)
		{
			*_errno() = 34;
			_invalid_parameter_noinfo();
			return 34;
		}
		// memmove is used, so overlapping source and destination regions are still copied
		// correctly.
		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	internal static unsafe void ReadObjectFlag(LRCInterface* iface, AcDbObjectId* id, bool* bval)
	{
	}

	internal static unsafe void ReadBoolFlag(LRCInterface* iface, bool* bval)
	{
	}

	internal static unsafe void ReadDualLevelData(LRCInterface* iface, bool* bval, double* l1, AcDbObjectId* l1id, double* l2, AcDbObjectId* l2id)
	{
	}

	internal static unsafe void ReadDoubleValue(LRCInterface* iface, double* val)
	{
	}

	internal static unsafe void ReadStringValue(LRCInterface* iface, ATL.AtlNativeHandle* csval)
	{
	}

	internal static unsafe LRCInterface* PassInterface(LRCInterface* iface)
	{
		return iface;
	}

	internal static unsafe void ResetInterface(LRCInterface* iface)
	{
	}

	internal static unsafe void PrintStringToAcad(LRCInterface* iface, ATL.AtlNativeHandle* s)
	{
		// The string is passed as the argument of a "%s" format, so a percent sign in it prints as is.
		fixed (char* format = "%s")
		{
			// GetStringBuffer supplies the character data of s. The fixed block keeps the format
			// literal pinned until acutPrintf returns.
			acutPrintf(format, GetStringBuffer((ATL.ha*)s));
		}
	}

	internal static unsafe void ReadVectorPair(LRCInterface* iface, AcGeVector3d* vx, AcGeVector3d* vy)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetPointArrayForId(LRCInterface* iface, AcDbObjectId id, PointBuffer* ptArray)
	{
		return true;
	}

	/// <summary>
	/// Passes objId and the five point buffers to hsg and returns its result; the interface pointer
	/// is not passed on.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetArcAndLinePoints(LRCInterface* iface, AcDbObjectId* objId, PointBuffer* _Arcs1, PointBuffer* _Arcs2, PointBuffer* _Arcs3, PointBuffer* _Lines1, PointBuffer* _Lines2)
	{
		return hsg(objId, _Arcs1, _Arcs2, _Arcs3, _Lines1, _Lines2);
	}

	internal static unsafe void ClearInterface(LRCInterface* iface)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetPointPairAndName(LRCInterface* iface, AcDbObjectId* objId, AcGePoint3d* pt1, AcGePoint3d* pt2, ATL.AtlNativeHandle* s)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetTextEntityData(LRCInterface* iface, AcDbObjectId* objId, ATL.AtlNativeHandle* _name, ATL.AtlNativeHandle* _FamilyName, ATL.AtlNativeHandle* _SymbolName, ATL.AtlNativeHandle* _AcadLayer, double* _Height, PointBuffer* _Points, ATL.AtlNativeHandle* levename, double* levelElev, int* _EID)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetGridBeamPoints(PointBuffer* ptArray, AcDbObjectId* id)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetGridBeamPoints1(PointBuffer* ptArray, AcDbObjectId* id, double elev)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetGridColumnPoints(PointBuffer* ptArray, AcDbObjectId* id)
	{
		return false;
	}

	/// <summary>
	/// Returns GetDefaultTextSize, a shared default rather than state held by this interface; the
	/// two unit accessors below work the same way.
	/// </summary>
	internal static unsafe int LRCInterface_GetTextSize(LRCInterface* iface)
	{
		return GetDefaultTextSize();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool LRCInterface_GetUnitsSet(LRCInterface* iface)
	{
		return GetDefaultUnitsSet();
	}

	/// <summary>
	/// Passes the pointer itself, not the value it points to, to SetDefaultUnitsSet.
	/// </summary>
	internal static unsafe void LRCInterface_SetUnitsSet(LRCInterface* iface, bool* bval)
	{
		SetDefaultUnitsSet(bval);
	}

	internal static unsafe void ReadNameString(LRCInterface* iface, ATL.AtlNativeHandle* s)
	{
	}

	internal static unsafe void ExtrudeProfileSpec(LRCInterface* iface, ATL.AtlNativeHandle* csName, int* ExtrudeType, int* PlaneType, AcGeVector3d* Direction, ATL.AtlNativeHandle* csMaterialClass, ATL.AtlNativeHandle* csMaterialName, AcDbObjectId* CurveId)
	{
	}

	internal static unsafe void ContactAlignmentSpec(LRCInterface* iface, ATL.AtlNativeHandle* csName, AcDbObjectId* contactPt, AcDbObjectId* AlightPt1, AcDbObjectId* AlightPt2)
	{
	}

	/// <summary>
	/// Passes csName on to SetStringDefaultA; the interface pointer is not used.
	/// </summary>
	internal static unsafe void ClearNamedCsEntry(LRCInterface* iface, ATL.AtlNativeHandle* csName)
	{
		SetStringDefaultA(csName);
	}

	internal static unsafe void SetOffsetValues(LRCInterface* iface, double dx, double dy, double dz, double dSizeFactor)
	{
	}

	/// <summary>
	/// Returns false when OpenDefaultValues gives null, so a missing defaults object reads the same
	/// as an unset flag.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDefaultPl3Set(LRCInterface* iface)
	{
		bool result = false;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			result = ReadIsDefaultPl3Set(ptr);
			// The object is handed to CloseObject only on the path where it was opened, and only after ReadIsDefaultPl3Set
			// has read it.
			CloseObject((AcDbObject*)ptr);
		}
		return result;
	}

	/// <summary>
	/// Destroys the block through its AcGeEntity3d base type; the pointer must not be used
	/// afterwards. ReleasePlane and ReleaseCircArc use the same pattern.
	/// </summary>
	internal static unsafe void ReleaseBoundBlock(AcGeBoundBlock3d* block)
	{
		DestroyGeEntity((AcGeEntity3d*)block);
	}

	internal static unsafe void ReadSpecificationData(LRCInterface* iface, int* _SpecType, ATL.AtlNativeHandle* _FullPath, int* _StructuralMaterialType, int* _StructuralSectionShape, DoubleBuffer* geomData, double* dElevation1, double* dElevation2, int cardinal, int cat)
	{
	}

	/// <summary>
	/// Hands _time to jbw and returns true; none of the other arguments is read or written here.
	/// ReadComponentRecordC, ReadComponentRecordD, ReadLevelRecord and the other record readers
	/// that call jbw use the same shape.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadComponentRecordA(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	/// <summary>
	/// Hands _time to jbw like the other record readers, but its fixed result is false rather than
	/// true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadComponentRecordB(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, DoubleBuffer* Elevationsu, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadComponentRecordC(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadComponentRecordD(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	internal static unsafe void ResetComponentState(LRCInterface* iface)
	{
	}

	/// <summary>
	/// Passes s on to SetStringDefaultB; the interface pointer is not used.
	/// </summary>
	internal static unsafe void DeleteByName(LRCInterface* iface, ATL.AtlNativeHandle* s)
	{
		SetStringDefaultB(s);
	}

	internal static unsafe void CreateColumnsInLevels(DoubleBuffer* dbls, PointBuffer* pts, DoubleBuffer* elevs, PointBuffer* allptArray, ElementData* data, double ColumnFootingElev)
	{
	}

	internal static unsafe void CreateBeamsInLevels(DoubleBuffer* dbls, DoubleBuffer* elevs, PointBuffer* allptArray, ElementData* data, bool* isCurve, PointBuffer* ptArray, bool* ContBeam, AcDbCurve* pCurve)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadElementSelection(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, DoubleBuffer* dbls, ObjectIdBuffer* gridids, DoubleBuffer* elevs, [MarshalAs(UnmanagedType.U1)] bool SelectBeam, [MarshalAs(UnmanagedType.U1)] bool SelectWall, [MarshalAs(UnmanagedType.U1)] bool ColumnSingleLocation, [MarshalAs(UnmanagedType.U1)] bool ContBeam, double WallHeight, [MarshalAs(UnmanagedType.U1)] bool ContWall, double xoffset, double zoffset, double footingOffset, double ColumnFootingElev, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ArePointArraysEqual(LRCInterface* iface, PointBuffer* ptArray1, PointBuffer* ptArray2)
	{
		// The result comes from hsj applied to the two point buffers; the interface pointer is not
		// passed on.
		return hsj(ptArray1, ptArray2);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadElevationRecord(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, DoubleBuffer* Elevationsu, int* EID, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadElevationHeightRecord(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, DoubleBuffer* Elevationsu, int* EID, ATL.AtlNativeHandle* _time, double dHeight)
	{
		jbw(_time);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DeleteLevel(ObjectIdBuffer* ids, DoubleBuffer* elevs)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadLevelRecord(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	internal static unsafe void RegisterExitHandler()
	{
		// TeardownRegisteredStatic is registered to run when the process exits.
		_atexit_m((delegate*<void>)(&TeardownRegisteredStatic));
	}

	internal static unsafe void SetObjectMode(LRCInterface* iface, AcDbObjectId id, int iMode)
	{
	}

	internal static unsafe void ReadAngleValue(LRCInterface* iface, double* d)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadSizedElementRecord(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, double* dHeight, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, DoubleBuffer* Elevationsu, DoubleBuffer* geometryData, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadElementRecord(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, DoubleBuffer* Elevationsu, DoubleBuffer* geometryData, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadElementRecordWithHeight(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, double* dHeight, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, DoubleBuffer* Elevationsu, DoubleBuffer* geometryData, ATL.AtlNativeHandle* _time)
	{
		jbw(_time);
		return false;
	}

	internal static unsafe void Get3DElements(ObjectIdBuffer* gridids)
	{
	}

	internal static unsafe void ReadBoolOptionA(LRCInterface* iface, bool* bVal)
	{
	}

	internal static unsafe void ReadBoolOptionB(LRCInterface* iface, bool* bVal)
	{
	}

	internal static unsafe void SetIdsMode(LRCInterface* iface, ObjectIdBuffer* ids, int* mode)
	{
	}

	/// <summary>
	/// Opens the defaults object for reading and passes the five output pointers to
	/// ReadGridBubbleSettings. When the open fails, the pointed-to values are left as the caller
	/// set them.
	/// </summary>
	internal static unsafe void SetGridBubbleSettings(LRCInterface* iface, bool* bEast, double* distance, double* BubbleSize, ATL.AtlNativeHandle* csGridName, bool* bHasFrame)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			ReadGridBubbleSettings(ptr, bEast, distance, BubbleSize, csGridName, bHasFrame);
			// This follows the same open, read, then CloseObject order as IsDefaultPl3Set.
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe void SetColorRgb(LRCInterface* iface, int red, int green, int blue)
	{
	}

	internal static unsafe void SetElevationNames(LRCInterface* iface, DoubleBuffer* elevations, CStringArray* names, ObjectIdBuffer* idsu, ObjectIdBuffer* idsub)
	{
		// Forwards the elevations, names and both id buffers to huy; the interface pointer is not
		// passed on.
		huy(elevations, names, idsu, idsub);
	}

	/// <summary>
	/// Passes the six values to SetTextDefaults.
	/// </summary>
	internal static unsafe void SetTransformValues(LRCInterface* iface, double AngleD, double dXOffset, double dYOffset, double dZOffset_T, double dZOffset_B, double dHeight)
	{
		SetTextDefaults(AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
	}

	/// <summary>
	/// Passes the six pointers to GetTextDefaults, unlike SetTransformValues, which sends plain
	/// values to SetTextDefaults.
	/// </summary>
	internal static unsafe void SetTransformPointers(LRCInterface* iface, double* AngleD, double* dXOffset, double* dYOffset, double* dZOffset_T, double* dZOffset_B, double* dHeight)
	{
		GetTextDefaults(AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
	}

	internal static unsafe void SetGuidName(LRCInterface* iface, ATL.AtlNativeHandle* guid, ATL.AtlNativeHandle* name)
	{
		// Forwards guid and name to SetGuidAndName.
		SetGuidAndName(guid, name);
	}

	internal static unsafe void GetReturnedId(LRCInterface* iface, AcDbObjectId* retId)
	{
	}

	internal static unsafe void SetBoolValue(LRCInterface* iface, [MarshalAs(UnmanagedType.U1)] bool bval)
	{
	}

	internal static unsafe void SetWindowErasedFlag(LRCInterface* iface, [MarshalAs(UnmanagedType.U1)] bool berased, AcDbObjectId* windowid)
	{
	}

	internal static unsafe void SetWallErasedFlag(LRCInterface* iface, [MarshalAs(UnmanagedType.U1)] bool berased, AcDbObjectId* wallid)
	{
	}

	internal static unsafe void SetElevationArray(LRCInterface* iface, DoubleBuffer* dElevations)
	{
	}

	internal static unsafe void SetPointsBetweenElevations(LRCInterface* iface, std.StdBufferCore* allpointsu, double* elev1, double* elev2)
	{
	}

	internal static unsafe void SetPropertiesList(LRCInterface* iface, std.GroupBlock* props)
	{
		// Forwards the property block to SetPropsDefault.
		SetPropsDefault(props);
	}

	internal static unsafe void SetModeIds(LRCInterface* iface, int* val, ObjectIdBuffer* ids)
	{
	}

	/// <summary>
	/// Returns the polyline bulge of an arc, tan(sweep / 4), and returns 0 when cv is null. cv must
	/// address an arc, because it is read through AcDbArc casts. Start 0 and end π/2 give tan(π/8)
	/// ≈ 0.4142. Start 3π/2 and end π/2 first shift the start to −π/2, giving a sweep of π and a
	/// bulge of 1. clockwise then negates the result, for example to −1.
	/// </summary>
	internal static unsafe double ComputeArcBulge(LRCInterface* iface, AcDbCurve* cv, [MarshalAs(UnmanagedType.U1)] bool clockwise)
	{
		double result = 0.0;
		if (cv != null)
		{
			// Atan(1) * 8 is 2π. When the value from ArcStartAngle is larger than the one from ArcEndAngle, 2π is
			// taken off it, so the difference used below is never negative for inputs within one
			// turn.
			double num = ((ArcStartAngle((AcDbArc*)cv) > ArcEndAngle((AcDbArc*)cv)) ? (ArcStartAngle((AcDbArc*)cv) - Math.Atan(1.0) * 8.0) : ArcStartAngle((AcDbArc*)cv));
			result = Math.Tan((ArcEndAngle((AcDbArc*)cv) - num) * 0.25);
			if (clockwise)
			{
				result = 0.0 - result;
			}
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool GetDisabledFlag(LRCInterface* iface)
	{
		return false;
	}

	internal static unsafe void SetFlangeDimensions(LRCInterface* iface, double flangewidth, double webThic, double flangeThick)
	{
	}

	internal static unsafe void SetPointHeight(LRCInterface* iface, AcGePoint3d* vpt, double* dHeight1)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ResolveGridPoints(LRCInterface* iface, PointBuffer* startPts, PointBuffer* endPts, DoubleBuffer* selectedElevations, ObjectIdBuffer* grids)
	{
		// The only function here that passes the interface pointer on; hft receives it with both
		// point buffers, the elevations and the grid ids.
		return hft(iface, startPts, endPts, selectedElevations, grids);
	}

	internal static unsafe void SetOffsetAndAngle(LRCInterface* iface, ObjectIdBuffer* ids, double* dXOffset, double* dYOffset, double* dZOffset, double* AngleD, double* dHeight)
	{
	}

	internal static unsafe void ClearIdList(LRCInterface* iface, ObjectIdBuffer* ids)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ComputeWallWidthPoint(LRCInterface* iface, double* height, AcDbObjectId* id, AcGePoint3d* pt, AcGePoint3d* pt1, AcGePoint3d* pt2, double* wallwidth)
	{
		return false;
	}

	internal static unsafe void SetWallReturnId(LRCInterface* iface, AcDbObjectId* wallId, AcDbObjectId* retId)
	{
	}

	internal static unsafe void SetRetIdsCoords(LRCInterface* iface, ObjectIdBuffer* retIds, double* x, double* z)
	{
	}

	internal static unsafe void ClearRetIds(LRCInterface* iface, ObjectIdBuffer* retIds)
	{
	}

	internal static unsafe void ResetLayout(LRCInterface* iface)
	{
	}

	internal static unsafe void ReplaceWallId(LRCInterface* iface, AcDbObjectId wallid, AcDbObjectId oldid, AcDbObjectId newid)
	{
	}

	internal static unsafe void SetStateMode(LRCInterface* iface, int mode)
	{
	}

	internal static unsafe void ResetStateFlags(LRCInterface* iface)
	{
	}

	internal static unsafe void ClearStateFlags(LRCInterface* iface)
	{
	}

	internal static unsafe void SetOffsetsAndAngle(LRCInterface* iface, ObjectIdBuffer* ids, double* dXOffset, double* dYOffset, double* dZOffset, double* AngleD)
	{
	}

	internal static unsafe void SetOffsetsLengthHeight(LRCInterface* iface, ObjectIdBuffer* ids, double* dXOffset, double* dYOffset, double* dZOffset, double* dLength, double* dHeight)
	{
	}

	internal static unsafe void ClearRetIdsList(LRCInterface* iface, ObjectIdBuffer* retIds)
	{
	}

	internal static unsafe void SetLevelsAndGrids(LRCInterface* iface, ObjectIdBuffer* lvls, ObjectIdBuffer* grids)
	{
	}

	internal static unsafe void SetColumnCapitalDims(LRCInterface* iface, double dCapitalAngle, double dCapitalTopLength, double dColumnLength, double dDropPanelThickness, double dDropPanelLength, double dColumnWidth, double dDropPanelWidth, double dSlabThickness, double dCapitalTopWidth)
	{
	}

	internal static unsafe void SetColumnCapitalRadiusDims(LRCInterface* iface, double dCapitalTopRadius, double dSlabThickness, double dDropPanelWidth, double dColumnDiameter, double dDropPanelLength, double dDropPanelThickness, double dCapitalAngle)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCapitalSet(LRCInterface* iface)
	{
		return false;
	}

	internal static unsafe void SetCurveWidth(LRCInterface* iface, AcDbCurve* pCurve, double* b)
	{
	}

	internal static unsafe void SetCurveHeight(LRCInterface* iface, AcDbCurve* pCurve, double* h)
	{
	}

	internal static unsafe void SetCurveFlangeDims(LRCInterface* iface, AcDbCurve* pCurve, double* flangewidth, double* webThic, double* flangeThick)
	{
	}

	internal static unsafe void ResetCurveState(LRCInterface* iface)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsCurveSetValid(LRCInterface* iface)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool CreateFrameMemberPoint(LRCInterface* iface, FrameMemberType frameType, AcDbCurve* pCurve, double dElevation2, double dElevation1, AcGePoint3d* pt1)
	{
		return true;
	}

	internal static unsafe void SetLevelIdsAndElevations(LRCInterface* iface, AcDbObjectId* id, ObjectIdBuffer* lvlids, DoubleBuffer* dbls)
	{
	}

	internal static unsafe void ResetRetIds(LRCInterface* iface, ObjectIdBuffer* retIds)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ReadWallRecordWithMatch(LRCInterface* iface, ATL.AtlNativeHandle* Name, ATL.AtlNativeHandle* UniqueId, int* Category, ATL.AtlNativeHandle* FamilyName, int* EID, DoubleBuffer* Elevationsu, ATL.AtlNativeHandle* _time, [MarshalAs(UnmanagedType.U1)] bool bMatchLevel, double dwidth, double offset)
	{
		jbw(_time);
		return true;
	}

	internal static unsafe void SetHeightValue(LRCInterface* iface, double* h)
	{
	}

	internal static unsafe void ReleasePlane(AcGePlane* plane)
	{
		DestroyGeEntity((AcGeEntity3d*)plane);
	}

	internal static unsafe void SetProfileRegion(LRCInterface* iface, AcDbCurve* pCurveClone, AcDbRegion* pRegion, AcGePoint3d* pt1, AcGePoint3d* pt2, [MarshalAs(UnmanagedType.U1)] bool bcustom, AcDbCurve* ProfileCurve)
	{
	}

	internal static unsafe int LRCInterface_GetUnitsRevit(LRCInterface* iface)
	{
		// Returns GetDefaultUnitsRevit, a shared default; LRCInterface_GetUnits likewise returns
		// GetUnitsIndex.
		return GetDefaultUnitsRevit();
	}

	internal static unsafe int LRCInterface_GetUnits(LRCInterface* iface)
	{
		return GetUnitsIndex();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNamedEntry(LRCInterface* iface, ATL.AtlNativeHandle* csName)
	{
		// Whether the name exists is decided by hqs; the interface pointer is not used.
		return hqs(csName);
	}

	internal static unsafe void SetPointsAngle(LRCInterface* iface, PointBuffer* points, double* ang)
	{
	}

	/// <summary>
	/// Builds a result-buffer list from the command string, ended by the 0 terminator argument, and
	/// runs it with acedCmdS. If acutBuildList returns null, nothing runs and nothing is freed.
	/// </summary>
	internal static unsafe void RunAcadCommand(LRCInterface* iface, ATL.AtlNativeHandle* cmd)
	{
		resbuf* ptr = acutBuildList(5005, *cmd, 0);
		if (ptr != null)
		{
			acedCmdS(ptr, false, 0L);
			// The list is released only after acedCmdS has consumed it, and only on the path where
			// it was built, so it is freed exactly once.
			acutRelRb(ptr);
		}
	}

	internal static unsafe AcGeCircArc3d* ElementAt(std.KeyBlock* vector, ulong _Pos)
	{
		// Reads the first 8 bytes of vector as the base address and adds _Pos × 16; for example,
		// _Pos 2 gives base + 32. No bounds check is made, so _Pos must be below the element
		// count.
		return (AcGeCircArc3d*)(*(long*)vector + (long)(_Pos * 16uL));
	}

	internal static unsafe void SetElement(std.KeyBlock* vector, AcGeCircArc3d* _Val)
	{
		// Hands the arc to hju; ClearContainer, ClearPointContainer and InsertLineSegment likewise
		// forward their arguments to hja, hjb and hjx.
		hju(vector, _Val);
	}

	internal static unsafe void ClearContainer(std.KeyBlock* vector)
	{
		hja(vector);
	}

	internal static unsafe void ClearPointContainer(std.StdBufferCore* storage)
	{
		hjb(storage);
	}

	internal static unsafe void InsertLineSegment(std.GenerationBlock* block, AcGeLineSeg3d* _Val)
	{
		hjx(block, _Val);
	}

	internal static unsafe std.lf* CastToCircArcBase(std.KeyBlock* vector)
	{
		return (std.lf*)vector;
	}

	internal static unsafe std.lf* CastToCircArcBaseAlt(std.lg* list)
	{
		return (std.lf*)list;
	}

	internal static unsafe std.lf* PassCircArcBase(std.lf* allocator)
	{
		return allocator;
	}

	internal static unsafe std.kn* PassPointStorage(std.kn* allocator)
	{
		return allocator;
	}

	internal static unsafe AcGeCircArc3d* PassCircArc(AcGeCircArc3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeLineSeg3d* PassLineSeg(AcGeLineSeg3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeCircArc3d* PassCircArcPtr(AcGeCircArc3d* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void ReleaseCircArc(std.lf* allocator, AcGeCircArc3d* _Ptr)
	{
		// The allocator is not read; the arc is destroyed through its AcGeEntity3d base type.
		DestroyGeEntity((AcGeEntity3d*)_Ptr);
	}

	/// <summary>
	/// Converts element counts to byte sizes at 8 bytes per pointer; for example, nBufLen 10 and
	/// nCount 4 become 80 and 32 bytes. A count of zero or less skips the call, so a negative count
	/// is never cast into a huge ulong.
	/// </summary>
	internal static unsafe void CopyPointerArray(void** pDest, int nBufLen, void** pSource, int nCount)
	{
		if (nCount > 0)
		{
			CopyElementsChecked(pDest, (ulong)nBufLen * 8uL, pSource, (ulong)nCount * 8uL);
		}
	}

	internal static unsafe void InsertCircArcs(std.KeyBlock* vector, AcGeCircArc3d* first, AcGeCircArc3d* last)
	{
	}

	/// <summary>
	/// 1152921504606846975 is 2^60 − 1; times 16 it gives 2^64 − 16, the largest multiple of 16
	/// that fits in a ulong. It matches the 16-byte stride used by ElementAt, and
	/// MaxCircArcCountAlt returns the same value.
	/// </summary>
	internal static unsafe ulong MaxCircArcCount(std.KeyBlock* vector)
	{
		return 1152921504606846975uL;
	}

	internal static unsafe std.lf* CastToCircArcStorage(std.KeyBlock* vector)
	{
		return (std.lf*)vector;
	}

	internal static unsafe ulong MaxCircArcCountAlt(std.lf* allocator)
	{
		return 1152921504606846975uL;
	}

	internal static unsafe std.lf* CastToCircArcBaseB(std.lg* list)
	{
		return (std.lf*)list;
	}

	internal static unsafe void InsertCircArcAt(std.lf* allocator, AcGeCircArc3d* _Ptr, AcGeCircArc3d* source)
	{
		// Copies source into the arc slot at _Ptr through CopyCircArc; the allocator is ignored.
		CopyCircArc(_Ptr, source);
	}

	internal static unsafe AcGeCircArc3d* AllocateCircArcs(std.lf* _Al, ulong* _Count)
	{
		// Reads the count through _Count and forwards it to AllocateArray16.
		return AllocateArray16(_Al, *_Count);
	}

	internal static unsafe AcGeCircArc3d* DerefCircArcIter(AcGeCircArc3d** _It)
	{
		return (_It == null) ? null : (*_It);
	}
}
