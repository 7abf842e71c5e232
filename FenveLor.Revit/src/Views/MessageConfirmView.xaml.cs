/*
 * A yes/no message window: the constructor sets the icon, builds the title from LINKo7GV.AppType
 * and puts the message into the edit box. OK sets OK to true, No sets it to false, and both close
 * the window. A caller reads OK after the window closes.
 */
using System.Windows;

namespace FenveLor.Views
{
    public partial class MessageConfirmView : Window
    {
        /// <summary>
        /// Keeps its default of false when the window is closed without either button.
        /// </summary>
        public bool OK { get; set; }

        public MessageConfirmView(string sMessage)
        {
            InitializeComponent();

            this.Icon = FenveLor.HelperClasses.LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png");
            this.Title = "[Planto3 " + FenveLor.HelperClasses.LINKo7GV.AppType + "] Message";

            MessageEditBox.Selection.Text = sMessage; ;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.OK = true;
            this.Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.OK = false;
            this.Close();
        }
    }
}
