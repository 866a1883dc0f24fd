/*
 * Phone-number step of registration, hosted in a parent fragment that supplies the toolbar and
 * close button. Command subscriptions are made in OnCreate, while OnViewCreated wires the views: a
 * mask listener pushes mask completeness and the extracted digits into the view model, and an
 * EBind binding keeps the visual state, button enablement and input text in step with it. The view
 * model's commands open the privacy policy bottom sheet, replace this fragment with the PIN
 * screen, or focus the phone field. The binding and the close-button text reset are disposed with
 * the view lifecycle.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet.Authorization;
using AndroidX.Fragment.App;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using InputMask;
using VisibilitySwitch;

namespace Lanmerio.Android.Authorization.Registration;

internal class RegisterFragment : BaseFragment<RegisterViewModel>
{
    /// <summary>
    /// A field so FocusPhoneInput can reach it; it is null before the view exists.
    /// </summary>
    private TextInputEditText _phoneInput;
        
    protected override int LayoutId => Resource.Layout.fragment_on_login_register;

    public RegisterFragment(Func<AndroidX.Fragment.App.Fragment, RegisterViewModel> newViewModel) : base(newViewModel) { }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        // Made in OnCreate, once per fragment instance, so a recreated view does not add duplicate
        // handlers.
        ViewModel.OpenPrivacyPolicyCommand.SafeSubscribe(OpenPrivacyPolicy, this);
        ViewModel.NavigateToPinCommand.SafeSubscribe(OpenPinScreen, this);
        ViewModel.FocusPhoneInputCommand.SafeSubscribe(FocusPhoneInput, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Throws InvalidCastException if the parent fragment does not implement IToolbarContainer.
        var parent = (IToolbarContainer)RequireParentFragment();
        
        var receiveSmsButtonLayout = view.FindViewById<LinearLayout>(Resource.Id.receive_sms_button_layout);
        var cancelSmsButtonLayout = view.FindViewById<FrameLayout>(Resource.Id.cancel_sms_button_layout);
        
        // Starts in Default and maps each visual state to the views that belong to it.
        var switcher = new VisibilitySwitch<RegisterViewModel.VisualState>(RegisterViewModel.VisualState.Default)
        {
            { RegisterViewModel.VisualState.Default, new View[] { parent.Toolbar } },
            { RegisterViewModel.VisualState.Default, new View[] { receiveSmsButtonLayout } },
            { RegisterViewModel.VisualState.SMSReceived, new View[] { cancelSmsButtonLayout } }
        };

        parent.Title = ViewModel.Title;
        parent.CloseButtonText = ViewModel.CloseString;

        // When the view is destroyed the parent's close-button text is cleared, so this screen's
        // label does not remain.
        Disposable.Create(parent, p => p.CloseButtonText = null).AutoDisposeOnDestroy(ViewLifecycleOwner);

        var phoneInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.phone_input_layout);
        _phoneInput = view.FindViewById<TextInputEditText>(Resource.Id.phone_input);
        var getPinButton = view.FindViewById<MaterialButton>(Resource.Id.receive_sms_button);
        var legalTextView = view.FindViewById<TextView>(Resource.Id.agree_legal_text_view);
        
        var onPhoneChangeListener = new ValueListener(OnPhoneChanged);

        // The mask formats the input as it is typed and reports each change to OnPhoneChanged.
        MaskedTextChangedListener.Companion.InstallOn(
            _phoneInput, 
            ViewModel.PhoneMask,
            onPhoneChangeListener);
           
        phoneInputLayout.Hint = ViewModel.PhonePlaceholder;
        getPinButton.Text = ViewModel.ReceiveSmsButton;
            
        legalTextView.AddLinkedText(ViewModel.LegalString);

        var binding = new EBinding
        {
            { () => switcher.SwitchState(ViewModel.State) },
            { getPinButton, nameof(Button.Click), ViewModel.Register },
            { parent.CloseButton, nameof(View.Click), ViewModel.OnCloseClick },
            { () => getPinButton.Enabled == ViewModel.CanRegister },
            EqualityFlag.Equals,
            { () => _phoneInput.Text == ViewModel.PhoneText }
        };
        // Tied to the view lifecycle because the binding holds references to this view's widgets.
        binding.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void OnPhoneChanged(bool maskFilled, string extractedValue, string formattedValue)
    {
        // The SMS button can be enabled only once the mask is completely filled; PhoneText gets
        // the extracted value, not the formatted text.
        ViewModel.CanRegister = maskFilled;
        ViewModel.PhoneText = extractedValue;
    }

    private void OpenPrivacyPolicy(InfoPageViewModel.Parameter parameter)
    {
        var fragmentManager = RequireActivity().SupportFragmentManager;
        // Shown as a bottom sheet over the activity, with the parameter passed as navigation
        // arguments.
        var bottomSheet = fragmentManager.FragmentFactory.Instantiate<BottomSheetInfoPageFragmentContainer>();
        bottomSheet.Arguments = parameter.ToNavBundle();
        bottomSheet.Show(fragmentManager, null);
    }

    private void OpenPinScreen(VerifyPinViewModel.Parameter parameter)
    {
        // Added to the back stack so Back returns to phone entry.
        ParentFragmentManager
            .BeginTransaction()
            .Replace<VerifyPinFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }

    private void FocusPhoneInput(Unit unit)
    {
        // The null-conditional covers a command arriving before the view has been created.
        _phoneInput?.ForceFocusKeyboard();
    }
}
