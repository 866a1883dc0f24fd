/*
 * Loads WebView resources itself whenever the header injector supplies extra headers for a URL. It
 * repeats the request through HttpURLConnection with the original and extra headers, then wraps
 * the status, headers and body in a WebResourceResponse. Failures are logged locally, sent to the
 * log service and reported to analytics. The caller then gets null, just as it does when no
 * headers are needed.
 */
namespace Lanmerio.Android.Common.Network;

using System;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Networking;
using Lanmerio.Android.Helpers;
using Java.Net;
using System.Collections.Generic;
using System.Linq;


using global::Android.Webkit;
using System.Net.Http;

public class WebViewResourceLoader
{
    private const string Tag = "WebViewResourceLoader";

    private readonly IHeaderInjector _injector;
    private readonly ILogService _logService;

    public WebViewResourceLoader(
        IHeaderInjector injector,
        ILogService logService)
    {
        _injector = injector;
        _logService = logService;
    }

    public WebResourceResponse? Load(
        WebView webView,
        IWebResourceRequest request)
    {
        // Url may be null, which makes url null; it then skips the request and only reaches the
        // null return.
        var url = request.Url?.ToString();
        
        try
        {
            // Inject decides per URL whether interception is needed and, if so, returns the
            // headers to add.
            if (!string.IsNullOrWhiteSpace(url) && _injector.Inject(url, out var additionalHeaders))
            {
                return TryMakeRequest(request, additionalHeaders);
            }
        }
        catch (Exception e)
        {
            // Each failure is recorded three ways, and the method still returns null rather than
            // rethrowing.
            LogHelper.Log(Tag, $"Failed to load '{url}': {e}", true);
            _logService.LogError(
                Tag,
                $"Ошибка загрузки WebView '{url}': {e}",
                LogType.Common);
            
            Lanmerio.Common.Analytics.AppCenter.DevAnalytics.Report(
                message: "Failed to load resource for webview",
                ex: e,
                parameters: new Dictionary<string, string> {{ "url", url! }});
        }

        return null;
    }
    
    private WebResourceResponse TryMakeRequest(IWebResourceRequest request, IDictionary<string, string> additionalHeaders)
    {
        var method = request.Method;
        var url = request.Url.ToString();
        
        LogHelper.Log(Tag, $"processRequest: '{method} {url}'");

        // The MIME type comes from the URL's extension, e.g. ".../logo.png" gives "png" and then
        // "image/png".
        var extension = MimeTypeMap.GetFileExtensionFromUrl(url);

        var mime = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);

        var urlConnection = (HttpURLConnection) new URL(url).OpenConnection()!;
        urlConnection.RequestMethod = method;
        urlConnection.DoInput = true;
        urlConnection.UseCaches = false;

        
        // headers
        if (request.RequestHeaders is { Count: > 0 })
            foreach (var (key, value) in request.RequestHeaders)
                urlConnection.SetRequestProperty(key, value);

        // These are applied after the WebView's own headers, so an injected header replaces one
        // with the same name.
        foreach (var (key, value) in additionalHeaders)
            urlConnection.SetRequestProperty(key, value);

        // Reading the header fields makes HttpURLConnection connect and send the request, so every
        // header has to be set before this line.
        var headers = ConvertResponseHeaders(urlConnection.HeaderFields);

        var statusCode = (int) urlConnection.ResponseCode;
        // Only 2xx responses use the input stream; other codes pass the error stream, which may be
        // null.
        var responseStream = statusCode is >= 200 and < 300 
            ? urlConnection.InputStream!
            : urlConnection.ErrorStream;

        var wrResponse = new WebResourceResponse(
            mime,
            urlConnection.ContentEncoding,
            (int) urlConnection.ResponseCode,
            urlConnection.ResponseMessage ?? string.Empty,
            headers,
            responseStream);

        LogHelper.Log(Tag, $"processRequest '{method} {url}' is successful");
        return wrResponse;
    }
    
    /// <summary>
    /// Flattens HttpURLConnection's multi-valued headers into the single-string map that
    /// WebResourceResponse takes.
    /// </summary>
    private static IDictionary<string, string> ConvertResponseHeaders(
        IDictionary<string, IList<string>>? headers)
    {
        if (headers == null)
        {
            return new Dictionary<string, string>();
        }

        var converted = new Dictionary<string, string>();

        foreach (var (key, value) in headers)
            if (key != null)
                converted.TryAdd(key, string.Join(",", value));
        
        return converted;
    }
}
