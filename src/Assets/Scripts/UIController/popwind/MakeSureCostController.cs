/*
 * Confirms a gold payment chosen elsewhere. Init stores the cost and a callback, shows the amount
 * and, when the item id is known, the item's icon. Confirming closes the window, then either opens
 * the need-gold window or deducts the cost and runs the callback. The CostType argument is not
 * read.
 */
using System;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 购买确认界面: shows the price and the item it buys; confirming pays the gold and runs the
    /// callback, too little gold opens the need-gold window instead.
    /// </summary>
    public class MakeSureCostController : MonoBehaviour
    {
        public enum CostType
        {
            Gold
        }

        private int cost;
        private Action confirmAction;

        void Awake()
        {
            transform.Find("animator/root/Button_ok").GetComponent<Button>().onClick.AddListener(OnConfirmClick);
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        public void Init(int num, int itemId, CostType type, Action callback = null)
        {
            cost = num;
            confirmAction = callback;
            transform.Find("animator/root/Text_cost").GetComponent<Text>().text = num + string.Empty;
            Item item = StaticData.GetInstance().GetItemById(itemId);
            // An unknown item id leaves whatever icon the window showed last.
            if (item != null)
            {
                transform.Find("animator/root/Image_item").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
            }
        }

        private void OnConfirmClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            // The window is hidden before the gold check, so on a shortfall it closes, the
            // need-gold window opens and the callback does not run.
            PopWinManager.Instance.HideWind(gameObject);
            if (Player.Instance.Gold < cost)
            {
                MainFrontController.Instance.PopNeedGold();
                return;
            }
            // Example: with 200 gold and a cost of 150, 50 gold remains and the callback fires;
            // with a cost of 250 nothing changes.
            Player.Instance.Gold -= cost;
            if (confirmAction != null)
            {
                confirmAction();
            }
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
