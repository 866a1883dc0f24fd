/*
 * Runs a login screen where the user signs in either by phone number and SMS code or by email and
 * password, with the two methods shown as tabs. OnCreate subscribes to the view model's navigation
 * commands, and each handler either replaces this fragment in the parent's fragment manager or
 * shows a bottom sheet. OnViewCreated looks up the views, fills their texts from the view model
 * and sets up the phone mask. It then ties views and view model together through one EBinding,
 * which is disposed with the view lifecycle. Phone input reaches the view model through the mask
 * listener in OnPhoneChanged, which sets PhoneText and CanLoginByPhone.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiExtensions;
using Lanmerio.Android.Controls;
using Lanmerio.Android.Controls.Configuration.Input;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using InputMask;
using VisibilitySwitch;

namespace Lanmerio.Android.Authorization.Login
{
    internal class LoginFragment : BaseFragment<LoginViewModel>
    {
        /// <summary>
        /// Kept as a field because FocusPhoneInput can run from a subscription made in OnCreate; it
        /// stays null until OnViewCreated has run.
        /// </summary>
        private BoldInputEditText? _phoneInputLayout;

        protected override int LayoutId => Resource.Layout.fragment_login;

        /// <summary>
        /// The base class gets a factory that reads a LoginViewModel.Parameter from this fragment's
        /// navigation arguments and hands it to newViewModel, so the fragment must be started with
        /// that parameter in its arguments.
        /// </summary>
        public LoginFragment(Func<LoginViewModel.Parameter, LoginViewModel> newViewModel)
            : base(_ => newViewModel(_.RequireNavParam<LoginViewModel.Parameter>()))
        {
        }

        public override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // These subscriptions are made once per fragment instance here, not each time the view
            // is rebuilt in OnViewCreated.
            ViewModel.OpenPrivacyPolicyCommand.SafeSubscribe(OpenPrivacyPolicy, this);
            ViewModel.NavigateToPinCommand.SafeSubscribe(OpenPinScreen, this);
            ViewModel.OpenConfirmationScreenCommand.SafeSubscribe(OpenPhoneConfirmation, this);
            ViewModel.OpenCardRolloutCommand.SafeSubscribe(OpenCardRollout, this);
            ViewModel.OpenAuthOrRegisterCommand.SafeSubscribe(OpenAuthOrRegister, this);
            ViewModel.OpenCardBlockedCommand.SafeSubscribe(OpenCardBlocked, this);
            ViewModel.FocusPhoneInputCommand.SafeSubscribe(FocusPhoneInput, this);
        }

        public override void OnViewCreated(View view, Bundle? savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The parent fragment must implement IToolbarContainer, or this cast throws an
            // InvalidCastException.
            var toolbarContainer = (IToolbarContainer) RequireParentFragment();

            var loginByCardBarcode = view.FindViewById<LinearLayout>(Resource.Id.loginByCardBarcode);
            var safeArea = view.FindViewById<FrameLayout>(Resource.Id.safeArea);
            var emailPhoneSwitch = view.FindViewById<LinearLayout>(Resource.Id.emailPhoneSwitch);
            var phoneGroup = view.FindViewById<Group>(Resource.Id.phoneGroup);
            var emailGroup = view.FindViewById<Group>(Resource.Id.emailGroup);
            var loginByPhoneButton = view.FindViewById<MaterialButton>(Resource.Id.loginByPhoneButton);
            var loginByEmailButton = view.FindViewById<MaterialButton>(Resource.Id.loginByEmailButton);

            // LoginRegister is the starting state: the parent's toolbar and the card barcode entry
            // show there, and safeArea shows while a login or password reset is in progress.
            var switcher = new VisibilitySwitch<LoginViewModel.VisualState>(LoginViewModel.VisualState.LoginRegister)
            {
                {LoginViewModel.VisualState.LoginRegister, toolbarContainer.Toolbar, loginByCardBarcode},
                {LoginViewModel.VisualState.InProgress, safeArea}
            };

            toolbarContainer.Title = ViewModel.Title;
            toolbarContainer.CloseButtonText = ViewModel.CloseString;
            // When the view is destroyed, the close button text on the shared parent toolbar is
            // reset to null so it does not outlive this screen; Title is not reset.
            System.Reactive.Disposables.Disposable.Create(toolbarContainer, c => c.CloseButtonText = null)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);

            // The switch's visibility is set once here and is not part of the binding, so later
            // changes to IsEmailPhoneSwitchVisible are not shown.
            emailPhoneSwitch.Visibility = Converter.BoolToVisible(ViewModel.IsEmailPhoneSwitchVisible);
            loginByPhoneButton.Text = ViewModel.LoginByPhoneTitle;
            loginByEmailButton.Text = ViewModel.LoginByEmailTitle;

            var phoneLabel = view.FindViewById<TextView>(Resource.Id.phoneLabel);
            _phoneInputLayout = view.FindViewById<BoldInputEditText>(Resource.Id.phoneInputLayout);
            var getPinButton = view.FindViewById<MaterialButton>(Resource.Id.getPinButton);
            var phoneDescriptionLabel = view.FindViewById<TextView>(Resource.Id.phoneDescriptionLabel);
            // The mask listener calls OnPhoneChanged on each edit of the phone field.
            _phoneInputLayout.Configure(new PhoneInputConfiguration
            {
                InitialPlaceHolder = ViewModel.PhonePlaceholder,
                MaskOptions = new PhoneMaskOption(ViewModel.PhoneMask, new ValueListener(OnPhoneChanged))
            });
            phoneLabel.Text = ViewModel.PhoneLabelText;
            getPinButton.Text = ViewModel.ReceiveSmsButton;
            // The legal text is added through AddLinkedText rather than assigned to Text, unlike
            // the other labels.
            phoneDescriptionLabel.AddLinkedText(ViewModel.PhoneLegalString);

            var emailInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.emailInputLayout);
            var emailInput = view.FindViewById<TextInputEditText>(Resource.Id.emailInput);
            var passwordInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.passwordInputLayout);
            var passwordInput = view.FindViewById<TextInputEditText>(Resource.Id.passwordInput);
            var loginButton = view.FindViewById<MaterialButton>(Resource.Id.loginButton);
            var resetPasswordButton = view.FindViewById<AppCompatButton>(Resource.Id.resetPasswordButton);
            var emailDescriptionButton = view.FindViewById<TextView>(Resource.Id.emailDescriptionLabel);

            emailInputLayout.Hint = ViewModel.EmailPlaceholder;
            passwordInputLayout.Hint = ViewModel.PasswordPlaceholder;
            passwordInputLayout.HelperText = ViewModel.PasswordHelperText;
            loginButton.Text = ViewModel.LoginButton;
            resetPasswordButton.Text = ViewModel.ResetPasswordButton;
            emailDescriptionButton.AddLinkedText(ViewModel.EmailLegalString);

            // Window is asserted non-null. Each of the three inputs gets its own
            // hide-on-outside-touch handler, and each handler is tied to the view lifecycle.
            var window = RequireActivity().Window!;
            window.HideKeyboardOnTouchOutside(_phoneInputLayout.Input!, ViewLifecycleOwner);
            window.HideKeyboardOnTouchOutside(emailInput, ViewLifecycleOwner);
            window.HideKeyboardOnTouchOutside(passwordInput, ViewLifecycleOwner);


            // Lambdas that compare with == bind a view property to a view model property. Lambdas
            // that call a method run again when the view model values they read change. Three-part
            // entries wire a click event to an action. Clicking a tab button only sets
            // ViewModel.Tab, and the group visibility, checked states and keyboard closing all
            // follow from Tab.
            new EBinding
            {
                {() => switcher.SwitchState(ViewModel.State)},
                {() => phoneGroup.Visibility == Converter.BoolToVisible(ViewModel.Tab == EnterBy.Phone)},
                {() => emailGroup.Visibility == Converter.BoolToVisible(ViewModel.Tab == EnterBy.Email)},
                {() => ChangeTabThenCloseKeyboard(ViewModel.Tab, _phoneInputLayout.Input, emailInput, passwordInput)},
                {() => loginByPhoneButton.ForceChecked(ViewModel.Tab == EnterBy.Phone)},
                {() => loginByEmailButton.ForceChecked(ViewModel.Tab == EnterBy.Email)},
                {loginByPhoneButton, nameof(loginByPhoneButton.Click), () => ViewModel.Tab = EnterBy.Phone},
                {loginByEmailButton, nameof(loginByEmailButton.Click), () => ViewModel.Tab = EnterBy.Email},
                {() => emailInput.Text == ViewModel.EmailText},
                {() => passwordInput.Text == ViewModel.PasswordText},
                {() => loginButton.Enabled == ViewModel.CanLoginByEmail},
                {() => SetButtonState(resetPasswordButton, ViewModel.IsResetPasswordButtonEnabled)},
                {loginButton, nameof(loginButton.Click), ViewModel.LoginByEmail},
                {resetPasswordButton, nameof(resetPasswordButton.Click), ViewModel.RecoverPassword},
                {getPinButton, nameof(getPinButton.Click), ViewModel.LoginByPhone},
                {() => getPinButton.Enabled == ViewModel.CanLoginByPhone},
                EqualityFlag.OnlyOneToTwoWay,
                {() => _phoneInputLayout.Input!.Text == ViewModel.PhoneText}
            }.AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        /// <summary>
        /// Runs from the binding whenever Tab changes and hides the keyboard for the fields of the
        /// tab being left. For example, switching to Email hides the keyboard of the phone input,
        /// while switching to Phone hides it for both the email and password inputs.
        /// </summary>
        private void ChangeTabThenCloseKeyboard(EnterBy tab,
            AppCompatEditText phoneInput,
            TextInputEditText? emailInput,
            TextInputEditText? passwordInput)
        {
            switch (tab)
            {
                case EnterBy.Phone:
                    emailInput.HideKeyboard(Context);
                    passwordInput.HideKeyboard(Context);
                    break;
                case EnterBy.Email:
                    phoneInput.HideKeyboard(Context);
                    break;
            }
        }

        /// <summary>
        /// formattedValue is ignored, and the view model gets only the value extracted from the
        /// mask. CanLoginByPhone stays false until the mask is completely filled, so the bound SMS
        /// button is disabled while the number is partial.
        /// </summary>
        private void OnPhoneChanged(bool maskFilled, string extractedValue, string? formattedValue)
        {
            ViewModel.CanLoginByPhone = maskFilled;
            ViewModel.PhoneText = extractedValue;
        }

        /// <summary>
        /// The bottom sheet is created with the activity's fragment factory and shown through the
        /// activity's fragment manager, not the parent's; the parameter reaches it as its arguments
        /// bundle.
        /// </summary>
        private void OpenPrivacyPolicy(InfoPageViewModel.Parameter parameter)
        {
            var fm = RequireActivity().SupportFragmentManager;
            var fragment = fm.FragmentFactory.Instantiate<BottomSheetInfoPageFragmentContainer>();
            fragment.Arguments = parameter.ToNavBundle();
            fragment.Show(fm, null);
        }

        private void OpenPinScreen(VerifyPinViewModel.Parameter parameter)
        {
            // The transaction is added to the back stack, so Back returns to this login screen
            // from the PIN screen.
            ParentFragmentManager.BeginTransaction()
                .Replace<VerifyPinFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
        }

        private void OpenPhoneConfirmation(ConfirmPhoneViewModel.Parameter parameter)
        {
            ParentFragmentManager.BeginTransaction()
                .Replace<ConfirmPhoneFragment>(this, parameter.ToNavBundle())
                .AddToBackStack(null)
                .Commit();
        }

        private void OpenAuthOrRegister(AuthOrRegisterViewModel.Parameter parameter)
        {
            // Popping with a null name and the inclusive flag clears the parent's whole back
            // stack. The replacement is then committed without AddToBackStack, so Back cannot
            // return to login or to any earlier step.
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
            ParentFragmentManager.BeginTransaction()
                .Replace<AuthOrRegisterFragment>(this, parameter.ToNavBundle())
                .Commit();
        }

        /// <summary>
        /// Enabled state and appearance change together: the secondary text style and background
        /// are used when enabled, and the tertiary ones when disabled.
        /// </summary>
        private static void SetButtonState(Button button, bool enabled)
        {
            button.Enabled = enabled;
            TextViewCompat.SetTextAppearance(button, enabled
                ? Resource.Style.H3_Text_Button_Secondary
                : Resource.Style.H3_Text_Button_Tertiary);
            button.SetBackgroundResource(enabled
                ? Resource.Drawable.button_secondary_states_background
                : Resource.Drawable.button_tertiary_states_background);
        }

        /// <summary>
        /// Clears the back stack like OpenAuthOrRegister. CommitAllowingStateLoss lets the commit
        /// go through even after the activity has saved its state, at the cost of losing the
        /// transaction if that state is later restored.
        /// </summary>
        private void OpenCardRollout(SignUpViewModel.Parameter parameter)
        {
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
            ParentFragmentManager.BeginTransaction()
                .Replace<LoyaltyRolloutCardOptionsFragment>(this, parameter.ToNavBundle())
                .CommitAllowingStateLoss();
        }

        /// <summary>
        /// The Unit argument carries no data, and the blocked-card screen is opened without
        /// arguments.
        /// </summary>
        private void OpenCardBlocked(Unit unit)
        {
            ParentFragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
            ParentFragmentManager.BeginTransaction()
                .Replace<LoyaltyCardBlockedFragment>(this)
                .CommitAllowingStateLoss();
        }

        /// <summary>
        /// Both the field and its Input are null-checked, because the command can fire before
        /// OnViewCreated has assigned _phoneInputLayout.
        /// </summary>
        private void FocusPhoneInput(Unit _)
        {
            _phoneInputLayout?.Input?.ForceFocusKeyboard();
        }
    }
}
