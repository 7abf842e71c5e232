/*
 * Shows a small modal prompt for one value, which the caller reads through properties once OK is
 * true. The caller sets the mode, title, label and starting text before ShowDialog. Mode 0 returns
 * the text, optionally rejecting names found in StringArray; mode 1 parses an integer and mode 2 a
 * length. A checked ApplyToAll box is reported through bApplyToAll.
 */
#region

using System.Collections.Generic;
using System.Windows;
using FenveLor.HelperClasses;

#endregion

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for EditOneField.xaml
    /// </summary>
    public partial class EditOneField : Window
    {
        /// <summary>
        /// Chooses whether the ApplyToAll box is shown; Window_Loaded reads it, so it must be set
        /// before ShowDialog.
        /// </summary>
        public bool bShowApplyToAll;
        /// <summary>
        /// Only ever set to true, and only when OK succeeds with the box checked.
        /// </summary>
        public bool bApplyToAll;

        public EditOneField()
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            OKButton.Content = LINKo7PLANTGV.Translate("OK");
            Cancel.Content = LINKo7PLANTGV.Translate("Cancel");
            // StringArray starts empty, so the name check in OK does nothing until a caller fills
            // it.
            StringArray = new List<string>();
            DoubleArray = new List<double>();
            CheckName = true;
        }

        public bool OK { get; set; }

        public double DblValue { get; set; }

        public int IntValue { get; set; }

        public int ModeValue { get; set; }

        public bool CheckName { get; set; }

        public string DlgTitle { get; set; } = "";

        public string Value { get; set; } = "";

        public string DlgLabel { get; set; } = "";

        public IList<string> StringArray { get; set; }

        public List<double> DoubleArray { get; set; }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Blank or whitespace-only input is rejected for every mode.
                string s = EditValue.Text.Trim();
                if (s.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Name cannot be null");
                    return;
                }

                // In mode 0, a name that matches an entry of StringArray, ignoring case under the
                // current culture, is rejected while CheckName is true.
                if (ModeValue == 0)
                    if (StringArray.Count > 0)
                        foreach (string LsCheck in StringArray)
                            if (LsCheck.Equals(s, System.StringComparison.CurrentCultureIgnoreCase))
                                if (CheckName)
                                {
                                    GeneralUtils.DisplayMessage("Name already exists");
                                    return;
                                }

                // Mode 0 stores the untrimmed text, while modes 1 and 2 parse the trimmed text;
                // another mode value stores nothing but still sets OK.
                if (ModeValue == 0)
                    Value = EditValue.Text;
                else if (ModeValue == 1)
                    IntValue = System.Convert.ToInt32(s);
                else if (ModeValue == 2)
                    DblValue = GeneralUtils.GetLengthD(s);
                if (ApplyToAll.IsChecked == true)
                    bApplyToAll = true;
                OK = true;
                Close();
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 27: " + ex.Message);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is translated only when the window loads, so callers pass untranslated
            // text.
            DlgTitle = LINKo7PLANTGV.Translate(DlgTitle);
            Title = DlgTitle;
            LabelName.Text = DlgLabel;
            // Setting the text from Value lets the TextChanged handler enable OK when the starting
            // value is not blank.
            EditValue.Text = Value;
            if (!bShowApplyToAll)
                ApplyToAll.Visibility = Visibility.Collapsed;
            else
                ApplyToAll.Visibility = Visibility.Visible;
            // The box is hidden for this title even when bShowApplyToAll is set; the comparison
            // uses the title after translation.
            if (DlgTitle.Equals("Custom Member Name"))
                ApplyToAll.Visibility = Visibility.Collapsed;
        }

        private void EditValue_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Keeps OK disabled while the trimmed text is empty, matching the blank check in
            // OKButton_Click_1.
            if (EditValue.Text.Trim().Length > 0)
                OKButton.IsEnabled = true;
            else
                OKButton.IsEnabled = false;
        }
    }
}
