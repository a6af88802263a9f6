/*
 * Sends analytics events through EventTracker and keeps PlayerPrefs keys so that most events fire
 * once per install. LogDayEvent runs the daily checks: it compares the stored last-launch stamp
 * with now by local calendar date, updates the login streak and login count, and stores the new
 * stamp last so the next call measures from this one. The exit and first-open methods share the
 * FirstOpenPlanet and ExiteBeforeFop flags to log exits that happen before a planet is first
 * opened, and returns after such an exit.
 */
using System.Linq;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.define;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class LogUtils
    {
        public static void LogFirstEvent(string name)
        {
            // The event name doubles as its PlayerPrefs flag key.
            if (PlayerPrefs.GetInt(name, 0) == 0)
            {
                EventTracker.Instance().LogEvent(name);
                PlayerPrefs.SetInt(name, 1);
            }
        }

        private static int[] _daysConsist = { 2, 3, 7 };
        public static void CheckConsistentEvent(int day)
        {
            // The flag key is the streak key plus the day number, so it does not clash with the
            // ConsistentLogin counter. Only days 2, 3 and 7 are logged.
            int logged = PlayerPrefs.GetInt("ConsistentLogin" + day, 0);
            if (_daysConsist.Contains(day) && logged == 0)
            {
                EventTracker.Instance().LogEvent("ConsistentLogin" + day);
                PlayerPrefs.SetInt("ConsistentLogin" + day, 1);
            }
        }

        public static void LogDayEvent()
        {
            EnterAfterExite();
            string lastLogin = PlayerPrefs.GetString("UnqueLogin", string.Empty);
            string timestampString = PlayerInfoUtil.GetTimeStamp();
            // An empty stamp parses to 0 and becomes the epoch, so the first run yields a large
            // dayPast.
            var oldTime = PlayerInfoUtil.GetTime(lastLogin);
            var nowTime = PlayerInfoUtil.GetTime(timestampString);

            int dayPast = (nowTime.Date - oldTime.Date).Days;


            // This is read before the key is written below, so firstOpen stays empty for the rest
            // of the first run even after this block sets the key.
            string firstOpen = PlayerPrefs.GetString("FirstEnterGame", string.Empty);
            if (string.Empty.Equals(firstOpen))
            {
                EventTracker.Instance().LogEvent("Funel_LoginGame");
                PlayerPrefs.SetString("FirstEnterGame", timestampString);
                PlayerPrefs.SetInt(Constance.VersionCodeStr, VersionConstance.VersionCode);
            }

            // The streak grows on a next-day launch or on first run. A later launch on the same
            // day keeps it, and any other dayPast sets it back to 1.
            if (dayPast == 1 || string.Empty.Equals(lastLogin))
            {
                int consistentDays = PlayerPrefs.GetInt("ConsistentLogin", 0);
                PlayerPrefs.SetInt("ConsistentLogin", consistentDays + 1);
                CheckConsistentEvent(consistentDays + 1);
            }
            else if (dayPast != 0)
            {
                PlayerPrefs.SetInt("ConsistentLogin", 1);
            }

            if (dayPast != 0)
            {
                int loginCount = PlayerPrefs.GetInt("LoginCount", 0) + 1;
                int login3In7 = PlayerPrefs.GetInt("Login3In7", 0);
                int login1After7 = PlayerPrefs.GetInt("Login1After7", 0);
                PlayerPrefs.SetInt("LoginCount", loginCount);
                // Seconds since the stamp saved as FirstEnterGame. On the first run that stamp was
                // set a moment ago, so the value is near 0.
                long dayTest = PlayerInfoUtil.GetSubTime("FirstEnterGame");

                // Logs once, on the third counted launch day within the first seven days. The
                // first run cannot trigger it because lastLogin is empty.
                if (dayTest / 86400 < 7 && loginCount == 3 && login3In7 == 0 && !string.Empty.Equals(lastLogin))
                {
                    EventTracker.Instance().LogEvent("Login3In7");
                    PlayerPrefs.SetInt("Login3In7", 1);
                }

                // 1440 times 60 is 86400, so this is whole days, the same measure as the test
                // above; 691200 seconds gives 8, which passes.
                int numOfDay = (int)(dayTest / 1440 / 60);
                if (numOfDay > 7 && login1After7 == 0 && !string.Empty.Equals(firstOpen))
                {
                    EventTracker.Instance().LogEvent("Login1After7");
                    PlayerPrefs.SetInt("Login1After7", 1);
                }

                EventTracker.Instance().LogEvent("UnqueLogin");
            }

            PlayerPrefs.SetString("UnqueLogin", timestampString);
        }

        /// <summary>
        /// 根据字段和现有时间对比，如果今天没有，则是true
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsSameDay(string name)
        {
            // The stamp is always overwritten, so a second call on the same day returns true and
            // the first call of a new day returns false.
            string lastStamp = PlayerPrefs.GetString("Unque" + name, string.Empty);
            string timestampString = PlayerInfoUtil.GetTimeStamp();
            var oldTime = PlayerInfoUtil.GetTime(lastStamp);
            var nowTime = PlayerInfoUtil.GetTime(timestampString);

            int dayPast = (nowTime.Date - oldTime.Date).Days;
            PlayerPrefs.SetString("Unque" + name, timestampString);
            return dayPast == 0;
        }

        public static void ExiteGame()
        {
            int firstFop = PlayerPrefs.GetInt("FirstOpenPlanet", 0);

            int exiteBeforeFop = PlayerPrefs.GetInt("ExiteBeforeFop", 0);

            int beforeFop = PlayerPrefs.GetInt("FopEnvQueque", 0);


            if (firstFop == 0 && exiteBeforeFop == 0)
            {
                EventTracker.Instance().LogEvent("ExiteBeforeFop");
                PlayerPrefs.SetInt("ExiteBeforeFop", 1);
            }
            if (firstFop == 0 && beforeFop == 0)
            {
                EventTracker.Instance().Add("Status", EventTracker.FopEnvQuequeStr.ToString()).LogEvent("FopEnvQueque");
                PlayerPrefs.SetInt("FopEnvQueque", 1);
            }
        }

        public static void EnterAfterExite()
        {
            //曾经退出过，现在还没有进入
            int exiteBeforeFop = PlayerPrefs.GetInt("ExiteBeforeFop", 0);
            int firstFop = PlayerPrefs.GetInt("FirstOpenPlanet", 0);
            // No flag is set here, so this logs on every launch while the player is in that state.
            if (exiteBeforeFop == 1 && firstFop == 0)
            {
                EventTracker.Instance().LogEvent("EnterAfterExite");
            }
        }

        public static void FopAfterExite()
        {
            int fopAfterExite = PlayerPrefs.GetInt("FopAfterExite", 0);
            if (fopAfterExite == 0)
            {
                EventTracker.Instance().LogEvent("FopAfterExite");
                PlayerPrefs.SetInt("FopAfterExite", 1);
            }
        }
    }
}
