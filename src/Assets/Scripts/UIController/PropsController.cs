/*
 * Sells one booster for gold. Init looks up the item and its unlock info to get the price, then
 * fills the window. A buy click checks the player's gold, deducts the price, logs the spend,
 * grants one of the item and closes the window. It then raises the static changeProps event and
 * passes the price to the success callback. Closing instead runs the failure callback. Init must
 * run before either button is used, since both rely on the fields it sets.
 */
using System;
using Assets.PeltaLor.utils;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// 道具购买: one booster for its gold price (ItemUnlockInfo.ActualNeedNum). A purchase raises
    /// changeProps and hands the price to the succeed callback; closing without buying runs the
    /// failed callback.
    /// </summary>
    public class PropsController : MonoBehaviour
    {
        /// <summary>
        /// Static, so a listener stays subscribed until it removes itself, whichever window
        /// instance raises the event.
        /// </summary>
        public static event Action changeProps;

        private Transform root;
        private int propId;
        private int price;
        private Action<int> buySucceedAction;
        private Action buyFailedAction;

        void Awake()
        {
            root = transform.Find("animator/root");
            root.Find("Button_buy").GetComponent<Button>().onClick.AddListener(OnBuyClick);
            root.Find("Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        public void Init(int itemId, Action<int> inBuySucceedAction = null, Action inBuyFailedAction = null)
        {
            propId = itemId;
            buySucceedAction = inBuySucceedAction;
            buyFailedAction = inBuyFailedAction;
            Item item = StaticData.GetInstance().GetItemById(itemId);
            // The price is fixed when Init runs and used unchanged by the later buy click.
            price = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo).ActualNeedNum;
            root.Find("Image_prop").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
            root.Find("Text_name").GetComponent<Text>().text = item.Name;
            root.Find("Text_des").GetComponent<Text>().text = item.Des;
            root.Find("Button_buy/Text").GetComponent<Text>().text = price + string.Empty;
        }

        private void OnBuyClick()
        {
            // With too little gold the window stays open and no callback runs, so the caller is
            // still waiting for a buy or a close.
            if (Player.Instance.Gold < price)
            {
                MainFrontController.Instance.PopNeedGold();
                return;
            }
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
            // Example: 500 gold and a price of 120 leave 380 gold, and the player gets one more of
            // the item.
            Player.Instance.Gold -= price;
            PeltaLorLog.Instance.GpLogGoldSpend(price, "BuyProps", null != CardHandle.Instance);
            ClaimUtil.ClaimItem(propId, 1, "Props");
            // The window is hidden before the event and the success callback run.
            PopWinManager.Instance.HideWind(gameObject);
            if (changeProps != null)
            {
                changeProps();
            }
            if (buySucceedAction != null)
            {
                buySucceedAction(price);
            }
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
            if (buyFailedAction != null)
            {
                buyFailedAction();
            }
        }
    }
}
