/*
 * Merges one dictionary into another in place, with the source's value winning. Overloads for
 * read-only and mutable sources let either kind be passed.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Extensions;

public static class DictionaryExtensions
{
    /// <summary>
    /// Entries of source overwrite equal keys in target; target is changed in place and returned.
    /// </summary>
    public static IDictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> target, IReadOnlyDictionary<TKey, TValue> source)
    {

        foreach(var kv in source)
        {
            // ContainsKey chooses between overwriting and Add, so Add never receives a duplicate
            // key.
            if (target.ContainsKey(kv.Key))
            {
                target[kv.Key] = kv.Value;
            }
            else
            {
                target.Add(kv.Key, kv.Value);
            }
        }

        return target;
    }

    /// <summary>
    /// Same merge as the read-only overload, for sources typed as IDictionary.
    /// </summary>
    public static IDictionary<TKey, TValue> AddOrReplace<TKey, TValue>(this IDictionary<TKey, TValue> target, IDictionary<TKey, TValue> source)
    {

        foreach(var kv in source)
        {
            if (target.ContainsKey(kv.Key))
            {
                target[kv.Key] = kv.Value;
            }
            else
            {
                target.Add(kv.Key, kv.Value);
            }
        }

        return target;
    }
}
