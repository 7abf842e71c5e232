/*
 * Creates and edits Revit pipes and pipe fittings from shared state in LINKo7GV and
 * LINKo7CurrentGlobalVars._savedState: picked connectors con1 to con4, the points Pt1 and Pt2,
 * selected elements and cached fitting symbols. Each public command opens its own transaction. The
 * fitting commands first call SetRouting, which rewrites the chosen pipe type's routing rules for
 * one fitting group so the cached symbol is the only choice. They then ask Revit's creation API
 * for the fitting between the picked connectors. SetFittings fills the shared symbol slots from
 * pipe fitting family names, and a fitting command does nothing while its symbol or the pipe type
 * is null. Failures are either shown through GeneralUtils.DisplayMessage or ignored, and a started
 * transaction that is disposed without commit is rolled back.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using FenveLor.ViewModels;
using FenveLor.HelperClasses;
using Autodesk.Revit.DB.Architecture;


namespace FenveLor.Models
{
    /// <summary>
    /// Apart from its cached system type, level and ID, every command reads its inputs from the
    /// LINKo7GV and LINKo7CurrentGlobalVars statics, so a caller sets those before calling a
    /// command.
    /// </summary>
    class PlantGenerator
    {
        PipeType _PipeType;
        /// <summary>
        /// Filled by SetPipeType with the first piping system type classed as OtherPipe. Once set,
        /// it is reused for every later pipe this instance creates.
        /// </summary>
        PipingSystemType _pipingSystemType;
        /// <summary>
        /// Level for the pipe being created. It is reset to null at the start of the pipe and
        /// flange commands and filled by SetLevel.
        /// </summary>
        Level _Level;
        /// <summary>
        /// Id of the last valve placed by CreateOneValve. It stays InvalidElementId until a
        /// placement succeeds, and a later failure does not clear it.
        /// </summary>
        public ElementId ID = ElementId.InvalidElementId;
        public PlantGenerator()
        {
        }
        #region Private methods
        // create the crteria for the pipe connection - flow in the direction of the pipe
        private void CreatePipeConnectors(UIDocument uiDocument, Extrusion extrusion)
        {
            // Face references are only filled when ComputeReferences is true, and
            // CreatePipeConnector needs a face Reference to attach each connector.
            Options geomOptions = uiDocument.Document.Application.Create.NewGeometryOptions();
            geomOptions.View = uiDocument.Document.ActiveView;
            geomOptions.ComputeReferences = true;
            List<PlanarFace> extrusionPlanarFaceList = new List<PlanarFace>();
            // Two free points on either end of the extrusion to be able to create connectors
            foreach (GeometryObject geometryObject in extrusion.get_Geometry(geomOptions))
            {
                Solid solid = geometryObject as Solid;
                if (null != solid)
                {
                    foreach (Autodesk.Revit.DB.Face face in solid.Faces)
                    {
                        if (face is PlanarFace)
                        {
                            extrusionPlanarFaceList.Add(face as PlanarFace);
                        }
                    }
                }
            }
            // At least two planar faces are needed; with fewer, no connector is created. The first
            // two faces in Revit's enumeration order are used.
            if (extrusionPlanarFaceList.Count > 1)
            {
                // Face one gets a SupplyHydronic connector and face two a ReturnHydronic one. Each
                // connector has its flow direction and flow configuration parameters set to the
                // literal values below.
                PlanarFace planarFaceOne = extrusionPlanarFaceList[0]; //External connectors
                PlanarFace planarFaceTwo = extrusionPlanarFaceList[1]; //External connectors
                // Create two PipeConnectors at either end
                ConnectorElement connector = ConnectorElement.CreatePipeConnector(uiDocument.Document, Autodesk.Revit.DB.Plumbing.PipeSystemType.SupplyHydronic, planarFaceOne.Reference);
                connector.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM).Set(1.0);
                connector.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_FITTING_FLOW_CONFIGURATION_PARAM).Set(2);
                ConnectorElement otherConnector = ConnectorElement.CreatePipeConnector(uiDocument.Document, Autodesk.Revit.DB.Plumbing.PipeSystemType.ReturnHydronic, planarFaceTwo.Reference);
                otherConnector.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM).Set(0.5);
                otherConnector.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_DUCT_FITTING_FLOW_CONFIGURATION_PARAM).Set(1);
            }
        }
        //Find the familly by name
        public Element FindElementByName(Document doc, Type targetType, string targetName)
        {
            // Matches the exact, case-sensitive name and returns the first element of the given
            // class that has it, or null when none matches, so a caller that reads .Id needs the
            // element to exist.
            return new FilteredElementCollector(doc).OfClass(targetType).FirstOrDefault<Element>(e => e.Name.Equals(targetName));
        }
        //Creates a new familly with specific parameters
        private FamilySymbol CreateNewType(FamilySymbol oldType, string name)
        {
            // Duplicate makes a new type in the same family under the given name. Width, Depth and
            // Height are then written through SetElementParameter, so the family must define all
            // three.
            FamilySymbol newType = oldType.Duplicate(name) as FamilySymbol;
            SetElementParameter(newType, "Width", 1200);
            SetElementParameter(newType, "Depth", 750);
            SetElementParameter(newType, "Height", 380);
            ElementId matGlass = FindElementByName(newType.Document, typeof(Material), "Glass").Id;

            return newType;
        }
        //Sets the parameter for the newly created familly
        private void SetElementParameter(Element e, string parameter_name, double lengthInMm)
        {
            // LookupParameter returns null when no parameter has this name, and Set then throws.
            // The double is stored exactly as passed.
            e.LookupParameter(parameter_name).Set(lengthInMm);
        }
        private void SetPipeType()
        {
            // The lookup runs only while nothing is cached. If the model has no OtherPipe system
            // type, the field stays null and the search repeats on the next call.
            if (_pipingSystemType != null)
                return;
            FilteredElementCollector col = new FilteredElementCollector(LINKo7GV.Doc);
            foreach (PipingSystemType e in col.OfClass(typeof(PipingSystemType)).ToElements())
            {
                if (e.SystemClassification == MEPSystemClassification.OtherPipe)
                {
                    _pipingSystemType = e as PipingSystemType;
                    break;
                }
            }
        }
        #endregion

        #region public methods
        public void SetFittings()

        {
            // Only pipe fitting family symbols are scanned. Each slot in _savedState takes the
            // first symbol whose family name contains its keyword, and only while that slot is
            // empty, so repeated calls leave earlier choices unchanged.
            FilteredElementCollector col = new FilteredElementCollector(LINKo7GV.Doc);
            ICollection<Element> collection = col.OfCategory(BuiltInCategory.OST_PipeFitting).OfClass(typeof(FamilySymbol)).ToElements();
            foreach (FamilySymbol symbol in collection)
            {
                // The checks run in a fixed order and each match ends with continue, so one symbol
                // fills at most one slot. A family named "Elbow Transition" goes to _ReducerSymbol
                // while that slot is empty, and reaches the Elbow check only once the reducer slot
                // is set. Contains is case-sensitive, so "tee" would not match "Tee".
                if (symbol.FamilyName.Contains("Transition") && LINKo7CurrentGlobalVars._savedState._ReducerSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ReducerSymbol = symbol; continue;
                }
                if (symbol.FamilyName.Contains("Cross") && LINKo7CurrentGlobalVars._savedState._CrossSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CrossSymbol = symbol; continue;
                }
                if (symbol.FamilyName.Contains("Tee") && LINKo7CurrentGlobalVars._savedState._TeeSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._TeeSymbol = symbol; continue;
                }
                if (symbol.FamilyName.Contains("Cap") && LINKo7CurrentGlobalVars._savedState._CapSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CapSymbol = symbol; continue;
                }
                if (symbol.FamilyName.Contains("Elbow") && LINKo7CurrentGlobalVars._savedState._ElbowSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._ElbowSymbol = symbol; continue;
                }
                if (symbol.FamilyName.Contains("Coupling") && LINKo7CurrentGlobalVars._savedState._CouplingSymbol == null)
                {
                    LINKo7CurrentGlobalVars._savedState._CouplingSymbol = symbol; continue;
                }
            }
        }
        public void ReplacePipeSize()
        {
            // All diameter changes share one transaction, so they are committed together or not at
            // all.
            using (Transaction trans = new Transaction(LINKo7GV.Doc, "ChangePipSize"))
            {
                try
                {
                    trans.Start();
                    {
                        // The foreach casts each selected object to Pipe. An object of another
                        // type throws, the catch skips Commit, and disposing the transaction rolls
                        // back every diameter already changed.
                        foreach (Pipe pipe in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            // Pipes whose "Diameter" parameter is missing or read-only keep their
                            // size. The others take LINKo7GV.dNewPipeSize unchanged.
                            Parameter param = pipe.LookupParameter("Diameter");
                            if (param != null && param.IsReadOnly == false)
                                param.Set(LINKo7GV.dNewPipeSize);
                        }
                    }
                    trans.Commit();
                }
                catch (Exception e1)
                {
                }
            }
        }
        public void FlipFitting()
        {
            using (Transaction trans = new Transaction(LINKo7GV.Doc, "FlipFitting"))
            {
                try
                {
                    trans.Start();
                    {
                        // Only FamilyInstance elements are changed; other selected elements are
                        // passed over.
                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            if (e is FamilyInstance)
                            {
                                FamilyInstance fi = (FamilyInstance)e;
                                // flipFacing runs only when the family allows it, but the half
                                // turn below runs for every instance.
                                if (fi.CanFlipFacing) fi.flipFacing();
                                // The axis passes through the instance's location point along
                                // FacingOrientation × HandOrientation, which is perpendicular to
                                // both, so a turn of Math.PI about it reverses both the facing and
                                // the hand direction. An instance without a LocationPoint makes
                                // the cast give null, the Point access throws, and the whole
                                // transaction rolls back.
                                Line l = Line.CreateUnbound((fi.Location as LocationPoint).Point, fi.FacingOrientation.CrossProduct(fi.HandOrientation));
                                ElementTransformUtils.RotateElement(LINKo7GV.Doc, e.Id, l, Math.PI);
                            }
                        }
                    }
                    trans.Commit();
                }
                catch (Exception e1)
                {
                }
            }
        }
        //Intersects the location of a ray from selected point and chosen direction and find the first 3d object it hits
        public bool IntersectWith(XYZ rayDirection, XYZ raycenter, ref XYZ intersection)
        {
            try
            {
                Reference reference;
                // Categories are tried in a fixed order: pipe fittings, then pipe accessories,
                // then mechanical equipment. A later category is queried only when the earlier one
                // finds nothing, so a fitting hit anywhere on the ray wins over a nearer accessory
                // or equipment hit. The active view is cast to View3D for each intersector.
                ReferenceIntersector refIntersector = new ReferenceIntersector(new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting), FindReferenceTarget.Element, LINKo7GV.Doc.ActiveView as View3D);
                // FindNearest casts from raycenter along rayDirection and returns the hit closest
                // to raycenter, or null when the ray hits nothing of that category.
                ReferenceWithContext rwc = refIntersector.FindNearest(raycenter, rayDirection);
                if (rwc == null)
                {
                    refIntersector = new ReferenceIntersector(new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory), FindReferenceTarget.Element, LINKo7GV.Doc.ActiveView as View3D); 
                    rwc = refIntersector.FindNearest(raycenter, rayDirection);
                    if (rwc == null)
                    {
                        refIntersector = new ReferenceIntersector(new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment), FindReferenceTarget.Element, LINKo7GV.Doc.ActiveView as View3D);
                        rwc = refIntersector.FindNearest(raycenter, rayDirection);
                        if (rwc == null)
                            return false;
                    }
                }
                 reference = rwc.GetReference();
                // If the chosen hit has no reference, the search restarts from the accessory
                // category and then equipment. Each stage returns false as soon as its query finds
                // nothing.
                if (reference == null)
                {
                    refIntersector = new ReferenceIntersector(new ElementCategoryFilter(BuiltInCategory.OST_PipeAccessory), FindReferenceTarget.Element, LINKo7GV.Doc.ActiveView as View3D);
                    rwc = refIntersector.FindNearest(raycenter, rayDirection);
                    if (rwc == null)
                        return false;
                    reference = rwc.GetReference();
                    if (reference == null)
                    {
                        refIntersector = new ReferenceIntersector(new ElementCategoryFilter(BuiltInCategory.OST_MechanicalEquipment), FindReferenceTarget.Element, LINKo7GV.Doc.ActiveView as View3D);
                        rwc = refIntersector.FindNearest(raycenter, rayDirection);
                        if (rwc == null)
                            return false;
                        reference = rwc.GetReference();
                        if (reference == null)
                            return false;
                    }
                }
               if (reference == null)
                    return false;
                // GlobalPoint is the hit location in model coordinates. intersection is written
                // only on this path, so when the result is false the caller's value is left as it
                // was.
                XYZ xyzPoint = reference.GlobalPoint;
                intersection = xyzPoint;
                return true;

            }
            catch (Exception e1)
            {
                // Any exception, including one raised while building an intersector, is shown with
                // the "Error 106" prefix and reported as no hit.
                GeneralUtils.DisplayMessage("Error 106: " + e1.Message);
                return false;
            }
        }

        public void RotateFitting()
        {

            using (Transaction trans = new Transaction(LINKo7GV.Doc, "FlipFitting"))
            {
                try
                {
                    trans.Start();
                    {
                        foreach (Element e in LINKo7CurrentGlobalVars._savedState.m_SelectedObjects)
                        {
                            if (e is FamilyInstance)
                            {
                                // An instance that cannot rotate produces one message and stays in
                                // place, while the others are still rotated in the same
                                // transaction.
                                if (((FamilyInstance)e).CanRotate == true)
                                {
                                    // Line.CreateUnbound takes an origin and a direction, so the
                                    // axis passes through StartPt and uses EndPt as a direction
                                    // vector, not as a second point. RotateElement reads ang in
                                    // radians.
                                    Line l = Line.CreateUnbound(LINKo7GV.StartPt, LINKo7GV.EndPt);

                                    ElementTransformUtils.RotateElement(LINKo7GV.Doc, e.Id, l, LINKo7GV.ang);
                                }
                                else GeneralUtils.DisplayMessage("Cannot rotate element");
                            }
                        }
                    }
                    trans.Commit();
                }
                catch (Exception e1)
                {
                }
            }
        }
        private bool SetLevelFromPointExact(XYZ pt)
        {
            try
            {
                // Levels below zero are matched too.
                List<Level> lvls = RevmoLevel.GetPlacementLevels(LINKo7GV.Doc);
                // With no levels the result is false. SetLevel then creates a new level at the
                // point's height.
                if (lvls.Count == 0)
                    return false;
                
                    // Returns the first level, in the order GetPlacementLevels gives, whose
                    // elevation lies within LevelTolerance of pt.Z. With levels at 0 and 10 and a
                    // tolerance of 0.1, Z = 9.95 matches the second level (difference 0.05), while
                    // Z = 9.8 matches neither.
                    for (int i = 0; i < lvls.Count; i++)
                {
                    Level l = lvls[i];
                    double d = Math.Abs(l.Elevation - pt.Z);
                    // The comparison is strict, so a difference exactly equal to LevelTolerance is
                    // not a match.
                    if (d < LINKo7GV.LevelTolerance)
                    {
                        _Level = l;
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e1)
            {
                // An error while reading levels counts as no match, which leads SetLevel to create
                // a new level.
                return false;
            }
        }

        private void SetLevel(XYZ pt1)
        {
            // _Level is cleared first so a level from an earlier call never carries into this one.
            _Level = null;
            // Level.Create changes the document, so SetLevel must run inside an open transaction.
            // The new level's elevation equals pt1.Z, so the next call at the same height finds it
            // instead of creating another.
            if (SetLevelFromPointExact(pt1) == false)
                _Level = Level.Create(LINKo7GV.Doc, pt1.Z);
        }


        public void CreateManualFlange()
        {
            try
            {
                PipeSettings settings = PipeSettings.GetPipeSettings(LINKo7GV.Doc);
                _Level = null;
         
                XYZ pt = LINKo7GV.con1.Origin;
                XYZ PtBasis = XYZ.BasisX;
                Line lnOrigin = null;
                double offset = 0.0;
                FamilyInstance fi = null;
                // When the pipe type or the flange symbol is missing, nothing is created and no
                // transaction is opened.
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._FlangeSymbol != null && LINKo7GV.con1 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualFlange");
                        if (stat == TransactionStatus.Started)
                        {
                            // SetRouting rewrites the pipe type's MechanicalJoints rules so the
                            // flange symbol is the only choice there. The change is made inside
                            // this transaction and persists after commit.
                            SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._FlangeSymbol.Id, RoutingPreferenceRuleGroupType.MechanicalJoints, "ManualFlange");
                            // The flange is hosted on the element that owns con1. Only when that
                            // owner is a Pipe is its diameter copied to the flange below.
                            Element e = LINKo7GV.con1.Owner;
                            if(e is Pipe)
                            {
                                LocationCurve lc = (e as Pipe).Location as LocationCurve;
                                if (lc != null)
                                {
                                    Curve c = lc.Curve;
                                    XYZ pt0 = c.GetEndPoint(0);
                                    XYZ pt1 = c.GetEndPoint(1);
                                    if (pt.DistanceTo(pt0) > pt.DistanceTo(pt1))
                                        offset = pt.DistanceTo(pt0);
                                    else offset = pt.DistanceTo(pt1);
                                    // The bound line between the pipe ends is kept as the pipe
                                    // axis.
                                    lnOrigin = Line.CreateBound(pt0, pt1);
                                    

                                }
                            }
                            // A symbol must be active before an instance of it can be placed.
                            // Activation is a document change and belongs to this transaction.
                            if (!LINKo7CurrentGlobalVars._savedState._FlangeSymbol.IsActive)
                                LINKo7CurrentGlobalVars._savedState._FlangeSymbol.Activate();
                            fi = LINKo7GV.Doc.Create.NewFamilyInstance(pt, LINKo7CurrentGlobalVars._savedState._FlangeSymbol, e, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                            if (fi != null && e is Pipe)
                            {
                                // Nominal Radius is set to half the pipe diameter, so a diameter
                                // of 0.5 gives 0.25. If the parameter is read-only, each round
                                // connector of the flange gets that radius instead. If the
                                // parameter is missing, the placed size stays.
                                double d = (e as Pipe).Diameter;
                                Parameter param = fi.LookupParameter("Nominal Radius");
                                if (param != null)
                                {
                                    if (param.IsReadOnly == false)
                                    {
                                        double r = param.AsDouble();
                                        param.Set(d * 0.5);
                                    
                                    }
                                    else
                                    {
                                        ConnectorSet cset = GeneralUtils.GetConnectors(fi);
                                        if (cset != null)
                                        {
                                            foreach (Connector conn in cset)
                                            {
                                                if (conn.Shape == ConnectorProfileType.Round)
                                                    conn.Radius = d * 0.5;
                                            }
                                        }
                                    }
                                }
                            }
                            // The question is asked while the transaction is still open and the
                            // flange is already placed. Answering no keeps its placed orientation.
                            if (GeneralUtils.MessageAsk("Do you want to flip the flange") == true)
                            {
                                // A half turn about an axis through the connector origin, across
                                // the connector direction, reverses the flange facing.
                                ElementTransformUtils.RotateElement(LINKo7GV.Doc, fi.Id, Line.CreateUnbound(pt, LINKo7GV.con1.CoordinateSystem.BasisX), Math.PI);

                            }

                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure shows its message, and a started transaction is disposed without
                // commit and rolled back.
                GeneralUtils.DisplayMessage(e.Message);
            }
        }
        public bool CreateOneValve()
        {
            try
            {
                // Opens no transaction of its own, so it must be called inside one, as
                // CreateManualValve does. If con1, con2 or _ValveSymbol is null, the exception is
                // caught and false is returned.
                XYZ pt1 = LINKo7GV.con1.Origin;
                XYZ pt2 = LINKo7GV.con2.Origin;
                XYZ pt = GeneralUtils.GetMidPoint(pt1, pt2);
                // The valve is placed at the point GeneralUtils.GetMidPoint gives for the two
                // connector origins and oriented along the unit vector from con1 to con2. Origins
                // (0,0,0) and (4,0,0) give the direction (1,0,0).
                XYZ dir = (pt2 - pt1).Normalize();
                // The valve is hosted on the element that owns con1.
                Element hostElement = LINKo7GV.con1.Owner;
                if (!LINKo7CurrentGlobalVars._savedState._ValveSymbol.IsActive)
                    LINKo7CurrentGlobalVars._savedState._ValveSymbol.Activate();
                FamilyInstance fi = LINKo7GV.Doc.Create.NewFamilyInstance(pt, LINKo7CurrentGlobalVars._savedState._ValveSymbol, dir, hostElement, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                if (fi != null)
                {
                    Parameter param = fi.LookupParameter("Overall Size");
                    if (param != null)
                    {
                        bool b = param.IsReadOnly;
                    }
                    ConnectorSet cset = GeneralUtils.GetConnectors(fi);
                    if (cset != null)
                    {
                        foreach (Connector conn in cset)
                        {
                        }
                    }
                    // ID changes only when placement returns an instance.
                    ID = fi.Id;
                    return true;
                }
                else return false;
            }
            catch 
            {
                // Any exception, from activation or placement, is reported only as false.
                return false;
            }

        }
        public void CreateManualValve()
        {
            try
            {
                // The pipe type, valve symbol, con1 and con2 must all be set; otherwise no
                // transaction is opened and nothing changes.
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._ValveSymbol != null && LINKo7GV.con1 != null && LINKo7GV.con2 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualValve");
                        if (stat == TransactionStatus.Started)
                        {
                            if (LINKo7CurrentGlobalVars._savedState._ValveSymbol != null)
                            {
                                // Valves are routed through the Unions rule group, so this call
                                // replaces whatever union rules the pipe type had.
                                SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._ValveSymbol.Id, RoutingPreferenceRuleGroupType.Unions, "ManualValve");

                                // The returned flag is not read, so the transaction commits
                                // whether or not a valve was placed.
                                CreateOneValve();

                            }
                            trans.Commit();

                        }
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }

        }
        public void CreateManualCap()
        {
            try
            {
                // An exception ends the method with no message, and the transaction rolls back,
                // taking with it any caps already placed on earlier elements.
                using (Transaction trans = new Transaction(LINKo7GV.Doc))
                {


                    TransactionStatus stat = trans.Start("CreateManualCap");
                    if (stat == TransactionStatus.Started)
                    {
                        // Make sure all global caps are loaded
                        if(LINKo7CurrentGlobalVars._savedState._CapSymbol == null)
                            SetFittings();
                        // If SetFittings still found no family name containing "Cap", the
                        // transaction commits with no changes.
                        if (LINKo7CurrentGlobalVars._savedState._CapSymbol != null)
                        {
                            
                            foreach(Element e in LINKo7GV.m_SelectedElements)
                            {

                                // Caps the open ends of each element in
                                // LINKo7GV.m_SelectedElements, which is a separate list from
                                // _savedState.m_SelectedObjects, using the cached cap type. No
                                // routing rule is changed for caps.
                                PlumbingUtils.PlaceCapOnOpenEnds(LINKo7GV.Doc, e.Id, LINKo7CurrentGlobalVars._savedState._CapSymbol.Id);
                            }
                        }
                        trans.Commit();
                    }
                }

            }
            catch 
            {
            }
        }

        public void CreateManualCoupling()
        {
            try
            {
                // The pipe type, coupling symbol, con1 and con2 must all be set; otherwise nothing
                // is created.
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._CouplingSymbol != null && LINKo7GV.con1 != null && LINKo7GV.con2 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualCoupling");
                        if (stat == TransactionStatus.Started)
                        {
                            SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._CouplingSymbol.Id, RoutingPreferenceRuleGroupType.Unions, "ManualCoupling");
                            // NewUnionFitting chooses a fitting through the Unions rule just set.
                            // ChangeTypeId then puts the cached coupling type on the result.
                            FamilyInstance pipeCoupling = LINKo7GV.Doc.Create.NewUnionFitting(LINKo7GV.con1, LINKo7GV.con2);
                            if (pipeCoupling != null && LINKo7CurrentGlobalVars._savedState._CouplingSymbol != null)
                                pipeCoupling.ChangeTypeId(LINKo7CurrentGlobalVars._savedState._CouplingSymbol.Id);
                            trans.Commit();
                        }
                    }
                }
            }
            catch 
            {
            }

        }

        public void CreateManualTee()
        {
            try
            {
                // A tee needs three connectors; if any of them, the pipe type or the tee symbol is
                // null, nothing is created.
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._TeeSymbol != null && LINKo7GV.con1 != null && LINKo7GV.con2 != null  && LINKo7GV.con3 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualTee");
                        if (stat == TransactionStatus.Started)
                        {
                            SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._TeeSymbol.Id, RoutingPreferenceRuleGroupType.Junctions, "ManualTee");
                            // The connectors are passed in the order con1, con2, con3. The
                            // Junctions rule set just before supplies the tee type.
                            FamilyInstance pipeTee = LINKo7GV.Doc.Create.NewTeeFitting(LINKo7GV.con1, LINKo7GV.con2, LINKo7GV.con3);
                            if (pipeTee != null && LINKo7CurrentGlobalVars._savedState._TeeSymbol != null)
                                pipeTee.ChangeTypeId(LINKo7CurrentGlobalVars._savedState._TeeSymbol.Id);
                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }


        }
        /// <summary>
        /// Changes the pipe type itself, so it must run inside an open transaction. The new rule
        /// applies to every later routing with this pipe type, not only to the fitting being placed
        /// now.
        /// </summary>
        void SetRouting(Autodesk.Revit.DB.Plumbing.PipeType pipeType, ElementId id, RoutingPreferenceRuleGroupType refgt, string desc)
        {
            RoutingPreferenceManager rpm = pipeType.RoutingPreferenceManager;
            // The preferred junction is set to Tee on every call, whatever rule group is being
            // replaced.
            rpm.PreferredJunctionType = PreferredJunctionType.Tee;
            // The count is read once before the loop, so removing index 0 that many times empties
            // the group even though the live count shrinks. With 3 rules, there are three
            // removals.
            int iNumRules = rpm.GetNumberOfRules(refgt);
            for (int jj = 0; jj != iNumRules; ++jj)
            {
                rpm.RemoveRule(refgt, 0); // remove rule in position 0 until all rules removed
            }

            RoutingPreferenceRule rule = new RoutingPreferenceRule(id, desc);

            // PrimarySizeCriterion.All matches every size, so the single new rule makes the given
            // symbol the only choice for that group at any diameter.
            PrimarySizeCriterion criterion = PrimarySizeCriterion.All();

            rule.AddCriterion(criterion);

            rpm.AddRule(refgt, rule);
        }

        public void CreateManualElbow()
        {
            try
            {
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._ElbowSymbol != null && LINKo7GV.con1 != null && LINKo7GV.con2 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualElbow");
                        if (stat == TransactionStatus.Started)
                        {
                            SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._ElbowSymbol.Id, RoutingPreferenceRuleGroupType.Elbows, "ManualElbow");
                            // NewElbowFitting joins con1 and con2 through the Elbows rule just
                            // set. The cached elbow type is then applied with ChangeTypeId.
                            FamilyInstance pipeElbow = LINKo7GV.Doc.Create.NewElbowFitting(LINKo7GV.con1, LINKo7GV.con2);
                            if (pipeElbow != null && LINKo7CurrentGlobalVars._savedState._ElbowSymbol != null)
                                pipeElbow.ChangeTypeId(LINKo7CurrentGlobalVars._savedState._ElbowSymbol.Id);
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }
        }
        public void CreateManualReducer()
        {
            try
            {
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._ReducerSymbol != null && LINKo7GV.con1 != null && LINKo7GV.con2 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualReducer");
                        if (stat == TransactionStatus.Started)
                        {
                            SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._ReducerSymbol.Id, RoutingPreferenceRuleGroupType.Transitions, "ManualReducer");

                            // NewTransitionFitting joins con1 and con2 through the Transitions
                            // rule set above. ChangeTypeId then applies the cached reducer symbol.
                            FamilyInstance pipeTrans = LINKo7GV.Doc.Create.NewTransitionFitting(LINKo7GV.con1, LINKo7GV.con2);
                            if (pipeTrans != null && LINKo7CurrentGlobalVars._savedState._ReducerSymbol != null)
                                pipeTrans.ChangeTypeId(LINKo7CurrentGlobalVars._savedState._ReducerSymbol.Id);
                            
                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }
        }
        public void ExtendPipe()
        {
            try
            {
                // Runs only when exactly two objects are selected. Any other count leaves the
                // model unchanged and shows no message.
                if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects.Count == 2)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualPipe");
                        if (stat == TransactionStatus.Started)
                        {
                            // The first selected object, if it is a Pipe, is redrawn as a straight
                            // line from Pt1 to Pt2. CreateBound throws when the two points are too
                            // close; the catch reports that and the transaction rolls back.
                            Pipe pipe = LINKo7CurrentGlobalVars._savedState.m_SelectedObjects[0] as Pipe;
                            if (pipe != null)
                            {
                                (pipe.Location as LocationCurve).Curve = Line.CreateBound(LINKo7CurrentGlobalVars._savedState.Pt1, LINKo7CurrentGlobalVars._savedState.Pt2);
                            }
                            // The second object is deleted only if it is a Pipe, after the first
                            // has been stretched.
                            if (LINKo7CurrentGlobalVars._savedState.m_SelectedObjects[1] is Pipe)
                            {
                                LINKo7GV.Doc.Delete(LINKo7CurrentGlobalVars._savedState.m_SelectedObjects[1].Id);
                            }
                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }
        }

        public void CreateManualPipe()
        {
            try
            {
                using (Transaction trans = new Transaction(LINKo7GV.Doc))
                {
                    TransactionStatus stat = trans.Start("CreateManualPipe");
                    if (stat == TransactionStatus.Started)
                    {
                        _Level = null;
                        // Order matters: the system type and the level must be known before
                        // Pipe.Create. SetLevel may add a level, and that level is rolled back too
                        // if a later step throws.
                        SetPipeType();
                        SetLevel(LINKo7CurrentGlobalVars._savedState.Pt1);
                        if (_Level != null)
                        {
                            // If the model has no OtherPipe system type, _pipingSystemType is
                            // null, reading its Id throws, and the catch shows the message.
                            // _savedState._PipeType must also be set.
                            Pipe pipe = Pipe.Create(LINKo7GV.Doc, _pipingSystemType.Id, LINKo7CurrentGlobalVars._savedState._PipeType.Id, _Level.Id, LINKo7CurrentGlobalVars._savedState.Pt1, LINKo7CurrentGlobalVars._savedState.Pt2);
                            if (pipe != null)
                            {
                                // The diameter is set after creation from _savedState.TempDia, and
                                // only when the built-in diameter parameter exists and is
                                // writable.
                                Parameter diamParam = pipe.get_Parameter(Autodesk.Revit.DB.BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);

                                if (diamParam != null && !diamParam.IsReadOnly)
                                {
                                    diamParam.Set(LINKo7CurrentGlobalVars._savedState.TempDia);
                                }

                            }
                        }

                        trans.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }
        }
        public void CreateEquipment()
        {
            try
            {
                using (Transaction trans = new Transaction(LINKo7GV.Doc))


                {
                    TransactionStatus stat = trans.Start("CreateManualEquipment");
                    if (stat == TransactionStatus.Started)
                    {
                        try
                        {

                            trans.Commit();
                        }
                        catch 
                        {
                        }
                    }
                }
            }
            catch 
            {
            }
        }

        public void CreateManualCross()
        {
            try
            {
                // Needs all four connectors. NewCrossFitting receives them in order con1 to con4
                // after the Crosses rule group has been set to the cached cross symbol.
                if (LINKo7CurrentGlobalVars._savedState._PipeType != null && LINKo7CurrentGlobalVars._savedState._CrossSymbol != null && LINKo7GV.con1 != null && LINKo7GV.con2 != null && LINKo7GV.con3 != null && LINKo7GV.con4 != null)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        TransactionStatus stat = trans.Start("CreateManualCross");
                        if (stat == TransactionStatus.Started)
                        {
                            SetRouting(LINKo7CurrentGlobalVars._savedState._PipeType, LINKo7CurrentGlobalVars._savedState._CrossSymbol.Id, RoutingPreferenceRuleGroupType.Crosses, "ManualCross");

                            FamilyInstance pipeCross = LINKo7GV.Doc.Create.NewCrossFitting(LINKo7GV.con1, LINKo7GV.con2, LINKo7GV.con3, LINKo7GV.con4);
                            if (pipeCross != null && LINKo7CurrentGlobalVars._savedState._CrossSymbol != null)
                                pipeCross.ChangeTypeId(LINKo7CurrentGlobalVars._savedState._CrossSymbol.Id);
                            trans.Commit();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                GeneralUtils.DisplayMessage(e.Message);
            }
        }
        #endregion
    }
}
