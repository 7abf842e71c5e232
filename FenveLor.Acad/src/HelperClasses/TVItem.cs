/*
 * Flat list entry describing a file or type with its own and parent Guid, group label, colors and
 * category; entries sort by FileName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Serialization;

namespace FenveLor.HelperClasses
{
    public class TVItem : IComparable
    {
        public int SpecType { get; set; }
        public int EID { get; set; }
        public bool IsRoot { get; set; }
        public bool IsSubFolder { get; set; }
        public Guid ParentID { get; set; }
        public Guid ID { get; set; }
        public string FullPath { get; set; }
        public string FileName { get; set; }
        public bool IsType { get; set; }
        public string TypeName { get; set; }
        public string RevmoGroup { get; set; }
        public SolidColorBrush RevmoGroupColor { get; set; }
        public string RevmoGroupDescription { get; set; }
        public int RColor { get; set; }
        public int GColor { get; set; }
        public int BColor { get; set; }
        public BuiltInCategory Category { get; set; }
        public string StructuralCodeName { get; set; }
        public string StructuralFamilyNameKey { get; set; }
        /// <summary>
        /// Excluded from XmlSerializer output, so this list is neither written nor read.
        /// </summary>
        [XmlIgnore]
        public List<TVItem> ListItems_Type { get; set; }
        /// <summary>
        /// Defaults are SpecType 1, Category OST_Columns and empty strings for the fields set here;
        /// ParentID and ID stay Guid.Empty and ListItems_Type stays null.
        /// </summary>
        public TVItem()
        {
            SpecType = 1;
            EID = 0;
            IsRoot = false;
            RevmoGroupDescription = "";
            FileName = "";
            IsType = false;
            Category = BuiltInCategory.OST_Columns;
            EID = 0;
            FullPath = "";
            StructuralCodeName = "";
            StructuralFamilyNameKey = "";
        }
        /// <summary>
        /// Compares FileName only, with culture-sensitive string.Compare, where null sorts before
        /// any text; a null or non-TVItem argument throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            var t = (TVItem)obj;
            return string.Compare(FileName, t.FileName);
        }
    }
}
