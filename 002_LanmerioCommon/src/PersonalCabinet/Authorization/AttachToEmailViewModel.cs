/*
 * Backs the screen used when several accounts match a phone number. The user enters an e-mail and
 * password to attach the phone to an existing account, requests password recovery, or confirms
 * creating a new account. Start fills PhoneText from the authorization cache. The validity and
 * button-enabled properties are computed on every read, so the text setters raise change
 * notifications for each property that depends on them. LoginAsync checks the credentials, turns
 * failures into snackbars unless the shared error handler takes them, and on success routes by
 * loyalty card state through two debounced navigation observables.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using static Lanmerio.Common.Analytics.AppAnalytics;
using Lanmerio.Common.Base;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Helpers;
using Lanmerio.Common.LoyaltyProgram;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.PersonalCabinet.Errors;
using Lanmerio.Common.PersonalCabinet.Extensions;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Refit;

namespace Lanmerio.Common.PersonalCabinet.Authorization;

public class AttachToEmailViewModel : ScreenViewModel
{
    private readonly ProfileInteractor _profileInteractor;
    private readonly IInfoMessageService _infoMessageService;
    private readonly AuthorizationCacheInteractor _authorizationCacheInteractor;
    private readonly CheckAccountInteractor _checkAccountInteractor;
    private readonly DefaultPersonalCabinetErrorHandler _defaultPersonalCabinetErrorHandler;
    private readonly IUserContext _userContext;
    private readonly ILoyaltyCardManager _loyaltyCardManager;
    private readonly ILoyaltyManager _loyaltyManager;

    public AttachToEmailViewModel(IInfoMessageService infoMessageService,
        AuthorizationCacheInteractor authorizationCacheInteractor,
        CheckAccountInteractor checkAccountInteractor,
        DefaultPersonalCabinetErrorHandler defaultPersonalCabinetErrorHandler,
        ProfileInteractor profileInteractor, IUserContext userContext, 
        ILoyaltyCardManager loyaltyCardManager, ILoyaltyManager loyaltyManager)
    {
        _infoMessageService = infoMessageService;
        _authorizationCacheInteractor = authorizationCacheInteractor;
        _checkAccountInteractor = checkAccountInteractor;
        _defaultPersonalCabinetErrorHandler = defaultPersonalCabinetErrorHandler;
        _profileInteractor = profileInteractor;
        _userContext = userContext;
        _loyaltyCardManager = loyaltyCardManager;
        _loyaltyManager = loyaltyManager;
    }

    private VisualState _state = VisualState.Default;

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

    public string ResetPasswordButtonText => "Восстановить пароль";

    public string DoneString => "Готово";

    public string CloseString => "Закрыть";

    public string Title => "Авторизация";
    
    public string Hint => "Мы нашли несколько аккаунтов по указанному номеру телефона. Введите e-mail и пароль, используемые ранее, чтобы привязать телефон к вашему аккаунту или создайте новый";

    private string _phoneText = string.Empty;
    public string PhoneText
    {
        get => _phoneText;
        set
        {
            // string.Equals compares ordinally, so setting an identical value raises no
            // notification.
            if (string.Equals(_phoneText, value))
                return;

            _phoneText = value;
            RaisePropertyChanged(nameof(PhoneText));
        }
    }

    public string PhoneMask => PersonalCabinetConstants.PhoneMask;

    public string PhonePlaceholder => "Номер телефона";

    private string _emailText = string.Empty;
    public string EmailText
    {
        get => _emailText;
        set
        {
            if (string.Equals(_emailText, value))
                return;

            // E-mail feeds IsEmailValid, IsLoginButtonEnabled and IsResetPasswordButtonEnabled, so
            // each is notified so that bindings re-read the computed values.
            _emailText = value;
            RaisePropertyChanged(nameof(IsEmailValid));
            RaisePropertyChanged(nameof(IsLoginButtonEnabled));
            RaisePropertyChanged(nameof(IsResetPasswordButtonEnabled));
            RaisePropertyChanged(nameof(EmailText));
        }
    }
    public string EmailPlaceholder => "E-mail";

    public bool IsEmailValid => AuthValidationHelper.IsValidEmail(EmailText);

    private string _passwordText = string.Empty;
    public string PasswordText
    {
        get => _passwordText;
        set
        {
            if (string.Equals(_passwordText, value))
                return;

            // The password does not affect the reset button, so only the e-mail-independent
            // properties are notified here.
            _passwordText = value;
            RaisePropertyChanged(nameof(IsPasswordValid));
            RaisePropertyChanged(nameof(IsLoginButtonEnabled));
            RaisePropertyChanged(nameof(PasswordText));
        }
    }
    public string PasswordPlaceholder => "Пароль";

    public bool IsPasswordValid => AuthValidationHelper.IsValidPassword(PasswordText);
    
    public string LoginButtonTitle => "Войти";

    /// <summary>
    /// IsPasswordValid only requires a non-empty password, so a valid e-mail plus any single
    /// character enables login.
    /// </summary>
    public bool IsLoginButtonEnabled => IsEmailValid && IsPasswordValid;
    
    public string LoginWithoutEmailButtonTitle => "Создать новый аккаунт";

    /// <summary>
    /// For example, a valid e-mail during the cooldown gives false, and so does an invalid e-mail
    /// with no cooldown.
    /// </summary>
    public bool IsResetPasswordButtonEnabled => !IsResetPasswordOnCooldown && IsEmailValid;

    /// <summary>
    /// Cooldown that prevents user from sending multiple requests
    /// </summary>
    public bool IsResetPasswordOnCooldown
    {
        get => _isResetPasswordOnCooldown;
        private set
        {
            if (_isResetPasswordOnCooldown == value)
            {
                return;
            }
            
            _isResetPasswordOnCooldown = value;

            // IsResetPasswordButtonEnabled is derived from this flag, so it is notified alongside
            // it.
            RaisePropertyChanged(nameof(IsResetPasswordButtonEnabled));
            RaisePropertyChanged(nameof(IsResetPasswordOnCooldown));
        }
    }
    
    private bool _isResetPasswordOnCooldown;

    private readonly Subject<SignUpViewModel.Parameter> _openCardRolloutScreen = new Subject<SignUpViewModel.Parameter>();
    private readonly Subject<Unit> _openCardBlockedScreen = new Subject<Unit>();
    
    public IObservable<SignUpViewModel.Parameter> OpenCardRolloutCommand => _openCardRolloutScreen.Debounce();

    public IObservable<Unit> OpenCardBlockedCommand => _openCardBlockedScreen.Debounce();

    public override async Task Start()
    {
        await base.Start();

        // The phone is read once when the screen starts.
        PhoneText = await _authorizationCacheInteractor.GetPhone();
    }

    public async Task LoginAsync()
    {
        State = VisualState.InProgress;
        
        var result = await _checkAccountInteractor.CheckAccount(EmailText, PasswordText);
        
        // State is reset before the result is examined, so the progress indicator is hidden on
        // both failure and success, before the card-state lookup in NavigateAfterLogin.
        State = VisualState.Default;
        
        if (result.IsFailure)
        {
            // The shared handler gets the first chance; when it returns true, no snackbar is shown
            // here.
            if (_defaultPersonalCabinetErrorHandler.TryHandleError(result.Error))
                return;

            // A wrong-credentials error gets its own message, and every other unhandled error gets
            // the generic retry message.
            if (result.Error is IncorrectLoginOrPasswordError)
            {
                _infoMessageService.ShowSnackbar("Неверно указан e-mail или пароль.", SnackbarImage.Error);
            }
            else
            {
                _infoMessageService.ShowSnackbar("Произошла ошибка. Пожалуйста, повторите попытку позже.", SnackbarImage.Error);
            }
        }
        else
        {
            // false marks the attached account as existing, which is passed on if the card rollout
            // screen opens.
            await NavigateAfterLogin(false);
        }
    }

    /// <summary>
    /// Despite the name, this method is synchronous and only shows a confirmation alert. Only the
    /// Continue button emits a rollout request, with isNewRegistration true; Cancel has no action.
    /// </summary>
    public void LoginWithoutEmailAsync()
    {
        _infoMessageService.ShowAlert("Уверены, что хотите создать новый аккаунт?", " Ваши данные и накопленный кешбэк при этом перенесены не будут.",
            new[]
            {
                new AlertButton {Title = "Отмена", Type = ActionType.Negative},
                new AlertButton
                {
                    Title = "Продолжить", Type = ActionType.Positive,
                    Action = () => _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(true))
                }
            });
    }

    public async Task OnRecoverPasswordClick()
    {
        State = VisualState.InProgress;
        // The cooldown starts before the request, so the reset button is disabled while the
        // request is in flight.
        IsResetPasswordOnCooldown = true;
        
        var result = await _profileInteractor.RecoverPassword(EmailText);
        
        State = VisualState.Default;
        
        if (result.IsFailure)
        {
            // On failure the cooldown is lifted at once so the user can retry, and the error's own
            // message is shown.
            IsResetPasswordOnCooldown = false;
            _infoMessageService.ShowSnackbar(result.Error.Message, SnackbarImage.Error);
        }
        else
        {
            _infoMessageService.ShowSnackbar("Запрос на восстановление пароля отправлен.", SnackbarImage.Error);
            
            // After a success the button stays disabled for 10000 ms (10 s). E-mail edits do not
            // touch the cooldown, so editing the e-mail does not re-enable the button early.
            await Task.Delay(10000);
            IsResetPasswordOnCooldown = false;
        }
        
    }

    private async Task NavigateAfterLogin(bool isNewRegistration)
    {
        _userContext.IsSignupWasShown = true;

        // Card-state routing: NotRollout opens rollout with the given flag, Blocked opens the
        // blocked screen, and other states show the success message with no parameter.
        var cardState = await _loyaltyCardManager.GetCardState();
        switch (cardState)
        {
            case LoyaltyCardState.NotRollout:
                _openCardRolloutScreen.OnNext(new SignUpViewModel.Parameter(isNewRegistration));
                return;
            case LoyaltyCardState.Blocked:
                _openCardBlockedScreen.OnNext(Unit.Default);
                return;
        }

        _infoMessageService.ShowSuccessfulLogin();
    }
}
