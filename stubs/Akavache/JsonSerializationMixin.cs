// Stand-in for the Akavache package (not served by the registry): objects stored as JSON (Newtonsoft).
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Akavache
{
    public static class JsonSerializationMixin
    {
        public static IObservable<Unit> InsertObject<T>(this IBlobCache blobCache, string key, T value, DateTimeOffset? absoluteExpiration = null) =>
            blobCache.Insert(key, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)), absoluteExpiration);

        /// <summary>The object under key; KeyNotFoundException when missing or expired.</summary>
        public static IObservable<T> GetObject<T>(this IBlobCache blobCache, string key) =>
            blobCache.Get(key).Select(data => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data)));
    }
}
