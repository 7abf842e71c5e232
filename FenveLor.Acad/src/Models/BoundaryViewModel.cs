/*
 * Builds the boundary model that a view edits. The constructor creates a BoundaryModel named
 * "Boundary-1" with a zero dimension offset and fills its LineWeights with 16 values. It exposes
 * that model alongside a ButtonColor brush, and both raise change notifications when replaced.
 */
using FenveLor.HelperClasses;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace FenveLor.Models
{
    public class BoundaryViewModel : ViewModelBase
    {
        private SolidColorBrush _ButtonColor;

        private BoundaryModel _GridProperties;
        public BoundaryViewModel()
        {
            // Setting DimensionOffset to 0 here overrides the scaled default that BoundaryModel's
            // field initializer computes.
            _GridProperties = new BoundaryModel { Name = "Boundary-1", DimensionOffset = 0, LineWeights = new ObservableCollection<int>() };
            // i runs from 1 to 16. When the saved units are millimetres each value is multiplied
            // by 25, so i = 4 adds 100 and the list ends at 400; otherwise it holds 1 to 16. The
            // units are read only here, so a later change of units does not refill the list.
            for (int i = 1; i < 17; i++)
            {
                int im = i;
                if (LINKo7PLANTCurrentGlobalVars._savedState._REVUnits == REVUnits.Millimeter)
                {
                    im = i * 25;
                }
                _GridProperties.LineWeights.Add(im);
            }
        }
        public BoundaryModel GridProperties
        {
            get
            {
                return _GridProperties;
            }
            set
            {
                if (_GridProperties != value)
                {
                    _GridProperties = value;
                    RaisePropertyChanged(() => GridProperties);
                }
            }
        }
        /// <summary>
        /// Stays null until a caller assigns a brush.
        /// </summary>
        public SolidColorBrush ButtonColor
        {
            get
            {
                return _ButtonColor;
            }
            set
            {
                if (_ButtonColor != value)
                {
                    _ButtonColor = value;
                    RaisePropertyChanged(() => ButtonColor);
                }
            }
        }
    }
}
