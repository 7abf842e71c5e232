/*
 * Drives a WPF dialog that exports Plant 3D and AutoCAD drawing content in one of two forms: an
 * .l7sf file written through GeneralUtils.ProgressAllObjectIds, or a new DWG built by cloning the
 * collected entities. The constructor and Window_Loaded restore the option checkboxes, the unit
 * label, the entity-type list and a folder tree of drawings from the registry, the static
 * LINKo7PLANTGV settings and the current Plant project. A single export runs OKButton_Click, then
 * IsValidData, which saves the options and gathers entities for the chosen scope, then the Revit
 * or DWG writer. A batch export runs BatchOKButton_Click, which collects the ticked drawings from
 * the tree, then ProcessAllPlant, which reads each drawing and writes either one file per drawing
 * or a single combined file. The gathered entities live in the shared LINKo7PLANTGV._databaseIds
 * list, which is cleared before each gathering step and then checked and read by the export steps.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.PnIDObjects;
using Autodesk.ProcessPower.ProjectManager;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadDb = Autodesk.AutoCAD.DatabaseServices;
using AcadLib = FenveLor.garbeliaAutoAppLoader;
using PlantProject = Autodesk.ProcessPower.ProjectManager.PlantProject;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for ExportView_Auto_Pro.xaml
    /// </summary>
    /// 
    public partial class ExportView_Auto_Pro : Window
    {
        /// <summary>
        /// Entity-type topics rebuilt from LINKo7PLANTGV.EntityList by SetEntityTypes. The list
        /// view is bound to a name-sorted copy that holds these same Topic objects, so ticking a
        /// row changes IsChecked here. Those flags are passed to SetPlantEntities as the type
        /// filter and saved under the EntityTypes and IsMeshed registry keys.
        /// </summary>
        private ObservableCollection<Topic> PlantFilterList = new ObservableCollection<Topic>();
        /// <summary>
        /// Names and full paths of the drawings ticked for a batch run. BatchOKButton_Click and
        /// AddToDwgs fill both lists in step, so index i of each refers to the same drawing;
        /// ProcessAllPlant reads only the paths.
        /// </summary>
        public List<string> _ProjectFiles1 = new List<string>();
        public List<string> _ProjectFilesPath1 = new List<string>();
        List<FenveLor.HelperClasses.ExportedPartData> _AllPlnData;
        /// <summary>
        /// Holds the result of the latest ExportUtils.GetCurrentDrawingIds call; each drawing
        /// processed in a batch overwrites it.
        /// </summary>
        List<SelectedEntity> _DBIds = new List<SelectedEntity>();
        HashSet<ObjectId> m_seachedLineObjIds = new HashSet<ObjectId>();//means not filtered but simply to search lines

        Transaction trParent;
        StringCollection data1;
        List<List<StringCollection>> objData5;
        /// <summary>
        /// Document that was active when the dialog opened. It supplies the default output path and
        /// the current database, and it is passed to GetCurrentDrawingIds even when the database
        /// being read belongs to another drawing.
        /// </summary>
        Document acDoc;

        Database acCurDb;
        /// <summary>
        /// Output path for a single export. IsValidData sets it from the Path box, adding .l7sf for
        /// Revit output, and OKButton_Click uses it only after IsValidData has returned true.
        /// </summary>
        string FilePath = "";
        private DataLinksManager _dlm;
        int cntRow;
        List<FenveLor.HelperClasses.AcadEntityData> _allAcatEntities;
        static Project m_prj;

        /// <summary>
        /// Root nodes of the drawing folder tree. ListFolders swaps in a new collection on every
        /// rebuild, so it rebinds tvParameters.ItemsSource afterwards rather than relying on change
        /// notifications from the old instance.
        /// </summary>
        private ObservableCollection<TVDWGNode> TVItems = new ObservableCollection<TVDWGNode>();
        /// <summary>
        /// Output target of a batch run: the combined .l7sf file when Combined is ticked, otherwise
        /// the folder that receives one file per drawing.
        /// </summary>
        string batchFilePath = "";
        string batchFileFolder = "";
        /// <summary>
        /// Root folder scanned for drawings. SetProjectFile sets it from the Plant project folder,
        /// and the DWG browse dialog sets it from the user's choice.
        /// </summary>
        string _sRoot = "";
        /// <summary>
        /// Restores the dialog from saved state. SetProjectFile must run before ListFolders,
        /// because the folder tree is built from the _sRoot value it sets.
        /// </summary>
        public ExportView_Auto_Pro(DataLinksManager dlm)
        {
            InitializeComponent();
            Icon = (ImageSource)LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Export PLANT3D");
            LINKo7PLANTGV.bCalledFromModify = false;
             
            acDoc = AcadApp.DocumentManager.MdiActiveDocument;

            acCurDb = acDoc.Database;

            // Distance, in drawing units, from the world origin to the midpoint of the drawing
            // extents; it measures how far the model sits from the origin.
            double diag = Point3d.Origin.DistanceTo(GeneralUtils.GetMidPoint(acCurDb.Extmin, acCurDb.Extmax));

            if (LINKo7PLANTGV._bTesselateOnly) Tesselate.IsChecked = true;

            // A units code of 1, marked metric, turns mixed mode on in both the global setting and
            // the checkbox. Any other code only clears the checkbox and leaves
            // LINKo7PLANTGV.MixedMode as it was.
            int _Units = garbeliaAutoAppLoader._garbeliaWrapper.GetUnitsRevit();

            this.MixedMode.IsChecked = false;
            if (_Units == 1)//metric
            {
                LINKo7PLANTGV.MixedMode = true;
                this.MixedMode.IsChecked = true;
            }

            // Converts the distance to millimetres from the saved Revit units: 2 in metres becomes
            // 2000, and 10 in feet becomes 3048. An unlisted unit leaves the value unchanged.
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
            {
                diag *= 1000.0;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
            {
                diag *= 10;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
            {
                diag *= 1;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                diag *= 304.80;
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                diag *= 25.4;
            }

            // Millimetres to miles at about 0.000000621371 miles per millimetre: 32,186,880 mm,
            // which is 20 miles, gives 20.0.
            var diagMiles = diag * 0.000000621371;

            if (LINKo7PLANTGV._bIncludeXrefs) IncludeXref.IsChecked = true;
            _dlm = dlm;

            // With no properties to choose, the check-all and uncheck-all buttons are disabled.
            // Otherwise the list view shows the properties sorted by name, using the same Topic
            // objects that CheclAll1 and UnCheclAll1 change.
            if (LINKo7PLANTGV.PropertyList.Count == 0)
            {
                this.CheclAll1.IsEnabled = false;
                this.UnCheclAll1.IsEnabled = false;
            }
            else
            {
                PropertiesListView.ItemsSource = LINKo7PLANTGV.PropertyList.OrderBy(n => n.Name).ToList();
            }
            cntRow = 0;
            if (diagMiles > 20 && cntRow > 0)
            {
                GeneralUtils.DisplayMessage(@"WARNING: The drawing coordinates exceeds REVIT's Maximum Distance Limit. Please check <Move to Origin> to correct this issue");
            }

            string s = "";

            s = "";
            // IsValidData stores registry flags as the strings "1" and "0". Only "1" switches an
            // option on here; any other value or an unreadable key keeps the default set above.
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeAcad", ref s))
            {
                bool bval = s.Equals("1") ? true : false;
                if (bval)
                {
                    LINKo7PLANTGV._bIncludeAcadEntities = true;
                    this.IncludeAcad.IsChecked = true;
                }
            }
            SetEntityTypes();
            // Runs after the mixed-mode decision above, because the unit label adds a MIXED MODE
            // marker based on LINKo7PLANTGV.MixedMode.
            SetScale();
            // PLNTPathComb holds the full combined file name chosen in browseComb_Click and is
            // shown exactly as it was saved.
            if (GeneralUtils.ReadFromRegistry("Settings", "PLNTPathComb", ref s))
            {
                this.PathComb.Text = s;
            }
            // The colour option starts off. Only a saved "1" turns it on, which also sets
            // LINKo7PLANTGV.bIncludeColor.
            this.IncludeColor.IsChecked = false;
            s = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeColor", ref s))
            {
                bool bval = s.Equals("1") ? true : false;
                if (bval)
                {
                    LINKo7PLANTGV.bIncludeColor = true;
                    this.IncludeColor.IsChecked = true;
                }
            }

            s = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeXref", ref s))
            {
                bool bval = s.Equals("1") ? true : false;
            }

            s = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "Tesselate", ref s))
            {
                bool bval = s.Equals("1") ? true : false; if (bval)
                {
                    LINKo7PLANTGV._bTesselateOnly = true;
                    Tesselate.IsChecked = true;
                }
            }

            s = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "IncludeConnector", ref s))
            {
                bool bval = s.Equals("1") ? true : false;
                if (bval)
                {
                    LINKo7PLANTGV.IncludeConnector = true;
                    this.IncludeConnector.IsChecked = true;
                }
            }

            // Finds the project folder before the tree is listed. The saved batch output folder is
            // then restored only if it still exists on disk.
            SetProjectFile();
            ListFolders();
            s = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "PLNTFileLocation_Folder", ref s))
            {
                if (Directory.Exists(s))
                {
                    BarcPath.Text = s;
                }
            }
        }
        /// <summary>
        /// Takes the folder of the Plant project that owns the current drawing as the root of the
        /// drawing tree. If the drawing belongs to no project or the lookup throws, _sRoot stays as
        /// it was; when it is empty, ListFolders shows no tree.
        /// </summary>
        private void SetProjectFile()
        {
            Project prj = PnPProjectUtils.GetProjectPartForCurrentDocument();
            if (prj != null)
            {
                try
                {
                    PlantProject acpPrj = prj.OwnerPlantProject;
                    _sRoot = acpPrj.ProjectFolderPath;
                }
                catch { }
            }
        }

        string ConvertDouble(Double d)
        {
            int nUnits;
            int.TryParse("", out nUnits);
            double v = Convert.ToDouble(d * (nUnits));

            // Formats with the invariant culture so the decimal separator is always a dot.
            // ConvertPoint relies on this because it joins coordinates with commas.
            return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats the value unscaled with the invariant culture, so 2.5 becomes "2.5" even on a
        /// locale that writes "2,5".
        /// </summary>
        string ConvertDouble1(Double d)
        {
            return Convert.ToString(d, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns "x,y,z", with each coordinate passed through ConvertDouble.
        /// </summary>
        string ConvertPoint(Point3d pt2)
        {
            string s1 = ConvertDouble(pt2.X);
            string s2 = ConvertDouble(pt2.Y);
            string s3 = ConvertDouble(pt2.Z);
            return s1 + "," + s2 + "," + s3;
        }

        /// <summary>
        /// Appends an entity, but first drops the last entry if it has the same ObjectId, so
        /// back-to-back duplicates collapse to the newer object: [A,B] plus B gives [A,B]. Only the
        /// last entry is compared, so [A,B] plus A gives [A,B,A].
        /// </summary>
        void AppendEntity(List<Entity> sourceList, Entity appendEntity)
        {
            if (sourceList.Count > 0)
            {
                if (sourceList[sourceList.Count - 1].ObjectId.Equals(appendEntity.ObjectId)) sourceList.RemoveAt(sourceList.Count - 1);
            }
            sourceList.Add(appendEntity);
        }
        /// <summary>
        /// Shows the export units on both the single and batch tabs. Metre is the fallback label,
        /// so any unit not matched below is shown as metres.
        /// </summary>
        void SetScale()
        {
            string funit = "Meter [m]";
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter) funit = "Centimeter [cm]";
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter) funit = "Millimeter [mm]";
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot) funit = "Foot [ft]";
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch) funit = "Inch [in]";

            this.scalfactor.Text = " Units =" + funit + (LINKo7PLANTGV.MixedMode ? " -MIXED MODE- " : " ");
            this.Batchscalfactor.Text = " Units =" + funit + (LINKo7PLANTGV.MixedMode ? " -MIXED MODE- " : " ");
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Chooses the single-export output file, with the filter following the output radio: .l7sf
        /// for Revit, .dwg otherwise. OpenFile creates the chosen file on disk and the stream is
        /// closed at once. The Path box then receives the directory and file name joined back into
        /// a full path.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                if (ExportToRevitRadio.IsChecked == true)
                    dlg.Filter = "PLANTo3 Standard Format (*.l7sf)|*.l7sf";
                else
                    dlg.Filter = "AutoCAD Standard Format (*.dwg)|*.dwg";

                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    Stream myStream;

                    if ((myStream = dlg.OpenFile()) != null)
                    {
                        myStream.Close();
                        Path.Text = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dlg.FileName), System.IO.Path.GetFileName(dlg.FileName));
                    }
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }

        /// <summary>
        /// Sets the global AutoCAD-entity flag and rebuilds the entity-type list; the unchecked
        /// handler below does the same in the opposite direction.
        /// </summary>
        private void IncludeAcad_Checked(object sender, RoutedEventArgs e)
        {
            LINKo7PLANTGV._bIncludeAcadEntities = true;
            SetEntityTypes();
        }

        private void IncludeAcad_Unchecked(object sender, RoutedEventArgs e)
        {
            LINKo7PLANTGV._bIncludeAcadEntities = false;

            SetEntityTypes();
        }

        /// <summary>
        /// Ticks every property topic. The list view shows these same objects, and IsValidData
        /// saves their state under the PropertiesTypes registry key.
        /// </summary>
        private void CheclAll1_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic name in LINKo7PLANTGV.PropertyList)
                name.IsChecked = true;
        }

        private void UnCheclAll1_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic name in LINKo7PLANTGV.PropertyList)
                name.IsChecked = false;
        }
        /// <summary>
        /// Walks a block reference's definition depth first and recurses into every nested block
        /// reference, passing the current reference as the parent. Members are opened with erased
        /// objects excluded and locked layers forced open.
        /// </summary>
        private void LoopNestedBlocks(Transaction trParent, BlockReference brChild, BlockReference brParent)
        {
            BlockTableRecord btrChild = (BlockTableRecord)trParent.GetObject(brChild.BlockTableRecord, OpenMode.ForRead);
            Point3d globalPt;
            if (brParent != null)
            {
                globalPt = TransformPositionRecursively(brParent, trParent, brChild.Position.TransformBy(brParent.BlockTransform));
            }
            else
            {
                globalPt = brChild.Position;
            }
            if (btrChild != null)
            {
                foreach (ObjectId id in btrChild)
                {
                    Entity ent = (Entity)trParent.GetObject(id, OpenMode.ForRead, false, true);
                    if (ent is BlockReference)
                    {
                        LoopNestedBlocks(trParent, (BlockReference)ent, brChild);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the point transformed by the BlockTransform of the first reference to the block
        /// definition that owns btr. For a definition inserted several times, the result depends on
        /// which reference is listed first. Any exception yields the origin point.
        /// </summary>
        private Point3d TransformPositionRecursively(BlockReference btr, Transaction trParent, Point3d nestedPoint)
        {
            try
            {
                char[] trimChars = { 'm' };
                BlockTableRecord btrOwner = (BlockTableRecord)trParent.GetObject(btr.OwnerId, OpenMode.ForRead);

                BlockReference btrOwnerBlock = null;

                // GetBlockReferenceIds(true, false) lists direct references only, and the loop
                // stops after the first one.
                foreach (ObjectId brefId in btrOwner.GetBlockReferenceIds(true, false))
                {
                    btrOwnerBlock = (BlockReference)trParent.GetObject(brefId, OpenMode.ForRead, false, true);
                    nestedPoint = nestedPoint.TransformBy(btrOwnerBlock.BlockTransform);
                    break;
                }

                if (btrOwnerBlock != null)
                    TransformPositionRecursively(btrOwnerBlock, trParent, nestedPoint);

                return nestedPoint;
            }
            catch
            {
                return new Point3d();
            }
        }

        /// <summary>
        /// Adds to coll the ids of every live entity in a block reference's definition. Nested
        /// block references are added and then expanded recursively, except inside an
        /// external-reference definition, where they are added but not opened. Attribute
        /// definitions are left out. Any exception ends the walk quietly, keeping whatever was
        /// collected so far.
        /// </summary>
        private void GetBlockrefEntities(BlockReference blRef, Transaction acTrans, ref ObjectIdCollection coll)
        {
            try
            {
                BlockTableRecord blockTableRecord = acTrans.GetObject(blRef.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId objId in blockTableRecord)
                {
                    // Erased and effectively erased ids are skipped before opening, so GetObject
                    // is never asked for them.
                    if (!objId.IsErased && !objId.IsEffectivelyErased)
                    {
                        Entity subEnt = acTrans.GetObject(objId, OpenMode.ForRead, false, true) as Entity;
                        if (subEnt is BlockReference && !blockTableRecord.IsFromExternalReference)
                        {
                            BlockReference sab = subEnt as BlockReference;
                            coll.Add(subEnt.ObjectId);
                            GetBlockrefEntities(sab, acTrans, ref coll);
                        }
                        else if (!(subEnt is AttributeDefinition))
                            coll.Add(subEnt.ObjectId);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a block's attributes into rows that start with the marker TEXT, followed by the
        /// position as x,y,z, a number and the text. A reference without attributes adds nothing.
        /// </summary>
        private void SetAttributes(BlockReference brChild, ref List<StringCollection> col)
        {
            //get the attributes of the block
            AttributeCollection acAtt = brChild.AttributeCollection;
            if (acAtt.Count == 0) return;
            data1 = new StringCollection();
            bool bIsAttrRef = false;
            ObjectId objId = acAtt[0];
            // The class of the first entry decides how all entries are read: directly as
            // AttributeReference objects, or by opening each id through the trParent transaction.
            if (objId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(AttributeReference))))
                bIsAttrRef = true;
            if (!bIsAttrRef)
            {
                foreach (AttributeReference attr in acAtt)
                {
                    data1.Add("TEXT");
                    data1.Add(ConvertPoint(attr.Position));
                    data1.Add(ConvertDouble(attr.Height));
                    data1.Add(attr.TextString);
                    col.Add(data1);
                }
            }
            else
            {
                foreach (ObjectId id in acAtt)
                {
                    AttributeReference atr = (AttributeReference)trParent.GetObject(id, OpenMode.ForRead, false, true);
                    if (atr != null)
                    {
                        // Attributes whose text is empty or only spaces add no row.
                        if (atr.TextString.Trim().Length > 0)
                        {
                            data1.Add("TEXT");
                            data1.Add(ConvertPoint(atr.Position));
                            data1.Add(ConvertDouble(atr.Rotation));
                            data1.Add(atr.TextString);
                            col.Add(data1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Explodes an entity one level into new objects that are not in the database. Block
        /// references go back through ExplodeBlock and everything else goes to AddOtherTypes, so
        /// nested blocks are flattened down to primitives. Each exploded object is disposed after
        /// use because nothing else owns it.
        /// </summary>
        private void ExplodedNested(Entity ent, ref List<StringCollection> col)
        {
            DBObjectCollection dbObjColl1 = new DBObjectCollection();

            ent.Explode(dbObjColl1);
            foreach (Entity subEnt in dbObjColl1)
            {
                BlockReference sub = subEnt as BlockReference;
                if (sub != null)
                {
                    ExplodeBlock(sub, ref col);
                }
                else
                {
                    AddOtherTypes(subEnt, ref col);
                }
                subEnt.Dispose();
            }

        }

        /// <summary>
        /// Adds one row per plain drawing primitive, in this view's number formats.
        /// </summary>
        private void AddOtherTypes(Entity ent, ref List<StringCollection> col) => GeneralUtils.AddOtherTypes(ent, ref col, ConvertPoint, ConvertDouble, ConvertDouble1);

        /// <summary>
        /// Flattens an entity into rows: a block reference first contributes its attributes, then
        /// its exploded geometry. P&amp;ID line segments are not exploded by the second step. Any
        /// exception is swallowed, so a failing entity keeps only the rows added before the
        /// failure.
        /// </summary>
        private void ExplodeBlock(Entity ent, ref List<StringCollection> col)
        {
            try
            {
                if (ent is BlockReference)
                {
                    BlockReference brChild = (BlockReference)ent;
                    SetAttributes(brChild, ref col);
                    ExplodedNested(brChild, ref col);
                }

                DBObjectCollection dbObjColl1 = new DBObjectCollection();
                if (!(ent is Autodesk.ProcessPower.PnIDObjects.LineSegment))
                {
                    ExplodedNested(ent, ref col);
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes the collected entities to an .l7sf file. With move-to-origin on, the user first
        /// picks a reference point, and LINKo7PLANTGV.TransVec becomes the vector from the
        /// transformed point to the origin; for example, (100,50,0) gives (-100,-50,0). Cancelling
        /// the prompt ends the export with no file and no message.
        /// </summary>
        public void ProgressAllObjectIds(string FilePath)
        {
            if (LINKo7PLANTGV.bMoveToOrigin)
            {
                Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                PromptPointOptions ppo = new PromptPointOptions("\nSpecify a reference point on an entity:");
                PromptPointResult ppr = ed.GetPoint(ppo);
                Point3d ppt;

                if (ppr.Status == PromptStatus.OK)
                {
                    ppt = ppr.Value.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
                    LINKo7PLANTGV.TransVec = Point3d.Origin - ppt;
                }
                else
                {
                    return;
                }
            }

            // The shared writer returns whether the file was written, and the result is reported
            // to the user either way.
            var flag = GeneralUtils.ProgressAllObjectIds(FilePath, false);
            if (flag)
            {
                GeneralUtils.DisplayMessage("Export file: " + FilePath + " to Revit was Successful");
            }
            else
            {
                GeneralUtils.DisplayMessage("Export failed 1");
            }

        }

        /// <summary>
        /// Ticks every entity-type topic; the list view is bound to these same objects.
        /// </summary>
        private void CheclAll2_Checked(object sender, RoutedEventArgs e)
        {
            if (PlantFilterList.Count > 0)
            {
                foreach (Topic name in PlantFilterList)
                    name.IsChecked = true;
            }
            else
            {
                foreach (Topic name in PlantFilterList)
                    name.IsChecked = true;
            }
        }

        private void UnCheclAll2_Checked(object sender, RoutedEventArgs e)
        {
            if (PlantFilterList.Count > 0)
            {
                foreach (Topic name in PlantFilterList)
                    name.IsChecked = false;
            }
            else
            {
                foreach (Topic name in PlantFilterList)
                    name.IsChecked = false;
            }
        }

        private void CheckNameLevel_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckNameLevel_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckNameLevelMesh_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void CheckNameLevelMesh_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Gathers entities for the whole-drawing scope. SetPlantEntities runs on the drawing with
        /// every entity-type topic and, when xrefs are included, on a side database for each xref
        /// path.
        /// </summary>
        private void SelectAllinDWG(Database Db)
        {
            List<SelectedEntity> _Ids = new List<SelectedEntity>();
            List<Topic> lstall = new List<Topic>();
            foreach (var v in PlantFilterList)
            {
                lstall.Add(v);
            }

            GeneralUtils.SetPlantEntities(ref _Ids, Db, false, lstall);
            if (LINKo7PLANTGV._bIncludeXrefs)
            {
                List<string> xisolatedpaths = new List<string>();
                List<string> xnames = new List<string>();
                GeneralUtils.SetAllXrefsEntities(ref xisolatedpaths, ref xnames);
                foreach (string xpath in xisolatedpaths)
                {
                    try
                    {
                        // A side database with no default content and no document.
                        // CloseInput(true) reads the whole file in so the file can be released.
                        // Any xref that fails to open or read is skipped without a message.
                        Database xDb = new Database(false, true);
                        xDb.ReadDwgFile(xpath, AcadDb.FileOpenMode.OpenForReadAndReadShare, true, "");
                        xDb.CloseInput(true);
                        _DBIds = ExportUtils.GetCurrentDrawingIds(xDb, acDoc, 1, false);
                        _Ids = new List<SelectedEntity>();
                        lstall = new List<Topic>();
                        foreach (var v in PlantFilterList)
                        {
                            lstall.Add(v);
                        }
                        GeneralUtils.SetPlantEntities(ref _Ids, xDb, false, lstall);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Picks the root folder of the drawing tree, starting in the folder of the project's
        /// DataLinksManager name when a Plant project is open. The choice becomes _sRoot, is saved
        /// under PLNTDWGPath, and the tree is rebuilt from it.
        /// </summary>
        private void DWGbrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
                Autodesk.ProcessPower.ProjectManager.Project prj = Autodesk.ProcessPower.ProjectManager.PnPProjectUtils.GetProjectPartForCurrentDocument();
                if (prj != null)
                {
                    try
                    {
                        string dwgFolder = System.IO.Path.GetDirectoryName(prj.DataLinksManager.Name);
                        dlg.SelectedPath = dwgFolder;
                    }
                    catch { }
                }
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _sRoot = DWGPath.Text = dlg.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings", "PLNTDWGPath", dlg.SelectedPath);
                    ListFolders();
                }
            }
            catch { }
        }

        /// <summary>
        /// Picks the folder for one-file-per-drawing batch output. The constructor restores it from
        /// PLNTFileLocation_Folder only if the folder still exists.
        /// </summary>
        private void Batchbrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();

                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    BarcPath.Text = dlg.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings", "PLNTFileLocation_Folder", dlg.SelectedPath);
                }
            }
            catch { }
        }

        /// <summary>
        /// Picks the combined batch file. The registry keeps the full file name, while the box
        /// shows it without its extension.
        /// </summary>
        private void browseComb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                dlg.Filter = "PLANTo3 Standard Format (*.l7sf)|*.l7sf";

                dlg.FilterIndex = 2;
                dlg.RestoreDirectory = true;

                if (dlg.ShowDialog() == true)
                {
                    PathComb.Text = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dlg.FileName), System.IO.Path.GetFileNameWithoutExtension(dlg.FileName));
                    GeneralUtils.WriteToRegistry("Settings", "PLNTPathComb", dlg.FileName);
                }
            }
            catch { }
        }

        private void ck1_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ck1_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Depth-first walk that adds every ticked drawing node to the two batch lists. Folder
        /// nodes only pass the walk on to their children; a folder's own tick counts only through
        /// the cascade in the checkbox handlers.
        /// </summary>
        void AddToDwgs(ObservableCollection<TVDWGNode> Nodes)
        {
            foreach (var item in Nodes)
            {
                if (item.bIsDWG)
                {
                    if (item.IsSelected)
                    {
                        _ProjectFiles1.Add(item.Name);
                        _ProjectFilesPath1.Add(item.FullPath);
                    }
                }
                else
                {
                    if (item.Nodes.Count > 0)
                        AddToDwgs(item.Nodes);
                }
            }
        }

        /// <summary>
        /// Validates the batch target, collects the ticked drawings and runs ProcessAllPlant. The
        /// lists are cleared first so a second click does not add drawings twice. Any exception is
        /// swallowed, leaving the dialog open without a message.
        /// </summary>
        private void BatchOKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _ProjectFiles1.Clear();
                _ProjectFilesPath1.Clear();
                if (Combined.IsChecked == true)
                {
                    // Combined mode needs a non-blank file name; individual mode needs an existing
                    // folder.
                    batchFilePath = PathComb.Text;
                    if (batchFilePath.Trim().Length == 0)
                    {
                        GeneralUtils.DisplayMessage("Export Combined File Name cannot be null");
                        return;
                    }
                    // The box shows the name without its extension, which is added as for a
                    // single export.
                    if (ExportToRevitRadio.IsChecked == true && !batchFilePath.ToUpper().Contains(".L7SF"))
                        batchFilePath += ".l7sf";
                }
                else
                {
                    batchFileFolder = BarcPath.Text;
                    if (!Directory.Exists(batchFileFolder))
                    {
                        GeneralUtils.DisplayMessage("Export Individual Files Folder doesn't exist");
                        return;
                    }
                }
                // Top-level nodes are handled here the same way AddToDwgs handles deeper levels.
                foreach (var item in TVItems)
                {
                    if (item.bIsDWG)
                    {
                        if (item.IsSelected)
                        {
                            _ProjectFiles1.Add(item.Name);
                            _ProjectFilesPath1.Add(item.FullPath);
                        }
                    }
                    else
                    {
                        if (item.Nodes.Count > 0)
                            AddToDwgs(item.Nodes);
                    }
                }

                // An empty selection stops the run before any drawing is opened.
                if (_ProjectFilesPath1.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No files have been checked");
                    return;
                }

                ProcessAllPlant();
                Close();
            }
            catch { }
        }

        private void ExportMesh_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void ExportMesh_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void BatchCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only one batch target can be browsed at a time: the combined file when Combined is
        /// ticked, the output folder otherwise.
        /// </summary>
        private void Combined_Checked(object sender, RoutedEventArgs e)
        {
            Batchbrowse.IsEnabled = false;
            browseComb.IsEnabled = true;
        }

        private void Combined_Unchecked(object sender, RoutedEventArgs e)
        {
            Batchbrowse.IsEnabled = true;
            browseComb.IsEnabled = false;
        }

        /// <summary>
        /// Unticking a folder node unticks its direct child nodes; a node without children is left
        /// as it is.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            TVDWGNode FI = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (FI != null)
            {
                if (FI.Nodes.Count > 0)
                {
                    foreach (var item in FI.Nodes)
                    {
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Ticking a folder node ticks its direct child nodes in the same way.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            TVDWGNode FI = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (FI != null)
            {
                if (FI.Nodes.Count > 0)
                {
                    foreach (var item in FI.Nodes)
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fills item with the sub-folders of directoryInfo, each built recursively, followed by
        /// its .dwg files, and returns the same item. Folder paths end with a backslash; drawing
        /// nodes are dark blue and marked bIsDWG. The extension test ignores case, so Unit.DWG is
        /// listed. If reading a folder throws, for example for lack of access, the node keeps what
        /// was added so far.
        /// </summary>
        private TVDWGNode CreateDirectoryNode(System.IO.DirectoryInfo directoryInfo, ref TVDWGNode item)
        {
            try
            {
                foreach (var subDirectoryInfo in directoryInfo.GetDirectories())
                {
                    TVDWGNode newitem = new TVDWGNode();
                    newitem.FullPath = subDirectoryInfo.FullName + "\\";
                    newitem.Name = subDirectoryInfo.Name;
                    item.Nodes.Add(CreateDirectoryNode(subDirectoryInfo, ref newitem));
                }
                foreach (var fileInfo in directoryInfo.GetFiles())
                {
                    if (System.IO.Path.GetExtension(fileInfo.Name).Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TVDWGNode newitem = new TVDWGNode();
                        newitem.ForeColor = System.Windows.Media.Brushes.DarkBlue;
                        newitem.bIsDWG = true;
                        newitem.Name = fileInfo.Name;
                        newitem.FullPath = fileInfo.FullName;
                        item.Nodes.Add(newitem);
                    }
                }
                return item;
            }
            catch
            {
                return item;
            }
        }

        /// <summary>
        /// Builds the top level of the tree from path in the same way: folders first, each filled
        /// by CreateDirectoryNode, then the .dwg files. Folders with no drawings are still listed.
        /// An error ends the listing silently, keeping the nodes added so far.
        /// </summary>
        private void ListDirectory(string path)
        {
            try
            {
                var rootDirectoryInfo = new System.IO.DirectoryInfo(path);
                foreach (var directoryInfo in rootDirectoryInfo.GetDirectories())
                {
                    TVDWGNode item = new TVDWGNode();
                    item.FullPath = directoryInfo.FullName + "\\";
                    item.Name = directoryInfo.Name;
                    CreateDirectoryNode(directoryInfo, ref item);
                    TVItems.Add(item);
                }
                foreach (var fileInfo in rootDirectoryInfo.GetFiles())
                {
                    if (System.IO.Path.GetExtension(fileInfo.Name).Equals(".dwg", StringComparison.CurrentCultureIgnoreCase))
                    {
                        TVDWGNode item = new TVDWGNode();
                        item.ForeColor = System.Windows.Media.Brushes.DarkBlue;
                        item.bIsDWG = true;
                        item.Name = fileInfo.Name;
                        item.FullPath = fileInfo.FullName;
                        TVItems.Add(item);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the tree from _sRoot. The old binding is removed first; if the folder does not
        /// exist, the tree stays empty and DWGPath keeps its previous text.
        /// </summary>
        private void ListFolders()
        {
            try
            {
                this.TVItems = new ObservableCollection<TVDWGNode>();
                tvParameters.ItemsSource = null;
                if (!Directory.Exists(_sRoot))
                    return;

                ListDirectory(_sRoot);
                tvParameters.ItemsSource = TVItems;
                this.DWGPath.Text = _sRoot;
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Exports each ticked drawing. A drawing already open in AutoCAD is read through its
        /// document's database; any other is read from disk into a side database. In individual
        /// mode, each drawing is written to &lt;name&gt;.l7sf in the batch folder right after its
        /// entities are gathered, and LINKo7PLANTGV._databaseIds is then cleared so the next
        /// drawing starts empty. In combined mode, the entities build up across drawings and one
        /// file is written at the end.
        /// </summary>
        void ProcessAllPlant()
        {
            try
            {
                int i = 0;
                // Clears the shared lists before the run so nothing from an earlier export is
                // written again.
                LINKo7PLANTGV._DWGNames.Clear();
                LINKo7PLANTGV._DWGDBs.Clear();
                LINKo7PLANTGV._databaseIds.Clear();
                DocumentCollection acDocMgr = AcadApp.DocumentManager;

                ObjectIdCollection sourceIds = new ObjectIdCollection();
                //we need to see if the dwg has already been loaded
                foreach (var fileName in _ProjectFilesPath1)
                {
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            bool bFound = false;
                            foreach (Document item in acDocMgr)
                            {
                                // Open documents are matched by full path with case ignored, so
                                // C:\P\A.dwg matches c:\p\a.DWG.
                                if (item.Name.ToUpper().Equals(fileName.ToUpper()))
                                {
                                    try
                                    {
                                        //for this we need to go thru all the three plant filters since items could be duplicated in the tree since while sorting we use the same id to  multiple forest trees
                                        Database xDb = item.Database;
                                        string CompleteData = "";
                                        _DBIds = ExportUtils.GetCurrentDrawingIds(xDb, acDoc, 1, false);
                                        List<SelectedEntity> _Ids = new List<SelectedEntity>();
                                        List<Topic> lstall = new List<Topic>();
                                        foreach (var v in PlantFilterList)
                                        {
                                            lstall.Add(v);
                                        }
                                        GeneralUtils.SetPlantEntities(ref _Ids, xDb, false, lstall);
                                        //Save partial..
                                        if (Combined.IsChecked == false)
                                        {
                                            string filename = System.IO.Path.GetFileNameWithoutExtension(fileName);
                                            // For example, C:\Plant\Area1.dwg with batch folder
                                            // D:\Out is written to D:\Out\Area1.l7sf.
                                            string outfilename = System.IO.Path.Combine(batchFileFolder, filename + ".l7sf");
                                            CreateExportAsync(outfilename, false);
                                            LINKo7PLANTGV._databaseIds.Clear();
                                        }
                                        bFound = true;
                                        break;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }

                            // The drawing is read from disk only when no open document matched it.
                            if (File.Exists(fileName) && !bFound)
                            {
                                try
                                {
                                    var ytmp = System.IO.Path.GetFullPath(fileName);
                                    int ncnt = 0;
                                    foreach (var name in LINKo7PLANTGV._DWGNames)
                                    {
                                        bool f2 = fileName.ToUpper().Equals(name.ToUpper());
                                        ncnt++;
                                    }
                                    Database db = null;
                                    // A side database with no default content, read in shared-read
                                    // mode with no password.
                                    db = new Database(false, false);
                                    db.ReadDwgFile(fileName, AcadDb.FileOpenMode.OpenForReadAndReadShare, false, null);

                                    string CompleteData = "";
                                    _DBIds = ExportUtils.GetCurrentDrawingIds(db, acDoc, 1, false);
                                    List<SelectedEntity> _Ids = new List<SelectedEntity>();
                                    List<Topic> lstall = new List<Topic>();
                                    foreach (var v in PlantFilterList)
                                    {
                                        lstall.Add(v);
                                    }

                                    GeneralUtils.SetPlantEntities(ref _Ids, db, false, lstall);
                                    //Save partial..
                                    if (Combined.IsChecked == false)
                                    {
                                        string filename = System.IO.Path.GetFileNameWithoutExtension(fileName);
                                        string outfilename = System.IO.Path.Combine(batchFileFolder, filename + ".l7sf");
                                        CreateExportAsync(outfilename, false);
                                        LINKo7PLANTGV._databaseIds.Clear();
                                    }
                                }
                                catch (System.Exception)
                                { }
                            }
                        }
                        catch { }
                    }
                    i++;
                }
            }
            catch { }
            // The combined file is written after the loop and outside its error handling, so it is
            // attempted even when the loop stopped on an error.
            if (Combined.IsChecked == true)
            {
                CreateExportAsync(batchFilePath, true);
            }

            // Databases listed in LINKo7PLANTGV._DWGDBs are closed and disposed after the dialog
            // closes.
            Close();
            foreach (Database db in LINKo7PLANTGV._DWGDBs)
            {
                db.CloseInput(false);
                db.Dispose();
            }
        }

        private void IncludeXref_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void IncludeXref_Unchecked(object sender, RoutedEventArgs e)
        {
            LINKo7PLANTGV._bIncludeXrefs = false;
        }

        /// <summary>
        /// Enables or disables the Plant-specific controls together.
        /// </summary>
        void EnablePlantCtrls(bool bval)
        {
            MainTab.IsEnabled = bval;
            IncludeXref.IsEnabled = bval;
            IncludeAcad.IsEnabled = bval;
            MoveToOrigin.IsEnabled = bval;
            Tesselate.IsEnabled = bval;

        }
        /// <summary>
        /// Proposes an output path beside the drawing with the .l7sf extension: C:\Jobs\Unit1.dwg
        /// gives C:\Jobs\Unit1.l7sf. Outside a Plant host, the AutoCAD-entity option is forced on.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                string drawingPath = acDoc.Name;
                string drawingNameWithLk = System.IO.Path.GetFileNameWithoutExtension(drawingPath);

                Path.Text = System.IO.Path.GetDirectoryName(drawingPath) + @"\" + drawingNameWithLk + ".l7sf";

                if (LINKo7PLANTGV._bIncludeAcadEntities)
                    IncludeAcad.IsChecked = true;

                if (LINKo7PLANTGV.IncludeConnector)
                    IncludeConnector.IsChecked = true;

                if (!GeneralUtils.IsAcadPlant())
                {
                    IncludeAcad.IsChecked = true;
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Saves the current options, checks the output path and gathers the entities for the
        /// chosen scope, returning true only when LINKo7PLANTGV._databaseIds ends up non-empty.
        /// Settings are written to the registry before any check, so they are kept even when
        /// validation fails. Some failures show their own message first, so the caller's generic
        /// message may follow a more specific one.
        /// </summary>
        private bool IsValidData()
        {
            try
            {
                string CompleteData = "";
                // Property and entity-type choices are saved only in a Plant host, as one registry
                // value per topic name under PropertiesTypes, EntityTypes and IsMeshed.
                if (GeneralUtils.IsAcadPlant())
                {
                    foreach (Topic topic in LINKo7PLANTGV.PropertyList)
                    {
                        string value = "0";
                        if (topic.IsChecked)
                        {
                            value = "1";
                        }
                        GeneralUtils.WriteToRegistry("PropertiesTypes", topic.Name, value);
                    }
                    foreach (Topic topic in PlantFilterList)
                    {
                        string value = "0";
                        if (topic.IsChecked)
                        {
                            value = "1";
                        }
                        GeneralUtils.WriteToRegistry("EntityTypes", topic.Name, value);
                        value = "0";
                        if (topic.IsMesh)
                        {
                            value = "1";
                        }
                        GeneralUtils.WriteToRegistry("IsMeshed", topic.Name, value);
                    }
                }
                try
                {

                    LINKo7PLANTGV.bIncludeColor = false; if (IncludeColor.IsChecked == true) LINKo7PLANTGV.bIncludeColor = true;
                    GeneralUtils.WriteToRegistry("Settings", "IncludeColor", (IncludeColor.IsChecked == true) ? "1" : "0");
                    GeneralUtils.WriteToRegistry("Settings", "IncludeXref", (IncludeXref.IsChecked == true) ? "1" : "0");
                    GeneralUtils.WriteToRegistry("Settings", "IncludeAcad", (IncludeAcad.IsChecked == true) ? "1" : "0");
                    GeneralUtils.WriteToRegistry("Settings", "Tesselate", (Tesselate.IsChecked == true) ? "1" : "0");
                    GeneralUtils.WriteToRegistry("Settings", "IncludeConnector", (IncludeConnector.IsChecked == true) ? "1" : "0");

                    // Cleared before gathering so entities from an earlier attempt are not carried
                    // over.
                    LINKo7PLANTGV._databaseIds.Clear();
                    FilePath = Path.Text.Trim();
                    if (FilePath.Length == 0)
                    {
                        GeneralUtils.DisplayMessage("File name cannot be null");
                        return false;
                    }
                    // The extension test ignores case and looks anywhere in the path: C:\out\plant
                    // becomes C:\out\plant.l7sf, while a path that already contains .L7SF is kept
                    // as it is.
                    if (ExportToRevitRadio.IsChecked == true && !FilePath.ToUpper().Contains(".L7SF"))
                        FilePath += ".l7sf";

                    LINKo7PLANTGV._bTesselateOnly = false; if (Tesselate.IsChecked == true) LINKo7PLANTGV._bTesselateOnly = true;
                    LINKo7PLANTGV.IncludeConnector = false; if (IncludeConnector.IsChecked == true) LINKo7PLANTGV.IncludeConnector = true;

                    _AllPlnData = new List<FenveLor.HelperClasses.ExportedPartData>();
                    // Scope choice. All covers the whole drawing, plus xrefs when enabled. Select
                    // uses GetCurrentDrawingIds with mode 1 and returns false with no message when
                    // it finds nothing. Visible uses mode 2.
                    if (All.IsChecked == true)
                    {
                        SelectAllinDWG(acCurDb);
                    }
                    else if (Select.IsChecked == true)
                    {
                        _DBIds = ExportUtils.GetCurrentDrawingIds(acCurDb, acDoc, 1, false);
                        if (_DBIds.Count > 0)
                        {
                            //for this we need to go thru all the three plant filters since items could be duplicated in the tree since while sorting we use the same id to  multiple forest trees
                            CompleteData = "";
                            List<SelectedEntity> _Ids = _DBIds;
                            List<Topic> lstall = new List<Topic>();
                            foreach (var v in PlantFilterList)
                            {
                                lstall.Add(v);
                            }

                            GeneralUtils.SetPlantEntities(ref _Ids, acCurDb, false, lstall);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if (Visible.IsChecked == true)
                    {
                        CompleteData = "";
                        _DBIds = ExportUtils.GetCurrentDrawingIds(acCurDb, acDoc, 2, false);
                        List<SelectedEntity> _Ids = _DBIds;
                        List<Topic> lstall = new List<Topic>();
                        foreach (var v in PlantFilterList)
                        {
                            lstall.Add(v);
                        }

                        GeneralUtils.SetPlantEntities(ref _Ids, acCurDb, false, lstall);
                    }
                    // Whatever the scope, the export goes ahead only if at least one entity group
                    // was collected.
                    if (LINKo7PLANTGV._databaseIds.Count == 0)
                    {
                        GeneralUtils.DisplayMessage("No entities have been found");
                        return false;
                    }
                    return true;
                }
                catch (System.Exception ex)
                {
                    GeneralUtils.DisplayMessage("Error 28: " + ex.Message);
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 29: " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Builds the entity-type names, lets GeneralUtils fill LINKo7PLANTGV.EntityList from them,
        /// and copies that list into PlantFilterList. The view is unbound before the clear and
        /// rebound to a sorted copy only when the list is not empty, so an empty list leaves the
        /// view blank.
        /// </summary>
        private void SetEntityTypes()
        {
            List<string> alltypes = new List<string>();

            GeneralUtils.SetAllTypes(ref alltypes);
            GeneralUtils.SetEntityList(alltypes);

            this.TypesListView.ItemsSource = null;
            PlantFilterList.Clear();
            foreach (var v in LINKo7PLANTGV.EntityList)
            {
                PlantFilterList.Add(v);
            }
            if (PlantFilterList.Count > 0)
            {
                this.TypesListView.ItemsSource = PlantFilterList.OrderBy(x => x.Name).ToList();
            }
        }

        /// <summary>
        /// Shows the Revit-only options and hides the XData option. It returns early while
        /// ExportXdata is not yet available.
        /// </summary>
        private void ExportToRevitRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (this.ExportXdata == null) return;
            this.ExportXdata.Visibility = System.Windows.Visibility.Collapsed;
            this.MoveToOrigin.Visibility = System.Windows.Visibility.Visible;
            this.Tesselate.Visibility = System.Windows.Visibility.Visible;
            this.IncludeColor.Visibility = System.Windows.Visibility.Visible;
            this.IncludeAcad.Visibility = System.Windows.Visibility.Visible;
            this.ExportMesh.Visibility = System.Windows.Visibility.Visible;
            this.h2.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Mirror of the Revit handler: shows the XData option and hides the options that apply
        /// only to Revit output.
        /// </summary>
        private void ExportToCadRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (this.ExportXdata == null) return;
            this.ExportXdata.Visibility = System.Windows.Visibility.Visible;
            this.MoveToOrigin.Visibility = System.Windows.Visibility.Collapsed;
            this.Tesselate.Visibility = System.Windows.Visibility.Collapsed;
            this.IncludeColor.Visibility = System.Windows.Visibility.Collapsed;
            this.IncludeAcad.Visibility = System.Windows.Visibility.Collapsed;
            this.ExportMesh.Visibility = System.Windows.Visibility.Collapsed;
            this.h2.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Registers the EXPORTPLANTO3XDATA application name in the destination database if it is
        /// not there yet, because XData can only be attached under a registered name. The table is
        /// opened for write only when a record has to be added.
        /// </summary>
        private void AddXDataApp(Transaction tr, Database destDb)
        {
            RegAppTable rat = (RegAppTable)tr.GetObject(destDb.RegAppTableId, OpenMode.ForRead, false);
            string appName = "EXPORTPLANTO3XDATA";
            if (!rat.Has(appName))
            {
                rat.UpgradeOpen();
                RegAppTableRecord ratr = new RegAppTableRecord();
                ratr.Name = appName;
                rat.Add(ratr);
                tr.AddNewlyCreatedDBObject(ratr, true);
            }
        }

        /// <summary>
        /// Copies each cloned entity's property strings into XData on its clone. The mapping pairs
        /// source ids with clone ids; each source id is looked up in exprts, and the first match
        /// wins. Pairs that were not cloned or have no match get nothing. Three properties give a
        /// four-entry buffer: the 1001 application name followed by three 1000 strings. A failure
        /// on one object is skipped, and all writes are committed together at the end.
        /// </summary>
        private void ExportXData(Database destDb, IdMapping mapping, List<ExportEntity> exprts)
        {
            using (Transaction destTrans = destDb.TransactionManager.StartTransaction())
            {
                AddXDataApp(destTrans, destDb);
                foreach (IdPair ids in mapping)
                {
                    if (ids.IsCloned)
                    {
                        ExportEntity xptEnt = null;
                        ObjectId keyId = ids.Key;
                        bool haveEnt = false;
                        foreach (ExportEntity ent in exprts)
                        {
                            if (keyId == ent.ID)
                            {
                                haveEnt = true;
                                xptEnt = ent;
                                break;
                            }
                        }

                        try
                        {
                            if (haveEnt && xptEnt != null)
                            {
                                DBObject dbObject = destTrans.GetObject(ids.Value, OpenMode.ForWrite);
                                TypedValue[] tvs = new TypedValue[xptEnt.Properties.Count + 1];
                                int cnt = 1;

                                tvs[0] = new TypedValue(1001, "EXPORTPLANTO3XDATA");

                                foreach (string sprop in xptEnt.Properties)
                                {
                                    tvs[cnt] = new TypedValue(1000, sprop);
                                    cnt++;
                                }
                                ResultBuffer rBuf = new ResultBuffer(tvs);
                                dbObject.XData = rBuf;
                                rBuf.Dispose();
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                destTrans.Commit();
            }
        }

        /// <summary>
        /// Saves the active drawing, then runs -EXPORTTOAUTOCAD and answers its prompts in order,
        /// first with 2018 and then with the output path. Any exception is shown as a message.
        /// </summary>
        private async Task RunAsync(string FilePath)
        {
            try
            {
                Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                await ed.CommandAsync("_.QSAVE");
                await ed.CommandAsync("_.-EXPORTTOAUTOCAD");
                await ed.CommandAsync("2018");
                await ed.CommandAsync(FilePath);
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the collected entities to a new DWG at FilePath. Each DatabaseIds group is cloned
        /// separately because WblockCloneObjects needs all source ids from one database, ids.db.
        /// Clones land in model space. With DuplicateRecordCloning.Ignore, a symbol-table record
        /// whose name already exists in the destination, such as a layer, keeps the destination's
        /// version. Empty groups are skipped, the file is saved in the newest DWG format, and
        /// errors show the full exception text.
        /// </summary>
        private void ProgressAllObjectIds_CADAsync(string FilePath)
        {
            try
            {
                // Create a new temporary AutoCAD database (destination):
                using (Database destDb = new Database(true, true))
                {
                    // Get the model space object id of the destination database:
                    ObjectId destModelSpaceId = SymbolUtilityServices.GetBlockModelSpaceId(destDb);

                    foreach (DatabaseIds ids in LINKo7PLANTGV._databaseIds)
                    {
                        // Create the source IdMapping and ObjectIdCollection objects:
                        IdMapping acIdMap1 = new IdMapping();
                        ObjectIdCollection srcIds = new ObjectIdCollection();
                        List<ExportEntity> exprts = new List<ExportEntity>();
                        foreach (ExportEntity ent in ids._AllExportEnts)
                        {
                            ObjectId Id = ent.ID;
                            srcIds.Add(Id);
                            exprts.Add(ent);
                        }

                        if (srcIds.Count != 0)
                        {
                            ids.db.WblockCloneObjects(srcIds, destModelSpaceId, acIdMap1, DuplicateRecordCloning.Ignore, false);
                            if (ExportXdata.IsChecked == true)
                            {
                                ExportXData(destDb, acIdMap1, exprts);
                            }
                        }
                    }

                    // Save the new dwg file
                    destDb.SaveAs(FilePath, DwgVersion.Newest);
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.ToString());
            }
        }

        /// <summary>
        /// Writes the current LINKo7PLANTGV._databaseIds to sfile in the format chosen by the radio
        /// buttons. For Revit output, nothing is written or shown when no entities were collected;
        /// otherwise a message reports success or failure.
        /// </summary>
        private void CreateExportAsync(string sfile, bool bShow)
        {
            if (ExportToRevitRadio.IsChecked == true)
            {
                if (LINKo7PLANTGV._databaseIds.Count > 0)
                {
                    var flag = GeneralUtils.ProgressAllObjectIds(sfile, false);
                    if (flag)
                    {
                        GeneralUtils.DisplayMessage("Export file: " + sfile + " to Revit was Successful");
                    }
                    else
                    {
                        GeneralUtils.DisplayMessage("Export failed 1");
                    }
                }
            }
            else
            {
                if (ExportXdata.IsChecked != false)
                {
                    ProgressAllObjectIds_CADAsync(sfile);
                }
            }
        }

        /// <summary>
        /// Holds the document lock only while the command sequence runs and releases it once the
        /// sequence has finished.
        /// </summary>
        private async Task ExportPlainDWGAsync(string filePath)
        {
            AcadLib.LockDocument();
            await RunAsync(filePath);
            AcadLib.UnLockDocument(true);
        }

        /// <summary>
        /// Runs a single export. At least one entity type must be ticked and IsValidData must
        /// succeed, otherwise the dialog stays open. The mixed-mode, move-to-origin and
        /// AutoCAD-entity options are copied into LINKo7PLANTGV after validation and before
        /// writing. The dialog then closes on success, on an export exception, and on any other
        /// error after showing it.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cleared first so entities from an earlier export are not written again.
                LINKo7PLANTGV._databaseIds.Clear();
                int n = 0;
                foreach (var name in PlantFilterList)
                {
                    if (name.IsChecked) n++;
                }
                if (n == 0)
                {
                    GeneralUtils.DisplayMessage("No Entity Type(s) have been checked!");
                    return;
                }
                if (!IsValidData())
                {
                    GeneralUtils.DisplayMessage("No Entities have been selected or invalid selection!");
                    return;
                }
                LINKo7PLANTGV.MixedMode = false;
                if (this.MixedMode.IsChecked == true) LINKo7PLANTGV.MixedMode = true;
                LINKo7PLANTGV.bMoveToOrigin = false;
                if (MoveToOrigin.IsChecked == true) LINKo7PLANTGV.bMoveToOrigin = true;

                LINKo7PLANTGV._bIncludeAcadEntities = false;
                if (IncludeAcad.IsChecked == true) LINKo7PLANTGV._bIncludeAcadEntities = true;
                try
                {
                    if (ExportToRevitRadio.IsChecked == true)
                    {
                        ProgressAllObjectIds(FilePath);
                    }
                    else
                    {
                        ProgressAllObjectIds_CADAsync(FilePath);
                    }
                }
                catch
                {
                    Close();
                }

                Close();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
                Close();
            }
        }
    }
}
