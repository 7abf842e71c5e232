/*
 * Defines the XML-serialized model of exported elements. CECurve carries the data common to every
 * element and can turn its stored geometry data into a DirectShape in the current document, while
 * subclasses add type-specific values. XmlInclude on the base class lists the derived types so
 * XmlSerializer can read and write them through CECurve-typed references. Each class keeps a
 * public parameterless constructor, which XmlSerializer needs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using FenveLor.HelperClasses;
using static FenveLor.HelperClasses.LINKo7GV;

namespace FenveLor.Models
{
    // handles the reading from the export file
    #region XML Classes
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
    [XmlInclude(typeof(SteelData))]
    [XmlInclude(typeof(CESolid3D))]
    [XmlInclude(typeof(CEStructuralMember))]
    [XmlInclude(typeof(CEStructuralAnchorage))]
    [XmlInclude(typeof(CEPlntSteelEntity))]
    [XmlInclude(typeof(CEEquipment))]
    [XmlInclude(typeof(CEPipe))]
    [XmlInclude(typeof(CEPipeSupport))]
    [XmlInclude(typeof(CEPipeFitting))]
    [XmlInclude(typeof(CEConnector))]
    [XmlInclude(typeof(LK7Member))]
    [XmlInclude(typeof(LK7ImportedMember))]
    [XmlInclude(typeof(LK7CustomMember))]
    #endregion
    public class CECurve
    {
        /// <summary>
        /// These defaults remain when the XML has no matching element: empty strings and a +Z
        /// normal.
        /// </summary>
        public string Definition { get; set; } = "";
        public VectorXYZ Normal { get; set; } = new VectorXYZ(0, 0, 1);
        public string UserData { get; set; } = "";
        public CECurve()
        {

        }
       
        #region  XML Serializable Properties
        public string UId { get; set; }
        public string Time { get; set; }
        public PointXYZ Position { get; set; }
        public bool bWasGenerated { get; set; }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public bool Tesselate { get; set; }
        /// <summary>
        /// Each inner list is one group of string collections, handed as a unit to
        /// DirectShapeGenerator.
        /// </summary>
        public List<List<StringCollection>> _objData5 { get; set; }
        #endregion
        #region Non XML Serializabel properties
        /// <summary>
        /// EID, Draw and EleType are left out of the XML; PortsData has no XmlIgnore, so it is
        /// written and read with the rest.
        /// </summary>
        [XmlIgnore]
        public int EID { get; set; }
        [XmlIgnore]
        public bool Draw { get; set; }
        [XmlIgnore]
        public ElementType EleType { get; set; }
        public List<PortData> PortsData { get; set; }
        #endregion
        /// <summary>
        /// Creates one DirectShape in LINKo7GV.Doc from _objData5 under the given category, with
        /// INVALID falling back to Generic Model. Returns true only when a shape was made, and
        /// false on empty geometry or any exception. It opens no transaction, so the caller must
        /// have one open on that document, and the shape is left where it was built.
        /// </summary>
        public bool GenerateGemotry(BuiltInCategory cat)
        {
            try
            {
                string ftype = LINKo7CurrentGlobalVars._savedState._ExportFile.FileType;
                ICollection<ElementId> groupElementIds = new List<ElementId>();
                DirectShape DS = null;
                IList<GeometryObject> shapes = new List<GeometryObject>();

                // The branch follows the saved export file's type, not the element's description.
                if (ftype.Equals("TALRINO"))
                {
                    DirectShapeGenerator DsGen = new DirectShapeGenerator(LINKo7GV.Doc);
                    shapes = DsGen.ProcessOneTALRINOElement(_objData5);
                    if (cat == BuiltInCategory.INVALID)
                    {
                        cat = BuiltInCategory.OST_GenericModel;
                    }
                }
                else
                {
                    if (cat == BuiltInCategory.INVALID)
                    {
                        cat = BuiltInCategory.OST_GenericModel;
                    }
                    if (_objData5 != null)
                    {
                        List<CustomSolid> customSolids = new List<CustomSolid>();
                        DirectShapeGenerator DsGen = new DirectShapeGenerator(LINKo7GV.Doc);
                        foreach (List<System.Collections.Specialized.StringCollection> entityParams in _objData5)
                        {
                            // Each group gets a fresh empty CECurve and its result is not checked,
                            // so a failing group does not stop the remaining ones.
                            CECurve ei = new CECurve();
                            DsGen.ProcessOneElement(ei, entityParams, ref groupElementIds);
                        }
                        shapes = DsGen.pGeomArr;
                        customSolids = DsGen.customSolids;
                    }
                }
                if (groupElementIds.Count > 0)
                {
                    LINKo7GV.Doc.Create.NewGroup(groupElementIds);
                }
                if (shapes != null && shapes.Count > 0)
                {
                    DS = DirectShape.CreateElement(LINKo7GV.Doc, new ElementId(cat));
                    if (DS != null && shapes.Count > 0)
                    {
                        DS.ApplicationId = "PLANTo3";
                        DS.ApplicationDataId = "PLANTo3Geom";
                        DS.SetShape(shapes, DirectShapeTargetViewType.Default);
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                 
                return false;
            }
            return false;
        }
    }
    [Serializable()]
    public class CEConnector : CECurve
    {
        public CEConnector() { }
        public double Radius { get; set; } 
        public XYZ pt { get; set; }
    }
    [Serializable()]
    public class CEFooting : CECurve
    {
        public CEFooting() { }
        public double Length { get; set; }
        public double Width { get; set; }
        public double Depth { get; set; }
        public string Name { get; set; }
    }
    [Serializable()]
    public class CEPID : CECurve
    {
        public CEPID() { }
    }
}
