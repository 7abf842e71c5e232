// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput): the editor; prompts are answered from a queue filled beforehand.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed class Editor
    {
        // The user's answers, in order, for every prompt of every editor. Empty means the user presses Esc.
        private static readonly LinkedList<PromptResult> Answers = new LinkedList<PromptResult>();

        public static void EnqueuePoint(Point3d point) => Answers.AddLast(new PromptPointResult(PromptStatus.OK, point));
        public static void EnqueueEntity(ObjectId id, Point3d pickedPoint) => Answers.AddLast(new PromptEntityResult(PromptStatus.OK, id, pickedPoint));
        public static void EnqueueSelection(params ObjectId[] ids) => Answers.AddLast(new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids)));
        public static void EnqueueString(string value) => Answers.AddLast(new PromptResult(PromptStatus.OK, value));
        public static void EnqueueKeyword(string keyword) => Answers.AddLast(new PromptResult(PromptStatus.Keyword, keyword));
        public static void EnqueueDouble(double value) => Answers.AddLast(new PromptDoubleResult(PromptStatus.OK, value));
        public static void EnqueueStatus(PromptStatus status) => Answers.AddLast(new PromptResult(status, ""));
        public static void ClearAnswers() => Answers.Clear();
        public static int PendingAnswers => Answers.Count;

        // Words typed after a command name: answers taken before the queued ones.
        internal static void TypeAhead(IEnumerable<string> words)
        {
            var node = Answers.First;
            foreach (var w in words)
            {
                var typed = new TypedAnswer(w);
                if (node == null) Answers.AddLast(typed); else Answers.AddBefore(node, typed);
            }
        }

        private static PromptResult Dequeue()
        {
            var a = Answers.First.Value;
            Answers.RemoveFirst();
            return a;
        }

        internal Editor(Document document) { Document = document; }

        public Document Document { get; }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        public bool IsQuiescent => string.IsNullOrEmpty(Document.CommandInProgress);
        /// <summary>
        /// Always false here; AutoCAD reports true while a drag is in progress.
        /// </summary>
        public bool IsDragging => false;
        public bool UseCommandLineInterface => true;

        // Stand-in addition: what the editor wrote to the command line, and the built-in commands it was asked to run.
        public List<string> Messages { get; } = new List<string>();
        public List<string> CommandLog { get; } = new List<string>();

        public void WriteMessage(string message) => Messages.Add(message);
        public void WriteMessage(string message, params object[] parameter) => Messages.Add(string.Format(message, parameter));

        private T Next<T>(PromptOptions options, Func<PromptResult, T> fromStatus) where T : PromptResult
        {
            if (options != null && !string.IsNullOrEmpty(options.Message)) WriteMessage(options.Message);
            if (Answers.Count == 0) return fromStatus(new PromptResult(PromptStatus.Cancel, ""));
            var a = Dequeue();
            if (a is TypedAnswer typed) a = typed.As(typeof(T));
            if (a is T t) return t;
            if (a.GetType() == typeof(PromptResult)) return fromStatus(a);
            throw new InvalidOperationException("Editor answer queue: the prompt wants " + typeof(T).Name + " but the next answer is " + a.GetType().Name);
        }

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));
        public PromptPointResult GetPoint(PromptPointOptions options) => Next(options, r => new PromptPointResult(r.Status, default, r.StringResult));
        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));
        /// <summary>
        /// The allowed classes set on the options are not checked here, while AutoCAD rejects a
        /// pick of another class and prompts again.
        /// </summary>
        public PromptEntityResult GetEntity(PromptEntityOptions options) => Next(options, r => new PromptEntityResult(r.Status, ObjectId.Null, default, r.StringResult));
        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions());
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            if (options != null && options.MessageForAdding != null) WriteMessage(options.MessageForAdding);
            var r = Next<PromptSelectionResult>(null, x => new PromptSelectionResult(x.Status, null, x.StringResult));
            if (r.Status != PromptStatus.OK || filter == null) return r;
            var ids = r.Value.GetObjectIds().Where(id => filter.Matches(id.Object as Entity)).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));
        public PromptResult GetString(PromptStringOptions options)
        {
            var r = Next<PromptResult>(options, x => x);
            if (r.Status == PromptStatus.OK && r.StringResult == "" && options.UseDefaultValue) return new PromptResult(PromptStatus.OK, options.DefaultValue);
            return r;
        }
        public PromptResult GetKeywords(string message, params string[] globalKeywords)
        {
            var o = new PromptKeywordOptions(message); foreach (var k in globalKeywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var r = Next<PromptResult>(options, x => x);
            if (r.Status == PromptStatus.Keyword) return new PromptResult(PromptStatus.OK, r.StringResult);
            if (r.Status == PromptStatus.OK && r.StringResult == "" && options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
            return r;
        }
        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));
        public PromptDoubleResult GetDouble(PromptDoubleOptions options) => Next(options, r => new PromptDoubleResult(r.Status, 0, r.StringResult));
        public PromptDoubleResult GetDistance(string message) => GetDistance(new PromptDistanceOptions(message));
        public PromptDoubleResult GetDistance(PromptDistanceOptions options)
        {
            // a picked point gives the distance from the base point
            if (Answers.Count > 0 && Answers.First.Value is PromptPointResult p && options.UseBasePoint)
            {
                Dequeue();
                return new PromptDoubleResult(PromptStatus.OK, options.BasePoint.DistanceTo(p.Value));
            }
            return Next(options, r => new PromptDoubleResult(r.Status, r.Status == PromptStatus.None && options.UseDefaultValue ? options.DefaultValue : 0, r.StringResult));
        }

        // Each sample of the jig takes the next answer; the drag ends with that answer's status.
        public PromptResult Drag(Jig jig)
        {
            // The sampler runs once and Update at most once, so a jig sees a single sample;
            // AutoCAD calls the sampler again for each cursor move until the user picks or
            // cancels.
            var prompts = new JigPrompts(this);
            var status = jig.RunSampler(prompts);
            if (status != SamplerStatus.Cancel) jig.RunUpdate();
            return new PromptResult(prompts.LastStatus, prompts.LastString);
        }

        // Selections made from the drawing itself.
        private IEnumerable<ObjectId> SpaceEntities()
        {
            var db = Document.Database;
            foreach (var spaceId in new[] { SymbolUtilityServices.GetBlockModelSpaceId(db), SymbolUtilityServices.GetBlockPaperSpaceId(db) })
                foreach (ObjectId id in (BlockTableRecord)spaceId.GetObject(OpenMode.ForRead))
                    yield return id;
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var ids = SpaceEntities().Where(id => filter == null || filter.Matches(id.Object as Entity)).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        private ObjectId[] _implied = new ObjectId[0];
        public PromptSelectionResult SelectImplied() =>
            _implied.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(_implied));
        public void SetImpliedSelection(ObjectId[] selectedObjects) => _implied = selectedObjects ?? new ObjectId[0];
        public void SetImpliedSelection(SelectionSet selectionSet) => _implied = selectionSet?.GetObjectIds() ?? new ObjectId[0];

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2) => SelectWindow(pt1, pt2, null);
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            var box = new Extents3d(new Point3d(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), -1e300), new Point3d(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y), 1e300));
            var ids = SpaceEntities().Where(id => id.Object is Entity e && e.Bounds is Extents3d b
                && b.MinPoint.X >= box.MinPoint.X && b.MinPoint.Y >= box.MinPoint.Y && b.MaxPoint.X <= box.MaxPoint.X && b.MaxPoint.Y <= box.MaxPoint.Y
                && (filter == null || filter.Matches(e))).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        private ViewTableRecord _view = new ViewTableRecord();
        public ViewTableRecord GetCurrentView() => (ViewTableRecord)_view.Clone();
        public void SetCurrentView(ViewTableRecord value) => _view = (ViewTableRecord)value.Clone();
        /// <summary>
        /// Regen and the four methods after it have empty bodies, so nothing is regenerated,
        /// redrawn or prompted again as AutoCAD would do.
        /// </summary>
        public void Regen() { }
        public void UpdateScreen() { }
        public void UpdateTiledViewportsFromDatabase() { }
        public void TurnForcedPickOn() { }
        public void PostCommandPrompt() { }
        /// <summary>
        /// Nothing in this stub raises PointMonitor; AutoCAD raises it as the cursor moves during
        /// point input.
        /// </summary>
        public event PointMonitorEventHandler PointMonitor;

        // Built-in commands are recorded. A name registered with [CommandMethod] starts that command; the arguments
        // after it (in this call and the next ones) answer its prompts. It runs when an empty string (Enter) ends
        // them, when another command is named, or when the command that called it ends.
        private CommandRegistry.Entry _started;
        private readonly List<object> _input = new List<object>();

        public void Command(params object[] parameter)
        {
            foreach (var p in parameter)
            {
                var s = Convert.ToString(p, System.Globalization.CultureInfo.InvariantCulture);
                CommandLog.Add(s);
                var e = p is string name && name.Length > 0 ? CommandRegistry.Find(CommandRegistry.Normalize(name)) : null;
                if (e != null) { RunStarted(); _started = e; continue; }
                if (_started == null) continue;
                _input.Add(p);
                if (s == "") RunStarted();
            }
        }

        // Runs the started command with its arguments ahead of the queued answers; those it leaves are dropped.
        internal void RunStarted()
        {
            if (_started == null) return;
            var cmd = _started;
            _started = null;
            var first = Answers.First;
            var typed = _input.Select(a => first == null ? Answers.AddLast(ToAnswer(a)) : Answers.AddBefore(first, ToAnswer(a))).ToList();
            _input.Clear();
            Document.RunCommand(cmd);
            foreach (var node in typed) if (node.List != null) Answers.Remove(node);
        }

        private static PromptResult ToAnswer(object p)
        {
            switch (p)
            {
                case Point3d pt: return new PromptPointResult(PromptStatus.OK, pt);
                case Point2d pt: return new PromptPointResult(PromptStatus.OK, new Point3d(pt.X, pt.Y, 0));
                case SelectionSet ss: return new PromptSelectionResult(PromptStatus.OK, ss);
                case ObjectId id: return new PromptEntityResult(PromptStatus.OK, id, default);
                case double d: return new PromptDoubleResult(PromptStatus.OK, d);
                case string text when text.Length > 0: return new TypedAnswer(text);
                default: return new PromptResult(PromptStatus.None, "");
            }
        }

        /// <summary>
        /// The command runs synchronously inside Command, and the returned awaiter reports
        /// completed and calls its continuation at once; in AutoCAD the await resumes only after
        /// the command has run.
        /// </summary>
        public CommandResult CommandAsync(params object[] parameter)
        {
            Command(parameter);
            return new CommandResult();
        }

        public sealed class CommandResult : INotifyCompletion
        {
            internal CommandResult() { }
            public CommandResult GetAwaiter() => this;
            public bool IsCompleted => true;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => continuation();
        }
    }

    // Text typed at a prompt: a point "x,y[,z]", a number, or a string/keyword.
    internal sealed class TypedAnswer : PromptResult
    {
        internal TypedAnswer(string text) : base(PromptStatus.OK, text) { }

        internal PromptResult As(Type wanted)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            var parts = StringResult.Split(',');
            if (wanted == typeof(PromptPointResult) && parts.Length >= 2 && parts.All(x => double.TryParse(x, System.Globalization.NumberStyles.Float, inv, out _)))
                return new PromptPointResult(PromptStatus.OK, new Point3d(double.Parse(parts[0], inv), double.Parse(parts[1], inv), parts.Length > 2 ? double.Parse(parts[2], inv) : 0));
            if (wanted == typeof(PromptDoubleResult) && double.TryParse(StringResult, System.Globalization.NumberStyles.Float, inv, out var d))
                return new PromptDoubleResult(PromptStatus.OK, d);
            return new PromptResult(wanted == typeof(PromptResult) ? PromptStatus.OK : PromptStatus.Keyword, StringResult);
        }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);
    public class PointMonitorEventArgs : EventArgs
    {
        public PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
        /// <summary>
        /// The text is dropped here; AutoCAD adds it to the cursor tooltip.
        /// </summary>
        public void AppendToolTipText(string value) { }
    }
    public class InputPointContext
    {
        public InputPointContext(Point3d computedPoint) { ComputedPoint = computedPoint; }
        public Point3d ComputedPoint { get; }
        /// <summary>
        /// Same as ComputedPoint here; in AutoCAD the raw point is the cursor position before
        /// object snaps and other adjustments.
        /// </summary>
        public Point3d RawPoint => ComputedPoint;
        /// <summary>
        /// Always empty here, unlike AutoCAD, which gives the entities under the cursor.
        /// </summary>
        public FullSubentityPath[] GetPickedEntities() => new FullSubentityPath[0];
    }
}
