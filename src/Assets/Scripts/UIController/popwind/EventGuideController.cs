/*
 * Shows a popup with a close button and a go button, and both hide the window. Close runs the
 * callback given to Init directly, while go hands that callback on to
 * MainFrontController.OnHolidayClick instead.
 */
using Assets.Scripts.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    public class EventGuideController : MonoBehaviour
    {
        private Action popCallback;

        void Awake()
        {
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            transform.Find("animator/root/Button_go").GetComponent<Button>().onClick.AddListener(OnGoClick);
        }

        /// <summary>
        /// May be called with no callback, and then close runs nothing after hiding.
        /// </summary>
        public void Init(Action callback = null)
        {
            popCallback = callback;
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject, false);
            if (popCallback != null)
            {
                popCallback();
            }
        }

        private void OnGoClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject, false);
            MainFrontController.Instance.OnHolidayClick(popCallback);
        }
    }
}
