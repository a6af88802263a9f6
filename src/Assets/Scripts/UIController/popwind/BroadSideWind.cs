/*
 * Shows a side banner for a ChristmasEvent. Init fills in the reset price, the tool progress and
 * the tool icon, then slides the root in from the left over 0.5 s. HideBroadSide is invoked after
 * 3 s to slide it back out. Reset click either pays gold and overwrites the stored festival with
 * fresh levels and state, or opens the reset window, depending on a saved flag.
 */
using Assets.Scripts.define;
using DG.Tweening;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;
namespace Assets.Scripts.UIController.popwind
{
	public class BroadSideWind : MonoBehaviour
	{
		private Transform root;

		private Text textGold;

		private Text textProcess;

		private Image imageTool;

		private Button buttonReset;

		/// <summary>
		/// Both are set in Init and read by OnResetClick, so Init must precede any reset click.
		/// </summary>
		private ChristmasEvent christmasEvent;

		private Festival festival;

		private void Awake()
		{
			root = transform.Find("root");
			buttonReset = root.Find("Button_reset").GetComponent<Button>();
			buttonReset.onClick.AddListener(OnResetClick);
			textGold = root.Find("Button_reset/Text_coin").GetComponent<Text>();
			textProcess = root.Find("Text_process").GetComponent<Text>();
			imageTool = root.Find("Image_prop").GetComponent<Image>();
		}

		public void Init(ChristmasEvent inChristmasEvent, Festival inFestival)
		{
			christmasEvent = inChristmasEvent;
			festival = inFestival;
			textGold.text = christmasEvent.ResetCost + string.Empty;
			int count = DynamicData.GetInstance().GetItemData(christmasEvent.ToolID).Count;
			// Progress shows owned tool count over the required count, for example "3/10".
			textProcess.text = count + "/" + christmasEvent.NeedToolNum;
			Sprite sprite = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(inChristmasEvent.ToolID).Icon, typeof(Sprite)) as Sprite;
			imageTool.sprite = sprite;
			// The image is sized to the sprite's texture rect, so the icon shows at its source
			// pixel size.
			imageTool.gameObject.GetComponent<RectTransform>().sizeDelta = sprite.textureRect.size;
			Vector3 localPosition = root.localPosition;
			float width = root.GetComponent<RectTransform>().sizeDelta.x;
			// The start x is one full width left of the target. With width 400 it starts at -1160
			// and moves to -760.
			root.localPosition = new Vector3(-width / 2f - 960f, localPosition.y, localPosition.z);
			root.DOLocalMoveX(width / 2f - 960f, 0.5f, false);
			Invoke("HideBroadSide", 3f);
		}

		public void HideBroadSide()
		{
			float width = root.GetComponent<RectTransform>().sizeDelta.x;
			root.DOLocalMoveX(-width / 2f - 960f, 0.5f, false);
		}

		public void OnResetClick()
		{
			// A flag of 1 pays directly here. Any other value opens the reset window instead.
			if (Assets.Scripts.Data.LocalDynamicData.GetInstance().ResetHintShow == 1)
			{
				if (christmasEvent.ResetCostCur == Constants.ITEM_GOLD)
				{
					if (Player.Instance.Gold >= christmasEvent.ResetCost)
					{
						Player.Instance.Gold -= christmasEvent.ResetCost;
						Festival freshFestival = DynamicData.GetInstance().CreateFestival(christmasEvent);
						// Only Levels and State are copied into the held festival object, so
						// everything else on it is kept. The object is then saved through Update.
						this.festival.Levels = freshFestival.Levels;
						this.festival.State = freshFestival.State;
						DynamicData.GetInstance().Update(this.festival);
					}
					else
					{
						MainFrontController.Instance.PopNeedGold();
					}
				}
			}
			else
			{
				MainFrontController.Instance.PopResetWind(christmasEvent, festival, null);
			}
		}
	}
}
