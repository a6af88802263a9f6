/*
 * Fills a level info popup with the level number, its gold cost, one booster slot per entry in
 * Props for the level's tools, and its earned stars. Init rebuilds everything and runs again
 * whenever PropsController.changeProps fires while the panel is enabled. Booster choices live in
 * propInfos, are toggled by slot clicks, and are written back with UpdateOrInsert on play and on
 * close. A play click checks gold, refreshes and consumes a life, deducts gold and then closes the
 * panel before entering the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine.Events;
using System;
using DG.Tweening;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// 地图关卡信息界面脚本
    /// </summary>
    public class PlayBoardController : MonoBehaviour
    {
        /// <summary>
        /// Raised from Init with 0, the current level id and the Rank_Info transform, and only when
        /// something has subscribed.
        /// </summary>
        public static event Action<int, int, Transform> RankAction;
        /// <summary>
        /// HideStars touches the first three entries, so the array needs at least three; Init then
        /// activates the first starNum.
        /// </summary>
        public GameObject[] Stars;
        /// <summary>
        /// Each slot needs children named Image, Text, Image_add and Image_check, and a Button
        /// component on the slot itself.
        /// </summary>
        public GameObject[] Props;
        Transform RankPanel;
        private Text textId;
        private Level level;
        private List<Item> tools = new List<Item>();
        
        /// <summary>
        /// Holds one entry per Props slot and is allocated on the first Init that finds a level.
        /// </summary>
        private PropInfo[] propInfos;
        
        void Awake()
        {
            // Child paths are resolved once. The share and Facebook buttons call the
            // MainFrontController singleton directly, so it must exist by Awake.
            this.textId = transform.Find("animator/Level_Info/Text_Level").GetComponent<Text>();
            RankPanel = transform.Find("animator/Rank_Info");
            transform.Find("animator/Level_Info/Button_Play").GetComponent<Button>().onClick.AddListener(this.OnPlayClick);
            transform.Find("animator/Level_Info/Button_share").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnShareClick);
            transform.Find("animator/Level_Info/Button_FaceBook").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnFacebookRequestClick);
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a hidden panel is not rebuilt when boosters
            // change.
            PropsController.changeProps += Init;
        }

        private void OnDisable()
        {
            PropsController.changeProps -= Init;
        }
        public void Init()
        {
            // levelId keys the static data lookups, while the index from GetCurrentLevelIndex is
            // what the panel shows and the error log prints.
            var levelId = Data.LocalDynamicData.GetInstance().CurrentLevel;
            var currentLevel = Data.LocalDynamicData.GetInstance().GetCurrentLevelIndex();
            if (RankAction != null)
            {
                RankAction(0, levelId, RankPanel);
            }
            tools = StaticData.GetInstance().GetLevelTools(levelId);
            // Stars are cleared before the level lookup, so a missing level leaves none showing.
            HideStars();
            level = StaticData.GetInstance().GetLevelById(levelId);
            if (level == null)
            {
                Debug.LogError("Not Level : " + currentLevel);
                return;
            }

            textId.text = currentLevel + string.Empty;
            transform.Find("animator/Level_Info/Button_Play/But/gold").GetComponent<Text>().text = level.StageCostGold+ string.Empty;

            var itemCount = Props.Length;


            if (propInfos == null)
            {
                propInfos = new PropInfo[itemCount];
            }


            for (int i = 0; i < itemCount; i++)
            {
                if (i < tools.Count)
                {
                    Props[i].SetActive(true);
                    var sprite = Resources.Load("Texture/UI/" + tools[i].Icon, typeof(Sprite)) as Sprite;
                    Props[i].transform.Find("Image").GetComponent<Image>().sprite = sprite; 
                    // Sizes the image to the sprite's texture rect, which is its native pixel
                    // size.
                    Props[i].transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sprite.textureRect.size;
                    var itemCountNum = DynamicData.GetInstance().GetItemData(tools[i].ID).Count;

                    Props[i].transform.Find("Text").GetComponent<Text>().text = itemCountNum + string.Empty;

                    // Copied so each lambda keeps its own slot rather than the loop variable,
                    // which ends at itemCount.
                    var index = i;

                    Button btn = Props[i].GetComponent<Button>();
                    GameObject add = Props[i].transform.Find("Image_add").gameObject;
                    GameObject checkGo = Props[i].transform.Find("Image_check").gameObject;
                    // Init runs repeatedly, so without clearing, each refresh would stack another
                    // click handler.
                    btn.onClick.RemoveAllListeners();


                    // propInfos is kept between Init calls and a slot is only filled while empty or
                    // holding another booster, so choices made on this panel survive a refresh
                    // from changeProps. Slots are matched to tools by index.
                    if (propInfos[i] == null || propInfos[i].ID != tools[index].ID)
                    {
                        // Fetches the stored record for this tool ID; the fallback below starts it
                        // with state 0.
                        propInfos[i] = DynamicData.Handle.SelectOrInsertByID<PropInfo>(tools[index].ID);
                        if (propInfos[i] == null)
                        {
                            propInfos[i] = new PropInfo(tools[index].ID,0);
                        }
                    }

                    if (itemCountNum > 0)
                    {
                        add.SetActive(false);
                        // The check mark follows the saved state only when at least one is owned.
                        checkGo.SetActive(propInfos[index].State == 1);

                        btn.onClick.AddListener(() =>
                        {
                            AudioManager.Instance.PlaySound(AudioName.ToolSelect);
                            checkGo.SetActive(!checkGo.activeSelf);
                            // The state is read back from the toggled mark: visible gives 1,
                            // hidden gives 0.
                            propInfos[index].State = !checkGo.activeSelf ? 0 : 1;
                        });
                    }
                    else
                    {
                        // When none are owned, the slot shows the add icon and its click opens the
                        // window for that tool ID; the saved State is left as it was.
                        add.SetActive(true);
                        checkGo.gameObject.SetActive(false);
                        btn.onClick.AddListener(() =>
                        {
                            AudioManager.Instance.PlaySound(AudioName.ToolSelect);
                            MainFrontController.Instance.PopPropsWind(tools[index].ID);
                        });
                    }
                }
                else
                {
                    Props[i].SetActive(false);
                }
            }

            // For example, a result of 2 turns on Stars[0] and Stars[1], and Stars[2] stays hidden
            // from HideStars.
            int starNum = StaticData.GetInstance().GetLevelStarBylevel(level);
            for (int i = 0; i < starNum; i++)
            {
                Stars[i].SetActive(true);
            }
        }

        public void OnPlayClick()
        {
            MainFrontController.Instance.HideSettings();
            string status;
            // Gold is only taken when the player has enough. Otherwise the need-gold popup opens
            // and the level does not start. A heart is spent too (hearts regained by time are
            // counted first); with none the heart window opens instead.
            if (Player.Instance.Gold >= level.StageCostGold)
            {
                status = "EnterGame";
                PlayerInfoUtil.CalcLifeByTime();
                if (PlayerInfoUtil.ConsumeLife())
                {
                    // Gold is deducted only after ConsumeLife succeeds, so a failed life check
                    // costs no gold.
                    Player.Instance.Gold -= level.StageCostGold;
                    EnterGame();
                }
                else
                {
                    status = "OnHeartPurchaseClick";
                }
            }
            else
            {
                status = "OnHeartPurchaseClick";
                MainFrontController.Instance.PopNeedGold();
            }
            // The logged status is "EnterGame" only when both the gold and life checks passed.
            PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "OnPlayClick").Add("Status", status).LogEvent("PlayBaoard");

            Scripts.Utils.LogUtils.LogFirstEvent("FirstOpenLevel");

            //保存使用道具状态
            for (int i = 0; i < propInfos.Length; i++)
            {
                // This runs whatever the outcome; on success EnterGame has already saved through
                // OnBoardClose, so the records are written twice.
                DynamicData.Handle.UpdateOrInsert(propInfos[i]);
            }

        }

        void EnterGame()
        {
            // OnBoardClose saves propInfos and hides this popup through PopWinManager before the
            // game is entered.
            OnBoardClose();
            MainFrontController.Instance.EnterGame();
        }

        void HideStars()
        {
            for (int i = 0; i < 3; i++)
            {
                Stars[i].SetActive(false);
            }
        }
        public void OnBoardClose()
        {
            //保存使用道具状态
            for (int i = 0; i < propInfos.Length; i++)
            {
                DynamicData.Handle.UpdateOrInsert(propInfos[i]);
            }
            // The popup is hidden only after every record has been saved.
            PopWinManager.Instance.HideWind(gameObject);
        }

    }
}
