/*
 * Collects the details for a report's title block (title, project, the people involved, revision,
 * date, a quotation-or-purchase choice and two logo images) and saves them between sessions
 * through GeneralUtils' "Settings" read and write calls. When the window loads, each saved value
 * is read back and put into both its input control and the matching public field. The OK handler
 * copies the boxes into the public fields, saves them, sets OK and closes, so a caller should read
 * the fields only after the window closes with OK true. A logo path is saved as soon as a file is
 * picked, whether the window later ends with OK or Cancel.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System.IO;
using FenveLor.HelperClasses;

namespace FenveLor.Views
{
    public partial class ReportTitleView : Window
    {
        /// <summary>
        /// Set true only by the OK handler just before it closes the window. Cancel and any other
        /// way of closing leave it false, so callers should check it before using the other fields.
        /// </summary>
        public bool OK = false;
        public string compLogoFileLoc = "";
        public string custLogoFileLoc = "";
        public string TitleText = "";
        public string ProjectName = "";
        public string CreatedBy = "";
        public string CheckedBy = "";
        public string ApprovedBy = "";
        public string Revision = "";
        public string Date = "";

        /// <summary>
        /// Starts true, and Window_Loaded changes it only when a saved choice exists. With nothing
        /// saved, the code leaves both check boxes unchanged.
        /// </summary>
        public bool ForQutation = true;

        public ReportTitleView()
        {
            InitializeComponent();

            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Report Customized Title");
            // This date is temporary: Window_Loaded replaces it with DateTime.Now once the window
            // has loaded.
            DateBox.Text = DateTime.Today.ToString();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Each read puts a value into strR, and only when the read returns true are the text
            // box and the field set. A missing key leaves the box unchanged and the field empty.
            string strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ProjectName", ref strR))
            {
                ProjectName = ProjectNameBox.Text = strR;
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "CreatedBy", ref strR))
            {
                CreatedBy = CreatedNameBox.Text = strR;
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "CheckedBy", ref strR))
            {
                CheckedBy = CheckedByBox.Text = strR;
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ApprovedBy", ref strR))
            {
                ApprovedBy = ApprovedByBox.Text = strR;
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "Revision", ref strR))
            {
                Revision = RevisionBox.Text = strR;
            }
            strR = "";
            // The Date saved by the OK handler is never read back here, so the date always starts
            // at the current time.
            Date = DateBox.Text = DateTime.Now.ToString();
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "TitleBox", ref strR))
            {
                TitleText = TitleBox.Text = strR;
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "ForQutation", ref strR))
            {
                // The match is exact and case-sensitive: a saved "YES" selects quotation, while
                // "NO" or any other saved text selects purchase.
                if (strR.Equals("YES"))
                {
                    ForQutationCheck.IsChecked = true;
                    ForQutation = true;
                }
                else
                {
                    ForPurcaseCheck.IsChecked = true;
                    ForQutation = false;
                }
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "compLogoFileLoc", ref strR))
            {
                compLogoFileLoc = strR;
                // A saved path whose file no longer exists is still kept in compLogoFileLoc but is
                // not shown on the button.
                if (File.Exists(compLogoFileLoc))
                {
                    ImageBrush imageBrush = new ImageBrush();
                    imageBrush.ImageSource =
                        new BitmapImage(
                            new Uri(compLogoFileLoc));
                    CompanyLogoButton.Background = imageBrush;
                }
            }
            strR = "";
            if (GeneralUtils.ReadFromRegistry("Settings", "custLogoFileLoc", ref strR))
            {
                // Same rule as the company logo: the path is always kept, but it is drawn only if
                // the file exists.
                custLogoFileLoc = strR;
                if (File.Exists(custLogoFileLoc))
                {
                    ImageBrush imageBrush = new ImageBrush();
                    imageBrush.ImageSource =
                        new BitmapImage(
                            new Uri(custLogoFileLoc));
                    CustomerLogoButton.Background = imageBrush;
                }
            }
        }

        /// <summary>
        /// Fields may already hold values loaded in Window_Loaded, and clearing OK is what tells
        /// the caller to ignore them.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Fields are taken from the boxes rather than kept from load, so any edits made in the
            // window take effect.
            ProjectName = ProjectNameBox.Text;
            CreatedBy = CreatedNameBox.Text;
            CheckedBy = CheckedByBox.Text;
            ApprovedBy = ApprovedByBox.Text;
            Revision = RevisionBox.Text;
            Date = DateBox.Text;
            TitleText = TitleBox.Text;

            GeneralUtils.WriteToRegistry("Settings", "ProjectName", ProjectNameBox.Text);
            GeneralUtils.WriteToRegistry("Settings", "CreatedBy", CreatedNameBox.Text);
            GeneralUtils.WriteToRegistry("Settings", "CheckedBy", CheckedByBox.Text);
            GeneralUtils.WriteToRegistry("Settings", "ApprovedBy", ApprovedByBox.Text);
            GeneralUtils.WriteToRegistry("Settings", "Revision", RevisionBox.Text);
            GeneralUtils.WriteToRegistry("Settings", "Date", DateBox.Text);
            GeneralUtils.WriteToRegistry("Settings", "TitleBox", TitleBox.Text);
            // IsChecked is a bool?, so comparing it to true sends both null and false to the
            // purchase branch.
            if (ForQutationCheck.IsChecked == true)
            {
                ForQutation = true;
                GeneralUtils.WriteToRegistry("Settings", "ForQutation", "YES");
            }
            else
            {
                ForQutation = false;
                GeneralUtils.WriteToRegistry("Settings", "ForQutation", "NO");
            }
            OK = true;
            Close();
        }

        /// <summary>
        /// Mode 1 picks the customer logo key and any other value picks the company key; for
        /// example, mode 0 uses "compLogoFileLoc". The last saved path fills in the dialog, and a
        /// confirmed pick is saved at once and returned in sf1. Returns false and leaves sf1
        /// unchanged when the dialog is dismissed.
        /// </summary>
        private bool GetLogoFile(ref string sf1, int mode)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            string strR = "";
            string sCode = "compLogoFileLoc";
            if (mode == 1)
                sCode = "custLogoFileLoc";

            // Only .png files are offered.
            ofd.Filter = "Image File (*.png)|*.png";
            if (GeneralUtils.ReadFromRegistry("Settings", sCode, ref strR))
            {
                ofd.FileName = strR;
            }
            if (ofd.ShowDialog() == true)
            {
                GeneralUtils.WriteToRegistry("Settings", sCode, ofd.FileName);
                sf1 = ofd.FileName;
                return true;
            }
            return false;
        }
        private void CompanyLogoButton_Click(object sender, RoutedEventArgs e)
        {
            string resuleFile = "";
            if (GetLogoFile(ref resuleFile, 0) == false)
            {
                return;
            }
            // The button image is rebuilt from the chosen path straight away. Unlike
            // Window_Loaded, there is no File.Exists check here, because the path comes directly
            // from the dialog.
            compLogoFileLoc = resuleFile;
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource =
                new BitmapImage(
                    new Uri(compLogoFileLoc));
            CompanyLogoButton.Background = imageBrush;
        }

        private void CustomerLogoButton_Click(object sender, RoutedEventArgs e)
        {
            string resuleFile = "";
            if (GetLogoFile(ref resuleFile, 1) == false)
            {
                return;
            }
            // Same steps as the company logo, but mode 1 makes GetLogoFile read and write the
            // customer key.
            custLogoFileLoc = resuleFile;
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource =
                new BitmapImage(
                    new Uri(custLogoFileLoc));
            CustomerLogoButton.Background = imageBrush;
        }

    }
}
