/*
 * A bindable holder for one level's name, numeric elevation and elevation text. Each setter stores
 * a value only when it differs, then raises a change notification through the base class, so bound
 * views refresh only on real changes.
 */
using System.ComponentModel;

namespace FenveLor.ViewModels
{
    public class LevelProperties : ViewModelBase
    {
        public LevelProperties()
        {
        }

        private string _LevelName;
        private double _Elevation;
        private string _ElevationS;

        /// <summary>
        /// Browsable(false) hides the numeric value from property-grid style browsing, which leaves
        /// the text form ElevationS as the visible one.
        /// </summary>
        [Browsable(false)]
        public double Elevation
        {
            set
            {
                if (_Elevation != value)
                {
                    _Elevation = value;
                    RaisePropertyChanged(() => Elevation);
                }
            }
            get { return _Elevation; }
        }

        public string LevelName
        {
            set
            {
                if (_LevelName != value)
                {
                    _LevelName = value;
                    RaisePropertyChanged(() => LevelName);
                }
            }
            get { return _LevelName; }
        }

        public string ElevationS
        {
            set
            {
                if (_ElevationS != value)
                {
                    _ElevationS = value;
                    RaisePropertyChanged(() => ElevationS);
                }
            }
            get { return _ElevationS; }
        }
    }
}
