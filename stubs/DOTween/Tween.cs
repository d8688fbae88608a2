// A small working replacement for DG.Tweening (not DOTween itself), written from the game's calls:
// tweens that change their target over time, moved on by the stand-in engine's frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, InOutElastic }
    public enum LoopType { Yoyo }
    public enum RotateMode { Fast, FastBeyond360 }

    public class Tween
    {
        internal Object target;
        internal Func<float[]> get;
        internal Action<float[]> set;
        internal float[] end, from, to;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal bool relative, unscaled, started, isRotation, beyond360;
        Action onStart, onComplete;

        public Tween SetEase(Ease ease) { this.ease = ease; return this; }
        public Tween SetLoops(int loops, LoopType loopType) { this.loops = loops; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween SetRelative() { relative = true; return this; }
        public Tween SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }
        public Tween OnStart(Action action) { onStart = action; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }

        /// <summary>Moves the tween on; false once it is over.</summary>
        internal bool Step(float dt)
        {
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return true;
                dt = -delay;
            }
            if (!started)
            {
                started = true;
                from = get();
                to = new float[from.Length];
                for (int i = 0; i < from.Length; i++)
                {
                    float goal = relative ? from[i] + end[i] : end[i];
                    if (isRotation && !relative && !beyond360) goal = from[i] + ((goal - from[i]) % 360 + 540) % 360 - 180;
                    to[i] = goal;
                }
                onStart?.Invoke();
            }
            elapsed += dt;
            bool done = duration <= 0 || loops >= 0 && elapsed >= duration * loops;
            float t;
            int loop;
            if (done)
            {
                loop = Math.Max(loops, 1) - 1;
                t = 1;
            }
            else
            {
                loop = (int)(elapsed / duration);
                t = elapsed / duration - loop;
            }
            if (loop % 2 == 1) t = 1 - t;
            float k = Eased(t);
            var value = new float[from.Length];
            for (int i = 0; i < value.Length; i++) value[i] = from[i] + (to[i] - from[i]) * k;
            set(value);
            if (done) onComplete?.Invoke();
            return !done;
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InOutElastic:
                    if (t <= 0 || t >= 1) return t;
                    double p = 0.45, s = p / 4, u = t * 2 - 1;
                    double wave = Math.Sin((u - s) * 2 * Math.PI / p);
                    return (float)(u < 0 ? -0.5 * Math.Pow(2, 10 * u) * wave : 0.5 * Math.Pow(2, -10 * u) * wave + 1);
                default:
                    return t * (2 - t);
            }
        }
    }

    /// <summary>The running tweens; the stand-in engine calls Update once a frame.</summary>
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static Tween To(Object target, Func<float[]> get, Action<float[]> set, float[] end, float duration)
        {
            var tween = new Tween { target = target, get = get, set = set, end = end, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target == null || !tween.Step(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) tweens.Remove(tween);
            }
        }

        internal static void Kill(Object target) => tweens.RemoveAll(t => ReferenceEquals(t.target, target));
    }

    public static class ShortcutExtensions
    {
        static float[] V(Vector3 v) => new[] { v.x, v.y, v.z };
        static Vector3 V(float[] f) => new Vector3(f[0], f[1], f[2]);
        static float[] C(Color c) => new[] { c.r, c.g, c.b, c.a };

        public static Tween DOMoveX(this Transform t, float x, float duration) =>
            DOTween.To(t, () => new[] { t.position.x }, f => t.position = new Vector3(f[0], t.position.y, t.position.z), new[] { x }, duration);

        public static Tween DOMove(this Transform t, Vector3 v, float duration) =>
            DOTween.To(t, () => V(t.position), f => t.position = V(f), V(v), duration);

        public static Tween DOScale(this Transform t, Vector3 v, float duration) =>
            DOTween.To(t, () => V(t.localScale), f => t.localScale = V(f), V(v), duration);

        public static Tween DOScale(this Transform t, float s, float duration) => t.DOScale(new Vector3(s, s, s), duration);

        public static Tween DORotate(this Transform t, Vector3 euler, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tween tween = DOTween.To(t, () => V(t.localEulerAngles), f => t.localEulerAngles = V(f), V(euler), duration);
            tween.isRotation = true;
            tween.beyond360 = mode == RotateMode.FastBeyond360;
            return tween;
        }

        public static Tween DOFade(this Graphic g, float alpha, float duration) =>
            DOTween.To(g, () => new[] { g.color.a }, f => g.color = new Color(g.color.r, g.color.g, g.color.b, f[0]), new[] { alpha }, duration);

        public static Tween DOFade(this SpriteRenderer r, float alpha, float duration) =>
            DOTween.To(r, () => new[] { r.color.a }, f => r.color = new Color(r.color.r, r.color.g, r.color.b, f[0]), new[] { alpha }, duration);

        public static Tween DOColor(this Graphic g, Color c, float duration) =>
            DOTween.To(g, () => C(g.color), f => g.color = new Color(f[0], f[1], f[2], f[3]), C(c), duration);

        public static Tween DOFillAmount(this Image image, float fill, float duration) =>
            DOTween.To(image, () => new[] { image.fillAmount }, f => image.fillAmount = f[0], new[] { fill }, duration);

        /// <summary>Kills the tweens on that target, with no callbacks.</summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);
    }
}
