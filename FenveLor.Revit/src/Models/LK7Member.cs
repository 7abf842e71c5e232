/*
 * Turns one imported member record into a Revit element, inside LINKo7GV.Doc, according to its
 * Category. Generate is the only public entry point. It stores the colour it is given in the
 * shared LINKo7GV colour lists and then calls one private builder. Every builder finds a Revit
 * Level from the first entry of Points through GetLevel and returns false if no level is found.
 * Builders that create an element then colour it in the view and tag it through
 * GeneralUtils.AddAutoCADGUID, using UId and Time.
 */
using System;
using System.Collections.Generic;
using FenveLor.HelperClasses;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace FenveLor.Models
{
    /// <summary>
    /// Holds the geometry and type data that a builder reads: Points, Arcs, Lines, Height, Rotation
    /// and the inherited EleType.
    /// </summary>
    [Serializable]
    public class LK7Member : CECurve
    {
        public string Name { get; set; }
        /// <summary>
        /// Points[0] sets the level and location for every builder, and Points[1] ends the line
        /// used by beams, walls and wall foundations.
        /// </summary>
        public List<PointXYZ> Points { get; set; }
        public BuiltInCategory Category { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
        public string FullPath { get; set; }
        public int SpecType { get; set; }
        public int Cardinal { get; set; } = 4;

        public LK7Member()
        {
        }
        
        /// <summary>
        /// Finds the level in two steps: it maps the point to a LINKo7Level, then looks up a Revit
        /// Level by that level's name. It returns null if either lookup fails.
        /// </summary>
        private Level GetLevel(XYZ pt)
        {
            Level LvL = null;
            LINKo7Level levl = null;
            if (GeneralUtils.GetLevelFromPoint(pt, ref levl))
            {
                GeneralUtils.GetLevelFromName(levl.Name, ref LvL);
            }
            return LvL;
        }
        private bool AddFloor(List<Curve> curvestemp, Level lv)
        {
            return false;
        }
        /// <summary>
        /// Builds a floor outline from Arcs and Lines and returns whatever AddFloor returns. An
        /// empty Points list gives false.
        /// </summary>
        private bool CreateFloors()
        {
            if (Points.Count == 0)
                return false;
            XYZ pt = new XYZ(Points[0].x, Points[0].y, Points[0].z);
            Level LvL = GetLevel(pt);
            if (LvL != null)
            {
                CurveArray curveArray = new CurveArray();


                // An arc is skipped if Pt1 is at the same spot as Pt2, or Pt2 at the same spot as
                // Pt3, because Arc.Create needs three distinct points. Line entries are added
                // without such a check.
                foreach (CEArc ceArc in Arcs)
                {
                    if (ceArc.Pt1.DistanceTo(ceArc.Pt2) > 0 && ceArc.Pt2.DistanceTo(ceArc.Pt3) > 0)
                    {
                        Arc arc = Arc.Create(GeneralUtils.LKoConvert(ceArc.Pt1), GeneralUtils.LKoConvert(ceArc.Pt2), GeneralUtils.LKoConvert(ceArc.Pt3));
                        curveArray.Append(arc);
                    }
                }
                foreach (CELine ceLine in Lines)
                {
                    Line line = Line.CreateBound(GeneralUtils.LKoConvert(ceLine.StartPt), GeneralUtils.LKoConvert(ceLine.EndPt));
                    curveArray.Append(line);

                }

                // Arcs go in first and lines after them. SortListOfCurves then reorders the
                // combined list, and curveArray is rebuilt in that sorted order.
                List<Curve> curvestemp = new List<Curve>();
                foreach (Curve c in curveArray)
                {
                    curvestemp.Add(c);
                }

                GeneralUtils.SortListOfCurves(ref curvestemp);
                curveArray.Clear();
                foreach (Curve ctemp in curvestemp)
                {
                    curveArray.Append(ctemp);
                }
                return AddFloor(curvestemp, LvL);

              
            }
            return false;
        }

        /// <summary>
        /// Branches on the runtime type of EleType. A WallFoundationType attaches to an existing
        /// wall, a FloorType goes to the floor path, and a FamilySymbol is placed as a footing at
        /// Points[0].
        /// </summary>
        private bool CreateFoundation()
        {
            StructuralType structuralType = StructuralType.Footing;
            XYZ pt = new XYZ(Points[0].x, Points[0].y, Points[0].z);
            Level LvL = GetLevel(pt);
            if (LvL != null)
            {
                if (EleType is WallFoundationType)
                {
                    if (EleType != null && Points.Count > 1)
                    {
                        XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);
                        XYZ pt2 = new XYZ(Points[1].x, Points[1].y, Points[1].z);
                        // Looks up the wall through the first two points. If no wall is found
                        // there, no foundation is made and the method returns false.
                        Wall wall = GeneralUtils.GetWallFromPoints(pt1, pt2);
                        if (wall != null)
                        {
                            WallFoundation foundationInstance = WallFoundation.Create(LINKo7GV.Doc, EleType.Id, wall.Id);
                            if (foundationInstance != null)
                            {
                                GeneralUtils.ApplyColorInVew(foundationInstance.Id, Red * 255, Green * 255, Blue * 255);
                                GeneralUtils.AddAutoCADGUID(foundationInstance, UId, Time, LINKo7GV._bFromCommand);
                                return true;

                            }

                        }
                    }
                }
                else if (EleType is FloorType)
                {
                    // Whatever CreateFloors returns, this branch falls through to the final return
                    // false.
                    CreateFloors();
                }
                else
                {
                    if (EleType is FamilySymbol fs )
                    {
                        // Revit requires a family symbol to be active before an instance of it is
                        // placed.
                        if (fs.IsActive == false)
                        {
                            fs.Activate();
                        }
                        FamilyInstance FI = LINKo7GV.Doc.Create.NewFamilyInstance(pt, fs, LvL, structuralType);
                        if (FI != null)
                        {
                            foreach (Parameter param in FI.Parameters)
                            {
                                // The parameter is matched by display name, ignoring case under
                                // the current culture. The first match is set to 0, so the footing
                                // sits on its level.
                                if (param.Definition.Name.Equals("Height Offset From Level", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    double column_top_value = param.AsDouble();
                                    param.Set(0);
                                    break;

                                }
                            }
                            // Unlike the other builders, this one passes false instead of
                            // LINKo7GV._bFromCommand and does not apply a view colour.
                            GeneralUtils.AddAutoCADGUID(FI, UId, Time, false);
                            return true;
                        }
                    

                    }
                }
               

            }

            return false;

        }
        /// <summary>
        /// Needs at least two points. It places a framing instance along the line from Points[0] to
        /// Points[1], and any points after the second are ignored.
        /// </summary>
        private bool CreateBeams()
        {
            if (Points.Count > 1)
            {
                StructuralType structuralType = StructuralType.Beam;
                XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);
                XYZ pt2 = new XYZ(Points[1].x, Points[1].y, Points[1].z);
                Level LvL = GetLevel(pt1);
                if (LvL != null)
                {
                    FamilySymbol FS = EleType as FamilySymbol;
                    if (FS.IsActive == false)
                    {
                        FS.Activate();
                    }
                    Line LN = Line.CreateBound(pt1, pt2);

                    FamilyInstance FI = LINKo7GV.Doc.Create.NewFamilyInstance(LN, FS, LvL, structuralType);

                    if (FI != null)
                    {
                        // Each colour component is scaled by 255 before it is applied, so a
                        // component of 1 becomes 255.
                        GeneralUtils.ApplyColorInVew(FI.Id, Red * 255, Green * 255, Blue * 255);
                        GeneralUtils.AddAutoCADGUID(FI, UId, Time, LINKo7GV._bFromCommand);
                        return true;

                    }

                }
            }

            return false;
        }
        /// <summary>
        /// Places a column at Points[0]. It may move the column's base level, then turns the column
        /// about a vertical axis.
        /// </summary>
        private bool CreateColumns()
        {
            FamilySymbol FS = EleType as FamilySymbol;
            if (FS.IsActive == false)
            {
                FS.Activate();
            }
            if (Points.Count == 0)
                return false;

            XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);

            StructuralType structuralType = StructuralType.Column;
            double LevelBaseElevation = 0;
            Level LvL = GetLevel(pt1);
            if (LvL != null)
            {
                Level il = LvL;
                // The base-level change is only considered when the active view has no GenLevel
                // and the found level lies below zero. In that case FindFirstNonZeroLevel replaces
                // il, and its elevation is kept.
                if (LINKo7GV.Doc.ActiveView.GenLevel != null)
                {
                }
                else
                {
                    if (LvL.Elevation < 0)
                    {
                        List<double> additionTotal = new List<double>();
                        GeneralUtils.FindFirstNonZeroLevel(ref il, ref additionTotal);
                        LevelBaseElevation = il.Elevation;
                    }
                }
                

                FamilyInstance FI = LINKo7GV.Doc.Create.NewFamilyInstance(pt1, FS, LvL, structuralType);

                if (FI != null)
                {
                    // FAMILY_BASE_LEVEL_PARAM is changed only when the level that replaced il has
                    // a positive elevation. Otherwise the column stays on LvL.
                    if (LevelBaseElevation > 0)
                    {
                        Parameter param1 = FI.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
                        if (param1 != null && il != null)
                        {
                            param1.Set(il.Id);
                        }
                    }

                    // Rotation is in degrees and is converted to radians: 90 becomes PI/2. Zero or
                    // negative values leave the column unrotated.
                    if (Rotation > 0)
                    {
                        Line axis = Line.CreateUnbound(pt1, new XYZ(0, 0, 1));
                        ElementTransformUtils.RotateElement(LINKo7GV.Doc, FI.Id, axis, Rotation * Math.PI / 180);
                    }

                    GeneralUtils.ApplyColorInVew(FI.Id, Red * 255, Green * 255, Blue * 255);
                    GeneralUtils.AddAutoCADGUID(FI, UId, Time, LINKo7GV._bFromCommand);
                    return true;

                }
            }
            return false;

        }
        /// <summary>
        /// Reads Points[1], so it needs at least two points. Points that coincide are rejected
        /// before Line.CreateBound, which cannot build a zero-length line.
        /// </summary>
        private bool CreateWall()
        {
            WallType wallType = EleType as WallType;
            if (Points[0].DistanceTo(Points[1]) > 0)
            {

                try
                {
                    XYZ pt1 = new XYZ(Points[0].x, Points[0].y, Points[0].z);
                    XYZ pt2 = new XYZ(Points[1].x, Points[1].y, Points[1].z);
                    Level LvL = GetLevel(pt1);
                    if (LvL != null)
                    {
                        Line l = Line.CreateBound(pt1, pt2);
                        // The height is taken as an absolute value, so -10 and 10 give the same
                        // wall. The base offset is 0, flip is true, and the wall is not
                        // structural.
                        Wall wall = Wall.Create(LINKo7GV.Doc, l, wallType.Id,LvL.Id , Math.Abs(Height), 0, true, false);
                        
                        if (wall != null)
                        {
                            GeneralUtils.AddAutoCADGUID(wall, UId, Time, LINKo7GV._bFromCommand);
                            return true;

                        }
                    }
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns false without doing anything when Draw is off. The shared lists LINKo7GV.Reds,
        /// Greens and Blues are cleared first, so after each call they each hold only this call's
        /// colour.
        /// </summary>
        public bool Generate(int Red, int Green, int Blue)
        {
            if (!Draw)
                return false;
            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();
            
            LINKo7GV.Reds.Add(Red);
            LINKo7GV.Greens.Add(Green);
            LINKo7GV.Blues.Add(Blue);
            switch (Category)
            {
                case BuiltInCategory.OST_Walls:
                    return CreateWall();
                case BuiltInCategory.OST_StructuralColumns:
                    return CreateColumns();
                case BuiltInCategory.OST_StructuralFraming:
                    return CreateBeams();
                case BuiltInCategory.OST_StructuralFoundation:

                    return CreateFoundation();
                case BuiltInCategory.OST_Floors:

                    return CreateFloors();

                // Categories without a builder produce false.
                default:
                    break;
            }
            return false;
        }






    }
}
