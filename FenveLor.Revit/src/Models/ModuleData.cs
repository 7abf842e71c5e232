/*
 * Serializable model classes for levels, steel members, 3D solids and generic Revit element data.
 * SteelData, CEBaseSolid3D and ElementData extend CECurve and keep their geometry as PointXYZ and
 * VectorXYZ values. Revit handles such as ElementId and ElementType are marked XmlIgnore and are
 * not kept when the objects go through XmlSerializer. ElementData also holds two parallel name and
 * value lists that GetProp searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenveLor.ViewModels;
using Autodesk.Revit.DB;
using FenveLor.HelperClasses;
using System.Xml.Serialization;

namespace FenveLor.Models
{
    // Used in Level Manager command and View Model class


    [Serializable]
    public class LINKo7Level : ViewModelBase
    {
        /// <summary>
        /// Name and Elevation are written to XML; ElevationS, OID and IsSelected are not, so a
        /// level read from a file has a null OID and is unselected.
        /// </summary>
        public string Name { set; get; }
        public double Elevation { set; get; }

        [XmlIgnore]
        public string ElevationS { set; get; }

        [XmlIgnore]
        public ElementId OID { set; get; }

        private bool _IsSelected;

        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
    }

    /// <summary>
    /// Status starts as "FAILED", and the insulation strings and FullPath start empty; StartPt,
    /// EndPt and the three axes have no default and stay null until set.
    /// </summary>
    [Serializable]
    public class SteelData : CECurve
    {
        public string Status { get; set; } = "FAILED";
        public string InsulationThickness { get; set; } = "";
        public string InsulationType { get; set; } = "";
        public string Name { set; get; }
        public string Materialcode { set; get; }
        public string MaterialStandard { set; get; }
        public PointXYZ StartPt { set; get; }
        public PointXYZ EndPt { set; get; }
        public string FullPath { set; get; }

        public VectorXYZ XAxis { set; get; }
        public VectorXYZ YAxis { set; get; }
        public VectorXYZ ZAxis { set; get; }
        public SteelData()
        {
            // Sets the inherited Draw flag to true for every new steel shape.
            Draw = true; InsulationThickness = ""; InsulationType = "";      FullPath = ""; 
        }
        /// <summary>
        /// Converts both PointXYZ ends to Revit XYZ and leaves the decision to
        /// GeneralUtils.IsColumn; StartPt and EndPt must be set, or a NullReferenceException is
        /// thrown.
        /// </summary>
        public bool IsColumn()
        {
            XYZ pt1 = new XYZ(StartPt.x, StartPt.y, StartPt.z);
            XYZ pt2 = new XYZ(EndPt.x, EndPt.y, EndPt.z);
            return GeneralUtils.IsColumn(pt1, pt2);
        }
    }

    /// <summary>
    /// PlaneProfile, the points and ReferenceAxis have no initializer and stay null until assigned.
    /// </summary>
    [Serializable]
    public class CEBaseSolid3D : CECurve
    {
        public Plant3DPartType Plant3DPartType { get; set; }
        public double Radius { get; set; }

        public PointXYZ StartPt { get; set; }
        public PointXYZ EndPt { get; set; }
        public VectorXYZ ReferenceAxis { get; set; }
        public double TaperAngle { get; set; }
        public List<PointXYZ> PlaneProfile { get; set; }
    }

    // Classes to store element-wise data roughly, so that Revit elements can be created from these



    [Serializable]
    public class ElementData : CECurve
    {
        /// <summary>
        /// EleID, eleType, LevelId, ChildrenIds and CategoryName are not written to XML; Name,
        /// Category, Arcs, Lines, LineNumber, HostUId and FullPath are.
        /// </summary>
        [XmlIgnore]
        public ElementId EleID { get; set; }
        [XmlIgnore]
        public ElementType eleType { set; get; }
        [XmlIgnore]
        public ElementId LevelId { set; get; }
        [XmlIgnore]
        public List<ElementId> ChildrenIds { set; get; }
        [XmlIgnore]
        public string CategoryName { set; get; } = "";
        public string LineNumber { set; get; } = "";

        public string HostUId { set; get; }
        public string Name { set; get; }
        public BuiltInCategory Category { set; get; }
        public List<CEArc> Arcs { set; get; }
        public List<CELine> Lines { set; get; }
        public string FullPath { set; get; }
        /// <summary>
        /// In Revit's internal foot unit, 1/12 is one inch and 1/192 is one sixteenth of an inch.
        /// </summary>
        private const double _inch = 0.08333333333333333; // 1.0/12.0
        private const double _sixteenth = 0.005208333333333333; // 1.0/192.0;
        bool _isIfc = false;
        /// <summary>
        /// Parallel lists: the value for PropNames[i] sits at PropValues[i]. GetPropNames and
        /// GetPropValues return these lists themselves, not copies, so callers can fill or change
        /// them; being private, they are not written to XML.
        /// </summary>
        readonly List<string> PropNames = new List<string>();
        readonly List<string> PropValues = new List<string>();
        /// <summary>
        /// Linear, case-sensitive search that returns the value paired with the first matching
        /// name, or "255,255,255" when none matches. With an empty PropNames the default comes back
        /// without reading sval; otherwise a null sval throws. PropValues must be at least as long
        /// as PropNames.
        /// </summary>
        public string GetProp(string sval)
        {
            for (int i = 0; i < PropNames.Count; ++i)
            {
                if (sval.Equals(PropNames[i]) == true)
                {
                    return PropValues[i];
                }
            }

            return "255,255,255";
        }
        public bool IsIFC() { return _isIfc; }
        public void SetIFC(bool bval) { _isIfc = bval; }
        public List<string> SectionProperties { get; set; }
        public List<string> GetPropNames()
        {
            return PropNames;
        }
        public List<string> GetPropValues()
        {
            return PropValues;
        }
        /// <summary>
        /// SectionProperties, ChildrenIds and FullPath are left null here.
        /// </summary>
        public ElementData()
        {
            Arcs = new List<CEArc>();
            Lines = new List<CELine>();
            HostUId = "";
            Draw = true;
        }
    }
}
