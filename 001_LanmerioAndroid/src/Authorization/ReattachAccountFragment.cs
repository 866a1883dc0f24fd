/*
 * Shows a screen with texts and two buttons taken from the view model, and switches between the
 * content (with the parent's toolbar) and a loader as the view model's state changes. The view
 * model is built from a navigation parameter read from this fragment's arguments. Each of three
 * view-model commands, subscribed in OnCreate, clears the parent's back stack and replaces this
 * fragment with another screen, passing along the command's parameter where it carries one.
 */
using System;
using System.Reactive;
using VisibilitySwitch;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using EBind;
using AndroidX.ConstraintLayout.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Android.LoyaltyProgram;

namespace Lanmerio.Android.Authorization;

class ReattachAccountFragment : BaseFragment<ReattachAccountViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_attach_phone;

    /// <summary>
    /// The factory gets the parameter read from this fragment's navigation arguments, so the
    /// fragment must be created with those arguments set.
    /// </summary>
    public ReattachAccountFragment(Func<ReattachAccountViewModel.Parameter, ReattachAccountViewModel> newViewModel)
        : base(fragment => newViewModel(fragment.RequireNavParam<ReattachAccountViewModel.Parameter>()))
    {
    }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // OnCreate runs once per fragment instance, so these navigation handlers are not
        // subscribed again when only the view is recreated.
        ViewModel.EnterCommand.SafeSubscribe(EnterAnotherNumber, this);
        ViewModel.OpenCardRolloutCommand.SafeSubscribe(OpenLoginWithoutEmail, this);
        ViewModel.OpenCardBlockedCommand.SafeSubscribe(OpenCardBlocked, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Throws if there is no parent fragment, and the cast throws if the parent does not
        // implement IToolbarContainer.
        var toolbarContainer = (IToolbarContainer)RequireParentFragment();

        var headerText = view.FindViewById<TextView>(Resource.Id.headerText);
        var descriptionText = view.FindViewById<TextView>(Resource.Id.descriptionText);
        var enterNumberButton = view.FindViewById<Button>(Resource.Id.enterNumberButton);
        var attachPhoneButton = view.FindViewById<Button>(Resource.Id.attachPhoneButton);
        var content = view.FindViewById<ConstraintLayout>(Resource.Id.content);
        var loader = view.FindViewById<FrameLayout>(Resource.Id.loader);
        
        // Maps each state to the views shown for it, starting in Default.
        var switcher = new VisibilitySwitch.VisibilitySwitch<ReattachAccountViewModel.VisualState>(ReattachAccountViewModel.VisualState.Default)
        {
            {ReattachAccountViewModel.VisualState.Default, toolbarContainer.Toolbar, content},
            {ReattachAccountViewModel.VisualState.InProgress, loader},
        };

        // These texts are set once; only the state, the enter button title and the attach button
        // visibility are kept in sync by the binding below.
        toolbarContainer.Title = ViewModel.Title;
        headerText.Text = ViewModel.Header;
        descriptionText.Text = ViewModel.Description;
        attachPhoneButton.Text = ViewModel.AttachPhoneButtonTitle;

        // Tied to ViewLifecycleOwner so the bindings end with the view, not the fragment.
        new EBinding
        {
            {() => switcher.SwitchState(ViewModel.State)},
            {() => enterNumberButton.Text == ViewModel.EnterButtonTitle},
            {() => attachPhoneButton.Visibility == Converter.BoolToInvisibleVisibility(ViewModel.IsAttachPhoneButtonVisible)},
            {enterNumberButton, nameof(Button.Click), ViewModel.EnterClicked},
            {attachPhoneButton, nameof(Button.Click), ViewModel.AttachClicked},
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    void EnterAnotherNumber(ConfirmPhoneViewModel.Parameter parameter)
    {
        // A null name with the inclusive flag pops every entry of the parent's back stack, so Back
        // cannot return to the earlier screens.
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<ConfirmPhoneFragment>(this, parameter.ToNavBundle())
            .Commit();
    }

    void OpenLoginWithoutEmail(SignUpViewModel.Parameter parameter)
    {
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
            .CommitAllowingStateLoss();
    }

    void OpenCardBlocked(Unit unit)
    {
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyCardBlockedFragment>(this)
            .CommitAllowingStateLoss();
    }
}
