/*
 * Shows a message in a window and records the user's answer. OK sets the OK property to true and
 * No sets it to false, and both then close the window, so a caller reads OK once the window has
 * closed.
 */
using System.Windows;
using System.Windows.Media;
using FenveLor.HelperClasses;
using FenveLor.Events;

namespace FenveLor.Views
{
    /// <summary>
    /// Interaction logic for MessageConfirmView_Pro.xaml
    /// </summary>
    public partial class MessageConfirmView : Window
    {
        /// <summary>
        /// Stays false if the window is closed without either button, because only the two handlers
        /// set it.
        /// </summary>
        public bool OK { get; set; }
        public MessageConfirmView(string sMessage)
        {
            InitializeComponent();
            Icon = LINKo7GV.GetEmbeddedImage("FenveLor.Image.l7.png") as ImageSource;
            Title = "[Planto3 " + LINKo7GV.AppType + "] Message";
            MessageEditBox.Selection.Text = sMessage;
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
