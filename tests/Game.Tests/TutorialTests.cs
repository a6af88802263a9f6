/*
 * Plays the guided first level through clicks and waits, then checks the guide text, the pile top,
 * the stock counter and deal state read with F by name. Each test begins with Enter, which fixes
 * the seed of Unity's Random before the tap that deals. Play clicks an upper card by index and
 * Draw clicks the stock card at subCardInfosHead, so the card values below follow the layout in
 * the class summary.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The first start's guided level (Tutorial scene, CardHandleTutorial), dealt from LevelData/Tutorial:
    /// upper cards 0..9 (5..9 face up: 7 8 9 10 11; 3, 4: 13, 12 under them; 0..2: 6 5 4 under those),
    /// stock 10..20 with one joker, main pile 21 (a 6).
    /// </summary>
    public class TutorialTests : Play
    {
        const string Cards = "Canvas/Card/CardsRoot(Clone)/";
        const string UI = "Canvas/UIAboveTheCard/";

        static List<CardNodeTutorial> Nodes { get { return F<List<CardNodeTutorial>>("allNodes"); } }
        /// <summary>
        /// The top is the node whose index sits on top of mainCardStack; Top.Index is that index,
        /// usable again in Nodes.
        /// </summary>
        static CardNodeTutorial Top { get { return Nodes[F<Stack<int>>("mainCardStack").Peek()]; } }
        static string Guide { get { return Text(UI + "TopCenter/Text"); } }
        static string Stock { get { return Text(UI + "BottomCenter/Cards/UsableCardNum/Text"); } }
        static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>Splash, Init, tap: a first start goes to the tutorial, which deals.</summary>
        static void Enter()
        {
            // Seven seconds let Splash pass and Init fill its bar before the tap.
            Wait(7);
            Random.InitState(3);
            Do("tap");
            Wait(4);
            Assert.Equal("Tutorial", Scene);
        }

        static void Play(int index, float wait = 1)
        {
            Do("click " + Cards + "Upper/" + index);
            Wait(wait);
        }

        static void Draw()
        {
            // The card clicked is the one at subCardInfosHead; the first draw takes Sub/20, which
            // the undo test expects back.
            Do("click " + Cards + "Sub/" + F<int>("subCardInfosHead"));
            Wait(0.5f);
        }

        /// <summary>
        /// Keeps drawing until subCardInfosHead drops below subCardInfosTail, and the counter then
        /// reads 0.
        /// </summary>
        static void EmptyTheStock()
        {
            while (F<int>("subCardInfosHead") >= F<int>("subCardInfosTail")) Draw();
        }

        [Fact]
        public void TheTutorialDealsItsLayoutGuidesThePlayAndAWinLandsInLobby()
        {
            Enter();
            // The flag is set on entering, before any play, which is why the skip test's next
            // start lands in Lobby.
            Assert.Equal(1, PlayerPrefs.GetInt("IsPlayedTutorial"));
            Assert.Equal("Tap any card one higher or one lower", Guide);
            Assert.Equal(6, Top.Card);
            Assert.Equal("10", Stock);
            Assert.Equal(10, At(Cards + "Upper").transform.childCount);
            // the deal's layers (CardInfo.Level, kept by the layout's clone) pause it between them
            Assert.Equal(new[] { 0, 0, 0, 1, 1, 2, 2, 2, 2, 2 }, F<List<CardInfo>>("allCardInfos").Take(10).Select(i => i.Level));

            // Card 5 is the 7, one above the 6 on the pile; 6, 7, 8, 9 then lay 8 9 10 11, and 4
            // lays the 12.
            Play(5);
            Assert.Equal("Awesome! Keep on please", Guide);
            foreach (int i in new[] { 6, 7, 8, 9, 4 }) Play(i);
            Play(3);   // the 13 turns up the 6 5 4, none of which fits a 13
            Assert.Equal("If it don't have playable cards, click your stock pile to open one new card", Guide);
            // Card 0 is face up, but nothing turned up fits the 13, so the guide points at the
            // stock.
            Assert.True(Nodes[0].Info.IsShow);

            // The draw puts a 3 on the pile and the counter drops from 10 to 9.
            Draw();
            Assert.Equal(3, Top.Card);
            Assert.Equal("9", Stock);
            // The 4 goes on the 3, then cards 1 and 0 lay 5 and 6; with all ten upper cards gone
            // the level is won.
            Play(2);
            Assert.Equal("Well done! Please complete this level to open you fantastic journey!", Guide);
            Play(1);
            // The last play waits two seconds to cover the move to Lobby.
            Play(0, 2);
            Assert.Equal("Lobby", Scene);
        }

        [Fact]
        public void SkipGoesToLobbyWhereTheFirstDailyWindowOpensAndTheNextStartSkipsTheTutorial()
        {
            Enter();
            Assert.Null(At("CommonFront"));
            Do("click " + UI + "TopRight/SkipBtn");
            Wait(1);
            Assert.Equal("Lobby", Scene);
            Assert.Equal("DAY 1", Text("EmailBox/animator/root/DailyGift/Panel/Day1/Text"));

            // The next start goes from Init's tap straight to Lobby.
            Restart();
            Wait(7);
            Do("tap");
            Wait(3);
            Assert.Equal("Lobby", Scene);
        }

        [Fact]
        public void AWrongCardStaysAndAStreakCountsEveryPlayInARow()
        {
            Enter();
            Play(6);   // an 8 on the 6
            Assert.NotNull(At(Cards + "Upper/6"));
            // The 8 stays on the table, and with nothing played the undo button has not appeared.
            Assert.Null(At(UI + "BottomCenter/Back"));

            // 7 8 9 10 in a row; the achievement entry at index 5 counts the four.
            foreach (int i in new[] { 5, 6, 7, 8 }) Play(i);
            Assert.Equal(4, DynamicData.GetInstance().GetAchievementDataByIndex(5).Count);
        }

        [Fact]
        public void TheFreeUndoTakesBackAPlayCoveringAgainWhatItTurnedUpAndADraw()
        {
            Enter();
            foreach (int i in new[] { 5, 6, 7 }) Play(i);
            // With cards 5, 6, 7 played, card 3, the 13, is face up; the first undo costs FREE.
            Assert.True(Nodes[3].Info.IsShow);
            Assert.Equal("FREE", Text(UI + "BottomCenter/Back/Coast/Text"));

            // Undo returns the 9 to Upper/7, leaves the 8 on top and turns the 13 down again under
            // card 7.
            Do("click " + UI + "BottomCenter/Back");
            Wait(1);
            Assert.Equal(8, Top.Card);
            Assert.NotNull(At(Cards + "Upper/7"));
            Assert.False(Nodes[3].Info.IsShow);
            Assert.Contains(7, Nodes[3].Info.UpperNodes);

            // A draw is undone too: the counter goes 10, 9, 10 and Sub/20 is back in the stock.
            Draw();
            Assert.Equal("9", Stock);
            Do("click " + UI + "BottomCenter/Back");
            Wait(1);
            Assert.Equal(8, Top.Card);
            Assert.Equal("10", Stock);
            Assert.NotNull(At(Cards + "Sub/20"));
        }

        [Fact]
        public void AJokerOnThePileTakesAnyCardAndGoesWhenCovered()
        {
            Enter();
            while (Top.Info.Type != CardType.AlmightyCard) Draw();
            int joker = Top.Index;
            // Entry 13 is read before the joker is used, to check it rises by one.
            int used = DynamicData.GetInstance().GetAchievementDataByIndex(13).Count;

            Play(9);   // an 11, whatever the card under the joker
            Assert.Equal(11, Top.Card);
            Assert.True(Nodes[joker] == null);   // the joker left the pile when the 11 covered it
            Assert.Equal(used + 1, DynamicData.GetInstance().GetAchievementDataByIndex(13).Count);
        }

        [Fact]
        public void TheStockBombBurnsTheBottomThreeStockCardsWhenItsTimerRunsOut()
        {
            Enter();
            // Counts normal cards among stock 10, 11, 12; the counter drops only by these, so with
            // three normals it reads 7.
            int normals = Enumerable.Range(10, 3).Count(i => Nodes[i].Info.Type == CardType.Normal);
            // The bomb's timer is already running on the deal.
            Assert.True(At(Cards + "Bomb/Bomb(Clone)/Timer").GetComponent<Image>().fillAmount < 1);

            // Fourteen seconds let the timer run out: 10 and 12 go, 13 stays, and the bomb is
            // removed.
            Wait(14);
            Assert.Null(At(Cards + "Sub/10"));
            Assert.Null(At(Cards + "Sub/12"));
            Assert.NotNull(At(Cards + "Sub/13"));
            Assert.Equal((10 - normals).ToString(), Stock);
            Assert.Null(At(Cards + "Bomb/Bomb(Clone)"));
        }

        [Fact]
        public void AnEmptyStockOffersMoreCardsForGoldAndEndGameGoesToLobby()
        {
            Enter();
            EmptyTheStock();
            Assert.Equal("0", Stock);
            Assert.Equal("100", Text(UI + "BottomLeft/MoreCards/Coast/Text"));
            Assert.Null(At(Cards + "Bomb/Bomb(Clone)"));
            int gold = Player.Instance.Gold;

            Do("click " + UI + "BottomLeft/MoreCards");
            Wait(2);
            // The purchase takes 100 gold and adds five cards, 22 to 26; End Game stays hidden
            // while they last.
            Assert.Equal(gold - 100, Player.Instance.Gold);
            Assert.Equal("5", Stock);
            Assert.Null(At(UI + "BottomLeft/EndGame"));
            // Bought cards are drawn from Sub/26 down.
            Do("click " + Cards + "Sub/26");
            Wait(1);
            Assert.Equal(26, Top.Index);
            Assert.Equal("4", Stock);

            EmptyBoughtCards();
            // Once the five are used the next refill costs 150 and End Game leads to Lobby.
            Assert.Equal("150", Text(UI + "BottomLeft/MoreCards/Coast/Text"));
            Do("click " + UI + "BottomLeft/EndGame");
            Wait(1);
            Assert.Equal("Lobby", Scene);
        }

        static void EmptyBoughtCards()
        {
            // Draws 25 down to 22, the four bought cards left after 26.
            for (int i = 25; i >= 22; i--)
            {
                Do("click " + Cards + "Sub/" + i);
                Wait(0.5f);
            }
        }
    }
}
