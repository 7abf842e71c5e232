/*
 * Wraps a named grid entry with a selection flag that raises a change notification through
 * ViewModelBase only when the flag actually flips.
 */
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace FenveLor.HelperClasses
{
    public partial class GridData : ViewModelBase
    {
        private bool _IsSelected;

        public string Name { get; set; }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // Assigning the value it already holds raises no event.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

    }
}
