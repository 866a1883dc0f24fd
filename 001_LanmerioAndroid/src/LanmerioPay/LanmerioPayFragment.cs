/*
 * Shows the LanmerioPay balance screen. The title and info text are set once, while the balance,
 * its timestamp and the loading indicator follow the view model through bindings. The view model's
 * commands drive navigation: closing runs the toolbar's navigation-button action, and opening an
 * info page hides this fragment and stacks an InfoPageFragment over it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.LanmerioPay.ViewModels;
using Lanmerio.Common.Common;
using Lanmerio.Common.InfoPages;
using EBind;
using System;
using VisibilitySwitch;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Lanmerio.Android.LanmerioPay;

internal class LanmerioPayFragment : BaseToolbarFragment<LanmerioPayViewModel>
{
    public LanmerioPayFragment(Func<AndroidX.Fragment.App.Fragment, LanmerioPayViewModel> newViewModel)
        : base(newViewModel)
    {
    }

    protected override int LayoutId => Resource.Layout.fragment_lanmerio_pay;

    protected override bool HasNavigationButton() => true;

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // These subscriptions are made in OnCreate with the fragment as owner, so they are tied to
        // the fragment and not to its view.
        ViewModel.OnCloseCommand.SafeSubscribe(_ => OnNavigationButtonClick(), this);
        ViewModel.OpenInfoPageCommand.SafeSubscribe(OpenInfoPage, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var progress = view.FindViewById(Resource.Id.progress_indicator)!;
        var toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar)!;
        var title = view.FindViewById<TextView>(Resource.Id.title)!;
        var noNetworkSnack = view.FindViewById<SnackView>(Resource.Id.no_network_snack)!;
        var balanceLabel = view.FindViewById<TextView>(Resource.Id.balance)!;
        var infoLabel = view.FindViewById<TextView>(Resource.Id.info_label)!;

        (Activity as AppCompatActivity)?.SetSupportActionBar(toolbar);
        title.Text = ViewModel.Title;
        noNetworkSnack.AddLinkedText(ViewModel.LanmerioPayInfoText);
        
        // Starts in the view model's current state. Idle shows no extra view, and Loading shows
        // the progress indicator.
        VisibilitySwitch<VisualState> viewSwitch = new(ViewModel.State)
        {
            { VisualState.Idle },
            { VisualState.Loading, progress },
        };

        // Each binding keeps its left side equal to the view model's value as that value changes,
        // and all of them are disposed with the view lifecycle.
        new EBinding()
            .Add(() => viewSwitch.State == ViewModel.State)
            .Add(() => balanceLabel.Text == ViewModel.Balance)
            .Add(() => infoLabel.Text == ViewModel.BalanceTimeStampPresentation)
            .AutoDispose(ViewLifecycleOwner);
    }
    
    private void OpenInfoPage(InfoPageViewModel.Parameter parameter)
    {
        // Hiding instead of replacing keeps this fragment and its state. Because the transaction
        // is on the back stack, Back removes the info page and shows this fragment again.
        ParentFragmentManager
            .BeginTransaction()
            .Hide(this)
            .Add<InfoPages.InfoPageFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }
}
