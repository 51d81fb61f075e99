/*
 * Converts a DateTime to a Java Date by counting milliseconds since the Unix epoch; subtraction
 * ignores Kind, so callers must pass UTC.
 */
using System;
using Java.Util;

namespace Seldavex.Mobile.Core
{
    public static class DateTimePlatformExtensions
    {
        public static Date ToJavaDate(this DateTime dateTime)
        {
            long millisecTimestamp = checked((long)(dateTime - epoch).TotalMilliseconds);
            return new Date(millisecTimestamp);
        }

        private static DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
