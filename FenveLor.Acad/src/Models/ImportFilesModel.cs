/*
 * Holds one importable file's name, location and selection flag for binding; each setter stores a
 * new value and raises a change notification only when the value actually differs.
 */
namespace FenveLor.Models
{
    public class ImportFilesModel : ViewModelBase
    {
        private string _Name;
        private string _Location;
        private bool _IsSelected;

        public string Name
        {
            get { return this._Name; }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.RaisePropertyChanged(() => this.Name);
                }
            }
        }

        public string Location
        {
            get { return this._Location; }
            set
            {
                if (this._Location != value)
                {
                    this._Location = value;
                    this.RaisePropertyChanged(() => this.Location);
                }
            }
        }

        public bool IsSelected
        {
            get { return this._IsSelected; }
            set
            {
                // Because of this comparison, setting the same value again (for example,
                // re-checking an already selected item) raises no notification and triggers no
                // needless refresh.
                if (this._IsSelected != value)
                {
                    this._IsSelected = value;
                    this.RaisePropertyChanged(() => this.IsSelected);
                }
            }
        }
    }
}
