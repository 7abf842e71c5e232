/*
 * A WPF dialog lets the user pick one type name from a list. Window_Loaded fills the list from one
 * of three sources, chosen by flags set before the window is shown. With OnlyList it lists the
 * pipe types of LINKo7GV.Doc and keeps the PipeType objects so a selection can set thisType. With
 * LINKo7GV._bStructuralType it lists names from GeneralUtils.GetFamilyType for
 * LINKo7GV._SymbolPath. Otherwise it opens that path through the Revit application and lists its
 * family types. Every name is also kept in typenames, the unfiltered list that the search box
 * filters into TypeListBox. OK stores the chosen name in LINKo7GV._SymbolName, records the
 * apply-to-all choice and closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls;
using System.Windows.Input;
using Document = Autodesk.Revit.DB.Document;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for PickTypeView.xaml
    /// </summary>
    public partial class PickTypeView : Window
    {
        public bool OK = false;
        /// <summary>
        /// Set from the AddToAll check box when OK is pressed.
        /// </summary>
        public bool bApplyToAll = false;
        /// <summary>
        /// When false, the AddToAll check box is hidden.
        /// </summary>
        public bool ShowAllCheck = true;
        /// <summary>
        /// Switches the dialog to listing pipe types of LINKo7GV.Doc; it must be set before the
        /// window loads.
        /// </summary>
        public bool OnlyList = false;
        /// <summary>
        /// Unfiltered list of every name loaded; ApplyFilter rebuilds the visible list from it.
        /// </summary>
        List<string> typenames = new List<string>();
        Document doc;
        List<PipeType> PipeTypes;
        /// <summary>
        /// Set only in OnlyList mode, to the pipe type whose name is selected.
        /// </summary>
        public PipeType thisType;
        public PickTypeView()
        {
            InitializeComponent();
            this.Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[PLANTo3] Select Family Type";
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OnlyList)
                {
                    AddToAll.Visibility = Visibility.Collapsed;
                    FilteredElementCollector PipeTypeCollector = new FilteredElementCollector(LINKo7GV.Doc);
                    // The category plus the ElementType class narrows the collector to pipe types.
                    PipeTypeCollector.OfCategory(BuiltInCategory.OST_PipeCurves);
                    PipeTypeCollector.OfClass(typeof(ElementType));
                    List<PipeType> pType = new List<PipeType>();
                    foreach (ElementType pipeType in PipeTypeCollector)
                    {
                        pType.Add(pipeType as PipeType);
                    }
                    // Distinct drops repeated references, so each type is listed once.
                    PipeTypes = pType.Distinct().ToList();

                    foreach (var type in PipeTypes)
                    {
                        TypeListBox.Items.Add(type.Name);
                        typenames.Add(type.Name);
                    }
                    this.Title = "[PLANTo3] Select Pipe Type";
                    // Pipe-type mode ends here and skips the family-based sources below.
                    return;
                }
                else if (ShowAllCheck == false)
                {
                    AddToAll.Visibility = Visibility.Collapsed;
                }
                if (LINKo7GV._bStructuralType)
                {
                    List<string> paramnames = new List<string>();
                    List<string> twxParameters = new List<string>();
                    typenames.Clear();
                    List<FamilyType> familytypes = new List<FamilyType>();
                    Family family = null;
                    string material = "";
                    bool bUnits = false;
                    List<FamilyParametrs> _params = new List<FamilyParametrs>();
                    List<string> sparams = new List<string>();

                    GeneralUtils.GetFamilyType(ref family, LINKo7GV._SymbolPath, ref familytypes, ref twxParameters, ref material, ref sparams, ref paramnames, ref bUnits, ref _params);
                    // Names from twxParameters take priority; family type names are used only when
                    // twxParameters is empty, so the two sources are never mixed.
                    if (twxParameters.Count > 0)
                    {
                        foreach (string tName in twxParameters)
                        {
                            TypeListBox.Items.Add(tName);
                            typenames.Add(tName);
                        }
                    }
                    else if (familytypes.Count > 0)
                    {
                        foreach (var type in familytypes)
                        {
                            TypeListBox.Items.Add(type.Name);
                            typenames.Add(type.Name);
                        }
                    }
                    if (TypeListBox.Items.Count > 0)
                    {
                        // Only this branch selects the first entry automatically.
                        TypeListBox.SelectedIndex = 0;
                    }
                    return;
                }
                else
                {
                    // This flag is set just for the duration of the OpenDocumentFile call.
                    LINKo7GV.OpenFromLibrary = true;
                    doc = LINKo7CurrentGlobalVars.m_UIApplication.Application.OpenDocumentFile(LINKo7GV._SymbolPath);
                    if (doc != null)
                    {
                        foreach (FamilyType type in doc.FamilyManager.Types)
                        {
                            // Types with blank names are skipped, as in the other family listings.
                            if (type.Name.Trim().Length > 0)
                            {
                                TypeListBox.Items.Add(type.Name);
                                typenames.Add(type.Name);
                            }
                        }
                    }
                    LINKo7GV.OpenFromLibrary = false;
                }
            }
            catch (Exception e1)
            {
                // Any exception ends loading, leaving whatever names were already added.
                return;
            }
        }
        private void TypeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 when ApplyFilter clears the list, so thisType then keeps its
            // previous value.
            int iSelected = TypeListBox.SelectedIndex;
            if (iSelected == -1)
            {
                return;
            }
            if (OnlyList)
            {
                // Looked up by the displayed name, since a filtered list no longer lines up with
                // PipeTypes.
                thisType = PipeTypes.Find(t => t.Name == TypeListBox.SelectedItem.ToString());
            }
        }

        private void OK1_Click(object sender, RoutedEventArgs e)
        {
            int iSelected = TypeListBox.SelectedIndex;
            // The visible list is a filtered subset of typenames, so an index beyond typenames
            // cannot belong to a real entry.
            if (iSelected < 0 || typenames.Count <= iSelected)
            {
                GeneralUtils.DisplayMessage("No type has been selected");
                return;
            }
            // The displayed text itself is stored as the chosen name, so it stays correct even
            // while a filter is active.
            LINKo7GV._SymbolName = TypeListBox.SelectedItem.ToString();
            bApplyToAll = false;
            // IsChecked is nullable; comparing with true treats the undetermined state as
            // unchecked.
            if (AddToAll.IsChecked == true)
            {
                bApplyToAll = true;
            }
            OK = true;
            this.Close();
        }

        private void Cancel1_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        private void AddNew_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void ApplyFilter(string sName)
        {
            try
            {
                // Rebuilt from typenames each time, so clearing the search text brings back every
                // name.
                TypeListBox.Items.Clear();
                foreach (string tName in typenames)
                {
                    if (sName.Length == 0)
                    {
                        TypeListBox.Items.Add(tName);
                    }
                    else
                    {
                        // The caller upper-cases sName and each name is upper-cased here, so
                        // matching ignores case: typing "pvc" becomes "PVC", which matches "Pvc
                        // Sch 40".
                        if (tName.ToUpper().Contains(sName))
                        {
                            TypeListBox.Items.Add(tName);
                        }
                    }
                }
            }
            catch (Exception e1)
            {
            }
        }
        private void SearchTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Upper-cased here because ApplyFilter compares against upper-cased names.
                string textBoxData = SearchTextBox.Text.ToUpper();
                ApplyFilter(textBoxData);
            }
            catch (Exception e1)
            {
            }
        }

        private void AddToAll_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
