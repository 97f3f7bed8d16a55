// Date and timestamp helpers: timestamps are Unix seconds; a zone is an offset in seconds from UTC; "at zone" gives that zone's wall-clock time.
using System;
using System.Globalization;

namespace Dravinix
{
    public static class TimeUtil
    {
        public static readonly DateTime UNIX_START = new DateTime(1970, 1, 1, 0, 0, 0);
        public const int ONE_HOUR = 3600;
        public const int ONE_DAY = 86400;
        public const int SECONDS_PER_DAY = 86400;

        /// <summary>The zone the server counts its days in (seconds from UTC).</summary>
        public static double GetServerLogicZoneOffset() => TimeManager.ServerTimezoneOffsetSeconds;

        public static DateTime GetDateTimeAtZone(double timestamp, double zoneOffsetSeconds) => UNIX_START.AddSeconds(timestamp + zoneOffsetSeconds);

        /// <summary>Moves a config time, written in the default (PRC) zone, into the given zone.</summary>
        public static DateTime GetDateTimeAtZone(DateTime configTime, double zoneOffsetSeconds) =>
            configTime.AddSeconds(zoneOffsetSeconds - TimeManager.PRCZoneOffsetSeconds);

        public static DateTime GetDateTimeAtUserZone(double timestamp) => GetDateTimeAtZone(timestamp, TimeManager.PlayerTimezone);

        /// <summary>The timestamp in the device's local time.</summary>
        public static DateTime TimestampToLocalTime(double timestamp) => DateTime.SpecifyKind(UNIX_START.AddSeconds(timestamp), DateTimeKind.Utc).ToLocalTime();

        public static double GetUnixTimeStamp(DateTime time) => (time - UNIX_START).TotalSeconds;
        public static int ToTimestamp(DateTime time) => (int)(time - UNIX_START).TotalSeconds;
        public static double Hour2Seconds(double hours) => hours * ONE_HOUR;

        public static bool IsSameDay(DateTime a, DateTime b) => a.Date == b.Date;
        public static bool IsSameDay(double timestampA, double timestampB, double zoneOffsetSeconds = 0) =>
            IsSameDay(GetDateTimeAtZone(timestampA, zoneOffsetSeconds), GetDateTimeAtZone(timestampB, zoneOffsetSeconds));

        public static bool IsSameWeek(DateTime a, DateTime b) => GetMonday00(a) == GetMonday00(b);
        public static bool IsSameWeekByTimestamp(double timestampA, double timestampB, double zoneOffsetSeconds) =>
            IsSameWeek(GetDateTimeAtZone(timestampA, zoneOffsetSeconds), GetDateTimeAtZone(timestampB, zoneOffsetSeconds));

        /// <summary>Whole calendar days from the first to the second timestamp, counted in the zone.</summary>
        public static int GetDiffDay(double fromTimestamp, double toTimestamp, double zoneOffsetSeconds) =>
            (GetDateTimeAtZone(toTimestamp, zoneOffsetSeconds).Date - GetDateTimeAtZone(fromTimestamp, zoneOffsetSeconds).Date).Days;

        public static DateTime GetOclock00(DateTime time) => time.Date;

        /// <summary>The timestamp of 00:00 (in the zone) of the day that holds the timestamp.</summary>
        public static double GetOclock00ByTimestamp(double timestamp, double zoneOffsetSeconds) =>
            (GetDateTimeAtZone(timestamp, zoneOffsetSeconds).Date - UNIX_START).TotalSeconds - zoneOffsetSeconds;

        /// <summary>Monday 00:00 of the week that holds the time.</summary>
        public static DateTime GetMonday00(DateTime time) => time.Date.AddDays(-(((int)time.DayOfWeek + 6) % 7));

        /// <summary>The timestamp of Monday 00:00 (in the zone) of the week that holds the timestamp.</summary>
        public static double GetMondayTimestamp(double timestamp, double zoneOffsetSeconds) =>
            (GetMonday00(GetDateTimeAtZone(timestamp, zoneOffsetSeconds)) - UNIX_START).TotalSeconds - zoneOffsetSeconds;

        public static int CalcSecondsToNextDay(DateTime now) => (int)Math.Ceiling((now.Date.AddDays(1) - now).TotalSeconds);

        public static int WeekOfYear(DateTime time) =>
            CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

        public static string ToStringExt(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }
}
