/*
 * Drives the screen that sends points or stamps to another participant by phone number. PhoneText
 * holds the digits after the country code. The view reports a filled mask through
 * IsPhoneNumberComplete, which rejects the user's own number, and IsPhoneValid combines text,
 * completeness and the invalid flag set by ShowIncorrectPhone. The transfer hook calls the points
 * or stamps API; a not-found error appears inline and other errors in a dialog. On success a
 * remaining-balance text goes out on a debounced stream. The stamps tab switches mode in place,
 * while the points tab navigates back to the options screen.
 */
using System;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using CSharpFunctionalExtensions;
using Lanmerio.Common.Base.Errors.Custom;
using Lanmerio.Common.Analytics;
using Unit = System.Reactive.Unit;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.LoyaltyProgram.Enums;
using Lanmerio.Common.LoyaltyProgram.Extensions;
using System.Reactive.Subjects;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.AccomplishedTransfer;
using Lanmerio.Common.LoyaltyProgram.Managers;
using Lanmerio.Common.AdminTool;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.PointsTransfer.Points;

public class LoyaltyPointsTransferToNumberViewModel : LoyaltyTransferInputViewModel
{
    private bool _isPhoneNumberComplete;
    private Lanmerio.Common.PersonalCabinet.IUserContext _userContext;
    private bool _isPhoneNumberInvalid;
    private readonly Subject<string> _updatePhoneText = new ();
    private readonly Subject<LoyaltyPointsSentToNumberNavigationParameter> _navigateToTransferSuccess = new ();
    private string _pointsAmount = "";
    private string _phoneText = string.Empty;
    private string _phoneNumberNotFoundLabel = string.Empty;
    public UICommand<LoyaltyTransferErrorViewModel.Parameter> NavigateToTransferFailure = new ();
    public UICommand NavigateToTransferOptionsCommand = new ();

    public LoyaltyPointsTransferToNumberViewModel(LoyaltyPointsTransferNavigationParameter navigationParameter,
        ILoyaltyManager loyaltyManager, IInfoMessageService infoMessageService, IAdminContext adminContext, IUserContext userContext, IPointsTransferManager pointsTransferManager) : 
        base(navigationParameter, loyaltyManager, infoMessageService, adminContext, pointsTransferManager)
    {
        // The mode comes from the navigation parameter, so the options screen's stamps tab opens
        // this screen directly in stamps mode.
        PointsType = navigationParameter.PointType;
        _userContext = userContext;
    }

    public string PointsAmount
    {
        get => _pointsAmount;
        // Stores the raw text and raises its change before passing it to OnAmountInputChanged; the
        // charity screen instead derives its text from the amount.
        set
        {
            if (string.Equals(_pointsAmount, value, StringComparison.Ordinal))
                return;

            _pointsAmount = value;
            RaisePropertyChanged(nameof(PointsAmount));
            OnAmountInputChanged(value);
        }
    }

    protected override string ConfirmationDialogBody(int amount)
    {
        // For example, amount 5 with PhoneText "1234567890" ends with "+7 (123) 456-78-90" on its
        // own line.
        return $"{amount} {StringHelpers.GetLoyaltyPointsDeclinedAccusative(amount, PointsType, false)} получателю:\n{PhoneTextFormatted}";
    }

    public string PhoneNumberHint => "Номер телефона";

    public string PhoneText
    {
        get => _phoneText;
        set
        {
            if (string.Equals(_phoneText, value, StringComparison.Ordinal))
                return;

            _phoneText = value;
            RaisePropertyChanged(nameof(PhoneTextFormatted));

            RaisePropertyChanged(nameof(IsPhoneValid));
            RaisePropertyChanged(nameof(PhoneText));
        }
    }

    private string PhoneTextFormatted => $"+7 {long.Parse(PhoneText):(000) 000-00-00}";

    public string PhoneMask => PersonalCabinetConstants.PhoneMask;

    /// <summary>
    /// The view sets this as the mask fills or empties; only a change re-runs the checks below.
    /// </summary>
    public bool IsPhoneNumberComplete
    {
        get => _isPhoneNumberComplete;
        set
        {
            if (_isPhoneNumberComplete == value)
                return;

            _isPhoneNumberComplete = value;

            RaisePropertyChanged(nameof(IsPhoneValid));
            RaisePropertyChanged(nameof(IsPhoneNumberComplete));

            if (_isPhoneNumberComplete)
            {
                // PhoneText lacks the leading 7 that the profile phone carries. With no profile
                // loaded, the comparison is false and the number is accepted.
                var isContactTransfer = "7" + PhoneText == _userContext.Profile?.Phone;

                if (isContactTransfer)
                    ShowIncorrectPhone("Нельзя указать свой номер телефона");
                else
                {
                    IsPhoneNumberInvalid = false;
                    RaisePropertyChanged(nameof(IsPhoneNumberInvalid));
                }
            }
            else
            {
                // Editing away from a complete number clears any earlier own-number or not-found
                // error.
                IsPhoneNumberInvalid = false;
                RaisePropertyChanged(nameof(IsPhoneNumberInvalid));
            }

            // Raised on every change of completeness so that the transfer button state is re-read.
            RaisePropertyChanged(nameof(IsTransferButtonEnabled));
        }
    }
    
    public bool IsPhoneNumberInvalid
    {
        private set
        {
            if (_isPhoneNumberInvalid == value)
                return;

            _isPhoneNumberInvalid = value;
            RaisePropertyChanged(nameof(IsPhoneValid));
            RaisePropertyChanged(nameof(IsPhoneNumberInvalid));
        }
        get => _isPhoneNumberInvalid;
    }
    
    public string PhoneNumberNotFoundLabel
    {
        get => _phoneNumberNotFoundLabel;

        private set
        {
            if (string.Equals(_phoneNumberNotFoundLabel, value, StringComparison.Ordinal))
                return;

            _phoneNumberNotFoundLabel = value;
            RaisePropertyChanged(nameof(PhoneNumberNotFoundLabel));
        }
    }

    /// <summary>
    /// For example, a complete number that matches the user's own phone has IsPhoneNumberInvalid
    /// set, so it is not valid.
    /// </summary>
    public override bool IsPhoneValid => !string.IsNullOrEmpty(PhoneText) && IsPhoneNumberComplete && !IsPhoneNumberInvalid;

    /// <summary>
    /// Each read builds a new debounced sequence. The subscriber receives the chosen contact's
    /// phone and must apply it, because PhoneText is not set here.
    /// </summary>
    public IObservable<string> UpdatePhoneCommand { get => _updatePhoneText.Debounce(300); }
    public IObservable<LoyaltyPointsSentToNumberNavigationParameter> NavigateToTransferSuccess { get => _navigateToTransferSuccess.Debounce(300); }

    protected override string ScreenName => "loyality_transfer";

    public void OnContactPhoneSelected(string phone)
    {
        // An empty contact phone is rejected with an error snackbar, and nothing is emitted.
        if (string.IsNullOrEmpty(phone))
        {
            InfoMessageService.ShowSnackbar("Некорректный формат номера телефона", SnackbarImage.Error);

            return;
        }
        _updatePhoneText.OnNext(phone);
    }

    public async void OnTransferButtonSelected()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_make_transfer", ScreenName);
        var isTransferred = await DoTransferAsync(EnteredAmount);
        if (!isTransferred)
        {
            return;
        }

        // The remainder is clamped at zero; for example, 20 stamps with 30 entered gives 0 rather
        // than −10.
        var remainingBalance = PointsType == LoyaltyPointType.Points ? 
            PointsBalanceInt - EnteredAmount : StampsBalance - EnteredAmount;
        remainingBalance = Math.Max(remainingBalance, 0);

        var remainingBalanceText = "";

        if (PointsType == LoyaltyPointType.Points)
        {
            // Points keep the balance's fractional part. Fraction 50 with 70 whole points
            // remaining gives "70.50" with a fixed word form, while fraction 0 gives "70.00" with
            // a word declined for 70.
            if (PointsBalanceFraction == 0)
            {
                remainingBalanceText = $"{remainingBalance}.00 {StringHelpers.GetLoyaltyPointsDeclined(remainingBalance, LoyaltyPointType.Points, false)}";
            }
            else
            {
                remainingBalanceText = $"{remainingBalance}.{PointsBalanceFraction:00} балла";
            }
        }
        else
        {
            remainingBalanceText = $"{remainingBalance} {StringHelpers.GetLoyaltyPointsDeclined(remainingBalance, LoyaltyPointType.Stamps, false)}";
        }

        _navigateToTransferSuccess.OnNext(new LoyaltyPointsSentToNumberNavigationParameter(PointsType, PhoneTextFormatted, EnteredAmount, 
            remainingBalanceText));
    }

    protected override async Task<bool> TransferAsync(int amount)
    {
        // The country digit 7 is prepended to form the number passed to the manager.
        long.TryParse("7" + PhoneText, out long phoneNumber);

        var result = PointsType == LoyaltyPointType.Points ?
            await PointsTransferManager.PointsTransferToAnotherUserAsync(phoneNumber, amount) :
            await PointsTransferManager.StampsTransferToAnotherUserAsync(phoneNumber, amount);

        PointsTransactionError error = null;

        // As on the charity screen, a successful response with error code 302 counts as a failure.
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
            // A number that is not found is shown under the phone field instead of in a dialog, so
            // the user can correct it.
            if (error.ErrorType == PointsTransactionError.Type.PhoneNumberNotFound)
            {
                ShowIncorrectPhone(error.Message);

                return false;
            }

            // The subject word follows the current mode and is set before the dialog reads Title
            // and Message.
            error.Subject = PointsType == LoyaltyPointType.Points ? "баллы" : "марки";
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

    private void ShowIncorrectPhone(string message)
    {
        // The label is set before the flag, so the message is in place when the invalid state is
        // raised.
        PhoneNumberNotFoundLabel = message;
        IsPhoneNumberInvalid = true;

        RaisePropertyChanged(nameof(PhoneNumberNotFoundLabel));
        RaisePropertyChanged(nameof(IsPhoneNumberInvalid));
    }

    public void PointsFieldClicked()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_quantity", ScreenName);
    }

    public void PhoneFieldClicked()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_transfer_tap_on_phone", ScreenName);
    }

    /// <summary>
    /// In stamps mode, the points tab leaves this screen for the options screen rather than
    /// switching in place.
    /// </summary>
    public override void PointsTabTapped()
    {
        if (PointsType == LoyaltyPointType.Points)
            return;

        NavigateToTransferOptionsCommand.Trigger();
    }

    public override void StampsTabTapped()
    {
        if (PointsType == LoyaltyPointType.Stamps)
            return;
        
        SwitchTo(LoyaltyPointType.Stamps);
    }

    /// <summary>
    /// Resets the amount and phone so nothing entered for one mode carries over, then raises the
    /// labels and hints whose text depends on PointsType.
    /// </summary>
    private void SwitchTo(LoyaltyPointType pointsType)
    {
        PointsType = pointsType;

        EnteredAmount = 0;
        PointsAmount = "";
        PhoneText = "";

        RaisePropertyChanged(nameof(EnterPointsLabel));
        RaisePropertyChanged(nameof(PointsHint));
        RaisePropertyChanged(nameof(EnteredAmount));
        RaisePropertyChanged(nameof(PointsAmount));
        RaisePropertyChanged(nameof(PhoneText));
    }
}
