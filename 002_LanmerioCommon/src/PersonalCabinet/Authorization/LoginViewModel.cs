/*
 * Drives a login screen that signs a user in by phone, handing off to PIN entry, or by e-mail and
 * password, and reports navigation to the view through observable streams. Start wires property
 * changes and the internal button subjects to async handlers, then fills the phone and e-mail
 * fields from the authorization cache or the incoming Parameter. An e-mail login first trades the
 * credentials for a token and then logs in with that token. Success runs the loyalty-card checks
 * in NavigateAfterLogin, while failures go through HandleLoginByEmailError to a message, a
 * phone-confirmation screen or binding a known phone token to the e-mail. Password recovery shares
 * the busy State and then disables its button for ten seconds.
 */
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using CSharpFunctionalExtensions;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class LoginViewModel : ScreenViewModel
{
    /// <summary>
    /// LoginRegister is an alias with the same underlying value as Default, so comparing State
    /// against either gives the same result.
    /// </summary>
    public enum VisualState
    {
        Default,
        InProgress,
        LoginRegister = Default
    }

    /// <summary>
    /// Inputs for opening the screen: the initial tab, an optional origin, phone credentials used
    /// when an unconfirmed phone must be bound to the e-mail, and an e-mail that overrides the
    /// cached one.
    /// </summary>
    public class Parameter(EnterBy enterBy, CameFrom? cameFrom = null, UserPhoneCredentionals? userPhoneCredentionals = null, string? email = null)
    {
        public EnterBy EnterBy { get; } = enterBy;

        public CameFrom? CameFrom { get; } = cameFrom;

        public UserPhoneCredentionals? UserPhoneCredentionals { get; } = userPhoneCredentionals;
        public string? Email { get; } = email;
    }

    /// <summary>
    /// PhoneNotFound is the only value; the constructor checks it to blank the password helper
    /// text.
    /// </summary>
    public enum CameFrom
    {
        PhoneNotFound
    }

    /// <summary>
    /// Each Subject below is a one-way channel to the view: a method pushes a value with OnNext,
    /// and a matching public IObservable property exposes it.
    /// </summary>
    private readonly Subject<InfoPageViewModel.Parameter> _onPrivacyPolicy = new Subject<InfoPageViewModel.Parameter>();

    /// <summary>
    /// This subject and _recoverPasswordSubject are internal triggers: Start pipes them through
    /// PerformDebouncingTask into LoginByEmailAsync and RecoverPasswordAsync, so the public button
    /// methods only push a Unit.
    /// </summary>
    private readonly Subject<Unit> _loginByEmailSubject = new();

    private readonly Subject<Unit> _recoverPasswordSubject = new();

    private readonly Subject<Unit> _focusPhoneInputSubject = new();

    private readonly Subject<VerifyPinViewModel.Parameter> _navigateToPinEnter = new();

    private readonly Subject<ConfirmPhoneViewModel.Parameter> _confirmPhone = new();

    private readonly LoginViewModel.Parameter _parameter;

    private readonly AuthorizationCacheInteractor _authorizationCacheInteractor;

    private readonly PinInteractor _pinInteractor;

    private readonly EmailInteractor _emailInteractor;

    private readonly ProfileInteractor _profileInteractor;

    private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;

    private readonly IInfoMessageService _infoMessageService;

    private readonly ITokenService _tokenService;

    private readonly IUserContext _userContext;

    private readonly ILoyaltyCardManager _loyaltyCardManager;

    private readonly Subject<AuthOrRegisterViewModel.Parameter> _openAuthOrRegisterScreen = new();

    private readonly Subject<SignUpViewModel.Parameter> _openCardRolloutScreen = new();

    private readonly Subject<Unit> _openCardBlockedScreen = new();

    private readonly ILoyaltyManager _loyaltyManager;

    /// <summary>
    /// Starts as InProgress and becomes Default on the first OnResumed; the e-mail login and
    /// recovery handlers then switch it around their network calls.
    /// </summary>
    private LoginViewModel.VisualState _state = LoginViewModel.VisualState.InProgress;

    private EnterBy _tab;

    /// <summary>
    /// Makes the switch of State to Default in OnResumed happen only once per instance.
    /// </summary>
    private bool _iOSHackApplied;

    private string _phoneText = string.Empty;

    private string _emailText = string.Empty;

    private string _passwordText = string.Empty;

    private bool _canLoginByPhone;

    private string _passwordHelperText;

    /// <summary>
    /// True for ten seconds after a successful recovery request, which turns
    /// IsResetPasswordButtonEnabled off.
    /// </summary>
    private bool _isResetPasswordOnCooldown;

    public string Title => "Войти";

    public string CloseString => "Закрыть";

    public string DoneString => "Готово";

    public string LoginByPhoneTitle => "По телефону";

    public string LoginByEmailTitle => "По e-mail";

    public LoginViewModel.VisualState State
    {
        get
        {
            return _state;
        }
        private set
        {
            Set(ref _state, value, "State");
        }
    }

    public EnterBy Tab
    {
        get
        {
            return _tab;
        }
        set
        {
            Set(ref _tab, value, "Tab");
        }
    }

    /// <summary>
    /// Has only a getter and the constructor sets it to false, so the switch stays hidden for this
    /// model.
    /// </summary>
    public bool IsEmailPhoneSwitchVisible { get; }

    public IObservable<Unit> FocusPhoneInputCommand => _focusPhoneInputSubject;

    /// <summary>
    /// The privacy-policy, auth-or-register, card-rollout and card-blocked streams pass through
    /// Debounce(300); the phone-focus, PIN and phone-confirmation streams are exposed without it.
    /// </summary>
    public IObservable<InfoPageViewModel.Parameter> OpenPrivacyPolicyCommand => _onPrivacyPolicy.Debounce(300);

    public IObservable<AuthOrRegisterViewModel.Parameter> OpenAuthOrRegisterCommand => _openAuthOrRegisterScreen.Debounce(300);

    public IObservable<SignUpViewModel.Parameter> OpenCardRolloutCommand => _openCardRolloutScreen.Debounce(300);

    public IObservable<Unit> OpenCardBlockedCommand => _openCardBlockedScreen.Debounce(300);

    public LoginViewModel(LoginViewModel.Parameter parameter, AuthorizationCacheInteractor authorizationCacheInteractor, PinInteractor pinInteractor, EmailInteractor emailInteractor, ProfileInteractor profileInteractor, DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler, IInfoMessageService infoMessageService, ITokenService tokenService, IUserContext userContext, ILoyaltyCardManager loyaltyCardManager, ILoyaltyManager loyaltyManager)
    {
        _parameter = parameter;
        // Tab starts on the requested login method and can be changed later by the view through
        // its public setter.
        Tab = parameter.EnterBy;
        IsEmailPhoneSwitchVisible = false;
        // When the user arrives from PhoneNotFound, the helper text is empty; any other origin,
        // including none, gets the explanatory text.
        PasswordHelperText = (parameter.CameFrom != CameFrom.PhoneNotFound) ? "Введите пароль, который вы ранее использовали для входа на сайт lanmerio.ru" : string.Empty;
        _authorizationCacheInteractor = authorizationCacheInteractor;
        _pinInteractor = pinInteractor;
        _emailInteractor = emailInteractor;
        _profileInteractor = profileInteractor;
        _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
        _infoMessageService = infoMessageService;
        _tokenService = tokenService;
        _userContext = userContext;
        _loyaltyCardManager = loyaltyCardManager;
        _loyaltyManager = loyaltyManager;
    }

    private void ShowPrivacyPolicy()
    {
        _onPrivacyPolicy.OnNext(new InfoPageViewModel.Parameter(InfoType.PrivacyPolicy));
    }

    public override async Task Start()
    {
        await base.Start().ConfigureAwait(continueOnCapturedContext: true);
        // Skip(1) drops the first value the change stream emits, so only later edits of EmailText
        // reach SaveEmail through PerformSamplingTask; PhoneText below is handled the same way.
        this.OnPropertyChanges((LoginViewModel p) => p.EmailText)
            .Skip(1)
            .PerformSamplingTask(SaveEmail)
            .Subscribe()
            .AddTo(CloseDisposable);
        this.OnPropertyChanges((LoginViewModel p) => p.PhoneText)
            .Skip(1)
            .PerformSamplingTask(SavePhone)
            .Subscribe()
            .AddTo(CloseDisposable);
        // The subscriptions are tied to CloseDisposable, so the handlers stop when the screen
        // closes.
        _loginByEmailSubject.PerformDebouncingTask(LoginByEmailAsync)
            .Subscribe()
            .AddTo(CloseDisposable);
        _recoverPasswordSubject.PerformDebouncingTask(RecoverPasswordAsync)
            .Subscribe()
            .AddTo(CloseDisposable);
        // The cached values are loaded only after the subscriptions exist.
        string phoneText = await _authorizationCacheInteractor.GetPhone().ConfigureAwait(continueOnCapturedContext: true);
        PhoneText = phoneText;
        // A non-empty Email from the Parameter wins; the cache is read only when it is null or
        // empty. The local phoneText variable is reused to hold the e-mail.
        phoneText = (string.IsNullOrEmpty(_parameter.Email) ? (await _authorizationCacheInteractor.GetEmail().ConfigureAwait(continueOnCapturedContext: true)) : _parameter.Email);
        EmailText = phoneText;
    }

    public void CloseClicked()
    {
        // Closing sends the user to the auth-or-register screen in its Default state instead of
        // just dismissing this one.
        _openAuthOrRegisterScreen.OnNext(new AuthOrRegisterViewModel.Parameter(AuthOrRegisterViewModel.VisualState.Default));
    }

    public override async Task OnResumed()
    {
        await base.OnResumed().ConfigureAwait(continueOnCapturedContext: true);
        if (!_iOSHackApplied)
        {
            _iOSHackApplied = true;
            State = VisualState.Default;
        }
        // This checks the Parameter's EnterBy rather than the current Tab, so focus is requested
        // on every resume of a screen that opened on the phone tab.
        if (_parameter.EnterBy == EnterBy.Phone)
        {
            _focusPhoneInputSubject.OnNext(Unit.Default);
        }
    }

    public string PhonePlaceholder => "+7 (ХХХ) ХХХ-ХХ-ХХ";

    public string PhoneText
    {
        get
        {
            return _phoneText;
        }
        set
        {
            // The comparison ignores case, so an edit that only changes letter case is not stored
            // or announced.
            if (!string.Equals(_phoneText, value, StringComparison.InvariantCultureIgnoreCase))
            {
                Set(ref _phoneText, value, "PhoneTextFormatted", "PhoneText");
            }
        }
    }

    /// <summary>
    /// The digits typed into the mask get a leading 7; for example, PhoneText "9001234567" gives
    /// "79001234567".
    /// </summary>
    private string PhoneTextFormatted => $"7{PhoneText}";

    public string PhoneMask => PersonalCabinetConstants.PhoneMask;

    public string ReceiveSmsButton => "Получить код";

    public bool CanLoginByPhone
    {
        get
        {
            return _canLoginByPhone;
        }
        set
        {
            // The analytics event fires only on a false-to-true change, not on every assignment of
            // true.
            if (!_canLoginByPhone && value)
            {
                AppAnalytics.AppMetrica.TrackEvent("authorisationPhone");
            }
            _canLoginByPhone = value;
            // The notification is raised on every assignment, even when the value does not change.
            RaisePropertyChanged("CanLoginByPhone");
        }
    }

    /// <summary>
    /// The template's {0} slot, the link text and ShowPrivacyPolicy go to LinkedText; the callback
    /// pushes the privacy-policy parameter to OpenPrivacyPolicyCommand.
    /// </summary>
    public LinkedText PhoneLegalString => new LinkedText("Нажимая на кнопку «" + ReceiveSmsButton + "», вы соглашаетесь с {0} и даете согласие на обработку ваших персональных данных", "Политикой конфиденциальности", ShowPrivacyPolicy);

    public IObservable<VerifyPinViewModel.Parameter> NavigateToPinCommand => _navigateToPinEnter;

    public override Task OnPaused()
    {
        // The password is cleared whenever the screen pauses, which also re-evaluates
        // CanLoginByEmail.
        PasswordText = string.Empty;
        return base.OnPaused();
    }

    public void LoginByPhone()
    {
        AppAnalytics.Firebase.ButtonClick("entry_tap_on_receive_code");
        // The PIN screen receives the number with its leading 7, not the raw PhoneText.
        _navigateToPinEnter.OnNext(new VerifyPinViewModel.Parameter(VerifyPinViewModel.CameFrom.Login, PhoneTextFormatted, null, "Войти"));
    }

    private async Task SavePhone(string phone)
    {
        await _authorizationCacheInteractor.SavePhone(phone).ConfigureAwait(continueOnCapturedContext: false);
    }

    public string EmailText
    {
        get
        {
            return _emailText;
        }
        set
        {
            if (!string.Equals(_emailText, value, StringComparison.InvariantCultureIgnoreCase))
            {
                // CanLoginByEmail and IsResetPasswordButtonEnabled are named in the Set call
                // because both are computed from EmailText and store nothing of their own.
                Set(ref _emailText, value, "IsResetPasswordButtonEnabled", "CanLoginByEmail", "EmailText");
            }
        }
    }

    public string PasswordText
    {
        get
        {
            return _passwordText;
        }
        set
        {
            // Unlike the e-mail and phone fields, the password uses an ordinal comparison, so a
            // change of case counts as a new value.
            if (!string.Equals(_passwordText, value, StringComparison.Ordinal))
            {
                Set(ref _passwordText, value, "CanLoginByEmail", "PasswordText");
            }
        }
    }

    public string EmailPlaceholder => "E-mail";

    public string PasswordHelperText
    {
        get
        {
            return _passwordHelperText;
        }
        private set
        {
            if (!string.Equals(_passwordHelperText, value, StringComparison.InvariantCultureIgnoreCase))
            {
                Set(ref _passwordHelperText, value, "PasswordHelperText");
            }
        }
    }

    public string PasswordPlaceholder => "Пароль";

    public string LoginButton => "Войти";

    public string ResetPasswordButton => "Восстановить пароль";

    public string PhoneLabelText => "Номер телефона";

    /// <summary>
    /// The button needs both an e-mail that AuthValidationHelper accepts and no running cooldown.
    /// </summary>
    public bool IsResetPasswordButtonEnabled => !IsResetPasswordOnCooldown && AuthValidationHelper.IsValidEmail(EmailText);

    private bool IsResetPasswordOnCooldown
    {
        get
        {
            return _isResetPasswordOnCooldown;
        }
        set
        {
            if (_isResetPasswordOnCooldown != value)
            {
                Set(ref _isResetPasswordOnCooldown, value, "IsResetPasswordButtonEnabled", "IsResetPasswordOnCooldown");
            }
        }
    }

    /// <summary>
    /// The password needs at least five characters: "abcd" gives false, "abcde" gives true, and a
    /// null password gives false because the lifted comparison with null is false.
    /// </summary>
    public bool CanLoginByEmail => AuthValidationHelper.IsValidEmail(EmailText) && PasswordText?.Length >= 5;

    public LinkedText EmailLegalString => new LinkedText("Нажимая на кнопку «" + LoginButton + "», вы соглашаетесь с {0} и даете согласие на обработку ваших персональных данных", "Политикой конфиденциальности", ShowPrivacyPolicy);

    public IObservable<ConfirmPhoneViewModel.Parameter> OpenConfirmationScreenCommand => _confirmPhone;

    public void LoginByEmail()
    {
        _loginByEmailSubject.OnNext(Unit.Default);
    }

    public void RecoverPassword()
    {
        _recoverPasswordSubject.OnNext(Unit.Default);
    }

    private async Task LoginByEmailAsync()
    {
        // The State is set to InProgress here, but only the failure paths return it to Default; on
        // success it stays InProgress while NavigateAfterLogin runs.
        State = VisualState.InProgress;
        AppAnalytics.Firebase.ButtonClick("entry_email_tap_on_entry");
        // Step one exchanges the e-mail and password for a token; a failure here has no token, so
        // the error handler gets a null emailToken80.
        Result<TokenModel, DomainError> loginByEmailResult = await _tokenService.Token80ByEmail(EmailText, PasswordText);
        if (loginByEmailResult.IsFailure)
        {
            await HandleLoginByEmailError(loginByEmailResult.Error).ConfigureAwait(continueOnCapturedContext: true);
            State = VisualState.Default;
            return;
        }
        // Step two logs in with the token from step one.
        Result<Unit, DomainError> result = await _emailInteractor.LoginByEmail(loginByEmailResult.Value.Token).ConfigureAwait(continueOnCapturedContext: true);
        if (result.IsSuccess)
        {
            await NavigateAfterLogin();
        }
        else
        {
            // The token is passed on so an UnconfirmedPhoneError can carry it to the
            // phone-confirmation screen.
            await HandleLoginByEmailError(result.Error, loginByEmailResult.Value.Token).ConfigureAwait(continueOnCapturedContext: true);
            State = VisualState.Default;
        }
    }

    private async Task BindPhoneToEmail(string phoneToken80, string email, string pass)
    {
        // The phone token from the Parameter and the typed e-mail and password are sent together
        // to link the two identities.
        Result<TokenModel, DomainError> bindResult = await _tokenService.BindPhoneToEmail(phoneToken80, email, pass).ConfigureAwait(continueOnCapturedContext: true);
        if (bindResult.IsFailure)
        {
            DomainError err = bindResult.Error;
            // The default handler gets the first chance; only errors it declines get the messages
            // below.
            if (!_defaultPersonalCabinetErrorHandler.TryHandleError(err))
            {
                if (!(err is TemporarilyBlockedAccountError))
                {
                    if (err is BlockedAccountError)
                    {
                        _infoMessageService.ShowBlockedAccountError();
                    }
                    else
                    {
                        _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.");
                    }
                }
                else
                {
                    _infoMessageService.ShowSnackbar(err.ToString());
                }
            }
        }
        else
        {
            // A successful bind logs the user context in and shows the success screen directly,
            // without the loyalty-card checks of NavigateAfterLogin.
            await _userContext.LogIn().ConfigureAwait(continueOnCapturedContext: true);
            _infoMessageService.ShowSuccessfulLogin();
        }
    }

    private async Task RecoverPasswordAsync()
    {
        State = VisualState.InProgress;
        AppAnalytics.Firebase.ButtonClick("entry_email_tap_on_restore_password");
        Result<Unit, DomainError> resetPasswordResult = await _profileInteractor.RecoverPassword(EmailText).ConfigureAwait(continueOnCapturedContext: true);
        // State returns to Default before the result is examined, so both outcomes leave the
        // screen idle.
        State = VisualState.Default;
        if (resetPasswordResult.IsSuccess)
        {
            _infoMessageService.ShowSnackbar("Запрос на восстановление пароля отправлен.");
            // The cooldown is set before the timer starts so the button is disabled at once.
            IsResetPasswordOnCooldown = true;
            // A single timer tick after ten seconds lifts the cooldown; tying it to
            // CloseDisposable ends it if the screen closes first.
            Observable.Timer(TimeSpan.FromSeconds(10.0)).Take(1).Subscribe(delegate
            {
                IsResetPasswordOnCooldown = false;
            }).AddTo(CloseDisposable);
        }
        else
        {
            _infoMessageService.ShowSnackbar(resetPasswordResult.Error.Message);
        }
    }

    private async Task SaveEmail(string email)
    {
        await _authorizationCacheInteractor.SaveEmail(email).ConfigureAwait(continueOnCapturedContext: false);
    }

    private async Task NavigateAfterLogin()
    {
        // This is set before any loyalty checks, so it holds on every path below.
        _userContext.IsSignupWasShown = true;
        // When a silent rollout is needed, a virtual card is enrolled and the success screen is
        // shown even if enrollment fails; the card-state checks below are then skipped.
        if (await _loyaltyCardManager.IsCardSilentRolloutNeeded().ConfigureAwait(continueOnCapturedContext: true))
        {
            if (!(await _loyaltyCardManager.EnrollVirtualCard().ConfigureAwait(continueOnCapturedContext: true)).IsSuccess)
            {
                _infoMessageService.ShowSnackbar("Произошла неизвестная ошибка");
            }
            _infoMessageService.ShowSuccessfulLogin(new SuccessfulLoginViewModel.Parameter(null));
            return;
        }
        // NotRollout opens the card rollout screen as an existing registration, Blocked opens the
        // blocked-card screen, and any other state goes straight to the success message.
        switch (await _loyaltyCardManager.GetCardState().ConfigureAwait(continueOnCapturedContext: true))
        {
            case LoyaltyCardState.NotRollout:
                _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(isNewRegistration: false));
                break;
            case LoyaltyCardState.Blocked:
                _openCardBlockedScreen.OnNext(Unit.Default);
                break;
            default:
                _infoMessageService.ShowSuccessfulLogin();
                break;
        }
    }

    private async Task HandleLoginByEmailError(DomainError error, string? emailToken80 = null)
    {
        // The default handler goes first; only errors it declines go through the type checks
        // below.
        if (_defaultPersonalCabinetErrorHandler.TryHandleError(error))
        {
            return;
        }
        if (!(error is UnconfirmedPhoneError))
        {
            // IncorrectLoginOrPasswordError shows its own Message, falling back to a fixed text
            // when that is null.
            if (!(error is IncorrectLoginOrPasswordError incorrectLoginOrPasswordError))
            {
                if (!(error is TemporarilyBlockedAccountError))
                {
                    if (!(error is BlockedAccountError))
                    {
                        _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.");
                    }
                    else
                    {
                        _infoMessageService.ShowBlockedAccountError();
                    }
                }
                else
                {
                    // A temporarily blocked account shows the error's ToString text, whereas a
                    // permanently blocked one gets the dedicated blocked-account dialog.
                    _infoMessageService.ShowSnackbar(error.ToString());
                }
            }
            else
            {
                _infoMessageService.ShowSnackbar(incorrectLoginOrPasswordError.Message ?? "Неверно указан e-mail или пароль");
            }
        }
        else if (_parameter.UserPhoneCredentionals != null)
        {
            // An unconfirmed phone with phone credentials already in the Parameter is resolved by
            // binding that phone token to the typed e-mail and password.
            await BindPhoneToEmail(_parameter.UserPhoneCredentionals.PhoneToken80, EmailText, PasswordText);
        }
        else
        {
            // Without phone credentials, the confirmation screen receives the e-mail, password and
            // token, and the token is null when the first login step failed.
            _confirmPhone.OnNext(new ConfirmPhoneViewModel.Parameter(new UserEmailCredentionals(EmailText, PasswordText, emailToken80)));
        }
    }
}
