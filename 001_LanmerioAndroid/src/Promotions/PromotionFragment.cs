/*
 * Shows a promotion either as HTML markup rendered in a WebView or as a web page loaded from a
 * URL. The view model's State picks which of three views is visible: a browser mask, the content
 * or an error layout. On creation, the view model's start redirect URL and every later browser
 * request open in an external app. Once PromotionKind is set, the WebView gets a client that
 * reports finished pages to OnPageLoad and sends link loads through HandleLink. Product-detail
 * requests push a details fragment over this one.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Promotions.ExtraPromotions;
using Lanmerio.Common.Common;
using Lanmerio.Common.Promotions;
using EBind;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Reactive.Linq;
using VisibilitySwitch;
using Lanmerio.Common.AdminTool;
using Lanmerio.Android.Catalog;
using Lanmerio.Common;

namespace Lanmerio.Android.Promotions
{
    [Register("lanmerio.Android.Promotions.PromotionFragment")]
    internal class PromotionFragment : BaseToolbarFragment<PromotionViewModel>
    {
        /// <summary>
        /// The views are kept in fields because SetData and the setup methods run later, from
        /// bindings, not inside OnViewCreated.
        /// </summary>
        private LinearLayout _linearLayout;
        private TextView _toolbarTitle;
        private WebView _webView;
        private ConstraintLayout _errorLayout;

        public PromotionFragment(Func<PromotionViewModel.Parameter, PromotionViewModel> newViewModel) : base(thisFragment =>
            newViewModel.Invoke(thisFragment.RequireNavParam<PromotionViewModel.Parameter>()))
        {
        }
        protected override int LayoutId => Resource.Layout.fragment_promotion;
        protected override bool HasNavigationButton() => true;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // StartWith emits the start redirect URL before any command value, so that URL opens
            // right after creation. The subscription lives as long as the fragment, not its view,
            // so view re-creation does not open it again.
            ViewModel.OpenSystemBrowserCommand
                .StartWith(ViewModel.OnStartRedirectUrl)
                .SafeSubscribe(url =>
                {
                    OpenBrowser(url);
                }, this);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var containerToEnableTouchesOnOpenWeb = view.FindViewById(Resource.Id.promo_container);
            _linearLayout = view.FindViewById<LinearLayout>(Resource.Id.promo_root_layout);
            _toolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title);
            _webView = view.FindViewById<WebView>(Resource.Id.promo_webview);
            var contentLayout = view.FindViewById<FrameLayout>(Resource.Id.frame_layout_content);
            _errorLayout = view.FindViewById<ConstraintLayout>(Resource.Id.layout_common_error);
            
            _webView.VerticalScrollBarEnabled = false;
            _webView.HorizontalScrollBarEnabled = false;

            // JavaScript and DOM storage are switched on for every promotion, whether it is loaded
            // as markup or as a URL.
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            _webView.Settings.DisplayZoomControls = false;
            _webView.Settings.LoadWithOverviewMode = true;
            _webView.SetWebChromeClient(new global::Android.Webkit.WebChromeClient());

            // Each state maps to one view, and switching the state shows that view.
            var visibilitySwitch = new VisibilitySwitch<VisualState>(ViewModel.State);
            visibilitySwitch.Add(VisualState.BrowserMask, containerToEnableTouchesOnOpenWeb);
            visibilitySwitch.Add(VisualState.MainContent, contentLayout);
            visibilitySwitch.Add(VisualState.Error, _errorLayout);

            // Each lambda runs again when the view-model properties it reads change. A state
            // change therefore swaps the visible layout, and a PromotionKind change configures the
            // WebView.
            new EBinding
            {
                () => visibilitySwitch.SwitchState(ViewModel.State),
                () => SetData(ViewModel.PromotionKind)
            }.AutoDispose(ViewLifecycleOwner);

            ViewModel.OpenProductDetailsCommand.SafeSubscribe(parameter =>
            {
                OpenPeoductDetails(parameter);
            }, ViewLifecycleOwner);
        }

        private void SetData(PromotionKind? promotionKind)
        {
            // A null kind means the promotion data is not ready, so neither the title nor the
            // WebView is touched.
            if (promotionKind == null)
            {
                return;
            }

            _toolbarTitle.Text = ViewModel.Title;
                        
            // Only HtmlNative and Link set up the WebView; any other kind leaves it with just the
            // title set.
            switch (promotionKind)
            {
                case PromotionKind.HtmlNative:
                    SetupAsNative();
                    break;
                case PromotionKind.Link:
                    SetupAsWebView();
                    break;
            }
        }

        private void SetupAsNative()
        {
            _webView.SetWebViewClient(new BrowserWebViewClient
            {
                Finished = (webView, url) =>
                {
                    ViewModel.OnPageLoad();
                },
                Loading = Loading
                
            });

            // Markup starts at 300 percent with no wide viewport, while linked pages use 100
            // percent with a wide viewport.
            _webView.SetInitialScale(300);
            _webView.Settings.UseWideViewPort = false;
            _webView.Settings.DefaultTextEncodingName = "utf-8";
            // The markup is loaded as-is with the charset given as the encoding argument, or
            // non-ASCII text can be garbled.
            _webView.LoadDataWithBaseURL(null, ViewModel.DescriptionHtml, "text/html", "utf-8", null);
        }

        private void SetupAsWebView()
        {
            // Digital catalogs get their own client type. Both branches wire the page-finished and
            // link-loading handlers the same way.
            if(ViewModel.IsDigitalCatalog)
            {
                _webView.SetWebViewClient(new DigitalCatalogWebViewClient
                {
                    Finished = (webView, url) =>
                    {
                        ViewModel.OnPageLoad();
                    },
                    Loading = Loading
                });
            }
            else
            {
                _webView.SetWebViewClient(new CustomWebViewClient
                {
                    Finished = (webView, url) =>
                    {
                        ViewModel.OnPageLoad();
                    },
                    Loading = Loading
                });
            }

            _webView.SetInitialScale(100);
            _webView.Settings.UseWideViewPort = true;
            _webView.LoadUrl(ViewModel.Url);
        }

        /// <summary>
        /// The client asks this method whether to handle a link, and it passes the answer from the
        /// view model's HandleLink back as its decision.
        /// </summary>
        private bool Loading(WebView webView, string? url)
        {
            return ViewModel.HandleLink(url);
        }

        private void OpenBrowser(string url)
        {
            // Null or whitespace URLs are skipped, which covers an unset start redirect URL as
            // well.
            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            // Any failure to parse the URL or start the activity is swallowed, and nothing opens
            // when there is no current activity.
            try
            {
                var uri = global::Android.Net.Uri.Parse(url);
                var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, uri);
                Microsoft.Maui.ApplicationModel.Platform.CurrentActivity?.StartActivity(intent);
            }
            catch (Exception)
            {
            }
        }

        private void OpenPeoductDetails(global::Lanmerio.Common.Ecom.Products.ViewModels.ProductDetailsViewModel.Parameter parameter)
        {
            // This fragment is hidden, not replaced, so its WebView stays alive. The details
            // fragment goes into the same container (this fragment's Id), and pressing back pops
            // the transaction and shows the promotion again.
            ParentFragmentManager
                .BeginTransaction()
                .Hide(this)
                .Add<ProductDetailsFragment>(ParentFragment, parameter.ToNavBundle(), containerViewId: Id)
                .AddToBackStack(null)
                .Commit();
        }
    }
}
