// Stand-in for Couchbase.Lite.Database (Couchbase Lite 1.x): documents kept as JSON, one file per document,
// written at each commit; transactions; views; live queries told after each commit. All access is under one lock.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Couchbase.Lite
{
    public delegate bool RunInTransactionDelegate();

    public sealed class Database
    {
        internal readonly object Lock = new object();
        readonly string _folder;
        readonly Dictionary<string, SavedRevision> _current = new Dictionary<string, SavedRevision>();
        readonly Dictionary<string, Document> _documents = new Dictionary<string, Document>();
        readonly Dictionary<string, View> _views = new Dictionary<string, View>();
        readonly List<LiveQuery> _liveQueries = new List<LiveQuery>();
        // Each write records the revision it replaced, so a transaction can be rolled back.
        readonly List<KeyValuePair<string, SavedRevision>> _undo = new List<KeyValuePair<string, SavedRevision>>();
        int _transactionDepth;

        internal long Sequence { get; private set; }

        internal Database(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
            foreach (var file in Directory.GetFiles(folder, "*.json"))
            {
                var properties = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file));
                var attachments = new Dictionary<string, Attachment>();
                if (properties.TryGetValue("_attachments", out var stored))
                {
                    properties.Remove("_attachments");
                    foreach (var attachment in ((JObject)stored).Properties())
                    {
                        attachments[attachment.Name] = new Attachment((string)attachment.Value["content_type"], Convert.FromBase64String((string)attachment.Value["data"]));
                    }
                }
                var id = (string)properties["_id"];
                _current[id] = new SavedRevision(this, id, (string)properties["_rev"], properties, attachments, false);
            }
        }

        /// <summary>
        /// Only the current revision of a document is ever kept, whatever the depth.
        /// </summary>
        public void SetMaxRevTreeDepth(int maxRevTreeDepth)
        {
        }

        /// <summary>
        /// Null when the document was never saved or is deleted.
        /// </summary>
        public Document GetExistingDocument(string id)
        {
            lock (Lock)
            {
                return Current(id) == null ? null : GetDocument(id);
            }
        }

        /// <summary>
        /// The same object for the same id, also for a missing or deleted document.
        /// </summary>
        public Document GetDocument(string id)
        {
            lock (Lock)
            {
                if (!_documents.TryGetValue(id, out var document))
                {
                    document = new Document(this, id);
                    _documents[id] = document;
                }
                return document;
            }
        }

        public View GetView(string name)
        {
            lock (Lock)
            {
                if (!_views.TryGetValue(name, out var view))
                {
                    view = new View(this);
                    _views[name] = view;
                }
                return view;
            }
        }

        /// <summary>
        /// Rows of every live document in id order.
        /// </summary>
        public Query CreateAllDocumentsQuery()
        {
            return new Query(this, null);
        }

        /// <summary>
        /// Runs the delegate under the database lock. False, or an exception, rolls back every write
        /// made inside; the writes are saved and live queries told when the outermost one ends.
        /// </summary>
        public bool RunInTransaction(RunInTransactionDelegate transactionDelegate)
        {
            lock (Lock)
            {
                var savepoint = _undo.Count;
                var commit = false;
                _transactionDepth++;
                try
                {
                    commit = transactionDelegate();
                }
                finally
                {
                    _transactionDepth--;
                    if (!commit)
                    {
                        RollBack(savepoint);
                    }
                    if (_transactionDepth == 0)
                    {
                        Commit();
                    }
                }
                return commit;
            }
        }

        internal SavedRevision Current(string id)
        {
            lock (Lock)
            {
                return _current.TryGetValue(id, out var revision) && !revision.Deleted ? revision : null;
            }
        }

        /// <summary>
        /// Saves a new revision of the document. The parent must be the current revision (none for a
        /// missing or deleted document), else it is a conflict.
        /// </summary>
        internal SavedRevision Put(string id, string parentRevisionId, IDictionary<string, object> properties, Dictionary<string, Attachment> attachments, bool deleted)
        {
            lock (Lock)
            {
                _current.TryGetValue(id, out var previous);
                if (Current(id)?.RevisionId != parentRevisionId)
                {
                    throw new ConflictException(id);
                }
                var generation = previous == null ? 1 : int.Parse(previous.RevisionId.Split('-')[0]) + 1;
                var revisionId = generation + "-" + Guid.NewGuid().ToString("N");
                // The JSON round trip gives the values the form they have when read back from disk.
                var saved = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    JsonConvert.SerializeObject(properties.Where(p => !p.Key.StartsWith("_")).ToDictionary(p => p.Key, p => p.Value)));
                saved["_id"] = id;
                saved["_rev"] = revisionId;
                _undo.Add(new KeyValuePair<string, SavedRevision>(id, previous));
                _current[id] = new SavedRevision(this, id, revisionId, saved, attachments ?? new Dictionary<string, Attachment>(), deleted);
                if (_transactionDepth == 0)
                {
                    Commit();
                }
                return _current[id];
            }
        }

        internal QueryEnumerator Run(Query query)
        {
            lock (Lock)
            {
                var rows = new List<QueryRow>();
                foreach (var revision in _current.Values.Where(r => !r.Deleted))
                {
                    if (query.View == null)
                    {
                        rows.Add(new QueryRow(this, revision.DocumentId, revision.DocumentId, null));
                    }
                    else
                    {
                        rows.AddRange(query.View.Map(revision));
                    }
                }
                rows = rows.Where(row => (query.StartKey == null || Collation.Compare(row.Key, query.StartKey) >= 0) &&
                                         (query.EndKey == null || Collation.Compare(row.Key, query.EndKey) <= 0))
                           .OrderBy(row => row.Key, Collation.Comparer).ThenBy(row => row.DocumentId, StringComparer.Ordinal).ToList();
                if (query.View?.Reduce != null && rows.Count > 0)
                {
                    rows = new List<QueryRow> { new QueryRow(this, null, null, query.View.Reduce(rows.Select(r => r.Key).ToList(), rows.Select(r => r.Value).ToList(), false)) };
                }
                return new QueryEnumerator(this, rows, Sequence);
            }
        }

        internal void Start(LiveQuery liveQuery)
        {
            lock (Lock)
            {
                _liveQueries.Add(liveQuery);
            }
        }

        internal void Stop(LiveQuery liveQuery)
        {
            lock (Lock)
            {
                _liveQueries.Remove(liveQuery);
            }
        }

        internal void Close()
        {
            lock (Lock)
            {
                _liveQueries.Clear();
            }
        }

        void RollBack(int savepoint)
        {
            for (var i = _undo.Count - 1; i >= savepoint; i--)
            {
                if (_undo[i].Value == null)
                {
                    _current.Remove(_undo[i].Key);
                }
                else
                {
                    _current[_undo[i].Key] = _undo[i].Value;
                }
            }
            _undo.RemoveRange(savepoint, _undo.Count - savepoint);
        }

        /// <summary>
        /// Writes the changed documents and tells each started live query whose view the change
        /// touches (the document emits rows before or after it).
        /// </summary>
        void Commit()
        {
            if (_undo.Count == 0)
            {
                return;
            }
            var changes = _undo.GroupBy(u => u.Key).Select(g => new { Before = g.First().Value, After = _current.TryGetValue(g.Key, out var after) ? after : null, Id = g.Key }).ToList();
            _undo.Clear();
            Sequence++;
            foreach (var change in changes)
            {
                var file = Path.Combine(_folder, Uri.EscapeDataString(change.Id) + ".json");
                if (change.After == null || change.After.Deleted)
                {
                    File.Delete(file);
                    continue;
                }
                var stored = new Dictionary<string, object>(change.After.Properties)
                {
                    ["_attachments"] = change.After.Attachments.ToDictionary(a => a.Key, a => new { content_type = a.Value.ContentType, data = (byte[])a.Value.Content })
                };
                File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(stored));
                File.Move(file + ".tmp", file, true);
            }
            foreach (var liveQuery in _liveQueries.ToList())
            {
                if (liveQuery.View == null || changes.Any(c => Touches(liveQuery.View, c.Before) || Touches(liveQuery.View, c.After)))
                {
                    liveQuery.Notify();
                }
            }
        }

        static bool Touches(View view, SavedRevision revision)
        {
            return revision != null && !revision.Deleted && view.Map(revision).Count > 0;
        }
    }

    sealed class ConflictException : Exception
    {
        public ConflictException(string id) : base("Document update conflict: " + id)
        {
        }
    }
}
