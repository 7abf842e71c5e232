// Revit stand-in's host API (not part of the Revit API): what the host example or a test sets up, feeds and reads back.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace RevitStandIn
{
    public static class Host
    {
        /// <summary>The running UIApplication; ExternalEvent.Raise runs its handler with it.</summary>
        public static UIApplication CurrentUIApplication { get; set; }

        /// <summary>Answers for the user's next picks/dialogs: Element, ElementId, Reference or a list of them (PickObject/PickObjects),
        /// XYZ (PickPoint), Color (ColorSelectionDialog). An empty queue at a pick is the user pressing Esc.</summary>
        public static Queue<object> Input { get; } = new Queue<object>();

        /// <summary>The prompts of the picks asked so far.</summary>
        public static List<string> Prompts { get; } = new List<string>();

        /// <summary>Starts a Revit session: the UIControlledApplication given to OnStartup; CurrentUIApplication is set to the same session.</summary>
        public static UIControlledApplication StartSession(Application app = null)
        {
            app = app ?? new Application();
            CurrentUIApplication = new UIApplication(app);
            return new UIControlledApplication(app);
        }

        /// <summary>Raises ControlledApplication.ApplicationInitialized (start-up done).</summary>
        public static void RaiseApplicationInitialized(UIControlledApplication app) => app.ControlledApplication.RaiseApplicationInitialized();

        /// <summary>A new project document made active in the UI application, with what a project template holds: 3D, floor plan
        /// and structural plan view types, a text note type, the "&lt;Solid fill&gt;" fill pattern and one level at elevation 0
        /// ("Level 1") whose plan is the active view.</summary>
        public static Document NewProject(UIApplication uiapp, string title = "Project1")
        {
            var doc = new Document(uiapp.Application, title);
            Seed(doc, () =>
            {
                new ViewFamilyType(doc, ViewFamily.ThreeDimensional, "3D View");
                var fp = new ViewFamilyType(doc, ViewFamily.FloorPlan, "Floor Plan");
                new ViewFamilyType(doc, ViewFamily.StructuralPlan, "Structural Plan");
                new TextNoteType(doc, "2.5mm Arial");
                new FillPatternElement(doc, "<Solid fill>");
                var level = Level.Create(doc, 0); level.Name = "Level 1";
                doc.ActiveView = ViewPlan.Create(doc, fp.Id, level.Id);
            });
            Activate(uiapp, doc);
            return doc;
        }

        /// <summary>Makes the document the active UIDocument of the session (raises ViewActivated).</summary>
        public static UIDocument Activate(UIApplication uiapp, Document doc)
        {
            var s = Session.Of(uiapp.Application);
            s.ActiveUIDocument = new UIDocument(doc);
            RaiseViewActivated(doc, null, doc.ActiveView);
            return s.ActiveUIDocument;
        }

        /// <summary>The command data Revit hands an IExternalCommand.</summary>
        public static ExternalCommandData CommandData(UIApplication uiapp) => new ExternalCommandData(uiapp);

        /// <summary>Runs an IExternalCommand as a ribbon button does.</summary>
        public static Result RunCommand(IExternalCommand command, UIApplication uiapp, out string message)
        {
            message = "";
            return command.Execute(CommandData(uiapp), ref message, new ElementSet());
        }

        public static void RaiseIdling()
        {
            if (CurrentUIApplication == null) return;
            Session.Of(CurrentUIApplication.Application).Idling?.Invoke(CurrentUIApplication, new IdlingEventArgs());
        }

        internal static void RaiseViewActivated(Document doc, View previous, View current)
        {
            var app = CurrentUIApplication;
            if (app == null || app.Application != doc.Application) return;
            Session.Of(app.Application).ViewActivated?.Invoke(app, new ViewActivatedEventArgs(doc, previous, current));
        }

        // ---- reading the store ----
        /// <summary>All elements of the document, in creation order (types included).</summary>
        public static IList<Element> Elements(Document doc) => doc.Elements.ToList();
        public static IList<T> Elements<T>(Document doc) where T : Element => doc.Elements.OfType<T>().ToList();
        public static IList<string> RibbonTabs(UIControlledApplication app) => Session.Of(app.ControlledApplication.App).Tabs.ToList();
        public static IList<DockablePane> DockablePanes(UIApplication app) => Session.Of(app.Application).Panes.Values.ToList();
        public static Reference ReferenceTo(Element e, XYZ point) => new Reference(e) { GlobalPoint = point };
        public static IList<ElementId> ShownElements(UIDocument uidoc) => uidoc.LastShown.ToList();

        // ---- putting the project's content in place (what a Revit template or the user would have) ----
        public static PipeType AddPipeType(Document doc, string name) => Seed(doc, () => new PipeType(doc, name));
        public static PipingSystemType AddPipingSystemType(Document doc, string name) => Seed(doc, () => new PipingSystemType(doc, name));
        public static PipeSegment AddPipeSegment(Document doc, string name, params MEPSize[] sizes) =>
            Seed(doc, () => { var s = new PipeSegment(doc, name); foreach (var z in sizes) s.AddSize(z); return s; });
        public static WallType AddWallType(Document doc, string name, double width) => Seed(doc, () => new WallType(doc, name, width));
        public static FloorType AddFloorType(Document doc, string name) => Seed(doc, () => new FloorType(doc, name));
        public static TextNoteType AddTextNoteType(Document doc, string name) => Seed(doc, () => new TextNoteType(doc, name));
        public static ViewFamilyType AddViewFamilyType(Document doc, ViewFamily family, string name) => Seed(doc, () => new ViewFamilyType(doc, family, name));

        /// <summary>A loaded family of the category with one (active) symbol per type name.</summary>
        public static Family AddFamily(Document doc, string name, BuiltInCategory category, params string[] typeNames) => Seed(doc, () =>
        {
            var f = new Family(doc, name);
            f.Category = doc.Settings.Categories.get_Item(category);
            foreach (var t in typeNames.DefaultIfEmpty(name)) new FamilySymbol(doc, f, t).Activate();
            return f;
        });

        private static T Seed<T>(Document doc, Func<T> make)
        {
            doc.OpenTransactions++;
            try { return make(); }
            finally { doc.OpenTransactions--; }
        }
        private static void Seed(Document doc, Action make) => Seed<object>(doc, () => { make(); return null; });
    }
}
