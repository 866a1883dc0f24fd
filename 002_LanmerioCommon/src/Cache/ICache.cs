using System;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cache
{
    /// <summary>
    /// A key-value store of objects on the device, with optional expiry and an encrypted part.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// The stored value, or default when there is none or it expired.
        /// </summary>
        Task<T> TryGet<T>(string key);

        Task Save<T>(string key, T value, TimeSpan? expiration = null);

        Task Remove(params string[] keys);

        /// <summary>
        /// When the value was stored, or null when there is none.
        /// </summary>
        Task<DateTimeOffset?> GetCreatedAt(string key);

        Task<T> TryGetSecure<T>(string key);

        Task SaveSecure<T>(string key, T value, TimeSpan? expiration = null);

        Task DeleteSecure(string key);

        /// <summary>
        /// Downloads the content at the url, or takes it from the cache when it was downloaded before.
        /// </summary>
        Task<Result<byte[]>> DownloadFrom(string url);
    }
}
