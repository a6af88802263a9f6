/*
 * Detects repeat clicks by comparing wall-clock seconds with one static timestamp that both
 * methods share.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class ClickUtils : MonoBehaviour
    {
        private static double _lastClickTime;

        /// <summary>
        /// 双击，有时间限制的
        /// </summary>
        /// <returns></returns>
        public static bool IsDoubleClick(double limit)
        {
            double now = PlayerInfoUtil.GetTimeDouble();
            // A hit does not move the stored time. With the 3-second default, calls at 0, 2 and 4
            // seconds return false, true and false.
            if (Math.Abs(now - _lastClickTime) < limit)
            {
                return true;
            }
            _lastClickTime = now;
            return false;
        }

        /// <summary>
        /// 双击，默认限制3秒
        /// </summary>
        /// <returns></returns>
        public static bool IsDoubleClick()
        {
            return IsDoubleClick(3);
        }

        public static double PrintTime()
        {
            var now = PlayerInfoUtil.GetTimeDouble();
            if (now - _lastClickTime < 0.5)
            {
                // Under 0.5 seconds this returns the gap; otherwise it stores now and returns 0.
                return now - _lastClickTime;
            }
            else
            {
                _lastClickTime = now;
                return now - _lastClickTime;
            }
        }

    }
}
