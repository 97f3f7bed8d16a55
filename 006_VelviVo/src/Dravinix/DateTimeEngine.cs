// Unix time stamps for the game's dates (own code from the callers).
using System;

namespace Dravinix
{
    public static class DateTimeEngine
    {
        public enum UnixTimeStampUnit { Seconds, Milliseconds }

        /// <summary>Seconds since 1970-01-01 UTC now.</summary>
        public static long GetUnixTime() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        /// <summary>A date's Unix time stamp; a date of unspecified kind is taken as UTC.</summary>
        public static long ToUnixTimeStamp(DateTime time, UnixTimeStampUnit unit = UnixTimeStampUnit.Seconds)
        {
            var offset = new DateTimeOffset(time.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(time, DateTimeKind.Utc) : time);
            return unit == UnixTimeStampUnit.Milliseconds ? offset.ToUnixTimeMilliseconds() : offset.ToUnixTimeSeconds();
        }
    }
}
