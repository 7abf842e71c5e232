/*
 * Holds one selectable option described by Name, LocalName and BOMField, each exposed as a
 * bindable property on ViewModelBase. Every setter compares the incoming value with the stored one
 * and calls RaisePropertyChanged only on a real change, so bound views are not notified for
 * repeated assignments.
 */
namespace FenveLor.Models
{
    public class BOMOption : ViewModelBase
    {
        private string _Name;
        private string _LocalName;
        private string _BOMField;
        private bool _isSelected;
        /// <summary>
        /// Strings and bools compare by value here, so assigning an equal string built elsewhere
        /// raises no event. The fields start as null and false.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        public string LocalName
        {
            get
            {
                return _LocalName;
            }
            set
            {
                if (_LocalName != value)
                {
                    _LocalName = value;
                    RaisePropertyChanged(() => LocalName);
                }
            }
        }
        public string BOMField
        {
            get
            {
                return _BOMField;
            }
            set
            {
                if (_BOMField != value)
                {
                    _BOMField = value;
                    RaisePropertyChanged(() => BOMField);
                }
            }
        }
    }
}
