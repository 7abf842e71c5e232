/*
 * Represents one named level as a bindable item for the UI. Only Name and Elevation are written
 * when serialized to XML. The string mirrors, the drawing object ids and the selection flag stay
 * in the running session. IsSelected raises a change notification through the ViewModelBase base
 * class, so a bound view can track which level is selected.
 */
using System.Windows;
using System;
using Autodesk.AutoCAD.EditorInput;

namespace FenveLor.HelperClasses
{
    #region Level

    [Serializable()]
    public class LINKo7Level : ViewModelBase
    {
        public string Name { get; set; } = "";
        public double Elevation { get; set; }
        /// <summary>
        /// Height, Extension and the string copies below are XmlIgnore'd, so a deserialized level
        /// keeps only Name and Elevation and resets these to their initializer values.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Height { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public double Extension { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ColumnHeightS { get; set; } = "0.0";
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ColumnExtensionS { get; set; } = "";
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ElevationS { get; set; } = "";
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Autodesk.AutoCAD.DatabaseServices.ObjectId OID { get; set; } = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Autodesk.AutoCAD.DatabaseServices.ObjectId BoundaryID { get; set; } = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

        bool _IsSelected;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                // The notification is raised only when the value actually changes, so setting the
                // same value twice fires no event and bound views do not refresh needlessly.
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }
    } 

    #endregion
}
