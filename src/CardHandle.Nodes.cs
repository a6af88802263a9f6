/*
 * Helpers for a card table, mostly working on the shared allNodes and poolItems arrays, which hold
 * each slot's CardNode and pooled object at the same index, and on cardPool, the set of card
 * numbers the dynamic algorithm may deal from. Turning a card swaps the slot's pooled object for
 * one of the other face and, when a hidden card has no number yet, draws one through
 * dynamicAlgorithm using GetCardPool. The level-7 region adds a backup slot: clicking it either
 * parks the top card of mainCardStack there or pushes the parked card back, each move tweened and
 * guarded by disabling the slot's raycast and pairing SetShadowActivity calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Card.UI;
using Assets.Scripts.define;
using Framework.SQLite3;
using Assets.Scripts.Data;
using Assets.Scripts.UIController;
using Framework.Define;
using Spine;
using Spine.Unity;
using DG.Tweening;
using Framework.Tools;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class CardHandle : MonoBehaviour
{
    /// <summary>
    /// 设置阴影遮罩，用于屏蔽非必要的点击
    /// </summary>
    /// <param name="InEnable"></param>
    private void SetShadowCanvasEnable(bool InEnable)
    {
        // shadowCanvasCount counts requests, so every enable needs a matching disable; e.g. two
        // enables and one disable leave the count at 1 and the canvas on.
        if (InEnable)
        {
            ++shadowCanvasCount;
        }
        else
        {
            --shadowCanvasCount;
        }

        // The canvas is switched only when the wanted state differs from the current one.
        bool isEnable = 0 != shadowCanvasCount;
        if (isEnable != shadowCanvas.enabled)
        {
            shadowCanvas.enabled = isEnable;
        }
    }

    private void SetEndGameAndMoreCardBtnActivity(bool InActivity)
    {
        if (InActivity)
        {
            // Cost grows by CostInterval per earlier extra draw and is capped at CostThreshold;
            // e.g. ExtraCardCost 100, CostInterval 50, addCardTimes 2 gives 200, which a threshold
            // of 150 cuts to 150.
            int tmpCost = currentLevelData.ExtraCardCost + addCardTimes * currentLevelData.CostInterval;
            tmpCost = tmpCost <= currentLevelData.CostThreshold ? tmpCost : currentLevelData.CostThreshold;
            moreCardCosText.text = tmpCost.ToString();
        }
        moreCardGameObj.SetActive(InActivity);
        endGameObj.SetActive(InActivity);
    }

    /// <summary>
    /// 翻牌（被普通牌覆盖的牌有可能需要重新生成）
    /// </summary>
    /// <param name="InIndex"></param>
    private CardNode TurnNode(int InIndex, bool InIsTurnBack, bool InIsNotUseTurnAllCard = true)
    {
        // IsShow is flipped first so the new object is made with the face the card is turning to.
        var item = allNodes[InIndex];
        item.Info.IsShow = !item.Info.IsShow;

        // The replacement copies the old object's parent, local transform and sibling index, so it
        // takes the same place on screen and in draw order.
        var poolItem = CreateCardGameObject(item.Trans.parent, item.Info.IsShow ? CardType.ElementCard : CardType.FrontBack, item.Trans.localPosition, item.Trans.localScale, item.Trans.localRotation, item.Trans.GetSiblingIndex());
        var aNode = poolItem.Node;
        if (InIsTurnBack)
        {
            int card = item.CardNum;
            switch (item.Info.Type)
            {
                case CardType.ElementCard:
                case CardType.SecondElimination:
                case CardType.TimeCard:
                case CardType.AddNumCard:
                case CardType.SubNumCard:
                    {
                        // int.MinValue marks a card with no number yet; only then is a number
                        // drawn, so an already dealt card keeps its number.
                        if (int.MinValue == card)
                        {
                            // For a card in the Sub place, the main stack's top number is taken
                            // out of the pool first, which keeps the algorithm from dealing a
                            // match to it.
                            if (CardPlace.Sub == item.Place && mainCardStack.Count > 0)
                            {
                                var topNum = allNodes[mainCardStack.Peek()].CardNum;
                                RemoveCardFromPool(topNum);
                            }

                            // isAddCard stays true only while addedCardCount is below
                            // addCardCount; e.g. with addCardCount 2, draws with addedCardCount 0
                            // and 1 stay forced and the next one clears the flag.
                            if (isAddCard)
                            {
                                isAddCard = addedCardCount < addCardCount;
                                ++addedCardCount;
                            }

                            card = dynamicAlgorithm.GetCard(isAddCard || (InIsNotUseTurnAllCard && dynamicTrigger.GetTrigger()), GetCardPool(), isAddCard);
                            AddCardToPool(card);
                        }
                    }
                    break;
            }
            // Types not listed in the switch skip the draw and keep their stored CardNum.
            aNode.Init(item.Index, card, item.Info, item.Place, this, item.NextIndex);
        }
        else
        {
            int card = item.CardNum;
            // Turning face up removes the card's number from the pool, since only face-down
            // numbers are kept there.
            RemoveCardFromPool(card);
            aNode.Init(item.Index, item.CardNum, item.Info, item.Place, this, item.NextIndex);
        }

        // The raycast state and gift marker move onto the new node, so the swap is invisible to
        // gameplay.
        aNode.RaycastEnable = item.RaycastEnable;
        if (item.IsGiftCard)
        {
            aNode.AddGift();
        }

        // 删除当前节点
        BackGameObjectToPool(InIndex);
        // 覆盖节点
        poolItems[InIndex] = poolItem;
        allNodes[InIndex] = aNode;
        return aNode;
    }

    /// <summary>
    /// 交换两个牌节点的牌
    /// </summary>
    /// <param name="InNode1"></param>
    /// <param name="InNode2"></param>
    private void SwapNode(CardNode InNode1, CardNode InNode2)
    {
        int card1 = InNode1.CardNum;
        // Node 1's values are saved first because the first SwapCardNum overwrites them.
        int card = InNode1.Card;
        var suit1 = InNode1.Suit;
        InNode1.SwapCardNum(InNode2.CardNum, InNode2.Card, InNode2.Suit);
        InNode2.SwapCardNum(card1, card, suit1);
    }

    /// <summary>
    /// 改变卡池里的牌
    /// </summary>
    /// <param name="InOldCard"></param>
    /// <param name="InNewCard"></param>
    public void ChangeCard(int InOldCard, int InNewCard)
    {
        cardPool.ChangeKey(InOldCard, InNewCard);
    }

    /// <summary>
    /// 调整节点的父亲与位置、旋转
    /// </summary>
    /// <param name="InParent"></param>
    /// <param name="InTrans"></param>
    /// <param name="InInfo"></param>
    /// <param name="IsTop"></param>
    private void MoveNode(Transform InParent, Transform InTrans, CardInfo InInfo, bool IsTop)
    {
        if (InTrans.parent != InParent)
        {
            InTrans.SetParent(InParent);
        }
        InTrans.localPosition = InInfo.LocalPosition;
        InTrans.localRotation = InInfo.LocalRotation;
        InTrans.localScale = InInfo.LocalScale;
        if (IsTop)
        {
            // IsTop puts the card first among its siblings; otherwise it goes last.
            InTrans.SetAsFirstSibling();
        }
        else
        {
            InTrans.SetAsLastSibling();
        }
    }

    /// <summary>
    /// 创建牌
    /// </summary>
    /// <param name="InParent"></param>
    /// <param name="InType"></param>
    /// <param name="InPos"></param>
    /// <param name="InScale"></param>
    /// <param name="InRotation"></param>
    /// <param name="InSiblingIndex"></param>
    private CardPoolItem CreateCardGameObject(Transform InParent, CardType InType, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InSiblingIndex = -1)
    {
        var item = MonoSingleton<CardPools>.Instance.GetPoolItem(InType);
        UGUITools.AddChild(item.GameObj, InParent, InPos, InScale, InRotation, InSiblingIndex);
        // The CardNode component is added only the first time a pooled object is used; reused
        // objects keep theirs.
        if (null == item.Node)
        {
            item.Node = item.GameObj.AddComponent<CardNode>();
        }
        return item;
    }

    /// <summary>
    /// 将牌归还对象池
    /// </summary>
    /// <param name="InIndex"></param>
    private void BackGameObjectToPool(int InIndex, Action<CardPoolItem> InAction = null)
    {
        // Must run before the slot is overwritten, because it reads the node and pool item still
        // stored at InIndex.
        allNodes[InIndex].BackSelf();
        MonoSingleton<CardPools>.Instance.BackGameObject(poolItems[InIndex], InAction);
    }


    /// <summary>
    /// 计算卡牌发牌轨迹
    /// </summary>
    /// <param name="InEndPos"></param>
    /// <returns></returns>
    private Vector3[] CalcutePos(Vector3 InEndPos)
    {
        Vector3[] paths = new Vector3[4];
        Vector3 lineStartPos = InEndPos;
        // Both branches give 1080 - y, mirroring the end height about 540; e.g. end (200, 100)
        // gives a start at (-1100, 980), end y -200 gives 1280.
        lineStartPos.y += (InEndPos.y > 0 ? 2 * (540 - InEndPos.y) : 1080 - 2 * InEndPos.y);
        lineStartPos.x = -1100;
        // With the start at 1080 - y and the end at y, this midpoint at 540 lies exactly halfway
        // between them in height.
        Vector3 curveMidPos = new Vector3(-1100, 540, 0);
        Vector3 lineEndPos = InEndPos;
        lineEndPos.x = -1100;
        paths[0] = lineStartPos;
        paths[1] = curveMidPos;
        paths[2] = lineEndPos;
        paths[3] = InEndPos;
        return paths;
    }

    /// <summary>
    /// 添加牌到池子
    /// </summary>
    /// <param name="InCard"></param>
    private void AddCardToPool(int InCard)
    {
        // int.MinValue is never stored, and a number already present is not added twice.
        if (int.MinValue != InCard && !cardPool.ContainsKey(InCard))
        {
            cardPool.Add(InCard);
        }
    }

    private void RemoveCardFromPool(int InCard)
    {
        if (int.MinValue != InCard && cardPool.ContainsKey(InCard))
        {
            cardPool.Remove(InCard);
        }
    }

    /// <summary>
    /// 获取新牌池
    /// </summary>
    /// <returns></returns>
    private AlgorithmArray GetCardPool()
    {
        // An empty pool is rebuilt from the front cards that can be eliminated, plus the main
        // stack's top card, skipping any without a number.
        if (0 == cardPool.Count)
        {
            foreach (var item in frontUpperCardDict)
            {
                var node = allNodes[item.Key];
                if (node.CanBeEliminated() && int.MinValue != node.CardNum)
                {
                    cardPool.Add(node.CardNum);
                }
            }

            if (0 < mainCardStack.Count && int.MinValue != allNodes[mainCardStack.Peek()].CardNum)
            {
                cardPool.Add(allNodes[mainCardStack.Peek()].CardNum);
            }
        }
        // While cards are being added, the backup slot's number is removed on every call, not only
        // after a rebuild.
        if (isAddCard && null != backupNode && backupNode.CardNum != int.MinValue)
        {
            cardPool.Remove(backupNode.CardNum);
        }
        // Returns the shared cardPool itself, so later AddCardToPool and RemoveCardFromPool calls
        // change what the caller holds.
        return cardPool;
    }

    /******************************************** 第7关新增功能 ********************************************/
    #region 第7关新增内容
    /// <summary>
    /// 加牌位
    /// </summary>
    private CardNode backupNode
    {
        get
        {
            return _backNode;
        }
        set
        {
            _backNode = value;
            // Every assignment, including clearing to null, is written to the Unity error log.
            Debug.LogError("<---------------------------->" + _backNode);
        }
    }

    /// <summary>
    /// 初始化第七关新增的内容
    /// </summary>
    private void InitStart7()
    {
        // 新牌位的初始化
        if (1 == currentLevelData.NewCardSpace)
        {
            // backGraphic, backAnim, upAnim and backupTrans are set only in this branch, and the
            // backup-slot methods below all use them.
            backupTrans = trans.Find("Card/CardsRoot(Clone)/Backup");
            var uiTrans = backupTrans.Find("UI/Target");
            backGraphic = uiTrans.GetComponent<Graphic>();
            EventTrigger trigger = uiTrans.GetComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(OnClickBackupBtn);
            trigger.triggers.Add(entry);

            backAnim = backupTrans.Find("UI/BackAnim").GetComponent<SkeletonAnimation>();
            upAnim = backupTrans.Find("UI/UpAnim").GetComponent<SkeletonAnimation>();
            backupTrans.gameObject.SetActive(true);
            PlayBackAnim(BackClip.RabbitAppear);
            // The back button sits further right when the backup slot is shown, at x 460 instead
            // of 320.
            backBtn.transform.localPosition = new Vector3(460, -22, 0);
        }
        else
        {
            backBtn.transform.localPosition = new Vector3(320, -22, 0);
        }
    }

    /// <summary>
    /// 当点击加牌位的时候触发，主要是为了交换新牌位的牌和主牌堆的牌，并重置撤销相关的内容
    /// </summary>
    /// <param name="InEventData"></param>
    private void OnClickBackupBtn(BaseEventData InEventData)
    {
        SetShadowActivity(true);
        // Turning off the slot's raycast blocks further clicks until a move finishes; each branch
        // below, or the move's completion, turns it back on.
        backGraphic.raycastTarget = false;
        // An empty slot takes the head card only while usableCardNum is above zero; an occupied
        // slot always returns its card.
        if (isBackupEmpty && usableCardNum > 0)
        {
            MoveHeadToBack();
        }
        else if (null != backupNode)
        {
            MoveBackToHead();
        }
        else
        {
            backGraphic.raycastTarget = true;
        }
        SetShadowActivity(false);
    }

    /// <summary>
    /// 将主牌堆的头牌移动到新牌位上
    /// </summary>
    private void MoveHeadToBack()
    {
        SetShadowActivity(true);

        // With an empty main stack nothing moves and the click guard is released right away.
        if (mainCardStack.Count > 0)
        {
            // The slot is marked full only when there is a card to park in it.
            isBackupEmpty = false;
            float animTime = 0.4f;
            PlayBackAnim(BackClip.RabbitGet);
            // backStepCount is copied into moveBackCardIndex when the tween ends, recording at
            // which step the card was parked.
            ++backStepCount;

            // 记录一下新牌位牌
            backupNode = allNodes[mainCardStack.Pop()];
            backupNode.Trans.SetParent(backupTrans);
            backupNode.Trans.DOScale(new Vector3(0.82f, 0.92f, 1), animTime);
            // Everything that depends on the card having arrived runs in OnComplete, after the 0.4
            // second move.
            backupNode.Trans.DOLocalMove(new Vector3(292, -410, 0), animTime).OnComplete(() =>
            {
                moveBackCardIndex = backStepCount;

                // 中断秒加分和计数器
                InterruptAddScoreContinueTime();
                InterruptContinueClick();
                StartCoroutine(MoveSubToHeadEnumerator());
                // 在没有收到关闭道具之前，重新计算提示的UI
                if (isUseTooltipProps)
                {
                    AddTooltipHighLight();
                }

                UpdateAddOrSubCardNum(true);
                backGraphic.raycastTarget = true;
                SetShadowActivity(false);
            });
        }
        else
        {
            backGraphic.raycastTarget = true;
            SetShadowActivity(false);
        }
    }

    /// <summary>
    /// 将新牌位的牌移动到主牌堆上
    /// </summary>
    private void MoveBackToHead()
    {
        SetShadowActivity(true);

        float animTime = 0.633f;
        // Returning the card resets the backup step tracking; -1 means no card is parked.
        backStepCount = 0;
        moveBackCardIndex = -1;
        // 新牌位的牌需要可撤销和更新主牌堆

        StackPush(backupNode.Index);
        backupNode.Trans.SetParent(mainParent);
        PlayBackAnim(BackClip.RabbitLose);
        // The card's tween starts 0.3 seconds after the rabbit clip; backupNode is cleared only
        // when the move ends, so the lambdas still reach it.
        TimeUtility.Timer(this, 0.3f, () =>
        {
            backupNode.Trans.DOScale(Vector3.one, animTime);
            backupNode.Trans.DOLocalMove(new Vector3(90, -410, 0), animTime + 0.1f).OnComplete(() =>
            {
                isBackupEmpty = true;
                backupNode = null;
                backGraphic.raycastTarget = true;
                SetShadowActivity(false);
            });
            // 在没有收到关闭道具之前，重新计算提示的UI
            if (isUseTooltipProps)
            {
                // The tooltip highlight is recomputed when the tween starts, not when it finishes.
                AddTooltipHighLight();
            }
        });
    }

    /// <summary>
    /// 当返回的时候调用，回头检测是否有匹配，有匹配的话，抖动新牌位的牌和检测到的主牌堆里的牌
    /// </summary>
    private void ShowStar7Tip()
    {
        if (null != backupNode)
        {
            bool isShowTip = false;
            // An almighty card matches everything, so every front card shakes; otherwise only
            // cards for which IsMatch is true do.
            if (CardType.AlmightyCard == backupNode.Info.Type)
            {
                foreach (var frontUpperItem in frontUpperCardDict)
                {
                    allNodes[frontUpperItem.Key].PlayShakeAnim(null);
                }
                isShowTip = true;
            }
            else
            {
                foreach (var frontUpperItem in frontUpperCardDict)
                {
                    if (allNodes[frontUpperItem.Key].IsMatch(backupNode))
                    {
                        isShowTip = true;
                        allNodes[frontUpperItem.Key].PlayShakeAnim(null);
                    }
                }
            }

            if (isShowTip)
            {
                // The backup card shakes only if at least one front card did, and its rotation is
                // reset once the shake ends.
                backupNode.PlayShakeAnim(() =>
                {
                    backupNode.Trans.localRotation = Quaternion.identity;
                });
            }
        }
    }

    /// <summary>
    /// 兔子的动画播放，分上基基础和下面
    /// </summary>
    /// <param name="InClip"></param>
    private void PlayBackAnim(BackClip InClip)
    {
        switch (InClip)
        {
            case BackClip.RabbitAppear:
                {
                    // Each clip drives two skeletons, a lower and an upper layer, on track 0
                    // without looping.
                    backAnim.state.SetAnimation(0, "rabbit_appear_down", false);
                    upAnim.state.SetAnimation(0, "rabbit_appear_up", false);
                    break;
                }
            case BackClip.RabbitGet:
                {
                    backAnim.state.SetAnimation(0, "rabbit_get_down", false);
                    upAnim.state.SetAnimation(0, "rabbit_get_up", false);
                    break;
                }
            case BackClip.RabbitLose:
                {
                    backAnim.state.SetAnimation(0, "rabbit_lose_down", false);
                    upAnim.state.SetAnimation(0, "rabbit_lose_up", false);
                    break;
                }
        }

        // The looping idle clips are queued after the one-shot clip on the same track, so the
        // rabbit idles once it ends; a clip not handled above leaves only this queue.
        backAnim.state.AddAnimation(0, "rabbit_idle_down", true, 0);
        upAnim.state.AddAnimation(0, "rabbit_idle_up", true, 0);
    }
    #endregion
}
