/*
 * Turns one exported element into a new type in the open family document. It builds the element's
 * geometry as a DirectShape, sets the family category and parameters, adds pipe connectors where
 * ports meet faces, and saves the family. CreateNewType drives this inside one transaction and
 * calls GenerateGeometry, which calls CreateDirectShape. That runs the DirectShapeGenerator, trims
 * sphere solids in ApplySlice, moves the shape so a fitting or equipment position lands on the
 * origin, and collects port faces through GetPlanarFaces. The fields carry state between these
 * steps, so CreateNewType must set the element before any other method reads it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Collections.Generic;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    class FamilyCreator
    {
        /// <summary>
        /// Planar faces of the generated shape that lie at a port. This stays null until
        /// CreateDirectShape succeeds, and a face can appear more than once when several ports
        /// project onto it.
        /// </summary>
        List<PlanarFace> faces;

        FamilyManager _familyManager;
        ElementMapping _ExportedEnt;
        /// <summary>
        /// Offset by which the shape was moved. It stays zero unless the element is a pipe fitting
        /// or equipment, and port positions are shifted by its negative so they line up with the
        /// moved shape.
        /// </summary>
        XYZ FitPos = XYZ.Zero;
        /// <summary>
        /// Category chosen for the family; CreateNewType overwrites this default before it is used.
        /// </summary>
        public BuiltInCategory _Category = BuiltInCategory.OST_PipeFitting;
        Category _DocCat;

        /// <summary>
        /// Returns true only when geometry was built, the type and parameters were added, the
        /// transaction committed and the family saved. With no family document, or with no geometry
        /// data on the element, it returns false and changes nothing. Any exception is shown as a
        /// message instead of being thrown.
        /// </summary>
        public bool CreateNewType(ElementMapping element)
        {
            if (HelperClasses.LINKo7GV.ExtDoc == null)
            {
                return false;
            }
            bool status = false;
            _ExportedEnt = element;
            _familyManager = HelperClasses.LINKo7GV.ExtDoc.FamilyManager;

            if (_ExportedEnt.ExportEnt._Curve._objData5 != null && _ExportedEnt.ExportEnt._Curve._objData5.Count > 0)
            {
                // Start new transaction
                try
                {
                    using (Transaction t = new Transaction(HelperClasses.LINKo7GV.ExtDoc))
                    {
                        TransactionStatus txStatus = t.Start("GenerateNewType");
                        if (txStatus == TransactionStatus.Started)
                        {
                            // An INVALID category becomes Generic Model, and a description
                            // containing "VALVE" in any letter case overrides the element's own
                            // category with Pipe Accessory.
                            _Category = _ExportedEnt.iCategory == BuiltInCategory.INVALID ? BuiltInCategory.OST_GenericModel : _ExportedEnt.iCategory;
                            if (_ExportedEnt.Description.ToUpper().Contains("VALVE"))
                            {
                                _Category = BuiltInCategory.OST_PipeAccessory;
                            }
                            if (GenerateGeometry())
                            {
                                HelperClasses.LINKo7GV.ExtDoc.Regenerate();

                                // update the category  
                                HelperClasses.LINKo7GV.ExtDoc.OwnerFamily.FamilyCategory =
                                    Category.GetCategory(HelperClasses.LINKo7GV.ExtDoc, new ElementId(_Category));
                                _DocCat = HelperClasses.LINKo7GV.ExtDoc.OwnerFamily.FamilyCategory;

                                #region family parameters settings
                                // Only writable parameters are touched. "Part Type" is set just
                                // for pipe fittings whose display name is exactly "Elbow" or
                                // "Tee"; any other name leaves it as it was.
                                foreach (Parameter parameter in HelperClasses.LINKo7GV.ExtDoc.OwnerFamily.Parameters)
                                {
                                    // Get parameter name
                                    var parName = parameter.Definition.Name;
                                    if (parName != null && !parameter.IsReadOnly)
                                    {
                                        if (parName.Equals("Part Type"))
                                        {
                                            if (_Category == BuiltInCategory.OST_PipeFitting)
                                            {
                                                if (_ExportedEnt.ExportEnt.DisplayName.Equals("Elbow"))
                                                    parameter.Set(5);
                                                else if (_ExportedEnt.ExportEnt.DisplayName.Equals("Tee"))
                                                    parameter.Set(6);
                                            }
                                        }
                                        else if (parName.Equals("Always vertical"))
                                        {
                                            parameter.Set(0);
                                        }
                                    }
                                }
                                #endregion
                                // The new type is made current so that the value set below is
                                // stored on that type.
                                FamilyType newFamilyType = _familyManager.NewType(HelperClasses.LINKo7GV.typename);
                                _familyManager.CurrentType = newFamilyType;
                                FamilyParameter linko7Par = null;
                                linko7Par = _familyManager.AddParameter("LINKo7NewType",
                                    new ForgeTypeId(), SpecTypeId.String.Text, false);
                                _familyManager.Set(linko7Par, "LK7");

                                // A missing "OmniClass Number" parameter or a rejected value is
                                // ignored, so the rest of the type is still created.
                                try
                                {
                                    // OmniClass Number
                                    if (HelperClasses.LINKo7GV.OmniClassNumber.Length > 0)
                                    {
                                        HelperClasses.LINKo7GV.ExtDoc.OwnerFamily.LookupParameter("OmniClass Number").
                                            Set(HelperClasses.LINKo7GV.OmniClassNumber);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                                //now we can create connectors
                                if (faces != null)
                                {
                                    // Connectors are added only when faces were found and the
                                    // element has at least one port.
                                    if (_ExportedEnt.ExportEnt._Curve.PortsData != null && faces.Count > 0
                                        && _ExportedEnt.ExportEnt._Curve.PortsData.Count > 0)
                                    {
                                        // side starts at 1 and goes up for each connector placed,
                                        // so the first port is In and every later one is Out.
                                        int side = 1; // 1 = In 2 = Out
                                        int i = 0;
                                        foreach (PortData p in _ExportedEnt.ExportEnt._Curve.PortsData)
                                        {
                                            XYZ pp = new XYZ(p.Position.x, p.Position.y, p.Position.z);
                                            XYZ pz =new XYZ(pp.X, pp.Y, pp.Z);
                                            // Port positions share the coordinates of the
                                            // element's position, so translating them by -FitPos
                                            // moves them with the shape; for a fitting at (10, 5,
                                            // 0), a port at (11, 5, 0) becomes (1, 0, 0).
                                            pz = Transform.CreateTranslation(XYZ.Zero - FitPos).OfPoint(pz);
                                            // find a face to place the connector on
                                            foreach (Face f in faces)
                                            {
                                                if (f is PlanarFace)
                                                {
                                                    PlanarFace pf = (PlanarFace)f;
                                                    XYZ normal = pf.FaceNormal;
                                                    Line l = Line.CreateUnbound(pz, normal);
                                                    double d = pz.DistanceTo(pf.Origin);
                                                    // A face qualifies when the port lies within 0.09 of
                                                    // the face origin, in the document's internal length
                                                    // units. Each port gets at most one connector
                                                    // because the loop breaks after the first such face
                                                    // with a positive diameter, and a port with no such
                                                    // face gets none.
                                                    if (d < 0.09)
                                                    {
                                                        double dia = p.Diameter;
                                                        if (dia > 0)
                                                        {
                                                            CreateOneConnector(pf, dia, side);
                                                            side++;
                                                            break;
                                                        }
                                                    }
                                                    f.Intersect(l);
                                                }
                                            }
                                            i++;
                                        }
                                    }
                                }

                                // SaveAs comes after Commit because the document cannot be saved
                                // while its transaction is still open.
                                t.Commit();
                                HelperClasses.LINKo7GV.ExtDoc.SaveAs(HelperClasses.LINKo7GV.NewFamilyFileName);
                                HelperClasses.GeneralUtils.DisplayMessage("New Type was saved to: " + HelperClasses.LINKo7GV.NewFamilyFileName);
                                status = true;
                            }
                            else
                            {
                                HelperClasses.GeneralUtils.DisplayMessage("Failed to generate geometry");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    HelperClasses.GeneralUtils.DisplayMessage(ex.Message);
                }
            }
            return status;
        }
        /// <summary>
        /// Adds extra parameters from the global property list and then their formulas. Each Revit
        /// call sits in its own try block, so an entry that fails is skipped and the rest still
        /// run.
        /// </summary>
        void SetOtherParameters()
        {
            if (_ExportedEnt.ExportEnt.DisplayName.Equals("Elbow"))
            {
                string def = _ExportedEnt.ExportEnt._Curve.Definition; // three numbers 
                if (def.Length > 3)
                {
                    string[] val = def.Split(',');
                    int l = val.Length;
                }
            }
            // The lookup table name is added as a text type parameter only when that name is
            // non-empty.
            if (HelperClasses.LINKo7GV.LookupTable.Length > 0)
            {
                try
                {
                    FamilyParameter linko7Par = null;
                    linko7Par = _familyManager.AddParameter("Lookup Table Name",
                        GroupTypeId.Text, SpecTypeId.String.Text, false);
                    _familyManager.Set(linko7Par, HelperClasses.LINKo7GV.LookupTable);
                }
                catch (Exception)
                {

                }
            }
            // Each property except "Default Elevation" is added in the Geometry group as an
            // instance or type parameter according to IsInstance. It is a length, or an angle when
            // its name starts with "Angle", and it gets ValueD when writable.
            for (int ix = 0; ix < HelperClasses.LINKo7GV._FamilyTypePropertiesCol.Count; ix++)
            {
                // param is FamilyTypeProperties
                try
                {
                    FamilyTypeProperties pv = HelperClasses.LINKo7GV._FamilyTypePropertiesCol[ix];
                    if (pv.Parameter.Equals("Default Elevation"))
                        continue;
                    #region register the new parameter
                    ForgeTypeId g1 = SpecTypeId.Length;
                    if (pv.Parameter.StartsWith("Angle"))
                        g1 = SpecTypeId.Angle;

                    FamilyParameter linko7Par = _familyManager.AddParameter(pv.Parameter, Autodesk.Revit.DB.GroupTypeId.Geometry, g1, pv.IsInstance);
                    #endregion
                    #region Assign values to the parameters
                    if (!linko7Par.IsReadOnly)
                    {
                        _familyManager.Set(linko7Par, pv.ValueD);
                    }
                    #endregion
                }
                catch(Exception)
                {

                }
            }
            // Set the formula now for those that have them
            foreach (FamilyParameter pp in _familyManager.Parameters)
            {
                // Formulas are set in a second pass, after every property has been added, so a
                // formula can name any of them. Parameters are matched by exact name, and an empty
                // formula is skipped.
                foreach (FamilyTypeProperties param in HelperClasses.LINKo7GV._FamilyTypePropertiesCol)
                {
                    try
                    {
                        if (pp.Definition.Name.Equals(param.Parameter) && param.Formula.Length > 0 && pp != null)
                            _familyManager.SetFormula(pp, param.Formula);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        /// <summary>
        /// Creates a fitting-system pipe connector on the face's reference, which exists because
        /// GetPlanarFaces asks for computed references. Flow direction is side capped at 2, so the
        /// first three ports get 1, 2 and 2.
        /// </summary>
        void CreateOneConnector(Face face1, double dia, int side)
        {

            ConnectorElement ce = ConnectorElement.CreatePipeConnector(HelperClasses.LINKo7GV.ExtDoc, PipeSystemType.Fitting, face1.Reference);
            ce.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).Set(dia); // diameter
            ce.get_Parameter(BuiltInParameter.RBS_PIPE_FLOW_DIRECTION_PARAM).Set(Math.Min(side, 2)); // flow direction In = 1

        }
        /// <summary>
        /// Trims each sphere solid by a plane at each of its cutting circles and makes sure every
        /// non-null solid ends up in shapes. The solids are changed in place, and shapes is
        /// extended rather than replaced.
        /// </summary>
        void ApplySlice(List<CustomSolid> customSolids, ref IList<GeometryObject> shapes)
        {
            for (int i = 0; i < customSolids.Count; i++)
            {
                CustomSolid customSolid = customSolids[i];
                Solid solid = customSolid.solid;
                if (solid == null) continue;
                string shapeType = customSolid.SType;
                XYZ cp = customSolid.Center;
                for (int j = 0; j < customSolid.cuttingCircles.Count; j++)
                {
                    CuttingCircle circle = customSolid.cuttingCircles[j];
                    var dist = cp.DistanceTo(circle.Center);
                    if (dist < 0.0)
                    {
                        continue;
                    }

                    // The direction points from the circle's center toward the solid's center; a
                    // circle centered exactly on the solid center has no direction and is skipped.
                    XYZ direction = (cp - circle.Center).Normalize();

                    if (direction.IsZeroLength())
                    {
                        continue;
                    }
                    try
                    {
                        if (solid != null)
                        {
                            if (shapeType.Equals("SPHERE"))
                            {
                                XYZ p = customSolid.Center;
                                XYZ normal = direction;
                                // With Area 1 and AreaActual 10 the ratio is 0.1, below 0.2, so
                                // the normal is reversed; a ratio of 0.5, or an AreaActual of 0,
                                // keeps the original direction.
                                if (customSolid.AreaActual > 0 && (customSolid.Area / customSolid.AreaActual) < 0.2)
                                {
                                    normal = direction.Negate();
                                }

                                // The cut is made only when this segment, 0.02 long along the
                                // circle normal through the sphere center, crosses the solid.
                                Line l1 = Line.CreateBound((p - circle.Normal * 0.01), p + circle.Normal * 0.01);
                                SolidCurveIntersection t = solid.IntersectWithCurve(l1,
                                    new SolidCurveIntersectionOptions());
                                if (t != null && t.SegmentCount > 0)
                                {
                                    Plane plane = Plane.CreateByNormalAndOrigin(normal, circle.Center);
                                    // The half-space cut keeps the part of the solid on the side
                                    // the plane normal points to. By default that is the part
                                    // toward the sphere center, and a reversed normal keeps the
                                    // far side.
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
        /// Builds the shape in the family document and sets FitPos and faces. Returns true only
        /// when a DirectShape was created and moved. Returns false when any element group fails to
        /// process or any exception occurs.
        /// </summary>
        bool CreateDirectShape()
        {
            bool status = false;
            try
            {

                ICollection<ElementId> groupElementIds = new List<ElementId>();
                BuiltInCategory categoryId = _ExportedEnt.iCategory;
                IList<GeometryObject> shapes = new List<GeometryObject>();
                DirectShape DS = null; 
                // The TALRINO path takes its geometry straight from ProcessOneTALRINOElement with
                // no slicing, and it does not write the fallback category back to the element.
                if (_ExportedEnt.Description.Equals("TALRINO"))
                {
                    DirectShapeGenerator DsGen = new DirectShapeGenerator(HelperClasses.LINKo7GV.ExtDoc);
                    shapes = DsGen.ProcessOneTALRINOElement(_ExportedEnt.ExportEnt._Curve._objData5);
                    if (categoryId == BuiltInCategory.INVALID)
                    {
                        categoryId = BuiltInCategory.OST_GenericModel;
                    }
                }
                else
                {
                    if (categoryId == BuiltInCategory.INVALID)
                    {
                        categoryId = BuiltInCategory.OST_GenericModel;
                        _ExportedEnt.iCategory = categoryId;
                    }
                    if (_ExportedEnt.ExportEnt._Curve._objData5 != null
                    && _ExportedEnt.ExportEnt._Curve._objData5.Count > 0)
                    {
                        List<CustomSolid> customSolids = new List<CustomSolid>();
                        DirectShapeGenerator DsGen = new DirectShapeGenerator(HelperClasses.LINKo7GV.ExtDoc);
                        foreach (List<System.Collections.Specialized.StringCollection> entityParams in _ExportedEnt.ExportEnt._Curve._objData5)
                        {
                            // All groups feed one generator, which collects geometry in pGeomArr
                            // and customSolids; the first failing group ends the build before any
                            // shape is created.
                            status = DsGen.ProcessOneElement(_ExportedEnt.ExportEnt._Curve, entityParams, ref groupElementIds);
                            if (!status)
                                return false;
                        }
                        if (DsGen.pGeomArr != null)
                        {
                            shapes = DsGen.pGeomArr;
                            customSolids = DsGen.customSolids;

                            try
                            {
                                ApplySlice(customSolids, ref shapes);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                // Elements produced for grouping during processing are grouped in LINKo7GV.Doc.
                if (groupElementIds.Count > 0)
                {
                    HelperClasses.LINKo7GV.Doc.Create.NewGroup(groupElementIds);
                }

                if (shapes != null && shapes.Count > 0)
                {
                    // This category value is replaced with Generic Model before the shape is
                    // created.
                    if ((int)categoryId == -2000128)
                        categoryId = BuiltInCategory.OST_GenericModel;

                    DS = DirectShape.CreateElement(HelperClasses.LINKo7GV.ExtDoc,new ElementId(categoryId));
                    if (DS != null && shapes.Count > 0)
                    {
                        DS.ApplicationId = "PLANTo3";
                        DS.ApplicationDataId = "PLANTo3Geom";
                        DS.SetShape(shapes, DirectShapeTargetViewType.Default);
                        // Items that are neither fittings nor equipment are not moved.
                        XYZ moveTR = XYZ.Zero;
                        // A fitting at (10, 5, 0) is moved by (-10, -5, 0) so its position lands
                        // on the origin, and FitPos keeps (10, 5, 0) for shifting the ports later.
                        if (_ExportedEnt.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting)
                        {
                            CEPipeFitting d = _ExportedEnt.ExportEnt._Curve as CEPipeFitting;
                            moveTR = XYZ.Zero - new XYZ(d.Position.x, d.Position.y, d.Position.z);
                            FitPos = new XYZ(d.Position.x, d.Position.y, d.Position.z);
                        }
                        else if (_ExportedEnt.ExportEnt._ExportedEntityType == ExportedEntityType.Equipment)
                        {
                            CEEquipment d = _ExportedEnt.ExportEnt._Curve as CEEquipment;
                            moveTR = XYZ.Zero - new XYZ(d.Position.x, d.Position.y, d.Position.z);
                            FitPos =  new XYZ(d.Position.x, d.Position.y, d.Position.z);
                        }
                        Autodesk.Revit.DB.ElementTransformUtils.MoveElement(HelperClasses.LINKo7GV.ExtDoc, DS.Id, moveTR);
                        status = true;
                        // Faces are read after the move, so their positions match the ports
                        // shifted by the same offset.
                        faces = GetPlanarFaces(DS);
                    }
                }
            }
            catch (Exception)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Collects every planar face of the shape's solids onto which a port position projects
        /// within dTol. Ports are first shifted by the same negative position used to move the
        /// shape. A face is added once for each port it matches, so duplicates are possible.
        /// </summary>
        List<PlanarFace> GetPlanarFaces(DirectShape dsCubed)
        {
           Autodesk.Revit.DB.Options options = HelperClasses.LINKo7CurrentGlobalVars.m_revit.Create.NewGeometryOptions();
            // References must be computed so CreatePipeConnector can attach to a face's Reference;
            // without this option those references are null.
            options.ComputeReferences = true;
            List<PlanarFace> planarFaces = new List<PlanarFace>();

            // Get geometry from element.
            GeometryElement geoCubed = dsCubed.get_Geometry(options);

            if (geoCubed != null)
            {
                // Find solid.
                IEnumerator<GeometryObject> iter = geoCubed.GetEnumerator();
                while (iter.MoveNext())
                {
                    Autodesk.Revit.DB.Solid solid = iter.Current as Autodesk.Revit.DB.Solid;
                    if (null != solid)
                    {
                        XYZ offset = XYZ.Zero;
                        if (_ExportedEnt.ExportEnt._ExportedEntityType == ExportedEntityType.PipeFitting)
                        {
                            CEPipeFitting d = _ExportedEnt.ExportEnt._Curve as CEPipeFitting;
                             offset = new XYZ(d.Position.x, d.Position.y, d.Position.z);
                        }
                        else if (_ExportedEnt.ExportEnt._ExportedEntityType == ExportedEntityType.Equipment)
                        {
                            CEEquipment d = _ExportedEnt.ExportEnt._Curve as CEEquipment;
                             offset = new XYZ(d.Position.x, d.Position.y, d.Position.z);
                        }
                        Transform trans = Transform.CreateTranslation(XYZ.Zero -offset);
                        // Find planar faces.
                        if (_ExportedEnt.ExportEnt._Curve != null && _ExportedEnt.ExportEnt._Curve.PortsData != null)
                        {
                            foreach (PortData p in _ExportedEnt.ExportEnt._Curve.PortsData)
                            {
                                foreach (Face f in solid.Faces)
                                {
                                    // if the point is on this face add it
                                    if (f is PlanarFace)
                                    {
                                        PlanarFace pf = (PlanarFace)f;
                                        // translate port position
                                        XYZ pos = trans.OfPoint(new XYZ(p.Position.x, p.Position.y, p.Position.z));
                                        // Project returns the closest point on the face and its
                                        // distance, or null when the port does not project onto
                                        // the face, in which case the face is skipped for that
                                        // port.
                                        IntersectionResult ir = f.Project(pos);
                                        if (ir != null && ir.Distance < HelperClasses.LINKo7GV.dTol)
                                        {
                                            planarFaces.Add(pf);
                                        }
                                    }
                                }
                            } 
                        }
                    }
                }
            }
            return planarFaces;
        }

        /// <summary>
        /// Its result decides whether CreateNewType goes on to set the category, parameters and
        /// connectors.
        /// </summary>
        private bool GenerateGeometry()
        {
            bool status = false;
            status = CreateDirectShape();
            return status;
        }

    }
}
