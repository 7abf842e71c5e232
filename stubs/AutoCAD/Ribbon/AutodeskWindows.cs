// Stand-in for the AutoCAD ribbon API (Autodesk.Windows): tabs, panels and buttons as plain objects holding what they are given.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; private set; }
        public static event EventHandler ItemInitialized;

        // Stand-in addition: builds the ribbon control with the host's own "Home" tab.
        public static RibbonControl CreateRibbon()
        {
            if (Ribbon != null) return Ribbon;
            Ribbon = new RibbonControl();
            Ribbon.Tabs.Add(new RibbonTab { Title = "Home", Id = "ACAD.ID_TabHome3D", Name = "Home" });
            ItemInitialized?.Invoke(Ribbon, EventArgs.Empty);
            return Ribbon;
        }
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
        /// <summary>
        /// Only stores the tab. Setting it neither changes any tab's IsActive nor switches what is
        /// shown, and setting IsActive on a tab leaves it unchanged, whereas the real ribbon keeps
        /// the two in step.
        /// </summary>
        public RibbonTab ActiveTab { get; set; }
        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(t => t.Id == id);
    }

    public class RibbonTab
    {
        private string _automationName;
        public string Title { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsActive { get; set; }
        public string AutomationName { get => _automationName ?? Title ?? ""; set => _automationName = value; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public ObservableCollection<RibbonItem> Items { get; } = new ObservableCollection<RibbonItem>();
    }

    public enum RibbonItemSize { Standard = 0, Large = 1 }

    // WPF-typed values are kept in object fields so that the items can be made where WPF does not run.
    public class RibbonItem
    {
        private object _image, _largeImage, _orientation;
        public string Text { get; set; }
        public string Name { get; set; }
        public string Id { get; set; }
        public object ToolTip { get; set; }
        public string Description { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public RibbonItemSize Size { get; set; }
        public double Width { get; set; }
        public object Tag { get; set; }
        public System.Windows.Media.ImageSource Image { get => (System.Windows.Media.ImageSource)_image; set => _image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => (System.Windows.Media.ImageSource)_largeImage; set => _largeImage = value; }
        public System.Windows.Controls.Orientation Orientation
        {
            get => _orientation == null ? System.Windows.Controls.Orientation.Horizontal : (System.Windows.Controls.Orientation)_orientation;
            set => _orientation = value;
        }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }
        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        // Stand-in addition: what a click does (runs the command handler with this button).
        public void Click()
        {
            if (CommandHandler != null && CommandHandler.CanExecute(this)) CommandHandler.Execute(this);
        }
    }

    public class RibbonLabel : RibbonItem { }
    public class RibbonSeparator : RibbonItem { }
    public class RibbonRowBreak : RibbonItem { }
}
