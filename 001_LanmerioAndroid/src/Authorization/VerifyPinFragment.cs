/*
 * Runs the PIN verification screen: it shows the state of a VerifyPinViewModel and turns that
 * model's commands into fragment navigation. OnCreate subscribes to the navigation commands for
 * the fragment's whole lifetime. OnViewCreated wires the views, the parent toolbar container, the
 * bindings and the keyboard focus, and each of those subscriptions is disposed when the view is
 * destroyed. PIN input reaches the model in two ways: every text change goes to
 * PinTextChangedCommand, and the final result is set on PinText through the listener callback.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Views;
using System;
using System.Threading.Tasks;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AndroidX.Lifecycle;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Controls.PinEntryView;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet.Authorization;
using static Lanmerio.Android.Base.Converter;
using Converter = Lanmerio.Android.Base.Converter;

namespace Lanmerio.Android.Authorization;

internal class VerifyPinFragment : BaseFragment<VerifyPinViewModel>, IOnPinEnteringResultListener
{
    protected override int LayoutId => Resource.Layout.Password;

    /// <summary>
    /// The base class gets a factory rather than a finished view model, so the model is built from
    /// the navigation parameter stored on this fragment through RequireNavParam.
    /// </summary>
    public VerifyPinFragment(Func<VerifyPinViewModel.Parameter, VerifyPinViewModel> newViewModel) : base(thisFragment =>
        newViewModel.Invoke(thisFragment.RequireNavParam<VerifyPinViewModel.Parameter>()))
    {

    }
    
    public override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // These subscriptions are made in OnCreate and tied to the fragment rather than its view,
        // so they outlive a view that is destroyed and recreated. The async handlers are started
        // with SafeFireAndForget.
        ViewModel.OpenCardRolloutCommand
            .SafeSubscribe(p => OpenCardRolloutAsync(p).SafeFireAndForget(), this);

        ViewModel.OpenAttachToEmailCommand
            .SafeSubscribe(OpenAttachToEmail, this);

        ViewModel.OpenAlreadyRegisteredScreenCommand
            .SafeSubscribe(p => OpenAlreadyRegisteredAsync(p).SafeFireAndForget(), this);

        ViewModel.OpenSupportCommand
            .SafeSubscribe(OpenSupportBottomSheet, this);

        ViewModel.OpenPhoneNotFoundCommand
            .SafeSubscribe(p => OpenPhoneNotFoundAsync(p).SafeFireAndForget(), this);

        ViewModel.GoBackCommand
            .SafeSubscribe(GoBack, this);

        ViewModel.OpenReattachAccountCommand
            .SafeSubscribe(OpenReattachAccount, this);

        ViewModel.OpenAuthOrRegisterCommand
            .SafeSubscribe(OpenAuthOrRegister, this);

        ViewModel.OpenCardBlockedCommand
            .SafeSubscribe(OpenCardBlocked, this);
    }

    public override void OnViewCreated(View view, Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        var codeButtonContainer = view.FindViewById(Resource.Id.codeButtonContainer);
        var countdownTextContainer = view.FindViewById(Resource.Id.countdownTextContainer);

        var header = view.FindViewById<TextView>(Resource.Id.header);
        var messageLabel = view.FindViewById<HighlightedTextView>(Resource.Id.messageLabel);
        var pinInput = view.FindViewById<PinEntryView>(Resource.Id.pinInput);
        var countDownText = view.FindViewById<TextView>(Resource.Id.countDownText);
        var getPinButton = view.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.getPinButton);
        var didntReceiveSms = view.FindViewById<TextView>(Resource.Id.didntReceiveSms);

        // The parent fragment must implement IToolbarContainer, otherwise this cast throws;
        // RequireParentFragment also throws when there is no parent.
        var parent = (IToolbarContainer) RequireParentFragment();
        var parentToolbar = parent.Toolbar;

        // Maps each visual state to the views it shows. CodeLabelsVisible covers both the code
        // button container and the parent's toolbar, and CountdownVisible covers the countdown
        // container. The switch starts in CodeLabelsVisible.
        var visibilitySwitch = new VisibilitySwitch.VisibilitySwitch<VerifyPinViewModel.VisualState>(VerifyPinViewModel.VisualState.CodeLabelsVisible)
        {
            {
                VerifyPinViewModel.VisualState.CodeLabelsVisible, codeButtonContainer
            },
            {
                VerifyPinViewModel.VisualState.CodeLabelsVisible, parentToolbar
            },
            {
                VerifyPinViewModel.VisualState.CountdownVisible, countdownTextContainer
            },
        };

        parent.Title = ViewModel.Title;
        parent.CloseButtonText = ViewModel.CloseString;

        // Undoes the changes made to the parent when this view is destroyed: adjust resize or pan
        // is turned off and the close button text is cleared.
        Disposable.Create(parent, x =>
        {
            x.SetAdjustResizeOrPan(false);
            x.CloseButtonText = null;
        }).AutoDisposeOnDestroy(ViewLifecycleOwner);
            
        // StartWith applies the current state at once, so the parent's resize mode is right before
        // the first change notification arrives.
        ViewModel.OnPropertyChanges(x => x.State)
            .StartWith(ViewModel.State)
            .SafeSubscribe(s =>
            {
                parent.SetAdjustResizeOrPan(s is VerifyPinViewModel.VisualState.CodeLabelsVisible);
            }, ViewLifecycleOwner);

        pinInput.Placeholder = ViewModel.PinHint;
        pinInput.ResultListener = this;
        // The handler is paired with its own removal so that it is detached with the view. A null
        // text is passed to the view model as an empty string.
        pinInput.InputField.TextChanged += new EBind.DisposableDelegate<EventHandler<global::Android.Text.TextChangedEventArgs>>(
                (sender, args) => ViewModel.PinTextChangedCommand.Trigger(args.Text?.ToString() ?? string.Empty),
                d => pinInput.InputField.TextChanged -= d)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Lambdas with == are bindings from view model properties to view properties. The
        // three-part entries connect a view's Click event to a view model command.
        new EBind.EBinding()
        {
            () => visibilitySwitch.SwitchState(ViewModel.State),
            () => messageLabel!.AttributedText == ViewModel.VerificationLabel,
            {getPinButton, nameof(getPinButton.Click), ViewModel.RequestPin},
            {didntReceiveSms, nameof(didntReceiveSms.Click), ViewModel.OnDidntReceiveSmsClicked},
            {parent.CloseButton, nameof(parent.CloseButton.Click), ViewModel.CloseClickedAnalytics},
            () => header.Text == ViewModel.Header,

            () => getPinButton.Visibility == Converter.BoolToVisible(ViewModel.CanRequestPin),

            () => countDownText.Visibility == Converter.BoolToVisible(!ViewModel.CanRequestPin),
            () => countDownText.Text == ViewModel.PinRequestCountDown,

            () => getPinButton.Text == ViewModel.RequestCodeButtonTitle,
            () => getPinButton.Enabled == ViewModel.CanRequestPin,
            () => didntReceiveSms.Text == ViewModel.UserCantEnter,
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);

        pinInput.Click += new EBind.DisposableDelegate<EventHandler>(
                (sender, args) => ViewModel.OnCodeFieldClicked(),
                h => pinInput.Click -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        var activity = RequireActivity();
        // Focuses the PIN field when the code labels are shown and hides the keyboard during the
        // countdown. Any other state leaves the focus alone.
        ViewModel.OnPropertyChanges(x => x.State)
            .StartWith(ViewModel.State)
            .SafeSubscribe(state =>
            {
                switch (state)
                {
                    case VerifyPinViewModel.VisualState.CodeLabelsVisible:
                        pinInput.RequestFocus();
                        break;
                    case VerifyPinViewModel.VisualState.CountdownVisible:
                        pinInput.HideKeyboard(activity);
                        break;
                }
            }, ViewLifecycleOwner);

        // Hides the keyboard when the view is destroyed, so it does not stay open over the next
        // screen.
        ViewLifecycleOwner.LaunchWhen(() => activity.HideKeyboard(), Lifecycle.Event.OnDestroy);

        ViewModel.ResetPinCommand
            .SafeSubscribe(_ => pinInput.Reset(), ViewLifecycleOwner);
    }

    /// <summary>
    /// The fragment manager is awaited, so the view may be gone by the time it arrives. Popping
    /// with a null name and Inclusive clears the whole back stack before the rollout screen
    /// replaces this one. CommitAllowingStateLoss lets the commit go ahead even if state was
    /// already saved during the wait.
    /// </summary>
    private async Task OpenCardRolloutAsync(SignUpViewModel.Parameter parameter)
    {
        var fm = await GetParentFragmentManagerAsync();

        fm.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

        fm.BeginTransaction()
            .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
            .CommitAllowingStateLoss();
    }
    
    /// <summary>
    /// Clears the back stack and shows the blocked-card screen; this command carries no data.
    /// </summary>
    private void OpenCardBlocked(Unit unit)
    {
        ParentFragmentManager.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyCardBlockedFragment>(this)
            .CommitAllowingStateLoss();
    }

    /// <summary>
    /// Clears the back stack and replaces this screen with email attachment. No arguments are
    /// passed.
    /// </summary>
    private void OpenAttachToEmail(Unit unit)
    {
        ParentFragmentManager.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

        ParentFragmentManager.BeginTransaction()
            .Replace<AttachToEmailFragment>(this)
            .CommitAllowingStateLoss();
    }
    
    /// <summary>
    /// Same pattern as the rollout screen: await the manager, clear the whole back stack, and
    /// replace this screen with the parameter bundle.
    /// </summary>
    private async Task OpenAlreadyRegisteredAsync(AlreadyRegisteredViewModel.Parameter parameter)
    {
        var fm = await GetParentFragmentManagerAsync();
        fm.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

        fm.BeginTransaction()
            .Replace<AlreadyRegisteredFragment>(this, parameter.ToNavBundle())
            .CommitAllowingStateLoss();
    }

    /// <summary>
    /// Clears the back stack and opens reattachment with the parameter bundle.
    /// </summary>
    private void OpenReattachAccount(ReattachAccountViewModel.Parameter parameter)
    {
        ParentFragmentManager.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

        ParentFragmentManager.BeginTransaction()
            .Replace<ReattachAccountFragment>(this, parameter.ToNavBundle())
            .CommitAllowingStateLoss();
    }

    /// <summary>
    /// Unlike the other transitions, this pops only the top entry and adds the new screen to the
    /// back stack, so Back can return. It uses a plain Commit.
    /// </summary>
    private async Task OpenPhoneNotFoundAsync(PhoneNotFoundViewModel.Parameter parameter)
    {
        var fm = await GetParentFragmentManagerAsync();
        fm.PopBackStack();
        fm.BeginTransaction()
            .Replace<PhoneNotFoundFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    /// <summary>
    /// Uses the activity's fragment manager rather than the parent's, so the bottom sheet appears
    /// over the whole activity. The sheet is created through FragmentFactory and its arguments are
    /// set before Show.
    /// </summary>
    private void OpenSupportBottomSheet(DidntReceiveSmsViewModel.Parameter parameter)
    {
        var fm = RequireActivity().SupportFragmentManager;

        var sheet = fm.FragmentFactory.Instantiate<DidntReceiveSmsBottomSheet>();
        sheet.Arguments = parameter.ToNavBundle();

        sheet.Show(fm, null);
    }

    /// <summary>
    /// Clears the back stack and opens the auth-or-register screen with a plain Commit.
    /// </summary>
    private void OpenAuthOrRegister(AuthOrRegisterViewModel.Parameter parameter)
    {
        ParentFragmentManager.PopBackStack(null, (int) PopBackStackFlags.Inclusive);

        ParentFragmentManager.BeginTransaction()
            .Replace<AuthOrRegisterFragment>(this, parameter.ToNavBundle())
            .Commit();
    }

    /// <summary>
    /// Pops only the top entry of the parent's back stack.
    /// </summary>
    private void GoBack(Unit unit)
    {
        ParentFragmentManager.PopBackStack();
    }

    /// <summary>
    /// Called by PinEntryView with the entered PIN, which is assigned to the view model's PinText.
    /// </summary>
    void IOnPinEnteringResultListener.OnResult(string result)
    {
        ViewModel.PinText = result;
    }
}
