// Revit API stand-in: Document, the in-memory element store (elements by id, transactions, family loading).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly Dictionary<long, Element> _store = new Dictionary<long, Element>();
        private readonly List<long> _order = new List<long>();
        private long _nextId = 100000;
        internal int OpenTransactions;
        internal readonly List<Element> Created = new List<Element>();
        internal readonly List<Element> Deleted = new List<Element>();
        internal readonly HashSet<ElementId> Modified = new HashSet<ElementId>();

        /// <summary>Stand-in: family documents saved with SaveAs, by full path, so LoadFamily can read them back.</summary>
        internal static readonly Dictionary<string, Document> SavedFamilies = new Dictionary<string, Document>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Stand-in: a new empty project (or family) document of the given application.</summary>
        public Document(Application application, string title, bool isFamilyDocument = false)
        {
            Application = application ?? new Application();
            Title = title;
            IsFamilyDocument = isFamilyDocument;
            Create = new Creation.Document(this);
            FamilyCreate = isFamilyDocument ? new Creation.FamilyItemFactory(this) : null;
            if (isFamilyDocument) FamilyManager = new FamilyManager(this);
            Application.Documents.Insert(this);
        }

        public Application Application { get; }
        public string Title { get; internal set; }
        public string PathName { get; internal set; } = "";
        public bool IsFamilyDocument { get; }
        public bool IsModifiable => OpenTransactions > 0;
        public bool IsReadOnly => false;
        public bool IsValidObject { get; internal set; } = true;
        public Creation.Document Create { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        public FamilyManager FamilyManager { get; }
        public Family OwnerFamily { get; internal set; }
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; } = new BindingMap();
        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.IMPERIAL;
        private Units _units = new Units(UnitSystem.Imperial);
        public Units GetUnits() => _units;

        /// <summary>Stand-in: the view the user works in; UIDocument.ActiveView reads and writes it.</summary>
        public View ActiveView { get; set; }

        // ---- the store ----
        internal IEnumerable<Element> Elements => _order.Select(id => _store[id]).ToList();
        internal bool Contains(ElementId id) => id != null && _store.ContainsKey(id.Value);

        internal void CheckModifiable()
        {
            if (!IsModifiable)
                throw new Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
        }

        internal void AddElement(Element element, BuiltInCategory category)
        {
            CheckModifiable();
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            element.Category = Settings.Categories.get_Item(category);
            _store[element.Id.Value] = element;
            _order.Add(element.Id.Value);
            Created.Add(element);
        }

        public Element GetElement(ElementId id) => id != null && _store.TryGetValue(id.Value, out var e) ? e : null;
        public Element GetElement(string uniqueId) => _store.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            CheckModifiable();
            var deleted = new List<ElementId>();
            if (!_store.TryGetValue(elementId.Value, out var e))
                throw new Exceptions.ArgumentException("The element does not exist in the document.");
            DeleteOne(e, deleted);
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            CheckModifiable();
            var deleted = new List<ElementId>();
            foreach (var id in elementIds.ToList())
                if (_store.TryGetValue(id.Value, out var e)) DeleteOne(e, deleted);
            return deleted;
        }

        private void DeleteOne(Element e, List<ElementId> deleted)
        {
            if (!_store.ContainsKey(e.Id.Value)) return;
            _store.Remove(e.Id.Value);
            _order.Remove(e.Id.Value);
            Deleted.Add(e);
            deleted.Add(e.Id);
            // dependants go with their host / type / family
            foreach (var d in _store.Values.Where(x => x.HostElement == e || x.GetTypeId() == e.Id ||
                         (x is FamilySymbol fs && fs.Family == e) || (x is FamilyInstance fi && fi.SuperComponent == e)).ToList())
                DeleteOne(d, deleted);
            if (e is MEPCurve || e is FamilyInstance)
                foreach (Connector c in e.ConnectorsOf()) foreach (var other in c.ConnectedTo.ToList()) c.DisconnectFrom(other);
        }

        internal void Restore(Element e)
        {
            if (_store.ContainsKey(e.Id.Value)) return;
            _store[e.Id.Value] = e;
            _order.Add(e.Id.Value);
        }

        internal void Remove(Element e)
        {
            _store.Remove(e.Id.Value);
            _order.Remove(e.Id.Value);
        }

        public void Regenerate()
        {
            CheckModifiable();
            Regenerate2();
        }

        internal void Regenerate2()
        {
            foreach (var e in _store.Values.OfType<MEPCurve>()) e.UpdateConnectorOrigins();
        }


        public ElementId GetDefaultElementTypeId(ElementTypeGroup defaultTypeId) =>
            Elements.OfType<TextNoteType>().Select(t => t.Id).FirstOrDefault() ?? ElementId.InvalidElementId;

        // ---- families ----
        public bool LoadFamily(string filename) => LoadFamily(filename, null, out Family _);
        public bool LoadFamily(string filename, out Family family) => LoadFamily(filename, null, out family);

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family)
        {
            CheckModifiable();
            family = null;
            string name = Path.GetFileNameWithoutExtension(filename);
            var existing = Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (existing != null)
            {
                bool overwrite = false;
                if (familyLoadOptions == null || !familyLoadOptions.OnFamilyFound(true, out overwrite)) return false;
                family = existing;
                return true;
            }
            SavedFamilies.TryGetValue(Path.GetFullPath(filename), out var source);
            if (source == null && !File.Exists(filename)) return false;
            family = Family.Load(this, name, source, null);
            return true;
        }

        public bool LoadFamilySymbol(string filename, string name) => LoadFamilySymbol(filename, name, out FamilySymbol _);

        public bool LoadFamilySymbol(string filename, string name, IFamilyLoadOptions familyLoadOptions, out FamilySymbol symbol)
        {
            symbol = Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Family?.Name == Path.GetFileNameWithoutExtension(filename) && s.Name == name);
            if (symbol != null)
            {
                bool overwrite = false;
                return familyLoadOptions != null && familyLoadOptions.OnFamilyFound(true, out overwrite);
            }
            return LoadFamilySymbol(filename, name, out symbol);
        }

        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol)
        {
            CheckModifiable();
            symbol = null;
            string famName = Path.GetFileNameWithoutExtension(filename);
            var family = Elements.OfType<Family>().FirstOrDefault(f => f.Name == famName);
            if (family == null)
            {
                SavedFamilies.TryGetValue(Path.GetFullPath(filename), out var source);
                if (source == null && !File.Exists(filename)) return false;
                family = Family.Load(this, famName, source, name);
            }
            symbol = Elements.OfType<FamilySymbol>().FirstOrDefault(s => s.Family == family && s.Name == name);
            if (symbol == null) { symbol = new FamilySymbol(this, family, name); }
            return true;
        }

        /// <summary>Loads this family document into a project document.</summary>
        public Family LoadFamily(Document targetDocument, IFamilyLoadOptions familyLoadOptions)
        {
            string name = OwnerFamily?.Name ?? Path.GetFileNameWithoutExtension(Title);
            var existing = targetDocument.Elements.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (existing != null)
            {
                bool overwrite = false;
                familyLoadOptions?.OnFamilyFound(true, out overwrite);
                if (overwrite) existing.UpdateFrom(this);
                return existing;
            }
            bool started = targetDocument.OpenTransactions == 0;
            if (started) targetDocument.OpenTransactions++;
            try { return Family.Load(targetDocument, name, this, null); }
            finally { if (started) targetDocument.OpenTransactions--; }
        }

        public Family LoadFamily(Document targetDocument) => LoadFamily(targetDocument, null);

        // ---- files ----
        public void SaveAs(string filepath) => SaveAs(filepath, new SaveAsOptions());
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (File.Exists(filepath) && !(options?.OverwriteExistingFile ?? false))
                throw new Exceptions.InvalidOperationException("The file already exists.");
            string dir = Path.GetDirectoryName(Path.GetFullPath(filepath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(filepath, $"stand-in {(IsFamilyDocument ? "family" : "project")} document {Title}, {_store.Count} elements\n");
            PathName = Path.GetFullPath(filepath);
            Title = Path.GetFileName(filepath);
            if (IsFamilyDocument) SavedFamilies[PathName] = this;
        }

        public bool Close() => Close(true);
        public bool Close(bool saveModified)
        {
            IsValidObject = false;
            Application.Documents.Erase(this);
            return true;
        }

        public void Dispose() { }
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public enum DisplayUnit { IMPERIAL = 1, METRIC = 2 }
}
