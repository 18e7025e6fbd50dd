// Stand-in for DOTween (the tweening plug-in; namespaces DG.Tweening, DG.Tweening.Core, DG.Tweening.Plugins.Options). Not the real
// plug-in: tweens advance by Time.deltaTime in DOTween.StandInUpdate (once a frame, after LateUpdate), set their value through the
// eased progress (default ease OutQuad as DOTween's; an AnimationCurve is evaluated on normalized time 0..1), and at the duration
// set the end value (for a curve: start + change * curve(1)) and call OnComplete once. A tween whose target (or, for DOTween.To,
// the setter's target) is a destroyed UnityEngine.Object is killed. Exceptions in setters/callbacks are logged (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }
    public struct FloatOptions : IPlugOptions { }
    public struct VectorOptions : IPlugOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class ABSSequentiable { }

    /// <summary>
    /// Keeps only the getter, setter, start and end values and an interpolation function; DOTween's
    /// TweenerCore also has ChangeStartValue, ChangeEndValue and ChangeValues, which are missing
    /// here.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        internal DOGetter<T1> getter;   // null when the start value is given (DOTween.To's virtual form)
        internal DOSetter<T1> setter;
        internal T1 startValue, endValue;
        internal Func<T1, T1, float, T1> lerp;

        internal override void Startup() { if (getter != null) startValue = getter(); }
        internal override void Apply(float easeValue) => setter(easeValue == 1f ? endValue : lerp(startValue, endValue, easeValue));
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these eleven eases exist here, in DOTween's order; DOTween's Ease also has quart,
    /// quint, expo, circ, elastic, back, bounce and flash eases.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic }

    public abstract class Tween : ABSSequentiable
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onComplete;
        internal bool active = true, started;

        internal abstract void Startup();
        internal abstract void Apply(float easeValue);

        internal float EaseValue(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            const float halfPi = (float)(Math.PI / 2);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * halfPi);
                case Ease.OutSine: return (float)Math.Sin(t * halfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: { float u = -2f * t + 2f; return t < 0.5f ? 4f * t * t * t : 1f - u * u * u / 2f; }
                default: return -t * (t - 2f); // OutQuad (also Unset: DOTween's default ease)
            }
        }

        internal bool TargetDestroyed() => target is UnityEngine.Object o && o == null;
    }

    public abstract class Tweener : Tween { }

    public class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var t = Create<float, FloatOptions>(setter?.Target, null, setter, endValue, duration, (a, b, v) => a + (b - a) * v);
            t.startValue = startValue;
            return t;
        }

        internal static TweenerCore<T, T, TOptions> Create<T, TOptions>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, Func<T, T, float, T> lerp) where TOptions : struct, IPlugOptions
        {
            var t = new TweenerCore<T, T, TOptions> { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp };
            s_Tweens.Add(t);
            return t;
        }

        private static void Kill(Tween t) { t.active = false; s_Tweens.Remove(t); }

        internal static void StandInUpdate()
        {
            float dt = Time.deltaTime;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetDestroyed()) { Kill(t); continue; }
                bool end;
                try
                {
                    if (!t.started) { t.started = true; t.Startup(); }
                    t.elapsed += dt;
                    end = t.duration <= 0f || t.elapsed >= t.duration;
                    t.Apply(t.EaseValue(end ? 1f : t.elapsed / t.duration));
                }
                catch (Exception e) { UnityEngine.Debug.LogException(e); Kill(t); continue; }
                if (!end || !t.active) continue;
                Kill(t);
                try { t.onComplete?.Invoke(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }

        /// <summary>
        /// DOTween has no member like this: it drops every tween at once without setting end values
        /// or calling OnComplete, and marks them inactive so later OnComplete or SetEase calls on
        /// them do nothing.
        /// </summary>
        internal static void StandInReset()
        {
            foreach (var t in s_Tweens) t.active = false;
            s_Tweens.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) { t.ease = ease; t.curve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && t.active && animCurve != null) t.curve = animCurve;
            return t;
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Create<float, FloatOptions>(target, () => target.alpha, v => target.alpha = v, endValue, duration, (a, b, v) => a + (b - a) * v);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.Create<Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, v) =>
                {
                    var p = new Vector2(a.x + (b.x - a.x) * v, a.y + (b.y - a.y) * v);
                    return snapping ? new Vector2((float)Math.Round(p.x), (float)Math.Round(p.y)) : p;
                });
        }
    }
}
