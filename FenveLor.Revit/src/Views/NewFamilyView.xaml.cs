/*
 * A WPF dialog collects what is needed to add a type to a Revit family: a family template (.rft),
 * a target family file, a new type name, and optionally an existing family whose types and
 * parameters are shown for reference. Opening a reference family stores it in LINKo7GV._SimilarDoc
 * and fills the type list. Selecting a type lists that type's editable geometry-group numbers,
 * formatted with the family's units. Each browse dialog remembers its last location in the
 * registry. CreateType checks the inputs, builds a new family document from the template, hands
 * the path, type name, document and parameter rows to LINKo7GV, sets OK and closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Form = System.Windows.Forms.Form;


namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for NewFamilyView.xaml
    /// </summary>
    public partial class NewFamilyView : Window
    {
        /// <summary>
        /// Rows bound to lv; rebuilt on every type selection and copied out by CreateType.
        /// </summary>
        ObservableCollection<FamilyTypeProperties> _FamilyTypePropertiesCol;
        /// <summary>
        /// Type chosen in TemplateFilesList; ListTypeProperties reads every value from it.
        /// </summary>
        FamilyType _CurrentType;
        /// <summary>
        /// Starts as the document passed in; SetFamilyTemplate replaces it with the family document
        /// created from the template.
        /// </summary>
        Autodesk.Revit.DB.Document _familyDocument;
        Autodesk.Revit.ApplicationServices.Application _revit;
        Autodesk.Revit.UI.ExternalEvent m_ExEvent;
        FenveLor.Events.RequestHandler m_Handler;
        /// <summary>
        /// FamilyManager of LINKo7GV._SimilarDoc, set by ListFamilyTypes; stays null until a family
        /// has been opened, which TemplateFilesList_SelectionChanged checks before using it.
        /// </summary>
        FamilyManager _familyManager;
        /// <summary>
        /// Units of the reference family, used to format lengths and angles for display.
        /// </summary>
        Units _Unts;
        /// <summary>
        /// Becomes true only at the end of a successful CreateType; Cancel sets it back to false.
        /// </summary>
        public bool OK = false;


        public NewFamilyView(Autodesk.Revit.UI.ExternalEvent ExEvent, FenveLor.Events.RequestHandler Handler,
            string familytempPath, Autodesk.Revit.DB.Document familyDocument,
            Autodesk.Revit.ApplicationServices.Application revit,
            string desc)
        {
            InitializeComponent();
            this.Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[Planto3 " + LINKo7GV.AppType + "] Add/Modify Family";
            _familyDocument = familyDocument;
            DescriptionText.Text = desc;
            _revit = revit;
            m_ExEvent = ExEvent;
            m_Handler = Handler;


            // Pre-fills the template box with the last template chosen, if the registry holds one.
            string strProdRules = "";
            if (GeneralUtils.ReadFromRegistry("RevitFamilyTemplateFilePath", "Path", ref strProdRules))
            {
                FamilyTemplatePath.Text = strProdRules;
            }
        }

        #region Browsing Functions
        private void CustomFamilyBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog objBW = new Microsoft.Win32.OpenFileDialog();
            string sPathToGet = "";
            objBW.Filter = "Revit Family (*.rfa)|*.rfa";
            // This key stores a full file path, so its parent folder becomes the starting
            // directory.
            if (GeneralUtils.ReadFromRegistry("RevitFamilyFilePath", "Path", ref sPathToGet))
            {
                var dir = new DirectoryInfo(sPathToGet);
                objBW.InitialDirectory = dir.Parent.FullName;
            }
            var result = objBW.ShowDialog();
            if (result == true)
            {
                try
                {
                    DirectoryInfo dirx = new DirectoryInfo(objBW.FileName);
                    // The registry and CustomFamilyPath are updated before the family is opened,
                    // so if opening or reading units throws, both keep the new path while the type
                    // list is not refreshed.
                    GeneralUtils.WriteToRegistry("RevitFamilyFilePath", "Path", objBW.FileName);
                    CustomFamilyPath.Text = objBW.FileName;
                    LINKo7GV._SimilarDoc = GeneralUtils.GetExternalDocument(objBW.FileName);
                    _Unts = LINKo7GV._SimilarDoc.GetUnits();
                    ListFamilyTypes();
                }
                catch (Exception)
                {
                    return;
                }
            }
        }

        private void NewFamilyBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog objBW = new Microsoft.Win32.SaveFileDialog();
            string sPathToGet = "";
            objBW.Filter = "RFA files (*.rfa)|*.rfa";
            if (GeneralUtils.ReadFromRegistry("FamilyFilePath", "Path", ref sPathToGet))
            {
                objBW.InitialDirectory = sPathToGet;
            }
            var result = objBW.ShowDialog();
            if (result == true)
            {
                // An existing file is refused here; OpenFamilyBrowse is the way to put an existing
                // family into the same box.
                if (File.Exists(objBW.FileName))
                {
                    GeneralUtils.DisplayMessage(objBW.FileName + " already exists, use a different name?");
                    return;
                }
                DirectoryInfo dirx = new DirectoryInfo(objBW.FileName);
                // Only the folder is stored under FamilyFilePath, so it can be used directly as
                // InitialDirectory without taking its parent.
                GeneralUtils.WriteToRegistry("FamilyFilePath", "Path", dirx.Parent.FullName);
                NewFamilyPath.Text = objBW.FileName;
            }
        }
        private void FamilyTemplateBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog objBW = new Microsoft.Win32.OpenFileDialog();
            string sPathToGet = "";
            objBW.Filter = "Revit Family Template (*.rft)|*.rft";
            if (GeneralUtils.ReadFromRegistry("RevitFamilyTemplateFilePath", "Path", ref sPathToGet))
            {
                var dir = new DirectoryInfo(sPathToGet);
                objBW.InitialDirectory = dir.Parent.FullName;
            }
            var result = objBW.ShowDialog();
            if (result == true)
            {
                try
                {
                    DirectoryInfo dirx = new DirectoryInfo(objBW.FileName);
                    // The full template path is stored; the constructor reads it back as the
                    // default on the next opening.
                    GeneralUtils.WriteToRegistry("RevitFamilyTemplateFilePath", "Path", objBW.FileName);
                    FamilyTemplatePath.Text = objBW.FileName;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        #endregion
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {

        }
        private void MakeRequest(Events.RequestId request)
        {
            // The request must be recorded on the handler before the event is raised, because
            // Revit runs the handler later, inside its own API context, and the handler picks up
            // whatever request was made.
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
        }
        private void ListFamilyTypes()
        {
            // Cleared first so that a missing document leaves an empty list rather than the
            // previous family's types.
            TemplateFilesList.Items.Clear();
            if (LINKo7GV._SimilarDoc == null)
            {
                return;
            }
            _familyManager = LINKo7GV._SimilarDoc.FamilyManager;
            foreach (FamilyType type in _familyManager.Types)
            {
                // Types whose names are blank or only spaces are not offered.
                if (type.Name.Trim().Length > 0)
                {
                    TemplateFilesList.Items.Add(type.Name);
                }
            }
            if (TemplateFilesList.Items.Count > 0)
            {
                // Selecting the first entry raises SelectionChanged, which loads that type's
                // parameters straight away.
                TemplateFilesList.SelectedIndex = 0;
            }
        }
        private void OpenFamilyBrowse_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog objBW = new Microsoft.Win32.OpenFileDialog();
            string sPathToGet = "";
            objBW.Filter = "RFA files (*.rfa)|*.rfa";
            if (GeneralUtils.ReadFromRegistry("FamilyFilePath", "Path", ref sPathToGet))
            {
                objBW.InitialDirectory = sPathToGet;
            }
            var result = objBW.ShowDialog();
            if (result == true)
            {
                DirectoryInfo dirx = new DirectoryInfo(objBW.FileName);
                GeneralUtils.WriteToRegistry("FamilyFilePath", "Path", dirx.Parent.FullName);
                // Unlike NewFamilyBrowse, an existing file is accepted here and also opened as the
                // reference family, so the target path and the type list come from the same file.
                NewFamilyPath.Text = objBW.FileName;
                LINKo7GV._SimilarDoc = GeneralUtils.GetExternalDocument(objBW.FileName);
                // If the open returns null, _Unts keeps its earlier value and ListFamilyTypes just
                // leaves the list empty.
                if (LINKo7GV._SimilarDoc != null)
                    _Unts = LINKo7GV._SimilarDoc.GetUnits();
                ListFamilyTypes();
            }
        }

        private void ListTypeProperties()
        {
            // Nothing is selected yet, so there is nothing to list.
            if (_CurrentType == null)
            {
                return;
            }
            lv.ItemsSource = null;
            FormatValueOptions formatOps = new FormatValueOptions();
            formatOps.AppendUnitSymbol = true;
            // Reset so that a type without a "Lookup Table Name" value does not inherit the
            // previous type's table.
            LINKo7GV.LookupTable = "";
            _FamilyTypePropertiesCol = new ObservableCollection<FamilyTypeProperties>();
            foreach (FamilyParameter param in _familyManager.Parameters)
            {
                string sName = param.Definition.Name;
                StorageType paramType = param.StorageType;
                bool IsReadOnly = param.IsReadOnly;
                string sFormula = param.Formula;
                // Of the writable parameters, only doubles in the Geometry group become rows;
                // strings are read only to find the lookup table name, and integers are not
                // listed.
                if (!IsReadOnly)
                {
                    if (paramType == StorageType.Double)
                    {
                        // Null when the type holds no value for this parameter, in which case no
                        // row is added.
                        double? d = _CurrentType.AsDouble(param);
                        if (d != null)
                        {
                            if (param.Definition.GetGroupTypeId() == GroupTypeId.Geometry)
                            {
                                FamilyTypeProperties objView1 = new FamilyTypeProperties();
                                objView1.Parameter = sName;
                                double dValue = 0;
                                // The name prefix decides the unit kind: names starting with
                                // "Angle" are formatted as angles and all others as lengths, while
                                // ValueD keeps the raw internal value; for example a stored 1.0
                                // (Revit's internal feet) shows as "304.8 mm" under metric length
                                // units.
                                if (sName.StartsWith("Angle"))
                                {
                                    double dValueDegrees = (double)d * 180 / Math.PI;
                                    dValue = (double)d;
                                    string sText = UnitFormatUtils.Format(_Unts, SpecTypeId.Angle, (double)d, true, formatOps);
                                    objView1.Value = sText;
                                }
                                else
                                {
                                    dValue = (double)d;
                                    string sText = UnitFormatUtils.Format(_Unts, SpecTypeId.Length, (double)d, true, formatOps);
                                    objView1.Value = sText;
                                }
                                objView1.ValueD = dValue;
                                objView1.Formula = (sFormula == null) ? "" : sFormula;
                                // Always true here, because read-only parameters were excluded
                                // above.
                                objView1.IsEnabled = (!IsReadOnly) ? true : false;
                                objView1.IsInstance = param.IsInstance;
                                _FamilyTypePropertiesCol.Add(objView1);
                                if (sFormula != null)
                                {
                                    FormulaManager.Evaluate(param.Id, LINKo7GV._SimilarDoc, sFormula);
                                    FormulaManager.GetFunctions();
                                    FormulaManager.Validate(param.Id, LINKo7GV._SimilarDoc, sFormula);
                                }
                            }
                        }
                    }
                    else if (paramType == StorageType.String)
                    {
                        string s = _CurrentType.AsString(param);
                        if (s != null)
                        {
                            // The match is exact and case-sensitive.
                            if (sName.Equals("Lookup Table Name"))
                            {
                                LINKo7GV.LookupTable = s;
                            }
                        }
                    }
                    else if (paramType == StorageType.Integer)
                    {
                        int? i = _CurrentType.AsInteger(param);
                    }
                }
            }
            // The list view was detached at the start and is rebound only after the collection is
            // complete.
            lv.ItemsSource = _FamilyTypePropertiesCol;
            LINKo7GV.OmniClassNumber = "";
            // This number comes from the family's own parameters rather than the type's; the first
            // parameter with that name wins, and its display string is stored, or "" if none
            // matches.
            foreach (Parameter oom in LINKo7GV._SimilarDoc.OwnerFamily.Parameters)
            {
                if (oom.Definition.Name.Equals("OmniClass Number"))
                {
                    LINKo7GV.OmniClassNumber = oom.AsValueString();
                    break;
                }
            }
        }

        private void TemplateFilesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int iSelected = TemplateFilesList.SelectedIndex;
            // The index is -1 while the list is cleared, for example during ListFamilyTypes.
            if (iSelected < 0)
            {
                return;
            }
            if (_familyManager == null)
            {
                return;
            }
            // Types are matched by their displayed name, and the first type with that name is
            // used.
            string sTypeName = TemplateFilesList.Items[iSelected].ToString();
            foreach (FamilyType type in _familyManager.Types)
            {
                if (type.Name.Equals(sTypeName))
                {
                    _CurrentType = type;
                    ListTypeProperties();
                    break;
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }
        private void ApplyButton_Click(object sender, RoutedEventArgs e) { }
        private void DeleteButton_Click(object sender, RoutedEventArgs e) { }
        private void AddNewTypeButton_Click(object sender, RoutedEventArgs e)
        {
            CreateType();
        }
        bool SetFamilyTemplate(string sFamily)
        {
            try
            {
                if (File.Exists(sFamily))
                {
                    // NewFamilyDocument creates a new, unsaved family document from the .rft
                    // template.
                    _familyDocument = _revit.NewFamilyDocument(sFamily);
                    if (_familyDocument != null)
                    {
                        return true;
                    }
                }
                // When the template file does not exist, the result depends on whether
                // _familyDocument already holds a document, such as the one passed to the
                // constructor; any exception shows its message and returns false.
                return _familyDocument != null;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
                return false;
            }
        }
        void CreateType()
        {
            // The checks run in order: type name, target path, template. The first empty one shows
            // a message and keeps the dialog open.
            string strTypeName = NewTypeNameBox.Text.Trim();
            if (strTypeName.Length == 0)
            {
                GeneralUtils.DisplayMessage("New Type Name cannot be null");
                return;
            }
            string strNewFamilyPath = NewFamilyPath.Text.Trim();
            if (strNewFamilyPath.Length == 0)
            {
                GeneralUtils.DisplayMessage("New/Existing Family File Path cannot be null");
                return;
            }
            // The reference family path is optional; it only decides whether parameter rows are
            // handed on.
            string strOldOrExistingFamilyPath = CustomFamilyPath.Text.Trim();
            string strFamilyTemplatePath = FamilyTemplatePath.Text.Trim();
            if (strFamilyTemplatePath.Length == 0)
            {
                GeneralUtils.DisplayMessage("Family Template File cannot be null");
                return;
            }

            // get values on form
            if (CustomFamilyPath.Text.Trim().Length > 0 && _FamilyTypePropertiesCol != null && _FamilyTypePropertiesCol.Count > 0)
            {
                // The list is new, but the row objects are the same ones shown in the grid, so
                // edits made there are carried along.
                LINKo7GV._FamilyTypePropertiesCol = new List<FamilyTypeProperties>();
                foreach (var item in _FamilyTypePropertiesCol)
                {
                    LINKo7GV._FamilyTypePropertiesCol.Add(item);
                }
            }
            // If the template cannot be opened, the dialog stays open and OK stays false.
            if (!SetFamilyTemplate(strFamilyTemplatePath))
            {
                return;
            }
            // These values are published only after the template document exists, so all of them
            // refer to the same creation.
            LINKo7GV.NewFamilyFileName = strNewFamilyPath;
            LINKo7GV.typename = strTypeName;
            LINKo7GV.ExtDoc = _familyDocument;
            OK = true;
            this.Close();
        }
    }
}
