// Stand-in for Couchbase.Lite Document, SavedRevision, UnsavedRevision and Attachment (Couchbase Lite 1.x).
using System.Collections.Generic;
using System.Linq;

namespace Couchbase.Lite
{
    public sealed class Document
    {
        readonly Database _database;
        readonly string _id;

        public delegate bool UpdateDelegate(UnsavedRevision revision);

        internal Document(Database database, string id)
        {
            _database = database;
            _id = id;
        }

        /// <summary>
        /// Null while the document is unsaved or deleted.
        /// </summary>
        public SavedRevision CurrentRevision
        {
            get { return _database.Current(_id); }
        }

        /// <summary>
        /// All properties, "_id" and "_rev" included.
        /// </summary>
        public IDictionary<string, object> Properties
        {
            get { return CurrentRevision?.Properties; }
        }

        /// <summary>
        /// The properties without the "_" keys.
        /// </summary>
        public IDictionary<string, object> UserProperties
        {
            get { return CurrentRevision?.UserProperties; }
        }

        /// <summary>
        /// Saves the properties as a new revision. Without "_rev" this works only for a document
        /// that is unsaved or deleted; with it, "_rev" must be the current revision.
        /// </summary>
        public SavedRevision PutProperties(IDictionary<string, object> properties)
        {
            properties.TryGetValue("_rev", out var parent);
            return _database.Put(_id, parent as string, properties, null, false);
        }

        /// <summary>
        /// The delegate edits a copy of the current revision; true saves it. Run again when another
        /// writer saved first.
        /// </summary>
        public SavedRevision Update(UpdateDelegate updateDelegate)
        {
            while (true)
            {
                var revision = new UnsavedRevision(_database, _id, CurrentRevision);
                if (!updateDelegate(revision))
                {
                    return null;
                }
                try
                {
                    return revision.Save();
                }
                catch (ConflictException)
                {
                }
            }
        }

        public void Delete()
        {
            _database.Put(_id, CurrentRevision?.RevisionId, new Dictionary<string, object>(), null, true);
        }
    }

    public sealed class SavedRevision
    {
        readonly Database _database;

        internal SavedRevision(Database database, string documentId, string revisionId, IDictionary<string, object> properties, Dictionary<string, Attachment> attachments, bool deleted)
        {
            _database = database;
            DocumentId = documentId;
            RevisionId = revisionId;
            Properties = properties;
            UserProperties = properties.Where(p => !p.Key.StartsWith("_")).ToDictionary(p => p.Key, p => p.Value);
            Attachments = attachments;
            Deleted = deleted;
        }

        internal string DocumentId { get; }
        internal string RevisionId { get; }
        internal IDictionary<string, object> Properties { get; }
        internal IDictionary<string, object> UserProperties { get; }
        internal Dictionary<string, Attachment> Attachments { get; }
        internal bool Deleted { get; }

        public Attachment GetAttachment(string name)
        {
            return Attachments.TryGetValue(name, out var attachment) ? attachment : null;
        }

        public UnsavedRevision CreateRevision()
        {
            return new UnsavedRevision(_database, DocumentId, this);
        }
    }

    public sealed class UnsavedRevision
    {
        readonly Database _database;
        readonly string _documentId;
        readonly string _parentRevisionId;
        readonly Dictionary<string, Attachment> _attachments;

        internal UnsavedRevision(Database database, string documentId, SavedRevision parent)
        {
            _database = database;
            _documentId = documentId;
            _parentRevisionId = parent?.RevisionId;
            Properties = parent == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parent.Properties);
            _attachments = parent == null ? new Dictionary<string, Attachment>() : new Dictionary<string, Attachment>(parent.Attachments);
        }

        /// <summary>
        /// Starts as a copy of the parent's properties.
        /// </summary>
        public IDictionary<string, object> Properties { get; }

        public void SetAttachment(string name, string contentType, IEnumerable<byte> content)
        {
            _attachments[name] = new Attachment(contentType, content.ToArray());
        }

        public SavedRevision Save()
        {
            return _database.Put(_documentId, _parentRevisionId, Properties, _attachments, false);
        }
    }

    public sealed class Attachment
    {
        internal Attachment(string contentType, byte[] content)
        {
            ContentType = contentType;
            Content = content;
        }

        public string ContentType { get; }

        public IEnumerable<byte> Content { get; }
    }
}
