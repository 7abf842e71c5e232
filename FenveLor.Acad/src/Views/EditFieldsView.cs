/*
 * Runs a dialog where the user builds an ordered list of property fields: checked entries from the
 * full property list are appended, fields can be created, renamed, removed and moved, and the list
 * can be saved to or loaded from an XML file of serialized Topic lists. _DefaultFields is the
 * working list, and each edit rewrites the saved-fields list box from it. AddSelectedItems copies
 * that list into selectedItems, which is what SaveFile writes and what the caller can read once OK
 * is true. Names are entered through EditOneField. bModified records unsaved edits, and
 * Window_Closing offers to save them when the window closes, after OK as well as after Cancel.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using FenveLor.HelperClasses;
using Microsoft.Win32;
using IO = System.IO;

#endregion

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for EditFieldsView.xaml
    /// </summary>
    public partial class EditFieldsView : Window
    {
        /// <summary>
        /// Holds the same Topic objects as the allkeys argument, in the caller's order; the Add
        /// step walks this list, not the sorted view.
        /// </summary>
        public List<Topic> PropertyList = new List<Topic>();
        /// <summary>
        /// Set to true only by the OK button, so a close by Cancel or the window frame leaves it
        /// false.
        /// </summary>
        public bool OK;
        private readonly List<Topic> _allkeys;
        private List<Topic> _DefaultFields = new List<Topic>();
        /// <summary>
        /// Scratch list that the Add step clears and refills on each click.
        /// </summary>
        private List<Topic> _NewFields = new List<Topic>();
        /// <summary>
        /// Target of Save; when it names no existing file, which includes the empty default, Save
        /// and the close prompt ask for a path first.
        /// </summary>
        private string _sFile = "";

        /// <summary>
        /// Set by every add, remove, rename and move, and cleared only by a completed SaveFile;
        /// loading a file does not set it.
        /// </summary>
        private bool bModified;
        /// <summary>
        /// Result list handed back to the caller; it holds the same Topic objects as _DefaultFields
        /// after each AddSelectedItems, and a loaded file's list after Open.
        /// </summary>
        public List<Topic> selectedItems = new List<Topic>();

        public EditFieldsView(List<Topic> allkeys, List<Topic> DefaultFields, string sFile)
        {
            InitializeComponent();
            Icon = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            _allkeys = allkeys;
            downi.Source = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.add.png");
            upi.Source = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.no.png");
            downid.Source = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.down1.png");
            upiu.Source = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.uparrow.png");
            Title = LINKo7PLANTGV.Translate("Add/Edit Fields");
            g1.Header = LINKo7PLANTGV.Translate("All Available Properties");
            AddButtontxt.Text = LINKo7PLANTGV.Translate("Add");
            DownButtontxt.Text = LINKo7PLANTGV.Translate("Down");
            UpButtontxt.Text = LINKo7PLANTGV.Translate("Up");
            DownButtontxt.Text = LINKo7PLANTGV.Translate("Down");
            RemoveButtontxt.Text = LINKo7PLANTGV.Translate("Remove");
            h4.Header = LINKo7PLANTGV.Translate("Saved Properties");
            AddNewButton.Content = LINKo7PLANTGV.Translate("Add");
            ModifyButton.Content = LINKo7PLANTGV.Translate("Modify");
            SaveAsButton.Content = LINKo7PLANTGV.Translate("SaveAs...");
            SaveButton.Content = LINKo7PLANTGV.Translate("Save");
            OpenButton.Content = LINKo7PLANTGV.Translate("Open...");
            OKButton.Content = LINKo7PLANTGV.Translate("OK");
            CancelButton.Content = LINKo7PLANTGV.Translate("Cancel");
            _sFile = sFile;
            // _DefaultFields is the caller's list, not a copy, so adds and removals here change
            // that list even when the dialog is cancelled, until a reorder or load replaces or
            // clears it; ReportView passes a copy of its own fields. A rename replaces the Topic,
            // so the Topic objects the caller holds keep their names.
            _DefaultFields = DefaultFields;
            foreach (Topic k in _allkeys)
                PropertyList.Add(k);
            // The sorted copy holds the same Topic objects as PropertyList, so the IsChecked flags
            // the Add step reads are those of the displayed items.
            PropertiesListView.ItemsSource = PropertyList.OrderBy(n => n.Name).ToList();
            PropertiesListViewSaved.Items.Clear();
            foreach (Topic k in _DefaultFields)
                PropertiesListViewSaved.Items.Add(k.Name);
            // Fills selectedItems from the starting fields, so pressing OK with no edits returns
            // exactly the fields passed in.
            AddSelectedItems();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the three views of the field list in step: it copies _DefaultFields into
        /// selectedItems and rebuilds the list box from the names. Any exception is ignored.
        /// </summary>
        private void AddSelectedItems()
        {
            try
            {
                selectedItems.Clear();
                foreach (Topic k in _DefaultFields.ToList())
                    selectedItems.Add(k);
                PropertiesListViewSaved.Items.Clear();
                foreach (Topic k in _DefaultFields)
                    PropertiesListViewSaved.Items.Add(k.Name);
            }
            catch
            {
            }
        }


        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Syncs selectedItems once more before closing, so the caller reads the final order
            // and names.
            AddSelectedItems();
            OK = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        /// <summary>
        ///     AddButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Gathers each checked property whose exact, case-sensitive name is not already a
                // field, keeping PropertyList order; e.g. with A and C checked and A already
                // saved, only C is appended.
                _NewFields.Clear();
                int i;
                bool bCantAdd;
                for (i = 0; i < PropertyList.Count; i++)
                {
                    if (PropertyList[i].IsChecked)
                    {
                        bCantAdd = false;
                        foreach (Topic k in _DefaultFields)
                            if (k.Name.Equals(PropertyList[i].Name))
                            {
                                bCantAdd = true;
                                break;
                            }

                        if (!bCantAdd)
                            _NewFields.Add(PropertyList[i]);
                    }
                }

                // Also reached when every checked item was already a field, so the message appears
                // even though boxes are checked.
                if (_NewFields.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No Properties have been checked!");
                    return;
                }

                // New fields go to the end of the list and of the list box, after the existing
                // order.
                foreach (Topic k in _NewFields)
                {
                    _DefaultFields.Add(k);
                    PropertiesListViewSaved.Items.Add(k.Name);
                }

                bModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        ///     RemoveButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            bool bRemoved = true;
            try
            {
                // The list box holds plain name strings, so selection is matched back to Topics by
                // name.
                System.Collections.IList items = PropertiesListViewSaved.SelectedItems;
                if (items.Count == 0)
                {
                    GeneralUtils.DisplayMessage("No Properties have been selected!");
                    return;
                }

                List<Topic> NewFields = new List<Topic>();
                // Rebuilds the list without any field whose name equals a selected string; two
                // fields with the same name are both removed if that name is selected.
                foreach (Topic w in _DefaultFields)
                {
                    var bFound = false;
                    foreach (object k in items)
                    {
                        if (w.Name.Equals(k as string))
                        {
                            // bRemoved is always true here, so a match marks the field for
                            // removal.
                            bFound |= bRemoved;
                            break;
                        }
                    }

                    if (!bFound)
                        NewFields.Add(w);
                }

                PropertiesListViewSaved.Items.Clear();
                // Clearing and refilling in place keeps _DefaultFields the same list object rather
                // than replacing it.
                _DefaultFields.Clear();
                foreach (Topic k in NewFields)
                {
                    _DefaultFields.Add(k);
                    PropertiesListViewSaved.Items.Add(k.Name);
                }

                bModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a save dialog for .P3P files and sets _sFile only when the user confirms; returns
        /// whether a path was chosen.
        /// </summary>
        private bool GetFilePath()
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = "P3P|*.P3P";
            if (dialog.ShowDialog() == true)
            {
                _sFile = dialog.FileName;
                return true;
            }

            return false;
        }

        /// <summary>
        ///     SaveFile
        /// </summary>
        private void SaveFile()
        {
            try
            {
                // An empty field list writes nothing and leaves bModified as it is.
                if (_DefaultFields.Count == 0) return;
                // Serializes selectedItems, so it is first synced with the current fields.
                AddSelectedItems();
                var serializer = new XmlSerializer(typeof(List<Topic>));
                // If Serialize throws, the writer is not closed and the error is shown, so the
                // file may be left open or partly written.
                var stream = new IO.StreamWriter(_sFile);
                serializer.Serialize(stream, selectedItems);
                stream.Close();
                string sDir = IO.Path.GetDirectoryName(_sFile);
                // Remembers the folder so the next Open dialog starts there.
                GeneralUtils.WriteToRegistry("Settings", "FieldsDirectory", sDir);
                bModified = false;
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
            }
        }

        /// <summary>
        ///     SaveAsButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            if (_DefaultFields.Count == 0)
            {
                GeneralUtils.DisplayMessage("No properties have been added.");
                return;
            }

            if (GetFilePath())
                SaveFile();
        }

        /// <summary>
        ///     SaveButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            if (_DefaultFields.Count == 0)
            {
                GeneralUtils.DisplayMessage("No properties have been added.");
                return;
            }

            // With no existing file yet, Save acts like SaveAs; a cancelled path dialog saves
            // nothing.
            if (!IO.File.Exists(_sFile))
            {
                if (GetFilePath())
                    SaveFile();
            }
            else
            {
                SaveFile();
            }
        }

        /// <summary>
        ///     OpenButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string DefaultDir = "";
                var dialog = new OpenFileDialog();
                dialog.Filter = "P3P|*.P3P";
                // The folder comes from the last successful save, when one is stored.
                if (GeneralUtils.ReadFromRegistry("Settings", "FieldsDirectory", ref DefaultDir))
                    dialog.InitialDirectory = DefaultDir;
                if (dialog.ShowDialog() == true)
                {
                    _sFile = dialog.FileName;
                    try
                    {
                        var serializer = new XmlSerializer(typeof(List<Topic>));
                        var stream = new IO.StreamReader(_sFile);
                        // The loaded list becomes selectedItems directly, and its Topics also fill
                        // _DefaultFields below.
                        selectedItems = (List<Topic>)serializer.Deserialize(stream);
                        stream.Close();
                    }
                    catch (Exception ex)
                    {
                        GeneralUtils.DisplayMessage(ex.Message);
                        // A file that cannot be read or parsed leaves the current fields and list
                        // box unchanged.
                        return;
                    }

                    PropertiesListViewSaved.Items.Clear();
                    _DefaultFields.Clear();
                    foreach (Topic k in selectedItems)
                    {
                        PropertiesListViewSaved.Items.Add(k.Name);
                        _DefaultFields.Add(k);
                    }
                }
            }
            catch (Exception ae)
            {
                GeneralUtils.DisplayMessage(ae.Message);
            }
        }

        /// <summary>
        ///     PropertiesListViewSaved_SelectionChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PropertiesListViewSaved_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        ///     AddNewButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddNewButton_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new EditOneField();
            // Mode 0 returns the entered text in Value; StringArray is left empty, so EditOneField
            // does no duplicate check and the check below does it.
            dlg.ModeValue = 0;
            dlg.DlgTitle = "New Property Name";
            dlg.DlgLabel = "Name";
            dlg.Value = "";
            dlg.ShowDialog();
            if (dlg.OK)
            {
                string fieldName = dlg.Value;
                bool Added = false;
                // Duplicates are found case-insensitively here, so Width is rejected when WIDTH
                // exists, unlike the case-sensitive match in the Add step.
                foreach (Topic w in _DefaultFields)
                    if (fieldName.ToUpper().Equals(w.Name.ToUpper()))
                    {
                        Added = true;
                        break;
                    }

                if (Added)
                {
                    GeneralUtils.DisplayMessage("Property Name already exists.");
                }
                else
                {
                    var h = new Topic();
                    // The entered text becomes both the display name and StandardName, since the
                    // property has no source entry.
                    h.Name = fieldName;
                    h.StandardName = fieldName;
                    h.IsChecked = true;
                    _DefaultFields.Add(h);
                    AddSelectedItems();
                }

                // Set even when the name was rejected as a duplicate.
                bModified = true;
            }
        }

        /// <summary>
        ///     ModifyButton_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList items = PropertiesListViewSaved.SelectedItems;
            if (items.Count == 0)
            {
                GeneralUtils.DisplayMessage("No Property have been selected!");
                return;
            }

            if (items.Count > 1)
            {
                GeneralUtils.DisplayMessage("Only one Property can be modified!");
                return;
            }

            var dlg = new EditOneField();
            dlg.ModeValue = 0;
            dlg.DlgTitle = "New Property Name";
            dlg.DlgLabel = "Name";
            // The dialog opens with the selected name, which is a string because the list box
            // holds names.
            dlg.Value = items[0].ToString();
            dlg.ShowDialog();
            if (dlg.OK)
            {
                string fieldName = dlg.Value;
                // Only the first field with the selected name is renamed, on a copy so that a
                // cancel leaves the caller's Topic unchanged; the new name is not checked against
                // existing ones.
                for (int i = 0; i < _DefaultFields.Count; i++)
                    if (items[0].Equals(_DefaultFields[i].Name))
                    {
                        _DefaultFields[i] = new Topic(_DefaultFields[i]) { Name = fieldName, StandardName = _DefaultFields[i].StandardName, ID = _DefaultFields[i].ID,
                            RED = _DefaultFields[i].RED, GREEN = _DefaultFields[i].GREEN, BLUE = _DefaultFields[i].BLUE };
                        break;
                    }

                // Rebuilds the list box so it shows the new name.
                AddSelectedItems();
                bModified = true;
            }
        }


        /// <summary>
        ///     MoveUpOrDownSelectedItem
        /// </summary>
        /// <param name="LisBox"></param>
        /// <param name="MoveUp"></param>
        private void MoveUpOrDownSelectedItem(ListBox LisBox, bool MoveUp)
        {
            // Set even when the selection cannot move, such as the top item with Up.
            bModified = true;
            if (LisBox.SelectedIndex > 0 && MoveUp)
            {
                // Moving up inserts a copy of the item one place above it; the original then sits
                // two places below the copy. Selecting two back from the reported index and
                // removing two past it takes the original out, e.g. C in A, B, C ends as A, C, B
                // when the selection follows C to index 3.
                LisBox.Items.Insert(LisBox.SelectedIndex - 1, LisBox.SelectedItem);
                LisBox.SelectedIndex = LisBox.SelectedIndex - 2;
                LisBox.Items.RemoveAt(LisBox.SelectedIndex + 2);
            }

            if (LisBox.SelectedIndex != -1 && LisBox.SelectedIndex < LisBox.Items.Count - 1 && !MoveUp)
            {
                int index = LisBox.SelectedIndex;
                // Moving down inserts a copy two places below and removes the original at the old
                // index, e.g. A at 0 in A, B, C gives A, B, A, C and then B, A, C.
                LisBox.Items.Insert(LisBox.SelectedIndex + 2, LisBox.SelectedItem);
                LisBox.SelectedIndex = LisBox.SelectedIndex + 2;
                LisBox.Items.RemoveAt(index);
            }

            // Rebuilds the Topic list in list-box order by looking up each name; the first Topic
            // with a name is used, and a name with no Topic is skipped.
            List<Topic> oldFields = _DefaultFields;
            _DefaultFields = new List<Topic>();
            foreach (object o1 in LisBox.Items)
            {
                string s1 = (string)o1;
                Topic field = oldFields.FirstOrDefault(f => f.Name == s1);
                if (field != null)
                    _DefaultFields.Add(field);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The prompt does not cancel the close; declining or a failed save still lets the
            // window close, and any exception from saving is ignored.
            if (bModified)
            {
                if (GeneralUtils.MessageAsk("You have made changes. Do you want to save them?"))
                    try
                    {
                        if (IO.File.Exists(_sFile))
                            SaveFile();
                        else
                            if (GetFilePath())
                                SaveFile();
                    }
                    catch
                    {
                    }
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            MoveUpOrDownSelectedItem(PropertiesListViewSaved, true);
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            MoveUpOrDownSelectedItem(PropertiesListViewSaved, false);
        }
    }
}
