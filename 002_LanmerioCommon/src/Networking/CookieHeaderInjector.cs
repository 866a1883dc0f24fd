using System.Net;

namespace Lanmerio.Common.Networking;

/// <summary>
/// Gives a web view the cookies that the app's HTTP clients hold for a URL in the shared cookie jar, so
/// pages of the app's hosts pass the same protection as its requests.
/// </summary>
internal class CookieHeaderInjector : IHeaderInjector
{
    private readonly CookieContainer _cookies;

    public CookieHeaderInjector(CookieContainer cookies)
    {
        _cookies = cookies;
    }

    public bool Inject(string url, out IDictionary<string, string> headers)
    {
        headers = new Dictionary<string, string>();
        return Inject(url, headers);
    }

    public bool Inject(string url, IDictionary<string, string> existingHeaders)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
        {
            return false;
        }

        var cookieHeader = _cookies.GetCookieHeader(uri);
        if (string.IsNullOrEmpty(cookieHeader))
        {
            return false;
        }

        existingHeaders["Cookie"] = cookieHeader;
        return true;
    }
}
