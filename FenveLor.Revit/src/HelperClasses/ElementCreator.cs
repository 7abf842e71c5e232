/*
 * Creates Revit elements from incoming geometry and tags each one through
 * GeneralUtils.AddAutoCADGUID with the instance's _UId and _Time. Lines, grids, arcs, circles,
 * ellipses and text are built directly. Walls and beams first resolve an element type: by the EID
 * element id, then by a case-insensitive name search within the category, then by loading the
 * named symbol from the family file at FullPath. Circles and ellipses are split at π into two
 * halves, each becoming its own wall or beam, and polylines go segment by segment through the arc
 * and line overloads. The constructor replaces the single colour held in LINKo7GV's shared colour
 * lists, and the creating methods add elements to the document, so they need an open Revit
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Media;
using Autodesk.Revit;
using Autodesk.Revit.UI;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using FenveLor.Models;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// The id and time stamp are fixed at construction, so elements created by different calls on
    /// one instance all carry the same tag.
    /// </summary>
    public class ElementCreator
    {

        public List<string> SectionProperties { get; set; }

        public ElementType eleType { get; set; }
        /// <summary>
        /// Passed with _Time to AddAutoCADGUID for each element this instance creates; both are set
        /// by the constructor.
        /// </summary>
        public string _UId = "";
        public string _Time = "";

        public bool bWallFoundation = false;

        /// <summary>
        /// Besides storing the tag values, this clears the Reds, Greens and Blues lists reached
        /// through LINKo7GV and leaves exactly one entry in each. Because those lists are reached
        /// through the type rather than through this instance, constructing a second ElementCreator
        /// replaces the colour set by the first. For example, new ElementCreator(id, time, 255, 0,
        /// 0) leaves Reds = [255], Greens = [0] and Blues = [0].
        /// </summary>
        public ElementCreator(string UId, string Time, int Red, int Green, int Blue)
        {
            _Time = Time;
            _UId = UId;

            LINKo7GV.Reds.Clear();
            LINKo7GV.Greens.Clear();
            LINKo7GV.Blues.Clear();

            LINKo7GV.Reds.Add(Red);
            LINKo7GV.Greens.Add(Green);
            LINKo7GV.Blues.Add(Blue);
        }

        /// <summary>
        /// Draws a model line between the two points and colours it in the view. Points less than
        /// 0.01 apart return false with nothing created. The normal argument is not read, because
        /// the sketch plane normal is derived from the two points.
        /// </summary>
        public bool CreateLine(XYZ pt1, XYZ pt2, XYZ normal, int Red, int Green, int Blue)
        {
            if (pt1.DistanceTo(pt2) < 0.01)
            {
                return false;
            }

            double fLen = pt1.DistanceTo(pt2);

            // Line.CreateBound rejects curves shorter than the document's short-curve tolerance,
            // so the distance check above has to stay ahead of it.
            Line geomline = Line.CreateBound(pt1, pt2);

            // White is swapped for green before the colour is applied to the line in the active view.
            if (Red == 255 && Green == 255 && Blue == 255)
            {
                Red = 0; Green = 255; Blue = 0;
            }

            // GetNormalFrom2Pts supplies the plane normal, and the sketch plane is then built at
            // pt1 from that normal.
            XYZ Normal = GeneralUtils.GetNormalFrom2Pts(pt1, pt2);

            SketchPlane projectPlane = GeneralUtils.GetSketchPlane(Normal, pt1); 

            // The document here comes from LINKo7CurrentGlobalVars.m_UIDocument, while other
            // methods use LINKo7GV.Doc.
            ModelCurve model = LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(geomline, projectPlane);

            // NewModelCurve turns a bound Line into a ModelLine, so this cast yields the element
            // just created.
            GeneralUtils.AddAutoCADGUID((model as ModelLine), _UId, _Time, false);

            GeneralUtils.ApplyColorInVew(model.Id, Red, Green, Blue);

            return true;
        }


        /// <summary>
        /// Creates a grid along pt1–pt2 in LINKo7GV.Doc and names it bubble when that name is free.
        /// It uses the same 0.01 length guard as CreateLine and does not read the normal argument.
        /// It returns true even when the name is already taken.
        /// </summary>
        public bool CreateGrid(XYZ pt1, XYZ pt2, XYZ normal, string bubble)
        {
            if (pt1.DistanceTo(pt2) < 0.01)
            {
                return false;
            }

            Line geomline = Line.CreateBound(pt1, pt2);
            Grid grid = Grid.Create(LINKo7GV.Doc, geomline);

            // Grid names are unique within a document, so on a clash the grid keeps the name Revit
            // gave it. With bubble "A" and an existing grid "A", a new grid is still created, just
            // not named "A".
            if (!(GeneralUtils.GridNameExists(bubble)))
            {
                grid.Name = bubble;
            }

            return true;
        }

        /// <summary>
        /// Draws a model arc from three points. Revit's three-point Arc.Create takes the two ends
        /// first and a point on the arc third, so pt1 and pt2 are the ends here. Only the pt1–pt2
        /// and pt2–pt3 distances are checked, and a coincident pair in either returns false with
        /// nothing created.
        /// </summary>
        public bool CreateArc (XYZ pt1, XYZ pt2, XYZ pt3, XYZ normal)
        {
            if ((pt1.DistanceTo(pt2) > 0.0) && (pt2.DistanceTo(pt3) > 0.0))
            {

                Arc geomArc = Arc.Create(pt1, pt2, pt3);

                // Unlike CreateLine, this uses the caller's normal for the sketch plane.
                // NewModelCurve only accepts a curve lying in its sketch plane, so the normal has
                // to match the plane that holds all three points.
                SketchPlane projectPlane = 
                    GeneralUtils.GetSketchPlane(normal, pt1);

                ModelCurve modelArc = 
                    LINKo7CurrentGlobalVars.
                    m_UIDocument.Document.Create.NewModelCurve(geomArc, projectPlane) as ModelCurve;

                GeneralUtils.AddAutoCADGUID((modelArc as ModelArc), _UId, _Time, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Draws a full circle of the given radius centred on pt1, as a single arc from 0 to 2π on
        /// the plane through pt1 with the given normal. No input is checked. The method returns
        /// true whenever no exception is thrown, and a zero radius is left to Arc.Create.
        /// </summary>
        public bool CreateCircle(XYZ pt1,  double radius,  XYZ normal)
        {
            Arc geomArc = 
                Arc.Create(Plane.CreateByNormalAndOrigin(normal, pt1),
                radius, 0.0, 2 * Math.PI);

            SketchPlane projectPlane =
                GeneralUtils.GetSketchPlane(normal, pt1);

            ModelCurve modelArc =
                LINKo7CurrentGlobalVars.
                m_UIDocument.Document.Create.NewModelCurve(geomArc, projectPlane) as ModelCurve;

            GeneralUtils.AddAutoCADGUID((modelArc as ModelArc), _UId, _Time, false);

            return true;
        }

        /// <summary>
        /// Draws a full ellipse centred on pt1, with radii mjr and mir along the directions mv and
        /// mi. The model curve is tagged only when the result casts to ModelEllipse, but the method
        /// returns true in every case that does not throw.
        /// </summary>
        public bool CreateEllips(XYZ pt1, XYZ mv, XYZ mi, double mjr, 
                                    double mir, XYZ normal)
        {
          
            double paramStart = 0.0;
            double paramEnd = 2 * Math.PI;

            // Ellipse.CreateCurve expects unit axis vectors, so the caller's direction vectors are
            // normalised and their lengths play no part; the radii come from mjr and mir. For mv =
            // (3,0,0), the major axis becomes (1,0,0).
            XYZ majorDir = mv.Normalize();
            XYZ minorDir = mi.Normalize();

            Curve ecurve = Ellipse.CreateCurve
                (pt1, mjr, mir, majorDir, minorDir, paramStart, paramEnd);

            SketchPlane projectPlane =
                GeneralUtils.GetSketchPlane(normal, pt1);

            ModelEllipse modelEllipse =
                LINKo7CurrentGlobalVars.
                m_UIDocument.Document.Create.NewModelCurve(ecurve, projectPlane) as ModelEllipse;

            if (modelEllipse != null)
            {
                GeneralUtils.AddAutoCADGUID((modelEllipse as ModelEllipse), _UId,
                                _Time, false);
            }

            return true;
        }

        /// <summary>
        /// Places txt as a left-aligned text note at pt1 in the active view, using the first
        /// TextNoteType the collector yields. It returns false when the document has no text note
        /// type at all. The normal argument is not read.
        /// </summary>
        public bool CreateText(XYZ pt1, string txt,  XYZ normal)
        {


            var collector = new FilteredElementCollector(LINKo7GV.Doc)
                .OfClass(typeof(TextNoteType));

            bool bFoundOneType = false;

            TextNoteType txType = null;

            // The loop stops at the first element, so the type used depends on collector order,
            // not on any name or size.
            foreach (Element type in collector)
            {
                txType = type as TextNoteType;

                bFoundOneType = true;

                break;
            }

            if (bFoundOneType)
            {
                TextNoteOptions options = new TextNoteOptions();

                options.HorizontalAlignment = HorizontalTextAlignment.Left;

                // OfClass(typeof(TextNoteType)) makes the cast above succeed, so txType is set
                // whenever bFoundOneType is true.
                options.TypeId = txType.Id;

                // Text notes are view-specific, so this note appears only in the view that is
                // active when the method runs.
                TextNote txNote = TextNote.Create(LINKo7GV.Doc,
                            LINKo7GV.Doc.ActiveView.Id, pt1, txt, options);

                GeneralUtils.AddAutoCADGUID(txNote, _UId,
                                _Time, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Searches the floor elements gathered by GetCategoryFamilies for a name match, ignoring
        /// case under the current culture. The first match is returned through floorType. When
        /// nothing matches, floorType keeps the value passed in and the result is false.
        /// </summary>
        private bool FloorExists(ref ElementType floorType, string name)
        {
            FilteredElementCollector eleCollector = null;

            GeneralUtils.GetCategoryFamilies
                    (ref eleCollector, BuiltInCategory.OST_Floors);

            foreach (Element ele in eleCollector)
            {
                if (name.Equals(ele.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    floorType = ele as ElementType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the same search as FloorExists over the walls category, so names that differ only
        /// in letter case count as equal.
        /// </summary>
        private bool WallSymbolExists(ref ElementType wallType, string name)
        {
            FilteredElementCollector eleCollector = null;

            GeneralUtils.GetCategoryFamilies
                    (ref eleCollector, BuiltInCategory.OST_Walls);

            foreach (Element ele in eleCollector)
            {
                if (name.Equals(ele.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    wallType = ele as ElementType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Besides the name match, the element's runtime type must be exactly StairsType. Other
        /// stairs-category elements that share the name are passed over, and the search goes on.
        /// </summary>
        private bool StairsExists(ref ElementType stairsType, string name)
        {
            FilteredElementCollector eleCollector = null;

            GeneralUtils.GetCategoryFamilies
                    (ref eleCollector, BuiltInCategory.OST_Stairs);

            foreach (Element ele in eleCollector)
            {
                if ((name.Equals(ele.Name, StringComparison.CurrentCultureIgnoreCase)) &&
                    (ele.GetType() == typeof(StairsType)))
                {
                    stairsType = ele as ElementType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the family symbols of Category directly from LINKo7GV.Doc rather than through
        /// GetCategoryFamilies, and returns the first whose name matches while ignoring case.
        /// GetFamilySymbol uses this for every category other than walls, stairs and floors.
        /// </summary>
        private bool FamilyExists(ref ElementType familyType, string name, BuiltInCategory Category)
        {
            var  FamilyCollector = new FilteredElementCollector(LINKo7GV.Doc);
            FamilyCollector.OfClass(typeof(FamilySymbol)).OfCategory(Category);
            foreach (FamilySymbol fs in FamilyCollector)
            {
              
                if (fs != null)
                {
                    if (name.Equals(fs.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        familyType = fs;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves an element type for Category and name. Walls, stairs and floors each use their
        /// own lookup, and any other category uses FamilyExists. Only when that lookup fails is the
        /// symbol loaded from the family file at FullPath. For example, with a framing category, a
        /// name not yet in the document and an existing file, the named symbol is loaded and
        /// returned through eleType. With a missing file, the result is false.
        /// </summary>
        private bool GetFamilySymbol(ref ElementType eleType, string FullPath ,BuiltInCategory Category, string name)
        {

            bool bFound = false;

            if (Category == BuiltInCategory.OST_Walls)
            {
                if (WallSymbolExists(ref eleType, name))
                {
                    return true;
                }
            }
            else if (Category == BuiltInCategory.OST_Stairs)
            {
                if (StairsExists(ref eleType, name))
                {
                    return true;
                }
            }
            else if (Category == BuiltInCategory.OST_Floors)
            {
                if (FloorExists(ref eleType, name))
                {
                    return true;
                }
            }
            else
            {
                if (FamilyExists(ref eleType, name, Category))
                {
                    return true;
                }
            }


            // A missing file is not treated as an error here; the method just reports false, and
            // the calling overloads decide whether to show SymbolErrorMessage.
            if (File.Exists(FullPath))
            {
                FamilySymbol familySymbol = null;

                // familySymbol is checked for null before use, so a load that yields no symbol
                // leaves bFound false and eleType unchanged.
                LINKo7GV.Doc.LoadFamilySymbol(FullPath, name, new FenveLor.Models.FamilyLoadOptions(), out familySymbol);

                if (familySymbol != null)
                {
                    eleType = familySymbol;
                    bFound = true;
                }
            }


            return bFound;

        }

        /// <summary>
        /// Runs the same case-insensitive name search over structural connection elements and
        /// returns the match as a StructuralConnectionHandlerType.
        /// </summary>
        private bool ConnectionsExists(ref StructuralConnectionHandlerType connType, string name)
        {
            FilteredElementCollector eleCollector = null;

            GeneralUtils.GetCategoryFamilies
                    (ref eleCollector, BuiltInCategory.OST_StructConnections);

            foreach (Element ele in eleCollector)
            {
                if (name.Equals(ele.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    connType = ele as StructuralConnectionHandlerType;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates one structural connection that joins the beams and columns
        /// GetConnectionBeamColumnIds finds for HostUId. It returns false only when that search
        /// finds no host. When hosts are found but connectionType is null, it returns true without
        /// creating anything.
        /// </summary>
        private bool CreateGenericStructuralConnection(StructuralConnectionHandlerType connectionType, string HostUId)
        {
            UIDocument uidoc = LINKo7CurrentGlobalVars.m_UIDocument;

            // This starting value is overwritten in both branches below.
            bool bFoundHost = true;

            
            var hostIds = GeneralUtils.GetConnectionBeamColumnIds(HostUId);

            if (hostIds.Count > 0)
            {
                // Create the connection
                Autodesk.Revit.DB.Structure.StructuralConnectionHandler connection = null;
                if (connectionType != null)
                {
                    // StructuralConnectionHandler.Create takes the ids of all elements to join, so
                    // every host found becomes part of one connection rather than one connection
                    // per host.
                    connection = Autodesk.Revit.DB.Structure.StructuralConnectionHandler.Create(
                        uidoc.Document, hostIds, connectionType.Id);

                    if (connection != null)
                    {
                        GeneralUtils.AddAutoCADGUID(connection, _UId,
                                   _Time, false);
                    }
                }

                bFoundHost = true;
            }
            else
            {
                bFoundHost = false;
            }

            return bFoundHost;
        }

        /// <summary>
        /// Places a circular beam as two half-arc framing instances around the scaled centre of
        /// Circle. It returns false, after SymbolErrorMessage, only when no type can be found. When
        /// no level matches the centre, nothing is placed and the result is still true.
        /// </summary>
        internal bool CreateCurveBeam(Models.CECircle Circle, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            Level lvl = null;

            // EID is tried first as an existing element type, then the symbol by name.
            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            // The || short-circuits, so GetFamilySymbol runs only when EID does not name an
            // ElementType; when it does, symbolname and FullPath are never consulted.
            if (eType != null || GetFamilySymbol(ref eType, FullPath, Category, symbolname))
            {
                Autodesk.Revit.DB.Structure.StructuralType sType = Autodesk.Revit.DB.Structure.StructuralType.Beam;

                FamilySymbol fs = eType as FamilySymbol;
                // A family symbol has to be active before instances of it can be placed, so an
                // inactive one is activated first.
                if (!fs.IsActive)
                {
                    fs.Activate();
                }

                PointXYZ ptCircle = Circle.Position;
                // The centre is scaled in place before it feeds both the level lookup and the arc
                // geometry.
                GeneralUtils.ScalePoint(ref ptCircle);

                XYZ midPoint = new XYZ(
                       ptCircle.x,
                       ptCircle.y,
                       ptCircle.z);

                // GetLevelFromPoint1 updates level by reference, and its name is then used to
                // fetch the matching Revit Level into lvl.
                if (GeneralUtils.GetLevelFromPoint1(midPoint, ref level))
                {
                    GeneralUtils.GetLevelFromName(level.Name, ref lvl);

                    // The normal is fixed to the Z axis, so the circle is always horizontal at the
                    // height of its centre.
                    Plane geomPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), midPoint);

                    // The full circle is split into two half arcs, from 0 to π and from π to
                    // 2π, and each half becomes its own beam tagged with the drawing's id and
                    // time.
                    Arc geomArc = Arc.Create(geomPlane,
                             Circle.Radius1(), 0.0, Math.PI);

                    // NewFamilyInstance with a curve and StructuralType.Beam places a framing
                    // member along that curve on lvl.
                    FamilyInstance fi = LINKo7GV.Doc.Create.NewFamilyInstance(geomArc, fs, lvl, sType);

                    GeneralUtils.AddAutoCADGUID(fi, _UId,
                            _Time, false);

                    geomArc = Arc.Create(geomPlane,
                            Circle.Radius1(), Math.PI, 2 * Math.PI);

                    // Only this second instance is null-checked before it is tagged.
                    fi = LINKo7GV.Doc.Create.NewFamilyInstance(geomArc, fs, lvl, sType);

                    if (fi != null)
                    {
                        GeneralUtils.AddAutoCADGUID(fi, _UId,
                                _Time, false);
                    }
                }
            }
            else
            {
                GeneralUtils.SymbolErrorMessage(symbolname);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Places one curved beam built from the three scaled points of arc. Type lookup,
        /// activation and the error path match the circle overload. When no level matches, nothing
        /// is placed and the result is true.
        /// </summary>
        internal bool CreateCurveBeam(Models.CEArc arc, int EID, string FullPath, BuiltInCategory Category1,
                                string symbolname, FenveLor.Models.LINKo7Level level)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            Level lvl = null;

            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            if (eType != null || GetFamilySymbol(ref eType, FullPath, Category, symbolname))
            {
                Autodesk.Revit.DB.Structure.StructuralType sType = Autodesk.Revit.DB.Structure.StructuralType.Beam;

                FamilySymbol fs = eType as FamilySymbol;

                if (!fs.IsActive)
                {
                    fs.Activate();
                }

                // The level lookup uses Pt1 with only z multiplied by UnitMultiplier, while the
                // arc geometry below is built from the ScalePoint results.
                if (GeneralUtils.GetLevelFromPoint1(new XYZ(
                        arc.Pt1.x,
                        arc.Pt1.y,
                        arc.Pt1.z * LINKo7CurrentGlobalVars._savedState.UnitMultiplier), ref level))
                {
                    GeneralUtils.GetLevelFromName
                        (level.Name, ref lvl);

                    PointXYZ ptStart = arc.Pt1;
                    PointXYZ ptMid = arc.Pt2;
                    PointXYZ ptEnd = arc.Pt3;


                    GeneralUtils.ScalePoint(ref ptStart);
                    GeneralUtils.ScalePoint(ref ptMid);
                    GeneralUtils.ScalePoint(ref ptEnd);

                    XYZ pnt_Start = new XYZ(ptStart.x, ptStart.y, ptStart.z);
                    XYZ pnt_Mid = new XYZ(ptMid.x, ptMid.y, ptMid.z);
                    XYZ pnt_End = new XYZ(ptEnd.x, ptEnd.y, ptEnd.z);

                    Arc geomArc = Arc.Create(pnt_Start, pnt_Mid, pnt_End);

                    FamilyInstance fi = LINKo7GV.Doc.Create.NewFamilyInstance(geomArc, fs, lvl, sType);

                    if (fi != null)
                    {
                        GeneralUtils.AddAutoCADGUID(fi, _UId,
                                _Time, false);
                    }
                }
            }
            else
            {
                GeneralUtils.SymbolErrorMessage(symbolname);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a circular wall of the given Height as two half-circle walls around the scaled
        /// centre of Circle.
        /// </summary>
        internal bool CreateCurveWall(Models.CECircle Circle, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level,
                                        double Height)
        {

            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            // A type found by EID is used directly here. A failed lookup returns false without
            // showing the symbol error message.
            if (eType == null)
            {
                if (!GetFamilySymbol(ref eType, FullPath, Category, symbolname))
                {
                    return false;
                }
            }

            PointXYZ ptCircle = Circle.Position;

            // The centre is scaled before the level lookup, as in the circle beam overload.
            GeneralUtils.ScalePoint(ref ptCircle);

            XYZ midPoint = new XYZ(
                ptCircle.x,
                ptCircle.y,
                ptCircle.z);

            Plane geomPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), midPoint);

            Autodesk.Revit.DB.Level lvl = null;
            if (GeneralUtils.GetLevelFromPoint1(midPoint, ref level))
            {
                // When no level matches the centre, no wall is created and the method still
                // returns true.
                GeneralUtils.GetLevelFromName(level.Name, ref lvl);

                // A circular wall is built as two half-circle walls sharing one plane and centre,
                // and each half is tagged with the drawing id.
                Arc geomArc = Arc.Create(geomPlane,
                        Circle.Radius1(), 0.0, Math.PI);

                // eType has to be a WallType here, because wType.Id is read in both Wall.Create
                // calls below.
                WallType wType = eType as WallType;

                // The Wall.Create arguments are the curve, the wall type id, the level id, the
                // height, a base offset of 0, flip set to true and structural set to false.
                Wall wall = Wall.Create(LINKo7GV.Doc,
                        geomArc, wType.Id, lvl.Id, Height, 0, true, false);

                GeneralUtils.AddAutoCADGUID(wall, _UId,
                            _Time, false);

                
                geomArc = Arc.Create(geomPlane,
                        Circle.Radius1(), Math.PI, 2 * Math.PI);

                wall = Wall.Create(LINKo7GV.Doc,
                        geomArc, wType.Id, lvl.Id, Height, 0, true, false);

                if (wall != null)
                {
                    GeneralUtils.AddAutoCADGUID(wall, _UId,
                                _Time, false);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one curved wall from the three scaled points of arc. Unlike the circle overload,
        /// a failed type lookup shows SymbolErrorMessage before returning false.
        /// </summary>
        internal bool CreateCurveWall (Models.CEArc arc, int EID, string FullPath, 
                                        BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level, double Height)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            if (eType == null)
            {
                if (!GetFamilySymbol(ref eType, FullPath, Category, symbolname))
                {
                    GeneralUtils.SymbolErrorMessage(symbolname);
                    return false;
                }
            }

            Autodesk.Revit.DB.Level lvl = null;

            // The level is taken from the scaled height of the start point, as in the arc beam
            // overload.
            if (GeneralUtils.GetLevelFromPoint1(new XYZ(
                    arc.Pt1.x,
                    arc.Pt1.y,
                    arc.Pt1.z * LINKo7CurrentGlobalVars._savedState.UnitMultiplier), ref level))
            {
                GeneralUtils.GetLevelFromName(level.Name, ref lvl);

                PointXYZ ptStart = arc.Pt1;
                PointXYZ ptMid = arc.Pt2;
                PointXYZ ptEnd = arc.Pt3;

                GeneralUtils.ScalePoint(ref ptStart);
                GeneralUtils.ScalePoint(ref ptMid);
                GeneralUtils.ScalePoint(ref ptEnd);

                XYZ pnt_Start = new XYZ(ptStart.x, ptStart.y, ptStart.z);
                XYZ pnt_Mid = new XYZ(ptMid.x, ptMid.y, ptMid.z);
                XYZ pnt_End = new XYZ(ptEnd.x, ptEnd.y, ptEnd.z);

                Arc geomArc = Arc.Create(pnt_Start, pnt_Mid, pnt_End);

                WallType wType = eType as WallType;

                // Uses the same Wall.Create settings as the circle overload: zero base offset,
                // flipped and non-structural.
                Wall wall = Wall.Create(LINKo7GV.Doc,
                        geomArc, wType.Id, lvl.Id, Height, 0, true, false);

                if (wall != null)
                {
                    GeneralUtils.AddAutoCADGUID(wall, _UId,
                                _Time, false);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds an elliptical wall of the given Height as two half-ellipse walls centred on the
        /// scaled Position of ellipse. A failed type lookup shows SymbolErrorMessage and returns
        /// false. When no level matches the centre, nothing is built and the result is true.
        /// </summary>
        internal bool CreateCurveWall(Models.CEEllipse ellipse, int EID, string FullPath, BuiltInCategory Category1,
                                         string symbolname, FenveLor.Models.LINKo7Level level, double Height)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            if (eType == null)
            {
                if (!GetFamilySymbol(ref eType, FullPath, Category, symbolname))
                {
                    GeneralUtils.SymbolErrorMessage(symbolname);
                    return false;
                }
            }

            PointXYZ ptEllipse = ellipse.Position;

            // Only the centre is scaled here; the radii come from Radius1 and Radius2, and the
            // axes come from LKoConvert as they are.
            GeneralUtils.ScalePoint(ref ptEllipse);

            XYZ midPoint = new XYZ(
                ptEllipse.x,
                ptEllipse.y,
                ptEllipse.z);

            Plane geomPlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), midPoint);

            Autodesk.Revit.DB.Level lvl = null;
            if (GeneralUtils.GetLevelFromPoint1(midPoint, ref level))
            {
                GeneralUtils.GetLevelFromName(level.Name, ref lvl);


                // The ellipse is split at π into two half curves, and each half becomes its own
                // wall of the given height, tagged with the drawing id, as with the circle.
                Curve curve1 = Ellipse.CreateCurve(
                         midPoint,
                            ellipse.Radius1(),
                           ellipse.Radius2(), 
                           (GeneralUtils.LKoConvert(ellipse.MajorAxis)).Normalize(),
                           (GeneralUtils.LKoConvert(ellipse.MinorAxis)).Normalize(), 
                           0.0, Math.PI);

                WallType wType = eType as WallType;

                // The second half uses the same centre, radii and axes but runs from π to 2π, so
                // the two curves meet at both ends of the major axis, where the parameters are 0
                // and π.
                Curve curve2 = Ellipse.CreateCurve(midPoint,
                                   ellipse.Radius1(),
                                  ellipse.Radius2(), 
                                  (GeneralUtils.LKoConvert(ellipse.MajorAxis)).Normalize(),
                                  (GeneralUtils.LKoConvert(ellipse.MinorAxis)).Normalize(),
                                  Math.PI, 2 * Math.PI);

                // The first wall is tagged without a null check, and wall2 is then reused for the
                // second half.
                Wall wall2 = Wall.Create(LINKo7GV.Doc,
                                 curve1, wType.Id, lvl.Id, Height, 0, true, false);

                GeneralUtils.AddAutoCADGUID(wall2, _UId,
                               _Time, false);

                wall2 = Wall.Create(LINKo7GV.Doc,
                                 curve2, wType.Id, lvl.Id, Height, 0, true, false);

                if (wall2 != null)
                {
                    GeneralUtils.AddAutoCADGUID(wall2, _UId,
                                   _Time, false);
                }
            }

            return true;
        }

        /// <summary>
        /// Places an elliptical beam as two half-ellipse framing instances, using the same type
        /// lookup, activation and error path as the other beam overloads.
        /// </summary>
        internal bool CreateCurveBeam(Models.CEEllipse ellipse, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            Level lvl = null;

            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            if (eType != null || GetFamilySymbol(ref eType, FullPath, Category, symbolname))
            {
                Autodesk.Revit.DB.Structure.StructuralType sType = Autodesk.Revit.DB.Structure.StructuralType.Beam;

                FamilySymbol fs = eType as FamilySymbol;
                if (!fs.IsActive)
                {
                    fs.Activate();
                }

                PointXYZ ptEllipse = ellipse.Position;
                GeneralUtils.ScalePoint(ref ptEllipse);

                XYZ midPoint = new XYZ(
                       ptEllipse.x,
                       ptEllipse.y,
                       ptEllipse.z);

                // When no level matches the scaled centre, neither half is placed and the result
                // is still true.
                if (GeneralUtils.GetLevelFromPoint1(midPoint, ref level))
                {
                    GeneralUtils.GetLevelFromName(level.Name, ref lvl);


                    // As with the circle, the ellipse becomes two beams, one per half, each
                    // tagged. curve1 is reused for the second half.
                    Curve curve1 = Ellipse.CreateCurve(
                             midPoint,
                                ellipse.Radius1(),
                               ellipse.Radius2(),
                               (GeneralUtils.LKoConvert(ellipse.MajorAxis)).Normalize(),
                               (GeneralUtils.LKoConvert(ellipse.MinorAxis)).Normalize(),
                               0.0, Math.PI);

                    FamilyInstance fi = LINKo7GV.Doc.Create.NewFamilyInstance(curve1, fs, lvl, sType);

                    GeneralUtils.AddAutoCADGUID(fi, _UId,
                            _Time, false);

                    curve1 = Ellipse.CreateCurve(midPoint,
                                       ellipse.Radius1(),
                                      ellipse.Radius2(),
                                      (GeneralUtils.LKoConvert(ellipse.MajorAxis)).Normalize(),
                                      (GeneralUtils.LKoConvert(ellipse.MinorAxis)).Normalize(),
                                      Math.PI, 2 * Math.PI);

                    fi = LINKo7GV.Doc.Create.NewFamilyInstance(curve1, fs, lvl, sType);

                    if (fi != null)
                    {
                        GeneralUtils.AddAutoCADGUID(fi, _UId,
                                _Time, false);
                    }
                }
            }
            else
            {
                GeneralUtils.SymbolErrorMessage(symbolname);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one straight wall between the scaled end points of line. A failed type lookup
        /// returns false without a message, while a zero-length line or an unmatched level returns
        /// true with no wall.
        /// </summary>
        internal bool CreateCurveWall(Models.CELine line, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level, double Height)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            ElementId eid = new ElementId(EID);


            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            if (eType == null)
            {
                if (!GetFamilySymbol(ref eType, FullPath, Category, symbolname))
                {
                    return false;
                }
            }

            PointXYZ ptStart = line.StartPt;
            PointXYZ ptEnd = line.EndPt;

            GeneralUtils.ScalePoint(ref ptStart);
            GeneralUtils.ScalePoint(ref ptEnd);

            XYZ pnt_Start = new XYZ(ptStart.x, ptStart.y, ptStart.z);
            XYZ pnt_End = new XYZ(ptEnd.x, ptEnd.y, ptEnd.z);


            // The length is measured after scaling, and only exactly coincident end points skip
            // creation.
            double dst = pnt_Start.DistanceTo(pnt_End);

            if (dst > 0.0)
            {
                Autodesk.Revit.DB.Level lvl = null;

                // The level comes from the scaled start point, so a sloping line takes the level
                // found at its start.
                if (GeneralUtils.GetLevelFromPoint1(pnt_Start, ref level))
                {
                    GeneralUtils.GetLevelFromName(level.Name, ref lvl);


                    Curve wallCurve = Line.CreateBound(pnt_Start, pnt_End);

                    WallType wType = eType as WallType;

                    Wall wall = Wall.Create(LINKo7GV.Doc,
                            wallCurve, wType.Id, lvl.Id, Height, 0, true, false);

                    if (wall != null)
                    {
                        GeneralUtils.AddAutoCADGUID(wall, _UId,
                                    _Time, false);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Places one straight beam between the scaled end points of line. Unlike the other beam
        /// overloads, the beam is placed even when GetLevelFromPoint1 finds no level, in which case
        /// lvl is still null.
        /// </summary>
        internal bool CreateCurveBeam(Models.CELine line, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level)
        {
            BuiltInCategory Category = GeneralUtils.GetCategoryFromInt(Category1);

            Level lvl = null;

            ElementId eid = new ElementId(EID);
            ElementType eType = LINKo7GV.Doc.GetElement(eid) as ElementType;
            if (eType != null || GetFamilySymbol(ref eType, FullPath, Category, symbolname))
            {
                Autodesk.Revit.DB.Structure.StructuralType sType = Autodesk.Revit.DB.Structure.StructuralType.Beam;

                FamilySymbol fs = eType as FamilySymbol;
                if (!fs.IsActive)
                {
                    fs.Activate();
                }

                PointXYZ ptStart = line.StartPt;
                PointXYZ ptEnd = line.EndPt;

                GeneralUtils.ScalePoint(ref ptStart);
                GeneralUtils.ScalePoint(ref ptEnd);

                XYZ pnt_Start = new XYZ(ptStart.x, ptStart.y, ptStart.z);
                XYZ pnt_End = new XYZ(ptEnd.x, ptEnd.y, ptEnd.z);

                double dst = pnt_Start.DistanceTo(pnt_End);

                // Coincident end points give no beam, but the method still returns true.
                if (dst > 0.0)
                {
                    if (GeneralUtils.GetLevelFromPoint1(pnt_Start, ref level))
                    {
                        GeneralUtils.GetLevelFromName(level.Name, ref lvl);
                    }

                    Curve geomArc = Line.CreateBound(pnt_Start, pnt_End);

                    FamilyInstance fi = LINKo7GV.Doc.Create.NewFamilyInstance(geomArc, fs, lvl, sType);

                    if (fi != null)
                    {
                        GeneralUtils.AddAutoCADGUID(fi, _UId,
                                _Time, false);
                    }
                }
            }
            else
            {
                GeneralUtils.SymbolErrorMessage(symbolname);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds walls for a polyline by passing each arc, then each line, to the single-segment
        /// overloads with the same type, level and height. Segment results are ignored and true is
        /// returned. For example, a polyline with 2 arcs and 3 lines makes five calls, each
        /// repeating the type lookup. Walls follow the Arcs list and then the Lines list, not the
        /// order of segments along the polyline.
        /// </summary>
        internal bool CreateCurveWall(Models.CEPolyline line, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level, double Height)
        {
            foreach (Models.CEArc arc in line.Arcs)
            {
                CreateCurveWall(arc, EID, FullPath, Category1, symbolname, level, Height);
            }

            foreach (Models.CELine line1 in line.Lines)
            {
                CreateCurveWall(line1, EID, FullPath, Category1, symbolname, level, Height);
            }

            return true;
        }

        /// <summary>
        /// Handles a polyline as beams segment by segment in the same way: arcs first, then lines,
        /// each through its own overload, with the overall result always true.
        /// </summary>
        internal bool CreateCurveBeam(Models.CEPolyline line, int EID, string FullPath, BuiltInCategory Category1,
                                        string symbolname, FenveLor.Models.LINKo7Level level)
        {
            foreach (Models.CEArc arc in line.Arcs)
            {
                CreateCurveBeam(arc, EID, FullPath, Category1, symbolname, level);
            }

            foreach (Models.CELine line1 in line.Lines)
            {
                CreateCurveBeam(line1, EID, FullPath, Category1, symbolname, level);
            }

            return true;
        }

        /// <summary>
        /// Places a column of familyType at pt1 on level, optionally sets its top level and
        /// rotation, and tags it. It returns false only when NewFamilyInstance gives null.
        /// </summary>
        private bool CreateColumn(FamilySymbol familyType, XYZ pt1,
                                Level level, double rotation)
        {
            

            if (!familyType.IsActive)
            {
                familyType.Activate();
            }

            Autodesk.Revit.DB.Structure.StructuralType sType = Autodesk.Revit.DB.Structure.StructuralType.Column;

            // Start offset from level
            double elevation = 0.0;

            Level topLevel = level;

            // If gradelevel, get the level above it and set the the offset from level
            if (level.Elevation < 0)
            {
                // FindFirstNonZeroLevel updates topLevel by reference; levelElevations is only
                // passed through and is not read afterwards.
                List<double> levelElevations = new List<double>();

                // Get level above first
                GeneralUtils.FindFirstNonZeroLevel(ref topLevel,ref levelElevations);

                // elevation stays 0 for a base level at or above zero, which leaves the top-level
                // parameter below untouched. For a base level at -3.0 whose topLevel comes back at
                // 10.0, elevation becomes 10.0 and the column's top level is set to that level.
                elevation = topLevel.Elevation;
            }

            FamilyInstance col = LINKo7GV.Doc.Create.
                                NewFamilyInstance(pt1, familyType, level,
                                   sType);
            if (col != null)
            {
                // A top level found at elevation 0 or below also leaves the parameter unchanged.
                if (elevation > 0.0)
                {
                    // Set the top level of the column
                    Autodesk.Revit.DB.Parameter para =
                        col.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);

                    if (para != null)
                    {   
                        if (topLevel != null)
                        {
                           para.Set(topLevel.Id);
                        }
                    }
                }

                // rotation is given in degrees, and only positive values are applied. A value of
                // 90 turns the column by π/2 ≈ 1.5708 radians about a vertical axis through pt1,
                // while 0 or a negative value leaves it unrotated.
                if (rotation > 0.0)
                {
                    Line axis = Line.CreateUnbound(pt1, XYZ.BasisZ);

                    // perform the rotation 
                    ElementTransformUtils.RotateElement
                        (LINKo7GV.Doc, col.Id, axis, ((rotation * Math.PI) / 180.0));
                }

                GeneralUtils.AddAutoCADGUID(col, _UId,
                                _Time, false);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Looks through the types of family for one named stype and returns it through eleType.
        /// The comparison is exact and case-sensitive, unlike the name searches above. With no
        /// match, eleType keeps its value and the result is false.
        /// </summary>
        private bool GetNewType (Family family, string stype, ref ElementType eleType)
        {
            // Get existing types
            ISet<ElementId> famtypeIds = family.GetFamilySymbolIds();

            foreach (ElementId typeId in famtypeIds)
            {
                // Each id is resolved in the family's own document, where its symbols live.
                FamilySymbol fs = family.Document.GetElement(typeId) as FamilySymbol;

                if (fs != null)
                {
                    if (fs.Name == stype)
                    {
                        eleType = fs;

                        return true;
                    }
                }
            }

            return false;
        }

    }
}
