/*
 * Serializable record extending CECurve with data for a structural or Plant 3D object. It holds
 * start and end points, plate length and width, hole sizes, depths, origins and centres, normals
 * and face point lists, plus property name and value lists and class, role and joint identifiers.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.Xml.Serialization;
using FenveLor.Models;
namespace FenveLor.ViewModels
{
    [Serializable()]
    public class TALRINOData : CECurve
    {
        public bool IsStructural { get; set; }
        public bool IsPlant3d { get; set; }

        public double PlateLength { get; set; }
        public double PlateWidth { get; set; }
        public List<String> PropNames { get; set; } = new List<string>();
        public List<String> PropValues { get; set; } = new List<string>();
        public List<double> HoleDimValues { get; set; } = new List<double>();
        public List<double> HoleDepthValues { get; set; } = new List<double>();

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }

        public string PnPClassName { get; set; } = "";
        public string StructuralName { get; set; } = "";
        public string JointTransferId { get; set; } = "";
        public string Category { get; set; } = "";
        public string PureRole { get; set; } = "";
        public List<PointXYZ> HoleOriginPtsXYZ { get; set; } = new List<PointXYZ>();
        public List<PointXYZ> HoleCenterPtsXYZ { get; set; } = new List<PointXYZ>();
        public List<VectorXYZ> NormalsXYZ { get; set; } = new List<VectorXYZ>();

        public List<List<PointXYZ>> _Facepoints = new List<List<PointXYZ>>();
        /// <summary>
        /// Fields get their values from initializers, so the empty constructor only supplies a
        /// public parameterless one; StartPt and EndPt stay null until assigned.
        /// </summary>
        public TALRINOData() {

        }
    }
}
