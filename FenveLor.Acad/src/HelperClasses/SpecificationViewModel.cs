/*
 * Holds bindable state for a specification screen: a tree of TVNode items, a flat TVItem list, X
 * and Y grid lists and levels, plus a model view name and path. The constructor creates every
 * collection, so bindings see empty lists rather than null. Each collection property raises a
 * change notification only when a different instance is assigned; adds and removes inside a
 * collection are reported by the ObservableCollection itself. Only TVItems and the two model view
 * strings are left visible to XmlSerializer.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace FenveLor.HelperClasses
{
    public class SpecificationViewModel : ViewModelBase
    {
        private ObservableCollection<TVNode> _TVItems;
        private ObservableCollection<GridData> _GridsX;
        private ObservableCollection<GridData> _GridsY;
        private ObservableCollection<LevelData> _Levels;
        public string ModelViewName { get; set; }
        public string ModelViewPath { get; set; }
        public ObservableCollection<TVNode> TVItems
        {
            get
            {
                return _TVItems;
            }
            set
            {
                // Reference comparison: reassigning the same collection raises nothing, so a new
                // instance must be assigned to signal a swap.
                if (_TVItems != value)
                {
                    _TVItems = value;
                    RaisePropertyChanged(() => TVItems);
                }
            }
        }


        private ObservableCollection<TVItem> _lbtwoItems;

        [XmlIgnore]
        public ObservableCollection<TVItem> lbtwoItems
        {
            get
            {
                return _lbtwoItems;
            }
            set
            {
                if (_lbtwoItems != value)
                {
                    _lbtwoItems = value;
                    RaisePropertyChanged(() => lbtwoItems);
                }
            }
        }

        /// <summary>
        /// Fills every backing collection; the two model view strings stay null until set.
        /// </summary>
        public SpecificationViewModel()
        {
            _TVItems = new ObservableCollection<TVNode>();
            _lbtwoItems = new ObservableCollection<TVItem>();
            _GridsX = new ObservableCollection<GridData>();
            _GridsY = new ObservableCollection<GridData>();
            _Levels = new ObservableCollection<LevelData>();
        }
        /// <summary>
        /// Setting Levels to null is allowed and raises the notification; the getter then returns
        /// null.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<LevelData> Levels
        {
            get
            {
                return _Levels;
            }
            set
            {
                if (_Levels != value)
                {
                    _Levels = value;
                    RaisePropertyChanged(() => Levels);
                }
            }
        }
        [XmlIgnore]
        public ObservableCollection<GridData> GridsX
        {
            get
            {
                return _GridsX;
            }
            set
            {
                if (_GridsX != value)
                {
                    _GridsX = value;
                    RaisePropertyChanged(() => GridsX);
                }
            }
        }
        [XmlIgnore]
        public ObservableCollection<GridData> GridsY
        {
            get
            {
                return _GridsY;
            }
            set
            {
                if (_GridsY != value)
                {
                    _GridsY = value;
                    RaisePropertyChanged(() => GridsY);
                }
            }
        }


    }
}
