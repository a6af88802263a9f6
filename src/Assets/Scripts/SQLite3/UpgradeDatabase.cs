/*
 * Brings an existing SQLite database up to the current layout when it is opened. OnDatabaseOpen
 * runs one upgrade step per table in a fixed order. Each step checks first and creates a missing
 * table or adds a missing column. The exception is the FriendData step, which always issues its
 * ALTER. Every statement goes through ExcuteSql, which logs and swallows exceptions, so a failing
 * step does not stop the steps after it. Only the DailyLogin step also seeds rows, from a JSON
 * list embedded in the code.
 */
using System;
using Framework.SQLite3;
using UnityEngine;
using System.Collections.Generic;
using Framework.DataStruct;
using Assets.Scripts.Data.BeanMap;

namespace Assets.Scripts.SQLite3
{
    public class UpgradeDatabase
    {
        /// <summary>
        /// Called with an already opened handle. Each step handles its own table, so the order here
        /// matters only for which log lines appear first.
        /// </summary>
        public void OnDatabaseOpen(SQLite3Handle handle)
        {
            UpgradeDailyLogin(handle);
            UpgradeLogCache(handle);
            UpgradeScoreCache(handle);
            UpgradeFriendData(handle);
            UpgradeFestival(handle);
            UpgradeItemData(handle);
            UpgradeMileStoneData(handle);
        }

        private void UpgradeDailyLogin(SQLite3Handle handle)
        {
            // A non-null list is taken to mean the table already exists; in that case nothing is
            // created or seeded.
            List<DailyLogin> localUpgrade = handle.SelectListT<DailyLogin>(string.Empty);
            if (localUpgrade != null) { return; }
            ExcuteSql(handle, "create table DailyLogin(ID integer PRIMARY KEY NOT NULL,ItemID,ItemName,ItemNum);");

            string json = "{\"target\":[{\"id\":1,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":20},{\"id\":2,\"ItemID\":20300002,\"ItemName\":\"Rabbit Joker\",\"ItemNum\":1},{\"id\":3,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":20},{\"id\":4,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":40},{\"id\":5,\"ItemID\":20300001,\"ItemName\":\"Laser Gun\",\"ItemNum\":1},{\"id\":6,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":20},{\"id\":7,\"ItemID\":20500009,\"ItemName\":\"Moon Card Back\",\"ItemNum\":1}]}";
            // JsonUtility cannot parse a bare array, so the rows sit under the "target" key of a
            // wrapper object, and the Serialization wrapper turns that into a list.
            List<DailyLoginMap> maps = JsonUtility.FromJson<Serialization<DailyLoginMap>>(json).ToList();
            // If the CREATE above failed, its error was only logged, and the insert still runs
            // here.
            handle.InsertAllT(maps.ConvertAll(x => new DailyLogin(x)));

            Debug.Log("UpgradeDailyLogin");
        }

        private void UpgradeLogCache(SQLite3Handle handle)
        {
            List<LogCache> upgrades = handle.SelectListT<LogCache>(string.Empty);
            if (upgrades != null) { return; }
            ExcuteSql(handle, "create table LogCache(ID integer PRIMARY KEY NOT NULL,JsonData,UpdateTime,Action);");
            Debug.Log("UpgradeLogCache");
        }

        private void UpgradeScoreCache(SQLite3Handle handle)
        {
            List<ScoreCache> upgrades = handle.SelectListT<ScoreCache>(string.Empty);
            if (upgrades != null) { return; }
            ExcuteSql(handle, "create table ScoreCache(ID integer PRIMARY KEY NOT NULL,Level,Score);");
            Debug.Log("UpgradeScoreCache");
        }

        private void UpgradeFriendData(SQLite3Handle handle)
        {
            // There is no existence check here, so on a database that already has the column, the
            // error from this ALTER is only logged by ExcuteSql.
            ExcuteSql(handle, "alter table FriendData add column borderId;");
            Debug.Log("UpgradeFriendData");
        }

        private void UpgradeItemData(SQLite3Handle handle)
        {
            // Unlike the list-based checks above, this asks the handle directly whether the column
            // exists, so the ALTER runs at most once per database.
            if (!handle.FieldExists("ItemData", "isTemp"))
            {
                ExcuteSql(handle, "alter table ItemData add column isTemp;");
                Debug.Log("UpgradeItemData");
            }
        }

        private void UpgradeFestival(SQLite3Handle handle)
        {
            if (!handle.TableExists<Festival>())
            {
                ExcuteSql(handle, "create table Festival(ID integer PRIMARY KEY NOT NULL,Levels,State,IsFinish);");
                Debug.Log("UpgradeFestival");
            }
        }

        private void UpgradeMileStoneData(SQLite3Handle handle)
        {
            if (!handle.TableExists<MileStoneData>())
            {
                ExcuteSql(handle, "create table MileStoneData(ID integer PRIMARY KEY NOT NULL,UnlockLevel,LotteryTime);");
                Debug.Log("UpgradeMileStoneData");
            }
        }

        /// <summary>
        /// Runs one SQL statement and logs any exception's message instead of rethrowing, which
        /// keeps OnDatabaseOpen running through every remaining step.
        /// </summary>
        private void ExcuteSql(SQLite3Handle handle, string sql)
        {
            try
            {
                handle.Exec(sql);
            }
            catch(Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
}
