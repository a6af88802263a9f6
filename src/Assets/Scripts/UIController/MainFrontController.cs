/*
 * Drives the game's persistent front-end layer. One instance survives scene loads and mirrors
 * Player values (gold, avatar, border, sale time) into the top UI through registered callbacks.
 * Most popups are opened by instantiating their prefab once and passing it to PopWinManager. On
 * load it runs a chain of popups: the festival notice, the daily email on a new day, subscription
 * or shop, the Facebook reward, then the timed sale. Sale, shop-sale, festival and festival-reset
 * countdowns run as one-second coroutines, each guarded by a flag against a second loop, and scene
 * switching and the rewarded-ad flow also pass through here.
 */
using Assets.PeltaLor.advertise;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.ironsrc;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.SDKController;
using Assets.Scripts.UIController.popwind;
using Assets.Scripts.Utils;
using DG.Tweening;
using Firebase.Auth;
using Facebook.Unity;
using Framework.SQLite3;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Player = Framework.SQLite3.Player;

namespace Assets.Scripts.UIController
{
    public class MainFrontController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake. Later copies destroy themselves in Awake, so static
        /// callers reach that first, scene-surviving object.
        /// </summary>
        public static MainFrontController Instance = null;
        
        public float SettingMoveSpeed;
        /// <summary>
        /// Set false in InitUI and true by EnterMap.
        /// </summary>
        public bool IsMap;
        /// <summary>
        /// Seconds left until the festival EndTime. FestivalWind sets it to EndTime minus now, and
        /// UpdateFestivalTime lowers it by one each second.
        /// </summary>
        private long festivalTime;
        /// <summary>
        /// Sale settings read from PlayerPrefs. StartLoad stores a built-in default when none
        /// exists, and CheckSale reloads the field if it is still null. Its FBLevel also gates the
        /// Facebook reward popup in CheckFbReward.
        /// </summary>
        private SaleBundle saleBundle;
        private long coolTimes = 0;

        /// <summary>
        /// Each of these three flags is true while its countdown coroutine loops, so the starter
        /// methods launch a loop only when none is running. A running loop picks up a new value
        /// written to its shared time field.
        /// </summary>
        private bool isCountDown = false;
        private bool isCountSale = false;
        private bool isShopSale = false;
        /// <summary>
        /// Remaining seconds for the sale and shop-sale countdowns. Writing these fields retimes a
        /// loop that is already running, and a negative value ends it on its next check.
        /// </summary>
        private long saleTime = 0;
        private long shopTime = 0;

        /// <summary>
        /// Chooses which mask SetMask(true) fades in. OnWheelClick and PopSubReward raise it only
        /// around their own OpenWind call.
        /// </summary>
        private bool isTopMask = false;
        private GameObject mask;
        private GameObject topMask;

        private Transform menu;
        /// <summary>
        /// The window fields below start null and are filled on first open by GenerateObjUi through
        /// a ref parameter, then reused on every later open. shop is the exception: InitUI takes it
        /// from the scene.
        /// </summary>
        private GameObject heart;
        private GameObject profile;
        private GameObject achieve;
        private GameObject photo;
        private GameObject editName;

        private GameObject emailBox;
        private GameObject guideBoard;
        private GameObject playBoard;

        private GameObject fail;

        private GameObject success;
        private GameObject quitTool;
        private GameObject friends;
        private GameObject share;
        private GameObject needGold;
        private GameObject shop;
        private GameObject needNotLives;
        private GameObject networkError;
        private GameObject SYN_Loading;
        private GameObject optionBtn;
        private GameObject props;
        private GameObject contactUs;
        private GameObject satellite;
        private GameObject sale;
        private GameObject rate;
        private GameObject fbreward;
        private GameObject collection;
        private GameObject holidayTask;
        private GameObject reset;
        private GameObject holidayPanel;
        private GameObject makeSureCost;
        private GameObject broadSide;
        private GameObject wheel;
        private GameObject wheelReward;
        private GameObject subReward;
        private GameObject adBackground;

        private GameObject buttonMap;
        private GameObject buttonSale;
        private GameObject buttonGold;

        private GameObject borderTop;
        private Text textGold;
        private Text textSaleTimer;
        private Text saleOff;
        /// <summary>
        /// Profile button dot, shown or hidden by UpdateAchi with the bool it receives for
        /// PlayerEnum.AchiList.
        /// </summary>
        private GameObject achiIcon;
        /// <summary>
        /// One entry per achievement type 1 to 3, built by CheckAchievement. Each entry counts the
        /// levels at or above every achievement's stored Level whose threshold is already met.
        /// </summary>
        private List<int> achiNewList;
        private Image topFace;

        private GameObject planet;
        /// <summary>
        /// End points for PlayEffect particles: the "Effect" particle flies to goldTarget, and any
        /// other name flies to heartTarget.
        /// </summary>
        private Transform goldTarget;
        private Transform heartTarget;

        /// <summary>
        /// Video ad player used by PlayAd; InitUI takes it from a scene object.
        /// </summary>
        private GPVideoAd gpVideoAd;
        /// <summary>
        /// Caller's reward action, held between PlayAd and AdSuc. There is a single slot, so a
        /// second PlayAd before the result replaces the first action.
        /// </summary>
        private System.Action adCallback;
        /// <summary>
        /// isFestStop makes UpdateResetTime leave its loop on the next tick. isFestCount is true
        /// while that loop runs and keeps CountResetTimer and FestivalWind from starting another.
        /// </summary>
        private bool isFestStop = false;
        private bool isFestCount = false;

        /// <summary>
        /// The first instance keeps itself across scenes, builds its references and runs the full
        /// load. A later copy removes itself and re-enables the kept instance instead. Coming from
        /// the Init scene, the kept instance reruns the full load with its popups; from any other
        /// scene it only runs StartLoad.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitUI();
                AwakeLoad();
            }
            else
            {
                Destroy(gameObject);

                // Destroy takes effect at the end of the frame, so these lines still run. They act
                // on the kept Instance, not on this copy.
                Instance.SetCommonfrontActive(true);
                if (GameSceneManager.Instance.PreSceneStr.Equals(Constants.Scene.Init.ToString()))
                    Instance.AwakeLoad();
                else Instance.StartLoad();
            }
        }
        /// <summary>
        /// 初始化各个component.
        /// </summary>
        private void InitUI()
        {
            // GameObject.Find only sees active objects, so "PeltaLor", "Planet" and "Shop" must be
            // active in the scene when this runs.
            gpVideoAd = GameObject.Find("PeltaLor").GetComponent<GPVideoAd>();
            // Cached here, but other methods look "Planet" up again by name whenever this
            // reference is null, as after a scene change destroys it.
            planet = GameObject.Find("Planet");
            mask = transform.Find("Mask").gameObject;
            topMask = transform.Find("MaskTop").gameObject;
            menu = transform.Find("Menu");
            // The shop window is a scene object, so OnGoldPurchaseClick does not instantiate the
            // Shop prefab while this reference is alive.
            shop = GameObject.Find("Shop").gameObject;

            buttonMap = menu.Find("Button_Map").gameObject;

            buttonSale = menu.Find("Button_Sale").gameObject;
            // The sale button opens the same popup that CheckSale opens on its own, with no
            // callback.
            buttonSale.GetComponent<Button>().onClick.AddListener(() => { OnSaleClick(); });
            // Top scroll bar whose TopScrollController holds the mail, holiday and subscription
            // items, each addressed by an integer code.
            borderTop = transform.Find("ScorllList").gameObject;
            textSaleTimer = buttonSale.transform.Find("Text_SaleTimer").GetComponent<Text>();
            saleOff = buttonSale.transform.Find("ufo_little/ufo/root/Text_off").GetComponent<Text>();

            achiIcon = menu.Find("Button_Profile/redIcon").gameObject;
            topFace = menu.Find("Button_Profile/Image_Face").GetComponent<Image>();

            buttonGold = transform.Find("Button_Gold").gameObject;
            goldTarget = buttonGold.transform.Find("Image_Gold");
            textGold = buttonGold.transform.Find("Text_Gold").GetComponent<Text>();

            // Starts in the non-map state. LoadMapScene sets this animator bool, the planet and
            // game methods clear it, and RefreshMapProps and EnterMapAni read it to tell whether
            // the map is showing.
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            IsMap = false;
            buttonGold.GetComponent<Button>().onClick.AddListener(() => { OnGoldPurchaseClick(); });
        }

        /// <summary>
        /// Runs the full load. It recalculates stars, then runs StartLoad, then starts the
        /// achievement scan and the popup chain.
        /// </summary>
        public void AwakeLoad()
        {
            DynamicData.GetInstance().calculateStars();
            StartLoad();
            // These coroutines start after StartLoad because its StopAllCoroutines would cancel
            // anything started earlier.
            StartCoroutine(CheckAchievement());
            DynamicData.GetInstance().JudgeLevel();
            StartCoroutine(WindLogic());
        }

        /// <summary>
        /// Runs once, on the kept instance only, because copies destroy themselves in Awake. It
        /// adds the mail item to the top bar, and CheckEmailState then decides whether its icon is
        /// lit.
        /// </summary>
        public void Start()
        {
            borderTop.GetComponent<ScrollView.TopScrollController>().ChangeItem((int)Constants.TopItem.Mail, true);
            //判断邮件状态
            CheckEmailState();
        }
        /// <summary>
        /// 主界面弹窗处理逻辑
        /// </summary>
        /// <returns>The logic.</returns>
        public IEnumerator WindLogic()
        {
            // Waits 0.5 s normally, or 4.5 s when a new planet was both opened and entered.
            // FestivalWind then starts the popup chain.
            float waitTime = 0.5f;
            if (Constants.open_new_planet && Constants.enter_new_planet)
                waitTime = 4.5f;

            yield return new WaitForSeconds(waitTime);
            FestivalWind();
        }
        /// <summary>
        /// 初始化界面数据.
        /// </summary>
        public void StartLoad()
        {
            // 获取最新关卡数据
            if (LocalDynamicData.GetInstance().CurrentLevel < Constants.LEVEL_1) {
                // Both the local current level and the player level are raised to LEVEL_1 whenever
                // they are stored below it.
                LocalDynamicData.GetInstance().CurrentLevel = Constants.LEVEL_1;
            }
            if (Player.Instance.Level < Constants.LEVEL_1) {
                Player.Instance.Level = Constants.LEVEL_1;
            }
            // This stops every running countdown on this component. The isCountSale, isShopSale
            // and isCountDown guards are cleared right after, because the coroutines that would
            // have cleared them are gone.
            StopAllCoroutines(); //停止这个类的所有协程
            isCountSale = false;
            isShopSale = false;
            isCountDown = false;
            // The saleBundle field is reloaded on every StartLoad. When nothing is stored, a
            // built-in default is created and written back, so later reads in CheckSale and
            // CountSaleTimer find one.
            saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle == null) { // 初始化底下标记的数据.
                saleBundle = new SaleBundle(20.78f, 1.99f, "1508732400", "1508908800",
                    "20000001|20300002|20300003|20500003", "280|2|2|1", 30, string.Empty, string.Empty, 10020010, 10010005);
                PlayerPrefsUtility.SetT<SaleBundle>(saleBundle);
            }
            // A default festival window is stored the same way. FestivalWind, CheckFestivalState,
            // CountResetTimer and EnterMap all return early or skip their work when no festival
            // window is stored.
            if (PlayerPrefsUtility.GetT<FestivalTime>() == null)
            {
                PlayerPrefsUtility.SetT<FestivalTime>(new FestivalTime("1513918800", "1514782800", "1514955600"));
            }

            //自动获取facebook图片
            if (Player.Instance.IconId == 0)
            {
                // With no icon chosen, tries the saved Facebook id as the avatar. FbLoginSuccess
                // does nothing unless the Facebook SDK reports a login.
                FbLoginSuccess(string.Empty, PlayerPrefs.GetString("facebook_id"));
            }

            // Calls the change handlers with the old value equal to the new one. This paints the
            // gold text, avatar and border at once instead of waiting for a value change.
            UpdateGold(Player.Instance.Gold, Player.Instance.Gold);
            UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
            UpdateBorder(Player.Instance.BorderId, Player.Instance.BorderId);

            // Cleared because StopAllCoroutines above also ended any UpdateResetTime loop. Without
            // this, the flag would stay true and CountResetTimer could never restart the reset
            // countdown.
            isFestCount = false;

            // Remote festival times are only fetched when there is a signed-in Firebase user and a
            // remote database.
            if (LoginManager.Instance.CurFirebaseUser != null && RemoteDbManager.Instance.Rdb != null)
            {
                //先去更新一下节日的时间
                DataSynconizer.Instance.UpdateFestivalTime();
            }

            // Restarts the item reset countdown, then the one-frame holiday icon check. The
            // festival countdown and sale countdown follow below.
            CountResetTimer();
            StartCoroutine(CheckFestivalState());
            // The festival countdown stopped above goes on from where it was.
            if (festivalTime > 0)
                StartCoroutine(UpdateFestivalTime());
            // This only resumes a sale that is already active. Opening the sale popup is left to
            // CheckSale at the end of the popup chain.
            CountSaleTimer();
            PeltaLorLog.Instance.RequestUserType();
            // Invoke with zero delay runs DelayCheckSub later from Unity's update loop instead of
            // inside StartLoad.
            Invoke("DelayCheckSub", 0.0f);
        }

        void DelayCheckSub()
        {
            InAppPurchaseSup.Instance.CheckSubcription();
        }
        
        public void testMission()
        {
            ClaimUtil.ClaimMission(20000011, 2, "Mission");
        }

        /// <summary>
        /// Adds an empty top item with code 3, the code CheckSubscribeState uses for the
        /// subscription icon, and lights that icon.
        /// </summary>
        public void AddSubscriptionToTop()
        {
            borderTop.GetComponent<ScrollView.TopScrollController>().AddEmptyItem(3);
            Instance.SetTopIconActive(3, true);
        }

        /// <summary>
        /// Updates festival state and UI from the stored window. When isContinue is true it also
        /// moves on to the daily popups.
        /// </summary>
        private void FestivalWind(bool isContinue = true)
        {
            FestivalTime festTime = PlayerPrefsUtility.GetT<FestivalTime>();
            if (festTime == null)
            {
                return;
            }
            bool needPop = false;
            // Stored times are numeric strings; long.Parse throws if one is not, which aborts the
            // rest of the chain.
            long startTime = long.Parse(festTime.StartTime);
            long endTime = long.Parse(festTime.EndTime);
            long lastTime = long.Parse(festTime.LastTime);
            long curTime = TimeUtil.GetTimeStamp();
            // There are three windows: StartTime to EndTime is running, EndTime to LastTime is
            // closing, and anything else is off. Example: start 1000, end 2000, last 3000. Now
            // 1500 gives festivalTime 500 and the running branch; now 2500 gives the closing
            // branch.
            if (curTime >= startTime && curTime <= endTime)
            {
                festivalTime = endTime - curTime;
                // A countdown starts only if none runs. Otherwise the running loop continues from
                // the festivalTime just set.
                if (!isCountDown)
                    StartCoroutine(UpdateFestivalTime());

                string festEnterTime = LocalDynamicData.GetInstance().FestActiveTime;
                long enterTime;
                // A stored entry time older than StartTime means this festival has not been
                // entered yet. In that case now is stored, the holiday task popup is queued, and
                // the item reset timer starts if it is not counting. A value that does not parse
                // skips all of this.
                if (long.TryParse(festEnterTime, out enterTime))
                {
                    if (curTime > enterTime && enterTime < startTime)
                    {
                        needPop = true;
                        enterTime = curTime;
                        LocalDynamicData.GetInstance().FestActiveTime = enterTime + string.Empty;
                        if (!isFestCount)
                        {
                            CountResetTimer();
                        }
                    }
                }
                borderTop.GetComponent<ScrollView.TopScrollController>().ChangeItem((int)Constants.TopItem.Holiday, true);

            }
            else if (curTime >= endTime && curTime <= lastTime)
            {
                // In the closing window only the holiday item is passed to ShowItems, and a fixed
                // label replaces the countdown.
                borderTop.GetComponent<ScrollView.TopScrollController>().ShowItems(new int[] {(int)Constants.TopItem.Holiday});
                Player.Instance.FestivalTime = "close soon";
            }
            else
            {
                Player.Instance.FestivalTime = string.Empty;
            }
            // The holiday popup gets DailyWind as its callback, so the daily chain still runs
            // after it closes. OnBackToPlanetClick passes isContinue false to refresh festival
            // state without the daily popups.
            if (needPop)
            {
                PopHolidayTask(DailyWind);
            }
            else if (isContinue)
            {
                DailyWind();
            }
        }

        /// <summary>
        /// This step follows the daily email. Subscribers see the subscription item and go straight
        /// to the Facebook reward check. Everyone else is shown the shop, with CheckFbReward handed
        /// to it so the chain continues from there.
        /// </summary>
        public void CheckSubscribeState()
        {
            Debug.Log("Player.Instance.SubscribeCounts:" + Player.Instance.SubscribeCounts);
            if (LocalDynamicData.GetInstance().IsSubscriber > 0)
            {
            	borderTop.GetComponent<ScrollView.TopScrollController>().ChangeItem(3, true);
                // On a day other than the last subscription time, the collect icon lights while
                // SubCltNums is at most 7. On the same day it stays off.
                if (!TimeUtil.IsSameDay(Player.Instance.SubscribeTime))
                {
                    bool canCollect = Player.Instance.SubCltNums <= 7;
                    Debug.Log("SubCltNums " + Player.Instance.SubCltNums);
                    Instance.SetTopIconActive(3, canCollect);
                }
                else
                {
                    Instance.SetTopIconActive(3, false);
                }
                CheckFbReward();
            }
            else
            {
                OnGoldPurchaseClick(CheckFbReward);
            }
        }

        private void CheckFbReward()
        {
            // The reward popup appears only for players never bound to Facebook whose level
            // reaches saleBundle.FBLevel. Either way the chain ends in CheckSale.
            if (Player.Instance.EverBindFB == 0 && saleBundle != null && Player.Instance.Level >= saleBundle.FBLevel)
            {
                PopFbReward(() =>{
                    CheckSale();
                });
            }
            else
            {
                CheckSale();
            }
        }

        /// <summary>
        /// 涨分
        /// </summary>
        /// <returns>The gold.</returns>
        /// <param name="gold">Gold.</param>
        public IEnumerator ScrollGold(int gold)
        {
            // Shows the gold rising in ten steps of a tenth of the amount (at least 1), 0.05 s
            // apart; the real Gold is only written once at the end. Example: gold = 100 gives step
            // 10, so the display shows +10, +20 … +100, and then Gold += 100.
            int remaining = gold;
            int step = Mathf.Max(1, (int)(gold * 0.1f));
            WaitForSeconds w = new WaitForSeconds(0.05f);
            while (remaining > 0)
            {
                remaining -= step;
                Player.Instance.ShowGoldOnly(Player.Instance.Gold + gold - remaining);
                yield return w;
            }
            Player.Instance.Gold += gold;
        }

        /// <summary>
        /// Closes the settings panel through the SetBool component on the menu's "Set" child.
        /// </summary>
        public void HideSettings()
        {
            SetBool s = menu.Find("Set").GetComponent<SetBool>();
            if (s != null) s.CloseSet();
        }

        /// <summary>
        /// Last step of the popup chain. It opens the sale popup at most once per sale window, and
        /// shows the sale button and its countdown while the purchase period runs.
        /// </summary>
        public void CheckSale(System.Action callback = null)
        {
            if (saleBundle == null)
            {
                saleBundle = PlayerPrefsUtility.GetT<SaleBundle>(); 
            }
            if (saleBundle != null)
            {
                //stamp在区间内并且没领过
                long startTime = long.Parse(saleBundle.StartTime);
                long endTime = long.Parse(saleBundle.EndTime);
                string saleActiveTime = Player.Instance.SaleActiveTime;
                long enterTime;
                long curTime = TimeUtil.GetTimeStamp();
                if (long.TryParse(saleActiveTime, out enterTime))
                {
                    // Auto-opens only for players at or below LEVEL_2_12, strictly inside the
                    // sale's start and end, and when the stored activation time predates the
                    // start. Storing now as the activation time stops a second pop in the same
                    // window.
                    if (Player.Instance.Level <= Constants.LEVEL_2_12 && curTime > startTime && curTime < endTime && enterTime < startTime)
                    {
                        enterTime = curTime;
                        Player.Instance.SaleActiveTime = enterTime + string.Empty;
                        OnSaleClick(callback);
                    }
                }

                // The purchase period lasts TimeLimit minutes from activation. Example: TimeLimit
                // 30, activated 600 s ago, gives saleTime 1800 - 600 = 1200 s left.
                if (curTime - enterTime >= 0 && curTime - enterTime < saleBundle.TimeLimit * 60)
                {
                    // Discount shown as a truncated whole percent. CostPrice 10 and CurrentPrice
                    // 2.5 give 7.5 * 100 / 10 = 75, shown as "75%".
                    saleOff.text = (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) * 100 / saleBundle.CostPrice) + "%";
                    buttonSale.SetActive(true);
                    saleTime = saleBundle.TimeLimit * 60 - curTime + enterTime;
                    //倒计时
                    if (!isCountSale)
                    {
                        StartCoroutine(UpdateSaleTime());
                    }
                }
                else
                {
                    // An empty SaleTime is what the registered UpdateTimeSale handler turns into a
                    // hidden sale button.
                    Player.Instance.SaleTime = string.Empty;
                }
            }
        }

        /// <summary>
        /// Uses the same period check as CheckSale but never auto-opens the popup; StartLoad uses
        /// it to resume the button and countdown.
        /// </summary>
        public void CountSaleTimer()
        {
            // A local copy read from PlayerPrefs; the saleBundle field is left as it is.
            SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle != null)
            {
                string saleActiveTime = Player.Instance.SaleActiveTime;
                long enterTime;
                long curTime = TimeUtil.GetTimeStamp();
                if (long.TryParse(saleActiveTime, out enterTime))
                {
                    if (curTime - enterTime >= 0 && curTime - enterTime < saleBundle.TimeLimit * 60)
                    {
                        saleOff.text = (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) * 100 / saleBundle.CostPrice) + "%";
                        buttonSale.SetActive(true);
                        saleTime = saleBundle.TimeLimit * 60 - curTime + enterTime;
                        //倒计时
                        if (!isCountSale)
                        {
                            StartCoroutine(UpdateSaleTime());
                        }
                    }
                    else
                    {
                        Player.Instance.SaleTime = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// A negative saleTime makes a running UpdateSaleTime leave its loop at the next check,
        /// without writing another label.
        /// </summary>
        public void EndTimeSale()
        {
            saleTime = -1;
        }

        /// <summary>
        /// Sets the shop sale's remaining seconds and starts its countdown unless one is running; a
        /// running loop takes the new value on its next tick.
        /// </summary>
        public void StartShopSale(long time)
        {
            shopTime = time;
            if (!isShopSale)
            {
                StartCoroutine(UpdateShopTime());
            }
        }

        /// <summary>
        /// Writes the formatted time to Player.ShopSaleTime once a second. At zero it writes an
        /// empty string, so n seconds take n + 1 ticks, and the flag clears after the last one.
        /// </summary>
        public IEnumerator UpdateShopTime()
        {
            while (shopTime >= 0)
            {
                isShopSale = true;
                if (shopTime == 0)
                {
                    Player.Instance.ShopSaleTime = string.Empty;
                }
                else
                {
                    Player.Instance.ShopSaleTime = TimeUtil.GetCoolTimeStr(shopTime);
                }
                shopTime--;
                yield return new WaitForSeconds(1.0f);
            }
            isShopSale = false;
        }

        /// <summary>
        /// Same loop as the shop timer, for Player.SaleTime. Its final empty value hides the sale
        /// button through UpdateTimeSale.
        /// </summary>
        public IEnumerator UpdateSaleTime()
        {
            while (saleTime >= 0)
            {
                isCountSale = true;
                if (saleTime == 0)
                {
                    Player.Instance.SaleTime = string.Empty;
                }
                else
                {
                    Player.Instance.SaleTime = TimeUtil.GetCoolTimeStr(saleTime);
                }
                saleTime--;
                yield return new WaitForSeconds(1.0f);
            }
            isCountSale = false;
        }

        /// <summary>
        /// Same pattern as the shop timer: isCountDown stays true for the whole run, so a later
        /// FestivalWind only sets festivalTime anew and the running loop counts on from it.
        /// </summary>
        public IEnumerator UpdateFestivalTime()
        {
            while (festivalTime >= 0)
            {
                isCountDown = true;
                if (festivalTime == 0)
                {
                    // At zero the label becomes the closing text, the same one FestivalWind shows
                    // between EndTime and LastTime.
                    Player.Instance.FestivalTime = "close soon";
                }
                else
                {
                    Player.Instance.FestivalTime = TimeUtil.GetCoolTimeStr(festivalTime);
                }
                festivalTime--;
                yield return new WaitForSeconds(1.0f);
            }
            isCountDown = false;
        }

        /// <summary>
        /// Despite the loop, this runs once: it waits one frame, decides whether the holiday icon
        /// shows, and exits through yield break.
        /// </summary>
        public IEnumerator CheckFestivalState()
        {
            bool isShow = false;
            FestivalTime festivalTime;
            while (true)
            {
                yield return null;
                isShow = false;
                festivalTime = PlayerPrefsUtility.GetT<FestivalTime>();
                if (festivalTime != null)
                {
                    long endTime = long.Parse(festivalTime.EndTime);
                    long startTime = long.Parse(festivalTime.StartTime);
                    long curTime = TimeUtil.GetTimeStamp();
                    // During the festival the icon shows when some event's planet has an
                    // unfinished festival and at least NeedToolNum of that event's tool, or when
                    // GainFestivalGifts is true while HaveFinalGift is false.
                    if (curTime >= startTime && curTime <= endTime)
                    {
                        //检测是否有节日任务(玩家是否弹出节日图标)
                        List<ChristmasEvent> eventList = StaticData.GetInstance().GetChristmasEvent();
                        for (int i = 0; i < eventList.Count; i++)
                        {
                            ChristmasEvent ce = eventList[i];
                            Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(ce.Planet);
                            if (festival != null)
                            {
                                if (festival.IsFinish == 0) {
                                    int toolCount = DynamicData.GetInstance().GetItemData (eventList [i].ToolID).Count;
                                    if(toolCount >= eventList[i].NeedToolNum){
                                        isShow = true;
                                        break;
                                    }                              
                                }
                            }
                        }
                        if (!isShow)
                        {
                            //检查节日buff图标是否需要显示
                            if (DynamicData.GetInstance().GainFestivalGifts() && !DynamicData.GetInstance().HaveFinalGift())
                            {
                                isShow = true;
                            }
                        }
                    }
                    else if (curTime < startTime)
                    {
                        // Before the festival begins, festival item data is deleted. The icon then
                        // stays hidden because isShow is still false.
                        DynamicData.GetInstance().DeleteFestivalItemData(); //在节日未开始之前，删掉节日奖励
                    }
                }
                ShowHolidayIcon(isShow);
                yield break;
            }
        }

        public void ShowHolidayIcon(bool isActive)
        {
            Instance.SetTopIconActive((int)Constants.TopItem.Holiday, isActive);
        }

        /// <summary>
        /// Scans achievement types 1 to 3 one frame after starting and stores the per-type counts
        /// in Player.AchiList. Achievements without dynamic data are skipped and add nothing.
        /// </summary>
        public IEnumerator CheckAchievement()
        {
            yield return null;
            achiNewList = new List<int>();
            for (int type = 0; type < 3; type++)
            {
                List<Achievement> achies = StaticData.GetInstance().GetAchieveByType(type + 1);
                int sum = 0;
                for (int i = 0; i < achies.Count; i++)
                {
                    Achievement achie = achies[i];
                    AchievementData currAchiData = DynamicData.GetInstance().GetAchievementDataById(achie.ID);
                    if (currAchiData == null)
                    {
                        continue;
                    }
                    // ACHI_BACK achievements count downward. A stored 0 is replaced with 100 and
                    // saved before any comparison, and a threshold then counts as met when the
                    // count is at or below it.
                    if (Constants.ACHI_BACK.Contains(achie.ID) && currAchiData.Count == 0)
                    {
                        currAchiData.Count = 100;
                        DynamicData.GetInstance().UpdateAchievementData(currAchiData, true);
                    }
                    // Progress holds thresholds separated by '|'. Example for an upward
                    // achievement with Progress "10|50|100", Level 1 and Count 60: j = 1 meets 50,
                    // j = 2 misses 100, so sum grows by 1.
                    string[] levelCountArray = achie.Progress.Split(new char[] { '|' });
                    // A negative stored Level is read as 0, so every threshold is checked.
                    int currLevel = currAchiData.Level >= 0 ? currAchiData.Level : 0;
                    if (currLevel < levelCountArray.Length)
                    {
                        for (int j = currLevel; j < levelCountArray.Length; j++)
                        {
                            if (Constants.ACHI_BACK.Contains(achie.ID) && currAchiData.Count <= int.Parse(levelCountArray[j]) ||
                                !Constants.ACHI_BACK.Contains(achie.ID) && currAchiData.Count >= int.Parse(levelCountArray[j]))
                            {
                                sum++;
                            }
                        }
                    }
                    else if (!Constants.ACHI_BACK.Contains(achie.ID) && currAchiData.Count < int.Parse(levelCountArray[levelCountArray.Length - 1]) ||
                             Constants.ACHI_BACK.Contains(achie.ID) && currAchiData.Count > int.Parse(levelCountArray[levelCountArray.Length - 1]))
                    {
                        // Once Level is past the last threshold, a count on the wrong side of that
                        // threshold is set to it and saved. Example: upward Progress ending in 100
                        // with Count 80 becomes 100.
                        currAchiData.Count = int.Parse(levelCountArray[levelCountArray.Length - 1]);
                        DynamicData.GetInstance().UpdateAchievementData(currAchiData, true);
                    }
                }
                achiNewList.Add(sum);
            }
            Player.Instance.AchiList = achiNewList;
        }

        /// <summary>
        /// Lights the mail icon when any global email's key is missing from the player, or, if
        /// every key is held, when any normal email has a null or empty ReceiveTime. Each flag
        /// starts true and turns false as soon as such an email is found.
        /// </summary>
        private void CheckEmailState()
        {
            bool isShow = false;
            bool haveNewGlobalMail = true;
            //邮箱中只要存在一个没有被领取过key的邮件，就显示新的邮件
            List<GlobalEmail> globalEmails = DynamicData.GetInstance().GetGlobalEmails();
            for (int i = 0; i < globalEmails.Count; i++)
            {
                if (!Player.Instance.HasEmailKey(globalEmails[i].EmailKey))
                {
                    haveNewGlobalMail = false;
                    break;
                }
            }
            if (!haveNewGlobalMail)
            {
                isShow = true;
            }
            else
            {
                bool havenewNormalMail = true;
                List<Email> emailDatas = DynamicData.GetInstance().GetEmailDatas();
                for (int j = 0; j < emailDatas.Count; j++)
                {
                    if (emailDatas[j].ReceiveTime == null || emailDatas[j].ReceiveTime.Equals(string.Empty))
                    {
                        havenewNormalMail = false;
                        break;
                    }
                }
                if (!havenewNormalMail)
                {
                    isShow = true;
                }
            }
            Instance.SetTopIconActive((int)Constants.TopItem.Mail, isShow);
        }

        /// <summary>
        /// On the same day as DailyTime, the chain goes to the subscription check after 0.5 s. On
        /// another day the mail icon is lit first and JudgeDayFirstLogin chooses the next step.
        /// </summary>
        public void DailyWind()
        {
            if (TimeUtil.IsSameDay(Player.Instance.DailyTime))
            {
                Invoke("CheckSubscribeState", 0.5f);
            }
            else
            { 
                Instance.SetTopIconActive((int)Constants.TopItem.Mail, true);
                JudgeDayFirstLogin();
            }
        }

        /// <summary>
        /// Treats the call as the first login of the day when no time is stored, or when the stored
        /// flag is 0 and the stored time is on another day of the month or more than one day back.
        /// The stored time only changes when a new day is detected this way.
        /// </summary>
        private void JudgeDayFirstLogin(){
            //判断是不是当天首次登陆，是进入首次登陆邮件流程，否则进入第二次邮件弹出流程
            string lastTimeStr = PlayerPrefs.GetString("FIRST_LOGIN_TIME", "0");
            int isFirst = LocalDynamicData.GetInstance().IsFirstToday;
            long lastTime = long.Parse(lastTimeStr);
            if (lastTime == 0)
            {
                isFirst = 1;
                lastTime = TimeUtil.GetTimeStamp();
            }
            else if (isFirst == 0)
            {
                System.DateTime time = TimeUtil.ConvertLongToDateTime(lastTime);
                if(time.Day != System.DateTime.Now.Day || (System.DateTime.Now - TimeUtil.ConvertLongToDateTime(lastTime)).Days > 1){
                    isFirst = 1;
                    lastTime = TimeUtil.GetTimeStamp();
                }
            }
            // A first login advances the tip index, opens the email popup with the subscription
            // check as its callback, and resets the daily ad count that PlayAd checks. Any other
            // login goes straight to the subscription check.
            if (isFirst == 1){
                //首次登陆会弹出首次登陆邮件，且游戏提示索引累加
                int currIndex = PlayerPrefs.GetInt("GameStringIndex", 0);
                int tipsCount = StaticData.Handle.SelectListT<GameStrings>(string.Empty).Count;
                // The tip index wraps. With 5 tips, index 3 becomes 4, and index 4 goes back to 0.
                currIndex = currIndex + 1 < tipsCount ? currIndex + 1 : 0;
                PlayerPrefs.SetInt("GameStringIndex", currIndex);
                Invoke("FirstEmailPop", 0f);
                isFirst = 0;
                //广告播放数置零
                PlayerPrefs.SetInt("AD_PLAY_COUNT", 0);
            } else {
                //非首次会进入订阅流程
                Invoke("CheckSubscribeState", 0.5f);
            }
            // Saved as 0 after a first login is handled, so a later call on the same day takes the
            // subscription path.
            LocalDynamicData.GetInstance().IsFirstToday = isFirst;
            PlayerPrefs.SetString("FIRST_LOGIN_TIME", lastTime + string.Empty);
        }

        /// <summary>
        /// Called by name through Invoke. It opens the email box so that closing it continues with
        /// CheckSubscribeState.
        /// </summary>
        private void FirstEmailPop()
        {
            OnEmailClick(CheckSubscribeState);
        }

        /// <summary>
        /// Fills in the main camera on the shop and on this canvas only where none is set yet.
        /// </summary>
        public void InitCamera()
        {
            if (shop.GetComponent<Canvas>().worldCamera == null)
                shop.GetComponent<Canvas>().worldCamera = Camera.main;
            if (GetComponent<Canvas>().worldCamera == null)
                GetComponent<Canvas>().worldCamera = Camera.main;
        }

        /// <summary>
        /// Handlers are attached while this object is active and removed in OnDisable.
        /// SetCommonfrontActive(false) therefore also stops Player, game-over, Facebook and
        /// interstitial updates, so every add here needs its matching remove below.
        /// </summary>
        private void OnEnable()
        {
            // 注册货币改变的回调函数
            Player.Instance.Register(PlayerEnum.Gold, UpdateGold);
            Player.Instance.Register(PlayerEnum.IconId, UpdatePhoto);
            Player.Instance.Register(PlayerEnum.BorderId, UpdateBorder);
            Player.Instance.Register(PlayerEnum.SaleTime, UpdateTimeSale);
            Player.Instance.Register(PlayerEnum.AchiList, UpdateAchi);
            CardHandle.GameOverCallback += SuccessCallback;

            FacebookSup.FbLoginHandler2 += FbLoginSuccess;
            FacebookSup.FbUserNameCallback += FbUserNameCallback;

            IronsrcInterstitial.ShowResult += InterstitialCallback;
        }

        private void OnDisable()
        {
            // 取消注册货币改变的回调函数
            Player.Instance.UnRegister(PlayerEnum.Gold, UpdateGold);
            Player.Instance.UnRegister(PlayerEnum.IconId, UpdatePhoto);
            Player.Instance.UnRegister(PlayerEnum.BorderId, UpdateBorder);
            Player.Instance.UnRegister(PlayerEnum.SaleTime, UpdateTimeSale);
            Player.Instance.UnRegister(PlayerEnum.AchiList, UpdateAchi);
            CardHandle.GameOverCallback -= SuccessCallback;

            FacebookSup.FbLoginHandler2 -= FbLoginSuccess;
            FacebookSup.FbUserNameCallback -= FbUserNameCallback;

            IronsrcInterstitial.ShowResult -= InterstitialCallback;
        }

        private void UpdateAchi(System.Object oldIAchi, System.Object newAchi)
        {
            achiIcon.SetActive((bool)newAchi);
        }

        /// <summary>
        /// Mirrors SaleTime onto the sale button. An empty value hides it; a non-empty value shows
        /// a hidden button only in the Lobby scene, so it stays off during play.
        /// </summary>
        private void UpdateTimeSale(System.Object oldStr, System.Object newStr)
        {
            textSaleTimer.text = newStr.ToString();
            if (newStr.ToString().Equals(string.Empty))
            {
                buttonSale.SetActive(false);
            }
            else if (!buttonSale.activeSelf)
            {
                if (GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Lobby.ToString()))
                {
                    buttonSale.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Icon id 0 means the Facebook avatar. An fb_id longer than 3 characters on the first
        /// friend record loads the head image; otherwise the default icon id is stored and its
        /// sprite loaded from Resources.
        /// </summary>
        private void UpdatePhoto(System.Object oldIconId, System.Object newIconId)
        {
            int iconId = (int)newIconId;
            Debug.Log("id:" + iconId);
            if (iconId == 0)
            {
                FriendData friend = DynamicData.GetInstance().GetFriendDataByIndex(0);
                if (friend != null && !friend.fb_id.Equals(string.Empty) && friend.fb_id.Length > 3)
                {
                    ImageUtil.Instance.SetHeadImage(friend.fb_id, topFace);
                }
                else 
                {
                    Player.Instance.IconId = Constants.ICONID_DEFAULT;
                    Item queryItem = StaticData.GetInstance().GetItemById(Constants.ICONID_DEFAULT);
                    if (queryItem != null) {
                        topFace.sprite = Resources.Load("Texture/figure/" + queryItem.Icon, typeof(Sprite)) as Sprite; 
                    }
                }
            }
            else
            {
                Item item = StaticData.GetInstance().GetItemById(iconId);
                if (item != null)
                {
                    topFace.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
                }
            }
        }

        /// <summary>
        /// Loads the border sprite from the same Resources folder as avatars. Unknown ids leave the
        /// current border unchanged.
        /// </summary>
        private void UpdateBorder(System.Object oldBorderId, System.Object newBorderId)
        {
            int borderId = (int)newBorderId;
            Item item = StaticData.GetInstance().GetItemById(borderId);
            if (item != null)
            {
                Image border = menu.Find("Button_Profile/border").GetComponent<Image>();
                border.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
            }
        }

        /// <summary>
        /// Game-over hook. It uploads current gold and, on a loss, reports the festival attempt as
        /// failed. ProcessGameEnd then waits for open windows to close before ads and the result
        /// popup.
        /// </summary>
        private void SuccessCallback(bool inIsSucceed, int inScore, int inHandGold)
        {
            Player.Instance.UploadData(PlayerInfoEnum.Gold.ToString(), Player.Instance.Gold); //更新金币分数
            if (!inIsSucceed)
            {
                DynamicData.GetInstance().ProcessFestival(false);
            }
            StartCoroutine(ProcessGameEnd(inIsSucceed, inScore, inHandGold));
        }

        private void InterstitialCallback(bool isSuccess)
        {
            Debug.Log("isSuccess:" + isSuccess);
        }

        /// <summary>
        /// Shows the ad background window for one second, then hides it through PopWinManager.
        /// </summary>
        IEnumerator AdEnumerator()
        {
            OpenWind(ref adBackground, "prefab/UI/AdBackground");
            yield return new WaitForSeconds(1.0f);
            PopWinManager.Instance.HideWind(adBackground, false);
        }

        IEnumerator ProcessGameEnd(bool inIsSucceed, int inScore, int inHandGold)
        {
            // Nothing below runs while any popup window is open.
            yield return new WaitUntil(() => PopWinManager.Instance.GetWindCount() == 0);
            //处理广告展示规则（什么时间段展示插屏广告）
            int spendGold = 0;
            if (PeltaLorLog.Instance != null)
            {
                spendGold = PeltaLorLog.Instance.spendGoldInGame();
            }
            Debug.Log("spendGold:" + spendGold);
            Debug.Log("LocalDynamicData.GetInstance().IsPayUser:" + LocalDynamicData.GetInstance().IsPayUser);
            Debug.Log("LocalDynamicData.GetInstance().UserRegistDays:" + LocalDynamicData.GetInstance().UserRegistDays);
            Debug.Log("Player.Instance.GiftDays:" + Player.Instance.GiftDays);
            Debug.Log("连续插屏数:" + LocalDynamicData.GetInstance().SeriesCount);
            Debug.Log("插屏间隔:" + LocalDynamicData.GetInstance().AdSpaceCount);
            // The advertising rule is read after JudgeAdUserType has been given the gold spent in
            // this game.
            StaticData.GetInstance().JudgeAdUserType(spendGold);

            AdvertisingRule advertisingRule = StaticData.GetInstance().GetAdvertisingRule();

            Debug.Log(advertisingRule);

            // Ads run only when the rule enables them and the player level reaches StageAdsID.
            // With ContinuousAdsTime 3 and SpacingTime 2, game ends 1 to 3 show an interstitial,
            // ends 4 and 5 only raise AdSpaceCount, and reaching 2 resets both counters, so end 6
            // shows an ad again.
            if (advertisingRule.PlayAds > 0 && Player.Instance.Level >= advertisingRule.StageAdsID)
            {

                if (LocalDynamicData.GetInstance().SeriesCount < advertisingRule.ContinuousAdsTime)
                {
                    Debug.Log("插屏");
                    IronsrcInterstitial.ShowInterstitialButtonClicked(LocalDynamicData.GetInstance().CurrentLevel + string.Empty);
                    LocalDynamicData.GetInstance().SeriesCount += 1;
                }
                else
                {
                    LocalDynamicData.GetInstance().AdSpaceCount += 1;
                    //达到间隔广告
                    if (LocalDynamicData.GetInstance().AdSpaceCount >= advertisingRule.SpacingTime)
                    {
                        LocalDynamicData.GetInstance().SeriesCount = 0;
                        LocalDynamicData.GetInstance().AdSpaceCount = 0;
                    }
                }
            }

            // The result window is opened only after the ad decision. The success popup runs as a
            // coroutine on this component, so StopAllCoroutines in StartLoad would end it.
            if (inIsSucceed)
            {
                OpenWind(ref success, "prefab/UI/Success");
                if (success)
                {
                    StartCoroutine(success.GetComponent<SuccessController>().PopSuccess(inScore, inHandGold));
                }
            }
            else
            {
                OpenWind(ref fail, "prefab/UI/Fail");
                if (fail)
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Failure);
                    fail.GetComponent<FailController>().PopFail(inHandGold);
                }
            }
        }
        
        /// <summary>
        /// The gold value arrives boxed and is cast to int for the label.
        /// </summary>
        private void UpdateGold(System.Object oldGold, System.Object newGold)
        {
            textGold.text = string.Empty + (int)newGold;
        }

        /// <summary>
        /// Game mode: map state off, sale button and top bar hidden.
        /// </summary>
        public void LoadGameScene()
        {
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            buttonSale.SetActive(false);
            ShowBorderTop(false);
        }

        /// <summary>
        /// Map mode shows the top bar, and shows the sale button only while the sale timer text is
        /// non-empty.
        /// </summary>
        public void LoadMapScene()
        {
            ShowBorderTop(true);
            buttonMap.GetComponent<Animator>().SetBool("Is_map", true);
            if (!textSaleTimer.text.Equals(string.Empty))
            {
                buttonSale.SetActive(true);
            }
        }

        public void SetMask(bool status)
        {
            if (status)
            {
                if (isTopMask)
                {
                    topMask.SetActive(true);
                    // Fades the mask's alpha to 0.8 over one second, using DOTween.
                    topMask.GetComponent<Image>().DOFade(0.8f, 1f).SetAutoKill();
                }
                else
                {
                    mask.SetActive(true);
                    mask.GetComponent<Image>().DOFade(0.8f, 1f).SetAutoKill();
                }
            }
            else
            {
                // Closing hides both masks and writes alpha 0 into both, so the next open fades up
                // from transparent. topMask is given mask's colour with alpha 0.
                mask.SetActive(false);
                var tempColor = mask.GetComponent<Image>().color;
                tempColor.a = 0f;
                mask.GetComponent<Image>().color = tempColor;
                topMask.SetActive(false);
                topMask.GetComponent<Image>().color = tempColor;
            }
        }

        /// <summary>
        /// 停止刷新物品
        /// </summary>
        public void StopFestReset()
        {
            // A running UpdateResetTime sees this on its next tick, leaves its loop, and clears
            // the festival tools.
            isFestStop = true;
            Player.Instance.FestivalResetTime = "stop";
        }
        /// <summary>
        /// 显示刷新时间
        /// </summary>
        private void CountResetTimer()
        {
            // Computes and starts the item reset countdown for the festival. It does nothing
            // before StartTime or without a stored festival window.
            FestivalTime festTime = PlayerPrefsUtility.GetT<FestivalTime>();
            if (festTime == null)
            {
                return;
            }
            long beginTime = long.Parse(festTime.StartTime);
            long endTime = long.Parse(festTime.EndTime);
            long curTime = TimeUtil.GetTimeStamp();
            if (curTime <= beginTime)
            {
                return;
            }
            // When every task is finished, or once EndTime is reached, resets stop: the labels
            // switch to stop and closing texts, the tools are cleared, and the map refreshes.
            if (DynamicData.GetInstance().FinishAllTask() || curTime >= endTime)
            {
                isFestStop = true;
                Player.Instance.FestivalResetTime = "stop";
                Player.Instance.FestivalTime = "close soon";
                DynamicData.GetInstance().CleartAllTools();
                RefreshMapProps();
            }
            else
            {
                isFestStop = false;
                string festEnterTime = LocalDynamicData.GetInstance().FestActiveTime;
                long enterTime;
                if (long.TryParse(festEnterTime, out enterTime))
                {
                    if (curTime >= enterTime && enterTime > beginTime)
                    {
                        // Time left until the next 28800-second boundary counted from the stored
                        // entry time. Example: entered 30000 s ago gives 28800 - 1200 = 27600 s
                        // left.
                        long countTime = 28800 - (curTime - enterTime) % 28800;
                        if (countTime < 0.0001f)
                        {
                            countTime = 28800;
                        }
                        // If more than one full cycle has passed, the tools are reset once here,
                        // however many cycles were missed.
                        if (curTime - enterTime > 28800)
                        {
                            //刷新一次物品类型
                            DynamicData.GetInstance().ResetAllTools();
                            RefreshMapProps();
                        }
                        if (!isFestCount)
                        {
                            StartCoroutine(UpdateResetTime(countTime));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts down once a second. When stopped it clears the tools. When the count runs out it
        /// resets them, refreshes the map, and calls CountResetTimer to start the next cycle.
        /// </summary>
        public IEnumerator UpdateResetTime(long countTime)
        {
            while (countTime >= 0 && !isFestStop)
            {
                isFestCount = true;
                Player.Instance.FestivalResetTime = TimeUtil.GetCoolTimeStr2(countTime);
                countTime--;
                yield return new WaitForSeconds(1.0f);
            }
            isFestCount = false;
            if (isFestStop)
            {
                DynamicData.GetInstance().CleartAllTools();
                RefreshMapProps();
            }
            else
            {
                // Records whether this reset happened while the Main game scene was loaded.
                Constants.is_reset_in_main = GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Main.ToString());
                DynamicData.GetInstance().ResetAllTools();
                RefreshMapProps();
                CountResetTimer();
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("pauseStatus:" + pauseStatus);
        }

        /// <summary>
        /// 处理节日弹窗，延迟到gameover结束面版关闭之后
        /// </summary>
        /// <param name="inChristmasEvent"></param>
        /// <param name="inFestival"></param>
        public void PopBroadSide(ChristmasEvent inChristmasEvent, Festival inFestival)
        {
            // The broadside runs as a coroutine so it can wait for the game-over windows to close
            // first.
            StartCoroutine(WaitBroadSide(inChristmasEvent, inFestival));
        }

        IEnumerator WaitBroadSide(ChristmasEvent inChristmasEvent, Festival inFestival)
        {
            yield return new WaitUntil(() => PopWinManager.Instance.GetWindCount() == 0);
            // Created once and kept. Unlike GenerateObjUi windows, it stays at the scene root with
            // the main camera and is never handed to PopWinManager; a failed load skips the popup.
            if (broadSide == null)
            {
                GameObject prefab = Resources.Load("prefab/UI/BroadSide") as GameObject;
                if (prefab != null)
                {
                    broadSide = Instantiate(prefab);

                    broadSide.transform.SetParent(null);
                    broadSide.GetComponent<Canvas>().worldCamera = Camera.main;
                    broadSide.name = prefab.name;
                }
            }
            if (broadSide != null)
            {
                broadSide.SetActive(true);
                BroadSideWind controller = broadSide.GetComponent<BroadSideWind>();
                if (null == controller)
                    controller = broadSide.AddComponent<BroadSideWind>();

                controller.Init(inChristmasEvent, inFestival);
            }
        }

        /// <summary>
        /// 重置关卡道具确认界面
        /// </summary>
        public void PopResetWind(ChristmasEvent inChristmasEvent, Festival inFestival, System.Action<ChristmasEvent, Festival> inBuyAction = null)
        {
            // Like the other Pop and On...Click methods: open or reuse the window, add its
            // controller when the prefab lacks one, then Init it with this call's data. These
            // lines use the window without a null check, so the prefab must load from its path.
            OpenWind(ref reset, "prefab/UI/Reset");
            ResetController controller = reset.GetComponent<ResetController>();
            if (null == controller)
                controller = reset.AddComponent<ResetController>();
            controller.Init(inChristmasEvent, inFestival, inBuyAction);
        }

        /// <summary>
        /// 节日旗帜
        /// </summary>
        /// <param name="callback"></param>
        public void PopHolidayTask(System.Action callback = null)
        {
            // EventGuideController gets the callback, which is how FestivalWind chains DailyWind
            // after this popup.
            OpenWind(ref holidayTask, "prefab/UI/Holiday");
            EventGuideController controller = holidayTask.GetComponent<EventGuideController>();
            if (null == controller)
                controller = holidayTask.AddComponent<EventGuideController>();

            controller.Init(callback);
        }

        /// <summary>
        /// 节日礼包收集显示
        /// </summary>
        public void PopCollection(string[] rewardId, string[] rewardNum, System.Action callback = null)
        {
            // Goes through OpenAboveWind, which hands the window to PopWinManager.OpenAboveWind
            // instead of OpenWind.
            OpenAboveWind(ref collection, "prefab/UI/Collection");
            CollectionController controller = collection.GetComponent<CollectionController>();
            if (null == controller)
                controller = collection.AddComponent<CollectionController>();

            controller.Init(rewardId, rewardNum, callback);
        }

        /// <summary>
        /// 购买需要确认的物品弹窗
        /// </summary>
        /// <param name="num">Number.</param>
        /// <param name="itemId">Item identifier.</param>
        /// <param name="type">Type.</param>
        /// <param name="callback">Callback.</param>
        public void PopMakeSureCostPanel(int num, int itemId, MakeSureCostController.CostType type, System.Action callback = null)
        {
            OpenWind(ref makeSureCost, "prefab/UI/MakeSureCost");
            MakeSureCostController controller = makeSureCost.GetComponent<MakeSureCostController>();
            if (null == controller)
                controller = makeSureCost.AddComponent<MakeSureCostController>();
            controller.Init(num, itemId, type, callback);
        }

        /// <summary>
        /// Shop
        /// </summary>
        public void OnGoldPurchaseClick(System.Action callAction = null)
        {
            EventTracker.Instance().Add("ButtonClick", "OnGoldPurchaseClick").LogEvent("PurchaseBaoard");
            // Shows the game board's gold UI when a CardHandle exists, as during play.
            if (null != CardHandle.Instance) {
                CardHandle.Instance.SetGoldUIActive(true);
            }
            // Since shop is found in the scene by InitUI, this normally reuses that object, and
            // ShopController.Instance receives the callback rather than a component on the window.
            OpenWind(ref shop, "prefab/UI/Shop");
            ShopController.Instance.Init(callAction);
        }

        /// <summary>
        /// 倒计时优惠
        /// </summary>
        public void OnSaleClick(System.Action callback = null)
        {
            OpenWind(ref sale, "prefab/UI/Sale");
            SaleController controller = sale.GetComponent<SaleController>();
            if (null == controller)
                controller = sale.AddComponent<SaleController>();
            controller.Init(callback);
        }

        /// <summary>
        /// facebook绑定号奖励
        /// </summary>
        public void PopFbReward(System.Action callback = null)
        {
            OpenWind(ref fbreward, "prefab/UI/FBReward");
            FbRewardController controller = fbreward.GetComponent<FbRewardController>();
            if (null == controller)
                controller = fbreward.AddComponent<FbRewardController>();
            controller.Init(callback);
        }

        /// <summary>
        /// HeartShop
        /// </summary>
        public void OnHeartPurchaseClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnHeartPurchaseClick").LogEvent("HeartBaoard");
            OpenWind(ref heart, "prefab/UI/Heart");
            // Only ensures a HeartController exists; unlike its neighbours, this window gets no
            // Init call.
            HeartController controller = heart.GetComponent<HeartController>();
            if (null == controller)
                controller = heart.AddComponent<HeartController>();
        }

        /// <summary>
        /// ProfileBoard
        /// </summary>
        public void OnProfileClick()
        {
            OpenWind(ref profile, "prefab/UI/Profile");
            ProfileController controller = profile.GetComponent<ProfileController>();
            if (null == controller)
                controller = profile.AddComponent<ProfileController>();
            controller.Init();
        }

        public void OnAchievementClick()
        {
            OpenWind(ref achieve, "prefab/UI/Achieve");
            AchieveController controller = achieve.GetComponent<AchieveController>();
            if (null == controller)
                controller = achieve.AddComponent<AchieveController>();
            controller.Init();
        }

        /// <summary>
        /// 头像设置
        /// </summary>
        public void OnPhotoClick()
        {
            OpenWind(ref photo, "prefab/UI/Photo");
            PhotoController controller = photo.GetComponent<PhotoController>();
            if (null == controller)
                controller = photo.AddComponent<PhotoController>();
            controller.Init();
        }
        /// <summary>
        /// 修改玩家名字
        /// </summary>
        public void OnEditNameClick()
        {
            OpenWind(ref editName, "prefab/UI/EditName");
            EditNameController controller = editName.GetComponent<EditNameController>();
            if (null == controller)
                controller = editName.AddComponent<EditNameController>();
            controller.Init();
        }

        /// <summary>
        /// 广告（卫星）
        /// </summary>
        public void OnSatelliteClick(bool overCount)
        {
            // overCount is true when PlayAd hit the daily cap, and false when ads are not allowed
            // at all.
            OpenWind(ref satellite, "prefab/UI/ADLimitPanel");
            if (satellite.GetComponent<ADController>() == null)
                satellite.AddComponent<ADController>();
            satellite.GetComponent<ADController>().Init(overCount);
        }

        /// <summary>
        /// 邮箱
        /// </summary>
        public void OnEmailClick(System.Action callback = null)
        {
            // Logs the click before opening; JudgeDayFirstLogin reaches this through FirstEmailPop
            // with CheckSubscribeState as callback.
            EventTracker.Instance().Add("ButtonClick", "OnEmailClick").LogEvent("DailyRewardBaoard");
            OpenWind(ref emailBox, "prefab/UI/EmailBox");
            EmailController controller = emailBox.GetComponent<EmailController>();
            if (null == controller)
                controller = emailBox.AddComponent<EmailController>();
            controller.Init(callback);
        }

        /// <summary>
        /// 指南
        /// </summary>
        public void OnGuideClick()
        {
            OpenWind(ref guideBoard, "prefab/UI/Guide");
        }

        /// <summary>
        /// 网络连接
        /// </summary>
        public void OnOptionBtnClick()
        {
            OpenWind(ref optionBtn, "prefab/UI/ServicePanel");
        }

        /// <summary>
        /// 评分
        /// </summary>
        public void PopRate(System.Action callback = null)
        {
            OpenWind(ref rate, "prefab/UI/Rate");
            RateController controller = rate.GetComponent<RateController>();
            if (null == controller)
                controller = rate.AddComponent<RateController>();
            controller.Init(callback);
        }

        /// <summary>
        /// 描述
        /// </summary>
        public void PopPlayBoard()
        {
            OpenWind(ref playBoard, "prefab/UI/PlayBoard");
            PlayBoardController controller = playBoard.GetComponent<PlayBoardController>();
            if (null == controller)
                controller = playBoard.AddComponent<PlayBoardController>();
            controller.Init();
        }

        /// <summary>
        /// 退出
        /// </summary>
        public void OnQuitClick(Constants.QuitWind quitType, int cost, System.Action inOnClickConfirmBtnAction = null, System.Action inOnClickCancelBtnAction = null)
        {
            OpenWind(ref quitTool, "prefab/UI/QuitTool");
            QuitController controller = quitTool.GetComponent<QuitController>();
            if (null == controller)
                controller = quitTool.AddComponent<QuitController>();

            // Levels without a festival always get the normal quit window, whatever type the
            // caller asked for.
            if(!DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel)){
                quitType = Constants.QuitWind.Normal;
            }
            controller.Init(inOnClickConfirmBtnAction, inOnClickCancelBtnAction, quitType, cost);
        }

        /// <summary>
        /// ShareBoard
        /// </summary>
        public void OnShareClick()
        {
            Debug.Log("OnShare");
            EventTracker.Instance().Add("ButtonClick", "OnShareClick").LogEvent("LeaderBaoard");

            // Shares the ScoreAll achievement count when logged in to Facebook. Otherwise it
            // starts the login, and nothing is shared in that call.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
				AchievementData achieveData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.ScoreAll);
				if (achieveData != null)
				{
					string shareTitle = "Score:" + achieveData.Count + " ,Come to Join this fantastic journey!";
					FacebookSup.Instance.Share(shareTitle, string.Empty);
				}
            }else{
                OnFacebookLogin();
            }
        }

        /// <summary>
        /// Contactus  PolicyBoard
        /// </summary>
        public void OnContactUsClick()
        {
            OpenWind(ref contactUs, "prefab/UI/ContactUs");
        }

        /// <summary>
        /// 金币不足弹窗
        /// </summary>
        public void PopNeedGold()
        {
            OpenWind(ref needGold, "prefab/UI/NeedGold");
            if (needGold.GetComponent<NeedGoldController>() == null)
                needGold.AddComponent<NeedGoldController>();
        }
        /// <summary>
        /// 网络异常弹窗
        /// </summary>
        public void PopNetworkError()
        {
            OpenWind(ref networkError, "prefab/UI/NetworkLost");
            if (networkError.GetComponent<NetworkErrorController>() == null)
                networkError.AddComponent<NetworkErrorController>();
        }
        /// <summary>
        /// 连通中
        /// </summary>
        public void PopLoadingWnd()
        {
            // The loading indicator belongs to LoadingController and does not go through the
            // window manager.
            LoadingController.Instance.StartLoading();
        }

        /// <summary>
        /// 生命值不足弹窗
        /// </summary>
        public void PopNeedNotLive()
        {
            OpenWind(ref needNotLives, "prefab/UI/NeedNotLives");
            if (needNotLives.GetComponent<NeedNotLiveController>() == null)
                needNotLives.AddComponent<NeedNotLiveController>();
        }

        /// <summary>
        /// 点击Props道具
        /// </summary>
        public void PopPropsWind(int itemId, System.Action<int> inBuySucceedAction = null, System.Action inBuyFailedAction = null)
        {
            OpenWind(ref props, "prefab/UI/Props");
            PropsController controller = props.GetComponent<PropsController>();
            if (null == controller)
                controller = props.AddComponent<PropsController>();
            controller.Init(itemId, inBuySucceedAction, inBuyFailedAction);
        }


        /// <summary>
        /// 节日商店
        /// </summary>
        public void OnHolidayClick(System.Action callback = null)
        {
            OpenWind(ref holidayPanel, "prefab/UI/HolidayPanel");
            HolidayController hc = holidayPanel.GetComponent<HolidayController>();
            if (null == hc)
                hc = holidayPanel.AddComponent<HolidayController>();
            hc.Init(callback);
        }

        /// <summary>
        /// 自体rotation
        /// </summary>
        /// <param name="mileStone"></param>
        public void OnWheelClick(MileStone mileStone)
        {
            // isTopMask is true only during OpenWind, so any SetMask(true) made inside that call
            // uses the top mask.
            isTopMask = true;
            OpenWind(ref wheel, "prefab/UI/Wheel");
            WheelController wc = wheel.GetComponent<WheelController>();
            if (null == wc)
                wc = wheel.AddComponent<WheelController>();
            wc.Init(mileStone);
            isTopMask = false;
            Debug.LogError("--------- click vào cai gi day??/");
        }

        /// <summary>
        /// 自体rotation获得奖励界面
        /// </summary>
        public void PopWheelReward(int coins)
        {
            OpenWind(ref wheelReward, "prefab/UI/WheelReward");
            WheelRewardController wrc = wheelReward.GetComponent<WheelRewardController>();
            if (null == wrc)
                wrc = wheelReward.AddComponent<WheelRewardController>();
            wrc.Init(coins);
        }

        public void PopSubReward(int coins)
        {
            // Same top-mask bracket as OnWheelClick, around the subscription reward window.
            isTopMask = true;
            OpenWind(ref subReward, "prefab/UI/SubReward");
            SubRewardController controller = subReward.GetComponent<SubRewardController>();
            if (null == controller)
                controller = subReward.AddComponent<SubRewardController>();
            controller.Init(coins);
            isTopMask = false;
        }

        /// <summary>
        /// Creates the window if needed and opens it through PopWinManager. A prefab that fails to
        /// load leaves objUi null and nothing opens.
        /// </summary>
        public void OpenWind(ref GameObject objUi, string resPath)
        {
            GenerateObjUi(ref objUi, resPath);
            if (null == objUi)
            {
                return;
            }
            PopWinManager.Instance.OpenWind(objUi);
        }

        public void OpenAboveWind(ref GameObject objUi, string resPath)
        {
            GenerateObjUi(ref objUi, resPath);
            if (null == objUi)
            {
               return;
            }
            PopWinManager.Instance.OpenAboveWind(objUi);
        }

        /// <summary>
        /// Instantiates only while the field is null; later calls reuse the object, with the prefab
        /// name but without the "(Clone)" suffix.
        /// </summary>
        private void GenerateObjUi(ref GameObject objUi, string resPath)
        {
            if (null == objUi)
            {
                GameObject prefab = Resources.Load(resPath) as GameObject;
                if (null == prefab)
                {
                    return;
                }
                objUi = Instantiate(prefab);
                // Without a Canvas, the window becomes a child of this UI at unit scale. With one,
                // it stays at the scene root and renders through the main camera.
                if (objUi.GetComponent<Canvas>() == null)
                {
                    objUi.transform.SetParent(transform);
                    objUi.transform.localScale = Vector3.one;
                }
                else 
                {
                    objUi.transform.SetParent(null);
                    objUi.GetComponent<Canvas>().worldCamera = Camera.main;
                }
                objUi.name = prefab.name;

                // Local position is zeroed in both cases. For root objects this places them at the
                // world origin.
                objUi.transform.localPosition = Vector3.zero;
                objUi.SetActive(true);
            }
        }

        /// <summary>
        /// Clears popups, switches the front end to game mode, loads Main, and picks one of two
        /// game tracks: Range(0, 2) yields 0 or 1.
        /// </summary>
        public void EnterGame()
        {
            Constants.everSuccess = false;
            PopWinManager.Instance.ClearAllWind();
            LoadGameScene();
            GameSceneManager.Instance.LoadScene(Constants.Scene.Main);
            MonoSingleton<AudioManager>.Instance.PlayMusic(UnityEngine.Random.Range(0, 2) != 1 ? AudioName.GameMusic1 : AudioName.GameMusic2);
            Debug.LogError("------------ Vao game pplay de");
        }

        public void RefreshMapProps(){
            // The planet's map props refresh only while the map animator state is on. An open
            // holiday panel is re-initialised either way.
            if(buttonMap.GetComponent<Animator>().GetBool("Is_map")){
                if(planet == null){
                    planet = GameObject.Find("Planet");
                }
                planet.transform.GetComponent<GlobalController>().RefreshMapProps();
            }
            if(holidayPanel != null && holidayPanel.GetComponent<HolidayController>() != null){
                holidayPanel.GetComponent<HolidayController>().Init();
            }
        }

        /// <summary>
        /// Refreshes the planet's save-level display, looking "Planet" up again if the cached
        /// reference is gone.
        /// </summary>
        public void RefreshMailStone()
        {
            //刷新save level
            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }
            planet.transform.GetComponent<GlobalController>().RefreshMailStone();
        }

        /// <summary>
        /// Loads the Lobby, then 0.3 s later clears windows, re-judges the level, and moves the
        /// planet panel to the current planet.
        /// </summary>
        public void JumpMap()
        {
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
            Invoke("WaitJumpPlanet", 0.3f);
        }

        public void WaitJumpPlanet()
        {
            PopWinManager.Instance.ClearAllWind();
            DynamicData.GetInstance().JudgeLevel();
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            int planetIndex = LocalDynamicData.GetInstance().GetCurrentPlanetIndex();
            //然后移动Panel
            if(planet == null){
                planet = GameObject.Find("Planet");
            }
            if(planet != null){
                planet.transform.GetComponent<GlobalController>().MovePanelEnter(planetIndex);
            }
        }

        /// <summary>
        /// Before loading the Lobby, this runs the festival item reset itself when the festival is
        /// active and more than 28800 s have passed since the stored entry.
        /// </summary>
        public void EnterMap()
        {
            FestivalTime festTime = PlayerPrefsUtility.GetT<FestivalTime>();
            if (festTime != null)
            {
                string festEnterTime = LocalDynamicData.GetInstance().FestActiveTime;
                long curTime = TimeUtil.GetTimeStamp();
                long startTime = long.Parse(festTime.StartTime);
                long endTime = long.Parse(festTime.EndTime);
                long enterTime;
                if (long.TryParse(festEnterTime, out enterTime))
                {
                    if (curTime >= startTime && curTime <= endTime)
                    {
                        if (long.TryParse(festEnterTime, out enterTime))
                        {
                            if (curTime >= enterTime && curTime - enterTime > 28800)
                            {
                                //刷新一次物品类型
                                DynamicData.GetInstance().ResetAllTools();
                                RefreshMapProps();
                            }
                        }
                    }
                }
            }

            PopWinManager.Instance.ClearAllWind();
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
            MonoSingleton<AudioManager>.Instance.PlayMusic(AudioName.MainBGM);
            IsMap = true;
            Debug.LogError("------------ Vao game pplay map de");
        }

        public void ShowBorderTop(bool isActive = true)
        {
            borderTop.SetActive(isActive);
        }

        /// <summary>
        /// Same steps as WaitJumpPlanet, after waiting one frame instead of using a timed Invoke.
        /// </summary>
        public IEnumerator JumpPlanet()
        {
            yield return null;
            PopWinManager.Instance.ClearAllWind();
            DynamicData.GetInstance().JudgeLevel();
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            int planetIndex = LocalDynamicData.GetInstance().GetCurrentPlanetIndex();

            //然后移动Panel
            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }
            if (planet != null)
            {
                planet.transform.GetComponent<GlobalController>().MovePanelEnter(planetIndex);
            }
        }

        public void EnterMapAni(bool isCurrentPlanet = false)
        {
            // Skips the jump when asked for the current planet while the map state is already on.
            if(isCurrentPlanet && buttonMap.GetComponent<Animator>().GetBool("Is_map")){
                return;
            }
            StartCoroutine(JumpPlanet());
        }

        /// <summary>
        /// 播放广告.
        /// </summary>
        /// <param name="isShop">If set to <c>true</c> is shop.</param>
        /// <param name="adFinishCallback">Ad finish callback.</param>
        public void PlayAd(bool isShop = false, System.Action adFinishCallback = null)
        {
            // Outside the shop and the Main scene, ads need an unlocked planet; a locked one ends
            // the call before any sound or callback is stored.
            if (!isShop)
            {
                if (!GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Main.ToString()))
                {
                    if (planet == null)
                    {
                        planet = GameObject.Find("Planet");
                    }
                    if(!planet.transform.GetComponent<GlobalController>().IsUnlockPlanet()){
                        return;
                    }                  
                }
            }

            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            adCallback = adFinishCallback;
            // CAN_SHOW_AD must be 1, otherwise the limit panel opens with overCount false.
            if (PlayerPrefs.GetInt("CAN_SHOW_AD", 0) == 1)
            {
                // The daily cap comes from REMOTE_ADD_OFFSET, defaulting to
                // Constants.AD_PLAY_OFFSET. With a cap of 5, the request made when the count is
                // already 5 opens the limit panel instead. AdSuc raises the count, and
                // JudgeDayFirstLogin clears it on a new day.
                if (PlayerPrefs.GetInt("AD_PLAY_COUNT", 0) >= PlayerPrefs.GetInt("REMOTE_ADD_OFFSET", Constants.AD_PLAY_OFFSET))
                {
                    Debug.Log("已经超过每日播放次数限制");
                    OnSatelliteClick(true);
                    return;
                }
                MonoSingleton<AudioManager>.Instance.StopMusic();
                EventTracker.Instance().Add("Status", "start").LogEvent("AdsBaoard");
                // Music stops before the ad, and AdCallbackhanler brings it back.
                gpVideoAd.ShowAd();
                gpVideoAd.SetCallback(AdCallbackhanler);
            }
            else
            {
                OnSatelliteClick(false);
            }
        }

        /// <summary>
        /// 广告结果回调.
        /// </summary>
        /// <param name="result">Result.</param>
        private void AdCallbackhanler(ShowResult result)
        {
            // Hides the mask only when no popup window is still open. Music resumes whatever the
            // result.
            if (PopWinManager.Instance.WindCount() == 0)
            {
                SetMask(false);
            }
            MonoSingleton<AudioManager>.Instance.BackToMusic();
            switch (result)
            {
                // Only a finished ad pays AD_REWARD_GOLD and runs AdSuc. Skipped or failed results
                // are just logged.
                case ShowResult.Finished:
                    Debug.Log("Ad Finished. Rewarding player...");
                    Player.Instance.Gold += Constants.AD_REWARD_GOLD;
                    AdSuc();
                    break;
                default:
                    Debug.Log(result.ToString());
                    break;
            }
            EventTracker.Instance().Add("Status", result.ToString()).LogEvent("AdsBaoard");
        }

        /// <summary>
        /// After a rewarded ad: plays the coin effect toward the gold button, raises the daily
        /// count and the ad achievement, runs the caller's action, and updates the planet's
        /// remaining-ad display.
        /// </summary>
        private void AdSuc()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
            PlayEffect("Effect", transform);
            int playCount = PlayerPrefs.GetInt("AD_PLAY_COUNT", 0) + 1;
            PlayerPrefs.SetInt("AD_PLAY_COUNT", playCount);
            AchievementData adsData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.WatchAdCount);
            adsData.Count += 1;
            DynamicData.GetInstance().UpdateAchievementData(adsData, true);
            if (adCallback != null)
            {
                adCallback();
            }
            //刷新蓝色剩余广告次数
            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }
            if (planet != null)
            {
                planet.transform.GetComponent<GlobalController>().ChangeAdCount();
            }
        }

        public void OnBackToPlanetClick()
        {
            if (GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Lobby.ToString()))
            {
                if (planet == null)
                {
                    planet = GameObject.Find("Planet");
                }
                // On the Lobby scene, a planet that reports plantClick false ignores the click.
                if (planet != null && !planet.transform.GetComponent<GlobalController>().plantClick)
                {
                    return;
                }
                // Refreshes festival state without restarting the daily popup chain, then leaves
                // map mode.
                FestivalWind(false);
                ShowBorderTop();
                buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
                if (planet != null)
                {
                    planet.transform.GetComponent<GlobalController>().BackToPlanet();
                }
            }
        }

        /// <summary>
        ///商店道具购买
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="purchaseCallback"></param>
        public void PurchaseProps(int itemId, System.Action<int> purchaseCallback = null)
        {
            // Both purchase helpers hand straight to ShopController.Instance, which must exist.
            ShopController.Instance.OnPropItemClick(itemId, purchaseCallback);
        }

        /// <summary>
        ///商店节日礼包
        /// </summary>
        /// <param name="purchaseCallback"></param>
        public void PurchaseBundle(System.Action<int> purchaseCallback = null)
        {
            ShopController.Instance.OnBundleClick(purchaseCallback);
        }

        /// <summary>
        /// 退出提示：退出按钮上的提示手势
        /// </summary>
        public void LoadExitNoh(Transform inParent)
        {
            LoadExitHint(inParent, "prefab/UI/ExitNoh");
        }

        /// <summary>
        /// 退出提示：提示背景
        /// </summary>
        public void LoadExitBg(Transform inParent)
        {
            LoadExitHint(inParent, "prefab/UI/ExitBg");
        }

        /// <summary>
        /// SetParent with false keeps the prefab's local layout under the given parent. No window
        /// manager is involved, and the hint is not cached.
        /// </summary>
        private void LoadExitHint(Transform inParent, string resPath)
        {
            GameObject prefab = Resources.Load(resPath) as GameObject;
            GameObject hint = Instantiate(prefab);
            hint.name = prefab.name;
            hint.transform.SetParent(inParent, false);
        }

        /// <summary>
        /// Does nothing unless a child with this name carries ParticleSystemMove. The name "Effect"
        /// flies to the gold icon, and any other name flies to heartTarget.
        /// </summary>
        public void PlayEffect(string inName, Transform inStartTrans)
        {
            if (transform.Find(inName) == null || transform.Find(inName).GetComponent<ParticleSystemMove>() == null)
                return;

            if (inName.Equals("Effect"))
            {
                transform.Find(inName).GetComponent<ParticleSystemMove>().Play(inStartTrans, goldTarget);
            }
            else
            {
                transform.Find(inName).GetComponent<ParticleSystemMove>().Play(inStartTrans, heartTarget);
            }
        }

        public void OnFacebookRequestClick()
        {
            // The friends board opens only when logged in to Facebook; otherwise the login or
            // binding flow starts instead.
            if (FB.IsLoggedIn)
            {
                OpenWind(ref friends, "prefab/UI/Friends");
                FriendBoradController controller = friends.GetComponent<FriendBoradController>();
                if (null == controller)
                    controller = friends.AddComponent<FriendBoradController>();
                controller.Init();
            }
            else {
                OnFacebookLogin();
            }
        }

        /// <summary>
        /// facebook登入的入口，放在logout按钮触发
        /// </summary>
        public void OnFacebookLogin()
        {
            EventTracker.Instance().Add("ButtonClick", "OnFacebookLogin").LogEvent("ProfileBaoard");
            // Acts as a toggle: when already logged in to Facebook it logs out, otherwise it binds
            // Facebook through LoginController.
            if (FB.IsLoggedIn)
            {
                FacebookSup.Instance.Logout();
            }
            else {
                LoginController.Instance.BindFacebook();
            }
        }

        /// <summary>
        /// facebook请求回调，增加生命值
        /// </summary>
        public void OnRequestCallback(int count)
        {
            // Adds the given count directly to the player's lives.
            Player.Instance.Life += count;
        }

        /// <summary>
        /// On a confirmed Facebook login, sets IconId to 0 so the avatar comes from Facebook, loads
        /// the head image, and stores fbid on the first friend record that UpdatePhoto reads.
        /// </summary>
        private void FbLoginSuccess(string actoken, string fbid)
        {
            if (FB.IsLoggedIn)
            {
                Player.Instance.IconId = 0;
                ImageUtil.Instance.SetHeadImage(fbid, topFace);
                FriendData friend = DynamicData.GetInstance().GetFriendDataByIndex(0);
                if (friend != null)
                {
                    friend.fb_id = fbid;
                    DynamicData.GetInstance().Update(friend);
                }
            }
        }

        private void FbUserNameCallback(string fbname)
        {

            AchievementData renameTime = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.RenameTime);
            // Takes the Facebook name only when the RenameTime achievement is below 1 and the name
            // is non-empty. It writes the name to both the player and the first friend record.
            if (renameTime != null && renameTime.Count < 1 && !string.Empty.Equals(fbname))
            {
                FriendData friend = DynamicData.GetInstance().GetFriendDataByIndex(0);
                friend.name = fbname;
                Player.Instance.Name = fbname;
                DynamicData.GetInstance().Update(friend);
            }
        }

        /// <summary>
        /// Turning this object off also runs OnDisable, which removes every event handler it added.
        /// </summary>
        public void SetCommonfrontActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// 顶部bonus icon根据条件显示
        /// </summary>
        /// <param name="code"></param>
        /// <param name="isActive"></param>
        public void ChangeTopItem(int code, bool isActive)
        {
            // Changes the item itself in the top bar at once, while SetTopIconActive changes only
            // its icon.
            borderTop.GetComponent<ScrollView.TopScrollController>().ChangeItem(code, isActive);
        }

        public void SetTopIconActive(int code, bool isActive)
        {
            // Runs as a coroutine on this component, so StopAllCoroutines in StartLoad can cancel
            // a pending icon change.
            StartCoroutine(borderTop.GetComponent<ScrollView.TopScrollController>().SetIconActive(code, isActive));
        }
    }
}
