/*
 * Shows a reward popup listing items from parallel id and count arrays. Init stores an optional
 * close callback, shows the mask, clears the panel and adds one prefab entry per reward. It then
 * schedules OnCloseClick after 3 s. Closing cancels that timer, hides mask and window, and runs
 * the callback.
 */
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    public class CollectionController : MonoBehaviour
    {
        private GameObject bundleScroll;

        private GameObject mask;

        private Transform bundlePanel;

        private GameObject itemCollect0;

        private Vector2 cardSize;

        private Vector2 goldSize;

        private Action closeCallback;

        private void Awake()
        {
            mask = transform.Find("Mask").gameObject;
            bundleScroll = transform.Find("animator/root/BundleScroll").gameObject;
            bundlePanel = bundleScroll.transform.Find("Panel");
            // The entry prefab is loaded once here and instantiated per reward.
            itemCollect0 = (Resources.Load("Prefab/Item_collect") as GameObject);
            transform.Find("animator/root/Button").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            cardSize = new Vector2(100f, 140f);
            goldSize = new Vector2(100f, 96f);
        }

        public void Init(string[] rewardId, string[] rewardNum, Action callback = null)
        {
            closeCallback = callback;
            mask.SetActive(true);
            Utility.clearPanel(bundlePanel);
            InitBundlePanel(rewardId, rewardNum);
            // Auto-close after 3 seconds unless closed earlier.
            Invoke("OnCloseClick", 3f);
        }

        private void InitBundlePanel(string[] rewardId, string[] rewardNum)
        {
			int index = 0;
			// rewardNum must be at least as long as rewardId, or indexing it throws.
			while (index < rewardId.Length)
			{
				Transform entry = Instantiate(itemCollect0).transform;
				entry.SetParent(bundlePanel, worldPositionStays: false);
				// int.Parse throws on an id string that is not a number.
				Item itemById = StaticData.GetInstance().GetItemById(int.Parse(rewardId[index]));
				// Ids 20300001, 20300002 and the range 20500001–20599999 use the Card folder and
				// the taller cardSize. 20400001–20499999 uses the figure folder, and any other id
				// uses UI. Both of the latter use goldSize.
				if (itemById.ID == 20300001 || itemById.ID == 20300002 || (itemById.ID >= 20500001 && itemById.ID < 20600000))
				{
					entry.Find("Image").GetComponent<Image>().sprite = (Resources.Load("Texture/Card/" + itemById.Icon, typeof(Sprite)) as Sprite);
					entry.Find("Image").GetComponent<RectTransform>().sizeDelta = cardSize;
				}
				else if (itemById.ID >= 20400001 && itemById.ID < 20500000)
				{
					entry.Find("Image").GetComponent<Image>().sprite = (Resources.Load("Texture/figure/" + itemById.Icon, typeof(Sprite)) as Sprite);
					entry.Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize;
				}
				else
				{
					entry.Find("Image").GetComponent<Image>().sprite = (Resources.Load("Texture/UI/" + itemById.Icon, typeof(Sprite)) as Sprite);
					entry.Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize;
				}
				entry.Find("Text_count").GetComponent<Text>().text = "x" + rewardNum[index];
				index++;
			}
			Vector2 sizeDelta = bundlePanel.GetComponent<RectTransform>().sizeDelta;
			// Each entry takes 192 units. Three entries give width 576, and the panel is shifted
			// to x = -288.
			sizeDelta.x = bundlePanel.childCount * 192;
			bundlePanel.GetComponent<RectTransform>().sizeDelta = sizeDelta;
			bundlePanel.localPosition = new Vector3((0f - sizeDelta.x) / 2f, bundlePanel.localPosition.y, bundlePanel.localPosition.z);
			// Up to five entries (960 wide) shrink the scroll view to the panel. With more, the
			// scroll view keeps its own size.
			if (bundlePanel.childCount <= 5)
			{
				bundleScroll.transform.GetComponent<RectTransform>().sizeDelta = sizeDelta;
			}
		}

		private void OnCloseClick()
		{
			// Cancelling the pending Invoke keeps a manual close from being followed by a second
			// close and a second callback at the 3-second mark.
			CancelInvoke("OnCloseClick");
			mask.SetActive(false);
			PopWinManager.Instance.HideWind(gameObject, isAbove: true);
			if (closeCallback != null)
			{
				closeCallback();
			}
		}
    }
}
