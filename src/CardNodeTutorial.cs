/*
 * Drives one card's on-screen face and click input. Init caches transforms and stores the index,
 * data and owning handle, then, by Info.Type, either decodes the number into rank and suit for a
 * numbered face via SetDetails or builds a numberless prop face via SetDetailsWithoutNum. Face
 * parts are pooled objects under the card: a face prefab kept in child, rank and suit sprites
 * under its BigNum, SmallNum and Suit holders, and named overlays. SwapCardNum, ChangeToNormal and
 * BackSelf return these to GameObjectPools. Clicks reach the handle only while Info records no
 * upper nodes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Spine.Unity;

/// <summary>
/// 卡片成员
/// </summary>
public class CardNodeTutorial : MonoBehaviour, IPointerClickHandler
{
    #region public member

    public Transform Trans { get; private set; }

    public RectTransform RectTrans { get; private set; }

    public GameObject GameObj { get; private set; }

    /// <summary>
    /// 在牌局中的位置
    /// </summary>
    public int Index { get; private set; }

    /// <summary>
    /// 卡片正常状态下的牌号 顺序
    /// </summary>
    public int CardNum { get; private set; }

    /// <summary>
    /// 卡片的具体应用里面的牌号 例如: j、q、k 会乱序
    /// </summary>
    public int Card { get; private set; }

    /// <summary>
    /// 卡片花色
    /// </summary>
    public CardSuit Suit { get; private set; }

    /// <summary>
    /// 卡片基础数据
    /// </summary>
    public CardInfo Info { get; private set; }

    /// <summary>
    /// 卡片操作句柄
    /// </summary>
    public CardHandleTutorial Handle { get; private set; }

    /// <summary>
    /// 卡片的备用牌面
    /// </summary>
    private SkeletonAnimation skeletonAnim;

    /// <summary>
    /// 这张卡片显示高亮所创建的对象
    /// </summary>
    private CardPoolItem tooltipItem;

    /// <summary>
    /// Works as a nested disable counter: each false raises graphicIndex and turns raycasts off,
    /// each true lowers it (never below zero) and turns them on only once it is back at zero.
    /// Example: false, false, true leaves the count at 1 with raycasts off; a second true brings it
    /// to 0 and re-enables them. Setting does nothing when Init found no Graphic.
    /// </summary>
    public bool RaycastEnable
    {
        get
        {
            return graphic.raycastTarget;
        }
        set
        {
            if (null != graphic)
            {
                if (value)
                {
                    graphicIndex = (--graphicIndex) >= 0 ? graphicIndex : 0;
                    graphic.raycastTarget = graphicIndex == 0;
                }
                else
                {
                    graphicIndex++;
                    graphic.raycastTarget = false;
                }
            }
        }
    }
    #endregion

    #region private member

    /// <summary>
    /// 当前显示牌面
    /// </summary>
    private Transform child;

    /// <summary>
    /// 大数字
    /// </summary>
    private Transform bigNumParent;

    /// <summary>
    /// 小数字
    /// </summary>
    private Transform smallNumParent;

    /// <summary>
    /// 花色
    /// </summary>
    private Transform suitParent;

    /// <summary>
    /// 射线检测
    /// </summary>
    private Graphic graphic;

    /// <summary>
    /// 射线检测使用，增减控制射线接受
    /// </summary>
    private int graphicIndex;

    /// <summary>
    /// 上次点击时间
    /// </summary>
    private float preClickTime;
    #endregion

    #region public method

    /// <summary>
    /// 初始化这张卡
    /// </summary>
    public void Init(int InIndex, int InCard, CardInfo InInfo, CardHandleTutorial InHandle)
    {
        Trans = transform;
        RectTrans = GetComponent<RectTransform>();
        GameObj = gameObject;

        Index = InIndex;
        Info = InInfo;
        Handle = InHandle;

        GameObj.name = InIndex.ToString();
        graphic = GetComponent<Graphic>();
        if (null != graphic)
        {
            graphic.raycastTarget = true;
        }
        // The counter restarts at zero, so disables left from an earlier use of this object are
        // dropped.
        graphicIndex = 0;

        // Numbered types get a rank, suit and full face; prop types get only a prop prefab and
        // keep the animation it carries, leaving CardNum, Card and Suit unchanged. Types not
        // listed build nothing.
        switch (InInfo.Type)
        {
            case CardType.Normal:
            case CardType.SecondElimination:
            case CardType.SecondMatchFrontElimination:
            case CardType.TimeCard:
                CardNum = InCard;
                int card;
                Suit = this.ChangeCardColor(InCard, out card);
                Card = card;
                SetDetails(Handle.Type);
                break;
            case CardType.MatchFrontElimination:
            case CardType.MatchBackElimination:
            case CardType.SecondMatchBackElimination:
            case CardType.GetCard:
            case CardType.LaserGun:
            case CardType.AlmightyCard:
            case CardType.OpenBackAlmighty:
                skeletonAnim = SetDetailsWithoutNum(InInfo.Type);
                break;
        }
    }

    public void OnPointerClick(PointerEventData InEventData)
    {
        // Clicks are ignored while any upper node is recorded, so only a card with nothing above
        // it is passed on.
        if (null == Info.UpperNodes || 0 == Info.UpperNodes.Count)
        {
            // Only single clicks more than 0.2 seconds after the last accepted click go through; a
            // rejected click does not move preClickTime, so rapid repeats cannot keep pushing the
            // window forward.
            if (InEventData.clickCount == 1 && InEventData.clickTime - preClickTime > 0.2F)
            {
                // The handle receives this card and decides what the click does.
                Handle.OnClickCard(this);
                preClickTime = InEventData.clickTime;
            }
        }
    }
    #endregion

    #region private method

    /// <summary>
    /// 变化卡片颜色
    /// </summary>
    /// <param name="InCard"></param>
    /// <returns></returns>
    private CardSuit ChangeCardColor(int InCard, out int OutCard)
    {
        // Ids come in blocks of 13 per suit: the remainder gives rank 1 to 13 and the quotient
        // picks the suit, with ids of 52 or more mapping to CardSuit.Max. Example: 40 gives rank 2
        // and Club.
        OutCard = InCard % 13 + 1;
        switch (InCard / 13)
        {
            case 0:
                return CardSuit.Heart;
            case 1:
                return CardSuit.Diamond;
            case 2:
                return CardSuit.Spade;
            case 3:
                return CardSuit.Club;
            default:
                return CardSuit.Max;
        }
    }
    #endregion

    #region card node method

    /// <summary>
    /// 普通牌怪牌
    /// </summary>
    public void ChangeToNormal(CardType InType = CardType.Normal)
    {
        // The two revival types have an overlay added by SetDetails, which goes back to the pool
        // before the type changes; the other types have nothing to return here.
        switch (Info.Type)
        {
            case CardType.SecondElimination:
                BackResources("Second");
                break;
            case CardType.SecondMatchFrontElimination:
                BackResources("SecondMatchFront");
                break;
            case CardType.MatchBackElimination:
                break;
            default:
                break;
        }

        // Only the stored type changes; the face is not rebuilt here.
        Info.Type = InType;
    }

    private void BackResources(string InName)
    {
        // A hidden card never received the overlay, so nothing is returned for it. The child is
        // found by the name SetDetails gave it, and the animation is turned off because its
        // overlay is gone.
        if (Info.IsShow)
        {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(Trans.Find(InName).GetComponent<PoolItem>());
            skeletonAnim.enabled = false;
        }
    }

    public void SwapCardNum(int InCardNum, int InCard, CardSuit InSuit)
    {
        // The values are stored even for a hidden card, so a later SetDetails draws them.
        CardNum = InCardNum;
        Card = InCard;
        Suit = InSuit;

        if (Info.IsShow)
        {
            ObjectType type = Handle.Type;
            // Hearts and diamonds use the red sprite set and other suits the black one; paths take
            // the form ImagePrefab/<type>/Red_Big (<rank>).
            string colorPath = (InSuit == CardSuit.Heart || InSuit == CardSuit.Diamond) ? "/Red_" : "/Black_";

            // Each holder's first child is returned before its replacement is added, so this
            // expects a face already built with one sprite per holder.
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(bigNumParent.GetChild(0).GetComponent<PoolItem>());
            GameObject childGameObj = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, "ImagePrefab/" + type + colorPath + "Big (" + InCard + ")"), bigNumParent);

            MonoSingleton<GameObjectPools>.Instance.BackGameObject(suitParent.GetChild(0).GetComponent<PoolItem>());
            childGameObj = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, "ImagePrefab/" + type + "/" + Suit), suitParent);

            // Only the Card_Front_2 layout has a small rank sprite, matching what SetDetails
            // builds.
            if (type == ObjectType.Card_Front_2)
            {
                MonoSingleton<GameObjectPools>.Instance.BackGameObject(smallNumParent.GetChild(0).GetComponent<PoolItem>());
                childGameObj = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, "ImagePrefab/" + type + colorPath + "Small (" + InCard + ")"), smallNumParent);
            }
        }
    }

    /// <summary>
    /// 设置卡片细节
    /// </summary>
    public void SetDetails(ObjectType InType)
    {
        // A hidden card builds no face. Everything from an earlier build is returned first, so
        // calling this again with a new layout type does not stack faces.
        if (Info.IsShow)
        {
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

            GameObjectPools gameObjectPools = MonoSingleton<GameObjectPools>.Instance;
            // The face prefab path depends on the layout type, and every holder below is looked up
            // inside this new face.
            child = UGUITools.AddChild(gameObjectPools.GetGameObject(InType, CardUtility.GetFrontCardPath(InType)), Trans).transform;

            // Overlays are found by the name they receive, so a repeat call adds no second copy;
            // the revival overlays also supply the animation that PlayAnim drives.
            if (Info.Type == CardType.SecondElimination)
            {
                //复活卡成员
                if (null == Trans.Find("Second"))
                {
                    GameObject childGameObj = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Second"), Trans);
                    childGameObj.name = "Second";
                    skeletonAnim = childGameObj.GetComponent<SkeletonAnimation>();
                }
            }
            else if (Info.Type == CardType.SecondMatchFrontElimination)
            {
                //复活代消牌成员
                if (null == Trans.Find("SecondMatchFront"))
                {
                    GameObject childGameObj = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchFront"), Trans);
                    childGameObj.name = "SecondMatchFront";
                    skeletonAnim = childGameObj.GetComponent<SkeletonAnimation>();
                }
            }
            else if (Info.Type == CardType.TimeCard)
            {
                //时钟卡成员
                if (null == Trans.Find("TimeCard"))
                {
                    GameObject childGameObj = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "yjs/Prefab/FX_cloth"), Trans);
                    childGameObj.name = "TimeCard";
                }
            }

            // Moving the face to first sibling keeps overlays and the tooltip drawn above it,
            // since UGUI draws later siblings on top.
            child.SetAsFirstSibling();

            // Example: Card 12 of Club with layout type T loads ImagePrefab/T/Black_Big (12) into
            // BigNum and ImagePrefab/T/Club into Suit.
            string colorPath = (Suit == CardSuit.Heart || Suit == CardSuit.Diamond) ? "/Red_" : "/Black_";
            if (null == bigNumParent)
            {
                bigNumParent = child.Find("Content/BigNum");
            }
            GameObject childObject = UGUITools.AddChild(gameObjectPools.GetGameObject(InType, "ImagePrefab/" + InType + colorPath + "Big (" + Card + ")"), bigNumParent);

            if (null == suitParent)
            {
                suitParent = child.Find("Content/Suit");
            }
            childObject = UGUITools.AddChild(gameObjectPools.GetGameObject(InType, "ImagePrefab/" + InType + "/" + Suit), suitParent);

            // smallNumParent is only looked up for this layout, so for others it stays null and
            // later cleanup skips it.
            if (InType == ObjectType.Card_Front_2)
            {
                if (null == smallNumParent)
                {
                    smallNumParent = child.Find("Content/SmallNum");
                }
                childObject = UGUITools.AddChild(gameObjectPools.GetGameObject(InType, "ImagePrefab/" + InType + colorPath + "Small (" + Card + ")"), smallNumParent);
            }
        }
    }

    /// <summary>
    /// 设置卡片细节，不包含数字
    /// </summary>
    public SkeletonAnimation SetDetailsWithoutNum(CardType InType)
    {
        // A hidden card gets no prefab and null is returned.
        if (Info.IsShow)
        {
            string name = InType.ToString();
            // The prefab is renamed to the card type below, so a child with that name means the
            // prop face already exists and only its animation is fetched.
            if (null == Trans.Find(name))
            {
                if (null != child)
                {
                    BackGameObject(child);
                    child = null;
                }
                switch (InType)
                {
                    case CardType.MatchFrontElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchFront"), Trans).transform;
                        break;
                    case CardType.MatchBackElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchBack"), Trans).transform;
                        break;
                    case CardType.SecondMatchBackElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchBack"), Trans).transform;
                        break;
                    case CardType.GetCard:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/GetRandomCard"), Trans).transform;
                        break;
                    case CardType.LaserGun:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/LaserGun"), Trans).transform;
                        break;
                    // Both almighty types share one prefab.
                    case CardType.AlmightyCard:
                    case CardType.OpenBackAlmighty:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Almighty"), Trans).transform;
                        break;
                }
                child.name = name;
                child.SetAsFirstSibling();
            }
            // Init stores this result as skeletonAnim, which PlayAnim then plays.
            return child.GetComponent<SkeletonAnimation>();
        }
        return null;
    }

    /// <summary>
    /// 回收该变更
    /// </summary>
    /// <param name="InParent"></param>
    private void BackGameObject(Transform InParent)
    {
        // GetComponentsInChildren also includes a PoolItem on InParent itself; each item found is
        // returned to the pool, walking the list from its end.
        if (null != InParent && InParent.childCount > 0)
        {
            PoolItem[] poolList = InParent.GetComponentsInChildren<PoolItem>();
            for (int i = poolList.Length - 1; i > -1; i--)
            {
                MonoSingleton<GameObjectPools>.Instance.BackGameObject(poolList[i]);
            }
        }
    }

    /// <summary>
    /// 回收自身
    /// </summary>
    public void BackSelf()
    {
        // Holders are cleared after their contents go back, so a later SetDetails looks them up
        // again on a new face.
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
        // The tooltip goes back to CardPools, the pool it came from, rather than to
        // GameObjectPools.
        SetTooltipHighLightActive(false);
        // After the tracked holders and the tooltip are returned, any pooled children still left,
        // such as overlays, go back as well.
        PoolItem[] poolList = Trans.GetComponentsInChildren<PoolItem>();
        for (int i = poolList.Length - 1; i > -1; i--)
        {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(poolList[i]);
        }
    }

    /// <summary>
    /// 清理缓存池
    /// </summary>
    private void ClearPools()
    {
        MonoSingleton<GameObjectPools>.Instance.ClearOtherType(Handle.Type);
    }

    /// <summary>
    /// 设置卡片的绘制顺序高亮，用于当前操作的卡片的提示，把提示高亮与卡片上移动分开
    /// </summary>
    /// <param name="InActive"></param>
    public void SetTooltipHighLightActive(bool InActive)
    {
        // At most one tooltip is attached per card: it is taken from CardPools on first activation
        // and kept while active.
        if (InActive)
        {
            if (null == tooltipItem)
            {
                tooltipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                UGUITools.AddChild(tooltipItem.GameObj, Trans);
            }
        }
        else
        {
            if (null != tooltipItem)
            {
                // Clearing the reference makes the next activation take a new item instead of
                // touching one the pool now holds.
                MonoSingleton<CardPools>.Instance.BackGameObject(tooltipItem);
                tooltipItem = null;
            }
        }
    }

    /// <summary>
    /// 播放牌面的动画
    /// </summary>
    /// <param name="InClip">动画的名字</param>
    /// <param name="InIsLoop">是否重复播放</param>
    /// <returns></returns>
    public Spine.TrackEntry PlayAnim(AnimClip InClip, bool InIsLoop = false)
    {
        // Cards without an animation, such as hidden ones, get null.
        if (null != skeletonAnim)
        {
            // The animation is re-enabled on every call, since BackResources and AnimClip.Null
            // turn it off.
            if (!skeletonAnim.enabled)
            {
                skeletonAnim.enabled = true;
            }

            // AnimClip.Null means stop: the animation is disabled and null returned.
            if (AnimClip.Null == InClip)
            {
                skeletonAnim.enabled = false;
            }
            else
            {
                // The clip's enum name is played on track 0, replacing whatever that track held.
                return skeletonAnim.state.SetAnimation(0, InClip.ToString(), InIsLoop);
            }
        }
        return null;
    }
    #endregion

    public override string ToString()
    {
        return Index + ": " + CardNum + ", " + Card + ", " + Trans.localPosition + " : " + Info;
    }
}
