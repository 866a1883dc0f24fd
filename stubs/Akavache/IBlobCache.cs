// Stand-in for the Akavache package (not served by the registry): the cache interfaces. Each call returns
// an IObservable that yields one value and completes, or fails (a missing key with KeyNotFoundException).
using System;
using System.Reactive;

namespace Akavache
{
    public interface IBlobCache : IDisposable
    {
        /// <summary>Stores data under key, replacing what was there; after absoluteExpiration the key is gone.</summary>
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>The data under key; KeyNotFoundException when missing or expired.</summary>
        IObservable<byte[]> Get(string key);

        /// <summary>When the data under key was stored; null when missing or expired.</summary>
        IObservable<DateTimeOffset?> GetCreatedAt(string key);

        IObservable<Unit> Invalidate(string key);
    }

    /// <summary>A cache for secrets (on a device, encrypted by the platform).</summary>
    public interface ISecureBlobCache : IBlobCache
    {
    }
}
