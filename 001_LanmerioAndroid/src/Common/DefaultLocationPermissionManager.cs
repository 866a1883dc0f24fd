/*
 * Asks for background location access behind an in-app disclosure: the user must first accept a
 * yes/no alert, then the system permissions are requested and their final status returned. On
 * Android 11 and later, foreground location is requested before background location. Any denial
 * for which the system still allows a rationale shows the disclosure again with a settings button.
 */
using System;
using System.Threading.Tasks;
using Android.OS;
using Lanmerio.Common.Common;
using Lanmerio.Common.Extensions;
using Microsoft.Maui.ApplicationModel;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;

namespace Lanmerio.Android.Common;

public class DefaultLocationPermissionManager : BaseLocationPermissionManager
{
    private const string DisclosureText =
        "Разрешите доступ к вашему местоположению в любом режиме для поиска ближайшего магазина ПримерМаркет." +
        "\n\n" +
        "Приложение будет использовать ваше местоположение в фоновом режиме.";

    private readonly IInfoMessageService _messageService;

    public DefaultLocationPermissionManager(
        IApplicationSettings applicationSettings,
        IInfoMessageService infoMessageService
    ) : base(applicationSettings)
    {
        _messageService = infoMessageService;
    }
    
    protected override async Task<PermissionStatus> RequestInternal()
    {
        var result = await _messageService.ShowAlertAsync(
            string.Empty,
            DisclosureText,
            AlertButtons.YesNo);

        // Any answer other than the proceeding action, including a null result, ends the flow as
        // Denied without touching system permissions.
        if (result is not { Type: ActionType.OnNext })
        {
            return PermissionStatus.Denied;
        }

        // From API level R, background access cannot be granted before foreground access, so
        // when-in-use is requested first.
        if (OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.R))
        {
            var whenInUseStatus = await PermissionExtensions.RequestAsync<Permissions.LocationWhenInUse>();
            if (whenInUseStatus != PermissionStatus.Granted)
            {
                if (await PermissionExtensions.ShouldShowRationale<Permissions.LocationWhenInUse>())
                {
                    await _messageService.ShowAlertAsync(
                        string.Empty,
                        DisclosureText,
                        new[] { AlertButtons.Settings });
                }

                return PermissionStatus.Denied;
            }
        }

        var alwaysStatus = await PermissionExtensions.RequestAsync<Permissions.LocationAlways>();

        if (alwaysStatus != PermissionStatus.Granted)
        {
            // A non-granted request result is replaced by a fresh check, so a permission that is
            // actually held still returns Granted.
            alwaysStatus = await PermissionExtensions.CheckAsyncSafe<Permissions.LocationAlways>();
        }

        if (alwaysStatus != PermissionStatus.Granted)
        {
            if (await PermissionExtensions.ShouldShowRationale<Permissions.LocationAlways>())
            {
                await _messageService.ShowAlertAsync(
                    string.Empty,
                    DisclosureText,
                    new[] { AlertButtons.Settings });
            }
        }

        // Below R, the Always request is made directly; the returned status may be Denied or any
        // other non-granted value.
        return alwaysStatus;
    }
}
