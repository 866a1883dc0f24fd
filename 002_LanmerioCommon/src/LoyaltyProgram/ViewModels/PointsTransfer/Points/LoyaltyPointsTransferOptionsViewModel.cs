/*
 * Drives the screen where the user picks between a transfer to a charity fund and a transfer to
 * another participant by phone. Each choice logs an analytics click and then asks the loyalty
 * manager whether the connection is lost. If it is, the view model switches to the error state and
 * stores a title specific to that choice; otherwise it fires the matching navigation command with
 * a points-type parameter. Title returns that stored title only while in the error state and the
 * screen title otherwise. The disabled flags and messages are read live from the loyalty manager.
 */
using System;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Abstract;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.InfoPages;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;
using Lanmerio.Common.LoyaltyProgram.ViewModels;
using Lanmerio.Common.AdminTool;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Lanmerio.Common.Analytics;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class LoyaltyPointsTransferOptionsViewModel : LoyaltyBaseTransferViewModel
{
    private readonly ILoyaltyManager _loyaltyManager;
    private readonly UrlNavigationHandler _urlNavigationHandler;
    public string CharityOptionTitle { get; } = "В благотворительный фонд «Добрые руки»";
    public string CharityOptionDescription { get; } = "МЕГАМАРТ заботится о детях и молодых людях, оказавшихся в трудной жизненной ситуации. Вы можете помочь им вместе с нами!";
    public string PhoneNumberOptionTitle { get; } = "Родным и друзьям";
    public string PhoneNumberOptionDescription { get; } = "У ваших близких есть карта МЕГАМАРТ? Вы можете подарить им свои баллы!";

    public UICommand<LoyaltyPointsTransferNavigationParameter>
        NavigateToCharityTransferCommand = new UICommand<LoyaltyPointsTransferNavigationParameter>();

    public UICommand<LoyaltyPointsTransferNavigationParameter>
        NavigateToPhoneNumberTransferCommand = new UICommand<LoyaltyPointsTransferNavigationParameter>();

    public LoyaltyPointsTransferOptionsViewModel(ILoyaltyManager loyaltyManager, IInfoMessageService infoMessageService, IAdminContext adminContext,
        UrlNavigationHandler urlNavigationHandler) : base(loyaltyManager, infoMessageService, adminContext)
    {
        _loyaltyManager = loyaltyManager;
        _urlNavigationHandler = urlNavigationHandler;
        // Seeds the stored title so Title has a value before either choice sets an error title.
        _title = ScreenTitle;
        // Fixes the mode to points; the stamps-tab guard below depends on this value.
        PointsType = LoyaltyPointType.Points;
    }

    public string TransferRulesText =>
        "К переводу доступны только баллы, экспресс-баллы перевести невозможно. Переведенные баллы возврату не подлежат.";

    /// <summary>
    /// Each flag is the inverse of the manager's enabled flag, so a view can bind "disabled"
    /// directly; the flags are recomputed on every read.
    /// </summary>
    public bool IsPointsTransferDisabled => !_loyaltyManager.IsPointsTransferEnabled;
    public bool IsPointsTransferToLanmerioFundDisabled => !_loyaltyManager.IsPointsTransferToLanmerioFundEnabled;
    public bool IsPointsTransferToUserDisabled => !_loyaltyManager.IsPointsTransferToUserEnabled;

    public string PointsTransferDisabledMessage => _loyaltyManager.PointsTransferDisabledMessage;

    public string PointsTransferToLanmerioFundDisabledMessage => _loyaltyManager.PointsTransferToLanmerioFundDisabledMessage;
    public string PointsTransferToUserDisabledMessage => _loyaltyManager.PointsTransferToUserDisabledMessage;

    protected override string ConfirmationDialogBody(int amount)
    {
        return "";
    }

    private string _title;
    
    /// <summary>
    /// Outside the error state the setter's value is stored but not shown, so an error title set by
    /// a choice appears only once State is Error.
    /// </summary>
    public string Title
    {
        get
        {
            if (State == VisualState.Error)
            {
                return _title;
            }

            return ScreenTitle;
        }
        set
        {
            if (string.Equals(_title, value, StringComparison.Ordinal))
                return;

            _title = value;
            RaisePropertyChanged(nameof(Title));
        }
    }

    public string ConnectionErrorText => _loyaltyManager.ConnectionErrorText;
    public string ConnectionErrorImage => _loyaltyManager.ConnectionErrorImage;

    protected override string ScreenName => "loyality_transfer";

    public void OnTransferToCharitySelected()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_charity", ScreenName);
        // Runs after the click is logged, so the analytics event fires even when navigation is
        // blocked.
        if (_loyaltyManager.IsConnectionLost)
        {
            // State is set before Title, so the raised Title change is read while already in the
            // error state and returns the new title.
            State = VisualState.Error;
            Title = "Перевод баллов в Фонд МЕГАМАРТ";
            return;
        }

        NavigateToCharityTransferCommand.Trigger(GetLoyaltyPointsTransferNavigationParameter(LoyaltyPointType.Points, false));
    }

    public void OnTransferToPhoneNumberSelected()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_participant", ScreenName);
        if (_loyaltyManager.IsConnectionLost)
        {
            State = VisualState.Error;
            Title = "Перевод баллов участнику ПЛ";
            return;
        }

        NavigateToPhoneNumberTransferCommand.Trigger(GetLoyaltyPointsTransferNavigationParameter(LoyaltyPointType.Points, false));
    }

    /// <summary>
    /// Opens the phone-number transfer screen in stamps mode through the phone-number command,
    /// instead of switching this screen.
    /// </summary>
    public override void StampsTabTapped()
    {
        if (PointsType == LoyaltyPointType.Stamps)
            return;

        NavigateToPhoneNumberTransferCommand.Trigger(GetLoyaltyPointsTransferNavigationParameter(LoyaltyPointType.Stamps, false));
    }

    /// <summary>
    /// Passes links to the injected URL handler unchanged.
    /// </summary>
    public void HandleUrl(string url)
    {
        _urlNavigationHandler.HandleUrl(url);
    }
}
