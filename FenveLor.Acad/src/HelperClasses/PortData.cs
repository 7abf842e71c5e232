/*
 * Defines serializable geometry carriers for export, each derived from CECurve. Each constructor
 * converts AutoCAD Point3d values through the inherited ToRevitPt and usually sets the inherited
 * Position as the object's anchor point. Types that take ports rebuild them as fresh PortData
 * objects with converted positions, so the caller's list is left untouched. Some radii are scaled
 * by the saved global unit multiplier and others are stored as passed. ElementDataFile holds
 * file-pairing metadata, and ElementData gathers one element's geometry, category and structural
 * fields.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

using FenveLor.Models;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// One connection point on an element: where it is, its ordinal Index, and its Diameter.
    /// </summary>
    [Serializable()]
    public class PortData
    {
        public PointXYZ Position { get; set; }
        public int Index { get; set; }
        public double Diameter { get; set; }
    }

    #region CE CLASSES

    [Serializable()]
    public class CEFooting : CECurve
    {
        /// <summary>
        /// The empty constructors in this file let serializers create instances before they fill in
        /// the properties.
        /// </summary>
        public CEFooting()
        { }
        public CEFooting(string size, Point3d position, List<List<System.Collections.Specialized.StringCollection>> objData5)
        {
            // The position is converted through ToRevitPt, while size is stored verbatim as Name.
            this.Position = ToRevitPt(position);
            this.Name = size;
            this._objData5 = objData5;
        }
        public string Name { get; set; }
    }

    [Serializable()]
    public class CEPID : CECurve
    {
        public CEPID()
        { }
        public CEPID(List<List<System.Collections.Specialized.StringCollection>> objData5)
        {
            this._objData5 = objData5;
        }
    }


    [Serializable()]
    public class CESolid3D : CECurve
    {
        public CESolid3D()
        { }
        /// <summary>
        /// Stores only the attribute table and a converted anchor position; no shape data is kept.
        /// </summary>
        public CESolid3D(List<List<System.Collections.Specialized.StringCollection>> objData5, Point3d position)
        {
            this._objData5 = objData5;
            this.Position = ToRevitPt(position);
        }
    }

    [Serializable()]
    public class CEFace : CECurve
    {
        public CEFace()
        { }
        public CEFace(
            Point3d pt1,
            Point3d pt2,
            Point3d pt3,
            Point3d pt4)
        {
            this._pt1 = ToRevitPt(pt1);
            this._pt2 = ToRevitPt(pt2);
            this._pt3 = ToRevitPt(pt3);
            this._pt4 = ToRevitPt(pt4);
            // The anchor is the first corner, so the face's Position equals _pt1.
            this.Position = this._pt1;
        }

        public PointXYZ _pt1 { get; set; }
        public PointXYZ _pt2 { get; set; }
        public PointXYZ _pt3 { get; set; }
        public PointXYZ _pt4 { get; set; }
    }
    [Serializable()]
    public class CEStructuralMember : CECurve
    {
        public CEStructuralMember()
        { }
        public CEStructuralMember(
            Point3d pt1,
            Point3d pt2,string size, List<List<System.Collections.Specialized.StringCollection>> objData5)
        {
            this._objData5 = objData5;
            this.StartPt = ToRevitPt(pt1);
            this.EndPt = ToRevitPt(pt2);
            this._size = size;
            // The midpoint is taken from the already-converted endpoints, so Position is in output
            // coordinates and is not passed through ToRevitPt again. For example, converted ends
            // (0,0,0) and (10,0,4) give Position (5,0,2).
            Point3d midPt = (new LineSegment3d(new Point3d(this.StartPt.x, this.StartPt.y, this.StartPt.z), new Point3d(this.EndPt.x, this.EndPt.y, this.EndPt.z))).MidPoint;
            this.Position = new PointXYZ(midPt.X, midPt.Y, midPt.Z);
        }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string _size { get; set; }
    }
    [Serializable()]
    public class CEStructuralAnchorage : CECurve
    {
        public CEStructuralAnchorage()
        { }
        public CEStructuralAnchorage(
            Point3d pt1,
            string size,
            List<List<System.Collections.Specialized.StringCollection>> objData5)
        {
            this._objData5 = objData5;
            // Only the start point is set; Position is not assigned in this constructor.
            this.StartPt = ToRevitPt(pt1);
            this._size = size;
        }


        public PointXYZ StartPt { get; set; }
        public string _size { get; set; }
    }

    [Serializable()]
    public class CEPlntSteelEntity : CECurve
    {
        public CEPlntSteelEntity()
        { }
        public CEPlntSteelEntity(List<List<System.Collections.Specialized.StringCollection>> objData5, Point3d pos)
        {
            _objData5 = objData5;
            Position = ToRevitPt(pos);
        }
    }

    [Serializable()]
    public class CEEquipment : CECurve
    {
        public CEEquipment()
        { }
        /// <summary>
        /// Position and port positions are converted through ToRevitPt, but the axis vectors and
        /// rot are copied unchanged. ports must not be null, since the foreach would throw, and an
        /// empty list gives an empty PortsData.
        /// </summary>
        public CEEquipment(Point3d pt1,
            List<PortData> ports,
            List<List<System.Collections.Specialized.StringCollection>> objData5,
            Vector3d angx, Vector3d angy, Vector3d angz, double rot)
        {
            this.Position = ToRevitPt(pt1);
            this._objData5 = objData5;
            this.Rotation = rot;
            this.PortsData = new List<PortData>();
            foreach (PortData tPort in ports)
            {
                PortData nPort = new PortData();
                // Each source port's Position is rebuilt as a Point3d so ToRevitPt can convert it;
                // Diameter and Index are copied as they are.
                PointXYZ pXYZ = ToRevitPt(new Point3d(tPort.Position.x, tPort.Position.y, tPort.Position.z));
                nPort.Position = pXYZ;
                nPort.Diameter = tPort.Diameter;
                nPort.Index = tPort.Index;
                this.PortsData.Add(nPort);
            }
            // The orientation vectors go straight into VectorXYZ with no conversion, unlike the
            // points.
            this._vecx = new VectorXYZ(angx.X, angx.Y, angx.Z);
            this._vecy = new VectorXYZ(angy.X, angy.Y, angy.Z);
            this._vecz = new VectorXYZ(angz.X, angz.Y, angz.Z);
        }

        public double Rotation { get; set; }
        public VectorXYZ _vecx { get; set; }
        public VectorXYZ _vecy { get; set; }
        public VectorXYZ _vecz { get; set; }
    }

    [Serializable()]
    public class CEPipe : CECurve
    {
        public CEPipe()
        { }

        public CEPipe(
            Point3d pt1,
            Point3d pt2,
            double dia, List<PortData> ports)
        {
            this.PortsData = new List<PortData>();

            // This first Position is replaced at the end of the constructor by the segment
            // midpoint, so the final anchor is the middle of the pipe.
            this.Position = ToRevitPt(pt1);

            foreach (PortData tPort in ports)
            {
                PortData nPort = new PortData();
                PointXYZ pXYZ = ToRevitPt(new Point3d(tPort.Position.x, tPort.Position.y, tPort.Position.z));
                nPort.Position = pXYZ;
                nPort.Diameter = tPort.Diameter;
                nPort.Index = tPort.Index;
                this.PortsData.Add(nPort);
            }

            this.StartPt = ToRevitPt(pt1);
            this.EndPt = ToRevitPt(pt2);
            // The diameter is stored as passed, with no UnitMultiplier applied, unlike
            // CECircle.Radius.
            this.Dia = dia;

            Point3d midPt = (new LineSegment3d(new Point3d(this.StartPt.x, this.StartPt.y, this.StartPt.z), new Point3d(this.EndPt.x, this.EndPt.y, this.EndPt.z))).MidPoint;
            // With converted ends (0,0,0) and (2000,0,0), Position becomes (1000,0,0).
            this.Position = new PointXYZ(midPt.X, midPt.Y, midPt.Z);

        }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public double Dia { get; set; }
    }

    [Serializable()]
    public class CEPipeSupport : CECurve
    {
        public CEPipeSupport()
        { }

        public CEPipeSupport(
            Point3d pt1,
             List<List<System.Collections.Specialized.StringCollection>> objData5,
             List<PortData> ports)
        {
            // The anchor is the converted pt1, and the ports are rebuilt in the same way as for
            // equipment.
            this.Position = ToRevitPt(pt1);

            this.PortsData = new List<PortData>();

            foreach (PortData tPort in ports)
            {
                PortData nPort = new PortData();
                PointXYZ pXYZ = ToRevitPt(new Point3d(tPort.Position.x, tPort.Position.y, tPort.Position.z));
                nPort.Position = pXYZ;
                nPort.Diameter = tPort.Diameter;
                nPort.Index = tPort.Index;
                this.PortsData.Add(nPort);
            }

            this._objData5 = objData5;
        }
    }

    [Serializable()]
    public class CEPipeFitting : CECurve
    {
        public CEPipeFitting()
        { }

        /// <summary>
        /// Same port and vector handling as CEEquipment, plus d stored as _dia and defn in the
        /// inherited Definition.
        /// </summary>
        public CEPipeFitting(
            Point3d pt1,
            List<PortData> ports, List<List<System.Collections.Specialized.StringCollection>> objData5, Vector3d angx, Vector3d angy, Vector3d angz, double d, string defn)
        {
            this.PortsData = new List<PortData>();

            this.Position = ToRevitPt(pt1);

            foreach (PortData tPort in ports)
            {
                PortData nPort = new PortData();
                PointXYZ pXYZ = ToRevitPt(new Point3d(tPort.Position.x, tPort.Position.y, tPort.Position.z));
                nPort.Position = pXYZ;
                nPort.Diameter = tPort.Diameter;
                nPort.Index = tPort.Index;
                this.PortsData.Add(nPort);
            }

            this._objData5 = objData5;
            this._vecx = new VectorXYZ(angx.X, angx.Y, angx.Z);
            this._vecy = new VectorXYZ(angy.X, angy.Y, angy.Z);
            this._vecz = new VectorXYZ(angz.X, angz.Y, angz.Z);
            this._dia = d;
            this.Definition = defn;
        }

        public VectorXYZ _vecx { get; set; }
        public VectorXYZ _vecy { get; set; }
        public VectorXYZ _vecz { get; set; }
        public double _dia { get; set; }
    }

    [Serializable()]
    public class CELine : CECurve
    {
        public CELine()
        { }

        public CELine(
            Point3d pt1,
            Point3d pt2)
        {
            this.StartPt = ToRevitPt(pt1);
            this.EndPt = ToRevitPt(pt2);
            // Here the midpoint is taken from the raw drawing points and then converted, whereas
            // CEPipe converts the endpoints first and then takes their midpoint.
            this.Position = ToRevitPt((new LineSegment3d(pt1, pt2)).MidPoint);
        }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }

    [Serializable()]
    public class CEDim : CECurve
    {
        public CEDim()
        { }

        /// <summary>
        /// Points are converted, and r is multiplied by the saved global UnitMultiplier, so that
        /// global state must be readable when the dimension is built. With a multiplier of 2, r = 5
        /// gives a Radius of 10.
        /// </summary>
        public CEDim(Point3d pt1, Point3d pt2, string l, double r, bool isrd)
        {
            this.StartPt = ToRevitPt(pt1); ;
            this.EndPt = ToRevitPt(pt2);
            this.Label = l;
            this.Radius = r * LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
            this.IsRadian = isrd;
        }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string Label { get; set; }
        public double Radius { get; set; }
        public bool IsRadian { get; set; }
    }
    [Serializable()]
    public class CEGrid : CECurve
    {
        public CEGrid()
        { }

        /// <summary>
        /// Stores two converted endpoints and the bubble text; Position is not assigned here.
        /// </summary>
        public CEGrid(Point3d pt1, Point3d pt2, string b)
        {
            this.StartPt = ToRevitPt(pt1);
            this.EndPt = ToRevitPt(pt2);
            this.Bubble = b;
        }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public string Bubble { get; set; }
    }

    [Serializable()]
    public class CEArc : CECurve
    {
        public CEArc() { }

        public CEArc(
            Point3d pt1,
            Point3d pt2,
            Point3d pt3)
        {
            this.Pt1 = ToRevitPt(pt1);
            this.Pt2 = ToRevitPt(pt2);
            this.Pt3 = ToRevitPt(pt3);
            // The anchor is the third point, not the first and not a computed centre.
            this.Position = ToRevitPt(pt3);
        }

        public PointXYZ Pt1 { get; set; }
        public PointXYZ Pt2 { get; set; }
        public PointXYZ Pt3 { get; set; }

    }

    [Serializable()]
    public class CECircle : CECurve
    {
        public CECircle()
        { }

        public CECircle(Point3d pt, double R)
        {
            this.Position = ToRevitPt(pt);
            // The radius is scaled by the saved global UnitMultiplier, in the same way as CEDim
            // and CEEllipse.
            this.Radius = R * LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
        }

        public double Radius { get; set; }
    }

    [Serializable()]
    public class CEConnector : CECurve
    {
        public CEConnector()
        { }

        public CEConnector(
            Point3d pt,
            double R,
            List<List<System.Collections.Specialized.StringCollection>> objData5,
             List<PortData> ports)
        {
            this.Position = ToRevitPt(pt);
            // R is stored without the UnitMultiplier, unlike CECircle.Radius.
            this.Radius = R;
            this._objData5 = objData5;

            this.PortsData = new List<PortData>();

            foreach (PortData tPort in ports)
            {
                PortData nPort = new PortData();
                PointXYZ pXYZ = ToRevitPt(new Point3d(tPort.Position.x, tPort.Position.y, tPort.Position.z));
                nPort.Position = pXYZ;
                nPort.Diameter = tPort.Diameter;
                nPort.Index = tPort.Index;
                this.PortsData.Add(nPort);
            }
        }

        public double Radius { get; set; }
    }

    [Serializable()]
    public class CEEllipse : CECurve
    {
        public CEEllipse()
        { }

        public CEEllipse(
            Point3d pt1,
            Vector3d mja,
            Vector3d mma,
            double mj,
            double mm)
        {
            // The centre is converted, but the axis vectors are copied unconverted into PointXYZ;
            // only the two radii are scaled by the UnitMultiplier.
            this.Position = ToRevitPt(pt1);
            this.MajorAxis = new PointXYZ(mja.X, mja.Y, mja.Z);
            this.MinorAxis = new PointXYZ(mma.X, mma.Y, mma.Z);
            this.MajorRadius = mj * LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
            this.MinorRadius = mm * LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
        }

        public PointXYZ MajorAxis { get; set; }
        public PointXYZ MinorAxis { get; set; }
        public double MajorRadius { get; set; }
        public double MinorRadius { get; set; }
    }

    [Serializable()]
    public class CEPolyline : CECurve
    {
        /// <summary>
        /// Both lists start empty, so segments can be added right away; the polyline sets no
        /// Position of its own.
        /// </summary>
        public CEPolyline()
        {
            this.Arcs = new List<CEArc>();
            this.Lines = new List<CELine>();
        }

        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
    }

    [Serializable()]
    public class CEText : CECurve
    {
        public CEText() { }
        public CEText(Point3d pt1,
            string tx)
        {
            // The insertion point is converted and the text is stored verbatim.
            this.Position = ToRevitPt(pt1);
            this.Text = tx;
        }
        public string Text { get; set; }
    }

    [Serializable()]
    public class Frame2D : CECurve
    {
        public List<PointXYZ> GridPoints { get; set; } = new List<PointXYZ>();
        public List<List<PointXYZ>> FramePoints { get; set; } = new List<List<PointXYZ>>();

        public Frame2D()
        {
        }

        /// <summary>
        /// The property initializers have already created both lists before this body runs. Grid
        /// points are converted in order. Each inner frame group becomes its own converted list, so
        /// the grouping and order of fPoints are kept, and empty inputs give empty lists.
        /// </summary>
        public Frame2D(
            List<Point3d> gPoints, List<List<Point3d>> fPoints )
        {
            foreach (var g in gPoints)
            {
                this.GridPoints.Add(ToRevitPt(g));

            }

            foreach (var group in fPoints)
            {
                List<PointXYZ> r = new List<PointXYZ>();
                foreach (var f in group)
                {
                    r.Add(ToRevitPt(f));
                }
                this.FramePoints.Add(r);
            }
        }
    }
    



    [Serializable()]
    public class ElementDataFile
    {
        public string RevitFile = "";
        public string AcadFile = "";
        public string ProtoclID = "";
        public string _time = "";

        public ElementDataFile()
        {
        }

        /// <summary>
        /// Resets all four fields to empty strings so the instance can be reused.
        /// </summary>
        public void Clear()
        {
            this.RevitFile = "";
            this.AcadFile = "";
            this.ProtoclID = "";
            this._time = "";
        }
    }

    [Serializable()]
    public class ElementData : CECurve
    {
        public string LineNumber { get; set; } = "";
        public string HostUId { get; set; } = "";
        public string Name { get; set; } = "";
        public string FamilyName { get; set; } = "";
        public int FamilyCurveType { get; set; } = -1;
        public int Cardinal { get; set; } = 4;
        public string CategoryName { get; set; } = "";
        /// <summary>
        /// Arcs and Lines start empty and Category starts as INVALID until it is assigned. Points
        /// and the single-shape properties stay null until set.
        /// </summary>
        public ElementData()
        {
            this.Arcs = new List<CEArc>();
            this.Lines = new List<CELine>();
            this.HostUId = "";
            this.Category = BuiltInCategory.INVALID;
        }

        public List<PointXYZ> Points { get; set; }
        /// <summary>
        /// NonSerialized applies to formatter-based serialization through the Serializable
        /// attribute. XmlSerializer ignores this attribute.
        /// </summary>
        [System.NonSerialized]
        public LINKo7Level level;
        public BuiltInCategory Category { get; set; }
        public int EID { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
        public CEArc Arc { get; set; }
        public CECircle Circle { get; set; }
        public CEEllipse Ellipse { get; set; }
        public CEPolyline Polyline { get; set; }
        public CELine Line { get; set; }
        public string FullPath { get; set; }
        public int SpecType { get; set; }
        public string StructuralCodeName { get; set; }
        public string StructuralFamilyNameKey { get; set; }
        public int StructuralMaterialType1 { get; set; }
        public int StructuralSectionShape1 { get; set; }
        public List<string> SectionProperties { get; set; }
        /// <summary>
        /// Links the element back to its AcadEntityData, which holds naming text and Plant part
        /// data.
        /// </summary>
        public AcadEntityData _AcadEntityData { get; set; }
    }
    #endregion
}
