/*
 * Confirms paying gold to redraw a festival's tasks. Init stores the event, the festival and an
 * optional buy action, clears the hint toggle and shows the event's reset cost. Confirming saves
 * the toggle into ResetHintShow and closes the window before anything else. It then opens the
 * need-gold window on a shortfall, hands off to the buy action if one was given, or deducts the
 * cost, resets the festival and refreshes the map itself.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 重置节日任务确认界面. Confirming pays ResetCost in gold and redraws the planet's festival
    /// tasks; the "no hint" toggle sets ResetHintShow, after which the holiday views reset without
    /// this window.
    /// </summary>
    public class ResetController : MonoBehaviour
    {
        private ChristmasEvent christmasEvent;
        private Festival festival;
        private Action<ChristmasEvent, Festival> buyAction;
        private Toggle toggleHint;

        void Awake()
        {
            toggleHint = transform.Find("animator/root/Toggle_hint").GetComponent<Toggle>();
            transform.Find("animator/root/Button_ok").GetComponent<Button>().onClick.AddListener(OnConfirmClick);
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        /// <summary>
        /// With no buyAction the window charges and resets by itself.
        /// </summary>
        public void Init(ChristmasEvent inChristmasEvent, Festival inFestival, Action<ChristmasEvent, Festival> inBuyAction = null)
        {
            christmasEvent = inChristmasEvent;
            festival = inFestival;
            buyAction = inBuyAction;
            // Cleared on each Init so a previous choice does not carry over into the next showing.
            toggleHint.isOn = false;
            transform.Find("animator/root/Text_cost").GetComponent<Text>().text = inChristmasEvent.ResetCost + string.Empty;
        }

        private void OnConfirmClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            // Saved before the gold check, so a ticked toggle takes effect even when the reset is
            // not paid for.
            LocalDynamicData.GetInstance().ResetHintShow = toggleHint.isOn ? 1 : 0;
            PopWinManager.Instance.HideWind(gameObject);
            if (Player.Instance.Gold < christmasEvent.ResetCost)
            {
                MainFrontController.Instance.PopNeedGold();
            }
            else if (buyAction != null)
            {
                // With a buy action, this window leaves both the charge and the reset to it and
                // takes no gold itself.
                buyAction(christmasEvent, festival);
            }
            else
            {
                // Example: 1000 gold and a ResetCost of 300 leave 700 gold and a fresh draw of
                // tasks.
                Player.Instance.Gold -= christmasEvent.ResetCost;
                DynamicData.GetInstance().ResetFestival(christmasEvent, festival);
                MainFrontController.Instance.RefreshMapProps();
            }
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
