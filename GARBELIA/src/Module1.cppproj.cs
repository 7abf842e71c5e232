internal partial class Module1 {
    /// <summary>
    /// Returns inPtr as a block reference only when it is non-null and IsKindOf accepts it for
    /// BlockReferenceDesc(). Otherwise it returns null, so callers must null-check the result. The
    /// null test comes first and short-circuits, so IsKindOf is never called with a null pointer.
    /// The address is not adjusted: the same pointer comes back under the new type.
    /// </summary>
    internal static unsafe AcDbBlockReference* AsBlockReference(AcRxObject* inPtr) {
        AcDbBlockReference* result;
        if (inPtr != null && IsKindOf(inPtr, BlockReferenceDesc())) {
            result = (AcDbBlockReference*)inPtr;
        } else {
            result = null;
        }
        AcDbBlockReference* cast = result;
        return cast;
    }
    /// <summary>
    /// Same checked-downcast shape, tested against SubDMeshDesc(). A null input and a failed kind
    /// test both yield null, so the result alone cannot tell the two cases apart.
    /// </summary>
    internal static unsafe AcDbSubDMesh* AsSubDMesh(AcRxObject* inPtr) {
        AcDbSubDMesh* result;
        if (inPtr != null && IsKindOf(inPtr, SubDMeshDesc())) {
            result = (AcDbSubDMesh*)inPtr;
        } else {
            result = null;
        }
        AcDbSubDMesh* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast to a poly-face mesh: null unless IsKindOf accepts the object for
    /// PolyFaceMeshDesc().
    /// </summary>
    internal static unsafe AcDbPolyFaceMesh* AsPolyFaceMesh(AcRxObject* inPtr) {
        AcDbPolyFaceMesh* result;
        if (inPtr != null && IsKindOf(inPtr, PolyFaceMeshDesc())) {
            result = (AcDbPolyFaceMesh*)inPtr;
        } else {
            result = null;
        }
        AcDbPolyFaceMesh* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against BodyDesc(): a null input gives null without calling IsKindOf.
    /// </summary>
    internal static unsafe AcDbBody* AsBody(AcRxObject* inPtr) {
        AcDbBody* result;
        if (inPtr != null && IsKindOf(inPtr, BodyDesc())) {
            result = (AcDbBody*)inPtr;
        } else {
            result = null;
        }
        AcDbBody* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against RegionDesc(), returning the unchanged address or null.
    /// </summary>
    internal static unsafe AcDbRegion* AsRegion(AcRxObject* inPtr) {
        AcDbRegion* result;
        if (inPtr != null && IsKindOf(inPtr, RegionDesc())) {
            result = (AcDbRegion*)inPtr;
        } else {
            result = null;
        }
        AcDbRegion* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against FaceDesc(). Callers must test for null before use.
    /// </summary>
    internal static unsafe AcDbFace* AsFace(AcRxObject* inPtr) {
        AcDbFace* result;
        if (inPtr != null && IsKindOf(inPtr, FaceDesc())) {
            result = (AcDbFace*)inPtr;
        } else {
            result = null;
        }
        AcDbFace* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against Solid3dDesc(). A rejected or null input returns null.
    /// </summary>
    internal static unsafe AcDb3dSolid* As3dSolid(AcRxObject* inPtr) {
        AcDb3dSolid* result;
        if (inPtr != null && IsKindOf(inPtr, Solid3dDesc())) {
            result = (AcDb3dSolid*)inPtr;
        } else {
            result = null;
        }
        AcDb3dSolid* cast = result;
        return cast;
    }
    /// <summary>
    /// Opens a block table record through the general symbol-table lookup. The block table pointer
    /// is reinterpreted as a symbol table, and every argument is forwarded unchanged, including the
    /// out pointer and the erased-record flag. The status from GetSymbolTableRecord is returned as
    /// is, so on failure pRec holds whatever that call left there.
    /// </summary>
    internal static unsafe Acad.ErrorStatus OpenBlockRecord(AcDbBlockTable* self, char* entryName, AcDbBlockTableRecord** pRec, AcDb.OpenMode openMode, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool openErasedRec) {
        Acad.ErrorStatus status = GetSymbolTableRecord((AcDbSymbolTable*)self, entryName, pRec, openMode, openErasedRec);
        return status;
    }
    /// <summary>
    /// Identity helper: returns its argument without reading or changing the point.
    /// </summary>
    internal static unsafe AcGePoint3d* PassThroughPoint3d(AcGePoint3d* _Arg) {
        AcGePoint3d* result = _Arg;
        return result;
    }
    /// <summary>
    /// Reads the first 8 bytes of the array object as the address of its element buffer, then adds
    /// index times 8, the size of a double. For index 3 the result is buffer + 24. No bounds check
    /// is made, so index must lie within the current length. The pointer is only good until the
    /// buffer is reallocated.
    /// </summary>
    internal static unsafe double* GetDoubleAt(DoubleArray* self, int index) {
        double* item = (double*)(*(long*)self + index * 8L);
        return item;
    }
    /// <summary>
    /// Checked downcast against EllipseDesc(), null on a null input or a failed test.
    /// </summary>
    internal static unsafe AcDbEllipse* AsEllipse(AcRxObject* inPtr) {
        AcDbEllipse* result;
        if (inPtr != null && IsKindOf(inPtr, EllipseDesc())) {
            result = (AcDbEllipse*)inPtr;
        } else {
            result = null;
        }
        AcDbEllipse* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against Polyline3dDesc(), returning the same address or null.
    /// </summary>
    internal static unsafe AcDb3dPolyline* As3dPolyline(AcRxObject* inPtr) {
        AcDb3dPolyline* result;
        if (inPtr != null && IsKindOf(inPtr, Polyline3dDesc())) {
            result = (AcDb3dPolyline*)inPtr;
        } else {
            result = null;
        }
        AcDb3dPolyline* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against PolylineDesc(). Callers must null-check.
    /// </summary>
    internal static unsafe AcDbPolyline* AsPolyline(AcRxObject* inPtr) {
        AcDbPolyline* result;
        if (inPtr != null && IsKindOf(inPtr, PolylineDesc())) {
            result = (AcDbPolyline*)inPtr;
        } else {
            result = null;
        }
        AcDbPolyline* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against ArcDesc(), with the null test first.
    /// </summary>
    internal static unsafe AcDbArc* AsArc(AcRxObject* inPtr) {
        AcDbArc* result;
        if (inPtr != null && IsKindOf(inPtr, ArcDesc())) {
            result = (AcDbArc*)inPtr;
        } else {
            result = null;
        }
        AcDbArc* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast against CircleDesc(), null when IsKindOf rejects the object.
    /// </summary>
    internal static unsafe AcDbCircle* AsCircle(AcRxObject* inPtr) {
        AcDbCircle* result;
        if (inPtr != null && IsKindOf(inPtr, CircleDesc())) {
            result = (AcDbCircle*)inPtr;
        } else {
            result = null;
        }
        AcDbCircle* cast = result;
        return cast;
    }
    /// <summary>
    /// Returns the character pointer held in the first 8 bytes of the string object, with no copy.
    /// The text stays owned by the string, so the pointer must not be kept past a change to or the
    /// end of that string.
    /// </summary>
    internal static unsafe char* GetCString(AcString* self) {
        char* text = (char*)*(long*)self;
        return text;
    }
    /// <summary>
    /// Checked downcast against LineDesc(), null for null input.
    /// </summary>
    internal static unsafe AcDbLine* AsLine(AcRxObject* inPtr) {
        AcDbLine* result;
        if (inPtr != null && IsKindOf(inPtr, LineDesc())) {
            result = (AcDbLine*)inPtr;
        } else {
            result = null;
        }
        AcDbLine* cast = result;
        return cast;
    }
    /// <summary>
    /// Element address for a point array: the buffer pointer from the first 8 bytes plus index
    /// times 24, the size of one point of three doubles. Index 2 gives buffer + 48. There is no
    /// bounds check, as in GetDoubleAt.
    /// </summary>
    internal static unsafe AcGePoint3d* GetPoint3dAt2(Point3dArray* self, int index) {
        AcGePoint3d* item = (AcGePoint3d*)(*(long*)self + index * 24L);
        return item;
    }
    /// <summary>
    /// Checked memory move. A zero source size returns 0 at once without looking at either pointer,
    /// so null pointers are accepted when there is nothing to move. Otherwise a null destination,
    /// then a null source, each set errno to 22, call the invalid-parameter handler and return 22.
    /// A destination smaller than the source sets and returns 34. Only when all checks pass does
    /// memmove run, which keeps overlapping ranges correct. Example: destination size 16 and source
    /// size 24 return 34 and move nothing.
    /// </summary>
    internal static unsafe int ValidatedMove(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize) {
        int result;
        if (_SourceSize == 0ul) {
            result = 0;
        } else {
            int destValid;
            if (_Destination != null) {
                destValid = 1;
            } else {
                destValid = 0;
            }
            int sizeOk, srcOk;
            int destOk = destValid;
            if (destOk == 0) {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            } else {
                int srcValid;
                if (_Source != null) {
                    srcValid = 1;
                } else {
                    srcValid = 0;
                }
                srcOk = srcValid;
                if (srcOk == 0) {
                    *_errno() = 22;
                    _invalid_parameter_noinfo();
                    result = 22;
                } else {
                    int sizeValid;
                    if (_DestinationSize >= _SourceSize) {
                        sizeValid = 1;
                    } else {
                        sizeValid = 0;
                    }
                    sizeOk = sizeValid;
                    if (sizeOk == 0) {
                        *_errno() = 34;
                        _invalid_parameter_noinfo();
                        result = 34;
                    } else {
                        memmove(_Destination, _Source, _SourceSize);
                        result = 0;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Checked copy that clears on failure. After the zero-size and null-destination checks, a null
    /// source or a short destination first zeroes all _DestinationSize bytes. It then returns 22
    /// for the null source or 34 for the short destination, so the destination is left all zero
    /// rather than partly written. With valid arguments memcpy copies _SourceSize bytes and 0 is
    /// returned. memcpy assumes the ranges do not overlap; overlapping buffers go through the
    /// memmove-based helpers.
    /// </summary>
    internal static unsafe int ValidatedCopy(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize) {
        int result;
        if (_SourceSize == 0ul) {
            result = 0;
        } else {
            int destValid;
            if (_Destination != null) {
                destValid = 1;
            } else {
                destValid = 0;
            }
            int sizeOk, srcOk;
            int destOk = destValid;
            if (destOk == 0) {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            } else if (_Source == null || _DestinationSize < _SourceSize) {
                memset(_Destination, 0, _DestinationSize);
                int srcValid;
                if (_Source != null) {
                    srcValid = 1;
                } else {
                    srcValid = 0;
                }
                srcOk = srcValid;
                if (srcOk == 0) {
                    *_errno() = 22;
                    _invalid_parameter_noinfo();
                    result = 22;
                } else {
                    int sizeValid;
                    if (_DestinationSize >= _SourceSize) {
                        sizeValid = 1;
                    } else {
                        sizeValid = 0;
                    }
                    sizeOk = sizeValid;
                    if (sizeOk == 0) {
                        *_errno() = 34;
                        _invalid_parameter_noinfo();
                        result = 34;
                    } else {
                        result = 22;
                    }
                }
            } else {
                memcpy(_Destination, _Source, _SourceSize);
                result = 0;
            }
        }
        return result;
    }
    /// <summary>
    /// Read access is asserted first, then the entity base releases the object, so the object must
    /// be open for read when this runs.
    /// </summary>
    internal static unsafe void ReleaseBoundary(PL3Boundary* self) {
        AssertReadEnabled((AcDbObject*)self);
        ReleaseEntity((AcDbEntity*)self);
    }
    /// <summary>
    /// Asserts the object is open for read and reports eOk. The three output arrays are not written
    /// here.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetGripPoints(PL3Boundary* self, Point3dArray* gripPoints, IntArray* osnapModes, IntArray* geomIds) {
        AssertReadEnabled((AcDbObject*)self);
        Acad.ErrorStatus status = Acad.ErrorStatus.eOk;
        return status;
    }
    /// <summary>
    /// Asserts write access before reporting eOk. Neither indices nor offset is read.
    /// </summary>
    internal static unsafe Acad.ErrorStatus StretchGripPoints(PL3Boundary* self, IntArray* indices, AcGeVector3d* offset) {
        AssertWriteEnabled((AcDbObject*)self, true, true);
        Acad.ErrorStatus status = Acad.ErrorStatus.eOk;
        return status;
    }
    /// <summary>
    /// A null pEnt is the only input rejected, with eNullEntityPointer; any other entity yields eOk
    /// and points is not filled. The read assertion runs before the null check, so it applies even
    /// when pEnt is null.
    /// </summary>
    internal static unsafe Acad.ErrorStatus IntersectWith(PL3Boundary* self, AcDbEntity* pEnt, AcDb.Intersect intType, Point3dArray* points, long thisGsMarker, long otherGsMarker) {
        AssertReadEnabled((AcDbObject*)self);
        Acad.ErrorStatus result;
        Acad.ErrorStatus status = Acad.ErrorStatus.eOk;
        if (pEnt == null) {
            result = Acad.ErrorStatus.eNullEntityPointer;
        } else {
            result = Acad.ErrorStatus.eOk;
        }
        return result;
    }
    /// <summary>
    /// Reports eNotApplicable for every entity and writes neither plane nor planarity. Callers must
    /// check the status before using those outputs.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetPlanarity(AcDbEntity* self, AcGePlane* plane, AcDb.Planarity* planarity) {
        Acad.ErrorStatus status = Acad.ErrorStatus.eNotApplicable;
        return status;
    }
    /// <summary>
    /// Returns false for every entity; self is not examined.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsPlanar(AcDbEntity* self) {
        bool planar = false;
        return planar;
    }
    /// <summary>
    /// Copies the point stored at the start of the extents into the caller-supplied result, then
    /// returns that same pointer. The return value therefore lives only as long as the result's
    /// storage.
    /// </summary>
    internal static unsafe AcGePoint3d* GetExtentsPoint(AcDbExtents* extents, AcGePoint3d* result) {
        AssignPoint3d(result, (AcGePoint3d*)extents);
        AcGePoint3d* point = result;
        return point;
    }
    /// <summary>
    /// Checked downcast to a dictionary against DictionaryDesc(), null on rejection.
    /// </summary>
    internal static unsafe AcRxDictionary* AsDictionary(AcRxObject* inPtr) {
        AcRxDictionary* result;
        if (inPtr != null && IsKindOf(inPtr, DictionaryDesc())) {
            result = (AcRxDictionary*)inPtr;
        } else {
            result = null;
        }
        AcRxDictionary* cast = result;
        return cast;
    }
    /// <summary>
    /// Checked downcast to a class descriptor object against ClassDesc().
    /// </summary>
    internal static unsafe AcRxClass* AsClass(AcRxObject* inPtr) {
        AcRxClass* result;
        if (inPtr != null && IsKindOf(inPtr, ClassDesc())) {
            result = (AcRxClass*)inPtr;
        } else {
            result = null;
        }
        AcRxClass* cast = result;
        return cast;
    }
    /// <summary>
    /// Same order as ReleaseBoundary for the level type: assert read access, then release through
    /// the entity base.
    /// </summary>
    internal static unsafe void ReleaseLevel(PL3Level* self) {
        AssertReadEnabled((AcDbObject*)self);
        ReleaseEntity((AcDbEntity*)self);
    }
    /// <summary>
    /// Requires read access and reports eOk, leaving all three arrays as passed in.
    /// </summary>
    internal static unsafe Acad.ErrorStatus GetLevelGripPoints(PL3Level* self, Point3dArray* gripPoints, IntArray* osnapModes, IntArray* geomIds) {
        AssertReadEnabled((AcDbObject*)self);
        Acad.ErrorStatus status = Acad.ErrorStatus.eOk;
        return status;
    }
    /// <summary>
    /// Requires write access and reports eOk without reading indices or offset.
    /// </summary>
    internal static unsafe Acad.ErrorStatus StretchLevel(PL3Level* self, IntArray* indices, AcGeVector3d* offset) {
        AssertWriteEnabled((AcDbObject*)self, true, true);
        Acad.ErrorStatus status = Acad.ErrorStatus.eOk;
        return status;
    }
    /// <summary>
    /// As IntersectWith: a null pEnt gives eNullEntityPointer, anything else eOk. The read
    /// assertion comes first.
    /// </summary>
    internal static unsafe Acad.ErrorStatus IntersectLevel(PL3Level* self, AcDbEntity* pEnt, AcDb.Intersect intType, Point3dArray* points, long thisGsMarker, long otherGsMarker) {
        AssertReadEnabled((AcDbObject*)self);
        Acad.ErrorStatus result;
        Acad.ErrorStatus status = Acad.ErrorStatus.eOk;
        if (pEnt == null) {
            result = Acad.ErrorStatus.eNullEntityPointer;
        } else {
            result = Acad.ErrorStatus.eOk;
        }
        return result;
    }
    /// <summary>
    /// Object ids are handled as single 8-byte values. The source value is copied into self, and
    /// self is returned so assignments can chain.
    /// </summary>
    internal static unsafe AcDbObjectId* AssignId(AcDbObjectId* self, AcDbObjectId* source) {
        *(long*)self = *(long*)source;
        AcDbObjectId* result = self;
        return result;
    }
    /// <summary>
    /// Soft-pointer ids share the same 8-byte layout, so assignment from a plain id reuses AssignId
    /// on the reinterpreted pointer.
    /// </summary>
    internal static unsafe AcDbSoftPointerId* SetSoftPointer(AcDbSoftPointerId* self, AcDbObjectId* source) {
        AssignId((AcDbObjectId*)self, source);
        AcDbSoftPointerId* result = self;
        return result;
    }
    /// <summary>
    /// Stores the stub's address itself as the id's 8-byte value. AreEqual compares these values,
    /// so two ids set from the same stub compare equal.
    /// </summary>
    internal static unsafe AcDbSoftPointerId* SetSoftPointer(AcDbSoftPointerId* self, AcDbStub* stub) {
        *(long*)self = (long)stub;
        AcDbSoftPointerId* result = self;
        return result;
    }
    /// <summary>
    /// Resets through ResetObjectId using the same layout reinterpretation, then returns self.
    /// </summary>
    internal static unsafe AcDbSoftPointerId* ResetSoftPointer(AcDbSoftPointerId* self) {
        ResetObjectId((AcDbObjectId*)self);
        return self;
    }
    /// <summary>
    /// Follows the same assert-read-then-release order as the other entity release helpers.
    /// </summary>
    internal static unsafe void ReleaseColumnGrid(PL3ColumnGrid* self) {
        AssertReadEnabled((AcDbObject*)self);
        ReleaseEntity((AcDbEntity*)self);
    }
    /// <summary>
    /// Release runs down the geometry chain: a bounded plane is released as a planar entity, which
    /// in turn goes to DestroySurface.
    /// </summary>
    internal static unsafe void ReleaseBoundedPlane(AcGeBoundedPlane* self) {
        ReleasePlanarEntity((AcGePlanarEnt*)self);
    }
    internal static unsafe void ReleasePlanarEntity(AcGePlanarEnt* self) {
        DestroySurface((AcGeSurface*)self);
    }
    /// <summary>
    /// Copies a kernel descriptor by treating both sides as their shared base, then returns self
    /// for chaining. No self-assignment test is made here.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe AcGiKernelDescriptor* CopyFrom(AcGiKernelDescriptor* self, AcGiKernelDescriptor* source) {
        CopyKernelDescriptor((KernelDescriptorBase*)self, (KernelDescriptorBase*)source);
        return self;
    }
    /// <summary>
    /// Element address for a vector of 16-byte line segment records: the buffer pointer from the
    /// first 8 bytes plus _Pos times 16. _Pos 5 gives buffer + 80. The unsigned product is
    /// converted to long before the add, and nothing checks _Pos against the size.
    /// </summary>
    internal static unsafe AcGeLineSeg3d* GetLineSegAt(std.NativeRecord24T* self, ulong _Pos) {
        AcGeLineSeg3d* item;
        std.NativeRecord24F* storage = (std.NativeRecord24F*)self;
        item = (AcGeLineSeg3d*)(*(long*)storage + (long)(_Pos * 16ul));
        return item;
    }
    /// <summary>
    /// Same unchecked arithmetic with 8-byte ids: index 4 is buffer + 32. GetObjectIdAtOrdinal
    /// computes the identical address.
    /// </summary>
    internal static unsafe AcDbObjectId* GetObjectIdAt(ObjectIdArray* self, int index) {
        AcDbObjectId* item = (AcDbObjectId*)(*(long*)self + index * 8L);
        return item;
    }
    internal static unsafe AcDbObjectId* GetObjectIdAtOrdinal(ObjectIdArray* self, int index) {
        AcDbObjectId* item = (AcDbObjectId*)(*(long*)self + index * 8L);
        return item;
    }
    /// <summary>
    /// Searches from start through FindValue and treats -1 as absent. When a match is found, only
    /// that one element is removed, so other copies of the value stay in the array. Returns whether
    /// a removal happened.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool RemoveValue(ObjectIdArray* self, AcDbObjectId* value, int start) {
        bool removed;
        int index = FindValue(self, value, start);
        if (index == -1) {
            removed = false;
        } else {
            RemoveAt(self, index);
            removed = true;
        }
        return removed;
    }
    /// <summary>
    /// True when FindValue returns anything but -1 from start onward. The array is not changed.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ContainsValue(ObjectIdArray* self, AcDbObjectId* value, int start) {
        int found;
        if (FindValue(self, value, start) != -1) {
            found = 1;
        } else {
            found = 0;
        }
        bool contains = found != 0;
        return contains;
    }
    /// <summary>
    /// Int element address: buffer plus index times 4, so index 10 is buffer + 40. There is no
    /// bounds check.
    /// </summary>
    internal static unsafe int* GetIntAt2(IntArray* self, int index) {
        int* item = (int*)(*(long*)self + index * 4L);
        return item;
    }
    /// <summary>
    /// Copies nCount string pointers into a buffer of nBufLen pointers, sizing both as counts times
    /// 8. Example: nBufLen 4 and nCount 3 pass 32 destination bytes and 24 source bytes. A count of
    /// zero or below skips the copy. The copy runs through memcpy, so source and destination must
    /// not overlap. A rejected copy leaves the destination zeroed.
    /// </summary>
    internal static unsafe void CopyStringsNoOverlap(AcUniqueString** pDest, int nBufLen, AcUniqueString** pSource, int nCount) {
        CheckCopyArgs(false, pDest, nBufLen, pSource, nCount);
        if (nCount > 0) {
            ValidatedCopyOrZero((void*)pDest, (ulong)nBufLen * 8ul, (void*)pSource, (ulong)nCount * 8ul);
        }
    }
    internal static unsafe AcDbObjectId* PassThroughObjectId(AcDbObjectId* _Arg) {
        AcDbObjectId* result = _Arg;
        return result;
    }
    /// <summary>
    /// Ids are equal exactly when their 8-byte values match. For ids set from a stub, that means
    /// the same stub address.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AreEqual(AcDbObjectId* self, AcDbObjectId* other) {
        int same;
        if (*(long*)self == *(long*)other) {
            same = 1;
        } else {
            same = 0;
        }
        bool equal = same != 0;
        return equal;
    }
    /// <summary>
    /// Returns the buffer pointer itself, the same address GetPoint3dAt2 gives for index 0. It is
    /// not checked against an empty array.
    /// </summary>
    internal static unsafe AcGePoint3d* GetFirstPoint(Point3dArray* self) {
        AcGePoint3d* first = (AcGePoint3d*)*(long*)self;
        return first;
    }
    internal static unsafe void CheckCopyArgs([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSameBuffer, AcUniqueString** pDest, int nBufLen, AcUniqueString** pSource, int nCount) {
    }
    /// <summary>
    /// bSameBuffer picks the copy routine. When source and destination share one buffer the ranges
    /// may overlap, so the memmove-based ValidatedMoveChecked is used. Otherwise
    /// ValidatedCopyOrZero copies with memcpy and zeroes the destination on a bad argument. Sizes
    /// are pointer counts times 8, and a count of zero or less copies nothing.
    /// </summary>
    internal static unsafe void CopyStringsWithOverlap(AcUniqueString** pDest, int nBufLen, AcUniqueString** pSource, int nCount, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSameBuffer) {
        CheckCopyArgs(bSameBuffer, pDest, nBufLen, pSource, nCount);
        if (nCount > 0) {
            if (bSameBuffer) {
                ValidatedMoveChecked((void*)pDest, (ulong)nBufLen * 8ul, (void*)pSource, (ulong)nCount * 8ul);
            } else {
                ValidatedCopyOrZero((void*)pDest, (ulong)nBufLen * 8ul, (void*)pSource, (ulong)nCount * 8ul);
            }
        }
    }
    /// <summary>
    /// Releases the descriptor through its base type.
    /// </summary>
    internal static unsafe void ReleaseKernelDescriptor(AcGiKernelDescriptor* self) {
        ReleaseKernelDescriptorBase((KernelDescriptorBase*)self);
    }
    /// <summary>
    /// Checked downcast to the column grid type against ColumnGridDesc().
    /// </summary>
    internal static unsafe PL3ColumnGrid* AsColumnGrid(AcRxObject* inPtr) {
        PL3ColumnGrid* result;
        if (inPtr != null && IsKindOf(inPtr, ColumnGridDesc())) {
            result = (PL3ColumnGrid*)inPtr;
        } else {
            result = null;
        }
        PL3ColumnGrid* cast = result;
        return cast;
    }
    /// <summary>
    /// The address comparison skips self-assignment, so CopyPointArray never copies an array onto
    /// itself. self is returned either way.
    /// </summary>
    internal static unsafe Point3dArray* AssignPointArray(Point3dArray* self, Point3dArray* source) {
        if ((nint)self != (nint)source) {
            CopyPointArray(self, source);
        }
        Point3dArray* result = self;
        return result;
    }
    /// <summary>
    /// Line release forwards to the linear-entity release.
    /// </summary>
    internal static unsafe void ReleaseLine3d(AcGeLine3d* self) {
        ReleaseLinearEnt3d((AcGeLinearEnt3d*)self);
    }
    /// <summary>
    /// Same formula as GetPoint3dAt2: buffer + index * 24, unchecked.
    /// </summary>
    internal static unsafe AcGePoint3d* GetPoint3dAtOrdinal(Point3dArray* self, int index) {
        AcGePoint3d* item = (AcGePoint3d*)(*(long*)self + index * 24L);
        return item;
    }
    /// <summary>
    /// Copies points into a buffer of nBufLen points at 24 bytes each. Two points into room for
    /// five pass 48 source bytes and 120 destination bytes.
    /// </summary>
    internal static unsafe void CopyPoint3dArray(AcGePoint3d* pDest, int nBufLen, AcGePoint3d* pSource, int nCount) {
        CheckPoint3dCopyArgs(false, pDest, nBufLen, pSource, nCount);
        if (nCount > 0) {
            ValidatedCopyOrZero((void*)pDest, (ulong)nBufLen * 24ul, (void*)pSource, (ulong)nCount * 24ul);
        }
    }
    /// <summary>
    /// Copies object ids at 8 bytes each; a count of zero or less does nothing.
    /// </summary>
    internal static unsafe void CopyObjectIdArray(AcDbObjectId* pDest, int nBufLen, AcDbObjectId* pSource, int nCount) {
        CheckObjectIdCopyArgs(false, pDest, nBufLen, pSource, nCount);
        if (nCount > 0) {
            ValidatedCopyOrZero((void*)pDest, (ulong)nBufLen * 8ul, (void*)pSource, (ulong)nCount * 8ul);
        }
    }
    /// <summary>
    /// Uses the same self-assignment skip as AssignPointArray before CopyObjectIdArrayFrom.
    /// </summary>
    internal static unsafe ObjectIdArray* AssignObjectIds(ObjectIdArray* self, ObjectIdArray* source) {
        if ((nint)self != (nint)source) {
            CopyObjectIdArrayFrom(self, source);
        }
        ObjectIdArray* result = self;
        return result;
    }
    /// <summary>
    /// Returns the allocator address unchanged.
    /// </summary>
    internal static unsafe std.MemberAllocator* GetAllocator(std.MemberAllocator* self) {
        return self;
    }
    /// <summary>
    /// Initializes the member storage record in place by reinterpreting self. The allocator lookup
    /// before it only returns self, and its result is not used.
    /// </summary>
    internal static unsafe std.MemberAllocatorPair* InitEmptyAllocator(std.MemberAllocatorPair* self, std._Zero_then_variadic_args_t tag) {
        GetAllocator((std.MemberAllocator*)self);
        InitMemberStorage((std.NativeRecord24G*)self);
        return self;
    }
    /// <summary>
    /// Destroying release for a frame node. ReleaseFrameNode always runs, and the 64-byte block is
    /// freed with delete only when bit 0 of flags is set. DeallocateFrameNode passes 0, so the node
    /// is released while its memory stays with the caller. The return value is self's address in
    /// both cases.
    /// </summary>
    internal static unsafe void* DestroyFrameNode(LRC2DFrameNode* self, uint flags) {
        ReleaseFrameNode(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 64ul);
        }
        void* result = (void*)self;
        return result;
    }
    /// <summary>
    /// Passes flag 0, so the node is released but not freed here. The allocator argument is not
    /// used.
    /// </summary>
    internal static unsafe void DeallocateFrameNode(std.NodeAllocator* allocator, LRC2DFrameNode* _Ptr) {
        DestroyFrameNode(_Ptr, 0u);
    }
    internal static unsafe LRC2DFrameNode* PassThroughFrameNode(LRC2DFrameNode* _Ptr) {
        LRC2DFrameNode* result = _Ptr;
        return result;
    }
    /// <summary>
    /// Hands the range to DestroyNodeRange together with the list's node allocator.
    /// </summary>
    internal static unsafe void DestroyFrameNodeRange(std.NativeRecord24V* self, LRC2DFrameNode* _First, LRC2DFrameNode* _Last) {
        DestroyNodeRange(_First, _Last, GetNodeAllocator(self));
    }
    /// <summary>
    /// Frees _Count nodes at 64 bytes each; three nodes free 192 bytes.
    /// </summary>
    internal static unsafe void DeallocateFrameNodes(std.NodeAllocator* self, LRC2DFrameNode* _Ptr, ulong _Count) {
        Deallocate((void*)_Ptr, _Count * 64ul);
    }
    /// <summary>
    /// The allocator is taken at the pair's own address by plain reinterpretation.
    /// </summary>
    internal static unsafe std.NodeAllocator* AsNodeAllocator(std.NodeAllocatorPair* self) {
        std.NodeAllocator* allocator = (std.NodeAllocator*)self;
        return allocator;
    }
    /// <summary>
    /// Reaches the node allocator by viewing the list record as an allocator pair.
    /// </summary>
    internal static unsafe std.NodeAllocator* GetNodeAllocator(std.NativeRecord24V* self) {
        std.NodeAllocator* allocator = AsNodeAllocator((std.NodeAllocatorPair*)self);
        return allocator;
    }
    /// <summary>
    /// Releasing the node list is done entirely by TidyNodeList.
    /// </summary>
    internal static unsafe void ReleaseNodeList(std.NativeRecord24V* self) {
        TidyNodeList(self);
    }
    /// <summary>
    /// Member counterpart of DestroyFrameNode. The release always runs, and the 80-byte block is
    /// deleted only when bit 0 of flags is set.
    /// </summary>
    internal static unsafe void* DestroyFrameMember(LRC2DFrameMember* self, uint flags) {
        ReleaseFrameMember(self);
        if ((flags & 1u) != 0u) {
            delete((void*)self, 80ul);
        }
        void* result = (void*)self;
        return result;
    }
    /// <summary>
    /// Flag 0 releases the member without freeing its storage.
    /// </summary>
    internal static unsafe void DeallocateFrameMember(std.MemberAllocator* allocator, LRC2DFrameMember* _Ptr) {
        DestroyFrameMember(_Ptr, 0u);
    }
    internal static unsafe LRC2DFrameMember* PassThroughFrameMember(LRC2DFrameMember* _Ptr) {
        LRC2DFrameMember* result = _Ptr;
        return result;
    }
    /// <summary>
    /// Hands the member range to DestroyMemberRange with the list's member allocator.
    /// </summary>
    internal static unsafe void DestroyFrameMemberRange(std.NativeRecord24U* self, LRC2DFrameMember* _First, LRC2DFrameMember* _Last) {
        DestroyMemberRange(_First, _Last, GetMemberAllocator(self));
    }
    /// <summary>
    /// Frees _Count members at 80 bytes each; two members free 160 bytes.
    /// </summary>
    internal static unsafe void DeallocateFrameMembers(std.MemberAllocator* self, LRC2DFrameMember* _Ptr, ulong _Count) {
        Deallocate((void*)_Ptr, _Count * 80ul);
    }
    /// <summary>
    /// The allocator sits at the pair's own address.
    /// </summary>
    internal static unsafe std.MemberAllocator* AsMemberAllocator(std.MemberAllocatorPair* self) {
        std.MemberAllocator* allocator = (std.MemberAllocator*)self;
        return allocator;
    }
    /// <summary>
    /// Views the member list record as an allocator pair to reach its allocator.
    /// </summary>
    internal static unsafe std.MemberAllocator* GetMemberAllocator(std.NativeRecord24U* self) {
        std.MemberAllocator* allocator = AsMemberAllocator((std.MemberAllocatorPair*)self);
        return allocator;
    }
    /// <summary>
    /// Releasing the member list is done entirely by TidyMemberList.
    /// </summary>
    internal static unsafe void ReleaseMemberList(std.NativeRecord24U* self) {
        TidyMemberList(self);
    }
    /// <summary>
    /// Applies the same checks and codes as ValidatedMove, in the same order. A zero size succeeds
    /// at once, a null destination or null source gives 22, and a destination shorter than the
    /// source gives 34. Only otherwise does memmove run. CopyStringsWithOverlap uses this one for a
    /// shared buffer.
    /// </summary>
    internal static unsafe int ValidatedMoveChecked(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize) {
        int result;
        if (_SourceSize == 0ul) {
            result = 0;
        } else {
            int destValid;
            if (_Destination != null) {
                destValid = 1;
            } else {
                destValid = 0;
            }
            int sizeOk, srcOk;
            int destOk = destValid;
            if (destOk == 0) {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            } else {
                int srcValid;
                if (_Source != null) {
                    srcValid = 1;
                } else {
                    srcValid = 0;
                }
                srcOk = srcValid;
                if (srcOk == 0) {
                    *_errno() = 22;
                    _invalid_parameter_noinfo();
                    result = 22;
                } else {
                    int sizeValid;
                    if (_DestinationSize >= _SourceSize) {
                        sizeValid = 1;
                    } else {
                        sizeValid = 0;
                    }
                    sizeOk = sizeValid;
                    if (sizeOk == 0) {
                        *_errno() = 34;
                        _invalid_parameter_noinfo();
                        result = 34;
                    } else {
                        memmove(_Destination, _Source, _SourceSize);
                        result = 0;
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Used by the pointer, point and id copy helpers. With a non-zero size and a non-null
    /// destination, a null source or short destination zeroes all _DestinationSize bytes before
    /// returning 22 or 34. Example: a 24-byte destination and 48-byte source zero the 24 bytes and
    /// return 34. A 48-byte destination and 24-byte source copy 24 bytes and return 0, leaving the
    /// last 24 untouched.
    /// </summary>
    internal static unsafe int ValidatedCopyOrZero(void* _Destination, ulong _DestinationSize, void* _Source, ulong _SourceSize) {
        int result;
        if (_SourceSize == 0ul) {
            result = 0;
        } else {
            int destValid;
            if (_Destination != null) {
                destValid = 1;
            } else {
                destValid = 0;
            }
            int sizeOk, srcOk;
            int destOk = destValid;
            if (destOk == 0) {
                *_errno() = 22;
                _invalid_parameter_noinfo();
                result = 22;
            } else if (_Source == null || _DestinationSize < _SourceSize) {
                memset(_Destination, 0, _DestinationSize);
                int srcValid;
                if (_Source != null) {
                    srcValid = 1;
                } else {
                    srcValid = 0;
                }
                srcOk = srcValid;
                if (srcOk == 0) {
                    *_errno() = 22;
                    _invalid_parameter_noinfo();
                    result = 22;
                } else {
                    int sizeValid;
                    if (_DestinationSize >= _SourceSize) {
                        sizeValid = 1;
                    } else {
                        sizeValid = 0;
                    }
                    sizeOk = sizeValid;
                    if (sizeOk == 0) {
                        *_errno() = 34;
                        _invalid_parameter_noinfo();
                        result = 34;
                    } else {
                        result = 22;
                    }
                }
            } else {
                memcpy(_Destination, _Source, _SourceSize);
                result = 0;
            }
        }
        return result;
    }
    /// <summary>
    /// Appends one snap point read from the node's leading bytes, which are treated as a point.
    /// Each call adds one entry.
    /// </summary>
    internal static unsafe void GetSnapPoints(LRC2DFrameNode* self, Point3dArray* snapPoints) {
        AppendPoint(snapPoints, (AcGePoint3d*)self);
    }
    /// <summary>
    /// Ray release forwards to the linear-entity release.
    /// </summary>
    internal static unsafe void ReleaseRay3d(AcGeRay3d* self) {
        ReleaseLinearEnt3d((AcGeLinearEnt3d*)self);
    }
    /// <summary>
    /// Forwards the assignment to AssignPointArrayValue.
    /// </summary>
    internal static unsafe void AssignValue(std.AllocatorHolder* self, Point3dArray* _Val) {
        AssignPointArrayValue(self, _Val);
    }
    /// <summary>
    /// Same address as GetLineSegAt: buffer plus _Pos * 16.
    /// </summary>
    internal static unsafe AcGeLineSeg3d* GetLineSegAtOrdinal(std.NativeRecord24T* self, ulong _Pos) {
        AcGeLineSeg3d* item;
        std.NativeRecord24F* storage = (std.NativeRecord24F*)self;
        item = (AcGeLineSeg3d*)(*(long*)storage + (long)(_Pos * 16ul));
        return item;
    }
    /// <summary>
    /// Member element address: the buffer from the first 8 bytes plus _Pos * 80, so _Pos 3 gives
    /// buffer + 240. There is no bounds check.
    /// </summary>
    internal static unsafe LRC2DFrameMember* GetMemberAt(std.NativeRecord24U* self, ulong _Pos) {
        LRC2DFrameMember* item;
        std.NativeRecord24G* storage = (std.NativeRecord24G*)self;
        item = (LRC2DFrameMember*)(*(long*)storage + (long)(_Pos * 80ul));
        return item;
    }
    /// <summary>
    /// Identical arithmetic to GetMemberAt.
    /// </summary>
    internal static unsafe LRC2DFrameMember* GetMemberAtOrdinal(std.NativeRecord24U* self, ulong _Pos) {
        LRC2DFrameMember* item;
        std.NativeRecord24G* storage = (std.NativeRecord24G*)self;
        item = (LRC2DFrameMember*)(*(long*)storage + (long)(_Pos * 80ul));
        return item;
    }
    /// <summary>
    /// Appends _Val through PushMember; no position is taken.
    /// </summary>
    internal static unsafe void SetMemberAt(std.NativeRecord24U* self, LRC2DFrameMember* _Val) {
        PushMember(self, _Val);
    }
    /// <summary>
    /// Node address with a 64-byte stride: _Pos 2 gives buffer + 128.
    /// </summary>
    internal static unsafe LRC2DFrameNode* GetNodeAt(std.NativeRecord24V* self, ulong _Pos) {
        LRC2DFrameNode* item;
        std.NativeRecord24H* storage = (std.NativeRecord24H*)self;
        item = (LRC2DFrameNode*)(*(long*)storage + (long)(_Pos * 64ul));
        return item;
    }
    internal static unsafe LRC2DFrameNode* GetNodeAtOrdinal(std.NativeRecord24V* self, ulong _Pos) {
        LRC2DFrameNode* item;
        std.NativeRecord24H* storage = (std.NativeRecord24H*)self;
        item = (LRC2DFrameNode*)(*(long*)storage + (long)(_Pos * 64ul));
        return item;
    }
    /// <summary>
    /// Appends _Val through PushNode.
    /// </summary>
    internal static unsafe void SetNodeAt(std.NativeRecord24V* self, LRC2DFrameNode* _Val) {
        PushNode(self, _Val);
    }
    /// <summary>
    /// The guard's first 8 bytes hold a list pointer. Zero means no list is attached, so nothing is
    /// tidied.
    /// </summary>
    internal static unsafe void ReleaseNodeListIfSet(std.NodeListGuard* self) {
        if (*(long*)self != 0L) {
            TidyNodeList((std.NativeRecord24V*)*(long*)self);
        }
    }
    /// <summary>
    /// Member-list form of the same guard: a zero pointer skips TidyMemberList.
    /// </summary>
    internal static unsafe void ReleaseMemberListIfSet(std.MemberListGuard* self) {
        if (*(long*)self != 0L) {
            TidyMemberList((std.NativeRecord24U*)*(long*)self);
        }
    }
    /// <summary>
    /// Gets point storage by reinterpreting the holder through AsNodeAllocatorBase.
    /// </summary>
    internal static unsafe std.AllocatorRef* GetPointStorage(std.AllocatorHolder* self) {
        std.AllocatorRef* storage = AsNodeAllocatorBase((std.ConstructorHelper*)self);
        return storage;
    }
    internal static unsafe void ClearPointRange(std.AllocatorHolder* self, Point3dArray* first, Point3dArray* last) {
    }
    internal static unsafe std.MemberAllocator* GetMemberStorage(std.NativeRecord24U* self) {
        std.MemberAllocator* allocator = AsMemberAllocatorBase((std.MemberAllocatorPair*)self);
        return allocator;
    }
    internal static unsafe void ClearMemberRange(std.NativeRecord24U* self, LRC2DFrameMember* first, LRC2DFrameMember* last) {
    }
    /// <summary>
    /// Returns self; _Al is not read.
    /// </summary>
    internal static unsafe std.MemberAllocator* PassThroughAllocator(std.MemberAllocator* self, std.MemberAllocator* _Al) {
        std.MemberAllocator* result = self;
        return result;
    }
    internal static unsafe std.NodeAllocator* GetNodeStorage(std.NativeRecord24V* self) {
        std.NodeAllocator* allocator = AsNodeAllocatorView((std.NodeAllocatorPair*)self);
        return allocator;
    }
    internal static unsafe void ClearNodeRange(std.NativeRecord24V* self, LRC2DFrameNode* first, LRC2DFrameNode* last) {
    }
    internal static unsafe std.NodeAllocator* PassThroughNodeAllocator(std.NodeAllocator* self, std.NodeAllocator* _Al) {
        std.NodeAllocator* result = self;
        return result;
    }
    /// <summary>
    /// Plain reinterpretation at the same address.
    /// </summary>
    internal static unsafe std.AllocatorRef* AsNodeAllocatorBase(std.ConstructorHelper* self) {
        std.AllocatorRef* result = (std.AllocatorRef*)self;
        return result;
    }
    internal static unsafe std.MemberAllocator* AsMemberAllocatorBase(std.MemberAllocatorPair* self) {
        std.MemberAllocator* result = (std.MemberAllocator*)self;
        return result;
    }
    /// <summary>
    /// The byte size comes from MaxMemberCount, which rejects counts whose size would overflow
    /// before Allocate runs.
    /// </summary>
    internal static unsafe LRC2DFrameMember* AllocateFrameMembers(std.MemberAllocator* self, ulong _Count) {
        LRC2DFrameMember* block = (LRC2DFrameMember*)Allocate(MaxMemberCount(_Count));
        return block;
    }
    internal static unsafe std.NodeAllocator* AsNodeAllocatorView(std.NodeAllocatorPair* self) {
        std.NodeAllocator* result = (std.NodeAllocator*)self;
        return result;
    }
    /// <summary>
    /// Node form: MaxNodeCount converts to bytes at 64 each and rejects oversized counts first.
    /// </summary>
    internal static unsafe LRC2DFrameNode* AllocateFrameNodes(std.NodeAllocator* self, ulong _Count) {
        LRC2DFrameNode* block = (LRC2DFrameNode*)Allocate(MaxNodeCount(_Count));
        return block;
    }
    internal static unsafe Point3dArray* PassThroughPointArg(Point3dArray* _Arg) {
        Point3dArray* result = _Arg;
        return result;
    }
    internal static unsafe Point3dArray* PassThroughPointPtr(Point3dArray* _Ptr) {
        Point3dArray* result = _Ptr;
        return result;
    }
    /// <summary>
    /// Constructs a point array in place. PlacementNew places 24 bytes at _Ptr's address, and
    /// CopyConstructPointArray copies value into them. The allocator argument is not used.
    /// </summary>
    internal static unsafe void ConstructPoint3dAt(std.AllocatorRef* allocator, Point3dArray* _Ptr, Point3dArray* value) {
        CopyConstructPointArray((Point3dArray*)PlacementNew(24ul, AddressOfPoint(_Ptr)), PassThroughPointArg(value));
    }
    internal static unsafe std.NativeRecord24U* PassThroughMemberAllocator(std.NativeRecord24U* _Val) {
        std.NativeRecord24U* result = _Val;
        return result;
    }
    internal static unsafe LRC2DFrameMember* PassThroughMemberArg(LRC2DFrameMember* _Arg) {
        LRC2DFrameMember* result = _Arg;
        return result;
    }
    /// <summary>
    /// Places an 80-byte member at _Ptr and copy-constructs it from value.
    /// </summary>
    internal static unsafe void ConstructFrameMember(std.MemberAllocator* allocator, LRC2DFrameMember* _Ptr, LRC2DFrameMember* value) {
        CopyConstructFrameMember((LRC2DFrameMember*)PlacementNew(80ul, AddressOfMember(_Ptr)), PassThroughMemberArg(value));
    }
    /// <summary>
    /// _Val1 passes through ForwardMemberAllocator with the result unused, then the storage record
    /// is initialized in place.
    /// </summary>
    internal static unsafe std.MemberAllocatorPair* ConstructAllocatorFrom(std.MemberAllocatorPair* self, std._One_then_variadic_args_t tag, std.MemberAllocator* _Val1) {
        ForwardMemberAllocator(_Val1);
        InitMemberStorage((std.NativeRecord24G*)self);
        return self;
    }
    /// <summary>
    /// Moves [_First, _Last) to _Dest with the list's member allocator and returns the end pointer
    /// from MoveMembersRange.
    /// </summary>
    internal static unsafe LRC2DFrameMember* MoveFrameMembers(std.NativeRecord24U* self, LRC2DFrameMember* _First, LRC2DFrameMember* _Last, LRC2DFrameMember* _Dest) {
        LRC2DFrameMember* end = MoveMembersRange(_First, _Last, _Dest, GetMemberAllocator(self));
        return end;
    }
    internal static unsafe std.NativeRecord24V* PassThroughNodeStorage(std.NativeRecord24V* _Val) {
        std.NativeRecord24V* result = _Val;
        return result;
    }
    internal static unsafe LRC2DFrameNode* PassThroughNodeArg(LRC2DFrameNode* _Arg) {
        LRC2DFrameNode* result = _Arg;
        return result;
    }
    /// <summary>
    /// Places a 64-byte node at _Ptr and copy-constructs it from value.
    /// </summary>
    internal static unsafe void ConstructFrameNode(std.NodeAllocator* allocator, LRC2DFrameNode* _Ptr, LRC2DFrameNode* value) {
        CopyConstructFrameNode((LRC2DFrameNode*)PlacementNew(64ul, AddressOfNode(_Ptr)), PassThroughNodeArg(value));
    }
    /// <summary>
    /// Node counterpart of ConstructAllocatorFrom: forwards _Val1, then initializes the node
    /// storage record.
    /// </summary>
    internal static unsafe std.NodeAllocatorPair* ConstructNodeAllocatorFrom(std.NodeAllocatorPair* self, std._One_then_variadic_args_t tag, std.NodeAllocator* _Val1) {
        ForwardNodeAllocator(_Val1);
        InitNodeStorage((std.NativeRecord24H*)self);
        return self;
    }
    /// <summary>
    /// Moves nodes to _Dest and returns the end pointer from MoveNodesRange.
    /// </summary>
    internal static unsafe LRC2DFrameNode* MoveFrameNodes(std.NativeRecord24V* self, LRC2DFrameNode* _First, LRC2DFrameNode* _Last, LRC2DFrameNode* _Dest) {
        LRC2DFrameNode* end = MoveNodesRange(_First, _Last, _Dest, GetNodeAllocator(self));
        return end;
    }
    internal static unsafe void SwapMemberAllocators(std.MemberAllocator* _Left, std.MemberAllocator* _Right) {
    }
    /// <summary>
    /// An iterator is an 8-byte element pointer; reading it gives the member address.
    /// </summary>
    internal static unsafe LRC2DFrameMember* GetMemberFromIterator(LRC2DFrameMember** _It) {
        LRC2DFrameMember* member = (LRC2DFrameMember*)*(long*)_It;
        return member;
    }
    internal static unsafe void SwapNodeAllocators(std.NodeAllocator* _Left, std.NodeAllocator* _Right) {
    }
    /// <summary>
    /// Node form: the iterator's 8 bytes are the node address.
    /// </summary>
    internal static unsafe LRC2DFrameNode* GetNodeFromIterator(LRC2DFrameNode** _It) {
        LRC2DFrameNode* node = (LRC2DFrameNode*)*(long*)_It;
        return node;
    }
    /// <summary>
    /// Converts a member count to bytes at 80 per member. The limit is the largest count whose
    /// product with 80 still fits in 64 bits (230584300921369395 × 80 is just under 2^64). Any
    /// larger count goes to ThrowBadArrayLength before the multiplication can wrap. Example: 10
    /// members give 800 bytes.
    /// </summary>
    internal static ulong MaxMemberCount(ulong _Count) {
        ulong bytes, maxCount;
        bool overflowCheck = true;
        maxCount = 230584300921369395ul;
        if (_Count > 230584300921369395ul) {
            ThrowBadArrayLength();
        }
        bytes = _Count * 80ul;
        return bytes;
    }
    /// <summary>
    /// Same guard at 64 bytes per node: 288230376151711743 × 64 stays below 2^64. Example: 4 nodes
    /// give 256 bytes.
    /// </summary>
    internal static ulong MaxNodeCount(ulong _Count) {
        ulong bytes, maxCount;
        bool overflowCheck = true;
        maxCount = 288230376151711743ul;
        if (_Count > 288230376151711743ul) {
            ThrowBadArrayLength();
        }
        bytes = _Count * 64ul;
        return bytes;
    }
    /// <summary>
    /// Chooses a new capacity by growing the current one by half. If adding half the old capacity
    /// would pass the maximum size, the maximum is returned. The test is written as old &gt; max -
    /// old/2 so the sum is never formed where it could overflow. Otherwise the larger of old +
    /// old/2 and _Newsize wins. Example: capacity 10 with new size 12 gives 15; with new size 20 it
    /// gives 20; capacity 0 gives _Newsize.
    /// </summary>
    internal static unsafe ulong GetGrowthCapacity(std.AllocatorHolder* self, ulong _Newsize) {
        ulong result;
        ulong oldCapacity = GetCapacity(self);
        ulong geometric;
        ulong maxSize = GetMaxSize(self);
        if (oldCapacity > maxSize - oldCapacity / 2ul) {
            result = maxSize;
        } else {
            geometric = oldCapacity + oldCapacity / 2ul;
            if (geometric < _Newsize) {
                result = _Newsize;
            } else {
                result = geometric;
            }
        }
        return result;
    }
    /// <summary>
    /// Passes the range to DestroyPointRange with the holder's point storage.
    /// </summary>
    internal static unsafe void CopyPointRange(std.AllocatorHolder* self, Point3dArray* _First, Point3dArray* _Last) {
        DestroyPointRange(_First, _Last, GetPointStorage(self));
    }
    /// <summary>
    /// Moves points to _Dest using the holder's storage and returns the end from MovePointsRange.
    /// </summary>
    internal static unsafe Point3dArray* MovePointRange(std.AllocatorHolder* self, Point3dArray* _First, Point3dArray* _Last, Point3dArray* _Dest) {
        Point3dArray* end = MovePointsRange(_First, _Last, _Dest, GetPointStorage(self));
        return end;
    }
    /// <summary>
    /// The byte size comes from NodeAllocBytes(_Count).
    /// </summary>
    internal static unsafe Point3dArray* AllocatePoints(std.AllocatorRef* self, ulong _Count) {
        Point3dArray* block = (Point3dArray*)Allocate(NodeAllocBytes(_Count));
        return block;
    }
    /// <summary>
    /// Frees _Count point arrays at 24 bytes each; five free 120 bytes.
    /// </summary>
    internal static unsafe void DeallocatePoints(std.AllocatorRef* self, Point3dArray* _Ptr, ulong _Count) {
        Deallocate((void*)_Ptr, _Count * 24ul);
    }
}
