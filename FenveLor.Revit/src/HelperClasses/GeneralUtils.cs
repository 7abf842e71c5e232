/*
 * Static helpers for a Revit add-in that rebuilds imported plant and structural entities as Revit
 * elements and keeps them in step with the source data. Geometry helpers pick connector points,
 * faces, walls, levels and sketch planes, and order points and curves by distance or end-to-end
 * contact. Extensible-storage helpers tag created elements with a UID and time, and fill the
 * shared PASSEDUIDS set and its parallel ElementId list in the saved state. The synchronization
 * region reads those tags back, deletes tagged elements in sync mode, and sets each export
 * entity's Draw flag before creation runs. Registry, unit-string, message-box and external-family
 * helpers support the import dialogs, and most methods read the active document from LINKo7GV.Doc.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Newtonsoft.Json;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Text.Encodings.Web;
using Newtonsoft.Json.Serialization;
using System.Xml.Serialization;
using FenveLor.Models;
using FenveLor.ViewModels;
using FenveLor.Views;
using static System.Net.Mime.MediaTypeNames;
using Application = System.Windows.Application;
using Line = Autodesk.Revit.DB.Line;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.DB.Structure.StructuralSections;
using System.Collections;
using ComboBox = System.Windows.Controls.ComboBox;
using System.Windows.Threading;
using Grid = Autodesk.Revit.DB.Grid;
using ElementType = Autodesk.Revit.DB.ElementType;
using Pipe = Autodesk.Revit.DB.Plumbing.Pipe;
using Arc = Autodesk.Revit.DB.Arc;
using StructuralType = Autodesk.Revit.DB.Structure.StructuralType;
using System.ComponentModel.Design;
using System.Globalization;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Stateless apart from the shared globals in LINKo7GV and LINKo7CurrentGlobalVars._savedState,
    /// which many methods read or change, so call order against those globals matters.
    /// </summary>
    public static class GeneralUtils
    {
        /// <summary>
        /// Moves pt to the nearest round connector and stores that connector's diameter (2 ×
        /// Radius) in TempDia.
        /// </summary>
        public static bool GetConnectionPt(FamilyInstance fam, ref XYZ pt)
        {
            // Only round connectors take part; each one adds its distance to pt, its origin, its
            // radius and a running index to four parallel lists, so position k in each list
            // describes the same connector.
            try
            {
                ConnectorSet connectors = GetConnectors(fam);
                if (connectors != null)
                {
                    List<double> distances = new List<double>();
                    List<int> Indexes = new List<int>();
                    List<XYZ> savePts = new List<XYZ>();
                    List<double> radii = new List<double>();
                    int i = 0;
                    foreach (Connector c in connectors)
                    {
                        if (c.Shape == ConnectorProfileType.Round)
                        {
                            distances.Add(pt.DistanceTo(c.Origin));
                            savePts.Add(c.Origin);
                            Indexes.Add(i);
                            i++;
                            radii.Add(c.Radius);
                        }
                    }

                    // SortDoubles reorders distances and Indexes together, so Indexes[0] ends up
                    // as the list position of the round connector nearest pt. For example,
                    // distances [4, 1, 7] sort to [1, 4, 7] with Indexes [1, 0, 2].
                    SortDoubles(ref distances, ref Indexes);
                    pt = savePts[Indexes[0]];
                    // The diameter goes to shared saved state rather than the return value, so
                    // callers read TempDia right after this call and before any other call that
                    // sets it.
                    LINKo7CurrentGlobalVars._savedState.TempDia = radii[Indexes[0]] * 2.0;
                    return true;
                }

                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Selection sort in ascending order that makes the same swaps in indexes, keeping the two
        /// lists paired. Both lists must have at least dblArray.Count entries. With 0 or 1 entries
        /// nothing changes.
        /// </summary>
        public static void SortDoubles(ref List<double> dblArray, ref List<int> indexes)
        {
            if (dblArray.Count < 2)
            {
                return;
            }

            int size = dblArray.Count, i, j, k;
            for (i = 0; i < size - 1; i++)
            {
                // k tracks the smallest value found from position i onward. The strict < keeps the
                // first of equal values, so ties keep their relative start position for the
                // minimum chosen.
                k = i;
                for (j = i + 1; j < size; j++)
                {
                    if (dblArray[j] < dblArray[k])
                    {
                        k = j;
                    }
                }

                // Swapping values and indexes in the same step is what keeps indexes[n] describing
                // dblArray[n]; sorting one list alone would break the caller's lookup through
                // indexes.
                double temp = dblArray[k];
                dblArray[k] = dblArray[i];
                dblArray[i] = temp;
                int itemp = indexes[k];
                indexes[k] = indexes[i];
                indexes[i] = itemp;
            }
        }

        /// <summary>
        /// Walks nested geometry instances and solids. When a solid has exactly two planar faces,
        /// retface is set by position in the face array. The search goes on to the end, so retface
        /// ends up as the last match found, and the method returns true when any match was found.
        /// </summary>
        private static bool InquireGeometry(ref Face retface, GeometryElement geoElement, Element elem, XYZ pt)
        {
            // Both the geometry and the element are needed; either being null ends the search for
            // this branch with false.
            if (null == geoElement || null == elem)
            {
                return false;
            }

            // The first MoveNext only tests that the geometry holds at least one object; Reset
            // then rewinds so the loop below visits every object from the start.
            IEnumerator<GeometryObject> geo2Enumerator = geoElement.GetEnumerator();
            if (!(null != geoElement && geo2Enumerator.MoveNext()))
            {
                return false;
            }


            bool found = false;
            geo2Enumerator.Reset();
            while (geo2Enumerator.MoveNext())
            {
                GeometryObject current2 = geo2Enumerator.Current;
                if (current2 is GeometryInstance)
                {
                    GeometryInstance instance = (GeometryInstance)current2;
                    // Nested instances are searched by recursion into their symbol geometry. The
                    // result is ORed with found so a hit deeper down is not lost when later
                    // objects have no match.
                    found = InquireGeometry(ref retface, instance.SymbolGeometry, elem, pt) || found;
                }
                else if (!(current2 is Solid))
                {
                    continue;
                }

                // A GeometryInstance falls through to here too, but the as-cast gives null for it,
                // so only real solids reach the face test.
                Solid solid = current2 as Solid;
                if (null != solid)
                {
                    FaceArray facearray = solid.Faces;
                    if (!facearray.IsEmpty)
                    {
                        // catname is filled from the category name when both the category and the
                        // element name exist, and stays empty otherwise.
                        string catname = string.Empty;
                        if (null != elem.Category && null != elem.Name)
                        {
                            catname = elem.Category.Name;
                        }

                        List<double> distances = new List<double>();
                        List<int> indexList = new List<int>();
                        int i = 0;
                        // Only planar faces are measured, from each face's origin to pt. i counts
                        // planar faces only, so indexList holds 0, 1, ... in planar-face order.
                        foreach (Face face in facearray)
                        {
                            if (face is PlanarFace)
                            {
                                double d = (face as PlanarFace).Origin.DistanceTo(pt);
                                distances.Add(d);
                                indexList.Add(i);
                                i++;
                            }
                        }

                        // The pick happens only when the solid has exactly two planar faces. For
                        // distances [3.0, 1.5] the face at position 1 is taken, and for [1.5, 3.0]
                        // or a tie the face at position 0.
                        if (indexList.Count == 2) //Get Largest area or larger distance
                        {
                            found = true;
                            if (distances[1] < distances[0])
                            {
                                i = 0;
                                // Here i counts every face in facearray, planar or not, so the
                                // chosen face is the one at that position in the full array.
                                foreach (Face face in facearray)
                                {
                                    if (i == 1)
                                    {
                                        retface = face;
                                    }

                                    i++;
                                }
                            }
                            else
                            {
                                i = 0;
                                foreach (Face face in facearray)
                                {
                                    if (i == 0)
                                    {
                                        retface = face;
                                    }

                                    i++;
                                }
                            }
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Same two-planar-face rule as InquireGeometry, but it returns on the first match.
        /// Geometry is taken as seen in the active view, with references computed so the returned
        /// face can be used as a Reference.
        /// </summary>
        public static bool GetFaceFromElementByPoint(ref Face retface, Element ele, XYZ pt)
        {
            Options opt = new Options();
            opt.View = LINKo7GV.Doc.ActiveView;
            opt.ComputeReferences = true;
            GeometryElement geoElement = ele.get_Geometry(opt);

            // A null geometryElement (nothing to show in the active view) returns false.
            IEnumerator<GeometryObject> geoEnumerator = geoElement?.GetEnumerator();
            if (!(null != geoElement && geoEnumerator.MoveNext()))
            {
                return false;
            }


            geoEnumerator.Reset();
            while (geoEnumerator.MoveNext())
            {
                GeometryObject geomObj = geoEnumerator.Current;
                if (geomObj is GeometryInstance)
                {
                    GeometryInstance instance = (GeometryInstance)geomObj;
                    // For instances, the nested search runs through InquireGeometry. A true result
                    // returns at once, and otherwise the loop goes on to the next geometry object.
                    if (InquireGeometry(ref retface, instance.SymbolGeometry, ele, pt))
                    {
                        return true;
                    }
                }
                else if (!(geomObj is Solid))
                {
                    continue;
                }

                // As in InquireGeometry, an instance falls through and the as-cast yields null, so
                // only solids run the face test below.
                Solid sld = geomObj as Solid;
                if (null != sld)
                {
                    FaceArray face_arr = sld.Faces;
                    if (!face_arr.IsEmpty)
                    {
                        List<double> distances1 = new List<double>();
                        List<int> index1 = new List<int>();
                        int i = 0;

                        foreach (Face t in face_arr)
                        {
                            if (t is PlanarFace)
                            {
                                double d = (t as PlanarFace).Origin.DistanceTo(pt);
                                distances1.Add(d);
                                index1.Add(i);
                                i++;
                            }
                        }

                        // With exactly two planar faces, position 1 wins when it is strictly
                        // nearer pt, and position 0 otherwise. The face is then chosen by its
                        // position in the full face array and returned at once.
                        if (index1.Count == 2) //Get Largest area or larger distance
                        {
                            if (distances1[1] < distances1[0])
                            {
                                i = 0;
                                foreach (Face t in face_arr)
                                {
                                    if (i == 1)
                                    {
                                        retface = t;
                                        return true;
                                    }

                                    i++;
                                }
                            }
                            else
                            {
                                i = 0;
                                foreach (Face t in face_arr)
                                {
                                    if (i == 0)
                                    {
                                        retface = t;
                                        return true;
                                    }

                                    i++;
                                }
                            }
                        }
                    }
                }
            }


            // Reached when no object yields a solid or instance with exactly two planar faces;
            // retface is then left as the caller passed it.
            return false;
        }

        /// <summary>
        /// True only when tempPt1 is strictly nearer startPt than tempPt2, so equal distances give
        /// false.
        /// </summary>
        public static bool PointIsClosest(XYZ startPt, XYZ tempPt1, XYZ tempPt2)
        {
            return (startPt.DistanceTo(tempPt1) < startPt.DistanceTo(tempPt2));
        }


        /// <summary>
        /// Selection sort of ptArray in place, nearest to ptOr first. For ptOr (0,0,0) and points
        /// (5,0,0), (1,0,0), (3,0,0) the result is (1,0,0), (3,0,0), (5,0,0). Fewer than two points
        /// leaves the list unchanged.
        /// </summary>
        public static void SortPoints(ref List<XYZ> ptArray, XYZ ptOr)
        {
            if (ptArray.Count < 2)
            {
                return;
            }

            int i = 0;
            int j = 0;
            int k = 0;


            XYZ temp, temp2, temp1;
            int size = ptArray.Count;
            for (i = 0; i < size - 1; i++)
            {
                k = i;
                for (j = i + 1; j < size; j++)
                {
                    temp = ptArray[j];
                    temp2 = ptArray[k];
                    // k moves only when ptArray[j] is strictly nearer than the current best, so
                    // among equally distant points the earliest one is kept as the minimum.
                    if (PointIsClosest(ptOr, temp, temp2))
                    {
                        k = j;
                    }
                }

                temp1 = ptArray[k];
                ptArray[k] = ptArray[i];
                ptArray[i] = temp1;
            }
        }

        /// <summary>
        /// Returns the connector set of an MEP family instance, MEP system or MEP curve, checked in
        /// that order. Null input, any other element type, or an exception while reading gives
        /// null, so callers test for null before looping.
        /// </summary>
        public static ConnectorSet GetConnectors(Element element)
        {
            if (element == null)
            {
                return null;
            }

            try
            {
                // Get the connectors of the element if it is a family instance.
                if (element is FamilyInstance instance && instance.MEPModel?.ConnectorManager != null)
                {
                    return instance.MEPModel.ConnectorManager.Connectors;
                }

                if (element is MEPSystem system)
                {
                    return system.ConnectorManager.Connectors;
                }

                if (element is MEPCurve curve)
                {
                    return curve.ConnectorManager.Connectors;
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }


        /// <summary>
        /// Looks up s in a list of "name=value" strings. The match on the name is exact and
        /// case-sensitive, and the first match wins. An entry such as "a=b=c" splits into three
        /// fields and is skipped. No match gives an empty string.
        /// </summary>
        public static string GetValueFromProp(List<string> PropNames, string s)
        {
            foreach (string u in PropNames)
            {
                string[] fields = u.Split('=');
                if (2 == fields.Length && fields[0].Equals(s))
                {
                    return fields[1];
                }
            }

            return "";
        }


        /// <summary>
        /// Inside a transaction on the active document, and only when that document is a family
        /// document, it passes each structural column element to
        /// FamilyInstanceCreator.CheckSelectedElement. Exceptions inside the transaction are
        /// swallowed.
        /// </summary>
        public static void EditFamilyFile(string file, UIApplication app)
        {
            using (Transaction trans = new Transaction(LINKo7GV.Doc))
            {
                if (trans.Start("LoadSymbol") == TransactionStatus.Started)
                {
                    try
                    {
                        if (LINKo7GV.Doc.IsFamilyDocument)
                        {
                            FamilyInstanceCreator fic = new FamilyInstanceCreator(app);
                            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
                            collector.OfCategory(BuiltInCategory.OST_StructuralColumns);


                            foreach (Element el in collector)
                            {
                                fic.CheckSelectedElement(el);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Clears both passed-UID collections together so they stay paired by position, then calls
        /// SchemaUtils.SetAllUID. When the saved state is null the clear is skipped but SetAllUID
        /// still runs.
        /// </summary>
        public static void GetAllImportedEntities()
        {
            if (LINKo7CurrentGlobalVars._savedState != null)
            {
                LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Clear();
                LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Clear();
            }

            FenveLor.Models.SchemaUtils.SetAllUID();
        }

        public static double GetScalefactor()
        {
            return 1.0;
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" reads as 1.5 whatever the user's locale.
        /// Null, "NaN" or an infinite result give 1.0. A string that fails to parse, such as "abc",
        /// leaves dResult at 0 and returns 0.
        /// </summary>
        public static double ConvertToDouble(string Value)
        {
            if (Value == null)
            {
                return 1.0;
            }

            double dResult = 0;
            double.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out dResult);
            if (double.IsNaN(dResult) || double.IsInfinity(dResult))
            {
                return 1.0;
            }

            // Multiplied by GetScalefactor, which returns 1.0, so the parsed value passes through
            // unchanged.
            return dResult * GetScalefactor();
        }

        /// <summary>
        /// Reads the four named string fields from the element's entity in the schema whose GUID is
        /// SchemaUtils.m_csAutoCADPlant3DGUID. When the schema is not registered in this session,
        /// plnt is left untouched. When the entity is missing or invalid, only ShortDescription is
        /// set, to the element name.
        /// </summary>
        public static void GetPlant3DData(Element ele, ref Plant3DPartData plnt)
        {
            Schema schema = Schema.Lookup(new Guid(FenveLor.Models.SchemaUtils.m_csAutoCADPlant3DGUID));
            if (schema != null)
            {
                Entity dEntity = ele.GetEntity(schema);
                if (dEntity != null)
                {
                    if (dEntity.IsValid())
                    {
                        plnt.LineNumberTag = dEntity.Get<string>("LineNumberTag");
                        plnt.ShortDescription = dEntity.Get<string>("ShortDescription");
                        plnt.NominalDiameter = dEntity.Get<string>("NominalSize");
                        plnt.PartSizeLongDesc = dEntity.Get<string>("PartSizeLongDesc");
                    }
                    else
                    {
                        plnt.ShortDescription = ele.Name;
                    }
                }
                else
                {
                    plnt.ShortDescription = ele.Name;
                }
            }
        }

        /// <summary>
        /// Reads a string value from a fixed key under HKEY_CURRENT_USER. It returns true only for
        /// a non-empty string. A missing key makes GetValue return null, which becomes "" and
        /// false. A missing value gives the default "" and false. A non-string value makes the cast
        /// throw, which the catch turns into false.
        /// </summary>
        public static bool ReadFromRegistry1(string csKey, ref string csValue)
        {
            try
            {
                const string csRegestryFolder = "HKEY_CURRENT_USER" + @"\SOFTWARE\Microsoft\Notepad\";
                csValue = (string)Registry.GetValue(csRegestryFolder, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                else if (csValue.Length == 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static void WriteToRegistry1(string csKey, string csValue)
        {
            try
            {
                RegistryKey rk = Registry.CurrentUser;
                // CreateSubKey opens the key or creates it if absent. Of the two SetValue calls,
                // the second one, with csValue, is the one whose value remains. Any registry error
                // is swallowed.
                rk.CreateSubKey(@"SOFTWARE\Microsoft\Notepad\").SetValue(csKey, RegistryValueKind.String);
                rk.CreateSubKey(@"SOFTWARE\Microsoft\Notepad\").SetValue(csKey, csValue, RegistryValueKind.String);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the ref outputs from the entity's curve. A CEStructuralMember sets both points,
        /// their length and a framing or column category. A CEFooting sets only pt1 and the
        /// foundation category, leaving dlength and pt2 as passed. Any other curve type, a null
        /// curve or an exception gives false.
        /// </summary>
        public static bool SetStructuralGemoetrydata(ElementMapping _OneElement, ref double dlength, ref XYZ pt1,
            ref XYZ pt2, ref BuiltInCategory Category)
        {
            try
            {
                if (_OneElement.ExportEnt._Curve != null && (_OneElement.ExportEnt._Curve is CEStructuralMember))
                {
                    CEStructuralMember str = _OneElement.ExportEnt._Curve as CEStructuralMember;
                    pt1 = new XYZ(str.StartPt.x, str.StartPt.y, str.StartPt.z);
                    pt2 = new XYZ(str.EndPt.x, str.EndPt.y, str.EndPt.z);
                    dlength = pt1.DistanceTo(pt2);
                    Category = BuiltInCategory.OST_StructuralFraming;

                    const double eps = 0.1; // Tolerance for Z value comparison
                    // Any end-to-end height difference over 0.1 model units counts as a column.
                    // For example (0,0,0) to (0,0,10) becomes OST_StructuralColumns, while (0,0,0)
                    // to (10,0,0.05) stays OST_StructuralFraming. The slope itself is not checked.
                    if (Math.Abs(pt1.Z - pt2.Z) > eps)
                    {
                        Category = BuiltInCategory.OST_StructuralColumns;
                    }

                    return true;
                }
                else if (_OneElement.ExportEnt._Curve != null && _OneElement.ExportEnt._Curve is CEFooting)
                {
                    CEFooting str = _OneElement.ExportEnt._Curve as CEFooting;
                    pt1 = new XYZ(str.Position.x, str.Position.y, str.Position.z);
                    Category = BuiltInCategory.OST_StructuralFoundation;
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
        /// Loads the symbol named LINKo7GV._SymbolName from the family file at LINKo7GV._SymbolPath
        /// and stores it in the saved state. The stored type is cleared first, so an empty path or
        /// a failed load returns false and leaves no earlier symbol behind.
        /// </summary>
        public static bool GetFamilySymbol()
        {
            try
            {
                if (!LINKo7GV.Doc.IsValidObject)
                {
                    return false;
                }

                string txtSymbolPath = LINKo7GV._SymbolPath;
                LINKo7CurrentGlobalVars._savedState.familyType = null;
                Document doc = LINKo7GV.Doc;
                FamilySymbol familyType = null;
                if (txtSymbolPath.Length > 0)
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        if (trans.Start("LoadSymbol") == TransactionStatus.Started)
                        {
                            try
                            {
                                // The load runs inside its own transaction, so the caller must not
                                // have another transaction open on this document. An exception
                                // inside it is swallowed, and the result is read back from the
                                // saved state below.
                                doc.LoadFamilySymbol(txtSymbolPath, LINKo7GV._SymbolName,
                                    new FamilyLoadOptions(), out familyType);
                                if (familyType != null)
                                {
                                    LINKo7CurrentGlobalVars._savedState.familyType = familyType;
                                }

                                trans.Commit();
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                return LINKo7CurrentGlobalVars._savedState.familyType != null;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// True when the segment is vertical within 0.01 of length. For (0,0,0) to (0.1,0,10) the
        /// length is about 10.0005 against a height of 10, a difference of 0.0005, so true. A
        /// horizontal segment of length 10 gives a difference of 10, so false.
        /// </summary>
        public static bool IsColumn(XYZ pt1, XYZ pt2)
        {
            double ptDist = pt1.DistanceTo(pt2);
            double cdiff = Math.Abs(pt1.Z - pt2.Z);
            if (Math.Abs(ptDist - cdiff) <= 0.01)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gives an element a solid colour override in the active view of the active UI document.
        /// It does nothing when colour import is off (LINKo7GV.IncludeColor) or when the colour is
        /// (0,0,0), so pure black is never applied.
        /// </summary>
        public static void ApplyColorInVew(ElementId id, int Red, int Green, int Blue)
        {
            if (!LINKo7GV.IncludeColor)
            {
                return;
            }

            if (Red == 0 && Green == 0 && Blue == 0)
            {
                return;
            }

            // A channel above 255 is divided by 255 with integer division, so 510 becomes 2 and
            // 300 becomes 1. Values 0 to 255 are kept as given before the byte cast.
            if (Red > 255)
            {
                Red /= 255;
            }

            if (Green > 255)
            {
                Green /= 255;
            }

            if (Blue > 255)
            {
                Blue /= 255;
            }

            Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color((byte)Red, (byte)Green, (byte)Blue);
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            // Takes the first fill pattern whose name contains "Solid". First() throws when there
            // is none, and the exception reaches the caller.
            Element elem = new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(FillPatternElement)).Where(q => q.Name.Contains("Solid")).First();
            // The same colour is set on surface background and foreground patterns and on
            // projection and cut lines, so the element reads as one flat colour in both plan and
            // section.
            ogs.SetSurfaceBackgroundPatternColor(color);
            ogs.SetSurfaceForegroundPatternColor(color);
            ogs.SetSurfaceForegroundPatternId(elem.Id);
            ogs.SetProjectionLineColor(color);
            ogs.SetCutLineColor(color);
            Autodesk.Revit.DB.Options option = LINKo7GV.Doc.Application.Create.NewGeometryOptions();
            option.View = LINKo7GV.Doc.ActiveView;
            option.ComputeReferences = true;

            // SetElementOverrides changes the document, so the caller must have a transaction open
            // on that document.
            LINKo7CurrentGlobalVars.m_UIApplication.ActiveUIDocument.Document.ActiveView.SetElementOverrides(id, ogs);
        }

        /// <summary>
        /// Same override as ApplyColorInVew, but without the IncludeColor check, so it applies
        /// whenever the colour is not (0,0,0). The same over-255 division and transaction needs
        /// apply.
        /// </summary>
        public static void ChangeColorInVew(ElementId id, int Red, int Green, int Blue)
        {
            if (Red == 0 && Green == 0 && Blue == 0)
            {
                return;
            }

            if (Red > 255)
            {
                Red /= 255;
            }

            if (Green > 255)
            {
                Green /= 255;
            }

            if (Blue > 255)
            {
                Blue /= 255;
            }

            Autodesk.Revit.DB.Color color = new Autodesk.Revit.DB.Color((byte)Red, (byte)Green, (byte)Blue);
            OverrideGraphicSettings ogs = new OverrideGraphicSettings();
            Element elem = new FilteredElementCollector(LINKo7GV.Doc).OfClass(typeof(FillPatternElement)).Where(q => q.Name.Contains("Solid")).First();
            ogs.SetSurfaceBackgroundPatternColor(color);
            ogs.SetSurfaceForegroundPatternColor(color);
            ogs.SetSurfaceForegroundPatternId(elem.Id);
            ogs.SetProjectionLineColor(color);
            ogs.SetCutLineColor(color);

            Autodesk.Revit.DB.Options option = LINKo7GV.Doc.Application.Create.NewGeometryOptions();
            option.View = LINKo7GV.Doc.ActiveView;
            option.ComputeReferences = true;

            LINKo7CurrentGlobalVars.m_UIApplication.ActiveUIDocument.Document.ActiveView.SetElementOverrides(id, ogs);
        }


        /// <summary>
        /// HostUId has the form "host[]slave". It returns the ElementIds of the family instances
        /// whose stored GUID equals either part, at most two. For "A12[]B34", Split('[') gives
        /// "A12" and "]B34", and Substring(1) removes the ']' to leave "B34".
        /// </summary>
        public static List<ElementId> GetConnectionBeamColumnIds(string HostUId)
        {
            List<ElementId> ids = new List<ElementId>();
            // IndexOf <= 0 rejects strings without "[]" and also those that begin with it, since
            // an empty host part would give index 0. Either way the result is an empty list.
            if (HostUId.IndexOf("[]") <= 0)
            {
                return ids;
            }

            string[] fields = HostUId.Split('[');
            // A second '[' anywhere in the string makes more than two fields, so the method
            // returns an empty list.
            if (fields.Length == 2)
            {
                string hostUId = fields[0];
                string slaveUId = fields[1].Substring(1, fields[1].Length - 1);
                FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
                ICollection<Element> list = collector.OfClass(typeof(FamilyInstance)).ToElements();
                foreach (Element inst in list)
                {
                    Entity dEntity = null;
                    // The schema lookup is repeated for each instance. Instances without a valid
                    // entity under the basic GUID schema are skipped.
                    Schema schema = Schema.Lookup(new Guid(FenveLor.Models.SchemaUtils.m_csBasicGUID));
                    if (schema != null && inst.IsValidObject)
                    {
                        dEntity = inst.GetEntity(schema);
                        if (dEntity.IsValid())
                        {
                            string strData = dEntity.Get<string>("GUID");
                            if (hostUId.Equals(strData))
                            {
                                ids.Add(inst.Id);
                                // It stops as soon as two ids are found. If host and slave share
                                // one GUID, a single instance can be added twice and end the
                                // search by itself.
                                if (ids.Count == 2)
                                {
                                    return ids;
                                }
                            }

                            if (slaveUId.Equals(strData))
                            {
                                ids.Add(inst.Id);
                                if (ids.Count == 2)
                                {
                                    return ids;
                                }
                            }
                        }
                    }
                }
            }

            return ids;
        }


        /// <summary>
        /// Exact, case-sensitive match on the level name, over the levels returned by
        /// RevmoLevel.GetAlllevels. The first match is written to l, and l is left unchanged when
        /// there is none.
        /// </summary>
        public static bool GetLevelFromName(string name, ref Level l)
        {
            List<Level> alllevels = new List<Level>();
            RevmoLevel.GetAlllevels(ref alllevels);
            foreach (Level level in alllevels)
            {
                if (level.Name.Equals(name))
                {
                    l = level;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// l must be non-null on entry, since its elevation is the start point. It walks the levels
        /// in the order GetAlllevels returns them. Negative elevations are appended to diffs, and
        /// non-negative ones above the start elevation are counted. On the second such level, l is
        /// set to it and the method returns true. With fewer than two, l holds the last one found,
        /// or its input, and the result is false.
        /// </summary>
        public static bool FindFirstNonZeroLevel(ref Level l, ref List<double> diffs)
        {
            double saved = l.Elevation;
            List<Level> alllevels = new List<Level>();
            RevmoLevel.GetAlllevels(ref alllevels);
            int imatches = 0;
            foreach (Level level in alllevels)
            {
                if (level.Elevation >= 0)
                {
                    if (level.Elevation > saved)
                    {
                        l = level;
                        imatches++;
                        if (imatches == 2)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    diffs.Add(level.Elevation);
                }
            }

            return false;
        }

        /// <summary>
        /// Finds a wall whose location curve matches the segment pt1-pt2 within 10% of its length,
        /// in either direction. For a 10-unit segment, the wall must be 9 to 11 long, and each end
        /// must lie within about 1 unit of the matching end.
        /// </summary>
        public static Wall GetWallFromPoints(XYZ pt1, XYZ pt2)
        {
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            ICollection<Element> list = collector.OfClass(typeof(Wall)).ToElements();
            foreach (Element inst in list)
            {
                Wall w = inst as Wall;
                LocationCurve lcw = w.Location as LocationCurve;
                if (lcw != null)
                {
                    Curve c = lcw.Curve;
                    double dOrg = pt1.DistanceTo(pt2);
                    XYZ pt11 = c.GetEndPoint(0);
                    XYZ pt22 = c.GetEndPoint(1);
                    double dCur = pt11.DistanceTo(pt22);
                    // The first test compares lengths, and the second compares endpoints in both
                    // pairings (pt1 with start and pt2 with end, or the reverse), so a wall drawn
                    // the other way round still matches.
                    if (Math.Abs(dOrg - dCur) < (dOrg * .1))
                    {
                        if (((pt1.DistanceTo(pt11) < (dOrg * .1)) && (pt2.DistanceTo(pt22) < (dCur * .1))) || ((pt1.DistanceTo(pt22) < (dOrg * .1)) && (pt2.DistanceTo(pt11) < (dCur * .1))))
                        {
                            return w;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first wall whose basic-schema entity has a "GUID" field exactly equal to
        /// HostUId (case-sensitive), or null. When the schema is not registered, no wall can match.
        /// </summary>
        public static Wall GetWallFromUID(string HostUId)
        {
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            ICollection<Element> list = collector.OfClass(typeof(Wall)).ToElements();
            foreach (Element inst in list)
            {
                Wall w = inst as Wall;
                Entity dEntity = null;
                Schema schema = Schema.Lookup(new Guid(FenveLor.Models.SchemaUtils.m_csBasicGUID));
                if (schema != null && inst.IsValidObject)
                {
                    dEntity = inst.GetEntity(schema);
                    if (dEntity.IsValid())
                    {
                        string strData = dEntity.Get<string>("GUID");
                        if (HostUId.Equals(strData))
                        {
                            return w;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// For each wall, casts a ray upward from pt against wall faces in the first non-template
        /// 3D view, and returns the wall the ray hit.
        /// </summary>
        public static Wall GetWallFromPoint(XYZ pt)
        {
            FilteredElementCollector collector = new FilteredElementCollector(LINKo7GV.Doc);
            ICollection<Element> list = collector.OfClass(typeof(Wall)).ToElements();
            foreach (Element inst in list)
            {
                Wall w = inst as Wall;
                LocationCurve lcw = w.Location as LocationCurve;
                // lcw is used without a null check, so a wall without a location curve throws
                // here.
                Curve c = lcw.Curve;
                if (c != null)
                {
                    // The ray starts at pt and points straight up (+Z). Because neither it nor the
                    // view depends on w, the first wall with a curve decides the outcome, and the
                    // loop exists only to find that wall.
                    XYZ direction = XYZ.BasisZ;
                    FilteredElementCollector colector =
                        new FilteredElementCollector(LINKo7GV.Doc);
                    Func<View3D, bool> isNotTemplate = v3 => !v3.IsTemplate;
                    // First() throws when the document holds no non-template 3D view, so the null
                    // check below never sees a missing view.
                    View3D view3D = colector.OfClass(typeof(View3D)).Cast<View3D>()
                        .First(isNotTemplate);
                    if (view3D != null)
                    {
                        // Only wall faces are hit, and only as seen in view3D, so walls hidden in
                        // that view cannot be found.
                        ReferenceIntersector referenceIntersector =
                            new ReferenceIntersector(new
                                ElementCategoryFilter(BuiltInCategory
                                    .OST_Walls), FindReferenceTarget.Face,
                                view3D);

                        ReferenceWithContext closestReference =
                            referenceIntersector.FindNearest(pt, direction);
                        if (closestReference != null)
                        {
                            Reference reference =
                                closestReference.GetReference();
                            if (reference != null)
                            {
                                XYZ rePt = reference.GlobalPoint;
                                return LINKo7GV.Doc.GetElement(reference.ElementId) as Wall;
                            }
                        }
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Every path returns Category1 unchanged, whether or not it is in the listed categories.
        /// </summary>
        public static BuiltInCategory GetCategoryFromInt(Autodesk.Revit.DB.BuiltInCategory Category1)
        {
            if ((int)Category1 == (int)BuiltInCategory.OST_GenericModel ||
                (int)Category1 == (int)BuiltInCategory.OST_PipeCurves ||
                (int)Category1 == (int)BuiltInCategory.OST_DuctCurves ||
                (int)Category1 == (int)BuiltInCategory.OST_StructuralFraming ||
                (int)Category1 == (int)BuiltInCategory.OST_RebarShape ||
                (int)Category1 == (int)BuiltInCategory.OST_Rebar ||
                (int)Category1 == (int)BuiltInCategory.OST_StructuralFoundation)
            {
                // We Treat those Categories in The Default
                return Category1;
            }

            return Category1;
        }


        /// <summary>
        /// Only lines and arcs can be reversed by CreateReversedCurve; any other curve makes it
        /// return null.
        /// </summary>
        public static bool SupportsLoopUtilities(Autodesk.Revit.DB.Curve curve)
        {
            return (curve is Autodesk.Revit.DB.Line) || (curve is Autodesk.Revit.DB.Arc);
        }


        /// <summary>
        /// A line becomes a new bound line from end to start. An arc is rebuilt through its ends
        /// swapped and its point at normalized parameter 0.5, so it keeps the same shape and runs
        /// the other way.
        /// </summary>
        private static Autodesk.Revit.DB.Curve CreateReversedCurve(Autodesk.Revit.DB.Curve orig)
        {
            if (!SupportsLoopUtilities(orig))
            {
                return null;
            }

            if (orig is Autodesk.Revit.DB.Line)
            {
                return Autodesk.Revit.DB.Line.CreateBound(orig.GetEndPoint(1), orig.GetEndPoint(0));
            }
            else if (orig is Autodesk.Revit.DB.Arc)
            {
                return Autodesk.Revit.DB.Arc.Create(orig.GetEndPoint(1), orig.GetEndPoint(0), orig.Evaluate(.5, true));
            }

            return null;
        }


        /// <summary>
        /// Orders curves in place into a chain where each curve's end (within 0.001) meets the next
        /// curve's start. A curve that meets by its end instead is reversed before it is placed.
        /// Curves that are neither line nor arc come back null when reversed.
        /// </summary>
        public static void SortListOfCurves(ref List<Autodesk.Revit.DB.Curve> curves)
        {
            int size = curves.Count;
            for (int i = 0; i < size; ++i)
            {
                // For position i the search covers only later curves. The first one found touching
                // curves[i]'s end is moved to position i + 1, and the rest keep their order.
                Autodesk.Revit.DB.XYZ xyzI = curves[i].GetEndPoint(1);
                for (int j = i + 1; j < size; ++j)
                {
                    Autodesk.Revit.DB.XYZ xyzJ = curves[j].GetEndPoint(0);
                    if (.001 > xyzJ.DistanceTo(xyzI))
                    {
                        // It is already in place, so no swap is needed.
                        if (i + 1 == j)
                        {
                            break;
                        }

                        Autodesk.Revit.DB.Curve temp1 = curves[i + 1];
                        curves[i + 1] = curves[j];
                        curves[j] = temp1;
                        break;
                    }

                    xyzJ = curves[j].GetEndPoint(1);
                    if (.001 > xyzJ.DistanceTo(xyzI))
                    {
                        if (i + 1 == j)
                        {
                            // The touching curve is at i + 1 but runs the wrong way, so it is
                            // replaced by its reversed copy.
                            curves[i + 1] = CreateReversedCurve(curves[j]);
                            break;
                        }

                        Autodesk.Revit.DB.Curve temp2 = curves[i + 1];
                        // The reversed copy goes to i + 1, and the curve that was there moves to
                        // j, so no curve is lost from the list.
                        curves[i + 1] = CreateReversedCurve(curves[j]);
                        curves[j] = temp2;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the lower level of the first consecutive pair in GetAlllevels order whose
        /// half-open range holds pt.Z, lower inclusive and upper exclusive. With levels at 0 and
        /// 10, Z = 10 does not match that pair. The top level can match only as the lower of a
        /// pair, so a point above it falls through to level creation.
        /// </summary>
        public static bool GetLevelFromPoint(XYZ pt, ref LINKo7Level level)
        {
            List<Level> alllevels = new List<Level>();
            RevmoLevel.GetAlllevels(ref alllevels);
            for (int i = 0; i < alllevels.Count - 1; i++)
            {
                Level lower = alllevels[i];
                Level upper = alllevels[i + 1];
                if (pt.Z >= lower.Elevation && pt.Z < upper.Elevation)
                {
                    level = new LINKo7Level();
                    level.Name = lower.Name;
                    level.Elevation = lower.Elevation;
                    level.OID = lower.Id;
                    return true;
                }
            }

            // When no pair matches, a new level is made at pt.Z through CreateLevelNoTrans, and
            // this method opens no transaction for it. The result is true on every path, even when
            // creation fails and level is left unset.
            try
            {
                RevmoLevel revlevel = new RevmoLevel();
                Level crLevel = revlevel.CreateLevelNoTrans(pt.Z, 0);
                level = new LINKo7Level();
                level.Name = crLevel.Name;
                level.Elevation = crLevel.Elevation;
                level.OID = crLevel.Id;

                return true;
            }
            catch (Exception e)
            {
            }

            return true;
        }

        /// <summary>
        /// Matches the first level within 0.1 of pt.Z, in either direction, instead of a range. For
        /// levels at 0 and 10, Z = 9.95 picks the level at 10 and Z = 5 creates a new level. It
        /// returns true on every path, like GetLevelFromPoint.
        /// </summary>
        public static bool GetLevelFromPoint1(XYZ pt, ref LINKo7Level level)
        {
            List<Level> alllevels = new List<Level>();
            RevmoLevel.GetAlllevels(ref alllevels);
            for (int i = 0; i < alllevels.Count; i++)
            {
                Level l = alllevels[i];
                if (Math.Abs(pt.Z - l.Elevation) < 0.1)
                {
                    level = new LINKo7Level();
                    level.Name = l.Name;
                    level.Elevation = l.Elevation;
                    level.OID = l.Id;
                    return true;
                }
            }

            try
            {
                RevmoLevel revlevel = new RevmoLevel();
                Level crLevel = revlevel.CreateLevelNoTrans(pt.Z, 0);
                level = new LINKo7Level();
                level.Name = crLevel.Name;
                level.Elevation = crLevel.Elevation;
                level.OID = crLevel.Id;

                return true;
            }
            catch (Exception e)
            {
            }

            return true;
        }

        /// <summary>
        /// Reuses a sketch plane whose origin and normal match, as judged by RevmoEqual.Point, or
        /// creates one. SketchPlane.Create changes the document, so a transaction must be open. Any
        /// exception is rethrown as "Error 55: " plus the message.
        /// </summary>
        public static bool CreateSketchPlane(XYZ normal, XYZ origin, ref SketchPlane plane)
        {
            bool result = false;
            try
            {
                if (!SketchPlaneExists(LINKo7GV.Doc, normal, origin, ref plane))
                {
                    //We have to find the workplane based on the normal
                    Plane geomPlane = Plane.CreateByNormalAndOrigin(normal, origin);
                    if (geomPlane != null)
                    {
                        plane = SketchPlane.Create(LINKo7GV.Doc, geomPlane);
                        if (plane != null)
                        {
                            result = true;
                        }
                    }
                }
                else
                {
                    result = true;
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error 55: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Returns a unit vector perpendicular to p→q. For p (0,0,0) and q (1,0,0), crossing with
        /// +Z gives (0,-1,0). A nearly vertical segment such as (0,0,0) to (0,0,1) uses +Y instead,
        /// giving (-1,0,0), because crossing a vertical line with +Z would give zero length.
        /// </summary>
        public static XYZ GetNormalFrom2Pts(XYZ p, XYZ q)
        {
            // First Check if Pts are the same
            if (p.DistanceTo(q) < .001)
            {
                return null;
            }

            XYZ direction;
            XYZ refDir;
            direction = q - p;
            refDir = Math.Abs(direction.X) + Math.Abs(direction.Y) <= .001
                ? XYZ.BasisY
                : XYZ.BasisZ;
            return (direction.CrossProduct(refDir)).Normalize();
        }

        /// <summary>
        /// Returns an existing matching plane or creates one. CreateSketchPlane runs the existence
        /// check again before it creates.
        /// </summary>
        public static SketchPlane GetSketchPlane(XYZ normal, XYZ origin)
        {
            SketchPlane plane = null;
            if (!SketchPlaneExists(LINKo7GV.Doc, normal, origin, ref plane))
            {
                CreateSketchPlane(normal, origin, ref plane);
            }

            return plane;
        }

        /// <summary>
        /// Compares each sketch plane's origin and normal with RevmoEqual.Point. Both must match,
        /// so a plane with the same origin but a flipped normal counts as different.
        /// </summary>
        public static bool SketchPlaneExists(Document doc, XYZ normal, XYZ origin, ref SketchPlane plane)
        {
            List<Element> sketchPlanes = new List<Element>();
            var collector = new FilteredElementCollector(doc);
            sketchPlanes.AddRange(collector.OfClass(typeof(SketchPlane)).ToElements());
            foreach (Element p in sketchPlanes)
            {
                SketchPlane sp = (SketchPlane)p;
                //This will be null if it is based on a cylindrical face, for example.
                Plane geomPlane = sp.GetPlane();
                if (geomPlane != null)
                {
                    if (RevmoEqual.Point(origin, geomPlane.Origin) && RevmoEqual.Point(normal, geomPlane.Normal))
                    {
                        plane = sp;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tags an element with its UID and time through SchemaUtils.SetBasicGuid. For import runs,
        /// when bFromCommand is false, it also bumps a per-name count and records the UID. Walls,
        /// floors and family instances also get the current rotation and cardinal values as
        /// strings. Exceptions are swallowed, so a failed tag leaves no error.
        /// </summary>
        public static void AddAutoCADGUID(Element ele, string csUID, string csTime, bool bFromCommand = false)
        {
            if (ele == null)
            {
                return;
            }

            try
            {
                FenveLor.Models.SchemaUtils.SetBasicGuid(ele, csUID, csTime);
                if (!bFromCommand)
                {
                    bool bFound = false;
                    // LINKo7GV._CreatedElementNames keeps one count per element name, matched
                    // case-sensitively. A name not yet present is added with Number raised from
                    // its initial value.
                    for (int i = 0; i < LINKo7GV._CreatedElementNames.Count; i++)
                    {
                        if (LINKo7GV._CreatedElementNames[i].Category.Equals(ele.Name))
                        {
                            bFound = true;
                            LINKo7GV._CreatedElementNames[i].Number++;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        CreateElemntsResult _One = new CreateElemntsResult();
                        _One.Category = ele.Name;
                        _One.Number++;
                        LINKo7GV._CreatedElementNames.Add(_One);
                    }

                    // The ElementId is appended only when the UID is new to the set. This keeps
                    // PASSEDUIDS and PASSEDUIDS_ElementIds the same length and paired by position,
                    // which ResetPassedElements depends on.
                    if (LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Add(csUID))
                    {
                        LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Add(ele.Id);
                    }
                }

                if (ele is FamilyInstance || ele is Wall || ele is Floor)
                {
                    // The schema is built once per session, on first use. Setting an entity needs
                    // the schema to exist, so this must come before new Entity below.
                    if (Schema.Lookup(new Guid(FenveLor.Models.SchemaUtils.m_csImportElementGUID)) == null)
                    {
                        SchemaBuilder schemaBuilder =
                            new SchemaBuilder(new Guid(FenveLor.Models.SchemaUtils.m_csImportElementGUID));
                        schemaBuilder.SetSchemaName("ImportElementGUID");
                        schemaBuilder.AddSimpleField("ROTATION", typeof(string));
                        schemaBuilder.AddSimpleField("CARDINAL", typeof(string));
                        schemaBuilder.Finish();
                    }

                    Entity dataEnt = new Entity(new Guid(FenveLor.Models.SchemaUtils.m_csImportElementGUID));
                    dataEnt.Set<string>("ROTATION", LINKo7GV._dRotation.ToString());
                    dataEnt.Set<string>("CARDINAL", LINKo7GV._Cardinal.ToString());
                    ele.SetEntity(dataEnt);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static ICollection<Element> GetAllGrids(Document doc)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            ICollection<Element> list = collector.OfClass(typeof(Grid)).ToElements();
            return list;
        }

        /// <summary>
        /// Case-insensitive match of s against grid names. As a side effect it clears the saved
        /// state's SelectedGridNames on every call.
        /// </summary>
        public static bool GridNameExists(string s)
        {
            LINKo7CurrentGlobalVars._savedState.SelectedGridNames.Clear();
            List<Curve> innercurves = new List<Curve>();
            ICollection<Element> grids = GetAllGrids(LINKo7GV.Doc);
            foreach (Grid grid in grids)
            {
                if (grid.Name.Equals(s, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Creates an isometric 3D view named LINKo7GV.View3D if no view has that name. It opens no
        /// transaction, so the caller must have one open. Failures, including no 3D view family
        /// type, are swallowed.
        /// </summary>
        public static void Create3DView1(Document doc)
        {
            try
            {
                View view_1 = null;
                if (!GetViewByName(LINKo7GV.View3D, ref view_1, doc))
                {
                    try
                    {
                        XYZ direction = new XYZ(-1, 1, -1);
                        var viewFamilyTypes = new FilteredElementCollector(LINKo7GV.Doc)
                            .OfClass(typeof(ViewFamilyType))
                            .Cast<ViewFamilyType>()
                            .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
                        View3D v = View3D.CreateIsometric(LINKo7GV.Doc, viewFamilyTypes.Id);
                        v.Name = LINKo7GV.View3D;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the first valid view whose name matches s under a current-culture,
        /// case-insensitive comparison. retView is left as passed when none matches.
        /// </summary>
        public static bool GetViewByName(string s, ref View retView, Document doc)
        {
            foreach (View view in new FilteredElementCollector(doc)
                         .OfCategory(BuiltInCategory.OST_Views))
            {
                if (view.IsValidObject && view.Name.Equals(s, StringComparison.CurrentCultureIgnoreCase))
                {
                    retView = view;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the VectorXYZ overload, there is no null check, so a null point throws.
        /// </summary>
        public static XYZ LKoConvert(PointXYZ pt)
        {
            return new XYZ(pt.x, pt.y, pt.z);
        }

        public static XYZ LKoConvert(VectorXYZ pt)
        {
            if (pt == null)
            {
                return null;
            }

            return new XYZ(pt.x, pt.y, pt.z);
        }

        /// <summary>
        /// With UnitMultiplier 12, (1, 2, 3) becomes (12, 24, 36).
        /// </summary>
        public static void ScalePoint(ref PointXYZ pt)
        {
            // Scales a copy: the caller's variable gets the scaled point, the record keeps its own.
            pt = new PointXYZ(pt.x, pt.y, pt.z);
            pt.x *= LINKo7CurrentGlobalVars._savedState.UnitMultiplier;
            pt.y *= LINKo7CurrentGlobalVars._savedState.UnitMultiplier;
            pt.z *= LINKo7CurrentGlobalVars._savedState.UnitMultiplier;
        }

        /// <summary>
        /// Up to two decimals in the current culture, trailing zeros dropped: 12.3456 gives
        /// "12.35", and 5 gives "5".
        /// </summary>
        public static string GetAngle(double d)
        {
            return String.Format("{0:0.##}", d);
        }

        public static XYZ GetMidPoint(XYZ StartPoint, XYZ EndPoint)
        {
            // Steps half the length from EndPoint toward StartPoint. For (10,0,0) and (0,0,0) it
            // returns (5,0,0). When the two points coincide, the normalized direction is zero
            // length.
            XYZ direction = (StartPoint - EndPoint).Normalize();
            double dLength = StartPoint.DistanceTo(EndPoint) * 0.5;
            return EndPoint + (direction * dLength);
        }

        /// <summary>
        /// Parses s under the document's length units into Revit's internal length value. Without
        /// an open document, d is 1 and the result is false.
        /// </summary>
        public static bool GetLengthD(string s, out double d)
        {
            if (LINKo7GV.Doc == null)
            {
                d = 1;
                return false;
            }

            return UnitFormatUtils.TryParse(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, s, out d);
        }

        /// <summary>
        /// Appends to AllIds, which must already exist, every non-type element that is not a view
        /// and can be hidden in the active view. Ids already in AllIds may be added again.
        /// </summary>
        public static void GetAllElements(ref ICollection<ElementId> AllIds)
        {
            FilteredElementCollector catcollector = new FilteredElementCollector(LINKo7GV.Doc);
            ICollection<ElementId> allElemIds = catcollector.WhereElementIsNotElementType().ToElementIds().ToList();
            foreach (ElementId id in allElemIds)
            {
                Element elem = LINKo7GV.Doc.GetElement(id);
                if (elem.IsValidObject && !(elem is View) && !(elem is View3D) && elem.CanBeHidden(LINKo7GV.Doc.ActiveView))


                {
                    AllIds.Add(id);
                }
            }
        }

        /// <summary>
        /// Writes every level's name and elevation, in GetAlllevels order, to sLvlFile as XML,
        /// replacing any existing file.
        /// </summary>
        public static void GetMaterials(string sLvlFile)
        {
            List<ElementId> mats = new FilteredElementCollector(LINKo7GV.Doc)
                .OfClass(typeof(Material)).ToElementIds().ToList();

            List<LINKo7PLANTMaterial> materials = new List<LINKo7PLANTMaterial>();
            foreach (ElementId id in mats)
            {
                Material mat = LINKo7GV.Doc.GetElement(id) as Material;
                LINKo7PLANTMaterial _One = new LINKo7PLANTMaterial();
                _One.Category = mat.MaterialCategory;
                _One.Class = mat.MaterialClass;
                _One.Name = mat.Name;
                _One.ID = (int)mat.Id.Value;
                materials.Add(_One);
            }


            List<Level> alllevels = new List<Level>();
            List<LINKo7Level> levels = new List<LINKo7Level>();
            RevmoLevel.GetAlllevels(ref alllevels);
            foreach (Level lvl in alllevels)
            {
                LINKo7Level level = new LINKo7Level();
                level.Name = lvl.Name;
                level.Elevation = lvl.Elevation;
                levels.Add(level);
            }

            XmlSerializer _Serializer = new XmlSerializer(levels.GetType());
            StreamWriter sw = new StreamWriter(sLvlFile);
            _Serializer.Serialize(sw, levels);
            sw.Close();
        }

        /// <summary>
        /// Like GetLengthD but returns the number directly. It gives 1 when there is no document or
        /// the text does not parse, so a parse failure cannot be told apart from a true value of 1.
        /// </summary>
        public static double GetLengthD1(string s)
        {
            if (LINKo7GV.Doc == null)
            {
                return 1;
            }

            double d;
            if (UnitFormatUtils.TryParse(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, s, out d))
            {
                return d;
            }

            return 1;
        }

        /// <summary>
        /// Formats an internal length value in the document's length units. It returns "1.0" when
        /// no document is open.
        /// </summary>
        public static string GetLengthS(double d)
        {
            if (LINKo7GV.Doc == null)
            {
                return "1.0";
            }

            return UnitFormatUtils.Format(LINKo7GV.Doc.GetUnits(), SpecTypeId.Length, d, false, new FormatValueOptions());
        }

        /// <summary>
        /// Shows a modal confirm dialog and returns its OK flag once the dialog closes.
        /// </summary>
        public static bool MessageAsk(string s)
        {
            MessageConfirmView w = new MessageConfirmView(s);
            w.ShowDialog();
            if (w.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// CreateSubKey creates the settings key with the csSection subkey if missing. As in
        /// WriteToRegistry1, the second SetValue leaves csValue stored. Unlike that method,
        /// registry errors reach the caller.
        /// </summary>
        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            RegistryKey rk = Registry.CurrentUser;
            rk.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection)
                .SetValue(csKey, RegistryValueKind.String);
            rk.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection).SetValue(csKey,
                csValue, RegistryValueKind.String);
        }

        /// <summary>
        /// Same return rules as ReadFromRegistry1: true only for a non-empty string value. There is
        /// no try here, so a non-string value makes the cast throw to the caller.
        /// </summary>
        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            const string csRegestryFolder = "HKEY_CURRENT_USER" + @"\SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\";
            csValue = (string)Registry.GetValue(csRegestryFolder + csSection, csKey, "");
            if (csValue == null)
            {
                csValue = "";
                return false;
            }
            else if (csValue.Length == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Goes through DisplayMessage1, so it is shown at most once until bMessageDisplayed is
        /// cleared elsewhere.
        /// </summary>
        public static void SymbolErrorMessage(string symbolname)
        {
            DisplayMessage1("Couldn't find family type [ " + symbolname + " ]. Please make sure all family symbols are pre-loaded or non-system family extenal file exists");
        }


        /// <summary>
        /// Opens a family or project file in the Revit application. It returns null when the file
        /// is missing, no application is available, or opening throws. LINKo7GV.OpenFromLibrary is
        /// true only while the open runs.
        /// </summary>
        public static Document GetExternalDocument(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }

            try
            {
                if (LINKo7CurrentGlobalVars.m_UIApplication.Application == null)
                {
                    return null;
                }

                LINKo7GV.OpenFromLibrary = true;
                Document doc = LINKo7CurrentGlobalVars.m_UIApplication.Application.OpenDocumentFile(file);
                LINKo7GV.OpenFromLibrary = false;
                return doc;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds an external definition named name, of the given type, to group in the open shared
        /// parameter file, creating the group if needed. HideWhenNoValue is set on new definitions.
        /// Nothing happens without an open file on disk, and exceptions are swallowed.
        /// </summary>
        public static void CreateSharedParameter(string name, string group, ForgeTypeId type)
        {
            try
            {
                if (LINKo7GV.defFile == null)
                {
                    return;
                }

                if (!File.Exists(LINKo7GV.defFile.Filename))
                {
                    return;
                }

                DefinitionGroup myGroup = LINKo7GV.defFile.Groups[group];
                if (myGroup == null)
                {
                    myGroup = LINKo7GV.defFile.Groups.Create(group);
                }

                Definition myDefinition = myGroup.Definitions[name];
                if (!(myDefinition is Autodesk.Revit.DB.ExternalDefinition))
                {
                    Autodesk.Revit.DB.ExternalDefinitionCreationOptions option =
                        new Autodesk.Revit.DB.ExternalDefinitionCreationOptions(name, type);
                    Autodesk.Revit.DB.Definition d = myGroup.Definitions.Create(option);
                    (d as Autodesk.Revit.DB.ExternalDefinition).HideWhenNoValue = true;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Points the application at MyDocuments + sFile. The join is plain concatenation, so sFile
        /// needs its own leading separator. If the file cannot be opened as a shared parameter
        /// file, it is deleted and recreated empty, then opened again.
        /// </summary>
        public static void SetSharedParametersFile(string sFile, Document _doc)
        {
            if (_doc == null)
            {
                return;
            }

            try
            {
                string spFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                string strSharedFilePath = spFolder + sFile;
                _doc.Application.SharedParametersFilename = strSharedFilePath;
                LINKo7GV.defFile = _doc.Application.OpenSharedParameterFile();
                if (LINKo7GV.defFile == null)
                {
                    if (File.Exists(strSharedFilePath))
                    {
                        File.Delete(strSharedFilePath);
                    }

                    // The folder and its SharedParameters subfolder are created only when the
                    // parent folder is missing, so an existing parent without the subfolder is
                    // left as it is.
                    if (!Directory.Exists(spFolder + "\\Planto3\\"))
                    {
                        Directory.CreateDirectory(spFolder + "\\Planto3\\");
                        Directory.CreateDirectory(spFolder + "\\Planto3\\SharedParameters\\");
                    }

                    File.Create(strSharedFilePath).Close();
                    LINKo7GV.defFile = _doc.Application.OpenSharedParameterFile();
                }
            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Keeps only the UIDs whose paired ElementId still resolves in the document. It depends on
        /// PASSEDUIDS enumerating in the order its entries were added, so that the i1-th UID lines
        /// up with the i1-th ElementId.
        /// </summary>
        public static void ResetPassedElements()
        {
            {
                int i1 = 0;
                HashSet<string> hm = new HashSet<string>();
                List<ElementId> ids = new List<ElementId>();
                foreach (string s in LINKo7CurrentGlobalVars._savedState.PASSEDUIDS)
                {
                    ElementId elid = LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds[i1];
                    try
                    {
                        // GetElement returns null for deleted elements. An exception for an id is
                        // swallowed, and that pair is dropped like a deleted one.
                        if (LINKo7GV.Doc.GetElement(elid) != null)
                        {
                            hm.Add(s);
                            ids.Add(elid);
                        }
                    }
                    catch
                    {
                    }

                    i1++;
                }

                // Both collections are cleared and refilled together from hm and ids, which were
                // filled in step, so the position pairing stays intact.
                LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Clear();
                LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Clear();
                i1 = 0;
                foreach (string s in hm)
                {
                    LINKo7CurrentGlobalVars._savedState.PASSEDUIDS.Add(s);
                    LINKo7CurrentGlobalVars._savedState.PASSEDUIDS_ElementIds.Add(ids[i1]);
                    i1++;
                }
            }
        }

        /// <summary>
        /// Opens a family file and fills the ref lists. A sibling .txt with the same base name
        /// supplies a header line and data lines, and each data line's text before its first comma
        /// becomes a type name. From the family document it gathers, for each non-blank type, its
        /// double parameters and selected "Pile Type" parameters into familyParms. It returns true
        /// when at least one type was added, and shows "Error 56" on an exception.
        /// </summary>
        public static bool GetFamilyType(ref Family f, string file, ref List<FamilyType> families,
            ref List<string> typenames, ref string header, ref List<string> datalines, ref List<string> familynames, ref bool bFromParameters, ref List<FamilyParametrs> familyParms)
        {
            try
            {
                Autodesk.Revit.DB.Document doc = null;
                doc = GetExternalDocument(file);
                if (doc == null)
                {
                    return false;
                }

                // Stores the file path in LINKo7GV._CurrentOpenDoc for later use.
                LINKo7GV._CurrentOpenDoc = file;
                f = doc.OwnerFamily;
                string filetogetpropertiesfrom = Path.GetDirectoryName(file) + @"\" +
                                                 Path.GetFileNameWithoutExtension(file) + ".txt";
                if (File.Exists(filetogetpropertiesfrom))
                {
                    string[] lines = File.ReadAllLines(filetogetpropertiesfrom);

                    int i1 = 0;
                    foreach (string s in lines)
                    {
                        // Only the first line is the header; every later line goes to datalines
                        // unchanged, including empty ones.
                        if (i1 == 0) // Make sure we move the first header to the import function
                        {
                            header = s;
                            i1++;
                        }
                        else
                        {
                            datalines.Add(s);
                            int iCheck = s.IndexOf(",");
                            // A comma at position 0, or no comma at all, adds no type name. That
                            // keeps typenames shorter than datalines, so the two cannot be paired
                            // by index.
                            if (iCheck > 0)
                            {
                                string sCheck = s.Substring(0, iCheck);
                                string sCheck1 = "";
                                sCheck1 = sCheck;
                                // Quotes are stripped and a single quote is added at the end, so
                                // 12" Pipe,1,2 yields the type name 12 Pipe", while A,1 yields A.
                                if (sCheck.IndexOf("\"") >= 0)
                                {
                                    sCheck1 = sCheck.Replace("\"", "");
                                    typenames.Add(sCheck1 + "\"");
                                }
                                else
                                {
                                    typenames.Add(sCheck1);
                                }
                            }
                        }
                    }
                }

                if (doc.IsFamilyDocument)
                {
                    familynames.Add(doc.Title);
                    FamilyTypeSetIterator familyTypes = doc.FamilyManager.Types.ForwardIterator();
                    familyTypes.Reset();
                    while (familyTypes.MoveNext())
                    {
                        FamilyType type = familyTypes.Current as FamilyType;
                        // Types whose names are blank after trimming are skipped, so they add
                        // nothing to families or familyParms.
                        if (type.Name.Trim().Length != 0)
                        {
                            FamilyParametrs _OneType = new FamilyParametrs();
                            bFromParameters = true;
                            foreach (FamilyParameter fp in doc.FamilyManager.Parameters)
                            {
                                string ss = fp.Definition.Name;

                                if (fp.StorageType == StorageType.Double)
                                {
                                    // AsDouble returns null when this type has no value for the
                                    // parameter, and then no entry is added. Values stay in
                                    // internal units, and the unit label is stored beside them.
                                    double? val = type.AsDouble(fp);
                                    if (val.HasValue)
                                    {
                                        ParmValue _One = new ParmValue();
                                        _One.Definition = ss;
                                        _One.Value = val.Value;
                                        string unitString = "";
                                        unitString = LabelUtils.GetLabelForUnit(fp.GetUnitTypeId());
                                        _One.Units = unitString;
                                        _OneType.ParmValues.Add(_One);
                                    }
                                }
                                else if (fp.StorageType == StorageType.ElementId && ss.Equals("Pile Type"))
                                {
                                    ElementId stId = type.AsElementId(fp);
                                    Element el = doc.GetElement(stId);
                                    if (el != null)
                                    {
                                        foreach (Parameter par in el.Parameters)
                                        {
                                            double val = 0;
                                            string sd = par.Definition.Name;
                                            // Cost, and any parameter whose name contains
                                            // Coefficient, Elevation, Absorptance or Thermal, are
                                            // left out.
                                            if (!sd.Equals("Cost") && !sd.Contains("Coefficient") &&
                                                !sd.Contains("Elevation") && !sd.Contains("Absorptance") &&
                                                !sd.Contains("Thermal"))
                                            {
                                                string str = "";
                                                string s1 = par.AsString();
                                                string s2 = par.AsValueString();
                                                if ((s1 != null) || (s2 != null))
                                                {
                                                    // AsString is preferred, and the display string
                                                    // AsValueString is used only when AsString is null.
                                                    str = s1 == null ? s2 : s1;
                                                    if (sd.Equals("OmniClass Title") && str.Length > 0)
                                                    {
                                                        ParmValue _One = new ParmValue();
                                                        _One.Value = 0;
                                                        _One.Definition = "OmniClass Title";
                                                        // For these text entries Value is 0 and the text is
                                                        // carried in Units, so readers must check Definition
                                                        // before treating Units as a unit label.
                                                        _One.Units = str;
                                                        _OneType.ParmPilesValues.Add(_One);
                                                    }
                                                }

                                                if (par.StorageType == StorageType.Double || sd.Equals("Type Name") ||
                                                    sd.Equals("Family Name"))
                                                {
                                                    ParmValue _One = new ParmValue();
                                                    _One.Definition = sd;
                                                    // Type Name and Family Name add two entries: one
                                                    // carrying the text in Units (when non-empty), and
                                                    // then _One below with only Definition set, since
                                                    // they are not double parameters.
                                                    if (sd.Equals("Family Name") || sd.Equals("Type Name"))
                                                    {
                                                        if (str.Length > 0)
                                                        {
                                                            ParmValue _OneF = new ParmValue();
                                                            _OneF.Value = 0;
                                                            _OneF.Definition = sd;
                                                            _OneF.Units = s1 == null ? s2 : s1;
                                                            _OneType.ParmPilesValues.Add(_OneF);
                                                        }
                                                    }

                                                    if (par.StorageType == StorageType.Double)
                                                    {
                                                        val = par.AsDouble();
                                                        _One.Value = val;
                                                        string unitString = "";
                                                        unitString =
                                                            LabelUtils.GetLabelForUnit(par.GetUnitTypeId());
                                                        _One.Units = unitString;
                                                    }

                                                    _OneType.ParmPilesValues.Add(_One);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    string ss1 = type.AsString(fp);
                                    string ss2 = type.AsValueString(fp);
                                }
                            }

                            // The family name stored for the type is its trimmed type name, and
                            // doc.Title is the fallback when that is empty.
                            file = type.Name.Trim();
                            if (file.Length > 0)
                            {
                                families.Add(type);
                                _OneType.FamilyName = file;
                                familyParms.Add(_OneType);
                            }
                            else if (doc.Title.Length > 0)
                            {
                                families.Add(type);
                                _OneType.FamilyName = doc.Title;
                                familyParms.Add(_OneType);
                            }
                        }
                    }
                }

                return families.Count > 0;
            }
            catch (Exception e)
            {
                DisplayMessage("Error 56: " + e.Message);
                return false;
            }
        }


        /// <summary>
        /// Replaces the caller's collector with a new one over element types, not instances, of cat
        /// in the active document.
        /// </summary>
        public static void GetCategoryFamilies(ref FilteredElementCollector collector, BuiltInCategory cat)
        {
            collector = new FilteredElementCollector(LINKo7GV.Doc);
            collector.OfCategory(cat);
            collector.WhereElementIsElementType();
        }

        /// <summary>
        /// Looks through the family's own parameters, not the symbol's, for "Part Type", ignoring
        /// case. It returns that parameter's display string, which can be null. It returns an empty
        /// string when fams is null or has no such parameter.
        /// </summary>
        public static string GetPartType(FamilySymbol fams)
        {
            string sType = "";
            if (fams != null)
            {
                foreach (Parameter par in fams.Family.Parameters)
                {
                    if (par.Definition.Name.Equals("Part Type", StringComparison.OrdinalIgnoreCase))
                    {
                        return par.AsValueString();
                    }
                }
            }

            return sType;
        }

        /// <summary>
        /// Shown at most once: after the first dialog, bMessageDisplayed blocks later calls until
        /// something else resets it. This avoids a dialog per failed element during an import.
        /// </summary>
        public static void DisplayMessage1(string s)
        {
            if (LINKo7CurrentGlobalVars._savedState.bMessageDisplayed)
            {
                return;
            }

            MessageView w = new MessageView(s);
            w.ShowDialog();
            LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = true;
        }

        /// <summary>
        /// With no saved state nothing is shown. During an import (bMessageFromImport) the message
        /// goes through the once-only DisplayMessage1, and otherwise every call opens a dialog.
        /// Dialog errors are swallowed.
        /// </summary>
        public static void DisplayMessage(string s)
        {
            if (LINKo7CurrentGlobalVars._savedState == null)
            {
                return;
            }

            try
            {
                if (LINKo7CurrentGlobalVars._savedState.bMessageFromImport)
                {
                    DisplayMessage1(s);
                }
                else
                {
                    MessageView w = new MessageView(s);
                    w.ShowDialog();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// No-op delegate used only by Refresh.
        /// </summary>
        private static Action EmptyDelegate = delegate
        {
        };

        /// <summary>
        /// Invoking an empty delegate at ContextIdle priority blocks until the dispatcher has run
        /// all pending work of higher priority, such as layout and rendering. This lets a progress
        /// UI repaint during a long loop on the same thread.
        /// </summary>
        public static void Refresh(UIElement uiElement)
        {

            try
            {
                uiElement.Dispatcher.Invoke(DispatcherPriority.ContextIdle, EmptyDelegate);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Same as Create3DView1, but it runs in its own transaction, so it must be called with no
        /// transaction open. A failure rolls back, and no view is created.
        /// </summary>
        public static void Create3DView2(Document doc)
        {
            try
            {
                View view_1 = null;
                if (!GetViewByName(LINKo7GV.View3D, ref view_1, doc))
                {
                    using (Transaction trans = new Transaction(LINKo7GV.Doc))
                    {
                        if (trans.Start("Create3DView") == TransactionStatus.Started)
                        {
                            try
                            {
                                XYZ direction = new XYZ(-1, 1, -1);
                                var viewFamilyTypes = new FilteredElementCollector(LINKo7GV.Doc)
                                    .OfClass(typeof(ViewFamilyType))
                                    .Cast<ViewFamilyType>()
                                    .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
                                View3D v = View3D.CreateIsometric(LINKo7GV.Doc, viewFamilyTypes.Id);
                                v.Name = LINKo7GV.View3D;
                                trans.Commit();
                            }
                            catch
                            {
                                trans.RollBack();
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the view named LINKo7GV.View3D, creating it first if needed. It is null when
        /// creation failed or the name lookup still misses.
        /// </summary>
        public static View CreateLINKo7View1()
        {
            View view_1 = null;
            GetViewByName(LINKo7GV.View3D, ref view_1, LINKo7GV.Doc);
            if (view_1 == null)
            {
                Create3DView2(LINKo7GV.Doc);
                GetViewByName(LINKo7GV.View3D, ref view_1, LINKo7GV.Doc);
            }

            return view_1;
        }

        #region Synchronization

        /// <summary>
        /// Collects the UID, time and ElementId of every non-type element of the listed classes
        /// that carries a valid basic-schema entity. A repeated UID is skipped, so the three
        /// collections stay the same length and paired by position. It returns true when any UID
        /// was found.
        /// </summary>
        public static bool GetAllElementsUIDS(ref HashSet<string> _allUIDs, ref List<string> _allTimes,
            ref List<ElementId> _allIDS)
        {
            var collector = new FilteredElementCollector(LINKo7GV.Doc)
                .WhereElementIsNotElementType();
            foreach (Element elem in collector)
            {
                if (elem is FamilyInstance || elem is Wall || elem is Floor || elem is Autodesk.Revit.DB.Architecture.Stairs ||
                    elem is ModelArc || elem is ModelCurve || elem is ModelEllipse || elem is Grid ||
                    elem is RoofBase || elem is Ceiling || elem is Pipe || elem is DirectShape)
                {
                    Schema schema =
                        Schema.Lookup(new Guid(FenveLor.Models.SchemaUtils.m_csBasicGUID));
                    if (schema != null)
                    {
                        Entity dEntity = elem.GetEntity(schema);
                        if (dEntity != null && dEntity.IsValid())
                        {
                            string strData = dEntity.Get<string>("GUID");
                            string strTime = dEntity.Get<string>("TIME");
                            if (_allUIDs.Add(strData))
                            {
                                _allTimes.Add(strTime);
                                _allIDS.Add(elem.Id);
                            }
                        }
                    }
                }
            }

            return _allUIDs.Count > 0;
        }

        /// <summary>
        /// Case-insensitive linear search of UID in _allUIDs. time is not consulted, so an element
        /// with the same UID but a different time still counts as existing. A null UID gives false.
        /// </summary>
        public static bool ElementExists(string UID, string time, HashSet<string> _allUIDs)
        {
            if (UID == null)
            {
                return false;
            }

            int i = 0;
            foreach (string ss in _allUIDs)
            {
                if (ss.ToUpper().Equals(UID.ToUpper()))
                {
                    return true;
                }

                i++;
            }

            return false;
        }

        /// <summary>
        /// Deletes every element in _allIDS in one transaction, and a failure rolls back so either
        /// all or none are deleted. _allUIDs is not changed, so the return value reports what
        /// existed before the delete.
        /// </summary>
        public static bool GetAllElements(HashSet<string> _allUIDs, List<string> _allTimes, List<ElementId> _allIDS)
        {
            // This one is used to delete the PlantO3 elements before adding the synchronization
            // This is to clean up any remaining entities that have been deleted 
            if (_allIDS.Count > 0)
            {
                using (Transaction trans = new Transaction(LINKo7GV.Doc))
                {
                    if (trans.Start("DeleteLINKo7EntitiesToSync") == TransactionStatus.Started)
                    {
                        try
                        {
                            LINKo7GV.Doc.Delete(_allIDS);
                            trans.Commit();
                        }
                        catch
                        {
                            trans.RollBack();
                        }
                    }
                }
            }

            return _allUIDs.Count > 0;
        }

        /// <summary>
        /// Sets the Draw flag on every export entity and then starts creation. With bSync, all
        /// tagged elements are deleted first and every entity is redrawn. Without it, only entities
        /// whose UID is not already in the document are drawn. The UID snapshot is taken before any
        /// deletion.
        /// </summary>
        public static void GenerateElements(bool bSync)
        {
            HashSet<string> _allUIDs = new HashSet<string>();
            List<string> _allTimes = new List<string>();
            List<ElementId> _allIDS = new List<ElementId>();
            GetAllElementsUIDS(ref _allUIDs, ref _allTimes, ref _allIDS);
            if (bSync)
            {
                GetAllElements(_allUIDs, _allTimes, _allIDS);
            }


            // Entity types not listed below keep whatever Draw value they already had.
            foreach (ExportEntity _Ent in LINKo7CurrentGlobalVars._savedState._ExportFile._AllExportEntity)
            {
                if (_Ent._ExportedEntityType == ExportedEntityType.Line)
                {
                    // Only Line checks the cast result for null; the other branches use their cast
                    // directly, so a mismatched curve type there throws.
                    CELine l = _Ent._Curve as CELine;
                    if (l != null)
                    {
                        if (bSync)
                        {
                            l.Draw = true;
                        }
                        else
                        {
                            l.Draw = !ElementExists(l.UId, l.Time, _allUIDs);
                        }
                    }

                    continue;
                }

                else if (_Ent._ExportedEntityType == ExportedEntityType.Arc)
                {
                    CEArc m = _Ent._Curve as CEArc;
                    if (bSync)
                    {
                        m.Draw = true;
                    }
                    else
                    {
                        m.Draw = !ElementExists(m.UId, m.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.Circle)
                {
                    CECircle x = _Ent._Curve as CECircle;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.Ellipse)
                {
                    CEEllipse x = _Ent._Curve as CEEllipse;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.LK7Grid)
                {
                    CEGrid x = _Ent._Curve as CEGrid;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.Text)
                {
                    CEText x = _Ent._Curve as CEText;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.LK7Member)
                {
                    LK7Member x = _Ent._Curve as LK7Member;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.LK7ImportedMember)
                {
                    LK7ImportedMember x = _Ent._Curve as LK7ImportedMember;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
                else if (_Ent._ExportedEntityType == ExportedEntityType.LK7CustomMember)
                {
                    LK7CustomMember x = _Ent._Curve as LK7CustomMember;
                    if (bSync)
                    {
                        x.Draw = true;
                    }
                    else
                    {
                        x.Draw = !ElementExists(x.UId, x.Time, _allUIDs);
                    }

                    continue;
                }
            }

            // Marks the run as command-started before CreateLINKo7FromAcad, which then builds the
            // entities whose Draw flag is set.
            LINKo7GV._bFromCommand = true;
            CommandExecuter.CreateLINKo7FromAcad();
        }

        #endregion
    }
}
