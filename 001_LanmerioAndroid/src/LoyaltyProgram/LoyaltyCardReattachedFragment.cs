/*
 * Shows a bottom sheet about a reattached loyalty card, driven by a view model built from the
 * fragment's navigation parameter. OnViewCreated fills the texts, shows either the content or the
 * connection error placeholder according to the view model state, and routes taps on the image,
 * close button and continue button to OnContinueSelected. Dismissing the sheet also calls
 * OnContinueSelected. OnClose runs on each ContinueCommand emission: it dismisses the sheet,
 * returns an empty string result, and inside MainActivity trims the current tab's stack and
 * selects the home tab.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;
using EBind;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Button;
using System;
using System.Linq.Expressions;
using System.Reactive;
using VisibilitySwitch;

namespace Lanmerio.Android.LoyaltyProgram;

/// <summary>
/// The base class gets a factory that reads this fragment's navigation parameter and passes it to
/// newViewModel.
/// </summary>
internal class LoyaltyCardReattachedFragment(Func<LoyaltyCardReattachPlasticCardNavigationParameter, LoyaltyCardReattachedViewModel> newViewModel)
    : BaseBottomSheetDialogFragment<LoyaltyCardReattachedViewModel>(fragment => newViewModel(fragment.RequireNavParam<LoyaltyCardReattachPlasticCardNavigationParameter>()))
{
    protected override int LayoutId => Resource.Layout.bottom_sheet_reattach_card;

    public override int Theme => Resource.Style.ThemeOverlay_App_BottomSheetDialog_White;

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var image = view.FindViewById<ImageView>(Resource.Id.image);
        var title = view.FindViewById<TextView>(Resource.Id.title);
        var subtitle = view.FindViewById<TextView>(Resource.Id.subtitle);
        var button = view.FindViewById<MaterialButton>(Resource.Id.button);
        var content = view.FindViewById<NestedScrollView>(Resource.Id.content);
        var errorRoot = view.FindViewById(Resource.Id.placeholderConnectionError);
        var errorContainer = errorRoot.FindViewById<TextView>(Resource.Id.ItemErrorPlaceholderSubTitle);
        var errorTitle = errorRoot.FindViewById<TextView>(Resource.Id.ItemErrorPlaceholderTitle);
        var errorImage = errorRoot.FindViewById<ImageView>(Resource.Id.ItemErrorPlaceholderImage);
        var closeButton = errorRoot.FindViewById<ImageView>(Resource.Id.placeholder_close_button);

        title.Text = ViewModel.Title;
        button.Text = ViewModel.ContinueButtonText;
        errorTitle.Text = ViewModel.ErrorTitle;
        errorContainer.AddScrollBehaviour(true);

        // Without a subtitle the view keeps the visibility set in the layout.
        if (ViewModel.HasSubtitle)
        {
            subtitle.Text = ViewModel.Subtitle;
            subtitle.Visibility = ViewStates.Visible;
        }

        // Success maps to the scrollable content and Error to the error placeholder.
        var viewSwitch = new VisibilitySwitch<VisualState>(ViewModel.State)
        {
            {VisualState.Success, content},
            {VisualState.Error, errorRoot}
        };

        errorContainer.SetLinkedHtml(ViewModel.ConnectionErrorText, ViewModel.HandleUrl).AutoDisposeAllOnDestroy(ViewLifecycleOwner);

        // EBind re-runs the two lambdas when the view model values they read change, and the
        // bindings are disposed with the view lifecycle.
        new EBinding
        {
            () => viewSwitch.SwitchState(ViewModel.State),
            () => errorImage.FromUrlWithPlaceholder(ViewModel.ConnectionErrorImage, Resource.Drawable.placeholder_error_image),

            {image, "Click", ViewModel.OnContinueSelected},
            {closeButton, "Click", ViewModel.OnContinueSelected},
            {button, "Click", ViewModel.OnContinueSelected}
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);

        // The subscription is tied to the view lifecycle, so a recreated view subscribes again.
        ViewModel.ContinueCommand.SafeSubscribe(OnClose, ViewLifecycleOwner);
    }

    /// <summary>
    /// Closing by swipe or outside tap goes through the same continue path as the buttons.
    /// </summary>
    public override void OnDismiss(IDialogInterface? dialog)
        => ViewModel.OnContinueSelected();

    private void OnClose(Unit obj)
    {
        Dismiss();
        this.ReturnResult<string>(string.Empty);

        if (Activity is not null)
        {

            // Back stack and tab changes apply only when hosted by MainActivity.
            if (Activity is MainActivity mainActivity)
            {

                var navHostFragment =
                    mainActivity.SupportFragmentManager.FindFragmentById(
                            Resource.Id.fragment) as BottomNavigationHostFragment;
                var fragmentManager = navHostFragment!.GetContainer().ChildFragmentManager;
                // This pops Count - 1 times, e.g. three child fragments give two pops, leaving the
                // first one; PopBackStack is asynchronous, so Count does not shrink during the
                // loop.
                for (var i = 1; i < fragmentManager.Fragments.Count; i++)
                {
                    fragmentManager.PopBackStack();
                }

                var bottomNavigationView =
                    mainActivity.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
                bottomNavigationView.SelectedItemId = Resource.Id.home_tabbar_item;
                bottomNavigationView.SelectedItemId = Resource.Id.home_tabbar_item;
            }
        }
    }
}
