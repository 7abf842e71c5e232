/*
 * Collects object ids from the active drawing, files them by class-name prefix and builds the
 * "Key=Value" property strings that go into an ExportEntity for Plant objects.
 * GetCurrentDrawingIds gathers ids either from model space or from a user selection. In the
 * model-space modes it expands each top-level block reference through the public
 * GetNestedBlockRef, which records the insert's transform with every definition entity.
 * AddItemizedIds sorts single ids into the Plant, LK7, AST, AutoCAD and AEC collections.
 * SetPlantProperties reads data-link properties and, for some structure classes, curve geometry
 * through a transaction the caller must keep open.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.DataLinks;
using FenveLor.Models;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using FenveLor.HelperClasses;
using Autodesk.AutoCAD.PlottingServices;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Helpers that collect drawing object ids and the property lists used for export.
    /// </summary>
    internal static class ExportUtils
    {
        /// <summary>
        /// Appends "Key=Value" strings to plnt.Properties. Which keys are kept depends on the
        /// object class. Other classes keep a few fixed keys plus any key the user checked in
        /// PropertyList. Empty or blank values are always skipped.
        /// </summary>
        internal static void SetPlantProperties(ObjectId id, DataLinksManager _dlm, ref ExportEntity plnt, Transaction acTrans, List<Topic> PropertyList, double dFact, Entity acEnt)
        {
            // When any of these three tests fails the method returns without touching plnt, so
            // non-Plant hosts and unlinked objects export no properties.
            if (GeneralUtils.IsAcadPlant() && _dlm != null && _dlm.HasLinks(id))
            {
                // Pairs are appended in the order the manager returns them, and list positions
                // matter later, because the member branch below overwrites fixed indexes.
                foreach (var pair1 in _dlm.GetAllProperties(id, true))
                {
                    // The class name is compared exactly and with case, so a class that differs
                    // only in case falls through to the general branch.
                    if (id.ObjectClass.Name.Equals("AcPpDb3dStructureMember"))
                    {
                        // Structure members keep only size, length, the six end coordinates and
                        // the TOS/BOS levels; the TOS/BOS check ignores case.
                        if ((pair1.Key.Equals("Size") || pair1.Key.Equals("Length") || pair1.Key.Equals("Start X") || pair1.Key.Equals("Start Y") || pair1.Key.Equals("Start Z") || pair1.Key.Equals("End X") || pair1.Key.Equals("End Y") || pair1.Key.Equals("End Z") || pair1.Key.ToUpper().Equals("BOS") || pair1.Key.ToUpper().Equals("TOS")) && pair1.Value.Trim().Length > 0)
                        {
                            // The data-link value is stored unscaled here; for members with eight
                            // entries it is replaced by scaled curve geometry further down.
                            var value = pair1.Value;
                            plnt.Properties.Add(pair1.Key + "=" + value);
                        }
                    }
                    else if (id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage") || id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate"))
                    {
                        // These keys are matched with case, unlike the member's TOS/BOS test, so a
                        // "tos" key on a plate is dropped.
                        if ((pair1.Key.Equals("PartSizeLongDesc") || pair1.Key.Equals("COG X") || pair1.Key.Equals("COG X") || pair1.Key.Equals("COG Y") || pair1.Key.Equals("COG Z") || pair1.Key.Equals("TOS") || pair1.Key.Equals("BOS") || pair1.Key.Equals("Materialcode") || pair1.Key.Equals("MaterialStandard")) && pair1.Value.Trim().Length > 0)
                        {
                            plnt.Properties.Add(pair1.Key + "=" + pair1.Value);
                        }
                    }
                    else
                    {
                        // For every other class a blank value excludes the key entirely, including
                        // the fixed keys below and any key checked in PropertyList.
                        if (pair1.Value.Trim().Length > 0)
                        {
                            // The fixed keys are added whether or not they are checked in
                            // PropertyList.
                            if (pair1.Key.Equals("PnPClassName"))
                            {
                                plnt.Properties.Add("PnPClassName=" + pair1.Value);
                            }
                            if (pair1.Key.Equals("SizeRecordId"))
                            {
                                plnt.Properties.Add("SizeRecordId=" + pair1.Value);
                            }
                            // Only this key ignores case, and it is always written with the fixed
                            // spelling, so a source key "partsizelongdesc" is stored as
                            // "PartSizeLongDesc=".
                            if (pair1.Key.Equals("PartSizeLongDesc", StringComparison.OrdinalIgnoreCase))
                            {
                                plnt.Properties.Add("PartSizeLongDesc=" + pair1.Value);
                            }
                            // Checked names must equal the key exactly, with case, to be exported.
                            foreach (var top in PropertyList)
                            {
                                if (top.IsChecked && top.Name.Equals(pair1.Key))
                                {
                                    // The break stops one key from being added twice when
                                    // PropertyList holds a duplicate checked name.
                                    plnt.Properties.Add(pair1.Key + "=" + pair1.Value); break;
                                }
                            }
                        }
                    }
                }
                {
                    // A member with exactly eight entries is taken to be Size, Length and the six
                    // Start/End values in order, so indexes 2 to 7 are overwritten with scaled
                    // curve points. Any other count leaves the properties unscaled.
                    if (id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") && plnt.Properties.Count == 8)
                    {
                        #region SM start,end points

                        {
                            // The object is opened through the caller's transaction, so acTrans
                            // must still be open. Passing true as the last argument lets members
                            // on locked layers open as well.
                            DBObject acEntOb = acTrans.GetObject(id, OpenMode.ForRead, false, true);
                            // A member that is not a Curve keeps the unscaled data-link values at
                            // indexes 2 to 7.
                            if (acEntOb is Curve)
                            {

                                // For each coordinate, the number is formatted as text, passed
                                // through GeneralUtils.Scale, and then stored as "Name=value".
                                Curve cu = acEntOb as Curve;
                                // double.ToString follows the current culture, so the decimal
                                // separator in the text handed to Scale depends on the machine's
                                // regional settings.
                                string str = cu.StartPoint.X.ToString();
                                GeneralUtils.Scale(ref str);
                                // The entry at index 2 is replaced in place. For example, a start
                                // X of 1500 becomes "Start X=" followed by whatever Scale leaves
                                // in str for "1500".
                                plnt.Properties[2] = ("Start X=" + str);
                                str = cu.StartPoint.Y.ToString();
                                GeneralUtils.Scale(ref str);

                                plnt.Properties[3] = ("Start Y=" + str);
                                str = cu.StartPoint.Z.ToString();
                                GeneralUtils.Scale(ref str);

                                plnt.Properties[4] = ("Start Z=" + str);
                                str = cu.EndPoint.X.ToString();
                                GeneralUtils.Scale(ref str);

                                plnt.Properties[5] = ("End X=" + str);
                                str = cu.EndPoint.Y.ToString();
                                GeneralUtils.Scale(ref str);

                                plnt.Properties[6] = ("End Y=" + str);
                                str = cu.EndPoint.Z.ToString();
                                GeneralUtils.Scale(ref str);

                                plnt.Properties[7] = ("End Z=" + str);
                            }
                        }
                        #endregion
                    }
                    else if (id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") || id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder"))
                    {
                        #region SM start,end points
                        {
                            // Railings and ladders append six new entries rather than overwriting
                            // any, so the coordinates follow whatever keys the general branch kept
                            // for them.
                            DBObject acEntOb = acTrans.GetObject(id, OpenMode.ForRead, false, true);
                            // A railing or ladder that is not a Curve gains no coordinate entries
                            // at all.
                            if (acEntOb is Curve)
                            {

                                Curve cu = acEntOb as Curve;
                                string str = cu.StartPoint.X.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("Start X=" + str));
                                str = cu.StartPoint.Y.ToString();
                                GeneralUtils.Scale(ref str);

                                plnt.Properties.Add(("Start Y=" + str));
                                str = cu.StartPoint.Z.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("Start Z=" + str));
                                str = cu.EndPoint.X.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("End X=" + str));
                                str = cu.EndPoint.Y.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("End Y=" + str));
                                str = cu.EndPoint.Z.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("End Z=" + str));
                            }
                        }
                        #endregion
                    }
                    else if (id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage"))
                    {
                        #region SM start,end points
                        {
                            // Anchorages reach this branch after the anchorage/plate filter above,
                            // so these six entries are appended after the filtered keys.
                            DBObject acEntOb = acTrans.GetObject(id, OpenMode.ForRead, false, true);
                            if (acEntOb is Curve)
                            {

                                Curve cu = acEntOb as Curve;
                                // Anchorages export the corners of their bounding box as Start
                                // (minimum) and End (maximum), not the curve's end points.
                                var ext = cu.GeometricExtents;
                                // For example, a body spanning (0,0,0) to (200,100,50) gives Start
                                // 0,0,0 and End 200,100,50 before scaling.
                                string str = ext.MinPoint.X.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("Start X=" + str));
                                str = ext.MinPoint.Y.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("Start Y=" + str));
                                str = ext.MinPoint.Z.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("Start Z=" + str));
                                str = ext.MaxPoint.X.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("End X=" + str));
                                str = ext.MaxPoint.Y.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("End Y=" + str));
                                str = ext.MaxPoint.Z.ToString();
                                GeneralUtils.Scale(ref str);
                                plnt.Properties.Add(("End Z=" + str));
                            }
                        }
                        #endregion
                    }
                }
            }
        }
        private static bool IsValidEntilty(ObjectId id)
        {
            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment") ||
                id.ObjectClass.Name.Equals("AcPpDb3dSupport") ||
                id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset") ||
                id.ObjectClass.Name.Equals("AcPpDb3dPipe") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureMember") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureStair") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder") ||
                id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage") ||
                id.ObjectClass.Name.Equals("AcPpDb3dConnector") ||
                id.ObjectClass.Name.Equals("AcDbSurface") ||
                id.ObjectClass.Name.Equals("AcDbBlockReference") ||
                id.ObjectClass.Name.Equals("AcDb3dSolid") ||
                id.ObjectClass.Name.Equals("AcDbRegion") ||
                id.ObjectClass.Name.Equals("AcDbLine") ||
                id.ObjectClass.Name.Equals("AcDbCircle") ||
                id.ObjectClass.Name.Equals("AcDbArc") ||
                id.ObjectClass.Name.Equals("AcDText") ||
                id.ObjectClass.Name.Equals("AcDMText") ||
                id.ObjectClass.Name.Equals("AcDbEllipse") ||
                id.ObjectClass.Name.Equals("AcDb3dPolyline") ||
                id.ObjectClass.Name.Equals("AcDbPolyline") ||
                id.ObjectClass.Name.Equals("AcDbRegion") ||
                id.ObjectClass.Name.StartsWith("AecsDb") ||
                id.ObjectClass.Name.Equals("AcPpLineSegment") ||
                id.ObjectClass.Name.Equals("AcPpDynamicAsset") ||
                id.ObjectClass.Name.Equals("AcPpDynamicOffPage") ||
                id.ObjectClass.Name.Equals("LK7MemberEntity") ||
                id.ObjectClass.Name.Equals("AcPpAsset") ||
                id.ObjectClass.Name.Equals("PL3Boundary") ||
                id.ObjectClass.Name.Equals("PL3ColumnGrid") ||
                id.ObjectClass.Name.Equals("LK7Dimension") ||
                id.ObjectClass.Name.Equals("LK7CustomMemberEntity") ||
                id.ObjectClass.Name.Equals("LK7ImportedEntity") ||
                id.ObjectClass.Name.Equals("LK7SteelConnectionEntity") ||
                id.ObjectClass.Name.StartsWith("AST") ||
                id.ObjectClass.Name.StartsWith("AecDb"))
                return true;
            return true;
        }

        /// <summary>
        /// Explodes acEnt and recurses into nested block references, so only non-block entities
        /// reach col. Exploded pieces are disposed after use.
        /// </summary>
        private static void GetNestedBlockRef(Entity acEnt, ref ObjectIdCollection col)
        {
            // The exploded pieces are collected in a fresh collection that this method owns. That
            // is why each piece is disposed in the loop below.
            DBObjectCollection acDBObjColl = new DBObjectCollection();
            acEnt.Explode(acDBObjColl);
            foreach (Entity acEntity in acDBObjColl)
            {
                BlockReference acBlkTbl = acEntity as BlockReference;
                if (acBlkTbl != null)
                {
                    // Recursion goes as deep as the blocks are nested, and each level explodes its
                    // own reference.
                    GetNestedBlockRef(acBlkTbl, ref col);
                }
                else
                {
                    col.Add(acEntity.ObjectId);
                }
                // Each piece is disposed after its id has been read or its nested pieces have been
                // handled.
                acEntity.Dispose();
            }
        }

        /// <summary>
        /// Adds every entity in the block's definition with the insert's BlockTransform, so callers
        /// can map definition coordinates into model space. Only one level of nesting is expanded
        /// here.
        /// </summary>
        public static void GetNestedBlockRef(Transaction acTrans, ObjectId id, ref List<SelectedEntity> selEnts)
        {
            // The cast uses as, so id must name a block reference; GetCurrentDrawingIds calls this
            // only after checking for "AcDbBlockReference".
            BlockReference acBlkObj = acTrans.GetObject(id, OpenMode.ForRead, false, true) as BlockReference;
            // The definition record is shared by every insert of the same block. Each insert
            // therefore yields its own set of entries, which differ only in Mat.
            BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkObj.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            foreach (ObjectId obId in acBlkTblRec)
            {
                // A block reference inside the definition is added as a single entry and is not
                // expanded further, so deeper nesting keeps only the outer insert's transform.
                Entity acEnt = (Entity)acTrans.GetObject(obId, OpenMode.ForRead);
                var sel = new SelectedEntity();
                sel.Id = acEnt.ObjectId;
                sel.IsBlock = true;
                // BlockTransform combines the insertion point, rotation and scale. For example,
                // with an unrotated insert at (100,0,0) and scale 1, a definition point (5,5,0)
                // maps to (105,5,0).
                sel.Mat = acBlkObj.BlockTransform;
                selEnts.Add(sel);

            }
        }


        /// <summary>
        /// mode 0 takes all of model space, mode 2 takes only visible entities, and mode 1 prompts
        /// the user for a selection. Block references are expanded only in modes 0 and 2; in mode 1
        /// a selected block stays a single entry. Returns an empty list when the prompt is
        /// cancelled.
        /// </summary>
        public static List<SelectedEntity> GetCurrentDrawingIds(Database acCurDb, Document acDoc, int mode, bool pid)
        {
            // The list exists before any work starts, so modes other than 0, 1 and 2, or a
            // cancelled prompt, return it empty.
            List<SelectedEntity> selEnts = new List<SelectedEntity>();
            // Everything is opened for read and the transaction is never committed; disposing it
            // at the end releases the opened objects.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Get the model space Block Table Record
                PromptSelectionResult acSSPrompt = null;
                // Modes 0 and 2 share one walk over model space; mode 2 adds only the visibility
                // test.
                if (mode == 0 || mode == 2)
                {
                    BlockTable acBlkTbl; acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec; acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId acObjIdTemp in acBlkTblRec)
                    {
                        // Erased ids are skipped before they are opened, because GetObject without
                        // openErased throws on an erased object.
                        if (acObjIdTemp.IsErased || acObjIdTemp.IsEffectivelyErased)
                        {
                            continue;
                        }
                        if (mode == 2)
                        {
                            // Each entity is opened only in mode 2, where its Visible flag is
                            // read; mode 0 never opens non-block entities.
                            var ent = acTrans.GetObject(acObjIdTemp, OpenMode.ForRead) as Entity;
                            if (!ent.Visible)
                                continue;
                        }
                        // Only the exact class name counts as a block; every other class is added
                        // as a plain entry with IsBlock false.
                        if (acObjIdTemp.ObjectClass.Name.Equals("AcDbBlockReference"))
                        {
                            GetNestedBlockRef(acTrans, acObjIdTemp, ref selEnts);
                        }
                        else
                        {
                            var sel = new SelectedEntity();
                            sel.Id = acObjIdTemp;
                            sel.IsBlock = false;
                            selEnts.Add(sel);
                        }

                    }
                }
                if (mode == 1)
                {
                    // A cancelled or empty prompt gives a status other than OK, so the list stays
                    // empty.
                    acSSPrompt = acDoc.Editor.GetSelection();
                    if (acSSPrompt.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject SelObj in acSSPrompt.Value)
                        {

                            // Each selected object has its own try, so a failure on one item skips
                            // that item without ending the loop.
                            try
                            {
                                if (SelObj == null)
                                    continue;
                                if (SelObj.ObjectId.IsErased || SelObj.ObjectId.IsEffectivelyErased)
                                {
                                    continue;
                                }
                                var sel = new SelectedEntity();
                                sel.Id = SelObj.ObjectId;
                                sel.IsBlock = false;
                                selEnts.Add(sel);
                            }
                            catch { }
                        }
                    }
                }
            }
            // Only ids and transform matrices are returned, and they stay usable after the
            // transaction has been disposed.
            return selEnts;
        }

        /// <summary>
        /// Sorts id into one collection by class-name prefix. Classes that match no prefix are
        /// dropped. The "AcPpDb3d" test must come before "AcDb"-style tests so that plant objects
        /// are not filed as AutoCAD objects.
        /// </summary>
        public static void AddItemizedIds(Database db, ObjectId id, ref ObjectIdCollection PlantIds, ref ObjectIdCollection Linko7Ids, ref ObjectIdCollection TALRINOIds, ref ObjectIdCollection AcadIds, ref ObjectIdCollection ADTIds)
        {
            // An erased or null id is rejected here only when it is also not well-behaved; the
            // IsValid and IsResident checks below still apply.
            if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
            {
                if (!id.IsWellBehaved)
                {
                    return;
                }
            }
            // A non-resident id refers to an object not loaded in memory, and such ids are dropped
            // here without being filed.
            if (!id.IsValid || !id.IsResident)
            {
                return;
            }
            // The tests run in order and the first match wins, so each id lands in at most one
            // collection.
            if (id.ObjectClass.Name.StartsWith("AcPpDb3d"))
            {
                PlantIds.Add(id);
            }
            else if (id.ObjectClass.Name.StartsWith("AcDb"))
            {
                // The "AcDb" prefix is case-sensitive; for example, "AcPpAsset" matches neither
                // this nor "AcPpDb3d" and is dropped.
                AcadIds.Add(id);
            }
            else if (id.ObjectClass.Name.StartsWith("LK7"))
            {
                Linko7Ids.Add(id);
            }
            else if (id.ObjectClass.Name.StartsWith("AST"))
            {
                TALRINOIds.Add(id);
            }
            else if (id.ObjectClass.Name.StartsWith("AEC", StringComparison.OrdinalIgnoreCase))
            {
                // This prefix ignores case, so both "AecDb" and "AecsDb" class names are filed
                // here.
                ADTIds.Add(id);
            }

        }
    }
}
