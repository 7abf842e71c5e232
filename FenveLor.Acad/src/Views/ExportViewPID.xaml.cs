/*
 * Exports the active AutoCAD drawing's P&ID objects as geometry rows in an XML file with the .l7sf
 * extension, from a WPF dialog. The constructor binds the dialog to the current document and fills
 * the scale list. Window_Loaded proposes a default path. OK runs IsValidData, then ProgressPIDIds,
 * which calls DoBlockRefrences: one pass collects the candidate objects and a second pass turns
 * each one into text rows inside a single transaction held in trParent, which the line and
 * attribute helpers reuse. Each entity's rows, grouped in objData5, are wrapped with the entity's
 * class name and written out with XmlSerializer; every coordinate is multiplied by the selected
 * scale.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.PnIDObjects;
using FenveLor.HelperClasses;
using System.Xml.Serialization;
using Autodesk.ProcessPower.ProjectManager;
using Autodesk.AutoCAD.Runtime;
using FenveLor.Models;

namespace FenveLor.Views
{
	/// <summary>
	/// Interaction logic for ExportViewPID.xaml
	/// </summary>
	public partial class ExportViewPID : Window
    {
        /// <summary>
        /// Candidate objects found by the first pass of DoBlockRefrences; IsValidData empties it
        /// before each export.
        /// </summary>
        private List<ExportedPartData> _AllPlnData;
        private bool bSelectObjects;
        private Matrix3d mat = Matrix3d.Identity;
        /// <summary>
        /// Transaction opened by DoBlockRefrences. ListLineObjects and SetAttributes read objects
        /// through it, so they only work while that transaction is open.
        /// </summary>
        Transaction trParent;
        StringCollection data1 = null;
        /// <summary>
        /// Row groups for the entity being exported; DoBlockRefrences replaces it for each entity.
        /// </summary>
        List<List<StringCollection>> objData5;
        private Document acDoc;
        private Database acCurDb;
        private DataLinksManager _dlm;
        private ObjectIdCollection _DBIds;
        /// <summary>
        /// Line segments already walked by GetEntitiesByLineSegment. It stops loops between
        /// connected lines, and ListLineObjects clears it before each exported line.
        /// </summary>
        private HashSet<ObjectId> m_seachedLineObjIds = new HashSet<ObjectId>();
        int cntRow = 0;
        /// <summary>
        /// Output path, set and given its extension by IsValidData.
        /// </summary>
        string FilePath = "";
        private ObservableCollection<Topic> PlantFilterList = new ObservableCollection<Topic>();

        private List<string> Entnames = new List<string>();
        private ObjectIdCollection PlantObjIds = new ObjectIdCollection();
        /// <summary>
        /// Export results, one per entity that produced rows; ProgressPIDIds recreates it before
        /// each run.
        /// </summary>
        private List<AcadEntityData> _allAcatEntities;
        private static Project m_prj;
        private List<int> _reds = new List<int>();
        private List<int> _blues = new List<int>();
        private List<int> _greens = new List<int>();
        /// <summary>
        /// Part being processed in the second pass of DoBlockRefrences; AppendCADEntity stores it
        /// with that entity's rows.
        /// </summary>
        ExportedPartData plnt = new ExportedPartData();
        private bool bVisible;
        private List<Topic> PropertiesList;

        // Export PID Screen

        public ExportViewPID()
        {
            // Captions are set after InitializeComponent because the named controls exist only
            // from that point.
            InitializeComponent();

            this.Icon = (System.Windows.Media.ImageSource)LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            
            // translate into native language
            this.Title = LINKo7PLANTGV.Translate("Export PID to Revit");
            h1.Header = LINKo7PLANTGV.Translate("Export File Location");
            browse.Content = LINKo7PLANTGV.Translate("Browse...");
          
            h3.Header = LINKo7PLANTGV.Translate("Export Scale");

            OKButton.Content = LINKo7PLANTGV.Translate("OK");
            CancelButton.Content = LINKo7PLANTGV.Translate("Close");

            this.Width = 520;
            this.Height = 160;

            // The document active when the dialog opens is captured here, and the export works on
            // that drawing even if the user switches documents later.
            acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            acCurDb = acDoc.Database;

            Point3d extmin = acCurDb.Extmin;
            Point3d extmax = acCurDb.Extmax;

            // The midpoint of the drawing extents, taken in drawing units, measures how far the
            // content lies from the origin.
            Point3d midpoint = GeneralUtils.GetMidPoint(extmin, extmax);

            double dist = Point3d.Origin.DistanceTo(midpoint);

            _DBIds = PlantObjIds;
            LINKo7PLANTGV.bCalledFromModify = false;

            // Scales the distance to millimetres according to the saved unit; for example, 25
            // drawing units in metres give 25000.
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter) dist = dist * 1000.0;
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter) dist = dist * 10.0;
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter) dist = dist * 1;
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot) dist = dist * 304.80;
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch) dist = dist * 25.4;

            // 0.000000621371 is the number of miles in one millimetre, so 32,186,880 mm gives
            // about 20 miles.
            double milesDist = dist * 0.000000621371;

            if (GeneralUtils.IsAcadPlant())
            {
                try
                {
                    // The data links manager is fetched only in a Plant session. A failure is
                    // swallowed and leaves _dlm null.
                    this._dlm = Autodesk.ProcessPower.DataLinks.DataLinksManager.GetManager(this.acCurDb);
                }
                catch
                {
                }
            }

            // Each property checkbox gets its initial state from SetNextFlagProp; IsValidData
            // later writes these states to the registry.
            foreach (var p in LINKo7PLANTGV.PropertyList)
            {
                p.IsChecked = LINKo7PLANTGV.SetNextFlagProp(p.Name);
            }

            cntRow = 0;

            if (milesDist > 20)
            {
                if (cntRow > 0)
                {
                    GeneralUtils.DisplayMessage("WARNING: The drawing coordinates exceeds REVIT's Maximum Distance Limit. Please check <Move to Origin> to correct this issue");
                }

            }

            // Fills the scale list last, so ConvertDouble has a selection to read from the start.
            SetScale();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // The default output sits beside the drawing with its extension replaced; for
                // example, C:\P\A.dwg gives C:\P\A.l7sf.
                string path = acDoc.Name;
                string fileName = System.IO.Path.GetFileNameWithoutExtension(path);

                Path.Text = System.IO.Path.GetDirectoryName(path) + "\\" + fileName + ".l7sf";
            }
            catch { }
        }
        
        private string ConvertDouble(double d)
        {
            int scale;
            // If nothing is selected or the text does not parse, TryParse leaves scale at 0, and
            // every converted value becomes "0".
            int.TryParse(PIDScales.SelectedItem as string, out scale);

            // The invariant culture keeps the decimal point a dot whatever the machine's regional
            // settings, as the reader expects. For example, 2.5 at scale 10 gives "25".
            string str = Convert.ToString(d * scale, System.Globalization.CultureInfo.InvariantCulture);
            return str;
        }

        private string ConvertDouble1(double d)
        {
            // Unscaled counterpart of ConvertDouble, also with a culture-independent decimal
            // point.
            string str = Convert.ToString(d, System.Globalization.CultureInfo.InvariantCulture);
            return str;
        }

        private string ConvertPoint(Point3d pt2)
        {

            string x = ConvertDouble(pt2.X);
            string y = ConvertDouble(pt2.Y);
            string z = ConvertDouble(pt2.Z);

            // Each coordinate is scaled on its own and joined by commas; for example, (1.5, 2, 0)
            // at scale 10 becomes "15,20,0".
            string str = x + "," + y + "," + z;

            return str;
        }

        /// <summary>
        /// Keeps a walk from listing the same entity twice in a row: if the last item has the same
        /// ObjectId, it is replaced by the new one. Duplicates that are not adjacent stay.
        /// </summary>
        void AppendEntity(List<Entity> sourceList, Entity appendEntity)
        {
            if (sourceList.Count > 0)
            {
                if (sourceList[sourceList.Count - 1].ObjectId.Equals(appendEntity.ObjectId))
                {
                    sourceList.RemoveAt(sourceList.Count - 1);
                }
            }

            sourceList.Add(appendEntity);
        }

        /// <summary>
        /// Joins two walk results where the seam entity is shared, so [A,B] plus [B,C] gives
        /// [A,B,C]. Only the seam is checked; an empty list on either side is appended unchanged.
        /// </summary>
        void AppendEntities(List<Entity> sourceList, List<Entity> appendedList)
        {
            if (sourceList.Count > 0 && appendedList.Count > 0)
            {
                Entity lastEntity = sourceList[sourceList.Count - 1];
                Entity firstAppendedEntity = appendedList[0];

                if (lastEntity.ObjectId.Equals(firstAppendedEntity.ObjectId))
                {
                    sourceList.RemoveAt(sourceList.Count - 1);
                }
            }

            sourceList.AddRange(appendedList);
        }

        void getLineGroupRowId(ref int LineGroupRowId, ObjectId LineId, DataLinksManager m_dlm)
        {
            // Reset first, so an object without data links yields -1.
            LineGroupRowId = -1;
            if (m_dlm.HasLinks(LineId))
            {
                int LineRowId = m_dlm.FindAcPpRowId(LineId);
                getLineGroupRowId(ref LineGroupRowId, LineRowId, m_dlm);

            }

        }

        /// <summary>
        /// Finds the line group row that the given line row belongs to, or -1 when none is related.
        /// </summary>
        void getLineGroupRowId(ref int LineGroupRowId, int LineRowId, DataLinksManager m_dlm)
        {
            LineGroupRowId = -1;
            string tblRelShp = "PipeLineGroupRelationship";
            string tblLineGroup = "PipeLineGroup";
            string tblLine = "PipeLine";
            StringCollection clsHier = new StringCollection();
            string LineClass = m_dlm.GetObjectClassname(LineRowId);
            GetClassHierarchy(out clsHier, LineClass, m_dlm);

            // A line whose class ancestry includes SignalLines is matched through the signal line
            // group tables; every other line uses the pipe line tables.
            if (clsHier.Contains("SignalLines"))
            {
                tblRelShp = "SignalLineGroupRelationship";
                tblLineGroup = "SignalLineGroup";
                tblLine = "SignalLine";
            }

            PnPRowIdArray lgIDs = m_dlm.GetRelatedRowIds(tblRelShp, tblLine, LineRowId, tblLineGroup);
            if (lgIDs.Count > 0)
            {
                // Only the first related group is used when a line is related to several.
                LineGroupRowId = lgIDs.First.Value;
            }

        }

        private void GetClassHierarchy(out StringCollection clsHierarchy, string className, DataLinksManager m_dlm)
        {
            // Walks from the class's table up its BaseTable chain and records each name, stopping
            // before PnPBase; the list starts with the class itself.
            clsHierarchy = new StringCollection();
            try
            {
                PnPTable tbl = m_dlm.GetPnPDatabase().Tables[className];

                if (tbl == null) return;

                while (tbl != null)
                {
                    if (tbl.Name == "PnPBase")
                        break;

                    clsHierarchy.Add(tbl.Name);

                    tbl = tbl.BaseTable;
                }
            }
            catch { }
        }

        /// <summary>
        /// Signal lines are looked up in SignalLineGroup, other lines in PipeLineGroup. When no row
        /// matches, including rowId -1, the placeholder text is returned.
        /// </summary>
        private string GetLineNumber(ObjectId objId, DataLinksManager m_dlm)
        {
            string ln = "Unknow line number";
            int rowId = -1;
            getLineGroupRowId(ref rowId, objId, m_dlm);

            PnPDatabase db = m_dlm.GetPnPDatabase();

            if (db != null)
            {
                StringCollection clsHier;
                // Repeats the signal/pipe choice from getLineGroupRowId, so the table searched is
                // the one the group row id came from.
                GetClassHierarchy(out clsHier, m_dlm.GetObjectClassname(m_dlm.FindAcPpRowId(objId)), m_dlm);
                PnPTable tblPipeLineGroup = db.Tables[clsHier.Contains("SignalLines") ? "SignalLineGroup" : "PipeLineGroup"];

                if (tblPipeLineGroup != null)
                {
                    // The filter reads like "PnPID=42"; only the first matching row's LineNumber
                    // is returned.
                    PnPRow[] rows = tblPipeLineGroup.Select(string.Format("PnPID={0}", rowId));

                    if (rows.Length > 0)
                    {
                        ln = (rows[0]["LineNumber"]).ToString();
                    }
                }
            }

            return ln;
        }

        /// <summary>
        /// Follows lines attached to an asset that carry the same line number as the original line,
        /// so a numbered line continues through valves and fittings.
        /// </summary>
        List<Entity> CheckLineSegmentForAsset(Transaction oTx, LineSegment originalSelectedLine, Asset oAsset, DataLinksManager m_dlm)
        {
            List<Entity> list = new List<Entity>();
            ObjectIdCollection connectedLineCollection = oAsset.LineSegmentIds;

            foreach (ObjectId tid in connectedLineCollection)
            {
                if (!tid.Equals(originalSelectedLine.ObjectId))
                {
                    LineSegment connectedLine = oTx.GetObject(tid, OpenMode.ForRead) as LineSegment;

                    if (connectedLine != null)
                    {
                        string sConnectedLnNo = GetLineNumber(connectedLine.ObjectId, m_dlm);

                        string sOrigLnNo = GetLineNumber(originalSelectedLine.ObjectId, m_dlm);

                        // Comparison ignores case. Two lines without a number both get the same
                        // placeholder text and therefore match as well.
                        if (string.Compare(sConnectedLnNo, sOrigLnNo, true) == 0)
                        {
                            // The visited set in GetEntitiesByLineSegment keeps this recursion
                            // from coming back to lines already walked.
                            List<Entity> newList = GetEntitiesByLineSegment(oTx, connectedLine, m_dlm);
                            AppendEntities(list, newList);
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Returns nothing when the end object is not an Asset. Otherwise it combines the
        /// continuing lines, the asset and its owned assets.
        /// </summary>
        List<Entity> CheckAssetForLineObjectConnection(Transaction oTx, LineSegment originalSelectedLine, EndlineObject lo, bool bBegin, DataLinksManager m_dlm)
        {
            List<Entity> list = new List<Entity>();
            Asset oAsset = oTx.GetObject(lo.ObjectId, OpenMode.ForRead) as Asset;

            if (oAsset != null)
            {
                List<Entity> newList = CheckLineSegmentForAsset(oTx, originalSelectedLine, oAsset, m_dlm);
                List<Entity> newList2 = CheckAssetForAsset(oTx, originalSelectedLine, oAsset);

                // At the start of a line the order is continuing lines, asset, owned assets; at
                // the end it is reversed, so the pieces read in the same direction as the line.
                if (bBegin)
                {
                    AppendEntities(list, newList);

                    AppendEntity(list, oAsset);

                    AppendEntities(list, newList2);
                }
                else
                {
                    AppendEntities(list, newList2);

                    AppendEntity(list, oAsset);

                    AppendEntities(list, newList);
                }
            }

            return list;
        }

        /// <summary>
        /// Nothing is recorded for an entity that produced no rows. The class name serves as both
        /// display name and description here.
        /// </summary>
        void AppendCADEntity(ExportedPartData plnt, List<List<StringCollection>> objData5)
        {
            if (objData5.Count == 0)
                return;

            AcadEntityData dat = new AcadEntityData();
            dat.DisplayedName = plnt.ClassName;
            dat.objData5 = objData5;
            dat._plant = plnt;
            dat.Discription = plnt.Description;
            _allAcatEntities.Add(dat);
        }

        private void SetScale()
        {
            LINKo7PLANTCurrentGlobalVars._savedState.MultiplierIndex();
            PIDScales.Items.Clear();

            // Offers whole scale factors from 1 to 20.
            for (int i = 1; i <= 20; i++)
            {
                PIDScales.Items.Add(i.ToString());
            }

            // Index 9 is "10", the default scale factor.
            PIDScales.SelectedIndex = 9;
        }

        /// <summary>
        /// Adds each owned asset whose own segment list contains the original line.
        /// </summary>
        List<Entity> CheckAssetForAsset(Transaction oTx, LineSegment originalSelectedLine, Asset oAsset)
        {
            List<Entity> list = new List<Entity>();
            foreach (ObjectId oidAsset in oAsset.OwnedAssets)
            {
                Asset oOwnedAsset = oTx.GetObject(oidAsset, OpenMode.ForRead) as Asset;

                if (oOwnedAsset != null)
                {
                    ObjectIdCollection ownedLinesCollection = oOwnedAsset.LineSegmentIds;

                    // The scan stops at the first match, so each owned asset is added at most
                    // once.
                    bool bFound = false;

                    foreach (ObjectId lineOid in ownedLinesCollection)
                    {
                        if (lineOid.Equals(originalSelectedLine.ObjectId))
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound)
                    {
                        AppendEntity(list, oOwnedAsset);
                    }
                }
            }

            return list;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "PlantPro3D Standard Format (*.l7sf)|*.l7sf";
                saveFileDialog.FilterIndex = 2;
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == true)
                {
                    Stream stream;

                    // Opening the stream creates the chosen file. It is closed at once because
                    // only the path is kept; the export writes the content later.
                    if ((stream = saveFileDialog.OpenFile()) != null)
                    {
                        stream.Close();
                        Path.Text = saveFileDialog.FileName;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }

        private void LoopNestedBlocks(Transaction trParent, BlockReference brChild, BlockReference brParent)
        {
            BlockTableRecord btr = (BlockTableRecord)trParent.GetObject(brChild.BlockTableRecord, OpenMode.ForRead);

            if (btr == null)
                return;

            if (brParent != null)
                TransformPositionRecursively(brParent, trParent, brChild.Position.TransformBy(brParent.BlockTransform));
            else
                _ = brChild.Position;

            foreach (ObjectId objId in btr)
            {

                Entity childNestedEnitity = (Entity)trParent.GetObject(objId, OpenMode.ForRead, false, true);
                if (childNestedEnitity is BlockReference)
                {
                    LoopNestedBlocks(trParent, childNestedEnitity as BlockReference, brChild);
                }
            }
        }

        private Point3d TransformPositionRecursively(BlockReference btr, Transaction trParent, Point3d nestedPoint)
        {
            try
            {
                BlockTableRecord blockTable = (BlockTableRecord)trParent.GetObject(btr.OwnerId, OpenMode.ForRead);
                BlockReference blocRefC = null;
                foreach (ObjectId objId in blockTable.GetBlockReferenceIds(true, false))
                {
                    blocRefC = (BlockReference)trParent.GetObject(objId, OpenMode.ForRead, false, true);
                    nestedPoint = nestedPoint.TransformBy(blocRefC.BlockTransform);
                    break;
                }

                if (blocRefC != null)
                    TransformPositionRecursively(blocRefC, trParent, nestedPoint);

                return nestedPoint;
            }
            catch
            {
                return new Point3d();
            }
        }

        private void GetBlockrefEntities(BlockReference blRef, Transaction acTrans, ref ObjectIdCollection coll)
        {
            try
            {
                BlockTableRecord btr = acTrans.GetObject(blRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId objId in btr)
                {
                    if (objId.IsErased != true && objId.IsEffectivelyErased != true)
                    {
                        Entity ent = acTrans.GetObject(objId, OpenMode.ForRead, false, true) as Entity;

                        if (ent is BlockReference && btr.IsFromExternalReference != true)
                        {
                            BlockReference blRef1 = ent as BlockReference;

                            // Add the internal references to be processed as well
                            coll.Add(ent.ObjectId);
                            GetBlockrefEntities(blRef1, acTrans, ref coll);
                        }
                        else if (!(ent is AttributeDefinition))
                        {
                            // Add all other entities to the collection
                            coll.Add(ent.ObjectId);
                        }
                    }
                }
            }
            catch { }
        }

        private List<Entity> GetEntitiesByLineSegment(Transaction oTx, LineSegment oLS, DataLinksManager m_dlm)
        {
            List<Entity> list = new List<Entity>();

            // A line already walked returns an empty list. This ends cycles where connected lines
            // point back to each other.
            if (!m_seachedLineObjIds.Contains(oLS.ObjectId))
            {
                m_seachedLineObjIds.Add(oLS.ObjectId);
            }
            else
            {
                return list;
            }

            LineObjectCollection lineObjCollection = oLS.GetLineObjectCollection(null);
            // True until the first object that is not a gap or intersection is processed, so only
            // an end object found at the very start counts as the line's beginning.
            bool bRetry = true;
            foreach (LineObject lo in lineObjCollection)
            {
                // Skip gaps and intersections
                if (lo is InlineGap || lo is InlineIntersection)
                    continue;

                if (lo is EndlineObject)
                {
                    EndlineObject elo = lo as EndlineObject;

                    // An end object met after other content is passed as the end, which reverses
                    // the order used in CheckAssetForLineObjectConnection.
                    List<Entity> newList = CheckAssetForLineObjectConnection(oTx, oLS, elo, bRetry, m_dlm);
                    AppendEntities(list, newList);

                    bRetry = false;
                    continue;
                }

                bRetry = false;

                DBObject obj = oTx.GetObject(lo.ObjectId, OpenMode.ForRead);

                var ls = obj as LineSegment;
                if (ls != null)
                {
                    AppendEntity(list, ls);

                    // Line objects that are themselves segments are walked recursively, and their
                    // results are merged at the seam.
                    List<Entity> newList = GetEntitiesByLineSegment(oTx, ls, m_dlm);
                    AppendEntities(list, newList);

                    continue;
                }

                Asset oA = obj as Asset;

                if (oA != null)
                {
                    // Any other asset on the line is listed where it appears. Other object kinds
                    // are left out.
                    AppendEntity(list, oA);
                }
            }

            return list;
        }

        private void ListLineObjects(Entity obj, ref List<StringCollection> col, DataLinksManager m_dlm)
        {
            // Each exported line starts a fresh walk, so lines reached in an earlier walk are
            // listed again under this line.
            m_seachedLineObjIds.Clear();

            LineSegment ln = obj as LineSegment;

            if (ln != null)
            {
                // The walk runs inside the transaction held in trParent, which DoBlockRefrences
                // must have opened.
                List<Entity> list = GetEntitiesByLineSegment(trParent, ln, m_dlm);

                string lnNum = GetLineNumber(ln.ObjectId, m_dlm);

                Point3dCollection collLnnos = ln.Vertices;

                // One LINE row per pair of consecutive vertices; for example, a three-vertex line
                // gives two rows.
                for (int i = 0; i < collLnnos.Count - 1; i++)
                {
                    StringCollection collinner = new StringCollection();
                    collinner.Add("LINE");
                    collinner.Add(ConvertPoint(collLnnos[i]));
                    collinner.Add(ConvertPoint(collLnnos[i + 1]));
                    col.Add(collinner);
                }

                // Only line segments found by the walk add rows here; assets met on the way add
                // none.
                foreach (Entity ent in list)
                {
                    if (ent is LineSegment)
                    {
                        Point3dCollection collLnnos1 = (ent as LineSegment).Vertices;

                        for (int i = 0; i < collLnnos1.Count - 1; i++)
                        {
                            StringCollection collinner = new StringCollection();
                            collinner.Add("LINE");
                            collinner.Add(ConvertPoint(collLnnos1[i]));
                            collinner.Add(ConvertPoint(collLnnos1[i + 1]));
                            col.Add(collinner);
                        }
                    }
                }
            }
        }

        private void DoBlockRefrences(DataLinksManager m_dlm)
        {
            Database acCurDb1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            var entityIds = new List<Models.SelectedEntity>();
            // Candidate ids come from GeneralUtils.SetAllEntIds on the active database.
            GeneralUtils.SetAllEntIds(acCurDb1, ref entityIds, true);
            _AllPlnData = new List<ExportedPartData>();

            foreach (var entityId in entityIds)
            {

                try
                {
                    ObjectId a = entityId.Id;
                    ExportedPartData part1 = new ExportedPartData();

                    part1.ObjectId = a;
                    // A linked object is kept only if exactly one PnPClassName value comes back,
                    // and that value fills the class, description and P&ID class names. Unlinked
                    // objects are kept without names.
                    if (_dlm.HasLinks(a))
                    {
                        StringCollection col = new StringCollection();
                        col.Add("PnPClassName");
                        StringCollection col1 = _dlm.GetProperties(a, col, true);

                        if (col1.Count == 1)
                        {
                            string s = col1[0].ToString();
                            part1.PnPClassName = part1.Description = part1.ClassName = s;
                            _AllPlnData.Add(part1);
                        }
                    }
                    else
                    {
                        _AllPlnData.Add(part1);
                    }
                }
                catch (System.Exception)
                {
                    // Catch exceptions for each object.
                }

            }

            // One transaction covers the whole second pass and is stored in trParent so the line
            // and attribute helpers can open objects through it. It is only read from and is
            // disposed without a commit.
            trParent = acCurDb1.TransactionManager.StartTransaction();

            using (trParent)
            {
                foreach (var p in _AllPlnData)
                {
                    plnt = p;

                    ObjectId MainLineId = plnt.ObjectId;

                    if ((MainLineId.IsErased == true || MainLineId.IsEffectivelyErased == true || MainLineId.IsNull) && MainLineId.IsWellBehaved == false)
                        continue;

                    // Invalid or non-resident ids are skipped before being opened.
                    if (MainLineId.IsValid == false || MainLineId.IsResident == false)
                        continue;

                    Entity ent = trParent.GetObject(MainLineId, OpenMode.ForRead, false, true) as Entity;

                    if (m_dlm.HasLinks(ent.ObjectId))
                    {
                        
                        // For linked objects, the ClassName property replaces the name found in
                        // the first pass; the first key matching in any case wins.
                        var allProperties = m_dlm.GetAllProperties(ent.ObjectId, true);

                        foreach (var pair in allProperties)
                        {
                            if (pair.Key.Equals("ClassName", StringComparison.OrdinalIgnoreCase))
                            {
                                plnt.ClassName = pair.Value;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Unlinked objects are named by their DXF class, for example LINE or
                        // INSERT.
                        plnt.ClassName = ent.ObjectId.ObjectClass.DxfName;
                    }

                    bool bArrow = plnt.ClassName.Contains("Arrow");

                    List<StringCollection> collectList = new List<StringCollection>();
                    objData5 = new List<List<StringCollection>>();

                    // Line segments become LINE rows along the connected run. Assets and other
                    // block references are exploded into primitives and attributes. Anything else
                    // is written as one primitive.
                    if (ent is LineSegment)
                    {
                        ListLineObjects(ent, ref collectList, m_dlm);

                        if (collectList.Count > 0)
                        {
                         objData5.Add(collectList);
                        }
                    }
                    else if (ent is Asset)
                    {
                        // Explode the block
                        ExplodeBlock(ent, ref collectList);

                        if (collectList.Count > 0)
                        {
                         objData5.Add(collectList);
                        }
                    }
                    else
                    {
                        if (ent is BlockReference)
                        {
                            try
                            {
                                BlockReference blref = (BlockReference)ent;


                                // Explode the block
                                if (blref.BlockName != null && blref.BlockName.ToUpper().Contains("*PAPER_SPACE") != true)
                                {
                                    ExplodeBlock(ent, ref collectList);

                                    if (collectList.Count > 0)
                                    {
                                      objData5.Add(collectList);
                                    }
                                }
                            }
                            catch { }
                        }
                        else
                        {
                            AddOtherTypes(ent, ref collectList);
                            if (collectList.Count > 0)
                            {
                             objData5.Add(collectList);
                            }
                        }
                    }

                    // Objects that produced no rows are not exported.
                    if (objData5.Count > 0)
                        AppendCADEntity(plnt, objData5);
                }
            }
        }

        /// <summary>
        /// Adds one row per plain drawing primitive, in this view's number formats.
        /// </summary>
        private void AddOtherTypes(Entity ent, ref List<StringCollection> col) => GeneralUtils.AddOtherTypes(ent, ref col, ConvertPoint, ConvertDouble, ConvertDouble1);

        public void ProgressPIDIds(string FilePath)
        {
            try
            {
                // Cleared on each run, so a repeated export does not carry over earlier results.
                _allAcatEntities = new List<AcadEntityData>();
                Autodesk.ProcessPower.DataLinks.DataLinksManager m_dlm = Autodesk.ProcessPower.DataLinks.DataLinksManager.GetManager(this.acCurDb);

                DoBlockRefrences(m_dlm);

                // When nothing produced rows, the user is told and no file is written.
                if (_allAcatEntities.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No entities have been exported! ");
                    return;
                }

                ExportFile _file = new ExportFile();

                foreach (var plnt in _allAcatEntities)
                {
                    string str = plnt._plant.PnPClassName;
                    string dis = plnt.Discription;
                    string name = plnt.DisplayedName;
                    ExportEntity _ExportEntity = new ExportEntity();

                    foreach (string PropNames in plnt._plant.PropNames)
                    {
                        _ExportEntity.Properties.Add(PropNames);
                    }

                    // The geometry rows of the entity go into CEPID as they are.
                    _ExportEntity._Curve = new CEPID(plnt.objData5);

                    _ExportEntity.Description = dis;
                    _ExportEntity.DisplayName = name;

                    _ExportEntity._ExportedEntityType = ExportedEntityType.PID;

                    _file._AllExportEntity.Add(_ExportEntity);

                }

                if (_file._AllExportEntity.Count > 0)
                {
                    try
                    {
                        _file.Tesselate = "";
                        _file.ProtoclID = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.ProtoclID;
                        _file.AcadFile = LINKo7PLANTCurrentGlobalVars._savedState._ElementDataFile.AcadFile;
                        // The colour flag is written as the text Yes or No.
                        _file.IncludeColor = "No";

                        if (LINKo7PLANTGV.bIncludeColor == true)
                        {
                            _file.IncludeColor = "Yes";
                        }

                        // The timestamp uses the current culture's date format.
                        _file._time = DateTime.Now.ToString();
                        XmlSerializer xmlS = new XmlSerializer(_file.GetType());
                        // StreamWriter overwrites an existing file at this path.
                        StreamWriter sw = new StreamWriter(FilePath);
                        xmlS.Serialize(sw, _file);
                        sw.Close();

                        // The count reported is the number of exported entities, not rows.
                        GeneralUtils.DisplayMessage("Export file: " + FilePath + " to Revit was Successful with " + _allAcatEntities.Count.ToString() + " entities");
                      
                    }
                    catch (System.Exception exc)
                    {
                        GeneralUtils.DisplayMessage("Export failed " + exc.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }

        /// <summary>
        /// Each attribute is added to col as its own StringCollection.
        /// </summary>
        private void SetAttributes(BlockReference brChild, ref List<StringCollection> col)
        {
            AttributeCollection attCol = brChild.AttributeCollection;

            if (attCol.Count == 0)
                return;

            bool bAttRef = false;
            // Only the first id is checked. Its class decides how the whole collection is read.
            ObjectId oid = attCol[0];

            if (oid.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(AttributeReference))))
            {
                bAttRef = true;
            }

            if (!bAttRef)
            {
                foreach (AttributeReference aRef in attCol)
                {
                    data1 = new StringCollection();
                    data1.Add("ATTRIBUTE");
                    data1.Add(ConvertPoint(aRef.Position));
                    data1.Add(ConvertDouble(aRef.Height));
                    data1.Add(aRef.TextString);
                    col.Add(data1);
                }
            }
            else
            {
                // Each attribute is opened through trParent, so this branch needs the export
                // transaction to be open.
                foreach (ObjectId objid in attCol)
                {
                    AttributeReference aRef = (AttributeReference)trParent.GetObject(objid, OpenMode.ForRead, false, true);

                    if (aRef != null)
                    {
                        // Row layout: ATTRIBUTE, position, rotation passed through ConvertDouble,
                        // then the text.
                        data1 = new StringCollection();
                        data1.Add("ATTRIBUTE");
                        data1.Add(ConvertPoint(aRef.Position));
                        data1.Add(ConvertDouble(aRef.Rotation));
                        data1.Add(aRef.TextString);
                        col.Add(data1);
                    }
                }
            }
        }

        private void ExplodeBlock(Entity ent, ref List<StringCollection> col)
        {
            if (ent is BlockReference)
            {
                BlockReference blref = (BlockReference)ent;
                // Attributes are written before the exploded geometry, so they come first among
                // the block's rows.
                mat = blref.BlockTransform;
                SetAttributes(blref, ref col);
            }
            DBObjectCollection dbCol;
            dbCol = new DBObjectCollection();
            // Explode fills dbCol with new entities that are not added to the database; this
            // method owns them, and disposes each one after reading it.
            ent.Explode(dbCol);
            foreach (Entity e in dbCol)
            {
                BlockReference blref = e as BlockReference;

                // Nested block references are exploded recursively, so their attributes and
                // primitives also end up in the same row list.
                if (blref != null)
                    ExplodeBlock(blref, ref col);
                else
                    AddOtherTypes(e, ref col);

                e.Dispose();
            }
        }

        bool IsValidData()
        {
            try
            {
                if (GeneralUtils.IsAcadPlant())
                {
                    foreach (Topic t in LINKo7PLANTGV.PropertyList)
                    {
                        // Stored as "1" for checked and "0" otherwise under PIDPropertiesTypes,
                        // the values the constructor restores through SetNextFlagProp.
                        string val = "0";
                        if (t.IsChecked == true)
                            val = "1";

                        GeneralUtils.WriteToRegistry("PIDPropertiesTypes", t.Name, val);
                    }
                }

                try
                {
                    int cnt = LINKo7PLANTGV._databaseIds.Count;

                    FilePath = Path.Text.Trim();


                    // A blank or all-space path stops the export before any work is done.
                    if (FilePath.Length == 0)
                    {
                        GeneralUtils.DisplayMessage("File name cannot be null");
                        return false;
                    }

                    // Adds the extension only if ".L7SF" appears nowhere in the path in any case;
                    // for example, C:\out\pid becomes C:\out\pid.l7sf.
                    if (FilePath.ToUpper().Contains(".L7SF") != true)
                        FilePath = FilePath + ".l7sf";

                    LINKo7PLANTGV._bTesselateOnly = false;
                    _AllPlnData = new List<ExportedPartData>();

                    bSelectObjects = false;
                    return true;
                }
                catch (System.Exception ex)
                {
                    GeneralUtils.DisplayMessage("Error 123: " + ex.Message);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Errorv 124: " + ex.Message);
                return false;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Validation shows its own message, so a failed check simply returns.
                if (IsValidData() == false)
                {
                    return;
                }

                LINKo7PLANTGV.bMoveToOrigin = false;
                
                try
                {
                    // ProgressPIDIds reports its own errors, and anything else it throws is
                    // swallowed here.
                    ProgressPIDIds(FilePath);

                }
                catch { }
            }
            catch (System.Exception ex1)
            {
                GeneralUtils.DisplayMessage(ex1.Message);
            }
        }

        private void CheckAll_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckAll_Unchecked(object sender, RoutedEventArgs e)
        {

        }
    }
}
