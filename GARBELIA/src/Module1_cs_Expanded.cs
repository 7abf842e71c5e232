/*
 * Static helpers in Module1 work on raw native memory and fall into four groups. Thin wrappers
 * upcast table, iterator and record pointers and forward them to open or lookup routines, passing
 * the ErrorStatus back. A set of buffer-copy routines checks sizes and pointers, sets errno to 22
 * or 34 on failure, and in two of them zeroes the destination first. Iterator helpers for three
 * containers keep an 8-byte position at offset 0 that advances by 24 or 8 bytes, and they attach
 * to a container through AdoptIterator. Column, brace and beam levels are walked element by
 * element: element i sits at base + i*560, and draw, point-collection and transform calls go
 * through the CurveData routines.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Runs the single-argument ReleaseBoundedPlane overload first, then frees the 16-byte block
    /// only when bit 0 of flags is set. The same address is returned either way, so with bit 0 set
    /// it no longer refers to allocated memory.
    /// </summary>
    internal static unsafe void* ReleaseBoundedPlane(AcGeBoundedPlane* plane, uint flags)
    {
        ReleaseBoundedPlane(plane);
        // Only bit 0 is tested. For example, flags 2 skips the free and flags 3 frees the block.
        if ((flags & 1u) != 0u)
        {
            delete(plane, 16UL);
        }
        void* result = plane;
        return result;
    }

    internal static unsafe void ValidateVector2dCopy([MarshalAs(UnmanagedType.U1)] bool bSameBuffer, AcGeVector2d* pDest, int nBufLen, AcGeVector2d* pSource, int nCount)
    {
    }

    internal static unsafe void ClearEntityColor(AcCmEntityColor* color)
    {
    }

    /// <summary>
    /// Forwards every argument unchanged to OpenDictionaryEntry and returns its status. entryObj is
    /// filled in only as far as that call fills it.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetDictionaryEntry(AcDbDictionary* dictionary, char* entryName, AcDbObject** entryObj, AcDb.OpenMode mode)
    {
        return OpenDictionaryEntry(dictionary, entryName, entryObj, mode);
    }

    /// <summary>
    /// Upcasts the viewport table to AcDbSymbolTable so the shared name-based open routine can be
    /// used. openErasedRec is passed through as is.
    /// </summary>
    internal static unsafe Acad.ErrorStatus OpenViewportTableRecord(AcDbViewportTable* table, char* entryName, AcDbViewportTableRecord** pRec, AcDb.OpenMode openMode, [MarshalAs(UnmanagedType.U1)] bool openErasedRec)
    {
        return OpenViewportTableRecordByName((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
    }

    /// <summary>
    /// Upcasts both the table and the record to their symbol-table base types, hands them to
    /// AddRecordToTable with recordId, and returns that call's status unchanged.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetUcsRecordById(AcDbUCSTable* table, AcDbObjectId* recordId, AcDbUCSTableRecord* pRecord)
    {
        return AddRecordToTable((AcDbSymbolTable*)table, recordId, (AcDbSymbolTableRecord*)pRecord);
    }

    /// <summary>
    /// Same shape as OpenViewportTableRecord, but for the UCS table: the table is upcast and the
    /// by-name routine's status is returned.
    /// </summary>
    internal static unsafe Acad.ErrorStatus OpenUcsTableRecord(AcDbUCSTable* table, char* entryName, AcDbUCSTableRecord** pRec, AcDb.OpenMode openMode, [MarshalAs(UnmanagedType.U1)] bool openErasedRec)
    {
        return OpenUcsTableRecordByName((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
    }

    /// <summary>
    /// The same GetTableFromDatabase call serves both the UCS table and the viewport table, and only the type of the
    /// output pointer differs.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetUcsTable(AcDbDatabase* database, AcDbUCSTable** pTable, AcDb.OpenMode mode)
    {
        return GetTableFromDatabase(database, pTable, mode);
    }

    /// <summary>
    /// Upcasts the iterator to AcDbSymbolTableIterator. The record, open mode and erased flag go to
    /// OpenIteratorViewportRecord, and its status comes back unchanged.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetViewportRecordFromIterator(AcDbViewportTableIterator* iterator, AcDbViewportTableRecord** pRecord, AcDb.OpenMode openMode, [MarshalAs(UnmanagedType.U1)] bool openErasedRec)
    {
        return OpenIteratorViewportRecord((AcDbSymbolTableIterator*)iterator, pRecord, openMode, openErasedRec);
    }

    /// <summary>
    /// The ErrorStatus from GetTableFromDatabase is returned without inspection, so callers must
    /// check it before using *pTable.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetViewportTable(AcDbDatabase* database, AcDbViewportTable** pTable, AcDb.OpenMode mode)
    {
        return GetTableFromDatabase(database, pTable, mode);
    }

    /// <summary>
    /// Bounds-checked move in the style of memmove_s. It returns 0 on success, 22 for a null
    /// pointer and 34 when the destination is too small, setting errno to the same code. The
    /// destination is left untouched on every failure.
    /// </summary>
    internal static unsafe int CopyMemorySecure(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        // The zero-size test comes first, so a call with size 0 succeeds even when both pointers
        // are null.
        if (_SourceSize == 0UL)
        {
            return 0;
        }

        // A null source or destination is checked before the sizes, so it reports 22 even when the
        // sizes would also fail.
        if (_Destination == null || _Source == null)
        {
            *(_errno()) = 22;
            _invalid_parameter_noinfo();
            return 22;
        }

        // For example, a destination of 8 bytes with a source of 12 returns 34, and nothing is
        // copied.
        if (_DestinationSize < _SourceSize)
        {
            *(_errno()) = 34;
            _invalid_parameter_noinfo();
            return 34;
        }

        // memmove is used, so overlapping source and destination ranges are allowed.
        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }

    /// <summary>
    /// Bounds-checked copy in the style of memcpy_s. Unlike CopyMemorySecure, a null source or a
    /// short destination zeroes the whole destination before returning 22 or 34. A null destination
    /// returns 22 and writes nothing.
    /// </summary>
    internal static unsafe int CopyBytesOrZero(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        if (_SourceSize == 0UL)
        {
            return 0;
        }

        if (_Destination == null)
        {
            *(_errno()) = 22;
            _invalid_parameter_noinfo();
            return 22;
        }

        // Both failures that leave a usable destination share one branch, so the destination is
        // zeroed before the error code is chosen.
        if (_Source == null || _DestinationSize < _SourceSize)
        {
            // The full _DestinationSize bytes are cleared. For example, a 16-byte destination with
            // a 20-byte source gets 16 zero bytes and then returns 34.
            memset(_Destination, 0, _DestinationSize);
            // A null source takes precedence over the size check: a null source with a too-small
            // destination reports 22, not 34.
            if (_Source == null)
            {
                *(_errno()) = 22;
                _invalid_parameter_noinfo();
                return 22;
            }

            *(_errno()) = 34;
            _invalid_parameter_noinfo();
            return 34;
        }

        // memcpy is used here, so the ranges must not overlap; for overlapping ranges,
        // CopyMemorySecure with its memmove is the one to call.
        memcpy(_Destination, _Source, _SourceSize);
        return 0;
    }

    /// <summary>
    /// The first 8 bytes of the owner hold the owned pointer. A zero value means nothing is owned,
    /// and then DestroyOwnedObject is not called. The slot is not cleared afterwards.
    /// </summary>
    internal static unsafe void ReleaseOwnedPointer(OwnedPointer* owner)
    {
        if (*(long*)owner != 0L)
        {
            // The stored pointer value is passed as a 64-bit integer, read straight from the
            // owner's first 8 bytes.
            DestroyOwnedObject(*(long*)owner);
        }
    }

    /// <summary>
    /// Returns the first argument and never reads _Al.
    /// </summary>
    internal static unsafe AllocatorRef* CopyAllocator(AllocatorRef* allocator, AllocatorRef* _Al)
    {
        return allocator;
    }

    internal static unsafe AllocatorRef* ForwardAllocator(AllocatorRef* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads the old pointer before storing the new one, then returns the old value. For example,
    /// with *_Val = A and *_New_val = B, it returns A and leaves *_Val = B.
    /// </summary>
    internal static unsafe Point3dArray* ExchangePointer(Point3dArray** _Val, void** _New_val)
    {
        Point3dArray* array = *_Val;
        *_Val = (Point3dArray*)*_New_val;
        return array;
    }

    /// <summary>
    /// The forwarded allocator's result is discarded and is not passed to dhk. Each of first, last
    /// and end is dereferenced, and its 8-byte value is passed on.
    /// </summary>
    internal static unsafe ConstructorHelper* EmplaceWithThreeArgs(ConstructorHelper* helper, std._One_then_variadic_args_t tag, AllocatorRef* _Val1, Point3dArray** first, Point3dArray** last, Point3dArray** end)
    {
        ForwardArg(_Val1);
        dhk((NativeRecord24C*)helper, *(long*)ForwardPointerRef(first), *(long*)ForwardPointerRef(last), *(long*)ForwardPointerRef(end));
        return helper;
    }

    /// <summary>
    /// Like EmplaceWithThreeArgs, but dhk gets only the helper.
    /// </summary>
    internal static unsafe ConstructorHelper* EmplaceWithOneArg(ConstructorHelper* helper, std._One_then_variadic_args_t tag, AllocatorRef* _Val1)
    {
        ForwardArg(_Val1);
        dhk((NativeRecord24C*)helper);
        return helper;
    }

    /// <summary>
    /// Fetches the storage from holder through GetPointStorage and copies [_First, _Last) into
    /// uninitialized memory at _Dest. It returns whatever UninitializedCopyPoints returns.
    /// </summary>
    internal static unsafe Point3dArray* CopyRangeUninitialized(AllocatorHolder* holder, Point3dArray* _First, Point3dArray* _Last, Point3dArray* _Dest)
    {
        return UninitializedCopyPoints(_First, _Last, _Dest, GetPointStorage(holder));
    }

    internal static unsafe AllocatorRef* ForwardArg(AllocatorRef* _Arg)
    {
        return _Arg;
    }

    internal static unsafe Point3dArray** ForwardPointerRef(Point3dArray** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Runs CheckIntCopy before any copy, then converts element counts to byte sizes at 4 bytes per
    /// int for CopyBytesOrZeroAlt. The error code from that call is not returned to the caller.
    /// </summary>
    internal static unsafe void CopyInt32Array(int* pDest, int nBufLen, int* pSource, int nCount)
    {
        CheckIntCopy(false, pDest, nBufLen, pSource, nCount);
        // A zero or negative nCount skips the copy, so no byte size is computed from it.
        if (nCount > 0)
        {
            // Each count is widened to long before multiplying, so large int counts do not
            // overflow. For example, nBufLen 3 and nCount 5 give 12 and 20 bytes; the destination
            // is then zeroed and 34 is returned.
            CopyBytesOrZeroAlt(pDest, (ulong)((long)nBufLen) * 4UL, pSource, (ulong)((long)nCount) * 4UL);
        }
    }

    internal static unsafe void delete(void* pointer, void* place, k.__clr_placement_new_t tag)
    {
    }

    /// <summary>
    /// Allocates nothing: size is ignored and the caller-supplied address is returned, so the
    /// caller owns the memory at _Where.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong size, void* _Where, k.__clr_placement_new_t tag)
    {
        return _Where;
    }

    /// <summary>
    /// Same checks, order and error codes as CopyBytesOrZero, including zeroing the destination on
    /// a null source or short buffer. CopyInt32Array calls this one.
    /// </summary>
    internal static unsafe int CopyBytesOrZeroAlt(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize)
    {
        if (_SourceSize == 0UL)
        {
            return 0;
        }

        if (_Destination == null)
        {
            *(_errno()) = 22;
            _invalid_parameter_noinfo();
            return 22;
        }

        if (_Source == null || _DestinationSize < _SourceSize)
        {
            memset(_Destination, 0, _DestinationSize);
            if (_Source == null)
            {
                *(_errno()) = 22;
                _invalid_parameter_noinfo();
                return 22;
            }

            *(_errno()) = 34;
            _invalid_parameter_noinfo();
            return 34;
        }

        memcpy(_Destination, _Source, _SourceSize);
        return 0;
    }

    internal static unsafe void ResetExtensionModule(CAcExtensionModule* module)
    {
    }

    /// <summary>
    /// Negates SetIteratorEquals, which makes the same compatibility check before comparing
    /// positions.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualSetIterator(NativeRecord8C* iterator, NativeRecord8C* _Right)
    {
        int result;
        if (!SetIteratorEquals(iterator, _Right))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    /// <summary>
    /// Moves the stored position forward by one 24-byte record. There is no end check, so the
    /// caller must stop at the end iterator.
    /// </summary>
    internal static unsafe NativeRecord8C* AdvanceSetIterator(NativeRecord8C* iterator)
    {
        *(long*)iterator = *(long*)iterator + 24L;
        return iterator;
    }

    /// <summary>
    /// Returns the pointer stored in the iterator's first 8 bytes, without checking it against the
    /// container's end.
    /// </summary>
    internal static unsafe NativeRecord24AC* GetSetIteratorTarget(NativeRecord8C* iterator)
    {
        return *(NativeRecord24AC**)iterator;
    }

    /// <summary>
    /// Negates ListIteratorEquals.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualListIterator(NativeRecord8A* iterator, NativeRecord8A* _Right)
    {
        int result;
        if (!ListIteratorEquals(iterator, _Right))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    /// <summary>
    /// The list iterator steps 8 bytes per element, unlike the 24-byte steps of the set and map
    /// iterators.
    /// </summary>
    internal static unsafe NativeRecord8A* AdvanceListIterator(NativeRecord8A* iterator)
    {
        *(long*)iterator = *(long*)iterator + 8L;
        return iterator;
    }

    internal static unsafe Element* GetListIteratorTarget(NativeRecord8A* iterator)
    {
        return *(Element**)iterator;
    }

    /// <summary>
    /// Negates MapIteratorEquals.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqualMapIterator(NativeRecord8B* iterator, NativeRecord8B* _Right)
    {
        int result;
        if (!MapIteratorEquals(iterator, _Right))
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    /// <summary>
    /// Steps one 24-byte record, like AdvanceSetIterator.
    /// </summary>
    internal static unsafe NativeRecord8B* AdvanceMapIterator(NativeRecord8B* iterator)
    {
        *(long*)iterator = *(long*)iterator + 24L;
        return iterator;
    }

    internal static unsafe NativeRecord24Q* GetMapIteratorTarget(NativeRecord8B* iterator)
    {
        return *(NativeRecord24Q**)iterator;
    }

    /// <summary>
    /// Reinterprets source as the container record and takes its first 8 bytes as the starting
    /// node. It then binds the caller's iterator to that node and container.
    /// </summary>
    internal static unsafe NativeRecord8F* MakeSetIteratorFromContainer(NativeRecord24AD* source, NativeRecord8F* iterator)
    {
        NativeRecord24P* container = (NativeRecord24P*)source;
        InitializeSetIterator(iterator, *(NativeRecord24AC**)container, (std._Container_base0*)PassThroughSetContainer(container));
        return iterator;
    }

    /// <summary>
    /// The first 8 bytes of source are read as the starting node for a map iterator, and the same
    /// address is registered as the owning container.
    /// </summary>
    internal static unsafe NativeRecord8E* MakeMapIteratorFromNode(NativeRecord24AC* source, NativeRecord8E* iterator)
    {
        NativeRecord24O* container = (NativeRecord24O*)source;
        InitializeMapIterator(iterator, *(NativeRecord24Q**)container, (std._Container_base0*)PassThroughMapContainer(container));
        return iterator;
    }

    /// <summary>
    /// The first 8 bytes of source are read as the starting element for a list iterator, and the
    /// same address is registered as the owning container.
    /// </summary>
    internal static unsafe NativeRecord8D* MakeListIteratorFromNode(NativeRecord24Q* source, NativeRecord8D* iterator)
    {
        NativeRecord24B* container = (NativeRecord24B*)source;
        InitializeListIterator(iterator, *(Element**)container, (std._Container_base0*)PassThroughListContainer(container));
        return iterator;
    }

    /// <summary>
    /// Reinterprets the iterator as the set position layout and delegates to
    /// SetSetIteratorPosition, which writes the node and then links the container.
    /// </summary>
    internal static unsafe NativeRecord8F* InitializeSetIterator(NativeRecord8F* iterator, NativeRecord24AC* node, std._Container_base0* container)
    {
        SetSetIteratorPosition((NativeRecord8C*)iterator, node, container);
        return iterator;
    }

    /// <summary>
    /// Delegates to SetMapIteratorPosition through the map position layout.
    /// </summary>
    internal static unsafe NativeRecord8E* InitializeMapIterator(NativeRecord8E* iterator, NativeRecord24Q* node, std._Container_base0* container)
    {
        SetMapIteratorPosition((NativeRecord8B*)iterator, node, container);
        return iterator;
    }

    /// <summary>
    /// Delegates to SetListIteratorPosition through the list position layout.
    /// </summary>
    internal static unsafe NativeRecord8D* InitializeListIterator(NativeRecord8D* iterator, Element* node, std._Container_base0* container)
    {
        SetListIteratorPosition((NativeRecord8A*)iterator, node, container);
        return iterator;
    }

    /// <summary>
    /// Runs CheckSetIteratorCompat first, then compares only the stored 8-byte positions. Two
    /// iterators are equal exactly when they point at the same address.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SetIteratorEquals(NativeRecord8C* iterator, NativeRecord8C* _Right)
    {
        CheckSetIteratorCompat(iterator, _Right);
        int result;
        if (*(long*)iterator == *(long*)_Right)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    /// <summary>
    /// The position is written before AdoptIterator links the iterator to its container, so that the
    /// container sees an iterator that already holds its final address.
    /// </summary>
    internal static unsafe NativeRecord8C* SetSetIteratorPosition(NativeRecord8C* iterator, NativeRecord24AC* _Parg, std._Container_base0* _Pvector)
    {
        *(NativeRecord24AC**)iterator = _Parg;
        AdoptIterator((std._Iterator_base0*)iterator, _Pvector);
        return iterator;
    }

    /// <summary>
    /// Same rule as SetIteratorEquals for list iterators: compatibility check, then an address
    /// comparison.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ListIteratorEquals(NativeRecord8A* iterator, NativeRecord8A* _Right)
    {
        CheckListIteratorCompat(iterator, _Right);
        int result;
        if (*(long*)iterator == *(long*)_Right)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    /// <summary>
    /// Writes the element pointer before calling AdoptIterator, in the same order as
    /// SetSetIteratorPosition.
    /// </summary>
    internal static unsafe NativeRecord8A* SetListIteratorPosition(NativeRecord8A* iterator, Element* _Parg, std._Container_base0* _Pvector)
    {
        *(Element**)iterator = _Parg;
        AdoptIterator((std._Iterator_base0*)iterator, _Pvector);
        return iterator;
    }

    /// <summary>
    /// Same rule for map iterators: compatibility check, then an address comparison.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool MapIteratorEquals(NativeRecord8B* iterator, NativeRecord8B* _Right)
    {
        CheckMapIteratorCompat(iterator, _Right);
        int result;
        if (*(long*)iterator == *(long*)_Right)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }

    /// <summary>
    /// Writes the node pointer before calling AdoptIterator, in the same order as the set and list
    /// versions.
    /// </summary>
    internal static unsafe NativeRecord8B* SetMapIteratorPosition(NativeRecord8B* iterator, NativeRecord24Q* _Parg, std._Container_base0* _Pvector)
    {
        *(NativeRecord24Q**)iterator = _Parg;
        AdoptIterator((std._Iterator_base0*)iterator, _Pvector);
        return iterator;
    }

    internal static unsafe void CheckSetIteratorCompat(NativeRecord8C* iterator, NativeRecord8C* _Right)
    {
    }

    internal static unsafe void CheckListIteratorCompat(NativeRecord8A* iterator, NativeRecord8A* _Right)
    {
    }

    internal static unsafe void CheckMapIteratorCompat(NativeRecord8B* iterator, NativeRecord8B* _Right)
    {
    }

    internal static unsafe NativeRecord24P* PassThroughSetContainer(NativeRecord24P* _Val)
    {
        return _Val;
    }

    internal static unsafe NativeRecord24O* PassThroughMapContainer(NativeRecord24O* _Val)
    {
        return _Val;
    }

    internal static unsafe NativeRecord24B* PassThroughListContainer(NativeRecord24B* _Val)
    {
        return _Val;
    }

    internal static unsafe void* PlacementNew(ulong size, void* _Where, f.__clr_placement_new_t tag)
    {
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* place, f.__clr_placement_new_t tag)
    {
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* PassThroughReleaseFactories(ATL.CAtlReleaseManagedClassFactories* factories)
    {
        return factories;
    }

    internal static unsafe CEBoltDataUnmgd* PassThroughBoltData(CEBoltDataUnmgd* boltData)
    {
        return boltData;
    }

    /// <summary>
    /// Returns boltData without reading other.
    /// </summary>
    internal static unsafe CEBoltDataUnmgd* PassThroughBoltDataWithArg(CEBoltDataUnmgd* boltData, CEBoltDataUnmgd* other)
    {
        return boltData;
    }

    /// <summary>
    /// Returns boltData without reading or copying anything from other.
    /// </summary>
    internal static unsafe CEBoltDataUnmgd* AssignBoltDataPassThrough(CEBoltDataUnmgd* boltData, CEBoltDataUnmgd* other)
    {
        return boltData;
    }

    /// <summary>
    /// Reinterprets the level as an Element and hands it to epk.
    /// </summary>
    internal static unsafe void ReleaseLevel(Level* level)
    {
        epk((Element*)level);
    }

    /// <summary>
    /// Reinterprets the element as CurveData, so DrawCurveData works on the element's leading
    /// bytes.
    /// </summary>
    internal static unsafe void DrawStickFrameElement(garbeliaStickFrameElement* element, AcGiWorldDraw* mode)
    {
        DrawCurveData((CurveData*)element, mode);
    }

    /// <summary>
    /// The element is reinterpreted as CurveData and passed with the output array to dxv.
    /// </summary>
    internal static unsafe void CollectStickSnapPoints(garbeliaStickFrameElement* element, Point3dArray* snapPoints)
    {
        dxv((CurveData*)element, snapPoints);
    }

    internal static unsafe void CollectStickGripPoints(garbeliaStickFrameElement* element, Point3dArray* snapPoints)
    {
        dxw((CurveData*)element, snapPoints);
    }

    /// <summary>
    /// The element is reinterpreted as CurveData and passed to dxx with the pick point and view
    /// transform unchanged.
    /// </summary>
    internal static unsafe void CollectStickOsnapPoints(garbeliaStickFrameElement* element, Point3dArray* snapPoints, AcGePoint3d* pickPoint, AcGeMatrix3d* viewXform)
    {
        dxx((CurveData*)element, snapPoints, pickPoint, viewXform);
    }

    internal static unsafe void CollectStickStretchPoints(garbeliaStickFrameElement* element, Point3dArray* snapPoints, AcGePoint3d* lastPoint, AcGeMatrix3d* viewXform)
    {
        dxy((CurveData*)element, snapPoints, lastPoint, viewXform);
    }

    /// <summary>
    /// Reinterprets the element as CurveData and applies xform through TransformCurveData in place.
    /// </summary>
    internal static unsafe void TransformStickFrameElement(garbeliaStickFrameElement* element, AcGeMatrix3d* xform)
    {
        TransformCurveData((CurveData*)element, xform);
    }

    /// <summary>
    /// Treats the level as the shared element-array record, so every level kind is initialized by
    /// the same ConstructLevelElements call.
    /// </summary>
    internal static unsafe garbeliaColumnLevel* ConstructColumnLevel(garbeliaColumnLevel* level)
    {
        ConstructLevelElements((NativeRecord24AB*)level);
        return level;
    }

    /// <summary>
    /// Draws each element in index order, from 0 up to LevelElementCount. An empty level draws
    /// nothing.
    /// </summary>
    internal static unsafe void DrawColumnLevels(garbeliaColumnLevel* level, AcGiWorldDraw* mode)
    {
        // The count is re-read on every pass, and i is widened through long to ulong for the
        // comparison.
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            // Element i is found at base + i*560. For example, i = 2 is 1120 bytes past the base.
            DrawStickFrameElement(GetStickFrameElementAtAlt((NativeRecord24AB*)level, (ulong)((long)i)), mode);
        }
    }

    /// <summary>
    /// Appends snap points for each element, in index order, to the one shared array.
    /// </summary>
    internal static unsafe void CollectColumnSnapPoints(garbeliaColumnLevel* level, Point3dArray* snapPoints)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickSnapPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints);
        }
    }

    /// <summary>
    /// Appends grip points for each element to the shared array.
    /// </summary>
    internal static unsafe void CollectColumnGripPoints(garbeliaColumnLevel* level, Point3dArray* snapPoints)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickGripPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints);
        }
    }

    /// <summary>
    /// Passes the same pick point and view transform to every element.
    /// </summary>
    internal static unsafe void CollectColumnOsnapPoints(garbeliaColumnLevel* level, Point3dArray* snapPoints, AcGePoint3d* pickPoint, AcGeMatrix3d* viewXform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickOsnapPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints, pickPoint, viewXform);
        }
    }

    /// <summary>
    /// Passes the same last point and view transform to every element.
    /// </summary>
    internal static unsafe void CollectColumnStretchPoints(garbeliaColumnLevel* level, Point3dArray* snapPoints, AcGePoint3d* lastPoint, AcGeMatrix3d* viewXform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickStretchPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints, lastPoint, viewXform);
        }
    }

    /// <summary>
    /// Transforms each element in place through the Alt accessor, which computes the same address
    /// as GetStickFrameElementAt.
    /// </summary>
    internal static unsafe void TransformColumnLevels(garbeliaColumnLevel* level, AcGeMatrix3d* xform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            TransformStickFrameElement(GetStickFrameElementAtAlt((NativeRecord24AB*)level, (ulong)((long)i)), xform);
        }
    }

    /// <summary>
    /// Writes source into the existing level through AssignLevelElements. The moving variants use MoveAssignLevelElements and MoveLevelElements
    /// instead.
    /// </summary>
    [SpecialName]
    internal static unsafe garbeliaColumnLevel* AssignColumnLevel(garbeliaColumnLevel* level, garbeliaColumnLevel* source)
    {
        AssignLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    /// <summary>
    /// Moving counterpart of AssignColumnLevel; the work is done by MoveAssignLevelElements.
    /// </summary>
    internal static unsafe garbeliaColumnLevel* MoveAssignColumnLevel(garbeliaColumnLevel* level, garbeliaColumnLevel* source)
    {
        MoveAssignLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    /// <summary>
    /// Hands level and source to CopyLevelElements as element-array records and returns level.
    /// </summary>
    internal static unsafe garbeliaColumnLevel* CopyColumnLevel(garbeliaColumnLevel* level, garbeliaColumnLevel* source)
    {
        CopyLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    /// <summary>
    /// Hands level and source to MoveLevelElements and returns level.
    /// </summary>
    internal static unsafe garbeliaColumnLevel* MoveColumnLevel(garbeliaColumnLevel* level, garbeliaColumnLevel* source)
    {
        MoveLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    /// <summary>
    /// Same initialization as ConstructColumnLevel; brace levels share the element-array layout.
    /// </summary>
    internal static unsafe garbeliaBraceLevel* ConstructBraceLevel(garbeliaBraceLevel* level)
    {
        ConstructLevelElements((NativeRecord24AB*)level);
        return level;
    }

    /// <summary>
    /// Draws each brace element in index order, with the same 560-byte stride as column levels.
    /// </summary>
    internal static unsafe void DrawBraceLevels(garbeliaBraceLevel* level, AcGiWorldDraw* mode)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            DrawStickFrameElement(GetStickFrameElementAtAlt((NativeRecord24AB*)level, (ulong)((long)i)), mode);
        }
    }

    /// <summary>
    /// Appends snap points for each brace element to the shared array.
    /// </summary>
    internal static unsafe void CollectBraceSnapPoints(garbeliaBraceLevel* level, Point3dArray* snapPoints)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickSnapPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints);
        }
    }

    internal static unsafe void CollectBraceGripPoints(garbeliaBraceLevel* level, Point3dArray* snapPoints)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickGripPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints);
        }
    }

    /// <summary>
    /// Each brace element gets the same pick point and view transform.
    /// </summary>
    internal static unsafe void CollectBraceOsnapPoints(garbeliaBraceLevel* level, Point3dArray* snapPoints, AcGePoint3d* pickPoint, AcGeMatrix3d* viewXform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickOsnapPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints, pickPoint, viewXform);
        }
    }

    internal static unsafe void CollectBraceStretchPoints(garbeliaBraceLevel* level, Point3dArray* snapPoints, AcGePoint3d* lastPoint, AcGeMatrix3d* viewXform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickStretchPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints, lastPoint, viewXform);
        }
    }

    /// <summary>
    /// Transforms each brace element in place, in index order.
    /// </summary>
    internal static unsafe void TransformBraceLevels(garbeliaBraceLevel* level, AcGeMatrix3d* xform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            TransformStickFrameElement(GetStickFrameElementAtAlt((NativeRecord24AB*)level, (ulong)((long)i)), xform);
        }
    }

    [SpecialName]
    internal static unsafe garbeliaBraceLevel* AssignBraceLevel(garbeliaBraceLevel* level, garbeliaBraceLevel* source)
    {
        AssignLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    internal static unsafe garbeliaBraceLevel* MoveAssignBraceLevel(garbeliaBraceLevel* level, garbeliaBraceLevel* source)
    {
        MoveAssignLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    internal static unsafe garbeliaBraceLevel* CopyBraceLevel(garbeliaBraceLevel* level, garbeliaBraceLevel* source)
    {
        CopyLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    internal static unsafe garbeliaBraceLevel* MoveBraceLevel(garbeliaBraceLevel* level, garbeliaBraceLevel* source)
    {
        MoveLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    /// <summary>
    /// Same initialization as the column and brace constructors.
    /// </summary>
    internal static unsafe garbeliaBeamLevel* ConstructBeamLevel(garbeliaBeamLevel* level)
    {
        ConstructLevelElements((NativeRecord24AB*)level);
        return level;
    }

    /// <summary>
    /// Draws each beam element in index order, with the same stride and loop as the other level
    /// kinds.
    /// </summary>
    internal static unsafe void DrawBeamLevels(garbeliaBeamLevel* level, AcGiWorldDraw* mode)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            DrawStickFrameElement(GetStickFrameElementAtAlt((NativeRecord24AB*)level, (ulong)((long)i)), mode);
        }
    }

    /// <summary>
    /// Appends snap points for each beam element to the shared array.
    /// </summary>
    internal static unsafe void CollectBeamSnapPoints(garbeliaBeamLevel* level, Point3dArray* snapPoints)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickSnapPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints);
        }
    }

    internal static unsafe void CollectBeamGripPoints(garbeliaBeamLevel* level, Point3dArray* snapPoints)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickGripPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints);
        }
    }

    internal static unsafe void CollectBeamOsnapPoints(garbeliaBeamLevel* level, Point3dArray* snapPoints, AcGePoint3d* pickPoint, AcGeMatrix3d* viewXform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickOsnapPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints, pickPoint, viewXform);
        }
    }

    /// <summary>
    /// Each beam element gets the same last point and view transform.
    /// </summary>
    internal static unsafe void CollectBeamStretchPoints(garbeliaBeamLevel* level, Point3dArray* snapPoints, AcGePoint3d* lastPoint, AcGeMatrix3d* viewXform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            CollectStickStretchPoints(GetStickFrameElementAt((NativeRecord24AB*)level, (ulong)((long)i)), snapPoints, lastPoint, viewXform);
        }
    }

    /// <summary>
    /// Transforms each beam element in place, in index order.
    /// </summary>
    internal static unsafe void TransformBeamLevels(garbeliaBeamLevel* level, AcGeMatrix3d* xform)
    {
        for (int i = 0; (ulong)((long)i) < LevelElementCount((NativeRecord24AB*)level); i++)
        {
            TransformStickFrameElement(GetStickFrameElementAtAlt((NativeRecord24AB*)level, (ulong)((long)i)), xform);
        }
    }

    [SpecialName]
    internal static unsafe garbeliaBeamLevel* AssignBeamLevel(garbeliaBeamLevel* level, garbeliaBeamLevel* source)
    {
        AssignLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    internal static unsafe garbeliaBeamLevel* MoveAssignBeamLevel(garbeliaBeamLevel* level, garbeliaBeamLevel* source)
    {
        MoveAssignLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    internal static unsafe garbeliaBeamLevel* CopyBeamLevel(garbeliaBeamLevel* level, garbeliaBeamLevel* source)
    {
        CopyLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    internal static unsafe garbeliaBeamLevel* MoveBeamLevel(garbeliaBeamLevel* level, garbeliaBeamLevel* source)
    {
        MoveLevelElements((NativeRecord24AB*)level, (NativeRecord24AB*)source);
        return level;
    }

    /// <summary>
    /// A null inPtr yields null without calling IsKindOfClass. Otherwise, the pointer is cast only when IsKindOfClass
    /// accepts the class returned by DefaultValuesDesc.
    /// </summary>
    internal static unsafe PL3DefaultValues* AsPL3DefaultValues(AcRxObject* inPtr)
    {
        return inPtr != null && IsKindOfClass(inPtr, DefaultValuesDesc()) ? ((PL3DefaultValues*)inPtr) : null;
    }

    /// <summary>
    /// The leading bytes of the member are treated as an AcGeVector3d and passed to CopyVector3d together
    /// with result. The caller's result buffer is returned.
    /// </summary>
    internal static unsafe AcGeVector3d* GetFrameMemberVector(LRC2DFrameMember* member, AcGeVector3d* result)
    {
        CopyVector3d(result, (AcGeVector3d*)member);
        return result;
    }

    /// <summary>
    /// Returns null for a null pointer or for an object that fails the IsKindOfClass check against BoundaryDesc().
    /// </summary>
    internal static unsafe PL3Boundary* AsPL3Boundary(AcRxObject* inPtr)
    {
        return inPtr != null && IsKindOfClass(inPtr, BoundaryDesc()) ? ((PL3Boundary*)inPtr) : null;
    }

    /// <summary>
    /// Returns null for a null pointer or for an object that fails the IsKindOfClass check against LevelDesc().
    /// </summary>
    internal static unsafe PL3Level* AsPL3Level(AcRxObject* inPtr)
    {
        return inPtr != null && IsKindOfClass(inPtr, LevelDesc()) ? ((PL3Level*)inPtr) : null;
    }

    internal static unsafe PL3Utils* PassThroughPL3Utils(PL3Utils* utils, PL3Utils* other)
    {
        return utils;
    }

    internal static unsafe PL3Utils* PassThroughPL3UtilsAlt(PL3Utils* utils, PL3Utils* other)
    {
        return utils;
    }

    internal static unsafe LRCInterface* PassThroughLRCInterface(LRCInterface* lrcInterface, LRCInterface* other)
    {
        return lrcInterface;
    }

    /// <summary>
    /// The first 8 bytes of levels hold the base address, and each level record is 24 bytes. For
    /// example, _Pos 3 gives base + 72. There is no bounds check.
    /// </summary>
    internal static unsafe garbeliaBraceLevel* GetBraceLevelAt(NativeRecord24Z* levels, ulong _Pos)
    {
        return (garbeliaBraceLevel*)(*(long*)levels + (long)(_Pos * 24UL));
    }

    /// <summary>
    /// Computes the same address as GetBraceLevelAt.
    /// </summary>
    internal static unsafe garbeliaBraceLevel* GetBraceLevelAtAlt(NativeRecord24Z* levels, ulong _Pos)
    {
        return (garbeliaBraceLevel*)(*(long*)levels + (long)(_Pos * 24UL));
    }

    /// <summary>
    /// Forwards levels and _Val to ebo.
    /// </summary>
    internal static unsafe void SetBraceLevelAt(NativeRecord24Z* levels, garbeliaBraceLevel* _Val)
    {
        ebo(levels, _Val);
    }

    /// <summary>
    /// Same 24-byte stride as the brace accessor: _Pos 2 gives base + 48, with no bounds check.
    /// </summary>
    internal static unsafe garbeliaColumnLevel* GetColumnLevelAt(NativeRecord24AA* levels, ulong _Pos)
    {
        return (garbeliaColumnLevel*)(*(long*)levels + (long)(_Pos * 24UL));
    }

    internal static unsafe garbeliaColumnLevel* GetColumnLevelAtAlt(NativeRecord24AA* levels, ulong _Pos)
    {
        return (garbeliaColumnLevel*)(*(long*)levels + (long)(_Pos * 24UL));
    }

    /// <summary>
    /// Forwards levels and _Val to ebv.
    /// </summary>
    internal static unsafe void SetColumnLevelAt(NativeRecord24AA* levels, garbeliaColumnLevel* _Val)
    {
        ebv(levels, _Val);
    }

    /// <summary>
    /// Same 24-byte stride for beam levels, with no bounds check.
    /// </summary>
    internal static unsafe garbeliaBeamLevel* GetBeamLevelAt(NativeRecord24Y* levels, ulong _Pos)
    {
        return (garbeliaBeamLevel*)(*(long*)levels + (long)(_Pos * 24UL));
    }

    internal static unsafe garbeliaBeamLevel* GetBeamLevelAtAlt(NativeRecord24Y* levels, ulong _Pos)
    {
        return (garbeliaBeamLevel*)(*(long*)levels + (long)(_Pos * 24UL));
    }

    /// <summary>
    /// Forwards levels and _Val to ecc.
    /// </summary>
    internal static unsafe void SetBeamLevelAt(NativeRecord24Y* levels, garbeliaBeamLevel* _Val)
    {
        ecc(levels, _Val);
    }

    /// <summary>
    /// Elements are 560 bytes apart, starting at the base address held in the first 8 bytes of
    /// elements. For example, _Pos 1 gives base + 560. There is no bounds check.
    /// </summary>
    internal static unsafe garbeliaStickFrameElement* GetStickFrameElementAt(NativeRecord24AB* elements, ulong _Pos)
    {
        return (garbeliaStickFrameElement*)(*(long*)elements + (long)(_Pos * 560UL));
    }

    /// <summary>
    /// Computes the same address as GetStickFrameElementAt. The loops above use this one for draw
    /// and transform.
    /// </summary>
    internal static unsafe garbeliaStickFrameElement* GetStickFrameElementAtAlt(NativeRecord24AB* elements, ulong _Pos)
    {
        return (garbeliaStickFrameElement*)(*(long*)elements + (long)(_Pos * 560UL));
    }
}
