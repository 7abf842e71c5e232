// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.GraphicsInterface): transient graphics (kept in a list, not drawn).
namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode { DirectShortTerm = 0, DirectTopmost = 1, Highlight = 2, Main = 3, Contrast = 4, Subcontract = 5, All = 6 }

    // Temporary graphics shown over the drawing: kept in a list, not in the drawing.
    public class TransientManager
    {
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        public System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Drawable> Transients { get; } = new System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Drawable>();

        public bool AddTransient(Autodesk.AutoCAD.DatabaseServices.Drawable drawable, TransientDrawingMode mode, int subDrawingMode, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers)
        {
            Transients.Add(drawable);
            return true;
        }

        public bool EraseTransient(Autodesk.AutoCAD.DatabaseServices.Drawable drawable, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers) => Transients.Remove(drawable);
        public void UpdateTransient(Autodesk.AutoCAD.DatabaseServices.Drawable drawable, Autodesk.AutoCAD.Geometry.IntegerCollection viewportNumbers) { }
    }
}
