// Stand-in for the Plant 3D .NET API (Autodesk.ProcessPower.P3dUI, PnP3dPipeSupport, PnP3dEquipment): routing settings, supports, nozzles.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PartsRepository;
using Autodesk.ProcessPower.PnP3dObjects;

namespace Autodesk.ProcessPower.P3dUI
{
    public class PipeLineGroupData
    {
        public PipeLineGroupData(string number) { Number = number; }
        public string Number { get; }
        public override string ToString() => Number;
    }

    // The routing settings of the Plant 3D user interface (current spec, size, line number...), shared by all instances.
    public class UISettings
    {
        public enum SettingType { Spec = 0, Size = 1, LineNumber = 2, Label = 3, Justification = 4 }
        public enum JustType { Center = 0, Bottom = 1, Top = 2, Left = 3, Right = 4 }

        private static string _spec = "", _size = "", _line = "";
        private static JustType _just = JustType.Center;

        // Stand-in addition: the line numbers of the project.
        public static List<string> LineNumbers { get; } = new List<string>();

        public string CurrentSpec { get => _spec; set => _spec = value; }
        public string CurrentSize { get => _size; set => _size = value; }
        public string CurrentLineNumber { get => _line; set => _line = value; }
        public JustType Justification { get => _just; set => _just = value; }

        public StringCollection AllSpecs() => SpecManager.GetSpecManager().SpecNames;

        public StringCollection GetAllSizesFromSpecName(string specName)
        {
            var s = new StringCollection();
            foreach (var p in SpecManager.GetSpecManager().SelectParts(specName, null))
                if (!s.Contains(p.NominalDiameter.DisplayString)) s.Add(p.NominalDiameter.DisplayString);
            return s;
        }

        /// <summary>
        /// includeUnassigned is ignored here, so the result never has an extra entry for unassigned
        /// lines; Plant 3D adds one when it is true.
        /// </summary>
        public PipeLineGroupData[] AllPipingLineNumbers(bool includeUnassigned) => LineNumbers.Select(n => new PipeLineGroupData(n)).ToArray();
    }
}

namespace Autodesk.ProcessPower.PnP3dPipeSupport
{
    public class ParameterInfo
    {
        public ParameterInfo(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; set; }
    }

    public class ParameterList : List<ParameterInfo>
    {
        public ParameterInfo this[string name] => this.FirstOrDefault(p => p.Name == name);
    }

    // A support script of the catalog.
    public class SupportInfo
    {
        public SupportInfo(string name, string groupDescription, string scriptDescription) { Name = name; FullName = name; GroupDescription = groupDescription; ScriptDescription = scriptDescription; }
        public string Name { get; }
        public string FullName { get; }
        public string GroupDescription { get; }
        public string ScriptDescription { get; }
        public ParameterList Parameters { get; } = new ParameterList();
        public NominalDiameter NominalDiameter { get; private set; }
        public void InitParameterList(NominalDiameter nd) => NominalDiameter = nd;
    }

    public static class SupportHelper
    {
        // Stand-in addition: the host or a test fills the support scripts of the catalog.
        public static List<SupportInfo> Scripts { get; } = new List<SupportInfo>();
        private static readonly Dictionary<ObjectId, ParameterList> Params = new Dictionary<ObjectId, ParameterList>();
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Support, ParameterList> Created = new System.Runtime.CompilerServices.ConditionalWeakTable<Support, ParameterList>();
        private static readonly Dictionary<ObjectId, ObjectId> Connected = new Dictionary<ObjectId, ObjectId>();

        public static Support CreateSupportEntity(SupportInfo info, Database db, ref PartSizeProperties part)
        {
            part = part ?? new PartSizeProperties { Type = "Support", NominalDiameter = info.NominalDiameter ?? new NominalDiameter() };
            var s = new Support { PartSizeProperties = part };
            s.PartSizeProperties.SetPropValue("ScriptName", info.Name);
            var l = new ParameterList();
            l.AddRange(info.Parameters.Select(p => new ParameterInfo(p.Name, p.Value)));
            Created.Add(s, l);
            return s;
        }

        public static ParameterList GetSupportParameters(ObjectId supportId)
        {
            if (Params.TryGetValue(supportId, out var l)) return l;
            var s = supportId.GetObject(OpenMode.ForRead) as Support;
            l = new ParameterList();
            if (s != null && Created.TryGetValue(s, out var own)) l.AddRange(own);
            Params[supportId] = l;
            return l;
        }

        public static void UpdateSupportEntity(ObjectId supportId, ParameterList parameters) => Params[supportId] = parameters;
        public static void ConnectSupport(ObjectId supportId, ObjectId pipeId) => Connected[supportId] = pipeId;
        public static void CutSupport(ObjectId supportId, ObjectId pipeId) => Connected[supportId] = pipeId;
        public static ObjectId GetConnectedPart(ObjectId supportId) => Connected.TryGetValue(supportId, out var id) ? id : ObjectId.Null;
    }
}

namespace Autodesk.ProcessPower.PnP3dEquipment
{
    public static class UIWrapper
    {
        // Position and direction of the equipment's nozzle (its process port) number index.
        public static void getNozzleLocation(ObjectId equipmentId, int index, out Point3d position, out Vector3d direction)
        {
            var e = (PnP3dObjects.Part)equipmentId.GetObject(OpenMode.ForRead);
            var ports = e.GetPorts(PortType.Process);
            position = index < ports.Count ? ports[index].Position : e.Position;
            direction = index < ports.Count ? ports[index].Direction : Vector3d.ZAxis;
        }
    }
}
