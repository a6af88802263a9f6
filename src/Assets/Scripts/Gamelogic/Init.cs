/*
 * Drives the loading screen: a logo fill bar climbs toward a target while a Firebase connectivity
 * check and login run, then a touch prompt appears and the first tap loads the next scene. Start
 * resets state, runs the check and starts the fill coroutine; PingPass picks the online login or
 * the offline path, and SyncProcess, hooked to data load callbacks, raises the target. The static
 * LoginCompleted flag, a 20-second timeout and the bar reaching its target all lead to ShowTouch,
 * which uses isShow so the load time is logged and the prompt enabled once. The offline path
 * grants first-run gold, rebuilds daily login rows and stores a default sale bundle.
 */
using System;
using System.Collections;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.SDKController;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Firebase;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Gamelogic
{
    public class Init : MonoBehaviour
    {
        /// <summary>
        /// Step added to aimProcess by each SyncProcess call; TryPing resets it to 0.001 and
        /// SlowMove randomizes it while the target is below 0.81.
        /// </summary>
        private float syncDelta = 0.0f;
        /// <summary>
        /// Divisor in SyncProcess: the gap from the target to 1 is split into this many raises.
        /// Awake resets it to 1, so one sync fills the whole gap unless other code changes it.
        /// </summary>
        public static int syncCount = 1;

        private Image logo;
        private GameObject touchIcon;
        private GameObject network;
        private bool isEnter;
        /// <summary>
        /// Static, so other code can set it; once true, Update calls ShowTouch while the prompt is
        /// hidden. Start clears it and CheckTimeOut sets it.
        /// </summary>
        public static bool LoginCompleted = false;
        public static bool TouchClick;
        private System.Random mRandom;
        /// <summary>
        /// Current bar fill, written through LoginProcess so the logo follows it; it can overshoot
        /// 1 by one step.
        /// </summary>
        private float loginProcess;
        /// <summary>
        /// Target the bar climbs to before showing the prompt; starts at 0.8 and is raised by
        /// SyncProcess or set to 1 on the offline path.
        /// </summary>
        private float aimProcess;

        /// <summary>
        /// Guards ShowTouch so the load time is logged and the prompt enabled only once.
        /// </summary>
        private bool isShow = false;
        /// <summary>
        /// Tag passed to HttpUtils.Detect and matched in PingPass, so results carrying other tags
        /// are ignored.
        /// </summary>
        private const int PingCode = 1;

        private float _loginTime = 10.0f;
        private float LoginProcess
        {
            get { return loginProcess; }
            // Also updates the logo fill; a value strictly between 0.95 and 1 triggers ShowTouch,
            // so the prompt appears as the bar nears full even while the coroutine is still
            // stepping.
            set
            {
                loginProcess = value;   
                logo.fillAmount = loginProcess;
                if (loginProcess > 0.95f && loginProcess < 1.0f)
                {
                    ShowTouch();
                }
            }
        }

        protected void Awake()
        {
            PlayerPrefs.SetInt("CAN_SHOW_AD", 0);
            syncCount = 1;
            isShow = false;
            // Fallback: if nothing has marked login complete after 20 seconds, CheckTimeOut forces
            // the bar to finish.
            Invoke("CheckTimeOut", 20.0f);
        }

        protected void Start()
        {
            // Cleared on each launch; the offline path writes a default bundle back if none is
            // stored.
            PlayerPrefsUtility.DeleteKey("SaleBundle");

            logo = transform.Find("logo").GetComponent<Image>();
            touchIcon = transform.Find("touchIcon").gameObject;
            network = transform.Find("Network").gameObject;
            network.transform.Find("Button_retry").GetComponent<Button>().onClick.AddListener(OnRetryClick);
            network.transform.Find("Button_offline").GetComponent<Button>().onClick.AddListener(OnOfflineClick);

            mRandom = new System.Random();
            touchIcon.SetActive(false);
            LoginCompleted = false;
            network.SetActive(false);

            TryPing();
            StartCoroutine("AddProcessEnumerator");
            InvokeRepeating("SlowMove", 0.0f, 1.0f);

            // Start tick count, read back by ShowTouch to log how long loading took.
            LocalDynamicData.GetInstance().LoadingTime = DateTime.Now.Ticks.ToString();

            EventTracker.Instance().LogEvent("Funel_StartLoading");
        }

        /// <summary>
        /// Marks login complete and runs SyncProcess ten times. With syncCount 1 and a target of
        /// 0.8, the first call sets the step to 0.2 and the target to 1.0; later calls keep the 0.2
        /// step, so the target ends at 2.8 and the bar runs on to its 0.99 stop.
        /// </summary>
        private void CheckTimeOut()
        {
            if (!LoginCompleted)
            {
                LoginCompleted = true;
                for (int i = 0; i < 10; i++)
                {
                    SyncProcess();
                }
            }
        }

        void SlowMove()
        {
            // Only while the target is below 0.81 (before any sync): Next(1, 10) yields 1 to 9,
            // giving a step of 0.0005 to 0.0045.
            if (aimProcess < 0.81f)
            {
                syncDelta = mRandom.Next(1, 10) * 0.0005f;
            }
        }

        private void TryPing()
        {
            var firstOpen = PlayerPrefs.GetString("FirstEnterGame", string.Empty);
            // Passes 3 to Detect when FirstEnterGame is unset and 5 otherwise.
            int outCount = String.Empty.Equals(firstOpen) ? 3 : 5;
            StartCoroutine(HttpUtils.Detect("http://console.firebase.google.com", PingCode, outCount));
            // Resets the bar to empty and the target to 0.8, so a retry restarts the climb from
            // zero.
            syncDelta = 0.001f;
            aimProcess = 0.8f;
            logo.fillAmount = 0;
            LoginProcess = 0;
        }

        /// <summary>
        /// Handler for HttpUtils.PingPass. Goes online (DelayEnter) only when Firebase dependencies
        /// are available, the tag matches and the check succeeded; missing dependencies or no
        /// connectivity go offline (DelayEnter2); with dependencies available, a result for another
        /// tag is ignored. Both paths wait one second.
        /// </summary>
        void PingPass(bool connectivity, int pingCode)
        {
            DependencyStatus dependencyStatus = FirebaseApp.CheckDependencies();

            if (dependencyStatus == DependencyStatus.Available)
            {
                if (pingCode == PingCode)
                {
                    if (connectivity)
                    {
                        Invoke("DelayEnter", 1);
                    }
                    else
                    {
                        Invoke("DelayEnter2", 1);
                    }
                    
                }
            }
            else
            {
                Invoke("DelayEnter2", 1);
            }
        }

        private void DelayEnter()
        {
           LoginController.Instance.StartLogin();
        }
        private void DelayEnter2()
        {
            // Stops the running fill coroutine so the one OnOfflineClick starts is the only one
            // stepping the bar.
            StopAllCoroutines();
            OnOfflineClick();
           
            //离线模式下默认获取礼包1
            var saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (null == saleBundle)
            {
                saleBundle = new SaleBundle(20.78f, 1.99f, "1508732400", "1508908800", "20000001|20300002|20300003|20500003", "280|2|2|1", 30, "tripeaks.bundle1", "tripeaks.bundle2", 10020010, 10010005);
                PlayerPrefsUtility.SetT<SaleBundle>(saleBundle);
            }
        }

        void OnEnable()
        {
            HttpUtils.PingPass += PingPass;
            // Each data load callback raises the target through SyncProcess; OnDisable
            // unsubscribes both handlers so a disabled screen gets no events.
            DataSynconizer.LoadCallback += SyncProcess;
        }

        void OnDisable()
        {
            HttpUtils.PingPass -= PingPass;
            DataSynconizer.LoadCallback -= SyncProcess;
        }

        private void ShowTouch()
        {
            Debug.Log("showTouch");
            CancelInvoke("SlowMove");
            // Writes the field rather than the property, so the setter's ShowTouch trigger is not
            // re-entered; the bar is forced full even on the timeout path.
            loginProcess = 1;
            logo.fillAmount = 1;
            if (isShow)
            {
                return;
            }

            isShow = true;
         
            // Elapsed seconds since Start's LoadingTime, rounded to two decimals, e.g. 3.456 s is
            // logged as 3.46.
            var nowTime = new TimeSpan(DateTime.Now.Ticks);
            var loadTime = new TimeSpan(long.Parse(LocalDynamicData.GetInstance().LoadingTime));
            var timeDifferenceTimeSpan = nowTime.Subtract(loadTime).Duration();
            var value= (float)Math.Round(timeDifferenceTimeSpan.TotalSeconds, 2);
            
            PeltaLorLog.Instance.GpLogLoading("" + value);
           
            CancelInvoke("AutoLoad");
            CancelInvoke("SlowMove");
            touchIcon.SetActive(true);
        }

        /// <summary>
        /// Restarts the fill coroutine after raising the target. While the target is below 0.81 the
        /// step becomes the gap to 1 divided by syncCount: with syncCount 4, 0.8 becomes 0.85; the
        /// next call keeps the 0.05 step, giving 0.9.
        /// </summary>
        private void SyncProcess()
        {
            StopAllCoroutines();
            if (Mathf.Abs(aimProcess) < 0.81f)
            {
                syncDelta = (1 - aimProcess) / syncCount;
            }
            aimProcess += syncDelta;
            StartCoroutine("AddProcessEnumerator");
        }

        /// <summary>
        /// Steps the bar by 0.01. Below 0.8 it yields twice per step; at or above 0.8 it steps once
        /// per wait while under aimProcess, and the first time it is not under, it takes one last
        /// step and shows the prompt. It also stops at 0.99.
        /// </summary>
        IEnumerator AddProcessEnumerator()
        {
            WaitForSeconds seconds = new WaitForSeconds(0.01f);
            while (true)
            {
                if (LoginProcess >= 0.8f)
                {
                    if (LoginProcess < aimProcess )
                    {
                        LoginProcess += 0.01f;
                    }
                    else
                    {
                        LoginProcess += 0.01f;
                        CancelInvoke("SlowMove");
                        ShowTouch();
                        break;
                    }
                }
                else
                {
                    LoginProcess += 0.01f;
                    yield return seconds;
                }

                if (LoginProcess >= 0.99f)
                {
                    CancelInvoke("SlowMove");
                    ShowTouch();
                    break;
                }
                yield return seconds;
            }
        }

        private void InitPeltaLorComponent()
        {
            // Assumes a "PeltaLor" object exists in the scene; adds each component only if absent.
            InAppPurchaseSup purchaseSup = GameObject.Find("PeltaLor").GetComponent<InAppPurchaseSup>();
            if (null == purchaseSup)
            {
                GameObject.Find("PeltaLor").AddComponent<InAppPurchaseSup>();
            }
            NotificationUtils notif = GameObject.Find("PeltaLor").GetComponent<NotificationUtils>();
            if (null == notif)
            {
                GameObject.Find("PeltaLor").AddComponent<NotificationUtils>();
            }
        }


        private void EnterScene()
        {
            // Counts how many times the player has tapped past the loading screen.
            int OpenGameNum = PlayerPrefs.GetInt("OpenGameNum", 0);
            PlayerPrefs.SetInt("OpenGameNum", OpenGameNum + 1);
            InitPeltaLorComponent();
            TouchClick = true;
            EventTracker.Instance().LogEvent("Funel_TouchClick");
            EventTracker.Instance().Add("ButtonClick", "ShowTouch").LogEvent("Splash_ui");
            LogUtils.LogDayEvent();
            DynamicData.GetInstance();
            StaticData.GetInstance();

            // Players who finished the tutorial or are past level 10010001 go to the planet map
            // (Lobby); everyone else starts in the tutorial.
            GameSceneManager.Instance.LoadScene(PlayerPrefs.GetInt("IsPlayedTutorial", 0) != 0 || Player.Instance.Level > Constants.LEVEL_1 ? Constants.Scene.Lobby : Constants.Scene.Tutorial);
        }

        void Update()
        {
            // Taps register only once the prompt is visible; isEnter stops a second release from
            // loading the scene twice.
            if (touchIcon.activeSelf)
            {
                if (Input.GetMouseButtonUp(0) && !isEnter)
                {
                    isEnter = true;
                    EnterScene();
                }
            }
            else
            {
                // Picks up login completion flagged by other code and brings up the prompt.
                if (LoginCompleted)
                {
                    ShowTouch();
                }
            }
        }

        private void OnRetryClick()
        {
            EventTracker.Instance().LogEvent("Funel_RetryClick");
            EventTracker.Instance().Add("ButtonClick", "OnRetryClick").LogEvent("Splash_ui");
            // Hides the network panel and restarts both the check and the climb from zero.
            network.SetActive(false);
            TryPing();
            StartCoroutine("AddProcessEnumerator");
        }

        private void OnOfflineClick()
        {
            EventTracker.Instance().LogEvent("Funel_OfflineClick");
            EventTracker.Instance().Add("ButtonClick", "OnOfflineClick").LogEvent("Splash_ui");
            
            network.SetActive(false);

            // With a target of 1 the coroutine runs the bar to full without waiting for any sync.
            aimProcess = 1;
            syncDelta = 0.01f;
            StartCoroutine("AddProcessEnumerator");

            Debug.Log("ADDGOLDUSER:" + PlayerPrefs.GetInt("ADDGOLDUSER", 0));
            // One-time gold grant guarded by ADDGOLDUSER, which is set to 1 right after whether or
            // not the grant ran: players at or below LEVEL_1 get NEWER_GOLD, others have gold
            // multiplied by USER_ADD_TIMES and their daily state reset.
            if (PlayerPrefs.GetInt("ADDGOLDUSER", 0) == 0)
            {
                if (Player.Instance.Level <= Constants.LEVEL_1)
                {
                    Player.Instance.Gold = Constants.NEWER_GOLD;
                }
                else
                {   
                    Player.Instance.Gold *= Constants.USER_ADD_TIMES;
                    Player.Instance.DailyId = 1;
                    Player.Instance.DailyTime = "0";
                }
            }

            PlayerPrefs.SetInt("ADDGOLDUSER", 1);

            // Rebuilds the DailyLogin rows from static data on every offline entry, replacing
            // whatever was stored.
            DynamicData.GetInstance().DeleteAll<DailyLogin>();
            var dailyLogin = StaticData.GetInstance().GetDailyLogin();
            DynamicData.GetInstance().InsertAll(dailyLogin);
            // Wraps the daily index back to 1 once past day 7 for players with at least 7 gift
            // days.
            if (Player.Instance.GiftDays >= 7&& Player.Instance.DailyId>7)
            {
                Player.Instance.DailyId = 1;
            }
        }
    }
}
