/*
 * Converts between seconds counts and DateTime, measured from the Unix epoch shifted by the local
 * zone offset. Formats cooldown seconds as countdown text, and checks whether a stored stamp falls
 * on the current day.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils{
    public class TimeUtil
    {
        public static DateTime ConvertLongToDateTime(long d)
        {
            DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
            return time.AddSeconds(d);
        }

        public static long GetTimeStamp()
        {
            return GetTimeStampByDate(DateTime.Now);
        }

        public static long GetTimeStampByDate(DateTime dateTime)
        {
            DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)); // 当地时区
            return (long)(dateTime - startTime).TotalSeconds; // 相差秒数
        }

        /// <summary>
        /// E.g. 90061 gives "1D:01H:01M", 3725 gives "1:02:05" and 65 gives "01:05"; seconds are
        /// dropped once a day is shown.
        /// </summary>
        public static string GetCoolTimeStr(long coolTimes)
        {
            string time;
            var hour = (int)(coolTimes / 3600);
            var minute = (int)(coolTimes % 3600) / 60;
            var second = (int)((coolTimes % 3600) % 60);

            if (hour >= 24) // 天显示
            {
                var day = hour / 24;
                time = day + "D:"; // 天

                hour = hour % 24;
                time += (hour >= 10 ? string.Empty + hour : "0" + hour) + "H:"; // 小时和“：”
                time += (minute >= 10 ? string.Empty + minute : "0" + minute) + "M"; // 分钟
            }
            else
            {
                time = hour != 0 ? hour + ":" : string.Empty; // 小时和“：”
                time += minute >= 10 ? minute + ":" : "0" + minute + ":"; // 分钟和 “：”
                time += second >= 10 ? string.Empty + second : "0" + second; // 秒
            }

            return time;
        }
        /// <summary>
        /// Hours are not folded into days and each part is labelled; e.g. 3725 gives "1H:02M:05S"
        /// and 65 gives "01M:05S".
        /// </summary>
        public static string GetCoolTimeStr2(long coolTimes)
        {
            string time ;
            var hour = (int)(coolTimes / 3600);
            var minute = (int)(coolTimes % 3600) / 60;
            var second = (int)((coolTimes % 3600) % 60);
                time = hour != 0 ? hour + "H:" : string.Empty; // 小时和“：”
                time += minute >= 10 ? minute + "M:" : "0" + minute + "M:"; // 分钟和 “：”
                time += (second >= 10 ? string.Empty + second : "0" + second) + "S"; // 秒

            return time;
        }

        public static bool IsSameDay(string timeStr)
        {
            long time;
            // A string that cannot be parsed leaves time at 0.
            long.TryParse(timeStr, out time);
            var t = ConvertLongToDateTime(time);
            // && binds tighter than ||, so a stamp later than now counts as the same day whatever
            // its date is.
            if (DateTime.Now.Day == t.Day && (DateTime.Now-t).Days < 1 || GetTimeStamp() < time)
            {
                return true;
            }
            return false;
        }
    }
}
