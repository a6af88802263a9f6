using System.Linq;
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
            Assert.Equal(20, data.GetLevelsByPlanetId(0).Count);
            Item hint = data.GetItemById(20300003);
            Assert.NotNull(data.GetUnlockInfoById(hint.UnlockInfo));
            Assert.All(data.GetAchieveByType(1), a => Assert.Equal(1, a.Type));
            Assert.NotNull(data.GetGameStringsByIndex(0));

            string[] eventLevels = data.GetRandomEventLevels(10010000, data.GetLevelsByPlanetId(0), 3).Split('|');
            Assert.Equal(3, eventLevels.Distinct().Count());
            Assert.All(eventLevels, id => Assert.NotNull(data.GetLevelById(int.Parse(id))));

            var wheel = StaticData.Handle.SelectListT<Turntable>(string.Empty);
            wheel.ForEach(t => t.Weight = 0);
            wheel[wheel.Count - 1].Weight = 5;
            Assert.Equal(wheel.Count - 1, data.RandomWheelItem(wheel));
        }
    }
}
