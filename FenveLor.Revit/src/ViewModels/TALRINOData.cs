/*
 * Serializable record extending CECurve that carries extra data for a structural or Plant 3D
 * object. It holds named properties as parallel PropNames/PropValues lists, hole sizes and points,
 * face point sets, and plate size. Every list starts empty rather than null.
 */
using System;
using System.Collections.Generic;
using FenveLor.Models;

namespace FenveLor.ViewModels
{
    [Serializable]
    public class TALRINOData : CECurve
    {
        public bool IsStructural { get; set; }
        public bool IsPlant3d { get; set; }
        public List<string> PropNames { get; set; } = new List<string>();
        public List<string> PropValues { get; set; } = new List<string>();
        public List<double> HoleDimValues { get; set; } = new List<double>();
        public List<double> HoleDepthValues { get; set; } = new List<double>();
        public string PnPClassName { get; set; } = "";
        public string StructuralName { get; set; } = "";
        public string JointTransferId { get; set; } = "";
        public string Category { get; set; } = "";
        public string PureRole { get; set; } = "";
        public List<PointXYZ> HoleOriginPtsXYZ { get; set; } = new List<PointXYZ>();
        public List<PointXYZ> HoleCenterPtsXYZ { get; set; } = new List<PointXYZ>();
        public List<VectorXYZ> NormalsXYZ { get; set; } = new List<VectorXYZ>();

        /// <summary>
        /// A public field, not a property, so it is serialized and accessed like one; each inner
        /// list is a separate set of points.
        /// </summary>
        public List<List<PointXYZ>> _Facepoints = new List<List<PointXYZ>>();

        public double PlateLength { get; set; }
        public double PlateWidth { get; set; }

		/// <summary>
		/// Stays null until assigned, so readers must check it before use.
		/// </summary>
		public PointXYZ? StartPt { get; set; }
		public PointXYZ? EndPt { get; set; }
	}

}
