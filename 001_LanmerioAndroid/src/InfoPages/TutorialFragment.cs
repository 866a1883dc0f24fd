/*
 * Shows a tutorial in a WebView, either from an HTML string supplied by the view model or by
 * loading a remote URL. Page events from the WebView drive the view model's loading, content and
 * error state. OnViewCreated wires the client, the bindings and the reload subscription, then
 * picks SetupAsNative or SetupAsWebView from ContentType. The _webView field is shared so that
 * ReloadWebView can reach it when ReloadCommand fires.
 */
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using EBind;
using System;
using VisibilitySwitch;
using Lanmerio.Android.LoyaltyProgram;

namespace Lanmerio.Android.InfoPages
{
    internal class TutorialFragment : BaseToolbarFragment<TutorialViewModel>
    {
        /// <summary>
        /// Assigned only in OnViewCreated. The null! only silences the nullable warning, so the
        /// field must not be touched before the view exists.
        /// </summary>
        private WebView _webView = null!;

        public TutorialFragment(Func<TutorialViewModel.Parameter, TutorialViewModel> newViewModel)
            : base(thisFragment => newViewModel(thisFragment.RequireNavParam<TutorialViewModel.Parameter>()))
        {
        }

        protected override int LayoutId => Resource.Layout.tutorial_fragment;

        protected override bool HasNavigationButton() => true;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var titleTextView = view.FindViewById<TextView>(Resource.Id.toolbarTitleTextView);
            var loadingView = view.FindViewById(Resource.Id.loadingView);
            var contentView = view.FindViewById(Resource.Id.contentView);
            var errorView = view.FindViewById(Resource.Id.errorView);
            var errorMessage = errorView.FindViewById<TextView>(Resource.Id.titleTextView);
            var errorHint = errorView.FindViewById<TextView>(Resource.Id.hintTextView);
            var retryButton = errorView.FindViewById<Button>(Resource.Id.retryButton);
            var loyaltyCard = errorView.RequireView<Button>(Resource.Id.loyaltyApplicationButton);
            _webView = view.FindViewById<WebView>(Resource.Id.webView);
            // Navigation URLs go to OverrideUrlHandlingIfNeccesary. Page start and finish, and
            // both HTTP and WebView errors, are forwarded to the view model so that its State
            // follows the page.
            _webView.SetWebViewClient(new CustomWebViewClient
            {
                Loading = (webview, url) => ViewModel.OverrideUrlHandlingIfNeccesary(url),
                Started = (webView, url) => ViewModel.OnPageStarted(),
                HttpError = (webView, request, error) => ViewModel.OnPageError(),
                WebViewError = (webView, request, error) =>  ViewModel.OnPageError(),
                Finished = (webView, url) => ViewModel.OnPageFinished()
            });
            _webView.SetWebChromeClient(new WebChromeClient());
            // JavaScript and DOM storage are enabled so that scripted pages can run and use web
            // storage.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;

            // Starts fixed at Loading rather than at ViewModel.State, and the state binding below
            // then moves it to the view model's current state.
            var visibilitySwitch = new VisibilitySwitch<TutorialViewModel.VisualState>(TutorialViewModel.VisualState.Loading)
            {
                { TutorialViewModel.VisualState.Loading, loadingView },
                { TutorialViewModel.VisualState.Content, contentView },
                { TutorialViewModel.VisualState.Error, errorView }
            };

            titleTextView.Text = ViewModel.Title;
            retryButton.Text = ViewModel.ErrorButtonText;

            var binding = new EBinding();
            binding.Add(() => errorMessage.Text == ViewModel.ErrorTitle);
            binding.Add(() => errorHint.Text == ViewModel.ErrorMessage);
            binding.Add(() => visibilitySwitch.SwitchState(ViewModel.State));
            binding.Add(retryButton, nameof(retryButton.Click), ViewModel.RetryClick);
            binding.Add(loyaltyCard, nameof(loyaltyCard.Click), () => Show<LoyaltyCardPdf417PortraitFragment>());
            binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
            // Tied to the view lifecycle because the handler uses _webView, which belongs to the
            // current view.
            ViewModel.ReloadCommand.SafeSubscribe(_ => ReloadWebView(), ViewLifecycleOwner);

            // A ContentType other than these two leaves the WebView empty.
            if (ViewModel.ContentType == TutorialContentType.Native)
            {
                SetupAsNative();
            }
            else if (ViewModel.ContentType == TutorialContentType.WebView)
            {
                SetupAsWebView();
            }
        }

        private void SetupAsNative()
        {
            // Inline HTML is shown at 300% initial scale with the wide viewport off, so the page
            // lays out at the device width with enlarged content.
            _webView.SetInitialScale(300);
            _webView.Settings.UseWideViewPort = false;
            _webView.Settings.DefaultTextEncodingName = "utf-8";
            // A null base URL and a null history URL are passed, and UTF-8 is declared in both the
            // MIME type and the encoding argument.
            _webView.LoadDataWithBaseURL(null, ViewModel.HtmlWrappedDescription, "text/html; charset=utf-8", "utf-8", null);
        }

        private void SetupAsWebView()
        {
            // A remote page starts at 100% scale with the wide viewport on, so the WebView honours
            // the page's own viewport settings.
            _webView.SetInitialScale(100);
            _webView.Settings.UseWideViewPort = true;
            // The ! assumes the view model always supplies Url when ContentType is WebView.
            _webView.LoadUrl(ViewModel.Url!);
        }

        /// <summary>
        /// Runs on each ReloadCommand emission and reloads the WebView's current content in place,
        /// without running the setup methods again.
        /// </summary>
        private void ReloadWebView() => _webView.Reload();
    }
}
