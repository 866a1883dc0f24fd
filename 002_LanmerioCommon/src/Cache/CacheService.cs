/*
 * Stores objects on the device through Akavache's BlobCache. Plain values and downloads use
 * LocalMachine, and the secure methods use Secure. Reads share one helper that turns a missing key
 * into default. Writes turn a relative lifetime into an absolute expiry time.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Cache
{
    /// <summary>
    /// <see cref="ICache"/> on Akavache: plain values in the local machine cache, secure ones in the
    /// encrypted cache.
    /// </summary>
    public class CacheService : ICache
    {
        public async Task<T> TryGet<T>(string key) => await TryGetFrom<T>(BlobCache.LocalMachine, key).ConfigureAwait(false);

        /// <summary>
        /// Without an expiration the entry never expires. With one, for example 10 minutes saved at
        /// 12:00, ExpiresAt gives 12:10 local time.
        /// </summary>
        public async Task Save<T>(string key, T value, TimeSpan? expiration = null) =>
            await BlobCache.LocalMachine.InsertObject(key, value, ExpiresAt(expiration));

        public async Task Remove(params string[] keys)
        {
            // Keys are invalidated one at a time, and each is awaited before the next.
            foreach (var key in keys)
            {
                await BlobCache.LocalMachine.Invalidate(key);
            }
        }

        public async Task<DateTimeOffset?> GetCreatedAt(string key) => await BlobCache.LocalMachine.GetCreatedAt(key);

        public async Task<T> TryGetSecure<T>(string key) => await TryGetFrom<T>(BlobCache.Secure, key).ConfigureAwait(false);

        public async Task SaveSecure<T>(string key, T value, TimeSpan? expiration = null) =>
            await BlobCache.Secure.InsertObject(key, value, ExpiresAt(expiration));

        public async Task DeleteSecure(string key) => await BlobCache.Secure.Invalidate(key);

        public async Task<Result<byte[]>> DownloadFrom(string url)
        {
            try
            {
                return Result.Success(await BlobCache.LocalMachine.DownloadUrl(url));
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed Result that carries only the exception message,
                // not only network failures.
                return Result.Failure<byte[]>(ex.Message);
            }
        }

        private static async Task<T> TryGetFrom<T>(IBlobCache cache, string key)
        {
            try
            {
                return await cache.GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                return default;
            }
        }

        private static DateTimeOffset? ExpiresAt(TimeSpan? expiration) =>
            expiration.HasValue ? DateTimeOffset.Now + expiration.Value : null;
    }
}
