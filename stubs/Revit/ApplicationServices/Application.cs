// Revit API stand-in: the Revit application (documents, family templates, shared parameters, document events).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application() { Create = new Creation.Application(this); }

        public Creation.Application Create { get; }
        public DocumentSet Documents { get; } = new DocumentSet();

        /// <summary>Stand-in: set by the host (default: the OS user name).</summary>
        public string LoginUserId { get; set; } = Environment.UserName;
        /// <summary>
        /// A settable fixed value here; in Revit, VersionNumber is read-only and reports the
        /// running release.
        /// </summary>
        public string VersionNumber { get; set; } = "2025";

        /// <summary>Stand-in: a folder of family templates; the host may point it elsewhere.</summary>
        public string FamilyTemplatePath { get; set; } = Path.Combine(Path.GetTempPath(), "RevitStandIn", "Family Templates");
        public string SharedParametersFilename { get; set; } = "";

        private readonly Dictionary<string, string> _libraryPaths = new Dictionary<string, string>();
        public IDictionary<string, string> GetLibraryPaths() => new Dictionary<string, string>(_libraryPaths);
        public void SetLibraryPaths(IDictionary<string, string> paths) { _libraryPaths.Clear(); foreach (var kv in paths) _libraryPaths[kv.Key] = kv.Value; }

        public DefinitionFile OpenSharedParameterFile()
        {
            if (string.IsNullOrEmpty(SharedParametersFilename) || !File.Exists(SharedParametersFilename)) return null;
            return new DefinitionFile(SharedParametersFilename);
        }

        public Document NewFamilyDocument(string templateFileName)
        {
            if (string.IsNullOrEmpty(templateFileName) || !File.Exists(templateFileName))
                throw new Exceptions.ArgumentException("The given template file does not exist.");
            var doc = new Document(this, "Family" + (Documents.Size + 1), true);
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(doc));
            return doc;
        }

        public Document OpenDocumentFile(string modelPathName)
        {
            if (Document.SavedFamilies.TryGetValue(Path.GetFullPath(modelPathName), out var saved)) { saved.IsValidObject = true; return saved; }
            if (!File.Exists(modelPathName)) throw new Exceptions.ArgumentException("The file does not exist: " + modelPathName);
            bool family = modelPathName.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase);
            var doc = new Document(this, Path.GetFileName(modelPathName), family) { PathName = Path.GetFullPath(modelPathName) };
            if (family)
            {
                // The file itself is not read: an opened family gets just one type, named after
                // the file, whereas Revit loads the types stored in it.
                doc.OpenTransactions++;
                doc.FamilyManager.NewType(Path.GetFileNameWithoutExtension(modelPathName));
                doc.OpenTransactions--;
            }
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
            return doc;
        }

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<ElementTypeDuplicatedEventArgs> ElementTypeDuplicated;

        internal void RaiseDocumentChanged(Document doc, string transactionName, ICollection<ElementId> added, ICollection<ElementId> deleted, ICollection<ElementId> modified)
            => DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(doc, transactionName, added, deleted, modified));

        /// <summary>Stand-in: lets the host raise the document events it plays.</summary>
        public void RaiseDocumentOpened(Document doc) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(doc));
        public void RaiseDocumentClosing(Document doc) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(doc));
        public void RaiseDocumentClosed(Document doc) => DocumentClosed?.Invoke(this, new DocumentClosedEventArgs(doc));
        public void RaiseDocumentSaving(Document doc) => DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(doc));
        public void RaiseElementTypeDuplicated(Document doc, ElementId original, ElementId newId, string newName) =>
            ElementTypeDuplicated?.Invoke(this, new ElementTypeDuplicatedEventArgs(doc, original, newId, newName));
    }

    /// <summary>The application as OnStartup sees it: Application plus ApplicationInitialized.</summary>
    public class ControlledApplication
    {
        internal ControlledApplication(Application app) { App = app; }
        internal Application App { get; }

        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged { add => App.DocumentChanged += value; remove => App.DocumentChanged -= value; }
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened { add => App.DocumentOpened += value; remove => App.DocumentOpened -= value; }
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated { add => App.DocumentCreated += value; remove => App.DocumentCreated -= value; }
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed { add => App.DocumentClosed += value; remove => App.DocumentClosed -= value; }
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing { add => App.DocumentClosing += value; remove => App.DocumentClosing -= value; }
        public event EventHandler<DocumentSavingEventArgs> DocumentSaving { add => App.DocumentSaving += value; remove => App.DocumentSaving -= value; }
        public event EventHandler<ElementTypeDuplicatedEventArgs> ElementTypeDuplicated { add => App.ElementTypeDuplicated += value; remove => App.ElementTypeDuplicated -= value; }

        public string VersionNumber => App.VersionNumber;
        public string LoginUserId => App.LoginUserId;

        /// <summary>Stand-in: the host raises this once start-up is done.</summary>
        public void RaiseApplicationInitialized() => ApplicationInitialized?.Invoke(App, new ApplicationInitializedEventArgs());
    }
}

namespace Autodesk.Revit.DB
{
    public class DocumentSet : System.Collections.IEnumerable
    {
        internal readonly List<Document> Items = new List<Document>();
        public bool Insert(Document item) { if (Items.Contains(item)) return false; Items.Add(item); return true; }
        public bool Erase(Document item) => Items.Remove(item);
        public int Size => Items.Count;
        public bool IsEmpty => Items.Count == 0;
        public System.Collections.IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class RevitAPIEventArgs : EventArgs { }
    public class RevitAPIPostDocEventArgs : RevitAPIEventArgs
    {
        internal RevitAPIPostDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }
    public class ApplicationInitializedEventArgs : RevitAPIEventArgs { }
    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs { internal DocumentOpenedEventArgs(Document d) : base(d) { } }
    public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs { internal DocumentCreatedEventArgs(Document d) : base(d) { } }
    public class DocumentClosingEventArgs : RevitAPIPostDocEventArgs { internal DocumentClosingEventArgs(Document d) : base(d) { } }
    public class DocumentSavingEventArgs : RevitAPIPostDocEventArgs { internal DocumentSavingEventArgs(Document d) : base(d) { } }
    public class DocumentClosedEventArgs : RevitAPIEventArgs
    {
        /// <summary>
        /// Uses the hash code of the document object, or 0 for null, where Revit passes the closed
        /// document's own numeric id.
        /// </summary>
        internal DocumentClosedEventArgs(Document d) { DocumentId = d?.GetHashCode() ?? 0; }
        public int DocumentId { get; }
    }
    public class ElementTypeDuplicatedEventArgs : RevitAPIPostDocEventArgs
    {
        internal ElementTypeDuplicatedEventArgs(Document d, ElementId original, ElementId newId, string newName) : base(d) { OriginalElementTypeId = original; NewElementTypeId = newId; NewName = newName; }
        public ElementId OriginalElementTypeId { get; }
        public ElementId NewElementTypeId { get; }
        public string NewName { get; }
    }
    public class DocumentChangedEventArgs : RevitAPIEventArgs
    {
        private readonly Document _doc;
        private readonly string _name;
        private readonly ICollection<ElementId> _added, _deleted, _modified;
        internal DocumentChangedEventArgs(Document doc, string name, ICollection<ElementId> added, ICollection<ElementId> deleted, ICollection<ElementId> modified)
        { _doc = doc; _name = name; _added = added; _deleted = deleted; _modified = modified; }
        public Document GetDocument() => _doc;
        /// <summary>
        /// Always a list of one name, the one given when the event was raised; Revit can report
        /// several transaction names for a single change.
        /// </summary>
        public ICollection<string> GetTransactionNames() => new List<string> { _name };
        public ICollection<ElementId> GetAddedElementIds() => _added.ToList();
        public ICollection<ElementId> GetDeletedElementIds() => _deleted.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => _modified.ToList();
    }
}
