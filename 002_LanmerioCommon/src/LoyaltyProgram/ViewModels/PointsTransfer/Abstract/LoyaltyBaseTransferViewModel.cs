/*
 * Shared base for the points and stamps transfer screens. It holds the chosen point type, the
 * available balance split into whole points, hundredths and stamps, and a VisualState, and raises
 * change notifications for each of these and for the labels derived from them. Start loads the
 * balance through LoadAvailableBalanceAsync, which subclasses may override. DoTransferAsync asks
 * the user to confirm and then calls the overridable TransferAsync while the state shows progress;
 * subclasses supply the dialog body and may hook tab taps.
 * GetLoyaltyPointsTransferNavigationParameter packs the current balances and a point type for the
 * next screen.
 */
using System;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Abstract;

public abstract class LoyaltyBaseTransferViewModel : ScreenViewModel
{
    protected ILoyaltyManager LoyaltyManager { get; }
    
    protected IInfoMessageService InfoMessageService { get; }
    
    protected IAdminContext AdminContext { get; }
    
    private VisualState _state;
    
    private LoyaltyPointType _pointsType;
    
    private int _pointsBalanceInt;
    
    private int _pointsBalanceFraction;
    
    private int _stampsBalance;
    
    public LoyaltyBaseTransferViewModel(
        ILoyaltyManager loyaltyManager,
        IInfoMessageService infoMessageService,
        IAdminContext adminContext)
    {
        LoyaltyManager = loyaltyManager;
        InfoMessageService = infoMessageService;
        AdminContext = adminContext;
    }

    public VisualState State
    {
        get => _state;
        protected set
        {
            if (_state == value)
                return;
            
            _state = value;
            RaisePropertyChanged(nameof(State));
        }
    }

    public LoyaltyPointType PointsType
    {
        get => _pointsType;
        // Also notifies the two labels computed from PointsType, so the view refreshes them.
        protected set
        {
            if (_pointsType == value)
                return;
            
            _pointsType = value;
            RaisePropertyChanged(nameof(EnterAmountLabel));
            RaisePropertyChanged(nameof(AmountInputHint));
            RaisePropertyChanged(nameof(PointsType));
        }
    }
    
    /// <summary>
    /// Falls back to false when the config or its stamps section is null.
    /// </summary>
    public virtual bool ShowStamps => AdminContext.AppConfig?.StampsConfig?.AllowStampsTransfer ?? false;
    
    public virtual bool ShowPoints => LoyaltyManager.IsPointsTransferToUserEnabled;

    public string ScreenTitle => !ShowStamps
        ? "Подарить баллы"
        : "Подарить баллы или марки";
    
    #region Labels
    
    public string EnterAmountLabel => PointsType == LoyaltyPointType.Points
        ? "Укажите количество баллов"
        : "Укажите количество марок";
    
    public string AmountInputHint => PointsType == LoyaltyPointType.Points
        ? "Количество баллов"
        : "Количество марок";
    
    public string PointsTitle => "Баллы";
    
    public string StampsTitle => "Марки";
    
    #endregion

    public int PointsBalanceInt
    {
        get => _pointsBalanceInt;
        protected set
        {
            if (_pointsBalanceInt == value)
                return;
            
            _pointsBalanceInt = value;
            RaisePropertyChanged(nameof(PointsBalanceIntString));
            RaisePropertyChanged(nameof(PointsBalanceInt));
        }
    }

    public int PointsBalanceFraction
    {
        get => _pointsBalanceFraction;
        protected set
        {
            if (_pointsBalanceFraction == value)
                return;
            
            _pointsBalanceFraction = value;
            RaisePropertyChanged(nameof(PointsBalanceFractionString));
            RaisePropertyChanged(nameof(PointsBalanceFraction));
        }
    }

    public int StampsBalance
    {
        get => _stampsBalance;
        protected set
        {
            if (_stampsBalance == value)
                return;
            
            _stampsBalance = value;
            RaisePropertyChanged(nameof(StampsBalanceString));
            RaisePropertyChanged(nameof(StampsBalance));
        }
    }

    public string PointsBalanceIntString => $"{PointsBalanceInt}";
    
    /// <summary>
    /// Pads to two digits; for example, a fraction of 5 shows as 05, so the split balance reads 12
    /// and 05.
    /// </summary>
    public string PointsBalanceFractionString => $"{PointsBalanceFraction:00}";
    
    public string StampsBalanceString => $"{StampsBalance}";

    public override async Task Start()
    {
        await base.Start();

        await LoadAvailableBalanceAsync();
    }

    /// <summary>
    /// Captures the balances already loaded here, so the receiving screen can show them without
    /// fetching them again.
    /// </summary>
    protected LoyaltyPointsTransferNavigationParameter GetLoyaltyPointsTransferNavigationParameter(
        LoyaltyPointType pointType,
        bool replacePrevious)
    {
        return new LoyaltyPointsTransferNavigationParameter(
            PointsBalanceInt,
            PointsBalanceFraction,
            StampsBalance,
            pointType,
            replacePrevious);
    }

    protected virtual async Task LoadAvailableBalanceAsync()
    {
        State = VisualState.InProgress;
        
        var loyaltyCardResult = await LoyaltyManager.GetBalanceAsync();
        
        // On failure the state returns to Default and the balances held before stay unchanged.
        if (loyaltyCardResult.IsFailure)
        {
            State = VisualState.Default;
            
            return;
        }
        
        // Splits the amount. For example, 12.345 gives 12 whole points, and (12.345 - 12) * 100 =
        // 34.5, which the int cast cuts to 34 hundredths.
        PointsBalanceInt = (int) Math.Truncate(loyaltyCardResult.Value.PointsAmount);
        
        PointsBalanceFraction =
            (int) ((loyaltyCardResult.Value.PointsAmount - PointsBalanceInt) * 100);
        
        // The cast to int drops any fractional part of the stamps amount.
        StampsBalance = (int) loyaltyCardResult.Value.StampsAmount;
        
        State = VisualState.Default;
    }
    
    protected virtual async Task<bool> DoTransferAsync(
        int amount)
    {
        var result = await InfoMessageService.ShowDialogAsync(
            $"Вы уверены, что хотите перевести {(PointsType == LoyaltyPointType.Points ? "баллы" : "марки")}?",
            ConfirmationDialogBody(amount),
            new[]
            {
            new AlertButton
            {
                Title = "Да",
                Type = ActionType.Positive
            },
            new AlertButton
            {
                Title = "Отмена",
                Type = ActionType.Negative
            }});
        
        // A null result, a cancel, or any other non-positive button ends here, without touching
        // State and without transferring.
        if (result?.Type is not ActionType.Positive)
            return false;
        
        // State is InProgress only while TransferAsync runs, and it returns to Default whether or
        // not the transfer succeeded.
        State = VisualState.InProgress;
        
        var transferResult = await TransferAsync(amount);
        
        State = VisualState.Default;
        
        if (!transferResult)
            return false;
        
        return true;
    }

    /// <summary>
    /// Empty hooks that derived screens can override to react when a tab is selected.
    /// </summary>
    public virtual void StampsTabTapped()
    {
    }

    public virtual void PointsTabTapped()
    {
    }

    protected abstract string ConfirmationDialogBody(
        int amount);

    /// <summary>
    /// By default this reports success without transferring anything, so DoTransferAsync returns
    /// true after confirmation unless this method is overridden.
    /// </summary>
    protected virtual Task<bool> TransferAsync(
        int amount)
    {
        return Task.FromResult(true);
    }
}
