/*
 * Describes a level by name, elevation text, index, floor height and layer name, with a selection
 * flag that notifies on change.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace FenveLor.HelperClasses
{
    public class LevelData : ViewModelBase
    {
        private bool _IsSelected;

        public string Name { get; set; }
        public string ElevationS { get; set; }
        public int Index { get; set; }
        public double FloorHeight { get; set; }
        public string LayerName { get; set; }

        /// <summary>
        /// XmlSerializer skips this flag, so selection is neither written to nor read from XML.
        /// </summary>
        [XmlIgnore]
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
