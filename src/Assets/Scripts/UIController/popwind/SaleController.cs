/*
 * Shows the timed sale bundle saved through PlayerPrefsUtility and sells it. Init reads the bundle
 * and fills in the prices, the discount and one slot per item. While the window is enabled,
 * changes to Player.SaleTime redraw the countdown text. Buying goes through the main controller's
 * purchase flow. On success the sale is ended, its time cleared, the window closed and the
 * bundle's items granted.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 倒计时优惠礼包: the saved SaleBundle with its prices, items and countdown. A paid bundle
    /// grants its items and ends the sale.
    /// </summary>
    public class SaleController : MonoBehaviour
    {
        private Transform root;
        private Text textTime;
        private SaleBundle saleBundle;
        private Action closeCallback;

        void Awake()
        {
            root = transform.Find("animator/root");
            textTime = root.Find("Text_time").GetComponent<Text>();
            root.Find("Button_buy").GetComponent<Button>().onClick.AddListener(OnBuyClick);
            root.Find("Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        void OnEnable()
        {
            Player.Instance.Register(PlayerEnum.SaleTime, UpdateSaleTime);
        }

        void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.SaleTime, UpdateSaleTime);
        }

        public void Init(Action callback = null)
        {
            closeCallback = callback;
            textTime.text = Player.Instance.SaleTime;
            saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            // With no saved bundle only the countdown is drawn; the prices and item slots keep
            // whatever they showed before.
            if (saleBundle == null)
            {
                return;
            }
            root.Find("Text_price1").GetComponent<Text>().text = "$" + saleBundle.CostPrice;
            root.Find("Text_price2").GetComponent<Text>().text = "$" + saleBundle.CurrentPrice;
            // Whole percent saved off the original price. Example: a cost price of 10 and a
            // current price of 4 give (10 - 4) * 100 / 10 = 60, shown as "60%".
            root.Find("Text_off").GetComponent<Text>().text = (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) * 100 / saleBundle.CostPrice) + "%";

            Transform panel = root.Find("Panel");
            panel.clearPanel();
            // ItemIds and ItemNums are parallel pipe-separated lists: entry i of one pairs with
            // entry i of the other, so both must hold the same number of entries.
            string[] ids = saleBundle.ItemIds.Split('|');
            string[] nums = saleBundle.ItemNums.Split('|');
            for (int i = 0; i < ids.Length; i++)
            {
                // A non-numeric id throws here, and the remaining slots are not built.
                int id = int.Parse(ids[i]);
                Transform item = Instantiate(Resources.Load("Prefab/Item_collect") as GameObject).transform;
                item.SetParent(panel, false);
                // Card faces and backs have their own art folder.
                string path = (id == 20300001 || id == 20300002 || id >= 20500001) ? "Texture/Card/" : "Texture/UI/";
                item.Find("Image").GetComponent<Image>().sprite = Resources.Load(path + StaticData.GetInstance().GetItemById(id).Icon, typeof(Sprite)) as Sprite;
                item.Find("Text_count").GetComponent<Text>().text = "x" + nums[i];
            }
        }

        private void UpdateSaleTime(object oldStr, object newStr)
        {
            // Only the new value is shown; the old one is ignored.
            textTime.text = newStr.ToString();
        }

        private void OnBuyClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            MainFrontController.Instance.PurchaseBundle(OnBundleBought);
        }

        private void OnBundleBought(int itemId)
        {
            // The sale is ended and its time cleared before the window closes and the items are
            // granted.
            MainFrontController.Instance.EndTimeSale();
            Player.Instance.SaleTime = string.Empty;
            OnCloseClick();
            // Runs after OnCloseClick, so closeCallback fires before the items are granted. The
            // ids and counts are split again from the bundle stored at Init.
            ClaimUtil.ClaimRewards(saleBundle.ItemIds.Split('|'), saleBundle.ItemNums.Split('|'), "SaleBundle", transform);
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
            if (closeCallback != null)
            {
                closeCallback();
            }
        }
    }
}
