/*
 * Tests the shop, props, sale bundle, rewarded video and interstitial paths through the running
 * game, with purchases going through Billing.Store. Each store purchase fails unless its product
 * id was first approved with Store.Approve, so a test can check both an unpaid click and a paid
 * one. Grants are read back from Player, LocalDynamicData and DynamicData, and the purchase and ad
 * outcomes are read from the lines collected in Debug.Lines. Dispose resets the store before
 * Play's teardown, so no later boot finds a product already owned.
 */
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Billing;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// IDisposable is listed again so that the interface's Dispose maps to the new method below,
    /// not to Play's.
    /// </summary>
    public class ShopTests : Play, System.IDisposable
    {
        const string Gold = "Shop/animator/root/Gold/";

        /// <summary>The store forgets this test's purchases, so that no later start finds them owned.</summary>
        public new void Dispose()
        {
            // The store is reset before the base teardown quits the engine.
            Store.Reset();
            base.Dispose();
        }

        /// <summary>A sale bundle whose window runs now, stored over Init's offline default as the remote config would.</summary>
        static void StoreRunningSale()
        {
            long now = TimeUtil.GetTimeStamp();
            // The window runs from a minute ago to an hour ahead. A price of 1.99 against 9.99 is
            // shown as 80% off.
            PlayerPrefsUtility.SetT(new SaleBundle(9.99f, 1.99f, (now - 60) + "", (now + 3600) + "",
                "20000001|20300002", "500|2", 30, "tripeaks.bundle", string.Empty, 10020010, 10010005));
        }

        [Fact]
        public void GoldButtonOpensTheShopWithPacksAndSubscriptionFromTheConfig()
        {
            EnterLobby();
            Do("click CommonFront/Button_Gold");

            Assert.True(At(Gold + "GoldScroll").activeInHierarchy);
            Assert.Equal("1000", Text(Gold + "Shop_gold1/Text_count"));
            Assert.Equal("+20%", Text(Gold + "Shop_gold1/Text_sale"));
            Assert.Equal("$4.99", Text(Gold + "Shop_gold2/Button/Text_coin"));
            // Collects the count shown by each row of the scroll list, in order.
            string[] rows = At(Gold + "GoldScroll/Panel").transform.Cast<Transform>().Select(t => Text(Gold + "GoldScroll/Panel/" + t.name + "/Text_count")).ToArray();
            Assert.Equal(new[] { "10000", "20000", "50000", "100000" }, rows);
            Assert.Equal("$99.99", Text(Gold + "GoldScroll/Panel/GoldItem5/Button/Text_coin"));
            Do("click Shop/animator/root/Tab_sub");
            Assert.Equal("$2.99/week", Text("Shop/animator/root/Subscribe/Text_price"));
            Assert.Equal("RECEIVE 300 GOLD COINS DAILY", Text("Shop/animator/root/Subscribe/panel1/Text"));
        }

        [Fact]
        public void AnUnpaidPackGrantsNothingAndAPaidOneGrantsItsGoldOnceEvenAfterReopening()
        {
            EnterLobby();
            int gold = Player.Instance.Gold;
            Do("click CommonFront/Button_Gold");
            Do("click " + Gold + "Shop_gold1/Button");
            Assert.Equal(gold, Player.Instance.Gold);
            // Without approval the purchase reports failure for that product, and no gold and no
            // payer flag are recorded.
            Assert.Contains("PurchaseResult:False,tripeaks.gold1", Debug.Lines);
            Assert.Equal(0, LocalDynamicData.GetInstance().IsPayUser);

            Do("click Shop/animator/root/Button_close");
            Do("click CommonFront/Button_Gold");
            Store.Approve("tripeaks.gold1");
            // Approving twice still leads to a single grant below.
            Store.Approve("tripeaks.gold1");
            Do("click " + Gold + "Shop_gold1/Button");
            // The "1000" pack with "+20%" grants 1200.
            Assert.Equal(gold + 1200, Player.Instance.Gold);
            Assert.Equal(1, LocalDynamicData.GetInstance().IsPayUser);
        }

        [Fact]
        public void APaidSubscriptionUnlocksItsCardBackAndALapsedOneTakesItBack()
        {
            EnterLobby();
            Do("click CommonFront/Button_Gold");
            Do("click Shop/animator/root/Tab_sub");
            Store.Approve("tripeaks.subscription.weekly");
            Do("click Shop/animator/root/Subscribe/Button");
            Assert.Equal(1, LocalDynamicData.GetInstance().IsSubscriber);
            Assert.Equal(1, Player.Instance.SubscribeCounts);
            // The subscription grants card back 20500010 as a temporary item.
            Assert.Equal(1, DynamicData.GetInstance().GetItemData(20500010).isTemp);
            Assert.False(At("Shop/animator"));

            Player.Instance.CardBack = 20500010;
            // The lapse is sent through the same PurchaseResult callback with false.
            ShopController.Instance.PurchaseResult(false, "tripeaks.subscription.weekly");
            Assert.Equal(0, LocalDynamicData.GetInstance().IsSubscriber);
            // The lapse moves the active card back from 20500010 to 20500005 and clears the
            // temporary flag.
            Assert.Equal(20500005, Player.Instance.CardBack);
            Assert.Equal(0, DynamicData.GetInstance().GetItemData(20500010).isTemp);
        }

        [Fact]
        public void AStoreBoughtPropCountsOnlyWhenPaidAndTellsTheBuyerItsId()
        {
            EnterLobby();
            int bought = 0;
            // The callback receives the prop's id only after a paid purchase. Here it is not
            // approved, so both the count and bought stay 0.
            MainFrontController.Instance.PurchaseProps(20300001, id => bought = id);
            Assert.Equal(0, DynamicData.GetInstance().GetItemData(20300001).Count);
            Assert.Equal(0, bought);

            Store.Approve("tripeaks.lasergun");
            MainFrontController.Instance.PurchaseProps(20300001, id => bought = id);
            Assert.Equal(1, DynamicData.GetInstance().GetItemData(20300001).Count);
            Assert.Equal(20300001, bought);
        }

        [Fact]
        public void APropForGoldLowersGoldAndRaisesItsCountOrSendsToTheShopForGold()
        {
            EnterLobby();
            int gold = Player.Instance.Gold;
            int count = DynamicData.GetInstance().GetItemData(20300003).Count;
            MainFrontController.Instance.PopPropsWind(20300003);
            Assert.Equal("100", Text("Props/animator/root/Button_buy/Text"));
            Do("click Props/animator/root/Button_buy");
            // The price is 100, so one purchase costs exactly 100 and adds one item.
            Assert.Equal(gold - 100, Player.Instance.Gold);
            Assert.Equal(count + 1, DynamicData.GetInstance().GetItemData(20300003).Count);
            Assert.False(At("Props/animator"));

            // One short of the price: nothing is bought and the NeedGold window opens instead.
            Player.Instance.Gold = 99;
            MainFrontController.Instance.PopPropsWind(20300003);
            Do("click Props/animator/root/Button_buy");
            Assert.Equal(99, Player.Instance.Gold);
            Assert.Equal(count + 1, DynamicData.GetInstance().GetItemData(20300003).Count);
            Assert.True(At("NeedGold/animator"));
            Do("click NeedGold/animator/root/Button_shop");
            Assert.False(At("NeedGold/animator"));
            // NeedGold's shop button closes it and opens the shop's gold packs.
            Assert.True(At(Gold + "Shop_gold1"));
        }

        [Fact]
        public void AStoredSaleOpensWithItsCountdownOnTheHudAndOnlyAPaidBundleGrantsItsItemsOnce()
        {
            EnterLobby();
            // The restart happens after a first Lobby entry, so the sale is stored into a game
            // that has already started once.
            Restart();
            // StoreRunningSale runs in beforeTap, so the sale is in PlayerPrefs before the Lobby
            // builds its shop, sale window and hud button.
            EnterLobby(StoreRunningSale);
            Do("click Shop/animator/root/Button_close");
            Wait(1);
            Assert.Equal("$1.99", Text("Sale/animator/root/Text_price2"));
            Assert.Equal("80%", Text("Sale/animator/root/Text_off"));
            Assert.Equal("80%", Text("CommonFront/Menu/Button_Sale/ufo_little/ufo/root/Text_off"));
            string countdown = Text("CommonFront/Menu/Button_Sale/Text_SaleTimer");
            // After the one-second wait the countdown reads just under thirty minutes, and the
            // sale window shows the same text.
            Assert.StartsWith("29:5", countdown);
            Assert.Equal(countdown, Text("Sale/animator/root/Text_time"));
            Do("click CommonFront/Button_Gold");
            Assert.Equal("1.99", Text(Gold + "Shop_bundle/Text_price2"));
            Assert.Equal("+80%", Text(Gold + "Shop_bundle/Text_sale"));
            Assert.Equal(Text("CommonFront/Menu/Button_Sale/Text_SaleTimer"), Text(Gold + "Shop_bundle/Text_time"));
            Do("click Shop/animator/root/Button_close");

            int gold = Player.Instance.Gold;
            int jokers = DynamicData.GetInstance().GetItemData(20300002).Count;
            Do("click Sale/animator/root/Button_buy");
            // The unpaid buy grants nothing and leaves the sale window open.
            Assert.Equal(gold, Player.Instance.Gold);
            Assert.True(At("Sale/animator"));

            Store.Approve("tripeaks.bundle");
            Do("click Sale/animator/root/Button_buy");
            Assert.Equal(gold + 500, Player.Instance.Gold);
            // The paid buy grants the bundle's pairs by position: 500 of the first id and 2 of
            // 20300002.
            Assert.Equal(jokers + 2, DynamicData.GetInstance().GetItemData(20300002).Count);
            Assert.False(At("Sale/animator"));
            Wait(2);
            // After purchase the hud sale button is gone, and gold rises by no more than the one
            // bundle.
            Assert.False(At("CommonFront/Menu/Button_Sale"));
            Assert.Equal(gold + 500, Player.Instance.Gold);
        }

        [Fact]
        public void ARewardedVideoFromTheHudOrTheShopFindsNoAdAndShowsTheNoAdWindow()
        {
            EnterLobby();
            int gold = Player.Instance.Gold;
            Do("click Planet/Button_ad");
            // With no ad loaded, the window shows its no-ad text, not the over-count one.
            Assert.True(At("ADLimitPanel/animator/root/Text_noad"));
            Assert.False(At("ADLimitPanel/animator/root/Text_overcount"));
            Do("click ADLimitPanel/animator/root/Button_no");
            Assert.False(At("ADLimitPanel/animator"));

            Do("click CommonFront/Button_Gold");
            Do("click " + Gold + "Shop_ad/Button");
            Wait(1);
            Assert.True(At("ADLimitPanel/animator/root/Text_noad"));
            Assert.Equal(gold, Player.Instance.Gold);
            // The failed video pays nothing and does not count as played.
            Assert.Equal(0, PlayerPrefs.GetInt("AD_PLAY_COUNT", 0));
        }

        [Fact]
        public void AfterALevelTheInterstitialIsAskedForAndSkippedThenRestsForTheRulesSpacing()
        {
            EnterLobby();
            // The level is set so that CardHandle.GameOverCallback runs the game-over path for a
            // level where interstitials apply.
            Player.Instance.Level = 10010006;
            int[] asked = new int[4];
            for (int game = 0; game < 4; game++)
            {
                PopWinManager.Instance.ClearAllWind();
                // Only lines logged after this point are counted for this game.
                int before = Debug.Lines.Count;
                CardHandle.GameOverCallback(true, 100, 10);
                Wait(1);
                var lines = Debug.Lines.Skip(before).ToList();
                asked[game] = lines.Count(l => l.StartsWith("Interstitial "));
                // Each request is followed by one failure line, so a request is made and skipped.
                Assert.Equal(asked[game], lines.Count(l => l == "isSuccess:False"));
                Assert.True(At("Success/animator"));
            }
            // A request after the first game, then two games of rest, then a request again.
            Assert.Equal(new[] { 1, 0, 0, 1 }, asked);
        }
    }
}
