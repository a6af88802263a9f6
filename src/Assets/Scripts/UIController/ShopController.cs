/*
 * A singleton shop window offers gold packs, a weekly subscription and a help page, and acts as
 * the purchase listener for InAppPurchaseSup. InitUI runs once from Awake to cache the panels and
 * wire the buttons, and Init rebuilds the visible content each time the window is set up. Each
 * click handler first records the pending purchase (purchaseType, curBuyInfo, curItem, callback,
 * subPurchase) and then asks the store for a product. PurchaseResult reads that same state when
 * the store answers. It grants gold or an item, or runs the caller's callback, and for the
 * subscription product it turns the subscriber flag and the unlocked items on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.SQLite3;
using Framework.Tools;
using Assets.PeltaLor.support;
using Assets.PeltaLor.listner;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Assets.PeltaLor.utils;
using Assets.PeltaLor.Analysis;
using System.Collections.Generic;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// Implements PurchaseListner so that InAppPurchaseSup, once InitUI registers this instance,
    /// reports every finished purchase to PurchaseResult.
    /// </summary>
    public class ShopController : MonoBehaviour, PurchaseListner
    {
        private Transform root;               //商店根节点
        private Transform subscribe;          //订阅面板
        private Transform goldPanel;          //金币商店面板
        private Transform helpPanel;          //帮助面板
        private GameObject goldImage;         //金币商店切换按钮高亮
        private GameObject subImage;          //订阅切换按钮高亮
        private GameObject tabSub;            //订阅目录
        private GameObject tabSub2;
        private GameObject tabgold;           //金币目录
        private GameObject tabgold2;
		private Transform shopBundle;		  //商店bundle
		private Transform panel;              //商品子目录面板
        /// <summary>
        /// Set by OnGoldItemClick, and PurchaseResult plays the purchase effect on this slot.
        /// </summary>
        private Transform curTarget;          //当前点击礼包
        private Button buttonClose;           //关闭按钮
        private Text saleTime;                  //礼包限时倒计时
        private Text priceOringin;            //礼包原价
        private Text priceCurrent;            //礼包现价
        private Text saleOff;                 //折扣值

        private InAppPurchaseSup inappSup;
        /// <summary>
        /// curBuyInfo, curItem, purchaseType and callback describe the purchase in flight, so a
        /// second click before the result arrives overwrites what the first one set.
        /// </summary>
        private ItemBuyInfo curBuyInfo;
        private Item curItem;
        private PURCHASE_TYPE purchaseType;
        private System.Action<int> callback;
        public static ShopController Instance;
        private GameObject itemPrefab;
        /// <summary>
        /// True only from OnSubscriptionClick until a successful subscription result, and it gates
        /// the one-time subscription rewards.
        /// </summary>
        private bool subPurchase;
        private Subscription subData;
        /// <summary>
        /// Action run when the window really closes, not when it just leaves the help page; Init
        /// sets it, and a non-null value also opens the subscription tab.
        /// </summary>
        private System.Action windback;

        void Awake()
        {
            // The first instance survives scene loads and later copies destroy themselves, so
            // InitUI and the listener registration happen only once.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitUI();
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void InitUI()
        {
            // Every lookup depends on this prefab hierarchy; Transform.Find returns null for a
            // renamed child, and the access that follows then throws.
            root = transform.Find("animator/root");
            subscribe = root.Find("Subscribe");
            goldPanel = root.Find("Gold");
            helpPanel = root.Find("Help");
            goldImage = root.Find("Image_gold").gameObject;
            subImage = root.Find("Image_sub").gameObject;
            tabSub = root.Find("Tab_sub").gameObject;
            // Tab_sub and tab_sub are looked up as separate objects, and the code always toggles
            // them as a pair, as it does with Tab_gold and tab_gold.
            tabSub2 = root.Find("tab_sub").gameObject;
            tabgold = root.Find("Tab_gold").gameObject;
            tabgold2 = root.Find("tab_gold").gameObject;
            
            panel = goldPanel.Find("GoldScroll/Panel");
			shopBundle = goldPanel.Find("Shop_bundle");
			saleTime = goldPanel.Find("Shop_bundle/Text_time").GetComponent<Text>();

            buttonClose = root.Find("Button_close").GetComponent<Button>();

            //广告
            goldPanel.Find("Shop_ad/Text_reward").GetComponent<Text>().text = 1000 + string.Empty;
            
            //礼包
            priceOringin = shopBundle.Find("Text_price1").GetComponent<Text>();
            priceCurrent = shopBundle.Find("Text_price2").GetComponent<Text>();
            saleOff = shopBundle.Find("Text_sale").GetComponent<Text>();
            // The close button goes through OnGoldPurchaseClose, which backs out of the help page
            // before it ever hides the window.
            buttonClose.onClick.AddListener(OnGoldPurchaseClose);
            purchaseType = PURCHASE_TYPE.Gold;

            //订阅入口
            subscribe.Find("Button").GetComponent<Button>().onClick.AddListener(OnSubscriptionClick);
            subscribe.Find("Button_help").GetComponent<Button>().onClick.AddListener(OnHelpClick);

            //选项卡
            root.Find("Tab_gold").GetComponent<Button>().onClick.AddListener(() => { OnTabClick(1); });
            root.Find("Tab_sub").GetComponent<Button>().onClick.AddListener(() => { OnTabClick(2); });

            //加载资源
            itemPrefab = Resources.Load("prefab/Item_gold") as GameObject;

            //购买类
            inappSup = GameObject.Find("PeltaLor").GetComponent<InAppPurchaseSup>();
            inappSup.SetPurchaseListner(this);

            // Invoke calls the method by its name string, so renaming DelayCheckSub makes this
            // half-second-delayed subscription check silently stop.
            Invoke("DelayCheckSub", 0.5f);

            //广告次数
            goldPanel.Find("Shop_ad/Button/Text").GetComponent<Text>().text = "[  /" + 5 + "]";
        }

        void Start()
        {
            // Start dereferences MainFrontController.Instance, so that controller must exist by
            // then; a finished ad calls ChangeAdCount to refresh the counter.
            shopBundle.Find("Button").GetComponent<Button>().onClick
                .AddListener(() => { MainFrontController.Instance.OnSaleClick(null); });
            goldPanel.Find("Shop_ad/Button").GetComponent<Button>().onClick
                .AddListener(() => { MainFrontController.Instance.PlayAd(true, ChangeAdCount); });

            subData = StaticData.Handle.SelectTByIndex<Subscription>(0);
        }

        void DelayCheckSub()
        {
            inappSup.CheckSubcription();
        }

        /// <summary>
        /// With a callAction the window opens on the subscription tab and keeps the action for
        /// close; without one it opens on gold and windback becomes null.
        /// </summary>
        public void Init(System.Action callAction = null)
        {
            subData = StaticData.Handle.SelectTByIndex<Subscription>(0);

            InitSubInfo();

            helpPanel.gameObject.SetActive(false);
            tabgold.SetActive(true);
            tabgold2.SetActive(true);
            OnTabClick(callAction == null ? 1 : 2);
            windback = callAction;
            // Resetting here keeps an earlier abandoned subscription attempt from granting rewards
            // on a later result.
            subPurchase = false;

            ChangeAdCount();
            InitGoldList();
            // The subscription tabs appear only while IsSubscriber is 0.
            ShowSubscribe(LocalDynamicData.GetInstance().IsSubscriber == 0);
            SaleBundlePanel();
        }

        void InitSubInfo()
        {
            // UnlockRewardID and UnlockRewardNum are parallel pipe-separated lists, and a pair is
            // skipped when either part is not an integer. For example, "20000001|5" with "300|1"
            // stops at the first pair and shows "RECEIVE 300 GOLD COINS DAILY".
            string[] ids = subData.UnlockRewardID.Split('|');
            string[] nums = subData.UnlockRewardNum.Split('|');

            int itemId, num;
            for (int i = 0; i < ids.Length; i++)
            {
                if (!int.TryParse(ids[i], out itemId)) continue;
                if (!int.TryParse(nums[i], out num)) continue;

                if (itemId == 20000001)
                {
                    subscribe.Find("panel1/Text").GetComponent<Text>().text = "RECEIVE " + num + " GOLD COINS DAILY";
                    break;
                }
            }

            // panel3 shows either the immediate gold reward or the battery bonus. LiveCd is read
            // as a fraction, so "0.2" shows "REDUCED BY 20%"; if LiveCd does not parse, the text
            // is left unchanged but the battery icon still shows.
            if (subData.SubscribeReward > 0)
            {
                subscribe.Find("panel3/Text").GetComponent<Text>().text = "IMMEDIATELY GET " + subData.SubscribeReward + " GOLD";
                subscribe.Find("panel3/battery").gameObject.SetActive(false);
                subscribe.Find("panel3/gold").gameObject.SetActive(true);
            }
            else
            {
                float rate;
                if (float.TryParse(subData.LiveCd, out rate))
                {
                    subscribe.Find("panel3/Text").GetComponent<Text>().text = "BATTERY RECOVERY TIME REDUCED BY " + rate * 100 + "%";
                }
                subscribe.Find("panel3/battery").gameObject.SetActive(true);
                subscribe.Find("panel3/gold").gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 选项卡切换
        /// </summary>
        public void OnTabClick(int tab)
        {
            if (tab == 1)
            {
                goldPanel.gameObject.SetActive(true);
                subscribe.gameObject.SetActive(false);
                goldImage.SetActive(true);
                subImage.SetActive(false);
            }
            else
            {
                goldPanel.gameObject.SetActive(false);
                subscribe.gameObject.SetActive(true);
                goldImage.SetActive(false);
                subImage.SetActive(true);
            }
        }

        /// <summary>
        /// 商店倒计时
        /// </summary>
        private void ShopSalePanel()
        {
            ShopSale shopSale = PlayerPrefsUtility.GetT<ShopSale>();
            if (shopSale == null)
            {
                shopSale = new ShopSale("1517888781", "1518888781", 30);
                PlayerPrefsUtility.SetT<ShopSale>(shopSale);
            }

            long startTime = long.Parse(shopSale.StartTime);
            long endTime = long.Parse(shopSale.EndTime);
            string strShopTime = Player.Instance.SaleActiveTime;
            long shopTime;
            long currentTime = TimeUtil.GetTimeStamp();
            // A failed TryParse leaves shopTime at 0, which makes the elapsed time huge and falls
            // through to the else branch below.
            if (long.TryParse(strShopTime, out shopTime) &&
                Player.Instance.Level <= 10020012 &&
                currentTime > startTime && currentTime < endTime && shopTime < startTime)
            {
                shopTime = currentTime;
                Player.Instance.SaleActiveTime = shopTime + string.Empty;
            }

            if (currentTime - shopTime >= 0 &&
                currentTime - shopTime < shopSale.TimeLimit * 60)
            {
                MainFrontController.Instance.StartShopSale(shopSale.TimeLimit * 60 - currentTime + shopTime);
            }
            else
            {
                Player.Instance.ShopSaleTime = string.Empty;
            }
        }

        /// <summary>
        /// 礼包限时倒计时
        /// </summary>
        private void SaleBundlePanel()
        {
            // Passing the current SaleTime as the new value syncs the bundle's visibility and text
            // before the change events arrive.
            UpdateTimeSale(Player.Instance.SaleTime, Player.Instance.SaleTime);

            SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle != null)
            {
                priceOringin.text = saleBundle.CostPrice + string.Empty;
                priceCurrent.text = saleBundle.CurrentPrice + string.Empty;
                // The discount is truncated to an int: a cost of 10 and a current price of 4 give
                // (6*100/10) = "+60%".
                saleOff.text = "+" + (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) * 100f / saleBundle.CostPrice) + "%";
            }
        }

        void OnEnable()
        {
            // Registered only while enabled and removed in OnDisable, so SaleTime changes reach
            // UpdateTimeSale only while the window is active.
            Player.Instance.Register(PlayerEnum.SaleTime, UpdateTimeSale);
        }

        void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.SaleTime, UpdateTimeSale);
        }

        void UpdateShopTime(object oldStr, object newStr)
        {
            saleTime.text = newStr.ToString();
            if (newStr.ToString().Equals(string.Empty)) { }
            else if (!shopBundle.gameObject.activeSelf) { }
        }

        /// <summary>
        /// An empty time hides the bundle and centres the two featured gold slots at x = -200 and
        /// 200. A non-empty time shows the bundle and shifts them to -3 and 384, but only when the
        /// bundle was hidden, so repeated ticks don't reposition anything.
        /// </summary>
        void UpdateTimeSale(object oldStr, object newStr)
        {
            saleTime.text = newStr.ToString();
            if (newStr.ToString().Equals(string.Empty))
            {
                shopBundle.gameObject.SetActive(false);
                goldPanel.Find("Shop_gold1").localPosition = new Vector3(-200, 138, 0);
                goldPanel.Find("Shop_gold2").localPosition = new Vector3(200, 138, 0);
            }
            else if (!shopBundle.gameObject.activeSelf)
            {
                shopBundle.gameObject.SetActive(true);
                goldPanel.Find("Shop_gold1").localPosition = new Vector3(-3, 138, 0);
                goldPanel.Find("Shop_gold2").localPosition = new Vector3(384, 138, 0);
            }
        }
        
        public void ChangeAdCount()
        {
            // The ad count comes from PlayerPrefs key AD_PLAY_COUNT and defaults to 0.
            string adtext = PlayerPrefs.GetInt("AD_PLAY_COUNT", 0) + string.Empty;
			goldPanel.Find("Shop_ad/Button/Text_count").GetComponent<Text>().text = adtext;
        }

        /// <summary>
        /// Passing true shows the subscription tabs with the regular Price once the player has
        /// subscribed before, and otherwise the SalePrice. Passing false hides both tab pairs and
        /// the gold highlight but leaves the open panel as it is.
        /// </summary>
        private void ShowSubscribe(bool isActive)
        {
            if (isActive)
            {
                tabSub.SetActive(true);
                tabSub2.SetActive(true);
                if (subData != null)
                {
                    if (Player.Instance.SubscribeCounts > 0)
                    {
                        subscribe.Find("Text_price").GetComponent<Text>().text = "$" + subData.Price + "/week";
                    }
                    else
                    {
                        subscribe.Find("Text_price").GetComponent<Text>().text = "$" + subData.SalePrice + "/week";
                    }
                }
            }
            else
            {
                tabSub.SetActive(false);
                tabSub2.SetActive(false);
                tabgold.SetActive(false);
                tabgold2.SetActive(false);
                goldImage.SetActive(false);
            }
        }

        /// <summary>
        /// 初始化金币列表
        /// </summary>
        private void InitGoldList()
        {
            // The scroll panel is cleared first, so each Init rebuilds the list instead of
            // appending to it.
            Utility.clearPanel(panel);
            List<Item> goldItems = StaticData.GetInstance().GetGoldItem();
            int idx = 0;
            //金币收益
            GameObject item;
            int i;
            ItemBuyInfo itembuy;
            Transform target;
            for (i = 0; i < goldItems.Count; i++)
            {
                itembuy = StaticData.GetInstance().GetItemBuyInfoById(goldItems[i].ItemBuyInfo);
                // The first two items with BuyType 2 fill the fixed slots Shop_gold1 and
                // Shop_gold2, and every other item gets a new prefab under the scroll panel.
                if (itembuy.BuyType == 2 && idx < 2)
                {
                    idx++;
                    target = goldPanel.Find("Shop_gold" + idx);
                    InitGoldItem(target, itembuy, goldItems[i]);
                }
                else
                {
                    item = GameObject.Instantiate(itemPrefab);
                    item.name = "GoldItem" + i;
                    item.transform.SetParent(panel, false);
                    InitGoldItem(item.transform, itembuy, goldItems[i]);
                }
            }

            //panel大小适配
            Vector2 deltaSize = panel.GetComponent<RectTransform>().sizeDelta;
            // The height assumes two items sit in the fixed slots: 6 items give (6-2)*120 = 480,
            // and the panel is moved down by half of that, to -240.
            deltaSize.y = (goldItems.Count - 2) * 120;
            panel.localPosition = new Vector3(0, -deltaSize.y / 2, 0);
            panel.GetComponent<RectTransform>().sizeDelta = deltaSize;
        }

        /// <summary>
        /// Text_count shows the base amount and Text_add shows the bonus ItemNum − ItemActualNum,
        /// hidden when there is none. For BuyType 2 the bonus is also shown as a percentage, so
        /// 1200 over a base of 1000 shows "+20%".
        /// </summary>
        private void InitGoldItem(Transform goldTransform, ItemBuyInfo itembuy, Item goldItem)
        {
            goldTransform.Find("Text_count").GetComponent<Text>().text = itembuy.ItemActualNum + string.Empty;
            if (itembuy.BuyType == 2)
            {
                goldTransform.Find("Text_sale").GetComponent<Text>().text = "+" + ((itembuy.ItemNum - itembuy.ItemActualNum) * 100 / itembuy.ItemActualNum) + "%";
            }
            if (itembuy.ItemNum == itembuy.ItemActualNum)
            {
                goldTransform.Find("Text_add").gameObject.SetActive(false);
            }
            else
            {
                goldTransform.Find("Text_add").gameObject.SetActive(true);
                goldTransform.Find("Text_add").GetComponent<Text>().text = "+" + (itembuy.ItemNum - itembuy.ItemActualNum);
            }
            goldTransform.Find("Button/Text_coin").GetComponent<Text>().text = "$" + itembuy.Price;

            Sprite sprite = Resources.Load("Texture/UI/" + goldItem.Icon, typeof(Sprite)) as Sprite;
            goldTransform.Find("coin_icon").GetComponent<Image>().sprite = sprite;
            // The icon's RectTransform takes the sprite's own texture size, so icons keep their
            // native pixel dimensions.
            goldTransform.Find("coin_icon").GetComponent<RectTransform>().sizeDelta = sprite.textureRect.size;

            // The fixed slots are reused on every Init, so old listeners are removed first to keep
            // one click from starting several purchases.
            goldTransform.Find("Button").GetComponent<Button>().onClick.RemoveAllListeners();
            goldTransform.Find("Button").GetComponent<Button>().onClick.AddListener(() => OnGoldItemClick(itembuy, goldTransform));
        }

        /// <summary>
        /// 商品点击处理
        /// </summary>
        public void OnGoldItemClick(ItemBuyInfo itembuy, Transform target)
        {
            // The type and target are recorded even when itembuy is null, in which case no
            // purchase starts.
            purchaseType = PURCHASE_TYPE.Gold;
            curTarget = target;
            if (itembuy == null)
            {
                return;
            }
            curBuyInfo = itembuy;
            inappSup.PurchaseProduct(itembuy.AndroidCode,"shop");
        }

        /// <summary>
        /// 购买道具处理
        /// </summary>
        public void OnPropItemClick(int itemId, System.Action<int> purchaseCallback = null)
        {
            purchaseType = PURCHASE_TYPE.Prop;
            
            Item item = StaticData.GetInstance().GetItemById(itemId);
            if (item == null)
            {
                return;
            }
            curItem = item;
            ItemBuyInfo itembuy = StaticData.GetInstance().GetItemBuyInfoById(item.ItemBuyInfo);
            // The callback is stored before the buy-info check, so it replaces any earlier one
            // even when no purchase starts.
            callback = purchaseCallback;
            if (itembuy == null)
            {
                return;
            }
            curBuyInfo = itembuy;

            //商城购买行为跟踪
            EventTracker.Instance().Add("ButtonClick", "OnPropItemClick").Add("Item", curBuyInfo.AndroidCode).LogEvent("ShopBaoard");
            inappSup.PurchaseProduct(curBuyInfo.AndroidCode, "shop");
        }

        public void PurchaseResult(bool success, string productId)
        {
            Debug.Log("PurchaseResult:" + success + "," + productId);

            // Init loads subData and also rebuilds the whole window before the product id is
            // compared.
            if (subData == null)
            {
                Init();
            }

            string subId = subData.AndroidCode;
            // Results are told apart by product id: the subscription's AndroidCode takes this
            // branch, and every other id is treated as a consumable using the pending
            // purchaseType.
            if (subId.Equals(productId))
            {
                // A success hides the subscription tabs, and a failure shows them again.
                ShowSubscribe(!success);

                if (success)
                {
                    // This runs before the flag is set below, so CheckSubscribeState is called
                    // only when the player was already a subscriber.
                    if (LocalDynamicData.GetInstance().IsSubscriber == 1)
                    {
                        MainFrontController.Instance.CheckSubscribeState();
                    }

                    LocalDynamicData.GetInstance().IsSubscriber = 1;

                    // Rewards are granted only for a user-started purchase or a restore; a success
                    // without either flag only updates the subscriber state.
                    if (subPurchase || InAppPurchaseSup.RestorePurchase)
                    {
                        subPurchase = false;

                        if (subData.SubscribeReward > 0)
                        {
                            StartCoroutine(MainFrontController.Instance.ScrollGold(subData.SubscribeReward));
                            MainFrontController.Instance.PlayEffect("Effect", transform);
                        }

                        // A count above zero makes ShowSubscribe show the regular Price from now
                        // on.
                        Player.Instance.SubscribeCounts += 1;
                        Player.Instance.SubCltNums = 0;
                        
                        string[] ids = subData.UnlockRewardID.Split('|');
                        string[] nums = subData.UnlockRewardNum.Split('|');
                        int itemId, num;
                        for (int i = 0; i < ids.Length; i++)
                        {
                            if (!int.TryParse(ids[i], out itemId)) continue;
                            if (!int.TryParse(nums[i], out num)) continue;

                            // Each unlock id other than the daily-gold one is marked 1 (unlocked);
                            // its num must parse but is not used here.
                            if (itemId != 20000001)
                            {
                                DynamicData.GetInstance().UpdateTmpItemData(itemId, 1);
                            }
                        }

                        // windback is cleared first, so this close does not run the action of the
                        // caller that opened the window.
                        windback = null;
                        OnGoldPurchaseClose();

                        //增加订阅按钮
                        MainFrontController.Instance.AddSubscriptionToTop();
                    }
                }
                else
                {
                    // Any unsuccessful result for the subscription product clears the subscriber
                    // flag, relocks the unlock items with 0, and resets the card back if it was
                    // one of them.
                    LocalDynamicData.GetInstance().IsSubscriber = 0;
                    MainFrontController.Instance.ChangeTopItem(3, false);

                    if (subData != null)
                    {
                        string[] ids = subData.UnlockRewardID.Split('|');
                        string[] nums = subData.UnlockRewardNum.Split('|');

                        int itemId, num;
                        for (int i = 0; i < ids.Length; i++)
                        {
                            if (!int.TryParse(ids[i], out itemId)) continue;
                            if (!int.TryParse(nums[i], out num)) continue;

                            if (itemId != 20000001)
                            {
                                DynamicData.GetInstance().UpdateTmpItemData(itemId, 0);
                                if (Player.Instance.CardBack == itemId)
                                {
                                    Player.Instance.CardBack = 20500005;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (success)
                {
                    LocalDynamicData.GetInstance().IsPayUser = 1;
                    Debug.Log("purchaseType:" + purchaseType);
                    if (purchaseType == PURCHASE_TYPE.Gold)
                    {
                        if (curBuyInfo == null) { return; }
                        // Gold grants ItemNum, the bonus-inclusive amount, rounded to an int.
                        Player.Instance.Gold = Player.Instance.Gold + Mathf.RoundToInt(curBuyInfo.ItemNum);
                        PeltaLorLog.Instance.GpLogPurchase();
                        MainFrontController.Instance.PlayEffect("Effect", curTarget);
                    }
                    else if (purchaseType == PURCHASE_TYPE.Prop)
                    {
                        if (curItem == null) { return; }
                        // Prop purchases add exactly one to the stored count of curItem.
                        int count = DynamicData.GetInstance().GetItemData(curItem.ID).Count;
                        DynamicData.GetInstance().UpdateItemData(curItem.ID, count + 1, true);
                        PeltaLorLog.Instance.GpLogPurchase();
                        if (callback != null)
                        {
                            callback(curItem.ID);
                        }
                    }
                    else if (callback != null)
                    {
                        // A bundle has no single item.
                        callback(0);
                    }

                }
                else
                {
                    PeltaLorLog.Instance.GpLogPurchaseFail();
                    if (purchaseType == PURCHASE_TYPE.Bundle)
                    {
                        SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
                        saleBundle.TimeLimit += 10;
                    }
                }
            }
            // Every result is logged with its product id and success flag, whichever branch ran.
            EventTracker.Instance().Add("ButtonClick", "PurchaseResult").Add("Item", productId).Add("Status", "" + success).LogEvent("ShopBaoard");
        }

        /// <summary>
        /// 限时特惠礼包
        /// </summary>
        public void OnBundleClick(System.Action<int> purchaseCallback = null)
        {
            // The type and callback are set before the saved bundle is checked, so with no bundle
            // the state changes but no purchase starts.
            purchaseType = PURCHASE_TYPE.Bundle;
            callback = purchaseCallback;
            SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle == null)
            {
                return;
            }
            inappSup.PurchaseProduct(saleBundle.BundleId,"shop");
        }

        /// <summary>
        /// 购买订阅
        /// </summary>
        public void OnSubscriptionClick()
        {
            if (subData == null)
            {
                return;
            }
            // Marks the purchase as started by the user, so its success grants the one-time
            // rewards.
            subPurchase = true;
            inappSup.PurchaseProduct(subData.AndroidCode, "shop");
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public void OnGoldPurchaseClose()
        {
            // Closing from the help page returns to the subscription tab with all tabs shown;
            // otherwise the window hides and windback runs.
            if (helpPanel.gameObject.activeSelf)
            {
                helpPanel.gameObject.SetActive(false);
                tabSub.SetActive(true);
                tabSub2.SetActive(true);
                tabgold.SetActive(true);
                tabgold2.SetActive(true);
                OnTabClick(2);
            }
            else
            {
                AudioManager.Instance.PlaySound(AudioName.BTNClick);
                PopWinManager.Instance.HideWind(gameObject, false);
                if (null != CardHandle.Instance)
                {
                    CardHandle.Instance.SetGoldUIActive(false);
                }
                if (windback != null)
                {
                    windback();
                }
            }
        }

        /// <summary>
        /// 帮助点击
        /// </summary>
        void OnHelpClick()
        {
            // Help hides the subscription panel and every tab, which leaves the close button as
            // the only way back.
            helpPanel.gameObject.SetActive(true);
            subscribe.gameObject.SetActive(false);
            tabSub.SetActive(false);
            tabSub2.SetActive(false);
            subImage.SetActive(false);
            tabgold.SetActive(false);
            tabgold2.SetActive(false);
        }
    }
}
