/*
 * Handles the life timer and the time conversions around Unix timestamps, which are stored as
 * strings of whole seconds. A MaxLifeTime of "0" means no refill period is running; otherwise it
 * holds the stamp at which the current period started, and one life returns per GetCoolingTime
 * seconds. ConsumeLife starts the period when life first drops from full, CalcLifeByTime adds the
 * lives earned since then and moves the stamp forward, and GetCountDown reports the seconds left.
 * Infinite life is a separate future stamp that is checked before any life is spent.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class PlayerInfoUtil
    {
        private static long _daySeconds = 1440L * 60;

        public static long UnlimiteCountdown;

        public static bool IsInfiniteHeart()
        {
            //如果无线体力没过时
            long infiniteTimestamp;
            // An unparsable stamp leaves 0, which is never in the future, so the state falls back
            // to no infinite life and is reset to "0".
            long.TryParse(Player.Instance.InfiniteTme, out infiniteTimestamp);
            long nowTimestamp;
            long.TryParse(GetTimeStamp(), out nowTimestamp);
            if (infiniteTimestamp > nowTimestamp)
            {
                // Set only on the true path, so it keeps its last value after infinite life ends.
                UnlimiteCountdown = infiniteTimestamp - nowTimestamp;
                return true;
            }
            Player.Instance.InfiniteTme = "0";
            return false;
        }

        public static long GetCountDown()
        {
            if ("0".Equals(Player.Instance.MaxLifeTime))
            {
                if (Player.Instance.Life < Player.Instance.MaxLife)
                {
                    // Starting the period now gives a full cooling time, which is 900 seconds for
                    // non-subscribers.
                    Player.Instance.MaxLifeTime = GetTimeStamp() + string.Empty;
                }
                else
                {
                    return 0;
                }
            }
            long nextlifetime, currentime;
            long.TryParse(GetTimeStamp(), out currentime);
            long lastmax;
            long.TryParse(Player.Instance.MaxLifeTime, out lastmax);
            long offset = currentime - lastmax;
            // With a 900-second cooling time and 1000 seconds since the stamp, 1000 mod 900 is
            // 100, so 800 seconds remain.
            nextlifetime = GetCoolingTime() - (int)(offset % GetCoolingTime());
            return nextlifetime;
        }

        /// <summary>
        /// 体力计算方法
        /// </summary>
        public static void CalcLifeByTime()
        {
            if ("0".Equals(Player.Instance.MaxLifeTime))
            {
                if (Player.Instance.Life < Player.Instance.MaxLife)
                {
                    // A full refill here is followed by the regular path: lastmax parses to 0, the
                    // offset is the whole epoch span, and the sum passes MaxLife, so Life is set
                    // to MaxLife and the stamp becomes "0".
                    Player.Instance.Life = Player.Instance.MaxLife;
                }
            }
            long currentime;
            long.TryParse(GetTimeStamp(), out currentime);
            long lastmax;
            long.TryParse(Player.Instance.MaxLifeTime, out lastmax);
            long offset = currentime - lastmax;

            int lifeoffset = (int)(offset / GetCoolingTime());
            if (lifeoffset + Player.Instance.Life >= Player.Instance.MaxLife)
            {
                Player.Instance.MaxLifeTime = "0";
                Player.Instance.Life = Player.Instance.MaxLife;
            }
            else
            {
                Player.Instance.Life = Player.Instance.Life + lifeoffset;
                // Only whole periods are used. With Life 2, MaxLife 5 and 2000 seconds at 900
                // each, 2 lives are added and the stamp moves 1800 seconds ahead, so the remaining
                // 200 seconds count toward the next life.
                Player.Instance.MaxLifeTime = (lastmax + lifeoffset * GetCoolingTime()) + string.Empty;
            }
        }

        private static float coolingScale = 0f;

        /// <summary>
        /// 回一个心所需的秒数，订阅后按配置的系数计算
        /// </summary>
        /// <returns></returns>
        public static int GetCoolingTime()
        {
            if (LocalDynamicData.GetInstance().IsSubscriber == 1)
            {
                // The scale is read once from the first Subscription row and cached. A value under
                // 0.1, including the 0 left by a failed parse, is read again on the next call. A
                // scale of 0.5 gives 450 seconds.
                if(coolingScale <0.1)
                {
                    var sub = StaticData.Handle.SelectTByIndex<Subscription>(0);
                    float.TryParse(sub.LiveCd, out coolingScale);
                }
                return (int)(900f*coolingScale);
            }
            return 900;
        }


        public static bool ConsumeLife()
        {
            if (IsInfiniteHeart())
            {
                return true;
            }
            Player.Instance.InfiniteTme = "0";
            if (Player.Instance.Life == 0)
            {
                MainFrontController.Instance.OnHeartPurchaseClick();
                return false;
            }
            // Spending a life from full starts the refill period at this moment.
            if (Player.Instance.Life == Player.Instance.MaxLife)
            {
                Player.Instance.MaxLifeTime = GetTimeStamp() + string.Empty;
            }
            Player.Instance.Life -= 1;
            return true;
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp()
        {
            return Convert.ToInt64((System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public static string GetTimeStamp(System.DateTime time)
        {
            return Convert.ToInt64((time - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public static System.DateTime GetTime(string timeStamp)
        {
            // The epoch is converted to local time, so the result, and any .Date taken from it,
            // follow the device's time zone.
            System.DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long lTime;
            // Appending seven zeros multiplies the seconds by ten million, turning them into
            // 100-nanosecond ticks; "60" becomes 600000000 ticks, one minute. An empty or
            // non-numeric string gives 0, the epoch.
            long.TryParse(timeStamp + "0000000", out lTime);
            var toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// 获取utc时间
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <returns></returns>
        public static System.DateTime GetUtcDateTime(string timeStamp)
        {
            // Same conversion, without the local shift.
            System.DateTime dtStart = new System.DateTime(1970, 1, 1);
            long lTime;
            long.TryParse(timeStamp + "0000000", out lTime);
            var toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }


        /// <summary>
        /// 获取两个时间戳的差，以秒为单位
        /// </summary>
        /// <param name="dateTime1"></param>
        /// <param name="dateTime2"></param>
        /// <returns></returns>
        public static long StampSub(System.DateTime dateTime1, System.DateTime dateTime2)
        {
            return Convert.ToInt64((dateTime1 - dateTime2).TotalSeconds);
        }

        /// <summary>
        /// 获得相差的天数
        /// </summary>
        /// <param name="dateTime1"></param>
        /// <param name="dateTime2"></param>
        /// <returns></returns>
        public static long StampDaySub(System.DateTime dateTime1, System.DateTime dateTime2)
        {
            long secondOffset = StampSub(dateTime1, dateTime2);
            // Returns whole days, truncated and with the sign dropped: 100000 seconds in either
            // direction gives 1.
            return Math.Abs(secondOffset / _daySeconds);
        }

        /// <summary>
        /// 获取上次记录的时间差
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static long GetSubTime(string key)
        {
            string commonTime = PlayerPrefs.GetString(key,string.Empty);
            var currentime = GetTimeStamp();
            long lCommonTime;
            // A missing key parses to 0, so the result is the full current stamp.
            long.TryParse(commonTime, out lCommonTime);
            long lCurrenttime;
            long.TryParse(currentime, out lCurrenttime);
            return lCurrenttime - lCommonTime;
        }

        public static double GetTimeDouble()
        {
            return (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
        }

        public static long GetTimeLong(System.DateTime t)
        {
            // The cast drops fractional seconds, which GetTimeDouble keeps.
            return (long)(t - new System.DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
        }

        #region 打开浏览器

        public static void OnPrivacyClick()
        {
            Application.OpenURL("https://legal.game-site.example/privacy");
        }

        public static void OnTermuseClick()
        {
            Application.OpenURL("https://legal.game-site.example/terms");
        }

        public static void OnAppleHelpClick()
        {
            Application.OpenURL("https://support.apple.com/en-us/HT202039");
        }

        #endregion
    }
}
