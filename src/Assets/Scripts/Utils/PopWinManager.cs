/*
 * Keeps popup windows on a stack of GameObjects so that only the top one is visible, with a screen
 * mask from MainFrontController behind it. OpenWind hides everything already stacked, shows the
 * new window and pushes it. HideWind hides a window, pops it if it is on top and shows the next
 * one down. One always-on-top window is tracked by a flag outside the stack and is counted only by
 * GetWindCount. Pushing turns CardHandle's UI on, and popping turns it off once the stack is
 * empty.
 */
using System.Collections.Generic;
using Assets.Scripts.UIController;
using Assets.Scripts.UIController.popwind;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Utils
{
    public class PopWinManager
    {
        /// <summary>
        /// Windows in the order they were opened, with the visible one on top. Entries can compare
        /// equal to null once their GameObject is destroyed, which OpenWind and HideAllWind allow
        /// for.
        /// </summary>
        private Stack<GameObject> windStack;
        private static PopWinManager _instance;
        /// <summary>
        /// 总在之上的弹窗
        /// </summary>
        private bool aboveShow;
        /// <summary>
        /// 当前页面缩放匹配方式
        /// </summary>
        private int _matchMode;

        /// <summary>
        /// Reached only through Instance, so the match mode is worked out once, from the screen
        /// size at first access.
        /// </summary>
        private PopWinManager()
        {
            windStack = new Stack<GameObject>();
            // 设置当前缩放匹配方式
            float designRatio = 1.7777778f; // 默认16：9
            // CanvasScaler.matchWidthOrHeight is 1 (match height) on screens wider than 16:9 and 0
            // (match width) otherwise; e.g. 2340x1080 gives about 2.17 > 1.78, so 1.
            float ratio = (float)Screen.width / Screen.height;
            _matchMode = (ratio > designRatio) ? 1 : 0;
        }

        public static PopWinManager Instance
        {
            // Created on first access and then reused for the rest of the run.
            get { return _instance ?? (_instance = new PopWinManager()); }
        }

        /// <summary>
        /// Returns the top window's name, or an empty string when nothing is stacked.
        /// </summary>
        public string GetCurrentWind()
        {
            string name = string.Empty;
            if (windStack != null && windStack.Count > 0)
                name = windStack.Peek().name;
            return name;
        }

        /// <summary>
        /// Unlike WindCount, adds one while the always-on-top window is shown.
        /// </summary>
        public int GetWindCount()
        {
            int count = 0;
            if (windStack != null)
                count = windStack.Count;
            if (aboveShow)
            {
                ++count;
            }
            return count;
        }

        /// <summary>
        /// Counts stacked windows only, and creates the stack first if it is null.
        /// </summary>
        public int WindCount()
        {
            if (windStack == null)
                windStack = new Stack<GameObject>();
            return windStack.Count;
        }

        /// <summary>
        /// Returns null on an empty stack; CardHandle's UI is switched off whenever the stack ends
        /// up empty, even if it already was.
        /// </summary>
        private GameObject WindStackPop()
        {
            GameObject gObj = null;
            if (windStack.Count > 0)
            {
                gObj = windStack.Pop();
            }
            if (null != CardHandle.Instance && windStack.Count == 0)
            {
                CardHandle.Instance.SetUIActive(false);
            }
            return gObj;
    	}

        /// <summary>
        /// Every push switches CardHandle's UI back on.
        /// </summary>
        private void WindStackPush(GameObject InGameObject)
        {
            windStack.Push(InGameObject);
            if (null != CardHandle.Instance)
            {
                CardHandle.Instance.SetUIActive(true);
            }
    	}

        /// <summary>
        /// 打开总在最上的弹窗
        /// </summary>
        /// <param name="wind"></param>
        public void OpenAboveWind(GameObject wind)
        {
            // The above window is never pushed; HideWind with isAbove true clears the flag again.
            if (wind == null) return;
            aboveShow = true;
            ShowWind(wind, true);
        }

        /// <summary>
        /// 打开弹窗
        /// </summary>
        /// <param name="wind"></param>
        public void OpenWind(GameObject wind)
        {
            if (wind == null) return;
            // With an empty stack the window is simply shown, masked and pushed.
            if (windStack.Count > 0)
            {
                // A destroyed top entry is dropped, then the rest are hidden and the new window is
                // pushed as usual.
                if(windStack.Peek() == null){
                    WindStackPop();
                }
                else if (windStack.Peek().name.Equals(wind.name))
                {
                    // Reopening the window already on top only shows it again, so it is not pushed
                    // twice.
                    ShowWind(wind, true);
                    return;
                }
                else if (windStack.Contains(wind))
                {
                    // Takes the window out of the middle: entries above it move to a temporary
                    // stack and then go back in their old order. E.g. stack B,C,A with A on top
                    // reopens B: A and C move out, B is popped, C and A return, and B is then
                    // pushed on top.
                    var closewind = new Stack<GameObject>();
                    while (windStack.Count > 0)
                    {
                        if (windStack.Peek().name.Equals(wind.name))
                        {
                            windStack.Pop();
                            while (closewind.Count > 0)
                                windStack.Push(closewind.Pop());
                            break;
                        }
                        closewind.Push(windStack.Pop());
                    }
                }

                // Hides every remaining stacked window so that only the new one is visible.
                HideAllWind();
            }
            ShowWind(wind, true);
            MainFrontController.Instance.SetMask(true);
            WindStackPush(wind);
        }

        /// <summary>
        /// 隐藏弹窗
        /// </summary>
        /// <param name="wind"></param>
        /// <param name="isAbove">是否总在之上</param>
        public void HideWind(GameObject wind, bool isAbove = false)
        {
            // The above path only hides the window and leaves the stack and mask alone.
            if (isAbove)
            {
                aboveShow = false;
            }
            if (isAbove)
            {
                ShowWind(wind, false);
            }
            else
            {
                ShowWind(wind, false);
                // Pops only when this window is on top; a window deeper in the stack is hidden but
                // stays stacked.
                if (windStack.Count > 0 && windStack.Peek() == wind)
                {
                    WindStackPop();
                    // The mask is cleared here and turned back on below if another window remains.
                    MainFrontController.Instance.SetMask(false);
                }
                if (windStack.Count > 0)
                {
                    // A revealed "Sale" window is dropped instead of shown while Player.SaleTime
                    // is empty, and the window under it is shown; only one such level is skipped.
                    if (windStack.Peek().name.Equals("Sale") && Player.Instance.SaleTime.Equals(string.Empty))
                    {
                        WindStackPop();
                        if (windStack.Count > 0)
                        {
                            ShowWind(windStack.Peek(), true);
                            MainFrontController.Instance.SetMask(true);
                        }
                    }
                    else
                    {
                        ShowWind(windStack.Peek(), true);
                        MainFrontController.Instance.SetMask(true);
                    }
                }
                else
                    MainFrontController.Instance.SetMask(false);
            }
        }

        /// <summary>
        /// 关闭所有弹窗
        /// </summary>
        public void ClearAllWind()
        {
            // Hides the windows while they are still stacked, then pops each one, which finally
            // switches off CardHandle's UI.
            HideAllWind();
            MainFrontController.Instance.SetMask(false);
            while (windStack.Count > 0)
            {
                WindStackPop();
            }
        }

        /// <summary>
        /// 关闭所有弹窗
        /// </summary>
        private void HideAllWind()
        {
            if (windStack.Count > 0)
            {
                // Works on an array copy; the stack itself is left unchanged, so these windows
                // stay stacked.
                var objArray = windStack.ToArray();
                foreach (var go in objArray)
                {
                    if (go == null)
                    {
                        continue;
                    }
                    if (go.transform.Find("animator") != null)
                    {
                        go.transform.Find("animator").gameObject.SetActive(false);
                    }
                    else
                    {
                        go.transform.GetComponent<Canvas>().enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// 显示隐藏弹窗
        /// </summary>
        /// <param name="wind"></param>
        /// <param name="isShow"></param>
        private void ShowWind(GameObject wind, bool isShow)
        {
            // Reapplies the match mode chosen in the constructor on every show or hide.
            if (wind.transform.GetComponent<Canvas>() != null)
                wind.transform.GetComponent<CanvasScaler>().matchWidthOrHeight = _matchMode;
            // A child named "animator" is toggled when present; otherwise only the Canvas is
            // enabled or disabled, and the GameObject stays active.
            if (wind.transform.Find("animator") != null)
            {
                wind.transform.Find("animator").gameObject.SetActive(isShow);
            }
            else
            {
                wind.transform.GetComponent<Canvas>().enabled = isShow;
            }
            // The email box rebuilds its daily panel each time it is shown or hidden.
            if (wind.name.Equals("EmailBox") && wind.transform.GetComponent<EmailController>() != null)
            {
                wind.transform.GetComponent<EmailController>().InitDailyPanel();
            }
        }
    }
}
