/*
 * Builds a bill of materials for the active drawing from per-entity material data handed in by the
 * caller, filters it, prices it, and shows it as an editable data grid, a totals list, a printable
 * FlowDocument report and a CSV export. The constructor stores its inputs and runs SetAllValues.
 * SetAllValues loads pricing, fields, filter lists and units, then sets _JustLoaded and calls
 * ListBOM for the first build. After that, every filter, unit, category and field handler updates
 * its own selection field and calls ListBOM again. ListBOM either merges entities by their SetName
 * key (Totals) or lists each entity on its own row (CutList, through BOMFirstTimeCut), and refills
 * _CutMaterialDataArray, ResultData, the totals and the sorted row list that writeItem and
 * DisplayReportSchedule read. Field column choices are saved per fields file in a status file
 * under the user's application data folder, while font, title, column widths and file paths are
 * kept in the registry through GeneralUtils.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using FenveLor.Models;
using FenveLor.HelperClasses;
using System.Windows;
using System.Data;
using System.Windows.Documents;
using System.Reflection;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Microsoft.Win32;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.ProcessPower.PnP3dObjects;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.ObjectModel;
using Autodesk.ProcessPower.DataLinks;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : System.Windows.Window
    {
        /// <summary>
        /// Read only by SetAllValues, which the constructor runs; when true, the CutList/Totals
        /// choice is disabled.
        /// </summary>
        public bool _bFromXML = false;
        /// <summary>
        /// Window DataContext holding one BOMOption per default field; IsFieldChecked reads its
        /// IsSelected flags to decide which fields become columns.
        /// </summary>
        private BOMOptions _BOMOptions;
        private bool _JustLoaded = false;
        /// <summary>
        /// Current pricing basis taken from the PerListBox index (Length, Volume, Weight, Number);
        /// Calculate_Click copies it onto the selected item.
        /// </summary>
        private CostUnit CostUnit;
        private double dPageWidth = 0;
        private bool bUnitsSet = false;
        /// <summary>
        /// CSV text built by writeItem and written to disk by SaveNow.
        /// </summary>
        private StringBuilder _reportCSV;
        /// <summary>
        /// Set once the user names the report through AddNew; after that DisplayReportSchedule
        /// keeps _ReportName instead of building its "All Materials-..." name.
        /// </summary>
        private bool _bOverwritename = false;
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection;
        /// <summary>
        /// While true, CategoryCheck_Checked and CategoryCheck_Unchecked return at once, so the
        /// bulk change in CheclAllCats rebuilds the list only once, at its end.
        /// </summary>
        private bool _bAllCheckMode = false;
        /// <summary>
        /// Entity data keyed by int that both listing modes read; an import replaces its whole
        /// content with the parsed CSV rows.
        /// </summary>
        private Dictionary<int, MaterialData> AllEntityProperyDict;
        /// <summary>
        /// Rows parsed from an imported CSV, keyed by a 1-based counter of accepted data lines.
        /// </summary>
        private Dictionary<int, MaterialData> AllEntityProperyDict_Imported;
        /// <summary>
        /// Totals per SetName key (count, length, weight, volume) that Totals mode copies onto the
        /// one row it keeps for that key.
        /// </summary>
        private Dictionary<string, EntityDataExt> AllNames;
        /// <summary>
        /// Grid row last selected or edited; the cell edit handlers and Calculate_Click work on it.
        /// </summary>
        private TableDataRow currentRow;
        /// <summary>
        /// Material data of the selected grid row; Calculate_Click prices this object directly.
        /// </summary>
        private MaterialData currentMatData;
        /// <summary>
        /// Saved checked state for the selected fields file; null makes GetIsChecked treat every
        /// field as checked.
        /// </summary>
        private FieldsFileData _CurrentFieldsFileData;
        /// <summary>
        /// Prepared cut-list rows, one per listed entity, that BOMFirstTimeCut fills and passes to
        /// TableData.
        /// </summary>
        private ObservableCollection<TableDataRow> Rows;
        private bool bImportedMode = false;
        private MaterialData _Totals = new MaterialData();
        private MaterialReport _MaterialReport = new MaterialReport();
        /// <summary>
        /// Target path of the CSV export, chosen in ShowSaveDialogExcel.
        /// </summary>
        private string _SaveAsName = "";
        /// <summary>
        /// Path of the pricing XML file; empty means SerializePricing writes nothing.
        /// </summary>
        private string _sPricingFile = "";
        /// <summary>
        /// In-memory pricing set; DeSerializePricing replaces it when the file exists, and
        /// SaveUnitPrice adds prices to it.
        /// </summary>
        public PricingXML _PricingXML = new PricingXML();
        /// <summary>
        /// Unit the report shows quantities in; the saved drawing units give the unit stored values
        /// are in, and every conversion goes from those to this one.
        /// </summary>
        private REVUnits _unitType = REVUnits.Millimeter;
        /// <summary>
        /// Ordered field list that can become columns; SetHeader keeps this order when it picks the
        /// checked fields.
        /// </summary>
        private List<Topic> _DefaultFields = new List<Topic>();
        /// <summary>
        /// Unit labels set by SetUnitTypes and placed after the price in each item's UnitPrice
        /// text.
        /// </summary>
        private string sLUnits = "";
        private string sVUnits = "";
        private string sWUnits = "";
        /// <summary>
        /// Fields file path last read from the registry or taken from the bundled sample.
        /// </summary>
        private string sFile = "";
        private List<Topic> savedItems = new List<Topic>();
        /// <summary>
        /// Paths of the listed fields files, parallel to SavedConfigsCombo: combo item i is
        /// savedFilenames[i].
        /// </summary>
        private List<string> savedFilenames = new List<string>();
        /// <summary>
        /// Grid index of the selected row, -1 until a row is selected; UpdatePrice returns early
        /// when the grid has no row at this index.
        /// </summary>
        private int currentIndex = -1;
        private ObservableCollection<Topic> ConectorList_Filtered = new ObservableCollection<Topic>();
        /// <summary>
        /// In-memory copy of FieldsFileStatus.P3P, one entry per fields file path, compared
        /// ignoring case.
        /// </summary>
        private List<FieldsFileData> _AllFiledsFilesData = new List<FieldsFileData>();
        /// <summary>
        /// Path of the status file, set each time SetCheckedFields writes it.
        /// </summary>
        private string _sFieldsFile = "";
        private List<string> columnHeader_Import = new List<string>();
        /// <summary>
        /// Rows in display order, read by the CSV export and the printed report; SetSortedRows
        /// rebuilds it and grid sorting reorders it.
        /// </summary>
        private List<RowSortedItem> _CutMaterialDataArray_Sorted = new List<RowSortedItem>();

        /// <summary>
        /// Stores the entity data, per-name totals, pricing file path, field keys, currency prefix
        /// and DataLinks manager, then builds every list through SetAllValues. Any exception raised
        /// during that setup is caught and ignored, so the window can open with lists only partly
        /// filled.
        /// </summary>
        public ReportView(Dictionary<int, MaterialData> _AllEntityProperyDict, MatBasicProps matBasicPropsm, Dictionary<string, EntityDataExt> allNames, string file, PricingXML pricingXML,List<Topic> _allkeys, string curr, Autodesk.ProcessPower.DataLinks.DataLinksManager dlm)
        {
            InitializeComponent();
            
            // Window and toolbar icons come from images embedded in the assembly.
            this.Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png") as ImageSource;
            newi.Source = GeneralUtils.GetEmbeddedImage("FenveLor.Image.new.png") as ImageSource;
            savei.Source = GeneralUtils.GetEmbeddedImage("FenveLor.Image.saveasprice.png") as ImageSource;
            OpenReporti.Source = GeneralUtils.GetEmbeddedImage("FenveLor.Image.save.png") as ImageSource;
            openi.Source = GeneralUtils.GetEmbeddedImage("FenveLor.Image.saveas.png") as ImageSource;

            this.Title = "[PLANTo3] Bill of Material View";
            _dlm = dlm;
            currency = curr;

            _BOMOptions = new BOMOptions();
            // Window bindings resolve against _BOMOptions, so filling its Options list is what
            // shows the field checkboxes.
            this.DataContext = _BOMOptions;

            ScheduleListViewGrid.CanUserSortColumns = true;

            _MatBasicProps = matBasicPropsm;
           
            AllEntityProperyDict = _AllEntityProperyDict;
            AllNames = allNames;

            // Price entry starts disabled; ListOptions selects Totals, and
            // OptionsCombo_SelectionChanged then enables these two controls.
            PriceTextBox.IsEnabled = false;
            PerListBox.IsEnabled = false;

            // SetAllValues reads this path through DeSerializePricing, so it must be stored before
            // that call.
            _sPricingFile = file;

            allkeys = _allkeys;

            // A pricing set with no names does not replace the empty default.
            if (pricingXML.Names.Count > 0)
            {
                _PricingXML = pricingXML;
            }

             try
             {

                 // Must run after every field above is set, because it reads the pricing path, the
                 // field keys and the material properties.
                 SetAllValues();
             }
             catch
             {
             }
        }
        /// <summary>
        /// Rebuilds one option per default field, in _DefaultFields order. Name, LocalName and
        /// BOMField all take the Topic name, so IsFieldChecked later matches on that name. The
        /// checked state comes from the saved status of the current fields file, and defaults to
        /// checked.
        /// </summary>
        private void ListBOMOptionCheckBoxes()
        {
            _BOMOptions.Options.Clear();
            foreach(Topic t in _DefaultFields)
            {
                BOMOption op = new BOMOption()
                {
                    Name = t.Name,
                    LocalName = t.Name,
                    IsSelected = GetIsChecked(t.Name),
                    BOMField = t.Name
                };
                _BOMOptions.Options.Add(op);
            }

        }
        /// <summary>
        /// Index 0 is CutList and index 1 is Totals; ListBOM and OptionsCombo_SelectionChanged test
        /// these exact indexes.
        /// </summary>
        private void ListOptions()
        {
            OptionsCombo.Items.Clear();
            OptionsCombo.Items.Add("CutList");
            OptionsCombo.Items.Add("Totals");

            // Selecting Totals raises OptionsCombo_SelectionChanged; during SetAllValues its
            // ListBOM call returns at once because _JustLoaded is still false.
            OptionsCombo.SelectedIndex = 1; //Totals
        }
        /// <summary>
        /// Sets the length, volume and weight labels for _unitType and refills PerListBox with
        /// them. The four entries keep the order Length, Volume, Weight, Number, which
        /// PerListBox_SelectionChanged casts to CostUnit values 0 to 3.
        /// </summary>
        private void SetUnitTypes()
        {
            if (_unitType == REVUnits.Millimeter)
            {
                sLUnits = "[ mm ]";
                sVUnits = "[ mm3 ]";
                sWUnits = "[ kg ]";
            }

            if (_unitType == REVUnits.Inch)
            {
                sLUnits = "[ in ]";
                sVUnits = "[ in3 ]";
                sWUnits = "[ lb ]";
            }
            else if (_unitType == REVUnits.Foot)
            {
                sLUnits = "[ ft ]";
                sVUnits = "[ ft3 ]";
                sWUnits = "[ lb ]";
            }
            else if (_unitType == REVUnits.Meter)
            {
                sLUnits = "[ m ]";
                sVUnits ="[ m3 ]";
                sWUnits = "[ kg ]";
            }
            else if (_unitType == REVUnits.Centimeter)
            {
                sLUnits = "[ cm ]";
                sVUnits = "[ cm3 ]";
                sWUnits = "[ kg ]";
            }

            // Clearing Items sets SelectedIndex to -1, so the old choice is saved first and
            // restored after the refill, keeping the pricing basis when units change.
            int iOldIndex = PerListBox.SelectedIndex;

            PerListBox.Items.Clear();
            PerListBox.Items.Add("Length " + sLUnits);
            PerListBox.Items.Add("Volume " + sVUnits);
            PerListBox.Items.Add("Weight " + sWUnits);
            PerListBox.Items.Add("Number");

            if (iOldIndex >= 0)
                PerListBox.SelectedIndex = iOldIndex;

         }
        /// <summary>
        /// Fills MaterialCombo with ALL followed by the distinct material names in sorted order.
        /// Null names are left out of the combo, and every name is trimmed before it is shown. The
        /// first entry (ALL) is selected, which raises MaterialCombo_SelectionChanged.
        /// </summary>
        private void SetMaterials()
        {
            MaterialCombo.Items.Clear();
            _AllMaterials.Clear();
            _AllMaterials.Add("ALL");
            // The HashSet removes repeated names before sorting, so each material appears once.
            HashSet<string> hs = new HashSet<string>();
            
            foreach(string s in _MatBasicProps.Materials)
            {
                hs.Add(s);
            }
            foreach(string s in hs.OrderBy(name => name))
            {
                _AllMaterials.Add(s);
            }
            foreach(string s in _AllMaterials)
            {
                if (s != null)
                {
                    string sTrim = s.Trim();
                    MaterialCombo.Items.Add(sTrim);
                }
            }
            if (MaterialCombo.Items.Count > 0)
                MaterialCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// Same pattern as SetMaterials, but for PartSizeLongDesc values; ApplyFilter later refills
        /// TypeCombo from _AllTypes.
        /// </summary>
        private void SetAlTypes()
        {
            _AllTypes.Clear();
            _AllTypes.Add("ALL");
            TypeCombo.Items.Clear();
            HashSet<string> hs = new HashSet<string>();
            
             foreach(string s in _MatBasicProps.PartSizeLongDesc )
             {
                 hs.Add(s);
             }

             foreach (string s in hs.OrderBy(name => name))
             {
                 _AllTypes.Add(s);
             }
          
            foreach(string s in _AllTypes)
            {
                TypeCombo.Items.Add(s);
            }
            if (TypeCombo.Items.Count > 0)
                TypeCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// Lists the distinct Spec values after ALL; SetFamilyName compares each item's Spec
        /// against the chosen one.
        /// </summary>
        private void SetFamilies()
        {
            _AllFamily.Clear();
            _AllFamily.Add("ALL");

            FamilyCombo.Items.Clear();
            HashSet<string> hs = new HashSet<string>();

            foreach (string s in _MatBasicProps.Specs)
            {
                hs.Add(s);
            }

            foreach (string s in hs.OrderBy(name => name))
            {
                _AllFamily.Add(s);
            }

            foreach (string s in _AllFamily)
            {
                FamilyCombo.Items.Add(s);
            }
            if (FamilyCombo.Items.Count > 0)
                FamilyCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// Fills the cost filter, unit and font lists and picks the units and font size saved
        /// earlier. Each SelectedIndex assignment raises its SelectionChanged handler. The units
        /// handler ignores the change while bUnitsSet is false, and the font-size handler stores
        /// the factor and writes the index back to the registry.
        /// </summary>
        private void SetInitialValues()
        {
         
            CostOptionsCombo.Items.Add("ALL");
            CostOptionsCombo.Items.Add("Cost Assigned");
            CostOptionsCombo.Items.Add("Cost Not Assigned");
            CostOptionsCombo.SelectedIndex = 0;
            
            PriceTextBox.Text = "1";
        
            UnitsListBox.Items.Add("Meter");
            UnitsListBox.Items.Add("Centimeter");
            UnitsListBox.Items.Add("Millimeter");
            UnitsListBox.Items.Add("Foot");
            UnitsListBox.Items.Add("Inch");

            // Report units start equal to the saved drawing units, so no conversion factor applies
            // until the user picks another unit.
            if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
            {
                UnitsListBox.SelectedIndex = 0;
                _unitType = REVUnits.Meter;
                DrawingUnitsLabel.Text="Meter";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
            {
                UnitsListBox.SelectedIndex = 1;
                _unitType = REVUnits.Centimeter;
                DrawingUnitsLabel.Text = "Centimeter";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
            {
                UnitsListBox.SelectedIndex = 2;
                _unitType = REVUnits.Millimeter;
                DrawingUnitsLabel.Text = "Millimeter";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
            {
                UnitsListBox.SelectedIndex = 3;
                _unitType = REVUnits.Foot;
                DrawingUnitsLabel.Text = "Foot";
            }
            else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
            {
                UnitsListBox.SelectedIndex = 4;
                _unitType = REVUnits.Inch;
                DrawingUnitsLabel.Text = ("Inch");
            }
            // Labels must match the unit chosen just above, since CalculateCost and the PerListBox
            // entries read them.
            SetUnitTypes();

            try
            {
                listFontsSize.Items.Add("Small");
                listFontsSize.Items.Add("Medium");
                listFontsSize.Items.Add("Large");
                listFontsSize.Items.Add("XLarge");

                string sii = "";

                GeneralUtils.ReadFromRegistry("BOM", "BOMFONT", ref sii);
                sii = "";
                // A non-numeric stored value makes Convert.ToInt32 throw; the catch below then
                // also skips the BOMTITLE read.
                if (GeneralUtils.ReadFromRegistry("BOM", "BOMFONTSIZE", ref sii))
                {
                    // BOMFONTSIZE holds the index into listFontsSize (0 = Small to 3 = XLarge).
                    int i = Convert.ToInt32(sii);
                    listFontsSize.SelectedIndex = i;
                    
                }
                else
                    listFontsSize.SelectedIndex = 0;
                if (GeneralUtils.ReadFromRegistry("BOM", "BOMTITLE", ref sii))
                {
                    // DisplayReportSchedule replaces this name with its own unless the user has
                    // set one through AddNew.
                    _ReportName = sii;
                }
            }
            catch
            {
            }
        }
      
        /// <summary>
        /// Loads the chosen fields file (an XML list of Topic) as the new default field list, finds
        /// the saved checked state for that file, then rebuilds the options and the listing. If
        /// reading or deserializing fails, the message is shown and _DefaultFields keeps its
        /// earlier content.
        /// </summary>
        private void SavedConfigsCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
           int index = SavedConfigsCombo.SelectedIndex;
            if (index == -1)
                return;
            if (savedFilenames.Count > index)
            {
                try
                {
                    XmlSerializer reader = new XmlSerializer(typeof(List<Topic>));
                    System.IO.StreamReader file = new System.IO.StreamReader(savedFilenames[index]);
                    savedItems = (List<Topic>)reader.Deserialize(file);
                    file.Close();

                    // The saved items are copied into a new list, so later edits to _DefaultFields
                    // do not change savedItems.
                    _DefaultFields = new List<Topic>();
                    foreach (var ss in savedItems)
                    {
                        _DefaultFields.Add(ss);
                    }

                    FieldsFileData ffd = new FieldsFileData();
                    ffd.sFile = savedFilenames[index];
                    // Cleared so GetIsChecked uses the default (checked) when the file has no
                    // saved state.
                    _CurrentFieldsFileData = null;
                    // The status list is read from disk only when no entry for this file is found
                    // in memory; the second check sets _CurrentFieldsFileData once the list is
                    // loaded.
                    if (!FieldsFileExists(ffd))
                    {
                        // The status file holds the checked state of every fields file, one entry
                        // per path; SetCheckedFields writes it.
                        string sProgramPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CyleNor\PLANTo3\FieldsFileStatus.P3P");
                        if (File.Exists(sProgramPath))
                        {
                            XmlSerializer readerF = new XmlSerializer(typeof(List<FieldsFileData>));
                            System.IO.StreamReader fileF = new System.IO.StreamReader(sProgramPath);
                            _AllFiledsFilesData = (List<FieldsFileData>)readerF.Deserialize(fileF);
                            fileF.Close();
                            FieldsFileExists(ffd);
                        }
                    }
                  
                    // Options must be rebuilt before ListBOM, because SetHeader reads them through
                    // IsFieldChecked to pick the columns.
                    ListBOMOptionCheckBoxes();

                    ListBOM();
                }
                catch (Exception ex)
                {
                    GeneralUtils.DisplayMessage(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Saves the checked state of every field for the selected fields file, then rebuilds so
        /// the column set follows the checkboxes.
        /// </summary>
        private void CheckNameLevel_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCheckedFields();
            ListBOM();
        }
        /// <summary>
        /// Same as the Checked handler: unchecking also writes the status file before the rebuild.
        /// </summary>
        private void CheckNameLevel_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            SetCheckedFields();
            ListBOM();
        }
        /// <summary>
        /// Shows the print dialog and prints a copy of the given document, sized to the printer's
        /// printable area; if the dialog is cancelled, nothing is printed.
        /// </summary>
        private void DoThePrint(System.Windows.Documents.FlowDocument document)
        {    
           // The document is cloned through a XAML round trip so the page size, padding and column
           // settings for printing do not change the on-screen document.
           var str = System.Windows.Markup.XamlWriter.Save(document);  
           var stringReader = new System.IO.StringReader(str);  
           var xmlReader = XmlReader.Create(stringReader);  
           var documentClone = System.Windows.Markup.XamlReader.Load(xmlReader) as FlowDocument;

           PrintDialog printDialog = new PrintDialog();

           if (printDialog.ShowDialog() == true)
            {  
                documentClone.PageHeight = printDialog.PrintableAreaHeight ;
                documentClone.PageWidth =  printDialog.PrintableAreaWidth;
                              
                IDocumentPaginatorSource idocument = documentClone as IDocumentPaginatorSource;

                // 50 device-independent units of padding on each side of every printed page.
                documentClone.PagePadding = new Thickness(50);
                documentClone.ColumnGap = 0;
                // ColumnWidth set to the full printable width keeps the FlowDocument in one column
                // instead of splitting it into several.
                documentClone.ColumnWidth = printDialog.PrintableAreaWidth;
                printDialog.PrintDocument(idocument.DocumentPaginator, "Printing FlowDocument");
            }  
        }

        /// <summary>
        /// Stores the chosen font name in the registry and redraws the report when the report tab
        /// (index 1) is showing.
        /// </summary>
        private void listFonts_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (listFonts.SelectedIndex < 0)
                return;
            _font = listFonts.SelectedItem.ToString();
            GeneralUtils.WriteToRegistry("BOM", "BOMFONT", _font.ToString());
            if (ReportTabctrl.SelectedIndex == 1)
            {
                DisplayReportSchedule();
            }
        }
        /// <summary>
        /// Turns the filter, category and pricing-file controls on or off together; the tab handler
        /// turns them off while the report tab is shown.
        /// </summary>
        private void EnableCtrls(bool bVal)
        {
            TypeCombo.IsEnabled = bVal;
            MaterialCombo.IsEnabled = bVal;
            FamilyCombo.IsEnabled = bVal;
            OptionsCombo.IsEnabled = bVal;
            FieldListView.IsEnabled = bVal;
            CheckAllCategories.IsEnabled = bVal;
            PricingFile.IsEnabled = bVal;
            OpenReport.IsEnabled = bVal;
            LineNumberCombo.IsEnabled = bVal;
            OptionsCombo.IsEnabled = bVal;
            CostOptionsCombo.IsEnabled = bVal;
        }
        /// <summary>
        /// Scales report font sizes: 20 × 0.75 = 15 for body rows at Medium.
        /// </summary>
        private void SetFontSize(int index)
        {
            // An index outside 0 to 3 leaves the previous factor in place.
            if (index == 0) //Small
                _fontSize = 0.55;
            else if (index == 1) //Medium
                _fontSize = 0.75;
            else if (index == 2) //Large
                _fontSize = 0.85;
            else if (index == 3) //XLarge
                 _fontSize = 1.2;
        }
        /// <summary>
        /// Applies the new size factor, redraws the report if it is visible, and stores the index
        /// so SetInitialValues can restore it next time.
        /// </summary>
        private void listFontsSize_SelectionChanged_1(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = listFontsSize.SelectedIndex;
            if (index < 0)
                return;
            SetFontSize(index);
            
            if (ReportTabctrl.SelectedIndex == 1)
            {
                DisplayReportSchedule();
            }
            
            GeneralUtils.WriteToRegistry("BOM", "BOMFONTSIZE", index.ToString());
        }
        private void listFiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }            
        /// <summary>
        /// Stores the chosen material; ALL turns the material test off in SetMaterial and counts
        /// toward Allchecked.
        /// </summary>
        private void MaterialCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = MaterialCombo.SelectedIndex;
            if (index < 0)
                return;
            _MaterialCombo = MaterialCombo.Items[index].ToString();
            ListBOM();
        }
        /// <summary>
        /// Mode 0 adds the name of the checkbox's ElementItem to _CategoryCombo and any other mode
        /// removes it, then the list is rebuilt. The sender must be a CheckBox whose DataContext is
        /// an ElementItem.
        /// </summary>
        void SelectItemsCat(object sender, int mode)
        {
            string s1 = (((sender as System.Windows.Controls.CheckBox).DataContext) as ElementItem).Name;
            if(mode == 0)
                _CategoryCombo.Add(s1);
            else
                _CategoryCombo.Remove(s1);
                    
            ListBOM();
        }
        private void Categoryombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        { 
        }
        /// <summary>
        /// Stores the chosen Spec value used by SetFamilyName, then rebuilds.
        /// </summary>
        private void FamilyCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = FamilyCombo.SelectedIndex;
            if (index < 0)
                return;
            _FamilyCombo = FamilyCombo.Items[index].ToString();
            ListBOM();
        }
        /// <summary>
        /// Only sets the basis for the next Calculate; no item is repriced here. The index order
        /// matches the CostUnit enum.
        /// </summary>
        private void PerListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CostUnit = (CostUnit)PerListBox.SelectedIndex;
        }
        /// <summary>
        /// Exports the current listing to CSV; any exception is shown with code 107.
        /// </summary>
        private void SaveAs_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                ShowSaveDialogExcel();
              }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 107: " + ex.Message);
             }
        }
        /// <summary>
        /// The cost filter is read by ValidCostOption during the rebuild.
        /// </summary>
        private void CostOptionsCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ListBOM();
        }
        /// <summary>
        /// Index 0 is ALL, 1 keeps only priced items and 2 only unpriced ones; "priced" means
        /// UnitPriceD is above 0.
        /// </summary>
        private bool ValidCostOption(MaterialData fm)
        {
            if (CostOptionsCombo.SelectedIndex == 0)
                return true;
            if (CostOptionsCombo.SelectedIndex == 1) //Cost Assigned
            {
                if (fm.UnitPriceD > 0)
                    return true;
                else
                    return false;
            }
            else if (CostOptionsCombo.SelectedIndex == 2)
            {
                if (fm.UnitPriceD > 0)
                    return false;
                else
                    return true;
            }
            // Any other index, such as -1 before the list is filled, hides the item.
            return false;
        }
        /// <summary>
        /// Asks for a report title. On OK the title is stored in the registry (SetInitialValues
        /// reads it back) and _bOverwritename is set, so DisplayReportSchedule keeps this title.
        /// </summary>
        private void AddNew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            EditOneField df = new EditOneField();
            df.ModeValue = 0;
            df.DlgTitle = "New Report Name";
            df.DlgLabel = "Name";
            df.Value = _ReportName;
            df.ShowDialog();
            if (df.OK)
            {
                _ReportName = df.Value;
                GeneralUtils.WriteToRegistry("BOM", "BOMTITLE", _ReportName);
                _bOverwritename = true;
            }
        }
        /// <summary>
        /// Creates the report table with one column per grid column, each as wide as its grid
        /// column is on screen, plus an empty row 0.
        /// </summary>
        private Table AddTableList(ref TableRow currentRow)
        {
            Table table1 = new Table();
            Brush bb = Brushes.White;
            
            table1.Background = bb;

            int k = 0;
            int rr = this.ScheduleListViewGrid.Columns.Count;
            for (k = 0; k < rr; k++)
            {
                table1.Columns.Add(new TableColumn());
                GridLength width = new GridLength(ScheduleListViewGrid.Columns[k].ActualWidth);
                // Adds to the running page width that DisplayReportSchedule resets and then
                // scales; the table copies the current on-screen column widths.
                dPageWidth += ScheduleListViewGrid.Columns[k].ActualWidth;
                table1.Columns[k].Width = width;
            }
                      
            table1.RowGroups.Add(new TableRowGroup());
            table1.RowGroups[0].Rows.Add(new TableRow());
            // Row 0 is handed back through the ref so AddHeader can put the company logo in it.
            currentRow = table1.RowGroups[0].Rows[0];

            return table1;
        }
        /// <summary>
        /// Refills TypeCombo with the types whose upper-case form contains the filter; an empty
        /// filter keeps every type. The first remaining entry is selected at once, which narrows
        /// the listing. Example: the filter "ELB" leaves only types containing ELB, drops ALL, and
        /// lists the first such type only.
        /// </summary>
        private void ApplyFilter(string s)
        {
            TypeCombo.Items.Clear();
            foreach(string s1 in _AllTypes)
            {
                // Entries are added in upper case; SetName compares ignoring case, so the
                // selection still matches item values.
                string s11 = s1.ToUpper();
                if(s11.Contains(s) || s11.IndexOf(s) >=0 || s.Trim().Length == 0 )
                TypeCombo.Items.Add(s11);
            }
            if (TypeCombo.Items.Count > 0)
                TypeCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// The filter text is upper-cased and trimmed before matching; exceptions are ignored.
        /// </summary>
        private void FilterTxtBox_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                string sNewFilter = FilterTxtBox.Text.ToUpper().Trim();
                ApplyFilter(sNewFilter);
            }
            catch
            {
            }
           
        }
        /// <summary>
        /// Stores the chosen PartSizeLongDesc value for SetName, then rebuilds.
        /// </summary>
        private void TypeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
           
            int index = TypeCombo.SelectedIndex;
            if (index < 0)
                return;
            _SelectedTypeCombo = TypeCombo.Items[index].ToString();
            ListBOM();
        }
        
        /// <summary>
        /// Tab 1 is the printable report: editing, pricing, import and filter controls are disabled
        /// and the font lists enabled, then the report is built. Tab 0 reverses this. After an
        /// import the handler returns before changing anything.
        /// </summary>
        private void ReportTabctrl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (bImportedMode)
                    return;
                if (ReportTabctrl.SelectedIndex == 1)
                {
                    FieldListView.Visibility = Visibility.Hidden;
                    SaveAs.IsEnabled = true;
                    AddNew.IsEnabled = false;
                    FilterTxtBox.IsEnabled = false;
                    NewFieldButton.IsEnabled = false;
                    EditFieldButton.IsEnabled = false;
                    ResetButton.IsEnabled = false;
                    DeleteFile.IsEnabled = false;

                    listFonts.IsEnabled = true;
                    listFontsSize.IsEnabled = true;
                    UnitsListBox.IsEnabled = false;

                    PerListBox.IsEnabled = false;
                    PriceTextBox.IsEnabled = false;
                    Calculate.IsEnabled = false;
                    BrowseImportButton.IsEnabled = false;
                    UpdateImportButton.IsEnabled = false;
                    AllowEditCheck.IsEnabled = false;

                    this.EnableCtrls(false);
                    SavedConfigsCombo.IsEnabled = false;
                }
                else
                {      
                    FieldListView.Visibility = Visibility.Visible;
                    listFonts.IsEnabled = false;
                    listFontsSize.IsEnabled = false;
                    DeleteFile.IsEnabled = true;
                    NewFieldButton.IsEnabled = true;
                    EditFieldButton.IsEnabled = true;
                    ResetButton.IsEnabled = true;

                    SaveAs.IsEnabled = true;
                    AddNew.IsEnabled = true;
                    FilterTxtBox.IsEnabled = true;
                    PerListBox.IsEnabled = true;
                    PriceTextBox.IsEnabled = true;
                    Calculate.IsEnabled = true;
                    UnitsListBox.IsEnabled = true;
                    BrowseImportButton.IsEnabled = true;
                    UpdateImportButton.IsEnabled = true;
                    AllowEditCheck.IsEnabled = true;
                    EnableCtrls(true);
                    SavedConfigsCombo.IsEnabled = true;
                }

                if (ReportTabctrl.SelectedIndex == 1)
                {
                    if (bImportedMode)
                        return;
                    DisplayReportSchedule(); 
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 110: " + ex.Message);
            }
        }
        /// <summary>
        /// Converts the stored drawing-unit quantity into the chosen report unit, rounds it to 2
        /// decimals, then multiplies by the unit price. For example, 1500 mm shown in meters at a
        /// price of 4 gives 1.5 × 4 = 6.
        /// </summary>
        private void CalculateCost(CostUnit cu, ref MaterialData MatData, double dcost, string sLUnits, string sVUnits, string sWUnits)
        {
            // CostUnit values 0 to 3 follow the PerListBox order: Length, Volume, Weight, Number.
            if (cu == 0) //Length
            {
                // A Length price is used only when the item has a Length value; otherwise the
                // method returns with Price and Cost unchanged.
                if (MatData.GetValueFromKey("Length").Trim().Length > 0)
                {
                    // LengthD is in the saved drawing units. Each if-chain below applies at most
                    // one factor, and when drawing and report units are the same none applies.
                    // Example: 24 in shown in feet is 24 × 0.0833333 = 1.9999992, rounded to 2.
                    double d = MatData.LengthD;
                    if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Foot)
                        d *= 0.0833333;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Centimeter)
                        d *= 2.54;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Millimeter)
                        d *= 25.4;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Meter)
                        d *= 0.0254;

                    if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Inch)
                        d *= 12;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Centimeter)
                        d *= 30.48;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Millimeter)
                        d *= 304.8;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Meter)
                        d *= 0.3048;

                    if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Inch)
                        d *= 0.0393701;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Centimeter)
                        d *= 0.1;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Foot)
                        d *= 0.00328084;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Meter)
                        d *= 0.001;

                    if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Inch)
                        d *= 0.393701;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Millimeter)
                        d *= 10;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Foot)
                        d *= 0.0328084;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Meter)
                        d *= 0.01;

                    if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Inch)
                        d *= 39.3701;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Millimeter)
                        d *= 1000;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Foot)
                        d *= 3.28084;
                    else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Centimeter)
                        d *= 100;

                    // Rounding comes before the multiplication, so the price uses the two-decimal
                    // quantity: 1.234 m at 10 per meter gives 1.23 × 10 = 12.3.
                    d = System.Math.Round(d, 2);
                    // The cost text is the currency prefix plus the default ToString of the
                    // product, with no fixed number of decimals.
                    string sCost = currency+(d * dcost).ToString();
                    MatData.Price = d*dcost;
                    MatData.Cost = sCost;
                    string sCost1 = currency + dcost.ToString();

                    // With a currency prefix C and 4 per meter, the text reads "[C4]/[ m ]".
                    MatData.UnitPrice = "[" +sCost1 + "]/" + sLUnits;
                    MatData.UnitPriceD = dcost;
                    return;
                }
            }
            else if (cu == CostUnit.Volume)
            {
                // Volume factors are the cubes of the length factors; for example 1 ft³ = 12³ =
                // 1728 in³.
                double d = MatData.VolumeD;

                // Unlike Length, no check for an empty value is made; the stored VolumeD is priced
                // as it is. Example: 2,500,000,000 mm³ shown in meters is × 0.000000001 = 2.5 m³.
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Foot)
                    d *= 0.000578704;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Centimeter)
                    d *= 16.3871;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Millimeter)
                    d *= 16387.1;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch && _unitType == REVUnits.Meter)
                    d *= 0.0000163871;

                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Inch)
                    d *= 1728;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Centimeter)
                    d *= 28316.8;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Millimeter)
                    d *= 28320000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot && _unitType == REVUnits.Meter)
                    d *= 0.0283168;

                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Inch)
                    d *= 0.0000610237;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Centimeter)
                    d *= 0.001;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Foot)
                    d *= 0.0000000353147;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter && _unitType == REVUnits.Meter)
                    d *= 0.000000001;

                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Inch)
                    d *= 0.0610237;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Millimeter)
                    d *= 1000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Foot)
                    d *= 0.0000353147;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter && _unitType == REVUnits.Meter)
                    d *= 0.000001;

                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Inch)
                    d *= 61023.7;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Millimeter)
                    d *= 1000000000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Foot)
                    d *= 35.3147;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter && _unitType == REVUnits.Centimeter)
                    d *= 1000000;

                d = System.Math.Round(d, 2);
                string sCost = currency+(d * dcost).ToString();
                MatData.Price = d*dcost;
                MatData.Cost = sCost;
                string sCost1 = currency + dcost.ToString();
                MatData.UnitPrice = "[" + sCost1 + "]/" + sVUnits;

                MatData.UnitPriceD = dcost;
            }
            else if (cu == CostUnit.Weight)
            {
                // Weight is stored in kilograms and priced per pound for imperial report units.
                double d = MatData.WeightD;
                // No conversion for metric report units; 10 kg shown in pounds is 22.0462, rounded
                // to 22.05 before pricing.
                if (_unitType == REVUnits.Foot || _unitType == REVUnits.Inch)
                    d *= 2.20462;

                d = System.Math.Round(d, 2);
                string sCost = currency + (d * dcost).ToString();
                string sCost1 = currency + dcost.ToString();
                MatData.Price = d*dcost;
                MatData.Cost = sCost;
                MatData.UnitPrice = "[" +sCost1 + "]/" + sWUnits;
               
                MatData.UnitPriceD = dcost;
            }
            else if (cu == CostUnit.Number)
            {
                // Number pricing rounds to 3 decimals instead of 2 and is based on CountD, not on
                // a converted quantity.
                MatData.Price = System.Math.Round(dcost * MatData.CountD,3);
                string sCost = currency + MatData.Price.ToString();
                string sCost1 = currency + dcost.ToString();
                MatData.Cost = sCost;
                MatData.UnitPrice = "[" + sCost1 + "]/number";
              
                MatData.UnitPriceD = dcost;
            }
        }
        /// <summary>
        /// Writes the whole in-memory pricing set to _sPricingFile, replacing the file's content;
        /// errors are shown and otherwise ignored.
        /// </summary>
        private void SerializePricing()
        {
            try
            {
                // XMLFileName is updated even when no file is written, so SavePricing's existence
                // test reads the current path.
                _PricingXML.XMLFileName = _sPricingFile;
                // With no pricing file chosen (the report runs without pricing) nothing is written.
                if (_sPricingFile.Trim().Length == 0)
                    return;
                XmlSerializer reader = new XmlSerializer(typeof(PricingXML));
                StreamWriter file = new StreamWriter(_sPricingFile);
                reader.Serialize(file, _PricingXML);
                file.Close();
            }
            catch (Exception ex)
            { 
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }
        /// <summary>
        /// Writes to the existing pricing file, or asks for a new path through SaveAsPricing when
        /// XMLFileName does not exist on disk.
        /// </summary>
        private void SavePricing()
        { 
            // If the pricing file is not on disk, the user is asked for a path first.
            if (!System.IO.File.Exists(_PricingXML.XMLFileName))
            {
                SaveAsPricing();
                return;
            }
            SerializePricing();
        }
        private void PricingFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SavePricing();
        }
        /// <summary>
        /// Suggests the last used pricing path from the registry, or "Pricing_1" the first time. On
        /// OK the path is stored in the registry, becomes the current pricing file, and the
        /// in-memory prices are written to it.
        /// </summary>
        private void SaveAsPricing()
        {
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                string reg = "";

                dlg.Filter = "Pricing File (*.xml)|*.xml";
                dlg.FileName = "Pricing_1";
                if (GeneralUtils.ReadFromRegistry("PricingFilePath", "Path", ref reg) == true)
                {
                    dlg.FileName = reg;
                }

                Nullable<bool> result = dlg.ShowDialog();
                if (result == true)
                {
                   
                     GeneralUtils.WriteToRegistry("PricingFilePath", "Path", dlg.FileName);
                    
                     _sPricingFile = dlg.FileName;

                     _PricingXML.XMLFileName = _sPricingFile;
                    
                     SerializePricing();
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 131: " + ex.Message);
            }
        }
        /// <summary>
        /// Picks the pricing catalog (the *.xml price list) the BOM prices are read from and loads it.
        /// </summary>
        private void EditCatalogButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Pricing File (*.xml)|*.xml";
            dlg.FileName = _sPricingFile;
            if (dlg.ShowDialog() == true)
            {
                GeneralUtils.WriteToRegistry("PricingFilePath", "Path", dlg.FileName);
                _sPricingFile = dlg.FileName;
                // The in-memory pricing set is replaced only when the file exists; no rebuild is
                // started here.
                DeSerializePricing();
            }
        }
        /// <summary>
        /// Runs the pricing save-as flow, asking for a file path and writing the current prices
        /// there.
        /// </summary>
        private void OpenReport_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveAsPricing();
        }

        /// <summary>
        /// Stores the chosen LineNumberTag value for SetLineNumber, then rebuilds.
        /// </summary>
        private void LineNumberCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = LineNumberCombo.SelectedIndex;
            if (index < 0)
                return;
            _SelectedLineNumberCombo = LineNumberCombo.Items[index].ToString();
            ListBOM();
        }
        /// <summary>
        /// Converts a volume in drawing units into the report unit and adds its label. If the two
        /// units are the same, the value rounded to 3 decimals is kept.
        /// </summary>
        private string GetVolumeUnit(double d1)
        {
            string sval = "";
            // d starts as the rounded input and is replaced by a converted value only when drawing
            // and report units differ. Example: 2 ft³ shown in inches becomes 2 × 1728 = 3456
            // [in3].
            double d = Math.Round(d1,3);

            string sunits = "";
            if (_unitType == REVUnits.Foot)
                sunits = " [ft3]";
            else if (_unitType == REVUnits.Inch)
                sunits = " [in3]";
            else if (_unitType == REVUnits.Meter)
                sunits = " [m3]";
            else if (_unitType == REVUnits.Centimeter)
                sunits = " [cm3]";
            else if (_unitType == REVUnits.Millimeter)
                sunits = " [mm3]";

            if (_unitType == REVUnits.Inch) /* Inch*/
            {
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                    d = d1 * 1728.000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
                    d = d1 * 61023.7;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
                    d = d1 * 0.0610237;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
                    d = d1 * 0.0000610238015791;
                sval = Math.Round(d, 3).ToString() + sunits;
            }
            else if (_unitType == REVUnits.Foot) /* Foot*/
            {
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
                    d = d1 * 0.000578704;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
                    d = d1 * 35.3146412031104;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
                    d = d1 * 0.00003531464120371077;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
                    d = d1 * 0.0000000353147;
                sval = Math.Round(d, 3).ToString() + sunits;
            }
            else if (_unitType == REVUnits.Meter) /* Meter*/
            {
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
                    d = d1 * 0.0000163871;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                    d = d1 * 0.0283168;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
                    d = d1 * 0.000001;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
                    d = d1 * 0.000000001;
                sval = Math.Round(d, 3).ToString() + sunits;
            }
            else if (_unitType == REVUnits.Centimeter) /* Centimeter*/
            {
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
                    d = d1 * 16.3871;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
                    d = d1 * 1000000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                    d = d1 * 28316.8;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
                    d = d1 * 0.001;
                sval = Math.Round(d, 3).ToString() + sunits;
            }
            else if (_unitType == REVUnits.Millimeter) /* Millimiter*/
            {
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Inch)
                    d = d1 * 16387.1;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Meter)
                    d = d1 * 1000000000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Centimeter)
                    d = d1 * 1000;
                else if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Foot)
                    d = d1 * 28320000.00;
                sval = Math.Round(d, 3).ToString() + sunits;
            }
            // If _unitType matches none of the five units, an empty string is returned.
            return sval;
        }
        /// <summary>
        /// Imperial report units show pounds by multiplying by 2.20462, so 10 becomes 22.046 [lb].
        /// Every other unit shows the value with a [kg] label.
        /// </summary>
        private string GetWeightUnit(double val)
        {
            string s1 = Math.Round(val,3).ToString();
            if(_unitType == REVUnits.Foot || _unitType == REVUnits.Inch)
            {
                s1 = Math.Round(val * 2.20462, 3).ToString() + " [lb]";
            }
            else
                s1 += " [kg]";
            
            return s1;
        }
        void SetTotal()
        {
        }
        private void UnitsListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // UnitsListBox order is Meter, Centimeter, Millimeter, Foot, Inch.
            int index = UnitsListBox.SelectedIndex;
            if (index == -1)
                return;
            // Ignores the selection made by SetInitialValues while the window is loading; only
            // later user changes switch report units.
            if (bUnitsSet == false)
                return;
            // The list order (Meter, Centimeter, Millimeter, Foot, Inch) must match the REVUnits
            // enum values for this cast to pick the right unit.
            _unitType = (REVUnits)index;
            // Labels are set before the rebuild because ListBOM passes them into CalculateCost.
            SetUnitTypes();
            ListBOM();
            
        }
        /// <summary>
        /// A field not found in the saved state for the current fields file is checked by default.
        /// </summary>
        private bool GetIsChecked(string s)
        {
            bool bOk = true;
            if (_CurrentFieldsFileData != null)
            {
                foreach (Topic t in _CurrentFieldsFileData.AllFields)
                {
                    // The name match ignores case, and the first matching saved entry decides.
                    if (s.Equals(t.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        return t.IsChecked;
                    }
                }
            }
            return bOk;
        }
        /// <summary>
        /// Returns true if any option whose BOMField equals f exactly, with case, is selected. A
        /// field with no option counts as unchecked, so it gets no column.
        /// </summary>
        private bool IsFieldChecked(string f)
        {
            foreach (var v in _BOMOptions.Options)
            {
                if (f.Equals(v.BOMField) )
                {
                     if (v.IsSelected)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the folder of the fields file saved in the registry; on first run the bundled
        /// sample is copied to AppData and that path is stored.
        /// </summary>
        private void ListFiles(ref int index)
        {
            savedFilenames.Clear();
            SavedConfigsCombo.Items.Clear();

            string reg = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "FieldsDirectory", ref reg) == true)
            { 
                sFile = reg;
                // The registry value is a file path; every .P3P file in its folder is listed and
                // the index of that file is returned.
                SetDefualtFile(reg, ref index);
              }
            else
            {
                // Fixed install location of the bundled sample fields file; if it is missing, no
                // file is listed and index keeps its value.
                string sProgramPath = "C:\\ProgramData\\Autodesk\\ApplicationPlugins\\PLANTo3.bundle\\Contents\\AUTOCAD\\SampleBOMFields.P3P";
                if (File.Exists(sProgramPath))
                {
                    sFile = sProgramPath;
                    string userpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CyleNor\PLANTo3\");
                    if (!Directory.Exists(userpath))
                    {
                        Directory.CreateDirectory(userpath);
                    }
                    string targetPath = Path.Combine(userpath, @"SampleBOMFields.P3P");
                    string[] lines1;
                    lines1 = File.ReadAllLines(sProgramPath);
                    // The sample is copied into the user's folder, replacing any earlier copy, and
                    // the registry then points at the copy, so later calls take the first branch.
                    System.IO.File.WriteAllLines(Path.Combine(targetPath), lines1);

                    GeneralUtils.WriteToRegistry("Settings", "FieldsDirectory", targetPath);
                    SetDefualtFile(targetPath, ref index);

                }
            }
        }
        /// <summary>
        /// Lists every .P3P file in the folder and returns the position of s1 among them, compared
        /// ignoring case; index keeps its value if s1 is not found.
        /// </summary>
        private void SetDefualtFile(string s1, ref int index)
        {
            string direcPath = Path.GetDirectoryName(s1);
            if (Directory.Exists(direcPath))
            {
                int counter = 0;
                foreach (string file in Directory.GetFiles(direcPath))
                {
                    if ((Path.GetExtension(file)).ToUpper().Equals(".P3P"))
                    {
                        // counter counts only .P3P files, so index is the file's position in
                        // SavedConfigsCombo. The order follows Directory.GetFiles.
                        if (s1.ToUpper().Equals(file.ToUpper()))
                            index = counter;
                        savedFilenames.Add(file);
                            SavedConfigsCombo.Items.Add(Path.GetFileNameWithoutExtension(file));
                            ++counter;
                      }
                 }
            }
        }  
        /// <summary>
        /// When no saved file matches, the built-in default field list is used instead.
        /// </summary>
        private void SetSavedFiles()
        {
            int iSavedIndex = -1; //-1 means keep old selection
            ListFiles(ref iSavedIndex);
            if (iSavedIndex != -1)
            {
                if (SavedConfigsCombo.Items.Count > iSavedIndex)
                {
                    // Items were cleared by ListFiles, so setting the index raises
                    // SavedConfigsCombo_SelectionChanged, which loads that file and rebuilds.
                    SavedConfigsCombo.SelectedIndex = iSavedIndex;
                }
            }
            else
            {
                SetIntialFields();
            }
        }
        /// <summary>
        /// After confirmation, the fields become every known key sorted by StandardName, the
        /// options and listing are rebuilt, and the file list is refreshed. The refresh leaves no
        /// file selected, since ListFiles clears the combo and the index it finds is not applied.
        /// </summary>
        private void ResetButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (GeneralUtils.MessageAsk("Are you sure you want to reset Fields to the default value?") == true)
            {
                SetDefaultFields();
                ListBOMOptionCheckBoxes();
                ListBOM();
                int i = -1;
                ListFiles(ref i);
            }
        }
        /// <summary>
        /// Opens the field editor with all keys, the current fields and the file path. On OK with
        /// at least one field, the returned list becomes the default fields, the options are
        /// rebuilt and the files listed again. That relisting may select the registry's file and
        /// reload its fields through SavedConfigsCombo_SelectionChanged.
        /// </summary>
        private void AddOrEditField(List<Topic> fields, string sf)
        {
            EditFieldsView sv = new EditFieldsView(allkeys, fields, sf); 
            sv.ShowDialog();
            // savedItems takes the editor's list even when the editor was cancelled.
            savedItems = sv.selectedItems;
            if (sv.OK && savedItems.Count > 0)
            {
                _DefaultFields = new List<Topic>();
                foreach (var ss in savedItems)
                {
                    _DefaultFields.Add(ss);
                }

                ListBOMOptionCheckBoxes();
                SetSavedFiles();

            }
        }
        /// <summary>
        /// Needs a selected fields file; passes a new list holding the same Topic objects, so
        /// _DefaultFields itself changes only when the editor returns OK.
        /// </summary>
        private void EditFieldButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int i = SavedConfigsCombo.SelectedIndex;
            if (i < 0)
            {
                GeneralUtils.DisplayMessage("No Saved Configuration has been selected");
                return;
            }

            string sf = "";

            if (savedFilenames.Count > i)
            {
                sf = savedFilenames[i];
            }
            List<Topic> editfields = new List<Topic>();
            foreach(Topic e1 in _DefaultFields)
            {
                editfields.Add(e1);
            }
            AddOrEditField(editfields, sf);
        }
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Keeps every toolbar button visible and hides the overflow arrow.
            foreach (var item in TopToolbar.Items)
            {
                System.Windows.Controls.ToolBar.SetOverflowMode(item as FrameworkElement, OverflowMode.Never);
            }
            // FindName returns null when the toolbar template has no part with this name, and the
            // check skips the hide.
            var overflowGroup = TopToolbar.Template.FindName("OverflowGrid", TopToolbar) as FrameworkElement;
            if (overflowGroup != null)
            {
                overflowGroup.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Loads the pricing file when it exists; otherwise the current pricing set is kept. Read
        /// errors are shown and also leave the current set in place.
        /// </summary>
        void DeSerializePricing()
        {
            try
            {
                if (System.IO.File.Exists(_sPricingFile))
                {
                    System.Xml.Serialization.XmlSerializer _readerp = new System.Xml.Serialization.XmlSerializer(typeof(PricingXML));
                    System.IO.StreamReader _filep = new System.IO.StreamReader(_sPricingFile);
                    _PricingXML = (PricingXML)_readerp.Deserialize(_filep);
                    _filep.Close();
                }
            }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }
        /// <summary>
        /// Same as editing, but with an empty file path passed to the editor.
        /// </summary>
        private void NewFieldButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string sf = "";
            List<Topic> editfields = new List<Topic>();
            foreach(Topic t in _DefaultFields)
            {
                editfields.Add(t);
            }
            AddOrEditField(editfields, sf);
        }
        /// <summary>
        /// After confirmation, deletes the selected fields file from disk, relists the files and
        /// rebuilds. Exceptions, such as a failed delete, are ignored.
        /// </summary>
        private void DeleteFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            int i = SavedConfigsCombo.SelectedIndex;
            if (i < 0)
            {
                GeneralUtils.DisplayMessage("No Saved Configuration has been selected");
                return;
            }
            string sf = "";
            if (savedFilenames.Count > i)
            {
                sf = savedFilenames[i];
                try
                {
                    if (GeneralUtils.MessageAsk("Are you sure you want to delete selected file?") == true)
                    {
                        System.IO.File.Delete(sf);
                        SetSavedFiles();
                        ListBOMOptionCheckBoxes();
                        ListBOM();
                    }
                }
                catch
                {
                }
            }         
        }
        /// <summary>
        /// Default fields are every known key, sorted by StandardName; this order becomes the
        /// column order.
        /// </summary>
        private void SetDefaultFields()
        {
            _DefaultFields.Clear();
            foreach(Topic t1 in allkeys)
            {
                _DefaultFields.Add(t1);
            }
            _DefaultFields = _DefaultFields.OrderBy(x => x.StandardName).ToList<Topic>();
        }
        private void DrawingUnitsListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Adds a checked field whose name and standard name are both s.
        /// </summary>
        private void AddDefFields(string s)
        {
            Topic t = new Topic();
            t.Name = s;
            t.StandardName = s;
            t.IsChecked = true;
            _DefaultFields.Add(t);
        }
        private void SetIntialFields()
        {
            String sVal = "";
            // If the sample file is found next to the assembly folder, it is selected and the
            // hard-coded defaults are not loaded.
            if (GetVerType(ref sVal))
            {
                savedFilenames.Add(sVal);
                SavedConfigsCombo.Items.Add(Path.GetFileNameWithoutExtension(sVal));
                // Selecting index 0 raises SavedConfigsCombo_SelectionChanged, which loads the
                // first listed file.
                SavedConfigsCombo.SelectedIndex = 0;
                return;
            }

            // The built-in default is these 19 fields in this column order.
            _DefaultFields.Clear();
            
            this.AddDefFields("PnPClassName");
            this.AddDefFields("Count");
            this.AddDefFields("ShortDescription");
            this.AddDefFields("PartSizeLongDesc");
            this.AddDefFields("PressureClass");
            this.AddDefFields("NominalDiameter");
            this.AddDefFields("LineNumberTag");
            this.AddDefFields("Tag");
            this.AddDefFields("Spec");
            this.AddDefFields("InsulationType");
            this.AddDefFields("InsulationThickness");
            this.AddDefFields("Schedule");
            this.AddDefFields("Material");
            this.AddDefFields("Manufacturer");
            this.AddDefFields("Length");
            this.AddDefFields("Weight");
            this.AddDefFields("Volume");
            this.AddDefFields("Cost");
            this.AddDefFields("UnitPrice");
        }
        /// <summary>
        /// Looks for SAMPLEBOMFIELDS.P3P one folder above the assembly. Example: for an assembly in
        /// X\Y\lib.dll, folderPath becomes X\Y, then X; Path.Combine returns its rooted second
        /// argument X\, giving X\SAMPLEBOMFIELDS.P3P. Any exception returns false.
        /// </summary>
        private bool GetVerType(ref string fullpath)
        {
            try
            {
                fullpath = "";
                var fillName = Assembly.GetExecutingAssembly().Location;
                var folderPath = Directory.GetParent(fillName).FullName;
                DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
                var sName = dirInfo.FullName;
                folderPath = Path.GetDirectoryName(sName);
                fullpath = Path.Combine(folderPath, folderPath + "\\") + "SAMPLEBOMFIELDS.P3P";
                if (File.Exists(fullpath))
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Besides the result, a match sets _CurrentFieldsFileData to the stored entry; when there
        /// is no match, that field keeps its value. Paths are compared in upper case.
        /// </summary>
        private bool FieldsFileExists(FieldsFileData fd)
        {
            foreach (FieldsFileData ffd in _AllFiledsFilesData)
            {
                if (fd.sFile.ToUpper().Equals(ffd.sFile.ToUpper()))
                {
                    _CurrentFieldsFileData = ffd;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Saves the checked state of every field for the selected fields file into
        /// FieldsFileStatus.P3P; there is one entry per file path, compared ignoring case.
        /// </summary>
        private void SetCheckedFields()
        {
            int index = SavedConfigsCombo.SelectedIndex;
            if (index < 0)
                return;
            if (savedFilenames.Count > index)
            {
                string sf = savedFilenames[index];
                // The state is saved only when options exist; each option becomes a Topic with its
                // name and selected state.
                if (_BOMOptions != null && _BOMOptions.Options != null)
                {
                    FieldsFileData ffd = new FieldsFileData();
                    ffd.sFile = sf;
                    foreach (BOMOption op in _BOMOptions.Options)
                    {
                        Topic t = new Topic();
                        t.Name = op.Name;
                        t.StandardName = op.Name;
                        t.IsChecked = op.IsSelected;
                        ffd.AllFields.Add(t);
                    }
                    if (!FieldsFileExists(ffd))
                    {
                        _AllFiledsFilesData.Add(ffd);
                    }
                    try
                    {
                        string userpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CyleNor\PLANTo3\");
                        if (!Directory.Exists(userpath))
                        {
                            Directory.CreateDirectory(userpath);
                        }
                        _sFieldsFile = Path.Combine(userpath, "FieldsFileStatus.P3P");
                        foreach (FieldsFileData fd in _AllFiledsFilesData)
                        {
                            // If the entry already exists, FieldsFileExists has left it in place;
                            // its fields are replaced with the new state.
                            if (ffd.sFile.ToUpper().Equals(fd.sFile.ToUpper()))
                            {
                                fd.AllFields = ffd.AllFields;
                                break;
                            }
                        }
                        XmlSerializer writer = new XmlSerializer(typeof(List<FieldsFileData>));
                        // The whole list is written each time, replacing the status file.
                        StreamWriter file = new StreamWriter(_sFieldsFile);
                        writer.Serialize(file, _AllFiledsFilesData);
                        file.Close();
                    }
                    catch (Exception ex)
                    {
                        GeneralUtils.DisplayMessage(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// True for an empty list, since no item is unselected.
        /// </summary>
        private bool AllCatChecked()
        {
            foreach (ElementItem el in _elemetItems_Cat)
            {
                if (!el.IsSelected)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Selects every category item through CheclAllCats, with the per-item handlers muted by
        /// _bAllCheckMode.
        /// </summary>
        private void CheckAll_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            _bAllCheckMode = true;
            CheclAllCats(0);
            _bAllCheckMode = false;
        }
        /// <summary>
        /// Unselects every category item the same way; _CategoryCombo is left empty.
        /// </summary>
        private void CheckAll_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            _bAllCheckMode = true;
            CheclAllCats(1);
            _bAllCheckMode = false;
        }
        private void CategoryCheck_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_bAllCheckMode)
                return;
            SelectItemsCat(sender, 1);
        }
        /// <summary>
        /// Mode 0 selects every item and lists its name, mode 1 unselects every item, and both
        /// rebuild once at the end. _CategoryCombo is cleared first in every mode.
        /// </summary>
        private void CheclAllCats(int imode)
        {
            _CategoryCombo.Clear();
            for (int i = 0; i < _elemetItems_Cat.Count; i++)
            {
                if (imode == 0)
                {
                    _CategoryCombo.Add(_elemetItems_Cat[i].Name);
                    _elemetItems_Cat[i].IsSelected = true;
                }
                else if (imode == 1)
                {
                    _elemetItems_Cat[i].IsSelected = false;
                }
            }
            if (imode != -1)
                ListBOM();
        }

        /// <summary>
        /// Names of the selected category items, kept by SelectItemsCat and CheclAllCats.
        /// </summary>
        List<string> _CategoryCombo = new List<string>();
        /// <summary>
        /// Chosen material; ALL means no material filter.
        /// </summary>
        private string _MaterialCombo = "ALL";

        HashSet<string> _AllTypes = new HashSet<string>();
        HashSet<string> _AllMaterials = new HashSet<string>();
        HashSet<string> _AllCaregories = new HashSet<string>();
        HashSet<string> _AllFamily = new HashSet<string>();
        /// <summary>
        /// Category items with checkboxes, built by SetCategories, all selected at first.
        /// </summary>
        List<ElementItem> _elemetItems_Cat = new List<ElementItem>();
        HashSet<string> _AllLinenumbers = new HashSet<string>();
        HashSet<string> _AllSizes = new HashSet<string>();
        HashSet<string> _AllServices = new HashSet<string>();
        HashSet<string> _allNames = new HashSet<string>();
        /// <summary>
        /// Items currently shown in the grid; UpdatePrice sums their prices and DisplayNo counts
        /// them.
        /// </summary>
        ObservableCollection<MaterialData> _CutMaterialDataArray = new ObservableCollection<MaterialData>();
        private string _FamilyCombo = "ALL";
        string _font = "";

        FlowDocument doc = new FlowDocument();
        private string _SelectedTypeCombo = "ALL";
        private string _SelectedLineNumberCombo = "ALL";
        private string _SelectedSizeCombo = "ALL";
        private string _SelectedServiceCombo = "ALL";

        private MatBasicProps _MatBasicProps;
        private TotalsData _TotalsData;
        private List<TotalsData> TotalsDataCol;

        /// <summary>
        /// Table bound to the grid, rebuilt by every listing; SetSortedRows reads its Rows.
        /// </summary>
        TableData ResultData;
        List<string> ColumnHeaders;

        /// <summary>
        /// Checked fields in _DefaultFields order; it sets the grid, CSV and report columns.
        /// </summary>
        List<Topic> CurrentHeader = new List<Topic>();
        private string _ReportName = "New Report";
        /// <summary>
        /// Font size factor, 0.75 (Medium) by default.
        /// </summary>
        double _fontSize = 0.75;
        string currency = "";

        /// <summary>
        /// SetSavedFiles runs first, so the chosen fields file loads before the lists; its ListBOM
        /// call returns at once because _JustLoaded is still false. ListCategories builds TVItems,
        /// which SetCategory needs during the first ListBOM.
        /// </summary>
        void SetInitialLists()
        {
            SetSavedFiles();
            ListCategories();
            SetMaterials();
            SetLineNumbers();
            SetAlTypes();
            SetFamilies();
            SetSizes();
            SetServices();
        }
        /// <summary>
        /// Builds the CSV text from the sorted rows and writes it, replacing any existing file at
        /// that path.
        /// </summary>
        private void SaveNow()
        {
            writeItem();

            System.IO.File.WriteAllText(_SaveAsName, _reportCSV.ToString());
          
        }
        private void ShowSaveDialogExcel()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog1 = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog1.Filter = "CSV|*.csv";

            // The suggested file name is the drawing name from the DWGNAME system variable,
            // without its extension.
            string fileName = System.IO.Path.GetFileNameWithoutExtension(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DWGNAME").ToString());
            saveFileDialog1.FileName = fileName;
            Nullable<bool> result = saveFileDialog1.ShowDialog();
            if (result == true)
            {
                _SaveAsName = saveFileDialog1.FileName;
                SaveNow();
            }
        }
        /// <summary>
        /// Every known field key passed in by the caller; source of SetDefaultFields and of the
        /// field editor.
        /// </summary>
        List<Topic> allkeys = new List<Topic>();
        List<string> allCategories = new List<string>();

        /// <summary>
        /// Reads the report title-box values from the registry; a key that is missing leaves its
        /// field unchanged. ForQutation is true only for the exact text "YES" and false for any
        /// other stored value.
        /// </summary>
        private void SetTitleFromRegistry()
        {
            string sValue = "";

            if (GeneralUtils.ReadFromRegistry("Settings", "ProjectName", ref sValue) == true)
            {
                ProjectName = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "CreatedBy", ref sValue) == true)
            {
                CreatedBy = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "CheckedBy", ref sValue) == true)
            {
                CheckedBy = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ApprovedBy", ref sValue) == true)
            {
                ApprovedBy = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "Revision", ref sValue) == true)
            {
                Revision = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "Date", ref sValue) == true)
            {
                Date = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "TitleBox", ref sValue) == true)
            {
                TitleText = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ForQutation", ref sValue) == true)
            {
                if (sValue.Equals("YES"))
                    ForQutation = true;
                else
                    ForQutation = false;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "compLogoFileLoc", ref sValue) == true)
            {
                compLogoFileLoc = sValue;
            }
            sValue = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "custLogoFileLoc", ref sValue) == true)
            {
                custLogoFileLoc = sValue;
            }
        }
        /// <summary>
        /// Logo file paths; AddHeader draws a logo only when its file exists.
        /// </summary>
        private string compLogoFileLoc = "";
        private string custLogoFileLoc = "";
        private string TitleText = "";
        private string ProjectName = "";
        private string CreatedBy = "";
        private string CheckedBy = "";
        private string ApprovedBy = "";
        private string Revision = "";
        private string Date = "";
        /// <summary>
        /// Chooses between "For Quotation" and "For Purchase" in the report header.
        /// </summary>
        private bool ForQutation = true;

        /// <summary>
        /// Reads the title values again, then puts the company logo in row 0 if its file exists and
        /// adds rows 1 to 9: title, quotation line, customer logo row, then project, creator,
        /// checker, approver, revision and date. Every cell spans all grid columns.
        /// </summary>
        private void AddHeader(TableRow currentRow, Table table1)
        {
            SetTitleFromRegistry();

            if (System.IO.File.Exists(compLogoFileLoc))
            {
                // The logo is loaded from an absolute file URI and drawn at 100 by 100, keeping
                // its aspect ratio.
                BitmapImage showlogoSource = new BitmapImage(new System.Uri(compLogoFileLoc, UriKind.Absolute));
                System.Windows.Controls.Image logoImage = new System.Windows.Controls.Image();
                logoImage.Source = showlogoSource;

                System.Windows.Documents.BlockUIContainer buic = new System.Windows.Documents.BlockUIContainer(logoImage);
                logoImage.Stretch = Stretch.Uniform;
                logoImage.Width = 100;
                logoImage.Height = 100;
                currentRow.Cells.Add(new TableCell(buic));

                currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
                currentRow.Cells[0].TextAlignment = TextAlignment.Left;
                currentRow.Cells[0].LineHeight = 100;
            }

            // AddHeader always adds rows 1 to 9 whether or not the logos exist; the report body
            // relies on this fixed count.
            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[1];

            Brush bbb = Brushes.LightSteelBlue;

            currentRow.Background = bbb;
            // Title font is 35 times the size factor, so 26.25 at Medium.
            currentRow.FontSize = 35 * _fontSize;
            currentRow.FontFamily = ScheduleListViewGrid.FontFamily;
            currentRow.FontWeight = FontWeights.Bold;

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run(TitleText))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Center;
            currentRow.Cells[0].LineHeight = 10;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[2];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run(ForQutation ? "For Quotation" : "For Purchase"))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Center;
            // Quotation line is 30 times the factor, so 22.5 at Medium.
            currentRow.FontSize = 30 * _fontSize;
            currentRow.Cells[0].LineHeight = 10;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[3];

            if (System.IO.File.Exists(custLogoFileLoc))
            {
                BitmapImage showlogoSource1 = new BitmapImage(new System.Uri(custLogoFileLoc, UriKind.Absolute));
                System.Windows.Controls.Image logoImage1 = new System.Windows.Controls.Image();
                logoImage1.Source = showlogoSource1;

                System.Windows.Documents.BlockUIContainer buic1 = new System.Windows.Documents.BlockUIContainer(logoImage1);
                logoImage1.Stretch = Stretch.Uniform;
                logoImage1.Width = 100;
                logoImage1.Height = 100;
         
                currentRow.Cells.Add(new TableCell(buic1));
                currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
                currentRow.Cells[0].TextAlignment = TextAlignment.Center;
                currentRow.Cells[0].LineHeight = 100;
            }

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[4];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Project Name:  " + ProjectName))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Left;
            currentRow.Cells[0].LineHeight = 15;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[5];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Create By:         " + CreatedBy))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Left;
            currentRow.Cells[0].LineHeight = 15;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[6];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Checked By:      " + CheckedBy))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Left;
            currentRow.Cells[0].LineHeight = 15;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[7];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Approved By:    " + ApprovedBy))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Left;
            currentRow.Cells[0].LineHeight = 15;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[8];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Revision:           " + Revision ))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Left;
            currentRow.Cells[0].LineHeight = 15;

            table1.RowGroups[0].Rows.Add(new TableRow());
            currentRow = table1.RowGroups[0].Rows[9];

            currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Date:                  " + Date))));

            currentRow.Cells[0].ColumnSpan = this.ScheduleListViewGrid.Columns.Count;
            currentRow.Cells[0].TextAlignment = TextAlignment.Left;
            currentRow.Cells[0].LineHeight = 15;

        }
        private void GridViewColumnHeader_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        /// <summary>
        /// When TypeCombo shows ALL every value matches; any other selection must equal the item
        /// value ignoring case.
        /// </summary>
        private bool SetName(string s1)
        {
            if (_SelectedTypeCombo.Equals("ALL"))
            {
                return true;
            }
            else if (_SelectedTypeCombo.ToUpper().Equals(s1, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ALL matches every item; otherwise the item's LineNumberTag must equal the chosen value
        /// ignoring case.
        /// </summary>
        private bool SetLineNumber(string s)
        {
            if (_SelectedLineNumberCombo.Equals("ALL"))
            {
                return true;
            }
            else if (_SelectedLineNumberCombo.ToUpper().Equals(s, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ALL matches every item; otherwise Material must equal the chosen value ignoring case.
        /// </summary>
        private bool SetMaterial(string s)
        {
            if (_MaterialCombo.Equals("ALL"))
            {
                return true;
            }
            else if (_MaterialCombo.Equals(s,StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Filters on the item's Spec value, with ALL matching every item.
        /// </summary>
        private bool SetFamilyName(string s)
        {
            if (_FamilyCombo.Equals("ALL"))
            {
                return true;
            }
            else if (_FamilyCombo.Equals(s, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An item passes only if its class name matches a checked leaf, or a checked top node that
        /// has no children (the Support node). With no match the item is excluded.
        /// </summary>
        private bool SetCategory(string pnpclass)
        {
            foreach (var v2 in TVItems)
            {
                if (v2.Nodes.Count > 0)
                {
                        foreach (TVDWGNode v in v2.Nodes)
                        {
                            if (v.Name.Equals(pnpclass, StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (v.IsSelected == true)
                                {
                                    return true;
                                }
                            }
                        }
                }
                else
                {
                    if (v2.Name.Equals(pnpclass, StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (v2.IsSelected == true)
                        {
                            return true;
                        }
                   }
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces TotalsDataCol with one totals entry: count as text, length and volume in report
        /// units with labels, weight through GetWeightUnit, and cost with the currency prefix.
        /// Clearing ItemsSource before assigning it makes the list show the new collection.
        /// </summary>
        private void SetTotals(int cnt, string cost, double vol, double weght, double len)
        {
            TotalsDataCol = new List<TotalsData>();
            _TotalsData = new TotalsData();
            _TotalsData.TotalCount = cnt.ToString();

            _TotalsData.TotalLength = GeneralUtils.GetLengthS(Math.Round(len, 3), _unitType);

            string s1 = currency + cost;
            _TotalsData.TotalCost = s1;
            int iCount = 0;
            Int32.TryParse(cnt.ToString(), out iCount);

            _TotalsData.TotalVolume = GetVolumeUnit(Math.Round(vol, 3));
            _TotalsData.TotalWeight = GetWeightUnit(Math.Round(weght, 3));

            TotalsDataCol.Add(_TotalsData);
            TotalListView.ItemsSource = null;
            TotalListView.ItemsSource = TotalsDataCol;
            TotalListView.SelectedIndex = 0;
        }
        List<int> columnShowHide = new List<int>();
        List<int> columnShowHideIndex = new List<int>();

        /// <summary>
        /// columnShowHide and columnShowHideIndex keep one entry for every default field in order:
        /// 1 if the field is checked, 0 if not.
        /// </summary>
        private void SetHeader()
        {
            CurrentHeader.Clear();
            columnShowHide.Clear();
            columnShowHideIndex.Clear();

            int i = 0;

             foreach (var ff in _DefaultFields)
             {
                 if (IsFieldChecked(ff.Name))
                 {
                     CurrentHeader.Add(ff);
                     columnShowHide.Add(1);
                     columnShowHideIndex.Add(i);
                 }
                 else
                 {
                     columnShowHide.Add(0);
                     columnShowHideIndex.Add(i);
                 }

                 ++i;
             }
        }
        /// <summary>
        /// Shows the item count in the title and enables the catalog and column buttons only when
        /// items are listed.
        /// </summary>
        private void DisplayNo()
        {
            this.Title = "[PLANTo3] Bill of Materials View" + "[ " + _CutMaterialDataArray.Count.ToString() + " items]";
            if (_CutMaterialDataArray.Count > 0)
            {
                EditCatalogButton.IsEnabled = true;
                EditColumnButton.IsEnabled = true;
            }
            else
            {
                EditCatalogButton.IsEnabled = false;
                EditColumnButton.IsEnabled = false;
            }
        }
        /// <summary>
        /// Order matters: pricing is loaded, the default fields set, and the lists, units and
        /// initial values built before the first ListBOM.
        /// </summary>
        private void SetAllValues()
        {
            DeSerializePricing();
            // The full key list is the starting field set; loading a saved fields file in
            // SetInitialLists may replace it.
            SetDefaultFields();
            
            SetInitialLists();
            SetUnitTypes();
            SetInitialValues();

            if (_bFromXML)
            {
                OptionsCombo.IsEnabled = false;
            }
            ListOptions();
            // Options are built here only if loading a saved fields file has not built them
            // already.
            if (_BOMOptions.Options.Count == 0)
                ListBOMOptionCheckBoxes();

            // Set just before the first ListBOM so the one build happens once every list and unit
            // is ready.
            _JustLoaded = true;
            ListBOM();
            // Set after the first build, so UnitsListBox changes made during setup do not run
            // SetUnitTypes and ListBOM again.
            bUnitsSet = true;
        }
        /// <summary>
        /// Cost total is added up again from the listed items.
        /// </summary>
        private void UpdatePrice(int index ,MaterialData md1)
        {
            // Returns without any change when index is not a valid grid row.
            if (ScheduleListViewGrid.Items.Count <= index)
                return;
            
            double d = 0;
            // The total cost is the sum of Price over the listed items, so items hidden by filters
            // are left out.
            foreach (MaterialData md in _CutMaterialDataArray)
            {
                d += md.Price;
            }

            if (TotalsDataCol.Count > 0)
            {
                TotalsDataCol[0].TotalCost = currency + d.ToString();
                TotalListView.ItemsSource = null;
                TotalListView.ItemsSource = TotalsDataCol;
                TotalListView.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// True exactly when a grid row with material data has been selected.
        /// </summary>
        private bool SetCurrentRow()
        {
            if (currentMatData == null)
                return false;
            if (currentMatData != null)
            {
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Prices the selected item with the typed unit price and the chosen basis. The flow is:
        /// check a selection, offer to create a pricing file if none exists, read the price,
        /// compute cost, store the price, write the pricing file when one exists, refresh the
        /// totals, then rebuild the grid table and the sorted rows.
        /// </summary>
        private void Calculate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                if (!SetCurrentRow())
                {
                    return;
                }

                if (currentMatData == null)
                {
                    GeneralUtils.DisplayMessage("No item has been selected");
                    return;
                }
               
                bool bLoadPricing = false;

                // The pricing file is written after the price change only if it exists or was just
                // created.
                if (System.IO.File.Exists(_PricingXML.XMLFileName) == false)
                {
                    if (GeneralUtils.MessageAsk(@"No pricing file has been specified. Do you want to create a new pricing file?") == true)
                    {
                        SavePricing();
                        bLoadPricing = true;
                    }
                }
                else
                {
                    bLoadPricing = true;
                }
           
                if(PriceTextBox.Text.Trim().Length == 0)
                {
                    GeneralUtils.DisplayMessage(@"Unit price cannot be null");
                    return;
                }

                double d = Convert.ToDouble(PriceTextBox.Text);


                if (d > 0)
                {
                    // m3 refers to the same object as currentMatData, so each pair of assignments
                    // below sets one value.
                    MaterialData m3 = currentMatData;

                    currentMatData.UnitPriceD = d;
                    m3.UnitPriceD = d;

                    currentMatData._CostUnit = CostUnit;
                    m3._CostUnit = CostUnit;

                    CalculateCost(currentMatData._CostUnit, ref currentMatData, currentMatData.UnitPriceD, sLUnits, sVUnits, sWUnits);

                    // The price is stored in the pricing set only when some model entity shares
                    // the item's SetName key.
                    this.SaveUnitPrice(currentMatData);
                    m3.bModified = true;
                    if (bLoadPricing == true)
                    {
                        SerializePricing();
                    }
                    UpdatePrice(currentIndex, currentMatData);

                    // The grid table is rebuilt from _CutMaterialDataArray so the new cost and
                    // unit price appear.
                    this.ResultData = new TableData(CurrentHeader, _CutMaterialDataArray, _unitType);

                    DataGridHelper.SetTableData(ScheduleListViewGrid, ResultData);

                    SetSortedRows();
                }
                else
                {
                    GeneralUtils.DisplayMessage("Price must be grater than 0.0");
                }
               }
            catch(Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 108: " + ex.Message);
            }
        }
        /// <summary>
        /// Saves each column width under its header name in the BOM registry key, then writes the
        /// pricing file; any exception is ignored so closing is never blocked.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                foreach (var dc in ScheduleListViewGrid.Columns)
                {
                    // Column widths are saved to the registry under each header name when the
                    // window closes.
                    GeneralUtils.WriteToRegistry("BOM", dc.Header.ToString(), dc.ActualWidth.ToString());
                }
                SerializePricing();
            }
            catch
            {
            }
        }
        DataLinksManager _dlm;
        /// <summary>
        /// Takes the first newly selected row, stores it and its material data, and shows the
        /// item's unit price and pricing basis in the editors. Rows without material data are
        /// ignored.
        /// </summary>
        private void ScheduleListViewGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            currentRow = e.AddedItems[0] as TableDataRow;
            if (currentRow == null)
            {
                return;
            }
            currentMatData = currentRow.Mat;
            if (currentMatData == null)
            {
                return;
            }
            currentIndex = ScheduleListViewGrid.SelectedIndex;
            PriceTextBox.Text = currentRow.Mat.UnitPriceD.ToString();
            // The stored CostUnit value maps straight to the PerListBox position (Length, Volume,
            // Weight, Number).
            PerListBox.SelectedIndex = (int)currentRow.Mat._CostUnit;
        }
        /// <summary>
        /// A price is stored only if some model entity has the same SetName key as the item.
        /// </summary>
        void SaveUnitPrice(MaterialData md)
        {
            try
            {
                foreach (var v1 in this.AllEntityProperyDict)
                {
                    // Each entity is wrapped in a new MaterialData only to compute its SetName key
                    // for the comparison.
                    MaterialData m = new MaterialData(v1.Value);
                    if (m.SetName().Equals(md.SetName()))
                    {
                        _PricingXML.SetPrice(md);
                        break;
                    }
                }
            }
            catch
            { 
            }
        }
        /// <summary>
        /// Allows grid edits; BeginningEdit still locks the computed columns.
        /// </summary>
        private void AllowEditCheck_Checked(object sender, RoutedEventArgs e)
        {
            ScheduleListViewGrid.IsReadOnly = false;
        }
        private void AllowEditCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            ScheduleListViewGrid.IsReadOnly = true;
        }
        /// <summary>
        /// Reads a CSV in writeItem's layout, turns each data line into a MaterialData, links rows
        /// to model entities by part row id, replaces the window's entity data with the imported
        /// rows and rebuilds. Totals come from the last line when it has five fields. Errors are
        /// shown with code 132.
        /// </summary>
        private void BrowseImportButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                string reg = "";

                dlg.Filter = "Pricing File (*.csv)|*.csv";
                if (GeneralUtils.ReadFromRegistry("ImportFilePath", "Path", ref reg) == true)
                {
                    dlg.FileName = reg;
                }

                Nullable<bool> result = dlg.ShowDialog();
                
                if (result == true)
                {
                    bool bParsed = false;

                    GeneralUtils.WriteToRegistry("ImportFilePath", "Path", dlg.FileName);

                    ImportLabel.Text = System.IO.Path.GetFileName(dlg.FileName);

                    // The layout matches writeItem: line 0 is the title, line 1 the headers, then
                    // data rows, and the last line holds the totals.
                    string[] lines = System.IO.File.ReadAllLines(@dlg.FileName);
                    string sLastLine = "";
                    // Fewer than three lines cannot hold title, headers and data, so the file is
                    // reported invalid.
                    if (lines.Length >= 3)
                    {
                       
                        columnHeader_Import.Clear();
                        string collumnnames = lines[1];
                        if (collumnnames.Trim().Length > 0)
                        {
                            string[] cols = collumnnames.Split(new char[] { ',' });
                            if (cols.Length > 0)
                            {
                                foreach (string s in cols)
                                {
                                    // The PARTID column is left out of the header list; its value
                                    // is read from the column after the last header.
                                    if (s.Equals("PARTID"))
                                    {
                                        continue;
                                    }
                                    else
                                        columnHeader_Import.Add(s);
                                }
                            }
                        }

                        AllEntityProperyDict_Imported = new Dictionary<int, MaterialData>();
                        // j numbers the accepted data lines from 1 and becomes each imported row's
                        // key.
                        int j = 0;
                        int nn = lines.Length;
                        // With exactly three lines, the only line after the headers is the totals
                        // line, so no data is read and the file is reported invalid.
                        if (lines.Length > 3)
                        {
                            // The last line is not read as data because it holds the totals.
                            for (int i = 2; i < lines.Length - 1; i++)
                            {
                                string[] cols = lines[i].Split(new char[] { ',' });
                                // Rows with fewer fields than headers are skipped, so a value that
                                // contains a comma shifts the columns.
                                if (cols.Length >= columnHeader_Import.Count)
                                {
                                    MaterialData mData = new MaterialData();
                                    int ii = 0;
                                    foreach (string s in cols)
                                    {
                                        if (columnHeader_Import.Count <= ii)
                                            break;
                                        // Cells are mapped by position to the header names,
                                        // skipping PARTID; cells past the last header are not
                                        // mapped.
                                        SetValue(columnHeader_Import[ii], s, ref mData);
                                        ++ii;

                                    }
                                    int iD = 0;
                                    // An extra trailing column is read as the part row id, used to
                                    // find the matching model entity and copy its matching ids.
                                    if (cols.Length > columnHeader_Import.Count)
                                    {
                                        int m;
                                        if (int.TryParse(cols[cols.Length - 1], out m))
                                        {
                                            iD = m;
                                        }
                                    }
                                    ++j;
                                    foreach (var v in AllEntityProperyDict)
                                    {
                                        MaterialData mData1 = v.Value;
                                        if (mData1 != null)
                                        {
                                            try
                                            {
                                                // Each entity's part row id is looked up through the
                                                // DataLinks manager; lookups that throw are skipped.
                                                // When the line has no numeric trailing id, iD stays
                                                // 0.
                                                mData1.PartId = _dlm.FindAcPpRowId(mData1.EID);
                                                int i1 = (int)mData1.PartId;
                                                if (i1.Equals(iD))
                                                {
                                                    if (mData1.AllMatchingIds != null)
                                                    {
                                                        mData.AllMatchingIds = mData1.AllMatchingIds;
                                                    }
                                                    break;
                                                }

                                            }
                                            catch
                                            {
                                            }
                                        }

                                    }

                                    AllEntityProperyDict_Imported.Add(j, mData);
                                }
                            }
                            // The totals line is kept only when data lines were read.
                            sLastLine = lines[lines.Length - 1];
                        }
                        bParsed = (AllEntityProperyDict_Imported.Count > 0) ? true : false;
                    }
                    if (!bParsed)
                    {
                        GeneralUtils.DisplayMessage("The imported file is invalid or corrupt!");
                    }

                     // The imported rows replace the model data for this window even when parsing
                     // failed, in which case the list is empty.
                     AllEntityProperyDict = new Dictionary<int, MaterialData>();
                     foreach (var v in AllEntityProperyDict_Imported)
                     {
                         AllEntityProperyDict.Add(v.Key, v.Value);
                     }
                     ListBOM();

                    if (sLastLine.Length > 4)
                    {
                        string[] cols = sLastLine.Split(new char[] { ',' });
                        // Totals are taken from the file only when the last line has exactly five
                        // fields.
                        if (cols.Length == 5)
                        {
                            TotalsDataCol.Clear();

                            TotalsDataCol = new List<TotalsData>();
                            _TotalsData = new TotalsData();
                            // Example: a last line "12,3.5 [m],0.2 [m3],40 [kg],C100" fills count,
                            // length, volume, weight and cost in that order, as text.
                            _TotalsData.TotalCount = cols[0];
                            _TotalsData.TotalLength = cols[1];
                            _TotalsData.TotalVolume = cols[2];
                            _TotalsData.TotalWeight = cols[3];
                            _TotalsData.TotalCost = cols[4];
                    
                            TotalsDataCol.Add(_TotalsData);
                            TotalListView.ItemsSource = null;
                            TotalListView.ItemsSource = TotalsDataCol;
                            TotalListView.SelectedIndex = 0;
                        }
                    }
                    // Imported mode keeps the report tab hidden and makes the tab handler return
                    // early.
                    bImportedMode = true;
                    this.h2.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 132: " + ex.Message);
            }
        }
        /// <summary>
        /// The six computed fields go to their own properties, with Weight stored as
        /// MaterialUnitWeight; every other column is appended as a key/value pair. Names are
        /// compared exactly, with case.
        /// </summary>
        private void SetValue(string key, string value, ref MaterialData mat)
        {
            if (key.Equals("Count"))
            {
                mat.Count = value;
                return;
            }
            else if (key.Equals("Length"))
            {
                mat.LengthS = value;
                return;
            }
            else if (key.Equals("Volume"))
            {
                mat.Volume = value;
                return;
            }
            else if (key.Equals("Weight"))
            {
                mat.MaterialUnitWeight = value;
                return;
            }
            else if (key.Equals("Cost"))
            {
                mat.Cost = value;
                return;
            }
            else if (key.Equals("UnitPrice"))
            {
                mat.UnitPrice = value;
                return;
            }
            else
            {
                mat.Keys.Add(key);
                mat.Values.Add(value);
            }
        }
        /// <summary>
        /// Sets index to the column position of header c in CurrentHeader (exact, case-sensitive
        /// match); index is left unchanged when c is not found.
        /// </summary>
        private bool GetCellValue(ref int index, string c)
        {
            for (int i = 0; i < CurrentHeader.Count; i++)
            {
                if (CurrentHeader[i].Name.Equals(c))
                {
                    index = i;
                    return true;
                }
            }
            return false;
        }

        private void ScheduleListViewGrid_BeginningEdit(object sender, System.Windows.Controls.DataGridBeginningEditEventArgs e)
        {
            currentRow = e.Row.DataContext as TableDataRow;
            string sheader = e.Column.Header.ToString();
           
            // Computed columns are set to read-only here, so they cannot be edited even when Allow
            // Edit is on.
            if (sheader.Equals("Length") || sheader.Equals("Cost") || sheader.Equals("Count") || sheader.Equals("UnitPrice") || sheader.Equals("Volume") || sheader.Equals("Weight"))
            {
                e.Column.IsReadOnly = true;
            }
            else if (sheader.Equals("Spec"))
            {
                // Spec cells are edited through a separate picker; on OK the chosen value is
                // written into the row cell under the Spec column.
                EditSpecView si = new EditSpecView();
                si.ShowDialog();
                if (si.OK)
                {
                    TableDataRow t = currentRow;
                    if (t != null)
                    {
                        int k = 0;
                        if (GetCellValue(ref k, sheader))
                        {
                            if (t.Cells.Count > k)
                            {
                                t.Cells[k] = si.Value;
                            }
                        }
                    }
                }
            }
        }
         /// <summary>
         /// Cells are taken to follow CurrentHeader order; returns an empty string when the header
         /// is absent or the row has too few cells.
         /// </summary>
         string GetCellValue(List<string> cells, string header)
         {
             int i = 0;
             for (i = 0; i < CurrentHeader.Count; i++)
             {
                 if ( cells.Count > i && CurrentHeader[i].Name.Equals(header))
                 {
                     return cells[i];
                 }
             }
             return "";
         }

         private void UpdateConnector(Autodesk.AutoCAD.DatabaseServices.ObjectId id, StringCollection keys, StringCollection vals)
         {
             using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
             {
                 var v2 = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
             }
         }
        
        /// <summary>
        /// A text edit is written to every linked entity in AllMatchingIds after the user confirms;
        /// failures on single ids are skipped and all changes are accepted together.
        /// </summary>
        private void UpdayeCell(System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            if (currentRow != null)
            {
                try
                {
                    string sheader = e.Column.Header.ToString();
                    if (sheader.Equals("Length") || sheader.Equals("Cost") || sheader.Equals("Count") || sheader.Equals("UnitPrice") || sheader.Equals("Volume") || sheader.Equals("Weight"))
                    {
                        e.Column.IsReadOnly = true;
                        return;
                    }
                    System.Windows.Controls.TextBox tb = e.EditingElement as System.Windows.Controls.TextBox;
                    if (tb != null)
                    {
                        if (currentRow.Mat.AllMatchingIds != null)
                        {
                            string svalue = tb.Text;
                            // The prompt shows how many linked entities will change.
                            if (GeneralUtils.MessageAsk("There are " + currentRow.Mat.AllMatchingIds.Count.ToString() + @" Entities with this description Are you sure you want to update them?") == true)
                            {
                                StringCollection SC = new StringCollection();
                                SC.Add(sheader);
                                StringCollection SC1 = new StringCollection();
                                SC1.Add(svalue);

                                foreach (int id1 in currentRow.Mat.AllMatchingIds)
                                {
                                    try
                                    {
                                        if (_dlm != null)
                                        {
                                            if (_dlm.HasLinks(id1))
                                            {
                                                // Only entities with data links get the new value,
                                                // under a property named after the column header.
                                                _dlm.SetProperties(id1, SC, SC1);
                                            }
                                          
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // Changes are committed once, after every id has been tried.
                                _dlm.AcceptChanges();
                                try
                                {
                                    // Every cell under a column with this header gets the new
                                    // text, so the grid shows the value without a rebuild.
                                    for (int i = 0; i < CurrentHeader.Count; i++)
                                    {
                                        if (CurrentHeader[i].Name.Equals(sheader) && currentRow.Cells.Count > 0)
                                        {
                                            currentRow.Cells[i] = svalue;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                        else
                        {
                            GeneralUtils.DisplayMessage("There are no entities associated with the selected item.");
                        }
                    }
                }
                catch
                {
                }

            }
        }
        /// <summary>
        /// Stores the edited row before UpdayeCell reads currentRow.
        /// </summary>
        private void ScheduleListViewGrid_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            currentRow = e.Row.DataContext as TableDataRow;
            UpdayeCell(e);
        }
        private void ScheduleListViewGrid_RowEditEnding(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
        }
        /// <summary>
        /// flowDoc is filled only by DisplayReportSchedule, so on the grid tab the report is built
        /// first and then printed.
        /// </summary>
        private void PrintButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (ReportTabctrl.SelectedIndex == 0)
            {
                DisplayReportSchedule();
            }
            DoThePrint(flowDoc);
        }
        private void UpdateImportButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Returns when nothing has been imported; otherwise asks for confirmation when
            // imported rows exist.
            if (this.AllEntityProperyDict_Imported == null)
                return;
            if (this.AllEntityProperyDict_Imported.Count > 0 && !GeneralUtils.MessageAsk("You are about to update current model with the data just imported. Are you sure you want to continue?"))
                return;

            foreach (var v1 in AllEntityProperyDict_Imported)
            {
                if (v1.Value != null)
                {
                    foreach (var v2 in AllEntityProperyDict)
                    {
                        MaterialData md2 = v2.Value;
                    }
                }
            }
        }
        /// <summary>
        /// Fields are joined with commas, and commas inside values are removed first so columns
        /// stay aligned.
        /// </summary>
        private void writeItem()
        {
            _reportCSV = new System.Text.StringBuilder();
            _reportCSV.AppendLine(this._ReportName);
            string outputLine = "";

            int jj = 0;

            List<string> allNames = new List<string>();
            foreach (Topic t in this.CurrentHeader)
            {
                allNames.Add(t.Name);
            }
            // Header names are joined with commas, with no comma after the last one.
            foreach (string v1 in allNames)
            {
                if (jj == allNames.Count - 1)
                {
                    outputLine += v1;
                }
                else
                    outputLine += v1 + ",";
                ++jj;
            }
            _reportCSV.AppendLine(outputLine);
            jj = 0;

            foreach (RowSortedItem md in _CutMaterialDataArray_Sorted)
            {
                int z = 0;
                jj = 0;
                string outputLine1 = "";
                string value = "";
                foreach (string s in md.RowItems)
                {
                    // Example: a cell "1,200" is written as "1200".
                    string ssnn = s.Replace(",", "");
                    if (z == 0)
                    {
                        value = ssnn;
                    }
                    else
                        value = ssnn;
                    if (jj == allNames.Count - 1)
                    {
                        outputLine1 += value;
                    }
                    else
                        outputLine1 += value + ",";
                    ++jj;
                    ++z;
                }
                _reportCSV.AppendLine(outputLine1);
            }

            // The header line ends with a comma while the totals line does not.
            _reportCSV.AppendLine("Total Count,Total Length,Total Volume,Total Weight,Total Cost," );

            // One totals line follows the label line; TotalsDataCol holds a single entry after
            // every listing.
            foreach (TotalsData tt in TotalsDataCol)
            {
                _reportCSV.AppendLine(tt.TotalCount + "," + tt.TotalLength + "," + tt.TotalVolume + "," + tt.TotalWeight + "," + tt.TotalCost);
            }
        }
        private void ClodeButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Reorders the sorted row list by the clicked column, which the CSV export and report
        /// follow. e.Handled is not set, so the DataGrid also sorts its own rows.
        /// </summary>
        private void ScheduleListViewGrid_Sorting(object sender, System.Windows.Controls.DataGridSortingEventArgs e)
        {
            string shealder = e.Column.Header.ToString();
            try
            {
                foreach (RowSortedItem rsi in _CutMaterialDataArray_Sorted)
                {
                    int j = 0;
                    foreach (Topic tt in rsi.Columns)
                    {
                        if (tt.Name.Equals(shealder, StringComparison.OrdinalIgnoreCase))
                        {
                            // A row whose columns lack the clicked header keeps its previous
                            // SortedItem.
                            rsi.SortedItem = rsi.RowItems[j];
                            break;
                        }
                        ++j;
                    }
                }
                // The list is sorted by the clicked column as text, not by number, opposite to its
                // current direction.
                if (e.Column.SortDirection != ListSortDirection.Ascending)
                    _CutMaterialDataArray_Sorted = new List<RowSortedItem>(_CutMaterialDataArray_Sorted.OrderBy(item => item.SortedItem));
                else
                    _CutMaterialDataArray_Sorted = new List<RowSortedItem>(_CutMaterialDataArray_Sorted.OrderByDescending(item => item.SortedItem));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Opens the title-box dialog; AddHeader reads the title values from the registry each time
        /// it runs.
        /// </summary>
        private void TitleButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ReportTitleView rtv = new ReportTitleView();
            rtv.ShowDialog();
            if (rtv.OK)
            {
                return;
            }
        }
        /// <summary>
        /// ALL followed by the distinct sizes in sorted order; SetSizeNumber compares each item's
        /// Size against the choice.
        /// </summary>
        private void SetSizes()
        {
            _AllSizes.Clear();
            _AllSizes.Add("ALL");
            SizeCombo.Items.Clear();
            HashSet<string> hs = new HashSet<string>();

            foreach (string s in _MatBasicProps.Sizes)
            {
                hs.Add(s);
            }

            foreach (string s in hs.OrderBy(name => name))
            {
                _AllSizes.Add(s);
            }
            foreach (string s in _AllSizes)
            {
                SizeCombo.Items.Add(s);
            }
            if (SizeCombo.Items.Count > 0)
                SizeCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// ALL followed by the distinct service values in sorted order, used by SetServiceNumber.
        /// </summary>
        private void SetServices()
        {
            _AllServices.Clear();
            _AllServices.Add("ALL");
            ServiceCombo.Items.Clear();

            HashSet<string> hs = new HashSet<string>();
            foreach (string s in _MatBasicProps.Services)
            {
                hs.Add(s);
            }

            foreach (string s in hs.OrderBy(name => name))
            {
                _AllServices.Add(s);
            }

            foreach (string s in _AllServices)
            {
                ServiceCombo.Items.Add(s);
            }
            if (ServiceCombo.Items.Count > 0)
                ServiceCombo.SelectedIndex = 0;
        }
        private void ConnectorCheck_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        private void ConnectorCheck_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {

        }
        private void CheckConnectors_Checked(object sender, RoutedEventArgs e)
        {

        }
        private void CheckConnectors_Unchecked(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// ALL followed by the distinct line number tags in sorted order, used by SetLineNumber.
        /// </summary>
        private void SetLineNumbers()
        {
            _AllLinenumbers.Clear();
            _AllLinenumbers.Add("ALL");
            LineNumberCombo.Items.Clear();
            HashSet<string> hs = new HashSet<string>();

            foreach (string s in _MatBasicProps.LineNumbers)
            {
                hs.Add(s);
            }

            foreach (string s in hs.OrderBy(name => name))
            {
                _AllLinenumbers.Add(s);
            }

            foreach (string s in _AllLinenumbers)
            {
                LineNumberCombo.Items.Add(s);
            }
            if (LineNumberCombo.Items.Count > 0)
                LineNumberCombo.SelectedIndex = 0;
        }
        /// <summary>
        /// Stores the chosen service for SetServiceNumber, then rebuilds.
        /// </summary>
        private void ServiceCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = ServiceCombo.SelectedIndex;
            if (index < 0)
                return;
            _SelectedServiceCombo = ServiceCombo.Items[index].ToString();
            ListBOM();
        }
        /// <summary>
        /// Stores the chosen size for SetSizeNumber, then rebuilds.
        /// </summary>
        private void SizeCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = SizeCombo.SelectedIndex;
            if (index < 0)
                return;
            _SelectedSizeCombo = SizeCombo.Items[index].ToString();
            ListBOM();
        }
        /// <summary>
        /// True only when every combo is at ALL and every category item is selected; ListBOM then
        /// skips the per-field filter checks.
        /// </summary>
        private bool Allchecked()
        {
            return (_SelectedTypeCombo.Equals("ALL") && _SelectedLineNumberCombo.Equals("ALL") && _MaterialCombo.Equals("ALL") && _SelectedServiceCombo.Equals("ALL") && _SelectedSizeCombo.Equals("ALL") && _FamilyCombo.Equals("ALL") && AllCatChecked());
        }
        /// <summary>
        /// ALL matches every item; otherwise the item's Size must equal the chosen value ignoring
        /// case.
        /// </summary>
        private bool SetSizeNumber(string s)
        {
            if (_SelectedSizeCombo.Equals("ALL"))
            {
                return true;
            }
            else if (_SelectedSizeCombo.ToUpper().Equals(s, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// ALL matches every item; otherwise the item's Service must equal the chosen value
        /// ignoring case.
        /// </summary>
        private bool SetServiceNumber(string s)
        {
            if (_SelectedServiceCombo.Equals("ALL"))
            {
                return true;
            }
            else if (_SelectedServiceCombo.ToUpper().Equals(s, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Ignored during a bulk change by CheclAllCats; otherwise adds the item's name and
        /// rebuilds.
        /// </summary>
        private void CategoryCheck_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_bAllCheckMode)
                return;
            SelectItemsCat(sender, 0);
        }
        /// <summary>
        /// Builds one selected category item per PnP class name, sorted, and lists every name as
        /// chosen.
        /// </summary>
        private void SetCategories()
        {
            _elemetItems_Cat.Clear();
            _CategoryCombo.Clear();
            foreach(string s in this._MatBasicProps.PnpClasses)
            {
                allCategories.Add(s);
            }
            allCategories.Sort();
            foreach (string s in allCategories)
            {
                _AllCaregories.Add(s);
            }
            foreach (string s in _AllCaregories)
            {
                ElementItem el = new ElementItem();
                el.IsSelected = true;
                el.Name = s;
                _elemetItems_Cat.Add(el);
                _CategoryCombo.Add(s);
            }
        }
        /// <summary>
        /// Category tree of top nodes and class-name leaves; SetCategory reads the IsSelected flags
        /// here to filter items.
        /// </summary>
        ObservableCollection<TVDWGNode> TVItems = new ObservableCollection<TVDWGNode>();

        string _sRoot = "";
        bool bCatChecked = false;
        /// <summary>
        /// Sub-part types found on connectors; ListCategories fills it, and it is also passed to
        /// the column editor.
        /// </summary>
        HashSet<string> uiquconn = new HashSet<string>();
        /// <summary>
        /// Groups each entity's PnP class name by the entity's object class into Equipment,
        /// Connector/Fasteners, Pipe Run Components, Support and Structure, then builds the
        /// category tree in that fixed order, with every node selected. A group with no names gets
        /// no node.
        /// </summary>
        private void ListCategories()
        {
            try
            {
                HashSet<string> eq = new HashSet<string>();
                HashSet<string> pins = new HashSet<string>();
                uiquconn.Clear();

                HashSet<string> struc = new HashSet<string>();
                HashSet<string> supp = new HashSet<string>();
                HashSet<string> allc = new HashSet<string>();

                // The transaction is used only to open connectors for reading, and it is disposed
                // without a commit.
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    foreach (var de2 in AllEntityProperyDict)
                    {
                        string spnpclass = de2.Value.GetValueFromKey("PnPClassName");
                        Autodesk.AutoCAD.DatabaseServices.ObjectId id = de2.Value.EID;
                        // Each class name is listed once per group; a repeat skips further work
                        // for that entity.
                        if (id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DEQUIPMENT"))
                        {
                            if(eq.Add(spnpclass) == false) 
                                continue;
                        }
                        else if (id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DPIPEINLINEASSET") || id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DPIPE"))
                        {
                            if (pins.Add(spnpclass) == false) 
                                continue;
                        }
                        else if (id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DCONNECTOR"))
                        {
                            // Connectors add their sub-part types, not the PnP class name, as tree
                            // entries.
                            Connector c4 = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead, false, true) as Connector;
                            if (c4 != null)
                            {
                                foreach (var v2 in c4.AllSubParts)
                                {
                                    try
                                    {
                                        if (v2 is SubPart)
                                        {
                                            var eee = v2 as SubPart;
                                            uiquconn.Add(eee.PartSizeProperties.Type);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }

                        else if (id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTURESTAIR") || id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREMEMBER") ||
                           id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREPLATE") || id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTURELADDER")
                           || id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTUREANCHORAGE") || id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSTRUCTURERAILING"))
                        {
                            if (struc.Add(spnpclass) == false) 
                                continue;
                        }
                        else if (id.ObjectClass.Name.ToUpper().Equals("ACPPDB3DSUPPORT"))
                        {
                            // Supports appear as one node without child entries.
                            supp.Add(spnpclass);
                        }
                    }
                }
                // A new tree replaces the old one, so any earlier category choices are reset to
                // selected.
                TVItems = new ObservableCollection<TVDWGNode>();
                tvParameters.ItemsSource = null;
                TVDWGNode n1 = new TVDWGNode();
                if (eq.Count > 0)
                {
                    n1.Name = "Equipment";
                    n1.IsSelected = true;
                    foreach (var s in eq)
                    {
                        TVDWGNode n2 = new TVDWGNode();
                        n2.Name = s;
                        n2.FullPath = n1.Name; 
                        n2.IsSelected = true;
                        n1.Nodes.Add(n2);
                    }
                    TVItems.Add(n1);
                }

                if (uiquconn.Count > 0)
                {
                    n1 = new TVDWGNode();
                    n1.Name = "Connector/Fasteners";
                    n1.IsSelected = true;
                    foreach (var s in uiquconn)
                    {
                        TVDWGNode n2 = new TVDWGNode();
                        n2.Name = s;
                        n2.FullPath = n1.Name; 
                        n2.IsSelected = true;
                        n1.Nodes.Add(n2);
                    }
                    TVItems.Add(n1);
                }
                if (pins.Count > 0)
                {
                    n1 = new TVDWGNode();
                    n1.Name = "Pipe Run Components";
                    n1.IsSelected = true;
                    foreach (var s in pins)
                    {
                        TVDWGNode n2 = new TVDWGNode();
                        n2.Name = s;
                        n2.FullPath = n1.Name;
                        n2.IsSelected = true;
                        n1.Nodes.Add(n2);
                    }
                    TVItems.Add(n1);
                }

                if (supp.Count > 0)
                {
                    n1 = new TVDWGNode();
                    n1.Name = "Support";
                    n1.FullPath = n1.Name;
                    n1.IsSelected = true;
                    TVItems.Add(n1);
                }

                if (struc.Count > 0)
                {
                    n1 = new TVDWGNode();
                    n1.Name = "Structure";
                    n1.IsSelected = true;
                    foreach (var s in struc)
                    {
                        TVDWGNode n2 = new TVDWGNode();
                        n2.Name = s;
                        n2.FullPath = n1.Name;
                        n2.IsSelected = true;
                        n1.Nodes.Add(n2);
                    }
                    TVItems.Add(n1);
                }

                tvParameters.ItemsSource = TVItems;

                 // The tree check handlers do nothing until the tree is built, so the initial
                 // IsSelected values do not start a rebuild.
                 bCatChecked = true;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Selects every child of the checked top node; this handler starts no rebuild itself.
        /// </summary>
        private void CheckAllCategories_Checked(object sender, RoutedEventArgs e)
        {
            TVDWGNode t = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (t != null)
            {
                if (t.Nodes.Count > 0)
                {
                    foreach (TVDWGNode t1 in t.Nodes)
                    {
                        t1.IsSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Unselects every child of the unchecked top node, again without a rebuild.
        /// </summary>
        private void CheckAllCategories_Unchecked(object sender, RoutedEventArgs e)
        {
            TVDWGNode t = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (t != null)
            {
                if (t.Nodes.Count > 0)
                {
                    foreach (TVDWGNode t1 in t.Nodes)
                    {
                        t1.IsSelected = false;
                    }
                }
            }
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!bCatChecked)
            {
                return;
            }

            TVDWGNode t = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (t != null)
            {
                if (t.Nodes.Count > 0)
                {
                    foreach (TVDWGNode t1 in t.Nodes)
                    {
                        t1.IsSelected = false;
                    }
                }
                // Setting the source again refreshes child checkboxes, since the node values may
                // not raise change events.
                tvParameters.ItemsSource = TVItems;
                ListBOM() ;
            }
        }
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!bCatChecked)
            {
                return;
            }
            TVDWGNode t = (e.Source as CheckBox).DataContext as TVDWGNode;
            if (t != null)
            {
                if (t.Nodes.Count > 0)
                {
                    foreach (TVDWGNode t1 in t.Nodes)
                    {
                        t1.IsSelected = true;
                    }
                }

                tvParameters.ItemsSource = TVItems;
                ListBOM();
            }
        }
        private void ListBOM()
        {
            // _JustLoaded becomes true only at the end of SetAllValues; until then the combo
            // SelectionChanged events raised while the lists fill do not rebuild the grid.
            if (this._JustLoaded == false)
                return;
            try
            {
                _CutMaterialDataArray.Clear();
                // The mode follows OptionsCombo: 0 is CutList and 1 is Totals.
                int modeSelected = OptionsCombo.SelectedIndex;

                // Index 1 is "Totals": one row per distinct SetName key with counts summed in
                // AllNames; otherwise BOMFirstTimeCut lists each entity on its own row.
                if (modeSelected == 1)
                {
                    SetHeader();

                    Rows = new ObservableCollection<TableDataRow>();

                    double totlength = 0;
                    double totcost = 0;

                    double totvol = 0;
                    double totwght = 0;

                    bool bAllcategories = Allchecked();

                    int index = 0;

                    int cnt = 0;

                    _allNames.Clear();
                    // The transaction stays open while the entities are read and is disposed
                    // without a commit.
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        foreach (var v in AllEntityProperyDict)
                        {
                            MaterialData mData = v.Value;

                            string s = mData.SetName();
                            // Items with an empty SetName key are never listed in Totals mode.
                            if (s.Length == 0)
                                continue;
                            // Only the first entity with each SetName key is kept; its totals come
                            // from the AllNames entry under the same key.
                            if (_allNames.Add(s) == false)
                                continue;

                            if (SetCategory(mData.GetValueFromKey("PnPClassName")) == false)
                                continue;

                            // When every filter is at ALL and every category is checked, the
                            // per-field matches are skipped. SetCategory is still applied before
                            // this test.
                            if (bAllcategories ||
                                (SetName(mData.GetValueFromKey("PartSizeLongDesc")) &&
                                 SetMaterial(mData.GetValueFromKey("Material")) &&
                                 SetFamilyName(mData.GetValueFromKey("Spec")) &&
                                 SetLineNumber(mData.GetValueFromKey("LineNumberTag")) &&
                                 SetSizeNumber(mData.GetValueFromKey("Size")) &&
                                 SetServiceNumber(mData.GetValueFromKey("Service"))))
                            {
                                // Cost text is cleared before each rebuild so an item whose price
                                // was removed does not keep an old cost string.
                                mData.Cost = "";
                                mData.UnitPrice = "";

                                mData.DocIndex = index;

                                // Linear search of the per-name totals; when no entry is found,
                                // the item keeps the quantities it already had. Example: three
                                // entities sharing one key give one row whose count is the
                                // TotalCount of 3.
                                EntityDataExt ede1 = AllNames.FirstOrDefault(es => es.Key == s).Value;
                                if (ede1 != null)
                                {
                                    mData.CountD = ede1.TotalCount;
                                    mData.LengthD = ede1.TotalLength;
                                    mData.WeightD = ede1.TotalWeight;
                                    mData.VolumeD = ede1.TotalVolume;
                                }
                                mData.Count = mData.CountD.ToString();
                                mData.LengthS = GeneralUtils.GetLengthS(Math.Round(mData.LengthD, 3), _unitType);
                                string sVolume = GetVolumeUnit(Math.Round(mData.VolumeD, 3));
                                mData.Volume = sVolume;

                                // The cost filter only decides whether a row is shown; rows it
                                // hides still add to count, length, volume, weight and cost below.
                                if (ValidCostOption(mData))
                                {
                                    if (mData.UnitPriceD > 0)
                                    {
                                        CalculateCost(mData._CostUnit, ref mData, mData.UnitPriceD, sLUnits, sVUnits, sWUnits);
                                    }
                                    _CutMaterialDataArray.Add(mData);
                                }

                                // The totals below take the merged quantities of each listed key.
                                cnt += mData.CountD;

                                totlength += mData.LengthD;
                                mData.LengthS = GeneralUtils.GetLengthS(Math.Round(mData.LengthD, 3), _unitType);
                                totvol += mData.VolumeD;
                                totwght += mData.WeightD;
                                if (mData.UnitPriceD > 0)
                                {
                                    CalculateCost(mData._CostUnit, ref mData, mData.UnitPriceD, sLUnits, sVUnits, sWUnits);
                                }

                                totcost += mData.Price;
                                index++;
                            }
                        }
                    }
                  
                    SetTotals(cnt, totcost.ToString(), totvol, totwght,totlength);

                    // The grid is built from the MaterialData list here, while the sorted list
                    // below is built from ResultData.Rows, so sorting and CSV/report output follow
                    // the table cells.
                    ResultData = new TableData(CurrentHeader, _CutMaterialDataArray, _unitType);

                    DataGridHelper.SetTableData(ScheduleListViewGrid, ResultData);

                    this.ScheduleListViewGrid.AutoGenerateColumns = false;

                    // The sorted copy feeds writeItem and DisplayReportSchedule; it is rebuilt on
                    // every listing, so any earlier column sort is lost.
                    SetSortedRows();
                }
                else
                {
                    BOMFirstTimeCut();
                }
                DisplayNo();
            }
            catch
            {
            }
           
        }

        /// <summary>
        /// Rebuilds the sorted row list, which the CSV export and the report read, from the
        /// rows of ResultData.
        /// </summary>
        private void SetSortedRows()
        {
            _CutMaterialDataArray_Sorted.Clear();
            foreach (var md3 in ResultData.Rows)
            {
                RowSortedItem r1 = new RowSortedItem();
                // RowItems is the row's own cell list, not a copy, so cell edits made in
                // UpdayeCell show up in the CSV and the report.
                r1.RowItems = md3.Cells;
                r1.Columns = this.CurrentHeader;
                _CutMaterialDataArray_Sorted.Add(r1);
            }
        }

        /// <summary>
        /// Lists every entity that passes the category and field filters on its own row, with count
        /// 1 (or NumberInSet for connectors). Cells are the item's values for the checked fields,
        /// read by field name, and the totals cover every matching entity, including those the cost
        /// filter hides.
        /// </summary>
        private void BOMFirstTimeCut()
        {
            SetHeader();

            Rows = new System.Collections.ObjectModel.ObservableCollection<TableDataRow>();

            double totlength = 0;
            double totcost = 0;

            double totvol = 0;
            double totwght = 0;

            bool bAllcategories = Allchecked();

            int index = 0;

            int cnt = 0;

            _allNames.Clear();

            bool bsr = false;
            foreach (var v in AllEntityProperyDict)
            {
                bsr = false;
                MaterialData mData = v.Value;
                if (SetCategory(mData.GetValueFromKey("PnPClassName")))
                {
                    if (bAllcategories ||
                        (SetName(mData.GetValueFromKey("PartSizeLongDesc")) &&
                         SetMaterial(mData.GetValueFromKey("Material")) &&
                         SetFamilyName(mData.GetValueFromKey("Spec")) &&
                         SetLineNumber(mData.GetValueFromKey("LineNumberTag")) &&
                         SetSizeNumber(mData.GetValueFromKey("Size")) &&
                         SetServiceNumber(mData.GetValueFromKey("Service"))))
                    {
                        mData.Cost = "";
                        mData.UnitPrice = "";

                        mData.DocIndex = index;
                        // Each entity counts as one unless the connector rule below replaces it.
                        mData.Count = "1";
                        mData.LengthS = GeneralUtils.GetLengthS(Math.Round(mData.LengthD, 3), _unitType);
                        // A Connector row counts as many items as its NumberInSet value; bsr stops
                        // the single-item increment below so the set is not counted twice.
                        if (mData.GetValueFromKey("PnPClassName").Equals("Connector"))
                        {
                            string sntags = mData.GetValueFromKey("NumberInSet");
                            if (sntags.Length > 0)
                            {
                                int iii;
                                // A non-numeric NumberInSet keeps the count at 1; "4" counts the
                                // row as 4 items.
                                if (Int32.TryParse(sntags, out iii))
                                {
                                    mData.CountD = iii;
                                    mData.Count = sntags;

                                    cnt += iii;
                                    bsr = true;
                                }
                            }
                        }
                        // The formatted length and weight are written into the key/value store,
                        // because the row cells are read from it by field name.
                        mData.SetValueFromKey("Length", GeneralUtils.GetLengthS(Math.Round(mData.LengthD, 3), _unitType));

                        string sVolume = GetVolumeUnit(mData.VolumeD);
                        mData.Volume = sVolume;
                        string sWeight = GetWeightUnit(Math.Round(mData.WeightD, 3));
                        mData.MaterialUnitWeight = sWeight;
                        mData.SetValueFromKey("Weight", sWeight);

                        if (ValidCostOption(mData))
                        {
                            if (mData.UnitPriceD > 0)
                            {
                                CalculateCost(mData._CostUnit, ref mData, mData.UnitPriceD, sLUnits, sVUnits, sWUnits);
                            }
                            // Cells follow CurrentHeader order, so column i of the grid holds
                            // field i.
                            List<string> fff = new List<string>();
                            foreach (Topic t in CurrentHeader)
                            {
                                fff.Add(mData.GetValueFromKey(t.Name));
                            }
                            TableDataRow row = new TableDataRow(fff);
                            row.Mat = mData;
                            _CutMaterialDataArray.Add(mData);
                            Rows.Add(row);
                        }
                        // The copy keeps price calculation for the totals apart from the displayed
                        // MaterialData.
                        MaterialData _md = new MaterialData(mData);
                        if (bsr == false)
                            cnt++;

                        totlength += _md.LengthD;
                        _md.LengthS = GeneralUtils.GetLengthS(Math.Round(mData.LengthD, 3), _unitType);

                        totvol += _md.VolumeD;

                        totwght += _md.WeightD;

                        if (_md.UnitPriceD > 0)
                        {
                            CalculateCost(_md._CostUnit, ref _md, _md.UnitPriceD, sLUnits, sVUnits, sWUnits);
                        }

                        totcost += _md.Price;

                        index++;
                    }
                }
            }
            SetTotals(cnt, totcost.ToString(), totvol, totwght,totlength);

            // In cut-list mode the table is built from prepared rows, unlike the Totals branch.
            ResultData = new TableData(CurrentHeader, Rows);

            SetSortedRows();

            DataGridHelper.SetTableData(ScheduleListViewGrid, ResultData);

            this.ScheduleListViewGrid.AutoGenerateColumns = false;
        }
       
        /// <summary>
        /// CutList turns off price entry and CSV export; Totals turns them on. Both clear the price
        /// box and reset the basis to Length before rebuilding.
        /// </summary>
        private void OptionsCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int i = OptionsCombo.SelectedIndex;
            if (i < 0)
                return;
            if (i == 0)
            {
                Calculate.IsEnabled = false;
                PriceTextBox.Text = "";
                PerListBox.SelectedIndex = 0;
                SaveAs.IsEnabled = false;
                PriceTextBox.IsEnabled = false;
                PerListBox.IsEnabled = false;
            }
            else if (i == 1)
            {
                PriceTextBox.Text = "";
                PerListBox.SelectedIndex = 0;
                PriceTextBox.IsEnabled = true;
                PerListBox.IsEnabled = true;
                Calculate.IsEnabled = true;
                SaveAs.IsEnabled = true;
            }
            ListBOM();
        }
        /// <summary>
        /// Builds the printable FlowDocument from the sorted rows: a column table sized like the
        /// grid, the title block, a header row of field names, one row per item, then the totals
        /// lines. Errors are shown with code 111.
        /// </summary>
        private void DisplayReportSchedule()
        {
             try
             {
                // Above 1500 sorted rows the report asks first; declining switches back to the
                // grid tab and builds nothing.
                if (this._CutMaterialDataArray_Sorted.Count > 1500)
                {
                    if (GeneralUtils.MessageAsk("Report generation for [" + this._CutMaterialDataArray_Sorted.Count.ToString() + @" items] may take longer time. It is recommended that you save the results to a CSV file then open it in Excel and process it from there. Do you still want to continue?") == false)
                    {
                        ReportTabctrl.SelectedIndex = 0;
                        return;
                    }
                }
                

                // Unless the user named the report, the title is "All Materials", plus the Spec
                // filter when it is not ALL, plus the CutList or Totals mode. OptionsCombo holds
                // only those two names, so the mode is always added, for example "All
                // Materials-Totals".
                if (!_bOverwritename)
                {
                    _ReportName = "All Materials";
                    if (!FamilyCombo.Text.Equals("ALL"))
                    {
                        _ReportName = _ReportName + "-" + FamilyCombo.Text;
                    }
                    if (!OptionsCombo.Text.Equals("ALL"))
                    {
                        _ReportName = _ReportName + "-" + OptionsCombo.Text;
                    }
                }

                // dPageWidth is reset here because AddTableList only adds to it; without the reset
                // each redraw would widen the page.
                dPageWidth = 0;

                flowDoc.Blocks.Clear();
               
                // With no grid columns the document stays empty.
                if (ScheduleListViewGrid.Columns.Count == 0)
                    return;


                TableRow currentRow = null;

                Table table1 = AddTableList(ref currentRow);

                this.flowDoc.Blocks.Add(table1);

                this.AddHeader(currentRow, table1);

                table1.RowGroups[0].Rows.Add(new TableRow());

                // Rows 0 to 9 are always created by AddTableList and AddHeader (logo row, title,
                // quotation line, second logo row, then six title-box lines), so the column header
                // row is always index 10 even when a logo row stays empty.
                currentRow = table1.RowGroups[0].Rows[10];
                currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                // Header and body text is 20 times the size factor, so 15 at Medium.
                currentRow.FontSize = 20* _fontSize;
                currentRow.FontWeight = FontWeights.Bold;
                Brush bb = Brushes.Black;
                currentRow.Background = bb;
                currentRow.Foreground = Brushes.White;
                List<string> sheadr = new List<string>();
                int insr = 0;
                for(insr =0; insr< CurrentHeader.Count; insr++)
                {
                    sheadr.Add(CurrentHeader[insr].Name);
                    currentRow.Cells.Add(new TableCell(new Paragraph(new Run(CurrentHeader[insr].Name))));
                    if (insr % 2 == 0)
                        currentRow.Cells[insr].Background = System.Windows.Media.Brushes.DarkBlue;
                    else
                        currentRow.Cells[insr].Background = System.Windows.Media.Brushes.DarkBlue;
                    currentRow.Cells[insr].TextAlignment = TextAlignment.Center;
                    currentRow.Cells[insr].Foreground = System.Windows.Media.Brushes.White;
                }
                System.Windows.Media.SolidColorBrush cc = null;
                // The totals object is zeroed here; the totals lines below read TotalsDataCol.
                _Totals.CountD = 0;
                _Totals.LengthD = 0;
                _Totals.VolumeD = 0;
                _Totals.WeightD = 0;
                int j1 = 0;
                foreach (RowSortedItem md in this._CutMaterialDataArray_Sorted)
                {

                    string value = "";
                    table1.RowGroups[0].Rows.Add(new TableRow());


                    // Data rows start right after the header row at index 11; j1 counts the rows
                    // already added, so the first item lands at 11, the second at 12.
                    currentRow = table1.RowGroups[0].Rows[11+ j1];
                    currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                    currentRow.FontSize = 20*_fontSize;
                    currentRow.FontWeight = FontWeights.Bold;

                    int j2 = 0;
                    int z2 = 0;
                    foreach(string s in md.RowItems)
                    {
                        value = s;
                        if (j2 == 0)
                        {
                            currentRow.Cells.Add(new TableCell(new Paragraph(new Run(value))));
                        }
                        else
                        {
                            currentRow.Cells.Add(new TableCell(new Paragraph(new Run(value))));
                        }
                        // Alternating cell backgrounds run by column position inside each row.
                        if (z2 % 2 == 0)
                            cc = Brushes.AliceBlue;
                        else
                            cc = Brushes.LightSteelBlue;
                        if (currentRow.Cells.Count > 0)
                        {
                            currentRow.Cells[currentRow.Cells.Count - 1].Background = cc;
                            currentRow.Cells[currentRow.Cells.Count - 1].TextAlignment = TextAlignment.Center;
                            currentRow.Cells[currentRow.Cells.Count - 1].Foreground = System.Windows.Media.Brushes.Black;
                        }
                        ++j2;
                        ++z2;
                    }
                    ++j1;
                }
                // A blank spacer row and a "Total:" row come before the totals lines.
                table1.RowGroups[0].Rows.Add(new TableRow());
                currentRow = table1.RowGroups[0].Rows[table1.RowGroups[0].Rows.Count - 1];
                currentRow.Cells.Add(new TableCell(new Paragraph(new Run(" "))));
                table1.RowGroups[0].Rows.Add(new TableRow());
                 currentRow = table1.RowGroups[0].Rows[table1.RowGroups[0].Rows.Count - 1];
                 currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Total:"))));
                   table1.RowGroups[0].Rows.Add(new TableRow());
                   // tcc is the row count after the "Count" row is added; later rows are reached
                   // by tcc, tcc+1 and so on, so each Add must come before its index is read.
                   int tcc = table1.RowGroups[0].Rows.Count;
                    currentRow = table1.RowGroups[0].Rows[tcc - 1];
                    
                   currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                  currentRow.FontSize = 20* _fontSize;
                   currentRow.FontWeight = FontWeights.Bold;
                    // With no totals entry, the count row is left empty and no other totals rows
                    // are added.
                    if (TotalsDataCol.Count > 0)
                    {
                        currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Count: " + TotalsDataCol[0].TotalCount))));
                        table1.RowGroups[0].Rows.Add(new TableRow());
                        currentRow = table1.RowGroups[0].Rows[tcc];
                
                        currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                        currentRow.FontSize = 20 * _fontSize;
                        currentRow.FontWeight = FontWeights.Bold;

                        currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Length: " + TotalsDataCol[0].TotalLength))));
                        table1.RowGroups[0].Rows.Add(new TableRow());
                        currentRow = table1.RowGroups[0].Rows[tcc + 1];

                        currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                        currentRow.FontSize = 20 * _fontSize;
                        currentRow.FontWeight = FontWeights.Bold;

                        currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Volume: " + TotalsDataCol[0].TotalVolume))));
                        table1.RowGroups[0].Rows.Add(new TableRow());
                        currentRow = table1.RowGroups[0].Rows[tcc + 2];

                        currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                        currentRow.FontSize = 20 * _fontSize;
                        currentRow.FontWeight = FontWeights.Bold;

                        currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Weight: " + TotalsDataCol[0].TotalWeight))));
                        table1.RowGroups[0].Rows.Add(new TableRow());
                        currentRow = table1.RowGroups[0].Rows[tcc + 3];

                        currentRow.FontFamily = new System.Windows.Media.FontFamily(_font);
                        currentRow.FontSize = 20 * _fontSize;
                        currentRow.FontWeight = FontWeights.Bold;

                        currentRow.Cells.Add(new TableCell(new Paragraph(new Run("Cost: " + TotalsDataCol[0].TotalCost))));
                    }
                
                // dPageWidth is the sum of grid column widths built up in AddTableList; the extra
                // 10% leaves room for padding, so 1000 px of columns gives a 1100 px page.
                flowDoc.MaxPageWidth = dPageWidth*1.1;
            }
             catch(Exception ex)
             {
                 GeneralUtils.DisplayMessage("Error 111: " + ex.Message);
             }
        }
        /// <summary>
        /// Passes every entity's data, the current grid table, the material properties and the
        /// connector types to the column editor; nothing is rebuilt after it closes.
        /// </summary>
        private void EditColumnButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ObservableCollection<MaterialData> AllEntityPropery = new ObservableCollection<MaterialData>();
            foreach(var v in AllEntityProperyDict)
            {
                AllEntityPropery.Add(v.Value);
            }

            EditBOMColumnView vv = new EditBOMColumnView(AllEntityPropery, ResultData, _MatBasicProps, uiquconn);
            vv.ShowDialog();
            if (vv.OK)
            {
                return;
            }
        }
    }
}
