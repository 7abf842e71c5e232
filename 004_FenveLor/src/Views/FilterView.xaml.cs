/*
 * Builds a filter dialog from exported family instance data, offering a checkbox list of distinct
 * values for each of category, level, line number and material. The constructor fills the four
 * topic lists, all checked, and binds them to the combo boxes. Window_Loaded then unchecks every
 * topic and sets bStart, and only after that does Update pass anything on. Every check-all and
 * per-item checkbox handler ends in Update, which hands the same four lists, as they are, to the
 * application's UpdateModifyFilter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using Autodesk.Revit.DB;
using Models = FenveLor.Models;
using FenveLor.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.DB.Structure;
using FenveLor.ViewModels;
using FenveLor.HelperClasses;


namespace FenveLor.Views
{
    public partial class FilterView : Window
    {
        //조건을 만족하는 리스트(Type, Level, LineNumber, Material별 필터 된 전체 리스트)
        private List<FamilyInstancedata> _AllExportEntities;
        /// <summary>
        /// These four lists are both the combo boxes' ItemsSource and the arguments to
        /// UpdateModifyFilter, so the IsChecked values set here and by the handlers are what the
        /// filter receives.
        /// </summary>
        List<Topic> typesTopic = new List<Topic>();
        List<Topic> lineNumbersTopic = new List<Topic>();
        List<Topic> levelsTopic = new List<Topic>();
        List<Topic> MaterialTopic = new List<Topic>();
        public bool OK;
        /// <summary>
        /// Stays false until Window_Loaded finishes, so Update ignores any call made before then.
        /// </summary>
        private bool bStart = false;


        /// <summary>
        /// AllExportEntities must not be null, because DisplayAllData iterates it straight away.
        /// </summary>
        public FilterView(List<FamilyInstancedata> AllExportEntities)
        {
            InitializeComponent();
            this.Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");

            this.Title = "[PLANTo3 Filter Options]";

            // The reference is kept rather than copied.
            _AllExportEntities = AllExportEntities;

            //Load된 component(Type, Level, LineNumber, Material별 전체 리스트)
            DisplayAllData();
        } //End of FilterView

        private void DisplayAllData()
        {
            //전체 항목을 변수에 저장
            var typeSet = new HashSet<string>();
            var levelSet = new HashSet<string>();
            var lineNumberSet = new HashSet<string>();
            var materialSet = new HashSet<string>();

            // HashSet.Add returns false for a value already seen, so each distinct value gets
            // exactly one topic, in first-seen order; for example, categories Pipe, Valve, Pipe
            // give two topics, Pipe then Valve.
            foreach (FamilyInstancedata item in _AllExportEntities)
            {
                if (typeSet.Add(item.Category))
                {
                    Topic topic = new Topic();
                    topic.Name = item.Category;
                    topic.IsChecked = true;
                    typesTopic.Add(topic);
                }

                if (levelSet.Add(item.Level))
                {
                    Topic topic = new Topic();
                    topic.Name = item.Level;
                    topic.IsChecked = true;
                    levelsTopic.Add(topic);
                }

                // The line number is read through ElementData, so every item needs a non-null
                // ElementData here.
                if (lineNumberSet.Add(item.ElementData.LineNumber))
                {
                    Topic topic = new Topic();
                    topic.Name = item.ElementData.LineNumber;
                    topic.IsChecked = true;
                    lineNumbersTopic.Add(topic);
                }

                if (materialSet.Add(item.Material))
                {
                    Topic topic = new Topic();
                    topic.Name = item.Material;
                    topic.IsChecked = true;
                    MaterialTopic.Add(topic);
                }
            }

            //전체 항목을 리스트에 보여줌

            TypeComboBox.ItemsSource = typesTopic;
            // Each combo box shows the topic list for its own field; the mapping must match the
            // lists passed in Update.
            LevelComboBox.ItemsSource = levelsTopic;
            LineNumberComboBox.ItemsSource = lineNumbersTopic;
            MaterialComboBox.ItemsSource = MaterialTopic;
        } //End of DisplayAllData

        #region - OK | Cancel -
        private void OKButton_Click_1(object sender, RoutedEventArgs e)
        {

        } //End of OKButton_Click_1

        /// <summary>
        /// OK is set to false before closing, so the caller can read it after the dialog returns.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        } //End of Cancel_Click 
        #endregion

        //리스트 모두 선택 해제
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Topics are created checked but cleared here, so the dialog opens with nothing
            // selected.
            foreach (Topic item in typesTopic)
            {
                item.IsChecked = false;
            }

            foreach (Topic item in levelsTopic)
            {
                item.IsChecked = false;
            }

            foreach (Topic item in lineNumbersTopic)
            {
                item.IsChecked = false;
            }

            foreach (Topic item in MaterialTopic)
            {
                item.IsChecked = false;
            }

            // Set only after all four lists are cleared, so the clearing above never reaches the
            // filter.
            bStart = true;
        } //End of Window_Loaded

        #region - Level Filter -
        /// <summary>
        /// Every level topic is changed first, and then Update runs once rather than once per item.
        /// </summary>
        private void LevelCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in levelsTopic)
            {
                item.IsChecked = true;
            }

            Update();
        }
        //리스트의 check is has를 클릭
        private void LevelCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in levelsTopic)
            {
                item.IsChecked = false;
            }

            Update();
        }

        /// <summary>
        /// Per-item handlers change no state themselves; they only resend all four lists to the
        /// filter.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            Update();
        }

        //리스트의 check is has 를 클릭
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Update();
        }

        #endregion

        #region - LineNumber Filter -
        /// <summary>
        /// Same pattern as the level check-all: set every line number topic, then update once.
        /// </summary>
        private void LineNumberCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in lineNumbersTopic)
            {
                item.IsChecked = true;
            }

            Update();
        }

        private void LineNumberCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in lineNumbersTopic)
            {
                item.IsChecked = false;
            }

            Update();
        }
        #endregion

        #region - Material -

        /// <summary>
        /// Same pattern for materials; the topics' IsChecked values are what the filter reads.
        /// </summary>
        private void MaterialCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in MaterialTopic)
            {
                item.IsChecked = true;
            }

            Update();
        }

        private void MaterialCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in MaterialTopic)
            {
                item.IsChecked = false;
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
        #endregion

        #region - Checkall -
        /// <summary>
        /// Same pattern for types (categories), driving typesTopic.
        /// </summary>
        private void TypeCheckAll_Checked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in typesTopic)
            {
                item.IsChecked = true;
            }

            Update();
        }

        private void TypeCheckAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (Topic item in typesTopic)
            {
                item.IsChecked = false;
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
        #endregion

        private void Update()
        {
            // Returns without filtering until Window_Loaded has set bStart, so changes during
            // construction or initial clearing are ignored.
            if (!bStart) return;

            //필터 조건에 따른 결과
            PLANTo3Application.Instance.UpdateModifyFilter(typesTopic, levelsTopic, lineNumbersTopic, MaterialTopic);
        }
    } //End of class
} //End of namespace
