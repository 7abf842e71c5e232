/*
 * Places an imported member in the Revit document according to its category. Doors and windows
 * become family instances hosted on a wall, walls are drawn between the first two points, and any
 * other family symbol is placed freely at the first point. Before any branch runs, the given color
 * replaces the contents of the shared LINKo7GV color lists. Only a created wall returns true.
 */
using System;
using System.Collections.Generic;
using FenveLor.HelperClasses;
using Autodesk.Revit.DB;

namespace FenveLor.Models
{
    [Serializable]
    public class LK7ImportedMember : CECurve
    {
        /// <summary>
        /// Uses the same point-to-level-record-to-Revit-Level lookup as LK7CustomMember; returns
        /// null when no record matches the point.
        /// </summary>
        Level GetLevel(XYZ pt)
        {
            Level level = null;
            LINKo7Level defaultLevel = null;
            if (GeneralUtils.GetLevelFromPoint(pt, ref defaultLevel))
                GeneralUtils.GetLevelFromName(defaultLevel.Name, ref level);

            return level;
        }
        public string Name { get; set; }
        public List<PointXYZ> Points { get; set; }
        public BuiltInCategory Category { get; set; }
        public double Height { get; set; }
        public string FullPath { get; set; }
        public string HostUId { get; set; }
        /// <summary>
        /// The color parameters hide the inherited Red, Green and Blue, so this method uses only
        /// the values passed in.
        /// </summary>
        public bool Generate(int Red, int Green, int Blue)
        {
            if (!Draw)
                return false;

            // Each shared list is cleared first, so afterwards it holds exactly this one color,
            // whatever earlier calls left in it.
            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();
            LINKo7GV.Reds.Add(Red);
            LINKo7GV.Greens.Add(Green);
            LINKo7GV.Blues.Add(Blue);

            if (Category == BuiltInCategory.OST_Windows || Category == BuiltInCategory.OST_Doors)
            {
                Wall? sketchHost = null;
                // HostUId must not be null. An empty HostUId finds the host wall from the first
                // point, and a non-empty one looks the wall up by UId; with no points, no host is
                // sought.
                if (HostUId.Length == 0 && Points.Count > 0)
                    sketchHost = GeneralUtils.GetWallFromPoint(new XYZ(Points[0].x, Points[0].y, Points[0].z));
                else if (HostUId.Length > 0 && Points.Count > 0)
                    sketchHost = GeneralUtils.GetWallFromUID(HostUId);

                if (sketchHost != null)
                {
                    FamilySymbol? symbol = EleType as FamilySymbol;
                    if (symbol != null)
                    {
                        // A family symbol must be active before instances of it can be placed, so
                        // it is activated only when needed.
                        if (!symbol.IsActive)
                            symbol.Activate();

                        XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);
                        if (sketchHost != null)
                        {
                            // Offset is half the family width; doors also add the first parameter
                            // named Trim Width, compared without regard to case. For example,
                            // width 3 and trim 0.25 give 1.5 + 0.25 = 1.75.
                            double offset = 0.0;

                            Level level = null;
                            LINKo7Level pLevel = null;
                            if (GeneralUtils.GetLevelFromPoint(pt1, ref pLevel))
                            {
                                GeneralUtils.GetLevelFromName(pLevel.Name, ref level);
                                if (level != null)
                                {
                                    if (Category == BuiltInCategory.OST_Windows)
                                    {
                                        offset = symbol.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble() * 0.5;
                                    }
                                    else
                                    {
                                        offset = symbol.get_Parameter(BuiltInParameter.FAMILY_WIDTH_PARAM).AsDouble() * 0.5;

                                        foreach (Parameter pParam in symbol.Parameters)
                                        {
                                            if (pParam.Definition.Name.Equals("Trim Width", StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                double value = pParam.AsDouble();
                                                offset = offset + value;
                                                break;
                                            }
                                        }
                                    }

                                    LocationCurve? pLocationCurve = sketchHost.Location as LocationCurve;
                                    // Placed at the first point on the host wall, at the level
                                    // matching that point, and tagged with UId and Time before any
                                    // move.
                                    FamilyInstance geometryInstance = LINKo7GV.Doc.Create.NewFamilyInstance(pt1, symbol, sketchHost, level, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                                    if (geometryInstance != null)
                                    {
                                        GeneralUtils.AddAutoCADGUID(geometryInstance, UId, Time, LINKo7GV._bFromCommand);
                                        if (pLocationCurve != null)
                                        {
                                            // Only a straight wall location moves the instance;
                                            // other wall curves leave it where it was placed.
                                            if (pLocationCurve.Curve is Line)
                                            {
                                                Line line = pLocationCurve.Curve as Line;
                                                // Shifts the instance along the wall by offset, away
                                                // from the wall end nearer the point. Example: wall
                                                // (0,0,0) to (10,0,0), point at x=8, offset 1.5; end
                                                // 1 is nearer, so the move is (-1.5,0,0) and the
                                                // instance ends at x=6.5.
                                                XYZ translation = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize() * offset;
                                                if (pt1.DistanceTo(line.GetEndPoint(1)) < pt1.DistanceTo(line.GetEndPoint(0)))
                                                    translation = (line.GetEndPoint(0) - line.GetEndPoint(1)).Normalize() * offset;

                                                ElementTransformUtils.MoveElement(LINKo7GV.Doc, geometryInstance.Id, translation);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (Category == BuiltInCategory.OST_Walls)
            {
                WallType? pWallType = EleType as WallType;
                // Here a wall needs Height > 0, so Math.Abs below never changes it; Points must
                // hold two entries.
                if (Points[0].DistanceTo(Points[1]) > 0 && Height > 0)
                {
                    try
                    {
                        XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);
                        XYZ pt2 = new XYZ(Points[1].x, Points[1].y, Points[1].z);
                        Level pLevel = GetLevel(pt1);
                        if (pLevel != null)
                        {
                            Line pLine = Line.CreateBound(pt1, pt2);
                            Wall pWall = Wall.Create(LINKo7GV.Doc, pLine, pWallType.Id, pLevel.Id, Math.Abs(Height), 0, true, false);
                            if (pWall != null)
                            {
                                GeneralUtils.AddAutoCADGUID(pWall, UId, Time, LINKo7GV._bFromCommand);
                                return true;
                            }
                        }
                    }
                    catch (Exception ex) { return false; }
                }
            }
            else
            {
                // Any other category places a non-hosted instance at the first point when EleType
                // is a FamilySymbol; no GUID tag is added.
                if (Points.Count > 0)
                {
                    if (EleType is FamilySymbol)
                    {
                        FamilySymbol? symbol = EleType as FamilySymbol;
                        if (symbol != null)
                        {
                            if (!symbol.IsActive)
                                symbol.Activate();

                            XYZ pInsertPt = new XYZ(Points[0].x, Points[0].y, Points[0].z);

                            LINKo7GV.Doc.Create.NewFamilyInstance(pInsertPt, symbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                        }
                    }
                }
            }
            // Every path other than a created wall reaches this line, including those that placed
            // a door, window or free instance.
            return false;
        }
    }
}
