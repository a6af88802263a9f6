// Stand-in for DOTween's shortcut extensions (DG.Tweening) on Transform and UI graphics: each reads
// its start value when the tween starts and moves linearly to the end value.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only Fast and FastBeyond360 exist here; DOTween also has WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }
    /// <summary>
    /// Only Linear exists here; DOTween also has CatmullRom, whose curved paths this stub cannot
    /// make.
    /// </summary>
    public enum PathType { Linear }
    /// <summary>
    /// Only Full3D exists here, and DOLocalPath never reads pathMode; DOTween also has Ignore,
    /// TopDown2D and Sidescroller2D.
    /// </summary>
    public enum PathMode { Full3D }

    public static class ShortcutExtensions
    {
        static Tweener Vec(Transform target, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end, float duration, bool snapping = false)
        {
            return DOTween.Add(target, duration, () =>
            {
                Vector3 from = get(), to = end(from);
                return t =>
                {
                    var v = Vector3.LerpUnclamped(from, to, t);
                    set(snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v);
                };
            });
        }

        // Euler tween: Fast turns each axis the short way (within 180 degrees), FastBeyond360 goes
        // straight from the current angles to the given ones, so 720 spins twice.
        static Tweener Euler(Transform target, Func<Vector3> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode)
        {
            return Vec(target, get, v => set(Quaternion.Euler(v)), from => mode == RotateMode.FastBeyond360 ? endValue
                : from + new Vector3(Short(endValue.x - from.x), Short(endValue.y - from.y), Short(endValue.z - from.z)), duration);
        }

        static float Short(float delta) { return Mathf.Repeat(delta + 180f, 360f) - 180f; }

        static Tweener Rot(Transform target, Func<Quaternion> get, Action<Quaternion> set, Quaternion endValue, float duration)
        {
            return DOTween.Add(target, duration, () => { var from = get(); return t => set(Quaternion.Slerp(from, endValue, t)); });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.position, v => target.position = v, _ => endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.localPosition, v => target.localPosition = v, _ => endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.localPosition, v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z),
                from => new Vector3(endValue, from.y, from.z), duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.localPosition, v => target.localPosition = new Vector3(target.localPosition.x, v.y, target.localPosition.z),
                from => new Vector3(from.x, endValue, from.z), duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec(target, () => target.localScale, v => target.localScale = v, _ => endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(Vector3.one * endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Euler(target, () => target.eulerAngles, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Euler(target, () => target.localEulerAngles, q => target.localRotation = q, endValue, duration, mode);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rot(target, () => target.rotation, q => target.rotation = q, endValue, duration);
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Rot(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
        }

        // Straight segments from the current local position through the waypoints, at even speed.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            return DOTween.Add(target, duration, () =>
            {
                var points = new List<Vector3> { target.localPosition };
                points.AddRange(path);
                float total = 0f;
                for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
                return t =>
                {
                    float d = t * total;
                    int i = 1;
                    for (; i < points.Count - 1 && d > Vector3.Distance(points[i - 1], points[i]); i++) d -= Vector3.Distance(points[i - 1], points[i]);
                    float seg = Vector3.Distance(points[i - 1], points[i]);
                    target.localPosition = seg > 0f ? Vector3.Lerp(points[i - 1], points[i], d / seg) : points[i];
                };
            });
        }

        // Swings the local rotation round its start by up to strength, vibrato swings a second,
        // fading out if asked, and ends back at the start rotation. Randomness is not applied.
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return DOTween.Add(target, duration, () =>
            {
                var from = target.localEulerAngles;
                int swings = Mathf.Max(1, Mathf.RoundToInt(vibrato * duration));
                return t => target.localRotation = Quaternion.Euler(from + strength * (t >= 1f ? 0f : Mathf.Sin(Mathf.PI * swings * t) * (fadeOut ? 1f - t : 1f)));
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Add(target, duration, () => { var from = target.color; return t => target.color = Color.Lerp(from, endValue, t); });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Add(target, duration, () =>
            {
                float from = target.color.a;
                return t => { var c = target.color; c.a = from + (endValue - from) * t; target.color = c; };
            });
        }
    }
}
