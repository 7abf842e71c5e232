/*
 * Lets the user choose a localized language for the program's user interface. The constructor
 * translates the window's own captions and loads the language list into the static state on
 * LINKo7PLANTGV. When a language key is stored in the registry, the list comes from a
 * comma-separated file under the roaming AppData folder; otherwise it comes from
 * LINKo7PLANTGV.GetLanguages. The combo box is filled in the same order as that list. Choosing a
 * language stores its symbol and combo index in the registry and rewrites the language list file,
 * while choosing English removes the registry entry instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using FenveLor.HelperClasses;
using FenveLor.Models;
using Application = System.Windows.Application;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for LanguageView.xaml
    /// </summary>
    public partial class LanguageView : Window
    {
        public LanguageView()
        {
            InitializeComponent();
            Title = LINKo7PLANTGV.Translate("Local Languages");
            Icon = (ImageSource)LINKo7PLANTGV.GetEmbeddedImage("FenveLor.Image.l7.png");
            SelectLanguage.Text = LINKo7PLANTGV.Translate("Available Languages");

            Cancel.Content = LINKo7PLANTGV.Translate("Cancel");
            OK.Content = LINKo7PLANTGV.Translate("Select Language");
            Update.Content = LINKo7PLANTGV.Translate("Update Local Language");

            string language = "";
            // Translation is switched off and the list emptied before loading, so entries from an
            // earlier load never mix in; translation is turned back on only when a language key is
            // found.
            LINKo7PLANTGV.bTranslate = false;
            LINKo7PLANTGV._languages.Clear();
            if (GeneralUtils.ReadFromRegistry("Language", "Key", ref language))
            {
                LINKo7PLANTGV.bTranslate = true;
                LINKo7PLANTGV._translation.Symbol = language;
                // _LanguageFile is joined by plain concatenation, not Path.Combine, so the file
                // only lands inside that folder if the name begins with a path separator.
                string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor") + LINKo7PLANTGV._LanguageFile;
                if (File.Exists(file))
                {
                    string[] lines = File.ReadAllLines(file);
                    foreach (string line in lines)
                    {
                        string[] data = line.Split(',');
                        // Only lines with exactly three comma-separated fields (symbol, name,
                        // native name) are kept; for example "fr,French,Français" is added, while
                        // a blank line or a line with four fields is skipped.
                        if (data.Length.Equals(3))
                        {
                            Translation lang = new Translation();
                            lang.Symbol = data[0].Trim();
                            lang.name = data[1].Trim();
                            lang.nativeName = data[2].Trim();
                            LINKo7PLANTGV._languages.Add(lang);
                        }
                    }
                }
                else
                {
                    LINKo7PLANTGV._languages = LINKo7PLANTGV.GetLanguages();
                }
            }
            else
            {
                LINKo7PLANTGV._languages = LINKo7PLANTGV.GetLanguages();
            }

            // Items are added in list order, so a combo index is also an index into _languages,
            // which OKButton_Click relies on.
            foreach (Translation translation in LINKo7PLANTGV._languages)
            {
                ComboLang.Items.Add(translation.name + " [ " + translation.nativeName + " ]");
            }

            // Check if we had previous index selection
            string index = "";
            // The saved index is reapplied as it stands, so it only selects the same language if
            // the list has the same order as when the index was written.
            if (GeneralUtils.ReadFromRegistry("Language", "Index", ref index))
            {
                int iIndex = Convert.ToInt32(index);
                ComboLang.SelectedIndex = iIndex;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = ComboLang.SelectedIndex;
                // With no selection (-1) the button does nothing and the window stays open.
                if (index < 0) return;
                string currentLanguage = "";
                GeneralUtils.ReadFromRegistry("Language", "Key", ref currentLanguage);
                Translation translation = LINKo7PLANTGV._languages[index];
                // Selecting English deletes the registry entry, so the next time this window opens
                // it loads the list from GetLanguages and leaves translation off.
                if (translation.Symbol.Equals("en"))
                {
                    GeneralUtils.DeleteRegistry("Language");
                    Close();
                    return;
                }

                // Reselecting the active language closes without touching the registry or the
                // file.
                if (LINKo7PLANTGV._translation.Symbol.Equals(translation.Symbol))
                {
                    Close();
                    return;
                }
                string localAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CyleNor");
                if (!Directory.Exists(localAppData))
                {
                    Directory.CreateDirectory(localAppData);
                }

                string langFile = localAppData + LINKo7PLANTGV._LanguageFile;
                LINKo7PLANTGV._translation = translation;
                LINKo7PLANTGV.LanguageItems.Clear();
                // The whole entry is deleted before writing, so only the new Key and Index values
                // remain under it.
                GeneralUtils.DeleteRegistry("Language");
                GeneralUtils.WriteToRegistry("Language", "Key", LINKo7PLANTGV._translation.Symbol);

                GeneralUtils.WriteToRegistry("Language", "Index", index.ToString());

                LINKo7PLANTGV._sky = LINKo7PLANTGV._translation.Symbol; // This should not be changed to read from registry
                // Delete any LanguageUpdate.txt file
                string langUpdate = localAppData + LINKo7PLANTGV._LanguageFileUpdate;
                // This removes the update file left over from the previous language.
                if (File.Exists(langUpdate))
                    File.Delete(langUpdate);

                // Translation is enabled before the messages below are built, so Translate is
                // called with translation on.
                LINKo7PLANTGV.bTranslate = true;
                HashSet<string> hashLangSet = new HashSet<string>();

                string message = LINKo7PLANTGV.Translate("Localized language has been set and will fully take effect the next time you run the program which may take longer time to start.");
                string message1 = LINKo7PLANTGV.Translate("You can modify the translations at any time and distribute the language file to all users.");
                string message2 = LINKo7PLANTGV.Translate("This language file can be found at % AppData %\\CyleNor and has the name: LanguageUpdate.txt");
                string message3 =  LINKo7PLANTGV.Translate("Use <Update Local Language> button to modify the language file generated by this application");
                MessageView mv = new MessageView(message + " " + message1 + " " + message2 + " " + message3) {btranslate = true };
                mv.ShowDialog();
                // Lines go into a HashSet, so identical entries are written only once.
                foreach (Translation lang in LINKo7PLANTGV._languages)
                {
                    // Auto save the language list to the AppData folder else user have to do it
                    string newLine = lang.Symbol + "," + lang.name + "," + lang.nativeName;
                    hashLangSet.Add(newLine);
                }
                // Write to App Data folder
                File.WriteAllLines(langFile, hashLangSet);

                Close(); // Close the LocalLanguage View
            }
            catch { Close(); }
        }

        /// <summary>
        /// Opens the update dialog modally and closes this window only if that dialog sets bOK.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UpdateLanguageView ULV = new UpdateLanguageView();
            ULV.ShowDialog();
            if (ULV.bOK)
                Close();
        }

        private void ComboLang_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection leaves both buttons unchanged; Update is enabled only when a
            // language key is already stored in the registry.
            if (ComboLang.SelectedIndex == -1) return;
            OK.IsEnabled = true;
            string currentLanguage = "";
            if (GeneralUtils.ReadFromRegistry("Language", "Key", ref currentLanguage))
            {
                Update.IsEnabled = true;
            }

        }
    }
}
