using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.ViewModels;
using FenveLor.Views;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using Util = FenveLor.HelperClasses.Util;


namespace FenveLor.Models
{
    /// <summary>
    /// One instance keeps state between calls: the mapping being processed, its colour, scratch
    /// points, the current level, the cached piping system type and the port map. The creator
    /// methods read that state rather than taking parameters, and they need an open Revit
    /// transaction, which the public methods start. The public methods set the state for each
    /// mapping before dispatching, so calls on one instance have to run one after another.
    /// </summary>
    public class RevitElementCreator
    {
        #region Private Properties
        /// <summary>
        /// Level for the current placement. SetLevel clears it and then fills it with a level near
        /// the given height or with a new one. After any SetLevel call it therefore belongs to the
        /// point last passed in. Pipes, temporary pipes, footings, beams, columns and steel
        /// instances are all placed on it.
        /// </summary>
        private Level _Level;
        /// <summary>
        /// UID stamped on model curves and text notes through SetBasicGuid, and recorded in the
        /// saved state by AddDataToFitting1. Only AutoRoutePipe and CreateCurrentInstances copy it
        /// from the current mapping. The other entry points stamp whatever value it held after the
        /// last of those runs on this instance.
        /// </summary>
        private string csUID = "";
        /// <summary>
        /// Time stamp written beside csUID. It is taken once, when the instance is built, and
        /// formatted with the current culture. Every element made by one instance therefore carries
        /// the same text, even when the run lasts a long time or spans several entry-point calls.
        /// </summary>
        private string csTime = DateTime.Now.ToString();
        /// <summary>
        /// Port map from exported port indices, kept as text, to the element that owns each port.
        /// SetExistingConnectors clears and refills it from the document, AddConnectors appends to
        /// it, and Get1Connector searches it front to back, so the first element registered for an
        /// index is the one used.
        /// </summary>
        private List<PartPort> _PartPorts = new List<PartPort>();
        /// <summary>
        /// Colour of the entity being processed. The entry points and SetColors copy it from the
        /// exported curve before any creator runs. Every creator passes these three fields to
        /// ApplyColorInVew, SetPlantGuid or the global colour lists, so a creator called without
        /// that step would paint with the previous entity's colour.
        /// </summary>
        private int Red = 0;
        private int Green = 0;
        private int Blue = 0;
        #endregion

        #region Pipe Property
        /// <summary>
        /// The mapping currently being processed. Most creators read and write this field rather
        /// than a parameter, so each loop assigns it before calling them. CreateFace,
        /// CreateDirectShape and CreateOneGemotry store the new element id here even though they
        /// are also handed a mapping by reference.
        /// </summary>
        private ElementMapping _OneElement;
        /// <summary>
        /// Category that selects the type lookup and decides between beam and column. The plant
        /// branches copy it from the mapping, and SetStructuralGemoetrydata fills it for structural
        /// data. While it is INVALID, FamilySymbolExistsinProject finds nothing and the type has to
        /// come from the family file.
        /// </summary>
        private BuiltInCategory Category = BuiltInCategory.INVALID;
        /// <summary>
        /// Scratch points shared by the curve creators, CreatePID, CreateCross and the structural
        /// path. Because they are fields, a creator that returns before writing them leaves the
        /// previous entity's values. The footing, beam and column placements read them after
        /// SetStructuralGemoetrydata has filled them.
        /// </summary>
        private XYZ pt1 = XYZ.Zero;
        private XYZ pt2 = XYZ.Zero;
        /// <summary>
        /// Member length filled by SetStructuralGemoetrydata. Framing and columns are placed only
        /// when it is above zero; foundations do not look at it.
        /// </summary>
        private double dlength = 0;
        /// <summary>
        /// One inch in feet, 1/12 or about 0.0833, because Revit's internal length unit is the
        /// foot.
        /// </summary>
        private const double _inch = 1.0 / 12.0;
        /// <summary>
        /// Piping system type passed to every Pipe.Create. SetPipeSystemType fills it on first use
        /// and afterwards leaves it as it is, so every pipe and temporary pipe made by one instance
        /// shares the same system.
        /// </summary>
        private PipingSystemType _pipingSystemType;
        #endregion
        public RevitElementCreator()
        {
        }
        /// <summary>
        /// Scale applied to every coordinate that GetDouble parses. It returns 1, so a parsed value
        /// such as 2.5 reaches the point as 2.5.
        /// </summary>
        private double GetScalefactor()
        {
            return 1;
        }
        /// <summary>
        /// A value that fails to parse becomes 0, because TryParse overwrites the initial 1 on
        /// failure. The scale factor is always 1, so the parsed value is returned unchanged.
        /// </summary>
        private double GetDouble(string s)
        {
            double d = 1;
            // The invariant culture makes '.' the decimal separator on every machine, so '2.5'
            // parses as 2.5 even where the user's locale writes 2,5. The text was already split on
            // commas, so no comma reaches this call as a group separator.
            double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d);
            return d * GetScalefactor();
        }
        private bool bVector = false;

        /// <summary>
        /// pt is written only when there are exactly three comma-separated parts. On any other
        /// input the caller's previous point stays in place.
        /// </summary>
        private bool GetPoint(string s, ref XYZ pt)
        {
            try
            {
                // bVector records whether the incoming point equalled BasisX. Nothing in this file
                // reads it.
                bVector = false;
                if (GeomUtil.IsEqual(pt,XYZ.BasisX))
                {
                    bVector = true;
                }
                // Expects text such as '1.5,2,0'. Each part goes through GetDouble, so a part that
                // fails to parse becomes 0 while the point still counts as read: '1,x,3' yields
                // (1,0,3) and returns true. '1,2' or '1,2,3,4' have the wrong number of parts and
                // return false.
                string[] sa = s.Split(',');
                if (sa.Length == 3)
                {
                    double dx = GetDouble(sa[0]);
                    double dy = GetDouble(sa[1]);
                    double dz = GetDouble(sa[2]);
                    pt = new XYZ(dx, dy, dz);
                    return true;
                }
                return false;
            }
            catch
            {
                // A null string makes Split throw and lands here, leaving the caller's point as it
                // was.
                return false;
            }
        }
        /// <summary>
        /// Marks a mapping as failed for the user interface by clearing bCreated and giving it a
        /// red fill. Callers set green with bCreated true on success, so whichever of the two calls
        /// comes last decides what a mapping shows.
        /// </summary>
        private void SetRedColor(ref ElementMapping map)
        {
            map.bCreated = false;
            map.FillColor = new SolidColorBrush(Colors.Red);
        }
        /// <summary>
        /// Draws a closed ellipse as a model curve on a sketch plane through its centre. An entity
        /// that is not a CEEllipse, or a created curve that is not a ModelEllipse, returns false
        /// and leaves the mapping's colour alone; only an exception from the API marks it red.
        /// </summary>
        private bool CreateEllipse(ref ElementMapping map)
        {
            try
            {
                CEEllipse pce = map.ExportEnt._Curve as CEEllipse;
                if (pce == null)
                {
                    return false;
                }
                // LKoConvert produces the centre. The normal and both axes are copied component by
                // component, so they reach Revit without passing through that conversion.
                pt1 = GeneralUtils.LKoConvert(pce.Position);
                XYZ norm = new XYZ(pce.Normal.x, pce.Normal.y, pce.Normal.z);
                var radiusX = pce.MajorRadius;
                var radiusY = pce.MinorRadius;
                double start = 0;
                // A parameter range of 0 to 2π makes the curve a full, closed ellipse rather than
                // an elliptical arc.
                double end = 2 * Math.PI;
                // Both axes are normalised because Ellipse.CreateCurve takes axis directions and
                // radii separately. The lengths of the exported axis vectors play no part; only
                // MajorRadius and MinorRadius set the size.
                XYZ majorAxis = new XYZ(pce.MajorAxis.x, pce.MajorAxis.y, pce.MajorAxis.z).Normalize();
                XYZ minorAxis = new XYZ(pce.MinorAxis.x, pce.MinorAxis.y, pce.MinorAxis.z).Normalize();

                Curve curve = Ellipse.CreateCurve(pt1, radiusX, radiusY, majorAxis, minorAxis, start, end);

                // A model curve must lie in its sketch plane, so the plane is built from the
                // entity's own normal through the centre rather than from a fixed plane.
                SketchPlane sp1 = GeneralUtils.GetSketchPlane(norm, pt1);
                // The cast yields null when the created model curve is not a ModelEllipse. That
                // path returns false without a red mark.
                ModelEllipse CModelLine1 = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(curve, sp1) as ModelEllipse;
                if (CModelLine1 != null)
                {
                    // SetBasicGuid stores the UID and time stamp on the curve. Model curves do not
                    // set ElementId, so this stamp and the colour below are the only data written
                    // on them.
                    SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);
                        
                    GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                    return true;
                }

                return false;
            }
            catch
            {
                SetRedColor(ref map);
                return false;
            }
        }
        /// <summary>
        /// Draws a full circle of the exported radius as a model curve on a plane through its
        /// centre. Failure handling matches CreateEllipse: a wrong entity or curve type returns
        /// false, and an API exception marks the mapping red.
        /// </summary>
        private bool CreateCircle(ref ElementMapping map)
        {
            try
            {
                CECircle pce = map.ExportEnt._Curve as CECircle;
                if (pce == null)
                {
                    return false;
                }
                pt1 = GeneralUtils.LKoConvert(pce.Position);
                XYZ norm = new XYZ(pce.Normal.x, pce.Normal.y, pce.Normal.z);
                var radius = pce.Radius;
                // The plane carries both the orientation and the centre, so the arc needs only the
                // radius and the angle range; 0 to 2π closes it.
                Arc arc = Arc.Create(Plane.CreateByNormalAndOrigin(norm, pt1), radius, 0, 2 * Math.PI);
                SketchPlane sp1 = GeneralUtils.GetSketchPlane(norm, pt1);
                ModelArc CModelLine1 = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(arc, sp1) as ModelArc;
                if (CModelLine1 != null)
                {
                    SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);
                        
                    GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                    return true;
                }
                return false;
            }
            catch
            {
                SetRedColor(ref map);
                return false;
            }
        }
        /// <summary>
        /// Creates one model line between the exported end points. Entities that are not lines, and
        /// lines that are too short, return false with no mark; an API exception marks the mapping
        /// red.
        /// </summary>
        private bool CreateLine(ref ElementMapping map)
        {
            try
            {
                CELine pce = map.ExportEnt._Curve as CELine;
                if (pce == null)
                {
                    return false;
                }
                // Both ends pass through LKoConvert, so the length test below is made on converted
                // coordinates.
                pt1 = GeneralUtils.LKoConvert(pce.StartPt);
                pt2 = GeneralUtils.LKoConvert(pce.EndPt);
                // Lines shorter than 0.005 (for example 0.004 apart) are skipped before
                // Line.CreateBound, which rejects segments that are too short.
                if (pt1.DistanceTo(pt2) < 0.005)
                {
                    return false;
                }
                // The sketch plane must contain the line. Its normal comes from GetNormalFrom2Pts
                // and it passes through pt1, and NewModelCurve then places the line in that plane.
                XYZ norm = GeneralUtils.GetNormalFrom2Pts(pt1, pt2);
                SketchPlane sp1 = GeneralUtils.GetSketchPlane(norm, pt1);
                Autodesk.Revit.Creation.Document cr = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create;
                // CreatePID skips segments at the same 0.005 threshold, so short lines are dropped
                // the same way on both paths.
                Line line1 = Line.CreateBound(pt1, pt2);
                ModelLine CModelLine1 = cr.NewModelCurve(line1, sp1) as ModelLine;
                if (CModelLine1 != null)
                {
                    SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);
                        
                    GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                    return true;
                }
                return false;
            }
            catch
            {
                SetRedColor(ref map);
                return false;
            }
        }
        /// <summary>
        /// Builds a model arc through three exported points. A wrong entity type or a chord at or
        /// below the minimum length returns false with no mark; an API exception marks the mapping
        /// red.
        /// </summary>
        private bool CreateArc(ref ElementMapping map)
        {
            try
            {
                XYZ pt3 = XYZ.Zero;
                CEArc pce = map.ExportEnt._Curve as CEArc;
                if (pce == null)
                {
                    return false;
                }
                // Arc.Create takes the two ends first and a point on the arc last, so Pt1 and Pt2
                // are the ends and Pt3 the interior point. Swapping them would produce a different
                // arc.
                pt1 = GeneralUtils.LKoConvert(pce.Pt1);
                pt2 = GeneralUtils.LKoConvert(pce.Pt2);
                pt3 = GeneralUtils.LKoConvert(pce.Pt3);
                // Both chords must exceed the minimum length. An arc with a degenerate segment
                // returns false and is not marked red.
                if (pt1.DistanceTo(pt2) > LINKo7GV._dMinLength && pt2.DistanceTo(pt3) > LINKo7GV._dMinLength)
                {
                    Arc arc = Arc.Create(pt1, pt2, pt3);
                    // The arc's own normal defines the plane, so an arc in any orientation gets a
                    // sketch plane that contains it.
                    SketchPlane sp1 = GeneralUtils.GetSketchPlane(arc.Normal, pt1);
                    ModelArc CModelLine1 = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(arc, sp1) as ModelArc;
                    if (CModelLine1 != null)
                    {
                        SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);

                        GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                SetRedColor(ref map);
                return false;
            }
        }
        /// <summary>
        /// Copies the entity colour into the shared fields. The entry points already do the same
        /// before CreateOneGemotry, which calls this again, so the colour is set twice with the
        /// same values.
        /// </summary>
        private void SetColors(ElementMapping map)
        {
            Red = map.ExportEnt._Curve.Red;
            Green = map.ExportEnt._Curve.Green;
            Blue = map.ExportEnt._Curve.Blue;
        }
        /// <summary>
        /// Turns a four-corner face into a thin Generic Model DirectShape. A wrong entity type
        /// returns false; the new id is stored on _OneElement.
        /// </summary>
        private bool CreateFace(ref ElementMapping map)
        {
            // This method has no try block. An exception thrown by Line.CreateBound or the
            // extrusion propagates to the caller.
            CEFace pcm = map.ExportEnt._Curve as CEFace;
            if (pcm == null)
            {
                return false;
            }
            // The corners are joined in the order 1, 2, 3, 4 and back to 1, so the exported
            // corners have to run around the face in sequence for the loop to be valid.
            pt1 = GeneralUtils.LKoConvert(pcm._pt1);
            pt2 = GeneralUtils.LKoConvert(pcm._pt2);
            XYZ pt3 = GeneralUtils.LKoConvert(pcm._pt3);
            XYZ pt4 = GeneralUtils.LKoConvert(pcm._pt4);
            Line line1 = Line.CreateBound(pt1, pt2);
            Line line2 = Line.CreateBound(pt2, pt3);
            Line line3 = Line.CreateBound(pt3, pt4);
            Line line4 = Line.CreateBound(pt4, pt1);
            List<CurveLoop> loops = new List<CurveLoop>();
            // The extrusion always runs along Z, whatever plane the four corners lie in.
            XYZ projectionDirection = XYZ.BasisZ;
            CurveLoop profile = CurveLoop.Create(new List<Curve>() { line1, line2, line3, line4 });
            loops.Add(profile);
            // The quad is extruded 0.01 along Z to make a thin solid, because a DirectShape needs
            // volume geometry rather than a bare face.
            Solid geometry = GeometryCreationUtilities.CreateExtrusionGeometry(loops, projectionDirection, 0.01);
            if (geometry != null)
            {
                IList<GeometryObject> geoms = new List<GeometryObject>();
                geoms.Add(geometry);
                DirectShape ds = DirectShape.CreateElement(LINKo7GV.Doc, new ElementId(BuiltInCategory.OST_GenericModel));
                if (ds != null)
                {
                    // CreateDirectShape writes the same ApplicationId and ApplicationDataId pair,
                    // so faces and other shapes from this import carry the same tag.
                    ds.ApplicationId = "PLANTo3";
                    ds.ApplicationDataId = "PLANTo3Geom";
                    ds.SetShape(geoms, DirectShapeTargetViewType.Default);
                    // The id is written to the shared _OneElement and not to map. Callers always
                    // pass _OneElement, so the two are the same object here.
                    _OneElement.ElementId = ds.Id;
                    return true;
                }
                else
                {
                    SetRedColor(ref map);
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Creates model lines, arcs, circles and text notes from the drawing data of the element
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        private bool CreatePID(ref ElementMapping map)
        {
            bool bret = false;
            try
            {
                // _objData5 is a list of records. Each record is a list of token collections, and
                // each collection holds keywords followed by their operands, for example LINE, a
                // start point and an end point.
                List<List<StringCollection>> obj5 = map.ExportEnt._Curve._objData5;
                foreach (List<StringCollection> list2 in obj5)
                {
                    // Empty records are skipped. A null record would throw and end the whole walk
                    // in the catch below.
                    if (list2.Count == 0)
                    {
                        continue;
                    }
                    for (int ii = 0; ii < list2.Count; ii++)
                    {
                        StringCollection stringCollection = list2[ii];
                        for (int jj = 0; jj < stringCollection.Count; jj++)
                        {
                            string ss = stringCollection[jj];
                            // Operands are read at fixed offsets after the keyword. A collection
                            // that ends before the operands it needs throws on the index, which
                            // ends the walk and marks the whole mapping red.
                            if (ss.Equals("LINE"))
                            {
                                if (GetPoint(stringCollection[jj + 1], ref pt1))
                                {
                                    if (GetPoint(stringCollection[jj + 2], ref pt2))
                                    {
                                        // Segments shorter than 0.005 are skipped, the same
                                        // threshold CreateLine uses.
                                        if (pt1.DistanceTo(pt2) >= 0.005)
                                        {
                                            XYZ norm = GeneralUtils.GetNormalFrom2Pts(pt1, pt2);
                                            SketchPlane sp1 = GeneralUtils.GetSketchPlane(norm, pt1);
                                            Autodesk.Revit.Creation.Document cr = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create;
                                            Line line = Line.CreateBound(pt1, pt2);
                                            ModelLine CModelLine1 = cr.NewModelCurve(line, sp1) as ModelLine;
                                            if (CModelLine1 != null)
                                            {
                                                SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);
                                                GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                                            }
                                        }
                                    }
                                }
                                // The skip runs even when a point fails to parse, so a bad LINE
                                // never puts the parser out of step with the tokens that follow.
                                jj += 2;
                            }
                            else if (ss.Equals("ATTRIBUTE") || ss.Equals("TEXT"))
                            {
                                // TEXT and ATTRIBUTE share one layout: the position at offset 1,
                                // the angle at offset 2 and the text at offset 3.
                                if (GetPoint(stringCollection[jj + 1], ref pt1))
                                {
                                    // The document's default text note type is used for every
                                    // note. If the document has none, GetElement returns null and
                                    // reading its Id throws into the outer catch, which marks the
                                    // mapping red.
                                    ElementId elementId = LINKo7GV.Doc.GetDefaultElementTypeId(ElementTypeGroup.TextNoteType);
                                    TextNoteType textnote = LINKo7GV.Doc.GetElement(elementId) as TextNoteType;
                                    TextNoteOptions textNoteOption = new TextNoteOptions();
                                    textNoteOption.HorizontalAlignment = HorizontalTextAlignment.Left;
                                    textNoteOption.TypeId = textnote.Id;
                                    var font = new FilteredElementCollector(LINKo7GV.Doc)
                                    .OfCategory(BuiltInCategory.OST_Views)
                                    .Select(e =>
                                    {
                                        return e;
                                    }).FirstOrDefault();
                                    // The text at offset 3 is used exactly as exported.
                                    string s1 = stringCollection[jj + 3];
                                    double tt;
                                    // The angle is parsed with the invariant culture, as in
                                    // GetDouble. Any value above 15 turns the text vertical, so 20
                                    // gives a rotation of π/2 and 10 gives 0.
                                    double.TryParse(stringCollection[jj + 2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out tt);
                                    if (tt > 15)
                                    {
                                        textNoteOption.Rotation = Math.PI / 2;
                                    }
                                    // Text notes belong to a single view, so each one goes into
                                    // whichever view is active when the import runs.
                                    TextNote txtNote = TextNote.Create(LINKo7GV.Doc, LINKo7GV.Doc.ActiveView.Id, pt1, s1, textNoteOption);
                                    if (txtNote != null)
                                    {
                                        SchemaUtils.SetBasicGuid(txtNote, csUID, csTime);
                                        GeneralUtils.ApplyColorInVew(txtNote.Id, Red, Green, Blue);
                                    }
                                    // This skip sits inside the point check. When the text point
                                    // fails to parse, the loop moves on one token at a time and
                                    // reads the operands as keywords.
                                    jj += 3;
                                }
                            }else
                            if (ss.Equals("ARC"))
                            {
                                // ARC has seven operands. Offset 1 is parsed but only decides
                                // whether to go on; offset 2 is the point on the arc, offsets 4
                                // and 5 are its ends, and offsets 3, 6 and 7 are not read.
                                if (GetPoint(stringCollection[jj + 1], ref pt1))
                                {
                                    XYZ pt2 = XYZ.Zero;
                                    XYZ pt3 = XYZ.Zero;
                                    XYZ ptOnArc = XYZ.Zero;
                                    if (GetPoint(stringCollection[jj + 4], ref pt2))
                                    {
                                        if (GetPoint(stringCollection[jj + 5], ref pt3))
                                        {
                                            if (GetPoint(stringCollection[jj + 2], ref ptOnArc))
                                            {
                                                // P&ID arcs always go on a horizontal plane through
                                                // the origin, whatever the Z of their points.
                                                Plane CPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), XYZ.Zero);
                                                // A new sketch plane is created for each arc in the
                                                // record.
                                                SketchPlane sp1 = SketchPlane.Create(LINKo7GV.Doc, CPlane);

                                                Autodesk.Revit.Creation.Document cr = LINKo7GV.Doc.Create;
                                                // The arc runs from the points at offsets 4 and 5
                                                // and passes through the point at offset 2, so the
                                                // token order is not the curve order.
                                                Arc line1 = Arc.Create(pt2, pt3, ptOnArc);
                                                ModelArc CModelLine1 = cr.NewModelCurve(line1, sp1) as ModelArc;
                                                if (CModelLine1 != null)
                                                {
                                                    SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);
                                                    GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Together with the loop's own increment, the next token read is
                                // at offset 8, just past the seven operands.
                                jj += 7;
                            }else
                            if (ss.Equals("CIRCLE"))
                            {
                                // CIRCLE has its centre at offset 1 and its radius at offset 2,
                                // and it is always drawn on a horizontal plane through the centre.
                                if (GetPoint(stringCollection[jj + 1], ref pt1))
                                {
                                    double dVal = 0;
                                    // A radius that does not parse skips the circle. Its two
                                    // operands are still skipped below, so the walk stays in step.
                                    if (double.TryParse(stringCollection[jj + 2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dVal))
                                    {
                                        // This inner catch drops only a circle that Revit rejects.
                                        // The walk goes on and the mapping is not marked red.
                                        try
                                        {
                                            XYZ norm = XYZ.BasisZ;
                                            Arc arc = Arc.Create(Plane.CreateByNormalAndOrigin(norm, pt1), dVal, 0, 2 * Math.PI);
                                            SketchPlane sp1 = GeneralUtils.GetSketchPlane(norm, pt1);
                                            ModelArc CModelLine1 = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(arc, sp1) as ModelArc;
                                            if (CModelLine1 != null)
                                            {
                                                SchemaUtils.SetBasicGuid(CModelLine1, csUID, csTime);
                                                GeneralUtils.ApplyColorInVew(CModelLine1.Id, Red, Green, Blue);
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                jj += 2;
                            }
                        }
                    }
                }
                // Success means the tokens were walked without an exception. It does not mean that
                // any element was created.
                bret = true;
            }
            catch
            {
                // Any exception not caught above ends the walk. Elements made before it stay in
                // the transaction, and the mapping is marked red.
                SetRedColor(ref map);
            }
            return bret;
        }
        /// <summary>
        /// Uses a single transaction for the whole _ElementMaps list. Any exception skips Commit,
        /// so disposing the transaction rolls back everything, including elements already created,
        /// and the error is shown.
        /// </summary>
        public void CreateFromGeometry()
        {
            using (Transaction trans = new Transaction(LINKo7GV.Doc, "CreateFromGeometry"))
            {
                try
                {
                    trans.Start();
                    // Each mapping in the global list is tried in turn inside the single
                    // transaction started above.
                    foreach (ElementMapping map in LINKo7GV._ElementMaps)
                    {
                        _OneElement = map;
                        // Publishes the mapping being processed so that other code can see the
                        // current item.
                        LINKo7GV._Selecteditm = map;
                        // Mappings without an exported entity or curve are skipped and keep
                        // whatever colour they had.
                        if (map.ExportEnt != null && map.ExportEnt._Curve != null)
                        {
                            Red = _OneElement.ExportEnt._Curve.Red;
                            Green = _OneElement.ExportEnt._Curve.Green;
                            Blue = _OneElement.ExportEnt._Curve.Blue;
                            // map and _OneElement are the same object here, so the green mark
                            // through map and the red mark through _OneElement land on one record.
                            if (CreateOneGemotry(ref _OneElement))
                            {
                                map.bCreated = true;
                                map.FillColor = new SolidColorBrush(Colors.Green);
                            }
                            else
                            {
                                SetRedColor(ref _OneElement);
                            }
                        }
                    }
                    trans.Commit();
                    return;
                }
                catch (Exception ex)
                {
                    GeneralUtils.DisplayMessage(ex.Message);
                    return;
                }
            }
        }
        /// <summary>
        /// Finds an already loaded type whose name matches TypeName, ignoring case. Floors, walls,
        /// stairs and connection types are matched by name only. The default branch also requires
        /// the family name and category to match. A match is stored in EleType.
        /// </summary>
        private bool FamilySymbolExistsinProject()
        {
            try
            {
                // Category must be set before this call. While it is INVALID, no lookup is tried,
                // and SetFamilySymbol goes on to the family file.
                if (Category == BuiltInCategory.INVALID)
                {
                    return false;
                }
                string sType = _OneElement.TypeName;
                string sFamilyName = _OneElement.FamilyName;
                switch (Category)
                {
                    case BuiltInCategory.OST_Floors:
                        {
                            FilteredElementCollector famty = null;
                            // GetCategoryFamilies fills the collector for the category. The
                            // foreach casts each item to FloorType, so an element of another class
                            // would throw, and the catch returns false.
                            GeneralUtils.GetCategoryFamilies(ref famty, BuiltInCategory.OST_Floors);
                            foreach (FloorType fams in famty)
                            {
                                if (fams != null)
                                {
                                    if (fams.Name.Equals(sType, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        _OneElement.EleType = fams;
                                        return true;
                                    }
                                }
                            } 
                        }
                        break;
                    case BuiltInCategory.OST_StructConnections:
                        {
                            // Structural connection types are searched by class and category
                            // directly rather than through GetCategoryFamilies.
                            FilteredElementCollector bracketCol = new FilteredElementCollector(LINKo7GV.Doc);
                            bracketCol.OfClass(typeof(StructuralConnectionHandlerType))
                            .OfCategory(BuiltInCategory.OST_StructConnections);
                            foreach (StructuralConnectionHandlerType fams in bracketCol)
                            {
                                if (fams != null)
                                {
                                    if (fams.Name.Equals(sType, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        _OneElement.EleType = fams;
                                        return true;
                                    }
                                }
                            } 
                        }
                        break;
                    case BuiltInCategory.OST_Walls:
                        {
                            FilteredElementCollector famty = null;
                            GeneralUtils.GetCategoryFamilies(ref famty, BuiltInCategory.OST_Walls);
                            foreach (WallType fams in famty)
                            {
                                if (fams != null)
                                {
                                    if (fams.Name.Equals(sType, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        _OneElement.EleType = fams;
                                        return true;
                                    }
                                }
                            } 
                        }
                        break;
                    case BuiltInCategory.OST_Stairs:
                        {
                            FilteredElementCollector famty = null;
                            GeneralUtils.GetCategoryFamilies(ref famty, BuiltInCategory.OST_Stairs);
                            foreach (StairsType fams in famty)
                            {
                                if (fams != null)
                                {
                                    if (fams.Name.Equals(sType, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // An exact type check, so subclasses of StairsType are
                                        // rejected.
                                        if (fams.GetType() == typeof(StairsType))
                                        {
                                            _OneElement.EleType = fams;
                                            return true;
                                        }
                                    }
                                }
                            } 
                        }
                        break;
                    default:
                        {
                            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
                            // Loadable family types of the category. A match needs the type name,
                            // the family name and the category to agree, with names compared
                            // ignoring case.
                            collector.OfClass(typeof(FamilySymbol))
                            .OfCategory(Category);
                            foreach (FamilySymbol fams in collector)
                            {
                                if (fams != null)
                                {
                                    // For built-in categories the category id value equals the
                                    // BuiltInCategory number, so the cast recovers the enum value
                                    // for the comparison.
                                    BuiltInCategory bCat = (BuiltInCategory)fams.Category.Id.Value;
                                    if (fams.Name.Equals(sType, StringComparison.CurrentCultureIgnoreCase) && sFamilyName.Equals(fams.FamilyName, StringComparison.CurrentCultureIgnoreCase) && Category == bCat)
                                    {
                                            _OneElement.EleType = fams;
                                        return true;
                                    }
                                }
                            }
                            // Pipe types are system types rather than FamilySymbols. For the pipe
                            // category, a PipeType search follows when no FamilySymbol matched.
                            if (Category == BuiltInCategory.OST_PipeCurves)
                            {
                                FilteredElementCollector piColl = new FilteredElementCollector(LINKo7GV.Doc);
                                piColl.OfClass(typeof(PipeType))
                                .OfCategory(Category);
                                foreach (PipeType fams in piColl)
                                {
                                    if (fams != null)
                                    {
                                        // A "Standard" type name is remapped to a pipe type called
                                        // "Default", but only for the rest of this loop. Because
                                        // sType is a local variable, TypeName itself is unchanged.
                                        if (sType.ToUpper().Equals("STANDARD") && fams.Name.ToUpper().Equals("DEFAULT"))
                                        {
                                            sType = fams.Name;
                                        }
                                        if (fams.Name.Equals(sType, StringComparison.CurrentCultureIgnoreCase) && sFamilyName.Equals(fams.FamilyName, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            _OneElement.EleType = fams;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception)
            {
                return false;
            }
            // Reached when nothing matched. EleType keeps whatever value it had before, and
            // SetFamilySymbol then checks that value.
            return false;
        }
        /// <summary>
        /// Loads the family from FilePath only when no matching type exists. It fails when the file
        /// is missing or the type name is blank. The last line also returns true when EleType was
        /// already set earlier.
        /// </summary>
        private bool SetFamilySymbol()
        {
            try
            {
                // An invalid document would make every later lookup fail, so it is checked first.
                if (LINKo7GV.Doc.IsValidObject == false)
                {
                    return false;
                }
                // Loading from the family file is tried only when no loaded type matched.
                if (!FamilySymbolExistsinProject())
                {
                    if (!System.IO.File.Exists(_OneElement.FilePath))
                    {
                        return false;
                    }
                    // TypeName is trimmed only for this test. The untrimmed name goes to
                    // LoadFamilySymbol, so ' Pipe ' is looked up with its spaces.
                    if (_OneElement.TypeName.Trim().Length == 0)
                    {
                        return false;
                    }
                    FamilySymbol symb = null;
                    // LoadFamilySymbol adds a family to the document, so it must run inside an
                    // open transaction.
                    LINKo7GV.Doc.LoadFamilySymbol(_OneElement.FilePath, _OneElement.TypeName, new FamilyLoadOptions(), out symb);
                    // When the load gives no symbol, the method falls through to the EleType test
                    // below.
                    if (symb != null)
                    {
                        _OneElement.EleType = symb;
                        return true;
                    }
                }
                return _OneElement.EleType != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Places a footing as a point-based instance at pt1, which the structural geometry setup
        /// fills in earlier. A type that is not a FamilySymbol throws on IsActive and is marked
        /// red.
        /// </summary>
        private bool CreateFoundationInstance()
        {
            bool bret = false;
            try
            {
                // A type set by an earlier step is reused. Otherwise the lookup or load is
                // attempted, and only its effect on EleType is checked.
                if (_OneElement.EleType == null)
                {
                    SetFamilySymbol();
                }
                if (_OneElement.EleType != null)
                {
                    StructuralType structuralType = Autodesk.Revit.DB.Structure.StructuralType.Footing;

                    FamilySymbol fs = _OneElement.EleType as FamilySymbol;
                    // A FamilySymbol must be active before an instance of it can be placed.
                    if (!fs.IsActive)
                    {
                        fs.Activate();
                    }
                    // SetLevel always leaves a level, creating one at pt1.Z when none matches, so
                    // the null branch below is effectively unreachable.
                    SetLevel(pt1);
                    if (_Level != null)
                    {
                        // Point-based placement with a level and StructuralType.Footing puts the
                        // footing at pt1 on the level SetLevel chose for that point.
                        FamilyInstance inst = LINKo7GV.Doc.Create.NewFamilyInstance(pt1, fs, _Level, structuralType);
                        if (inst != null)
                        {
                            bret = true;
                            // CreateCurrentInstances later resolves this id to tag the element and
                            // mark the mapping green.
                            _OneElement.ElementId = inst.Id;
                        }
                    }
                    else
                    {
                        SetRedColor(ref _OneElement);
                    }
                }
                return bret;
            }
            catch
            {
                SetRedColor(ref _OneElement);
                return bret;
            }
        }

        /// <summary>
        /// Places a beam, or a column when the category is a column category, along the line from
        /// pt1 to pt2. Line.CreateBound throws when the two points coincide, and that marks the
        /// mapping red.
        /// </summary>
        private bool CreateStructuralInstance()
        {
            bool bret = false;
            try
            {
                if (_OneElement.EleType == null)
                {
                    SetFamilySymbol();
                }
                if (_OneElement.EleType != null)
                {
                    StructuralType structuralType = StructuralType.Beam;
                    // Only OST_StructuralColumns switches to Column. Framing and any other
                    // category are placed as Beam.
                    if (Category == BuiltInCategory.OST_StructuralColumns)
                    {
                        structuralType = Autodesk.Revit.DB.Structure.StructuralType.Column;
                    }
                    // EleType must be a FamilySymbol here. For any other type fs is null, and
                    // IsActive throws into the catch, which marks the mapping red.
                    FamilySymbol fs = _OneElement.EleType as FamilySymbol;
                    if (!fs.IsActive)
                    {
                        fs.Activate();
                    }
                    SetLevel(pt1);
                    if (_Level != null)
                    {
                        // Columns are placed from a line too, so a column spans pt1 to pt2 just
                        // like a beam.
                        Line geomLine = Line.CreateBound(pt1, pt2);
                        FamilyInstance inst = LINKo7GV.Doc.Create.NewFamilyInstance(geomLine, fs, _Level, structuralType);
                        if (inst != null)
                        {
                            bret = true;
                            _OneElement.ElementId = inst.Id;
                            // When the export has no LineNumberTag, AddDataToFitting1 uses the
                            // level name kept here as the line number.
                            _OneElement._Level = _Level.Name;
                        }
                    }
                }
                if (!bret)
                {
                    SetRedColor(ref _OneElement);
                }
                return bret;
            }
            catch
            {
                SetRedColor(ref _OneElement);
                return false;
            }
        }
        /// <summary>
        /// Reads "key=value" entries from the exported properties and returns the first numeric
        /// match, multiplied by dFactor. Entries with more or fewer than one '=' are ignored.
        /// </summary>
        private bool GetValueFromProperties(ref double dval, string s)
        {
            int i = 0;
            foreach (string ss in _OneElement.ExportEnt.Properties)
            {
                string[] sa = ss.Split('=');
                if (sa.Length == 2)
                {
                    // Keys are compared exactly, with case.
                    if (sa[0].Equals(s))
                    {
                        // This TryParse uses the current culture, unlike GetDouble. With a dFactor
                        // of 0.5, an entry 'Length=4' gives 2.
                        if (double.TryParse(sa[1], out dval))
                        {
                            dval *= LINKo7GV.dFactor;
                            return true;
                        }
                    }
                }
                i++;
            }
            return false;
        }
        /// <summary>
        /// Reads the raw coordinates with no unit conversion. The export units must already match
        /// internal feet.
        /// </summary>
        private bool CreateOnePipe()
        {
            // The curve must be a CEPipe. Any other type makes pip null, and the reads below throw
            // to the caller.
            CEPipe pip = _OneElement.ExportEnt._Curve as CEPipe;
            XYZ pt1 = new XYZ(pip.StartPt.x, pip.StartPt.y, pip.StartPt.z);
            XYZ pt2 = new XYZ(pip.EndPt.x, pip.EndPt.y, pip.EndPt.z);
            // Dia is passed on as the diameter without scaling.
            return CreatePipe(pt1, pt2, pip.Dia);
        }
        /// <summary>
        /// Places equipment at its exported position when the mapped type is a FamilySymbol, and
        /// returns false otherwise. CreateEquipmentAtOrigin does the placement.
        /// </summary>
        private bool CreateEquipment()
        {
            CEEquipment pip = _OneElement.ExportEnt._Curve as CEEquipment;
            XYZ pt1 = new XYZ(pip.Position.x, pip.Position.y, pip.Position.z);
            FamilySymbol symb = _OneElement.EleType as FamilySymbol;
            if (symb != null)
            {
                if (!symb.IsActive)
                {
                    symb.Activate();
                }
            }
            // The X and Y axes come from the export. Z is their cross product, which keeps the
            // frame right-handed. This transform is only passed on and is not used when the
            // instance is placed.
            Autodesk.Revit.DB.Transform transInst = Autodesk.Revit.DB.Transform.Identity;
            transInst.Origin = pt1;
            transInst.BasisX = new XYZ(pip._vecx.x, pip._vecx.y, pip._vecx.z);
            transInst.BasisY = new XYZ(pip._vecy.x, pip._vecy.y, pip._vecy.z);
            transInst.BasisZ = transInst.BasisX.CrossProduct(transInst.BasisY);
            if (symb != null)
            {
                // DisableVerticalParameter also activates the symbol, so an inactive type is
                // activated a second time here.
                DisableVerticalParameter(symb);
            }
            else
            {
                return false;
            }
            return CreateEquipmentAtOrigin(pip, transInst, symb);
        }
        /// <summary>
        /// Deletes every element that a mapping points to. Ids that no longer resolve are skipped,
        /// so running this twice is harmless.
        /// </summary>
        public void DeleteImportedElements()
        {
            using (Transaction transaction = new Transaction(LINKo7GV.Doc, "DeleteImportedElements"))
            {
                transaction.Start();
                List<ElementId> elementsToDelete = new List<ElementId>();
                foreach (ElementMapping map in LINKo7GV._ElementMaps)
                {
                    // A mapping that never produced an element, or whose element has already gone,
                    // resolves to null and is left out.
                    Element ele = LINKo7GV.Doc.GetElement(map.ElementId);
                    if (ele != null)
                    {
                        elementsToDelete.Add(ele.Id);
                    }
                }
                if (elementsToDelete.Count > 0)
                {
                    // All ids go into one Delete call, and Revit also removes elements that depend
                    // on the listed ones.
                    LINKo7GV.Doc.Delete(elementsToDelete);
                }
                transaction.Commit();
            }
        }
        /// <summary>
        /// Counts every mapping first so the progress bar has a fixed total. Cancelling breaks out
        /// of the current group only and then blocks the single commit. Disposing the uncommitted
        /// transaction rolls back all groups.
        /// </summary>
        public void CreateFromGeometryAll()
        {
            bool bret = true;
            int ictot = 0;
            // Totals every group before any work, so the bar's range is fixed; groups of 3 and 2
            // give 5.
            foreach (List<ElementMapping> mapList in LINKo7GV._ElementMapsCol)
            {
                foreach (ElementMapping map in mapList)
                {
                    ictot++;
                }
            }
            using (Transaction transaction1 = new Transaction(LINKo7GV.Doc, "CreateFromGeometry"))
            {
                transaction1.Start();
                using (ProgressBarView pv = new ProgressBarView("Process ...", ictot))
                {
                    int current = 0;
                    foreach (List<ElementMapping> mapList in LINKo7GV._ElementMapsCol)
                    {
                        try
                        {
                            // _ElementMaps is overwritten with each group because the creation
                            // helpers read the global list.
                            LINKo7GV._ElementMaps.Clear();
                            foreach (ElementMapping ss in mapList)
                            {
                                LINKo7GV._ElementMaps.Add(ss);
                            }
                            foreach (ElementMapping map in LINKo7GV._ElementMaps)
                            {
                                _OneElement = map;
                                if (map.ExportEnt != null && map.ExportEnt._Curve != null)
                                {
                                    Red = _OneElement.ExportEnt._Curve.Red;
                                    Green = _OneElement.ExportEnt._Curve.Green;
                                    Blue = _OneElement.ExportEnt._Curve.Blue;
                                    if (CreateOneGemotry(ref _OneElement))
                                    {
                                        map.bCreated = true;
                                        map.FillColor = new SolidColorBrush(Colors.Green);
                                    }
                                    // Progress is updated only for mappings with geometry, using
                                    // the count before this mapping is added.
                                    if (pv.Update(current))
                                    {
                                        bret = false;
                                        break;
                                    }

                                }
                                // current advances for null-entity mappings as well, so the
                                // progress still reaches the total.
                                current++;
                            }
                        }
                        catch (Exception)
                        {
                            // An exception abandons the rest of this group only. The next group
                            // still runs in the same transaction, and elements already made stay
                            // in it.
                            continue;
                        }
                    }
                }
                if (bret)
                {
                    // The commit depends only on cancellation; groups abandoned by an exception do
                    // not prevent it.
                    transaction1.Commit();
                }
            }
        }
        /// <summary>
        /// Binds a shared parameter definition to one category. An existing binding with the same
        /// name (ignoring case) is accepted only when both the data type and the instance/type kind
        /// match. Otherwise a specific error result is returned and nothing is changed.
        /// </summary>
        private BindSharedParamResult BindSharedParam(Document doc, Definition definition, Autodesk.Revit.DB.Category cat, bool instanceBinding)
        {
            try
            {
                // The set starts empty. Categories are added only after the scan finds no binding
                // for this name on cat.
                CategorySet categories = doc.Application.Create.NewCategorySet();
                DefinitionBindingMapIterator iter = doc.ParameterBindings.ForwardIterator();
                while (iter.MoveNext())
                {
                    Definition existingDef = iter.Key;
                    ElementBinding existingBinding = (ElementBinding)iter.Current;
                    // Names are compared ignoring case, so 'Size' and 'SIZE' are treated as one
                    // parameter for this category.
                    if (definition.Name.Equals(existingDef.Name, StringComparison.CurrentCultureIgnoreCase) && existingBinding.Categories.Contains(cat))
                    {
                        if (definition.GetDataType() != existingDef.GetDataType())
                        {
                            return BindSharedParamResult.eWrongParamType;
                        }
                        if (instanceBinding)
                        {
                            // An exact type test: the existing binding must be an InstanceBinding,
                            // not merely some ElementBinding.
                            if (existingBinding.GetType() != typeof(InstanceBinding))
                            {
                                return BindSharedParamResult.eWrongBindingType;
                            }
                        }
                        else
                        if (existingBinding.GetType() != typeof(TypeBinding))
                        {
                            return BindSharedParamResult.eWrongBindingType;
                        }
                        // The same name, data type and binding kind are already on this category,
                        // so nothing changes.
                        return BindSharedParamResult.eAlreadyBound;
                    }
                }
                // The category set is built only after the scan, so a definition that is already
                // bound never reaches Insert.
                categories.Insert(cat);
                // A definition already bound to other categories keeps them in the new set.
                ElementBinding oldBinding = doc.ParameterBindings.get_Item(definition) as ElementBinding;
                if (oldBinding != null)
                {
                    foreach (Autodesk.Revit.DB.Category oldCat in oldBinding.Categories)
                    {
                        categories.Insert(oldCat);
                    }
                }
                Binding binding = null;
                if (instanceBinding)
                {
                    binding = doc.Application.Create.NewInstanceBinding(categories);
                }
                else
                {
                    binding = doc.Application.Create.NewTypeBinding(categories);
                }
                if (doc.ParameterBindings.Insert(definition, binding))
                {
                    return BindSharedParamResult.eSuccessfullyBound;
                }
                // Insert returns false when the definition is already in the map under other
                // categories. ReInsert then replaces that binding with the set built above.
                if (doc.ParameterBindings.ReInsert(definition, binding))
                {
                    return BindSharedParamResult.eSuccessfullyBound;
                }
                // Both Insert and ReInsert refused the binding.
                return BindSharedParamResult.eFailed;
            }
            catch (Exception)
            {
                return BindSharedParamResult.eFailed;
            }
        }
        /// <summary>
        /// Binds the shared parameters in the group named after the entity's DisplayName, then
        /// copies matching "name=value" properties onto writable parameters. Parameters are set
        /// from strings only.
        /// </summary>
        private void UpdateSharedParameters(ElementMapping map)
        {
            // Without a shared parameter file, or when that file is no longer on disk, there is no
            // binding and no value copy.
            if (LINKo7GV.defFile == null)
            {
                return;
            }
            if (!System.IO.File.Exists(LINKo7GV.defFile.Filename))
            {
                return;
            }
            try
            {
                // Looks up the document category for the mapping's BuiltInCategory. A missing
                // category stops the update, whether it shows as null or as an exception caught
                // below.
                Autodesk.Revit.DB.Category cat = LINKo7GV.Doc.Settings.Categories[map.iCategory];
                if (cat == null)
                {
                    return;
                }
                foreach (DefinitionGroup group in LINKo7GV.defFile.Groups)
                {
                    // The group name must match DisplayName exactly, case included. Blank names
                    // never match.
                    if (map.ExportEnt.DisplayName.Trim().Length > 0 && group.Name.Trim().Length > 0 && map.ExportEnt.DisplayName.Equals(group.Name))
                    {
                        foreach (Definition def in group.Definitions)
                        {
                            // Every definition is bound per instance, and the result is not
                            // checked. A name that clashes with an existing binding of another
                            // type or kind stays as it was.
                            BindSharedParam(LINKo7GV.Doc, def, cat, true);
                        }
                    }
                }
                // Values can be copied only once the element exists, so this step must run after
                // creation.
                Element ele = LINKo7GV.Doc.GetElement(map.ElementId);
                if (ele != null)
                {
                    foreach (Parameter para in ele.Parameters)
                    {
                        if (!para.IsReadOnly)
                        {
                            foreach (string prop in map.ExportEnt.Properties)
                            {
                                string[] sa = prop.Split('=');
                                // The first property whose key equals the parameter name, with
                                // case, and whose value is not empty is used. Later entries with
                                // the same key are ignored.
                                if (sa.Length == 2 && para.Definition.Name.Equals(sa[0]) && sa[1].Length > 0)
                                {
                                    // Set(string) applies only to text parameters. For numeric
                                    // storage types Revit refuses it, so those properties are not
                                    // copied.
                                    para.Set(sa[1]);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Passes the global list itself, so the argument and the global count check inside
        /// CreateCurrentInstances look at the same list.
        /// </summary>
        public void CreateInstances()
        {
            CreateCurrentInstances(LINKo7GV._ElementMaps);
        }
        /// <summary>
        /// Uses one transaction for every mapping. Cancelling through the progress bar sets bret
        /// false, and that prevents the commit.
        /// </summary>
        public void GenerateRevitGeometry()
        {
            // A null or empty global list returns before any transaction or progress bar is
            // created.
            if (LINKo7GV._ElementMaps == null)
            {
                return;
            }
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            bool bret = true;
            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
            {
                // When the transaction does not start, no element is created.
                if (transaction.Start("CreateImportedAcad") == TransactionStatus.Started)
                {
                    using (ProgressBarView pv = new ProgressBarView("Processing ...", LINKo7GV._ElementMaps.Count))
                    {
                        int current = 0;
                        foreach (ElementMapping map in LINKo7GV._ElementMaps)
                        {
                            if (map != null)
                            {
                                // Cancelling does not stop the loop. Every remaining mapping is
                                // still processed, and only the commit below is skipped.
                                if (pv.Update(current))
                                {
                                    bret = false;
                                }
                                // current advances before the entity checks, so skipped mappings
                                // still count toward the bar's total.
                                current++;
                                _OneElement = map;
                                try
                                {
                                    if (map.ExportEnt == null)
                                    {
                                        continue;
                                    }
                                    if (map.ExportEnt._Curve == null)
                                    {
                                        continue;
                                    }
                                    Red = _OneElement.ExportEnt._Curve.Red;
                                    Green = _OneElement.ExportEnt._Curve.Green;
                                    Blue = _OneElement.ExportEnt._Curve.Blue;
                                    if (CreateOneGemotry(ref _OneElement))
                                    {
                                        map.bCreated = true;
                                        map.FillColor = new SolidColorBrush(Colors.Green);
                                        // When CreateOneGemotry resolved the new element, it
                                        // already ran UpdateSharedParameters, so the values are
                                        // copied a second time here.
                                        UpdateSharedParameters(_OneElement);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    if (bret)
                    {
                        transaction.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// For sphere parts, trims each solid with a half-space at every cutting circle, then adds
        /// the solid to the shape list whether or not it was cut.
        /// </summary>
        private void ApplySlice(List<CustomSolid> customSolids, ref IList<GeometryObject> shapes)
        {
            // Each CustomSolid carries its solid, type, centre, areas and the circles that cut it.
            // A null solid is skipped and never added to shapes.
            for (int ii = 0; ii < customSolids.Count; ii++)
            {
                CustomSolid custom = customSolids[ii];
                Solid solid = custom.solid;
                if (solid == null)
                {
                    continue;
                }
                string sType = custom.SType;
                XYZ center = custom.Center;
                for (int jj = 0; jj < custom.cuttingCircles.Count; jj++)
                {
                    CuttingCircle circle = custom.cuttingCircles[jj];
                    // dir points from the cutting circle's centre toward the solid's centre. A
                    // circle centred on the solid's centre gives a zero vector and is skipped.
                    XYZ dir = (center - circle.Center).Normalize();
                    if (dir.IsZeroLength())
                    {
                        continue;
                    }
                    try
                    {
                        if (solid != null)
                        {
                            if (sType.Equals("SPHERE"))
                            {
                                XYZ norm = dir;
                                // When less than a fifth of the sphere area is used
                                // (Area/AreaActual < 0.2, for example 0.1), the kept side is
                                // flipped.
                                if (custom.AreaActual > 0 && custom.Area / custom.AreaActual < 0.2)
                                {
                                    norm = dir.Negate();
                                }
                                // A short probe of ±0.01 along the circle normal through the
                                // centre. The cut is made only when the probe actually meets the
                                // solid.
                                Line line = Line.CreateBound(center - circle.Normal * 0.01, center + circle.Normal * 0.01);
                                SolidCurveIntersection intersection = solid.IntersectWithCurve(line, new SolidCurveIntersectionOptions());
                                if (intersection != null && intersection.SegmentCount > 0)
                                {
                                    // CutWithHalfSpaceModifyingOriginalSolid keeps the part of the
                                    // solid on the side the plane normal points to. With norm
                                    // equal to dir, the side holding the solid's centre stays.
                                    Plane plane = Plane.CreateByNormalAndOrigin(norm, circle.Center);
                                    // This modifies the solid in place, so later cutting circles
                                    // act on the result of earlier cuts.
                                    BooleanOperationsUtils.CutWithHalfSpaceModifyingOriginalSolid(solid, plane);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // Spheres and full tori are already in shapes; only cones are added here.
                if (solid != null && !shapes.Contains(solid))
                {
                    shapes.Add(solid);
                }
            }
        }
        /// <summary>
        /// Places a non-structural instance of the mapped type at the steel entity's position, on
        /// the level SetLevel finds or creates at that height. Success means an id was stored.
        /// </summary>
        private bool CreateSteelInstance()
        {
            CEPlntSteelEntity steel = _OneElement.ExportEnt._Curve as CEPlntSteelEntity;
            XYZ pos = new XYZ(steel.Position.x, steel.Position.y, steel.Position.z);
            FamilySymbol symb = _OneElement.EleType as FamilySymbol;
            if (symb != null && !symb.IsActive)
            {
                symb.Activate();
            }
            SetLevel(pos);
            if (_Level != null)
            {
                FamilyInstance inst = LINKo7GV.Doc.Create.NewFamilyInstance(pos, symb, _Level, StructuralType.NonStructural);
                if (inst != null)
                {
                    _OneElement.ElementId = inst.Id;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Clears the family parameter 'Always vertical' when it exists and is writable, so
        /// instances can take a tilted orientation. It then activates the symbol so that instances
        /// can be placed.
        /// </summary>
        private void DisableVerticalParameter(FamilySymbol symb)
        {
            Parameter param = symb.Family.LookupParameter("Always vertical");
            if (param != null && !param.IsReadOnly)
            {
                param.Set(0);
            }
            if (!symb.IsActive)
            {
                symb.Activate();
            }
        }
        /// <summary>
        /// Builds geometry from the drawing data and wraps it in one DirectShape. Solids created as
        /// real elements go into a group instead. TALRINO data takes its own generator path, and pipe
        /// records get a synthesised cylinder.
        /// </summary>
        private bool CreateDirectShape(ref ElementMapping map)
        {
            bool bret = false;
            try
            {
                ICollection<ElementId> groupIds = new List<ElementId>();
                BuiltInCategory cat = map.iCategory;
                // shapes starts empty. In the TALRINO branch the generator's list replaces it, and
                // otherwise it is taken from pGeomArr.
                IList<GeometryObject> shapes = new List<GeometryObject>();
                DirectShape ds = null;
                // The Description 'TALRINO' chooses this branch, not the entity type. Its category
                // falls back to Generic Model locally but, unlike the branch below, is not written
                // back to the mapping.
                if (map.Description.Equals("TALRINO"))
                {
                    DirectShapeGenerator talrinoGenerator = new DirectShapeGenerator(LINKo7GV.Doc);
                    shapes = talrinoGenerator.ProcessOneTALRINOElement(map.ExportEnt._Curve._objData5);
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
                        map.iCategory = cat;
                    }
                    // Without drawing data nothing is built, and the mapping is marked red below
                    // unless groups were made.
                    if (map.ExportEnt._Curve._objData5 != null)
                    {
                        if (map.ExportEnt._ExportedEntityType == ExportedEntityType.Pipe)
                        {
                            CEPipe pce = map.ExportEnt._Curve as CEPipe;
                            List<StringCollection> cylinderData = new List<StringCollection>();
                            // Dia is a diameter, so a Dia of 0.5 gives a cylinder radius of 0.25.
                            double radius = pce.Dia * 0.5;
                            StringCollection cylinder = new StringCollection();
                            cylinder.Add("CYLINDER");
                            XYZ center = new XYZ(pce.Position.x, pce.Position.y, pce.Position.z);
                            XYZ start = new XYZ(pce.StartPt.x, pce.StartPt.y, pce.StartPt.z);
                            XYZ end = new XYZ(pce.EndPt.x, pce.EndPt.y, pce.EndPt.z);
                            double dStart = center.DistanceTo(start);
                            double dEnd = center.DistanceTo(end);
                            // The unit vector from start to end gives the axis. The centre and the
                            // two offsets place the cylinder along it.
                            XYZ dir = (end - start).Normalize();
                            // The cylinder record is built with ToString in the current culture.
                            // It is parsed back by the generator, so both sides must agree on the
                            // decimal separator.
                            cylinder.Add(center.X.ToString() + "," + center.Y.ToString() + "," + center.Z.ToString());
                            // Offsets are measured from the centre. For example, a pipe from 0 to
                            // 10 with its centre at 4 gives a start of 4 and an end of -6.
                            cylinder.Add(dStart.ToString());
                            cylinder.Add((0 - dEnd).ToString());
                            cylinder.Add(radius.ToString());
                            cylinder.Add(dir.X.ToString() + "," + dir.Y.ToString() + "," + dir.Z.ToString());
                            // A fixed '0' field sits between the direction and the two area
                            // fields.
                            cylinder.Add("0");
                            // The full and used areas are both πr², so the sphere area ratio for
                            // this shape is 1.
                            cylinder.Add((radius * radius * Math.PI).ToString());
                            cylinder.Add((radius * radius * Math.PI).ToString());
                            cylinderData.Add(cylinder);
                            // The cylinder is appended to the entity's own data, so calling this
                            // again on the same mapping adds another cylinder.
                            map.ExportEnt._Curve._objData5.Add(cylinderData);
                        }
                        // The count includes the cylinder just appended, so a pipe whose drawing
                        // data list is empty still gets geometry.
                        if (map.ExportEnt._Curve._objData5.Count > 0)
                        {
                            List<CustomSolid> customSolids = new List<CustomSolid>();
                            DirectShapeGenerator generator = new DirectShapeGenerator(LINKo7GV.Doc);
                            foreach (List<StringCollection> data in map.ExportEnt._Curve._objData5)
                            {
                                try
                                {
                                    // bret keeps only the result of the last record. The final
                                    // value is decided by the DirectShape branch below.
                                    bret = generator.ProcessOneElement(map.ExportEnt._Curve, data, ref groupIds);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // pGeomArr holds the geometry built from every record. Elements the
                            // generator made directly go into groupIds instead.
                            if (generator.pGeomArr != null)
                            {
                                shapes = generator.pGeomArr;
                                customSolids = generator.customSolids;
                                try
                                {
                                    // Slicing runs only on non-tessellated data.
                                    if (!map.ExportEnt._Curve.Tesselate)
                                    {
                                        ApplySlice(customSolids, ref shapes);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        else
                        {
                            _OneElement.ErrorMessage = "No Geometry data was detected";
                        }
                    }
                }
                if (groupIds.Count > 0)
                {
                    // Directly created elements are gathered into one group. The group id is not
                    // stored on the mapping, which receives only the DirectShape id.
                    LINKo7GV.Doc.Create.NewGroup(groupIds);
                }
                if (shapes != null && shapes.Count > 0)
                {
                    // These two built-in category codes are forced to Generic Model before the
                    // DirectShape is created.
                    if (cat == (BuiltInCategory)(-2000128) || cat == (BuiltInCategory)(-2000175))
                    {
                        cat = BuiltInCategory.OST_GenericModel;
                    }
                    try
                    {
                        // DirectShape.CreateElement throws for categories that cannot host direct
                        // shapes. The fallback retries with Generic Model.
                        ds = DirectShape.CreateElement(LINKo7GV.Doc, new ElementId(cat));
                    }
                    catch
                    {
                        cat = BuiltInCategory.OST_GenericModel;
                        ds = DirectShape.CreateElement(LINKo7GV.Doc, new ElementId(cat));
                    }
                    if (ds != null)
                    {
                        if (shapes.Count > 0)
                        {
                            ds.ApplicationId = "PLANTo3";
                            ds.ApplicationDataId = "PLANTo3Geom";
                            ds.SetShape(shapes, DirectShapeTargetViewType.Default);
                            _OneElement.ElementId = ds.Id;
                            bret = true;
                        }
                    }
                    else
                    {
                        SetRedColor(ref map);
                    }
                }
                else if (groupIds.Count == 0)
                {
                    // The mapping is marked red only when neither shapes nor groups came out. With
                    // groups alone, bret keeps the generator's last result.
                    SetRedColor(ref map);
                }
            }
            catch (Exception)
            {
                SetRedColor(ref map);
                bret = false;
            }
            return bret;
        }
        /// <summary>
        /// Dispatches one mapping to the creator for its exported entity type.
        /// </summary>
        private bool CreateOneGemotry(ref ElementMapping map)
        {
            bool bret = false;
            // Red, Green and Blue must hold this entity's colour before any creator runs, because
            // every creator reads these shared fields when it stamps colour on new elements.
            SetColors(map);
            // P&ID content returns straight away, so the identifier and shared-parameter step
            // below never runs for it.
            if (map.ExportEnt._ExportedEntityType == ExportedEntityType.PID || map.ExportEnt._Curve is CEPID)
            {
                bret = CreatePID(ref map);
                return bret;
            }
            ExportedEntityType etype = map.ExportEnt._ExportedEntityType;
            // Lines, circles, arcs, ellipses and faces go to their own creators, and the long list
            // below goes to DirectShape. Any other type leaves bret false.
            if (etype == ExportedEntityType.Line)
            {
                bret = CreateLine(ref map);
            }
            else if (etype == ExportedEntityType.Circle)
            {
                bret = CreateCircle(ref map);
            }
            else if (etype == ExportedEntityType.Connector && map.ExportEnt._Curve._objData5.Count > 0)
            {
                if (map.ExportEnt._Curve.Tesselate || map.ExportEnt._Curve._objData5.Count > 0)
                {
                    bret = CreateDirectShape(ref map);
                }
                else
                {
                    bret = CreateCircle(ref map);
                }
            }
            else if (etype == ExportedEntityType.Arc)
            {
                bret = CreateArc(ref map);
            }
            else if (etype == ExportedEntityType.Ellipse)
            {
                bret = CreateEllipse(ref map);
            }
            else if (etype == ExportedEntityType.Face)
            {
                bret = CreateFace(ref map);
            }
            else if (etype == ExportedEntityType.ADTEntity ||
                etype == ExportedEntityType.TALRINOEntity ||
                etype == ExportedEntityType.PlntSteelEntity ||
                etype == ExportedEntityType.PipeSupport ||
                etype == ExportedEntityType.Equipment ||
                etype == ExportedEntityType.Instrument ||
                etype == ExportedEntityType.LK7CustomMember ||
                etype == ExportedEntityType.LK7ImportedMember ||
                etype == ExportedEntityType.LK7Member ||
                etype == ExportedEntityType.Pipe ||
                etype == ExportedEntityType.PipeFitting ||
                etype == ExportedEntityType.PlntStructuralMember ||
                etype == ExportedEntityType.Solid3D ||
                etype == ExportedEntityType.PlntFooting ||
                etype == ExportedEntityType.BlockReference ||
                etype == ExportedEntityType.Surface ||
                etype == ExportedEntityType.SubDMesh ||
                etype == ExportedEntityType.PlntPlate)
            {
                bret = CreateDirectShape(ref map);
            }
            // ElementId holds the id of whatever this mapping last produced, so this step only
            // sees elements that set it. Model curves and P&ID annotation never set it.
            if (bret)
            {
                Element ele = LINKo7GV.Doc.GetElement(_OneElement.ElementId);
                if (ele != null)
                {
                    // AddDataToFitting1 writes the same id back to ElementId, stores the plant
                    // entity and colour, and records the UID in the saved state.
                    AddDataToFitting1(ele);
                    UpdateSharedParameters(_OneElement);
                }
            }
            return bret;
        }

        /// <summary>
        /// Places the equipment as a non-structural instance at its exported position. A type whose
        /// 'LINKo7NewType' text is 'LK7' also sets the global message to 'Defined Type', but both
        /// paths store the id and return true.
        /// </summary>
        private bool CreateEquipmentAtOrigin(CEEquipment fit, Autodesk.Revit.DB.Transform transform1, FamilySymbol symb)
        {
            try
            {
                bool defined = false;
                Parameter param = symb.LookupParameter("LINKo7NewType");
                if (param != null)
                {
                    // AsString returns null for a text parameter with no value. Equals then throws
                    // into the catch, which returns false.
                    if (param.AsString().Equals("LK7"))
                    {
                        defined = true;
                    }
                }
                XYZ pos = new XYZ(fit.Position.x, fit.Position.y, fit.Position.z);
                // The overload without a level or host places the instance at the point with the
                // family's default orientation.
                FamilyInstance newTee = LINKo7GV.Doc.Create.NewFamilyInstance(pos, symb, StructuralType.NonStructural);
                if (newTee != null)
                {
                    if (!defined)
                    {
                        _OneElement.ElementId = newTee.Id;
                        return true;
                    }
                    else
                    {
                        LINKo7GV._sErrorMessage = "Defined Type";
                        _OneElement.ElementId = newTee.Id;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Takes the first level whose elevation lies within LevelTolerance of the point's Z,
        /// levels below zero included.
        /// </summary>
        private bool SetLevelFromPointExact(XYZ pt)
        {
            try
            {
                List<Level> levels = RevmoLevel.GetPlacementLevels(LINKo7GV.Doc);
                if (levels.Count == 0)
                {
                    return false;
                }
                for (int ii = 0; ii < levels.Count; ii++)
                {
                    Level le = levels[ii];
                    // With a LevelTolerance of 0.1, a point at Z 10.05 matches a level at 10
                    // (difference 0.05), but a point at Z 10.2 does not.
                    if (Math.Abs(le.Elevation - pt.Z) < LINKo7GV.LevelTolerance)
                    {
                        _Level = le;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Every placement needs a level. When none matches, a new level is created at the point's
        /// elevation, which later placements at that height then share. This also caches the
        /// piping system type.
        /// </summary>
        private void SetLevel(XYZ pt1)
        {
            _Level = null;
            // The piping system type is cached here because the pipe paths read it right after
            // this call.
            SetPipeSystemType();
            if (!SetLevelFromPointExact(pt1))
            {
                // A point at Z 12.5 with no level in tolerance gets a new level at 12.5, and later
                // points near that height reuse it. Level.Create needs an open transaction.
                _Level = Level.Create(LINKo7GV.Doc, pt1.Z);
            }
        }

        /// <summary>
        /// Collects the port indices stored on an element's connector-data entity, one PartPort for
        /// each comma-separated value. These link exported port indices to model connectors.
        /// </summary>
        public void AddConnectors(Autodesk.Revit.DB.Element ele)
        {
            if (ele == null) return;
            string csKeys = SchemaUtils.m_csPlantnstannceConnectorDataGUID;
            Entity ent = null;
            // Schema.Lookup returns null when the schema is not in memory, and then nothing is
            // added.
            Schema schK = Schema.Lookup(new Guid(csKeys));
            if (schK != null)
            {
                if (ele.IsValidObject)
                {
                    ent = ele.GetEntity(schK);
                    // When the element carries no entity for the schema, GetEntity returns an
                    // invalid entity, and the element is skipped.
                    if (ent.IsValid())
                    {
                        string cs = ent.Get<string>("ConnectorDATA");
                        if (cs != null && cs.Length>0)
                        {
                            // '3,7' adds two PartPorts for this element, with indices '3' and '7'.
                            // The text is parsed later, in Get1Connector.
                            string[] vl = cs.Split(',');
                            foreach (string var in vl)
                            {
                                PartPort port = new PartPort();
                                port.ComponentID = ele.Id;
                                port.Index = var;
                                _PartPorts.Add(port);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Of a pipe's connectors, returns whichever of the first two lies closer to the port
        /// position. With only one connector co2 stays null and this throws, and Get1Connector
        /// catches that.
        /// </summary>
        private Connector ReturnCloserConnection(PortData portdata, ConnectorSet conns)
        {
            Connector co1 = null, co2 = null;
            int ii = 0;
            // Only the first connector and the last one enumerated are kept, because co2 is
            // overwritten by each later connector.
            foreach (Connector conn in conns)
            {
                if (ii == 0)
                {
                    co1 = conn;
                }
                else
                {
                    co2 = conn;
                }
                ii++;
            }
            XYZ pt = new XYZ(portdata.Position.x, portdata.Position.y, portdata.Position.z);
            double dis1 = co1.Origin.DistanceTo(pt);
            double dis2 = co2.Origin.DistanceTo(pt);
            // When the two distances are equal, the second connector is returned.
            if (dis1 < dis2)
            {
                return co1;
            }
            else
            {
                return co2;
            }
        }
        /// <summary>
        /// Resolves ports 0, 1 and 2 through the port map. ports must hold at least three entries,
        /// or the indexer throws.
        /// </summary>
        private bool Get3Connectors(ref Connector conn1, ref Connector conn2, ref Connector conn3, List<PortData> ports)
        {
            conn1 = Get1Connector(ports[0]);
            conn2 = Get1Connector(ports[1]);
            conn3 = Get1Connector(ports[2]);
            return (conn1 != null && conn2 != null && conn3 != null);
        }
        /// <summary>
        /// The four-port form of Get3Connectors. ports must hold at least four entries.
        /// </summary>
        private bool Get4Connectors(ref Connector conn1, ref Connector conn2,
                ref Connector conn3, ref Connector conn4, List<PortData> ports)
        {
            conn1 = Get1Connector(ports[0]);
            conn2 = Get1Connector(ports[1]);
            conn3 = Get1Connector(ports[2]);
            conn4 = Get1Connector(ports[3]);
            return (conn1 != null && conn2 != null && conn3 != null && conn4 != null);
        }
       
        /// <summary>
        /// Rebuilds the port map from scratch, taking pipes and instances in the pipe accessory,
        /// fitting and equipment categories. Fittings placed in this run do not enter the map until
        /// the next rebuild.
        /// </summary>
        private void SetExistingConnectors()
        {
            _PartPorts.Clear();
            // Every non-type element in the document is scanned, so the time to rebuild grows with
            // the model.
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc).WhereElementIsNotElementType();
            foreach ( var ele in collector )
            {
                if(ele is FamilyInstance|| ele is Pipe)
                {
                    if (ele != null)
                    {
                        if (ele.IsValidObject)
                        {
                            if (ele is Pipe)
                            {
                                AddConnectors(ele);
                            }
                            else
                            if (ele is FamilyInstance && ele.Category != null)
                            {
                                var v1 = (BuiltInCategory)ele.Category.Id.Value;
                                // Among family instances, only pipe accessories, pipe fittings and
                                // mechanical equipment are registered.
                                if (v1 == BuiltInCategory.OST_PipeAccessory || v1 == BuiltInCategory.OST_PipeFitting || v1 == BuiltInCategory.OST_MechanicalEquipment)
                                {
                                    AddConnectors(ele);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Strictly closer, so when distances are equal SortPoints keeps the point it picked
        /// earlier.
        /// </summary>
        bool PointisCloser( XYZ startPt, XYZ tempPt1, XYZ tempPt2)
        {
            return (startPt.DistanceTo(tempPt1) < startPt.DistanceTo(tempPt2));
        }
        /// <summary>
        /// Selection sort by distance from ptOr, closest first. indexes is permuted in step with
        /// ptArray so that each point keeps its original connector position.
        /// </summary>
        private void SortPoints(ref List<XYZ> ptArray, ref List<Int32> indexes, XYZ ptOr)
        {
            if (ptArray.Count < 2)
            {
                return;
            }
            int i = 0;
            int j = 0;
            int k = 0;
            XYZ tempPt1, tempPt2, tempPt;
            int iTemp = 0;
            int iColount = ptArray.Count;
            // Distances of 5, 2 and 9 from ptOr with indexes 0, 1, 2 end up ordered 2, 5, 9 with
            // indexes 1, 0, 2.
            for (i = 0; i < iColount - 1; i++)
            {
                k = i;
                for (j = i + 1; j < iColount; j++)
                {
                    tempPt1 = ptArray[j];
                    tempPt2 = ptArray[k];
                    if (PointisCloser(ptOr, tempPt1, tempPt2))
                    {
                        k = j;
                    }
                }
                tempPt = ptArray[k];
                ptArray[k] = ptArray[i];
                ptArray[i] = tempPt;
                iTemp = indexes[k];
                indexes[k] = indexes[i];
                indexes[i] = iTemp;
            }
        }
        /// <summary>
        /// The result is always the port's exported index. The closest-connector sort result is
        /// computed but not used, so the "n-" prefix that callers preset is overwritten.
        /// </summary>
        private bool GetConnectorString(ref string s, PortData pd, ConnectorSet conns)
        {
            List<Int32> indexes = new List<int>();
            List<XYZ> ptArray = new List<XYZ>();
            int kount = 0;
            foreach (Connector conn in conns)
            {
                ptArray.Add(conn.Origin);
                indexes.Add(kount);
                kount++;
            }

            // With fewer than two connectors the method returns false, and s keeps the value the
            // caller set.
            if (ptArray.Count >= 2)
            {
                XYZ ptor = new XYZ(pd.Position.x, pd.Position.y, pd.Position.z);
                SortPoints(ref ptArray, ref indexes, ptor);
                kount = indexes[0];

                s = pd.Index.ToString();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Succeeds only when the exported ports and the model connectors both number exactly two.
        /// Ports with indices 4 and 9 give data1 '4' and data2 '9'.
        /// </summary>
        private bool Set2Connectors(ref string data1, ref string data2, ConnectorSet conns)
        {
            int count1 = _OneElement.ExportEnt._Curve.PortsData.Count;

            int count2 = 0;
            foreach (Connector conn in conns)
            {
                count2++;
            }

            if (count1 == count2)
            {
                if (count1 == 2)
                {
                    data1 = ""; data2 = ""; 
                    if (GetConnectorString(ref data1, _OneElement.ExportEnt._Curve.PortsData[0], conns) &&
                        GetConnectorString(ref data2, _OneElement.ExportEnt._Curve.PortsData[1], conns))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same as Set2Connectors, for exactly three ports and three connectors.
        /// </summary>
        private bool Set3Connectors(ref string data1, ref string data2, ref string data3, ConnectorSet conns)
        {
            int count1 = _OneElement.ExportEnt._Curve.PortsData.Count;

            int count2 = 0;
            foreach (Connector conn in conns)
            {
                count2++;
            }

            if (count1 == count2)
            {
                if (count1 == 3)
                {
                    data1 = "0-";
                    data2 = "1-";
                    data3 = "2-";
                    if (GetConnectorString(ref data1, _OneElement.ExportEnt._Curve.PortsData[0], conns) &&
                        GetConnectorString(ref data2, _OneElement.ExportEnt._Curve.PortsData[1], conns) &&
                        GetConnectorString(ref data3, _OneElement.ExportEnt._Curve.PortsData[2], conns))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same as Set2Connectors, for exactly four ports and four connectors.
        /// </summary>
        private bool Set4Connectors(ref string data1, ref string data2, ref string data3, ref string data4, ConnectorSet conns)
        {
            int count1 = _OneElement.ExportEnt._Curve.PortsData.Count;

            int count2 = 0;
            foreach (Connector conn in conns)
            {
                count2++;
            }
            if (count1 == count2)
            {
                if (count1 == 4)
                {
                    data1 = "0-";
                    data2 = "1-";
                    data3 = "2-";
                    data4 = "3-";
                    if (GetConnectorString(ref data1, _OneElement.ExportEnt._Curve.PortsData[0], conns) &&
                        GetConnectorString(ref data2, _OneElement.ExportEnt._Curve.PortsData[1], conns) &&
                        GetConnectorString(ref data3, _OneElement.ExportEnt._Curve.PortsData[2], conns) &&
                        GetConnectorString(ref data4, _OneElement.ExportEnt._Curve.PortsData[3], conns))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// When the counts are equal, one string is appended for each port. datas is not cleared
        /// first; with unequal counts it stays as passed, so an empty list returns false.
        /// </summary>
        private bool SetAllConnectors(ref List<string> datas, ConnectorSet conns)
        {

            int count1 = _OneElement.ExportEnt._Curve.PortsData.Count;

            int count2 = 0;
            foreach (Connector conn in conns)
            {
                count2++;
            }
            if (count1 == count2)
            {
                for (int ii = 0; ii < count1; ii++)
                {
                    string dd = ii.ToString() + "-";
                    if (GetConnectorString(ref dd, _OneElement.ExportEnt._Curve.PortsData[ii], conns))
                    {
                        datas.Add(dd);
                    }
                }
            }
            return (datas.Count > 0);
        }
        /// <summary>
        /// Stores the exported port indices of the new element in its connector-data entity, so
        /// later imports can find its connectors through SetExistingConnectors. Data is written
        /// only when the connector counts of model and export agree.
        /// </summary>
        private void AddPlantnstannceConnectorData(Element ele )
        {
            Entity ent = null;
            string data1 = ""; string data2 = ""; 
            // For pipes the count check is left to Set2Connectors.
            if (ele is Pipe)
            {
                Pipe p1 = ele as Pipe;
                if (p1.ConnectorManager != null)
                {
                    ConnectorSet connectorSet = p1.ConnectorManager.Connectors;
                    if (connectorSet != null)
                    {
                        Set2Connectors(ref data1, ref data2, connectorSet);
                        // When Set2Connectors fails, a bare "," is still written.
                        string data5 = data1 + "," + data2;
                        SchemaUtils.SetPlantnstannceConnectorData(ref ent, data5);
                    }
                }
            }
            else
            if (ele is FamilyInstance)
            {
                FamilyInstance fs = ele as FamilyInstance;
                if (fs.MEPModel != null)
                {
                    if (fs.MEPModel.ConnectorManager != null)
                    {
                        ConnectorSet connectorSet = fs.MEPModel.ConnectorManager.Connectors;
                        int count = 0;
                        foreach (Connector conn in connectorSet)
                        {
                            count++;
                        }
                        // Fittings with two, three, four or more connectors are handled only when
                        // the exported port count equals the connector count.
                        if (count == 2 && _OneElement.ExportEnt._Curve.PortsData.Count == 2)
                        {
                            if (Set2Connectors(ref data1, ref data2, connectorSet))
                            {
                                string data5 = data1 + "," + data2;
                                SchemaUtils.SetPlantnstannceConnectorData(ref ent, data5);
                            }
                        }
                        else if (count == 3 && _OneElement.ExportEnt._Curve.PortsData.Count == 3)
                        {
                            string data3 = "";
                            if (Set3Connectors(ref data1, ref data2, ref data3, connectorSet))
                            {
                                string data5 = data1 + "," + data2 + "," + data3;
                                SchemaUtils.SetPlantnstannceConnectorData(ref ent, data5);
                            }
                        }
                        else if (count == 4 && _OneElement.ExportEnt._Curve.PortsData.Count == 4)
                        {
                            string data3 = ""; string data4 = ""; 
                            if (Set4Connectors(ref data1, ref data2, ref data3, ref data4, connectorSet))
                            {
                                string data5 = data1 + "," + data2 + "," + data3 + "," + data4;
                                SchemaUtils.SetPlantnstannceConnectorData(ref ent, data5);
                            }
                        }
                        else
                        if (count > 4 && _OneElement.ExportEnt._Curve.PortsData.Count > 4)
                        {
                            List<string> strs = new List<string>();
                            if (SetAllConnectors(ref strs, connectorSet))
                            {
                                string data5 = "";
                                for (int ii = 0; ii < strs.Count; ii++)
                                {
                                    // Joins the strings with commas, so '0', '4' and '7' become
                                    // '0,4,7'.
                                    data5 += strs[ii] + (ii == strs.Count - 1 ? "" : ",");
                                }
                                SchemaUtils.SetPlantnstannceConnectorData(ref ent, data5);
                            }
                        }
                    }
                }
            }
            if (ent != null)
            {
                // The entity is written only when one of the branches filled it, and writing needs
                // the open transaction.
                ele.SetEntity(ent);
            }
        }
        /// <summary>
        /// Writes the identifying plant entity and the colour onto the created element. When there
        /// is no LineNumberTag property, the level name stands in as the line number.
        /// </summary>
        private void AddDataToFitting1(Element fi)
        {
            // Keeps ElementId in step with the element being tagged, so later shared-parameter
            // updates find the same element.
            _OneElement.ElementId = fi.Id;
            Entity entity = null;
            // Only the first element per UID is recorded in the saved-state id list, because Add
            // on the set returns false for a repeat.
            if (LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Add(csUID))
            {
                LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Add(fi.Id);
            }
            string sLineNumber = GeneralUtils.GetValueFromProp(_OneElement.ExportEnt.Properties, "LineNumberTag");
            // A blank tag falls back to the level name on the mapping, which
            // CreateStructuralInstance sets.
            if(sLineNumber.Length == 0)
            {
                sLineNumber = _OneElement._Level;
            }
            // SetPlantGuid fills entity through the ref parameter with the UID, line number,
            // display name, element type, description and colour. The entity is stored only when
            // it was filled.
            SchemaUtils.SetPlantGuid(ref entity, _OneElement.UID, sLineNumber, _OneElement.ExportEnt.DisplayName, _OneElement.ElementType, _OneElement.Description, Red, Green, Blue);
            if (entity != null)
            {
                fi.SetEntity(entity);
            }
            GeneralUtils.ApplyColorInVew(fi.Id,Red, Green, Blue);
        }

        /// <summary>
        /// Returns the unit vector from the curve's end 0 toward end 1, or null when the pipe has
        /// no location curve.
        /// </summary>
        private XYZ GetPipeDirection(Autodesk.Revit.DB.Plumbing.Pipe pipe)
        {
            Autodesk.Revit.DB.Location loc = pipe.Location;
            if (loc != null)
            {
                if (loc is LocationCurve)
                {
                    LocationCurve crve = loc as LocationCurve;
                    XYZ st = crve.Curve.GetEndPoint(1);
                    XYZ ed = crve.Curve.GetEndPoint(0);
                    return (st - ed).Normalize();
                }
            }
            return null;
        }
        /// <summary>
        /// Treats pipes as parallel when the sine of the angle between them is below 0.01, which is
        /// about 0.57°. Antiparallel pipes count too, because sin(180°) is 0.
        /// </summary>
        private bool IsPipeParallel(Autodesk.Revit.DB.Plumbing.Pipe p1, Autodesk.Revit.DB.Plumbing.Pipe p2)
        {
            Autodesk.Revit.DB.Location loc = p1.Location;
            if (loc != null)
            {
                if (loc is LocationCurve)
                {
                    LocationCurve crve = loc as LocationCurve;
                    XYZ st = crve.Curve.GetEndPoint(1);
                    XYZ ed = crve.Curve.GetEndPoint(0);
                    XYZ d1 = (st - ed);
                    loc = p2.Location;
                    if (loc != null)
                    {
                        if (loc is LocationCurve)
                        {
                            crve = loc as LocationCurve;
                            st = crve.Curve.GetEndPoint(1);
                            ed = crve.Curve.GetEndPoint(0);
                            XYZ d2 = (st - ed);
                            // AngleTo does not need unit vectors, so the raw end-point differences
                            // are used directly.
                            double dd = Math.Sin(d1.AngleTo(d2));
                            return (dd < 0.01);
                        }
                    }
                }
            }
            return false;
        }
        private Connector CreateTemporaryConnectorForTap()
        {
            return null;
        }
        private void SelectAndPlaceTakeOffFitting(Document doc)
        {
            ElementId ductId = ElementId.InvalidElementId;
            Duct duct = doc.GetElement(ductId) as Duct;
            RoutingPreferenceManager routingPreferenceManager = duct.DuctType.RoutingPreferenceManager;
            routingPreferenceManager.PreferredJunctionType = PreferredJunctionType.Tap;
            int ruleCount = routingPreferenceManager.GetNumberOfRules(RoutingPreferenceRuleGroupType.Junctions);
            for (int ii = 0; ii != ruleCount; ii++)
            {
                routingPreferenceManager.RemoveRule(RoutingPreferenceRuleGroupType.Junctions, 0);
            }
            FamilySymbol tapSymbol = null;
            doc.LoadFamilySymbol("C:/FamilyLocation/MyTap.rfa", "MyTap", out tapSymbol);
            if (!tapSymbol.IsActive && tapSymbol != null)
            {
                tapSymbol.Activate();
                doc.Regenerate();
            }
            RoutingPreferenceRule rule = new RoutingPreferenceRule(tapSymbol.Id, "MyTap");
            routingPreferenceManager.AddRule(RoutingPreferenceRuleGroupType.Junctions, rule);
            Connector tapConnector = CreateTemporaryConnectorForTap();
            doc.Create.NewTakeoffFitting(tapConnector, duct);
        }
        /// <summary>
        /// Port 0 and port 1 become start and end. Pos is left unchanged when the fitting has no
        /// Position.
        /// </summary>
        private bool GetPoints(ref XYZ start, ref XYZ end, ref XYZ Pos, CECurve fitting)
        {
            if (fitting == null)
            {
                return false;
            }
            if (fitting.PortsData.Count < 2)
            {
                return false;
            }
            if (fitting.Position != null)
            {
                Pos = new XYZ(fitting.Position.x, fitting.Position.y, fitting.Position.z);
            }
            start = new XYZ(fitting.PortsData[0].Position.x, fitting.PortsData[0].Position.y, fitting.PortsData[0].Position.z);
            end = new XYZ(fitting.PortsData[1].Position.x, fitting.PortsData[1].Position.y, fitting.PortsData[1].Position.z);
            return true;
        }
        /// <summary>
        /// Like GetPoints, with port 2 in T1. Needs at least three ports.
        /// </summary>
        private bool GetPoints3(ref XYZ start, ref XYZ end, ref XYZ T1, ref XYZ Pos, CECurve fitting)
        {
            if (fitting == null)
            {
                return false;
            }
            if (fitting.PortsData.Count < 3)
            {
                return false;
            }
            if (fitting.Position != null)
            {
                Pos = new XYZ(fitting.Position.x, fitting.Position.y, fitting.Position.z);
            }
            start = new XYZ(fitting.PortsData[0].Position.x, fitting.PortsData[0].Position.y, fitting.PortsData[0].Position.z);
            end = new XYZ(fitting.PortsData[1].Position.x, fitting.PortsData[1].Position.y, fitting.PortsData[1].Position.z);
            T1 = new XYZ(fitting.PortsData[2].Position.x, fitting.PortsData[2].Position.y, fitting.PortsData[2].Position.z);
            return true;
        }
        /// <summary>
        /// Like GetPoints3, with port 3 in C1. Needs at least four ports.
        /// </summary>
        private bool GetPoints4(ref XYZ start, ref XYZ end, ref XYZ T1, ref XYZ C1, ref XYZ Pos, CECurve fitting)
        {
            if (fitting == null)
            {
                return false;
            }
            if (fitting.PortsData.Count < 4)
            {
                return false;
            }
            if (fitting.Position != null)
            {
                Pos = new XYZ(fitting.Position.x, fitting.Position.y, fitting.Position.z);
            }
            start = new XYZ(fitting.PortsData[0].Position.x, fitting.PortsData[0].Position.y, fitting.PortsData[0].Position.z);
            end = new XYZ(fitting.PortsData[1].Position.x, fitting.PortsData[1].Position.y, fitting.PortsData[1].Position.z);
            T1 = new XYZ(fitting.PortsData[2].Position.x, fitting.PortsData[2].Position.y, fitting.PortsData[2].Position.z);
            C1 = new XYZ(fitting.PortsData[3].Position.x, fitting.PortsData[3].Position.y, fitting.PortsData[3].Position.z);
            return true;
        }
        /// <summary>
        /// Collects stub pipe segments for each fitting into TempFiles. Branched fittings run from
        /// each port to the centre. In-line fittings run from port 0 to port 1, which is pt3 for
        /// GetPoints, so the centre is not used.
        /// </summary>
        private void MakeFittingsPipes()
        {
            XYZ pt1 = XYZ.Zero;
            XYZ pt2 = XYZ.Zero;
            XYZ pt3 = XYZ.Zero;
            XYZ pt4 = XYZ.Zero;
            XYZ pt5 = XYZ.Zero;
            // TempFiles is cleared first, so each call lists only the current fittings.
            LINKo7GV.TempFiles.Clear();
            foreach (ElementMapping map in LINKo7GV.AllEbows)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    // pt3 is shared by all the loops, so a fitting without a Position takes the
                    // centre of the fitting before it.
                    if (GetPoints(ref pt1, ref pt2, ref pt3, fit))
                    {
                        // Elbow ports at (0,0,0) and (2,2,0) with the centre at (2,0,0) give two
                        // stubs that meet at the corner (2,0,0).
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt3, fit._dia));
                        LINKo7GV.TempFiles.Add(new TempFile(pt2, pt3, fit._dia));
                    }
                }
            }
            foreach (ElementMapping map in LINKo7GV.AllTees)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    // The argument order puts port 2 in pt4 and the centre in pt3.
                    if (GetPoints3(ref pt1, ref pt2, ref pt4, ref pt3, fit))
                    {
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt3, fit._dia));
                        LINKo7GV.TempFiles.Add(new TempFile(pt2, pt3, fit._dia));
                        LINKo7GV.TempFiles.Add(new TempFile(pt4, pt3, fit._dia));
                    }
                }
            }
            foreach (ElementMapping map in LINKo7GV.AllCrosses)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    // This argument order puts ports 2 and 3 in pt4 and pt5 and the centre in pt3.
                    if (GetPoints4(ref pt1, ref pt2, ref pt4, ref pt5, ref pt3, fit))
                    {
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt3, fit._dia));
                        LINKo7GV.TempFiles.Add(new TempFile(pt2, pt3, fit._dia));
                        LINKo7GV.TempFiles.Add(new TempFile(pt4, pt3, fit._dia));
                        LINKo7GV.TempFiles.Add(new TempFile(pt5, pt3, fit._dia));
                    }
                }
            }
            foreach (ElementMapping map in LINKo7GV.AllFlanges)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    // Two-port fittings get one stub straight across from port 0 to port 1.
                    if (GetPoints(ref pt1, ref pt2, ref pt3, fit))
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt2, fit._dia));
                }
            }
            foreach (ElementMapping map in LINKo7GV.AllValves)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    if (GetPoints(ref pt1, ref pt2, ref pt3, fit))
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt2, fit._dia));
                }
            }
            foreach (ElementMapping map in LINKo7GV.AllCaps)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    if (GetPoints(ref pt1, ref pt2, ref pt3, fit))
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt2, fit._dia));
                }
            }
            foreach (ElementMapping map in LINKo7GV.AlCoupling)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                    if (GetPoints(ref pt1, ref pt2, ref pt3, fit))
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt2, fit._dia));
                }
            }
            foreach (ElementMapping map in LINKo7GV.AlTransition)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEPipeFitting fit= map.ExportEnt._Curve as CEPipeFitting;
                    if (GetPoints(ref pt1, ref pt2, ref pt3, fit))
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt2, fit._dia));
                }
            }
            foreach (ElementMapping map in LINKo7GV.AlConnector)
            {
                if (map.ExportEnt._Curve != null)
                {
                    CEConnector conn = map.ExportEnt._Curve as CEConnector;
                    if (GetPoints(ref pt1, ref pt2, ref pt3, conn))
                        LINKo7GV.TempFiles.Add(new TempFile(pt1, pt2, conn.Radius * 2));
                }
            }
        }
        /// <summary>
        /// Caches the first piping system type in the document. A type saved by the user overrides
        /// it. Once cached, it is never refreshed for the life of this instance.
        /// </summary>
        private void SetPipeSystemType()
        {
            if (_pipingSystemType == null)
            {
                var pipingSystemType = new FilteredElementCollector(LINKo7GV.Doc);

                var pipingSystemTypes = new List<PipingSystemType>(
                  pipingSystemType.OfClass(typeof(PipingSystemType)).OfType<PipingSystemType>());

                // FirstOrDefault gives null in a document with no piping system type. The Id read
                // in CreatePipe then throws into its catch.
                _pipingSystemType = pipingSystemTypes.FirstOrDefault();

                if (LINKo7CurrentGlobalVars._savedState._pipingSystemType != null)
                {
                    _pipingSystemType = LINKo7CurrentGlobalVars._savedState._pipingSystemType;
                }
            }
        }
        /// <summary>
        /// Like SetPipeSystemType, but it ignores the saved choice and writes the first type found
        /// back into saved state.
        /// </summary>
        private void SetPipeSystemType1()
        {
            if (_pipingSystemType == null)
            {
                var pipingSystemType = new FilteredElementCollector(LINKo7GV.Doc);

                var pipingSystemTypes = new List<PipingSystemType>(
                  pipingSystemType.OfClass(typeof(PipingSystemType)).OfType<PipingSystemType>());

                LINKo7CurrentGlobalVars._savedState._pipingSystemType = _pipingSystemType = pipingSystemTypes.FirstOrDefault();
            }
        }
        /// <summary>
        /// Creates a pipe on the level at pt1 using the current mapping's type and the cached
        /// system type. The diameter is written as given, in internal units.
        /// </summary>
        public bool CreatePipe( XYZ pt1, XYZ pt2, double diam)
        {
            try
            {
                // SetLevel also caches the piping system type before it is read below.
                SetLevel(pt1);
                if (_Level != null)
                {
                    // Pipe.Create makes an unconnected pipe between the two points. A creation
                    // error is caught below, stored on the mapping, and the mapping is marked red.
                    Pipe p1 = Pipe.Create(LINKo7GV.Doc, _pipingSystemType.Id, _OneElement.EleType.Id, _Level.Id, pt1, pt2);
                    if (p1 != null)
                    {
                        // The built-in diameter parameter is written in internal units, which are
                        // feet.
                        Parameter para = p1.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                        if (para != null && !para.IsReadOnly)
                        {
                            // Both branches pass diam, so the diameter never changes with
                            // MixedMode here.
                            para.Set(LINKo7GV.MixedMode ? diam : diam );
                            _OneElement.ElementId = p1.Id;
                        }
                        // Returns true even when the diameter parameter could not be set. In that
                        // case ElementId stays unset and the caller later reports the pipe as
                        // missing.
                        return true;
                    }
                    else
                    {
                        SetRedColor(ref _OneElement);
                        return false;
                    }
                }
                else
                {
                    SetRedColor(ref _OneElement);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _OneElement.ErrorMessage = ex.Message;
                SetRedColor(ref _OneElement);
                return false;
            }
        }
        /// <summary>
        /// Builds pipes first, each in its own transaction, then the stub pipes between fitting
        /// ports, then elbows at fitting centres. Per-pipe transactions keep one failure from
        /// rolling back the others.
        /// </summary>
        public void AutoRoutePipe()
        {
            // This reads Count before the null check below, so a null list throws here.
            if (LINKo7GV._ElementMaps.Count == 1)
            {
                LINKo7GV._bDisplayWarning = true;
            }
            else
            {
                LINKo7GV._bDisplayWarning = false;
            }
            if (LINKo7GV._ElementMaps == null)
            {
                return;
            }
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            // Cached once here, so CreatePipe and the temporary pipes reuse it.
            SetPipeSystemType();
            // Every class list is cleared first, so each call sorts the current mappings from
            // scratch.
            LINKo7GV.AllPipes.Clear();
            LINKo7GV.AllEbows.Clear();
            LINKo7GV.AllTees.Clear();
            LINKo7GV.AllCrosses.Clear();
            LINKo7GV.AllFlanges.Clear();
            LINKo7GV.AllValves.Clear();
            LINKo7GV.AllCaps.Clear();
            LINKo7GV.AlCoupling.Clear();
            LINKo7GV.AlTransition.Clear();
            LINKo7GV.AlConnector.Clear();
            foreach (ElementMapping map in LINKo7GV._ElementMaps)
            {
                _OneElement = map;
                if (_OneElement.ExportEnt != null && _OneElement.ExportEnt._Curve != null)
                {
                    // PnPClass is compared ignoring case, so "pipe" and "PIPE" both sort into the
                    // pipe list. In-line instruments are recognised but not collected.
                    if (_OneElement.ExportEnt.PnPClass.Equals("Pipe", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllPipes.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Cap", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllCaps.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Connector", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AlConnector.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Elbow", StringComparison.CurrentCultureIgnoreCase) ||
                        _OneElement.ExportEnt.PnPClass.Equals("PipeBend", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllEbows.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Flange", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllFlanges.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Tee", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllTees.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Cross", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllCrosses.Add(map);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("InlineInstrument", StringComparison.CurrentCultureIgnoreCase))
                    {
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Valve", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AllValves.Add(map);
                    }
                    else
                   if (_OneElement.ExportEnt.PnPClass.Equals("Reducer", StringComparison.CurrentCultureIgnoreCase))
                    {
                        LINKo7GV.AlTransition.Add(map);
                    }
                }
            }
            // Stub segments are listed before any pipe exists, and they are built in the second
            // pass.
            MakeFittingsPipes();
            using (ProgressBarView pv = new ProgressBarView("Processing ...", LINKo7GV.AllPipes.Count))
            {
                LINKo7GV._sErrorMessage = "";
                int current = 0;
                foreach (ElementMapping map in LINKo7GV.AllPipes)
                {
                    if (map != null)
                    {
                        // The bar is updated for every non-null mapping, but current advances only
                        // for those with geometry.
                        pv.Update(current);
                        _OneElement = map;
                        if (_OneElement.ExportEnt != null && _OneElement.ExportEnt._Curve != null)
                        {
                            current++;
                            using (Transaction transaction = new Transaction(LINKo7GV.Doc))
                            {
                                // Each pipe gets its own transaction, so a pipe Revit refuses at
                                // commit is rolled back alone.
                                if (transaction.Start("CreateImportedAcad") == TransactionStatus.Started)
                                {
                                    FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                                    MyPreProcessor mypreP = new MyPreProcessor();
                                    // The preprocessor handles warnings during commit, and a
                                    // rollback clears the failures so that no dialog appears for
                                    // each pipe.
                                    failOpt.SetClearAfterRollback(true);
                                    failOpt.SetFailuresPreprocessor(mypreP);

                                    transaction.SetFailureHandlingOptions(failOpt);
                                    csUID = _OneElement.UID;
                                    Red = _OneElement.ExportEnt._Curve.Red;
                                    Green = _OneElement.ExportEnt._Curve.Green;
                                    Blue = _OneElement.ExportEnt._Curve.Blue;
                                    LINKo7GV.Reds.Clear();
                                    LINKo7GV.Greens.Clear();
                                    LINKo7GV.Blues.Clear();
                                    LINKo7GV.Reds.Add(Red);
                                    LINKo7GV.Greens.Add(Green);
                                    LINKo7GV.Blues.Add(Blue);
                                    LINKo7GV._sErrorMessage = "";
                                    _OneElement.ErrorMessage = "";
                                    try
                                    {
                                        // Only mappings flagged IsPlant3d become pipes. The others
                                        // still go through a commit with nothing in it.
                                        if (map.ExportEnt.IsPlant3d)
                                        {
                                            Category = map.iCategory;
                                            // Every pipe uses the saved pipe type rather than a
                                            // type looked up by name.
                                            _OneElement.EleType = LINKo7CurrentGlobalVars._savedState._PipeType;
                                            if (CreateOnePipe())
                                            {
                                                map.bCreated = true;
                                                map.FillColor = new SolidColorBrush(Colors.Green);
                                                UpdateSharedParameters(_OneElement);
                                            }
                                        }
                                        transaction.Commit();
                                        // Success is judged after commit. When the preprocessor
                                        // rolled the pipe back, its id no longer resolves and the
                                        // mapping turns red.
                                        if (LINKo7GV.Doc.GetElement(_OneElement.ElementId) == null)
                                        {
                                            map.bCreated = false;
                                            map.FillColor = new SolidColorBrush(Colors.Red);
                                            map.ErrorMessage = LINKo7GV._sErrorMessage;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Second pass: one transaction for each stub segment.
            using (ProgressBarView pv = new ProgressBarView("Processing ...", LINKo7GV.TempFiles.Count))
            {
                int current = 0;
                LINKo7GV._sErrorMessage = "";
                foreach (TempFile temp in LINKo7GV.TempFiles)
                {
                    pv.Update(current);
                    using (Transaction transaction = new Transaction(LINKo7GV.Doc))
                    {
                        if (transaction.Start("CreateImportedAcadTemp") == TransactionStatus.Started)
                        {
                            // Stub pipes use a throwaway mapping so that their ids and errors
                            // never touch the real mappings.
                            _OneElement = new ElementMapping();
                            // The stub uses the saved pipe type and the fitting diameter. Its
                            // result is not checked.
                            _OneElement.EleType = LINKo7CurrentGlobalVars._savedState._PipeType;
                            CreatePipe(temp.StartPt, temp.EndPt, temp.diam);
                        }
                        transaction.Commit();
                        current++;
                    }
                }
            }
            // Third pass: a single transaction for all elbows.
            using (ProgressBarView pv = new ProgressBarView("Processing ...", LINKo7GV.AllEbows.Count))
            {
                int current = 0;
                LINKo7GV._sErrorMessage = "";
                using (Transaction transaction = new Transaction(LINKo7GV.Doc))
                {
                    if (transaction.Start("xCreateImportedAcadTemp") == TransactionStatus.Started)
                    {

                        foreach (ElementMapping map in LINKo7GV.AllEbows)
                        {
                            XYZ pos = new XYZ(map.ExportEnt._Curve.Position.x, map.ExportEnt._Curve.Position.y, map.ExportEnt._Curve.Position.z);
                            pv.Update(current);
                            // Every elbow uses the saved elbow symbol, whatever its exported type.
                            FamilySymbol symb = LINKo7CurrentGlobalVars._savedState._ElbowSymbol as FamilySymbol;
                            // The elbow family must not be forced upright, because it has to
                            // follow the pipe direction. Setting the family parameter in the
                            // project is allowed only when it is not read-only.
                            Parameter param = symb.Family.LookupParameter("Always vertical");
                            if (param != null)
                            {
                                if (!param.IsReadOnly)
                                {
                                    param.Set(0);
                                }
                            }
                            // Placed at the fitting centre with the family's default orientation
                            // and no connection to the pipes.
                            FamilyInstance newTee = LINKo7GV.Doc.Create.NewFamilyInstance(pos, symb, StructuralType.NonStructural);
                            if (newTee != null)
                            {
                                // Nominal Radius gets half the exported diameter, so a diameter of
                                // 4 gives 2. It is set only when the parameter exists and is
                                // writable and the diameter is positive.
                                Parameter para = newTee.LookupParameter("Nominal Radius");
                                if (para != null && !para.IsReadOnly)
                                {
                                    CEPipeFitting fit = map.ExportEnt._Curve as CEPipeFitting;
                                    if (fit._dia > 0)
                                    {
                                        // In MixedMode the radius is multiplied by 25.4. For
                                        // example, a diameter of 2 gives 25.4 instead of 1.
                                        para.Set(LINKo7GV.MixedMode ? fit._dia * .5 * 25.4 : fit._dia * .5);
                                    }
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            // Reset so that later calls do not inherit the single-mapping warning flag.
            LINKo7GV._bDisplayWarning = false;
        }
        /// <summary>
        /// Same call as CreateInstances, on the global list.
        /// </summary>
        public void CreateInstancesAll()
        {
            CreateCurrentInstances(LINKo7GV._ElementMaps);
        }
        #region MyRegion
        /// <summary>
        /// Loads or finds the type, then creates the fitting that PnPClass names, matched without
        /// case. Fittings connect to existing connectors when they can and are placed free-standing
        /// otherwise.
        /// </summary>
        private bool CreatePlantInstance()
        {
            bool bret = false;
            try
            {
                // The type must be found or loaded first. On failure nothing is created, and for a
                // single mapping a message names the type.
                if (SetFamilySymbol())
                {
                    // Tests run in order on the upper-cased class, and the first match wins.
                    if (_OneElement.ExportEnt._ExportedEntityType == ExportedEntityType.Pipe ||
                            _OneElement.ExportEnt.PnPClass.ToUpper().Equals("PIPE"))
                    {
                        bret = CreateOnePipe();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Equals("ELBOW") ||
                        _OneElement.ExportEnt.PnPClass.ToUpper().Equals("PIPEBEND"))
                    {
                        bret = CreateOneElbow();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Equals("TEE"))
                    {
                        bret = CreateTee();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Equals("CROSS"))
                    {
                        bret = CreateCross();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Contains("FLANGE") ||
                    _OneElement.ExportEnt.PnPClass.ToUpper().Contains("BLINDFLANGE"))
                    {
                        // 'BLINDFLANGE' already contains 'FLANGE'. Any class containing FLANGE,
                        // even one that also contains VALVE, is handled here because this test
                        // comes before the valve test.
                        bret = CreateFlange();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Equals("REDUCER"))
                    {
                        bret = CreateReducer();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Contains("VALVE") )
                    {
                        // Any class containing VALVE that no earlier test took, such as
                        // 'CHECKVALVE', is created as a valve.
                        bret = CreateValve();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Equals("CAP") ||
                            _OneElement.ExportEnt.PnPClass.ToUpper().Equals("PLUG"))
                    {
                        bret = CreateCap();
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.ToUpper().Equals("COUPLING"))
                    {
                        bret = CreateCoupling();
                    }
                    else
                    if (_OneElement.ExportEnt._ExportedEntityType == ExportedEntityType.Equipment)
                    {
                        bret = CreateEquipment();
                    }
                    else
                    if (_OneElement.ExportEnt._ExportedEntityType == ExportedEntityType.Connector)
                    {
                        bret = CreateConnector();
                    }
                }
                else if (LINKo7GV._bDisplayWarning)
                {
                    GeneralUtils.DisplayMessage("Type : " + _OneElement.ExportEnt.MappedTo + " is not loaded in project");
                }
                if (bret)
                {
                    Element fi = LINKo7GV.Doc.GetElement(_OneElement.ElementId);
                    if (fi != null)
                    {
                        AddDataToFitting1(fi);
                        // Only plant instances get connector data, so later runs can reach their
                        // ports through the port map.
                        AddPlantnstannceConnectorData(fi);
                    }
                }
                return bret;
            }
            catch
            {
                SetRedColor(ref _OneElement);
                return false;
            }
        }
        #endregion
        /// <summary>
        /// Creates every mapping inside one transaction. The port map is rebuilt once beforehand,
        /// so fittings can join only to connectors that existed before this call.
        /// </summary>
        private void CreateCurrentInstances(List<ElementMapping> _ElementMaps)
        {
            if (_ElementMaps == null)
            {
                return;
            }
            // The warning flag is on only for a single mapping, so a missing type produces a
            // message only when one mapping is being created.
            if (_ElementMaps.Count == 1)
            {
                LINKo7GV._bDisplayWarning = true;
            }
            else
            {
                LINKo7GV._bDisplayWarning = false;
            }
            // The count check reads the global list, not the argument, so an empty global list
            // stops the run even when the argument has items.
            if (LINKo7GV._ElementMaps.Count == 0)
            {
                return;
            }
            // The port map is built before the transaction starts, from elements already in the
            // document.
            SetExistingConnectors();
            using (ProgressBarView pv = new ProgressBarView("Processing ...", _ElementMaps.Count))
            {
                int current = 0;
                using (Transaction transaction = new Transaction(LINKo7GV.Doc))
                {
                    if (transaction.Start("CreateImportedAcad") == TransactionStatus.Started)
                    {
                        foreach (ElementMapping map in _ElementMaps)
                        {
                            if (map != null)
                            {
                                pv.Update(current);
                                LINKo7GV._sErrorMessage = "";
                                current++;
                                _OneElement = map;
                                // Set for every mapping, so curves and text notes carry its UID.
                                csUID = _OneElement.UID;
                                if (map.ExportEnt != null && map.ExportEnt._Curve != null)
                                {
                                    Red = _OneElement.ExportEnt._Curve.Red;
                                    Green = _OneElement.ExportEnt._Curve.Green;
                                    Blue = _OneElement.ExportEnt._Curve.Blue;
                                    // While the entity is processed, the global colour lists hold
                                    // just its colour.
                                    LINKo7GV.Reds.Clear();
                                    LINKo7GV.Greens.Clear();
                                    LINKo7GV.Blues.Clear();
                                    LINKo7GV.Reds.Add(Red);
                                    LINKo7GV.Greens.Add(Green);
                                    LINKo7GV.Blues.Add(Blue);
                                    LINKo7GV._sErrorMessage = "";
                                    map.ErrorMessage = "";
                                    // The preprocessor is re-set for each mapping on the shared
                                    // transaction. Only the last setting is in effect at commit.
                                    FailureHandlingOptions failOpt = transaction.GetFailureHandlingOptions();
                                    MyPreProcessor mypreP = new MyPreProcessor();
                                    failOpt.SetClearAfterRollback(true);
                                    failOpt.SetFailuresPreprocessor(mypreP);
                                    transaction.SetFailureHandlingOptions(failOpt);
                                    string sCrMethod = "Not Created";
                                    try
                                    {
                                        // Plant mappings go through CreatePlantInstance,
                                        // structural or TALRINO mappings through the structural
                                        // setup, and the rest through CreateOneGemotry.
                                        if (map.ExportEnt.IsPlant3d)
                                        {
                                            Category = map.iCategory;
                                            if (CreatePlantInstance())
                                            {
                                                map.bCreated = true;
                                                map.FillColor = new SolidColorBrush(Colors.Green);
                                                UpdateSharedParameters(_OneElement);
                                            }
                                        }
                                        else
                                        if (map.ExportEnt.IsStructural || map.ExportEnt.Description.Equals("TALRINO"))
                                        {
                                            // SetStructuralGemoetrydata fills dlength, pt1, pt2
                                            // and Category. When it returns false, only steel
                                            // entities get a second path.
                                            if (GeneralUtils.SetStructuralGemoetrydata(_OneElement, ref dlength, ref pt1, ref pt2, ref Category))
                                            {
                                                if (dlength > 0 && (Category == BuiltInCategory.OST_StructuralColumns || Category == BuiltInCategory.OST_StructuralFraming))
                                                {
                                                    if (CreateStructuralInstance())
                                                    {
                                                        sCrMethod = "Created as Instance";
                                                    }
                                                }
                                                else
                                                if (Category == BuiltInCategory.OST_StructuralFoundation)
                                                {
                                                    if (CreateFoundationInstance())
                                                    {
                                                        sCrMethod = "Created as Instance";
                                                    }
                                                }

                                                Element fi = LINKo7GV.Doc.GetElement(_OneElement.ElementId);
                                                if (fi != null)
                                                {
                                                    _OneElement.ErrorMessage = sCrMethod;
                                                    AddDataToFitting1(fi);
                                                    UpdateSharedParameters(_OneElement);
                                                    map.bCreated = true;
                                                    map.FillColor = new SolidColorBrush(Colors.Green);
                                                }
                                            }
                                            else
                                            if (map.ExportEnt._ExportedEntityType == ExportedEntityType.PlntSteelEntity)
                                            {
                                                if (SetFamilySymbol())
                                                {
                                                    if (CreateSteelInstance())
                                                    {
                                                        map.bCreated = true;
                                                        map.FillColor = new SolidColorBrush(Colors.Green);
                                                        Element fi = LINKo7GV.Doc.GetElement(_OneElement.ElementId);
                                                        if (fi != null)
                                                        {
                                                            _OneElement.ErrorMessage = sCrMethod;
                                                            AddDataToFitting1(fi);
                                                            UpdateSharedParameters(_OneElement);
                                                            map.bCreated = true;
                                                            map.FillColor = new SolidColorBrush(Colors.Green);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // The return value is not used; the id check below
                                            // decides the colour.
                                            CreateOneGemotry(ref _OneElement);
                                        }
                                    }
                                    catch
                                    {

                                    }
                                    // A mapping whose id does not resolve is marked failed here,
                                    // whatever the create call returned.
                                    if (LINKo7GV.Doc.GetElement(_OneElement.ElementId) == null)
                                    {
                                        map.bCreated = false;
                                        map.FillColor = new SolidColorBrush(Colors.Red);
                                        map.ErrorMessage = LINKo7GV._sErrorMessage;
                                    }
                                }
                            }
                        }
                        transaction.Commit();
                    }
                }
            }
            LINKo7GV._bDisplayWarning = false;
        }
        /// <summary>
        /// Finds the connector that belongs to an exported port index by searching the port map.
        /// The first element registered with that index wins, and its nearer end connector is used.
        /// Failures give null.
        /// </summary>
        private Autodesk.Revit.DB.Connector Get1Connector(PortData portdata)
        {
             Autodesk.Revit.DB.Connector conn1 = null;
            try
            {
                foreach (var item in _PartPorts)
                {
                    int iIndex;
                    if (item.Index.Length > 0)
                    {
                        // Entries whose index text does not parse as an integer are passed over.
                        if (int.TryParse(item.Index, out iIndex))
                        {
                            if (portdata.Index == iIndex)
                            {
                                Autodesk.Revit.DB.Element ele = LINKo7GV.Doc.GetElement(item.ComponentID);
                                if (ele != null)
                                {
                                    if (ele is Pipe)
                                    {
                                        Pipe pipe = ele as Pipe;
                                        {
                                            if (pipe.ConnectorManager == null)
                                            {
                                                // A pipe without a connector manager moves the
                                                // search on to the next entry with the same index.
                                                continue;
                                            }
                                            ConnectorSet connectorSet = pipe.ConnectorManager.Connectors;
                                            if (connectorSet == null)
                                            {
                                                continue;
                                            }
                                            return ReturnCloserConnection(portdata, connectorSet);
                                        }
                                    }
                                    else
                                    if (ele is FamilyInstance)
                                    {
                                        FamilyInstance fs = ele as FamilyInstance;
                                        if (fs.MEPModel != null)
                                        {
                                            if (fs.MEPModel.ConnectorManager != null)
                                            {
                                                ConnectorSet connectorSet = fs.MEPModel.ConnectorManager.Connectors;
                                                if (connectorSet != null)
                                                {
                                                    // Family instances with several connectors still
                                                    // compare only their first and last connectors,
                                                    // through ReturnCloserConnection.
                                                    return ReturnCloserConnection(portdata, connectorSet);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return conn1;
        }
        private bool Get2Connectors(ref Autodesk.Revit.DB.Connector conn1, ref Autodesk.Revit.DB.Connector conn2, List<PortData> ports)
        {
            conn1 = Get1Connector( ports[0]);
            conn2 = Get1Connector( ports[1]);
            return (conn1 != null && conn2 != null);
        }
        /// <summary>
        /// Joins the two existing connectors with an elbow, using the routing rule for this type,
        /// then switches it to the mapped type. When the connectors are missing, or the creation
        /// throws, it falls back to a free-standing fitting.
        /// </summary>
        private bool CreateOneElbow()
        {
            // The curve must be a CEPipeFitting, because its PortsData is read directly.
            CEPipeFitting _System_Pipe = _OneElement.ExportEnt._Curve as CEPipeFitting;
            FamilySymbol fs = _OneElement.EleType as FamilySymbol;
            Connector conn1 = null;
            Connector conn2 = null;
            Get2Connectors(ref conn1, ref conn2, _System_Pipe.PortsData);
            if (conn1 != null && conn2 != null)
            {
                try
                {
                    // Elbow rules are replaced first, because NewElbowFitting takes its family
                    // from the pipe type's routing preferences.
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Elbows);
                    FamilyInstance fi = LINKo7GV.Doc.Create.NewElbowFitting(conn1, conn2);
                    if (fi != null)
                    {
                        // ChangeTypeId then switches the fitting to the exact mapped type.
                        fi.ChangeTypeId(fs.Id);
                        _OneElement.ElementId = fi.Id;
                        return true;
                    }
                }
                catch (Exception)
                {
                    return CreateFreeElement();
                }
            }
            else
            {
                return CreateFreeElement();
            }
            // Reached when NewElbowFitting returns null; no fallback is tried on this path.
            return false;
        }
        /// <summary>
        /// Replaces every rule in the group with a single rule for this type that covers all sizes.
        /// The NewXxxFitting call that follows then picks this family. The change persists on the
        /// saved pipe type.
        /// </summary>
        private void UpdateRoutingRules(ElementId id, string s,RoutingPreferenceRuleGroupType gtype)
        {
            try
            {
                // The rules live on the saved pipe type, and without one nothing is changed.
                if (LINKo7CurrentGlobalVars._savedState._PipeType == null)
                {
                    return;
                }
                RoutingPreferenceManager routingPreferenceManager = LINKo7CurrentGlobalVars._savedState._PipeType.RoutingPreferenceManager;
                // The junction preference is set to tees on every call, whatever gtype is.
                routingPreferenceManager.PreferredJunctionType = PreferredJunctionType.Tee;
                {
                    int erasableRuleCount = routingPreferenceManager.GetNumberOfRules(gtype);

                    for (int removeRuleIndex = 0; removeRuleIndex != erasableRuleCount; removeRuleIndex++)
                    {
                        // Index 0 is removed each time because the list shifts down after each
                        // removal.
                        routingPreferenceManager.RemoveRule(gtype, 0);
                    }
                }
                // The rule's description is the text passed in, which every caller here sets to
                // the mapping UID.
                RoutingPreferenceRule routingPreferenceRule = new RoutingPreferenceRule(id, s);
                // PrimarySizeCriterion.All makes the rule apply to every pipe size.
                PrimarySizeCriterion primSizeCriterion = PrimarySizeCriterion.All();
                routingPreferenceRule.AddCriterion(primSizeCriterion);
                routingPreferenceManager.AddRule(gtype, routingPreferenceRule);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Switches every selected family instance to the saved family type in one transaction,
        /// leaving other elements alone.
        /// </summary>
        public void UpdateChangedElementTypes()
        {
            using (Transaction trans = new Transaction(LINKo7GV.Doc))
            {
                if (trans.Start("UpdateChangedElementTypes") == TransactionStatus.Started)
                {
                    foreach (ElementId id in LINKo7CurrentGlobalVars._savedState.m_SeclectedIds)
                    {
                      Element el=  LINKo7GV.Doc.GetElement(id);
                        if (el is FamilyInstance)
                        {
                            (el as FamilyInstance).ChangeTypeId(LINKo7CurrentGlobalVars._savedState.familyType.Id);
                        }
                    }
                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// A temporary pipe that only provides connectors for placing a fitting. Its diameter comes
        /// from the fitting, so the connectors match.
        /// </summary>
        private Pipe CreateTempPipe(CEPipeFitting fit,XYZ pt1, XYZ pt2)
        {
            Pipe p1 = null;
            _Level = null;
            SetLevel(pt1);
            if (_Level != null)
            {
                // Uses the saved pipe type rather than the mapping's EleType, which at this point
                // holds the fitting's type.
                p1 = Pipe.Create(LINKo7GV.Doc, _pipingSystemType.Id, LINKo7CurrentGlobalVars._savedState._PipeType.Id, _Level.Id, pt1, pt2);
                if (p1 != null)
                {
                    Parameter para = p1.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    if (para != null && !para.IsReadOnly)
                    {
                        para.Set(fit._dia);
                    }
                }
            }
            return p1;
        }
        #region Elbow creation
        /// <summary>
        /// Places a cap or flange at a connector, facing norm, and connects its first connector to
        /// it after copying the radius. There is no try block, so errors reach the caller.
        /// </summary>
        private bool InsertPipeCapOrFlange(ElementType ele,Connector conn,XYZ norm)
        {
            bool bret = false;
            FamilySymbol fam = ele as FamilySymbol;
            Connector newCon = null;

                if (!fam.IsActive)
                {
                    fam.Activate();
                }
                // Uses the active view's level. A view without a level passes null for it.
                FamilyInstance fittingInstance = LINKo7GV.Doc.Create.NewFamilyInstance((conn.Origin),fam,norm, LINKo7GV.Doc.ActiveView.GenLevel, StructuralType.NonStructural);
                if (fittingInstance != null)
                {
                    // The id is stored before the type change and the connection, so a later
                    // exception still leaves it on the mapping.
                    _OneElement.ElementId = fittingInstance.Id;
                    fittingInstance.ChangeTypeId(_OneElement.EleType.Id);
                    ConnectorManager cm = fittingInstance.MEPModel.ConnectorManager;
                    if (cm != null)
                    {
                        foreach (Connector co in cm.Connectors)
                        {
                            if (co != null)
                            {
                                // Only the first connector of the new fitting is joined.
                                newCon = co;
                                break;
                            }
                        }
                        Connector c2 = conn;
                        // The radius is copied before ConnectTo so that both connectors have the
                        // same size.
                        newCon.Radius = c2.Radius;
                        newCon.ConnectTo(c2);
                        var allRefs = newCon.AllRefs;
                        bret = true;
                    }
                }
            
            return bret;
        }
        /// <summary>
        /// Joins two temporary pipes with a union or transition fitting, or places a cap or flange
        /// on the first one, then deletes both pipes. The fitting stays where it was placed.
        /// </summary>
        private bool Create2PointsConnections(Pipe tmpPipe1, Pipe tmpPipe2, CEPipeFitting fit, XYZ pos, RoutingPreferenceRuleGroupType rtp)
        {
            ConnectorManager cm1 = Util.GetConnectorManager(tmpPipe1);
            ConnectorManager cm2 = Util.GetConnectorManager(tmpPipe2);
            // After the pipes are deleted here, cm1 is still read below, and the resulting
            // exception reaches the caller.
            if (cm1 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch
                {
                }
            }
            if (cm2 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch
                {
                }
            }
            // Only connectors within twice the port diameter of the fitting centre are accepted.
            Connector c1 = Util.GetConnectorClosestTo(cm1.Connectors, pos, fit.PortsData[0].Diameter * 2);
            Connector c2 = Util.GetConnectorClosestTo(cm2.Connectors, pos, fit.PortsData[1].Diameter * 2);
            if (c2 != null && c1 != null)
            {
                try
                {
                    // Flanges keep the existing routing rules, and every other class replaces
                    // them.
                    if (!_OneElement.ExportEnt.PnPClass.Equals("Flange"))
                    {
                        UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, rtp);
                    }
                    FamilyInstance fi = null;
                    // Class names are compared with case here: 'Coupling' gives a union, 'Reducer'
                    // a transition, and anything else a cap or flange on c1.
                    if (_OneElement.ExportEnt.PnPClass.Equals("Coupling"))
                    {
                        fi = LINKo7GV.Doc.Create.NewUnionFitting(c1, c2);
                    }
                    else
                    if (_OneElement.ExportEnt.PnPClass.Equals("Reducer"))
                    {
                        fi = LINKo7GV.Doc.Create.NewTransitionFitting(c1, c2);
                    }
                    else
                    {
                        try
                        {
                            // The direction runs from port 0 to port 1.
                            XYZ dir = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z) - new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z)).Normalize();
                            bool bdone = InsertPipeCapOrFlange(_OneElement.EleType, c1, dir);
                            LINKo7GV.Doc.Delete(tmpPipe1.Id);
                            LINKo7GV.Doc.Delete(tmpPipe2.Id);
                            return bdone;
                        }
                        catch
                        {
                            // The pipes are deleted here, and the later deletes of the same pipes
                            // throw into the outer catch, so the method ends by returning false.
                            LINKo7GV.Doc.Delete(tmpPipe1.Id);
                            LINKo7GV.Doc.Delete(tmpPipe2.Id);
                        }
                    }
                    if (fi != null)
                    {
                        // The routing rule decides which family is placed first, and the type
                        // change then sets the exact mapped type.
                        fi.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = fi.Id;
                        try
                        {
                            LINKo7GV.Doc.Delete(tmpPipe1.Id);
                            LINKo7GV.Doc.Delete(tmpPipe2.Id);
                        }
                        catch
                        {
                        }
                        return true;
                    }
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch (Exception)
                {
                    try
                    {
                        LINKo7GV.Doc.Delete(tmpPipe1.Id);
                        LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// Pipes deleted in the null-manager branches above are used again below, so after a null
        /// manager this method throws and the caller catches it.
        /// </summary>
        private bool CreateElbowFromConnections(Pipe tmpPipe1, Pipe tmpPipe2, CEPipeFitting fit, XYZ pos)
        {
            ConnectorManager cm1 = Util.GetConnectorManager(tmpPipe1);
            ConnectorManager cm2 = Util.GetConnectorManager(tmpPipe2);
            if (cm1 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch
                {
                }
            }
            if (cm2 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch
                {
                }
            }
            // The search radius is twice the fitting diameter, so a diameter of 0.5 accepts
            // connectors within 1 of the centre.
            Connector c1 = Util.GetConnectorClosestTo(cm1.Connectors, pos, fit._dia * 2);
            Connector c2 = Util.GetConnectorClosestTo(cm2.Connectors, pos, fit._dia * 2);
            if (c2 != null && c1 != null)
            {
                try
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Elbows);
                    FamilyInstance fi = LINKo7GV.Doc.Create.NewElbowFitting(c1, c2);
                    if (fi != null)
                    {
                        fi.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = fi.Id;
                        try
                        {
                            LINKo7GV.Doc.Delete(tmpPipe1.Id);
                            LINKo7GV.Doc.Delete(tmpPipe2.Id);
                        }
                        catch
                        {
                        }
                        return true;
                    }
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch (Exception)
                {
                    try
                    {
                        LINKo7GV.Doc.Delete(tmpPipe1.Id);
                        LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// Joins three temporary pipes with a tee under a Junctions rule for the mapped type, then
        /// deletes the pipes. Clean-up follows CreateElbowFromConnections, including reading the
        /// managers after a null one.
        /// </summary>
        private bool CreateTeeFromConnections(Pipe tmpPipe1, Pipe tmpPipe2, Pipe tmpPipe3, CEPipeFitting fit,XYZ pos)
        {
            ConnectorManager cm1 = Util.GetConnectorManager(tmpPipe1);
            Pipe pipe2 = tmpPipe2;
            ConnectorManager cm2 = Util.GetConnectorManager(pipe2);
            Pipe pipe3 = tmpPipe3;
            ConnectorManager cm3 = Util.GetConnectorManager(pipe3);
            if (cm1 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);

                }
                catch
                {
                }
            }
            if (cm2 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                }
                catch
                {
                }
            }
            if (cm3 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                }
                catch
                {
                }
            }

            Connector c1 = Util.GetConnectorClosestTo(cm1.Connectors, pos, fit._dia*2);
            Connector c2 = Util.GetConnectorClosestTo(cm2.Connectors, pos, fit._dia*2);
            Connector c3 = Util.GetConnectorClosestTo(cm3.Connectors, pos, fit._dia*2);
            if (c2 != null && c1 != null && c3 != null)
            {
                try
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Junctions);
                    FamilyInstance fi = LINKo7GV.Doc.Create.NewTeeFitting(c1, c2, c3);
                    if (fi != null)
                    {
                        fi.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = fi.Id;
                        try
                        {
                            LINKo7GV.Doc.Delete(tmpPipe1.Id);
                            LINKo7GV.Doc.Delete(tmpPipe2.Id);
                            LINKo7GV.Doc.Delete(tmpPipe3.Id);
                        }
                        catch
                        {
                        }
                        return true;
                    }
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                }
                catch (Exception)
                {
                    try
                    {
                        LINKo7GV.Doc.Delete(tmpPipe1.Id);
                        LINKo7GV.Doc.Delete(tmpPipe2.Id);
                        LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// The four-pipe form for crosses, under a Crosses rule.
        /// </summary>
        private bool CreateCrossFromConnections(Pipe tmpPipe1, Pipe tmpPipe2, Pipe tmpPipe3, Pipe tmpPipe4,CEPipeFitting fit, XYZ pos)
        {
            ConnectorManager cm1 = Util.GetConnectorManager(tmpPipe1);
            ConnectorManager cm2 = Util.GetConnectorManager(tmpPipe2);
            ConnectorManager cm3 = Util.GetConnectorManager( tmpPipe3);
            ConnectorManager cm4 = Util.GetConnectorManager(tmpPipe4);
            if (cm1 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    LINKo7GV.Doc.Delete(tmpPipe4.Id);
                }
                catch
                {
                }
            }
            if (cm2 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    LINKo7GV.Doc.Delete(tmpPipe4.Id);
                }
                catch
                {
                }
            }
            if (cm3 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    LINKo7GV.Doc.Delete(tmpPipe4.Id);
                }
                catch
                {
                }
            }
            if (cm4 == null)
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    LINKo7GV.Doc.Delete(tmpPipe4.Id);
                }
                catch
                {
                }
            }

            Connector c1 = Util.GetConnectorClosestTo(cm1.Connectors, pos, fit._dia*2);
            Connector c2 = Util.GetConnectorClosestTo(cm2.Connectors, pos, fit._dia*2);
            Connector c3 = Util.GetConnectorClosestTo(cm3.Connectors, pos, fit._dia*2);
            Connector c4 = Util.GetConnectorClosestTo(cm4.Connectors, pos, fit._dia*2);
            if (c2 != null && c1 != null && c3 != null && c4 != null)
            {
                try
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Crosses);
                    FamilyInstance fi = LINKo7GV.Doc.Create.NewCrossFitting(c1, c2, c3, c4);
                    if (fi != null)
                    {
                        fi.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = fi.Id;
                        try
                        {
                            LINKo7GV.Doc.Delete(tmpPipe1.Id);
                            LINKo7GV.Doc.Delete(tmpPipe2.Id);
                            LINKo7GV.Doc.Delete(tmpPipe3.Id);
                            LINKo7GV.Doc.Delete(tmpPipe4.Id);
                        }
                        catch
                        {
                        }
                        return true;
                    }
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    LINKo7GV.Doc.Delete(tmpPipe4.Id);
                }
                catch(Exception)
                {
                    try
                    {
                        LINKo7GV.Doc.Delete(tmpPipe1.Id);
                        LINKo7GV.Doc.Delete(tmpPipe2.Id);
                        LINKo7GV.Doc.Delete(tmpPipe3.Id);
                        LINKo7GV.Doc.Delete(tmpPipe4.Id);
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                try
                {
                    LINKo7GV.Doc.Delete(tmpPipe1.Id);
                    LINKo7GV.Doc.Delete(tmpPipe2.Id);
                    LINKo7GV.Doc.Delete(tmpPipe3.Id);
                    LINKo7GV.Doc.Delete(tmpPipe4.Id);
                }
                catch
                {
                }
            }
            return false;
        }
        /// <summary>
        /// Revit's tee creation is sensitive to which connector is the branch. Every order of the
        /// three connectors is tried before falling back to a free-standing fitting.
        /// </summary>
        private bool CreateTee()
        {
            Connector conn1 = null;
            Connector conn2 = null;
            Connector conn3 = null;
            // Ports are looked up through the port map, so only connectors registered before the
            // run can be joined.
            Get3Connectors(ref conn1, ref conn2, ref conn3, _OneElement.ExportEnt._Curve.PortsData);
            if (conn1 != null && conn2 != null && conn3 != null)
            {
                try
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Junctions);
                    FamilyInstance newTee = null;
                    try
                    {
                        newTee = LINKo7GV.Doc.Create.NewTeeFitting(conn1, conn2, conn3);
                    }
                    catch (Exception e1)
                    {
                        try
                        {
                            // The first failure message is kept for display, even when a later
                            // order succeeds.
                            _OneElement.ExportEnt.ErrorMessage = e1.Message;
                            newTee = LINKo7GV.Doc.Create.NewTeeFitting(conn1, conn3, conn2);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                newTee = LINKo7GV.Doc.Create.NewTeeFitting(conn2, conn3, conn1);
                            }
                            catch (Exception)
                            {
                                try
                                {

                                    newTee = LINKo7GV.Doc.Create.NewTeeFitting(conn2, conn1, conn3);
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        newTee = LINKo7GV.Doc.Create.NewTeeFitting(conn3, conn2, conn1);
                                    }
                                    catch (Exception)
                                    {
                                        try
                                        {
                                            newTee = LINKo7GV.Doc.Create.NewTeeFitting(conn3, conn1, conn2);
                                        }
                                        catch (Exception)
                                        {
                                            return CreateFreeElement();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (newTee != null)
                    {
                        _OneElement.ElementId = newTee.Id;
                        // The id is stored before ChangeTypeId, so a failing type change still
                        // leaves it on the mapping while the catch marks red.
                        newTee.ChangeTypeId(_OneElement.EleType.Id);
                        return true;
                    }
                    else
                    {
                        return CreateFreeElement();
                    }
                }
                catch
                {
                    SetRedColor(ref _OneElement);
                }
            }
            else
            {
                return CreateFreeElement();
            }
            return false;
        }
        /// <summary>
        /// Joins two existing connectors with a transition fitting under the Transitions rule. A
        /// connection that throws returns false here, with no red mark and no fallback.
        /// </summary>
        private bool CreateReducer()
        {
            CEPipeFitting fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
            try
            {
                Connector conn1 = null;
                Connector conn2 = null;
                Get2Connectors(ref conn1, ref conn2, fit.PortsData);
                if (conn1 != null && conn2 != null)
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Transitions);
                    FamilyInstance newTee = LINKo7GV.Doc.Create.NewTransitionFitting(conn1, conn2);
                    if (newTee != null)
                    {
                        newTee.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = newTee.Id;
                        return true;
                    }
                }
                else
                {
                    return CreateFreeElement();
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Tries every order of the first three connectors with the fourth connector held last. The
        /// last failure propagates to the outer catch.
        /// </summary>
        private bool CreateCross()
        {
            CEPipeFitting fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
            XYZ pt3 = XYZ.Zero;
            XYZ pt4 = XYZ.Zero;
            if (fit.PortsData.Count == 4)
            {
                PointXYZ ppt1 = fit.PortsData[0].Position;
                PointXYZ ppt2 = fit.PortsData[1].Position;
                PointXYZ ppt3 = fit.PortsData[2].Position;
                PointXYZ ppt4 = fit.PortsData[3].Position;
                // pt1 and pt2 here are the shared fields, which are overwritten with ports 0 and
                // 1.
                pt1 = new XYZ(ppt1.x, ppt1.y, ppt1.z);
                pt2 = new XYZ(ppt2.x, ppt2.y, ppt2.z);
                pt3 = new XYZ(ppt3.x, ppt3.y, ppt3.z);
                pt4 = new XYZ(ppt4.x, ppt4.y, ppt4.z);
            }
            Connector conn1 = null;
            Connector conn2 = null;
            Connector conn3 = null;
            Connector conn4 = null;
            Get4Connectors(ref conn1, ref conn2, ref conn3, ref conn4, _OneElement.ExportEnt._Curve.PortsData);
            if (conn1 != null && conn2 != null && conn3 != null && conn4 != null)
            {

                try
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Crosses);
                    FamilyInstance newTee = null;
                    try
                    {
                        newTee = LINKo7GV.Doc.Create.NewCrossFitting(conn1, conn2, conn3, conn4);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            newTee = LINKo7GV.Doc.Create.NewCrossFitting(conn1, conn3, conn2, conn4);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                newTee = LINKo7GV.Doc.Create.NewCrossFitting(conn2, conn3, conn1, conn4);
                            }
                            catch (Exception)
                            {
                                try
                                {

                                    newTee = LINKo7GV.Doc.Create.NewCrossFitting(conn2, conn1, conn3, conn4);
                                }
                                catch (Exception)
                                {
                                    try
                                    {
                                        newTee = LINKo7GV.Doc.Create.NewCrossFitting(conn3, conn2, conn1, conn4);
                                    }
                                    catch (Exception)
                                    {
                                        newTee = LINKo7GV.Doc.Create.NewCrossFitting(conn3, conn1, conn2, conn4);
                                    }
                                }
                            }
                        }
                    }
                    if (newTee != null)
                    {
                        newTee.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = newTee.Id;
                        return true;
                    }
                    else
                    {
                        return CreateFreeElement();
                    }
                }
                catch
                {
                    SetRedColor(ref _OneElement);
                }
            }
            else
            {
                return CreateFreeElement();
            }
            return false;
        }
        /// <summary>
        /// Joins two existing connectors with a union fitting under the Unions rule. When a
        /// connector is missing or the join throws, it falls back to a free-standing coupling.
        /// </summary>
        private bool CreateCoupling()
        {
            CEPipeFitting fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
            FamilySymbol fam = _OneElement.EleType as FamilySymbol;

            Connector conn1 = null;
            Connector conn2 = null;
            Get2Connectors(ref conn1, ref conn2, fit.PortsData);
            if (conn1 != null && conn2 != null)
            {
                try
                {

                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Unions);

                    FamilyInstance newTee = LINKo7GV.Doc.Create.NewUnionFitting(conn1, conn2);
                    if (newTee != null)
                    {
                        newTee.ChangeTypeId(_OneElement.EleType.Id);
                        _OneElement.ElementId = newTee.Id;

                        return true;
                    }
                }
                catch (Exception)
                {

                    return CreateFreeElement();
                    
                }
            }
            else
            {
               return CreateFreeElement();
                
            }
            return false;
        }

        /// <summary>
        /// Wraps the connector entity in a CEPipeFitting so its ports can be looked up, then joins
        /// the two connectors with a union fitting under the Transitions rule.
        /// </summary>
        private bool CreateConnector()
        {
            CEConnector fit1 = _OneElement.ExportEnt._Curve as CEConnector;
            CEPipeFitting fit = new CEPipeFitting();
            fit.Position = fit1.Position;
            fit.PortsData = fit1.PortsData;
            FamilySymbol fam = _OneElement.EleType as FamilySymbol;

            Connector conn1 = null;
            Connector conn2 = null;
            Get2Connectors(ref conn1, ref conn2, fit.PortsData);
            if (conn1 != null && conn2 != null)
            {
                try
                {
                    UpdateRoutingRules(_OneElement.EleType.Id, _OneElement.UID, RoutingPreferenceRuleGroupType.Transitions);

                    FamilyInstance newTee = LINKo7GV.Doc.Create.NewUnionFitting(conn1, conn2);
                    if (newTee != null)
                    {
                        _OneElement.ElementId = newTee.Id;
                        newTee.ChangeTypeId(_OneElement.EleType.Id);
                        return true;
                    }
                }
                catch (Exception)
                {

                    return CreateFreeElement();
                }
            }
            else
            {
                return CreateFreeElement();

            }
            return false;
        }

        /// <summary>
        /// Places a cap on whichever port already has a connector, and falls back to a
        /// free-standing cap otherwise.
        /// </summary>
        private bool CreateCap()
        {
            CEPipeFitting fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
            FamilySymbol fam = _OneElement.EleType as FamilySymbol;

            Connector conn1 = null;
            Connector conn2 = null;
            Get2Connectors(ref conn1, ref conn2, fit.PortsData);
            // A cap needs only one of its two ports to be connected, and the first connector found
            // is used.
            if (conn1 != null || conn2 != null)
            {

                try
                {
                    Connector conn;
                    if (conn1 != null) 
                    {
                        conn = conn1;
                    }
                    else
                    {
                       conn = conn2;
                    }
                    // The cap faces the direction from port 0 to port 1.
                    XYZ dir = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z) - new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z)).Normalize();
                    if (InsertPipeCapOrFlange(_OneElement.EleType, conn, dir))
                    {
                        return true;
                    }
                    else
                    {
                        return CreateFreeElement();
                    }
                }
                catch (Exception)
                {

                    return CreateFreeElement();

                }
            }
            else
            {
                return CreateFreeElement();

            }
        }

        /// <summary>
        /// Shared fallback for the fitting creators: tries a free-standing fitting, and marks the
        /// mapping red when that also fails.
        /// </summary>
        private bool CreateFreeElement()
        {
            if (!CreateUnconnectedFitting())
            {
                SetRedColor(ref _OneElement);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Looks up only port 0.
        /// </summary>
        private bool Get1Connectors(ref Autodesk.Revit.DB.Connector conn, List<PortData> ports)
        {

            conn = Get1Connector(ports[0]);
            return (conn != null );
        }
        private bool CreateFlange()
        {
            CEPipeFitting fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
            FamilySymbol fam = _OneElement.EleType as FamilySymbol;
            Connector conn = null;
            if (Get1Connectors(ref conn, fit.PortsData))
            {
                // The flange faces from port 0 toward port 1. A flange with only one port throws
                // on PortsData[1], and CreatePlantInstance's catch marks it red.
                XYZ dir = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z) - new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z)).Normalize();
                if (InsertPipeCapOrFlange(_OneElement.EleType, conn, dir))
                {
                    return true;
                }
                else
                {
                    return CreateFreeElement();
                }
            }
            else
            {
                return CreateFreeElement();
            }
        }
        /// <summary>
        /// Valves are inserted as union fittings between the two connectors and then switched to
        /// the mapped type, without changing the routing rules.
        /// </summary>
        private bool CreateValve()
        {
            try
            {
                CEPipeFitting fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
                // A valve with fewer than two ports returns false without turning red.
                if (fit.PortsData.Count < 2)
                {
                    return false;
                }
                PlantGenerator plant = new PlantGenerator();
                Connector conn1 = null;
                Connector conn2 = null;
                Get2Connectors(ref conn1, ref conn2, fit.PortsData);
                if (conn1 != null && conn2 != null)
                {

                    FamilyInstance newTee = LINKo7GV.Doc.Create.NewUnionFitting(conn1, conn2);
                    if (newTee != null)
                    {
                        _OneElement.ElementId = newTee.Id;
                        newTee.ChangeTypeId(_OneElement.EleType.Id);
                        return true;
                    }
                    else
                    {
                        return CreateFreeElement();
                    }
                }
                else
                {
                    return CreateFreeElement();
                }
            }
            catch 
            {
                // Exceptions return false here without a red mark.
                return false;
            }
        }
        /// <summary>
        /// Places a fitting where nothing is connected. It builds 10-foot temporary pipes outward
        /// from each port, joins them with the fitting, then deletes the pipes. Class names are
        /// compared exactly, case included.
        /// </summary>
        private bool CreateFittingAtOrigin(CEPipeFitting fit, FamilySymbol fams)
        {
            bool bret = false;
            if (fams == null || fit == null)
            {
                return false;
            }
            try
            {
                if (_OneElement == null)
                {
                    return false;
                }
                if (_OneElement.ExportEnt == null)
                {
                    return false;
                }
                // Class names are exact here: an export class 'TEE' with three ports matches none
                // of the branches below and returns false.
                if (fit.PortsData.Count < 3 && _OneElement.ExportEnt.PnPClass.Equals("Tee"))
                {
                    return false;
                }
                if (fit.PortsData.Count < 4 && _OneElement.ExportEnt.PnPClass.Equals("Cross"))
                {
                    return false;
                }
                if (fit.PortsData.Count < 2)
                {
                    return false;
                }
                if (!fams.IsActive)
                {
                    fams.Activate();
                }
               
                XYZ pos = new XYZ(fit.Position.x, fit.Position.y, fit.Position.z);
                XYZ pt1 = new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z);
                XYZ pt2 = new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z);
                XYZ pt3 = XYZ.Zero;
                XYZ pt4 = XYZ.Zero;
                // pt3 and pt4 stay at the origin unless the fitting has exactly three or four
                // ports.
                if (fit.PortsData.Count == 3)
                {
                    pt3 = new XYZ(fit.PortsData[2].Position.x, fit.PortsData[2].Position.y, fit.PortsData[2].Position.z);

                }
                if (fit.PortsData.Count == 4)
                {
                    pt3 = new XYZ(fit.PortsData[2].Position.x, fit.PortsData[2].Position.y, fit.PortsData[2].Position.z);
                    pt4 = new XYZ(fit.PortsData[3].Position.x, fit.PortsData[3].Position.y, fit.PortsData[3].Position.z);

                }
                SetPipeSystemType();
                if (_OneElement.ExportEnt.PnPClass.Equals("Elbow"))
                {
                    // Each stub runs from the port away from the centre, 10 units long. For
                    // example, a port at (1,0,0) with the centre at the origin gives a stub from
                    // (1,0,0) to (11,0,0).
                    XYZ v1 = ((pt1 - pos).Normalize()) * 10.0;
                    XYZ v2 = ((pt2 - pos).Normalize()) * 10.0;
                    Pipe pipe1 = CreateTempPipe(fit, pt1, pt1 + v1);
                    if (pipe1 != null)
                    {
                        Pipe pipe2 = CreateTempPipe(fit, pt2, pt2 + v2);
                        if (pipe2 != null)
                        {
                            return CreateElbowFromConnections(pipe1,pipe2,fit,pos);
                        }
                    }
                }
                else
                if (_OneElement.ExportEnt.PnPClass.Equals("Tee"))
                {
                    XYZ v1 = ((pt1 - pos).Normalize()) * 10.0;
                    XYZ v2 = ((pt2 - pos).Normalize()) * 10.0;
                    XYZ v3 = ((pt3 - pos).Normalize()) * 10.0;

                    Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                    if (pipe1 != null)
                    {
                        Pipe pipe2 = CreateTempPipe(fit, pt2, pt2+v2);
                        if (pipe2 != null)
                        {
                            Pipe pipe3 = CreateTempPipe(fit, pt3, pt3 + v3);
                            if (pipe3 != null)
                            {

                                return CreateTeeFromConnections(pipe1, pipe2, pipe3, fit, pos);
                            }
                        }
                    }
                }
                else
                if (_OneElement.ExportEnt.PnPClass.Equals("Cross"))
                {
                    XYZ v1 = ((pt1 - pos).Normalize())*10.0;
                    XYZ v2 = ((pt2 - pos).Normalize())*10.0;
                    XYZ v3 = ((pt3 - pos).Normalize()) * 10.0;
                    XYZ v4 = ((pt4 - pos).Normalize()) * 10.0;
                    Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                    if (pipe1 != null)
                    {
                        Pipe pipe2 = CreateTempPipe(fit, pt2, pt2+v2);
                        if (pipe2 != null)
                        {
                            Pipe pipe3 = CreateTempPipe(fit, pt3, pt3+v3);
                            if (pipe3 != null)
                            {
                                Pipe pipe4 = CreateTempPipe(fit, pt4, pt4+v4);
                                if (pipe4 != null)
                                {
                                    return CreateCrossFromConnections(pipe1, pipe2, pipe3, pipe4, fit, pos);
                                }
                            }
                        }
                    }
                    return false;
                }
                else
                if(fit.PortsData.Count==2)
                {
                    try
                    {
                        // Two-port fittings use the midpoint of the ports as their centre.
                        pos = GeneralUtils.GetMidPoint(pt1, pt2);
                        XYZ v1 = ((pt1 - pos).Normalize()) * 10.0;
                        XYZ v2 = ((pt2 - pos).Normalize()) * 10.0;
                         // rotype starts as MechanicalJoints, and each class may change it before
                         // it is passed on.
                         RoutingPreferenceRuleGroupType rotype = RoutingPreferenceRuleGroupType.MechanicalJoints;
                         if (_OneElement.ExportEnt.PnPClass.Equals("Cap") ||
                             _OneElement.ExportEnt.PnPClass.Equals("Plug"))
                        {
                            rotype = RoutingPreferenceRuleGroupType.Caps;
                            Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                            if (pipe1 != null)
                            {
                                XYZ dir = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z) - new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z)).Normalize();
                                double dd = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z)).DistanceTo(new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z));
                                // dd, the port spacing, is passed as the search distance for the
                                // connector.
                                Connector c1 = Util.GetConnectorAt(pipe1, pos,out Connector c2,dd);
                                bool bdone = false;
                                if (c1 != null)
                                {
                                    try
                                    {
                                        bdone = InsertPipeCapOrFlange(_OneElement.EleType, c1, dir);
                                    }
                                    catch
                                    {
                                        LINKo7GV.Doc.Delete(pipe1.Id);
                                        return false;
                                    }
                                }
                                // The temporary pipe is removed whether or not the cap was placed,
                                // which leaves the cap connected to nothing.
                                LINKo7GV.Doc.Delete(pipe1.Id);
                                return bdone;
                            }
                        }
                         else
                        if (_OneElement.ExportEnt.PnPClass.Equals("Flange"))
                        {
                            rotype = RoutingPreferenceRuleGroupType.Junctions;
                            Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                            if (pipe1 != null)
                            {
                                XYZ dir = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z) - new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z)).Normalize();
                                double dd = (new XYZ(fit.PortsData[1].Position.x, fit.PortsData[1].Position.y, fit.PortsData[1].Position.z)).DistanceTo(new XYZ(fit.PortsData[0].Position.x, fit.PortsData[0].Position.y, fit.PortsData[0].Position.z));
                                Connector c1 = Util.GetConnectorAt(pipe1, pos,out Connector c2,dd);
                                bool bdone = false;
                                if (c1 != null)
                                {
                                    bdone = InsertPipeCapOrFlange(_OneElement.EleType, c1, dir);
                                }
                                LINKo7GV.Doc.Delete(pipe1.Id);
                                return bdone;
                            }
                        }
                        else
                        if (_OneElement.ExportEnt.PnPClass.Equals("Reducer"))
                        {
                            rotype = RoutingPreferenceRuleGroupType.Transitions;
                            // Reducer end radii are read from field 7 of two seven-field records.
                            // Each temporary pipe gets twice its end radius, so radius 1 gives
                            // diameter 2. This overwrites fit._dia on the shared entity.
                            if (fit._objData5.Count == 1)
                            {
                                List < StringCollection > strC = fit._objData5[0];
                                if (strC.Count == 3)
                                {
                                    StringCollection str1 = strC[1];
                                    StringCollection str2 = strC[2];

                                    if (str1.Count == 2 && str2.Count == 2)
                                    {
                                        string s1 = str1[1];
                                        string s2 = str2[1];
                                        string[] sa = s1.Split(',');
                                        if (sa.Length == 7)
                                        {
                                            double dval1;
                                            double.TryParse(sa[6], out dval1);
                                            sa = s2.Split(',');

                                            if (sa.Length == 7)
                                            {
                                                double dval2;
                                                double.TryParse(sa[6], out dval2);
                                                fit._dia = dval1 * 2;
                                                Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                                                if (pipe1 != null)
                                                {
                                                    fit._dia = dval2 * 2;
                                                    Pipe pipe2 = CreateTempPipe(fit, pt2, pt2+v2);
                                                    if (pipe2 != null)
                                                    {
                                                        return Create2PointsConnections(pipe1, pipe2, fit, pos, rotype);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        if (_OneElement.ExportEnt.PnPClass.Equals("Coupling"))
                        {
                            Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                            if (pipe1 != null)
                            {
                                Pipe pipe2 = CreateTempPipe(fit, pt2, pt2+v2);
                                if (pipe2 != null)
                                {
                                    rotype = RoutingPreferenceRuleGroupType.Unions;
                                    return Create2PointsConnections(pipe1, pipe2, fit, pos, rotype);
                                }
                            }
                        }
                        else
                        {
                           
                            Pipe pipe1 = CreateTempPipe(fit, pt1, pt1+v1);
                            if (pipe1 != null)
                            {
                                Pipe pipe2 = CreateTempPipe(fit, pt2, pt2+v2);
                                if (pipe2 != null)
                                {
                                    // Connector picks Transitions, Valve picks Unions, and any
                                    // other class keeps MechanicalJoints.
                                    if (_OneElement.ExportEnt.PnPClass.Equals("Reducer") || _OneElement.ExportEnt.PnPClass.Equals("Connector"))
                                    {
                                        rotype = RoutingPreferenceRuleGroupType.Transitions;
                                    }
                                    else if (_OneElement.ExportEnt.PnPClass.Equals("Valve"))
                                    {
                                        rotype = RoutingPreferenceRuleGroupType.Unions;
                                    }
                                    return Create2PointsConnections(pipe1, pipe2, fit, pos, rotype);
                                }
                            }
                        }
                       
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
            // bret is assigned only where it is declared, so any path that does not return inside
            // a branch returns false.
            return bret;
        }
        /// <summary>
        /// Falls back to a free-standing fitting. Connector entities are wrapped in a temporary
        /// CEPipeFitting because the placement code expects one. The "Always vertical" parameter is
        /// cleared first so the fitting can follow the port directions.
        /// </summary>
        private bool CreateUnconnectedFitting()
        {
            try
            {
                if (_OneElement.EleType == null)
                {
                    return false;
                }
                CEPipeFitting fit = null;
                // An exact match on 'Connector'. The wrapper copies only Position and PortsData
                // from the connector entity.
                if (_OneElement.ExportEnt.PnPClass.Equals("Connector"))
                {
                    CEConnector fit1 = _OneElement.ExportEnt._Curve as CEConnector;
                    fit = new CEPipeFitting();
                    fit.Position = fit1.Position;
                    fit.PortsData = fit1.PortsData;
                }
                else
                {
                    fit = _OneElement.ExportEnt._Curve as CEPipeFitting;
                }
                FamilySymbol fams = _OneElement.EleType as FamilySymbol;
                if (fams != null)
                {
                    DisableVerticalParameter(fams);
                }
                else
                {
                    return false;
                }
                // CreateFittingAtOrigin places the fitting on temporary pipes sized from it.
                return CreateFittingAtOrigin(fit, fams);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
