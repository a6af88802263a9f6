/*
 * Wires the contact dialog's five buttons in Awake to their handlers. Close hides the popup. Help
 * logs an event, opens a page URI, then tries a web fallback 0.5 s later. Copy puts the user id on
 * the clipboard. Email opens a prefilled mail draft, and report hands off to PeltaLorLog's error
 * upload.
 */
using Assets.PeltaLor;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.listner;
using Assets.PeltaLor.utils;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class ContactUsController : MonoBehaviour
    {
        public void OnQuitNoClick()
        {
            PopWinManager.Instance.HideWind(gameObject, isAbove: false);
        }

        public void OnHelpClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnHelpClick").LogEvent("Setting_ui");
            // The web address is not opened here; OpenInWeb is scheduled by name 0.5 seconds later
            // and makes its own check before opening it.
            Application.OpenURL("fb://page/000000000000000");
            Invoke("OpenInWeb", 0.5f);
            Debug.Log("OnHelp");
        }

        public void OnReportBugClick()
        {
            PeltaLorLog.Instance.GpUploadError();
        }

        private void OpenInWeb()
        {
            // The web page opens only while GameSurpport.PauseTime is below 1; otherwise the
            // delayed call does nothing.
            if (GameSurpport.PauseTime < 1f)
            {
                Application.OpenURL("https://www.facebook.com/Solitaire-TriPeaks-Lab-000000000000000/");
            }
        }

        public void OnCopy()
        {
            EventTracker.Instance().Add("ButtonClick", "OnCopy").LogEvent("Setting_ui");
            Debug.Log("OnCopy");
            NativeUtils.CopyText(LoginManager.UserId);
        }

        public void OnEmailClick()
        {
            Debug.Log("OnEmail");
            string to = "feedback@support.example";
            string subject = MyEscapeURL("Solitaire TriPeaks FEEDBACK/SUGGESTION");
            // The body carries device model, OS, app version and user id between marker lines, so
            // each message arrives with these details attached.
            string body = MyEscapeURL("Please Enter your message here\n\n\n\n________\n\nPlease Do Not Modify This\n\nModel: " + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\nVersion: " + Application.version + "\n\nID: " + LoginManager.UserId + "\n\n________");
            Application.OpenURL(string.Concat("mailto:", to, "?subject=", subject, "&body=", body));
        }

        private string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

        private void Awake()
        {
            // Each path must match the prefab hierarchy; a missing child makes Find return null
            // and this line throw.
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
            transform.Find("animator/root/HelpBTN").GetComponent<Button>().onClick.AddListener(OnHelpClick);
            transform.Find("animator/root/EmailBTN").GetComponent<Button>().onClick.AddListener(OnEmailClick);
            transform.Find("animator/root/CopyBTN").GetComponent<Button>().onClick.AddListener(OnCopy);
            transform.Find("animator/root/ReportBTN").GetComponent<Button>().onClick.AddListener(OnReportBugClick);
        }
    }
}
