/*
 * Detects the VPN block reported by the app-config sync and opens the VPN screen through the info
 * message service.
 */
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Base.Errors.Domain;
using Lanmerio.Common.Common;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Vpn;

public class VpnChecker : IVpnChecker
{
    private readonly IAdminContext _adminContext;
    private readonly IInfoMessageService _infoMessageService;

    public VpnChecker (IAdminContext adminContext, IInfoMessageService infoMessageService)
    {
        _adminContext = adminContext;
        _infoMessageService = infoMessageService;
    }

    public async Task<bool> HasVpn()
    {
        Result<AppConfig, DomainError> appConfigResult = await _adminContext.SyncAppConfig();
        // Only a failure of type DisableVpnError counts as a VPN; a successful sync or any other
        // error returns false. Each call runs a fresh sync.
        return appConfigResult.IsFailure && appConfigResult.Error is DisableVpnError;
    }

    public async Task<bool> VpnAtAppStart()
    {
        var hasVpn = await HasVpn();
        if (hasVpn)
        {
            // At start-up the screen is opened with restart enabled, so its button restarts the
            // app once the VPN is gone.
            _infoMessageService.ShowVpnScreen(new VpnViewModel.Parameter(true));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Inspects a result the caller already has, without a new sync, and opens the screen with the
    /// default Parameter, so its button just closes it.
    /// </summary>
    public void CheckAppConfigResultAndShowVpnScreen(Result<AppConfig, DomainError> appConfigResult)
    {
        if (appConfigResult.IsFailure && appConfigResult.Error is DisableVpnError)
        {
            _infoMessageService.ShowVpnScreen(new VpnViewModel.Parameter());
        }
    }
}
