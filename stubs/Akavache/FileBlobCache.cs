// Stand-in for the Akavache package (not served by the registry): a key-value blob cache kept in memory
// and, when given a file path, saved to that file (JSON) after each change and read back at start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>
    /// This one class also serves as the secure cache, so secrets land in a plain JSON file;
    /// Akavache's secure cache encrypts its data.
    /// </summary>
    internal sealed class FileBlobCache : ISecureBlobCache
    {
        private readonly string _filePath;
        private readonly object _sync = new object();
        private Dictionary<string, Entry> _entries;

        /// <param name="filePath">Null for a cache that lives in memory only.</param>
        public FileBlobCache(string filePath)
        {
            _filePath = filePath;
        }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null)
        {
            lock (_sync)
            {
                Entries[key] = new Entry { Data = data, CreatedAt = DateTimeOffset.Now, ExpiresAt = absoluteExpiration };
                Save();
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<byte[]> Get(string key)
        {
            lock (_sync)
            {
                var entry = Find(key);
                return entry == null
                    ? Observable.Throw<byte[]>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."))
                    : Observable.Return(entry.Data);
            }
        }

        public IObservable<DateTimeOffset?> GetCreatedAt(string key)
        {
            lock (_sync)
                return Observable.Return(Find(key)?.CreatedAt);
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_sync)
            {
                if (Entries.Remove(key))
                    Save();
            }
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Dispose does nothing in this stub, and the cache keeps working afterwards; Akavache's
        /// caches refuse further calls once disposed.
        /// </summary>
        public void Dispose()
        {
        }

        // The live entry under key; an expired one is dropped.
        private Entry Find(string key)
        {
            if (!Entries.TryGetValue(key, out var entry))
                return null;
            if (entry.ExpiresAt.HasValue && entry.ExpiresAt.Value <= DateTimeOffset.Now)
            {
                Entries.Remove(key);
                Save();
                return null;
            }
            return entry;
        }

        private Dictionary<string, Entry> Entries
        {
            get
            {
                if (_entries != null)
                    return _entries;
                if (_filePath != null && File.Exists(_filePath))
                    _entries = JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(_filePath));
                return _entries ??= new Dictionary<string, Entry>();
            }
        }

        private void Save()
        {
            if (_filePath == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            var temporary = _filePath + ".tmp";
            File.WriteAllText(temporary, JsonConvert.SerializeObject(_entries));
            File.Move(temporary, _filePath, overwrite: true);
        }

        private sealed class Entry
        {
            public byte[] Data { get; set; }
            public DateTimeOffset CreatedAt { get; set; }
            public DateTimeOffset? ExpiresAt { get; set; }
        }
    }
}
