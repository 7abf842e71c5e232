/*
 * Lets the user pick one of five linear units. The constructor restores the last choice from the
 * registry into the shared saved state. Window_Loaded fills the list and selects that choice. The
 * OK handler stores the chosen position as REVUnits, writes it back to the registry and then
 * applies it to the document.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FenveLor.HelperClasses;

namespace FenveLor.Views
{
    public partial class UnitsView : Window
    {
        /// <summary>
        /// Set to true only by OKButton1_Click, so the caller can tell acceptance from cancelling
        /// or closing.
        /// </summary>
        public bool OK = false;
        /// <summary>
        /// -1 leaves the list with no selection; any other value is a position in the list built by
        /// Window_Loaded.
        /// </summary>
        private int _iInitialIndex = -1;
        public UnitsView()
        {
            InitializeComponent();
            Icon = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3] "+LINKo7PLANTGV.Translate("Linear Units");
            OKButton1.Content = LINKo7PLANTGV.Translate("OK");
            h10.Header = LINKo7PLANTGV.Translate("Select a linear unit");
            CancelButton1.Content = LINKo7PLANTGV.Translate("Cancel");
            //set default to inches
            try
            {
                string sVal = "";
                // A stored value replaces the saved unit only if it parses as an integer; a
                // non-numeric value leaves the index at -1 and nothing selected.
                if (GeneralUtils.ReadFromRegistry("Settings", "UNITS", ref sVal))
                {
                    int iVal = 4;
                    if (Int32.TryParse(sVal, out iVal))
                    {
                        LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = (REVUnits)iVal;
                        _iInitialIndex = iVal;
                    }
                }
                else
                {
                    // With no stored setting Inch is used, and index 4 is the Inch entry, the
                    // fifth item added in Window_Loaded.
                    LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = REVUnits.Inch;
                    _iInitialIndex = 4;
                }
            }
            catch { }
            SetScale();


        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The order matters because an item's position is cast straight to REVUnits and
            // stored, so it has to line up with that enum.
            UnitsListBox.Items.Add(LINKo7PLANTGV.Translate("Meter [m]"));
            UnitsListBox.Items.Add(LINKo7PLANTGV.Translate("Centimeter [cm]"));
            UnitsListBox.Items.Add(LINKo7PLANTGV.Translate("Millimeter [mm]"));
            UnitsListBox.Items.Add(LINKo7PLANTGV.Translate("Foot [ft]"));
            UnitsListBox.Items.Add(LINKo7PLANTGV.Translate("Inch [in]"));
            UnitsListBox.SelectedIndex = _iInitialIndex;
        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            // The registry, the saved state and the units flag are all updated before the window
            // closes, so they hold even if the document update below fails.
            LINKo7PLANTCurrentGlobalVars._savedState.SetUnitMultiplier(UnitsListBox.SelectedIndex);
            GeneralUtils.WriteToRegistry("Settings", "UNITS", UnitsListBox.SelectedIndex.ToString());
            OK = true;
            LINKo7PLANTCurrentGlobalVars._savedState._bUnitsSet = true;
            LINKo7PLANTCurrentGlobalVars._savedState._REVUnits = (REVUnits)UnitsListBox.SelectedIndex;
            Close();
            try
            {
                // SetUnits runs with the document locked, and the finally block always unlocks it;
                // any exception is swallowed, so OK stays true.
                garbeliaAutoAppLoader.LockDocument();
                try
                {
                    garbeliaAutoAppLoader._garbeliaWrapper.SetUnits((int)LINKo7PLANTCurrentGlobalVars._savedState._REVUnits, 0);
                }
                finally
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                }
            }
            catch (Exception)
            {
            }
        }

        private void SetScale()
        {
        }

        private void UnitsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void UnitsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void CancelButton1_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
