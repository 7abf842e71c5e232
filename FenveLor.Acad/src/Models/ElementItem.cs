/*
 * Selectable list entry with a Name and DisplyName. Only IsSelected raises PropertyChanged, so
 * renaming an item after binding does not refresh the view.
 */
namespace FenveLor.Models
{
    public class ElementItem : ViewModelBase
    {
        bool _IsSelected;
        public string Name { get; set; }
        public string DisplyName { get;  set; }
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        public ElementItem() { }
    }
}
