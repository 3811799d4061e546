// Stand-in for the phone's IsolatedStorageSettings: a key/value store kept in the app's data folder.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Keeps the settings in memory and reads them from ApplicationSettings.xml in the
    /// StandIn.Device storage folder (or the temp folder) on first access; Save writes every
    /// non-null value as DataContract XML tagged with its assembly-qualified type, and Reset drops
    /// the cached instance so the next access reloads the file.
    /// </summary>
    public sealed class IsolatedStorageSettings : IEnumerable<KeyValuePair<string, object>>
    {
        static IsolatedStorageSettings current;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings { get { return current ?? (current = Load()); } }

        internal static void Reset() { current = null; }

        static string FilePath { get { return Path.Combine(StandIn.Device.StorageFolder ?? Path.GetTempPath(), "ApplicationSettings.xml"); } }

        public object this[string key] { get { return values[key]; } set { values[key] = value; } }
        public int Count { get { return values.Count; } }
        public ICollection Keys { get { return values.Keys; } }
        public bool Contains(string key) { return values.ContainsKey(key); }
        public void Add(string key, object value) { values.Add(key, value); }
        public bool Remove(string key) { return values.Remove(key); }
        public void Clear() { values.Clear(); }

        public bool TryGetValue<T>(string key, out T value)
        {
            if (values.TryGetValue(key, out var v) && v is T t) { value = t; return true; }
            value = default(T);
            return false;
        }

        public void Save()
        {
            var root = new XElement("settings");
            foreach (var kv in values.Where(kv => kv.Value != null))
            {
                var type = kv.Value.GetType();
                var text = new StringWriter();
                using (var w = Xml.XmlWriter.Create(text)) new DataContractSerializer(type).WriteObject(w, kv.Value);
                root.Add(new XElement("entry", new XAttribute("key", kv.Key), new XAttribute("type", type.AssemblyQualifiedName), text.ToString()));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            root.Save(FilePath);
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            if (!File.Exists(FilePath)) return settings;
            var app = Windows.Application.Current?.GetType().Assembly;
            var context = app != null ? Runtime.Loader.AssemblyLoadContext.GetLoadContext(app) : Runtime.Loader.AssemblyLoadContext.Default;
            foreach (var e in XElement.Load(FilePath).Elements("entry"))
            {
                var type = Type.GetType(e.Attribute("type").Value, n => context.LoadFromAssemblyName(n), null, true);
                using (var r = Xml.XmlReader.Create(new StringReader(e.Value)))
                    settings.values[e.Attribute("key").Value] = new DataContractSerializer(type).ReadObject(r);
            }
            return settings;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return values.GetEnumerator(); }
    }
}
