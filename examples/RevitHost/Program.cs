// RevitHost: plays Revit for the PLANTo3 plug-in (start-up, panes, the external commands named on the command line, shut-down).
using System;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using RevitStandIn;

namespace RevitHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The plug-in is reached by name, as Revit does from its .addin manifest; a type that cannot load here
            // (its WPF parts, absent under Mono) is reported instead of stopping the host.
            Assembly plugin = Assembly.Load("PLANTo3Revit");
            var app = new Application();
            UIControlledApplication uicApp = Host.StartSession(app);

            IExternalApplication external = null;
            Step("OnStartup", () =>
            {
                external = (IExternalApplication)Activator.CreateInstance(plugin.GetType("FenveLor.PLANTo3Application", true));
                Console.WriteLine("OnStartup: " + external.OnStartup(uicApp));
            });
            foreach (var tab in Host.RibbonTabs(uicApp))
                foreach (var panel in uicApp.GetRibbonPanels(tab))
                    foreach (PushButton b in panel.GetItems().OfType<PushButton>())
                        Console.WriteLine($"  ribbon {tab}/{panel.Name}: {b.Name} \"{b.ItemText}\" -> {b.ClassName}");

            Step("ApplicationInitialized", () => Host.RaiseApplicationInitialized(uicApp));
            foreach (var pane in Host.DockablePanes(Host.CurrentUIApplication))
                Console.WriteLine($"  pane {pane.Id.Guid}: {pane.GetTitle()}");

            var doc = Host.NewProject(Host.CurrentUIApplication, "Project1");
            Console.WriteLine($"Document '{doc.Title}' active, {Host.Elements(doc).Count} elements");

            foreach (string name in args)
            {
                // a command is named by its class (FenveLor.Commands.<name>) or by its full name
                Type type = plugin.GetType(name, false) ?? plugin.GetType("FenveLor.Commands." + name, false);
                if (type == null)
                {
                    Console.WriteLine($"{name}: no such command class");
                    continue;
                }
                Step(name, () =>
                {
                    int before = Host.Elements(doc).Count;
                    var result = Host.RunCommand((IExternalCommand)Activator.CreateInstance(type), Host.CurrentUIApplication, out string message);
                    Console.WriteLine($"{name}: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}; elements {before} -> {Host.Elements(doc).Count}");
                });
            }

            Step("OnShutdown", () => { if (external != null) Console.WriteLine("OnShutdown: " + external.OnShutdown(uicApp)); });
            return 0;
        }

        private static void Step(string what, Action action)
        {
            try { action(); }
            catch (Exception ex)
            {
                var e = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                Console.WriteLine($"{what}: {e.GetType().Name}: {e.Message}");
            }
        }
    }
}
