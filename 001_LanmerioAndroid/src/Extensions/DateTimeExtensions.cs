using System;

namespace Lanmerio.Android.Extensions;

public static class DateTimeExtensions
{
    /// <summary>
    /// Milliseconds since 1970-01-01 UTC, as Android's date pickers take them.
    /// </summary>
    public static long ToMillisecondsSinceUnixEpoch(this DateTime dateTime)
    {
        return new DateTimeOffset(dateTime).ToUnixTimeMilliseconds();
    }
}
