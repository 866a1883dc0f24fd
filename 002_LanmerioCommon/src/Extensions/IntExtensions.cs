/*
 * Russian count wording for products, plus a generic clamp for any IComparable type.
 */
using System;
using System.Linq;

namespace Lanmerio.Common.Extensions;

public static class IntExtensions
{
    public static string ToProductsCount(this int count)
    {
        var stringCount = $"{count} товар";
        var lastDigit = int.Parse(count.ToString().Last().ToString());
        var isTeen = count % 100 >= 10 && count % 100 <= 20;

        // The noun ending depends on the last digit, and 10–20 in the last two digits always take
        // "ов": 1 and 21 add no ending, 3 adds "а", 11 and 25 add "ов".
        if (!isTeen && lastDigit >= 2 && lastDigit <= 4)
        {
            stringCount += "а";
        }
        else if (isTeen ||
                 (lastDigit >= 5 && lastDigit <= 9) ||
                 lastDigit == 0)
        {
            stringCount += "ов";
        }
        return stringCount;
    }

    public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
    {
        if (val.CompareTo(min) < 0)
        {
            return min;
        }

        if (val.CompareTo(max) > 0)
        {
            return max;
        }

        return val;
    }
}
