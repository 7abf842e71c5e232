/*
 * Helpers here back native-style containers, geometry objects and drawing entities. They check
 * element counts against overflow limits, allocate raw blocks by byte size, find elements by fixed
 * strides, and copy memory with bounds checks. Capacity requests pass through a Reserve method
 * that rejects counts above the type's ceiling before reallocating; allocation requests read the
 * count and hand it to a block allocator that picks the aligned path, the plain path or a null
 * result. Copy helpers choose an overlap-tolerant move or a plain copy from a caller flag. Entity
 * factories build objects in freshly allocated storage and release that storage if initialization
 * throws.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Returns the pointer it receives unchanged, with no allocation or copy; the other As and
	/// alias helpers follow the same pattern for their own pointer types.
	/// </summary>
	internal static unsafe std.Allocator24* IdentityAllocator(std.Allocator24* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Rejects a capacity above 768614336404564650, the largest count of 24-byte nodes whose byte
	/// size fits in a ulong (18446744073709551615 / 24, rounded down), before ReallocateNodes sees
	/// it; a capacity exactly at the limit passes.
	/// </summary>
	internal static unsafe void ReserveNodes(std.HashBlock* self, ulong _Newcapacity)
	{
		if (_Newcapacity > 768614336404564650UL)
		{
			ThrowNodeLengthError();
		}
		ReallocateNodes(self, _Newcapacity);
	}

	internal static unsafe std.AllocatorElem* IdentityAllocatorElem(std.AllocatorElem* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Reports the same 24-byte ceiling that ReserveNodes enforces, whatever self points to.
	/// </summary>
	internal static unsafe ulong MaxCount24(std.HitBlock* self)
	{
		return 768614336404564650UL;
	}

	internal static unsafe ulong MaxCountNodes(std.HashBlock* self)
	{
		return 768614336404564650UL;
	}

	internal static unsafe ulong MaxCountForAllocator(std.Allocator24* allocator)
	{
		return 768614336404564650UL;
	}

	internal static unsafe ulong MaxCountForElemAllocator(std.AllocatorElem* allocator)
	{
		return 768614336404564650UL;
	}

	internal static unsafe AcGeLineSeg3d* AsLineSegPtr(AcGeLineSeg3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGe.EntityId* AsEntityIdPtr(AcGe.EntityId* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.HashBlock* AsNodePtr(std.HashBlock* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// The allocator argument is not used; only the node at _Ptr is destructed, and its storage
	/// stays allocated for the caller to release.
	/// </summary>
	internal static unsafe void DestroyNode(std.Allocator24* allocator, std.HashBlock* _Ptr)
	{
		DestructNode(_Ptr);
	}

	internal static unsafe std.HashBlock* AsNodePtrAlias(std.HashBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.Allocator24* AsAllocatorPtr(std.Allocator24* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.HashBlock** AsNodePtrRef(std.HashBlock** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Dereferences _It once and returns the node pointer stored there; _It itself must be
	/// non-null.
	/// </summary>
	internal static unsafe std.HashBlock* ReadNodePtr(std.HashBlock** _It)
	{
		return *_It;
	}

	internal static unsafe std.GroupBlock* AsElemPtr(std.GroupBlock* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void DestroyElem(std.AllocatorElem* allocator, std.GroupBlock* _Ptr)
	{
		DestructElem(_Ptr);
	}

	internal static unsafe std.GroupBlock* AsElemPtrAlias(std.GroupBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.AllocatorElem* AsElemAllocatorPtr(std.AllocatorElem* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.GroupBlock** AsElemPtrRef(std.GroupBlock** _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.GroupBlock* ReadElemPtr(std.GroupBlock** _It)
	{
		return *_It;
	}

	internal static unsafe ATL.AtlNativeHandle* AsGnPtr(ATL.AtlNativeHandle* _Arg)
	{
		return _Arg;
	}

	internal static unsafe ATL.AtlNativeHandle* AsGnPtrAlias(ATL.AtlNativeHandle* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Reads the count through the pointer and forwards it with the allocator to AllocateNodeBlock,
	/// which applies the overflow limit and picks the allocation path.
	/// </summary>
	internal static unsafe std.HashBlock* AllocateNodes(std.Allocator24* _Al, ulong* _Count)
	{
		return AllocateNodeBlock(_Al, *_Count);
	}

	internal static unsafe std.GroupBlock* AllocateElems(std.AllocatorElem* _Al, ulong* _Count)
	{
		return AllocateElemBlock(_Al, *_Count);
	}

	/// <summary>
	/// Runs the geometry destructor first, then frees the 16 bytes only when bit 0 of flags is set.
	/// With flags 0 the object is destroyed in place and its memory stays with the caller; the same
	/// pointer is returned either way.
	/// </summary>
	internal static unsafe void* DeleteEllipArc(AcGeEllipArc3d* arc, uint flags)
	{
		DestructGeEntity((AcGeEntity3d*)arc);
		if ((flags & 1U) != 0U)
		{
			delete(arc, 16UL);
		}
		return arc;
	}

	internal static unsafe void* DeleteCircArc(AcGeCircArc3d* arc, uint flags)
	{
		DestructGeEntity((AcGeEntity3d*)arc);
		if ((flags & 1U) != 0U)
		{
			delete(arc, 16UL);
		}
		return arc;
	}

	/// <summary>
	/// Same pattern as DeleteEllipArc with a 24-byte block: flags 1 destructs and frees, flags 0
	/// only destructs.
	/// </summary>
	internal static unsafe void* DeleteNode(std.HashBlock* node, uint flags)
	{
		DestructNode(node);
		if ((flags & 1U) != 0U)
		{
			delete(node, 24UL);
		}
		return node;
	}

	internal static unsafe void* DeleteElem(std.GroupBlock* elem, uint flags)
	{
		DestructElem(elem);
		if ((flags & 1U) != 0U)
		{
			delete(elem, 24UL);
		}
		return elem;
	}

	/// <summary>
	/// nBufLen and nCount are element counts, converted to bytes at 24 per vector; for nBufLen 4
	/// and nCount 3 the destination holds 96 bytes and 72 are copied. A count of zero or less
	/// returns without touching either buffer.
	/// </summary>
	internal static unsafe void CopyVectors(AcGeVector3d* pDest, int nBufLen, AcGeVector3d* pSource, int nCount, [MarshalAs(UnmanagedType.U1)] bool bSameBuffer)
	{
		if (nCount > 0)
		{
			// When source and destination share a buffer their ranges may overlap, so MoveMemory,
			// which copies through memmove, is used instead of CopyMemory.
			if (bSameBuffer)
			{
				MoveMemory(pDest, (ulong)nBufLen * 24UL, pSource, (ulong)nCount * 24UL);
				return;
			}
			CopyMemory(pDest, (ulong)nBufLen * 24UL, pSource, (ulong)nCount * 24UL);
		}
	}

	/// <summary>
	/// Same choice as CopyVectors with 4-byte elements: nBufLen 10 and nCount 10 give 40 bytes on
	/// each side.
	/// </summary>
	internal static unsafe void CopyInts(int* pDest, int nBufLen, int* pSource, int nCount, [MarshalAs(UnmanagedType.U1)] bool bSameBuffer)
	{
		if (nCount > 0)
		{
			if (bSameBuffer)
			{
				MoveMemory(pDest, (ulong)nBufLen * (ulong)sizeof(int), pSource, (ulong)nCount * (ulong)sizeof(int));
				return;
			}
			CopyMemory(pDest, (ulong)nBufLen * (ulong)sizeof(int), pSource, (ulong)nCount * (ulong)sizeof(int));
		}
	}

	/// <summary>
	/// Element size is sizeof(void*), so byte counts follow the process pointer width, for example
	/// 8 bytes per entry in a 64-bit process.
	/// </summary>
	internal static unsafe void CopyPointers(void** pDest, int nBufLen, void** pSource, int nCount, [MarshalAs(UnmanagedType.U1)] bool bSameBuffer)
	{
		if (nCount > 0)
		{
			if (bSameBuffer)
			{
				MoveMemory(pDest, (ulong)nBufLen * (ulong)sizeof(void*), pSource, (ulong)nCount * (ulong)sizeof(void*));
				return;
			}
			CopyMemory(pDest, (ulong)nBufLen * (ulong)sizeof(void*), pSource, (ulong)nCount * (ulong)sizeof(void*));
		}
	}

	internal static unsafe void InsertLineSeg(std.GenerationBlock* self, AcGeLineSeg3d* first, AcGeLineSeg3d* last)
	{
	}

	internal static unsafe ulong MaxCountLineSeg(std.GenerationBlock* self)
	{
		return 1152921504606846975UL;
	}

	internal static unsafe void InsertEntityId(std.HiveBlock* self, AcGe.EntityId* first, AcGe.EntityId* last)
	{
	}

	internal static unsafe ulong MaxCountEntityId(std.HiveBlock* self)
	{
		return 4611686018427387903UL;
	}

	internal static unsafe void InsertNode(std.HitBlock* self, std.HashBlock* first, std.HashBlock* last)
	{
	}

	/// <summary>
	/// Turns an element count into a raw block of 24-byte nodes. The count check runs before the
	/// multiplication so _Count * 24 cannot wrap around, since 768614336404564650 * 24 still fits
	/// in a ulong.
	/// </summary>
	internal static unsafe std.HashBlock* AllocateNodeBlock(std.Allocator24* allocator, ulong _Count)
	{
		if (_Count > 768614336404564650UL)
		{
			ThrowBadArrayNewLength();
		}
		ulong num = _Count * 24UL;
		void* ptr;
		// Byte sizes of 4096 or more go through AllocateAligned and smaller nonzero sizes through
		// @new; 200 nodes need 4800 bytes and take the first path, while 10 nodes need 240 and
		// take the second.
		if (num >= 4096UL)
		{
			ptr = AllocateAligned(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			// A count of zero yields a null pointer rather than an empty block, so callers must
			// accept null as empty storage.
			ptr = null;
		}
		return (std.HashBlock*)ptr;
	}

	internal static unsafe void InsertElem(std.HashBlock* self, std.GroupBlock* first, std.GroupBlock* last)
	{
	}

	/// <summary>
	/// Follows the same steps as AllocateNodeBlock, with the same 24-byte element size and limit.
	/// </summary>
	internal static unsafe std.GroupBlock* AllocateElemBlock(std.AllocatorElem* allocator, ulong _Count)
	{
		if (_Count > 768614336404564650UL)
		{
			ThrowBadArrayNewLength();
		}
		ulong num = _Count * 24UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = AllocateAligned(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (std.GroupBlock*)ptr;
	}

	internal static unsafe void InsertGn(std.GroupBlock* self, ATL.AtlNativeHandle* first, ATL.AtlNativeHandle* last)
	{
	}

	/// <summary>
	/// Reinterprets self as its allocator part without moving the address, which relies on that
	/// part starting at offset zero.
	/// </summary>
	internal static unsafe std.Allocator16* AsLineSegBase(std.GenerationBlock* self)
	{
		return (std.Allocator16*)self;
	}

	internal static unsafe ulong MaxCountLineSegAlloc(std.Allocator16* allocator)
	{
		return 1152921504606846975UL;
	}

	internal static unsafe std.Allocator4* AsEntityIdBase(std.HiveBlock* self)
	{
		return (std.Allocator4*)self;
	}

	internal static unsafe ulong MaxCountEntityIdAlloc(std.Allocator4* allocator)
	{
		return 4611686018427387903UL;
	}

	internal static unsafe std.Allocator16* AsLineSegTraits(std.VectorTraits16* self)
	{
		return (std.Allocator16*)self;
	}

	internal static unsafe std.Allocator4* AsEntityIdAllocBase(std.Allocator4Base* self)
	{
		return (std.Allocator4*)self;
	}

	internal static unsafe int* AsIntPtr(int* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeEllipArc3d* AsEllipArcPtr(AcGeEllipArc3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeCircArc3d* AsCircArcPtr(AcGeCircArc3d* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The allocator is not consulted; the segment is copy-built into _Ptr from source by
	/// CopyConstructLineSeg.
	/// </summary>
	internal static unsafe void ConstructLineSeg(std.Allocator16* allocator, AcGeLineSeg3d* _Ptr, AcGeLineSeg3d* source)
	{
		CopyConstructLineSeg(_Ptr, source);
	}

	internal static unsafe AcGeLineSeg3d* AllocateLineSegs(std.Allocator16* _Al, ulong* _Count)
	{
		return AllocateLineSegBlock(_Al, *_Count);
	}

	internal static unsafe AcGeLineSeg3d* ReadLineSegPtr(AcGeLineSeg3d** _It)
	{
		return *_It;
	}

	internal static unsafe AcGeLineSeg3d* ReadLineSegPtrAlias(AcGeLineSeg3d** _It)
	{
		return *_It;
	}

	/// <summary>
	/// Copies exactly 4 bytes, the whole EntityId value, matching the 4-byte stride used by
	/// AllocateEntityIdBlock.
	/// </summary>
	internal static unsafe void CopyEntityId(AcGe.EntityId* _Obj, AcGe.EntityId* source)
	{
		*(int*)_Obj = *(int*)source;
	}

	internal static unsafe AcGe.EntityId* AllocateEntityIds(std.Allocator4* _Al, ulong* _Count)
	{
		return AllocateEntityIdBlock(_Al, *_Count);
	}

	internal static unsafe AcGe.EntityId* AsEntityIdPtrAlias(AcGe.EntityId* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void ConstructEntityId(std.Allocator4* allocator, AcGe.EntityId* _Ptr, AcGe.EntityId* source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	internal static unsafe AcGe.EntityId* ReadEntityIdPtr(AcGe.EntityId** _It)
	{
		return *_It;
	}

	internal static unsafe void ConstructNode(std.Allocator24* allocator, std.HashBlock* _Ptr, std.HashBlock* source)
	{
		CopyConstructNode(_Ptr, source);
	}

	internal static unsafe std.HashBlock* ReadNodePtrAlias(std.HashBlock** _It)
	{
		return *_It;
	}

	internal static unsafe std.HashBlock** AsNodePtrRefAlias(std.HashBlock** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ConstructElem(std.AllocatorElem* allocator, std.GroupBlock* _Ptr, std.GroupBlock* source)
	{
		CopyConstructElem(_Ptr, source);
	}

	internal static unsafe std.GroupBlock* ReadElemPtrAlias(std.GroupBlock** _It)
	{
		return *_It;
	}

	internal static unsafe std.GroupBlock** AsElemPtrRefAlias(std.GroupBlock** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copy-builds the handle at _Ptr from source; the allocator plays no part, and
	/// ConstructGnAlias does the same.
	/// </summary>
	internal static unsafe void ConstructGn(std.GnAllocator* allocator, ATL.AtlNativeHandle* _Ptr, ATL.AtlNativeHandle* source)
	{
		CopyConstructGn(_Ptr, source);
	}

	internal static unsafe ATL.AtlNativeHandle* ReadGnPtr(ATL.AtlNativeHandle** _It)
	{
		return *_It;
	}

	internal static unsafe void ConstructGnAlias(std.GnAllocator* allocator, ATL.AtlNativeHandle* _Ptr, ATL.AtlNativeHandle* source)
	{
		CopyConstructGn(_Ptr, source);
	}

	internal static unsafe void FillCircArcs([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, AcGeCircArc3d* pDest, int nBufLen, AcGeCircArc3d* pSource, int nCount)
	{
	}

	internal static unsafe void FillEllipArcs([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, AcGeEllipArc3d* pDest, int nBufLen, AcGeEllipArc3d* pSource, int nCount)
	{
	}

	internal static unsafe void FillVectors([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, AcGeVector3d* pDest, int nBufLen, AcGeVector3d* pSource, int nCount)
	{
	}

	internal static unsafe void FillInts([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, int* pDest, int nBufLen, int* pSource, int nCount)
	{
	}

	internal static unsafe void FillPointers([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, void** pDest, int nBufLen, void** pSource, int nCount)
	{
	}

	internal static unsafe void ReleaseIterator(std.ContainerIterator* iterator)
	{
	}

	/// <summary>
	/// Line segments take 16 bytes each here. 1152921504606846975 (2^60 - 1) is the largest count
	/// whose byte size fits in a ulong, so the multiply below cannot overflow.
	/// </summary>
	internal static unsafe AcGeLineSeg3d* AllocateLineSegBlock(std.Allocator16* allocator, ulong _Count)
	{
		if (_Count > 1152921504606846975UL)
		{
			ThrowBadArrayNewLength();
		}
		ulong num = _Count * 16UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = AllocateAligned(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (AcGeLineSeg3d*)ptr;
	}

	internal static unsafe AcGe.EntityId* AllocateEntityIdBlock(std.Allocator4* allocator, ulong _Count)
	{
		if (_Count > 4611686018427387903UL)
		{
			ThrowBadArrayNewLength();
		}
		ulong num = _Count * 4UL;
		void* ptr;
		if (num >= 4096UL)
		{
			ptr = AllocateAligned(num);
		}
		else if (num != 0UL)
		{
			ptr = @new(num);
		}
		else
		{
			ptr = null;
		}
		return (AcGe.EntityId*)ptr;
	}

	internal static unsafe double* AsDoublePtr(double* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeVector3d* AsVectorPtr(AcGeVector3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeLineSeg3d** AsLineSegPtrRef(AcGeLineSeg3d** _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGe.EntityId* AsEntityIdValue(AcGe.EntityId* _Val)
	{
		return _Val;
	}

	internal static unsafe AcGe.EntityId* AsEntityIdPtrAliasB(AcGe.EntityId* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGe.EntityId* ReadEntityIdPtrAlias(AcGe.EntityId** _Val)
	{
		return *_Val;
	}

	internal static unsafe std.HashBlock* AsNodePtrAliasB(std.HashBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.HashBlock* AsNodePtrAliasC(std.HashBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ConstructNodeAlias(std.Allocator24* allocator, std.HashBlock* _Ptr, std.HashBlock* source)
	{
		CopyConstructNode(_Ptr, source);
	}

	internal static unsafe std.GroupBlock* AsElemPtrAliasB(std.GroupBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.GroupBlock* AsElemPtrAliasC(std.GroupBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ConstructElemAlias(std.AllocatorElem* allocator, std.GroupBlock* _Ptr, std.GroupBlock* source)
	{
		CopyConstructElem(_Ptr, source);
	}

	/// <summary>
	/// Computes the byte size only, without allocating, under the same 16-byte limit as
	/// AllocateLineSegBlock; 3 segments give 48.
	/// </summary>
	internal static ulong LineSegByteSize(ulong _Count)
	{
		if (_Count > 1152921504606846975UL)
		{
			ThrowBadArrayNewLength();
		}
		return _Count * 16UL;
	}

	internal static unsafe AcGeLineSeg3d* AsLineSegPtrAlias(AcGeLineSeg3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ConstructLineSegAlias(std.Allocator16* allocator, AcGeLineSeg3d* _Ptr, AcGeLineSeg3d* source)
	{
		CopyConstructLineSeg(_Ptr, source);
	}

	internal static unsafe AcGe.EntityId* AsEntityIdPtrAliasC(AcGe.EntityId* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void ConstructEntityIdAlias(std.Allocator4* allocator, AcGe.EntityId* _Ptr, AcGe.EntityId* source)
	{
		*(int*)_Ptr = *(int*)source;
	}

	internal static unsafe std.HashBlock* AsNodePtrAliasD(std.HashBlock* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Hands the node over to MoveNode rather than copy-constructing it; the allocator is not used.
	/// </summary>
	internal static unsafe void MoveConstructNode(std.Allocator24* allocator, std.HashBlock* _Ptr, std.HashBlock* source)
	{
		MoveNode(_Ptr, source);
	}

	internal static unsafe std.GroupBlock* AsElemPtrAliasD(std.GroupBlock* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void MoveConstructElem(std.AllocatorElem* allocator, std.GroupBlock* _Ptr, std.GroupBlock* source)
	{
		MoveElem(_Ptr, source);
	}

	internal static unsafe std.AllocatorElem* AsElemAllocatorPtrAlias(std.AllocatorElem* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Swaps in a new value and returns the old one. The 8 bytes at _Val are saved, overwritten
	/// with the 8 bytes at _New_val, and the saved pointer is returned; _New_val is only read.
	/// </summary>
	internal static unsafe std.GroupBlock* ExchangeElemPtr(std.GroupBlock** _Val, void** _New_val)
	{
		long result = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (std.GroupBlock*)result;
	}

	internal static unsafe std.GnAllocator* AsGnAllocatorPtr(std.GnAllocator* _Arg)
	{
		return _Arg;
	}

	internal static unsafe ATL.AtlNativeHandle* ExchangeGnPtr(ATL.AtlNativeHandle** _Val, void** _New_val)
	{
		long result = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (ATL.AtlNativeHandle*)result;
	}

	internal static unsafe std.GroupBlock** AsElemPtrRefB(std.GroupBlock** _Arg)
	{
		return _Arg;
	}

	internal static unsafe ATL.AtlNativeHandle** AsGnPtrRef(ATL.AtlNativeHandle** _Arg)
	{
		return _Arg;
	}

	internal static unsafe void SwapContainerBase(std._Container_base0* left, std._Container_base0* right)
	{
	}

	/// <summary>
	/// Byte size for 4-byte ids, guarded by the same limit as AllocateEntityIdBlock; 5 ids give 20.
	/// </summary>
	internal static ulong EntityIdByteSize(ulong _Count)
	{
		if (_Count > 4611686018427387903UL)
		{
			ThrowBadArrayNewLength();
		}
		return _Count * 4UL;
	}

	internal static ulong ElemByteSize(ulong _Count)
	{
		if (_Count > 768614336404564650UL)
		{
			ThrowBadArrayNewLength();
		}
		return _Count * 24UL;
	}

	/// <summary>
	/// Casts the block table to its symbol table base and returns the status from
	/// GetSymbolTableRecord unchanged.
	/// </summary>
	internal static unsafe Acad.ErrorStatus OpenBlockTableRecord(AcDbBlockTable* table, char* entryName, AcDbBlockTableRecord** pRec, AcDb.OpenMode openMode, [MarshalAs(UnmanagedType.U1)] bool openErasedRec)
	{
		return GetSymbolTableRecord((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
	}

	internal static unsafe Acad.ErrorStatus OpenBlockTable(AcDbDatabase* database, AcDbBlockTable** pTable, AcDb.OpenMode mode)
	{
		return GetBlockTable(database, pTable, mode);
	}

	internal static unsafe AcGePoint3d* AsPoint3dPtr(AcGePoint3d* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The buffer's first 8 bytes hold the address of its data, and the element address is that
	/// base plus index * 8; for index 3 and base B the result is B + 24. The index is not compared
	/// with the buffer's length, so callers must keep it in range.
	/// </summary>
	internal static unsafe double* DoubleAt(DoubleBuffer* buffer, int index)
	{
		return (double*)(index * 8L + *(long*)buffer);
	}

	internal static double abs(double _Xx)
	{
		return Math.Abs(_Xx);
	}

	internal static unsafe void ReleaseAcString(AcString* text)
	{
		DestructAcString(text);
	}

	/// <summary>
	/// Points are 24 bytes (three doubles) apart, so index 2 lands at base + 48.
	/// </summary>
	internal static unsafe AcGePoint3d* PointAt(PointBuffer* buffer, int index)
	{
		return (AcGePoint3d*)(index * 24L + *(long*)buffer);
	}

	/// <summary>
	/// Checks run in a fixed order. A zero source size returns 0 before the pointers are examined,
	/// so null pointers are accepted when there is nothing to move. A null pointer sets errno to 22
	/// (EINVAL) and a destination smaller than the source sets 34 (ERANGE); each of these also
	/// calls _invalid_parameter_noinfo and returns its code.
	/// </summary>
	internal static unsafe int MoveMemory(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
	{
		if (_SourceSize == 0UL)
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
		// Example: a 16-byte destination and a 24-byte source fail here with 34, and nothing is
		// copied.
		if (_DestinationSize < _SourceSize)
		{
			*_errno() = 34;
			_invalid_parameter_noinfo();
			return 34;
		}
		// memmove copies correctly even when the two ranges overlap, which the shared-buffer
		// callers rely on.
		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	/// <summary>
	/// Asserts that the entity is open for read before PrepareEntity runs on it.
	/// </summary>
	internal static unsafe void ConstructPL3Boundary(PL3Boundary* boundary)
	{
		AssertReadEnabled((AcDbObject*)boundary);
		PrepareEntity((AcDbEntity*)boundary);
	}

	/// <summary>
	/// Returns eOk once AssertReadEnabled passes; gripPoints, osnapModes and geomIds are not
	/// written here.
	/// </summary>
	internal static unsafe Acad.ErrorStatus GetPL3BoundaryGripPoints(PL3Boundary* boundary, PointBuffer* gripPoints, IntBuffer* osnapModes, IntBuffer* geomIds)
	{
		AssertReadEnabled((AcDbObject*)boundary);
		return Acad.ErrorStatus.eOk;
	}

	/// <summary>
	/// Calls AssertWriteEnabled with both flags true and then returns eOk; indices and offset are
	/// not read in this method.
	/// </summary>
	internal static unsafe Acad.ErrorStatus TransformPL3Boundary(PL3Boundary* boundary, IntBuffer* indices, AcGeVector3d* offset)
	{
		AssertWriteEnabled((AcDbObject*)boundary, true, true);
		return Acad.ErrorStatus.eOk;
	}

	/// <summary>
	/// Allocates 72 bytes and builds the object with InitPL3Boundary. flag becomes true only after
	/// initialization finishes or the allocation came back null. If InitPL3Boundary throws, flag is
	/// still false, and the finally block passes the raw storage to FreeRxObject through
	/// ___CxxCallUnwindDelDtor so it is released. A null allocation yields a null result rather
	/// than an exception.
	/// </summary>
	internal static unsafe AcRxObject* CreatePL3Boundary()
	{
		PL3Boundary* ptr = (PL3Boundary*)AllocateRxObject(72UL);
		bool flag = false;
		PL3Boundary* result;
		try
		{
			if (ptr != null)
			{
				result = InitPL3Boundary(ptr);
				flag = true;
			}
			else
			{
				result = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&FreeRxObject), ptr);
			}
		}
		return (AcRxObject*)result;
	}

	/// <summary>
	/// Reports eNotApplicable without writing plane or planarity, so callers must not read those
	/// outputs after this call.
	/// </summary>
	internal static unsafe Acad.ErrorStatus GetEntityPlanarity(AcDbEntity* entity, AcGePlane* plane, AcDb.Planarity* planarity)
	{
		return Acad.ErrorStatus.eNotApplicable;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasNoPlanarProxy(AcDbEntity* entity)
	{
		return false;
	}

	/// <summary>
	/// Performs the same checks, returns the same codes and moves memory the same way as
	/// MoveMemory.
	/// </summary>
	internal static unsafe int MoveMemorySafe(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
	{
		if (_SourceSize == 0UL)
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
		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	internal static unsafe void ConstructPL3Level(PL3Level* level)
	{
		AssertReadEnabled((AcDbObject*)level);
		PrepareEntity((AcDbEntity*)level);
	}

	internal static unsafe Acad.ErrorStatus GetPL3LevelGripPoints(PL3Level* level, PointBuffer* gripPoints, IntBuffer* osnapModes, IntBuffer* geomIds)
	{
		AssertReadEnabled((AcDbObject*)level);
		return Acad.ErrorStatus.eOk;
	}

	internal static unsafe Acad.ErrorStatus TransformPL3Level(PL3Level* level, IntBuffer* indices, AcGeVector3d* offset)
	{
		AssertWriteEnabled((AcDbObject*)level, true, true);
		return Acad.ErrorStatus.eOk;
	}

	/// <summary>
	/// Uses the same construct-or-release sequence as CreatePL3Boundary, with an 80-byte allocation
	/// and InitPL3Level.
	/// </summary>
	internal static unsafe AcRxObject* CreatePL3Level()
	{
		PL3Level* ptr = (PL3Level*)AllocateRxObject(80UL);
		bool flag = false;
		PL3Level* result;
		try
		{
			if (ptr != null)
			{
				result = InitPL3Level(ptr);
				flag = true;
			}
			else
			{
				result = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&FreeRxObject), ptr);
			}
		}
		return (AcRxObject*)result;
	}

	/// <summary>
	/// Copies the 8-byte id value and returns target so that assignments can be chained.
	/// </summary>
	internal static unsafe AcDbObjectId* AssignObjectId(AcDbObjectId* target, AcDbObjectId* source)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	internal static unsafe AcDbSoftPointerId* AssignSoftPointer(AcDbSoftPointerId* target, AcDbObjectId* source)
	{
		*(long*)target = *(long*)source;
		return target;
	}

	/// <summary>
	/// Stores the stub's address itself as the id value; a null stub gives an id of 0, the same
	/// value ClearSoftPointer writes.
	/// </summary>
	internal static unsafe AcDbSoftPointerId* AssignSoftPointerStub(AcDbSoftPointerId* target, AcDbStub* stub)
	{
		*(long*)target = (long)stub;
		return target;
	}

	internal static unsafe AcDbSoftPointerId* ClearSoftPointer(AcDbSoftPointerId* target)
	{
		*(long*)target = 0L;
		return target;
	}

	internal static unsafe void RegisterAtExitA()
	{
		_atexit_m((delegate*<void>)(&DestroyStaticA));
	}

	internal static unsafe void RegisterAtExitB()
	{
		_atexit_m((delegate*<void>)(&DestroyStaticB));
	}

	internal static unsafe void ConstructPL3ColumnGrid(PL3ColumnGrid* grid)
	{
		AssertReadEnabled((AcDbObject*)grid);
		PrepareEntity((AcDbEntity*)grid);
	}

	internal static unsafe void InitBoundedPlane(AcGeBoundedPlane* plane)
	{
		DestructGeEntity((AcGeEntity3d*)plane);
	}

	internal static unsafe void InitPlanarEnt(AcGePlanarEnt* planarEntity)
	{
		DestructGeEntity((AcGeEntity3d*)planarEntity);
	}

	/// <summary>
	/// Segments are 16 bytes apart, matching AllocateLineSegBlock, so _Pos 5 gives base + 80. _Pos
	/// is not checked against the vector's size.
	/// </summary>
	internal static unsafe AcGeLineSeg3d* LineSegAt(std.GenerationBlock* vector, ulong _Pos)
	{
		return (AcGeLineSeg3d*)((long)(_Pos * 16UL) + *(long*)vector);
	}

	internal static unsafe AcDbObjectId* ObjectIdAt(ObjectIdBuffer* buffer, int index)
	{
		return (AcDbObjectId*)(index * 8L + *(long*)buffer);
	}

	internal static unsafe AcDbObjectId* ObjectIdAtAlias(ObjectIdBuffer* buffer, int index)
	{
		return (AcDbObjectId*)(index * 8L + *(long*)buffer);
	}

	internal static unsafe int* IntAt(IntBuffer* buffer, int index)
	{
		return (int*)(index * 4L + *(long*)buffer);
	}

	/// <summary>
	/// Uses the same construct-or-release sequence as CreatePL3Boundary, with 296 bytes and
	/// InitPL3ColumnGrid.
	/// </summary>
	internal static unsafe AcRxObject* CreatePL3ColumnGrid()
	{
		PL3ColumnGrid* ptr = (PL3ColumnGrid*)AllocateRxObject(296UL);
		bool flag = false;
		PL3ColumnGrid* result;
		try
		{
			if (ptr != null)
			{
				result = InitPL3ColumnGrid(ptr);
				flag = true;
			}
			else
			{
				result = null;
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&FreeRxObject), ptr);
			}
		}
		return (AcRxObject*)result;
	}

	/// <summary>
	/// Uses CopyMemoryBlock on every call, at 8 bytes per element; CopyUlongsOverlap is the variant
	/// that switches to MoveMemoryChecked for shared buffers.
	/// </summary>
	internal static unsafe void CopyUlongs(ulong* pDest, int nBufLen, ulong* pSource, int nCount)
	{
		if (nCount > 0)
		{
			CopyMemoryBlock(pDest, (ulong)nBufLen * (ulong)sizeof(ulong), pSource, (ulong)nCount * (ulong)sizeof(ulong));
		}
	}

	internal static unsafe AcDbObjectId* AsObjectIdPtr(AcDbObjectId* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Returns _Where unchanged; size and tag are not used, so the object is built in memory the
	/// caller already owns.
	/// </summary>
	internal static unsafe void* PlacementNew(ulong size, void* _Where, ah.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Two ids are equal only when their full 8-byte values match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ObjectIdEquals(AcDbObjectId* left, AcDbObjectId* right)
	{
		return *(long*)left == *(long*)right;
	}

	/// <summary>
	/// Returns the base data address stored in the buffer's first 8 bytes, the same base that
	/// PointAt adds offsets to.
	/// </summary>
	internal static unsafe AcGePoint3d* ReadPointPtr(PointBuffer* buffer)
	{
		return (AcGePoint3d*)*(long*)buffer;
	}

	internal static unsafe void FillUlongs([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, ulong* pDest, int nBufLen, ulong* pSource, int nCount)
	{
	}

	internal static unsafe void CopyUlongsOverlap(ulong* pDest, int nBufLen, ulong* pSource, int nCount, [MarshalAs(UnmanagedType.U1)] bool bSameBuffer)
	{
		if (nCount > 0)
		{
			if (bSameBuffer)
			{
				MoveMemoryChecked(pDest, (ulong)nBufLen * (ulong)sizeof(ulong), pSource, (ulong)nCount * (ulong)sizeof(ulong));
				return;
			}
			CopyMemoryBlock(pDest, (ulong)nBufLen * (ulong)sizeof(ulong), pSource, (ulong)nCount * (ulong)sizeof(ulong));
		}
	}

	/// <summary>
	/// Skips the copy when target and source are the same buffer, so self-assignment never copies a
	/// buffer onto itself; target is returned for chaining.
	/// </summary>
	internal static unsafe PointBuffer* AssignPoints(PointBuffer* target, PointBuffer* source)
	{
		if (target != source)
		{
			CopyPointBuffer(target, source);
		}
		return target;
	}

	internal static unsafe void InitLine3d(AcGeLine3d* line)
	{
		DestructGeEntity((AcGeEntity3d*)line);
	}

	internal static unsafe AcGePoint3d* PointAtAlias(PointBuffer* buffer, int index)
	{
		return (AcGePoint3d*)(index * 24L + *(long*)buffer);
	}

	/// <summary>
	/// Points are sized at 24 bytes each: nBufLen 5 and nCount 2 give a 120-byte destination and 48
	/// copied bytes.
	/// </summary>
	internal static unsafe void CopyPoints(AcGePoint3d* pDest, int nBufLen, AcGePoint3d* pSource, int nCount)
	{
		if (nCount > 0)
		{
			CopyMemoryBlock(pDest, (ulong)nBufLen * 24UL, pSource, (ulong)nCount * 24UL);
		}
	}

	/// <summary>
	/// Object ids are sized at 8 bytes each: nBufLen 6 and nCount 4 give a 48-byte destination and
	/// 32 copied bytes.
	/// </summary>
	internal static unsafe void CopyObjectIds(AcDbObjectId* pDest, int nBufLen, AcDbObjectId* pSource, int nCount)
	{
		if (nCount > 0)
		{
			CopyMemoryBlock(pDest, (ulong)nBufLen * 8UL, pSource, (ulong)nCount * 8UL);
		}
	}

	/// <summary>
	/// Uses the same self-assignment guard as AssignPoints before CopyObjectIdBuffer runs.
	/// </summary>
	internal static unsafe ObjectIdBuffer* AssignObjectIds(ObjectIdBuffer* target, ObjectIdBuffer* source)
	{
		if (target != source)
		{
			CopyObjectIdBuffer(target, source);
		}
		return target;
	}

	internal static unsafe std.FrameMemberVectorBase* AsFrameMemberVectorBase(std.FrameMemberVectorBase* self)
	{
		return self;
	}

	internal static unsafe std.FrameMemberVectorBase* AsFrameMemberVectorBaseAlias(std.FrameMemberAllocator* self)
	{
		return (std.FrameMemberVectorBase*)self;
	}

	internal static unsafe std.FrameMemberVectorBase* AsFrameMemberVectorBaseAliasB(std.KernelBlock* self)
	{
		return (std.FrameMemberVectorBase*)self;
	}

	internal static unsafe std.FrameNodeVectorBase* AsFrameNodeVectorBase(std.FrameNodeAllocator* self)
	{
		return (std.FrameNodeVectorBase*)self;
	}

	internal static unsafe std.FrameNodeVectorBase* AsFrameNodeVectorBaseAlias(std.KeyEntryBlock* self)
	{
		return (std.FrameNodeVectorBase*)self;
	}

	internal static unsafe LRC2DFrameNode* AsFrameNodePtr(LRC2DFrameNode* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Forwards the whole node vector to FreeFrameNodes; ReleaseFrameMembers does the same for
	/// members with FreeFrameMembers.
	/// </summary>
	internal static unsafe void ReleaseFrameNodes(std.KeyEntryBlock* nodes)
	{
		FreeFrameNodes(nodes);
	}

	internal static unsafe LRC2DFrameMember* AsFrameMemberPtr(LRC2DFrameMember* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void ReleaseFrameMembers(std.KernelBlock* members)
	{
		FreeFrameMembers(members);
	}

	/// <summary>
	/// Applies the same ordered checks as MoveMemory; CopyUlongsOverlap reaches it when bSameBuffer
	/// is true.
	/// </summary>
	internal static unsafe int MoveMemoryChecked(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
	{
		if (_SourceSize == 0UL)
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
		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	/// <summary>
	/// Treats the start of the node as an AcGePoint3d and passes it with xform to TransformPoint,
	/// so only the point at offset zero is involved.
	/// </summary>
	internal static unsafe void TransformFrameNode(LRC2DFrameNode* node, AcGeMatrix3d* xform)
	{
		TransformPoint((AcGePoint3d*)node, xform);
	}

	internal static unsafe void InitRay3d(AcGeRay3d* ray)
	{
		DestructGeEntity((AcGeEntity3d*)ray);
	}

	/// <summary>
	/// Passes the point buffer to AttachPointBuffer together with the core.
	/// </summary>
	internal static unsafe void LinkPoint(std.StdBufferCore* core, PointBuffer* _Val)
	{
		AttachPointBuffer(core, _Val);
	}

	internal static unsafe AcGeLineSeg3d* LineSegAtAlias(std.GenerationBlock* vector, ulong _Pos)
	{
		return (AcGeLineSeg3d*)((long)(_Pos * 16UL) + *(long*)vector);
	}

	/// <summary>
	/// Frame members are 80 bytes apart, so _Pos 2 gives base + 160. _Pos is not checked against
	/// the member count.
	/// </summary>
	internal static unsafe LRC2DFrameMember* FrameMemberAt(std.KernelBlock* members, ulong _Pos)
	{
		return (LRC2DFrameMember*)((long)(_Pos * 80UL) + *(long*)members);
	}

	internal static unsafe LRC2DFrameMember* FrameMemberAtAlias(std.KernelBlock* members, ulong _Pos)
	{
		return (LRC2DFrameMember*)((long)(_Pos * 80UL) + *(long*)members);
	}

	/// <summary>
	/// Appends through EmplaceFrameMember; any growth is left to that call.
	/// </summary>
	internal static unsafe void PushFrameMember(std.KernelBlock* members, LRC2DFrameMember* _Val)
	{
		EmplaceFrameMember(members, _Val);
	}

	/// <summary>
	/// Frame nodes are 64 bytes apart, so _Pos 3 gives base + 192.
	/// </summary>
	internal static unsafe LRC2DFrameNode* FrameNodeAt(std.KeyEntryBlock* nodes, ulong _Pos)
	{
		return (LRC2DFrameNode*)((long)(_Pos * 64UL) + *(long*)nodes);
	}

	internal static unsafe LRC2DFrameNode* FrameNodeAtAlias(std.KeyEntryBlock* nodes, ulong _Pos)
	{
		return (LRC2DFrameNode*)((long)(_Pos * 64UL) + *(long*)nodes);
	}

	internal static unsafe void PushFrameNode(std.KeyEntryBlock* nodes, LRC2DFrameNode* _Val)
	{
		EmplaceFrameNode(nodes, _Val);
	}

	internal static unsafe std.FrameMemberVectorBase* AsFrameMemberVectorBaseAliasC(std.KernelBlock* self)
	{
		return (std.FrameMemberVectorBase*)self;
	}

	/// <summary>
	/// Returns self without reading _Al, so no allocator state is transferred.
	/// </summary>
	internal static unsafe std.FrameMemberVectorBase* SetFrameMemberAllocator(std.FrameMemberVectorBase* self, std.FrameMemberVectorBase* _Al)
	{
		return self;
	}

	internal static unsafe std.FrameNodeVectorBase* AsFrameNodeVectorBaseAliasB(std.KeyEntryBlock* self)
	{
		return (std.FrameNodeVectorBase*)self;
	}

	internal static unsafe std.FrameNodeVectorBase* SetFrameNodeAllocator(std.FrameNodeVectorBase* self, std.FrameNodeVectorBase* _Al)
	{
		return self;
	}

	/// <summary>
	/// Hands back self; source is not read.
	/// </summary>
	[SpecialName]
	internal static unsafe std.FrameMemberVectorBase* AssignFrameMemberVector(std.FrameMemberVectorBase* self, std.FrameMemberVectorBase* source)
	{
		return self;
	}

	[SpecialName]
	internal static unsafe std.FrameNodeVectorBase* AssignFrameNodeVector(std.FrameNodeVectorBase* self, std.FrameNodeVectorBase* source)
	{
		return self;
	}

	internal static unsafe std.FrameMemberVectorBase* AsFrameMemberVectorBaseAliasD(std.FrameMemberAllocator* self)
	{
		return (std.FrameMemberVectorBase*)self;
	}

	internal static unsafe std.FrameNodeVectorBase* AsFrameNodeVectorBaseAliasC(std.FrameNodeAllocator* self)
	{
		return (std.FrameNodeVectorBase*)self;
	}

	internal static unsafe std.KernelBlock* AsFrameMemberVectorSelf(std.KernelBlock* _Val)
	{
		return _Val;
	}

	internal static unsafe void SwapFrameMemberVectorBase(std.FrameMemberVectorBase* _Left, std.FrameMemberVectorBase* _Right)
	{
	}

	internal static unsafe std.KeyEntryBlock* AsFrameNodeVectorSelf(std.KeyEntryBlock* _Val)
	{
		return _Val;
	}

	internal static unsafe void SwapFrameNodeVectorBase(std.FrameNodeVectorBase* _Left, std.FrameNodeVectorBase* _Right)
	{
	}

	/// <summary>
	/// Reads the holder's first 8 bytes as a value and calls FreeFrameNodes with it only when that
	/// value is nonzero, so an empty holder releases nothing.
	/// </summary>
	internal static unsafe void ReleaseRawCount(std.RawCount* holder)
	{
		ulong num = (ulong)(*(long*)holder);
		if (num != 0UL)
		{
			FreeFrameNodes(num);
		}
	}

	/// <summary>
	/// Follows the same rule for members: a zero value in the holder skips FreeFrameMembers.
	/// </summary>
	internal static unsafe void ReleaseRawIndex(std.RawIndex* holder)
	{
		ulong num = (ulong)(*(long*)holder);
		if (num != 0UL)
		{
			FreeFrameMembers(num);
		}
	}

	/// <summary>
	/// The ceiling 230584300921369395 is 18446744073709551615 / 80 rounded down, the largest count
	/// of 80-byte members whose byte size fits in a ulong. Larger requests raise
	/// ThrowFrameMemberLengthError before ReallocateFrameMembers runs.
	/// </summary>
	internal static unsafe void ReserveFrameMembers(std.KernelBlock* members, ulong _Newcapacity)
	{
		if (_Newcapacity > 230584300921369395UL)
		{
			ThrowFrameMemberLengthError();
		}
		ReallocateFrameMembers(members, _Newcapacity);
	}

	/// <summary>
	/// The node ceiling 288230376151711743 (2^58 - 1) is 18446744073709551615 / 64, matching the
	/// 64-byte node stride used by FrameNodeAt.
	/// </summary>
	internal static unsafe void ReserveFrameNodes(std.KeyEntryBlock* nodes, ulong _Newcapacity)
	{
		if (_Newcapacity > 288230376151711743UL)
		{
			ThrowFrameNodeLengthError();
		}
		ReallocateFrameNodes(nodes, _Newcapacity);
	}

	/// <summary>
	/// Returns the fixed ceiling enforced by ReserveFrameMembers, whatever members points to.
	/// </summary>
	internal static unsafe ulong MaxCountFrameMembers(std.KernelBlock* members)
	{
		return 230584300921369395UL;
	}

	/// <summary>
	/// Returns the fixed ceiling enforced by ReserveFrameNodes; the base-type versions below report
	/// the same two values.
	/// </summary>
	internal static unsafe ulong MaxCountFrameNodes(std.KeyEntryBlock* nodes)
	{
		return 288230376151711743UL;
	}

	internal static unsafe ulong MaxCountFrameMemberBase(std.FrameMemberVectorBase* vectorBase)
	{
		return 230584300921369395UL;
	}

	internal static unsafe ulong MaxCountFrameNodeBase(std.FrameNodeVectorBase* vectorBase)
	{
		return 288230376151711743UL;
	}

	internal static unsafe PointBuffer* AsPointPtr(PointBuffer* _Arg)
	{
		return _Arg;
	}

	internal static unsafe LRC2DFrameMember** AsFrameMemberPtrRef(LRC2DFrameMember** _Arg)
	{
		return _Arg;
	}
}
