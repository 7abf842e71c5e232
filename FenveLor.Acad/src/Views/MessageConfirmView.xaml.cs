/*
 * Modal Yes/No confirmation window: it shows a translated message in a rich text box, and the
 * button handlers store the choice in OK and close.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FenveLor.HelperClasses;

namespace FenveLor.Views
{
    public partial class MessageConfirmView
    {
        /// <summary>
        /// Stays false when the window is closed without either button, so the caller reads that as
        /// No.
        /// </summary>
        public bool OK { get; set; }
        public MessageConfirmView(string sMessage)
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Message");
            OKButton.Content = "Yes";
            NoButton.Content = "No";
            (MessageEditBox.Document.Blocks.FirstBlock as Paragraph).LineHeight = 3;
            MessageEditBox.Selection.Text = LINKo7PLANTGV.Translate(sMessage);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            OK = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            OK = false;
            Close();
        }
    }
}
