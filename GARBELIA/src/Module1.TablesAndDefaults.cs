/*
 * Wraps AutoCAD database and geometry calls for the rest of Module1. It provides typed
 * symbol-table accessors that cast to the shared AcDbSymbolTable routines, pointer casts and
 * pass-throughs between container and allocator types, in-place destructors paired with
 * size-matched deletes, bounds-checked memory copies, and readers and writers of the drawing's
 * stored default values. Each default accessor opens the PL3DefaultValues object through
 * OpenDefaultValues, touches its fields and closes it again before returning. GetUnitsIndex is the
 * one reader with a side effect: it stores the index it read in iUnits and sets bUnitSet, and
 * GetScaleForUnits then answers from that cache without reopening the object.
 */
using System;
using System.Runtime.CompilerServices;
using ATL;
using PLANTo3_2026;

internal partial class Module1
{
	/// <summary>
	/// Reads the 64-bit value stored at _It and returns it as the arc pointer, removing one level
	/// of indirection; _It itself must point to readable memory.
	/// </summary>
	internal static unsafe AcGeCircArc3d* DerefCircArcPtr(AcGeCircArc3d** _It)
	{
		return (AcGeCircArc3d*)(*(long*)_It);
	}

	/// <summary>
	/// The allocator argument is not used; the segment is copied into the storage at _Ptr by
	/// CopyLineSeg.
	/// </summary>
	internal static unsafe void AssignLineSeg(std.Allocator16* allocator, AcGeLineSeg3d* _Ptr, AcGeLineSeg3d* source)
	{
		CopyLineSeg(_Ptr, source);
	}

	internal static unsafe void CopySubentIds(bool bSameBuffer, AcDbSubentId* pDest, int nBufLen, AcDbSubentId* pSource, int nCount)
	{
	}

	internal static unsafe AcDbSubentId* PassThroughSubentId(AcDbSubentId* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeCircArc3d* AllocateArray16(std.ArcAllocator* allocator, ulong _Count)
	{
		// The cap keeps _Count * 16 within 64 bits. Larger counts go to ThrowAllocationTooLarge before the
		// multiplication could wrap.
		if (_Count > 1152921504606846975uL)
		{
			ThrowAllocationTooLarge();
		}

		// Example: a _Count of 300 gives 4800 bytes and takes the large path, while a _Count of 10
		// gives 160 bytes and goes to plain new.
		ulong num = _Count * 16;
		void* result;
		// Requests of 4096 bytes or more take the AllocateLarge path instead of plain new. The matching
		// release has to use the same split, or the block is freed through the wrong routine.
		if (num >= 4096uL)
		{
			result = AllocateLarge(num);
		}
		else if (num != 0)
		{
			result = @new(num);
		}
		else
		{
			// A zero count allocates nothing and returns null, so callers must accept null as a
			// valid result for an empty request.
			result = null;
		}

		return (AcGeCircArc3d*)result;
	}

	internal static unsafe void** PassThroughVoidPtrPtr(void** _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeCircArc3d** PassThroughCircArcPtrPtr(AcGeCircArc3d** _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeCircArc3d* PassThroughCircArc(AcGeCircArc3d* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// The allocator is ignored; the arc is copied into _Ptr by CopyCircArc, exactly as in
	/// CopyCircArcToTarget.
	/// </summary>
	internal static unsafe void CopyCircArcFromSource(std.ArcAllocator* allocator, AcGeCircArc3d* _Ptr, AcGeCircArc3d* source)
	{
		CopyCircArc(_Ptr, source);
	}

	internal static unsafe AcGeCircArc3d* PassThroughCircArcAlt(AcGeCircArc3d* _Arg)
	{
		return _Arg;
	}

	internal static unsafe void CopyCircArcToTarget(std.ArcAllocator* allocator, AcGeCircArc3d* _Ptr, AcGeCircArc3d* source)
	{
		CopyCircArc(_Ptr, source);
	}

	internal static unsafe Acad.ErrorStatus AddTextStyle(AcDbTextStyleTable* table, AcDbObjectId* recordId, AcDbTextStyleTableRecord* pRecord)
	{
		// The typed table and record pointers are cast to their AcDbSymbolTable bases, so one
		// AddTableRecord routine serves the text style, dimension style and UCS tables alike; the
		// new record's id is written back through recordId.
		return AddTableRecord((AcDbSymbolTable*)table, recordId, (AcDbSymbolTableRecord*)pRecord);
	}

	internal static unsafe Acad.ErrorStatus GetTextStyleId(AcDbTextStyleTable* table, char* entryName, AcDbObjectId* recordId, bool getErasedRecord)
	{
		// The lookup runs through the shared GetRecordIdByName, with getErasedRecord passed
		// through unchanged; the status it returns decides whether *recordId may be used.
		return GetRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRecord);
	}

	internal static unsafe Acad.ErrorStatus OpenTextStyleTable(AcDbDatabase* database, AcDbTextStyleTable** pTable, AcDb.OpenMode mode)
	{
		// Opens the table through the shared GetSymbolTable and returns its status unchanged, so
		// callers must check that status before they use *pTable.
		return GetSymbolTable(database, pTable, mode);
	}

	internal static unsafe Acad.ErrorStatus acdbOpenObject(AcDbObject** pObj, AcDbObjectId id, AcDb.OpenMode mode, bool openErased)
	{
		// Forwards to the five-argument overload, passing 0 as the final argument.
		return acdbOpenObject(pObj, id, mode, openErased, 0L);
	}

	internal static unsafe Acad.ErrorStatus GetLayerId(AcDbLayerTable* table, char* entryName, AcDbObjectId* recordId, bool getErasedRecord)
	{
		return GetRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRecord);
	}

	internal static unsafe Acad.ErrorStatus AddDimStyle(AcDbDimStyleTable* table, AcDbObjectId* recordId, AcDbDimStyleTableRecord* pRecord)
	{
		return AddTableRecord((AcDbSymbolTable*)table, recordId, (AcDbSymbolTableRecord*)pRecord);
	}

	internal static unsafe Acad.ErrorStatus GetDimStyleId(AcDbDimStyleTable* table, char* entryName, AcDbObjectId* recordId, bool getErasedRec)
	{
		return GetRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRec);
	}

	internal static unsafe Acad.ErrorStatus OpenDimStyleTable(AcDbDatabase* database, AcDbDimStyleTable** pTable, AcDb.OpenMode mode)
	{
		return GetSymbolTable(database, pTable, mode);
	}

	internal static unsafe bool IsNullId(AcDbObjectId* id)
	{
		// An id counts as null when its first 8 bytes are zero; no other part of the id is
		// examined.
		return *(long*)id == 0;
	}

	internal static unsafe AcGePoint3d* asPnt3d(double* pnt)
	{
		// Reinterprets the address without copying, so writes through the result change the
		// caller's doubles; pnt must point to at least three consecutive doubles.
		return (AcGePoint3d*)pnt;
	}

	internal static unsafe Acad.ErrorStatus AddLayer(AcDbLayerTable* table, AcDbLayerTableRecord* pRecord)
	{
		// Unlike the other Add helpers, this overload takes no recordId, so the caller does not
		// get the new layer's id back from it.
		return AddTableRecord((AcDbSymbolTable*)table, (AcDbSymbolTableRecord*)pRecord);
	}

	internal static unsafe double* asDblArray(AcGePoint3d* pnt)
	{
		return (double*)pnt;
	}

	internal static unsafe std.AllocatorLo* PassThroughLo(std.AllocatorLo* allocator)
	{
		return allocator;
	}

	internal static unsafe std.AllocatorLo* CastLrToLo(std.VectorLr* vector)
	{
		// The Cast helpers reinterpret the same address as the allocator type, with no conversion
		// and no check that the layouts agree.
		return (std.AllocatorLo*)vector;
	}

	internal static unsafe std.AllocatorLo* CastLsToLo(std.ListBlock* block)
	{
		return (std.AllocatorLo*)block;
	}

	internal static unsafe void DestroyBeamLevel(garbeliaBeamLevel* level)
	{
		// All level types are destroyed by DestructLevel, which treats each level as a
		// MatrixBlock.
		DestructLevel((std.MatrixBlock*)level);
	}

	internal static unsafe void* DeleteBeamLevel(garbeliaBeamLevel* level, uint flags)
	{
		// The level is destroyed first. Its memory is then freed only when bit 0 of flags is set,
		// so flags 1 or 3 free the 24 bytes and flags 0 or 2 only destroy. The pointer is returned
		// in either case, and after a free it must not be dereferenced.
		DestructLevel((std.MatrixBlock*)level);
		if ((flags & 1u) != 0)
		{
			delete((void*)level, 24uL);
		}

		return level;
	}

	internal static unsafe void PlaceBeamLevel(std.AllocatorLo* allocator, garbeliaBeamLevel* _Ptr)
	{
		// Runs the level's destructor in place without releasing its memory; the allocator
		// argument is ignored.
		DestructLevel((std.MatrixBlock*)_Ptr);
	}

	internal static unsafe garbeliaBeamLevel* PassThroughBeamLevel(garbeliaBeamLevel* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void DestroyLsBuffer(std.ListBlock* block)
	{
		hna(block);
	}

	internal static unsafe std.AllocatorLu* PassThroughLu(std.AllocatorLu* allocator)
	{
		return allocator;
	}

	internal static unsafe std.AllocatorLu* CastLwToLu(std.VectorLw* vector)
	{
		return (std.AllocatorLu*)vector;
	}

	internal static unsafe std.AllocatorLu* CastLxToLu(std.LexBlock* block)
	{
		return (std.AllocatorLu*)block;
	}

	internal static unsafe void DestroyColumnLevel(garbeliaColumnLevel* level)
	{
		DestructLevel((std.MatrixBlock*)level);
	}

	internal static unsafe void* DeleteColumnLevel(garbeliaColumnLevel* level, uint flags)
	{
		// This follows the same destroy-then-optional-free rule as DeleteBeamLevel, with the same
		// 24-byte size, which must match how the level was allocated.
		DestructLevel((std.MatrixBlock*)level);
		if ((flags & 1u) != 0)
		{
			delete((void*)level, 24uL);
		}

		return level;
	}

	internal static unsafe void PlaceColumnLevel(std.AllocatorLu* allocator, garbeliaColumnLevel* _Ptr)
	{
		// Destroys in place only; the storage stays allocated and the allocator is unused.
		DestructLevel((std.MatrixBlock*)_Ptr);
	}

	internal static unsafe garbeliaColumnLevel* PassThroughColumnLevel(garbeliaColumnLevel* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void DestroyLxBuffer(std.LexBlock* block)
	{
		hno(block);
	}

	internal static unsafe std.AllocatorLz* PassThroughLz(std.AllocatorLz* allocator)
	{
		return allocator;
	}

	internal static unsafe std.AllocatorLz* CastMbToLz(std.VectorMb* vector)
	{
		return (std.AllocatorLz*)vector;
	}

	internal static unsafe std.AllocatorLz* CastMcToLz(std.MetaBlock* block)
	{
		return (std.AllocatorLz*)block;
	}

	internal static unsafe std.AllocatorMe* CastMdToMe(std.VectorMd* vector)
	{
		return (std.AllocatorMe*)vector;
	}

	internal static unsafe std.AllocatorMe* CastMfToMe(std.MatrixBlock* block)
	{
		return (std.AllocatorMe*)block;
	}

	internal static unsafe void* DeleteStickFrameElement(garbeliaStickFrameElement* element, uint flags)
	{
		// The size passed to delete here is 560 bytes, so it has to match the size used when the
		// element was allocated.
		DestructStickFrameElement(element);
		if ((flags & 1u) != 0)
		{
			delete((void*)element, 560uL);
		}

		return element;
	}

	internal static unsafe void PlaceStickFrameElement(std.AllocatorMe* allocator, garbeliaStickFrameElement* _Ptr)
	{
		DestructStickFrameElement(_Ptr);
	}

	internal static unsafe garbeliaStickFrameElement* PassThroughStickFrameElement(garbeliaStickFrameElement* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void DestroyMfBuffer(std.MatrixBlock* block)
	{
		// Unlike the typed level helpers, this passes the block to DestructLevel directly, with no
		// cast.
		DestructLevel(block);
	}

	internal static unsafe void DestroyBraceLevel(garbeliaBraceLevel* level)
	{
		DestructLevel((std.MatrixBlock*)level);
	}

	internal static unsafe void* DeleteBraceLevel(garbeliaBraceLevel* level, uint flags)
	{
		// This uses the same bit 0 rule and the same 24-byte size as the other level deletes.
		DestructLevel((std.MatrixBlock*)level);
		if ((flags & 1u) != 0)
		{
			delete((void*)level, 24uL);
		}

		return level;
	}

	internal static unsafe void PlaceBraceLevel(std.AllocatorLz* allocator, garbeliaBraceLevel* _Ptr)
	{
		DestructLevel((std.MatrixBlock*)_Ptr);
	}

	internal static unsafe garbeliaBraceLevel* PassThroughBraceLevel(garbeliaBraceLevel* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void DestroyMcBuffer(std.MetaBlock* block)
	{
		hop(block);
	}

	internal static unsafe std.AllocatorMj* PassThroughMj(std.AllocatorMj* allocator)
	{
		return allocator;
	}

	internal static unsafe std.AllocatorMj* CastMlToMj(std.VectorMl* vector)
	{
		return (std.AllocatorMj*)vector;
	}

	internal static unsafe std.AllocatorMj* CastMmToMj(std.MemoryBlock* block)
	{
		return (std.AllocatorMj*)block;
	}

	internal static unsafe PL3Grid* PassThroughGrid(PL3Grid* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void DestroyMmBuffer(std.MemoryBlock* block)
	{
		hpd(block);
	}

	internal static unsafe void CopyDoubles(double* pDest, int nBufLen, double* pSource, int nCount)
	{
		// The byte counts are element counts times 8. For example, nBufLen 10 and nCount 4 give an
		// 80-byte destination and a 32-byte copy. A count of zero or less copies nothing.
		if (nCount > 0)
		{
			CopyElementsChecked(pDest, (ulong)nBufLen * 8uL, pSource, (ulong)nCount * 8uL);
		}
	}

	internal static unsafe DoubleBuffer* AssignGy(DoubleBuffer* target, DoubleBuffer* source)
	{
		// Self-assignment is skipped so that CopyDoubleBufferContents never copies a buffer onto itself.
		if (target != source)
		{
			CopyDoubleBufferContents(target, source);
		}

		return target;
	}

	internal static unsafe void delete(void* memory, void* place, PlacementTagA.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// This is the placement form: no memory is allocated, size is ignored, and _Where is returned
	/// for the constructor to build into.
	/// </summary>
	internal static unsafe void* PlacementNew(ulong size, void* _Where, PlacementTagA.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe void ResetTransparency(AcCmTransparency* transparency)
	{
	}

	internal static unsafe Acad.ErrorStatus GetLayerRecord(AcDbLayerTable* table, char* entryName, AcDbLayerTableRecord** pRec, AcDb.OpenMode openMode, bool openErasedRec)
	{
		return OpenLayerRecordByName((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
	}

	internal static unsafe Acad.ErrorStatus OpenLayerTable(AcDbDatabase* database, AcDbLayerTable** pTable, AcDb.OpenMode mode)
	{
		return GetSymbolTable(database, pTable, mode);
	}

	internal static unsafe Acad.ErrorStatus GetLinetypeId(AcDbLinetypeTable* table, char* entryName, AcDbObjectId* recordId, bool getErasedRec)
	{
		return GetRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRec);
	}

	internal static unsafe Acad.ErrorStatus OpenLinetypeTable(AcDbDatabase* database, AcDbLinetypeTable** pTable, AcDb.OpenMode mode)
	{
		return GetSymbolTable(database, pTable, mode);
	}

	/// <summary>
	/// Copies _SourceSize bytes with memmove, so overlapping ranges are allowed. The checks run in
	/// a fixed order: a zero size returns 0 before either pointer is looked at, a null destination
	/// or source sets errno to 22 and returns 22, and a destination smaller than the source sets
	/// errno to 34 and returns 34. The invalid-parameter handler runs in each failing case. All
	/// sizes are in bytes.
	/// </summary>
	internal static unsafe int SafeMemoryCopy2(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
	{
		if (_SourceSize == 0L)
		{
			return 0;
		}

		if (_Destination == null)
		{
			(*_errno()) = 22;
			_invalid_parameter_noinfo();
			return 22;
		}

		if (_Source == null)
		{
			(*_errno()) = 22;
			_invalid_parameter_noinfo();
			return 22;
		}

		// Example: copying 32 bytes into a 24-byte destination stops here with 34, and nothing is
		// written.
		if (_DestinationSize < _SourceSize)
		{
			(*_errno()) = 34;
			_invalid_parameter_noinfo();
			return 34;
		}

		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	internal static unsafe void RegisterExitHandlerA()
	{
		// Adds TeardownRegisteredStaticA to the CRT's managed exit list, so it runs during
		// shutdown rather than at this call.
		_atexit_m((delegate*<void>)(&TeardownRegisteredStaticA));
	}

	internal static unsafe void RegisterExitHandlerB()
	{
		_atexit_m((delegate*<void>)(&TeardownRegisteredStaticB));
	}

	/// <summary>
	/// Maps the stored units index to a factor: 0 gives 0.0254, 1 gives 2.54, 2 gives 25.4, 3 gives
	/// 12.0 and any other index gives 1.0. Each comparison calls GetUnitsIndex afresh, so an index
	/// of 4 reopens the defaults object five times and refreshes the iUnits cache each time. If the
	/// object cannot be opened, the read yields 0 and the result is 0.0254.
	/// </summary>
	internal static double GetUnitScale()
	{
		if (GetUnitsIndex() == 0)
		{
			return 0.0254;
		}

		if (GetUnitsIndex() == 1)
		{
			return 2.54;
		}

		if (GetUnitsIndex() == 2)
		{
			return 25.4;
		}

		if (GetUnitsIndex() == 3)
		{
			return 12.0;
		}

		// This last read only refreshes the cache; the value it returns is discarded.
		_ = GetUnitsIndex();
		return 1.0;
	}

	/// <summary>
	/// Every reader and writer of the stored defaults follows one pattern: open the object, touch
	/// one field, then close it with CloseObject before returning. When the object cannot be opened, the
	/// read returns its hard-coded fallback and the write is silently dropped.
	/// </summary>
	internal static unsafe bool GetBoolDefaultA()
	{
		bool result = false;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			result = frb(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return result;
	}

	internal static unsafe bool GetBoolDefaultB()
	{
		bool result = false;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			result = fqz(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return result;
	}

	internal static unsafe void SetBoolDefaultA(bool* bVal)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			fra(ptr, bVal);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe void SetBoolDefaultB(bool* bVal)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			frc(ptr, bVal);
			CloseObject((AcDbObject*)ptr);
		}
	}

	/// <summary>
	/// Maps a list position to a lineweight: 0 is ByLayer and 1 through 23 step through the fixed
	/// weights in ascending order, so 7 gives kLnWt025. Any index outside 0 to 23 leaves
	/// *m_LineWeight unchanged, so callers should set it before the call.
	/// </summary>
	internal static unsafe void MapLineWeightIndex(int index, AcDb.LineWeight* m_LineWeight)
	{
		if (index == 0)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWtByLayer;
		}
		else if (index == 1)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt005;
		}
		else if (index == 2)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt009;
		}
		else if (index == 3)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt013;
		}
		else if (index == 4)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt015;
		}
		else if (index == 5)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt018;
		}
		else if (index == 6)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt020;
		}
		else if (index == 7)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt025;
		}
		else if (index == 8)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt030;
		}
		else if (index == 9)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt035;
		}
		else if (index == 10)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt040;
		}
		else if (index == 11)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt050;
		}
		else if (index == 12)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt053;
		}
		else if (index == 13)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt060;
		}
		else if (index == 14)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt070;
		}
		else if (index == 15)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt080;
		}
		else if (index == 16)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt090;
		}
		else if (index == 17)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt100;
		}
		else if (index == 18)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt106;
		}
		else if (index == 19)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt120;
		}
		else if (index == 20)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt140;
		}
		else if (index == 21)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt158;
		}
		else if (index == 22)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt200;
		}
		else if (index == 23)
		{
			(*m_LineWeight) = AcDb.LineWeight.kLnWt211;
		}
	}

	/// <summary>
	/// Reads the units index, and only when the defaults object opens does it cache the value in
	/// iUnits and set bUnitSet for GetScaleForUnits. When the object cannot be opened it returns 0
	/// and leaves the cache as it was.
	/// </summary>
	internal static unsafe int GetUnitsIndex()
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		int num = 0;
		if (ptr != null)
		{
			num = ReadUnits(ptr);
			iUnits = num;
			bUnitSet = true;
			CloseObject((AcDbObject*)ptr);
		}

		return num;
	}

	/// <summary>
	/// Reads a separate units value and leaves the iUnits cache and bUnitSet untouched; the result
	/// is 0 when the object cannot be opened.
	/// </summary>
	internal static unsafe int GetDefaultUnitsRevit()
	{
		int num = 0;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			num = ReadUnitsRevit(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return num;
	}

	internal static unsafe void SetStringDefaultA(AtlNativeHandle* csName)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			fre(ptr, csName);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe int GetDefaultTextSize()
	{
		// Unlike the other integer readers, the fallback here is 1 rather than 0.
		int num = 1;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			num = ReadTextSize(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return num;
	}

	internal static unsafe bool GetDefaultUnitsSet()
	{
		bool result = false;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			result = ReadUnitsSetFlag(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return result;
	}

	internal static unsafe void SetDefaultUnitsSet(bool* bval)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			WriteUnitsSetFlag(ptr, bval);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe void SetIntDefaultA(int* i)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			frp(ptr, i);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static void ResetState()
	{
	}

	/// <summary>
	/// Returns the signed angle from vector (x1, y1) to vector (x2, y2), folded into the range -π
	/// to π. Atan2 yields values in that range, so the raw difference lies within ±2π and one 2π
	/// step is enough; the 1000-step caps only bound the loops. Example: (0, -1) lies at -π/2 and
	/// (-1, 1) at 3π/4, so the raw 5π/4 exceeds π and one subtraction gives -3π/4. A NaN fails
	/// every comparison and is returned as it is.
	/// </summary>
	internal static double NormalizeAngleDifference(double x1, double y1, double x2, double y2)
	{
		double num = Math.Atan2(y2, x2) - Math.Atan2(y1, x1);
		if (num > Math.PI)
		{
			long num2 = 0L;
			while (num2 < 1000)
			{
				num -= Math.PI * 2.0;
				num2++;
				if (!(num > Math.PI))
				{
					break;
				}
			}
		}

		long num3 = 0L;
		if (num < -Math.PI)
		{
			while (num3 < 1000)
			{
				num += Math.PI * 2.0;
				num3++;
				if (!(num < -Math.PI))
				{
					break;
				}
			}
		}

		return num;
	}

	/// <summary>
	/// The distance test is strict, so when both points are equally far from startPt the result is
	/// false and the second point wins.
	/// </summary>
	internal static unsafe bool IsFirstPointCloser(AcGePoint3d* startPt, AcGePoint3d* tempPt1, AcGePoint3d* tempPt2)
	{
		int result;
		if (DistanceBetween(startPt, tempPt1) < DistanceBetween(startPt, tempPt2))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}

		return (byte)result != 0;
	}

	/// <summary>
	/// This applies the same strict rule to a single coordinate, so equal gaps return false.
	/// </summary>
	internal static bool PointisCloserZ(double startPt, double tempPt1, double tempPt2)
	{
		int result;
		if (Math.Abs(startPt - tempPt1) < Math.Abs(startPt - tempPt2))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}

		return (byte)result != 0;
	}

	internal static unsafe void SetStringDefaultB(AtlNativeHandle* s)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			frr(ptr, s);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe void SetIntDefaultB(int* iNum)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			frj(ptr, iNum);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe int GetIntDefaultC()
	{
		int num = 0;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			num = fqr(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return num;
	}

	internal static unsafe void SetIntDefaultC(int* iVal)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			fqs(ptr, iVal);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe double GetDoubleDefaultA()
	{
		double result = 0.0;
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			result = fqt(ptr);
			CloseObject((AcDbObject*)ptr);
		}

		return result;
	}

	internal static unsafe void SetDoubleDefaultA(double* dVal)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			fqu(ptr, dVal);
			CloseObject((AcDbObject*)ptr);
		}
	}

	/// <summary>
	/// Once bUnitSet is true, this answers from the iUnits cache. Otherwise it reads through
	/// GetUnitsIndex, whose first successful read fills the cache for later calls. Indices 0 to 5
	/// map to fixed factors, for example 1 gives 0.2, and any other index gives 1.0. If the object
	/// cannot be opened, the read returns 0 and the result is 2.0.
	/// </summary>
	internal static double GetScaleForUnits()
	{
		if (bUnitSet)
		{
			if (iUnits == 0)
			{
				return 2.0;
			}

			if (iUnits == 1)
			{
				return 0.2;
			}

			if (iUnits == 2)
			{
				return 0.002;
			}

			if (iUnits == 3)
			{
				return 0.07874015748031496;
			}

			if (iUnits == 4)
			{
				return 0.0065616797900262475;
			}

			if (iUnits == 5)
			{
				return 0.02;
			}
		}
		else
		{
			// Each test here reopens the defaults object through GetUnitsIndex, so an index of 5
			// costs six opens on this first pass.
			if (GetUnitsIndex() == 0)
			{
				return 2.0;
			}

			if (GetUnitsIndex() == 1)
			{
				return 0.2;
			}

			if (GetUnitsIndex() == 2)
			{
				return 0.002;
			}

			if (GetUnitsIndex() == 3)
			{
				return 0.07874015748031496;
			}

			if (GetUnitsIndex() == 4)
			{
				return 0.0065616797900262475;
			}

			if (GetUnitsIndex() == 5)
			{
				return 0.02;
			}
		}

		return 1.0;
	}

	/// <summary>
	/// All six values are written under a single open, so either they are stored together or, when
	/// the object cannot be opened, none are stored.
	/// </summary>
	internal static unsafe void SetTextDefaults(double AngleD, double dXOffset, double dYOffset, double dZOffset_T, double dZOffset_B, double dHeight)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			WriteTextDefaults(ptr, AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
			CloseObject((AcDbObject*)ptr);
		}
	}

	/// <summary>
	/// The out-parameters are written only when the object opens; otherwise they keep whatever the
	/// caller put in them, so initialize them first.
	/// </summary>
	internal static unsafe void GetTextDefaults(double* AngleD, double* dXOffset, double* dYOffset, double* dZOffset_T, double* dZOffset_B, double* dHeight)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForRead);
		if (ptr != null)
		{
			ReadTextDefaults(ptr, AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe double DegreesToRadians(double* ang)
	{
		// Example: *ang of 90 gives π/2, about 1.5708.
		return *ang * Math.PI / 180.0;
	}

	internal static unsafe void SetNameForId(AcDbObjectId* id, AtlNativeHandle* name)
	{
	}

	internal static unsafe void SetNameForIdAlt(AcDbObjectId* id, AtlNativeHandle* name)
	{
	}

	internal static unsafe void SetPathForId(AcDbObjectId* id, AtlNativeHandle* path)
	{
	}

	internal static unsafe void SetDataForId(AcDbObjectId* id, DoubleBuffer* data)
	{
	}

	/// <summary>
	/// The GUID and the name are written under one open, GUID first, and neither is written if the
	/// object cannot be opened.
	/// </summary>
	internal static unsafe void SetGuidAndName(AtlNativeHandle* guid, AtlNativeHandle* name)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			WriteGuid(ptr, guid);
			WriteName(ptr, name);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe void ClearId(AcDbObjectId* id)
	{
	}

	internal static unsafe void* DeleteLinearEnt(AcGeLinearEnt3d* entity, uint flags)
	{
		// The entity is destroyed first. Its 16 bytes are freed only when bit 0 of flags is set,
		// and the pointer is returned either way.
		DestroyGeEntity((AcGeEntity3d*)entity);
		if ((flags & 1u) != 0)
		{
			delete((void*)entity, 16uL);
		}

		return entity;
	}

	internal static unsafe void SetPropsDefault(std.GroupBlock* props)
	{
		PL3DefaultValues* ptr = OpenDefaultValues(AcDb.OpenMode.kForWrite);
		if (ptr != null)
		{
			// The whole property list is handed to WritePropertiesList in one call, under a single
			// write open.
			WritePropertiesList(ptr, props);
			CloseObject((AcDbObject*)ptr);
		}
	}

	internal static unsafe void ReleaseMq(NativeLinkBlock* link)
	{
		// The block's first 8 bytes are tested, and a zero value means there is nothing to
		// release, so hwq is skipped.
		if (*(long*)link != 0)
		{
			hwq((NativeRecordBlock*)link);
		}
	}

	internal static unsafe bool HasDictionarySection(AtlNativeHandle* csDictionarySection, AcDbObjectId* pDictId)
	{
		// The result is false whatever the arguments, and pDictId is never written, so callers
		// cannot rely on it after this call.
		return false;
	}

	internal static void NoOpA()
	{
	}

	internal static void NoOpB()
	{
	}

	internal static unsafe void NoOpElevation(double* oldElev, double* newElev, AcDbObjectId* levelId)
	{
	}

	internal static unsafe void NoOpId(AcDbObjectId* id)
	{
	}

	internal static unsafe void DestroyMrBuffer(std.MarkerBlock* block)
	{
		hvk(block);
	}

	internal static unsafe AtlNativeHandle* OffsetAt(std.GroupBlock* block, ulong _Pos)
	{
		// The block's first 8 bytes hold the base address, and elements are 8 bytes apart, so _Pos
		// 3 gives base + 24. No range check is made.
		return (AtlNativeHandle*)((long)(_Pos * 8) + *(long*)block);
	}

	internal static unsafe std.Allocator16* PassThroughGb(std.Allocator16* allocator, std.Allocator16* _Al)
	{
		return allocator;
	}

	[SpecialName]
	internal static unsafe std.Allocator16* AssignGb(std.Allocator16* target, std.Allocator16* source)
	{
		// Nothing is copied from source; target is returned so that a chained assignment still
		// yields the left operand.
		return target;
	}

	internal static unsafe std.PlaneAllocator* CastMrToMs(std.MarkerBlock* block)
	{
		return (std.PlaneAllocator*)block;
	}

	internal static unsafe std.PlaneAllocator* CastMtToMs(std.PlaneBlock* block)
	{
		return (std.PlaneAllocator*)block;
	}

	internal static unsafe IntBuffer* ElementAt(IntBuffer* buffer, int index, int* value)
	{
		return gep(buffer, index, value);
	}

	internal static unsafe AcGeVector2d* VectorAt(Vector2dBuffer* buffer, int index)
	{
		// Vectors are 16 bytes apart from the base address stored in the buffer's first 8 bytes,
		// so index 2 gives base + 32. The index must lie within the buffer, because nothing checks
		// it here.
		return (AcGeVector2d*)((long)index * 16L + *(long*)buffer);
	}

	internal static unsafe void ReleaseMv(NativeRecordBlock* block)
	{
		if (*(long*)block != 0)
		{
			hwq(block);
		}
	}

	internal static unsafe AcDbEntity* GetEntityFromMv(NativeRecordBlock* block)
	{
		// Returns the first field as an entity pointer without clearing it, so the block still
		// refers to the same entity afterwards.
		return (AcDbEntity*)(*(long*)block);
	}

	internal static unsafe std.GroupBlock* PassThroughGo(std.GroupBlock* _Val)
	{
		return _Val;
	}

	internal static unsafe void SwapGp(std.GnAllocator* _Left, std.GnAllocator* _Right)
	{
	}

	internal static unsafe void ReleaseMw(std.OwnedBlock* block)
	{
		// The first field is read as a handle, and fog is called only when that handle is
		// non-zero.
		ulong num = (ulong)(*(long*)block);
		if (num != 0L)
		{
			fog(num);
		}
	}

	internal static unsafe std.PlaneAllocator* PassThroughMs(std.PlaneAllocator* allocator)
	{
		return allocator;
	}

	/// <summary>
	/// Capacities above the cap go to ThrowGenerationBlockLengthError before hwk is reached.
	/// </summary>
	internal static unsafe void ReserveGe(std.GenerationBlock* block, ulong _Newcapacity)
	{
		if (_Newcapacity > 1152921504606846975uL)
		{
			ThrowGenerationBlockLengthError();
		}

		hwk(block, _Newcapacity);
	}

	internal static unsafe AcDbEntity* GetEntityFromMvAlt(NativeRecordBlock* block)
	{
		return (AcDbEntity*)(*(long*)block);
	}

	internal static unsafe std.Allocator16* PassThroughGbAlt(std.Allocator16* _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeLineSeg3d** PassThroughLineSegPtrPtr(AcGeLineSeg3d** _Arg)
	{
		return _Arg;
	}

	internal static unsafe AcGeBoundedPlane* PassThroughBoundedPlane(AcGeBoundedPlane* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void PlaceBoundedPlane(std.PlaneAllocator* allocator, AcGeBoundedPlane* _Ptr)
	{
		// Destroys the plane in place without freeing its storage; the allocator argument is
		// ignored.
		DestroyGeEntity((AcGeEntity3d*)_Ptr);
	}

	internal static unsafe void* DeleteBoundedPlane(AcGeBoundedPlane* plane, uint flags)
	{
		// The plane is destroyed, and its 16 bytes are freed only when bit 0 of flags is set.
		DestroyGeEntity((AcGeEntity3d*)plane);
		if ((flags & 1u) != 0)
		{
			delete((void*)plane, 16uL);
		}

		return plane;
	}

	internal static unsafe void CopyVector2dArray(AcGeVector2d* pDest, int nBufLen, AcGeVector2d* pSource, int nCount, bool bSameBuffer)
	{
		// Byte counts are element counts times 16, so nBufLen 4 and nCount 3 give a 64-byte
		// destination and a 48-byte copy. A count of zero or less copies nothing.
		if (nCount > 0)
		{
			if (bSameBuffer)
			{
				// When bSameBuffer is set, the copy goes through the memmove-based
				// SafeMemoryCopyChecked, which handles a source and destination that overlap.
				SafeMemoryCopyChecked(pDest, (ulong)nBufLen * 16uL, pSource, (ulong)nCount * 16uL);
			}
			else
			{
				CopyVector2dsChecked(pDest, (ulong)nBufLen * 16uL, pSource, (ulong)nCount * 16uL);
			}
		}
	}

	internal static unsafe void CopyVector2dArrayNoOp(bool bSameBuffer, AcGeVector2d* pDest, int nBufLen, AcGeVector2d* pSource, int nCount)
	{
	}

	internal static unsafe void ResetEntityColor(AcCmEntityColor* color)
	{
	}

	/// <summary>
	/// Only the first double of the tolerance is overwritten; the rest of the AcGeTol is left as it
	/// was.
	/// </summary>
	internal static unsafe void SetTolerance(AcGeTol* tolerance, double val)
	{
		(*(double*)tolerance) = val;
	}

	internal static unsafe void ClearStringArray(CStringArray* array)
	{
		RemoveStringRange(array, 0L, -1L);
	}

	internal static unsafe int MessageBox(HWND__* hWnd, char* lpText, char* lpCaption, uint uType)
	{
		// Forwards to the Win32 MessageBoxW, so both strings are UTF-16, and the return value is
		// the one that call produces.
		return MessageBoxW(hWnd, lpText, lpCaption, uType);
	}

	internal static unsafe Acad.ErrorStatus GetViewportRecord(AcDbViewportTable* table, char* entryName, AcDbViewportTableRecord** pRec, AcDb.OpenMode openMode, bool openErasedRec)
	{
		// The record is opened in openMode through the shared by-name routine, and the status is
		// returned unchanged, so *pRec should be used only when that status reports success.
		return OpenViewportRecordByName((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
	}

	internal static unsafe void delete(void* memory, void* place, PlacementTagB.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// This behaves the same as the PlacementTagA overload, returning _Where with no allocation.
	/// </summary>
	internal static unsafe void* PlacementNew(ulong size, void* _Where, PlacementTagB.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static unsafe Acad.ErrorStatus AddUcsRecord(AcDbUCSTable* table, AcDbObjectId* recordId, AcDbUCSTableRecord* pRecord)
	{
		return AddTableRecord((AcDbSymbolTable*)table, recordId, (AcDbSymbolTableRecord*)pRecord);
	}

	internal static unsafe Acad.ErrorStatus GetUcsRecord(AcDbUCSTable* table, char* entryName, AcDbUCSTableRecord** pRec, AcDb.OpenMode openMode, bool openErasedRec)
	{
		return OpenUcsRecordByName((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
	}

	internal static unsafe Acad.ErrorStatus OpenUcsTable(AcDbDatabase* database, AcDbUCSTable** pTable, AcDb.OpenMode mode)
	{
		return GetSymbolTable(database, pTable, mode);
	}

	internal static unsafe Acad.ErrorStatus GetViewportFromIterator(AcDbViewportTableIterator* iterator, AcDbViewportTableRecord** pRecord, AcDb.OpenMode openMode, bool openErasedRec)
	{
		// The typed iterator is cast to its AcDbSymbolTableIterator base so that the shared
		// routine can open the current record.
		return GetIteratorViewportRecord((AcDbSymbolTableIterator*)iterator, pRecord, openMode, openErasedRec);
	}

	internal static unsafe Acad.ErrorStatus OpenViewportTable(AcDbDatabase* database, AcDbViewportTable** pTable, AcDb.OpenMode mode)
	{
		return GetSymbolTable(database, pTable, mode);
	}

	internal static unsafe double* asDblArray(AcGeVector3d* vec)
	{
		return (double*)vec;
	}

	internal static unsafe IAtlStringMgr* GetStringManager()
	{
		// Returns the MFC string manager from AfxGetStringManager, with no caching in this method.
		return AfxGetStringManager();
	}

	/// <summary>
	/// This runs the same ordered checks and memmove as SafeMemoryCopy2 and returns the same codes,
	/// 0, 22 or 34.
	/// </summary>
	internal static unsafe int SafeMemoryCopyChecked(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
	{
		if (_SourceSize == 0L)
		{
			return 0;
		}

		if (_Destination == null)
		{
			(*_errno()) = 22;
			_invalid_parameter_noinfo();
			return 22;
		}

		if (_Source == null)
		{
			(*_errno()) = 22;
			_invalid_parameter_noinfo();
			return 22;
		}

		if (_DestinationSize < _SourceSize)
		{
			(*_errno()) = 34;
			_invalid_parameter_noinfo();
			return 34;
		}

		memmove(_Destination, _Source, _SourceSize);
		return 0;
	}

	internal static unsafe std.PointAllocator* PassThroughKn(std.PointAllocator* allocator, std.PointAllocator* _Al)
	{
		return allocator;
	}

	[SpecialName]
	internal static unsafe std.PointAllocator* AssignKn(std.PointAllocator* target, std.PointAllocator* source)
	{
		return target;
	}

	internal static unsafe std.PointAllocator* PassThroughKnAlt(std.PointAllocator* _Arg)
	{
		return _Arg;
	}

	internal static unsafe PointBuffer* ExchangeGg(PointBuffer** _Val, void** _New_val)
	{
		// Stores *_New_val into *_Val and returns the value that *_Val held before. For example,
		// if *_Val held A and *_New_val held B, then *_Val becomes B and A is returned. The swap
		// is made of plain reads and writes.
		long result = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (PointBuffer*)result;
	}

	internal static unsafe void ReleaseNc(std.HeldBlock* block)
	{
		// The first field is read as a handle, and a zero value skips hjb.
		ulong num = (ulong)(*(long*)block);
		if (num != 0L)
		{
			hjb(num);
		}
	}

	/// <summary>
	/// Capacities above the cap go to ThrowBufferCoreLengthError before hye is reached.
	/// </summary>
	internal static unsafe void ReserveKi(std.StdBufferCore* core, ulong _Newcapacity)
	{
		if (_Newcapacity > 768614336404564650uL)
		{
			ThrowBufferCoreLengthError();
		}

		hye(core, _Newcapacity);
	}

	internal static unsafe std.PointAllocator* PassThroughKnOther(std.PointAllocator* _Arg)
	{
		return _Arg;
	}

	internal static unsafe PointBuffer** PassThroughGgPtrPtr(PointBuffer** _Arg)
	{
		return _Arg;
	}

	internal static unsafe PointBuffer** PassThroughGgPtrPtrAlt(PointBuffer** _Arg)
	{
		return _Arg;
	}
}
