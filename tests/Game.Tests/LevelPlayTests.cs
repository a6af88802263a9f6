/*
 * Plays planet-1 levels in the Main scene by tapping cards and UI buttons. It then reads
 * CardHandle's private state by field name through F to check the layout, pile, stock, score,
 * gold, props and saved results. Deal starts each test: it loads the Lobby, runs any lobby setup
 * and seeds Random with 7 so the deal repeats. It then sets the level, enters the game and
 * registers a game-over handler that appends to results. Some tests first edit a Level row or the
 * DynamicCardConfig asset so the deal reads the change. Each tap waits for animations to settle.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>A level of planet 1 played in the Main scene, reached from the Lobby as the level-start window's Play does.</summary>
    public class LevelPlayTests : Play
    {
        const string UI = "Canvas/UIAboveTheCard/";
        /// <summary>
        /// One entry per game over: the win flag, score and gold in that order. Assert.Single on it
        /// shows the end was reported once.
        /// </summary>
        readonly List<object[]> results = new List<object[]>();

        static CardHandle H { get { return CardHandle.Instance; } }

        /// <summary>
        /// Nodes is indexed by card index and Pile holds those indices, so Top is the node whose
        /// index sits on top of the main pile.
        /// </summary>
        static List<CardNode> Nodes { get { return F<List<CardNode>>("allNodes"); } }
        static Stack<int> Pile { get { return F<Stack<int>>("mainCardStack"); } }
        static CardNode Top { get { return Nodes[Pile.Peek()]; } }
        /// <summary>
        /// The stock is a chain of nodes linked by NextIndex, starting at subCardInfosHead.
        /// StockHead is the card the next stock tap turns.
        /// </summary>
        static CardNode StockHead { get { return Nodes[F<int>("subCardInfosHead")]; } }
        /// <summary>
        /// Front cards are the keys of frontUpperCardDict; only those that CanBeEliminated count as
        /// playable.
        /// </summary>
        static List<CardNode> Playable { get { return F<Dictionary<int, int>>("frontUpperCardDict").Keys.Select(i => Nodes[i]).Where(n => n.CanBeEliminated()).ToList(); } }
        /// <summary>
        /// Any playable card matches an almighty top. Otherwise this is the first playable card
        /// whose number matches the top's, or null when none does.
        /// </summary>
        static CardNode Match { get { return Playable.FirstOrDefault(n => Top.Info.Type == CardType.AlmightyCard || CardUtility.IsMatch(n.Card, Top.Card)); } }
        static int Gold { get { return Player.Instance.Gold; } }
        /// <summary>
        /// Sets the saved count of a prop item directly; Owned reads the count back to check that a
        /// use took one.
        /// </summary>
        static void Own(int id, int count) { DynamicData.GetInstance().UpdateItemData(id, count, false); }
        static int Owned(int id) { return DynamicData.GetInstance().GetItemData(id).Count; }

        /// <summary>
        /// inLobby runs after the Lobby has loaded and before Random is seeded, so lobby setup
        /// cannot shift the seeded deal. CurrentLevel is set before EnterGame deals it.
        /// </summary>
        void Deal(int level, System.Action inLobby = null)
        {
            Wait(1);
            SceneManager.LoadScene("Lobby");
            Wait(2);
            if (inLobby != null) inLobby();
            Random.InitState(7);
            LocalDynamicData.GetInstance().CurrentLevel = level;
            MainFrontController.Instance.EnterGame();
            Wait(5);
            CardHandle.GameOverCallback += (win, score, gold) => results.Add(new object[] { win, score, gold });
        }

        static void Click(CardNode node)
        {
            EventSystem.Click(node.gameObject);
            // The 0.6 s wait lets the card's move finish before the next read.
            Wait(0.6f);
        }

        static void Click(string path)
        {
            Do("click " + UI + path);
            Wait(0.6f);
        }

        static void Draw()
        {
            Click(StockHead);
        }

        static void DrawUntilAMatch()
        {
            // Capped at 40 draws, so it can end without a match and leave Match null.
            for (int i = 0; i < 40 && Match == null; i++) Draw();
        }

        static void PlayToTheEnd()
        {
            // Each step plays a match, else draws, else makes the top card almighty so a front
            // card can be played. The 100-step cap bounds a level that never clears.
            for (int i = 0; i < 100 && H.UpperCardCount > 0; i++)
            {
                if (Match != null) Click(Match);
                else if (H.SubCardCount > 0) Draw();
                else H.UseAlmightyCard();
                // The shadow keeps taps off the cards while they move.
                for (int j = 0; j < 20 && F<int>("shadowCount") > 0; j++) Wait(0.2f);
            }
        }

        static void EmptyTheStock()
        {
            // At most 40 draws, enough to turn every stock card on these levels.
            for (int i = 0; i < 40 && H.SubCardCount > 0; i++) Draw();
        }

        [Fact]
        public void DealingLaysOutTheUpperCardsTheStockAndTheFirstCardOfTheMainPile()
        {
            // The seeded deal gives 10 upper cards. Indices 6 to 9 lie face up and playable, six
            // card backs remain, and the stock counter starts at 20.
            Deal(10010001);
            Assert.Equal(10, H.UpperCardCount);
            Assert.Equal(new[] { 6, 7, 8, 9 }, Playable.Select(n => n.Index));
            Assert.All(Playable, n => Assert.InRange(n.Card, 1, 13));
            Assert.Equal(6, At("Canvas/Card/CardsRoot(Clone)/Upper").transform.Cast<Transform>().Count(t => t.name == "CardBack(Clone)"));
            Assert.Equal("20", Text(UI + "BottomCenter/Cards/UsableCardNum/Text"));
            // One face-up card is on the main pile and the score is 0. This untimed level with a
            // full stock shows no Back, EndGame, MoreCards or timer.
            Assert.Single(Pile);
            Assert.True(Top.Info.IsShow);
            Assert.Equal("0", Text(UI + "TopCenter/Score/ScoreText"));
            Assert.Null(At(UI + "BottomCenter/Back"));
            Assert.Null(At(UI + "BottomLeft/EndGame"));
            Assert.Null(At(UI + "BottomLeft/MoreCards"));
            Assert.Null(At(UI + "TopCenter/Time"));
        }

        [Fact]
        public void ATimedLevelStartsItsCountdownAfterTheDeal()
        {
            // Level 10010011 is timed. LeftTime is read after the deal waits plus three more
            // seconds, and the range 170 to 178 allows for that time.
            Deal(10010011);
            Assert.Equal(19, H.UpperCardCount);
            string shown = Text(UI + "TopCenter/Time/Text");
            Wait(3);
            Assert.NotEqual(shown, Text(UI + "TopCenter/Time/Text"));
            Assert.InRange(H.LeftTime, 170, 178);
        }

        [Fact]
        public void AMatchingCardGoesToTheMainPileScoresAndUncoversTheCardsBelow()
        {
            Deal(10010001);
            DrawUntilAMatch();
            CardNode card = Match;
            // A played card leaves the upper cards, not the stock, and starts a run of 1 in
            // ContinueTime.
            int stock = H.SubCardCount;
            Click(card);
            Assert.Same(card, Top);
            Assert.Equal(9, H.UpperCardCount);
            Assert.Equal(stock, H.SubCardCount);
            Assert.NotEqual("0", Text(UI + "TopCenter/Score/ScoreText"));
            Assert.Equal(1, H.ContinueTime);
            // Play on until a covered card has lost both covers: it turns face up and can be played.
            for (int i = 0; i < 60 && Playable.Count(n => n.Index < 6) == 0; i++) { if (Match != null) Click(Match); else Draw(); }
            // Indices below 6 are the covered cards. Once one of them is playable, every playable
            // card must be face up with nothing left on it.
            Assert.All(Playable, n => Assert.True(n.Info.IsShow && n.Info.UpperNodes.Count == 0));
        }

        [Fact]
        public void ACardThatDoesNotMatchShakesAndChangesNothing()
        {
            Deal(10010001);
            // The seeded deal holds a front card that does not match the top. Its tap turns it
            // slightly around z at 0.1 s as the shake. After a second nothing has moved, the card
            // still takes taps and no Back offer appears.
            CardNode card = Playable.First(n => !CardUtility.IsMatch(n.Card, Top.Card));
            CardNode top = Top;
            EventSystem.Click(card.gameObject);
            Wait(0.1f);
            Assert.NotEqual(0f, card.Trans.localEulerAngles.z);
            Wait(1);
            Assert.Same(top, Top);
            Assert.Equal(10, H.UpperCardCount);
            Assert.Equal("0", Text(UI + "TopCenter/Score/ScoreText"));
            Assert.True(card.RaycastEnable);
            Assert.Null(At(UI + "BottomCenter/Back"));
        }

        [Fact]
        public void ATapOnTheStockTurnsItsTopCardOntoTheMainPileAndAnEmptyStockOffersEndGameAndMoreCards()
        {
            Deal(10010001);
            // The drawn stock head becomes the top card and the counter drops from 20 to 19.
            // EndGame shows only once the stock is empty, and MoreCards then asks 100.
            int head = StockHead.Index;
            Draw();
            Assert.Equal(head, Top.Index);
            Assert.True(Top.Info.IsShow);
            Assert.InRange(Top.Card, 1, 13);
            Assert.Equal("19", Text(UI + "BottomCenter/Cards/UsableCardNum/Text"));
            Assert.Null(At(UI + "BottomLeft/EndGame"));
            EmptyTheStock();
            Assert.Equal("0", Text(UI + "BottomCenter/Cards/UsableCardNum/Text"));
            Assert.NotNull(At(UI + "BottomLeft/EndGame"));
            Assert.Equal("100", Text(UI + "BottomLeft/MoreCards/Coast/Text"));
        }

        [Fact]
        public void TheStockCountTakesInTheInsertedEnvelopesAndReachesZeroWithTheLastStockCard()
        {
            Deal(10010013);
            // The counter of 22 includes the envelope cards.
            Assert.Equal("22", Text(UI + "BottomCenter/Cards/UsableCardNum/Text"));
            // Draws while the head index is at or above the tail index. EndGame must stay hidden
            // before each draw until the last stock card is gone.
            for (int i = 0; i < 60 && F<int>("subCardInfosHead") >= F<int>("subCardInfosTail"); i++)
            {
                Assert.Null(At(UI + "BottomLeft/EndGame"));
                Draw();
                for (int j = 0; j < 20 && F<int>("shadowCount") > 0; j++) Wait(0.2f);
            }
            Assert.Equal("0", Text(UI + "BottomCenter/Cards/UsableCardNum/Text"));
            Assert.NotNull(At(UI + "BottomLeft/EndGame"));
            Assert.NotNull(At(UI + "BottomLeft/MoreCards"));
        }

        [Fact]
        public void BackReturnsTheLastMoveForGoldAndItsCostGrowsByItsIntervalUpToItsThreshold()
        {
            Deal(10010001);
            DrawUntilAMatch();
            CardNode card = Match, top = Top;
            int score = int.Parse(Text(UI + "TopCenter/Score/ScoreText"));
            Click(card);
            // After one play, Back costs 20. Undoing the play refunds no gold and restores the
            // top, the ten upper cards, the playable card and the score.
            Assert.Equal("20", Text(UI + "BottomCenter/Back/Coast/Text"));
            int gold = Gold;
            Click("BottomCenter/Back");
            Assert.Equal(gold - 20, Gold);
            Assert.Same(top, Top);
            Assert.Equal(10, H.UpperCardCount);
            Assert.Contains(card, Playable);
            Assert.Equal(score.ToString(), Text(UI + "TopCenter/Score/ScoreText"));
            // Each further undo of a draw costs 10 more, up to 100.
            var costs = new List<int>();
            // Each round draws and undoes. The undo cost rises 10 at a time from 30 and stops at
            // 100, so the eighth and ninth rounds both cost 100, and every undo returns the drawn
            // card to the stock.
            for (int i = 0; i < 9; i++)
            {
                int stock = H.SubCardCount;
                Draw();
                gold = Gold;
                Click("BottomCenter/Back");
                costs.Add(gold - Gold);
                Assert.Equal(stock, H.SubCardCount);
            }
            Assert.Equal(new[] { 30, 40, 50, 60, 70, 80, 90, 100, 100 }, costs);
            Assert.Equal("100", Text(UI + "BottomCenter/Back/Coast/Text"));
        }

        [Fact]
        public void MoreCardsBuysFiveStockCardsForGoldAtARisingPriceOrOpensTheNeedGoldWindow()
        {
            Deal(10010001);
            EmptyTheStock();
            int gold = Gold;
            // The first purchase costs 100 and adds five stock cards, and the next price is 150.
            // With 149 gold the tap changes nothing and opens the need-gold window.
            Click("BottomLeft/MoreCards");
            Wait(2);
            Assert.Equal(gold - 100, Gold);
            Assert.Equal(5, H.SubCardCount);
            Assert.Null(At(UI + "BottomLeft/MoreCards"));
            EmptyTheStock();
            Assert.Equal("150", Text(UI + "BottomLeft/MoreCards/Coast/Text"));
            Player.Instance.Gold = 149;
            Click("BottomLeft/MoreCards");
            Assert.Equal(149, Gold);
            Assert.Equal(0, H.SubCardCount);
            Assert.NotNull(Object.FindObjectOfType<Assets.Scripts.UIController.popwind.NeedGoldController>());
        }

        [Fact]
        public void MoreCardsOnALevelThatAddsTwoDealsThemWithTenCardsLeftOnTheBoard()
        {
            Level level = StaticData.GetInstance().GetLevelById(10010001);
            // ExtraCardNum is written back to the Level table before Deal so the deal reads it.
            // The same 100 gold then buys 2 stock cards instead of 5.
            level.ExtraCardNum = 2;
            StaticData.Handle.UpdateT(level);
            Deal(10010001);
            EmptyTheStock();
            int gold = Gold;
            Click("BottomLeft/MoreCards");
            Wait(2);
            Assert.Equal(gold - 100, Gold);
            Assert.Equal(2, H.SubCardCount);
        }

        [Fact]
        public void AnAddedCardIsNeverOneAlreadyHeldEvenWhenNoNeighbourIsFree()
        {
            var algorithm = new DynamicAlgorithm();
            AlgorithmArray held = algorithm.GetEmptyArray();
            // Values 1 to 51 are held. For each of 20 seeds, GetCard after SetAddCard(10, 5) must
            // return 0, so no held value comes back.
            for (int card = 1; card < 52; card++) held.Add(card);
            for (int seed = 0; seed < 20; seed++)
            {
                Random.InitState(seed);
                algorithm.SetAddCard(10, 5);
                Assert.Equal(0, algorithm.GetCard(true, held, true));
            }
        }

        [Fact]
        public void ALevelOpenedAlwaysForDynamicDealingTurnsItOn()
        {
            // The loaded config asset is edited in memory before Deal: the level opens always and
            // the first cell's trigger event is None. The level's dynamic trigger then reports on.
            DynamicCardCell cell = Resources.Load<DynamicCardConfig>("ConfigData/DynamicCardConfig").GetCardCellByID(10010001);
            cell.OpenTrigger = new[] { OpenEvent.Always };
            cell.DynamicTrigger[0].CellArray[0].TriggerEvent = TriggerEvent.None;
            Deal(10010001);
            Assert.True(F<DynamicTrigger>("dynamicTrigger").GetTrigger());
        }

        [Fact]
        public void ClearingTheUpperCardsWinsAndSavesTheResult()
        {
            Deal(10010001);
            PlayToTheEnd();
            // The stock left after the last upper card is read here; the 15 s wait lets the
            // end-of-level scoring finish.
            int stock = H.SubCardCount;
            Wait(15);
            Assert.Single(results);
            Assert.True((bool)results[0][0]);
            int score = (int)results[0][1];
            // The score is at least 100 per upper card plus 100 per stock card left. With 4 cards
            // left that is 1000 + 400 = 1400.
            Assert.True(score >= 10 * 100 + stock * 100, "score " + score);
            // The win is saved: one success, no failure, the score as the level's high score.
            // Achievement 11 counts the 20 - stock cards drawn.
            LevelInfo info = DynamicData.Handle.SelectTByID<LevelInfo>(10010001);
            Assert.Equal(1, info.SuccessTime);
            Assert.Equal(0, info.FailTime);
            Assert.Equal(score, DynamicData.GetInstance().GetHighScorceById(HighscoreEnum.stage_id, 10010001).highscore);
            Assert.Equal(20 - stock, DynamicData.GetInstance().GetAchievementDataByIndex(11).Count);
        }

        [Fact]
        public void EndGameOnAnEmptyStockLosesAndCountsAFailure()
        {
            Deal(10010001);
            EmptyTheStock();
            // EndGame on an empty stock ends the game as a loss with score 0 and one saved
            // failure.
            Click("BottomLeft/EndGame");
            Wait(2);
            Assert.Single(results);
            Assert.False((bool)results[0][0]);
            Assert.Equal(0, (int)results[0][1]);
            Assert.Equal(1, DynamicData.Handle.SelectTByID<LevelInfo>(10010001).FailTime);
        }
    

        [Fact]
        public void AnEnvelopeCardInTheStockAddsCardsOnTopOfWhatIsLeftOfIt()
        {
            Deal(10010008);
            // Draws until the stock head is an envelope card, at most 30 times. next is the card
            // behind it, and added is the card count of item skill 40000001.
            for (int i = 0; i < 30 && StockHead.Info.Type != CardType.GetCard; i++) Draw();
            int next = StockHead.NextIndex, stock = H.SubCardCount;
            int added = StaticData.GetInstance().GetItemSkill(40000001).Num;
            Draw();
            Wait(3);
            // One of the added cards is turned at once; the others lie on the rest of the stock.
            Assert.Equal(stock - 1 + added - 1, H.SubCardCount);
            // Walking added - 1 links from the new head passes the added cards still in the stock
            // and lands on the old next card. With 3 added that is two links, and 15 cards left
            // become 15 - 1 + 3 - 1 = 16.
            CardNode node = StockHead;
            for (int i = 1; i < added; i++) node = Nodes[node.NextIndex];
            Assert.Equal(next, node.Index);
        }

        [Fact]
        public void APropButtonUsesAnOwnedPropOnceAndAnUnownedOneOpensThePropsWindow()
        {
            Deal(10010001);
            // The right-hand buttons are named by item ID, and this level offers these three.
            Assert.Equal(new[] { "20300003", "20300009", "20300012" }, At(UI + "RightCenter").transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
            // A use takes one from the saved count and leaves an Add child on the button. Here it
            // turns all ten upper cards face up.
            Own(20300012, 1);
            Click("RightCenter/20300012");
            Assert.Equal(0, Owned(20300012));
            Assert.NotNull(At(UI + "RightCenter/20300012/Add"));
            Assert.All(Nodes.Take(10), n => Assert.True(n.Info.IsShow));
            // A used button does nothing more in this play.
            Own(20300012, 1);
            Click("RightCenter/20300012");
            Assert.Equal(1, Owned(20300012));
            // With none owned, the tap opens the props window instead of using a prop.
            Own(20300009, 0);
            Click("RightCenter/20300009");
            Assert.NotNull(Object.FindObjectOfType<PropsController>());
        }

        static bool Lit(CardNode n)
        {
            // A card counts as lit when its private tooltipItem field is set.
            return typeof(CardNode).GetField("tooltipItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(n) != null;
        }

        [Fact]
        public void TheHintAndMatchPropButtonsActOnTheUpperCards()
        {
            Deal(10010012);
            foreach (int id in new[] { 20300003, 20300010, 20300011 }) Own(id, 1);
            // Hint: the numbered front cards that match the top card light up.
            Click("RightCenter/20300003");
            // Each of cards 12, 13 and 15 is lit exactly when it matches the top, and at least one
            // of them is.
            Assert.All(new[] { 12, 13, 15 }, i => Assert.Equal(Nodes[i].IsMatch(Top), Lit(Nodes[i])));
            Assert.Contains(new[] { 12, 13, 15 }, i => Lit(Nodes[i]));
            // Clear match: both match cards go; clear second-match: its back card goes, its front card turns normal.
            Click("RightCenter/20300011");
            Wait(1);
            // Both match cards leave, taking 19 upper cards to 17. Then the second-match back card
            // leaves and card 17 becomes a normal numbered card.
            Assert.Equal(17, H.UpperCardCount);
            Click("RightCenter/20300010");
            Wait(2);
            Assert.Equal(16, H.UpperCardCount);
            Assert.Equal(CardType.Normal, Nodes[17].Info.Type);
            Assert.InRange(Nodes[17].Card, 1, 13);
            Assert.All(new[] { 20300003, 20300010, 20300011 }, id => Assert.Equal(0, Owned(id)));
        }

        [Fact]
        public void TheHintLightsEveryPairOfPropCardsThatCanBeClearedTogether()
        {
            Deal(10010012);
            Own(20300003, 1);
            // Two match cards and two second-match cards lie face up; each pair matches only itself.
            Click("RightCenter/20300003");
            // All four prop cards light up from a single hint.
            Assert.All(new[] { 14, 16, 17, 18 }, i => Assert.True(Lit(Nodes[i]), "card " + i));
        }

        [Fact]
        public void TheFreezeAndRemoveBombsPropsAndTheRabbitAndLaserButtons()
        {
            // Past their guides, the rabbit and the laser gun sit in the bottom bar.
            PlayerPrefs.SetInt("10010004_Guide", 1);
            PlayerPrefs.SetInt("10010006_Guide", 1);
            Deal(10010013);
            Own(20300004, 1); Own(20300007, 1); Own(20300002, 1); Own(20300001, 1);
            Wait(2);
            // 20300004 is tapped before LeftTime is read, and the time stays level across the 18 s
            // wait. After 20300007 the stock keeps its 22 cards and the bomb is gone, where an
            // untouched bomb takes three.
            Click("RightCenter/20300004");
            int left = H.LeftTime;
            Click("RightCenter/20300007");
            Wait(18);
            Assert.Equal(left, H.LeftTime);
            Assert.Equal(0, Owned(20300004));
            Assert.Equal(0, Owned(20300007));
            Assert.Equal(22, H.SubCardCount);
            Assert.Null(At("Canvas/Card/CardsRoot(Clone)/Bomb/Bomb(Clone)"));
            // The rabbit button puts an almighty card on top and uses one 20300002.
            Click("RightBottom/RabbitJoker");
            Assert.Equal(CardType.AlmightyCard, Top.Info.Type);
            Assert.Equal(0, Owned(20300002));
            int upper = H.UpperCardCount;
            // The laser removes as many upper cards as item skill 40000002's number and uses one
            // 20300001.
            Click("RightBottom/LaserGun");
            Wait(3);
            Assert.Equal(upper - StaticData.GetInstance().GetItemSkill(40000002).Num, H.UpperCardCount);
            Assert.Equal(0, Owned(20300001));
        }

        static T Part<T>(CardNode n, string field) where T : Object
        {
            // Reads a private CardNode field by name and casts it to the requested Unity object
            // type.
            return (T)typeof(CardNode).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(n);
        }

        /// <summary>
        /// Nulls are skipped, and a node listed under more than one index is checked once.
        /// </summary>
        static IEnumerable<CardNode> Cards { get { return Nodes.Where(n => n != null).Distinct(); } }

        [Fact]
        public void ACardObjectBackFromThePoolKeepsNoneOfTheLastCardsProp()
        {
            // The cleared match pair goes back to the pool; the drawn stock cards reuse their objects.
            Deal(10010012);
            // The almighty top lets card 12 be played, then card 14 clears the match pair. The
            // three draws that follow can take up the pooled objects.
            H.UseAlmightyCard();
            Wait(0.5f);
            Click(Nodes[12]);
            Click(Nodes[14]);
            Wait(2);
            for (int i = 0; i < 3; i++) Draw();
            // A card's prop and its animation are its own children.
            Assert.All(Cards, n => Assert.True(Part<GameObject>(n, "propChild") == null || Part<GameObject>(n, "propChild").transform.parent == n.Trans));
            Assert.All(Cards, n => Assert.True(Part<Spine.Unity.SkeletonAnimation>(n, "skeletonAnim") == null || Part<Spine.Unity.SkeletonAnimation>(n, "skeletonAnim").transform.parent == n.Trans));
        }

        [Fact]
        public void ALitCardShotByTheLaserGunLeavesNoHighlightToTheCardThatReusesItsObject()
        {
            PlayerPrefs.SetInt("10010004_Guide", 1);
            PlayerPrefs.SetInt("10010006_Guide", 1);
            Deal(10010012);
            Own(20300003, 1); Own(20300001, 1);
            // The hint lights the matching front cards, the laser shoots some of them, and the drawn stock cards reuse their objects.
            Click("RightCenter/20300003");
            Click("RightBottom/LaserGun");
            Wait(3);
            for (int i = 0; i < 2; i++) Draw();
            // A card has a ToolTip child exactly when its tooltipItem is set, so no reused object
            // shows a highlight the field does not hold.
            Assert.All(Cards, n => Assert.Equal(Lit(n), n.Trans.Cast<Transform>().Any(t => t.name == "ToolTip")));
        }

        [Fact]
        public void AnotherLevelDealtInTheSceneKeepsOneUsePerTapOfTheLaserGun()
        {
            PlayerPrefs.SetInt("10010006_Guide", 1);
            Deal(10010001);
            // Dealt again in the scene as the win window's replay does, with another prop list: the right buttons are rebuilt.
            H.InitData(10010012);
            Wait(5);
            Assert.Equal(new[] { "20300003", "20300010", "20300011" }, At(UI + "RightCenter").transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
            // With two lasers owned, one tap must use exactly one after the redeal.
            Own(20300001, 2);
            Click("RightBottom/LaserGun");
            Assert.Equal(1, Owned(20300001));
        }

        [Fact]
        public void NumberCardsStepAfterEachPlayAndMatchCardsClearInPairs()
        {
            Deal(10010012);
            // Card 13's number is read before the play. After card 12 is played it steps down by
            // one, with 1 wrapping to 13.
            int sub = Nodes[13].Card;
            H.UseAlmightyCard();
            Wait(0.5f);
            Click(Nodes[12]);
            Wait(1);
            Assert.Same(Nodes[12], Top);
            Assert.Equal(sub == 1 ? 13 : sub - 1, Nodes[13].Card);
            // A tap on a match card removes it with its partner; a second-match front card loses its partner and turns normal.
            Click(Nodes[14]);
            Wait(2);
            // Of the 19 upper cards at deal, card 12 and the match pair leave, giving 16; the
            // second-match tap removes one more.
            Assert.Equal(16, H.UpperCardCount);
            Click(Nodes[17]);
            Wait(3);
            Assert.Equal(15, H.UpperCardCount);
            Assert.Equal(CardType.Normal, Nodes[17].Info.Type);
        }

        /// <summary>Deals a level of planet 1's running festival.</summary>
        void DealFestival(int level)
        {
            // FestivalTime takes three timestamps in seconds as text: a day ago, seven days ahead
            // and eight days ahead. The festival is therefore running when the level is dealt.
            long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            PlayerPrefsUtility.SetT(new FestivalTime((now - 86400).ToString(), (now + 7 * 86400).ToString(), (now + 8 * 86400).ToString()));
            Deal(level, () =>
            {
                // Built in the Lobby through inLobby, the festival lists the dealt level first
                // with every state 0. It is saved before the game starts.
                Festival festival = DynamicData.GetInstance().CreateFestival(StaticData.GetInstance().GetChristmasEventByPlanet(10010000));
                festival.Levels = level + "|10010002|10010003";
                festival.State = "0|0|0";
                DynamicData.GetInstance().Insert(festival);
            });
        }

        [Fact]
        public void AFestivalLevelHidesAGiftUnderOneNormalCardThatOpensWhenPlayed()
        {
            DealFestival(10010011);
            // Exactly one card holds a gift. It is a normal card with an index from 0 to 13.
            int g = Assert.Single(Nodes, n => n.IsGiftCard).Index;
            Assert.Equal(CardType.Normal, Nodes[g].Info.Type);
            Assert.InRange(g, 0, 18 - 5);
            // Play on until the gift card is free; a turned card is a new node that keeps its gift.
            for (int i = 0; i < 60 && !Nodes[g].CanBeEliminated(); i++) { if (Match != null) Click(Match); else if (H.SubCardCount > 0) Draw(); else H.UseAlmightyCard(); }
            // The node is read again after the loop because a turned card is a new node.
            CardNode gift = Nodes[g];
            Assert.True(gift.IsGiftCard);
            H.UseAlmightyCard();
            Wait(0.5f);
            // The gift animation is read before the tap. After the card goes on top, its current
            // track-0 entry, read by reflection, must be Card_Candy_Die.
            var anim = (Spine.Unity.SkeletonAnimation)typeof(CardNode).GetField("giftAnim", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gift);
            Click(gift);
            Assert.Same(gift, Top);
            Assert.Equal("Card_Candy_Die", typeof(Spine.TrackEntry).GetField("name", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(anim.state.GetCurrent(0)));
        }

        static Assets.Scripts.UIController.popwind.QuitController QuitWindow()
        {
            // Polls up to 40 times at 0.25 s, about 10 s, and returns null if the window never
            // opens.
            for (int i = 0; i < 40 && Object.FindObjectOfType<Assets.Scripts.UIController.popwind.QuitController>() == null; i++) Wait(0.25f);
            return Object.FindObjectOfType<Assets.Scripts.UIController.popwind.QuitController>();
        }

        [Fact]
        public void TimeUpOnAFestivalLevelOffersAPaidContinueAndThenLoses()
        {
            DealFestival(10010011);
            var ui = At("Canvas").GetComponent<Card.UI.MainUI>();
            // Restarting the countdown with these arguments brings time up within the polling
            // window.
            ui.StartCountdown(180, 2);
            var quit = QuitWindow();
            Assert.True(quit.transform.Find("animator/root/TimeUp").gameObject.activeSelf);
            Assert.Equal("200", quit.transform.Find("animator/root/Text_cost").GetComponent<Text>().text);
            // Time up does not end the game yet but has already saved a failure. Continuing costs
            // 200 and still reports no result.
            Assert.Empty(results);
            Assert.Equal(1, DynamicData.Handle.SelectTByID<LevelInfo>(10010011).FailTime);
            int gold = Gold;
            quit.transform.Find("animator/root/Button_ok").GetComponent<Button>().onClick.Invoke();
            Wait(3);
            Assert.Equal(gold - 200, Gold);
            Assert.Empty(results);
            // After 20 s the time runs out again, and cancel then ends the level as a loss.
            Wait(20);
            quit = QuitWindow();
            quit.transform.Find("animator/root/Button_cancel").GetComponent<Button>().onClick.Invoke();
            Wait(3);
            Assert.Single(results);
            Assert.False((bool)results[0][0]);
        }

        [Fact]
        public void WinningATimedLevelKeepsTheBestTimeInAchievementNine()
        {
            Deal(10010014);
            PlayToTheEnd();
            // Counts the seconds used out of 180. The 35 s wait covers the end scoring of hand
            // cards and seconds left, and achievement 9 must then hold the used time.
            int used = 180 - H.LeftTime;
            // The hand cards, then each second left, are counted into the score.
            Wait(35);
            Assert.True((bool)Assert.Single(results)[0]);
            Assert.Equal(used, DynamicData.GetInstance().GetAchievementDataByIndex(9).Count);
        }

        [Fact]
        public void AnOpenWindowPausesTheCountdownAndExitReturnsToTheMap()
        {
            Deal(10010011);
            Wait(2);
            // While the UI flag is set, LeftTime holds still; once cleared it runs again, and Exit
            // returns to the Lobby.
            H.SetUIActive(true);
            int left = H.LeftTime;
            Wait(3);
            Assert.Equal(left, H.LeftTime);
            H.SetUIActive(false);
            Wait(3);
            Assert.True(H.LeftTime < left);
            Click("TopRight/Exit");
            Wait(3);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        }
    

        [Fact]
        public void ATimeCardPlayedOnTheRabbitJokerAddsSecondsAndTheJellyAndShufflePropButtonsActOnTheUpperCards()
        {
            Deal(10010011);
            // Card 15 is a time card. Played on the almighty top it adds seconds, with the range
            // allowing up to 4 s spent in the waits, and the upper cards drop from 19 to 18.
            Assert.Equal(CardType.TimeCard, Nodes[15].Info.Type);
            H.UseAlmightyCard();
            Wait(0.5f);
            int left = H.LeftTime;
            Click(Nodes[15]);
            Wait(3);
            Assert.InRange(H.LeftTime, left + 5 - 4, left + 15);
            Assert.Equal(18, H.UpperCardCount);
            Assert.Equal(CardType.SecondElimination, Nodes[17].Info.Type);
            // The jelly prop turns second-match card 17 normal and uses one of the two owned.
            Own(20300006, 2);
            Click("RightCenter/20300006");
            Wait(1);
            Assert.Equal(CardType.Normal, Nodes[17].Info.Type);
            Assert.Equal(1, Owned(20300006));
            // Shuffle: the front numbers are dealt anew, the top card keeps its own.
            System.Func<int[]> front = () => F<Dictionary<int, int>>("frontUpperCardDict").Keys.Select(i => Nodes[i].Card).ToArray();
            int top = Top.Card;
            int[] before = front();
            Own(20300009, 1);
            Click("RightCenter/20300009");
            // After the shuffle the front numbers differ as an ordered array, while the top card
            // keeps its number.
            Assert.NotEqual(before, front());
            Assert.Equal(top, Top.Card);
            Assert.Equal(0, Owned(20300009));
        }

        [Fact]
        public void RunningOutOfTimeLosesTheLevel()
        {
            Deal(10010011);
            // The time runs out within 6 s of the restart: one loss is reported and one failure
            // saved.
            At("Canvas").GetComponent<Card.UI.MainUI>().StartCountdown(180, 2);
            Wait(6);
            Assert.Single(results);
            Assert.False((bool)results[0][0]);
            Assert.Equal(1, DynamicData.Handle.SelectTByID<LevelInfo>(10010011).FailTime);
        }
    

        [Fact]
        public void AStreakFillsTheRewardStripAndPaysItsReward()
        {
            Deal(10010013);
            // streakCount plays fill the strip; currentSB is the bonus that is read before play
            // starts.
            int need = F<int>("streakCount"), gold = Gold, stock = H.SubCardCount;
            StreakBonus bonus = F<StreakBonus>("currentSB");
            for (int i = 0; i < need; i++)
            {
                // With no match, the almighty top turns the first playable card into a match.
                if (Match == null) { H.UseAlmightyCard(); Wait(0.5f); }
                Click(Match);
            }
            Wait(5);
            // After 5 s the run equals need and continueStack is empty. Reward type 1 pays gold;
            // the other types add cards to the stock.
            Assert.Equal(need, H.ContinueTime);
            Assert.Empty(F<Stack<CardSuit>>("continueStack"));
            // Gold (type 1) or reward cards on the stock (2 and 3).
            Assert.True(bonus.RewardType == 1 ? Gold > gold : H.SubCardCount > stock);
        }

        [Fact]
        public void TheBombOverTheStockBlowsAwayItsBottomCardsWhenItsTimerRunsOut()
        {
            Deal(10010013);
            // After 18 s the bomb has gone off, taking three stock cards, and its object is gone.
            int stock = H.SubCardCount;
            Assert.NotNull(At("Canvas/Card/CardsRoot(Clone)/Bomb/Bomb(Clone)"));
            Wait(18);
            Assert.Equal(stock - 3, H.SubCardCount);
            Assert.Null(At("Canvas/Card/CardsRoot(Clone)/Bomb/Bomb(Clone)"));
        }
    }
}
