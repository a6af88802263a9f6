/*
 * Checks the persistent side of the game through real starts driven by the Play host. A fresh
 * start must land in the tutorial with starter values, and a restart must read back what was
 * saved. Repeated starts move the login streak kept in PlayerPrefs. Other tests query StaticData's
 * shipped tables directly, some after rewriting Level or Turntable rows in place, and check that
 * rows read from the save compare equal to rows built by hand.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Both databases and Player: the start on a fresh folder, saving and restarting, config lookups.</summary>
    public class DataTests : Play
    {
        void EnterGame()
        {
            // Polls for the Init screen's touch icon at 30 frames a second for at most 600 frames,
            // about 20 seconds. The tap is sent even if the icon never showed, so a slow start
            // fails on the scene asserts that follow.
            for (int i = 0; i < 30 * 20 && !At("Init/touchIcon"); i++) Wait(1f / 30);
            Do("tap");
            Wait(1);
        }

        [Fact]
        public void FirstStartGrantsStarterGoldOnceAndEntersTheTutorialThenLobby()
        {
            EnterGame();
            Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
            Assert.Equal(25000, Player.Instance.Gold);
            Assert.Equal(7, DynamicData.GetInstance().GetDailyLogins().Count);
            // No level saved yet: the first planet.
            Assert.Equal(0, LocalDynamicData.GetInstance().GetCurrentPlanetIndex());

            // Gold is changed after the first start so the restart proves it comes back from the
            // save; a second grant would reset it to 25000.
            Player.Instance.Gold = 900;
            Restart();
            EnterGame();
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Equal(900, Player.Instance.Gold);
        }

        [Fact]
        public void ConfigLookupsAnswerFromTheShippedData()
        {
            StaticData data = StaticData.GetInstance();
            Assert.Equal(10010002, data.GetNextLevel(10010001).ID);
            Assert.Equal(10010020, data.GetNextLevel(10010020).ID);
            Assert.Equal(20, data.GetLevelsByPlanetIndex(0).Count);
            Item hint = data.GetItemById(20300003);
            Assert.NotNull(data.GetUnlockInfoById(hint.UnlockInfo));
            Assert.All(data.GetAchieveByType(1), a => Assert.Equal(1, a.Type));
            Assert.NotNull(data.GetGameStringsByIndex(0));

            // The draw comes back as a '|'-joined string of level IDs; three distinct parts that
            // each resolve to a level show that no level is drawn twice.
            string[] eventLevels = data.GetRandomEventLevels(10010000, data.GetLevelsByPlanetIndex(0), 3).Split('|');
            Assert.Equal(3, eventLevels.Distinct().Count());
            Assert.All(eventLevels, id => Assert.NotNull(data.GetLevelById(int.Parse(id))));

            // An empty condition selects every Turntable row. With every weight zeroed but the
            // last at 5, the weighted draw can only land on wheel.Count - 1.
            var wheel = StaticData.Handle.SelectListT<Turntable>(string.Empty);
            wheel.ForEach(t => t.Weight = 0);
            wheel[wheel.Count - 1].Weight = 5;
            Assert.Equal(wheel.Count - 1, data.RandomWheelItem(wheel));
        }

        [Fact]
        public void AFestivalDrawsNoMoreEventLevelsThanThereAreLevelsThatWeigh()
        {
            ChristmasEvent earth = StaticData.GetInstance().GetChristmasEventByPlanet(10010000);
            // Rewrites the Level table in place. Once only 10010004 keeps a weight, the festival
            // lists that ID alone; with no weight left its list is empty.
            StaticData.Handle.Exec("update Level set ToolsForEventWeight = 0 where ID <> 10010004");
            Assert.Equal("10010004", DynamicData.GetInstance().CreateFestival(earth).Levels);
            StaticData.Handle.Exec("update Level set ToolsForEventWeight = 0");
            Assert.Equal(string.Empty, DynamicData.GetInstance().CreateFestival(earth).Levels);
        }

        [Fact]
        public void ASecondStartOnTheSameDayKeepsTheLoginStreak()
        {
            EnterGame();
            // UnqueLogin holds a timestamp in seconds, so taking off 86400 dates the last login
            // one day back.
            Assert.Equal(1, PlayerPrefs.GetInt("ConsistentLogin"));
            // The next day's start raises the streak; a second start that day keeps it.
            PlayerPrefs.SetString("UnqueLogin", (long.Parse(PlayerPrefs.GetString("UnqueLogin")) - 86400).ToString());
            Restart();
            EnterGame();
            Assert.Equal(2, PlayerPrefs.GetInt("ConsistentLogin"));
            Restart();
            EnterGame();
            Assert.Equal(2, PlayerPrefs.GetInt("ConsistentLogin"));
            PlayerPrefs.SetString("UnqueLogin", (long.Parse(PlayerPrefs.GetString("UnqueLogin")) - 86400).ToString());
            Restart();
            EnterGame();
            Assert.Equal(3, PlayerPrefs.GetInt("ConsistentLogin"));
            // A third day in a row gives a streak of 3 and sets the ConsistentLogin3 flag to 1.
            Assert.Equal(1, PlayerPrefs.GetInt("ConsistentLogin3"));
        }

        [Fact]
        public void RowsReadFromTheSaveOrBuiltFromSavedRecordsHashLikeEqualRowsBuiltFieldByField()
        {
            EnterGame();
            DailyLogin day = DynamicData.GetInstance().GetDailyLogins()[2];
            // HashSet.Contains compares hash codes before Equals, so each Contains below proves
            // both agree between a row read from the save and a row built by hand.
            var days = new HashSet<DailyLogin> { new DailyLogin(day.ID, day.ItemID, day.ItemName, day.ItemNum) };
            Assert.Contains(day, days);
            Assert.Contains(new DailyLogin(new DailyLoginMap { id = day.ID }), days);

            AchievementData achievement = DynamicData.GetInstance().GetAchievementData()[3];
            var achievements = new HashSet<AchievementData> { new AchievementData(achievement.ID, achievement.achiId, 0, 0) };
            Assert.Contains(achievement, achievements);
            // An AchievementData built from an empty UserAchievement and the key "a_" plus the ID
            // also matches.
            Assert.Contains(new AchievementData(new Assets.Scripts.Bean.UserAchievement(), "a_" + achievement.ID), achievements);

            Festival festival = DynamicData.GetInstance().CreateFestival(StaticData.GetInstance().GetChristmasEventByPlanet(10010000));
            // The festival is saved and then read back by planet. A Festival built from a
            // UserFestival with only the planet ID set matches it as well.
            DynamicData.GetInstance().Insert(festival);
            var festivals = new HashSet<Festival> { DynamicData.GetInstance().GetFestivalByPlanet(10010000) };
            Assert.Contains(festival, festivals);
            Assert.Contains(new Festival(new Assets.Scripts.Bean.UserFestival { ID = 10010000 }), festivals);
        }
    }
}
