/*
 * WebView client that logs each URL the WebView is about to navigate to and lets the inherited
 * Loading delegate decide whether to intercept it. Load errors are never overridden here.
 */
using Android.Content;
using Android.Net;
using Android.Webkit;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Base;

public class BrowserWebViewClient : CustomWebViewClient
{
    public override bool ShouldOverrideUrlLoading(WebView view, string url)
    {
        global::Android.Util.Log.Info("BrowserWebViewClient", $"[ShouldOverrideUrlLoading]: {url}");
        // With no Loading delegate the result is false, so the WebView loads the URL itself.
        return Loading?.Invoke(view, url) ?? false;
    }

    public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
    {
        global::Android.Util.Log.Info("BrowserWebViewClient", $"[ShouldOverrideUrlLoading]: {request?.Url}");
        return Loading?.Invoke(view, request.Url.ToString()) ?? false;
    }

    private void StartLinkIntent(string url)
    {
        var uri = global::Android.Net.Uri.Parse(url);
        var intent = new Intent(Intent.ActionView, uri);
        Platform.CurrentActivity?.StartActivity(intent);
    }

    protected override bool OverrideErrorLoading(WebView webView, string url)
    {
        return false;
    }
}
