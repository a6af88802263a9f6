/*
 * Fills the level-failed popup and handles its three buttons. PopFail must run first: it stores
 * the level that OnRetryClick charges for and restarts, and it raises RankAction so a listener can
 * fill the rank panel. Closing returns to the map and moves CurrentLevel on to the next level when
 * Constants.everSuccess is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.SQLite3;
using Assets.Scripts.Utils;
using Assets.Scripts.Data;
using System;
using Assets.Scripts.define;
using Framework.Tools;
using DG.Tweening;

namespace Assets.Scripts.UIController.popwind
{
	public class FailController : MonoBehaviour
	{
		/// <summary>
		/// PopFail raises this with 0, the current level id and the rank panel transform; nothing
		/// is raised when no handler is attached.
		/// </summary>
		public static event Action<int,int,Transform> RankAction;

		private Transform rankPanel = null;		//排行榜界面
		private Text textLevel;
		private Level level;	//本次挑战的关卡数据

		void Awake()
		{
			rankPanel = transform.Find ("animator/root/Rank_Info");
			textLevel = transform.Find ("animator/root/Level_Info/Text_Level").GetComponent<Text> ();
			transform.Find ("animator/root/Level_Info/Button_Close").GetComponent<Button> ().onClick.AddListener (OnCloseClick);
			transform.Find ("animator/root/Level_Info/Button_Play").GetComponent<Button> ().onClick.AddListener (OnRetryClick);
			transform.Find ("animator/root/Level_Info/Button_fb").GetComponent<Button> ().onClick.AddListener (OnFbRequestClick);
		}

		public void PopFail(int inHandGold)
		{
			int levelid = LocalDynamicData.GetInstance ().CurrentLevel;
			// Only the remainder after 10000 is shown, so id 10023 is displayed as LEVEL 23.
			textLevel.text = "LEVEL " + (levelid % 10000);
			level = StaticData.GetInstance ().GetLevelById (levelid);
			int goldTotal = inHandGold;
			transform.Find ("animator/root/Level_Info/Text_Completion").GetComponent<Text> ().text = "" + 0;
			transform.Find ("animator/root/Level_Info/Text_Streaks").GetComponent<Text> ().text = "" + goldTotal;
			transform.Find ("animator/root/Level_Info/Text_All").GetComponent<Text> ().text = "" + goldTotal;
			transform.Find ("animator/root/Level_Info/Button_Play/Text").GetComponent<Text> ().text = level.StageCostGold + "";
			if(RankAction != null)
				RankAction(0,levelid,rankPanel);
			if (!Constants.everSuccess) {
				Constants.is_success_level = false;
				Constants.is_success_continue = false;
			}
		}

		public void OnRetryClick()
		{
			// When there is no CardHandle, or before PopFail has set level, retry falls back to
			// closing the popup.
			if (null != CardHandle.Instance && level != null) {
				if( Player.Instance.Gold >= level.StageCostGold){
					// Gold is taken before every window is cleared, and then the same CurrentLevel
					// is started again.
					Player.Instance.Gold -= level.StageCostGold;
					PopWinManager.Instance.ClearAllWind ();
					MainFrontController.Instance.HideSettings ();
					CardHandle.Instance.InitData (LocalDynamicData.GetInstance ().CurrentLevel);
				}else{
					MainFrontController.Instance.PopNeedGold();
				}
			}else
				OnCloseClick();
		}

		public void OnFbRequestClick()
		{
			MainFrontController.Instance.OnFacebookRequestClick ();
		}

		public void OnCloseClick()
		{
			if (Constants.everSuccess) {
				Level nextLevel = StaticData.GetInstance ().GetNextLevel (LocalDynamicData.GetInstance ().CurrentLevel);
				LocalDynamicData.GetInstance ().CurrentLevel = nextLevel.ID;
			}
			PopWinManager.Instance.HideWind (gameObject);
			MainFrontController.Instance.EnterMap ();
		}
	}
}
