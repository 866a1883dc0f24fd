/*
 * Runs the QR scanning screen for adding a loyalty card. Each scanned code goes to
 * OnBarcodeResult, which checks its format and sets the frame state to red or green. It also
 * pushes a matching message through ShowSnackBarMessage. After two seconds it resets the frame to
 * default. A valid code is then emitted on CloseAndPassResultBackCommand. The manual-entry button
 * raises EnterManullyCommand instead. IsScanProcessing and _isScanSuccessfullyFinished are shared
 * flags that turn away scans arriving mid-flow or after a success.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Lanmerio.Common.Analytics;
using Lanmerio.Common.Analytics.AppCenter;
using Lanmerio.Common.BarcodeScanner;
using Lanmerio.Common.Base;
using Lanmerio.Common.Ecom.PriceChecker;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Navigation;

namespace Lanmerio.Common.LoyaltyProgram.ViewModels.CardRollout;

public class CardScannerViewModel : ScreenViewModel, IScannerViewModel
{
    /// <summary>
    /// Milliseconds the red or green frame stays up before it is reset. IsScanProcessing stays true
    /// for this whole wait, so every scan in that window is ignored.
    /// </summary>
    private const int ShowScanMessageDelayMs = 2000;

    /// <summary>
    /// Carries all three frame messages: the error, the success and the textless reset. The view
    /// sees it as ShowSnackBarMessage.
    /// </summary>
    private readonly Subject<UserMessage> _showDialogError = new Subject<UserMessage>();
    private readonly Subject<string> _closeAndReturnResult = new Subject<string>();
    private readonly Subject<Unit> _enterManuallySubject = new Subject<Unit>();

    private bool _isScanAnalysisEnabled = true;
    /// <summary>
    /// Set only after a valid code has been emitted and never cleared. After that, every later
    /// OnBarcodeResult call returns at once.
    /// </summary>
    private bool _isScanSuccessfullyFinished;
    private bool _isScanProcessing;
    private MessageState _scannerFrameState = MessageState.Default;

    public readonly BarcodeType[] PossibleBarcodeTypes = [BarcodeType.Qr];

    public string TopPrompt => "Добавьте карту";

    public string PromptAboveFocusWindow => "Отсканируйте QR-код\nна вашей карте АШАН";

    public string InvalidQrMessageText => "Не удалось отсканировать QR-код.\nПопробуйте еще раз.";

    public string SuccessfullyScannedMessageText => "QR-код отсканирован";

    public bool IsScanProcessing
    {
        get => _isScanProcessing;
        private set
        {
            if (_isScanProcessing == value)
                return;

            _isScanProcessing = value;
            RaisePropertyChanged(nameof(IsScanProcessing));
        }
    }

    public IObservable<UserMessage> ShowSnackBarMessage => _showDialogError;

    /// <summary>
    /// Emits the accepted card code, passed through Debounce(300).
    /// </summary>
    public IObservable<string> CloseAndPassResultBackCommand => _closeAndReturnResult
        .Debounce(300);

    public IObservable<Unit> EnterManullyCommand => _enterManuallySubject
        .Debounce(300);

    public MessageState ScannerFrameState
    {
        get => _scannerFrameState;
        private set
        {
            if (_scannerFrameState == value)
                return;

            _scannerFrameState = value;
            RaisePropertyChanged(nameof(ScannerFrameState));
        }
    }

    public bool ScannerAnalysisEnabled
    {
        get => _isScanAnalysisEnabled;
        set
        {
            if (_isScanAnalysisEnabled == value)
                return;

            _isScanAnalysisEnabled = value;
            RaisePropertyChanged(nameof(ScannerAnalysisEnabled));
        }
    }

    public void OnDialogErrorOkClicked()
    {
    }

    public string EnterManuallyText => "Ввести вручную";

    /// <summary>
    /// A result is accepted only if no scan is in progress and none has succeeded.
    /// IsCardNumberFormat decides validity; if it throws, the exception is reported and the code
    /// counts as invalid.
    /// </summary>
    public async Task OnBarcodeResult(string qrCode)
    {
        if (_isScanSuccessfullyFinished || IsScanProcessing)
            return;

        IsScanProcessing = true;
        var isScanSuccessfullyFinished = false;

        try
        {
            // For example, if a second code arrives during the two-second success wait, the guard
            // above drops it because IsScanProcessing is still true.
            isScanSuccessfullyFinished = qrCode.IsCardNumberFormat();
        }
        catch (Exception e)
        {
            DevAnalytics.Report("Failed to scan card", e);
        }

        if (!isScanSuccessfullyFinished)
        {
            // The invalid path clears IsScanProcessing only after the red frame has been reset, so
            // the next scan is accepted about two seconds later.
            await ShowInvalidQrMessage();

            IsScanProcessing = false;
            return;
        }

        // The green frame and its two-second wait come before the code is emitted.
        // IsScanProcessing stays true until after OnNext, so no second result can slip in before
        // the finished flag is set.
        await ShowSuccessfullyScannedMessage();

        _closeAndReturnResult.OnNext(qrCode);
        _isScanSuccessfullyFinished = true;

        IsScanProcessing = false;
    }

    private async Task ShowInvalidQrMessage()
    {
        AppAnalytics.Firebase.ManualScreenView("loyality_scan_error");
        AppAnalytics.AppMetrica.ScanLoyaltyError();
        ScannerFrameState = MessageState.Red;

        // The setter above already notifies on a change. This call notifies again even when the
        // state was already red.
        RaisePropertyChanged(nameof(ScannerFrameState));
        // The message takes its state from ScannerFrameState just after it was set, so it is Red
        // here.
        _showDialogError.OnNext(new UserMessage
        {
            MessageState = ScannerFrameState,
            Message = InvalidQrMessageText
        });

        await WaitAndRestoreDefaultFrame();
    }

    private async Task ShowSuccessfullyScannedMessage()
    {
        AppAnalytics.Firebase.ManualScreenView("loyality_scan_success");
        AppAnalytics.AppMetrica.ScanLoyaltySuccess();
        ScannerFrameState = MessageState.Green;

        RaisePropertyChanged(nameof(ScannerFrameState));
        _showDialogError.OnNext(new UserMessage
        {
            MessageState = ScannerFrameState,
            Message = SuccessfullyScannedMessageText
        });

        await WaitAndRestoreDefaultFrame();
    }

    private async Task WaitAndRestoreDefaultFrame()
    {
        await Task.Delay(ShowScanMessageDelayMs);

        ScannerFrameState = MessageState.Default;

        RaisePropertyChanged(nameof(ScannerFrameState));
        // The reset message has only the Default state and no text.
        _showDialogError.OnNext(new UserMessage
        {
            MessageState = ScannerFrameState
        });
    }

    public void EnterManually()
    {
        AppAnalytics.Firebase.ButtonClick("loyality_scan_manual_input");
        AppAnalytics.AppMetrica.ScanLoyaltyManualInput();
        _enterManuallySubject.OnNext(Unit.Default);
    }
}
