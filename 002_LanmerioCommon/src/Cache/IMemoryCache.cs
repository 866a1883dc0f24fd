using System.Threading.Tasks;

namespace Lanmerio.Common.Cache;

/// <summary>
/// A cache that lives as long as the app process; TryGet gives default when the key is absent.
/// </summary>
public interface IMemoryCache
{
    Task<T> TryGet<T>(string key);

    Task Save<T>(string key, T value);

    void Remove(string key);
}
