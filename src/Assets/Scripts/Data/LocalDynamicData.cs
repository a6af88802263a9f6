/*
 * Keeps per-player progress and prompt flags in PlayerPrefs through a lazily created shared
 * instance. GetInstance builds it once and loads every field from PlayerPrefs with defaults. Each
 * property setter then updates its field and writes the same key back, so reads come from memory
 * and writes are saved at once. Level helpers split the packed level number into planet and index
 * parts. IsPopRate and IsPopSale decide whether to show the rate and sale prompts from stored
 * timestamps, player level and a saved sale bundle.
 */
using Assets.Scripts.Data.BeanMap;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class LocalDynamicData
    {
        /// <summary>
        /// Shared instance, created on the first GetInstance call. The public constructor does not
        /// load data, so only the instance from GetInstance holds saved values.
        /// </summary>
        private static LocalDynamicData _dynamicData;
        int currentLevel;
        string timeCost;
        int isFirstToday;
        int isResetHintShow;
        string rateTime;
        string loadingTime;
        string festActiveTime;
        int seriesCount;
        int adSpaceCount;
        int isPayUser;
        int userRegistDays;
        int isSubscriber;

        public LocalDynamicData()
        {
        }

        public static LocalDynamicData GetInstance()
        {
            if (_dynamicData == null)
            {
                _dynamicData = new LocalDynamicData();
                _dynamicData.LoadData();
            }

            return _dynamicData;
        }

        /// <summary>
        /// Missing keys fall back to defaults: zeros, "0" for the time strings, an empty loading
        /// time, and the player's GiftDays for registration days. That last default requires
        /// Player.Instance to be usable when this first runs.
        /// </summary>
        void LoadData()
        {
            isFirstToday = PlayerPrefs.GetInt("IS_FIRST_TODAY", 0);
            // With no save, the level starts at the first level, 10010001, which the planet and
            // index methods below split apart.
            currentLevel = PlayerPrefs.GetInt("CURRENT_LEVEL", Constants.LEVEL_1);
            timeCost = PlayerPrefs.GetString("TIME_COST", "0");
            isResetHintShow = PlayerPrefs.GetInt("RESET_HINT_SHOW", 0);
            rateTime = PlayerPrefs.GetString("RATE_TIME", "0");
            loadingTime = PlayerPrefs.GetString("LOADING_TIME", string.Empty);
            festActiveTime = PlayerPrefs.GetString("FESTIVAL_ACTIVE", "0");
            seriesCount = PlayerPrefs.GetInt("SERIES_COUNT", 0);
            adSpaceCount = PlayerPrefs.GetInt("AD_SPACE_COUNT", 0);
            isPayUser = PlayerPrefs.GetInt("IS_PAY_USER", 0);
            userRegistDays = PlayerPrefs.GetInt("USER_REGIST_DAYS", Player.Instance.GiftDays);
            isSubscriber = PlayerPrefs.GetInt("IS_SUBSCRIBER", 0);
        }

        public int CurrentLevel
        {
            get { return currentLevel; }
            // Zero is ignored, leaving both the field and the saved level unchanged.
            set
            {
                if (value == 0)
                    return;
                currentLevel = value;
                PlayerPrefs.SetInt("CURRENT_LEVEL", value);
            }
        }

        /// <summary>
        /// The low four digits are the level within its planet: 10010001 % 10000 gives 1.
        /// </summary>
        public int GetCurrentLevelIndex()
        {
            return this.currentLevel % 10000;
        }

        /// <summary>
        /// 获取当前玩家所在的星球
        /// </summary>
        /// <returns></returns>
        public int GetCurrentPlanet()
        {
            // Clears the low four digits: 10010001 - 1 gives 10010000.
            int planet_offset = this.currentLevel % 10000;

            return this.currentLevel - planet_offset;
        }

        /// <summary>
        /// 获取当前星球的索引
        /// </summary>
        /// <returns></returns>
        public int GetCurrentPlanetIndex()
        {
            int currentPlanet = GetCurrentPlanet();

            // Drops the low four digits, keeps the next three and shifts to zero-based: 10010000 /
            // 10000 = 1001, 1001 % 1000 = 1, and minus 1 gives 0. A planet value of 0 also returns
            // 0.
            return (currentPlanet == 0) ? 0 : ((currentPlanet / 10000) % 1000) - 1;
        }

        public string TimeCost
        {
            get { return timeCost; }
            set
            {
                timeCost = value;
                PlayerPrefs.SetString("TIME_COST", timeCost);
            }
        }

        /// <summary>
        /// 本局是否点击过退出（不保存）
        /// </summary>
        public bool ClickExit { get; set; }

        public int IsFirstToday
        {
            get { return isFirstToday; }
            set
            {
                isFirstToday = value;
                PlayerPrefs.SetInt("IS_FIRST_TODAY", value);
            }
        }

        public int ResetHintShow
        {
            get { return isResetHintShow; }
            set
            {
                isResetHintShow = value;
                PlayerPrefs.SetInt("RESET_HINT_SHOW", value);
            }
        }
        public string RateTime
        {
            get { return rateTime; }
            set
            {
                rateTime = value;
                PlayerPrefs.SetString("RATE_TIME", rateTime);
            }
        }

        public string LoadingTime
        {
            get { return loadingTime; }
            set
            {
                loadingTime = value;
                PlayerPrefs.SetString("LOADING_TIME", loadingTime);
            }
        }

        /// <summary>
        /// A nonzero "isRate" key blocks the prompt outright. Otherwise a positive stored RateTime
        /// decides on its own: the prompt shows once the current timestamp reaches it, and the
        /// level check is not used. Only when RateTime is unparsable or not positive does a player
        /// level of at least rateLevel show the prompt.
        /// </summary>
        public bool IsPopRate(int rateLevel)
        {
            bool isPop = false;
            if (PlayerPrefs.GetInt("isRate", 0) == 0)
            {
                long stamp;
                if (long.TryParse(GetInstance().RateTime, out stamp) && stamp > 0)
                {
                    if (TimeUtil.GetTimeStamp() >= stamp)
                    {
                        isPop = true;
                    }
                }
                else if (Player.Instance.Level >= rateLevel)
                {
                    isPop = true;
                }
            }

            return isPop;
        }

        /// <summary>
        /// Shows only when four conditions hold: a SaleBundle is saved, SaleActiveTime parses to a
        /// value earlier than the bundle's start, the player level is no higher than LEVEL_2_12,
        /// and the current time is strictly between start and end. A non-numeric StartTime or
        /// EndTime makes long.Parse throw.
        /// </summary>
        public bool IsPopSale()
        {
            bool isPop = false;
            var bundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (bundle != null)
            {
                long startTime = long.Parse(bundle.StartTime);
                long endTime = long.Parse(bundle.EndTime);
                string time = Player.Instance.SaleActiveTime;

                long activeTime;
                long currentTime = TimeUtil.GetTimeStamp();
                if (long.TryParse(time, out activeTime) && Player.Instance.Level <= Constants.LEVEL_2_12 && currentTime > startTime && currentTime < endTime && activeTime < startTime)
                {
                    isPop = true;
                }
            }
            return isPop;
        }

        public string FestActiveTime
        {
            get
            {
                return festActiveTime;
            }

            set
            {
                festActiveTime = value;
                PlayerPrefs.SetString("FESTIVAL_ACTIVE", value);
            }
        }

        public int SeriesCount
        {
            get
            {
                return seriesCount;
            }

            set
            {
                seriesCount = value;
                PlayerPrefs.SetInt("SERIES_COUNT", value);
            }
        }

        public int AdSpaceCount
        {
            set
            {
                adSpaceCount = value;
                PlayerPrefs.SetInt("AD_SPACE_COUNT", value);
            }
            get
            {
                return adSpaceCount;
            }
        }

        public int IsPayUser
        {
            get
            {
                return isPayUser;
            }

            set
            {
                isPayUser = value;
                PlayerPrefs.SetInt("IS_PAY_USER", value);
            }
        }

        /// <summary>
        /// Once set, the saved value replaces the GiftDays default on later loads.
        /// </summary>
        public int UserRegistDays
        {
            get
            {
                return userRegistDays;
            }

            set
            {
                userRegistDays = value;
                PlayerPrefs.SetInt("USER_REGIST_DAYS", value);
            }
        }

        public int IsSubscriber
        {
            get
            {
                return isSubscriber;
            }

            set
            {
                isSubscriber = value;
                PlayerPrefs.SetInt("IS_SUBSCRIBER", value);
            }
        }
    }
}
