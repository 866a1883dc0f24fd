/*
 * Expands short universal links. A URI with more than one path segment is returned as is. A
 * root-only URI needs a "ref" query value, which keys a cache of resolved links. On a cache miss
 * it sends a HEAD request without following redirects and takes the absolute Location header of a
 * 3xx reply as the full link, caching it under that ref. Failures return null and are not cached,
 * so a later call retries.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Web;

namespace Lanmerio.Common.Managers.UniversalLink
{
    public class UniversalLinkLoader
    {
        /// <summary>
        /// Only successfully resolved links are added, so stored values are non-null.
        /// </summary>
        readonly ConcurrentDictionary<string, Uri?> _fullLinkCache = new ConcurrentDictionary<string, Uri?>();

        public Task<Uri?> TryGetFullLink(Uri initialUri)
        {
            if (initialUri.Segments.Length == 1)
            {
                var reference = HttpUtility.ParseQueryString(initialUri.Query)["ref"];
                if (reference == null)
                {
                    return Task.FromResult<Uri?>(null);
                }


                if (!_fullLinkCache.TryGetValue(reference, out var value))
                {
                    // Concurrent misses for the same ref each send a request, and the last one to
                    // finish overwrites the cache entry.
                    return RequestFullLink(initialUri);
                }

                return Task.FromResult(value);
            }
            else
            {
                return Task.FromResult<Uri?>(initialUri);
            }
        }

        async Task<Uri?> RequestFullLink(Uri shortUri)
        {
            var linkReference = HttpUtility.ParseQueryString(shortUri.Query)["ref"];
            if (linkReference == null)
            {
                return null;
            }
            
            Uri? fullLink = null;
            var nextReq = WebRequest.CreateHttp(shortUri);
            nextReq.Method = "HEAD";
            nextReq.Timeout = 5000;
            // Redirects are disabled so that the 3xx reply and its Location header reach this code
            // instead of the target page.
            nextReq.AllowAutoRedirect = false;
            HttpWebResponse? webResponse = null;
            // Any exception, including error status codes that HttpWebRequest raises as
            // exceptions, is swallowed and leaves fullLink null.
            try
            {
                webResponse = (HttpWebResponse)await nextReq.GetResponseAsync().ConfigureAwait( false);
                // For example, a 302 with an absolute Location yields that URI, while a 200 or a
                // relative Location leaves fullLink null.
                if ((int)webResponse.StatusCode >= 300
                    &&
                    (int)webResponse.StatusCode <= 399
                    &&
                    Uri.TryCreate(webResponse.Headers.Get("Location"), UriKind.Absolute, out fullLink))
                {
                    _fullLinkCache[linkReference] = fullLink;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                webResponse?.Dispose();
            }

            return fullLink;
        }
    }

}
