/*
 * Collects the phone number for an e-mail sign-in and starts the SMS code step. An input mask
 * formats the field and reports the raw number, and whether the mask is complete, to the view
 * model. The send button is enabled only when the mask is full and the state is Default. A click
 * asks the view model for a code. The view model then opens either the privacy policy sheet or the
 * code screen through its commands. The parent's close button text is set for this screen and
 * cleared when the view goes away.
 */
using System;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet.Authorization;
using EBind;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using InputMask;

namespace Lanmerio.Android.Authorization;

/// <summary>
/// Asks for the phone number that completes a sign-in by e-mail, and sends the code to it.
/// </summary>
internal class ConfirmPhoneFragment : BaseFragment<ConfirmPhoneViewModel>
{
    protected override int LayoutId => Resource.Layout.fragment_on_login_register;

    public ConfirmPhoneFragment(Func<ConfirmPhoneViewModel.Parameter, ConfirmPhoneViewModel> newViewModel)
        : base(fragment => newViewModel(fragment.RequireNavParam<ConfirmPhoneViewModel.Parameter>())) { }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel.OpenPrivacyPolicyCommand.SafeSubscribe(OpenPrivacyPolicy, this);
        ViewModel.NavigateToPinCommand.SafeSubscribe(OpenPinScreen, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // This is a hard cast: a parent that is not an IToolbarContainer throws here.
        var parent = (IToolbarContainer)RequireParentFragment();
        parent.Title = ViewModel.Title;
        parent.CloseButtonText = ViewModel.CloseString;
        // When the view is destroyed, the parent's close text goes back to null, so it does not
        // keep this screen's label.
        Disposable.Create(parent, p => p.CloseButtonText = null).AutoDisposeOnDestroy(ViewLifecycleOwner);

        var phoneInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.phone_input_layout);
        var phoneInput = view.FindViewById<TextInputEditText>(Resource.Id.phone_input);
        var getPinButton = view.FindViewById<MaterialButton>(Resource.Id.receive_sms_button);
        var legalTextView = view.FindViewById<TextView>(Resource.Id.agree_legal_text_view);

        // The listener formats input as it is typed, and OnPhoneChanged receives the value without
        // the mask's fixed characters.
        MaskedTextChangedListener.Companion.InstallOn(
            phoneInput,
            ViewModel.PhoneMask,
            new ValueListener(OnPhoneChanged));

        phoneInputLayout.Hint = ViewModel.Header;
        phoneInput.Hint = ViewModel.PhonePlaceholder;
        getPinButton.Text = ViewModel.ReceiveSmsButton;
        legalTextView.AddLinkedText(ViewModel.PhoneLegalString);

        // A click goes straight to RequestPinCode. The enabled state is recomputed from
        // CanLoginByPhone and State, so the button also turns off while the state is not Default.
        new EBinding
        {
            { getPinButton, nameof(Button.Click), ViewModel.RequestPinCode },
            { () => getPinButton.Enabled == (ViewModel.CanLoginByPhone && ViewModel.State == ConfirmPhoneViewModel.VisualState.Default) }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    private void OnPhoneChanged(bool maskFilled, string extractedValue, string formattedValue)
    {
        ViewModel.PhoneText = extractedValue;
        // maskFilled is true only once every slot of the mask is typed, so a partial number keeps
        // sign-in by phone off.
        ViewModel.CanLoginByPhone = maskFilled;
    }

    private void OpenPrivacyPolicy(InfoPageViewModel.Parameter parameter)
    {
        // The sheet uses the activity's fragment manager, not the parent's, so it opens over the
        // whole sign-in container.
        var fragmentManager = RequireActivity().SupportFragmentManager;
        var bottomSheet = fragmentManager.FragmentFactory.Instantiate<BottomSheetInfoPageFragmentContainer>();
        bottomSheet.Arguments = parameter.ToNavBundle();
        bottomSheet.Show(fragmentManager, null);
    }

    private void OpenPinScreen(VerifyPinViewModel.Parameter parameter)
    {
        // The code screen replaces this one, and Back returns here.
        ParentFragmentManager
            .BeginTransaction()
            .Replace<VerifyPinFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();
    }
}
