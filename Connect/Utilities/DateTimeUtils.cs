/*
 * Converts between DateTime and millisecond (Android) or second (Unix) counts from 1970-01-01 UTC.
 * Both To methods first normalize the time through ToUtc.
 */
using System;

namespace Connect.Utilities
{
    /// <summary>Conversions between DateTime (UTC) and the timestamps of other systems.</summary>
    public static class DateTimeUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Android timestamps count milliseconds since 1970-01-01 UTC.</summary>
        public static DateTime FromAndroidTimestamp(long timestamp)
        {
            return Epoch.AddMilliseconds(timestamp);
        }

        public static long ToAndroidTimestamp(this DateTime @this)
        {
            // The cast truncates toward zero, so 1500.9 ms counts as 1500.
            return (long) (ToUtc(@this) - Epoch).TotalMilliseconds;
        }

        /// <summary>Unix timestamps count seconds since 1970-01-01 UTC.</summary>
        public static DateTime FromUnixTimestamp(long timestamp)
        {
            return Epoch.AddSeconds(timestamp);
        }

        public static long ToUnixTimestamp(DateTime dateTime)
        {
            return (long) (ToUtc(dateTime) - Epoch).TotalSeconds;
        }

        private static DateTime ToUtc(DateTime dateTime)
        {
            // Only Local times are converted; Utc and Unspecified are used as they are, i.e. taken
            // as UTC.
            return dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
        }
    }
}
