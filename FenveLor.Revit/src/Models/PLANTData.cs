/*
 * Serializable data shapes for plant parts and lightweight geometry: ports, exported families,
 * NURBS and ellipse curve data, faces, bolts and whole solids built from them. CESolidLight
 * gathers CEFaceLight faces and CECurveLight curves together with placement values for beams and
 * columns, and CEFaceLight keeps its points and indices as nested lists. PartPort, CuttingCircle,
 * CustomSolid and the IFCSurface types hold live Revit values such as XYZ, Solid and ElementId and
 * carry no Serializable attribute.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using FenveLor.ViewModels;


namespace FenveLor.Models
{
    /// <summary>
    /// Position stays null until set; Index and Diameter start at 0.
    /// </summary>
    [Serializable]
    public class PortData
    {
        public PointXYZ Position { get; set; }
        public int Index { get; set; }
        public double Diameter { get; set; }

    }

    /// <summary>
    /// Index is a string here, unlike PortData.Index, and ComponentID is a Revit ElementId.
    /// </summary>
    public class PartPort
    {
        public string Index { get; set; }
        public ElementId ComponentID { get; set; }
    }

    /// <summary>
    /// _Category starts as OST_Windows, so a family with no category set reports that category.
    /// </summary>
    [Serializable]
    public class ExportedFamily
    {
        public string Name { get; set; } = "";
        public BuiltInCategory _Category { get; set; } = BuiltInCategory.OST_Windows;
        public List<TVNode> _Nodes { get; set; } = new List<TVNode>();
    }

    [Serializable]
    public class ECEllipseLight
    {
        /// <summary>
        /// The empty constructor lets XmlSerializer create the object, since it builds instances
        /// through a public parameterless constructor.
        /// </summary>
        public ECEllipseLight()
        {

        }
        public VectorXYZ Normal { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
        public VectorXYZ XDirection { get; set; }
        public VectorXYZ YDirection { get; set; }
    }

    /// <summary>
    /// NURBS data: Weights, Knots and CtrPoints start as empty lists and Degree starts at 0, and
    /// nothing here ties their lengths together.
    /// </summary>
    [Serializable]
    public class ECNurpLight
    {
        public List<double> Weights { get; set; } = new List<double>();

        public List<double> Knots { get; set; } = new List<double>();

        public List<PointXYZ> CtrPoints { get; set; } = new List<PointXYZ>();

        public int Degree { get; set; }

    }

    /// <summary>
    /// _ExportCurveType starts as Line; NurpLight and EllipseLight start null, and Points and
    /// PointsIndices start empty.
    /// </summary>
    [Serializable]
    public class CECurveLight
    {
        public ECNurpLight NurpLight { get; set; }
        public ECEllipseLight EllipseLight { get; set; }
        public ExportCurveType _ExportCurveType { get; set; } = ExportCurveType.Line;
        public List<PointXYZ> Points { get; set; } = new List<PointXYZ>();
        public List<int> PointsIndices { get; set; } = new List<int>();
    }

    /// <summary>
    /// Axes has no initializer and stays null until assigned.
    /// </summary>
    [Serializable]
    public class CEBoltData
    {
        public List<List<PointXYZ>> Axes { get; set; } // 1 list of start and end points of each bolt
        public int NumberOfScrews { get; set; }
        public double Height { get; set; }
        public double Length { get; set; }
        public double ScrewDiameter { get; set; }
        public double ScrewLength { get; set; }
        public double MaxTopDiameter { get; set; }
    }

    /// <summary>
    /// IsSolid starts as true and Faces and Curves start empty; Location, BoltData, the bounding
    /// points, LowLine, UpLine, UpArc, ColumnOrientation and CrossSection stay null until set.
    /// </summary>
    [Serializable]
    public class CESolidLight
    {
        public string Name { get; set; } = "";
        public string ElementType { get; set; } = "";
        public double Transparency { get; set; }
        public List<CEFaceLight> Faces { get; set; } = new List<CEFaceLight>();
        public List<CECurveLight> Curves { get; set; } = new List<CECurveLight>();
        public bool IsSolid { get; set; } = true;
        public double WallWidth { get; set; }
        public double Rotation { get; set; } // Beam Rotation
        public CECurveLight Location { get; set; } //Beam Location , used in other entities as well
        public CEBoltData BoltData { get; set; }
        public PointXYZ MinPt { get; set; } // BBox in model coordinates
        public PointXYZ MaxPt { get; set; } // BBox in model coordinates
        public CELineLight LowLine { get; set; }
        public CELineLight UpLine { get; set; }
        public CEArc UpArc { get; set; }
        public VectorXYZ ColumnOrientation { get; set; } // For Universal column orientation
        public int iBeamJustification { get; set; } // for beam vertical alignment
        public int Cardinal { get; set; } // for steel end cuttings
        public CECrossSectionFace CrossSection { get; set; } // To get accurate orientation
    }

    // class to store 3D Face information such as x,y,z coordinates of all the 3d points 
    // . r,g,b values normalVector etc
    [Serializable]
    public class CEFaceLight
    {
        /// <summary>
        /// _ExportFaceType starts as PlanarFace. Points and indices are nested lists, and the
        /// indices are UInt32, so negative values cannot be stored. The colour properties are
        /// declared in the order Red, Blue, Green.
        /// </summary>
        public ExportFaceType _ExportFaceType { get; set; } = ExportFaceType.PlanarFace;
        public List<List<PointXYZ>> m_AllPoints { get; set; } = new List<List<PointXYZ>>();
        public List<List<UInt32>> m_AllIndexes { get; set; } = new List<List<UInt32>>();
        public int Red { get; set; }
        public int Blue { get; set; }
        public int Green { get; set; }
        public double Transparency { get; set; }
        public List<CECurveLight> WireFrameCurves { get; set; } = new List<CECurveLight>();
    }

    // Also class to store Cross Section solid curve information i.e. start and end points of curves..
    [Serializable]
    public class CECrossSectionFace
    {
        public List<CECurveLight> m_AllCurves { get; set; } = new List<CECurveLight>();
    }

    public class CuttingCircle
    {
        public XYZ Center { get; set; }
        public double Radius { get; set; }
        public XYZ Normal { get; set; }
        public XYZ RefVec { get; set; }
    }

    /// <summary>
    /// Wraps a Revit Solid with its cutting circles, a type string, two area values and a centre;
    /// only cuttingCircles is initialized.
    /// </summary>
    public class CustomSolid
    {
        public Solid solid { get; set; }
        public List<CuttingCircle> cuttingCircles { get; set; } = new List<CuttingCircle>();
        public string SType { get; set; }
        public double AreaActual { get; set; }
        public double Area { get; set; }
        public XYZ Center { get; set; }
    }

    public class IFCSurface
    {
        /// <summary>
        /// Starts as SurfaceType.None until a derived shape sets it.
        /// </summary>
        public SurfaceType _surfaceType { get; set; } = SurfaceType.None;
        public bool bIsVoid { get; set; } // free or hosted
    }

    public class IFCCone : IFCSurface
    {
        /// <summary>
        /// BaseCenter and Apex both start at XYZ.Zero, and AxisOfSymmetry and ReferenceAxis both
        /// start at XYZ.BasisX, so a cone left at its defaults has the same base and apex and
        /// parallel axes; numeric members start at 0.
        /// </summary>
        public XYZ BaseCenter { get; set; } = XYZ.Zero;
        public XYZ Apex { get; set; } = XYZ.Zero;
        public XYZ AxisOfSymmetry { get; set; } = XYZ.BasisX;
        public XYZ ReferenceAxis { get; set; } = XYZ.BasisX;
        public double Length { get; set; }
        public double LowerBound { get; set; }
        public double HalfAngle { get; set; }
        public double Radius { get; set; }
    }
}
