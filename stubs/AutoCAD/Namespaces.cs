// Stand-in for the AutoCAD .NET API: namespaces the plug-in imports without using any of their types (each needs one type to exist).
namespace Autodesk.AutoCAD.PlottingServices { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.LayerManager { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.GraphicsSystem { internal static class NamespaceMarker { } }
