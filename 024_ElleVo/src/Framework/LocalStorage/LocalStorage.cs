using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElleVo.Framework.LocalStorage
{
    /// <summary>
    /// Key/value store kept in one JSON file. Values are held as JSON, so Get&lt;T&gt; reads a value
    /// back as any type it converts to. Store only changes the values in memory; Persist writes
    /// them to the file. The file is read on first use, or again by Load.
    /// </summary>
    public class LocalStorage
    {
        private readonly object sync = new object();
        private Dictionary<string, JToken> values = new Dictionary<string, JToken>();
        private bool isLoaded;

        public LocalStorage(string filePath)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        }

        public string FilePath { get; }

        /// <summary>
        /// Reads the file, replacing the values in memory. A missing file gives an empty store.
        /// </summary>
        public void Load()
        {
            lock (sync)
            {
                var loaded = new Dictionary<string, JToken>();
                if (File.Exists(FilePath))
                {
                    var root = JObject.Parse(File.ReadAllText(FilePath));
                    foreach (var property in root.Properties())
                        loaded[property.Name] = property.Value;
                }
                values = loaded;
                isLoaded = true;
            }
        }

        public bool Exists(string key)
        {
            lock (sync)
            {
                EnsureLoaded();
                return values.ContainsKey(key);
            }
        }

        /// <exception cref="KeyNotFoundException">No value is stored under the key.</exception>
        public T Get<T>(string key)
        {
            lock (sync)
            {
                EnsureLoaded();
                if (!values.TryGetValue(key, out var token))
                    throw new KeyNotFoundException($"No local storage value for '{key}'.");
                return token.ToObject<T>();
            }
        }

        /// <summary>
        /// The stored value, or defaultValue when the key is missing.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                EnsureLoaded();
                return values.TryGetValue(key, out var token) ? token.ToObject<T>() : defaultValue;
            }
        }

        public void Store<T>(string key, T value)
        {
            lock (sync)
            {
                EnsureLoaded();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
        }

        /// <summary>
        /// Writes all values to the file, creating its folder when needed.
        /// </summary>
        public void Persist()
        {
            lock (sync)
            {
                EnsureLoaded();
                var root = new JObject();
                foreach (var pair in values)
                    root[pair.Key] = pair.Value;

                var folder = Path.GetDirectoryName(FilePath);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.WriteAllText(FilePath, root.ToString(Formatting.Indented));
            }
        }

        private void EnsureLoaded()
        {
            if (!isLoaded)
                Load();
        }
    }
}
