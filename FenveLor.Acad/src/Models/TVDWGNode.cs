/*
 * Node of a tree of paths and drawings, holding child Nodes, a full path, a name, a bIsDWG flag
 * and a text brush. Only IsSelected raises PropertyChanged; the other members are plain
 * auto-properties, so changing them after binding does not refresh the view. Nodes starts empty
 * rather than null.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace FenveLor.Models
{
    public class TVDWGNode : ViewModelBase
    {
        public ObservableCollection<TVDWGNode> Nodes { get; set; } = new ObservableCollection<TVDWGNode>();
        public string FullPath { get; set; } = "";
        public string Name { get; set; } = "";
        private bool _IsSelected { get; set; } = false;
        public bool bIsDWG { get; set; } = false;
        public SolidColorBrush ForeColor { get; set; } = Brushes.Black;
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
    }
}
