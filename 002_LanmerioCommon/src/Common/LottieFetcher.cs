/*
 * Supplies Lottie animation data from the shared cache, which downloads by URL. A successful
 * result is wrapped in a MemoryStream and a failed one yields null, so callers must handle a null
 * stream. RemoveFromCache drops a URL's entry through the same cache.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Lanmerio.Common.Cache;

namespace Lanmerio.Common.Common
{
    internal sealed class LottieFetcher : ILottieFetcher
    {
        private readonly ICache _cache;

        public LottieFetcher(ICache cache)
        {
            _cache = cache;
        }

        public async Task<Stream> FetchStreamAsync(string url, CancellationToken cancellationToken = default)
        {
            var result = await _cache.DownloadFrom(url);
            if (result.IsSuccess)
            {
                return new MemoryStream(result.Value);
            }
            return null;
        }

        public Task RemoveFromCache(string url)
        {
            return _cache.Remove(url);
        }
    }
}
