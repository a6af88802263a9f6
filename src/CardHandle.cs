/*
 * Sets up and runs one card level. Start polls until AstarPath.active exists and then calls
 * InidScene, which picks the level id, wires the buttons and decides whether the rabbit and
 * laser-gun props are on. InitData then runs, either at once or after a guide camera animation
 * through InitBottomState. InitData resets state, loads the level layout, computes the index
 * ranges of the upper, sub and main piles, and calls CreateNode. CreateNode fills allCardInfos,
 * allNodes and poolItems, which share the same index per card, and starts the deal coroutines. The
 * private property setters push each new value to the UI text and to dynamicTrigger, so those
 * fields are changed through the properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Card.UI;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using Pathfinding;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// 卡片主类
/// </summary>
public partial class CardHandle : MonoBehaviour {
    /// <summary>
    /// 游戏结束回调，参数0：胜利状态，1：完成星级，2：总共星级
    /// </summary>
    public static Action<bool, int, int> GameOverCallback;
    /// <summary>
    /// 上层卡牌数量变化回调
    /// </summary>
    public Action<int> OnUpperCardCountChange;
    /// <summary>
    /// 副堆卡牌数量变化回调
    /// </summary>
    public Action<int> OnSubCardCountChange;
    /// <summary>
    /// 实例
    /// </summary>
    private static CardHandle instance;
    /// <summary>
    /// 上层卡池Root物体
    /// </summary>
    private const string CardParentName = "CardsRoot";
    /// <summary>
    /// 上层卡池挂载点名称
    /// </summary>
    private const string UpperParentName = "Upper";
    /// <summary>
    /// 副堆挂载点名称
    /// </summary>
    private const string SubParentName = "Sub";
    /// <summary>
    /// 炸弹挂载点名称
    /// </summary>
    private const string BombParentName = "Bomb";
    /// <summary>
    /// 主堆挂载点名称
    /// </summary>
    private const string MainParentName = "Main";
    /// <summary>
    /// 连击时间
    /// </summary>
    private int continueTime;
    /// <summary>
    /// MainUI
    /// </summary>
    private MainUI mainUI;
    /// <summary>
    /// 是否使用了摄像头减速
    /// </summary>
    private bool isBulletTimeBegan;
    /// <summary>
    /// 卡池对象
    /// </summary>
    private Transform cardParent;
    /// <summary>
    /// 上层卡池挂载点
    /// </summary>
    private Transform upperParent;
    /// <summary>
    /// 副堆挂载点
    /// </summary>
    private Transform subParent;
    /// <summary>
    /// 炸弹挂载点
    /// </summary>
    private Transform bombParent;
    /// <summary>
    /// 主堆挂载点
    /// </summary>
    private Transform mainParent;
    /// <summary>
    /// 左边UI上层Canvas
    /// </summary>
    private Transform topCanvas;
    /// <summary>
    /// 卡片Root物体
    /// </summary>
    private UnityEngine.Object cardsRootObject;
    /// <summary>
    /// 炸弹
    /// </summary>
    private UnityEngine.Object bombObject;
    /// <summary>
    /// 副堆上覆盖在卡片之上的UI文本
    /// </summary>
    private Text subCardNumText;
    /// <summary>
    /// transform
    /// </summary>
    private Transform trans;
    /// <summary>
    /// 卡池挂载点的transform
    /// </summary>
    private Transform cardTrans;
    /// <summary>
    /// UI的显示在卡片之上的Canvas
    /// </summary>
    private Transform uiAboveTheCard;
    /// <summary>
    /// 烘托背影的UI的Canvas
    /// </summary>
    private Canvas shadowCanvas;
    /// <summary>
    /// 后退按钮
    /// </summary>
    private GameObject backBtn;
    /// <summary>
    /// 背景遮罩
    /// </summary>
    private GameObject shadowGameObj;
    /// <summary>
    /// 后退按钮上剩余花费数值文本
    /// </summary>
    private Text backCostText;
    /// <summary>
    /// 结束按钮
    /// </summary>
    private GameObject endGameObj;
    /// <summary>
    /// 增补卡片按钮
    /// </summary>
    private GameObject moreCardGameObj;
    /// <summary>
    /// 增补卡片按钮上剩余花费数值文本
    /// </summary>
    private Text moreCardCosText;
    /// <summary>
    /// 动态卡池
    /// </summary>
    private DynamicAlgorithm dynamicAlgorithm;
    /// <summary>
    /// 动态卡池触发器
    /// </summary>
    private DynamicTrigger dynamicTrigger;
    /// <summary>
    /// 上层所有卡牌的数据集合
    /// </summary>
    private List<CardInfo> allCardInfos;
    /// <summary>
    /// 上层所有卡牌的节点集合
    /// </summary>
    private List<CardNode> allNodes;
    /// <summary>
    /// 上层所有卡牌的实例化对象集合
    /// </summary>
    private List<CardPoolItem> poolItems;
    /// <summary>
    /// 主堆中只翻开的卡牌节点堆栈
    /// </summary>
    private Stack<int> mainCardStack;
    /// <summary>
    /// 上层正面初始卡牌字典资源
    /// </summary>
    private Dictionary<int, int> frontUpperCardDict;
    /// <summary>
    /// 上层所有卡牌字典资源
    /// </summary>
    private Dictionary<int, int> allUpperCardDict;
    /// <summary>
    /// 所有道具类别
    /// </summary>
    private Dictionary<int, CardType> propDict;
    /// <summary>
    /// 主堆起始坐标
    /// </summary>
    private Vector3 mainHeadPos;
    /// <summary>
    /// 副堆起始坐标
    /// </summary>
    private Vector3 subHeadPos;
    /// <summary>
    /// 动态难度关卡信息
    /// </summary>
    private LevelInfo levelInfo;
    /// <summary>
    /// 上层卡牌与副堆卡牌分割索引
    /// </summary>
    private int splitUpperAndSubIndex;
    /// <summary>
    /// 副堆堆卡牌与主堆卡牌分割索引
    /// </summary>
    private int splitSubAndMainIndex;
    /// <summary>
    /// 副堆未翻开顶部卡牌索引
    /// </summary>
    private int subCardInfosHead;
    /// <summary>
    /// 副堆未翻开底部卡牌索引
    /// </summary>
    private int subCardInfosTail;
    /// <summary>
    /// 主堆未翻开顶部卡牌索引
    /// </summary>
    private int mainCardInfosHead;
    /// <summary>
    /// 初始配发的增补卡牌数目
    /// </summary>
    private int autoAddCardCount;
    /// <summary>
    /// 关卡时间
    /// </summary>
    private int levelTime;
    /// <summary>
    /// 剩余时间
    /// </summary>
    private int leftTime;
    /// <summary>
    /// 计时器状态
    /// </summary>
    private TimerState timerState;
    /// <summary>
    /// 当前关卡ID
    /// </summary>
    private int levelId;

    /// <summary>
    /// 实例
    /// </summary>
    public static CardHandle Instance { get { return instance; } }

    /// <summary>
    /// 炸弹堆
    /// </summary>
    private GameObject bombGameObj;
    /// <summary>
    /// 炸弹堆协程引用
    /// </summary>
    private Coroutine bombCoroutine;
    /// <summary>
    /// 炸弹可用状态
    /// </summary>
    private bool isBombUseful;
    /// <summary>
    /// 炸弹堆上覆盖的剩余每段时间
    /// </summary>
    private Image bombTimerImg;

    /// <summary>
    /// 上层卡池数量
    /// </summary>
    public int UpperCardCount { get { return allUpperCardDict.Count; } }
    /// <summary>
    /// 副堆堆卡数量
    /// </summary>
    public int SubCardCount { get { return usableCardNum; } }
    /// <summary>
    /// 连击清楚计时器
    /// </summary>
    public int ContinueTime
    {
        get { return continueTime; }
        // Every change through this setter re-evaluates dynamicTrigger. Reset writes the
        // continueTime field directly, so that reset does not run the trigger.
        private set { continueTime = value; dynamicTrigger.UpdateTrigger(); }
    }
    /// <summary>
    /// 连续逆转次数
    /// </summary>
    public int GoldCoastCount { get; private set; }
    /// <summary>
    /// 连续翻怪次数
    /// </summary>
    public int ContinueFlopTime { get; private set; }
    /// <summary>
    /// 效果卡类别
    /// </summary>
    public ObjectType Type { get; private set; }

    /// <summary>
    /// 剩余时间
    /// </summary>
    public int LeftTime
    {
        get 
        {
            // A MainUI value of 0 is read as "countdown not running", so the full level time is
            // reported. For example, with a 120-second level and no countdown yet, this returns
            // 120.
            return mainUI.LeftTime != 0 ? mainUI.LeftTime : levelTime;
        }
    }

    /// <summary>
    /// 剩余炸弹总数
    /// </summary>
    private int leftBombCount;
    /// <summary>
    /// 炸弹时间
    /// </summary>
    private int bombTime;
    /// <summary>
    /// 炸弹能量
    /// </summary>
    private int bombEnergy;
    /// <summary>
    /// 背影次数
    /// </summary>
    int shadowCount;
    /// <summary>
    /// 背影Canvas次数
    /// </summary>
    int shadowCanvasCount;
    /// <summary>
    /// 备用卡牌父节点
    /// </summary>
    private Transform backupTrans;
    /// <summary>
    /// 备用前一卡牌节点的图片（舍弃）
    /// </summary>
    private Graphic backGraphic;
    /// <summary>
    /// 后退卡牌节点
    /// </summary>
    private CardNode _backNode;
    /// <summary>
    /// 是否存在顶部备用卡牌
    /// </summary>
    private bool isBackupEmpty = true;
    /// <summary>
    /// 后退所需服钻剩余步数
    /// </summary>
    private int _backStepCount;
    /// <summary>
    /// 回退备用卡牌到副堆的卡片索引
    /// </summary>
    private int moveBackCardIndex;
    /// <summary>
    /// 后退次数
    /// </summary>
    private int _backStepTimes;
    /// <summary>
    /// 后退次数
    /// </summary>
    private int backStepCount
    {
        get
        {
            return _backStepCount;
        }
        set
        {
            _backStepCount = value;
            // The back button is visible only while at least one back step is available; setting
            // the count to 0 hides it.
            backBtn.SetActive(0 != _backStepCount);
        }
    }
    /// <summary>
    /// 后退所需服钻剩余步数
    /// </summary>
    private int backStepTimes
    {
        get
        {
            return _backStepTimes;
        }
        set
        {
            _backStepTimes = value;
            // The displayed cost grows linearly with the number of back steps taken and is capped
            // at the threshold. For example, with cost 2, interval 3 and threshold 10: 2 uses give
            // 2+6=8, and 3 uses give 11, which is clamped to 10.
            int tmpStep = currentLevelData.BackoutCost + value * currentLevelData.BackoutCostInterval;
            tmpStep = tmpStep > currentLevelData.BackoutCostThreshold ? currentLevelData.BackoutCostThreshold : tmpStep;
            backCostText.text = tmpStep.ToString();
        }
    }
    /// <summary>
    /// 副堆卡牌的可用数量
    /// </summary>
    private int _usableCardNum;
    /// <summary>
    /// 副堆卡牌的可用数量
    /// </summary>
    private int usableCardNum
    {
        get { return _usableCardNum; }
        set 
        {
            _usableCardNum = value;
            subCardNumText.text = _usableCardNum.ToString();
            // The player is stuck when the stock is empty and upper cards still remain. In that
            // case the bombs are cleared and the end-game and more-cards buttons are shown; in
            // every other case those buttons are hidden.
            bool isStuck = _usableCardNum == 0 && allUpperCardDict.Count > 0;
            if (isStuck)
            {
                RemoveAllBomb();
            }
            SetEndGameAndMoreCardBtnActivity(isStuck);
            // Runs on every assignment, including the initial one in InitData, so dynamicTrigger
            // must already be constructed before this setter is first used.
            dynamicTrigger.UpdateTrigger();
            if(null != OnSubCardCountChange)
                OnSubCardCountChange(value);
        }
    }

    /// <summary>
    /// 增补次数
    /// </summary>
    private int addCardCount;
    /// <summary>
    /// 增补次数
    /// </summary>
    private int addCardTimes;
    /// <summary>
    /// 三局连中记录栈
    /// </summary>
    private Stack<int> continueTimeStack;
    /// <summary>
    /// 真实分数
    /// </summary>
    private int trueScore;
    /// <summary>
    /// 暂停状态
    /// </summary>
    private bool isPause;
    /// <summary>
    /// 暂停状态（发牌动画等待）
    /// </summary>
    private bool PausePlayer { get { return isPause; } }
    /// <summary>
    /// 是否使用减速道具
    /// </summary>
    private bool isNotUseFrezeProp;
    /// <summary>
    /// 当前关卡数据
    /// </summary>
    private Level currentLevelData;
    /// <summary>
    /// 是否使用消除道具
    /// </summary>
    private bool isUseClearAllMatchProp;
    /// <summary>
    /// 是否使用卡面全显道具
    /// </summary>
    private bool isNotUseShowAllCardProps;
    /// <summary>
    /// 是否使用提示道具
    /// </summary>
    private bool isUseTooltipProps;
    /// <summary>
    /// 第一次进入游戏标记
    /// </summary>
    private bool isFirstPlay = true;
    /// <summary>
    /// 最终副堆堆叠剩余数目
    /// </summary>
    private int finalCardCount;
    /// <summary>
    /// 最终副堆堆叠剩余奖励
    /// </summary>
    private int finalCardGold;
    /// <summary>
    /// 消除卡面奖励
    /// </summary>
    private int removeCardGold;
    /// <summary>
    /// 连击奖励
    /// </summary>
    private int streakGold;
    /// <summary>
    /// 兔子牌开关
    /// </summary>
    private bool rabbitJokerSwitch;
    /// <summary>
    /// 激光枪开关
    /// </summary>
    private bool laserGunSwitch;
    /// <summary>
    /// 普通花色卡池
    /// </summary>
    private AlgorithmArray cardPool;
    /// <summary>
    /// 临时分数钻石转换率
    /// </summary>
    private int tmpGold;
    /// <summary>
    /// 下个副牌
    /// </summary>
    private bool test = false;

    /// <summary>
    /// 激活是几联卡片
    /// </summary>
    private CardPoolItem toolTipItem;
    
    /// <summary>
    /// 增补卡牌状态
    /// </summary>
    private bool isAddCard;
    /// <summary>
    /// 需增补卡牌数量
    /// </summary>
    private int addedCardCount;
    /// <summary>
    /// 点击过夺宝奇兵挑战按钮
    /// </summary>
    private bool isClickGoldBtn;

    /// <summary>
    /// UI开启状态
    /// </summary>
    private bool isUIOpened;
    /// <summary>
    /// 暂停结束时间
    /// </summary>
    private int pauseTime;

    /// <summary>
    /// 获得奖励的数值序列
    /// </summary>
    private int[] rewardInts;
    /// <summary>
    /// 原始连击序列
    /// </summary>
    private StreakBonus[] originalSB;
    /// <summary>
    /// 连击权重字典
    /// </summary>
    private Dictionary<int, float> weightsDict;
    /// <summary>
    /// 连击字典
    /// </summary>
    private Dictionary<int, StreakBonus> bonusDict;
    /// <summary>
    /// 次数统计字典
    /// </summary>
    private Dictionary<int, int> timesDict;
    /// <summary>
    /// 当前连击
    /// </summary>
    private StreakBonus currentSB;
    /// <summary>
    /// 下一级连击
    /// </summary>
    private StreakBonus nextSB;
    /// <summary>
    /// 下下一级连击
    /// </summary>
    private StreakBonus thirdSB;
    /// <summary>
    /// 连击三层栈
    /// </summary>
    private Stack<CardSuit> continueStack;
    /// <summary>
    /// 奖励路径
    /// </summary>
    private Vector3[] path = new Vector3[] { new Vector3(-330f, -644f), new Vector3(-319f, -580f), new Vector3(-298f, -535f), new Vector3(-280f, -503f), new Vector3(-255f, -476f), new Vector3(-225f, -456f), new Vector3(-180f, -433f), new Vector3(-136f, -418f), new Vector3(-105f, -412f), new Vector3(-90f, -410f) };
    /// <summary>
    /// 奖励位置
    /// </summary>
    private Vector3 rewardPos;
    /// <summary>
    /// 奖励路径
    /// </summary>
    private Vector3[] rewardPath;
    /// <summary>
    /// 单色标记
    /// </summary>
    private bool isSingleColor;
    /// <summary>
    /// 连击次数
    /// </summary>
    private int streakCount;
    /// <summary>
    /// 是否初始化完毕
    /// </summary>
    private bool isRewardInited;
    /// <summary>
    /// 当前连击卡牌花色集合
    /// </summary>
    private List<CardSuit> tmpSuits;
    /// <summary>
    /// 换牌后退次数SpineUI
    /// </summary>
    private SkeletonAnimation backAnim;
    /// <summary>
    /// 增补卡牌SpineUI
    /// </summary>
    private SkeletonAnimation upAnim;

    void Awake()
    {
        // Caches the transform, which InidScene uses to find the child canvases and the card mount
        // point.
        trans = transform;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        while (true)
        {
            // Initialisation is held back until the pathfinding object is active. The loop checks
            // once per frame and stops after the first successful init.
            if (null != AstarPath.active)
            {
                int operatedLevel = Player.Instance.OperatedLevel;
                // An OperatedLevel of 0 means no level was chosen explicitly, so the level chosen
                // on the map is used.
                if (0 == operatedLevel)
                    operatedLevel = Assets.Scripts.Data.LocalDynamicData.GetInstance().CurrentLevel;
                InidScene(operatedLevel);
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// 激活
    /// </summary>
    void OnEnable()
    {
        // The static instance and the two Player registrations are paired with OnDisable, so
        // disabling and re-enabling the object does not leave duplicate handlers.
        instance = this;
        Player.Instance.Register(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
    }

    /// <summary>
    /// 禁用
    /// </summary>
    void OnDisable()
    {
        instance = null;
        Player.Instance.UnRegister(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.UnRegister(PlayerEnum.CardBack, OnCardBackChanged);
    }

    /// <summary>
    /// 初始化状态
    /// </summary>
    private void InidScene(int InLevelId)
    {
        // Stored because InitBottomState later starts the level from this field when the guide
        // animation calls back.
        levelId = InLevelId;
        // MainUI sits on the same Canvas object as this handle.
        mainUI = GetComponent<MainUI>();
        mainUI.Init(this);
        topCanvas = GameObject.Find("TopCanvas").transform;
        uiAboveTheCard = trans.Find("UIAboveTheCard");
        //后退按钮
        Transform backTrans = uiAboveTheCard.Find("BottomCenter/Back");
        backBtn = backTrans.gameObject;
        backBtn.GetComponent<Button>().onClick.AddListener(GoBack);
        backCostText = backTrans.Find("Coast/Text").GetComponent<Text>();
        // Runs in parallel with the rest of setup and only shows the exit hints if no exit click
        // arrives within its wait.
        StartCoroutine(PlayExitAim());
        if (null != Assets.Scripts.UIController.MainFrontController.Instance)
            uiAboveTheCard.Find("TopRight/Exit").GetComponent<Button>().onClick.AddListener(delegate { Assets.Scripts.UIController.MainFrontController.Instance.EnterMap(); });
        //结束游戏按钮
        endGameObj = uiAboveTheCard.Find("BottomLeft/EndGame").gameObject;
        endGameObj.GetComponent<Button>().onClick.AddListener(delegate
        {
            GameOver(true);
        });
        //增补卡片按钮
        moreCardGameObj = uiAboveTheCard.Find("BottomLeft/MoreCards").gameObject;
        moreCardGameObj.GetComponent<Button>().onClick.AddListener(OnClickAddCardBtn);
        moreCardCosText = uiAboveTheCard.Find("BottomLeft/MoreCards/Coast/Text").GetComponent<Text>();
        subCardNumText = uiAboveTheCard.Find("BottomCenter/Cards/UsableCardNum/Text").GetComponent<Text>();
        shadowGameObj = uiAboveTheCard.Find("Shadow").gameObject;
        shadowCanvas = GameObject.Find("ShadowCanvas").GetComponent<Canvas>();
        cardTrans = trans.Find("Card");
        cardsRootObject = Resources.Load("Prefab/Card/CardsRoot");
        bombObject = Resources.Load("Prefab/Card/Bomb");
        var oldTrans = cardTrans.Find(CardParentName);
        // An existing CardsRoot child is reused if one is already present; otherwise a new one is
        // instantiated from the prefab. InitData later rebuilds it through ResetTransfromRoot
        // anyway.
        cardParent = null != oldTrans ? oldTrans : UGUITools.AddChild(cardsRootObject, cardTrans).transform;
        upperParent = cardParent.Find(UpperParentName);
        subParent = cardParent.Find(SubParentName);
        bombParent = cardParent.Find(BombParentName);
        mainParent = cardParent.Find(MainParentName);
        int frontType = Player.Instance.CardFront;
        // The card-front id is converted through its string form to decide the effect card
        // category exposed as Type.
        Type = CardUtility.ConvertIdToObjectType(frontType.ToString());
        dynamicAlgorithm = new DynamicAlgorithm();
        dynamicTrigger = new DynamicTrigger(this, InLevelId);
        bool isRabbitGuide = false;
        rabbitJokerSwitch = false;
        laserGunSwitch = false;
        // The rabbit prop is enabled if its guide flag is already set or the player level is at
        // least 10010005. Otherwise it is enabled only on level 10010004, where the flag is
        // written and the guide plays. For example, with the flag at 0, a lower player level and a
        // different level, the rabbit stays off.
        if(0 == PlayerPrefs.GetInt("10010004_Guide",0) && Player.Instance.Level < 10010005)
        {
            if (InLevelId == 10010004)
            {
                rabbitJokerSwitch = true;
                PlayerPrefs.SetInt("10010004_Guide", 1);
                isRabbitGuide = true;
                // The level is not started here; InitData runs only after the guide camera
                // animation calls InitBottomState.
                mainUI.DisplayRabbitPorpAnim(delegate (Transform trans, Vector3 pos) { test = true; mainUI.PlayCameraAnim(trans,pos, InitBottomState); });
            }
        }
        else
        {
            rabbitJokerSwitch = true;
        }
        // This follows the same gating as the rabbit prop, using its own flag, player level
        // 10010007 and level 10010006 for the laser gun.
        if(PlayerPrefs.GetInt("10010006_Guide",0) == 0 && Player.Instance.Level < 10010007)
        {
            if (InLevelId == 10010006)
            {
                laserGunSwitch = true;
                PlayerPrefs.SetInt("10010006_Guide", 1);
                isRabbitGuide = true;
                mainUI.DisplayLaserGunPorpAnim(delegate (Transform trans, Vector3 pos) { mainUI.PlayCameraAnim(trans, pos, InitBottomState); });
            }
        }
        else
        {
            laserGunSwitch = true;
        }
        // When neither guide started, the level begins at once. Otherwise the start waits for the
        // guide callback, so InitData runs exactly once per InidScene in both paths.
        if (!isRabbitGuide)
        {
            mainUI.InitBottomProps(rabbitJokerSwitch, laserGunSwitch);
            InitData(InLevelId);
        }
    }

    /// <summary>
    /// 播放退场动画
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayExitAim()
    {
        if (null != Assets.Scripts.UIController.MainFrontController.Instance)
        {
            // The click flag is cleared first so that only a click made during the next three
            // real-time seconds suppresses the exit hints.
            Assets.Scripts.Data.LocalDynamicData.GetInstance().ClickExit = false;
            // Realtime waiting keeps this delay independent of Time.timeScale.
            yield return new WaitForSecondsRealtime(3f);
            if (!Assets.Scripts.Data.LocalDynamicData.GetInstance().ClickExit)
            {
                Assets.Scripts.UIController.MainFrontController.Instance.LoadExitNoh(uiAboveTheCard.Find("TopRight"));
                Assets.Scripts.UIController.MainFrontController.Instance.LoadExitBg(uiAboveTheCard);
            }
        }
    }

    /// <summary>
    /// 引导动画结束后初始化底部道具并开始关卡
    /// </summary>
    private void InitBottomState()
    {
        // Performs the same two calls as the no-guide branch of InidScene, using the stored
        // levelId.
        mainUI.InitBottomProps(rabbitJokerSwitch, laserGunSwitch);
        InitData(levelId);
    }

    /// <summary>
    /// 结束游戏
    /// </summary>
    /// <param name="InIsEndGame">玩家点击结束游戏按钮</param>
    private void GameOver(bool InIsEndGame)
    {
        // Ending a stuck level is a loss; the buttons go away so it cannot end twice.
        SetEndGameAndMoreCardBtnActivity(false);
        // The first argument is always false here; only the quit window kind depends on whether
        // the player pressed the end-game button.
        StartCoroutine(GameOverEnumerator(false, InIsEndGame ? Assets.Scripts.define.Constants.QuitWind.EndGame : Assets.Scripts.define.Constants.QuitWind.Normal));
    }

    /// <summary>
    /// 根据需求重置各类状态
    /// </summary>
    private void Reset()
    {
        // On the first play cardPool does not exist yet, because CreateNode assigns it. This guard
        // skips the calls that need objects from a previous round.
        if (!isFirstPlay)
        {
            shadowCount = 0;
            shadowGameObj.SetActive(false);
            shadowCanvasCount = 0;
            shadowCanvas.enabled = false;
            continueTime = 0;
            GoldCoastCount = 0;
            ContinueFlopTime = 0;
            pauseTime = 0;
            isPause = false;
            cardPool.Reset();
            dynamicTrigger.Reset();
            dynamicAlgorithm.Reset();
        }
        mainUI.ResetTimer();
        mainUI.ResetScore();
        mainUI.ResetReward();
        mainUI.ResetProps();
        ResetReward();
        isNotUseFrezeProp = true;
        isUseClearAllMatchProp = false;
        isNotUseShowAllCardProps = true;
        isUseTooltipProps = false;
        isFirstPlay = false;
        finalCardGold = 0;
        removeCardGold = 0;
        streakGold = 0;
        isBackupEmpty = true;
        backupNode = null;
        // A value of -1 means no backup card is waiting to be moved back to the sub pile.
        moveBackCardIndex = -1;
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="InLevel">难度文件名</param>
    public void InitData(int InLevel)
    {
        Reset();
        // The shadow is shown for the whole synchronous setup and hidden again at the end,
        // including when level data or layout is missing.
        SetShadowActivity(true);
        // The start moment is saved as a tick count string so the time spent can be computed
        // later.
        Assets.Scripts.Data.LocalDynamicData.GetInstance().TimeCost = System.DateTime.Now.Ticks.ToString();
        //卡牌准备
        currentLevelData = StaticData.GetInstance().GetLevelById(InLevel);
        if (null != currentLevelData)
        {
            levelInfo = GetLevelInfo(InLevel);
            CardInfoCollection cardInfoCollection = LoadCollection(currentLevelData.Name);
            if(null != cardInfoCollection)
            {
                ResetTransfromRoot();
                // This is reduced to a flag: any non-zero ExtraGetCardNum inserts exactly one
                // auto-add card.
                autoAddCardCount = 0 == currentLevelData.ExtraGetCardNum ? 0 : 1;
                usableCardNum = currentLevelData.UsableCardNum;
                splitUpperAndSubIndex = cardInfoCollection.SubHeadIndex;
                // For example, with SubHeadIndex 30 and 20 usable cards, indexes 0 to 29 are upper
                // cards and 30 to 49 form the stock before any inserts.
                splitSubAndMainIndex = cardInfoCollection.SubHeadIndex + usableCardNum;
                var failPropIDs = GetFailCard();
                //增补卡牌数+神牌数+信封(失败的道具卡牌)
                int tmpInsertCount = (null != failPropIDs ? failPropIDs.Count : 0) + autoAddCardCount + currentLevelData.JokerCardNum;
                // Insert positions are requested only between five cards past the stock start and
                // three before its end. CreateNode matches them in order against i, so they must
                // come in ascending order. For example, with the values above and 3 inserts, the
                // range is from 35 to 47.
                int[] indexArray = (0 != tmpInsertCount) ? Utility.RandomIndex(splitUpperAndSubIndex + 5,splitSubAndMainIndex - 3, tmpInsertCount) : null;
                // The stock grows by the insert count. With the example values, the stock becomes
                // indexes 30 to 52, splitSubAndMainIndex becomes 53, subCardInfosHead becomes 52
                // and subCardInfosTail is 30.
                splitSubAndMainIndex += tmpInsertCount;
                subCardInfosHead = splitSubAndMainIndex - 1;
                subCardInfosTail = cardInfoCollection.SubHeadIndex;
                mainCardInfosHead = cardInfoCollection.MainCardInfoIndex + usableCardNum + tmpInsertCount - 1;
                mainCardStack = new Stack<int>();
                //炸弹堆
                if(null != bombCoroutine)
                    StopCoroutine(bombCoroutine);
                isBombUseful = false;
                leftBombCount = currentLevelData.HandCardBombNum;
                bombTime = currentLevelData.HandCardBombTime;
                bombEnergy = currentLevelData.BombRemoveCardNum;
                //后退
                backStepCount = 0;
                backStepTimes = 0;
                //增补卡牌
                addCardCount = currentLevelData.ExtraCardNum;
                addCardTimes = 0;
                //分数
                string[] tmp = currentLevelData.StarScore.Split('|');
                int tmpLen = tmp.Length;
                if (tmpLen > 0)
                {
                    int[] starScores = new int[tmpLen];
                    for (int i = 0; i < tmpLen; i++)
                    {
                        starScores[i] = Convert.ToInt32(tmp[i]);
                    }
                    mainUI.InitScore(starScores);
                }
                trueScore = 0;
                tmpGold = 0;
                //连连看
                ContinueTime = 0;
                continueTimeStack = new Stack<int>();
                //时间
                levelTime = currentLevelData.CountdownTime;
                leftTime = levelTime;
                // A countdown of 0 means an untimed level. Otherwise the timer waits and starts
                // when the upper deal finishes.
                timerState = 0 == levelTime ? TimerState.Unused : TimerState.Waiting;
                mainUI.InitTimer(timerState == TimerState.Waiting);
                //道具
                isNotUseShowAllCardProps = true;
                isUseClearAllMatchProp = false;
                isUseTooltipProps = false;
                // SelectableTool is split on the same pipe separator to give the list of tools
                // offered on the right panel.
                StartCoroutine(mainUI.InitRightProps(false, currentLevelData.SelectableTool.Split('|'), rabbitJokerSwitch, laserGunSwitch, null));
                //生成卡片节点
                int giftIndex = -1;
                if (Framework.SQLite3.DynamicData.GetInstance().ContainsFestival(InLevel))
                {
                    // Random.Range with int arguments excludes the maximum. For example, with 30
                    // upper cards the gift starts at an index from 0 to 24, and CreateNode may
                    // push it further forward.
                    giftIndex = Random.Range(0, splitUpperAndSubIndex - 5);
                }
                CreateNode(cardInfoCollection.CardInfos, indexArray, failPropIDs, cardInfoCollection.DealCards, giftIndex, cardInfoCollection.FrontCardCount);
                // The stock count takes in the inserted cards too, as every draw lowers it.
                usableCardNum += tmpInsertCount;
                // Reward data is built once per scene and only cleared on later rounds, while the
                // UI strip data is refreshed every round.
                if (isRewardInited)
                {
                    ClearReward();
                }
                else
                {
                    InitReward();
                    mainUI.InitReward();
                }
                // The strip shows the first streak reward to play for.
                InitRewardUIData();
                ShowBomb();
            }
            else
            {
                Debug.LogError("关卡 " + InLevel + "地图信息未导出！");
            }
        }
        else
        {
            Debug.LogError("关卡 " + InLevel + "数据库信息空缺！");
        }
        SetShadowActivity(false);
    }

    /// <summary>
    /// 加载配置文件
    /// </summary>
    /// <param name="InLevel">难度文件名</param>
    /// <returns></returns>
    private CardInfoCollection LoadCollection(string InLevel)
    {
        // Returns null when there is no asset at LevelData/<name>, which InitData reports as an
        // unexported map.
        var temp = Resources.Load<CardInfoCollection>("LevelData/" + InLevel);
        if (null != temp)
        {
            // The clone is returned and the loaded asset is unloaded, so the round works on the
            // clone instead of the loaded asset.
            CardInfoCollection tmpCollection = temp.Clone();
            UnityEngine.Resources.UnloadAsset(temp);
            return tmpCollection;
        }
        return null;
    }

    /// <summary>
    /// 创建相关卡牌
    /// </summary>
    /// <param name="InInfo">卡牌信息队列</param>
    /// <param name="InAlmightyCards">神牌索引数组</param>
    /// <param name="InFailProps">失败的道具索引数组</param>
    /// <param name="InDeal">发牌数组</param>
    void CreateNode(IList<CardInfo> InInfo, IList<int> InAlmightyCards, IList<int> InFailProps, IList<int> InDeal, int InGiftIndex, int InFrontCardCount)
    {
        //初始化基本数据
        int haveCardCount = InAlmightyCards == null ? 0 : InAlmightyCards.Count;
        int failPropCount = InFailProps == null ? 0 : InFailProps.Count;
        int total = InInfo.Count + usableCardNum;
        cardPool = dynamicAlgorithm.GetCards(InFrontCardCount);
        //上层卡牌数目+神牌数目-1（用以取副堆数据）
        total += haveCardCount - 1;
        propDict = new Dictionary<int, CardType>(total / 5);
        frontUpperCardDict = new Dictionary<int, int>(total);
        // The capacities are only pre-sizing hints; the collections still grow if more entries are
        // added.
        allUpperCardDict = new Dictionary<int, int>(total * 2);
        allNodes = new List<CardNode>(total * 2);
        allCardInfos = new List<CardInfo>(total * 2);
        poolItems = new List<CardPoolItem>();
        //动画
        Dictionary<int, Vector3[]> upperAnimPath = new Dictionary<int, Vector3[]>(total);
        //不需要动画的
        Vector3 noNeedAnimPos = new Vector3(-1200f, -410f, 0);
        CardPlace place;
        //特殊卡牌计数，游戏内计数器
        for (int i = 0, poolIndex = 0, propIndex = 0; i < total; i++)
        {
            //上层
            if (i < splitUpperAndSubIndex)
            {
                allCardInfos.Add(InInfo[i]);
                // Each upper card gets a 20-point Bezier path that ends at its layout position.
                // The card is spawned at the path's first point, and UpperCardAnimEnumerator later
                // flies it along this path.
                upperAnimPath.Add(i, CardUtility.CalculateThirdOrderBezierPathCard(20, CalcutePos(allCardInfos[i].LocalPosition)));
                //上层的统一由0激活
                poolItems.Add(CreateCardGameObject(upperParent, 
                                                    allCardInfos[i].IsShow ? CardType.Normal_Normal : CardType.BackCard, 
                                                    upperAnimPath[i][0], allCardInfos[i].LocalScale, Quaternion.identity, 
                                                    allCardInfos[i].SiblingIndex));
                if (allCardInfos[i].IsShow)
                {
                    frontUpperCardDict.Add(i, 0);
                }
                allUpperCardDict.Add(i, 0);
                place = CardPlace.Upper;
            }
            //副堆
            else if (i < splitSubAndMainIndex)
            {
                // Every stock entry is a separate clone of the same template, so changing the Type
                // of one inserted card does not affect the others.
                allCardInfos.Add(InInfo[splitUpperAndSubIndex].Clone());
                // propIndex advances only on a match. Failed props take the first insert slots,
                // the next slot is GetCard_06 if auto-add is on, and the rest are GetCard_15. For
                // example, with 2 failed props, auto-add on and 2 jokers, slots 0 and 1 map from
                // prop ids, slot 2 is GetCard_06, and slots 3 and 4 are GetCard_15.
                if (propIndex < haveCardCount && i == InAlmightyCards[propIndex])
                {
                    //先添加失败物体卡
                    if (propIndex < failPropCount)
                    {
                        switch (InFailProps[propIndex])
                        {
                            case 20300001:
                                allCardInfos[i].Type = CardType.LaserGun;
                                break;
                            case 20300002:
                                allCardInfos[i].Type = CardType.AlmightyCard;
                                break;
                            case 20200001:
                                allCardInfos[i].Type = CardType.GetCard;
                                break;
                            default:
                                Debug.LogError("请处理ID转换为CardType！");
                                break;
                        }
                    }
                    //添加信封卡
                    else
                    {
                        allCardInfos[i].Type = failPropCount == propIndex && 0 != autoAddCardCount ? 
                                                                CardType.GetCard_06 : CardType.GetCard_15;
                    }
                    propIndex++;
                }
                //副堆的统一由空背景卡激活
                poolItems.Add(CreateCardGameObject(subParent, CardType.BackCard, noNeedAnimPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MinValue));
                place = CardPlace.Sub;
            }
            //主堆
            else
            {
                // All main entries reference the same template object, so the IsShow=false written
                // here applies to that shared info.
                allCardInfos.Add(InInfo[splitUpperAndSubIndex + 1]);
                allCardInfos[i].IsShow = false;
                //主堆的统一由空背景卡激活
                poolItems.Add(CreateCardGameObject(mainParent, CardType.BackCard, noNeedAnimPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MinValue));
                place = CardPlace.Main;
            }
            allNodes.Add(poolItems[i].Node);
            // Only face-up cards of the five listed types take the next value from cardPool, and
            // poolIndex advances only for them. Every other card gets int.MinValue. The last
            // argument is the previous index, which is -1 for the first card.
            allNodes[i].Init(i, allCardInfos[i].IsShow && (allCardInfos[i].Type == CardType.Normal_Normal || allCardInfos[i].Type == CardType.SecondElimination || allCardInfos[i].Type == CardType.TimeCard || allCardInfos[i].Type == CardType.AddNumCard || allCardInfos[i].Type == CardType.SubNumCard) ? cardPool[poolIndex++] : int.MinValue, allCardInfos[i], place, this, i - 1);
            //添加礼包
            if (InGiftIndex != -1 && i == InGiftIndex)
            {
                // If the chosen card is not a plain normal card, the gift index moves to the next
                // card and is tried again on the next iteration. For example, if card 7 is a prop,
                // card 8 is checked next.
                if (allNodes[i].Info.Type == CardType.Normal_Normal)
                    allNodes[i].AddGift();
                else
                    InGiftIndex++;
            }
            // Cards of the four elimination types are recorded by index so that later lookups do
            // not need to scan every card.
            if (allCardInfos[i].Type == CardType.MatchBackElimination || allCardInfos[i].Type == CardType.MatchFrontElimination || allCardInfos[i].Type == CardType.SecondMatchBackElimination || allCardInfos[i].Type == CardType.SecondMatchFrontElimination)
            {
                propDict.Add(i, allCardInfos[i].Type);
            }
        }
        // Both head positions are read after the loop, so they need at least one main entry and a
        // valid subCardInfosHead index.
        mainHeadPos = allCardInfos[splitSubAndMainIndex].LocalPosition;
        subHeadPos = allCardInfos[subCardInfosHead].LocalPosition;
        // The upper deal and the stock/main animation start in the same frame and run side by
        // side.
        StartCoroutine(UpperCardAnimEnumerator(InDeal, upperAnimPath));
        StartCoroutine(SubAndMainCardAnimEnumerator());
    }

    /// <summary>
    /// 上层卡牌动画队列
    /// </summary>
    /// <param name="InDeal"></param>
    /// <param name="InAnimPath"></param>
    /// <returns></returns>
    IEnumerator UpperCardAnimEnumerator(IList<int> InDeal, IDictionary<int, Vector3[]> InAnimPath)
    {
        //激活上层卡片
        // InDeal is the deal order of the upper card indexes; each card flies along its path
        // into its place.
        for (int i = 0; i < InDeal.Count; i++)
        {
            //按10张卡片一秒计算
            yield return new WaitForSecondsRealtime(10.0f / (100 - Player.Instance.DealSpeed * 10));
            // The deal stops between cards while isPause is set and continues with the next card
            // once it clears.
            yield return new WaitWhile(() => PausePlayer);
            // The card stays hidden until its turn, then appears at the first path point where it
            // was created and takes 0.8 s to reach its place and rotation.
            poolItems[InDeal[i]].GameObj.SetActive(true);
            allNodes[InDeal[i]].Trans.DOLocalPath(InAnimPath[InDeal[i]], 0.8f);
            allNodes[InDeal[i]].Trans.DOLocalRotateQuaternion(allCardInfos[InDeal[i]].LocalRotation, 0.8f);
        }
        //发牌
        yield return new WaitForSecondsRealtime(2.3f);
        // A timed level starts its countdown once the deal is over.
        if (timerState == TimerState.Waiting)
        {
            timerState = TimerState.Running;
            mainUI.StartCountdown(levelTime);
        }
    }

    /// <summary>
    /// 重组卡池
    /// </summary>
    private void ResetTransfromRoot()
    {
        // DestroyImmediate removes the old root within this call, so the new CardsRoot never sits
        // beside the old one under cardTrans.
        if (null != cardParent)
            DestroyImmediate(cardParent.gameObject);
        // A fresh root is instantiated and its four mount points are looked up again, because the
        // cached ones belonged to the destroyed root.
        cardParent = UGUITools.AddChild(cardsRootObject, cardTrans).transform;
        upperParent = cardParent.Find(UpperParentName);
        subParent = cardParent.Find(SubParentName);
        bombParent = cardParent.Find(BombParentName);
        mainParent = cardParent.Find(MainParentName);
    }

}
