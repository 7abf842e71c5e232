// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.GraphicsInterface): drawing contexts for jigs and transient graphics (draw nothing).
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public class WorldGeometry
    {
        public bool Draw(Autodesk.AutoCAD.DatabaseServices.Drawable value) => true;
    }

    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }
}
