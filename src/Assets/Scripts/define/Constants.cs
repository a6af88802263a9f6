/*
 * Holds shared settings: fixed values for scaling, economy, storage keys, resource paths and item
 * IDs, plus static fields that carry progress flags and the current planet between screens.
 * ScrollDragUtil reads planet_index to choose rotation mode from 5 up, and BASE_HEIGHT to scale
 * screen width. With 5 hearts at 15 minutes each, refilling from empty takes 75 minutes.
 */
namespace Assets.Scripts.define
{
    public class Constants
    {
        public enum Scene
        {
            Splash,
            Init,
            Tutorial,
            Lobby,
            Main
        }

        /// <summary>
        /// Scroll scales in rising order: small, normal and full.
        /// </summary>
        public const float SCROLL_SCALESMALL = 0.4f;
        public const float SCROLL_SCALE = 0.6f;
        public const float SCROLL_NORMALSCALE = 0.9f;

        //当前玩家在哪个星球
        public static int planet_index = 0;

        //新开进入关卡界面
        public static bool enter_new_planet = false;

        //新开星球
        public static bool open_new_planet = false;

        /// <summary>
        /// Plain static fields, so any value set here lasts until it is set again.
        /// </summary>
        public static bool is_success_level = false;

        public static bool is_success_continue = false;

        //从游戏中返回主界面是否点击了按钮
        public static bool is_reset_in_main = false;

        /// <summary>
        /// 当前所在星球
        /// </summary>
        public static int milestone = 0;

        /// <summary>
        /// 首次失败
        /// </summary>
        public static bool everSuccess = false;

        /// <summary>
        /// 每天重置时间(北京时间，24小时制)
        /// </summary>
        public const int RESET_TIME = 8;

        //最大心数
        public static int HEART_MAX = 5;
        //心恢复一颗的时间（单位：分）
        public const int HEART_COOLING_TIME = 15;

        /// <summary>
        /// 赠送钻石
        /// </summary>
        public const int NEWER_GOLD = 25000;

        /// <summary>
        /// 用户增加时间
        /// </summary>
        public const int USER_ADD_TIMES = 48;

        /// <summary>
        /// 广告奖励钻石
        /// </summary>
        public const int AD_REWARD_GOLD = 1000;

        /// <summary>
        /// The key's text matches its constant's name, and AD_PLAY_OFFSET below gives the starting
        /// count.
        /// </summary>
        public const string AD_PLAY_COUNT = "AD_PLAY_COUNT";

        /// <summary>
        /// 观看广告次数初始值
        /// </summary>
        public const int AD_PLAY_OFFSET = 5;

        /// <summary>
        /// Key names for values that are added and refreshed remotely.
        /// </summary>
        public const string REMOTE_ADD_OFFSET = "REMOTE_ADD_OFFSET";

        public const string REMOTE_ADD_REFRESH = "REMOTE_ADD_REFRESH";

        public const string InappLink = "fb://page/100000000000000";

        public const string WebLink = "https://www.facebook.com/SampleGamePage-100000000000000/";

        public const string EmailAdress = "support@mail.example";

        //用户是否评价
        public const string IS_RATE = "isRate";

        //用户评价起始时间
        public const string RATE_TIME = "RATE_TIME";

        //评价奖励金币
        public const int RATE_REWARD = 20;

        //订阅天数
        public const int SUBSCRIPTION_DURATION = 7;

        /// <summary>
        /// Values 0 to 3, in the order declared.
        /// </summary>
        public enum TopItem
        {
            Min,
            Mail,
            Holiday,
            Subscription
        }

        public const string STATIC_DB = "STATIC_DB_KEY_PLACEHOLDER";
        public const string DYNAMIC_DB = "DYNAMIC_DB_KEY_PLACEHOLDER";

        /// <summary>
        /// Reference resolution; ScrollDragUtil scales screen width to this height.
        /// </summary>
        public const float BASE_HEIGHT = 1080.0f; //基础高度
        public const float BASE_WIDTH = 1920.0f; // 基础宽度

        /// <summary>
        /// Path prefixes ending in "/", so a file name can be appended directly.
        /// </summary>
        public const string FIGURE_PATH = "Texture/figure/"; 
        public const string CARD_PATH = "Texture/Card/";
        public const string UI_PATH = "Texture/UI/";

        public const int LEVEL_0 = 10000000;
        public const int LEVEL_1 = 10010001;
        public const int LEVEL_2_12 = 10020012;

        public enum QuitWind
        {
            Normal,
            Exit,
            EndGame,
            TimeUp
        }

        /// <summary>
        /// Max comes last, so its value, 23, equals the number of entries before it.
        /// </summary>
        public enum AchieveInfo
        {
            PlanetCount,
            StarCount,
            AchievementCount,
            GoldAll,
            ScoreAll,
            MatchCount,
            Prop1,
            Prop2,
            Prop3,
            BestTime,
            Prop4,
            HandCard,
            Prop5,
            Prop6,
            Prop7,
            Prop8,
            GoldSpend,
            WatchAdCount,
            Prop9,
            CardFrontCount,
            CardBackCount,
            RenameTime,
            PurchaseHeart,
            Max
        }

        public static int[] ACHI_BACK = new int[] { 13, 16 };

        public const int ITEM_SANTA = 30000001;

        /// <summary>
        /// 师者头像框
        /// </summary>
        public const int BORDERID_DEFAULT = 20410001;

        /// <summary>
        /// 默认头像id
        /// </summary>
        public const int ICONID_DEFAULT = 20400002;

        /// <summary>
        /// 默认卡牌背景
        /// </summary>
        public const int CARDBACK_DEFAULT = 20500005;

        /// <summary>
        /// 金币道具
        /// </summary>
        public const int ITEM_GOLD = 20000001;

        public const string GOLD_EFFECT = "Effect";


        public const string HEART_EFFECT = "fx_heart1";

        public const string HEART_FULL_EFFECT = "fx_heart5";
    }
}
