/*
 * Login flow contract: each call resolves to a bool, and ShouldNavigateToProfile is a settable
 * flag.
 */
using System.Threading.Tasks;

namespace Lanmerio.Common.PersonalCabinet.Authorization.Managers;

public interface ILoginManager
{
    bool ShouldNavigateToProfile { get; set; }

    Task<bool> LoginAsync(bool displayOnboardings, bool wasNotAuth = false);

    Task<bool> ProceedLoyaltyRolloutCardOptions();

    Task<bool> OpenCardBlocked();
}
