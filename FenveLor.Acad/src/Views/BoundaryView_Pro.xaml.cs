/*
 * A window that creates, edits, hides or shows boundary polylines in the active AutoCAD drawing
 * through garbeliaAutoAppLoader._garbeliaWrapper. The name, dimension offset and line weight are
 * held in a BoundaryViewModel shown in a property grid. On load the wrapper fills parallel
 * collections of boundary ids and names, and ExistingCombo lists the names in that same order.
 * That shared order lets a combo index pick both the id and the name. Each action that changes the
 * drawing runs between LockDocument and UnLockDocument.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Xceed.Wpf.Toolkit.PropertyGrid;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FenveLor.HelperClasses;
using FenveLor.Models;
using ComboBox = System.Windows.Controls.ComboBox;
using PropertyValueChangedEventArgs = Xceed.Wpf.Toolkit.PropertyGrid.PropertyValueChangedEventArgs;

namespace FenveLor.Views
{ 
	/// <summary>
	/// Interaction logic for BoundaryView_Pro.xaml
	/// </summary>
	public partial class BoundaryView_Pro : System.Windows.Window
	{
        /// <summary>
        /// Set by LineWeights_SelectionChanged when the sender combo has five items.
        /// </summary>
        private string _lt;
		/// <summary>
		/// Set by either selection handler when the sender's item count does not match its expected
		/// size.
		/// </summary>
		private string _hp;
        /// <summary>
        /// Filled by the wrapper in step with _allBoundariesIds, so index i in one matches index i
        /// in the other.
        /// </summary>
        StringCollection _Boundaries = new StringCollection();
        StringCollection _BoundariesNames = new StringCollection();
        ComboBox _cb;
        BoundaryViewModel _vm = new BoundaryViewModel();
        bool _bSelectWindow = true;
        string _LevelName = "";
        /// <summary>
        /// The line weight used for create and update, starting at 1. It is changed by the weight
        /// combos and by selecting an existing boundary.
        /// </summary>
        int _weight = 1;
        IList<Entity> _elements = new List<Entity>();

        /// <summary>
        /// Parallel to _Boundaries. ExistingCombo indexes are checked against this count before
        /// use.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection _allBoundariesIds = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
        private List<string> _allBoundariesNames = new List<string>();

        /// <summary>
        /// Class constructor
        /// </summary>
        public BoundaryView_Pro()
        {
            this.InitializeComponent();
            this.Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");

            // ## Localization
            this.Title = "[Planto3] " + LINKo7PLANTGV.Translate("Create Boundary");
            BoundaryProperties.Header = LINKo7PLANTGV.Translate("Boundary Properties");
            OKButton.Content = LINKo7PLANTGV.Translate("OK");
            CancelButton.Content = LINKo7PLANTGV.Translate("Close");
            this.g1.Header = LINKo7PLANTGV.Translate("Existing Boundaries");
            this.Hide1.Content = LINKo7PLANTGV.Translate("Hide");
            this.Show1.Content = LINKo7PLANTGV.Translate("Show");
            this.txt1.Text = LINKo7PLANTGV.Translate("Line Weight: ");
            this.EditButton.Content = LINKo7PLANTGV.Translate("Modify");
            this.DeletePline.Content = LINKo7PLANTGV.Translate("Delete Curve");
            // ## End Localization

            this.DataContext = this._vm;
            this.PrGrid.PropertyValueChanged += PrGrid_PropertyValueChanged_1;

        }

        /// <summary>
        /// Gets information of existing boundary polylines in the active drawing.
        /// </summary>
        private void GetBoundaryInfo()
        {
            // Both collections are passed by ref for the wrapper to fill. EditButton is enabled
            // only when at least one boundary name comes back and is otherwise left as it is.
            garbeliaAutoAppLoader._garbeliaWrapper.GetAllBoundaries(ref this._allBoundariesIds, ref this._Boundaries);
            if (this._Boundaries.Count > 0)
            {
                this.EditButton.IsEnabled = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetBoundaryInfo();
            // Items are added in _Boundaries order, which the index lookups in EditButton_Click
            // and ExistingCombo_SelectionChanged rely on.
            foreach (string _Boundarie in _Boundaries)
            {
                this.ExistingCombo.Items.Add(_Boundarie);
                this._BoundariesNames.Add(_Boundarie);
            }
            // Selecting index 0 raises ExistingCombo_SelectionChanged, so the grid shows the first
            // boundary's values as soon as the window opens.
            if (this.ExistingCombo.Items.Count > 0) ExistingCombo.SelectedIndex = 0;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ColorDialog ChooseColor = new ColorDialog();
            if (ChooseColor.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Copies the WinForms dialog colour into a WPF Color one channel at a time.
                this._vm.ButtonColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(ChooseColor.Color.A, ChooseColor.Color.R, ChooseColor.Color.G, ChooseColor.Color.B));
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox com = (ComboBox)sender;
                // If the selected item is not a boxed int (for example, null after the selection
                // is cleared), the exception is swallowed and _weight keeps its previous value.
                this._weight = (int)com.SelectedItem;
            }
            catch { }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Trimming makes a name of only spaces count as empty.
            string boundaryname = this._vm.GridProperties.Name.Trim();

            if (boundaryname.Length == 0)
            {
                GeneralUtils.DisplayMessage("Boundary name cannot be null");
                return;
            }

            foreach (string searchname in this._Boundaries)
            {
                // The duplicate check ignores case under the current culture. A new name "Lot A"
                // is rejected when "lot a" exists, and the window stays open.
                if (searchname.Equals(boundaryname, StringComparison.CurrentCultureIgnoreCase))
                {
                    GeneralUtils.DisplayMessage("Boundary name already exsits " + boundaryname);
                    return;
                }
            }

            // The window closes before the drawing work starts. Its fields and view model remain
            // readable afterwards.
            this.Close();

            // The offset is typed as text. It is parsed here and stored back, so the numeric
            // offset passed on matches what the user entered.
            double tmpOffset = GeneralUtils.GetLengthD(this._vm.GridProperties.DimensionOffsetS);
            this._vm.GridProperties.DimensionOffset = tmpOffset;

            bool correction = false;
            if ((bool)this.DeletePline.IsChecked)
            {
                correction = true;
            }

            bool isInner = false;
            if ((bool)this.InnerBoundary.IsChecked)
            {
                isInner = true;
            }

            // The property line is created while the document is locked, using the weight, offset,
            // name and the two checkbox flags.
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.CreatePropertyLine(this._weight, this._vm.GridProperties.DimensionOffset, this._vm.GridProperties.Name, isInner, correction);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }

        private void LineWeights_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this._cb = (ComboBox)sender;
                // The two combos are told apart by size: one with five items sets _lt, and any
                // other sets _hp.
                if (this._cb.Items.Count == 5)
                {
                    this._lt = (String)this._cb.SelectedItem;
                }
                else
                {
                    this._hp = (String)this._cb.SelectedItem;
                }
            }
            catch { }
        }

        private void hashcombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this._cb = (ComboBox)sender;
                this._cb.Foreground = Brushes.Black;
                // A combo with 16 items is treated as the weight list, the same count as the 1–16
                // list built in ExistingCombo_SelectionChanged. Any other combo sets _hp.
                if (this._cb.Items.Count == 16)
                {
                    this._weight = (int)this._cb.SelectedItem;
                }
                else
                {
                    this._hp = (String)this._cb.SelectedItem;

                }
            }
            catch { }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Levels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            this._LevelName = (String)cb.SelectedItem;
        }

        private void PrGrid_PropertyValueChanged_1(object sender, PropertyValueChangedEventArgs e)
        {

        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Method to hide all the boundaries
        /// </summary>       
        private void Hide_Click(object sender, RoutedEventArgs e)
        {
            // locked records whether the lock is held. The catch unlocks only if PropertyLineShow
            // threw, and clearing the flag before UnLockDocument avoids a second unlock if the
            // unlock itself fails.
            bool locked = false;
            try
            {
                if (_allBoundariesIds.Count > 0)
                {
                    garbeliaAutoAppLoader.LockDocument();
                    locked = true;
                    // Hide passes 0 and Show passes 1 for every collected boundary id.
                    garbeliaAutoAppLoader._garbeliaWrapper.PropertyLineShow(_allBoundariesIds, 0);
                    locked = false;
                    garbeliaAutoAppLoader.UnLockDocument(true);
                }
                // The window closes whether or not any boundaries existed.
                this.Close();
            }
            catch
            {
                if (locked)
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                }
                this.Close();
            }
        }

        /// <summary>
        /// Method to show all the boundaries
        /// </summary>       
        private void Show_Click(object sender, RoutedEventArgs e)
        {
            bool locked = false;
            try
            {
                if (_allBoundariesIds.Count > 0)
                {
                    garbeliaAutoAppLoader.LockDocument();
                    locked = true;
                    // Same lock and flag pattern as Hide_Click, but passing 1 for all ids.
                    garbeliaAutoAppLoader._garbeliaWrapper.PropertyLineShow(_allBoundariesIds, 1);
                    locked = false;
                    garbeliaAutoAppLoader.UnLockDocument(true);
                }
                this.Close();
            }
            catch
            {
                if (locked)
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                }
                this.Close();
            }
        }

        /// <summary>
        /// Method to edit the selected boundaries weight or name
        /// </summary>       
        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            int index = ExistingCombo.SelectedIndex;
            // Returns quietly when nothing is selected or the index has no matching id.
            if (index == -1)
            {
                return;
            }
            if (_allBoundariesIds.Count <= index)
            {
                return;
            }
            this.Close();
            garbeliaAutoAppLoader.LockDocument();
            // Uses _weight and the grid's current offset text and name. If the user left the
            // weight combo alone, _weight still holds the weight loaded when this boundary was
            // selected.
            garbeliaAutoAppLoader._garbeliaWrapper.UpdatePropertyLine(_allBoundariesIds[index], _weight, GeneralUtils.GetLengthD(this._vm.GridProperties.DimensionOffsetS), this._vm.GridProperties.Name);
            garbeliaAutoAppLoader.UnLockDocument(true);
        }


        /// <summary>
        /// Method gets triggered when the combo box selection is changed
        /// </summary>       
        private void ExistingCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = ExistingCombo.SelectedIndex;

            if (index == -1)
            {
                return;
            }
            // The selected index must also exist in _allBoundariesIds, since both lists are read
            // with it below.
            if (_allBoundariesIds.Count <= index)
            {
                return;
            }
            try
            {
                BoundaryModel boundary = new BoundaryModel();
                double dimension = 0;
                int weight = 0;

                // The wrapper writes the boundary's stored offset and weight into these two
                // locals.
                garbeliaAutoAppLoader._garbeliaWrapper.GetPropertyLine(_allBoundariesIds[index], ref dimension, ref weight);

                // Reading name for the particular boundary.
                boundary.Name = this._Boundaries[index].ToString();
                boundary.DimensionOffset = dimension;
                // The offset is kept both as a number and as formatted text. The grid shows the
                // text, which OKButton_Click and EditButton_Click parse back with GetLengthD.
                boundary.DimensionOffsetS = GeneralUtils.GetLengthS(dimension);
                boundary.LineWeights = new ObservableCollection<int>();

                // Builds weights 1 to 16 inclusive, 16 entries in all.
                for (int i = 1; i < 17; i++)
                {
                    boundary.LineWeights.Add(i);
                }
                // Loading the stored weight here lets an edit keep it unless the user picks
                // another.
                _weight = weight;
                this.LineWEdit.Text = " " + weight.ToString();
                // Replacing GridProperties swaps the whole grid to this boundary. If the wrapper
                // throws, the error is swallowed and the grid keeps the previous boundary.
                this._vm.GridProperties = boundary;
            }
            catch (Exception)
            {
            }
        }
    }
}
