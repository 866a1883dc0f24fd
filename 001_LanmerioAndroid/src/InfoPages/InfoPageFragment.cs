/*
 * Shows an info page either as view-model HTML rendered into a WebView with an optional banner, or
 * as a remote URL loaded into the WebView. On view creation it routes WebView page events to the
 * view model and binds the loading, loaded and error panels, the error texts, the toolbar title
 * and the two buttons. These bindings are disposed on view destroy. The content-type stream drives
 * SetupData, which sets margins and title and then takes the native or URL path. Browser requests
 * from the view model open an external view intent.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Helpers;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.InfoPages;
using EBind;
using Microsoft.Maui.ApplicationModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using VisibilitySwitch;

namespace Lanmerio.Android.InfoPages;

/// <summary>
/// The view model is built from the navigation parameter, so the fragment must be opened with an
/// InfoPageViewModel.Parameter.
/// </summary>
internal class InfoPageFragment(Func<InfoPageViewModel.Parameter, InfoPageViewModel> newViewModel)
    : BaseToolbarFragment<InfoPageViewModel>(_ => newViewModel(_.RequireNavParam<InfoPageViewModel.Parameter>()))
{
	private LinearLayout _linearLayout;
	private ImageView _bannerImageView;
	private WebView _webView;

	protected override int LayoutId => Resource.Layout.info_page_layout;

	protected override bool HasNavigationButton() => true;

	public override void OnViewCreated(View view, Bundle savedInstanceState)
	{
		base.OnViewCreated(view, savedInstanceState);

		var loadingView = view.FindViewById<View>(Resource.Id.ll_load);
		var contentView = view.FindViewById<View>(Resource.Id.fl_info);
		var errorView = view.FindViewById<View>(Resource.Id.view_error);
		var errorMessage = errorView.FindViewById<TextView>(Resource.Id.tv_error_title);
		var errorHint = errorView.FindViewById<TextView>(Resource.Id.tv_error_description);
		var errorButton = errorView.FindViewById<Button>(Resource.Id.btn_error_repeat);
		var loyaltyCardButton = errorView.RequireView<Button>(Resource.Id.btn_open_popup);
		_linearLayout = view.FindViewById<LinearLayout>(Resource.Id.ll_info);
		_bannerImageView = view.FindViewById<ImageView>(Resource.Id.iv_banner);
		_webView = view.FindViewById<WebView>(Resource.Id.wv_info);

		// HTTP errors and general WebView errors both end in OnPageError. Loading lets the view
		// model decide how each navigated URL is handled.
		_webView.SetWebViewClient(new CustomWebViewClient
		{
			Loading = (_, url) => ViewModel.OverrideUrlHandlingIfNeccesary(url),
			Started = (_, url) => ViewModel.OnPageStarted(),
			HttpError = (_, request, error) => ViewModel.OnPageError(),
			WebViewError = (_, request, error) => ViewModel.OnPageError(),
			Finished = (_, url) => ViewModel.OnPageFinished(),
		});
		_webView.SetWebChromeClient(new WebChromeClient());
		_webView.Settings.JavaScriptEnabled = true;
		_webView.Settings.DomStorageEnabled = true;

		var visibilitySwitch = new VisibilitySwitch<InfoPageViewModel.VisualState>(ViewModel.State)
		{
			{ InfoPageViewModel.VisualState.Loading, loadingView },
			{ InfoPageViewModel.VisualState.Loaded, contentView },
			{ InfoPageViewModel.VisualState.Error, errorView }
		};
		// Set once rather than bound, so later changes to ErrorButtonText are not shown.
		errorButton.Text = ViewModel.ErrorButtonText;
		new EBinding
		{
			() => errorMessage.Text == ViewModel.ErrorTitle,
			() => errorHint.Text == ViewModel.ErrorMessage,
			() => visibilitySwitch.SwitchState(ViewModel.State),
			() => ToolbarTitle == ViewModel.InfoTitle,
			{ errorButton, nameof(Button.Click), ViewModel.RetryClick },
			{ loyaltyCardButton, nameof(Button.Click), () => Show<LoyaltyCardPdf417PortraitFragment>() }
		}.AutoDisposeOnDestroy(ViewLifecycleOwner);

		// StartWith replays the current content type first, so a recreated view is filled at once
		// instead of waiting for the next command.
		ViewModel.LoadDataCommand
			.StartWith(ViewModel.InfoContentType)
			.SafeSubscribe(SetupData, ViewLifecycleOwner);
		ViewModel.OpenSystemBrowserCommand.SafeSubscribe(OpenBrowser, ViewLifecycleOwner);

		UserFontSizeHelper.AdjustFontScale(Resources.Configuration, Resources, Activity);
	}

	private void SetupData(InfoContentType contentType)
	{
		// None skips every step below, leaving banner, WebView and title as they were.
		if (contentType == InfoContentType.None) return;

		SetWebViewMargins(contentType);
		ToolbarTitle = ViewModel.InfoTitle;

		switch (contentType)
		{
			case InfoContentType.Native:
				SetupDataAsNative();
				break;
			case InfoContentType.WebView:
				SetupDataAsWebView();
				break;
		}

		// Applied after either path; the layout is given full width and content height as a
		// FrameLayout child.
		_linearLayout.LayoutParameters = new FrameLayout.LayoutParams(
			ViewGroup.LayoutParams.MatchParent,
			ViewGroup.LayoutParams.WrapContent);
	}

	private void SetupDataAsNative()
	{
		_bannerImageView.Visibility = ViewModel.IsBannerVisible.BoolToVisible();
		_bannerImageView.FromUrl(ViewModel.InfoBannerUrl);

		// The HTML is passed as a string with a null base URL, and UTF-8 is declared in both the
		// settings and the MIME type.
		_webView.Settings.DefaultTextEncodingName = "utf-8";
		_webView.LoadDataWithBaseURL(null, ViewModel.HtmlWrappedInfoContent, "text/html; charset=utf-8", "utf-8", null);
	}

	private void SetupDataAsWebView()
	{
		_bannerImageView.Visibility = ViewStates.Gone;
		_webView.LoadUrl(ViewModel.InfoUrl);
	}

	private void SetWebViewMargins(InfoContentType contentType)
	{
		// Only native content gets side margins, taken from DpToPx on the display density; URL
		// content stays edge to edge with 0.
		var margin = 0;
		switch (contentType)
		{
			case InfoContentType.Native:
				margin = Resources.DisplayMetrics.Density.DpToPx();
				break;
		}

		var layoutParams = new LinearLayout.LayoutParams(
			ViewGroup.LayoutParams.MatchParent,
			ViewGroup.LayoutParams.WrapContent);

		layoutParams.SetMargins(margin, 0, margin, 0);

		_webView.LayoutParameters = layoutParams;
	}

	private void OpenBrowser(string url)
	{
		// Blank URLs are ignored. Parse or launch failures are swallowed, and with no current
		// activity nothing happens.
		if (string.IsNullOrWhiteSpace(url)) return;

		try
		{
			var uri = global::Android.Net.Uri.Parse(url);
			var intent = new Intent(Intent.ActionView, uri);
			Platform.CurrentActivity?.StartActivity(intent);
		}
		catch (Exception) { }
	}
}
