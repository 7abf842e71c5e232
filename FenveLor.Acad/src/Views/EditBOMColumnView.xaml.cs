/*
 * A WPF dialog that sets one property column to a new value, or applies a find-and-replace to it,
 * across the components behind the bill-of-materials rows passed in. The constructor fills the
 * column list from the table headers and collects each row's entity id. It then builds a checkable
 * category list from the class names, with "Connector" replaced by the supplied name set. Apply
 * turns the checked categories into a list of linked ids through GetFilteredIds. It writes the
 * value to each id through the Piping project's data links manager, then commits all changes once
 * at the end.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;
using FenveLor.HelperClasses;
using FenveLor.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for EditBOMColumnView.xaml
    /// </summary>
    public partial class EditBOMColumnView : System.Windows.Window
    {
        /// <summary>
        /// Result flag exposed to the caller; within this class it is only assigned, to false, in
        /// OKButton_Click_1.
        /// </summary>
        public bool OK = false;

        private List<string> CurrentHeader = new List<string>();
        private TableData _ResultData;
        /// <summary>
        /// Rows handed in by the caller; they supply the entity ids counted on screen and the
        /// matching ids that Apply edits.
        /// </summary>
        private ObservableCollection<MaterialData> _CutMaterialDataArray = new ObservableCollection<MaterialData>();
        /// <summary>
        /// Holds one entity id per row; its count is shown in CurrentNumberTxt and decides whether
        /// Apply starts enabled.
        /// </summary>
        private ObjectIdCollection SelectIdCol = new ObjectIdCollection();
        /// <summary>
        /// Names kept in step by the checkbox handlers; Apply does not read this list but reads
        /// IsSelected on _elemetItems_Cat instead.
        /// </summary>
        private List<string> _CategoryCombo = new List<string>();
        /// <summary>
        /// Items bound to Categoryombo; their IsSelected flags are the category filter at apply
        /// time.
        /// </summary>
        private List<ElementItem> _elemetItems_Cat = new List<ElementItem>();
        private List<string> allCategories = new List<string>();
        private HashSet<string> _uiquconn;
        /// <summary>
        /// The hash set removes duplicate names that can arise when a connector name in _uiquconn
        /// equals a class name.
        /// </summary>
        private HashSet<string> _AllCaregories = new HashSet<string>();

        /// <summary>
        /// Stays true until the constructor ends, so check and radio handlers raised while the
        /// window is being built return early.
        /// </summary>
        bool juststarted = true;
        /// <summary>
        /// Set around the bulk check/uncheck so the per-item handlers skip their own add or remove
        /// while CheclAllCats rebuilds the name list.
        /// </summary>
        bool _bAllCheckMode = false;
        MatBasicProps _MatBasicProps;

        /// <summary>
        /// The order matters: ListColumns needs _ResultData and the rows, SetCategories needs
        /// _MatBasicProps and _uiquconn, and juststarted is cleared last.
        /// </summary>
        public EditBOMColumnView(ObservableCollection<MaterialData> CutMaterialDataArray, TableData ResultData, MatBasicProps matBasicPropsm,
            HashSet<string> uiquconn)
        {
            InitializeComponent();
            this.Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png") as ImageSource;
            ((NewValueEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph) as System.Windows.Documents.Paragraph).LineHeight = 3;
            this._uiquconn = uiquconn;
            this._ResultData = ResultData;
            _CutMaterialDataArray = CutMaterialDataArray;
            // Disabled here; ListColumns enables it only when at least one row id was collected.
            ApplyButton.IsEnabled = false;
            _MatBasicProps = matBasicPropsm;
            ListColumns();
            SetCategories();
            juststarted = false;

        }

        /// <summary>
        /// Lists every header except the eight fixed names (class name and quantity columns such as
        /// Count, Cost and Weight). It then selects the first entry, which raises
        /// ColumnsListBox_SelectionChanged. If that entry is Spec, the spec dialog therefore opens
        /// while the window is still being built.
        /// </summary>
        void ListColumns()
        {
            int i = 0;
            foreach (var item in _ResultData.ColumnHeaders)
            {
                string name = item.Name;
                if (name.Equals("PnPClassName") || name.Equals("Count") || name.Equals("Cost") || name.Equals("UnitPrice")
                    || name.Equals("Volume") || name.Equals("Weight") || name.Equals("Length") || name.Equals("Size"))
                {
                    i++;
                    continue;
                }
                ColumnsListBox.Items.Add(name);
                i++;
            }
            i = 0;
            if (ColumnsListBox.Items.Count > 0)
                ColumnsListBox.SelectedIndex = 0;


            // For example, three rows give three ids, so CurrentNumberTxt shows "3" and Apply is
            // enabled.
            foreach (MaterialData cutMaat in _CutMaterialDataArray)
            {
                SelectIdCol.Add(cutMaat.EID);
            }
            if (SelectIdCol.Count > 0)
            {
                ApplyButton.IsEnabled = true;
                CurrentNumberTxt.Text = SelectIdCol.Count.ToString();
            }

        }
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


        }

        /// <summary>
        /// Each new column selection resets the editor to a single empty paragraph and clears
        /// CurrentNumberTxt and CurrentValueCbo. For the Spec column, the editor becomes read-only
        /// and its text comes only from EditSpecView. If that dialog is not confirmed, the editor
        /// stays empty, and in all-value mode Apply stops with "New Value cannot be null".
        /// </summary>
        private void ColumnsListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = ColumnsListBox.SelectedIndex;
            if (index < 0)
                return;
            NewValueEditBox.IsReadOnly = false;
            CurrentNumberTxt.Text = "";
            NewValueEditBox.Document.Blocks.Clear();
            NewValueEditBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run("")));

            if (ColumnsListBox.Items[index].ToString().Equals("Spec"))
            {
                NewValueEditBox.IsReadOnly = true;
                EditSpecView view = new EditSpecView();
                view.ShowDialog();
                if (view.OK)
                {
                    NewValueEditBox.Document.Blocks.Clear();
                    NewValueEditBox.Document.Blocks.Add(new System.Windows.Documents.Paragraph(new System.Windows.Documents.Run(view.Value)));
                }

            }
            CurrentValueCbo.Items.Clear();

        }

        private void Categoryombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {


        }

        private void CategoryCheck_Checked(object sender, RoutedEventArgs e)
        {
            if (juststarted)
                return;
            if (_bAllCheckMode == true)
                return;
            SelectItemsCat(sender, 0);
        }
        /// <summary>
        /// Reads the name from the ElementItem bound to the clicked checkbox. Mode 0 appends it and
        /// any other mode removes its first occurrence.
        /// </summary>
        void SelectItemsCat(object sender, int mode)
        {
            string name = (((sender as System.Windows.Controls.CheckBox).DataContext) as ElementItem).Name;
            if (mode == 0)
            {
                _CategoryCombo.Add(name);
            }
            else
            {
                _CategoryCombo.Remove(name);
            }
        }

        private void CategoryCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            if (juststarted)
                return;
            if (_bAllCheckMode == true)
                return;
            SelectItemsCat(sender, 1);
        }

        /// <summary>
        /// Wraps the bulk operation in _bAllCheckMode so the IsSelected changes do not also fire
        /// per-item adds.
        /// </summary>
        private void CheckAll_Checked(object sender, RoutedEventArgs e)
        {
            if (juststarted)
                return;
            _bAllCheckMode = true;
            CheclAllCats(0);
            _bAllCheckMode = false;
        }

        private void CheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (juststarted)
                return;
            _bAllCheckMode = true;
            CheclAllCats(1);
            _bAllCheckMode = false;
        }

        /// <summary>
        /// Mode 0 re-adds every name and marks each item selected. Mode 1 unmarks every item and
        /// leaves the name list empty. Mode -1 only clears the list and returns before ItemsSource
        /// is reassigned.
        /// </summary>
        void CheclAllCats(int imode)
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
            if (imode == -1)
                return;
            Categoryombo.ItemsSource = _elemetItems_Cat;

        }
        /// <summary>
        /// Every class name goes into the list except "Connector", which is replaced by each name
        /// in _uiquconn. The list is sorted, passed through the hash set and turned into checked
        /// items. Example: classes {Pipe, Connector, Valve} with _uiquconn {Flange, Valve} give
        /// Flange, Pipe, Valve, Valve, which become three checked items.
        /// </summary>
        void SetCategories()
        {
            _elemetItems_Cat.Clear();
            _CategoryCombo.Clear();

            {
                foreach (var name in _MatBasicProps.PnpClasses)
                {
                    if (name.Equals("Connector"))
                    {
                        foreach (var con in _uiquconn)
                        {
                            allCategories.Add(con);
                        }
                        continue;
                    }

                    allCategories.Add(name);

                }
            }
            allCategories.Sort();
            foreach (var name in allCategories)
            {
                _AllCaregories.Add(name);
            }
            foreach (var name in _AllCaregories)
            {
                ElementItem el = new ElementItem();
                el.IsSelected = true;
                el.Name = name;
                _elemetItems_Cat.Add(el);
                _CategoryCombo.Add(name);

            }
            Categoryombo.ItemsSource = _elemetItems_Cat;



        }

        /// <summary>
        /// All-value mode: the rich editor supplies the value and h12 is disabled.
        /// </summary>
        private void AllValueRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (juststarted)
                return;

            h12.IsEnabled = false;
            NewValueEditBox.IsEnabled = true;

        }

        /// <summary>
        /// Find/replace mode: h12 is enabled and the rich editor is disabled, so FindTextBox and
        /// RepaceTextBox supply the values.
        /// </summary>
        private void FindReplaceRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (juststarted)
                return;

            h12.IsEnabled = true;
            NewValueEditBox.IsEnabled = false;

        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                //always find linked elements

                List<string> bCategory = new List<string>();
                // The filter comes from the bound items' IsSelected flags, so it reflects both
                // single clicks and Check All.
                foreach (var item in _elemetItems_Cat)
                {
                    if (item.IsSelected == true)
                        bCategory.Add(item.Name);
                }
                if (bCategory.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No category filter item has been checked\nAt least one category must be checked");
                    return;
                }
                // All reads and writes below go through the links manager of the "Piping" project
                // part.
                DataLinksManager _dlm = Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager;
                List<int> filteredIds = GetFilteredIds(bCategory, _dlm);
                if (filteredIds.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No components found associated with checked filtered categories");
                    return;
                }


                string oldValue = "", newValue = "";
                if (AllValueRadio.IsChecked == true)
                {
                    // Takes the whole rich-text document as plain text, trimmed, so whitespace
                    // alone counts as empty.
                    var range = new System.Windows.Documents.TextRange(NewValueEditBox.Document.ContentStart, NewValueEditBox.Document.ContentEnd);
                    newValue = range.Text.Trim();
                    if (newValue.Length == 0)
                    {
                        GeneralUtils.DisplayMessage("New Value cannot be null");
                        return;
                    }

                }
                else
                {
                    // In find/replace mode both strings must be non-empty after trimming.
                    oldValue = FindTextBox.Text.Trim();
                    newValue = RepaceTextBox.Text.Trim();
                    if (oldValue.Length == 0)
                    {
                        GeneralUtils.DisplayMessage("Find Value cannot be null");
                        return;
                    }
                    if (newValue.Length == 0)
                    {
                        GeneralUtils.DisplayMessage("Replace Value cannot be null");
                        return;
                    }

                }

                // The count is of ids, not rows; one row can contribute several matching ids.
                if (GeneralUtils.MessageAsk("You are about to edit " + filteredIds.Count.ToString() + " components" +
                "\nAre you sure you want to continue?") == false)
                    return;
                if (ColumnsListBox.SelectedIndex < 0)
                    return;
                string key = ColumnsListBox.SelectedItem.ToString();
                int teller = 0, teller2 = 0;



                // The meter runs from 0 to the id count and is advanced before each id is
                // processed.
                GeneralUtils.acedSetStatusBarProgressMeter("Setting " + filteredIds.Count.ToString() + " Entities", 0, filteredIds.Count);

                int index = 0;
                // One name/value pair is built once and reused for every id. With a new value every
                // component gets that value; in find/replace mode each component's own value gets
                // the found text replaced.
                StringCollection collName = new StringCollection();
                StringCollection collValue = new StringCollection();
                collName.Add(key);
                collValue.Add(newValue);

                foreach (int item in filteredIds)
                {
                    GeneralUtils.acedSetStatusBarProgressMeterPos(index);
                    try
                    {
                        if (AllValueRadio.IsChecked != true)
                            collValue[0] = _dlm.GetProperties(item, collName, false)[0].Replace(oldValue, newValue);
                        _dlm.SetProperties(item, collName, collValue);
                        // teller counts ids written without an exception; teller2 counts ids where
                        // reading or writing threw. A failure does not stop the loop.
                        teller++;
                    }
                    catch
                    {
                        teller2++;
                    }
                    index++;

                }
                // Changes are committed once after the loop, so the successful ids are kept even
                // when others failed.
                Autodesk.ProcessPower.PlantInstance.PlantApplication.CurrentProject.ProjectParts["Piping"].DataLinksManager.AcceptChanges();
                GeneralUtils.acedRestoreStatusBar();

                GeneralUtils.DisplayMessage("Number of components successfully edited =  " + teller.ToString()
                   + " Number of components failed =  " + teller2.ToString()
                   + "\nYou will need to run the BOM command again to see the changes.");

                this.Close();
            }
            catch
            { }
        }

        /// <summary>
        /// Builds the ids to edit from rows whose entity has data links. A row's type is its
        /// "PnPClassName" value, or PnpClassName for AcPpDb3dConnector objects. The type is
        /// compared without case against each checked name, and on the first match all of the row's
        /// AllMatchingIds are added. A null AllMatchingIds adds nothing, and a row that throws is
        /// skipped. Ids are not de-duplicated, so an id shared by two matching rows is edited
        /// twice.
        /// </summary>
        List<int> GetFilteredIds(List<string> checkedFilter, DataLinksManager _dlm)
        {
            List<int> data = new List<int>();
            foreach (MaterialData mat in _CutMaterialDataArray)
            {
                try
                {

                    // With a null links manager no row qualifies and the result is empty, which
                    // makes Apply stop with its "No components found" message.
                    if (_dlm != null && _dlm.HasLinks(mat.EID) == true)
                    {
                        string type = mat.GetValueFromKey("PnPClassName");
                        if (mat.EID.ObjectClass.Name.Equals("AcPpDb3dConnector"))
                            type = mat.PnpClassName;
                        foreach (string t in checkedFilter)
                        {
                            if (t.ToUpper().Equals(type.ToUpper()))
                            {
                                if (mat.AllMatchingIds == null)
                                    break;
                                foreach (int index in mat.AllMatchingIds)
                                {
                                    data.Add(index);
                                }
                                break;
                            }

                        }

                    }
                }
                catch { }

            }
            return data;
        }
    }
}
