// Stand-in for DOTween (DG.Tweening): the value tweener, its easing, and the shortcuts the game uses (ShortcutExtensions, DOTweenModuleUI).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly UnityEngine.Object _target;
        readonly Func<T1> _getter;
        readonly Action<T1> _setter;
        readonly Func<T1, float, T1> _interpolate;
        T1 _startValue;

        internal TweenerCore(UnityEngine.Object target, Func<T1> getter, Action<T1> setter, Func<T1, float, T1> interpolate, float duration)
        {
            _target = target;
            _getter = getter;
            _setter = setter;
            _interpolate = interpolate;
            this.duration = duration;
        }

        internal override bool Startup()
        {
            if (_target == null) return false;
            _startValue = _getter();
            return true;
        }

        internal override void Apply(float factor)
        {
            if (_target == null) { isKilled = true; return; }
            _setter(_interpolate(_startValue, EaseFunction.Evaluate(ease, easeCurve, factor)));
        }
    }

    static class EaseFunction
    {
        const float Back = 1.70158f;

        internal static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(t) : t;
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1);
                case Ease.InQuad: return t * t;
                case Ease.Unset: case Ease.OutQuad: return -t * (t - 2);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 + (t - 1) * (t - 1) * (t - 1);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 + 4 * (t - 1) * (t - 1) * (t - 1);
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.InOutCirc:
                    return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2 : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2;
                case Ease.InBack: return t * t * ((Back + 1) * t - Back);
                case Ease.OutBack: return (t - 1) * (t - 1) * ((Back + 1) * (t - 1) + Back) + 1;
                case Ease.InOutBack:
                    const float s = Back * 1.525f;
                    return t < 0.5f ? 2 * t * t * ((s + 1) * 2 * t - s) : ((2 * t - 2) * (2 * t - 2) * ((s + 1) * (2 * t - 2) + s) + 2) / 2;
                // Quart, Quint, Expo, Elastic, Bounce and Flash eases fall through to linear here,
                // while DOTween gives each its own curve.
                default: return t;
            }
        }
    }
}

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v,
                (s, f) => s + (endValue - s) * f, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(target, () => target.alpha, v => target.alpha = v,
                (s, f) => s + (endValue - s) * f, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(target, () => target.color, v => target.color = v,
                (s, f) => { s.a += (endValue - s.a) * f; return s; }, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            ((Graphic)target).DOFade(endValue, duration);

        /// <summary>
        /// In this stub, snapping is ignored both here and in DOSizeDelta; DOTween rounds the
        /// values to whole numbers when snapping is true.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                (s, f) => s + (endValue - s) * f, duration);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(target, () => target.sizeDelta, v => target.sizeDelta = v,
                (s, f) => s + (endValue - s) * f, duration);
    }
}
