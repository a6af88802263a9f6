/*
 * Runs an achievements popup with three tabs. Awake wires the tab buttons and caches each tab's
 * static achievement list, and Init must run before the window is shown: it refreshes the stored
 * count record, builds the current tab and sets the red badges. InitAchiList rebuilds one tab by
 * pairing each static Achievement with its stored AchievementData and passing each pair to
 * InitAchiItem, which sets the stars, progress, rewards and claim or go button. A claim runs
 * OnItemClaimClick, which advances the stored level, grants the rewards and rebuilds the tab
 * without moving the scroll view, while the isMoving flag blocks tab switching during an
 * auto-scroll tween.
 */
namespace Assets.Scripts.UIController
{
    using DG.Tweening;
    using Assets.Scripts.define;
    using Framework.SQLite3;
    using Framework.Tools;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Assets.PeltaLor.Analysis;
    using Assets.Scripts.Utils;

    public class AchieveController : MonoBehaviour
    {
        #region define
        private Transform panel;
        /// <summary>
        /// Selection highlight for each tab, index 0 for tab 1; InitAchiList shows only the one
        /// that matches the tab being built.
        /// </summary>
        private List<GameObject> tabImage;

        /// <summary>
        /// Icon sizes for reward images: cardSize for icons loaded from Texture/Card, goldSize for
        /// icons loaded from Texture/UI.
        /// </summary>
        private Vector2 cardSize;
        private Vector2 goldSize;
        /// <summary>
        /// Static achievements per tab, filled once in Awake; entry tab - 1 holds the list for that
        /// tab.
        /// </summary>
        private List<List<Achievement>> achiLists;
        private GameObject achiPrefab;
        /// <summary>
        /// Red badge objects, one per tab, toggled by ChangeIcon.
        /// </summary>
        private List<GameObject> iconList;
        /// <summary>
        /// Per-tab counters taken from Player.Instance.AchiList; an entry above zero shows that
        /// tab's badge, and each claim lowers the current tab's entry by one.
        /// </summary>
        private List<int> achiNewList;
        /// <summary>
        /// One-based tab number from 1 to 3, kept so that Init and a claim rebuild the last tab
        /// viewed.
        /// </summary>
        private int currentTab;
        /// <summary>
        /// Index in the tab's achievement list of the first claimable row found during the latest
        /// rebuild, or -1 if there is none; it drives the auto-scroll.
        /// </summary>
        private int claimItemIndex;
        /// <summary>
        /// Row height in pixels, used both for the panel height and for the scroll target.
        /// </summary>
        private static int _itemHeight;
        //移动滚动条判断
        private bool isMoving;
        private AchievementData achiData;
        #endregion
        void Awake()
        {
            panel = transform.Find("animator/root/AchiScroll/Panel");
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnAchieveClose);

            achiPrefab = Resources.Load("prefab/Item_achi") as GameObject;
            tabImage = new List<GameObject>();
            achiLists = new List<List<Achievement>>();
            iconList = new List<GameObject>();

            // index is a fresh copy on each pass, so every listener below captures its own tab
            // number rather than the shared loop variable.
            for (int i = 0; i < 3; i++)
            {
                int index = i + 1;
                GameObject redIcon = transform.Find("animator/root/redIcon" + index).gameObject;
                GameObject iamgeSelect = transform.Find("animator/root/Image_select" + index).gameObject;
                tabImage.Add(iamgeSelect);

                List<Achievement> aciAchievements = StaticData.GetInstance().GetAchieveByType(index);

                transform.Find("animator/root/Tab_" + index).GetComponent<Button>().onClick.AddListener(() =>
                {
                    InitAchiList(index);

                });

                // The highlight image is also a button, so clicking an already selected tab
                // rebuilds it.
                iamgeSelect.GetComponent<Button>().onClick.AddListener(() =>
                {
                    InitAchiList(index);
                });

                achiLists.Add(aciAchievements);

                iconList.Add(redIcon);
            }
            cardSize = new Vector2(55,77);
            goldSize = new Vector2(55,52);
            _itemHeight = 185;
            currentTab = 1;
        }

        public void Init()
        {
            achiData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.AchievementCount);
            isMoving = false;
            InitAchiCount();
            InitAchiList(currentTab);
            // Badges are set after the list is built; InitAchiList does not read achiNewList.
            achiNewList = Player.Instance.AchiList;
            ChangeIcon();
        }

        /// <summary>
        /// 改变图标
        /// </summary>
        void ChangeIcon()
        {
            if (achiNewList == null)
            {
                return;
            }
            for (int i = 0; i < achiNewList.Count; i++)
            {
                // Entry i drives the badge of tab i + 1, so the order of Player.Instance.AchiList
                // must match the tab order.
                iconList[i].SetActive(achiNewList[i] > 0);
            }
        }
        /// <summary>
        /// 初始化登录累积次数
        /// </summary>
        void InitAchiCount()
        {
            achiData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.AchievementCount);

            if (achiData != null)
            {
                // Overwrites the stored count with DynamicData's current achievement count and
                // saves it, so the record is current before any list rebuild.
                achiData.Count = DynamicData.GetInstance().GetAchievementCount();
                DynamicData.GetInstance().UpdateAchievementData(achiData, true);
            }
        }
        /// <summary>
        /// 初始化成就列表 
        ///  /// 说明:1、isMove表示按钮点击后不变化位置， 
        ///  2、 claimItemIndex 按钮点击后，如果第二个选项卡隐藏且位置为1，如果第二个选项卡展示为第一位置为2，第三个则为3.
        /// </summary>
        /// <param name="tab"></param>
        /// <param name="isMove"></param>
        void InitAchiList(int tab, bool isMove = false)
        {
            //再次点击固定位置，不变化
            Debug.Log("tab:"+tab);
            Debug.Log("isMoving:"+isMoving);
            // While the scroll tween runs, a tab click returns without rebuilding; the rebuild after
            // a claim (isMove) still runs, so the claimed row cannot be claimed again.
            if (isMoving && !isMove)
                return;

            currentTab = tab;
            for (int i = 0; i < tabImage.Count; i++)
            {
                tabImage[i].SetActive(tab == i + 1);
            }

            // Reset before the rows are built; InitAchiItem records the first claimable index
            // here.
            claimItemIndex = -1;
            Utility.clearPanel(panel);
            List<Achievement> achievements = achiLists[tab - 1];
            for (int i = 0; i < achievements.Count; i++)
            {
                Achievement achievement = achievements[i];
                //每一个成就
                AchievementData achievementData = DynamicData.GetInstance().GetAchievementDataById(achievement.ID);
                // An achievement with no stored record gets no row.
                if (achievementData != null)
                {
                    GameObject achiItem = Instantiate(achiPrefab);
                    achiItem.transform.SetParent(panel, false);
                    InitAchiItem(i, achievement, achiItem, achievementData);

                }
            }
            //得到panel的长度
            Vector2 size = panel.GetComponent<RectTransform>().sizeDelta;
            // Height is the full static count times 185, including achievements skipped for lack
            // of a record; 8 achievements give 1480.
            size.y = achievements.Count * _itemHeight;
            panel.GetComponent<RectTransform>().sizeDelta = size;

            //为了解决上下按钮点击时屏幕滚动不移动
            if (isMove)
            {
                // After a claim the list keeps its current scroll offset instead of jumping to the
                // next claimable row.
                panel.localPosition = panel.localPosition;
            }
            else
            {
                if (claimItemIndex != -1)
                {
                    // Clamps the target so the last four rows still fill the view: with 10
                    // achievements and the first claimable row at index 8, 8 >= 6, so the target
                    // becomes 6; with fewer than four rows the target is 0.
                    if (claimItemIndex >= achievements.Count - 4)
                    {
                        claimItemIndex = achievements.Count < 4 ? 0 : achievements.Count - 4;
                    }
                    isMoving = true;
                    // Scrolls to index * 185 (6 gives 1110) over (index + 1) * 0.2 seconds (1.4
                    // s), and WaitStop clears isMoving after the same time.
                    panel.DOLocalMoveY(claimItemIndex * _itemHeight, (claimItemIndex + 1) * 0.2f);
                    StartCoroutine(WaitStop((claimItemIndex + 1) * 0.2f));
                }
                else
                {
                    panel.localPosition = Vector3.zero;
                }
            }

        }

        IEnumerator WaitStop(float time)
        {
            yield return new WaitForSeconds(time);
            isMoving = false;
        }
        /// <summary>
        /// 初始化成就项
        /// </summary>
        /// <param name="index"></param>
        /// <param name="achievement"></param>
        /// <param name="achiItem"></param>
        /// <param name="achiData"></param>
        void InitAchiItem(int index, Achievement achievement, GameObject achiItem, AchievementData achiData)
        {
            //把achievement通过|分割
            string[] progress = achievement.Progress.Split('|');
            // Level counts the claimed stages; a negative stored level is treated as 0.
            int level = achiData.Level >= 0 ? achiData.Level : 0;
            for (int j = 0; j < progress.Length; j++)//设置星星
            {
                // Star j + 1 lights when that many stages are claimed: with Progress "10|50|100"
                // and level 2, icons 1 and 2 show and icon 3 hides.
                achiItem.transform.Find("icon_" + (j + 1)).gameObject.SetActive(j + 1 <= level ? true : false);
            }

            // Once every stage is claimed, the last threshold is still shown: level 3 with three
            // thresholds becomes 2, giving target 100.
            if (level >= progress.Length)
                level = progress.Length - 1;
            int target = int.Parse(progress[level]);//目标数
            var des = string.Format(achievement.Des, progress[level]);
            // Font size shrinks with text length: 30 or more characters use 28, 25 to 29 use 30,
            // and shorter text uses 40.
            if (des.Length >= 30)
            {
                achiItem.transform.Find("Text_des").GetComponent<Text>().fontSize = 28;
            }
            else if (des.Length >= 25)
            {
                achiItem.transform.Find("Text_des").GetComponent<Text>().fontSize = 30;
            }
            else
            {
                achiItem.transform.Find("Text_des").GetComponent<Text>().fontSize = 40;
            }
            achiItem.transform.Find("Text_des").GetComponent<Text>().text = des;
            achiItem.transform.Find("Text_process").GetComponent<Text>().text = achiData.Count + "/" + target;
            // Achievements in ACHI_BACK count downward, so a lower Count is better: the fill is
            // target / Count, and the row becomes claimable once Count is at or below the target.
            if (Constants.ACHI_BACK.Contains(achievement.ID))
            {

                // A negative count on such an achievement shows 0/threshold with both bars full.
                if (achiData.Count < 0)
                {
                    achiItem.transform.Find("Text_process").GetComponent<Text>().text = "0/" + progress[level];
                    achiItem.transform.Find("bg/Image_process").GetComponent<Image>().fillAmount = 1f;
                    achiItem.transform.Find("bg_light/Image_process").GetComponent<Image>().fillAmount = 1f;
                }
                else
                {
                    achiItem.transform.Find("bg/Image_process").GetComponent<Image>().fillAmount = (target * 1f) / achiData.Count;
                    achiItem.transform.Find("bg_light/Image_process").GetComponent<Image>().fillAmount = (target * 1f) / achiData.Count;
                }
            }
            else
            {
                achiItem.transform.Find("bg/Image_process").GetComponent<Image>().fillAmount = (achiData.Count * 1f) / (target);
                achiItem.transform.Find("bg_light/Image_process").GetComponent<Image>().fillAmount = (achiData.Count * 1f) / (target);
            }

            // RewardID and RewardNum hold one '&' group per stage, and each group lists
            // '|'-separated item ids and amounts at matching positions.
            string[] rewards = achievement.RewardID.Split('&');
            string[] rewardNums = achievement.RewardNum.Split('&');

            // A row whose clamped level has no reward group keeps the prefab's buttons and reward
            // slots unchanged.
            if (rewards.Length > level)
            {

                string[] rewardInfo = rewards[level].Split('|');
                string[] rewardNum = rewardNums[level].Split('|');

                // Each row has three reward slots; slots beyond the stage's item count are hidden.
                for (int j = 0; j < 3; j++)
                {
                    if (j < rewardInfo.Length)
                    {
                        achiItem.transform.Find("reward" + (j + 1)).gameObject.SetActive(true);
                        achiItem.transform.Find("reward" + (j + 1)).Find("Text").GetComponent<Text>().text = rewardNum[j].ProcessNumOver3();
                        // Item ids from 20300001 to 20300002 take their icon from Texture/Card at
                        // cardSize; all others take it from Texture/UI at goldSize.
                        if (int.Parse(rewardInfo[j])>= 20300001 && int.Parse(rewardInfo[j])<=20300002)
                        {                           
                             achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + StaticData.GetInstance().GetItemById(int.Parse(rewardInfo[j])).Icon, typeof(Sprite)) as Sprite;
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<RectTransform>().sizeDelta = cardSize;
                        }
                        else
                        {
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(int.Parse(rewardInfo[j])).Icon, typeof(Sprite)) as Sprite;
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<RectTransform>().sizeDelta = goldSize;
                        }
                    }
                    else
                    {
                        achiItem.transform.Find("reward" + (j + 1)).gameObject.SetActive(false);
                    }


                }


                // This uses the unclamped stored level, so once every stage is claimed the row
                // falls through to the else branch and shows no buttons.
                if (achiData.Level < rewards.Length)//未领取累计奖励
                {

                    if (Constants.ACHI_BACK.Contains(achievement.ID) && achiData.Count <= target ||
                        !Constants.ACHI_BACK.Contains(achievement.ID) && achiData.Count >= target )
                    {

                        //进入可领取状态时，添加到自动定位索引，滚动条会定位到第一个可领取
                        if (claimItemIndex == -1)
                        {
                            // Only the first claimable row is kept, so the scroll aims at the
                            // topmost one.
                            claimItemIndex = index;
                        }
                        //可领取状态
                        achiItem.transform.Find("Button_go").gameObject.SetActive(false);
                        achiItem.transform.Find("Button_claim").gameObject.SetActive(true);
                        achiItem.transform.Find("bg_light").gameObject.SetActive(true);
                        // Listeners are cleared before one is added, so a click fires a single
                        // claim.
                        achiItem.transform.Find("Button_claim").GetComponent<Button>().onClick.RemoveAllListeners();
                        achiItem.transform.Find("Button_claim").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                            // The captured rewardInfo and rewardNum belong to the stage shown when
                            // the row was built.
                            OnItemClaimClick(achievement, achiItem, achiData, rewardInfo, rewardNum);
                        });
                    }
                    else
                    {
                        achiItem.transform.Find("Button_go").gameObject.SetActive(true);
                        achiItem.transform.Find("Button_claim").gameObject.SetActive(false);
                        achiItem.transform.Find("bg_light").gameObject.SetActive(false);
                        achiItem.transform.Find("Button_go").GetComponent<Button>().onClick.RemoveAllListeners();
                        achiItem.transform.Find("Button_go").GetComponent<Button>().onClick.AddListener(OnAchieveClose);
                    }


                }
                else
                {
                    achiItem.transform.Find("Button_go").gameObject.SetActive(false);
                    achiItem.transform.Find("Button_claim").gameObject.SetActive(false);
                    achiItem.transform.Find("bg_light").gameObject.SetActive(false);

                }
                achiItem.transform.Find("Button_gray").gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// 成就奖励
        /// </summary>
        /// <param name="achievement"></param>
        /// <param name="achiItem"></param>
        /// <param name="achiData"></param>
        public void OnItemClaimClick(Achievement achievement, GameObject achiItem, AchievementData achiData,string [] rewardInfo,string [] rewardNum)
        {
            // Level is advanced and saved first, so the rebuild below shows the next stage and no
            // longer offers this one.
            achiData.Level = achiData.Level + 1;
            DynamicData.GetInstance().UpdateAchievementData(achiData, true);

            // Lowers this tab's badge counter; ChangeIcon hides the badge once the counter reaches
            // 0.
            achiNewList[currentTab - 1] = achiNewList[currentTab - 1] - 1;
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Achievement);

            Assets.Scripts.Utils.ClaimUtil.ClaimRewards(rewardInfo, rewardNum, "Achievement", transform);

            InitAchiCount();
            // isMove is true, so the rebuild runs even during a scroll tween and keeps the scroll
            // offset.
            InitAchiList(currentTab, true);
            // The updated counters are written back to the Player, so the next Init reads them.
            Player.Instance.AchiList = achiNewList;
            ChangeIcon();
            //埋点
            EventTracker.Instance()
            .Add("ButtonClick", "OnItemClaimClick")
            .Add("Id", achiData.ID)
            .Add("Count", achiData.Count)
            .Add("Level", achiData.Level)
            .LogEvent("AchivementBaoard");
        }

        public void OnAchieveClose()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            // Hides this window through PopWinManager; the go buttons reuse this handler.
            PopWinManager.Instance.HideWind(gameObject);
        }
    }

}
