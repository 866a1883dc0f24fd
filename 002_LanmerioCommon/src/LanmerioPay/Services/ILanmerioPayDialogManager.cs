using System.Reactive;
using System.Threading.Tasks;

namespace Lanmerio.Common.LanmerioPay.Services;

/// <summary>
/// Opens the pay popups of the platform head.
/// </summary>
public interface ILanmerioPayDialogManager
{
    Task<Unit> OpenLanmerioPayUnavailablePopup();
}
