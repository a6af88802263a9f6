using System;
using System.Collections;
using UnityEngine;

namespace Framework.Tools
{
    public static class TimeUtility
    {
        public enum TimeType
        {
            mmss,
        }

        /// <summary>
        /// Seconds as text: mmss gives "02:05" for 125.
        /// </summary>
        public static string ConvertTimeFormat(int InSeconds, TimeType InType)
        {
            return string.Format("{0:D2}:{1:D2}", InSeconds / 60, InSeconds % 60);
        }

        /// <summary>
        /// Runs InAction once, InDelay seconds from now, on InHost's coroutines.
        /// </summary>
        public static void Timer(MonoBehaviour InHost, float InDelay, Action InAction)
        {
            InHost.StartCoroutine(TimerEnumerator(InDelay, InAction));
        }

        private static IEnumerator TimerEnumerator(float InDelay, Action InAction)
        {
            yield return new WaitForSeconds(InDelay);
            InAction();
        }

        /// <summary>
        /// Countdown in whole seconds on InHost's coroutines. The tick callback gets the seconds left
        /// at the start and after each second, down to 0; then the finish callback runs.
        /// </summary>
        public class HourMeter
        {
            private MonoBehaviour host;
            private TimeType type;
            private Action<int, string> onTick;
            private Action onFinished;
            private Coroutine coroutine;
            private int leftTime;

            public HourMeter(MonoBehaviour InHost, int InTime, Action InOnFinished)
                : this(InHost, InTime, TimeType.mmss, null, InOnFinished)
            {
            }

            public HourMeter(MonoBehaviour InHost, int InTime, TimeType InType, Action<int, string> InOnTick, Action InOnFinished)
            {
                host = InHost;
                leftTime = InTime;
                type = InType;
                onTick = InOnTick;
                onFinished = InOnFinished;
                coroutine = host.StartCoroutine(CountdownEnumerator());
            }

            private IEnumerator CountdownEnumerator()
            {
                WaitForSeconds wait = new WaitForSeconds(1f);
                Tick();
                while (leftTime > 0)
                {
                    yield return wait;
                    leftTime--;
                    Tick();
                }
                coroutine = null;
                onFinished?.Invoke();
            }

            private void Tick()
            {
                onTick?.Invoke(leftTime, ConvertTimeFormat(leftTime, type));
            }

            /// <summary>
            /// Stops counting; returns the seconds left.
            /// </summary>
            public int Pause()
            {
                if (null != coroutine)
                {
                    host.StopCoroutine(coroutine);
                    coroutine = null;
                }
                return leftTime;
            }

            public void Resume()
            {
                if (null == coroutine && leftTime > 0)
                {
                    coroutine = host.StartCoroutine(CountdownEnumerator());
                }
            }

            public int Stop()
            {
                return Pause();
            }

            /// <summary>
            /// Adds InDelta seconds; returns the new seconds left.
            /// </summary>
            public int AddTime(int InDelta)
            {
                leftTime += InDelta;
                Tick();
                return leftTime;
            }
        }
    }
}
