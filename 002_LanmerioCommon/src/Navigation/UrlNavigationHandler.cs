/*
 * Decides where a URL opens: links the universal-links service claims are handed to it, and
 * anything else opens in the external browser. Both calls are fire-and-forget, so HandleUrl
 * returns at once, and its result only tells whether the app took the link itself.
 */
using AsyncAwaitBestPractices;
using Lanmerio.Common.UniversalLinks;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Navigation;

public class UrlNavigationHandler
{
    private readonly IUniversalLinksService _universalLinksService;
    private readonly BrowserLaunchOptions _browserLaunchOptions;

    public UrlNavigationHandler(IUniversalLinksService universalLinksService)
    {
        _universalLinksService = universalLinksService;
        _browserLaunchOptions = new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.External };
    }

    public bool HandleUrl(string url)
    {
        if (_universalLinksService.ShouldHandleLink(url))
        {
            _universalLinksService.HandleLink(url).SafeFireAndForget();
            return true;
        }

        Browser.OpenAsync(url, _browserLaunchOptions).SafeFireAndForget();
        return false;
    }
}
