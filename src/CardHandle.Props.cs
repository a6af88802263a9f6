/*
 * Spends props, clears special cards, tracks the streak reward and keeps the main card stack, all
 * working on allCardInfos, poolItems and allNodes by shared index and on propDict, which maps
 * indices of special cards to their types. UseProp lowers the stored item count and runs the board
 * routine chosen by item ID, or opens a purchase window when none are left. The clearing routines
 * collect indices first, then remove them from propDict, play animations, return objects to the
 * pool and call SubUpperCard, which starts game over once no upper cards remain. Pause and shadow
 * state are reference counted, so each activation needs a matching deactivation. The streak reward
 * keeps a stack of played suits and a three-slot queue of StreakBonus entries drawn by changing
 * weights, and pays out when the stack reaches streakCount.
 */
using Assets.Scripts.define;
using Assets.Scripts.UIController;
using DG.Tweening;
using Framework;
using Framework.SQLite3;
using HourMeter = Framework.Tools.TimeUtility.HourMeter;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class CardHandle : MonoBehaviour
{
    /// <summary>
    /// Spends one item InId. With stock left, the lowered count is saved, the routine for that ID
    /// runs, and InResultCalback gets (true, remaining count). With none left, the routine does not
    /// run: a window opens, and the callback gets (false, 1) from its first callback, which also
    /// adds its value to GoldCoastCount, or (false, 0) from its second.
    /// </summary>
    public void UseProp(int InId, System.Action<bool, int> InResultCalback)
    {
        int count = DynamicData.GetInstance().GetItemData(InId).Count;
        if (0 < count)
        {
            // Prefix decrement, so the saved value and the value passed to the callback are both
            // one lower; a stock of 3 is saved as 2 and the callback receives 2.
            DynamicData.GetInstance().UpdateItemData(InId, --count, true);
            backStepCount = 0;
            switch (InId)
            {
                case 20300003:
                    // UseAlmightyCard re-applies AddTooltipHighLight while this flag is set.
                    isUseTooltipProps = true;
                    AddTooltipHighLight();
                    break;

                case 20300004:
                    // While isNotUseFrezeProp is false, Pause never restarts the timer. A pause
                    // time of 0 creates no HourMeter, so the callback that sets the flag back to
                    // true is not created here.
                    isNotUseFrezeProp = false;
                    UsePauseTimeProps(0);
                    break;

                case 20300006:
                    ClearUpAllSecondCards();
                    break;

                case 20300007:
                    RemoveAllBomb();
                    break;

                case 20300009:
                    StartCoroutine(ShuffleTheCards());
                    break;

                case 20300010:
                    ClearUpAllSecondMatchCards();
                    break;

                case 20300011:
                    // Set before clearing so that CheckMatchProps and CheckAllMatchProps later
                    // drop any MatchBackElimination card at once, without looking for a partner.
                    isUseClearAllMatchProp = true;
                    ClearUpAllMatchCards();
                    break;

                case 20300012:
                    isNotUseShowAllCardProps = false;
                    TurnAllCard();
                    break;
            }

            if (InResultCalback != null)
            {
                InResultCalback(true, count);
            }
        }
        else
        {
            MainFrontController.Instance.PopPropsWind(InId, (coast) =>
            {
                GoldCoastCount += coast;
                InResultCalback?.Invoke(false, 1);
            }, () =>
            {
                InResultCalback?.Invoke(false, 0);
            });
        }
    }

    /// <summary>
    /// Adds an extra card in the sub place on top of the main stack. Its CardInfo is built from the
    /// card at mainCardInfosHead, and its info, pooled object and node are appended at one new
    /// index in allCardInfos, poolItems and allNodes, so the three lists must have equal length
    /// beforehand.
    /// </summary>
    public void UseAlmightyCard()
    {
        backStepCount = 0;
        AudioManager.Instance.PlaySound(AudioName.BTNClick);

        // 成就-----------13-通灵术-萬能卡
        var acd = DynamicData.GetInstance().GetAchievementDataByIndex(13);
        acd.Count += 1;
        DynamicData.GetInstance().UpdateAchievementData(acd, true);
        allCardInfos.Add(new CardInfo(true, CardType.AlmightyCard, allCardInfos[mainCardInfosHead]));
        int _tmpNodeCount = allCardInfos.Count - 1;
        // The object is created as Normal only when the copied info is shown; otherwise it is
        // created as a BackCard.
        poolItems.Add(CreateCardGameObject(mainParent, allCardInfos[_tmpNodeCount].IsShow ? CardType.Normal : CardType.BackCard, allCardInfos[_tmpNodeCount].LocalPosition, allCardInfos[_tmpNodeCount].LocalScale, allCardInfos[_tmpNodeCount].LocalRotation));
        allNodes.Add(poolItems[_tmpNodeCount].Node);
        allNodes[_tmpNodeCount].Init(_tmpNodeCount, int.MinValue, allCardInfos[_tmpNodeCount], CardPlace.Sub, this, subCardInfosHead);
        allNodes[_tmpNodeCount].PlayAnim(AnimClip.AlmightyAppear, true);
        // StackPush links the previous top to this index and makes the new card the top.
        StackPush(_tmpNodeCount);
        // Re-applies the highlight after the card is added, while the tooltip prop is active.
        if (isUseTooltipProps)
        {
            AddTooltipHighLight();
        }
    }
    //滅神望遠鏡-----------道具點擊
    public void UseLaserGunProps(bool InIsSubCard)
    {
        // Counts an achievement use and starts UseLaserGunPropsEnumerator with the Num of item
        // skill 40000002 and the sub-card flag. The shadow count goes up and back down around the
        // start, so it has the same value when this returns.
        backStepCount = 0;
        SetShadowActivity(true);
        AudioManager.Instance.PlaySound(AudioName.BTNClick);

        // 成就-----------12-天眼少女-机关枪
        var acd = DynamicData.GetInstance().GetAchievementDataByIndex(12);
        acd.Count += 1;
        DynamicData.GetInstance().UpdateAchievementData(acd, true);

        StartCoroutine(UseLaserGunPropsEnumerator(StaticData.GetInstance().GetItemSkill(40000002).Num, InIsSubCard));
        SetShadowActivity(false);
    }

    /// <summary>
    /// Pairs matching prop cards that are shown and have nothing above them, then removes each
    /// pair. Keys go into keyToRemoves two at a time (outer card, partner), and the second loop
    /// reads them the same way. Returns true when at least one pair was found.
    /// </summary>
    private bool UseLaserGunRemoveMatchCard()
    {
        List<int> keyToRemoves = new List<int>(propDict.Count);
        foreach (KeyValuePair<int, CardType> frontPorp in propDict)
        {
            if (allCardInfos[frontPorp.Key].IsShow)
            {
                if (allCardInfos[frontPorp.Key].UpperNodes == null || allCardInfos[frontPorp.Key].UpperNodes.Count == 0)
                {
                    foreach (KeyValuePair<int, CardType> backPorp in propDict)
                    {
                        if (allCardInfos[backPorp.Key].IsShow)
                        {
                            if (allCardInfos[backPorp.Key].UpperNodes == null || allCardInfos[backPorp.Key].UpperNodes.Count == 0)
                            {
                                // A card already paired, as the outer card or as a partner, is
                                // not paired again.
                                if (CardUtility.IsMatch(frontPorp.Value, backPorp.Value) && !keyToRemoves.Contains(frontPorp.Key) && !keyToRemoves.Contains(backPorp.Key))
                                {
                                    keyToRemoves.Add(frontPorp.Key);
                                    keyToRemoves.Add(backPorp.Key);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        // Pairs leave propDict only after enumeration has ended, because a Dictionary cannot be
        // changed while it is being enumerated.
        int _tmpResultCount = keyToRemoves.Count;
        for (int i = 0; i < _tmpResultCount; i += 2)
        {
            propDict.Remove(keyToRemoves[i]);
            propDict.Remove(keyToRemoves[i + 1]);
            // The first card's type sets the argument order. The front argument is the first card
            // when it is a front type and the partner when it is a back type. A pair whose first
            // card is another type only leaves propDict, with no animation.
            switch (allCardInfos[keyToRemoves[i]].Type)
            {
                case CardType.MatchFrontElimination:
                    ClearUpMatchCards(keyToRemoves[i], keyToRemoves[i + 1]);
                    break;

                case CardType.MatchBackElimination:
                    ClearUpMatchCards(keyToRemoves[i + 1], keyToRemoves[i]);
                    break;

                case CardType.SecondMatchFrontElimination:
                    ClearUpSecondMatchCards(keyToRemoves[i], keyToRemoves[i + 1]);
                    break;

                case CardType.SecondMatchBackElimination:
                    ClearUpSecondMatchCards(keyToRemoves[i + 1], keyToRemoves[i]);
                    break;
            }
        }
        return 0 != _tmpResultCount;
    }

    /// <summary>
    /// Turns face up every hidden card with an index below splitUpperAndSubIndex; cards already
    /// shown are left alone.
    /// </summary>
    private void TurnAllCard()
    {
        for (int i = 0; i < splitUpperAndSubIndex; i++)
        {
            if (!allCardInfos[i].IsShow)
            {
                TurnNode(i, true);
            }
        }
    }

    /// <summary>
    /// Acts only while the countdown is running. It stores the remaining time from mainUI.Pause in
    /// leftTime and shows the ice indicator. A non-zero InPauseTime starts an HourMeter whose
    /// callback hides the indicator and resumes; the default 0 creates none.
    /// </summary>
    private void UsePauseTimeProps(int InPauseTime = 0)
    {
        if (timerState == TimerState.Running)
        {
            timerState = TimerState.Pause;
            mainUI.SetIceTimerActive(true);
            leftTime = mainUI.Pause();
            if (InPauseTime != 0)
            {
                new HourMeter(this, InPauseTime, () =>
                {
                    isNotUseFrezeProp = true;
                    mainUI.SetIceTimerActive(false);
                    mainUI.Resume();
                });
            }
        }
    }

    /// <summary>
    /// Calls Pause only when the flag changes, so each flag adds at most one to pauseTime and
    /// repeated calls with the same value cannot unbalance it.
    /// </summary>
    public void SetGoldUIActive(bool InActive)
    {
        if (isClickGoldBtn != InActive)
        {
            isClickGoldBtn = InActive;
            Pause(InActive);
        }
    }

    /// <summary>
    /// Same guard as SetGoldUIActive, kept in its own flag so the two panels count separately.
    /// </summary>
    public void SetUIActive(bool InActive)
    {
        if (isUIOpened != InActive)
        {
            isUIOpened = InActive;
            Pause(InActive);
        }
    }

    /// <summary>
    /// Reference-counted pause: each true adds one, each false removes one, and the game unpauses
    /// only at zero. For example, gold panel opened (1), another UI opened (2), gold closed (1)
    /// stays paused, UI closed (0) resumes. The timer is stopped or restarted only while
    /// isNotUseFrezeProp is true.
    /// </summary>
    public void Pause(bool InPause)
    {
        if (InPause)
        {
            pauseTime++;
        }
        else
        {
            pauseTime--;
        }

        if (pauseTime == 0)
        {
            isPause = false;
            if (timerState == TimerState.Pause && isNotUseFrezeProp)
            {
                timerState = TimerState.Running;
                mainUI.Resume();
            }
            // Lowers the shadow count once, matching the single raise made when the first pause
            // started.
            SetShadowActivity(false);
        }
        else if (!isPause)
        {
            // Only the first nested pause reaches here. Deeper levels skip it, so mainUI.Pause is
            // not called again and leftTime is not overwritten.
            isPause = true;
            if (timerState == TimerState.Running && isNotUseFrezeProp)
            {
                timerState = TimerState.Pause;
                leftTime = mainUI.Pause();
            }
            SetShadowActivity(true);
        }
    }

    /// <summary>
    /// Forwards the new count to the main UI; nothing is stored here.
    /// </summary>
    public void ChangePropCount(int InID, int InCount)
    {
        mainUI.OnPropsCountChanged(InID, InCount);
    }

    /// <summary>
    /// Turns every upper card of type SecondElimination into a normal card. Achievement 14 is
    /// counted on each use, even when no card changes, and the number of changed cards is added to
    /// achievement 6.
    /// </summary>
    private void ClearUpAllSecondCards()
    {
        var acd = DynamicData.GetInstance().GetAchievementDataByIndex(14);
        acd.Count += 1;
        DynamicData.GetInstance().UpdateAchievementData(acd, true);
        int _tmpResultCount = 0;
        foreach (KeyValuePair<int, int> pair in allUpperCardDict)
        {
            if (allCardInfos[pair.Key].Type == CardType.SecondElimination)
            {
                // The pooled object's type changes at once, while the node only becomes normal in
                // the animation callback.
                poolItems[pair.Key].ChangeType(CardType.Normal);
                AudioManager.Instance.PlaySound(AudioName.JellyHit);
                allNodes[pair.Key].PlayAnim(AnimClip.SecondDisappear, false, (entry) =>
                {
                    allNodes[pair.Key].ChangeToNormal();
                });
                _tmpResultCount++;
            }
        }
        if (0 < _tmpResultCount)
        {
            acd = DynamicData.GetInstance().GetAchievementDataByIndex(6);
            acd.Count += _tmpResultCount;
            DynamicData.GetInstance().UpdateAchievementData(acd, true);
        }
    }

    /// <summary>
    /// Removes every MatchFront or MatchBack prop card that can be eliminated, with no paired
    /// animation, and adds how many were removed to achievement 7. Indices are collected first
    /// because the second loop removes entries from propDict.
    /// </summary>
    private void ClearUpAllMatchCards()
    {
        var matchResult = new List<int>();
        foreach (var pair in propDict)
        {
            if (pair.Value == CardType.MatchFrontElimination || pair.Value == CardType.MatchBackElimination)
            {
                matchResult.Add(pair.Key);
            }
        }
        int _tmpClearUpCount = 0;
        for (int i = 0, matchResultCount = matchResult.Count; i < matchResultCount; i++)
        {
            var _tmpMatchNode = allNodes[matchResult[i]];
            // Cards that cannot be eliminated stay both in propDict and on the board.
            if (_tmpMatchNode.CanBeEliminated())
            {
                _tmpClearUpCount++;
                BackGameObjectToPool(matchResult[i]);
                propDict.Remove(matchResult[i]);
                ResetTheRelationship(allNodes[matchResult[i]]);
                // SubUpperCard goes last because it may start game over when this was the last
                // upper card.
                SubUpperCard(matchResult[i]);
            }
        }
        if (0 < _tmpClearUpCount)
        {
            // 成就-----------7-收割者
            var _tmpachievement = DynamicData.GetInstance().GetAchievementDataByIndex(7);
            _tmpachievement.Count += _tmpClearUpCount;
            DynamicData.GetInstance().UpdateAchievementData(_tmpachievement, true);
        }
    }

    /// <summary>
    /// Handles SecondMatch prop cards in bulk. Each front card gets a fresh card ID, plays its
    /// animation and becomes normal. Each back card is removed when it can be eliminated. Only
    /// front cards count toward achievement 8.
    /// </summary>
    private void ClearUpAllSecondMatchCards()
    {
        var matchResult = new List<int>();
        foreach (var pair in propDict)
        {
            if (pair.Value == CardType.SecondMatchFrontElimination || pair.Value == CardType.SecondMatchBackElimination)
            {
                matchResult.Add(pair.Key);
            }
        }
        int _tmpClearUpCount = 0;
        for (int i = 0, matchResultCount = matchResult.Count; i < matchResultCount; i++)
        {
            if (allCardInfos[matchResult[i]].Type == CardType.SecondMatchFrontElimination)
            {
                _tmpClearUpCount++;
                // A copy of i is captured because the lambda runs after the loop, when the shared
                // for-loop variable holds matchResultCount and would index past matchResult.
                int _tmpIndex = i;
                AudioManager.Instance.PlaySound(AudioName.Knife);
                // The new ID comes from dynamicAlgorithm, using the current trigger and card pool,
                // and is registered with AddCardToPool before the node shows it.
                int _tmpCardID = dynamicAlgorithm.GetCard(dynamicTrigger.GetTrigger(), GetCardPool());
                AddCardToPool(_tmpCardID);
                allNodes[matchResult[_tmpIndex]].SetCardNum(_tmpCardID, Type);
                allNodes[matchResult[_tmpIndex]].PlayAnim(AnimClip.SecondMatchFrontEliminate, false, (entry) =>
                {
                    allNodes[matchResult[_tmpIndex]].ChangeToNormal();
                });
                poolItems[matchResult[i]].ChangeType(CardType.Normal);
                propDict.Remove(matchResult[i]);
            }
            else
            {
                if (allNodes[matchResult[i]].CanBeEliminated())
                {
                    BackGameObjectToPool(matchResult[i]);
                    propDict.Remove(matchResult[i]);
                    ResetTheRelationship(allNodes[matchResult[i]]);
                    SubUpperCard(matchResult[i]);
                }
            }
        }
        if (0 < _tmpClearUpCount)
        {
            // 成就-----------8-绵羽，鞠躬！
            var _tmpachievement = DynamicData.GetInstance().GetAchievementDataByIndex(8);
            _tmpachievement.Count += _tmpClearUpCount;
            DynamicData.GetInstance().UpdateAchievementData(_tmpachievement, true);
        }
    }
    /// <summary>
    /// Picks InCount random indices, one from each equal slot between InTailIndex and InHeadIndex,
    /// and returns them in ascending order, or null when InCount is 0 or less. With InCount 3, tail
    /// 0 and head 30 the slot width is 10. Random.Range with int arguments excludes its upper
    /// bound, so the slots give 0..8, 10..18 and 20..28.
    /// </summary>
    private int[] RandomPropsIndex(int InCount, int InTailIndex, int InHeadIndex)
    {
        int[] result = null;
        if (InCount > 0)
        {
            result = new int[InCount];
            int _tmpIntervalCount = (InHeadIndex - InTailIndex) / InCount;
            for (int i = 0; i < InCount; i++)
            {
                result[i] = UnityEngine.Random.Range(InTailIndex + i * _tmpIntervalCount, InTailIndex + (i + 1) * _tmpIntervalCount - 1);
                for (int j = 0; j < i; j++)
                {
                    if (result[j] == result[i])
                    {
                        // On a duplicate, i is stepped back so that slot is drawn again.
                        i--;
                        break;
                    }
                }
            }
            // Exchange sort into ascending order.
            for (int i = 0; i < InCount; i++)
            {
                for (int j = i; j < InCount; j++)
                {
                    if (result[i] > result[j])
                    {
                        int _tmpInt = result[i];
                        result[i] = result[j];
                        result[j] = _tmpInt;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Finds the first prop card that is shown, has nothing above it and matches InType, and
    /// returns its index, or -1 when there is none. The found card leaves propDict and, unless it
    /// is SecondMatchFrontElimination, is marked as not shown.
    /// </summary>
    private int GetMatchIndex(CardType InType)
    {
        int result = -1;
        CardInfo _tmpInfo;
        foreach (KeyValuePair<int, CardType> pair in propDict)
        {
            _tmpInfo = allCardInfos[pair.Key];
            if (_tmpInfo.IsShow)
            {
                if (_tmpInfo.UpperNodes == null || _tmpInfo.UpperNodes.Count == 0)
                {
                    if (CardUtility.IsMatch(InType, _tmpInfo.Type))
                    {
                        result = pair.Key;
                        if (pair.Value != CardType.SecondMatchFrontElimination)
                        {
                            _tmpInfo.IsShow = false;
                        }
                        break;
                    }
                }
            }
        }
        if (result != -1)
        {
            // Removal waits until after the loop because propDict was being enumerated.
            propDict.Remove(result);
        }
        return result;
    }

    /// <summary>
    /// Plays the paired animation on both cards. Each card goes back to the pool, loses its links
    /// and leaves the upper-card sets inside its own animation callback, so neither is removed
    /// before its animation ends. A missing achievement record is skipped here.
    /// </summary>
    private void ClearUpMatchCards(int InFrontIndex, int InBackIndex)
    {
        // 成就-----------7-收割者
        var acd = DynamicData.GetInstance().GetAchievementDataByIndex(7);
        if (acd != null)
        {
            acd.Count += 1;
            DynamicData.GetInstance().UpdateAchievementData(acd, true);
        }

        AudioManager.Instance.PlaySound(AudioName.CheeseMonsterRemove);
        allNodes[InFrontIndex].PlayAnim(AnimClip.MatchMakeLove, false, (entry) =>
        {
            BackGameObjectToPool(InFrontIndex);
            ResetTheRelationship(allNodes[InFrontIndex]);
            SubUpperCard(InFrontIndex);
        });
        allNodes[InBackIndex].PlayAnim(AnimClip.MatchMakeLove, false, (entry) =>
        {
            BackGameObjectToPool(InBackIndex);
            ResetTheRelationship(allNodes[InBackIndex]);
            SubUpperCard(InBackIndex);
        });
    }

    /// <summary>
    /// Steps run in sequence. The back card's animation ends and it is removed first. Only then
    /// does the front card get a new card ID and play its own animation, after which its pooled
    /// object and node both become normal.
    /// </summary>
    private void ClearUpSecondMatchCards(int InFrontIndex, int InBackIndex)
    {
        // 成就-----------8-绵羽，鞠躬！
        var acd = DynamicData.GetInstance().GetAchievementDataByIndex(8);
        if (acd != null)
        {
            acd.Count += 1;
            DynamicData.GetInstance().UpdateAchievementData(acd, true);
        }
        AudioManager.Instance.PlaySound(AudioName.Knife);
        allNodes[InBackIndex].PlayAnim(AnimClip.SecondMatchBackEliminate, false, (backEntry) =>
        {
            SubUpperCard(InBackIndex);
            BackGameObjectToPool(InBackIndex);
            ResetTheRelationship(allNodes[InBackIndex]);
            int _tmpID = dynamicAlgorithm.GetCard(dynamicTrigger.GetTrigger(), GetCardPool());
            AddCardToPool(_tmpID);
            allNodes[InFrontIndex].SetCardNum(_tmpID, Type);
            allNodes[InFrontIndex].PlayAnim(AnimClip.SecondMatchFrontEliminate, false, (frontEntry) =>
            {
                poolItems[InFrontIndex].ChangeType(CardType.Normal);
                allNodes[InFrontIndex].ChangeToNormal();
            });
        });
    }

    /// <summary>
    /// Checks one card of a match type. It is dropped with the fly-off at once when it is
    /// MatchBackElimination and the clear-all prop was used, or when no entry in propDict matches
    /// it. Other card types are ignored. backStepCount is reset whenever a card is dropped.
    /// </summary>
    private void CheckMatchProps(int InIndex)
    {
        switch (allCardInfos[InIndex].Type)
        {
            case CardType.MatchFrontElimination:
            case CardType.MatchBackElimination:
            case CardType.SecondMatchFrontElimination:
            case CardType.SecondMatchBackElimination:
                if (allCardInfos[InIndex].Type == CardType.MatchBackElimination && isUseClearAllMatchProp)
                {
                    RemovePropCard(InIndex);
                    ResetTheRelationship(allNodes[InIndex]);
                    backStepCount = 0;
                    return;
                }
                foreach (KeyValuePair<int, CardType> pair in propDict)
                {
                    if (CardUtility.IsMatch(allCardInfos[InIndex].Type, pair.Value))
                    {
                        return;
                    }
                }
                RemovePropCard(InIndex);
                ResetTheRelationship(allNodes[InIndex]);
                backStepCount = 0;
                break;
        }
    }

    /// <summary>
    /// Applies the CheckMatchProps rule to every prop card that is shown and has nothing above it.
    /// </summary>
    private void CheckAllMatchProps()
    {
        var keyToRemoves = new List<int>();
        foreach (KeyValuePair<int, CardType> pair in propDict)
        {
            if (allCardInfos[pair.Key].IsShow)
            {
                if (allCardInfos[pair.Key].UpperNodes == null || allCardInfos[pair.Key].UpperNodes.Count == 0)
                {
                    keyToRemoves.Add(pair.Key);
                }
            }
        }

        // Candidates are collected first because RemovePropCard removes from propDict, which the
        // inner foreach enumerates. A card dropped earlier in this loop no longer counts as a
        // partner for later ones.
        for (int i = 0, _tmpKeyToRemoveCount = keyToRemoves.Count; i < _tmpKeyToRemoveCount; i++)
        {
            if (allCardInfos[keyToRemoves[i]].Type == CardType.MatchBackElimination && isUseClearAllMatchProp)
            {
                RemovePropCard(keyToRemoves[i]);
            }
            else
            {
                bool _tmpNull = true;
                foreach (KeyValuePair<int, CardType> pair in propDict)
                {
                    if (CardUtility.IsMatch(allCardInfos[keyToRemoves[i]].Type, pair.Value))
                    {
                        _tmpNull = false;
                        break;
                    }
                }
                if (_tmpNull)
                {
                    RemovePropCard(keyToRemoves[i]);
                }
            }
        }
    }

    /// <summary>
    /// Drops a prop card. It leaves propDict and the upper-card sets at once, then flies off over
    /// 0.6 s while spinning two full turns, and returns to the pool when the rotation tween
    /// completes. Cards within 264 units of mainHeadPos horizontally fly 1000 straight up; others
    /// move 960 further out on their side and 200 up. For example, x=100 with head x=0 goes up,
    /// while x=-400 goes to -1360 and rises 200.
    /// </summary>
    private void RemovePropCard(int InIndex)
    {
        propDict.Remove(InIndex);
        // SubUpperCard may start game over here, before the fly-off has finished.
        SubUpperCard(InIndex);
        var _tmpNode = allNodes[InIndex];
        float _tmpTime = 0.6f;
        Vector3 _tmpPos = _tmpNode.Trans.localPosition;
        if (Mathf.Abs(_tmpPos.x - mainHeadPos.x) < 264.0f)
        {
            _tmpPos.y += 1000;
        }
        else
        {
            _tmpPos.x += _tmpPos.x < mainHeadPos.x ? -960 : 960;
            _tmpPos.y += 200;
        }
        _tmpNode.Trans.DOLocalMove(_tmpPos, _tmpTime);
        _tmpNode.Trans.DOLocalRotate(Vector3.forward * 720.0f, _tmpTime, RotateMode.FastBeyond360).OnComplete(() =>
        {
            BackGameObjectToPool(InIndex);
        });
    }

    /// <summary>
    /// Handles a change of the card face setting: the string form of the new value sets the shared
    /// Type, then the visible face cards are redrawn.
    /// </summary>
    private void OnCardFrontChanged(object InOld, object InNew)
    {
        Type = CardUtility.ConvertIdToObjectType(InNew.ToString());
        DressUp(false, 0);
    }

    /// <summary>
    /// Handles a change of the card back setting; the new value is read as an item ID.
    /// </summary>
    private void OnCardBackChanged(object InOld, object InNew)
    {
        DressUp(true, Convert.ToInt32(InNew));
    }

    /// <summary>
    /// With InIsBack, loads the item's icon sprite from Resources under Texture/Card and puts it on
    /// every pooled BackCard. Otherwise InID is ignored, and shown cards of face-showing types swap
    /// to the Type field. This loop runs to allNodes.Count but indexes allCardInfos, so both lists
    /// must be the same length. Null entries are skipped.
    /// </summary>
    private void DressUp(bool InIsBack, int InID)
    {
        if (InIsBack)
        {
            Sprite _tmpSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(InID).Icon);
            for (int i = 0, poolItemCount = poolItems.Count; i < poolItemCount; i++)
            {
                if (null != poolItems[i] && poolItems[i].Type == CardType.BackCard)
                {
                    poolItems[i].ChangeBackground(_tmpSprite);
                }
            }
        }
        else
        {
            for (int i = 0, allNodeCount = allNodes.Count; i < allNodeCount; i++)
            {
                if (allCardInfos[i] != null && allCardInfos[i].IsShow)
                {
                    if (allCardInfos[i].Type == CardType.Normal || allCardInfos[i].Type == CardType.SecondElimination
                        || allCardInfos[i].Type == CardType.SecondMatchFrontElimination || allCardInfos[i].Type == CardType.TimeCard
                        || allCardInfos[i].Type == CardType.AddNumCard || allCardInfos[i].Type == CardType.SubNumCard)
                    {
                        allNodes[i].SwapCard(Type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the saved LevelInfo for InId and creates missing storage on the way. With no table,
    /// it creates the table and inserts (InId, 0, 0). With a table but no row, it inserts (InId,
    /// -1, 0). In both cases the returned object is the instance that was inserted.
    /// </summary>
    private LevelInfo GetLevelInfo(int InId)
    {
        LevelInfo _tmpResultInfo;
        if (DynamicData.Handle.TableExists<LevelInfo>())
        {
            if (DynamicData.Handle.DataExistsByID<LevelInfo>(InId))
            {
                _tmpResultInfo = DynamicData.Handle.SelectTByID<LevelInfo>(InId);
            }
            else
            {
                _tmpResultInfo = new LevelInfo(InId, -1, 0);
                DynamicData.Handle.InsertT(_tmpResultInfo);
            }
        }
        else
        {
            _tmpResultInfo = new LevelInfo(InId, 0, 0);
            DynamicData.Handle.CreateTable<LevelInfo>();
            DynamicData.Handle.InsertT(_tmpResultInfo);
        }
        return _tmpResultInfo;
    }

    private void SetLevelInfo(LevelInfo InInfo)
    {
        DynamicData.Handle.UpdateT(InInfo);
    }

    private List<int> GetFailCard()
    {
        return null;
    }

    /// <summary>
    /// Builds the streak reward state for the current level. rewardInts holds StreakBonus IDs from
    /// the level data, and originalSB keeps the loaded rows in the same order so ResetReward can
    /// rebuild the working dictionaries. isRewardInited is set first because ResetReward, called at
    /// the end, checks it.
    /// </summary>
    private void InitReward()
    {
        isRewardInited = true;
        rewardInts = currentLevelData.StreakBonus;
        int size = rewardInts.Length;
        originalSB = new StreakBonus[size];
        bonusDict = new Dictionary<int, StreakBonus>(size);
        weightsDict = new Dictionary<int, float>(size);
        timesDict = new Dictionary<int, int>(size);
        continueStack = new Stack<CardSuit>();
        // GameObject.Find returns null when no object has this path, so the scene must contain the
        // reward anchor.
        rewardPos = GameObject.Find("Canvas/UIAboveTheCard/Anchor/RewardAnchor").transform.localPosition;
        // The control points, in order, are the reward anchor, (0,300,0), the origin and
        // subHeadPos.
        rewardPath = CardUtility.CalculateThirdOrderBezierRewardPath(20, new Vector3[] { rewardPos, new Vector3(0, 300, 0), Vector3.zero, subHeadPos });
        for (int i = 0; i < size; i++)
        {
            originalSB[i] = StaticData.Handle.SelectTByID<StreakBonus>(rewardInts[i]);
        }
        ResetReward();
    }

    /// <summary>
    /// Gives every bonus back its original weight and a draw count of zero, and empties the
    /// three-slot queue. Does nothing before InitReward. Dictionary.Add throws if rewardInts holds
    /// the same ID twice.
    /// </summary>
    public void ResetReward()
    {
        if (isRewardInited)
        {
            bonusDict.Clear();
            weightsDict.Clear();
            timesDict.Clear();
            for (int i = 0, length = rewardInts.Length; i < length; i++)
            {
                bonusDict.Add(rewardInts[i], originalSB[i]);
                weightsDict.Add(rewardInts[i], originalSB[i].Weight);
                timesDict.Add(rewardInts[i], 0);
            }
            currentSB = null;
            nextSB = null;
            thirdSB = null;
            isSingleColor = true;
        }
    }
    private StreakBonus GetReward()
    {
        // Weights are matched to rewardInts by position, which relies on weightsDict giving its
        // values in the order ResetReward added them.
        float[] weights = weightsDict.Values.ToArray();
        // Draws a bonus ID by weight.
        int _tmpID = Framework.Tools.Utility.RandomWithWeight(rewardInts, weights);
        StreakBonus result = bonusDict[_tmpID];
        // Once a bonus has been drawn more than WeightTrigger times, its weight drops by the
        // excess times WeightCorrection, never below WeightMin. With WeightTrigger 2,
        // WeightCorrection 0.5 and weight 3: draws one and two change nothing, draw three lowers
        // it to 2.5, and draw four lowers it by 1.0 to 1.5.
        int _tmpWeight = ++timesDict[result.ID] - result.WeightTrigger;
        if (_tmpWeight > 0)
        {
            weightsDict[result.ID] -= _tmpWeight * result.WeightCorrection;
            if (weightsDict[result.ID] < result.WeightMin)
            {
                weightsDict[result.ID] = result.WeightMin;
            }
        }
        return result;
    }
    /// <summary>
    /// Starts a new streak round. It undoes the last stacked suit and shifts the queue: the old
    /// next becomes current and the old third becomes next, with empty slots filled by new draws,
    /// and a fresh third is drawn. The third is redrawn up to five times while all three IDs are
    /// equal.
    /// </summary>
    public void InitRewardUIData()
    {
        isSingleColor = true;
        RecontinueClick();
        currentSB = null != nextSB ? nextSB : GetReward();
        nextSB = null != thirdSB ? thirdSB : GetReward();
        thirdSB = GetReward();
        for (int i = 0; i < 5; i++)
        {
            if (currentSB.ID == nextSB.ID && nextSB.ID == thirdSB.ID)
            {
                thirdSB = GetReward();
            }
            else
            {
                break;
            }
        }
        // Required length is Streak plus SuccessTime × Correction, capped at StreakLimited. With
        // Streak 3, SuccessTime 2, Correction 1 and a limit of 4, the uncapped 5 becomes 4.
        streakCount = currentSB.Streak + levelInfo.SuccessTime * currentSB.Correction;
        if (streakCount > currentSB.StreakLimited)
        {
            streakCount = currentSB.StreakLimited;
        }
        StartCoroutine(mainUI.ShowReward(streakCount, new int[] { currentSB.ID, nextSB.ID, thirdSB.ID }));
        continueStack.Clear();
    }

    /// <summary>
    /// Replays suits held back while the stack was full. The list is copied first because
    /// ContinueClick appends to tmpSuits again if the stack fills during the replay.
    /// </summary>
    public void ProcessTmpCards()
    {
        if (null != tmpSuits)
        {
            List<CardSuit> _tmpSuits = new List<CardSuit>(tmpSuits.ToArray());
            for (int i = 0; i < _tmpSuits.Count; i++)
            {
                ContinueClick(_tmpSuits[i]);
            }
            // Only the replayed suits go; those held again while replaying wait for the next round.
            tmpSuits.RemoveRange(0, _tmpSuits.Count);
        }
    }

    /// <summary>
    /// Adds one played suit to the streak. When the stack is already at streakCount, the suit is
    /// held in tmpSuits for ProcessTmpCards. Otherwise isSingleColor stays true only while each new
    /// suit is in the same pair (Heart/Diamond or Spade/Club) as the top of the stack; once false,
    /// it stays false here. Reaching streakCount pays out currentSB.
    /// </summary>
    private void ContinueClick(CardSuit InSuit)
    {
        if (continueStack.Count == streakCount)
        {
            if (null == tmpSuits)
            {
                tmpSuits = new List<CardSuit>();
            }
            tmpSuits.Add(InSuit);
        }
        else
        {
            if (isSingleColor && continueStack.Count > 0)
            {
                CardSuit _tmpPeekSuit = continueStack.Peek();
                switch (InSuit)
                {
                    case CardSuit.Heart:
                    case CardSuit.Diamond:
                        isSingleColor = CardSuit.Heart == _tmpPeekSuit || CardSuit.Diamond == _tmpPeekSuit;
                        break;

                    case CardSuit.Spade:
                    case CardSuit.Club:
                        isSingleColor = CardSuit.Spade == _tmpPeekSuit || CardSuit.Club == _tmpPeekSuit;
                        break;
                }
            }
            continueStack.Push(InSuit);
            mainUI.AddRewardType(InSuit);
            if (continueStack.Count == streakCount)
            {
                GainReward(currentSB);
                backStepCount = 0;
            }
        }
    }

    /// <summary>
    /// Undoes the last suit. If the streak had lost single color, it is recomputed by comparing
    /// each remaining suit, top first, with the new top and stopping at the first mismatch. So
    /// [Heart, Diamond, Spade] with Spade popped becomes single-colored again.
    /// </summary>
    private void RecontinueClick()
    {
        if (continueStack.Count > 0)
        {
            continueStack.Pop();
            mainUI.SubRewardTip();
            if (!isSingleColor && continueStack.Count > 0)
            {
                CardSuit[] _tmpSuits = continueStack.ToArray();
                CardSuit _tmpPeekSuit = continueStack.Peek();
                for (int i = 0; i < _tmpSuits.Length; i++)
                {
                    switch (_tmpSuits[i])
                    {
                        case CardSuit.Heart:
                        case CardSuit.Diamond:
                            isSingleColor = CardSuit.Heart == _tmpPeekSuit || CardSuit.Diamond == _tmpPeekSuit;
                            break;

                        case CardSuit.Spade:
                        case CardSuit.Club:
                            isSingleColor = CardSuit.Spade == _tmpPeekSuit || CardSuit.Club == _tmpPeekSuit;
                            break;
                    }
                    if (!isSingleColor)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Breaks the streak: clears every suit, restores single color and tells the UI.
    /// </summary>
    private void InterruptContinueClick()
    {
        isSingleColor = true;
        continueStack.Clear();
        mainUI.BreakRewardTip();
    }

    /// <summary>
    /// Clears the suits and the UI, but unlike InterruptContinueClick leaves isSingleColor as it
    /// is.
    /// </summary>
    private void ClearReward()
    {
        continueStack.Clear();
        mainUI.ClearReward();
    }

    /// <summary>
    /// The reduction count is SuccessTime minus StageTrigger, floored at 0. Bonus ID 1 scales with
    /// the level's gold cost. Other bonuses pay RewardNum minus count × RewardCorrection, floored
    /// at RewardMin; for example 100 − 3 × 10 = 70. Only RewardType 1 adds to streakGold, but every
    /// type is shown by the UI coroutine.
    /// </summary>
    private void GainReward(StreakBonus InBonus)
    {
        int _tmpCount = levelInfo.SuccessTime - InBonus.StageTrigger;
        _tmpCount = _tmpCount <= 0 ? 0 : _tmpCount;
        int _tmpRawardNum;
        if (InBonus.ID == 1)
        {
            int baseReward = 50 + (int)(currentLevelData.StageCostGold * 0.1f);
            // For example, with StageCostGold 1000: baseReward is 150. With a count of 1 the reward is
            // 150 - 30 = 120. It never goes below half of baseReward (75). A single-color streak then
            // doubles it to 240.
            _tmpRawardNum = baseReward - (0 == _tmpCount ? 0 : (int)(baseReward * Mathf.Pow(0.2f, _tmpCount)));

            baseReward = (int)(baseReward * 0.5f);
            _tmpRawardNum = _tmpRawardNum <= baseReward ? baseReward : _tmpRawardNum;
        }
        else
        {
            _tmpRawardNum = InBonus.RewardNum - _tmpCount * InBonus.RewardCorrection;
            _tmpRawardNum = _tmpRawardNum <= InBonus.RewardMin ? InBonus.RewardMin : _tmpRawardNum;
        }
        // A single-color streak doubles the amount for every bonus type.
        _tmpRawardNum = isSingleColor ? 2 * _tmpRawardNum : _tmpRawardNum;
        if (1 == InBonus.RewardType)
        {
            streakGold += _tmpRawardNum;
        }
        StartCoroutine(mainUI.GetReward(isSingleColor, InBonus.RewardType, _tmpRawardNum));
    }

    /// <summary>
    /// Removes the index from both upper-card sets, ignoring keys that are missing, and updates the
    /// dynamic trigger. When both sets are empty afterwards, GameOverEnumerator starts with true
    /// and QuitWind.Normal. Listeners then get the new count of allUpperCardDict.
    /// </summary>
    private void SubUpperCard(int InIndex)
    {
        if (allUpperCardDict.ContainsKey(InIndex))
        {
            allUpperCardDict.Remove(InIndex);
        }
        if (frontUpperCardDict.ContainsKey(InIndex))
        {
            frontUpperCardDict.Remove(InIndex);
        }
        dynamicTrigger.UpdateTrigger();
        if (0 == allUpperCardDict.Count && 0 == frontUpperCardDict.Count)
        {
            StartCoroutine(GameOverEnumerator(true, Constants.QuitWind.Normal));
        }
        if (null != OnUpperCardCountChange)
        {
            OnUpperCardCountChange(allUpperCardDict.Count);
        }
    }

    /// <summary>
    /// Adds the index to both sets only if it is missing, so a repeated call adds nothing, then
    /// reports the count.
    /// </summary>
    private void AddUpperCard(int InIndex)
    {
        if (!allUpperCardDict.ContainsKey(InIndex))
        {
            allUpperCardDict.Add(InIndex, 0);
        }
        if (!frontUpperCardDict.ContainsKey(InIndex))
        {
            frontUpperCardDict.Add(InIndex, 0);
        }
        if (null != OnUpperCardCountChange)
        {
            OnUpperCardCountChange(allUpperCardDict.Count);
        }
    }

    /// <summary>
    /// Pushes a card index onto the main stack. If the previous top is a GetCard, LaserGun or
    /// AlmightyCard, its Anim child is hidden. Its card number leaves the pool, and it is linked to
    /// the new index through PrevIndex. When a backup node exists with PrevIndex -1, the link is
    /// set on the backup node instead. The new top always gets PrevIndex -1.
    /// </summary>
    private void StackPush(int InIndex)
    {
        if (mainCardStack.Count > 0)
        {
            var _tmpNode = allNodes[mainCardStack.Peek()];
            switch (_tmpNode.Info.Type)
            {
                case CardType.GetCard:
                case CardType.LaserGun:
                case CardType.AlmightyCard:
                    Transform _tmpTrans = _tmpNode.Trans.Find(_tmpNode.Info.Type.ToString() + "/Anim");
                    if (null != _tmpTrans)
                    {
                        _tmpTrans.gameObject.SetActive(false);
                    }
                    backStepCount = 0;
                    break;
            }
            RemoveCardFromPool(_tmpNode.CardNum);
            if (isBackupEmpty)
            {
                _tmpNode.PrevIndex = InIndex;
            }
            else
            {
                if (backupNode.PrevIndex == -1)
                {
                    backupNode.PrevIndex = InIndex;
                }
                else
                {
                    _tmpNode.PrevIndex = InIndex;
                }
            }
        }
        allNodes[InIndex].PrevIndex = -1;
        mainCardStack.Push(InIndex);
    }

    /// <summary>
    /// Reverses StackPush. It pops the top, shows the new top's Anim child if it has one and clears
    /// that card's PrevIndex, then removes the popped card's number from the pool.
    /// </summary>
    private int StackPop()
    {
        int _tmpIndex = mainCardStack.Pop();
        if (mainCardStack.Count > 0)
        {
            var node = allNodes[mainCardStack.Peek()];
            Transform _tmpTrans = node.Trans.Find(node.Info.Type.ToString() + "/Anim");
            if (null != _tmpTrans)
            {
                _tmpTrans.gameObject.SetActive(true);
            }
            node.PrevIndex = -1;
        }
        RemoveCardFromPool(allNodes[_tmpIndex].CardNum);
        return _tmpIndex;
    }

    /// <summary>
    /// Reference-counted overlay: each true adds one, each false subtracts one, and the shadow
    /// object is shown while the count is not zero. SetActive is called only when the visible state
    /// actually changes.
    /// </summary>
    private void SetShadowActivity(bool InActivity)
    {
        if (InActivity)
        {
            shadowCount++;
        }
        else
        {
            shadowCount--;
        }
        bool _tmpIsActive = 0 == shadowCount ? false : true;
        if (_tmpIsActive != shadowGameObj.activeSelf)
        {
            shadowGameObj.SetActive(_tmpIsActive);
        }
    }
}
