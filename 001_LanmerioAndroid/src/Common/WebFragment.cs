/*
 * Fragment with a WebView that shows either HTML content or a web page from its view model, which
 * is created from the navigation parameter. Commands from the view model open a link in the system
 * browser, open product details on top of this fragment, close the screen, or load new content or
 * URLs. Links the page follows go to the view model's HandleLink. OnCreate subscribes to the
 * commands, while the WebView itself is found and configured in OnViewCreated before the first
 * load.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using System;
using System.Reactive;
using System.Reactive.Linq;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Android.Common
{
    [global::Android.Runtime.Register("lanmerio.Android.Common.WebFragment")]
    internal class WebFragment : BaseToolbarFragment<WebViewModel>
    {
        private TextView _toolbarTitle;
        private WebView _webView;

        /// <summary>
        /// The view model factory runs with the navigation parameter read from this fragment.
        /// </summary>
        public WebFragment(Func<WebViewModel.Parameter, WebViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<WebViewModel.Parameter>())) { }

        protected override int LayoutId => Resource.Layout.fragment_web;

        protected override bool HasNavigationButton() => true;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            ViewModel.OpenSystemBrowserCommand.SafeSubscribe(OpenBrowser, this);
            ViewModel.OpenProductDetailsCommand.SafeSubscribe(OpenProductDetails, this);
            // Close pops the back stack immediately, removing this fragment at once.
            ViewModel.CloseCommand.SafeSubscribe(_ => ParentFragmentManager.PopBackStackImmediate(), this);
            // The view model's initial Content and Url are loaded once the view exists, with no
            // command needed. The loaders ignore empty values.
            ViewModel.LoadContentCommand.SafeSubscribe(LoadNative, this);
            ViewModel.LoadUrlCommand.SafeSubscribe(LoadWeb, this);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Init views
            _toolbarTitle = view.FindViewById<TextView>(AndroidX.AppCompat.Resource.Id.action_bar_title);
            _webView = view.FindViewById<WebView>(Resource.Id.web);

            // Setup widgets
            _toolbarTitle.Text = string.Empty;

            _webView.VerticalScrollBarEnabled = false;
            _webView.HorizontalScrollBarEnabled = false;
            // JavaScript and DOM storage are enabled for the page; scroll bars and zoom controls
            // are hidden.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.DisplayZoomControls = false;
            _webView.Settings.LoadWithOverviewMode = true;

            _webView.SetWebChromeClient(new WebChromeClient());

            LoadNative(ViewModel.Content);
            // When both Content and Url are set, LoadWeb runs second and replaces the client and
            // the loaded HTML with the page.
            LoadWeb(ViewModel.Url);
        }

        /// <summary>
        /// Passed to both web view clients as their Loading hook; the view model's answer is
        /// returned to the client.
        /// </summary>
        private bool Loading(WebView webView, string url) =>
            ViewModel.HandleLink(url);

        private void LoadNative(string content)
        {
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            _webView.SetWebViewClient(new BrowserWebViewClient
            {
                Finished = (view, _) => { },
                Loading = Loading,
            });
            // HTML is shown at 300 percent scale without a wide viewport, decoded as UTF-8, with a
            // null base URL.
            _webView.SetInitialScale(300);
            _webView.Settings.UseWideViewPort = false;
            _webView.Settings.DefaultTextEncodingName = "utf-8";
            _webView.LoadDataWithBaseURL(null, content, "text/html; charset=utf-8", "utf-8", null);
        }

        private void LoadWeb(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            _webView.SetWebViewClient(new CustomWebViewClient
            {
                Finished = (webView, url) => { },
                Loading = Loading,
            });
            // Web pages use 100 percent scale and the wide viewport, unlike the HTML path.
            _webView.SetInitialScale(100);
            _webView.Settings.UseWideViewPort = true;
            _webView.LoadUrl(url);
        }

        private void OpenBrowser(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            try
            {
                var uri = global::Android.Net.Uri.Parse(url);
                var intent = new Intent(Intent.ActionView, uri);
                // If there is no current activity nothing happens; any exception from parsing or
                // starting the intent is caught, leaving the screen unchanged.
                Platform.CurrentActivity?.StartActivity(intent);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This fragment is hidden rather than removed and the transaction goes on the back stack,
        /// so Back removes the details and shows this fragment again with its page intact.
        /// </summary>
        private void OpenProductDetails(Lanmerio.Common.Ecom.Products.ViewModels.ProductDetailsViewModel.Parameter parameter) =>
            ParentFragmentManager.BeginTransaction()
                .Hide(this)
                .Add<ProductDetailsFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
    }
}
