/*
 * Holds a named, bindable list of BOMOption entries. Both setters compare against the stored value
 * and call RaisePropertyChanged only when it differs, so reassigning the same name or collection
 * raises nothing.
 */
using FenveLor.HelperClasses;
using System.Collections.ObjectModel;

namespace FenveLor.Models
{
    public class BOMOptions : ViewModelBase
    {
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }
        public ObservableCollection<BOMOption> Options
        {
            get
            {
                return _Options;
            }
            set
            {
                if (_Options != value)
                {
                    _Options = value;
                    RaisePropertyChanged(() => Options);
                }
            }
        }
        #region Private Fields=
        string _Name;
        /// <summary>
        /// Starts empty, never null. Adding items fires the collection's own events, not Options.
        /// </summary>
        ObservableCollection<BOMOption> _Options = new ObservableCollection<BOMOption>();
        #endregion
    }
}
