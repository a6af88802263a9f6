/*
 * Read access to the game's bundled data tables (items, levels, planets, achievements, events,
 * ads, milestones, daily login), kept in a SQLite file under the persistent data path. The first
 * construction on a device creates that file and fills it by running the SQL script shipped as a
 * text resource. The open handle is static and is shared by every instance; GetInstance and the
 * Handle getter create an instance when needed. Most methods are thin typed queries. Level and
 * planet helpers rely on level IDs being grouped in blocks of 10000 per planet, and a few helpers
 * make weighted random picks or parse '|'-separated fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Framework.DataStruct;
using Assets.Scripts.define;
using UnityEngine;

namespace Framework.SQLite3
{
    public class StaticData
    {
        private static StaticData instance;

        private const string ASSET_DB_PATH = "DB/bJaGEwVbV29SJhKSwnL9FRWdey5tDr";
        private const string LOCAL_DB_PATH = "bJaGEwVbV29SJhKSwnL9FRWdey5tDr";

        private static SQLite3Handle handle;

        public StaticData()
        {
            // Existence is checked before opening because opening with Create makes the file,
            // after which a fresh database could no longer be told apart.
            bool isNew = !System.IO.File.Exists(Application.persistentDataPath + "/" + LOCAL_DB_PATH);
            handle = new SQLite3Handle(Application.persistentDataPath + "/" + LOCAL_DB_PATH, SQLite3OpenFlags.ReadWrite | SQLite3OpenFlags.Create);
            if (isNew)
            {
                // A new file gets the tables and rows of the shipped script.
                handle.Exec(Resources.Load<TextAsset>(ASSET_DB_PATH).text);
            }
        }

        public static StaticData GetInstance()
        {
            if(instance == null)
            {
                instance = new StaticData();
            }

            return instance;
        }

        /// <summary>
        /// Creates an instance only when the static handle is null. Each construction replaces the
        /// shared handle, and CloseDB leaves the field set, so after CloseDB this getter returns
        /// the closed handle.
        /// </summary>
        public static SQLite3Handle Handle
        {
            get
            {
                if (handle == null)
                {
                    instance = new StaticData();
                }
                return handle;
            }
        }

        #region TABLE_ITEM

        /// <summary>
        /// If item 20000011 is missing, unlock info row 1 is used instead; GetFullHeartInfo does
        /// the same with item 20000012 and row 2.
        /// </summary>
        public ItemUnlockInfo GetHeartInfo()
        {
            Item item = handle.SelectTByID<Item>(20000011);
            return GetUnlockInfoById(item != null ? item.UnlockInfo : 1);
        }

        public ItemUnlockInfo GetFullHeartInfo()
        {
            Item item = handle.SelectTByID<Item>(20000012);
            return GetUnlockInfoById(item != null ? item.UnlockInfo : 2);
        }

        public ItemUnlockInfo GetUnlockInfoById(int InID)
        {
            return handle.SelectTByID<ItemUnlockInfo>(InID);
        }

        public Item GetItemById(int InID)
        {
            return handle.SelectTByID<Item>(InID);
        }

        public List<Achievement> GetAchievements()
        {
            return handle.SelectListT<Achievement>(string.Empty);
        }

        public List<Achievement> GetAchieveByType(int InType)
        {
            return handle.SelectListT<Achievement, AchievementEnum>(AchievementEnum.Type, SQLite3Operator.Equal, new int[] { InType });
            
        }

        public Achievement GetAchieveById(int InID)
        {
            return handle.SelectTByID<Achievement>(InID);
        }

        public Achievement GetAchievementByIndex(int Index)
        {
            return handle.SelectTByIndex<Achievement>(Index);
        }

        public ItemBuyInfo GetItemBuyInfoById(int InID)
        {
            return handle.SelectTByID<ItemBuyInfo>(InID);
        }

        public List<ItemBuyInfo> GetItemBuyInfos()
        {
            return handle.SelectListT<ItemBuyInfo>(string.Empty);
        }

        public ItemBuyInfo GetItemByCode(string code)
        {
            // Single quotes are doubled so the code stays inside one SQL string literal, and a
            // null code becomes an empty one.
            return handle.SelectT<ItemBuyInfo>("WHERE ProductCode = '" + (code ?? string.Empty).Replace("'", "''") + "'");
        }
        #endregion

        #region TABLE_Level
        public Level GetNextLevel(int id)
        {
            List<Level> levelList = handle.SelectListT<Level>(string.Empty);
            // Starts with the last level, so an id that is the last one, or that is not found at
            // all, also returns the last level.
            Level level = levelList[levelList.Count - 1];
            for (int i=0;i< levelList.Count; i++)
            {
                if (levelList[i].ID == id)
                {
                    if (levelList.Count > i+1)
                    {
                        level = levelList[i + 1];
                    }
                    break;
                }
            }
            return level;
        }

        public Level GetLevelById(int id)
        {
            return handle.SelectTByID<Level>(id);
        }

        public List<Level> GetLevelsByPlanetIndex(int index)
        {
            Planet planet = handle.SelectTByIndex<Planet>(index);

            // Levels of a planet are taken as the IDs from planet.ID to planet.ID + 10000; for
            // example, planet 20000 gives 20000 to 30000 as passed to Between.
            return handle.SelectListT<Level, LevelEnum>(LevelEnum.ID, SQLite3Operator.Between, new int[] { planet.ID, planet.ID + 10000 });
        }

        /// <summary>
        /// Returns up to resetToolNum distinct level IDs joined by '|', each drawn by weight. For
        /// example, weights 3, 0 and 2 on levels 10001, 10002 and 10003 with resetToolNum 4 give at
        /// most two IDs, such as "10003|10001".
        /// </summary>
        public string GetRandomEventLevels(int planetid, List<Level> levels, int resetToolNum)
        {
            int total = 0;
            int weighted = 0;
            for (int i=0;i< levels.Count; i++)
            {
                total += levels[i].ToolsForEventWeight;
                weighted += levels[i].ToolsForEventWeight > 0 ? 1 : 0;
            }
            // At most one slot per level with a weight, so the redraw below always finds a new id.
            resetToolNum = Mathf.Min(resetToolNum, weighted);

            StringBuilder ids = new StringBuilder();
            for (int i=0;i< resetToolNum; i++)
            {
                string id = string.Empty;
                int rand = 0;
                // The empty id always matches, so each slot draws at least once. It redraws while
                // the new id text is already in the string, which also rejects ids that are
                // substrings of earlier ones.
                while (ids.ToString().Contains(id))
                {
                    rand = RandomEventLevel(levels, total);
                    id = string.Empty + rand;
                }
                ids.Append(id);
                // The separator goes only between IDs, so no '|' is left at the end.
                if(i< resetToolNum-1)
                {
                    ids.Append("|");
                }
            }
            return ids.ToString();
        }

        /// <summary>
        /// This is a cumulative weight pick. rand lies in [0, total), and each level's weight is
        /// subtracted until rand drops below zero. With weights 3, 0, 2 and rand 4, the steps are
        /// 1, 1 and then -1, which gives the third level. If total is 0, no subtraction goes
        /// negative and 0 is returned.
        /// </summary>
        private int RandomEventLevel(List<Level> levels,int total)
        {
            // Reseeds the shared UnityEngine.Random state with a value from 1 to 999 before every
            // pick, which also affects any other code that uses UnityEngine.Random.
            UnityEngine.Random.InitState(UnityEngine.Random.Range(1, 1000));
            int rand = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < levels.Count; i++)
            {
                rand -= levels[i].ToolsForEventWeight;
                if (rand < 0)
                {
                    return levels[i].ID;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same cumulative weight pick as RandomEventLevel, but it returns the index into rewards
        /// rather than an ID. With weights 1, 1, 2 and rand 3, the result is index 2; with no
        /// weight at all, it returns 0.
        /// </summary>
        public int RandomWheelItem(List<Turntable> rewards)
        {
            UnityEngine.Random.InitState(UnityEngine.Random.Range(1, 1000));
            int total = 0;
            for (int i = 0; i < rewards.Count; i++)
            {
                total += rewards[i].Weight;
            }
            int rand = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < rewards.Count; i++)
            {
                rand -= rewards[i].Weight;
                if (rand < 0)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads the player's best score for the level from DynamicData; with no score recorded the
        /// result is 0 stars.
        /// </summary>
        public int GetLevelStarBylevel(Level level)
        {
            int count = 0;
            Highscore highscore = Framework.SQLite3.DynamicData.GetInstance().GetHighScorceById(Framework.SQLite3.HighscoreEnum.stage_id, level.ID);
            if (highscore != null)
            {
                count = GetLevelStar(level, highscore.highscore);
            }
            return count;
        }

        /// <summary>
        /// StarScore holds ascending thresholds such as "100|200|300". The scan runs from the top,
        /// so the first threshold reached gives the count: score 250 fails 300, passes 200 and
        /// returns 2. A score under every threshold, or a null level, gives 0.
        /// </summary>
        public int GetLevelStar(Level InLevel,int score)
        {
            int stars = 0;
            if (InLevel != null)
            {
                var thresholds = InLevel.StarScore.Split('|');
                for (int i = thresholds.Length - 1; i >= 0; i--)
                {
                    if (score >= int.Parse(thresholds[i]))
                    {
                        stars = i + 1;
                        break;
                    }
                }
            }
            return stars;
        }

        /// <summary>
        /// Returns the last level ID of the planet whose block starts at id. For example, id 20000
        /// with levels 20001 to 20012 followed by 30001 returns 20012.
        /// </summary>
        public int GetLastLevelByPlanetId(int id)
        {
            int level = Player.Instance.Level;
            // When the player's level lies on the planet id (id up to id + 9999), it is returned
            // directly.
            if (level - level % 10000 == id)
                return level;
            // If no fetched ID reaches id + 10000, or the first one already does, the loop leaves
            // level as the player's level.
            List<Level> levels = handle.SelectListT<Level>("WHERE ID >= " + id + string.Empty);
            for (int i = 0; i < levels.Count; i++)
            {
                if (levels[i].ID >= id + 10000 && i > 0)
                {
                    level = levels[i - 1].ID;
                    break;
                }
            }
            return level;
        }

        /// <summary>
        /// Returns null when the level does not exist. Otherwise it returns one entry per tool ID
        /// in SelectableTool, which is '|'-separated.
        /// </summary>
        public List<Item> GetLevelTools(int id)
        {
            Level level = GetLevelById(id);
            List<Item> items = null;
            if (level != null)
            {
                string[] ids = level.SelectableTool.Split('|');
                int length = ids.Length;
                if (length > 0)
                {
                    items = new List<Item>(length);
                    for (int i = 0; i < length; i++)
                    {
                        // An empty tool field splits into one empty entry, which names no item.
                        if (ids[i].Length > 0)
                            items.Add(GetItemById(int.Parse(ids[i])));
                    }
                }
            }
            return items;
        }
        #endregion

        #region TABLE_CHARACTER
        public List<Item> GetGoldItem()
        {
            return handle.SelectListT<Item, ItemEnum>(ItemEnum.ID, SQLite3Operator.Between, new int[] { 20000002, 20000009 });
        }

        public List<Item> GetPhotoItem()
        {
            return handle.SelectListT<Item, ItemEnum>(ItemEnum.ID, SQLite3Operator.Between, new int[] { 20400001, 20400007});
        }

        public List<Item> GetPhotoBorderItem()
        {
            return handle.SelectListT<Item, ItemEnum>(ItemEnum.ID, SQLite3Operator.Between, new int[] { 20410001, 20410008 });
        }

        /// <summary>
        /// Card fronts come from two separate ID ranges, which are concatenated in the order shown.
        /// </summary>
        public List<Item> GetCardFront()
        {
            List<Item> list = handle.SelectListT<Item, ItemEnum>(ItemEnum.ID, SQLite3Operator.Between, new int[] { 20500001, 20500004 });
            list.AddRange(handle.SelectListT<Item, ItemEnum>(ItemEnum.ID, SQLite3Operator.Between, new int[] { 20510005, 20510006}));
            return list;
        }

        public List<Item> GetCardBack()
        {
            return handle.SelectListT<Item, ItemEnum>(ItemEnum.ID, SQLite3Operator.Between, new int[] { 20500005, 20500016 });
        }

        /// <summary>
        /// When the player's level is below LEVEL_1, this also sets the player's level to LEVEL_1
        /// and names that level instead of levelId. For example, 20005 gives planet 20000 and
        /// "&lt;name&gt; Planet Level 5". An unknown planet falls back to the first planet, level
        /// 1.
        /// </summary>
        public string GetLevelFullName(int levelId)
        {
            if(Player.Instance.Level < Constants.LEVEL_1)
            {
                Player.Instance.Level = Constants.LEVEL_1;
                levelId = Constants.LEVEL_1;
            }
            int no = levelId % 10000;
            Planet planet = handle.SelectTByID<Planet>(levelId - no);
            if (planet == null)
            {
                planet = handle.SelectTByIndex<Planet>(0);
                no = 1;
            }
            return planet.Name + " Planet Level " + no;
        }

        /// <summary>
        /// Level number 9 of any planet always uses planet1; other levels use the planet's resId.
        /// An unknown planet also gives planet1.
        /// </summary>
        public string GetPlanetImage(int levelId)
        {
            int no = levelId % 10000;
            Planet planet = handle.SelectTByID<Planet>(levelId - no);
            if (planet == null)
            {
                Debug.Log("planet");
                return "Texture/Planet/planet1";
            }
            else
                return "Texture/Planet/planet" + (no != 9 ? planet.resId : 1);
        }

        public Planet GetPlanetByIndex(int index)
        {
            return handle.SelectTByIndex<Planet>(index);
        }

        public ItemSkill GetItemSkill(int InId)
        {
            return handle.SelectTByID<ItemSkill>(InId);
        }

        #endregion

        #region TABLE_GAMETEXTS
        public GameStrings GetGameStringsByIndex(int index)
        {
            return handle.SelectTByIndex<GameStrings>(index);
        }
        #endregion

        #region TABLE_GIFT
        /// <summary>
        /// Reports whether an event row exists for the planet that contains the given level ID.
        /// </summary>
        public bool ContainsChristmas(int InPlantID)
        {
            bool contains = false;
            // Rounds down to the planet block start: 23456 becomes 20000.
            InPlantID = (InPlantID / 10000) * 10000;
            if(handle.SelectTByKeyValue<ChristmasEvent, ChristmasEventEnum>(ChristmasEventEnum.Planet, SQLite3Operator.Equal, InPlantID)  != null)
            {
                contains = true;
            }
            return contains;
        }

        public List<ChristmasEvent> GetChristmasEvent()
        {
            return handle.SelectListT<ChristmasEvent, ChristmasEventEnum>(ChristmasEventEnum.RewardType, SQLite3Operator.Equal, new int[] { 1 });
        }

        public ChristmasEvent GetChristmasEventSanta()
        {
            return handle.SelectTByKeyValue<ChristmasEvent, ChristmasEventEnum>(ChristmasEventEnum.RewardType, SQLite3Operator.Equal, 2);
        }

        public ChristmasEvent GetChristmasEventByPlanet(int planetid)
        {
            return handle.SelectTByKeyValue<ChristmasEvent, ChristmasEventEnum>(ChristmasEventEnum.Planet, SQLite3Operator.Equal, planetid);
        }
        public ChristmasEvent GetChristmasEventByItemId(int itemId)
        {
            return handle.SelectTByKeyValue<ChristmasEvent, ChristmasEventEnum>(ChristmasEventEnum.ToolID, SQLite3Operator.Equal, itemId);
        }
        #endregion

        #region TABLE_ADVERTISING
        /// <summary>
        /// A cached rule: it is loaded lazily from the first row by GetAdvertisingRule and replaced
        /// by JudgeAdUserType.
        /// </summary>
        AdvertisingRule advertisingRule;
        public AdvertisingRule GetAdvertisingRule()
        {
            if(advertisingRule == null)
            {
                advertisingRule = handle.SelectTByIndex<AdvertisingRule>(0);
            }
            return advertisingRule;
        }

        /// <summary>
        /// Picks the first AdvertisingUser row whose pay flag and three conditions all match the
        /// player, and caches that row's rule ID. If no row matches, or the table gives no list,
        /// rule 1 is used.
        /// </summary>
        public void JudgeAdUserType(int spendGold)
        {
            int id = 1;
            List<AdvertisingUser> list = handle.SelectListT<AdvertisingUser>(string.Empty);
            if (list != null)
            {
                for(int i = 0;i<list.Count;i++)
                {
                    // Each condition is a "rule|value" string checked by DataCompare against
                    // registration days, registration days divided by GiftDays, and the gold
                    // spent.
                    if( Assets.Scripts.Data.LocalDynamicData.GetInstance().IsPayUser == list[i].Pay
                        && DataCompare(list[i].LoginDays, Assets.Scripts.Data.LocalDynamicData.GetInstance().UserRegistDays)
                        && DataCompare(list[i].LoginProportion, Assets.Scripts.Data.LocalDynamicData.GetInstance().UserRegistDays / Player.Instance.GiftDays)
                        && DataCompare(list[i].StageCostGold, spendGold))
                    {
                        id = list[i].RuleID;
                        break;
                    }
                }
            }
            advertisingRule = handle.SelectTByKeyValue<AdvertisingRule, AdvertisingRuleEnum>(AdvertisingRuleEnum.ID, SQLite3Operator.Equal, id);
        }
        
        /// <summary>
        /// True only when a milestone unlocks at exactly the player's current level.
        /// </summary>
        public bool ContainsMileStone()
        {
            MileStone mileStone = handle.SelectTByKeyValue<MileStone, MileStoneEnum>(MileStoneEnum.UnlockLevel, SQLite3Operator.Equal,Player.Instance.Level);
            return mileStone != null;
        } 

        /// <summary>
        /// Returns the milestone at position index among those whose unlock level falls in the
        /// planet's block, or null when the index is out of range.
        /// </summary>
        public MileStone GetMileStone(int index,int planetId)
        {
            List<MileStone> list =  handle.SelectListT<MileStone, MileStoneEnum>(MileStoneEnum.UnlockLevel, SQLite3Operator.Between, new int[] { planetId, planetId + 10000 });
            if(list != null && list.Count > index)
            {
                return list[index];
            }
            return null;
        }

        /// <summary>
        /// condition has the form "rule|value", where rule is a CompareRule number. For example,
        /// "4|7" means G, so the result is days &gt; 7. Text that does not split into two integers
        /// gives false.
        /// </summary>
        private bool DataCompare(string condition,int days)
        {
            bool value = false;
            string[] contents = condition.Split('|');
            int c = 0;
            int d=0;
            if (contents.Length == 2 && int.TryParse(contents[0],out c) && int.TryParse(contents[1],out d))
            {                
                switch ((CompareRule)c)
                {
                    case CompareRule.L:value = days < d;break;
                    case CompareRule.LE: value = days <= d; break;
                    case CompareRule.E: value = days == d; break;
                    case CompareRule.G: value = days > d; break;
                    case CompareRule.GE: value = days >= d; break;
                    case CompareRule.NE: value = days != d; break;
                    default: break;
                }
            }
            return value;
        }

        /// <summary>
        /// The numbers in the condition strings follow this order, from MIN = 0 to NE = 6. MIN and
        /// any number outside the list reach the default case and compare as false.
        /// </summary>
        enum CompareRule
        {
            MIN,
            L,              //小于
            LE,             //小于等于
            E,              //等于
            G,              //大
            GE,             //大等
            NE              //不等
        };

        #endregion

        #region TABLE DAILYLOGIN

        /// <summary>
        /// Copies each DailyLocal row field by field into a new DailyLogin object, keeping the
        /// table order.
        /// </summary>
        public List<DailyLogin> GetDailyLogin()
        {
            List<DailyLocal> locals = handle.SelectListT<DailyLocal>(string.Empty);
            List<DailyLogin> dailys = new List<DailyLogin>(locals.Count);
            for(int i = 0; i < locals.Count;i++)
            {
                dailys.Add(new DailyLogin(locals[i].ID, locals[i].ItemID, locals[i].ItemName, locals[i].ItemNum));
            }
            return dailys;
        }
        #endregion

        /// <summary>
        /// Closes the shared static handle that every instance uses.
        /// </summary>
        public void CloseDB()
        {
            handle.CloseDB();
        }

        /// <summary>
        /// Deletes every row of the table mapped to T, through the shared handle.
        /// </summary>
        public void DeleteAll<T>() where T: Base
        {
            handle.DeleteAllT<T>();
        }

        public void InsertAll<T>(List<T> InT) where T : Base
        {
            handle.InsertAllT<T>(InT);
        }
    }
}
