using System.Threading.Tasks;
using Lanmerio.Common.Cache;

namespace Lanmerio.Common.PersonalCabinet;

/// <summary>
/// IPersistence over the device cache, with no expiry on what it saves.
/// </summary>
public class Persistence : IPersistence
{
    private readonly ICache _cache;

    public Persistence(ICache cache)
    {
        _cache = cache;
    }

    public Task<T> TryGet<T>(string key) => _cache.TryGet<T>(key);

    public Task Save<T>(string key, T value) => _cache.Save(key, value);

    public Task Remove(params string[] keys) => _cache.Remove(keys);
}
