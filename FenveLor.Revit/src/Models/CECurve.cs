/*
 * Defines serializable drawing entities derived from CECurve that hold coordinates and a color,
 * and that can build Revit elements from them. Line, grid, arc, circle, ellipse and text entities
 * follow one Generate pattern: return false when Draw is off, scale their points with
 * GeneralUtils.ScalePoint, convert them with LKoConvert, and pass them to a new ElementCreator
 * built from the entity's UId, Time and color. Grid, arc, circle, ellipse and text also swap a
 * pure white color for green first. Radius helpers multiply by UnitMultiplier from
 * LINKo7CurrentGlobalVars._savedState, so their results depend on that shared state being set.
 * Frame2D turns lists of two or three points into lines and arcs and generates each in turn.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    /// <summary>
    /// Holds two endpoints only; its constructor does not set Draw, and it defines no Generate
    /// method.
    /// </summary>
    [Serializable]
    public class CEDim : CECurve
    {
        public CEDim()
        {
        }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }

    [Serializable]
    public class CELine : CECurve
    {

        /// <summary>
        /// Draw starts true, so Generate builds the line unless a caller clears it.
        /// </summary>
        public CELine()
        {
            Draw = true;
        }

        /// <summary>
        /// Stores the endpoints and sets Normal to the vector from pt1 to pt2; for example, (1,2,0)
        /// to (4,6,0) gives (3,4,0). This constructor does not set Draw.
        /// </summary>
        public CELine(PointXYZ pt1, PointXYZ pt2)
        {
            StartPt = pt1;
            EndPt = pt2;
            Normal = new VectorXYZ(pt2.x - pt1.x, pt2.y - pt1.y, pt2.z - pt1.z);
        }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }

        /// <summary>
        /// Measures the distance between fresh PointXYZ copies after scaling them, so StartPt and
        /// EndPt keep their stored values and the result is in scaled units.
        /// </summary>
        public double Length()
        {
            PointXYZ pt1 = new PointXYZ(StartPt.x, StartPt.y, StartPt.z);
            PointXYZ pt2 = new PointXYZ(EndPt.x, EndPt.y, EndPt.z);

            GeneralUtils.ScalePoint(ref pt1);
            GeneralUtils.ScalePoint(ref pt2);

            XYZ p1 = new XYZ(pt1.x, pt1.y, pt1.z);
            XYZ p2 = new XYZ(pt2.x, pt2.y, pt2.z);

            return p1.DistanceTo(p2);
        }

        public bool Generate()
        {
            if (!Draw)
                return false;

            // ScalePoint scales copies, so StartPt and EndPt keep the file's values and a second
            // call (a Sync) scales them once, not twice.
            PointXYZ pt1 = StartPt;
            PointXYZ pt2 = EndPt;

            GeneralUtils.ScalePoint(ref pt1);
            GeneralUtils.ScalePoint(ref pt2);

            // Normal is reset to the Z axis here, so the direction vector set by the two-point
            // constructor never reaches CreateLine.
            Normal = new VectorXYZ(0, 0, 1);

            // The color goes both into the creator and again into CreateLine; unlike the other
            // entities, a white line is not swapped for green.
            ElementCreator creator = new ElementCreator(UId, Time, Red, Green, Blue);
            bool lineCreated = creator.CreateLine(GeneralUtils.LKoConvert(pt1), GeneralUtils.LKoConvert(pt2), GeneralUtils.LKoConvert(Normal), Red, Green, Blue);
            return lineCreated;
        }

        /// <summary>
        /// True only when the scaled length is positive, so coincident endpoints give 0 and fail.
        /// </summary>
        public bool IsValid()
        {
            if (Length() > 0)
                return true;
            else
                return false;
        }
    }

    [Serializable]
    public class CEGrid : CECurve
    {
        public CEGrid()
        {
            Draw = true;
        }
        /// <summary>
        /// Computes the same scaled endpoint distance as CELine.Length and leaves StartPt and EndPt
        /// unchanged.
        /// </summary>
        public double Length()
        {
            PointXYZ pt1 = new PointXYZ(StartPt.x, StartPt.y, StartPt.z);
            PointXYZ pt2 = new PointXYZ(EndPt.x, EndPt.y, EndPt.z);

            GeneralUtils.ScalePoint(ref pt1);
            GeneralUtils.ScalePoint(ref pt2);

            XYZ p1 = new XYZ(pt1.x, pt1.y, pt1.z);
            XYZ p2 = new XYZ(pt2.x, pt2.y, pt2.z);

            return p1.DistanceTo(p2);
        }

        public bool Generate()
        {
            if (!Draw)
                return false;

            // Pure white (255,255,255) is replaced by green (0,255,0) on the entity itself, so the
            // stored color stays green after this call. A near-white color such as (255,255,254)
            // passes through unchanged.
            if (Red == 255 && Green == 255 && Blue == 255)
            {
                Red = 0;
                Green = 255;
                Blue = 0;
            }

            // Scaled copies, as in CELine.Generate.
            PointXYZ pt1 = StartPt;
            PointXYZ pt2 = EndPt;

            GeneralUtils.ScalePoint(ref pt1);
            GeneralUtils.ScalePoint(ref pt2);

            ElementCreator creator = new ElementCreator(UId, Time, Red, Green, Blue);
            // Unlike CELine, Normal is passed as stored, and Bubble goes to CreateGrid unchanged.
            bool lineCreated = creator.CreateGrid(GeneralUtils.LKoConvert(pt1), GeneralUtils.LKoConvert(pt2), GeneralUtils.LKoConvert(Normal), Bubble);
            return lineCreated;
        }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string Bubble { get; set; }
    }
    [Serializable]
    public class CEArc : CECurve
    {

        public CEArc()
        {
            Draw = true;
        }

        /// <summary>
        /// Stores the three points without setting Draw or Normal, although Generate later reads
        /// both.
        /// </summary>
        public CEArc(PointXYZ pt1, PointXYZ pt2, PointXYZ pt3)
        {
            Pt1 = pt1;
            Pt2 = pt2;
            Pt3 = pt3;
        }
        /// <summary>
        /// Radius() neither reads nor writes this property.
        /// </summary>
        public double CalculatedRadius { get; set; }
        /// <summary>
        /// Builds a Revit Arc from the unscaled points and multiplies its radius by UnitMultiplier;
        /// for example, radius 2 with multiplier 12 gives 24. The CELine lengths first screen out
        /// coincident neighbouring points. If that check fails or Arc.Create throws, the exception
        /// is swallowed and 0 is returned.
        /// </summary>
        public double Radius()
        {
            CELine line1 = new CELine(Pt1, Pt2);
            CELine line2 = new CELine(Pt2, Pt3);
            if (line1.Length() > 0 && line2.Length() > 0)
            {
                try
                {
                    Autodesk.Revit.DB.Arc arc1 = Arc.Create(GeneralUtils.LKoConvert(Pt1), GeneralUtils.LKoConvert(Pt2), GeneralUtils.LKoConvert(Pt3));
                    return arc1.Radius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier;
                }
                catch { }
            }
            return 0;
        }
        public PointXYZ Pt1 { get; set; }
        public PointXYZ Pt2 { get; set; }
        public PointXYZ Pt3 { get; set; }
        /// <summary>
        /// Scales fresh copies of the three points, fits a Revit Arc through them and returns its
        /// center in those scaled coordinates. Coincident neighbouring points or an exception from
        /// Arc.Create make it return the origin (0,0,0).
        /// </summary>
        public PointXYZ Center()
        {
            PointXYZ ptT1 = new PointXYZ(Pt1.x, Pt1.y, Pt1.z);
            PointXYZ ptT2 = new PointXYZ(Pt2.x, Pt2.y, Pt2.z);
            PointXYZ ptT3 = new PointXYZ(Pt3.x, Pt3.y, Pt3.z);

            GeneralUtils.ScalePoint(ref ptT1);
            GeneralUtils.ScalePoint(ref ptT2);
            GeneralUtils.ScalePoint(ref ptT3);

            if (ptT1.DistanceTo(ptT2) > 0 && ptT2.DistanceTo(ptT3) > 0)
            {
                try
                {
                    Autodesk.Revit.DB.Arc arc1 = Arc.Create(GeneralUtils.LKoConvert(ptT1), GeneralUtils.LKoConvert(ptT2), GeneralUtils.LKoConvert(ptT3));
                    return new PointXYZ(arc1.Center.X, arc1.Center.Y, arc1.Center.Z);
                }
                catch { }
            }
            return new PointXYZ(0, 0, 0);
        }

        public bool Generate()
        {
            if (!Draw)
                return false;

            if (Red == 255 && Green == 255 && Blue == 255)
            {
                Red = 0;
                Green = 255;
                Blue = 0;
            }

            PointXYZ pt1 = Pt1;
            PointXYZ pt2 = Pt2;
            PointXYZ pt3 = Pt3;

            GeneralUtils.ScalePoint(ref pt1);
            GeneralUtils.ScalePoint(ref pt2);
            GeneralUtils.ScalePoint(ref pt3);

            ElementCreator creator = new ElementCreator(UId, Time, Red, Green, Blue);
            // Normal is passed as stored; the three-point constructor does not set it.
            bool arcCreated = creator.CreateArc(GeneralUtils.LKoConvert(pt1), GeneralUtils.LKoConvert(pt2), GeneralUtils.LKoConvert(pt3), GeneralUtils.LKoConvert(Normal));
            return arcCreated;
        }

        /// <summary>
        /// Valid exactly when Radius() is positive, so every case in which Radius falls back to 0
        /// is rejected.
        /// </summary>
        public bool IsValid()
        {
            if (Radius() > 0)
                return true;
            else return false;
        }
    }
    [Serializable]
    public class CECircle : CECurve
    {
        public CECircle()
        {
            Draw = true;
        }
        /// <summary>
        /// Radius times the global UnitMultiplier, the same value Generate passes to CreateCircle;
        /// for example, Radius 0.5 with multiplier 2 gives 1.
        /// </summary>
        public double Radius1() { return Radius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier; }
        public double Radius { get; set; }
        /// <summary>
        /// Returns a scaled copy of Position and leaves Position itself as stored.
        /// </summary>
        public PointXYZ Center1()
        {
            PointXYZ ptT1 = new PointXYZ(Position.x, Position.y, Position.z);

            GeneralUtils.ScalePoint(ref ptT1);

            return ptT1;
        }

        /// <summary>
        /// The radius times the multiplier must be positive, so a zero radius or a zero multiplier
        /// makes the circle invalid.
        /// </summary>
        public bool IsValid()
        {
            if (Radius1() > 0)
                return true;
            else return false;
        }

        public bool Generate()
        {
            if (!Draw)
                return false;

            if (Red == 255 && Green == 255 && Blue == 255)
            {
                Red = 0;
                Green = 255;
                Blue = 0;
            }

            // Position is scaled into a copy before use.
            PointXYZ pt1 = Position;

            GeneralUtils.ScalePoint(ref pt1);

            ElementCreator creator = new ElementCreator(UId, Time, Red, Green, Blue);
            // The center goes through ScalePoint while the radius is scaled by UnitMultiplier;
            // these are two separate scalings.
            bool arcCreated = creator.CreateCircle(GeneralUtils.LKoConvert(pt1), Radius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier, GeneralUtils.LKoConvert(Normal));
            return arcCreated;
        }
    }
    /// <summary>
    /// Stores four points only; no Generate method is defined for it.
    /// </summary>
    [Serializable]
    public class CEFace : CECurve
    {
        public CEFace()
        {
        }

        public PointXYZ _pt1 { get; set; }
        public PointXYZ _pt2 { get; set; }
        public PointXYZ _pt3 { get; set; }
        public PointXYZ _pt4 { get; set; }
    }
    [Serializable]
    public class CEEllipse : CECurve
    {
        public CEEllipse()
        {
            Draw = true;
        }
        /// <summary>
        /// Radius1 and Radius2 scale MajorRadius and MinorRadius by UnitMultiplier and match the
        /// values Generate passes to CreateEllips.
        /// </summary>
        public double Radius1() { return MajorRadius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier; }
        public double Radius2() { return MinorRadius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier; }
        public PointXYZ Center1()
        {
            PointXYZ ptT1 = new PointXYZ(Position.x, Position.y, Position.z);

            GeneralUtils.ScalePoint(ref ptT1);

            return ptT1;
        }

        /// <summary>
        /// Both scaled radii must be positive; a zero in either one rejects the ellipse.
        /// </summary>
        public bool IsValid()
        {
            if (Radius1() > 0 && Radius2() > 0)
                return true;
            else return false;
        }

        public bool Generate()
        {
            if (!Draw)
                return false;

            if (Red == 255 && Green == 255 && Blue == 255)
            {
                Red = 0;
                Green = 255;
                Blue = 0;
            }

            PointXYZ pt1 = Position;

            GeneralUtils.ScalePoint(ref pt1);

            ElementCreator creator = new ElementCreator(UId, Time, Red, Green, Blue);
            // MajorAxis and MinorAxis are converted without ScalePoint, unlike the center, so they
            // are passed as given.
            bool bellisCreated = creator.CreateEllips(GeneralUtils.LKoConvert(pt1), GeneralUtils.LKoConvert(MajorAxis), GeneralUtils.LKoConvert(MinorAxis),
                MajorRadius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier, MinorRadius * LINKo7CurrentGlobalVars._savedState.UnitMultiplier, GeneralUtils.LKoConvert(Normal));
            return bellisCreated;
        }

        public PointXYZ MajorAxis { get; set; }
        public PointXYZ MinorAxis { get; set; }
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
    }
    [Serializable]
    public class Frame2D : CECurve
    {
        public Frame2D()
        {
        }
        /// <summary>
        /// Generated does not read GridPoints.
        /// </summary>
        public List<PointXYZ> GridPoints { get; set; }
        public List<List<PointXYZ>> FramePoints { get; set; }
        /// <summary>
        /// Walks FramePoints, which must not be null: a two-point list becomes a CELine and a
        /// three-point list becomes a CEArc, while lists of any other size are skipped. The parts'
        /// own Generate results are ignored, so this returns true whenever Draw is set.
        /// </summary>
        public bool Generated()
        {
            if (!Draw)
                return false;

            foreach (List<PointXYZ> pList in FramePoints)
            {
                if (pList.Count == 2)
                {
                    CELine line = new CELine(pList[0], pList[1]);
                    line.Generate();
                }
                if (pList.Count == 3)
                {
                    CEArc arc = new CEArc(pList[0], pList[1], pList[2]);
                    arc.Generate();
                }
            }
            return true;
        }
    }
    [Serializable]
    public class CEText : CECurve
    {
        public CEText()
        {
            Draw = true;
        }

        public string Text { get; set; }

        public PointXYZ Center1()
        {
            PointXYZ ptT1 = new PointXYZ(Position.x, Position.y, Position.z);

            GeneralUtils.ScalePoint(ref ptT1);

            return ptT1;
        }

        public bool Generate()
        {
            if (!Draw)
                return false;

            if (Red == 255 && Green == 255 && Blue == 255)
            {
                Red = 0;
                Green = 255;
                Blue = 0;
            }

            PointXYZ pt1 = Position;

            GeneralUtils.ScalePoint(ref pt1);

            ElementCreator creator = new ElementCreator(UId, Time, Red, Green, Blue);
            // Text is passed unchanged, together with the scaled position and the stored Normal.
            bool textCreated = creator.CreateText(GeneralUtils.LKoConvert(pt1), Text, GeneralUtils.LKoConvert(Normal));
            return textCreated;
        }
    }
    [Serializable]
    public class CESolid3D : CECurve
    {
        public CESolid3D()
        {
        }
    }
    [Serializable]
    public class CEStructuralMember : CECurve
    {
        public CEStructuralMember()
        {
        }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string _size { get; set; }
        /// <summary>
        /// Returns whether Draw is set; this method builds no element.
        /// </summary>
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }
    }
    [Serializable]
    public class CEStructuralAnchorage : CECurve
    {
        public CEStructuralAnchorage()
        {
        }
        public PointXYZ StartPt { get; set; }
        public string _size { get; set; }
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }
    }
    [Serializable]
    public class CEPlntSteelEntity : CECurve
    {
        public CEPlntSteelEntity()
        {
        }
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }
    }
    [Serializable]
    public class CEEquipment : CECurve
    {
        public CEEquipment()
        {
        }
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }
        /// <summary>
        /// Generate reads neither Rotation nor the three axis vectors; they are only stored.
        /// </summary>
        public double Rotation { get; set; }
        public VectorXYZ _vecx { get; set; }
        public VectorXYZ _vecy { get; set; }
        public VectorXYZ _vecz { get; set; }
    }
    [Serializable]
    public class CEPipe : CECurve
    {
        public CEPipe()
        {
        }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        /// <summary>
        /// Dia is stored alongside the endpoints; Generate reads none of them.
        /// </summary>
        public double Dia { get; set; }
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }
    }
    [Serializable]
    public class CEPipeSupport : CECurve
    {
        public CEPipeSupport()
        {
        }
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }
    }
    [Serializable]
    public class CEPipeFitting : CECurve
    {
        public CEPipeFitting()
        {
        }
        public VectorXYZ _vecx { get; set; }
        public VectorXYZ _vecy { get; set; }
        public VectorXYZ _vecz { get; set; }
        public double _dia { get; set; }
        /// <summary>
        /// Like the other methods of this form, it reports only the Draw flag.
        /// </summary>
        public bool Generate()
        {
            if (!Draw)
                return false;
            return true;
        }



    }

}
