/*
 * GridInfo is a named grid entry that a view can bind to for selection. It holds the grid's
 * ObjectId and its boundary's ObjectId, and both default to ObjectId.Null.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace FenveLor.HelperClasses
{
    public class GridInfo : ViewModelBase
    {
        private bool _IsSelected;
        /// <summary>
        /// XmlIgnore keeps the selection state out of serialized output.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // The equality check means PropertyChanged is raised only on a real change.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
        public string Name { get; set; } = "";
        public ObjectId Id { get; set; } = ObjectId.Null;
        public ObjectId BoundaryId { get; set; } = ObjectId.Null;
    }
}
