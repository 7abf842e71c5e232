/*
 * Tree node for a specification tree: each node keeps its children in Nodes, a display color, and
 * the family, category, spec and path data of one entry. Nodes sort by SpecType, then FullPath,
 * Name and IsType, using ordinal string comparison.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Media;
using System.Windows.Media;
using System.Xml.Serialization;

namespace FenveLor.HelperClasses
{
    public class TVNode : ViewModelBase, IComparable
    {
        private Color _ItemColor;

        public TVNode()
        {
            // Creating Nodes here lets code add children without a null check; the string fields
            // start empty, not null.
            Nodes = new ObservableCollection<TVNode>();
            SpecType = 0;
            IsType = false;
            Category = BuiltInCategory.OST_Columns;
            FamilyName = "";
            Name = "";
            EID = 0;
            FullPath = "";
            StructuralCodeName = "";
            StructuralFamilyNameKey = "";
            _ItemColor = Colors.Black;
        }

        /// <summary>
        /// XmlSerializer skips this color, so a loaded node comes back Black from the constructor.
        /// </summary>
        [XmlIgnore]
        public Color ItemColor
        {
            get
            {
                return _ItemColor;
            }
            set
            {
                if (_ItemColor != value)
                {
                    _ItemColor = value;
                    RaisePropertyChanged(() => ItemColor);
                }
            }
        }

        public string FamilyName { get; set; }
        public BuiltInCategory Category { get; set; }
        public string Name { get; set; }
        public int SpecType { get; set; }
        public int EID { get; set; }
        public string FullPath { get; set; }
        public bool IsType { get; set; }
        public string StructuralCodeName { get; set; }
        public string StructuralFamilyNameKey { get; set; }
        public ObservableCollection<TVNode> Nodes { get; set; }
        public int CompareTo(object obj)
        {
            // Orders by SpecType, FullPath, Name and IsType in turn; 0 when all match. The cast
            // throws if obj is not a TVNode.
            var t = (TVNode)obj;
            int c = SpecType.CompareTo(t.SpecType);
            if (c == 0) c = string.CompareOrdinal(FullPath, t.FullPath);
            if (c == 0) c = string.CompareOrdinal(Name, t.Name);
            // false orders before true, so of two otherwise equal nodes the one with IsType false
            // sorts first.
            if (c == 0) c = IsType.CompareTo(t.IsType);
            return c;
        }
    }


}
