/*
 * Holds the parameters of a rectangular column grid: column counts and spacings along X and Y, a
 * dimension offset, starting annotation labels and an AutoDimension flag. Each is a bindable
 * property that raises notification only on change. Every length exists twice, as a double and as
 * a string from GeneralUtils.GetLengthS. The constructor derives the string forms from the zero
 * defaults, and after that nothing in the class links a number to its string, so callers must set
 * both.
 */
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    public class ColumnGridModel : ViewModelBase
    {
        private double _DistanceX = 0;
        private double _DistanceY = 0;
        private int _NumberColumnsX = 0;
        private int _NumberColumnsY = 0;
        private double _DimensionOffset = 0;
        private string _DistanceX_S = "";
        private string _DistanceY_S = "";
        private string _DimensionOffset_S = "";
        /// <summary>
        /// Labels start at "1" for X and "A" for Y. The model stores them as plain text and does no
        /// sequencing itself.
        /// </summary>
        private string _AnnotationX = "1";
        private string _AnnotationY = "A";
        /// <summary>
        /// Defaults to true, so a new grid has automatic dimensioning switched on until a caller
        /// clears it.
        /// </summary>
        private bool _AutoDimension = true;
        public ColumnGridModel() 
        {
            // If GetLengthS throws, the exception is swallowed and any string not yet assigned
            // keeps its empty initializer. A model can therefore exist with "" as a length string.
            try
            {
                _DistanceX_S = GeneralUtils.GetLengthS(_DistanceX);
                _DistanceY_S = GeneralUtils.GetLengthS(_DistanceY);
                _DimensionOffset_S = GeneralUtils.GetLengthS(_DimensionOffset);
            }
            catch { }
        }
        /// <summary>
        /// Counts default to 0 and the setter accepts any int, including negative values; no range
        /// check is made here.
        /// </summary>
        public int NumberColumnsX
        {
            get
            {
                return _NumberColumnsX;
            }
            set
            {
                if (_NumberColumnsX != value)
                {
                    _NumberColumnsX = value;
                    RaisePropertyChanged(() => NumberColumnsX);
                }
            }
        }
        public int NumberColumnsY
        {
            get
            {
                return _NumberColumnsY;
            }
            set
            {
                if (_NumberColumnsY != value)
                {
                    _NumberColumnsY = value;
                    RaisePropertyChanged(() => NumberColumnsY);
                }
            }
        }
        /// <summary>
        /// Setting the numeric distance leaves DistanceX_S unchanged, so a view bound to the string
        /// keeps showing the old text.
        /// </summary>
        public double DistanceX
        {
            get
            {
                return _DistanceX;
            }
            set
            {
                if (_DistanceX != value)
                {
                    _DistanceX = value;
                    RaisePropertyChanged(() => DistanceX);
                }
            }
        }
        public double DistanceY
        {
            get
            {
                return _DistanceY;
            }
            set
            {
                if (_DistanceY != value)
                {
                    _DistanceY = value;
                    RaisePropertyChanged(() => DistanceY);
                }
            }
        }
        public double DimensionOffset
        {
            get
            {
                return _DimensionOffset;
            }
            set
            {
                if (_DimensionOffset != value)
                {
                    _DimensionOffset = value;
                    RaisePropertyChanged(() => DimensionOffset);
                }
            }
        }
        /// <summary>
        /// Stores whatever text is assigned without parsing it back into DistanceX.
        /// </summary>
        public string DistanceX_S
        {
            get
            {
                return _DistanceX_S;
            }
            set
            {
                if (_DistanceX_S != value)
                {
                    _DistanceX_S = value;
                    RaisePropertyChanged(() => DistanceX_S);
                }
            }
        }
        public string DistanceY_S
        {
            get
            {
                return _DistanceY_S;
            }
            set
            {
                if (_DistanceY_S != value)
                {
                    _DistanceY_S = value;
                    RaisePropertyChanged(() => DistanceY_S);
                }
            }
        }
        public string AnnotationX
        {
            get
            {
                return _AnnotationX;
            }
            set
            {
                if (_AnnotationX != value)
                {
                    _AnnotationX = value;
                    RaisePropertyChanged(() => AnnotationX);
                }
            }
        }
        public string AnnotationY
        {
            get
            {
                return _AnnotationY;
            }
            set
            {
                if (_AnnotationY != value)
                {
                    _AnnotationY = value;
                    RaisePropertyChanged(() => AnnotationY);
                }
            }
        }
        /// <summary>
        /// Matches DimensionOffset only as of construction; later changes to either side are
        /// independent.
        /// </summary>
        public string DimensionOffset_S
        {
            get
            {
                return _DimensionOffset_S;
            }
            set
            {
                if (_DimensionOffset_S != value)
                {
                    _DimensionOffset_S = value;
                    RaisePropertyChanged(() => DimensionOffset_S);
                }
            }
        }

        public bool AutoDimension
        {
            get
            {
                return _AutoDimension;
            }
            set
            {
                if (_AutoDimension != value)
                {
                    _AutoDimension = value;
                    RaisePropertyChanged(() => AutoDimension);
                }
            }
        }
    }
}
