/*
 * Drives the overlay drawn above the cards: a countdown clock, a score counter with three star
 * thresholds, prop buttons on the right and bottom, a score fly-out effect and a four-slot reward
 * carousel. Each area has its own Init method that looks up child transforms under UIAboveTheCard,
 * and the other methods for that area use those fields, so the Init call must come first. Game
 * logic reaches it through the CardHandle given to Init, which it calls back to use props, add
 * reward cards or end the game on time-out. While enabled it also follows the player's card-back
 * setting. StartCountdown waits for the score panel to slide into place before the clock appears.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using Assets.PeltaLor.Analysis;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using Framework.Tools;
using HourMeter = Framework.Tools.TimeUtility.HourMeter;
using TimeType = Framework.Tools.TimeUtility.TimeType;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

#endregion

namespace Card.UI {
  public class MainUI : MonoBehaviour {
    /// <summary>
    /// Holds the UI pieces of one prop button and whether it is still usable this round. It is a
    /// struct, so code that changes IsNotUsed on a copy must write the copy back into propDict, as
    /// the click handlers and InitRightProps do. Bottom-bar entries set only NumText and leave the
    /// other references null, which is why OnPropsCountChanged null-checks each one.
    /// </summary>
    private struct PropItem {
      public Transform BtnItem;
      public Animator Anim;
      public GameObject AddGo;
      public GameObject CountGo;
      public GameObject ShadowGo;
      public Text NumText;
      public bool IsNotUsed;
      public PropItem(Transform InBtnItem, Animator InAnim, GameObject InAddGo,
        GameObject InCountGo, GameObject InShadowGo, Text InNumText,
        bool InIsNotUsed) {
        BtnItem = InBtnItem;
        Anim = InAnim;
        AddGo = InAddGo;
        CountGo = InCountGo;
        ShadowGo = InShadowGo;
        NumText = InNumText;
        IsNotUsed = InIsNotUsed;
      }
    }

    private Transform trans;
    private Transform aboveTheCard;
    private CardHandle handle;
    private Sprite cardBackSprite;

    /// <summary>
    /// Ice effect prefab, loaded on the first freeze and reused after that.
    /// </summary>
    private Object iceObj;

    /// <summary>
    /// 顶部中间时间处
    /// </summary>
    private GameObject timerGo;

    private GameObject timerGlow;
    private GameObject iceGo;
    private Image timerImg;
    private Text timerText;
    private Text addTimeText;
    /// <summary>
    /// Shared by the countdown tick, ShowTime and ResetTimer. The tick rewrites its red and green
    /// channels so the dial fades from green through yellow to red.
    /// </summary>
    private Color timerColor;
    private HourMeter hourMeter;

    public Vector3 ClockPos { get; private set; }
    /// <summary>
    /// Seconds left, as last reported by the meter, Pause or StopTime. AddTime also raises it when
    /// no meter is running.
    /// </summary>
    public int LeftTime { get; private set; }

    private bool isTimerInited;

    private bool isScoreInited;
    private Transform scoreTrans;
    private Text scoreText;
    private Image starImg0;
    private Image starImg1;
    private Image starImg2;
    private Animator starAnim0;
    private Animator starAnim1;
    private Animator starAnim2;
    /// <summary>
    /// trueScore is the latest value from ChangeScore. displayScore is what the text shows while
    /// the rolling coroutines catch up to it.
    /// </summary>
    private int trueScore;
    private int displayScore;
    /// <summary>
    /// Score thresholds for the three stars, expected in ascending order. They keep their old
    /// values, zero at first, if InitScore gets fewer than three numbers.
    /// </summary>
    private int StarScore0;
    private int StarScore1;
    private int StarScore2;
    private bool isAddScoreAnimPlaying;
    private bool isSubScoreAnimPlaying;
    /// <summary>
    /// Lets the third-star sound and animation fire once until the score is reset.
    /// </summary>
    private bool isThreeStarFirstUnlocked;

    private bool isPropsInited;
    private Transform propsRoot;
    /// <summary>
    /// Keyed by item id. Holds both the right-side buttons and the label-only entries for the two
    /// bottom buttons.
    /// </summary>
    private Dictionary<int, PropItem> propDict;
    private String[] propStrs;
    private int[] propInts;

    private bool isRabbitInited;
    private bool isLaserGunInited;
    private Animator rabbitAnim;
    private Animator laserGunAnim;
    /// <summary>
    /// Last counts reported by the handle's events. Only the two-trigger case in InitPropTrigger
    /// reads them.
    /// </summary>
    private int upCardCount;
    private int subCardCount;

    private bool isAnimInited;
    private Vector2 flyScoreStartPos;
    private Vector2 flyScoreEndPos;
    private Vector3 flyPos1;
    private Vector3 flyPos2;

    private Transform rewardTrans;
    private Transform rewardTipParent;
    private Transform rewardBgParent;
    private Object tipBgObj;
    private Object redTipObj;
    private Object blackTipObj;
    private Text rewardCountText;
    /// <summary>
    /// Four carousel slots reused in rotation. startIndex marks the slot currently at the front.
    /// </summary>
    private Transform[] rewardParent;
    private Object[] rewardObj;
    /// <summary>
    /// Tip objects in creation order, so the newest can be removed first.
    /// </summary>
    private Stack<GameObject> tipStack;
    private Vector3[] rewardPos;
    private Vector3[] rewardScale;
    private Animator rewardAnim;
    /// <summary>
    /// 1 before the first ShowReward fills the carousel, and 2 after that until ResetReward.
    /// </summary>
    private int rewardState;
    private int startIndex;

    private void Awake() {
      trans = transform;
      // Every panel lookup below starts from this child, so it must exist before any Init method
      // runs.
      aboveTheCard = trans.Find("UIAboveTheCard");
    }

    public void Init(CardHandle InHandle) {
      handle = InHandle;
      // Applies the current card back at once, so the sprite is set even if the card back never
      // changes.
      OnCardBackChanged(null, Player.Instance.CardBack);
    }

    private void OnEnable() {
      Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
    }

    private void OnDisable() {
      Player.Instance.UnRegister(PlayerEnum.CardBack, OnCardBackChanged);
    }

    /// <summary>
    /// Registered in OnEnable and also called directly from Init with the current card back. It
    /// reloads the sprite and refreshes any card-back reward already shown in the four reward
    /// slots.
    /// </summary>
    private void OnCardBackChanged(object InOld, object InNew) {
      // Loads the sprite named by the item's Icon under Texture/Card. InNew is converted to an int
      // item id, so it must hold a numeric value.
      cardBackSprite =
        Resources.Load<Sprite>("Texture/Card/" +
                               StaticData.GetInstance().GetItemById(
                                 Convert.ToInt32(InNew)).Icon);

      // rewardParent stays null until InitReward runs, so earlier calls only cache the sprite. The
      // only slots refreshed are those with a child named CardBack, which is the name ShowReward
      // gives card-back rewards.
      if (rewardParent != null)
        for (var index = 0; index < 4; index++) {
          Transform cb;
          if (null != (cb = rewardParent[index].Find("CardBack"))) {
            cb.GetComponentInChildren<Image>().sprite = cardBackSprite;
          }
        }
    }

    /// <summary>
    /// With a timer, caches the clock parts and starts the colour at pure green. Without one, it
    /// only hides the clock. isTimerInited guards ResetTimer, but StartCountdown and the other
    /// timer methods use these fields directly, so they rely on InitTimer(true) having run.
    /// </summary>
    public void InitTimer(bool InIsNeedTimer) {
      if (InIsNeedTimer) {
        isTimerInited = true;
        var clockT = aboveTheCard.Find("TopCenter/Time");
        timerGo = clockT.gameObject;
        timerGlow = clockT.Find("TimerGlow").gameObject;
        timerImg = clockT.Find("Image").GetComponent<Image>();
        timerText = clockT.Find("Text").GetComponent<Text>();
        addTimeText = clockT.Find("AddTime").GetComponent<Text>();
        ClockPos = clockT.Find("Clock").position;
        timerColor = new Color(0, 1, 0);
      }
      else {
        isTimerInited = false;
        timerGo = aboveTheCard.Find("TopCenter/Time").gameObject;
        if (null != timerGo) {
          if (timerGo.activeSelf) {
            timerGo.SetActive(false);
          }
        }
      }
    }

    /// <summary>
    /// Stops and drops any running meter so its callbacks stop firing, then hides the clock, glow
    /// and ice and fills the dial again.
    /// </summary>
    public void ResetTimer() {
      if (isTimerInited) {
        if (hourMeter != null) {
          hourMeter.Stop();
          hourMeter = null;
        }

        if (timerGo.activeSelf) {
          timerGo.SetActive(false);
        }

        if (timerGlow.activeSelf) {
          timerGlow.SetActive(false);
        }

        if (null != iceGo) {
          iceGo.SetActive(false);
        }

        timerImg.fillAmount = 1;
        timerImg.color = timerColor;
        timerText.text = "00:00";
      }
    }

    /// <summary>
    /// Slides the score panel up first and builds the meter only in the tween's completion
    /// callback, so the clock appears after the 0.5 s move. A nonzero InLeftTime resumes a saved
    /// countdown, while fill and colour are still measured against InLevelTime.
    /// </summary>
    public void StartCountdown(int InLevelTime, int InLeftTime = 0) {
      PlayMoveScoreAnim(delegate {
        if (!timerGo.activeSelf) {
          timerGo.SetActive(true);
        }

        float totalTime = InLevelTime;
        // colorTime scales the remaining seconds so that half the level time maps to 1. Example
        // with 60 s: colorTime is 2/60. At 45 s, timeState is 1.5, giving red 0.5 and green 1. At
        // 15 s it is 0.5, giving red 1 and green 0.5.
        float colorTime = 2.0f / totalTime;
        float timeState;
        // Local flag so the glow is toggled only when time crosses the 10-second mark, not on
        // every tick.
        var timerGlowState = false;
        if (timerGlow.activeSelf) {
          timerGlow.SetActive(false);
        }

        hourMeter =
          new HourMeter(this, InLeftTime != 0 ? InLeftTime : InLevelTime,
            TimeType.mmss, (time, timeStr) => {
              LeftTime = time;
              // Above 10 s the colour follows the ramp. At 10 s or less the green channel is set
              // to zero and the glow is shown once.
              if (time > 10) {
                timeState = colorTime * time;
                if (timeState > 1) {
                  timerColor.r = 2 - timeState;
                  timerColor.g = 1;
                }
                else {
                  timerColor.r = 1;
                  timerColor.g = timeState;
                }


                if (timerGlowState) {
                  timerGlow.SetActive(false);
                  timerGlowState = false;
                }
              }
              else {
                if (!timerGlowState) {
                  timerColor.g = 0;
                  timerGlow.SetActive(true);
                  timerGlowState = true;
                }
              }

              // time is an int but totalTime is a float, so this is a true fraction: 30 of 60 s
              // fills half the dial.
              timerImg.fillAmount = time / totalTime;
              timerText.text = timeStr;
              timerImg.color = timerColor;
            }, () => {
              StartCoroutine(handle.GameOverEnumerator(false,
                Assets.Scripts.define.Constants.QuitWind.TimeUp));
            });
      });
    }

    /// <summary>
    /// Returns the meter's remaining time when one is running, and otherwise the last known
    /// LeftTime, so callers always get a value.
    /// </summary>
    public int Pause() {
      if (hourMeter != null) {
        LeftTime = hourMeter.Pause();
      }

      return LeftTime;
    }

    public void Resume() {
      if (hourMeter != null) {
        hourMeter.Resume();
      }
    }

    /// <summary>
    /// With no running meter (before the countdown starts or after StopTime), the sum is computed
    /// from InLeftTime and drawn directly. With a meter, the meter adds the seconds and reports the
    /// new total. Example: 20 s left plus 5 returns 25 and draws the dial at 25/InLevelTime.
    /// </summary>
    public int AddTime(int InDelta, int InLeftTime, int InLevelTime) {
      int time;
      if (hourMeter == null) {
        time = InDelta + InLeftTime;
        LeftTime += InDelta;
        ShowTime(time, InLevelTime);
      }
      else {
        time = hourMeter.AddTime(InDelta);
      }

      return time;
    }

    /// <summary>
    /// Stores the remaining time in LeftTime and discards the meter, so a later AddTime takes the
    /// no-meter path.
    /// </summary>
    public int StopTime() {
      if (hourMeter != null) {
        LeftTime = hourMeter.Stop();
        hourMeter = null;
      }

      return LeftTime;
    }

    /// <summary>
    /// Creates the ice effect under the clock on first use and only toggles it after that. Turning
    /// it on also hides the low-time glow.
    /// </summary>
    public void SetIceTimerActive(bool InActive) {
      if (InActive) {
        AudioManager.Instance.PlaySound(AudioName.TimeFreezer);
        if (null == iceGo) {
          if (null == iceObj) {
            iceObj = Resources.Load("dralelor/Prefab/FX_ice_time");
          }

          iceGo = UGUITools.AddChild(iceObj, timerGo);
        }
        else {
          if (!iceGo.activeSelf) {
            iceGo.SetActive(true);
          }
        }

        if (timerGlow.activeSelf) {
          timerGlow.SetActive(false);
        }
      }
      else {
        if (null != iceGo) {
          if (iceGo.activeSelf) {
            iceGo.SetActive(false);
          }
        }
      }
    }

    /// <summary>
    /// Redraws the dial without a meter, reusing the current timerColor. The float total keeps the
    /// fill a fraction.
    /// </summary>
    public void ShowTime(int InTime, float InTotalTime) {
      timerImg.fillAmount = InTime / InTotalTime;
      timerText.text = TimeUtility.ConvertTimeFormat(InTime, TimeType.mmss);
      timerImg.color = timerColor;
    }

    /// <summary>
    /// Shows text such as +5s in opaque white. After half a second, DOTween fades its alpha to zero
    /// over another half second.
    /// </summary>
    public void DisplayAddTime(int InAddTime) {
      addTimeText.text = "+" + InAddTime + "s";
      addTimeText.color = Color.white;
      TimeUtility.Timer(this, 0.5f,
        () => { addTimeText.DOColor(new Color(1, 1, 1, 0), 0.5f); });
    }

    /// <summary>
    /// Looks up the score text, star masks and animators, and starts the count at zero. Thresholds
    /// are taken only when at least three are passed.
    /// </summary>
    public void InitScore(params int[] InStarScore) {
      isScoreInited = true;

      scoreTrans = aboveTheCard.Find("TopCenter/Score");
      scoreText = scoreTrans.Find("ScoreText").GetComponent<Text>();
      starImg0 = scoreTrans.Find("Star/0/Mask").GetComponent<Image>();
      starAnim0 = scoreTrans.Find("Star/0").GetComponent<Animator>();
      starImg1 = scoreTrans.Find("Star/1/Mask").GetComponent<Image>();
      starAnim1 = scoreTrans.Find("Star/1").GetComponent<Animator>();
      starImg2 = scoreTrans.Find("Star/2/Mask").GetComponent<Image>();
      starAnim2 = scoreTrans.Find("Star/2").GetComponent<Animator>();

      if (InStarScore != null && InStarScore.Length > 2) {
        StarScore0 = InStarScore[0];
        StarScore1 = InStarScore[1];
        StarScore2 = InStarScore[2];
      }

      scoreText.text = "0";
      trueScore = 0;
      displayScore = 0;

      isThreeStarFirstUnlocked = true;
    }

    /// <summary>
    /// Puts the score panel back at its starting height, undoing the move PlayMoveScoreAnim makes
    /// before a countdown. It also clears the stars and both counters.
    /// </summary>
    public void ResetScore() {
      if (isScoreInited) {
        scoreTrans.localPosition = new Vector3(0, 122, 0);
        scoreText.text = "0";
        starImg0.fillAmount = 0;
        starImg1.fillAmount = 0;
        starImg2.fillAmount = 0;
        trueScore = 0;
        displayScore = 0;
        isThreeStarFirstUnlocked = true;
      }
    }

    /// <summary>
    /// Only one rolling coroutine runs per direction. A running one picks up the new trueScore on
    /// its next step because it reads the field on every loop. An equal score takes the subtract
    /// branch, which just snaps the display to trueScore.
    /// </summary>
    public void ChangeScore(int InScore) {
      var isHigher = InScore > trueScore;
      trueScore = InScore;

      if (isHigher) {
        if (!isAddScoreAnimPlaying) {
          // 数值滚动动画
          StartCoroutine(AddScoreEnumerator());
        }
      }
      else {
        if (!isSubScoreAnimPlaying) {
          // 数值滚动动画
          StartCoroutine(SubScoreEnumerator());
        }
      }
    }

    /// <summary>
    /// Counts up 7 points every 0.01 s, then snaps the remainder. Example: from 0 to 20 it shows 7,
    /// then 14, then jumps to 20.
    /// </summary>
    private IEnumerator AddScoreEnumerator() {
      isAddScoreAnimPlaying = true;
      var step = 7;
      var waitSecond = new WaitForSeconds(0.01f);
      while (trueScore - displayScore > step) {
        displayScore += step;
        DisplayScore(displayScore);
        yield return waitSecond;
      }

      displayScore = trueScore;
      DisplayScore(displayScore);
      isAddScoreAnimPlaying = false;
    }

    /// <summary>
    /// Counts down 5 points per step. Example: from 12 to 0 it shows 7, then 2, then 0.
    /// </summary>
    private IEnumerator SubScoreEnumerator() {
      isSubScoreAnimPlaying = true;
      var step = 5;
      var waitSecond = new WaitForSeconds(0.01f);
      while (displayScore - trueScore > step) {
        displayScore -= step;
        DisplayScore(displayScore);
        yield return waitSecond;
      }

      displayScore = trueScore;
      DisplayScore(displayScore);
      isSubScoreAnimPlaying = false;
    }

    /// <summary>
    /// Finds the band the score falls in, fills the current star in proportion, fills all earlier
    /// stars and empties the later ones. Example with thresholds 100, 200 and 300: a score of 150
    /// fills star 0 and half of star 1.
    /// </summary>
    private void DisplayScore(int InScore) {
      scoreText.text = InScore.ToString();
      if (InScore < StarScore0) {
        starImg0.fillAmount = InScore / (StarScore0 * 1f);
        starImg1.fillAmount = 0;
        starImg2.fillAmount = 0;
        if (starAnim0.GetBool("isStarPlay")) {
          starAnim0.SetBool("isStarPlay", false);
        }
      }
      else if (InScore < StarScore1) {
        // Star 1's fill is still zero only when the score first enters this band, so the sound and
        // the star-0 animation play once per crossing. After a drop back below the threshold, they
        // can play again.
        if (starImg1.fillAmount == 0) {
          AudioManager.Instance.PlaySound(AudioName.Star1);
          starAnim0.SetBool("isStarPlay", true);
        }

        starImg0.fillAmount = 1;
        starImg1.fillAmount = (InScore - StarScore0) /
                              ((StarScore1 - StarScore0) * 1f);
        starImg2.fillAmount = 0;
        if (starAnim1.GetBool("isStarPlay")) {
          starAnim1.SetBool("isStarPlay", false);
        }
      }
      else if (InScore < StarScore2) {
        if (starImg2.fillAmount == 0) {
          AudioManager.Instance.PlaySound(AudioName.Star2);
          starAnim1.SetBool("isStarPlay", true);
        }

        starImg0.fillAmount = 1;
        starImg1.fillAmount = 1;
        starImg2.fillAmount = (InScore - StarScore1) /
                              ((StarScore2 - StarScore1) * 1f);
        if (starAnim2.GetBool("isStarPlay")) {
          starAnim2.SetBool("isStarPlay", false);
        }
      }
      else {
        starImg0.fillAmount = 1;
        starImg1.fillAmount = 1;
        starImg2.fillAmount = 1;
        // The third star has no partial fill to test, so a flag limits its sound and animation to
        // once per reset.
        if (isThreeStarFirstUnlocked) {
          AudioManager.Instance.PlaySound(AudioName.Star3);
          starAnim2.SetBool("isStarPlay", true);
          isThreeStarFirstUnlocked = false;
        }
      }
    }

    /// <summary>
    /// Moves the score panel to local y 56 over 0.5 s and runs the callback when the tween
    /// completes. scoreTrans must already be set by InitScore.
    /// </summary>
    private void PlayMoveScoreAnim(TweenCallback InTweenCallback) {
      scoreTrans.DOLocalMoveY(56, 0.5f, false).OnComplete(InTweenCallback);
    }

    /// <summary>
    /// Spawns each bottom effect once under RightBottom at a fixed offset. The flags stop repeated
    /// calls from adding duplicates.
    /// </summary>
    public void InitBottomProps(bool InIsInitRabbit, bool InIsInitLaserGun) {
      if (InIsInitRabbit && !isRabbitInited) {
        isRabbitInited = true;
        var bottomR = aboveTheCard.Find("RightBottom");
        var childObj = UGUITools.AddChild(Resources.Load("FX/Prefab/RabbitJoker"), bottomR,
          new Vector3(211, -48, 0), Vector3.one, Quaternion.identity, int.MaxValue);
        childObj.name = "RabbitJoker";
        rabbitAnim = childObj.GetComponent<Animator>();
      }

      if (InIsInitLaserGun && !isLaserGunInited) {
        isLaserGunInited = true;
        var bottomR = aboveTheCard.Find("RightBottom");
        var childObj = UGUITools.AddChild(Resources.Load("FX/Prefab/LaserGun"), bottomR,
          new Vector3(44, -48, 0), Vector3.one, Quaternion.identity, int.MaxValue);
        childObj.name = "LaserGun";
        laserGunAnim = childObj.GetComponent<Animator>();
      }
    }

    /// <summary>
    /// Turns the bottom prop animations on when the card counts fall to or below the triggers. A
    /// zero trigger means that count is ignored, and both zero switches them on at once. Example
    /// with sub trigger 5: a count of 6 stops the animation and 5 starts it. Handlers are added
    /// with +=, so each call adds another subscription.
    /// </summary>
    public void InitPropTrigger(int InUpCardTrigger, int InSubCardTrigger) {
      if (InUpCardTrigger == 0 && InSubCardTrigger == 0) {
        PlayPropTriggerAnim(true);
        return;
      }

      if (InUpCardTrigger == 0) {
        handle.OnSubCardCountChange +=
          count => PlayPropTriggerAnim(InSubCardTrigger >= count);
        return;
      }

      if (InSubCardTrigger == 0) {
        handle.OnUpperCardCountChange +=
          count => PlayPropTriggerAnim(InUpCardTrigger >= count);
        return;
      }

      // With both triggers set, each handler stores its own count and tests both. The other count
      // starts at its field's last value, zero at first, so one side alone can turn the animation
      // on until the other side reports.
      handle.OnSubCardCountChange += count => {
        subCardCount = count;
        if (InSubCardTrigger >= subCardCount &&
            InUpCardTrigger >= upCardCount) {
          PlayPropTriggerAnim(true);
        }
        else {
          PlayPropTriggerAnim(false);
        }
      };
      handle.OnUpperCardCountChange += count => {
        upCardCount = count;
        if (InSubCardTrigger >= subCardCount &&
            InUpCardTrigger >= upCardCount) {
          PlayPropTriggerAnim(true);
        }
        else {
          PlayPropTriggerAnim(false);
        }
      };
    }

    /// <summary>
    /// Sets AnimTrigger on whichever bottom effects InitBottomProps created.
    /// </summary>
    private void PlayPropTriggerAnim(bool InIsPlay) {
      if (UnityEngine.Random.Range(0, 2) == 0) {
        if (isRabbitInited) {
          rabbitAnim.SetBool("AnimTrigger", InIsPlay);
        }

        if (isLaserGunInited) {
          laserGunAnim.SetBool("AnimTrigger", InIsPlay);
        }
      }
      else {
        if (isRabbitInited) {
          rabbitAnim.SetBool("AnimTrigger", InIsPlay);
        }

        if (isLaserGunInited) {
          laserGunAnim.SetBool("AnimTrigger", InIsPlay);
        }
      }
    }

    /// <summary>
    /// Spawns the rabbit show, raises the item count at once, and arms the Mask button after 3 s.
    /// The show then ends on a click or one second later, whichever comes first. btn.enabled is the
    /// shared guard, so OnFinishedAction runs once, with the rabbit and its anchor position.
    /// </summary>
    public void DisplayRabbitPorpAnim(UnityAction<Transform, Vector3> OnFinishedAction) {
      var root = UGUITools.AddChild(
        Resources.Load("FX/Prefab/RabbitJokerAnim"), aboveTheCard).transform;
      var btn = root.Find("Mask").GetComponent<Button>();
      var rabbit = root.Find("RabbitJoker");
// 动画三秒之后消失
      DynamicData.GetInstance().UpdateItemCount(20300002, 1);
      var timeMeter = new HourMeter(this, 3,
        delegate {
          var meter = new HourMeter(this, 1, () => {
            if (btn.enabled) {
              btn.enabled = false;
              rabbit.GetComponent<Animator>().SetBool("IsPlay", false);
              OnFinishedAction(rabbit, aboveTheCard.Find("Anchor/RabbitJokerAnchor").localPosition);
            }
          });

          // A click stops the one-second meter so the timeout branch does not also finish the
          // show.
          btn.onClick.AddListener(delegate {
            meter.Stop();
            btn.enabled = false;
            rabbit.GetComponent<Animator>().SetBool("IsPlay", false);
            OnFinishedAction(rabbit, aboveTheCard.Find("Anchor/RabbitJokerAnchor").localPosition);
          });
        });
    }

    /// <summary>
    /// Same flow as the rabbit show, with a two-second wait, the LaserGun item and the LaserGun
    /// anchor.
    /// </summary>
    public void DisplayLaserGunPorpAnim(UnityAction<Transform, Vector3> OnFinishedAction) {
      var root = UGUITools.AddChild(
        Resources.Load("FX/Prefab/LaserGunAnim"), aboveTheCard).transform;
      var btn = root.Find("Mask").GetComponent<Button>();
      var laserGun = root.Find("LaserGun");
// 动画两秒之后消失
      DynamicData.GetInstance().UpdateItemCount(20300001, 1);
      var timeMeter = new HourMeter(this, 2,
        delegate {
          var meter = new HourMeter(this, 1, () => {
            if (btn.enabled) {
              btn.enabled = false;
              laserGun.GetComponent<Animator>().SetBool("IsPlay", false);
              OnFinishedAction(laserGun, aboveTheCard.Find("Anchor/LaserGunAnchor").localPosition);
            }
          });

          btn.onClick.AddListener(delegate {
            meter.Stop();
            btn.enabled = false;
            laserGun.GetComponent<Animator>().SetBool("IsPlay", false);
            OnFinishedAction(laserGun, aboveTheCard.Find("Anchor/LaserGunAnchor").localPosition);
          });
        });
    }

    /// <summary>
    /// Ends a prop show: the prop flies to its anchor in the bottom bar, then the show is removed
    /// and InOnFinished runs.
    /// </summary>
    public void PlayCameraAnim(Transform InTrans, Vector3 InPos, Action InOnFinished) {
      // Destroys the show's root, the prop's parent, only after the move, so the tween's target
      // exists until the move ends.
      InTrans.DOLocalMove(InPos, 0.5f).OnComplete(() => {
        Destroy(InTrans.parent.gameObject);
        InOnFinished();
      });
    }

    /// <summary>
    /// Coroutine that builds or refreshes the prop buttons. If the prop list matches the last call,
    /// it only makes the existing buttons usable again and reapplies props with a stored state.
    /// Otherwise it clears the old buttons, wires the bottom rabbit and laser buttons, and creates
    /// one button per entry in InProps.
    /// </summary>
    public IEnumerator InitRightProps(bool InNeedShowGuide, String[] InProps,
      bool InIsShowRabbit, bool InIsShowLaserGun, Action InOnGuideFinishedAction) {
      isPropsInited = true;
      if (!Utility.IsStringArrayEqual(InProps, propStrs)) {
        propsRoot = aboveTheCard.Find("RightCenter");
        // Old buttons are cleared only when there was an earlier list.
        if (propStrs != null) {
          Utility.clearPanel(propsRoot);
        }

        propStrs = InProps;
      }
      else {
        // Each reused button has its shadow hidden and its usable flag restored, and the changed
        // struct copy is written back.
        var propTotal = propInts.Length;
        for (var index = 0; index < propTotal; index++) {
          var key = propInts[index];
          var item = propDict[key];
          if (!item.IsNotUsed) {
            item.IsNotUsed = true;
            item.ShadowGo.SetActive(false);
          }

          item.Anim.SetBool("IsPlay", true);
          propDict[key] = item;
        }

        // A PropInfo row with a nonzero State marks a prop to apply again. Each such prop is used
        // half a second after the previous one.
        for (var index = 0; index < propInts.Length; index++) {
          var item =
            SQLite3Utility.SelectOrInsertByID<PropInfo>(DynamicData.Handle,
              propInts[index]);
          if (item != null && item.State != 0) {
            yield return new WaitForSeconds(0.5f);
            UsePropByIndex(propInts[index]);
          }
        }

        yield break;
      }

      // propDict is rebuilt on each full init. Bottom entries hold only their count label so
      // OnPropsCountChanged can update them.
      propDict = new Dictionary<int, PropItem>(5);
      var btnGroup = aboveTheCard.Find("RightBottom");
      if (InIsShowRabbit) {
        var rabbitText = btnGroup.Find("RabbitJoker/Count/Num").GetComponent<Text>();
        btnGroup.Find("RabbitJoker/Count").gameObject
          .SetActive(true);
        rabbitText.text = DynamicData.GetInstance().GetItemData(20300002).Count
          .ToString();
        btnGroup.Find("RabbitJoker").GetComponent<Button>().onClick.RemoveAllListeners();
        btnGroup.Find("RabbitJoker").GetComponent<Button>().onClick.AddListener(
          () => {
            // The rabbit acts only when the handle allows the almighty card. With stock, it uses
            // one, updates the label and stores the lower count. With no stock, it opens the
            // purchase flow, whose callback sets the shown count to 1.
            if (handle.CanUseAlmightyCard()) {
              var oldCount =
                DynamicData.GetInstance().GetItemData(20300002).Count;
              rabbitText.text = oldCount.ToString();
              String status;
              if (oldCount > 0) {
                handle.UseAlmightyCard();
                status = "UserRabbitJoker";
                rabbitText.text = (--oldCount).ToString();
                OnPropsCountChanged(20300002, oldCount);
                DynamicData.GetInstance().UpdateItemData(20300002, oldCount, true);
              }
              else {
                status = "PurchaseProps";
                MainFrontController.Instance.PurchaseProps(20300002, id => {
                  OnPropsCountChanged(id, 1);
                });
              }

              // Logs whether the click used the prop or went to purchase.
              EventTracker.Instance().Add("ButtonClick", "RabbitJoker")
                .Add("Status", status).LogEvent("Game");
            }
          });
        propDict.Add(20300002, new PropItem(null, null, null, null, null, rabbitText, true));
      }

      if (InIsShowLaserGun) {
        var laserGunText = btnGroup.Find("LaserGun/Count/Num").GetComponent<Text>();
        btnGroup.Find("LaserGun/Count").gameObject
          .SetActive(true);
        laserGunText.text = DynamicData.GetInstance().GetItemData(20300001)
          .Count.ToString();
        btnGroup.Find("LaserGun").GetComponent<Button>().onClick.RemoveAllListeners();
        btnGroup.Find("LaserGun").GetComponent<Button>().onClick.AddListener(
          () => {
            // The laser gun follows the same flow without a handle check before use.
            var oldCount =
              DynamicData.GetInstance().GetItemData(20300001).Count;
            laserGunText.text = oldCount.ToString();
            String status;
            if (oldCount > 0) {
              status = "UserLaserGun";
              handle.UseLaserGunProps(false);
              laserGunText.text = (--oldCount).ToString();
              OnPropsCountChanged(20300001, oldCount);
              DynamicData.GetInstance().UpdateItemData(20300001, oldCount, true);
            }
            else {
              status = "PurchaseProps";
              MainFrontController.Instance.PurchaseProps(20300001, id => {
                OnPropsCountChanged(id, 1);
              });
            }

            EventTracker.Instance().Add("ButtonClick", "LaserGun")
              .Add("Status", status).LogEvent("Game");
          });
        propDict.Add(20300001, new PropItem(null, null, null, null, null, laserGunText, true));
      }

// *** 右上的三个道具
      var count = InProps.Length;
      propInts = new int[count];
      var propPrefab = Resources.Load<Object>("Prefab/Card/PropBtn");
      for (var index = 0; index < count; index++) {
        var id = Convert.ToInt32(InProps[index]);
        propInts[index] = id;

        var item = new PropItem();
        item.BtnItem = UGUITools.AddChild(propPrefab, propsRoot,
          new Vector3(415, 250 - index * 200, 0), Vector3.one, Quaternion.identity).transform;
        item.BtnItem.Find("Fontground").GetComponent<Image>().sprite =
          Resources.Load<Sprite>("Texture/UI/" +
                                 StaticData.GetInstance().GetItemById(id).Icon);
        item.Anim = item.BtnItem.GetComponent<Animator>();
        item.Anim.SetBool("IsPlay", true);
        // The 0.2 s wait after starting each button's animation staggers their appearance.
        yield return new WaitForSeconds(0.2f);

        var dynamicItem = DynamicData.GetInstance().GetItemData(id);
        var itemCount = dynamicItem.Count;
        item.AddGo = item.BtnItem.Find("Add").gameObject;
        item.CountGo = item.BtnItem.Find("Count").gameObject;
        item.NumText = item.BtnItem.Find("Count/Num").GetComponent<Text>();
        item.NumText.text = itemCount.ToString();
        item.ShadowGo = item.BtnItem.Find("Shadow").gameObject;
        item.IsNotUsed = true;
        // Add is shown for an empty stock and Count otherwise.
        item.AddGo.SetActive(itemCount == 0);
        item.CountGo.SetActive(itemCount > 0);
        // The click reads the current struct from propDict because the captured item is a copy. It
        // uses the prop only while it is unused this round. On success, it shades the button and
        // stores the updated copy.
        item.BtnItem.GetComponent<Button>().onClick.AddListener(() => {
          var usedItem = propDict[id];
          if (usedItem.IsNotUsed) {
            handle.UseProp(id, (isSucceed, propCount) => {
              if (isSucceed) {
                usedItem.ShadowGo.SetActive(true);
                usedItem.IsNotUsed = false;
                propDict[id] = usedItem;
              }

              OnPropsCountChanged(id, propCount);
            });
          }
        });
        item.BtnItem.name = InProps[index];
        propDict.Add(id, item);
      }

      // The guide runs as its own coroutine, so the replay loop below continues alongside it. It
      // reads propInts[0], so InProps needs at least one entry.
      if (InNeedShowGuide) {
        StartCoroutine(ShowRightPropGuide(propInts[0], InOnGuideFinishedAction));
      }

      for (var index = 0; index < propInts.Length; index++) {
        var item =
          SQLite3Utility.SelectOrInsertByID<PropInfo>(DynamicData.Handle,
            propInts[index]);
        if (item != null && item.State != 0) {
          yield return new WaitForSeconds(0.5f);
          UsePropByIndex(propInts[index]);
        }
      }
    }

    /// <summary>
    /// Shows the prop's tip on the top canvas and waits 2.5 s. It then flies the tip to the
    /// right-prop anchor, shows +2, grants two of the item, updates its button and destroys the tip
    /// before calling back, about 4.33 s in total.
    /// </summary>
    public IEnumerator ShowRightPropGuide(int InID, Action InOnGuideFinishedAction) {
      var rootItem = UGUITools.AddChild(
        Resources.Load("FX/Prefab/RightPropAnim"),
        GameObject.Find("TopCanvas").transform).transform;
      var item = StaticData.GetInstance().GetItemById(InID);
      rootItem.Find("Tip_PropBtn/Fontground").GetComponent<Image>().sprite =
        Resources.Load<Sprite>("Texture/UI/" +
                               StaticData.GetInstance().GetItemById(InID).Icon);
      rootItem.Find("Tip_PropBtn/Text").GetComponent<Text>().text = item.Name;
      rootItem.Find("Tip_PropBtn/Text2").GetComponent<Text>().text = item.Des;
      var anim = rootItem.Find("Tip_PropBtn").GetComponent<Animator>();
      yield return new WaitForSeconds(2.5f);
      anim.SetInteger("PropState", 1);
      rootItem.Find("Mask").gameObject.SetActive(false);
      anim.transform.DOLocalMove(
        aboveTheCard.Find("Anchor/RightPropAnchor").localPosition, 0.5f);
      yield return new WaitForSeconds(0.5f);
      rootItem.Find("Tip_PropBtn/Text3").GetComponent<Text>().text = "+" + 2;
      anim.SetInteger("PropState", 2);
// 加2
      yield return new WaitForSeconds(1.33f);
      DynamicData.GetInstance().UpdateItemCount(InID, 2);
      OnPropsCountChanged(InID, DynamicData.GetInstance().GetItemData(InID).Count);
      DestroyImmediate(rootItem.gameObject);
      InOnGuideFinishedAction();
    }

    /// <summary>
    /// Takes a prop id that must be a key of propDict, or the lookup throws. Nothing happens with
    /// zero stock.
    /// </summary>
    public void UsePropByIndex(int InPropID) {
      var usedItem = propDict[InPropID];
      var itemCount = DynamicData.GetInstance().GetItemData(InPropID).Count;
      if (itemCount > 0) {
        handle.UseProp(InPropID, (isSucceed, propCount) => {
          if (isSucceed) {
            usedItem.ShadowGo.SetActive(true);
            usedItem.IsNotUsed = false;
            propDict[InPropID] = usedItem;
          }

          OnPropsCountChanged(InPropID, propCount);
        });
      }
    }

    /// <summary>
    /// Stops each right-side button's animation and redraws its count. IsNotUsed and the shadows
    /// are left for InitRightProps to restore.
    /// </summary>
    public void ResetProps() {
      if (isPropsInited) {
        var count = propInts.Length;
        for (var index = 0; index < count; index++) {
          var item = propDict[propInts[index]];
          var itemCount =
            DynamicData.GetInstance().GetItemData(propInts[index]).Count;
          item.Anim.SetBool("IsPlay", false);
          item.AddGo.SetActive(itemCount == 0);
          item.NumText.text = itemCount.ToString();
          item.CountGo.SetActive(itemCount > 0);
        }
      }
    }

    /// <summary>
    /// Updates whichever parts exist, so it serves both the right buttons and the label-only bottom
    /// entries. Unknown ids and a null propDict are ignored.
    /// </summary>
    public void OnPropsCountChanged(int InPropID, int InCount) {
      PropItem prop;
      if (null != propDict && propDict.TryGetValue(InPropID, out prop)) {
        if (null != prop.AddGo) {
          prop.AddGo.SetActive(0 == InCount);
        }

        if (null != prop.CountGo) {
          prop.CountGo.SetActive(InCount > 0);
        }

        if (null != prop.NumText) {
          prop.NumText.text = InCount.ToString();
        }
      }
    }

    /// <summary>
    /// Converts both marker positions to canvas-local coordinates once. The end's y is then stored
    /// relative to the start. Example: start y -400 and end y 500 leave an end y of 900.
    /// </summary>
    public void InitFlyScoreAnim() {
      if (!isAnimInited) {
        isAnimInited = true;
        var canvas = trans.GetComponent<Canvas>();
        flyScoreStartPos =
          Utility.TransformToCanvasLocalPosition(
            trans.Find("UIAboveTheCard/BottomCenter/ScoreEffectPos"), canvas);
        flyScoreEndPos = Utility.TransformToCanvasLocalPosition(
          trans.Find("UIAboveTheCard/TopCenter/Score/ScoreEffectPos"), canvas);
        flyScoreEndPos.y = flyScoreEndPos.y - flyScoreStartPos.y;
      }
    }

    /// <summary>
    /// Picks two random control points on one side: the left a third of the time, the right
    /// otherwise, with the lower point first. After a 0.3 s delay, it flies the score particle
    /// along CardUtility's path from start through both points to the end in 0.7 s. On arrival, it
    /// plays the score sound and returns the pooled object.
    /// </summary>
    public IEnumerator ShowScoreAnim() {
      UnityEngine.Random.InitState(UnityEngine.Random.Range(0, 1000));
      if (UnityEngine.Random.Range(0, 3) == 0) {
        flyPos1 = new Vector3(UnityEngine.Random.Range(-650, 0), UnityEngine.Random.Range(-410, 0));
        flyPos2 = new Vector3(UnityEngine.Random.Range(-650, 0), UnityEngine.Random.Range(0, 410));
      }
      else {
        flyPos1 = new Vector3(UnityEngine.Random.Range(0, 650), UnityEngine.Random.Range(-410, 0));
        flyPos2 = new Vector3(UnityEngine.Random.Range(0, 650), UnityEngine.Random.Range(0, 410));
      }
      
      var item = CardPools.Instance.GetPoolItem(CardType.SubCardDisappearAnim);
      UGUITools.AddChild(item.GameObj, trans, flyScoreStartPos, Vector3.one,
        Quaternion.identity, int.MinValue);
      var cardScore = item.Trans.Find("CardScore");
      if (null != cardScore) {
        var anim = cardScore.GetComponent<Animation>();
        anim.Play("cardscore");
        var targetRT = cardScore.Find("Target") as RectTransform;
        if (null != targetRT) {
          targetRT.anchoredPosition = flyScoreEndPos;
        }

        yield return new WaitForSeconds(0.3f);
        var fly = cardScore.Find("fly");
        if (null != fly) {
          var ps = fly.GetComponent<ParticleSystem>();
          fly.DOLocalPath(CardUtility.CalculateThirdOrderBezierPath(10, flyScoreStartPos, flyPos1, flyPos2, flyScoreEndPos), 0.7f)
            .OnComplete(() => {
              AudioManager.Instance.PlaySound(AudioName.Score);
              fly.localPosition = Vector3.zero;
              anim.Stop();
              ps.Stop();
              CardPools.Instance.BackGameObject(item);});
          ps.Play();
        }
      }  
    }

    /// <summary>
    /// Caches the reward panel, the tip prefabs and the four carousel slots. rewardPos and
    /// rewardScale give the layout from front to back: slot position 0 sits at the origin at full
    /// size, and each later position is further up and to the right and smaller, down to 0.4.
    /// </summary>
    public void InitReward() {
      rewardTrans = aboveTheCard.Find("TopRight/Reward");
      rewardTipParent = rewardTrans.Find("Left/Pos");
      rewardBgParent = rewardTrans.Find("Left/PosBg");
      tipBgObj = Resources.Load("Prefab/Card/RewardBg");
      redTipObj = Resources.Load("Prefab/Card/RedRewardTip");
      blackTipObj = Resources.Load("Prefab/Card/BlackRewardTip");
      var rewardBtn = rewardTrans.Find("Bottom");
      rewardAnim = rewardBtn.GetComponent<Animator>();
      rewardCountText = rewardBtn.Find("Double").GetComponent<Text>();

      rewardParent = new[] {
        rewardTrans.Find("Right/0"),
        rewardTrans.Find("Right/1"),
        rewardTrans.Find("Right/2"),
        rewardTrans.Find("Right/3")
      };
      rewardObj = new[] {
        Resources.Load("Prefab/Card/RewardGold"),
        Resources.Load("Prefab/Card/RewardCard"),
        Resources.Load("Prefab/Card/RewardWild")
      };

      rewardPos = new Vector3[] {
        Vector3.zero,
        new Vector3(60, 20, 0),
        new Vector3(100, 50, 0),
        new Vector3(120, 80, 0)
      };

      rewardScale = new Vector3[] {
        Vector3.one,
        new Vector3(0.8f, 0.8f, 0.8f),
        new Vector3(0.6f, 0.6f, 0.6f),
        new Vector3(0.4f, 0.4f, 0.4f)
      };

      tipStack = new Stack<GameObject>();
      rewardState = 1;
      startIndex = 0;
    }

    /// <summary>
    /// Entries of InRewards are 1-based indexes into rewardObj, and 2 selects the card-back prefab,
    /// which gets the current sprite. The first call slides the panel in, fills three slots 0.1 s
    /// apart and sets state 2.
    /// </summary>
    public IEnumerator ShowReward(int InMaxCount, int[] InRewards) {
      if (rewardState == 1) {
        rewardTrans.DOLocalMove(new Vector3(-181, 110, 0), 0.2f).SetEase(Ease.InQuart);
        yield return new WaitForSeconds(0.2f);
        var type = InRewards[0] - 1;
        var obj = Instantiate(rewardObj[type]) as GameObject;
        if (type == 1) {
          obj.GetComponentInChildren<Image>().sprite = cardBackSprite;
          obj.name = "CardBack";
        }
        UGUITools.AddChild(obj, rewardParent[0]);
        rewardParent[0].localScale = rewardScale[0];
        rewardParent[0].DOLocalPath(new[] {
          rewardPos[2],
          rewardPos[1],
          rewardPos[0]
        }, 0.3f);
        yield return new WaitForSeconds(0.1f);

        type = InRewards[1] - 1;
        obj = Instantiate(rewardObj[type]) as GameObject;
        if (type == 1) {
          obj.GetComponentInChildren<Image>().sprite = cardBackSprite;
          obj.name = "CardBack";
        }
        UGUITools.AddChild(obj, rewardParent[1]);
        rewardParent[1].localScale = rewardScale[1];
        rewardParent[1].DOLocalPath(new[] {
          rewardPos[2],
          rewardPos[1]
        }, 0.3f);
        yield return new WaitForSeconds(0.1f);

        type = InRewards[2] - 1;
        obj = Instantiate(rewardObj[type]) as GameObject;
        if (type == 1) {
          obj.GetComponentInChildren<Image>().sprite = cardBackSprite;
          obj.name = "CardBack";
        }
        UGUITools.AddChild(obj, rewardParent[1]);
        UGUITools.AddChild(obj, rewardParent[2]);
        rewardParent[2].localScale = rewardScale[2];
        rewardParent[2].DOLocalMove(rewardPos[2], 0.3f);
        rewardState = 2;
        startIndex = 0;
      }
      else {
        // Later calls rotate the slots. The front slot shrinks away and parks at the back
        // position, the slot about to become third gets InRewards[2] in place of its old child,
        // and startIndex advances. Example from startIndex 0: slot 0 shrinks, slot 3 is refilled,
        // and slots 1, 2 and 3 move to positions 0, 1 and 2.
        var first = (startIndex + 3) % 4;
        var current = startIndex;
        rewardParent[current].DOScale(Vector3.zero, 0.2f).OnComplete(
          delegate { rewardParent[current].localPosition = rewardPos[3]; });
        if (rewardParent[first].childCount != 0) {
          DestroyImmediate(rewardParent[first].GetChild(0).gameObject);
        }
        var obj = Instantiate(rewardObj[InRewards[2] - 1]) as GameObject;
        if (InRewards[2] - 1 == 1) {
          obj.GetComponentInChildren<Image>().sprite = cardBackSprite;
          obj.name = "CardBack";
        }
        UGUITools.AddChild(obj, rewardParent[first]);

        startIndex = (startIndex + 1) % 4;
        for (var i = 0; i < 3; i++) {
          var index = (startIndex + i) % 4;
          // Sibling index 3 - i places the front slot last, so it is drawn on top.
          rewardParent[index].SetSiblingIndex(3 - i);
          rewardParent[index].DOScale(rewardScale[i], 0.3f);
          rewardParent[index].DOLocalMove(rewardPos[i], 0.3f);
          yield return new WaitForSeconds(0.1f);
        }
      }

      yield return new WaitForSeconds(0.2f);
      // The background row is rebuilt with InMaxCount copies, 0.05 s apart.
      if (rewardBgParent.childCount != 0) {
        Utility.clearPanel(rewardBgParent);
      }

      for (var i = 0; i < InMaxCount; i++) {
        UGUITools.AddChild(tipBgObj, rewardBgParent);
        yield return new WaitForSeconds(0.05f);
      }
    }

    /// <summary>
    /// Acts only after a first ShowReward. It hides the panel, returns all slots to one start point
    /// at full scale, removes their rewards and sets state 1, so the next ShowReward refills from
    /// scratch.
    /// </summary>
    public void ResetReward() {
      if (rewardState == 2) {
        rewardTrans.localPosition = new Vector3(-181, 300, 0);
        for (var i = 0; i < 4; i++) {
          rewardParent[i].SetAsFirstSibling();
          rewardParent[i].localScale = Vector3.one;
          rewardParent[i].localPosition = new Vector3(180, 200, 0);
          if (rewardParent[i].childCount != 0) {
            DestroyImmediate(rewardParent[i].GetChild(0).gameObject);
          }
        }

        rewardState = 1;
      }
    }

    /// <summary>
    /// Resets the button animator and removes all tip and background objects. tipStack is cleared
    /// because its entries were children of rewardTipParent.
    /// </summary>
    public void ClearReward() {
      rewardAnim.SetInteger("State", 0);
      Utility.clearPanel(rewardTipParent);
      Utility.clearPanel(rewardBgParent);
      tipStack.Clear();
    }

    /// <summary>
    /// Suits ordered before Spade get the red tip and the rest get the black one.
    /// </summary>
    public void AddRewardType(CardSuit InSuit) {
      tipStack.Push(UGUITools.AddChild(
        InSuit < CardSuit.Spade ? redTipObj : blackTipObj, rewardTipParent));
    }

    public void SubRewardTip() {
      if (tipStack.Count > 0) {
        DestroyImmediate(tipStack.Pop());
      }
    }

    /// <summary>
    /// Pops exactly the current count, destroying every tip on the stack.
    /// </summary>
    public void BreakRewardTip() {
      for (var i = tipStack.Count; i > 0; i--) {
        DestroyImmediate(tipStack.Pop());
      }
    }

    /// <summary>
    /// Type 1 pays gold: the animator pulses state 1 when doubled or 3 otherwise, particles fly to
    /// the gold button, and Player.Gold rises by InCount. Other types pulse state 2 only when
    /// doubled, then wait for the handle to add the reward cards. Both paths end by resetting the
    /// handle's reward data, clearing the tips and processing pending cards, in that order.
    /// </summary>
    public IEnumerator GetReward(bool InIsDouble, int InType, int InCount) {
      rewardCountText.text = "+" + InCount;
      if (InType == 1) {
        rewardAnim.SetInteger("State", InIsDouble ? 1 : 3);
        yield return new WaitForSeconds(0.2f);
        rewardAnim.SetInteger("State", 0);
        var effect = UGUITools.AddChild(Resources.Load("FX/Card/Effect"), trans);
        effect.GetComponent<ParticleSystemMove>()
          .Play(rewardTrans, GameObject.Find("CommonFront/Button_Gold").transform);
        Player.Instance.Gold += InCount;
      }
      else {
        if (InIsDouble) {
          rewardAnim.SetInteger("State", 2);
          yield return new WaitForSeconds(0.2f);
          rewardAnim.SetInteger("State", 0);
        }

        yield return StartCoroutine(
          handle.AddRewardCard(InType, InCount, rewardTipParent.localPosition));
      }

      handle.InitRewardUIData();
      ClearReward();
      handle.ProcessTmpCards();
    }
  }
}
