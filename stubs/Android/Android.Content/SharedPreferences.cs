// Stand-in for Android's SharedPreferences: key/value settings kept, as on a device, in
// <data folder>/shared_prefs/<name>.xml (<map><int name=".." value=".."/><string name="..">..</string></map>).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
    public interface ISharedPreferences
    {
        int GetInt(string key, int defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    class SharedPreferences : ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> s_open = new Dictionary<string, SharedPreferences>();

        readonly string _file;
        readonly Dictionary<string, object> _values;

        SharedPreferences(string file)
        {
            _file = file;
            // Only <int> elements come back as numbers here; any other element, such as the
            // <boolean>, <long> or <float> that Android writes, is kept as the element's text
            // (empty for those, since Android puts their value in an attribute), whereas Android
            // restores each with its own type.
            _values = File.Exists(file)
                ? XDocument.Load(file).Root.Elements().ToDictionary(e => (string)e.Attribute("name"),
                    e => e.Name == "int" ? (object)(int)e.Attribute("value") : e.Value)
                : new Dictionary<string, object>();
        }

        /// <summary>One instance per name and data folder, as Android keeps them.</summary>
        public static SharedPreferences Open(string name)
        {
            var file = Path.Combine(Application.DataFolder, "shared_prefs", name + ".xml");
            lock (s_open)
            {
                if (!s_open.TryGetValue(file, out var preferences))
                    s_open[file] = preferences = new SharedPreferences(file);
                return preferences;
            }
        }

        public int GetInt(string key, int defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? (int)value : defValue;
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
                return _values.TryGetValue(key, out var value) ? (string)value : defValue;
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences _preferences;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

            public Editor(SharedPreferences preferences)
            {
                _preferences = preferences;
            }

            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            /// <summary>Applies the edits and writes the file; false when the file cannot be written.</summary>
            public bool Commit()
            {
                var values = _preferences._values;
                lock (values)
                {
                    foreach (var change in _changes)
                        if (change.Value == null)
                            values.Remove(change.Key);
                        else
                            values[change.Key] = change.Value;
                    try
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(_preferences._file));
                        new XDocument(new XElement("map", values.Select(v => v.Value is int
                            ? new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", v.Value))
                            : new XElement("string", new XAttribute("name", v.Key), v.Value)))).Save(_preferences._file);
                        return true;
                    }
                    catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException)
                    {
                        return false;
                    }
                }
            }
        }
    }
}
