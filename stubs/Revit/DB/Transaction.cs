// Revit API stand-in: Transaction, SubTransaction, TransactionGroup and failure handling over the document store.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Transaction : IDisposable
    {
        private readonly Document _doc;
        private int _createdMark, _deletedMark;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        private FailureHandlingOptions _options = new FailureHandlingOptions();

        public Transaction(Document document) : this(document, "") { }
        public Transaction(Document document, string name) { _doc = document; Name = name; }

        public string Name { get; private set; }
        /// <summary>
        /// Fixed at true here, even after Dispose, whereas Revit reports false once the transaction
        /// object is disposed.
        /// </summary>
        public bool IsValidObject => true;
        public TransactionStatus GetStatus() => _status;
        public bool HasStarted() => _status == TransactionStatus.Started;

        public TransactionStatus Start(string name) { Name = name; return Start(); }
        public TransactionStatus Start()
        {
            if (_status == TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            if (string.IsNullOrEmpty(Name)) throw new Exceptions.InvalidOperationException("The transaction's name is empty.");
            if (_doc.OpenTransactions > 0) throw new Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet.");
            _doc.OpenTransactions++;
            _createdMark = _doc.Created.Count;
            _deletedMark = _doc.Deleted.Count;
            _doc.Modified.Clear();
            _status = TransactionStatus.Started;
            return _status;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => _options;
        public void SetFailureHandlingOptions(FailureHandlingOptions options) => _options = options;

        public TransactionStatus Commit() => Commit(_options);
        /// <summary>
        /// The failures preprocessor in the options is never called here, and Commit ends as
        /// Committed whenever the transaction was started, while Revit hands failures to the
        /// preprocessor and can roll the transaction back instead.
        /// </summary>
        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started yet.");
            _doc.OpenTransactions--;
            _doc.Regenerate2();
            var added = _doc.Created.Skip(_createdMark).Where(e => _doc.Contains(e.Id)).Select(e => e.Id).ToList();
            var deleted = _doc.Deleted.Skip(_deletedMark).Select(e => e.Id).ToList();
            var modified = _doc.Modified.Where(id => _doc.Contains(id) && !added.Contains(id)).ToList();
            _status = TransactionStatus.Committed;
            _doc.Application.RaiseDocumentChanged(_doc, Name, added, deleted, modified);
            return _status;
        }

        public TransactionStatus RollBack() => RollBack(_options);
        public TransactionStatus RollBack(FailureHandlingOptions options)
        {
            if (_status != TransactionStatus.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started yet.");
            Undo(_doc, _createdMark, _deletedMark);
            _doc.OpenTransactions--;
            _status = TransactionStatus.RolledBack;
            return _status;
        }

        internal static void Undo(Document doc, int createdMark, int deletedMark)
        {
            foreach (var e in doc.Created.Skip(createdMark).ToList()) doc.Remove(e);
            foreach (var e in doc.Deleted.Skip(deletedMark).Where(e => e.Id.Value < long.MaxValue).ToList())
                if (!doc.Created.Skip(createdMark).Contains(e)) doc.Restore(e);
            doc.Created.RemoveRange(createdMark, doc.Created.Count - createdMark);
            doc.Deleted.RemoveRange(deletedMark, doc.Deleted.Count - deletedMark);
        }

        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }
    }

    public class SubTransaction : IDisposable
    {
        private readonly Document _doc;
        private int _createdMark, _deletedMark;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        public SubTransaction(Document document) { _doc = document; }
        public TransactionStatus GetStatus() => _status;
        public bool HasStarted() => _status == TransactionStatus.Started;
        public TransactionStatus Start()
        {
            if (!_doc.IsModifiable) throw new Exceptions.InvalidOperationException("A sub-transaction can only be active inside an open Transaction.");
            _createdMark = _doc.Created.Count; _deletedMark = _doc.Deleted.Count;
            return _status = TransactionStatus.Started;
        }
        /// <summary>
        /// Commits without checking the state here, whereas Revit throws when the sub-transaction
        /// has not been started.
        /// </summary>
        public TransactionStatus Commit() => _status = TransactionStatus.Committed;
        public TransactionStatus RollBack() { Transaction.Undo(_doc, _createdMark, _deletedMark); return _status = TransactionStatus.RolledBack; }
        public void Dispose() { if (_status == TransactionStatus.Started) RollBack(); }
    }

    public class TransactionGroup : IDisposable
    {
        private readonly Document _doc;
        private int _createdMark, _deletedMark;
        private TransactionStatus _status = TransactionStatus.Uninitialized;
        public TransactionGroup(Document document) : this(document, "") { }
        public TransactionGroup(Document document, string name) { _doc = document; Name = name; }
        public string Name { get; private set; }
        public TransactionStatus GetStatus() => _status;
        public bool HasStarted() => _status == TransactionStatus.Started;
        public TransactionStatus Start(string name) { Name = name; return Start(); }
        /// <summary>
        /// Nothing is checked here, whereas Revit throws when a transaction is already open in the
        /// document.
        /// </summary>
        public TransactionStatus Start()
        {
            _createdMark = _doc.Created.Count; _deletedMark = _doc.Deleted.Count;
            return _status = TransactionStatus.Started;
        }
        public TransactionStatus Commit() => _status = TransactionStatus.Committed;
        /// <summary>
        /// Same as Commit here, with no undo history kept, whereas Revit merges the group's
        /// transactions into one undo record.
        /// </summary>
        public TransactionStatus Assimilate() => _status = TransactionStatus.Committed;
        public TransactionStatus RollBack()
        {
            _doc.OpenTransactions++;
            Transaction.Undo(_doc, _createdMark, _deletedMark);
            _doc.OpenTransactions--;
            return _status = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (_status == TransactionStatus.Started) RollBack(); }
    }

    public class FailureHandlingOptions
    {
        internal IFailuresPreprocessor Preprocessor;
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor) { Preprocessor = preprocessor; return this; }
        /// <summary>
        /// The flag is ignored here, whereas Revit uses it to clear failures after a rollback.
        /// </summary>
        public FailureHandlingOptions SetClearAfterRollback(bool clearAfterRollback) => this;
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailuresAccessor
    {
        internal readonly List<FailureMessageAccessor> Messages = new List<FailureMessageAccessor>();
        internal string TransactionName = "";
        public string GetTransactionName() => TransactionName;
        public IList<FailureMessageAccessor> GetFailureMessages() => Messages.ToList();
        public void DeleteWarning(FailureMessageAccessor failure) => Messages.Remove(failure);
        public void DeleteAllWarnings() => Messages.RemoveAll(m => m.GetSeverity() == FailureSeverity.Warning);
    }

    public class FailureMessageAccessor
    {
        private readonly FailureMessage _message;
        internal FailureMessageAccessor(FailureMessage message) { _message = message; }
        public FailureSeverity GetSeverity() => _message.Severity;
        public string GetDescriptionText() => _message.GetDescriptionText();
        public FailureMessage CloneFailureMessage() => new FailureMessage(_message.Description, _message.Severity);
    }

    public class FailureMessage
    {
        internal FailureMessage(string description, FailureSeverity severity) { Description = description; Severity = severity; }
        internal string Description { get; }
        internal FailureSeverity Severity { get; }
        public string GetDescriptionText() => Description;
    }
}
