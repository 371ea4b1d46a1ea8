// Stand-in for Couchbase.Lite.Manager (Couchbase Lite 1.x): opens the databases kept in the app's files folder.
using System.Collections.Generic;
using System.IO;
using PCLStorage;

namespace Couchbase.Lite
{
    public sealed class Manager
    {
        readonly Dictionary<string, Database> _databases = new Dictionary<string, Database>();

        public static Manager SharedInstance { get; } = new Manager();

        /// <summary>
        /// Opens the named database, creating it when missing, in the app's files folder.
        /// </summary>
        public Database GetDatabase(string name)
        {
            lock (_databases)
            {
                if (!_databases.TryGetValue(name, out var database))
                {
                    database = new Database(Path.Combine(FileSystem.Current.LocalStorage.Path, name + ".cblite"));
                    _databases[name] = database;
                }
                return database;
            }
        }

        /// <summary>
        /// Closes every open database; its live queries stop. GetDatabase reads it from disk again.
        /// </summary>
        public void Close()
        {
            lock (_databases)
            {
                foreach (var database in _databases.Values)
                {
                    database.Close();
                }
                _databases.Clear();
            }
        }
    }
}
