/*
 * One line of result text with a bindable foreground brush, plus flags and paths for an exported
 * file.
 */
using System.Windows;
using System.Windows.Media;

namespace FenveLor.Models
{ 
    public class ResultData : ViewModelBase
    { 
        protected Brush foreColor;

        public string LineText { get; set; }
        /// <summary>
        /// The setter raises ForegroundColor on every assignment, even when the brush is the same.
        /// </summary>
        public Brush ForegroundColor
        {
            get { return foreColor; }

            set
            {
                foreColor = value;
                RaisePropertyChanged("ForegroundColor");
            }
        }
        public ResultData()
        { 
            ForegroundColor = Brushes.White; 
        }

        /// <summary>
        /// This constructor only sets the text. Only the parameterless constructor assigns the
        /// white foreground brush.
        /// </summary>
        public ResultData(string text)
        { 
            LineText = text; 
        }
    }

    public class ExportFileData
    {
        internal bool IsDownloaded { get; set; }
        internal string IFCoutFilePath { get; set; } = "";
        internal string FullPath { get; set; } = "";
    }
}
