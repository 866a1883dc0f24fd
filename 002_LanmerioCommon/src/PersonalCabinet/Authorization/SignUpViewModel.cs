/*
 * Runs a registration form: it holds the user's name, birth date, gender, e‑mail, consent
 * checkboxes and optional plastic loyalty card details, and works out from them whether sign‑up
 * may proceed. Start fills the fields from the signed‑in profile and, outside loyalty‑triggered
 * registration, from a sign‑up cache that later edits keep saving. SignUp pushes into a subject
 * whose pipeline runs SignUpAsync. SignUpAsync sends the profile, then enrolls or reissues a
 * loyalty card, logs the user in and navigates. Navigation and popups are never performed here;
 * they are emitted through subjects that are exposed as observables for the view to act on.
 */
using AsyncAwaitBestPractices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.Models;
using Lanmerio.Common.LoyaltyProgram.ViewModels.Component;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.Profile;
using Lanmerio.Common.Profile.DateOfBirthSelection;
using CSharpFunctionalExtensions;
using AppAnalytics = Lanmerio.Common.Analytics.AppAnalytics;

namespace Lanmerio.Common.PersonalCabinet.Authorization
{
    public class SignUpViewModel : ScreenViewModel
    {
        private readonly SignUpViewModel.Parameter _parameter;
        private readonly IInfoMessageService _infoMessageService;
        private readonly IDeviceService _deviceService;
        private readonly IUserContext _userContext;
        private readonly ProfileInteractor _profileInteractor;
        private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;
        private readonly AuthorizationCacheInteractor _authorizationCacheInteractor;
        private readonly ILoyaltyCardManager _loyaltyCardManager;
        private readonly ILoyaltyPersonalizedGreetingsManager loyaltyPersonalizedGreetingsManager;
        private readonly Analytics.Loymax.LoymaxPushTokenService _loymaxPushTokenService;

        /// <summary>
        /// Profile captured from the user context in Start; SignUpAsync does nothing without it.
        /// For an existing registration it is also the object that gets filled and sent.
        /// </summary>
        private ProfileModel? _profileModel;
        private bool _isSignupCalled;
        /// <summary>
        /// Set once CreateNewProfile has succeeded (or was skipped), so a retry after a failed
        /// merge goes straight to the merge. For example, if the first attempt creates the profile
        /// and the merge fails, the second attempt calls only
        /// MergeAndUpdateNewEmptyAndFilledProfile.
        /// </summary>
        private bool _newProfileWasCreated;

        /// <summary>
        /// Each subject below receives OnNext calls from this class and is exposed through one of
        /// the observable properties further down. The view reacts to those properties to open
        /// pages, show popups or navigate.
        /// </summary>
        private readonly Subject<Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter> _onShowInfoPage = new();
        private readonly Subject<AuthOrRegisterViewModel.Parameter> _restartAuthSubject = new();
        private readonly Subject<Unit> _showCvcHintPopup = new();
        private readonly Subject<DateOfBirthSelectionViewModel.Parameter> _onDataOfBirthChange = new();
        private readonly Subject<LoginViewModel.Parameter> _onLoginByEmail = new();
        private readonly Subject<Unit> _verifyProfileSubject = new();
        private readonly Subject<Unit> _signUpSubject = new();
        private readonly Subject<Unit> _showRegistrationWarning = new();
        private readonly Subject<Unit> _showSuccessfulLoyalty = new();
        private readonly Subject<Unit> _openCardScanner = new();
        private readonly Subject<Unit> _navigateAskForExtraSafe = new();

        /// <summary>
        /// Holds the plastic card number and CVC text and validates them; the card properties of
        /// this view model forward to it. Its Entity is what gets enrolled and later stored as the
        /// user's loyalty card.
        /// </summary>
        private readonly AttachCardInfoViewModelComponent _cardInfoComponent = new AttachCardInfoViewModelComponent();

        private VisualState state = VisualState.Default;
        public UICommand FocusFirstNameInputCommand { get; } = new UICommand();

        /// <summary>
        /// The parameter decides between a new and an existing registration, whether this is a
        /// loyalty-triggered flow, and the initial card rollout type.
        /// </summary>
        public SignUpViewModel(
            Parameter parameter, IInfoMessageService infoMessageService, IDeviceService deviceService, IUserContext userContext,
            ProfileInteractor profileInteractor, DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler,
            AuthorizationCacheInteractor authorizationCacheInteractor, ILoyaltyCardManager loyaltyCardManager,
            ILoyaltyPersonalizedGreetingsManager loyaltyPersonalizedGreetingsManager, Analytics.Loymax.LoymaxPushTokenService loymaxPushTokenService)
        {
            _parameter = parameter;
            _infoMessageService = infoMessageService;
            _deviceService = deviceService;
            _userContext = userContext;
            _profileInteractor = profileInteractor;
            _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
            _authorizationCacheInteractor = authorizationCacheInteractor;
            _loyaltyCardManager = loyaltyCardManager;
            this.loyaltyPersonalizedGreetingsManager = loyaltyPersonalizedGreetingsManager;
            _loymaxPushTokenService = loymaxPushTokenService;

            // CardRolloutType must be set before the checkbox. When the parameter is Plastic, the
            // checkbox setter fires the plastic-card analytics event and sets Plastic again, which
            // is no change. Otherwise the checkbox stays false, its setter returns early, and the
            // parameter's rollout type is kept as given.
            CardRolloutType = _parameter.CardRolloutType;
            IsPlasticCardOwnershipChecked = _parameter.CardRolloutType == LoyaltyCardRolloutType.Plastic;
        }

        public VisualState State
        {
            get => state;
            // Notifies only on a real change, so repeated InProgress/Default assignments during
            // Start and SignUpAsync raise no extra events.
            private set
            {
                if (state == value)
                {
                    return;
                }

                state = value;
                RaisePropertyChanged(nameof(State));
            }
        }

        public string DoneString => "Готово";

        public string CloseString => "Закрыть";

        public bool IsCloseButtonEnabled => false;
        public string NextString => "Далее";

        private string? phoneText;
        public string? PhoneText
        {
            get => phoneText;
            set
            {
                if (string.Equals(phoneText, value, StringComparison.Ordinal))
                {
                    return;
                }

                phoneText = value;
                RaisePropertyChanged(nameof(PhoneText));
            }
        }

        public string PhonePlaceholder => "Телефон";

        public string PhoneMask => PersonalCabinetConstants.PhoneMask;

        private string firstNameText = string.Empty;

        public string FirstNameText
        {
            get => firstNameText;
            // Besides its own name, the setter raises every derived property that reads the first
            // name, so the field error and the sign‑up button refresh together.
            set
            {
                if (string.Equals(firstNameText, value, StringComparison.Ordinal))
                {
                    return;
                }

                firstNameText = value;
                RaisePropertyChanged(nameof(IsFirstNameNotEmptyAndValid));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(IsFirstNameValid));
                RaisePropertyChanged(nameof(FirstNameText));
            }
        }

        public string FirstNamePlaceholder => "Имя *";

        public string FirstNameError => "Имя не может содержать в себе цифры или специальные символы.";

        /// <summary>
        /// Stricter of the two first-name checks: an empty name fails here. This is the one
        /// IsSignUpButtonEnabled requires, so a first name is mandatory.
        /// </summary>
        public bool IsFirstNameNotEmptyAndValid =>
            AuthValidationHelper.IsValidFirstName(FirstNameText);

        /// <summary>
        /// Empty text passes this check, so only a non-empty invalid name counts as wrong here.
        /// </summary>
        public bool IsFirstNameValid =>
            string.IsNullOrEmpty(
                FirstNameText) || AuthValidationHelper.IsValidFirstName(FirstNameText);

        private string lastNameText = string.Empty;

        public string LastNameText
        {
            get => lastNameText;
            set
            {
                if (string.Equals(lastNameText, value, StringComparison.Ordinal))
                {
                    return;
                }

                lastNameText = value;
                RaisePropertyChanged(nameof(IsLastNameValid));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(LastNameText));
            }
        }

        public string LastNamePlaceholder => "Фамилия";

        public string LastNameError => "Фамилия не может содержать в себе цифры или специальные символы.";

        /// <summary>
        /// Empty passes, so the last name is optional for the sign-up button; only a non-empty
        /// invalid value blocks it.
        /// </summary>
        public bool IsLastNameValid =>
            string.IsNullOrEmpty(
                LastNameText) || AuthValidationHelper.IsValidLastName(LastNameText);

        private DateTime? dateOfBirth;

        public DateTime? DateOfBirth
        {
            get => dateOfBirth;
            // The formatted text, the validity flags and the button state all derive from this
            // value, so each of them is raised whenever the date changes.
            set
            {
                if (dateOfBirth == value)
                {
                    return;
                }

                dateOfBirth = value;
                RaisePropertyChanged(nameof(DateOfBirthText));
                RaisePropertyChanged(nameof(IsDateOfBirthValid));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(IsDateOfBirthNull));
                RaisePropertyChanged(nameof(DateOfBirth));
            }
        }

        /// <summary>
        /// Latest allowed birth date: today's UTC date passed through YearsAgo(18), then moved back
        /// one more day.
        /// </summary>
        public DateTime MaxDateOfBirth
        {
            get
            {
                var dateNow = DateTime.UtcNow;
                dateNow = dateNow.Date.YearsAgo(18);
                return dateNow.AddDays(-1);
            }
        }

        public string DateOfBirthText
        {
            get => !DateOfBirth.HasValue ? string.Empty
                : DateOfBirth.Value.ToShortDate();
            // Any typed value that differs from the formatted date clears the date rather than
            // parsing it, so the only way to set a date is OnDateOfBirthSelected.
            set
            {
                if (string.Equals(DateOfBirthText, value, StringComparison.Ordinal))
                {
                    return;
                }

                DateOfBirth = null;
                RaisePropertyChanged(nameof(DateOfBirthText));
            }
        }

        /// <summary>
        /// The required-field asterisk appears only on Android, in line with IsDateOfBirthValid,
        /// which lets iOS leave the date empty.
        /// </summary>
        public string DateOfBirthPlaceholder => "Дата рождения" + (_deviceService.IsAndroid ? " *" : string.Empty);

        public string DateOfBirthHelperText => "Регистрация возможна для пользователей\nстарше 18 лет";

        /// <summary>
        /// On any platform other than iOS the helper alone decides, including for a null date. On
        /// iOS a null date always passes, and only a date that was actually entered is checked.
        /// </summary>
        public bool IsDateOfBirthValid
        {
            get
            {
                if (!_deviceService.IsiOS)
                {
                    return AuthValidationHelper.IsValidDateOfBirth(DateOfBirth);
                }

                return DateOfBirth == null ||
                       AuthValidationHelper.IsValidDateOfBirth(DateOfBirth);
            }
        }

        public bool IsDateOfBirthNull => DateOfBirth == null;

        public string GenderTitle => "Пол";

        private Gender selectedGender;

        public Gender SelectedGender
        {
            get => selectedGender;
            set
            {
                if (selectedGender == value)
                {
                    return;
                }

                selectedGender = value;
                RaisePropertyChanged(nameof(IsGenderValid));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(SelectedGender));
            }
        }

        public bool IsGenderValid =>
            AuthValidationHelper.IsValidGender(SelectedGender);

        public string MaleGenderTitle => Gender.Male.GetDescription();

        public string FemaleGenderTitle => Gender.Female.GetDescription();

        private string emailText = string.Empty;

        public string EmailText
        {
            get => emailText;
            set
            {
                if (string.Equals(emailText, value, StringComparison.Ordinal))
                {
                    return;
                }

                emailText = value;
                RaisePropertyChanged(nameof(IsEmailValid));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(EmailText));
            }
        }

        public string EmailPlaceholder => "E-mail";

        public string EmailError => "Проверьте формат почты";

        /// <summary>
        /// Empty passes, so the e-mail is optional for the sign-up button; non-empty text must
        /// satisfy the helper.
        /// </summary>
        public bool IsEmailValid =>
            string.IsNullOrEmpty(
                EmailText) || AuthValidationHelper.IsValidEmail(EmailText);

        public string RegisteredEmail =>
            "Данный e-mail уже существует в системе. Попробуйте войти по e-mail и паролю. Если не помните пароль, восстановите его";

        public string SuccessButton => "Войти по E-mail";

        public string CancelButton => "Отменить";

        private LoyaltyCardRolloutType cardRolloutType;

        public LoyaltyCardRolloutType CardRolloutType
        {
            get => cardRolloutType;
            set
            {
                if (cardRolloutType == value)
                {
                    return;
                }

                cardRolloutType = value;
                RaisePropertyChanged(nameof(IsLoyaltyCardInfoNeeded));
                RaisePropertyChanged(nameof(CardRolloutType));
            }
        }

        public bool IsLoyaltyCardInfoNeeded => CardRolloutType == LoyaltyCardRolloutType.Plastic;

        public string IHavePlasticCardTitle => "У меня есть пластиковая карта АШАН";

        private bool _isPlasticCardOwnershipChecked;
        public bool IsPlasticCardOwnershipChecked
        {
            get => _isPlasticCardOwnershipChecked;
            // Checking the box forces the Plastic rollout and sends the plastic-card analytics
            // event; unchecking forces Virtual. The rollout type then decides which branch
            // RolloutLoyaltyCardIfNeeded takes.
            set
            {
                if (_isPlasticCardOwnershipChecked == value)
                {
                    return;
                }

                _isPlasticCardOwnershipChecked = value;
                RaisePropertyChanged(nameof(IsPlasticCardValidationPassed));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(IsPlasticCardOwnershipChecked));

                if (_isPlasticCardOwnershipChecked)
                {
                    AppAnalytics.AppMetrica.ActivateLoyaltyPlasticCard();
                    CardRolloutType = LoyaltyCardRolloutType.Plastic;
                }
                else
                {
                    CardRolloutType = LoyaltyCardRolloutType.Virtual;
                }

                RaisePropertyChanged(nameof(IsLoyaltyCardInfoNeeded));
            }
        }

        public string CardNumberTitle => _cardInfoComponent.CardNumberTitle;

        public string CardNumberText
        {
            get => _cardInfoComponent.CardNumberText;
            // This setter does not refresh IsCardNumberValid or the sign-up button. Those are
            // raised in OnFinishCardNumberInput, after the component has processed the input.
            set
            {
                if (string.Equals(CardNumberText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _cardInfoComponent.CardNumberText = value;
                RaisePropertyChanged(nameof(CardNumberText));
            }
        }

        public string CardNumberValidationHint => _cardInfoComponent.CardNumberValidationHint;

        public bool IsCardNumberValid => _cardInfoComponent.IsCardNumberValid;

        public string LoyaltyCardNumberMask => PersonalCabinetConstants.LoyaltyCardNumberMask;

        public string CardCvcTitle => _cardInfoComponent.CardCvcTitle;

        public string CardCvcText
        {
            get => _cardInfoComponent.CardCvcText;
            // Unlike the card number, the CVC setter also refreshes the sign‑up button straight
            // away.
            set
            {
                if (string.Equals(CardCvcText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _cardInfoComponent.CardCvcText = value;
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(CardCvcText));
            }
        }

        public string CardCvcValidationHint => _cardInfoComponent.CardCvcValidationHint;

        public bool IsCardCvcValid => _cardInfoComponent.IsCardCvcValid;
        public int LoyaltyCardCvcLength => 3;

        public string CardCvcHintPopupTitle => _cardInfoComponent.CardCvcHintPopupTitle;

        public string WantToReceiveSuggestionsText => "Согласен на получение рекламных сообщений";

        /// <summary>
        /// Starts true, so subscriptions are added on sign-up unless the user unticks the box.
        /// </summary>
        private bool isWantToReceiveSuggestions = true;

        public bool IsWantToReceiveSuggestions
        {
            get => isWantToReceiveSuggestions;
            set
            {
                if (isWantToReceiveSuggestions == value)
                {
                    return;
                }

                isWantToReceiveSuggestions = value;
                RaisePropertyChanged(nameof(IsWantToReceiveSuggestions));
            }
        }

        public string SignUpButtonTitle => "Зарегистрироваться";
        public string EmailAlreadyRegistredError => "Пользователь с таким e-mail уже существует";

        public bool IsLoyaltyAgreementsPassed =>
            IsAgreeWithLoyaltyProgram
            && IsPersonalDataProcessingPolicy;

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this reads: not checked, OR (number valid AND
        /// CVC valid AND both entered). With the box unchecked it is true whatever the card fields
        /// hold; with it checked, all four card conditions must hold.
        /// </summary>
        public bool IsPlasticCardValidationPassed =>
            !IsPlasticCardOwnershipChecked
            || IsCardNumberValid
            && IsCardCvcValid
            && _cardInfoComponent.IsCardNumberEntered
            && _cardInfoComponent.IsCardCvcEntered;

        /// <summary>
        /// Every field check must pass, both consent boxes must be ticked, and the card check must
        /// pass; any setter that affects one of these raises this property too.
        /// </summary>
        public bool IsSignUpButtonEnabled =>
            IsFirstNameNotEmptyAndValid
            && IsLastNameValid
            && IsDateOfBirthValid
            && IsEmailValid
            && IsGenderValid
            && IsLoyaltyAgreementsPassed
            && IsPlasticCardValidationPassed;

        /// <summary>
        /// The phrase array and the action array are kept in the same order: the first action opens
        /// the public offer page and the second opens the privacy policy page.
        /// </summary>
        public LinkedText LegalString => new LinkedText(
            @"Нажимая на кнопку ""Зарегистрироваться"", вы даете согласие с ""Политикой конфиденциальности"" и ""Публичной офертой""",
            new[]
            {
                "Публичной офертой",
                "Политикой конфиденциальности"
            },
            new Action[]
            {
                () =>
                    _onShowInfoPage.OnNext(
                        new Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter(InfoType.Offerta)),
                () => _onShowInfoPage.OnNext(new Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter(InfoType.PrivacyPolicy))
            });

        private bool isAgreeWithLoyaltyProgram;

        public bool IsAgreeWithLoyaltyProgram
        {
            get => isAgreeWithLoyaltyProgram;
            set
            {
                if (isAgreeWithLoyaltyProgram == value)
                {
                    return;
                }

                isAgreeWithLoyaltyProgram = value;
                RaisePropertyChanged(nameof(IsLoyaltyAgreementsPassed));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(IsAgreeWithLoyaltyProgram));
            }
        }

        /// <summary>
        /// The linked phrase opens the loyalty programme rules through ShowLoyatyPolicy.
        /// </summary>
        public LinkedText LoyaltyPolicyString => new LinkedText(
            "Согласен с правилами программы лояльности",
            "правилами программы лояльности",
            ShowLoyatyPolicy);

        private bool isPersonalDataProcessingPolicy;

        public bool IsPersonalDataProcessingPolicy
        {
            get => isPersonalDataProcessingPolicy;
            set
            {
                if (isPersonalDataProcessingPolicy == value)
                {
                    return;
                }

                isPersonalDataProcessingPolicy = value;
                RaisePropertyChanged(nameof(IsLoyaltyAgreementsPassed));
                RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
                RaisePropertyChanged(nameof(IsPersonalDataProcessingPolicy));
            }
        }

        /// <summary>
        /// The linked phrase opens the personal data processing policy page.
        /// </summary>
        public LinkedText PersonalDataProcessingPolicyString => new LinkedText(
            "Согласен с обработкой персональных данных",
            "с обработкой персональных данных",
            ShowPersonalDataProcessingPolicy);

        public string Title => "Регистрация";

        public bool IsLoyaltyProgramRegistration => _parameter.IsLoyaltyTrigger;

        public IObservable<Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter>
            OpenInfoPageCommand => _onShowInfoPage.Debounce();

        public IObservable<Unit> ShowCvcHintPopupCommand => _showCvcHintPopup.Debounce();

        public IObservable<Unit> ShowRegistrationWarningCommand => _showRegistrationWarning.Debounce();

        public IObservable<Unit> ShowSuccessfulLoyaltyCommand => _showSuccessfulLoyalty.Debounce();
        public IObservable<Unit> OpenCardScannerCommand => _openCardScanner.Debounce();

        public IObservable<DateOfBirthSelectionViewModel.Parameter> OnDateOfBirthChangeCommand =>
            _onDataOfBirthChange.Debounce();

        public IObservable<LoginViewModel.Parameter> OnLoginByEmailCommand => _onLoginByEmail.Debounce();

        public IObservable<Unit> NavigateToAskForExtraSafeCommand => _navigateAskForExtraSafe.Debounce();

        /// <summary>
        /// The warning is shown only in loyalty-triggered registration; otherwise the call does
        /// nothing.
        /// </summary>
        public void GoToPersonalProfileCheck()
        {
            if (IsLoyaltyProgramRegistration)
            {
                _showRegistrationWarning.OnNext(Unit.Default);
            }
        }

        /// <summary>
        /// Unlike the other command observables, this one exposes the subject directly, without
        /// Debounce.
        /// </summary>
        public IObservable<AuthOrRegisterViewModel.Parameter> RestartAuthCommand => _restartAuthSubject;

        protected override string ScreenName => "entry_reg";

        /// <summary>
        /// The order matters. The sign-up and profile-check pipelines are subscribed before any
        /// field is filled. Profile values are applied next, so cached values can overwrite them.
        /// State stays InProgress until all awaits finish.
        /// </summary>
        public async override Task Start()
        {
            State = VisualState.InProgress;

            await base.Start();

            // Sends a gender analytics event through TapOnGender for gender changes, including the
            // ones made below when fields are filled from the profile or cache.
            this.OnPropertyChanges(x => x.SelectedGender)
                .Subscribe(TapOnGender)
                .AddTo(CloseDisposable);

            // SignUp only pushes into this subject, and SignUpAsync runs through the debouncing
            // pipeline subscribed here. Subscriptions end with CloseDisposable.
            _signUpSubject
                .PerformDebouncingTask(SignUpAsync, null)
                .Subscribe()
                .AddTo(CloseDisposable);

            // Skip(1) drops the first resume signal. The deleted-profile check therefore runs
            // only when the screen is resumed again later.
            _verifyProfileSubject
                .Skip(1)
                .PerformSamplingTask(CheckProfile)
                .Subscribe()
                .AddTo(CloseDisposable);

            // The phone is always copied from the profile. The other fields are prefilled only
            // when updating an existing registration; a new registration starts them blank.
            if (_userContext.Profile != null)
            {
                _profileModel = _userContext.Profile;
                PhoneText = _profileModel.Phone;
                if (!_parameter.IsNewRegistration)
                {
                    FirstNameText = _profileModel.FirstName ?? string.Empty;
                    LastNameText = _profileModel.LastName ?? string.Empty;
                    DateOfBirth = _profileModel.Birthday;
                    SelectedGender = _profileModel.Gender;
                    EmailText = _profileModel.Email ?? string.Empty;
                }
            }

            // Loyalty-triggered registration neither saves nor restores the form cache.
            if (!IsLoyaltyProgramRegistration)
            {
                // Combines the seven cached fields into a SignUpCachedData and saves it through
                // SaveData. Text fields are throttled by 500 ms so typing doesn't save on every
                // keystroke. The subscription exists before the cache is read, so restoring values
                // below passes through the same pipeline.
                Observable.CombineLatest(
                        this.OnPropertyChanges(x => x.PhoneText),
                        this.OnPropertyChanges(x => x.FirstNameText).Throttle(TimeSpan.FromMilliseconds(500)),
                        this.OnPropertyChanges(x => x.LastNameText).Throttle(TimeSpan.FromMilliseconds(500)),
                        this.OnPropertyChanges(x => x.EmailText).Throttle(TimeSpan.FromMilliseconds(500)),
                        this.OnPropertyChanges(x => x.SelectedGender),
                        this.OnPropertyChanges(x => x.DateOfBirth),
                        this.OnPropertyChanges(x => x.IsWantToReceiveSuggestions),
                        (p, f, l, e, g, d, i) => new SignUpCachedData(p, f, l, e, g, d, i))
                    .PerformSamplingTask(SaveData)
                    .Subscribe()
                    .AddTo(CloseDisposable);

                // Awaited after the subscription above. A null result leaves the profile values in
                // place.
                var cachedData = await _authorizationCacheInteractor.GetSignUpCache();

                if (cachedData != null)
                {
                    // The cached phone is used only when the profile supplied none.
                    PhoneText ??= cachedData.PhoneText;

                    // For an existing registration the cached values replace the profile values
                    // set above; for a new registration only the phone may come from the cache.
                    if (!_parameter.IsNewRegistration)
                    {
                        FirstNameText = cachedData.FirstName;
                        LastNameText = cachedData.LastName;
                        EmailText = cachedData.EmailText;
                        SelectedGender = cachedData.SelectedGender;
                        DateOfBirth = cachedData.Birthday;
                        IsWantToReceiveSuggestions = cachedData.SubscriptionFlag;
                    }
                }
            }

            State = VisualState.Default;
        }

        /// <summary>
        /// Every resume signals _verifyProfileSubject outside loyalty registration, and the Start
        /// pipeline decides which signals lead to CheckProfile. The first-name input is then
        /// focused.
        /// </summary>
        public override async Task OnResumed()
        {
            await base.OnResumed();

            AppAnalytics.AppMetrica.TrackEvent("registrationNewAccScreenView");

            if (!IsLoyaltyProgramRegistration)
            {
                _verifyProfileSubject.OnNext(Unit.Default);
            }

            FocusFirstNameInputCommand.Trigger();
        }

        /// <summary>
        /// Tracks the tap and hands over to the pipeline from Start, which calls SignUpAsync;
        /// nothing is sent directly here.
        /// </summary>
        public void SignUp()
        {
            AppAnalytics.AppMetrica.TrackEvent("registrationNewAccScreenButtonReg");
            _signUpSubject.OnNext(Unit.Default);
        }

        public void TapOnFirstName()
        {
            AppAnalytics.Firebase.ButtonClick("entry_reg_tap_on_name");
        }

        public void TapOnLastName()
        {
            AppAnalytics.Firebase.ButtonClick("entry_reg_tap_on_2_name");
        }

        /// <summary>
        /// Passes the current date, possibly null, to the date picker page; the chosen value comes
        /// back through OnDateOfBirthSelected.
        /// </summary>
        public void TapOnDate()
        {
            AppAnalytics.Firebase.ButtonClick("entry_reg_tap_on_date");
            _onDataOfBirthChange.OnNext(new DateOfBirthSelectionViewModel.Parameter(DateOfBirth));
        }

        /// <summary>
        /// Clears the cached phone and logs out before emitting the login request, so the login
        /// screen opens without the current session. The e-mail prefills the login form.
        /// </summary>
        public void GoToLogin(string? email)
        {
            _authorizationCacheInteractor.ClearPhone();
            Logout();
            _onLoginByEmail.OnNext(new LoginViewModel.Parameter(EnterBy.Email, email: email));
        }

        public void TapOnEmail()
        {
            AppAnalytics.Firebase.ButtonClick("entry_reg_tap_on_email");
        }

        public void TapOnEmailNotifications()
        {
            AppAnalytics.Firebase.ButtonClick("entry_reg_tap_on_checkbox_notifications");
        }

        public void TapOnCardNumber()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_reg_tap_on_card_number", "entry");
        }

        public void TapOnCvv()
        {
            AppAnalytics.Firebase.ButtonClick("loyality_reg_tap_on_card_cvv", "entry");
        }

        /// <summary>
        /// The component finishes processing the number first; only then are the validity, the
        /// displayed text and the button state raised, so the view reads the updated values.
        /// </summary>
        public void OnFinishCardNumberInput()
        {
            _cardInfoComponent.OnFinishCardNumberInput();
            RaisePropertyChanged(nameof(IsCardNumberValid));
            RaisePropertyChanged(nameof(CardNumberText));
            RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
        }

        public void OnOpenCardScanner()
        {
            _openCardScanner.OnNext(Unit.Default);
        }

        /// <summary>
        /// Same sequence as OnFinishCardNumberInput, applied to the CVC.
        /// </summary>
        public void OnFinishCardCvcInput()
        {
            _cardInfoComponent.OnFinishCardCvcInput();
            RaisePropertyChanged(nameof(IsCardCvcValid));
            RaisePropertyChanged(nameof(CardCvcText));
            RaisePropertyChanged(nameof(IsSignUpButtonEnabled));
        }

        public void TapOnCvcHintIcon()
        {
            _showCvcHintPopup.OnNext(Unit.Default);
        }

        /// <summary>
        /// The setter already raises DateOfBirthText on a change. The extra raise also refreshes
        /// the text when the same date is picked again and the setter returns early.
        /// </summary>
        public void OnDateOfBirthSelected(DateTime selectedDate)
        {
            DateOfBirth = selectedDate;
            RaisePropertyChanged(nameof(DateOfBirthText));
        }

        public void Logout()
        {
            _userContext.LogOut();
        }

        private void NavigateToLoginAsk()
        {
            _infoMessageService.ShowAlert(
                string.Empty,
                "Данный e-mail уже существует в системе. Попробуйте войти по e-mail и паролю. Если не помните пароль, восстановите его",
                new[]
                {
                    new AlertButton
                    {
                        Title = "Войти по E-mail",
                        Type = ActionType.Positive,
                        Action = () => { GoToLogin(EmailText); }
                    },
                    new AlertButton
                    {
                        Title = "Отменить",
                        Type = ActionType.Negative
                    }
                });
        }

        /// <summary>
        /// Persists one snapshot of the form; called from the sampling pipeline set up in Start.
        /// </summary>
        private async Task SaveData(SignUpCachedData arg)
        {
            await _authorizationCacheInteractor.SaveSignUpCache(arg).ConfigureAwait(false);
        }

        /// <summary>
        /// A failed check is ignored silently. Only a confirmed deleted profile ends the session
        /// with a snackbar and restarts authentication in its default state.
        /// </summary>
        private async Task CheckProfile()
        {
            var (_, isFailure, isDeleted, _) = await _profileInteractor.CheckIfProfileIsDeleted();

            if (isFailure)
            {
                return;
            }

            if (isDeleted)
            {
                _infoMessageService.ShowSnackbar("Сессия завершена", SnackbarImage.Error);
                _restartAuthSubject.OnNext(new AuthOrRegisterViewModel.Parameter(AuthOrRegisterViewModel.VisualState.Default));
            }
        }

        /// <summary>
        ///     Метод обработки логики при нажатии ссылки "Политика конфидициальности"
        /// </summary>
        private void ShowPrivacyPolicy()
        {
            _onShowInfoPage.OnNext(
                new Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter(
                    InfoType.PrivacyPolicy));
        }

        /// <summary>
        /// Any value other than Male is reported as the female event.
        /// </summary>
        private void TapOnGender(Gender gender)
        {
            AppAnalytics.Firebase.ButtonClick(
                gender == Gender.Male ? "entry_reg_tap_on_male_gender" : "entry_reg_tap_on_female_gender");
        }

        private void ShowLoyatyPolicy()
        {
            _onShowInfoPage.OnNext(
                new Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter(
                    InfoType.LoyaltyPolicy));
        }

        private void ShowPersonalDataProcessingPolicy()
        {
            _onShowInfoPage.OnNext(
                new Lanmerio.Common.InfoPages.InfoPageViewModel.Parameter(
                    InfoType.PersonalDataProcessingPolicy));
        }

        /// <summary>
        /// Sends the profile, then sets up the loyalty card, then logs in. Any failure resets State
        /// to Default and stops before login. Without the profile captured in Start, it only resets
        /// State and returns.
        /// </summary>
        private async Task SignUpAsync()
        {
            _isSignupCalled = true;
            State = VisualState.InProgress;
            AppAnalytics.Firebase.ButtonClick("loyality_tap_on_reg_button");

            if (_profileModel == null)
            {
                State = VisualState.Default;
                return;
            }

            // A new registration sends a fresh model, which is merged with the existing profile in
            // SendProfileInfoAsync; otherwise the loaded profile is filled and sent.
            var profileToSend = _parameter.IsNewRegistration ? new ProfileModel() : _profileModel;

            var sendProfileResult = await SendProfileInfoAsync(profileToSend);
            if (sendProfileResult.IsFailure)
            {
                State = VisualState.Default;

                // An e-mail that belongs to another account gets its own snackbar; every other
                // error goes to the default handler with a generic fallback.
                if (sendProfileResult.Error is EmailOfAnotherAccountError)
                {
                    _infoMessageService.ShowSnackbar(EmailAlreadyRegistredError, SnackbarImage.Error);
                }
                else
                {
                    HandleProfileSendError(sendProfileResult.Error);
                }

                // The error id is the error type name and its message joined by a colon; a null
                // message becomes empty.
                AppAnalytics.AppMetrica.TrackEvent("registrationNewAccScreenNieventError", (
                    "errorId", sendProfileResult.Error.GetType().Name + ": " + (sendProfileResult.Error.Message ?? string.Empty)));
                return;
            }

            // A false result means a snackbar was already shown inside the method, so only State
            // is reset here.
            if (!await RolloutLoyaltyCardIfNeeded(sendProfileResult))
            {
                State = VisualState.Default;
                return;
            }

            AppAnalytics.AppMetrica.TrackEvent("registrationNewAccScreenNieventSuccess");

            SendProfileInfoToAnalytics();
            // Login is awaited before the card and flags are set on the user context, and
            // navigation comes last, after State returns to Default.
            await _userContext.LogIn();
            State = VisualState.Default;

            _userContext.LoyaltyCard = _cardInfoComponent.Entity;
            _userContext.IsAuthorizedAcrossRegistration = true;
            loyaltyPersonalizedGreetingsManager.SetGreetingShouldBeShown(true);
            NavigateAfterSignup();
        }

        private void TrimOddSpace()
        {
        }

        /// <summary>
        /// Trims trailing whitespace from the name and e-mail fields through their setters, so the
        /// form shows the sent values. It copies the fields into the request, adds subscriptions,
        /// and then either creates and merges a new profile or updates the existing one.
        /// </summary>
        private async Task<Result<ProfileModel, DomainError>> SendProfileInfoAsync(ProfileModel requestProfile)
        {
            FirstNameText = FirstNameText.RemoveOddWhiteSpaceInTheEndIfExists();
            LastNameText = LastNameText.RemoveOddWhiteSpaceInTheEndIfExists();
            EmailText = EmailText.RemoveOddWhiteSpaceInTheEndIfExists();

            requestProfile.FirstName = FirstNameText;
            requestProfile.LastName = LastNameText;
            requestProfile.Email = EmailText;
            requestProfile.Gender = SelectedGender;
            requestProfile.Birthday = DateOfBirth;

            // Subscriptions are added only when the box is ticked and the types load; a failure to
            // load them is skipped and sign-up continues without them.
            if (IsWantToReceiveSuggestions)
            {
                var subscriptionsResult = await _profileInteractor.GetSubscriptionTypes();

                if (subscriptionsResult.IsSuccess)
                {
                    // Adds one subscription for each communication type the profile doesn't have
                    // yet, so repeated sign-up attempts add no duplicates. The type is the entry
                    // with id 1, or a local stand‑in model with id 1 when the list has none.
                    requestProfile.Subscribes ??= new List<SubscriptionModel>();
                    requestProfile.Subscribes.AddRange(
                        subscriptionsResult.Value.SubscriptionCommTypes
                            .Where(commType =>
                                !requestProfile.Subscribes.Any(x => x.CommunicationType.Id == commType.Id))
                            .Select(commType => new SubscriptionModel
                            {
                                Id = null,
                                Type = subscriptionsResult.Value.SubscriptionTypes.FirstOrDefault(x => x.Id == 1)
                                       ?? new SubscriptionTypeModel { Id = 1, Title = "Общая" },
                                StartDate = DateTime.UtcNow,
                                EndDate = null,
                                CommunicationType = new SubscriptionCommunicationModel(commType.Id, commType.Title)
                            }));
                }
            }

            // The loyalty flag is only ever set here, never cleared; a non-loyalty flow leaves the
            // model's existing flag untouched.
            if (IsLoyaltyProgramRegistration)
            {
                requestProfile.LoyaltyFlag = true;
            }

            // New registration: an empty profile is created once and then merged with the filled
            // request together with the context's profile. A failed creation returns its error
            // before _newProfileWasCreated is set, so the next attempt tries again.
            if (_parameter.IsNewRegistration)
            {
                if (!_newProfileWasCreated)
                {
                    var result = await _profileInteractor.CreateNewProfile();

                    if (result.IsFailure)
                    {
                        return Result.Failure<ProfileModel, DomainError>(result.Error);
                    }
                }

                _newProfileWasCreated = true;

                var mergeResult =
                    await _profileInteractor.MergeAndUpdateNewEmptyAndFilledProfile(
                        requestProfile, _userContext.Profile);

                return mergeResult.IsSuccess
                    ? mergeResult
                    : Result.Failure<ProfileModel, DomainError>(mergeResult.Error);
            }

            // The update result is rewrapped into the same Result type the merge branch returns.
            var updateProfileResult = await _profileInteractor.UpdateProfile(requestProfile);

            return updateProfileResult.IsSuccess
                ? Result.Success<ProfileModel, DomainError>(updateProfileResult.Value)
                : Result.Failure<ProfileModel, DomainError>(updateProfileResult.Error);
        }

        /// <summary>
        /// Employees get the home page plus the extra security prompt; everyone else gets the
        /// success screen, which is told whether a plastic card was attached.
        /// </summary>
        private void NavigateAfterSignup()
        {
            if (_userContext.Profile?.IsLanmerioEmployee ?? false)
            {
                _infoMessageService.ShowHomePage();
                _navigateAskForExtraSafe.OnNext(Unit.Default);
                return;
            }

            _infoMessageService.ShowSuccessfulSignUp(new SuccessfulSignUpViewModel.Parameter()
                { ExistsPlasticCard = _isPlasticCardOwnershipChecked });
        }

        /// <summary>
        /// The default handler gets the first chance; the generic snackbar appears only when it
        /// doesn't handle the error.
        /// </summary>
        private void HandleProfileSendError(DomainError error)
        {
            if (_defaultPersonalCabinetErrorHandler.TryHandleError(error))
            {
                return;
            }

            _infoMessageService.ShowSnackbar(
                "Произошла ошибка. Пожалуйста, повторите попытку позже.",
                SnackbarImage.Error);
        }

        /// <summary>
        /// Returns true when the card step succeeded or needed nothing, false after showing an
        /// error snackbar. The Plastic branch reissues when the context has a card whose status is
        /// not Virtual, including status None; otherwise it enrolls the entered card. The virtual
        /// branch reissues only for a card that is neither None nor Virtual, and otherwise enrolls
        /// a virtual card. A null card fails both patterns and leads to enrollment.
        /// </summary>
        private async Task<bool> RolloutLoyaltyCardIfNeeded(Result<ProfileModel, DomainError> sendProfileResult)
        {
            if (CardRolloutType == LoyaltyCardRolloutType.Plastic)
            {
                Result<Unit, DomainError> rolloutCardResult;

                if (_userContext.LoyaltyCard is { CardStatus: not LoyaltyCardStatus.Virtual })
                {
                    rolloutCardResult = await _loyaltyCardManager.BlockAndReissueCardAsync(
                        _cardInfoComponent.CardNumberText,
                        _cardInfoComponent.CardCvcText);
                }
                else
                {
                    var enrollmentResult = await _loyaltyCardManager.EnrollPlasticCard(_cardInfoComponent.Entity);
                    // The enrollment result and the subscription flag are passed on whether or not
                    // the enrollment succeeded; failure is checked afterwards.
                    _loymaxPushTokenService.SaveLoyaltyIdFromEnrollment(enrollmentResult,
                        IsWantToReceiveSuggestions);
                    rolloutCardResult = enrollmentResult.IsSuccess 
                        ? CSharpFunctionalExtensions.Result.Success<Unit, DomainError>(Unit.Default)
                        : CSharpFunctionalExtensions.Result.Failure<Unit, DomainError>(enrollmentResult.Error);
                }

                // An invalid number or CVC gets a specific message; any other failure falls
                // through to the generic one below.
                if (rolloutCardResult.IsFailure && rolloutCardResult.Error is CvvOrCardNumberInvalid)
                {
                    _infoMessageService.ShowSnackbar(
                        "Некорректный номер карты или CVV-код",
                        SnackbarImage.Error);
                    return false;
                }

                if (rolloutCardResult.IsFailure)
                {
                    _infoMessageService.ShowSnackbar(
                        "Произошла ошибка. Пожалуйста, повторите попытку позже.",
                        SnackbarImage.Error);
                    return false;
                }

                return true;
            }

            if (_userContext.LoyaltyCard is
                {
                    CardStatus: not LoyaltyCardStatus.None and not LoyaltyCardStatus.Virtual
                })
            {
                // Reissue with no number or CVC, since a virtual rollout has no card data to send.
                var rolloutCardResult = await _loyaltyCardManager.BlockAndReissueCardAsync(null, null);

                if (rolloutCardResult.IsFailure)
                {
                    _infoMessageService.ShowSnackbar(
                        "Произошла ошибка. Пожалуйста, повторите попытку позже.",
                        SnackbarImage.Error);
                    return false;
                }
            }
            else
            {
                var enrollmentResult = await _loyaltyCardManager.EnrollVirtualCard();
                _loymaxPushTokenService.SaveLoyaltyIdFromEnrollment(enrollmentResult,
                    IsWantToReceiveSuggestions);

                if (enrollmentResult.IsFailure)
                {
                    _infoMessageService.ShowSnackbar(
                        "Произошла ошибка. Пожалуйста, повторите попытку позже.",
                        SnackbarImage.Error);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Registers the client with the subscription flag without awaiting, so a slow or failing
        /// call doesn't block navigation after sign-up; with no profile it does nothing.
        /// </summary>
        private void SendProfileInfoToAnalytics()
        {
            if (_userContext.Profile == null)
            {
                return;
            }

            AppAnalytics.MindboxSdk.RegisterClientAsync(_userContext, IsWantToReceiveSuggestions)
                .SafeFireAndForget();
        }

        /// <summary>
        /// Navigation input for this screen. CardRolloutType is copied into the view model's
        /// rollout type in the constructor and decides the initial state of the plastic card
        /// checkbox.
        /// </summary>
        public class Parameter
        {
            public Parameter(bool isNewRegistration, bool isLoyaltyTrigger = false)
            {
                IsNewRegistration = isNewRegistration;
                IsLoyaltyTrigger = isLoyaltyTrigger;
            }

            public bool IsNewRegistration { get; }

            public bool IsLoyaltyTrigger { get; }
            
            public LoyaltyCardRolloutType CardRolloutType { get; set; }

            public LoyaltyCardReattachType ReattachType { get; set; }
        }
    }
}
