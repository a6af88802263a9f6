/*
 * Lazily created singleton that opens the writable local SQLite database, seeding it from a
 * bundled script on first run and then applying upgrades. It exposes typed reads and writes for
 * mail, achievements, high scores, items, player info, friends, festivals and milestones. Four
 * lists (emails, global emails, achievements, high scores) are cached in memory after first load;
 * some writers refresh them and others leave them as loaded, so the Reload methods resync them.
 * Many writes are also reported through SdkController before or after the local write. Festival
 * progress is kept as a pipe-separated Levels string and a parallel State string, where "0" marks
 * a level still open; ProcessFestival, ContainsFestival and the reset methods keep the two strings
 * aligned by index.
 */
using System;
using Framework.DataStruct;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using Assets.Scripts.SDKController;
using Assets.Scripts.UIController;
using System.Linq;
using Assets.Scripts.Utils;
using System.Text;
using Assets.Scripts.SQLite3;

namespace Framework.SQLite3
{
    public class DynamicData
    {
        /// <summary>
        /// Single shared instance, created by GetInstance or by the Handle getter when no
        /// connection exists yet.
        /// </summary>
        static DynamicData instance;
        const string ASSET_DB_PATH = "DB/YOUR_DB_FILE_NAME";
        const string LOCAL_DB_PATH = "YOUR_DB_FILE_NAME";
        /// <summary>
        /// Static connection shared by every instance; the constructor overwrites it, so building
        /// another DynamicData replaces the handle in use.
        /// </summary>
        static SQLite3Handle handle;
        /// <summary>
        /// The cached lists below start null and are loaded on first access; null means not yet
        /// loaded, not empty.
        /// </summary>
        List<Email> emails;
        List<GlobalEmail> globalEmails;
        List<AchievementData> achievementDatas;
        List<Highscore> highScores;

        public DynamicData()
        {
            // Existence is checked before opening because the Create flag makes the file, after
            // which a fresh database could no longer be told apart.
            bool isNew = !System.IO.File.Exists(Application.persistentDataPath + "/" + LOCAL_DB_PATH);
            handle = new SQLite3Handle(Application.persistentDataPath + "/" + LOCAL_DB_PATH, SQLite3OpenFlags.ReadWrite | SQLite3OpenFlags.Create);
            if (isNew)
            {
                // A new file gets the tables and seed rows of the shipped script.
                handle.Exec(Resources.Load<TextAsset>(ASSET_DB_PATH).text);
            }
            // Runs on every open, new or existing, after any seeding, so the upgrade steps see the
            // seeded tables.
            new UpgradeDatabase().OnDatabaseOpen(handle);
        }

        /// <summary>
        /// Lazy singleton: the first call opens the database through the constructor.
        /// </summary>
        public static DynamicData GetInstance()
        {
            if (instance == null)
            {
                instance = new DynamicData();
            }

            return instance;
        }

        /// <summary>
        /// Returns the raw connection, opening the database first if no connection has been made;
        /// that also sets the singleton instance.
        /// </summary>
        public static SQLite3Handle Handle
        {
            get
            {
                if (handle == null)
                {
                    instance = new DynamicData();
                }

                return handle;
            }
        }

        /// <summary>
        /// Loads all rows with an empty condition on first call and returns the cached list
        /// afterwards; later table changes show only after UpdateEmail or ReloadEmails.
        /// </summary>
        public List<Email> GetEmailDatas()
        {
            if (emails == null)
            {
                emails = handle.SelectListT<Email>(string.Empty);
            }

            return emails;
        }

        /// <summary>
        /// Writes the row, reports it through the SDK, then reloads the whole email cache so it
        /// matches the table.
        /// </summary>
        public void UpdateEmail(Email InEmailData)
        {
            handle.UpdateT(InEmailData);
            SdkController.Instance.ReportEmail(InEmailData);
            emails = handle.SelectListT<Email>(string.Empty);
        }

        public List<GlobalEmail> GetGlobalEmails()
        {
            if (globalEmails == null)
            {
                globalEmails = handle.SelectListT<GlobalEmail>(string.Empty);
            }

            return globalEmails;
        }

        /// <summary>
        /// Refreshes only caches already loaded; a list never read stays null and is loaded by its
        /// getter on demand.
        /// </summary>
        public void ReloadEmails()
        {
            if (emails != null)
            {
                emails = handle.SelectListT<Email>(string.Empty);
            }
            if (globalEmails != null)
            {
                globalEmails = handle.SelectListT<GlobalEmail>(string.Empty);
            }
        }

        #region Delete
        /// <summary>
        /// Deletes the row for the given object; the cached lists held here are not refreshed.
        /// </summary>
        public void Delete<T>(T InT) where T : Base, new()
        {
            handle.DeleteT(InT);
        }
        #endregion

        #region achievementDatas
        public List<AchievementData> GetAchievementData()
        {
            if (achievementDatas == null)
            {
                achievementDatas = handle.SelectListT<AchievementData>(string.Empty);
            }

            return achievementDatas;
        }

        public void ReloadAchievementData()
        {
            achievementDatas = handle.SelectListT<AchievementData>(string.Empty);
        }

        /// <summary>
        /// Hands the index lookup to the handle and bypasses the achievement cache.
        /// </summary>
        public AchievementData GetAchievementDataByIndex(int InIndex)
        {
            return handle.SelectTByIndex<AchievementData>(InIndex);
        }

        /// <summary>
        /// Loads the cache if needed, then matches on achiId when a row has a non-zero achiId and
        /// on ID otherwise; returns null for an empty table or no match.
        /// </summary>
        public AchievementData GetAchievementDataById(int id)
        {
            if (achievementDatas == null)
            {
                achievementDatas = handle.SelectListT<AchievementData>(string.Empty);
            }

            if ((achievementDatas != null) && (achievementDatas.Count > 0))
            {
                return achievementDatas.Find((o) => (o.achiId != 0)? (o.achiId == id) : (o.ID == id));
            }

            return null;
        }

        /// <summary>
        /// Sums Level over all cached rows; for example Levels 2, 1 and 0 give 3. An empty table
        /// gives 0.
        /// </summary>
        public int GetAchievementCount()
        {
            int count = 0;
            if (achievementDatas == null)
            {
                achievementDatas = handle.SelectListT<AchievementData>(string.Empty);
            }
            if (achievementDatas != null)
            {
                for (int i = 0, length = achievementDatas.Count; i < length; i++)
                {
                    count += achievementDatas[i].Level;
                }
            }
            return count;
        }
        #endregion

        #region Update
        /// <summary>
        /// With isRemote true the SDK report comes before the local write. The cache is then
        /// reloaded, and rows whose Level is below 3 are checked against their progress threshold.
        /// </summary>
        public void UpdateAchievementData(AchievementData InAchievementData, bool isRemote = true)
        {
            if (isRemote)
            {
                SdkController.Instance.ReportAchieve(InAchievementData);
            }

            handle.UpdateT(InAchievementData);
            achievementDatas = handle.SelectListT<AchievementData>(string.Empty);
            if (InAchievementData.Level < 3)
            {
                // A negative Level is raised to 0 on the passed object so it can index the
                // progress list.
                if (InAchievementData.Level < 0)
                    InAchievementData.Level = 0;
                Achievement achi = StaticData.GetInstance().GetAchieveById(InAchievementData.achiId);
                if (achi == null)
                    return;
                // Progress holds one threshold per level separated by '|'; with Progress
                // "10|50|100" and Level 1 the threshold is 50.
                string[] progress = achi.Progress.Split('|');
                int threshold;
                if (int.TryParse(progress[InAchievementData.Level], out threshold))
                {
                    // IDs listed in ACHI_BACK count as reached when Count falls to or below the
                    // threshold; all others when Count reaches or exceeds it.
                    if ((Constants.ACHI_BACK.Contains(achi.ID) && InAchievementData.Count <= threshold) || (!Constants.ACHI_BACK.Contains(achi.ID) && InAchievementData.Count >= threshold))
                    {
                        // Sets slot Type-1 to 1 only when the list is long enough and the slot is
                        // still below 1; the list is assigned back so the property setter runs.
                        if (Player.Instance.AchiList.Count > (achi.Type - 1) && Player.Instance.AchiList[achi.Type - 1] < 1)
                        {
                            List<int> list = Player.Instance.AchiList;
                            list[achi.Type - 1] = 1;
                            Player.Instance.AchiList = list;
                        }
                    }
                }
            }
        }
        #endregion

        #region HighScore
        public Highscore GetHighScorceByIndex(int InIndex)
        {
            return handle.SelectTByIndex<Highscore>(InIndex);
        }

        /// <summary>
        /// Looks up a row where the column named by InKey equals InID.
        /// </summary>
        public Highscore GetHighScorceById(HighscoreEnum InKey, int InID)
        {
            return handle.SelectTByKeyValue<Highscore, HighscoreEnum>(InKey, SQLite3Operator.Equal, InID);
        }

        public void UpdateHighScorce(Highscore InScore)
        {
            handle.UpdateT(InScore);
        }

        /// <summary>
        /// Appends to the cache only when it is already loaded; an unloaded cache picks up the new
        /// row from the table on its first load.
        /// </summary>
        public void InsertHighScore(Highscore highscore)
        {
            Insert(highscore);

            if (highScores != null)
            {
                highScores.Add(highscore);
            }
        }

        /// <summary>
        /// Loads the cache on first call; the count then comes from the cache, which
        /// InsertHighScore keeps in step.
        /// </summary>
        public int GetHighScoreCount()
        {
            if (highScores == null)
            {
                highScores = handle.SelectListT<Highscore>(string.Empty);
            }

            return highScores.Count;
        }

        public void ReloadHighscores()
        {
            if (highScores != null)
            {
                highScores = handle.SelectListT<Highscore>(string.Empty);
            }
        }

        /// <summary>
        /// Reloads all high scores, sums each row's star rating for its level and the raw scores,
        /// and stores the totals in the star-count and total-score achievement rows; each goes
        /// through UpdateAchievementData with remote reporting.
        /// </summary>
        public void calculateStars()
        {
            int stars = 0;
            int score = 0;
            highScores = handle.SelectListT<Highscore>(string.Empty);
            int tempStar;
            Level level;
            for (int i = 0; i < highScores.Count; i++)
            {
                level = StaticData.GetInstance().GetLevelById(highScores[i].stage_id);
                tempStar = StaticData.GetInstance().GetLevelStar(level, highScores[i].highscore);
                stars += tempStar;
                score += highScores[i].highscore;
            }
            AchievementData starData = GetAchievementDataByIndex((int)Constants.AchieveInfo.StarCount);
            if (starData != null)
            {
                starData.Count = stars;

                UpdateAchievementData(starData);
            }
            AchievementData scoreData = GetAchievementDataByIndex((int)Constants.AchieveInfo.ScoreAll);
            if (scoreData != null)
            {
                scoreData.Count = score;

                UpdateAchievementData(scoreData);
            }
        }
        #endregion

        #region ItemData
        /// <summary>
        /// Never returns null: a missing item gets a new row with count 0 and isTemp 0 inserted, so
        /// even a read can create a row.
        /// </summary>
        public ItemData GetItemData(int InID)
        {
            ItemData itemData = handle.SelectTByKeyValue<ItemData, ItemDataEnum>(ItemDataEnum.itemID, SQLite3Operator.Equal, InID);

            if (itemData == null)
            {
                itemData = new ItemData(InID, InID, 0, 0);
                handle.InsertT(itemData);
            }

            return itemData;
        }

        /// <summary>
        /// True when the item has a positive count or a positive isTemp flag; unlike GetItemData it
        /// never inserts a row.
        /// </summary>
        public bool ContainsItemTmp(int InID)
        {
            bool result = false;
            ItemData itemData = handle.SelectTByKeyValue<ItemData, ItemDataEnum>(ItemDataEnum.itemID, SQLite3Operator.Equal, InID);

            if (itemData != null)
            {
                if (itemData.Count > 0)
                {
                    result = true;
                }
                else if(itemData.isTemp > 0)
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Counts only owned quantity, so a temporary flag alone is not enough; no row is created.
        /// </summary>
        public bool ContainsItem(int InID)
        {
            bool result = false;
            ItemData itemData = handle.SelectTByKeyValue<ItemData, ItemDataEnum>(ItemDataEnum.itemID, SQLite3Operator.Equal, InID);

            if (itemData != null && itemData.Count > 0)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Sets the isTemp flag on the item row, which GetItemData creates first if absent; no SDK
        /// report is made.
        /// </summary>
        public void UpdateTmpItemData(int InID ,int isTemp)
        {
            ItemData itemData = GetItemData(InID);
            if (itemData == null)
            {
                itemData = new ItemData(InID, InID, 0, isTemp);
                handle.InsertT(itemData);
            }
            else
            {
                itemData.isTemp = isTemp;
                handle.UpdateT(itemData);
            }
        }

        /// <summary>
        /// Sets an absolute count, replacing the stored one, and reports it unless isRemote is
        /// false.
        /// </summary>
        public void UpdateItemData(int InID, int InCount, bool isRemote = true)
        {
            ItemData itemData = GetItemData(InID);
            if (itemData == null)
            {
                itemData = new ItemData(InID, InID, InCount, 0);
                handle.InsertT(itemData);
            }
            else
            {
                itemData.Count = InCount;
                handle.UpdateT(itemData);
            }
            if (isRemote)
                SdkController.Instance.ReportItemData(itemData);
        }

        /// <summary>
        /// Adds InCount to the stored count, so a negative value subtracts; from 3 with InCount -1
        /// the result is 2. The item is reported through the SDK on every call.
        /// </summary>
        public void UpdateItemCount(int InID, int InCount)
        {
            ItemData itemData = GetItemData(InID);
            if (itemData == null)
            {
                itemData = new ItemData(InID, InID, InCount, 0);
                handle.InsertT(itemData);
            }
            else
            {
                itemData.Count = itemData.Count + InCount;
                handle.UpdateT(itemData);
            }
            SdkController.Instance.ReportItemData(itemData);

            //Christmas Event
            if ((InID >= 20600001) && (InID <= 20600004) )
            {
                // Reached only for item IDs in the range tested above; once the count reaches the
                // matching event's NeedToolNum, the holiday icon is shown.
                ChristmasEvent christmasEvent = StaticData.GetInstance().GetChristmasEventByItemId(InID);
                if ((christmasEvent != null) && (itemData.Count >= christmasEvent.NeedToolNum))
                {
                    MainFrontController.Instance.ShowHolidayIcon(true);
                }
            }
        }

        public List<ItemData> GetItemDatas()
        {
            return handle.SelectListT<ItemData>(string.Empty);
        }

        /// <summary>
        /// Returns counts of items whose IDs fall in the queried range, keyed by the ID as a
        /// string; if an ID appears twice the first row wins.
        /// </summary>
        public Dictionary<string, int> GetPropsCount()
        {
            List<ItemData> itemDatas = handle.SelectListT<ItemData>("WHERE itemID > 20300000 and itemID < 20400001");
            Dictionary<string, int> res = new Dictionary<string, int>();

            for (int i = 0; i < itemDatas.Count; i++)
            {
                if (!res.ContainsKey(itemDatas[i].itemID + string.Empty))
                {
                    res.Add(itemDatas[i].itemID + string.Empty, itemDatas[i].Count);
                }
            }
            return res;
        }

		// Clear festival data
        public void DeleteFestivalItemData()
        {
			//clear item data
            List<ItemData> itemDatas = handle.SelectListT<ItemData, ItemDataEnum>(ItemDataEnum.itemID, SQLite3Operator.Between, new int[] { 20600001, 20600005 });

            // Each item from the Between query, plus the ITEM_SANTA item, is zeroed through
            // UpdateItemData, which reports each change; then all Festival rows are removed
            // locally and through the SDK.
            if (itemDatas != null)
            {
                for (int i = 0; i < itemDatas.Count; i++)
                {
                    if (itemDatas[i] != null)
                        UpdateItemData(itemDatas[i].itemID, 0);
                }
            }
            UpdateItemData(Constants.ITEM_SANTA, 0);

            this.DeleteAll<Festival>();

            SdkController.Instance.DeleteAllFestival();
        }
        #endregion

        #region PlayerInfo
        /// <summary>
        /// Takes the row at index 0; if none is found, the table is emptied and a default player
        /// inserted and returned.
        /// </summary>
        public PlayerInfo GetPlayerInfo()
        {
            PlayerInfo playerInfo = handle.SelectTByIndex<PlayerInfo>(0);
            if (playerInfo == null)
            {
                DeleteAll<PlayerInfo>();
                playerInfo = InsertDefaultUserInfo();
            }
            return playerInfo;
        }
        #endregion

        #region FriendData
        public List<FriendData> GetFriendDatas()
        {
            return handle.SelectListT<FriendData>(string.Empty);
        }

        public FriendData GetFriendDataByIndex(int InIndex)
        {
            return handle.SelectTByIndex<FriendData>(InIndex);
        }
        public FriendData GetFriendDataByFbId(string fbid)
        {
            return handle.SelectTByKeyValue<FriendData, FriendDataEnum>(FriendDataEnum.fb_id, SQLite3Operator.Equal, fbid);
        }

        public FriendData GetFriendDataByGsId(string gsid)
        {
            return handle.SelectTByKeyValue<FriendData, FriendDataEnum>(FriendDataEnum.gs_id, SQLite3Operator.Equal, gsid);
        }

        public FriendAll GetFriendAllByIndex(int InIndex)
        {
            return handle.SelectTByIndex<FriendAll>(InIndex);
        }

        public FriendAll GetFriendAllByfbId(string fbid)
        {
            return handle.SelectTByKeyValue<FriendAll, FriendAllEnum>(FriendAllEnum.fb_id, SQLite3Operator.Equal, fbid);
        }

        public List<FriendAll> GetFriendAll()
        {
            return handle.SelectListT<FriendAll>(string.Empty);
        }

        public List<LeaderBoard> GetLeaderBoard()
        {
            return handle.SelectListT<LeaderBoard>(string.Empty);
        }
        #endregion

        #region PlayerInfo
        /// <summary>
        /// When update is true, player_update is stamped with the current timestamp before the
        /// write; with false the stored stamp is kept.
        /// </summary>
        public void UpdatePlayerInfo(PlayerInfo playerInfo, bool update)
        {
            if (update)
            {
                playerInfo.player_update = PlayerInfoUtil.GetTimeStamp();
            }
            Update(playerInfo);
        }
        #endregion

        #region Festival
        /// <summary>
        /// is final boss fight all festival reward
        /// </summary>
        /// <returns></returns>
        public bool HaveFinalGift()
        {
            // Reads the ITEM_SANTA item through GetItemData, which inserts a zero row when absent,
            // so this check can write to the database.
            bool result = false;

            ItemData itemData = GetItemData(Constants.ITEM_SANTA);

            if (itemData != null && itemData.Count > 0)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// create tasks by event data for events whose tools are not collected yet
        /// </summary>
        public void ResetAllTools()
        {
            // Records the activation time, then for each event whose tool count is still below
            // NeedToolNum replaces the planet's Festival row with a freshly drawn one; events
            // already fully supplied keep their row.
            List<ChristmasEvent> christmasEvents = StaticData.GetInstance().GetChristmasEvent();
            LocalDynamicData.GetInstance().FestActiveTime = TimeUtil.GetTimeStamp() + string.Empty;

            for (int i = 0; i < christmasEvents.Count; i++)
            {
                Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(christmasEvents[i].Planet);

                //根据id来判断，两个配置表中的id需要对应
                int count = DynamicData.GetInstance().GetItemData(christmasEvents[i].ToolID).Count;

                if (count < christmasEvents[i].NeedToolNum)
                {
                    if (festival != null)
                    {
                        // The new festival takes the same planet ID as the old one, so the old row
                        // is removed before the insert.
                        Delete(festival);
                    }

                    festival = DynamicData.GetInstance().CreateFestival(christmasEvents[i]);
                    Insert(festival);
                }
            }
        }

        /// <summary>
        /// chick whether can be enter final boss fight
        /// </summary>
        /// <returns></returns>
        public bool GainFestivalGifts()
        {
			// True only when at least one festival exists and every Festival row has IsFinish
			// equal to 1, judged by comparing the two counts.
			bool result = false;
			List<Festival> list = handle.SelectListT<Festival, FestivalEnum>(FestivalEnum.IsFinish,SQLite3Operator.Equal,new int[]{1});
			if(list != null && list.Count > 0 && list.Count == GetFestivals().Count)
			{
				result = true;
			}
			return result;
        }

        /// <summary>
        /// finish task can get reward
        /// </summary>
        /// <returns></returns>
        public bool FinishAllTask()
        {
            // Starts true and turns false at the first event with no Festival row or too few
            // tools; an empty event list therefore yields true, a null list false.
            bool result = true;

            List<ChristmasEvent> christmasEvents = StaticData.GetInstance().GetChristmasEvent();   //活动内容配置表中的数据

            if (christmasEvents == null)
            {
                return false;
            }

            //宝箱任务完成进度检测
            for (int i = 0; i < christmasEvents.Count; i++)
            {
                Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(christmasEvents[i].Planet);   //从活动数据表中根据星球名找到当前星球的活动内容

                //宝箱任务不存在
                if (festival == null)
                {
                    result = false;

                    break;
                }
                
                //根据id来判断，两个配置表中的id需要对应，工具id
                int count = DynamicData.GetInstance().GetItemData(christmasEvents[i].ToolID).Count;   //根据配置表中的工具id，到工具数据表中查找当前工具数量

                //工具数量不足，任务未完成
                if (count < christmasEvents[i].NeedToolNum)
                {
                    result = false;

                    break;
                }
            }
            
            return result;
        }

        public List<Festival> GetFestivals()
        {
            return handle.SelectListT<Festival>(string.Empty);
        }

        /// <summary>
        /// Festival rows are keyed by the planet value itself, as stored in ChristmasEvent.Planet.
        /// </summary>
        public Festival GetFestivalByPlanet(int planet)
        {
            return handle.SelectTByKeyValue<Festival, FestivalEnum>(FestivalEnum.ID, SQLite3Operator.Equal, planet);
        }

        /// <summary>
        /// Builds an unsaved Festival for the event's planet with ResetToolNum randomly chosen
        /// levels and as many "0" state entries; ResetToolNum 3 gives "0|0|0".
        /// </summary>
        public Festival CreateFestival(ChristmasEvent christmasEvent)
        {
            // The index is Planet / 10000 % 1000 - 1: Planet 10030000 gives 1003, then 3, then
            // index 2; a zero Planet maps to index 0.
            List<Level> allPlanetLevels = StaticData.GetInstance().GetLevelsByPlanetIndex(christmasEvent.Planet != 0 ? christmasEvent.Planet / 10000 % 1000 - 1 : 0);

            StringBuilder sbState = new StringBuilder();

            for (int i = 0; i < christmasEvent.ResetToolNum; i++)
            {
                sbState.Append("0");

                if (i < christmasEvent.ResetToolNum - 1)
                {
                    sbState.Append("|");
                }
            }
            return new Festival(christmasEvent.Planet, StaticData.GetInstance().GetRandomEventLevels(christmasEvent.Planet, allPlanetLevels, christmasEvent.ResetToolNum), sbState.ToString(), 0);
        }

        /// <summary>
        /// Drops the last four digits to get the planet key, e.g. level 10030012 gives 12 and
        /// planet 10030000, then returns true only if that level is listed with state "0".
        /// </summary>
        public bool ContainsFestival(int level)
        {
            bool result = false;

            int index = level % 10000;

            Festival festival = GetFestivalByPlanet(level - index);

            if (festival != null)
            {
                string[] levels = festival.Levels.Split('|');
                string[] states = festival.State.Split('|');

                for (int i = 0; i < levels.Length; i++)
                {
                    if (levels[i].Equals(level + string.Empty) && states[i].Equals("0"))
                    {
                        result = true;

                        break;
                    }
                }
            }

            return result;
        }

        public void ProcessFestival(bool inIsSucceed)
        {
            // When the reset flag is set, a success grants one tool for the current planet, the
            // flag is cleared, and festival states are left untouched.
            if (Constants.is_reset_in_main)
            {
                //escape then unavailable
                if (inIsSucceed)
                {
                    ChristmasEvent festivalSuc = StaticData.GetInstance().GetChristmasEventByPlanet(LocalDynamicData.GetInstance().GetCurrentPlanet());

                    string[] itemID = { festivalSuc.ToolID + string.Empty };
                    string[] itemCount = { "1" };
                    ClaimUtil.ClaimRewards(itemID, itemCount, "HolidayTool");
                }

                Constants.is_reset_in_main = false;

                return;
            }

            //通关某星球任务内的具体某关卡时过某关时，活动内容状态发生改变的记录
            Festival festival = GetFestivalByPlanet(LocalDynamicData.GetInstance().GetCurrentPlanet());

            int level = LocalDynamicData.GetInstance().CurrentLevel;

            // The Contains test is a substring prefilter; the loop below matches the level
            // exactly.
            if (festival != null && festival.Levels.Contains(string.Empty + level))
            {
                ChristmasEvent christmasEvent = StaticData.GetInstance().GetChristmasEventByPlanet(festival.ID);

                string[] levels = festival.Levels.Split('|');
                string[] states = festival.State.Split('|');
                StringBuilder sb = new StringBuilder();
                int stateCount = 0;

                bool isContainLevel = false;

                // Rebuilds the State string entry by entry: the matching open level becomes "1" on
                // success and "-1" on failure, and other entries are copied.
                for (int i = 0; i < levels.Length; i++)
                {
                    if (levels[i].Equals(string.Empty + level) && states[i].Equals("0"))
                    {

                        isContainLevel = true;

                        if (inIsSucceed)
                        {
                            states[i] = "1";

                            string[] itemID = { christmasEvent.ToolID + string.Empty };   //解锁时所需工具（金色元件）
                            string[] itemCount = { "1" };
                            ClaimUtil.ClaimRewards(itemID, itemCount, "HolidayTool");   //获取该该宝箱对应活动内容要求的一个金色元件
                            
                            ItemData itemData = GetItemData(christmasEvent.ToolID);

                            // Once the granted tool brings the count to NeedToolNum, every entry
                            // is set to "-1", saved, and the method returns without the completion
                            // popup.
                            if (itemData.Count >= christmasEvent.NeedToolNum)
                            {
                                sb = new StringBuilder();

                                for (int j = 0; j < states.Length; j++)
                                {
                                    sb.Append("-1");

                                    if (j < states.Length - 1)
                                    {
                                        sb.Append("|");
                                    }
                                }
                                festival.State = sb.ToString();

                                UpdateFestival(festival);

                                return;
                            }
                        }
                        else
                        {
                            states[i] = "-1";
                        }
                    }

                    sb.Append(states[i]);

                    // stateCount counts entries no longer "0"; with states "1|0|-1" and a success
                    // on the middle level it reaches 3.
                    if (!states[i].Equals("0"))
                    {
                        stateCount += 1;
                    }

                    if (i < levels.Length - 1)
                    {
                        sb.Append("|");
                    }
                }

                festival.State = sb.ToString();

                UpdateFestival(festival);

                // The popup shows only when this call touched a listed open level and no entry is
                // left at "0".
                if (isContainLevel && stateCount == states.Length)   //通关活动任务内全部关卡 提示完成 【soporting christmas】
                {
                    MainFrontController.Instance.PopBroadSide(christmasEvent, festival);
                }
            }
        }

        /// <summary>
        /// Reports to the SDK before the local write; ResetFestival uses Update instead and skips
        /// this report.
        /// </summary>
        public void UpdateFestival(Festival InFestival)
        {
            SdkController.Instance.ReportFestival(InFestival);
            handle.UpdateT(InFestival);
        }

        /// <summary>
        /// Closes each existing festival by writing ResetToolNum entries of "-1"; planets with no
        /// Festival row are skipped, and Levels is left as is.
        /// </summary>
        public void CleartAllTools()   //restart festival 【the lucky restart】
        {
            List<ChristmasEvent> christmasEvents = StaticData.GetInstance().GetChristmasEvent();

            for (int i = 0; i < christmasEvents.Count; i++)
            {
                Festival festival = GetFestivalByPlanet(christmasEvents[i].Planet);

                if (festival == null)
                {
                    continue;
                }

                StringBuilder sbState = new StringBuilder();

                for (int j = 0; j < christmasEvents[i].ResetToolNum; j++)
                {
                    sbState.Append("-1");

                    if (j < christmasEvents[i].ResetToolNum - 1)
                    {
                        sbState.Append("|");
                    }
                }

                festival.State = sbState.ToString();

                UpdateFestival(festival);
            }
        }

        /// <summary>
        /// Draws new levels and state but writes them onto the passed row, keeping its ID, through
        /// the plain Update.
        /// </summary>
        public void ResetFestival(ChristmasEvent inChristmasEvent, Festival inFestival)   //重置当前星球的活动数据状态为初始状态（本星球关卡随机抽去部分关卡，为本星球活动任务） 【center:festival reset】
        {
            Festival festival = CreateFestival(inChristmasEvent);
            inFestival.Levels = festival.Levels;
            inFestival.State = festival.State;

            Update(inFestival);
        }
        #endregion

        #region DailyLogin
        public List<DailyLogin> GetDailyLogins()
        {
            return handle.SelectListT<DailyLogin>(string.Empty);
        }
        #endregion

        #region Friend

        /// <summary>
        /// Passes the condition text to SelectListT as given, in the same form as the WHERE clause
        /// used in GetPropsCount.
        /// </summary>
        public List<FriendData> GetFriendDataByCondition(string conditon)
        {
            return handle.SelectListT<FriendData>(conditon);
        }
        #endregion

        #region MileStone
        /// <summary>
        /// True once the milestone row for this level has a LotteryTime above 0; no row means
        /// false.
        /// </summary>
        public bool EverPlayWheel(int level)
        {
            bool result = false;

            MileStoneData mileStoneData = handle.SelectTByKeyValue<MileStoneData, MileStoneDataEnum>(MileStoneDataEnum.UnlockLevel, SQLite3Operator.Equal, level);

            if (mileStoneData != null)
            {
                result = mileStoneData.LotteryTime > 0;
            }

            return result;
        }

        /// <summary>
        /// The first call for a level inserts a row with LotteryTime 1, and later calls add 1; the
        /// resulting row is reported through the SDK either way.
        /// </summary>
        public void UpdateMileStoneData(int level)
        {
            MileStoneData mileStoneData = handle.SelectTByKeyValue<MileStoneData, MileStoneDataEnum>(MileStoneDataEnum.UnlockLevel, SQLite3Operator.Equal, level);

            if (mileStoneData == null)
            {
                mileStoneData = new MileStoneData(level, level, 1);

                handle.InsertT(mileStoneData);
            }
            else
            {
                mileStoneData.LotteryTime += 1;

                handle.UpdateT(mileStoneData);
            }

            SdkController.Instance.MileStoneData(mileStoneData);
        }

        public List<MileStoneData> GetMileStoneDatas()
        {
            return handle.SelectListT<MileStoneData>(string.Empty);
        }
        #endregion

        #region Common Function
        /// <summary>
        /// Thin wrappers over the handle's generic operations; none of them refresh the cached
        /// lists held here.
        /// </summary>
        public void DeleteAll<T>() where T : Base
        {
            handle.DeleteAllT<T>();
        }

        public void InsertAll<T>(List<T> InT) where T : Base
        {
            handle.InsertAllT(InT);
        }

        public void Insert<T>(T InValue) where T : Base
        {
            handle.InsertT(InValue);
        }

        public void Update<T>(T InValue) where T : Base
        {
            handle.UpdateT<T>(InValue);
        }

        public void UpdateOrInsert<T>(T InT) where T : Base
        {
            handle.UpdateOrInsert(InT);
        }

        public void CloseDB()
        {
            handle.CloseDB();
        }
        #endregion

        #region LogCache
        public List<LogCache> GetLogCache()
        {
            return handle.SelectListT<LogCache>(string.Empty);
        }
        #endregion
        #region ScoreCache
        public List<ScoreCache> GetScoreCache()
        {
            return handle.SelectListT<ScoreCache>(string.Empty);
        }

        /// <summary>
        /// Reloads high scores and looks at the last list entry; if its stage is at or past the
        /// player's level, the player moves to the level after that stage.
        /// </summary>
        public void JudgeLevel(){
        	highScores = handle.SelectListT<Highscore>(string.Empty);
            if(highScores != null && highScores.Count > 0 && highScores[highScores.Count-1].stage_id >= Player.Instance.Level )
            {
                Player.Instance.Level = StaticData.GetInstance().GetNextLevel(highScores[highScores.Count-1].stage_id).ID;
            }
        }
        #endregion

        #region Debug
        /// <summary>
        /// Clears player, leaderboard, high score, mail and cache tables, then inserts a fresh
        /// default player; item, achievement, festival and milestone rows are kept.
        /// </summary>
        public void ResetDatabases()
        {
            DeleteAll<PlayerInfo>();
            DeleteAll<LeaderBoard>();
            DeleteAll<Highscore>();
            DeleteAll<Email>();
            DeleteAll<GlobalEmail>();
            DeleteAll<ScoreCache>();
            DeleteAll<LogCache>();

            InsertDefaultUserInfo();

            Debug.Log("reset complete");
        }
        #endregion

        /// <summary>
        /// Inserts a new default player row without removing existing ones, so callers clear the
        /// table first; it also resets several PlayerPrefs values.
        /// </summary>
        public PlayerInfo InsertDefaultUserInfo()
        {
            PlayerInfo playerInfo = new PlayerInfo(1, "Travel", Constants.ICONID_DEFAULT, 20500001, Constants.CARDBACK_DEFAULT, 0, CommonData.HEART_MAX, "0", CommonData.HEART_MAX,
                        "0", Constants.NEWER_GOLD, string.Empty, "0", 1, "0", string.Empty);

            handle.InsertT(playerInfo);

            PlayerPrefs.SetInt("EverBindFB", 0);
            PlayerPrefs.SetString("SALE_ACTIVE_TIME", "0");
            PlayerPrefs.SetInt("GIFT_DAYS", 0);
            PlayerPrefs.SetInt("BORDER_ID", Constants.BORDERID_DEFAULT);
            PlayerPrefs.SetInt("ADDGOLDUSER", 1);
            return playerInfo;
        }
    }
}
