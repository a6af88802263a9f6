/*
 * Shows a coin reward. Init displays the amount and stores it, and the OK button credits it to the
 * player's gold, plays "Effect" and hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.SQLite3;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Assets.Scripts.Data;

namespace Assets.Scripts.UIController.popwind { 
public class WheelRewardController : MonoBehaviour
    {
        Text textCoin;
        int coins;

        void Awake()
        {
            textCoin = transform.Find("Text_coin").GetComponent<Text>();
            Button buttonOk = transform.Find("Button_ok").GetComponent<Button>();
            buttonOk.onClick.AddListener(OnClose);
        }

        public void Init(int InCoins)
        {
            this.textCoin.text = InCoins + string.Empty;
            coins = InCoins;
        }

        private void OnClose()
        {
            // Gold is credited only here; without an earlier Init, coins is 0 and nothing is
            // added.
            Player.Instance.Gold += coins;
            MainFrontController.Instance.PlayEffect("Effect", transform);
            PopWinManager.Instance.HideWind(gameObject, false);
        }
}
}
