/*
 * Asks the player for a store rating. Rating sets the IS_RATE flag in PlayerPrefs, adds
 * RATE_REWARD gold, plays the gold effect, opens the app's store page by its bundle identifier and
 * closes. The later button stores a retry time one day ahead. Both paths end in Close, which runs
 * the caller's callback.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 评分: rating opens the store page, pays RATE_REWARD once and never asks again; "later" asks
    /// again one day on (LocalDynamicData.IsPopRate reads RateTime).
    /// </summary>
    public class RateController : MonoBehaviour
    {
        private Action closeCallback;

        void Awake()
        {
            transform.Find("animator/root/Button_rate").GetComponent<Button>().onClick.AddListener(OnRateClick);
            transform.Find("animator/root/Button_later").GetComponent<Button>().onClick.AddListener(OnLaterClick);
        }

        public void Init(Action callback = null)
        {
            closeCallback = callback;
        }

        private void OnRateClick()
        {
            PlayerPrefs.SetInt(Constants.IS_RATE, 1);
            Player.Instance.Gold += Constants.RATE_REWARD;
            MainFrontController.Instance.PlayEffect(Constants.GOLD_EFFECT, transform);
            // The page is found by Application.identifier, so it follows the build's bundle id.
            Application.OpenURL("market://details?id=" + Application.identifier);
            Close();
        }

        private void OnLaterClick()
        {
            // 86400 is the number of seconds in a day; for example, a current stamp of 1000 stores
            // the string "87400".
            LocalDynamicData.GetInstance().RateTime = TimeUtil.GetTimeStamp() + 86400 + string.Empty;
            Close();
        }

        private void Close()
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
