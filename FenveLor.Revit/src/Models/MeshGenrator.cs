/*
 * Converts one Revit element, picked by a Reference, into the light export model held in Solids.
 * The model holds triangulated faces with wireframe edges and colours, a location point or curve,
 * double-valued parameters, a planar cross-section profile and, for some hosted instances, the
 * lower and upper edges of the opening they cut in their host wall. Generate resolves the element
 * and resets per-call state, then hands over to GenerateOneElement. That method classifies the
 * element by category and either extracts one cross-section face (section mode) or meshes its
 * geometry into Faces through SetInstanceGeometry, DoSolids, SetFaceMesh and AddMesh. Most
 * exported points pass through GetTransPt, which in family mode shifts them by the translation
 * SetTtansformMatrix builds around the element's location. Fields such as instTransform, Location,
 * _OpeningFaceArray, _CrossSection and the colour fields are shared between these methods, so the
 * order of calls in GenerateOneElement and Generate matters.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using FenveLor.HelperClasses;


namespace FenveLor.Models
{
    public class MeshGenrator
    {
      
        /// <summary>
        /// When true, GetTransPt shifts points by trfm_FamilyToZero, GenerateOneElement rejects
        /// walls and builds that transform first, and Set_Category_Location_ExportType returns
        /// false for floors and walls.
        /// </summary>
        public bool _bFamilyMode = false;
        /// <summary>
        /// When true, GenerateOneElement returns the result of DoCrossSection instead of meshing,
        /// and the bounding box step is skipped.
        /// </summary>
        public bool _bSectionMode = false;
        public bool _bFamilyDocument = false;
        /// <summary>
        /// Element resolved from the reference in Generate; nearly every helper reads it, so
        /// Generate must set it before GenerateOneElement runs.
        /// </summary>
        private Element _ele;
        /// <summary>
        /// Each geometry object of the host wall, cast to Solid, in turn; SetWindowWall scans its
        /// faces.
        /// </summary>
        private Solid _WallSolid;
        /// <summary>
        /// Faces of the host wall that SetWindowWall found to be generated by this element;
        /// GetLowerorupperLine and GetArc read them, and DoWindowFrame runs them only when the
        /// array is non-null and non-empty.
        /// </summary>
        private FaceArray _OpeningFaceArray;
        /// <summary>
        /// Set only for category value -2009030; it makes GenerateSolidFaces produce no faces and
        /// lets an INVALID spec type become CrossSection. Generate does not reset it.
        /// </summary>
        private bool _bConnection;
        private Reference _oneRef;
        /// <summary>
        /// Entries of the form "name=value=units" for double-valued parameters other than "Cost";
        /// ListParameters and the wall and floor branches of ExportRevitElement each start it anew.
        /// </summary>
        public List<String> _SectionProperties;
        /// <summary>
        /// Integer value of the last "z Justification" parameter ListParameters met; copied into
        /// Solids only for category value -2001320.
        /// </summary>
        private int iBeamJustification = 0;
        /// <summary>
        /// Output of the conversion. Generate never replaces it, so values written for an earlier
        /// element stay until a later step overwrites them.
        /// </summary>
        public CESolidLight Solids { get; set; } = new CESolidLight();
        /// <summary>
        /// Working location for the current element; SetLocationCurve and the category branches
        /// append to it, and it is copied into Solids.Location at the end.
        /// </summary>
        private CECurveLight Location = new CECurveLight();
        /// <summary>
        /// Planar face chosen by DoSolidsForCrossSection; DoCrossSection clears it first and builds
        /// a profile only when it is non-null.
        /// </summary>
        private PlanarFace _CrossSection;
        public StructuralMaterialType StructuralMaterialType1 { get; set; } = StructuralMaterialType.Generic;
        /// <summary>
        /// Overwritten from the family's StructuralSectionShape for columns, framing and
        /// foundations when the symbol and family are present.
        /// </summary>
        public Autodesk.Revit.DB.Structure.StructuralSections.StructuralSectionShape StructuralSectionShape1 { get; set; } = (Autodesk.Revit.DB.Structure.StructuralSections.StructuralSectionShape)20;
        /// <summary>
        /// Face list for the current call: AddMesh and SetFaceMesh each append one CEFaceLight;
        /// Generate copies it to Solids.Faces only when it is non-empty.
        /// </summary>
        List<CEFaceLight> Faces = new List<CEFaceLight>();
        public string UniqueId = "";
        public bool bSetSpecTypeOne = false;
        public PointXYZ MinPt { get; set; }
        public PointXYZ MaxPt { get; set; }
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        /// <summary>
        /// When set, SetFaceMesh colours faces with Red, Green and Blue instead of the face
        /// material.
        /// </summary>
        public bool _bApplyColor { get; set; }
        public string FamilyName { get; set; } = "";
        /// <summary>
        /// The value -1 means no built-in category. Set_Category_Location_ExportType stores the
        /// negative category id or -1, and many branches compare its integer value with literal
        /// numbers.
        /// </summary>
        public BuiltInCategory Category { get; set; } = ((BuiltInCategory)(-1));
        public string Name { get; set; } = "";
        /// <summary>
        /// Value of the "CROSS-SECTION ROTATION" parameter, copied into Solids.Rotation only for
        /// category value -2001320; it is not reset between elements.
        /// </summary>
        private double dRotation = 0;

        /// <summary>
        /// Transform applied to geometry vertices and edges before any family shift. Top-level
        /// objects reset it to identity, and DoSolids composes it through nested instances.
        /// </summary>
        private Transform instTransform = Transform.Identity;
        /// <summary>
        /// Applied to the ends of opening edges in DoWindowFrame before GetTransPt.
        /// </summary>
        private Transform instTransformWall = Transform.Identity;
        /// <summary>
        /// Translation that moves the element's reference point to the origin; SetTtansformMatrix
        /// builds it and GetTransPt applies it in family mode.
        /// </summary>
        private Transform trfm_FamilyToZero = Transform.Identity;
        public bool _bExportAsRevit = true;
        /// <summary>
        /// Normal that DoSolidsForCrossSection looks for, chosen again on each call from Category.
        /// </summary>
        private XYZ vDirection = XYZ.BasisZ;
        public string rotation = "";
        public string cardinal = "";
        public ElementSpecType _ElementSpecType { get; set; }
        public MeshGenrator()
        {
           

        }
        /// <summary>
        /// Copies coordinates unchanged outside family mode; in family mode it applies
        /// trfm_FamilyToZero first. Example: with a location point (10,5,0) the translation is
        /// (-10,-5,0), so a vertex at (12,5,3) becomes (2,0,3).
        /// </summary>
        private PointXYZ GetTransPt(XYZ pt1)
        {
            if (_bFamilyMode == false)
            {
                return new PointXYZ(pt1.X, pt1.Y, pt1.Z);
            }
            else
            {
                XYZ actualPt = trfm_FamilyToZero.OfPoint(pt1);
                return new PointXYZ(actualPt.X, actualPt.Y, actualPt.Z);
            }
        }
        /// <summary>
        /// Appends a two-point Line curve to the face's wireframe; only family mode shifts the two
        /// ends through GetTransPt.
        /// </summary>
        private void AddWirwFrame(ref CEFaceLight facel, XYZ v1, XYZ v2)
        {
            if (_bFamilyMode)
            {
                CECurveLight curve = new CECurveLight();
                curve._ExportCurveType = ExportCurveType.Line;
                curve.Points.Add(GetTransPt(v1));
                curve.Points.Add(GetTransPt(v2));
                facel.WireFrameCurves.Add(curve);
            }
            else
            {
                CECurveLight curve = new CECurveLight();
                curve._ExportCurveType = ExportCurveType.Line;
                curve.Points.Add(new PointXYZ(v1.X, v1.Y, v1.Z));
                curve.Points.Add(new PointXYZ(v2.X, v2.Y, v2.Z));
                facel.WireFrameCurves.Add(curve);
            }
        }
        /// <summary>
        /// Turns a whole Mesh into one CEFaceLight. Each triangle contributes three wireframe
        /// edges, one point triple and one index triple, with vertices mapped by instTransform
        /// before any family shift. No material colour is assigned here, unlike SetFaceMesh.
        /// </summary>
        private void AddMesh(Mesh mesh)
        {
            CEFaceLight facel = new CEFaceLight();
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                // Fresh lists for each triangle, so entry i of m_AllPoints and m_AllIndexes both
                // describe triangle i.
                List<uint> indexes = new List<uint>();
                List<PointXYZ> pts = new List<PointXYZ>();
                MeshTriangle meshTriangle = mesh.get_Triangle(i);
                XYZ vertex1 = instTransform.OfPoint(meshTriangle.get_Vertex(0));
                XYZ vertex2 = instTransform.OfPoint(meshTriangle.get_Vertex(1));
                XYZ vertex3 = instTransform.OfPoint(meshTriangle.get_Vertex(2));
                AddWirwFrame(ref facel, vertex1, vertex2);
                AddWirwFrame(ref facel, vertex2, vertex3);
                AddWirwFrame(ref facel, vertex3, vertex1);
                // The indices are the mesh's own vertex numbers, while pts hold the already
                // transformed coordinates of the same three vertices.
                indexes.Add(meshTriangle.get_Index(0));
                indexes.Add(meshTriangle.get_Index(1));
                indexes.Add(meshTriangle.get_Index(2));
                if(_bFamilyMode)
                {
                    pts.Add(GetTransPt(vertex1));
                    pts.Add(GetTransPt(vertex2));
                    pts.Add(GetTransPt(vertex3));
                }
                else
                {
                    pts.Add(new PointXYZ(vertex1.X, vertex1.Y, vertex1.Z));
                    pts.Add(new PointXYZ(vertex2.X, vertex2.Y, vertex2.Z));
                    pts.Add(new PointXYZ(vertex3.X, vertex3.Y, vertex3.Z));
                }

                facel.m_AllPoints.Add(pts);
                facel.m_AllIndexes.Add(indexes);

            }
            Faces.Add(facel);

        }
        /// <summary>
        /// Walks the symbol geometry of an instance. Solid faces and meshes use the instance
        /// transform combined with its parents'. Nested instances are recursed into, and line
        /// curves go to Solids.Curves.
        /// </summary>
        private void DoSolids(GeometryInstance geomInst)
        {
            // On entry instTransform holds the parent's accumulated transform. Example: a parent
            // translation (5,0,0) and an instance translation (0,2,0) give a combined translation
            // (5,2,0).
            Transform combined = instTransform.Multiply(geomInst.Transform);
            foreach (GeometryObject actObj in geomInst.SymbolGeometry)
            {
                // Every object uses this instance's transform combined with its parent's; a nested
                // instance leaves its own in instTransform, so it is set again for each object.
                instTransform = combined;
                if (actObj is Mesh)
                {
                    Mesh mesh = (Mesh)actObj;
                    AddMesh(mesh);
                }
                else
                {
                    if (actObj is Solid)
                    {
                        Solid solid = actObj as Solid;
                        foreach (Face face in solid.Faces)
                        {
                            SetFaceMesh(face);
                        }

                    }
                    else
                    {
                        if (actObj is GeometryInstance)
                        {
                            GeometryInstance geomInst1 = actObj as GeometryInstance;
                            DoSolids(geomInst1);

                        }
                        else
                         if (actObj is Autodesk.Revit.DB.Curve)
                        {
                            Autodesk.Revit.DB.Curve curve = actObj as Autodesk.Revit.DB.Curve;
                            // GetCurve does not apply instTransform, so curves found here are
                            // stored in the symbol's coordinates.
                            Solids.Curves.Add(GetCurve(curve));
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Finds the faces of the host wall that this hosted instance cut. The element is cast to
        /// FamilyInstance and its Host to Wall. When the host is a wall, its width goes to Solids
        /// and the faces of its solids whose generating ids include the current element are
        /// collected.
        /// </summary>
        private void SetWindowWall(Element ele)
        {
            Element element = ((ele as FamilyInstance).Host as Wall) as Element;
            if (element != null)
            {

                GeometryElement geoElement = element.get_Geometry(new Options());
                Solids.WallWidth = ((Wall)element).Width;
                // A new array for each call, so faces from a previous element never reach
                // DoWindowFrame.
                _OpeningFaceArray = new FaceArray();
                foreach (GeometryObject geoObject in geoElement)
                {
                    _WallSolid = geoObject as Solid;
                    foreach (Face face in _WallSolid.Faces)
                    {
                        foreach (ElementId id in element.GetGeneratingElementIds(face))
                        {
                            Element elem = LINKo7GV.Doc.GetElement(id);
                            // Opening elements are ignored; a face counts only when a generating
                            // FamilyInstance has the same id as _ele.
                            if ((elem is Opening) == false && elem is FamilyInstance)
                                if (id == _ele.Id)
                                    _OpeningFaceArray.Append(face);

                        }
                    }


                }

            }

        }
        /// <summary>
        /// Only Line curves get their two end points and type Line; any other curve comes back as
        /// an empty CECurveLight with its default type.
        /// </summary>
        private CECurveLight GetCurve(Autodesk.Revit.DB.Curve c)
        {

            // This local identity hides the field of the same name, so end points are copied
            // unchanged whatever the field holds.
            Transform instTransform = Transform.Identity;
            CECurveLight crv = new CECurveLight();
            if (c is Autodesk.Revit.DB.Line)
            {
                
                XYZ p1 = instTransform.OfPoint(c.GetEndPoint(0));
                XYZ p2 = instTransform.OfPoint(c.GetEndPoint(1));
                crv.Points.Add(new PointXYZ(p1.X,p1.Y,p1.Z));
                crv.Points.Add(new PointXYZ(p2.X, p2.Y, p2.Z));
                crv._ExportCurveType = ExportCurveType.Line;



            }

            return crv;
        }
        /// <summary>
        /// Appends to Location rather than replacing it, so repeated calls for roof profiles or
        /// truss members accumulate points. Each curve adds its own point count to PointsIndices,
        /// so a reader can split Points again. Example: two lines and then an arc give seven points
        /// and PointsIndices [2,2,3].
        /// </summary>
        private void SetLocationCurve(Autodesk.Revit.DB.Curve crv)
        {

            
            if (crv != null)
            {
                if (crv is Autodesk.Revit.DB.Line)
                {

                    Autodesk.Revit.DB.Line line = (Autodesk.Revit.DB.Line)crv;

                    XYZ start1 = line.GetEndPoint(0);
                    XYZ end1 = line.GetEndPoint(1);

                    PointXYZ p1 = new PointXYZ(start1.X, start1.Y, start1.Z);
                    PointXYZ p2 = new PointXYZ(end1.X, end1.Y, end1.Z);

                    Location.Points.Add(p1);
                    Location.Points.Add(p2);
                    // Count 2 records this line's share of Location.Points.
                    Location.PointsIndices.Add(2);
                    Location._ExportCurveType = ExportCurveType.Line;





                }
                if (crv is Autodesk.Revit.DB.Arc)
                {

                    Autodesk.Revit.DB.Arc arcElement = (Autodesk.Revit.DB.Arc)crv;

                    XYZ start = arcElement.GetEndPoint(0);
                    XYZ end = arcElement.GetEndPoint(1);

                    PointXYZ pstart = new PointXYZ(start.X, start.Y, start.Z);
                    PointXYZ pend = new PointXYZ(end.X, end.Y, end.Z);
                    // The second tessellation point lies on the arc between its ends. It is stored
                    // third, so an arc is written as start, end and one interior point. With fewer
                    // than two tessellation points nothing is added.
                    IList<XYZ> pts = arcElement.Tessellate();
                    if (pts.Count > 1)
                    {
                        XYZ midpt = pts[1];
                        PointXYZ pmidpt = new PointXYZ(midpt.X, midpt.Y, midpt.Z);
                        Location.Points.Add(pstart);
                        Location.Points.Add(pend);
                        Location.Points.Add(pmidpt);
                        Location.PointsIndices.Add(3);
                        Location._ExportCurveType = ExportCurveType.Arc;
                    }



                }
                // Control points go through GetTransPt, so family mode shifts them, while the line
                // and arc branches above copy their ends unchanged.
                if (crv is Autodesk.Revit.DB.NurbSpline)
                {
                    Location._ExportCurveType = ExportCurveType.NurbSpline;
                    Autodesk.Revit.DB.NurbSpline NurbSpline1 = (Autodesk.Revit.DB.NurbSpline)crv;
                    Location.NurpLight = new ECNurpLight();

                    Location.NurpLight.Degree = NurbSpline1.Degree;

                    foreach (double d in NurbSpline1.Weights)
                    {
                        Location.NurpLight.Weights.Add(d);
                    }
                    foreach (double d in NurbSpline1.Knots)
                    {
                        Location.NurpLight.Knots.Add(d);
                    }
                    foreach (XYZ p in NurbSpline1.CtrlPoints)
                    {

                        Location.Points.Add(GetTransPt(p));

                    }
                    // A single index equal to the number of control points, matching the points
                    // just added.
                    Location.PointsIndices.Add(NurbSpline1.CtrlPoints.Count);

                }
                // Only the ellipse's axes, normal and radii are stored; no point and no
                // PointsIndices entry is added for it.
                if (crv is Autodesk.Revit.DB.Ellipse)
                {
                    Autodesk.Revit.DB.Ellipse ell = (Autodesk.Revit.DB.Ellipse)crv;
                    Location._ExportCurveType = ExportCurveType.Ellipse;
                    Location.EllipseLight = new ECEllipseLight();
                    Location.EllipseLight.Normal = new VectorXYZ(ell.Normal.X, ell.Normal.Y, ell.Normal.Z);
                    Location.EllipseLight.YDirection = new VectorXYZ(ell.YDirection.X, ell.YDirection.Y, ell.YDirection.Z);
                    Location.EllipseLight.XDirection = new VectorXYZ(ell.XDirection.X, ell.XDirection.Y, ell.XDirection.Z);
                    Location.EllipseLight.RadiusX = ell.RadiusX;
                    Location.EllipseLight.RadiusY = ell.RadiusY;


                }
                
            }





        }
        /// <summary>
        /// Takes the first parameter whose upper-cased name is "CROSS-SECTION ROTATION"; when none
        /// matches, dRotation keeps the value from an earlier element.
        /// </summary>
        private void SetRotation(Element ele)
        {
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.ToUpper().Equals("CROSS-SECTION ROTATION"))//cross-section
                {
                    dRotation = p.AsDouble();
                    return;

                }
            }

        }
        /// <summary>
        /// The exact, case-sensitive name "Family and Type" is matched, and its value string
        /// replaces the category name Set_Category_Location_ExportType stored in
        /// Solids.ElementType.
        /// </summary>
        private void SetMemebrType(Element ele)
        {
            foreach (Parameter p in ele.Parameters)
            {
                if (p.Definition.Name.Equals("Family and Type"))
                {


                    Solids.ElementType = p.AsValueString();

                    return;
                }
            }
        }
        


        /// <summary>
        /// Rebuilds _SectionProperties from the given element's parameters. Every double parameter
        /// except "Cost" becomes "name=value=units", with the raw AsDouble value and the saved IFC
        /// unit setting. Along the way it captures "z Justification" into iBeamJustification.
        /// </summary>
        private void ListParameters(Element ele)
        {
            _SectionProperties = new List<string>();
            foreach (Parameter p in ele.Parameters)
            {
                // The justification is read with AsInteger whatever the parameter's storage type;
                // a later match overwrites an earlier one.
                if (p.Definition.Name.Equals("z Justification"))
                {
                    iBeamJustification = p.AsInteger();

                }
                // "Cost" is the only parameter name left out; AddToParameters keeps the same rule.
                if (p.Definition.Name.Equals("Cost") == false)
                {
                    if (p.StorageType == StorageType.Double)
                    {
                         {
                            _SectionProperties.Add(p.Definition.Name + "=" + p.AsDouble().ToString()+"="+LINKo7CurrentGlobalVars._savedState._IFCUnitsRevit.ToString());

                        }
                    }
                }
            }

        }
        /// <summary>
        /// Stores the element's bounding box in the active view into Solids. Outside family mode
        /// the box corners are copied unchanged; in family mode they are mapped through the box's
        /// own Transform and then shifted by GetTransPt.
        /// </summary>
        private void SetMinMaxPoints(Element ele)
        {


            BoundingBoxXYZ boundingBox = ele.get_BoundingBox(LINKo7GV.Doc.ActiveView);
            if (_bFamilyMode)
            {
                Transform trans = boundingBox.Transform;
                XYZ ptmax = boundingBox.Max;
                XYZ ptmin = boundingBox.Min;

                // the resulting min and max have been transformed into the "model" coordinate system
                XYZ minResult = trans.OfPoint(ptmax);
                XYZ maxResult = trans.OfPoint(ptmin);
                Solids.MinPt = GetTransPt(maxResult);
                Solids.MaxPt = GetTransPt(minResult);
            }
            else
            {
                XYZ minResult = boundingBox.Min;
                XYZ maxResult = boundingBox.Max;
                Solids.MinPt = new PointXYZ(minResult.X, minResult.Y, minResult.Z);
                Solids.MaxPt = new PointXYZ(maxResult.X, maxResult.Y, maxResult.Z);
            }







        }
        /// <summary>
        /// Reads the active view's graphic overrides for _ele. Four colours are tested in order and
        /// the last valid one wins, so cut background beats surface foreground, which beats surface
        /// background, which beats cut line. Any exception is swallowed, which leaves the colour
        /// fields as they were.
        /// </summary>
        private void SetColors()
        {
            try
            {
                
                OverrideGraphicSettings overridGraphic = LINKo7GV.Doc.ActiveView.GetElementOverrides(_ele.Id);
                if (overridGraphic != null)
                {
                    Autodesk.Revit.DB.Color color = null;
                    if (overridGraphic.CutLineColor.IsValid)
                    {
                        color = overridGraphic.CutLineColor;
                    }
                    if (overridGraphic.SurfaceBackgroundPatternColor.IsValid)
                    {
                        color = overridGraphic.SurfaceBackgroundPatternColor;
                    }
                    if (overridGraphic.SurfaceForegroundPatternColor.IsValid)
                    {
                        color = overridGraphic.SurfaceForegroundPatternColor;
                    }
                    if (overridGraphic.CutBackgroundPatternColor.IsValid)
                    {
                        color = overridGraphic.CutBackgroundPatternColor;
                    }
                    // Transparency is copied whenever an override object exists, even when no
                    // colour was valid.
                    Solids.Transparency = overridGraphic.Transparency;
                    if (color != null)
                    {

                        Red = color.Red;
                        Green = color.Green;
                        Blue = color.Blue;
                        // _bApplyColor makes SetFaceMesh use this colour instead of the face
                        // material. Generate resets it for each element.
                        _bApplyColor = true;

                    }

                }
            }
            catch (Exception)
            {

                
            }

           
        }


        /// <summary>
        /// Used only for ModelCurve elements; the element is marked as not solid, and through
        /// GetCurve only a straight geometry curve carries points.
        /// </summary>
        private void SetCurves()
        {
            Autodesk.Revit.DB.Curve curve = (((ModelCurve)_ele)).GeometryCurve;
            Solids.IsSolid = false;
            Solids.Curves.Add(GetCurve(curve));
        }
       
        /// <summary>
        /// Meshes an element's geometry at Fine detail, with hidden objects left out. Top-level
        /// solids send each face to SetFaceMesh, meshes go to AddMesh and instances go to DoSolids.
        /// Objects of any other kind are skipped.
        /// </summary>
        private void SetInstanceGeometry(Element ele)
        {
            Options opt = new Options();
            opt.IncludeNonVisibleObjects = false;
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;
            GeometryElement solids = ele.get_Geometry(opt);
            if (solids != null)
            {
                foreach (GeometryObject actObj in solids)
                {
                    Solid solid = actObj as Solid;
                    if (null != solid)
                    {
                        // Reset for each top-level object because DoSolids leaves a composed
                        // instance transform behind in instTransform.
                        instTransform = Transform.Identity;
                        foreach (Face face in solid.Faces)
                        {
                            SetFaceMesh(face);
                        }
                    }
                    else
                    {
                        // Same reset for meshes and instances, so DoSolids starts from identity
                        // and composes only this instance's transform.
                        instTransform = Transform.Identity;
                        if (actObj is Mesh)
                        {
                            Mesh mesh = (Mesh)actObj;
                            AddMesh(mesh);
                        }
                        else
                        {
                            if (actObj is GeometryInstance)
                            {
                                GeometryInstance geomInst = actObj as GeometryInstance;
                                DoSolids(geomInst);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Selection sort of ptArray by ascending Z that applies the same swaps to linelist, so
        /// each line stays paired with its midpoint. Example: Z values [3,1,2] become [1,3,2] after
        /// the first pass and [1,2,3] after the second. linelist must be at least as long as
        /// ptArray; fewer than two points leaves both lists unchanged.
        /// </summary>
        private void SortPointsZ(ref List<XYZ> ptArray, ref List<Autodesk.Revit.DB.Line> linelist)
        {

            if (ptArray.Count < 2)
                return;
            int c;
            int i;
            int j=0;
            XYZ a, b;
            Autodesk.Revit.DB.Line rplineB = null;
            int N = ptArray.Count;

            for (i = 0; i < (N - 1); i++)
            {
                j = i;
                c = i + 1;
                while (c < N)
                {
                    b = ptArray[c];
                    a = ptArray[j];
              
                    // A strict comparison means the earliest of several equal lowest Z values is
                    // kept for each position.
                    if (b.Z < a.Z)
                        j = c;

                    c++;
                }
                XYZ Tpt = ptArray[j];

                ptArray[j] = ptArray[i];
                ptArray[i] = Tpt;
                rplineB = linelist[j];

                linelist[j] = linelist[i];
                linelist[i] = rplineB;

            }
        }


        /// <summary>
        /// Picks a horizontal straight edge of the opening faces, the lowest when blower is true
        /// and the highest otherwise. An edge counts as horizontal when the absolute Z values of
        /// its ends differ by less than 0.001, and it must be longer than a multiple of the wall
        /// width. It returns null when no edge qualifies.
        /// </summary>
        private Autodesk.Revit.DB.Line GetLowerorupperLine(bool blower)
        {


            List<Autodesk.Revit.DB.Line> lowelinelist = new List<Autodesk.Revit.DB.Line>();
            List<XYZ> lowelinePtList = new List<XYZ>();
            // For category value -2000023 with exactly three opening faces, the lower line is the
            // first qualifying edge, flattened to Z = 0 and returned without any sorting.
            if ((int)Category == -2000023 && _OpeningFaceArray.Size == 3 && blower)
            {
                foreach (Face face in _OpeningFaceArray)
                {
                    foreach (CurveLoop curveloop in face.GetEdgesAsCurveLoops())
                    {
                        foreach (Autodesk.Revit.DB.Curve crv in curveloop)
                        {
                            if (crv is Autodesk.Revit.DB.Line)
                            {
                                XYZ start1 = crv.GetEndPoint(0);
                                XYZ end1 = crv.GetEndPoint(1);
                                if (Math.Abs(Math.Abs(start1.Z) - Math.Abs(end1.Z)) < 0.001)
                                {
                                    // With WallWidth 0.5 an edge must be longer than 1.0, so an
                                    // edge only as long as the wall is thick fails this test.
                                    if (start1.DistanceTo(end1) > Solids.WallWidth*2)
                                    {
                                        start1 = new XYZ(start1.X, start1.Y, 0);
                                        end1 = new XYZ(end1.X, end1.Y, 0);
                                        return Autodesk.Revit.DB.Line.CreateBound(start1, end1);
                                    }

                                }
                            }

                        }
                    }
                }
            }
            else
            {
                foreach (Face face in _OpeningFaceArray)
                {
                    foreach (CurveLoop curveloop in face.GetEdgesAsCurveLoops())
                    {
                        foreach (Autodesk.Revit.DB.Curve crv in curveloop)
                        {
                            if (crv is Autodesk.Revit.DB.Line)
                            {
                                XYZ start1 = crv.GetEndPoint(0);
                                XYZ end1 = crv.GetEndPoint(1);
                                if (Math.Abs(Math.Abs(start1.Z) - Math.Abs(end1.Z)) < .001)
                                {
                                    // The general case uses 1.5 times the width: with WallWidth
                                    // 0.5, edges longer than 0.75 are kept.
                                    if (start1.DistanceTo(end1) > Solids.WallWidth * 1.5)
                                    {
                                        XYZ midPt = GeneralUtils.GetMidPoint(start1, end1);
                                        // The cast holds because of the is-Line test above; the
                                        // midpoint is stored alongside to sort by height.
                                        lowelinelist.Add((Autodesk.Revit.DB.Line)crv);
                                        lowelinePtList.Add(midPt);
                                    }

                                }
                            }

                        }
                    }
                }
            }
            if (lowelinelist.Count > 0)
            {
                // After sorting, index 0 holds the line with the lowest midpoint and the last
                // index the highest.
                SortPointsZ(ref lowelinePtList, ref lowelinelist);
                if (blower)
                    return lowelinelist[0];
                else
                    return lowelinelist[lowelinelist.Count - 1];
            }

            return null;

        }
        /// <summary>
        /// Returns the first Arc edge found on the first cylindrical opening face, or null when
        /// there is none.
        /// </summary>
        private Autodesk.Revit.DB.Arc GetArc()
        {
            Autodesk.Revit.DB.Arc sscrv = null;
            foreach (Face face in _OpeningFaceArray)
            {
                if (face is Autodesk.Revit.DB.CylindricalFace)
                {
                    foreach (CurveLoop curveloop in face.GetEdgesAsCurveLoops())
                    {
                        foreach (Autodesk.Revit.DB.Curve crv in curveloop)
                        {
                            if (crv is Autodesk.Revit.DB.Arc)
                            {
                                return (Autodesk.Revit.DB.Arc)crv;

                            }

                        }
                    }
                }

            }
            return sscrv;
        }
        /// <summary>
        /// Runs after Faces is filled, for category values -2000014 and -2000023. It stores the
        /// opening's lower line, upper line and top arc in Solids, each mapped by instTransformWall
        /// and GetTransPt. When both lines exist it also rebuilds the location.
        /// </summary>
        private void DoWindowFrame()
        {
            if (_OpeningFaceArray != null && _OpeningFaceArray.Size > 0)
            {
                
                Autodesk.Revit.DB.Line LowLine = GetLowerorupperLine(true);
                Autodesk.Revit.DB.Line UpLine = GetLowerorupperLine(false);
                // Independent of the two lines, so an opening may yield lines, an arc, or both.
                Autodesk.Revit.DB.Arc UpArc = GetArc();
                if (LowLine != null)
                {
                    XYZ p1 = instTransformWall.OfPoint(LowLine.GetEndPoint(0));
                    XYZ p2 = instTransformWall.OfPoint(LowLine.GetEndPoint(1));
                    CELineLight LowLinel = new CELineLight(GetTransPt(p1), GetTransPt(p2));
                    Solids.LowLine = LowLinel;

                }
                if (UpLine != null)
                {
                    XYZ p1 = instTransformWall.OfPoint(UpLine.GetEndPoint(0));
                    XYZ p2 = instTransformWall.OfPoint(UpLine.GetEndPoint(1));
                    CELineLight UpLinel = new CELineLight(GetTransPt(p1), GetTransPt(p2));
                    Solids.UpLine = UpLinel;
                }
                if (UpArc != null)
                {
                    CEArc Awindow = new CEArc();
                    IList<XYZ> pts = UpArc.Tessellate();
                    if (pts.Count > 1)
                    {

                        XYZ p1 = instTransformWall.OfPoint(UpArc.GetEndPoint(0));
                        XYZ p2 = instTransformWall.OfPoint(UpArc.GetEndPoint(1));
                        Awindow.Pt1 = GetTransPt(p1);
                        Awindow.Pt2 = GetTransPt(p2);
                        // The second tessellation point serves as the arc's interior point, as in
                        // SetLocationCurve.
                        XYZ p3 = pts[1];
                        Awindow.Pt3 = GetTransPt( p3);
                        Solids.UpArc = Awindow;
                    }
                }
                // The lines are read back from Solids, which Generate does not reset, so a line
                // stored for an earlier element also satisfies this test.
                if (Solids.UpLine != null && Solids.LowLine != null)
                {
                    XYZ low1 = new XYZ(Solids.LowLine.StartPt.x, Solids.LowLine.StartPt.y, Solids.LowLine.StartPt.z);
                    XYZ low2 = new XYZ(Solids.LowLine.EndPt.x, Solids.LowLine.EndPt.y, Solids.LowLine.EndPt.z);
                    // The upper points take their Z from the lower line, so the shift below is
                    // horizontal. Example: a lower midpoint (0,0,0) and an upper midpoint
                    // (0,0.4,0) give a centre (0,0.2,0) and a translation (0,0.2,0).
                    XYZ up1 = new XYZ(Solids.UpLine.StartPt.x, Solids.UpLine.StartPt.y,Solids.LowLine.StartPt.z);
                    XYZ up2 = new XYZ(Solids.UpLine.EndPt.x, Solids.UpLine.EndPt.y, Solids.LowLine.EndPt.z);
                    XYZ midpint = GeneralUtils.GetMidPoint(low1, low2);
                    XYZ midpint2 = GeneralUtils.GetMidPoint(up1, up2);
                    Transform trans = Transform.CreateTranslation(GeneralUtils.GetMidPoint(midpint, midpint2) - midpint);
                    low1 =trans.OfPoint(low1);
                    low2 = trans.OfPoint(low2);
                    // A new Location replaces the insertion point added earlier; only the two
                    // shifted lower-line points are kept.
                    Location = new CECurveLight();
                    Location.Points.Add(new PointXYZ(low1.X,low1.Y,low1.Z));
                    Location.Points.Add(new PointXYZ(low2.X, low2.Y, low2.Z));
                    Solids.Location = Location;
                }
            }

        }
        /// <summary>
        /// Adds the face's edges as wireframe curves. For walls, a face generated by any Opening or
        /// FamilyInstance is skipped entirely; floors enter the branch but are never skipped. The
        /// instTransform parameter hides the field, and the caller passes the field's value.
        /// </summary>
        private void ExtractDataFroomLoops(Face face, Transform instTransform, ref CEFaceLight facel)
        {
            bool brtype = true;
            if (_ele != null)
            {
                if (_ele is Wall || _ele is Floor)
                
                {
                    if (_ele is Wall)
                    {
                        Wall wall = ((Wall)_ele) as Wall;
                        foreach (ElementId id in wall.GetGeneratingElementIds(face))
                        {

                            Element elem = LINKo7GV.Doc.GetElement(id);
                            if ((elem is Opening) || (elem is FamilyInstance))
                            {
                                brtype = false;
                            }

                        }
                    }

                }

            }
            if (brtype == false)
                return;
            // A face with no loops, or a null result, adds nothing to the wireframe.
            IList<CurveLoop> loops = face.GetEdgesAsCurveLoops();
           
            if (loops == null)
            {
                return;
            }
            if (loops.Count == 0)
                return;

           
            foreach (CurveLoop lp in loops)
            {

                foreach (Autodesk.Revit.DB.Curve crv in lp)
                {
                    CECurveLight curve = new CECurveLight();
                    
                    if (crv is Autodesk.Revit.DB.Line)
                    {
                        Autodesk.Revit.DB.Line l = (Autodesk.Revit.DB.Line)crv;


                        // Each straight edge becomes its own two-point curve; end points are
                        // mapped by the transform before any family shift.
                        XYZ start1 = instTransform.OfPoint(l.GetEndPoint(0));
                        XYZ end1 = instTransform.OfPoint(l.GetEndPoint(1));
                        if(_bFamilyMode )
                        {
                            curve.Points.Add(GetTransPt(start1));
                            curve.Points.Add(GetTransPt(end1));
                        }
                        else
                        {
                            curve.Points.Add(new PointXYZ(start1.X, start1.Y, start1.Z));
                            curve.Points.Add(new PointXYZ(end1.X, end1.Y, end1.Z));

                        }
                       
                        curve._ExportCurveType = ExportCurveType.Line;
                        facel.WireFrameCurves.Add(curve);


                    }
                    else
                    if (crv is Autodesk.Revit.DB.Arc)
                    {
                        // The try limits a failure to this arc; the other edges of the face are
                        // still added.
                        try
                        {
                            Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)crv;
                            IList<XYZ> pts = arc.Tessellate();
                            XYZ start1 = instTransform.OfPoint(arc.GetEndPoint(0));
                            XYZ end1 = instTransform.OfPoint(arc.GetEndPoint(1));

                            if (pts.Count > 1)
                            {
                                // The interior point is transformed like the ends, so all three
                                // stay in the same frame.
                                XYZ p = instTransform.OfPoint(pts[1]);
                                if (_bFamilyMode)
                                {
                                    curve.Points.Add(GetTransPt(start1));
                                    curve.Points.Add(GetTransPt(end1));
                                    curve.Points.Add(GetTransPt(p));
                                }
                                else
                                {
                                    curve.Points.Add(new PointXYZ(start1.X, start1.Y, start1.Z));
                                    curve.Points.Add(new PointXYZ(end1.X, end1.Y, end1.Z));
                                    curve.Points.Add(new PointXYZ(p.X, p.Y, p.Z));


                                }
                                curve._ExportCurveType = ExportCurveType.Arc;
                                facel.WireFrameCurves.Add(curve);
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                    else
                     if (crv is Autodesk.Revit.DB.Ellipse)
                    {
                        // Ellipse, helix and NURBS edges only get a curve type; they are not added
                        // to facel, so they never appear in the wireframe.
                        curve._ExportCurveType = ExportCurveType.Ellipse;

                    }
                    else
                     if (crv is Autodesk.Revit.DB.CylindricalHelix)
                    {
                        curve._ExportCurveType = ExportCurveType.CylindricalHelix;

                    }
                    else
                     if (crv is Autodesk.Revit.DB.NurbSpline)
                    {
                        curve._ExportCurveType = ExportCurveType.NurbSpline;
                    }




                }

            }



        }
        /// <summary>
        /// Turns one visible face into a CEFaceLight holding wireframe edges, triangles and a
        /// colour. Edge extraction runs first and its errors are ignored. Triangulation and
        /// colouring follow, and any exception there drops the whole face.
        /// </summary>
        private void SetFaceMesh(Face face)
        {
            try
            {

                if (face.Visibility != Visibility.Visible)
                    return;


                CEFaceLight facel = new CEFaceLight();
                try
                {

                    ExtractDataFroomLoops(face, instTransform, ref facel);

                }
                catch (Exception)
                {

                    
                }
                

                // A level of detail of 1 is the finest the Revit triangulation accepts.
                Autodesk.Revit.DB.Mesh mesh = face.Triangulate(1);

                for (int i = 0; i < mesh.NumTriangles; i++)
                {
                    List<uint> indexes = new List<uint>();
                    List<PointXYZ> pts = new List<PointXYZ>();
                    MeshTriangle meshTriangle = mesh.get_Triangle(i);
                    XYZ vertex1 = instTransform.OfPoint(meshTriangle.get_Vertex(0));
                    XYZ vertex2 = instTransform.OfPoint(meshTriangle.get_Vertex(1));
                    XYZ vertex3 = instTransform.OfPoint(meshTriangle.get_Vertex(2));
                    indexes.Add(meshTriangle.get_Index(0));
                    indexes.Add(meshTriangle.get_Index(1));
                    indexes.Add(meshTriangle.get_Index(2));
                    // Vertices were already mapped by instTransform; family mode shifts them
                    // further, as in AddMesh.
                    if (_bFamilyMode)
                    {
                        pts.Add(GetTransPt(vertex1));
                        pts.Add(GetTransPt(vertex2));
                        pts.Add(GetTransPt(vertex3));
                    }
                    else
                    {
                        pts.Add(new PointXYZ(vertex1.X, vertex1.Y, vertex1.Z));
                        pts.Add(new PointXYZ(vertex2.X, vertex2.Y, vertex2.Z));
                        pts.Add(new PointXYZ(vertex3.X, vertex3.Y, vertex3.Z));

                    }
                        facel.m_AllPoints.Add(pts);
                    facel.m_AllIndexes.Add(indexes);

                }
                // With no active override, colour and transparency come from the face's material;
                // an id that resolves to no Material leaves the face colour unset.
                if (_bApplyColor == false)
                {
                    ElementId materialId = face.MaterialElementId;
                    if (materialId != null)
                    {
                        Autodesk.Revit.DB.Material material = LINKo7GV.Doc.GetElement(materialId) as Autodesk.Revit.DB.Material;
                        if (material != null)
                        {
                            facel.Red = material.Color.Red;
                            facel.Green = material.Color.Green;
                            facel.Blue = material.Color.Blue;
                            facel.Transparency = material.Transparency;
                        }
                    }

                }
                else
                {
                    // Override colours replace only the RGB; the face's transparency is left at
                    // its default.
                    facel.Red = Red;
                    facel.Green = Green;
                    facel.Blue = Blue;


                }
                // Reached only when no exception was thrown, so a failing face adds nothing.
                Faces.Add(facel);
            }
            catch (Exception)
            {

            }
        
        }

        /// <summary>
        /// Classifies _ele by category. It sets Category, Solids.ElementType, the spec type, the
        /// structural material and section shape, and the location point or curve. It returns false
        /// when the element has no category, when a floor or wall is met in family mode, or when
        /// any step throws.
        /// </summary>
        private bool Set_Category_Location_ExportType()
        {
            if (_ele.Category == null)
            {
                return false;
            }
            Solids.ElementType = "";
            try
            {
                 Solids.ElementType = _ele.Category.Name;
                // Built-in categories have negative ids; a non-negative id becomes -1, and the
                // final test then returns false.
                if (_ele.Category.Id.Value >= 0)
                    Category = ((BuiltInCategory)(-1));
                else
                    {
                    Category = (BuiltInCategory)_ele.Category.Id.Value;
                    }
                if (Category == BuiltInCategory.OST_Floors)
                {
                    if (_bFamilyMode)
                    {
                        
                        return false;
                    }
                    _ElementSpecType = ElementSpecType.InstanceNative;
                    StructuralMaterialType1 = StructuralMaterialType.Concrete;
                 }
                else
                    if (Category == BuiltInCategory.OST_StructuralColumns)
                {
                    if (_bFamilyMode)
                    {
                        _ElementSpecType = ElementSpecType.FamilyNative;
                    }
                    else
                    {
                        _ElementSpecType = ElementSpecType.InstanceNative;
                    }
                    FamilyInstance famIns = (_ele as FamilyInstance);
                    StructuralMaterialType1 = famIns.StructuralMaterialType;
                    if (famIns.Symbol != null)
                        if (famIns.Symbol.Family != null)
                            StructuralSectionShape1 = famIns.Symbol.Family.StructuralSectionShape;

                    // The insertion point is copied unchanged, without GetTransPt, and gets a
                    // point count of 1.
                    LocationPoint locPoint = (_ele as FamilyInstance).Location as LocationPoint;
                    Location._ExportCurveType = ExportCurveType.Point;
                    if (locPoint != null)
                    {
                       XYZ pt = locPoint.Point;
                       PointXYZ pt1 = new PointXYZ(pt.X, pt.Y, pt.Z);
                       Location.Points.Add(pt1);
                       Location.PointsIndices.Add(1);
                    }
                }
                else
                    if (Category == BuiltInCategory.OST_StructuralFraming)
                {
                    if (_bFamilyMode)
                    {
                        _ElementSpecType = ElementSpecType.FamilyNative;
                    }
                    else
                    {
                        _ElementSpecType = ElementSpecType.InstanceNative;
                    }
                    FamilyInstance famIns = (_ele as FamilyInstance);
                    StructuralMaterialType1 = famIns.StructuralMaterialType;
                    if (famIns.Symbol != null)
                        if (famIns.Symbol.Family != null)
                            StructuralSectionShape1 = famIns.Symbol.Family.StructuralSectionShape;
                    // Line is only the starting type; SetLocationCurve replaces it with Arc,
                    // NurbSpline or Ellipse when the curve is one.
                    Location._ExportCurveType = ExportCurveType.Line;
                    LocationCurve locCurve = (_ele as FamilyInstance).Location as LocationCurve;

                    if (locCurve != null)
                    {
                        Autodesk.Revit.DB.Curve crv = locCurve.Curve;
                        SetLocationCurve(crv);
                        // A located framing member becomes InstanceNative even in family mode.
                        _ElementSpecType = ElementSpecType.InstanceNative;
                    }

                }
                else
                     if (Category == BuiltInCategory.OST_StructuralFoundation)
                {
                    if (_bFamilyMode)
                    {
                        _ElementSpecType = ElementSpecType.FamilyNative;
                    }
                    else
                    {
                        _ElementSpecType = ElementSpecType.InstanceNative;
                    }
                    FamilyInstance famIns = (_ele as FamilyInstance);
                    StructuralMaterialType1 = famIns.StructuralMaterialType;
                    if (famIns.Symbol != null)
                        if (famIns.Symbol.Family != null)
                            StructuralSectionShape1 = famIns.Symbol.Family.StructuralSectionShape;
                    LocationPoint locPoint = (_ele as FamilyInstance).Location as LocationPoint;
                    Location._ExportCurveType = ExportCurveType.Point;
                    if (locPoint != null)
                    {
                        XYZ pt = locPoint.Point;
                        PointXYZ pt1 = new PointXYZ(pt.X, pt.Y, pt.Z);
                        Location.Points.Add(pt1);
                        Location.PointsIndices.Add(1);
                    }

                }
                else
                      if (Category == BuiltInCategory.OST_Walls)
                {
                    if (_bFamilyMode)
                    {

                        return false;
                    }
                    _ElementSpecType = ElementSpecType.InstanceNative;
                    StructuralMaterialType1 = StructuralMaterialType.Concrete;
                    Autodesk.Revit.DB.Wall wall = (_ele as Autodesk.Revit.DB.Wall);
                    WallType wallType = wall.WallType;
                    // Name, family name, unique id and location are filled only when the wall has
                    // a type.
                    if (wallType != null)
                    {
                        Name = wall.Name;
                        FamilyName   = wallType.Name;
                        UniqueId = wallType.UniqueId;
                        Location._ExportCurveType = ExportCurveType.Line;
                        LocationCurve locCurve = (_ele as Autodesk.Revit.DB.Wall).Location as LocationCurve;

                        if (locCurve != null)
                        {
                            Autodesk.Revit.DB.Curve crv = locCurve.Curve;
                            SetLocationCurve(crv);
                            _ElementSpecType = ElementSpecType.InstanceNative;
                        }
                    }
                   


                }
                else
                      if (Category == BuiltInCategory.OST_Stairs || Category == BuiltInCategory.OST_StairsRailing)
                {
                    // Stairs and railings carry no location; they are exported as meshes.
                    UniqueId = _ele.UniqueId;
                    Name = _ele.Name;
                    _ElementSpecType = ElementSpecType.InstanceMesh;


                }
                else
                       if (Category == BuiltInCategory.OST_Windows || Category == BuiltInCategory.OST_Doors)
                {
                    FamilyInstance onewindow = (_ele as FamilyInstance);
                    FamilySymbol wintype = onewindow.Symbol;
                    if (wintype != null)
                    {
                        UniqueId = onewindow.UniqueId;
                        Name = wintype.Name;
                        FamilyName = wintype.Name;
                        Location._ExportCurveType = ExportCurveType.Point;
                        LocationPoint locPoint = onewindow.Location as LocationPoint;
                        if (locPoint != null)
                        {

                            // The point is filled only outside family mode.
                            PointXYZ pt = null;
                            if (_bFamilyMode == false)
                            {


                                pt = new PointXYZ(locPoint.Point.X, locPoint.Point.Y, locPoint.Point.Z);
                            }
                            Location.Points.Add(pt);

                            Location.PointsIndices.Add(1);
                        }


                    }
                    if (_bFamilyMode)
                    {
                        _ElementSpecType = ElementSpecType.FamilyMesh;
                    }
                    else
                    {
                        _ElementSpecType = ElementSpecType.InstanceMesh;
                    }


                }
                else
                       if (Category == BuiltInCategory.OST_Roofs)
                {
                    try
                    {
                        // Each profile curve of a footprint or extrusion roof is appended to
                        // Location through SetLocationCurve, which adds one point count per curve.
                        Location._ExportCurveType = ExportCurveType.PolyLine;
                        if (_ele is FootPrintRoof)
                        {
                            FootPrintRoof FP = (FootPrintRoof)_ele;
                            foreach (ModelCurveArray modelarr in FP.GetProfiles())
                            {
                                foreach (ModelCurve modelcrv in modelarr)
                                {
                                    Autodesk.Revit.DB.Curve curve = (((ModelCurve)modelcrv)).GeometryCurve;
                                    SetLocationCurve(curve);
                                }
                            }
                        }
                        else
                           if (_ele is ExtrusionRoof)
                        {
                            ExtrusionRoof EP = (ExtrusionRoof)_ele;
                            foreach (ModelCurve modelcrv in EP.GetProfile())
                            {

                                Autodesk.Revit.DB.Curve curve = (((ModelCurve)modelcrv)).GeometryCurve;
                                SetLocationCurve(curve);
                            }
                        }
                        if (_bFamilyMode)
                        {
                            _ElementSpecType = ElementSpecType.FamilyMesh;
                        }
                        else
                        {
                            _ElementSpecType = ElementSpecType.InstanceMesh;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                else
                     if (Category == BuiltInCategory.OST_StructuralTruss)
                {

                    // The truss location curve is added first, followed by each member curve, all
                    // in one Location.
                    Truss Trs = (Truss)_ele;
                    LocationCurve locCurve = (Trs as Truss).Location as LocationCurve;

                    if (locCurve != null)
                    {
                        Autodesk.Revit.DB.Curve crv = locCurve.Curve;
                        SetLocationCurve(crv);
                    }
                    foreach (Autodesk.Revit.DB.Curve curve1 in Trs.Curves)
                    {
                        SetLocationCurve(curve1);
                    }
                    // Set after the curves, so it replaces whatever type SetLocationCurve left.
                    Location._ExportCurveType = ExportCurveType.Truss;
                    _ElementSpecType = ElementSpecType.InstanceMesh;
                }
                else
                     if ((int)Category == -2000151)
                {
                    // Category value -2000151 is meshed with no location.
                    _ElementSpecType = ElementSpecType.InstanceMesh;
                }
                else
                      if ((int)Category == -2009030)
                {
                    // Category value -2009030 marks a connection; GenerateSolidFaces then produces
                    // no faces for it.
                    _bConnection = true;
                    _ElementSpecType = ElementSpecType.InstanceMesh;
                }
                else
                    {
                    
                    // Remaining categories: only FamilyInstance elements get a spec type here,
                    // plus a point when their location is a LocationPoint.
                    if (_ele is FamilyInstance)
                    {
                        FamilyInstance fm = (_ele as FamilyInstance);
                        LocationCurve locCurve = (fm as FamilyInstance).Location as LocationCurve;

                        LocationPoint locPoint = fm.Location as LocationPoint;
                        if (locPoint != null)
                        {
                            XYZ pt = locPoint.Point;
                            PointXYZ pt1 = new PointXYZ(pt.X, pt.Y, pt.Z);
                            Location.Points.Add(pt1);
                            Location.PointsIndices.Add(1);
                        }
                        if (_bFamilyMode)
                        {
                            _ElementSpecType = ElementSpecType.FamilyMesh;
                        }
                        else
                        {
                            _ElementSpecType = ElementSpecType.InstanceMesh;
                        }
                    }
                    
                }


                // A spec type still INVALID becomes CrossSection only when _bConnection is set.
                if (_ElementSpecType == ElementSpecType.INVALID)
                {
                    if (_bConnection)
                        _ElementSpecType = ElementSpecType.CrossSection;
                }
                // Success needs a built-in category and a spec type other than the enum's zero
                // value.
                return (((long)Category != -1) && _ElementSpecType != 0);

            }
            catch (Exception)
            {

                // Any exception, such as a null left by an as-cast, makes the element
                // unexportable.
                return false;
            }




        }
        /// <summary>
        /// Builds trfm_FamilyToZero as the translation that moves a reference point to the origin.
        /// That point is the location point, a line's midpoint, or the centre of an arc or ellipse.
        /// With a location that is neither a point nor a curve, it is the middle of Solids'
        /// bounding box. Example: a line from (0,0,0) to (10,0,0) gives a translation (-5,0,0).
        /// </summary>
        private void SetTtansformMatrix(Element ele)
        {
            Autodesk.Revit.DB.Location loc = ele.Location;
            // Without a location the transform is left as it was.
            if (loc == null)
                return;


            #region Family Transform matrix
            if (loc is LocationPoint)
            {
                LocationPoint locPt = (loc as LocationPoint)   ;
                trfm_FamilyToZero = Transform.CreateTranslation
                 (XYZ.Zero - locPt.Point);
                return;

            }
            if (loc is LocationCurve)
            {


                Autodesk.Revit.DB.Curve c = (loc as LocationCurve).Curve;
                if (c is Autodesk.Revit.DB.Line)
                {
                    Autodesk.Revit.DB.Line l = (Autodesk.Revit.DB.Line)c;
                    XYZ pt = GeneralUtils.GetMidPoint(l.GetEndPoint(0), l.GetEndPoint(1));
                    trfm_FamilyToZero = Transform.CreateTranslation(XYZ.Zero - pt);

                    return;

                }
                if (c is Autodesk.Revit.DB.Arc)
                {
                    Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)c;
                    XYZ pt = arc.Center;
                     trfm_FamilyToZero = Transform.CreateTranslation(XYZ.Zero - pt);


                }
                if (c is Autodesk.Revit.DB.Ellipse)
                {
                    Autodesk.Revit.DB.Ellipse ell = (Autodesk.Revit.DB.Ellipse)c;
                    XYZ pt = ell.Center;
                    trfm_FamilyToZero = Transform.CreateTranslation(XYZ.Zero - pt);


                }

            }
            #endregion
            else
            if (Solids.MinPt != null)
            {
                XYZ MinPt = new XYZ(Solids.MinPt.x, Solids.MinPt.y, Solids.MinPt.z);
                XYZ MaxPt = new XYZ(Solids.MaxPt.x, Solids.MaxPt.y, Solids.MaxPt.z);
                XYZ pt1 = GeneralUtils.GetMidPoint(MinPt, MaxPt);
                trfm_FamilyToZero = Transform.CreateTranslation(XYZ.Zero - pt1);

            }



        }
        /// <summary>
        /// Meshes the element unless it is a connection. For five category values it meshes every
        /// dependent element instead of the element itself; otherwise it meshes the element
        /// directly.
        /// </summary>
        private void GenerateSolidFaces(Element ele)
        {
            if (_bConnection)
            {
                return;
            }
            if ((int)Category == -2000023 || (int)Category == -2000014
                 || (int)Category == -2000126 || (int)Category == -2001360 || (int)Category == -2001000)
            {
                // A null filter asks for all dependent elements; each is meshed in turn into the
                // same Faces list.
                foreach (ElementId eleId in ele.GetDependentElements(null))
                {
                    Element olele = LINKo7GV.Doc.GetElement(eleId);
                    SetInstanceGeometry(olele);


                }
            }
            else
            {
                SetInstanceGeometry(ele);
            }
        }
        /// <summary>
        /// For category value -2001330 that has a single location point, replaces it with a
        /// vertical segment. The segment runs from (base level + base offset) to (top level + top
        /// offset). Example: base 0 with offset 1, top 10 with offset 0.5, gives Z from 1 to 10.5.
        /// It returns true only when that replacement happened.
        /// </summary>
        private bool GetElementLevels(Element ele)
        {
            try
            {
                
              
                bool bBaselevel = false;
                bool bToplevel = false;
                double dBaseLevel = 0;
                double dTopLevel = 0;
                double dbaseOffset = 0;
                double dTopOffset = 0;
                // Names are compared upper-cased, so case does not matter, and a later matching
                // parameter overwrites an earlier one.
                foreach (Parameter p in ele.Parameters)
                {
                    if (p.Definition.Name.ToUpper().Equals("BASE LEVEL"))
                    {
                        ElementId eleid = p.AsElementId();
                        Autodesk.Revit.DB.Level lev = LINKo7GV.Doc.GetElement(eleid) as Autodesk.Revit.DB.Level;
                        bBaselevel = true;
                        // A level parameter that resolves to no Level throws here, and the catch
                        // then returns false.
                        dBaseLevel = lev.Elevation;
                    }
                    if (p.Definition.Name.ToUpper().Equals("TOP LEVEL"))
                    {

                        ElementId eleid = p.AsElementId();
                        Autodesk.Revit.DB.Level lev = LINKo7GV.Doc.GetElement(eleid) as Autodesk.Revit.DB.Level;
                        bToplevel = true;
                        dTopLevel = lev.Elevation;

                    }
                    if (p.Definition.Name.ToUpper().Equals("TOP OFFSET"))
                    {
                        dTopOffset = p.AsDouble();
                    }
                    if (p.Definition.Name.ToUpper().Equals("BASE OFFSET"))
                    {
                        dbaseOffset = p.AsDouble();
                    }
                }
                // Requires exactly one location point, which is the insertion point
                // Set_Category_Location_ExportType added.
                if (bBaselevel && bToplevel && Location.Points.Count == 1 && (int)Category == -2001330)
                {


                    double start = dBaseLevel + dbaseOffset;
                    XYZ start1 = new XYZ(Location.Points[0].x, Location.Points[0].y, start);
                    XYZ end1 = new XYZ(Location.Points[0].x, Location.Points[0].y, dTopLevel + dTopOffset);
                    // The list is replaced so the single insertion point becomes a base-to-top
                    // pair with the same X and Y.
                    Location.Points = new List<PointXYZ>();
                    Location.Points.Add(new PointXYZ(start1.X, start1.Y, start1.Z));
                    Location.Points.Add(new PointXYZ(end1.X, end1.Y, end1.Z));
                    return true;
                }
                return false;
            }
            catch (Exception)
            {

                return false ;
            }
        }
        
        /// <summary>
        /// Uses the same filter and format as ListParameters but appends to the existing list, so
        /// the caller must create _SectionProperties first.
        /// </summary>
        private void AddToParameters(Parameter p)
        {
            if (p.Definition.Name.Equals("Cost"))
                return;
            if (p.StorageType == StorageType.Double)
            {
                _SectionProperties.Add(p.Definition.Name + "=" + p.AsDouble().ToString()+"="+LINKo7CurrentGlobalVars._savedState._IFCUnitsRevit.ToString());
            }
        }
        
         
        /// <summary>
        /// Handles elements meant for native export, in five category values only, and returns
        /// false for all others. Family instances get type parameters, member type, rotation or
        /// facing, and a swept profile. Walls and floors get instance and type parameters. It
        /// returns false for precast concrete, for concrete with more than three section
        /// properties, and on any exception.
        /// </summary>
        private bool ExportRevitElement()
        {
            
           
            if ((int)Category == -2001330 ||  (int)Category == -2001320 || (int)Category == -2000011 
                || (int)Category == -2000032 || (int)Category == -2001300)
            {
                try
                {

                    // For category values other than -2001330 the result is ignored, and
                    // GetElementLevels leaves Location unchanged for them.
                    bool bLocalLevelFound = GetElementLevels(_ele);
                    if ((int)Category == -2001330 && bLocalLevelFound == false)
                    {


                        return false;
                    }

                    try
                    {
                        if (_ele is FamilyInstance)
                        {
                            FamilyInstance famIns = (_ele as FamilyInstance);
                            // The parameters listed are those of the symbol, that is the type, not
                            // the instance.
                            ListParameters(famIns.Symbol);
                            
                            SetMemebrType(_ele);
                            if ((int)Category == -2001320)
                            {

                                // Rotation and justification are copied only for category value
                                // -2001320.
                                SetRotation(_ele);
                                Solids.Rotation = dRotation;
                                Solids.iBeamJustification = iBeamJustification;
                            }
                            else if ((int)Category == -2001330)
                            {
                                Solids.ColumnOrientation = new VectorXYZ(((FamilyInstance)_ele).FacingOrientation.X, ((FamilyInstance)_ele).FacingOrientation.Y, ((FamilyInstance)_ele).FacingOrientation.Z);
                            }
                            if (famIns.StructuralMaterialType == StructuralMaterialType.PrecastConcrete)
                            {
                                return false;
                            }
                            if (famIns.StructuralMaterialType == StructuralMaterialType.Concrete)
                            {
                                // Example: a concrete member whose type has four double parameters
                                // other than Cost returns false here.
                                if (_SectionProperties.Count > 3)
                                    return false;
                            }
                            try
                            {
                                // When any call in this chain throws, the element still exports
                                // without a swept profile.
                                Autodesk.Revit.DB.Profile profile = famIns.GetSweptProfile().GetSweptProfile();
                                SetSweepingCurve(profile.Curves);
                            }
                            catch (Exception)
                            {


                            }
                            Solids.Location = Location;
                            return true;

                            
                        }
                        else
                            if (_ele is Wall)
                        {
                            Wall wall = (Wall)_ele;
                            // Wall section properties start empty and collect instance parameters
                            // before type parameters.
                            _SectionProperties = new List<string>();
                            foreach (Parameter p in wall.Parameters)
                            {

                                AddToParameters(p);

                            }
                            foreach (Parameter p in wall.WallType.Parameters)
                            {

                                AddToParameters(p);

                            }
                            return true;
                        }
                        else
                              if (_ele is Floor)
                        {
                            Floor wall = (Floor)_ele;
                            _SectionProperties = new List<string>();
                            foreach (Parameter p in wall.Parameters)
                            {

                                AddToParameters(p);

                            }
                            foreach (Parameter p in wall.FloorType.Parameters)
                            {

                                AddToParameters(p);

                            }
                            return true;
                        }

                    }
                    catch (Exception)
                    {

                        return false;
                    }

                }
                catch (Exception )
                {

                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Finds one planar face normal to vDirection and converts its edge loops into a
        /// CECrossSectionFace. Lines keep two points and arcs three, all mapped by instTransform
        /// and GetTransPt. It returns true only when such a face was found.
        /// </summary>
        private bool DoCrossSection()
        {
          

            // Cleared first, so a face found for an earlier element never counts here.
            _CrossSection = null;
            Options opt = new Options();
            opt.IncludeNonVisibleObjects = false;
            opt.ComputeReferences = true;
            opt.DetailLevel = ViewDetailLevel.Fine;

            GeometryElement solids = _ele.get_Geometry(opt);
            if (solids != null)
            {
                foreach (GeometryObject actObj in solids)
                {
                    Solid solid = actObj as Solid;
                    if (null != solid)
                    {
                        instTransform = Transform.Identity;
                        // The whole geometry element is searched for each top-level solid, and
                        // each match overwrites _CrossSection, so the last matching face wins.
                        DoSolidsForCrossSection(solids);
                    }
                    else
                    {
                       
                        if (actObj is GeometryInstance)
                        {
                            GeometryInstance geomInst = actObj as GeometryInstance;
                            DoSolidsForCrossSection(geomInst.SymbolGeometry);
                        }
                    }
                }
            }



            if (_CrossSection != null)
            {
                CECrossSectionFace csface = new CECrossSectionFace();


                // Only line and arc edges are converted; other curve types on the face are left
                // out of the profile.
                foreach (CurveLoop lp in _CrossSection.GetEdgesAsCurveLoops())
                {

                    foreach (Autodesk.Revit.DB.Curve crv in lp)
                    {
                        if (crv is Autodesk.Revit.DB.Line)
                        {
                            Autodesk.Revit.DB.Line l = (Autodesk.Revit.DB.Line)crv;

                            XYZ start1 = instTransform.OfPoint(l.GetEndPoint(0));
                            XYZ end1 = instTransform.OfPoint(l.GetEndPoint(1));
                            CECurveLight curve = new CECurveLight();
                            curve.Points.Add(GetTransPt(start1));
                            curve.Points.Add(GetTransPt(end1));
                            curve._ExportCurveType = ExportCurveType.Line;
                            csface.m_AllCurves.Add(curve);

                        }
                        else
                        if (crv is Autodesk.Revit.DB.Arc)
                        {
                            Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)crv;
                            IList<XYZ> pts = arc.Tessellate();
                            XYZ start1 = instTransform.OfPoint(arc.GetEndPoint(0));
                            XYZ end1 = instTransform.OfPoint(arc.GetEndPoint(1));

                            if (pts.Count > 1)
                            {

                                // The second tessellation point is stored as the arc's interior
                                // point, after its two ends.
                                XYZ p = instTransform.OfPoint(pts[1]);
                                CECurveLight curve = new CECurveLight();
                                curve._ExportCurveType = ExportCurveType.Arc;
                                curve.Points.Add(GetTransPt(start1));
                                curve.Points.Add(GetTransPt(end1));
                                curve.Points.Add(GetTransPt(p));
                                csface.m_AllCurves.Add(curve);
                            }





                        }


                    }
                }
                // Colours are read again here because section mode never reaches the SetColors
                // call in GenerateOneElement.
                SetColors();





                Solids.CrossSection = csface;
                return true;
            }


            return (_CrossSection != null);

        }
        /// <summary>
        /// Runs the per-element steps in order: family transform, classification, then either the
        /// cross-section, or native export followed by bounding box, opening faces, colours and
        /// meshing. It returns false when classification or native export fails.
        /// </summary>
        private bool GenerateOneElement()
        {
            if (_bFamilyMode)
            {
                if (_ele is Wall)
                {
                    return false;
                }
                // Built before classification because the NURBS location path and every mesh point
                // read it through GetTransPt.
                SetTtansformMatrix(_ele);
            }
            if (!Set_Category_Location_ExportType())
            {


                return false;
            }

            if (_bSectionMode)
            {
                try
                {
                    // When DoCrossSection throws, the empty catch lets execution continue into the
                    // steps below, with section mode still set.
                    return DoCrossSection();
                }
                catch (Exception)
                {
                }


            }
            else if( _ElementSpecType  == ElementSpecType.InstanceNative)
            {
                // Native elements must pass ExportRevitElement; they are not meshed below.
                if (!ExportRevitElement())
                {
                    return false;
                }
            }

            Solids.Name = _ele.Name;



            
            if (_bSectionMode == false)
            {
                SetMinMaxPoints(_ele);
            }
            // For these two category values the host wall's opening faces are collected, and
            // ElementType becomes the symbol's family name.
            if ((int)Category == -2000014 || (int)Category == -2000023)
            {
                SetWindowWall(_ele);
                var famIns = (FamilyInstance)_ele;
                Solids.ElementType = famIns.Symbol.FamilyName;
            }
            // Colours must be read before meshing, since SetFaceMesh decides between override and
            // material colour from _bApplyColor.
            SetColors();
          
            if (_ele is ModelCurve)
            {
                SetCurves();
            }
            else
            {
                // Generate returns true only when Faces is non-empty, so elements that skip this
                // step end with false even after Solids was filled.
                if (_ElementSpecType == ElementSpecType.InstanceMesh || _ElementSpecType == ElementSpecType.FamilyMesh || _ElementSpecType == ElementSpecType.FamilyNative)
                GenerateSolidFaces(_ele);
            }
            Solids.Location = Location;

            return true;
        }
        /// <summary>
        /// Converts the element behind the reference and returns whether usable output was
        /// produced. In section mode that means a cross-section; otherwise it means at least one
        /// face.
        /// </summary>
        public bool Generate(Reference refer)
        {
            _oneRef = refer;
            _ele = LINKo7GV.Doc.GetElement(refer);
            // Faces, bSetSpecTypeOne, Location and the colour flag are reset per call. Solids
            // keeps its earlier contents.
            Faces.Clear();
            bSetSpecTypeOne = false;
            _bApplyColor = false;
            Location = new CECurveLight();
            if(!GenerateOneElement())
            {
                return false;

            }
            // In section mode, success means that DoCrossSection stored a profile in Solids.
            if (_CrossSection != null && _bSectionMode)
            {
                return (Solids.CrossSection != null);
            }
           

            if (Faces.Count > 0)
            {


                Solids.Faces = Faces;
                Solids.Location = Location;
                // The window frame step runs only after faces were produced, using the opening
                // faces SetWindowWall collected.
                if ((int)Category == -2000014 || (int)Category == -2000023)
                {

                    DoWindowFrame();


                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Framing (category value -2001320) looks for faces normal to X. Others look for faces
        /// normal to Z.
        /// </summary>
        private void DoSolidsForCrossSection(GeometryElement solids)
        {
            
            // Category value -2001320 looks for faces normal to X; every other category looks for
            // faces normal to Z.
            if ((int)Category == -2001320)
            {
                vDirection = new XYZ(1,0,0);
            }
            else
            {
                vDirection = XYZ.BasisZ;
            }


            foreach (GeometryObject actObj in solids)
            {
                if (actObj is Solid)
                {
                    foreach (Face face in (actObj as Solid).Faces)
                    {
                        if (face is PlanarFace)
                        {
                            // Only planar faces are tested, and Util.IsParallel decides whether
                            // the face normal matches vDirection.
                            if (Util.IsParallel(vDirection, (face as PlanarFace).FaceNormal))
                            {





                                _CrossSection = face as PlanarFace;
                                // The break ends the search within this solid only; later solids
                                // and instances can still replace the face.
                                break;



                            }

                        }

                    }
                }
                else
                {
                    if (actObj is GeometryInstance)
                    {
                        GeometryInstance geomInst = actObj as GeometryInstance;
                        // Nested instances are searched through their symbol geometry with the
                        // same direction.
                        DoSolidsForCrossSection(geomInst.SymbolGeometry);
                    }

                }
            }

        }
        /// <summary>
        /// Converts a swept profile's curves into a CECrossSectionFace and stores it in Solids,
        /// replacing any earlier cross-section. Lines and arcs are mapped by instTransform and, in
        /// family mode, GetTransPt. NURBS curves keep degree, weights, knots and control points,
        /// and ellipses keep their axes and radii. Other curve types are dropped.
        /// </summary>
        private void SetSweepingCurve(CurveArray curves)
        {
            CECrossSectionFace csface = new CECrossSectionFace();
            List<CECurveLight> curveloop = new List<CECurveLight>();
            foreach (Autodesk.Revit.DB.Curve crv in curves)
            {
                CECurveLight curve = new CECurveLight();

                if (crv is Autodesk.Revit.DB.Line)
                {
                    Autodesk.Revit.DB.Line l = (Autodesk.Revit.DB.Line)crv;

                    XYZ start1 = instTransform.OfPoint(l.GetEndPoint(0));
                    XYZ end1 = instTransform.OfPoint(l.GetEndPoint(1));
                    if (_bFamilyMode)
                    {
                        curve.Points.Add(GetTransPt(start1));
                        curve.Points.Add(GetTransPt(end1));
                    }
                    else
                    {
                        curve.Points.Add(new PointXYZ(start1.X, start1.Y, start1.Z));
                        curve.Points.Add(new PointXYZ(end1.X, end1.Y, end1.Z));


                    }
                    curve._ExportCurveType = ExportCurveType.Line;
                    curveloop.Add(curve);
                }
                else
                if (crv is Autodesk.Revit.DB.Arc)
                {
                    try
                    {
                        Autodesk.Revit.DB.Arc arc = (Autodesk.Revit.DB.Arc)crv;
                        IList<XYZ> pts = arc.Tessellate();
                        XYZ start1 = instTransform.OfPoint(arc.GetEndPoint(0));
                        XYZ end1 = instTransform.OfPoint(arc.GetEndPoint(1));

                        // An arc whose tessellation has fewer than two points is dropped, as is
                        // any arc that throws.
                        if (pts.Count > 1)
                        {

                            XYZ p = instTransform.OfPoint(pts[1]);
                            if (_bFamilyMode)
                            {
                                curve.Points.Add(GetTransPt(start1));
                                curve.Points.Add(GetTransPt(end1));
                                curve.Points.Add(GetTransPt(p));
                            }
                            else
                            {
                                curve.Points.Add(new PointXYZ(start1.X, start1.Y, start1.Z));
                                curve.Points.Add(new PointXYZ(end1.X, end1.Y, end1.Z));
                                curve.Points.Add(new PointXYZ(p.X, p.Y, p.Z));


                            }
                            curve._ExportCurveType = ExportCurveType.Arc;
                            curveloop.Add(curve);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // The type tests are exclusive, so this separate if never repeats a curve already
                // handled as a line or arc.
                if (crv is Autodesk.Revit.DB.NurbSpline)
                {
                    curve._ExportCurveType = ExportCurveType.NurbSpline;
                    Autodesk.Revit.DB.NurbSpline NurbSpline1 = (Autodesk.Revit.DB.NurbSpline)crv;
                    curve.NurpLight = new ECNurpLight();

                    curve.NurpLight.Degree = NurbSpline1.Degree;

                    foreach (double d in NurbSpline1.Weights)
                    {
                        curve.NurpLight.Weights.Add(d);
                    }
                    foreach (double d in NurbSpline1.Knots)
                    {
                        curve.NurpLight.Knots.Add(d);
                    }
                    foreach (XYZ p in NurbSpline1.CtrlPoints)
                    {

                        curve.Points.Add(GetTransPt(p));

                    }
                    // One index equal to the control-point count, matching SetLocationCurve's
                    // NURBS output.
                    curve.PointsIndices.Add(NurbSpline1.CtrlPoints.Count);
                    curveloop.Add(curve);
                }
                if (crv is Autodesk.Revit.DB.Ellipse)
                {
                    Autodesk.Revit.DB.Ellipse ell = (Autodesk.Revit.DB.Ellipse)crv;
                    curve._ExportCurveType = ExportCurveType.Ellipse;
                    curve.EllipseLight= new ECEllipseLight();
                    curve.EllipseLight.Normal = new VectorXYZ(ell.Normal.X, ell.Normal.Y, ell.Normal.Z);
                    curve.EllipseLight.YDirection = new VectorXYZ(ell.YDirection.X, ell.YDirection.Y, ell.YDirection.Z);
                    curve.EllipseLight.XDirection = new VectorXYZ(ell.XDirection.X, ell.XDirection.Y, ell.XDirection.Z);
                    curve.EllipseLight.RadiusX = ell.RadiusX;
                    curve.EllipseLight.RadiusY = ell.RadiusY;
                    curveloop.Add(curve);


                }

             }


            // The list replaces the face's curves, so the profile holds only the curves converted
            // in this call.
            csface.m_AllCurves = curveloop;
            Solids.CrossSection = csface;

        }
    }
}
