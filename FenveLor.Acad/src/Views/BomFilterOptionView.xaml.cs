/*
 * Lets the user tick which BOM topics to include and saves the choice to a per-user settings file.
 * On load it sorts the shared LINKo7PLANTGV.Topics list by name and binds it to the list box. On
 * OK it writes one "Name=1" or "Name=0" line per topic, clears the shared list and closes with OK
 * set to true. Cancel closes with OK false.
 */
using FenveLor.HelperClasses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for BomFilterOptionView.xaml
    /// </summary>
    public partial class BomFilterOptionView : System.Windows.Window
    {
        /// <summary>
        /// Read by the caller after the window closes. It is true only when the options were saved.
        /// </summary>
        public bool OK = false;

        HashSet<string> _allkeys = new HashSet<string>();

        /// <summary>
        /// Class constructor
        /// </summary>
        public BomFilterOptionView(HashSet<string> allkeys)
        {
            InitializeComponent();
            this.Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            _allkeys = allkeys;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs before the shared Topics list is read, sorted and bound below.
            GeneralUtils.GetBOMTotalsOptions();
            // Cleared first so the list box rebinds to the newly sorted list assigned next.
            this.OptionListBox.ItemsSource = null;
            LINKo7PLANTGV.Topics = LINKo7PLANTGV.Topics.OrderBy(x => x.Name).ToList();
            this.OptionListBox.ItemsSource = LINKo7PLANTGV.Topics;
        }

        private void OKButton1_Click(object sender, RoutedEventArgs e)
        {
            string filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"CyleNor\PLANTo3\BomFilterOptions.P3PO");

            // Holds one line per topic, checked or not, so every slot is filled. For example,
            // topics A (checked) and B (unchecked) give "A=1" and "B=0".
            string[] data = new string[LINKo7PLANTGV.Topics.Count];
            int count = 0;
            int c = 0;
            foreach (Topic t in LINKo7PLANTGV.Topics)
            {
                if (t.IsChecked)
                {
                    c = c + 1;
                }

                string name = t.Name + "=" + (t.IsChecked ? "1" : "0");
                data[count] = name;
                count++;
            }

            // Zero ticked topics blocks the save: no file is written, the window stays open and OK
            // remains false.
            if (c == 0)
            {
                GeneralUtils.DisplayMessage("At least one item must be checked!");
                return;
            }

            // WriteAllLines replaces any existing file with the full list, in sorted name order.
            System.IO.File.WriteAllLines(filePath, data);
            LINKo7PLANTGV.Topics.Clear();

            this.OK = true;
            this.Close();
        }

        private void CancelButton1_Click(object sender, RoutedEventArgs e)
        {
            this.OK = false;
            this.Close();
        }
    }
}
