/*
 * Drives a settings button that opens and closes a Spine menu with music, sound, guide, option and
 * contact entries. OnClicked toggles the open state and CloseSet forces it closed, and both go
 * through PlayAnimation. PlayAnimation shows two click-to-close masks, pauses CardHandle while the
 * menu is open, plays the open or close animation and logs the state through EventTracker. The
 * music and sound entries flip AudioManager switches and show a Close overlay while a switch is
 * off; the other entries forward to MainFrontController.
 */
using Assets.PeltaLor.Analysis;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class SetBool : MonoBehaviour
    {

        /// <summary>
        /// True while the menu is shown, and false after Start.
        /// </summary>
        private bool isOpen;
        private GameObject mask;
        private GameObject maskTop;

        private GameObject musicGameObj;
        private GameObject soundGameObj;

        private Spine.Unity.SkeletonAnimation btnAnimation;

        private void Start()
        {
            this.isOpen = false;
            this.transform.GetComponent<Button>().onClick.AddListener(OnClicked);

            this.btnAnimation = this.transform.Find("Button").GetComponent<Spine.Unity.SkeletonAnimation>();

            // Close overlays that mark a switched-off setting; their parents are the buttons that
            // flip the switch.
            this.musicGameObj = this.transform.Find("Button/skeletonRoot/root/All/button/1/Button_1music/Close").gameObject;
            this.soundGameObj = this.transform.Find("Button/skeletonRoot/root/All/button/2/Button_2sound/Close").gameObject;

            // Each overlay is active exactly when its switch is off; for example, MusicSwitch
            // false shows the music overlay.
            this.musicGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.MusicSwitch);

            this.soundGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.SoundSwitch);

            this.musicGameObj.transform.parent.GetComponent<Button>().onClick.AddListener(this.SetMusicSwitchState);
            this.soundGameObj.transform.parent.GetComponent<Button>().onClick.AddListener(this.SetSouncSwitchState);

            this.transform.Find("Button/skeletonRoot/root/All/button/4/Button_4guide").GetComponent<Button>().onClick.AddListener(OnGudieClick);
            this.transform.Find("Button/skeletonRoot/root/All/button/3/Button_3set").GetComponent<Button>().onClick.AddListener(OnOptionBtnClick);
            this.transform.Find("Button/skeletonRoot/root/All/button/5/Button_5email").GetComponent<Button>().onClick.AddListener(OnContactUsClick);

            this.mask = this.transform.Find("Mask").gameObject;
            // MaskTop lives under MainFrontController, so that instance must exist before this
            // Start runs.
            this.maskTop = MainFrontController.Instance.transform.Find("MaskTop").gameObject;
            // Both the local mask and the one under MainFrontController close the menu when
            // clicked.
            this.mask.transform.GetComponent<Button>().onClick.AddListener(this.CloseSet);
            this.mask.SetActive(false);
            this.maskTop.transform.GetComponent<Button>().onClick.AddListener(this.CloseSet);
            this.maskTop.SetActive(false);
        }

        public void SetMusicSwitchState()
        {
            // Flips the switch and re-syncs its overlay. The logged status is the negated switch,
            // so True means music is now off.
            MonoSingleton<AudioManager>.Instance.MusicSwitch = !MonoSingleton<AudioManager>.Instance.MusicSwitch;
            this.musicGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.MusicSwitch);
            EventTracker.Instance().Add("ButtonClick", "SetMusicSwitchState").Add("Status_SetMusicSwitchState", !MonoSingleton<AudioManager>.Instance.MusicSwitch + string.Empty).LogEvent("Setting_ui");
        }

        public void SetSouncSwitchState()
        {
            // As with music, True in the log means sound is now off.
            MonoSingleton<AudioManager>.Instance.SoundSwitch = !MonoSingleton<AudioManager>.Instance.SoundSwitch;
            this.soundGameObj.SetActive(!MonoSingleton<AudioManager>.Instance.SoundSwitch);
            EventTracker.Instance().Add("ButtonClick", "SetSouncSwitchState").Add("Status_SetSouncSwitchState", !MonoSingleton<AudioManager>.Instance.SoundSwitch + string.Empty).LogEvent("Setting_ui");
        }

        /// <summary>
        /// 关闭设置界面
        /// </summary>
        public void CloseSet()
        {
            // Forces the menu closed instead of toggling, so mask clicks never reopen it. If the
            // menu is already closed, it still plays close and logs.
            this.isOpen = false;
            this.PlayAnimation();
        }

        /// <summary>
        /// set btn click
        /// </summary>
        public void OnClicked()
        {
            this.isOpen = !this.isOpen;
            this.PlayAnimation();
        }

        /// <summary>
        /// The masks follow isOpen, and Status_set is logged as True or False. CardHandle is paused
        /// while the menu is open and resumed on close; the null checks let this run in scenes with
        /// no CardHandle instance.
        /// </summary>
        private void PlayAnimation()
        {
            this.mask.SetActive(isOpen);
            this.maskTop.SetActive(isOpen);

            EventTracker.Instance().Add("ButtonClick", "OnSettingClick").Add("Status_set", isOpen + string.Empty).LogEvent("Setting_ui");

            if (null != CardHandle.Instance)
            {
                CardHandle.Instance.Pause(isOpen);
            }

            if (this.isOpen)
            {
                this.btnAnimation.state.SetAnimation(0, "open", false);

                if (null != CardHandle.Instance)
                {
                    CardHandle.Instance.Pause(true);
                }
            }
            else
            {
                this.btnAnimation.state.SetAnimation(0, "close", false);

                if (null != CardHandle.Instance)
                {
                    CardHandle.Instance.Pause(false);
                }
            }
        }

        /// <summary>
        /// guide btn click
        /// </summary>
        public void OnGudieClick()
        {
            MainFrontController.Instance.OnGuideClick();
            EventTracker.Instance().Add("ButtonClick", "OnGudieClick").LogEvent("Setting_ui");
        }

        /// <summary>
        /// option btn click
        /// </summary>
        public void OnOptionBtnClick()
        {
            MainFrontController.Instance.OnOptionBtnClick();
            EventTracker.Instance().Add("ButtonClick", "OnOptionBtnClick").LogEvent("Setting_ui");
        }

        /// <summary>
        /// Contact us click
        /// </summary>
        public void OnContactUsClick()
        {
            MainFrontController.Instance.OnContactUsClick();
            EventTracker.Instance().Add("ButtonClick", "OnContactUsClick").LogEvent("Setting_ui");
        }
    }
}
