// Stand-in for Couchbase.Lite View, Query, LiveQuery, QueryEnumerator and QueryRow (Couchbase Lite 1.x).
// The index is not kept: a query maps the live documents when it runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Couchbase.Lite
{
    public delegate void EmitDelegate(object key, object value);
    public delegate void MapDelegate(IDictionary<string, object> document, EmitDelegate emit);
    public delegate object ReduceDelegate(IEnumerable<object> keys, IEnumerable<object> values, bool rereduce);

    public enum IndexUpdateMode
    {
        Before
    }

    public sealed class View
    {
        readonly Database _database;
        MapDelegate _map;

        internal View(Database database)
        {
            _database = database;
        }

        internal ReduceDelegate Reduce { get; private set; }

        public void SetMap(MapDelegate map, string version)
        {
            SetMapReduce(map, null, version);
        }

        /// <summary>
        /// The index is not kept, so the version is not needed.
        /// </summary>
        public void SetMapReduce(MapDelegate map, ReduceDelegate reduce, string version)
        {
            lock (_database.Lock)
            {
                _map = map;
                Reduce = reduce;
            }
        }

        public Query CreateQuery()
        {
            return new Query(_database, this);
        }

        /// <summary>
        /// The rows the map emits for a revision; a map that throws skips that document.
        /// </summary>
        internal List<QueryRow> Map(SavedRevision revision)
        {
            var rows = new List<QueryRow>();
            try
            {
                _map?.Invoke(new Dictionary<string, object>(revision.Properties), (key, value) => rows.Add(new QueryRow(_database, revision.DocumentId, key, value)));
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Map of document {0} failed: {1}", revision.DocumentId, ex.Message);
                rows.Clear();
            }
            return rows;
        }
    }

    public class Query
    {
        internal Query(Database database, View view)
        {
            Database = database;
            View = view;
        }

        internal Database Database { get; }
        internal View View { get; }

        /// <summary>
        /// Inclusive key range under CouchDB collation; null leaves that end open.
        /// </summary>
        public object StartKey { get; set; }
        public object EndKey { get; set; }

        /// <summary>
        /// The rows always reflect every committed change, as with Before.
        /// </summary>
        public IndexUpdateMode IndexUpdateMode { get; set; }

        /// <summary>
        /// A view with a reduce gives one row whose Value is what the reduce returned (no row when
        /// nothing is emitted).
        /// </summary>
        public QueryEnumerator Run()
        {
            return Database.Run(this);
        }

        public LiveQuery ToLiveQuery()
        {
            return new LiveQuery(this);
        }
    }

    /// <summary>
    /// While started, Changed fires with the query run again after each commit that touches its
    /// view, in commit order, off the committing thread.
    /// </summary>
    public sealed class LiveQuery : Query
    {
        readonly object _gate = new object();
        Task _notifications = Task.CompletedTask;
        bool _started;

        internal LiveQuery(Query query) : base(query.Database, query.View)
        {
            StartKey = query.StartKey;
            EndKey = query.EndKey;
        }

        public event EventHandler<QueryChangeEventArgs> Changed;

        public void Start()
        {
            _started = true;
            Database.Start(this);
        }

        public void Stop()
        {
            _started = false;
            Database.Stop(this);
        }

        internal void Notify()
        {
            lock (_gate)
            {
                _notifications = _notifications.ContinueWith(_ =>
                {
                    try
                    {
                        if (_started)
                        {
                            Changed?.Invoke(this, new QueryChangeEventArgs(Run()));
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Live query handler failed: {0}", ex);
                    }
                }, TaskScheduler.Default);
            }
        }
    }

    public sealed class QueryChangeEventArgs : EventArgs
    {
        internal QueryChangeEventArgs(QueryEnumerator rows)
        {
            Rows = rows;
        }

        public QueryEnumerator Rows { get; }
    }

    /// <summary>
    /// The rows as they were when the query ran.
    /// </summary>
    public sealed class QueryEnumerator : IEnumerable<QueryRow>
    {
        readonly Database _database;
        readonly List<QueryRow> _rows;
        readonly long _sequence;

        internal QueryEnumerator(Database database, List<QueryRow> rows, long sequence)
        {
            _database = database;
            _rows = rows;
            _sequence = sequence;
        }

        /// <summary>
        /// True once the database has changed since the query ran.
        /// </summary>
        public bool Stale
        {
            get { return _database.Sequence != _sequence; }
        }

        public IEnumerator<QueryRow> GetEnumerator()
        {
            return _rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class QueryRow
    {
        readonly Database _database;

        internal QueryRow(Database database, string documentId, object key, object value)
        {
            _database = database;
            DocumentId = documentId;
            Key = key;
            Value = value;
        }

        internal string DocumentId { get; }
        internal object Key { get; }

        public object Value { get; }

        /// <summary>
        /// The document the row was emitted from; null for a reduced row.
        /// </summary>
        public Document Document
        {
            get { return DocumentId == null ? null : _database.GetDocument(DocumentId); }
        }
    }
}
