/*
 * Gets a Lottie animation as a stream by URL, with optional cancellation, and can drop a URL from
 * the cache.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Lanmerio.Common.Common
{
	public interface ILottieFetcher
	{
		Task<Stream> FetchStreamAsync(string url, CancellationToken cancellationToken = default);

		Task RemoveFromCache(string url);
	}
}
