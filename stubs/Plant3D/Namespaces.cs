// Stand-in for the Plant 3D .NET API: namespaces the plug-in imports without using any of their types (each needs one type to exist).
namespace Autodesk.ProcessPower.ACPUtils { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.AcPp3dObjectsUtils { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.P3dProjectParts { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Parts { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnID { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dCatalog { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dDataLinkManager { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnP3dPipeUI { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPDataLinks { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPObjects { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.PnPProject { internal static class NamespaceMarker { } }
namespace Autodesk.ProcessPower.Parameters { internal static class NamespaceMarker { } }
