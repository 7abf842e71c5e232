/*
 * Gathers static native-interop helpers for an AutoCAD plug-in that work on raw pointers. Typed
 * symbol tables for text styles, layers, dimension styles and linetypes are cast to the shared
 * AcDbSymbolTable or AcDbDatabase form and passed to generic lookup, add and open routines. A
 * group of getters and setters reads and writes fields of the PL3DefaultValues object obtained
 * from OpenDefaultsObject and closes it before returning. GetUnitsSetting caches the stored unit
 * code in the shared iUnits and bUnitSet fields, which GetDrawingScaleFactor reads later. The rest
 * are angle and distance math, memcpy_s-style copying, and pointer arithmetic over array, plane
 * and line-segment containers.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace CdotNet_GARBELIA_2024
{
    internal partial class Module1
    {
        /// <summary>
        /// Returns its argument unchanged, so the copy-construction call below can pass the source
        /// in the pointer form that ConstructCircArcCopy expects.
        /// </summary>
        internal static unsafe AcGeCircArc3d* AsCircArcPtr(AcGeCircArc3d* arg)
        {
            return arg;
        }

        /// <summary>
        /// Builds a copy of source in the storage that target already occupies. PlacementNew only
        /// returns the address it is given, so no memory is allocated, and the allocator argument
        /// is not used.
        /// </summary>
        internal static unsafe void CopyConstructCircArc(std.gw* allocator, AcGeCircArc3d* target, AcGeCircArc3d* source)
        {
            // The 16 passed as the size is ignored by PlacementNew; only the address from
            // AddressOfArc(target) decides where the copy is constructed.
            ConstructCircArcCopy((AcGeCircArc3d*)PlacementNew(16ul, AddressOfArc(target), default(j.__clr_placement_new_t)), AsCircArcPtr(source));
        }

        /// <summary>
        /// Adds pRecord to the text style table through the generic symbol-table routine; recordId
        /// is the out parameter for the new record's id.
        /// </summary>
        internal static unsafe Acad.ErrorStatus AddTextStyleRecord(AcDbTextStyleTable* table, AcDbObjectId* recordId, AcDbTextStyleTableRecord* pRecord)
        {
            return AddRecordToTable((AcDbSymbolTable*)table, recordId, (AcDbSymbolTableRecord*)pRecord);
        }

        /// <summary>
        /// Resolves a text style name to its object id without opening the record. getErasedRecord
        /// is passed through to decide whether erased records can match.
        /// </summary>
        internal static unsafe Acad.ErrorStatus GetTextStyleByName(AcDbTextStyleTable* table, char* entryName, AcDbObjectId* recordId, [MarshalAs(UnmanagedType.U1)] bool getErasedRecord)
        {
            return LookUpRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRecord);
        }

        /// <summary>
        /// Opens the database's text style table in the given mode; the table pointer is written
        /// through pTable.
        /// </summary>
        internal static unsafe Acad.ErrorStatus OpenTextStyleTable(AcDbDatabase* database, AcDbTextStyleTable** pTable, AcDb.OpenMode mode)
        {
            return GetTableFromDatabase(database, pTable, mode);
        }

        /// <summary>
        /// Convenience overload that forwards to the five-argument acdbOpenObject and supplies 0 as
        /// the last argument.
        /// </summary>
        internal static unsafe Acad.ErrorStatus acdbOpenObject(AcDbObject** pObj, AcDbObjectId id, AcDb.OpenMode mode, [MarshalAs(UnmanagedType.U1)] bool openErased)
        {
            return acdbOpenObject(pObj, id, mode, openErased, 0L);
        }

        /// <summary>
        /// Looks up a layer id by name through the same generic LookUpRecordIdByName used for text
        /// styles, dimension styles and linetypes.
        /// </summary>
        internal static unsafe Acad.ErrorStatus GetLayerByName(AcDbLayerTable* table, char* entryName, AcDbObjectId* recordId, [MarshalAs(UnmanagedType.U1)] bool getErasedRecord)
        {
            return LookUpRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRecord);
        }

        /// <summary>
        /// Adds pRecord to the dimension style table and writes the new id through recordId; it
        /// does not search by id.
        /// </summary>
        internal static unsafe Acad.ErrorStatus GetDimStyleById(AcDbDimStyleTable* table, AcDbObjectId* recordId, AcDbDimStyleTableRecord* pRecord)
        {
            return AddRecordToTable((AcDbSymbolTable*)table, recordId, (AcDbSymbolTableRecord*)pRecord);
        }

        /// <summary>
        /// Name-to-id lookup for dimension styles; works the same way as the text style and layer
        /// lookups.
        /// </summary>
        internal static unsafe Acad.ErrorStatus GetDimStyleByName(AcDbDimStyleTable* table, char* entryName, AcDbObjectId* recordId, [MarshalAs(UnmanagedType.U1)] bool getErasedRec)
        {
            return LookUpRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRec);
        }

        /// <summary>
        /// Opens the dimension style table of the database in the requested mode.
        /// </summary>
        internal static unsafe Acad.ErrorStatus OpenDimStyleTable(AcDbDatabase* database, AcDbDimStyleTable** pTable, AcDb.OpenMode mode)
        {
            return GetTableFromDatabase(database, pTable, mode);
        }

        /// <summary>
        /// Treats the id as null when its first eight bytes read as a zero 64-bit value; no other
        /// part of the id is examined.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsNullObjectId(AcDbObjectId* id)
        {
            return *(long*)id == 0L;
        }

        /// <summary>
        /// Reinterprets three consecutive doubles as a point without copying, so writes through the
        /// result change the caller's buffer.
        /// </summary>
        internal static unsafe AcGePoint3d* asPnt3d(double* pnt)
        {
            return (AcGePoint3d*)pnt;
        }

        /// <summary>
        /// Copy-assignment for point arrays. When target and source are the same array, nothing is
        /// done and the target is returned as is.
        /// </summary>
        internal static unsafe Point3dArray* CopyAssignFrom(Point3dArray* target, Point3dArray* source)
        {
            if ((nint)target != (nint)source)
            {
                // The target is emptied first, so CopyPointsInto copies into an empty array.
                SetPointArrayLength(target, 0);
                CopyPointsInto(target, source);
            }
            return target;
        }

        /// <summary>
        /// Adds a layer record through the two-argument AddRecordToTable overload, so no id is
        /// returned to the caller.
        /// </summary>
        internal static unsafe Acad.ErrorStatus AddLayerRecord(AcDbLayerTable* table, AcDbLayerTableRecord* pRecord)
        {
            return AddRecordToTable((AcDbSymbolTable*)table, (AcDbSymbolTableRecord*)pRecord);
        }

        /// <summary>
        /// Placement form of new: returns where unchanged and ignores size and tag, so the caller
        /// must supply storage that is already valid.
        /// </summary>
        internal static unsafe void* PlacementNew(ulong size, void* where, j.__clr_placement_new_t tag)
        {
            return where;
        }

        /// <summary>
        /// Inverse of asPnt3d: exposes a point's coordinates as a double pointer over the same
        /// memory.
        /// </summary>
        internal static unsafe double* asDblArray(AcGePoint3d* pnt)
        {
            return (double*)pnt;
        }

        /// <summary>
        /// Copies nCount doubles into a buffer that holds nBufLen doubles; sizes are converted to
        /// bytes by multiplying by 8. For example, nBufLen 3 and nCount 4 give 24 destination bytes
        /// against 32 source bytes, so SafeMemoryCopy zeroes the destination and reports the
        /// out-of-range code.
        /// </summary>
        internal static unsafe void CopyDoubleBuffer(double* pDest, int nBufLen, double* pSource, int nCount)
        {
            brx(false, pDest, nBufLen, pSource, nCount);
            // With a count of zero or less, no copy is attempted, so a negative count never
            // reaches the unsigned byte conversion.
            if (nCount > 0)
            {
                SafeMemoryCopy(pDest, (ulong)nBufLen * 8ul, pSource, (ulong)nCount * 8ul);
            }
        }

        /// <summary>
        /// Assignment for double arrays with a self-assignment guard; the same array passed twice
        /// is returned untouched.
        /// </summary>
        internal static unsafe DoubleArray* AssignVector(DoubleArray* target, DoubleArray* source)
        {
            if ((nint)target != (nint)source)
            {
                CopyDoubleArray(target, source);
            }
            return target;
        }

        /// <summary>
        /// Returns a pointer to the string element at nIndex by forwarding to dmj.
        /// </summary>
        internal static unsafe Element* GetStringArrayItem(CStringArray* array, long nIndex)
        {
            return dmj(array, nIndex);
        }

        /// <summary>
        /// Same shape as GetStringArrayItem but forwards to dml.
        /// </summary>
        internal static unsafe Element* GetStringArrayValue(CStringArray* array, long nIndex)
        {
            return dml(array, nIndex);
        }

        internal static unsafe void ReleaseTransparency(AcCmTransparency* transparency)
        {
        }

        /// <summary>
        /// Opens a layer record directly by name and returns the opened record through pRec,
        /// instead of only its id.
        /// </summary>
        internal static unsafe Acad.ErrorStatus OpenLayerByName(AcDbLayerTable* table, char* entryName, AcDbLayerTableRecord** pRec, AcDb.OpenMode openMode, [MarshalAs(UnmanagedType.U1)] bool openErasedRec)
        {
            return OpenLayerTableRecordByName((AcDbSymbolTable*)table, entryName, pRec, openMode, openErasedRec);
        }

        /// <summary>
        /// Opens the layer table of the database in the given mode.
        /// </summary>
        internal static unsafe Acad.ErrorStatus OpenLayerTable(AcDbDatabase* database, AcDbLayerTable** pTable, AcDb.OpenMode mode)
        {
            return GetTableFromDatabase(database, pTable, mode);
        }

        /// <summary>
        /// Looks up a linetype id by name through the shared symbol-table lookup.
        /// </summary>
        internal static unsafe Acad.ErrorStatus GetLinetypeByName(AcDbLinetypeTable* table, char* entryName, AcDbObjectId* recordId, [MarshalAs(UnmanagedType.U1)] bool getErasedRec)
        {
            return LookUpRecordIdByName((AcDbSymbolTable*)table, entryName, recordId, getErasedRec);
        }

        /// <summary>
        /// Opens the linetype table of the database in the given mode.
        /// </summary>
        internal static unsafe Acad.ErrorStatus OpenLinetypeTable(AcDbDatabase* database, AcDbLinetypeTable** pTable, AcDb.OpenMode mode)
        {
            return GetTableFromDatabase(database, pTable, mode);
        }

        /// <summary>
        /// Checked memory copy that follows memcpy_s rules and returns 0 on success or an
        /// errno-style code. The order of checks matters: a zero-length copy succeeds even when the
        /// destination is null.
        /// </summary>
        internal static unsafe int SafeMemoryCopy(void* destination, ulong destinationSize, void* source, ulong sourceSize)
        {
            // 22 and 34 are the standard C EINVAL and ERANGE values, also stored in errno.
            const int invalidArgument = 22;
            const int outOfRange = 34;

            if (sourceSize == 0ul)
            {
                return 0;
            }
            // A null destination cannot be zeroed, so the code is reported without touching
            // memory.
            if (destination == null)
            {
                *_errno() = invalidArgument;
                _invalid_parameter_noinfo();
                return invalidArgument;
            }
            // On a null source or a destination that is too small, the whole destination is zeroed
            // first, so the caller never sees a partial copy.
            if (source == null || destinationSize < sourceSize)
            {
                memset(destination, 0, destinationSize);
                if (source == null)
                {
                    *_errno() = invalidArgument;
                    _invalid_parameter_noinfo();
                    return invalidArgument;
                }
                if (destinationSize < sourceSize)
                {
                    *_errno() = outOfRange;
                    _invalid_parameter_noinfo();
                    return outOfRange;
                }
                return invalidArgument;
            }
            memcpy(destination, source, sourceSize);
            return 0;
        }

        /// <summary>
        /// Maps the stored unit code to a factor: 0 gives 0.0254, 1 gives 2.54, 2 gives 25.4, 3
        /// gives 12, and 4 or any other code gives 1. Each comparison calls GetUnitsSetting again,
        /// so the defaults object is opened once per branch tested, and the cache is refreshed as a
        /// side effect.
        /// </summary>
        internal static double GetUnitScaleFactor()
        {
            if (GetUnitsSetting() == 0)
            {
                return 0.0254;
            }
            else if (GetUnitsSetting() == 1)
            {
                return 2.54;
            }
            else if (GetUnitsSetting() == 2)
            {
                return 25.4;
            }
            else if (GetUnitsSetting() == 3)
            {
                return 12d;
            }
            else if (GetUnitsSetting() == 4)
            {
                return 1d;
            }
            return 1d;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsLegacyFlagSet()
        {
            bool result = false;
            // Every accessor below follows the same pattern: open the settings object, use it,
            // then close it with CloseOpenedObject before returning. If the object cannot be opened, the getter
            // returns its default value and the setter does nothing.
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = bos(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsAlternateFlagSet()
        {
            bool result = false;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = boq(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        /// <summary>
        /// The new value is passed by pointer to bor while the object is open for write; nothing is
        /// stored when opening fails.
        /// </summary>
        internal static unsafe void SetLegacyFlag(bool* bVal)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bor(defaults, bVal);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Write counterpart of IsAlternateFlagSet, storing through bot.
        /// </summary>
        internal static unsafe void SetAlternateFlag(bool* bVal)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bot(defaults, bVal);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Converts a zero-based list index to a line weight: 0 is ByLayer, and 1 to 23 give the
        /// named weights in ascending order, for example 7 gives kLnWt025. Any other index leaves
        /// *m_LineWeight unchanged, so the caller's prior value stands.
        /// </summary>
        internal static unsafe void GetLineWeightFromIndex(int index, AcDb.LineWeight* m_LineWeight)
        {
            if (index == 0)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWtByLayer;
            }
            else if (index == 1)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt005;
            }
            else if (index == 2)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt009;
            }
            else if (index == 3)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt013;
            }
            else if (index == 4)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt015;
            }
            else if (index == 5)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt018;
            }
            else if (index == 6)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt020;
            }
            else if (index == 7)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt025;
            }
            else if (index == 8)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt030;
            }
            else if (index == 9)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt035;
            }
            else if (index == 10)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt040;
            }
            else if (index == 11)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt050;
            }
            else if (index == 12)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt053;
            }
            else if (index == 13)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt060;
            }
            else if (index == 14)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt070;
            }
            else if (index == 15)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt080;
            }
            else if (index == 16)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt090;
            }
            else if (index == 17)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt100;
            }
            else if (index == 18)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt106;
            }
            else if (index == 19)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt120;
            }
            else if (index == 20)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt140;
            }
            else if (index == 21)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt158;
            }
            else if (index == 22)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt200;
            }
            else if (index == 23)
            {
                *m_LineWeight = AcDb.LineWeight.kLnWt211;
            }
        }

        /// <summary>
        /// Reads the stored unit code and, only when the defaults object opens, caches it in iUnits
        /// and sets bUnitSet. On failure it returns 0 and leaves the cache as it was.
        /// </summary>
        internal static unsafe int GetUnitsSetting()
        {
            int units = 0;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                units = GetStoredUnits(defaults);
                iUnits = units;
                bUnitSet = true;
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return units;
        }

        /// <summary>
        /// Returns the value read by bon, or 0 when the defaults object cannot be opened.
        /// </summary>
        internal static unsafe int GetDefaultIntSetting()
        {
            int result = 0;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = bon(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        /// <summary>
        /// Stores csName in the defaults object through bov.
        /// </summary>
        internal static unsafe void SetDefaultCsName(Element* csName)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bov(defaults, csName);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// The fallback here is 1, not 0, so callers get 1 when the defaults object is unavailable.
        /// </summary>
        internal static unsafe int GetDefaultCode()
        {
            int result = 1;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = bpf(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        /// <summary>
        /// Returns the flag read by bpc, or false when the defaults object is unavailable.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsDefaultFlagEnabled()
        {
            bool result = false;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = bpc(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        /// <summary>
        /// Stores the pointed-to flag through bpd.
        /// </summary>
        internal static unsafe void SetDefaultBoolValue(bool* bval)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bpd(defaults, bval);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Stores the pointed-to integer through bpg.
        /// </summary>
        internal static unsafe void SetDefaultIntValue(int* i)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bpg(defaults, i);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        internal static void InitializeDefaults()
        {
        }

        /// <summary>
        /// Returns the signed angle in radians that turns vector (x1, y1) onto (x2, y2), folded
        /// into the range from -π to π. For example, first angle 170° (2.967) and second -170°
        /// (-2.967) give -5.934, and adding 2π yields 0.349, which is 20°.
        /// </summary>
        internal static double GetAngleDifference(double x1, double y1, double x2, double y2)
        {
            double firstAngle = Math.Atan2(y1, x1);
            double secondAngle = Math.Atan2(y2, x2);
            double difference = secondAngle - firstAngle;
            long count = 0L;
            // Each loop is capped at 1000 passes, so NaN or huge inputs cannot loop forever. Atan2
            // results differ by at most 2π, so one pass is enough for finite inputs.
            while (difference > Math.PI && count < 1000L)
            {
                difference = difference - 2.0 * Math.PI;
                count = count + 1L;
            }
            count = 0L;
            while (difference < -Math.PI && count < 1000L)
            {
                difference = difference + 2.0 * Math.PI;
                count = count + 1L;
            }
            return difference;
        }

        /// <summary>
        /// True only when tempPt1 is strictly nearer to startPt than tempPt2; equal distances
        /// return false, so the second point wins ties.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool IsFirstPointCloser(AcGePoint3d* startPt, AcGePoint3d* tempPt1, AcGePoint3d* tempPt2)
        {
            return PointDistance(startPt, tempPt1) < PointDistance(startPt, tempPt2);
        }

        /// <summary>
        /// One-dimensional version of the same test on single coordinates, again with ties
        /// returning false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool PointisCloserZ(double startPt, double tempPt1, double tempPt2)
        {
            return Math.Abs(startPt - tempPt1) < Math.Abs(startPt - tempPt2);
        }

        /// <summary>
        /// True when the string array holds at least one entry.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool HasNamedEntries(CStringArray* names)
        {
            return StringArrayCount(names) > 0L;
        }

        /// <summary>
        /// Stores the string through bpi.
        /// </summary>
        internal static unsafe void SetDefaultString(Element* s)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bpi(defaults, s);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Stores the pointed-to integer through bpa.
        /// </summary>
        internal static unsafe void SetDefaultNumber(int* iNum)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bpa(defaults, iNum);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Returns the value read by boi, or 0 when the defaults object is unavailable.
        /// </summary>
        internal static unsafe int GetDefaultPrecision()
        {
            int result = 0;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = boi(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        /// <summary>
        /// Stores the pointed-to integer through boj.
        /// </summary>
        internal static unsafe void SetDefaultPrecision(int* iVal)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                boj(defaults, iVal);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Returns the value read by bok, or 0.0 when the defaults object cannot be opened.
        /// </summary>
        internal static unsafe double GetDefaultScale()
        {
            double result = 0d;
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                result = bok(defaults);
                CloseOpenedObject((AcDbObject*)defaults);
            }
            return result;
        }

        /// <summary>
        /// Stores the pointed-to double through bol.
        /// </summary>
        internal static unsafe void SetDefaultScale(double* dVal)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                bol(defaults, dVal);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Divides a base of 2 by a divisor chosen by unit code: 0 gives 2, 1 gives 0.2, 2 gives
        /// 0.002, 3 gives about 0.0787, 4 gives about 0.00656, and 5 gives 0.02. Any other code
        /// gives 1.
        /// </summary>
        internal static double GetDrawingScaleFactor()
        {
            double scale = 2d;
            // When GetUnitsSetting has already run successfully, the cached iUnits is used and the
            // defaults object is not opened.
            if (bUnitSet)
            {
                if (iUnits == 0)
                {
                    return scale;
                }
                if (iUnits == 1)
                {
                    return scale / 10d;
                }
                if (iUnits == 2)
                {
                    return scale / 1000d;
                }
                if (iUnits == 3)
                {
                    return scale / 25.4;
                }
                if (iUnits == 4)
                {
                    return scale / 304.79999999999995;
                }
                if (iUnits == 5)
                {
                    return scale / 100d;
                }
            }
            else
            {
                // Without a cached value, each comparison reads the setting again; the first
                // successful read also fills the cache for later calls.
                if (GetUnitsSetting() == 0)
                {
                    return scale;
                }
                if (GetUnitsSetting() == 1)
                {
                    return scale / 10d;
                }
                if (GetUnitsSetting() == 2)
                {
                    return scale / 1000d;
                }
                if (GetUnitsSetting() == 3)
                {
                    return scale / 25.4;
                }
                if (GetUnitsSetting() == 4)
                {
                    return scale / 304.79999999999995;
                }
                if (GetUnitsSetting() == 5)
                {
                    return scale / 100d;
                }
            }
            return 1d;
        }

        /// <summary>
        /// Writes all six text placement values in one open of the defaults object, so they are
        /// stored together.
        /// </summary>
        internal static unsafe void SetTextOffsets(double AngleD, double dXOffset, double dYOffset, double dZOffset_T, double dZOffset_B, double dHeight)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                SetStoredTextOffsets(defaults, AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Fills the six out parameters from the defaults object; when it cannot be opened they
        /// keep whatever the caller put in them.
        /// </summary>
        internal static unsafe void GetTextOffsets(double* AngleD, double* dXOffset, double* dYOffset, double* dZOffset_T, double* dZOffset_B, double* dHeight)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForRead);
            if (defaults != null)
            {
                GetStoredTextOffsets(defaults, AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Converts degrees to radians from the pointed-to value; for example, 90 gives π/2.
        /// </summary>
        internal static unsafe double DegreesToRadians(double* ang)
        {
            return Math.PI * *ang / 180d;
        }

        internal static unsafe void OnEntryNameChanged(AcDbObjectId* id, Element* name)
        {
        }

        internal static unsafe void OnEntryPathChanged(AcDbObjectId* id, Element* name)
        {
        }

        internal static unsafe void OnEntryFileChanged(AcDbObjectId* id, Element* path)
        {
        }

        internal static unsafe void OnEntryDataChanged(AcDbObjectId* id, DoubleArray* data)
        {
        }

        /// <summary>
        /// Stores the guid and the name during a single write open, guid first.
        /// </summary>
        internal static unsafe void SetDefaultGuidName(Element* guid, Element* name)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                SetStoredGuid(defaults, guid);
                SetStoredName(defaults, name);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        internal static unsafe void OnEntryRemoved(AcDbObjectId* id)
        {
        }

        /// <summary>
        /// Runs DestroyLinearEnt, then frees the 16-byte block only when bit 0 of flags is set. The
        /// pointer is returned in both cases.
        /// </summary>
        internal static unsafe void* DeleteLinearEnt(AcGeLinearEnt3d* entity, uint flags)
        {
            DestroyLinearEnt(entity);
            if ((flags & 1u) != 0u)
            {
                @delete((void*)entity, 16ul);
            }
            return entity;
        }

        /// <summary>
        /// Copies the property record into the defaults object through SetStoredProperties.
        /// </summary>
        internal static unsafe void SetDefaultProperties(NativeRecord24Q* props)
        {
            PL3DefaultValues* defaults = OpenDefaultsObject(AcDb.OpenMode.kForWrite);
            if (defaults != null)
            {
                SetStoredProperties(defaults, props);
                CloseOpenedObject((AcDbObject*)defaults);
            }
        }

        /// <summary>
        /// Reinterprets the handle as an ih and releases the object it holds, if any.
        /// </summary>
        internal static unsafe void ReleaseEntityHandle(hz* handle)
        {
            ReleaseObjectIfValid((ih*)handle);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool DictionaryExists(Element* csDictionarySection, AcDbObjectId* pDictId)
        {
            return false;
        }

        internal static void ClearCache()
        {
        }

        internal static void FlushCache()
        {
        }

        internal static unsafe void OnElevationChanged(double* oldElev, double* newElev, AcDbObjectId* levelId)
        {
        }

        internal static unsafe void OnLevelChanged(AcDbObjectId* id)
        {
        }

        /// <summary>
        /// Releases the bounded-plane list by handing it to dsh.
        /// </summary>
        internal static unsafe void ReleaseBoundedPlaneList(NativeRecord24R* list)
        {
            dsh(list);
        }

        /// <summary>
        /// Treats the container's first eight bytes as the address of an array of 8-byte slots and
        /// returns the slot at position. For example, position 3 gives that base address plus 24;
        /// the position is not checked against a size.
        /// </summary>
        internal static unsafe Element* GetElementAtPosition(NativeRecord24Q* container, ulong position)
        {
            NativeRecord24B* storage = (NativeRecord24B*)container;
            return (Element*)(*(long*)storage + (long)(position * 8ul));
        }

        /// <summary>
        /// Acts only when the stored handle value is nonzero, so an empty handle is skipped.
        /// </summary>
        internal static unsafe void ReleaseHandle(std.ib* handle)
        {
            if (*(long*)handle != 0L)
            {
                blx(*(long*)handle);
            }
        }

        /// <summary>
        /// Returns target and ignores allocator; no allocator state is copied.
        /// </summary>
        internal static unsafe LineSegAllocator* AssignAllocator(LineSegAllocator* target, LineSegAllocator* allocator)
        {
            return target;
        }

        /// <summary>
        /// Order of steps: bps runs on target first, then ClearRightContainer is given both
        /// containers' allocators from fry, then dso joins target with right. The equalAllocators
        /// tag is not read.
        /// </summary>
        internal static unsafe void MoveAssignContainer(NativeRecord24Q* target, NativeRecord24Q* right, std._Equal_allocators equalAllocators)
        {
            bps(target);
            ClearRightContainer(fry(target), fry(right));
            dso((NativeRecord24B*)target, (NativeRecord24B*)right);
        }

        /// <summary>
        /// Views the list as its plane-base part through a pointer cast, without copying.
        /// </summary>
        internal static unsafe std.ic* GetBoundedPlaneBase(NativeRecord24R* list)
        {
            return CastToPlaneBase((std.ie*)list);
        }

        /// <summary>
        /// Passes the range from first to last, together with the list's plane base, to dtf.
        /// </summary>
        internal static unsafe void RangeInsertPlanes(NativeRecord24R* list, AcGeBoundedPlane* first, AcGeBoundedPlane* last)
        {
            dtf(first, last, GetBoundedPlaneBase(list));
        }

        /// <summary>
        /// Frees count planes at 16 bytes each, so 4 planes free 64 bytes; the allocator argument
        /// is not used.
        /// </summary>
        internal static unsafe void DeallocatePlanes(std.ic* allocator, AcGeBoundedPlane* ptr, ulong count)
        {
            DeallocateBytes(ptr, count * 16ul);
        }

        internal static unsafe std.ic* CastToPlaneBase(std.ie* value)
        {
            return (std.ic*)value;
        }

        /// <summary>
        /// Forwards to ccv with the array, index and value pointer, and returns the array pointer
        /// that ccv gives back.
        /// </summary>
        internal static unsafe IntArray* GetIndexedValue(IntArray* array, int index, int* value)
        {
            return ccv(array, index, value);
        }

        /// <summary>
        /// Reads the base address from the first eight bytes of array and steps 16 bytes per
        /// element, so index 2 is base plus 32. No bounds check is made.
        /// </summary>
        internal static unsafe AcGeVector2d* GetVectorAt(ig* array, int index)
        {
            return (AcGeVector2d*)(*(long*)array + index * 16L);
        }

        /// <summary>
        /// Passes the handle to dtk and then returns the same pointer so calls can be chained.
        /// </summary>
        internal static unsafe hz* ReleaseAndReturn(hz* handle)
        {
            dtk((ih*)handle);
            return handle;
        }

        /// <summary>
        /// Opens the object with the given id into the handle through dtm and returns its status.
        /// </summary>
        internal static unsafe Acad.ErrorStatus OpenEntity(hz* handle, AcDbObjectId objId, AcDb.OpenMode mode, [MarshalAs(UnmanagedType.U1)] bool openErased)
        {
            return dtm((ih*)handle, objId, mode, openErased);
        }

        /// <summary>
        /// Calls dtn only when the handle's stored pointer is nonzero; an empty handle is left
        /// alone.
        /// </summary>
        internal static unsafe void ReleaseObjectIfValid(ih* entity)
        {
            if (*(long*)entity != 0L)
            {
                dtn(entity);
            }
        }

        /// <summary>
        /// Returns the entity pointer stored in the handle, through GetEntityPointer.
        /// </summary>
        internal static unsafe AcDbEntity* GetEntityFromIh(ih* entity)
        {
            return GetEntityPointer(entity);
        }

        /// <summary>
        /// Prepares the value in two steps, the plane-base identity cast and then dtg, and returns
        /// the same pointer.
        /// </summary>
        internal static unsafe std.ie* ConstructPlaneVariadic(std.ie* value, std._Zero_then_variadic_args_t tag)
        {
            IdentityPlaneBase((std.ic*)value);
            dtg((NativeRecord24D*)value);
            return value;
        }

        /// <summary>
        /// Calls AsCyPointer on the allocator, whose result is discarded, then runs blq on the
        /// value.
        /// </summary>
        internal static unsafe LineSegBase* ConstructWithValue(LineSegBase* value, std._One_then_variadic_args_t tag, LineSegAllocator* allocator)
        {
            AsCyPointer(allocator);
            blq((NativeRecord24F*)value);
            return value;
        }

        /// <summary>
        /// Copies the segments from first to last into uninitialized storage at dest, using the
        /// allocator that bmm gets from the container, and returns what UninitializedCopyLineSegs
        /// returns.
        /// </summary>
        internal static unsafe AcGeLineSeg3d* CopyLineSegments(NativeRecord24T* container, AcGeLineSeg3d* first, AcGeLineSeg3d* last, AcGeLineSeg3d* dest)
        {
            return UninitializedCopyLineSegs(first, last, dest, bmm(container));
        }

        internal static unsafe NativeRecord24Q* AsContainerPointer(NativeRecord24Q* value)
        {
            return value;
        }

        /// <summary>
        /// Only right is used: it is passed to ForwardElementStorage, and left is ignored.
        /// </summary>
        internal static unsafe void ClearRightContainer(ElementAllocator* left, ElementAllocator* right)
        {
            ForwardElementStorage(right);
        }

        internal static unsafe std.ic* IdentityPlaneBase(std.ic* value)
        {
            return value;
        }

        /// <summary>
        /// Reads the first eight bytes of the handle as the entity address.
        /// </summary>
        internal static unsafe AcDbEntity* GetEntityPointer(ih* entity)
        {
            return (AcDbEntity*)*(long*)entity;
        }

        internal static unsafe LineSegAllocator* AsCyPointer(LineSegAllocator* arg)
        {
            return arg;
        }

        internal static unsafe AcGeBoundedPlane* IdentityBoundedPlane(AcGeBoundedPlane* ptr)
        {
            return ptr;
        }

        /// <summary>
        /// Calls ReleaseBoundedPlane with flags 0 and ignores the allocator argument.
        /// </summary>
        internal static unsafe void DeleteBoundedPlane(std.ic* allocator, AcGeBoundedPlane* ptr)
        {
            ReleaseBoundedPlane(ptr, 0u);
        }
    }
}
