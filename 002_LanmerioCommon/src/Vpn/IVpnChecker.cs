/*
 * Contract for asynchronous VPN detection and for handling an app-config load result.
 */
using System.Threading.Tasks;
using Lanmerio.Common.AdminTool.Models;
using Lanmerio.Common.Base.Errors.Domain;
using CSharpFunctionalExtensions;

namespace Lanmerio.Common.Vpn;

public interface IVpnChecker
{
    Task<bool> HasVpn();
    Task<bool> VpnAtAppStart();
    /// <summary>
    /// The argument holds either a loaded AppConfig or the DomainError that loading produced.
    /// </summary>
    void CheckAppConfigResultAndShowVpnScreen(Result<AppConfig, DomainError> appConfigResult);
}
