/*
 * Collects the inputs for adding a type to a Revit family, then hands them to the rest of the
 * add-in through static fields on LINKo7GV. The browse handlers pick a family template (.rft), a
 * target family file, and optionally an existing family to use as a model. A loaded model family
 * goes into LINKo7GV._SimilarDoc, and ListFamilyTypes fills TemplateFilesList with its type names.
 * Changing that selection runs ListTypeProperties, which fills lv with the chosen type's geometry
 * parameters. CreateType validates the text boxes, creates a family document from the template,
 * publishes the results and sets OK before closing.
 */
using FenveLor.HelperClasses;
using FenveLor.Events;
using FenveLor.Models;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Document = Autodesk.Revit.DB.Document;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;

namespace FenveLor.Views
{
    /// <summary>
    ///     Interaction logic for NewFamilyView.xaml
    /// </summary>
    public partial class NewFamilyView : Window
    {
        /// <summary>
        /// Rows shown in lv for the selected type; CreateType copies them into
        /// LINKo7GV._FamilyTypePropertiesCol when a model family path is set.
        /// </summary>
        private ObservableCollection<FamilyTypeProperties> _FamilyTypePropertiesCol;
        /// <summary>
        /// Type picked in TemplateFilesList; ListTypeProperties reads parameter values from it and
        /// does nothing while it is null.
        /// </summary>
        private FamilyType _CurrentType;
        /// <summary>
        /// Starts as the document passed to the constructor; SetFamilyTemplate replaces it with a
        /// document created from the template, which CreateType publishes as LINKo7GV.ExtDoc.
        /// </summary>
        private Document _familyDocument;
        private Application _revit;
        private readonly ExternalEvent m_ExEvent;
        private readonly RequestHandler m_Handler;
        /// <summary>
        /// FamilyManager of LINKo7GV._SimilarDoc, set by ListFamilyTypes; selection changes are
        /// ignored while it is null.
        /// </summary>
        private FamilyManager _familyManager;
        /// <summary>
        /// Units of the loaded model family, used to format lengths and angles for display.
        /// </summary>
        private Units _Unts;
        /// <summary>
        /// Read by the caller after the window closes; CreateType sets it true only after every
        /// step succeeds, and Cancel sets it false.
        /// </summary>
        public bool OK;

        public NewFamilyView(ExternalEvent ExEvent, RequestHandler Handler, string familytempPath,
            Document familyDocument, Application revit, string desc)
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[Planto3 " + LINKo7GV.AppType + "] Add/Modify Family";
            _familyDocument = familyDocument;
            DescriptionText.Text = desc;
            _revit = revit;
            m_ExEvent = ExEvent;
            m_Handler = Handler;
            var s1 = "";

            // ReadFromRegistry fills s1 by ref and reports whether a value was found, so the
            // template box is prefilled only with the last stored template path.
            if (GeneralUtils.ReadFromRegistry("RevitFamilyTemplateFilePath", "Path",
                ref s1))
                FamilyTemplatePath.Text = s1;
        }

        /// <summary>
        /// Picks an existing .rfa as a model, loads it as LINKo7GV._SimilarDoc and lists its types.
        /// If anything in the try block throws, the remaining steps are skipped and no message is
        /// shown.
        /// </summary>
        private void CustomFamilyBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();

            var FFName = "";
            dlg.Filter = "Revit Family (*.rfa)|*.rfa";

            // This key stores a full file path, so its parent folder is used as the starting
            // directory.
            if (GeneralUtils.ReadFromRegistry("RevitFamilyFilePath", "Path", ref FFName))
            {
                var m2 = new DirectoryInfo(FFName);
                dlg.InitialDirectory = m2.Parent.FullName;
            }

            var result = dlg.ShowDialog();
            if (result == true)
                try
                {
                    var di = new DirectoryInfo(dlg.FileName);
                    GeneralUtils.WriteToRegistry("RevitFamilyFilePath", "Path", dlg.FileName);
                    CustomFamilyPath.Text = dlg.FileName;
                    // Replaces the shared model document; later calls to ListTypeProperties and
                    // CreateType read from it.
                    LINKo7GV._SimilarDoc = GeneralUtils.GetExternalDocument(dlg.FileName);
                    _Unts = LINKo7GV._SimilarDoc.GetUnits();
                    ListFamilyTypes();
                }
                catch
                {
                }
        }

        /// <summary>
        /// Chooses the file the new family will be saved to. An existing file is refused: the
        /// message is shown, the path box is not updated, and the user must browse again.
        /// </summary>
        private void NewFamilyBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.SaveFileDialog();

            var FFName = "";
            dlg.Filter = "RFA files (*.rfa)|*.rfa";

            // This key stores a folder, not a file, so it is used directly as the starting
            // directory.
            if (GeneralUtils.ReadFromRegistry("FamilyFilePath", "Path", ref FFName))
                dlg.InitialDirectory = FFName;

            var result = dlg.ShowDialog();
            if (result == true)
            {
                if (File.Exists(dlg.FileName))
                {
                    GeneralUtils.DisplayMessage(dlg.FileName +
                                                " already exists, use a different name?");
                    return;
                }

                var di = new DirectoryInfo(dlg.FileName);
                GeneralUtils.WriteToRegistry("FamilyFilePath", "Path", di.Parent.FullName);
                NewFamilyPath.Text = dlg.FileName;
            }
        }


        /// <summary>
        /// Picks the .rft template. Its full path is stored under the key the constructor reads, so
        /// the next dialog opens prefilled.
        /// </summary>
        private void FamilyTemplateBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();

            var FFName = "";
            dlg.Filter = "Revit Family Template (*.rft)|*.rft";

            if (GeneralUtils.ReadFromRegistry("RevitFamilyTemplateFilePath", "Path", ref FFName))
            {
                var m2 = new DirectoryInfo(FFName);
                dlg.InitialDirectory = m2.Parent.FullName;
            }

            var result = dlg.ShowDialog();
            if (result == true)
                try
                {
                    var di = new DirectoryInfo(dlg.FileName);
                    GeneralUtils.WriteToRegistry("RevitFamilyTemplateFilePath", "Path", dlg.FileName);

                    FamilyTemplatePath.Text = dlg.FileName;
                }
                catch
                {
                }
        }


        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Records the request in the handler before raising the event, so the handler finds it
        /// when Revit later calls it in an API context.
        /// </summary>
        private void MakeRequest(RequestId request)
        {
            m_Handler.Request.Make(request);
            m_ExEvent.Raise();
        }

        /// <summary>
        /// Shows the non-blank type names of the model family. Selecting index 0 fires
        /// TemplateFilesList_SelectionChanged, which loads that type's properties. With no model
        /// document the list is left empty and _familyManager keeps its previous value.
        /// </summary>
        private void ListFamilyTypes()
        {
            TemplateFilesList.Items.Clear();

            if (LINKo7GV._SimilarDoc == null)
                return;

            _familyManager = LINKo7GV._SimilarDoc.FamilyManager;

            foreach (FamilyType t in _familyManager.Types)
                if (t.Name.Trim().Length > 0)
                    TemplateFilesList.Items.Add(t.Name);

            if (TemplateFilesList.Items.Count > 0) TemplateFilesList.SelectedIndex = 0;
        }

        /// <summary>
        /// Picks an existing .rfa as the target and writes it to the same box as NewFamilyBrowse.
        /// The file is also loaded as the model family. On a load error the model is set to null
        /// and a message is shown, so ListFamilyTypes then leaves the list empty.
        /// </summary>
        private void OpenFamilyBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();

            var FFName = "";
            dlg.Filter = "RFA files (*.rfa)|*.rfa";

            if (GeneralUtils.ReadFromRegistry("FamilyFilePath", "Path", ref FFName))
                dlg.InitialDirectory = FFName;

            var result = dlg.ShowDialog();
            if (result == true)
            {
                var di = new DirectoryInfo(dlg.FileName);
                GeneralUtils.WriteToRegistry("FamilyFilePath", "Path", di.Parent.FullName);

                NewFamilyPath.Text = dlg.FileName;
                try
                {
                    LINKo7GV._SimilarDoc = GeneralUtils.GetExternalDocument(dlg.FileName);
                }
                catch (Exception ex)
                {
                    LINKo7GV._SimilarDoc = null;
                    GeneralUtils.DisplayMessage(ex.Message);
                }

                if (LINKo7GV._SimilarDoc != null)
                    _Unts = LINKo7GV._SimilarDoc.GetUnits();

                ListFamilyTypes();
            }
        }

        /// <summary>
        /// Rebuilds lv for _CurrentType. It keeps writable double parameters in the Geometry group
        /// that have a value for this type. It also captures the "Lookup Table Name" string and the
        /// owner family's "OmniClass Number".
        /// </summary>
        private void ListTypeProperties()
        {
            if (_CurrentType == null)
                return;

            // Detaching the old collection first means lv never shows rows from the previous type
            // while the new collection is built.
            lv.ItemsSource = null;
            var options = new FormatValueOptions();

            options.AppendUnitSymbol = true;


            // Reset so a lookup table from a previously shown type does not carry over when this
            // type has none.
            LINKo7GV.LookupTable = "";
            _FamilyTypePropertiesCol = new ObservableCollection<FamilyTypeProperties>();
            foreach (FamilyParameter p in _familyManager.Parameters)
            {
                var s = p.Definition.Name;
                var st = p.StorageType;
                var isRO = p.IsReadOnly;
                var sFormula = p.Formula;


                if (!isRO)
                {
                    if (st == StorageType.Double)
                    {
                        var _d = _CurrentType.AsDouble(p);
                        if (_d.HasValue && p.Definition.ParameterGroup == BuiltInParameterGroup.PG_GEOMETRY)
                        {
                            var fp = new FamilyTypeProperties();
                            fp.Parameter = s;
                            double dd = 0;
                            // A name such as "Angle1" is formatted as an angle, while "Width" or
                            // any other name is formatted as a length. ValueD keeps the raw
                            // internal value either way.
                            if (s.StartsWith("Angle"))
                            {
                                dd = _d.Value;
                                fp.Value = UnitFormatUtils.Format(_Unts, SpecTypeId.Angle, _d.Value, true, options);
                            }
                            else
                            {
                                dd = _d.Value;
                                fp.Value = UnitFormatUtils.Format(_Unts, SpecTypeId.Length, _d.Value, true, options);
                            }

                            fp.ValueD = dd;
                            fp.Formula = sFormula ?? "";
                            fp.IsEnabled = !isRO;
                            fp.IsInstance = p.IsInstance;
                            _FamilyTypePropertiesCol.Add(fp);

                            // Formula-driven parameters are passed to FormulaManager for
                            // evaluation and validation; nothing from those calls is stored in the
                            // row.
                            if (sFormula != null)
                            {
                                FormulaManager.Evaluate(p.Id, LINKo7GV._SimilarDoc, sFormula);
                                FormulaManager.GetFunctions();
                                FormulaManager.Validate(p.Id, LINKo7GV._SimilarDoc, sFormula);
                            }
                        }
                    }
                    else if (st == StorageType.String)
                    {
                        var ss = _CurrentType.AsString(p);
                        if (ss != null)
                            if (s.Equals("Lookup Table Name"))
                                LINKo7GV.LookupTable = ss;
                    }
                }
            }

            lv.ItemsSource = _FamilyTypePropertiesCol;

            // Only the first parameter with this exact name is used; the value stays empty when
            // the family has none.
            LINKo7GV.OmniClassNumber = "";
            foreach (Parameter p in LINKo7GV._SimilarDoc.OwnerFamily.Parameters)
                if (p.Definition.Name.Equals("OmniClass Number"))
                {
                    LINKo7GV.OmniClassNumber = p.AsValueString();
                    break;
                }
        }

        /// <summary>
        /// Maps the selected name back to a FamilyType by exact name and stops at the first match.
        /// </summary>
        private void TemplateFilesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = TemplateFilesList.SelectedIndex;
            if (index < 0)
                return;

            if (_familyManager == null)
                return;

            var sName = TemplateFilesList.Items[index].ToString();
            foreach (FamilyType t in _familyManager.Types)
                if (t.Name.Equals(sName))
                {
                    _CurrentType = t;
                    ListTypeProperties();
                    break;
                }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void AddNewTypeButton_Click(object sender, RoutedEventArgs e)
        {
            CreateType();
        }

        /// <summary>
        /// Returns true once a document exists. If the template file is missing, the result depends
        /// on whether _familyDocument was already set, for example by the constructor. On an
        /// exception it shows the message and returns false.
        /// </summary>
        private bool SetFamilyTemplate(string sFamily)
        {
            try
            {
                if (File.Exists(sFamily))
                {
                    _familyDocument = _revit.NewFamilyDocument(sFamily);
                    if (_familyDocument != null)
                        return true;
                }

                return _familyDocument != null;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Checks the type name, target path and template path in that order and stops with a
        /// message at the first empty one.
        /// </summary>
        private void CreateType()
        {
            var typeName = NewTypeNameBox.Text.Trim();
            if (typeName.Length == 0)
            {
                GeneralUtils.DisplayMessage("New Type Name cannot be null");
                return;
            }

            var sFamilyName = NewFamilyPath.Text.Trim();
            if (sFamilyName.Length == 0)
            {
                GeneralUtils.DisplayMessage("New/Existing Family File Path cannot be null");
                return;
            }

            var customfamily = CustomFamilyPath.Text.Trim();
            var sFamilyTemplatePath = FamilyTemplatePath.Text.Trim();

            if (sFamilyTemplatePath.Length == 0)
            {
                GeneralUtils.DisplayMessage("Family Template File cannot be null");
                return;
            }

            var FamilyTypePropertiesCol = _FamilyTypePropertiesCol;

            // Properties are published only when a model family path is set and rows exist;
            // otherwise LINKo7GV._FamilyTypePropertiesCol keeps whatever it held.
            if (customfamily.Length > 0 && _FamilyTypePropertiesCol != null && _FamilyTypePropertiesCol.Count > 0)
            {
                LINKo7GV._FamilyTypePropertiesCol = new List<FamilyTypeProperties>();
                foreach (var p in FamilyTypePropertiesCol)
                    LINKo7GV._FamilyTypePropertiesCol.Add(p);
            }


            // If no document can be created, the window stays open and OK is left unchanged.
            if (!SetFamilyTemplate(sFamilyTemplatePath))
                return;

            LINKo7GV.NewFamilyFileName = sFamilyName;
            LINKo7GV.typename = typeName;
            LINKo7GV.ExtDoc = _familyDocument;
            OK = true;
            Close();
        }
    }
}
