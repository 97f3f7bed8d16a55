// The trusted clock: device time corrected by the server time the game server and realtime server send; gives it as timestamps and as dates in the player's and the server's zones.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class TimeManager : MonoSingleton<TimeManager>
    {
        public static readonly DateTime UNIX_START = TimeUtil.UNIX_START;
        public const int PRCZoneOffsetSeconds = 8 * 3600;
        public const int DAY_SECONDS = 86400;
        public const int HOUR_SECONDS = 3600;
        public const int MIN_SECONDS = 60;

        /// <summary>The zone the server counts its days in (seconds from UTC), from the app config.</summary>
        public static float ServerTimezoneOffsetSeconds { get; private set; } = PRCZoneOffsetSeconds;
        /// <summary>The player's zone (seconds from UTC); the device zone until the profile sets it.</summary>
        public static double PlayerTimezone { get; private set; } = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalSeconds;

        // Server time minus device time, in seconds.
        private static double _serverOffset;

        public static void InitServerTimezoneOffsetSeconds(float seconds) => ServerTimezoneOffsetSeconds = seconds;

        // Lives across scenes, as GameEnv beside it does.
        protected override void Construct() => DontDestroyOnLoad(gameObject);
        protected override void Release() { }

        /// <summary>Takes the server's current time (Unix milliseconds, as the game and realtime servers send it) as the trusted time from now on.</summary>
        public void ResetServerTime(long serverTimestampMs) => _serverOffset = serverTimestampMs / 1000.0 - DeviceTimestamp;

        public void UpdateTimezone(double zoneOffsetSeconds) => PlayerTimezone = zoneOffsetSeconds;

        /// <summary>Called before the player zone changes; nothing is cached, so there is nothing to drop.</summary>
        public void RefreshAfterTimeZoneUpdated() { }

        private static double DeviceTimestamp => (DateTime.UtcNow - UNIX_START).TotalSeconds;

        public double ServerTimestamp => DeviceTimestamp + _serverOffset;
        public double ServerTime => ServerTimestamp;
        public long ServerTimestamp_MS => (long)(ServerTimestamp * 1000);

        /// <summary>Trusted now at the player's zone.</summary>
        public DateTime ClientTrustyNowTime => TimestampToClientTrustyTime(ServerTimestamp);
        public double ClientTrustyNowTimeUnix => (ClientTrustyNowTime - UNIX_START).TotalSeconds;
        public DateTime ClientWeekFirstDay => GetWeekFirstDay(ClientTrustyNowTime);

        /// <summary>Trusted now at the server's zone.</summary>
        public DateTime ServerDateTimeAtServerTimeZoom => GetServerTime(ServerTimestamp);
        public DateTime ServerNowTime => ServerDateTimeAtServerTimeZoom;

        public int SecondsToTomorrow => TimeUtil.CalcSecondsToNextDay(ClientTrustyNowTime);
        public double SecondsOfDayServer => ServerDateTimeAtServerTimeZoom.TimeOfDay.TotalSeconds;

        public int GetServerZone() => (int)ServerTimezoneOffsetSeconds;
        public DateTime GetServerTime(double timestamp) => UNIX_START.AddSeconds(timestamp + ServerTimezoneOffsetSeconds);
        public DateTime TimestampToClientTrustyTime(double timestamp) => UNIX_START.AddSeconds(timestamp + PlayerTimezone);

        public static long GetUnixTimeStamp(DateTime time) => (long)(time - UNIX_START).TotalSeconds;
        public static bool IsSameDay(DateTime a, DateTime b) => a.Date == b.Date;
        public static DateTime GetOclock00(DateTime time) => time.Date;
        /// <summary>Monday 00:00 of the week that holds the time.</summary>
        public static DateTime GetWeekFirstDay(DateTime time) => TimeUtil.GetMonday00(time);
        /// <summary>The last second of the Sunday that ends the week.</summary>
        public static DateTime GetSundayDate(DateTime time) => GetWeekFirstDay(time).AddDays(7).AddSeconds(-1);

        public static int CalcSecondsToNextDay(DateTime now) => TimeUtil.CalcSecondsToNextDay(now);

        public static int CalcTotalSeconds(int days, int hours, int minutes) => days * DAY_SECONDS + hours * HOUR_SECONDS + minutes * MIN_SECONDS;

        /// <summary>Reads {"d","h","m"} under the key as seconds; a missing key gives 0.</summary>
        public static int ReadTime(string key, Dictionary<string, object> rootDic)
        {
            if (rootDic == null || !rootDic.TryGetValue(key, out var value) || !(value is Dictionary<string, object> d)) return 0;
            return CalcTotalSeconds(Convert.ToInt32(d["d"]), Convert.ToInt32(d["h"]), Convert.ToInt32(d["m"]));
        }

        /// <summary>True when now (server zone) lies in the weekly window [open, close) counted in seconds from Monday 00:00; goodsId is not known here and is 0.</summary>
        public static bool CalcOpenTimeOffset(int openOffset, int closeOffset, out int goodsId)
        {
            goodsId = 0;
            var now = Inst.ServerDateTimeAtServerTimeZoom;
            double sinceMonday = (now - GetWeekFirstDay(now)).TotalSeconds;
            return sinceMonday >= openOffset && sinceMonday < closeOffset;
        }
    }
}
