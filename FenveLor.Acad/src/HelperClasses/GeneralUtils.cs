/*
 * Collects, types and exports AutoCAD Plant 3D drawing entities, and adds helpers for tagging,
 * weld numbering, unit conversion, registry settings and scripted Plant commands. On the export
 * path, SetAllEntIds walks model space and block contents into SelectedEntity records.
 * SetAllPlantBasicDateData then types each record with SetEntityType, filters it by Topic lists,
 * fills it through SetOnePlantBasicData and SetBasicProps, and stores each drawing's results in
 * LINKo7PLANTGV._databaseIds. ProcessPlantEntities feeds those records to an ExportFile, and
 * CreateFile writes it as XML. Shared state sits in the static LINKo7PLANTGV and
 * LINKo7PLANTCurrentGlobalVars classes and in per-user registry values, which must be loaded
 * before the routines that read them.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dTagUtil;
using Autodesk.ProcessPower.ProjectManager;
using FenveLor.HelperClasses;
using FenveLor.Models;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using app1 = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DataTable = System.Data.DataTable;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = System.Exception;
using Part = Autodesk.ProcessPower.PnP3dObjects.Part;
using PlantInstance = Autodesk.ProcessPower.PlantInstance;

namespace FenveLor.HelperClasses
{
    /// <summary>
    /// Every member is static and reads or writes the global state classes directly, so calls
    /// depend on each other where one method consumes a list another fills, for example
    /// SetAllPlantBasicDateData before ProcessPlantEntities.
    /// </summary>
    internal static class GeneralUtils
    {
        /// <summary>
        /// Binds to the host core library's status bar progress meter by exported entry name; this
        /// one starts the meter with a label and a minimum and maximum position.
        /// </summary>
        [DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedSetStatusBarProgressMeter@@YAHPEB_WHH@Z", CharSet = CharSet.Auto)]
        public static extern int acedSetStatusBarProgressMeter(string label, int minPos, int maxPos);
        /// <summary>
        /// Moves the meter; callers pass a zero-based counter that they advance once per item,
        /// within the range given when the meter was started.
        /// </summary>
        [DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedSetStatusBarProgressMeterPos@@YAHH@Z", CharSet = CharSet.Auto)]
        public static extern int acedSetStatusBarProgressMeterPos(int pos);
        /// <summary>
        /// Puts the normal status bar back; the routines here that start a meter call this after
        /// their loop.
        /// </summary>
        [DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedRestoreStatusBar@@YAXXZ", CharSet = CharSet.Auto)]
        public static extern int acedRestoreStatusBar();
        /// <summary>
        /// Tries to open the file for exclusive read-write access; success means no other handle
        /// holds it and it is not read-only. IOException covers sharing violations but also its
        /// subclasses FileNotFoundException and DirectoryNotFoundException, so a missing file
        /// reports true as well. UnauthorizedAccessException covers the read-only attribute and
        /// denied access. Any other exception is rethrown to the caller.
        /// </summary>
        internal static bool IsFileLockedOrReadOnly(FileInfo fi)
        {
            FileStream stream = null;
            try
            {
                stream = fi.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (Exception ex)
            {
                if (ex is IOException || ex is UnauthorizedAccessException) return true;
                else throw;
            }
            finally
            {
                // The stream is closed in finally so that a successful probe doesn't itself leave
                // the file held open.
                if (stream != null) stream.Close();
            }
            return false;
        }

        internal static void FromOrthoToModel()
        {
            return;
        }

        /// <summary>
        /// Maps a Plant object id to its row id in the Piping project's data links and returns
        /// every property of that row as a name-to-value dictionary. Any failure inside the try,
        /// including an unknown row or a repeated property name (ToDictionary throws on duplicate
        /// keys), yields an empty dictionary instead of an exception. The DataLinksManager lookup
        /// sits before the try, so a project without a Piping part still throws.
        /// </summary>
        private static Dictionary<string, string> GetProperties(PpObjectId rowId)
        {
            DataLinksManager dlm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            try
            {
                int rowid = dlm.FindAcPpRowId(rowId);
                return dlm.GetAllProperties(rowid, true).ToDictionary(x => x.Key, y => y.Value);
            }
            catch
            {
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Decides whether a property column is ticked. With option lines present, the first line
        /// of the form name=value whose name equals s1 exactly decides: value "1" gives true,
        /// anything else false; lines without exactly one '=' are ignored, and no match gives
        /// false. With no lines, nine default columns are true and every other name false. Example:
        /// lines {"Size=1","Spec=0"} give Size true, Spec false and Material false, while an empty
        /// list gives Material true.
        /// </summary>
        private static bool GetCheckedItem(string s1, List<string> filelines)
        {
            if (filelines.Count > 0)
            {
                foreach (string s3 in filelines)
                {
                    string[] ss = s3.Split('=');
                    if (ss.Length == 2)
                    {
                        if (ss[0].Equals(s1))
                        {
                            if (ss[1].Equals("1")) return true;
                            else return false;
                        }
                    }
                }
                return false;
            }
            else
            {
                // These defaults apply only when the option lines are empty.
                if (s1.Equals("PartSizeLongDesc") || s1.Equals("PnPClassName") || s1.Equals("Size") || s1.Equals("Spec") || s1.Equals("Schedule") ||
                s1.Equals("LineNumberTag") || s1.Equals("Service") || s1.Equals("Material") || s1.Equals("JointType")) return true;
                else return false;
            }
        }

        /// <summary>
        /// Rebuilds LINKo7PLANTGV.Topics from the BOM filter options file, one Topic per line of
        /// the form name=value, ticked when the value is exactly "1". If neither copy of the file
        /// exists, a message is shown and the existing Topics stay as they were, because the return
        /// comes before the Clear.
        /// </summary>
        internal static void GetBOMTotalsOptions()
        {
            try
            {
                string sfile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\CyleNor\\PLANTo3\\BomFilterOptions.P3PO";
                // The roaming profile copy is preferred. The copy shipped next to the plug-in is the
                // fallback.
                if (!File.Exists(sfile)) sfile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BomFilterOptions.P3PO");
                if (!File.Exists(sfile))
                {
                    DisplayMessage("Error: Couldn't find file BomFilterOptions.P3PO");
                    return;
                }
                List<string> mylist = new List<string>();
                // All lines are read first, so the file is closed again before the shared list is
                // cleared and rebuilt.
                foreach (var item in File.ReadAllLines(sfile))
                {
                    mylist.Add(item);
                }
                LINKo7PLANTGV.Topics.Clear();
                foreach (string item in mylist)
                {
                    Topic cur = new Topic();
                    // A line such as "Size=1" gives a ticked Topic named "Size"; "Size" alone or
                    // "a=b=c" splits into a count other than two and is dropped.
                    string[] ss = item.Split('=');
                    if (ss.Length == 2)
                    {
                        if (ss[1].Equals("1")) cur.IsChecked = true;
                        else cur.IsChecked = false;
                        cur.Name = ss[0];
                        LINKo7PLANTGV.Topics.Add(cur);
                    }
                }
            }
            catch (Exception ee)
            {
                // A failure after the Clear leaves Topics partly rebuilt; the error text is shown
                // in a dialog.
                DisplayMessage("Error:" + ee.Message);
            }
        }

        /// <summary>
        /// Fills the drawing tree for the project that owns the current document: it takes the
        /// folder holding that project part's DataLinksManager Name and lists it with
        /// ListDirectory. Nothing happens when the document has no project part, when the Piping
        /// part has no DataLinksManager or when the folder doesn't exist, and listing errors are
        /// swallowed. Items are appended to TVItems, which isn't cleared here.
        /// </summary>
        internal static void SetAllSupportsAndLineNumbers(ref ObservableCollection<TVDWGNode> TVItems)
        {
            Project prj = PnPProjectUtils.GetProjectPartForCurrentDocument();
            if (null != prj)
            {
                string path = Path.GetDirectoryName(prj.DataLinksManager.Name);
                if (PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager != null)
                {
                    try
                    {
                        if (!Directory.Exists(path)) return;
                        ListDirectory(path, ref TVItems);
                    }
                    catch(Exception)
                    {
                    }
                }
             }
        }

        /// <summary>
        /// Walks the tree depth first and appends each selected drawing node's Name and FullPath to
        /// the two parallel project-file lists, keeping them in step index for index. Folder nodes
        /// are only descended into; a folder's own selection has no effect, and a drawing node is
        /// never searched for children. Entries already in the lists are not checked, so a second
        /// call adds the same drawings again.
        /// </summary>
        internal static void AddToDwgs(ObservableCollection<TVDWGNode> Nodes)
        {
            foreach (TVDWGNode item in Nodes)
            {
                if (item.bIsDWG)
                {
                    if (item.IsSelected)
                    {
                        LINKo7PLANTGV._ProjectFiles1.Add(item.Name);
                        LINKo7PLANTGV._ProjectFilesPath1.Add(item.FullPath);
                    }
                }
                else if (item.Nodes.Count > 0)
                {
                    AddToDwgs(item.Nodes);
                }
            }
        }

        /// <summary>
        /// Recursively fills item with one child per subfolder, followed by one child per .dwg
        /// file, and returns the same item it was given. Folder paths get a trailing backslash
        /// while file paths don't, so the two kinds differ by path as well as by bIsDWG. Every
        /// subfolder gets a node, even one holding no drawings.
        /// </summary>
        internal static TVDWGNode CreateDirectoryNode(DirectoryInfo directoryInfo, ref TVDWGNode item)
        {
            try
            {
                foreach (DirectoryInfo directory in directoryInfo.GetDirectories())
                {
                    TVDWGNode sdir = new TVDWGNode();
                    sdir.FullPath = directory.FullName + "\\";
                    sdir.Name = directory.Name;
                    // The child folder is filled by the recursive call before it is added, so each
                    // subtree is complete when it joins its parent.
                    item.Nodes.Add(CreateDirectoryNode(directory, ref sdir));
                }
                foreach (FileInfo info in directoryInfo.GetFiles())
                {
                    string extension = Path.GetExtension(info.Name);
                    // The extension test ignores case, so "A.DWG" is listed as well as "a.dwg".
                    if (extension.Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TVDWGNode child = new TVDWGNode();
                        child.ForeColor = Brushes.DarkBlue;
                        child.bIsDWG = true;
                        child.Name = info.Name;
                        child.FullPath = info.FullName;
                        item.Nodes.Add(child);
                    }
                }

                return item;
            }
            catch
            {
                // Any access failure inside this folder stops its listing; the folder still
                // appears, possibly partly filled.
                return item;
            }
        }

        /// <summary>
        /// Lists the top level of path straight into TVItems: no node is made for path itself, so
        /// its subfolders and drawings become root nodes. Subfolders come first, each filled by
        /// CreateDirectoryNode, then the drawings lying directly in path. An error at this level,
        /// such as a denied folder, ends the listing quietly with whatever was added so far.
        /// </summary>
        internal static void ListDirectory(string path, ref ObservableCollection<TVDWGNode> TVItems)
        {
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);
                foreach (DirectoryInfo directory in directoryInfo.GetDirectories())
                {
                    TVDWGNode item = new TVDWGNode();
                    item.FullPath = directory.FullName + "\\";
                    item.Name = directory.Name;
                    CreateDirectoryNode(directory, ref item);
                    TVItems.Add(item);
                }
                foreach (FileInfo info in directoryInfo.GetFiles())
                {
                    string extension = Path.GetExtension(info.Name);
                    if (extension.Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TVDWGNode child = new TVDWGNode();
                        child.ForeColor = Brushes.DarkBlue;
                        child.bIsDWG = true;
                        child.Name = info.Name;
                        child.FullPath = info.FullName;
                        TVItems.Add(child);
                    }
                }

            }
            catch
            {
            }
        }

        internal static void SetUCS()
        {
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
            {
                UcsTable ucst = (UcsTable)tr.GetObject(acCurDb.UcsTableId, OpenMode.ForRead);

            }

        }

        /// <summary>
        /// Loads the tag and weld numbering prefixes and start numbers from the Settings registry
        /// section into the global fields. Each value replaces its field only when the registry
        /// holds a non-empty string, so absent settings leave earlier values in place. Any
        /// exception, such as a non-string value that ReadFromRegistry can't cast, stops the
        /// remaining reads silently.
        /// </summary>
        public static void SetAutoTagFromRegistry()
        {
            try
            {
                string ss = "";
                #region m_bAutoTag_Prefix
                ss = "";
                if (ReadFromRegistry("Settings", "TagPrefixSupport", ref ss))
                {
                    LINKo7PLANTGV.m_bAutoTag_Prefix = ss;
                }
                #endregion m_bAutoTag_Prefix
                #region m_bAutoTag_Number
                ss = "";
                if (ReadFromRegistry("Settings", "TagNumberSupport", ref ss))
                {
                    LINKo7PLANTGV.m_bAutoTag_Number = ss;
                }
                #endregion m_bAutoTag_Number
                #region m_bAutoWeld_Prefix
                ss = "";
                if (ReadFromRegistry("Settings", "WeldPrefixSupport", ref ss))
                {
                    LINKo7PLANTGV.m_bAutoWeld_Prefix = ss;
                }
                #endregion m_bAutoWeld_Prefix
                #region m_bAutoWeld_Number
                ss = "";
                if (ReadFromRegistry("Settings", "WeldNumberSupport", ref ss))
                {
                    LINKo7PLANTGV.m_bAutoWeld_Number = ss;
                }
                #endregion m_bAutoWeld_Number
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up one property of a part in a spec: it reads every part of type PartName in spec
        /// SpecName, unfiltered and unsorted, and returns the named property of the first part
        /// whose type and nominal diameter value both match. The diameter test is exact
        /// floating-point equality on the value alone, so the nominal units are not compared.
        /// Returns "" when the spec lacks the type, no part matches or the property value is null.
        /// </summary>
        public static string FetchSpecPart(string PartName, string SpecName,string prop, NominalDiameter NomDiameter)
        {
            SpecManager specMgr = SpecManager.GetSpecManager();
            // Container for an item returned from the spec database.
            SpecPart sizeProp = null;
            // Check if specMgr refers to a SpecName spec and if it has
            // any parts for PartPath.
            if (specMgr.HasType(SpecName, PartName))
            {
                // Collections used to filter and possibly sort the parts 
                // returned.
                StringCollection filterOn = new StringCollection();
                StringCollection sortBy = new StringCollection();

                // Get access to the parts.
                SpecPartReader reader = specMgr.SelectParts(SpecName, PartName,filterOn, sortBy);

                // Go through a specific portion of the results that are returned.
                while (reader.Next())
                {
                    // Access the part information through accessor reader.Current.
                    sizeProp = reader.Current;
                    double dNomDiameter = sizeProp.NominalDiameter.Value;
                    if (sizeProp.Type.Equals(PartName) && dNomDiameter == NomDiameter.Value)
                    {
                        object val = sizeProp.PropValue(prop);
                        return val != null ? val.ToString() : "";
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Copies a spec part property into value as text. value is emptied first, so on a null
        /// property or on any exception it ends as "" and the method returns false; true means a
        /// non-null value was found and copied.
        /// </summary>
        public static bool GetValueFromProp(SpecPart sizeprop, string prop, ref string value)
        {
            try
            {
                value = "";
                if (sizeprop.PropValue(prop) != null)
                {
                    value = sizeprop.PropValue(prop).ToString();
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Collects support entities by DXF name from the list SetAllEntIds builds, so the same
        /// rules apply: erased entities and xref contents are left out, connectors are skipped
        /// unless the BOM or connector flag is set, and supports inside block references are
        /// included unless bCalledFromModify is set.
        /// </summary>
        public static ObjectIdCollection GetAppSupports(Autodesk.AutoCAD.DatabaseServices.Database acCurDb)
        {
            ObjectIdCollection allids = new ObjectIdCollection();
            List<SelectedEntity> ents = new List<SelectedEntity>();
            SetAllEntIds(acCurDb, ref ents, false);
            foreach (SelectedEntity value in ents)
            {
                // The DXF name is upper-cased first, so any casing of ACPPSUPPORT matches.
                if (value.Id.ObjectClass.DxfName.ToUpper().Equals("ACPPSUPPORT")) allids.Add(value.Id);
            }
            return allids;
        }

        /// <summary>
        /// Returns every linked entity of the active drawing for which the data links return a
        /// WeldNumber entry, the test being that GetProperties yields a non-empty collection.
        /// Entities whose lookup throws are skipped. It reads the active document's database,
        /// whatever database other calls use.
        /// </summary>
        public static ObjectIdCollection GetWeldMembers(DataLinksManager _dlm)
        {
            ObjectIdCollection allids = new ObjectIdCollection();
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            List<SelectedEntity> ents = new List<SelectedEntity>();
            SetAllEntIds(acCurDb, ref ents, false);
            foreach (SelectedEntity value in ents)
            {
                try
                {
                    if (_dlm.HasLinks(value.Id))
                    {
                        StringCollection stringColProps = new StringCollection();
                        stringColProps.Add("WeldNumber");
                        if (_dlm.GetProperties(value.Id, stringColProps, false).Count > 0) allids.Add(value.Id);
                    }
                }
                catch(Exception)
                {
                }
            }
            return allids;
        }

        /// <summary>
        /// Renumbers support tags in two passes: it first blanks the Tag of every linked entity in
        /// allIds, then gives each linked support in the pending support list a tag of prefix plus
        /// a padded number, writing and accepting each one through the data links. Without a
        /// current Piping DataLinksManager nothing is written. The pending list is cleared at the
        /// end whether or not tags were written.
        /// </summary>
        public static void AutoTag(ObjectIdCollection allIds)
        {
            // With no pending supports the method returns before touching the data links.
            if (LINKo7PLANTGV._supportIds.Count <= 0) return;
            Editor ed = app1.DocumentManager.MdiActiveDocument.Editor;
            DataLinksManager _dlm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            if (_dlm != null)
            {
                // Numbering starts past the count of existing supports and runs on by one. Example:
                // with 5 supports in allIds and m_bAutoTag_Number "10", the first tag is 10+6+1=17,
                // then n1++ makes the next 10+7+1=18.
                int n1 = allIds.Count + 1;
                List<int> ints = new List<int>();
                List<string> strnums = new List<string>();
                foreach (ObjectId objId in allIds)
                {
                    if (_dlm.HasLinks(objId))
                    {
                        StringCollection stringColProps = new StringCollection();
                        stringColProps.Add("Tag");
                        StringCollection stringColvalue = new StringCollection();
                        stringColvalue.Add("");
                        // A one-entry name list with a one-entry value list writes a single
                        // property; here the Tag is set to the empty string.
                        _dlm.SetProperties(objId, stringColProps, stringColvalue);
                    }
                }
                foreach (ObjectId objId in LINKo7PLANTGV._supportIds)
                {
                    try
                    {
                        if (_dlm.HasLinks(objId))
                        {
                            StringCollection stringColProps = new StringCollection();
                            stringColProps.Add("Tag");

                            string ss = "";
                            int wn;
                            // If the stored start number doesn't parse, the offset alone is used:
                            // with 5 supports in allIds and an empty number setting, n1 is 6 and
                            // the first tag is the prefix plus "007".
                            if (int.TryParse(LINKo7PLANTGV.m_bAutoTag_Number, out wn))
                            {
                                // The "000" format pads to at least three digits: 17 becomes
                                // "017", while 1234 stays "1234".
                                ss = LINKo7PLANTGV.m_bAutoTag_Prefix + (wn + n1 + 1).ToString("000");
                            }
                            else
                            {
                                ss = LINKo7PLANTGV.m_bAutoTag_Prefix + (n1 + 1).ToString("000");
                            }
                            StringCollection pts = new StringCollection();
                            pts.Add(ss);
                            // A tag already given in this run is not given again.
                            if (!strnums.Contains(ss))
                            {
                                strnums.Add(ss);

                                PnP3dTagFormat.getTagFormatName("Support");
                                _dlm.SetProperties(objId, stringColProps, pts);
                                // n1 advances only when a tag is written, so a support without
                                // links, or one that fails before this line, takes no number.
                                n1++;
                                // Changes are accepted after each support, so tags written before
                                // a later failure are kept.
                                _dlm.AcceptChanges();
                                ed.WriteMessage("\nTag :" + ss + " was assigned to support.");
                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one support is reported on the command line and the loop
                        // moves on to the next.
                        ed.WriteMessage("\nFAILED to assign Tag :" + ex.Message);
                    }
                }
            }
            LINKo7PLANTGV._supportIds.Clear();
        }

        /// <summary>
        /// Strict comparison: on equal distances it returns false, so the second point counts as at
        /// least as close.
        /// </summary>
        public static bool PointIsClosest(Autodesk.AutoCAD.Geometry.Point3d startPt, Autodesk.AutoCAD.Geometry.Point3d tempPt1, Autodesk.AutoCAD.Geometry.Point3d tempPt2)
        {
            return startPt.DistanceTo(tempPt1) < startPt.DistanceTo(tempPt2);
        }

        /// <summary>
        /// Writes consecutive weld numbers starting at wn in the order of allids, then accepts all
        /// changes once at the end. wn advances for every id, linked or not, so an unlinked id
        /// leaves a gap: starting at 100 with ids linked, unlinked, linked gives 100 and 102. An
        /// exception from SetProperties leaves the method before AcceptChanges.
        /// </summary>
        public static void AutoWeldNumber(DataLinksManager _dlm, ObjectIdCollection allids, int wn)
        {
            foreach (ObjectId objId in allids)
            {
                if (_dlm.HasLinks(objId))
                {
                    // The AutoCAD id is turned into a Plant object id for the property write.
                    PpObjectId ppid = _dlm.MakeAcPpObjectId(objId);
                    StringCollection stringColProps = new StringCollection() { "WeldNumber" };
                    StringCollection stringColvalue = new StringCollection() { wn.ToString() };
                    _dlm.SetProperties(ppid, stringColProps, stringColvalue);
                }
                ++wn;
            }
            _dlm.AcceptChanges();
        }

        /// <summary>
        /// Removes one section subkey under the product's Settings key in the current user's
        /// registry. Passing false means an absent subkey is not an error; DeleteSubKey throws when
        /// the subkey has subkeys of its own, and that error is swallowed along with any other.
        /// </summary>
        public static void DeleteRegistry(string csSection)
        {
            try
            {
                Registry.CurrentUser.DeleteSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads a language code from a Settings section and sets the global translate flag from
        /// it. An absent or empty value returns false and leaves the flag as it was; "en" clears
        /// the flag and returns false; any other non-empty value sets the flag and returns true,
        /// with the code left in csValue. The key path uses a different letter case from the other
        /// methods here, which the registry ignores.
        /// </summary>
        public static bool ReadLangRegistry_Language(string csSection, string csKey, ref string csValue)
        {
            try
            {
                string ss2 = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\SETTINGS\" + csSection;
                csValue = (string)Registry.GetValue(ss2, csKey, "");
                if (csValue == null)
                {
                    csValue = "";
                    return false;
                }
                if (csValue.Length == 0) return false;
                LINKo7PLANTGV.bTranslate = true;
                if (csValue.Equals("en"))
                {
                    LINKo7PLANTGV.bTranslate = false;
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Selection sort that reorders ptArray in place so points run from nearest to farthest
        /// from ptOr. Each pass finds the nearest remaining point with PointIsClosest and swaps it
        /// into position i; a later point replaces the current minimum only when strictly nearer,
        /// so among ties the first one met is kept. Example: ptOr at the origin and points at x =
        /// 5, 1, 3 become 1, 3, 5. Lists of fewer than two points are left as they are.
        /// </summary>
        public static void SortPoints(ref List<Autodesk.AutoCAD.Geometry.Point3d> ptArray, Autodesk.AutoCAD.Geometry.Point3d ptOr)
        {
            if (ptArray.Count < 2) return;
            int i = 0;
            int j = 0;
            int min = 0; Autodesk.AutoCAD.Geometry.Point3d pt1, pt2, tempPt;

            int n = ptArray.Count;
            for (i = 0; i < n - 1; i++)
            {
                min = i;
                for (j = i + 1; j < n; j++)
                {
                    pt1 = ptArray[j];
                    pt2 = ptArray[min];
                    if (PointIsClosest(ptOr, pt1, pt2))
                        min = j;
                }
                tempPt = ptArray[min];
                ptArray[min] = ptArray[i];
                ptArray[i] = tempPt;
            }
        }

        /// <summary>
        /// Fills PropsCol with the property names to offer. If the per-user property file exists,
        /// its lines are appended as they stand, one name per line, and nothing else happens.
        /// Otherwise the built-in list is appended and written to that file, so later calls read
        /// the file instead. Items already in PropsCol before the call are written too. A failed
        /// write, for instance when the folder doesn't exist, is ignored.
        /// </summary>
        public static void SetAllProps(ref List<string> PropsCol)
        {

            // PropFilePath is joined to the application data folder by plain concatenation, so it
            // carries its own leading separator; Path.Combine with a single element returns it
            // unchanged.
            string ss1 = Path.Combine(new string[]{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + LINKo7PLANTGV.PropFilePath});
  
            if (File.Exists(ss1))
            {
                foreach (string item in File.ReadAllLines(ss1))
                {
                    PropsCol.Add(item);
                }
                return;
            }

            PropsCol.Add("AcquisitionProperties");
            PropsCol.Add("ActuatorHeight");
            PropsCol.Add("ActuatorType");
            PropsCol.Add("ActuatorWidth");
            PropsCol.Add("Area");
            PropsCol.Add("AreaWeight");
            PropsCol.Add("AreaWeightUnit");
            PropsCol.Add("BOP");
            PropsCol.Add("BOS");
            PropsCol.Add("BranchAngle1");
            PropsCol.Add("BranchAngle2");
            PropsCol.Add("Cage");
            PropsCol.Add("Code");
            PropsCol.Add("COG X");
            PropsCol.Add("COG Y");
            PropsCol.Add("COG Z");
            PropsCol.Add("ColumnID");
            PropsCol.Add("Comment");
            PropsCol.Add("CompatibleStandard");
            PropsCol.Add("ComponentDesignation");
            PropsCol.Add("ConnectionPortCount");
            PropsCol.Add("ContentIsoSymbolDefinition");
            PropsCol.Add("ControlValve");
            PropsCol.Add("COS X");
            PropsCol.Add("COS Y");
            PropsCol.Add("COS Z");
            PropsCol.Add("CurveRadius");
            PropsCol.Add("CutbackAngle");
            PropsCol.Add("CutLength");
            PropsCol.Add("DesignPressureFactor");
            PropsCol.Add("DesignStd");
            PropsCol.Add("Eccentricity");
            PropsCol.Add("End X");
            PropsCol.Add("End Y");
            PropsCol.Add("End Z");
            PropsCol.Add("EndConnections");
            PropsCol.Add("EndType");
            PropsCol.Add("EngagementLength");
            PropsCol.Add("Facing");
            PropsCol.Add("Failure");
            PropsCol.Add("Fixed");
            PropsCol.Add("FlangeStd");
            PropsCol.Add("FlangeThickness");
            PropsCol.Add("FlowDependent");
            PropsCol.Add("From Height");
            PropsCol.Add("GasketStd");
            PropsCol.Add("Height");
            PropsCol.Add("InsulationSpec");
            PropsCol.Add("InsulationThickness");
            PropsCol.Add("InsulationType");
            PropsCol.Add("ItemCode");
            PropsCol.Add("JointType");
            PropsCol.Add("Justification");
            PropsCol.Add("Length");
            PropsCol.Add("LengthUnit");
            PropsCol.Add("LinearWeight");
            PropsCol.Add("LinearWeightUnit");
            PropsCol.Add("LineNumberTag");
            PropsCol.Add("LoopNumber");
            PropsCol.Add("Manufacturer");
            PropsCol.Add("MatchingPipeOd");
            PropsCol.Add("Material");
            PropsCol.Add("Materialcode");
            PropsCol.Add("MaterialCode");
            PropsCol.Add("MaterialStandard");
            PropsCol.Add("MaxLength");
            PropsCol.Add("MinCutLength");
            PropsCol.Add("MinLength");
            PropsCol.Add("NominalDiameter");
            PropsCol.Add("NominalUnit");
            PropsCol.Add("Normally");
            PropsCol.Add("Number");
            PropsCol.Add("Offset");
            PropsCol.Add("OperatorType");
            PropsCol.Add("Other");
            PropsCol.Add("PartCategory");
            PropsCol.Add("PartFamilyId");
            PropsCol.Add("PartFamilyLongDesc");
            PropsCol.Add("PartSizeLongDesc");
            PropsCol.Add("PartSubType");
            PropsCol.Add("PathAngle");
            PropsCol.Add("PnPClassName");
            PropsCol.Add("PnPGuid");
            PropsCol.Add("PnPID");
            PropsCol.Add("PnPRevision");
            PropsCol.Add("PnPStatus");
            PropsCol.Add("PnPTimestamp");
            PropsCol.Add("PortName");
            PropsCol.Add("Position X");
            PropsCol.Add("Position Y");
            PropsCol.Add("Position Z");
            PropsCol.Add("PressureClass");
            PropsCol.Add("Reference");
            PropsCol.Add("Required Spec");
            PropsCol.Add("Schedule");
            PropsCol.Add("SegmentCount");
            PropsCol.Add("Service");
            PropsCol.Add("Shape Size");
            PropsCol.Add("Shop_Field");
            PropsCol.Add("ShortDescription");
            PropsCol.Add("Size");
            PropsCol.Add("SizeRecordId");
            PropsCol.Add("Spec");
            PropsCol.Add("SpecRecordId");
            PropsCol.Add("SpoolNumber");
            PropsCol.Add("Start X");
            PropsCol.Add("Start Y");
            PropsCol.Add("Start Z");
            PropsCol.Add("Status");
            PropsCol.Add("Step Size");
            PropsCol.Add("StepSizeRecordId");
            PropsCol.Add("SupportDetail");
            PropsCol.Add("SupportType");
            PropsCol.Add("Tag");
            PropsCol.Add("TieInNumber");
            PropsCol.Add("To Height");
            PropsCol.Add("TOP");
            PropsCol.Add("TOS");
            PropsCol.Add("TracingSpec");
            PropsCol.Add("TracingType");
            PropsCol.Add("Type");
            PropsCol.Add("Unit");
            PropsCol.Add("UseFixedLength");
            PropsCol.Add("ValveAlignment");
            PropsCol.Add("ValveBodyType");
            PropsCol.Add("ValveCode");
            PropsCol.Add("ValveDetail");
            PropsCol.Add("WallThickness");
            PropsCol.Add("Weight");
            PropsCol.Add("WeightUnit");
            try
            {
                string[] lines = new string[PropsCol.Count];
                int i = 0;
                foreach (string item in PropsCol)
                {
                    lines[i] = item;
                    i++;
                }
                System.IO.File.WriteAllLines(ss1, lines);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks up s1 among the value names under the PropertiesTypes settings subkey, ignoring
        /// case, and copies the first matching non-empty value into s3. s3 keeps the caller's
        /// default when the subkey doesn't exist, no name matches, or the stored value is empty,
        /// because ReadFromRegistry reports an empty string as a failure.
        /// </summary>
        private static void SetPropFromReg(string s1,ref string s3)
        {
            string[] values = null;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\PropertiesTypes");
            if (regKey != null)
            {
                values = regKey.GetValueNames();
                if (values != null && values.Length > 0)
                {
                    foreach (string val in values)
                    {
                        string cur = "";
                        if (ReadFromRegistry("PropertiesTypes", val, ref cur))
                        {
                            if (val.ToUpper().Equals(s1.ToUpper()))
                            {
                                s3 = cur;
                                return;
                            }
                       }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Same lookup as SetPropFromReg, over the EntityTypes subkey; SetEntityList uses it for
        /// each type's ticked state.
        /// </summary>
        private static void SetTypesFromReg(string s1, ref string s3)
        {
            string[] values = null;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\EntityTypes");
            if (regKey != null)
            {
                values = regKey.GetValueNames();
                if (values != null && values.Length > 0)
                {
                    foreach (string val in values)
                    {
                        string cur = "";
                        if (ReadFromRegistry("EntityTypes", val, ref cur))
                        {
                            if (val.ToUpper().Equals(s1.ToUpper()))
                            {
                                s3 = cur;
                                return;
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Same lookup again, over the IsMeshed subkey, giving the mesh flag of each entity type.
        /// </summary>
        private static void SetTypesMeshedFromReg(string s1, ref string s3)
        {
            string[] values = null;
            RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\IsMeshed");
            if (regKey != null)
            {
                values = regKey.GetValueNames();
                if (values != null && values.Length > 0)
                {
                    foreach (string val in values)
                    {
                        string cur = "";
                        if (ReadFromRegistry("IsMeshed", val, ref cur))
                        {
                            if (val.ToUpper().Equals(s1.ToUpper()))
                            {
                                s3 = cur;
                                return;
                            }
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Rebuilds the global entity list with one Topic per type name. A type is ticked unless
        /// its registry value says otherwise (default "1") and meshed only when its value is set
        /// (default "0"); only the exact text "1" counts as on, so "true" or "01" read as off.
        /// Value keeps the raw ticked text.
        /// </summary>
        public static void SetEntityList(List<string> TypesCol)
        {
            LINKo7PLANTGV.EntityList.Clear();
            foreach (string item in TypesCol)
            {
                string s2 = "1";
                SetTypesFromReg(item, ref s2);
                string s12 = "0";
                SetTypesMeshedFromReg(item, ref s12);
                Topic top = new Topic()
                {
                    IsChecked = s2.Equals("1") ? true : false,
                    IsMesh = s12.Equals("1") ? true : false,
                    Name = item,
                    Value = s2
                };
                LINKo7PLANTGV.EntityList.Add(top);
            }
        }

        /// <summary>
        /// Rebuilds both global filter lists: properties from PropsCol with their ticked state from
        /// the PropertiesTypes registry section, ticked by default, then entity types through
        /// SetEntityList. Returns true whenever it finishes.
        /// </summary>
        public static bool SetBasicExportData(List<string> PropsCol, List<string> TypesCol)
        {
            LINKo7PLANTGV.PropertyList.Clear();
            LINKo7PLANTGV.EntityList.Clear();

            foreach (string item in PropsCol)
            {
                string s2 = "1";
                SetPropFromReg(item,ref s2);
                Topic top = new Topic()
                {
                    IsChecked = s2.Equals("1") ? true : false,
                    Name = item,
                    Value = s2
                };
                LINKo7PLANTGV.PropertyList.Add(top);
            }
            SetEntityList(TypesCol);
            return true;
        }

        /// <summary>
        /// Parses with invariant culture and any number style, so "2.5" gives 2.5 on every machine
        /// and "1,500" gives 1500 because thousands separators are allowed. null gives 1, text that
        /// doesn't parse gives 0 (the value TryParse leaves on failure), and "NaN" or an infinity
        /// gives 1.
        /// </summary>
        public static double ConvertToDouble(string Value)
        {
            if (Value == null) return 1;
            double d = 0;
            double.TryParse(Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d);
            if (double.IsNaN(d) || double.IsInfinity(d))
            {
                return 1;
            }
            return d;
        }

        /// <summary>
        /// Appends each non-null size property of part to ent.Properties as "name=value", in the
        /// order PropNames gives them. PartFamilyLongDesc is also copied into Description. Nothing
        /// happens when the part has no size properties.
        /// </summary>
        public static void SetPlantProperties(ref ExportEntity ent, Part part)
        {
                PartSizeProperties sizecol = part.PartSizeProperties;
                if (sizecol != null)
                {
                    foreach (string prop in sizecol.PropNames)
                    {
                        object value = sizecol.PropValue(prop);
                        if (value != null)
                        {
                            string scurval = prop + "=" + value.ToString();
                            ent.Properties.Add(scurval);
                            if (prop.Equals("PartFamilyLongDesc"))
                            {
                                ent.Description = value.ToString();
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Multiplies a numeric string in place by the saved unit multiplier. Parsing follows
        /// ConvertToDouble, so null scales 1 and unparseable text scales 0; with a multiplier of
        /// 25.4, "2" becomes "50.8". The result is written with current-culture formatting, so on a
        /// comma-decimal system it reads "50,8". Any exception leaves sVal unchanged.
        /// </summary>
        public static void Scale(ref string sVal)
        {
            try
            {
                double dd = ConvertToDouble(sVal);
                dd = dd * LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier();
                sVal = Convert.ToString(dd);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shifts a point by the global translation vector when move-to-origin is on, and returns
        /// it unchanged otherwise. Example: TransVec (-100,-50,0) moves (120,60,5) to (20,10,5).
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Point3d GetTransformedPoint(Autodesk.AutoCAD.Geometry.Point3d pt)
        {
            Autodesk.AutoCAD.Geometry.Point3d pt1 = pt;
            if (LINKo7PLANTGV.bMoveToOrigin)
            {
                Autodesk.AutoCAD.Geometry.Matrix3d mat = Autodesk.AutoCAD.Geometry.Matrix3d.Displacement(LINKo7PLANTGV.TransVec);
                pt1 = pt.TransformBy(mat);
            }
            return pt1;
        }

        
        /// <summary>
        /// Fills names1 with the file paths and xrefnames with the names of the resolved top-level
        /// external references of the active drawing. The transaction is only read from and is
        /// disposed without commit. Returns true even when there are no xrefs.
        /// </summary>
        public static bool SetAllXrefsEntities(ref List<string> names1, ref List<string> xrefnames)
        {
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = app1.DocumentManager.MdiActiveDocument.Database;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                GeneralUtils.SetXrefsNames(acCurDb, acTrans, ref names1, ref xrefnames);
            }

            return true;
        }

        /// <summary>
        /// Walks only the direct children of the host drawing's xref graph root, so xrefs nested
        /// inside other xrefs are not listed. The first list receives file paths and the second
        /// receives xref names, matching the caller's names1 and xrefnames in that order. A child
        /// that isn't an XrefGraphNode, or whose block can't be opened, is skipped by the catch.
        /// </summary>
        private static void SetXrefsNames(Autodesk.AutoCAD.DatabaseServices.Database acCurDb, Transaction acTrans, ref List<string> xrefnames, ref List<string> namesXrefs)
        {
            GraphNode root = acCurDb.GetHostDwgXrefGraph(true).RootNode;
            for (int i = 0; i < root.NumOut; i++)
            {
                try
                {
                    XrefGraphNode node = root.Out(i) as XrefGraphNode;
                    BlockTableRecord btr = acTrans.GetObject(node.BlockTableRecordId, OpenMode.ForRead) as BlockTableRecord;
                    if (node.XrefStatus == XrefStatus.Resolved && btr.IsFromExternalReference)
                    {
                        string fileName = node.Database.Filename;
                        xrefnames.Add(fileName);
                        namesXrefs.Add(node.Name);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Explodes one solid into face data through the exploded-solids helper and appends the
        /// result rows to objData5. Meshing is forced when the global tessellate-only switch is on;
        /// otherwise the entity's own IsMesh decides. The face limit comes from GetMaxNumber,
        /// coordinates are scaled by the saved unit multiplier, and the helper's centroid is stored
        /// in the global m_Centroid. Returns true when objData5 holds any rows afterwards, which
        /// counts rows the caller put there before.
        /// </summary>
        public static bool ProcessSolidEntity(ObjectId id, string PnPClassName, List<List<StringCollection>> objData5, ExportEntity exportEnt)
        {
            using (GARBELIA.ExplodedSolids.MgExplodedSolids exSolids = new GARBELIA.ExplodedSolids.MgExplodedSolids())
            {
                bool bMesh = false;
                if (LINKo7PLANTGV._bTesselateOnly)
                {
                    bMesh = true;
                }
                else
                {
                    bMesh = exportEnt.IsMesh;
                }
                exSolids.LockDocument();
                int MaxVal = GetMaxNumber();
                StringCollection colLayers = new StringCollection();
                int iCounter = 0;
                IntegerCollection numTToN = new IntegerCollection();
                IntegerCollection numNToN = new IntegerCollection();
                IntegerCollection numNNTToN = new IntegerCollection();
                exSolids.ExplodeSolid(id, LINKo7PLANTCurrentGlobalVars._savedState.UnitMultiplier(), PnPClassName, exportEnt.PnPClass, MaxVal, LINKo7PLANTGV._MinArea, ref colLayers, bMesh, LINKo7PLANTGV._bIncludeAcadEntities, ref iCounter, exportEnt.IsBlock, exportEnt.Mat.Translation);
                exSolids.ConvertFromMgdClass5(ref objData5);
                LINKo7PLANTGV.m_Centroid = exSolids.GetCentroid();
            }
            return objData5.Count > 0 ? true : false;
        }

        /// <summary>
        /// Adds to allIds every Support entity that Editor.SelectAll returns for the active
        /// document, skipping erased objects and anything that fails to open. Returns true when
        /// allIds is non-empty afterwards, including ids that were already there. The transaction
        /// is used only for reading and is not committed.
        /// </summary>
        public static bool SelectAllSupports(ref ObjectIdCollection allIds)
        {
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Document acActiveDoc = app1.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = acActiveDoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selValue = acActiveDoc.Editor.SelectAll();
                // When SelectAll doesn't return OK, for instance when there is nothing to select,
                // allIds is left as it was.
                if (selValue.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject id1 in selValue.Value)
                    {
                        if (id1 == null) continue;
                        try
                        {
                            if (id1.ObjectId.IsErased) continue;
                            if (id1.ObjectId.IsEffectivelyErased) continue;
                            Entity ent = acTrans.GetObject(id1.ObjectId, OpenMode.ForRead) as Entity;
                            if (ent == null)
                            {
                                continue;
                            }
                            Support Column = ent as Support;
                            if (Column != null)
                            {
                                allIds.Add(ent.ObjectId);
                            }
                        }
                        catch
                        {
                        }
                    }
                } //if prompt OK
            }
            return allIds.Count > 0 ? true : false;
        }

        /// <summary>
        /// Groups weld sub-parts of connectors by line number. For each butt, socket or tap weld
        /// inside a connector it reads WeldNumber and LineNumberTag through the data links; the
        /// first weld seen for a line number starts a new WeldData, and later ones join it through
        /// UpdateWeldsCol. Example: welds W1 on L1, W2 on L2 and W3 on L1 give two groups, L1 with
        /// W1 and W3 and L2 with W2. The connector's ObjectId is stored, so a connector holding two
        /// welds appears twice in its group.
        /// </summary>
        public static bool SelectAllWelds(ref List<WeldData> allwelds, Autodesk.ProcessPower.DataLinks.DataLinksManager dlm)
        {
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Document acActiveDoc = app1.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = acActiveDoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selValue = acActiveDoc.Editor.SelectAll();
                if (selValue.Status == PromptStatus.OK)
                {
                    SelectionSet acSSet = selValue.Value;
                    StringCollection stringColProps = new StringCollection();
                    stringColProps.Add("WeldNumber");
                    stringColProps.Add("LineNumberTag");
                    // Holds the line numbers seen during this call only; groups already in
                    // allwelds before the call aren't in it, so a repeated line number starts
                    // another group.
                    HashSet<string> ss = new HashSet<string>();
                    int n = 0;
                    // The meter range is the selection count, and the position advances for every
                    // selected object, weld or not.
                    acedSetStatusBarProgressMeter("Getting " + acSSet.Count + " Welds", 0, acSSet.Count);
                    foreach (SelectedObject id1 in acSSet)
                    {
                        acedSetStatusBarProgressMeterPos(n);
                        n++;
                        if (id1 == null) continue;
                        try
                        {
                            if (id1.ObjectId.IsErased) continue;
                            if (id1.ObjectId.IsEffectivelyErased) continue;
                            Entity ent = acTrans.GetObject(id1.ObjectId, OpenMode.ForRead) as Entity;
                            if (ent == null)
                            {
                                continue;
                            }
                            Connector ppCon = ent as Connector;
                            if (ppCon != null)
                            {
                                foreach (object part in ppCon.AllSubParts)
                                {
                                    if (part is SubPart)
                                    {
                                        SubPart subpart = part as SubPart;
                                        // The type is upper-cased so the three weld names match in
                                        // any case.
                                        string spartType = subpart.PartSizeProperties.Type.ToUpper().ToString();
                                        if (spartType.Equals("BUTTWELD") || spartType.Equals("SOCKETWELD") || spartType.Equals("TAPWELD"))
                                        {
                                            try
                                            {
                                                // values keeps the request order: index 0 is
                                                // WeldNumber and index 1 is LineNumberTag; a shorter
                                                // result throws and that weld is skipped.
                                                StringCollection values = dlm.GetProperties(subpart.PartSizeProperties.PartId, stringColProps, true);
                                                if (ss.Add(values[1]))
                                                {
                                                    WeldData nWelds = new WeldData();
                                                    nWelds.LineNumberTag = values[1];
                                                    nWelds.WeldIds.Add(id1.ObjectId);
                                                    nWelds.WeldNumbers.Add(values[0]);
                                                    allwelds.Add(nWelds);
                                                }
                                                else
                                                {
                                                    UpdateWeldsCol(ref allwelds, values, id1.ObjectId);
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
                        catch 
                        {
                        }
                    }
                } 
            }
            acedRestoreStatusBar();
            return allwelds.Count > 0 ? true : false;
        }

        /// <summary>
        /// Appends the weld number and connector id to the first group with the same line number;
        /// if no group matches, nothing is added. Matching is exact and case-sensitive.
        /// </summary>
        private static void UpdateWeldsCol(ref List<WeldData> allwelds, StringCollection values, ObjectId id)
        {
            foreach (WeldData item in allwelds)
            {
                if (item.LineNumberTag.Equals(values[1]))
                {
                    item.WeldNumbers.Add(values[0]);
                    item.WeldIds.Add(id);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds horizontal bounded planes along steel members. Only structure members,
        /// anchorages, plates, railings and ladders are opened; of these, only members that are
        /// curves and not steep produce planes. For each TOS or BOS property that parses, a plane
        /// is added at that elevation along the member, reaching dia to each side of its axis, so a
        /// member with both properties yields two planes. Returns true when planes is non-empty
        /// afterwards.
        /// </summary>
        public static bool SelectAllSteelPlanes(DataLinksManager _dlm, ref List<BoundedPlane> planes, double dia)
        {
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Document acActiveDoc = app1.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = acActiveDoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selValue = acActiveDoc.Editor.SelectAll();
                if (selValue.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject id1 in selValue.Value)
                    {
                        if (id1 == null) continue;
                        try
                        {
                            if (id1.ObjectId.IsErased) continue;
                            if (id1.ObjectId.IsEffectivelyErased) continue;
                            // Class names are compared upper-cased; any other entity is skipped
                            // before it is opened.
                            if (!id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREMEMBER") &&
                                !id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREANCHORAGE") &&
                                !id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREPLATE") &&
                                !id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTURERAILING") &&
                                !id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTURELADDER")) continue;

                            Entity ent = acTrans.GetObject(id1.ObjectId, OpenMode.ForRead) as Entity;

                            if (id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREMEMBER"))
                            {
                                Curve cur = ent as Curve;
                                if (cur != null)
                                {
                                    Autodesk.AutoCAD.Geometry.Point3d startPt = cur.StartPoint;
                                    Autodesk.AutoCAD.Geometry.Point3d endPt = cur.EndPoint;

                                    double dzdiff = Math.Abs(startPt.Z - endPt.Z);
                                    double dleng = startPt.DistanceTo(endPt);
                                    // Keeps members whose rise is at most 85% of their length.
                                    // Example: from (0,0,0) to (10,0,3) the rise 3 is under 0.85 ×
                                    // 10.44 ≈ 8.87, so the member passes; a vertical column has a
                                    // rise equal to its length and fails.
                                    if (dzdiff <= dleng * 0.85)
                                    {
                                        ExportEntity curEnt = new ExportEntity();
                                        // The member's properties arrive in curEnt.Properties as
                                        // name=value strings, which the loop below splits on '='.
                                        ExportUtils.SetPlantProperties(id1.ObjectId, _dlm, ref curEnt, acTrans, new List<Topic>(), 1.0, ent);

                                        double z = startPt.Z;
                                        foreach (string item in curEnt.Properties)
                                        {
                                            string[] ss = item.Split('=');
                                            if (ss.Length == 2)
                                            {
                                                if (ss[0].Equals("TOS")||ss[0].Equals("BOS"))
                                                {
                                                    double zz;
                                                    // Elevations are parsed with current-culture rules;
                                                    // text that fails is skipped.
                                                    if (double.TryParse(ss[1], out zz))
                                                    {
                                                        var pt1 = new Autodesk.AutoCAD.Geometry.Point3d(startPt.X, startPt.Y, zz);
                                                        var pt2 = new Autodesk.AutoCAD.Geometry.Point3d(endPt.X, endPt.Y, zz);
                                                        Autodesk.AutoCAD.Geometry.Vector3d vec1 = (pt2 - pt1).GetNormal();
                                                        // vec2 is the horizontal left-hand normal of the
                                                        // member, Z × direction. Example: a member from
                                                        // (0,0) to (10,0) with dia 0.5 and TOS 3 gives vec2
                                                        // (0,1,0), pt3 (0,0.5,3), pt4 (10,0.5,3) and pt5
                                                        // (10,-0.5,3).
                                                        Autodesk.AutoCAD.Geometry.Vector3d vec2 = Autodesk.AutoCAD.Geometry.Vector3d.ZAxis.CrossProduct(vec1);
                                                        Autodesk.AutoCAD.Geometry.Point3d pt3 = pt1 + (vec2 * dia);
                                                        Autodesk.AutoCAD.Geometry.Point3d pt4 = pt2 + (vec2 * dia);
                                                        // pt5 is pt2 shifted by dia to the other side, so
                                                        // the three points span the full width of twice dia.
                                                        Autodesk.AutoCAD.Geometry.Point3d pt5 = pt4 - (vec2 * dia*2);
                                                        Autodesk.AutoCAD.Geometry.BoundedPlane plane = new Autodesk.AutoCAD.Geometry.BoundedPlane(pt3, pt4, pt5);
                                                        planes.Add(plane);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {

                                ExportEntity curEnt = new ExportEntity();
                                ExportUtils.SetPlantProperties(id1.ObjectId, _dlm, ref curEnt, acTrans, new List<Topic>(), 1.0, ent);
                                double mindepth = 0;
                                double maxdepth = 0;
                                int ipropcount = 0;
                                foreach (string item in curEnt.Properties)
                                {
                                    string[] ss = item.Split('=');
                                    if (ss.Length == 2)
                                    {
                                        double zz;
                                        if (item.StartsWith("Start Z") == true)
                                        {
                                            if (double.TryParse(ss[1], out zz))
                                            {
                                                mindepth = zz;
                                                ipropcount++;
                                            }
                                        }
                                        if (item.StartsWith("End Z") == true)
                                        {
                                            if (double.TryParse(ss[1], out zz))
                                            {
                                                maxdepth = zz;
                                                ipropcount++;
                                            }
                                        }
                                        if (item.StartsWith("BOS")==true)
                                        {
                                            ipropcount++;
                                        }
                                        
                                    }
                                }
                                if (ipropcount == 3)
                                {

                                    double dblhieght = Math.Abs(mindepth - maxdepth);
                                }

                            }
                        }
                        catch
                        {
                            //ignore
                        }
                    }
                } //if prompt OK
            }
            return planes.Count > 0 ? true : false;
        }

        /// <summary>
        /// Unlike the grouping overload of the same name, this one adds every connector id
        /// SelectAll returns, with no check on the sub-part types inside it. Returns true when
        /// allIds is non-empty afterwards.
        /// </summary>
        public static bool SelectAllWelds(ref ObjectIdCollection allIds)
        {
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Document acActiveDoc = app1.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = acActiveDoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selValue = acActiveDoc.Editor.SelectAll();
                if (selValue.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject id1 in selValue.Value)
                    {
                        if (id1 == null) continue;
                        try
                        {
                            if (id1.ObjectId.IsErased) continue;
                            if (id1.ObjectId.IsEffectivelyErased) continue;
                            Entity ent = acTrans.GetObject(id1.ObjectId, OpenMode.ForRead) as Entity;
                            if (ent == null)
                            {
                                continue;
                            }
                            Connector ppCon = ent as Connector;
                            if (ppCon != null)
                            {
                                allIds.Add(ent.ObjectId);
                            }
                        }
                        catch
                        {
                        }
                    }
                } //if prompt OK
            }
            return allIds.Count > 0 ? true : false;
        }

        /// <summary>
        /// Adds every Equipment entity from SelectAll, with the same skips and return rule as
        /// SelectAllSupports.
        /// </summary>
        public static bool SelectAllEquipments(ref ObjectIdCollection allIds)
        {
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Document acActiveDoc = app1.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = acActiveDoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selValue = acActiveDoc.Editor.SelectAll();
                if (selValue.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject id1 in selValue.Value)
                    {
                        if (id1 == null) continue;
                        try
                        {
                            if (id1.ObjectId.IsErased) continue;
                            if (id1.ObjectId.IsEffectivelyErased) continue;
                            Entity ent = acTrans.GetObject(id1.ObjectId, OpenMode.ForRead) as Entity;
                            if (ent == null)
                            {
                                continue;
                            }
                            Equipment ppCon = ent as Equipment;
                            if (ppCon != null)
                            {
                                allIds.Add(ent.ObjectId);
                            }
                        }
                        catch
                        {
                        }
                    }
                } //if prompt OK
            }
            return allIds.Count > 0 ? true : false;
        }
        /// <summary>
        /// Pulls one pipe end onto an elbow port. For each elbow in turn it shortens the pipe's
        /// original segment at both ends by d, the distance from the elbow's position to its second
        /// port, then cuts that shortened segment with a plane through the elbow's first port,
        /// normal to the pipe. On a hit the pipe end nearer the hit point moves there and the loop
        /// stops, so at most one end moves per call. If the first plane gives null, a plane through
        /// the second port is tried the same way; an empty array tries neither.
        /// </summary>
        private static void UpdatePipe(List<ElbowPoints> ElbowPoints, PipePoints pipepts, Transaction tr)
        {
            // The pipe is opened for write in the caller's transaction, so the new end lasts only
            // if that transaction commits.
            Pipe p = tr.GetObject(pipepts.ID, OpenMode.ForWrite) as Pipe;

            if (null != p)
            {
                //Calculate new pipe start and end pts by adding the
                //eblow pt vectors to the original pipe's start and end.
                Autodesk.AutoCAD.Geometry.LineSegment3d newPipe = new Autodesk.AutoCAD.Geometry.LineSegment3d(pipepts.StartPt, pipepts.EndPt);
                Autodesk.AutoCAD.Geometry.Point3d startPt = pipepts.StartPt;
                Autodesk.AutoCAD.Geometry.Point3d endPt = pipepts.EndPt;
                Autodesk.AutoCAD.Geometry.Point3d midPt = new Autodesk.AutoCAD.Geometry.LineSegment3d(startPt, endPt).MidPoint;

                foreach (var eb in ElbowPoints)
                {
                    double d = eb.Pos.DistanceTo(eb.EndPt);
                    // vector points from the midpoint toward the start, so subtracting it from the
                    // start and adding it to the end both move inward: pipe (0,0,0)-(10,0,0) with
                    // d = 1 becomes (1,0,0)-(9,0,0).
                    var vector = ((pipepts.StartPt - midPt).GetNormal() * d);
                    var ptStart = pipepts.StartPt - vector;
                    endPt = pipepts.EndPt + vector;
                    newPipe = new Autodesk.AutoCAD.Geometry.LineSegment3d(ptStart, endPt);

                    var dd = newPipe.Length;
                    Plane plane = new Plane(eb.StartPt, newPipe.Direction);
                    Autodesk.AutoCAD.Geometry.Point3d[] pts = plane.IntersectWith(newPipe);
                    if (null != pts)
                    {
                        if (pts.Length > 0)
                        {
                            // With an elbow port at (8.5,0,0) the hit lies 7.5 from the start and
                            // 0.5 from the end, so EndPoint becomes (8.5,0,0); a port at (9.5,0,0)
                            // lies outside the shortened segment and gives no hit.
                            if (pts[0].DistanceTo(newPipe.StartPoint) < pts[0].DistanceTo(newPipe.EndPoint))
                            {
                                p.StartPoint = pts[0];
                            }
                            else
                            {
                                p.EndPoint = pts[0];
                            }
                            break;
                        }
                    }
                    else
                    {
                        Plane plane2 = new Plane(eb.EndPt, newPipe.Direction);
                        var pts2 = plane2.IntersectWith(newPipe);
                        if (null != pts2)
                        {
                            if (pts2.Length > 0)
                            {
                                if (pts2[0].DistanceTo(newPipe.StartPoint) < pts2[0].DistanceTo(newPipe.EndPoint))
                                {
                                    p.StartPoint = pts2[0];
                                }
                                else
                                {
                                    p.EndPoint = pts2[0];
                                }

                                break;
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Erases every entity in the global equipment id list under a document lock, then commits.
        /// Ids already erased are skipped, and forceOpenOnLockedLayer is true, so entities on
        /// locked layers are erased too. A failure on one id is ignored. The id list itself is not
        /// cleared here.
        /// </summary>
        private static void DeleteLines()
        {
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = acDoc.Database;
            using (acDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in LINKo7PLANTGV._equipmentIds)
                    {
                        try
                        {
                            if (id.IsErased || id.IsEffectivelyErased) continue;
                            Entity ent = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                            ent.Erase(true);
                        }
                        catch
                        {
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Removes each marker from the transient graphics and disposes it. An empty
        /// IntegerCollection applies the erase to all viewports. The first failure stops the
        /// remaining markers and is ignored.
        /// </summary>
        internal static void ClearTransientGraphics()
        {
            if (null == LINKo7PLANTGV._markers) return;
            try
            {
                TransientManager tm = TransientManager.CurrentTransientManager;
                IntegerCollection intcol = new IntegerCollection();

                foreach (DBObject el in LINKo7PLANTGV._markers)
                {
                    tm.EraseTransient(el, intcol);
                    el.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns the lines on the PL3_Piping layer into Plant pipes and tidies up. It runs the
        /// line-to-pipe conversion command with those lines, erases the entities in the global
        /// equipment id list, and, when more than two routing ids were recorded, reads the pipes
        /// and two-port inline assets among them and trims each pipe with UpdatePipe. Each await
        /// lets the command step finish before the next step runs.
        /// </summary>
        internal static async Task CreatePipe(DBObjectCollection selectionSet)
        {
            try
            {
                Editor ed = app1.DocumentManager.MdiActiveDocument.Editor;

                // The filter keeps only entities whose DXF start is LINE and whose layer is
                // PL3_Piping.
                var filter = new SelectionFilter(new TypedValue[] 
                    { 
                      new TypedValue((int)DxfCode.Start,"LINE"),
                      new TypedValue((int)DxfCode.LayerName,"PL3_Piping")
                    });
                PromptSelectionResult ss = ed.SelectAll(filter);

                // The command, the selection and an empty answer are sent in that order; the empty
                // string answers the next prompt as Enter.
                await ed.CommandAsync("_.PLANTCONVERTLINETOPIPE");
                await ed.CommandAsync(ss.Value);
                await ed.CommandAsync("");
                DeleteLines();
                // With two or fewer routing ids this branch is skipped, and the routing list,
                // equipment list and auto-piping flag keep their values.
                if (LINKo7PLANTGV._PipeRoutingIds.Count > 2)
                {
                    Autodesk.AutoCAD.DatabaseServices.Database db = app1.DocumentManager.MdiActiveDocument.Database;
                    //Collect our elbow and pipe top and end pts
                    //into lists so we can run through each and line up
                    List<ElbowPoints> ElbowPoints1 = new List<ElbowPoints>();
                    List<PipePoints> PipePoints1 = new List<PipePoints>();
                    // The first pass only reads: it copies pipe endpoints and asset port positions
                    // into plain lists, so the write pass below works from those copies.
                    using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        foreach (ObjectId objId in LINKo7PLANTGV._PipeRoutingIds)
                        {
                            try
                            {
                                if (objId.ObjectClass.DxfName.ToUpper().Equals("ACPPPIPE")) // Make sure it is a pipe
                                {
                                    PipePoints pipepts = new PipePoints();

                                    Pipe p = tr.GetObject(objId, OpenMode.ForRead) as Pipe;
                                    if (null != p)
                                    {
                                        pipepts.StartPt = p.StartPoint;
                                        pipepts.EndPt = p.EndPoint;
                                        pipepts.ID = objId;
                                        PipePoints1.Add(pipepts);
                                    }
                                }
                                else if (objId.ObjectClass.DxfName.ToUpper().Equals("ACPPPIPEINLINEASSET")) // Make sure it is an inline asset
                                {
                                    ElbowPoints elpt = new ElbowPoints();
                                    Part p = tr.GetObject(objId, OpenMode.ForRead) as Part;
                                    if (null != p)
                                    {
                                        elpt.Pos = p.Position;
                                        PortCollection pts = p.GetPorts(PortType.Process);
                                        // Only assets with exactly two process ports are kept,
                                        // with StartPt from port 0 and EndPt from port 1.
                                        if (2 == pts.Count)
                                        {
                                            elpt.StartPt = pts[0].Position;
                                            elpt.EndPt = pts[1].Position;
                                            ElbowPoints1.Add(elpt);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }

                    // The write pass runs every pipe through UpdatePipe in one transaction and
                    // commits once; a failure on one pipe skips only that pipe.
                    using (var tr = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        try
                        {
                            foreach (PipePoints ditem in PipePoints1)
                            {
                                try
                                {
                                    UpdatePipe(ElbowPoints1, ditem, tr);
                                }
                                catch (Exception d)
                                {
                                }
                            }
                            tr.Commit();
                        }
                        catch
                        {
                        }
                    }
                    // After the update, the auto-piping flag is reset and both id lists are
                    // cleared.
                    LINKo7PLANTGV.bAutoPipingStarted = false;
                    LINKo7PLANTGV._PipeRoutingIds.Clear();
                    LINKo7PLANTGV._equipmentIds.Clear();
                }

            }
            catch (Exception ex)
            {
                // On any failure the same cleanup runs: lines erased, both id lists cleared and
                // the flag reset.
                DeleteLines();
                LINKo7PLANTGV._PipeRoutingIds.Clear();
                LINKo7PLANTGV._equipmentIds.Clear();
                LINKo7PLANTGV.bAutoPipingStarted = false;
            }

        }

        internal static void UpdateSteel()
        {
            if (LINKo7PLANTGV._structIds.Count < 2) return;
            DataLinksManager _dlm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = acDoc.Database;
            using (acDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < LINKo7PLANTGV._structIds.Count - 1; i++)
                    {
                        var objId1 = LINKo7PLANTGV._structIds[i];
                        var objId2 = LINKo7PLANTGV._structIds[i + 1];
                        if (_dlm.HasLinks(objId1) && _dlm.HasLinks(objId2))
                        {
                            StringCollection stringColProps1 = new StringCollection();
                            stringColProps1.Add("BOS");

                            StringCollection values = _dlm.GetProperties(objId1, stringColProps1, true);
                            double zz;
                            if (values.Count > 0)
                            {
                                if (double.TryParse(values[0], out zz))
                                {
                                    Curve c = tr.GetObject(objId1, OpenMode.ForRead, false, true) as Curve;
                                    if (c != null)
                                    {
                                        Extents3d rec = ((Entity)c).GeometricExtents;
                                        Autodesk.AutoCAD.Geometry.Point3d minpt = rec.MinPoint;
                                        Autodesk.AutoCAD.Geometry.Point3d maxpt = rec.MaxPoint;
                                        Autodesk.AutoCAD.Geometry.Point3d startPt = c.StartPoint;
                                        Autodesk.AutoCAD.Geometry.Point3d endPt = c.EndPoint;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Snaps m_CurrentPos to the +X, -X, +Y or -Y direction from StartPoint when ORTHOMODE is
        /// 1, keeping its distance, and returns true; with ortho off or the variable unreadable it
        /// returns false and the point is unchanged. GetAngleTo gives an unsigned angle from 0 to π
        /// against +X, so the Y sign is taken from the direction vector itself. The snapped point
        /// has StartPoint's Z, while d is the full 3D distance.
        /// </summary>
        internal static bool GetOrthoPoint(ref Autodesk.AutoCAD.Geometry.Point3d m_CurrentPos, Autodesk.AutoCAD.Geometry.Point3d StartPoint)
        {
            object ss = Application.GetSystemVariable("ORTHOMODE");
            if (ss != null)
            {
                double d = m_CurrentPos.DistanceTo(StartPoint);
                if (ss.ToString().Equals("1"))
                {
                    Autodesk.AutoCAD.Geometry.Vector3d vec = (m_CurrentPos - StartPoint).GetNormal();
                    double angle = vec.GetAngleTo(Autodesk.AutoCAD.Geometry.Vector3d.XAxis);
                    // A direction already along +X needs no change, so the point is returned as it
                    // is.
                    if (angle > -0.0001 && angle < 0.0001 || angle == Math.PI * 2.0) return true;
                    // Angles up to π/4 snap to +X, angles from 3π/4 to π snap to -X and the angles
                    // between snap to +Y or -Y by the side of the cursor, keeping the original
                    // distance. Example: a start of (0,0,0) and a cursor at (4,3,0) snap to (5,0,0),
                    // and a cursor at (3,-4,0) snaps to (0,-5,0).
                    if (angle > 0 && angle <= Math.PI * 0.25)
                    {
                        vec = new Autodesk.AutoCAD.Geometry.Vector3d(d, 0, 0);
                        m_CurrentPos = StartPoint + vec;
                        return true;
                    }
                    if (angle >= Math.PI * 0.75 && angle <= Math.PI * 1.0)
                    {
                        vec = new Autodesk.AutoCAD.Geometry.Vector3d(-d, 0, 0);
                        m_CurrentPos = StartPoint + vec;
                        return true;
                    }

                    if (angle > Math.PI * 0.25 && angle < Math.PI * 0.75)
                    {
                        vec = new Autodesk.AutoCAD.Geometry.Vector3d(0, vec.Y < 0 ? -d : d, 0);
                        m_CurrentPos = StartPoint + vec;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps only digits and dots: "250 mm" gives "250" and "-3.5m" gives "3.5", so a sign is
        /// removed along with unit text.
        /// </summary>
        private static string GetNumbers(string input)
        {
            return Regex.Replace(input, "[^0-9.]", "");
        }

        /// <summary>
        /// Returns d unchanged in inch or foot mode and multiplies it by 25.4 in every other unit
        /// mode, so 2 becomes 50.8.
        /// </summary>
        public static double GetScaledNumber(double d)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch || LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                return d;
            }
            return d*25.4;
        }

        /// <summary>
        /// Parses a length for the saved unit mode: architectural notation in inch or foot mode,
        /// otherwise a decimal after GetNumbers strips everything but digits and dots, so "250 mm"
        /// reads as 250. Blank text and any parse failure give 1.0, and a null s1 throws inside the
        /// try and also gives 1.0.
        /// </summary>
        public static double GetLengthD(string s1)
        {
            try
            {
                if (s1.Trim().Length == 0) return 1.0;
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch || LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                {
                    return Converter.StringToDistance(s1, DistanceUnitFormat.Architectural);
                }
                return Converter.StringToDistance(GetNumbers(s1), DistanceUnitFormat.Decimal);
            }
            catch (Exception)
            {
                return 1.0;
            }
        }

        /// <summary>
        /// Loads an image from the assembly's manifest resources by full resource name. An unknown
        /// name makes GetManifestResourceStream return null, which BitmapFrame.Create rejects, so
        /// the method returns null for it as well as for any decode failure.
        /// </summary>
        internal static BitmapSource GetEmbeddedImage(String name)
        {
            try
            {
                return BitmapFrame.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(name));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Appends a SelectedEntity for each live model-space entity of acCurDb. References to
        /// ordinary blocks are replaced by their contents: direct members get IsBlock true, the
        /// reference's transform and the drawing name, and nested references are expanded by
        /// GetBlockrefEntities; references to xrefs are dropped with their contents. With
        /// bCalledFromModify set, block references are listed as themselves. An exception ends the
        /// walk silently, keeping what was added.
        /// </summary>
        public static void SetAllEntIds(Autodesk.AutoCAD.DatabaseServices.Database acCurDb, ref List<SelectedEntity> ids, bool _bPId)
        {
            try
            {
                
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    var bt1 = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    var btr = (BlockTableRecord)acTrans.GetObject(bt1[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (ObjectId entId in btr)
                    {
                        if (entId.IsErased || entId.IsEffectivelyErased) continue;
                        // Connectors are tested by DXF name before opening, so when neither the
                        // BOM nor the include-connector flag is set they are never opened.
                        if (entId.ObjectClass.DxfName.ToUpper().Equals("ACPPCONNECTOR") && !(LINKo7PLANTGV.SentFromBOM || LINKo7PLANTGV.IncludeConnector)) continue;
                        
                        Entity ent = acTrans.GetObject(entId, OpenMode.ForRead, false, true) as Entity;
                        // Block references are detected by runtime class name instead of by cast.
                        if (entId.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name && !LINKo7PLANTGV.bCalledFromModify)
                        {
                            BlockReference br = (BlockReference)ent;
                            BlockTableRecord blockDefinition = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                            if (blockDefinition.IsFromExternalReference) continue;
                            foreach (ObjectId ent1 in blockDefinition)
                            {
                                if (ent1.IsEffectivelyErased) continue;
                                Entity enti = acTrans.GetObject(ent1, OpenMode.ForRead, false, true) as Entity;

                                if (enti == null) continue;
                                // Nested block references are expanded recursively through
                                // GetBlockrefEntities, which stamps each entity with the nested
                                // reference's transform composed with its parents'.
                                if (ent1.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name)
                                {
                                    BlockReference innerBr = (BlockReference)enti;
                                    ObjectIdCollection blockIds = new ObjectIdCollection();
                                    GetBlockrefEntities(innerBr, acTrans, ref ids, br.BlockTransform);
                                }
                                else
                                {
                                    SelectedEntity curEnt = new SelectedEntity();
                                    curEnt.Id = enti.ObjectId;
                                    curEnt.IsBlock = true;
                                    curEnt.Mat = br.BlockTransform;
                                    curEnt.DrawingName = Path.GetFileNameWithoutExtension(acCurDb.OriginalFileName);
                                    ids.Add(curEnt);
                                }
                            }
                            // The reference itself is not listed; only its contents are.
                            continue;
                        }

                        {
                            SelectedEntity curEnt1 = new SelectedEntity();
                            if (entId.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name)
                            {
                                BlockReference br = (BlockReference)ent;
                                // A block reference listed as itself carries the block name in
                                // DrawingName, and no transform.
                                curEnt1.DrawingName = br.Name;
                            }
                            else
                            {
                                curEnt1.DrawingName = Path.GetFileNameWithoutExtension(acCurDb.OriginalFileName);
                            }
                            curEnt1.Id = entId;
                            curEnt1.IsBlock = false;
                            ids.Add(curEnt1);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds export records for one database: if _allIds is null or empty it is first filled
        /// by SetAllEntIds, then SetAllPlantBasicDateData runs with the progress meter off and adds
        /// the results to LINKo7PLANTGV._databaseIds. Its error text and return value are dropped
        /// here.
        /// </summary>
        public static void SetAllPlantEntities(ref List<SelectedEntity> _allIds, Autodesk.AutoCAD.DatabaseServices.Database acCurDb, bool _bPId, List<Topic> _PlantFilterList)
        {
            string err = "";
            if (_allIds == null || _allIds.Count == 0)
            {
                _allIds = new List<SelectedEntity>();
                GeneralUtils.SetAllEntIds(acCurDb, ref _allIds, _bPId);
            }

            if (_allIds.Count == 0) return;
            GeneralUtils.SetAllPlantBasicDateData(ref err, acCurDb, _allIds, _bPId, _PlantFilterList, false);
        }

        /// <summary>
        /// Runs the same steps as SetAllPlantEntities, line for line.
        /// </summary>
        public static void SetPlantEntities(ref List<SelectedEntity> _allIds, Autodesk.AutoCAD.DatabaseServices.Database acCurDb, bool _bPId, List<Topic> _PlantFilterList)
        {
            string err = "";
            if (_allIds == null || _allIds.Count == 0)
            {
                _allIds = new List<SelectedEntity>();
                GeneralUtils.SetAllEntIds(acCurDb, ref _allIds, _bPId);
            }

            if (_allIds.Count == 0) return;
            GeneralUtils.SetAllPlantBasicDateData(ref err, acCurDb, _allIds, _bPId, _PlantFilterList, false);
        }

        /// <summary>
        /// Appends the entity type names offered as filters: twelve plain AutoCAD types only when
        /// AutoCAD entities are included, then twelve Plant types in every case. Names are
        /// appended, so a second call repeats them.
        /// </summary>
        public static void SetAllTypes(ref List<string> TypesCol)
        {
            if (LINKo7PLANTGV._bIncludeAcadEntities)
            {
                TypesCol.Add("3DFACE");
                TypesCol.Add("3DSOLID");
                TypesCol.Add("ARC");
                TypesCol.Add("REGION");
                TypesCol.Add("LINE");
                TypesCol.Add("ELLIPSE");
                TypesCol.Add("CIRCLE");
                TypesCol.Add("LWPOLYLINE");
                TypesCol.Add("MESH");
                TypesCol.Add("TEXT");
                TypesCol.Add("SURFACE");
                TypesCol.Add("INSERT");
            }
            TypesCol.Add("EQUIPMENT");
            TypesCol.Add("PIPEINLINEASSET");
            TypesCol.Add("PIPE");
            TypesCol.Add("CONNECTOR");
            TypesCol.Add("STRUCTUREANCHOR");
            TypesCol.Add("STRUCTUREGRATING");
            TypesCol.Add("STRUCTURELADDER");
            TypesCol.Add("STRUCTUREMEMBER");
            TypesCol.Add("STRUCTUREPLATE");
            TypesCol.Add("STRUCTURERAILING");
            TypesCol.Add("STRUCTURESTAIR");
            TypesCol.Add("SUPPORT");
        }

        /// <summary>
        /// Classifies an export record by the runtime class name of its id: it sets the exported
        /// type, the Plant and structural flags and, for most classes, the PnPClass text that the
        /// Topic filters are later matched against. Matching is exact and case-sensitive, and the
        /// first match returns. P&amp;ID classes, structure steps, iso sphere symbols and points
        /// set no PnPClass, so it keeps its earlier value; an unknown class only resets both flags.
        /// </summary>
        public static void SetEntityType(ref ExportEntity ent)
        {
            var id = ent.ID;
            // Both flags are reset first, so each branch sets only the flag that is true for it.
            ent.IsStructural = false;
            ent.IsPlant3d = false;
            if (id.ObjectClass.Name.Equals("AcPpDb3dEquipment"))
            { 
                ent._ExportedEntityType = ExportedEntityType.Equipment;
                ent.IsPlant3d = true;
                ent.PnPClass = "Equipment"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureMember"))
            { ent._ExportedEntityType = ExportedEntityType.PlntStructuralMember; ent.IsStructural = true; ent.PnPClass = "StructureMember"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureAnchorage"))
            { ent._ExportedEntityType = ExportedEntityType.PlntFooting; ent.IsStructural = true; ent.PnPClass = "StructureAnchorage"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructurePlate"))
            { ent._ExportedEntityType = ExportedEntityType.PlntPlate; ent.IsStructural = true; ent.PnPClass = "StructurePlate"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dSupport"))
            { ent._ExportedEntityType = ExportedEntityType.PipeSupport; ent.IsPlant3d = true; ent.PnPClass = "Support"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dPipeInlineAsset"))
            { ent._ExportedEntityType = ExportedEntityType.PipeFitting; ent.IsPlant3d = true; ent.PnPClass = "PipeInlineAsset"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dPipe"))
            { ent._ExportedEntityType = ExportedEntityType.Pipe; ent.IsPlant3d = true; ent.PnPClass = "Pipe"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureGrating"))
            { ent._ExportedEntityType = ExportedEntityType.PlntSteelEntity; ent.IsStructural = true; ent.PnPClass = "StructureGrating"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureStair")) 
            { ent._ExportedEntityType = ExportedEntityType.PlntSteelEntity; ent.IsStructural = true; ent.PnPClass = "StructureStair"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureRailing")) 
            { ent._ExportedEntityType = ExportedEntityType.PlntSteelEntity; ent.IsStructural = true; ent.PnPClass = "StructureRailing"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureLadder")) 
            { ent._ExportedEntityType = ExportedEntityType.PlntSteelEntity; ent.IsStructural = true; ent.PnPClass = "StructureLadder"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dConnector"))
            {
                ent._ExportedEntityType = ExportedEntityType.Connector;
                ent.PnPClass = "Connector";
                ent.IsPlant3d = true;
                ent.IsStructural = false;
                return; 
            }
            if (id.ObjectClass.Name.Equals("AcPpLineSegment")) 
            {
                ent._ExportedEntityType = ExportedEntityType.PID;
                ent.IsPlant3d = true; ent.IsStructural = false;
                return; 
            }
            if (id.ObjectClass.Name.Equals("AcPpDynamicAsset")) 
            {
                ent._ExportedEntityType = ExportedEntityType.PID;
                ent.IsPlant3d = true; ent.IsStructural = false;
                return; 
            }
            if (id.ObjectClass.Name.Equals("AcPpDynamicOffPage"))
            {
                ent._ExportedEntityType = ExportedEntityType.PID;
                ent.IsPlant3d = true; ent.IsStructural = false;
                return; }
            if (id.ObjectClass.Name.Equals("AcPpAsset")) 
            {
                ent._ExportedEntityType = ExportedEntityType.PID;
                ent.IsPlant3d = true; ent.IsStructural = false;
                return; 
            }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureGrid"))
            { ent._ExportedEntityType = ExportedEntityType.StructureGrid; ent.IsPlant3d = false; ent.IsStructural = true; ent.PnPClass = "StructureGrid"; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dStructureStep")) 
            { ent._ExportedEntityType = ExportedEntityType.StructureStep; ent.IsPlant3d = false; ent.IsStructural = true; return; }
            if (id.ObjectClass.Name.Equals("AcPpDb3dIsogenSphereSymbol")) 
            {
                ent._ExportedEntityType = ExportedEntityType.IsogenSphereSymbol;
                ent.IsPlant3d = true; ent.IsStructural = false;
                return; 
            }
            if (id.ObjectClass.Name.Equals("AcPpDb3dIsoSphereSymbol")) 
            { 
                ent._ExportedEntityType = ExportedEntityType.IsoSphereSymbol;
                ent.IsPlant3d = true; ent.IsStructural = false;
                return; }
            if (id.ObjectClass.Name.Equals("AcDbLine"))
            { ent._ExportedEntityType = ExportedEntityType.Line;
                ent.Description = "Line";
                ent.DisplayName = "Line";
                ent.IsPlant3d = false;
                ent.IsStructural = false;
                    ent.PnPClass = "Line";
                    return; }
            if (id.ObjectClass.Name.Equals("AcDbPolyline"))
            {
                ent._ExportedEntityType = ExportedEntityType.Polyline;
                ent.IsPlant3d = false;
                ent.IsStructural = false;
                ent.PnPClass = "Polyline";
                    return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbArc"))
            { ent._ExportedEntityType = ExportedEntityType.Arc;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Arc";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbFace"))
            { ent._ExportedEntityType = ExportedEntityType.Face;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Face";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbSubDMesh"))
            { ent._ExportedEntityType = ExportedEntityType.SubDMesh;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Mesh";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbCircle"))
            { ent._ExportedEntityType = ExportedEntityType.Circle;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Circle";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbEllipse"))
            { ent._ExportedEntityType = ExportedEntityType.Ellipse;
            ent.IsPlant3d = false;
            ent.IsStructural = false; 
            ent.PnPClass = "Ellipse";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbText"))
            { ent._ExportedEntityType = ExportedEntityType.Text;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Text";
            return; 
            }
            // Multi-line text shares the Text type and class name with single-line text.
            if (id.ObjectClass.Name.Equals("AcDbMText"))
            { ent._ExportedEntityType = ExportedEntityType.Text;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Text";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDb3dSolid"))
            { ent._ExportedEntityType = ExportedEntityType.Solid3D;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "3dSolid";
            return; 
            }
            // EntityChecked compares without case, so this "Insert" matches the INSERT name
            // SetAllTypes offers.
            if (id.ObjectClass.Name.Equals("AcDbBlockReference"))
            { ent._ExportedEntityType = ExportedEntityType.BlockReference;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Insert";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbSurface"))
            { ent._ExportedEntityType = ExportedEntityType.Surface;
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            ent.PnPClass = "Surface";
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbPoint"))
            { ent._ExportedEntityType = ExportedEntityType.Point; 
            ent.IsPlant3d = false;
            ent.IsStructural = false;
            return; 
            }
            if (id.ObjectClass.Name.Equals("AcDbRegion"))
            { ent._ExportedEntityType = ExportedEntityType.Region;
            ent.IsPlant3d = false;
            ent.IsStructural = false;  
                ent.PnPClass = "Region";
                return; 
            }
            // PolyFaceMesh also sets its display texts; as the last test it needs no return.
            if (id.ObjectClass.Name.Equals("AcDbPolyFaceMesh"))
            { ent._ExportedEntityType = ExportedEntityType.PolyFaceMesh;
            ent.IsPlant3d = false;
            ent.IsStructural = false;  
                ent.PnPClass = "PolyFaceMesh";
                ent.Description = "PolyFaceMesh";
                ent.DisplayName = "POLYFACEMESH";
            }
        }

        /// <summary>
        /// Tells whether a type is to be meshed, from the first Topic whose name matches it without
        /// regard to case. "PIPEBEND" in any case is looked up as "Elbow". An empty type, or one
        /// with no Topic, counts as meshed.
        /// </summary>
        public static bool EntityIsMeshedChecked(string sType, List<Topic> _PlantFilterList)
        {
            if (sType.Length == 0) return true;
            foreach (Topic item in _PlantFilterList)
            {
                if (sType.ToUpper().Equals("PIPEBEND"))
                {
                    sType = "Elbow";
                }
                if (sType.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!item.IsMesh) return false;
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Same lookup as EntityIsMeshedChecked, reading IsChecked: unknown and empty types pass,
        /// so only types that are listed and unticked are filtered out.
        /// </summary>
        public static bool EntityChecked(string sType, List<Topic> _PlantFilterList)
        {
            if (sType.Length == 0) return true;
            foreach (Topic item in _PlantFilterList)
            {
                if (sType.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (!item.IsChecked) return false;
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects column grids, levels, points and dimensions by DXF name; any other entity may be
        /// exported. Only the point test ignores case.
        /// </summary>
        private static bool ValidExportEntity(ObjectId id)
        {

            if (id.ObjectClass.DxfName.Equals("PL3COLUMNGRID") ||
                id.ObjectClass.DxfName.Equals("PL3LEVEL") ||
                id.ObjectClass.DxfName.Equals("PL3LEVEL") || id.ObjectClass.DxfName.ToUpper().Equals("ACDBPOINT") ||
                id.ObjectClass.DxfName.Equals("DIMENSION")) return false;
            return true;
        }

        /// <summary>
        /// An erased or null id is rejected here only when it isn't well behaved; every id then has
        /// to be valid and resident to pass.
        /// </summary>
        public static bool IsValidID(ObjectId id)
        {
            if (id.IsErased || id.IsEffectivelyErased || id.IsNull)
            {
                if (!id.IsWellBehaved) return false;
            }
            if (!id.IsValid || !id.IsResident) return false;
            return true;
        }

        /// <summary>
        /// Feeds every stored export record of every database in LINKo7PLANTGV._databaseIds into
        /// _ExportFile. Each database gets its own transaction, which the export file is given for
        /// reading and which is disposed without commit. Records whose ids fail IsValidID or don't
        /// open as entities are skipped, as are hidden entities when _bVisible is set, and an error
        /// on one record skips just that record. Returns true whenever it finishes.
        /// </summary>
        public static bool ProcessPlantEntities(ref ExportFile _ExportFile, bool _bVisible)
        {
            StringCollection specs = new UISettings().AllSpecs();
            foreach (var _db in LINKo7PLANTGV._databaseIds)
            {
                string drawName = Path.GetFileNameWithoutExtension(_db.db.Filename);
                int i = 0;
                using (Transaction acTrans = _db.db.TransactionManager.StartTransaction())
                {
                    _ExportFile.SetTransaction(acTrans);
                        // One meter runs per database, sized by that database's record count.
                        acedSetStatusBarProgressMeter("Getting " + _db._AllExportEnts.Count + " Entities", 0, _db._AllExportEnts.Count);
                        int ij = 0;
                        foreach (ExportEntity item in _db._AllExportEnts)
                        {
                            try
                            {
                                acedSetStatusBarProgressMeterPos(ij);
                                ij++;
                                i++;
                                ObjectId entId = item.ID;
                                if (!(IsValidID(entId)))
                                {
                                    continue;
                                }
                                Entity ent = acTrans.GetObject(entId, OpenMode.ForRead, false, true) as Entity;
                                if (null == ent)
                                {
                                    continue;
                                }
                                if (_bVisible)
                                {
                                    if (!ent.Visible)
                                    {
                                        continue;
                                    }
                                }
                                // AddedAcadEntity is tried first; when it returns false the entity
                                // is handled as Plant content and the file type becomes "PLNT".
                                if (!_ExportFile.AddedAcadEntity(ent, item))
                                {
                                    _ExportFile.FileType = "PLNT";
                                    _ExportFile.AddEntityPlant(ent, item,specs);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        acedRestoreStatusBar();
                }
            }
            return true;
        }

        /// <summary>
        /// Writes _ExportFile as XML to _FilePath, replacing any file there. The list parameter is
        /// overwritten at once with the export file's own list, so only that list's count matters.
        /// Before serialising it stamps the tessellation flag, the protocol and AutoCAD file values
        /// from the saved state, IncludeColor "Yes" or "No", and the current time in
        /// current-culture text. Returns false with a message when the list is empty, and false
        /// without one when serialising throws.
        /// </summary>
        public static bool CreateFile(ExportFile _ExportFile, string _FilePath, List<ExportEntity> _AllExportEntity)
        {
            _AllExportEntity = _ExportFile._AllExportEntity;
            if (_AllExportEntity.Count > 0)
            {
                try
                {
                    _ExportFile.Tesselate = "";
                    if (LINKo7PLANTGV._bTesselateOnly)
                    {
                        _ExportFile.Tesselate = "WITH_TESSELATE";
                    }
                    _ExportFile.ProtoclID = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.ProtoclID;
                    _ExportFile.AcadFile = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.AcadFile;
                    _ExportFile.IncludeColor = "No";
                    if (LINKo7PLANTGV.bIncludeColor) _ExportFile.IncludeColor = "Yes";
                    _ExportFile._time = System.DateTime.Now.ToString();
                    XmlSerializer serializer = new XmlSerializer(_ExportFile.GetType());
                    StreamWriter writer = new StreamWriter(_FilePath);
                    serializer.Serialize(writer, _ExportFile);
                    writer.Close();
                }
                catch (Exception dd)
                {
                    return false;
                }
            }
            else
            {
                GeneralUtils.DisplayMessage("No entities were detected to export.");
                return false;
            }
            return true;
        }



        public static bool ProgressAllObjectIds(string _FilePath, bool _bVisible)
        {
            // Starts from a fresh ExportFile and copies the global mixed-mode setting into it
            // before filling it from the stored records.
            ExportFile _ExportFile = new ExportFile();
            _ExportFile.MixedMode = LINKo7PLANTGV.MixedMode;
            // ProcessPlantEntities always returns true, so the file write is always attempted.
            // CreateFile itself reports when there is nothing to write, and returns false when
            // nothing was written.
            if (GeneralUtils.ProcessPlantEntities(ref _ExportFile, _bVisible))
            {
                return CreateFile(_ExportFile, _FilePath, _ExportFile._AllExportEntity);
            }
            return false;
        }

        /// <summary>
        /// Like SetAllEntIds, but appends only entities whose DXF name equals name exactly, case
        /// included. It has no connector or bCalledFromModify rules, stores no transform or drawing
        /// name, and marks matched block contents with IsBlock false. Block references are opened
        /// up except those to xrefs, which are dropped.
        /// </summary>
        public static void SetAllEntIdsFiltered(Autodesk.AutoCAD.DatabaseServices.Database acCurDb, ref List<SelectedEntity> ids, string name)
        {
            
            try
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    var bt1 = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
                    var btr = (BlockTableRecord)acTrans.GetObject(bt1[BlockTableRecord.ModelSpace], OpenMode.ForRead);

                    foreach (ObjectId entId in btr)
                    {
                        if (entId.IsErased || entId.IsEffectivelyErased) continue;
                        Entity ent = acTrans.GetObject(entId, OpenMode.ForRead, false, true) as Entity;
                        if (entId.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name)
                        {
                            BlockReference br = (BlockReference)ent;
                            BlockTableRecord blockDefinition = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead);
                            if (blockDefinition.IsFromExternalReference) continue;
                            foreach (ObjectId ent1 in blockDefinition)
                            {
                                if (ent1.IsEffectivelyErased) continue;
                                Entity enti = acTrans.GetObject(ent1, OpenMode.ForRead, false, true) as Entity;

                                if (enti == null) continue;
                                if (ent1.ObjectClass.Name == RXObject.GetClass(typeof(BlockReference)).Name)
                                {
                                    BlockReference innerBr = (BlockReference)enti;
                                    ObjectIdCollection blockIds = new ObjectIdCollection();
                                    GetBlockrefEntities(innerBr, acTrans, ref ids, br.BlockTransform);
                                }
                                else
                                {
                                    if (ent1.ObjectClass.DxfName.Equals(name))
                                    {
                                        SelectedEntity curEnt = new SelectedEntity();
                                        curEnt.Id = enti.ObjectId;
                                        curEnt.IsBlock = false;
                                        ids.Add(curEnt);
                                    }
                                }
                            }
                            continue;
                        }
                        if (entId.ObjectClass.DxfName.Equals(name))
                        {
                            SelectedEntity curEnt1 = new SelectedEntity();
                            curEnt1.Id = entId;
                            curEnt1.IsBlock = false;
                            ids.Add(curEnt1);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the face limit from the MaxNumFaces registry section, or 10000 when the value is
        /// absent or empty. A stored value that isn't an integer yields 0, because TryParse writes
        /// 0 on failure, while "2500" yields 2500.
        /// </summary>
        public static int GetMaxNumber()
        {
            int n = 10000;
            try
            {
                string ss = "";
                if (ReadFromRegistry("MaxNumFaces", "Number", ref ss))
                {
                    int.TryParse(ss, out n);
                }
                return n;
            }
            catch
            {
                return n;
            }
        }

        /// <summary>
        /// Returns true while no more than num days have passed since EntryDate, which is parsed
        /// with current-culture rules: for an entry 10 days back, num 30 passes and num 5 fails. A
        /// date that won't parse throws to the caller.
        /// </summary>
        private static bool ValidTerrain(int num, string EntryDate)
        {
            var entryTime = Convert.ToDateTime(EntryDate);
            var totalTime = DateTime.Now - entryTime;
            if (totalTime.TotalDays > num) return false;
            return true;
        }

        /// <summary>
        /// Checks for network access first through the operating system's network-available flag,
        /// then by pinging an outside host with a 32-byte buffer and a one-second timeout. A failed
        /// or throwing ping shows a warning dialog, and every return is true.
        /// </summary>
        internal static bool IsConnected()
        {
            try
            {
                try
                {
                    bool isOnline = NetworkInterface.GetIsNetworkAvailable();
                    if (isOnline)
                    {
                        return true;
                    }
                }
                catch
                {
                }
                Ping pingSender = new Ping();
                string host = "google.com";
                byte[] buffer = new byte[32];
                int timeout = 1000;
                PingOptions pingOptions = new PingOptions();

                // If the first strategy fails, then try this one
                PingReply reply = pingSender.Send(host, timeout, buffer, pingOptions);
                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
                else
                {
                    DisplayMessage("WARNING : No Internet connection was detected");
                    return true;
                }
            }
            catch (Exception)
            {
                DisplayMessage("WARNING : No Internet connection was detected");
                return true;
            }
        }

        /// <summary>
        /// Draws one steel member per point list by scripting the Plant steel member command: the
        /// command, then each point, then an empty answer to end it. Lists with fewer than two
        /// points, or whose first two points coincide, are skipped. Each await completes before the
        /// next list starts, so members are drawn in list order.
        /// </summary>
        public static async Task CreateSteelMember(List<List<Autodesk.AutoCAD.Geometry.Point3d>> pts1)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            foreach (var pt1 in pts1)
            {
                if (pt1.Count < 2) continue;
                if (pt1[0].DistanceTo(pt1[1]) <= 0) continue;

                await ed.CommandAsync("_.PLANTSTEELMEMBER");
                foreach (var item in pt1)
                {
                    await ed.CommandAsync(item);
                }
                await ed.CommandAsync("");
            }
            
            return;
        }

        /// <summary>
        /// Starts the command-line fitting-add command and sends each string as the next answer in
        /// turn; no closing empty answer is sent here.
        /// </summary>
        public static async Task CreateFitting(List<string> cmds)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            await ed.CommandAsync("_.-PLANTFITTINGADD");
            foreach (var item in cmds)
            {
                await ed.CommandAsync(item);
            }
        }

        /// <summary>
        /// Places a footing by sending one point to the steel footing command; nothing further is
        /// sent.
        /// </summary>
        public static async Task CreateFootingMember(Autodesk.AutoCAD.Geometry.Point3d pt)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            await ed.CommandAsync("_.PLANTSTEELFOOTING");
            await ed.CommandAsync(pt);
        }

        /// <summary>
        /// Sends a shape name to the steel shape selection command, then an empty answer to close
        /// the prompt.
        /// </summary>
        public static async Task CreateSteelMemberShape(string shape)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            await ed.CommandAsync("_.PlantSteelSelectShape");
            await ed.CommandAsync(shape);
            await ed.CommandAsync("");
        }

        /// <summary>
        /// Draws one member between the fixed 2D points (0,-30) and (400,0), then ends the command
        /// with an empty answer.
        /// </summary>
        public static async Task CreateSteelMember1()
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var pts = new Autodesk.AutoCAD.Geometry.Point2d[] { new Autodesk.AutoCAD.Geometry.Point2d(0, -30), new Autodesk.AutoCAD.Geometry.Point2d(400, 0) };
            await ed.CommandAsync("_.PLANTSTEELMEMBER");
            foreach (var item in pts)
            {
                await ed.CommandAsync(item);
            }
            await ed.CommandAsync("");
            return;
        }

        /// <summary>
        /// Shows the confirm dialog modally and returns its OK flag once the user closes it.
        /// </summary>
        public static bool MessageAsk(string s)
        {
            Views.MessageConfirmView md = new Views.MessageConfirmView(s);
            md.ShowDialog();
            if (md.OK) return true;
            return false;
        }

        public static bool IsMaxNumber()
        {
            return false;
        }
        /// <summary>
        /// Extension method that fits the current view to ext. The view's width, height and centre
        /// come from the extents once they are in display coordinates, and any failure leaves the
        /// view as it was. Extents3d is a struct, so the caller's value is not changed.
        /// </summary>
        public static void Zoom(this Editor ed, Extents3d ext)
        {
            try
            {
                if (ed == null) return;
                using (var vtr = ed.GetCurrentView())
                {
                    // The rightmost factor acts first: rotate about the target by the view twist,
                    // move the target to the origin, then project onto the view plane.
                    Matrix3d mat = Matrix3d.WorldToPlane(vtr.ViewDirection)
                      * Matrix3d.Displacement(Point3d.Origin - vtr.Target)
                      * Matrix3d.Rotation(vtr.ViewTwist, vtr.ViewDirection, vtr.Target);
                    ext.TransformBy(mat);

                    vtr.Width = ext.MaxPoint.X - ext.MinPoint.X;
                    vtr.Height = ext.MaxPoint.Y - ext.MinPoint.Y;
                    vtr.CenterPoint = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2);
                    ed.SetCurrentView(vtr);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Zooms to the drawing extents of the current space through Zoom; errors are swallowed.
        /// </summary>
        public static void ZoomExtents(this Editor ed)
        {
            try
            {
                Autodesk.AutoCAD.DatabaseServices.Database db = ed.Document.Database;
                db.UpdateExt(false);
                // UpdateExt has just refreshed the stored extents. CVPORT 1 means paper space is
                // current, so the paper extents are used; otherwise the model extents.
                Extents3d acExtents = ((short)Application.GetSystemVariable("cvport") == 1) ? new Extents3d(db.Pextmin, db.Pextmax) : new Extents3d(db.Extmin, db.Extmax);
                Zoom(ed, acExtents);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Zooms the active document to its extents between the loader's lock and unlock calls.
        /// ZoomExtents catches its own errors, so the unlock is reached whenever the lock
        /// succeeded.
        /// </summary>
        public static void RefreshDB()
        {
            try
            {
                garbeliaAutoAppLoader.LockDocument();
                Document acDoc = app1.DocumentManager.MdiActiveDocument;
                {
                    app1.DocumentManager.MdiActiveDocument.Editor.ZoomExtents();
                }
                garbeliaAutoAppLoader.UnLockDocument(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Passes the show flag to the wrapper between the same lock and unlock pair.
        /// </summary>
        public static void ShowAll(bool bval)
        {
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.ShowAll(bval);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        /// <summary>
        /// Returns the ids of every structure member SelectAll finds, and appends the start and end
        /// point of each member that is a curve to startPts and endPts. ids also gets members that
        /// aren't curves, so its indexes line up with the point lists only when every member is a
        /// curve.
        /// </summary>
        public static List<ObjectId> GetAllSteelMembers(ref List<Autodesk.AutoCAD.Geometry.Point3d> startPts, ref List<Autodesk.AutoCAD.Geometry.Point3d> endPts)
        {
            List<ObjectId> ids = new List<ObjectId>();
            Document acDoc = app1.DocumentManager.MdiActiveDocument;
            Document acActiveDoc = app1.DocumentManager.MdiActiveDocument;
            using (Transaction acTrans = acActiveDoc.Database.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selValue = acActiveDoc.Editor.SelectAll();
                if (selValue.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject id1 in selValue.Value)
                    {
                        if (id1 == null) continue;
                        if (id1.ObjectId.IsErased) continue;
                        if (id1.ObjectId.IsEffectivelyErased) continue;
                        Entity ent = acTrans.GetObject(id1.ObjectId, OpenMode.ForRead) as Entity;
                        if (ent == null)
                        {
                            continue;
                        }
                        if (id1.ObjectId.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREMEMBER"))
                        {
                            Curve c = ent as Curve;
                            if (c != null)
                            {
                                startPts.Add(c.StartPoint);
                                endPts.Add(c.EndPoint);
                            }
                            ids.Add(ent.ObjectId);
                        }
                    }
                } //if prompt OK
            }
            return ids;
        }

        /// <summary>
        /// Walks half the distance from EndPoint toward StartPoint: (0,0,0) and (4,0,0) give
        /// (2,0,0).
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Point3d GetMidPoint(Autodesk.AutoCAD.Geometry.Point3d StartPoint, Autodesk.AutoCAD.Geometry.Point3d EndPoint)
        {
            Autodesk.AutoCAD.Geometry.Vector3d offset_v = (StartPoint - EndPoint).GetNormal();
            double d = StartPoint.DistanceTo(EndPoint) * 0.5;
            Autodesk.AutoCAD.Geometry.Vector3d newvec = offset_v * d;
            return EndPoint + newvec;
        }

        /// <summary>
        /// Builds a line record with a normal chosen from its slope and appends it to lines. The
        /// vec argument is replaced at once by the line's own direction. A flat line (rise under
        /// 0.001) keeps that direction as its normal, a vertical one (rise equal to length within
        /// 0.001) uses +X, and a sloped one uses the cross product of a perpendicular with the
        /// direction. Zero-length lines add nothing. Example: (0,0,0)-(0,0,5) is vertical with
        /// normal (1,0,0); (0,0,0)-(3,0,4) has rise 4 and length 5, so it is sloped.
        /// </summary>
        internal static void GetLine(Autodesk.AutoCAD.Geometry.Point3d pt1, Autodesk.AutoCAD.Geometry.Point3d pt2, Autodesk.AutoCAD.Geometry.Vector3d vec, ref List<CELine> lines, string uId, string _time, int r, int g, int b)
        {

            vec = (pt2 - pt1).GetNormal();
            double d1 = pt1.DistanceTo(pt2);
            if (d1 <= 0) return;
            if (Math.Abs(pt1.Z - pt2.Z) < 0.001)
            {
                // This is a horizontal line. The vec is OK!
            }
            else
            {
                if (Math.Abs(Math.Abs(pt1.Z - pt2.Z) - d1) < 0.001)
                {
                    // This line is a vertical line.
                    vec = new Autodesk.AutoCAD.Geometry.Vector3d(1, 0, 0);
                }
                else
                {
                    // slope line
                    Autodesk.AutoCAD.Geometry.Vector3d AvgVec = vec.GetPerpendicularVector();
                    Autodesk.AutoCAD.Geometry.Vector3d ABk = vec.GetPerpendicularVector().CrossProduct(vec);
                    vec = new Autodesk.AutoCAD.Geometry.Vector3d(ABk.X, ABk.Y, ABk.Z);
                }
            }

            CELine line = new CELine()
            {
                StartPt = new PointXYZ(LK7.ToDouble2(pt1.X), LK7.ToDouble2(pt1.Y), LK7.ToDouble2(pt1.Z)),
                EndPt = new PointXYZ(LK7.ToDouble2(pt2.X), LK7.ToDouble2(pt2.Y), LK7.ToDouble2(pt2.Z)),
                Normal = new VectorXYZ(LK7.ToDoubleVec(vec.X), LK7.ToDoubleVec(vec.Y), LK7.ToDoubleVec(vec.Z)),
                Time = _time,
                UId = uId
            };
            // The colour channels are stored as given, without range checks.
            line.Red = r;
            line.Green = g;
            line.Blue = b;
            lines.Add(line);
        }

        /// <summary>
        /// Appends a grid record with the bubble text and the given normal; the points are not
        /// checked.
        /// </summary>
        internal static void GetGrid(Autodesk.AutoCAD.Geometry.Point3d pt1, Autodesk.AutoCAD.Geometry.Point3d pt2, Autodesk.AutoCAD.Geometry.Vector3d vec, string bubble, ref List<CEGrid> grids, string uid, string _time)
        {
            CEGrid grid = new CEGrid()
            {
                StartPt = new PointXYZ(LK7.ToDouble2(pt1.X), LK7.ToDouble2(pt1.Y), LK7.ToDouble2(pt1.Z)),
                EndPt = new PointXYZ(LK7.ToDouble2(pt2.X), LK7.ToDouble2(pt2.Y), LK7.ToDouble2(pt2.Z)),
                Bubble = bubble,
                Time = _time,
                UId = uid,
                Normal = new VectorXYZ(LK7.ToDoubleVec(vec.X), LK7.ToDoubleVec(vec.Y), LK7.ToDoubleVec(vec.Z))
            };
            grids.Add(grid);
        }
    
        /// <summary>
        /// Appends an arc record from three points, a normal and a colour, kept in the order given
        /// and without checks.
        /// </summary>
        internal static void GetArc(Autodesk.AutoCAD.Geometry.Point3d pt1, Autodesk.AutoCAD.Geometry.Point3d pt2, Autodesk.AutoCAD.Geometry.Point3d pt3, Autodesk.AutoCAD.Geometry.Vector3d vec, ref List<CEArc> arcs, string uid, string _time, int r, int g, int b)
        {
            CEArc grid = new CEArc()
            {
                Pt1 = new PointXYZ(LK7.ToDouble2(pt1.X), LK7.ToDouble2(pt1.Y), LK7.ToDouble2(pt1.Z)),
                Pt2 = new PointXYZ(LK7.ToDouble2(pt2.X), LK7.ToDouble2(pt2.Y), LK7.ToDouble2(pt2.Z)),
                Pt3 = new PointXYZ(LK7.ToDouble2(pt3.X), LK7.ToDouble2(pt3.Y), LK7.ToDouble2(pt3.Z)),
                Normal = new VectorXYZ(LK7.ToDoubleVec(vec.X), LK7.ToDoubleVec(vec.Y), LK7.ToDoubleVec(vec.Z)),
                Time = _time,
                UId = uid,
                Red = r,
                Green = g,
                Blue = b
            };
            arcs.Add(grid);
        }

        public static bool DBModified()
        {
            return false;
        }

        private static void GetUnits()
        {
            var variables = Autodesk.AutoCAD.Runtime.SystemObjects.Variables;
            foreach (var variable in variables)
            {
            }
        }

        /// <summary>
        /// Same unit rule as GetLengthD(string) but without stripping text or catching errors: a
        /// bad string throws, and when the method returns, the result is true.
        /// </summary>
        public static bool GetLengthD(string s1, out double d)
        {
            d = 0;
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch || LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                d = Converter.StringToDistance(s1, DistanceUnitFormat.Architectural);
            }
            else
            {
                d = Converter.StringToDistance(s1, DistanceUnitFormat.Decimal);
            }
            return true;
        }

        /// <summary>
        /// Same parse again, returning the value directly; errors reach the caller.
        /// </summary>
        public static double GetLengthD1(string s1)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch || LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                return Converter.StringToDistance(s1, DistanceUnitFormat.Architectural);
            }
            else
            {
                return Converter.StringToDistance(s1, DistanceUnitFormat.Decimal);
            }
        }

        /// <summary>
        /// Parses a length with architectural rules in every unit mode and scales it for pricing:
        /// inch values are divided by 12, metre-mode values by 1000 and centimetre-mode values by
        /// 100, while foot and millimetre values stay as parsed. Examples: "24" in inch mode gives
        /// 2, and "2400" in metre mode gives 2.4.
        /// </summary>
        public static double GetLengthD1Price(string s1)
        {
            double d;
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch || LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                d = Converter.StringToDistance(s1, DistanceUnitFormat.Architectural);
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
                {
                    d = d / 12;
                }
                return d;
            }
            else
            {
                d = Converter.StringToDistance(s1, DistanceUnitFormat.Architectural);
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
                {
                    d = d / 1000;
                }
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
                {
                    d = d / 100;
                }
                return d;
            }
        }

        /// <summary>
        /// Parses with current-culture rules and throws on bad text; a null string gives 0.
        /// </summary>
        public static double GetAngle(string s)
        {
            return Convert.ToDouble(s);
        }

        /// <summary>
        /// Formats with current-culture rules.
        /// </summary>
        public static string GetAngle(double d)
        {
            return Convert.ToString(d);
        }

        /// <summary>
        /// Formats d at precision 3, architectural in inch or foot mode and decimal otherwise.
        /// </summary>
        public static string GetLengthS(double d)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot || LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Architectural, 3);
            }
            else
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Decimal, 3);
            }
        }

        /// <summary>
        /// Converts d from the saved drawing unit into units, then formats it at precision 3:
        /// architectural for feet, fractional for inches and decimal for the metric units. A value
        /// whose target unit equals the drawing unit is not scaled. Example: in foot mode, 2 in
        /// millimetres is 2 × 304.8 = 609.6. A target outside these five units returns "".
        /// </summary>
        public static string GetLengthS(double d, REVUnits units)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                if (units == REVUnits.Meter)
                {
                    d = d * 0.0254;
                }
                else if (units == REVUnits.Centimeter)
                {
                    d = d * 2.54;
                }
                else if (units == REVUnits.Millimeter)
                {
                    d = d * 25.4;
                }
                else if (units == REVUnits.Foot)
                {
                }
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                if (units == REVUnits.Meter)
                {
                    d = d * 0.3048;
                }
                else if (units == REVUnits.Centimeter)
                {
                    d = d * 30.48;
                }
                else if (units == REVUnits.Millimeter)
                {
                    d = d * 304.8;
                }
                else if (units == REVUnits.Inch)
                {
                }
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
            {
                if (units == REVUnits.Foot)
                {
                    d = d * 3.28084;
                }
                else if (units == REVUnits.Centimeter)
                {
                    d = d * 100;
                }
                else if (units == REVUnits.Millimeter)
                {
                    d = d * 1000;
                }
                else if (units == REVUnits.Inch)
                {
                    d = d * 39.37008;
                }
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
            {
                if (units == REVUnits.Foot)
                {
                    d = d * 0.0328084;
                }
                else if (units == REVUnits.Meter)
                {
                    d = d / 100;
                }
                else if (units == REVUnits.Millimeter)
                {
                    d = d * 10;
                }
                else if (units == REVUnits.Inch)
                {
                    d = d * 0.3937008;
                }
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
            {
                if (units == REVUnits.Foot)
                {
                    d = d * 0.00328084;
                }
                else if (units == REVUnits.Meter)
                {
                    d = d / 1000;
                }
                else if (units == REVUnits.Centimeter)
                {
                    d = d / 10;
                }
                else if (units == REVUnits.Inch)
                {
                    d = d * 0.03937008;
                }
            }
            if (units == REVUnits.Foot)
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Architectural, 3);
            }
            else if (units == REVUnits.Inch)
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Fractional, 3);
            }
            else if (units == REVUnits.Meter)
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Decimal, 3);
            }
            else if (units == REVUnits.Millimeter)
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Decimal, 3);
            }
            else if (units == REVUnits.Centimeter)
            {
                return Converter.DistanceToString(d, DistanceUnitFormat.Decimal, 3);
            }
            return "";
        }

        public static bool IsAcadPlant()
        {
            try
            {
                var test1 = Application.GetSystemVariable("PIDPAINTERMODE");
                LINKo7PLANTGV.AcadPlant = true;
                return true;
            }
            catch
            {
                LINKo7PLANTGV.AcadPlant = false;
                GeneralUtils.DisplayMessage("PLANTo3 runs fully in AutoCAD Plant 3D ONLY. Some commands will not run in other AutoCAD versions");
                return true;
            }
        }

        public static bool IsAcadPlant1()
        {
            try
            {
                var test1 = Application.GetSystemVariable("PIDPAINTERMODE");
                LINKo7PLANTGV.AcadPlant = true;
                return true;
            }
            catch
            {
                LINKo7PLANTGV.AcadPlant = false;
                GeneralUtils.DisplayMessage("PLANTo3 runs fully in AutoCAD Plant 3D ONLY. This command can not run in other AutoCAD versions");
                return false;
            }
        }

        /// <summary>
        /// Prices one material entry by the chosen cost unit and writes Price, the two-decimal Cost
        /// text, the UnitPrice text and UnitPriceD. By length, the Length value is parsed with
        /// GetLengthD1Price, and a blank length leaves the entry unpriced. Volume, weight and count
        /// multiply VolumeD, WeightD or CountD by dcost. Example by volume in inch mode: VolumeD
        /// 3456 and dcost 5 give 3456 / 1728 = 2, Price 10, Cost "10.00" and a UnitPrice of
        /// "[5.00]/" plus the volume unit text.
        /// </summary>
        public static void CalculateCost(CostUnit cu, ref MaterialData MatData, double dcost, string sLUnits, string sVUnits, string sWUnits)
        {
            if (cu == CostUnit.None)
            { //default to length
                if (MatData.GetValueFromKey("Length").Trim().Length > 0)
                {
                    double dd = GetLengthD1Price(MatData.GetValueFromKey("Length"));
                    MatData.Price = dd * dcost;
                    MatData.Cost = (dd * dcost).ToString("0.00");
                    MatData.UnitPrice = "[" + dcost.ToString("0.00") + "]" + "/" + sLUnits;
                    MatData.UnitPriceD = dcost;
                }
            }
            else if (cu == CostUnit.Volume)
            {
                //Volume cost
                double dd = MatData.VolumeD;
                // The divisors are 1728 (12³) in inch mode, 10⁹ (1000³) in metre mode and 10⁶
                // (100³) in centimetre mode; foot and millimetre volumes are used as stored.
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
                {
                    dd = dd / 1728;
                }
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
                {
                    dd = dd / 1000000000;
                }
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
                {
                    dd = dd / 1000000;
                }
                MatData.Price = dd * dcost;
                MatData.Cost = (dd * dcost).ToString("0.00");
                MatData.UnitPrice = "[" + dcost.ToString("0.00") + "]" + "/" + sVUnits;
                MatData.UnitPriceD = dcost;
            }
            else if (cu == CostUnit.Weight)
            {
                double dd = MatData.WeightD;
                MatData.Price = dd * dcost;
                MatData.Cost = (dd * dcost).ToString("0.00");
                MatData.UnitPrice = "[" + dcost.ToString("0.00") + "]" + "/" + sWUnits;
                MatData.UnitPriceD = dcost;
            }
            else if (cu == CostUnit.Number)
            {
                MatData.Price = dcost * MatData.CountD;
                MatData.Cost = MatData.Price.ToString("0.00");
                MatData.UnitPrice = "[" + dcost.ToString("0.00") + "]" + "/number";
                MatData.UnitPriceD = dcost;
            }
            return;
        }

        /// <summary>
        /// Shows the message dialog modally; the call returns only once the user closes it.
        /// </summary>
        public static void DisplayMessage(string s)
        {
            Views.MessageView md = new Views.MessageView(s);
            md.ShowDialog();
        }

        /// <summary>
        /// Dims the pane briefly and brings it back, so the user sees which pane the message that
        /// follows is about.
        /// </summary>
        public static void FadeWindow(Page page)
        {
            // Opacity goes from 1.0 to 0.3 in 250 ms and AutoReverse brings it back over another
            // 250 ms, so the pane ends fully opaque after half a second.
            System.Windows.Media.Animation.DoubleAnimation fade = new System.Windows.Media.Animation.DoubleAnimation(1.0, 0.3, new Duration(TimeSpan.FromMilliseconds(250)));
            fade.AutoReverse = true;
            page.BeginAnimation(UIElement.OpacityProperty, fade);
        }

        /// <summary>
        /// Adds one row per plain drawing primitive, in the rows the importer reads: "LINE" start,
        /// end; "ARC" centre, point on arc, radius, start, end, start angle, end angle; "CIRCLE"
        /// centre, radius; "TEXT" position, rotation, text. Polylines are exploded into those;
        /// anything else adds nothing.
        /// Each export view passes its own point, length and angle formats.
        /// </summary>
        internal static void AddOtherTypes(Entity ent, ref List<StringCollection> col, Func<Point3d, string> ConvertPoint, Func<double, string> ConvertDouble, Func<double, string> ConvertDouble1)
        {
            StringCollection data1 = new StringCollection();
            if (ent is Autodesk.AutoCAD.DatabaseServices.Line)
            {
                Autodesk.AutoCAD.DatabaseServices.Line ln = (Autodesk.AutoCAD.DatabaseServices.Line)ent;
                data1.Add("LINE");
                data1.Add(ConvertPoint(ln.StartPoint));
                data1.Add(ConvertPoint(ln.EndPoint));
                col.Add(data1);
            }
            else if (ent is Autodesk.AutoCAD.DatabaseServices.Arc)
            {
                Autodesk.AutoCAD.DatabaseServices.Arc arc = (Autodesk.AutoCAD.DatabaseServices.Arc)ent;
                data1.Add("ARC");
                data1.Add(ConvertPoint(arc.Center));
                // The parameter halfway between start and end gives a point in the middle of the
                // arc, which fixes the side of the chord it runs on.
                data1.Add(ConvertPoint(arc.GetPointAtParameter((arc.StartParam + arc.EndParam) * 0.5)));
                data1.Add(ConvertDouble(arc.Radius));
                data1.Add(ConvertPoint(arc.StartPoint));
                data1.Add(ConvertPoint(arc.EndPoint));
                // Start and end angles go through the third formatter, kept apart from the length
                // formatter.
                data1.Add(ConvertDouble1(arc.StartAngle));
                data1.Add(ConvertDouble1(arc.EndAngle));
                col.Add(data1);
            }
            else if (ent is Autodesk.AutoCAD.DatabaseServices.Circle)
            {
                Autodesk.AutoCAD.DatabaseServices.Circle cir = (Autodesk.AutoCAD.DatabaseServices.Circle)ent;
                data1.Add("CIRCLE");
                data1.Add(ConvertPoint(cir.Center));
                data1.Add(ConvertDouble(cir.Radius));
                col.Add(data1);
            }
            else if (ent is DBText)
            {
                DBText txt = (DBText)ent;
                // Blank text adds no row.
                if (txt.TextString.Trim().Length > 0)
                {
                    data1.Add("TEXT");
                    data1.Add(ConvertPoint(txt.Position));
                    data1.Add(ConvertDouble(txt.Rotation));
                    data1.Add(txt.TextString);
                    col.Add(data1);
                }
            }
            else if (ent is MText)
            {
                MText mtxt = (MText)ent;
                // MText.Text is the content without its formatting codes, so the emptiness test
                // and the stored text both use plain text.
                if (mtxt.Text.Trim().Length > 0)
                {
                    data1.Add("TEXT");
                    data1.Add(ConvertPoint(mtxt.Location));
                    data1.Add(ConvertDouble(mtxt.Rotation));
                    data1.Add(mtxt.Text);
                    col.Add(data1);
                }
            }
            else if (ent is Autodesk.AutoCAD.DatabaseServices.Polyline || ent is Polyline3d)
            {
                // A polyline breaks into lines and arcs, which are added above.
                DBObjectCollection parts = new DBObjectCollection();
                // Explode yields new objects that are not in the database, so each one is disposed
                // once its rows are added.
                ent.Explode(parts);
                foreach (Entity part in parts)
                {
                    AddOtherTypes(part, ref col, ConvertPoint, ConvertDouble, ConvertDouble1);
                    part.Dispose();
                }
            }
        }

        //write data to personal registry
        public static void WriteToRegistry(string csSection, string csKey, string csValue)
        {
            // Stores a string value under the product's Settings key in the current user's
            // registry, creating the section subkey when needed.
            Microsoft.Win32.RegistryKey regKey = Registry.CurrentUser;
            regKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection).SetValue(csKey, RegistryValueKind.String);
            // This second SetValue overwrites whatever the first one stored under csKey, so
            // csValue is what remains.
            regKey.CreateSubKey(@"SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection).SetValue(csKey, csValue, RegistryValueKind.String);
        }

        //get data from personal registry
        public static bool ReadFromRegistry(string csSection, string csKey, ref string csValue)
        {
            // Registry.GetValue returns null when the key doesn't exist and the "" default when
            // only the value is absent; both report false, as does an empty value. A value that
            // isn't a string makes the cast throw to the caller.
            string s2 = @"HKEY_CURRENT_USER\SOFTWARE\VELRENIA Software Solutions LLC\PLANTo3\Settings\" + csSection;
            csValue = (string)Registry.GetValue(s2, csKey, ""); 
            if (csValue == null)
            {
                csValue = "";
                return false;
            }
            if (csValue.Length == 0) return false;
            return true;
        }

        private static bool PassedMax(int i)
        {
            return false;
        }

        private static string ToConvertString(string s)
        {
            try
            {
                double d = 0;
                double.TryParse(s, out d);
                double dval = LK7.ToDouble2(d);
                return string.Format(@"{0:0.##}", dval);
            }
            catch
            {
                return s;
            }
        }

        /// <summary>
        /// Returns a new collection of 24 fixed property names on each call, so a caller can change
        /// it without affecting other callers.
        /// </summary>
        internal static StringCollection GetPropNames()
        {
            return new StringCollection
			{
				"CurveRadius",
				"FlangeThickness",
				"InsulationThickness",
				"LengthUnit",
				"InsulationType",
				"LineNumberTag",
				"MatchingPipeOd",
				"NominalDiameter",
				"NominalUnit",
				"PartFamilyLongDesc",
				"PartSizeLongDesc",
				"PnPClassName",
				"PortName",
				"Position X",
				"Position Y",
				"Position Z",
				"PressureClass",
				"ShortDescription",
				"Size",
				"Spec",
				"SupportType",
				"ValveBodyType",
				"Weight",
				"WeightUnit"
			};
        }

        /// <summary>
        /// True for the fifteen listed types, which include the plain AutoCAD shapes, 3D solids,
        /// faces, polyface meshes and the LK7 grid and member types; every other type, such as
        /// Region, Surface or SubDMesh, gives false.
        /// </summary>
        public static bool IsAcadPrimitive(ExportedEntityType etype)
        {
            if (etype != ExportedEntityType.Solid3D && etype != ExportedEntityType.LK7Grid && etype != ExportedEntityType.Arc && etype != ExportedEntityType.BlockReference && etype != ExportedEntityType.Circle && etype != ExportedEntityType.Dimension && etype != ExportedEntityType.Ellipse && etype != ExportedEntityType.Face && etype != ExportedEntityType.Line && etype != ExportedEntityType.LK7CustomMember && etype != ExportedEntityType.LK7Member && etype != ExportedEntityType.LK7ImportedMember && etype != ExportedEntityType.Polyline && etype != ExportedEntityType.PolyFaceMesh && etype != ExportedEntityType.Text)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Recursively flattens blRef's block definition into coll. Nested references are followed
        /// unless the definition holding them is an xref, attribute definitions are skipped, and
        /// every other live entity is added with IsBlock true. An error at any level stops that
        /// level's loop quietly, keeping what was added.
        /// </summary>
        public static void GetBlockrefEntities(BlockReference blRef, Transaction acTrans, ref List<SelectedEntity> coll, Matrix3d parentMat)
        {
            try
            {
                BlockTableRecord blockDefinition = (BlockTableRecord)acTrans.GetObject(blRef.BlockTableRecord, OpenMode.ForRead);
                foreach (ObjectId id1 in blockDefinition)
                {
                    if (id1.IsErased || id1.IsEffectivelyErased) continue;
                    Entity ent = acTrans.GetObject(id1, OpenMode.ForRead, false, true) as Entity;
                    if (ent is BlockReference && !blockDefinition.IsFromExternalReference)
                    {
                        // The composed matrix parentMat × blRef.BlockTransform becomes the parent
                        // transform for the next level down.
                        GetBlockrefEntities(ent as BlockReference, acTrans, ref coll, parentMat * blRef.BlockTransform);
                    }
                    else if (ent is AttributeDefinition) continue;
                    else
                    {
                        SelectedEntity ent1 = new SelectedEntity();
                        ent1.Id = ent.ObjectId;
                        ent1.IsBlock = true;
                        // Each leaf gets its block reference's transform composed with the
                        // transforms of the references that hold it.
                        ent1.Mat = parentMat * blRef.BlockTransform;
                        coll.Add(ent1);
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Stores, under a fixed subkey of the current user's SOFTWARE key, the encrypted
        /// current-culture text of the moment thirty days from now; ReadFromRegistry(ref DateTime)
        /// reads it back.
        /// </summary>
        public static void WriteToRegistry()
        {
            string key = "shellex";
            Microsoft.Win32.RegistryKey k9 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\" + "WMVFileEx");
            DateTime csValue11 = DateTime.Now.AddDays(30);
            string csValue1 = csValue11.ToString();
            k9.SetValue(key, DateEncryption.Encrypt(csValue1, true), Microsoft.Win32.RegistryValueKind.String);
        }

        //get data from personal registry
        public static bool ReadFromRegistry(ref DateTime csValue)
        {
            // Reads the value the parameterless WriteToRegistry stored, decrypts it and parses it
            // as a date. Returns false when the value doesn't exist or when decryption or parsing
            // fails, leaving csValue unchanged in those cases.
            try
            {
                string k9 = @"HKEY_CURRENT_USER\SOFTWARE\" + "WMVFileEx\\";
                string csValue1 = (string)Microsoft.Win32.Registry.GetValue(k9, "shellex", ""); //GetValue function will return null if it doesn't find for key
                if(csValue1 == null) return false;
                string s = DateEncryption.Decrypt(csValue1, true);
                csValue= Convert.ToDateTime(s);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Copies Plant properties into the export record. Known keys fill fixed fields:
        /// PartSizeLongDesc the display name, PartSubType or PartFamilyLongDesc the description,
        /// NominalDiameter or Size the type, NominalUnit the units, LineNumberTag the level, Tag
        /// the tag, and Start/End X, Y, Z the endpoint numbers; for repeated fields the last
        /// non-empty value in list order wins. Each other non-empty property is registered once in
        /// the global property list and added as "name=value" when SetNextFlagProp turns it on.
        /// </summary>
        public static void SetBasicProps(List<KeyValuePair<string, string>> AllProps, ref ExportEntity ent)
        {
            double dstartZ = 0;
            double dendZ = 0;
            double dstartY = 0;
            double dendY = 0;
            double dstartX = 0;
            double dendX = 0;

            foreach (KeyValuePair<string, string> item in AllProps)
            {
                if (item.Key.Equals("PartSizeLongDesc"))
                {
                    if (item.Value.Length > 0)
                    {
                        ent.DisplayName = item.Value;
                    }
                }
                else if (item.Key.Equals("PartSubType") || item.Key.Equals("PartSizeLongDesc") || item.Key.Equals("PartFamilyLongDesc"))
                {
                    if (item.Value.Length > 0)
                    {
                        ent.Description = item.Value;
                    }
                }
                else if (item.Key.Equals("NominalDiameter") || item.Key.Equals("Size"))
                {
                    if (item.Value.Length > 0)
                    {
                        ent.Type = item.Value;
                    }
                }
                else if (item.Key.Equals("NominalUnit"))
                {
                    if (item.Value.Length > 0)
                    {
                        ent.Units = item.Value;
                    }
                }
                else if (item.Key.Equals("LineNumberTag"))
                {
                    // LineNumberTag sets Level even when empty, clearing an earlier value.
                    if (item.Value.Length > 0)
                    {
                        ent.Level = item.Value;
                    }
                    else
                    {
                        ent.Level = "";
                    }
                }
                else if (item.Key.Equals("Start Z"))
                {
                    if (item.Value.Length > 0)
                    {
                        // Coordinates parse with current-culture rules; text that fails leaves 0.
                        double.TryParse(item.Value,out dstartZ);
                    }
                }
                else if (item.Key.Equals("Tag"))
                {
                    if (item.Value.Length > 0)
                    {
                        ent.Tag = item.Value;
                    }
                }
                else if (item.Key.Equals("End Z"))
                {
                    if (item.Value.Length > 0)
                    {
                        double.TryParse(item.Value, out dendZ); ;
                    }
                }
                else if (item.Key.Equals("Start X"))
                {
                    if (item.Value.Length > 0)
                    {
                        double.TryParse(item.Value, out dstartX);
                    }
                }
                else if (item.Key.Equals("End X"))
                {
                    if (item.Value.Length > 0)
                    {
                        double.TryParse(item.Value, out dendX);
                    }
                }
                else if (item.Key.Equals("Start Y"))
                {
                    if (item.Value.Length > 0)
                    {
                        double.TryParse(item.Value, out dstartY);
                    }
                }
                else if (item.Key.Equals("End Y"))
                {
                    if (item.Value.Length > 0)
                    {
                        double.TryParse(item.Value, out dendY);
                    }
                }
                else
                {
                    if (item.Value.Length > 0)
                    {
                        // uniquePropNames is a global set, so each property name joins
                        // PropertyList only the first time it is seen across all entities,
                        // carrying that first entity's value.
                        if (LINKo7PLANTGV.uniquePropNames.Add(item.Key))
                        {
                            var top = new Topic()
                            {
                                IsChecked = LINKo7PLANTGV.SetNextFlagProp(item.Key),
                                Name = item.Key,
                                Value = item.Value
                            };
                            LINKo7PLANTGV.PropertyList.Add(top);
                        }
                        if (LINKo7PLANTGV.SetNextFlagProp(item.Key) && item.Value.Length > 0)
                        {
                            ent.Properties.Add(item.Key + "=" + item.Value);
                        }
                    }
                }
            }
            // Structural members are named from their endpoints: start and end equal in X and Y
            // within 0.01 gives Column; otherwise equal Z within 0.01 gives Beam, and anything
            // else Brace. Examples: (0,0,0)-(0,0,3) is a column, (0,0,3)-(5,0,3) a beam and
            // (0,0,0)-(5,0,3) a brace.
            if (ent.IsStructural && ent._ExportedEntityType == ExportedEntityType.PlntStructuralMember)
            {
            if  (Math.Abs(dstartX - dendX) < 0.01 && Math.Abs(dstartY - dendY) < 0.01)
                {
                    ent.DisplayName = "Column";
                }
                else if (Math.Abs(dstartX - dendX) > 0.01 || Math.Abs(dstartY - dendY) > 0.01)
                {
                    if (Math.Abs(dstartZ - dendZ) < 0.01)
                    {
                        ent.DisplayName = "Beam";
                    }
                    else
                    {
                        ent.DisplayName = "Brace";
                    }
                }
            }
            else if (ent._ExportedEntityType == ExportedEntityType.PlntFooting)
            {
                ent.DisplayName = "Footing";
            }

        }

        private static void SetOneAcadBasicData(Entity acEnt, ref ExportEntity ent, ObjectId id)
        {
        }

        /// <summary>
        /// Fills a linked entity's record from its Plant data. A connector is described by its
        /// sub-parts: each sets PnPClass to its own type and runs its properties through
        /// SetBasicProps, so the last sub-part decides single-valued fields, and the method returns
        /// before the equipment and part steps. Other entities use their own properties; equipment
        /// then takes its type as PnPClass and records each nozzle that has both a Number and a
        /// Tag. Finally a Part's type becomes PnPClass.
        /// </summary>
        private static void SetOnePlantBasicData(DataLinksManager dbm, Entity acEnt, ref ExportEntity ent, ObjectId id, ref bool bAdd)
        {
            if (acEnt is Connector)
            {
                Connector ppCon = acEnt as Connector;
                foreach (SubPart item in ppCon.AllSubParts)
                {
                    ent.PnPClass = item.PartSizeProperties.Type;
                    SetBasicProps(dbm.GetAllProperties(item.PartSizeProperties.PartId,true), ref ent);
                    bAdd = true;
                }
                return;
            }
            SetBasicProps(dbm.GetAllProperties(id, true), ref ent);
            if (acEnt is Equipment) 
            {
                Equipment equi = acEnt as Equipment;
                ent.PnPClass = equi.PartSizeProperties.Type;
                NozzleSubPartCollection pParts = equi.AllSubParts;
                // The display name starts as the DXF name; SetBasicProps changes it only for a
                // non-empty PartSizeLongDesc, so otherwise the equipment type replaces it here.
                if (ent.DisplayName.Equals("ACPPEQUIPMENT"))
                {
                    ent.DisplayName = ent.PnPClass;
                }
                for (int i = 0; i < pParts.Count; i++)
                {
                    NozzleSubPart tempSup = pParts[i];
                    if (tempSup != null)
                    {
                        object number = tempSup.PartSizeProperties.PropValue("Number");
                        object tagName = tempSup.PartSizeProperties.PropValue("Tag");
                        if (number != null && tagName != null)
                        {
                            try
                            {
                                Autodesk.AutoCAD.Geometry.Point3d ppos;
                                Autodesk.AutoCAD.Geometry.Vector3d pvec;
                                // The nozzle is located by its index in AllSubParts, so i has to
                                // stay in step with that collection; each nozzle also gets the
                                // whole equipment's extents.
                                Autodesk.ProcessPower.PnP3dEquipment.UIWrapper.getNozzleLocation(equi.Id, i, out ppos, out pvec);
                                NozzleData noz = new NozzleData();
                                noz.TagName = tagName.ToString();
                                noz.Number = number.ToString();
                                noz.Position = ppos;
                                noz.ExtMin = equi.GeometricExtents.MinPoint;
                                noz.ExtMax = equi.GeometricExtents.MaxPoint;
                                ent.NozzlesProperties.Add(noz);
                            }
                            catch(Exception)
                            {
                            }
                        }
                    }
                }
            }
            if (acEnt is Part)
            {
                Part p1 = acEnt as Part;
                ent.PnPClass = p1.PartSizeProperties.Type;
            }
        }

        /// <summary>
        /// Turns the SelectedEntity records of one database into ExportEntity records and, if any
        /// survive, stores them as a new DatabaseIds entry in LINKo7PLANTGV._databaseIds; a second
        /// call for the same database adds a second entry. Entities are dropped when
        /// ValidExportEntity rejects them, they don't open, SetEntityType leaves no PnPClass, or
        /// the Topic filter unticks their class. Returns false without a current project, and false
        /// with serror set when the data links can't be reached.
        /// </summary>
        public static bool SetAllPlantBasicDateData(ref string serror, Autodesk.AutoCAD.DatabaseServices.Database acCurDb, List<SelectedEntity> _allIds, bool _bPId, List<Topic> _PlantFilterList, bool bshowprogress = true)
        {
            DatabaseIds data = new DatabaseIds();
            data.db = acCurDb;
            string sdrawingName = Path.GetFileNameWithoutExtension(acCurDb.Filename);
            try
            {
                if (null == PlantInstance.PlantApplication.CurrentProject)
                {
                    return false;
                }
                DataLinksManager dbm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                // _bPId switches the property source from the Piping data links to the P&ID ones.
                if (_bPId)
                {
                    dbm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["PnId"].DataLinksManager;
                }
                int i = 0;
                int ij = 0;
                if (bshowprogress)
                {
                    acedSetStatusBarProgressMeter("Getting " + _allIds.Count + " Entities", 0, _allIds.Count);
                }
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (SelectedEntity item in _allIds)
                    {
                        if (bshowprogress)
                        {
                            acedSetStatusBarProgressMeterPos(ij);
                        }
                        ij++;
                        try
                        {
                            ObjectId entId = item.Id;
                            if (!ValidExportEntity(entId))
                            {
                                continue;
                            }
                            ExportEntity ent = new ExportEntity();
                            // The block flag and transform set by SetAllEntIds are carried over
                            // unchanged.
                            ent.IsBlock = item.IsBlock;
                            ent.Mat = item.Mat;
                            ent.ID = entId;
                            ent.Drawing = sdrawingName;
                            // The DXF name is the display name until Plant properties replace it.
                            ent.DisplayName = entId.ObjectClass.DxfName;
                            Entity acEnt = acTrans.GetObject(entId, OpenMode.ForRead, false, true) as Entity;
                            if (null == acEnt)
                            {
                                continue;
                            }
                            if (acEnt is BlockReference)
                            {
                                BlockReference br = (BlockReference)acEnt;
                                ent.Description = br.Name;
                                // Block references are described by their block name and marked
                                // for meshing.
                                ent.IsMesh = true;
                            }
                            SetEntityType(ref ent);
                            if (ent.PnPClass.Trim().Length == 0) continue;
                            if (!EntityChecked(ent.PnPClass, _PlantFilterList)) continue;
                            bool bAdd = true;
                            if (dbm.HasLinks(entId))
                            {
                                SetOnePlantBasicData(dbm, acEnt, ref ent, entId, ref bAdd);
                            }
                            else
                            {
                                SetOneAcadBasicData(acEnt, ref ent, entId);
                            }
                            // Anchorages get a footing at the middle of their extents' diagonal:
                            // extents (0,0,0)-(2,2,1) give (1,1,0.5).
                            if (entId.ObjectClass.DxfName.Equals("ACPPSTRUCTUREANCHORAGE"))
                            {
                                Curve cur = acEnt as Curve;
                                Extents3d rec = ((Entity)cur).GeometricExtents;
                                double maxval = rec.MaxPoint.Z;
                                double minval = rec.MinPoint.Z;
                                Autodesk.AutoCAD.Geometry.LineSegment3d segment = new Autodesk.AutoCAD.Geometry.LineSegment3d(rec.MaxPoint, rec.MinPoint);
                                Autodesk.AutoCAD.Geometry.Point3d pt = segment.MidPoint;
                                ent._Curve = new CEFooting(ent.Description, pt, new List<List<System.Collections.Specialized.StringCollection>>());
                            }
                            // Beams carry their curve endpoints and the Type text taken from
                            // NominalDiameter or Size.
                            if (entId.ObjectClass.DxfName.Equals("ACPPSTRUCTUREBEAM"))
                            {
                                Curve cur = acEnt as Curve;
                                Autodesk.AutoCAD.Geometry.Point3d stPt = cur.StartPoint;
                                Autodesk.AutoCAD.Geometry.Point3d endPt = cur.EndPoint;
                                ent._Curve = new CEStructuralMember(stPt, endPt, ent.Type, null);
                            }
                            if (bAdd) data._AllExportEnts.Add(ent);
                            i++;
                        }
                        catch (Exception ef)
                        {
                        }
                    }
                    // Only a database with at least one record is stored.
                    if (data._AllExportEnts.Count > 0) LINKo7PLANTGV._databaseIds.Add(data);
                }
                if (bshowprogress)
                {
                    // The meter is restored here on the normal path.
                    acedRestoreStatusBar();
                }
                return true;
            }
            catch (Exception bt)
            {
                serror = bt.Message + " Cannot get DataLinksManager, invalid plant3d drawing";
                return false;
            }
        }
}

}
