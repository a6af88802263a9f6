/*
 * Shows a network error notice whose only button plays the click sound and hides the window
 * through the pop-up manager.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 网络异常: a notice that closes on OK.
    /// </summary>
    public class NetworkErrorController : MonoBehaviour
    {
        void Awake()
        {
            // Wired once in Awake, so every later showing reuses the same listener.
            transform.Find("animator/root/Button_ok").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
