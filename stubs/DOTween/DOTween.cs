// Stand-in for DOTween's DG.Tweening (no Unity here): tweens run on the engine clock (EngineLoop.OnFrame), land exactly on their end values and call OnComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Only these five of DOTween's eases exist here, and Evaluate treats Unset like OutQuad.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, OutBack, OutBounce }
    public enum RotateMode { LocalAxisAdd = 3 }

    public abstract class Tween
    {
        internal object target, id;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;              // reads the start value (at the first frame, as DOTween does)
        internal Action<float, bool> apply; // eased progress; true = put the exact end value
        internal bool active = true, started;

        internal bool TargetGone { get { var o = target as UnityEngine.Object; return target is UnityEngine.Object && o == null; } }
        internal void Begin() { if (!started) { started = true; begin?.Invoke(); } }
        internal void Complete() { Begin(); apply(1f, true); onComplete?.Invoke(); }
        internal bool Matches(object targetOrId) { return targetOrId != null && (Equals(target, targetOrId) || Equals(id, targetOrId)); }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { EngineLoop.OnFrame += Update; }

        internal static Tweener Add(object target, float duration, Action begin, Action<float, bool> apply)
        {
            var t = new Tweener { target = target, duration = duration, begin = begin, apply = apply };
            tweens.Add(t);
            return t;
        }

        static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetGone) { t.active = false; tweens.Remove(t); continue; }
                t.Begin();
                t.elapsed += dt;
                if (t.elapsed >= t.duration) { t.active = false; tweens.Remove(t); t.Complete(); }
                else t.apply(Evaluate(t.ease, t.elapsed / t.duration), false);
            }
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = tweens.FindAll(t => t.Matches(targetOrId));
            foreach (var t in hit) { t.active = false; tweens.Remove(t); }
            if (complete) foreach (var t in hit) if (!t.TargetGone) t.Complete();
            return hit.Count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return tweens.Exists(t => t.active && t.Matches(targetOrId));
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutBack: { const float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1; }
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { t.id = objectId; return t; }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// snapping is not read here, so values are never rounded, unlike DOTween, which rounds to
        /// whole numbers when snapping is true; DOLocalMove and DOAnchorPos ignore it the same way.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 s = default;
            return DOTween.Add(target, duration, () => s = target.position, (e, done) => target.position = done ? endValue : Lerp(s, endValue, e));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 s = default;
            return DOTween.Add(target, duration, () => s = target.localPosition, (e, done) => target.localPosition = done ? endValue : Lerp(s, endValue, e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 s = default;
            return DOTween.Add(target, duration, () => s = target.localScale, (e, done) => target.localScale = done ? endValue : Lerp(s, endValue, e));
        }

        /// <summary>Shakes the scale by <paramref name="punch"/> in a decaying wave of <paramref name="vibrato"/> half-swings, back to the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            // elasticity is not read here; in DOTween it sets how far each swing goes back past
            // the start scale.
            Vector3 s = default;
            return DOTween.Add(target, duration, () => s = target.localScale,
                (e, done) => target.localScale = done ? s : Lerp(s, new Vector3(s.x + punch.x, s.y + punch.y, s.z + punch.z), (float)(Math.Sin(e * Math.PI * vibrato) * (1 - e))));
        }

        /// <summary>LocalAxisAdd, the one mode the code uses: adds endValue to the local rotation.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            // mode is not read: every call adds endValue to the local rotation, whatever
            // RotateMode value is passed, while DOTween's other modes rotate differently.
            Quaternion s = default;
            return DOTween.Add(target, duration, () => s = target.localRotation, (e, done) => target.localRotation = Mul(s, Euler(done ? endValue : Scale(endValue, e))));
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion s = default;
            return DOTween.Add(target, duration, () => s = target.rotation, (e, done) => target.rotation = done ? endValue : Nlerp(s, endValue, e));
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
        static Vector3 Scale(Vector3 v, float t) { return new Vector3(v.x * t, v.y * t, v.z * t); }

        // Euler angles in degrees to a rotation, Unity's order (z, then x, then y).
        static Quaternion Euler(Vector3 d)
        {
            double k = Math.PI / 360;
            Quaternion x = new Quaternion((float)Math.Sin(d.x * k), 0, 0, (float)Math.Cos(d.x * k));
            Quaternion y = new Quaternion(0, (float)Math.Sin(d.y * k), 0, (float)Math.Cos(d.y * k));
            Quaternion z = new Quaternion(0, 0, (float)Math.Sin(d.z * k), (float)Math.Cos(d.z * k));
            return Mul(Mul(y, x), z);
        }

        static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Quaternion Nlerp(Quaternion a, Quaternion b, float t)
        {
            float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
            float x = a.x + (sign * b.x - a.x) * t, y = a.y + (sign * b.y - a.y) * t, z = a.z + (sign * b.z - a.z) * t, w = a.w + (sign * b.w - a.w) * t;
            float n = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return n > 0 ? new Quaternion(x / n, y / n, z / n, w / n) : b;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 s = default;
            return DOTween.Add(target, duration, () => s = target.anchoredPosition,
                (e, done) => target.anchoredPosition = done ? endValue : new Vector2(s.x + (endValue.x - s.x) * e, s.y + (endValue.y - s.y) * e));
        }
    }
}
