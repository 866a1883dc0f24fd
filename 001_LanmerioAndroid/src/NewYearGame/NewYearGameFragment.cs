/*
 * Fragment hosting a WebView for the game page. A binding calls OpenGame with the view-model's
 * session token, and OpenGame loads the page only when the view exists and both the token and
 * GameUrl are non-empty. The close button pops the parent fragment manager's back stack.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.NewYearGame;
using EBind;

namespace Lanmerio.Android.NewYearGame;

/// <summary>
/// The holiday game: its web page, opened once the game session token has come; the close button
/// goes back.
/// </summary>
internal class NewYearGameFragment : BaseFragment<NewYearGameViewModel>
{
    private WebView _webView;

    protected override int LayoutId => Resource.Layout.fragment_new_year_game;

    public NewYearGameFragment(Func<AndroidX.Fragment.App.Fragment, NewYearGameViewModel> newViewModel) : base(newViewModel)
    {
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        _webView = view.FindViewById<WebView>(Resource.Id.new_year_game_web_view);
        var closeButton = view.FindViewById<ImageView>(Resource.Id.new_year_game_close_button);
        // JavaScript is enabled before any page is loaded.
        _webView.Settings.JavaScriptEnabled = true;

        new EBinding
        {
            () => OpenGame(ViewModel.SessionToken),
            { closeButton, nameof(View.Click), () => ParentFragmentManager.PopBackStack() }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    public override void OnDestroyView()
    {
        base.OnDestroyView();
        // Cleared so that an OpenGame call arriving after the view is gone finds null and returns
        // early.
        _webView = null;
    }

    /// <summary>
    /// The page takes the session in its query.
    /// </summary>
    private void OpenGame(string sessionToken)
    {
        if (_webView == null || string.IsNullOrEmpty(sessionToken) || string.IsNullOrEmpty(ViewModel.GameUrl))
            return;

        // A URL that already has "?" gets "&token=" appended, and one without gets "?token=". The
        // token is escaped, so characters such as & or = in it cannot split the query.
        var separator = ViewModel.GameUrl.Contains('?') ? "&" : "?";
        _webView.LoadUrl(ViewModel.GameUrl + separator + "token=" + Uri.EscapeDataString(sessionToken));
    }
}
