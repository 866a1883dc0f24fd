/*
 * Drives the screen where the user enters an amount of points to give to a charity fund. Typed
 * text reaches the base class through OnAmountInputChanged, and the transfer button runs the base
 * DoTransferAsync with the entered amount. TransferAsync overrides the hook: it calls the fund
 * transfer on the points-transfer manager and turns failures into a dialog. On success, a
 * parameter with the sent amount and the remaining balance goes out on a debounced success stream.
 * The details link is emitted through a UI command.
 */
using System;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;
using System.Reactive.Subjects;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base.Errors.Custom;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class LoyaltyPointsTransferToCharityViewModel : LoyaltyTransferInputViewModel
{
    private readonly Subject<LoyaltyPointsSentToCharityNavigationParameter> _navigateToTransferSuccess = new ();
    private readonly Subject<InfoPageViewModel.Parameter> _navigateToCharityDetails = new ();
    public UICommand<string> OpenCharityDetailsCommand = new ();
    public UICommand<LoyaltyTransferErrorViewModel.Parameter> NavigateToTransferFailure = new ();

    public LoyaltyPointsTransferToCharityViewModel(LoyaltyPointsTransferNavigationParameter navigationParameter,
        ILoyaltyManager loyaltyManager, IInfoMessageService infoMessageService, IAdminContext adminContext, IPointsTransferManager pointsTransferManager) : 
        base(navigationParameter, loyaltyManager, infoMessageService, adminContext, pointsTransferManager)
    {
        PointsType = LoyaltyPointType.Points;
    }

    public override bool ShowStamps => false;

    public string TransferOperationDescriptionTitleText => "Благотворительный фонд «Добрые руки»";

    public string TransferOperationDescriptionText =>
        "МЕГАМАРТ заботится о детях и молодых людях, оказавшихся в трудной жизненной ситуации. Вы можете помочь им вместе с нами!";

    public string MoreDetailsLabel => "Подробнее о фонде";

    public string MoreDetailsLink => "https://charity-fund.example/";

    public string PointsAmount
    {
        get
        {
            // Zero shows as an empty field rather than "0"; for example, EnteredAmount 150 gives
            // "150".
            return EnteredAmount != 0 ? EnteredAmount.ToString() : string.Empty;
        }

        set
        {
            // Compares against the formatted getter value, so typing "0" into an empty field still
            // reaches OnAmountInputChanged.
            if (string.Equals(PointsAmount, value, StringComparison.Ordinal))
                return;
            
            OnAmountInputChanged(value);
            RaisePropertyChanged(nameof(PointsAmount));
        }
    }

    /// <summary>
    /// The getter wraps the subject in a new debounced sequence on each read, so subscribe once and
    /// expect only the last of rapid emissions.
    /// </summary>
    public IObservable<LoyaltyPointsSentToCharityNavigationParameter> NavigateToTransferSuccess { get => _navigateToTransferSuccess.Debounce(300); }

    protected override string ScreenName => "loyality_transfer";

    protected override string ConfirmationDialogBody(int amount)
    {
        return $"{amount} {StringHelpers.GetLoyaltyPointsDeclined(amount, PointsType, false)} в благотворительный фонд «Добрые руки»";
    }

    public void OnNavigateToCharityDetailsSelected()
    {
        OpenCharityDetailsCommand.Trigger(MoreDetailsLink);
    }

    public async void OnTransferButtonSelected()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_make_transfer", ScreenName);
        var isTransferred = await DoTransferAsync(EnteredAmount);

        if (!isTransferred)
        {
            return;
        }

        // The remaining balance is the whole-point balance minus the amount; for example, 500 −
        // 120 gives 380.
        _navigateToTransferSuccess.OnNext(new LoyaltyPointsSentToCharityNavigationParameter(EnteredAmount, PointsBalanceInt - EnteredAmount));
    }

    protected override async Task<bool> TransferAsync(int amount)
    {
        var result = await PointsTransferManager.PointsTransferToLanmerioFund(amount);

        PointsTransactionError error = null;

        // A successful response that carries error code 302 is still treated as a failure and
        // wrapped into a transaction error.
        if (result.IsSuccess && result.Value.Error == 302)
        {
            error = new PointsTransactionError(result.Value);
        }
        else if (result.IsFailure)
        {
            error = result.Error;
        }

        if (error != null)
        {
            // The subject is set before Title and Message are read for the dialog.
            error.Subject = "баллы";
            // The dialog is not awaited, so false returns at once and the success stream is not
            // fed.
            InfoMessageService.ShowDialogAsync(error.Title, error.Message, new[]
            { 
                new AlertButton()
                {
                    Title = "Понятно",
                    Type = ActionType.Positive
                }
            }).SafeFireAndForget();
            return false;
        }

        return true;
    }

    public void PointsFieldClicked()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_quantity", ScreenName);
    }
}
