/*
 * Builds frame members (braces, columns, girders, beams and cantilevers) in the active AutoCAD
 * drawing from levels and dimension inputs, by passing them to a wrapper object. Level rows arrive
 * through SetLevels into FrameLevels, which the list view shows. Before most create actions,
 * GetSelectedLevels copies the user's selection there into SelectedLevels. Each action parses its
 * text boxes with GeneralUtils and turns the chosen levels into elevation collections, and
 * sometimes height collections. It then disables the page, locks the document and calls one
 * wrapper method; a finally block unlocks and re-enables. Text boxes filter keystrokes in
 * PreviewTextInput and are reformatted on LostFocus.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using FenveLor.HelperClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Input;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for FrameViewManual.xaml
    /// </summary>
    public partial class FrameViewManual : Page
    {
        /// <summary>
        /// Backing collection for the level list. SetLevels refills this same instance instead of
        /// replacing it, so the list view's ItemsSource keeps pointing at it.
        /// </summary>
        public ObservableCollection<LINKo7Level> FrameLevels = new ObservableCollection<LINKo7Level>();
        List<double> FloorHeights = new List<double>();

        /// <summary>
        /// Brace style passed to CreateBrace as its integer value. It starts as KBrace and changes
        /// only in BraceTypeComboBox_SelectionChanged.
        /// </summary>
        private BraceType _BraceType = BraceType.KBrace;

        /// <summary>
        /// Snapshot of the list view selection. GetSelectedLevels rebuilds it at the start of each
        /// level-based action, and it is read right after that.
        /// </summary>
        List<LINKo7Level> SelectedLevels = new List<LINKo7Level>();
        /// <summary>
        /// Filled by GetAllGrids through ref arguments to the wrapper's GetGrids, together with
        /// GridElementIds and BoundaryIds below.
        /// </summary>
        StringCollection GridNames = new StringCollection();
        ObjectIdCollection GridElementIds = new ObjectIdCollection();
        ObjectIdCollection BoundaryIds = new ObjectIdCollection();

        /// <summary>
        /// Sets this page as its own DataContext, loads the six brace names, seeds the vertex width
        /// and both offsets, then reads the drawing's grids once. Setting SelectedIndex to 0 raises
        /// BraceTypeComboBox_SelectionChanged at once. If the saved state global is still null at
        /// that point, _BraceType keeps its KBrace initial value.
        /// </summary>
        public FrameViewManual()
        {
            InitializeComponent();
            Title = "[PLANTo3] Stick Frame Creation";
            DataContext = this;

            // Clearing first keeps the list at exactly these six entries. Their order is the index
            // order that later gets cast to BraceType.
            BraceTypeComboBox.Items.Clear();
            BraceTypeComboBox.Items.Add("X-Brace");
            BraceTypeComboBox.Items.Add("Diagonal Brace");
            BraceTypeComboBox.Items.Add("Alternative Diagonal Brace");
            BraceTypeComboBox.Items.Add("V-Brace");
            BraceTypeComboBox.Items.Add("Inverted V-Brace");
            BraceTypeComboBox.Items.Add("K-Brace");
            BraceTypeComboBox.SelectedIndex = 0;
            VertexWidth.Text = GeneralUtils.GetLengthS(12.0);

            FoundationOffset.Text = GeneralUtils.GetLengthS(0.0);
            ColumnOffset.Text = GeneralUtils.GetLengthS(0.0);
            // The bool result is not checked here, so a failed grid read leaves the three grid
            // collections empty with no message.
            GetAllGrids();

        }

        /// <summary>
        /// Replaces the listed levels with the given ones, then resets the select-all box.
        /// Unchecking a box that was checked raises CheckAllBox_Unchecked, which clears the
        /// selection and disables the column buttons.
        /// </summary>
        public void SetLevels(List<LINKo7Level> levels)
        {
            FrameLevels.Clear();
            foreach (LINKo7Level level in levels)
                FrameLevels.Add(level);

            CheckAllBox.IsChecked = false;
            // Assigning the same collection again changes nothing after the first call; that first
            // call is what binds the list view to FrameLevels.
            LevelListView.ItemsSource = FrameLevels;
        }

        /// <summary>
        /// The two level-based column buttons are usable only while at least one row is selected.
        /// For example, selecting 2 rows enables them, and clearing the selection disables them
        /// again.
        /// </summary>
        private void LevelListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LevelListView.SelectedItems.Count > 0)
            {
                CreateColumnLevel.IsEnabled = true;
                CreateColumnIntserction.IsEnabled = true;
                EnableCtrls(true);
            }
            else
            {
                CreateColumnLevel.IsEnabled = false;
                CreateColumnIntserction.IsEnabled = false;
                EnableCtrls(false);
            }
        }

        /// <summary>
        /// Normalizes the height text when focus leaves the box, by parsing it to a length and
        /// formatting it back through GeneralUtils. Empty text shows a message and is left as it
        /// is. Any exception is swallowed, so text that fails to convert stays as typed.
        /// </summary>
        private void HeightEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string lenStr = HeightEdit.Text.Trim();
                if (lenStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Height cannot be null");
                    return;
                }

                lenStr = GeneralUtils.GetLengthS(GeneralUtils.GetLengthD(lenStr));
                HeightEdit.Text = lenStr;
            }
            catch
            { }
        }

        /// <summary>
        /// Same parse-and-reformat round trip as HeightEdit_LostFocus, applied to the cantilever
        /// length box.
        /// </summary>
        private void CantileverEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string lenStr = CantileverEdit.Text.Trim();
                if (lenStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Height cannot be null");
                    return;
                }

                lenStr = GeneralUtils.GetLengthS(GeneralUtils.GetLengthD(lenStr));
                CantileverEdit.Text = lenStr;
            }
            catch
            { }
        }

        /// <summary>
        /// Maps the picked combo row to a BraceType, and enables the vertex width box only for the
        /// two V styles.
        /// </summary>
        private void BraceTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LINKo7PLANTCurrentGlobalVars._savedState == null)
                return;

            if (BraceTypeComboBox.SelectedIndex < 0)
                return;
            // The combo index is cast straight to the enum, so the item order added in the
            // constructor must match BraceType's numeric order. A negative index, meaning nothing
            // is picked, is screened out just above.
            _BraceType = (BraceType)BraceTypeComboBox.SelectedIndex;
            // Disabled first and re-enabled only for VBrace or InvVBrace, so every other style
            // leaves the width box greyed out.
            VertexWidth.IsEnabled = false;
            if (_BraceType == BraceType.VBrace || _BraceType == BraceType.InvVBrace)
            {
                VertexWidth.IsEnabled = true;
            }
        }
        private void EnableCtrls(bool bVal)
        {
        }

        private void PickColumnsCheck_Checked(object sender, RoutedEventArgs e)
        {
        }
        
        /// <summary>
        /// Sends the selected level elevations, the brace style and half the vertex width to the
        /// wrapper's CreateBrace. Any exception, including one from the wrapper, reaches the outer
        /// catch and is shown as "Error: " plus its message.
        /// </summary>
        private void CreateBrace_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!GetSelectedLevels())
                    return;

                // Braces take only elevations; the levels' heights are not passed here.
                DoubleCollection levels = new DoubleCollection();
                foreach (LINKo7Level level in SelectedLevels)
                {
                    levels.Add(level.Elevation);
                }

                double vertexWidth = 0;
                try
                {
                    vertexWidth = GeneralUtils.GetLengthD (VertexWidth.Text);
                    // The wrapper receives half the typed width: a width that reads as 12.0 is
                    // passed as 6.0. If conversion throws, vertexWidth stays 0.
                    vertexWidth *= 0.5;
                }
                catch
                { }
                
                // The other create handlers repeat this sequence. The page is disabled so a second
                // click cannot start while the wrapper runs. The document is locked before the
                // wrapper call, and the finally unlocks it and re-enables the page even when the
                // call throws.
                IsEnabled = false;
                garbeliaAutoAppLoader.LockDocument();
                try
                {
                    garbeliaAutoAppLoader._garbeliaWrapper.CreateBrace(levels, (int)_BraceType, vertexWidth);
                }
                finally
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                    IsEnabled = true;
                }

            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Clears the three grid collections and asks the wrapper to fill them, then returns the
        /// wrapper's success flag.
        /// </summary>
        private bool GetAllGrids()
        {
            // Clearing first keeps a repeated call from appending to entries left by an earlier
            // one.
            GridNames.Clear();
            GridElementIds.Clear();
            BoundaryIds.Clear();
            if (!garbeliaAutoAppLoader._garbeliaWrapper.GetGrids(ref GridNames, ref GridElementIds, ref BoundaryIds))
                return false;

            return true;
        }

        /// <summary>
        /// Builds columns at picked grids for the selected levels. Both offset boxes must be
        /// non-empty after trimming; the first empty one shows its message and stops the action
        /// before the document is locked.
        /// </summary>
        private void SelectColumn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!GetSelectedLevels())
                    return;

                string offsetStr = FoundationOffset.Text.Trim();
                string colOffsetStr = ColumnOffset.Text.Trim();
                if (offsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                    return;
                }
                if (colOffsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Column Offset cannot be null");
                    return;
                }

                double offset = GeneralUtils.GetLengthD(offsetStr);
                double colOffset = GeneralUtils.GetLengthD(colOffsetStr);

                // levels and heights are filled in step, so index i in both refers to the same
                // LINKo7Level.
                DoubleCollection levels = new DoubleCollection();
                DoubleCollection heights = new DoubleCollection();
                foreach (LINKo7Level level in SelectedLevels)
                {
                    levels.Add(level.Elevation);
                    heights.Add(level.Height);
                }

                IsEnabled = false;
                garbeliaAutoAppLoader.LockDocument();
                try
                {
                    garbeliaAutoAppLoader._garbeliaWrapper.CreateColumnSelectGrid(levels, heights, offset, colOffset);
                }
                finally
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                    IsEnabled = true;
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Selecting every row also raises LevelListView_SelectionChanged, which enables the same
        /// buttons. The explicit enabling here keeps them on even when the list has no rows.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            LevelListView.SelectAll();
            CreateColumnLevel.IsEnabled = true;
            CreateColumnIntserction.IsEnabled = true;
            EnableCtrls(true); ;

        }

        /// <summary>
        /// Enables the column buttons when at least one row is selected. With no selection it
        /// leaves their state untouched, unlike the Unchecked handler.
        /// </summary>
        private void CheckNameLevel_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                int count = 0;
                foreach (object item in LevelListView.SelectedItems)
                {
                    LINKo7Level level = item as LINKo7Level;
                    count++;
                }
                if (count > 0)
                {
                    CreateColumnLevel.IsEnabled = true;
                    CreateColumnIntserction.IsEnabled = true;
                    EnableCtrls(true); ;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Re-evaluates the buttons from the current selection count: any selected row enables
        /// both, and none disables both.
        /// </summary>
        private void CheckNameLevel_Unchecked(object sender, RoutedEventArgs e)
        {
            int count = 0;
            foreach (object item in LevelListView.SelectedItems)
            {
                LINKo7Level level = item as LINKo7Level;
                count++;
            }
            if (count > 0)
            {
                CreateColumnLevel.IsEnabled = true;
                CreateColumnIntserction.IsEnabled = true;
                EnableCtrls(true);
            }
            else
            {
                CreateColumnLevel.IsEnabled = false;
                CreateColumnIntserction.IsEnabled = false;
                EnableCtrls(false);
            }
        }

        /// <summary>
        /// Creates cantilevers at the selected elevations with the length from CantileverEdit,
        /// using the same disable, lock and re-enable sequence as CreateBrace.
        /// </summary>
        private void AddCantilever_Click(object sender, RoutedEventArgs e)
        {
            if (!GetSelectedLevels())
                return;

            // Text that cannot be parsed reads as 1.0 (GetLengthD does not throw).
            // A value of zero or less is refused before any levels are collected.
            try
            {
            double lenD = GeneralUtils.GetLengthD(CantileverEdit.Text);
            if (lenD <= 0)
            {
                GeneralUtils.DisplayMessage("Cantilever Length must be greater than zero");
                return;
            }
            DoubleCollection levels = new DoubleCollection();
            foreach (LINKo7Level level in SelectedLevels)
            {
                levels.Add (level.Elevation);
            }

            IsEnabled = false;
            garbeliaAutoAppLoader.LockDocument();
            try
            {
                garbeliaAutoAppLoader._garbeliaWrapper.CreateCantileverWithLevels(levels, lenD);
            }
            finally
            {
                garbeliaAutoAppLoader.UnLockDocument(true);
                IsEnabled = true;
            }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds SelectedLevels from the list view's SelectedItems, in the order that collection
        /// yields them. Each item is cast with as, so a row that is not a LINKo7Level is added as
        /// null.
        /// </summary>
        private bool GetSelectedLevels()
        {
            SelectedLevels.Clear();

            foreach (object item in LevelListView.SelectedItems)
            {
                LINKo7Level level = item as LINKo7Level;
                SelectedLevels.Add(level);
            }

            int count = SelectedLevels.Count;
            return true;
        }

        /// <summary>
        /// Parse-and-reformat round trip for the first vertical offset. Empty text shows a message
        /// and leaves the box unchanged.
        /// </summary>
        private void Zoffset1_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string lenStr = Zoffset1.Text.Trim();
                if (lenStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Zoffset1 cannot be null");
                    return;
                }

                lenStr = GeneralUtils.GetLengthS(GeneralUtils.GetLengthD(lenStr));
                Zoffset1.Text = lenStr;
            }
            catch
            { }
        }

        /// <summary>
        /// Same round trip for the second vertical offset, with its own message for empty text.
        /// </summary>
        private void Zoffset2_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                string lenStr = Zoffset2.Text.Trim();
                if (lenStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Zoffset2 cannot be null");
                    return;
                }

                lenStr = GeneralUtils.GetLengthS(GeneralUtils.GetLengthD(lenStr));
                Zoffset2.Text = lenStr;
            }
            catch
            { }
        }

        /// <summary>
        /// Passes the selected elevations and both vertical offsets to CreateGirderWithLevels. A
        /// failure here re-enables the page but shows no message.
        /// </summary>
        private void CreateGirder_Click(object sender, RoutedEventArgs e)
        {
            if (!GetSelectedLevels())
                return;

            // Elevations are gathered before the try, so they reflect the selection at the moment
            // of the click.
            DoubleCollection levels = new DoubleCollection();
            foreach (LINKo7Level level in SelectedLevels)
            {
                levels.Add(level.Elevation);
            }

            try
            {
            // Offsets that cannot be parsed read as 1.0 (GetLengthD does not throw).
            double z1 = GeneralUtils.GetLengthD(Zoffset1.Text);
            double z2 = GeneralUtils.GetLengthD(Zoffset2.Text);

            IsEnabled = false;
            garbeliaAutoAppLoader.LockDocument();
            try
            {
                garbeliaAutoAppLoader._garbeliaWrapper.CreateGirderWithLevels(levels, z1, z2);
            }
            finally
            {
                garbeliaAutoAppLoader.UnLockDocument(true);
                IsEnabled = true;
            }
            }
            catch (Exception)
            {
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Creates beams by grid for the selected levels. It passes the cantilever length and both
        /// vertical offsets along with the elevations, and checks none of the values for sign.
        /// </summary>
        private void SelectGrid_Click(object sender, RoutedEventArgs e)
        {
            if (!GetSelectedLevels())
                return;

            double len = GeneralUtils.GetLengthD(CantileverEdit.Text);
            double z1 = GeneralUtils.GetLengthD(Zoffset1.Text);
            double z2 = GeneralUtils.GetLengthD(Zoffset2.Text);

            DoubleCollection levels = new DoubleCollection();
            foreach (LINKo7Level level in SelectedLevels)
            {
                levels.Add(level.Elevation);
            }

            try
            {
                IsEnabled = false;
            garbeliaAutoAppLoader.LockDocument();
            try
            {
                garbeliaAutoAppLoader._garbeliaWrapper.CreateBeamByGridWithLevels(levels, len, z1, z2);
            }
            finally
            {
                garbeliaAutoAppLoader.UnLockDocument(true);
                IsEnabled = true;
            }
            }
            catch (System.Exception ex)
            {
                IsEnabled = true;
                GeneralUtils.DisplayMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates columns against a reference and needs no level selection; it reads both offsets
        /// and the angle from AngleEdit. The inner catch re-enables the page and rethrows, so the
        /// outer catch reports the error as "Error 37". The numbered prefixes tell apart the
        /// messages of different actions.
        /// </summary>
        private void CreateColumn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string offsetStr = FoundationOffset.Text.Trim();
                string colOffsetStr = ColumnOffset.Text.Trim();
                if (offsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                    return;
                }
                if (colOffsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Column Offset cannot be null");
                    return;
                }

                double offset = GeneralUtils.GetLengthD(offsetStr);
                double colOffset = GeneralUtils.GetLengthD(colOffsetStr);

                // The angle goes through GetAngle rather than GetLengthD, matching the digits-only
                // filter on AngleEdit.
                double angle = GeneralUtils.GetAngle(AngleEdit.Text);

                try
                {
                    IsEnabled = false;
                    garbeliaAutoAppLoader.LockDocument();
                    try
                    {
                        garbeliaAutoAppLoader._garbeliaWrapper.CreateColumnRefrenece(angle, offset, colOffset);
                    }
                    finally
                    {
                        garbeliaAutoAppLoader.UnLockDocument(true);
                        IsEnabled = true;
                    }
                }
                catch
                {
                    IsEnabled = true;
                    throw;
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 37: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates columns for the selected levels, using each level's elevation and height. The
        /// offset checks and parsing run before the try, and its catch covers the enabling, locking
        /// and wrapper call.
        /// </summary>
        private void CreateColumnLevel_Click(object sender, RoutedEventArgs e)
        {
            if (!GetSelectedLevels())
                return;

            string offsetStr = FoundationOffset.Text.Trim();
            string colOffsetStr = ColumnOffset.Text.Trim();
            if (offsetStr.Length == 0)
            {
                GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                return;
            }
            if (colOffsetStr.Length == 0)
            {
                GeneralUtils.DisplayMessage("Column Offset cannot be null");
                return;
            }

            double offset = GeneralUtils.GetLengthD(offsetStr);
            double colOffset = GeneralUtils.GetLengthD(colOffsetStr);

            DoubleCollection levels = new DoubleCollection();
            DoubleCollection heights = new DoubleCollection();
            foreach (LINKo7Level level in SelectedLevels)
            {
                levels.Add(level.Elevation);
                heights.Add(level.Height);
            }

            try
            {
                IsEnabled = false;
                garbeliaAutoAppLoader.LockDocument();
                try
                {
                    garbeliaAutoAppLoader._garbeliaWrapper.CreateColumnHeightWithLevels(levels, heights, offset, colOffset);
                }
                finally
                {
                    garbeliaAutoAppLoader.UnLockDocument(true);
                    IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                IsEnabled = true;
                GeneralUtils.DisplayMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Same inputs as CreateColumnLevel_Click, sent to the grid-intersection variant of the
        /// wrapper call. Errors show as "Error 38".
        /// </summary>
        private void CreateColumnIntserction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!GetSelectedLevels())
                    return;

                string offsetStr = FoundationOffset.Text.Trim();
                string colOffsetStr = ColumnOffset.Text.Trim();
                if (offsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                    return;
                }
                if (colOffsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Column Offset cannot be null");
                    return;
                }

                double offset = GeneralUtils.GetLengthD(offsetStr);
                double colOffset = GeneralUtils.GetLengthD(colOffsetStr);

                DoubleCollection levels = new DoubleCollection();
                DoubleCollection heights = new DoubleCollection();
                foreach (LINKo7Level level in SelectedLevels)
                {
                    levels.Add(level.Elevation);
                    heights.Add(level.Height);
                }

            IsEnabled = false;
            garbeliaAutoAppLoader.LockDocument();
            try
            {
                garbeliaAutoAppLoader._garbeliaWrapper.CreateColumnHeightGridIntersectWithLevels(levels, heights, offset, colOffset);
            }
            finally
            {
                garbeliaAutoAppLoader.UnLockDocument(true);
                IsEnabled = true;
            }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 38: " + ex.Message);
            }
        }

        /// <summary>
        /// Creates columns at grid intersections, taking one height from HeightEdit instead of
        /// per-level heights, and reads no level selection. A height of 0 or less, such as "0" or a
        /// negative entry, shows a message and makes no wrapper call.
        /// </summary>
        private void CreateColumnHeightIntersect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string offsetStr = FoundationOffset.Text.Trim();
                string colOffsetStr = ColumnOffset.Text.Trim();
                if (offsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                    return;
                }
                if (colOffsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Column Offset cannot be null");
                    return;
                }

                double offset = GeneralUtils.GetLengthD(offsetStr);
                double colOffset = GeneralUtils.GetLengthD(colOffsetStr);
                double hgtD = GeneralUtils.GetLengthD(HeightEdit.Text);
                // The height check comes after both offsets are parsed, so an empty offset is
                // reported before a bad height.
                if (hgtD > 0)
                {
                    IsEnabled = false;
                    garbeliaAutoAppLoader.LockDocument();
                    try
                    {
                        garbeliaAutoAppLoader._garbeliaWrapper.CreateColumnHeightGridIntersect(hgtD, offset, colOffset);
                    }
                    finally
                    {
                        garbeliaAutoAppLoader.UnLockDocument(true);
                        IsEnabled = true;
                    }
                }
                else
                {
                    GeneralUtils.DisplayMessage("Column height must be greater than zero");
                }
            }
            catch (System.Exception ex)
            {
                IsEnabled = true;
                GeneralUtils.DisplayMessage("Error 39: " + ex.Message);
            }
        }

        /// <summary>
        /// Same checks as CreateColumnHeightIntersect_Click, but it calls CreateColumnHeight.
        /// Errors show as "Error 40".
        /// </summary>
        private void CreateColumnHeight_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string offsetStr = FoundationOffset.Text.Trim();
                string colOffsetStr = ColumnOffset.Text.Trim();
                if (offsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Foundation Offset cannot be null");
                    return;
                }
                if (colOffsetStr.Length == 0)
                {
                    GeneralUtils.DisplayMessage("Column Offset cannot be null");
                    return;
                }

                double offset = GeneralUtils.GetLengthD(offsetStr);
                double colOffset = GeneralUtils.GetLengthD(colOffsetStr);
                double hgtD = GeneralUtils.GetLengthD(HeightEdit.Text);
                if (hgtD > 0)
                {
                    IsEnabled = false;
                    garbeliaAutoAppLoader.LockDocument();
                    try
                    {
                        garbeliaAutoAppLoader._garbeliaWrapper.CreateColumnHeight(hgtD, offset, colOffset);
                    }
                    finally
                    {
                        garbeliaAutoAppLoader.UnLockDocument(true);
                        IsEnabled = true;
                    }

                }
                else
                {
                    IsEnabled = true;
                    GeneralUtils.DisplayMessage("Column height must be greater than zero");
                }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error 40: " + ex.Message);
            }
        }

        private void CopyFrameButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Resets the height, angle, cantilever and both vertical offsets to zero. The vertex width
        /// and the two column offsets keep their values.
        /// </summary>
        public void RefreshPallete()
        {
            HeightEdit.Text = GeneralUtils.GetLengthS(0.0);
            // The angle box gets plain number text from Convert.ToString rather than a formatted
            // length.
            AngleEdit.Text = Convert.ToString(0.0);
            CantileverEdit.Text = GeneralUtils.GetLengthS(0.0);
            Zoffset1.Text = GeneralUtils.GetLengthS(0.0);
            Zoffset2.Text = GeneralUtils.GetLengthS(0.0);
        }

        /// <summary>
        /// Calls the wrapper's delete method under the same disable, lock and unlock sequence. It
        /// uses no level selection or input fields.
        /// </summary>
        private void DeleteColumn_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
            IsEnabled = false;
            garbeliaAutoAppLoader.LockDocument();
            try
            {
                garbeliaAutoAppLoader._garbeliaWrapper.DelteFrameElement();
            }
            finally
            {
                garbeliaAutoAppLoader.UnLockDocument(true);
                IsEnabled = true;
            }
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage("Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Disables the column buttons, then clears the selection. The selection change raises
        /// LevelListView_SelectionChanged, which leaves the buttons disabled.
        /// </summary>
        private void CheckAllBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CreateColumnLevel.IsEnabled = false;
            CreateColumnIntserction.IsEnabled = false;
            EnableCtrls(false);
            LevelListView.UnselectAll();
        }

        /// <summary>
        /// Creates beams from two points at the selected elevations. The wrapper takes the offsets
        /// first and the elevations last, unlike the other level-based calls. Errors show as "Error
        /// 36".
        /// </summary>
        private void PointsButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!GetSelectedLevels())
                return;

                GeneralUtils.GetLengthD(CantileverEdit.Text);
                double z1 = GeneralUtils.GetLengthD(Zoffset1.Text);
                double z2 = GeneralUtils.GetLengthD(Zoffset2.Text);

                DoubleCollection levels = new DoubleCollection();
                foreach (LINKo7Level level in SelectedLevels)
                {
                    levels.Add(level.Elevation);
                }

                IsEnabled = false;
            garbeliaAutoAppLoader.LockDocument();
            try
            {
                // Argument order here is z1, z2, then levels.
                garbeliaAutoAppLoader._garbeliaWrapper.CreateBeamBy2Points(z1, z2, levels);
            }
            finally
            {
                garbeliaAutoAppLoader.UnLockDocument(true);
                IsEnabled = true;
            }

            }
            catch (System.Exception ex)
            {
                IsEnabled = true;
                GeneralUtils.DisplayMessage("Error 36: " + ex.Message);
            }

        }

        /// <summary>
        /// Limits keystrokes to digits, '.', '-' and the ' and " marks; any other character is
        /// marked handled and never reaches the box. char.Parse needs e.Text to be exactly one
        /// character.
        /// </summary>
        private void HeightEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char input = char.Parse(e.Text);
            if (input != '.' && input != '-' && input != '\'' && input != '"' && !char.IsNumber(input))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Accepts digits only. The first branch rejects the separators and marks that the length
        /// boxes allow, and the second rejects every other non-numeric character.
        /// </summary>
        private void AngleEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char input = char.Parse(e.Text);
            if (input == '.' || input == '-' || input == '\'' || input == '"')
            {
                e.Handled = true;
                return;
            }
            else if (!char.IsNumber(input))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same filter as HeightEdit_PreviewTextInput. char.IsNumber also admits Unicode numerals
        /// other than 0–9.
        /// </summary>
        private void CantileverEdit_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char input = char.Parse(e.Text);
            if (input != '.' && input != '-' && input != '\'' && input != '"' && !char.IsNumber(input))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same length filter, applied to the first vertical offset.
        /// </summary>
        private void Zoffset1_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char input = char.Parse(e.Text);
            if (input != '.' && input != '-' && input != '\'' && input != '"' && !char.IsNumber(input))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Same length filter, applied to the second vertical offset.
        /// </summary>
        private void Zoffset2_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char input = char.Parse(e.Text);
            if (input != '.' && input != '-' && input != '\'' && input != '"' && !char.IsNumber(input))
            {
                e.Handled = true;
                return;
            }
        }
    }
}
