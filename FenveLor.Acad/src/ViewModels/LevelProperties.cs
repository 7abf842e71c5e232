/*
 * Holds a level's new name and elevation for display in a property grid, raising a change
 * notification through the base class whenever a setter receives a different value.
 */
using System.ComponentModel;

namespace FenveLor.ViewModels
{
    public class LevelProperties : ViewModelBase
    {
        private string _LevelName;
        private string _ElevationS;
        private double _Elevation;

        /// <summary>
        /// Hidden from the property grid, where only the string ElevationS is shown; nothing here
        /// keeps the two values in step.
        /// </summary>
        [Browsable(false)]
        public double Elevation
        {
            get { return _Elevation; }
            set { if (_Elevation != value) { _Elevation = value; RaisePropertyChanged(() => Elevation); } }
        }

        [DisplayName("New Name")]
        [Description("Specify new name of level")]
        public string LevelName
        {
            get { return _LevelName; }
            set { if (_LevelName != value) { _LevelName = value; RaisePropertyChanged(() => LevelName); } }
        }

        [DisplayName("New Elevation")]
        [Description("Specify new Elevation")]
        public string ElevationS
        {
            get { return _ElevationS; }
            set { if (_ElevationS != value) { _ElevationS = value; RaisePropertyChanged(() => ElevationS); } }
        }

        /// <summary>
        /// Unlike the other properties, assigning HeightS raises no change notification.
        /// </summary>
        public string HeightS { get; set; } = "";

    }
}
