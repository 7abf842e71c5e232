using System.Windows;

namespace FenveLor.Views
{
    public partial class MessageView : Window
    {
        /// <summary>
        /// Both constructors set the icon and a title prefixed with the app type, then show the
        /// message.
        /// </summary>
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
            // The caller's title replaces the fixed word Message used by the other constructor.
            this.Title = "[Planto3 " + FenveLor.HelperClasses.LINKo7GV.AppType + "] " + title;
            SetMessage(sMessage);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
