/*
 * CECurve is a serializable data record for a drawing item: a position and normal, an RGB colour,
 * three strings that default to empty, a tessellation flag, nested string collections and port
 * data. The XmlInclude list registers each named type with XmlSerializer, so instances of those
 * types can be written and read where a CECurve is declared. ToRevitPt scales an AutoCAD point by
 * the saved unit multiplier.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Autodesk.ProcessPower.PnPProject;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using FenveLor.Models;
using Autodesk.AutoCAD.PlottingServices;

namespace FenveLor.HelperClasses
{
    [Serializable]
    [XmlInclude(typeof(CEFace))]
    [XmlInclude(typeof(CEFooting))]
    [XmlInclude(typeof(CEPID))]
    [XmlInclude(typeof(CELine))]
    [XmlInclude(typeof(CEArc))]
    [XmlInclude(typeof(CEGrid))]
    [XmlInclude(typeof(CEDim))]
    [XmlInclude(typeof(CECircle))]
    [XmlInclude(typeof(CEEllipse))]
    [XmlInclude(typeof(CEText))]
    [XmlInclude(typeof(Frame2D))]
    [XmlInclude(typeof(CESolid3D))]
    [XmlInclude(typeof(CEStructuralMember))]
    [XmlInclude(typeof(CEStructuralAnchorage))]
    [XmlInclude(typeof(CEPlntSteelEntity))]
    [XmlInclude(typeof(CEEquipment))]
    [XmlInclude(typeof(CEPipe))]
    [XmlInclude(typeof(CEPipeSupport))]
    [XmlInclude(typeof(CEPipeFitting))]
    [XmlInclude(typeof(CEConnector))]
    public class CECurve
    {
        public VectorXYZ Normal { get; set; }
        public PointXYZ Position { get; set; }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public string Definition { get; set; } = "";
        public string UId { get; set; } = "";
        public string Time { get; set; } = "";
        public bool Tesselate { get; set; }

        public List<List<StringCollection>> _objData5 { get; set; }
        public List<PortData> PortsData { get; set; }
        //-----------------------------------------------------------

        public CECurve()
        {
        }

        //Convert point position as acadUnit to Revit
        public PointXYZ ToRevitPt(Point3d pt)
        {
            // The factor is read again on every call, so a change to the saved state affects later
            // conversions. For example, with a multiplier of 2, the point (1, 2, 3) becomes (2, 4,
            // 6).
            double dFactor = LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
            return new PointXYZ(pt.X * dFactor, pt.Y * dFactor, pt.Z * dFactor);
        }

    }
}
