/*
 * Runs the onboarding screen where the user picks a region. OnViewCreated sets fixed texts and
 * binds view properties and clicks to the view model. It then listens to the view model's
 * commands, which drive the screen's navigation. The Next command opens the next onboarding page,
 * the region command opens a bottom sheet list, and the proceed command closes the activity.
 * Bindings and subscriptions are tied to the view lifecycle, so they stop when the view is
 * destroyed.
 */
using AndroidX.Lifecycle;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Transitions;
using AndroidX.ViewPager2.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.Home;
using Lanmerio.Common.Common;
using Lanmerio.Common.Pilot.ViewModels;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using System;
using System.Reactive;

namespace Lanmerio.Android.Onboarding;

internal class PickYourRegionFragment : BaseToolbarFragment<PickYourRegionViewModel>
{
    /// <summary>
    /// Assigned in OnViewCreated and toggled by SetState, so SetState only works once the view
    /// exists.
    /// </summary>
    private View _progress;

    protected override int LayoutId => Resource.Layout.fragment_pick_your_region;

    public PickYourRegionFragment(Func<Fragment, PickYourRegionViewModel> newViewModel)
        : base(newViewModel)
    {
    }

    protected override bool HasRightButton()
    {
        return false;
    }

    protected override bool HasNavigationButton()
    {
        return false;
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var regionText = view.FindViewById<HighlightedTextView>(Resource.Id.regionText);
        var nextButton = view.FindViewById<MaterialButton>(Resource.Id.nextButton);
        var regionTextView = view.FindViewById<TextView>(Resource.Id.regionTextView);
        var regionInput = view.FindViewById<TextInputLayout>(Resource.Id.regionInput);

        _progress = view.FindViewById<View>(Resource.Id.progress);

        // These texts are set once here, not bound, so later view-model changes to them will not
        // show.
        nextButton.Text = ViewModel.NextButtonTitle;
        ToolbarTitle = ViewModel.Title;
        regionInput.Hint = ViewModel.RegionTitle;

        // AutoDispose on ViewLifecycleOwner ends these bindings with the view, which matters when
        // the fragment sits on the back stack without a view.
        new EBind.EBinding()
            .Add(nextButton, nameof(nextButton.Click), ViewModel.OnNext)
            .Add(regionTextView, nameof(regionTextView.Click), ViewModel.NavigateToRegions)
            .Add(() => nextButton.Enabled == ViewModel.NextStepEnabled)
            .Add(() => regionText.AttributedText == ViewModel.Subtitle)
            .Add(() => regionTextView.Text == ViewModel.SelectedRegionName)
            .Add(() => SetState(ViewModel.State))
            .AutoDispose(ViewLifecycleOwner);

        // Each handler runs only while the view lifecycle is active, so navigation never touches a
        // destroyed view.
        ViewModel.NextCommand.SafeSubscribe(MoveToRegionSelectedPage, ViewLifecycleOwner);
        ViewModel.NavigateRegionCommand.SafeSubscribe(OnRegionsClick, ViewLifecycleOwner);
        ViewModel.ProceedRegularAppFlowCommand.SafeSubscribe(MoveToMainMain, ViewLifecycleOwner);
    }

    private void SetState(VisualState state)
    {
        // The indicator shows only for InProgress, and every other state hides it.
        _progress.Visibility = Converter.BoolToVisible(state == VisualState.InProgress);
    }

    private void MoveToRegionSelectedPage(Unit a)
    {
        // This swaps the host's frameLayout content, and AddToBackStack below lets Back return to
        // this screen.
        FragmentTransaction? transaction = Activity!.SupportFragmentManager.Replace<NewApplicationAvailableFragment>(Resource.Id.frameLayout, null);

        transaction
            .AddToBackStack(null)
            .Commit();
    }

    private void OnRegionsClick(RegionsListViewModel regionsViewModel)
    {
        // The factory ignores its fragment argument and hands back the list view model carried by
        // the command.
        var fragment = new Pilot.RegionsBottomSheetFragment(_ => regionsViewModel);
        // This links the bottom sheet back to this fragment, with request code 0.
        fragment.SetTargetFragment(this, 0);
        fragment.Show(ParentFragmentManager, null);
    }

    private void MoveToMainMain(Unit obj)
    {
        // Ending the activity leaves onboarding entirely, rather than moving to another page.
        Activity!.Finish();
    }
}
