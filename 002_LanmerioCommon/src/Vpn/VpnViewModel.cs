/*
 * Backs the screen shown when the config sync reports a VPN block. The action button rechecks
 * through IVpnChecker. While the block persists the screen stays open; once it clears, the screen
 * either restarts the app or emits a close signal, depending on Parameter.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.PersonalCabinet;

namespace Lanmerio.Common.Vpn;

public class VpnViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;
    private readonly IRestartService _restartService;
    private readonly IVpnChecker _vpnChecker;
    private readonly IUserContext _userContext;
    
    /// <summary>
    /// Emits only after a check that finds no VPN when no restart was requested.
    /// </summary>
    private readonly Subject<Unit> _onClose = new();

    private VisualState _state;

    public UICommand OpenQRCodeCommand { get; } = new();

    public VpnViewModel(Parameter parameter, IRestartService restartService, IVpnChecker vpnChecker, IUserContext userContext)
    {
        _parameter = parameter;
        _restartService = restartService;
        _vpnChecker = vpnChecker;
        _userContext = userContext;

        Message = " Не удается загрузить приложение, попробуйте выключить VPN или Wi-Fi или подключитесь к другой сети Wi-Fi";
        ButtonText = "Повторить";
    }

    public VisualState State
    {
        get => _state;
        set
        {
            if (_state == value)
            {
                return;
            }

            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    /// <summary>
    /// Each read builds a new debounced wrapper over the same subject.
    /// </summary>
    public IObservable<Unit> OnCloseCommand => _onClose.Debounce(300);

    public bool IsQRCodeButtonVisible => _userContext.Authorized && _userContext.Profile != null;

    public string QRCodeButtonText => "Показать карту лояльности";

    public void OnActionClick()
    {
        // Exceptions from the async handler go to the default SafeFireAndForget handler set in
        // Setup, not to the caller.
        OnActionClickAsync().SafeFireAndForget();
    }

    private async Task OnActionClickAsync()
    {
        State = VisualState.InProgress;
        // If the VPN is still on, State goes to InProgress, then back to Default, and nothing else
        // happens.
        if (await _vpnChecker.HasVpn())
        {
            State = VisualState.Default;
            return;
        }

        if (_parameter.RestartAppOnActionButton)
        {
            _restartService.Restart(); 
            State = VisualState.Default;
            return;
        }

		_onClose.OnNext(Unit.Default);
        State = VisualState.Default;
    }

    public string Message { get; }

    public string ButtonText { get; }

    public enum VisualState
    {
        Default,
        InProgress,
        /// <summary>
        /// These aliases share the values of Default and InProgress, so the State setter treats
        /// them as equal and raises no change when switching between a name and its alias.
        /// </summary>
        Content = Default,
        LoadingIndicator = InProgress
    }

    public class Parameter
    {
        public bool RestartAppOnActionButton { get; }

        public Parameter(bool restartAppOnActionButton = false)
        {
            RestartAppOnActionButton = restartAppOnActionButton;
        }
    }
}
