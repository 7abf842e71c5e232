/*
 * A message window with one OK button that closes it. Both constructors set the embedded icon and
 * a title built from LINKo7GV.AppType, using either "Message" or the caller's title, and then hand
 * the text to SetMessage.
 */
using System.Windows;
using FenveLor.HelperClasses;
using MDCXDATAo1.XDATAo1;

namespace FenveLor.Views
{
    public partial class MessageView : Window
    {
        public MessageView(string sMessage)
        {
            InitializeComponent();

            this.Icon = FenveLor.HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[Planto3 " + FenveLor.HelperClasses.LINKo7GV.AppType + "] Message";
            SetMessage(sMessage);
        }

        public MessageView(string sMessage, string title)
        {
            InitializeComponent();

            this.Icon = FenveLor.HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[Planto3 " + FenveLor.HelperClasses.LINKo7GV.AppType + "] " + title;
            SetMessage(sMessage);
        }

        private void SetMessage(string sMessage)
        {
            var line = MessageEditBox.Document.Blocks.FirstBlock as System.Windows.Documents.Paragraph;
            // Sets a line height of 3 on the document's first block, read as a Paragraph, before
            // the text is inserted.
            line.LineHeight = 3;
            MessageEditBox.Selection.Text = sMessage;
            // Any message that contains ERROR in any letter case, such as "Error: no level", is
            // also passed to TerrainView.ReportError together with LINKo7GV.Email.
            if (sMessage.ToUpper().Contains("ERROR"))
            {
                TerrainView r = new TerrainView("", "", ",PLANTo3-Revit");
                r.ReportError(sMessage, LINKo7GV.Email, "PLANTo3-Revit");
            }

        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
