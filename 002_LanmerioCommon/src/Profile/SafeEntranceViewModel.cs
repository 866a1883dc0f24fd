/*
 * Shows the safe-entrance settings screen and turns the user's toggle changes into calls on the
 * safe-entrance manager. Current state (PIN created, biometry created, device support, permission
 * denied) is read from the manager on every property access. Start subscribes to change streams on
 * the context and re-raises the matching property notifications. Those subscriptions live until
 * CloseDisposable is disposed, so Start must run before bindings see updates. Requests to open the
 * PIN or biometry creation flow are pushed onto one subject, which the view observes through a
 * debounced command.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Base;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.SafeEntrance.Enums;
using Lanmerio.Common.SafeEntrance.Managers;

namespace Lanmerio.Common.Profile;

public class SafeEntranceViewModel : ScreenViewModel
{
    private readonly ISafeEntranceManager _safeEntranceManager;
    private readonly ISafeEntranceContext _safeEntranceContext;

    /// <summary>
    /// Single navigation stream fed by both the update-PIN click and enabling safe entrance; the
    /// view reads it only through NavigateToCreateBiometryCommand.
    /// </summary>
    private readonly Subject<Unit> _navigateToCreateBiometry = new();
    
    public SafeEntranceViewModel(ISafeEntranceManager safeEntranceManager, ISafeEntranceContext safeEntranceContext)
    {
        _safeEntranceManager = safeEntranceManager;
        _safeEntranceContext = safeEntranceContext;
        
        SetEnterWithBiometryText();
    }
    
    public string Title => "Безопасный вход";
    public string SafeEntranceText => "Вход по PIN-коду";
    public string ChangePinCodeText => "Изменить PIN-код";
    
    /// <summary>
    /// Recomputed from the device biometry type on every read, not cached.
    /// </summary>
    public string BiometrySafeEntrance => SetEnterWithBiometryText();
    public bool IsPinCodeCreated => _safeEntranceManager.IsPinCodeCreated;
    public bool IsBiometryCreated => _safeEntranceManager.IsBiometryCreated;
    
    public bool IsBiometryEnabledOnDevice => _safeEntranceManager.IsBiometryEnabledOnDevice;

    public bool IsBiometryPermissionDenied => _safeEntranceManager.PermissionDenied;

    /// <summary>
    /// Debouncing collapses rapid repeated pushes, so a double tap opens the flow once.
    /// </summary>
    public IObservable<Unit> NavigateToCreateBiometryCommand => _navigateToCreateBiometry.Debounce(300);
    
    public override Task Start()
    {
        // StartWith makes each subscription fire once immediately, so bindings refresh on start
        // even if the context never changes.
        _safeEntranceContext.OnPropertyChanges(x => x.IsPinCodeCreated)
            .StartWith(_safeEntranceContext.IsPinCodeCreated)
            .Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(IsPinCodeCreated));
                // Device biometry availability is refreshed together with the PIN state, since the
                // two are shown together on screen.
                RaisePropertyChanged(nameof(IsBiometryEnabledOnDevice));
            })
            .AddTo(CloseDisposable);
        
        _safeEntranceContext.OnPropertyChanges(x => x.IsBiometryCreated)
            .StartWith(_safeEntranceContext.IsBiometryCreated)
            .Subscribe(_ =>
            {
                RaisePropertyChanged(nameof(IsBiometryCreated));
            })
            .AddTo(CloseDisposable);
        
        return Task.FromResult(true);
    }

    public void OnNavigateToUpdatePinCodeClick()
    {
        _navigateToCreateBiometry.OnNext(Unit.Default);
    }

    public void ToggleSafeEntrance(bool isEnabled)
    {
        // No-op when the requested state already matches, which stops a binding echo from
        // re-triggering navigation or removal.
        if (isEnabled == IsPinCodeCreated)
            return;
        
        if (isEnabled)
        {
            // Enabling goes through the creation flow instead of setting a PIN directly.
            _navigateToCreateBiometry.OnNext(Unit.Default);
        }
        else
        {
            _safeEntranceManager.RemovePinCode();
        }
    }
    
    public async Task ToggleEnterWithBiometry(bool isEnabled)
    {
        // Returns early only when the state already matches and permission is not denied. If
        // permission is denied, the call goes through even when the state matches.
        if (isEnabled == IsBiometryCreated && !IsBiometryPermissionDenied)
            return;
        
        // Example: isEnabled true with the device reporting no biometry takes the else branch and
        // removes biometry.
        if (isEnabled && IsBiometryEnabledOnDevice)
        {
            await _safeEntranceManager.CreateBiometryAsync();
        }
        else
        {
            _safeEntranceManager.RemoveBiometry();
        }
        
        // Raised explicitly because the create and remove calls here do not go through the context
        // subscriptions in Start.
        RaisePropertyChanged(nameof(IsBiometryCreated));
    }
    
    private string SetEnterWithBiometryText()
    {
        var biometryText = string.Empty;
        
        var biometryType = _safeEntranceManager.GetCurrentDeviceBiometryType();

        switch (biometryType)
        {
            case BiometryTypes.Touch:
                biometryText = "Вход по Touch ID";
                break;
            // NotGrantedFaceId shares the Face ID text. Any type not listed leaves the text empty.
            case BiometryTypes.NotGrantedFaceId:
            case BiometryTypes.Face:
                biometryText = "Вход по Face ID";
                break;
            case BiometryTypes.Other:
                biometryText = "Вход по биометрии";
                break;
        }
        
        return biometryText;
    }
}
