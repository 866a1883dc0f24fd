/*
 * Treats a URL as a supported universal link only if it is non-empty, parses as absolute, uses
 * HTTPS and has one of the listed hosts; the parsed Uri comes back through the out parameter.
 */
using System;
using System.Linq;

namespace Lanmerio.Common.Managers.UniversalLink;

public class UniversalLinkChecker
{
    public bool CheckUniversalLinkSupport(string url, out Uri uri)
    {
        uri = null!;
        return !string.IsNullOrEmpty(url) 
               && Uri.TryCreate(url, UriKind.Absolute, out uri) 
               && uri.Scheme == Uri.UriSchemeHttps 
               && SupportedDomains.Contains(uri.Host);
    }

    private readonly string[] SupportedDomains =
    [
        //Production Host
        "mlnk.shop.example",
        //Dev Host
        "mlnks.shop.example",
    ];
}
