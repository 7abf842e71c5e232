/*
 * Builds a Revit wall from a named custom member when its category is walls, placing it on the
 * level found for its first point and tagging it with the entity's UId and Time. Every other
 * category returns false without creating anything.
 */
using System;
using System.Collections.Generic;
using FenveLor.HelperClasses;
using Autodesk.Revit.DB;
using static System.Net.Mime.MediaTypeNames;
using System.Windows.Media.Media3D;

namespace FenveLor.Models
{
    [Serializable]
    public class LK7CustomMember : CECurve
    {
        /// <summary>
        /// Maps the point to a level record, then looks up the Revit Level with the same name;
        /// returns null when no record matches the point.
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
        public bool Generate()
        {
            if (!Draw)
                return false;

            if (Category == BuiltInCategory.OST_Walls)
            {
                WallType? pWallType = EleType as WallType;
                // Points must hold at least two entries, since this indexing runs outside the try;
                // a zero distance between them skips creation.
                if (Points[0].DistanceTo(Points[1]) > 0)
                {
                    try
                    {
                        XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);
                        XYZ pt2 = new XYZ(Points[1].x, Points[1].y, Points[1].z);
                        Level pLevel = GetLevel(pt1);
                        if (pLevel != null)
                        {
                            Line pLine = Line.CreateBound(pt1, pt2);
                            // Uses the absolute Height, so a negative value still gives a positive
                            // height; the offset is 0, flip is true and the wall is
                            // non-structural. An EleType that is not a WallType, or any Revit
                            // exception, lands in the catch and returns false.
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
            return false;
        }
    }
}
