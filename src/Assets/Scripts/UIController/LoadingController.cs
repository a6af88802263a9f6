/*
 * Keeps one loading overlay alive across scene loads and destroys any later copy; StartLoading
 * shows it for three seconds, then HideSelf hides it again.
 */
using UnityEngine;

namespace Assets.Scripts.UIController
{
	public class LoadingController : MonoBehaviour
	{
		public static LoadingController Instance;
		void Awake()
		{
			if( null == Instance )
			{
				Instance	= this;
				DontDestroyOnLoad(gameObject);
			}else
			{
				Destroy(gameObject);
			}
			SetActive (false);
		}

		//loading界面
		public void StartLoading(){
			SetActive (true);
			Invoke ("HideSelf", 3);
		}
		private void HideSelf(){
			SetActive (false);
		}
		public void SetActive( bool active ){
			gameObject.SetActive(active);
		}
	}
}
