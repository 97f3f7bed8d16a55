// Turns a number of seconds into display text (countdowns, durations); TimeUnitType picks the layout.
using System;
using System.Globalization;

namespace Dravinix
{
    public static class TimeFormatter
    {
        public enum TimeUnitType
        {
            // The two largest non-zero units ("1d 2h", "2h 3m", "3m 4s").
            Auto, auto, Default, None, Normal, Dynamic, SMART_LOWER, TwoLevel, LargestTwoUnit, CutPrecision,
            // Days and hours from one day up, else hh:mm:ss.
            Day, day, DAY, AutoDay,
            // Every unit from days to seconds.
            DHMS, Dhms, DHMS_Long, D_H_MIN_S_2, DayHourMinSec, ShowDHMS, All, FullUnitMax, Long,
            // Days, hours and minutes.
            DayToMinute,
            // hh:mm:ss (hours may pass 24); with days first for CodedByDayColon.
            HMS, HH_MM_SS, HHMMSS, HourMinSec, HourMinuteSeconds, TimeSpan, DownToSeconds, CodedByDayColon,
            // hh:mm.
            Hour, ShortHour, HourMin,
            // mm:ss.
            Minute, SecondMin,
            // Whole seconds ("45s"), seconds with milliseconds, and the bare number.
            Second, S, Mill, Raw,
        }

        /// <summary>Drops any cached text; nothing is cached here.</summary>
        public static void Reset() { }

        public static string FormatTime(double seconds, TimeUnitType unit = TimeUnitType.Auto)
        {
            if (double.IsNaN(seconds) || seconds < 0) seconds = 0;
            long total = (long)Math.Floor(seconds);
            long d = total / 86400, h = total % 86400 / 3600, m = total % 3600 / 60, s = total % 60;
            switch (unit)
            {
                case TimeUnitType.Day: case TimeUnitType.day: case TimeUnitType.DAY: case TimeUnitType.AutoDay:
                    return d > 0 ? $"{d}d {h}h" : $"{h:00}:{m:00}:{s:00}";
                case TimeUnitType.DHMS: case TimeUnitType.Dhms: case TimeUnitType.DHMS_Long: case TimeUnitType.D_H_MIN_S_2:
                case TimeUnitType.DayHourMinSec: case TimeUnitType.ShowDHMS: case TimeUnitType.All: case TimeUnitType.FullUnitMax: case TimeUnitType.Long:
                    return d > 0 ? $"{d}d {h}h {m}m {s}s" : h > 0 ? $"{h}h {m}m {s}s" : m > 0 ? $"{m}m {s}s" : $"{s}s";
                case TimeUnitType.DayToMinute:
                    return d > 0 ? $"{d}d {h}h {m}m" : h > 0 ? $"{h}h {m}m" : $"{m}m";
                case TimeUnitType.CodedByDayColon:
                    return d > 0 ? $"{d}:{h:00}:{m:00}:{s:00}" : $"{h:00}:{m:00}:{s:00}";
                case TimeUnitType.HMS: case TimeUnitType.HH_MM_SS: case TimeUnitType.HHMMSS: case TimeUnitType.HourMinSec:
                case TimeUnitType.HourMinuteSeconds: case TimeUnitType.TimeSpan: case TimeUnitType.DownToSeconds:
                    return $"{total / 3600:00}:{m:00}:{s:00}";
                case TimeUnitType.Hour: case TimeUnitType.ShortHour: case TimeUnitType.HourMin:
                    return $"{total / 3600:00}:{m:00}";
                case TimeUnitType.Minute: case TimeUnitType.SecondMin:
                    return $"{total / 60:00}:{s:00}";
                case TimeUnitType.Second: case TimeUnitType.S:
                    return $"{total}s";
                case TimeUnitType.Mill:
                    return seconds.ToString("0.000", CultureInfo.InvariantCulture);
                case TimeUnitType.Raw:
                    return total.ToString(CultureInfo.InvariantCulture);
                default:
                    if (d > 0) return h > 0 ? $"{d}d {h}h" : $"{d}d";
                    if (h > 0) return m > 0 ? $"{h}h {m}m" : $"{h}h";
                    if (m > 0) return s > 0 ? $"{m}m {s}s" : $"{m}m";
                    return $"{s}s";
            }
        }

        /// <summary>FormatTime wrapped in a rich-text colour tag.</summary>
        public static string FormatTimeByColor(double seconds, TimeUnitType unit = TimeUnitType.Auto, string color = null) => string.IsNullOrEmpty(color) ? FormatTime(seconds, unit) : $"<color={color}>{FormatTime(seconds, unit)}</color>";

        /// <summary>Total flight time as hours and minutes ("12h 5m").</summary>
        public static string FormatFlyTime(double seconds)
        {
            long total = (long)Math.Max(0, seconds);
            return $"{total / 3600}h {total % 3600 / 60}m";
        }

        /// <summary>mm:ss.</summary>
        public static string SecondToMinSecFormate(double seconds) => FormatTime(seconds, TimeUnitType.Minute);

        /// <summary>The time with seconds dropped, rounded to the nearest minute.</summary>
        public static DateTime RoundSecondToMinute(DateTime time)
        {
            var floor = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, 0, time.Kind);
            return time.Second >= 30 ? floor.AddMinutes(1) : floor;
        }

        /// <summary>Weekday and time of day, e.g. "Mon 20:00".</summary>
        public static string ConvertDateToWeeklyTime(DateTime time) => time.ToString("ddd HH:mm", CultureInfo.InvariantCulture);
    }
}
