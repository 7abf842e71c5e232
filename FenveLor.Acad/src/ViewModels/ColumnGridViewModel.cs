/*
 * View model for creating a column grid. It holds one ColumnGridModel with default counts,
 * spacings, dimension offset and labels. It also holds observable collections of grids and levels,
 * and a progress value. Every property raises a change event only when its value is replaced with
 * a different one.
 */
using System.Collections.ObjectModel;
using FenveLor.Models;

namespace FenveLor.ViewModels
{
    public class ColumnGridViewModel : ViewModelBase
    {
        private ColumnGridModel _GridProperties;

        public ColumnGridViewModel()
        {
            // Defaults: 10 columns each way, labels starting at "1" and "A", and auto-dimensioning
            // on. Each length is stored twice: as a number from GetLengthD1 of "20.0" or "10.0",
            // and as text from GetLengthS of 20 or 10.
            _GridProperties = new ColumnGridModel
            {
                NumberColumnsX = 10, NumberColumnsY = 10,
                DistanceX = HelperClasses.GeneralUtils.GetLengthD1("20.0"), DistanceY = HelperClasses.GeneralUtils.GetLengthD1("20.0"),
                DimensionOffset = HelperClasses.GeneralUtils.GetLengthD1("10.0"), AnnotationX = "1", AnnotationY = "A",
                DistanceX_S = HelperClasses.GeneralUtils.GetLengthS(20),
                DistanceY_S = HelperClasses.GeneralUtils.GetLengthS(20), DimensionOffset_S = HelperClasses.GeneralUtils.GetLengthS(10),
                AutoDimension = true,
            };
            // All four collections start empty but non-null, so bindings can add items without a
            // null check.
            _GridsX = new ObservableCollection<HelperClasses.GridData>();
            _GridsY = new ObservableCollection<HelperClasses.GridData>();
            _Levels = new ObservableCollection<HelperClasses.LevelData>();
            _Grids = new ObservableCollection<HelperClasses.GridData>();
        }


        private double pctComplete;

        /// <summary>
        /// Uses !=, so setting the same value raises nothing. Setting NaN raises an event every
        /// time, because NaN never equals itself.
        /// </summary>
        public double PctComplete
        {
            get { return pctComplete; }
            set
            {
                if (pctComplete != value)
                {
                    pctComplete = value;
                    RaisePropertyChanged(() => PctComplete);
                }
            }
        }

        private ObservableCollection<HelperClasses.LevelData> _Levels;

        /// <summary>
        /// Replacing the whole collection raises Levels. Adding or removing items is reported by
        /// the ObservableCollection itself, not here.
        /// </summary>
        public ObservableCollection<HelperClasses.LevelData> Levels
        {
            get { return _Levels; }
            set
            {
                if (_Levels != value)
                {
                    _Levels = value;
                    RaisePropertyChanged(() => Levels);
                }
            }
        }

        private ObservableCollection<HelperClasses.GridData> _Grids;

        /// <summary>
        /// Like Levels, only reassignment of the collection passes through this setter.
        /// </summary>
        public ObservableCollection<HelperClasses.GridData> Grids
        {
            get { return _Grids; }
            set
            {
                if (_Grids != value)
                {
                    _Grids = value;
                    RaisePropertyChanged(() => Grids);
                }
            }
        }

      

        private ObservableCollection<HelperClasses.GridData> _GridsX;

        /// <summary>
        /// GridsX and GridsY are separate from Grids. Nothing here copies items between them.
        /// </summary>
        public ObservableCollection<HelperClasses.GridData> GridsX
        {
            get { return _GridsX; }
            set
            {
                if (_GridsX != value)
                {
                    _GridsX = value;
                    RaisePropertyChanged(() => GridsX);
                }
            }
        }

        private ObservableCollection<HelperClasses.GridData> _GridsY;

        public ObservableCollection<HelperClasses.GridData> GridsY
        {
            get { return _GridsY; }
            set
            {
                if (_GridsY != value)
                {
                    _GridsY = value;
                    RaisePropertyChanged(() => GridsY);
                }
            }
        }


        /// <summary>
        /// Raises GridProperties only when a different model object is assigned. Editing a member
        /// of the current model does not pass through this setter.
        /// </summary>
        public ColumnGridModel GridProperties
        {
            get { return _GridProperties; }
            set
            {
                if (_GridProperties != value)
                {
                    _GridProperties = value;
                    RaisePropertyChanged(() => GridProperties);
                }
            }
        }

       
    }
}
