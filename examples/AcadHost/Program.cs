// The start of the AutoCAD plug-in: plays AutoCAD with one drawing, loads the plug-in, runs the commands named on the command line.
using System;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcadHost
{
    /// <summary>
    /// Stands in for AutoCAD with one open drawing so the plug-in can be loaded and driven from the
    /// command line. Main sets up WPF type names, Plant 3D commands, the drawing and the ribbon
    /// before the plug-in's Initialize runs. It then lists the ribbon and sends each argument to
    /// the drawing as command input. Print echoes and clears the editor's messages after each step.
    /// The exit code is 1 only when the loader object could not be created.
    /// </summary>
    public static class Program
    {
        // Usage: AcadHost "._Plo3Units " "._Plo3Export " ...
        public static int Main(string[] args)
        {
            // Mono has no WPF: the plug-in's classes that name WPF types load against empty ones.
            WpfTypes.TypeNames.Install();
            // Plant 3D's own commands come with the host.
            foreach (System.Reflection.MethodInfo m in typeof(Autodesk.ProcessPower.PnP3dObjects.PlantCommands).GetMethods())
                Autodesk.AutoCAD.ApplicationServices.CommandRegistry.Register(m);
            // The drawing must exist before Initialize, which may read the active document.
            Document doc = Application.DocumentManager.Add("acad.dwt");
            RibbonServices.CreateRibbonPaletteSet();

            Autodesk.AutoCAD.Runtime.IExtensionApplication loader = null;
            try
            {
                loader = CreateLoader();
                loader.Initialize();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Plug-in not loaded: " + ex.GetType().Name + ": " + ex.Message);
            }
            // Idle handlers added during Initialize get to run before the ribbon is listed.
            Application.RaiseIdle();

            foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
            {
                Console.WriteLine("Ribbon tab: " + tab.Title);
                foreach (RibbonPanel panel in tab.Panels)
                    foreach (RibbonItem item in panel.Source.Items)
                        Console.WriteLine("  " + panel.Source.Title + " / " + item.Text + (item is RibbonButton b ? "  -> " + b.CommandParameter : ""));
            }
            // Print clears the messages it writes, so each later call shows only new output.
            Print(doc);

            foreach (string command in args)
            {
                Console.WriteLine("Command: " + command.Trim());
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute(command, true, false, false);
                Print(doc);
            }

            loader?.Terminate();
            Print(doc);
            // A failed Initialize still leaves loader set, so it returns 0.
            return loader == null ? 1 : 0;
        }

        /// <summary>
        /// Kept out of Main so a load failure of the plug-in class is thrown inside the try.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Autodesk.AutoCAD.Runtime.IExtensionApplication CreateLoader() => new FenveLor.garbeliaAutoAppLoader();

        private static void Print(Document doc)
        {
            foreach (string message in doc.Editor.Messages)
                Console.WriteLine("  " + message.Trim());
            doc.Editor.Messages.Clear();
        }
    }
}
