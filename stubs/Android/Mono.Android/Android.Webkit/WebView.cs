// Stand-in for the Android host (Mono.Android): Android.Webkit. This host has no browser engine: a WebView
// keeps its settings, clients and JavaScript interfaces, and loading a URL (or data) records it and tells
// the WebViewClient the page started and finished, on the main loop, as a page that loads. An http(s) page
// is fetched through the platform's HTTP handler (so a backend host reaches the backend stand-in); each
// redirect is offered to the WebViewClient's ShouldOverrideUrlLoading, which may take it, before it loads;
// a page that answers an HTTP error is reported to its OnReceivedHttpError; a page that cannot be fetched
// stays empty. A person taps the page's links (TapLink).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Webkit
{
    [Register("android/webkit/WebView")]
    public class WebView : AbsoluteLayout
    {
        private WebViewClient _client = new WebViewClient();
        private WebChromeClient _chromeClient;
        private readonly Dictionary<string, Java.Lang.Object> _javascriptInterfaces = new Dictionary<string, Java.Lang.Object>();
        private readonly Lazy<HttpClient> _http = new Lazy<HttpClient>(() => new HttpClient(new Xamarin.Android.Net.AndroidMessageHandler { AllowAutoRedirect = false }));

        public WebView(Context context) : base(context)
        {
        }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs)
        {
        }

        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public string OriginalUrl { get; private set; }

        public string Title { get; private set; }

        public int Progress { get; private set; }

        public float Scale { get; private set; } = 1f;

        /// <summary>Stand-in-only: the HTML the page shows: given to LoadData, or fetched by loading its URL.</summary>
        public string LoadedData { get; private set; }

        /// <summary>Stand-in-only: the page's links, the text each shows and where it goes.</summary>
        public IEnumerable<(string Text, string Url)> Links => Regex.Matches(LoadedData ?? string.Empty, @"<a\b[^>]*\bhref=""([^""]*)""[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase)
            .Select(m => (Regex.Replace(m.Groups[2].Value, "<[^>]*>", string.Empty).Trim(), m.Groups[1].Value));

        /// <summary>Stand-in-only: the objects added for JavaScript, by name.</summary>
        public IReadOnlyDictionary<string, Java.Lang.Object> JavascriptInterfaces => _javascriptInterfaces;

        public WebViewClient WebViewClient => _client;

        public WebChromeClient WebChromeClient => _chromeClient;

        /// <summary>
        /// Ignores the suffix. Android uses it to choose the WebView data directory.
        /// </summary>
        public static void SetDataDirectorySuffix(string suffix)
        {
        }

        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();

        public void SetWebChromeClient(WebChromeClient client) => _chromeClient = client;

        public void SetInitialScale(int scaleInPercent) => Scale = scaleInPercent / 100f;

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => _javascriptInterfaces[name] = @object;

        public void LoadUrl(string url) => LoadUrl(url, null);

        /// <summary>
        /// The extra headers are ignored here. Android sends them with the request.
        /// </summary>
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            LoadedData = null;
            Load(url);
        }

        /// <summary>
        /// Stand-in-only: a person's tap on the link showing that text (a whole text first, then one holding it):
        /// the WebViewClient may take it, else the page goes there.
        /// </summary>
        public void TapLink(string text)
        {
            var url = new System.Uri(new System.Uri(Url), Links.OrderBy(l => l.Text != text).First(l => l.Text.Contains(text)).Url).ToString();
            if (!_client.ShouldOverrideUrlLoading(this, new Request(url, false)))
                LoadUrl(url);
        }

        public void LoadData(string data, string mimeType, string encoding)
        {
            // The data is kept exactly as given, whatever the encoding. Android base64-decodes it
            // when the encoding is "base64", so LoadedData and Links read the raw text.
            LoadedData = data;
            Load("data:" + mimeType + "," + data);
        }

        /// <summary>Shows the data as the page at baseUrl (about:blank when none is given).</summary>
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            LoadedData = data;
            Load(baseUrl ?? "about:blank");
        }

        public void Reload()
        {
            if (Url != null)
                Load(Url);
        }

        /// <summary>
        /// Does nothing here. In Android it goes back one page in the history.
        /// </summary>
        public void GoBack()
        {
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        /// <summary>
        /// Only clears the JavaScript interfaces. Loading still works afterwards, while Android
        /// does not allow the WebView to be used once destroyed.
        /// </summary>
        public void Destroy() => _javascriptInterfaces.Clear();

        private void Load(string url)
        {
            Url = url;
            OriginalUrl ??= url;
            Progress = 0;
            Post(async () =>
            {
                if (Url != url)
                    return;
                _client.OnPageStarted(this, url, null);
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    try
                    {
                        using var response = await _http.Value.GetAsync(url);
                        if (Url != url)
                            return;
                        if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location != null)
                        {
                            var to = new System.Uri(new System.Uri(url), response.Headers.Location).ToString();
                            if (!_client.ShouldOverrideUrlLoading(this, new Request(to, true)))
                                Load(to);
                            return;
                        }
                        // The error response has no headers and no body. A non-HTML body is never
                        // read at all, so LoadedData stays null for it.
                        if ((int)response.StatusCode >= 400)
                            _client.OnReceivedHttpError(this, new Request(url, false), new WebResourceResponse(response.Content.Headers.ContentType?.MediaType,
                                response.Content.Headers.ContentType?.CharSet, (int)response.StatusCode, response.ReasonPhrase, null, null));
                        if (response.Content.Headers.ContentType?.MediaType == "text/html")
                            LoadedData = await response.Content.ReadAsStringAsync();
                    }
                    catch (HttpRequestException)
                    {
                    }
                }
                Progress = 100;
                // Progress jumps straight from 0 to 100, so the chrome client sees only 100.
                // Android also reports the values in between.
                _chromeClient?.OnProgressChanged(this, 100);
                _client.OnPageFinished(this, url);
            });
        }

        /// <summary>A navigation the page makes itself: a tapped link, or a redirect.</summary>
        private sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(string url, bool redirect) => (Url, IsRedirect) = (Android.Net.Uri.Parse(url), redirect);

            public Android.Net.Uri Url { get; }

            public string Method => "GET";

            public IDictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();

            public bool IsForMainFrame => true;

            public bool HasGesture => !IsRedirect;

            public bool IsRedirect { get; }
        }
    }

    [Register("android/widget/AbsoluteLayout")]
    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context)
        {
        }

        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected AbsoluteLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    [Register("android/webkit/ValueCallback")]
    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    [Register("android/webkit/WebSettings")]
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }

        public bool DomStorageEnabled { get; set; }

        public bool LoadWithOverviewMode { get; set; }

        public bool UseWideViewPort { get; set; }

        public bool BuiltInZoomControls { get; set; }

        public bool DisplayZoomControls { get; set; } = true;

        public string DefaultTextEncodingName { get; set; } = "UTF-8";
    }

    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3,
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2,
    }

    [Register("android/webkit/WebViewClient")]
    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => ShouldOverrideUrlLoading(view, request.Url?.ToString());

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse)
        {
        }

        public virtual void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm) => handler.Cancel();
    }

    [Register("android/webkit/WebChromeClient")]
    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }
    }

    [Register("android/webkit/WebResourceRequest")]
    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }

        string Method { get; }

        IDictionary<string, string> RequestHeaders { get; }

        bool IsForMainFrame { get; }

        bool HasGesture { get; }

        bool IsRedirect { get; }
    }

    [Register("android/webkit/WebResourceResponse")]
    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            Data = data;
            StatusCode = 200;
            ReasonPhrase = "OK";
        }

        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
            Data = data;
        }

        public string MimeType { get; set; }

        public string Encoding { get; set; }

        public int StatusCode { get; private set; }

        public string ReasonPhrase { get; private set; }

        public IDictionary<string, string> ResponseHeaders { get; set; }

        public Stream Data { get; set; }
    }

    [Register("android/webkit/WebResourceError")]
    public abstract class WebResourceError : Java.Lang.Object
    {
        public abstract Java.Lang.ICharSequence DescriptionFormatted { get; }

        public string Description => DescriptionFormatted?.ToString();
    }

    public enum ClientError
    {
        Unknown = -1,
        HostLookup = -2,
        Connect = -6,
        Timeout = -8,
    }

    [Register("android/webkit/HttpAuthHandler")]
    public class HttpAuthHandler : Java.Lang.Object
    {
        /// <summary>Stand-in-only: the credentials the app answered with (null if cancelled).</summary>
        public (string user, string password)? Credentials { get; private set; }

        public void Proceed(string username, string password) => Credentials = (username, password);

        public void Cancel() => Credentials = null;
    }

    [Register("android/webkit/SslErrorHandler")]
    public class SslErrorHandler : Java.Lang.Object
    {
        /// <summary>
        /// Both are empty here. In Android, Proceed continues the load despite the certificate
        /// error and Cancel stops it.
        /// </summary>
        public void Proceed()
        {
        }

        public void Cancel()
        {
        }
    }

    [Register("android/webkit/MimeTypeMap")]
    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["html"] = "text/html", ["htm"] = "text/html", ["css"] = "text/css", ["js"] = "application/javascript",
            ["json"] = "application/json", ["png"] = "image/png", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg",
            ["gif"] = "image/gif", ["svg"] = "image/svg+xml", ["webp"] = "image/webp", ["pdf"] = "application/pdf",
            ["woff"] = "font/woff", ["woff2"] = "font/woff2", ["ttf"] = "font/ttf", ["txt"] = "text/plain",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        /// <summary>
        /// Any file name gives its text after the last dot. Android returns an empty string when
        /// the name has characters outside its allowed set.
        /// </summary>
        public static string GetFileExtensionFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return string.Empty;
            var path = url.Split('#')[0].Split('?')[0];
            var name = path.Substring(path.LastIndexOf('/') + 1);
            var dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : string.Empty;
        }

        /// <summary>
        /// Only the sixteen extensions listed in Types are known, and any other gives null.
        /// Android's map knows many more.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && Types.TryGetValue(extension, out var type) ? type : null;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    [Register("android/webkit/CookieManager")]
    public class CookieManager : Java.Lang.Object
    {
        private static readonly CookieManager Instance = new CookieManager();
        private readonly Dictionary<string, List<string>> _cookies = new Dictionary<string, List<string>>();

        public static CookieManager GetInstance() => Instance;
    }
}

namespace Android.Net.Http
{
    [Register("android/net/http/SslError")]
    public class SslError : Java.Lang.Object
    {
    }
}
