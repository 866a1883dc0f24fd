using System.Threading.Tasks;

namespace Lanmerio.Common.PersonalCabinet;

/// <summary>
/// Keeps values between app runs under string keys: tokens and the basket are stored here.
/// </summary>
public interface IPersistence
{
    /// <summary>
    /// The stored value, or default when nothing is stored under the key.
    /// </summary>
    Task<T> TryGet<T>(string key);

    Task Save<T>(string key, T value);

    Task Remove(params string[] keys);
}
