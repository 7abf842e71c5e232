/*
 * Lets the user choose one type name and returns it through LINKo7GV._SymbolName. The caller sets
 * OnlyList and ShowAllCheck before showing the window, and Window_Loaded picks one of three
 * sources. With OnlyList, it lists pipe types from LINKo7GV.Doc. For structural types, it lists
 * names from GeneralUtils.GetFamilyType. Otherwise, it opens the family at LINKo7GV._SymbolPath
 * and lists its types. typenames keeps the full list so the search box can refilter it.
 */
using FenveLor.HelperClasses;
using FenveLor.Models;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenveLor.Views
{
    /// <summary>
    ///     Interaction logic for PickTypeView.xaml
    /// </summary>
    public partial class PickTypeView : Window
    {
        /// <summary>
        /// Unfiltered names; ApplyFilter rebuilds the list box from this rather than from the
        /// current items.
        /// </summary>
        private readonly List<string> typenames = new List<string>();
        /// <summary>
        /// Pipe-type mode: hides AddToAll and makes selection fill thisType.
        /// </summary>
        public bool OnlyList = false;
        public bool bApplyToAll;
        private Document doc = null;
        public bool OK;

        private List<PipeType> PipeTypes;
        public bool ShowAllCheck = true;
        /// <summary>
        /// Pipe type matching the current selection in OnlyList mode; null until one is chosen.
        /// </summary>
        public PipeType thisType = null;

        public PickTypeView()
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3] Select Family Type";
        }

        /// <summary>
        /// Any exception while loading ends the load silently, so the list can be partial or empty.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (OnlyList)
                {
                    AddToAll.Visibility = Visibility.Hidden;


                    FilteredElementCollector pipetypes = new FilteredElementCollector(LINKo7GV.Doc)
                        .OfCategory(BuiltInCategory.OST_PipeCurves).OfClass(typeof(ElementType));

                    var x0 = new List<PipeType>();
                    // The as cast gives null for any element that is not a PipeType, and Distinct
                    // drops repeated references.
                    foreach (var t in pipetypes) x0.Add(t as PipeType);
                    PipeTypes = x0.Distinct().ToList();
                    foreach (PipeType fm in PipeTypes)
                    {
                        TypeListBox.Items.Add(fm.Name);
                        typenames.Add(fm.Name);
                    }

                    Title = "[PLANTo3] Select Pipe Type";
                }
                else
                {
                    if (!ShowAllCheck)
                        AddToAll.Visibility = Visibility.Hidden;

                    if (LINKo7GV._bStructuralType)
                    {
                        List<string> sPassParameter = new List<string>();

                        var x = new List<string>();
                        typenames.Clear();

                        var familyTypes = new List<FamilyType>();
                        Family family = null;
                        var sult = "";
                        var bSket = false;
                        var FamParaCollAll = new List<FamilyParametrs>();
                        var FamParaColl = new List<string>();
                        // GetFamilyType fills its ref arguments; names in x are preferred, and
                        // familyTypes is used only when x is empty.
                        GeneralUtils.GetFamilyType(ref family, LINKo7GV._SymbolPath, ref familyTypes, ref x,
                            ref sult, ref FamParaColl, ref sPassParameter, ref bSket, ref FamParaCollAll);
                        if (x.Count > 0)
                        {
                            foreach (var v in x)
                            {
                                TypeListBox.Items.Add(v);
                                typenames.Add(v);
                            }
                        }
                        else if (familyTypes.Count > 0)
                        {
                            foreach (FamilyType t in familyTypes)
                            {
                                TypeListBox.Items.Add(t.Name);
                                typenames.Add(t.Name);
                            }
                        }

                        if (TypeListBox.Items.Count > 0)
                            TypeListBox.SelectedIndex = 0;

                        // Returning here skips opening the family file below.
                        return;
                    }


                    // The flag is set only while the family file is being opened and is cleared
                    // afterwards.
                    LINKo7GV.OpenFromLibrary = true;
                    doc = LINKo7CurrentGlobalVars.m_UIApplication.Application.OpenDocumentFile(
                        LINKo7GV._SymbolPath);
                    if (doc != null)
                        foreach (FamilyType t in doc.FamilyManager.Types)
                            if (t.Name.Trim().Length > 0)
                            {
                                TypeListBox.Items.Add(t.Name);
                                typenames.Add(t.Name);
                            }

                    LINKo7GV.OpenFromLibrary = false;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void TypeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = TypeListBox.SelectedIndex;
            if (index == -1) return;
            if (OnlyList)
            {
                var selectedName = TypeListBox.SelectedItem.ToString();
                // First pipe type with the selected name, or null if none matches.
                thisType = PipeTypes.Find(t => t.Name == selectedName);
            }
        }

        private void OK1_Click(object sender, RoutedEventArgs e)
        {
            var index = TypeListBox.SelectedIndex;
            // Index -1 means nothing is selected. The name is taken from the selected item itself,
            // so a filtered list still yields the right type.
            if (index < 0 || typenames.Count <= index)
            {
                GeneralUtils.DisplayMessage("No type has been selected");
                return;
            }

            LINKo7GV._SymbolName = TypeListBox.SelectedItem.ToString();

            bApplyToAll = false;
            if (AddToAll.IsChecked == true) bApplyToAll = true;

            OK = true;
            Close();
        }

        private void Cancel1_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }

        private void AddNew_Click(object sender, RoutedEventArgs e)
        {
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Expects upper-cased text and matches it as a substring of each upper-cased name. For
        /// example, "PV" keeps "Pipe - PVC", and an empty string keeps every name. Clearing the
        /// items also clears the selection.
        /// </summary>
        private void ApplyFilter(string sName)
        {
            try
            {
                TypeListBox.Items.Clear();
                foreach (var s in typenames)
                    if (sName.Length == 0)
                        TypeListBox.Items.Add(s);
                    else if (s.ToUpper().Contains(sName))
                        TypeListBox.Items.Add(s);
            }
            catch (Exception ex)
            {
            }
        }

        private void SearchTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Upper-casing here is what makes the match in ApplyFilter case-insensitive.
                var s = SearchTextBox.Text.ToUpper();
                ApplyFilter(s);
            }
            catch (Exception ex)
            {
            }
        }

        private void AddToAll_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
