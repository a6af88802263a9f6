using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 生命值已满: a notice that lives are already full; closes on OK.
    /// </summary>
    public class NeedNotLiveController : MonoBehaviour
    {
        void Awake()
        {
            transform.Find("animator/root/Button_ok").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
