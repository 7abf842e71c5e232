// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Ribbon): the ribbon palette set that holds the ribbon control.
using System;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonPaletteSet : PaletteSet
    {
        internal RibbonPaletteSet() : base("Ribbon") { }
        public RibbonControl RibbonControl { get; internal set; }
        public event EventHandler WorkspaceLoaded;
        public void RaiseWorkspaceLoaded() => WorkspaceLoaded?.Invoke(this, EventArgs.Empty);
    }

    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; private set; }
        public static event EventHandler RibbonPaletteSetCreated;

        // Stand-in addition: the host creates the ribbon (a control with the "Home" tab, shared with ComponentManager.Ribbon).
        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet != null) return RibbonPaletteSet;
            var control = ComponentManager.Ribbon ?? ComponentManager.CreateRibbon();
            RibbonPaletteSet = new RibbonPaletteSet { RibbonControl = control };
            RibbonPaletteSetCreated?.Invoke(RibbonPaletteSet, EventArgs.Empty);
            return RibbonPaletteSet;
        }
    }
}
