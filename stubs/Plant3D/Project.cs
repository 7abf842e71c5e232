// Stand-in for the Plant 3D .NET API (Autodesk.ProcessPower.PlantInstance, ProjectManager): the current project and its parts.
using System;
using System.Collections.Generic;
using Autodesk.ProcessPower.DataLinks;
using Autodesk.ProcessPower.ProjectManager;

namespace Autodesk.ProcessPower.ProjectManager
{
    public class Project
    {
        public Project(string name, PlantProject owner) { ProjectName = name; OwnerPlantProject = owner; DataLinksManager = new DataLinksManager(System.IO.Path.Combine(owner?.ProjectFolderPath ?? "", name + ".dcf")); }
        public string ProjectName { get; }
        public PlantProject OwnerPlantProject { get; }
        public DataLinksManager DataLinksManager { get; }
        public string ProjectFolderPath => OwnerPlantProject?.ProjectFolderPath ?? "";
    }

    public class PlantProject : Project
    {
        public PlantProject(string name, string folder) : base(name, null)
        {
            _folder = folder;
            foreach (var part in new[] { "Piping", "PnId", "Ortho", "Iso" }) ProjectParts.Add(part, new Project(part, this));
        }
        private readonly string _folder;
        public new string ProjectFolderPath => _folder;
        public Dictionary<string, Project> ProjectParts { get; } = new Dictionary<string, Project>(StringComparer.OrdinalIgnoreCase);
        public string Name => ProjectName;
    }

    public static class PnPProjectUtils
    {
        /// <summary>
        /// Always gives the Piping part of the current project, whatever drawing is open; the Plant
        /// 3D call returns the part the current document belongs to.
        /// </summary>
        public static Project GetProjectPartForCurrentDocument() => PlantInstance.PlantApplication.CurrentProject?.ProjectParts["Piping"];
    }
}

namespace Autodesk.ProcessPower.PlantInstance
{
    public static class PlantApplication
    {
        // The open project; a stand-in project until the host or a test sets another (null: plain AutoCAD).
        public static PlantProject CurrentProject { get; set; } = new PlantProject("Project", System.IO.Path.GetTempPath());
    }
}
