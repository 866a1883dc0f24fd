/*
 * Drives the pay balance screen. On each resume it fetches the available balance from the cashback
 * manager, shows it with a local timestamp or a placeholder, and refreshes the cashback cache.
 * Once loading ends it checks the cached balance; when that is zero or missing, it shows the
 * unavailable popup and then signals the view to close. Commands reach the view as debounced
 * observables over subjects, and bindable properties raise PropertyChanged only when the value
 * really changes.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Cashback;
using Lanmerio.Common.Cashback.Cache;
using Lanmerio.Common.Common;
using Lanmerio.Common.Base;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.LanmerioPay.Services;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.LanmerioPay.ViewModels;

[RequiresAuthorization]
public class LanmerioPayViewModel : ScreenViewModel
{
    private readonly ICashbackManager _cashbackManager;
    private readonly ILogService _logService;
    private readonly ICashbackCacheService _cashbackCacheService;
    private readonly ILanmerioPayDialogManager _lanmerioPayDialogManager;
    
    private readonly Subject<Unit> _closeCommand = new();
    private readonly Subject<InfoPageViewModel.Parameter> _openInfoPage = new();

    private VisualState state = VisualState.InProgress;
    /// <summary>
    /// Placeholder shown until a fetch succeeds, and again after a failed one.
    /// </summary>
    private string balance = "- ₽";
    private string balanceTimeStampPresentation = string.Empty;
    private LinkedText lanmerioPayInfoText;
    
    public LanmerioPayViewModel(ICashbackManager cashbackManager, ILogService logService, ICashbackCacheService cashbackCacheService, ILanmerioPayDialogManager lanmerioPayDialogManager)
    {
        _cashbackManager = cashbackManager;
        _logService = logService;
        _cashbackCacheService = cashbackCacheService;
        _lanmerioPayDialogManager = lanmerioPayDialogManager;
        
        // The {0} slot holds the link text; tapping it pushes the memo info-page parameter to
        // OpenInfoPageCommand.
        LanmerioPayInfoText = new LinkedText("{0}",
            "Памятка о дальнейшей работе сервиса\u00A0ВЕГА Pay",
            () => _openInfoPage.OnNext(new InfoPageViewModel.Parameter(InfoType.LanmerioPayMemo)));
    }

    public string Title => "ВЕГА Pay";
    
    public VisualState State
    {
        get => state;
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
    
    public string Balance
    {
        get => balance;
        private set
        {
            if (string.Equals(balance, value, StringComparison.InvariantCulture))
            {
                return;
            }
            balance = value;
            RaisePropertyChanged(nameof(Balance));
        }
    }
    
    public string BalanceTimeStampPresentation
    {
        get => balanceTimeStampPresentation;
        private set
        {
            if (string.Equals(balanceTimeStampPresentation, value, StringComparison.InvariantCulture))
            {
                return;
            }
            balanceTimeStampPresentation = value;
            RaisePropertyChanged(nameof(BalanceTimeStampPresentation));
        }
    }
    
    public LinkedText LanmerioPayInfoText
    {
        get => lanmerioPayInfoText;
        private set
        {
            if (Equals(lanmerioPayInfoText, value))
            {
                return;
            }
            lanmerioPayInfoText = value;
            RaisePropertyChanged(nameof(LanmerioPayInfoText));
        }
    }

    public IObservable<Unit> OnCloseCommand => _closeCommand.Debounce(300);

    public IObservable<InfoPageViewModel.Parameter> OpenInfoPageCommand => _openInfoPage.Debounce(300);
    
    public override async Task OnResumed()
    {
        await base.OnResumed();

        AppAnalytics.Firebase.Screen("loyalty_cashback");
        _logService.LogInfo("CashbackViewModel", "Открыт экран кешбэка", LogType.UserAction, SystemType.MobileApp);
        
        var balance = await _cashbackManager.GetAwailableBalanceAsync();
        
        if(balance.IsSuccess)
        {
            // A null Value or Amount still yields the suffix: Amount 150 gives "150 ₽", and null
            // gives " ₽".
            Balance = $"{balance.Value?.Amount} ₽";
            // Uses the local clock at the moment the fetch returns, with the current culture's
            // month name.
            BalanceTimeStampPresentation = $"Баланс на {DateTime.Now:HH:mm}, {DateTime.Now:d MMMM}";
            
            // The cache is written only on success, so after a failure the zero check below sees
            // whatever value was cached earlier.
            await _cashbackCacheService.UpdateAsync(balance.Value);
        }
        else
        {
            Balance = "- ₽";
            BalanceTimeStampPresentation = $"Баланс временно недоступен";
        }
    
        // Set before the popup check, so the loaded values show whether or not the popup follows.
        State = VisualState.Default;
        
        // A null cached balance counts as 0 through GetValueOrDefault, so a missing value also
        // triggers the popup.
        if (_cashbackCacheService.CashbackBalance.GetValueOrDefault() == 0)
        {
            await _lanmerioPayDialogManager.OpenLanmerioPayUnavailablePopup();
            
            // The close signal goes out only after the popup call has completed.
            _closeCommand.OnNext(Unit.Default);
        }
    }
}
