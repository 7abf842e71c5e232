// Stand-in for the AutoCAD .NET API (Autodesk.AutoCAD.EditorInput): prompt options and results, selection sets and filters, jigs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { Keyword = -5005, Modeless = 5027, Other = 5028, None = 5000, OK = 5100, Error = -5001, Cancel = -5002 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }

    [Flags]
    public enum UserInputControls
    {
        GovernedByUCSDetect = 1, AcceptMouseUpAsPoint = 2, NullResponseAccepted = 8, NoZeroResponseAccepted = 16,
        NoNegativeResponseAccepted = 32, DoNotEchoCancelForCtrlC = 64, DoNotUpdateLastPoint = 128, NoDwgLimitsChecking = 256,
        GovernedByOrthoMode = 512, Accept3dCoordinates = 1024, AcceptOtherInputString = 2048, NoZDirectionOrtho = 4096,
        InitialBlankTerminatesInput = 8192, UseBasePointElevation = 16384, Accept = 1
    }

    [Flags]
    public enum CursorType { Crosshair = 0, RectangularCursor = 1, RubberBand = 2, NotRotated = 3, TargetBox = 4, RotatedCrosshair = 5, CrosshairNoRotate = 6, Invisible = 7, EntitySelect = 8, Parallelogram = 9, EntitySelectNoPersp = 10, PkfirstOrGrips = 11, CrosshairDashed = 12, NoSpecialCursor = -1 }

    public class PromptResult
    {
        public PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult ?? ""; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
        public override string ToString() => Status + " " + StringResult;
    }

    public class PromptPointResult : PromptResult
    {
        public PromptPointResult(PromptStatus status, Point3d value, string stringResult = "") : base(status, stringResult) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        public PromptEntityResult(PromptStatus status, ObjectId id, Point3d pickedPoint, string stringResult = "") : base(status, stringResult) { ObjectId = id; PickedPoint = pickedPoint; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        public PromptSelectionResult(PromptStatus status, SelectionSet value, string stringResult = "") : base(status, stringResult) { Value = value; }
        public SelectionSet Value { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        public PromptDoubleResult(PromptStatus status, double value, string stringResult = "") : base(status, stringResult) { Value = value; }
        public double Value { get; }
    }

    public class Keyword
    {
        internal Keyword(string globalName, string localName, string displayName) { GlobalName = globalName; LocalName = localName; DisplayName = displayName; }
        public string GlobalName { get; }
        public string LocalName { get; }
        public string DisplayName { get; }
    }

    public class KeywordCollection : IEnumerable
    {
        private readonly List<Keyword> _list = new List<Keyword>();
        public void Add(string globalName) => Add(globalName, globalName, globalName);
        public void Add(string globalName, string localName) => Add(globalName, localName, localName);
        public void Add(string globalName, string localName, string displayName) => _list.Add(new Keyword(globalName, localName, displayName));
        public void Clear() => _list.Clear();
        public int Count => _list.Count;
        public Keyword this[int index] => _list[index];
        public string Default { get; set; }
        public string GetDisplayString(bool showNoDefault) => "[" + string.Join("/", _list.Select(k => k.DisplayName)) + "]";
        public IEnumerator GetEnumerator() => _list.GetEnumerator();
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        /// <summary>
        /// Nothing here reads this flag: Editor writes only Message, so the keyword list is never
        /// appended as AutoCAD does when the flag is true.
        /// </summary>
        public bool AppendKeywordsToMessage { get; set; } = true;
        public bool IsReadOnly => false;
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            // The whole string becomes Message, and only the global names are added, each also
            // serving as its own local and display name; AutoCAD also reads the local names from
            // the bracketed part of the message.
            foreach (var k in globalKeywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) Keywords.Add(k);
        }
    }

    public abstract class PromptEditorOptions : PromptOptions
    {
        protected PromptEditorOptions(string message) : base(message) { }
    }

    public abstract class PromptCornerOptionsBase : PromptEditorOptions
    {
        protected PromptCornerOptionsBase(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        public bool LimitsChecked { get; set; }
    }

    public class PromptPointOptions : PromptCornerOptionsBase
    {
        public PromptPointOptions(string message) : base(message) { }
        public PromptPointOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
    }

    public class PromptEntityOptions : PromptEditorOptions
    {
        private readonly List<Type> _allowed = new List<Type>();
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        public bool AllowObjectOnLockedLayer { get; set; }
        /// <summary>
        /// Ignored here; AutoCAD shows this message when a pick is of a class that is not allowed.
        /// </summary>
        public void SetRejectMessage(string message) { }
        /// <summary>
        /// exactMatch is ignored here; in AutoCAD a true value admits only that class and not the
        /// classes derived from it.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => _allowed.Add(type);
        public void RemoveAllowedClass(Type type) => _allowed.Remove(type);
    }

    public class PromptSelectionOptions : PromptOptions
    {
        public PromptSelectionOptions() : base("") { }
        public string MessageForAdding { get; set; }
        public string MessageForRemoval { get; set; }
        public bool SingleOnly { get; set; }
        public bool SinglePickInSpace { get; set; }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool SelectEverythingInAperture { get; set; }
        public bool AllowSubSelections { get; set; }
    }

    public class PromptStringOptions : PromptEditorOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        public bool AllowSpaces { get; set; }
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
    }

    public class PromptKeywordOptions : PromptEditorOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
        public PromptKeywordOptions(string messageAndKeywords, string globalKeywords) : base(messageAndKeywords) { SetMessageAndKeywords(messageAndKeywords, globalKeywords); }
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
    }

    public abstract class PromptNumericalOptions : PromptEditorOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool AllowNone { get; set; }
        /// <summary>
        /// Editor checks neither AllowNone, AllowZero nor AllowNegative on a numeric answer, while
        /// AutoCAD rejects a disallowed value and prompts again.
        /// </summary>
        public bool AllowZero { get; set; } = true;
        public bool AllowNegative { get; set; } = true;
        public bool AllowArbitraryInput { get; set; }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }

    public class PromptDistanceOptions : PromptDoubleOptions
    {
        public PromptDistanceOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
        public bool Only2d { get; set; }
    }

    public class SelectedObject
    {
        public SelectedObject(ObjectId id, SelectionMethod method, IntPtr gsMarker) { ObjectId = id; SelectionMethod = method; }
        public ObjectId ObjectId { get; }
        public SelectionMethod SelectionMethod { get; }
    }

    public enum SelectionMethod { NonGraphical = 0, PickPoint = 1, Window = 2, Crossing = 3, Fence = 4, Unavailable = 5 }

    public class SelectionSet : IEnumerable
    {
        private readonly ObjectId[] _ids;
        public SelectionSet(ObjectId[] ids) { _ids = ids ?? new ObjectId[0]; }
        public int Count => _ids.Length;
        /// <summary>
        /// Every item reports NonGraphical here, whatever way it was selected, unlike AutoCAD,
        /// which reports the method actually used.
        /// </summary>
        public SelectedObject this[int index] => new SelectedObject(_ids[index], SelectionMethod.NonGraphical, IntPtr.Zero);
        public ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);
        public IEnumerator GetEnumerator() => _ids.Select(id => new SelectedObject(id, SelectionMethod.NonGraphical, IntPtr.Zero)).GetEnumerator();
        public void Dispose() { }
    }

    // Filters on entity type (DxfCode.Start, wildcards and commas) and layer (DxfCode.LayerName).
    public class SelectionFilter
    {
        private readonly TypedValue[] _values;
        public SelectionFilter(TypedValue[] value) { _values = value ?? new TypedValue[0]; }
        public TypedValue[] GetFilter() => (TypedValue[])_values.Clone();

        internal bool Matches(Entity e)
        {
            if (e == null) return false;
            foreach (var tv in _values)
            {
                var pattern = Convert.ToString(tv.Value);
                switch (tv.TypeCode)
                {
                    // Only these three codes are tested. Any other pair, including the -4 logical
                    // operators, is skipped and so matches every entity, unlike in AutoCAD.
                    case (short)DxfCode.Start: if (!Wild(e.GetRXClass().DxfName, pattern)) return false; break;
                    case (short)DxfCode.LayerName: if (!Wild(e.Layer, pattern)) return false; break;
                    case (short)DxfCode.ExtendedDataRegAppName: if (e.GetXDataForApplication(pattern) == null) return false; break;
                }
            }
            return true;
        }

        /// <summary>
        /// Only * and ? act as wildcards here, and each comma-separated part is tried
        /// case-insensitively. AutoCAD's patterns also take #, @, ~, bracketed ranges and other
        /// wild-card characters.
        /// </summary>
        private static bool Wild(string value, string pattern) =>
            pattern.Split(',').Any(p => Regex.IsMatch(value ?? "", "^" + Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase));
    }

    // Jigs: each call of the sampler reads the next queued answer.
    public abstract class Jig
    {
        protected abstract SamplerStatus Sampler(JigPrompts prompts);
        protected abstract bool Update();
        protected virtual DynamicDimensionDataCollection GetDynamicDimensionData(double dimScale) => null;
        protected virtual void OnDimensionValueChanged(DynamicDimensionChangedEventArgs e) { }
        internal SamplerStatus RunSampler(JigPrompts prompts) => Sampler(prompts);
        internal bool RunUpdate() => Update();
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        public Entity Entity { get; }
        public Entity GetEntity() => Entity;
    }

    public class DynamicDimensionChangedEventArgs : EventArgs
    {
        public object Value { get; set; }
        public int Index { get; set; }
    }

    public class JigPrompts
    {
        private readonly Editor _ed;
        internal JigPrompts(Editor ed) { _ed = ed; }
        internal PromptStatus LastStatus { get; private set; } = PromptStatus.Cancel;
        internal string LastString { get; private set; } = "";
        private T Keep<T>(T r) where T : PromptResult { LastStatus = r.Status; LastString = r.StringResult; return r; }

        /// <summary>
        /// Only the message reaches the editor. Base point, cursor and input controls are ignored,
        /// and an angle is a plain queued number.
        /// </summary>
        public PromptPointResult AcquirePoint(JigPromptPointOptions options) => Keep(_ed.GetPoint(new PromptPointOptions(options.Message)));
        public PromptPointResult AcquirePoint(string message) => Keep(_ed.GetPoint(new PromptPointOptions(message)));
        public PromptDoubleResult AcquireAngle(JigPromptAngleOptions options)
            => Keep(_ed.GetDouble(new PromptDoubleOptions(options.Message)));
    }

    public abstract class JigPromptOptions : PromptOptions
    {
        protected JigPromptOptions(string message) : base(message) { }
        protected JigPromptOptions() : base("") { }
        public UserInputControls UserInputControls { get; set; }
        public CursorType Cursor { get; set; }
    }

    public abstract class JigPromptGeometryOptions : JigPromptOptions
    {
        protected JigPromptGeometryOptions(string message) : base(message) { }
        protected JigPromptGeometryOptions() { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
    }

    public class JigPromptPointOptions : JigPromptGeometryOptions
    {
        public JigPromptPointOptions() { }
        public JigPromptPointOptions(string message) : base(message) { }
    }

    public class JigPromptAngleOptions : JigPromptGeometryOptions
    {
        public JigPromptAngleOptions() { }
        public JigPromptAngleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }
}
