//帮助界面
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.define;
using System.Collections.Generic;

namespace Assets.Scripts.UIController
{
	/// <summary>
	/// Pages through four help pages found as the children Page_1 to Page_4; currentIndex starts at
	/// 0, and after a move only the page at that index is shown.
	/// </summary>
	public class GuideController : MonoBehaviour
	{
		private int currentIndex ;
		List<GameObject> pages;

		void Awake ()
		{
			transform.Find ("CloseBtn").GetComponent <Button> ().onClick.AddListener (OnGuideClose);
			transform.Find ("LeftBtn").GetComponent <Button> ().onClick.AddListener (()=>OnPageChangeClick(-1));
			transform.Find ("RightBtn").GetComponent <Button> ().onClick.AddListener (()=>OnPageChangeClick(1));
			pages = new List<GameObject> ();
			for (int i = 0; i < 4; i++) {
				pages.Add (transform.Find ("Page_" + (i + 1)).gameObject);
			}
		}

		public void OnPageChangeClick(int delta){
			// Moves past either end are ignored: at index 3, a delta of +1 gives 4, which is not
			// below the pages.Count of 4, so nothing changes.
			if (currentIndex + delta < 0 || currentIndex + delta >= pages.Count) {
				return;
			}
			currentIndex += delta;
			for (int i = 0; i < pages.Count; i++) {
				if (i == currentIndex) {
					pages [i].SetActive (true);
				} else {
					pages [i].SetActive (false);
				}
			}
		}

		private void OnGuideClose()
		{
			PopWinManager.Instance.HideWind (gameObject);
		}
	}
}
