/*
 * Small helpers for bool, float, long and decimal values: nullable-flag mapping, clamping, base-36
 * encoding and a points formatter.
 */
using System;
using System.Globalization;
using System.Text;

namespace Lanmerio.Common.Extensions;

public static class BuiltInTypesExtensions
{
    static IFormatProvider ENUSCultureInfo = CultureInfo.CreateSpecificCulture("en-US");

    private const string Base36Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    
    public static bool? ToNullIfTrue(this bool value) => value ? null : false;

    public static float Clamp(this float value, float min, float max) => Math.Min(Math.Max(value, min), max);

    public static string ToBase36(this long value)
    {
        const int @base = 36;
            
        var sb = new StringBuilder();
        // Digits are prepended, so the most significant digit ends up first; e.g. 71 gives
        // 71%36=35 'Z', then 1 gives '1', so the result is "1Z". Zero and negatives skip the loop
        // and give an empty string.
        while (value > 0)
        {
            sb.Insert(0, Base36Alphabet[(int)(value % @base)]);
            value /= @base;
        }
        return sb.ToString();
    }

    public static string ToPointsString(this decimal val, string format = "#####0.00", bool removeDecimals = true)
    {
        // 12.5 keeps the full format and gives "12.50"; 12 cuts the format before its '.', leaving
        // "#####0", and gives "12".
        if (val % 1 > 0)
        {
            return val.ToString(format);
        }

        if (removeDecimals)
        {
            format = format.SubstringSafe(0, format.IndexOf("."));
        }
        
        return val.ToString(format);
    }
}
