/*
 * Backs the maintenance screen. The title, message and button text are read once from the admin
 * app config at construction, while Status and the QR button visibility are read from it on every
 * access. The action button runs the maintenance check through the manager and emits a close
 * signal only when that check reports no maintenance. The QR button emits its own signal at once.
 * Views see both signals only through the debounced command observables.
 */
using System.Reactive;
using System.Reactive.Subjects;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.Base;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Lanmerio.Common.Maintenance;
using Lanmerio.Common.PersonalCabinet;
using AsyncAwaitBestPractices;

namespace Lanmerio.Common.AppConfigError;

public class MaintenanceViewModel : ScreenViewModel
{
    private readonly Parameter _parameter;
    private readonly IMaintenanceManager _maintenanceManager;
    private readonly IUserContext _userContext;
    private readonly IAdminContext _adminContext;
    private readonly IRestartService _restartService;
    /// <summary>
    /// Both subjects are private; subscribers reach them only through OnCloseCommand and
    /// OnQRCodeCommand.
    /// </summary>
    private readonly Subject<Unit> _onClose = new();
    private readonly Subject<Unit> _onQRCode = new();

    /// <summary>
    /// Parameter carries no data and is only stored.
    /// </summary>
    public MaintenanceViewModel(Parameter parameter, IMaintenanceManager maintenanceManager, IUserContext userContext, IAdminContext adminContext, IRestartService restartService)
    {
        _parameter = parameter;
        _maintenanceManager = maintenanceManager;
        _userContext = userContext;
        _adminContext = adminContext;
        _restartService = restartService;
        // The texts are captured once here, so a later config sync does not change them on this
        // instance.
        Title = _adminContext.AppConfig.MaintenanceTitle;
        Message = _adminContext.AppConfig.MaintenanceMessage;
        ButtonText = _adminContext.AppConfig.MaintenanceButtonTitle;
    }

    public IObservable<Unit> OnCloseCommand => _onClose.Debounce(300);
    public IObservable<Unit> OnQRCodeCommand => _onQRCode.Debounce(300);
    
    /// <summary>
    /// Статус приложения
    /// </summary>
    public MaintenanceType Status => _adminContext.AppConfig.MaintenanceStatus;

    /// <summary>
    /// Тайтл
    /// </summary>
    public string Title { get; }

    /// <summary>
    /// Сообщение
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// Текст кнопки
    /// </summary>
    public string ButtonText { get; }

    /// <summary>
    /// Видать кнопку быстрого QR-кода лояльности
    /// </summary>
    public bool IsQRCodeButtonVisible => _userContext.Authorized 
                                         && _userContext.Profile != null
                                         && _adminContext.AppConfig.MaintenanceStatus != MaintenanceType.Warning;

    /// <summary>
    /// Текст кнопки быстрого QR-кода лояльности
    /// </summary>
    public string QRCodeButtonText => "Показать карту лояльности";

    /// <summary>
    /// Обработчик нажатия кнопки действия
    /// </summary>
    public void OnActionClick()
    {
        // Fire-and-forget keeps the handler synchronous; the check's result arrives later and can
        // only trigger _onClose.
        OnActionClickAsync().SafeFireAndForget();
    }

    /// <summary>
    /// Обработчик нажатия кнопки быстрого доступа к qr-коду лояльности
    /// </summary>
    public void OnQRCodeClick()
    {
        _onQRCode.OnNext(Unit.Default);
    }

    private async Task OnActionClickAsync()
    {
        // CheckMaintenance returns false only after a successful sync that reports Disabled or
        // Warning. A failed sync counts as still under maintenance, so the screen stays open.
        if (!await _maintenanceManager.CheckMaintenance())
        {
            _onClose.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Параметры
    /// </summary>
    public class Parameter
    {
    }
}
