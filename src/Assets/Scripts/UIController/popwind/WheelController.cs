/*
 * Runs the milestone wheel. Awake loads the Turntable rows once. Init stores the milestone,
 * re-enables the spin button, resets the wheel's rotation and fills slots 1 to n with each
 * reward's icon and count. A spin disables the button, draws a slot index, records the milestone
 * and refreshes the map, then plays a three-second turn. When the turn ends it grants the drawn
 * item, passing OnCloseClick so the window closes once the reward window is done.
 */
using System.Collections.Generic;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 里程碑转盘: one spin per milestone. The wheel stops on a slot drawn by the Turntable weights,
    /// the milestone is marked played and the slot's item is granted; the window closes once the
    /// reward window is done.
    /// </summary>
    public class WheelController : MonoBehaviour
    {
        private Transform wheel;
        private Button buttonSpin;
        private MileStone mileStone;
        private List<Turntable> rewards;

        void Awake()
        {
            wheel = transform.Find("Wheel");
            buttonSpin = transform.Find("Button_spin").GetComponent<Button>();
            buttonSpin.onClick.AddListener(OnSpinClick);
            transform.Find("Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            // Loaded once per window instance; every later Init and spin reuses this list.
            rewards = StaticData.Handle.SelectListT<Turntable>(string.Empty);
        }

        public void Init(MileStone inMileStone)
        {
            mileStone = inMileStone;
            buttonSpin.interactable = true;
            // Resetting the rotation puts reward 0 back at the rest position, matching the
            // zero-angle start the spin assumes.
            wheel.localRotation = Quaternion.identity;
            // Slot i + 1 shows reward i.
            for (int i = 0; i < rewards.Count; i++)
            {
                Item item = StaticData.GetInstance().GetItemById(rewards[i].ItemID);
                wheel.Find((i + 1) + "/Image").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
                wheel.Find((i + 1) + "/Text").GetComponent<Text>().text = rewards[i].ItemNum + string.Empty;
            }
        }

        private void OnSpinClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            // Disabled first so a second tap during the spin cannot draw again.
            buttonSpin.interactable = false;
            int index = StaticData.GetInstance().RandomWheelItem(rewards);
            // The milestone is recorded as soon as the slot is drawn, before the animation starts
            // rather than when it ends.
            DynamicData.GetInstance().UpdateMileStoneData(mileStone.UnlockLevel);
            MainFrontController.Instance.RefreshMailStone();
            // The wheel turns by index / count of a full turn from rest; for example, index 2 of 8
            // slots ends at -90 degrees, and index 0 ends where it started.
            wheel.DOLocalRotateQuaternion(Quaternion.Euler(0f, 0f, -360f * index / rewards.Count), 3f).OnComplete(() =>
            {
                Item item = StaticData.GetInstance().GetItemById(rewards[index].ItemID);
                ClaimUtil.ClaimWheelItem(item, rewards[index].ItemNum, "Wheel", transform, OnCloseClick);
            });
        }

        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
        }
    }
}
