/*
 * Adjusts the UI layout to the running screen when the component starts. Start first computes the
 * canvas match value and the screen-size flag, and every later step reads those two fields, so
 * that order must stay. The canvas, camera and background steps each check the current scene name
 * from GameSceneManager or the screen flag, and return early when they do not apply.
 */
using System;
using Assets.Scripts.define;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// 对iPhoneX魔改的一个类
    /// </summary>
    public class AdapterX : MonoBehaviour
    {

        /// <summary>
        /// 当前使用的长宽比的缩放模式
        /// </summary>
        private int _matchMode;

        /// <summary>
        /// Set by SetScaleMode when the screen is within 10 pixels of 2436 by 1125 in both
        /// directions; it gates the canvas, camera and background changes.
        /// </summary>
        private bool _isIphoneX;
        private bool _isIpadPro;

        void Start()
        {
            InitMatchMode();
            SetScaleMode();

            SetCommonUi();
            ScaleCanvas();
            ScaleCamara();
            ScaleMainBg();
            ScaleLobby();
        }


        /// <summary>
        /// 初始化长宽比，以iPhone6的长宽比为基准
        /// </summary>
        private void InitMatchMode()
        {
            // The float cast keeps the division from truncating. The result is compared with the
            // base ratio to pick the value that SetCommonUi writes into
            // CanvasScaler.matchWidthOrHeight.
            var aspect = (float)Screen.width / Screen.height;

            var ip6 = Constants.BASE_WIDTH / Constants.BASE_HEIGHT;
            if (aspect > ip6)
            {
                _matchMode = 1;  //宽适配
            }
            else
            {
                _matchMode = 0; //高适配
            }
        }

        /// <summary>
        /// 判断设备是哪个版本
        /// </summary>
        private void SetScaleMode()
        {
            // Only that exact landscape size counts: a portrait 1125 by 2436 screen, or one that
            // is 10 or more pixels off, leaves the flag false.
            _isIphoneX = Math.Abs(Screen.width - 2436) < 10 && Math.Abs(Screen.height - 1125) < 10;
        }


        /// <summary>
        /// 设置公共背景
        /// </summary>
        private void SetCommonUi()
        {
            GameObject commonUiPrefab = GameObject.Find("CommonFront");
            if (commonUiPrefab != null)
            {
                CanvasScaler commonScaler = commonUiPrefab.GetComponent<CanvasScaler>();
                commonScaler.matchWidthOrHeight = _matchMode;
            }
        }

        /// <summary>
        /// 动态Ui填到缩放参数右
        /// </summary>
        private void ScaleCanvas()
        {
            if (!IsMain())
            {
                return;
            }

            //设置填到整屏
            if (!_isIphoneX)
            {
                return;
            }



            CanvasScaler dynamicUiCs = transform.gameObject.GetComponent<CanvasScaler>();
            // Sets this canvas to 1 whatever _matchMode holds, but only in Main or Tutorial on the
            // matching screen.
            dynamicUiCs.matchWidthOrHeight = 1;
        }

        private void ScaleCamara()
        {
            //不是iphonex 不需要调整
            if (!_isIphoneX)
            {
                return;
            }

            Camera[] cs = Camera.allCameras;
            // Every active camera except the one named BgCamera is inset to a centred band. Its x
            // starts at 0.04 and its width is 0.92, which leaves 0.04 on each side, while BgCamera
            // keeps the whole screen behind it.
            foreach (Camera c in cs)
            {
                if ("BgCamera".Equals(c.name))
                {
                    c.rect = new Rect(0, 0, 1, 1);
                }
                else
                {
                    //按iphone6适配下的左右两侧的空隙，应该为4%。所以
                    c.rect = new Rect(0.04f, 0, 0.92f, 1);
                }

            }
        }

        private void ScaleMainBg()
        {
            if (IsMain())
            {
                if (transform.Find("UIUnderTheCard/Background") == null)
                {
                    return;
                }

                if (_isIphoneX)
                {
                    // Widens the background by 12 percent on x only. Other screens take their
                    // factor from GetScreenFitFactor against the base size.
                    transform.Find("UIUnderTheCard/Background").localScale = new Vector3(1.12f, 1, 0);
                }
                else
                {
                    transform.Find("UIUnderTheCard/Background").localScale = Framework.Tools.Utility.GetScreenFitFactor(Constants.BASE_WIDTH, Constants.BASE_HEIGHT, true);
                }
            }
        }

        private void ScaleLobby()
        {
            // Runs only in the Lobby scene. Each child is looked up by name and skipped when
            // absent.
            if (!GameSceneManager.Instance.CurrentSceneStr.Equals("Lobby"))
            {
                return;
            }


            if (_isIphoneX)
            {
                if (transform.Find("BG") != null)
                {
                    transform.Find("BG").localScale = new Vector3(1.12f, 1, 0);

                }
            }
            if (_isIpadPro)
            {
                if (transform.Find("MapCanvas") != null)
                {

                    transform.Find("MapCanvas").localScale = new Vector3(0.78f, 1, 1);

                }
            }
        }

        private bool IsMain()
        {
            // Relies on GameSceneManager.LoadScene having stored the scene name before this Start
            // runs.
            return (GameSceneManager.Instance.CurrentSceneStr.Equals("Main")
                    || GameSceneManager.Instance.CurrentSceneStr.Equals("Tutorial"));
        }
    }
}
