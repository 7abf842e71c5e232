/*
 * Serializable settings for exporting drawings to IFC. They hold file and folder locations, output
 * options, property and entity filter lists, and the list of drawings to process. Each DrawingData
 * entry pairs a DWG path with its SourceType.
 */
using System;
using System.Collections.Generic;
using PnP = Autodesk.ProcessPower.ProjectManager.Project;

namespace FenveLor.Models
{
    [Serializable]
    public class DrawingData
    {
        public string DWGPath { get; set; } = "";
        /// <summary>
        /// A public field rather than a property, so it is still part of the serialized state.
        /// </summary>
        public SourceType _SourceType;
    }    
    [Serializable]
    public class IFCCloudSettings
    { 
        public string IFCoutAppToLoad { get; set; } = "";
        public string LogFilesFolder { get; set; } = "";
        public string AutoCADLocation { get; set; } = "";
        public string IFCFolderLocation { get; set; } = "";
        public string ConfigFileName { get; set; } = "";
        public string ConfigFilePath { get; set; } = "";
        /// <summary>
        /// The default of 1 leaves values unchanged when they are multiplied by it.
        /// </summary>
        public double UnitMultiplier { get; set; } = 1;
        public bool ShowColor { get; set; } = true;
        public bool UseMeshing { get; set; } = true;
        public bool IncludeAcadEntities { get; set; } = true;
        public bool DeleteDownloads { get; set; } = true;
        public List<string> PropList { get; set; } = new List<string>();
        public List<string> EntityList { get; set; } = new List<string>();
        public bool PlaceIFCFileInSameFolder { get; set; }
        public bool ExportAllinFolder { get; set; }
        public bool CombineFiles { get; set; }
        /// <summary>
        /// The drawing list starts empty and is a public field, not a property. Each entry carries
        /// its own SourceType next to the settings-wide _SourceType.
        /// </summary>
        public List<DrawingData> _DrawingDataCol = new List<DrawingData>();
        public SourceType _SourceType; 
    }
}
