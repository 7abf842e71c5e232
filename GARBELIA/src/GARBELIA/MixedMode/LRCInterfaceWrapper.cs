/*
 * Exposes a natively allocated LRCInterface to managed callers as a long list of forwarding
 * methods. The constructor reserves a one-byte block, lets PassInterface build the object there
 * and stores the pointer that call returns in m_Interface. Every forwarding method then hands
 * m_Interface and its own arguments to one native function, and calls GC.KeepAlive on the wrapper
 * afterwards. No method checks m_Interface for null. Many wrapper names differ from the native
 * function they call, so the called function, not the wrapper name, shows what runs.
 */
using System;
using System.Collections.Specialized;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.Runtime;
using System.Runtime.InteropServices;
using static Module1;
using System.Runtime;

namespace GARBELIA.MixedMode
{   
    [Wrapper("LRCInterface")]
    public unsafe class LRCInterfaceWrapper
    {
        /// <summary>
        /// Public, so any caller can read or overwrite the pointer that every method passes on. It
        /// is null when the one-byte allocation returned null.
        /// </summary>
        public LRCInterface* m_Interface;

        internal LRCInterfaceWrapper(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool bAutoDelete)
        {
        }

        public LRCInterfaceWrapper()
        {
            // The 1 passed to @new is the same size given to delete below, so a failed
            // construction frees exactly what was reserved.
            LRCInterface* memory = (LRCInterface*)@new(1ul);
            bool constructed = false;
            LRCInterface* created;
            try
            {
                // PassInterface's return value, not memory itself, becomes m_Interface. If it
                // throws, constructed stays false and the finally block frees the block before the
                // exception leaves the constructor.
                created = memory != null ? PassInterface(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)memory, 1ul);
                }
            }
            m_Interface = created;
            // Keeps the wrapper reachable up to this point. Each method repeats the call after its
            // native call, so the wrapper stays reachable until that call has returned.
            GC.KeepAlive(this);
        }

        public void ReSetMembersIdArray()
        {
            LRCInterface_ReSetMembersIdArray(m_Interface);
            GC.KeepAlive(this);
        }

        public void DeleteElevation()
        {
            LRCInterface_DeleteElevation(m_Interface);
            GC.KeepAlive(this);
        }
        public void SetCapitalColumnData(double dCapitalAngle, double dCapitalTopLength, double dColumnLength, double dDropPanelThickness, double dDropPanelLength, double dColumnWidth, double dDropPanelWidth, double dSlabThickness, double dCapitalTopWidth)
        {
            // The nine doubles go across in their declared order; swapping two same-typed
            // arguments would still compile but would pass the wrong measure.
            SetColumnCapitalDims(m_Interface, dCapitalAngle, dCapitalTopLength, dColumnLength, dDropPanelThickness, dDropPanelLength, dColumnWidth, dDropPanelWidth, dSlabThickness, dCapitalTopWidth);
            GC.KeepAlive(this);
        }
        public void SetCapitalColumnDataRound(double dCapitalTopRadius, double dSlabThickness, double dDropPanelWidth, double dColumnDiameter, double dDropPanelLength, double dDropPanelThickness, double dCapitalAngle)
        {
            // Like SetCapitalColumnData, but seven doubles go in declared order to the separate
            // SetColumnCapitalRadiusDims setter.
            SetColumnCapitalRadiusDims(m_Interface, dCapitalTopRadius, dSlabThickness, dDropPanelWidth, dColumnDiameter, dDropPanelLength, dDropPanelThickness, dCapitalAngle);
            GC.KeepAlive(this);
        }

        public void CopyWindow()
        {
            // CopyWindow only forwards to ResetLayout; nothing else in this method touches the
            // interface.
            ResetLayout(m_Interface);
            GC.KeepAlive(this);
        }
        public void Slice()
        {
            // Slice only forwards to ClearStateFlags, with no further arguments.
            ClearStateFlags(m_Interface);
            GC.KeepAlive(this);
        }

        public void SetIncludeGrids([MarshalAs(UnmanagedType.U1)] bool b)
        {
            // The bool crosses as a single byte because of the U1 marshalling on the parameter;
            // the same holds for every U1 bool in this class.
            LRCInterface_SetIncludeGrids(m_Interface, b);
            GC.KeepAlive(this);
        }

        public void CreateDimension()
        {
            LRCInterface_CreateDimension(m_Interface);
            GC.KeepAlive(this);
        }

        public void CreateFootings()
        {
            // CreateFootings takes no sizes or ids; it only calls ResetCurveState on the
            // interface.
            ResetCurveState(m_Interface);
            GC.KeepAlive(this);
        }

        public void RemoveOpenings()
        {
            // RemoveOpenings likewise only calls ResetStateFlags.
            ResetStateFlags(m_Interface);
            GC.KeepAlive(this);
        }

        public void CreateCustomWideFlange(double flangewidth, double webThic, double flangeThick)
        {
            // The three values go to SetFlangeDimensions in declared order: flangewidth, webThic,
            // flangeThick.
            SetFlangeDimensions(m_Interface, flangewidth, webThic, flangeThick);
            GC.KeepAlive(this);
        }

        public void CreateOpening(int mode)
        {
            // mode is handed to SetStateMode unchanged, with no range check here.
            SetStateMode(m_Interface, mode);
            GC.KeepAlive(this);
        }

        public void ManualCope()
        {
            LRCInterface_ManualCope(m_Interface);
            GC.KeepAlive(this);
        }

        public void DelteFrameElement()
        {
            LRCInterface_DelteFrameElement(m_Interface);
            GC.KeepAlive(this);
        }
        public void SetMemberColor(int red, int green, int blue)
        {
            // Each channel is passed to SetColorRgb as an int, with no range check here.
            SetColorRgb(m_Interface, red, green, blue);
            GC.KeepAlive(this);
        }

        public void SetColumnProp(double AngleD, double dXOffset, double dYOffset, double dZOffset_T, double dZOffset_B, double dHeight)
        {
            // Six doubles go to SetTransformValues in declared order, including the separate
            // dZOffset_T and dZOffset_B values.
            SetTransformValues(m_Interface, AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateMembers()
        {
            // The GetDisabledFlag result is stored before GC.KeepAlive, so the wrapper stays
            // reachable until the value has been read; it is then returned as is. The getters
            // below follow the same order.
            bool ret = GetDisabledFlag(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }

        public void Align()
        {
            ResetComponentState(m_Interface);
            GC.KeepAlive(this);
        }

        public void CreateColumnHeight(double h, double fo, double co)
        {
            // The three column creators here share the (h, fo, co) signature and differ only in
            // the native function they reach.
            LRCInterface_CreateColumnHeight(m_Interface, h, fo, co);
            GC.KeepAlive(this);
        }

        public void CreateColumnRefrenece(double h, double fo, double co)
        {
            LRCInterface_CreateColumnRefrenece(m_Interface, h, fo, co);
            GC.KeepAlive(this);
        }

        public void CreateColumnHeightGridIntersect(double h, double fo, double co)
        {
            LRCInterface_CreateColumnHeightGridIntersect(m_Interface, h, fo, co);
            GC.KeepAlive(this);
        }


        public void SetUnits(int iunits, int unitsRevit)
        {
            // Both unit codes go to the native side in one call, in the order iunits then
            // unitsRevit.
            LRCInterface_SetUnits(m_Interface, iunits, unitsRevit);
            GC.KeepAlive(this);
        }


        public void ShowAll([MarshalAs(UnmanagedType.U1)] bool bval)
        {
            LRCInterface_ShowAll(m_Interface, bval);
            GC.KeepAlive(this);
        }

        public void SetDROPGEOM([MarshalAs(UnmanagedType.U1)] bool bval)
        {
            // SetDROPGEOM forwards only the flag to SetBoolValue; no key or index goes with it.
            SetBoolValue(m_Interface, bval);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetDimPoints(ref Point3dCollection points)
        {
            return false;
        }
        public void SetRotationAngle(double dVal)
        {
            LRCInterface_SetRotationAngle(m_Interface, dVal);
            GC.KeepAlive(this);
        }

        public void SetInsertionIndex(int index)
        {
            LRCInterface_SetInsertionIndex(m_Interface, index);
            GC.KeepAlive(this);
        }

        public void GetGridEntity()
        {
            // GetGridEntity returns nothing; it only calls ClearInterface on the pointer.
            ClearInterface(m_Interface);
            GC.KeepAlive(this);
        }

        public void AddReferencePoint(double dx, double dy, double dz, double dSizeFactor)
        {
            // AddReferencePoint hands its coordinates and size factor to SetOffsetValues in
            // declared order.
            SetOffsetValues(m_Interface, dx, dy, dz, dSizeFactor);
            GC.KeepAlive(this);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetUnitsSet()
        {
            bool ret = LRCInterface_GetUnitsSet(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }
        public int GetTextSize()
        {
            int ret = LRCInterface_GetTextSize(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }

        public void SetDefaultValues()
        {
            LRCInterface_SetDefaultValues(m_Interface);
            GC.KeepAlive(this);
        }

        public int GetUnits1()
        {
            // The wrapper is named GetUnits1, but the native call is LRCInterface_GetUnits; the
            // int comes back unchanged.
            int ret = LRCInterface_GetUnits(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }

        public int GetUnitsRevit()
        {
            int ret = LRCInterface_GetUnitsRevit(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEntityType(ObjectId objId, ref int itype)
        {
            return true;
        }

        public void UnlockDocument()
        {
            LRCInterface_UnlockDocument(m_Interface);
            GC.KeepAlive(this);
        }

        public void LockDocument()
        {
            LRCInterface_LockDocument(m_Interface);
            GC.KeepAlive(this);
        }
    

        public void InsertFitting(string partType, string longdesc, string spec, string currentSize)
        {
            LRCInterface_InsertFitting(m_Interface, partType, longdesc, spec, currentSize);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetSingleSelect(string prompt, ref ObjectId id, ref Point3d pt)
        {
            // prompt goes out, while id and pt are passed by ref so the callee can set them. The
            // returned bool is the native result, unchanged.
            bool ret = LRCInterface_GetSingleSelect(m_Interface, prompt, ref id, ref pt);
            GC.KeepAlive(this);
            return ret;
        }

        public void GetAllBoundaries(ref ObjectIdCollection boundaryIds, ref StringCollection boundaryNames)
        {
            // Both collections are passed by ref, so the callee may fill them or swap in new
            // instances. Callers must read them after the call rather than keep earlier
            // references.
            LRCInterface_GetAllBoundaries(m_Interface, ref boundaryIds, ref boundaryNames);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetGrids(ref StringCollection gridNames, ref ObjectIdCollection gridIds, ref ObjectIdCollection boundaryIds)
        {
            // Same ref pattern as GetAllBoundaries, plus the native call's bool result.
            bool ret = LRCInterface_GetGrids(m_Interface, ref gridNames, ref gridIds, ref boundaryIds);
            GC.KeepAlive(this);
            return ret;
        }

        public void GetLevels(ref DoubleCollection elevations, ref StringCollection names, ref ObjectIdCollection levelIds, ref ObjectIdCollection boundaryIds)
        {
            // Four ref collections, in the order elevations, names, levelIds, boundaryIds; the
            // callee may replace any of them.
            LRCInterface_GetLevels(m_Interface, ref elevations, ref names, ref levelIds, ref boundaryIds);
            GC.KeepAlive(this);
        }

        public void CreateLevels(StringCollection names, DoubleCollection elevations, ObjectId boundaryId)
        {
            // Unlike the getters, these collections go by value: the callee gets the same
            // collection objects but cannot swap the caller's variables.
            LRCInterface_CreateLevels(m_Interface, names, elevations, boundaryId);
            GC.KeepAlive(this);
        }

        public void UpdateLevel(string oldName, string newName, double elevation, ObjectId levelId)
        {
            LRCInterface_UpdateLevel(m_Interface, oldName, newName, elevation, levelId);
            GC.KeepAlive(this);
        }

        public void DeleteLevels(ObjectIdCollection levelIds)
        {
            LRCInterface_DeleteLevels(m_Interface, levelIds);
            GC.KeepAlive(this);
        }

        public void CreatePropertyLine(int weight, double dimensionOffset, string name, [MarshalAs(UnmanagedType.U1)] bool isInner, [MarshalAs(UnmanagedType.U1)] bool correction)
        {
            LRCInterface_CreatePropertyLine(m_Interface, weight, dimensionOffset, name, isInner, correction);
            GC.KeepAlive(this);
        }

        public void UpdatePropertyLine(ObjectId boundaryId, int weight, double dimensionOffset, string name)
        {
            LRCInterface_UpdatePropertyLine(m_Interface, boundaryId, weight, dimensionOffset, name);
            GC.KeepAlive(this);
        }

        public void GetPropertyLine(ObjectId boundaryId, ref double dimensionOffset, ref int weight)
        {
            // dimensionOffset and weight come back by ref, in the reverse order from the setters
            // above, which take weight first.
            LRCInterface_GetPropertyLine(m_Interface, boundaryId, ref dimensionOffset, ref weight);
            GC.KeepAlive(this);
        }

        public void PropertyLineShow(ObjectIdCollection boundaryIds, int show)
        {
            LRCInterface_PropertyLineShow(m_Interface, boundaryIds, show);
            GC.KeepAlive(this);
        }

        public void ShowPropertLine(int show, ObjectId boundaryId)
        {
            // The order here is show, then boundaryId, the reverse of PropertyLineShow, which
            // takes the collection first.
            LRCInterface_ShowPropertLine(m_Interface, show, boundaryId);
            GC.KeepAlive(this);
        }

        public void ShowStickFrame(int show)
        {
            LRCInterface_ShowStickFrame(m_Interface, show);
            GC.KeepAlive(this);
        }

        public void ShowAllLevels(int show)
        {
            LRCInterface_ShowAllLevels(m_Interface, show);
            GC.KeepAlive(this);
        }

        public void ShowHideEntities(ObjectIdCollection ids, [MarshalAs(UnmanagedType.U1)] bool show)
        {
            LRCInterface_ShowHideEntities(m_Interface, ids, show);
            GC.KeepAlive(this);
        }

        public void ViewFrameElements(int mode, ObjectIdCollection elementIds, ObjectIdCollection gridIds, DoubleCollection selectedElevations, DoubleCollection allElevations, ObjectId boundaryId)
        {
            // The six arguments, including two separate elevation collections, go through in
            // declared order after m_Interface.
            LRCInterface_ViewFrameElements(m_Interface, mode, elementIds, gridIds, selectedElevations, allElevations, boundaryId);
            GC.KeepAlive(this);
        }

        public void SetIncludeMember([MarshalAs(UnmanagedType.U1)] bool b)
        {
            LRCInterface_SetIncludeMember(m_Interface, b);
            GC.KeepAlive(this);
        }

        public void SetMembersIdArray(ObjectIdCollection ids, Point3dCollection points)
        {
            // ids and points go as two separate collections; nothing here checks that their counts
            // match.
            LRCInterface_SetMembersIdArray(m_Interface, ids, points);
            GC.KeepAlive(this);
        }

        public void SetColumnGridData([MarshalAs(UnmanagedType.U1)] bool bImperial, double dist, double bubble, string name, [MarshalAs(UnmanagedType.U1)] bool bFramed)
        {
            LRCInterface_SetColumnGridData(m_Interface, bImperial, dist, bubble, name, bFramed);
            GC.KeepAlive(this);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateGrid(ObjectId boundaryId, [MarshalAs(UnmanagedType.U1)] bool b)
        {
            // Returns the native bool unchanged; the Grid2Points and Grid3Points variants below
            // return nothing.
            bool ret = LRCInterface_CreateGrid(m_Interface, boundaryId, b);
            GC.KeepAlive(this);
            return ret;
        }

        public void CreateGrid2Points(string name, double bubble, [MarshalAs(UnmanagedType.U1)] bool bFramed, ObjectId boundaryId, [MarshalAs(UnmanagedType.U1)] bool b)
        {
            LRCInterface_CreateGrid2Points(m_Interface, name, bubble, bFramed, boundaryId, b);
            GC.KeepAlive(this);
        }

        public void CreateGrid3Points(string name, double bubble, [MarshalAs(UnmanagedType.U1)] bool bFramed, ObjectId boundaryId, [MarshalAs(UnmanagedType.U1)] bool b)
        {
            LRCInterface_CreateGrid3Points(m_Interface, name, bubble, bFramed, boundaryId, b);
            GC.KeepAlive(this);
        }

        public void SetBoundaryId(ObjectId boundaryId, [MarshalAs(UnmanagedType.U1)] bool b)
        {
            LRCInterface_SetBoundaryId(m_Interface, boundaryId, b);
            GC.KeepAlive(this);
        }

        public void SetGuid(string guid)
        {
            LRCInterface_SetGuid(m_Interface, guid);
            GC.KeepAlive(this);
        }

        public void SetName(string name)
        {
            LRCInterface_SetName(m_Interface, name);
            GC.KeepAlive(this);
        }

        public void SetBubbleSize(double bubble, ObjectIdCollection ids)
        {
            LRCInterface_SetBubbleSize(m_Interface, bubble, ids);
            GC.KeepAlive(this);
        }

        public void MoveGrid(int mode, double distance, ObjectId gridId, double maxHeight)
        {
            // mode, distance, gridId and maxHeight are passed in that order, with no unit
            // conversion or range check in this wrapper.
            LRCInterface_MoveGrid(m_Interface, mode, distance, gridId, maxHeight);
            GC.KeepAlive(this);
        }

        public void AddElevation(double elevation, int mode)
        {
            LRCInterface_AddElevation(m_Interface, elevation, mode);
            GC.KeepAlive(this);
        }

        public void UpdateGridText(double sizeFactor, string layer)
        {
            LRCInterface_UpdateGridText(m_Interface, sizeFactor, layer);
            GC.KeepAlive(this);
        }

        public void CreateFrame2D(ObjectId boundaryId, ObjectIdCollection gridIds, DoubleCollection elevations, double footOffset, double columnOffset)
        {
            // boundaryId leads here, while DeleteFrame2D below takes only the grid ids.
            LRCInterface_CreateFrame2D(m_Interface, boundaryId, gridIds, elevations, footOffset, columnOffset);
            GC.KeepAlive(this);
        }

        public void DeleteFrame2D(ObjectIdCollection gridIds)
        {
            LRCInterface_DeleteFrame2D(m_Interface, gridIds);
            GC.KeepAlive(this);
        }

        public void CreateBrace(DoubleCollection levels, int braceType, double vertexWidth)
        {
            // braceType is an int code passed on unchecked, after the levels collection and before
            // vertexWidth.
            LRCInterface_CreateBrace(m_Interface, levels, braceType, vertexWidth);
            GC.KeepAlive(this);
        }

        public void CreateColumnSelectGrid(DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
        {
            // The SelectGrid creator and the two WithLevels column creators share the (levels,
            // heights, offset, colOffset) signature and differ only in the native function they
            // reach.
            LRCInterface_CreateColumnSelectGrid(m_Interface, levels, heights, offset, colOffset);
            GC.KeepAlive(this);
        }

        public void CreateColumnHeightWithLevels(DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
        {
            LRCInterface_CreateColumnHeightWithLevels(m_Interface, levels, heights, offset, colOffset);
            GC.KeepAlive(this);
        }

        public void CreateColumnHeightGridIntersectWithLevels(DoubleCollection levels, DoubleCollection heights, double offset, double colOffset)
        {
            LRCInterface_CreateColumnHeightGridIntersectWithLevels(m_Interface, levels, heights, offset, colOffset);
            GC.KeepAlive(this);
        }

        public void CreateCantileverWithLevels(DoubleCollection levels, double length)
        {
            LRCInterface_CreateCantileverWithLevels(m_Interface, levels, length);
            GC.KeepAlive(this);
        }

        public void CreateGirderWithLevels(DoubleCollection levels, double z1, double z2)
        {
            LRCInterface_CreateGirderWithLevels(m_Interface, levels, z1, z2);
            GC.KeepAlive(this);
        }

        public void CreateBeamByGridWithLevels(DoubleCollection levels, double length, double z1, double z2)
        {
            LRCInterface_CreateBeamByGridWithLevels(m_Interface, levels, length, z1, z2);
            GC.KeepAlive(this);
        }

        public void CreateBeamBy2Points(double z1, double z2, DoubleCollection levels)
        {
            // Unlike the other level-based creators, this one takes the levels collection last,
            // after z1 and z2, and passes it last too.
            LRCInterface_CreateBeamBy2Points(m_Interface, z1, z2, levels);
            GC.KeepAlive(this);
        }
    }
}
