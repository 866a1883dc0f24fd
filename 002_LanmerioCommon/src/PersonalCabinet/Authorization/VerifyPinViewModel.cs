using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.PersonalCabinet.Authorization.Managers;
using Lanmerio.Common.PersonalCabinet.DomainModels;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.Sms;
using static Lanmerio.Common.Analytics.AppAnalytics;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

/// <summary>
/// Sign-in by phone: sends an SMS code to the phone, checks the code the user types (or that an
/// incoming SMS fills in) and leads on by what the account turns out to be. A new request for a
/// code is frozen for a while after each one (see PinRetryFreezeManager).
/// </summary>
public class VerifyPinViewModel : ScreenViewModel, ISmsRetrieverListener
{
    public enum CameFrom
    {
        Login,
        Register,
        ConfirmPhoneForEmail
    }

    public enum VisualState
    {
        CodeLabelsVisible,
        CountdownVisible
    }

    public class Parameter
    {
        public Parameter(CameFrom from, string phone, UserEmailCredentionals userEmailCredentionals, string title)
        {
            From = from;
            Phone = phone;
            UserEmailCredentionals = userEmailCredentionals;
            Title = title;
        }

        public CameFrom From { get; }

        public string Phone { get; }

        /// <summary>
        /// The e-mail account the phone is to be bound to; set only for ConfirmPhoneForEmail.
        /// </summary>
        public UserEmailCredentionals UserEmailCredentionals { get; }

        public string Title { get; }
    }

    private readonly Parameter _parameter;
    private readonly PinInteractor _pinInteractor;
    private readonly ITokenService _tokenService;
    private readonly IUserContext _userContext;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly PinRetryFreezeManager _pinRetryFreezeManager;
    private readonly DefaultPersonalCabinetErrorHandler _errorHandler;
    private readonly IInfoMessageService _infoMessageService;
    private readonly ISmsRetriever _smsRetriever;

    private VisualState _state = VisualState.CodeLabelsVisible;
    private string _pinText = string.Empty;
    private bool _canRequestPin = true;
    private string _pinRequestCountDown;
    private bool _isVerifying;
    private IDisposable _countdown;

    public VerifyPinViewModel(
        Parameter parameter,
        PinInteractor pinInteractor,
        ITokenService tokenService,
        IUserContext userContext,
        ILoyaltyCardManager loyaltyCardManager,
        PinRetryFreezeManager pinRetryFreezeManager,
        DefaultPersonalCabinetErrorHandler errorHandler,
        IInfoMessageService infoMessageService,
        ISmsRetriever smsRetriever,
        IDeviceService deviceService)
    {
        _parameter = parameter;
        _pinInteractor = pinInteractor;
        _tokenService = tokenService;
        _userContext = userContext;
        _loyaltyCardManager = loyaltyCardManager;
        _pinRetryFreezeManager = pinRetryFreezeManager;
        _errorHandler = errorHandler;
        _infoMessageService = infoMessageService;
        _smsRetriever = smsRetriever;
        // Like the phone change screen: the SMS hash is asked for on Android devices other than
        // Huawei.
        NeedHash = deviceService.IsAndroid && !deviceService.IsHuawei;

        // Typing only moves the screen back to the code labels; the complete code arrives through
        // PinText.
        PinTextChangedCommand
            .Subscribe(_ => State = VisualState.CodeLabelsVisible)
            .AddTo(CloseDisposable);
    }

    protected override string ScreenName => "verify_pin";

    public bool NeedHash { get; }

    public string Title => _parameter.Title;

    public string CloseString => "Закрыть";

    public string Header => "Введите код из SMS";

    public string PinHint => "Код";

    public AttributedText VerificationLabel =>
        new("Код отправлен на номер {0}", PhoneHelper.FormatPhone(_parameter.Phone));

    public string RequestCodeButtonTitle => "Получить новый код";

    public string UserCantEnter => "Не приходит SMS?";

    public VisualState State
    {
        get => _state;
        private set => Set(ref _state, value);
    }

    public bool CanRequestPin
    {
        get => _canRequestPin;
        private set => Set(ref _canRequestPin, value);
    }

    public string PinRequestCountDown
    {
        get => _pinRequestCountDown;
        private set => Set(ref _pinRequestCountDown, value);
    }

    /// <summary>
    /// The code entered; longer input is cut to the code length, and a complete code is checked at
    /// once.
    /// </summary>
    public string PinText
    {
        get => _pinText;
        set
        {
            value ??= string.Empty;
            var pin = value.Length > PersonalCabinetConstants.PinCodeLength
                ? value.Substring(0, PersonalCabinetConstants.PinCodeLength)
                : value;

            if (!Set(ref _pinText, pin) || pin.Length != PersonalCabinetConstants.PinCodeLength)
                return;

            VerifyPinAsync(pin).SafeFireAndForget();
        }
    }

    public UICommand<string> PinTextChangedCommand { get; } = new();

    public UICommand ResetPinCommand { get; } = new();

    public UICommand<SignUpViewModel.Parameter> OpenCardRolloutCommand { get; } = new();

    public UICommand OpenAttachToEmailCommand { get; } = new();

    public UICommand<AlreadyRegisteredViewModel.Parameter> OpenAlreadyRegisteredScreenCommand { get; } = new();

    public UICommand<DidntReceiveSmsViewModel.Parameter> OpenSupportCommand { get; } = new();

    public UICommand<PhoneNotFoundViewModel.Parameter> OpenPhoneNotFoundCommand { get; } = new();

    public UICommand GoBackCommand { get; } = new();

    public UICommand<ReattachAccountViewModel.Parameter> OpenReattachAccountCommand { get; } = new();

    public UICommand<AuthOrRegisterViewModel.Parameter> OpenAuthOrRegisterCommand { get; } = new();

    public UICommand OpenCardBlockedCommand { get; } = new();

    public override async Task Start()
    {
        await base.Start();

        _smsRetriever
            .AddListener(this)
            .AddTo(CloseDisposable);
        await _smsRetriever.Prepare();

        // A code requested for this phone a moment ago, on an earlier visit of the screen, is
        // still valid: only the countdown is shown then.
        if (_pinRetryFreezeManager.GetRemainingFreeze(_parameter.Phone) > TimeSpan.Zero)
            StartCountdown();
        else
            await RequestPinAsync();
    }

    public void RequestPin() => RequestPinAsync().SafeFireAndForget();

    public void OnDidntReceiveSmsClicked()
    {
        Firebase.ButtonClick("sms_code_tap_on_didnt_receive");
        OpenSupportCommand.Trigger(new DidntReceiveSmsViewModel.Parameter(_parameter.Phone));
    }

    public void CloseClickedAnalytics()
    {
        Firebase.ButtonClick("sms_code_tap_on_close");
    }

    public void OnCodeFieldClicked()
    {
        State = VisualState.CodeLabelsVisible;
    }

    public void OnSmsRecieved(string sms)
    {
        if (sms?.Length >= PersonalCabinetConstants.PinCodeLength)
            PinText = sms.Substring(0, PersonalCabinetConstants.PinCodeLength);
    }

    private async Task RequestPinAsync()
    {
        if (!CanRequestPin || _pinRetryFreezeManager.GetRemainingFreeze(_parameter.Phone) > TimeSpan.Zero)
            return;

        CanRequestPin = false;

        var result = await _pinInteractor.SendPin(_parameter.Phone, NeedHash);
        if (result.IsFailure)
        {
            CanRequestPin = true;
            HandleError(result.Error);
            return;
        }

        _pinRetryFreezeManager.OnPinRequested(_parameter.Phone);

        StartCountdown();
    }

    /// <summary>
    /// Ticks once a second until the freeze for this phone is over, then allows a new request.
    /// </summary>
    private void StartCountdown()
    {
        CanRequestPin = false;
        UpdateCountdown();

        _countdown?.Dispose();
        _countdown = Observable
            .Interval(TimeSpan.FromSeconds(1))
            .TakeWhile(_ => UpdateCountdown())
            .Subscribe()
            .AddTo(CloseDisposable);
    }

    /// <summary>
    /// False once the freeze is over.
    /// </summary>
    private bool UpdateCountdown()
    {
        var remaining = _pinRetryFreezeManager.GetRemainingFreeze(_parameter.Phone);
        if (remaining <= TimeSpan.Zero)
        {
            PinRequestCountDown = null;
            CanRequestPin = true;
            return false;
        }

        PinRequestCountDown = $"Новый код можно получить через {remaining:mm\\:ss}";
        return true;
    }

    private async Task VerifyPinAsync(string pin)
    {
        if (_isVerifying)
            return;

        _isVerifying = true;
        State = VisualState.CountdownVisible;
        try
        {
            var tokenResult = await _tokenService.Token80ByPhone(_parameter.Phone, pin);
            if (tokenResult.IsFailure)
            {
                HandleError(tokenResult.Error);
                return;
            }

            var phoneCredentionals = new UserPhoneCredentionals(_parameter.Phone, pin, tokenResult.Value.Token);

            if (_parameter.From == CameFrom.ConfirmPhoneForEmail)
                await BindPhoneToEmailAsync(phoneCredentionals);
            else
                await ProceedWithAccountAsync(phoneCredentionals);
        }
        finally
        {
            _isVerifying = false;
        }
    }

    /// <summary>
    /// The phone's account decides the next step: an account that needs an e-mail gets one
    /// attached, an account with no profile yet is registered (or, from login, offered
    /// registration), and a complete account is signed in.
    /// </summary>
    private async Task ProceedWithAccountAsync(UserPhoneCredentionals phoneCredentionals)
    {
        var statusResult = await _pinInteractor.VerifyPin(phoneCredentionals.PhoneToken80);
        if (statusResult.IsFailure)
        {
            HandleError(statusResult.Error);
            return;
        }

        // Registering a phone that already has an account leads to that account instead,
        // signed in by its PIN.
        if (_parameter.From == CameFrom.Register && !_userContext.IsJustRegistered)
        {
            OpenAlreadyRegisteredScreenCommand.Trigger(new AlreadyRegisteredViewModel.Parameter(_parameter.Phone));
            return;
        }

        switch (statusResult.Value)
        {
            case PhoneStatus.MailRequired:
                OpenAttachToEmailCommand.Trigger();
                break;
            case PhoneStatus.New when _parameter.From == CameFrom.Login:
                OpenPhoneNotFoundCommand.Trigger(new PhoneNotFoundViewModel.Parameter(phoneCredentionals));
                break;
            case PhoneStatus.New:
                OpenCardRolloutCommand.Trigger(new SignUpViewModel.Parameter(isNewRegistration: true));
                break;
            default:
                await _userContext.LogIn();
                await NavigateAfterLoginAsync();
                break;
        }
    }

    /// <summary>
    /// Binds the confirmed phone to the e-mail account being signed in to; a phone that already
    /// belongs to another account leads to the reattach screen.
    /// </summary>
    private async Task BindPhoneToEmailAsync(UserPhoneCredentionals phoneCredentionals)
    {
        var emailCredentionals = _parameter.UserEmailCredentionals;
        var bindResult = await _tokenService.BindPhoneToEmail(
            phoneCredentionals.PhoneToken80,
            emailCredentionals.Email,
            emailCredentionals.Pass);

        if (bindResult.IsFailure)
        {
            if (bindResult.Error is PhoneOfAnotherAccountError or AccountError)
                OpenReattachAccountCommand.Trigger(new ReattachAccountViewModel.Parameter(phoneCredentionals, emailCredentionals));
            else
                HandleError(bindResult.Error);
            return;
        }

        await _userContext.LogIn();
        await NavigateAfterLoginAsync();
    }

    private async Task NavigateAfterLoginAsync()
    {
        _userContext.IsSignupWasShown = true;

        switch (await _loyaltyCardManager.GetCardState())
        {
            case LoyaltyCardState.NotRollout:
                OpenCardRolloutCommand.Trigger(new SignUpViewModel.Parameter(isNewRegistration: false));
                break;
            case LoyaltyCardState.Blocked:
                OpenCardBlockedCommand.Trigger();
                break;
            default:
                _infoMessageService.ShowSuccessfulLogin(
                    new SuccessfulLoginViewModel.Parameter(isFirstLogin: _userContext.IsFirstTimeLogin));
                break;
        }
    }

    private void HandleError(DomainError error)
    {
        State = VisualState.CodeLabelsVisible;

        if (_errorHandler.TryHandleError(error))
        {
            ResetPinCommand.Trigger();
            return;
        }

        switch (error)
        {
            case IncorrectPinError:
                _infoMessageService.ShowSnackbar("Неверный код. Попробуйте еще раз.", SnackbarImage.Error);
                ResetPinCommand.Trigger();
                break;
            case BlockedAccountError:
                _infoMessageService.ShowBlockedAccountError();
                break;
            case TemporarilyBlockedAccountError:
                _infoMessageService.ShowSnackbar(error.Message, SnackbarImage.Error);
                break;
            default:
                _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.", SnackbarImage.Error);
                break;
        }
    }
}
