/*
 * Holds plain data about an exported part: its Plant class and size record, description,
 * identifiers, colour channels, position and port points. ColorData is a separate RGB record that
 * defaults to the name "White". The copy constructor lets one part's data seed another record.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FenveLor.Models;
using System;
using System.Collections.Generic;

namespace FenveLor.HelperClasses
{
    public class ColorData
    {
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public string Name { get; set; } = "White";
    }


    [Serializable()]
    public class ExportedPartData
    {
        public List<string> PropNames { get; set; } = new List<string>();
        public string PnPClassName { get; set; } = "";
        public string SizeRecordId { get; set; } = "";
        public string Description { get; set; } = "";
        public string ClassName { get; set; } = "";
        public string UID { get; set; } = "";
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ObjectId ObjectId { get; set; } = ObjectId.Null;

        public ExportedPartData()
        {
        }

        /// <summary>
        /// Shallow copy: PropNames and Ports are assigned by reference, so the copy and the source
        /// share the same lists, and adding to one list shows up in both. ObjectId is not copied,
        /// so the new record keeps ObjectId.Null.
        /// </summary>
        public ExportedPartData(ExportedPartData plnt)
        {
            PropNames = plnt.PropNames;
            PnPClassName = plnt.PnPClassName;
            SizeRecordId = plnt.SizeRecordId;
            Description = plnt.Description;
            ClassName = plnt.ClassName;
            UID = plnt.UID;
            IsPlant3d = plnt.IsPlant3d;
            IsStructural = plnt.IsStructural;
            R = plnt.R;
            G = plnt.G;
            B = plnt.B;
            Position = plnt.Position;
            Ports = plnt.Ports;
        }

        public bool IsPlant3d { get; set; }
        public bool IsStructural { get; set; }
        /// <summary>
        /// R, G and B are plain ints with no range check here.
        /// </summary>
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }
        public PointXYZ Position { get; set; }
        public List<PointXYZ> Ports { get; set; } = new List<PointXYZ>();
    }

    
}
