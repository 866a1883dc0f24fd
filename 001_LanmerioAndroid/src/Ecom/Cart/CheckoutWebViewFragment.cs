/*
 * Hosts the checkout payment page in a WebView and turns its events into view-model calls. Page
 * start, finish and errors go from CustomWebViewClient to the view model. The view model drives
 * the visible panel (content, progress or error), the texts and the URL through EBinding. It also
 * emits commands that this fragment carries out: reload, pop back to checkout or cart, open the
 * success or order-not-paid screen, or hand a URL to the browser or another app. Back presses go
 * to the view model through a callback registered in OnCreate and switched off while the fragment
 * is hidden.
 */
using System.Linq;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Lanmerio.Android.Base;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Ecom.Cart.ViewModels;
using Lanmerio.Common.Extensions;
using AndroidX.AppCompat.Widget;
using AndroidX.Activity;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Extensions;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using Android.Content;
using Microsoft.Maui.ApplicationModel;
using EBind;

namespace Lanmerio.Android.Ecom.Cart;

class CheckoutWebViewFragment : BaseFragment<CheckoutWebViewModel>
{
    private LinearLayout _defaultLayout;
    private ConstraintLayout _errorLayout;
    private FrameLayout _progressLayout;
    private TextView _toolbarTitle;
    private WebView _webView;

    /// <summary>
    /// Maps each visual state to the layout shown for it; it is rebuilt for each view in
    /// OnViewCreated.
    /// </summary>
    private VisibilitySwitch.VisibilitySwitch<CheckoutWebViewModel.VisualState> _visibilitySwitch;

    // Error state
    private TextView _errorTitle;
    private TextView _errorMessage;
    private AppCompatButton _retryButton;
    private Button _showQrButton;
    private OnBackPressedCallback _backPressCallback;

    protected override int LayoutId => Resource.Layout.fragment_checkout_webview;

    /// <summary>
    /// Full URL strings whose HTTP errors are not reported to the view model; see OnHttpError.
    /// </summary>
    private List<string> _urlsForIgnore = new List<string> { "https://3dsp2.vtb.ru/http-json" };


    public CheckoutWebViewFragment(Func<CheckoutWebViewModel.Parameter, CheckoutWebViewModel> newViewModel) :
        base(thisFragment => newViewModel(thisFragment.RequireNavParam<CheckoutWebViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // Registered with the fragment as lifecycle owner, so Back triggers the view model's back
        // command. The returned callback is kept so it can be enabled, disabled and removed later.
        _backPressCallback = RequireActivity().OnBackPressedDispatcher.AddCallback(
            this,
            ViewModel.OnBackCommand.Trigger
        );

        ViewModel.SuccessfulPaymentCommand
            .SafeSubscribe(p => ShowSuccessfulPayment(p).SafeFireAndForget(), this);
        ViewModel.ReloadCommand
            .SafeSubscribe(ReloadWebView, this);
        ViewModel.ReturnToCheckoutCommand
            .SafeSubscribe(ReturnToCheckout, this);
        ViewModel.ReturnToCartCommand
            .SafeSubscribe(ReturnToCart, this);
        ViewModel.OpenSystemBrowserCommand
            .SafeSubscribe(OpenBrowser, this);
        ViewModel.OpenThirdPartyAppCommand
            .SafeSubscribe(LaunchThirdPartyIntent, this);
        // Routed through PerformDebouncingTask with OpenOrderNotPaid as the task. The subscription
        // ignores its items and only keeps that pipeline running.
        ViewModel.OpenOrderNotPaidCommand
            .PerformDebouncingTask(OpenOrderNotPaid)
            .SafeSubscribe(_ => { }, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        _defaultLayout = view.FindViewById<LinearLayout>(Resource.Id.defaultLayout);
        _errorLayout = view.FindViewById<ConstraintLayout>(Resource.Id.errorLayout);
        _progressLayout = view.FindViewById<FrameLayout>(Resource.Id.progressLayout);
        _toolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title);
        _webView = view.FindViewById<WebView>(Resource.Id.webView);
        _errorTitle = view.FindViewById<TextView>(Resource.Id.errorTitle);
        _errorMessage = view.FindViewById<TextView>(Resource.Id.errorMessage);
        _retryButton = view.FindViewById<AppCompatButton>(Resource.Id.retryButton);
        _showQrButton = view.RequireView<Button>(Resource.Id.showQrButton);

        // Qrator headers are not injected for this page, and loading, finishing and both kinds of
        // error are handed to the handlers below.
        _webView.SetWebViewClient(new CustomWebViewClient
        {
            InjectQratorHeaders = false,
            Loading = OnWebViewStarted,
            Finished = OnWebViewFinished,
            HttpError = OnHttpError,
            WebViewError = OnWebViewError
        });
        // JavaScript and DOM storage are turned on for the payment page, and wide viewport with
        // overview mode fits the page to the screen width.
        _webView.Settings.JavaScriptEnabled = true;
        _webView.Settings.DomStorageEnabled = true;
        _webView.Settings.BuiltInZoomControls = true;
        _webView.Settings.LoadWithOverviewMode = true;
        _webView.Settings.UseWideViewPort = true;
        _webView.SetWebChromeClient(new WebChromeClient());

        _visibilitySwitch = new(ViewModel.State)
        {
            { CheckoutWebViewModel.VisualState.Content, _defaultLayout},
            { CheckoutWebViewModel.VisualState.Progress, _progressLayout},
            { CheckoutWebViewModel.VisualState.Error, _errorLayout},
        };

        // Entries using == keep view properties equal to view-model values, and the first entry
        // and the LoadUrl entry run their actions from the binding. The last two entries wire
        // button clicks, and everything is disposed with the view lifecycle.
        new EBinding
        {
            { () => _visibilitySwitch.SwitchState(ViewModel.State) },
            { () => _toolbarTitle.Text == ViewModel.Title },
            { () => _webView.LoadUrl(ViewModel.Url) },
            
            { () => _errorTitle.Text == ViewModel.ErrorTitle },
            { () => _errorMessage.Text == ViewModel.ErrorMessage },
            { () => _retryButton.Text == ViewModel.ErrorButtonTitle },

            { _retryButton, nameof(_retryButton.Click), ViewModel.Retry },
            { _showQrButton, nameof(_showQrButton.Click), () => this.Show<LoyaltyCardPdf417PortraitFragment>() },
        }.AutoDispose(ViewLifecycleOwner);
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();

        // The fragment outlives its view, so view references are dropped here. The back callback,
        // created in OnCreate, lives until OnDestroy.
        _defaultLayout = null;
        _errorLayout = null;
        _progressLayout = null;
        _toolbarTitle = null;
        _webView = null;
        _errorTitle = null;
        _errorMessage = null;
        _retryButton = null;
        _showQrButton = null;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _backPressCallback.Remove();
        _backPressCallback.Dispose();
    }

    private void OnWebViewError(WebView view, IWebResourceRequest request, WebResourceError error)
    {
        string errorText = "unknown error";
        // WebResourceError.Description exists only from API 23, so older devices report the fixed
        // text.
        if (OperatingSystem.IsAndroidVersionAtLeast(23))
        {
            errorText = error.Description;
        }
        ViewModel.OnError(errorText);
    }

    private void OnHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorresponse)
    {
        // Matching compares whole strings, so a listed page with a different query does not match.
        // On a match the content panel is shown instead of the error panel, and the view model is
        // not told.
        if (_urlsForIgnore.Contains(request.Url.ToString()))
        {
            _visibilitySwitch.SwitchState(CheckoutWebViewModel.VisualState.Content);
            return;
        }

        ViewModel.OnError(errorresponse.ReasonPhrase);
    }

    /// <summary>
    /// The view model's answer for the starting URL is returned to the web-view client.
    /// </summary>
    private bool OnWebViewStarted(WebView view, string url) => ViewModel.OnPageLoading(url);

    private void OnWebViewFinished(WebView view, string url) => ViewModel.OnPageLoaded(url);
    
    public override void OnHiddenChanged(bool hidden)
    {
        base.OnHiddenChanged(hidden);
        // While this fragment is hidden under a screen stacked above it, the callback is off, so
        // Back reaches that screen's handling. It is enabled again once this fragment is shown.
        _backPressCallback.Enabled = !hidden;   
    }

    private async Task ShowSuccessfulPayment(CheckoutSuccessViewModel.Parameter parameter)
    {
        // Hides this fragment and adds the success screen with the parameter as its navigation
        // bundle, recording the transaction on the back stack.
        var fm = await GetParentFragmentManagerAsync();

        fm.BeginTransaction()
            .AddToBackStack(null)
            .Hide(this)
            .Add<CheckoutSuccessFragment>(this, parameter.ToNavBundle())
            .Commit();
    }

    private void ReloadWebView(Unit _) => _webView.Reload();

    private void ReturnToCheckout(Unit _) => PopBackStackAsync().SafeFireAndForget();

    /// <summary>
    /// Uses the same pop helper as ReturnToCheckout, but with popTo set to 1.
    /// </summary>
    private void ReturnToCart(Unit _) => PopBackStackAsync(popTo:  1).SafeFireAndForget();

    private async Task OpenOrderNotPaid(CheckoutOrderNotPaidViewModel.Parameter parameter)
    {
        var fragmentManager = await GetParentFragmentManagerAsync();
        // Pops immediately, then hides the last fragment left in the manager and uses it as the
        // anchor for the not-paid screen, which is added on the back stack.
        fragmentManager.PopBackStackImmediate();

        var currentFragment = fragmentManager.Fragments.Last();
        fragmentManager.BeginTransaction()
            .AddToBackStack(null)
            .Hide(currentFragment)
            .Add<CheckoutOrderNotPaidFragment>(currentFragment, parameter.ToNavBundle())
            .Commit();
    }


    private void OpenBrowser(string url) => LaunchSystemBrowser(url);

    private void LaunchThirdPartyIntent(string url)
    {
        // Null, empty or blank URLs are ignored.
        if (string.IsNullOrWhiteSpace(url)) return;

        try
        {
            // Turns the URI into an intent. Component and selector are cleared and the browsable
            // category is added, so it resolves by data and category rather than by a target named
            // in the URI, and flags from the URI are reset to none.
            Intent thirdPartyPaymentAppIntent = Intent.ParseUri(url, IntentUriType.None);
            thirdPartyPaymentAppIntent.AddCategory(Intent.CategoryBrowsable);
            thirdPartyPaymentAppIntent.SetComponent(null);
            thirdPartyPaymentAppIntent.SetSelector(null);
            thirdPartyPaymentAppIntent.SetFlags((ActivityFlags)0);
            // Nothing starts when there is no current activity. A parse failure or the lack of any
            // app to handle the intent ends in the empty catch.
            Platform.CurrentActivity?.StartActivity(thirdPartyPaymentAppIntent);
        }
        catch (System.Exception)
        {
        }
    }
}
