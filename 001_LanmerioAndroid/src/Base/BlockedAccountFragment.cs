/*
 * Shows a dialog whose texts all come from its view model, with one button that closes the dialog
 * and moves the activity's bottom tab bar to the home tab. OnViewCreated fills the six views from
 * the view model and then registers the fragment itself as the button's click listener. A click
 * runs Dismiss before ShowHomePage, so the dialog is gone before the tab changes.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Common.Base;
using Google.Android.Material.BottomNavigation;
using static Android.Views.View;

namespace Lanmerio.Android.Base;

internal class BlockedAccountFragment : BaseDialogFragment<BlockedAccountViewModel>, IOnClickListener
{
    protected override int LayoutId => Resource.Layout.errorblockedaccount_dialog;

    public BlockedAccountFragment(Func<AndroidX.Fragment.App.Fragment, BlockedAccountViewModel> newViewModel)
        : base(newViewModel)
    {
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        TextView titleTextView = view.FindViewById<TextView>(Resource.Id.title_text_view);
        TextView descriptionTextView = view.FindViewById<TextView>(Resource.Id.description_text_view);
        TextView contactWithUsTextView = view.FindViewById<TextView>(Resource.Id.callus_title_text_view);
        TextView phoneNumberTextView = view.FindViewById<TextView>(Resource.Id.phone_text_view);
        TextView freeTextView = view.FindViewById<TextView>(Resource.Id.free_text_view);
        var goHomePageTextView = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.go_home_button);

        titleTextView.Text = ViewModel.Title;
        descriptionTextView.Text = ViewModel.DescriptionString;
        contactWithUsTextView.Text = ViewModel.ContactWithUsString;
        phoneNumberTextView.Text = ViewModel.PhoneString;
        freeTextView.Text = ViewModel.FreeString;
        goHomePageTextView.Text = ViewModel.GoHomeButtonTitle;

        // The fragment is its own listener, so OnClick below handles the single button. No other
        // view in this layout gets a click listener.
        goHomePageTextView.SetOnClickListener(this);
    }

    public void OnClick(View? v)
    {
        Dismiss();
        ShowHomePage();
    }

    private void ShowHomePage()
    {
        // Activity is assumed non-null here. If the hosting activity has no tab bar view, the
        // method returns and the click only dismisses the dialog.
        if (Activity!.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view) is not { } bottomView) return;

        // Setting SelectedItemId goes through the tab bar's selection listener, so the host's tab
        // switch runs as it would for a tap.
        bottomView.SelectedItemId = Resource.Id.home_tabbar_item;
        bottomView.SelectedItemId = Resource.Id.home_tabbar_item;
    }
}
