/*
 * Dialog for editing one text or whole-number value. The caller sets DlgTitle, DlgLabel, Value,
 * ModeValue and, for names, StringArray before showing it. Window_Loaded copies these into the
 * controls. OKButton_Click_1 checks the input for the mode, stores it in Value or IntValue and
 * sets OK.
 */
using FenveLor.HelperClasses;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FenveLor.Views
{
    public partial class EditOneField : Window
    {
        /// <summary>
        /// True only when the dialog was closed through OK after the value was accepted.
        /// </summary>
        public bool OK { get; set; }
        public string DlgTitle { get; set; }
        public string Value { get; set; }
        public double DblValue { get; set; }
        public int IntValue { get; set; }
        public string DlgLabel { get; set; }
        public int ModeValue { get; set; }
        public bool CheckName { get; set; }
        public IList<string> StringArray { get; set; }
        public List<double> DoubleArray { get; set; }

        public EditOneField()
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            // DlgTitle is normally still unset here. Window_Loaded later replaces the title with
            // DlgTitle alone.
            Title = "[PLANTo3 " + LINKo7GV.AppType + "]" + DlgTitle;
            StringArray = new List<string>();
            DoubleArray = new List<double>();
            // Duplicate-name checking is on unless the caller turns it off.
            CheckName = true;
        }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checks use the trimmed text, but mode 0 stores the untrimmed text.
                string Newvalue = EditValue.Text.Trim();
                if (Newvalue.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Value cannot be null");
                    return;
                }

                if (ModeValue == 0)
                {
                    if (StringArray.Count > 0)
                    {
                        foreach (string str in StringArray)
                        {
                            // The duplicate check ignores case, so "Pipe" clashes with "PIPE".
                            if (str.Equals(Newvalue, StringComparison.CurrentCultureIgnoreCase) && CheckName)
                            {
                                GeneralUtils.DisplayMessage("Name already exists");
                                return;
                            }
                        }
                    }
                }
                else if (ModeValue == 1)
                {
                    // Throws on text that is not a whole number or that overflows Int32. The catch
                    // shows "Error 71" and the dialog stays open.
                    IntValue = Convert.ToInt32(Newvalue);
                }
                // Only mode 0 writes Value. Modes other than 0 and 1 accept any non-blank text
                // without storing it.
                if (ModeValue == 0)
                {
                    Value = EditValue.Text;
                }
            }
            catch (Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 71: " + ex.Message);
                return;
            }
            OK = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears the shared message flag each time the dialog opens.
            LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
            Title = DlgTitle;
            LabelName.Text = DlgLabel;
            EditValue.Text = Value;
        }

        /// <summary>
        /// OK stays disabled while the text is empty or only whitespace.
        /// </summary>
        private void EditValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (EditValue.Text.Trim().Length > 0)
                OKButton.IsEnabled = true;
            else
                OKButton.IsEnabled = false;
        }
    }
}
