/*
 * Lists strings in a list box and returns the user's choice through public fields. The caller sets
 * the mode flags before showing the window. On load, the window fills allspecs from UISettings,
 * either with spec names or with pipe sizes for the current spec, unless import mode is on; in
 * that case the caller must have set allspecs already. In single-select modes, OK and double-click
 * store the chosen item in Value and set OK. In import mode, OK copies every selected item into
 * selectedImprted instead.
 */
using Autodesk.ProcessPower.DataObjects;
using Autodesk.ProcessPower.P3dUI;
using FenveLor.HelperClasses;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for EditSpecView.xaml
    /// </summary>
    public partial class EditSpecView : Window
    {
        /// <summary>
        /// Stays false after Cancel, after closing from the title bar and after the OK button in
        /// import mode; only GetSelectedValue sets it true.
        /// </summary>
        public bool OK = false;
        public string Value = "";
        public StringCollection allspecs;
        /// <summary>
        /// Set both mode flags before the window is shown, because Window_Loaded reads them only
        /// once, and import mode takes precedence over pipe mode.
        /// </summary>
        public bool bPipeMpde = false;
        public bool bimportMode=false;
        public StringCollection selectedImprted;
        public EditSpecView()
        {
            InitializeComponent();
            this.Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Select Spec");
            OKButton.Content = LINKo7PLANTGV.Translate("OK");
            Cancel.Content = LINKo7PLANTGV.Translate("Cancel");

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (bimportMode) 
            {
                SpecsListBox.SelectionMode=SelectionMode.Extended;
                this.Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Select Drawings to import");
                // Import mode lists allspecs as the caller supplied it; if it is null, the loop in
                // ListSpecs throws, the exception is swallowed and the list stays empty.
                ListSpecs();
                return;
            }
            UISettings _UI = new UISettings();
            if (bPipeMpde)
            {
                this.Title= "[PLANTo3] " + LINKo7PLANTGV.Translate("Select Pipe Size");
                h1.Header = LINKo7PLANTGV.Translate("Available Pipe Sizes");
                this.allspecs = _UI.GetAllSizesFromSpecName(_UI.CurrentSpec);
            }
            else
            {
                this.allspecs = _UI.AllSpecs();
            }
            ListSpecs();
        }
     
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (bimportMode) 
            {
                selectedImprted = new StringCollection();
                foreach (var item in SpecsListBox.SelectedItems)
                {
                    selectedImprted.Add(item.ToString());
                }
                this.Close();
                return;
            }
            if (GetSelectedValue())
            {
                this.Close();
            }
        }
        private void ListSpecs()
        {
            try
            {
                SpecsListBox.Items.Clear();
                foreach (string s in this.allspecs)
                {
                    SpecsListBox.Items.Add(s);
                }
                // Preselecting the first item lets OK succeed without a click; with an empty list,
                // SelectedIndex stays -1 and OK leaves the window open.
                if (SpecsListBox.Items.Count > 0)
                {
                    SpecsListBox.SelectedIndex = 0;
                }
            }
            catch (Exception)
            { }
        }
        private bool GetSelectedValue()
        {
            try
            {
                int num = SpecsListBox.SelectedIndex;
                if (num == -1)
                {
                    return false;
                }
                // In Extended mode, SelectedIndex points to the first selected item, so Value
                // holds only one of several selections.
                Value = SpecsListBox.Items[num].ToString();
                this.OK = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private void SpecsListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (GetSelectedValue())
            {
                // In import mode, OK and Value have already been set above from the first selected
                // item before the whole selection is copied.
                if (bimportMode) 
                {
                    selectedImprted = new StringCollection();
                    foreach (var item in SpecsListBox.SelectedItems)
                    {
                        selectedImprted.Add(item.ToString());
                    }
                }
                    this.Close();
            }
        }
    }


}
