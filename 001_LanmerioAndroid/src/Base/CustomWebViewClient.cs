/*
 * Routes WebView navigation and error callbacks to delegate properties and adds injected headers
 * to navigations. A URL load asks IHeaderInjector for headers; when it supplies them, the Loading
 * handler may claim the URL, otherwise the page is reloaded with those headers. Errors first go
 * through OverrideErrorLoading, which by default asks Loading too, before the error handlers run.
 * A main-frame 403 is retried once with injected headers, and HTTP auth is answered from
 * HttpAuthCredentials.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Webkit;
using Lanmerio.Common.DependencyInjection;
using Lanmerio.Common.Networking;
using DryIoc;

namespace Lanmerio.Android.Base
{
	public class CustomWebViewClient : WebViewClient
	{
		public delegate bool UrlLoadingHandler(WebView view, string url);

		public delegate void PageStartedHandler(WebView view, string url);

		public delegate void PageFinishedHandler(WebView view, string url);

		public delegate void WebViewErrorHandler(WebView view, IWebResourceRequest request, WebResourceError error);

		public delegate void HttpErrorHandler(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse);

		private readonly IHeaderInjector _injector =
			DI.ResolverBecauseConstructorInjectionIsNotPossible.Resolve<IHeaderInjector>();

		/// <summary>
		/// Last URL reloaded after a 403; a second 403 for the same URL goes to the error handlers
		/// instead of reloading again.
		/// </summary>
		private string _retried403Url;

		public UrlLoadingHandler Loading { get; set; }

		public PageStartedHandler Started { get; set; }

		public PageFinishedHandler Finished { get; set; }

		public WebViewErrorHandler WebViewError { get; set; }

		public HttpErrorHandler HttpError { get; set; }
		
		public (string Username, string Password)? HttpAuthCredentials { get; set; }

		public bool InjectQratorHeaders { get; set; } = true;

		public bool IgnoreError400 { get; set; }

		public bool IgnoreErrConnectionReset { get; set; }

		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			if (!string.IsNullOrWhiteSpace(url)) {
				if (InjectQratorHeaders && _injector.Inject(url, out var headers)) {
					if (Loading?.Invoke(view, url) == true)
						return true;
					// Returning true cancels the original navigation, which is replaced by a load
					// that carries the injected headers.
					view.LoadUrl(url, headers);
					return true;
				}
				if (Loading != null)
					return Loading(view, url);
			}
			return base.ShouldOverrideUrlLoading(view, url);
		}

		public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
		{
			string url = request?.Url?.ToString();
			// The request's own headers are reused, or an empty dictionary when absent, and the
			// same object is handed to Inject and then LoadUrl.
			var headers = request?.RequestHeaders ?? new Dictionary<string, string>();
			if (!string.IsNullOrWhiteSpace(url))
			{
				if (InjectQratorHeaders && _injector.Inject(url, headers)) {
					if (Loading?.Invoke(view, url) == true)
						return true;
					view.LoadUrl(url, headers);
					return true;
				}
				if (Loading != null)
					return Loading(view, url);
			}
			return base.ShouldOverrideUrlLoading(view, request);
		}

		public override void OnPageStarted(WebView view, string url, Bitmap favicon)
		{
			Started?.Invoke(view, url);
			base.OnPageStarted(view, url, favicon);
		}

		public override void OnPageFinished(WebView view, string url)
		{
			Finished?.Invoke(view, url);
			base.OnPageFinished(view, url);
		}

		public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) {
			var url = request?.Url?.ToString();
			if (!string.IsNullOrWhiteSpace(url) && OverrideErrorLoading(view, request.Url.ToString()))
				return;
			// Matched by substring of the description; ignoring only skips WebViewError, and the
			// base handler still runs.
			var ignore = IgnoreErrConnectionReset && (error.Description.Contains("ERR_CONNECTION_RESET") || error.Description.Contains("ERR_FAILED"));
			if (!ignore)
				WebViewError?.Invoke(view, request, error);
			base.OnReceivedError(view, request, error);
		}

		public override void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) {
			// A 400 is dropped before any handler or the base call runs.
			if (IgnoreError400 && errorResponse.StatusCode == 400)
				return;
			var url = request?.Url?.ToString();
			var haveNotEmptyUrl = !string.IsNullOrWhiteSpace(url);
			// Example: a first 403 on main-frame URL A reloads A; another 403 on A reaches
			// HttpError; a 403 on B then reloads B, after which A may be retried again.
			if (InjectQratorHeaders && errorResponse.StatusCode == 403 && haveNotEmptyUrl && request.IsForMainFrame && url != _retried403Url)
			{
				var headers = request.RequestHeaders ?? new Dictionary<string, string>();
				if (_injector.Inject(url, headers))
				{
					_retried403Url = url;
					view.LoadUrl(url, headers);
					return;
				}
			}
			if (haveNotEmptyUrl && OverrideErrorLoading(view, request.Url.ToString()))
				return;
			HttpError?.Invoke(view, request, errorResponse);
			base.OnReceivedHttpError(view, request, errorResponse);
		}

		/// <summary>
		/// Subclasses may change this; by default a true result from Loading swallows the error.
		/// </summary>
		protected virtual bool OverrideErrorLoading(WebView webView, string url) => Loading != null && Loading(webView, url);

		public override void OnReceivedHttpAuthRequest(WebView view, HttpAuthHandler handler, string host, string realm)
		{
			// With no credentials the request is cancelled.
			if (!HttpAuthCredentials.HasValue)
			{
				handler.Cancel();
				return;
			}
			handler.Proceed(HttpAuthCredentials.Value.Username, HttpAuthCredentials.Value.Password);
		}
	}
}
