/*
 * Asks the player to confirm leaving, with text chosen by the kind of exit and with the cost
 * shown. Init shows the child panel whose name matches the given QuitWind value and hides all the
 * others. Both buttons go through Close, which hides the window and runs the callback stored for
 * that button.
 */
using System;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 退出确认: one text panel per QuitWind kind (named after it) and the cost; confirm and cancel
    /// both close the window and run their own callback.
    /// </summary>
    public class QuitController : MonoBehaviour
    {
        private Transform root;
        private Action confirmAction;
        private Action cancelAction;

        void Awake()
        {
            root = transform.Find("animator/root");
            // The lambdas read the fields at click time, so each Init can swap the callbacks
            // without rewiring the buttons.
            root.Find("Button_ok").GetComponent<Button>().onClick.AddListener(() => Close(confirmAction));
            root.Find("Button_cancel").GetComponent<Button>().onClick.AddListener(() => Close(cancelAction));
        }

        public void Init(Action inConfirmAction, Action inCancelAction, Constants.QuitWind quitType, int cost)
        {
            confirmAction = inConfirmAction;
            cancelAction = inCancelAction;
            foreach (Constants.QuitWind type in Enum.GetValues(typeof(Constants.QuitWind)))
            {
                // Every QuitWind value must have a child of the same name under root, or Find
                // returns null here.
                root.Find(type.ToString()).gameObject.SetActive(type == quitType);
            }
            root.Find("Text_cost").GetComponent<Text>().text = cost + string.Empty;
        }

        private void Close(Action action)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
            if (action != null)
            {
                action();
            }
        }
    }
}
