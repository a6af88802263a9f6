/*
 * Runs the level-complete panel. PopSuccess sets the success flags, counts the score up, pays the
 * level's gold reward, raises RankAction, reveals the stars and raises the player's unlocked
 * level. The buttons wired in Awake do nothing until the star reveal sets couldClick. Continue and
 * close both move CurrentLevel to the next level, hide the panel and open the map; they differ
 * only in Constants.is_success_continue. Replay charges StageCostGold and restarts the same level
 * through the CardHandle on "Canvas".
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.SQLite3;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using System;
using System.Collections;
using Assets.Scripts.Utils;
using Assets.PeltaLor.Analysis;

namespace Assets.Scripts.UIController { 
public class SuccessController : MonoBehaviour
    {
        /// <summary>
        /// 分数, 等级, 排行面板
        /// </summary>
        public static event Action<int,int,Transform> RankAction;

        /// <summary>
        /// ShowStarEnumerator indexes elements 0 to 2, so this array needs at least three entries.
        /// </summary>
        public GameObject[] SuccessStars;

        Transform rankPanel;
        Text successTextLevel;
        Text successTextScore;
        Text successTextCompletion;
        Text successTextStreaks;
        Text successTextAll;
        int currenLv;
        int trueScore;
        int _displayScore;
        /// <summary>
        /// The setter rewrites the score text on every assignment, so each AddScoreEnumerator step
        /// shows at once; Awake must have found successTextScore first.
        /// </summary>
        int displayScore
        {
            get
            {
                return _displayScore;
            }
            set
            {
                _displayScore = value;
                successTextScore.text = string.Empty + _displayScore;
            }
        }
        /// <summary>
        /// Step per tick, 1% of the score truncated: 250 gives 2, and any score under 100 gives 0,
        /// so the count-up jumps straight to the final value.
        /// </summary>
        int deltaScore;
        bool couldClick = false;
        Level level;

        void Awake()
        {
            // Every child is found by a fixed path; if one is missing, Find returns null and the
            // chained GetComponent throws.
            rankPanel = transform.Find("animator/root/Rank_Info");
            successTextLevel = transform.Find("animator/root/Level_Info/Text_Level").GetComponent<Text>();
            successTextScore = transform.Find("animator/root/Level_Info/Text_Score").GetComponent<Text>();
            successTextCompletion = transform.Find("animator/root/Level_Info/Text_Completion").GetComponent<Text>();
            successTextStreaks = transform.Find("animator/root/Level_Info/Text_Streaks").GetComponent<Text>();
            successTextAll = transform.Find("animator/root/Level_Info/Text_All").GetComponent<Text>();
            Button buttonShare = transform.Find("animator/root/Level_Info/Button_Share").GetComponent<Button>();
            // Binds to MainFrontController.Instance as it is when Awake runs, so that singleton
            // must exist before this panel wakes.
            buttonShare.onClick.AddListener(MainFrontController.Instance.OnShareClick);
            Button buttonNext = transform.Find("animator/root/Level_Info/Button_Next").GetComponent<Button>();
            buttonNext.onClick.AddListener(OnContinueClick);
            Button buttonReplay = transform.Find("animator/root/Level_Info/Button_Replay").GetComponent<Button>();
            buttonReplay.onClick.AddListener(OnReplayClick);
        }

        /// <summary>
        /// Sets the PlanetCount achievement count to the current planet index plus one and saves
        /// it, or does nothing if that achievement has no data.
        /// </summary>
        void changePlanet()
        {
            AchievementData data = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.PlanetCount);
            if (data != null)
            {
                data.Count = LocalDynamicData.GetInstance().GetCurrentPlanetIndex() + 1;
                DynamicData.GetInstance().UpdateAchievementData(data, true);
            }
        }
        /// <summary>
        /// Each 0.01 s step removes the previous offset before adding a new random one within
        /// radius 4. The transform only jitters around its start point and returns exactly to it
        /// after the loop.
        /// </summary>
        IEnumerator Shake(float InTime ,Transform InTrans)
        {
            Vector3 Delta = Vector3.zero;
            while (InTime > 0)
            {
                InTrans.localPosition -= Delta;
                Vector2 Random = UnityEngine.Random.insideUnitCircle * 4;
                Delta = new Vector3(Random.x, Random.y, 0);
                InTrans.localPosition += Delta;
                yield return new WaitForSeconds(0.01f);
                InTime -= 0.01f;
            }
            InTrans.localPosition -= Delta;
        }

        /// <summary>
        /// Must be run with StartCoroutine: an iterator body does not execute until it is
        /// enumerated, so a plain call does nothing.
        /// </summary>
        public IEnumerator PopSuccess(int inScore , int inHandGold)
        {
            EventTracker.Instance().Add("ButtonClick","PopSuccess").LogEvent("SuccessBaoard");

            Constants.everSuccess = true;
            Constants.is_success_level = true;
            couldClick = false;
            trueScore = inScore;
            displayScore = 0;
            deltaScore = (int)(inScore * 0.01f);
            // The count-up runs alongside the rest of this coroutine, including the shake wait.
            StartCoroutine("AddScoreEnumerator");

            int currenLevel = LocalDynamicData.GetInstance().CurrentLevel;
            currenLv = currenLevel;
            level = StaticData.GetInstance().GetLevelById(currenLevel);

            // Only the id modulo 10000 is shown, so a level id of 20015 displays as "LEVEL 15".
            successTextLevel.text = "LEVEL " + currenLevel % 10000;
            successTextCompletion.text = string.Empty + level.GoldReward;
            successTextStreaks.text = string.Empty + inHandGold;
            successTextAll.text = string.Empty + (level.GoldReward + inHandGold);
            Text StageCoIn = transform.Find("animator/root/Level_Info/Button_Replay/Text").GetComponent<Text>();
            StageCoIn.text = level.StageCostGold + string.Empty;
            // The reward is paid on every pop of this panel, including after a replay.
            Player.Instance.Gold += level.GoldReward;

            // The PlayerPrefs key is the level id. A value of 0 means the level has not been
            // marked, so the shake and 0.7 s pause happen only on the first clear. The mark is
            // written after the wait.
            if (PlayerPrefs.GetInt(currenLevel.ToString(), 0) == 0)
            {
                Transform root = transform.Find("animator");
                StartCoroutine(Shake(0.6f, root));
                yield return new WaitForSeconds(0.7f);
                PlayerPrefs.SetInt(currenLevel.ToString(), 1);
            }

            if (RankAction != null)
                RankAction(inScore,currenLevel, rankPanel);

            int InStarCount = StaticData.GetInstance().GetLevelStar(level, inScore);
            StartCoroutine(ShowStarEnumerator(InStarCount));

            // This only looks up the next id; CurrentLevel itself changes later in GoNextLevel.
            int nextLevel = StaticData.GetInstance().GetNextLevel(LocalDynamicData.GetInstance().CurrentLevel).ID;

            // An id ending in 0001, such as 30001, starts a planet. Entering one is always
            // flagged, but open_new_planet is set only if the player had not yet reached that id.
            if (nextLevel % 10000 == 1)
            {
                Constants.enter_new_planet = true;
                if (Player.Instance.Level < nextLevel)
                {
                    Constants.open_new_planet = true;
                }
            }
            
            // Player.Level only moves forward, so replaying an earlier level never lowers it.
            if (Player.Instance.Level < nextLevel)
            {
                Player.Instance.Level = nextLevel;

                changePlanet();
            }
        }

        /// <summary>
        /// Reveals one star every 0.5 s. With a count of 2, stars 0 and 1 appear at 0.5 s and 1.0
        /// s, and the congratulation sound plays at 1.5 s. Counts above 3 show three stars and
        /// counts of 0 or less show none. Clicks are enabled only at the end.
        /// </summary>
        IEnumerator ShowStarEnumerator(int InStarCount)
        {
            SuccessStars[0].SetActive(false);
            SuccessStars[1].SetActive(false);
            SuccessStars[2].SetActive(false);
            if (0 < InStarCount)
            {
                yield return new WaitForSeconds(0.5f);
                SuccessStars[0].SetActive(true);
                AudioManager.Instance.PlaySound(AudioName.Star1);
            }
            if (1 < InStarCount)
            {
                yield return new WaitForSeconds(0.5f);
                SuccessStars[1].SetActive(true);
                AudioManager.Instance.PlaySound(AudioName.Star2);
            }
            if (2 < InStarCount)
            {
                yield return new WaitForSeconds(0.5f);
                SuccessStars[2].SetActive(true);
                AudioManager.Instance.PlaySound(AudioName.Star3);
            }
            yield return new WaitForSeconds(0.5f);
            AudioManager.Instance.PlaySound(AudioName.Congratulations);
            couldClick = true;
        }

        IEnumerator AddScoreEnumerator()
        {
            WaitForSeconds WaitTime = new WaitForSeconds(0.01f);
            // The loop stops once the remaining gap is no more than one step, and then the score
            // snaps to the exact value. For 250 with a step of 2, it takes 124 steps to 248 and
            // then sets 250.
            while (deltaScore > 0 && trueScore - displayScore > deltaScore)
            {
                displayScore += deltaScore;
                yield return WaitTime;
            }
            displayScore = trueScore;
        }

        void InitPos()
        {
            transform.localPosition = new Vector3(0, Screen.height);
        }

        public void OnContinueClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnContinueClick").LogEvent("SuccessBaoard");
            // Clicks are ignored until ShowStarEnumerator has finished.
            if (!couldClick)
            {
                return;
            }
            Constants.is_success_continue = true;
            GoNextLevel();
        }

        public void OnReplayClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnReplayClick").LogEvent("SuccessBaoard");
            if (!couldClick)
            {
                return;
            }
            // Without a "Canvas" object carrying CardHandle, replay falls back to the close path
            // and advances to the next level.
            if (GameObject.Find("Canvas") != null && GameObject.Find("Canvas").GetComponent<CardHandle>() != null)
            {
                // If there is not enough gold, only the need-gold popup is shown and this panel
                // stays open.
                if (Player.Instance.Gold >= level.StageCostGold)
                {
                    Player.Instance.Gold -= level.StageCostGold;
                    PopWinManager.Instance.ClearAllWind();
                    MainFrontController.Instance.HideSettings();
                    // Restarts the level stored by PopSuccess; CurrentLevel is left unchanged.
                    GameObject.Find("Canvas").GetComponent<CardHandle>().InitData(currenLv);
                }
                else
                {
                    MainFrontController.Instance.PopNeedGold();
                }
            }
            else
            {
                OnCloseClick();
            }
        }

        public void OnCloseClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnCloseClick").LogEvent("SuccessBaoard");
            if (!couldClick)
            {
                return;
            }
            Constants.is_success_continue = false;
            GoNextLevel();
        }

        private void GoNextLevel()
        {
            // Advances the stored current level before the panel is hidden and the map is entered.
            LocalDynamicData.GetInstance().CurrentLevel = StaticData.GetInstance().GetNextLevel(LocalDynamicData.GetInstance().CurrentLevel).ID;
            PopWinManager.Instance.HideWind(gameObject, false);
            MainFrontController.Instance.EnterMap();
        }
}
}
