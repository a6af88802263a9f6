/*
 * A pop-up shows a coin amount with a chest, and Init must run first because it stores the amount
 * that the claim button grants. Claiming starts MainFrontController.ScrollGold with those coins,
 * counts the collection, stamps the current time, hides the subscription top icon and closes the
 * pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Framework.SQLite3;
namespace Assets.Scripts.UIController.popwind
{
    public class SubRewardController : MonoBehaviour
    {
        private int coins;
        private GameObject chest;
        void Awake()
        {
            transform.Find("Button_ok").GetComponent<Button>().onClick.AddListener(OnClaimClick);
            chest = transform.Find("chest").gameObject;
        }


        public void Init(int InCoins)
        {
            chest.SetActive(true);
            transform.Find("Text_coin").GetComponent<Text>().text =  string.Empty + InCoins;
            coins = InCoins;
        }

        /// <summary>
        /// Each claim adds to SubCltNums and records SubscribeTime; a new subscription purchase
        /// resets SubCltNums to 0.
        /// </summary>
        void OnClaimClick()
        {
            AudioManager.Instance.PlaySound(AudioName.CoinsBuyBTN);
            StartCoroutine(MainFrontController.Instance.ScrollGold(coins));
            Player.Instance.SubCltNums += 1;
            Player.Instance.SubscribeTime = TimeUtil.GetTimeStamp().ToString();
            MainFrontController.Instance.SetTopIconActive((int)Constants.TopItem.Subscription, false);
            PopWinManager.Instance.HideWind(gameObject, false);
            chest.SetActive(false);
        }
    }
}
