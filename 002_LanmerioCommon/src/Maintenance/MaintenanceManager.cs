/*
 * Decides when to show the maintenance screen. On each resume it syncs the app config and passes
 * the result to the VPN checker. It then opens the screen by status: InstantBlocking every time,
 * DelayedBlocking only when stored user activity is over 30 minutes old, and any other status
 * except Disabled at most once per day, tracked by a stored timestamp. The _isUnderMaintenance
 * flag stops resume checks from reopening the screen until CheckMaintenance sees Disabled or
 * Warning and clears it. Start clears the warning timestamp.
 */
using AsyncAwaitBestPractices;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AppConfigError;
using Lanmerio.Common.Common;
using Lanmerio.Common.Vpn;
using Microsoft.Maui.Storage;

namespace Lanmerio.Common.Maintenance;

public class MaintenanceManager : IMaintenanceManager, IApplicationStateObserver
{
    private const string LastWarningMessageTime = "last_warning_message_time";
    private readonly IAdminContext _adminContext;
    private readonly IInfoMessageService _infoMessageService;
    private readonly IVpnChecker _vpnChecker;
    /// <summary>
    /// Set whenever the screen is shown and cleared only in CheckMaintenance; while it is true,
    /// OnResumed does nothing.
    /// </summary>
    private bool _isUnderMaintenance = false;

    public MaintenanceManager(IAdminContext adminContext, IInfoMessageService infoMessageService, IVpnChecker vpnChecker)
    {
        _adminContext = adminContext;
        _infoMessageService = infoMessageService;
        _vpnChecker = vpnChecker;
    }

    public void Start()
    {
        // With the key gone, the next Get falls back to DateTime.MinValue, so the first warning
        // after Start is shown whatever the previous run stored.
        Preferences.Remove(LastWarningMessageTime);
    }

    public void OnResumed()
    {
        CheckMaintenanceOnResume().SafeFireAndForget(); 
    }

    public void OnPaused()
    {
    }
    
    /// <summary>
    /// Returns true (still blocked) on a failed sync or on any status other than Disabled or
    /// Warning; in those cases the flag is left as it was.
    /// </summary>
    public async Task<bool> CheckMaintenance()
    {
        var result = await _adminContext.SyncAppConfig();
        if (result.IsSuccess)
        {
            if (result.Value.MaintenanceStatus == MaintenanceType.Disabled ||
                result.Value.MaintenanceStatus == MaintenanceType.Warning)
            {
                _isUnderMaintenance = false;
                return false;
            }
        }
        return true;
    }

    private async Task CheckMaintenanceOnResume()
    {
        if (_isUnderMaintenance)
        {
            return;
        }

        var result = await _adminContext.SyncAppConfig();
        _vpnChecker.CheckAppConfigResultAndShowVpnScreen(result);
        if (result.IsSuccess)
        {
            if (result.Value.MaintenanceStatus != MaintenanceType.Disabled)
            {
                if (result.Value.MaintenanceStatus == MaintenanceType.DelayedBlocking)
                {
                    // If no value is stored, Get yields DateTime.MinValue, so the gap exceeds 30
                    // minutes and the screen opens.
                    var lastActivityTime = Preferences.Get("last_user_activity_time", DateTime.MinValue);
                    // Example: activity 20 minutes ago leaves the app usable, while activity 31
                    // minutes ago blocks it.
                    if (DateTime.UtcNow - lastActivityTime > TimeSpan.FromMinutes(30))
                    {
                        _isUnderMaintenance = true;
                        OnMaintenanceRequired();
                    }
                }
                else if (result.Value.MaintenanceStatus == MaintenanceType.InstantBlocking)
                {
                    _isUnderMaintenance = true;
                    OnMaintenanceRequired();
                }
                else
                {
                    // Reached for every status other than Disabled, DelayedBlocking and
                    // InstantBlocking, such as Warning.
                    var lastWarningMessage = Preferences.Get(LastWarningMessageTime, DateTime.MinValue);
                    if (DateTime.UtcNow - lastWarningMessage > TimeSpan.FromDays(1))
                    {
                        _isUnderMaintenance = true;
                        // The time is recorded before showing, so another resume within 24 hours
                        // skips the warning even after the flag is cleared.
                        Preferences.Set(LastWarningMessageTime, DateTime.UtcNow);
                        OnMaintenanceRequired();
                    }
                }
            }
        }
    }

    private void OnMaintenanceRequired()
    {
        _infoMessageService.ShowMaintenanceScreen(new MaintenanceViewModel.Parameter());
    }
}
