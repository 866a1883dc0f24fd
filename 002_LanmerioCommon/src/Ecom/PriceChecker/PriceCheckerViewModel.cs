/*
 * Drives the camera price-checker screen. Scanned codes enter through OnBarcodeResult into a
 * TaskQueue that runs one ValidateProduct at a time. That step pauses scanner analysis, asks
 * PriceChecker.Validate, then either shows the product or shows an error for five seconds before
 * resuming. Start logs the opening and, with an active store, sends a "price_check_login" event.
 * OnResumed rechecks camera permission and the store, then opens the address picker or cancels.
 * ScannerAnalysisEnabled is the shared switch that pausing, validation and the error dialog turn
 * off and on.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.BarcodeScanner;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Common.Binding;
using Lanmerio.Common.Ecom.PriceChecker.Dto;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Logs;
using Lanmerio.Common.Navigation;
using Lanmerio.Common.PersonalCabinet;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;

namespace Lanmerio.Common.Ecom.PriceChecker;

public class PriceCheckerViewModel : ScreenViewModel, IScannerViewModel
{
    private readonly PriceChecker _priceChecker;
    private readonly PriceCheckerContext _priceCheckerContext;
    private readonly PriceCheckerService _priceCheckerService;
    private readonly ILogService _logService;
    private readonly IAdminContext _adminContext;
    private readonly IUserContext _userContext;

    /// <summary>
    /// Public list of accepted formats: EAN-8 and EAN-13.
    /// </summary>
    public readonly BarcodeType[] PossibleBarcodeTypes =
    {
        BarcodeType.Ean8,
        BarcodeType.Ean13
    };

    public UICommand<PriceCheckerAddressViewModel.Parameter, PriceCheckerAddressViewModel.Parameter> OpenAddressCommand
    {
        get;
    } = new(p => p);
    public UICommand ShowManualAddingCommand { get; } = new();
    public UICommand SendInfoAfterOpenPricecheckerCommand { get; } = new();
    public UICommand ShowErrorCommand { get; } = new();
    public UICommand HideErrorCommand { get; } = new();

    public UICommand<ProducModels.Product, ProducModels.Product> ShowProductCommand
    {
        get;
    } = new(p => p);

    public UICommand CancelPriceCheckerCommand { get; } = new();

    private bool _successScanIndicatorEnabled;
    private bool _flashEnabled;
    private bool _throbberEnabled;
    /// <summary>
    /// Analysis starts on, and camera permission is assumed granted until CheckCameraPermissions
    /// runs on resume.
    /// </summary>
    private bool _scannerAnalysisEnabled = true;
    private bool _hasCameraPermissions = true;
    /// <summary>
    /// Runs validations; OnBarcodeResult drops new codes while this queue has a running task.
    /// </summary>
    private readonly TaskQueue _scannedQueue = new();


    public PriceCheckerViewModel(
        PriceChecker priceChecker,
        PriceCheckerService priceCheckerService,
        ILogService logService,
        IAdminContext adminContext,
        IUserContext userContext,
        PriceCheckerContext priceCheckerContext)
    {
        _priceChecker = priceChecker;
        _priceCheckerService = priceCheckerService;
        _logService = logService;
        _adminContext = adminContext;
        _userContext = userContext;
        _priceCheckerContext = priceCheckerContext;
        
        // Triggering the command only feeds this PerformDebouncingTask pipeline, which calls
        // SendInfoAfterOpenPricechecker. The subscription is disposed with CloseDisposable.
        SendInfoAfterOpenPricecheckerCommand
            .PerformDebouncingTask(SendInfoAfterOpenPricechecker)
            .Subscribe().AddTo(CloseDisposable);
        
        TabBarVisible = false;
    }

    /// <summary>
    /// Null-forgiving read of the context's address. OnResumed re-raises it, so a change made while
    /// another screen was on top reaches the view.
    /// </summary>
    public string AddressTopTitle => _priceCheckerContext.Address!;

    public string ScanPromptText => "Для сканирования поместите штрихкод в рамку";

    public string ScanErrorText => "Штрих-код товара не найден. Пожалуйста, обратитесь к сотруднику магазина.";

    public string EnterBarcodeButton => "Ввести штрихкод";

    public string NoCameraTitle => "Предоставьте доступ к камере";

    public string NoCameraSubtitle => "Вы сможете быстро узнать цену на\nтовар и добавить его в корзину";

    public string NoCameraSettings => "Открыть настройки";

    public bool SuccessScanIndicatorEnabled
    {
        get => _successScanIndicatorEnabled;
        set
        {
            if(_successScanIndicatorEnabled == value)
                return;
            _successScanIndicatorEnabled = value;
            RaisePropertyChanged(nameof(SuccessScanIndicatorEnabled));
        }
    }

    public bool FlashEnabled
    {
        get => _flashEnabled;
        set
        {
            if(_flashEnabled == value)
                return;
            _flashEnabled = value;
            RaisePropertyChanged(nameof(FlashEnabled));
        }
    }

    public bool ThrobberEnabled
    {
        get => _throbberEnabled;
        set
        {
            if(_throbberEnabled == value)
                return;
            _throbberEnabled = value;
            RaisePropertyChanged(nameof(ThrobberEnabled));
        }
    }

    public bool ScannerAnalysisEnabled
    {
        get => _scannerAnalysisEnabled;
        set
        {
            if(_scannerAnalysisEnabled == value)
                return;
            _scannerAnalysisEnabled = value;
            RaisePropertyChanged(nameof(ScannerAnalysisEnabled));
        }
    }

    public bool HasCameraPermissions
    {
        get => _hasCameraPermissions;
        set
        {
            if(_hasCameraPermissions == value)
                return;
            _hasCameraPermissions = value;
            RaisePropertyChanged(nameof(HasCameraPermissions));
        }
    }

    public override async Task Start()
    {
        await base.Start();
        _logService.LogInfo(nameof(PriceCheckerViewModel), "Открыт PriceChecker", LogType.UserAction, SystemType.MobileApp);
        // The event carries the store id, so it is sent only when a store is already active;
        // otherwise OnResumed routes to the address picker.
        if (_priceCheckerContext.HasActiveStore)
        {
            SendInfoAfterOpenPricecheckerCommand.Trigger();
        }
    }
    
    public override async Task OnResumed()
    {
        await base.OnResumed();
        RaisePropertyChanged(nameof(AddressTopTitle));
        await CheckCameraPermissions();
        ThrobberEnabled = false;
        // OnPaused turns analysis off on every platform, but only Android turns it back on here.
        // Elsewhere it stays off until RestartScannerAnalysis, OnDialogErrorOkClicked or a failed
        // validation enables it.
        if (DeviceInfo.Platform == DevicePlatform.Android)
            ScannerAnalysisEnabled = true;
        // The flag is cleared before cancelling, so coming back from the address screen without a
        // store closes the price checker once, not on every later resume.
        if (_priceCheckerContext.BackFromAddressWithNoStore)
        {
            _priceCheckerContext.BackFromAddressWithNoStore = false;
            CancelPriceCheckerCommand.Trigger();
        }
        else
        {
            // With no store yet, opens the address picker with Parameter(false), the same as
            // tapping the address.
            if(!_priceCheckerContext.HasActiveStore)
            {
                var parameter = new PriceCheckerAddressViewModel.Parameter(false);
                OpenAddressCommand.Trigger(parameter);
            }
        }
        
       
        
    }
    
    private async Task SendInfoAfterOpenPricechecker()
    {
        // A missing AppConfig counts as disabled.
        if (_adminContext.AppConfig?.PriceCheckerMWEventsEnabled ?? false)
        {
            // PriceCheckerStore is dereferenced with !, relying on the HasActiveStore check in
            // Start. ClientId falls back to an empty string when there is no profile.
            // OperatingSystem joins platform and version, e.g. "Android 14".
            var requestMiddleWarePriceCheckerEventDtoAfterOpenPricechecker = new PriceCheckerMiddleWareEventDtoAfterOpenPricechecker()
            {
                Name = "price_check_login",
                ValueDto = new ValueAfterOpenPricecheckerDto()
                {
                    ClientId = _userContext.Profile?.ClientAccountId ?? String.Empty,
                    StoreId = _priceCheckerContext.PriceCheckerStore!.Id.ToString(),
                    Device = DeviceInfo.Model,
                    OperatingSystem = $"{DeviceInfo.Platform} {DeviceInfo.VersionString}"
                }
            };
            // The returned Result is discarded, so the screen state is the same whether the send
            // succeeds or fails.
            await _priceCheckerService.Events(requestMiddleWarePriceCheckerEventDtoAfterOpenPricechecker);
        }
    }
    
    public void OnAddressClicked()
    {
        var parameter = new PriceCheckerAddressViewModel.Parameter(false);
        OpenAddressCommand.Trigger(parameter);
    }

    public override async Task OnPaused()
    {
        ScannerAnalysisEnabled = false;
        await base.OnPaused();
    }

    private async Task CheckCameraPermissions()
    {
        var permissionStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
        // Any status other than Granted, such as Denied or Unknown, counts as no permission.
        HasCameraPermissions = permissionStatus == PermissionStatus.Granted;
        // Raised again unconditionally so bindings refresh even when the setter saw no change.
        RaisePropertyChanged(nameof(HasCameraPermissions));
    }

    public Task OnBarcodeResult(string barcode)
    {
        // Scans that arrive while a validation runs are dropped, not queued. The task is
        // fire-and-forget, so the scanner callback gets a completed task at once.
        if (!_scannedQueue.HasRunningTasks)
            _scannedQueue.Enqueue(() => ValidateProduct(barcode)).SafeFireAndForget();
        return Task.CompletedTask;

    }

    public void OnAddManualClicked()
    {
        ShowManualAddingCommand.Trigger();
    }

    public void OnClosePriceChecker()
    {
        ScannerAnalysisEnabled = false;
        CancelPriceCheckerCommand.Trigger();
    }

    /// <summary>
    /// Resets analysis, the scan indicator and the throbber together so the scanner is ready for
    /// the next code.
    /// </summary>
    public void OnDialogErrorOkClicked()
    {
        ScannerAnalysisEnabled = true;
        SuccessScanIndicatorEnabled = false;
        ThrobberEnabled = false;
    }

    public void RestartScannerAnalysis()
    {
        ScannerAnalysisEnabled = true;
    }


    private async Task ValidateProduct(string barcode)
    {
        Vibration.Vibrate(200);

        // Analysis stops before the lookup so the camera yields no further results during it.
        ScannerAnalysisEnabled = false;

        var product = await _priceChecker.Validate(barcode);

        if(product != null)
        {
            // On success analysis stays off. Only RestartScannerAnalysis, OnDialogErrorOkClicked
            // or, on Android, OnResumed turns it back on.
            ShowProductCommand.Trigger(product);
        }
        else
        {
            ShowErrorCommand.Trigger();

            // The queue task keeps running through this 5000 ms wait, so OnBarcodeResult ignores
            // scans until the error is hidden and analysis resumes.
            await Task.Delay(5000);

            HideErrorCommand.Trigger();

            ScannerAnalysisEnabled = true;
        }
    }

    public override NavigationPossibilityType OnNavigateFrom()
    {
        CancelPriceCheckerCommand.Trigger();
        // Leaving triggers the cancel command and answers Delayed rather than allowing navigation
        // at once.
        return NavigationPossibilityType.Delayed;
    }
}
