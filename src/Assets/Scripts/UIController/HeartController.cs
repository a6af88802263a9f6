/*
 * Runs the heart shop popup, where gold buys either one heart or a full refill. Both buy handlers
 * share the clickAble flag: it is cleared on entry and set again on every path that does not buy.
 * A purchase leaves it cleared until the AddHeart coroutine ends, so a second tap during the
 * one-second effect is ignored. AddHeart takes the gold at once, grants life after the wait,
 * counts a heart-purchase achievement and closes the popup once life is at MaxLife.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using Assets.PeltaLor.utils;
using Assets.PeltaLor.Analysis;

namespace Assets.Scripts.UIController
{
	public class HeartController : MonoBehaviour
	{
		private ItemUnlockInfo heartInfo;
		private ItemUnlockInfo fullheartInfo;

		private Transform shopHeart;
		private Transform shopFullHeart;

		private Text textHeart;
		private Text textFullHeart;

		private bool clickAble;
		// Use this for initialization
		void Start ()
		{
			shopHeart = transform.Find ("animator/root/Shop_heart") ;
			textHeart = shopHeart.Find ("Button/Text").GetComponent <Text> ();
			shopHeart.Find ("Button").GetComponent <Button> ().onClick.AddListener (OnHeartClick);

			shopFullHeart = transform.Find ("animator/root/Shop_fullheart") ;
			textFullHeart = shopFullHeart.Find ("Button/Text").GetComponent <Text> ();
			shopFullHeart.Find ("Button").GetComponent <Button> ().onClick.AddListener (OnFullHeartClick);
			transform.Find ("animator/root/Button_close").GetComponent <Button> ().onClick.AddListener (OnHeartPurchaseClose);

			fullheartInfo = StaticData.GetInstance().GetFullHeartInfo();
			heartInfo = StaticData.GetInstance().GetHeartInfo();
			// The button labels show the prices from static data; the buy handlers compare against
			// and charge these same ActualNeedNum values.
			textHeart.text = heartInfo.ActualNeedNum +"";
			textFullHeart.text = fullheartInfo.ActualNeedNum +"";
			clickAble = true;
		}

		// 请求好友赠送爱心
		public void OnFbFriendRequest()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			MainFrontController.Instance.OnFacebookRequestClick();
			// Only routes to the main controller's friend request flow and logs the tap; it
			// changes no shop state.
			EventTracker.Instance ().Add ("ButtonClick", "OnFbFriendRequest").LogEvent ("HeartBaoard");
		}

		public void OnHeartClick()
		{
			if (!clickAble)
				return;
			clickAble = false;
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			string Status;
			if (Player.Instance.Gold >= heartInfo.ActualNeedNum) {
				// A purchase with life already at HEART_MAX is refused with a popup, and no gold
				// is taken.
				if (Player.Instance.Life == Constants.HEART_MAX) {
					MainFrontController.Instance.PopNeedNotLive ();
					clickAble = true;
					Status = "PopNeedNotLive";
				} else {
					StartCoroutine (AddHeart ("fx_heart1", shopHeart,heartInfo.ActualNeedNum));
					Status = "AddHeart";
					PeltaLorLog.Instance.GpLogGoldSpend (heartInfo.ActualNeedNum, "AddHeart",false);
				}
			} else {
				MainFrontController.Instance.PopNeedGold ();
				clickAble = true;
				Status = "PopNeedGold";
			}
			// Status records which of the three outcomes happened, for the logged event.
			EventTracker.Instance ().Add ("ButtonClick", "OnHeartClick").Add ("Status",Status).LogEvent ("HeartBaoard");
		}

		public void OnFullHeartClick()
		{
			if (!clickAble)
				return;
			clickAble = false;
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			string Status;
			if (Player.Instance.Gold >= fullheartInfo.ActualNeedNum) {
				if (Player.Instance.Life == Constants.HEART_MAX) {
					MainFrontController.Instance.PopNeedNotLive ();
					clickAble = true;
					Status = "PopNeedNotLive";
				} else {
					// AddHeart compares this shop transform to decide on a full refill instead of
					// a single heart.
					StartCoroutine (AddHeart ("fx_heart5", shopFullHeart, fullheartInfo.ActualNeedNum));
					Status = "AddHeart";
					PeltaLorLog.Instance.GpLogGoldSpend (fullheartInfo.ActualNeedNum, "FullHeart",false);
				}
			} else {
				MainFrontController.Instance.PopNeedGold ();
				clickAble = true;
				Status = "PopNeedGold";
			}
			EventTracker.Instance ().Add ("ButtonClick", "OnFullHeartClick").Add ("Status",Status).LogEvent ("HeartBaoard");
		}

		//加血
		public IEnumerator AddHeart( string InName, Transform InStartTrans, int Cost )
		{
			//扣除物品
			Player.Instance.Gold -= Cost;
			MainFrontController.Instance.PlayEffect(InName, InStartTrans);
			//记录购买加血成就
			yield return new WaitForSeconds (1f);
			// The start transform decides the amount: shopHeart adds one life, and any other
			// transform sets life to MaxLife.
			if (InStartTrans == shopHeart)
				Player.Instance.Life += 1;
			else
				Player.Instance.Life = Player.Instance.MaxLife;
			AchievementData everAchievementData = DynamicData.GetInstance ().GetAchievementDataByIndex ((int)Constants.AchieveInfo.PurchaseHeart);
			everAchievementData.Count += 1;
			DynamicData.GetInstance ().UpdateAchievementData (everAchievementData, true);
			// Purchases are allowed again only here, after the life change; reaching MaxLife then
			// closes the popup.
			clickAble = true;
			if (Player.Instance.Life == Player.Instance.MaxLife)
				OnHeartPurchaseClose ();

		}

		public void OnHeartPurchaseClose()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			PopWinManager.Instance.HideWind (gameObject);
		}
		
	}
}
