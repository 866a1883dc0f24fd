/*
 * Runs the registration form. Each field is bound to a view model property, and each field's error
 * is shown while its validity flag is false. The card number and CVC fields appear only when card
 * info is needed and the plastic-card box is ticked. Results from the date of birth screen and the
 * card scanner return through the two OnResult overloads, and each overload checks its request
 * code before it touches the view model. The view model's commands handle every move away from
 * this screen. Info pages, date selection, login and the card scanner can be returned from.
 * Restarting sign-in and the extra-safety prompt replace this screen without adding a back-stack
 * entry.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lanmerio.Android.Authorization.Login;
using Lanmerio.Android.Base;
using Lanmerio.Android.Common.UiUtils;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.LoyaltyProgram;
using Lanmerio.Android.SafeEntrance;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.Profile.DateOfBirthSelection;
using EBind;
using Google.Android.Material.TextField;

namespace Lanmerio.Android.Authorization;

/// <summary>
/// The registration form: name, date of birth, gender, e-mail, the plastic card when one is
/// attached, and the agreements.
/// </summary>
internal class SignUpFragment : BaseFragment<SignUpViewModel>, IFragmentResultReceiver<DateTime>, IFragmentResultReceiver<string>
{
    /// <summary>
    /// These codes go out with the date screen and the scanner and are checked again in OnResult.
    /// They let each result reach the right handler.
    /// </summary>
    private const int DateOfBirthRequestCode = 1;
    private const int CardScannerRequestCode = 2;

    protected override int LayoutId => Resource.Layout.fragment_sign_up;

    /// <summary>
    /// The view model is built from the navigation parameter read from this fragment's arguments.
    /// </summary>
    public SignUpFragment(Func<SignUpViewModel.Parameter, SignUpViewModel> newViewModel)
        : base(fragment => newViewModel(fragment.RequireNavParam<SignUpViewModel.Parameter>())) { }

    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);
        ViewModel.OpenInfoPageCommand.SafeSubscribe(OpenInfoPage, this);
        ViewModel.OnDateOfBirthChangeCommand.SafeSubscribe(OpenDateOfBirthSelection, this);
        ViewModel.OnLoginByEmailCommand.SafeSubscribe(OpenLogin, this);
        // RestartAuth and OpenAskForExtraSafe replace this fragment without a back-stack entry,
        // unlike the other targets.
        ViewModel.RestartAuthCommand.SafeSubscribe(RestartAuth, this);
        ViewModel.NavigateToAskForExtraSafeCommand.SafeSubscribe(OpenAskForExtraSafe, this);
        ViewModel.OpenCardScannerCommand.SafeSubscribe(OpenCardScanner, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // With a parent that is not an ISignupFragmentContainer, the title and close text are left
        // unchanged and nothing needs resetting.
        if (ParentFragment is ISignupFragmentContainer parent)
        {
            parent.Title = ViewModel.Title;
            parent.CloseButtonText = ViewModel.CloseString;
            Disposable.Create(parent, p => p.CloseButtonText = null).AutoDisposeOnDestroy(ViewLifecycleOwner);
        }

        var firstNameLayout = view.FindViewById<TextInputLayout>(Resource.Id.sign_up_first_name_layout);
        var firstName = view.FindViewById<TextInputEditText>(Resource.Id.sign_up_first_name);
        var lastNameLayout = view.FindViewById<TextInputLayout>(Resource.Id.sign_up_last_name_layout);
        var lastName = view.FindViewById<TextInputEditText>(Resource.Id.sign_up_last_name);
        var dateOfBirthLayout = view.FindViewById<TextInputLayout>(Resource.Id.sign_up_date_of_birth_layout);
        var dateOfBirth = view.FindViewById<TextInputEditText>(Resource.Id.sign_up_date_of_birth);
        var genderTitle = view.FindViewById<TextView>(Resource.Id.sign_up_gender_title);
        var male = view.FindViewById<RadioButton>(Resource.Id.sign_up_gender_male);
        var female = view.FindViewById<RadioButton>(Resource.Id.sign_up_gender_female);
        var emailLayout = view.FindViewById<TextInputLayout>(Resource.Id.sign_up_email_layout);
        var email = view.FindViewById<TextInputEditText>(Resource.Id.sign_up_email);
        var plasticCardCheck = view.FindViewById<CheckBox>(Resource.Id.sign_up_plastic_card_check);
        var cardNumberLayout = view.FindViewById<TextInputLayout>(Resource.Id.sign_up_card_number_layout);
        var cardNumber = view.FindViewById<TextInputEditText>(Resource.Id.sign_up_card_number);
        var cardCvcLayout = view.FindViewById<TextInputLayout>(Resource.Id.sign_up_card_cvc_layout);
        var cardCvc = view.FindViewById<TextInputEditText>(Resource.Id.sign_up_card_cvc);
        var suggestionsCheck = view.FindViewById<CheckBox>(Resource.Id.sign_up_suggestions_check);
        var loyaltyCheck = view.FindViewById<CheckBox>(Resource.Id.sign_up_loyalty_check);
        var personalDataCheck = view.FindViewById<CheckBox>(Resource.Id.sign_up_personal_data_check);
        var legalText = view.FindViewById<TextView>(Resource.Id.sign_up_legal_text);
        var signUpButton = view.FindViewById<Button>(Resource.Id.sign_up_button);

        firstNameLayout.Hint = ViewModel.FirstNamePlaceholder;
        lastNameLayout.Hint = ViewModel.LastNamePlaceholder;
        dateOfBirthLayout.Hint = ViewModel.DateOfBirthPlaceholder;
        dateOfBirthLayout.HelperText = ViewModel.DateOfBirthHelperText;
        // Without focus the field cannot be typed into, so a tap reaches TapOnDate and the date is
        // picked on a separate screen.
        dateOfBirth.Focusable = false;
        genderTitle.Text = ViewModel.GenderTitle;
        male.Text = ViewModel.MaleGenderTitle;
        female.Text = ViewModel.FemaleGenderTitle;
        emailLayout.Hint = ViewModel.EmailPlaceholder;
        plasticCardCheck.Text = ViewModel.IHavePlasticCardTitle;
        cardNumberLayout.Hint = ViewModel.CardNumberTitle;
        cardCvcLayout.Hint = ViewModel.CardCvcTitle;
        suggestionsCheck.Text = ViewModel.WantToReceiveSuggestionsText;
        loyaltyCheck.AddLinkedText(ViewModel.LoyaltyPolicyString);
        personalDataCheck.AddLinkedText(ViewModel.PersonalDataProcessingPolicyString);
        legalText.AddLinkedText(ViewModel.LegalString);
        signUpButton.Text = ViewModel.SignUpButtonTitle;
        // The card field's end icon asks the view model to open the scanner. The view model
        // answers through OpenCardScannerCommand, and OpenCardScanner then shows the dialog.
        cardNumberLayout.SetEndIconOnClickListener(new ViewOnClickListener(_ => ViewModel.OnOpenCardScanner()));

        // A null Error clears a field's error. For example, IsLoyaltyCardInfoNeeded true with the
        // box unticked hides both card fields, while the checkbox itself stays visible. The card
        // handlers run on every focus change but call the view model only when the field has just
        // lost focus, which marks its input as finished.
        new EBinding
        {
            () => firstName.Text == ViewModel.FirstNameText,
            () => firstNameLayout.Error == (ViewModel.IsFirstNameValid ? null : ViewModel.FirstNameError),
            () => lastName.Text == ViewModel.LastNameText,
            () => lastNameLayout.Error == (ViewModel.IsLastNameValid ? null : ViewModel.LastNameError),
            () => dateOfBirth.Text == ViewModel.DateOfBirthText,
            () => male.Checked == (ViewModel.SelectedGender == Gender.Male),
            () => female.Checked == (ViewModel.SelectedGender == Gender.Female),
            () => email.Text == ViewModel.EmailText,
            () => emailLayout.Error == (ViewModel.IsEmailValid ? null : ViewModel.EmailError),
            () => plasticCardCheck.Visibility == Converter.BoolToVisible(ViewModel.IsLoyaltyCardInfoNeeded),
            () => plasticCardCheck.Checked == ViewModel.IsPlasticCardOwnershipChecked,
            () => cardNumberLayout.Visibility == Converter.BoolToVisible(ViewModel.IsLoyaltyCardInfoNeeded && ViewModel.IsPlasticCardOwnershipChecked),
            () => cardNumber.Text == ViewModel.CardNumberText,
            () => cardNumberLayout.Error == (ViewModel.IsCardNumberValid ? null : ViewModel.CardNumberValidationHint),
            () => cardCvcLayout.Visibility == Converter.BoolToVisible(ViewModel.IsLoyaltyCardInfoNeeded && ViewModel.IsPlasticCardOwnershipChecked),
            () => cardCvc.Text == ViewModel.CardCvcText,
            () => cardCvcLayout.Error == (ViewModel.IsCardCvcValid ? null : ViewModel.CardCvcValidationHint),
            () => suggestionsCheck.Checked == ViewModel.IsWantToReceiveSuggestions,
            () => loyaltyCheck.Checked == ViewModel.IsAgreeWithLoyaltyProgram,
            () => personalDataCheck.Checked == ViewModel.IsPersonalDataProcessingPolicy,
            () => signUpButton.Enabled == ViewModel.IsSignUpButtonEnabled,
            { dateOfBirth, nameof(View.Click), ViewModel.TapOnDate },
            { male, nameof(View.Click), () => ViewModel.SelectedGender = Gender.Male },
            { female, nameof(View.Click), () => ViewModel.SelectedGender = Gender.Female },
            { cardNumber, nameof(View.FocusChange), () => { if (!cardNumber.HasFocus) ViewModel.OnFinishCardNumberInput(); } },
            { cardCvc, nameof(View.FocusChange), () => { if (!cardCvc.HasFocus) ViewModel.OnFinishCardCvcInput(); } },
            // Moving focus to the root takes it off the card fields, so a card typed last counts as finished.
            { signUpButton, nameof(View.Click), () => { view.RequestFocus(); ViewModel.SignUp(); } }
        }.AutoDisposeOnDestroy(ViewLifecycleOwner);
    }

    /// <summary>
    /// The date of birth screen answers MinValue when nothing was chosen.
    /// </summary>
    public void OnResult(int requestCode, DateTime value)
    {
        // With MinValue, the view model is not called, so a cancelled selection keeps any date
        // already chosen.
        if (requestCode == DateOfBirthRequestCode && value != DateTime.MinValue)
            ViewModel.OnDateOfBirthSelected(value);
    }

    /// <summary>
    /// The scanner answers an empty text when it is closed without a card.
    /// </summary>
    public void OnResult(int requestCode, string value)
    {
        // A null or empty value is ignored, so a number typed by hand survives a scanner closed
        // without a result.
        if (requestCode == CardScannerRequestCode && !string.IsNullOrEmpty(value))
            ViewModel.CardNumberText = value;
    }

    private void OpenCardScanner(Unit unit)
    {
        // The scanner is given this fragment as its target with CardScannerRequestCode, the code
        // that OnResult(string) expects.
        var scanner = ParentFragmentManager.FragmentFactory.Instantiate<CardScannerDialogFragment>();
        scanner.SetTargetFragment(this, CardScannerRequestCode);
        scanner.Show(ParentFragmentManager, null);
    }

    private void OpenInfoPage(InfoPageViewModel.Parameter parameter)
    {
        // Info pages open on the activity's fragment manager, so the sheet covers the whole screen
        // and not just the parent container.
        var fragmentManager = RequireActivity().SupportFragmentManager;
        var bottomSheet = fragmentManager.FragmentFactory.Instantiate<BottomSheetInfoPageFragmentContainer>();
        bottomSheet.Arguments = parameter.ToNavBundle();
        bottomSheet.Show(fragmentManager, null);
    }

    /// <summary>
    /// DateOfBirthRequestCode goes with the replacement, so the selected date comes back to
    /// OnResult(DateTime).
    /// </summary>
    private void OpenDateOfBirthSelection(DateOfBirthSelectionViewModel.Parameter parameter) =>
        ParentFragmentManager
            .BeginTransaction()
            .Replace<DateOfBirthSelectionFragment>(this, parameter.ToNavBundle(), DateOfBirthRequestCode)
            .AddToBackStack(null)
            .Commit();

    /// <summary>
    /// The login screen replaces this form, and Back returns to it.
    /// </summary>
    private void OpenLogin(LoginViewModel.Parameter parameter) =>
        ParentFragmentManager
            .BeginTransaction()
            .Replace<LoginFragment>(this, parameter.ToNavBundle())
            .AddToBackStack(null)
            .Commit();

    /// <summary>
    /// This replacement is not added to the back stack, so Back does not return to this form from
    /// the restarted flow.
    /// </summary>
    private void RestartAuth(AuthOrRegisterViewModel.Parameter parameter) =>
        ParentFragmentManager
            .BeginTransaction()
            .Replace<AuthOrRegisterFragment>(this, parameter.ToNavBundle())
            .Commit();

    /// <summary>
    /// This replacement is also not added to the back stack, so the form cannot be reached again
    /// with Back.
    /// </summary>
    private void OpenAskForExtraSafe(Unit unit) =>
        ParentFragmentManager
            .BeginTransaction()
            .Replace<AskForExtraSafeFragment>(this)
            .Commit();
}
