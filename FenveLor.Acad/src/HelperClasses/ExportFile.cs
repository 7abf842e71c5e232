/*
 * Builds a list of export records from AutoCAD and Plant 3D entities. Each record gets a geometry
 * object in `_Curve`, plus colour, layer, a drawing-based id and a timestamp. The caller sets a
 * transaction first, then passes each entity to AddedAcadEntity. When that returns false,
 * AddEntityPlant picks a builder by `_ExportedEntityType`. Builders pull solid data through
 * GeneralUtils.ProcessSolidEntity, gather ports through SetPorts or SetEquipmentPorts, and finish
 * in Append, which adds the record to `_AllExportEntity`. Ports are indexed against a registry
 * kept for the life of the instance, so parts whose ports meet share an index. Most builder calls
 * in AddEntityPlant are wrapped so a failing entity is skipped instead of ending the run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PartsRepository;
using FenveLor;
using FenveLor.Models;
using Part = Autodesk.ProcessPower.PnP3dObjects.Part;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Holds two pieces of state that grow with every entity added: `_AllExportEntity`, the output
    /// in call order, and `_PortDataCol`, the port registry. Use one instance for one export so
    /// port indexes stay consistent across all parts.
    /// </summary>
    [Serializable]
    public class ExportFile
    {
        /// <summary>
        /// Stays null until SetTransaction is called. Append uses it only to resolve ByLayer
        /// colours, so without it records keep their default colour values.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private Transaction _acTrans;
        public bool MixedMode { get; set; }
        public string Tesselate { get; set; } = "";
        /// <summary>
        /// Captured once when the instance is built. The builders that need the unit multiplier
        /// read it again into a local of the same name.
        /// </summary>
        public double Units = LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
        /// <summary>
        /// GetDiameter multiplies sizes whose unit string is "mm" by this factor.
        /// </summary>
        private double ADVSfact = 0.00328084;
        public string IncludeColor = "";
        public string AcadFile = "";
        public string ProtoclID = "";
        public string _time = "";
        public string FileType = "ACAD";
        /// <summary>
        /// Only Append adds to this list. An entity whose builder returns early or throws never
        /// reaches it.
        /// </summary>
        public List<ExportEntity> _AllExportEntity = new List<ExportEntity>();
        /// <summary>
        /// Distance under which two port positions count as the same port in SetPortIndex. It is
        /// measured after GetTransformedPoint, in export coordinates.
        /// </summary>
        private double _PortTol = 0.01;
        /// <summary>
        /// Registry of distinct port positions seen so far across every entity. The positions in it
        /// decide the indexes handed out by SetPortIndex.
        /// </summary>
        private List<PortData> _PortDataCol = new List<PortData>();

        public ExportFile()
        {
        }

        /// <summary>
        /// Call this before adding entities so Append can open layer records; the transaction must
        /// still be open while they are added.
        /// </summary>
        public void SetTransaction(Transaction acTrans)
        {
            _acTrans = acTrans;
        }

        /// <summary>
        /// Needs `ent._Curve` already set, since it writes the id and time onto it. The id is the
        /// drawing file name without extension, a dash and the handle, e.g. "Area1" and handle 2A3F
        /// give "Area1-2A3F". Time is the current local time as text.
        /// </summary>
        private void Append(ExportEntity ent, Entity acEnt)
        {
            Color cl = acEnt.Color;
            string fileName = Path.GetFileNameWithoutExtension(acEnt.Database.OriginalFileName);
            ent._Curve.UId = fileName + "-" + acEnt.Handle.ToString();
            ent._Curve.Time = DateTime.Now.ToString();
            Color col = acEnt.Color;
            // With no transaction, or no colour, the record's RGB values stay as the record's
            // defaults.
            if (col != null && _acTrans != null)
            {
                // ByLayer colours come from the layer record, opened with force-open on locked
                // layers. Any failure here leaves RGB unset and the entity is still appended.
                // Other colour methods read ColorValue of the entity's own colour.
                if (col.ColorMethod == ColorMethod.ByLayer)
                {
                    try
                    {
                        ObjectId layerId = acEnt.LayerId;
                        LayerTableRecord layerTableRecord = (LayerTableRecord)_acTrans.GetObject(layerId, OpenMode.ForRead, false, true);
                        Color c = layerTableRecord.Color;
                        ent._Curve.Red = c.ColorValue.R;
                        ent._Curve.Green = c.ColorValue.G;
                        ent._Curve.Blue = c.ColorValue.B;
                    }
                    catch { }
                }
                else
                {
                    ent._Curve.Red = col.ColorValue.R;
                    ent._Curve.Green = col.ColorValue.G;
                    ent._Curve.Blue = col.ColorValue.B;
                }
            }
            // The layer name is copied whatever happened with the colour.
            ent.Level = acEnt.Layer;
            _AllExportEntity.Add(ent);
        }

        /// <summary>
        /// Walks the part's size property names and returns the value of the first name that
        /// matches exactly (case-sensitive) and has a non-null value. Gives "" when there are no
        /// size properties, the name is absent or its value is null.
        /// </summary>
        private string GetProp(string sn, Part part)
        {
            PartSizeProperties partSizeProperties = part.PartSizeProperties;
            if (partSizeProperties != null)
            {
                foreach (string name in partSizeProperties.PropNames)
                {
                    object oVal = partSizeProperties.PropValue(name);
                    if (oVal != null)
                    {
                        string val = partSizeProperties.PropValue(name).ToString();
                        if (name.Equals(sn))
                        {
                            return oVal.ToString();
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Same lookup as the Part overload but takes the property set directly. There is no null
        /// test on it, so the caller must supply one; SetEquipmentPorts calls it inside a try
        /// block.
        /// </summary>
        private string GetProp(string sn, PartSizeProperties prop)
        {
            foreach (string name in prop.PropNames)
            {
                object oVal = prop.PropValue(name);
                if (oVal != null)
                {
                    string val = prop.PropValue(name).ToString();
                    if (name.Equals(sn))
                    {
                        return oVal.ToString();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Properties are "key=value" strings. An entry is used only when splitting on '=' gives
        /// exactly two parts and the key matches case-sensitively, e.g. "COG X=12.5" gives "12.5"
        /// while "A=b=c" is passed over. A missing key gives "".
        /// </summary>
        private string GetValFromProp(string key, ExportEntity ent)
        {
            foreach (string prop in ent.Properties)
            {
                string[] arr = prop.Split(new char[] { '=' });
                if (arr.Length == 2 && key.Equals(arr[0]))
                {
                    return arr[1];
                }
            }
            return "";
        }

        /// <summary>
        /// Unit strings are compared exactly. "mm" is scaled by ADVSfact. "in" is multiplied by
        /// 1/12 whatever REVUnits is set to, e.g. 6 in gives 0.5. Any other unit string returns the
        /// value unchanged.
        /// </summary>
        private double GetDiameter(string units, double dia)
        {
            if (units.Equals("mm"))
            {
                dia = dia * ADVSfact;
            }
            else if (units.Equals("in"))
            {
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                {
                    dia = dia * (1f / 12f);
                }
                else
                {
                    dia = dia * (1f / 12f);
                }
            }
            return dia;
        }

        /// <summary>
        /// Works only on a Pipe; any other entity fails at the first property access and
        /// AddEntityPlant drops it. A positive diameter, or no solid data, yields a CEPipe record
        /// with both end points moved into export coordinates. A zero or negative diameter with
        /// solid data yields a plain solid record instead.
        /// </summary>
        private void AddPipe(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            Autodesk.ProcessPower.PnP3dObjects.Pipe pipe = acEnt as Autodesk.ProcessPower.PnP3dObjects.Pipe;
            NominalDiameter dia = pipe.PartSizeProperties.NominalDiameter;
            Point3d ptStart = GeneralUtils.GetTransformedPoint(pipe.StartPoint);
            Point3d ptEnd = GeneralUtils.GetTransformedPoint(pipe.EndPoint);
            double diameter = GetDiameter(dia.Units, dia.Value);
            // A zero or negative value, for example a part with no nominal size set, takes the
            // solid path below.
            if (diameter > 0)
            {
                // For metric pipe in a millimetre target, the actual outer diameter is used rather
                // than the nominal size. It is divided by 25.4 into inches and then converted from
                // inches.
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter
                    && dia.EUnits == Autodesk.ProcessPower.PartsRepository.Units.Metric)
                {
                    diameter = pipe.OuterDiameter;
                    diameter = diameter / 25.4;
                    // For example, an outer diameter of 114.3 becomes 4.5 here and then 0.375
                    // after GetDiameter.
                    diameter = GetDiameter("in", diameter);
                }
            }
            else
            {
                // The solid is appended in place of the pipe, and the pipe record below is not
                // written.
                List<List<StringCollection>> _PartSolid01 = new List<List<StringCollection>>();
                // The class name "Solid" is what ProcessSolidEntity receives for this fallback.
                // Its output list stays empty when the part gives no solid, and the pipe record is
                // then written with the non-positive diameter.
                GeneralUtils.ProcessSolidEntity(id, "Solid", _PartSolid01, ent);
                if (_PartSolid01.Count > 0)
                {
                    ent._Curve = new CESolid3D(_PartSolid01, LINKo7PLANTGV.m_Centroid);
                    ent._Curve.Tesselate = ent.IsMesh;
                    Append(ent, acEnt);
                    return;
                }
            }
            // Each end port is also entered in the shared registry. A pipe and the fitting it
            // meets therefore get the same port index when their ends lie within `_PortTol`.
            List<PortData> portDataList = new List<PortData>();
            SetPorts(pipe, dia, ref portDataList);
            // Reached with a usable diameter, or when the part gave no solid.
            ent._Curve = new CEPipe(ptStart, ptEnd, diameter, portDataList);
            // These three defaults apply only where the record is still empty. Type becomes
            // "<NominalDiameter> <NominalUnit>", e.g. "6 in", or just " " when both properties are
            // missing.
            if (ent.DisplayName.Length == 0)
            {
                ent.DisplayName = pipe.PartSizeProperties.Type;
            }
            if (ent.Description.Length == 0)
            {
                ent.Description = GetProp("PartSizeLongDesc", pipe);
            }
            if (ent.Type.Length == 0)
            {
                ent.Type = GetProp("NominalDiameter", pipe) + " " + GetProp("NominalUnit", pipe);
            }
            // When tessellation is wanted, solid data read under the inline-asset class is
            // attached to the pipe record's `_objData5`, and the record is flagged to tessellate.
            if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
            {
                List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
                GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dPipeInlineAsset", _PartSolid, ent);
                ent._Curve.Tesselate = true;
                (ent._Curve as CEPipe)._objData5 = _PartSolid;
            }
            // The tag is read only when its name is among the property names. The loop stops at
            // the first match, and a null value leaves LineNumberTag as it was.
            if (pipe.PartSizeProperties != null)
            {
                foreach (string name in pipe.PartSizeProperties.PropNames)
                {
                    if (name.Equals("LineNumberTag"))
                    {
                        if (pipe.PartSizeProperties.PropValue("LineNumberTag") != null)
                        {
                            ent.LineNumberTag = pipe.PartSizeProperties.PropValue("LineNumberTag").ToString();
                        }
                        break;
                    }
                }
            }
            // Pipes get the fixed class "Pipe", while fittings and equipment take their part type.
            ent.PnPClass = "Pipe";
            Append(ent, acEnt);
        }

        /// <summary>
        /// Linear search of the registry; the first stored position within `_PortTol` of `ptp`
        /// gives its index. Otherwise the port is appended and `pd` gets the new registry count, so
        /// indexes run 1, 2, 3 in order of first sighting. For example, a pipe end at (0,0,0) gets
        /// 1, and a fitting port at (0,0,0.005) later reuses 1.
        /// </summary>
        private void SetPortIndex(ref PortData pd, Point3d ptp)
        {
            for (int i = 0; i < _PortDataCol.Count; i++)
            {
                Point3d pt = new Point3d();
                pt = new Point3d(_PortDataCol[i].Position.x,
                                 _PortDataCol[i].Position.y,
                                 _PortDataCol[i].Position.z);
                if (pt.DistanceTo(ptp) < _PortTol)
                {
                    pd.Index = _PortDataCol[i].Index;
                    return;
                }
            }
            _PortDataCol.Add(pd);
            pd.Index = _PortDataCol.Count;
        }

        /// <summary>
        /// Uses static ports only, and every port takes the diameter of the nominal size passed in.
        /// With two or more ports, each is moved into export coordinates and indexed. With exactly
        /// one port on an inline asset, a second point is added along the part's X axis, at a
        /// distance equal to the raw nominal value. For example, a port at (10,0,0) with X axis
        /// (1,0,0) and nominal 4 adds (14,0,0). Zero ports, or one port on any other part, adds
        /// nothing.
        /// </summary>
        private void SetPorts(Part pipe, NominalDiameter dia, ref List<PortData> ports)
        {
            PortCollection prcol = pipe.GetPorts(PortType.Static);
            if (prcol.Count > 1)
            {
                foreach (Port pr in prcol)
                {
                    PortData pd = new PortData();
                    Point3d ptp = GeneralUtils.GetTransformedPoint(pr.Position);
                    pd.Position = new PointXYZ(ptp.X, ptp.Y, ptp.Z);
                    pd.Diameter = GetDiameter(dia.Units, dia.Value);
                    SetPortIndex(ref pd, ptp);
                    ports.Add(pd);
                }
            }
            else if (prcol.Count == 1 && pipe is PipeInlineAsset)
            {
                Port pr = prcol[0];
                PortData pd = new PortData();
                Point3d ptp = GeneralUtils.GetTransformedPoint(pr.Position);
                pd.Position = new PointXYZ(ptp.X, ptp.Y, ptp.Z);
                pd.Diameter = GetDiameter(dia.Units, dia.Value);
                SetPortIndex(ref pd, ptp);
                ports.Add(pd);

                Vector3d xVec = (pipe as PipeInlineAsset).XAxis * dia.Value;
                Point3d xPt = ptp + xVec;
                pd = new PortData();
                pd.Position = new PointXYZ(xPt.X, xPt.Y, xPt.Z);
                pd.Diameter = GetDiameter(dia.Units, dia.Value);
                SetPortIndex(ref pd, xPt);
                ports.Add(pd);
            }
        }
        /// <summary>
        /// Reads ports from the equipment's subparts, and only when there are more than one; a
        /// single subpart yields no ports. Port subparts use their own position. Nozzle subparts
        /// use their "Position X/Y/Z" size properties. Every port gets the diameter from the
        /// equipment's nominal size passed in.
        /// </summary>
        private void SetEquipmentPorts(Equipment equip, NominalDiameter dia, ref List<PortData> ports)
        {
            NozzleSubPartCollection subparts = equip.AllSubParts;
            if (subparts.Count > 1)
            {
                foreach (var subpart in subparts)
                {
                    if (subpart is Port)
                    {
                        Autodesk.ProcessPower.PnP3dObjects.Port pr = subpart as Autodesk.ProcessPower.PnP3dObjects.Port;
                        PortData pd = new PortData();
                        Point3d ptp = GeneralUtils.GetTransformedPoint(pr.Position);
                        pd.Position = new PointXYZ(ptp.X, ptp.Y, ptp.Z);
                        pd.Diameter = GetDiameter(dia.Units, dia.Value);
                        SetPortIndex(ref pd, ptp);
                        ports.Add(pd);
                    }
                    else if (subpart is NozzleSubPart)
                    {
                        Autodesk.ProcessPower.PnP3dObjects.PartSizeProperties ppr = (subpart as SubPart).PartSizeProperties;
                        try
                        {
                            NominalDiameter dia1 = ppr.NominalDiameter;
                            PortData pd = new PortData();

                            string sX = GetProp("Position X", ppr);
                            string sY = GetProp("Position Y", ppr);
                            string sZ = GetProp("Position Z", ppr);
                            double x = 0;
                            double y = 0;
                            double z = 0;
                            // A missing or unreadable coordinate stays 0, so GetProp's "" for an
                            // absent property places the nozzle at that axis origin. Parsing
                            // follows the current culture.
                            double.TryParse(sX, out x);
                            double.TryParse(sY, out y);
                            double.TryParse(sZ, out z);
                            Point3d ptp = GeneralUtils.GetTransformedPoint(new Point3d(x, y, z));
                            pd.Position = new PointXYZ(ptp.X, ptp.Y, ptp.Z);
                            pd.Diameter = GetDiameter(dia.Units, dia.Value);
                            SetPortIndex(ref pd, ptp);
                            ports.Add(pd);
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// The whole body is guarded, so any failure leaves the fitting out of the export without
        /// reaching AddEntityPlant's own catch. The record combines position, ports, solid data, an
        /// orientation frame, the diameter and the spec part definition.
        /// </summary>
        private void AddFitting(Entity acEnt, ExportEntity ent, ObjectId id, System.Collections.Specialized.StringCollection allspecs)
        {
            try
            {
                double Units = LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
                PipeInlineAsset pipeInlineAsset = acEnt as PipeInlineAsset;
                Autodesk.AutoCAD.Geometry.Point3d ptpos = GeneralUtils.GetTransformedPoint(pipeInlineAsset.Position);
                NominalDiameter dia = pipeInlineAsset.PartSizeProperties.NominalDiameter;
                // A missing nominal size falls back to the record's Type read as a plain number,
                // e.g. "4" gives 4. Text like "4 in" throws, is caught, and the value stays as it
                // was.
                if (dia.Value <= 0)
                {
                    string td = ent.Type;
                    try
                    {
                        if (td.Length > 0)
                        {
                            dia.Value = Convert.ToDouble(td);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                double diameter = GetDiameter(dia.Units, dia.Value);
                // These two name/value pairs are the filter given to the spec query below: the
                // long description and the nominal size text.
                System.Collections.Specialized.StringCollection PropNames = new System.Collections.Specialized.StringCollection();
                System.Collections.Specialized.StringCollection PropValues = new System.Collections.Specialized.StringCollection();
                PropNames.Add("PartSizeLongDesc");
                PropValues.Add(GetProp("PartSizeLongDesc", pipeInlineAsset));
                PropNames.Add("NominalDiameter");
                PropValues.Add(dia.ToString());
                SpecManager hsm = SpecManager.GetSpecManager();
                string specname = GetProp("Spec", pipeInlineAsset);
                bool found = false;
                // The part's spec must appear in `allspecs`, compared case-insensitively under the
                // current culture. An empty `allspecs` means no spec part is looked up.
                foreach (string sn in allspecs)
                {
                    if (specname.Equals(sn, StringComparison.CurrentCultureIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
                string spParts = "";
                // The spec is queried only when it is listed and not blank, the part type is not
                // blank and the spec has that type. The reader loop keeps the Definition of the
                // last part returned, so with several matches the last one wins; none leaves "".
                // Spec errors are swallowed.
                if (found == true && specname.Trim().Length > 0)
                {
                    string pp = GetProp("PathAngle", pipeInlineAsset);
                    string cr = GetProp("CurveRadius", pipeInlineAsset);
                    if (pipeInlineAsset.PartSizeProperties.Type.Trim().Length > 0)
                    {
                        try
                        {
                            if (hsm.HasType(specname, pipeInlineAsset.PartSizeProperties.Type))
                            {
                                SpecPartReader spr = hsm.SelectParts(specname, pipeInlineAsset.PartSizeProperties.Type, PropNames, PropValues);
                                while (spr.Next())
                                {
                                    spParts = (spr.Current as PartSizeProperties).Definition;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                // The frame given to the record is X, then Z × X as the second axis, then Z, taken
                // from the part without the export transform.
                Vector3d xaxis = pipeInlineAsset.XAxis;
                Vector3d zaxis = pipeInlineAsset.ZAxis;
                List<List<StringCollection>> _PartSolid01 = new List<List<StringCollection>>();
                GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dPipeInlineAsset", _PartSolid01, ent);
                List<PortData> ports = new List<PortData>();
                SetPorts(pipeInlineAsset, dia, ref ports);
                ent._Curve = new CEPipeFitting(ptpos, ports, _PartSolid01, xaxis, zaxis.CrossProduct(xaxis), zaxis, diameter, spParts);
                if (ent.DisplayName.Length == 0)
                {
                    ent.DisplayName = pipeInlineAsset.PartSizeProperties.Type;
                }
                if (ent.Description.Length == 0)
                {
                    ent.Description = GetProp("PartSizeLongDesc", pipeInlineAsset);
                }
                if (ent.Type.Length == 0)
                {
                    ent.Type = GetProp("NominalDiameter", pipeInlineAsset) + " " + GetProp("NominalUnit", pipeInlineAsset);
                }
                // Plant properties are applied only when the description is still empty after the
                // long-description default above.
                if (ent.Description.Length == 0)
                {
                    GeneralUtils.SetPlantProperties(ref ent, pipeInlineAsset);
                }
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    ent._Curve.Tesselate = true;
                }
                ent.PnPClass = pipeInlineAsset.PartSizeProperties.Type;
                if (pipeInlineAsset.PartSizeProperties != null)
                {
                    foreach (string name in pipeInlineAsset.PartSizeProperties.PropNames)
                    {
                        if (name.Equals("LineNumberTag"))
                        {
                            if (pipeInlineAsset.PartSizeProperties.PropValue("LineNumberTag") != null)
                            {
                                ent.LineNumberTag = pipeInlineAsset.PartSizeProperties.PropValue("LineNumberTag").ToString();
                            }
                            break;
                        }
                    }
                }
                Append(ent, acEnt);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A support is written only when it yields solid data; with none, nothing is set or
        /// appended. Its ports come from SetPorts with the support's nominal size.
        /// </summary>
        private void AddSupport(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dSupport", _PartSolid, ent);
            if (_PartSolid.Count > 0)
            {
                Support support = acEnt as Support;
                NominalDiameter dia = support.PartSizeProperties.NominalDiameter;
                ent._ExportedEntityType = ExportedEntityType.PipeSupport;
                Autodesk.AutoCAD.Geometry.Point3d ptpos = GeneralUtils.GetTransformedPoint(support.Position);
                List<PortData> ports = new List<PortData>();
                SetPorts(support, dia, ref ports);
                ent._Curve = new CEPipeSupport(ptpos, _PartSolid, ports);
                if (ent.Description.Length == 0)
                {
                    GeneralUtils.SetPlantProperties(ref ent, support);
                }
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    ent._Curve.Tesselate = true;
                }
                // Same object as `support` above, cast again. The null test only guards the line
                // number tag lookup.
                Support sp = acEnt as Support;
                if (sp != null)
                {
                    if (sp.PartSizeProperties != null)
                    {
                        foreach (string name in sp.PartSizeProperties.PropNames)
                        {
                            if (name.Equals("LineNumberTag"))
                            {
                                if (sp.PartSizeProperties.PropValue("LineNumberTag") != null)
                                {
                                    ent.LineNumberTag = sp.PartSizeProperties.PropValue("LineNumberTag").ToString();
                                }
                                break;
                            }
                        }
                    }
                }
                Append(ent, acEnt);
            }
        }

        /// <summary>
        /// Only curve entities are handled; anything else is ignored silently. End points are moved
        /// by the block transform when the member sits in a block. Unlike pipes, they do not go
        /// through GetTransformedPoint. The record is appended only when solid data is found.
        /// </summary>
        private void AddStructuralMember(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            if (acEnt is Autodesk.AutoCAD.DatabaseServices.Curve)
            {
                Autodesk.AutoCAD.DatabaseServices.Curve curve3d = acEnt as Autodesk.AutoCAD.DatabaseServices.Curve;
                Autodesk.AutoCAD.Geometry.Point3d st = curve3d.StartPoint;
                Autodesk.AutoCAD.Geometry.Point3d ed = curve3d.EndPoint;
                if (ent.IsBlock)
                {
                    st = st.TransformBy(ent.Mat);
                    ed = ed.TransformBy(ent.Mat);
                }

                ent._Curve = new CEStructuralMember(st, ed, ent.Type, _PartSolid);

                // Members whose ends differ in Z by more than 0.1 count as columns. For example,
                // (0,0,0)-(0,0,3) is a column, while (0,0,3)-(5,0,3.05) is a beam.
                if (Math.Abs(st.Z - ed.Z) > 0.1)
                {
                    ent.DisplayName = "Structural Column";
                }
                else
                {
                    ent.DisplayName = "Structural Beam";
                }
                ent.Description = "Structure Member";
                GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dStructureMember", _PartSolid, ent);
                if (_PartSolid.Count > 0)
                {
                    // Once solid data exists, the collected properties are dropped from the
                    // record.
                    ent.Properties.Clear();
                    if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                    {
                        ent._Curve.Tesselate = true;
                    }
                    Append(ent, acEnt);
                }
            }
        }

        private void AddFooting(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dStructureAnchorage", _PartSolid, ent);
            if (_PartSolid.Count > 0)
            {
                string sX = GetValFromProp("COG X", ent);
                string sY = GetValFromProp("COG Y", ent);
                string sZ = GetValFromProp("COG Z", ent);
                string sTOS = GetValFromProp("TOS", ent);
                string sBOS = GetValFromProp("BOS", ent);
                ent.Properties.Clear();
                Point3d pos = GeneralUtils.GetTransformedPoint(new Point3d(
                    Convert.ToDouble(sX),
                    Convert.ToDouble(sY),
                    Convert.ToDouble(sTOS)));
                ent._Curve = new CEFooting(ent.Description, pos, _PartSolid);
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    ent._Curve.Tesselate = true;
                }
                Append(ent, acEnt);
            }
        }

        /// <summary>
        /// Maps the DXF class name to a display name and the class name given to
        /// ProcessSolidEntity. Unknown DXF names keep the DXF name as class and an empty display
        /// name. The record is built either way but appended only when solid data exists.
        /// </summary>
        private void AddSteelEntity(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            string elementType = "";
            string l_PnPClass = id.ObjectClass.DxfName;
            if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTURELADDER"))
            {
                elementType = "Ladder";
                l_PnPClass = "AcPpDb3dStructureLadder";
            }
            else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTURERAILING"))
            {
                elementType = "Railing";
                l_PnPClass = "AcPpDb3dStructureRailing";
            }
            else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREGRATING"))
            {
                elementType = "Grating";
                l_PnPClass = "AcPpDb3dStructureGrating";
            }
            else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREGRID"))
            {
                elementType = "Grid";
                l_PnPClass = "ACPPSTRUCTUREGRID";
            }
            else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTUREPLATE"))
            {
                elementType = "Plate";
                l_PnPClass = "AcPpDb3dStructurePlate";
            }
            else if (id.ObjectClass.DxfName.Equals("ACPPSTRUCTURESTAIR"))
            {
                elementType = "Stair";
                l_PnPClass = "AcPpDb3dStructureStair";
            }

            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            GeneralUtils.ProcessSolidEntity(id, l_PnPClass, _PartSolid, ent);

            // The position is the centre of the extents box, e.g. min (0,0,0) and max (4,2,6) give
            // (2,1,3), then moved into export coordinates.
            Extents3d ext = acEnt.GeometricExtents;
            Point3d pt = GeneralUtils.GetTransformedPoint(new LineSegment3d(ext.MinPoint, ext.MaxPoint).MidPoint);

            ent._Curve = new CEPlntSteelEntity(_PartSolid, pt);
            ent.DisplayName = elementType;
            if (_PartSolid.Count > 0)
            {
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    ent._Curve.Tesselate = true;
                }
                Append(ent, acEnt);
            }
        }

        /// <summary>
        /// Unlike AddSteelEntity, a plate is appended even when no solid data came back.
        /// </summary>
        private void AddPlate(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dStructurePlate", _PartSolid, ent);

            Extents3d ext = acEnt.GeometricExtents;
            Point3d pt = GeneralUtils.GetTransformedPoint(new LineSegment3d(ext.MinPoint, ext.MaxPoint).MidPoint);

            ent._Curve = new CEPlntSteelEntity(_PartSolid, pt);
            ent.DisplayName = "Plate";
            // The old description must be copied into Type before it is replaced with the fixed
            // text.
            ent.Type = ent.Description;
            ent.Description = "Structural Plate";
            ent.Properties.Clear();

            if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
            {
                ent._Curve.Tesselate = true;
            }
            Append(ent, acEnt);
        }

        /// <summary>
        /// The display name gets an "Equipment " prefix unless it already contains that word, e.g.
        /// "Pump" becomes "Equipment Pump". The prefix is applied even when no solid data follows
        /// and nothing is appended.
        /// </summary>
        private void AddEquipment(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            double Units = LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
            if (!ent.DisplayName.Contains("Equipment"))
            {
                ent.DisplayName = "Equipment " + ent.DisplayName;
            }
            Equipment equip = acEnt as Equipment;
            Point3d cog = equip.CenterOfGravity;
            double elevation = equip.Rotation;
            PortCollection pc = equip.GetPorts(PortType.All);
            ent._ExportedEntityType = ExportedEntityType.Equipment;
            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dEquipment", _PartSolid, ent);
            if (_PartSolid.Count > 0)
            {
                NominalDiameter dia = equip.PartSizeProperties.NominalDiameter;
                List<PortData> ports = new List<PortData>();
                SetEquipmentPorts(equip, dia, ref ports);
                // The frame is X, Z × X and Z from the equipment. The Rotation value read above is
                // passed as the last argument.
                ent._Curve = new CEEquipment(GeneralUtils.GetTransformedPoint(equip.Position), ports, _PartSolid, equip.XAxis, equip.ZAxis.CrossProduct(equip.XAxis), equip.ZAxis, elevation);
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    ent._Curve.Tesselate = true;
                }
                string desc = GetProp("PartSizeLongDesc", equip);
                // The long description replaces the record's description only when it is
                // non-empty.
                if (desc.Length > 0)
                {
                    ent.Description = desc;
                }
                if (equip.PartSizeProperties != null)
                {
                    foreach (string name in equip.PartSizeProperties.PropNames)
                    {
                        if (name.Equals("LineNumberTag"))
                        {
                            if (equip.PartSizeProperties.PropValue("LineNumberTag") != null)
                            {
                                ent.LineNumberTag = equip.PartSizeProperties.PropValue("LineNumberTag").ToString();
                            }
                            break;
                        }
                    }
                }
                ent.PnPClass = equip.PartSizeProperties.Type;
                Append(ent, acEnt);
            }
        }

        /// <summary>
        /// Written only when solid data exists. Its diameter, unlike that of pipes and fittings, is
        /// also multiplied by the unit multiplier. Its tessellate flag follows IsMesh alone, not
        /// the global tessellate-only switch.
        /// </summary>
        private void AddConnector(Entity acEnt, ExportEntity ent, ObjectId id)
        {
            List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
            GeneralUtils.ProcessSolidEntity(id, "AcPpDb3dConnector", _PartSolid, ent);
            if (_PartSolid.Count > 0)
            {
                double Units = LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
                Connector connector = acEnt as Connector;
                NominalDiameter dia = connector.PartSizeProperties.NominalDiameter;
                List<PortData> ports = new List<PortData>();
                SetPorts(connector, dia, ref ports);
                Autodesk.AutoCAD.Geometry.Point3d pos = GeneralUtils.GetTransformedPoint(connector.Position);
                double diameter = GetDiameter(dia.Units, dia.Value) * Units;
                ent._Curve = new CEConnector(pos, diameter, _PartSolid, ports);
                ent._Curve.Tesselate = ent.IsMesh;
                ent.DisplayName = "Connector";
                ent.Description = GetProp("JointType", connector);
                Append(ent, acEnt);
            }
        }

        // Point in the exported frame: block contents go through their insert's transform, then
        // the move to origin is applied when it is on.
        private Point3d ToExportPoint(Point3d pt, ExportEntity ent)
        {
            return GeneralUtils.GetTransformedPoint(pt.TransformBy(ent.Mat));
        }

        private VectorXYZ ToExportNormal(Vector3d v, ExportEntity ent)
        {
            Vector3d n = v.TransformBy(ent.Mat).GetNormal();
            return new VectorXYZ(LK7.ToDoubleVec(n.X), LK7.ToDoubleVec(n.Y), LK7.ToDoubleVec(n.Z));
        }

        /// <summary>
        /// The exporter's half for plain AutoCAD entities: lines, arcs, circles, ellipses and texts
        /// become their curve records, and solids, blocks, regions, surfaces, meshes, faces and
        /// polylines are exploded to solid data (the file has no polyline record). Returns false for
        /// anything else (Plant 3D and P&amp;ID objects), which the caller then sends through
        /// AddEntityPlant.
        /// </summary>
        public bool AddedAcadEntity(Entity acEnt, ExportEntity ent)
        {
            // Plant and structural objects return false so the caller hands them to
            // AddEntityPlant.
            if (ent.IsPlant3d || ent.IsStructural) return false;
            // With "Include AutoCAD entities" off, the entity is taken as handled and not written.
            if (!LINKo7PLANTGV._bIncludeAcadEntities) return true;
            switch (ent._ExportedEntityType)
            {
                case ExportedEntityType.Line:
                    {
                        Line ln = acEnt as Line;
                        if (ln == null) return false;
                        List<CELine> lines = new List<CELine>();
                        GeneralUtils.GetLine(ToExportPoint(ln.StartPoint, ent), ToExportPoint(ln.EndPoint, ent), ln.Normal, ref lines, "", "", 0, 0, 0);
                        // A zero-length line gives no record and is left out.
                        if (lines.Count > 0)
                        {
                            ent._Curve = lines[0];
                            Append(ent, acEnt);
                        }
                        return true;
                    }
                case ExportedEntityType.Arc:
                    {
                        Arc arc = acEnt as Arc;
                        if (arc == null) return false;
                        List<CEArc> arcs = new List<CEArc>();
                        // The middle point sits at the average parameter; for an arc from 0 to π/2
                        // that is π/4. Start, end and middle go to GetArc as three points on the
                        // arc. The first arc it returns is used without a count check.
                        Point3d mid = arc.GetPointAtParameter((arc.StartParam + arc.EndParam) * 0.5);
                        GeneralUtils.GetArc(ToExportPoint(arc.StartPoint, ent), ToExportPoint(arc.EndPoint, ent), ToExportPoint(mid, ent), arc.Normal.TransformBy(ent.Mat), ref arcs, "", "", 0, 0, 0);
                        ent._Curve = arcs[0];
                        ent._Curve.Position = arcs[0].Pt3;
                        Append(ent, acEnt);
                        return true;
                    }
                case ExportedEntityType.Circle:
                    {
                        Circle cir = acEnt as Circle;
                        if (cir == null) return false;
                        ent._Curve = new CECircle(ToExportPoint(cir.Center, ent), cir.Radius);
                        ent._Curve.Normal = ToExportNormal(cir.Normal, ent);
                        Append(ent, acEnt);
                        return true;
                    }
                case ExportedEntityType.Ellipse:
                    {
                        Ellipse el = acEnt as Ellipse;
                        if (el == null) return false;
                        // Both axes take the block transform, and their transformed lengths are
                        // passed as the two semi-axis sizes.
                        Vector3d major = el.MajorAxis.TransformBy(ent.Mat);
                        Vector3d minor = el.MinorAxis.TransformBy(ent.Mat);
                        ent._Curve = new CEEllipse(ToExportPoint(el.Center, ent), major, minor, major.Length, minor.Length);
                        ent._Curve.Normal = ToExportNormal(el.Normal, ent);
                        Append(ent, acEnt);
                        return true;
                    }
                case ExportedEntityType.Text:
                    {
                        // DBText uses its Position. MText uses its Location and its Text, the
                        // plain text without formatting codes.
                        if (acEnt is DBText txt)
                        {
                            ent._Curve = new CEText(ToExportPoint(txt.Position, ent), txt.TextString);
                        }
                        else if (acEnt is MText mtxt)
                        {
                            ent._Curve = new CEText(ToExportPoint(mtxt.Location, ent), mtxt.Text);
                        }
                        else
                        {
                            return false;
                        }
                        Append(ent, acEnt);
                        return true;
                    }
                case ExportedEntityType.Solid3D:
                case ExportedEntityType.BlockReference:
                case ExportedEntityType.Region:
                case ExportedEntityType.Surface:
                case ExportedEntityType.SubDMesh:
                case ExportedEntityType.Face:
                case ExportedEntityType.PolyFaceMesh:
                case ExportedEntityType.Polyline:
                    {
                        List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
                        // Returns true even when ProcessSolidEntity yields nothing, so these types
                        // are never passed on to the Plant path. Here the tessellate flag combines
                        // the global switch with IsMesh.
                        if (GeneralUtils.ProcessSolidEntity(acEnt.ObjectId, ent.PnPClass, _PartSolid, ent))
                        {
                            ent._Curve = new CESolid3D(_PartSolid, LINKo7PLANTGV.m_Centroid);
                            ent._Curve.Tesselate = LINKo7PLANTGV._bTesselateOnly || ent.IsMesh;
                            Append(ent, acEnt);
                        }
                        return true;
                    }
            }
            // Any other entity type falls through to the Plant path.
            return false;
        }

        /// <summary>
        /// Sends each Plant entity type to its builder. Most builders run inside their own try
        /// block, so a failure just leaves that entity out. Several branches only adjust a record
        /// that is already set. The connector branch depends on IncludeConnector.
        /// </summary>
        public void AddEntityPlant(Entity acEnt, ExportEntity ent, System.Collections.Specialized.StringCollection allspecs)
        {
            ObjectId id = acEnt.ObjectId;
            if (ent._ExportedEntityType == ExportedEntityType.Pipe)
            {
                try
                {
                    AddPipe(acEnt, ent, id);
                }
                catch { }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PipeFitting)
            {
                try
                {
                    AddFitting(acEnt, ent, id, allspecs);
                }
                catch { }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PipeSupport)
            {
                try
                {
                    AddSupport(acEnt, ent, id);
                }
                catch { }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
            {
                try
                {
                    AddStructuralMember(acEnt, ent, id);
                }
                catch (Exception ex)
                {
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntFooting)
            {
                try
                {
                    AddFooting(acEnt, ent, id);
                }
                catch (Exception ex)
                {
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntSteelEntity)
            {
                try
                {
                    AddSteelEntity(acEnt, ent, id);
                }
                catch (Exception ex)
                {
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntPlate)
            {
                try
                {
                    AddPlate(acEnt, ent, id);
                }
                catch (Exception ex)
                {
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.Equipment)
            {
                try
                {
                    AddEquipment(acEnt, ent, id);
                }
                catch (Exception ex)
                {
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.Solid3D)
            {
                // Only flags the record already on the entity and appends nothing, so `ent._Curve`
                // must have been set before this call.
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    ent._Curve.Tesselate = true;
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.Connector)
            {
                try
                {
                    // Connectors are skipped entirely unless the include-connector option is set.
                    if (LINKo7PLANTGV.IncludeConnector == true)
                    {
                        AddConnector(acEnt, ent, id);
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.BlockReference)
            {
                if ((LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true) && ent._Curve != null)
                {
                    ent._Curve.Tesselate = true;
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.StructureGrid)
            {
                // First flags any record already present. It is then replaced by a solid record
                // when symbol solid data comes back, and that new record's flag follows IsMesh
                // only.
                if (LINKo7PLANTGV._bTesselateOnly == true || ent.IsMesh == true)
                {
                    if (ent._Curve != null)
                    {
                        ent._Curve.Tesselate = true;
                    }
                }
                List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
                GeneralUtils.ProcessSolidEntity(id, "IsoSphereSymbol", _PartSolid, ent);
                if (_PartSolid.Count > 0)
                {
                    ent._Curve = new CESolid3D(_PartSolid, LINKo7PLANTGV.m_Centroid);
                    ent._Curve.Tesselate = ent.IsMesh;
                    Append(ent, acEnt);
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.IsogenSphereSymbol
                || ent._ExportedEntityType == ExportedEntityType.IsoSphereSymbol
                || ent._ExportedEntityType == ExportedEntityType.StructureStep)
            {
                // Sphere symbols and structure steps all read solid data under the
                // "IsoSphereSymbol" class and are written only when some comes back.
                List<List<StringCollection>> _PartSolid = new List<List<StringCollection>>();
                GeneralUtils.ProcessSolidEntity(id, "IsoSphereSymbol", _PartSolid, ent);
                if (_PartSolid.Count > 0)
                {
                    ent._Curve = new CESolid3D(_PartSolid, LINKo7PLANTGV.m_Centroid);
                    ent._Curve.Tesselate = ent.IsMesh;
                    Append(ent, acEnt);
                }
            }
        }
    }
}
