/*
 * Serializable transfer types: coordinate points and vectors, line and polyline records, the
 * GeomExportData per-entity container and the ElementDataFile snapshot. Points and vectors keep
 * raw doubles, and PointXYZ turns into Revit XYZ only inside DistanceTo. ElementDataFile keeps one
 * list per entity kind and reports and clears most of them together.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml.Serialization;

namespace FenveLor.Models
{
    /// <summary>
    /// _AcadEntityDataCol and _TALRINODatadataCol have no initializer, so they are null until
    /// assigned or read from XML that contains them.
    /// </summary>
    [Serializable]
    public class AcadEntityExportedFile
    {
        public string FileType { get; set; } = "";
        public string Units { get; set; } = "";
        public List<AcadEntityData> _AcadEntityDataCol;
        public List<FenveLor.ViewModels.TALRINOData> _TALRINODatadataCol;
    }

    [Serializable]
    public class GeomExportData // Represents an element and its geometry. Either geometry or element will be filled
    {
        /// <summary>
        /// Starts as arc even when no geometry member is filled.
        /// </summary>
        public ExportACADType _ExportACADType = ExportACADType.arc;
        public CELine line;
        public CEArc arc;
        public CECircle circle;
        public CEEllipse ellipse;
        public CEText text;
        public CEPolyline pline;
        public CEGrid grid;
        public CEDim dim;
        public Frame2D frame;
        public ElementData element;
    }


    [Serializable]
    public class CELineLight
    {
        /// <summary>
        /// The empty constructor lets XmlSerializer create the object; StartPt and EndPt then stay
        /// null until set.
        /// </summary>
        public CELineLight()
        {

        }
        public CELineLight(PointXYZ pt1, PointXYZ pt2)
        {
            StartPt = pt1;
            EndPt = pt2;
        }
        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
    }

    [Serializable]
    public class CEPolyline : CECurve
    {
        /// <summary>
        /// Starts with empty Arcs and Lines and Draw set to true, like ElementData's constructor.
        /// </summary>
        public CEPolyline()
        {
            Arcs = new List<CEArc>();
            Lines = new List<CELine>();
            Draw = true;
        }
        public List<CEArc> Arcs { get; set; }
        public List<CELine> Lines { get; set; }
    }

    [Serializable]
    public class VectorXYZ
    {
        /// <summary>
        /// Needed by XmlSerializer; x, y and z then start at 0.
        /// </summary>
        public VectorXYZ()
        {

        }
        public VectorXYZ(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

    }
    [Serializable]
    public class PointXYZ
    {
        public PointXYZ()
        {

        }

        /// <summary>
        /// Euclidean distance computed with Revit's XYZ.DistanceTo; for example, (0,0,0) to (3,4,0)
        /// gives 5. p must not be null, and the result is in whatever units the coordinates use.
        /// </summary>
        public double DistanceTo(PointXYZ p)
        {
            XYZ p2 = new XYZ(p.x, p.y, p.z);
            XYZ p1 = new XYZ(x, y, z);

            double distance = p2.DistanceTo(p1);

            return distance;
        }

        public PointXYZ(double _x, double _y, double _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
    }

    [Serializable]
    public class ElementDataFile // Used by undo
    {
        public string RevitFile = "";
        public string AcadFile = "";
        public string ProtoclID = "";
        /// <summary>
        /// Stamped with the local time, in the current culture's format, when the object is built;
        /// reading a saved file replaces it with the stored text when that element is present.
        /// </summary>
        public string _time = DateTime.Now.ToString();
        public List<CELine> _Lines = new List<CELine>();
        public List<CEDim> _Dims = new List<CEDim>();
        public List<CEArc> _Arcs = new List<CEArc>();
        public List<CECircle> _Circles = new List<CECircle>();
        public List<CEEllipse> _Ellipses = new List<CEEllipse>();
        public List<CEPolyline> _Splines = new List<CEPolyline>();
        public List<CEText> _Texts = new List<CEText>();
        public List<CEGrid> _Grids = new List<CEGrid>();
        public List<ElementData> _ElementDataCollection = new List<ElementData>();
        public List<LINKo7Level> _Levels = new List<LINKo7Level>();
        public List<SteelData> _SteelShapes = new List<SteelData>();
        public List<Frame2D> _Frames2ds = new List<Frame2D>();

        /// <summary>
        /// Checks nine lists; _Dims, _Levels and _Frames2ds are not counted, so a file holding only
        /// those returns false.
        /// </summary>
        public bool HasItems()
        {
            return (_Lines.Count > 0 || _Arcs.Count > 0 || _Circles.Count > 0 || _Ellipses.Count > 0 || _Splines.Count > 0 || _Texts.Count > 0 || _Grids.Count > 0 || _ElementDataCollection.Count > 0 ||
                _SteelShapes.Count > 0);
        }
        /// <summary>
        /// Empties the same nine lists; _Dims, _Levels, _Frames2ds and the header strings keep
        /// their contents.
        /// </summary>
        public void Clear()
        {
            _Lines.Clear();
            _Arcs.Clear();
            _Circles.Clear();
            _Ellipses.Clear();
            _Splines.Clear();
            _Texts.Clear();
            _Grids.Clear();
            _ElementDataCollection.Clear();
            _SteelShapes.Clear();
        }
    }
}
