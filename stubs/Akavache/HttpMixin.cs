// Stand-in for the Akavache package (not served by the registry): downloads kept in the cache under their URL.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Akavache
{
    public static class HttpMixin
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>The body of a GET of url: from the cache when it holds the URL (unless fetchAlways),
        /// else downloaded and stored; a failed request fails the observable.</summary>
        public static IObservable<byte[]> DownloadUrl(this IBlobCache blobCache, string url, IDictionary<string, string> headers = null, bool fetchAlways = false, DateTimeOffset? absoluteExpiration = null) =>
            Observable.FromAsync(() => Download(blobCache, url, headers, fetchAlways, absoluteExpiration));

        private static async Task<byte[]> Download(IBlobCache blobCache, string url, IDictionary<string, string> headers, bool fetchAlways, DateTimeOffset? absoluteExpiration)
        {
            if (!fetchAlways && await blobCache.GetCreatedAt(url) != null)
                return await blobCache.Get(url);

            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            if (headers != null)
                foreach (var header in headers)
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            using var response = await Client.SendAsync(request).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            var data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            await blobCache.Insert(url, data, absoluteExpiration);
            return data;
        }
    }
}
