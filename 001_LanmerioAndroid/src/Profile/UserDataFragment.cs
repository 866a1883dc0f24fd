/*
 * Shows and edits the user's profile: name, birth date, gender, phone, email, subscription
 * switches, plus logout and delete actions. OnCreate subscribes once to the view model's
 * navigation and save commands. OnViewCreated looks up the views, sets their texts, filters and
 * input types, and installs the phone mask. It then wires plain handlers through
 * CreateDisposableDelegateBindings and links view and view model values in an EBinding; all of
 * these are disposed with the view lifecycle. On Android 6.0 and later, a layout listener tracks
 * system window insets so the bottom navigation can be hidden while the keyboard is open, and
 * OnDestroyView shows it again.
 */
using Lanmerio.Android.Common.UiExtensions;
using System;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Lanmerio.Android.Base;
using Lanmerio.Android.Extensions;
using Lanmerio.Android.InfoPages;
using Lanmerio.Common.Common;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Profile;
using System.Reactive;
using System.Runtime.Versioning;
using Android.App;
using AndroidX.Lifecycle;
using EBind;
using VisibilitySwitch;
using Fragment = AndroidX.Fragment.App.Fragment;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Button;
using Google.Android.Material.TextField;
using AsyncAwaitBestPractices;

namespace Lanmerio.Android.Profile;

internal sealed class UserDataFragment : BaseToolbarFragment<UserDataViewModel>, DatePickerDialog.IOnDateSetListener
{
    private TextInputEditText _firstNameInput;
    private TextInputEditText _lastNameInput;

    private TextInputEditText _phoneInput;

    private TextInputEditText _emailInput;

    private MaterialButton _saveChangesButton;
    private FrameLayout _saveChangesButtonContainer;

    private BottomNavigationView _bottomNavigationView;

    /// <summary>
    /// Last seen sum of the top and bottom system window insets, used to tell keyboard opening from
    /// closing. The value -1 means no baseline has been taken yet because the insets were
    /// unavailable.
    /// </summary>
    private int _previousSystemWindowYInsetSum = 0;

    private TextInputLayout _emailInputLayout;

    private TextView _emailTextfieldErrorMessage;

    private ImageButton _emailWarningImage;

    private ImageButton _emailClearButton;

    private Switch _subSwitchEReceipt;

    private Switch _subSwitchPolls;

    private TextInputEditText _dateOfBirthInput;

    private AppCompatCheckBox _femaleRadioButton;

    private AppCompatCheckBox _maleRadioButton;

    private ImageButton _firstNameClearButton;

    private ImageButton _lastNameClearButton;

    /// <summary>
    /// Layout inflated for this screen by the base fragment.
    /// </summary>
    protected override int LayoutId => Resource.Layout.fragment_profile_user_data;

    protected override bool HasNavigationButton()
    {
        return true;
    }

    public UserDataFragment(Func<Fragment, UserDataViewModel> newViewModel)
        : base(newViewModel)
    {
    }

    protected override bool NeedToAdjustScreenToKeyboardMoves => true;

    /// <summary>
    /// Runs once per fragment instance, unlike OnViewCreated, which runs again each time the view
    /// is recreated. Subscribing here therefore avoids stacking a new command subscription on every
    /// view recreation.
    /// </summary>
    public override void OnCreate(Bundle savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        ViewModel.OnNavigateToInfoPageCommand.SafeSubscribe(OnNavigateToInfoPage, this);
        ViewModel.OnChangesSavedCommand.SafeSubscribe(OnChangesSaved, this);
    }

    public override void OnViewCreated(View view, Bundle savedInstanceState)
    {
        base.OnViewCreated(view, savedInstanceState);

        // Mode selection
        VisibilitySwitch<VisualState> visibilitySwitch = new VisibilitySwitch<VisualState>(VisualState.Loading)
        {
            { VisualState.Content, view.FindViewById(Resource.Id.data_content) },
            { VisualState.Error, view.FindViewById(Resource.Id.userdata_error_panel) },
        };

        var personalDataHeaderView = view.FindViewById<TextView>(Resource.Id.personal_data_header);
        var contactDataHeaderView = view.FindViewById<TextView>(Resource.Id.contact_data_header);
        var genderDataHeaderView = view.FindViewById<TextView>(Resource.Id.gender_data_header);

        // First name
        var firstNameTextfieldLayout = view.FindViewById<View>(Resource.Id.first_name_field);
        // Each text field is an included layout that reuses the same inner ids. Lookups must
        // therefore go through the field's own container, not the root view.
        var firstNameInputLayout = firstNameTextfieldLayout.FindViewById<TextInputLayout>(Resource.Id.default_textinputlayout);
        _firstNameClearButton = firstNameTextfieldLayout.FindViewById<ImageButton>(Resource.Id.clear_button);
        _firstNameInput = firstNameTextfieldLayout.FindViewById<TextInputEditText>(Resource.Id.default_textinputedittext);
        _firstNameInput.InputType = InputTypes.TextFlagCapWords | InputTypes.TextVariationPersonName;

        // Last name
        var lastNameTextfieldLayout = view.FindViewById<View>(Resource.Id.last_name_field);
        var lastNameInputLayout = lastNameTextfieldLayout.FindViewById<TextInputLayout>(Resource.Id.default_textinputlayout);
        _lastNameClearButton = lastNameTextfieldLayout.FindViewById<ImageButton>(Resource.Id.clear_button);
        _lastNameInput = lastNameTextfieldLayout.FindViewById<TextInputEditText>(Resource.Id.default_textinputedittext);
        _lastNameInput.InputType = InputTypes.TextFlagCapWords | InputTypes.TextVariationPersonName;

        // Date of birth
        var dateOfBirthTextfieldLayout = view.FindViewById<View>(Resource.Id.date_of_birth_field);
        // Birth date and phone are shown dimmed and disabled, so these values are displayed here
        // rather than typed by the user.
        dateOfBirthTextfieldLayout.Alpha = 0.5f;
        var dateOfBirthInputLayout = dateOfBirthTextfieldLayout.FindViewById<TextInputLayout>(Resource.Id.default_textinputlayout);
        _dateOfBirthInput = dateOfBirthTextfieldLayout.FindViewById<TextInputEditText>(Resource.Id.default_textinputedittext);
        _dateOfBirthInput.InputType = InputTypes.DatetimeVariationDate;
        _dateOfBirthInput.Enabled = false;

        // Gender
        _femaleRadioButton = view.FindViewById<AppCompatCheckBox>(Resource.Id.female_button);
        _maleRadioButton = view.FindViewById<AppCompatCheckBox>(Resource.Id.male_button);

        // Phone
        var phoneTextfieldLayout = view.FindViewById<View>(Resource.Id.phone_field);
        // The dimmed phone field is switched off both here and again before the mask is installed.
        phoneTextfieldLayout.Alpha = 0.5f;
        var phoneInputLayout = phoneTextfieldLayout.FindViewById<TextInputLayout>(Resource.Id.default_textinputlayout);
        _phoneInput = phoneTextfieldLayout.FindViewById<TextInputEditText>(Resource.Id.default_textinputedittext);
        _phoneInput.InputType = InputTypes.ClassPhone;
        _phoneInput.Enabled = false;

        // Subscription
        var eReceiptSubTitle = view.FindViewById<TextView>(Resource.Id.switch_title_ereceipt);
        _subSwitchEReceipt = view.FindViewById<Switch>(Resource.Id.sub_state_ereceipt);
        var subLayoutPolls = view.FindViewById<ConstraintLayout>(Resource.Id.sub_item_polls);
        var pollsSubTitle = view.FindViewById<TextView>(Resource.Id.switch_title_polls);
        _subSwitchPolls = view.FindViewById<Switch>(Resource.Id.sub_state_polls);

        // Email
        var emailTextfieldLayout = View.FindViewById<View>(Resource.Id.email_field);
        _emailClearButton = emailTextfieldLayout.FindViewById<ImageButton>(Resource.Id.clear_button);
        _emailWarningImage = emailTextfieldLayout.FindViewById<ImageButton>(Resource.Id.warning_textinput_image);
        _emailTextfieldErrorMessage = emailTextfieldLayout.FindViewById<TextView>(Resource.Id.email_textinput_warning_message);
        _emailInputLayout = emailTextfieldLayout.FindViewById<TextInputLayout>(Resource.Id.default_textinputlayout);
        _emailInput = emailTextfieldLayout.FindViewById<TextInputEditText>(Resource.Id.default_textinputedittext);

        // Buttons
        _saveChangesButton = view.FindViewById<MaterialButton>(Resource.Id.save_changes_button);
        _saveChangesButtonContainer = view.FindViewById<FrameLayout>(Resource.Id.save_changes_button_container);
        _bottomNavigationView = Activity!.FindViewById<BottomNavigationView>(Resource.Id.tabbar_view);
        var log_out_button = view.FindViewById<Button>(Resource.Id.log_out_button);
        var log_out_all_button = view.FindViewById<Button>(Resource.Id.log_out_all_button);
        var delete_profile_button = view.FindViewById(Resource.Id.delete_profile_button);
        var log_delete_profile_button = view.FindViewById<TextView>(Resource.Id.log_delete_profile_button);
        var card_subscription = view.FindViewById<ConstraintLayout>(Resource.Id.card_subscription);

        log_out_button.Text = ViewModel.LogoutButtonText;
        log_out_all_button.Text = ViewModel.LogoutFromAnotherButtonText;
        log_delete_profile_button.Text = ViewModel.DeleteProfileButtonText;

        //Info
        var userDataAgreementText = view.FindViewById<TextView>(Resource.Id.agreement_text);

        //Title
        ToolbarTitle = ViewModel.ScreenTitle;
        personalDataHeaderView.Text = ViewModel.PersonalDataHeader;
        contactDataHeaderView.Text = ViewModel.ContactDataHeader;
        genderDataHeaderView.Text = ViewModel.GenderDataHeader;

        //Inputs
        firstNameInputLayout.Hint = ViewModel.FirstNamePlaceholder;
        lastNameInputLayout.Hint = ViewModel.LastNamePlaceholder;
        dateOfBirthInputLayout.Hint = ViewModel.BirthDatePlaceholder;
        _maleRadioButton.Text = ViewModel.MaleGender;
        _femaleRadioButton.Text = ViewModel.FemaleGender;
        phoneInputLayout.Hint = ViewModel.PhonePlaceholder;

        // The same filter array is shared by both name fields and caps each of them at 30
        // characters. Typed or pasted text beyond that is cut.
        IInputFilter[] filters = { new InputFilterLengthFilter(30) };
        _firstNameInput.SetFilters(filters);
        _lastNameInput.SetFilters(filters);

        //Switch
        eReceiptSubTitle.Text = ViewModel.EReceiptSubscriptionTitle;
        pollsSubTitle.Text = ViewModel.PollsSubscriptionTitle;

        //Email
        _emailInput.InputType = InputTypes.TextVariationEmailAddress;

        // Info
        userDataAgreementText.Text = ViewModel.PersonalDataAgreementText;
        // The link colour is resolved from resources at runtime so that the linked part of the
        // agreement text stands out from the plain text around it.
        Color userDataAgreementHyperlink = new(ContextCompat.GetColor(Context, Resource.Color.colorLinkText));
        userDataAgreementText.AddLinkedText(ViewModel.PersonalDataAgreementLinkedText, userDataAgreementHyperlink, true);

        // Input listeners
        _phoneInput.Enabled = false;

        // The mask listener reports three values on every change: whether the mask is complete,
        // the raw digits, and the text as shown. All three go to OnPhoneChanged.
        InputMask.MaskedTextChangedListener.Companion
            .InstallOn(_phoneInput, ViewModel.PhoneMask, new InputMask.ValueListener(
                (bool maskFilled, string extractedValue, string formattedValue) => OnPhoneChanged(maskFilled, extractedValue, formattedValue)
                ));

        // Hidden until the binding below applies ViewModel.IsSaveButtonVisible.
        _saveChangesButtonContainer.SetVisibility(false);
        _saveChangesButton.Text = ViewModel.SaveButtonText;

        // Must come after all the fields above are assigned, because the handlers it attaches read
        // them.
        CreateDisposableDelegateBindings();

        // The icon only gets its drawable here. Its visibility is set by ShowEmailConfirmationNote
        // from the binding, and both the binding's clear-button rule and the email focus handler
        // treat a visible warning icon as a reason to keep the email clear button hidden.
        _emailWarningImage.SetImageResource(Resource.Drawable.ic_email_warning);

        /* Data binding start*/
        new EBinding
        {
            () => visibilitySwitch.SwitchState(ViewModel.State),
            () => _firstNameInput.Text == ViewModel.FirstName,
            () => _lastNameInput.Text == ViewModel.LastName,
            () => _dateOfBirthInput.Text == ViewModel.DateOfBirthText,
            () => _maleRadioButton.Checked == ViewModel.IsMaleGender,
            () => _femaleRadioButton.Checked == ViewModel.IsFemaleGender,
            () => _phoneInput.Text == ViewModel.PhoneNumber,
            () => _subSwitchEReceipt.Checked == ViewModel.EReceiptSubscriptionEnabled,
            () => subLayoutPolls.Visibility == ViewModel.HasPollsSubscription.ToVisibility(),
            () => _subSwitchPolls.Checked == ViewModel.PollsSubscriptionEnabled,
            () => _emailInputLayout.Hint == ViewModel.EmailPlaceholder,
            () => ShowEmailConfirmationNote(ViewModel.IsEmailConfirmationNoteVisible),
            { _emailClearButton, nameof(_emailClearButton.Click), () => { _emailInput.Text = string.Empty; } },
            () => SetEmail(ViewModel.Email),
            () => _emailClearButton.Visibility == (_emailWarningImage.Visibility == ViewStates.Gone && !string.IsNullOrEmpty(_emailInput.Text) && _emailInput.IsFocused).ToVisibility(),
            () => _saveChangesButtonContainer.Visibility == Converter.BoolToVisible(ViewModel.IsSaveButtonVisible),
            { _saveChangesButton, nameof(_saveChangesButton.Click), () => ViewModel.SaveChanges() },
            { log_out_button, nameof(log_out_button.Click), () => ViewModel.OnLogoutClick() },
            { log_out_all_button, nameof(log_out_all_button.Click), () => ViewModel.OnLogoutFromAllClick() },
            { delete_profile_button, nameof(delete_profile_button.Click), () => ViewModel.OnDeleteClick() },
            { card_subscription, nameof(card_subscription.Click), () => NavigateTo<SubscriptionsFragment>(true) },
            { _dateOfBirthInput, nameof(_dateOfBirthInput.Click), () => ViewModel.TapOnDate() },
            () => _firstNameClearButton.Visibility == (!string.IsNullOrEmpty(_firstNameInput.Text) && _firstNameInput.IsFocused).ToVisibility(),
            () => _lastNameClearButton.Visibility == (!string.IsNullOrEmpty(_lastNameInput.Text) && _lastNameInput.IsFocused).ToVisibility(),
            { _firstNameClearButton, nameof(_firstNameClearButton.Click), () => { _firstNameInput.Text = string.Empty; } },
            { _lastNameClearButton, nameof(_lastNameClearButton.Click), () => { _lastNameInput.Text = string.Empty; } },
            () => _emailInput.Text == ViewModel.NewEmail,
            EqualityFlag.OnNotify,
            () => _saveChangesButton.Enabled == ViewModel.IsSaveButtonEnabled,
        }
        .AutoDisposeOnDestroy(ViewLifecycleOwner);
        /* Data binding end*/

        _firstNameInput.OnClick(ViewModel.TapOnFirstName)
            .AutoDisposeAll(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        // Name taps are forwarded to the view model. Like the other subscriptions, they are
        // released when the view lifecycle reaches OnDestroy.
        _lastNameInput.OnClick(ViewModel.TapOnLastName)
            .AutoDisposeAll(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);
    }

    /// <summary>
    /// Attaches the event handlers that live outside the EBinding. Each handler is wrapped in a
    /// DisposableDelegate that carries its own unsubscribe lambda and is tied to
    /// ViewLifecycleOwner. When the view is destroyed, every handler is detached from its old view
    /// objects before a recreated view gets new ones.
    /// </summary>
    private void CreateDisposableDelegateBindings()
    {
        _dateOfBirthInput.Click += new DisposableDelegate<EventHandler>(
                OnDateOfBirthClicked,
                h => _dateOfBirthInput.Click -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // The two checkboxes act as a pair of radio buttons. The checkbox has already toggled
        // itself when Click fires, so forcing Checked to true here means tapping the selected one
        // again leaves it selected rather than clearing it.
        _femaleRadioButton.Click += new DisposableDelegate<EventHandler>(
                (object sender, EventArgs args) =>
                {
                    _femaleRadioButton.Checked = true;
                    _maleRadioButton.Checked = false;
                    ViewModel.OnFemaleTap();
                },
                h => _femaleRadioButton.Click -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        _maleRadioButton.Click += new DisposableDelegate<EventHandler>(
                (object sender, EventArgs args) =>
                {
                    _maleRadioButton.Checked = true;
                    _femaleRadioButton.Checked = false;
                    ViewModel.OnMaleTap();
                },
                h => _maleRadioButton.Click -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Clears the masked phone text when the field gains focus, but only while it is enabled.
        _phoneInput.FocusChange += new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>(
                OnPhoneInputFocusChanged,
                h => _phoneInput.FocusChange -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Click fires after the switch has flipped, so Checked here is already the new state the
        // user chose. For example, a tap on an off switch sends true.
        _subSwitchEReceipt.Click += new DisposableDelegate<EventHandler>(
                (object sender, EventArgs args) => ViewModel.EReceiptCommand.Trigger(_subSwitchEReceipt.Checked),
                h => _subSwitchEReceipt.Click -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        _subSwitchPolls.Click += new DisposableDelegate<EventHandler>(
                (object sender, EventArgs args) => ViewModel.PollsCommand.Trigger(_subSwitchPolls.Checked),
                h => _subSwitchPolls.Click -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // Recomputes the clear button with the same rule as the binding: shown only when the field
        // has text and holds focus. Moving focus away hides it at once.
        _firstNameInput.FocusChange += new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>(
                (object x, View.FocusChangeEventArgs y) =>
                {
                    _firstNameClearButton.Visibility = (!string.IsNullOrEmpty(_firstNameInput.Text) && _firstNameInput.IsFocused).ToVisibility();
                },
                h => _firstNameInput.FocusChange -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        _lastNameInput.FocusChange += new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>(
                (object x, View.FocusChangeEventArgs y) =>
                {
                    _lastNameClearButton.Visibility = (!string.IsNullOrEmpty(_lastNameInput.Text) && _lastNameInput.IsFocused).ToVisibility();
                },
                h => _lastNameInput.FocusChange -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        // While the email warning icon is visible, focus changes leave the clear button alone, so
        // the two are never shown together from this path.
        _emailInput.FocusChange += new DisposableDelegate<EventHandler<View.FocusChangeEventArgs>>(
                (object x, View.FocusChangeEventArgs y) =>
                {
                    if (_emailWarningImage.Visibility == ViewStates.Gone)
                    {
                        _emailClearButton.Visibility = (!string.IsNullOrEmpty(_emailInput.Text) && _emailInput.IsFocused).ToVisibility();
                    }
                },
                h => _emailInput.FocusChange -= h)
            .AutoDisposeOnDestroy(ViewLifecycleOwner);

        _emailInput.OnClick(ViewModel.TapOnEmail)
            .AutoDisposeAll(ViewLifecycleOwner, Lifecycle.Event.OnDestroy);

        // OperatingSystem.IsAndroidVersionAtLeast also lets the platform analyzer accept the call
        // to the method marked android23.0 inside this block.
        if (OperatingSystem.IsAndroidVersionAtLeast(23)) // Not less then Android 6.0
        {
            // The baseline must be taken before the layout listener is attached, otherwise the
            // first comparison starts from zero and any inset would count as a keyboard opening.
            // RootWindowInsets needs API 23, which is why this block and the toggle method are
            // guarded by the version check.
            // Before the view is attached the insets are not available yet; the baseline is then
            // taken on the first layout pass instead.
            var rootInsets = View!.RootWindowInsets;
            // A null RootWindowInsets stores the -1 sentinel, which tells
            // ToggleBottomNavViewVisibilityIfNeeded to take the baseline on its first run instead
            // of comparing.
            _previousSystemWindowYInsetSum = rootInsets is null ? -1 : rootInsets.SystemWindowInsetTop + rootInsets.SystemWindowInsetBottom;
            // The global layout event fires on every layout pass. Each pass starts the async
            // toggle without awaiting it, and SafeFireAndForget keeps an exception from escaping
            // into the event.
            View.ViewTreeObserver!.GlobalLayout += new DisposableDelegate<EventHandler>(
                    (object? sender, EventArgs args) => ToggleBottomNavViewVisibilityIfNeeded().SafeFireAndForget(),
                    h => View!.ViewTreeObserver!.GlobalLayout -= h)
                .AutoDisposeOnDestroy(ViewLifecycleOwner);
        }
    }

    /// <summary>
    /// This fragment may have hidden the activity-wide bottom navigation while the keyboard was
    /// open. Restoring it here keeps it from staying hidden on the next screen.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        _bottomNavigationView.Visibility = ViewStates.Visible;
    }

    /// <summary>
    /// DatePickerDialog reports months from 0, while DateTime counts from 1. For example, year
    /// 1990, month 4, day 17 becomes 17 May 1990.
    /// </summary>
    public void OnDateSet(DatePicker? view, int year, int month, int dayOfMonth)
    {
        ViewModel.DateOfBirth = new DateTime(year, month + 1, dayOfMonth);
    }

    /// <summary>
    /// Called from the binding whenever ViewModel.Email changes, and writes that value into the
    /// email field.
    /// </summary>
    private void SetEmail(string email)
    {
        _emailInput.Text = email;
    }

    /// <summary>
    /// Switches the whole email warning state at once. When the note is visible, the message is
    /// shown, the hint turns to the validation error colour and the warning icon appears. When it
    /// is not, all three revert. The clear button is hidden in both cases; focus or the binding can
    /// show it again later.
    /// </summary>
    private void ShowEmailConfirmationNote(bool isEmailConfirmationNoteVisible)
    {
        _emailTextfieldErrorMessage.Visibility = isEmailConfirmationNoteVisible.ToVisibility();
        _emailTextfieldErrorMessage.Text = ViewModel.EmailConfirmationText;

        _emailInputLayout.DefaultHintTextColor = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(
            Context!,
            isEmailConfirmationNoteVisible
            ? Resource.Color.validationErrorTextColor
            : Resource.Color.textfieldHintTextColor)));

        _emailWarningImage.Visibility = isEmailConfirmationNoteVisible.ToVisibility();
        _emailClearButton.Visibility = ViewStates.Gone;
    }

    /// <summary>
    /// The raw digits are stored first, then the formatted text together with the mask-completion
    /// flag.
    /// </summary>
    private void OnPhoneChanged(bool maskFilled, string extractedValue, string formattedValue)
    {
        ViewModel.SetPhoneNumber(extractedValue);
        ViewModel.EnterFormattedPhone(formattedValue, maskFilled);
    }

    private void OnPhoneInputFocusChanged(object? sender, View.FocusChangeEventArgs e)
    {
        // Cleaning the telephone number mask after clicking
        if (e.HasFocus && _phoneInput.Enabled)
        {
            _phoneInput.Text = string.Empty;
        }
    }

    /// <summary>
    /// Hides this fragment instead of replacing it, so its view and state stay alive. Because the
    /// transaction goes on the back stack, Back removes the info page and shows this fragment
    /// again.
    /// </summary>
    private void OnNavigateToInfoPage(InfoPageViewModel.Parameter parameter)
    {
        ParentFragmentManager
            .BeginTransaction()
                .Hide(this)
                .Add<InfoPageFragment>(this, parameter.ToNavBundle(), 123)
                .AddToBackStack(null)
                .Commit();
    }

    /// <summary>
    /// Decides from the change in the top and bottom inset sum whether the keyboard opened or
    /// closed. For example, with a baseline of 100, an opening keyboard that raises the sum to 900
    /// hides the navigation and stores 900. Closing it drops the sum back to 100, which shows the
    /// navigation again and stores 100. A change in the same direction as the current visibility
    /// leaves both the navigation and the baseline untouched.
    /// </summary>
    [SupportedOSPlatform("android23.0")]
    private async Task ToggleBottomNavViewVisibilityIfNeeded()
    {
        // The layout event can still arrive after the view is gone.
        if (View is null)
            return;

        var currentSystemWindowYInsetSum = View!.RootWindowInsets!.SystemWindowInsetTop + View.RootWindowInsets.SystemWindowInsetBottom;

        // The sentinel from the setup step means no baseline exists yet. This pass only records
        // the current sum and makes no visibility change.
        if (_previousSystemWindowYInsetSum < 0)
        {
            _previousSystemWindowYInsetSum = currentSystemWindowYInsetSum;
            return;
        }

        // Checking the current visibility stops repeated layout passes from hiding or showing the
        // navigation more than once for the same keyboard movement.
        var isBottomNavVisible = _bottomNavigationView.Visibility == ViewStates.Visible;

        // Hiding bottom nav view
        if (currentSystemWindowYInsetSum > _previousSystemWindowYInsetSum && isBottomNavVisible)
        {
            _bottomNavigationView.Visibility = ViewStates.Gone;

            _previousSystemWindowYInsetSum = currentSystemWindowYInsetSum;
        }
        // Showing bottom nav view
        else if (currentSystemWindowYInsetSum < _previousSystemWindowYInsetSum && !isBottomNavVisible)
        {
            // Delay to synchronize animations because hiding the keyboard feels better
            // when the bottom navigation view appears from the bottom.
            await Task.Delay(10);
            _bottomNavigationView.Visibility = ViewStates.Visible;

            _previousSystemWindowYInsetSum = currentSystemWindowYInsetSum;
        }
    }

    /// <summary>
    /// Opens a date picker with this fragment as the listener, so the chosen date comes back
    /// through OnDateSet. With no birth date set, the picker starts at the latest allowed date.
    /// </summary>
    private void OnDateOfBirthClicked(object sender, EventArgs e)
    {
        var maxTime = ViewModel.MaxDateOfBirth;
        // DatePicker.MaxDate expects milliseconds since the Unix epoch, so the limit is converted
        // before it is applied below.
        var maxTimeLong = ViewModel.MaxDateOfBirth.ToMillisecondsSinceUnixEpoch();

        var date = ViewModel.DateOfBirth ?? maxTime;

        // The month is shifted down by one because the dialog counts months from 0. A stored May
        // (5) opens as 4.
        var datePicker = new DatePickerDialog(
            Activity!,
            this,
            date.Year,
            date.Month - 1,
            date.Day);

        datePicker.DatePicker.MaxDate = maxTimeLong;
        datePicker.Show();
    }

    /// <summary>
    /// Runs when the view model reports a successful save and closes the soft keyboard left open
    /// from editing.
    /// </summary>
    private void OnChangesSaved(Unit _)
    {
        Activity!.HideKeyboard();
    }
}
