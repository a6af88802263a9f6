/*
 * Shows the holiday task board: one task row per Christmas event, four lighting trees, four gift
 * boxes and a Santa bonus. Init loads the events and saved festival config, fills both timer
 * labels and builds the rows; InitTaskPanel rebuilds them whenever the timers, a reset or a
 * closing festival change the state. A task whose tool count reaches its target lights its tree
 * and box and enables the matching box button. OpenBox claims that box's rewards once and may
 * start the Santa sequence through coroutines. While enabled, the component listens to the
 * player's two festival timer values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using System;
using Framework.SQLite3;
using System.Resources;
using Framework.Tools;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Assets.PeltaLor.Analysis;
namespace Assets.Scripts.UIController
{
    public class HolidayController : MonoBehaviour
    {
        private Transform panel;
        private GameObject itemTask0;
        private Text textTimer;
        private Text resetTimer;
        /// <summary>
        /// Event definitions from static data; their list position is the slot index into the
        /// four-entry UI lists below, so at most four events can be shown.
        /// </summary>
        private List<ChristmasEvent> christmasEvents;
        private bool isCountDown;

        private List<GameObject> resetBg;
        private List<GameObject> grayItem;
        private List<SkeletonAnimation> treeAnimations;
        private List<SkeletonAnimation> boxAnimations;
        private List<Button> boxButtons;
        private SkeletonAnimation santaAnimation;
        private Action closeCallback;
        private FestivalTime festConfig;
        private bool isStop = false;
        /// <summary>
        /// Maps an event slot to the tree it lights. Slot 0 lights tree index 2 (object
        /// "Christmas_w3", animation "W3"), and slot 1 lights tree 0 ("W1").
        /// </summary>
        private int[] toolIds = new int[] { 2, 0, 1 ,3};
        /// <summary>
        /// Number of completed tasks whose box is still unopened. It drives the holiday icon and is
        /// recounted by every InitTaskPanel call.
        /// </summary>
        private int giftCount = 0;
        private void Awake()
        {
            panel = this.transform.Find("animator/TaskPanel/TaskScroll/Panel");
            textTimer = transform.Find("animator/Text_timer").GetComponent<Text>();
            resetTimer = transform.Find("animator/TaskPanel/Text_reset").GetComponent<Text>();
            transform.Find("animator/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            santaAnimation = transform.Find("animator/Christmas_santa").GetComponent<SkeletonAnimation>();
            resetBg = new List<GameObject>(4);
            grayItem = new List<GameObject>(4);
            treeAnimations = new List<SkeletonAnimation>(4);
            boxAnimations = new List<SkeletonAnimation>(4);
            boxButtons = new List<Button>(4);
            // Scene objects are numbered 1 to 4, while the lists are filled at positions 0 to 3.
            for (int i = 1; i <= 4; i++)
            {
                // A fresh copy is captured for each lambda. Capturing the shared loop variable i
                // would make every button see its final value, 5.
                int index = i - 1;     
                resetBg.Add(transform.Find("animator/TaskPanel/ResetItem" + i).gameObject);
                grayItem.Add(transform.Find("animator/TaskPanel/GrayItem" + i).gameObject);
                treeAnimations.Add(transform.Find("animator/Christmas_w" + i).GetComponent<SkeletonAnimation>());
                boxAnimations.Add(transform.Find("animator/Christmas_b" + i).GetComponent<SkeletonAnimation>());
                Button btn = transform.Find("animator/Button_" + i).GetComponent<Button>();
                btn.onClick.AddListener(() =>
                {
                    OpenBox(index);
                }); 
                boxButtons.Add(btn);
            }
            itemTask0 = Resources.Load("prefab/Item_task") as GameObject;
        }

        void Start()
        {
            var helpButton = this.transform.Find("animator/TaskPanel/Button_help").GetComponent<Button>();
            helpButton.onClick.AddListener(() =>
            {
                MainFrontController.Instance.PopHolidayTask(null);
            });
        }
        /// <summary>
        /// The reset timer label is filled before InitTaskPanel because the panel tests that label
        /// for "stop". Passing the same value as old and new just reuses the change handlers to
        /// fill the labels.
        /// </summary>
        public void Init(Action callback = null)
        {
            closeCallback = callback;
            christmasEvents = StaticData.GetInstance().GetChristmasEvent();
            festConfig = PlayerPrefsUtility.GetT<FestivalTime>();
            UpdateFestivalResetTime(Player.Instance.FestivalResetTime, Player.Instance.FestivalResetTime);
            UpdateFestivalTime(Player.Instance.FestivalTime, Player.Instance.FestivalTime);
            InitTaskPanel();
            GetSantaGift();
            EventTracker.Instance().Add("ButtonClick", "HolidayOpen").LogEvent("HolidayBaoard");
		}

        private void OnEnable()
        {
            // The handlers are registered only while the panel is enabled and are removed again in
            // OnDisable, so a hidden panel never receives timer updates.
            Player.Instance.Register(PlayerEnum.FestivalTime, UpdateFestivalTime);
            Player.Instance.Register(PlayerEnum.FestivalResetTime, UpdateFestivalResetTime);
        }

        private void OnDisable()
        {
            // Stopping the coroutines also cancels pending tree or box lighting and any Santa
            // sequence that has not reached its claim yet.
            StopAllCoroutines();
            isCountDown = false;
            Player.Instance.UnRegister(PlayerEnum.FestivalTime, UpdateFestivalTime);
            Player.Instance.UnRegister(PlayerEnum.FestivalResetTime, UpdateFestivalResetTime);
        }

        private void UpdateFestivalResetTime(object oldStr, object newStr)
        {
            // Null values are ignored here, unlike in UpdateFestivalTime, which assumes a value is
            // always present.
            if (resetTimer == null || newStr == null)
            {
                return;
            }
            resetTimer.text = newStr.ToString();
        }

        private void UpdateFestivalTime(object oldStr, object newStr)
        {
            textTimer.text = newStr.ToString();
            // When the festival text turns to "close soon", the board stops the festival reset on
            // the front controller and rebuilds itself.
            if (newStr.ToString().Equals("close soon"))
            {
                isStop = true;
                MainFrontController.Instance.StopFestReset();
                InitTaskPanel();
            }
        }

        /// <summary>
        /// Rebuilds every task row from scratch. Each event gets a persisted Festival record,
        /// created and inserted on first sight. Its row then takes one of three states: completed
        /// (tool count at least NeedToolNum), stopped (reset label reads "stop") or active.
        /// </summary>
        private void InitTaskPanel()
        {
            giftCount = 0;
            Utility.clearPanel(panel);
            GameObject go;
            int setCount;
            // Counts the unopened completed boxes in this pass and is used as their lighting delay
            // in seconds. Three such boxes light at 0, 1 and 2 seconds.
            int finNumber = 0;
            for (int i = 0; i < christmasEvents.Count; i++)
            {
                int index = i;
                ChristmasEvent christmasEvent = christmasEvents[i];
                Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(christmasEvent.Planet);
                setCount = 0;
                if (festival == null)
                {
                    festival = DynamicData.GetInstance().CreateFestival(christmasEvent);
                    DynamicData.GetInstance().Insert(festival);
                }
                // State is a '|'-separated list; setCount counts non-zero numeric entries. When every
                // entry is non-zero (setCount == list.Length) the task shows only the reset button.
                // Example: "1|0|2" gives setCount 2 of 3.
                string[] list = festival.State.Split('|');
                for (int j = 0; j < list.Length; j++)
                {
                    int result;
                    if(Int32.TryParse(list[j],out result))
                    {
                        if (result != 0)
                        {
                            setCount++;
                        }
                    }                
                }
                ItemData data = DynamicData.GetInstance().GetItemData(christmasEvents[i].ToolID);
                int toolCount = data.Count;
                go = Instantiate(itemTask0);
                go.name = "GoldItem" + i;
                go.transform.SetParent(panel, false);
                Sprite sprite = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(christmasEvents[i].ToolID).Icon, typeof(Sprite)) as Sprite;
                go.transform.Find("event_icon").GetComponent<Image>().sprite = sprite;
                if (sprite != null)
                {
                    go.transform.Find("event_icon").GetComponent<RectTransform>().sizeDelta = sprite.textureRect.size;
                }
                go.transform.Find("Text_process").GetComponent<Text>().text = toolCount + "/" + christmasEvents[i].NeedToolNum;
                go.transform.Find("Button_reset/Text_process").GetComponent<Text>().text = toolCount + "/" + christmasEvents[i].NeedToolNum;
                go.transform.Find("Button_reset/Text_cost").GetComponent<Text>().text = string.Empty + christmasEvents[i].ResetCost;
                // Completed task: the row loses its go and reset buttons and grays out. Its tree
                // and box light up, with a delay if the gift is unclaimed, or are set straight to
                // their end state if IsFinish is already set.
                if (toolCount >= christmasEvents[i].NeedToolNum)
                {
                    go.transform.Find("Button_reset").gameObject.SetActive(false);
                    go.transform.Find("Button_go").gameObject.SetActive(false);
                    grayItem[i].SetActive(true);
                    if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                    {
                        resetBg[i].SetActive(false);
                    }

                    if (festival.IsFinish == 0)
                    {
                        giftCount++;
                        StartCoroutine(WaitLightTree(index, finNumber));
                        StartCoroutine(WaitLightBox(index, finNumber));
                        boxButtons[i].gameObject.SetActive(true);
                        finNumber++;
                    }
                    else
                    {
                        // The tree is chosen through toolIds, while the box uses the slot index
                        // directly.
                        treeAnimations[toolIds[index]].state.SetAnimation(0, "W" + (toolIds[index] + 1), true);
                        boxAnimations[i].state.SetAnimation(0, "Box"+(i+1)+"_end", true);
                        boxButtons[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    boxButtons[i].gameObject.SetActive(false);
                    // An incomplete task during the stopped reset window is grayed out and shows
                    // its reset background.
                    if (resetTimer.text.Equals("stop"))
                    {
                        go.transform.Find("Button_go").gameObject.SetActive(false);
                        grayItem[i].SetActive(true);
                        if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                        {
                            resetBg[i].SetActive(true);
                        }
                    }
                    else
                    {
                        // A level of zero is replaced with Constants.LEVEL_1 before the region
                        // math.
                        if (Player.Instance.Level == 0)
                        {
                            Player.Instance.Level = Constants.LEVEL_1;
                        }
                        // The level is split into a region base and an offset. Level 20005 gives
                        // curRegion 5 and lastRegionPlanet 20000, so an event with Planet 20000
                        // counts as unlocked and one with Planet 30000 stays grayed.
                        int curRegion = Player.Instance.Level % 10000;
                        int lastRegionPlanet = Player.Instance.Level - curRegion;
                        if (lastRegionPlanet >= christmasEvent.Planet)
                        {
                            grayItem[i].SetActive(false);
                            // Listeners are cleared first so that each rebuild leaves exactly one
                            // handler on the button.
                            go.transform.Find("Button_go").GetComponent<Button>().onClick.RemoveAllListeners();
                            go.transform.Find("Button_go").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                PopWinManager.Instance.HideWind(gameObject, false);
                                // If the player is already on the event's planet, the map opens
                                // directly. Otherwise CurrentLevel is set to the planet's first
                                // level, for example 20000 becomes 20001, before the map opens.
                                if (LocalDynamicData.GetInstance().GetCurrentPlanet() == christmasEvent.Planet)
                                {
                                    MainFrontController.Instance.EnterMapAni(true);
                                }
                                else
                                {
                                    LocalDynamicData.GetInstance().CurrentLevel = christmasEvent.Planet + 1;
                                    MainFrontController.Instance.EnterMapAni(false);
                                }
                                EventTracker.Instance().Add("ButtonClick", "BtnGo")
                                   .Add("Planet", christmasEvent.Planet + string.Empty)
                                   .LogEvent("HolidayBaoard");
                            });
                            go.transform.Find("Button_reset").GetComponent<Button>().onClick.RemoveAllListeners();
                            go.transform.Find("Button_reset").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                ResetFestival(christmasEvent, festival);
                            });
                        }
                        else
                        {
                            grayItem[i].SetActive(true);
                            go.transform.Find("Button_go").gameObject.SetActive(false);
                        }

                        // Every State entry is non-zero, so the row switches to reset-only mode:
                        // the go button and the progress text are hidden, the reset button is
                        // shown and the reset background is turned on.
                        if (setCount == list.Length)
                        {
                            go.transform.Find("Button_reset").gameObject.SetActive(true);
                            go.transform.Find("Button_go").gameObject.SetActive(false);
                            grayItem[i].SetActive(false);
                            go.transform.Find("Text_process").gameObject.SetActive(false);
                            if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                            {
                                resetBg[i].SetActive(true);
                            }
                        }
                        else
                        {
                            if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                            {
                                resetBg[i].SetActive(false);
                            }
                        }
                    }
                }
            }
            // The icon stays visible while at least one completed box is still unopened.
            MainFrontController.Instance.ShowHolidayIcon(giftCount > 0);
        }

        /// <summary>
        /// The delay is the finNumber passed in, in whole seconds, so the trees light one after
        /// another.
        /// </summary>
        private IEnumerator WaitLightTree(int index, int waitTime)
        {
            yield return new WaitForSeconds(waitTime * 1.0f);
            treeAnimations[toolIds[index]].state.SetAnimation(0, "W" + (toolIds[index] + 1), true);

        }

        private IEnumerator WaitLightBox(int index, int waitTime)
        {
            yield return new WaitForSeconds(waitTime * 1.0f);
            boxAnimations[index].state.SetAnimation(0, "Box"+(index+1), true);

        }

        /// <summary>
        /// The tool count and IsFinish are checked again at click time, so repeated clicks or a
        /// stale button claim the rewards only once. The icon state is updated even when nothing is
        /// claimed.
        /// </summary>
        private void OpenBox(int index)
        {
            ChristmasEvent christmasEvent = christmasEvents[index];

            Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(christmasEvent.Planet);
            ItemData data = DynamicData.GetInstance().GetItemData(christmasEvent.ToolID);
            int toolCount = data.Count;
            if (toolCount >= christmasEvent.NeedToolNum && festival.IsFinish == 0)
            {
                // RewardID and RewardNum are parallel '|'-separated lists. For example, "5|7" with
                // "100|2" means two reward entries.
                string[] rewardIds = christmasEvent.RewardID.Split('|');
                string[] rewardNums = christmasEvent.RewardNum.Split('|');
                ClaimUtil.ClaimRewards(rewardIds, rewardNums,"Holiday",this.transform, null);
				// The box is marked finished and saved before the animation runs. Later
				// InitTaskPanel passes then show this box in its "_end" state.
				festival.IsFinish = 1;
                DynamicData.GetInstance().UpdateFestival(festival);
                boxAnimations[index].state.SetAnimation(0, "Box" + (index + 1) + "_open", false);
                // After half a second the Santa bonus is checked, so opening the last box can
                // trigger it.
                StartCoroutine(AfterOpenBox());
                giftCount--;
            }
            MainFrontController.Instance.ShowHolidayIcon(giftCount > 0);
        }

        private IEnumerator AfterOpenBox()
        {
            yield return new WaitForSeconds(0.5f);
            GetSantaGift();
        }


        /// <summary>
        /// Santa runs only when GainFestivalGifts reports true and the Santa item exists with a
        /// count of zero. It also needs a Santa event in static data. Its rewards are claimed 3.5
        /// seconds later in SantaBox.
        /// </summary>
        private void GetSantaGift()
        {
            ItemData santaData = DynamicData.GetInstance().GetItemData(Constants.ITEM_SANTA);
            if (DynamicData.GetInstance().GainFestivalGifts() && santaData != null && santaData.Count == 0)
            {
                ChristmasEvent santaEvents = StaticData.GetInstance().GetChristmasEventSanta();
                if (santaEvents != null)
                {
                    santaAnimation.state.SetAnimation(0, "Santa_2in", false);
                    StartCoroutine(SantaBox(santaEvents));
                }
            }
        }

        private IEnumerator SantaBox(ChristmasEvent santaEvents)
        {
            // The wait covers the "Santa_2in" animation. If the panel is disabled during this
            // wait, the claim below never runs.
            yield return new WaitForSeconds(3.5f);
            santaAnimation.state.SetAnimation(0, "Santa_4open", false);
            StartCoroutine(HideSanta());
            string[] rewardIds = santaEvents.RewardID.Split('|');
            string[] rewardNums = santaEvents.RewardNum.Split('|');
            ClaimUtil.ClaimRewards(rewardIds, rewardNums,"Santa",this.transform, null);

            // The Santa item count, which GetSantaGift requires to be zero, is updated right after
            // the claim.
            DynamicData.GetInstance().UpdateItemData(Constants.ITEM_SANTA, 1,true);
            MainFrontController.Instance.StopFestReset();
        }

        private IEnumerator HideSanta()
        {
            // Santa is hidden four seconds after "Santa_4open" starts, which is 7.5 seconds after
            // the sequence began.
            yield return new WaitForSeconds(4.0f);
            santaAnimation.gameObject.SetActive(false);
        }

        /// <summary>
        /// A reset is allowed only while the current timestamp lies inclusively between the saved
        /// festival start and end. Without saved config nothing happens.
        /// </summary>
        private void ResetFestival(ChristmasEvent christmasEvent, Festival festival)
        {
            if (festConfig == null)
            {
                return;
            }
            long start = long.Parse(festConfig.StartTime);
            long end = long.Parse(festConfig.EndTime);
            long curTimestamp = TimeUtil.GetTimeStamp();
            if (curTimestamp >= start && curTimestamp <= end)
            {
               // When ResetHintShow is 1 the confirmation is skipped and gold is checked directly.
               // This direct path only handles a gold-priced reset; other currencies do nothing
               // here.
               if (LocalDynamicData.GetInstance().ResetHintShow == 1)
                {
                    if (christmasEvent.ResetCostCur == Constants.ITEM_GOLD)
                    {
                        if (Player.Instance.Gold >= christmasEvent.ResetCost)
                        {
                            RefreshProps(christmasEvent, festival);
                        }
                        else
                        {
                            MainFrontController.Instance.PopNeedGold();
                            EventTracker.Instance().Add("ButtonClick", "ResetFestival")
                                .Add("Status", "PopNeedGold")
                                .LogEvent("HolidayBaoard");
                        }
                    }
                }
                else
                {
                    // Otherwise the confirmation window is shown, and it receives RefreshProps as
                    // the callback to apply the reset.
                    MainFrontController.Instance.PopResetWind(christmasEvent, festival, RefreshProps);
                   
                }
            }
        }

        /// <summary>
        /// Applies a reset. Gold is deducted without checking here, which relies on the caller's
        /// gold check or on the confirmation window. The festival record is then reset, the rows
        /// are rebuilt and the map props are refreshed.
        /// </summary>
        private void RefreshProps(ChristmasEvent christmasEvent, Festival festival)
        {
            EventTracker.Instance().Add("ButtonClick", "ResetFestival")
                        .Add("Status", "RefreshProps")
                        .LogEvent("HolidayBaoard");
            Player.Instance.Gold -= christmasEvent.ResetCost;
            DynamicData.GetInstance().ResetFestival(christmasEvent, festival);
            InitTaskPanel();
            MainFrontController.Instance.RefreshMapProps();
        }

        private void OnCloseClick()
        {
            EventTracker.Instance().Add("ButtonClick", "HolidayClose").LogEvent("HolidayBaoard"); 
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject, false);
            // The callback given to Init runs after the window is hidden. It may be null.
            if (closeCallback != null)
            {
                closeCallback();
            }
        }
    }
}
