// Stand-in for DOTween (DG.Tweening) core: tweens, their chained settings and the ticking. A tween
// moves its value linearly over simulated time, frame by frame; easing is ignored. All live tweens
// are advanced by a hidden DontDestroyOnLoad object's Update, made on the first tween.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InBack, InCubic, InFlash, InQuart }

    public abstract class Tween
    {
        internal Object target;                 // the object driven; a destroyed one stops the tween
        internal Func<Action<float>> start;     // reads the start values, gives the setter for progress 0..1
        internal Action<float> apply;
        internal float duration, elapsed;
        internal bool independentUpdate;
        internal TweenCallback onComplete;

        // One frame of dt seconds; false once the tween is over (done, or its target destroyed).
        internal bool Step(float dt)
        {
            if ((object)target != null && target == null) return false;
            elapsed += dt;
            if (apply == null) apply = start();
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            apply(t);
            if (t < 1f) return true;
            if (onComplete != null) onComplete();
            return false;
        }
    }

    public sealed class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Add(null, duration, () => { float from = getter(); return t => setter(from + (endValue - from) * t); });
        }

        internal static Tweener Add(Object target, float duration, Func<Action<float>> start)
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            var tween = new Tweener { target = target, duration = duration, start = start };
            tweens.Add(tween);
            return tween;
        }

        // Tweens made during this pass (e.g. in OnComplete) start on the next frame. An exception in
        // a tween or its callback is logged and ends that tween only.
        internal static void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                bool alive;
                try { alive = tween.Step(tween.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); alive = false; }
                if (!alive) tweens.Remove(tween);
            }
        }

        internal sealed class Runner : MonoBehaviour
        {
            void Update() { DOTween.Update(); }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        // A finished tween is always dropped; nothing here keeps one to replay it.
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { return t; }
    }
}
