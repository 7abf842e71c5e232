/*
 * Data classes that carry exported CAD entities and their mapping onto Revit element types between
 * the export file, the mapping views and saved settings. ExportFile holds a list of ExportEntity
 * records. ElementMapping pairs one of those records (ExportEnt) with a Revit ElementType and
 * raises change notifications so bound views update. MapperObject is a flat copy of an
 * ElementMapping, filled by SetFromElement. Members marked XmlIgnore, such as Revit ElementType
 * and ElementId values, brushes and selection state, are left out when these objects go through
 * XmlSerializer, so after loading they hold their defaults.
 */
using Autodesk.Revit.DB;
using FenveLor.ViewModels;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Xml.Serialization;
using System;

namespace FenveLor.Models
{

    /// <summary>
    /// Top-level record of one export. The entities sit in _AllExportEntity, which starts as an
    /// empty list rather than null, and FileType starts as "ACAD".
    /// </summary>
    [Serializable]
    public class ExportFile //ACAD or GEOM or REVIT --readonly content
    {
        public bool MixedMode { get; set; }
        public string Tesselate { get; set; } = "";
        public string IncludeColor = "";
        public string AcadFile = "";
        public string ProtoclID = "";
        public string _time = "";
        public string FileType = "ACAD";
        public List<ExportEntity> _AllExportEntity = new List<ExportEntity>();
    }

    /// <summary>
    /// One exported entity: _Curve holds its geometry and _ExportedEntityType, which starts as
    /// Line, gives its kind. Every string member starts empty and Properties starts as an empty
    /// list, so a new record has no null strings.
    /// </summary>
    [Serializable]
    public class ExportEntity
    {
        public CECurve _Curve { get; set; } //Other entity derives from this base
        public ExportedEntityType _ExportedEntityType { get; set; } = ExportedEntityType.Line;
        public string Type { get; set; } = "";
        public string Units { get; set; } = "";

        public bool IsStructural { get; set; }
        public bool IsPlant3d { get; set; }
        public bool IsMesh { get; set; }

        public List<string> Properties { get; set; } = new List<string>();
        public string DisplayName { get; set; } = "";
        public string Description { get; set; } = "";
        public string PnPClass { get; set; } = "";
        public string Tag { get; set; } = "";
        public string LineNumberTag { get; set; } = "";
        public string Drawing { get; set; } = "";
        /// <summary>
        /// MappedTo is left out of the XML, so an entity read from a file has an empty MappedTo.
        /// </summary>
        [XmlIgnore]
        public string MappedTo { get; set; } = "";
        public string ErrorMessage { get; set; } = "";
    }

    /// <summary>
    /// Plant part data: class names, size record, UID, an RGB colour as three ints, the insertion
    /// Position and the port points. It derives from ViewModelBase, but its auto-properties raise
    /// no change notifications, so a view bound to it does not refresh when they change.
    /// </summary>
    [Serializable]
    public class ExportedPartData : ViewModelBase //plant3d readonly datab written to file
    {
        public bool IsPlant3d { get; set; }
        public bool IsStructural { get; set; }
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public List<string> PropNames { get; set; } = new List<string>();
        public string PnPClassName { get; set; } = "";
        public string SizeRecordId { get; set; } = "";
        public string ClassName { get; set; } = "";   
        public string UID { get; set; } = "";
         public PointXYZ Position { get; set; }
        public List<PointXYZ> Ports { get; set; } = new List<PointXYZ>();
    }


    /// <summary>
    /// _ExportedEntityType is a field with no initializer, so it starts at the enum's zero value,
    /// unlike ExportEntity where it starts as Line.
    /// </summary>
    [Serializable]
    public class AcadEntityData
    {
        public ExportedPartData _plant { get; set; } // needed to pass UID
        public List<List<StringCollection>> objData5 { get; set; } = new List<List<StringCollection>>(); // instance, property
        public ExportedEntityType _ExportedEntityType;
        public string DisplayedName { get; set; } = "";
        public string Discription { get; set; } = "";
        public string Type { get; set; } = "";
    }

    /// <summary>
    /// Plain copy of the mapping fields of an ElementMapping, with no change notifications.
    /// </summary>
    public class MapperObject
    {
        public string _MappingUID { get; set; } = "";
        /// <summary>
        /// Returns _MappingUID unchanged and builds no name, unlike ElementMapping.SetMappedName.
        /// </summary>
        public string SetMappedName()
        {
            return _MappingUID;
        }
        public string FilePath { get; set; } = "";
        public string TypeName { get; set; } = "";
        public string FamilyName { get; set; } = "";
        public string ElementType { get; set; } = "";
        public string Description { get; set; } = "";
        public string MappedTo { get; set; } = "";
        [XmlIgnore]
        public ElementType EleType { get; set; }
        /// <summary>
        /// Copies eight mapping members from ent one by one, and ent must not be null. EleType is a
        /// Revit object, so the reference is shared and not cloned; colours, Index, selection,
        /// error text and ExportEnt are not copied.
        /// </summary>
        public void SetFromElement(ElementMapping ent)
        {
            _MappingUID = ent._MappingUID;
            FilePath = ent.FilePath;
            TypeName = ent.TypeName;
            FamilyName = ent.FamilyName;
            ElementType = ent.ElementType;
            Description = ent.Description;
            MappedTo = ent.MappedTo;
            EleType = ent.EleType;
        }
    }

    /// <summary>
    /// The only constructor sets all three values, so the XYZ.Zero initializers are replaced at
    /// once, and a null pt1 or pt2 is stored as given.
    /// </summary>
    public class TempFile
    {
        public TempFile(XYZ pt1, XYZ pt2, double d)
        {
            StartPt = pt1;
            EndPt = pt2;
            diam = d;
        }
        public XYZ StartPt { set; get; } = XYZ.Zero;
        public XYZ EndPt { set; get; } = XYZ.Zero;
        public double diam { set; get; }

    }

    /// <summary>
    /// Bindable row that links one ExportEntity (ExportEnt) to a Revit target. Each notifying
    /// setter compares first and raises PropertyChanged only when the value differs, so assigning
    /// the same value twice raises nothing once; strings compare by value.
    /// </summary>
    public class ElementMapping : ViewModelBase
    {
        /// <summary>
        /// The XmlIgnore attribute covers all three colour fields of this declaration, so none of
        /// them is written.
        /// </summary>
        [XmlIgnore]
        public int RED = 0, BLUE = 0, GREEN = 0;
        /// <summary>
        /// Builds the key PnPClass-DisplayName-Type from ExportEnt; for example "Pipe", "Elbow" and
        /// "90" give "Pipe-Elbow-90". ExportEnt must be set, or a NullReferenceException is thrown,
        /// and because ExportEnt is not saved, a mapping read from XML has it null.
        /// </summary>
        public string SetMappedName() //Dec2017: to save Setting
        {
            return _ExportEnt.PnPClass + "-" + ExportEnt.DisplayName + "-" + ExportEnt.Type;
        }

        private SolidColorBrush _FillColor;
        [XmlIgnore]
        public SolidColorBrush FillColor
        {
            get
            {
                return _FillColor;
            }
            set
            {
                if (_FillColor != value)
                {
                    _FillColor = value;
                    RaisePropertyChanged(() => FillColor);
                }
            }
        }

        private int _Index;

        [XmlIgnore]
        public int Index
        {
            get
            {
                return _Index;
            }
            set
            {
                if (_Index != value)
                {
                    _Index = value;
                    RaisePropertyChanged(() => Index);
                }
            }
        }

        public string DrawingName { get; set; } = "";
        [XmlIgnore]
        public ElementId ElementId { get; set; } = new ElementId(0);
        private string _ElementType = "";
        public string ElementType
        {
            get
            {
                return _ElementType;
            }
            set
            {
                if (_ElementType != value)
                {
                    _ElementType = value;
                    RaisePropertyChanged(() => ElementType);
                }
            }
        }
        private bool _IsSelected;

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

        [XmlIgnore]
        public BuiltInCategory iCategory = BuiltInCategory.INVALID;
        private string _Description = "";
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                if (_Description != value)
                {
                    _Description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }
        private string _Position = "";

        [XmlIgnore]
        public string Position
        {
            get
            {
                return _Position;
            }
            set
            {
                if (_Position != value)
                {
                    _Position = value;
                    RaisePropertyChanged(() => Position);
                }
            }
        }
        /// <summary>
        /// Public field, so XmlSerializer writes it; SetFromElement copies it into MapperObject.
        /// </summary>
        public string _MappingUID = "";
        private string _MappedTo = "";
        public string MappedTo
        {
            get
            {
                return _MappedTo;
            }
            set
            {
                if (_MappedTo != value)
                {
                    _MappedTo = value;
                    RaisePropertyChanged(() => MappedTo);
                }
            }
        }

        [XmlIgnore]
        public ElementType EleType { get; set; }
        /// <summary>
        /// FilePath, TypeName and FamilyName are plain fields with no change notification, so bound
        /// views do not refresh when they change; XmlSerializer still writes them.
        /// </summary>
        public string FilePath = "";
        public string TypeName = "";
        public string FamilyName = "";
        private string _ErrorMessage = "";
        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                if (_ErrorMessage != value)
                {
                    _ErrorMessage = value;
                    RaisePropertyChanged(() => ErrorMessage);
                }
            }
        }

        [XmlIgnore]
        public string _Level = "";
        private ExportEntity _ExportEnt;
        
        [XmlIgnore]
        public bool bCreated = false;
        
        [XmlIgnore]
        public string UID = "";
        /// <summary>
        /// The setter compares by reference, so assigning a different ExportEntity with equal
        /// contents still raises PropertyChanged.
        /// </summary>
        [XmlIgnore]
        public ExportEntity ExportEnt
        {
            get
            {
                return _ExportEnt;
            }
            set
            {
                if (_ExportEnt != value)
                {
                    _ExportEnt = value;
                    RaisePropertyChanged(() => ExportEnt);
                }
            }
        }

    }
}
