/*
 * Shows the Facebook connect reward popup: the reward bundle from the first FBCnctRwd row, a
 * connect button while not logged in and a collect button once logged in. Connecting first runs a
 * reachability check through HttpUtils, and its PingPass event with tag 101 starts the Facebook
 * bind; FacebookSup's login event then refreshes the buttons. The popup listens to both static
 * events only while it is enabled. Collecting grants the bundle through ClaimUtil, hides both
 * buttons and sets Player.EverBindFB to 1.
 */
using UnityEngine;
using Framework.SQLite3;
using Framework.Tools;
using Assets.Scripts.Utils;
using Assets.Scripts.Data;
using System;
using UnityEngine.UI;
using Facebook.Unity;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.PeltaLor.FireBaseManager;
using DG.Tweening;
using Assets.PeltaLor.Analysis;

namespace Assets.Scripts.UIController.popwind
{
	public class FbRewardController : MonoBehaviour
	{

		private GameObject bundleScroll;
		private Transform bundlePanel;		//可领取的礼包
		private Transform buttionCollect;	//领取按钮
		private Transform buttionConnect;	//链接按钮
		private GameObject itemFb0;		//礼包模版
		private FBCnctRwd info;			//FB奖励信息
		private Vector2 cardSize;
		private Vector2 goldSize;
		/// <summary>
		/// Set once a bind has started and cleared by the login callback or by Init, so repeated
		/// connect taps do not start another bind.
		/// </summary>
		private bool isFbRequest = false;	//FB连接Fb请求标志
		private Action callback;

		void Awake()
		{
			bundleScroll = transform.Find("animator/root/BundleScroll").gameObject;
			bundlePanel = bundleScroll.transform.Find("Panel");
			itemFb0 = (GameObject)Resources.Load("Prefab/Item_fb");
			buttionCollect = transform.Find("animator/root/Button_collect");
			buttionConnect = transform.Find("animator/root/Button_connect");
			transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
			buttionCollect.GetComponent<Button>().onClick.AddListener(OnCollectClick);
			buttionConnect.GetComponent<Button>().onClick.AddListener(OnConnectClick);

			cardSize = new Vector2(100,140);
			goldSize = new Vector2(100,96);
			transform.Find("animator/root/Button_collect").gameObject.SetActive(false);
			info = StaticData.Handle.SelectTByIndex<FBCnctRwd>(0);
		}

		public void Init( Action closeCallback ){
			EventTracker.Instance ().Add ("ButtonClick", "FbRewardOpen").LogEvent ("FbrewardBaoard");
			callback = closeCallback;
			buttionConnect.gameObject.SetActive(!FB.IsLoggedIn);
			buttionCollect.gameObject.SetActive(FB.IsLoggedIn);
			isFbRequest = false;
			callback = closeCallback;
			// The old items are cleared first because InitBundlePanel sizes the panel from its
			// child count.
			bundlePanel.clearPanel ();
			InitBundlePanel ();
		}

		void OnEnable(){
			HttpUtils.PingPass += NetDetectUtils_PingPass;
			FacebookSup.FbLoginHandler += FbLoginSuccess;
		}

		void OnDisable(){
			HttpUtils.PingPass -= NetDetectUtils_PingPass;
			FacebookSup.FbLoginHandler -= FbLoginSuccess;
		}

		//初始化礼包中物品
		private void InitBundlePanel(){
			if (info == null || info.RewardID == null || info.RewardID.Equals (string.Empty)) {
				return;
			}
			// RewardID and RewardNum are parallel lists split on '|': the id at index i is shown
			// with the count at the same index, so RewardNum needs at least as many parts as
			// RewardID.
			string[] itemsID = info.RewardID.Split ('|');
			string[] itemsNum = info.RewardNum.Split ('|');
			for (int i = 0; i < itemsID.Length; i++) {
				Transform entry = Instantiate (itemFb0).transform;
				entry.SetParent (bundlePanel, false);
				Item item = StaticData.GetInstance ().GetItemById (int.Parse(itemsID [i]));
				// These ids use a card texture at 100 by 140; all other items use a UI texture at
				// 100 by 96.
				if (item.ID == 20300001 || item.ID == 20300002 || item.ID >= 20500001) {
					entry.Find ("Image").GetComponent<Image> ().sprite = Resources.Load ("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
					entry.Find ("Image").GetComponent<RectTransform> ().sizeDelta = cardSize;
				} else {
					entry.Find ("Image").GetComponent<Image> ().sprite = Resources.Load ("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
					entry.Find ("Image").GetComponent<RectTransform> ().sizeDelta = goldSize;
				}
				entry.Find ("Text_count").GetComponent<Text> ().text = "x" + itemsNum [i];
			}
			Vector2 panelSize = bundlePanel.GetComponent <RectTransform> ().sizeDelta;
			// Each item takes 234 units of width, less 17 for the last one: three items give 3 *
			// 234 - 17 = 685, and the scroll view is narrowed to that width when it is wider.
			panelSize.x = bundlePanel.childCount * 234 - 17;
			bundlePanel.GetComponent <RectTransform> ().sizeDelta = panelSize;
			if (bundleScroll.transform.GetComponent <RectTransform> ().sizeDelta.x > panelSize.x) {
				bundleScroll.transform.GetComponent <RectTransform> ().sizeDelta = panelSize;
			}
		}

		//关闭FB奖励界面
		private void OnCloseClick(){
			EventTracker.Instance ().Add ("ButtonClick", "FbRewardClose").LogEvent ("FbrewardBaoard");
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			PopWinManager.Instance.HideWind (gameObject);
			if (callback != null) {
				callback ();
			}

		}
		//领取FB奖励
		private void OnCollectClick()
		{
			if(info == null||info.RewardID == null || info.RewardID.Equals(string.Empty)){
				return;
			}
			EventTracker.Instance ().Add ("ButtonClick", "OnCollectClick").LogEvent ("FbrewardBaoard");
			string[] itemsID = info.RewardID.Split('|');
			string[] itemsNum = info.RewardNum.Split('|');
			// ClaimUtil receives the same id and count arrays that built the display, so the
			// claimed items are the ones shown.
			ClaimUtil.ClaimRewards (itemsID, itemsNum, "FBReward",transform,null);
			buttionCollect.gameObject.SetActive (false);
			buttionConnect.gameObject.SetActive (false);
			Player.Instance.EverBindFB = 1;
		}
		//链接Fb
		private void OnConnectClick()
		{
			EventTracker.Instance ().Add ("ButtonClick", "OnConnectClick").LogEvent ("FbrewardBaoard");
			if (isFbRequest == true)
				return;
			// Tag 101 lets NetDetectUtils_PingPass tell this check apart from other detections
			// reported on the same event.
			StartCoroutine(HttpUtils.Detect("http://console.firebase.google.com",101,2));
		}
		//网络检测返回事件
		void NetDetectUtils_PingPass (bool passed, int tag)
		{
			//链接Fb
			if (tag == 101) {
				if (passed) {
					isFbRequest = true;
					LoginController.Instance.BindFacebook ();

				} else {
					MainFrontController.Instance.PopNetworkError ();
				}
			} 
		}

		//Fb绑定成功回调
		private void FbLoginSuccess(){
			// When the account has never collected the bind reward, the main controller is asked
			// to pop the reward window with no close callback before the buttons are refreshed.
			if (Player.Instance.EverBindFB == 0) {
				MainFrontController.Instance.PopFbReward(null);
			}
			isFbRequest = false;
			buttionConnect.gameObject.SetActive(!FB.IsLoggedIn);
			buttionCollect.gameObject.SetActive(FB.IsLoggedIn);
		}
	}
}
