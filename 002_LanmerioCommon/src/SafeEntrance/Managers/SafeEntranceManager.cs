/*
 * Runs the PIN and biometric entry flow on top of the persisted safe-entrance context. It creates
 * and checks the PIN, decides after a return from background whether the PIN screen is due, offers
 * biometric sign-in through dialogs, and tears everything down with a logout. The two
 * Mark…Transition methods must be called on app state changes so ShouldShowEnterPinCode has a flag
 * and a timestamp to compare. Wrong PIN attempts are counted in memory. When they run out, the PIN
 * and biometry are cleared and a logout request is made before the local logout service runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.PersonalCabinet.Interactors;
using Lanmerio.Common.SafeEntrance.Enums;
using CSharpFunctionalExtensions;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Unit = System.Reactive.Unit;

namespace Lanmerio.Common.SafeEntrance.Managers;

public class SafeEntranceManager : ISafeEntranceManager, INotifyPropertyChanged
{
    /// <summary>
    /// Minutes the app must stay in background before the PIN is asked again; the check is strictly
    /// greater, so exactly 10 minutes does not trigger it.
    /// </summary>
    private const int DelayForEntranceInMinutes = 10;
    
    private readonly ISafeEntranceContext _safeEntranceContext;
    private readonly IUserContext _userContext;
    private readonly IInfoMessageService _infoMessageService;
    private readonly IBiometryManager _biometryManager;
    private readonly ILogoutService _logoutService;
    private readonly LogoutInteractor _logoutInteractor;

    /// <summary>
    /// One-shot flag set by MarkAuthIsNeeded and consumed by GetAuthIsNeededAndReset; it lives only
    /// in memory.
    /// </summary>
    private bool _isAuthNeeded;
    /// <summary>
    /// Remaining wrong PIN attempts, not persisted, so a new instance starts at 3;
    /// ValidateEnteredPinCodeAsync restores 3 after a match or after attempts run out.
    /// </summary>
    private int _numberOfPinCodeReEnters = 3;

    public SafeEntranceManager(
        ISafeEntranceContext safeEntranceContext,
        IInfoMessageService infoMessageService,
        IUserContext userContext, 
        IBiometryManager biometryManager, 
        ILogoutService logoutService, LogoutInteractor logoutInteractor)
    {
        _safeEntranceContext = safeEntranceContext;
        _userContext = userContext;
        _infoMessageService = infoMessageService;
        _biometryManager = biometryManager;
        _logoutService = logoutService;
        _logoutInteractor = logoutInteractor;
    }

    public int NumberOfPinCodeReEnters
    {
        get => _numberOfPinCodeReEnters;
        set
        {
            if (_numberOfPinCodeReEnters == value) return;
            _numberOfPinCodeReEnters = value;
            OnPropertyChanged();
        }
    }

    public bool IsPinCodeCreated => _safeEntranceContext.IsPinCodeCreated;
    
    public bool IsBiometryCreated => _safeEntranceContext.IsBiometryCreated;
    
    /// <summary>
    /// Also requires a stored PIN, so this reports false while no PIN exists, whatever the device
    /// supports.
    /// </summary>
    public bool IsBiometryEnabledOnDevice => _biometryManager.CanAuthenticate() != BiometryTypes.None && IsPinCodeCreated;

    /// <summary>
    /// True only for the NotGrantedFaceId result, the case CreateBiometryAsync answers by sending
    /// the user to settings.
    /// </summary>
    public bool PermissionDenied => _biometryManager.CanAuthenticate() == BiometryTypes.NotGrantedFaceId;

    public void MarkAuthIsNeeded()
    {
        _isAuthNeeded = true;
    }
    
    /// <summary>
    /// Returns the flag and clears it in one step, so a second call returns false until
    /// MarkAuthIsNeeded runs again.
    /// </summary>
    public bool GetAuthIsNeededAndReset()
    {
        var result = _isAuthNeeded;
        _isAuthNeeded = false;
        return result;
    }

    public async Task CreatePinCodeAsync(string pinCode)
    {
        // Does nothing if a PIN already exists; RemovePinCode has to run first to replace it.
        if(_safeEntranceContext.IsPinCodeCreated)
            return;
        
        // The PIN is written before the created flag, so the flag is not raised ahead of the
        // stored PIN.
        _safeEntranceContext.PinCode = pinCode;
        _safeEntranceContext.IsPinCodeCreated = true;

        await _infoMessageService.ShowDialogAsync("PIN-код сохранен!",
            "Используйте его для дальнейшего входа в приложение",
            new AlertButton
            {
                Title = "ОК",
                Type = ActionType.Positive
            });
    }

    public async Task ForgotPinCodeAsync()
    {
        await RemovePinCodeAndLogout();
    }
    
    public async Task RemovePinCodeAndLogout()
    {
        // The local PIN and biometry are cleared before the logout request and stay cleared even
        // if that request fails.
        RemovePinCode();
        
        var result = await _logoutInteractor.Logout(false);
        // On failure ProcessLogoutResult shows a retry error and the local logout service is not
        // called.
        if (ProcessLogoutResult(result))
        {
            _logoutService.Logout();
        }
    }

    public void RemovePinCode()
    {
        _safeEntranceContext.PinCode = string.Empty;
        _safeEntranceContext.IsPinCodeCreated = false;
        // Biometry is cleared with the PIN because IsBiometryEnabledOnDevice depends on a stored
        // PIN.
        RemoveBiometry();
    }

    public async Task<bool> ValidateEnteredPinCodeAsync(string pinCode)
    {
        // Plain string equality, which is ordinal; a match restores the full 3 attempts.
        if (_safeEntranceContext.PinCode == pinCode)
        {
            NumberOfPinCodeReEnters = 3;
            return true;
        }

        Vibration.Vibrate();

        // Decrements without going below zero. Example: starting at 3, wrong entries give 2, then
        // 1, then 0, and the third one triggers the dialog and logout.
        if (NumberOfPinCodeReEnters > 0)
            NumberOfPinCodeReEnters--;

        if (NumberOfPinCodeReEnters == 0)
        {
            await _infoMessageService.ShowDialogAsync("Внимание",
                "Вы исчерпали попытки ввода PIN-кода. Необходимо авторизоваться",
                new AlertButton
                {
                    Title = "Закрыть",
                    Type = ActionType.Positive
                });
            
            await RemovePinCodeAndLogout();
            // Restored after logout so the next session starts with 3 attempts; the method still
            // returns false for this entry.
            NumberOfPinCodeReEnters = 3;
        }
        
        return false;
    }

    public bool ShouldShowEnterPinCode()
    {
        // Elapsed time since the stored background timestamp. Example: background at 12:00 and a
        // check at 12:11 gives 11 minutes, above the 10-minute limit.
        var dif = DateTime.Now - _safeEntranceContext.UserEnteredBackground;
        // All four must hold: the app is marked as in foreground, more than 10 minutes have
        // passed, the user is authorized and a PIN exists.
        if (_safeEntranceContext.IsUserEnteredForeground
            && dif.TotalMinutes > DelayForEntranceInMinutes
            && _userContext.Authorized
            && _safeEntranceContext.IsPinCodeCreated)
        {
            return true;
        }

        return false;
    }
    
    public void MarkForegroundTransitionForSafeEntrance()
    {
        _safeEntranceContext.IsUserEnteredForeground = true;
    }

    public void MarkBackgroundTransitionForSafeEntrance()
    {
        _safeEntranceContext.IsUserEnteredForeground = false;
        // Uses local time, like the subtraction in ShouldShowEnterPinCode, so both sides of the
        // comparison use the same clock.
        _safeEntranceContext.UserEnteredBackground = DateTime.Now;
    }

    public BiometryTypes GetCurrentDeviceBiometryType()
    {
        return _biometryManager.CanAuthenticate();
    }

    public async Task CreateBiometryAsync()
    {
        var type = _biometryManager.CanAuthenticate();
        // The device's current type is stored before any dialog, even when the user later declines
        // or no case matches.
        _safeEntranceContext.BiometryType = (int)type;
        // None has no case, so for it nothing is prompted and IsBiometryCreated stays as it was.
        switch (type)
        {
            case BiometryTypes.Touch:
                await CreateBiometryForTouch();
                break;
            case BiometryTypes.Face:
                await CreateBiometryForFace();
                break;
            case BiometryTypes.Other:
                await CreateBiometryForGenericType();
                break;
            case BiometryTypes.NotGrantedFaceId:
                await CreateBiometryFromSettings();
                break;
        }
    }

    /// <summary>
    /// Returns the biometric prompt's outcome unchanged; the caller decides what false means.
    /// </summary>
    public Task<bool> ProcceedWithBiometryAsync()
    {
        return _biometryManager.AuthenticateAsync();
    }
    
    public void RemoveBiometry()
    {
        _safeEntranceContext.IsBiometryCreated = false;
        _safeEntranceContext.BiometryType = (int)BiometryTypes.None;
    }

    public bool CanEnterWithBiometry()
    {
        var type = _biometryManager.CanAuthenticate();
        // Each check also refreshes the stored biometry type as a side effect.
        _safeEntranceContext.BiometryType = (int)type;
        // Needs both device support and the consent recorded earlier by SetBiometry.
        return type != BiometryTypes.None && IsBiometryCreated;
    }

    private async Task CreateBiometryForTouch()
    {
        var res = await _infoMessageService.ShowDialogAsync("Доступен Touch ID", 
            "Использовать отпечаток пальца для входа в приложение?", AlertButtons.YesNo);
        // The null-conditional check treats a dialog with no result like a refusal, leaving
        // biometry unset.
        if (res?.Type == ActionType.Positive)
        {
            await _infoMessageService.ShowDialogAsync("Touch ID установлен", 
                "Теперь вы можете использовать отпечаток пальца для авторизации",
                new AlertButton
                {
                    Title = "Продолжить"
                });
            
            // Consent is recorded only after the confirmation dialog has closed.
            SetBiometry(true);
        }
        else
        {
            await _infoMessageService.ShowDialogAsync("Touch ID не установлен",
                "Разрешение не получено, повторите попытку", new AlertButton
                {
                    Title = "OK"
                });
        }
    }

    private async Task CreateBiometryForFace()
    {
        var res = await _infoMessageService.ShowDialogAsync("Доступен Face ID", 
            "Использовать распознавание лица для входа в приложение?", AlertButtons.YesNo);
        if (res?.Type == ActionType.Positive)
        {
            await _infoMessageService.ShowDialogAsync("Face ID установлен", 
                "Теперь вы можете использовать распознавание лица для авторизации",
                new AlertButton
                {
                    Title = "Продолжить"
                });
            
            SetBiometry(true);
        }
        else
        {
            await _infoMessageService.ShowDialogAsync("Face ID не установлен",
                "Разрешение не получено, повторите попытку", new AlertButton
                {
                    Title = "OK"
                });
        }
    }

    private async Task CreateBiometryForGenericType()
    {
        var res = await _infoMessageService.ShowDialogAsync("Доступна биометрия", 
            "Использовать биометрию для входа в приложение?", AlertButtons.YesNo);
        if (res?.Type == ActionType.Positive)
        {
            await _infoMessageService.ShowDialogAsync("Биометрия установлена", 
                "Теперь вы можете использовать биометрию для авторизации",
                new AlertButton
                {
                    Title = "Продолжить",
                    Type = ActionType.Positive
                });

            SetBiometry(true);
        }
        else
        {
            await _infoMessageService.ShowDialogAsync("Биометрия не установлена",
                "Разрешение не получено, повторите попытку", new AlertButton
                {
                    Title = "OK",
                    Type = ActionType.Positive
                });
        }
    }
    
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    private void SetBiometry(bool isBiometricSet)
    {
        _safeEntranceContext.IsBiometryCreated = isBiometricSet;
    }

    /// <summary>
    /// Only opens the device settings when the user agrees; no biometry state is recorded here.
    /// </summary>
    private async Task CreateBiometryFromSettings()
    {
        var res = await _infoMessageService.ShowDialogAsync(string.Empty, 
            "Пожалуйста, перейдите в настройки и разрешите приложению доступ к чтению биометрии",
            new[]
            {
                new AlertButton
                {
                    Title = "Настройки",
                    Type = ActionType.Positive
                },
                new AlertButton
                {
                    Title = "Отмена",
                    Type = ActionType.Negative
                }
            });

        if (res?.Type == ActionType.Positive)
        {
            _biometryManager.OpenBiometrySettings();
        }
    }

    /// <summary>
    /// Turns the logout Result into a bool for RemovePinCodeAndLogout and shows the common retry
    /// error when it failed.
    /// </summary>
    private bool ProcessLogoutResult(Result<Unit, DomainError> result)
    {
        if(result.IsFailure)
        {
            _infoMessageService.ShowCommonError(FullscreenErrorType.Retry, true);
            return false;
        }
        
        return true;
    }
}
