/*
 * Hands Lottie animation URLs to the registered ILottieFetcher to fetch or remove them, running
 * each fetcher call on the thread pool.
 */
using Lanmerio.Common.Common;
using Lanmerio.Common.DependencyInjection;
using DryIoc;
using System.Threading.Tasks;

namespace Lanmerio.Android.Common
{
    public static class LottieHelper
    {
        public static Task CacheAnimation(string url)
        {
            // Resolution happens on the caller's thread before Task.Run, so a missing registration
            // throws here rather than inside the returned task.
            var lottieFetcher = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILottieFetcher>(IfUnresolved.Throw);
            return Task.Run(() => lottieFetcher.FetchStreamAsync(url));
        }

        public static Task RemoveAnimation(string url)
        {
            var lottieFetcher = DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<ILottieFetcher>(IfUnresolved.Throw);
            return Task.Run(() => lottieFetcher.RemoveFromCache(url));
        }
    }
}
