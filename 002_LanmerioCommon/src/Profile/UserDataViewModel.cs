/*
 * Backs the signed-in user's profile screen, where the user edits name, birth date, gender and
 * email, switches e-receipt and polls subscriptions, logs out or deletes the account. The bound
 * fields are seeded from the shared profile held by _userContext, and the *Initial fields together
 * with that profile form the baseline that IsProfileChanged compares against to show and enable
 * Save. OnResumed fetches the profile and the subscription types in parallel and then reseeds the
 * form. Button taps are pushed into subjects whose async handlers are wired with
 * PerformDebouncingTask in the constructor and tied to CloseDisposable. Saving writes the edits
 * into the shared profile object first and puts the old values back if the update request fails.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.DynamicFeedback.Services;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.Networking;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Authorization;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.Profile.DateOfBirthSelection;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Profile;

[RequiresAuthorization]
public sealed class UserDataViewModel : ScreenViewModel
{
  private readonly IUserContext _userContext;
  private readonly LogoutInteractor _logoutInteractor;
  private readonly ProfileInteractor _profileInteractor;
  private readonly IInfoMessageService _infoMessageService;
  private readonly IDeviceService _deviceService;
  private readonly DynamicFeedbackService _dynamicFeedbackService;

  private readonly IEnvironmentManager _environmentManager;

  private readonly IRestartService _restartService;
  private readonly IUserAccountDeletionService _userAccountDeletionService;
  private readonly SubscriptionsService _subscriptionsService;

  /// <summary>
  /// Navigation subjects are read by the view only through the matching On…Command properties,
  /// which pass each one through Debounce(300).
  /// </summary>
  private readonly Subject<Unit> _onNavigateToFeedback = new();
  private readonly Subject<InfoType> _onNavigateToInfoPage = new();
  /// <summary>
  /// The logout, logout-from-all and delete subjects are fed by the public click methods and
  /// drained by the handlers wired in the constructor, so the view never awaits these operations
  /// itself.
  /// </summary>
  private readonly Subject<Unit> _onLogoutClick = new();
  private readonly Subject<Unit> _onLogoutFromAllClick = new();
  private readonly Subject<Unit> _onDeleteClick = new();
  /// <summary>
  /// Emits only from TapOnDate, and only on iOS.
  /// </summary>
  private readonly Subject<DateOfBirthSelectionViewModel.Parameter> _onDataOfBirthChange = new();
  private readonly Subject<Unit> _onChangesSaved = new();
  /// <summary>
  /// Replaced only after a successful subscription-types fetch in SyncProfile, and passed to the
  /// analytics call after a successful save; it stays empty until a fetch succeeds.
  /// </summary>
  private readonly List<SubscriptionCommunicationModel> _subscriptionCommunicationModels = new();
  /// <summary>
  /// Baselines set in SetProfileInitialValues; IsProfileChanged compares the current first name,
  /// last name and NewEmail against these, while birth date and gender are compared directly
  /// against the shared Profile.
  /// </summary>
  private string _firstNameInitial;
  private string _lastNameInitial;
  private string _emailInitial;
  private string _phoneInitial;
  /// <summary>
  /// Raw flag only; the public getter also requires NewEmail to equal Email, so typing a different
  /// email hides the note without clearing this flag.
  /// </summary>
  private bool _isEmailConfirmationNoteVisible;
  private string _firstName = string.Empty;
  private string _lastName = string.Empty;
  private DateTime? _dateOfBirth;
  private bool _isDateOfBirthEnabled = true;
  private Gender _gender;
  private string _phoneNumber;
  private string _email = string.Empty;
  /// <summary>
  /// NewEmail is the editable email that save and validation use; Email holds the value last seeded
  /// or reset, and the two are set together in those places.
  /// </summary>
  private string _newEmail = string.Empty;
  private LinkedText _peronalDataAgreementLinkedText;
  private bool _newPhoneEntered;
  private bool _eReceiptSubscriptionEnabled;
  private bool _pollsSubscriptionEnabled;
  private bool _hasPollsSubscription;
  /// <summary>
  /// Starts as InProgress; Start, SyncProfile, SaveChanges and each tap handler switch it to
  /// InProgress and back to Default.
  /// </summary>
  private VisualState _state = VisualState.InProgress;
  /// <summary>
  /// Set by SaveProfileChanges to a closure that writes the pre-save field values back into the
  /// shared profile; UpdateProfile invokes it when the request fails.
  /// </summary>
  private Action _restoreProfile;

  /// <summary>
  /// Reads the context's profile on every access and may be null, which is why comparisons below
  /// use ?. on it.
  /// </summary>
  private ProfileModel Profile => _userContext.Profile;

  /// <summary>
  /// Triggered just before the app restart after logout or account deletion.
  /// </summary>
  public UICommand BeforeRestartAppCommand { get; } = new();

  public UICommand<object> EReceiptCommand { get; } = new();
  public UICommand<object> PollsCommand { get; } = new();

  public UserDataViewModel(IUserContext userContext,
                           LogoutInteractor logoutInteractor,
                           ProfileInteractor profileInteractor,
                           IInfoMessageService infoMessageService,
                           IDeviceService deviceService,
                           DynamicFeedbackService dynamicFeedbackService,
                           IEnvironmentManager environmentManager,
                           IRestartService restartService,
                           IUserAccountDeletionService userAccountDeletionService,
                           SubscriptionsService subscriptionsService)
  {
    _userContext = userContext;
    _deviceService = deviceService;
    _dynamicFeedbackService = dynamicFeedbackService;
    _logoutInteractor = logoutInteractor;
    _profileInteractor = profileInteractor;
    _infoMessageService = infoMessageService;
    _environmentManager = environmentManager;
    _restartService = restartService;
    _userAccountDeletionService = userAccountDeletionService;
    _subscriptionsService = subscriptionsService;

    // The two link phrases and the two actions are listed in the same order: the first action
    // opens the personal data processing policy info page, the second the privacy policy, both
    // through _onNavigateToInfoPage.
    PersonalDataAgreementLinkedText = new LinkedText("Изменяя и сохраняя данные в Личном Кабинете, вы даете согласие на обработку персональных данных, предоставление данных Сервисам аналитики, согласие с Политикой конфиденциальности и подтверждаете свое совершеннолетие.",
                                                     new[] { "Сервисам аналитики", "Политикой конфиденциальности" },
                                                     new Action[]
                                                     {
                                                       () => _onNavigateToInfoPage.OnNext(InfoType.PersonalDataProcessingPolicy),
                                                       () => _onNavigateToInfoPage.OnNext(InfoType.PrivacyPolicy)
                                                     });

    // Fills the form from whatever profile the context already holds, so it shows data before the
    // first sync in OnResumed finishes.
    SetProfileInitialValues();

    // The command parameter is unboxed to bool, so the view must pass the new toggle state as a
    // boolean; any other value throws at the cast.
    EReceiptCommand
      .PerformDebouncingTask(x => OnEReceiptTap((bool) x))
      .Subscribe()
      .AddTo(CloseDisposable);

    PollsCommand
      .PerformDebouncingTask(x => OnPollsTap((bool)x))
      .Subscribe()
      .AddTo(CloseDisposable);

    _onLogoutClick
      .PerformDebouncingTask(OnLogoutApproved)
      .Subscribe()
      .AddTo(CloseDisposable);

    _onLogoutFromAllClick
      .PerformDebouncingTask(OnLogoutFromOtherDevices)
      .Subscribe()
      .AddTo(CloseDisposable);

    _onDeleteClick
      .PerformDebouncingTask(OnDeleteAccount)
      .Subscribe()
      .AddTo(CloseDisposable);
  }

  public string ScreenTitle => "Мои данные";

  public string DateOfBirdthHint => "Регистрация возможна для пользователей старше 18 лет";
  public string EmailHint => "На указанный e-mail было отправлено письмо. Чтобы подтвердить ваш e-mail, перейдите по ссылке в письме.";

  public string PersonalDataHeader => "Персональная информация";
  public string GenderDataHeader => "Пол";
  public string ContactDataHeader => "Контакты";

  public string FirstNamePlaceholder => "Имя";
  public string LastNamePlaceholder => "Фамилия";
  public string BirthDatePlaceholder => "Дата рождения";
  public string PhonePlaceholder => "Телефон";
  public string EmailPlaceholder => NewEmail == string.Empty ? "Укажите ваш e-mail" : "E-mail";
  public string EmailConfirmationText => "На указанный e-mail было отправлено письмо. Чтобы подтвердить ваш e-mail, перейдите по ссылке в письме.";

  public string MaleGender => "Мужской";
  public string FemaleGender => "Женский";

  public string PersonalDataAgreementText => "Изменяя и сохраняя данные в Личном Кабинете, вы даете согласие на обработку персональных данных, предоставление данных Сервисам аналитики, согласие с Политикой конфиденциальности и подтверждаете свое совершеннолетие.";
  public string LogoutButtonText => "Выйти из аккаунта";
  public string LogoutFromAnotherButtonText => "Выйти на других устройствах";
  public string DeleteProfileButtonText => "Удалить аккаунт";
  public string CancelButtonText => "Отмена";
  public string SaveButtonText => "Сохранить";

  public string FirstName
  {
    get => _firstName;
    set
    {
      // The ordinal equality check skips redundant notifications; the derived flags are raised on
      // every real change because they are computed from this field.
      if (string.Equals(_firstName, value, StringComparison.Ordinal))
        return;
      _firstName = value;

      RaisePropertyChanged(nameof(IsProfileChanged));
      RaisePropertyChanged(nameof(IsSaveButtonVisible));
      RaisePropertyChanged(nameof(IsSaveButtonEnabled));
      RaisePropertyChanged(nameof(IsProfileValid));
      RaisePropertyChanged(nameof(FirstName));
    }
  }

  public string LastName
  {
    get => _lastName;
    set
    {
      if (string.Equals(_lastName, value, StringComparison.Ordinal))
        return;
      _lastName = value;

      RaisePropertyChanged(nameof(IsProfileChanged));
      RaisePropertyChanged(nameof(IsSaveButtonVisible));
      RaisePropertyChanged(nameof(IsSaveButtonEnabled));
      RaisePropertyChanged(nameof(IsProfileValid));
      RaisePropertyChanged(nameof(LastName));
    }
  }

  /// <summary>
  /// The date YearsAgo(18) gives for today's UTC date, moved back one more day, so a birth date
  /// exactly on that 18-year mark is later than the maximum.
  /// </summary>
  public DateTime MaxDateOfBirth
  {
    get
    {
      var maxDateOfBirth = DateTime.UtcNow.Date.YearsAgo(18);
      return maxDateOfBirth.AddDays(-1);
    }
  }

  public DateTime? DateOfBirth
  {
    get => _dateOfBirth;
    set
    {
      if (_dateOfBirth == value)
        return;
      _dateOfBirth = value;
      RaisePropertyChanged(nameof(DateOfBirthText));
      RaisePropertyChanged(nameof(IsProfileChanged));
      RaisePropertyChanged(nameof(IsSaveButtonVisible));
      RaisePropertyChanged(nameof(IsSaveButtonEnabled));
      RaisePropertyChanged(nameof(DateOfBirth));
    }
  }

  /// <summary>
  /// Set in SetProfileInitialValues to true only when the profile has no birthday.
  /// </summary>
  public bool IsDateOfBirthEnabled
  {
    get => _isDateOfBirthEnabled;
    set
    {
      if (_isDateOfBirthEnabled == value)
        return;
      _isDateOfBirthEnabled = value;
      RaisePropertyChanged(nameof(IsDateOfBirthEnabled));
    }
  }

  /// <summary>
  /// Empty text when no birth date is set.
  /// </summary>
  public string DateOfBirthText => DateOfBirth?.ToShortDate() ?? string.Empty;

  public Gender Gender
  {
    get => _gender;
    set
    {
      if (_gender == value)
        return;

      _gender = value;
      RaisePropertyChanged(nameof(IsMaleGender));
      RaisePropertyChanged(nameof(IsFemaleGender));
      RaisePropertyChanged(nameof(IsProfileChanged));
      RaisePropertyChanged(nameof(IsSaveButtonVisible));
      RaisePropertyChanged(nameof(IsSaveButtonEnabled));
      RaisePropertyChanged(nameof(Gender));
    }
  }

  public bool IsMaleGender => Gender == Gender.Male;
  public bool IsFemaleGender => Gender == Gender.Female;

  /// <summary>
  /// Not part of IsProfileChanged and not written by SaveProfileChanges.
  /// </summary>
  public string PhoneNumber
  {
    get => _phoneNumber;
    set
    {
      if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
        return;
      _phoneNumber = value;
      RaisePropertyChanged(nameof(PhoneNumber));
    }
  }

  /// <summary>
  /// Only the note visibility depends on Email; the Save button state follows NewEmail.
  /// </summary>
  public string Email
  {
    get => _email;
    set
    {
      if (string.Equals(_email, value, StringComparison.Ordinal))
        return;
      _email = value;
      RaisePropertyChanged(nameof(IsEmailConfirmationNoteVisible));
      RaisePropertyChanged(nameof(Email));
    }
  }

  public string NewEmail
  {
    get => _newEmail;
    set
    {
      if (string.Equals(_newEmail, value, StringComparison.Ordinal))
        return;
      _newEmail = value;
      RaisePropertyChanged(nameof(EmailPlaceholder));
      RaisePropertyChanged(nameof(IsEmailConfirmationNoteVisible));
      RaisePropertyChanged(nameof(IsProfileValid));
      RaisePropertyChanged(nameof(IsSaveButtonEnabled));
      RaisePropertyChanged(nameof(IsEmailChanged));
      RaisePropertyChanged(nameof(IsProfileChanged));
      RaisePropertyChanged(nameof(IsSaveButtonVisible));
      RaisePropertyChanged(nameof(NewEmail));
    }
  }

  /// <summary>
  /// Example: with the flag true, Email "a@x" and NewEmail "a@x" show the note; once NewEmail
  /// becomes "b@x" it is hidden, and it shows again if the user types "a@x" back.
  /// </summary>
  public bool IsEmailConfirmationNoteVisible
  {
    get => _isEmailConfirmationNoteVisible && string.Equals(NewEmail, Email, StringComparison.Ordinal);
    set
    {
      if (_isEmailConfirmationNoteVisible == value)
        return;
      _isEmailConfirmationNoteVisible = value;
      RaisePropertyChanged(nameof(IsEmailConfirmationNoteVisible));
    }
  }

  public LinkedText PersonalDataAgreementLinkedText
  {
    get => _peronalDataAgreementLinkedText;
    private set
    {
      if (Equals(_peronalDataAgreementLinkedText, value))
        return;
      _peronalDataAgreementLinkedText = value;
      RaisePropertyChanged(nameof(PersonalDataAgreementLinkedText));
    }
  }

  public string PhoneMask => PersonalCabinetConstants.PhoneMask;

  public bool NewPhoneEntered
  {
    get => _newPhoneEntered;
    set
    {
      if (_newPhoneEntered == value)
        return;
      _newPhoneEntered = value;
      RaisePropertyChanged(nameof(NewPhoneEntered));
    }
  }

  /// <summary>
  /// Each getter builds a new pipeline over the same subject on every access.
  /// </summary>
  public IObservable<Unit> OnNavigateToFeedbackCommand => _onNavigateToFeedback.Debounce(300);
  public IObservable<InfoPageViewModel.Parameter> OnNavigateToInfoPageCommand => _onNavigateToInfoPage.Debounce(300).Select(value => new InfoPageViewModel.Parameter(value));
  public IObservable<DateOfBirthSelectionViewModel.Parameter> OnDateOfBirthChangeCommand => _onDataOfBirthChange.Debounce(300);
  public IObservable<Unit> OnChangesSavedCommand => _onChangesSaved.Debounce(300);

  public VisualState State
  {
    get => _state;
    set
    {
      if (_state == value)
        return;
      _state = value;
      RaisePropertyChanged(nameof(State));
    }
  }

  /// <summary>
  /// Save is visible exactly when any tracked field differs from its baseline.
  /// </summary>
  public bool IsSaveButtonVisible => IsProfileChanged;

  /// <summary>
  /// Tracing the cases: changed and invalid gives false, changed and valid gives true, unchanged
  /// gives false through IsSaveButtonVisible, so the button is enabled only when the form is both
  /// changed and valid.
  /// </summary>
  public bool IsSaveButtonEnabled => (IsProfileChanged && !IsProfileValid) ? false : IsSaveButtonVisible;

  /// <summary>
  /// When Profile is null, comparing the non-nullable Gender with a null value is true, so the form
  /// counts as changed.
  /// </summary>
  private bool IsProfileChanged =>
    FirstName != _firstNameInitial ||
    LastName != _lastNameInitial ||
    DateOfBirth != Profile?.Birthday ||
    Gender != Profile?.Gender ||
    IsEmailChanged;

  /// <summary>
  /// First name is required and must pass IsValidFirstName; last name and new email may be empty
  /// but must pass their checks when present. Example: FirstName "" makes the form invalid whatever
  /// else is entered.
  /// </summary>
  private bool IsProfileValid =>
    !string.IsNullOrEmpty(FirstName) && FirstName.IsValidFirstName() &&
    (string.IsNullOrEmpty(LastName) || LastName.IsValidLastName()) &&
    (string.IsNullOrEmpty(NewEmail) || NewEmail.IsValidEmail());

  /// <summary>
  /// Compared against the seeded baseline rather than Email, so a successful save followed by
  /// reseeding makes this false again.
  /// </summary>
  private bool IsEmailChanged => NewEmail != _emailInitial;

  public string NotificationSettingsTitle => "Настройка уведомлений";

  public string EReceiptSubscriptionTitle => "Получать электронные чеки";

  public string PollsSubscriptionTitle => "Участвовать в опросах";

  /// <summary>
  /// Private setters: these flags change only in SetProfileInitialValues and the tap handlers.
  /// </summary>
  public bool EReceiptSubscriptionEnabled
  {
    get => _eReceiptSubscriptionEnabled;
    private set
    {
      if (_eReceiptSubscriptionEnabled == value)
        return;
      _eReceiptSubscriptionEnabled = value;
      RaisePropertyChanged(nameof(EReceiptSubscriptionEnabled));
    }
  }

  public bool PollsSubscriptionEnabled
  {
    get => _pollsSubscriptionEnabled;
    private set
    {
      if (_pollsSubscriptionEnabled == value)
        return;
      _pollsSubscriptionEnabled = value;
      RaisePropertyChanged(nameof(PollsSubscriptionEnabled));
    }
  }

  /// <summary>
  /// Set after a successful subscription-types fetch, from whether the subscriptions service
  /// reports "email_polls" as available.
  /// </summary>
  public bool HasPollsSubscription
  {
    get => _hasPollsSubscription;
    private set
    {
      if (_hasPollsSubscription == value)
        return;
      _hasPollsSubscription = value;
      RaisePropertyChanged(nameof (HasPollsSubscription));
    }
  }

  public void OnLogoutClick() => _onLogoutClick.OnNext(Unit.Default);

  public void OnLogoutFromAllClick() => _onLogoutFromAllClick.OnNext(Unit.Default);

  public void OnDeleteClick() => _onDeleteClick.OnNext(Unit.Default);

  /// <summary>
  /// Subscribes to Gender changes here rather than in the constructor, so the Gender set while
  /// seeding in the constructor happens before this subscription exists.
  /// </summary>
  public override async Task Start()
  {
    await base.Start();
    State = VisualState.InProgress;
    
    this.OnPropertyChanges(x => x.Gender)
        .Subscribe(TapOnGender)
        .AddTo(CloseDisposable);
    
    State = VisualState.Default;
  }

  /// <summary>
  /// Every resume pulls fresh data from the server before reporting the screen view.
  /// </summary>
  public override async Task OnResumed()
  {
    await base.OnResumed();
    await SyncProfile();
    
    AppAnalytics.Firebase.Screen("auth_my_info");
  }

  public void OnFemaleTap() => Gender = Gender.Female;

  public void OnMaleTap() => Gender = Gender.Male;

  public void EnterFormattedPhone(string newPhoneFormatted, bool isEnded) => NewPhoneEntered = isEnded;

  /// <summary>
  /// The view passes the digits without the leading 7, which is added here: "123" becomes "7123".
  /// </summary>
  public void SetPhoneNumber(string newPhone) => PhoneNumber = "7" + newPhone;

  /// <summary>
  /// Does nothing beyond toggling State when no tracked field changed; State returns to Default
  /// after the save attempt whatever its outcome.
  /// </summary>
  public async Task SaveChanges()
  {
    State = VisualState.InProgress;

    if (IsProfileChanged)
    {
      await SaveProfileChanges();
    }

    State = VisualState.Default;
  }

  public void TapOnFirstName()
  {
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_name");
  }

  public void TapOnLastName()
  {
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_2_name");
  }

  public void TapOnDate()
  {
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_date");

    // Only iOS gets a navigation request here; on other platforms the tap sends only the analytics
    // event.
    if (_deviceService.IsiOS)
    {
      _onDataOfBirthChange.OnNext(new DateOfBirthSelectionViewModel.Parameter(DateOfBirth));
    }
  }

  public void TapOnEmail()
  {
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_email");
  }

  /// <summary>
  /// The setter already raises DateOfBirthText when the date changes; this extra raise also fires
  /// when the same date is picked again.
  /// </summary>
  public void OnDateOfBirthSelected(DateTime selectedDate)
  {
    DateOfBirth = selectedDate;
    RaisePropertyChanged(nameof(DateOfBirthText));
  }

  /// <summary>
  /// Each baseline is stored before its public setter runs, so after seeding IsProfileChanged reads
  /// false. With no profile, names and email become empty and Gender falls back to Female. Polls
  /// counts as enabled only when a subscription titled "email_polls" has no end date.
  /// </summary>
  private void SetProfileInitialValues()
  {
    _firstNameInitial = Profile?.FirstName ?? string.Empty;
    FirstName = _firstNameInitial;
    _lastNameInitial = Profile?.LastName ?? string.Empty;
    LastName = _lastNameInitial;
    IsDateOfBirthEnabled = Profile?.Birthday == null;
    DateOfBirth = Profile?.Birthday;
    Gender = Profile?.Gender ?? Gender.Female;
    _emailInitial = Profile?.Email ?? string.Empty;
    // Both are set to the same value so the confirmation note can show once its flag is set.
    Email = NewEmail = _emailInitial;
    _phoneInitial = Profile?.Phone ?? string.Empty;
    PhoneNumber = _phoneInitial;
    EReceiptSubscriptionEnabled = _userContext.Profile?.EReceiptEnabled ?? false;
    PollsSubscriptionEnabled = _userContext.Profile?.Subscribes.Any(x => x.CommunicationType.Title == "email_polls" && x.EndDate == null) ?? false;

    RaisePropertyChanged(nameof(IsSaveButtonVisible));
    RaisePropertyChanged(nameof(IsSaveButtonEnabled));
  }

  /// <summary>
  /// Both requests start before either is awaited and run in parallel; neither result is read until
  /// both have finished.
  /// </summary>
  private async Task SyncProfile()
  {
    State = VisualState.InProgress;

    var subscriptionTypesTask = _profileInteractor.GetSubscriptionTypes();
    var syncProfileTask = _profileInteractor.SyncProfile();

    await Task.WhenAll(subscriptionTypesTask, syncProfileTask);

    // Re-publishes the context's current profile object whether or not the sync succeeded.
    _userContext.UpdateProfileWithNotify(_userContext.Profile);

    if (subscriptionTypesTask.Result.IsSuccess)
    {
      _subscriptionCommunicationModels.Clear();
      _subscriptionCommunicationModels.AddRange(subscriptionTypesTask.Result.Value.SubscriptionCommTypes);

      _subscriptionsService.SetSubscriptions(subscriptionTypesTask.Result.Value);

      HasPollsSubscription = _subscriptionsService.IsAvailable("email_polls");
    }

    State = VisualState.Default;

    // Reseeding only on success keeps the user's unsaved edits when the profile fetch fails.
    if (syncProfileTask.Result.IsSuccess)
    {
      SetProfileInitialValues();
    }
    // A single snackbar covers a failure of either request or both.
    if (syncProfileTask.Result.IsFailure || subscriptionTypesTask.Result.IsFailure)
    {
      _infoMessageService.ShowSnackbar("Не удалось получить актуальные данные профиля", SnackbarImage.Error);
    }
  }

  /// <summary>
  /// Edits are written straight into the shared Profile instance before the request; on failure
  /// the previous values are written back to Profile.
  /// </summary>
  private Task SaveProfileChanges()
  {
    // requestProfile is the same object the context holds, so these edits are visible through
    // Profile before the server answers. Email is not in the snapshot; UpdateProfile restores it
    // separately from _emailInitial.
    var requestProfile = _userContext.Profile;
    var previousFirstName = requestProfile.FirstName;
    var previousLastName = requestProfile.LastName;
    var previousGender = requestProfile.Gender;
    var previousBirthday = requestProfile.Birthday;
    var previousEReceiptEnabled = requestProfile.EReceiptEnabled;
    _restoreProfile = () =>
    {
      requestProfile.FirstName = previousFirstName;
      requestProfile.LastName = previousLastName;
      requestProfile.Gender = previousGender;
      requestProfile.Birthday = previousBirthday;
      requestProfile.EReceiptEnabled = previousEReceiptEnabled;
    };

    requestProfile.FirstName = FirstName;
    requestProfile.LastName = LastName;
    requestProfile.Gender = Gender;
    requestProfile.Birthday = DateOfBirth;
    requestProfile.Email = NewEmail;

    // An empty email also switches e-receipts off in the request.
    if (string.IsNullOrEmpty(requestProfile.Email))
    {
      requestProfile.EReceiptEnabled = false;
    }

    return UpdateProfile(requestProfile);
  }

  private async Task UpdateProfile(ProfileModel requestProfile)
  {
    // Deconstructs the result into success flag, failure flag, value and error; only the failure
    // flag and the error are used.
    var (_, isFailure, _, error) = await _profileInteractor.UpdateProfile(requestProfile);
    if (isFailure)
    {
      // The shared profile's fields go back to their pre-save values, but the form's name, birth
      // date and gender keep the user's edits, so Save stays visible for another attempt.
      Profile.Email = _emailInitial;
      _restoreProfile?.Invoke();

      // For EmailOfAnotherAccountError the email field is cleared; for any other error it goes
      // back to the seeded email.
      if (error is EmailOfAnotherAccountError)
      {
        Email = NewEmail = string.Empty;
      }
      else
      {
        Email = NewEmail = _emailInitial ?? string.Empty;
      }
      RaisePropertyChanged(nameof(NewEmail));
      RaisePropertyChanged(nameof(Email));
      RaisePropertyChanged(nameof(IsProfileChanged));
      RaisePropertyChanged(nameof(IsSaveButtonVisible));
      RaisePropertyChanged(nameof(IsSaveButtonEnabled));
      HandleError(error);
      return;
    }

    _infoMessageService.ShowSnackbar("Профиль успешно обновлен.", SnackbarImage.Success);
    // Evaluated before SetProfileInitialValues moves the baseline, because afterwards
    // IsEmailChanged is always false; the note shows only when the email changed to a non-empty
    // value.
    if (IsEmailChanged)
      IsEmailConfirmationNoteVisible = !string.IsNullOrEmpty(NewEmail);
    _onChangesSaved.OnNext(Unit.Default);
    // Moves all baselines to the saved profile, so Save hides; Email now equals NewEmail, which
    // lets the note appear.
    SetProfileInitialValues();
    // The analytics call is not awaited, so its outcome never affects the screen.
    AppAnalytics.MindboxSdk.CustomerEditProfileAsync(requestProfile, _subscriptionCommunicationModels)
                           .SafeFireAndForget();
  }

  private void TapOnGender(Gender gender) => AppAnalytics.Firebase.ButtonClick(gender == PersonalCabinet.DomainModels.Gender.Male ? "auth_my_info_tap_on_male_gender" : "auth_my_info_tap_on_female_gender");

  private async Task OnEReceiptTap(bool enabled)
  {
    State = VisualState.InProgress;

    var success = await _subscriptionsService.UpdateEReceiptSubscription(enabled, () => SyncProfile().SafeFireAndForget());

    State = VisualState.Default;

    // On failure the toggle goes back to the opposite of the requested state.
    var newEnabled = success ? enabled : !enabled;

    EReceiptSubscriptionEnabled = newEnabled;
    // The setter skips notification when the field already holds the value; the explicit raise
    // makes the view re-read it even then, so a switch the user flipped can snap back after a
    // failure.
    RaisePropertyChanged(nameof(EReceiptSubscriptionEnabled));
  }

  private async Task OnPollsTap(bool enabled)
  {
    State = VisualState.InProgress;

    var success = await _subscriptionsService.UpdatePollsSubscription(enabled);

    State = VisualState.Default;

    // Same rollback as the e-receipt toggle: a failed request leaves the toggle at the opposite of
    // the requested state.
    PollsSubscriptionEnabled = success ? enabled : !enabled;
    RaisePropertyChanged(nameof(PollsSubscriptionEnabled));
  }

  private async Task OnLogoutApproved()
  {
    State = VisualState.InProgress;
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_exit");

    // fromAll: false ends only this session; on success the restart command fires and then the app
    // restarts.
    var result = await _logoutInteractor.Logout(fromAll: false);
    State = VisualState.Default;

    if (result.IsSuccess)
    {
      BeforeRestartAppCommand.Trigger();
      _restartService.Restart();
    }
    else
    {
      _infoMessageService.ShowCommonError(FullscreenErrorType.Retry, true);
    }
  }

  private async Task OnLogoutFromOtherDevices()
  {
    State = VisualState.InProgress;
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_exit_all");

    // fromAll: true ends the other sessions and keeps this one, so the user stays on the screen
    // and gets a snackbar instead of a restart.
    var result = await _logoutInteractor.Logout(fromAll: true);
    State = VisualState.Default;

    if (result.IsFailure)
    {
      _infoMessageService.ShowCommonError(FullscreenErrorType.Retry, true);
    }
    else
    {
      _infoMessageService.ShowSnackbar("Сессии на других устройствах завершены", SnackbarImage.Success);
    }
  }

  private async Task OnDeleteAccount()
  {
    AppAnalytics.Firebase.ButtonClick("auth_my_info_tap_on_delete_account");
    State = VisualState.InProgress;
    var deletionResult = await _userAccountDeletionService.DeleteAccount();

    // Success returns before State is reset, so the screen stays InProgress until the restart;
    // failure and any other result value reset State to Default, and only Failure shows an error.
    switch (deletionResult)
    {
      case DeletionResult.Failure:
        _infoMessageService.ShowCommonError(FullscreenErrorType.Retry, true);
        break;

      case DeletionResult.Success:
        BeforeRestartAppCommand.Trigger();
        _restartService.Restart();
        return;
    }

    State = VisualState.Default;
  }

  /// <summary>
  /// Connection errors get a fixed message; any other domain error shows its own Message text.
  /// </summary>
  private void HandleError(DomainError error)
  {
    if (error is ConnectionError)
    {
      _infoMessageService.ShowSnackbar("Нет соединения с интернетом", SnackbarImage.Error);
    }
    else
    {
      _infoMessageService.ShowSnackbar(error.Message, SnackbarImage.Error);
    }
  }
}
