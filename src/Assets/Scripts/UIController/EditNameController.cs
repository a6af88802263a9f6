/*
 * Drives the rename dialog, which charges gold that rises with each rename. Awake caches the UI
 * and the first PlayerNameCost row. Init must run on every opening: it loads the rename counter
 * and fixes the price shown. Edits are cut to 16 characters, and the gray button tracks whether
 * the text still equals the current name. Save either charges gold, bumps and persists the
 * counter, and applies the name, or opens the need-gold popup. Both outcomes are logged.
 */
using Assets.PeltaLor.Analysis;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class EditNameController : MonoBehaviour
    {
        private Text textTip;

        private InputField inputName;

        private Text textHint;

        private Text textRename;

        private PlayerNameCost nameCost;

        /// <summary>
        /// Achievement record whose Count is the number of past renames; loaded in Init and
        /// incremented in OnSaveClick.
        /// </summary>
        private AchievementData renameTime;

        /// <summary>
        /// Price fixed in Init and not recomputed until the next Init.
        /// </summary>
        private int cost;

        private GameObject buttonGray;

        private void Awake()
        {
            transform.localPosition = new Vector3(0f, Screen.height);
            textTip = transform.Find("animator/root/Text_tip").GetComponent<Text>();
            textRename = transform.Find("animator/root/Text_rename").GetComponent<Text>();
            inputName = transform.Find("animator/root/InputField").GetComponent<InputField>();
            textHint = inputName.transform.Find("Text").GetComponent<Text>();
            // Only row 0 is read; its Cost, Interval and LimitThreshold set the price formula in
            // Init.
            nameCost = StaticData.Handle.SelectTByIndex<PlayerNameCost>(0);
            inputName.onValueChanged.AddListener(OnValueChanged);
            transform.Find("animator/root/Button_cancel").GetComponent<Button>().onClick.AddListener(OnCancelClick);
            transform.Find("animator/root/Button_save").GetComponent<Button>().onClick.AddListener(OnSaveClick);
            buttonGray = transform.Find("animator/root/Button_gray").gameObject;
            transform.localPosition = Vector3.zero;
        }

        public void Init()
        {
            buttonGray.SetActive(true);
            textHint.text = string.Empty;
            inputName.text = Player.Instance.Name;
            textTip.text = string.Empty;
            renameTime = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.RenameTime);
            // Price grows linearly and is capped. With Cost 100, Interval 50 and LimitThreshold
            // 300, two past renames give 100+2*50=200, and five give 350, capped to 300.
            cost = Mathf.Min(nameCost.Cost + renameTime.Count * nameCost.Interval, nameCost.LimitThreshold);
            textRename.text = "Rename cost:" + cost;
        }

        public void OnValueChanged(string text)
        {
            Debug.Log("onValueChanged:" + text);
            if (text.Length > 16)
            {
                // Writing inputName.text fires onValueChanged again, so this handler re-enters
                // with the 16-character string.
                inputName.text = text.Substring(0, 16);
                textTip.text = "16 words limited";
            }
            // The gray button is active exactly when the passed text equals the player's current
            // name.
            buttonGray.SetActive(text.Equals(Player.Instance.Name));
        }

        public void OnCancelClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            OnWinClose();
        }

        public void OnSaveClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            string status;
            // On success the counter is incremented and saved before the gold is taken, so the
            // next Init prices one more rename.
            if (Player.Instance.Gold >= cost)
            {
                renameTime.Count++;
                DynamicData.GetInstance().UpdateAchievementData(renameTime, true);
                Player.Instance.Gold -= cost;
                Player.Instance.Name = inputName.text;
                OnWinClose();
                status = "succes";
            }
            else
            {
                // With too little gold nothing is charged and the dialog stays open.
                MainFrontController.Instance.PopNeedGold();
                status = "PopNeedGold";
            }
            // Logged on both branches with the status string set above.
            EventTracker.Instance().Add("ButtonClick", "OnSaveClick").Add("Status", status)
                .LogEvent("EditNameBaoard");
        }

        private void OnWinClose()
        {
            PopWinManager.Instance.HideWind(gameObject, isAbove: false);
        }
    }
}
