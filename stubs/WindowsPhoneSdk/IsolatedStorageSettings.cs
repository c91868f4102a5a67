// A stand-in for the Windows Phone SDK (Silverlight's IsolatedStorageSettings): values are kept in a
// file of the application's isolated store, written when a value is set and read afresh on each use
// of ApplicationSettings, so that they survive a restart.
using System.Collections.Generic;
using System.ComponentModel;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            // Each get builds a new instance that reads the file again, unlike the SDK, whose
            // ApplicationSettings returns one shared instance.
            get { return new IsolatedStorageSettings(); }
        }

        private IsolatedStorageSettings()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                {
                    return;
                }

                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open)))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // key, type and value, tab-separated.
                        var parts = line.Split('\t');
                        var type = Type.GetType(parts[1]);
                        this.values[parts[0]] = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(parts[2]);
                    }
                }
            }
        }

        public object this[string key]
        {
            get
            {
                return this.values[key];
            }

            set
            {
                this.values[key] = value;
                // This stub writes the file as soon as a value is set, while the SDK keeps it in
                // memory until Save is called or the app closes.
                this.Save();
            }
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            object stored;
            if (this.values.TryGetValue(key, out stored) && stored is T)
            {
                value = (T)stored;
                return true;
            }

            value = default(T);
            return false;
        }

        public void Save()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create)))
            {
                foreach (var pair in this.values)
                {
                    var type = pair.Value.GetType();
                    writer.WriteLine(pair.Key + "\t" + type.FullName + "\t" + TypeDescriptor.GetConverter(type).ConvertToInvariantString(pair.Value));
                }
            }
        }
    }
}
