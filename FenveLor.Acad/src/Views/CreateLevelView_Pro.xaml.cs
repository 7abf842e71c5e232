/*
 * A WPF dialog for viewing and editing the levels tied to one boundary ("property line") in the
 * active AutoCAD drawing. On load, GetBoundaryInfo fills the boundary combo from the wrapper. A
 * change of boundary runs ListLevels, which rebuilds _levelsdata, sorted by elevation, from the
 * drawing. Create, update, delete and height actions each lock the document, call the wrapper,
 * unlock it, and then reload or rebind the list. _allBoundariesIds is index-aligned with the combo
 * items, so the combo's SelectedIndex is the key into it. levelnames and levelelevs are shared
 * scratch lists that are cleared and refilled before each CreateLevels call.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using FenveLor.HelperClasses;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for CreateLevelView_Pro.xaml
    /// </summary>
    public partial class CreateLevelView_Pro : Window 
    {
        public bool OK = false;

        /// <summary>
        /// Level rows shown in CTLLevelsListView; after ListLevels it is ordered by ascending
        /// elevation, which GetUpperLevel relies on.
        /// </summary>
        List<LINKo7Level> _levelsdata = new List<LINKo7Level>();
        /// <summary>
        /// Boundary ids from the wrapper, kept in the same order as _Boundaries and the
        /// PropLineCombo items.
        /// </summary>
        ObjectIdCollection _allBoundariesIds = new ObjectIdCollection();
        StringCollection _Boundaries = new StringCollection();

        /// <summary>
        /// Parallel name/elevation lists handed to CreateLevels; each user is expected to clear
        /// them before filling.
        /// </summary>
        StringCollection levelnames = new StringCollection();
        DoubleCollection levelelevs = new DoubleCollection();

        /// <summary>
        /// First selected row from the last list selection change; Apply edits this level.
        /// </summary>
        private LINKo7Level _lvl;

        public CreateLevelView_Pro(System.Collections.ObjectModel.ObservableCollection<LINKo7Level> levelsdata)
        {
            InitializeComponent();
            this.Icon = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3 " + LINKo7PLANTGV.Translate("Select Levels");
        

            this.DataContext = this;

            txt1.Text = LINKo7PLANTGV.Translate("No.of Levels");
            CheckAllLevels.Content = LINKo7PLANTGV.Translate("Select All Levels");
            DeleteButton.Content = LINKo7PLANTGV.Translate("Delete");

            txb1.Text = LINKo7PLANTGV.Translate("New Level Height (T.O.F)");
            txt2.Text = LINKo7PLANTGV.Translate("No. of New Levels");            
            AddLevels.Content = LINKo7PLANTGV.Translate("Create New Levels");

            h6.Header = LINKo7PLANTGV.Translate("Modify Existing Level");
            txt5.Text = LINKo7PLANTGV.Translate("New Name:");
            txt7.Text = LINKo7PLANTGV.Translate("New Elevation:");
            Apply.Content = LINKo7PLANTGV.Translate("Apply");
            CreateOne.Content = LINKo7PLANTGV.Translate("Create One");
            CancelButton.Content = LINKo7PLANTGV.Translate("Close");
            hx1.Header = LINKo7PLANTGV.Translate("Property Line");

            // The default height for new levels comes from the scaled value 120, formatted as
            // length text.
            LevelHeight.Text =  GeneralUtils.GetLengthS( GeneralUtils.GetScaledNumber(120));
            // Items are the numbers 1 to 120 in order, so AddLevels can take SelectedIndex + 1 as
            // the count of levels to create.
            for(int i=1; i <= 120; i++)
            {
                NumLevelComboBox.Items.Add(i.ToString());
            }

            // Index 4 preselects "5".
            NumLevelComboBox.SelectedIndex = 4;
		}

        /// <summary>
        /// Reloads every boundary from the drawing and mirrors the names into the combo. Selecting
        /// index 0 leaves a valid selection whenever any boundary exists.
        /// </summary>
        private void GetBoundaryInfo()
        {
            _allBoundariesIds.Clear();
            _Boundaries.Clear();
            PropLineCombo.Items.Clear();
            garbeliaAutoAppLoader._garbeliaWrapper.GetAllBoundaries(ref _allBoundariesIds, ref _Boundaries);
            foreach (string sname in _Boundaries)
            {
                PropLineCombo.Items.Add(sname);
            }

            if (PropLineCombo.Items.Count > 0)
                PropLineCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds _levelsdata from the levels the wrapper reports for the whole drawing. It keeps
        /// only those whose boundary id matches the selected boundary.
        /// </summary>
        private void ListLevels()
        {
            int propid = PropLineCombo.SelectedIndex;

            // With no boundary selected, the list is left as it was.
            if (propid < 0)
                return;
            ObjectId propLineId =  _allBoundariesIds[propid];

            _levelsdata.Clear();

            DoubleCollection coll = new DoubleCollection();
            StringCollection sCollection = new StringCollection();
            ObjectIdCollection oCollection = new ObjectIdCollection();
            ObjectIdCollection boundaryCollection = new ObjectIdCollection();

            // The four returned collections are parallel; index i describes one level across all
            // of them.
            garbeliaAutoAppLoader._garbeliaWrapper.GetLevels(ref coll, ref sCollection, ref oCollection, ref boundaryCollection);

            for (int i = 0; i < sCollection.Count; i++)
            {
                if (propLineId == boundaryCollection[i])
                {
                    LINKo7Level lvl = new LINKo7Level();
                    // An entry with an empty name is still added, but only with default field
                    // values.
                    if (sCollection[i].Length > 0)
                    {
                        lvl.Name = sCollection[i];
                        lvl.ElevationS = GeneralUtils.GetLengthS(coll[i]);
                        lvl.Elevation = coll[i];
                        lvl.OID = oCollection[i];
                        lvl.BoundaryID = propLineId;
                    }
                    _levelsdata.Add(lvl);
                }
            }

            // Sorting by elevation makes list order equal to vertical order, which the height loop
            // below and GetUpperLevel depend on.
            _levelsdata = _levelsdata.OrderBy(el => el.Elevation).ToList();
            // Each level's height is the gap to the next level up; for example, elevations 0, 120,
            // 240 give heights 120 and 120. The top level gets no height.
            for (int i=0; i < _levelsdata.Count-1; i++)
            {
                _levelsdata[i].Height = _levelsdata[i+1].Elevation - _levelsdata[i].Elevation;
                _levelsdata[i].ColumnHeightS = GeneralUtils.GetLengthS(_levelsdata[i].Height);
            }

            // The list is a plain List with no change notification, so ItemsSource is cleared and
            // reassigned to make the view re-read it.
            CTLLevelsListView.ItemsSource = null;
            CTLLevelsListView.ItemsSource = _levelsdata;
            NoOfLevels.Text = _levelsdata.Count.ToString();

            if (_levelsdata.Count > 0)
                CTLLevelsListView.SelectedIndex = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetBoundaryInfo();
		}

        /// <summary>
        /// Loads levels from a Levels.xml file. It looks in the active shared folder first, and
        /// otherwise asks the user, starting from the path remembered in the registry. The loaded
        /// levels are only shown in the list; nothing is written to the drawing here.
        /// </summary>
        private void ImportFromRevit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool found = false;
                string sharedfolder = LINKo7PLANTCurrentGlobalVars._savedState.ActiveSharedFolder;
                if (System.IO.Directory.Exists(sharedfolder))
                {
                    sharedfolder += "\\\\Levels.xml";
                    if (System.IO.File.Exists(sharedfolder))
                        found = true;
                }
                if (!found)
                {
                    OpenFileDialog dlg = new OpenFileDialog();
                    string path = "";
                    dlg.Filter = "Level File (*.xml)|*.xml";
                    // The chosen file is saved back to the registry, so the next prompt opens on
                    // it.
                    if (GeneralUtils.ReadFromRegistry("LevelsFile", "Path", ref path))
                        dlg.FileName = path;

                    if (dlg.ShowDialog() == true)
                    {
                        GeneralUtils.WriteToRegistry("LevelsFile", "Path", dlg.FileName);
                        sharedfolder = dlg.FileName;
                    }
                    else
                        return;
                }
                _levelsdata.Clear();
                XmlSerializer serializer = new XmlSerializer(typeof(List<LINKo7Level>));

                FileStream fs = new FileStream(sharedfolder, FileMode.Open);
                XmlReader reader = XmlReader.Create(fs);

                // The deserialized list also replaces the saved-state level list, not just this
                // view.
                LINKo7PLANTCurrentGlobalVars._savedState._Levels = (List<LINKo7Level>)serializer.Deserialize(reader);
                fs.Close();

                if (LINKo7PLANTCurrentGlobalVars._savedState._Levels.Count > 0)
                {
                    foreach (LINKo7Level lvl in LINKo7PLANTCurrentGlobalVars._savedState._Levels)
                    {
                        LINKo7Level lvl1 = new LINKo7Level();
                        // Imported elevations are multiplied by 12 before display and storage; for
                        // example, 10 becomes 120. ColumnHeightS is also filled with that
                        // elevation value.
                        lvl1.ElevationS = GeneralUtils.GetLengthS(lvl.Elevation * 12);
                        lvl1.Name = lvl.Name;
                        lvl1.Elevation = lvl.Elevation * 12;
                        lvl1.ColumnHeightS = GeneralUtils.GetLengthS(lvl.Elevation * 12);
                        _levelsdata.Add(lvl1);
                    }
                    CTLLevelsListView.ItemsSource = null;

                    levelnames.Clear();
                    levelelevs.Clear();
                    foreach (var lvl in _levelsdata)
                    {
                        if (lvl.Name != null)
                        {
                            // A name holding exactly one newline is split. The first part becomes
                            // the shown name and the second part replaces the elevation text. The
                            // original combined name and elevation are recorded in
                            // levelnames/levelelevs.
                            string[] names = lvl.Name.Split('\n');
                            if (names.Length == 2)
                            {
                                levelnames.Add(lvl.Name);
                                levelelevs.Add(lvl.Elevation);

                                lvl.Name = names[0];
                                lvl.ElevationS = names[1];
                            }
                        }
                    }
                    CTLLevelsListView.ItemsSource = _levelsdata;
                    NoOfLevels.Text = _levelsdata.Count.ToString();
                }
            }
            catch (System.Exception ex) { GeneralUtils.DisplayMessage("Error 26: " + ex.Message);
}
        }
        /// <summary>
        /// Delete is enabled for any non-empty selection, while Apply is enabled only when exactly
        /// one level is selected. The first selected level is loaded into the edit fields.
        /// </summary>
        private void LevelsListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DeleteButton.IsEnabled = false;
            Apply.IsEnabled = false;
            if (CTLLevelsListView.SelectedItems.Count == 0)
                return;
            if (CTLLevelsListView.SelectedItems.Count > 1)
            {
                Apply.IsEnabled = false;
                DeleteButton.IsEnabled = true;
            }
            else
            {
                Apply.IsEnabled = true;
                DeleteButton.IsEnabled = true;
            }
            DeleteButton.IsEnabled = true;
            _lvl = (LINKo7Level)CTLLevelsListView.SelectedItems[0];
            if (_lvl != null)
            {
                NewName.Text = _lvl.Name;
                NewElevation.Text = GeneralUtils.GetLengthS(_lvl.Elevation);
            }
        }
        
        /// <summary>
        /// Deletes the selected levels after confirmation. Every row is removed from the list, but
        /// only rows with a drawing ObjectId are passed to DeleteLevels. Rows that came from an
        /// import or from AddLevels have no id and are only dropped from the view.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            List<LINKo7Level> lvls = new List<LINKo7Level>();
            // The selection is copied first because removing items from _levelsdata while
            // enumerating SelectedItems would not be possible.
            foreach (LINKo7Level lvl in CTLLevelsListView.SelectedItems)
            {
                lvls.Add(lvl);
            }
            if (lvls.Count > 0)
            {
                if (GeneralUtils.MessageAsk("Are you sure you want to delete selected levels and all objects that are occupying them:"))
                {
                    ObjectIdCollection cOids = new ObjectIdCollection();
                    garbeliaAutoAppLoader.LockDocument();
                    foreach (LINKo7Level lvl in lvls)
                    {
                        _levelsdata.Remove(lvl);

                        if (lvl.OID != ObjectId.Null)
                            cOids.Add(lvl.OID);
                    }
                    if (cOids.Count > 0)
                    {
                        garbeliaAutoAppLoader._garbeliaWrapper.DeleteLevels(cOids);
                    }
                    garbeliaAutoAppLoader.UnLockDocument(true);

                    CTLLevelsListView.ItemsSource = null;
                    CTLLevelsListView.ItemsSource = _levelsdata;
                    NoOfLevels.Text = _levelsdata.Count.ToString();

                }
            }
            else
                GeneralUtils.DisplayMessage("No levels have been specified");
        }
        /// <summary>
        /// Finds the level directly above lvl by matching ObjectId in _levelsdata, which is sorted
        /// by elevation. It returns false when lvl is the top level or is not found, and leaves
        /// uplvl untouched in that case.
        /// </summary>
        private bool GetUpperLevel(LINKo7Level lvl, ref LINKo7Level uplvl)
        {
            int i = 0;
            foreach (LINKo7Level lvl1 in _levelsdata)
            {
                if (lvl1.OID == lvl.OID && i < _levelsdata.Count - 1)
                {
                    uplvl = _levelsdata[i + 1];
                    return true;
                }
                i++;
            }

            return false;
        }
        
        private void LevelHeight_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Checks the edit fields: the name must be non-blank and must not match any listed level
        /// name (ignoring case), and the elevation text must be non-blank. elev is set only when
        /// the method returns true, after the text is converted by GetLengthD.
        /// </summary>
        private bool ValidLeveldata(ref double elev)
        {
            if (NewName.Text.Trim().Length == 0)
            {
                GeneralUtils.DisplayMessage("Level name cannot be null");
                return false;
            }
            foreach (LINKo7Level lvl in _levelsdata)
            {
                if (NewName.Text.Trim().Equals(lvl.Name, StringComparison.OrdinalIgnoreCase))
                {
                    GeneralUtils.DisplayMessage("Level name already exists");
                    return false;
                }
            }
            if (NewElevation.Text.Trim().Length == 0)
            {
                GeneralUtils.DisplayMessage("Level elevation cannot be null");
                return false;
            }

            double selev = GeneralUtils.GetLengthD(NewElevation.Text);
            elev = selev;
            return true;
        }
        /// <summary>
        /// Creates a single level in the drawing on the selected boundary from the edit fields,
        /// then reloads the list from the drawing.
        /// </summary>
        private void CreateOne_Click(object sender, RoutedEventArgs e)
        {
            double selev = 0;
            if (ValidLeveldata(ref selev))
            {
                int propid = PropLineCombo.SelectedIndex;

                if (propid < 0)
                    return;
                ObjectId propLineId = _allBoundariesIds[propid];

                levelnames.Clear();
                levelelevs.Clear();

                levelnames.Add(NewName.Text);
                levelelevs.Add(selev);

                garbeliaAutoAppLoader.LockDocument();
                garbeliaAutoAppLoader._garbeliaWrapper.CreateLevels(levelnames, levelelevs, propLineId);
                garbeliaAutoAppLoader.UnLockDocument(true);
                ListLevels();

            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checking or unchecking the box selects or clears every row, which in turn fires the
        /// selection handler that enables the buttons.
        /// </summary>
        private void CheckAllLevels_Checked(object sender, RoutedEventArgs e)
        {
            CTLLevelsListView.SelectAll();
        }

        private void CheckAllLevels_Unchecked(object sender, RoutedEventArgs e)
        {
            CTLLevelsListView.UnselectAll();
        }

        private void PropLineCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListLevels();
        }


        /// <summary>
        /// Renames and/or moves the level last picked in the list. The wrapper is given the old
        /// name, the new name, the new elevation and the level's ObjectId, and the list is then
        /// reloaded from the drawing.
        /// </summary>
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            if (_lvl != null)
            {
                double selev = 0;
                if (ValidLeveldata(ref selev))
                {
                    if (GeneralUtils.MessageAsk("Are you sure you want to update level: " + _lvl.Name) == true)
                    {
                        string oldName = _lvl.Name;
                        string newName = NewName.Text;
                        garbeliaAutoAppLoader.LockDocument();
                        garbeliaAutoAppLoader._garbeliaWrapper.UpdateLevel(oldName, newName, selev, _lvl.OID);
                        garbeliaAutoAppLoader.UnLockDocument(true);
                        ListLevels();

                    }

                }
            }
            else
                GeneralUtils.DisplayMessage("No Level has been selected");
        }

        /// <summary>
        /// After confirmation, asks for a value and applies it to each selected level. The level
        /// directly above is moved to the selected level's elevation plus that value; for example,
        /// a selected level at 0 with an entered 120 puts the next level at 120. The top level has
        /// no level above it and is skipped.
        /// </summary>
        private void HeightButton_Click(object sender, RoutedEventArgs e)
        {
            if ((GeneralUtils.MessageAsk("Are you sure you want to update the height of selected levels: ")) == true)
            {
                EditOneField lc = new EditOneField();

                lc.bShowApplyToAll = false;
                lc.DlgTitle = "Level New Height";
                lc.DlgLabel = "Delta Height";
                lc.ModeValue = 2;
                lc.Value = GeneralUtils.GetLengthS(0);
                lc.ShowDialog();
                if (lc.OK == true)
                {
                    double nelev = 0;
                    double delta = lc.DblValue;
                    foreach (LINKo7Level lvl in CTLLevelsListView.SelectedItems)
                    {
                        LINKo7Level uplvl = null;
                        if (GetUpperLevel(lvl, ref uplvl))
                        {
                            nelev = lvl.Elevation + delta;
                            string oldName = uplvl.Name;
                            string newName = uplvl.Name;
                            garbeliaAutoAppLoader.LockDocument();
                            garbeliaAutoAppLoader._garbeliaWrapper.UpdateLevel(oldName, newName, nelev, uplvl.OID);
                            garbeliaAutoAppLoader.UnLockDocument(true);
                            // The in-memory elevation is updated at once, so a later selected
                            // level in the same loop sees the moved value.
                            uplvl.Elevation = nelev;

                        }
                    }
                    ListLevels();
                }
                    
            }
            
        }

        /// <summary>
        /// Only digits, '.', '-', apostrophe and double quote reach the box; any other typed
        /// character is swallowed by setting Handled.
        /// </summary>
        private void LevelHeight_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char c = char.Parse(e.Text);
            if (((c != '.') && (c != '-') && (c != '\'') && (c != '"')) && !char.IsNumber(c))
            {
                e.Handled = true;
                return;
            }

        }

        private void NewElevation_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            char c = char.Parse(e.Text);
            if (((c != '.') && (c != '-') && (c != '\'') && (c != '"')) && !char.IsNumber(c))
            {
                e.Handled = true;
                return;
            }
        }

        private void Insert_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Adds the chosen number of levels above the current top level, spaced by the entered
        /// height, and sends them to the drawing. With no levels, the first new level sits at
        /// elevation 0. For example, a top level at 240, height 120 and 3 levels give 360, 480 and
        /// 600.
        /// </summary>
        private void AddLevels_Click(object sender, RoutedEventArgs e)
        {
            string lvltext = LevelHeight.Text.Trim();
            if (lvltext.Length == 0)
            {
                GeneralUtils.DisplayMessage("Level Height cannot be null");
                return;
            }
            double lvlheight = 0;
            try
            {
                // GetLengthD may throw on text it cannot parse; the message is shown and nothing
                // is created.
                lvlheight = GeneralUtils.GetLengthD(lvltext);
            }
            catch (System.Exception ex)
            {
                GeneralUtils.DisplayMessage(ex.Message);
                return;
            }


            // Zero and negative heights are rejected.
            if (lvlheight > 0)
            {

                int propid = PropLineCombo.SelectedIndex;

                if (propid < 0)
                {
                    GeneralUtils.DisplayMessage("No property line has been found in drawing. Please create property line first");
                    return;
                }
                int nolvl = NumLevelComboBox.SelectedIndex + 1;
                double Firstlevel = 0;
                if (_levelsdata.Count > 0)
                    Firstlevel = _levelsdata[_levelsdata.Count - 1].Elevation + lvlheight;
                for (int i = 0; i < nolvl; i++)
                {
                    LINKo7Level lvl = new LINKo7Level();
                    lvl.Elevation = Firstlevel;
                    // Names use the running list count, so with two existing levels the new ones
                    // are Level-3, Level-4 and so on.
                    lvl.Name = "Level-" + (_levelsdata.Count + 1).ToString();
                    lvl.ElevationS = GeneralUtils.GetLengthS(Firstlevel);
                    lvl.Height = lvlheight;
                    lvl.ColumnHeightS = GeneralUtils.GetLengthS(lvlheight);
                    _levelsdata.Add(lvl);
                    Firstlevel += lvlheight;

                }
                CTLLevelsListView.ItemsSource = null;
                CTLLevelsListView.ItemsSource = _levelsdata;
                NoOfLevels.Text = _levelsdata.Count.ToString();

                ObjectId propLineId = _allBoundariesIds[propid];

                InsertLevels(propLineId);

                return;
            }
            else
            {
                GeneralUtils.DisplayMessage("Level Height is invalid");
            }

        }

        /// <summary>
        /// Collects the name and elevation of every item currently in the list view and passes them
        /// to CreateLevels for the given boundary.
        /// </summary>
        private void InsertLevels(ObjectId bid)
        {
            levelnames.Clear();
            levelelevs.Clear();
            foreach (LINKo7Level level in CTLLevelsListView.Items)
            {
                levelnames.Add(level.Name);
                levelelevs.Add(level.Elevation);
            }
            if (levelnames.Count == 0)
            {
                GeneralUtils.DisplayMessage("No levels have been specified");
                return;
            }
            // The window is closed before the document is locked and the levels are created.
            Close();
            garbeliaAutoAppLoader.LockDocument();
            garbeliaAutoAppLoader._garbeliaWrapper.CreateLevels(levelnames, levelelevs, bid);
            garbeliaAutoAppLoader.UnLockDocument(true);

        }

    }
}
