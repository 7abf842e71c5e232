/*
 * Converts text geometry records into Revit geometry. Each record is a StringCollection whose
 * first entry names a shape, and coordinates arrive as comma-separated text parsed with the
 * invariant culture. ProcessOneElement sends each record to a builder by that name. Torus,
 * cylinder, eccentric reducer, sphere, grating, plane, rectangle, half-ellipsoid and half-cylinder
 * solids go into the public pGeomArr, and tessellated records add the builder's geometry objects
 * there too. LINE, CIRCLE and ARC records become model curves whose ids are handed back to the
 * caller. Full tori, spheres and cones are also recorded in customSolids, with cutting circles and
 * area values read from the tail of their records. pGeomArr and customSolids are never cleared by
 * this class, so they accumulate across calls, while pPlaneSolidArr is emptied at the end of each
 * ProcessOneElement call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    public class DirectShapeGenerator
    {
        /// <summary>
        /// Position in a TORUS record where the five-field cutting-circle groups begin. CreateTorus
        /// and AddCuttingPlanes also use it as the count threshold: a record needs more than 11
        /// entries before any group is read.
        /// </summary>
        private int iTorusNum = 12;
        /// <summary>
        /// The constructor divides this by 10, so every extrusion here is 0.0009 feet thick. PLANEV
        /// solids use four times that.
        /// </summary>
        private readonly double _dPlaneExtDepth = 0.009; // 0.009 feet = 2.7432mm
        /// <summary>
        /// Public output list that the builders append to. Nothing in this class clears it, so
        /// geometry from earlier ProcessOneElement calls stays in it.
        /// </summary>
        public List<GeometryObject> pGeomArr = new List<GeometryObject>();
        /// <summary>
        /// Plane solids made by CreateNextSolid during one ProcessOneElement call. That call merges
        /// them into pGeomArr and then clears the list.
        /// </summary>
        private List<Solid> pPlaneSolidArr = new List<Solid>(); 
        private List<Solid> pPlaneVoidArr = new List<Solid>();        

        /// <summary>
        /// One entry per solid passed to AddCuttingPlanes: the solid, its type name, its centre,
        /// two area values and its cutting circles. This happens for full tori, spheres and cones.
        /// </summary>
        public List<CustomSolid> customSolids = new List<CustomSolid>();       
        
        
        private List<StringCollection> str;
        /// <summary>
        /// Document in which CreateCone and CreateSphereAt create sketch planes. Model curves are
        /// instead created in the document reached through LINKo7CurrentGlobalVars.m_UIDocument.
        /// </summary>
        private Document _familyDocument;
        const double _inch = 1.0 / 12.0;
        /// <summary>
        /// One sixteenth of an inch, in feet: (1/12)/16 = 1/192, about 0.0052. SortCurvesContiguous
        /// uses it as the distance within which two curve ends count as joined.
        /// </summary>
        const double _sixteenth = _inch / 16.0;
        
        /// <summary>
        /// Parses one number with the invariant culture, so "2.5" is read with a dot as the decimal
        /// mark whatever the machine locale. TryParse writes 0 to its out argument on failure, so
        /// unparseable text yields 0, not the initial 1.
        /// </summary>
        private double GetDouble(string s)
        {
            double res = 1;
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out res);
            return res;
        }
        /// <summary>
        /// Parses the same way as GetDouble. The callers use it for area values, vector components,
        /// NURBS weights and ellipse parameters.
        /// </summary>
        private double GetDouble1(string s)
        {
            double res = 1;
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out res);
            return res;
        }
        
        /// <summary>
        /// On success pt is replaced. On false it keeps the caller's default, which is why callers
        /// pre-seed XYZ.Zero or XYZ.BasisX. Each component goes through GetDouble, which does not
        /// report failure, so "a,2,3" still returns true with (0,2,3). Only too few fields, or an
        /// exception, give false.
        /// </summary>
        private bool GetPoint(string s, ref XYZ pt)
        {
            try
            {
                string[] spts = s.Split(',');
                // Three or more fields are accepted, and any extras are ignored.
                // ProcessOneTALRINOElement relies on this because it builds strings with a
                // trailing comma.
                if (spts.Length >= 3)
                {
                    var xpt = GetDouble(spts[0]);
                    var ypt = GetDouble(spts[1]);
                    var zpt = GetDouble(spts[2]);
                    pt = new XYZ(xpt, ypt, zpt);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Unlike GetPoint, this method requires exactly three fields. A string with a trailing
        /// comma, such as "1,0,0,", fails and leaves pt at the caller's default.
        /// </summary>
        private bool GetVector(string s, ref XYZ pt)
        {
            try
            {
                string[] spts = s.Split(',');
                if (spts.Length == 3)
                {
                    var xpt = GetDouble1(spts[0]);
                    var ypt = GetDouble1(spts[1]);
                    var zpt = GetDouble1(spts[2]);
                    pt = new XYZ(xpt, ypt, zpt);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Uses int.TryParse without a culture argument, so the current culture applies. On failure
        /// d is left as the caller set it, and callers that ignore the return value therefore keep
        /// their default.
        /// </summary>
        private bool GetInt(string s, ref Int32 d)
        {
            try
            {
                if (int.TryParse(s, out int res))
                {
                    d = res;
                    return true;
                }
                else
                    return false;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Angles are passed straight to CreateRevolvedGeometry and Math.Tan, which both take
        /// radians. Unparseable text yields 0.
        /// </summary>
        private double GetAngle(string s)
        {
            double res = 1;
            double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out res);
            return res;
        }
        
                
        /// <summary>
        /// Reads cutting-circle groups of five entries starting at index, and uses the first four
        /// of each: centre, radius, normal and reference vector. For example, with 17 entries and
        /// index 7, the groups start at 7 and 12, and i = 17 ends the loop. The loop test checks
        /// only i against Count, while the body reads up to i+3.
        /// </summary>
        private void AddDataToCuttingPlanes(StringCollection strtype, ref CustomSolid csolid, int index)
        {
            XYZ pt = XYZ.Zero;
            for (int i = index; i < strtype.Count; i += 5)
            {
                CuttingCircle cc = new CuttingCircle();
                if (GetPoint(strtype[i], ref pt)) { cc.Center = pt; }
                cc.Radius = GetDouble(strtype[i + 1]);
                XYZ vec = XYZ.BasisX;
                if (GetVector(strtype[i + 2], ref vec)) { cc.Normal = vec; }
                XYZ refvec = XYZ.BasisX;
                if (GetVector(strtype[i + 3], ref refvec)) { cc.RefVec = refvec; }
                index += 5;
                // vec starts as BasisX, so a group whose normal fails to parse is still kept, with
                // cc.Normal left unset. Only a parsed normal of zero length drops the group.
                if (!vec.IsZeroLength())
                {
                    csolid.cuttingCircles.Add(cc);
                }
            }
        }

        /// <summary>
        /// Registers a solid in customSolids. The offsets of the cutting circles and of the two
        /// area fields depend on the record type in entry 0. The centre is always taken from entry
        /// 1.
        /// </summary>
        private void AddCuttingPlanes(Solid sol, StringCollection strtype)
        {
            if (strtype.Count < 1) { return; }
            if (sol == null) { return; }
            //      // example - CYLINDER:gtx,gty,gtz,cylinderInnerBottomCenter,cylinderInnerRadius,cylinderInnerLength,Void,circlecenter,circleradius,circlenormal,circlerefvec,...nCircles
            var sType = strtype[0];
            CustomSolid csolid = new CustomSolid();
            XYZ pt = XYZ.Zero;
            csolid.solid = sol;
            csolid.SType = sType;

            // TORUS layout: areas at 9 and 10, cutting circles from 12. The area block needs Count
            // > 10, and the circles need Count > 11.
            if (sType.Equals("TORUS"))
            {
                if (strtype.Count > (iTorusNum - 1))
                {
                    int index = iTorusNum;
                    AddDataToCuttingPlanes(strtype, ref csolid, index);
                }

                if (strtype.Count > 10)
                {
                    csolid.AreaActual = GetDouble1(strtype[9]);
                    csolid.Area = GetDouble1(strtype[10]);
                    if (GetPoint(strtype[1], ref pt)) { csolid.Center = pt; }
                }
            }
            else if (sType.Equals("SPHERE"))
            {

                // SPHERE layout: areas at 4 and 5, cutting circles from 7. The circle check (Count
                // > 6) runs before the area check (Count > 5).
                if (strtype.Count > 6)
                {
                    int index = 7;
                    AddDataToCuttingPlanes(strtype, ref csolid, index);
                }

                if (strtype.Count > 5)
                {
                    csolid.AreaActual = GetDouble1(strtype[4]);
                    csolid.Area = GetDouble1(strtype[5]);
                    if (GetPoint(strtype[1], ref pt)) { csolid.Center = pt; }
                }

            }
            else if (sType.Equals("CYLINDER"))
            {

                // CYLINDER layout: areas at 7 and 8, cutting circles from 10.
                if (strtype.Count > 9)
                {
                    int index = 10;
                    AddDataToCuttingPlanes(strtype, ref csolid, index);
                }

                if (strtype.Count > 8)
                {
                    csolid.AreaActual = GetDouble1(strtype[7]);
                    csolid.Area = GetDouble1(strtype[8]);
                    if (GetPoint(strtype[1], ref pt)) { csolid.Center = pt; }
                }

            }
            else if (sType.Equals("CONE"))
            {

                // CONE layout: areas at 11 and 12, cutting circles from 14.
                if (strtype.Count > 13)
                {
                    int index = 14;
                    AddDataToCuttingPlanes(strtype, ref csolid, index);
                }

                if (strtype.Count > 12)
                {
                    csolid.AreaActual = GetDouble1(strtype[11]);
                    csolid.Area = GetDouble1(strtype[12]);
                    if (GetPoint(strtype[1], ref pt)) { csolid.Center = pt; }
                }

            }
            // The record is appended even when the type matches none of the four names. In that
            // case only solid and SType are set.
            customSolids.Add(csolid);
        }

        /// <summary>
        /// Returns a curve with the same shape that runs the other way. For an arc, the point at
        /// normalized parameter 0.5 keeps the same bulge. Any curve other than a Line or Arc gives
        /// null, which the caller then stores in the list.
        /// </summary>
        private Curve CreateReversedCurve(Curve orig)
        {
            if (orig is Line)
            {
                return Line.CreateBound(orig.GetEndPoint(1), orig.GetEndPoint(0));
            }
            if (orig is Arc)
            {
                return Arc.Create(orig.GetEndPoint(1), orig.GetEndPoint(0), orig.Evaluate(0.5, true));
            }
            return null;
        }

        /// <summary>
        /// Reorders the list in place, greedily, and returns the same list. For each curve i, it
        /// looks for a later curve whose start or end lies within _sixteenth of curve i's end, and
        /// moves that curve to slot i+1, reversing it if its end matched. For example, two half
        /// arcs that both run from P to Q: the second one's end matches Q, so it is replaced by its
        /// reverse (Q to P), and together they form a closed loop P-Q-P.
        /// </summary>
        private List<Curve> SortCurvesContiguous(List<Curve> curves)
        {
            try
            {
                int numcurves = curves.Count;
                for (int i = 0; i < numcurves; i++)
                {
                    Curve curve = curves[i];
                    // A null entry at position i is skipped. A null reached as curves[j] throws,
                    // and the catch below then returns the list as it stands.
                    if (curve == null) { continue; }

                    XYZ endpt = curve.GetEndPoint(1);
                    bool done = (((i + 1) >= numcurves));
                    for (int j = i + 1; j < numcurves; j++)
                    {
                        XYZ startpt = curves[j].GetEndPoint(0);
                        var dist = _sixteenth;
                        // A start-point match is taken first. The matching curve is swapped into
                        // slot i+1 unchanged, and the curve that was there moves to slot j.
                        if (dist > startpt.DistanceTo(endpt))
                        {
                            if ((i + 1) != j)
                            {
                                Curve temp = curves[i + 1];
                                curves[i + 1] = curves[j];
                                curves[j] = temp;
                            }
                            done = true;
                            break;
                        }
                        XYZ endpt1 = curves[j].GetEndPoint(1);
                        // An end-point match means the curve runs backwards relative to the chain,
                        // so its reverse is placed at slot i+1.
                        if (dist > endpt1.DistanceTo(endpt))
                        {
                            if ((i + 1) == j)
                            {
                                curves[i + 1] = CreateReversedCurve(curves[j]);
                            }
                            else
                            {
                                Curve temp = curves[i + 1];
                                curves[i + 1] = CreateReversedCurve(curves[j]);
                                curves[j] = temp;
                            }
                            done = true;
                            break;
                        }
                    }
                }
                return curves;
            }
            catch (Exception e)
            {
                // Any exception leaves the list in whatever partial order was reached, and it is
                // returned as is.
                return curves;
            }
        }

        /// <summary>
        /// Fallback torus builder. It builds the torus about the world origin and then moves it to
        /// center1, using the axes of the pipe fitting. Returns null if the revolve or the
        /// transform fails, or if the minor radius is under 0.005 feet.
        /// </summary>
        private Solid CreateTorus(XYZ center1, CECurve curve, double maj, double min,
            double startAng, double endAngle)
        {
            List<CurveLoop> loopList = new List<CurveLoop>();
            if (min < 0.005) { return null; }

            var m_orig = new XYZ(0, 0, 0);
            // The profile circle lies in the world XZ plane, centred at (maj, 0, 0). Its top and
            // bottom points are at ±min along Z.
            var m_dirY = new XYZ(0, 0, 1);
            var m_dirX = new XYZ(1, 0, 0);
            var m_dirZ = m_dirY.CrossProduct(m_dirX);
            var f1centerDstart = m_orig + m_dirX.Normalize() * maj;
            var inner1 = f1centerDstart + m_dirY.Normalize() * min;
            var inner2 = f1centerDstart - m_dirY.Normalize() * min;
            List<Curve> circleCurves = new List<Curve>();
            // Both halves run from the bottom point to the top point, one through the outer side
            // and one through the inner side. The sort then reverses the second half, so the two
            // join into a closed loop.
            Arc arc1 = Arc.Create(inner2, inner1, f1centerDstart + m_dirX.Normalize() * min);
            circleCurves.Add(arc1);
            Arc arc2 = Arc.Create(inner2, inner1, f1centerDstart - m_dirX.Normalize() * min);
            circleCurves.Add(arc2);
            circleCurves = SortCurvesContiguous(circleCurves);
            var cloop1 = new CurveLoop();
            cloop1.Append(circleCurves[0]);
            cloop1.Append(circleCurves[1]);
            loopList.Add(cloop1);
            Transform trf = Transform.Identity;
            // Revolves about the frame's Z axis, the world Z through the origin, from startAng to
            // endAngle in radians.
            Solid sol = GeometryCreationUtilities.CreateRevolvedGeometry(
            new Frame(m_orig, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ), loopList.ToList(), startAng, endAngle);
            
            if (sol != null)
            {
                // The cast requires curve to be a CEPipeFitting. Its _vecx, negated, becomes the X
                // basis and its _vecy the Y basis. Z is their cross product, so the swept solid's
                // axis is mapped onto that cross product at center1.
                var temp_curve = (CEPipeFitting)curve;
                var trf3 = Transform.Identity;
                
                trf3.Origin = center1;
                trf3.BasisX = new XYZ(temp_curve._vecx.x, temp_curve._vecx.y, temp_curve._vecx.z).Negate();
                trf3.BasisY = new XYZ(temp_curve._vecy.x, temp_curve._vecy.y, temp_curve._vecy.z);
                trf3.BasisZ = trf3.BasisX.CrossProduct(trf3.BasisY);
                
                try
                {
                    return SolidUtils.CreateTransformed(sol, trf3);
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            else
                return null;
        }
                
        /// <summary>
        /// Builds the torus directly in place. The profile circle has radius min and sits at
        /// distance maj from center along Axisperp, in the plane of Axisperp and AxisSym. It is
        /// revolved about AxisSym through center. If the revolve throws, the method falls back to
        /// CreateTorus. Other failures return null.
        /// </summary>
        private Solid CreateFullTorus(XYZ Axisperp,XYZ AxisSym, CECurve curve, XYZ center, double maj, double min, 
            double startAng, double endAngle,List<CuttingCircle>cuttingCircles)
        {
            List<CurveLoop> loopList = new List<CurveLoop>();
            Frame fram = null;
            try
            { 
                if (min < 0.005) { return null; }
                // inner1 is the centre of the profile circle. inner2 and inner3 are its points at
                // ±min along AxisSym, and the arcs bulge out to ±min along Axisperp.
                var inner1 = center + Axisperp.Normalize() * maj;
                XYZ l_vec = AxisSym.CrossProduct(Axisperp);
                var inner2 = inner1 + AxisSym.Normalize() * min;
                var inner3 = inner1 - AxisSym.Normalize() * min;
                List<Curve> circleCurves = new List<Curve>();
                Arc arc1 = Arc.Create(inner3, inner2, inner1 + Axisperp.Normalize() * min);
                circleCurves.Add(arc1);
                Arc arc2 = Arc.Create(inner3, inner2, inner1 - Axisperp.Normalize() * min);
                circleCurves.Add(arc2);
                circleCurves = SortCurvesContiguous(circleCurves);
                var cloop1 = new CurveLoop();
                cloop1.Append(circleCurves[0]);
                cloop1.Append(circleCurves[1]);
                loopList.Add(cloop1);
            
                // With unit, perpendicular Axisperp and AxisSym, the axes (Axisperp, AxisSym ×
                // Axisperp, AxisSym) are right-handed and orthonormal. Z is AxisSym, so the
                // revolution is about the symmetry axis.
                fram = new Frame(center, Axisperp, l_vec, AxisSym);
                if (!fram.IsRightHanded() || !fram.IsOrthonormal())
                {
                    // Second choice when the first frame fails the check: the axes are rotated so
                    // that l_vec becomes the Z axis.
                    fram = new Frame(center, AxisSym, Axisperp, l_vec);
                }
                try
                {
                    return GeometryCreationUtilities.CreateRevolvedGeometry(fram,
                    loopList.ToList(), startAng, endAngle);
                }
                catch (Exception ex)
                {
                    return CreateTorus(center, curve, maj, min, startAng, endAngle);
                }
            }
            catch (Exception e)
            { return null; }
        }

        /// <summary>
        /// Builds a torus from a TORUS record. Entry 1 is the centre, 2 and 3 the start and end
        /// angles, 4 and 5 the major and minor radii, 6 the symmetry axis and 7 the perpendicular
        /// axis. Returns true only when a solid was created and stored.
        /// </summary>
        private bool CreateTorus(CECurve curve, StringCollection singlentdata)
        {
            bool res = false;
            XYZ center1 = XYZ.Zero;
            if (GetPoint(singlentdata[1], ref center1))
            {
                
                double startAng = GetAngle(singlentdata[2]);
                double endAngle = GetAngle(singlentdata[3]);
                double maj = GetDouble(singlentdata[4]);
                double min = GetDouble(singlentdata[5]);
                XYZ AxisSym = XYZ.BasisX;
                List<CuttingCircle> cuttingCircles = new List<CuttingCircle>();

                // Collects cutting circles with the same five-entry grouping as
                // AddDataToCuttingPlanes, but into a local list.
                if (singlentdata.Count > (iTorusNum - 1))
                {
                    int index = iTorusNum;
                    XYZ pt = XYZ.Zero;
                    for (int i = index; i < singlentdata.Count; i += 5)
                    {
                        CuttingCircle cc = new CuttingCircle();
                        if (GetPoint(singlentdata[i], ref pt)) { cc.Center = pt; }
                        cc.Radius = GetDouble(singlentdata[i + 1]);
                        XYZ vec = XYZ.BasisX;
                        if (GetVector(singlentdata[i + 2], ref vec)) { cc.Normal = vec; }
                        XYZ refvec = XYZ.BasisX;
                        if (GetVector(singlentdata[i + 3], ref refvec)) { cc.RefVec = refvec; }
                        index += 5;
                        if (!vec.IsZeroLength())
                        {
                            cuttingCircles.Add(cc);
                        }
                    }
                }

                // The symmetry axis is parsed with GetVector, so it needs exactly three fields.
                // The perpendicular axis is parsed with GetPoint, so it needs three or more.
                if (GetVector(singlentdata[6], ref AxisSym))
                {
                    XYZ Axisperp = XYZ.BasisX;
                    if (GetPoint(singlentdata[7], ref Axisperp))
                    {
                        try
                        {
                            // A sweep equal to 2π by GeomUtil.IsEqual is rebuilt as an exact 0 to
                            // 2π revolution. For example, 0.1 to 0.1+2π becomes 0 to 2π.
                            if(GeomUtil.IsEqual(endAngle- startAng, 2 * Math.PI))
                            {
                                Solid fullSolid = CreateFullTorus(Axisperp, AxisSym, curve, center1, maj, min, 0, 2 * Math.PI,cuttingCircles);
                                if (fullSolid != null)
                                {
                                    pGeomArr.Add(fullSolid);
                                    // Only full tori are registered in customSolids. The partial
                                    // branch below adds its solid to pGeomArr alone.
                                    AddCuttingPlanes(fullSolid, singlentdata);
                                    res = true;
                                }
                            }
                            else
                            { 
                                Solid sol = CreateFullTorus(Axisperp, AxisSym, curve, center1, maj, min, startAng, endAngle,cuttingCircles);
                                if (sol != null)
                                {
                                    if (sol != null)
                                    {
                                        pGeomArr.Add(sol);
                                    }
                                    res = true;
                                }
                            }
                        }
                        catch (Exception e)
                        { }
                    }
                }
            }
            return res;
        }
        
        /// <summary>
        /// Sweeps a circle of radius bottomradius along the straight path from bottomcenter to
        /// topcenter. The circle lies in the plane through bottomcenter with normal vec, so vec
        /// needs to point along the path for the profile to sit perpendicular to it. Any failure
        /// returns null.
        /// </summary>
        private Solid CreateCenterbasedCylinder(XYZ bottomcenter, XYZ topcenter, double bottomradius, double height, XYZ vec)
        {
            try
            {
                var dist2 = bottomcenter.DistanceTo(topcenter);
                CurveLoop loop = new CurveLoop();
                // The path is a single-line CurveLoop, and the sweep uses curve 0 of it at
                // parameter 0, which is bottomcenter, where the profile plane is placed.
                loop.Append(Line.CreateBound(bottomcenter, topcenter));
                Plane plane = Plane.CreateByNormalAndOrigin(vec, bottomcenter);
                double startAngle = 0.0;
                double endAngle = Math.PI;
                // The circle is made as two half arcs of the same plane, 0 to π and π to 2π. They
                // meet end to end, so no sorting is needed.
                Arc arc1 = Arc.Create(plane, bottomradius, startAngle, endAngle);
                startAngle = Math.PI;
                endAngle = 2.0 * Math.PI;
                Arc arc2 = Arc.Create(plane, bottomradius, startAngle, endAngle);
                var profileLoops = new List<CurveLoop>();
                var ploop = new CurveLoop();
                ploop.Append(arc1);
                ploop.Append(arc2);

                profileLoops.Add(ploop);
                return GeometryCreationUtilities.CreateSweptGeometry(loop, 0, 0.0, profileLoops);
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Builds a solid cylinder from a CYLINDER record. Entry 1 is a base point, entries 2 and 3
        /// are offsets along the direction in entry 5, and entry 4 is the radius. Returns null for
        /// void records, too-small radii, equal offsets or any exception.
        /// </summary>
        private Solid DoCylinder(StringCollection strtype)
        {
            try
            {
                // Entry 6 equal to "1" marks a void. Any other text, including an unparseable one,
                // is treated as solid.
                if (!strtype[6].Equals("1"))    // Not Void, Only Solid Cylinder
                {
                    XYZ pt = XYZ.Zero;
                    if (GetPoint(strtype[1], ref pt))
                    {
                        double r_start = GetDouble(strtype[2]);
                        double r_end = GetDouble(strtype[3]);
                        double end_Width = GetDouble(strtype[4]);
                        // In mixed mode the radius is multiplied by 25.4 before the minimum-length
                        // check and before it is used for the profile.
                        end_Width = LINKo7GV.MixedMode ? end_Width * 25.4 : end_Width;
                        if (end_Width > LINKo7GV._dMinLength)
                        {
                            XYZ dir2 = XYZ.BasisX;
                            if (GetPoint(strtype[5], ref dir2))
                            {
                                // For example, a base point at the origin, direction (0,0,1),
                                // entry 2 = 5 and entry 3 = 2 give the path (0,0,2) to (0,0,5), a
                                // cylinder 3 long.
                                XYZ l_startCenter = pt + dir2 * r_end;
                                XYZ l_endCenter = pt + dir2 * r_start;
                                XYZ midpt = GeneralUtils.GetMidPoint(l_startCenter, l_endCenter);
                                if (l_startCenter.DistanceTo(l_endCenter) > 0)
                                {
                                    return CreateCenterbasedCylinder(l_startCenter, l_endCenter, end_Width, Math.Abs(r_start - r_end), dir2);
                                }
                                return null;
                            }
                        }
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Returns 1.0, so every length multiplied by it in DoCone is unchanged.
        /// </summary>
        private double GetScalefactor()
        {
            return 1.0;
        }
                
        /// <summary>
        /// Fills ifccy from a CONE record. Entry 1 is the base centre, 2 the apex, 3 the half
        /// angle, 4 the lower bound, 5 the axis, 6 the reference axis, 7 the length, 8 the base
        /// radius and 9 the void flag. Each field is read only if the earlier ones parsed, so a bad
        /// entry leaves the later properties as IFCCone's defaults. Exceptions are swallowed.
        /// </summary>
        private void AddCone(StringCollection obj, ref IFCCone ifccy)
        {
            // Mixed mode factor can not be used here. Cone Radius is being used only as a reference for end point calculations.
            // All vector normal operations need to be done on the star/ or lower end points NOT BASE Radius which is only for graphics alone.
            try
            {
                XYZ basecenter = XYZ.Zero;
                if (GetPoint(obj[1], ref basecenter))
                {
                    ifccy.BaseCenter = basecenter;
                    XYZ apex = XYZ.Zero;
                    if (GetPoint(obj[2], ref apex))
                    {
                        ifccy.Apex = apex;
                        double angle = GetAngle(obj[3]);
                        ifccy.HalfAngle = angle;
                        double lowerbound = GetDouble(obj[4]);
                        ifccy.LowerBound = lowerbound;
                        XYZ axis = XYZ.BasisX;
                        if (GetPoint(obj[5], ref axis))
                        {
                            ifccy.AxisOfSymmetry = axis;
                            XYZ refaxis = XYZ.BasisX;
                            if (GetPoint(obj[6], ref refaxis))
                            {
                                ifccy.ReferenceAxis = refaxis;
                                double l_length, l_baseRadius;
                                l_length = GetDouble(obj[7]);
                                l_baseRadius = GetDouble(obj[8]);
                                int voidind = 0;
                                if (GetInt(obj[9], ref voidind))
                                {
                                    // The void flag is read into bIsVoid, but DoCone does not
                                    // consult it.
                                    ifccy.bIsVoid = (voidind == 1);
                                    ifccy.Radius = l_baseRadius;
                                    ifccy.Length = l_length;
                                    var len = ifccy.Apex.DistanceTo(ifccy.BaseCenter);
                                    ifccy._surfaceType = SurfaceType.Cone;
                                }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }
        
        /// <summary>
        /// Builds a cone from a CONE record. The solid goes only to customSolids, through
        /// AddCuttingPlanes, and this method adds nothing to pGeomArr. Returns true when a solid
        /// was produced.
        /// </summary>
        private bool DoCone(StringCollection strtype)
        {
            bool bres = false;
            IFCCone ifccone = new IFCCone();
            AddCone(strtype, ref ifccone);
            
            XYZ apex = ifccone.Apex;
            XYZ l_startCenter = ifccone.BaseCenter;
            double lowbound = ifccone.LowerBound;
            // The solid starts at the base centre moved LowerBound along the axis. It ends Length
            // further along.
            l_startCenter = l_startCenter + ifccone.AxisOfSymmetry * lowbound;
            double l_length = ifccone.Length;
            l_length = l_length * GetScalefactor();
            if (Math.Abs(l_length) > LINKo7GV._dMinLength)
            {
                XYZ l_endCenter = l_startCenter + ifccone.AxisOfSymmetry * l_length;
                double height = apex.DistanceTo(l_endCenter);
                // The radius at the start centre is its distance from the apex times tan(half
                // angle). For example, 10 units from the apex with a half angle of π/4 gives
                // radius 10.
                double l_radius = (apex.DistanceTo(l_startCenter) * Math.Tan(ifccone.HalfAngle));

                var conelen = l_length;
                conelen = conelen * GetScalefactor();
                bool _bcone = false;
                if (height > LINKo7GV._dMinLength)
                    _bcone = true;
                // The same rule gives the radius at the end centre, from its distance to the apex.
                double cheight = height * Math.Tan(ifccone.HalfAngle);
                XYZ refVec = ifccone.ReferenceAxis;
                // When the end centre lies within the minimum length of the apex, the end radius
                // is set to 0.005 instead of 0. The loft then gets a small circle rather than a
                // point.
                if (!_bcone)
                {
                    try
                    {
                        l_endCenter = l_startCenter;
                        //for Acute LowerRadius can be ignored
                        cheight = 0.005;
                        
                        // CreateCone receives the start centre, lofts over conelen along the axis,
                        // and goes from l_radius to cheight.
                        var sol = CreateCone(ifccone, l_endCenter, refVec, l_radius, conelen, cheight);
                        if (sol != null)
                        {
                            AddCuttingPlanes(sol, strtype);
                            bres = true;
                        }                        
                    }
                    catch
                    { }
                }
                else
                {
                    try
                    {
                        l_endCenter = l_startCenter;
                        Solid Cone = CreateCone(ifccone, l_endCenter, refVec, l_radius, conelen, cheight);
                        if (Cone != null)
                        {
                            AddCuttingPlanes(Cone, strtype);
                            bres = true;
                        }
                    }
                    catch (Exception ex)
                    { }
                }
            }
            return bres;
        }

        /// <summary>
        /// Lofts between two circles. The first has radius baseRadius at pos. The second has radius
        /// lbradius at pos + axis × coneLength. Both lie in planes spanned by refVec and axis ×
        /// refVec, so refVec must be perpendicular to the axis. Any failure returns null.
        /// </summary>
        private Solid CreateCone(IFCCone cy, XYZ pos, XYZ refVec, double baseRadius, double coneLength, double lbradius)
        {
            try
            {
                List<Curve> lstCurves = new List<Curve>();
                List<Curve> lstCurvesLowerBound = new List<Curve>();
                // normVec, together with refVec, fixes the circle plane. The arc ends sit at
                // ±normVec × r, and the two arcs bulge to +refVec × r and −refVec × r.
                XYZ normVec = cy.AxisOfSymmetry.CrossProduct(refVec);
                XYZ plPt = pos + refVec * baseRadius;
                XYZ revPt1 = pos - (normVec * baseRadius);
                XYZ revPt2 = pos + (normVec * baseRadius);
                lstCurves.Add(Arc.Create(revPt1, revPt2, plPt));//0
                plPt = pos - refVec * baseRadius;
                lstCurves.Add(Arc.Create(revPt1, revPt2, plPt));//1
                // Both arcs run from revPt1 to revPt2, so the sort reverses the second one, and
                // the pair then forms a closed loop.
                lstCurves = SortCurvesContiguous(lstCurves);

                List<Curve> curves = new List<Curve>();
                curves.Add(lstCurves[0]);
                curves.Add(lstCurves[1]);
                
                CurveLoop bcurves = CurveLoop.Create(new List<Curve>() { curves[0], curves[1] });
                // c2 is the centre of the far circle, coneLength along the axis of symmetry.
                XYZ c2 = pos + cy.AxisOfSymmetry * coneLength;
                plPt = c2 + refVec * lbradius;
                revPt1 = c2 - (normVec * lbradius);
                revPt2 = c2 + (normVec * lbradius);
                lstCurvesLowerBound.Add(Arc.Create(revPt1, revPt2, plPt));//0
                plPt = c2 - refVec * lbradius;
                lstCurvesLowerBound.Add(Arc.Create(revPt1, revPt2, plPt));//1
                lstCurvesLowerBound = SortCurvesContiguous(lstCurvesLowerBound);

                List<Curve> curves1 = new List<Curve>();
                curves1.Add(lstCurvesLowerBound[0]);
                curves1.Add(lstCurvesLowerBound[1]);

                CurveArray array = new CurveArray();
                CurveArray array1 = new CurveArray();
                foreach (Curve curve in lstCurves)
                {
                    array.Append(curve);
                }
                foreach (Curve curve in lstCurvesLowerBound)
                {
                    array1.Append(curve);
                }

                Plane geomPlane = Plane.CreateByNormalAndOrigin(cy.AxisOfSymmetry, pos);
                // SketchPlane.Create adds an element to _familyDocument, so this call needs an
                // open transaction on that document.
                SketchPlane sketch = SketchPlane.Create(_familyDocument, geomPlane);

                SolidOptions options = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);
                List<CurveLoop> loops = new List<CurveLoop>();

                CurveLoop curveloop1 = new CurveLoop();
                CurveLoop curveloop2 = new CurveLoop();
                foreach (Curve crv in lstCurves)
                {
                    curveloop1.Append(crv);
                }
                foreach (Curve crv in lstCurvesLowerBound)
                {
                    curveloop2.Append(crv);
                }
                loops.Add(curveloop1);
                loops.Add(curveloop2);

                // The loft joins the loop at pos to the loop at c2 in list order. SolidOptions
                // uses InvalidElementId for both the material and the graphics style.
                return GeometryCreationUtilities.CreateLoftGeometry(loops, options);
            }
            catch (Exception e)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Lofts an eccentric reducer between two circles with separate centres. Entries 1 and 2
        /// are the start and end centres, 3 to 6 are direction vectors, 7 and 8 are the radii, and
        /// 10 is the void flag. A void or an unparseable flag returns null before any geometry is
        /// built.
        /// </summary>
        private Solid DoEccCone(StringCollection strtype)
        {
            int voidind = 0;
            if (!GetInt(strtype[10], ref voidind))
                return null;
            if(voidind == 1 )
                return null;

            var startcenter = XYZ.Zero;
            var endcenter = XYZ.Zero;
            try
            {
                if (GetPoint(strtype[1], ref startcenter) && GetPoint(strtype[2], ref endcenter))
                {
                    XYZ dirNormal = XYZ.BasisX;
                    XYZ dirXaxis = XYZ.BasisX;
                    XYZ dirZaxis = XYZ.BasisX;
                    XYZ dirYaxis = XYZ.BasisX;
                    // All four directions go through GetVector, so each must have exactly three
                    // fields. A single bad vector abandons the shape.
                    if(GetVector(strtype[3], ref dirNormal) &&
                    GetVector(strtype[4], ref dirXaxis) &&
                    GetVector(strtype[5], ref dirZaxis) &&
                    GetVector(strtype[6], ref dirYaxis))
                    {
                        var startrad = GetDouble(strtype[7]);
                        var endrad = GetDouble(strtype[8]);
                        // Both circles bulge along the same normal, dirNormal × dirZaxis. The
                        // start circle's diameter runs along dirZaxis and the end circle's along
                        // dirYaxis.
                        var normal = dirNormal.CrossProduct(dirZaxis);
                        var cross = dirXaxis.CrossProduct(dirYaxis);
                        var c1pt1 = startcenter + dirZaxis.Normalize() * startrad;
                        var c1pt2 = startcenter - dirZaxis.Normalize() * startrad;
                        List<Curve> c1lst = new List<Curve>();
                        c1lst.Add(Arc.Create(c1pt2, c1pt1, startcenter + normal.Normalize() * startrad));
                        c1lst.Add(Arc.Create(c1pt2, c1pt1, startcenter - normal.Normalize() * startrad));
                        
                        c1lst = SortCurvesContiguous(c1lst);
                        
                        var c2pt1 = endcenter + dirYaxis.Normalize() * endrad;
                        var c2pt2 = endcenter - dirYaxis.Normalize() * endrad;
                        List<Curve> c2lst = new List<Curve>();
                        c2lst.Add(Arc.Create(c2pt2, c2pt1, endcenter + normal.Normalize() * endrad));
                        c2lst.Add(Arc.Create(c2pt2, c2pt1, endcenter - normal.Normalize() * endrad));
                        c2lst = SortCurvesContiguous(c2lst);

                        CurveLoop startLoop = new CurveLoop();
                        CurveLoop endLoop = new CurveLoop();

                        startLoop.Append(c1lst[0]);
                        startLoop.Append(c1lst[1]);
                        endLoop.Append(c2lst[0]);
                        endLoop.Append(c2lst[1]);
                        // The loft goes from the start loop to the end loop. Each loop is two half
                        // arcs ordered by SortCurvesContiguous.
                        return GeometryCreationUtilities.CreateLoftGeometry(new List<CurveLoop>() { startLoop, endLoop },
                        new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId));
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                return null;
            }
        }
                
        /// <summary>
        /// Throws instead of returning null, so callers see a failed plane as an exception.
        /// Creating the sketch plane adds an element to _familyDocument.
        /// </summary>
        private SketchPlane CreateSketchPlane(XYZ normal, XYZ origin)
        {
            // Create a geometry plane that will be used to create the geometry.
            Plane geomPlane = Plane.CreateByNormalAndOrigin(normal, origin);
            if (null == geomPlane)
            {
                throw new Exception("Create the geometry plane failed.");
            }
            // Create a sketch plane which will allow the Solid Geometry to be created.
            SketchPlane skPlane = SketchPlane.Create(_familyDocument, geomPlane);
            if (null == skPlane)
            {
                throw new Exception("Create the sketch plane failed.");
            }
            return skPlane;
        }

        /// <summary>
        /// Revolves a half-disc a full turn about the world Z axis through centre. The half-disc is
        /// an arc from −radius to +radius along Z through +radius along X, closed by a line.
        /// </summary>
        private Solid CreateSphereAt(XYZ centre, double radius)
        {
            double PI = Math.PI;

            XYZ profileOrigin = centre;
            Frame resultFrame = new Frame(
                    profileOrigin,
                    XYZ.BasisX,
                    XYZ.BasisY,
                    XYZ.BasisZ);
            // Create the profile used in creating the sphere.
            Arc arc1 = Arc.Create( 
                 profileOrigin - radius * XYZ.BasisZ,
                     profileOrigin + radius * XYZ.BasisZ,
                     profileOrigin + radius * XYZ.BasisX);
            // The line runs from the arc's end back to its start, so the arc and the line form a
            // closed loop on the axis of revolution.
            Line line1 = Line.CreateBound(arc1.GetEndPoint(1), arc1.GetEndPoint(0));

            CurveArray curveArray1 = new CurveArray();
            curveArray1.Append(arc1);
            curveArray1.Append(line1);
            CurveArrArray curveArrArray = new CurveArrArray();

            // Create a sketch plane on which to create the profile.
            SketchPlane sketchPlane1 = CreateSketchPlane(XYZ.BasisY, centre);
            curveArrArray.Append(curveArray1);
            List<CurveLoop> curveLoopList = new List<CurveLoop>();
            CurveLoop loop = new CurveLoop();
            loop.Append(arc1);
            loop.Append(line1);
            curveLoopList.Add(loop);
            // Create the revolved solid using the 360 degree revolution angle.
            return GeometryCreationUtilities.CreateRevolvedGeometry(resultFrame, curveLoopList, 0.0, 2.0 * PI);
        }
        
        /// <summary>
        /// Builds a sphere from a SPHERE record. Entry 1 is the centre, 2 the radius and 3 the void
        /// flag. Only a flag of 0 produces a solid, which is added to both pGeomArr and
        /// customSolids.
        /// </summary>
        private bool DoSphere(StringCollection strtype)
        {
            XYZ pt = XYZ.Zero;
            bool bret = false;
            if (GetPoint(strtype[1], ref pt))
            {
                double rad = GetDouble(strtype[2]);

                int voidind = 0;
                // The return value is ignored, so an unparseable flag leaves voidind at 0 and the
                // sphere is built as solid.
                GetInt(strtype[3], ref voidind);
                if (voidind == 0)
                {
                    //sphere cutting plane//  SPHERE:%f,%f,%f,%f,%d,%d,line,axisi,axisj,axisk - %d for i,j,k axes)
                    
                    var solidsphere = CreateSphereAt(pt, rad);
                    if (solidsphere != null)
                    {                        
                        if (solidsphere != null)
                        {
                            pGeomArr.Add(solidsphere);
                        }
                        AddCuttingPlanes(solidsphere, strtype);
                        bret = true;
                    }
                }
            }
            return bret;
        }

        /// <summary>
        /// Builds one tessellated shape from a list of faces. Each face is a list of vertices, and
        /// each vertex is a StringCollection of coordinate strings. The result is returned directly
        /// and is not stored in pGeomArr. Any exception returns null.
        /// </summary>
        public IList<GeometryObject> ProcessOneTALRINOElement(List<List<StringCollection>> objData5)
        {
            try
            {
                TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                builder.OpenConnectedFaceSet(true);
                // Starts at 1, so objData5[0] never becomes a face.
                for (int i = 1; i < objData5.Count; i++)
                {
                    List<StringCollection> coordinates = objData5[i];
                    List<XYZ> myXYZArray = new List<XYZ>(coordinates.Count);
                    
                    for (int j = 0; j < coordinates.Count; j++)
                    {
                        StringCollection stz = coordinates[j];
                        string s1 = "";
                        for (int l = 0; l < stz.Count; l++)
                        {
                            // Each vertex's strings are joined with a trailing comma. For example,
                            // "1","2","3" becomes "1,2,3,", which GetPoint accepts because it
                            // allows more than three fields.
                            s1 = s1 + stz[l]+",";
                        }
                        XYZ pt = XYZ.Zero;
                        if(GetPoint(s1, ref pt))
                        {
                            myXYZArray.Add(pt);
                        }
                    }
                    // A vertex string that fails to parse is dropped, so the face is built from
                    // the remaining points.
                    TessellatedFace tessellatedFace = new TessellatedFace(myXYZArray, ElementId.InvalidElementId);
                    builder.AddFace(tessellatedFace);
                }
                builder.CloseConnectedFaceSet();
                builder.Build();

                return builder.GetBuildResult().GetGeometricalObjects();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds shape geometry from a TESSELLATE record whose entries are points and "FACE="
        /// markers. It asks for a Solid and accepts a mesh if a solid cannot be made. Any exception
        /// returns null.
        /// </summary>
        private IList<GeometryObject> CreateTessellatedShape(StringCollection strtype)
        {
            try
            {
                    TessellatedShapeBuilder builder = new TessellatedShapeBuilder();
                    builder.OpenConnectedFaceSet(true);
                    List<XYZ> myXYZArray = new List<XYZ>();
                    for (int i = 1; i < strtype.Count; i++)
                    {
                        //1 == TESSELLATE: numberOfVertices,x,y,z,x,y,z,x,y,z
                        if(strtype[i].Contains("FACE="))
                        {
                            // A face is emitted when the next marker arrives, and only if it
                            // gathered at least three points. The points after the last marker are
                            // never added as a face.
                            if (myXYZArray.Count > 2)
                            {
                                TessellatedFace tessellatedFace = new TessellatedFace(myXYZArray, ElementId.InvalidElementId);
                                builder.AddFace(tessellatedFace);
                            }
                            myXYZArray = new List<XYZ>();
                        }
                        else 
                        {
                            XYZ pt = XYZ.Zero;
                            if(GetPoint(strtype[i],ref pt))
                            {
                                // A point exactly at the origin is discarded, including the
                                // (0,0,0) that GetPoint returns for non-numeric fields.
                                if (XYZ.Zero.DistanceTo(pt) > 0)
                                {
                                    myXYZArray.Add(pt);
                                }
                            }
                        }
                    }
                    builder.CloseConnectedFaceSet();
                    builder.Target = TessellatedShapeBuilderTarget.Solid;
                    builder.Fallback = TessellatedShapeBuilderFallback.Mesh;
                    builder.Build();
                    var res = builder.GetBuildResult().GetGeometricalObjects();
                    return res;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Extrudes the loops extrusionDist along extrusionDir. GeometryCreationUtilities requires
        /// the loops to be closed and planar.
        /// </summary>
        private Solid CreateExtrusion(List<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            return GeometryCreationUtilities.CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist);
        }
        
        /// <summary>
        /// Reads ten consecutive entries from index. In order they are a centre, two semi-axes, the
        /// point used as the ellipse centre, two radii, the two axis vectors, and a start and end
        /// parameter. Only XYZPt, the radii, the axes and the parameters shape the curve. The other
        /// three points only have to parse.
        /// </summary>
        private void AddEllipseCurve(StringCollection singlentdata, ref List<Curve> profile, int index)
        {
            var Center = XYZ.Zero;
            var SemiAxis1 = XYZ.Zero;
            var SemiAxis2 = XYZ.Zero;
            var XYZPt = XYZ.Zero;
            if (GetPoint(singlentdata[index], ref Center) && GetPoint(singlentdata[index + 1], ref SemiAxis1) && GetPoint(singlentdata[index + 2], ref SemiAxis2) && GetPoint(singlentdata[index + 3], ref XYZPt))
            {
                var Radius1 = GetDouble(singlentdata[index + 4]);
                var Radius2 = GetDouble(singlentdata[index + 5]);
                XYZ Normal = XYZ.BasisX;
                XYZ Reference = XYZ.BasisX;
                if (GetVector(singlentdata[index + 6], ref Normal) && GetVector(singlentdata[index + 7], ref Reference))
                {
                    var Start = GetDouble1(singlentdata[index + 8]);
                    var End = GetDouble1(singlentdata[index + 9]);
                    try
                    {
                        // The ellipse is split at parameter 0 into Start to 0 and 0 to End. For
                        // example, Start = −π/2 and End = π/2 give two quarter arcs meeting at
                        // parameter 0. If the first creation throws, the second is skipped.
                        var crv = Ellipse.CreateCurve(XYZPt, Radius1, Radius2, Normal.Normalize(), Reference.Normalize(), Start, 0.0);
                        if (crv != null) { profile.Add(crv); }
                        crv = Ellipse.CreateCurve(XYZPt, Radius1, Radius2, Normal.Normalize(), Reference.Normalize(), 0.0, End);
                        if (crv != null) { profile.Add(crv); }
                    }
                    catch (Exception ex)
                    { }
                }
            }
        }
        
        /// <summary>
        /// Scans key=value entries from index and collects Curve3D_ControlPt points and
        /// Curve3D_Weight values. Other keys are skipped. The first entry without exactly one '='
        /// ends the scan, and the loop also stops at index 9999.
        /// </summary>
        private void AddNurbCurve(StringCollection singlentdata,ref List<Curve> profile, int index)
        {
            List<XYZ> nurblstpts = new List<XYZ>();
            List<double> nurblstweight = new List<double>();
            int i = index;
            try
            {                
                for (; i < 10000; i++)
                {
                    if (i >= singlentdata.Count)
                        break;
                    var vals = singlentdata[i].Split('=');
                    if (vals.Length != 2)
                        break;

                    if (vals[0].Equals("Curve3D_ControlPt"))
                    {
                        string sz = vals[1];
                        XYZ pt = XYZ.Zero;
                        if (GetPoint(sz, ref pt))
                        {
                            nurblstpts.Add(pt);
                        }
                    }
                    else
                    if (vals[0].Equals("Curve3D_Weight"))
                    {
                        string sz = vals[1];
                        double dwt = GetDouble1(sz);
                        nurblstweight.Add(dwt);
                    }
                }
                // With weights present, a spline is added only when there are as many weights as
                // points. Otherwise nothing is added.
                if (nurblstpts.Count > 0 && nurblstweight.Count > 0)
                {
                    if (nurblstpts.Count == nurblstweight.Count)
                    {
                        var nurbcrv = NurbSpline.CreateCurve(nurblstpts, nurblstweight);
                        profile.Add(nurbcrv);
                    }
                }
                else
                    if (nurblstpts.Count > 0)
                {
                    // With no weights at all, each point gets weight 1.0. For example, three
                    // points give weights 1, 1, 1.
                    nurblstweight.Clear();
                    for (int l = 0; l < nurblstpts.Count; l++)
                    {
                        nurblstweight.Add(1.0);
                    }
                    var nurbcrv = NurbSpline.CreateCurve(nurblstpts, nurblstweight);
                    profile.Add(nurbcrv);
                }
            }
            catch(Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Builds a thin plate from a PLANES or PLANEV record. Profile curves come from LINE, ARC,
        /// ELLIPSE, CIRCLE and NURBCURVE entries, and are sorted, closed into one loop and extruded
        /// along the loop's normal. Returns null when no curve was collected, when the loop cannot
        /// be formed, or when any LINE is too short.
        /// </summary>
        private Solid CreatePlaneSolid(StringCollection singlentdata, string stype)
        {
            List<CurveLoop> profileLoops = new List<CurveLoop>();
            var extrudeDir = XYZ.BasisZ;
            List<Curve> profile = new List<Curve>();
            List<XYZ> myXYZArray = new List<XYZ>();
            try
            {
                for (int i = 1; i < singlentdata.Count; i++)
                {                   
                    string szkey = singlentdata[i];
                    // The marker must equal "NURBCURVE:" exactly. Its data follows in later
                    // entries, which the outer loop then passes over because they contain no
                    // single ':'.
                    if (szkey.Equals("NURBCURVE:"))
                    {
                        AddNurbCurve(singlentdata, ref profile, i+1);
                    }
                    else
                    if (szkey.Contains("Curve3D_ControlPt:") || szkey.Contains("Curve3D_Weight:"))
                    {
                        // Skip
                    }
                    else
                    {
                        // Only entries with exactly one ':' are curve entries. The rest, including
                        // ellipse and NURBS data lines, are ignored here.
                        var splits = szkey.Split(':');
                        if (splits.Length == 2)
                        {
                            string szType = splits[0];
                            var splitslst = splits[1].Split(',');
                            #region LINE
                            if (szType.Equals("LINE"))
                            {
                                // LINE needs six numbers: start xyz and end xyz.
                                if (splitslst.Length != 6)
                                    continue;
                                var szstart = splitslst[0] + "," + splitslst[1] + "," + splitslst[2];
                                var szend = splitslst[3] + "," + splitslst[4] + "," + splitslst[5];

                                var startpt = XYZ.Zero;
                                if (!GetPoint(szstart, ref startpt)) { continue; }
                                var endpt = XYZ.Zero;
                                if (!GetPoint(szend, ref endpt)) { continue; }
                    
                                // A single line shorter than the minimum length abandons the whole
                                // plate, not just that curve.
                                if (startpt.DistanceTo(endpt) > LINKo7GV._dMinLength)
                                {
                                    profile.Add(Line.CreateBound(startpt, endpt));
                                }
                                else
                                    return null;
                            }
                            #endregion
                            #region ARC
                            else
                            if (szType.Equals("ARC"))
                            {
                                // ARC has nine numbers: start, middle and end. Entries with any
                                // other count are ignored.
                                if (splitslst.Length == 9)
                                {
                                    var szstart = splitslst[0] + "," + splitslst[1] + "," + splitslst[2];
                                    var szmid = splitslst[3] + "," + splitslst[4] + "," + splitslst[5];
                                    var szend = splitslst[6] + "," + splitslst[7] + "," + splitslst[8];
                                    
                                    var startpt = XYZ.Zero;
                                    if (!GetPoint(szstart, ref startpt)) { continue; }
                                    var middpt = XYZ.Zero;
                                    if (!GetPoint(szmid, ref middpt)) { continue; }
                                    var endpt = XYZ.Zero;
                                    if (!GetPoint(szend, ref endpt)) { continue; }
                                    var dist1 = startpt.DistanceTo(middpt);
                                    var dist2 = startpt.DistanceTo(endpt);
                                    {
                                        // Arc.Create takes the two ends first and a point on the
                                        // arc third, so the middle point is passed last. A failure
                                        // drops only that arc.
                                        try { profile.Add(Arc.Create(startpt, endpt, middpt)); } catch { }
                                    }
                                }
                            }
                            #endregion
                            #region ELLIPSE
                            else
                            if (szType.Equals("ELLIPSE"))
                            {
                                // The ellipse data is read from the ten entries after this one,
                                // not from the text after the ':'.
                                AddEllipseCurve(singlentdata, ref profile, i+1);
                            }
                            #endregion
                            #region CIRCLE
                            else
                            if (szType.Equals("CIRCLE"))
                            {
                                // CIRCLE has the origin in fields 0–2, the normal in fields 3–5
                                // and the radius in field 6. It becomes two half arcs in the plane
                                // with that normal.
                                if (splitslst.Length > 6)
                                {
                                    var normal = XYZ.BasisZ;
                                    var szstart = splitslst[3] + "," + splitslst[4] + "," + splitslst[5];
                                    if (!GetPoint(szstart, ref normal)) { continue; }
                                    var origin = XYZ.Zero;
                                    szstart = splitslst[0] + "," + splitslst[1] + "," + splitslst[2];
                                    if (!GetPoint(szstart, ref origin)) { continue; }
                                    var radius = GetDouble(splitslst[6]);
                                    Plane geom_ref_plane = Plane.CreateByNormalAndOrigin(normal, origin);
                                    profile.Add(Arc.Create(geom_ref_plane, radius, 0, Math.PI));
                                    profile.Add(Arc.Create(geom_ref_plane, radius, Math.PI, 2 * Math.PI));
                                }
                            }
                            #endregion
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            
            if (profile.Count > 0)
            {
                try
                {
                    profile = SortCurvesContiguous(profile);
                    // CurveLoop.Create throws if the sorted curves do not join end to end, and the
                    // catch then gives null.
                    CurveLoop cloop = CurveLoop.Create(profile);
                    Plane pla46 = cloop.GetPlane();
                    Transform trf46 = Transform.CreateTranslation(pla46.Normal * _dPlaneExtDepth);
                    // For PLANEV the loop is first moved up by one depth along its normal.
                    if (stype.Equals("PLANEV"))
                    {
                        cloop.Transform(trf46);
                    }

                    pla46 = cloop.GetPlane();
                    var exdepth = _dPlaneExtDepth;
                    extrudeDir = pla46.Normal;
                    
                    if (stype.Equals("PLANEV"))
                    {
                        // Using the constructor's 0.0009 ft, a PLANEV loop shifted +0.0009 and
                        // extruded 0.0036 downward spans −0.0027 to +0.0009 about the original
                        // plane. A PLANES plate spans 0 to +0.0009.
                        exdepth = exdepth * 4.0;
                        extrudeDir = pla46.Normal.Negate();
                    } 

                    profileLoops.Add(cloop);
                    return (CreateExtrusion(profileLoops, extrudeDir, exdepth));
                }
                catch (Exception e)
                { }
            }
            return null;
        }

        /// <summary>
        /// Tolerance-based membership test using GeomUtil.IsEqual, so near-duplicate points count
        /// as present.
        /// </summary>
        private bool PointExits(XYZ pt, List<XYZ> pts)
        {
            foreach (XYZ existpt in pts)
            {
                if (GeomUtil.IsEqual(existpt, pt))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the remaining record types: StructureGrating, HALFELLIPSOID, PLANEV/PLANES,
        /// RECTANGLE and HALFCYLINDER. Returns null when the type is unmatched, fails to parse, or
        /// throws. The RECTANGLE and HALFCYLINDER checks run whenever the earlier branches have not
        /// returned.
        /// </summary>
        private Solid CreateNextSolid(StringCollection singlentdata, string stype)
        {
            // A grating needs exactly three entries, two points after the type name.
            if (singlentdata.Count == 3 && stype.Equals("StructureGrating"))
            {
                try
                {
                    XYZ pt1 = XYZ.Zero;
                    if (GetPoint(singlentdata[1], ref pt1))
                    {
                        XYZ pt2 = XYZ.Zero;
                        if (GetPoint(singlentdata[2], ref pt2))
                        {
                            var vec = (pt2 - pt1).Normalize();
                            // The side direction is world Z × the segment direction. The strip is
                            // 0.01 wide (±0.005) and is extruded up Z by _dPlaneExtDepth.
                            var vecextd = XYZ.BasisZ.CrossProduct(vec);
                            var p1 = pt1 + vecextd * 0.005;
                            var p2 = pt2 + vecextd * 0.005;
                            var p3 = pt2 - vecextd * 0.005;
                            var p4 = pt1 - vecextd * 0.005;
                            var c1 = Line.CreateBound(p1, p2);
                            var c2 = Line.CreateBound(p2, p3);
                            var c3 = Line.CreateBound(p3, p4);
                            var c4 = Line.CreateBound(p4, p1);
                            
                            List<CurveLoop> profileLoops = new List<CurveLoop>();
                            var extrudeDir = XYZ.BasisZ;
                            CurveLoop cloop = CurveLoop.Create(new List<Curve>() { c1, c2, c3, c4 });
                            
                            profileLoops.Add(cloop);

                            var Ext = CreateExtrusion(profileLoops, extrudeDir, _dPlaneExtDepth);
                            return Ext;
                            
                        }
                        return null;
                    }
                }
                catch
                {
                    return null;
                }                
            }
            else
            if (singlentdata[0].Equals("HALFELLIPSOID") && singlentdata.Count > 21)
            {
                // Entry 21 equal to "1" marks a void, which is not built.
                if (singlentdata[21].Equals("1"))
                    return null;
                try
                {
                    XYZ pt1 = XYZ.Zero;
                    if (GetPoint(singlentdata[1], ref pt1))
                    {
                        XYZ pt2 = XYZ.Zero;
                        if (GetPoint(singlentdata[2], ref pt2))
                        {
                            XYZ pt3 = XYZ.Zero;
                            if (GetPoint(singlentdata[3], ref pt3))
                            {
                                XYZ pt4 = XYZ.Zero;
                                if (GetPoint(singlentdata[4], ref pt4))
                                {
                                    double d1 = GetDouble(singlentdata[5]);
                                    double d2 = GetDouble(singlentdata[6]);
                                    XYZ norm1 = XYZ.BasisX;
                                    if (GetPoint(singlentdata[7], ref norm1))
                                    {
                                        XYZ ref1 = XYZ.BasisX;
                                        if (GetPoint(singlentdata[8], ref ref1))
                                        {
                                            double i1 = GetDouble(singlentdata[9]);
                                            double i2 = GetDouble(singlentdata[10]);
                                            XYZ pt5 = XYZ.Zero;
                                            if (GetPoint(singlentdata[11], ref pt5))
                                            {
                                                XYZ pt6 = XYZ.Zero;
                                                if (GetPoint(singlentdata[12], ref pt6))
                                                {
                                                    XYZ pt7 = XYZ.Zero;
                                                    if (GetPoint(singlentdata[13], ref pt7))
                                                    {
                                                        XYZ pt8 = XYZ.Zero;
                                                        if (GetPoint(singlentdata[14], ref pt8))
                                                        {
                                                            double d3 = GetDouble(singlentdata[15]);
                                                            double d4 = GetDouble(singlentdata[16]);
                                                            XYZ norm2 = XYZ.BasisX;
                                                            if (GetPoint(singlentdata[17], ref norm2))
                                                            {
                                                                XYZ ref2 = XYZ.BasisX;
                                                                if (GetPoint(singlentdata[18], ref ref2))
                                                                {
                                                                    double i3 = GetDouble(singlentdata[19]);
                                                                    double i4 = GetDouble(singlentdata[20]);

                                                                    // Only pt4 and pt8 are used, as ellipse centres. The
                                                                    // other points only have to parse. norm and ref
                                                                    // become the ellipse's x and y axes, and i1..i4 its
                                                                    // parameter ranges.
                                                                    Curve c1 = Ellipse.CreateCurve(pt4, d1, d2, norm1.Normalize(), ref1.Normalize(), i1, i2);
                                                                    Curve c2 = Ellipse.CreateCurve(pt8, d3, d4, norm2.Normalize(), ref2.Normalize(), i3, i4);
                                                                    
                                                                    List<Curve> lstc1 = new List<Curve>();
                                                                    List<Curve> lst2 = new List<Curve>();
                                                                    lstc1.Add(c1);
                                                                    lst2.Add(c2);
                                                                    
                                                                    CurveLoop curveL1 = CurveLoop.Create(lstc1);
                                                                    CurveLoop curveL2 = CurveLoop.Create(lst2);
                                                                    // Lofts the first ellipse to the second. Each loop
                                                                    // holds a single curve.
                                                                    return GeometryCreationUtilities.CreateLoftGeometry(new List<CurveLoop>() { curveL1, curveL2 }, new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId));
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
                        }
                    }
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
            else
            {
                // is not half ellipsoid
                if (singlentdata[0].Equals("PLANEV") || singlentdata[0].Equals("PLANES"))
                {
                    if (singlentdata.Count >= 2)
                    {
                        try
                        {
                            var plane = CreatePlaneSolid(singlentdata, singlentdata[0]);
                            if (plane != null)
                            {
                                // Plates at or below LINKo7GV.MinVol are dropped. Both PLANES and
                                // PLANEV plates go into pPlaneSolidArr, and the returned plate is
                                // also added to pGeomArr by ProcessOneElement.
                                if (plane.Volume > LINKo7GV.MinVol)
                                {
                                    if (singlentdata[0].Equals("PLANES"))
                                        pPlaneSolidArr.Add(plane);
                                    else
                                        pPlaneSolidArr.Add(plane);
                                    return plane;
                                }
                                return null;
                            }
                            return null;
                        }
                        catch (Exception ex)
                        {
                            return null;
                        }
                    }
                }
            }
            // RECTANGLE uses every entry after the type name that parses as a point.
            if (singlentdata[0].Equals("RECTANGLE") && singlentdata.Count >= 4)
            {
                try
                {

                    List<CurveLoop> profileLoops = new List<CurveLoop>();
                    var extrudeDir = XYZ.BasisZ;
                    List<Curve> profile = new List<Curve>();
                    List<XYZ> diffpts = new List<XYZ>();
                    for (int i = 1; i < singlentdata.Count; i++)
                    {
                        XYZ pt = XYZ.Zero;
                        if (GetPoint(singlentdata[i], ref pt))
                        {
                            // Near-duplicate points are removed, so a closing point that repeats
                            // the first corner is dropped. For example, five corners with the
                            // first repeated leave four.
                            if (!PointExits(pt, diffpts))
                                diffpts.Add(pt);
                        }
                    }
                    var exportpts = new List<XYZ>();
                    // Keeps only the points whose edge to the next point, wrapping round, is
                    // longer than the minimum length.
                    for (int i = 0; i < diffpts.Count; i++)
                    {
                        XYZ startpt = diffpts[i];
                        XYZ endpt = diffpts[i == (diffpts.Count - 1) ? 0 : (i + 1)];
                        if (startpt.DistanceTo(endpt) > LINKo7GV._dMinLength)
                        {
                            if (!PointExits(startpt, exportpts))
                                exportpts.Add(startpt);
                            if (!PointExits(endpt, exportpts))
                                exportpts.Add(endpt);
                        }
                    }
                    for (int i = 0; i < exportpts.Count; i++)
                    {
                        XYZ startpt = exportpts[i];
                        XYZ endpt = exportpts[i == (exportpts.Count - 1) ? 0 : (i + 1)];
                        if (startpt.DistanceTo(endpt) > LINKo7GV._dMinLength)
                        {
                            profile.Add(Line.CreateBound(startpt, endpt));
                        }
                    }
                    // The normal comes from the first three kept points. Fewer than three makes
                    // the indexing throw, and the method returns null.
                    extrudeDir = Plane.CreateByThreePoints(exportpts[0], exportpts[1], exportpts[2]).Normal;
                    CurveLoop cloop = CurveLoop.Create(profile);
                    profileLoops.Add(cloop);
                    return CreateExtrusion(profileLoops, extrudeDir, _dPlaneExtDepth);
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            // HALFCYLINDER needs exactly six points after parsing: start, middle and end of one
            // arc, then of the other.
            if (singlentdata[0].Equals("HALFCYLINDER") && singlentdata.Count > 7)
            {
                try
                {
                    List<XYZ> strXYZPts = new List<XYZ>();
                    for (int i = 1; i < singlentdata.Count; i++)
                    {
                        var pt = XYZ.Zero;
                        if (GetPoint(singlentdata[i],ref pt))
                        {
                            strXYZPts.Add(pt);
                        }
                    }

                    if (strXYZPts.Count == 6)
                    {
                        // Each arc runs from its first point to its third point through its
                        // second.
                        var arc1 = Arc.Create(strXYZPts[0], strXYZPts[2], strXYZPts[1]);
                        var arc2 = Arc.Create(strXYZPts[3], strXYZPts[5], strXYZPts[4]);

                        var dist1 = strXYZPts[3].DistanceTo(strXYZPts[0]);
                        {
                            List<Curve> crv1 = new List<Curve>();
                            List<Curve> crv2 = new List<Curve>();
                            crv1.Add(arc1);
                            crv2.Add(arc2);

                            var cloop1 = CurveLoop.Create(crv1);
                            var cloop2 = CurveLoop.Create(crv2);

                            // Lofts the first arc to the second. Each loop holds one open arc.
                            return GeometryCreationUtilities.CreateLoftGeometry(new List<CurveLoop>() { cloop1, cloop2 },
                                new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId));
                        }
                    }
                }
                catch (Exception e)
                {
                    return null;
                }
            }
            return null;
        }        

        /// <summary>
        /// Binds the generator to the document that receives sketch planes.
        /// </summary>
        public DirectShapeGenerator(Document doc)
        {
            _familyDocument = doc;
            pPlaneSolidArr.Clear();            
            pPlaneVoidArr.Clear();
            // _dPlaneExtDepth is readonly, so this is the only place it can change after
            // initialisation. It becomes 0.0009 ft.
            _dPlaneExtDepth = _dPlaneExtDepth / (10.0);
        }

        /// <summary>
        /// Reads five entries from i: the centre, the normal, the radius, and the two arc ends. It
        /// derives an interior point pt2 = centre + (normal × unit(pt1 − pt3)) × radius. For
        /// example, centre at the origin, normal Z, pt1 (1,0,0), pt3 (−1,0,0) and radius 1 give pt2
        /// (0,1,0), a semicircle.
        /// </summary>
        private bool GetArcPoints(int i, StringCollection singlentdata, ref XYZ pt1,ref XYZ pt2,ref XYZ pt3)
        {
            try
            {
                var dir = XYZ.Zero;

                if (GetPoint(singlentdata[i], ref dir))
                {
                    var normal = XYZ.BasisX;
                    if (GetPoint(singlentdata[i + 1], ref normal))
                    {
                        var radius = GetDouble(singlentdata[i + 2]);

                        if (GetPoint(singlentdata[i + 3], ref pt1) && GetPoint(singlentdata[i + 4], ref pt3))
                        {
                            var midpt = GeneralUtils.GetMidPoint(pt1, pt3);

                            var vectoraxis = (pt1 - pt3).Normalize();
                            
                            var crossvector = normal.CrossProduct(vectoraxis);
                            pt2 = dir + crossvector * radius;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            { return false; }
        }
        
        /// <summary>
        /// Turns an ARC record into a ModelArc. Returns null when the arc points fail to parse,
        /// when pt2 lies within the minimum length of either end, or when creation throws.
        /// </summary>
        private ModelCurve CreateArcFromPoints(StringCollection obj)
        {
            try
            {
                var xnorm = XYZ.BasisZ;
                var pt1 = XYZ.Zero;
                var pt2 = XYZ.Zero;
                var pt3 = XYZ.Zero;
                if(GetArcPoints(1,obj,ref pt1,ref pt2,ref pt3))
                {
                    if (pt1.DistanceTo(pt2) > LINKo7GV._dMinLength && pt2.DistanceTo(pt3) > LINKo7GV._dMinLength)
                    {
                        // Revit treats the third argument as a point on the arc, so pt3 becomes
                        // the second end and pt2 the interior point.
                        var ar = Arc.Create(pt1, pt3, pt2);
                        // The sketch plane uses the arc's own normal through pt1.
                        var sketchPlane = GeneralUtils.GetSketchPlane(ar.Normal, pt1);
                        // The curve is created in the document from
                        // LINKo7CurrentGlobalVars.m_UIDocument, not in _familyDocument.
                        if (LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(ar, sketchPlane) is ModelArc newModelCurve)
                        {
                            return newModelCurve;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Turns a LINE record, entries 1 and 2 being the endpoints, into a ModelLine in the
        /// current UI document. Endpoints closer than 0.005 feet give null.
        /// </summary>
        private ModelCurve CreateLineFromPoints(StringCollection obj)
        {
            try
            {
                var pt1 = XYZ.Zero;
                var pt2 = XYZ.Zero;
                if (GetPoint(obj[1], ref pt1) && GetPoint(obj[2], ref pt2))
                {
                    //Error for zero dist points need filtering earlier
                    if (pt1.DistanceTo(pt2) >= 0.005)
                    {
                        var norm = GeneralUtils.GetNormalFrom2Pts(pt1, pt2);
                        var sketchPlane = GeneralUtils.GetSketchPlane(norm, pt1);
                        var line = Line.CreateBound(pt1, pt2);
                        if (LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(line, sketchPlane) is ModelLine newModelCurve)
                        {
                            return newModelCurve;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Turns a CIRCLE record into a full-circle ModelArc. Entry 1 is the centre, 2 the axis and
        /// 3 the radius.
        /// </summary>
        private ModelCurve CreateCircleFromPoints(StringCollection obj)
        {
            try
            {                
                var pt1 = XYZ.Zero;
                var midpt = XYZ.Zero;
                var axis = XYZ.BasisZ;
                if (GetPoint(obj[1], ref pt1))
                {
                    var rad = GetDouble(obj[3]);
                    if (GetPoint(obj[2], ref axis))
                    {
                        // A single Arc from 0 to 2π is a closed circle, and its plane matches the
                        // sketch plane built from the same axis and centre.
                        var ar = Arc.Create(Plane.CreateByNormalAndOrigin(axis, pt1), rad, 0, 2.0 * Math.PI);
                        var sketchPlane = GeneralUtils.GetSketchPlane(axis, pt1);
                        if (LINKo7CurrentGlobalVars.m_UIDocument.Document.Create.NewModelCurve(ar, sketchPlane) is ModelArc newModelCurve)
                        {
                            return newModelCurve;
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        
        /// <summary>
        /// Copies every tessellated object into pGeomArr. It returns true whenever the builder
        /// returned a list, even an empty one.
        /// </summary>
        private bool AddTesselate(StringCollection strtype)
        {
            var twg = CreateTessellatedShape(strtype);
            if (twg != null)
            {
                foreach (var geom in twg)
                {
                    pGeomArr.Add(geom);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Processes every record of one element in order and routes each by its first entry. Curve
        /// ids are added to curvesIds. curve is used only by TORUS records. Plane solids are merged
        /// into pGeomArr at the end.
        /// </summary>
        public bool ProcessOneElement(CECurve curve, List<StringCollection> str, ref ICollection<ElementId> curvesIds)
        {
            bool bRes = false;
            foreach (StringCollection strtype in str)
            {
                string op = strtype[0];

                // A failed torus returns false at once. Records after it are not processed, and
                // anything already added stays in pGeomArr.
                if (op.Equals("TORUS") && strtype.Count > 8)
                {
                    bRes = CreateTorus(curve, strtype);
                    if (!bRes) return false;
                }                
                else if (op.Equals("TESSELLATE") && strtype.Count > 4)
                {
                    // The tessellation result does not change bRes.
                    AddTesselate(strtype);
                }
                else if (op.Equals("CYLINDER") && strtype.Count > 6)
                {
                    Solid CylinderSolid = DoCylinder(strtype);
                    if(CylinderSolid != null && CylinderSolid != null && CylinderSolid.Volume > LINKo7GV.MinVol)
                    {
                        pGeomArr.Add(CylinderSolid);
                        bRes = true; 
                    }
                }
                else if (op.Equals("CONE") && strtype.Count > 9)
                {
                    // CONE and SPHERE assign bRes directly, so their result replaces whatever
                    // earlier records set.
                    bRes = DoCone(strtype);
                }
                else if (op.Equals("ECCREDUCER") && strtype.Count > 10)
                {
                    var eccsol = DoEccCone(strtype);
                    if (eccsol != null)
                    {
                        pGeomArr.Add(eccsol);
                        bRes = true;
                    }
                }
                else if (op.Equals("SPHERE") && strtype.Count > 3)
                {
                    bRes = DoSphere(strtype);
                }
                else if (op.Equals("LINE"))
                {
                    // LINE, CIRCLE and ARC have no count check, because their builders read inside
                    // a try and return null on short records.
                    var sol = CreateLineFromPoints(strtype);
                    if (sol != null)
                    {
                        curvesIds.Add(sol.Id);
                        bRes = true;
                    }
                }
                else if (op.Equals("CIRCLE"))
                {
                    var sol = CreateCircleFromPoints(strtype);
                    if (sol != null)
                    {
                        curvesIds.Add(sol.Id);
                        bRes = true;
                    }
                }
                else if (op.Equals("ARC"))
                {
                    var sol = CreateArcFromPoints(strtype);
                    if (sol != null)
                    {
                        curvesIds.Add(sol.Id);
                        bRes = true;
                    }
                }
                else
                {
                    // Every other name goes to CreateNextSolid. A solid is kept only above
                    // LINKo7GV.MinVol.
                    var sol = CreateNextSolid(strtype, op);
                    if (sol != null && sol.Volume > LINKo7GV.MinVol)
                    {
                        pGeomArr.Add(sol);
                        bRes = true;
                    }
                }
            }

            // pPlaneSolidArr holds the plane solids made during this call. Each one with positive
            // volume that is not already in pGeomArr is appended here, and the list is then cleared.
            if (pPlaneSolidArr.Count > 0)
            {
                foreach (Solid solid in pPlaneSolidArr)
                {
                    // Plane solids returned by CreateNextSolid are already in pGeomArr, so the
                    // Contains test stops them from being added twice.
                    if (solid != null && solid.Volume > 0 && !pGeomArr.Contains(solid))
                    {
                        pGeomArr.Add(solid);
                    }
                }
                pPlaneSolidArr.Clear();
            }
            else
                if (pGeomArr.Count > 0)
            {
                // Because pGeomArr keeps earlier calls' geometry, this branch can return true even
                // when this call added nothing.
                bRes = true;
            }

            return bRes;
        }
    }
}
