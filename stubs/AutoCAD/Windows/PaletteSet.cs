// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.Windows): palette sets, the host window and the colour dialog, as plain objects.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides { None = 0, Left = 4096, Right = 8192, Top = 16384, Bottom = 32768 }

    public class Window
    {
        /// <summary>
        /// Always zero here, while the real property gives the window's native handle. Focus below
        /// does nothing, while the real one focuses the window.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public bool Visible { get; set; } = true;
        public string Text { get; set; } = "AutoCAD";
        public void Focus() { }
        /// <summary>
        /// Fixed at 1920 by 1080 here, whatever the screen, while the real value is the window's
        /// current size.
        /// </summary>
        public System.Drawing.Size DeviceIndependentSize => new System.Drawing.Size(1920, 1080);
    }

    public class Palette
    {
        internal Palette(string name, object content) { Name = name; Content = content; }
        public string Name { get; set; }
        // The WPF visual or Windows Forms control shown on the palette.
        public object Content { get; }
    }

    public class PaletteSet : Window
    {
        private readonly List<Palette> _palettes = new List<Palette>();
        private bool _visible;

        public PaletteSet(string name) : this(name, Guid.Empty) { }
        public PaletteSet(string name, Guid toolID) { Name = name; Id = toolID; }
        /// <summary>
        /// The stub ignores cmd, while the real class keeps it as the command that opens the set.
        /// </summary>
        public PaletteSet(string name, string cmd, Guid toolID) : this(name, toolID) { }

        public string Name { get; set; }
        public Guid Id { get; }
        public System.Drawing.Size Size { get; set; }
        public System.Drawing.Size MinimumSize { get; set; }
        public System.Drawing.Point Location { get; set; }
        public DockSides DockEnabled { get; set; }
        public DockSides Dock { get; set; }
        public bool KeepFocus { get; set; }
        public int Count => _palettes.Count;
        public Palette this[int index] => _palettes[index];
        public Palette ActivePalette { get; private set; }

        public new bool Visible
        {
            get => _visible;
            set { if (_visible == value) return; _visible = value; StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide)); }
        }

        public event PalettePersistEventHandler Load;
        public event PalettePersistEventHandler Save;
        public event PaletteSetStateEventHandler StateChanged;
        public event PaletteActivatedEventHandler PaletteActivated;

        public Palette AddVisual(string name, System.Windows.Media.Visual control) => AddPalette(name, control);
        /// <summary>
        /// The stub ignores bResizeContentToPaletteSize, while the real palette sizes the visual to
        /// fit when it is true.
        /// </summary>
        public Palette AddVisual(string name, System.Windows.Media.Visual control, bool bResizeContentToPaletteSize) => AddPalette(name, control);
        public Palette Add(string name, System.Windows.Forms.Control control) => AddPalette(name, control);

        private Palette AddPalette(string name, object content)
        {
            var p = new Palette(name, content);
            _palettes.Add(p);
            return p;
        }

        public void Activate(int index)
        {
            var old = ActivePalette;
            ActivePalette = _palettes[index];
            PaletteActivated?.Invoke(this, new PaletteActivatedEventArgs(ActivePalette, old));
        }

        // Stand-in additions: the host loads or saves the palette's persisted state.
        public void RaiseLoad() => Load?.Invoke(this, new PalettePersistEventArgs());
        public void RaiseSave() => Save?.Invoke(this, new PalettePersistEventArgs());
    }

    public enum StateEventIndex { Show = 0, Hide = 1, ThemeChange = 2 }

    public delegate void PalettePersistEventHandler(object sender, PalettePersistEventArgs e);
    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);
    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);

    public class PalettePersistEventArgs : EventArgs
    {
        public IDictionary<string, object> ConfigurationSection { get; } = new Dictionary<string, object>();
    }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex newState) { NewState = newState; }
        public StateEventIndex NewState { get; }
    }

    public class PaletteActivatedEventArgs : EventArgs
    {
        public PaletteActivatedEventArgs(Palette activated, Palette deactivated) { Activated = activated; Deactivated = deactivated; }
        public Palette Activated { get; }
        public Palette Deactivated { get; }
    }

    // The host's colour picker: answers come from a queue the host or a test fills; none means Cancel.
    public class ColorDialog
    {
        public static Queue<Color> Answers { get; } = new Queue<Color>();
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByAci, 7);
        /// <summary>
        /// No effect here, while the real dialog offers ByBlock and ByLayer choices when it is set.
        /// </summary>
        public bool IncludeByBlockByLayer { get; set; }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            if (Answers.Count == 0) return System.Windows.Forms.DialogResult.Cancel;
            Color = Answers.Dequeue();
            return System.Windows.Forms.DialogResult.OK;
        }
    }
}
