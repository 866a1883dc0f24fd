/*
 * Adds every item of collection to source one at a time through ICollection.Add, keeping the items
 * already in source.
 */
using System.Collections.Generic;

namespace Lanmerio.Common.Extensions;

public static class CollectionExtensions
{
    public static void AddCollection<T>(this ICollection<T> source, IEnumerable<T> collection)
    {
        foreach(var x in collection)
        {
            source.Add(x);
        }
    }
}
