/*
 * Drives the started game through its reward windows (mailbox, daily login, achievements,
 * festival, subscriber chest, Facebook and friends boards, milestone wheel) by issuing clicks on
 * scene paths and then checking Player and DynamicData. Each test inherits Play's fresh boot on a
 * new data folder, then enters the Lobby, mostly through ToLobby. ToLobby can store a running
 * festival before the Lobby is built and insert mail rows during the wait before the tap, so the
 * Lobby's windows are built over that data. The mailbox is already open on arrival. Tests that
 * need a fresh build of a window reopen it through MainFrontController.
 */
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RewardsTests : Play
    {
        /// <summary>
        /// Root of the mailbox window. Tabs, list items and the content pane are addressed by
        /// appending their child paths to it.
        /// </summary>
        const string Mail = "EmailBox/animator/root/";

        /// <summary>Starts past the tutorial into the Lobby; a running festival, or a mail and a global mail, are stored first when asked.</summary>
        void ToLobby(bool festival = false, bool mail = false)
        {
            // The festival is stored before EnterLobby so that the Lobby reads a running window
            // when it first builds its guide and hud timer.
            if (festival)
            {
                long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                // The start is one day back and the next two values are seven and eight days
                // ahead, so now lies inside the window for the whole test.
                PlayerPrefsUtility.SetT(new FestivalTime((now - 86400).ToString(), (now + 7 * 86400).ToString(), (now + 8 * 86400).ToString()));
            }
            // The rows are inserted inside beforeTap, after the wait and before the tap, so they
            // are already in the database when the Lobby builds the mailbox.
            EnterLobby(() =>
            {
                if (!mail) return;
                // As the server sync stores them.
                DynamicData.Handle.Exec("INSERT INTO Email VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 1, "Welcome aboard", "A gift", "20000001|20300002", "500|1", "", "1765584000", "welcome");
                // Eight columns in the same order as the Email insert. The seventh value is the
                // end time that the purge test overwrites. It is left empty here, so this mail
                // survives the mailbox opening.
                DynamicData.Handle.Exec("INSERT INTO GlobalEmail VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 1, "Festival news", "Tools", "20300001", "1", "1765584000", "", "festival_news");
            });
        }

        /// <summary>
        /// Reads the held count for one item id from the live DynamicData. Claims and rewards are
        /// checked through this value.
        /// </summary>
        static int Count(int itemId)
        {
            return DynamicData.GetInstance().GetItemData(itemId).Count;
        }

        [Fact]
        public void MailboxListsSavedMailAndAClaimGrantsItsItemsOnce()
        {
            // Saved mail only; no festival is stored, so the Holiday guide stays absent.
            ToLobby(mail: true);
            // The stored festival window (2017) is over: no event guide.
            Assert.Null(At("Holiday"));
            Do("click " + Mail + "Tab_email");
            // Global mail and personal mail appear as separately named list items, Global_n and
            // Email_n.
            Assert.Equal("Festival news", Text(Mail + "Email/EmailScroll/Panel/Global_0/Text_title"));
            Assert.Equal("Welcome aboard", Text(Mail + "Email/EmailScroll/Panel/Email_0/Text_title"));

            Do("click " + Mail + "Email/EmailScroll/Panel/Email_0");
            // The mail pairs its ids and amounts by position, "20000001|20300002" with "500|1".
            // Gold ends at 25500 and the second id's count is 1.
            Do("click " + Mail + "Email/Email_content/Button");
            Assert.Equal(25500, Player.Instance.Gold);
            Assert.Equal(1, Count(20300002));
            // Claiming stamps ReceiveTime. The purge test later uses that stamp to tell claimed
            // mail from unclaimed mail.
            Assert.False(string.IsNullOrEmpty(DynamicData.GetInstance().GetEmailDatas()[0].ReceiveTime));
            Assert.Null(At(Mail + "Email/Email_content/Button"));

            Do("click " + Mail + "Email/EmailScroll/Panel/Global_0");
            Do("click " + Mail + "Email/Email_content/Button");
            // A claimed global mail is not changed in its table. Its key is recorded in
            // Player.EmailKey instead, and the key is what marks it as claimed.
            Assert.Equal("festival_news", Player.Instance.EmailKey);
            Assert.Equal(1, Count(20300001));
            // The granted tool is also shown in the collection window, with its count as "x1".
            Assert.Equal("x1", Text("Collection/animator/root/BundleScroll/Panel/Item_collect(Clone)/Text_count"));

            // Opened again, both mails are claimed: no claim button, nothing granted twice.
            MainFrontController.Instance.OnEmailClick();
            Do("click " + Mail + "Tab_email");
            Do("click " + Mail + "Email/EmailScroll/Panel/Email_0");
            Assert.Null(At(Mail + "Email/Email_content/Button"));
            Assert.Null(At(Mail + "emailMsg"));
            // Gold is still 25500, so reopening and reselecting paid nothing a second time.
            Assert.Equal(25500, Player.Instance.Gold);
        }

        [Fact]
        public void OpeningTheMailboxPurgesMailClaimedOverAWeekAgoAndGlobalMailPastItsEnd()
        {
            ToLobby(mail: true);
            Email mail = DynamicData.GetInstance().GetEmailDatas()[0];
            // Backdated eight days, which is past the one-week limit, so the opening purge treats
            // the mail as claimed long ago.
            mail.ReceiveTime = TimeUtil.GetTimeStampByDate(System.DateTime.Now.AddDays(-8)).ToString();
            DynamicData.GetInstance().UpdateEmail(mail);
            GlobalEmail news = DynamicData.GetInstance().GetGlobalEmails()[0];
            // An end time one minute in the past makes the global mail expired.
            news.EndTime = (TimeUtil.GetTimeStamp() - 60).ToString();
            DynamicData.GetInstance().Update(news);
            // The key of the expired global mail is set as claimed, to check that the purge
            // removes it from EmailKey too.
            Player.Instance.EmailKey = "festival_news";

            MainFrontController.Instance.OnEmailClick();
            Assert.Empty(DynamicData.GetInstance().GetEmailDatas());
            Assert.Empty(DynamicData.GetInstance().GetGlobalEmails());
            // The expired mail's key was the only one, so EmailKey becomes empty rather than null.
            Assert.Equal(string.Empty, Player.Instance.EmailKey);
        }

        [Fact]
        public void ClaimedGlobalMailKeysCountWholeAndAnExpiredOnesKeyLeavesTheOthersIntact()
        {
            // One minute in the past, so mail 1 has ended by the time the Lobby opens its mailbox.
            long ended = TimeUtil.GetTimeStamp() - 60;
            EnterLobby(() =>
            {
                // As the server sync stores them: "event" has ended, "news" is the only one not claimed.
                DynamicData.Handle.Exec("INSERT INTO GlobalEmail VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 1, "Old event", "Tools", "20300001", "1", "1765584000", ended.ToString(), "event");
                DynamicData.Handle.Exec("INSERT INTO GlobalEmail VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 2, "Event two", "Tools", "20300001", "1", "1765584000", "", "event_2");
                DynamicData.Handle.Exec("INSERT INTO GlobalEmail VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 3, "News", "A joker", "20300002", "1", "1765584000", "", "news");
                DynamicData.Handle.Exec("INSERT INTO GlobalEmail VALUES ($p0, $p1, $p2, $p3, $p4, $p5, $p6, $p7)", 4, "Big news", "A joker", "20300002", "1", "1765584000", "", "big_news");
                // EmailKey holds claimed keys joined by '|'. "event" is also the start of
                // "event_2", so removing it by substring would damage "event_2".
                Player.Instance.EmailKey = "event_2|event|big_news";
            });
            // The window that opened purged the ended mail and only its key.
            Assert.Equal("event_2|big_news", Player.Instance.EmailKey);
            Do("click " + Mail + "Tab_email");
            // The one unclaimed mail heads the list.
            Assert.Equal("News", At(Mail + "Email/EmailScroll/Panel").transform.GetChild(0).Find("Text_title").GetComponent<Text>().text);
            // Item names follow stored order, so Global_0 is id 2, which is claimed and shows no
            // claim button. Global_1 is "News".
            Do("click " + Mail + "Email/EmailScroll/Panel/Global_0");
            Assert.Null(At(Mail + "Email/Email_content/Button"));
            Do("click " + Mail + "Email/EmailScroll/Panel/Global_1");
            Assert.NotNull(At(Mail + "Email/Email_content/Button"));
            Do("click " + Mail + "Email/Email_content/Button");
            Assert.Equal(1, Count(20300002));
            // A new claim appends its key at the end of the list.
            Assert.Equal("event_2|big_news|news", Player.Instance.EmailKey);
        }

        [Fact]
        public void BatteriesBeyondFullLivesArriveAsANewMailBesideTheSavedOne()
        {
            ToLobby(mail: true);
            // testMission grants batteries while lives are already full.
            MainFrontController.Instance.testMission();
            // Lives stay capped at 5. The surplus is not lost but written as a new mail row.
            Assert.Equal(5, Player.Instance.Life);
            // The new mail takes ID 2 next to the saved mail 1.
            Assert.Equal(new[] { 1, 2 }, DynamicData.GetInstance().GetEmailDatas().Select(e => e.ID));
            MainFrontController.Instance.OnEmailClick();
            Do("click " + Mail + "Tab_email");
            Do("click " + Mail + "Email/EmailScroll/Panel/Email_1");
            Do("click " + Mail + "Email/Email_content/Button");
            // Claiming that mail raises lives from 5 to 7, above the cap that testMission
            // respected.
            Assert.Equal(7, Player.Instance.Life);
        }

        [Fact]
        public void DailyLoginShowsSevenDaysAndTodaysGiftIsClaimedOnce()
        {
            ToLobby();
            Do("click " + Mail + "Tab_daily");
            // The tiles are Day1 to Day7, labelled "DAY 1" to "DAY 7".
            Assert.Equal(Enumerable.Range(1, 7).Select(d => "DAY " + d), Enumerable.Range(1, 7).Select(d => Text(Mail + "DailyGift/Panel/Day" + d + "/Text")));
            Assert.Equal("20", Text(Mail + "DailyGift/Panel/Day1/Text_count"));
            Assert.Equal("1 Rabbit Joker", Text(Mail + "DailyGift/Panel/Day2/Text_card"));

            // Day2 is refused because Day1 has not been claimed. GiftDays stays 0.
            Do("click " + Mail + "DailyGift/Panel/Day2");
            Assert.Equal(0, Player.Instance.GiftDays);
            Do("click " + Mail + "DailyGift/Panel/Day1");
            Assert.Equal(1, Player.Instance.GiftDays);
            // After Day1, DailyId points to the next tile, and DailyTime set to today is what
            // blocks a second claim.
            Assert.Equal(2, Player.Instance.DailyId);
            Assert.True(TimeUtil.IsSameDay(Player.Instance.DailyTime));
            // Day1's "20" has been paid as gold.
            Assert.Equal(25020, Player.Instance.Gold);
            // Once today's gift is claimed, the daily tab is no longer offered.
            Assert.Null(At(Mail + "Tab_daily"));

            // The same day the next tile is refused.
            MainFrontController.Instance.OnEmailClick();
            Assert.True(At(Mail + "DailyGift/Panel/Day1/Image_check").activeSelf);
            Do("click " + Mail + "DailyGift/Panel/Day2");
            Assert.Equal(1, Player.Instance.GiftDays);
            Assert.Equal(2, Player.Instance.DailyId);
            Assert.Equal(25020, Player.Instance.Gold);
            // Day2's card was not granted, so its item count is still 0.
            Assert.Equal(0, Count(20300002));
        }

        [Fact]
        public void AchievementRaisedByAWonLevelIsClaimedOnceAndTabsShowEachType()
        {
            ToLobby();
            // A won level stores its score as CardHandle's SaveHighScore does.
            DynamicData.GetInstance().InsertHighScore(new Highscore(0, 10010001, 20000, 60f));
            DynamicData.GetInstance().calculateStars();
            Do("click CommonFront/Menu/Button_Profile");
            Do("click Profile/animator/root/Button_achieve");
            Transform panel = At("Achieve/animator/root/AchiScroll/Panel").transform;
            // The fifth row is the total-score achievement, met exactly: 20000 of 20000.
            Transform row = panel.GetChild(4);
            Assert.Equal("Score 20000 points in total", row.Find("Text_des").GetComponent<Text>().text);
            Assert.Equal("20000/20000", row.Find("Text_process").GetComponent<Text>().text);
            // The first row's claim button is hidden because that achievement is not met.
            Assert.False(panel.GetChild(0).Find("Button_claim").gameObject.activeSelf);

            // Claimed while the list still scrolls to the row: paid once, and the row moves on.
            int gold = Player.Instance.Gold;
            // EventSystem.Click is called on the button object itself, so the claim happens while
            // the list is still moving to the row.
            EventSystem.Click(row.Find("Button_claim").gameObject);
            Wait(0.1f);
            // A single payment of 100. Wait(0.1f) gives a second payment time to show up if there
            // were one.
            Assert.Equal(gold + 100, Player.Instance.Gold);
            Assert.Equal(1, DynamicData.GetInstance().GetAchievementDataById(5).Level);
            row = panel.GetChild(4);
            // The claimed row moves on to the next tier, 100000 points, which is not yet reached,
            // so its button is hidden.
            Assert.Equal("Score 100000 points in total", row.Find("Text_des").GetComponent<Text>().text);
            Assert.False(row.Find("Button_claim").gameObject.activeSelf);

            // Waits for the scroll and claim animation to settle before switching tabs.
            Wait(1);
            Do("click Achieve/animator/root/Tab_2");
            Wait(0.1f);
            // Tab_2 rebuilds the same panel with the second type's three achievements.
            Assert.Equal(new[] { "Reach a streak of 5", "Clear a timed level in 90 seconds", "Clear a level using 15 cards" },
                panel.Cast<Transform>().Select(t => t.Find("Text_des").GetComponent<Text>().text));
        }

        /// <summary>
        /// The first task row in the festival window's task list.
        /// </summary>
        const string Task = "HolidayPanel/animator/TaskPanel/TaskScroll/Panel/GoldItem0/";

        /// <summary>Plays the festival's levels to the end as CardHandle's level end does, won or lost.</summary>
        static void PlayFestivalLevels(params bool[] won)
        {
            // Levels is a '|' list of level ids in play order. The won array must not be longer
            // than it, or the indexing throws.
            string[] levels = DynamicData.GetInstance().GetFestivalByPlanet(10010000).Levels.Split('|');
            for (int i = 0; i < won.Length; i++)
            {
                // CurrentLevel is set first because ProcessFestival records the result against the
                // level currently set.
                LocalDynamicData.GetInstance().CurrentLevel = int.Parse(levels[i]);
                DynamicData.GetInstance().ProcessFestival(won[i]);
            }
        }

        [Fact]
        public void RunningFestivalShowsItsGuideAndTasksAndWonLevelsFillABoxOpenedOnce()
        {
            ToLobby(true);
            Assert.NotNull(At("CommonFront/ScorllList/Content2/Panel/2/Image/topTime/Text_timer"));
            Do("click Holiday/animator/root/Button_go");
            // Nothing is played yet: 0 of the 3 levels, and a reset price of 200.
            Assert.Equal("0/3", Text(Task + "Text_process"));
            Assert.Equal("200", Text(Task + "Button_reset/Text_cost"));

            PlayFestivalLevels(true, true, true);
            // Each won level adds one 20600001, so three wins give 3.
            Assert.Equal(3, Count(20600001));
            // The window is reopened so that it rebuilds with the new state.
            MainFrontController.Instance.OnHolidayClick();
            Wait(0.1f);
            Assert.Equal("3/3", Text(Task + "Text_process"));
            int gold = Player.Instance.Gold;
            Do("click HolidayPanel/animator/Button_1");
            // The second click on the same box pays nothing: gold rises by 500 only once.
            Do("click HolidayPanel/animator/Button_1");
            Assert.Equal(gold + 500, Player.Instance.Gold);
            Assert.Equal(2, Count(20300003));
            // IsFinish is 1 once the box has been opened.
            Assert.Equal(1, DynamicData.GetInstance().GetFestivalByPlanet(10010000).IsFinish);

            // Every box is open, so the Santa gift follows.
            Wait(4);
            // 4 seconds later a further 2000 arrives, for 2500 over the earlier gold, along with
            // two more items.
            Assert.Equal(gold + 2500, Player.Instance.Gold);
            Assert.Equal(1, Count(20500008));
            Assert.Equal(1, Count(30000001));
        }

        [Fact]
        public void FestivalLevelsPlayedOutShortOfToolsShowTheSideBannerAndThePaidResetCostsGold()
        {
            ToLobby(true);
            Do("click Holiday/animator/root/Button_go");
            // Clears open pop-ups so that windows raised by the level results can be checked
            // alone.
            PopWinManager.Instance.ClearAllWind();
            // One loss and two wins leave the levels played out with 2 of the 3 tools.
            PlayFestivalLevels(false, true, true);
            // The banner waits for the tool's collection window to close.
            Wait(3.5f);
            // The side banner shows that shortfall, 2/3, and offers the reset for 200.
            Assert.Equal("2/3", Text("BroadSide/root/Text_process"));
            Assert.Equal("200", Text("BroadSide/root/Button_reset/Text_coin"));

            MainFrontController.Instance.OnHolidayClick();
            Wait(0.1f);
            // With every level played, the task row offers no go button.
            Assert.Null(At(Task + "Button_go"));
            int gold = Player.Instance.Gold;
            Do("click " + Task + "Button_reset");
            Do("click Reset/animator/root/Button_ok");
            Wait(0.1f);
            // The reset takes exactly 200 gold, clears each level's state to 0, and keeps the 2
            // tools already earned.
            Assert.Equal(gold - 200, Player.Instance.Gold);
            Assert.Equal("0|0|0", DynamicData.GetInstance().GetFestivalByPlanet(10010000).State);
            Assert.Equal(2, Count(20600001));
            // After the reset the levels can be played again.
            Assert.NotNull(At(Task + "Button_go"));
        }

        [Fact]
        public void SubscriberChestPaysOncePerDayAndTheFacebookRewardStaysLockedWhileNotSignedIn()
        {
            // A paid weekly subscription: the store owns it and the game has stored it.
            Billing.Store.Approve("tripeaks.subscription.weekly");
            // Approve first, then Purchase, so the store holds the subscription as owned before
            // the game starts checking it.
            Billing.Store.Purchase("tripeaks.subscription.weekly");
            PlayerPrefs.SetInt("IS_SUBSCRIBER", 1);
            try
            {
                Subscribed();
            }
            finally
            {
                // Runs even when an assertion in Subscribed fails, so the owned subscription does
                // not carry over to later tests.
                Billing.Store.Reset();
            }
        }

        void Subscribed()
        {
            ToLobby();
            // The level is raised before the mailbox is closed, so the Facebook reward window that
            // follows is built at that level.
            Player.Instance.Level = 10020010;
            // Closing the mailbox that opened on arrival brings up the Facebook reward window.
            Do("click " + Mail + "Button_close");
            Assert.Equal(new[] { "x500", "x2" }, At("FBReward/animator/root/BundleScroll/Panel").transform.Cast<Transform>().Select(t => t.Find("Text_count").GetComponent<Text>().text));
            // There is no collect button while the player is not signed in.
            Assert.Null(At("FBReward/animator/root/Button_collect"));
            int gold = Player.Instance.Gold;
            Do("click FBReward/animator/root/Button_connect");
            Wait(0.5f);
            Assert.NotNull(At("NetworkLost"));
            // The failed connect shows the network window and leaves both the bind flag and gold
            // unchanged.
            Assert.Equal(0, Player.Instance.EverBindFB);
            Assert.Equal(gold, Player.Instance.Gold);

            Wait(0.1f);
            // The subscriber chest in the hud scroll list.
            Do("click CommonFront/ScorllList/Content2/Panel/2/Image");
            Assert.Equal("300", Text("SubReward/Text_coin"));
            Do("click SubReward/Button_ok");
            Wait(1);
            Assert.Equal(gold + 300, Player.Instance.Gold);
            // SubCltNums counts the chests collected. SubscribeTime set to today is what refuses a
            // second chest on the same day.
            Assert.Equal(1, Player.Instance.SubCltNums);
            Assert.True(TimeUtil.IsSameDay(Player.Instance.SubscribeTime));
            Wait(0.1f);
            Do("click CommonFront/ScorllList/Content2/Panel/2/Image");
            // A second tap the same day opens the window without a chest.
            Assert.Null(At("SubReward/chest"));
        }

        [Fact]
        public void FriendsBoardListsSavedFriendsAndInvitingThemGivesALifeEach()
        {
            ToLobby();
            // Clears pop-ups so the board's absence is checked on an empty stack.
            PopWinManager.Instance.ClearAllWind();
            // Not signed in to Facebook: the board's button asks for a login instead.
            MainFrontController.Instance.OnFacebookRequestClick();
            Assert.Null(At("Friends"));

            // Friends as the Facebook friend sync stores them; the board as a signed-in player opens it.
            DynamicData.Handle.Exec("INSERT INTO FriendAll VALUES ($p0, $p1, $p2)", 1, "1001", 0);
            DynamicData.Handle.Exec("INSERT INTO FriendAll VALUES ($p0, $p1, $p2)", 2, "1002", 0);
            // The board is built by hand from its prefab and renamed to drop the "(Clone)" suffix,
            // so paths starting with "Friends" find it.
            GameObject board = Object.Instantiate(Resources.Load("prefab/UI/Friends") as GameObject);
            board.name = "Friends";
            // Init fills the list from the two FriendAll rows just inserted.
            board.AddComponent<FriendBoradController>().Init();
            Assert.Equal(2, At("Friends/animator/ListScroll/Panel").transform.childCount);

            int life = Player.Instance.Life;
            Do("click Friends/animator/ListScroll/Panel/Item_friend(Clone)");
            // "#2" picks the second sibling with the same name, so both friends are selected.
            Do("click Friends/animator/ListScroll/Panel/Item_friend(Clone)#2");
            Do("click Friends/animator/Button_inviteall");
            // Inviting all gives one life per selected friend, so 2 here.
            Assert.Equal(life + 2, Player.Instance.Life);
        }

        /// <summary>The click on a milestone marker of planet 1's level map (1 is the first), its tap opening the wheel.</summary>
        static string Stone(int n)
        {
            // "#n" picks the nth marker with this clone name, counted from 1.
            return "click Planet/MapCanvas/MapScroll/Panel/Item/LevelMap/MileStone/Item_stone(Clone)#" + n;
        }

        [Fact]
        public void AReachedMilestoneOffersOneSpinWhosePrizeIsGrantedAndADuplicatePaidAsGold()
        {
            ToLobby();
            PopWinManager.Instance.ClearAllWind();
            // This level reaches the first two markers but not the third.
            Player.Instance.Level = 10010010;
            Do("click Planet/PlanetScroll/Panel/Item_chapter(Clone)");
            Wait(2);
            Do(Stone(3));
            // An unreached milestone does not open the wheel.
            Assert.Null(At("Wheel"));

            Do(Stone(1));
            // Slot 1 shows its prize, 50.
            Assert.Equal("50", Text("Wheel/Wheel/1/Text"));
            // Seed 35 draws slot 8, the Explorer avatar (weight 5 of 100).
            Random.InitState(35);
            Do("click Wheel/Button_spin");
            // 3.2 seconds lets the spin finish and its prize be granted.
            Wait(3.2f);
            Assert.Equal(1, Count(20400003));
            // Spun once: the map built again (back to the planets and in) takes no tap on the marker, so the wheel is not set up anew.
            Do("click CommonFront/Menu/Button_Map");
            Do("click Planet/PlanetScroll/Panel/Item_chapter(Clone)");
            Wait(2);
            Do(Stone(1));
            // The rebuilt map keeps the spent spin: the wheel opens with its spin button disabled.
            Assert.False(At("Wheel/Button_spin").GetComponent<Button>().interactable);

            // The next milestone draws the avatar again: owned, so half its price is paid in gold.
            int gold = Player.Instance.Gold;
            Do(Stone(2));
            // The same seed again draws the same avatar at the second marker.
            Random.InitState(35);
            Do("click Wheel/Button_spin");
            Wait(3.2f);
            // The avatar is already owned, so half its price, 250, is shown and paid in gold.
            Assert.Equal("250", Text("WheelReward/Text_coin"));
            Do("click WheelReward/Button_ok");
            Assert.Equal(gold + 250, Player.Instance.Gold);
            // The avatar count stays 1: the duplicate became gold and not a second item.
            Assert.Equal(1, Count(20400003));
        }
    }
}
