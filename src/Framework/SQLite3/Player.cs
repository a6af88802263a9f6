using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.SQLite3
{
    /// <summary>
    /// The player's profile. Most fields live in the PlayerInfo row of the save database, which
    /// is saved on every change. BorderId, GiftDays, EverBindFB, SaleActiveTime and the
    /// subscription counters live in PlayerPrefs, under the keys that
    /// DynamicData.InsertDefaultUserInfo resets. The countdown texts and achievement badges are
    /// kept in memory only. Every setter raises the callbacks registered for its PlayerEnum with
    /// (old value, new value).
    /// </summary>
    public class Player
    {
        private static Player instance;

        private readonly PlayerInfo info;
        private readonly Dictionary<PlayerEnum, Action<object, object>> callbacks =
            new Dictionary<PlayerEnum, Action<object, object>>();
        private string saleTime = string.Empty;
        private string shopSaleTime = string.Empty;
        private string festivalTime = string.Empty;
        private string festivalResetTime = string.Empty;
        private List<int> achiList = new List<int>();

        private Player()
        {
            info = DynamicData.GetInstance().GetPlayerInfo();
        }

        public static Player Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Player();
                }
                return instance;
            }
        }

        #region PlayerInfo
        public string Name
        {
            get { return info.Name; }
            set { object old = info.Name; info.Name = value; Save(PlayerEnum.Name, old, value); }
        }

        /// <summary>
        /// Avatar item id; 0 shows the Facebook photo.
        /// </summary>
        public int IconId
        {
            get { return info.IconId; }
            set { object old = info.IconId; info.IconId = value; Save(PlayerEnum.IconId, old, value); }
        }

        public int CardFront
        {
            get { return info.CardFront; }
            set { object old = info.CardFront; info.CardFront = value; Save(PlayerEnum.CardFront, old, value); }
        }

        public int CardBack
        {
            get { return info.CardBack; }
            set { object old = info.CardBack; info.CardBack = value; Save(PlayerEnum.CardBack, old, value); }
        }

        /// <summary>
        /// The highest level reached, 0 before the first one.
        /// </summary>
        public int Level
        {
            get { return info.Level; }
            set { object old = info.Level; info.Level = value; Save(PlayerEnum.Level, old, value); }
        }

        public int Life
        {
            get { return info.Life; }
            set { object old = info.Life; info.Life = value; Save(PlayerEnum.Life, old, value); }
        }

        public int MaxLife { get { return info.MaxLife; } }

        /// <summary>
        /// When life regeneration started, in epoch seconds; "0" while lives are full.
        /// </summary>
        public string MaxLifeTime
        {
            get { return info.MaxLifeTime; }
            set { object old = info.MaxLifeTime; info.MaxLifeTime = value; Save(PlayerEnum.MaxLifeTime, old, value); }
        }

        /// <summary>
        /// End of unlimited lives, in epoch seconds; "0" for none.
        /// </summary>
        public string InfiniteTme
        {
            get { return info.InfiniteTme; }
            set { object old = info.InfiniteTme; info.InfiniteTme = value; Save(PlayerEnum.InfiniteTme, old, value); }
        }

        public int Gold
        {
            get { return info.Gold; }
            set { object old = info.Gold; info.Gold = value; Save(PlayerEnum.Gold, old, value); }
        }

        /// <summary>
        /// The keys of the claimed global mails, joined by '|'.
        /// </summary>
        public string EmailKey
        {
            get { return info.EmailKey; }
            set { object old = info.EmailKey; info.EmailKey = value; Save(PlayerEnum.EmailKey, old, value); }
        }

        /// <summary>
        /// Whether key is one of the claimed keys, as a whole entry and not part of another.
        /// </summary>
        public bool HasEmailKey(string key)
        {
            return System.Array.IndexOf(EmailKey.Split('|'), key) >= 0;
        }

        /// <summary>
        /// When the daily gift was last claimed, in epoch seconds.
        /// </summary>
        public string DailyTime
        {
            get { return info.DailyTime; }
            set { object old = info.DailyTime; info.DailyTime = value; Save(PlayerEnum.DailyTime, old, value); }
        }

        /// <summary>
        /// The 1-based day of the next daily gift.
        /// </summary>
        public int DailyId
        {
            get { return info.DailyId; }
            set { object old = info.DailyId; info.DailyId = value; Save(PlayerEnum.DailyId, old, value); }
        }

        /// <summary>
        /// When the subscription's daily gold was last collected, in epoch seconds.
        /// </summary>
        public string SubscribeTime
        {
            get { return info.SubscribeTime; }
            set { object old = info.SubscribeTime; info.SubscribeTime = value; Save(PlayerEnum.SubscribeTime, old, value); }
        }
        #endregion

        #region PlayerPrefs
        public int BorderId
        {
            get { return PlayerPrefs.GetInt("BORDER_ID", Assets.Scripts.define.Constants.BORDERID_DEFAULT); }
            set { object old = BorderId; PlayerPrefs.SetInt("BORDER_ID", value); Raise(PlayerEnum.BorderId, old, value); }
        }

        /// <summary>
        /// The number of daily gifts claimed.
        /// </summary>
        public int GiftDays
        {
            get { return PlayerPrefs.GetInt("GIFT_DAYS", 0); }
            set { object old = GiftDays; PlayerPrefs.SetInt("GIFT_DAYS", value); Raise(PlayerEnum.GiftDays, old, value); }
        }

        /// <summary>
        /// 1 once the Facebook reward was collected.
        /// </summary>
        public int EverBindFB
        {
            get { return PlayerPrefs.GetInt("EverBindFB", 0); }
            set { object old = EverBindFB; PlayerPrefs.SetInt("EverBindFB", value); Raise(PlayerEnum.EverBindFB, old, value); }
        }

        /// <summary>
        /// When the last sale was shown, in epoch seconds.
        /// </summary>
        public string SaleActiveTime
        {
            get { return PlayerPrefs.GetString("SALE_ACTIVE_TIME", "0"); }
            set { object old = SaleActiveTime; PlayerPrefs.SetString("SALE_ACTIVE_TIME", value); Raise(PlayerEnum.SaleActiveTime, old, value); }
        }

        /// <summary>
        /// The number of subscriptions bought.
        /// </summary>
        public int SubscribeCounts
        {
            get { return PlayerPrefs.GetInt("SUBSCRIBE_COUNTS", 0); }
            set { object old = SubscribeCounts; PlayerPrefs.SetInt("SUBSCRIBE_COUNTS", value); Raise(PlayerEnum.SubscribeCounts, old, value); }
        }

        /// <summary>
        /// The days of subscription gold collected since the last purchase.
        /// </summary>
        public int SubCltNums
        {
            get { return PlayerPrefs.GetInt("SUB_CLT_NUMS", 0); }
            set { object old = SubCltNums; PlayerPrefs.SetInt("SUB_CLT_NUMS", value); Raise(PlayerEnum.SubCltNums, old, value); }
        }
        #endregion

        #region Memory
        /// <summary>
        /// The sale countdown text; empty when no sale runs.
        /// </summary>
        public string SaleTime
        {
            get { return saleTime; }
            set { object old = saleTime; saleTime = value; Raise(PlayerEnum.SaleTime, old, value); }
        }

        public string ShopSaleTime
        {
            get { return shopSaleTime; }
            set { object old = shopSaleTime; shopSaleTime = value; Raise(PlayerEnum.ShopSaleTime, old, value); }
        }

        /// <summary>
        /// The festival countdown text: empty when none runs, "close soon" near its end.
        /// </summary>
        public string FestivalTime
        {
            get { return festivalTime; }
            set { object old = festivalTime; festivalTime = value; Raise(PlayerEnum.FestivalTime, old, value); }
        }

        /// <summary>
        /// The countdown to the next festival tool refresh, or "stop".
        /// </summary>
        public string FestivalResetTime
        {
            get { return festivalResetTime; }
            set { object old = festivalResetTime; festivalResetTime = value; Raise(PlayerEnum.FestivalResetTime, old, value); }
        }

        /// <summary>
        /// Claimable achievement stages per achievement type (1..3 at index 0..2). The callbacks
        /// get whether any stage is claimable (bool), which is what the badge shows.
        /// </summary>
        public List<int> AchiList
        {
            get { return achiList; }
            set { object old = achiList.Exists(n => n > 0); achiList = value; Raise(PlayerEnum.AchiList, old, value.Exists(n => n > 0)); }
        }

        public int DealSpeed { get; set; }

        /// <summary>
        /// The level chosen to play: the one the map and the level windows store as the current level.
        /// </summary>
        public int OperatedLevel
        {
            get { return Assets.Scripts.Data.LocalDynamicData.GetInstance().CurrentLevel; }
            set { Assets.Scripts.Data.LocalDynamicData.GetInstance().CurrentLevel = value; }
        }
        #endregion

        public void Register(PlayerEnum InKey, Action<object, object> InCallback)
        {
            Action<object, object> callback;
            callbacks.TryGetValue(InKey, out callback);
            callbacks[InKey] = callback + InCallback;
        }

        public void UnRegister(PlayerEnum InKey, Action<object, object> InCallback)
        {
            Action<object, object> callback;
            if (callbacks.TryGetValue(InKey, out callback))
            {
                callbacks[InKey] = callback - InCallback;
            }
        }

        /// <summary>
        /// Shows a gold amount to the Gold callbacks without changing or saving Gold.
        /// </summary>
        public void ShowGoldOnly(int InGold)
        {
            Raise(PlayerEnum.Gold, Gold, InGold);
        }

        public void ChangeLocalGold(int InGold)
        {
            Gold = InGold;
        }

        /// <summary>
        /// There is no game server to take the value, so it is only logged.
        /// </summary>
        public void UploadData(string InKey, int InValue)
        {
            Debug.Log("UploadData " + InKey + " = " + InValue);
        }

        private void Save(PlayerEnum InKey, object InOld, object InNew)
        {
            DynamicData.GetInstance().UpdatePlayerInfo(info, true);
            Raise(InKey, InOld, InNew);
        }

        private void Raise(PlayerEnum InKey, object InOld, object InNew)
        {
            Action<object, object> callback;
            if (callbacks.TryGetValue(InKey, out callback) && callback != null)
            {
                callback(InOld, InNew);
            }
        }
    }
}
