/*
 * With the user context reporting authorized but no profile loaded, the balance request fails. The
 * cache wrapper then keeps no balance and shows only the plain label.
 */
using System.Threading.Tasks;
using Lanmerio.Common.Cashback;
using Lanmerio.Common.Cashback.Cache;
using Lanmerio.Common.PersonalCabinet;
using Lanmerio.Tests.Profile;
using Xunit;
using static Lanmerio.Tests.Profile.Edges;

namespace Lanmerio.Tests.Loyalty;

/// <summary>
/// The cashback balance of a signed-in user whose profile is not loaded yet.
/// </summary>
public class CashbackBalanceTests
{
    [Fact]
    public async Task Without_a_profile_the_balance_fails_and_the_known_balance_stays()
    {
        var (service, edge) = Edge<ICahsbackService>.Create();
        // Only the Authorized getter is answered, and it returns true.
        var user = Edge<IUserContext>.Create(("get_Authorized", _ => true)).Api;
        var manager = new CashbackManager(user, service, SignedIn());

        Assert.True((await manager.GetAwailableBalanceAsync()).IsFailure);

        var cache = new CashbackCacheService(manager, user, new MemoryCache());
        await cache.UpdateOrCacheAsync();
        Assert.Null(cache.CashbackBalance);
        Assert.Equal("Кешбэк", cache.CashbackBalanceText);
        // No call reached the cashback service, so the failure is decided before any request is
        // made.
        Assert.Empty(edge.Calls);
    }
}
