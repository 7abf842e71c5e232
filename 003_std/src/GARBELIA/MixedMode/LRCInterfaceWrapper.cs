using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.Runtime;
using System.Runtime.InteropServices;
using static Module1;
using System.Runtime;

namespace GARBELIA.MixedMode
{   
    /// <summary>
    /// Each public method forwards to a native function on m_Interface and then calls GC.KeepAlive
    /// so this wrapper stays reachable until the native call has returned.
    /// </summary>
    [Wrapper("LRCInterface")]
    public unsafe class LRCInterfaceWrapper
    {
        /// <summary>
        /// Set only by the parameterless constructor. The IntPtr constructor leaves it null, so
        /// calls on a wrapper built that way pass a null pointer to native code.
        /// </summary>
        public LRCInterface* m_Interface;

        /// <summary>
        /// This constructor ignores both arguments. It does not store unmanagedPointer, and
        /// bAutoDelete has no effect.
        /// </summary>
        internal LRCInterfaceWrapper(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool bAutoDelete)
        {
        }

        public LRCInterfaceWrapper()
        {
            // The 1-byte block is freed here only when PassInterface throws. On success, the
            // pointer PassInterface returns is kept, and nothing in this class frees it later.
            LRCInterface* memory = (LRCInterface*)@new(1ul);
            bool constructed = false;
            LRCInterface* created;
            try
            {
                // If the allocation returned null, the wrapper stores null without throwing.
                created = memory != null ? PassInterface(memory) : null;
                constructed = true;
            }
            finally
            {
                // constructed is set only after PassInterface returns, so this branch runs only
                // when the call threw. The size passed to delete must match the 1 byte passed to
                // @new.
                if (!constructed)
                {
                    delete((void*)memory, 1ul);
                }
            }
            m_Interface = created;
            // Keeps this object alive until m_Interface has been assigned.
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
        /// <summary>
        /// The native call takes the arguments in a different order from this method's parameters.
        /// Keep each argument matched to its native position when editing either list.
        /// </summary>
        public void SetCapitalColumnData(double dCapitalAngle, double dCapitalTopLength, double dColumnLength, double dDropPanelThickness, double dDropPanelLength, double dColumnWidth, double dDropPanelWidth, double dSlabThickness, double dCapitalTopWidth)
        {
            SetColumnCapitalDims(m_Interface, dCapitalAngle, dCapitalTopLength, dColumnLength, dDropPanelThickness, dDropPanelLength, dColumnWidth, dDropPanelWidth, dSlabThickness, dCapitalTopWidth);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// The argument order must match the native signature of SetColumnCapitalRadiusDims.
        /// </summary>
        public void SetCapitalColumnDataRound(double dCapitalTopRadius, double dSlabThickness, double dDropPanelWidth, double dColumnDiameter, double dDropPanelLength, double dDropPanelThickness, double dCapitalAngle)
        {
            SetColumnCapitalRadiusDims(m_Interface, dCapitalTopRadius, dSlabThickness, dDropPanelWidth, dColumnDiameter, dDropPanelLength, dDropPanelThickness, dCapitalAngle);
            GC.KeepAlive(this);
        }

        public void CopyWindow()
        {
            ResetLayout(m_Interface);
            GC.KeepAlive(this);
        }
        public void Slice()
        {
            ClearStateFlags(m_Interface);
            GC.KeepAlive(this);
        }

        public void SetIncludeGrids([MarshalAs(UnmanagedType.U1)] bool b)
        {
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
            ResetCurveState(m_Interface);
            GC.KeepAlive(this);
        }

        public void RemoveOpenings()
        {
            ResetStateFlags(m_Interface);
            GC.KeepAlive(this);
        }

        public void CreateCustomWideFlange(double flangewidth, double webThic, double flangeThick)
        {
            SetFlangeDimensions(m_Interface, flangewidth, webThic, flangeThick);
            GC.KeepAlive(this);
        }

        public void CreateOpening(int mode)
        {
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
            SetColorRgb(m_Interface, red, green, blue);
            GC.KeepAlive(this);
        }

        public void SetColumnProp(double AngleD, double dXOffset, double dYOffset, double dZOffset_T, double dZOffset_B, double dHeight)
        {
            SetTransformValues(m_Interface, AngleD, dXOffset, dYOffset, dZOffset_T, dZOffset_B, dHeight);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The bool is marshalled as one byte (U1) to match the native bool. The default four-byte
        /// BOOL would read the wrong width.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateMembers()
        {
            // The return value is read first and the wrapper is kept alive before returning, so
            // the object cannot be collected during the native read.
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
            SetBoolValue(m_Interface, bval);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns false every time and leaves points unchanged.
        /// </summary>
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
            ClearInterface(m_Interface);
            GC.KeepAlive(this);
        }

        public void AddReferencePoint(double dx, double dy, double dz, double dSizeFactor)
        {
            SetOffsetValues(m_Interface, dx, dy, dz, dSizeFactor);
            GC.KeepAlive(this);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetUnitsSet()
        {
            bool ret = GetFlagState(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }
        public int GetTextSize()
        {
            int ret = GetEntityCount(m_Interface);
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
            int ret = GetLevelCount(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }

        public int GetUnitsRevit()
        {
            int ret = GetRegionCount(m_Interface);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Returns true every time and leaves itype unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetEntityType(ObjectId objId, ref int itype)
        {
            return true;
        }

        /// <summary>
        /// UnlockDocument and LockDocument forward directly to native code. This method does no
        /// pairing or counting of its own.
        /// </summary>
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
    }
}
