using System;

namespace Lanmerio.Common.Helpers
{
    public static class TimeHelper
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long CurrentUnixTimeStamp => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>
        /// The UTC time of a count of seconds since 1970-01-01 UTC.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(long timestamp) => DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
    }
}
