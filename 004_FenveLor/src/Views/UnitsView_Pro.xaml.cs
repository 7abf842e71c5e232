/*
 * Dialog that asks which unit the AutoCAD source uses and stores the matching scale factor in the
 * shared saved state. Loading the window clears the message-displayed flag, fills the list with
 * seven units and preselects Inch. OK writes UnitMultiplier by list position and closes, while
 * Cancel closes without touching it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for UnitsView_Pro.xaml
    /// </summary>
    public partial class UnitsView_Pro : System.Windows.Window
    {
        public UnitsView_Pro()
        {
            InitializeComponent();
            this.Icon = HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3 " + LINKo7GV.AppType + "] Units From AutoCAD";
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LINKo7CurrentGlobalVars._savedState.bMessageDisplayed = false;
            this.UnitsListBox.Items.Add("Millimeter [mm]");
            this.UnitsListBox.Items.Add("Centimeter [cm]");
            this.UnitsListBox.Items.Add("Meter [m]");
            this.UnitsListBox.Items.Add("Inch [in]");
            this.UnitsListBox.Items.Add("Foot [ft]");
            this.UnitsListBox.Items.Add("Kilometer [km]");
            this.UnitsListBox.Items.Add("Mile [ml]");
            // Index 3 is Inch, so pressing OK without making a choice gives the inch factor.
            this.UnitsListBox.SelectedIndex = 3;
        }

        /// <summary>
        /// The factor is the number of feet in one source unit, chosen by list position, so the
        /// indices must match the order used in Window_Loaded. For example, Meter (index 2) gives
        /// 3.28084, and Foot (index 4) gives 1.0.
        /// </summary>
        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {         
            // Mile and Kilometer are checked by separate ifs ahead of the else-if chain; their
            // indices match no branch below, so the value set here stands.
            if (this.UnitsListBox.SelectedIndex == 6)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 5280.00016896;      //Miles from Feet                  
            }
            if (this.UnitsListBox.SelectedIndex == 5)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 3280.84;            //KiloMeter from Feet
            }
            if (this.UnitsListBox.SelectedIndex == 4)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 1.0;                //Feet 
            }
            else if (this.UnitsListBox.SelectedIndex == 3)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.08333333333;      //Convert From Inch                
            }
            else if (this.UnitsListBox.SelectedIndex == 2)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 3.28084;            //Convert From Meter  
            }
            else if (this.UnitsListBox.SelectedIndex == 1)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.0328084;          //Convert From Centimeter   
            }
            else if (this.UnitsListBox.SelectedIndex == 0)
            {
                LINKo7CurrentGlobalVars._savedState.UnitMultiplier = 0.00328084;         //Convert From Millimeter
            }
            this.Close();
            return;
        }

        /// <summary>
        /// Closes without writing UnitMultiplier, so any earlier value remains.
        /// </summary>
        private void CancelButton1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            return;
        }
    }
}
