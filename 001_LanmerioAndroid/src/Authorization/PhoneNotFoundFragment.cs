/*
 * Drives the screen shown when an entered phone number is not found. It shows a masked phone input
 * with an error state, a login-by-email button, a register button and an SMS request button, and
 * it turns each of the view model's navigation commands into a fragment transaction. Command
 * subscriptions are made once in OnCreate. View bindings are rebuilt in each OnViewCreated and
 * disposed with the view. Edits to the phone field flow back into the view model through the mask
 * listener.
 */
using System;
using System.Reactive.Linq;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AsyncAwaitBestPractices;
using Lanmerio.Android.Authorization.Login;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using Google.Android.Material.TextField;
using static Lanmerio.Common.PersonalCabinet.Authorization.PhoneNotFoundViewModel;

namespace Lanmerio.Android.Authorization;

internal class PhoneNotFoundFragment : BaseFragment<PhoneNotFoundViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_phone_not_found;

    /// <summary>
    /// The base class calls the factory with this fragment, so the view model is built from the
    /// navigation parameter stored on it.
    /// </summary>
    public PhoneNotFoundFragment(Func<Parameter, PhoneNotFoundViewModel> newViewModel) :
        base(thisFragment => newViewModel(thisFragment.RequireNavParam<Parameter>()))
    {
    }

    public override void OnCreate(global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Subscribing here rather than in OnViewCreated means each command gets one handler per
        // fragment instance, even when the view is recreated.
        ViewModel.ShowInfoPageCommand.SafeSubscribe(ShowInfoPage, this);
        ViewModel.LoginByEmailCommand.SafeSubscribe(LoginByEmail, this);
        ViewModel.VerifyPinCommand.SafeSubscribe(VerifyPin, this);
        ViewModel.SignUpCommand.SafeSubscribe(SignUp, this);
        ViewModel.OpenCardRolloutCommand.SafeSubscribe(OpenCardRollout, this);
        ViewModel.OpenCardBlockedCommand.SafeSubscribe(OpenCardBlocked, this);
    }
    
    public override void OnViewCreated(global::Android.Views.View view, global::Android.OS.Bundle? savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);
        // RequireParentFragment throws if there is no parent fragment, and the cast throws if the
        // parent does not implement IToolbarContainer.
        var toolbarContainer = (IToolbarContainer)RequireParentFragment();

        var scrollView = view.FindViewById<NestedScrollView>(Resource.Id.scrollView);
        var authGroup = view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.auth_group);
        var smsGroup = view.FindViewById<AndroidX.ConstraintLayout.Widget.Group>(Resource.Id.sms_group);
        var loadingGroup = view.FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.loadingGroup);
        
        var phoneInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.phone_number_input_layout);
        var phoneInput = view.FindViewById<TextInputEditText>(Resource.Id.phone_input);

        var requestSms = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.request_sms);
        var loginHint = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.login_hint);
        var loginByEmailButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.email_login_button);
        var registerButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.register_button);
        var receiveSmsButton = view.FindViewById<global::Android.Widget.Button>(Resource.Id.receive_sms_button);
        
        // On each edit the mask listener reports whether the mask is complete and the unformatted
        // value, through OnPhoneChanged.
        InputMask.MaskedTextChangedListener.Companion.InstallOn(phoneInput, ViewModel.PhoneMask, 
            new InputMask.ValueListener(OnPhoneChanged));
        toolbarContainer.Title = ViewModel.Title;
        receiveSmsButton.Text = ViewModel.SendSmsButton;
        requestSms.AddLinkedText(ViewModel.LegalString);
        loginHint.Text = ViewModel.LoginHint;
        loginByEmailButton.Text = ViewModel.LoginByEmailButton;
        loginByEmailButton.Visibility = Converter.BoolToVisible(ViewModel.IsLoginByEmailButtonVisible);
        registerButton.Text = ViewModel.RegisterButton;
        
        phoneInputLayout.Hint = ViewModel.PhoneHint;
        phoneInputLayout.Error = ViewModel.PhoneNotFoundError;
        phoneInput.Text = ViewModel.PhoneNumber;

        // The switcher starts in Auth. It shows the scroll view in Auth and the loading overlay in
        // LoadingAccount.
        var switcher = new VisibilitySwitch
            .VisibilitySwitch<VisualState>(VisualState.Auth)
            .Add(VisualState.Auth, scrollView)
            .Add(VisualState.LoadingAccount, loadingGroup);

        var binding = new EBinding();
        binding.Add(() => switcher.SwitchState(ViewModel.State));
        
        // In EBind, an == expression is a one-way binding: the left side is reassigned from the
        // right whenever the view model changes. NotFound shows the auth group and Ready shows the
        // SMS group, so the two groups are not visible together.
        binding.Add(() => authGroup.Visibility == Converter.BoolToVisible(ViewModel.SubState == VisualSubState.NotFound));
        binding.Add(() => smsGroup.Visibility == Converter.BoolToVisible(ViewModel.SubState == VisualSubState.Ready));
        binding.Add(() => receiveSmsButton.Enabled == (ViewModel.SubState == VisualSubState.Ready));
        
        // The error text is shown only while the sub-state is NotFound.
        binding.Add(() => phoneInputLayout.SetError(ViewModel.PhoneNotFoundError, ViewModel.SubState == VisualSubState.NotFound));
        // The hint turns red for NotFound and grey-blue in every other sub-state.
        binding.Add(() => phoneInput.SetHintTextColor(ViewModel.SubState == VisualSubState.NotFound
            ? global::Android.Graphics.Color.Rgb(255,59,47)
            : global::Android.Graphics.Color.Rgb(150,161,174)));
        
        binding.Add(loginByEmailButton, nameof(global::Android.Widget.Button.Click), ViewModel.LoginByEmail);
        // Register is asynchronous, so it is started without awaiting to keep the click handler
        // synchronous.
        binding.Add(registerButton, nameof(global::Android.Widget.Button.Click), () => ViewModel.Register().SafeFireAndForget());
        binding.Add(receiveSmsButton, nameof(global::Android.Widget.Button.Click), ViewModel.SendPin);
        
        // Tying disposal to the view lifecycle drops these bindings when the view is destroyed,
        // even if the fragment itself survives.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// A number counts as valid only once the mask is completely filled. The stored number is the
    /// extracted value, not the formatted display text.
    /// </summary>
    private void OnPhoneChanged(bool maskFilled, string? extractedValue, string? formattedValue)
    {
        ViewModel.PhoneIsValid = maskFilled;
        ViewModel.PhoneNumber = extractedValue;
    }

    private void LoginByEmail(LoginViewModel.Parameter arg)
    {
        // Popping with a null name and the inclusive flag clears the parent's whole back stack.
        // This transaction is not added to the back stack, so Back does not return to this screen.
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<LoginFragment>(this, arg.ToNavBundle())
            .Commit();
    }

    private void VerifyPin(VerifyPinViewModel.Parameter arg)
    {
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        // Unlike the email login, this replacement is added to the back stack, so Back can undo
        // it.
        ParentFragmentManager.BeginTransaction()
            .Replace<VerifyPinFragment>(this, arg.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    private void SignUp(SignUpViewModel.Parameter arg)
    {
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        ParentFragmentManager.BeginTransaction()
            .Replace<SignUpFragment>(this, arg.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }
    
    /// <summary>
    /// The sheet is shown on the activity's fragment manager, not the parent's. It is created
    /// through the FragmentFactory so the factory can build it.
    /// </summary>
    private void ShowInfoPage(InfoPageViewModel.Parameter arg)
    {
        var fragmentManager = RequireActivity().SupportFragmentManager;

        var bottomSheet = fragmentManager.FragmentFactory
            .Instantiate<BottomSheetInfoPageFragmentContainer>();
        bottomSheet.Arguments = arg.ToNavBundle();
        bottomSheet.Show(fragmentManager, null);
    }
    
    private void OpenCardRollout(SignUpViewModel.Parameter parameter)
    {
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        // CommitAllowingStateLoss commits even after the state has been saved, at the cost that
        // this transaction can be lost if the activity is later restored.
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
            .CommitAllowingStateLoss();
    }
    
    private void OpenCardBlocked(System.Reactive.Unit unit)
    {
        ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
        // The blocked-card screen receives no arguments, because the command carries only a Unit.
        ParentFragmentManager.BeginTransaction()
            .Replace<LoyaltyCardBlockedFragment>(this, null)
            .CommitAllowingStateLoss();
    }
}
