/*
 * Shows a message in a dialog window with an embedded icon and a title built from "[PLANTo3] " and
 * the translated word "Message". When the text contains "ERROR" in any letter case, it is also
 * passed to TerrainView.ReportError together with LINKo7PLANTGV.Email and "PLANTo3".
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using FenveLor.HelperClasses;
using FenveLor.Models;
using MDCXDATAo1.XDATAo1;

namespace FenveLor.Views
{
    public partial class MessageView
    {
        public bool btranslate = true;

        /// <summary>
        /// InitializeComponent has to run first, because SetMessage reads MessageEditBox, which the
        /// generated code creates.
        /// </summary>
        public MessageView(string sMessage)
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Message");
            SetMessage(sMessage);
        }
        public MessageView(string sMessage, string title)
        {
            InitializeComponent();
            Icon = GeneralUtils.GetEmbeddedImage("FenveLor.Image.l7.png");
            Title = "[PLANTo3] " + LINKo7PLANTGV.Translate("Message");
            SetMessage(sMessage);
        }
        
        private void SetMessage(string sMessage)
        {
            (MessageEditBox.Document.Blocks.FirstBlock as Paragraph).LineHeight = 3;
            string sToShow = "";

            sToShow = sMessage;
            MessageEditBox.Selection.Text = sToShow;
            // Upper-casing first means "Error" and "error" also send a report.
            if (sMessage.ToUpper().Contains("ERROR"))
            {
                TerrainView sendReport = new TerrainView("", "", "");
                sendReport.ReportError(sMessage, LINKo7PLANTGV.Email, "PLANTo3");
            }
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
