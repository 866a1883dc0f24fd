/*
 * Shows a toolbar screen that adds a user card through a web page. A WebView with JavaScript and
 * DOM storage enabled reports page starts, finishes and errors to the view model. The view model
 * drives which of the data, loading and error layouts is visible. It pushes the URL to open and
 * the go-back request as streams, which are observed on the main thread because the WebView and
 * the fragment manager must be used there. The error layout offers a retry and a contact button
 * that opens the loyalty card screen.
 */
using System;
using System.Reactive.Linq;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.Profile.UserCards;
using EBind;
using VisibilitySwitch;

namespace Lanmerio.Android.Profile.UserCards
{
    internal class UserCardsAddFragment : BaseToolbarFragment<UserCardsAddViewModel>
    {
        private WebView _webView = null!;

        public UserCardsAddFragment(Func<Fragment, UserCardsAddViewModel> newViewModel) : base(newViewModel)
        {
        }

        protected override int LayoutId => Resource.Layout.user_cards_add_fragment;

        protected override bool HasNavigationButton() => true;
        
        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var dataContent = view.FindViewById<LinearLayout>(Resource.Id.data_content);
            var titleTextView = view.FindViewById<TextView>(Resource.Id.title_text_view);
            _webView = view.FindViewById<WebView>(Resource.Id.web_view);
            var loadingContent = view.FindViewById(Resource.Id.loading_content);

            var errorContentView = view.FindViewById(Resource.Id.error_content)!;
            var errorMessage = errorContentView.FindViewById<TextView>(Resource.Id.message_text_view)!;
            var errorHint = errorContentView.FindViewById<TextView>(Resource.Id.hint_text_view)!;
            var errorRetryButton = errorContentView.FindViewById<Button>(Resource.Id.error_retry_button)!;
            var errorContactButton = errorContentView.RequireView<Button>(Resource.Id.error_contact_button);

            titleTextView.Text = ViewModel.ScreenTitle;

            // The client forwards each of its four callbacks to one of the methods below, so load
            // and error handling is decided by the view model rather than here.
            _webView.SetWebViewClient(new CustomWebViewClient()
            {
                Loading = OnWebViewStarted,
                Finished = OnWebViewFinished,
                HttpError = OnHttpError,
                WebViewError = OnWebViewError,
            });
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.BuiltInZoomControls = true;
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.Settings.UseWideViewPort = true;
            _webView.SetWebChromeClient(new WebChromeClient());

            // The switch starts in Idle, which has no layout listed for it.
            var visibilitySwitch = new VisibilitySwitch<VisualState>(VisualState.Idle)
            {
                { VisualState.Data, dataContent },
                { VisualState.Loading, loadingContent },
                { VisualState.Error, errorContentView },
            };

            void LoadTokenUrl(string url)
            {
                _webView.LoadUrl(url);
            }

            // Popping the back stack undoes the transaction in UserCardsFragment.OpenAddCard,
            // which hid the card list, so the list is shown again.
            void GoBack()
            {
                ParentFragmentManager.PopBackStack();
            }

            new EBinding()
                .Add(() => errorMessage.Text == ViewModel.ErrorMessage)
                .Add(() => errorHint.Text == ViewModel.ErrorHint)
                .Add(() => visibilitySwitch.SwitchState(ViewModel.State))
                .Add(errorRetryButton, nameof(errorRetryButton.Click), ViewModel.Retry)
                .Add(errorContactButton, nameof(errorContactButton.Click), () =>  Show<LoyaltyCardPdf417PortraitFragment>())
                .AutoDispose(ViewLifecycleOwner);

            // Every URL the view model emits is loaded into the same WebView while the view
            // exists.
            ViewModel.LoadTokenUrlCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(LoadTokenUrl)
                .AutoDispose(ViewLifecycleOwner);

            ViewModel.GoBackCommand
                .ObserveOn(MainThread.Scheduler)
                .Subscribe(_ => GoBack())
                .AutoDispose(ViewLifecycleOwner);
        }

        private void OnWebViewError(WebView view, IWebResourceRequest? request, WebResourceError? error)
        {
            string errorString = "unknown error";
            // WebResourceError.Description exists only from API level 23, so older devices report
            // the fixed fallback text instead.
            if (OperatingSystem.IsAndroidVersionAtLeast(23))
            {
                errorString = error!.Description;
            }
            ViewModel.OnError(errorString);
        }

        private void OnHttpError(WebView view, IWebResourceRequest? request, WebResourceResponse errorresponse)
        {
            ViewModel.OnError(errorresponse.ReasonPhrase!);
        }

        /// <summary>
        /// Receives the URL of the page being loaded; the view model's boolean goes back to the web
        /// view client unchanged.
        /// </summary>
        private bool OnWebViewStarted(WebView view, string url)
        {
            return ViewModel.OnPageLoading(url);
        }

        private void OnWebViewFinished(WebView view, string url)
        {
            ViewModel.OnPageLoaded(url);
        }
    }
}
