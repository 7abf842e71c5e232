/*
 * Shows an information message in a window titled from the application type, with an optional
 * custom title suffix. Any message whose text contains "error", in any letter case, is also passed
 * to TerrainView.ReportError along with the configured email.
 */
using System.Windows;
using System.Windows.Media;
using FenveLor.HelperClasses;
using MDCXDATAo1.XDATAo1;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for MessageView_Pro.xaml
    /// </summary>
    public partial class MessageView : Window
    {
        public MessageView(string sMessage)
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png") as ImageSource;
            Title = "[Planto3 " + LINKo7GV.AppType + "] Message";
            SetMessage(sMessage);

        }
        /// <summary>
        /// The given title replaces the fixed "Message" suffix that the one-argument constructor
        /// uses.
        /// </summary>
        public MessageView(string sMessage, string title)
        {

            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png") as ImageSource;
            Title = "[Planto3 " + LINKo7GV.AppType + "] " + title;
            SetMessage(sMessage);
        }

        private void SetMessage(string sMessage)
        {
            var line = MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph;
            // The cast assumes the box's first block is a Paragraph. A line height of 3 packs the
            // lines of the inserted message tightly.
            line.LineHeight = 3;
            MessageEditBox.Selection.Text = sMessage;
            // Upper-casing before the check makes "Error", "error" and "ERROR" all trigger the
            // report.
            if (sMessage.ToUpper().Contains("ERROR"))
            {
                TerrainView r = new TerrainView("", "", ",PLANTo3-Revit");
                r.ReportError(sMessage, LINKo7GV.Email, "PLANTo3-Revit");
            }

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
