/*
 * Holds one natively allocated ExplodedSolidsBrep behind a disposable managed object. The public
 * constructor reserves 400 bytes, builds the native object there and keeps the pointer in brep.
 * Each later method passes brep and its own arguments to a matching ExplodedSolidsBrep_ function,
 * then keeps the wrapper reachable. Dispose tears the native object down and frees the same 400
 * bytes, after which brep is null.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime;
using System.Runtime.InteropServices;
using GARBELIA.MixedMode;
using static Module1;

namespace GARBELIA.ExplodedSolids
{   
    [Wrapper("ExplodedSolidsBrep")]
    public unsafe class MgExplodedSolids : IDisposable
    {
        /// <summary>
        /// Null after Dispose, or when the allocation returned null; the forwarding methods pass it
        /// on without checking.
        /// </summary>
        internal ExplodedSolidsBrep* brep;

        internal MgExplodedSolids(IntPtr unmanagedPointer, [MarshalAs(UnmanagedType.U1)] bool autoDelete)
        {

        }

        public MgExplodedSolids()
        {
            // This 400 must match the size passed to delete in the finally block and in
            // Dispose(bool).
            ExplodedSolidsBrep* memory = (ExplodedSolidsBrep*)@new(400ul);
            bool constructed = false;
            ExplodedSolidsBrep* created;
            try
            {
                // A null allocation skips construction and leaves created null. If the native
                // constructor throws, constructed stays false, the finally block frees the raw
                // block, and brep is never assigned.
                created = memory != null ? ExplodedSolidsBrep_ctor(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)memory, 400ul);
                }
            }
            brep = created;
            // Keeps this reachable until construction is done; every forwarding method ends with
            // the same call, placed after its native call returns.
            GC.KeepAlive(this);
        }

        public void UnlockDocument()
        {
            ExplodedSolidsBrep_UnlockDocument(brep);
            GC.KeepAlive(this);
        }

        public void LockDocument()
        {
            ExplodedSolidsBrep_LockDocument(brep);
            GC.KeepAlive(this);
        }

        public void ExplodeSolid(ObjectId id, double unitMultiplier, string pnpClassName, string pnpClass, int maxNumber, double minArea, ref StringCollection layers, [MarshalAs(UnmanagedType.U1)] bool bMesh, [MarshalAs(UnmanagedType.U1)] bool bIncludeAcadEntities, ref int counter, [MarshalAs(UnmanagedType.U1)] bool isBlock, Vector3d translation)
        {
            // layers and counter go by ref, so the callee may replace the collection or change the
            // count, and the caller sees the new values.
            ExplodedSolidsBrep_ExplodeSolid(brep, id, unitMultiplier, pnpClassName, pnpClass, maxNumber, minArea, ref layers, bMesh, bIncludeAcadEntities, ref counter, isBlock, translation);
            GC.KeepAlive(this);
        }

        public void ConvertFromMgdClass5(ref List<List<StringCollection>> objData)
        {
            ExplodedSolidsBrep_ConvertFromMgdClass5(brep, ref objData);
            GC.KeepAlive(this);
        }

        public Point3d GetCentroid()
        {
            Point3d ret = ExplodedSolidsBrep_GetCentroid(brep);
            GC.KeepAlive(this);
            return ret;
        }

        /// <summary>
        /// Destroys brep and frees its 400-byte block; a second call finds brep null and does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (brep != null)
            {
                ExplodedSolidsBrep_dtor(brep);
                delete((void*)brep, 400ul);
                brep = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(bool) has already released the native block, so no finalization pass is
            // requested for this object.
            GC.SuppressFinalize((object)this);
            GC.KeepAlive(this);
        }
    }
}
