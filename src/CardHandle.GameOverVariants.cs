/*
 * Runs a card's flip animation from the draw pile to the main pile, finishes a level on a win or a
 * loss, and deals reward cards onto the draw pile, all as coroutines. On a win, the two game-over
 * routines record the card-count and time achievements, run the score coroutines, and save the
 * high score and level stats before passing the total gold to GameOverCallback. On a loss, they
 * count the failure and either hand a timed festival level to the quit window or play the
 * time-over sequence. GameOverEnumertor does the same work as GameOverWithoutAdsEnumerator and
 * then shows an interstitial ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Framework;
using Framework.Tools;
using DG.Tweening;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Assets.Scripts.define;
using Framework.SQLite3;

public partial class CardHandle : MonoBehaviour
{   

    /// <summary>
    /// Two 0.1 s stages. First the card slides to the midpoint between mainHeadPos.x and
    /// subHeadPos.x while turning to -90° about Y, so it is edge-on. Then TurnNode swaps its face,
    /// and the card lands at mainHeadPos.x - 66 under mainParent, turning back to zero. The pivot
    /// sits on the right edge for the first stage and the left edge for the second, and is reset to
    /// the centre at the end.
    /// </summary>
    public IEnumerator MoveAndRotateTransEnumerator(int InIndex, bool InIsTurnBack)
    {
        float time_v = 0.1f;

        RectTransform nodeTrans = allNodes[InIndex].RectTrans;
        Utility.ResetPivot(nodeTrans, new Vector2(1, 0.5f));

        // One WaitForSeconds is reused for both yields, and its length equals the tween time, so
        // each yield lasts exactly one stage.
        WaitForSeconds wait = new WaitForSeconds(time_v);
        nodeTrans.DOLocalMoveX((mainHeadPos.x + subHeadPos.x) * 0.5f , time_v);
        nodeTrans.DORotate(Vector3.down * 90, time_v);
        yield return wait;

        TurnNode(InIndex, InIsTurnBack, true);

        // The node is read again after TurnNode, so the second stage moves whatever node now sits
        // at InIndex.
        nodeTrans = allNodes[InIndex].RectTrans;
        nodeTrans.SetParent(mainParent);
        // Last sibling draws the card above the cards already on the main pile.
        nodeTrans.SetAsLastSibling();
        nodeTrans.pivot = new Vector2(0, 0.5f);
        nodeTrans.DOLocalMoveX(mainHeadPos.x  - 66, time_v);
        nodeTrans.DORotate(Vector3.zero, time_v);
        yield return wait;

        Utility.ResetPivot(nodeTrans, Vector2.one * 0.5f);        
    }

    /// <summary>
    /// The same end-of-level steps as GameOverEnumertor, without the interstitial ad at the end.
    /// </summary>
    IEnumerator GameOverWithoutAdsEnumerator(bool InIsSucceed, Constants.QuitWind quitType)
    {
        SetShadowActivity(true);
        // Captured at entry and passed to SaveHighScore or PlayTimeOver, so these get the
        // usable-card count from the moment the game ended.
        int leftCard = usableCardNum;
        if (InIsSucceed)
        {
            SetEndGameAndMoreCardBtnActivity(false);
            leftTime = StopTime();
            yield return new WaitForSeconds(0.6f);
            // Cards used this level. For example, a level allowing 30 with 22 left gives 8.
            int cardCount = currentLevelData.UsableCardNum - usableCardNum;
            AchievementData achieve = DynamicData.GetInstance().GetAchievementDataByIndex(11);
            // Achievement 11 keeps the lowest card count. A perfect run of 0 is stored as -1, and
            // no later count is below -1, so that record then stays.
            if (cardCount < achieve.Count)
            {
                achieve.Count = cardCount == 0 ? -1 : cardCount;
                DynamicData.GetInstance().UpdateAchievementData(achieve, true);
            }
            DynamicData.GetInstance().ProcessFestival(true);

            yield return StartCoroutine(CalculateCardScoreWhenSuccessEnumerator());

            RemoveAllBomb();
            // The time achievement and time score apply only to timed levels, where levelTime is
            // non-zero.
            if (levelTime != 0)
            {
                achieve = DynamicData.GetInstance().GetAchievementDataByIndex(9);
                // Elapsed time. For example, levelTime 120 with leftTime 45 gives 75, which
                // replaces the stored value only if it is lower.
                int timeCount = levelTime - leftTime;
                if (timeCount < achieve.Count)
                {
                    achieve.Count = timeCount;
                    DynamicData.GetInstance().UpdateAchievementData(achieve, true);
                }
                yield return StartCoroutine(CalculateTimeScoreWhenSuccessEnumerator());
            }

            SaveHighScore(leftCard);
            // A win adds one to SuccessTime and clears the run of failures.
            levelInfo.SuccessTime += 1;
            levelInfo.FailTime = 0;
            SetLevelInfo(levelInfo);
            yield return null;

            Debug.LogError("<--Success-->" + trueScore);
            if (GameOverCallback != null)
            {
                Debug.Log("finalCardGold:" + finalCardGold);
                Debug.Log("removeCardGold:" + removeCardGold);
                Debug.Log("streakGold:" + streakGold);
                // The reported gold is the sum of the three gold parts logged above.
                GameOverCallback(true, trueScore, finalCardGold + removeCardGold + streakGold);
            }
        }
        else
        {
            levelInfo.FailTime += 1;
            SetLevelInfo(levelInfo);
            // Timing out on a level that has a festival opens the quit window. The first callback
            // charges 200 gold and restarts the countdown with levelTime and 20. The second stops
            // the timer and plays the time-over sequence.
            if (quitType == Constants.QuitWind.TimeUp && DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel))
            {
                MainFrontController.Instance.OnQuitClick(quitType, 0, () =>
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
                    Player.Instance.Gold -= 200;
                    mainUI.StartCountdown(levelTime, 20);
                },
                () =>
                {
                    leftTime = StopTime();
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                    StartCoroutine(PlayTimeOver(leftCard));
                });
                Debug.LogError("Game Over");
            }
            else
            {
                // Any other loss stops the timer and plays the time-over sequence straight away.
                leftTime = StopTime();
                StartCoroutine(PlayTimeOver(leftCard));
            }
        }
        // The shadow is cleared as soon as the branch above returns. In the festival case the
        // coroutine does not wait for a choice in the quit window.
        SetShadowActivity(false);
        Debug.LogError("---------- gameover tut");
    }

    /// <summary>
    /// 游戏结束处理
    /// </summary>
    IEnumerator GameOverEnumertor(bool InIsSucceed, Constants.QuitWind quitType)
    {
        // Runs the same steps as GameOverWithoutAdsEnumerator, then requests an interstitial ad.
        SetShadowActivity(true);
        int leftCard = usableCardNum;
        if (InIsSucceed)
        {
            SetEndGameAndMoreCardBtnActivity(false);
            leftTime = StopTime();
            yield return new WaitForSeconds(0.6f);
            int cardCount = currentLevelData.UsableCardNum - usableCardNum;
            AchievementData achieve = DynamicData.GetInstance().GetAchievementDataByIndex(11);
            if (cardCount < achieve.Count)
            {
                achieve.Count = cardCount == 0 ? -1 : cardCount;
                DynamicData.GetInstance().UpdateAchievementData(achieve, true);
            }
            DynamicData.GetInstance().ProcessFestival(true);

            yield return StartCoroutine(CalculateCardScoreWhenSuccessEnumerator());

            RemoveAllBomb();
            if (levelTime != 0) {
                achieve = DynamicData.GetInstance().GetAchievementDataByIndex(9);
                int timeCount = levelTime - leftTime;
                if (timeCount < achieve.Count)
                {
                    achieve.Count = timeCount;
                    DynamicData.GetInstance().UpdateAchievementData(achieve, true);
                }
                yield return StartCoroutine(CalculateTimeScoreWhenSuccessEnumerator());
            }

            SaveHighScore(leftCard);
            levelInfo.SuccessTime +=1;
            levelInfo.FailTime = 0;
            SetLevelInfo(levelInfo);
            yield return null;

            Debug.LogError("<--Success-->" + trueScore);
            if (GameOverCallback != null)
            {
                Debug.Log("finalCardGold:" + finalCardGold);
                Debug.Log("removeCardGold:" + removeCardGold);
                Debug.Log("streakGold:" + streakGold);
                GameOverCallback(true , trueScore,finalCardGold + removeCardGold + streakGold);
            }
        }
        else
        {
            levelInfo.FailTime += 1;
            SetLevelInfo(levelInfo);
            if (quitType == Constants.QuitWind.TimeUp && DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel))
            {
                MainFrontController.Instance.OnQuitClick(quitType,0, () =>
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
                    Player.Instance.Gold -= 200;
                    mainUI.StartCountdown(levelTime, 20);
                },
                ()=>
                {
                    leftTime = StopTime();
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
               
                    StartCoroutine(PlayTimeOver(leftCard));
                });
                Debug.LogError("Game Over");
            }
            else {
                leftTime = StopTime();
                StartCoroutine(PlayTimeOver(leftCard));

            }


        }
        SetShadowActivity(false);
        Debug.LogError("---------- gameover tut");

        // Reached after the win or loss branch and after the shadow is cleared, so both outcomes
        // request the ad.
        GalriTraUtils.THIS.ShowAdsInterstitial();

    }

    /// <summary>
    /// Deals InCount reward cards onto the draw pile one at a time; type 2 gives skip cards dealt
    /// as Normal, any other value gives shuffle cards dealt as Almighty. The cards start at
    /// rewardPos, where rewardPath begins, so InPos is not used.
    /// </summary>
    public IEnumerator AddRewardCard(int InRewardType, int InCount, Vector3 InPos)
    {
        float time_v = 0.8f;
        SetShadowActivity(true);

        // The current top of the draw pile is made non-clickable during the deal. The line after
        // the loop re-enables clicks only on the new top card.
        allNodes[subCardInfosHead].RaycastEnable = false;

        // Reset to 0 before any reward card is added.
        backStepCount = 0;
        for (int i = 0; i < InCount; i++)
        {
            CardPoolItem item =
                CreateCardGameObject(subParent, InRewardType == 2 ? CardType.AlmightyCard_Skip : CardType.AlmightyCard_Shuffle,
                rewardPos, Vector3.one, Quaternion.identity, int.MaxValue);
            poolItems.Add(item);
            // Each reward card copies the card data at splitUpperAndSubIndex, then is hidden and
            // given its own type. Its index is always the last slot of allCardInfos.
            allCardInfos.Add(allCardInfos[splitUpperAndSubIndex].Clone());
            int index = allCardInfos.Count - 1;
            allCardInfos[index].IsShow = false;
            if (InRewardType == 2)
            {
                allCardInfos[index].Type = CardType.Normal;
                // The old subCardInfosHead is passed in before the head is moved to this card
                // further down. Each new card therefore goes on top of the one dealt before it.
                item.Node.Init(index, int.MinValue, allCardInfos[index], CardPlace.Sub, this, subCardInfosHead);
                // Each reward card adds one usable card, so InCount cards raise usableCardNum by
                // InCount.
                usableCardNum++;
            }
            else
            {
                allCardInfos[index].Type = CardType.AlmightyCard;
                item.Node.Init(index, int.MinValue , allCardInfos[index], CardPlace.Sub, this, subCardInfosHead);
                usableCardNum++;
            }
           
            item.Node.RaycastEnable = false;
            subCardInfosHead = index;
            allNodes.Add(item.Node);
            // A frame passes after the node is registered, before its flight tweens start.
            yield return null;
            // The card follows rewardPath over 0.8 s. When the path ends, its own Canvas component
            // is destroyed.
            item.Trans.DOLocalPath(rewardPath, time_v, PathType.Linear).OnComplete(() => { DestroyImmediate(item.GameObj.GetComponent<Canvas>()); });
            // FastBeyond360 makes the card spin a full turn on the way instead of treating 360° as
            // no rotation.
            item.Trans.DOLocalRotate(new Vector3(0, 0, 360), time_v, RotateMode.FastBeyond360);
            yield return new WaitForSeconds(time_v);
            // When a tooltip prop is in use, the tooltip is moved back above each newly dealt
            // card.
            if (isUseTooltipProps && toolTipItem != null)
            {
                toolTipItem.Trans.SetAsLastSibling();
            }
        }
        // Only the last dealt card, now the head, becomes clickable. With InCount 0 this
        // re-enables the head that was disabled above.
        allNodes[subCardInfosHead].RaycastEnable = true;
        SetShadowActivity(false);

    }

    private enum TimerState
    {
        Unused,
        Waiting,
        Running,
        Pause,
        Stoped,
        max
    }
}
