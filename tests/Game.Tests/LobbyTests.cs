/*
 * Drives the Lobby scene through its UI and player data, and checks the HUD, the planet and level
 * map, the level boards, hearts, gold and the pop-up windows. Each test first reaches the Lobby
 * with ToLobby, sets fields on Player, LocalDynamicData or DynamicData, acts through Do commands
 * or EventSystem clicks, and then waits so that animations and scene loads can finish before it
 * asserts. The starting state used throughout is 25000 gold and 5 hearts, and playing level 1
 * costs 100 gold. Level markers are children of the Maps node, taken by index, so Marker(0) is
 * level 1 and Marker(11) is level 12. Level ids count up from 10010001 for level 1.
 */
using System;
using System.IO;
using Assets.PeltaLor.FireBaseManager;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Inherits Do, At, Text, Wait, Restart and EnterLobby from Play. Each test relies on those
    /// helpers for scene paths, UI commands and time passing.
    /// </summary>
    public class LobbyTests : Play
    {
        /// <summary>
        /// Parent of the level markers on the opened chapter map. Its child count is 0 until a
        /// planet's map is opened and 20 afterwards.
        /// </summary>
        const string Maps = "Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Maps";

        /// <summary>Starts past the tutorial into the Lobby.</summary>
        void ToLobby()
        {
            // Without the clear below, windows left open on entering the Lobby would be on top,
            // and the GetCurrentWind and WindCount asserts would see them.
            EnterLobby();
            // Tests check for the windows they open themselves, so they need an empty window stack
            // to start from.
            PopWinManager.Instance.ClearAllWind();
        }

        /// <summary>
        /// Opens the map of the first planet in the carousel.
        /// </summary>
        void OpenMap()
        {
            // The two-second wait lets the map build its markers, and Marker lookups fail until
            // then.
            Do("click Planet/PlanetScroll/Panel/Item_chapter(Clone)");
            Wait(2);
        }

        /// <summary>
        /// The index is zero-based, so Marker(2) is level 3.
        /// </summary>
        static Transform Marker(int index)
        {
            return At(Maps).transform.GetChild(index);
        }

        /// <summary>A tap on level 1's marker, which opens its board, and then the board's Play.</summary>
        static void PlayLevelOneFromTheMap()
        {
            // Level 1 is unlocked in every test that calls this, so the tap always opens the board
            // and the Play path below exists after the one-second wait.
            UnityEngine.EventSystems.EventSystem.Click(Marker(0).gameObject);
            Wait(1);
            Do("click PlayBoard/animator/Level_Info/Button_Play");
        }

        /// <summary>
        /// Reads the current timestamp as a long. The heart tests build MaxLifeTime and InfiniteTme
        /// from it by adding or subtracting seconds.
        /// </summary>
        static long Now()
        {
            return long.Parse(PlayerInfoUtil.GetTimeStamp());
        }

        [Fact]
        public void HudShowsGoldFaceAndAchievementMarkAndFollowsPlayer()
        {
            // Gold, face and mark are checked after the Player fields change, with no refresh call
            // in between, so the HUD has to follow Player on its own.
            ToLobby();
            Assert.Equal("25000", Text("CommonFront/Button_Gold/Text_Gold"));
            Player.Instance.Gold = 777;
            // Icon id 20400003 is expected to show the sprite named avatar_3, the same mapping the
            // profile test checks.
            Player.Instance.IconId = 20400003;
            // One non-zero entry in AchiList is enough for the profile button to show its red
            // mark.
            Player.Instance.AchiList = new System.Collections.Generic.List<int> { 0, 2, 0 };
            Assert.Equal("777", Text("CommonFront/Button_Gold/Text_Gold"));
            Assert.Equal("avatar_3", At("CommonFront/Menu/Button_Profile/Image_Face").GetComponent<Image>().sprite.name);
            Assert.True(At("CommonFront/Menu/Button_Profile/redIcon").activeSelf);

            Do("click CommonFront/Menu/Button_Profile");
            // "Travel" is the starting player name. The next two lines show the open profile
            // updating when Name changes.
            Assert.Equal("Travel", Text("Profile/animator/root/Text_name"));
            Player.Instance.Name = "Ace";
            Assert.Equal("Ace", Text("Profile/animator/root/Text_name"));
        }

        [Fact]
        public void PlanetCarouselShowsTheLockedPlanetLockedAndTheFirstOpensItsMap()
        {
            // The carousel holds two planets: the first one is open and shows 0 of 60 stars, and
            // the second is locked with its star text hidden.
            ToLobby();
            Transform panel = At("Planet/PlanetScroll/Panel").transform;
            Assert.Equal(2, panel.childCount);
            Assert.Equal("0/60", panel.GetChild(0).Find("root/Text_star").GetComponent<Text>().text);
            Assert.False(panel.GetChild(1).Find("root/Text_star").gameObject.activeSelf);

            // The locked planet scrolls to the centre, then refuses to open.
            EventSystemClick(panel.GetChild(1).gameObject);
            Wait(1);
            EventSystemClick(panel.GetChild(1).gameObject);
            Wait(2);
            // After two taps on the locked planet, no map opens, so Maps still has 0 children.
            Assert.Equal(0, At(Maps).transform.childCount);

            // Two taps are needed here too: the first centres the planet and the second opens it,
            // giving 20 level markers and 4 milestones.
            EventSystemClick(panel.GetChild(0).gameObject);
            Wait(1);
            EventSystemClick(panel.GetChild(0).gameObject);
            Wait(2);
            Assert.Equal(20, At(Maps).transform.childCount);
            Assert.Equal(4, At("Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/MileStone").transform.childCount);
        }

        /// <summary>
        /// Taps a carousel item and then waits only 1/30 s, so two calls in a row act as two
        /// separate taps while the scroll is still moving.
        /// </summary>
        static void EventSystemClick(GameObject go)
        {
            UnityEngine.EventSystems.EventSystem.Click(go);
            Wait(1f / 30);
        }

        [Fact]
        public void LevelMapShowsStarsLocksAndAvatarAndPlayStartsTheChosenLevel()
        {
            // Reaching 10010003 unlocks markers 0 to 2, so marker 3 (level 4) stays locked and the
            // avatar stands on marker 2.
            ToLobby();
            Player.Instance.Level = 10010003;
            LocalDynamicData.GetInstance().CurrentLevel = 10010003;
            // A high score of 4500 on level 1 lights star2 and not star3 on marker 0, and shows
            // Stars1 but not Stars2 on the board.
            DynamicData.GetInstance().InsertHighScore(new Highscore(1, 10010001, 4500, 60f));
            OpenMap();

            Assert.True(Marker(0).Find("Unlock/star2").gameObject.activeSelf);
            Assert.False(Marker(0).Find("Unlock/star3").gameObject.activeSelf);
            Assert.True(Marker(2).Find("Unlock").gameObject.activeSelf);
            Assert.True(Marker(3).Find("Lock").gameObject.activeSelf);
            // The avatar stands 140 units above the marker of the highest level reached.
            Assert.Equal(Marker(2).localPosition + new Vector3(0f, 140f, 0f), At("Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/Figure_Icon").transform.localPosition);

            // A tap on a locked level does nothing; a tap on level 1 walks there and opens its board.
            UnityEngine.EventSystems.EventSystem.Click(Marker(3).gameObject);
            Wait(1);
            Assert.Null(At("PlayBoard/animator"));
            UnityEngine.EventSystems.EventSystem.Click(Marker(0).gameObject);
            Wait(1);
            Assert.Equal("1", Text("PlayBoard/animator/Level_Info/Text_Level"));
            // The Play button shows the 100 gold cost that is charged further down, taking gold
            // from 25000 to 24900.
            Assert.Equal("100", Text("PlayBoard/animator/Level_Info/Button_Play/But/gold"));
            Assert.True(At("PlayBoard/Stars1").activeSelf);
            Assert.Null(At("PlayBoard/Stars2"));
            // Its close button shuts it without playing; the marker opens it again.
            Do("click PlayBoard/animator/Level_Info/Button_Close");
            Assert.Null(At("PlayBoard/animator"));

            // Play spends 100 gold and one heart (5 to 4) and loads Main, and CurrentLevel becomes
            // the tapped level 10010001 even though Player.Level is 10010003.
            PlayLevelOneFromTheMap();
            Wait(0.1f);
            Assert.Equal(24900, Player.Instance.Gold);
            Assert.Equal(4, Player.Instance.Life);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.Equal(10010001, LocalDynamicData.GetInstance().CurrentLevel);
            // The chosen level is dealt, not the highest one reached (Player.Level is 10010003).
            Wait(1);
            // The level that was dealt is read by reflection from CardHandle's private instance
            // field levelId.
            Assert.Equal(10010001, typeof(CardHandle).GetField("levelId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CardHandle.Instance));
        }

        [Fact]
        public void EachLevelsBoardShowsAndSavesTheChoiceOfItsOwnBoosters()
        {
            ToLobby();
            // Reaching 10010012 unlocks up to Marker(11), so the level 12 board can be opened
            // below.
            Player.Instance.Level = 10010012;
            // Level 1 offers 20300003|20300009|20300012, level 12 20300003|20300011|20300010.
            DynamicData.GetInstance().UpdateItemData(20300012, 1, false);
            DynamicData.GetInstance().UpdateItemData(20300010, 1, false);
            OpenMap();

            UnityEngine.EventSystems.EventSystem.Click(Marker(0).gameObject);
            Wait(1);
            Do("click PlayBoard/Props2");
            // Image_check shows the pick on level 1's board. On level 12's board it is absent,
            // because each level keeps its own choice.
            Assert.NotNull(At("PlayBoard/Props2/Image_check"));
            Do("click PlayBoard/animator/Level_Info/Button_Close");

            UnityEngine.EventSystems.EventSystem.Click(Marker(11).gameObject);
            Wait(1);
            Assert.Equal("12", Text("PlayBoard/animator/Level_Info/Text_Level"));
            Assert.Null(At("PlayBoard/Props2/Image_check"));
            Do("click PlayBoard/Props2");
            Do("click PlayBoard/animator/Level_Info/Button_Close");
            // After picks on both boards, each of the two given boosters is saved with State 1 in
            // the database, so the second pick does not clear the first.
            Assert.Equal(1, DynamicData.Handle.SelectTByID<PropInfo>(20300010).State);
            Assert.Equal(1, DynamicData.Handle.SelectTByID<PropInfo>(20300012).State);
        }

        [Fact]
        public void PlayWithTooLittleGoldOpensNeedGoldAndStaysOnTheMap()
        {
            ToLobby();
            OpenMap();
            // With 50 gold the 100-gold Play is refused: NeedGold opens, no gold is taken and the
            // Lobby scene stays.
            Player.Instance.Gold = 50;
            PlayLevelOneFromTheMap();
            Wait(0.5f);
            Assert.Equal("NeedGold", PopWinManager.Instance.GetCurrentWind());
            Assert.Equal(50, Player.Instance.Gold);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PlayWithNoHeartOpensTheHeartWindowAndAHeartRegainedByTimeIsSpent()
        {
            ToLobby();
            OpenMap();
            // With 0 hearts and a clock started 100 s ago, less than one cooling period of 900 s
            // has passed, so no heart comes back and the Heart window opens with gold untouched.
            Player.Instance.Life = 0;
            Player.Instance.MaxLifeTime = (Now() - 100).ToString();
            PlayLevelOneFromTheMap();
            Wait(0.5f);
            Assert.Equal("Heart", PopWinManager.Instance.GetCurrentWind());
            Assert.Equal(25000, Player.Instance.Gold);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);

            Do("click Heart/animator/root/Button_close");
            // With the clock started 1000 s ago, one full period has passed. The regained heart is
            // spent at once, so Life ends at 0, gold goes from 25000 to 24900 and Main loads.
            Player.Instance.MaxLifeTime = (Now() - 1000).ToString();
            PlayLevelOneFromTheMap();
            Wait(0.1f);
            Assert.Equal(0, Player.Instance.Life);
            Assert.Equal(24900, Player.Instance.Gold);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void HeartsComeBackOnePerCoolingPeriodUpToTheMaximum()
        {
            ToLobby();
            // Puts the clock 1900 s back, which is two full 900 s periods plus 100 s.
            long start = Now() - 2 * 900 - 100;
            Player.Instance.Life = 1;
            Player.Instance.MaxLifeTime = start.ToString();
            // 100 s into the third period: 800 s left, 799 when the clock has ticked since start was read.
            Assert.InRange(PlayerInfoUtil.GetCountDown(), 799, 800);
            // Two periods give back two hearts (1 to 3), and MaxLifeTime moves forward by the 1800
            // s they used, so the 100 s already spent on the third period is kept.
            PlayerInfoUtil.CalcLifeByTime();
            Assert.Equal(3, Player.Instance.Life);
            Assert.Equal((start + 1800).ToString(), Player.Instance.MaxLifeTime);

            // Ten periods would give more than the maximum. Life stops at MaxLife, MaxLifeTime
            // resets to "0" and the countdown reads 0.
            Player.Instance.MaxLifeTime = (Now() - 10 * 900).ToString();
            PlayerInfoUtil.CalcLifeByTime();
            Assert.Equal(Player.Instance.MaxLife, Player.Instance.Life);
            Assert.Equal("0", Player.Instance.MaxLifeTime);
            Assert.Equal(0, PlayerInfoUtil.GetCountDown());

            LocalDynamicData.GetInstance().IsSubscriber = 1;
            // Subscribers wait 450 s per heart, half of the 900 s that the lines above work with.
            Assert.Equal(450, PlayerInfoUtil.GetCoolingTime());
        }

        [Fact]
        public void ConsumeLifeSpendsAHeartStartsTheClockAndInfiniteHeartsSpendNone()
        {
            ToLobby();
            // Spending from 5 hearts leaves 4 and starts the clock at the current time, which the
            // range allows up to 2 s before the check.
            Assert.True(PlayerInfoUtil.ConsumeLife());
            Assert.Equal(4, Player.Instance.Life);
            Assert.InRange(long.Parse(Player.Instance.MaxLifeTime), Now() - 2, Now());

            // InfiniteTme 600 s in the future means unlimited hearts, so ConsumeLife succeeds and
            // Life stays at 4.
            Player.Instance.InfiniteTme = (Now() + 600).ToString();
            Assert.True(PlayerInfoUtil.ConsumeLife());
            Assert.Equal(4, Player.Instance.Life);
            // An InfiniteTme that has passed is reset to "0", and a heart is spent as usual (4 to
            // 3).
            Player.Instance.InfiniteTme = (Now() - 1).ToString();
            Assert.True(PlayerInfoUtil.ConsumeLife());
            Assert.Equal("0", Player.Instance.InfiniteTme);
            Assert.Equal(3, Player.Instance.Life);
        }

        [Fact]
        public void HeartWindowSellsOneHeartAndARefillForGold()
        {
            ToLobby();
            // Two hearts leave room for both purchases: the single heart (2 to 3) and then the
            // refill (3 to 5).
            Player.Instance.Life = 2;
            MainFrontController.Instance.OnHeartPurchaseClick();
            Wait(0.1f);
            Assert.Equal("100", Text("Heart/animator/root/Shop_heart/Button/Text"));
            // The single heart costs 100 gold (25000 to 24900). The heart is added only after
            // about a second, and the window stays open.
            Do("click Heart/animator/root/Shop_heart/Button");
            Assert.Equal(24900, Player.Instance.Gold);
            Wait(1.1f);
            Assert.Equal(3, Player.Instance.Life);
            Assert.Equal("Heart", PopWinManager.Instance.GetCurrentWind());

            // The refill costs 400 here (24900 to 24500), fills Life to 5 and closes every window.
            // The achievement at index 22 then counts both purchases as 2.
            Do("click Heart/animator/root/Shop_fullheart/Button");
            Wait(1.1f);
            Assert.Equal(24500, Player.Instance.Gold);
            Assert.Equal(5, Player.Instance.Life);
            Assert.Equal(0, PopWinManager.Instance.WindCount());
            Assert.Equal(2, DynamicData.GetInstance().GetAchievementDataByIndex(22).Count);
        }

        [Fact]
        public void HeartWindowRefusesAtFullHeartsAndWithoutGold()
        {
            ToLobby();
            // Starting from 5 of 5 hearts, buying a single heart opens NeedNotLives instead of
            // selling.
            MainFrontController.Instance.OnHeartPurchaseClick();
            Wait(0.1f);
            // Asking friends for hearts needs a Facebook login, which is never had here: no friends board.
            Do("click Heart/animator/root/Button_fb");
            // The button is only traced by its analytics line in Debug.Lines.
            Assert.Contains("Analytics HeartBaoard {ButtonClick=OnFbFriendRequest}", Debug.Lines);
            Assert.Null(At("Friends"));
            Do("click Heart/animator/root/Shop_heart/Button");
            Assert.Equal("NeedNotLives", PopWinManager.Instance.GetCurrentWind());
            Player.Instance.Life = 1;
            Player.Instance.Gold = 99;
            // With 1 heart and 99 gold, below the 100-gold price, the purchase opens NeedGold and
            // leaves Life and gold as they were.
            MainFrontController.Instance.OnHeartPurchaseClick();
            Do("click Heart/animator/root/Shop_heart/Button");
            Wait(1.1f);
            Assert.Equal("NeedGold", PopWinManager.Instance.GetCurrentWind());
            Assert.Equal(1, Player.Instance.Life);
            Assert.Equal(99, Player.Instance.Gold);
        }

        /// <summary>Plays level 1 from the map into Main, where the game's end-of-level callback is raised.</summary>
        void PlayLevelOne()
        {
            // Leaves the player in Main with 24900 gold and 4 hearts. The six-second wait gives
            // the level time to be dealt before a test raises the end-of-level callback.
            ToLobby();
            OpenMap();
            PlayLevelOneFromTheMap();
            Wait(0.1f);
            Wait(6);
        }

        [Fact]
        public void AWinShowsTheSuccessWindowPaysAndNextUnlocksTheNextLevelOnTheMap()
        {
            PlayLevelOne();
            // Arguments are win, score and a third amount. The Success window shows 200 as
            // Completion and 230 as All, 200 plus the 30, yet gold rises by 200 only.
            CardHandle.GameOverCallback(true, 4500, 30);
            Wait(5);
            Assert.Equal("LEVEL 1", Text("Success/animator/root/Level_Info/Text_Level"));
            Assert.Equal("4500", Text("Success/animator/root/Level_Info/Text_Score"));
            Assert.Equal("200", Text("Success/animator/root/Level_Info/Text_Completion"));
            Assert.Equal("230", Text("Success/animator/root/Level_Info/Text_All"));
            Assert.True(At("Success/SuccessStars1").activeSelf);
            Assert.Null(At("Success/SuccessStars2"));
            Assert.Equal(24900 + 200, Player.Instance.Gold);
            // A win on level 1 moves Player.Level on to 10010002.
            Assert.Equal(10010002, Player.Instance.Level);

            // Next returns to the Lobby with marker 1 unlocked and marker 2 still locked. It sets
            // CurrentLevel to the new level and opens that level's board straight away.
            Do("click Success/animator/root/Level_Info/Button_Next");
            Wait(3);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.True(Marker(1).Find("Unlock").gameObject.activeSelf);
            Assert.True(Marker(2).Find("Lock").gameObject.activeSelf);
            Assert.Equal(10010002, LocalDynamicData.GetInstance().CurrentLevel);
            // Next continues straight to the new level's board.
            Assert.Equal("2", Text("PlayBoard/animator/Level_Info/Text_Level"));
        }

        [Fact]
        public void CloseAfterAWinGoesToTheNextLevelOnTheMapWithoutItsBoard()
        {
            PlayLevelOne();
            CardHandle.GameOverCallback(true, 4500, 30);
            Wait(5);
            // Close also moves CurrentLevel on to level 2, but it leaves the board closed.
            Do("click Success/animator/root/Level_Info/Button_Close");
            Wait(3);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Equal(10010002, LocalDynamicData.GetInstance().CurrentLevel);
            Assert.Null(At("PlayBoard/animator"));
        }

        [Fact]
        public void ReplayAfterAWinChargesTheCostAndDealsTheLevelAgainOrAsksForGold()
        {
            PlayLevelOne();
            CardHandle.GameOverCallback(true, 4500, 30);
            Wait(5);
            // 99 gold is one short of the 100-gold replay, so NeedGold opens. Hiding it restores
            // an empty stack before the second attempt.
            Player.Instance.Gold = 99;
            Do("click Success/animator/root/Level_Info/Button_Replay");
            Assert.Equal("NeedGold", PopWinManager.Instance.GetCurrentWind());
            PopWinManager.Instance.HideWind(At("NeedGold"));
            Player.Instance.Gold = 1000;
            // With 1000 gold, replay charges 100 (to 900), closes every window and deals level
            // 10010001 again in Main.
            Do("click Success/animator/root/Level_Info/Button_Replay");
            Wait(1);
            Assert.Equal(900, Player.Instance.Gold);
            Assert.Equal(0, PopWinManager.Instance.WindCount());
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
            Assert.Equal(10010001, typeof(CardHandle).GetField("levelId", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CardHandle.Instance));
        }

        [Fact]
        public void ALossShowsTheFailWindowAndCloseGoesBackToTheSameLevelOnTheMap()
        {
            PlayLevelOne();
            // A loss shows the third argument, 10, as All on the Fail window.
            CardHandle.GameOverCallback(false, 0, 10);
            Wait(1);
            Assert.Equal("LEVEL 1", Text("Fail/animator/root/Level_Info/Text_Level"));
            Assert.Equal("10", Text("Fail/animator/root/Level_Info/Text_All"));
            // Closing after a loss rebuilds the 20-marker map. CurrentLevel stays at level 1 and
            // level 2 stays locked.
            Do("click Fail/animator/root/Level_Info/Button_Close");
            Wait(3);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.Equal(20, At(Maps).transform.childCount);
            Assert.Equal(10010001, LocalDynamicData.GetInstance().CurrentLevel);
            Assert.True(Marker(1).Find("Lock").gameObject.activeSelf);
        }

        [Fact]
        public void ASubscriberChestOfFewerThanTenCoinsIsPaid()
        {
            ToLobby();
            int gold = Player.Instance.Gold;
            // The chest as the top board opens it, with the subscription's coin count.
            MainFrontController.Instance.PopSubReward(5);
            Do("click SubReward/Button_ok");
            Wait(1);
            Assert.Equal(gold + 5, Player.Instance.Gold);
        }

        [Fact]
        public void SettingsSwitchesAreSavedAndRestoredOnTheNextStart()
        {
            ToLobby();
            const string Buttons = "CommonFront/Menu/Set/Button/skeletonRoot/root/All/button/";
            // Opening Set shows a Mask, and a click on that Mask closes the menu again.
            Do("click CommonFront/Menu/Set");
            Assert.True(At("CommonFront/Menu/Set/Mask").activeSelf);
            // Turning off music and sound switches the AudioManager flags and shows each button's
            // Close overlay.
            Do("click " + Buttons + "1/Button_1music");
            Do("click " + Buttons + "2/Button_2sound");
            Assert.False(AudioManager.Instance.MusicSwitch);
            Assert.True(At(Buttons + "2/Button_2sound/Close").activeSelf);
            Do("click CommonFront/Menu/Set/Mask");
            Assert.Null(At("CommonFront/Menu/Set/Mask"));

            // Restart and a fresh Lobby prove both switches were saved, because they come back off
            // with the Close overlay shown.
            Restart();
            ToLobby();
            Assert.False(AudioManager.Instance.MusicSwitch);
            Assert.False(AudioManager.Instance.SoundSwitch);
            Assert.True(At(Buttons + "1/Button_1music/Close").activeSelf);
        }

        [Fact]
        public void GuidePagesStepWithinTheirFourPages()
        {
            ToLobby();
            Do("click CommonFront/Menu/Set/Button/skeletonRoot/root/All/button/4/Button_4guide");
            Assert.Equal("Guide", PopWinManager.Instance.GetCurrentWind());
            // Left on the first page has no effect, and four Right clicks from page 1 stop at
            // Page_4, the last page.
            Do("click Guide/LeftBtn");
            for (int i = 0; i < 4; i++) Do("click Guide/RightBtn");
            Assert.NotNull(At("Guide/Page_4"));
            Assert.Null(At("Guide/Page_1"));
            Do("click Guide/CloseBtn");
            Assert.Equal(0, PopWinManager.Instance.WindCount());
        }

        [Fact]
        public void ContactOpensThePageAndTheMailAndCopiesTheId()
        {
            ToLobby();
            // Opened URLs are traced on Console.Error, so it is captured in a writer for the
            // asserts below.
            var log = new StringWriter();
            TextWriter err = Console.Error;
            Console.SetError(log);
            try
            {
                Do("click CommonFront/Menu/Set/Button/skeletonRoot/root/All/button/5/Button_5email");
                Do("click ContactUs/animator/root/HelpBTN");
                Wait(1);
                Do("click ContactUs/animator/root/EmailBTN");
                Do("click ContactUs/animator/root/CopyBTN");
            }
            finally
            {
                // Restored in finally so that later tests write to the real error stream even if a
                // click throws.
                Console.SetError(err);
            }
            // The help button opens an app link and then a web page, and the email button opens a
            // mailto link with the feedback subject.
            Assert.Contains("OpenURL: fb://page/000000000000000", log.ToString());
            Assert.Contains("OpenURL: https://www.facebook.com/Solitaire-TriPeaks-Lab-000000000000000/", log.ToString());
            Assert.Contains("OpenURL: mailto:feedback@support.example?subject=Solitaire%20TriPeaks%20FEEDBACK", log.ToString());
            // Copy puts the login user id on the system clipboard.
            Assert.Equal(LoginManager.UserId, GUIUtility.systemCopyBuffer);
        }

        [Fact]
        public void LoadingOverlayShowsAndHidesItselfAfterThreeSeconds()
        {
            ToLobby();
            // The overlay is the LoadingController's own object, inactive until PopLoadingWnd is
            // called.
            GameObject overlay = LoadingController.Instance.gameObject;
            Assert.False(overlay.activeSelf);
            MainFrontController.Instance.PopLoadingWnd();
            // Still shown at 2.9 s and hidden by 3.1 s, so it stays up for about three seconds.
            Wait(2.9f);
            Assert.True(overlay.activeSelf);
            Wait(0.2f);
            Assert.False(overlay.activeSelf);
        }

        [Fact]
        public void EditNameChargesARisingCostAndKeepsSaveCoveredWhileTheNameIsUnchanged()
        {
            ToLobby();
            Do("click CommonFront/Menu/Button_Profile");
            Do("click Profile/animator/root/Button_edit");
            // The first rename costs 100, and Button_gray covers save while the input still holds
            // the current name.
            Assert.Equal("Rename cost:100", Text("EditName/animator/root/Text_rename"));
            Assert.True(At("EditName/animator/root/Button_gray").activeSelf);
            Do("set EditName/animator/root/InputField Ace");
            Assert.Null(At("EditName/animator/root/Button_gray"));
            // The rename to Ace is charged: 25000 to 24900.
            Do("click EditName/animator/root/Button_save");
            Assert.Equal("Ace", Player.Instance.Name);
            Assert.Equal(24900, Player.Instance.Gold);

            Do("click Profile/animator/root/Button_edit");
            // The second rename costs 150, 50 more than the first. Typing the unchanged name Ace
            // brings the cover back.
            Assert.Equal("Rename cost:150", Text("EditName/animator/root/Text_rename"));
            Do("set EditName/animator/root/InputField Ace");
            Assert.True(At("EditName/animator/root/Button_gray").activeSelf);
            // A 19-character entry is cut to its first 16 characters.
            Do("set EditName/animator/root/InputField Abcdefghijklmnopqrs");
            Assert.Equal("Abcdefghijklmnop", At("EditName/animator/root/InputField").GetComponent<InputField>().text);
            // 149 gold is one short of 150, so save opens NeedGold and the name stays Ace.
            Player.Instance.Gold = 149;
            Do("click EditName/animator/root/Button_save");
            Assert.Equal("NeedGold", PopWinManager.Instance.GetCurrentWind());
            Assert.Equal("Ace", Player.Instance.Name);
        }

        [Fact]
        public void ProfileChoosesOnlyOwnedAvatarsAndBorders()
        {
            ToLobby();
            Do("click CommonFront/Menu/Button_Profile");
            Do("click Profile/animator/root/Button_photo");
            Transform photos = At("Photo/animator/root/PhotoScroll/Panel").transform;
            Transform borders = At("Photo/animator/root/BorderScroll/Panel").transform;
            // Four avatars are listed, and the first is locked, so a tap on it leaves IconId at
            // 20400002.
            Assert.Equal(4, photos.childCount);
            Assert.True(photos.GetChild(0).Find("Lock").gameObject.activeSelf);
            UnityEngine.EventSystems.EventSystem.Click(photos.GetChild(0).gameObject);
            Wait(0.1f);
            Assert.Equal(20400002, Player.Instance.IconId);

            // Owning avatar 20400003 and border 20410002 makes them selectable once the photo
            // window is reopened.
            DynamicData.GetInstance().UpdateItemData(20400003, 1, false);
            DynamicData.GetInstance().UpdateItemData(20410002, 1, false);
            Do("click Photo/animator/root/Button_close");
            Do("click Profile/animator/root/Button_photo");
            Wait(0.1f);
            // Child 2 is avatar 20400003 and border child 1 is 20410002. Picking them updates
            // Player, the HUD face (avatar_3) and the check mark.
            UnityEngine.EventSystems.EventSystem.Click(photos.GetChild(2).gameObject);
            Wait(0.1f);
            UnityEngine.EventSystems.EventSystem.Click(borders.GetChild(1).gameObject);
            Assert.Equal(20400003, Player.Instance.IconId);
            Assert.Equal(20410002, Player.Instance.BorderId);
            Assert.Equal("avatar_3", At("CommonFront/Menu/Button_Profile/Image_Face").GetComponent<Image>().sprite.name);
            Assert.True(photos.GetChild(2).Find("Image_check").gameObject.activeSelf);
        }
    }
}
