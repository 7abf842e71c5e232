/*
 * Shows the translation table so local texts can be edited in bulk. The list is filled from the
 * shared LINKo7PLANTGV.LanguageItems. Picking a row loads its local text as the search text, and
 * Replace rewrites every row whose whole local text matches it. Because the rows are the same
 * LanguageItem objects as the shared list, edits reach that list at once. Save, or closing with
 * pending edits, writes it out.
 */
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenveLor.Views
{
    public partial class UpdateLanguageView : Window
    {
        /// <summary>
        /// Bound to the grid; it holds references to the shared items, not copies.
        /// </summary>
        private ObservableCollection<LanguageItem> LanguageLocals = new ObservableCollection<LanguageItem>();
        /// <summary>
        /// Set by a replacement and cleared by Save; while it is set, the Close button refuses to
        /// close and Window_Closing saves.
        /// </summary>
        private bool _bModified;
        private string _Selectedtext = "";
        private LanguageItem _itm = new LanguageItem();
        /// <summary>
        /// True only after Save, which lets the caller tell a saved session from a plain close.
        /// </summary>
        public bool bOK = false;
        public UpdateLanguageView()
        {
            InitializeComponent();
            DataContext = LanguageLocals;
            Icon = LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = LINKo7PLANTGV.Translate("Update Local Language File");
            Replacegrp.Header = LINKo7PLANTGV.Translate("Update Translated Sentence");
            ExtTr.Header = LINKo7PLANTGV.Translate("Existing Translation");
            NewTr.Header = LINKo7PLANTGV.Translate("New Translation");
            OK.Content = LINKo7PLANTGV.Translate("Close");
            English1.Header = LINKo7PLANTGV.Translate("English");
            Local1.Header = LINKo7PLANTGV.Translate("Local");
            Serial1.Header = LINKo7PLANTGV.Translate("Number");
            savebutton.Content = LINKo7PLANTGV.Translate("Save");
            ReplaceWord.Content = LINKo7PLANTGV.Translate("Replace With >>");
            ListItemsFilter("");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_bModified)
            {
                GeneralUtils.DisplayMessage("You have made changes.Please save the changes first.");
                return;
            }
            Close();
        }

        private void Updatebutton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ListItemsFilter(string s)
        {
            LanguageLocals.Clear();
            foreach (LanguageItem itm in LINKo7PLANTGV.LanguageItems)
            {
                // An empty filter keeps every item; otherwise the match is a case-sensitive
                // substring of the local text.
                if (itm.Local.Contains(s) || s.Length == 0)
                {
                    LanguageLocals.Add(itm);
                }
            }

            LocalList.ItemsSource = LanguageLocals;
        }

        private void LocalList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0) return;
            _itm = e.AddedItems[0] as LanguageItem;
            // The selected item's local text becomes the search text for ReplaceWord_Click.
            ReplaceLocalFilter.Text = _Selectedtext = _itm.Local;
        }

        private void Savebutton_Click(object sender, RoutedEventArgs e)
        {
            // The shared list is rebuilt from the displayed items before saving, so it ends up
            // holding just what the grid shows.
            LINKo7PLANTGV.LanguageItems = new List<LanguageItem>();
            foreach (LanguageItem itm in LanguageLocals)
            {
                LINKo7PLANTGV.LanguageItems.Add(itm);
            }
            LINKo7PLANTGV.SaveLanguage();
            _bModified = false;
            bOK = true;
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_bModified)
            {
                LINKo7PLANTGV.SaveLanguage();
            }
        }

        private void ReplaceWord_Click(object sender, RoutedEventArgs e)
        {
            // Both the search text and each item's local text are upper-cased, so matching ignores
            // case but the whole text has to match. Searching " hello " hits an item whose text is
            // "Hello" but not "Hello world", and that item's text becomes the new translation,
            // trimmed but with its case as typed.
            string sReplacedLocal = ReplaceLocalFilter.Text.ToUpper().Trim();
            if (sReplacedLocal.Length == 0)
            {
                GeneralUtils.DisplayMessage("Replacing word cannot be null");
                return;
            }
            string sReplacingLocal = ReplaceLocalFilter_Original.Text.Trim();
            if (sReplacingLocal.Length == 0)
            {
                GeneralUtils.DisplayMessage("Replaced word cannot be null");
                return;
            }
            int iCount = 0;
            foreach (LanguageItem itm in LanguageLocals)
            {
                if (itm.Local.ToUpper().Equals(sReplacedLocal))
                {
                    itm.Local = sReplacingLocal;
                    _bModified = true;
                    iCount++;
                }
            }
            LocalList.ItemsSource = LanguageLocals;
            GeneralUtils.DisplayMessage("Word replacement was successful");
        }
    }
}
