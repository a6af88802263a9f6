/*
 * Shows a scrollable board of the player's friends, lets the player tick some or all of them, and
 * sends invites for the ticked ones through FacebookSup. Awake caches the UI parts and, when a
 * first-of-day flag is set, clears the stored isSend mark of every friend. InitFriendsList then
 * builds one prefab item per friend that can still be invited. OnInviteClick reads the selection
 * back from the items under the panel, sends up to 15 ids, reports the count and rebuilds the list
 * from stored data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using Assets.PeltaLor.support;
using DG.Tweening;
using System;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;

namespace Assets.Scripts.UIController
{
	public class FriendBoradController : MonoBehaviour
	{
		private Image IconCheckall;	//选中所有好友的勾
		private ScrollRect Scroller;
		private Transform panel;

		private GameObject itemFriend0;
		private List<FriendAll> friendsList;
		private FacebookSup fbSup;
		void Awake()
		{
			IconCheckall = transform.Find ("animator/Button_select/icon_checkall").GetComponent <Image> ();
			Scroller = transform.Find ("animator/ListScroll").GetComponent<ScrollRect> ();
			panel = Scroller.gameObject.transform.Find ("Panel");
			itemFriend0 = (GameObject)Resources.Load ("Prefab/Item_friend");
			transform.Find ("animator/Button_close").GetComponent<Button> ().onClick.AddListener(OnFacebookClose);
			transform.Find ("animator/Button_inviteall").GetComponent<Button> ().onClick.AddListener(OnInviteClick);
			transform.Find ("animator/Button_select").GetComponent<Button> ().onClick.AddListener(OnSelectAllClick);
			fbSup = GameObject.Find ("PeltaLor").GetComponent <FacebookSup> ();
			//每天重置好友请求状态
			int todayFirst = PlayerPrefs.GetInt ("IS_FIRST_TODAY", 0);
			if (todayFirst == 1) {
				friendsList = DynamicData.GetInstance().GetFriendAll ();
				for (int i = 0; i < friendsList.Count; i++) {
					friendsList [i].isSend = 0;
					DynamicData.GetInstance ().Update (friendsList [i]);
				}
			}
		}

		public void Init()
		{
			InitFriendsList ();
		}

		//初始化好友列表
		public void InitFriendsList(){
			panel.clearPanel ();
			friendsList = DynamicData.GetInstance ().GetFriendAll ();
			int listed = 0;
			for (int i = 0; i < friendsList.Count; i++) {
				// Friends already sent to, friends with no Facebook id, and the friend whose id
				// matches the player's own stored facebook_id are skipped and do not count toward
				// the limit.
				if (friendsList [i].isSend == 1 || friendsList[i].fb_id == null||friendsList[i].fb_id.Equals(string.Empty)||friendsList[i].fb_id.Equals(PlayerPrefs.GetString("facebook_id",string.Empty))) {
					continue;
				}
				// The check runs before an item is added, so at most 31 items are listed.
				if (listed > 30) {
					break;
				}
				GameObject friendItem = Instantiate (itemFriend0);
				friendItem.transform.SetParent (panel, false);
				friendItem.transform.GetComponent <ItemFriend> ().initItem (friendsList [i]);
				ImageUtil.Instance.SetHeadImage (friendsList [i].fb_id, friendItem.transform.Find ("Image_user").GetComponent <Image> ());
				listed++;
			}
			Vector2 panelSize = panel.GetComponent<RectTransform> ().sizeDelta;
			// The height is set for rows of two items, 160 units each: 5 items give Ceil(2.5) = 3
			// rows, so 480.
			panelSize.y = Mathf.Ceil (listed * 1f / 2) * 160;
			panel.GetComponent <RectTransform> ().sizeDelta = panelSize;
		}

		//批量邀请好友
		public void OnInviteClick( )
		{
			List<string> inviteIds = new List<string> ();
			for (int i = 0; i < panel.childCount; i++) {
				ItemFriend itemFriend = panel.GetChild (i).transform.GetComponent<ItemFriend> ();
				if (itemFriend != null && itemFriend.isSelect && !itemFriend.getFriendFBId().Equals(string.Empty) ) {
					inviteIds.Add (itemFriend.getFriendFBId());
					itemFriend.RequestFriend ();
					// Stops at 15 ids, so the reported count never exceeds 15; SendRequest is
					// still called with an empty list when nothing was selected.
					if(inviteIds.Count >= 15)
						break;
				}
			}
			fbSup.SendRequest (inviteIds);
			MainFrontController.Instance.OnRequestCallback (Mathf.Min (15, inviteIds.Count));
			InitFriendsList();
		}

		//选中所有好友
		public void OnSelectAllClick( )
		{
			// The check icon's visibility is the only record of the select-all state; every item
			// is set to the opposite of it.
			bool wasChecked = IconCheckall.gameObject.activeSelf;
			IconCheckall.gameObject.SetActive (!wasChecked);
			for (int i = 0; i < panel.childCount; i++) {
				ItemFriend itemFriend = panel.GetChild (i).transform.GetComponent<ItemFriend> ();
				if (itemFriend != null) {
					itemFriend.changeSelect (!wasChecked);
				}
			}
			IconCheckall.gameObject.SetActive (!wasChecked);
		}
		public void OnFacebookClose()
		{
			PopWinManager.Instance.HideWind (gameObject);
		}

	}
}
