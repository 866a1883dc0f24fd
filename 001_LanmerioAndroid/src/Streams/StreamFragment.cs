/*
 * Hosts a web page inside a fragment and links it to native navigation. The view model is built
 * from the fragment's navigation parameter and supplies the URL, title and error texts. A
 * visibility switch shows the loader, error panel or content according to the view model's state.
 * The page calls back through a JavaScript object whose methods hand parsed product data to the
 * view model, and the view model's product-details command opens a details screen stacked over
 * this one. Page and HTTP errors go to the view model, and retry reloads the same URL.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using Lanmerio.Android.Base;
using Lanmerio.Android.Catalog;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Ecom.Products;
using Lanmerio.Common.Ecom.Products.ViewModels;
using Lanmerio.Common.Streams;
using static Lanmerio.Common.Streams.StreamsDtos;
using DryIoc;
using Java.Interop;
using Newtonsoft.Json;
using System;
using System.Reactive.Linq;

namespace Lanmerio.Android.Streams;

internal class StreamFragment : BaseFragment<StreamViewModel>
{
    private WebView? _webView;
    /// <summary>
    /// The base class gets a factory rather than a view model, so the view model is created from
    /// the navigation parameter carried by this fragment instance.
    /// </summary>
    public StreamFragment(Func<StreamViewModel.Parameter, StreamViewModel> newViewModel) : base(
        thisFragment => newViewModel(thisFragment.RequireNavParam<StreamViewModel.Parameter>()))
    {
    }
    protected override int LayoutId => Resource.Layout.stream_screen;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        var viewContent =  view.FindViewById(Resource.Id.stream_content);
        var titleView = view.FindViewById<TextView>(Resource.Id.tv_title);
        _webView = view.FindViewById<WebView>(Resource.Id.webview);
        var leftButton = view.FindViewById<ImageView>(Resource.Id.left_button);
        titleView.Text = ViewModel.Title;

        var contentLoader = view.FindViewById(Resource.Id.content_loader);
        var contentError = view.FindViewById(Resource.Id.content_error);
        var errorView = contentError.FindViewById<TextView>(Resource.Id.title);
        var errorDescriptionView = contentError.FindViewById<TextView>(Resource.Id.description);
        var retryButton = contentError.FindViewById<Button>(Resource.Id.button_retry);
        var contactSupport = contentError.RequireView<Button>(Resource.Id.contact_support);

        var viewSwitch = new VisibilitySwitch.VisibilitySwitch<StreamViewModel.VisualState>(ViewModel.State)
            .Add(StreamViewModel.VisualState.Loading, contentLoader)
            .Add(StreamViewModel.VisualState.Error, contentError)
            .Add(StreamViewModel.VisualState.Default, viewContent);

        // Script must be enabled for the page to reach the bridge object, which is registered
        // under the name the page calls, shopstory.
        _webView.Settings.JavaScriptEnabled = true;
        _webView.AddJavascriptInterface(new WebAppInterface(Context!, ViewModel), "shopstory");
        // Both HTTP errors and WebView load errors go to ViewModel.OnError; the arguments of both
        // handlers are ignored.
        _webView.SetWebViewClient(new StreamWebViewClient
        {
            InjectQratorHeaders = false,
            IgnoreErrConnectionReset = true,
            HttpError = (_, _, _) => ViewModel.OnError(),
            WebViewError = (_, _, _) => ViewModel.OnError()
        });
        _webView.SetWebChromeClient(new WebChromeClient());
        _webView.LoadUrl(ViewModel.StreamUrl);

        errorView.Text = ViewModel.ErrorTitle;
        errorDescriptionView.Text = ViewModel.ErrorMessage;
        // Keeps the visibility switch in step with ViewModel.State and wires the buttons; every
        // binding here is disposed when the view lifecycle is destroyed.
        new EBind.EBinding()
            .Add(() => viewSwitch.State == ViewModel.State)
            .Add(leftButton, "Click", () => ParentFragmentManager.PopBackStack())
            .Add(retryButton, "Click", () =>
            {
                // OnRetry runs before the reload, so any state change it makes is in place before
                // the new load can report errors again.
                ViewModel.OnRetry();
                _webView.LoadUrl(ViewModel.StreamUrl);
                
            })
            .Add(contactSupport, nameof(contactSupport.Click), this.Show<LoyaltyCardPdf417PortraitFragment>)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        ViewModel.NavigateToProductDetailsCommand
            .SafeSubscribe(NavigateToProduct, ViewLifecycleOwner);
    }
    
    private void NavigateToProduct(ProductDetailsViewModel.Parameter parameter)
    {
        // Hiding instead of replacing keeps this fragment's view, and with it the WebView and its
        // loaded page, alive under the details screen. The back stack entry lets Back pop the
        // details screen and show this one again.
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<ProductDetailsFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();        
    }
}

public class StreamWebViewClient : CustomWebViewClient
{
    /// <summary>
    /// Every URL the page navigates to is loaded in the same WebView. Returning true tells the
    /// WebView that the navigation was handled here.
    /// </summary>
    public override bool ShouldOverrideUrlLoading(WebView? view, string? url)
    {
        base.ShouldOverrideUrlLoading(view, url);
        view?.LoadUrl(url!);
        return true;
    }
}

/// <summary>
/// Object exposed to page script; JavaScript can call only the members marked JavascriptInterface,
/// under their exported names.
/// </summary>
public class WebAppInterface : Java.Lang.Object
{
    private readonly StreamViewModel _streamViewModel;
    private Context context;

    public WebAppInterface(Context context, StreamViewModel streamViewModel)
    {
        _streamViewModel = streamViewModel;
        this.context = context;
    }
    
    [JavascriptInterface]
    [Export("addProduct")]
    public void AddProduct(string jsonData)
    {
        // A JSON null literal deserializes to null and is dropped. WebView calls these methods on
        // a background thread, not the UI thread.
        var productJs = JsonConvert.DeserializeObject<ProductJSDto>(jsonData);
        if (productJs != null)
        {
            _streamViewModel.OnAddProductClicked(productJs);    
        }
    }
    
    [JavascriptInterface]
    [Export("openProduct")]
    public void OpenProduct(string jsonData)
    {
        // The same parsing as addProduct, but the product goes to the open-product handler.
        var productJs = JsonConvert.DeserializeObject<ProductJSDto>(jsonData);
        if (productJs != null)
        {
            _streamViewModel.OnOpenProductClicked(productJs);
        }
        
    }
}
