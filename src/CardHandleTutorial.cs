/*
 * Runs a one-level card tutorial where face-up, uncovered table cards are played onto a main pile
 * whenever CardUtility.IsMatch accepts them against its top card, with a stock pile to draw from.
 * Start wires the UI and calls InitData, which splits card indices into table, stock and main
 * ranges and fills the parallel lists allCardInfos, allNodes and poolItems, all indexed by the
 * same card index. OnClickCard sends taps into DOTween-driven coroutines that move cards, flip
 * them and release the cards they covered. Emptying both table dictionaries starts the win
 * sequence. SetShadowActivity keeps a nesting count so the Shadow overlay stays up until every
 * busy step has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
/// <summary>
/// Card indices below splitUpperAndSubIndex are table cards, indices from splitUpperAndSubIndex up
/// to splitSubAndMainIndex - 1 are stock cards, and indices from splitSubAndMainIndex on hold the
/// starting main-pile card and then any cards AddCard appends to the stock.
/// </summary>
public class CardHandleTutorial : MonoSingleton<CardHandleTutorial>
{
    #region Field
    /// <summary>
    /// Four suit prefabs, loaded in Start in heart, diamond, spade, club order and exposed through
    /// CardSuitSprite.
    /// </summary>
    private Object[] cardSuitSprite;
    /// <summary>
    /// CardsRoot prefab; Start and ResetTransfromRoot instantiate it under cardTrans and look up
    /// its Upper, Sub, Bomb and Main children as card parents.
    /// </summary>
    private Object cardsRootObject;
    private Object bombObject;

    private Text subCardNumText;

    private Transform trans;
    private Transform cardTrans;
    private Transform uiAboveTheCard;

    /// <summary>
    /// Undo button; the backStepCount setter shows it only while at least one undo step is allowed.
    /// </summary>
    private GameObject backBtn; //
    /// <summary>
    /// Overlay switched by SetShadowActivity; it stays visible while shadowCount is non-zero.
    /// </summary>
    private GameObject shadowGameObj; //

    /// <summary>
    /// The End Game and More Cards buttons are always shown or hidden together by
    /// SetEndGameAndMoreCardBtnActivity.
    /// </summary>
    private GameObject endGameObj; //
    private GameObject moreCardGameObj; //
    private Text moreCardCosText;
    
    /// <summary>
    /// Top banner whose text moves through tutorialContent as the player reaches each step.
    /// </summary>
    private Text tutorialText;

    private const string CardParentName = "CardsRoot";
    private const string UpperParentName = "Upper";
    private const string SubParentName = "Sub";
    private const string BombParentName = "Bomb";
    private const string MainParentName = "Main";

    private Transform cardParent;
    private Transform upperParent;
    private Transform subParent;
    private Transform bombParent;
    private Transform mainParent;

    private Shuffle shuffle;

    private List<CardInfo> allCardInfos;
    private List<CardNodeTutorial> allNodes;
    private List<CardPoolItem> poolItems;

    /// <summary>
    /// Main pile as card indices; the card at Peek is the one every tap is matched against.
    /// </summary>
    private Stack<int> mainCardStack;
    /// <summary>
    /// Values are always 0, so both dictionaries act as index sets; once both are empty,
    /// SubUpperCard starts the win sequence.
    /// </summary>
    private Dictionary<int, int> frontUpperCardDict; // 正面朝上卡牌队列
    private Dictionary<int, int> allUpperCardDict; // 所有（正背面）卡牌队列

    /// <summary>
    /// Holds only the four match-elimination types, keyed by card index; GetMatchIndex,
    /// RemovePropCard and the ClearUp methods take entries out as pairs clear.
    /// </summary>
    private Dictionary<int, CardType> propDict; // 道具卡队列

    /// <summary>
    /// Local positions of the main-pile top and the stock head, read from allCardInfos in
    /// CreateNode; most card moves aim at these two points.
    /// </summary>
    private Vector3 mainHeadPos;
    private Vector3 subHeadPos;
    /// <summary>
    /// Range boundaries described on the class; for example SubHeadIndex 20 with 12 stock cards
    /// gives 20 and 32.
    /// </summary>
    private int splitUpperAndSubIndex;
    private int splitSubAndMainIndex;
    /// <summary>
    /// Next stock index to draw; MoveSubToHeadEnumerator lowers it by one after each draw. The
    /// stock still holds cards while subCardInfosTail &lt;= subCardInfosHead.
    /// </summary>
    private int subCardInfosHead;
    private int subCardInfosTail;
    /// <summary>
    /// Index whose stored pose every card played from the table snaps to; MoveSubToHeadEnumerator
    /// also compares the main top against it after a joker.
    /// </summary>
    private int mainCardInfosHead;

    /// <summary>
    /// Cards the OpenBackAlmighty joker deals when it appears; a non-zero value also adds one extra
    /// joker to the stock in InitData.
    /// </summary>
    private int autoAddCardCount;

    private GameObject bombGameObj;
    /// <summary>
    /// Bomb countdown; isBombUseful set to false ends its loop without igniting, while
    /// RemoveAllBomb and InitData stop it outright.
    /// </summary>
    private Coroutine bombCoroutine;
    private bool isBombUseful;
    private Image bombTimerImg;
    /// <summary>
    /// Bombs still to be shown; each ShowBomb call uses one, and the bomb removes bombEnergy stock
    /// cards after bombTime seconds.
    /// </summary>
    private int leftBombCount;
    private int bombTime;
    private int bombEnergy;
    private int _backStepCount;

    /// <summary>
    /// Cards dealt per purchase; addCardTimes counts purchases so far and raises the next price in
    /// OnClickAddCardBtn.
    /// </summary>
    private int addCardCount;
    private int addCardTimes;
    /// <summary>
    /// Consecutive successful table plays; InterruptAddScoreContinueTime resets it when a stock
    /// card is drawn.
    /// </summary>
    private int continueTime;
    private int[] scoreStar;
    private int leftLevelTime;
    private int _usableCardNum;

    private Level currentLevelData;
    private bool isUseClearAllMatchProp;
    private bool isNotUseShowAllCardProps;
    private bool isUseTooltipProps;

    /// <summary>
    /// Step texts shown in the banner; tutorialIndex only ever takes 0 or 2 here, and 1 and 3 are
    /// shown as follow-up texts.
    /// </summary>
    private string[] tutorialContent;
    private int tutorialIndex;
    /// <summary>
    /// Stock hint object, created and destroyed by AddTooltipHighLight; null while no hint is on
    /// screen.
    /// </summary>
    private GameObject tooltipGameObj;

    private int pauseTime;
    /// <summary>
    /// Nesting depth of busy sections; each SetShadowActivity(true) must be matched by one
    /// SetShadowActivity(false).
    /// </summary>
    private int shadowCount;
    
    /// <summary>
    /// Local points that AddCard cards travel through in a linear path; the last point is where
    /// they come to rest.
    /// </summary>
    private Vector3[] path = {
        new Vector3(-330f, -644f),
        new Vector3(-319f, -580f),
        new Vector3(-298f, -535f),
        new Vector3(-280f, -503f),
        new Vector3(-255f, -476f),
        new Vector3(-225f, -456f),
        new Vector3(-180f, -433f),
        new Vector3(-136f, -418f),
        new Vector3(-105f, -412f),
        new Vector3(-90f, -410f),
    };
    #endregion

    #region Property
    public Object[] CardSuitSprite
    {
        get { return cardSuitSprite; }
    }

    /// <summary>
    /// Card-front style converted from Player.CardFront in Start and again on every change; DressUp
    /// applies it to face-up cards.
    /// </summary>
    public ObjectType Type { get; private set; }

    /// <summary>
    /// Number of undo steps allowed; almighty cards, bombs, match clears and purchases set it to 0
    /// so those moves cannot be undone.
    /// </summary>
    private int backStepCount
    {
        get { return _backStepCount; }
        set
        {
            _backStepCount = value;
            backBtn.SetActive(_backStepCount != 0);
        }
    }
    
    /// <summary>
    /// Setting this refreshes the stock counter; for example 0 while 3 table cards remain removes
    /// all bombs and shows End Game and More Cards with the price, and any non-zero value hides
    /// them.
    /// </summary>
    private int usableCardNum
    {
        get { return _usableCardNum; }
        set
        {
            _usableCardNum = value;
            subCardNumText.text = _usableCardNum.ToString();
            bool isActive = 0 == _usableCardNum && allUpperCardDict.Count > 0;
            if (isActive)
            {
                RemoveAllBomb();
            }

            SetEndGameAndMoreCardBtnActivity(isActive);
        }
    }

    #endregion

    #region Function

    private void Start()
    {
        // Marks the tutorial as played as soon as the scene starts, whatever the outcome turns out
        // to be.
        PlayerPrefs.SetInt("IsPlayedTutorial",1);
        trans = transform;
        cardTrans = trans.Find("Card");
        uiAboveTheCard = trans.Find("UIAboveTheCard");

        Transform background = trans.Find("UIUnderTheCard/Background");
        // Scales the background by the screen-fit factor for a 1920x1080 reference layout.
        background.localScale = Utility.GetScreenFitFactor(1920f, 1080f, true);
        SkeletonAnimation skeletonAnimation = background.GetComponent<SkeletonAnimation>();
        skeletonAnimation.skeletonDataAsset = Resources.Load("Spine/BGsence/BGsence_1/SkeletonData") as SkeletonDataAsset;
        skeletonAnimation.Initialize(true);
        // Sorting order -1 draws the Spine background behind renderers that use the default order
        // 0.
        skeletonAnimation.GetComponent<MeshRenderer>().sortingOrder = -1;
        skeletonAnimation.state.SetAnimation(0, "animation", true);

        Transform bottomCenter = uiAboveTheCard.Find("BottomCenter");
        Transform back = bottomCenter.Find("Back");
        backBtn = back.gameObject;
        back.GetComponent<Button>().onClick.AddListener(GoBack);
        back.Find("Coast/Text").GetComponent<Text>().text = "FREE";

        Transform bottomLeft = uiAboveTheCard.Find("BottomLeft");
        
        endGameObj = bottomLeft.Find("EndGame").gameObject;
        // End Game returns to the lobby and reports the run as unsuccessful with the stock counter
        // and the count of table cards left.
        endGameObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            Assets.Scripts.Utils.GameSceneManager.Instance.LoadScene(Assets.Scripts.define.Constants.Scene.Lobby);
            Assets.PeltaLor.Analysis.EventTracker.Instance().LogEvent("Funel_EndTutorial");
            GameOverCallback(false, usableCardNum, allUpperCardDict.Count,"EndGame");
        });
        
        moreCardGameObj = bottomLeft.Find("MoreCards").gameObject;
        moreCardGameObj.GetComponent<Button>().onClick.AddListener(OnClickAddCardBtn);
        moreCardCosText = bottomLeft.Find("MoreCards/Coast/Text").GetComponent<Text>();

        Transform bottomCards = bottomCenter.Find("Cards");
        subCardNumText = bottomCards.Find("UsableCardNum/Text").GetComponent<Text>();

        shadowGameObj = uiAboveTheCard.Find("Shadow").gameObject;
        uiAboveTheCard.Find("TopRight/SkipBtn").GetComponent<Button>().onClick.AddListener(()=> {
            Assets.PeltaLor.Analysis.EventTracker.Instance().LogEvent("Funel_SkipTutorial");
            Assets.Scripts.Utils.GameSceneManager.Instance.LoadScene(Assets.Scripts.define.Constants.Scene.Lobby);
            GameOverCallback(false, usableCardNum, allUpperCardDict.Count, "Skip");
        });
        
        tutorialText = uiAboveTheCard.Find("TopCenter/Text").GetComponent<Text>();
        // Index 0 is the first prompt, 1 follows the first match, 2 appears with the first stock
        // hint, and 3 follows a match made after that hint.
        tutorialContent = new string[]
        {
            "Tap any card one higher or one lower",
            "Awesome! Keep on please",
            "If it don't have playable cards, click your stock pile to open one new card",
            "Well done! Please complete this level to open you fantastic journey!"
        };
        tutorialIndex = 0;
        tutorialText.text = tutorialContent[0];
        
        cardSuitSprite = new Object[]
        {
            Resources.Load("Prefab/Card/Heart"),
            Resources.Load("Prefab/Card/Diamond"),
            Resources.Load("Prefab/Card/Spade"),
            Resources.Load("Prefab/Card/Club")
        };
        cardsRootObject = Resources.Load("Prefab/Card/CardsRoot");
        bombObject = Resources.Load("Prefab/Card/Bomb");
        Transform tempRoot = cardTrans.Find(CardParentName);
        // Reuses a CardsRoot already under Card, otherwise instantiates the prefab; InitData later
        // replaces it anyway through ResetTransfromRoot.
        cardParent = null != tempRoot ? tempRoot : UGUITools.AddChild(cardsRootObject, cardTrans).transform;
        upperParent = cardParent.Find(UpperParentName);
        subParent = cardParent.Find(SubParentName);
        bombParent = cardParent.Find(BombParentName);
        mainParent = cardParent.Find(MainParentName);

        Type = CardUtility.ConvertIdToObjectType(Player.Instance.CardFront.ToString());

        // Must exist before InitData, which calls shuffle.Reset and later draws card values from
        // it in AddCard.
        shuffle = new Shuffle();
        // Loads the fixed level id from StaticData; the rest of the setup depends on that level
        // row and its LevelData asset.
        InitData(10000000);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Registered only while enabled, so appearance changes reach DressUp; OnDisable removes
        // the same two callbacks.
        Player.Instance.Register(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Player.Instance.UnRegister(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.UnRegister(PlayerEnum.CardBack, OnCardBackChanged);
    }

    public void InitData(int InLevel)
    {
        // One shadow increment covers all of setup; the coroutines started by CreateNode add their
        // own increments and keep the overlay up after this one ends.
        SetShadowActivity(true);
        // Start time stored as a tick string; GameOverCallback parses it to measure how long the
        // run took.
        LocalDynamicData.GetInstance().TimeCost = DateTime.Now.Ticks.ToString();

        currentLevelData = StaticData.GetInstance().GetLevelById(InLevel);
        if (null != currentLevelData)
        {
            shuffle.Reset();
            CardInfoCollection collection = LoadCollection(currentLevelData.Name);
            if (null != collection)
            {
                ResetTransfromRoot();

                autoAddCardCount = currentLevelData.ExtraGetCardNum;
                // Temporary count that sizes the stock: for example UsableCardNum 10, JokerCardNum
                // 1 and ExtraGetCardNum 3 give 12 stock cards, one of them the auto-deal joker.
                usableCardNum = currentLevelData.UsableCardNum + currentLevelData.JokerCardNum + (0 == autoAddCardCount ? 0 : 1);

                splitUpperAndSubIndex = collection.SubHeadIndex;
                // With SubHeadIndex 20 and 12 stock cards, stock indices run 20 to 31 and the main
                // card sits at 32.
                splitSubAndMainIndex = collection.SubHeadIndex + usableCardNum;

                subCardInfosHead = splitSubAndMainIndex - 1;
                subCardInfosTail = collection.SubHeadIndex;
                // With MainCardInfoIndex 21 and 12 stock cards this is 32, the same index as the
                // starting main card.
                mainCardInfosHead = collection.MainCardInfoIndex + usableCardNum - 1;

                mainCardStack = new Stack<int>();
                // The starting main card is pushed first, so the first table plays are matched
                // against it.
                StackPush(mainCardInfosHead);

                // One joker per band of the stock range, sorted ascending so CreateNode can read
                // them in index order.
                int[] propsIndex = RandomPropsIndex(currentLevelData.JokerCardNum + (0 == autoAddCardCount ? 0 : 1), subCardInfosTail, subCardInfosHead);

                // Stops a bomb timer left from an earlier initialisation so two countdowns never
                // run together.
                if (null != bombCoroutine)
                {
                    StopCoroutine(bombCoroutine);
                }

                isBombUseful = false;
                leftBombCount = currentLevelData.HandCardBombNum;
                bombTime = currentLevelData.HandCardBombTime;
                bombEnergy = currentLevelData.BombRemoveCardNum;

                backStepCount = 0;

                addCardCount = currentLevelData.ExtraCardNum;
                addCardTimes = 0;
                continueTime = 0;

                leftLevelTime = currentLevelData.CountdownTime;
                
                isNotUseShowAllCardProps = true;
                isUseClearAllMatchProp = false;
                isUseTooltipProps = false;
                
                CreateNode(collection.CardInfos, propsIndex, collection.DealCards);
                // Jokers are left out of the visible count because MoveSubToHeadEnumerator
                // decrements it only for Normal cards; in the example 12 stock cards show 10.
                usableCardNum = currentLevelData.UsableCardNum;
                // Runs after CreateNode because ShowBomb positions the bomb on
                // allNodes[subCardInfosTail].
                ShowBomb();
            }
            else
            {
                Debug.LogError("关卡 " + InLevel + "地图信息为空！");
            }
        }
        else
        {
            Debug.LogError("关卡 " + InLevel + "配置信息为空！");
        }

        SetShadowActivity(false);
    }

    private CardInfoCollection LoadCollection(string InLevel)
    {
        // Loads LevelData/<name>, returns what Clone gives and unloads the loaded asset; null when
        // the asset is missing, which InitData logs.
        CardInfoCollection resources = Resources.Load<CardInfoCollection>("LevelData/" + InLevel);
        if (null != resources)
        {
            CardInfoCollection collection = resources.Clone();
            Resources.UnloadAsset(resources);

            return collection;
        }

        return null;
    }

    // 创建卡牌
    private void CreateNode(CardInfo[] InInfo, int[] InAlmightyCards, int[] InDeal)
    {
        // For example 22 entries (table cards 0 to 19, stock template at 20, main template at 21)
        // and 12 stock cards give 33 cards: 0 to 19 table, 20 to 31 stock, 32 main.
        int maxCardNum = InInfo.Length + usableCardNum - 1; // 卡牌数量
        // Card values handed out in order, one per card whose type is Normal, SecondElimination or
        // SecondMatchFrontElimination; the table has 21 entries.
        int[] propIconIndices = {5, 43, 3, 25, 37, 6, 33, 34, 22, 49, 44, 11, 21, 39, 19, 30, 28, 45, 20, 41, 18}; // 道具卡类型
        int propLength = null != InAlmightyCards ? InAlmightyCards.Length : 0; // 万能卡内容
        propDict = new Dictionary<int, CardType>(maxCardNum / 5); // 造个比较合适的空间
        frontUpperCardDict = new Dictionary<int, int>(maxCardNum);
        allUpperCardDict = new Dictionary<int, int>(maxCardNum * 2);
        allNodes = new List<CardNodeTutorial>(maxCardNum * 2);
        allCardInfos = new List<CardInfo>(maxCardNum * 2);
        poolItems = new List<CardPoolItem>();
        // Bezier path per table card, consumed by UpperCardAnimEnumerator for the deal animation.
        Dictionary<int, Vector3[]> animPath = new Dictionary<int, Vector3[]>(maxCardNum);
        

        // Off-screen start for stock and main cards before SubAndMainCardAnimEnumerator moves them
        // in.
        Vector3 outPos = new Vector3(-1200f, -410f, 0);

        for (int i = 0, pIndex = 0, ptIndex = 0; i < maxCardNum; i++)
        {
            if (i < splitUpperAndSubIndex)
            {
                allCardInfos.Add(InInfo[i]);
                // Each table card starts at the first point of its path and is created face down
                // unless its info has IsShow set.
                animPath.Add(i, CardUtility.CalculateThirdOrderBezierPathCard(20, CalcutePos(allCardInfos[i].LocalPosition)));
                poolItems.Add(CreateCardGameObject(upperParent, allCardInfos[i].IsShow ? allCardInfos[i].Type : CardType.BackCard, animPath[i][0], allCardInfos[i].LocalScale, Quaternion.identity, allCardInfos[i].SiblingIndex));
                if (allCardInfos[i].IsShow)
                {
                    frontUpperCardDict.Add(i, 0);
                }

                allUpperCardDict.Add(i, 0);
            }
            else if (i >= splitSubAndMainIndex)
            {
                // Every main-range index takes the entry right after the stock template and is
                // forced face down.
                allCardInfos.Add(InInfo[splitUpperAndSubIndex + 1]); // 顶层背面卡牌信息
                allCardInfos[i].IsShow = false;
                poolItems.Add(CreateCardGameObject(mainParent, CardType.BackCard, outPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MaxValue));
            }
            else
            {
                // Stock entries are clones of the stock template so each one can receive its own
                // Type.
                allCardInfos.Add(InInfo[splitUpperAndSubIndex].Clone());
                
                // 重塑从手牌过来的万能塔
                if (ptIndex < propLength && i == InAlmightyCards[ptIndex]) // 是万能卡
                {
                    // Because the joker indices are sorted, the lowest one becomes the
                    // OpenBackAlmighty joker when the level has auto-dealt cards.
                    allCardInfos[i].Type = 0 == ptIndex && 0 != autoAddCardCount ? CardType.OpenBackAlmighty : CardType.AlmightyCard;
                    ptIndex++;
                }
                
                poolItems.Add(CreateCardGameObject(subParent, CardType.BackCard, outPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MaxValue));
            }

            allNodes.Add(poolItems[i].TutorialNode);
            // Other types get -100 instead of a card value; pIndex advances only for the three
            // listed types, so the table is read without gaps.
            allNodes[i].Init(i,
                allCardInfos[i].Type != CardType.Normal && allCardInfos[i].Type != CardType.SecondElimination &&
                allCardInfos[i].Type != CardType.SecondMatchFrontElimination
                    ? -100
                    : propIconIndices[pIndex++], allCardInfos[i], this); // 这里需要加上相应的道具卡图标矫正值
            // Only these four match types enter propDict; other special types are handled through
            // PlayAnim.
            if (allCardInfos[i].Type == CardType.MatchBackElimination ||
                allCardInfos[i].Type == CardType.MatchFrontElimination
                || allCardInfos[i].Type == CardType.SecondMatchBackElimination ||
                allCardInfos[i].Type == CardType.SecondMatchFrontElimination
            )
            {
                propDict.Add(i, allCardInfos[i].Type);
            }
        }

        // subHeadPos is read from subCardInfosHead, which is still the highest stock index at this
        // point.
        mainHeadPos = allCardInfos[mainCardStack.Peek()].LocalPosition;
        subHeadPos = allCardInfos[subCardInfosHead].LocalPosition;

        AddTooltipHighLight();

        // Both deal coroutines run at the same time; the overlay stays up until both finish.
        StartCoroutine(UpperCardAnimEnumerator(InDeal, animPath));
        StartCoroutine(SubAndMainCardAnimEnumerator());
    }

    private IEnumerator UpperCardAnimEnumerator(int[] InDeal, Dictionary<int, Vector3[]> InAnimPath)
    {
        SetShadowActivity(true);

        // Cards are dealt 0.05 s apart; for Levels 0, 0, 1 an extra 0.4 s pause follows the third
        // card, and a change is only checked from the third dealt card on.
        float maxTime = 0.8f;
        WaitForSeconds waitTime = new WaitForSeconds(0.05f);
        WaitForSeconds waitSecond = new WaitForSeconds(0.4f);
        int maxLength = 5;
        // Records up to five face-up SecondElimination cards so their appear animation plays once
        // the whole deal is done.
        int[] secondEliminations = new int[maxLength];
        int secondAppearCount = -1;
        int preValue = 0;
        int index = 0;
        for (int dealLength = InDeal.Length; preValue < dealLength; preValue++, index++)
        {
            int cardIndex = InDeal[preValue];
            Transform trans = allNodes[cardIndex].Trans;
            trans.SetSiblingIndex(allCardInfos[cardIndex].SiblingIndex);
            trans.DOLocalPath(InAnimPath[cardIndex], maxTime);
            trans.DOLocalRotateQuaternion(allCardInfos[cardIndex].LocalRotation, maxTime);

            if (allCardInfos[cardIndex].IsShow && allCardInfos[cardIndex].Type == CardType.SecondElimination)
            {
                secondEliminations[++secondAppearCount] = cardIndex;
            }

            yield return waitTime;

            if (preValue > 1 && allCardInfos[InDeal[preValue - 1]].Level != allCardInfos[cardIndex].Level)
            {
                yield return waitSecond;
            }
        }

        yield return waitSecond;
        for (int i = 0; i <= secondAppearCount; i++)
        {
            allNodes[secondEliminations[i]].PlayAnim(AnimClip.SecondAppear, false);
        }

        // Starts the appear or idle animations of face-up match cards after the deal has settled.
        foreach (KeyValuePair<int, CardType> keyValuePair in propDict)
        {
            if (!allCardInfos[keyValuePair.Key].IsShow)
            {
                continue;
            }

            switch (keyValuePair.Value)
            {
                case CardType.SecondElimination:
                    allNodes[keyValuePair.Key].PlayAnim(AnimClip.SecondAppear, false);
                    break;
                case CardType.MatchFrontElimination:
                    allNodes[keyValuePair.Key].PlayAnim(AnimClip.MatchMaleIdle, true);
                    break;
                case CardType.MatchBackElimination:
                    allNodes[keyValuePair.Key].PlayAnim(AnimClip.MatchFemaleIdle, true);
                    break;
                case CardType.SecondMatchFrontElimination:
                    allNodes[keyValuePair.Key].PlayAnim(AnimClip.SecondMatchFrontAppear, false);
                    break;
            }
        }

        SetShadowActivity(false);
    }
    
    private IEnumerator SubAndMainCardAnimEnumerator()
    {
        SetShadowActivity(true);
        float maxTime = 0.8f;
        WaitForSeconds waitTime = new WaitForSeconds(0.04f);
        int preValue = splitUpperAndSubIndex;
        // The bound maxIndex + 1 includes the main card, so it flies to the stock head with the
        // stock cards, 0.04 s apart.
        for (int maxIndex = splitSubAndMainIndex; preValue < maxIndex + 1; preValue++)
        {
            allNodes[preValue].Trans.DOLocalMove(subHeadPos, maxTime);
            yield return waitTime;
        }
        yield return new WaitForSeconds(maxTime);
        // The main card then flips from the stock head onto the main pile; turning off its raycast
        // keeps the main top from being tapped.
        yield return StartCoroutine(MoveAndRotateTransEnumerator(splitSubAndMainIndex));
        allNodes[splitSubAndMainIndex].RaycastEnable = false;
        SetShadowActivity(false);
    }

    private void ResetTransfromRoot()
    {
        // Destroying the root also destroys any card objects already under it; the parent
        // references are then looked up again on the new root.
        Destroy(cardParent.gameObject);
        cardParent = UGUITools.AddChild(cardsRootObject, cardTrans).transform;
        upperParent = cardParent.Find(UpperParentName);
        subParent = cardParent.Find(SubParentName);
        bombParent = cardParent.Find(BombParentName);
        mainParent = cardParent.Find(MainParentName);
    }
    
    #region 游戏过程控制
    
    // 卡牌点击逻辑
    public void OnClickCard(CardNodeTutorial InNode)
    {
        // Taps made with more than one finger are ignored.
        if (Input.touchCount > 1)
        {
            return;
        }

        // The node ignores raycasts while the tap is handled and is turned back on at the end of
        // this method.
        InNode.RaycastEnable = false;

        SetShadowActivity(true);

        if (InNode.Info.IsShow)
        {
            // Only face-up cards with no covering cards can be played.
            if (null == InNode.Info.UpperNodes || 0 == InNode.Info.UpperNodes.Count)
            {
                int peekIndex = mainCardStack.Peek(); // 获得当前主牌堆顶端对象的索引
                CardType currentType = InNode.Info.Type;
                CardType stackType = allCardInfos[peekIndex].Type;

                switch (currentType)
                {
                    case CardType.Normal: // 数值匹配
                        // A Normal card plays onto a Normal or TimeCard top when the values match;
                        // any other top except a joker makes it shake.
                        if ((CardType.Normal == stackType || CardType.TimeCard == stackType) &&
                            CardUtility.IsMatch(InNode.Card, allNodes[peekIndex].Card))
                        {
                            // Banner step 0 becomes text 1 on the first match; after the stock
                            // hint has set step 2, the next match shows text 3.
                            if (tutorialIndex == 0)
                            {
                                tutorialText.text = tutorialContent[1];
                            }else if (tutorialIndex == 2)
                            {
                                tutorialText.text = tutorialContent[3];
                            }

                            backStepCount++;
                            // 移动时更新连连看计数，超过3次播连击特效
                            continueTime++;
                            // The effect appears from the third play in a row on; for example
                            // continueTime 3 shows "3 streaks".
                            if (continueTime > 2)
                            {
                                StartCoroutine(ShowContinueEffect(InNode.Index));
                            }

                            // 当前节点失效
                            SubUpperCard(InNode.Index);

                            // 添加到主牌堆顶端
                            StackPush(InNode.Index);

                            // 更新连击内容，移动
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));

                            #region Achievement 连击成就
                            // Achievement 5 keeps the best streak and is written only when the
                            // current streak beats it.
                            AchievementData continueAchievementData = Framework.SQLite3.DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if(continueTime > continueAchievementData.Count)
                            {
                                continueAchievementData.Count = continueTime;
                                Framework.SQLite3.DynamicData.GetInstance().UpdateAchievementData(continueAchievementData, true);
                            }
                            #endregion

                            #region Audiio
                            // Streaks 1 to 9 pick their own sound; 10 and above keep Streaks10.
                            AudioName audioId = AudioName.Streaks10;
                            switch (continueTime)
                            {
                                case 1:
                                    audioId = AudioName.Streaks1;
                                    break;
                                case 2:
                                    audioId = AudioName.Streaks2;
                                    break;
                                case 3:
                                    audioId = AudioName.Streaks3;
                                    break;
                                case 4:
                                    audioId = AudioName.Streaks4;
                                    break;
                                case 5:
                                    audioId = AudioName.Streaks5;
                                    break;
                                case 6:
                                    audioId = AudioName.Streaks6;
                                    break;
                                case 7:
                                    audioId = AudioName.Streaks7;
                                    break;
                                case 8:
                                    audioId = AudioName.Streaks8;
                                    break;
                                case 9:
                                    audioId = AudioName.Streaks9;
                                    break;
                                default:
                                    break;
                            }

                            AudioManager.Instance.PlaySound(audioId);
                            #endregion
                        }
                        else if (CardType.AlmightyCard == stackType) // 万能卡
                        {
                            #region Achievement 使用万能卡成就
                            AchievementData IsUsedAlmightyCardAchievementData = Framework.SQLite3.DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            IsUsedAlmightyCardAchievementData.Count += 1;
                            Framework.SQLite3.DynamicData.GetInstance().UpdateAchievementData(IsUsedAlmightyCardAchievementData, true);
                            #endregion

                            // A joker top accepts any Normal card; undo is cleared because
                            // StackPush then discards the joker beneath the played card.
                            backStepCount = 0;
                            // 当前节点失效
                            SubUpperCard(InNode.Index);

                            // 添加到主牌堆顶端
                            StackPush(InNode.Index);

                            // 更新连击内容，移动
                            StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                        }
                        else
                        {
                            // A card that does not match shakes for 0.6 s and is put back to its
                            // stored rotation.
                            float time = 0.6f;
                            Vector3 shakeStrength = Vector3.forward * 30f;
                            InNode.RaycastEnable = false;
                            InNode.Trans.DOShakeRotation(time, shakeStrength, 12, 100f).OnComplete(() =>
                            {
                                InNode.Trans.localRotation = InNode.Info.LocalRotation;
                                InNode.RaycastEnable = true;
                            });
                            AudioManager.Instance.PlaySound(AudioName.CanNotRemove);
                        }

                        break;
                    case CardType.SecondElimination:
                        // && binds tighter than ||, so a joker top accepts any SecondElimination
                        // card, and a Normal or TimeCard top needs a value match.
                        if ((CardType.Normal == stackType || CardType.TimeCard == stackType) &&
                            CardUtility.IsMatch(InNode.Card, allNodes[peekIndex].Card) ||
                            CardType.AlmightyCard == stackType)
                        {
                            StartCoroutine(ClearSecondEliminationCardEnumerator(InNode));
                        }

                        break;
                    case CardType.MatchFrontElimination:
                    case CardType.MatchBackElimination:
                    {
                        // GetMatchIndex returns a visible partner of the matching type and removes
                        // it from propDict, or -1 when there is none.
                        int matchIndex = GetMatchIndex(allCardInfos[InNode.Index].Type);
                        if (-1 != matchIndex)
                        {
                            backStepCount = 0;
                            ClearUpMatchCards(matchIndex, InNode.Index);
                        }

                        break;
                    }
                    case CardType.SecondMatchFrontElimination:
                    case CardType.SecondMatchBackElimination:
                    {
                        int matchIndex = GetMatchIndex(currentType);
                        if (-1 != matchIndex)
                        {
                            backStepCount = 0;
                            // ClearUpSecondMatchCards takes the front card's index first, so the
                            // argument order depends on which half was tapped.
                            if (CardType.SecondMatchFrontElimination == currentType)
                            {
                                ClearUpSecondMatchCards(InNode.Index, matchIndex);
                            }
                            else
                            {
                                ClearUpSecondMatchCards(matchIndex, InNode.Index);
                            }
                        }

                        break;
                    }
                }
            }
        }
        else if (InNode.Index == subCardInfosHead || InNode.Trans.parent == subParent) // 指向副牌堆和打开时
        {
            AudioManager.Instance.PlaySound(AudioName.CardFlip);
            // The tapped card becomes the stock head even if it was not the current head.
            subCardInfosHead = InNode.Index;
            // 点击发牌中断连击
            InterruptAddScoreContinueTime();
            backStepCount++;
            
            // Shakes any playable card before the draw, as a hint that a play was possible.
            ShowTooltip();
            // 移动到主牌堆
            StartCoroutine(MoveSubToHeadEnumerator());
        }

        SetShadowActivity(false);

        InNode.RaycastEnable = true;
    }

    private void ResetTheRelationship(CardNodeTutorial InNode)
    {
        // Removes this card from each covered card's cover list; for example a card covered by 3
        // and 4 keeps [4] after 3 is played and is revealed once 4 is played too.
        CardInfo info = InNode.Info;
        if (null != info.SubNodes)
        {
            int maxCount;
            if (0 < (maxCount = info.SubNodes.Count))
            {
                List<int> subNodes = info.SubNodes;
                for (int index = 0; index < maxCount; index++)
                {
                    List<int> upperNodes = allCardInfos[subNodes[index]].UpperNodes; // 排除卡牌的父节点
                    upperNodes.Remove(InNode.Index); // 移除当前关联索引
                    if (upperNodes.Count == 0)
                    {
                        if (isNotUseShowAllCardProps)
                        {
                            StartCoroutine(TurnCardEnumerator(subNodes[index], true));
                        }
                        else
                        {
                            PlayAnim(subNodes[index]);
                            frontUpperCardDict.Add(subNodes[index], 0);
                            CheckMatchProps(subNodes[index]);
                        }
                    }
                }
            }
        }
    }

    private IEnumerator TurnCardEnumerator(int InIndex, bool InIsTurnBackcard)
    {
        SetShadowActivity(true);

        // The card turns 90 degrees on Y in 0.15 s, is replaced while edge-on so the swap cannot
        // be seen, then turns back in another 0.15 s.
        float halfTurnTime = 0.15f;

        CardNodeTutorial node = allNodes[InIndex];
        WaitForSeconds wait = new WaitForSeconds(halfTurnTime);
        Vector3 angle = node.Trans.localEulerAngles;

        node.Trans.DORotate(
            angle + Vector3.up * 90,
            halfTurnTime);
        yield return wait;
        node = TurnNode(InIndex);
        node.Trans.DORotate(angle, halfTurnTime);
        yield return wait;

        // Only a card turned face up becomes playable; when turning face down,
        // MoveHeadToUpperEnumerator removes it from the face-up set itself.
        if (InIsTurnBackcard)
        {
            frontUpperCardDict.Add(InIndex, 0);
            CheckMatchProps(InIndex);
        }

        AddTooltipHighLight(InIsTurnBackcard);

        PlayAnim(InIndex);

        SetShadowActivity(false);
    }

    private void PlayAnim(int InIndex)
    {
        CardType type = allCardInfos[InIndex].Type;
        switch (type)
        {
            case CardType.SecondElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondAppear, false);
                break;
            case CardType.MatchFrontElimination:
                allNodes[InIndex].PlayAnim(AnimClip.MatchMaleIdle, true);
                break;
            case CardType.MatchBackElimination:
                allNodes[InIndex].PlayAnim(AnimClip.MatchFemaleIdle, true);
                break;
            case CardType.SecondMatchFrontElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondMatchFrontAppear, false);
                break;
            case CardType.SecondMatchBackElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondMatchBackIdle, false);
                break;
            case CardType.GetCard:
                backStepCount = 0;
                // Deals the Num of the ItemSkill row looked up by that id, then draws one card
                // automatically through AddCardEnumerator.
                StartCoroutine(AddCardEnumerator(StaticData.Handle.SelectTByID<ItemSkill>(40000001).Num));
                break;
            case CardType.LaserGun:
                backStepCount = 0;
                break;
            case CardType.OpenBackAlmighty:
                // The open-back joker is a joker that also brings the level's extra cards.
                allCardInfos[InIndex].Type = CardType.AlmightyCard;
                StartCoroutine(AddCard(autoAddCardCount));
                // Falls through so the open-back joker also clears undo and plays the joker
                // animation.
                goto case CardType.AlmightyCard;
            case CardType.AlmightyCard:
                backStepCount = 0;
                allNodes[InIndex].PlayAnim(AnimClip.AlmightyAppear, true);
                break;
        }
    }

    private IEnumerator MoveSubToHeadEnumerator()
    {
        SetShadowActivity(true);

        if (allCardInfos[subCardInfosHead].Type == CardType.Normal)
        {
            // Only Normal cards lower the visible stock counter, matching the count set at the end
            // of InitData.
            usableCardNum--; // 说明这张牌可用
        }
        else
        {
            // For a non-Normal draw the buttons are shown when only one child remains under
            // subParent.
            SetEndGameAndMoreCardBtnActivity(1 == subParent.childCount);
        }

        if (mainCardStack.Count > 0)
        {
            if (allCardInfos[mainCardStack.Peek()].Type == CardType.AlmightyCard)
            {
                // A joker on top is destroyed before the next card covers it; undo then stays off
                // if the joker's index is at or below mainCardInfosHead and allows one step
                // otherwise.
                BackGameObjectToPool(mainCardStack.Peek());
                backStepCount = mainCardStack.Peek() <= mainCardInfosHead ? 0 : 1; // 如果万能卡是在打开状态就神马都不能回退。。
            }
        }        
        
        // 移动对象
        yield return StartCoroutine(MoveAndRotateTransEnumerator(subCardInfosHead));

        // Pushed after the flip finishes; StackPush also discards a GetCard, LaserGun or joker
        // that was on top.
        StackPush(subCardInfosHead);

        yield return null;

        PlayAnim(subCardInfosHead);
        // Moves the head down to the next stock card; undo and purchases can move it again.
        subCardInfosHead--;
        AddTooltipHighLight(true);

        yield return null;

        SetShadowActivity(false);
    }

    private IEnumerator MoveUpperToMainHeadEnumerator(CardNodeTutorial InNode)
    {
        float preTime = 0.3f;
        InNode.Trans.SetParent(mainParent);
        InNode.Trans.SetAsLastSibling();
        Transform trans = InNode.Trans;
        Vector3 target = mainHeadPos;
        // A card within 132 px horizontally slides straight in; farther cards also spin 360
        // degrees, clockwise or counter-clockwise by which side they start on.
        if (Mathf.Abs(trans.localPosition.x - target.x) < 132)
        {
            trans.DOLocalMove(target, preTime).SetEase(Ease.InBack);
        }
        else
        {
            float spinAngle = trans.localPosition.x >= target.x ? 360 : -360;
            trans.DOLocalMove(target, preTime).SetEase(Ease.InBack);
            trans.DOLocalRotate(Vector3.forward * spinAngle, preTime, RotateMode.FastBeyond360);
        }

        // After half the move, 0.15 s, the cards this one covered are released while it is still
        // flying.
        preTime *= 0.5f;
        yield return new WaitForSeconds(preTime);

        ResetTheRelationship(InNode);

        // The card is then set to the pose stored at mainCardInfosHead, the shared main-pile pose.
        CardInfo info = allCardInfos[mainCardInfosHead];
        trans.localPosition = info.LocalPosition;
        trans.localRotation = info.LocalRotation;
        trans.localScale = info.LocalScale;

        InNode.SetTooltipHighLightActive(false);
        AddTooltipHighLight();
    }

    private IEnumerator ClearSecondEliminationCardEnumerator(CardNodeTutorial InNode)
    {
        SetShadowActivity(true);
        float flyTime = 0.6f;
        WaitForSeconds wait = new WaitForSeconds(flyTime);
        // Achievement 6 counts every SecondElimination card cleared.
        AchievementData soulCountAchievementData = Framework.SQLite3.DynamicData.GetInstance().GetAchievementDataByIndex(6);
        soulCountAchievementData.Count += 1;
        Framework.SQLite3.DynamicData.GetInstance().UpdateAchievementData(soulCountAchievementData, true);

        backStepCount = 0;

        // The main top flies onto the tapped card, spinning 390 degrees in 0.6 s.
        int popIndex = StackPop(); // 获得当前主牌堆顶部索引
        CardNodeTutorial node = allNodes[popIndex];
        node.Trans.DOLocalMove(InNode.transform.localPosition, flyTime);
        node.Trans
            .DOLocalRotate(Vector3.forward * 390f, flyTime, RotateMode.FastBeyond360)
            .SetEase(Ease.InCubic);

        yield return wait;

        // The tapped card becomes Normal and stays on the table, so a SecondElimination card needs
        // two plays.
        poolItems[InNode.Index].ChangeType(CardType.Normal); // 变更对象类型
        Spine.TrackEntry trackEntry = InNode.PlayAnim(AnimClip.SecondDisappear, false); // 更新当前显示内容为正常卡牌，避免堆棧卡牌的spine动画影响
        if (null != trackEntry)
        {
            trackEntry.Complete += (TrackEntry) => { InNode.ChangeToNormal(CardType.Normal); };
        }
        else
        {
            InNode.ChangeToNormal(CardType.Normal);
        }

        // Waits the disappear animation's track time, or no time when no animation was returned.
        yield return new WaitForSeconds(null != trackEntry ? trackEntry.trackTime : 0f);

        Vector3 endPos = InNode.Trans.localPosition;

        // Within 264 px of the main pile the used top flies 1000 px up; otherwise it flies 960 px
        // sideways and 200 px up, for example x 300 against -90 goes to 1260.
        if (Mathf.Abs(endPos.x - mainHeadPos.x) < 264)
        {
            endPos.y = endPos.y + 1000;
        }
        else
        {
            float factorX = endPos.x >= mainHeadPos.x ? 960 : -960;
            endPos.x = endPos.x + factorX;
            endPos.y = endPos.y + 200;
        }

        node.Trans.DOLocalMove(endPos, flyTime);
        node.Trans.DOLocalRotate(Vector3.forward * 720, flyTime, RotateMode.FastBeyond360);

        yield return wait;

        BackGameObjectToPool(popIndex);

        // When the popped card was the last one on the main pile, a stock card is drawn at once so
        // a top always exists to match against.
        if (0 == mainCardStack.Count)
        {
            StartCoroutine(MoveSubToHeadEnumerator());
        }
        SetShadowActivity(false);
    }

    private IEnumerator ShowContinueEffect(int InIndex)
    {
        CardPoolItem baseItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.ContinueEffect);
        Transform pe = baseItem.Trans;
        // Singular only for 1; this method is only started from the third play in a row, so the
        // text reads "3 streaks" or more.
        pe.Find("Streak/streak").GetComponent<Text>().text = continueTime + " streak" + (continueTime == 1 ? "" : "s");
        pe.Find("Streak/Particle System").GetComponent<ParticleSystem>().Play();
        pe.Find("Streak").GetComponent<Animation>().Play("streak");

        UGUITools.AddChild(baseItem.GameObj, trans, allCardInfos[InIndex].LocalPosition, Vector3.one,
            Quaternion.identity, int.MinValue);
        yield return new WaitForSeconds(1f);

        MonoSingleton<CardPools>.Instance.BackGameObject(baseItem);
    }

    // 显示tooltip，tooltip尾部的固定显示
    private void ShowTooltip()
    {
        float shakeTime = 0.5f;
        Vector3 shakeStrength = Vector3.forward * 45f;
        if (mainCardStack.Count > 0)
        {
            int preIndex = mainCardStack.Peek();
            foreach (KeyValuePair<int, int> keyValuePair in frontUpperCardDict)
            {
                // Only Normal, SecondElimination and TimeCard cards can shake, and only when they
                // match the top or the top is a joker.
                if (CardType.Normal == allCardInfos[keyValuePair.Key].Type || CardType.SecondElimination == allCardInfos[keyValuePair.Key].Type || allCardInfos[keyValuePair.Key].Type == CardType.TimeCard)
                {
                    if (allCardInfos[preIndex].Type == CardType.AlmightyCard 
                        || CardUtility.IsMatch(allNodes[keyValuePair.Key].Card, allNodes[preIndex].Card))
                    {
                        //Cardnode store current card node trans
                        //Temp to store ref of current card node
                        CardNodeTutorial temp = allNodes[keyValuePair.Key];
                        temp.Trans.DOShakeRotation(shakeTime, shakeStrength, 10, 90f).OnComplete(()=>{temp.Trans.localRotation = temp.Info.LocalRotation; });
                    }
                }
            }
        }

        // Shakes each pair of uncovered face-up match cards whose types match each other.
        foreach (KeyValuePair<int, CardType> leftPair in propDict)
        {
            if (allCardInfos[leftPair.Key].IsShow)
            {
                if (null == allCardInfos[leftPair.Key].UpperNodes ||
                    0 == allCardInfos[leftPair.Key].UpperNodes.Count)
                {
                    foreach (KeyValuePair<int, CardType> rightPair in propDict)
                    {
                        if (leftPair.Key != rightPair.Key && allCardInfos[rightPair.Key].IsShow)
                        {
                            if (null == allCardInfos[rightPair.Key].UpperNodes ||
                                0 == allCardInfos[rightPair.Key].UpperNodes.Count)
                            {
                                if (CardUtility.IsMatch(allCardInfos[leftPair.Key].Type,
                                    allCardInfos[rightPair.Key].Type))
                                {
                                    CardNodeTutorial tempI = allNodes[leftPair.Key];
                                    tempI.Trans.DOShakeRotation(shakeTime, shakeStrength, 10, 90f).OnComplete(()=>{tempI.Trans.localRotation = tempI.Info.LocalRotation; });
                                    CardNodeTutorial tempJ = allNodes[rightPair.Key];
                                    tempJ.Trans.DOShakeRotation(shakeTime, shakeStrength, 10, 90f).OnComplete(()=>{tempJ.Trans.localRotation = tempJ.Info.LocalRotation; });
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // tooltip高亮
    private void AddTooltipHighLight(bool InIsTurnNewCard = false)
    {
        // Set so AddCard refreshes highlights from now on.
        isUseTooltipProps = true;
        
        if (mainCardStack.Count > 0)
        {
            bool addTooltop = true;
            CardNodeTutorial node = allNodes[mainCardStack.Peek()];
            foreach (KeyValuePair<int, int> keyValuePair in frontUpperCardDict)
            {
                // Each face-up table card is highlighted exactly when its value matches the top.
                bool isMatch = CardUtility.IsMatch(node.Card, allNodes[keyValuePair.Key].Card);
                if (isMatch)
                {
                    addTooltop = false;
                }

                allNodes[keyValuePair.Key].SetTooltipHighLightActive(isMatch);
            }

            // 如果是一张卡都没有匹配到，那么如果存在足够的翻牌，可以继续执行
            if (addTooltop)
            {
                // With no match, the stock hint is needed only while table cards remain and the
                // stock counter is non-zero.
                addTooltop = (0 != allUpperCardDict.Count || 0 != frontUpperCardDict.Count) && 0 != usableCardNum;
            }

            // The hint is created or raised only after a card was just turned, which is a draw or
            // an undo to the stock; in any other case an existing hint is destroyed.
            if (InIsTurnNewCard && addTooltop)
            {
                if (null == tooltipGameObj)
                {
                    if (tutorialIndex == 0)
                    {
                        // The first hint moves the banner to step 2, after which the next match
                        // shows the closing text.
                        tutorialIndex = 2;
                        tutorialText.text = tutorialContent[2];
                    }
                    
                    CardPoolItem baseItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                    tooltipGameObj = UGUITools.AddChild(baseItem.GameObj, subParent);
                    baseItem.Trans.localPosition = subHeadPos;
                }
                else
                {
                    tooltipGameObj.transform.SetAsLastSibling();
                }
            }
            else
            {
                if (null != tooltipGameObj)
                {
                    DestroyImmediate(tooltipGameObj);
                }
            }
        }
    }

    // 移除tooltip
    private void RemoveTooltipHighLight()
    {
        // Clears every face-up highlight without touching the stock hint.
        if (mainCardStack.Count > 0)
        {
            foreach (KeyValuePair<int, int> keyValuePair in frontUpperCardDict)
            {
                allNodes[keyValuePair.Key].SetTooltipHighLightActive(false);
            }
        }
    }

    // 点击按钮增加卡牌
    private void OnClickAddCardBtn()
    {
        AudioManager.Instance.PlaySound(AudioName.BTNClick);
        backStepCount = 0;

        // For example cost 100, interval 50 and threshold 200 on the fourth purchase give 250,
        // capped to 200.
        int cardCost = currentLevelData.ExtraCardCost + addCardTimes * currentLevelData.CostInterval;
        cardCost = cardCost <= currentLevelData.CostThreshold ? cardCost : currentLevelData.CostThreshold; // 增牌
        moreCardCosText.text = "FREE";
        string listenText;
        if (Player.Instance.Gold >= cardCost)
        {
            listenText = "AddCard";

            // Gold is taken before the cards are dealt; without enough gold the need-gold popup
            // opens instead.
            Player.Instance.Gold -= cardCost;

            addCardTimes++; // 增牌次数
            StartCoroutine(AddCard(addCardCount));
        }
        else
        {
            listenText = "PopNeedGold";
            
            Assets.Scripts.UIController.MainFrontController.Instance.PopNeedGold();
        }
        
        Assets.PeltaLor.Analysis.EventTracker.Instance()
            .Add("ButtonClick", "OnClickAddCardBtn")
            .Add("Status", listenText)
            .LogEvent("Tutorial");
    }
    
    private IEnumerator AddCard(int InAddCount)
    {
        Pause(true);
        SetShadowActivity(true);
        float dealTime = 0.3f;
        WaitForSeconds wait = new WaitForSeconds(dealTime);
        // One shuffled card value per new card.
        int[] cards = shuffle.GetCards(InAddCount);
        int maxCardsIndex = allCardInfos.Count;

        int preValue = 0;
        while (preValue < InAddCount)
        {
            // Each new card is a face-down Normal card built from the stock template and appended
            // after every existing index.
            allCardInfos.Add(new CardInfo(false, CardType.Normal, allCardInfos[splitUpperAndSubIndex]));
            poolItems.Add(CreateCardGameObject(subParent, CardType.BackCard, path[0],
                Vector3.one, new Quaternion(0, 0, 0.7f, 0.7f), int.MaxValue));
            allNodes.Add(poolItems[maxCardsIndex].TutorialNode);
            allNodes[maxCardsIndex].Init(maxCardsIndex, cards[preValue], allCardInfos[maxCardsIndex], this);
            allNodes[maxCardsIndex].Trans.DOLocalPath(path, dealTime, PathType.Linear, PathMode.Full3D, 10);
            allNodes[maxCardsIndex].Trans.DOLocalRotate(Vector3.zero, dealTime);
            AudioManager.Instance.PlaySound(AudioName.CardFlip);
            yield return wait;

            // The counter rises as each card lands, 0.3 s apart.
            usableCardNum++;
            maxCardsIndex++;
            preValue++;
        }

        // When head equals tail, the head jumps to the last appended card so the next draw takes a
        // new card.
        if (subCardInfosHead == subCardInfosTail)
        {
            subCardInfosHead = allCardInfos.Count - 1;
        }

        if (isUseTooltipProps)
        {
            AddTooltipHighLight();
        }
        SetShadowActivity(false);
        Pause(false);
    }

    // 回退
    private void GoBack()
    {
        // Each undo uses one step; the top's index tells whether it came from the table or from
        // the stock.
        if (0 < backStepCount)
        {
            backStepCount--;
            Assets.PeltaLor.Analysis.EventTracker.Instance()
                .Add("ButtonClick", "GoBack")
                .LogEvent("Tutorial");
            
            StartCoroutine(mainCardStack.Peek() < splitUpperAndSubIndex ? MoveHeadToUpperEnumerator() : MoveHeadToSubEnumerator());
        }
    }

    private IEnumerator MoveHeadToSubEnumerator()
    {
        SetShadowActivity(true);
        float halfTurnTime = 0.25f;
        
        AudioManager.Instance.PlaySound(AudioName.CoinsBuyBTN);
        // Returning a drawn card gives one stock card back to the counter.
        usableCardNum++;

        int popValue = StackPop();
        RectTransform trans = allNodes[popValue].RectTrans;
        // Pivot at the left edge middle, so the card hinges on that edge while it turns and moves
        // to the midpoint between the two piles.
        trans.ResetPivot(Vector2.up * 0.5f);
        float middleX = (mainHeadPos.x + subHeadPos.x) * 0.5f;
        WaitForSeconds wait = new WaitForSeconds(halfTurnTime);
        trans.DORotate(Vector3.up * 90f, halfTurnTime, RotateMode.FastBeyond360);
        trans.DOLocalMoveX(middleX, halfTurnTime);

        yield return wait;

        // Replaced with a back-facing card while edge-on, then moved under subParent so a tap
        // there draws it again.
        CardNodeTutorial node = TurnNode(popValue);

        trans = node.RectTrans;
        trans.SetParent(subParent);
        trans.DORotate(Vector3.zero, halfTurnTime, RotateMode.FastBeyond360);
        trans.DOLocalMoveX(subHeadPos.x, halfTurnTime);

        yield return wait;

        trans.ResetPivot(Vector2.one * 0.5f);
        node.RaycastEnable = true;
        AddTooltipHighLight(true);
        SetShadowActivity(false);
    }

    private IEnumerator MoveHeadToUpperEnumerator()
    {
        SetShadowActivity(true);
        float mainToSubFactor = 0.3f;
        // The popped card covers its covered cards again: face-up ones flip down one at a time and
        // leave the face-up set.
        int topValue = StackPop();
        CardInfo topValueInfo = allCardInfos[topValue];
        if (null != topValueInfo.SubNodes)
        {
            for (int i = 0; i < topValueInfo.SubNodes.Count; i++)
            {
                if (isNotUseShowAllCardProps && allCardInfos[topValueInfo.SubNodes[i]].IsShow)
                {
                    yield return StartCoroutine(TurnCardEnumerator(topValueInfo.SubNodes[i], false));
                }

                allCardInfos[topValueInfo.SubNodes[i]].UpperNodes.Add(topValue);
                frontUpperCardDict.Remove(topValueInfo.SubNodes[i]);
            }
        }

        allNodes[topValue].RectTrans
            .DORotateQuaternion(topValueInfo.LocalRotation, mainToSubFactor)
            .SetEase(Ease.InQuart);
        allNodes[topValue].RectTrans
            .DOLocalMove(topValueInfo.LocalPosition, mainToSubFactor)
            .SetEase(Ease.InBack)
            .OnComplete(() => { allNodes[topValue].Trans.SetParent(upperParent); });

        // Back in both table sets, so it counts as a face-up table card again.
        AddUpperCard(topValue);

        yield return new WaitForSeconds(mainToSubFactor);
        allNodes[topValue].RaycastEnable = true;
        AddTooltipHighLight();
        SetShadowActivity(false);
    }

    private void ShowBomb()
    {
        // A bomb appears only while bombs remain and the stock holds cards.
        if (leftBombCount > 0 && subCardInfosTail <= subCardInfosHead)
        {
            isBombUseful = true;
            if (null == bombGameObj)
            {
                // Placed 105 px above the lowest remaining stock card, which the bomb later
                // destroys first.
                bombGameObj = UGUITools.AddChild(bombObject, bombParent,
                    allNodes[subCardInfosTail].Trans.localPosition + 105 * Vector3.up, Vector3.one,
                    Quaternion.identity, int.MinValue);
                bombTimerImg = bombGameObj.transform.Find("Timer").GetComponent<Image>();
            }
            else
            {
                bombGameObj.SetActive(true);
            }

            bombCoroutine = StartCoroutine(BombTimerEnumerator(bombTime, bombTimerImg));

            leftBombCount--;
            
            Assets.PeltaLor.Analysis.EventTracker.Instance()
                .Add("ButtonClick", "ShowBomb")
                .LogEvent("Tutorial");
        }
    }

    private IEnumerator BombTimerEnumerator(int InTime, Image InImg)
    {
        
        WaitForSeconds waitSecond = new WaitForSeconds(1f);
        float curValue = 1f;
        // For InTime 5 the fill shows 1, 0.8, 0.6, 0.4 and 0.2, one second apart, before the loop
        // ends.
        float minusValue = curValue / InTime;

        while (curValue > 0 && isBombUseful)
        {
            InImg.fillAmount = curValue;
            curValue -= minusValue;
            yield return waitSecond;
        }

        InImg.fillAmount = 0f;

        // Ignites only when the countdown was not stopped by isBombUseful turning false.
        if (isBombUseful)
        {
            StartCoroutine(IgniteTheBombEnumerator());
        }
    }

    private void RemoveAllBomb()
    {
        if (null != bombCoroutine)
        {
            StopCoroutine(bombCoroutine);
        }

        // Called when the stock counter reaches 0 with table cards left and on a win; it also
        // clears undo and uses up every remaining bomb.
        backStepCount = 0;

        isBombUseful = false;

        if (null != bombGameObj)
        {
            Destroy(bombGameObj);
        }

        leftBombCount = 0;
    }

    private IEnumerator IgniteTheBombEnumerator()
    {
        SetShadowActivity(true);

        float preTime = 0.3f;
        WaitForSeconds wait = new WaitForSeconds(preTime);
        int preValue = subCardInfosTail;

        // Destroys up to bombEnergy cards from the tail upward, 0.3 s apart; with energy 3, tail
        // 20 and head 21 only cards 20 and 21 go.
        for (int index = 0; index < bombEnergy && preValue <= subCardInfosHead; index++)
        {
            if (allCardInfos[preValue].Type == CardType.Normal)
            {
                // Normal cards lower the stock counter as they are destroyed, so a bomb can empty
                // it.
                usableCardNum--;
            }

            Object.DestroyImmediate(allNodes[preValue].gameObject);

            yield return wait;
            preValue++;
        }

        // The tail moves past all bombEnergy slots, whatever number was destroyed.
        subCardInfosTail = subCardInfosTail + bombEnergy;

        if (0 == leftBombCount)
        {
            Object.Destroy(bombGameObj);
        }
        else
        {
            // The next bomb appears after one second, called by method name through Invoke.
            Invoke("ShowBomb", 1f);
        }

        SetShadowActivity(false);
    }

    private IEnumerator GameOverEnumerator(bool InIsSucceed)
    {
        if (InIsSucceed)
        {
            SetShadowActivity(true);
            yield return new WaitForSeconds(0.6f);

            RemoveAllBomb();
            
            // Card scoring runs alongside time scoring, which runs only when the level has a
            // countdown; both finish before the main pile is cleared.
            Coroutine coroutine = StartCoroutine(CalculateCardScoreWhenSuccessEnumerator());
            if (0 != leftLevelTime)
            {
                yield return StartCoroutine(CalculateTimeScoreWhenSuccessEnumerator());
            }

            yield return coroutine;
           
            SetEndGameAndMoreCardBtnActivity(false);

            backStepCount = 0;
            // Destroys every main-pile card before the result is reported and the lobby loads.
            while (mainCardStack.Count > 0)
            {
                int popIndex = mainCardStack.Pop();
                BackGameObjectToPool(popIndex);
            }

            yield return null;
            
            SetShadowActivity(false);
            GameOverCallback(true, usableCardNum, allUpperCardDict.Count,"Win");
            
            Assets.PeltaLor.Analysis.EventTracker.Instance().LogEvent("Funel_PassTutorial");
            Assets.Scripts.Utils.GameSceneManager.Instance.LoadScene(Assets.Scripts.define.Constants.Scene.Lobby);
        }
        else
        {
            Assets.PeltaLor.Analysis.EventTracker.Instance().LogEvent("Funel_FailTutorial");
            GameOverCallback(true, usableCardNum, allUpperCardDict.Count,"Fail");
            Assets.Scripts.Utils.GameSceneManager.Instance.LoadScene(Assets.Scripts.define.Constants.Scene.Lobby);
            Debug.LogError("Game Over");
        }

        Debug.LogError("---------Gameover play");
        // Both outcomes end by calling ShowAdsInterstitial on the shared utility instance.
        GalriTraUtils.THIS.ShowAdsInterstitial();

        yield break;
    }

    private void InterruptAddScoreContinueTime()
    {
        continueTime = 0;
    }

    private IEnumerator CalculateCardScoreWhenSuccessEnumerator()
    {
        yield break;
    }

    private IEnumerator CalculateTimeScoreWhenSuccessEnumerator()
    {
        yield break;
    }

    public void Pause(bool InPause)
    {
    }

    private IEnumerator AddCardEnumerator(int InAddCount)
    {
        // Deals the cards, then draws one of them onto the main pile without a tap.
        SetShadowActivity(true);
        yield return StartCoroutine(AddCard(InAddCount));
        StartCoroutine(MoveSubToHeadEnumerator());
        SetShadowActivity(false);
    }

    private IEnumerator MoveAndRotateTransEnumerator(int InIndex)
    {
        CardNodeTutorial node = allNodes[InIndex];
        float halfTurnTime = 0.15f;
        RectTransform rect = node.RectTrans;
        // Pivot at the right edge: the card slides to the midpoint between the piles while turning
        // to -90 degrees on Y.
        rect.ResetPivot(new Vector2(1f, 0.5f));
        WaitForSeconds wait = new WaitForSeconds(halfTurnTime);
        rect.DOLocalMoveX((mainHeadPos.x + subHeadPos.x) * 0.5f, halfTurnTime);
        rect.DORotate(Vector3.down * 90, halfTurnTime);
        yield return wait;
        // The face-up replacement swings in on its left edge, landing 66 px left of mainHeadPos.x.
        node = TurnNode(InIndex);

        rect = node.RectTrans;
        rect.SetParent(mainParent);
        rect.SetAsLastSibling();
        rect.pivot = new Vector2(0f, 0.5f); // left pivot
        rect.DOLocalMoveX(mainHeadPos.x - 66, halfTurnTime);
        rect.DORotate(Vector3.zero, halfTurnTime);

        yield return wait;

        // The pivot goes back to the centre so later moves and rotations act around the middle.
        rect.ResetPivot(Vector2.one * 0.5f);
    }

    #endregion

    // 打乱道具卡索引
    private int[] RandomPropsIndex(int InCount, int InTailIndex, int InHeadIndex)
    {
        int[] resultArray = null;
        if (InCount > 0)
        {
            resultArray = new int[InCount];
            // Splits the stock range into equal bands, one joker per band; for count 2, tail 20
            // and head 31 the width is 5.
            int bandWidth = (InHeadIndex - InTailIndex) / InCount;
            for (int i = 0; i < InCount; i++)
            {
                // Random.Range with ints excludes the maximum, so in the example the first joker
                // lands in 20 to 23 and the second in 25 to 28.
                resultArray[i] = UnityEngine.Random.Range(InTailIndex + i * bandWidth, InTailIndex + (i + 1) * bandWidth - 1);
                for (int j = 0; j < i; j++)
                {
                    if (resultArray[j] == resultArray[i])
                    {
                        // On a duplicate the same slot is drawn again.
                        i--;
                        break;
                    }
                }
            }

            // Ascending sort so CreateNode meets the joker indices in the order it walks the
            // cards.
            for (int i = 0; i < InCount; i++)
            {
                for (int j = i; j < InCount; j++)
                {
                    if (resultArray[i] > resultArray[j])
                    {
                        int index = resultArray[i];
                        resultArray[i] = resultArray[j];
                        resultArray[j] = index;
                    }
                }
            }
        }

        return resultArray;
    }

    // 获得匹配的3/4消除类型节点索引
    private int GetMatchIndex(CardType InType)
    {
        int result = -1;
        // Returns the first visible propDict entry whose type matches, removing it so it cannot be
        // matched twice.
        foreach (KeyValuePair<int, CardType> keyValuePair in propDict)
        {
            if (allCardInfos[keyValuePair.Key].IsShow && CardUtility.IsMatch(InType, allCardInfos[keyValuePair.Key].Type))
            {
                result = keyValuePair.Key;
                break;
            }
        }

        if (result != -1)
        {
            propDict.Remove(result);
        }

        return result;
    }

    // 消除匹配的3/4消除类型节点
    private void ClearUpMatchCards(int InFrontIndex, int InBackIndex)
    {
        Debug.LogError(InFrontIndex + "<>" + InBackIndex);

        #region 成就 互率道具成就
        // Achievement 7 counts cleared match pairs.
        AchievementData compeletePairAchievementdata = Framework.SQLite3.DynamicData.GetInstance().GetAchievementDataByIndex(7);
        compeletePairAchievementdata.Count += 1;
        Framework.SQLite3.DynamicData.GetInstance().UpdateAchievementData(compeletePairAchievementdata, true);
        #endregion
        
        // Both cards leave propDict and the table sets at once, which can start the win sequence
        // before the animations end.
        if (propDict.ContainsKey(InFrontIndex))
        {
            propDict.Remove(InFrontIndex);
        }

        SubUpperCard(InFrontIndex);

        if (propDict.ContainsKey(InBackIndex))
        {
            propDict.Remove(InBackIndex);
        }

        SubUpperCard(InBackIndex);

        // Each card is destroyed and releases the cards it covered only when its animation
        // completes.
        allNodes[InFrontIndex].PlayAnim(AnimClip.MatchMakeLove, false).Complete += (TrackEntry) =>
        {
            BackGameObjectToPool(InFrontIndex);
            ResetTheRelationship(allNodes[InFrontIndex]);
        };
        allNodes[InBackIndex].PlayAnim(AnimClip.MatchMakeLove, false).Complete += (TrackEntry) =>
        {
            BackGameObjectToPool(InBackIndex);
            ResetTheRelationship(allNodes[InBackIndex]);
        };
    }

    private void ClearUpSecondMatchCards(int InFrontIndex, int InBackIndex)
    {
        #region 成就 双重互锁成就
        AchievementData doubleCompeletePairAchievementdata = Framework.SQLite3.DynamicData.GetInstance().GetAchievementDataByIndex(8);
        doubleCompeletePairAchievementdata.Count += 1;
        Framework.SQLite3.DynamicData.GetInstance().UpdateAchievementData(doubleCompeletePairAchievementdata, true);
        #endregion
        
        // The back card clears first; when its animation ends it leaves the table and releases its
        // covered cards, and only then does the front card animate.
        allNodes[InBackIndex].PlayAnim(AnimClip.SecondMatchBackEliminate, false).Complete += (TrackEntry) =>
        {
            propDict.Remove(InBackIndex);
            SubUpperCard(InBackIndex);

            BackGameObjectToPool(InBackIndex);
            ResetTheRelationship(allNodes[InBackIndex]);

            allNodes[InFrontIndex].PlayAnim(AnimClip.SecondMatchFrontEliminate, false).Complete += (TrackEntryFront) =>
            {
                propDict.Remove(InFrontIndex);

                // The front card is not removed from the table sets; it stays as a Normal card
                // that still has to be played.
                poolItems[InFrontIndex].ChangeType(CardType.Normal);
                allNodes[InFrontIndex].ChangeToNormal(CardType.Normal);
            };
        };
    }

    // 匹配检查
    private void CheckMatchProps(int InIndex)
    {
        CardType type = allCardInfos[InIndex].Type;
        // Plain card types need no partner, so nothing happens for them.
        if (type == CardType.TimeCard || type == CardType.AddNumCard || type == CardType.SubNumCard || CardType.Normal == type ||
            CardType.SecondElimination == type)
        {
            return;
        }
        else
        {
            if (CardType.MatchBackElimination == type && isUseClearAllMatchProp) // 引爆按钮点击后，女性道具类型
            {
                RemovePropCard(InIndex);
                ResetTheRelationship(allNodes[InIndex]);
            }
            else
            {
                // A match card stays only while propDict still holds a type that matches it;
                // otherwise it is removed and the cards it covered are released.
                foreach (KeyValuePair<int, CardType> keyValuePair in propDict)
                {
                    if (CardUtility.IsMatch(allCardInfos[InIndex].Type, keyValuePair.Value))
                    {
                        return;
                    }
                }

                RemovePropCard(InIndex);
                ResetTheRelationship(allNodes[InIndex]);
            }
        }
    }

    // 引爆按钮增加检查点
    private void CheckAllMatchProps()
    {
        // Collects the visible entries first, because RemovePropCard changes propDict and it
        // cannot be changed while it is enumerated.
        List<int> indices = new List<int>();
        foreach (KeyValuePair<int, CardType> keyValuePair in propDict)
        {
            if (allCardInfos[keyValuePair.Key].IsShow)
            {
                indices.Add(keyValuePair.Key);
            }
        }

        int maxCount = indices.Count;
        for (int i = 0; i < maxCount; i++)
        {
            if (allCardInfos[indices[i]].Type == CardType.MatchBackElimination && isUseClearAllMatchProp)
            {
                RemovePropCard(indices[i]);
            }
            else
            {
                bool result = true;
                foreach (KeyValuePair<int, CardType> pair in propDict)
                {
                    if (CardUtility.IsMatch(allCardInfos[indices[i]].Type, pair.Value))
                    {
                        result = false;
                        break;
                    }
                }

                if (result)
                {
                    RemovePropCard(indices[i]);
                }
            }
        }
    }

    // 移除已经匹配的道具卡
    private void RemovePropCard(int InIndex)
    {
        // Removing the last table card here also starts the win sequence through SubUpperCard.
        propDict.Remove(InIndex);
        SubUpperCard(InIndex);
        BackGameObjectToPool(InIndex);
    }

    // 外观修改
    private void OnCardFrontChanged(object InOld, object InNew)
    {
        // Front changes restyle the face-up cards with the new Type; back changes swap the back
        // sprite.
        Type = CardUtility.ConvertIdToObjectType(InNew.ToString());
        DressUp(false, 0);
    }

    private void OnCardBackChanged(object InOld, object InNew)
    {
        DressUp(true, Convert.ToInt32(InNew));
    }

    private void DressUp(bool InIsBack, int InID)
    {
        if (InIsBack)
        {
            // The sprite name comes from the item's Icon field under Texture/Card.
            Sprite newSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(InID).Icon);

            foreach (var t in poolItems)
            {
                if (CardType.BackCard == t.Type)
                {
                    t.ChangeBackground(newSprite);
                }
            }
        }
        else
        {
            int count = allNodes.Count;
            for (int i = 0; i < count; i++)
            {
                if (allCardInfos[i].IsShow)
                {
                    // Only face-up Normal and SecondElimination cards show a card face that
                    // follows Type.
                    if (allCardInfos[i].Type == CardType.Normal || allCardInfos[i].Type == CardType.SecondElimination)
                    {
                        allNodes[i].SetDetails(Type);
                    }
                }
            }
        }
    }

    private void GameOverCallback(bool inIsSucceed, int inLeftCardNum, int inLeftUpperCardNum,string finishType)
    {
        #region Sta玩家游戏状态
        
        TimeSpan nowTime  = new TimeSpan(DateTime.Now.Ticks);
        TimeSpan oldTime  = new TimeSpan(long.Parse(LocalDynamicData.GetInstance().TimeCost));        
        float consumingTime;
      
            // Elapsed time since InitData, rounded to two decimals; for example 125,000,000 ticks
            // give 12.5 s.
            TimeSpan currentTime = nowTime.Subtract(oldTime).Duration();

            //consumingTime (s) .
            consumingTime = (float)Math.Round(currentTime.TotalSeconds, 2);
            Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGuide(finishType,inLeftCardNum+"",inLeftUpperCardNum+"");
            Assets.PeltaLor.Analysis.EventTracker.Instance()
            .Add("time", consumingTime+"")
            .Add("finish", inIsSucceed?1:0)
            .Add("finishType", finishType)
            .Add("cardNum", inLeftCardNum+"")
            .Add("UpperCardNum", inLeftUpperCardNum+"")
            .LogEvent("Tutorial");
        
        #endregion
    }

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

        // Game won once no table card is left in either set.
        if (0 == allUpperCardDict.Count && 0 == frontUpperCardDict.Count)
        {
            StartCoroutine(GameOverEnumerator(true));
        }
    }

    private void AddUpperCard(int InIndex)
    {
        // Checks keep AddUpperCard safe to call for a card already in a set.
        if (!allUpperCardDict.ContainsKey(InIndex))
        {
            allUpperCardDict.Add(InIndex, 0);
        }

        if (!frontUpperCardDict.ContainsKey(InIndex))
        {
            frontUpperCardDict.Add(InIndex, 0);
        }
    }

    private void StackPush(int InIndex)
    {
        // Stacking on an existing top turns off the new card's raycast; a GetCard, LaserGun or
        // joker top is popped and destroyed instead of being covered.
        if (mainCardStack.Count > 0)
        {
            allNodes[InIndex].RaycastEnable = false;
            int peekIndex = mainCardStack.Peek();
            CardType type = allNodes[peekIndex].Info.Type;
            if (CardType.GetCard == type || CardType.LaserGun == type || CardType.AlmightyCard == type)
            {
                BackGameObjectToPool(mainCardStack.Pop());
            }
        }

        mainCardStack.Push(InIndex);
    }

    private int StackPop()
    {
        // Returns -1 when the main pile is empty.
        int result = -1;
        if (mainCardStack.Count > 0)
        {
            result = mainCardStack.Pop();
        }

        return result;
    }

    private void SetShadowActivity(bool InActivity)
    {
        if (InActivity)
        {
            // For example a coroutine adds 1 and OnClickCard adds 1 then removes 1, so the overlay
            // stays until the coroutine ends.
            shadowCount++;
        }
        else
        {
            shadowCount--;
        }

        shadowGameObj.SetActive(0 != shadowCount);
    }

    private void SetEndGameAndMoreCardBtnActivity(bool InActivity)
    {
        if (InActivity)
        {
            int cardCost = currentLevelData.ExtraCardCost + addCardTimes * currentLevelData.CostInterval;
            cardCost = cardCost <= currentLevelData.CostThreshold ? cardCost : currentLevelData.CostThreshold;
            // Shows the next purchase price, with the same cap as OnClickAddCardBtn, or FREE when
            // it is 0.
            moreCardCosText.text = 0 != cardCost ? cardCost.ToString() : "FREE";
        }

        moreCardGameObj.SetActive(InActivity);
        endGameObj.SetActive(InActivity);
    }

    private CardNodeTutorial TurnNode(int InIndex)
    {
        CardNodeTutorial node = allNodes[InIndex];
        // Flips IsShow and builds a face or back object with the same parent, pose and sibling
        // slot; the old object is destroyed through poolItems before that entry is replaced.
        node.Info.IsShow = !node.Info.IsShow;
        CardPoolItem item = CreateCardGameObject(node.Trans.parent, node.Info.IsShow ? CardType.Normal : CardType.BackCard,
            node.Trans.localPosition, node.Trans.localScale, node.Trans.localRotation, node.Trans.GetSiblingIndex());
        allNodes[InIndex] = item.TutorialNode;
        allNodes[InIndex].Init(node.Index, node.CardNum, node.Info, this);
        BackGameObjectToPool(InIndex);
        poolItems[InIndex] = item;
        return allNodes[InIndex];
    }

    private void SwapNode(CardNode InNode1, CardNode InNode2)
    {
        // Swaps card number, value and suit between two nodes through SwapCardNum.
        int cardNum = InNode1.CardNum;
        int card = InNode1.Card;
        CardSuit suit = InNode1.Suit;
        InNode1.SwapCardNum(InNode2.CardNum, InNode2.Card, InNode2.Suit);
        InNode2.SwapCardNum(cardNum, card, suit);
    }

    private void MoveNode(Transform InParent, Transform InTrans, CardInfo InInfo, bool IsTop)
    {
        // Reparents only when needed, applies the stored pose, and orders it first (drawn beneath
        // its siblings) when IsTop is set, otherwise last.
        if (InTrans.parent != InParent)
        {
            InTrans.SetParent(InParent);
        }

        InTrans.localPosition = InInfo.LocalPosition;
        InTrans.localRotation = InInfo.LocalRotation;
        InTrans.localScale = InInfo.LocalScale;
        if (IsTop)
        {
            InTrans.SetAsFirstSibling();
        }
        else
        {
            InTrans.SetAsLastSibling();
        }
    }

    private CardPoolItem CreateCardGameObject(Transform InParent, CardType InType, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InSiblingIndex = -1)
    {
        // Takes an item from CardPools, places it under InParent and adds a CardNodeTutorial the
        // first time that item is used.
        CardPoolItem item = MonoSingleton<CardPools>.Instance.GetPoolItem(InType);
        UGUITools.AddChild(item.GameObj, InParent, InPos, InScale, InRotation, InSiblingIndex);
        if (null == item.TutorialNode)
        {
            item.TutorialNode = item.GameObj.AddComponent<CardNodeTutorial>();
        }

        return item;
    }

    private void BackGameObjectToPool(int InIndex, Action<CardPoolItem> InAction = null)
    {
        // Calls InAction with null when given, then destroys the card's object at once instead of
        // returning it to CardPools.
        if (null != InAction)
        {
            InAction(null);
        }

        Object.DestroyImmediate(poolItems[InIndex].GameObj);
    }

    private Vector3[] CalcutePos(Vector3 InEndPos)
    {
        Vector3[] result = new Vector3[4];
        Vector3 startPos = InEndPos;
        // The start height is 1080 - endY in both branches: endY -200 starts at 1280 and endY 100
        // at 980, while x is fixed at -1100.
        startPos.y += InEndPos.y <= 0f ? 1080f - 2f * InEndPos.y : 2f * (540f - InEndPos.y);
        startPos.x = -1100f;
        // Control point left of the screen, then an aligned point at the card's height, so the
        // cubic curve enters from the left and ends on the card's slot.
        Vector3 controlPos = new Vector3(-1100f, 540f, 0f);
        Vector3 alignPos = InEndPos;
        alignPos.x = -1100f;
        result[0] = startPos;
        result[1] = controlPos;
        result[2] = alignPos;
        result[3] = InEndPos;
        return result;
    }
    #endregion
}
