using System.Collections.Generic;

namespace Lanmerio.Common.Extensions;

public static class DictionaryExtensions
{
    /// <summary>
    /// Entries of b overwrite equal keys in a; a is changed in place and returned.
    /// </summary>
    public static IDictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> a, IReadOnlyDictionary<TKey, TValue> b)
    {

        foreach(var kv in b)
        {
            if (a.ContainsKey(kv.Key))
            {
                a[kv.Key] = kv.Value;
            }
            else
            {
                a.Add(kv.Key, kv.Value);
            }
        }

        return a;
    }

    /// <summary>
    /// Overload for IDictionary sources, with the same overwrite rule as above.
    /// </summary>
    public static IDictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> a, IDictionary<TKey, TValue> b)
    {

        foreach(var kv in b)
        {
            if (a.ContainsKey(kv.Key))
            {
                a[kv.Key] = kv.Value;
            }
            else
            {
                a.Add(kv.Key, kv.Value);
            }
        }

        return a;
    }
}
