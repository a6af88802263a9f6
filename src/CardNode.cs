/*
 * Drives one card's on-screen object. Init stores its index, layout info, placement and handle,
 * then InitCardDetails and SetCardNum build the visible face or prop overlay from pooled prefabs,
 * splitting the card number into a rank and a suit that pick sprite paths under the handle's
 * object type. Click handling, matching and elimination checks read Info.UpperNodes and Info.Type,
 * while ChangeCard, SwapCardNum and SwapCard rebuild the face later. BackSelf returns the pooled
 * pieces before the node is reused, and the gift and tooltip overlays are managed alongside. Awake
 * must run before Init, because later calls go through the cached Trans and graphic.
 */
using DG.Tweening;
using Framework.Define;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardNode : MonoBehaviour, IPointerClickHandler
{
    /// <summary> Transform组件 </summary>
    public Transform Trans
    {
        get;
        private set;
    }

    /// <summary> RectTransform组件 </summary>
    public RectTransform RectTrans
    {
        get;
        private set;
    }

    /// <summary> GameObject </summary>
    public GameObject GameObj
    {
        get;
        private set;
    }

    /// <summary> 当前卡牌序号 </summary>
    public int Index
    {
        get;
        private set;
    }

    /// <summary> 这张卡牌的真正值 </summary>
    public int CardNum
    {
        get;
        private set;
    }

    /// <summary>
    /// 卡牌点数
    /// </summary>
    public int Card
    {
        get;
        private set;
    }

    /// <summary>
    /// 卡牌花色
    /// </summary>
    public CardSuit Suit
    {
        get;
        private set;
    }

    /// <summary>
    /// 卡牌信息
    /// </summary>
    public CardInfo Info
    {
        get;
        private set;
    }

    /// <summary>
    /// 放置区域
    /// </summary>
    public CardPlace Place
    {
        get;
        private set;
    }

    /// <summary>
    /// 操作句柄
    /// </summary>
    public CardHandle Handle
    {
        get;
        private set;
    }

    /// <summary> 是否响应UI射线检测 </summary>
    public bool RaycastEnable
    {
        // Reads and writes the Graphic cached in Awake, so the card needs a Graphic component for
        // this property to work.
        get
        {
            return graphic.raycastTarget;
        }

        set
        {
            graphic.raycastTarget = value;
        }
    }

    /// <summary> 要连接的下一个位置 </summary>
    public int NextIndex
    {
        get;
        set;
    }

    /// <summary>
    /// Prop overlay added by InitCardDetails. It is named after the card type so that Trans.Find
    /// can detect it and avoid attaching a second copy.
    /// </summary>
    private GameObject propChild;

    private int nextIndex;
    private int prevIndex;
    public int PrevIndex;

    /// <summary>
    /// Spine skeleton and renderer of the current overlay. PlayAnim leaves them alone while
    /// skeletonAnim is null.
    /// </summary>
    private SkeletonAnimation skeletonAnim;

    private MeshRenderer meshRenderer;

    /// <summary>
    /// Pooled highlight taken from CardPools. It can be stale if it has left the card, which
    /// SetTooltipHighLightActive checks for.
    /// </summary>
    private CardPoolItem tooltipItem;

    #region 子节点

    /// <summary>
    /// Root of the built face or prop detail. It is kept as the first sibling so that overlays
    /// added later draw over it, and it is returned to the pool before being replaced.
    /// </summary>
    private Transform child;
    private Transform content;//Content

    /// <summary>
    /// The rank, small rank (Card_Front_2 only) and suit holders sit inside Content, and each holds
    /// its pooled sprite as its first child.
    /// </summary>
    private Transform bigNumParent;//BigNum

    private Transform smallNumParent;//SmallNum

    private Transform suitParent;//Suit

    #endregion 子节点

    private Animator animator;

    private Graphic graphic;

    /// <summary>
    /// Start and end offsets for the rank-change slide in ChangeCard: the new content enters from
    /// one offset while the old content leaves toward the other.
    /// </summary>
    private static Vector3 upContentPos = new Vector3(0f, 205f, 0f);
    private static Vector3 downContentPos = new Vector3(0f, -205f, 0f);

    private void Awake()
    {
        // Component lookups are cached once here, so Init and every later call assume Awake has
        // already run.
        Trans = transform;
        RectTrans = GetComponent<RectTransform>();
        GameObj = gameObject;
        graphic = GetComponent<Graphic>();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="InIndex"></param>
    /// <param name="InCard"></param>
    /// <param name="InInfo"></param>
    /// <param name="InPlace"></param>
    /// <param name="InHandle"></param>
    public void Init(int InIndex, int InCard, CardInfo InInfo
        , CardPlace InPlace, CardHandle InHandle, int InNextIndex = -1)
    {
        // Clearing the gift flag here keeps a reused node from carrying it over; the gift object
        // itself is removed by BackSelf.
        Index = InIndex;
        Info = InInfo;
        Place = InPlace;
        Handle = InHandle;
        IsGiftCard = false;

        CardNum = InCard;
        // Sub-place cards take their order from the index passed in and remember the next link,
        // while cards in other places restore the saved SiblingIndex from the layout.
        if (Place == CardPlace.Sub)
        {
            Trans.SetSiblingIndex(InIndex);
            NextIndex = InNextIndex;
        }
        else
        {
            Trans.SetSiblingIndex(Info.SiblingIndex);
        }
        if (null != graphic)
        {
            // Only shown cards in the Return place accept raycasts; in any other place the click
            // handler cannot fire until RaycastEnable is set.
            graphic.raycastTarget = Place == CardPlace.Return && Info.IsShow;
        }
        // Visuals are built from Info, so the Info passed in must already hold its final IsShow
        // and Type.
        InitCardDetails(Info.IsShow, Info.Type, InCard, Handle.Type);
    }

    public void InitCardDetails(bool InIsShow, CardType InType, int InCardNum, ObjectType InObjType)
    {
        // Visuals are built only for shown cards. Normal cards get just the face. Second, time and
        // add or sub cards get a prop overlay plus the face. Match, get-card, laser and almighty
        // cards get only the overlay, with no rank or suit.
        if (InIsShow)
        {
            switch (InType)
            {
                case CardType.Normal:
                    {
                        SetCardNum(InCardNum, InObjType);
                        break;
                    }
                case CardType.SecondElimination:
                    {
                        // A child already named after the type means the overlay is attached, so
                        // the pool is not asked for another one.
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Second"), Trans);
                        }
                        SetCardNum(InCardNum, InObjType);
                        break;
                    }
                case CardType.MatchFrontElimination:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchFront"), Trans);
                        }
                        break;
                    }
                case CardType.MatchBackElimination:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchBack"), Trans);
                        }
                        break;
                    }
                case CardType.SecondMatchFrontElimination:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchFront"), Trans);
                        }
                        break;
                    }
                case CardType.SecondMatchBackElimination:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchBack"), Trans);
                        }
                        break;
                    }
                case CardType.GetCard:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/GetRandomCard"), Trans);
                        }
                        break;
                    }
                case CardType.LaserGun:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/LaserGun"), Trans);
                        }
                        break;
                    }
                case CardType.AlmightyCard:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Almighty"), Trans);
                        }
                        break;
                    }
                case CardType.TimeCard:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            // Time and add or sub overlays are loaded through ResourcesPools
                            // rather than GameObjectPools, and BackSelf destroys these instead of
                            // returning them.
                            propChild = UGUITools.AddChild(MonoSingleton<ResourcesPools>.Instance.Load("Prefab/Card/TimeCard", UsageCount.repeatedly), Trans);
                        }
                        SetCardNum(InCardNum, InObjType);
                        break;
                    }
                // Add and sub cards share one overlay prefab.
                case CardType.AddNumCard:
                case CardType.SubNumCard:
                    {
                        if (null == Trans.Find(InType.ToString()))
                        {
                            propChild = UGUITools.AddChild(MonoSingleton<ResourcesPools>.Instance.Load("Prefab/Card/AddOrSubCard", UsageCount.repeatedly), Trans);
                        }
                        SetCardNum(InCardNum, InObjType);
                        break;

                    }
            }
            // The Find checks above rely on this rename to the type string. The cached renderer
            // and skeleton let PlayAnim drive the overlay.
            if (null != propChild)
            {
                propChild.name = InType.ToString();
                meshRenderer = propChild.GetComponent<MeshRenderer>();
                skeletonAnim = propChild.GetComponent<SkeletonAnimation>();
            }
        }
    }

    public void OnPointerClick(PointerEventData InEventData)
    {
        // A click reaches the handle only when nothing covers the card, fewer than two fingers are
        // touching, and the click count is below two, so multi-touch input and repeated clicks are
        // ignored.
        if (null == Info.UpperNodes || 0 == Info.UpperNodes.Count)
        {
            if (2 > Input.touchCount && 2 > InEventData.clickCount)
            {
                Handle.OnClickCard(this);
            }
        }
    }

    /// <summary>
    /// 是否可以进行匹配
    /// </summary>
    /// <param name="InNode"></param>
    /// <returns></returns>
    public bool IsMatch(CardNode InNode)
    {
        // Rules are chosen by the other card's type. Normal cards match the rank-bearing types
        // (normal, second, time, add, sub) when CardUtility.IsMatch accepts both ranks, but two
        // non-normal cards of those types never match each other. Almighty matches any of them,
        // and each front or back type matches only its partner. For example, a TimeCard against a
        // SecondElimination returns false.
        switch (InNode.Info.Type)
        {
            case CardType.Normal:
                {
                    switch (Info.Type)
                    {
                        case CardType.Normal:
                        case CardType.SecondElimination:
                        case CardType.TimeCard:
                        case CardType.AddNumCard:
                        case CardType.SubNumCard:
                            return CardUtility.IsMatch(InNode.Card, Card);
                        case CardType.AlmightyCard:
                            return true;
                        default:
                            return false;
                    }
                }
            case CardType.MatchFrontElimination:
                return Info.Type == CardType.MatchBackElimination;
            case CardType.MatchBackElimination:
                return Info.Type == CardType.MatchFrontElimination;
            case CardType.SecondMatchFrontElimination:
                return Info.Type == CardType.SecondMatchBackElimination;
            case CardType.SecondMatchBackElimination:
                return Info.Type == CardType.SecondMatchFrontElimination;
            case CardType.SecondElimination:
            case CardType.TimeCard:
            case CardType.AddNumCard:
            case CardType.SubNumCard:
                return Info.Type == CardType.AlmightyCard || (CardType.Normal == Info.Type && CardUtility.IsMatch(Card, InNode.Card));
            case CardType.AlmightyCard:
                return CardType.Normal == Info.Type || Info.Type == CardType.AddNumCard || Info.Type == CardType.SecondElimination
                    || Info.Type == CardType.SubNumCard || Info.Type == CardType.TimeCard;
            default:
                return false;
        }
    }

    /// <summary>
    /// 是否能被消除，满足以下条件，则表示该卡牌可被消除：
    /// .自己是显示的
    /// .自己没有上层卡牌
    /// </summary>
    /// <returns></returns>
    public bool CanBeEliminated()
    {
        // A null upper-node list counts the same as an empty one.
        return Info.IsShow && (null == Info.UpperNodes || 0 == Info.UpperNodes.Count);
    }

    /// <summary>
    /// 改变点数 delta 为正数表示增加，反之，为负数表示减少
    /// </summary>
    /// <returns></returns>
    public void ChangeCard(int InDelta)
    {
        // The rank wraps into 1..13, and CardNum moves by the same amount so the suit is kept. For
        // example, rank 12 with delta +3 gives 15 and then 2, and rank 1 with delta -2 gives -1
        // and then 12. Only one correction is applied, so deltas within ±12 land in range.
        int OldCardNum = this.CardNum;
        this.Card += InDelta;
        this.CardNum += InDelta;
        if (Card > 13)
        {
            this.Card -= 13;
            this.CardNum -= 13;
        }
        else if (Card < 1)
        {
            this.Card += 13;
            this.CardNum += 13;
        }
        // The handle is told the old and new card numbers before the visuals change.
        Handle.ChangeCard(OldCardNum, CardNum);

        ObjectType type = Handle.Type;
        Transform oldContent = content;
        // A fresh front prefab is instantiated only for its Content subtree; the empty shell is
        // destroyed once that content has been moved under child.
        Transform newFront = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, CardUtility.GetFrontCardPath(type)), Trans).transform;
        content = newFront.Find("Content");
        content.SetParent(child);
        // A zero or negative delta starts the new face at the upper offset and pushes the old one
        // down; a positive delta does the opposite.
        content.localPosition = InDelta <= 0 ? upContentPos : downContentPos;
        DestroyImmediate(newFront.gameObject);
        string suitStr = Suit == CardSuit.Heart || Suit == CardSuit.Diamond ? "/Red_" : "/Black_";
        bigNumParent = content.Find("BigNum");
        UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
            type, "ImagePrefab/" + type + suitStr + "Big (" + Card + ")"), bigNumParent);
        suitParent = content.Find("Suit");
        UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
            type, "ImagePrefab/" + type + "/" + Suit), suitParent);
        if (ObjectType.Card_Front_2 == type)
        {
            smallNumParent = content.Find("SmallNum");
            UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
            type, "ImagePrefab/" + type + suitStr + "Small (" + Card + ")"), smallNumParent);
        }
        // Both faces slide for 0.5 seconds, so both are visible during the move. The old content
        // and its sprites are destroyed when its tween completes.
        oldContent.DOLocalMove(InDelta <= 0 ? downContentPos : upContentPos, 0.5f).OnComplete(() =>
        {
            DestroyImmediate(oldContent.gameObject);
        });
        content.DOLocalMove(Vector3.zero, 0.5f);
    }

    /// <summary>
    /// 播放抖动动画
    /// </summary>
    public void PlayShakeAnim(System.Action InComplete = null)
    {
        // Shakes around the z axis for 0.6 seconds using a random ease cast from 0..36, since
        // Random.Range excludes its upper int bound. Without a callback, the rotation is reset to
        // the saved layout rotation; with one, restoring the rotation is left to the callback.
        float duration = 0.6f;
        Vector3 strength = Vector3.forward * 30f;
        Trans.DOShakeRotation(duration, strength, 12, 100, true).SetEase((Ease)UnityEngine.Random.Range(0, 37)).OnComplete(() =>
         {
             if (null == InComplete)
             {
                 Trans.localRotation = Info.LocalRotation;
             }
             else
             {
                 InComplete();
             }
         });
    }

    /// <summary>
    /// 放置到卡牌区域
    /// </summary>
    /// <param name="InType"></param>
    public void ChangeToNormal(CardType InType = CardType.Normal)
    {
        // Only second-elimination and second-match-front cards lose their overlay, taken from
        // propChild if cached or else found by type name. The type is then overwritten in every
        // case.
        if (CardType.SecondElimination == Info.Type || CardType.SecondMatchFrontElimination == Info.Type)
        {
            if (null != propChild)
            {
                DestroyImmediate(propChild);
            }
            else
            {
                Transform card = Trans.Find(Info.Type.ToString());
                if (null != card)
                {
                    DestroyImmediate(card.gameObject);
                }
            }
        }
        Info.Type = InType;
    }

    /// <summary>
    /// 牌池
    /// </summary>
    /// <param name="InName"></param>
    private void BackResources(string InName)
    {
        if (Info.IsShow)
        {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(Trans.Find(InName).GetComponent<PoolItem>());
            skeletonAnim.enabled = false;
        }
    }

    /// <summary>
    /// Unlike SetCardNum, the number, rank and suit are taken as given rather than derived, and
    /// only the sprites inside the existing holders are swapped while the face prefab is kept.
    /// Hidden cards, and holders that were never found, get no sprite changes.
    /// </summary>
    public void SwapCardNum(int InCardNum, int InCard, CardSuit InSuit)
    {
        CardNum = InCardNum;
        Card = InCard;
        Suit = InSuit;

        if (Info.IsShow)
        {
            ObjectType InType = Handle.Type;
            string suitStr = InSuit == CardSuit.Heart || InSuit == CardSuit.Diamond ? "/Red_" : "/Black_";
            if (null != bigNumParent)
            {
                // Returns the holder's first child, the single sprite placed there, before the new
                // sprite is added.
                if (0 < bigNumParent.childCount)
                {
                    MonoSingleton<GameObjectPools>.Instance.BackGameObject(
                        bigNumParent.GetChild(0).GetComponent<PoolItem>());
                }
                UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                    InType, "ImagePrefab/" + InType + suitStr + "Big (" + InCard + ")"), bigNumParent);
            }

            if (null != suitParent)
            {
                if (0 < suitParent.childCount)
                {
                    MonoSingleton<GameObjectPools>.Instance.BackGameObject(
                        suitParent.GetChild(0).GetComponent<PoolItem>());
                }
                UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                    InType, "ImagePrefab/" + InType + "/" + InSuit), suitParent);
            }

            if (ObjectType.Card_Front_2 == InType && null != smallNumParent)
            {
                if (0 < smallNumParent.childCount)
                {
                    MonoSingleton<GameObjectPools>.Instance.BackGameObject(
                        smallNumParent.GetChild(0).GetComponent<PoolItem>());
                }
                UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                    InType, "ImagePrefab/" + InType + suitStr + "Small (" + InCard + ")"), smallNumParent);
            }
        }
    }

    /// <summary>
    /// Rebuilds the visuals for another object type, using the current number and Info.
    /// </summary>
    public void SwapCard(ObjectType InType)
    {
        InitCardDetails(Info.IsShow, Info.Type, CardNum, InType);
    }

    /// <summary>
    /// For shown prop cards, this puts the overlay for InType in place of the current child and
    /// returns its skeleton; hidden cards get null. If a child already carries the type name, the
    /// existing child is kept and the renderer is cached again from it.
    /// </summary>
    public SkeletonAnimation SetDetailsWithoutNum(CardType InType)
    {
        //Card Details
        if (Info.IsShow)
        {
            string childName = InType.ToString();
            if (null == Trans.Find(childName))
            {
                if (null != child)
                {
                    BackGameObject(child);
                    child = null;
                }

                switch (InType)
                {
                    case CardType.MatchFrontElimination:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/MatchFront"), Trans).transform;
                            break;
                        }
                    case CardType.MatchBackElimination:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/MatchBack"), Trans).transform;
                            break;
                        }
                    case CardType.SecondMatchFrontElimination:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/SecondMatchFront"), Trans).transform;
                            break;
                        }
                    case CardType.SecondMatchBackElimination:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/SecondMatchBack"), Trans).transform;
                            break;
                        }
                    case CardType.GetCard:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/GetRandomCard"), Trans).transform;
                            break;
                        }
                    case CardType.LaserGun:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/LaserGun"), Trans).transform;
                            break;
                        }
                    case CardType.AlmightyCard:
                        {
                            child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
                                            ObjectType.Card_Props, "Prefab/Card/Almighty"), Trans).transform;
                            break;
                        }
                }
                child.name = childName;
                // Being the first sibling keeps the overlay beneath children added later, such as
                // the tooltip and the gift.
                child.SetAsFirstSibling();
            }

            meshRenderer = child.GetComponent<MeshRenderer>();
            return child.GetComponent<SkeletonAnimation>();
        }
        return null;
    }

    /// <summary>
    /// Returns every PoolItem under InParent, including one on InParent itself, walking the array
    /// from its end. Null or childless parents are skipped.
    /// </summary>
    private void BackGameObject(Transform InParent)
    {
        if (null != InParent && 0 < InParent.childCount)
        {
            PoolItem[] pooItems = InParent.GetComponentsInChildren<PoolItem>();
            for (int i = pooItems.Length - 1; i > -1; --i)
            {
                MonoSingleton<GameObjectPools>.Instance.BackGameObject(pooItems[i]);
            }
        }
    }

    /// <summary>
    /// Tears the card down for reuse. Sprite holders and the detail child go back to
    /// GameObjectPools, time and add or sub overlays and the gift are destroyed, and the tooltip
    /// goes back to CardPools. A final sweep returns any PoolItem still under the card, and the
    /// overlay references are cleared so the next Init starts fresh.
    /// </summary>
    public void BackSelf()
    {
        //card element
        if (null != bigNumParent)
        {
            BackGameObject(bigNumParent);
            bigNumParent = null;
        }
        if (null != suitParent)
        {
            BackGameObject(suitParent);
            suitParent = null;
        }
        if (null != smallNumParent)
        {
            BackGameObject(smallNumParent);
            smallNumParent = null;
        }

        //card details
        if (null != child)
        {
            BackGameObject(child);
            child = null;
        }

        // These three overlay types are loaded through ResourcesPools in InitCardDetails and are
        // destroyed here rather than sent to GameObjectPools.
        if (CardType.TimeCard == Info.Type || CardType.AddNumCard == Info.Type || CardType.SubNumCard == Info.Type)
        {
            if (null != propChild)
            {
                DestroyImmediate(propChild);
            }
            else
            {
                Transform card = Trans.Find(Info.Type.ToString());
                if (null != card)
                {
                    DestroyImmediate(card.gameObject);
                }
            }
        }

        //gift
        if (null != gift)
        {
            DestroyImmediate(gift);
        }

        // The tooltip is released through CardPools before the sweep below sends the remaining
        // PoolItem components to GameObjectPools.
        SetTooltipHighLightActive(false);
        PoolItem[] poolItems = Trans.GetComponentsInChildren<PoolItem>();
        for (int i = poolItems.Length - 1; i > -1; --i)
        {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(poolItems[i]);
        }
        propChild = null;
        skeletonAnim = null;
    }

    private void ClearPools()
    {
        MonoSingleton<GameObjectPools>.Instance.ClearOtherType(Handle.Type);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public Transform SetCardNum(int InCardNum, ObjectType InType)
    {
        // Rank and suit come from the number, with 13 numbers per suit. For example, 27 gives rank
        // 27 % 13 + 1 = 2 and suit index 27 / 13 = 2.
        CardNum = InCardNum;
        Card = InCardNum % 13 + 1;
        Suit = (CardSuit)(InCardNum / 13);

        // All previous sprites and the old face go back to the pool first, so calling this again
        // does not stack a second face.
        if (null != bigNumParent)
        {
            BackGameObject(bigNumParent);
            bigNumParent = null;
        }
        if (null != suitParent)
        {
            BackGameObject(suitParent);
            suitParent = null;
        }
        if (null != smallNumParent)
        {
            BackGameObject(smallNumParent);
            smallNumParent = null;
        }
        if (null != child)
        {
            BackGameObject(child);
            child = null;
        }

        GameObjectPools pools = MonoSingleton<GameObjectPools>.Instance;
        // The face prefab is chosen by object type. The new root is named "child" and moved to
        // first sibling so overlays stay on top.
        child = UGUITools.AddChild(pools.GetGameObject(InType, CardUtility.GetFrontCardPath(InType)), Trans).transform;
        content = child.Find("Content");
        child.name = "child";
        child.SetAsFirstSibling();

        //牌面数字
        string suitStr = Suit == CardSuit.Heart || Suit == CardSuit.Diamond ? "/Red_" : "/Black_";
        // Sprite paths join the type, a colour prefix and the rank. For example, Card_Front_2 with
        // a heart of rank 5 gives ImagePrefab/Card_Front_2/Red_Big (5); diamonds also use Red_ and
        // all other suits use Black_.
        if (null == bigNumParent)
        {
            bigNumParent = content.Find("BigNum");
        }
        UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
            InType, "ImagePrefab/" + InType + suitStr + "Big (" + Card + ")"), bigNumParent);

        //花色
        if (null == suitParent)
        {
            suitParent = content.Find("Suit");
        }
        UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
            InType, "ImagePrefab/" + InType + "/" + Suit), suitParent);

        //小牌
        if (ObjectType.Card_Front_2 == InType)
        {
            if (null == smallNumParent)
            {
                smallNumParent = content.Find("SmallNum");
            }
            // Only the Card_Front_2 face has a small rank slot, so other types skip this sprite.
            UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(
            InType, "ImagePrefab/" + InType + suitStr + "Small (" + Card + ")"), smallNumParent);
        }
        return child;
    }

    /// <summary>
    /// Turning the highlight on adds a pooled tooltip named ToolTip under the card. Turning it off
    /// returns the cached one to CardPools and forgets it, and does nothing when none is cached.
    /// </summary>
    public void SetTooltipHighLightActive(bool InActive)
    {
        if (InActive)
        {
            // The cached tooltip may have left the card, so its presence is checked by child name
            // before reuse.
            if (null == tooltipItem)
            {
                tooltipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                tooltipItem.name = "ToolTip";
                UGUITools.AddChild(tooltipItem.GameObj, Trans);
            }
            else
            {
                Transform highlight = Trans.Find("ToolTip");
                if (null == highlight)
                {
                    tooltipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                    tooltipItem.name = "ToolTip";
                    UGUITools.AddChild(tooltipItem.GameObj, Trans);
                }
            }
        }
        else
        {
            if (null != tooltipItem)
            {
                MonoSingleton<CardPools>.Instance.BackGameObject(tooltipItem);
                tooltipItem = null;
            }
        }
    }

    public void PlayAnim(AnimClip InClip, bool InIsLoop = false, Spine.AnimationState.TrackEntryDelegate InOnCompleteDel = null)
    {
        // The Die clip moves the overlay to the TailOIL sorting order and disables the skeleton
        // without starting a track. Any other clip re-enables the skeleton, raises the sorting
        // order and plays the clip named after the enum on track 0. When no track starts, because
        // the clip is Die or there is no skeleton, the callback runs at once with null; otherwise
        // it is attached to the track's Complete event.
        TrackEntry entry = null;
        if (null != skeletonAnim)
        {
            if (AnimClip.Die == InClip)
            {
                meshRenderer.sortingOrder = ConstValue.TailOIL;
                if (skeletonAnim.enabled)
                {
                    skeletonAnim.enabled = false;
                }
            }
            else
            {
                if (!skeletonAnim.enabled)
                {
                    skeletonAnim.enabled = true;
                }
                meshRenderer.sortingOrder = ConstValue.AboveDeffaultOIL_U_1;
                entry = skeletonAnim.state.SetAnimation(0, InClip.ToString(), InIsLoop);
            }
        }
        if (null != InOnCompleteDel)
        {
            if (null == entry)
            {
                InOnCompleteDel(null);
            }
            else
            {
                entry.Complete += InOnCompleteDel;
            }
        }
    }

    public bool IsGiftCard
    {
        get;
        private set;
    }

    /// <summary>
    /// Gift overlay and its cached Spine parts, set by AddGift and read by PlayGiftAnim.
    /// </summary>
    private GameObject gift;
    private SkeletonAnimation giftAnim;
    private MeshRenderer giftMeshRenderer;

    public void AddGift()
    {
        // The gift prefab is attached only for shown cards and only once, but IsGiftCard is set
        // even for hidden cards.
        if (Info.IsShow)
        {
            if (null == gift)
            {
                gift = UGUITools.AddChild(Resources.Load("Prefab/Card/Gift"), Trans);
                giftAnim = gift.GetComponentInChildren<SkeletonAnimation>();
                giftMeshRenderer = gift.GetComponentInChildren<MeshRenderer>();
            }
        }
        IsGiftCard = true;
    }

    /// <summary>
    /// Max maps to no clip; PlayGiftAnim uses it only to pick the lower sorting order.
    /// </summary>
    public enum GiftAnimName
    {
        In, 
        Idle,
        Out,
        Max,
    }

    public TrackEntry PlayGiftAnim(int InPlantID, GiftAnimName InName)
    {
        // Returns the started track, or null when there is no gift animation, the ID group is
        // unknown, or the name is Max.
        if (null == giftAnim)
        {
            return null;
        }

        if (null != giftMeshRenderer)
        {
            giftMeshRenderer.sortingOrder = GiftAnimName.Max == InName ? -5 : 1;
        }

        // Integer division drops the last four digits to give the ID group. For example, 10023456
        // / 10000 * 10000 = 10020000, which selects the cookie clips.
        InPlantID = InPlantID / 10000 * 10000;
        switch (InPlantID)
        {
            //candy
            case 10010000:
                {
                    switch (InName)
                    {
                        case GiftAnimName.In:
                            return giftAnim.state.SetAnimation(0, "Card_Candy_Display", false);
                        case GiftAnimName.Idle:
                            return giftAnim.state.SetAnimation(0, "Card_Candy_Idle", true);
                        case GiftAnimName.Out:
                            return giftAnim.state.SetAnimation(0, "Card_Candy_Die", false);
                    }
                    break;
                }
            //cookie
            case 10020000:
                {
                    switch (InName)
                    {
                        case GiftAnimName.In:
                            return giftAnim.state.SetAnimation(0, "Card_Coockie_Display", false);
                        case GiftAnimName.Idle:
                            return giftAnim.state.SetAnimation(0, "Card_Coockie_Idle", true);
                        case GiftAnimName.Out:
                            return giftAnim.state.SetAnimation(0, "Card_Coockie_Die", false);
                    }
                    break;
                }
            //jelly
            case 10030000:
                {
                    switch (InName)
                    {
                        case GiftAnimName.In:
                            return giftAnim.state.SetAnimation(0, "Card_jelly_Display", false);
                        case GiftAnimName.Idle:
                            return giftAnim.state.SetAnimation(0, "Card_jelly_Idle", true);
                        case GiftAnimName.Out:
                            return giftAnim.state.SetAnimation(0, "Card_jelly_Die", false);
                    }
                    break;
                }
            //patchwork
            case 10050000:
                {
                    switch (InName)
                    {
                        case GiftAnimName.In:
                            return giftAnim.state.SetAnimation(0, "Card_Patchwork_Display", false);
                        case GiftAnimName.Idle:
                            return giftAnim.state.SetAnimation(0, "Card_Patchwork_Idle", true);
                        case GiftAnimName.Out:
                            return giftAnim.state.SetAnimation(0, "Card_Patchwork_Die", false);
                    }
                    break;
                }
        }
        return null;
    }

    public void RemoveGift()
    {
        if (null != gift)
        {
            DestroyImmediate(gift);
        }
    }

    public override string ToString()
    {
        // Debug text with the index, number, rank, local position and the layout's own ToString.
        return Index + ": " + CardNum + ", " + Card + ", " + Trans.localPosition + " : " + Info;
    }
}
