/*
 * Handles a click on any card in a card-matching board game, along with the actions around it:
 * matching an uncovered upper card onto the main pile, drawing from the sub pile, undo for gold,
 * buying extra cards, bombs, hints and saving the high score. OnClickCard routes each click by the
 * clicked card's type and by the type of the card on top of mainCardStack, then calls shared steps
 * such as AddScore, SubUpperCard, StackPush and the move coroutines. The fields backStepCount,
 * ContinueTime and continueTimeStack tie clicks to GoBack: plain matches and draws raise
 * backStepCount, special actions reset it to 0, and AddScore pushes the streak value that SubScore
 * later pops. ResetTheRelationship uncovers cards once every card lying on them has gone, and
 * PlayAnim then starts their appearance effects.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using definition = Assets.Scripts.define;
using Framework;
using DG.Tweening;
using Assets.PeltaLor.utils;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using Assets.Scripts.SDKController;
public partial class CardHandle : MonoBehaviour
{
    /// <summary>
    /// Routes one click. A card is playable only if CanBeEliminated holds and its index is in
    /// frontUpperCardDict. Otherwise a click on the sub pile head, or on any card parented to
    /// subParent, draws a card, and any other click only re-enables the card. For playable cards
    /// the outcome depends on both the clicked card's type and the type of the main pile head,
    /// which is read once from mainCardStack.Peek().
    /// </summary>
    public void OnClickCard(CardNode InNode)
    {
        try
        {
            // Each path that returns without throwing calls SetShadowActivity(false) before
            // leaving. The catch block instead zeroes the shadow counters and hides the shadow
            // objects directly.
            SetShadowActivity(true);

            // The card stops taking raycasts while it is handled. Success paths leave it off while
            // the card moves away, and every refusal turns it back on.
            InNode.RaycastEnable = false;

            if (InNode.CanBeEliminated() && frontUpperCardDict.ContainsKey(InNode.Index))
            {
                int mainCardIndex = mainCardStack.Peek();

                switch (InNode.Info.Type)
                {
                    case CardType.Normal:
                        // A Normal card matches only a Normal head for which CardUtility.IsMatch
                        // is true; an AlmightyCard head accepts it whatever its value, as the next
                        // branch shows.
                        if (CardType.Normal == allCardInfos[mainCardIndex].Type && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card))
                        {
                            if (CardType.Normal == InNode.Info.Type)
                            {
                                // Each plain match adds one step that GoBack may undo.
                                backStepCount++;
                            }
                            else
                            {
                                backStepCount = 0;
                            }
                            // Matching a gift card plays its Out animation and clears
                            // backStepCount, so GoBack cannot reverse past it.
                            if (InNode.IsGiftCard)
                            {
                                InNode.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Out);
                                backStepCount = 0;
                            }

                            // Order matters here. AddScore pushes the current ContinueTime onto
                            // continueTimeStack and then increments it, so the streak sound and
                            // achievement check below see the new value, and GoBack can later pop
                            // the pushed value through SubScore.
                            AddScore(true);
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            // After each such match, every playable AddNumCard steps up by one and
                            // every SubNumCard steps down by one. GoBack passes false to reverse
                            // this.
                            UpdateAddOrSubCardNum(true);
                            ShowCardAnimation(InNode.Index);

                            // Achievement entry 5 keeps the longest streak reached; it is written
                            // only when ContinueTime exceeds the stored Count.
                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if(ContinueTime > data.Count)
                            {
                                data.Count = ContinueTime;
                                DynamicData.GetInstance().UpdateAchievementData(data, true);
                            }
                            // The sound is picked by offset from Streaks1. For example,
                            // ContinueTime 3 selects the member three steps past Streaks1, and any
                            // offset beyond Streaks10 is clamped to Streaks10.
                            AudioName tmpName = AudioName.Streaks1 + ContinueTime;
                            if (tmpName > AudioName.Streaks10)
                            {
                                tmpName = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(tmpName);
                            // Every successful elimination resets ContinueFlopTime, the count of
                            // sub-pile draws made in a row.
                            ContinueFlopTime = 0;
                        }
                        else if(CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {

                            if (InNode.IsGiftCard)
                            {
                                InNode.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Out);
                            }

                            AddScore(true);
                            // Matching onto an AlmightyCard head clears backStepCount, so this
                            // match cannot be undone.
                            backStepCount = 0;
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            UpdateAddOrSubCardNum(true);
                            // Achievement entry 13 counts each card played onto an AlmightyCard
                            // head.
                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            data.Count += 1;
                            DynamicData.GetInstance().UpdateAchievementData(data, true);
                            ShowCardAnimation(InNode.Index);

                            AudioName tmpName = AudioName.Streaks1 + ContinueTime;
                            if (tmpName > AudioName.Streaks10)
                            {
                                tmpName = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(tmpName);
                            ContinueFlopTime = 0;
                        }
                        else
                        {
                            // On refusal the card is re-enabled only when the shake animation
                            // finishes, so it cannot be tapped again mid-shake.
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                            InNode.PlayShakeAnim(delegate
                            {
                                InNode.RaycastEnable = true;
                            });

                        }
                        break;
                    case CardType.SecondElimination:
                        // A SecondElimination card accepts a matching Normal or TimeCard head, or
                        // any AlmightyCard head. A coroutine clears it, and nothing is pushed onto
                        // the main pile here.
                        if (((CardType.Normal == allCardInfos[mainCardIndex].Type || CardType.TimeCard == allCardInfos[mainCardIndex].Type) && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card)) || CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {
                            {
                                backStepCount = 0;
                                StartCoroutine(ClearSecondEliminationCardEnumerator(InNode));
                                ContinueFlopTime = 0;
                            }
                        }
                        // Unlike the other cases, the raycast is restored whether or not the match
                        // succeeded, so the card stays clickable while the clear coroutine runs.
                        InNode.RaycastEnable = true;
                        break;
                    case CardType.MatchFrontElimination:
                    case CardType.MatchBackElimination:
                        {
                            // Match cards pair with another prop card rather than with the main
                            // pile. GetMatchIndex returns -1 when no partner is available, and the
                            // clicked card then becomes clickable again.
                            int matchIndex = GetMatchIndex(allCardInfos[InNode.Index].Type);
                            if (matchIndex != -1)
                            {

                                // Both cards leave propDict, so later hint scans in ShowTooltip
                                // and AddTooltipHighLight no longer pair them. The partner's
                                // raycast is also turned off, so neither half of the pair can be
                                // clicked while ClearUpMatchCards runs.
                                propDict.Remove(matchIndex);
                                propDict.Remove(InNode.Index);
                                backStepCount = 0;
                                propDict.Remove(matchIndex);
                                propDict.Remove(InNode.Index);
                                allNodes[matchIndex].RaycastEnable = false;
                                ClearUpMatchCards(matchIndex, InNode.Index);
                                ContinueFlopTime = 0;
                            }
                            else
                            {
                                InNode.RaycastEnable = true;
                            }
                        }
                        break;
                    case CardType.SecondMatchFrontElimination:
                    case CardType.SecondMatchBackElimination:
                        {
                            int matchIndex = GetMatchIndex(InNode.Info.Type);
                            if (matchIndex != -1)
                            {
                                propDict.Remove(matchIndex);
                                propDict.Remove(InNode.Index);
                                backStepCount = 0;
                                // Whichever of the two was clicked, ClearUpSecondMatchCards
                                // receives the front card's index first and the back card's
                                // second, and the front card gets its raycast back.
                                if (InNode.Info.Type == CardType.SecondMatchFrontElimination)
                                {
                                    InNode.RaycastEnable = true;
                                    ClearUpSecondMatchCards(InNode.Index, matchIndex);
                                }
                                else
                                {
                                    allNodes[matchIndex].RaycastEnable = true;
                                    ClearUpSecondMatchCards(matchIndex, InNode.Index);
                                }
                                ContinueFlopTime = 0;
                            }
                            else
                            {
                                InNode.RaycastEnable = true;
                            }
                        }
                        break;
                    case CardType.TimeCard:
                        // A TimeCard follows the Normal matching rules but hands the clearing to
                        // ClearAddTimeCard. That method scores the card, removes it from the upper
                        // set and pushes it onto the main pile, so ContinueTime read below already
                        // includes this match.
                        if (CardType.Normal == allCardInfos[mainCardIndex].Type && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card))
                        {
                            ContinueClick(InNode.Suit);
                            backStepCount = 0;
                            ClearAddTimeCard(InNode);
                            UpdateAddOrSubCardNum();
                            ShowCardAnimation(InNode.Index);

                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if (ContinueTime > data.Count)
                            {
                                data.Count = ContinueTime;
                                DynamicData.GetInstance().UpdateAchievementData(data, true);
                            }

                            AudioName tmpName = AudioName.Streaks1 + ContinueTime;
                            if (tmpName > AudioName.Streaks10)
                            {
                                tmpName = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(tmpName);
                            ContinueFlopTime = 0;
                        }
                        else if (CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {
                            // Playing a TimeCard on an AlmightyCard head clears backStepCount and
                            // still goes through ClearAddTimeCard.
                            backStepCount = 0;
                            ContinueClick(InNode.Suit);
                            ClearAddTimeCard(InNode);
                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            data.Count += 1;
                            DynamicData.GetInstance().UpdateAchievementData(data, true);
                            ContinueFlopTime = 0;
                        }
                        else
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                            InNode.PlayShakeAnim(delegate
                            {
                                InNode.RaycastEnable = true;
                            });
                        }
                        break;
                    case CardType.AddNumCard:
                    case CardType.SubNumCard:
                        // AddNumCard and SubNumCard use the same checks as a Normal card. The
                        // direction of the spin animation follows the clicked card's own type
                        // before it moves onto the main pile.
                        if (CardType.Normal == allCardInfos[mainCardIndex].Type && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card))
                        {
                            backStepCount = 0;
                            AddScore(true);
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            InNode.PlayAnim(InNode.Info.Type == CardType.AddNumCard ? AnimClip.CardUp_spin : AnimClip.CardDown_spin);
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            UpdateAddOrSubCardNum();
                            ShowCardAnimation(InNode.Index);

                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if (ContinueTime > data.Count)
                            {
                                data.Count = ContinueTime;
                                DynamicData.GetInstance().UpdateAchievementData(data, true);
                            }

                            ContinueFlopTime = 0;
                        }
                        else if (CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {
                            backStepCount = 0;
                            AddScore(true);
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            InNode.PlayAnim(InNode.Info.Type == CardType.AddNumCard ? AnimClip.CardUp_spin : AnimClip.CardDown_spin);
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            UpdateAddOrSubCardNum();
                            ShowCardAnimation(InNode.Index);
                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            data.Count += 1;
                            DynamicData.GetInstance().UpdateAchievementData(data, true);
                            ContinueFlopTime = 0;

                        }
                        else
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                            InNode.PlayShakeAnim(delegate
                            {
                                InNode.RaycastEnable = true;
                            });
                        }
                        break;
                    default:
                        break;
                }
                SetShadowActivity(false);
            }
            else if (InNode.Index == subCardInfosHead || InNode.Trans.parent == subParent)//点击副牌，副牌向主牌飞
            {
                // Drawing from the sub pile breaks the streak: ContinueTime and tmpGold go back to
                // 0, and ContinueFlopTime counts draws made in a row. ShowTooltip runs before
                // MoveSubToHeadEnumerator starts, so its shaking hints are measured against the
                // head the player is leaving behind.
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CardFlip);
                ContinueFlopTime++;
                ShowTooltip();
                UpdateAddOrSubCardNum();
                InterruptAddScoreContinueTime();
                // A draw can be undone, so backStepCount rises just as it does for a plain match.
                backStepCount++;
                InterruptContinueClick();
                StartCoroutine(MoveSubToHeadEnumerator());
                SetShadowActivity(false);
            }
            else
            {
                // Covered or non-playable cards do nothing beyond getting their raycast back.
                InNode.RaycastEnable = true;
                SetShadowActivity(false);
            }
        }
        catch (Exception ex)
        {
            // On any exception the shadow counters are zeroed and the shadow objects hidden
            // outright, rather than through SetShadowActivity, and the card is made clickable
            // again.
            Debug.LogError("E    Card handle catch exception    E    " + ex.Message);
            shadowCount = 0;
            shadowCanvasCount = 0;
            shadowGameObj.SetActive(false);
            shadowCanvas.enabled = false;
            InNode.RaycastEnable = true;
            return;
        }
    }

    /// <summary>
    /// Uncovers the cards lying under InNode. Each index in InNode.Info.SubNodes names a card whose
    /// UpperNodes list holds the cards on top of it. InNode is removed from each list, and a card
    /// whose list becomes empty is enabled for clicks. Example: a card with UpperNodes [4, 7] stays
    /// covered when card 4 leaves and is uncovered when card 7 leaves.
    /// </summary>
    void ResetTheRelationship(CardNode InNode)
    {
        CardInfo tmpInfo = InNode.Info;
        // A null or empty SubNodes list means nothing lies under the card, so nothing changes.
        if (null != tmpInfo.SubNodes)
        {
            int count = 0;
            if (0 < (count = tmpInfo.SubNodes.Count))
            {
                List<int> subNodes = tmpInfo.SubNodes;
                for (int i = 0; i < count; ++i)
                {
                    List<int> upperNodes = allCardInfos[subNodes[i]].UpperNodes;
                    upperNodes.Remove(InNode.Index);
                    if (0 == upperNodes.Count)
                    {
                        allNodes[subNodes[i]].RaycastEnable = true;
                        // With isNotUseShowAllCardProps set, the card is handed to
                        // TurnCardEnumerator. Otherwise it is added straight to the pool and the
                        // upper set, its appearance animation runs, match props are rechecked, and
                        // hint highlights are refreshed if the tooltip prop is in use.
                        if (isNotUseShowAllCardProps)
                        {
                            StartCoroutine(TurnCardEnumerator(subNodes[i], true));
                        }
                        else
                        {
                            AddCardToPool(allNodes[subNodes[i]].CardNum);
                            PlayAnim(subNodes[i]);
                            AddUpperCard(subNodes[i]);
                            CheckMatchProps(subNodes[i]);
                            if (isUseTooltipProps)
                            {
                                AddTooltipHighLight();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the effect a card plays when it becomes uncovered, chosen by its type. AlmightyCard,
    /// GetCard and LaserGun also clear backStepCount, so uncovering one of them ends the undo
    /// chain. GetCard and LaserGun act at once: GetCard adds cards through AddCardEnumerator, and
    /// LaserGun calls UseLaserGunProps(true).
    /// </summary>
    void PlayAnim(int InIndex)
    {
        switch (allCardInfos[InIndex].Type)
        {
            case CardType.Normal:
                // Gift animations play only for Normal gift cards in levels for which
                // StaticData.ContainsChristmas returns true. The In animation is followed by Idle
                // when its track entry completes.
                if(allNodes[InIndex].IsGiftCard && StaticData.GetInstance().ContainsChristmas(currentLevelData.ID))
                {
                    allNodes[InIndex].PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.In).Complete += (Spine.TrackEntry Entry) => {
                        allNodes[InIndex]
                        .PlayGiftAnim(currentLevelData.ID,CardNode.GiftAnimName.Idle);
                    };
                }
                break;
            case CardType.SecondElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondAppear);
                break;
            case CardType.MatchFrontElimination:
                allNodes[InIndex].PlayAnim(AnimClip.MatchMaleIdle, true);
                break;
            case CardType.MatchBackElimination:
                allNodes[InIndex].PlayAnim(AnimClip.MatchFemaleIdle, true);
                break;
            case CardType.SecondMatchFrontElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondMatchFrontAppear);
                break;
            case CardType.SecondMatchBackElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondMatchBackIdle);
                break;
            case CardType.AddNumCard:
                allNodes[InIndex].PlayAnim(AnimClip.CardUp_in);
                break;
            case CardType.SubNumCard:
                allNodes[InIndex].PlayAnim(AnimClip.CardDown_in);
                break;
            case CardType.AlmightyCard:
                backStepCount = 0;
                allNodes[InIndex].PlayAnim(AnimClip.AlmightyAppear, true);
                break;
            case CardType.GetCard:
                backStepCount = 0;
                // The number of cards added comes from the Num field of the ItemSkill row with ID
                // 40000001.
                StartCoroutine(AddCardEnumerator(Framework.SQLite3.StaticData.Handle.SelectTByID<ItemSkill>(40000001).Num));
                break;
            case CardType.LaserGun:
                backStepCount = 0;
                UseLaserGunProps(true);
                break;            
        }
    }

    /// <summary>
    /// Awards gold for a removal. tmpGold grows by Round(CardRemoveInitial * continueTime ^
    /// CardRemovePara) and keeps its value between matches until InterruptAddScoreContinueTime
    /// zeroes it, so each award is the running total for the current streak. Example with initial 2
    /// and para 1: continueTime 1 awards 2, then continueTime 2 adds 4 and awards 6. The streak
    /// effect shows only once continueTime exceeds 2.
    /// </summary>
    void ShowCardAnimation(int index)
    {
        bool isSendGold = false;
        tmpGold += Mathf.RoundToInt(currentLevelData.CardRemoveInitial * Mathf.Pow(continueTime,currentLevelData.CardRemovePara));
        if(tmpGold >0)
        {
            removeCardGold += tmpGold;
            StartCoroutine(AddGoldIEnumerator(tmpGold,index));
            isSendGold = true;
        }
        if (continueTime > 2)
        {

            StartCoroutine(ShowContinueEffect(index,isSendGold));
        }
    }

    /// <summary>
    /// Clears a TimeCard. Pause(true) holds the game until the clock tween completes; at that point
    /// the added time is applied and Pause(false) resumes play. Meanwhile the card is scored and
    /// removed at once.
    /// </summary>
    private void ClearAddTimeCard(CardNode InNode, bool InIsUseLaserGun = false)
    {
        Pause(true);
        Transform timeCardTrans = InNode.Trans.Find("TimeCard");
        Transform clock = timeCardTrans.Find("Clock");
        // The Clock child is moved to upperParent before the TimeCard object is destroyed, since
        // destroying the parent would take the clock with it.
        clock.SetParent(upperParent);
        UnityEngine.Object.DestroyImmediate(timeCardTrans.gameObject);
        Transform tmpTrail = clock.Find("trail");
        if (null != tmpTrail)
        {
            tmpTrail.gameObject.SetActive(true);
        }
        // The clock flies to mainUI.ClockPos in 0.4 seconds. The time added comes from
        // AddTime.Instance.GetTime, and mainUI.AddTime returns the new leftTime.
        clock.DOMove(mainUI.ClockPos, 0.4f).SetEase(Ease.InFlash).OnComplete(delegate()
        {
            UnityEngine.Object.DestroyImmediate(clock.gameObject);
            int widgetAddTime = Card.Controller.AddTime.Instance.GetTime();
            leftTime = mainUI.AddTime(widgetAddTime, leftTime, levelTime);
            mainUI.DisplayAddTime(widgetAddTime);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Addtime);
            Pause(false);
        });
        AddScore(true);
        SubUpperCard(InNode.Index);
        // A laser-gun removal sends the card back to the pool and uncovers what lay under it,
        // instead of pushing it onto the main pile.
        if (InIsUseLaserGun)
        {
            BackGameObjectToPool(InNode.Index);
            ResetTheRelationship(InNode);
        }
        else
        {
            StackPush(InNode.Index);
            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
        }
    }

    /// <summary>
    /// Steps the value of every playable AddNumCard up by one and every SubNumCard down by one, or
    /// the reverse when InIsPositive is false, as GoBack uses it. The scan covers
    /// frontUpperCardDict when isNotUseShowAllCardProps is set and allUpperCardDict otherwise, and
    /// it skips cards for which CanBeEliminated is false.
    /// </summary>
    void UpdateAddOrSubCardNum(bool InIsPositive = true)
    {
        int inValue = InIsPositive == false ? -1 : 1;
        if (isNotUseShowAllCardProps)
        {
            foreach (System.Collections.Generic.KeyValuePair<int, int> pair in frontUpperCardDict)
            {
                if(allNodes[pair.Key].CanBeEliminated())
                {
                    var type = allCardInfos[pair.Key].Type;
                    switch (type)
                    {
                        case CardType.AddNumCard:
                            allNodes[pair.Key].ChangeCard(inValue);
                            allNodes[pair.Key].PlayAnim(AnimClip.CardUp_spin);
                            break;
                        case CardType.SubNumCard:
                            allNodes[pair.Key].ChangeCard(-inValue);
                            allNodes[pair.Key].PlayAnim(AnimClip.CardDown_spin);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        else
        {
            foreach (System.Collections.Generic.KeyValuePair<int, int> pair in allUpperCardDict)
            {
                if (allNodes[pair.Key].CanBeEliminated())
                {

                    var type = allCardInfos[pair.Key].Type;
                    switch (type)
                    {
                        case CardType.AddNumCard:
                            allNodes[pair.Key].ChangeCard(inValue);
                            allNodes[pair.Key].PlayAnim(AnimClip.CardUp_spin);
                            break;
                        case CardType.SubNumCard:
                            allNodes[pair.Key].ChangeCard(-inValue);
                            allNodes[pair.Key].PlayAnim(AnimClip.CardDown_spin);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives hints on a draw. It shakes every front upper card that matches the current main head,
    /// then both cards of each playable prop pair that match each other, and finally calls
    /// ShowStar7Tip while isBackupEmpty is false. Each prop pair is visited from both sides, so its
    /// cards are shaken on each visit.
    /// </summary>
    void ShowTooltip()
    {
        CardNode headNode = allNodes[mainCardStack.Peek()];

        foreach (System.Collections.Generic.KeyValuePair<int, int> pair in frontUpperCardDict)
        {
            if (allNodes[pair.Key].IsMatch(headNode))
            {
                allNodes[pair.Key].PlayShakeAnim();
            }
        }
        foreach (System.Collections.Generic.KeyValuePair<int, CardType> leftPair in propDict)
        {
            if (allNodes[leftPair.Key].CanBeEliminated())
            {
                foreach (System.Collections.Generic.KeyValuePair<int, CardType> rightPair in propDict)
                {
                    if (leftPair.Key != rightPair.Key && allNodes[rightPair.Key].CanBeEliminated() && allNodes[leftPair.Key].IsMatch(allNodes[rightPair.Key]))
                    {
                        allNodes[leftPair.Key].PlayShakeAnim();
                        allNodes[rightPair.Key].PlayShakeAnim();
                    }
                }
            }
        }
        if (!isBackupEmpty)
        {
            ShowStar7Tip();
        }
    }

    /// <summary>
    /// Refreshes the hint highlights and the tooltip item. Lit cards are the front upper cards that
    /// match the main head, plus prop cards whose type matches another playable prop card.
    /// toolTipActive stays true only while nothing is lit.
    /// </summary>
    void AddTooltipHighLight()
    {
        bool toolTipActive = true;
        if (0 < mainCardStack.Count)
        {
            CardNode mainHeadNode = allNodes[mainCardStack.Peek()];

            foreach (System.Collections.Generic.KeyValuePair<int, int> pair in frontUpperCardDict)
            {
                if (allNodes[pair.Key].IsMatch(mainHeadNode))
                {
                    toolTipActive = false;
                    allNodes[pair.Key].SetTooltipHighLightActive(true);
                }
                else
                {
                    allNodes[pair.Key].SetTooltipHighLightActive(false);
                }
            }
        }

        // Each prop card goes dark on its own turn and lights again with every partner found, so a
        // card that matches nothing cannot put out a pair lit before it.
        foreach (System.Collections.Generic.KeyValuePair<int, CardType> leftPair in propDict)
        {
            allNodes[leftPair.Key].SetTooltipHighLightActive(false);
            if (allNodes[leftPair.Key].CanBeEliminated())
            {
                foreach (System.Collections.Generic.KeyValuePair<int, CardType> rightPair in propDict)
                {
                    // Prop pairs are compared by card type through CardUtility.IsMatch, not by
                    // card value as ShowTooltip does.
                    if (leftPair.Key != rightPair.Key && allNodes[rightPair.Key].CanBeEliminated() && CardUtility.IsMatch(allCardInfos[leftPair.Key].Type, allCardInfos[rightPair.Key].Type))
                    {
                        toolTipActive = false;
                        allNodes[leftPair.Key].SetTooltipHighLightActive(true);
                        allNodes[rightPair.Key].SetTooltipHighLightActive(true);
                    }
                }
            }
        }
        if (toolTipActive)
        {
            // && binds tighter than ||, so this hides the tooltip when both upper dictionaries are
            // empty, or when usableCardNum is 0.
            toolTipActive = !(0 == allUpperCardDict.Count && 0 == frontUpperCardDict.Count || 0 == usableCardNum);
        }

        if (toolTipActive)
        {
            if (null == toolTipItem)
            {
                toolTipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                // The tooltip object is taken from CardPools once, placed under subParent at
                // subHeadPos, and reused. Later calls only move it to the last sibling so it draws
                // above the sub pile cards.
                GameObject tmpToolTipObj = UGUITools.AddChild(toolTipItem.GameObj, subParent, subHeadPos, Vector3.one, Quaternion.identity, int.MinValue);
                tmpToolTipObj.name = "ToolTip";
            }
            else
            {
                toolTipItem.Trans.SetAsLastSibling();
            }
        }
        else
        {
            if (null != toolTipItem)
            {
                // The item is returned to the pool and the reference cleared, so the next show
                // fetches a fresh pool item.
                MonoSingleton<CardPools>.Instance.BackGameObject(toolTipItem);
                toolTipItem = null;
            }
        }
    }
    /// <summary>
    /// Turns off the highlight on every front upper card and every prop card.
    /// </summary>
    void ClearTooltioHighLight()
    {
        foreach (System.Collections.Generic.KeyValuePair<int, int> pair in frontUpperCardDict)
        {
            allNodes[pair.Key].SetTooltipHighLightActive(false);
        }
        foreach (System.Collections.Generic.KeyValuePair<int, CardType> leftPair in propDict)
        {
            allNodes[leftPair.Key].SetTooltipHighLightActive(false);
        }
    }
    /// <summary>
    /// Buys extra cards for gold. The price grows by CostInterval with each purchase and is capped
    /// at CostThreshold. With ExtraCardCost 10, CostInterval 5 and CostThreshold 30, the purchase
    /// at addCardTimes 3 costs 25, and at addCardTimes 5 the 35 is capped to 30. The shown price is
    /// updated before the gold check.
    /// </summary>
    void OnClickAddCardBtn()
    {
        int tmpCost = currentLevelData.ExtraCardCost + addCardTimes * currentLevelData.CostInterval;
        tmpCost = tmpCost <= currentLevelData.CostThreshold ? tmpCost : currentLevelData.CostThreshold;
        moreCardCosText.text = tmpCost.ToString();

        if (Player.Instance.Gold >= tmpCost)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
            // A purchase clears backStepCount, so moves made before it cannot be undone.
            backStepCount = 0;
            Player.Instance.Gold -= tmpCost;
            GoldCoastCount += tmpCost;
            addCardTimes++;
            isAddCard = true;
            addedCardCount = 0;
            // dynamicAlgorithm is given the current upper card count and the number of cards to
            // add before AddCard starts.
            dynamicAlgorithm.SetAddCard(allUpperCardDict.Count, addCardCount);
            StartCoroutine(AddCard(addCardCount));
            PeltaLorLog.Instance.GpLogGoldSpend(tmpCost, "AddCard");
        }
        else
        {
            MainFrontController.Instance.PopNeedGold();
            return;
        }
    }

    /// <summary>
    /// Undoes one step for gold while backStepCount is above 0. The price is BackoutCost plus
    /// BackoutCostInterval for each earlier undo, capped at BackoutCostThreshold, in the same way
    /// as OnClickAddCardBtn.
    /// </summary>
    private void GoBack()
    {
        if (0 < backStepCount)
        {
            int tmpCost = currentLevelData.BackoutCost + backStepTimes * currentLevelData.BackoutCostInterval;
            tmpCost = tmpCost <= currentLevelData.BackoutCostThreshold ? tmpCost : currentLevelData.BackoutCostThreshold;
            if (Player.Instance.Gold >= tmpCost)
            {
                // Achievement entry 18 counts paid undos.
                AchievementData data = DynamicData.GetInstance().GetAchievementDataByIndex(18);
                data.Count += 1;
                DynamicData.GetInstance().UpdateAchievementData(data, true);
                Player.Instance.Gold -= tmpCost;
                GoldCoastCount += tmpCost;
                // Reverses the number-card step that every match or draw applied through
                // UpdateAddOrSubCardNum(true).
                UpdateAddOrSubCardNum(false);
                backStepCount--;
                backStepTimes++;
                // After the decrement, a backStepCount one below moveBackCardIndex moves the head
                // back to the sub pile and also calls MoveBackToHead. Otherwise the head index
                // decides: indices at or above splitUpperAndSubIndex go back to the sub pile with
                // one draw taken off ContinueFlopTime, and lower ones go back to the upper area
                // with their score and streak undone.
                if (moveBackCardIndex - 1 == backStepCount)
                {
                    if (ContinueFlopTime > 0)
                    {
                        ContinueFlopTime--;
                    }
                    StartCoroutine(MoveHeadToSubEnumerator());
                    MoveBackToHead();
                }
                else
                {
                    if (mainCardStack.Peek() >= splitUpperAndSubIndex)
                    {
                        if (ContinueFlopTime > 0)
                        {
                            ContinueFlopTime--;
                        }
                        StartCoroutine(MoveHeadToSubEnumerator());
                    }
                    else
                    {
                        // SubScore pops the ContinueTime that AddScore pushed for this card, so
                        // the score drops by exactly the points the match added.
                        SubScore();
                        RecontinueClick();
                        StartCoroutine(MoveHeadToUpperEnumerator());
                    }
                }
                PeltaLorLog.Instance.GpLogGoldSpend(tmpCost, "GoBack");
            }
            else
            {
                MainFrontController.Instance.PopNeedGold();
                return;
            }
        }
    }

    /// <summary>
    /// Shows a bomb while bombs remain and subCardInfosTail is not past subCardInfosHead. The bomb
    /// object is created once, 105 units above the tail card, and reused afterwards. Each showing
    /// uses up one bomb and starts a new BombTimerEnumerator, whose Coroutine is kept in
    /// bombCoroutine.
    /// </summary>
    void ShowBomb()
    {
        if (0 < leftBombCount && subCardInfosTail <= subCardInfosHead)
        {
            isBombUseful = true;
            if (null == bombGameObj)
            {
                bombGameObj = UGUITools.AddChild(bombObject, bombParent, allNodes[subCardInfosTail].Trans.localPosition + Vector3.up * 105, Vector3.one, Quaternion.identity, int.MinValue);
                bombTimerImg = bombGameObj.transform.Find("Timer").GetComponent<Image>();
            }
            else
            {
                bombGameObj.SetActive(true);
            }
            bombCoroutine = StartCoroutine(BombTimerEnumerator(bombTime, bombTimerImg));
            leftBombCount--;
        }
    }

    /// <summary>
    /// Stops and hides the current bomb and resets its timer fill to 1. With no bombs left the
    /// object is destroyed; otherwise the next bomb appears a second later. This also clears
    /// backStepCount.
    /// </summary>
    void RemoveCurrentBomb()
    {
        if (null != bombCoroutine)
        {
            StopCoroutine(bombCoroutine);
        }
        backStepCount = 0;
        isBombUseful = false;
        bombTimerImg.fillAmount = 1;
        bombGameObj.SetActive(false);
        if (0 == leftBombCount)
        {
            UnityEngine.Object.DestroyImmediate(bombGameObj);
        }
        else
        {
            // Invoke finds ShowBomb by its name string, so renaming that method stops further
            // bombs from appearing.
            Invoke("ShowBomb", 1f);
        }
    }

    /// <summary>
    /// Ends all bombs: it stops the timer, destroys the object if there is one and sets
    /// leftBombCount to 0. backStepCount is cleared only when a timer coroutine was set.
    /// </summary>
    void RemoveAllBomb()
    {
        if (null != bombCoroutine)
        {
            StopCoroutine(bombCoroutine);
            backStepCount = 0;
        }
        isBombUseful = false;
        if (null != bombGameObj)
        {
            UnityEngine.Object.DestroyImmediate(bombGameObj);
        }
        leftBombCount = 0;
    }

    /// <summary>
    /// Records the result of a finished level. The elapsed time is the absolute difference between
    /// now and the tick count stored in LocalDynamicData.TimeCost, in seconds rounded to two
    /// decimals. long.Parse throws if that string is not a number.
    /// </summary>
    void SaveHighScore(int leftCardNum)
    {
        var stageId = LocalDynamicData.GetInstance().CurrentLevel;

        var now = System.DateTime.Now;
        var nowTimeSpan = new System.TimeSpan(now.Ticks);
        var preTimeSpan = new System.TimeSpan(long.Parse(LocalDynamicData.GetInstance().TimeCost));

        var resultTimeSpan = nowTimeSpan.Subtract(preTimeSpan).Duration();
        var timeCost = (float)System.Math.Round(resultTimeSpan.TotalSeconds, 2);
        // The play-time log, with the star count for trueScore, is sent only when a login user ID
        // exists.
        if (Assets.PeltaLor.FireBaseManager.LoginManager.UserId != null)
        {
          Level LastPlayedLevelInfo = Framework.SQLite3.StaticData.GetInstance().GetLevelById(LocalDynamicData.GetInstance().CurrentLevel);
          int star = Framework.SQLite3.StaticData.GetInstance().GetLevelStar(LastPlayedLevelInfo,trueScore);
          Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGameTime(""+timeCost, LocalDynamicData.GetInstance().CurrentLevel,1 ,leftCardNum,0, trueScore, star);
        }

        //check and update highscore
        var highscore = Framework.SQLite3.DynamicData.GetInstance().GetHighScorceById(HighscoreEnum.stage_id, stageId);
        if (highscore != null)
        {
            // An existing record changes when the score is higher or the time shorter. A higher
            // score replaces only highscore and is reported through SdkController; time_cost is
            // written only when the score did not rise. Example: against a record of 500 in 80 s,
            // a run of 500 in 60 s sets the time to 60, while a run of 600 in 60 s sets the score
            // to 600 and keeps 80.
            if (highscore.highscore < trueScore || highscore.time_cost > timeCost)
            {
                if (highscore.highscore < trueScore)
                {
                    highscore.highscore = trueScore;
                    SdkController.Instance.ReportScore(stageId, trueScore);
                }
                else
                {
                    highscore.time_cost = timeCost;
                }

                Framework.SQLite3.DynamicData.GetInstance().UpdateHighScorce(highscore);
                Framework.SQLite3.DynamicData.GetInstance().calculateStars();
            }
        }
        else
        {
            // A first record takes GetHighScoreCount as its ID. Stars are then recalculated and
            // the score reported, as for an improved record.
            highscore = new Highscore(Framework.SQLite3.DynamicData.GetInstance().GetHighScoreCount(), stageId, trueScore, timeCost);

            Framework.SQLite3.DynamicData.GetInstance().InsertHighScore(highscore);
            Framework.SQLite3.DynamicData.GetInstance().calculateStars();
            SdkController.Instance.ReportScore(stageId, trueScore);
        }
    }

    /// <summary>
    /// Marks the timer Stoped, returns the time left that mainUI.StopTime reports, and hides the
    /// ice timer.
    /// </summary>
    private int StopTime()
    {
        int widgetReserverTime = 0;
        // Unused means the timer never started, so 0 is returned and nothing is
        // stopped.
        if (timerState != TimerState.Unused)
        {
            this.timerState = TimerState.Stoped;
            widgetReserverTime = this.mainUI.StopTime();
            this.mainUI.SetIceTimerActive(false);
        }
        return widgetReserverTime;
    }

    /// <summary>
    /// Adds points for a removal. With InIsInterval, the points are CardRemoveBasePoint plus
    /// ContinueTime times StreakPointInterval, the old ContinueTime is pushed for SubScore, and the
    /// streak grows by one: base 100 and interval 20 give 100, 120, 140 for three matches in a row.
    /// Without it only the base points are added and nothing is pushed, so only calls with true can
    /// be reversed by SubScore.
    /// </summary>
    void AddScore(bool InIsInterval)
    {
        if (InIsInterval)
        {
            continueTimeStack.Push(ContinueTime);
            trueScore += currentLevelData.CardRemoveBasePoint + ContinueTime * currentLevelData.StreakPointInterval;
            ContinueTime++;
        }
        else
        {
            trueScore += currentLevelData.CardRemoveBasePoint;
        }
        mainUI.ChangeScore(trueScore);
    }

    /// <summary>
    /// Reverses the last AddScore(true). It restores ContinueTime to the value that call pushed and
    /// subtracts the same points it added.
    /// </summary>
    void SubScore()
    {
        ContinueTime = continueTimeStack.Pop();
        trueScore -= (currentLevelData.CardRemoveBasePoint + ContinueTime * currentLevelData.StreakPointInterval);
        mainUI.ChangeScore(trueScore);
    }

    /// <summary>
    /// Ends the current streak, resetting ContinueTime and the gold total that ShowCardAnimation
    /// builds on.
    /// </summary>
    void InterruptAddScoreContinueTime()
    {
        ContinueTime = 0;
        tmpGold = 0;
    }

    /// <summary>
    /// Returns false when the main pile head is already an AlmightyCard.
    /// </summary>
    public bool CanUseAlmightyCard()
    {
        return allCardInfos[mainCardStack.Peek()].Type != CardType.AlmightyCard;
    }
}
