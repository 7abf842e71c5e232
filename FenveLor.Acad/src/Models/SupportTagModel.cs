/*
 * Support tag data for selection lists. SupportTagDataX groups tag entries under one support name.
 */
using System.Collections.Generic;
using FenveLor.HelperClasses;
using FenveLor.ViewModels;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface; 


namespace FenveLor.Models
{
    public class SupportTagDataX
    {
        public string SupportName { get; set; } = "";
       /// <summary>
       /// A public field that starts as an empty list.
       /// </summary>
       public List<SupportTagData> _SupportDataCol = new List<SupportTagData>();
    }
    /// <summary>
    /// One tag entry with a bindable selection flag.
    /// </summary>
    public class SupportTagData: ViewModelBase
    {
        public string TagName { get; set; } = "";
        public ObjectId ID { get; set; } = ObjectId.Null;
        public string SupportName { get; set; } = "";
        /// <summary>
        /// Holds a reference to a Database. It has no default and stays null until assigned.
        /// </summary>
        public Database Db { get; set; } 

        bool _IsSelected { get; set; }
        /// <summary>
        /// Raises IsSelected only when the value changes, so reassigning the same value causes no
        /// update.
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
