/*
 * Keeps values in a thread-safe dictionary for the life of the instance and returns them as
 * completed tasks.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Lanmerio.Common.Cache;

/// <inheritdoc />
public class MemoryCache : IMemoryCache
{
    private readonly ConcurrentDictionary<string, object> _values = new();

    /// <summary>
    /// A value stored under another type reads as default, the same as a missing key.
    /// </summary>
    public Task<T> TryGet<T>(string key) =>
        Task.FromResult(_values.TryGetValue(key, out var value) && value is T typed ? typed : default);

    public Task Save<T>(string key, T value)
    {
        _values[key] = value;
        return Task.CompletedTask;
    }

    public void Remove(string key) => _values.TryRemove(key, out _);
}
