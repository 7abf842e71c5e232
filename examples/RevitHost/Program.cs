// RevitHost: plays Revit for the PLANTo3 plug-in: loads it from its .addin manifest, starts it, opens one project,
// runs the external commands named on the command line and shuts it down.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitStandIn;

namespace RevitHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Mono has no WPF: the plug-in's classes that name WPF types load only with this in place.
            WpfTypes.TypeNames.Install();

            // Revit reads the add-in manifest: the assembly and the IExternalApplication class in it.
            XElement addIn = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PLANTo3.addin")).Root.Element("AddIn");
            Assembly plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)addIn.Element("Assembly")));
            var application = (IExternalApplication)Activator.CreateInstance(plugin.GetType((string)addIn.Element("FullClassName"), true));

            UIControlledApplication uicApp = Host.StartSession(new Application());
            UIApplication uiapp = Host.CurrentUIApplication;
            Step("OnStartup", () => Console.WriteLine("OnStartup: " + application.OnStartup(uicApp)));
            foreach (string tab in Host.RibbonTabs(uicApp))
                foreach (RibbonPanel panel in uicApp.GetRibbonPanels(tab))
                    Console.WriteLine($"  ribbon {tab}/{panel.Name}: " + string.Join(", ",
                        panel.GetItems().OfType<PushButton>().Select(b => $"{b.ItemText} -> {b.ClassName}").DefaultIfEmpty("no buttons")));

            Step("ApplicationInitialized", () => Host.RaiseApplicationInitialized(uicApp));
            Console.WriteLine("ApplicationInitialized: panes registered: " +
                string.Join(", ", Host.DockablePanes(uiapp).Select(p => p.GetTitle()).DefaultIfEmpty("none")));

            // The user opens a project: Revit raises DocumentOpened, then ViewActivated for its first view.
            Host.CurrentUIApplication = null; // no session current: the stand-in raises no view events while the document is made
            Document doc = Host.NewProject(uiapp, "Project1");
            Host.CurrentUIApplication = uiapp;
            Step("DocumentOpened", () => uiapp.Application.RaiseDocumentOpened(doc));
            Step("ViewActivated", () => Host.Activate(uiapp, doc));
            Console.WriteLine($"Document '{doc.Title}' open, view '{doc.ActiveView.Name}', {Host.Elements(doc).Count} elements");

            foreach (string name in args)
            {
                // A command is named by its class, as a ribbon button names it.
                Type type = plugin.GetType(name, false) ?? plugin.GetTypes().FirstOrDefault(t => t.Name == name);
                if (type == null || !typeof(IExternalCommand).IsAssignableFrom(type))
                {
                    Console.WriteLine($"{name}: no such external command");
                    continue;
                }
                Step(name, () =>
                {
                    Result result = Host.RunCommand((IExternalCommand)Activator.CreateInstance(type), uiapp, out string message);
                    Console.WriteLine($"{name}: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}; " +
                        $"view '{doc.ActiveView.Name}', {Host.Elements(doc).Count} elements");
                });
            }

            Step("OnShutdown", () => Console.WriteLine("OnShutdown: " + application.OnShutdown(uicApp)));
            return 0;
        }

        /// <summary>What Revit does with an exception that leaves the add-in: reports it and goes on.</summary>
        private static void Step(string what, Action action)
        {
            try { action(); }
            catch (Exception e) { Console.WriteLine($"{what}: {e.GetType().Name}: {e.Message}"); }
        }
    }
}
