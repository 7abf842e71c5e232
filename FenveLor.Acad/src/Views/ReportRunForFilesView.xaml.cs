using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.DataLinks;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcCm = Autodesk.AutoCAD.Colors;
using AcCol = System.Collections.Generic;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcDbMgd = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcGi = Autodesk.AutoCAD.GraphicsInterface;
using AcGs = Autodesk.AutoCAD.GraphicsSystem;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcIntLib = Autodesk.AutoCAD.Internal;
using AcLm = Autodesk.AutoCAD.LayerManager;
using PlantInstance = Autodesk.ProcessPower.PlantInstance;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.ProjectManager;
using System.Xml.Serialization;
using System.Xml;
using FenveLor.Models;
using System.Collections;
using System.Globalization;
using FenveLor.HelperClasses;
using System.Data;

using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.P3dProjectParts;

namespace FenveLor.Views
{
    public partial class ReportRunForFilesView : Window
    {

        public bool SelectObject = false;
        /// <summary>
        /// Set to true by OKButton_Click once a checked drawing path exists on disk, and to false
        /// by the Close button, so a caller can read it after the window closes.
        /// </summary>
        public bool OK = false;

        /// <summary>
        /// The currency picked in CurrencyListBox; when a run starts, its Symbol replaces the label
        /// held in currency.
        /// </summary>
        private CurrencyData curCurrency = null;
        /// <summary>
        /// ISO currency code to currency symbol, built by CurrencyTools before the constructor
        /// turns it into currncyList.
        /// </summary>
        IDictionary<string, string> map;
        /// <summary>
        /// Data-links manager of the project's Piping part; set by each run handler, and
        /// ProgressAllObjectIds does nothing while it is null.
        /// </summary>
        private DataLinksManager _dlm;
        /// <summary>
        /// Set true once any entity has been attempted in ProgressAllObjectIds; a report only opens
        /// when it is true and AllEntityProperyDict has entries.
        /// </summary>
        private bool _bSuccess = false;
        /// <summary>
        /// Root nodes of the drawing tree; ListFolders replaces the whole collection each time the
        /// root folder changes.
        /// </summary>
        private ObservableCollection<TVDWGNode> TVItems = new ObservableCollection<TVDWGNode>();
        /// <summary>
        /// Parallel name and path lists that ListFiles publishes to LINKo7PLANTGV; index i in one
        /// matches index i in the other.
        /// </summary>
        private List<string> ProjectFiles = new List<string>();
        private List<string> ProjectFilesPath = new List<string>();
        
        /// <summary>
        /// Every property name seen during a run, seeded with Count, Volume, Cost and UnitPrice; it
        /// becomes the Topic list given to the report and is shown by the filter dialog.
        /// </summary>
        public HashSet<string> allkeys = new HashSet<string>();
        /// <summary>
        /// Pricing XML path, taken from the PricingFilePath text box when a run starts.
        /// </summary>
        private String spricefile = "";
        /// <summary>
        /// Folder whose drawings are shown in the tree: the project folder at start, or the folder
        /// chosen in DWGbrowse_Click.
        /// </summary>
        private String _sRoot = "";
        /// <summary>
        /// Unit prices from the pricing file; it stays empty when no file is given, so
        /// SetEntityData skips pricing.
        /// </summary>
        private PricingXML _PricingXML = new PricingXML();
        /// <summary>
        /// Currencies sorted by Name; after sorting, its order is the order of the CurrencyListBox
        /// items, which CurrencyListBox_SelectionChanged relies on when it indexes by
        /// SelectedIndex.
        /// </summary>
        IList<CurrencyData> currncyList = new List<CurrencyData>();
        /// <summary>
        /// Row-id arrays of drawings read from disk, kept in step with LINKo7PLANTGV._DWGNames and
        /// _DWGDBs.
        /// </summary>
        private List<PnPRowIdArray> _PRowIdArrays = new List<PnPRowIdArray>();


        /// <summary>
        /// Builds the window state: the drawing tree from the project folder, the saved pricing
        /// path if that file still exists, and the currency list with a selection restored from the
        /// registry.
        /// </summary>
        public ReportRunForFilesView()
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png") as System.Windows.Media.ImageSource;
            Title = "[PLANTo3] Select project files";
            h1.Header = "Project Files";
            OKButton.Content = "Run for Selected Files";
            CancelButton.Content = "Close";

            SetProjectFile();
            // This local hides the field of the same name; the field is filled later from
            // PricingFilePath.Text when a run starts.
            string spricefile = ""; ;
            if (GeneralUtils.ReadFromRegistry("PricingFilePath", "Path", ref spricefile))
            {
                if (File.Exists(spricefile))
                {
                    PricingFilePath.Text = spricefile;
                }
            }

            LINKo7PLANTGV.bCalledFromModify = false;

            CurrencyTools();
            int stdindx = 0;
            int i = 0;
           
            // Each map entry becomes a CurrencyData, with Name as the ISO code and Symbol as the
            // local currency sign.
            foreach (KeyValuePair<string, string> pair in map)
            {
                CurrencyData dat = new CurrencyData();
                dat.Name = pair.Key;
                dat.Symbol = pair.Value;
                dat.idefindesx = i;
                currncyList.Add(dat);
            }


            // Sorting by ISO code fixes the single order that both the list box items and
            // currncyList follow from here on.
            currncyList = currncyList.OrderBy(pet => pet.Name).ToArray(); ;
            int sindex = 0;
            CurrencyListBox.Items.Clear();
            foreach (CurrencyData val in currncyList)
            {
                // Labels take the form Name [Symbol], for example USD [$]; stdindx remembers where
                // that label falls so it can serve as the default.
                string s1 = val.Name + " [" + val.Symbol + "]";
                if (s1.Equals("USD [$]"))
                    stdindx = sindex;
                CurrencyListBox.Items.Add(s1);
                sindex++;
            }
            string st = "";
            // A saved label selects the matching item and returns early. A saved label with no
            // match leaves nothing selected, and only a missing registry value falls back to USD,
            // or to index 0 if USD is absent. Setting SelectedIndex raises
            // CurrencyListBox_SelectionChanged, which stores curCurrency and writes the label
            // back.
            if (GeneralUtils.ReadFromRegistry("BOM", "CURRENCY", ref st))
            {
                int index = 0;
                foreach (CurrencyData val in currncyList)
                {
                    string s1 = val.Name + " [" + val.Symbol + "]";
                    if (s1.Equals(st))
                    {
                        CurrencyListBox.SelectedIndex = index;
                        return;
                    }
                    index++;
                }
            }
            else
                CurrencyListBox.SelectedIndex = stdindx;
        }
        /// <summary>
        /// Builds map from every specific culture that RegionInfo accepts; cultures on which it
        /// throws become null and are filtered out. Grouping by ISO code keeps one entry per
        /// currency, and the symbol of the first region in each group wins, so every region using
        /// EUR yields a single EUR entry.
        /// </summary>
        void CurrencyTools()
        {
            map = CultureInfo.GetCultures(CultureTypes.AllCultures)
            .Where(c => !c.IsNeutralCulture)
            .Select(culture =>
            {
                try
                {
                    return new RegionInfo(culture.Name);
                }
                catch
                {
                    return null;
                }
            })
            .Where(ri => ri != null)
            .GroupBy(ri => ri.ISOCurrencySymbol)
            .ToDictionary(x => x.Key, x => x.First().CurrencySymbol);
        }
        /// <summary>
        /// Enables the connector choice and stores 1 under Settings/IncludeBOMConnector so the
        /// choice survives the session.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Connectorombo.IsEnabled = true;
            GeneralUtils.WriteToRegistry("Settings", "IncludeBOMConnector", "1");
        }
        /// <summary>
        /// Disables the connector choice and stores 0 under the same registry value.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Connectorombo.IsEnabled = false;
            GeneralUtils.WriteToRegistry("Settings", "IncludeBOMConnector", "0");
        }

        /// <summary>
        /// Closes without running anything, so OK stays false for the caller.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void CheckNameLevel_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckNameLevel_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Parses a length string in the unit style of the saved report units: architectural for
        /// inch or foot, so feet-and-inch text can be read, and decimal otherwise. Used for the
        /// three footing dimensions.
        /// </summary>
        double GetLengthD1(string s1)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch ||
                LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                return Autodesk.AutoCAD.Runtime.Converter.StringToDistance(s1, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Architectural);
            return Autodesk.AutoCAD.Runtime.Converter.StringToDistance(s1, Autodesk.AutoCAD.Runtime.DistanceUnitFormat.Decimal);
        }
        /// <summary>
        /// Reads every collected entity of every drawing inside one transaction per database and
        /// feeds each one to ProcessOneEntity. ij counts databases and becomes each record's
        /// DocIndex, so records from the first drawing get 0, from the second 1, and so on; it
        /// advances even when a drawing fails.
        /// </summary>
        void ProgressAllObjectIds(List<DatabaseIds> allObjectIds)
        {
          if (_dlm == null)
                return;
            // allkeys starts over with the four report columns that do not come from entity
            // properties.
            allkeys.Clear();
            allkeys.Add("Count");
            allkeys.Add("Volume");
            allkeys.Add("Cost");
            allkeys.Add("UnitPrice");
            int i = 0;
            int ij = 0;
            List<PlantItemBOM> connCol = new List<PlantItemBOM>();
          
            foreach (DatabaseIds val in allObjectIds)
            {
                // The transaction is only read from and is disposed without a commit.
                using (Transaction tr = val.db.TransactionManager.StartTransaction())
                {
                   
                    try
                    {
                        Database Db = val.db;

                        i = val._AllExportEnts.Count;
                        int k = 0;
                        int remainder = 0;
                        if (i >= 100)
                            remainder = i / 100;
                        int currRemainder = 0;
                        int cntRemider = 0;
                        if (i < 100)
                            currRemainder = cntRemider;
                        // The status-bar meter runs from 0 to this drawing's entity count and
                        // moves by cntRemider, one step per entity.
                        GeneralUtils.acedSetStatusBarProgressMeter("Getting " + i.ToString()
                                       + " Entities", 0, i);
                        foreach (ExportEntity val1 in val._AllExportEnts)
                        {
                            if (i < 100)
                                currRemainder = cntRemider;
                            if (k < remainder)
                            {
                                k++;
                            }
                            else
                            {
                                k = 0;
                                currRemainder++;
                            }
                            cntRemider++;


                            GeneralUtils.acedSetStatusBarProgressMeterPos(cntRemider);
                            // Erased objects are opened as well, which is what the last true
                            // argument asks for. Anything that is not an Entity is skipped, and
                            // so is an entity whose reading fails.
                            try
                            {
                                Entity acEnt = tr.GetObject(val1.ID, OpenMode.ForRead, false, true) as Entity;
                                if (acEnt != null)
                                {
                                    ProcessOneEntity(val1.ID, acEnt, ij);
                                }
                            }
                            catch
                            {
                            }
                            // Set after every attempt, including reads that threw, so any drawing
                            // with entities marks the run as successful.
                            _bSuccess = true;
                        }
                        // Runs after each drawing, over everything collected so far, so records
                        // from earlier drawings are matched again.
                        SetAllMatchingIds();
                        GeneralUtils.acedRestoreStatusBar();
                    }
                    catch
                    {
                        ;
                    }
                    ij++;
                }
            }
        }
        /// <summary>
        /// For each record in AllEntityProperyDict, finds the AllNames group whose ID equals the
        /// record's key and gives the record that group's AllMatchingIds; both branches test the
        /// same equality. Example: three pipes named alike with row ids 10, 11 and 12 form one
        /// group with ID 10 and ids [10, 11, 12]; record 10 receives that list, while records 11
        /// and 12 find no group with their id and keep what they had.
        /// </summary>
        void SetAllMatchingIds()
        {
            foreach (KeyValuePair<int, MaterialData> p in AllEntityProperyDict)
            {
              int k =p.Key;
                foreach (KeyValuePair<string, EntityDataExt> p1 in AllNames)
                {
                    EntityDataExt e = p1.Value;
                    if (p.Value.CobbectorIP > 0 || p.Value.IsConnector)
                    {
                        if (e.ID != k)
                            continue;
                        p.Value.AllMatchingIds=e.AllMatchingIds;
                        break;
                    }
                    else
                    {
                        if (e.ID == k)
                        {
                            p.Value.AllMatchingIds = e.AllMatchingIds;
                            break;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// Batch run: collects the checked drawings from the tree, gets a database for each,
        /// gathers entities, builds the totals and shows the report. Any exception in the main
        /// block is swallowed and the window still closes.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (PlantInstance.PlantApplication.CurrentProject == null)
                return;
            // Cleared first because SelectAllinDWG and the reading loop below both add to this
            // shared list.
            LINKo7PLANTGV._databaseIds.Clear();
            spricefile = PricingFilePath.Text;
            // A blank path means no pricing; a missing file is reported but the run goes on
            // without prices; otherwise _PricingXML is loaded.
            if (spricefile.Trim().Length > 0)
            {
                if (!File.Exists(spricefile))
                {
                    GeneralUtils.DisplayMessage("Pricing File :" + spricefile + " doesn't exist. No pricing update will take place.");
                }
                else
                {
                    DeSerializePricing();
                }
            }
            try
            {
                _bSuccess = false;
                // Only root nodes are visited here: a root drawing is added when checked, and a
                // folder hands its children to GeneralUtils.AddToDwgs.
                foreach (TVDWGNode node in TVItems)
                {
                    if (node.bIsDWG)
                    {
                        if (node.IsSelected)
                        {

                            LINKo7PLANTGV._ProjectFiles1.Add(node.Name);
                            LINKo7PLANTGV._ProjectFilesPath1.Add(node.FullPath);
                        }
                    }
                    else
                    {
                        if (node.Nodes.Count > 0)
                            GeneralUtils.AddToDwgs(node.Nodes);
                    }
                }
                // With nothing checked the handler ends early and the window stays open.
                if (LINKo7PLANTGV._ProjectFilesPath1.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No files have been checked");
                    return;
                }
                // currency holds the list label, such as USD [$]; the run uses just the symbol, so
                // it becomes $, and a blank value also becomes $.
                if (curCurrency != null)
                    currency = curCurrency.Symbol;
                if (currency.Trim().Length == 0)
                    currency = "$";
                // SentFromBOM stays true while drawings are read and entities selected, and is
                // reset after ProgressAllObjectIds.
                LINKo7PLANTGV.SentFromBOM = true;
                int i = 0;
                LINKo7PLANTGV._DWGNames.Clear();
                _PRowIdArrays.Clear();
                LINKo7PLANTGV._DWGDBs.Clear();
                // All row-id and property lookups in this run go through the Piping part's
                // DataLinksManager.
                _dlm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                var documentManager = AcAp.DocumentManager;
                foreach (string fileName in LINKo7PLANTGV._ProjectFilesPath1)
                {
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            bool isOpen = false;
                            // A drawing already open in the editor is matched by full path,
                            // ignoring case, and its live database is used instead of reading the
                            // file a second time.
                            foreach (Document book in documentManager)
                            {
                                string s1 = book.Name.ToUpper();
                                string s2 = fileName.ToUpper();
                                if (s1.Equals(s2))
                                {
                                    try
                                    {
                                        DatabaseIds val = new DatabaseIds();
                                        PnPRowIdArray AllIds = _dlm.SelectAcPpRowIds(book.Database);
                                        val.db = book.Database;
                                        val.AllIds = AllIds;
                                        val.FileName = Path.GetFileName(book.Name);
                                        isOpen = true;
                                        SelectAllinDWG(book.Database);

                                        break;
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            // A drawing that is not open is read into a separate Database created
                            // without a document; it is opened for read with sharing, so the file
                            // can stay open elsewhere.
                            if (File.Exists(fileName) && !isOpen)
                            {
                                try
                                {
                                    DatabaseIds val = new DatabaseIds();
                                        PnPRowIdArray AllIds = null;
                                    Database Db = null;
                                   
                                    Db = new Database(false, false);
                                    Db.ReadDwgFile(fileName, FileOpenMode.OpenForReadAndReadShare, false, null);
                                    AllIds = _dlm.SelectAcPpRowIds(Db);
                                    // These three lists grow together, one slot per drawing read
                                    // from disk; _DWGDBs is walked at the end to close and dispose
                                    // the databases.
                                    LINKo7PLANTGV._DWGNames.Add(fileName);
                                    _PRowIdArrays.Add(AllIds);
                                    LINKo7PLANTGV._DWGDBs.Add(Db);
                                    val.db = Db;
                                    val.AllIds = AllIds;
                                    // i counts every path in _ProjectFilesPath1, missing files
                                    // included, so it indexes the matching name in _ProjectFiles1.
                                    val.FileName = Path.GetFileName(LINKo7PLANTGV._ProjectFiles1[i]);
                                    SelectAllinDWG(Db);
                                    LINKo7PLANTGV._databaseIds.Add(val);
                                }
                                catch (Exception ex)
                                {
                                }
                            }

                        }
                        catch
                        {
                        }
                        // Any checked path that exists on disk sets OK, even when reading it
                        // failed.
                        OK = true;
                    }
                    i++;
                }
                List<DatabaseIds> allObjectIds = LINKo7PLANTGV._databaseIds;
                ProgressAllObjectIds(allObjectIds);
               
                LINKo7PLANTGV.SentFromBOM = false;

            }
            catch
            {
                ;
            }
            // The selection window closes before the report opens.
            Close();
            // The report only opens when records were built and ProgressAllObjectIds ran; each
            // collected property name becomes an unchecked Topic.
            if (AllEntityProperyDict.Count > 0 && _bSuccess)
            {
                Close();
                List<Topic> TotalKeys = new List<Topic>();
                foreach (string s2 in allkeys)
                {
                    Topic topic = new Topic();
                    topic.Name = s2;
                    topic.StandardName = s2;
                    topic.IsChecked = false;
                    TotalKeys.Add(topic);
                }
                ReportView pw = new ReportView(AllEntityProperyDict, _MatBasicProps, AllNames, spricefile, _PricingXML, TotalKeys, currency, _dlm);
                pw.ShowDialog();
            }
           
            // Side databases are closed and disposed only after ShowDialog returns, so the
            // ObjectIds held in the records still point into open databases while the report is
            // shown; errors on closing are ignored.
            foreach (Database Db2 in LINKo7PLANTGV._DWGDBs)
            {
                try
                {
                    Db2.CloseInput(false);
                    Db2.Dispose();
                }
                catch {; }
            }
        }

        /// <summary>
        /// Loads _PricingXML from spricefile with XmlSerializer; on any error the message is shown
        /// and _PricingXML keeps its earlier value.
        /// </summary>
        void DeSerializePricing()
        {
            try
            {
                if (File.Exists(spricefile))
                {
                    XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(typeof(PricingXML));
                    StreamReader file = new System.IO.StreamReader(spricefile);
                    _PricingXML = (PricingXML)reader.Deserialize(file);
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }
        /// <summary>
        /// Picks a pricing XML file, starting from the saved path, and on success stores the new
        /// path in the registry and in the text box.
        /// </summary>
        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                string spath = "";
                dlg.Filter = "Pricing File (*.xml)|*.xml";
                if (GeneralUtils.ReadFromRegistry("PricingFilePath", "Path", ref spath))
                {
                    dlg.FileName = spath;
                }
                bool? result = dlg.ShowDialog();
                // Process open file dialog box results 
                if (result == true)
                {
                    GeneralUtils.WriteToRegistry("PricingFilePath", "Path", dlg.FileName);
                    PricingFilePath.Text = dlg.FileName;
                }

            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 132: " + ex.Message);
            }
        }

        /// <summary>
        /// Lets the user choose another root folder; the choice is saved for the next session and
        /// the tree is rebuilt from it. Errors are swallowed, leaving the old tree in place.
        /// </summary>
        private void DWGbrowse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string s1 = "";
                var dwg = new System.Windows.Forms.FolderBrowserDialog();
                if (GeneralUtils.ReadFromRegistry("Settings", "PLNTDWGPathBOM", ref s1))
                {
                    dwg.SelectedPath = s1;
                }
                if (dwg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    _sRoot = DWGPath.Text = dwg.SelectedPath;
                    GeneralUtils.WriteToRegistry("Settings", "PLNTDWGPathBOM", dwg.SelectedPath);
                    ListFolders();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Publishes the local file lists to LINKo7PLANTGV and adds one ImportFilesModel per file,
        /// with Location taken as the folder of the path at the same index.
        /// </summary>
        void ListFiles()
        {
            LINKo7PLANTGV._ProjectFiles = ProjectFiles;
            LINKo7PLANTGV._ProjectFilesPath = ProjectFilesPath;
            int i = 0;
            foreach (string s1 in LINKo7PLANTGV._ProjectFiles)
            {
                try
                {
                    ImportFilesModel m = new ImportFilesModel();
                    m.Location = Path.GetDirectoryName(LINKo7PLANTGV._ProjectFilesPath[i]);
                    m.Name = s1;
                    LINKo7PLANTGV.Files.Add(m);
                    i++;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Uses the current document's project folder, taken from the path in its
        /// DataLinksManager's Name, as the tree root. With no project, or if that step throws, the
        /// tree stays empty.
        /// </summary>
        private void SetProjectFile()
        {
            // Get the project from the current Database
            Project pnpProject = PnPProjectUtils.GetProjectPartForCurrentDocument();

            if (pnpProject != null)
            {
                try
                {
                    _sRoot = Path.GetDirectoryName(pnpProject.DataLinksManager.Name);;

                    // List the folder
                    ListFolders();
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Unchecking a folder unchecks its direct children; this handler itself touches one level
        /// only.
        /// </summary>
        private void CheckBox_Unchecked1(object sender, RoutedEventArgs e)
        {
            TVDWGNode node = (e.Source as System.Windows.Controls.CheckBox).DataContext as TVDWGNode;
            if (node != null)
            {
                if (node.Nodes.Count > 0)
                {
                    foreach (TVDWGNode s in node.Nodes)
                    {
                        s.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Checking a folder checks its direct children, one level only, as the unchecked handler
        /// does.
        /// </summary>
        private void CheckBox_Checked1(object sender, RoutedEventArgs e)
        {
            TVDWGNode node = (e.Source as System.Windows.Controls.CheckBox).DataContext as TVDWGNode;
            if (node != null)
            {
                if (node.Nodes.Count > 0)
                {
                    foreach (TVDWGNode s in node.Nodes)
                    {
                        s.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the tree from _sRoot: ItemsSource is detached first, a missing folder leaves
        /// the tree empty, and otherwise GeneralUtils.ListDirectory fills a fresh collection that
        /// is then bound.
        /// </summary>
        private void ListFolders()
        {
            try
            {
                TVItems = new ObservableCollection<TVDWGNode>();
                tvParameters.ItemsSource = null;
                if (!Directory.Exists(_sRoot))
                    return;
                GeneralUtils.ListDirectory(_sRoot, ref TVItems);
                tvParameters.ItemsSource = TVItems;
                DWGPath.Text = _sRoot;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Label of the chosen currency, such as USD [$]; replaced by the bare symbol when a run
        /// starts.
        /// </summary>
        string currency = "";


        /// <summary>
        /// A SelectedIndex of -1, a cleared selection, is ignored. The index is valid for
        /// currncyList because both share the sorted order, and the label is saved so the
        /// constructor can restore it next time.
        /// </summary>
        private void CurrencyListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int i = CurrencyListBox.SelectedIndex;
            if (i == -1)
                return;
            if (currncyList.Count > i)
            {
                curCurrency = currncyList[i];
                currency = currncyList[i].Name + " [" + currncyList[i].Symbol + "]";
                GeneralUtils.WriteToRegistry("BOM", "CURRENCY", currency);
            }
        }
        /// <summary>
        /// One MaterialData per data-links row id for ordinary entities, or per part id for
        /// connector sub-parts; the first record for a key is kept and later ones are dropped.
        /// </summary>
        Dictionary<int, MaterialData> AllEntityProperyDict = new Dictionary<int, MaterialData>();
        /// <summary>
        /// Gathers values of the key properties (class, material, description, spec, line number,
        /// size, service) seen across the run, for the report.
        /// </summary>
        MatBasicProps _MatBasicProps = new MatBasicProps();

        /// <summary>
        /// Groups records by MaterialData.SetName(); each group sums count, volume, weight and
        /// length and lists the ids of its members.
        /// </summary>
        Dictionary<string, EntityDataExt> AllNames = new Dictionary<string, EntityDataExt>();

        /// <summary>
        /// Copies every data-links property of the entity into MatData's parallel Keys and Values
        /// lists and adds each name to allkeys. Known keys also go to _MatBasicProps, and a
        /// PartSizeLongDesc key sets bPartSizefound for SetOtherProperties.
        /// </summary>
        bool SetPipintComonent(ObjectId id, ref MaterialData MatData, ref bool bPartSizefound)
        {
            bool retValue = false;
            IDictionary<string, string> AllProperies = _dlm.GetAllProperties(id, true).ToDictionary(x => x.Key, y => y.Value);
            foreach (KeyValuePair<string, string> p in AllProperies)
            {
                allkeys.Add(p.Key);
                MatData.Keys.Add(p.Key);
                MatData.Values.Add(p.Value);
                if (p.Key.Equals("PnPClassName"))
                    _MatBasicProps.PnpClasses.Add(p.Value);
                else if (p.Key.Equals("Material"))
                    _MatBasicProps.Materials.Add(p.Value);
                else if (p.Key.Equals("PartSizeLongDesc"))
                {
                    _MatBasicProps.PartSizeLongDesc.Add(p.Value);
                    bPartSizefound = true;
                }
                else if (p.Key.Equals("Spec"))
                    _MatBasicProps.Specs.Add(p.Value);
                else if (p.Key.Equals("LineNumberTag"))
                    _MatBasicProps.LineNumbers.Add(p.Value);
                else if (p.Key.Equals("Size"))
                    _MatBasicProps.Sizes.Add(p.Value);
                else if (p.Key.Equals("Service"))
                    _MatBasicProps.Services.Add(p.Value);
                retValue = false;
            }
            return retValue;
        }
        /// <summary>
        /// Makes sure PartSizeLongDesc exists and has text. When missing, it is added as class and
        /// joint type, so Pipe with Butt Weld gives Pipe Butt Weld; when present but blank, it
        /// becomes class, joint type and size.
        /// </summary>
        void SetOtherProperties(ref MaterialData MatData, bool bPartSizefound)
        {
            if (!bPartSizefound)
            {
                string t = MatData.GetValueFromKey("PnPClassName") + " "
                    + MatData.GetValueFromKey("JointType");
                MatData.Keys.Add("PartSizeLongDesc");
                MatData.Values.Add(t);
            }
            else
            {
                if (MatData.GetValueFromKey("PartSizeLongDesc").Trim().Length == 0)
                {
                    string t = MatData.GetValueFromKey("PnPClassName") + " "
                        + MatData.GetValueFromKey("JointType") + " "
                        + MatData.GetValueFromKey("Size");
                    MatData.SetValueFromKey("PartSizeLongDesc", t);
                }
            }
           

            // Some descriptions are rebuilt from other keys: Thread, Tapweld and Socketweld must
            // match the whole value, case-sensitively, while Tank and Vessel match anywhere in it.
            // Tank is tested first, so a value containing both gets the Tank form.
            if (MatData.GetValueFromKey("PartSizeLongDesc").Equals("Thread"))
            {
                string t = MatData.GetValueFromKey("PnPClassName") + " "
                    + MatData.GetValueFromKey("JointType") + " "
                    + MatData.GetValueFromKey("Size");
                MatData.SetValueFromKey("PartSizeLongDesc", t);
            }
            else if (MatData.GetValueFromKey("PartSizeLongDesc").Equals("Socketweld"))
            {
                string t = MatData.GetValueFromKey("Service") + " "
                                + MatData.GetValueFromKey("Shop_Field") + " "
                                + MatData.GetValueFromKey("WeldNumber") + " "
                                + MatData.GetValueFromKey("Size");
                MatData.SetValueFromKey("PartSizeLongDesc", t);
            }
            else if (MatData.GetValueFromKey("PartSizeLongDesc").Equals("Tapweld"))
            {
                string t = MatData.GetValueFromKey("PnPClassName") + " "
                                + MatData.GetValueFromKey("JointType") + " "
                                + MatData.GetValueFromKey("Size");
                MatData.SetValueFromKey("PartSizeLongDesc", t);
            }


            else if (MatData.GetValueFromKey("PartSizeLongDesc").Contains("Tank"))
            {
                string t = MatData.GetValueFromKey("PnPClassName") + " "
                    + MatData.GetValueFromKey("JointType") + " "
                    + MatData.GetValueFromKey("PartSubType") + " "
                    + MatData.GetValueFromKey("Tag") + " "
                    + MatData.GetValueFromKey("Number") + " "
                    + MatData.GetValueFromKey("Type");
                MatData.SetValueFromKey("PartSizeLongDesc", t);
            }
            else if (MatData.GetValueFromKey("PartSizeLongDesc").Contains("Vessel"))
            {
                string t = MatData.GetValueFromKey("PnPClassName") + " "
                             + MatData.GetValueFromKey("JointType") + " "
                             + MatData.GetValueFromKey("Tag") + " "
                             + MatData.GetValueFromKey("Number") + " "
                             + MatData.GetValueFromKey("Type");
                MatData.SetValueFromKey("PartSizeLongDesc", t);
            }
        }
        /// <summary>
        /// Fills numeric length, weight, volume, size, a count of 1 and DocIndex, then handles
        /// footings and rolled profiles.
        /// </summary>
        void SetStructuralProperty(ref MaterialData MatData, int ij)
        {
            // The data-link Length: the lookup with a transaction reads Keys, not LengthS.
            string ss = MatData.GetValueFromKey("Length", null);
            double d1 = 0.0;
            // Without Length, CutLength is used; with neither, LengthD stays 0.
            if (ss.Length == 0)
            {
                ss = MatData.GetValueFromKey("CutLength");
                if (ss.Length > 0)
                {
                    d1 = GeneralUtils.GetLengthD(ss);
                }
            }
            else
            {
                d1 = GeneralUtils.GetLengthD(ss);
            }
            MatData.LengthD = d1;
            ss = MatData.GetValueFromKey("Weight");
            if (ss.Length > 0)
            {
                // TryParse uses the current culture, and a failed parse sets d1 to 0, so an
                // unreadable Weight or Volume is stored as 0.
                double.TryParse(ss, out d1);
                MatData.WeightD = d1;
            }
            ss = MatData.GetValueFromKey("Volume");
            if (ss.Length > 0)
            {
                double.TryParse(ss, out d1);
                MatData.VolumeD = d1;
            }
            MatData.Size = MatData.GetValueFromKey("Size");
            MatData.DocIndex = ij;
            // Each record counts as one item here; connector sets get their count from NumberInSet
            // in SetEntityData.
            MatData.CountD = 1;
            MatData.Count = "1";
            // A structure anchor is renamed Footing [description]. If the description splits on a
            // lowercase x into three parts, the volume is their product, so 0.5x0.4x0.3 in decimal
            // units gives 0.06. The renaming comes before the profile check below, so the footing
            // no longer starts with S.
            if (MatData.GetValueFromKey("PnPClassName").Equals("StructureAnchor"))
            {
                MatData.SetValueFromKey("PnPClassName", "Footing [" + MatData.GetValueFromKey("PartSizeLongDesc") + "]");
                try
                {
                    string[] words = MatData.GetValueFromKey("PartSizeLongDesc").Split(new char[] { 'x' });
                    if (words.Length == 3)
                    {
                        double D1 = GetLengthD1(words[0]);
                        double D2 = GetLengthD1(words[1]);
                        double D3 = GetLengthD1(words[2]);
                        MatData.VolumeD = D1 * D2 * D3;
                        MatData.Volume = GeneralUtils.GetLengthS(MatData.VolumeD);
                    }
                }
                catch
                {
                }
            }
            string WeightUnit = MatData.GetValueFromKey("WeightUnit");
            string s1 = MatData.GetValueFromKey("PnPClassName");
            // For class names starting with W, S or M, the part after the first x is parsed as a
            // number and multiplied by LengthD, or by 1 with no length; with WeightUnit LB the
            // length is first divided by 12. Example: W8x31, length 120, LB gives 31 x 10 = 310.0,
            // shown as 310.0 [LB]. A name with no x leaves one part, so reading the second throws
            // and the catch keeps the weight read above.
            if (s1.Length >= 2)
            {
                if (s1.StartsWith("W") || s1.StartsWith("S") || s1.StartsWith("M"))
                {
                    try
                    {
                        string[] s2 = s1.Split(new char[] { 'x' });
                        if (s2.Length > 0)
                        {
                            string s3 = s2[1].Trim();
                            double d2 = 1;
                            if (MatData.LengthD > 0)
                                d2 = MatData.LengthD;
                            double d3 = 12;  // inches
                            if (WeightUnit.Equals("LB"))
                                d2 = d2 / d3;
                            double d4 = 0.0;
                            double.TryParse(s3, out d4);
                            d4 = d4 * d2;
                            MatData.WeightD = d4;
                            MatData.MaterialUnitWeight = d4.ToString("0.0") + " [" + WeightUnit + "]";
                        }
                    }
                    catch { }
                }
            }
        }

        void FillConnectorTypes()
        {
        }

        /// <summary>
        /// For a Connector, builds one MaterialData per SubPart, with PnPClassName Connector and
        /// every non-null part-size property. A sub-part is stored in AllEntityProperyDict under
        /// its PartId, and added to connCol, only if that PartId is new. These records do not pass
        /// through SetOtherProperties, SetStructuralProperty or pricing, which SetEntityData runs
        /// on its own MatData.
        /// </summary>
        void SetConnector(ref bool bPartSizefound, Autodesk.AutoCAD.DatabaseServices.Entity acEnt, ref List<MaterialData> connCol)
        {
            if (acEnt is Connector)
            {
                Connector conn = acEnt as Connector;
                if (conn != null)
                {
                    foreach (object partSizes in conn.AllSubParts)
                    {
                        if (partSizes is SubPart)
                        {
                            MaterialData MatData = new MaterialData();
                            MatData.Keys.Add("PnPClassName");
                            MatData.Values.Add("Connector");
                            MatData.EID = acEnt.ObjectId;
                            MatData.IsConnector = true;
                            SubPart part = partSizes as SubPart;
                            MatData.PnpClassName = part.PartSizeProperties.Type;
                            foreach (string name in part.PartSizeProperties.PropNames)
                            {
                                object value = part.PartSizeProperties.PropValue(name);
                                if (value != null)
                                {
                                    string propValue = value.ToString();
                                    allkeys.Add(name);
                                    MatData.Keys.Add(name);
                                    MatData.Values.Add(propValue);
                                    _MatBasicProps.PnpClasses.Add("Connector");
                                    if (name.Equals("Material"))
                                        _MatBasicProps.Materials.Add(propValue);
                                    else if (name.Equals("PartSizeLongDesc"))
                                        _MatBasicProps.PartSizeLongDesc.Add(propValue);
                                    else if (name.Equals("Spec"))
                                        _MatBasicProps.Specs.Add(propValue);
                                    else if (name.Equals("LineNumberTag"))
                                        _MatBasicProps.LineNumbers.Add(propValue);
                                    else if (name.Equals("Size"))
                                        _MatBasicProps.Sizes.Add(propValue);
                                    else if (name.Equals("Service"))
                                        _MatBasicProps.Services.Add(propValue);
                                }
                            }
                            if (!AllEntityProperyDict.ContainsKey(part.PartSizeProperties.PartId))
                            {
                                MatData.CobbectorIP = part.PartSizeProperties.PartId;
                                AllEntityProperyDict.Add(part.PartSizeProperties.PartId, MatData);
                                connCol.Add(MatData);
                            }

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a record for one entity and, for anything but a Connector, stores it under the
        /// entity's data-links row id unless that id already has one; connector sub-parts were
        /// already stored by SetConnector.
        /// </summary>
        void ProcessOneEntity(ObjectId id, Entity acEnt, int ij)
        {
            MaterialData MatData = new MaterialData();
            if (SetEntityData(ref MatData, ij, acEnt))
            {

                if (!(acEnt is Connector))
                {
                    int pp = _dlm.FindAcPpRowId(id);
                    if (!AllEntityProperyDict.ContainsKey(pp))
                    {
                        AllEntityProperyDict.Add(pp, MatData);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false only when the entity has no data links; otherwise each step runs in its
        /// own try, so a failing step leaves the record partly filled and the result is still true.
        /// </summary>
        bool SetEntityData(ref MaterialData MatData, int ij, Entity acEnt)
        {
            ObjectId id = acEnt.ObjectId;
            if (!_dlm.HasLinks(id))
                return false;
            MatData.EID = id;
            bool bPartSizefound = false;
            List<MaterialData> connCol = new List<MaterialData>();

            if (acEnt is Connector)
            {
                SetConnector(ref bPartSizefound, acEnt, ref connCol);
            }
            else
                SetPipintComonent(id, ref MatData, ref bPartSizefound);
            try
            {
                SetOtherProperties(ref MatData, bPartSizefound);
            }
            catch
            {
            }
            try
            {
                SetStructuralProperty(ref MatData, ij);
            }
            catch
            {
            }
            #region Pricing
            try
            {
                if (_PricingXML.UnitPrice.Count > 0)
                {
                    _PricingXML.GetPrice(ref MatData);
                }
            }
            catch
            {
            }
            #endregion
            try
            {
                // A plain entity has no sub-part records, so its own record is the one counted.
                if (connCol.Count == 0)
                    connCol.Add(MatData);
                foreach (var mytem in connCol)
                {
                    int TotalCount = 1;
                    // Connector records count NumberInSet when it parses as an int, so a bolt set
                    // with NumberInSet 8 adds 8; otherwise they count 1.
                    if (mytem.GetValueFromKey("PnPClassName").Equals("Connector"))
                    {
                        string ss = mytem.GetValueFromKey("NumberInSet");
                        int n = 0;
                        if (ss.Length > 0 && int.TryParse(ss, out n))
                            TotalCount = n;
                    }
                    string sdata = mytem.SetName();
                    // Records whose name is blank stay in AllEntityProperyDict but join no group.
                    if (sdata.Trim().Length > 0)
                    {
                        if (!AllNames.ContainsKey(sdata))
                        {
                            EntityDataExt ed1 = new EntityDataExt();
                            // A new group takes the sub-part id when the record is a connector
                            // part, counts more than one, or came from a multi-part entity;
                            // otherwise it takes the entity's row id. That ID is what
                            // SetAllMatchingIds looks for.
                            if (TotalCount > 1 || connCol.Count > 1 || mytem.IsConnector)
                            {
                                ed1.TotalCount = TotalCount;
                                ed1.AllMatchingIds.Add(mytem.CobbectorIP);
                                ed1.ID = mytem.CobbectorIP;
                            }
                            else
                            {
                                int pp = _dlm.FindAcPpRowId(id);
                                ed1.AllMatchingIds.Add(pp);
                                ed1.ID = pp;
                            }

                            ed1.PnpClasses = sdata;
                            ed1.TotalVolume = mytem.VolumeD;
                            ed1.TotalWeight = mytem.WeightD;
                            ed1.TotalLength = mytem.LengthD;
                            AllNames.Add(sdata, ed1);
                        }
                        else
                        {
                            // The key is known to exist here, so this returns that group; its
                            // totals grow and the member id is appended.
                            var val = AllNames.FirstOrDefault(e => e.Key == sdata).Value;
                            val.TotalCount += TotalCount;
                            val.TotalVolume += mytem.VolumeD;
                            val.TotalWeight += mytem.WeightD;
                            val.TotalLength += mytem.LengthD;
                            if (connCol.Count > 1 || mytem.IsConnector)
                            {
                                val.AllMatchingIds.Add(mytem.CobbectorIP);
                            }
                            else
                            {
                                int pp = _dlm.FindAcPpRowId(id);
                                val.AllMatchingIds.Add(pp);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return true;
        }
        /// <summary>
        /// Opens the filter dialog over the property names collected so far; allkeys stays empty
        /// until ProgressAllObjectIds has run.
        /// </summary>
        private void TotalFilterButton_Click(object sender, RoutedEventArgs e)
        {
            BomFilterOptionView bomOpts = new BomFilterOptionView(allkeys);
            bomOpts.ShowDialog();
            if (!bomOpts.OK)
                return;
        }

        /// <summary>
        /// Single-drawing run on the active document, with the same pricing, currency and report
        /// steps as OKButton_Click.
        /// </summary>
        private void RUNOnlyOne_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (PlantInstance.PlantApplication.CurrentProject == null)
                    return;
                spricefile = PricingFilePath.Text;
                if (spricefile.Trim().Length > 0)
                {
                    if (!File.Exists(spricefile))
                    {
                        GeneralUtils.DisplayMessage("Pricing File :" + spricefile + " doesn't exist. No pricing update will take place.");
                    }
                    else
                    {
                        DeSerializePricing();
                    }
                }
                _dlm = PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                if (_dlm == null)
                {
                    GeneralUtils.DisplayMessage("Error: cannot get DataLinksManager");
                    return;
                }
                List<DatabaseIds> allObjectIds = new List<DatabaseIds>();
                Document doc = AcAp.DocumentManager.MdiActiveDocument;
                DatabaseIds val = new DatabaseIds();
                
                // Both lists are cleared so that only the active drawing's entities are collected.
                _DBIds.Clear();
                LINKo7PLANTGV._databaseIds.Clear();
                LINKo7PLANTGV.SentFromBOM = true;
                SelectAllinDWG(doc.Database);
                LINKo7PLANTGV.SentFromBOM = false;
                // Nothing collected, or a first entry without entities, ends the run with a
                // message and leaves the window open.
                if (LINKo7PLANTGV._databaseIds.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No entities with quantitively material have been found!. " +
                        "If drawing has XREFs, use the batch report");
                    return;
                }
                if (LINKo7PLANTGV._databaseIds[0]._AllExportEnts.Count == 0 || LINKo7PLANTGV._databaseIds[0]._AllExportEnts == null)
                {
                    GeneralUtils.DisplayMessage("No entities with quantitively material have been found!. If drawing has XREFs, use the batch report");
                    return;
                }
                if (curCurrency != null)
                    currency = curCurrency.Symbol;
                if (currency.Trim().Length == 0)
                    currency = "$";
                allObjectIds = LINKo7PLANTGV._databaseIds;
                // Entities are processed only when no records exist yet; the result dictionaries
                // are not cleared, so a second click shows the earlier results again.
                if (AllEntityProperyDict.Count == 0)
                {
                    ProgressAllObjectIds(allObjectIds);

                }
                if (AllEntityProperyDict.Count > 0 && _bSuccess)
                {
                    // The window closes before the report opens, as in the batch run.
                    Close();
                    List<Topic> TotalKeys = new List<Topic>();
                    foreach (string s2 in allkeys)
                    {
                        Topic topic = new Topic();
                        topic.Name = s2;
                        topic.StandardName = s2;
                        topic.IsChecked = false;
                        TotalKeys.Add(topic);
                    }
                    ReportView pw = new ReportView(AllEntityProperyDict, _MatBasicProps, AllNames, spricefile, _PricingXML, TotalKeys, currency, _dlm);
                    pw.ShowDialog();
                }
                return;

            }
            catch (Exception ex)
            {
                string sMsg = "";
                // An exception message containing NOTFOUND, in any letter case, gets an added note
                // that the drawing is not part of a project.
                if (ex.Message.ToUpper().Contains("NOTFOUND"))
                {
                    sMsg = "  This drawing dose not belong to a project!.";
                }
                GeneralUtils.DisplayMessage(ex.Message + sMsg + " No entities with quantity material have been found!");
                return;
            }
        }

        /// <summary>
        /// Copies the plant filters and adds the matching plant entities from Db to _databaseIds,
        /// which each run clears once before its first drawing.
        /// </summary>
        void SelectAllinDWG(Database Db)
        {
            var doc = AcAp.DocumentManager.MdiActiveDocument;
            List<SelectedEntity> DBIds = new List<SelectedEntity>();
            List<Topic> _filterList = new List<Topic>();
            foreach (Topic top in PlantFilterList)
            {
                _filterList.Add(top);
            }
            GeneralUtils.SetPlantEntities(ref DBIds, Db, true, _filterList);
        }

        private List<SelectedEntity> _DBIds = new List<SelectedEntity>();
        /// <summary>
        /// Filter topics that each SelectAllinDWG call copies into its own list before passing them
        /// to SetPlantEntities.
        /// </summary>
        ObservableCollection<Topic> PlantFilterList = new ObservableCollection<Topic>();

    }
}
