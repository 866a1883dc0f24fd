/*
 * Base for screens where the user types how many points or stamps to transfer. Balances come from
 * the navigation parameter instead of a new request. OnAmountInputChanged checks each input
 * against the balance of the selected type and updates EnteredAmount, IsAmountValid and an error
 * text. IsTransferButtonEnabled combines those results with phone validity, which subclasses may
 * override, and with the progress state.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Abstract;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public abstract class LoyaltyTransferInputViewModel : LoyaltyBaseTransferViewModel
{
    private int _enteredAmount;

    protected LoyaltyPointsTransferNavigationParameter NavigationParameter { get; }

    protected IPointsTransferManager PointsTransferManager { get; }

    /// <summary>
    /// Changing the amount also notifies IsTransferButtonEnabled, which reads it.
    /// </summary>
    protected int EnteredAmount
    {
        get => _enteredAmount;
        set
        {
            if (_enteredAmount == value)
                return;
            
            _enteredAmount = value;
            RaisePropertyChanged(nameof(IsTransferButtonEnabled));
            RaisePropertyChanged(nameof(EnteredAmount));
        }
    }

    private bool _isAmountValid = true;

    private string _amountErrorText = "";

    public LoyaltyTransferInputViewModel(
            LoyaltyPointsTransferNavigationParameter navigationParameter,
            ILoyaltyManager loyaltyManager,
            IInfoMessageService infoMessageService,
            IAdminContext adminContext,
            IPointsTransferManager pointsTransferManager)
        : base(loyaltyManager, infoMessageService, adminContext)
    {
        NavigationParameter = navigationParameter;
        PointsTransferManager = pointsTransferManager;
    }

    public bool IsAmountValid
    {
        get => _isAmountValid;
        set
        {
            if (_isAmountValid == value)
                return;

            _isAmountValid = value;
            RaisePropertyChanged(nameof(IsTransferButtonEnabled));
            RaisePropertyChanged(nameof(IsAmountValid));
        }
    }

    public string AmountErrorText
    {
        get => _amountErrorText;
        protected set
        {
            if (string.Equals(_amountErrorText, value, StringComparison.Ordinal))
                return;

            _amountErrorText = value;
            RaisePropertyChanged(nameof(AmountErrorText));
        }
    }

    /// <summary>
    /// Disabled for a zero or negative amount, an invalid amount or phone, or while a request is in
    /// progress.
    /// </summary>
    public bool IsTransferButtonEnabled =>
        EnteredAmount > 0 && IsAmountValid && IsPhoneValid && State != VisualState.InProgress;

    #region Labels

    public string TransferButtonText => "Перевести";

    public virtual bool IsPhoneValid => true;

    public string ChooseRecipientLabel => "Выберите получателя";

    public string EnterPhoneLabel => "Укажите номер телефона получателя";

    public string EnterPointsLabel => "Укажите количество "
                                      + StringHelpers.GetLoyaltyPointsDeclined(5, PointsType, false);

    public string PointsHint => "Количество "
                                + StringHelpers.GetLoyaltyPointsDeclined(5, PointsType, false);

    #endregion

    /// <summary>
    /// Copies the balances handed over by the previous screen. No request is made, and State is
    /// left as it is.
    /// </summary>
    protected override Task LoadAvailableBalanceAsync()
    {
        PointsBalanceInt = NavigationParameter.PointsBalanceInt;

        PointsBalanceFraction = NavigationParameter.PointsBalanceFraction;

        StampsBalance = NavigationParameter.StampsBalance;

        return Task.CompletedTask;
    }

    protected void OnAmountInputChanged(
        string amountInput)
    {
        var isAmountEmpty = string.IsNullOrEmpty(amountInput);
        // An empty input counts as correct with amount 0, which clears the error but keeps the
        // button disabled.
        var isCorrectAmountInput = int.TryParse(amountInput, out var amount) || isAmountEmpty;
        var currentAmount = PointsType == LoyaltyPointType.Points
            ? PointsBalanceInt
            : StampsBalance;

        var containsOnlyDigits = !isAmountEmpty && amountInput.All(c => c >= '0' && c <= '9');

        // When parsing fails, an all-digit input can only have overflowed int, so it is treated as
        // above the balance. For example, 99999999999 shows the insufficient-balance text, while
        // abc shows the invalid-number text.
        var amountGreaterThanBalance = isCorrectAmountInput
            ? amount > currentAmount
            : containsOnlyDigits;

        IsAmountValid = isCorrectAmountInput && amountGreaterThanBalance is false;

        // Unparseable input leaves the previous EnteredAmount in place. A negative value such as
        // -5 parses and passes the balance check, so it is stored, and the button stays disabled
        // by the positive-amount rule.
        if (isCorrectAmountInput)
            EnteredAmount = amount;

        if (amountGreaterThanBalance)
        {
            AmountErrorText = "У вас недостаточно "
                              + StringHelpers.GetLoyaltyPointsDeclined(5, PointsType, false);
        }
        else if (!isCorrectAmountInput)
        {
            AmountErrorText = "Введите корректное число";
        }
        else
        {
            AmountErrorText = "";
        }

        // Raised every time, because the setters above notify only when their values change.
        RaisePropertyChanged(nameof(IsTransferButtonEnabled));
    }
}
