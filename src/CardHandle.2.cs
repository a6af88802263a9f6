using UnityEngine;
using UnityEngine.UI;
using System;
using NGUI;
using System.Collections.Generic;
using System.Collections;
using definition = Assets.Scripts.define;
using Framework;
using DG.Tweening;
using Assets.PeltaLor.utils;
using Assets.Scripts.UIController;
using Framework.SQLite3;
using Assets.PeltaLor.FirebaseManager;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using Assets.Scripts.SDKController;
public partial class CardHandle : MonoBehaviour
{
    public void OnClickCard(CardNode InNode)
    {
        try
        {
            SetShadowActivity(true);

            // Input on the tapped card is switched off at once, so a second tap cannot be handled
            // while the first is still running. Every path that rejects the tap switches it back
            // on.
            InNode.RaycastEnable = false;

            // Only a face-up front card that passes its own elimination check goes through the
            // match rules. Any other tap is treated as a tap on the sub pile, or ignored.
            if (InNode.CanBeEliminated() && frontUpperCardDict.ContainsKey(InNode.Index))
            {
                // Peek throws when the main stack is empty, so this branch assumes at least one
                // card is already on the main pile.
                int mainCardIndex = mainCardStack.Peek();

                switch (InNode.Info.Type)
                {
                    case CardType.Normal:
                        if (CardType.Normal == allCardInfos[mainCardIndex].Type && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card))
                        {
                            if (CardType.Normal == InNode.Info.Type)
                            {
                                backStepCount++;
                            }
                            else
                            {
                                backStepCount = 0;
                            }
                            if (InNode.IsGiftCard)
                            {
                                InNode.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Out);
                                backStepCount = 0;
                            }

                            AddScore(true);
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            UpdateAddOrSubCardNum(true);
                            ShowCardAnimation(InNode.Index);

                            // The streak achievement holds the best streak reached. It is written
                            // only when the current streak beats the stored count.
                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if(ContinueTime > data.Count)
                            {
                                data.Count = ContinueTime;
                                DynamicData.GetInstance().UpdateAchievementData(data, true);
                            }
                            // AddScore has already raised ContinueTime, so the first match in a
                            // streak plays Streaks1 + 1. Any streak that would pass Streaks10 is
                            // clamped to Streaks10.
                            AudioName tmpName = (AudioName)((int)AudioName.Streaks1 + (int)ContinueTime);
                            if ((int)tmpName > (int)AudioName.Streaks10)
                            {
                                tmpName = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(tmpName);
                            ContinueFlopTime = 0;
                        }
                        else if(CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {

                            if (InNode.IsGiftCard)
                            {
                                InNode.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Out);
                            }

                            AddScore(true);
                            backStepCount = 0;
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            UpdateAddOrSubCardNum(true);
                            // The wildcard achievement counts one for every card matched against
                            // an almighty top card.
                            var data = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            data.Count += 1;
                            DynamicData.GetInstance().UpdateAchievementData(data, true);
                            ShowCardAnimation(InNode.Index);

                            AudioName tmpName = (AudioName)((int)AudioName.Streaks1 + (int)ContinueTime);
                            if ((int)tmpName > (int)AudioName.Streaks10)
                            {
                                tmpName = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(tmpName);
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
                    case CardType.SecondElimination:
                        // A second-elimination card matches a normal or time card of the same
                        // value, or any almighty card. Either way the tapped card gets its input
                        // back below.
                        if (((CardType.Normal == allCardInfos[mainCardIndex].Type || CardType.TimeCard == allCardInfos[mainCardIndex].Type) && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card)) || CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {
                            {
                                backStepCount = 0;
                                StartCoroutine(ClearSecondEliminationCardEnumerator(InNode));
                                ContinueFlopTime = 0;
                            }
                        }
                        InNode.RaycastEnable = true;
                        break;
                    case CardType.MatchFrontElimination:
                    case CardType.MatchBackElimination:
                        {
                            // GetMatchIndex returns -1 when no partner card of the paired type is
                            // available. In that case the tap is only undone.
                            int matchIndex = GetMatchIndex(allCardInfos[InNode.Index].Type);
                            if (matchIndex != -1)
                            {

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
                                // The front card of the pair always goes first to
                                // ClearUpSecondMatchCards, whichever of the two was tapped.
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
                        // A time card matches only a normal top card or an almighty card. It goes
                        // through ClearAddTimeCard, so its score and move are handled there.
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

                            AudioName tmpName = (AudioName)((int)AudioName.Streaks1 + (int)ContinueTime);
                            if ((int)tmpName > (int)AudioName.Streaks10)
                            {
                                tmpName = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(tmpName);
                            ContinueFlopTime = 0;
                        }
                        else if (CardType.AlmightyCard == allCardInfos[mainCardIndex].Type)
                        {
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
                        if (CardType.Normal == allCardInfos[mainCardIndex].Type && CardUtility.IsMatch(InNode.Card, allNodes[mainCardIndex].Card))
                        {
                            backStepCount = 0;
                            AddScore(true);
                            ContinueClick(InNode.Suit);
                            SubUpperCard(InNode.Index);
                            StackPush(InNode.Index);
                            // The card spins up or down to match its type before it flies to the
                            // main pile.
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
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CardFlip);
                ContinueFlopTime++;
                ShowTooltip();
                UpdateAddOrSubCardNum();
                InterruptAddScoreContinueTime();
                backStepCount++;
                InterruptContinueClick();
                StartCoroutine(MoveSubToHeadEnumerator());
                SetShadowActivity(false);
            }
            else
            {
                InNode.RaycastEnable = true;
                SetShadowActivity(false);
            }
        }
        catch (Exception ex)
        {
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
    /// Removes this card from the cover list of every card it was lying on. A card left with no
    /// covers becomes tappable and is either turned over or activated at once.
    /// </summary>
    void ResetTheRelationship(CardNode InNode)
    {
        CardInfo tmpInfo = InNode.Info;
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
                        // When that prop is off, uncovered cards flip with an animation first.
                        // Otherwise they are revealed straight away.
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
    /// The input block stays on for the whole 0.8 s of flip timing, 0.2 + 0.3 + 0.3.
    /// </summary>
    IEnumerator TurnCardEnumerator(int InIndex, bool InIsTurnBackcard)
    {
        CardNode tmpNode = allNodes[InIndex];
        tmpNode.BlockRayCast(true);
        if (InIsTurnBackcard)
        {
            tmpNode.TurnBack(true);
        }
        yield return new WaitForSeconds(0.2f);
        if (isNotUseShowAllCardProps)
        {
            UpdateAddOrSubCardNum();
        }
        yield return new WaitForSeconds(0.3f);
        if (InIsTurnBackcard)
        {
            tmpNode.TurnBack(false);
        }
        yield return new WaitForSeconds(0.3f);
        tmpNode.BlockRayCast(false);
        // A flipped card joins the playable upper set only if it is still topmost and its index
        // lies below splitUpperAndSubIndex, which is the table side.
        if (Topmost.TOPMOST == GetTopStateById(InIndex) && InIndex < splitUpperAndSubIndex)
        {
            AddCardToPool(tmpNode.CardNum);
            PlayAnim(InIndex);
            AddUpperCard(InIndex);
            CheckMatchProps(InIndex);
            if (isUseTooltipProps)
            {
                AddTooltipHighLight();
            }
        }
    }

    void PlayAnim(int InIndex)
    {
        switch (allCardInfos[InIndex].Type)
        {
            case CardType.Normal:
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
            // Revealing an almighty, get-card or laser-gun card clears the undo steps, so the move
            // cannot be taken back.
            case CardType.AlmightyCard:
                backStepCount = 0;
                allNodes[InIndex].PlayAnim(AnimClip.AlmightyAppear, true);
                break;
            case CardType.GetCard:
                backStepCount = 0;
                StartCoroutine(AddCardEnumerator(Framework.SQLite3.StaticData.Handle.SelectTByID<ItemSkill>(40000001).Num));
                break;
            case CardType.LaserGun:
                backStepCount = 0;
                UseLaserGunProps(true);
                break;            
        }
    }

    void ShowCardAnimation(int index)
    {
        bool isSendGold = false;
        // The gold per removal is round(CardRemoveInitial × continueTime^CardRemovePara), and it
        // adds to tmpGold until the streak is broken. For example, with 2 × 4^1.5 the removal
        // gives 16.
        tmpGold += Mathf.RoundToInt(currentLevelData.CardRemoveInitial * Mathf.Pow(continueTime,currentLevelData.CardRemovePara));
        if(tmpGold >0)
        {
            removeCardGold += tmpGold;
            StartCoroutine(AddGoldIEnumerator(tmpGold,index));
            isSendGold = true;
        }
        // The streak effect shows only from the third card in a streak onward.
        if (continueTime > 2)
        {

            StartCoroutine(ShowContinueEffect(index,isSendGold));
        }
    }

    IEnumerator AddGoldIEnumerator(int tmpGold,int InIndex,bool isWild = false)
    {
        yield return new WaitForSeconds(0.2f);
        if (isWild)
        {
            AchievementData data = DynamicData.GetInstance().GetAchievementDataByIndex(14);
            data.Count += tmpGold;
            DynamicData.GetInstance().UpdateAchievementData(data, true);
        }
        else
        {
            Vector3 tmpV3 = CardHelper.Instance.GetNodeWorldPos(InIndex);
            OverlayEffectManager.Instance.PlayCoinEatEff(tmpGold, tmpV3);
        }
    }

    IEnumerator MoveSubToHeadEnumerator()
    {
        // The index is taken before BackSubCard moves the head on. The card moved is the old head.
        int index = subCardInfosHead;
        subCardInfosHead = BackSubCard();
        trueScore += 10;
        yield return new WaitForSeconds(0.2f);
        CardNode tmpNode = allNodes[index];
        mainUI.ChangeScore(trueScore);
        MoveSub(index);
    }

    IEnumerator MoveUpperToMainHeadEnumerator(CardNode InNode)
    {
        // If the card can no longer be eliminated by the time this runs, the shadow overlay is
        // reset and the card's input is restored, and no move takes place.
        if (InNode.CanBeEliminated())
        {
            if (InNode.IsWild)
            {
                // Wild cards wait 0.6 s instead of 0.2 s before they fly.
                yield return new WaitForSeconds(0.6f);
            }
            else
            {
                yield return new WaitForSeconds(0.2f);
            }

            if (InNode.IsWild)
            {
                StartCoroutine(AddGoldIEnumerator(tmpGold, InNode.Index, true));
            }
            InNode.Trans.SetParent(upperParent, true);
            InNode.Trans.localPosition = new Vector3(InNode.Trans.localPosition.x, InNode.Trans.localPosition.y, 0);
            InNode.SetLayerUpper();
            cardMoveMgr.MoveAlongBezier(InNode.Trans, mainHeadPos, BezierControPoint.MOVE, definition.Constants.CARD_MOVE_LEVEL1_TIME);
            // The card goes onto the main stack and into the upper index list before its covered
            // cards are released. ResetTheRelationship then sees the new top.
            mainCardStack.Push(InNode.Index);
            upperCardIndexList.Add(InNode.Index);
            InNode.RaycastEnable = true;
            AddChildToCenterNode(InNode.Index, MoveSubToCenter);
            ResetTheRelationship(InNode);
            UpdateAddOrSubCardNum();
        }
        else
        {
            shadowCount = 0;
            shadowCanvasCount = 0;
            shadowGameObj.SetActive(false);
            shadowCanvas.enabled = false;
            InNode.RaycastEnable = true;
        }
    }

    IEnumerator ClearSecondEliminationCardEnumerator(CardNode InNode)
    {
        InNode.PlayAnim(AnimClip.SecondMoveODisappear);
        CardNode tmpBackNode = AllNodes[mainCardStack.Peek()];
        AddScore(true);

        if (InNode.IsWild)
        {
            StartCoroutine(AddGoldIEnumerator(tmpGold, InNode.Index, true));
        }
        InNode.Trans.SetParent(upperParent, true);
        SubUpperCard(InNode.Index);
        BackGameObjectToPool(InNode.Index);
        ResetTheRelationship(InNode);
        UpdateAddOrSubCardNum();
        yield return new WaitForSeconds(.3f);
        UpdateAddOrSubCardNum();
        MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.SecondEliminationMove).Trans.position = InNode.Trans.position;
        yield return new WaitForSeconds(0.3f);
        trueScore += 20;
        mainUI.ChangeScore(trueScore);
        // A second-elimination clear pays gold as if the streak were 2, that is
        // round(CardRemoveInitial × 2^CardRemovePara).
        tmpGold += Mathf.RoundToInt(currentLevelData.CardRemoveInitial * Mathf.Pow(2, currentLevelData.CardRemovePara));
    }

    private void ClearAddTimeCard(CardNode InNode, bool InIsUseLaserGun = false)
    {
        // The game stays paused while the clock flies to the timer. It is unpaused only in the
        // tween's OnComplete.
        Pause(true);
        Transform timeCardTrans = InNode.Trans.Find("TimeCard");
        Transform clock = timeCardTrans.Find("Clock");
        clock.SetParent(upperParent);
        UnityEngine.Object.DestroyImmediate(timeCardTrans.gameObject);
        Transform tmpTrail = clock.Find("trail");
        if (null != tmpTrail)
        {
            tmpTrail.gameObject.SetActive(true);
        }
        clock.DOMove(mainUI.ClockPos, 0.4f).SetEase(Ease.InFlash).OnComplete(delegate()
        {
            UnityEngine.Object.DestroyImmediate(clock.gameObject);
            // The bonus seconds are added to leftTime, with levelTime passed along as the limit
            // handed to mainUI.AddTime.
            int widgetAddTime = Card.Controller.AddTime.Instance.GetTime();
            leftTime = mainUI.AddTime(widgetAddTime, leftTime, levelTime);
            mainUI.DisplayAddTime(widgetAddTime);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Addtime);
            Pause(false);
        });
        AddScore(true);
        SubUpperCard(InNode.Index);
        // A laser-gun clear sends the card back to the pool. A normal clear moves it onto the main
        // pile.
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

    void UpdateAddOrSubCardNum(bool InIsPositive = true)
    {
        // Undo passes false, so +N cards step down and −N cards step up. This reverses the step
        // made on the forward move.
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

    IEnumerator ShowContinueEffect(int InIndex,bool InAddCoin = false)
    {
        yield return new WaitForSeconds(0.2f);
        BaseEffect tmpEff = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.ContinueEff, delegate(GameObject InGameObj)
        {
            Vector3 tmpPos = CardHelper.Instance.TableTransform.position;
            Vector3 tmpLocalPos = CardHelper.Instance.TableTransform.localPosition;
            InGameObj.transform.localPosition = new Vector3(tmpLocalPos.x, tmpLocalPos.y, -5f);
            NGUITools.AddChild(cardContinueEffect.Trans.gameObject, InGameObj);
        });
        tmpEff.SetSpineNum((int)ContinueTime + 1);
        tmpEff.Trans.parent = allNodes[InIndex].Trans;
        yield return new WaitForSeconds(0.5f);

        if (InAddCoin)
        {
            RemoveCardEffect effect = MonoSingleton<CardPools>.Instance.GetPoolItemByResName(Constants.REMOVE_CARD_GOLD) as RemoveCardEffect;
            effect.SetText("+" + tmpGold);
            allNodes[InIndex].AddChildToCenter(effect.Trans);
        }
    }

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
        // Every pair of props is checked in both orders, so a matching pair shakes twice.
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
        // The star-7 tip shows only while the backup is not empty.
        if (!isBackupEmpty)
        {
            ShowStar7Tip();
        }
    }

    void AddTooltipHighLight()
    {
        // The hint stays active only if no front card matches the top card and no prop pair
        // matches. It is also dropped when both upper sets are empty or usableCardNum is 0.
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

        foreach (System.Collections.Generic.KeyValuePair<int, CardType> leftPair in propDict)
        {
            if (allNodes[leftPair.Key].CanBeEliminated())
            {
                foreach (System.Collections.Generic.KeyValuePair<int, CardType> rightPair in propDict)
                {
                    if (leftPair.Key != rightPair.Key && allNodes[rightPair.Key].CanBeEliminated() && CardUtility.IsMatch(allCardInfos[leftPair.Key].Type, allCardInfos[rightPair.Key].Type))
                    {
                        toolTipActive = false;
                        allNodes[leftPair.Key].SetTooltipHighLightActive(true);
                        allNodes[rightPair.Key].SetTooltipHighLightActive(true);
                    }
                    else
                    {
                        allNodes[rightPair.Key].SetTooltipHighLightActive(false);
                    }
                }
            }
        }
        if (toolTipActive)
        {
            toolTipActive = !(0 == allUpperCardDict.Count && 0 == frontUpperCardDict.Count || 0 == usableCardNum);
        }

        if (toolTipActive)
        {
            if (null == toolTipItem)
            {
                toolTipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                // The hint item is created once and kept. Later calls only bring it to the front.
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
                MonoSingleton<CardPools>.Instance.BackGameObject(toolTipItem);
                toolTipItem = null;
            }
        }
    }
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
    void OnClickAddCardBtn()
    {
        // The cost is ExtraCardCost + addCardTimes × CostInterval, capped at CostThreshold. For
        // example, 100 + 2 × 50 = 200 is capped to 150 when the threshold is 150.
        int tmpCost = currentLevelData.ExtraCardCost + addCardTimes * currentLevelData.CostInterval;
        tmpCost = tmpCost <= currentLevelData.CostThreshold ? tmpCost : currentLevelData.CostThreshold;
        moreCardCosText.text = tmpCost.ToString();

        if (Player.Instance.Gold >= tmpCost)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
            backStepCount = 0;
            Player.Instance.Gold -= tmpCost;
            GoldCoastCount += tmpCost;
            addCardTimes++;
            isAddCard = true;
            addedCardCount = 0;
            // Gold is taken and addCardTimes is raised before the cards are dealt. The next
            // purchase is priced one interval higher.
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

    IEnumerator AddCard(int InAddCount)
    {
        // Random.Range(1, 3) with ints gives 1 or 2, added to addedCardCount. When the total
        // passes InAddCount, it is clamped and isAddCard is cleared to mark the last batch.
        int currentAddCount = UnityEngine.Random.Range(1, 3) + addedCardCount;

        if (currentAddCount > InAddCount)
        {
            currentAddCount = InAddCount;
            isAddCard = false;
        }
        addedCardCount += currentAddCount;
        bool isUseAlmightyCard = dynamicAlgorithm.IsUseAlmightyCard(addedCardCount);
        List<int> tmpList = new List<int>();

        for (int i = 0; i < currentAddCount; ++i)
        {
            bool isSpecialCard = dynamicAlgorithm.IsUseAddOrSubHalfCard();
            tmpList.Add(dynamicAlgorithm.GetRandomValue(isUseAlmightyCard, isSpecialCard,isAddCard));
        }
        // The values are sorted ascending and dealt from the end, so the largest value is dealt
        // first.
        tmpList.Sort();

        for (int i = tmpList.Count - 1; i >= 0; --i)
        {
            int tmpInt = tmpList[i];
            // Each added card's key ORs the TOPMOST flag with the running addIndex, so every added
            // card in a level gets a different key.
            int index = Topmost.TOPMOST | addIndex;
            if (isAddCard)
            {
                // Cards dealt while isAddCard is set are collected in bottomDict and each adds one
                // undo step. Otherwise the undo steps are cleared.
                bottomDict.Add(index, 0);
                backStepCount += 1;
            }
            else
            {
                backStepCount = 0;
            }
            GetEffect(CardType.Get, tmpInt, index);
            addIndex += 1;
            yield return new WaitForSeconds(.02f);
        }
        yield return new WaitForSeconds(0.02f);
        if (isAddCard)
        {
            foreach (KeyValuePair<int, int> pair in bottomDict)
            {
                cardMoveMgr.MoveMulti(allNodes[pair.Key].Trans, mainHeadPos, null, definition.Constants.CARD_ADD_BACKUP_TIME);
                AddBackUpCard(pair.Key);
                yield return new WaitForSeconds(0.2f);
                // A card is pushed onto the main stack only after its 0.2 s move has started.
                StackPush(pair.Key);
            }
            foreach (var item in allNodes.Values)
            {
                if (bottomDict.ContainsKey(item.Index))
                {
                    item.OpenRaycast();
                    PlayAnim(item.Index);
                    CheckMatchProps(item.Index);
                }
            }

            UnityEngine.Object.DestroyImmediate(addCardBtn.Trans.gameObject);
            addCardBtn = null;
            bottomDict.Clear();
            if (isBackupEmpty)
            {
                ShowStar7Tip();
            }

            // Every card's layer is set again from its current parent after the new cards are
            // placed.
            foreach (var card in allNodes.Values)
            {
                if (card.Trans.parent == upperParent)
                {
                    card.SetLayerUpper();
                }
                else
                {
                    card.SetLayerLower();
                }
            }
        }
        else
        {
            UnityEngine.Object.DestroyImmediate(addCardBtn.Trans.gameObject);
            addCardBtn = null;
            int index = -1;
            int count = 0;
            foreach (var item in propDict)
            {
                if(item.Value == CardType.AlmigntyAdd)
                {
                    count++;
                    index = item.Key;
                }
            }
            // A single remaining AlmigntyAdd prop is cleared. With none, or more than one, nothing
            // is cleared.
            if(1 == count)
            {
                CardHelper.Instance.ClearCardByListIndex(new List<int>() { index});
            }
        }

        animIsPlaying = false;
    }

    private void GoBack()
    {
        if (0 < backStepCount)
        {
            AchievementData data = DynamicData.GetInstance().GetAchievementDataByIndex(18);
            data.Count += 1;
            DynamicData.GetInstance().UpdateAchievementData(data, true);
            // The undo cost is BackoutCost + backStepTimes × BackoutCostInterval, capped at
            // BackoutCostThreshold. For example, 20 + 3 × 10 = 50.
            int tmpCost = currentLevelData.BackoutCost + backStepTimes * currentLevelData.BackoutCostInterval;
            tmpCost = tmpCost <= currentLevelData.BackoutCostThreshold ? tmpCost : currentLevelData.BackoutCostThreshold;
            if (Player.Instance.Gold >= tmpCost)
            {
                Player.Instance.Gold -= tmpCost;
                GoldCoastCount += tmpCost;
                UpdateAddOrSubCardNum(false);
                backStepCount--;
                backStepTimes++;
                // When the remaining steps reach moveBackCardIndex − 1, the head goes back to the
                // sub pile and the backup card returns to the head.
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
                    // Indices at or above splitUpperAndSubIndex came from the sub pile and go back
                    // there. Table cards return to the table and lose their score.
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

    IEnumerator MoveHeadToSubEnumerator()
    {
        int index = mainCardStack.Pop();
        upperCardIndexList.Remove(index);
        
        CardNode tmpNode2 = allNodes[index];
        yield return new WaitForSeconds(0.2f);
        if (tmpNode2.Trans.name.Contains("TimeCard"))
        {
            Transform tmpTimeCardTrans = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.TimeCard).Trans;
            Transform tmpTrail = tmpTimeCardTrans.Find("Clock").Find("trail");
            // A returned time card is parked 160 units left of the sub head at half scale.
            Vector3 timeCardPos = subHeadPos + new Vector3(-160,0,0);
            if (null != tmpTrail)
            {
                tmpTrail.gameObject.SetActive(false);
            }
            tmpTimeCardTrans.SetParent(subParent);
            cardMoveMgr.MoveMulti(tmpTimeCardTrans, timeCardPos).SetDelay(0.2f).OnComplete(delegate
            {
                mainUI.SetIceTimerActive(false);
            });
            tmpTimeCardTrans.localScale = new Vector3(0.5f, 0.5f, 1);
            TimeCardBack(index, true);
        }
        #region Ice Cards back Logic
        if (tmpNode2.ShowAllCardProp == ShowAllCardProps.ShowIceCards)
        {
            IceCardBack(index);
            ClearIceEffect();
        }
        #endregion   
        mainUI.ChangeScore(trueScore);
        cardMoveMgr.MoveMulti(tmpNode2.Trans, subHeadPos, delegate(object obj)
        {
            StackPush(index, MoveBackToSub);
        }, definition.Constants.CARD_MOVE_TIME);
        UpdateAddOrSubCardNum(false);
    }

    IEnumerator MoveHeadToUpperEnumerator()
    {
        CardNode tmpNode = allNodes[mainCardStack.Pop()];
        SubUpperCard(tmpNode.Index);
        
        #region Card back logic
        if (tmpNode.Trans.name.Contains("TimeCard"))
        {
            Transform tmpTimeCardTrans = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.TimeCard).Trans;
            Transform tmpTrail = tmpTimeCardTrans.Find("Clock").Find("trail");
            if (null != tmpTrail)
            {
                tmpTrail.gameObject.SetActive(false);
            }
            tmpTimeCardTrans.SetParent(subParent);
            cardMoveMgr.MoveMulti(tmpTimeCardTrans, subHeadPos + new Vector3(-160, 0, 0), delegate
            {
                mainUI.SetIceTimerActive(false);
            },0,new Vector3(0.5f, 0.5f, 1));
            TimeCardBack(tmpNode.Index, true);
            BackGameObjectToPool(tmpNode.Index);
        }
        #endregion
        #region Ice Cards back Logic
        if (tmpNode.ShowAllCardProp == ShowAllCardProps.ShowIceCards)
        {
            IceCardBack(tmpNode.Index);
            BackGameObjectToPool(tmpNode.Index);
            ClearIceEffect();
        }
        #endregion
        frontUpperCardDict.Add(tmpNode.Index, tmpNode.Index);
        mainCardIndex = mainCardStack.Peek();
        ClearMainUpCardProps();
        comboCount--;
        ResetPropDict();
        upperCardIndexList.Add(tmpNode.Index);
        cardMoveMgr.MoveMulti(tmpNode.Trans, allCardInfos[tmpNode.Index].Pos, delegate (object obj)
        {
            tmpNode.Trans.SetParent(upperParent, true);
            tmpNode.CheckCardMatchProps();
        }, definition.Constants.CARD_MOVE_TIME);
        yield break;
    }

    IEnumerator BombTimerEnumerator(int InTime, Image InImg)
    {
        mainUI.PlayContinueEff();
        while (InTime > 0)
        {
            yield return new WaitForSeconds(1.0f);
            InTime--;
            // The timer fill is the remaining time over bombTime. For example, 3 / 5 = 0.6.
            InImg.fillAmount = (float)InTime / (float)bombTime;
            if (4 == InTime || 3 == InTime || 2 == InTime)
            {
                // The sprite index is 4 − InTime, so remaining times 4, 3 and 2 use timerImg[0],
                // [1] and [2].
                InImg.sprite = AtlasHelper.Instance.GetAtlasSprite(CardHelper.BOMB_UI.atlasName, CardHelper.BOMB_UI.timerImg[4 - InTime]);
            }
            if (0 == InTime)
            {
                StartCoroutine(IgniteTheBombEnumerator());
                break;
            }
        }
    }

    void ShowBomb()
    {
        // A bomb appears only while bombs remain and the sub tail has not passed the head.
        if (0 < leftBombCount && subCardInfosTail <= subCardInfosHead)
        {
            isBombUseful = true;
            if (null == bombGameObj)
            {
                // The bomb is placed 105 units above the tail card. It is created once and reused
                // after that.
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
            // The next bomb is shown 1 s later through Invoke by method name, so renaming ShowBomb
            // breaks this.
            Invoke("ShowBomb", 1f);
        }
    }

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

    IEnumerator IgniteTheBombEnumerator()
    {
        Vector3 vec = allNodes[subCardInfosTail].Trans.position - allNodes[tableIndex].Trans.position;
        float lenght = vec.magnitude;
        ParticleSystem effect = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Bomb).GetComponent<ParticleSystem>();
        ParticleSystem effShell = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.BombExplodeShell).GetComponent<ParticleSystem>();
            
        ParticleSystem.TrailModule trailRenderer = effShell.trails;
        trailRenderer.enabled = false;
        Animator anim = null;
        yield return new WaitForSeconds(1.0f);
        int index = subCardInfosTail;
        CardNode node = allNodes[index];
        // A bomb landing on a special or wild card fizzles. It ends all bombs, grants 3 undo steps
        // and resets bombTime to 5.
        if(CardType.Normal != node.Info.Type || node.IsWild)
        {
            leftBombCount = 0;
            backStepCount += 3;
            bombTime = 5;
            RemoveCurrentBomb();
        }
        else
        {
            anim = bombGameObj.GetComponent<Animator>();
            backStepCount = 0;
            effect.transform.localPosition = node.Trans.localPosition;
            // The beam is scaled along x to the distance between the tail and the table over 420
            // units.
            effect.transform.localScale = new Vector3(lenght / (4.2f * 100), 1, 1);
            effect.transform.eulerAngles = new Vector3(0, Vector3.Angle(Vector3.down, vec), 0);
            effect.Play(true);
            effShell.transform.position = node.Trans.position;
            effShell.transform.localEulerAngles = Vector3.up * 180;
            effShell.Play();
            node.TailToHead();
            anim.SetTrigger("Bomb");
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BombBoom1);
            node.TurnBack(false);
            // The shadow counters are kept from going below zero.
            shadowCount--;
            if (shadowCount < 0)
            {
                shadowCount = 0;
            }
            if (0 < shadowCanvasCount)
            {
                shadowCanvasCount--;
            }
            yield return new WaitForSeconds(0.25f);
            // Range(1, 5) gives 1 to 4, so each explosion sound plays half the time.
            if (UnityEngine.Random.Range(1, 5) % 2 == 0)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BombExplode4);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BombBoom3);
            }
            trailRenderer.enabled = true;
            yield return new WaitForSeconds(.15f);
            // The sub head moves on before the blasted tail card is returned and the tail index
            // drops by one.
            subCardInfosHead = BackSubCard();
            CardNode headNode = allNodes[subCardInfosHead];

            if (headNode.Trans.name.Contains("TimeCard"))
            {
                Transform tmpTimeCardTrans = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.TimeCard).Trans;
                Transform tmpTrail = tmpTimeCardTrans.Find("Clock").Find("trail");
                if (null != tmpTrail)
                {
                    tmpTrail.gameObject.SetActive(false);
                }
                Vector3 timeCardPos = subHeadPos + new Vector3(-160, 0, 0);
                tmpTimeCardTrans.SetParent(subParent);
                cardMoveMgr.MoveMulti(tmpTimeCardTrans, timeCardPos).SetDelay(0.2f).OnComplete(delegate
                {
                    mainUI.SetIceTimerActive(false);
                });
                tmpTimeCardTrans.localScale = new Vector3(0.5f, 0.5f, 1);
                TimeCardBack(subCardInfosHead, true);
            }
            #region Ice Cards back Logic
            if (headNode.ShowAllCardProp == ShowAllCardProps.ShowIceCards)
            {
                IceCardBack(subCardInfosHead);
                ClearIceEffect();
            }
            #endregion   
            yield return new WaitForSeconds(0.25f);
            node.BackGameObject();
            MoveSubToHeadEffect(index);
            UpdateAddOrSubCardNum();
            subCardInfosTail -= 1;
            RemoveCurrentBomb();
            effect.Stop();
        }
    }

    public IEnumerator GameOverEnumerator(bool InIsSucceed, definition.Constants.QuitWind quitType = definition.Constants.QuitWind.Normal)
    {
        isGameOver = true;
        isMatch = match.IsMatch();
        yield return new WaitForSeconds(.3f);
        int leftCardNum = 0;
        if (InIsSucceed)
        {
            if (CardHandle.TimerState.Timing == timerState)
            {
                timerState = CardHandle.TimerState.Stoped;
            }
            mainUI.StopTime();
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Success);

            int star = UpdateBoxStateAndGetStarCountById();

            // On guide step 2, a win always gives at least one star.
            if (Player.Instance.Setting.CurrentGuideId == 2 && 0 == star)
            {
                star = 1;
            }
            ServerPlayerModel.GetInstance().PushLsatPlayedLevelId(currentLevelData.ID, star);
            ServerPlayerModel.GetInstance().SaveAllData();
            ServerPlayerModel.GetInstance().SaveToServer();
            trueScore += currentLevelData.CardRemoveBasePoint;
            GameObject tmpSuccessWinObj = null;

            // A starCount of 0 to 3 picks the win panel with the same child index. Any other value
            // logs and ends the coroutine before the state reset below.
            switch (starCount)
            {
                case 0:
                    tmpSuccessWinObj = uiMenu.GetChild(0).gameObject;
                    break;
                case 1:
                    tmpSuccessWinObj = uiMenu.GetChild(1).gameObject;
                    break;
                case 2:
                    tmpSuccessWinObj = uiMenu.GetChild(2).gameObject;
                    break;
                case 3:
                    tmpSuccessWinObj = uiMenu.GetChild(3).gameObject;
                    break;
                default:
                    CustomDebug.Instance.LogError("star count error!!!");
                    yield break;
            }

            bool useFreeDouble = false;
            if (baseProp.ContainsKey((int)currentLevelData.ID))
            {
                foreach (var item in baseProp.Values)
                {
                    if (item.Contains((int)BasePropType.Double))
                    {
                        useFreeDouble = true;
                        break;
                    }
                }
            }

            tmpSuccessWinObj.SetActive(true);
            winNum.TrueScoreCount = trueScore;
            yield return new WaitForSeconds(.5f);
            bool tmpFreeDoubleReward = useFreeDouble || Player.Instance.Setting.CurrentGuideId.Equals(1);

            leftCardNum = allUpperCardDict.Count + frontUpperCardDict.Count;
            SaveHighScore(leftCardNum);

            int mailShowCoinCount = 0;
            FinanceData financeData = DynamicData.GetInstance().GetFinanceDataByIndex(8);
            if(financeData.Count >= 0)
            {
                int mailCoinCount = Utility.GetRandomForInterval(currentLevelData.CoinNumIntervalMin, currentLevelData.CoinNumIntervalMax);
                FinanceData tmpFinanceData = DynamicData.GetInstance().GetFinanceDataByIndex(7);
                FinanceData tmpAddData = DynamicData.GetInstance().GetFinanceDataByIndex(0);
                FinanceData tmpWinData = DynamicData.GetInstance().GetFinanceDataByIndex(4);
                FinanceData tmpRemoveData = DynamicData.GetInstance().GetFinanceDataByIndex(1);
                int originCoinCount = tmpAddData.Count + tmpWinData.Count - tmpRemoveData.Count - GoldCoastCount - removeCardGold;
                // A non-negative balance becomes 1. A negative one becomes its absolute value,
                // used as the lower bound of the random draw.
                if(originCoinCount >= 0)
                {
                    originCoinCount = 1;
                }
                else
                {
                    originCoinCount = -originCoinCount;
                }
                mailShowCoinCount = Utility.GetRandomForInterval(originCoinCount, currentLevelData.CoinNumIntervalMax);
            }
            mailShowCoinCount = 100;
            mainUI.DisplayWin(tmpFreeDoubleReward, mailShowCoinCount);

            yield return new WaitForSeconds(.2f);

        }
        else
        {
            if(CardHandle.Topmost.NORMAL == GetTopStateById(CardHandle.tableIndex))
            {
                if (quitType == definition.Constants.QuitWind.QuitWindParame3)
                {
                    AchievementData data = DynamicData.GetInstance().GetAchievementDataByIndex(25);
                    data.Count += 1;
                    DynamicData.GetInstance().UpdateAchievementData(data, true);
                    // On this quit type, the cards still under the table card count as the cards
                    // left.
                    leftCardNum = allCardInfos[CardHandle.tableIndex].LowerNodes.Count;
                    SaveHighScore(leftCardNum);

                    uiMenu.GetChild(4).gameObject.transform.transform.localPosition = mainUI.GetWarmScriptPos(leftCardNum);
                    uiMenu.GetChild(4).gameObject.SetActive(true);
                }
                else
                {
                    yield return 0;
                    yield return StartCoroutine(PlayTimeOver(leftCardNum));
                }
            }

            isVictory = false;
            World.GetInstance().EnableAudition(false);
            uiMenu.GetChild(5).gameObject.SetActive(true);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Fail);
            AdsManager.Instance.ShowInter(ISFirebaseManager.ConfigValues.Placement_fail_screen, true, CustomAudienceModel.GetInstance().IsInAudience() ? ISFirebaseManager.ConfigValues.ad_cooldown_start : ISFirebaseManager.ConfigValues.ad_cooldown_default, "");
        }
        // All per-level state is reset here so the next level starts clean. The bomb coroutine and
        // the hint item are released as well.
        count = 0;
        isMatch = false;
        World.GetInstance().EnableAudition(false);
        count = 0;
        starCount = 0;
        isVictory = false;
        addIndex = 0;
        backUpCard = 0;
        backStepCount = 0;
        trueScore = 0;
        beTransitionedCardnum = 0;
        mainCardIndex = -1;
        isInvincible = false;
        noResponseCount = 0;
        tmpGold = 0;
        backStepTimes = 0;
        addCardTimes = 0;
        addUpCardTimes = 0;
        bombTimes = 0;
        shuffleCardTimes = 0;
        mainCardStack.Clear();
        totleSubNum = 0;
        subCardInfosHead = -1;
        hintEffect = null;
        directionArrowEffect = null;
        bottomDict.Clear();
        cardIndexListWithWeight.Clear();
        shadowGameObj.SetActive(false);
        shadowCanvas.enabled = false;
        shadowCount = 0;
        shadowCanvasCount = 0;
        upperCardIndexList.Clear();
        frontUpperCardDict.Clear();
        bombTimerImg.fillAmount = 1;
        tmpIceToFrozenTimeCardList.Clear();
        match.Clear();
        cardPicArr = null;
        subCardInfosTail = -1;
        isRefreshed = false;
        isBombUseful = false;
        isUndo = false;
        isUseUndo = false;
        isUseMath = false;
        isUseMulGold = false;
        isUseLaserGun = false;
        isAddCard = false;
        accrualCardNum = 0;
        isCountTime = false;
        if (null != bombCoroutine)
        {
            StopCoroutine(bombCoroutine);
        }
        uiCardLayer.enabled = false;
        isCanGiftParticlePlay = false;
        Clear();
        if (null != toolTipItem)
        {
            MonoSingleton<CardPools>.Instance.BackGameObject(toolTipItem);
            toolTipItem = null;
        }
    }

    IEnumerator PlayTimeOver(int leftCardNum)
    {
        uiMenu.GetChild(3).GetComponent<TweenScale>().PlayReverse();
        yield return new WaitForSeconds(.5f);
        leftCardNum = allUpperCardDict.Count + frontUpperCardDict.Count;
        SaveHighScore(leftCardNum);
    }

    void SaveHighScore(int leftCardNum)
    {
        var stageId = LocalDynamicData.GetInstance().CurrentLevel;

        var now = System.DateTime.Now;
        var nowTimeSpan = new System.TimeSpan(now.Ticks);
        // TimeCost is stored as a tick count in text, and long.Parse throws if it is not numeric.
        // Duration makes the span positive whatever the order.
        var preTimeSpan = new System.TimeSpan(long.Parse(LocalDynamicData.GetInstance().TimeCost));

        var resultTimeSpan = nowTimeSpan.Subtract(preTimeSpan).Duration();
        // The time is kept in seconds, rounded to 2 decimals. For example, 83.456 s becomes 83.46.
        var timeCost = (float)System.Math.Round(resultTimeSpan.TotalSeconds, 2);
        if (Assets.PeltaLor.FireBaseManager.LoginManager.UserId != null)
        {
          Framework.SQLite3.Level LastPlayedLevelInfo = Framework.SQLite3.StaticData.GetInstance().GetLevelById((int)LocalDynamicData.GetInstance().CurrentLevel);
          int star = Framework.SQLite3.StaticData.GetInstance().GetLevelStar(LastPlayedLevelInfo,trueScore);
          Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGameTime(""+timeCost, LocalDynamicData.GetInstance().CurrentLevel,1 ,leftCardNum,0, trueScore, star);
        }

        //check and update highscore
        var highscore = Framework.SQLite3.DynamicData.GetInstance().GetHighScorceById(HighscoreEnum.stage_id, stageId);
        if (highscore != null)
        {
            // A higher score replaces only the score, even when the time is also faster. The time
            // is updated only when the score did not improve.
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
            // A new record's id is the current number of records.
            highscore = new Highscore(Framework.SQLite3.DynamicData.GetInstance().GetHighScoreCount(), stageId, trueScore, timeCost);

            Framework.SQLite3.DynamicData.GetInstance().InsertHighScore(highscore);
            Framework.SQLite3.DynamicData.GetInstance().calculateStars();
            SdkController.Instance.ReportScore(stageId, trueScore);
        }
    }

    private int StopTime()
    {
        int widgetReserverTime = 0;
        // The default TimerState means the timer never started, so 0 is returned and nothing is
        // stopped.
        if (default(CardHandle.TimerState) != timerState)
        {
            this.timerState = CardHandle.TimerState.Stoped;
            widgetReserverTime = this.mainUI.StopTime();
            this.mainUI.SetIceTimerActive(false);
        }
        return widgetReserverTime;
    }

    void AddScore(bool InIsInterval)
    {
        if (InIsInterval)
        {
            // ContinueTime is pushed before it rises, so SubScore can pop it and subtract the same
            // amount. For example, base 10 + 2 × 5 = 20.
            continueTimeStack.Push(ContinueTime);
            trueScore += currentLevelData.CardRemoveBasePoint + (int)ContinueTime * currentLevelData.StreakPointInterval;
            ContinueTime++;
        }
        else
        {
            trueScore += currentLevelData.CardRemoveBasePoint;
        }
        mainUI.ChangeScore(trueScore);
    }

    void SubScore()
    {
        // Every call needs a matching AddScore(true) push. Pop on an empty stack throws.
        ContinueTime = continueTimeStack.Pop();
        trueScore -= (currentLevelData.CardRemoveBasePoint + (int)ContinueTime * currentLevelData.StreakPointInterval);
        mainUI.ChangeScore(trueScore);
    }

    void InterruptAddScoreContinueTime()
    {
        ContinueTime = 0;
        tmpGold = 0;
    }

    IEnumerator CalculateCardScoreWhenSuccessEnumerator()
    {
        yield return new WaitForEndOfFrame();
        // Cards are walked from the last index down to mainCardIndex. Only cards whose node type
        // differs from a normal info type earn bonus points.
        for (int i = allCardInfos.Count - 1; i >= mainCardIndex; --i)
        {
            if (CardType.Normal == allCardInfos[i].Type && allNodes.ContainsKey(i) && CardType.Normal != allNodes[i].Info.Type)
            {
                switch (allNodes[i].Info.Type)
                {
                    case CardType.SecondElimination:
                        trueScore += 20;
                        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.RemoveCardWithTimeBonus);
                        yield return new WaitForSeconds(.4f);
                        break;
                    case CardType.MatchFrontElimination:
                    case CardType.MatchBackElimination:
                    case CardType.SecondMatchFrontElimination:
                    case CardType.SecondMatchBackElimination:
                        trueScore += 20;
                        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.RemoveCardWithTimeBonus);
                        yield return new WaitForSeconds(.4f);
                        break;
                    case CardType.AddNumCard:
                    case CardType.SubNumCard:
                        // Add and sub cards score 30 only while they are on the table side.
                        if (i < splitUpperAndSubIndex)
                        {
                            trueScore += 30;
                            StartCoroutine(ShowCalculateScorevEnumerator(true, 30));
                            yield return new WaitForSeconds(.4f);
                        }
                        break;
                }
            }
        }
        mainUI.ChangeScore(trueScore);
    }

    IEnumerator CalculateTimeScoreWhenSuccessEnumerator()
    {
        yield return new WaitForEndOfFrame();
        // The loop runs for i = 0, 2, 4 and 6, so leftTime × 100 is added four times.
        for (int i = 0; i < 7; i += 2)
        {
            trueScore += (int)leftTime * 100;
            yield return StartCoroutine(ShowCalculateScorevEnumerator(false, (int)leftTime * 100, MainFrontController.Instance.CalculateScore.DoubleCalculateRemainTime));
        }
        if ((int)leftTime * 100 > maxLeftTime)
        {
            Framework.SQLite3.StaticData tmp = Framework.SQLite3.StaticData.Handle;
            maxLeftTime = (int)leftTime * 100;
        }
    }

    public bool CanUseAlmightyCard()
    {
        // False when the top card of the main pile is already almighty. Peek needs a card on the
        // stack.
        return allCardInfos[mainCardStack.Peek()].Type != CardType.AlmightyCard;
    }
}
