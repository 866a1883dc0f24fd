/*
 * Shows a full-screen bottom sheet for an unconfirmed social status, whose body is HTML from the
 * view model shown in a WebView. URL loads inside the WebView are passed to the view model so it
 * can handle them. The close button and the main button both call the same view model action.
 * Dismissal comes only from OnCloseCommand emissions. After setup, the font scale is adjusted
 * against the hosting activity.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Common.Profile.SocialStatus;
using AndroidX.Fragment.App;
using EBind;
using Google.Android.Material.Button;
using IObservableExtensions = Lanmerio.Android.Extensions.ObservableExtensions;

namespace Lanmerio.Android.Profile.SocialStatus;

class UnconfirmedSocialStatusFragment : BaseBottomSheetDialogFragment<UnconfirmedSocialStatusViewModel>
{
    public UnconfirmedSocialStatusFragment(Func<Fragment, UnconfirmedSocialStatusViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override int Theme => Resource.Style.BottomSheetModifiedDialogTheme;

    protected override int LayoutId => Resource.Layout.social_status_unconfirmed;

    protected override bool FullScreen => true;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var closeBtn = view.FindViewById<TextView>(Resource.Id.close_button)!;
        var toolbarTitle = view.FindViewById<TextView>(Resource.Id.toolbar_title_view)!;
        var buttonTitle = view.FindViewById<MaterialButton>(Resource.Id.button_title)!;
        var webView = view.FindViewById<WebView>(Resource.Id.social_status_web_view)!;

        toolbarTitle.Text = ViewModel.ToolbarTitle;
        buttonTitle.Text = ViewModel.ButtonText;
        
        // The Loading delegate forwards every URL the WebView tries to open to the view model,
        // which decides whether to take over its handling.
        webView.SetWebViewClient(new CustomWebViewClient
        {
            Loading = (webView, url) => ViewModel.OverrideUrlHandlingIfNeccesary(url)
        });

        webView.Settings.DefaultTextEncodingName = "utf-8";
        // The content is loaded as a string with no base URL, and UTF-8 is stated both in the MIME
        // type and as the encoding, so non-ASCII text renders correctly.
        webView.LoadDataWithBaseURL(null, ViewModel.Content, "text/html; charset=utf-8", "utf-8", null);
        
        var viewBinding = new EBinding();
        // Both the close button and the main button invoke OnButtonCLick, so closing goes through
        // the view model rather than dismissing directly.
        viewBinding.Add(closeBtn, "Click", ViewModel.OnButtonCLick);
        
        viewBinding.Add(buttonTitle, "Click", ViewModel.OnButtonCLick);

        viewBinding.AutoDispose(this.ViewLifecycleOwner, AndroidX.Lifecycle.Lifecycle.Event.OnDestroy);
        
        ViewModel.OnCloseCommand.SafeSubscribe(_ => Dismiss(), ViewLifecycleOwner);
        
        // Runs last, after the view and WebView are set up, and needs the fragment to be attached
        // because Activity is dereferenced.
        Resources!.Configuration.AdjustFontScale(Resources, Activity!);
    }
}
