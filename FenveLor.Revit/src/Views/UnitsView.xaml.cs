/*
 * Dialog that lets the user choose the length unit of incoming AutoCAD data. It stores the
 * matching conversion factor in the shared saved state. On load it clears the message flag in that
 * state and fills the unit list. OK writes the factor for the selected unit and closes the window.
 * Cancel closes the window without changing the factor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FenveLor.HelperClasses;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for UnitsView_Pro.xaml
    /// </summary>
    public partial class UnitsView_Pro : Window
    {
        public UnitsView_Pro()
        {
            InitializeComponent();
            // The icon is read from an embedded resource, and the title includes the current
            // application type.
            this.Icon = (ImageSource)LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3 " + LINKo7GV.AppType + "] Units From AutoCAD";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Not Messaged
            LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
           
            UnitsListBox.Items.Add("Millimeter [mm]");
            UnitsListBox.Items.Add("Centimeter [cm]");
            UnitsListBox.Items.Add("Meter [m]");
            UnitsListBox.Items.Add("Inch [in]");
            UnitsListBox.Items.Add("Foot [ft]");
            UnitsListBox.Items.Add("Kilometer [km]");
            UnitsListBox.Items.Add("Mile [ml]");
            // Index 3 is "Inch [in]", so inches are preselected. The order of the Add calls above
            // must match the index checks in OKButton1_Click.
            UnitsListBox.SelectedIndex = 3;
        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            // Each factor gives the selected unit in feet: foot (index 4) is 1, inch (index 3) is
            // 1/12 ≈ 0.0833, and metre is about 3.28. Mile and kilometre are handled by separate
            // if statements; the else-if chain after them does not match those indexes, so their
            // values are kept. If nothing is selected (index -1), UnitMultiplier keeps its
            // previous value.
            if (this.UnitsListBox.SelectedIndex == 6)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 5280.0001689600002;
            if (this.UnitsListBox.SelectedIndex == 5)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 3280.8400000000001;
            if (this.UnitsListBox.SelectedIndex == 4)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 1;
            else if (this.UnitsListBox.SelectedIndex == 3)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.08333333333;
            else if (this.UnitsListBox.SelectedIndex == 2)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 3.2808400000000002;
            else if (this.UnitsListBox.SelectedIndex == 1)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.032808400000000002;
            else if (this.UnitsListBox.SelectedIndex == 0)
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.0032808400000000002;

            this.Close();
        }

        /// <summary>
        /// Closes without writing UnitMultiplier, so the earlier factor stays in effect.
        /// </summary>
        private void CancelButton1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
