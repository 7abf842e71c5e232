/*
 * Defines the serializable records that carry drawing content out of AutoCAD. ExportEntity
 * describes one exported object: its type flags, its properties, its nozzle data, and a CECurve
 * holding its geometry. AcadEntityExportedFile groups AcadEntityData entries with file settings,
 * an origin and contact points. Each AcadEntityData pairs naming text with an ExportedPartData and
 * a nested table of string collections.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FenveLor.HelperClasses;
using FenveLor.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Security.Cryptography;
using Autodesk.ProcessPower.DataLinks;


namespace FenveLor.HelperClasses
{
    [Serializable()]
    public class AcadEntityData
    {
        public string Discription { get; set; } = "";
        public string DisplayedName { get; set; } = "";
        public ExportedPartData _plant;
        /// <summary>
        /// Nested lists of string collections, starting empty; the same shape is passed to the CE
        /// geometry constructors as objData5.
        /// </summary>
        public List<List<StringCollection>> objData5 = new List<List<StringCollection>>();
    }


    [Serializable()]
    public class AcadEntityExportedFile
    {
        public string Tesselate { get; set; } = "";
        public string FileType { get; set; } = "";
        public string Units { get; set; } = "";
        public PointXYZ Origin { get; set; }
        public List<PointXYZ> ContactPoints { get; set; }
        public List<AcadEntityData> _AcadEntityDataCol;
    }

    [Serializable()]
    public class ExportEntity
    {
        /// <summary>
        /// XmlIgnore keeps the id and the matrix out of XmlSerializer output, so after an XML round
        /// trip they come back as their initializer values, ObjectId.Null and Identity.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ObjectId ID { get; set; } = ObjectId.Null;
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Matrix3d Mat { get; set; } = Matrix3d.Identity;
        public string Level { get; set; } = "";
        public CECurve _Curve { get; set; }
        /// <summary>
        /// Starts as Line until a caller sets the actual entity type.
        /// </summary>
        public ExportedEntityType _ExportedEntityType { get; set; } = ExportedEntityType.Line;
        public string Type { get; set; } = "";
        public List<string> Properties { get; set; } = new List<string>();
        public List<NozzleData> NozzlesProperties { get; set; } = new List<NozzleData>();
        public bool IsStructural { get; set; }
        public bool IsPlant3d { get; set; }
        public bool IsMesh { get; set; }
        public string Units { get; set; } = "";
        public string DisplayName { get; set; } = "";
        public string Description { get; set; } = "";
        public string PnPClass { get; set; } = "";
        public string Tag { get; set; } = "";
        public string LineNumberTag { get; set; } = "";
        /// <summary>
        /// Left out of XML, so a deserialized entity always reads IsBlock as false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsBlock { get; set; }
        public string Drawing { get; set; } = "";
    }
}
