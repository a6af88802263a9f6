/*
 * Offers a way to the gold shop when gold runs short. The shop button closes this window and then
 * opens the gold purchase flow, while the close button only hides the window.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 金币不足: leads to the gold shop or just closes.
    /// </summary>
    public class NeedGoldController : MonoBehaviour
    {
        void Awake()
        {
            transform.Find("animator/root/Button_shop").GetComponent<Button>().onClick.AddListener(OnShopClick);
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        private void OnShopClick()
        {
            // Closing first plays the click sound and hides this window before the shop is opened.
            OnCloseClick();
            MainFrontController.Instance.OnGoldPurchaseClick();
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
