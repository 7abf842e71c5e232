/*
 * Shows a window of four checkbox lists (category, level, line number and material) built from the
 * export entities, with one Topic per distinct value. The constructor fills the lists with every
 * entry checked, then Window_Loaded unchecks them all and sets bStart. Only after that does Update
 * forward changes. Each check-all handler sets its whole list and calls Update once, and the
 * single-item handlers just call Update. Update hands all four lists to
 * PLANTo3Application.Instance.UpdateModifyFilter.
 */
using Autodesk.Revit.UI;
using FenveLor.HelperClasses;
using FenveLor.Models;
using FenveLor.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for FilterView.xaml
    /// </summary>
    public partial class FilterView : Window
    {

        /// <summary>
        /// The caller's list itself is stored, not a copy; DisplayAllData reads its distinct values
        /// from it.
        /// </summary>
        List<FamilyInstancedata> _AllExportEntities;
        /// <summary>
        /// These four lists are the ItemsSource of the combo boxes, so handlers that change
        /// IsChecked here act on the same Topic objects the boxes show.
        /// </summary>
        List<Topic> typesTopic = new List<Topic>();
        List<Topic> lineNumbersTopic = new List<Topic>();
        List<Topic> levelsTopic = new List<Topic>();
        List<Topic> MaterialTopic = new List<Topic>();
        /// <summary>
        /// Only Cancel_Click assigns this, setting it to false before closing.
        /// </summary>
        public bool OK;
        /// <summary>
        /// Stays false until Window_Loaded finishes, so Update ignores any checkbox events raised
        /// while the lists are still being set up.
        /// </summary>
        bool bStart;
      

        public FilterView( List<FamilyInstancedata> AllExportEntities)
        {
            InitializeComponent();
            this.Icon = HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3 Filter Options]";
            _AllExportEntities = AllExportEntities;
            DisplayAllData();
        }

        private void DisplayAllData()
        {            
            // HashSet.Add returns true only the first time a value is seen, so each distinct value
            // yields one Topic in first-seen order; categories Pipe, Duct, Pipe give two topics,
            // Pipe then Duct.
            HashSet<string> categories = new HashSet<string>();
            HashSet<string> levels = new HashSet<string>();
            HashSet<string> lineNumbers = new HashSet<string>();
            HashSet<string> Materials = new HashSet<string>();

            foreach (var entity in _AllExportEntities)
            {
                if (categories.Add(entity.Category))
                {
                    Topic topic = new Topic();
                    topic.Name = entity.Category;
                    // Entries start checked here, but Window_Loaded clears them before the user
                    // can interact.
                    topic.IsChecked= true;
                    typesTopic.Add(topic);                    
                }
                if (levels.Add(entity.Level))
                {
                    Topic topic = new Topic();
                    topic.Name = entity.Level;
                    topic.IsChecked = true;
                    levelsTopic.Add(topic);   
                }
                if (lineNumbers.Add(entity.ElementData.LineNumber))
                {
                    Topic topic = new Topic();
                    topic.Name = entity.ElementData.LineNumber;
                    topic.IsChecked = true;
                    lineNumbersTopic.Add(topic);
                }
                if (Materials.Add(entity.Material))
                {
                    Topic topic = new Topic();
                    topic.Name = entity.Material;
                    topic.IsChecked = true;
                    MaterialTopic.Add(topic);
                }

            }

            // Binding is done after the loop so each box receives its complete list.
            TypeComboBox.ItemsSource = typesTopic;
            LevelComboBox.ItemsSource = levelsTopic;
            LineNumberComboBox.ItemsSource = lineNumbersTopic;
            MaterialComboBox.ItemsSource =MaterialTopic;
        }

        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        /// <summary>
        /// Clears every entry in all four lists while bStart is still false, so none of these
        /// changes reach UpdateModifyFilter; the user starts with nothing selected.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in typesTopic)
            {
                topic.IsChecked = false;
            }
            foreach (Topic topic in levelsTopic)
            {
                topic.IsChecked = false;
            }
            foreach (Topic topic in lineNumbersTopic)
            {
                topic.IsChecked = false;
            }
            foreach (Topic topic in MaterialTopic)
            {
                topic.IsChecked = false;
            }           
            // Set last, after the clearing loops; from here on every Update call is forwarded.
            bStart = true;
        }

        /// <summary>
        /// Sets every level entry first and then calls Update once, so the filter is rebuilt a
        /// single time rather than once per entry.
        /// </summary>
        private void LevelCheckAll_Checked(object sender, RoutedEventArgs e)
        {
              foreach (Topic topic in levelsTopic)
                {
                    topic.IsChecked = true;
                }
             Update();
        }

        private void LevelCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in levelsTopic)
            {
                topic.IsChecked = false;
            }
            Update();
        }

        /// <summary>
        /// These per-item handlers do no work of their own; the bound Topic already holds the new
        /// IsChecked state when Update reads it.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void LineNumberCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in lineNumbersTopic)
            {
                topic.IsChecked = true;
            }
            Update();
        }

        private void LineNumberCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in lineNumbersTopic)
            {
                topic.IsChecked = false;
            }
            Update();
        }

        private void MaterialCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in MaterialTopic)
            {
                topic.IsChecked = true;
            }
            Update();
        }

        private void MaterialCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in MaterialTopic)
            {
                topic.IsChecked = false;
            }
            Update();
        }

        private void CheckBox_Checked_1(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void TypeCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in typesTopic)
            {
                topic.IsChecked = true;
            }
          Update();
        }

        private void TypeCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic topic in typesTopic)
            {
                topic.IsChecked = false;
            }
            Update();
        }
        private void CheckBox_Checked_2(object sender, RoutedEventArgs e)
        {
            Update();
        }

        private void CheckBox_Unchecked_2(object sender, RoutedEventArgs e)
        {
            Update();
        }
        /// <summary>
        /// Each call forwards all four lists, changed or not, so the receiver always sees the
        /// complete current selection.
        /// </summary>
        private void Update()
        {
            if (!bStart)
            {
                return;
            }

            // The lists are passed by reference, so the receiver reads IsChecked directly from the
            // same Topic objects the combo boxes are bound to.
            PLANTo3Application.Instance.UpdateModifyFilter(typesTopic, levelsTopic, lineNumbersTopic,MaterialTopic);
        }
    }
}
