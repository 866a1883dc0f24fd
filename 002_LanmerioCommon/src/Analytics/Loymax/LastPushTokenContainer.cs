using System.Threading.Tasks;
using Lanmerio.Common.Cache;

namespace Lanmerio.Common.Analytics.Loymax;

/// <summary>
/// Keeps the device's last push token in secure cache; null when none was received yet.
/// </summary>
public class LastPushTokenContainer
{
    private const string LastPushTokenCacheKey = nameof(LastPushTokenCacheKey);

    private readonly ICache _cache;

    public LastPushTokenContainer(ICache cache)
    {
        _cache = cache;
    }

    public Task<string> GetSavedToken() => _cache.TryGetSecure<string>(LastPushTokenCacheKey);
}
