/*
 * Shows an image from a URL in a WebView under a title, with a back button. The view model is
 * built from the navigation parameter passed to the fragment. OnViewCreated configures the
 * WebView, loads the view model's URL, and binds the back button to pop the back stack.
 */
namespace Lanmerio.Android.Common.ImagePreview;

using System;
using AndroidX.Fragment.App;
using global::Android.OS;
using global::Android.Views;
using global::Android.Webkit;
using global::Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Common.Common.ImagePreview;
using DryIoc;

class ImagePreviewFragment : BaseFragment<ImagePreviewViewModel>
{
    private WebView? _webView;

    public ImagePreviewFragment(Func<ImagePreviewViewModel.Parameter, ImagePreviewViewModel> newViewModel)
        : base(thisFragment =>
        {
            // RequireNavParam reads the parameter from the fragment itself, so the fragment must
            // be created with that parameter in its arguments.
            return newViewModel(thisFragment.RequireNavParam<ImagePreviewViewModel.Parameter>());
        })
    {
    }

    protected override int LayoutId => Resource.Layout.image_preview;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var tvTitle = view.FindViewById<TextView>(Resource.Id.tvTitle)!;
        _webView = view.FindViewById<WebView>(Resource.Id.webView)!;
        var backButton = view.FindViewById<ImageView>(Resource.Id.bsihBackButton)!;

        _webView.SetWebViewClient(new CustomWebViewClient()
        {
            InjectQratorHeaders = false,
        });
        
        // Pinch zoom stays available without on-screen zoom buttons.
        _webView.Settings.DisplayZoomControls = false;
        _webView.Settings.BuiltInZoomControls = true;
        // With overview mode and a wide viewport, the page starts zoomed out so the image fits the
        // screen width.
        _webView.Settings.LoadWithOverviewMode = true;
        _webView.Settings.UseWideViewPort = true;
        _webView.SetWebChromeClient(new WebChromeClient());

        
        tvTitle.Text = ViewModel.Title;
        _webView.LoadUrl(ViewModel.ImageUrl);

        // The binding is disposed when the view lifecycle ends, so a recreated view does not keep
        // the old click handler.
        new EBind.EBinding()
            .Add(backButton, nameof(View.Click), () => ParentFragmentManager.PopBackStack())
            .AutoDisposeOnDestroy(ViewLifecycleOwner);
    }
}
