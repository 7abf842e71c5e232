/*
 * Weld and support data. WeldData groups weld ids and weld numbers under one line number tag.
 * SupportInfoData is a tree node for support information with a selection flag.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.DatabaseServices; 

namespace FenveLor.Models
{
    public class WeldData
    {
        /// <summary>
        /// The ids and the weld numbers are separate collections. Nothing here keeps them the same
        /// length.
        /// </summary>
        public ObjectIdCollection WeldIds { get; set; } = new ObjectIdCollection();
        public string LineNumberTag { get; set; } = "";
        public List<string> WeldNumbers { get; set; } = new List<string>();

    }

    public class SupportInfoData : ViewModelBase
    {
        public string Group { get; set; } = "";
        public string Name { get; set; } = "";
        /// <summary>
        /// Child nodes start as an empty collection, so a tree can be built by adding to Nodes
        /// directly.
        /// </summary>
        public ObservableCollection<SupportInfoData> Nodes { get; set; } = new ObservableCollection<SupportInfoData>();
        public Autodesk.ProcessPower.PnP3dPipeSupport.SupportInfo info { get; set; }

        bool _IsSelected { get; set; }
        /// <summary>
        /// Raises a change event only when the value differs, so UI selection stays in step without
        /// repeated updates.
        /// </summary>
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
    }
}
