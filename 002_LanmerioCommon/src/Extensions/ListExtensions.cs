/*
 * Null-or-empty checks for several list types, plus a case-insensitive search in string lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lanmerio.Common.Extensions;

public static class ListExtensions
{
    /// <summary>
    /// Separate List and IReadOnlyList overloads let either type call these checks; a null list
    /// counts as empty.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IReadOnlyList<T> list)
    {
        return list == null || list.Count <= 0;
    }

    public static bool IsNullOrEmpty<T>(this List<T> list)
    {
        return list == null || list.Count <= 0;
    }
        
    public static bool IsNotNullOrEmpty<T>(this List<T> list)
    {
        return list != null && list.Count > 0;
    }

    public static bool IsNotNullOrEmpty(this IList list)
    {
        return list != null && list.Count > 0;
    }
        
    public static int IndexOfIgnoreCase(this IList<string> @this, string str)
    {
        for (int i = 0; i < @this.Count; i++)
        {
            // The comparison goes through EqualsIgnoreCase; the first match wins, and -1 means
            // there was no match.
            if (str.EqualsIgnoreCase(@this[i]))
            {
                return i;
            }
        }

        return -1;
    }
}
