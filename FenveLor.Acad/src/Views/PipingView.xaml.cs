/*
 * Code-behind for a WPF palette page that drives AutoCAD Plant 3D piping work in the active
 * drawing. Spec, line number, pipe size and part type combos are filled from the current project's
 * spec manager and UI settings. Each selection cascades into the next list: spec, then types and
 * sizes, then short descriptions, then the long description list or the support script tree. The
 * chosen spec, size, line number, part type and description are held in fields that the insert and
 * route handlers read later. Separate buttons connect two selected parts with a pipe or fitting,
 * align pipes to a reference elevation, and space pipes by a gap. A text file maps part guids to
 * catalog paths so that thumbnail lookups can skip catalog scans.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.ProcessPower.PartsRepository;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.ProcessPower.PnP3dDataLinks;
using Autodesk.ProcessPower.PnP3dTagUtil;
using Autodesk.ProcessPower.P3dUI;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.AutoCAD.Colors;
using Autodesk.ProcessPower.PnP3dContentMgd;
using Autodesk.AutoCAD.Runtime;
using Autodesk.ProcessPower.AcPp3dObjectsUtils;
using Autodesk.ProcessPower.ACPUtils;
using Autodesk.ProcessPower.PnP3dPipeSupport;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using FenveLor.HelperClasses;
using FenveLor.Models;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;
using Part = Autodesk.ProcessPower.PnP3dObjects.Part;

namespace FenveLor.Views
{
    public partial class PipingView : Page
    {

        /// <summary>
        /// Backs PropertiesListView. ListAllDataFromType replaces it with a new empty list each
        /// time a part type is listed.
        /// </summary>
        private List<PipePropertyData> _Propertiesdata;
        private string m_Spec;
        private UISettings sett;
        /// <summary>
        /// Spec names read from UISettings in RefreshPallete. ListSpecs copies them into SpecCombo.
        /// </summary>
        private StringCollection allspecs;
        private PipeLineGroupData[] alllinenumbs;
        private StringCollection allsizes;
        private StringCollection specsizes;
        private List<string> partTypes;
        private SpecManager specMgr;
        /// <summary>
        /// Parts of the part type currently selected in TypeCombo. The list object is reused and
        /// cleared rather than replaced, so it keeps the same reference across type changes.
        /// </summary>
        private List<SpecPart> Allparts;
        /// <summary>
        /// Cache of PipeSupportsSpec support parts. SetCurrentSupportProp fills it once and then
        /// only searches it.
        /// </summary>
        private List<SpecPart> parts_Supports;
        private NominalDiameter nd;
        /// <summary>
        /// Distinct short descriptions used to fill ShortDescCombo. ShortDescCol keeps one entry
        /// per part, duplicates included, so it stays index-aligned with Allparts.
        /// </summary>
        private HashSet<string> ShortDescColtemp;
        private List<string> ShortDescCol;
        private List<string> LongDescCol;
        /// <summary>
        /// Piping data links manager. Several methods reassign it from the current project before
        /// use, so it follows the project that is open at that moment.
        /// </summary>
        private DataLinksManager dlm;
        private ObservableCollection<SupportInfoData> _AllSupportData = new ObservableCollection<SupportInfoData>();
        private UISettings m_Settings = new UISettings();
        private UISettings.SettingType m_ChangedSetting = UISettings.SettingType.Label;
        /// <summary>
        /// Full path of the guid-to-catalog cache file. The constructor builds it under the roaming
        /// application data folder.
        /// </summary>
        private string imagesFilePath = "";
        /// <summary>
        /// In-memory copy of the cache file, one "guid=path" string per entry. ImagePathExists
        /// reads it, and SaveToImagesFile appends to it and rewrites the file.
        /// </summary>
        private List<string> imagesPaths = new List<string>();
        /// <summary>
        /// Part chosen for insertion or shown on the image tab. It is set from the long description
        /// list or from the support part matched to a script.
        /// </summary>
        private SpecPart currentPartData;
        /// <summary>
        /// Name of the spec selected in SpecCombo. SetSpecData, RouteButton_Click and
        /// InsertComponent read it.
        /// </summary>
        private string spec = "";
        private string partType = "";
        private string CurrentPipeSize;
        /// <summary>
        /// Size text passed to routing and used to build the support nominal diameter. Its value is
        /// "1" until a pipe size is chosen.
        /// </summary>
        private string CurrentSize = "1";
        private string shortdesc = "";
        private string longdescre = "";
        /// <summary>
        /// Justification written into the routing settings by RouteButton_Click.
        /// </summary>
        private UISettings.JustType Justification = UISettings.JustType.Bottom;
        private string CurrentLineNumber = "";
        /// <summary>
        /// Nominal diameter of the selected pipe size. SizeCombo_SelectionChanged rebuilds it from
        /// the size text and nominal unit.
        /// </summary>
        private NominalDiameter pipeND;
        /// <summary>
        /// Parts picked for the connect tools. SelectEntToConnect fills it, and the connect helpers
        /// read only indexes 0 and 1.
        /// </summary>
        private List<SelectedPart> _SelectedParts = new List<SelectedPart>();
        SupportInfoData _CurrentSupport;
        /// <summary>
        /// True while the support tree is shown instead of the long description list.
        /// InsertButton_Click uses it to choose between part and support insertion.
        /// </summary>
        private bool SupportMode;
        private ObjectIdCollection allIds_Support = new ObjectIdCollection();
        /// <summary>
        /// Outside diameter of the last pipe measured by GetPointFromEOP. PlaceSupport uses it to
        /// size the steel plane search.
        /// </summary>
        private double OuterDiameter;
        private Dictionary<string, PartSizeProperties> supportDict = new Dictionary<string, PartSizeProperties>();
       private List<string> currentSizes = new List<string>();
        private string catalog = "";
        private List<string> listCatalogNames = new List<string>();
        private string root = "";
        private List<LongDesc> LongDescListdata = new List<LongDesc>();
        /// <summary>
        /// Part type name mapped to every spec part of that type. SetSpecData rebuilds it for each
        /// spec, and ListAllDataFromType reads one entry from it.
        /// </summary>
        private Dictionary<string, List<SpecPart>> currentSpecParts = new Dictionary<string, List<SpecPart>>();
        /// <summary>
        /// One PipeSpecPart per distinct pipe size of the current spec, sorted by numeric size. It
        /// is the ItemsSource of SizeCombo.
        /// </summary>
        private List<PipeSpecPart> _pipeSpecParts = new List<PipeSpecPart>();

        /// <summary>
        /// While this is true, the blocks guarded by !_bFree in InsertNonFree and InsertSupport do
        /// not run.
        /// </summary>
        private bool _bFree = true;
        /// <summary>
        /// Steel planes found near the pipe for height fitting. The list is cleared at the start of
        /// each component or support insertion.
        /// </summary>
        private List<BoundedPlane> planes = new List<BoundedPlane>();
        public PipingView()
        {
            try
            {
                InitializeComponent();
                // The Piping project must already be open, because the constructor reads it. Any
                // failure leaves the panel without its data links or image cache.
                dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                // Root folder of the Plant 3D content. GetPartImage builds the default ASME
                // catalog path from it, and GetCatalogNames searches its subfolders.
                root = @"C:\AutoCAD Plant 3D 2023 Content\";

                string file = "ImagesPaths.txt";
                // The cache folder lives under the roaming application data folder of the current
                // user.
                string folder = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CyleNor\PLANTo3\");
                // A default nominal diameter of 1 mm is used until a pipe size is selected.
                pipeND = new NominalDiameter("mm", 1.0);
                if (!Directory.Exists(folder))
                {
                    // The folder is created up front so that the later WriteAllLines in
                    // SaveToImagesFile has a folder to write into.
                    Directory.CreateDirectory(folder);
                }
                imagesFilePath = Path.Combine(folder, file);

                // The image cache is loaded once here. Later additions in memory and in the file
                // are kept in step by SaveToImagesFile.
                imagesPaths.Clear();
                if (File.Exists(imagesFilePath))
                {
                    var lines = File.ReadAllLines(imagesFilePath);
                    foreach (string line in lines)
                    {
                        imagesPaths.Add(line);
                    }
                }
            }
            catch
            {

            }

        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reloads the spec and line number combos. This must run before the panel can list
        /// anything, because specMgr and sett are only assigned here.
        /// </summary>
        public void RefreshPallete()
        {
            // specMgr must be assigned before ListSpecs, because selecting a spec there raises
            // SpecCombo_SelectionChanged, and SetSpecData reads specMgr.
            specMgr = SpecManager.GetSpecManager();
            sett = new UISettings();
            allspecs = sett.AllSpecs();
            ListSpecs();

            alllinenumbs = sett.AllPipingLineNumbers(false);
            ListLineNumbes();

        }

        /// <summary>
        /// Fills LineNumberCombo with the number of each piping line group. If no line numbers are
        /// returned, the method returns and the combo keeps its old items.
        /// </summary>
        private void ListLineNumbes()
        {
            alllinenumbs = sett.AllPipingLineNumbers(false);
            if (alllinenumbs == null)
            {
                return;
            }
            try
            {
                LineNumberCombo.Items.Clear();
                foreach (PipeLineGroupData val in alllinenumbs)
                {
                    LineNumberCombo.Items.Add(val.Number);
                }
                if (LineNumberCombo.Items.Count > 0)
                {
                    // Selecting the first item raises LineNumberCombo_SelectionChanged, which
                    // stores it in CurrentLineNumber.
                    LineNumberCombo.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Copies allspecs into SpecCombo. Selecting the first spec cascades through SetSpecData
        /// into the type, size and description lists. Any exception leaves the combo as far as it
        /// got.
        /// </summary>
        private void ListSpecs()
        {
            try
            {
                SpecCombo.Items.Clear();
                foreach (string spec in allspecs)
                {
                    SpecCombo.Items.Add(spec);
                }
                if (SpecCombo.Items.Count > 0)
                {
                    SpecCombo.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {

            }
        }

        private void AddLineNumber_Click(object sender, RoutedEventArgs e)
        {

        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshPallete();
        }
        private void DisplayPartProperties(SpecPart part)
        {
  
        }

        /// <summary>
        /// The connect tools change the drawing from a palette event, so the document is locked
        /// around them. AutoConnectTrim catches exceptions itself, so the unlock call after it is
        /// reached when the connection fails with an Exception.
        /// </summary>
        private void ConnectButton_Click(object sender, RoutedEventArgs e)
        {
            garbeliaAutoAppLoader.LockDocument();
            AutoConnectTrim();
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void ResetTags()
        {
 
            // This clears the Tag property of every support that has a data link. Failures on
            // single supports are skipped.
            if (GeneralUtils.SelectAllSupports(ref allIds_Support))
            {
                foreach (ObjectId id in allIds_Support)
                {
                    try
                    {
                        if (dlm.HasLinks(id))
                        {
                            // SetProperties takes parallel name and value collections. Index 0
                            // pairs the Tag property with an empty string.
                            StringCollection Properties = new StringCollection();
                            Properties.Add("Tag");
                            StringCollection Values = new StringCollection();
                            Values.Add("");
                            dlm.SetProperties(id, Properties, Values);
                        }

                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }
        private void LongDescList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Catalogs are gathered recursively by .pcat or .acat extension, matched
        /// case-insensitively.
        /// </summary>
        private void ProcessDirectory(string targetDirectory)
        {
            // Files in this folder are checked before its subfolders. An unreadable folder throws,
            // and that exception reaches the caller.
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string f in fileEntries)
            {
                if (Path.GetExtension(f).ToUpper().Equals(".PCAT") || Path.GetExtension(f).ToUpper().Equals(".ACAT"))
                {
                    listCatalogNames.Add(f);
                }
            }
            string[] directoryEntries = Directory.GetDirectories(targetDirectory);
            foreach (string d in directoryEntries)
                ProcessDirectory(d);
        }

        /// <summary>
        /// Rebuilds listCatalogNames from the subfolders of root and reports whether any catalog
        /// was found. Files lying directly in root are not searched. The list is cleared on each
        /// call, so every search rescans the disk.
        /// </summary>
        private bool GetCatalogNames()
        {
            listCatalogNames.Clear();
            string[] directoryEntries = Directory.GetDirectories(root);
            foreach (string d in directoryEntries)
            {
                ProcessDirectory(d);
            }

            return listCatalogNames.Count > 0;
        }

        /// <summary>
        /// Opens the catalog file and looks up the part by guid. catPart receives the lookup result
        /// even when it is null. A missing or unreadable catalog throws inside the try and gives
        /// false.
        /// </summary>
        private bool GetPartDefault(string catalog, string catGuid, ref Autodesk.ProcessPower.PartsRepository.Part catPart)
        {
            try
            {
                PartsRepository rep = PartsRepository.Open(catalog);
                catPart = rep.FindPart(catGuid);
                if (catPart == null)
                {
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
        /// A cached catalog path for the guid is tried first, then the default ASME catalog, then
        /// every catalog under root. A hit is written to the cache file so later lookups skip the
        /// scan.
        /// </summary>
        private bool GetPartImage(string catGuid, ref Autodesk.ProcessPower.PartsRepository.Part catPart)
        {
            string srch = "";
            string dir = "";
            if (ImagePathExists(catGuid, ref srch))
            {
                dir = srch;
            }
            else
            {
                // With no cached entry, the default ASME pipes and fittings catalog under root is
                // tried first.
                dir = root + @"CPak ASME\ASME Pipes and Fittings Catalog.pcat";
            }
            if (GetPartDefault(dir, catGuid, ref catPart))
            {
                // This also runs when dir came from the cache. SaveToImagesFile finds the existing
                // line and adds nothing.
                SaveToImagesFile(catGuid, dir);
                return catPart != null;
            }
            else
            {
                // The full scan only runs when the first catalog fails. It tries each catalog in
                // turn, including the default one, and stops at the first hit.
                if (GetCatalogNames())
                {
                    foreach (string s in listCatalogNames)
                    {
                        if (GetPartDefault(s, catGuid, ref catPart))
                        {
                            SaveToImagesFile(catGuid, s);
                            return catPart != null;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The PNG bytes are loaded with OnLoad and the image is frozen before the stream is
        /// disposed. A lazy load would otherwise read from a closed stream.
        /// </summary>
        private BitmapImage BmpImageFromBmp(System.Drawing.Bitmap bmp)
        {
            using (var memory = new MemoryStream())
            {
                bmp.Save(memory, ImageFormat.Png);
                // Save leaves the stream position at the end, so it is reset to 0 for the decoder
                // to read from the start.
                memory.Position = 0;

                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }

        /// <summary>
        /// Loads the spec into the shared spec manager so that later part queries on that spec can
        /// run.
        /// </summary>
        private void SetSpec(string strSpec)
        {
            SpecManager.GetSpecManager().LoadSpec(strSpec);
        }



        /// <summary>
        /// ShortDescCol, LongDescCol and Allparts are parallel lists built in the same loop of
        /// ListAllDataFromType. The same index picks the short description, the long description
        /// and the part, so the three lists must be filled in the same order.
        /// </summary>
        private void ListLongFilterDesc()
        {
            try
            {
                // The backing list and the ItemsSource are both cleared first, so an exception or
                // an empty match leaves the list view empty.
                LongDescListdata.Clear();
                LongDescListView.ItemsSource = null;

                int index = 0;
        
                foreach (string s in ShortDescCol)
                {
                    // The match is case-insensitive. An empty short description matches nothing,
                    // which leaves the list empty.
                    if (shortdesc.Length > 0 && s.ToUpper().Equals(shortdesc.ToUpper()))
                    {
                        // This guard skips an index past the end of Allparts, so the lists can
                        // only be read where all three have an entry.
                        if (Allparts.Count > index)
                        {
                            LongDesc longdesc = new LongDesc();
                            longdesc.Name = LongDescCol[index];
                            // The cast assumes every SpecPart in Allparts is also a
                            // PartSizeProperties. If one is not, the cast throws and the outer
                            // catch leaves the list as it is at that point.
                            longdesc.Size = ((PartSizeProperties)Allparts[index]).NominalDiameter.ToString();
                            longdesc.PartSize = Allparts[index];

                            LongDescListdata.Add(longdesc);

                        }

                    }
                    index++;
                }

                if (LongDescListdata.Count > 0)
                {
                    LongDescListView.ItemsSource = LongDescListdata;
                    // The first long description is preselected so that InsertButton_Click has an
                    // item to use without a click.
                    LongDescListView.SelectedIndex = 0;
                 }

            }
            catch (Exception)
            {

            }
        }

        private void PropTabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The cache file holds one "guid=path" line per entry and is rewritten in full only when a
        /// new entry is added. Duplicates are checked case-insensitively.
        /// </summary>
        private void SaveToImagesFile(string guid, string path)
        {
            string guidpath = guid + "=" + path;
            bool bFound = false;
            foreach (string line in imagesPaths)
            {
                if (line.ToUpper().Equals(guidpath.ToUpper()))
                {
                    bFound = true;
                    break;
                }
            }
            if (!bFound)
            {
                imagesPaths.Add(guidpath);
                // The whole list is written back, so the file holds every entry added so far. An
                // I/O error here is thrown to the caller.
                System.IO.File.WriteAllLines(imagesFilePath, imagesPaths);
            }
        }

        /// <summary>
        /// Looks up the cached catalog path for a guid. The guid comparison ignores case, the first
        /// matching line wins, and the path is returned exactly as stored.
        /// </summary>
        private bool ImagePathExists(string guid, ref string path)
        {
            try
            {
                foreach (string line in imagesPaths)
                {
                    // A path that itself contains '=' splits into more than two parts and is
                    // ignored, so that guid is searched again.
                    string[] res = line.Split('=');
                    if (res.Length == 2)
                    {
                        if (guid.ToUpper() == res[0].ToUpper())
                        {
                            path = res[1];
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the selected line number text. RouteButton_Click, DrawConnectedPipes and
        /// InsertComponent read it.
        /// </summary>
        private void LineNumberCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = LineNumberCombo.SelectedIndex;
            if (index == -1)
            {
                return;
            }
            CurrentLineNumber = LineNumberCombo.Items[index].ToString();
        }



        private void SizeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                int index = SizeCombo.SelectedIndex;
                if (index == -1)
                {
                    return;
                }
                // _pipeSpecParts backs SizeCombo.ItemsSource, so the combo index also indexes that
                // list. The Count check guards against the list being rebuilt while the selection
                // is still changing.
                if (_pipeSpecParts.Count > index)
                {

                    PipeSpecPart p = SizeCombo.SelectedItem as PipeSpecPart;
                    if (p != null)
                    {
                        // CurrentSize takes the raw size text of the selected pipe part, which is
                        // what routing and support sizing expect.
                        CurrentPipeSize = p.Size;
                        CurrentSize = CurrentPipeSize.ToString();
                     
                        // pipeND is reset before parsing, so a parse failure caught below leaves
                        // it at 1 mm and not at the previous size.
                        pipeND = new NominalDiameter("mm", 1.0);

                         double imperial;
                        // The size text is parsed in the current distance unit format and paired
                        // with the part's own nominal unit to build pipeND.
                        imperial = Converter.StringToDistance(_pipeSpecParts[index].Size, DistanceUnitFormat.Current);
                        string nominalUnit = _pipeSpecParts[index].NominalUnits;
                        pipeND = new NominalDiameter(nominalUnit, imperial);
                        
                        // Only the support tree depends on the size, so only it is rebuilt here.
                        // The other part lists are filtered by description, not size.
                        if (partType.ToUpper().Equals("SUPPORT"))
                        {
                            ListAllDataFromType();
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Any type change relists the parts or switches to the support tree.
        /// </summary>
        private void TypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListAllDataFromType();
        }




        private void LongDescListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void DisplayLongDescData()
        {
 
        
        }

        /// <summary>
        /// A spec change rebuilds the part types, the cached parts and the sizes.
        /// </summary>
        private void SpecCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetSpecData();
        }

        private void ShortDescCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The image and the filter are cleared before the index check, so a cleared combo
                // leaves no stale thumbnail or short description.
                myImage.Source = null;
                shortdesc = "";
                if (ShortDescCombo.SelectedIndex == -1)
                {
                    return;
                }
                shortdesc = ShortDescCombo.SelectedItem.ToString();
                ListLongFilterDesc();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A double-click inserts the item directly. It takes the same path as InsertButton_Click
        /// outside support mode.
        /// </summary>
        private void LongDescListView_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LongDesc desc = LongDescListView.SelectedItem as LongDesc;
            if (desc != null)
            {
                currentPartData = desc.PartSize;
                InsertComponent(desc);
            }
        }

        private void RouteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The panel's spec, line number, size and justification are written through a
                // fresh UISettings before the routing command is queued.
                UISettings set = new UISettings();
                set.CurrentSpec = this.spec;
                set.CurrentLineNumber = this.CurrentLineNumber;
                set.CurrentSize = this.CurrentSize;
                set.Justification = this.Justification;
                LINKo7PLANTGV.bAutoPipingStarted = false;
                // The routing flags are reset before the command is sent. Cable tray specs set the
                // auto-piping flag so the command can tell them apart.
                LINKo7PLANTGV._PipeRoutingIds.Clear();
                if (spec.ToUpper().Contains("CABLE TRAY"))
                {
                    LINKo7PLANTGV.bAutoPipingStarted = true;
                }
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // The command runs queued after this handler returns, not inside it. The trailing
                // space acts as Enter.
                doc.SendStringToExecute("._Plo3CreatePipeLine ", true, false, false);

            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// Fills _part from a drawing entity: nominal diameter, DXF class name, pipe flag, the
        /// first two static port positions, a position, and the LineNumberTag, Spec and Size
        /// properties. The open-close transaction is only read from. An error is shown as a
        /// message, and _part keeps whatever was filled before it.
        /// </summary>
        private void AddToPorts(ObjectId id, ref SelectedPart _part, Database db)
        {
            using (Transaction tr2 = db.TransactionManager.StartOpenCloseTransaction())
            {
                Part pipingEnt = tr2.GetObject(id, OpenMode.ForRead) as Part;
                if (pipingEnt != null)
                {
                    try
                    {
                        ConnectionManager connObj = new ConnectionManager();
                        PartSizeProperties P3dUIPart = pipingEnt.PartSizeProperties;
                        double n = P3dUIPart.NominalDiameter.Value;
                        _part.Dia = n;
                        // The DXF class name is stored so that SelectedPipesAreParallel can tell
                        // pipes, named ACPPPIPE, from fittings.
                        _part.TypeName = id.ObjectClass.DxfName;
                        if (pipingEnt is Autodesk.ProcessPower.PnP3dObjects.Pipe)
                        {
                            _part.IsPipe = true;
                       }
                        else
                        {
                            _part.IsPipe = false;
                         }
                        PortCollection CPorts = pipingEnt.GetPorts(PortType.Static);
                        // The fields are only filled when the part has at least two static ports.
                        // A part with fewer ports is still added with default points and an empty
                        // Id.
                        if (CPorts.Count > 1)
                        {
                            _part.StartPt = CPorts[0].Position;
                            _part.EndPt = CPorts[1].Position;

                            if (_part.IsPipe)
                            {
                                LineSegment3d line = new LineSegment3d(_part.StartPt, _part.EndPt);
                                // A pipe's position is the midpoint of its two ports. For example,
                                // ports at (0,0,0) and (1000,0,0) give (500,0,0).
                                _part.Postion = line.MidPoint;
                            }
                            else
                            {
                                // A non-pipe part that is not an inline asset keeps the default
                                // position of its SelectedPart.
                                if (pipingEnt is PipeInlineAsset)
                                {
                                    PipeInlineAsset il = pipingEnt as PipeInlineAsset;
                                    _part.Postion = il.Position;
                                }
                            }
                            string lineNumber = "";
                            // The three properties are read through the SpecPart cast of the
                            // part's size properties. These strings later give the spec, size and
                            // line group of the fitting that is created.
                            GeneralUtils.GetValueFromProp((SpecPart)P3dUIPart, "LineNumberTag", ref lineNumber);
                            string spec = "";
                            string size = "";
                            GeneralUtils.GetValueFromProp((SpecPart)P3dUIPart, "Spec", ref spec);
                            GeneralUtils.GetValueFromProp((SpecPart)P3dUIPart, "Size", ref size);
                            _part.Id = id;
                            _part.Spec = spec;
                            _part.LineNumber = lineNumber;
                            _part.Size = size;
                        }

                        return;
 
                    }
                    catch (Exception ex)
                    {
                        GeneralUtils.DisplayMessage(ex.Message);
                        return;
                    }

                }
            }
        }

        /// <summary>
        /// Prompts for a selection and turns each Plant part in it into a SelectedPart through
        /// AddToPorts. Each call clears the previous picks first.
        /// </summary>
        private bool SelectEntToConnect()
        {
            _SelectedParts.Clear();
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionOptions pso = new PromptSelectionOptions();
            pso.MessageForAdding = "\nSelect components to connect: ";
            PromptSelectionResult prSelection = ed.GetSelection(pso);
            SelectionSet items = prSelection.Value;
            // A cancelled or empty prompt skips the loop and leaves _SelectedParts empty, so the
            // method returns false.
            if (prSelection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {

                foreach (SelectedObject selObj in prSelection.Value)
                {
                    if (selObj.ObjectId.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Part))))
                    {
                        SelectedPart p = new SelectedPart();
                        AddToPorts(selObj.ObjectId, ref p, db);
                        _SelectedParts.Add(p);
                    }
                }
            }

            // Only Plant parts are kept, and at least two are needed. Only the first two are used
            // by the connect steps.
            return _SelectedParts.Count > 1;
        }

        /// <summary>
        /// Draws one new pipe from pt1 to pt2 in the active drawing, joined to the line group of
        /// CurrentLineNumber. Its diameter and size properties come from one of the two selected
        /// parts.
        /// </summary>
        private bool DrawConnectedPipes(Point3d pt1, Point3d pt2)
        {
            Project proj = PlantApplication.CurrentProject.ProjectParts["Piping"];
             dlm = proj.DataLinksManager;
            DataLinksManager3d man = DataLinksManager3d.Get3dManager(dlm);

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            // The line group for the current line number is found or created before the adder is
            // built. Its id is set on the adder so that the new pipe joins that line.
            int id = PnP3dTagFormat.findOrCreateNewLineGroup(CurrentLineNumber);
            using (PipingObjectAdder adder = new PipingObjectAdder(man, db))
            {
                using (Transaction ts = db.TransactionManager.StartOpenCloseTransaction())
                {

                    SelectedPart p1 = _SelectedParts[0];
                    SelectedPart p2 = _SelectedParts[1];

                    double dia = 0.0;
                    ObjectId useId = p1.Id;
                    // A pipe is preferred as the source of diameter and part properties. If p2 is
                    // not a pipe, p1 is used even when it is a fitting.
                    if (p2.IsPipe)
                    {
                        useId = p2.Id;
                    }
                    Part pipingEnt = ts.GetObject(useId, OpenMode.ForRead) as Part;
                    if (pipingEnt != null)
                    {
                        try
                        {
                            if (pipingEnt is Autodesk.ProcessPower.PnP3dObjects.Pipe)
                            {
                                // A pipe gives its real outside diameter. A fitting only gives a
                                // nominal diameter value, which can differ from the outside
                                // diameter.
                                dia = ((Autodesk.ProcessPower.PnP3dObjects.Pipe)pipingEnt).OuterDiameter;
                            }
                            else
                            {
                                dia = pipingEnt.PartSizeProperties.NominalDiameter.Value;
                            }
                            // The new pipe is built in memory first. Its end points and outside
                            // diameter are set before it is handed to the adder and the
                            // transaction.
                            Autodesk.ProcessPower.PnP3dObjects.Pipe pipe = new Autodesk.ProcessPower.PnP3dObjects.Pipe();
                            pipe.StartPoint = pt1;
  
                            pipe.EndPoint = pt2;
 
                            pipe.OuterDiameter = dia;
                            PartSizeProperties P3dUIPart = pipingEnt.PartSizeProperties;
 
                            adder.LineGroupId = id;
                            // The adder registers the pipe with the part's size properties, and
                            // the transaction then takes ownership of the new object. The adder
                            // call comes first in this method and in CreatePart.
                            adder.Add(P3dUIPart, (Part)pipe);
                            ts.AddNewlyCreatedDBObject(pipe, true);

                        }
                        catch
                        {
                            // Returning from inside the using blocks disposes the transaction
                            // without a commit, so none of the changes made so far are kept.
                            return false;
                        }
                    }

                    ts.Commit();
                    return true;
                }
            }
        }

        private bool SelectedPipesAreParallel(ref Point3d pt1, ref Point3d pt2)
        {
            SelectedPart part01 = _SelectedParts[0];
            SelectedPart part02 = _SelectedParts[1];

            Point3d p11,p12, p21, p22;
 
            // Pipes contribute both port ends. A fitting contributes its position and the port
            // facing the other part.
            if (_SelectedParts[0].TypeName.Equals(@"ACPPPIPE"))
            {
                p11 = _SelectedParts[0].StartPt;
                p12 = _SelectedParts[0].EndPt;
            }
            else
            {
                // The other part's position picks the facing port. For example, with fitting ports
                // at x 0 and x 200 and the other part at x 1000, EndPt at x 200 becomes p12.
                Point3d org = _SelectedParts[1].Postion;
                if (org.DistanceTo(_SelectedParts[0].StartPt) < org.DistanceTo(_SelectedParts[0].EndPt))
                {
                    p11 = _SelectedParts[0].Postion;
                    p12 = _SelectedParts[0].StartPt;
                }
                else
                {
                    p11 = _SelectedParts[0].Postion;
                    p12 = _SelectedParts[0].EndPt;
                }
            }
            if (_SelectedParts[1].TypeName.Equals(@"ACPPPIPE"))
            {
                p21 = _SelectedParts[1].StartPt;
                p22 = _SelectedParts[1].EndPt;
            }
            else
            {
                Point3d org = _SelectedParts[0].Postion;
                if (org.DistanceTo(_SelectedParts[1].StartPt) < org.DistanceTo(_SelectedParts[1].EndPt))
                {
                    p21 = _SelectedParts[1].Postion;
                    p22 = _SelectedParts[1].StartPt;
                }
                else
                {
                    p21 = _SelectedParts[1].Postion;
                     p22 = _SelectedParts[1].EndPt;
                }
            }

            // Each part is reduced to a direction. Pipes use their own end-to-end vector. Fittings
            // use the vector from their position to whichever port faces the other part.
            Vector3d v1 = (p12 - p11).GetNormal();
            Vector3d v2 = (p22 - p21).GetNormal();

            if (v1.IsParallelTo(v2))
            {
                LineSegment3d line = new LineSegment3d(part01.Postion, part02.Postion);

                // The two parts count as lying on one axis when a key point lies on the segment
                // joining their positions.
                if (line.IsOn(p11) || line.IsOn(p21) || line.IsOn(p22) || line.IsOn(p22))
                {
                    List<Point3d> pts = new List<Point3d>();
                    pts.Add(p11);
                    pts.Add(p21);
                    pts.Add(p12);
                    pts.Add(p22);
                    // The four points are sorted from a far corner point, and the middle two
                    // become the gap ends. For collinear parts ordered a-b-c-d, the new pipe runs
                    // from b to c.
                    GeneralUtils.SortPoints(ref pts, new Point3d(-1000000, -1000000, -1000000));
                    pt1 = pts[1];
                    pt2 = pts[2];
                    return true;
                }
            }

            // Non-parallel parts, or parallel parts off one axis, give false. AutoConnectTrim then
            // moves on to the fitting path.
            return false;
        }

        /// <summary>
        /// Creates an inline asset from the spec part's symbol at the origin, sets its Size, and
        /// moves and turns it into place at pt. Only Elbow and Tee are placed.
        /// </summary>
        private bool SetFitting(ref PipeInlineAsset fitting, Database db ,PartSizeProperties part, double dia, string type, Point3d mid1, Point3d mid2, Point3d pt)
        {
            try
            {
                fitting = new PipeInlineAsset();
 

                ContentManager manager = ContentManager.GetContentManager();
                // The symbol is fetched in the project's current linear units, so the fitting
                // geometry matches the drawing scale.
                Autodesk.ProcessPower.PartsRepository.Units units = (Autodesk.ProcessPower.PartsRepository.Units)ProjectUnits.CurrentLinearUnit;
                ObjectId symId = manager.GetSymbol(part , db, units);
                fitting.SymbolId = symId;
 
                fitting.Position = Point3d.Origin;
                // The fitting starts at the origin in world axes. The transform below maps that
                // frame onto the target point and axes in one step.
                fitting.PartSizeProperties.SetPropValue("Size", dia);

                Vector3d xaxis = Vector3d.XAxis;
                Vector3d yaxis = Vector3d.YAxis;
                
                if (type.Equals("Elbow"))
                {
                    // The elbow axes point from the corner back toward each pipe midpoint and are
                    // then negated. This is because the fitting's local X and Y run from its
                    // centre outward along its legs.
                    Plane pn = new Plane(mid1, pt, mid2);
                    xaxis = (pt - mid1).GetNormal();
                    yaxis = (pt - mid2).GetNormal();
                    Vector3d ZAxis = pn.Normal;
                    Matrix3d matScale = Matrix3d.AlignCoordinateSystem( Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, pt, -xaxis, -yaxis, ZAxis);
                    fitting.TransformBy(matScale);
 
                    return true;
                }
                else
                {
                    // For a Tee, X follows the first part from start to end. Z is normal to the
                    // plane through its two ends and the second part's start, and Z cross X gives
                    // a right-handed Y.
                    if (type.Equals("Tee"))
                    {
                        SelectedPart p1 = _SelectedParts[0];
                        SelectedPart p2 = _SelectedParts[1];

                        Plane pn = new Plane(p1.StartPt, p1.EndPt, p2.StartPt);
                        xaxis = (p1.EndPt - p1.StartPt).GetNormal();
                        Vector3d ZAxis = pn.Normal;
                        Matrix3d matScale = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, pt, xaxis, ZAxis.CrossProduct(xaxis), ZAxis);
                        fitting.TransformBy(matScale);
 
                        return true;
                    }

                }
                // Any other type, such as Cross, returns false, and CreatePart then adds no
                // fitting.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        
        }

        /// <summary>
        /// Looks up the first spec part of the given type and size, places it with SetFitting, and
        /// adds it to the line group named by val. The result depends only on both selected ids
        /// opening as parts.
        /// </summary>
        private bool CreatePart(Database db,string size, string spec, double dia, ObjectIdCollection selectedIds, Point3d pt, Point3d mid1, Point3d mid2 , string val, string type)
        {
            try
            {

                bool bRet = false;

                Project proj = PlantApplication.CurrentProject.ProjectParts["Piping"];
                dlm = proj.DataLinksManager;
                using (PipingObjectAdder adder = new PipingObjectAdder(DataLinksManager3d.Get3dManager(dlm), db))
                {
                    using (Transaction ts = db.TransactionManager.StartOpenCloseTransaction())
                    {

                        // The ids are opened with openErased set to true, so an erased entity
                        // still opens here.
                        Entity en1 = ts.GetObject(selectedIds[0], OpenMode.ForRead, true) as Entity;
                        Entity en2 = ts.GetObject(selectedIds[1], OpenMode.ForRead, true) as Entity;
                        Part pipingEnt1 = en1 as Part;
                        Part pipingEnt2 = en2 as Part;
                        if ((pipingEnt1 != null) && (pipingEnt2 != null))
                        {
                            // The outside diameter of the first selected pipe is preferred, then
                            // that of the second. If neither part is a pipe, the passed-in dia is
                            // kept.
                            if (pipingEnt1 is Autodesk.ProcessPower.PnP3dObjects.Pipe)
                            {
                                dia = ((Autodesk.ProcessPower.PnP3dObjects.Pipe)pipingEnt1).OuterDiameter;

                            }
                            else if(pipingEnt2 is Autodesk.ProcessPower.PnP3dObjects.Pipe)
                            {
 
                                dia = ((Autodesk.ProcessPower.PnP3dObjects.Pipe)pipingEnt2).OuterDiameter;
                            }

                            Autodesk.ProcessPower.PnP3dObjects.SpecManager specManager = Autodesk.ProcessPower.PnP3dObjects.SpecManager.GetSpecManager();

                            // The size text is parsed without a diameter map, then used to select
                            // parts of this type in the spec.
                            Autodesk.ProcessPower.PartsRepository.NominalDiameter _nd = Autodesk.ProcessPower.PartsRepository.NominalDiameter.FromDisplayString((Autodesk.ProcessPower.PartsRepository.NominalDiameterMap)null, size);
                            Autodesk.ProcessPower.PnP3dObjects.SpecPartReader fittingReader = specManager.SelectParts(spec, type, _nd);
 
                            Autodesk.ProcessPower.PnP3dObjects.SpecPart fittingPart = null;

                            // Only the first part the spec returns for this type and size is used.
                            while (fittingReader.Next())
                            {
                                fittingPart = new Autodesk.ProcessPower.PnP3dObjects.SpecPart();
                                fittingPart.AssignFrom((PartSizeProperties)fittingReader.Current);
                                break;
                            }


                            if (fittingPart != null)
                            {
                                Autodesk.ProcessPower.PnP3dObjects.PipeInlineAsset fitting = null;
                                if (SetFitting(ref fitting, db, fittingPart, dia, type, mid1, mid2, pt))
                                {
                                    // The fitting joins the line group named by the first part's
                                    // line number, not CurrentLineNumber. The first part's size
                                    // properties are passed to the adder.
                                    int id = PnP3dTagFormat.findOrCreateNewLineGroup(val);
                                    adder.LineGroupId = id;
                                    adder.Add(pipingEnt1.PartSizeProperties, fitting);
                                    ts.AddNewlyCreatedDBObject(fitting, true);
                                }
 
                            }
                            // The commit and the true result happen whenever both ids open as
                            // parts, even if no spec part was found or the fitting could not be
                            // placed.
                            ts.Commit();
                            bRet = true;
                        }
                    }
                }
                return bRet;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Finds the point where the two pipe runs meet, picks Elbow, Tee or Cross for it, and
        /// passes that point, both midpoints and the first pipe's size, spec and line number to
        /// CreatePart.
        /// </summary>
        private bool Elbow2Pipes()
        {
            SelectedPart p1 = _SelectedParts[0];
            SelectedPart p2 = _SelectedParts[1];
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

            ObjectIdCollection selectedIds = new ObjectIdCollection();
            selectedIds.Add(p1.Id);
            selectedIds.Add(p2.Id);
            string val = p1.LineNumber;
            Point3d Pt;
            Point3d P1P = p1.StartPt;
            Point3d P1E = p1.EndPt;
            Point3d P2P = p2.StartPt;
            Point3d P2E = p2.EndPt;

            LineSegment3d seg1 = new LineSegment3d(P1P, P1E);
            LineSegment3d seg2 = new LineSegment3d(P2P, P2E);
 

            Point3d mid1;
            Point3d mid2;
            mid1 = seg1.MidPoint;
            mid2 = seg2.MidPoint;
    
 
            // The plane passes through the second pipe's midpoint and is normal to the first pipe.
            // Intersecting it with the first pipe's axis gives the point where the two runs meet,
            // and the fitting goes there.
            Plane pn = new Plane(mid2, (P1E - P1P).GetNormal());
 
            // The line runs through mid1 along the plane normal, which is the first pipe's
            // direction. For example, pipe 1 from (0,0,0) to (1000,0,0) and pipe 2 from
            // (1500,100,0) to (1500,900,0) give mid2 (1500,500,0), the plane x = 1500, and the
            // meeting point (1500,0,0).
            Line3d lin = new Line3d(mid1, pn.Normal);
           Point3d[] intPt = pn.IntersectWith(lin);
 ;
            if ((intPt != null) && (intPt.Count() > 0))
            {
 
                
                Pt = intPt[0];
                string typ = "Elbow";
                double dia = p1.Dia;
                 // A meeting point on one of the segments means a branch rather than a corner.
                 // Within 0.01 of an end it becomes a Tee, otherwise a Cross. In all other cases
                 // it is an Elbow.
                 if (seg1.IsOn(Pt) || seg2.IsOn(Pt))
                {
                    // In the example above the point lies on neither segment, so the type stays
                    // Elbow. These distances are only checked when it lies on one.
                    double P1PD = P1P.DistanceTo(Pt);
                    double P1ED = P1E.DistanceTo(Pt);
                    double P2PD = P2P.DistanceTo(Pt);
                    double P2ED = P2E.DistanceTo(Pt);
                    if (P1PD < 0.01 || P1ED < 0.01 || P2PD < 0.01 || P2ED < 0.01)
                    {
                        typ = "Tee";

                    }
                    else
                    {
                        typ = "Cross";
                    }

                }


                return CreatePart(db, p1.Size, p1.Spec, p1.Dia, selectedIds, Pt, mid1, mid2, val, typ);
            }
            return false;

        }

        /// <summary>
        /// Only a pair of pipes goes on to Elbow2Pipes. A fitting in the pair gives false. pt1 and
        /// pt2 are not set on this path.
        /// </summary>
        private bool SelectedPipesAreNonParallel(ref Point3d pt1, ref Point3d pt2)
        {
            SelectedPart p1 = _SelectedParts[0];
            SelectedPart p2 = _SelectedParts[1];

            if (p1.IsPipe && p2.IsPipe)
            {
                return Elbow2Pipes();
            }
            return false;
        }

        private bool AddElbow()
        {
            if (_SelectedParts.Count != 2)
            {
                return false;
            }
             Point3d pt1 = Point3d.Origin;
            Point3d pt2 = Point3d.Origin;
            // The result is ignored and false is always returned, so the caller cannot tell
            // whether an elbow was added.
            SelectedPipesAreNonParallel(ref pt1, ref pt2);

            return false;

        }

        /// <summary>
        /// Needs exactly two picked parts. The parallel check supplies the gap ends, and
        /// DrawConnectedPipes draws the bridging pipe between them.
        /// </summary>
        private bool AddPipe()
        {

            if (_SelectedParts.Count != 2)
            {
                return false;
            }
            Point3d pt1 = Point3d.Origin;
            Point3d pt2 = Point3d.Origin;
            if (!SelectedPipesAreParallel(ref pt1, ref pt2))
            {
                return false;
            }
            try
            {
      
                if (DrawConnectedPipes(pt1, pt2))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
        private void DetectSteelCheck_Checked(object sender, RoutedEventArgs e)
        {
         }

        private void DetectSteelCheck_Unchecked(object sender, RoutedEventArgs e)
        {
 
        }

        private void AutoConnectTrim()
        {
            try
            {

                // SelectEntToConnect keeps only Plant parts, so picking other entities also leads
                // to this message.
                if (!SelectEntToConnect())
                {
                    GeneralUtils.DisplayMessage("At least 2 piping components must be selected!");
                    return;
                }

                // The straight-pipe bridge is tried first. The fitting bridge runs only when the
                // two parts are not on one axis.
                if (AddPipe())
                {
                    return;
                }
                if (AddElbow())
                {
                    return;
                }
    
 
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
 
            }
        }

        private void InsertComponent( LongDesc longdescre)
        {
            try
            {
                // Steel planes left over from a support insertion are cleared before a part is
                // placed.
                planes.Clear();

                if (longdescre == null)
                {
                    return;
                }
                if (this.LongDescListView.SelectedIndex == -1)
                {
                    return;
                }
                if (currentPartData != null)
                {
                    string size = "";
                    // The size text is read from the part behind the long description, not from
                    // SizeCombo.
                    GeneralUtils.GetValueFromProp(longdescre.PartSize, "Size", ref size).ToString();
               
                    // The document is locked around the placement call. If the call throws, the
                    // catch still unlocks it.
                    garbeliaAutoAppLoader.LockDocument();

                    PlaceFitting pf = new PlaceFitting();
                    // The spec, size, line number, short description, part type and long
                    // description name are what PlaceFitting receives to identify the part to
                    // place.
                    pf.RunAsync(spec, size, CurrentLineNumber, shortdesc, partType, longdescre.Name);

                    garbeliaAutoAppLoader.UnLockDocument(true);

                }

            }
            catch (Exception)
            {
                garbeliaAutoAppLoader.UnLockDocument(true);

            }
        }
        private void SetSpecData()
        {
            try
            {
                // The size list and image are cleared before the index check, so an empty spec
                // selection leaves no stale sizes.
                SizeCombo.ItemsSource = null;
                myImage.Source = null;
                if (SpecCombo.SelectedIndex == -1)
                {
                    return;

                }
  
                spec = SpecCombo.SelectedItem.ToString();
 
                SetSpec(spec);
                partTypes = new List<string>();
                // specMgr comes from RefreshPallete, which must have run first.
                string[] availableTypes = specMgr.GetAvailablePartTypes(spec);

                currentSpecParts.Clear();
                foreach (string partType in availableTypes)
                {
                    // Pipes are left out of the type list and the part cache, because they only
                    // feed the size combo below.
                    if (!partType.ToUpper().Equals("PIPE"))
                    {
                        partTypes.Add(partType);
                        Autodesk.ProcessPower.PnP3dObjects.SpecPartReader partReader = specMgr.SelectParts(spec, partType);
                        List<SpecPart> allParts = new List<SpecPart>();
                        while (partReader.Next())
                        {
                            allParts.Add(partReader.Current);
                        }

                        // The first reader result wins when a part type is reported twice by
                        // GetAvailablePartTypes.
                        if (!currentSpecParts.ContainsKey(partType))
                            currentSpecParts.Add(partType, allParts);
                    }
                }

                // "Support" is not a spec part type. It is added by hand, and choosing it switches
                // the panel to the support script tree.
                partTypes.Add("Support");
                // Sorting puts Support in alphabetical place among the spec's part types.
                partTypes.Sort();

                TypeCombo.Items.Clear();
                foreach (string t in partTypes)
                {
                    if(!t.ToUpper().Equals("PIPE"))
                        TypeCombo.Items.Add(t);
                }
                if (TypeCombo.Items.Count > 0)
                {
                    // Selecting a type here raises TypeCombo_SelectionChanged before the sizes
                    // below are read. The part list does not depend on size, so this order works.
                    TypeCombo.SelectedIndex = 0;
                }
 

                //COLLECT ALL SIZES FROM PIPES
                
                SpecPartReader tsreader = specMgr.SelectParts(spec, "Pipe");
                _pipeSpecParts.Clear();
                HashSet<string> tempSizes = new HashSet<string>();
                while (tsreader.Next())
                {
                    PipeSpecPart pPart = new PipeSpecPart();
                    pPart._specPart = tsreader.Current;

                    string val = "";
                    GeneralUtils.GetValueFromProp(tsreader.Current, "Size", ref val).ToString();
                    // Only the first pipe part of each size string is kept. Sizes are compared as
                    // text, so "2" and "2.0" would both appear.
                    if (tempSizes.Add(val))
                    {
                        // The size text is parsed in the current distance format so that the list
                        // can be sorted numerically below.
                        double dsize = Converter.StringToDistance(val, DistanceUnitFormat.Current);
                        pPart.SizeD = dsize;
                        string val2 = "";
                        GeneralUtils.GetValueFromProp(tsreader.Current, "NominalUnit", ref val2);
                        pPart.Size = val;
                        pPart.NominalUnits = val2;
                        _pipeSpecParts.Add(pPart);

                    }
                }

                if (_pipeSpecParts.Count > 0)
                {
                    // Sizes are sorted numerically on the parsed distance rather than by their
                    // text. For example 1/2, 3/4 and 1 sort in that order, not as text.
                    _pipeSpecParts = _pipeSpecParts.OrderBy(e1 => e1.SizeD).ToList();

                    SizeCombo.ItemsSource = null;
                    SizeCombo.ItemsSource = _pipeSpecParts;
                    // Selecting the first size raises SizeCombo_SelectionChanged, which sets
                    // CurrentSize and pipeND and rebuilds the support tree when Support is the
                    // current type.
                    SizeCombo.SelectedIndex = 0;

                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Lists the parts of the selected type, or shows the support tree for Support. It fills
        /// the parallel description lists that ListLongFilterDesc indexes into.
        /// </summary>
        private void ListAllDataFromType()
        {

            // The panel is reset to part-list mode first, and ListSupportsTree switches it back
            // when the type is Support.
            SupportMode = false;

            tvParameters.Visibility = System.Windows.Visibility.Collapsed;
            LongDescListView.Visibility = System.Windows.Visibility.Visible;
             DetectSteelCheck.IsEnabled = false;

            ShortDescCombo.Items.Clear();
            LongDescListView.ItemsSource = null;
            PropertiesListView.ItemsSource = null;
            if (TypeCombo.SelectedIndex == -1)
            {
                return;
            }
            try
            {
                partType = TypeCombo.SelectedItem.ToString();
 
                // Allparts is cleared even on the support path, so the long description list
                // cannot pick up old parts.
                if (Allparts == null)
                {
                    Allparts = new List<SpecPart>();
                }
                else
                {
                    Allparts.Clear();
                }
                if (partType.ToUpper().Equals("SUPPORT"))
                {
                    ListSupportsTree();
                    return;

                }

                // If partType is not a key, FirstOrDefault returns a default pair whose Value is
                // null. The foreach then throws, and the catch leaves the combos cleared.
                var subset = currentSpecParts.FirstOrDefault(e => e.Key == partType);

   
                foreach (SpecPart sp in subset.Value)
                {
                    Allparts.Add(sp);
                }

                SizeCombo.IsEnabled = true;
  
                ShortDescCombo.IsEnabled = true;

                ShortDescColtemp = new HashSet<string>();
                ShortDescCol = new List<string>();
                _Propertiesdata = new List<PipePropertyData>();
                LongDescCol = new List<string>();
                currentSizes.Clear();
                if (Allparts.Count == 0)
                {
                    return;
                }

                // One entry is appended per part to each parallel list so their indexes stay
                // aligned. The short descriptions also go into a set so the combo shows each one
                // only once.
                foreach (SpecPart part in Allparts)
                {
                    string strShortDesc = "";
                    GeneralUtils.GetValueFromProp(part, "ShortDescription", ref strShortDesc).ToString();
                    ShortDescColtemp.Add(strShortDesc.ToString());
                    ShortDescCol.Add(strShortDesc.ToString());

                    string LongDesc = "";
                    GeneralUtils.GetValueFromProp(part, "PartFamilyLongDesc", ref LongDesc).ToString();
                    LongDescCol.Add(LongDesc);

                    string size = "";
                    GeneralUtils.GetValueFromProp(part, "Size", ref size).ToString();
                    currentSizes.Add(size);

                }


                PropertiesListView.ItemsSource = null;
                // The properties list is bound to the new empty list, so it shows no rows after a
                // type change.
                PropertiesListView.ItemsSource = _Propertiesdata;
                foreach (string s in ShortDescColtemp)
                {
                    ShortDescCombo.Items.Add(s);
                }

                if (ShortDescCombo.Items.Count > 0)
                {
                    // Selecting the first short description raises
                    // ShortDescCombo_SelectionChanged, which fills the long description list.
                    ShortDescCombo.SelectedIndex = 0;
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// A double-click on a tree node inserts that support directly. Group roots have no script
        /// info, so InsertSupport returns for them.
        /// </summary>
        private void tvParameters_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _CurrentSupport = tvParameters.SelectedItem as SupportInfoData;
            if (_CurrentSupport == null)
            {
                return;
            }
            try
            {
                InsertSupport();

            }
            catch (Exception)
            {


            }

        }
        /// <summary>
        /// SupportMode decides which control supplies the selection: the long description list for
        /// parts, the support tree for supports.
        /// </summary>
        private void InsertButton_Click(object sender, RoutedEventArgs e)
        {

            if (!SupportMode) //not support
            {

                try
                {
                    LongDesc desc = LongDescListView.SelectedItem as LongDesc;
                    if (desc == null)
                    {
                        return;
                    }
                    currentPartData = desc.PartSize;
                    InsertComponent(desc);

                }
                catch
                {

                }

            }
            else
            {
 

                try
                {
                    _CurrentSupport = tvParameters.SelectedItem as SupportInfoData;
                    if (_CurrentSupport == null)
                    {
                        return;
                    }
                    InsertSupport();

                }
                catch
                {


                }
            }

        }

        /// <summary>
        /// Builds a two-level tree from the support scripts. There is one root per distinct group
        /// description, and it is named after the first script of that group. Each root lists every
        /// script in its group. For example, scripts A and B in group G1 and C in G2 give root A
        /// with children A and B, and root C with child C.
        /// </summary>
        private void ListSupportsTree()
        {

                SupportMode = true;

                tvParameters.Visibility = System.Windows.Visibility.Visible;

                LongDescListView.Visibility = System.Windows.Visibility.Collapsed;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
             Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            List<Autodesk.ProcessPower.PnP3dPipeSupport.SupportInfo> scripts = Autodesk.ProcessPower.PnP3dPipeSupport.SupportHelper.Scripts;

 
            // The tree text is set to white.
            tvParameters.Foreground = System.Windows.Media.Brushes.White;
            _AllSupportData.Clear();
            HashSet<string> hashSet = new HashSet<string>();
            foreach (Autodesk.ProcessPower.PnP3dPipeSupport.SupportInfo script in scripts)
            {
                if (hashSet.Add(script.GroupDescription))
                {
                    SupportInfoData ListViewData = new SupportInfoData();
                    ListViewData.Name = script.ScriptDescription;
                    ListViewData.Group = script.GroupDescription;

                    _AllSupportData.Add(ListViewData);

                }
            }

            foreach (SupportInfoData t in _AllSupportData)
            {
                foreach (Autodesk.ProcessPower.PnP3dPipeSupport.SupportInfo script in scripts)
                {
                    if (t.Group.Equals(script.GroupDescription))
                    {
                        SupportInfoData nodedata = new SupportInfoData();
                        nodedata.Name = script.ScriptDescription;
                        // Each child's Group holds its root's Name, not the group description.
                        // Only children carry the script info that InsertSupport needs.
                        nodedata.Group = t.Name;
                        nodedata.info = script;
                        t.Nodes.Add(nodedata);
                    }
                }
            }

 

            tvParameters.ItemsSource = null;
            tvParameters.ItemsSource = _AllSupportData;

            // Steel detection can only be switched on while supports are listed. The short
            // description filter is disabled because it does not apply to scripts.
            DetectSteelCheck.IsEnabled = true;
            ShortDescCombo.IsEnabled = false;

        }

        private void tvParameters_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void tvParameters_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {

        }

        private void tvParameters_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

 

        private void SetCurrentSupportProp()
        {
            currentPartData = null;
            myImage.Source = null;
            PropertiesListView.ItemsSource = null;
            _CurrentSupport = tvParameters.SelectedItem as SupportInfoData;
            // Support parts are matched to the selected support script by comparing
            // PartFamilyLongDesc with ScriptDescription after removing spaces, slashes and dots
            // from both. For example "Clamp w/ Base" and "ClampwBase" compare equal. The
            // comparison is case-sensitive, and only the first matching part is used.
            if (_CurrentSupport == null)
            {
                return;
            }
            if (_CurrentSupport.info != null)
            {
                try
                {
                    if (parts_Supports == null)
                    {
                        parts_Supports = new List<SpecPart>();
                    }
 
                    // The support part list is read once and then cached. It is filled from
                    // PipeSupportsSpec at the size current when the cache is built, so later size
                    // changes do not reload it unless the list is empty.
                    if (parts_Supports.Count == 0)
                    {
                        SpecManager mgr = SpecManager.GetSpecManager();
                        UISettings settings = new UISettings();
                        // The size comes from a fresh UISettings, not from this panel's
                        // CurrentSize field.
                        NominalDiameter nd = NominalDiameter.FromDisplayString((NominalDiameterMap)null, settings.CurrentSize);
                        SpecPartReader specPartReader = mgr.SelectParts("PipeSupportsSpec", "Support", nd);
                        while (specPartReader.Next())
                        {
                            SpecPart p1 = new SpecPart();
                            p1.AssignFrom(specPartReader.Current);
                            parts_Supports.Add(p1);
                        }
                    }

                    if (parts_Supports.Count > 0)
                    {
                        foreach (SpecPart p1 in parts_Supports)
                        {
                           object val = p1.PropValue("PartFamilyLongDesc");
                            if (val != null)
                            {
                                string compstr = val.ToString().Trim().Replace(" ", "").Replace("/", "").Replace(".", "");
                                string ss = _CurrentSupport.info.ScriptDescription;
                                ss = ss.Replace(" ", "");
                                ss = ss.Replace("/", "");
                                ss = ss.Replace(".", "");
                                
 
                                if (compstr.Equals(ss))
                                {
                                    currentPartData = p1;
                                    DisplayPartProperties(currentPartData);
                                    return;
                                }

                            }

                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// The point lies dist along the pipe from whichever end is nearer pos, moving toward the
        /// midpoint. For example, pipe ends at 0 and 1000 with a pos near 0 and a dist of 150 give
        /// 150. This also records the pipe's outside diameter for steel detection.
        /// </summary>
        private bool GetPointFromEOP(ObjectId id, Point3d pos, ref Point3d retpos, double dist)
        {
            // Only pipes are measured. For any other class it returns false and leaves retpos
            // unchanged.
            if (id.ObjectClass.DxfName.ToUpper().Equals(@"ACPPPIPE"))
            {
                using (Transaction ty = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction())
                {
                    Autodesk.ProcessPower.PnP3dObjects.Pipe pipe = ty.GetObject(id, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                    LineSegment3d line = new LineSegment3d(pipe.StartPoint, pipe.EndPoint);
                    Vector3d v = Vector3d.XAxis;
                    OuterDiameter = pipe.OuterDiameter;
                    if (pipe.StartPoint.DistanceTo(pos) < pipe.EndPoint.DistanceTo(pos))
                    {
                        v = (line.MidPoint - pipe.StartPoint).GetNormal() * dist;
                        retpos = pipe.StartPoint + v;
                        return true;
                    }
                    else
                    {
                        v = (line.MidPoint - pipe.EndPoint).GetNormal() * dist;
                        retpos = pipe.EndPoint + v;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A support is placed at the configured distance from the chosen pipe end. If steel
        /// detection is on, its H or L is set from the nearest steel plane under it.
        /// </summary>
        private void InsertNonFree(Autodesk.ProcessPower.PnP3dObjects.Support support, Autodesk.ProcessPower.PnP3dObjects.PartSizeProperties supportPart)
        {
            try
            {
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Application.DocumentManager.MdiActiveDocument.Database;

                ObjectId pipeId = ObjectId.Null;
                Point3d pt = Point3d.Origin;
                // The pick has to hit a pipe. Any other entity, or a cancelled pick, skips the
                // placement entirely.
                if (garbeliaAutoAppLoader._garbeliaWrapper.GetSingleSelect("\nSelect Pipe End: ", ref pipeId, ref pt) && pipeId.ObjectClass.DxfName.ToUpper().Equals(@"ACPPPIPE"))
                {
                    using (Transaction ty = db.TransactionManager.StartOpenCloseTransaction())
                    {
                        Autodesk.ProcessPower.PnP3dObjects.Pipe pipe = ty.GetObject(pipeId, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                        if (pipe != null)
                        {
                            if (!_bFree)
                            {
                                if (DetectSteelCheck.IsChecked == true)
                                {
                                    GeneralUtils.SelectAllSteelPlanes(dlm, ref planes, pipe.OuterDiameter);
                                }
                            }
 
                            Point3d pipePoint = Point3d.Origin;
                            LineSegment3d line = new LineSegment3d(pipe.StartPoint, pipe.EndPoint);
                            Vector3d v = Vector3d.XAxis;
                       
                            if (pipe.StartPoint.DistanceTo(pt) < pipe.EndPoint.DistanceTo(pt))
                            {
 
                                // The offset distance comes from LINKo7PLANTGV._Distance. It is
                                // measured from the picked end toward the midpoint in the same way
                                // as GetPointFromEOP.
                                v = (line.MidPoint - pipe.StartPoint).GetNormal() * LINKo7PLANTGV._Distance;
                                pipePoint = pipe.StartPoint + v;
                            }
                            else
                            {
                                v = (line.MidPoint - pipe.EndPoint).GetNormal() * LINKo7PLANTGV._Distance;
                                pipePoint = pipe.EndPoint + v;
                            }
          
                            SuppDragPoint support1 = new SuppDragPoint(support, supportPart, pipeId, pipePoint);
 
                            // The drag template is cloned, and only the clone is added to the
                            // drawing, so the template object is never put into the database.
                            Autodesk.ProcessPower.PnP3dObjects.Support supportCopy = (Autodesk.ProcessPower.PnP3dObjects.Support)(object)((RXObject)support).Clone();
                            ObjectId supId = ObjectId.Null;
                            dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                            DataLinksManager3d man = DataLinksManager3d.Get3dManager(dlm);
                            if (dlm != null)
                            {
                                using (PipingObjectAdder pipingAdder = new PipingObjectAdder(man, db))
                                {
                                    pipingAdder.Add(supportPart, supportCopy);
                                    ty.AddNewlyCreatedDBObject(supportCopy, true);
                                    supId = supportCopy.ObjectId;
                                    if (planes.Count > 0)
                                    {
                                        Point3d ctg = supportCopy.CenterOfGravity;
                                        Point3d supOr = supportCopy.Position;
                                        Vector3d v1 = (ctg - supOr).GetNormal();
                                        Ray3d r = new Ray3d(supOr, v1);
                                        Point3d intPoint = Point3d.Origin;
                                        List<Point3d> intPoints = new List<Point3d>();
                                        foreach (BoundedPlane pln in planes)
                                        {
                                            Point3d[] ints = pln.IntersectWith(r);
                                            if (ints != null && ints.Length > 0)
                                            {
                                                intPoints.Add(ints[0]);
                                            }
                                        }
                                        if (intPoints.Count > 0)
                                        {
                                            GeneralUtils.SortPoints(ref intPoints, ctg);
                                            intPoint = intPoints[0];
                                            double elev = intPoint.Z - supOr.Z;
                                            ParameterList parameters = SupportHelper.GetSupportParameters(supId);
                                            foreach (ParameterInfo pr in parameters)
                                            {
                                                if (pr.Name == "H")
                                                {
                                                    pr.Value = Math.Abs(elev).ToString();
                                                    break;
                                                }
                                                if (pr.Name == "L")
                                                {
                                                    pr.Value = Math.Abs(elev).ToString();
                                                    break;
                                                }
                                            }
                                            SupportHelper.UpdateSupportEntity(supId, parameters);
                                        }
                                    }
                                }
                            }
                        }
                        ty.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);

            }
        }

        /// <summary>
        /// Repeats drag, snap, optional offset, add and connect until a drag is cancelled. Each
        /// pass adds one support cloned from the same template.
        /// </summary>
        private void PlaceSupport(Autodesk.ProcessPower.PnP3dObjects.Support support, Autodesk.ProcessPower.PnP3dObjects.PartSizeProperties part)
        {
            try
            {
                planes.Clear();
                 if (PlantApplication.CurrentProject == null)
                {
                    return;
                }
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                if (dlm != null)
                {
                    DataLinksManager3d man = DataLinksManager3d.Get3dManager(dlm);
                    while (true)
                    {
 
                        SuppDragPoint support1 = new SuppDragPoint(support, part);
  
                        // The point monitor runs only during the drag. It fills SnapId when the
                        // cursor snaps to a pipe.
                        support1.StartPointMonitor();
                        PromptStatus dResult = ed.Drag(support1).Status;
                        support1.StopPointMonitor();
                        if (dResult != PromptStatus.OK)
                        {
                            return;
                        }


                        // A support placed with no pipe snap gets a second drag to set its angle.
                        // A snapped support takes its orientation from the pipe.
                        if (support1.SnapId.IsNull)
                        {
       
                            SuppDragAngle sa = new SuppDragAngle(support);
                            ed.Drag(sa);

                        }

                        if (!support1.SnapId.IsNull)
                        {
                            PromptDistanceOptions pdo = new PromptDistanceOptions("\nDistance from end of pipe: < Enter for none> ");
                            pdo.AllowArbitraryInput = true;
                            PromptDoubleResult etd = ed.GetDistance(pdo);
                            double dist = 0;
                            if (etd.Status == PromptStatus.OK)
                            {
                                dist = etd.Value;
                            }
                            // The distance prompt has a default of none. A value of 0 leaves the
                            // support where it was dropped, but steel detection still needs
                            // GetPointFromEOP to record the pipe diameter.
                            if (dist>0 || DetectSteelCheck.IsChecked == true)
                            {
                                Point3d retpos = Point3d.Origin;

                                if (GetPointFromEOP(support1.SnapId, support.Position, ref retpos, dist))
                                {
                                    if(dist > 0)
                                    { 
                                        // The template is moved by the difference between the
                                        // computed point and its current position. For example, a
                                        // support at x 120 on a pipe starting at x 0, with a dist
                                        // of 500, moves by 380.
                                        Matrix3d xf = Matrix3d.Displacement(retpos - support.Position);
                                        support.TransformBy(xf);
                                    }
                                }
                            }
                        }

                        // The dragged support is a template kept for the whole loop. Each pass
                        // adds a clone, so the user can place repeated copies until the drag is
                        // cancelled.
                        Autodesk.ProcessPower.PnP3dObjects.Support supportCopy = (Autodesk.ProcessPower.PnP3dObjects.Support)(object)((RXObject)support).Clone();
                        ObjectId supId = ObjectId.Null;

                        using (Transaction ty = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            using (PipingObjectAdder pipingAdder = new PipingObjectAdder(man, db))
                            {
                                pipingAdder.Add(part, supportCopy);
                                ty.AddNewlyCreatedDBObject(supportCopy, true);
                                supId = supportCopy.ObjectId;
 
                                if (DetectSteelCheck.IsChecked == true)
                                {
                                    // Steel planes are searched within three times the last pipe
                                    // outside diameter. If no pipe was measured yet, that diameter
                                    // is 0.
                                    GeneralUtils.SelectAllSteelPlanes(dlm, ref planes,OuterDiameter*3);
                                    // UpdateSupport runs inside the transaction after the clone is
                                    // added, so the support already has an id for its parameters.
                                    UpdateSupport(supportCopy, supId);
                                }


                            }
                            ty.Commit();
                        }

                        // Connecting and cutting happen after the commit, so the support already
                        // exists in the database when the helpers run.
                        if (!support1.SnapId.IsNull)
                        {
                            // ConnectSupport and CutSupport are only called for supports that
                            // snapped to a pipe.
                            SupportHelper.ConnectSupport(supId, support1.SnapId);
                            SupportHelper.CutSupport(supId, support1.SnapId);
                        }

          
                    }
                }
 
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// A ray from the support origin toward its centre of gravity is cast against the steel
        /// planes. The vertical gap to the nearest hit becomes the support height. For example, a
        /// hit at Z 2500 with the origin at Z 3000 gives H = 500.
        /// </summary>
        private void UpdateSupport(Autodesk.ProcessPower.PnP3dObjects.Support supportCopy,ObjectId supId)
        {
            if (planes.Count > 0)
            {
                Point3d ctg = supportCopy.CenterOfGravity;
                Point3d supOr = supportCopy.Position;
                Vector3d v1 = (ctg - supOr).GetNormal();
                Ray3d r = new Ray3d(supOr, v1);
                Point3d intPoint = Point3d.Origin;
                List<Point3d> intPoints = new List<Point3d>();
                foreach (BoundedPlane pln in planes)
                {
                    Point3d[] ints = pln.IntersectWith(r);
                    if (ints != null && ints.Length > 0)
                    {
                        intPoints.Add(ints[0]);
                    }
                }
                if (intPoints.Count > 0)
                {
                    // The hits are ordered relative to the centre of gravity, and the first one is
                    // taken as the steel under the support.
                    GeneralUtils.SortPoints(ref intPoints, ctg);
                    intPoint = intPoints[0];
                    // Only the vertical gap is used, and its sign is dropped by Abs, so a plane
                    // above or below gives the same height.
                    double elev = intPoint.Z - supOr.Z;

                    ParameterList parameters = SupportHelper.GetSupportParameters(supId);
                    foreach (ParameterInfo pr in parameters)
                    {
                        if (_CurrentSupport.info != null)
                        {
                            // Clamp types have no height to fit to the steel, so their parameters
                            // are left unchanged and no update is made.
                            if (_CurrentSupport.info.ScriptDescription.ToUpper().Equals("U-CLAMP")
                                || _CurrentSupport.info.ScriptDescription.ToUpper().Equals("U-BRACKET")
                                || _CurrentSupport.info.ScriptDescription.ToUpper().Equals("CLAMP W/BASE")
                                || _CurrentSupport.info.ScriptDescription.ToUpper().Equals("CLAMP W/NUT"))
                            {
                                return;
                            }

                            // Trapeze hangers have two legs, so both H1 and H2 get the same
                            // height. The loop does not break, which lets both parameters be
                            // found.
                            if (_CurrentSupport.info.ScriptDescription.ToUpper().Equals("BEAM CLAMP TRAPEZE HANGER")
                                || _CurrentSupport.info.ScriptDescription.ToUpper().Equals("BEAM BOLTED TRAPEZE HANGER"))
                            {
                                if (pr.Name == "H1")
                                {
                                    pr.Value = Math.Abs(elev).ToString();
                                }
                                if (pr.Name == "H2")
                                {
                                    pr.Value = Math.Abs(elev).ToString();
                                }
                            }
                        }
                        // All other types set the first H or L parameter found and then stop.
                        if (!_CurrentSupport.info.ScriptDescription.ToUpper().Equals("BEAM CLAMP TRAPEZE HANGER")
                            && !_CurrentSupport.info.ScriptDescription.ToUpper().Equals("BEAM BOLTED TRAPEZE HANGER"))
                        {
                            if (pr.Name == "H")
                            {
                                pr.Value = Math.Abs(elev).ToString();
                                break;
                            }
                            if (pr.Name == "L")
                            {
                                pr.Value = Math.Abs(elev).ToString();
                                break;
                            }

                        }
                    }
                    // The parameter list is written back in one call after the loop, whether or
                    // not any name matched.
                    SupportHelper.UpdateSupportEntity(supId, parameters);
                }
            }
 
        }

        /// <summary>
        /// Inserts the support script selected in the tree. It builds the support entity at
        /// CurrentSize, locks the document, and hands the support to PlaceSupport.
        /// </summary>
        private void InsertSupport()
        {
            if (_CurrentSupport.info == null)
            {
                return;
            }
            // Steel-fitted supports need a pipe to measure from. A free placement cannot be
            // combined with steel detection.
            if (!_bFree)
            {
                if (DetectSteelCheck.IsChecked == true)
                {
                    GeneralUtils.FadeWindow(this);
                    GeneralUtils.DisplayMessage("Supports aligned to planes cannot be free !!!");
                    return;
                }
            }
            dlm = PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;

            if (dlm == null)
            {
                return;
            }
            SpecManager mgr = SpecManager.GetSpecManager();
            // The script's parameter list is initialised for the current pipe size before the
            // support entity is created from it.
            NominalDiameter nd = NominalDiameter.FromDisplayString((NominalDiameterMap)null, CurrentSize);

            _CurrentSupport.info.InitParameterList(nd);

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
 
            PartSizeProperties part = null;
            // The document stays locked across the whole repeated drag loop in PlaceSupport and is
            // unlocked only once it returns.
            garbeliaAutoAppLoader.LockDocument();

            // The using block disposes the template support after PlaceSupport returns. Only its
            // clones stay in the drawing.
            using (Autodesk.ProcessPower.PnP3dObjects.Support support = SupportHelper.CreateSupportEntity(_CurrentSupport.info, db, ref part))
            {
                try
                {

                    if (support != null)
                    {
                        PlaceSupport(support, part);
 
                    }
 
                }
                catch (Exception)
                {

                }
            }

  
            garbeliaAutoAppLoader.UnLockDocument(true);

        }

        /// <summary>
        /// Moves the selected pipes so that their top, bottom or centre line matches a reference
        /// pipe's elevation at a picked section. The document is locked for the whole command and
        /// unlocked after the catch on every path except the keyword cancel, which unlocks before
        /// it returns.
        /// </summary>
        private void AlignButton_Click(object sender, RoutedEventArgs e)
        {
 
            garbeliaAutoAppLoader.LockDocument();

            try
            {
                PromptKeywordOptions pko = new PromptKeywordOptions("Specify align option: ");
                pko.Keywords.Add("Top");
                pko.Keywords.Add("Bop");
                pko.Keywords.Add("Cop");

                // Pressing Enter at the prompt picks Cop, the centre line.
                pko.Keywords.Default = "Cop";
                Document doc = Application.DocumentManager.MdiActiveDocument;
                PromptResult pr = doc.Editor.GetKeywords(pko);
                int option = 0;
                if (pr.Status != PromptStatus.OK)
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                    return;
                }
                if (pr.StringResult == "Top")
                {
                    option = 0;

                }
                else if (pr.StringResult == "Bop")
                {
                    option = 1;

                }
                else if (pr.StringResult == "Cop")
                {
                    option = 2;

                }

                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                PromptSelectionOptions pso = new PromptSelectionOptions();
                pso.MessageForAdding = "\nSelect pipes to align: ";
                PromptSelectionResult prSelection = ed.GetSelection(pso);
                SelectionSet items = prSelection.Value;
                if (prSelection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    SelectionSet sset = prSelection.Value;
                    using (Transaction tr2 = db.TransactionManager.StartOpenCloseTransaction())
                    {

                        List<Autodesk.ProcessPower.PnP3dObjects.Pipe> allPipes = new List<Autodesk.ProcessPower.PnP3dObjects.Pipe>();
                        ObjectIdCollection allIds = new ObjectIdCollection();
                        foreach (SelectedObject selObj in sset)
                        {
                            ObjectId id = selObj.ObjectId;
                            if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.Pipe))))
                            {
                                allIds.Add(selObj.ObjectId);
                            }
 
                        }
                        // Only pipe entities count. Fewer than two gives a message, and the
                        // transaction is still committed with no changes.
                        if (allIds.Count == 1)
                        {
                            GeneralUtils.DisplayMessage("At least 2 pipes must be selected");
                        }
                        else if (allIds.Count == 0)
                        {
                            GeneralUtils.DisplayMessage("No pipes have been selected");

                        }
                        else
                        {
                            pso.MessageForAdding = "\nSelect reference pipe: ";
                            prSelection = ed.GetSelection(pso);
                            items = prSelection.Value;
                            double reqZ = 0.0;
                            if (prSelection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                // The first pipe of the reference selection sets the target
                                // elevation, and the loop breaks after one pass.
                                foreach (SelectedObject selObj in prSelection.Value)
                                {

                                    ObjectId id = selObj.ObjectId;
                                    if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.Pipe))))
                                    {
                                        Autodesk.ProcessPower.PnP3dObjects.Pipe pipe1 = tr2.GetObject(selObj.ObjectId, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                                        double dia = pipe1.OuterDiameter;
                                        Point3d pt1 = pipe1.StartPoint;
                                        Point3d pt2 = pipe1.EndPoint;
                                        Point3d mid = GeneralUtils.GetMidPoint(pt1, pt2);
                                        reqZ = mid.Z;
                                        // Option 0 (Top) adds half the outside diameter to the
                                        // reference midpoint Z, and option 1 (Bop) subtracts it.
                                        // Cop keeps the centre line. For example, a pipe at Z 1000
                                        // with OD 100 gives a Top target of 1050.
                                        if (option == 0)
                                        {
                                            reqZ = mid.Z + dia / 2.0;
                                        }
                                        else if (option == 1)
                                        {
                                            reqZ = mid.Z - dia / 2.0;
                                        }

                                        Vector3d v1 = (pt2 - pt1).GetNormal(); ;
                                        PromptPointOptions pro1 = new PromptPointOptions("\nSelect alignment point: ");
                                        pro1.AllowArbitraryInput = true;
                                        pro1.AllowNone = true;

                                        PromptPointResult prp = doc.Editor.GetPoint(pro1);

                                        if (prp.Status != PromptStatus.OK)
                                        {
                                            break;
                                        }
                                    
                                        // The plane through the picked point, normal to the
                                        // reference pipe, cuts every selected pipe line. Each pipe
                                        // is then translated so its nearer end moves onto that cut
                                        // point, its top (Top) or bottom (Bop) or centre line (Cop)
                                        // at reqZ. Pipes parallel to the plane have no
                                        // intersection and stay where they are.
                                        Plane pn = new Plane(prp.Value, v1);
 
                                        foreach (ObjectId pid in allIds)
                                        {

                                            Autodesk.ProcessPower.PnP3dObjects.Pipe pTh = tr2.GetObject(pid, OpenMode.ForWrite) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                                            double dia1 = pTh.OuterDiameter;
                                            Point3d pt11 = pTh.StartPoint;
                                            Point3d pt21 = pTh.EndPoint;
                                            Line3d line1 = new Line3d(pt11, pt21);
                                            Point3d[] intPt = pn.IntersectWith(line1);
                                            if (intPt != null && intPt.Count() > 0)
                                            {
                                                Point3d mid1 = intPt[0];
                                                // The target centre Z is adjusted by each pipe's own
                                                // half diameter. With a Top reqZ of 1050, a pipe
                                                // with an OD of 60 gets a centre Z of 1020, so its
                                                // top sits at 1050.
                                                Point3d intersection = new Point3d(mid1.X, mid1.Y, option == 0 ? reqZ - dia1 / 2.0 : option == 1 ? reqZ + dia1 / 2.0 : reqZ);
                                                Vector3d vj = intersection - pt11;
                                                // The end closer to the target point is the one that
                                                // moves onto it. Translating from the farther end
                                                // would shift the pipe by almost its full length.
                                                if (intersection.DistanceTo(pt21) < intersection.DistanceTo(pt11))
                                                {
                                                    vj = intersection - pt21;

                                                }
                                                Matrix3d xf = Matrix3d.Displacement(vj);
                                                pTh.TransformBy(xf);
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        // The commit also runs after a cancelled reference or point prompt. In
                        // that case no pipe has been opened for write.
                        tr2.Commit();
                    }
                }
            }
            catch
            {

            }

            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        /// <summary>
        /// This is a selection sort on distance from ptOr, with ids kept in the same order as
        /// midPts. Both collections must have equal counts, otherwise nothing is sorted. Fewer than
        /// two points is a no-op.
        /// </summary>
        private void SortPoints(ref Point3dCollection midPts, ref ObjectIdCollection ids, Point3d ptOr )
        {
            if (midPts.Count < 2)
            {
                return;
            }
            if (midPts.Count != ids.Count)
            {
                return;
            }
            int i = 0;
            int j = 0;
            int k = 0;
            
            Point3d apt1, apt2, amin;
            ObjectId tmpId = ObjectId.Null;
            int cnt = midPts.Count;
            for (i= 0;i< (cnt-1);i++)
            {
                k = i;
                for (j = (i+1); j < cnt; j++)
                {
                    apt1 = midPts[j];
                    amin = midPts[k];
                    if (GeneralUtils.PointIsClosest(ptOr, apt1, amin))
                    {
                        k = j;
                    }
                }
                // The nearest remaining point is swapped into slot i, and the same swap is made on
                // ids to keep the pairs aligned.
                amin = midPts[k];
                midPts[k] = midPts[i];
                midPts[i] = amin;
                tmpId = ids[k];
                ids[k] = ids[i];
                ids[i] = tmpId;
            }

        }

 
        /// <summary>
        /// Spaces the selected pipes apart by a fixed gap, working out from the pipe nearest the
        /// reference pipe. The document is locked for the whole command and unlocked after the
        /// catch.
        /// </summary>
        private void GapButton_Click(object sender, RoutedEventArgs e)
        {
 
            garbeliaAutoAppLoader.LockDocument();


            try
            {
                Database db = Application.DocumentManager.MdiActiveDocument.Database;
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
                PromptDistanceOptions pdo = new PromptDistanceOptions("\nEnter gab value: ");
                PromptDoubleResult etd = ed.GetDistance(pdo);
                Point3d ptInt = Point3d.Origin;
                Point3d tpt = Point3d.Origin;
                if (etd.Status == PromptStatus.OK)
                {
                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    pso.MessageForAdding = "\nSelect pipes to adjust gap distances: ";
                    PromptSelectionResult prSelection = ed.GetSelection(pso);
                    SelectionSet items = prSelection.Value;
                    // One midpoint is added per accepted pipe id, so midPts and allIds stay
                    // index-aligned for SortPoints.
                    Point3dCollection midPts = new Point3dCollection();
                    if (prSelection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {

                        SelectionSet sset = prSelection.Value;
                        using (Transaction tr2 = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            List<Autodesk.ProcessPower.PnP3dObjects.Pipe> allPipes = new List<Autodesk.ProcessPower.PnP3dObjects.Pipe>();
                            ObjectIdCollection allIds = new ObjectIdCollection();
                            foreach (SelectedObject selObj in sset)
                            {
                                ObjectId id = selObj.ObjectId;
                                if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.Pipe))))
                                {
                                    allIds.Add(selObj.ObjectId);                                

                                  
                                    Autodesk.ProcessPower.PnP3dObjects.Pipe pipe1 = tr2.GetObject(selObj.ObjectId, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                                    double dia = pipe1.OuterDiameter;
                                    Point3d pt1 = pipe1.StartPoint;
                                    tpt = pt1;
                                    Point3d pt2 = pipe1.EndPoint;
                                    ptInt = pt2;
                                    Point3d mid = GeneralUtils.GetMidPoint(pt1, pt2);
                                    midPts.Add(mid);
                                }

                            }
                            if (allIds.Count == 1)
                            {
                                GeneralUtils.DisplayMessage("At least 2 pipes must be selected");
                            }
                            else if (allIds.Count == 0)
                            {
                                GeneralUtils.DisplayMessage("No pipes have been selected");

                            }
                            else
                            {
                                pso.MessageForAdding = "\nSelect reference pipe: ";
                                prSelection = ed.GetSelection(pso);
                                items = prSelection.Value;
                                double reqZ = 0.0;
                                if (prSelection.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                {
                                    // The first pipe of the reference selection is the reference.
                                    // The loop handles it and then breaks, so the spacing runs
                                    // once.
                                    foreach (SelectedObject selObj in prSelection.Value)
                                    {

                                        ObjectId id = selObj.ObjectId;
                                        if (id.ObjectClass.IsDerivedFrom(RXObject.GetClass(typeof(Autodesk.ProcessPower.PnP3dObjects.Pipe))))
                                        {
                                            Autodesk.ProcessPower.PnP3dObjects.Pipe pipe1 = tr2.GetObject(selObj.ObjectId, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                                            double dia = pipe1.OuterDiameter;
                                            Point3d pt1 = pipe1.StartPoint;
                                            Point3d pt2 = pipe1.EndPoint;
                                            Point3d mid1 = GeneralUtils.GetMidPoint(pt1, pt2);
                                            Point3d mid = GeneralUtils.GetMidPoint(pt1, pt2);
                                            // After sorting, index 0 is the pipe whose midpoint
                                            // lies nearest the midpoint of the reference pipe.
                                            // That pipe stays in place, and every other pipe is
                                            // spaced from it.
                                            SortPoints(ref midPts, ref allIds, mid);
                                            // The plane runs through the reference pipe and the
                                            // farthest midpoint. Its normal crossed with the pipe
                                            // direction gives the spacing direction v1, which is
                                            // perpendicular to the pipe in that plane. If all the
                                            // pipes are coplanar and collinear, the plane is
                                            // degenerate.
                                            Plane plane = new Plane(pt1, pt2, midPts[midPts.Count - 1]);
                                             Vector3d v1 = plane.Normal.CrossProduct((pt2 - pt1).GetNormal());
                                            Plane pn = new Plane(pt1, v1);
                                            // The loop starts at 1 because the pipe at index 0
                                            // stays where it is as the anchor.
                                            for (int i = 1; i < allIds.Count; i++)
                                            {
                                                ObjectId pid = allIds[i];
                                                Autodesk.ProcessPower.PnP3dObjects.Pipe pTh = tr2.GetObject(pid, OpenMode.ForWrite) as Autodesk.ProcessPower.PnP3dObjects.Pipe;
                                                double dia1 = pTh.OuterDiameter;
                                                Point3d pt11 = pTh.StartPoint;
                                                Point3d pt21 = pTh.EndPoint;
                                                Point3d mida = GeneralUtils.GetMidPoint(pt11, pt21);
                                                // A line through the pipe's midpoint along v1 meets
                                                // pn at the foot of the perpendicular, giving the
                                                // pipe's current offset from the plane.
                                                Line3d line1 = new Line3d(mida, v1);


                                                Point3d[] intPt = pn.IntersectWith(line1);
                                                if (intPt != null && intPt.Count() > 0)
                                                {
                                                    Point3d intersection = intPt[0];
                                                    // Pipe i is moved so its midpoint sits i gaps from
                                                    // the reference plane, along its own side. For
                                                    // example, with a gap of 100 the third sorted pipe
                                                    // (i = 2) ends up 200 from the plane. The target
                                                    // point keeps its own Z.
                                                    Vector3d vj = (mida - intersection).GetNormal() * etd.Value * i;
                                                    // The displacement takes the midpoint from where it
                                                    // is to intersection + vj. Pipes that already lie at
                                                    // the right distance therefore do not move.
                                                    Matrix3d xf = Matrix3d.Displacement(intersection + vj - mida);
                                                    pTh.TransformBy(xf);
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }

                            tr2.Commit();
                        }
                    }
                }
            }
            catch
            {

            }

            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void LengthCheckButton_Click(object sender, RoutedEventArgs e)
        {

        }
        private void ShowImage()
        {

            // The thumbnail is only built while the Image tab is selected, because the catalog
            // search can scan every catalog file.
            if (PropTabCtrl.SelectedIndex == 0)
            {
                return;
            }

            try
            {
                myImage.Source = null;
                if (currentPartData == null)
                {
                    return;
                }
 
                string guid = "";
                try
                {
                    // SizeRecordId holds the catalog guid that GetPartImage looks up.
                    GeneralUtils.GetValueFromProp(currentPartData, "SizeRecordId", ref guid);

                    if (guid.Length == 0)
                    {
                        return;
                    }
                }
                catch
                {

                }

                Autodesk.ProcessPower.PartsRepository.Part catPart = null;
                if (GetPartImage(guid, ref catPart))
                {
                    if (catPart != null)
                    {

                        PnP3dContentAdapter adapter = new PnP3dACPAdapter();
                        // The adapter renders the catalog part's thumbnail bitmap, which is
                        // converted to a frozen WPF image for the Image control.
                        System.Drawing.Bitmap newBmp = adapter.getImage(catPart, PnP3dContentAdapter.imageType.thumbnail);
 
                        if (newBmp != null)
                        {
                            myImage.Source = BmpImageFromBmp(newBmp as System.Drawing.Bitmap);
                         }

                    }
                }

            }
            catch (Exception)
            {

            }

        }

    }
}
