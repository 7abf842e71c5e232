/*
 * Reads, creates and looks up Revit levels, and wraps a level with its structural plan view and
 * display data. The static GetAlllevels overloads collect Level elements, sort them by elevation
 * and append them to lists the caller supplies. One overload pairs each level with a same-named
 * structural plan, and another also writes the levels to Levels.xml. Creation methods make a level
 * plus a plan view from the first StructuralPlan ViewFamilyType; some open their own transaction
 * and others need the caller's. The SetLevelFromPoint methods find or create a level at a point's
 * Z and store it as the saved state's current level.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using FenveLor.HelperClasses;
using FenveLor.Models;

#endregion
namespace FenveLor.ViewModels
{
    /// <summary>
    /// Instances are data holders, filled by the RevmoLevel-list GetAlllevels overload or by
    /// callers. CreateLevel and CreateLevelNoTrans are instance methods but read no instance state.
    /// </summary>
    public class RevmoLevel
    {
        private ElementId m_RevitLevelId { get; set; }
        private TextNote m_Label { get; set; }
        public ViewPlan _ViewPlan { get; set; }
        private static Guid m_schemaId { get; set; }
        public Level Level { get; set; }
        public string Name { get; set; }
        public double Elevation { get; set; }
        public string ElevationS { get; set; }
        public string ColumnHeightS { get; set; }
        public double Height { get; set; }
        public List<int> LevelElementIds { get; set; }
        public List<int> LevelSlabIds { get; set; }
        public bool Show { get; set; }
        public double ColumnHeight { get; set; }


        #region Class Implementation

        public RevmoLevel()
        {
        }

        /// <summary>
        /// A null document leaves both lists untouched. Otherwise this delegates to the Level-list
        /// GetAlllevels overload with the same arguments.
        /// </summary>
        public static void GetFramelevels
            (Autodesk.Revit.DB.Document doc, ref List<Level> elements, ref List<double> FloorHeights)
        {
            if (doc == null)
                return;
            GetAlllevels(doc, ref elements, ref FloorHeights);
        }

        /// <summary>
        /// Appends rather than replaces, so existing list contents stay and new levels follow in
        /// ascending elevation. Entries in FloorHeights share indexes with the levels added, e.g.
        /// levels at 0, 12 and 24 give FloorHeights 0, 12, 24.
        /// </summary>
        public static void GetAlllevels
            (Document doc, ref List<Level> elements, ref List<double> FloorHeights)
        {
            if (doc == null)
                return;
            var collector = new FilteredElementCollector(doc);
            var Alllevels = collector.OfClass(typeof(Level))
                .ToElements();
            List<Level> levels = new List<Level>();
            foreach (var le in Alllevels)
            {
                if (le is Level le1)
                {
                    // Negative elevations are dropped, so a level at -10 never reaches either
                    // list.
                    if (le1.Elevation < 0)
                        continue;
                    // The name test is case-sensitive: "analytical" in lower case is kept.
                    if (le1.Name.Contains("Analytical"))
                        continue;
                    levels.Add(le1);
                }
            }
            // OrderBy is stable, so levels at equal elevation keep collector order.
            List<Level> levelssort = levels.OrderBy(lev => lev.Elevation)
                .ToList();
            foreach (var le1 in levelssort)
            {
                elements.Add(le1);
                FloorHeights.Add(le1.Elevation);
            }
        }

        /// <summary>
        /// The levels a placement can take, in elevation order: those of the document overload,
        /// with levels below zero kept, so a placement there finds the level an earlier one made.
        /// </summary>
        public static List<Level> GetPlacementLevels(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().Where(l => !l.Name.Contains("Analytical")).OrderBy(l => l.Elevation).ToList();
        }

        /// <summary>
        /// Uses the global LINKo7GV.Doc rather than a passed document. Every level is kept,
        /// including negative and Analytical ones, and their ids are appended in ascending
        /// elevation.
        /// </summary>
        public static void GetAlllevels(ref List<ElementId> elementids)
        {
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            var Alllevels = collector.OfClass(typeof(Level))
                .ToElements();
            List<Level> levels = new List<Level>();
            foreach (var le in Alllevels)
            {
                // OfClass already restricted the collector to Level elements, so this cast does
                // not produce null.
                var le1 = le as Level;
                levels.Add(le1);
            }
            List<Level> levelssort = levels.OrderBy(e => e.Elevation)
                .ToList();
            foreach (var le2 in levelssort)
            {
                elementids.Add(le2.Id);
            }
        }

        /// <summary>
        /// Links each level to the first structural-discipline plan whose name equals the level's
        /// name, ignoring case; the plan's LevelId plays no part in the match. Negative and
        /// Analytical levels are kept here. Any exception is shown as "Error 80", and entries
        /// appended before it remain in the lists.
        /// </summary>
        public static void GetAlllevels
            (Document doc, ref List<RevmoLevel> elements, ref List<double> FloorHeights)
        {
            try
            {
                if (doc == null)
                    return;
                var collector = new FilteredElementCollector(doc);
                var Alllevels = collector.OfClass(typeof(Level))
                    .ToElements();
                var collector1 = new FilteredElementCollector(doc);
                var AllviewPlans = collector1.OfClass(typeof(ViewPlan))
                    .ToElements();
                List<RevmoLevel> levels = new List<RevmoLevel>();
                foreach (var le in Alllevels)
                {
                    if (le is Level le1)
                    {
                        RevmoLevel element = new RevmoLevel();
                        element.Level = le1;
                        ViewPlan viewPlanlev = null;
                        bool bFound = false;
                        foreach (ViewPlan viewPlan in AllviewPlans)
                        {
                            if (viewPlan.Discipline == ViewDiscipline.Structural)
                            {
                                var Levelid = viewPlan.LevelId;
                                if (viewPlan.Name.Equals(le1.Name, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    bFound = true;
                                    viewPlanlev = viewPlan;
                                    break;
                                }
                            }
                        }
                        // With no match, _ViewPlan stays null.
                        if (bFound)
                        {
                            element._ViewPlan = viewPlanlev;
                        }
                        levels.Add(element);
                    }
                }
                List<RevmoLevel> levelssort = levels.OrderBy(lev => lev.Level.Elevation)
                    .ToList();
                foreach (var le1 in levelssort)
                {
                    elements.Add(le1);
                    FloorHeights.Add(le1.Level.Elevation);
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 80: " + ex.Message);
            }
        }

        /// <summary>
        /// Needs an open transaction on LINKo7GV.Doc, since it creates elements without starting
        /// one. It first records CreateLevel as the saved state's transaction name.
        /// </summary>
        public Level CreateLevel
            (double dElev, string sName, double dHeight1, ElementId id)
        {
            Level level = null;
            LINKo7CurrentGlobalVars._savedState.TransName = TransactionNames.CreateLevel;
            level = Level.Create(LINKo7GV.Doc, dElev);
            if (level != null)
            {
                var restypes = from elem in new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(ViewFamilyType))
                               let type = elem as ViewFamilyType
                               where type.ViewFamily == ViewFamily.StructuralPlan
                               select type;
                if (id == null)
                {
                    id = restypes.First()
                        .Id;
                }
                foreach (var rest in restypes)
                {
                    id = rest.Id;
                    break;
                }
                // Each new level gets its own structural plan view.
                ViewPlan vp = ViewPlan.Create(LINKo7GV.Doc, id, level.Id);
                try
                {
                    // An empty sName keeps Revit's default level name. Any exception from the
                    // rename, including a null sName, is swallowed, so the level and view are
                    // still returned.
                    if (sName.Length > 0)
                    {
                        level.Name = sName;
                    }
                }
                catch
                {
                    ;
                }
            }
            return level;
        }

        /// <summary>
        /// Compares pt.Z with each level from the filtered, sorted list within 0.01: a point at Z
        /// 10.004 selects a level at 10.0, but one at 10.02 does not. The match becomes the saved
        /// state's current level. The search runs only with two or more qualifying levels, so a
        /// single one gives false, and so do errors.
        /// </summary>
        public static bool SetLevelFromPointExact(XYZ pt)
        {
            List<Level> levels = new List<Level>();
            List<double> FloorHeights = new List<double>();
            try
            {
                GetAlllevels(LINKo7GV.Doc, ref levels, ref FloorHeights);
                if (levels.Count == 0)
                    return false;
                if (levels.Count > 1)
                {
                    for (int i = 0; i < levels.Count; i++)
                    {
                        Level level1 = levels[i];
                        if (level1.Elevation < 0)
                            continue;
                        if (Math.Abs(level1.Elevation - pt.Z) < 0.01)
                        {
                            LINKo7CurrentGlobalVars._savedState._Level = level1;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Requires the caller's open transaction, because CreateLevel starts none. First() throws
        /// when no StructuralPlan view family type exists; that exception, like any other, becomes
        /// a silent false.
        /// </summary>
        public static bool SetLevelFromPointCreate(XYZ pt)
        {
            try
            {
                var restypes = from elem in new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(ViewFamilyType))
                               let type = elem as ViewFamilyType
                               where type.ViewFamily == ViewFamily.StructuralPlan
                               select type;
                RevmoLevel revelt = new RevmoLevel();
                 Level level = revelt.CreateLevel
                        (pt.Z, "", 10, restypes.First()
                        .Id);
                if (level != null)
                {
                    LINKo7CurrentGlobalVars._savedState._Level = level;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }


        /// <summary>
        /// Wraps the same creation in its own transaction, so it must run while no other
        /// transaction is open. If the transaction fails to start, it returns false.
        /// </summary>
        public static bool SetLevelFromPointCreate1
            (XYZ pt)
        {
            try
            {
                using (Transaction t = new Transaction(LINKo7GV.Doc))
                {
                    if (t.Start("SetLevelFromPointCreate1") == TransactionStatus.Started)
                    {
                        var restypes = from elem in
                                           new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(ViewFamilyType))
                                       let type = elem as ViewFamilyType
                                       where type.ViewFamily == ViewFamily.StructuralPlan
                                       select type;
                        RevmoLevel revelt = new RevmoLevel();
                        Level level = revelt.CreateLevel
                            (pt.Z, "", 10, restypes.First()
                            .Id);
                        if (level != null)
                        {
                            LINKo7CurrentGlobalVars._savedState._Level = level;
                        }
                        t.Commit();
                        if (LINKo7CurrentGlobalVars._savedState._Level != null)
                            return true;
                        else
                            return false;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                // If the exception came after Start, leaving the using block disposes the
                // uncommitted transaction, which rolls it back.
                GeneralUtils.DisplayMessage("Error 81: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match in LINKo7GV.Doc. On a miss, retlevel becomes null and d
        /// keeps its previous value.
        /// </summary>
        public static bool GetLevelByName
            (string sLevelName, ref Level retlevel, ref double d)
        {
            FilteredElementCollector LevelsCol = new FilteredElementCollector(LINKo7GV.Doc);
            ICollection<Element> LevelsIcoll = LevelsCol.OfClass(typeof(Level))
                .ToElements();
            var index1 = from elem in LevelsIcoll
                         let level = elem as Level
                         where level != null && sLevelName == level.Name
                         select level;
            retlevel = index1.FirstOrDefault();
            if (retlevel != null)
                d = retlevel.Elevation;
            return retlevel != null;
        }

        /// <summary>
        /// Walks every non-type element in the document and keeps those whose LevelId equals
        /// levelId. Elements without a level carry InvalidElementId, so they match only if that id
        /// is passed.
        /// </summary>
        public static void GetLevelElements(ref List<Element> retlist, ElementId levelId)
        {
            IEnumerable<Element> linegroupCol = new FilteredElementCollector(LINKo7GV.Doc)
                .WhereElementIsNotElementType();
            foreach (var v in linegroupCol)
            {
                if (v.LevelId == (levelId))
                    retlist.Add(v);
            }
        }

        /// <summary>
        /// Returns the first level the collector yields, or null if there is none. No sort is
        /// applied, so the result is not chosen by elevation.
        /// </summary>
        public static Level GetLevelZero()
        {
            Level level = null;
            FilteredElementCollector Levels = new FilteredElementCollector(LINKo7GV.Doc);
            var allLevels = Levels.OfClass(typeof(Level))
                .ToElements();
            foreach (var item in allLevels)
            {
                level = item as Level;
                break;
            }
            return level;
        }

        XYZ Normal()
        {
            return XYZ.BasisZ;
        }

        /// <summary>
        /// Tries "Level 1" through "Level 999" and returns the first name
        /// GeneralUtils.GetLevelFromName cannot find; with Level 1 and Level 2 taken it gives
        /// "Level 3". If all are taken, "Level 1000" is returned unchecked.
        /// </summary>
        private string GetNextAvailableName()
        {
            for (int i = 1; i < 1000; i++)
            {
                Level level = null;
                string sLevelName = "Level " + i.ToString();
                if (!GeneralUtils.GetLevelFromName(sLevelName, ref level))
                {
                    return sLevelName;
                }
            }
            return "Level 1000";
        }

        /// <summary>
        /// For callers already inside a transaction. It names the level with the next free "Level
        /// n" and adds a plan from the first StructuralPlan type. Any failure returns null, leaving
        /// rollback to the caller's transaction.
        /// </summary>
        public Level CreateLevelNoTrans(double dElev, double dHeight1)
        {
            Level level = null;
            try
            {
                level = Level.Create(LINKo7GV.Doc, dElev);
                level.Name = GetNextAvailableName();

                var restypes = from elem in new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(ViewFamilyType))
                               let type = elem as ViewFamilyType
                               where type.ViewFamily == ViewFamily.StructuralPlan
                               select type;
                ViewPlan vp = ViewPlan.Create(LINKo7GV.Doc, restypes.First()
                    .Id, level.Id);
                return level;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Opens its own "AutoFrameCreation" transaction. On failure it rolls back, shows "Error
        /// 73" and returns null; a transaction that does not start also yields null.
        /// </summary>
        public Level CreateLevel(double dElev, double dHeight1)
        {
            Level level = null;
            using (Transaction trans = new Transaction(LINKo7GV.Doc))
            {
                if (trans.Start("AutoFrameCreation") == TransactionStatus.Started)
                {
                    try
                    {
                        level = Level.Create(LINKo7GV.Doc, dElev);
                        level.Name = GetNextAvailableName();
                        var restypes = from elem in
                                           new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(ViewFamilyType))
                                       let type = elem as ViewFamilyType
                                       where type.ViewFamily == ViewFamily.StructuralPlan
                                       select type;
                        ViewPlan vp = ViewPlan.Create(LINKo7GV.Doc, restypes.First()
                            .Id, level.Id);
                        trans.Commit();
                        return level;
                    }
                    catch (Exception e)
                    {
                        trans.RollBack();
                        GeneralUtils.DisplayMessage("Error 73: " + e.Message);
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// New levels are appended to whatever the list held, then the whole list, old entries
        /// included, is sorted. The caller's reference is replaced with the sorted copy. No
        /// negative or Analytical filtering applies.
        /// </summary>
        public static void GetAlllevels(ref List<Level> elements)
        {
            if (LINKo7GV.Doc == null)
                return;
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            var Alllevels = collector.OfClass(typeof(Level))
                .ToElements();
            foreach (var le in Alllevels)
            {
                if (le is Level le1)
                {
                    elements.Add(le1);
                }
            }
            List<Level> levelssort = elements.OrderBy(e => e.Elevation)
                .ToList();
            elements = levelssort;
            // When connected and the shared folder exists, the sorted levels are also written to
            // Levels.xml there, overwriting any earlier file. Each is stored as a LINKo7Level with
            // its name and elevation.
            if (LINKo7CurrentGlobalVars._savedState.IsConnected &&
                Directory.Exists(LINKo7CurrentGlobalVars._savedState.ActiveSharedFolder))
            {
                string sPathName = LINKo7CurrentGlobalVars._savedState.ActiveSharedFolder + @"\" + "Levels" + ".xml";
                // Create a new XmlSerializer instance with the type of the test class
                int count = 0;
                List<LINKo7Level> LdLevels = new List<LINKo7Level>();
                foreach (Level level in elements)
                {
                    LINKo7Level l1 = new LINKo7Level()
                    {
                        Name = level.Name,
                        Elevation = level.Elevation,
                    };
                    LdLevels.Add(l1);
                    count++;
                }
                System.Xml.Serialization.XmlSerializer SerializerObj =
                    new System.Xml.Serialization.XmlSerializer(LdLevels.GetType());
                // Create a new file stream to write the serialized object to a file
                StreamWriter WriteFileStream = new StreamWriter(sPathName);
                SerializerObj.Serialize
                    (WriteFileStream, LdLevels);
                WriteFileStream.Close();
            }
        }

        #endregion
    }
}
