/*
 * Defines two shapes of the same nine descriptive fields for a part. UserProp is a serializable
 * class of public string fields. UserProperties is a bindable class on ViewModelBase whose setters
 * raise PropertyChanged only when a value changes. All fields start as empty strings in both.
 * Nothing here copies values between the two types, so a caller moving data across must map each
 * of the nine members itself.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.DataObjects;

using System;
using System.Windows;
using System.Xml.Serialization;
using FenveLor.Views;
using FenveLor.HelperClasses;

namespace FenveLor.Models
{
    /// <summary>
    /// Uses public fields rather than properties, all initialised to "", so a new instance holds no
    /// null strings until one is assigned.
    /// </summary>
    [Serializable]
    public class UserProp
    {
        public string ShortDescription = "";
        public string LongDescription = "";
        public string NominalDiameter = "";
        public string Standard = "";
        public string Material = "";
        public string PressureClass = "";
        public string Specification = "";
        public string Weight = "";
        public string Schedule = "";
    }
        /// <summary>
        /// Mirrors UserProp member for member, adding change notification for views bound to each
        /// property.
        /// </summary>
        public class UserProperties : ViewModelBase
    {
        private string _ShortDescription;
        private string _LongDescription;
        private string _NominalDiameter;
        private string _Standard;
        private string _Material;
        private string _PressureClass;
        private string _Specification;
        private string _Weight;
        private string _Schedule;
        /// <summary>
        /// Initialising every backing field to "" means each getter returns empty text, not null,
        /// before any assignment.
        /// </summary>
        public UserProperties()
        {
            _ShortDescription = "";
            _LongDescription = "";
            _NominalDiameter = "";
            _Standard = "";
            _Material = "";
            _PressureClass = "";
            _Specification = "";
            _Weight = "";
            _Schedule = "";
        }
        /// <summary>
        /// Each of the first five properties uses its own name as its category, so a grid that
        /// groups by category shows each one in a separate group, labelled with the spaced
        /// DisplayName.
        /// </summary>
        [System.ComponentModel.CategoryAttribute("ShortDescription")]
        [System.ComponentModel.DisplayName("Short Description")]
        public string ShortDescription
        {
            get
            {
                return _ShortDescription;
            }
            // A null assignment is accepted and stored, replacing the empty default, because the
            // guard compares null like any other string value.
            set
            {
                if (_ShortDescription != value)
                {
                    _ShortDescription = value;
                    RaisePropertyChanged(() => ShortDescription);
                }
            }
        }
        [System.ComponentModel.Category("LongDescription")]
        [System.ComponentModel.DisplayName("Long Description")]
        public string LongDescription
        {
            get { return _LongDescription; }
            set
            {
                if (_LongDescription != value)
                {
                    _LongDescription = value;
                    RaisePropertyChanged(() => LongDescription);
                }
            }
        }
        [System.ComponentModel.Category("NominalDiameter")]
        [System.ComponentModel.DisplayName("Nominal Diameter")]
        public string NominalDiameter
        {
            get
            {
                return _NominalDiameter;
            }
            set
            {
                if (_NominalDiameter != value)
                {
                    _NominalDiameter = value;
                    RaisePropertyChanged(() => NominalDiameter);
                }
            }
        }
        [System.ComponentModel.CategoryAttribute("Standard")]
        [System.ComponentModel.DisplayName("Standard")]
        public string Standard
        {
            get
            {
                return _Standard;
            }
            set
            {
                if (_Standard != value)
                {
                    _Standard = value;
                    RaisePropertyChanged(() => Standard);
                }
            }
        }
        [System.ComponentModel.CategoryAttribute("Material")]
        [System.ComponentModel.DisplayName("Material")]
        public string Material
        {
            get
            {
                return _Material;
            }
            set
            {
                if (_Material != value)
                {
                    _Material = value;
                    RaisePropertyChanged(() => Material);
                }
            }
        }
        /// <summary>
        /// PressureClass, Specification, Weight and Schedule carry no Category or DisplayName, so a
        /// property grid lists them without a named category, labelled with the property name.
        /// </summary>
        public string PressureClass
        {
            get
            {
                return _PressureClass;
            }
            set
            {
                if (_PressureClass != value)
                {
                    _PressureClass = value;
                    RaisePropertyChanged(() => PressureClass);
                }
            }
        }
        public string Specification
        {
            get
            {
                return _Specification;
            }
            set
            {
                if (_Specification != value)
                {
                    _Specification = value;
                    RaisePropertyChanged(() => Specification);
                }
            }
        }
        /// <summary>
        /// Weight is stored as text like the rest; no numeric parsing or unit handling happens
        /// here.
        /// </summary>
        public string Weight
        {
            get
            {
                return _Weight;
            }
            set
            {
                if (_Weight != value)
                {
                    _Weight = value;
                    RaisePropertyChanged(() => Weight);
                }
            }
        }
        public string Schedule
        {
            get
            {
                return _Schedule;
            }
            set
            {
                if (_Schedule != value)
                {
                    _Schedule = value;
                    RaisePropertyChanged(() => Schedule);
                }
            }
        }
    }

}
