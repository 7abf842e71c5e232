/*
 * Carries out editing commands on the Revit document held in LINKo7GV.Doc, and takes most of their
 * inputs from the shared state in LINKo7CurrentGlobalVars._savedState: selected objects, colours,
 * offsets, heights, lengths, types and visibility mode. Most public commands open one transaction,
 * apply one kind of change to every selected element and commit; several roll back and show a
 * numbered error message when an exception occurs. The import path walks the saved export list and
 * generates each entity; for member entries it first resolves an element type through
 * GetLoadedSymbol, then LoadSymbol. Auto fit casts rays from a wall or beam through
 * IntersectWithAnyElement and rewrites the shared Pt1, Pt2, curve, WallHeight and WallLength
 * values, which SetAutoFit then writes back to the element. Callers must fill the saved state
 * before calling, because few methods take parameters.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.UI;
using FenveLor.Models;
using FenveLor.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Has no fields of its own. Every command reads and writes the static state in LINKo7GV and
    /// LINKo7CurrentGlobalVars, so results depend on what earlier UI steps stored there.
    /// </summary>
    public static class CommandExecuter
    {
        /// <summary>
        /// Returns the first ElementType, among those GeneralUtils.GetCategoryFamilies collects for
        /// cat, whose Name equals name. On no match, or when no collector is produced, etype keeps
        /// its incoming value and the result is false.
        /// </summary>
        static bool GetLoadedSymbol(BuiltInCategory cat, string name, ref ElementType etype)
        {
            FilteredElementCollector col = null;
            // The helper fills col through ref. If col is still null afterwards the loop is
            // skipped and false is returned.
            GeneralUtils.GetCategoryFamilies(ref col, cat);
            if (col != null)
            {
                foreach (Element e in col)
                {
                    // string.Equals is ordinal and case-sensitive, so a stored name "W10x12" does
                    // not match an element named "w10x12", and the search moves on.
                    if (e is ElementType ec && e.Name.Equals(name))
                    {
                        etype = ec;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Tries to load the symbol name from the family file FullPath into LINKo7GV.Doc. If that
        /// yields no symbol and Properties is not empty, it opens the family file, adds a type
        /// described by Properties, loads the family back into the project and picks the symbol
        /// with the new type name. The result is true whenever etype ends non-null, including when
        /// it was already non-null on entry. Example: ["Type=HEA200", "b=0.65=Length"] creates type
        /// HEA200 and sets parameter b to 0.65 if b is writable.
        /// </summary>
        static bool LoadSymbol(string FullPath, string name, ref ElementType etype, List<string> Properties)
        {


            // With a null or missing path nothing is attempted, and the return value depends only
            // on the etype passed in.
            if (FullPath != null && System.IO.File.Exists(FullPath))
            {
                // Exceptions from the load and from the type-creation path are caught and dropped
                // here, so callers see a failure only as a false return.
                try
                {
                    FamilySymbol symbol = null;
                    using (Transaction trans = new Transaction(LINKo7GV.Doc, "load symbol Family"))
                    {
                        // When this call gives no symbol, symbol stays null and the branch below
                        // builds the type from Properties instead.
                        LINKo7GV.Doc.LoadFamilySymbol(FullPath, name, new FamilyLoadOptions(), out symbol);

                    }
                    if (symbol != null)
                        etype = symbol;
                    else if (Properties.Count > 0)
                    {
                        bool bModified = false;
                        Document doc = null;
                        // The file is opened as a separate document only when its path differs
                        // from the string in LINKo7GV._CurrentOpenDoc. When the two match, doc
                        // stays null, bModified stays false and nothing more is done.
                        if (!LINKo7GV._CurrentOpenDoc.Equals(FullPath))
                        {
                            doc = GeneralUtils.GetExternalDocument(FullPath);
                            bModified = doc != null;
                        }
                        if (doc != null)
                            bModified = true;
                        if (bModified)
                        {
                            try
                            {
                                // name2 keeps the name of the new type so that the matching symbol
                                // can be found after the family is loaded back.
                                string name2 = "";
                                // bModified is reused from here on. It now means that the
                                // transaction adding the type committed.
                                bModified = false;
                                FamilyManager familyManager = doc.FamilyManager;
                                if (familyManager != null)
                                {

                                    using (Transaction t = new Transaction(doc, "Add Type to Family"))
                                    {
                                        // Properties[0] "Type=HEA200" splits into ["Type",
                                        // "HEA200"] and the type is named HEA200. A first entry
                                        // with no '=' gives one part, and the whole type creation
                                        // is skipped.
                                        string[] res = Properties[0].Split('=');
                                        if (res.Length > 1)
                                        {
                                            t.Start();
                                            try
                                            {
                                                name2 = res[1];
                                                // NewType also makes the new type current in the
                                                // family manager, so the Set calls below write the
                                                // values of that type.
                                                FamilyType familyType = familyManager.NewType(res[1]);
                                                if (familyType != null)
                                                {
                                                    // The loop starts at index 1 because index 0 holds
                                                    // only the type name.
                                                    for (int i = 1; i < Properties.Count; i++)
                                                    {
                                                        res = Properties[i].Split('=');
                                                        // Each entry needs at least three '='-separated
                                                        // parts. "b=0.65" has two and is ignored, while
                                                        // "b=0.65=Length" sets b. Only the first two parts
                                                        // feed the value.
                                                        if (res.Length > 2)
                                                        {
                                                            string PropName = res[0];
                                                            string PropValue = res[1];
                                                            string PropType = res[2];
                                                            FamilyParameter fp = familyManager.get_Parameter(PropName);
                                                            // The value is parsed with the current culture and
                                                            // passed unchanged to FamilyManager.Set, which takes
                                                            // Revit internal units, so "0.65" on a length means
                                                            // 0.65 feet. Values that do not parse are skipped
                                                            // without notice.
                                                            if (fp != null && !fp.IsReadOnly && double.TryParse(PropValue, out double d))
                                                                familyManager.Set(fp, d);
                                                        }
                                                    }

                                                }
                                            }
                                            catch (Exception ex) { }
                                            // Commit runs even after the inner catch has swallowed
                                            // an exception, so the new type and any parameters set
                                            // before the failure are kept.
                                            t.Commit();

                                            // Only a Committed status lets the family load back
                                            // into the project. Any other status leaves etype as
                                            // it was.
                                            var status = t.GetStatus();
                                            if (status == TransactionStatus.Committed)
                                                bModified = true;
                                        }
                                    }
                                    if (bModified)
                                    {
                                        // doc.LoadFamily copies the edited family document into
                                        // LINKo7GV.Doc, and LoadOpts answers the overwrite
                                        // questions raised when the family already exists there.
                                        IFamilyLoadOptions FLO = new LoadOpts();

                                        Family mode0001 = doc.LoadFamily(LINKo7GV.Doc, FLO);
                                        if (mode0001 != null)
                                        {
                                            // Only a symbol named exactly name2 is accepted. If
                                            // the loaded family has none, etype keeps its incoming
                                            // value.
                                            ElementId[] ids = mode0001.GetFamilySymbolIds().ToArray();
                                            foreach (ElementId idd in ids)
                                            {
                                                if (mode0001.Document.GetElement(idd) is FamilySymbol fs && fs.Name == name2)
                                                {
                                                    using (SubTransaction t2 = new SubTransaction(LINKo7GV.Doc))
                                                    {
                                                        t2.Start();
                                                        etype = fs;
                                                        t2.Commit();
                                                        break;


                                                    }
                                                }
                                            }
                                        }


                                    }
                                }

                            }
                            catch (Exception ex) { }
                        }
                    }
                }
                catch (Exception ex) { }
            }
            // The result comes from etype alone, not from which path ran, so a type passed in
            // non-null also counts as success.
            return etype != null;
        }
        /// <summary>
        /// Resolves the element type for member entries and stores it in EleType. LK7Member tries
        /// its family file first, then a loaded type matched by category and name, then the file
        /// again. Imported and custom members try the loaded type first and load from the file only
        /// when it is missing. Any other curve kind returns false.
        /// </summary>
        static bool SetCurrentElementTypes(ExportEntity export)
        {

            if (export._Curve is LK7Member LK)
            {
                ElementType etype = null;
                // The file path must be non-empty and exist before the first load is tried.
                // Otherwise the loaded-type lookup below runs next.
                if (LK.FullPath.Length > 0 && System.IO.File.Exists(LK.FullPath) && System.IO.File.Exists(LK.FullPath) && LoadSymbol(LK.FullPath, LK.Name, ref etype, export.Properties))
                {
                    LK.EleType = etype;
                    return true;
                }
                if (GetLoadedSymbol(LK.Category, LK.Name, ref etype))
                {
                    LK.EleType = etype;
                    return true;
                }
                else if (LoadSymbol(LK.FullPath, LK.Name, ref etype, export.Properties))
                {
                    LK.EleType = etype;
                    return true;
                }
            }
            else if (export._Curve is LK7ImportedMember LMI)
            {
                ElementType etype = null;
                // An already loaded type with this category and name wins, and no file is read in
                // that case.
                if (GetLoadedSymbol(LMI.Category, LMI.Name, ref etype))
                {
                    LMI.EleType = etype;
                    return true;
                }
                else if (LoadSymbol(LMI.FullPath, LMI.Name, ref etype, export.Properties))
                {
                    LMI.EleType = etype;
                    return true;
                }

            }
            else if (export._Curve is LK7CustomMember LCM)
            {
                ElementType etype = null;
                if (GetLoadedSymbol(LCM.Category, LCM.Name, ref etype))
                {
                    LCM.EleType = etype;
                    return true;
                }
                else if (LoadSymbol(LCM.FullPath, LCM.Name, ref etype, export.Properties))
                {
                    LCM.EleType = etype;
                    return true;
                }

            }


            // Also returned for curve kinds other than the three member classes, and when none of
            // the lookups produced a type.
            return false;
        }
        #region Create LINKO7 from ACAD
        /// <summary>
        /// Generates Revit elements for every entry of _AllExportEntity inside one transaction
        /// named CreateFromAcad. It dispatches on _ExportedEntityType to the matching Generate call
        /// and reports progress in ProgressBarView.
        /// </summary>
        public static void CreateLINKo7FromAcad()
        {

            // m_bExactPoint holds the last licence check's result (IsTerraine). Without it the
            // mapping dialog opens and nothing is created: no transaction starts.
            if (!LINKo7GV.m_bExactPoint)
            {
                AutoMapperView oView = new AutoMapperView();
                oView.ShowDialog();
            }
            // The mapping dialog may change m_bExactPoint, so the flag is tested again after the
            // dialog closes.
            if (!LINKo7GV.m_bExactPoint) return;

            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                // If Start does not return Started, nothing is generated and the using block
                // simply disposes the transaction.
                TransactionStatus stat = transaction.Start("CreateFromAcad");
                if (stat == TransactionStatus.Started)
                {
                    // Failures raised while generating or committing go to MyPreProcessor.
                    // SetClearAfterRollback(true) removes posted failures if the transaction is
                    // rolled back.
                    FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                    MyPreProcessor oPreProcessor = new MyPreProcessor();

                    failOpt.SetClearAfterRollback(true);
                    failOpt.SetFailuresPreprocessor(oPreProcessor);
                    transaction.SetFailureHandlingOptions(failOpt);
                    // The bar's range is the entity count, and each entity passes 0 or 1 to Update
                    // depending on whether it produced something.
                    using (ProgressBarView oView = new ProgressBarView("Process ...", LINKo7CurrentGlobalVars._savedState._ExportFile._AllExportEntity.Count))
                    {
                        bool bSuccess = true;
                        foreach (ExportEntity export in LINKo7CurrentGlobalVars._savedState._ExportFile._AllExportEntity)
                        {
                            try
                            {
                                // ncnt stays 0 for entity types not listed below, and for members
                                // whose element type could not be resolved, so those advance the
                                // bar by nothing.
                                int ncnt = 0;
                                if (export._ExportedEntityType == ExportedEntityType.Line)
                                {
                                    // The as cast gives null when _Curve is not a CELine. Generate
                                    // then throws, the per-entity catch below swallows it, and
                                    // that entity is skipped.
                                    CELine oLine = export._Curve as CELine;
                                    oLine.Generate();
                                    ncnt++;
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.Arc)
                                {
                                    CEArc oLine = export._Curve as CEArc;
                                    oLine.Generate();
                                    ncnt++;
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.LK7Grid)
                                {
                                    CEGrid oGrd = export._Curve as CEGrid;
                                    oGrd.Generate();
                                    ncnt++;
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.Circle)
                                {
                                    CECircle oGrd = export._Curve as CECircle;
                                    oGrd.Generate();
                                    ncnt++;
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.Ellipse)
                                {
                                    CEEllipse oGrd = export._Curve as CEEllipse;
                                    oGrd.Generate();
                                    ncnt++;
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.Text)
                                {
                                    CEText oGrd = export._Curve as CEText;
                                    oGrd.Generate();
                                    ncnt++;
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.LK7Member)
                                {
                                    LK7Member oGrd = export._Curve as LK7Member;
                                    // A member is generated only when its type resolves. Otherwise
                                    // nothing is created for it and ncnt stays 0.
                                    if (SetCurrentElementTypes(export))
                                    {
                                        // The entity's stored RGB colour is passed on so that the
                                        // generated member is coloured to match.
                                        oGrd.Generate(export._Curve.Red, export._Curve.Green, export._Curve.Blue);
                                        ncnt++;
                                    }

                                }
                                else if (export._ExportedEntityType == ExportedEntityType.LK7ImportedMember)
                                {
                                    if (SetCurrentElementTypes(export))
                                    {
                                        LK7ImportedMember LMI = export._Curve as LK7ImportedMember;
                                        LMI.Generate(export._Curve.Red, export._Curve.Green, export._Curve.Blue);
                                        ncnt++;
                                    }
                                    else
                                    {
                                        // When no type can be resolved, an imported member still
                                        // produces geometry through GenerateGemotry for its
                                        // category, and it is counted.
                                        LK7ImportedMember LMI = export._Curve as LK7ImportedMember;
                                        LMI.GenerateGemotry(LMI.Category);
                                        ncnt++;
                                    }
                                }
                                else if (export._ExportedEntityType == ExportedEntityType.LK7CustomMember)
                                {
                                    // Custom members without a resolved type are skipped without
                                    // any fallback.
                                    if (SetCurrentElementTypes(export))
                                    {
                                        LK7CustomMember LCM = export._Curve as LK7CustomMember;
                                        LCM.Generate();
                                        ncnt++;
                                    }
                                }
                                // A true return from Update clears bSuccess and ends the loop, so
                                // the transaction is never committed. Disposing it then rolls back
                                // every element created so far.
                                if (oView.Update(ncnt))
                                {
                                    bSuccess = false;
                                    break;
                                }
                            }
                            catch (Exception ex) { }
                        }

                        // Entities that threw were skipped one by one, and everything else
                        // generated is committed together.
                        if (bSuccess)
                        {
                            transaction.Commit();
                        }
                    }


                }
            }
        }
        #endregion
        #region ApplyColor / Recolor
        /// <summary>
        /// Applies the saved R, G and B to one element through GeneralUtils.ApplyColorInVew. It
        /// opens no transaction, so any document change needs one already open by the caller.
        /// </summary>
        public static void SetElementColor1(ElementId id)
        {
            GeneralUtils.ApplyColorInVew(id, LINKo7CurrentGlobalVars._savedState.R, LINKo7CurrentGlobalVars._savedState.G, LINKo7CurrentGlobalVars._savedState.B);
        }
        /// <summary>
        /// Recolours every selected element with the saved R, G and B in one AutoColor transaction.
        /// An exception from any element rolls back all of them and shows "Error 47".
        /// </summary>
        public static void ChangeElementColor()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("AutoColor");
                if (stat == TransactionStatus.Started)
                {
                    try
                    {
                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            GeneralUtils.ChangeColorInVew(e.Id, LINKo7CurrentGlobalVars._savedState.R, LINKo7CurrentGlobalVars._savedState.G, LINKo7CurrentGlobalVars._savedState.B);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.RollBack();
                        GeneralUtils.DisplayMessage("Error 47: " + ex.Message);
                    }
                }
            }

        }
        #endregion
        #region Auto Fit
        /// <summary>
        /// Casts a ray from center along rayDirection in the active 3D view. It reports the nearest
        /// face of structural framing, structural columns, columns, floors or stairs. On a hit,
        /// intersection gets the hit point and the result is true; otherwise intersection is left
        /// unchanged.
        /// </summary>
        public static bool IntersectWithAnyElement(XYZ rayDirection, XYZ center, ref XYZ intersection)
        {
            // The exact type comparison accepts only a View3D. In any other view no ray is cast
            // and every auto-fit step leaves its points as they were.
            if (LINKo7GV.Doc.ActiveView.GetType() != typeof(View3D))
                return false;
            List<ElementFilter> filters = new List<ElementFilter>();
            ElementCategoryFilter catFilterFraming = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming);
            filters.Add(catFilterFraming);
            ElementCategoryFilter catFilterStructColumns = new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns);
            filters.Add(catFilterStructColumns);
            ElementCategoryFilter catFilterColumns = new ElementCategoryFilter(BuiltInCategory.OST_Columns);
            filters.Add(catFilterColumns);
            ElementClassFilter classFilter = new ElementClassFilter(typeof(Floor));
            filters.Add(classFilter);
            ElementCategoryFilter catFilterStairs = new ElementCategoryFilter(BuiltInCategory.OST_Stairs);
            filters.Add(catFilterStairs);


            // LogicalOrFilter passes an element that matches any one of the five filters.
            ElementFilter multicategoryFilter = new LogicalOrFilter(filters);
            View3D OurRevit3DView = LINKo7GV.Doc.ActiveView as View3D;

            // Targeting faces gives hit points on element surfaces, not on their location lines.
            ReferenceIntersector occurencesReferenceIntersector = new ReferenceIntersector(multicategoryFilter, FindReferenceTarget.Face, OurRevit3DView);




            // FindNearest returns only the closest hit along the ray, so the first face met stops
            // the wall or beam even if others lie beyond it.
            ReferenceWithContext intersectionPointOccurencesNearest = occurencesReferenceIntersector.FindNearest(center, rayDirection);
            if (intersectionPointOccurencesNearest != null)
            {
                Reference r = intersectionPointOccurencesNearest.GetReference();
                if (r != null)
                {
                    // GlobalPoint is the hit position in model coordinates, which is what the
                    // callers compare with the curve ends.
                    intersection = r.GlobalPoint;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// XYZ cannot be changed in place, so the point is replaced with a copy raised by d.
        /// </summary>
        private static void SetPointZ(ref XYZ pt, double d)
        {
            pt = new XYZ(pt.X, pt.Y, pt.Z + d);
        }
        /// <summary>
        /// Fits the shared _savedState.curve between surrounding elements. A ray cast up from the
        /// curve's middle gives the height, and rays cast from the middle toward each end give new
        /// end points. Results go into Pt1, Pt2, WallLength, curve, WallHeight and h. Only curves
        /// whose two ends lie within 0.01 of the same Z are processed.
        /// </summary>
        public static void SetWallAutoFit(ref double h)
        {

            LINKo7CurrentGlobalVars._savedState.Pt1 = LINKo7CurrentGlobalVars._savedState.curve.GetEndPoint(0);
            LINKo7CurrentGlobalVars._savedState.Pt2 = LINKo7CurrentGlobalVars._savedState.curve.GetEndPoint(1);
            // Example: ends at Z 0 and Z 0.02 differ by 0.02, more than 0.01, so the method
            // returns with only Pt1 and Pt2 updated. h stays at the caller's value and the curve
            // is unchanged.
            if (Math.Abs(LINKo7CurrentGlobalVars._savedState.Pt1.Z - LINKo7CurrentGlobalVars._savedState.Pt2.Z) > 0.01)
                return;
            XYZ MidPt = GeneralUtils.GetMidPoint(LINKo7CurrentGlobalVars._savedState.Pt1,
                LINKo7CurrentGlobalVars._savedState.Pt2);
            if (LINKo7CurrentGlobalVars._savedState.curve.GetType() == typeof(Arc))
            {
                Arc a = LINKo7CurrentGlobalVars._savedState.curve as Arc;

                // An arc's chord midpoint does not lie on the arc, so the point at normalized
                // parameter 0.5 is used instead.
                MidPt = a.Evaluate(0.5, true);
            }

            // The start point is raised by 0.1 internal units, which are feet. The horizontal rays
            // for a line below start from this same raised point.
            SetPointZ(ref MidPt, 0.1);

            XYZ up = new XYZ(0, 0, 1);
            XYZ intersection = null;

            if (IntersectWithAnyElement(up, MidPt, ref intersection))
            {
                // Height is the vertical gap from Pt1 to the hit. With Pt1 at Z 0 and a slab face
                // at Z 10, WallHeight and h become 10. With no hit, h keeps the caller's value.
                LINKo7CurrentGlobalVars._savedState.WallHeight = Math.Abs(LINKo7CurrentGlobalVars._savedState.Pt1.Z - intersection.Z);
                h = LINKo7CurrentGlobalVars._savedState.WallHeight;
            }
            if (LINKo7CurrentGlobalVars._savedState.curve.GetType() == typeof(Line))
            {
                // MidPt minus Pt2 points away from Pt2, toward the Pt1 side. Example: Pt1 (0,0,0),
                // Pt2 (10,0,0), MidPt (5,0,0.1) gives the direction (-1,0,0), and a column face at
                // x = -2 makes Pt1 (-2,0,0.1).
                XYZ pt2 = MidPt - LINKo7CurrentGlobalVars._savedState.Pt2;
                if (IntersectWithAnyElement(pt2.Normalize(), MidPt, ref intersection))
                {
                    LINKo7CurrentGlobalVars._savedState.Pt1 = intersection;
                }
                // This uses the Pt1 just updated. In the example, (5,0,0.1) minus (-2,0,0.1)
                // points along +X, and a face at x = 12 makes Pt2 (12,0,0.1).
                XYZ pt1 = MidPt - LINKo7CurrentGlobalVars._savedState.Pt1;
                if (IntersectWithAnyElement(pt1.Normalize(), MidPt, ref intersection))
                {
                    LINKo7CurrentGlobalVars._savedState.Pt2 = intersection;
                }
                XYZ xp1 = LINKo7CurrentGlobalVars._savedState.Pt1;
                XYZ xp2 = LINKo7CurrentGlobalVars._savedState.Pt2;
                // In the example the new length is 14 and the new middle is (5,0,0.1).
                LINKo7CurrentGlobalVars._savedState.WallLength = LINKo7CurrentGlobalVars._savedState.Pt1.DistanceTo(LINKo7CurrentGlobalVars._savedState.Pt2);
                MidPt = GeneralUtils.GetMidPoint(LINKo7CurrentGlobalVars._savedState.Pt1,
        LINKo7CurrentGlobalVars._savedState.Pt2);
                // Each end is rebuilt as the middle plus half the length along its own direction.
                // For a straight line this gives back the same ends: 5 - 7 = -2 and 5 + 7 = 12.
                xp1 = (LINKo7CurrentGlobalVars._savedState.Pt1 - MidPt).Normalize() * LINKo7CurrentGlobalVars._savedState.WallLength * 0.5;
                xp2 = (LINKo7CurrentGlobalVars._savedState.Pt2 - MidPt).Normalize() * LINKo7CurrentGlobalVars._savedState.WallLength * 0.5;

                LINKo7CurrentGlobalVars._savedState.Pt1 = MidPt + xp1;
                LINKo7CurrentGlobalVars._savedState.Pt2 = MidPt + xp2;

                // Line.CreateBound throws when the two ends nearly coincide. Under SetAutoFit that
                // rolls back the whole batch.
                LINKo7CurrentGlobalVars._savedState.curve = Line.CreateBound(LINKo7CurrentGlobalVars._savedState.Pt1, LINKo7CurrentGlobalVars._savedState.Pt2);
            }
            else if (LINKo7CurrentGlobalVars._savedState.curve.GetType() == typeof(Arc))
            {
                Arc a = LINKo7CurrentGlobalVars._savedState.curve as Arc;

                // The middle is evaluated again here without the 0.1 lift, so the arc's horizontal
                // rays start at the arc's own height.
                MidPt = a.Evaluate(0.5, true);


                // The rays are straight lines from the arc's middle toward the old ends. The stops
                // found are where those straight rays hit, not points along the arc.
                XYZ pt2 = MidPt - LINKo7CurrentGlobalVars._savedState.Pt2;
                if (IntersectWithAnyElement(pt2.Normalize(), MidPt, ref intersection))
                {
                    LINKo7CurrentGlobalVars._savedState.Pt1 = intersection;
                }
                XYZ pt1 = MidPt - LINKo7CurrentGlobalVars._savedState.Pt1;
                if (IntersectWithAnyElement(pt1.Normalize(), MidPt, ref intersection))
                {
                    LINKo7CurrentGlobalVars._savedState.Pt2 = intersection;
                }
                XYZ xp1 = LINKo7CurrentGlobalVars._savedState.Pt1;
                XYZ xp2 = LINKo7CurrentGlobalVars._savedState.Pt2;
                LINKo7CurrentGlobalVars._savedState.WallLength = LINKo7CurrentGlobalVars._savedState.Pt1.DistanceTo(LINKo7CurrentGlobalVars._savedState.Pt2);
                MidPt = GeneralUtils.GetMidPoint(LINKo7CurrentGlobalVars._savedState.Pt1,
        LINKo7CurrentGlobalVars._savedState.Pt2);
                xp1 = (LINKo7CurrentGlobalVars._savedState.Pt1 - MidPt).Normalize() * LINKo7CurrentGlobalVars._savedState.WallLength * 0.5;
                xp2 = (LINKo7CurrentGlobalVars._savedState.Pt2 - MidPt).Normalize() * LINKo7CurrentGlobalVars._savedState.WallLength * 0.5;

                LINKo7CurrentGlobalVars._savedState.Pt1 = MidPt + xp1;
                LINKo7CurrentGlobalVars._savedState.Pt2 = MidPt + xp2;

                // The fitted ends are joined by an arc through the old arc's middle. Arc.Create
                // throws if the ends coincide or lie in line with that point. In SetAutoFit that
                // rolls back the whole batch.
                LINKo7CurrentGlobalVars._savedState.curve = Arc.Create(LINKo7CurrentGlobalVars._savedState.Pt1, LINKo7CurrentGlobalVars._savedState.Pt2, a.Evaluate(0.5, true));

            }
        }
        /// <summary>
        /// Runs auto fit on every selected wall with a line or arc location and on every straight
        /// structural framing member, in one ColumnCreation transaction. Each element's curve is
        /// placed in the shared state, fitted, and written back. An exception from any element
        /// rolls back all of them and shows "Error 50".
        /// </summary>
        public static void SetAutoFit()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("ColumnCreation");
                if (stat == TransactionStatus.Started)
                {
                    try
                    {

                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            // The category id is cast straight to BuiltInCategory. An element
                            // without a category throws here and ends the whole batch.
                            BuiltInCategory oEleCat = (BuiltInCategory)e.Category.Id.Value;
                            if (oEleCat == BuiltInCategory.OST_Walls)
                            {
                                Wall wall = e as Wall;
                                LocationCurve lcurve = wall.Location as LocationCurve;
                                if (lcurve != null)
                                {

                                    Curve curve = lcurve.Curve;
                                    if (curve is Line || curve is Arc)
                                    {
                                        XYZ Pt1 = curve.GetEndPoint(0);
                                        XYZ Pt2 = curve.GetEndPoint(1);
                                        LINKo7CurrentGlobalVars._savedState.StartPt = GeneralUtils.GetMidPoint(Pt1, Pt2);

                                        LINKo7CurrentGlobalVars._savedState.curve = curve;
                                        // d starts at 0, and the d > 0 test below keeps the
                                        // current height when the upward ray hits nothing.
                                        double d = 0;
                                        SetWallAutoFit(ref d);

                                        // Walls whose top is tied to a level have a read-only
                                        // unconnected height, so their height is left as it is.
                                        Parameter p = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                                        if (p != null && d > 0 && !p.IsReadOnly)
                                        {

                                            p.Set(d);

                                        }
                                        // Assigning the fitted curve moves the wall's location
                                        // line, which requires the open transaction.
                                        lcurve.Curve = LINKo7CurrentGlobalVars._savedState.curve;
                                    }

                                }
                            }
                            else if (oEleCat == BuiltInCategory.OST_StructuralFraming)
                            {
                                Element ece = (FamilyInstance)e;
                                LocationCurve lcurve = ece.Location as LocationCurve;

                                if (lcurve != null)
                                {

                                    Curve curve = lcurve.Curve;
                                    // Only straight framing is fitted, while walls also accept
                                    // arcs.
                                    if (curve is Line)
                                    {

                                        XYZ Pt1 = curve.GetEndPoint(0);
                                        XYZ Pt2 = curve.GetEndPoint(1);
                                        LINKo7CurrentGlobalVars._savedState.StartPt = GeneralUtils.GetMidPoint(Pt1, Pt2);

                                        LINKo7CurrentGlobalVars._savedState.curve = curve;
                                        double d = 0;
                                        SetWallAutoFit(ref d);


                                        lcurve.Curve = LINKo7CurrentGlobalVars._savedState.curve;


                                    }
                                }
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.RollBack();
                        GeneralUtils.DisplayMessage("Error 50: " + ex.Message);
                    }
                }
            }
        }
        #endregion
        #region Connect Elements
        /// <summary>
        /// Needs exactly two entries in LINKo7GV.m_SelectedElements. It joins each pair of free
        /// connectors, one from each element, whose origins lie within LINKo7GV.dTol. Connections
        /// are made only when one of the two elements is a Pipe, since locCurve is set only in that
        /// case.
        /// </summary>
        public static void ManualConnection()
        {
            if (LINKo7GV.m_SelectedElements.Count != 2)
                return;
            using (Transaction ts = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = ts.Start("ManualConnect");
                if (stat == TransactionStatus.Started)
                {
                    Element selElement = LINKo7GV.m_SelectedElements[0];
                    Element otherElement = LINKo7GV.m_SelectedElements[1];
                    LocationCurve locCurve = null;
                    XYZ ps = XYZ.Zero;
                    XYZ pe = XYZ.Zero;
                    XYZ pt_center = XYZ.Zero;
                    // The first element is checked for a Pipe first, and the second only if the
                    // first is not. locCurve then marks that a pipe was found.
                    if (selElement is Pipe newPipe)
                    {
                        locCurve = newPipe.Location as LocationCurve;
                        Line line = locCurve.Curve as Line;
                        ps = line.GetEndPoint(0);
                        pe = line.GetEndPoint(1);
                    }
                    else if (otherElement is Pipe newPipe2)
                    {
                        locCurve = newPipe2.Location as LocationCurve;
                        Line line = locCurve.Curve as Line;
                        ps = line.GetEndPoint(0);
                        pe = line.GetEndPoint(1);
                    }

                    if (selElement is FamilyInstance newFaimlyInstance)
                        pt_center = (newFaimlyInstance.Location as LocationPoint).Point;
                    else if (otherElement is FamilyInstance newFaimlyInstance2)
                        pt_center = (newFaimlyInstance2.Location as LocationPoint).Point;
                    // If either element has no connector manager, no connections are made, but the
                    // empty transaction is still committed.
                    ConnectorManager conMan1 = Util.GetConnectorManager(selElement);
                    ConnectorManager conMan2 = Util.GetConnectorManager(otherElement);
                    if (conMan1 != null && conMan2 != null)
                    {

                        foreach (Connector con1 in conMan1.Connectors)
                        {
                            foreach (Connector con2 in conMan2.Connectors)
                            {
                                // Example: with dTol 0.01, origins 0.005 apart are joined and
                                // origins 0.02 apart are not.
                                if (con1.Origin.DistanceTo(con2.Origin) <= LINKo7GV.dTol)
                                {
                                    // IsConnected is read each time, so once con1 is joined it is
                                    // not joined to a second connector later in the inner loop.
                                    if (!con1.IsConnected && !con2.IsConnected && locCurve != null)
                                    {
                                        con1.ConnectTo(con2);
                                    }
                                }
                            }

                        }
                    }
                    ts.Commit();
                }
            }
        }
        /// <summary>
        /// Gathers every connector of the elements returned by Util.GetConnectorElements. Then, for
        /// each selected FamilyInstance, it joins each free connector to the connector that
        /// Util.GetConnectorClosestTo picks from that list, if that one is also free. Selected
        /// pipes are read but not joined.
        /// </summary>
        public static void AutoConnection()
        {
            var col = Util.GetConnectorElements();
            List<Connector> cons = new List<Connector>();

            // The connector list is built once before the transaction. Connection state is read
            // live from each connector, not from this list.
            foreach (Element e in col)
            {
                ConnectorManager conMan = Util.GetConnectorManager(e);
                if (conMan != null)
                {
                    foreach (Connector con in conMan.Connectors)
                    {
                        if (con != null)
                        {
                            cons.Add(con);
                        }
                    }
                }
            }



            using (Transaction ts = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = ts.Start("ManualConnect");
                if (stat == TransactionStatus.Started)
                {
                    foreach (Element selElement in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                    {
                        try
                        {
                            if (selElement is Pipe newPipe)
                            {

                                LocationCurve locCurve = newPipe.Location as LocationCurve;

                                Curve curve = locCurve.Curve;

                                XYZ ps = curve.GetEndPoint(0);
                                XYZ pe = curve.GetEndPoint(1);

                            }
                            else if (selElement is FamilyInstance newFaimlyInstance)
                            {

                                // Only family instances drive the joining, and they are matched
                                // against the shared list built above.
                                ConnectorManager conMan1 = Util.GetConnectorManager(newFaimlyInstance);
                                if (conMan1 != null)
                                {

                                    int sizee = conMan1.Connectors.Size;

                                    foreach (Connector con1 in conMan1.Connectors)
                                    {

                                        if (!con1.IsConnected)
                                        {
                                            Connector found = Util.GetConnectorClosestTo(cons, con1);
                                            if (found != null)
                                            {
                                                try
                                                {
                                                    // Both connectors must be free. A failed ConnectTo
                                                    // is caught for that connector alone, so the
                                                    // remaining connectors are still tried.
                                                    if (!found.IsConnected)
                                                        found.ConnectTo(con1);
                                                }
                                                catch (Exception ex) { }
                                            }
                                        }
                                    }

                                }


                            }

                        }
                        catch (Exception EX) { }
                    }


                    // Commits every connection that succeeded, even if some elements failed.
                    ts.Commit();
                }
            }
        }
        #endregion

        #region Apply Color In Views
        /// <summary>
        /// Colours the nth selected element with Reds[n], Greens[n] and Blues[n], so the three
        /// lists must hold at least one entry per selected element. Too few entries throw, roll
        /// back all changes and show "Error 51". The lists are cleared in both outcomes, so the
        /// next call needs fresh colours.
        /// </summary>
        public static void ApplyColorInVew()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("SetColorInView");
                if (stat == TransactionStatus.Started)
                {
                    try
                    {
                        int nc = 0;
                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            GeneralUtils.ApplyColorInVew(e.Id, LINKo7GV.Reds[nc], LINKo7GV.Greens[nc], LINKo7GV.Blues[nc]);
                            nc++;
                        }
                        transaction.Commit();
                        LINKo7GV.Reds.Clear();
                        LINKo7GV.Greens.Clear();
                        LINKo7GV.Blues.Clear();
                    }
                    catch (Exception ex)
                    {
                        transaction.RollBack();
                        GeneralUtils.DisplayMessage("Error 51: " + ex.Message);
                        LINKo7GV.Reds.Clear();
                        LINKo7GV.Greens.Clear();
                        LINKo7GV.Blues.Clear();
                    }
                }
            }
        }
        #endregion
        #region Translucency
        /// <summary>
        /// Gives every selected element the saved surface transparency in one transaction. Revit
        /// accepts values from 0 to 100; any other value throws, rolls back and shows "Error 52".
        /// </summary>
        public static void SetTranceperancy()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("SetTranceperancy");
                if (stat == TransactionStatus.Started)
                {
                    try
                    {
                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            // A fresh OverrideGraphicSettings replaces the element's whole
                            // override in the view, so a colour override set earlier on that
                            // element is not kept.
                            OverrideGraphicSettings overrideSettings = new OverrideGraphicSettings();
                            overrideSettings.SetSurfaceTransparency(LINKo7CurrentGlobalVars._savedState.Transparency);
                            // The view comes from m_UIApplication's active document, while the
                            // transaction belongs to LINKo7GV.Doc. Both must refer to the same
                            // document for the change to be allowed.
                            LINKo7CurrentGlobalVars.m_UIApplication.ActiveUIDocument.Document.ActiveView.SetElementOverrides(e.Id, overrideSettings);
                        }
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.RollBack();
                        GeneralUtils.DisplayMessage("Error 52: " + ex.Message);
                    }
                }
            }
        }
        #endregion

        #region Delete Element
        /// <summary>
        /// Collects the selected ids before the transaction, then deletes them all in one call.
        /// Doc.Delete also removes elements that depend on them. Nothing is caught, so an exception
        /// escapes, and disposing the uncommitted transaction undoes the deletion.
        /// </summary>
        public static void DeleteSelectedElements()
        {
            var ids = new List<ElementId>();
            foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
            {
                ids.Add(e.Id);
            }
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("DeleteSelectedElements");
                if (stat == TransactionStatus.Started)
                {
                    LINKo7GV.Doc.Delete(ids);
                    transaction.Commit();
                }
            }
        }
        #endregion

        #region Flip Walls
        /// <summary>
        /// Walls switch sides with Flip, and other family instances mirror left and right with
        /// flipHand. Other elements are ignored. There is no catch, so an exception escapes and the
        /// transaction is rolled back when disposed.
        /// </summary>
        public static void FlipWalls()
        {

            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("FlipWalls");
                if (stat == TransactionStatus.Started)
                {
                    foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                    {
                        Wall wall = e as Wall;
                        if (wall != null)
                        {
                            wall.Flip();
                        }
                        else
                        {
                            FamilyInstance instance = e as FamilyInstance;
                            if (instance != null)
                                instance.flipHand();
                        }
                    }

                    transaction.Commit();
                }
            }
        }
        #endregion
        #region ToggleSwitches
        /// <summary>
        /// Collects TextNote elements and toggles the hide state, in the active view, of each one
        /// that carries valid data for the schema whose GUID is SchemaUtils.m_csBasicGUID. Each
        /// note is switched on its own: hidden notes are shown and shown notes are hidden.
        /// </summary>
        static void ToogleGrids()
        {
            FilteredElementCollector col = new FilteredElementCollector(LINKo7GV.Doc);
            var filteredGrids = col.OfClass(typeof(TextNote)).ToElements();

            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("ToggleGrids");
                if (stat == TransactionStatus.Started)
                {
                    foreach (Element e in filteredGrids)
                    {
                        // If the schema is not registered in this session, s is null and no
                        // element changes.
                        Schema s = Schema.Lookup(new Guid(SchemaUtils.m_csBasicGUID));

                        // GetEntity gives an invalid entity for elements with no data under this
                        // schema, so only tagged elements are toggled.
                        if (s != null && e.IsValidObject && e.GetEntity(s).IsValid())
                        {
                            // Elements that cannot be hidden in the view are skipped before
                            // HideElements could throw on them.
                            if (!e.CanBeHidden(LINKo7GV.Doc.ActiveView))
                                continue;
                            IList<ElementId> idsToView = new List<ElementId>();
                            idsToView.Add(e.Id);
                            if (e.IsHidden(LINKo7GV.Doc.ActiveView))
                                LINKo7GV.Doc.ActiveView.UnhideElements(idsToView);
                            else
                                LINKo7GV.Doc.ActiveView.HideElements(idsToView);
                        }
                    }
                    transaction.Commit();
                }
            }
        }
        /// <summary>
        /// Does the same toggle for Floor elements that carry the schema's data. The transaction is
        /// named ToggleGrids.
        /// </summary>
        static void ToogleFloors()
        {
            FilteredElementCollector col = new FilteredElementCollector(LINKo7GV.Doc);
            var filteredFloors = col.OfClass(typeof(Floor)).ToElements();
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("ToggleGrids");
                if (stat == TransactionStatus.Started)
                {
                    foreach (Element e in filteredFloors)
                    {
                        Schema s = Schema.Lookup(new Guid(SchemaUtils.m_csBasicGUID));

                        if (s != null && e.IsValidObject && e.GetEntity(s).IsValid())
                        {
                            if (!e.CanBeHidden(LINKo7GV.Doc.ActiveView))
                                continue;
                            IList<ElementId> idsToView = new List<ElementId>();
                            idsToView.Add(e.Id);
                            if (e.IsHidden(LINKo7GV.Doc.ActiveView))
                                LINKo7GV.Doc.ActiveView.UnhideElements(idsToView);
                            else
                                LINKo7GV.Doc.ActiveView.HideElements(idsToView);
                        }
                    }
                    transaction.Commit();
                }
            }
        }
        #endregion
        #region Display Elements 
        /// <summary>
        /// Uses VisibilityMode as a switch. Mode 4 toggles tagged text notes, mode 5 toggles tagged
        /// floors, mode 3 unhides every element listed by GeneralUtils.GetAllElements, and other
        /// values pass the selected ids to SetVisibilty. That method acts only on 0, 1 and 2.
        /// </summary>
        public static void ViewSelectedElements()
        {
            int nMode = LINKo7CurrentGlobalVars._savedState.VisibilityMode;
            if (nMode == 4)
            {
                ToogleGrids();
                return;
            }
            else if (nMode == 5)
            {
                ToogleFloors();
                return;
            }
            if (LINKo7CurrentGlobalVars._savedState.VisibilityMode == 3)
            {
                using (Transaction transaction = new Transaction(LINKo7GV.Doc))
                {
                    TransactionStatus stat = transaction.Start("MembersVisibility");
                    if (stat == TransactionStatus.Started)
                    {
                        try
                        {
                            ICollection<ElementId> ids2 = new List<ElementId>();
                            GeneralUtils.GetAllElements(ref ids2);
                            LINKo7GV.Doc.ActiveView.UnhideElements(ids2);
                            transaction.Commit();
                        }
                        catch { }
                    }
                }

                return;
            }
            ICollection<ElementId> ids = new List<ElementId>();
            foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
            {
                ids.Add(e.Id);
            }
            // An empty selection ends here, without starting a transaction.
            if (ids.Count > 0)
                SetVisibilty(ids);
        }
        #endregion
        #region Element Updating
        /// <summary>
        /// Applies the saved _ElementModifyMode to every selected element in one UpdateElement
        /// transaction: offset, height, angle, length or Z justification. An exception from any
        /// element rolls back all of them and shows "Error 53".
        /// </summary>
        public static void UpdateElement()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("UpdateElement");
                if (stat == TransactionStatus.Started)
                {
                    try
                    {
                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.XOffset ||
                                LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.YOffset ||
                                LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.ZOffset)
                            {
                                UpdateOffsets(e);
                            }
                            else if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.Height)
                            {
                                UpdateHeight(e);
                            }
                            else if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.Angle)
                            {
                                UpdateAngle(e);
                            }
                            else if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.Length)
                            {
                                UpdateLength(e);
                            }

                            // This test sits outside the if/else chain above. Because
                            // ZJustification matches none of the earlier modes, it still runs only
                            // on its own.
                            if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.ZJustification)
                                UpdateZJustification(e);

                        }
                        transaction.Commit();


                    }
                    catch (Exception ex)
                    {
                        transaction.RollBack();
                        GeneralUtils.DisplayMessage("Error 53: " + ex.Message);


                    }
                }
            }
        }
        /// <summary>
        /// Writes the saved ZJustify into STRUCTURAL_FRAMING_CUT_PLANE_OFFSET. Elements without
        /// that parameter, or with it read-only, are left unchanged.
        /// </summary>
        static void UpdateZJustification(Element e)
        {
            Parameter ZJ = e.get_Parameter(BuiltInParameter.STRUCTURAL_FRAMING_CUT_PLANE_OFFSET);
            if (ZJ != null && !ZJ.IsReadOnly)
            {
                ZJ.Set(LINKo7CurrentGlobalVars._savedState.ZJustify);
            }
        }

        /// <summary>
        /// X and Y offsets move the element by that amount along model X or Y, so calling twice
        /// with XOffset 2 moves it 4. The Z offset is written as an absolute value when
        /// SLAB_BOTTOM_OFFSET is present and writable. Otherwise the element is moved up by z,
        /// which adds on each call.
        /// </summary>
        static void UpdateOffsets(Element e)
        {
            double x = 0;
            double y = 0;
            double z = 0;
            x = LINKo7CurrentGlobalVars._savedState.XOffset;
            y = LINKo7CurrentGlobalVars._savedState.YOffset;
            z = LINKo7CurrentGlobalVars._savedState.ZOffset;


            if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.XOffset)
                ElementTransformUtils.MoveElement(LINKo7GV.Doc, e.Id, new XYZ(x, 0, 0));
            else if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.YOffset)
                ElementTransformUtils.MoveElement(LINKo7GV.Doc, e.Id, new XYZ(0, y, 0));
            else if (LINKo7CurrentGlobalVars._savedState._ElementModifyMode == ElementModifyMode.ZOffset)
            {
                Parameter pZoffset = e.get_Parameter(BuiltInParameter.SLAB_BOTTOM_OFFSET);
                if (pZoffset != null && !pZoffset.IsReadOnly)
                    pZoffset.Set(z);
                else if (e is Floor)
                {
                    Floor floor = e as Floor;
                    ElementTransformUtils.MoveElement(LINKo7GV.Doc, floor.Id, new XYZ(0, 0, z));
                }
                else
                    ElementTransformUtils.MoveElement(LINKo7GV.Doc, e.Id, new XYZ(0, 0, z));
            }

        }
        /// <summary>
        /// Walls get WallHeight as their unconnected height when that parameter is writable.
        /// Structural framing gets a new end level offset, as described below. Other categories are
        /// unchanged.
        /// </summary>
        static void UpdateHeight(Element e)
        {
            if (e.Category.Id.Value == (long)BuiltInCategory.OST_Walls)
            {
                Parameter p = e.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM);
                if (p != null && !p.IsReadOnly)
                {
                    double d = LINKo7CurrentGlobalVars._savedState.WallHeight;

                    p.Set(d);
                }
            }
            else if (e.Category.Id.Value == (long)BuiltInCategory.OST_StructuralFraming)
            {
                Parameter pt = e.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_PARAM);
                Parameter ptv = e.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM);
                Parameter pb = e.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_PARAM);
                Parameter pbv = e.get_Parameter(BuiltInParameter.STRUCTURAL_BEAM_END_LEVEL_OFFSET_PARAM);
                // All four parameters must exist, and both ids must resolve to levels, before
                // anything is written.
                if (pt != null && pb != null && ptv != null && pbv != null)

                {
                    var ElementTopLevel = pt.AsElementId();
                    var ElementBaseLevel = pb.AsElementId();



                    Level TopLevel = LINKo7GV.Doc.GetElement(ElementTopLevel) as Level;

                    Level BaseLevel = LINKo7GV.Doc.GetElement(ElementBaseLevel) as Level;
                    if (TopLevel != null && BaseLevel != null)
                    {
                        double dbase = BaseLevel.Elevation;
                        double dtop = TopLevel.Elevation;
                        double dbase_offset = pbv.AsDouble();
                        double dtop_offset = ptv.AsDouble();
                        // The current span is built from absolute elevations and offsets, then the
                        // new offset is WallHeight minus it. A beam's top and base are both its
                        // reference level and end offset, so the span is 0 and the end offset
                        // takes WallHeight: reference level 10 and WallHeight 12 store 12.
                        double original = Math.Abs(Math.Abs(dtop) + Math.Abs(dtop_offset) - (Math.Abs(dbase) + Math.Abs(dbase_offset)));
                        double height = LINKo7CurrentGlobalVars._savedState.WallHeight - original;

                        if (!pbv.IsReadOnly)
                            pbv.Set(height);
                    }
                }
            }

        }
        /// <summary>
        /// m_dRotationAngle is the target plan angle in degrees. Framing and generic models with a
        /// point location are rotated by the difference from their current rotation, about a
        /// vertical axis through their point. Example: current rotation 0.5236 rad is 30 degrees,
        /// target 90, so they turn 60 degrees, which is 1.0472 rad.
        /// </summary>
        static void UpdateAngle(Element e)
        {
            BuiltInCategory oEleCat = (BuiltInCategory)e.Category.Id.Value;

            if (oEleCat == BuiltInCategory.OST_StructuralFraming || oEleCat == BuiltInCategory.OST_GenericModel)
            {
                LocationPoint oLoc = e.Location as LocationPoint;
                if (oLoc != null)
                {
                    double d = LINKo7CurrentGlobalVars._savedState.m_dRotationAngle - oLoc.Rotation * 180 / Math.PI;
                    LINKo7CurrentGlobalVars._savedState.Pt1 = oLoc.Point;
                    // The axis only needs a vertical direction and a length above Revit's
                    // short-curve limit, so a 10-unit rise above the point is enough.
                    XYZ pt2 = new XYZ(LINKo7CurrentGlobalVars._savedState.Pt1.X, LINKo7CurrentGlobalVars._savedState.Pt1.Y, LINKo7CurrentGlobalVars._savedState.Pt1.Z + 10);

                    Line axis = Line.CreateBound(LINKo7CurrentGlobalVars._savedState.Pt1, pt2);
                    ElementTransformUtils.RotateElement(LINKo7GV.Doc, e.Id, axis, d * Math.PI / 180d);
                }

            }
            else
            {
                Parameter pt = e.get_Parameter(BuiltInParameter.ROTATION_ANGLE);
                if (pt != null && !pt.IsReadOnly)
                {
                    // Other elements have ROTATION_ANGLE set directly. The degrees are converted
                    // to radians, so 90 becomes 1.5708.
                    pt.Set(LINKo7CurrentGlobalVars._savedState.m_dRotationAngle * Math.PI / 180d);
                }
            }






        }
        /// <summary>
        /// Walls and framing with a straight location keep their middle and direction and take
        /// WallLength as their new length. Example: (0,0,0) to (10,0,0) with WallLength 6 becomes
        /// (2,0,0) to (8,0,0). Other categories have ROTATION_ANGLE set from m_dRotationAngle,
        /// converted from degrees to radians.
        /// </summary>
        static void UpdateLength(Element e)
        {
            BuiltInCategory oEleCat = (BuiltInCategory)e.Category.Id.Value;
            if (oEleCat == BuiltInCategory.OST_Walls || oEleCat == BuiltInCategory.OST_StructuralFraming)
            {

                LocationCurve lcurve = e.Location as LocationCurve;

                if (lcurve != null)
                {

                    Curve curve = lcurve.Curve;
                    if (curve is Line)
                    {

                        XYZ Pt1 = curve.GetEndPoint(0);
                        XYZ Pt2 = curve.GetEndPoint(1);
                        XYZ MidPt = GeneralUtils.GetMidPoint(Pt1, Pt2);
                        // pp1 points from the middle to the start and is half the new length long.
                        // The new end mirrors it, so the middle stays fixed. A WallLength of 0
                        // makes CreateBound throw, which rolls back the whole update.
                        XYZ pp1 = (Pt1 - MidPt).Normalize() * LINKo7CurrentGlobalVars._savedState.WallLength * 0.5;

                        Pt1 = MidPt + pp1;
                        Pt2 = MidPt - pp1;

                        Line line = Line.CreateBound(Pt1, Pt2);

                        lcurve.Curve = line;

                    }
                }
            }
            else
            {
                Parameter pt = e.get_Parameter(BuiltInParameter.ROTATION_ANGLE);
                if (pt != null && !pt.IsReadOnly)
                {
                    pt.Set(LINKo7CurrentGlobalVars._savedState.m_dRotationAngle * Math.PI / 180d);
                }
            }
        }
        #endregion 

        #region Element Replacements
        /// <summary>
        /// Changes the type of each selected element according to its class, using the matching
        /// saved type. A null saved type leaves that class unchanged. Pipes also get
        /// LINKo7GV.currrentPipeSize as their Diameter. Nothing outside the diameter step is
        /// caught, so an exception escapes and the transaction is rolled back when disposed.
        /// </summary>
        public static void ReplaceSelectedElements()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("ReplaceSelectedElements");
                if (stat == TransactionStatus.Started)
                {
                    foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                    {
                        // The checks run in order, and each element takes only the first branch
                        // its class matches.
                        if (e is Wall)
                        {
                            Wall wall = (Wall)e;
                            if (LINKo7CurrentGlobalVars._savedState.wallType != null)
                                wall.WallType = LINKo7CurrentGlobalVars._savedState.wallType;
                        }
                        else if (e is FamilyInstance)
                        {
                            FamilyInstance instance = (FamilyInstance)e;
                            if (LINKo7CurrentGlobalVars._savedState.familyType != null)
                                instance.Symbol = LINKo7CurrentGlobalVars._savedState.familyType;
                        }
                        else if (e is Floor)
                        {
                            Floor floor = (Floor)e;
                            if (LINKo7CurrentGlobalVars._savedState.floorType != null)
                                floor.FloorType = LINKo7CurrentGlobalVars._savedState.floorType;
                        }
                        else if (e is StructuralConnectionHandler)
                        {
                            StructuralConnectionHandler cp = (StructuralConnectionHandler)e;
                            if (LINKo7CurrentGlobalVars._savedState.connectionType != null)
                                cp.ChangeTypeId(LINKo7CurrentGlobalVars._savedState.connectionType.Id);
                        }
                        else if (e is Rebar)
                        {
                            Rebar oRebar = (Rebar)e;
                            if (LINKo7CurrentGlobalVars._savedState.rebarBarType != null)
                                oRebar.ChangeTypeId(LINKo7CurrentGlobalVars._savedState.rebarBarType.Id);
                        }
                        else if (e is Pipe)
                        {
                            Pipe pipe = e as Pipe;

                            if (LINKo7CurrentGlobalVars._savedState._PipeType != null)
                            {
                                pipe.ChangeTypeId(LINKo7CurrentGlobalVars._savedState._PipeType.Id);
                                // The parameter is found by its name "Diameter". If it is absent
                                // or read-only, the size is not set, and a failed Set is ignored
                                // while the type change is kept.
                                Parameter pDiam = pipe.LookupParameter("Diameter");
                                if (pDiam != null && !pDiam.IsReadOnly)
                                {
                                    try
                                    {
                                        pDiam.Set(LINKo7GV.currrentPipeSize);
                                    }
                                    catch { }
                                }
                            }

                        }
                    }
                    transaction.Commit();
                }
            }
        }
        #endregion

        #region Visibility Mode
        /// <summary>
        /// Mode 0 isolates the given ids: it hides every element listed by
        /// GeneralUtils.GetAllElements, then unhides the ids. Mode 1 hides the ids and mode 2
        /// unhides them. HideElements throws when any id cannot be hidden in the view; the whole
        /// change then rolls back and "Error 54" is shown.
        /// </summary>
        private static void SetVisibilty(ICollection<ElementId> ids)
        {
            int nMode = LINKo7CurrentGlobalVars._savedState.VisibilityMode;
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                TransactionStatus stat = transaction.Start("MembersVisibility");
                if (stat == TransactionStatus.Started)
                {
                    try
                    {
                        if (nMode == 0)
                        {
                            ICollection<ElementId> ids2 = new List<ElementId>();
                            GeneralUtils.GetAllElements(ref ids2);
                            LINKo7GV.Doc.ActiveView.HideElements(ids2);
                            LINKo7GV.Doc.ActiveView.UnhideElements(ids);
                        }
                        else if (nMode == 1)
                        {
                            LINKo7GV.Doc.ActiveView.HideElements(ids);
                        }
                        else if (nMode == 2)
                        {
                            LINKo7GV.Doc.ActiveView.UnhideElements(ids);
                        }
                        // For a mode other than 0, 1 or 2, an empty transaction is committed and
                        // nothing changes.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        transaction.RollBack();
                        GeneralUtils.DisplayMessage("Error 54: " + ex.Message);
                    }
                }
            }
        }
        #endregion
    }
}
