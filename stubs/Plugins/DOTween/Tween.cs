// Stand-in for DOTween (DG.Tweening): tweens, sequences and their driver, advanced in the player loop by real time.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal float duration, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool isPlaying = true, isComplete, isKilled, started, inSequence;

        internal float fullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal Tween() => DOTween.Add(this);

        internal void Goto(float time)
        {
            if (!started) { started = true; if (!Startup()) { isKilled = true; return; } }
            position = Math.Min(time, fullDuration);
            if (duration <= 0) Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
            else
            {
                var loop = (int)(position / duration);
                var elapsed = position - loop * duration;
                if (position >= fullDuration) { loop = loops - 1; elapsed = duration; }
                var factor = elapsed / duration;
                Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - factor : factor);
            }
            if (isKilled || isComplete || position < fullDuration) return;
            isComplete = true;
            try { onComplete?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal virtual void Rewind()
        {
            if (started && !isKilled) Apply(0);
            position = 0;
            isComplete = false;
            isPlaying = false;
        }

        internal virtual bool Startup() => true;
        internal abstract void Apply(float factor);
    }

    public abstract class Tweener : Tween
    {
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();

        internal Sequence() { }

        internal void Add(float at, Tween tween)
        {
            if (tween == null) return;
            tween.inSequence = true;
            tween.isPlaying = false;
            _items.Add((at, tween));
            duration = Math.Max(duration, at + tween.fullDuration);
        }

        internal override void Apply(float factor)
        {
            var time = factor * duration;
            foreach (var (at, tween) in _items.ToArray())
                if (time >= at) tween.Goto(time - at);
                else if (tween.started) tween.Goto(0);
        }

        internal override void Rewind()
        {
            for (var i = _items.Count - 1; i >= 0; i--) _items[i].tween.Rewind();
            base.Rewind();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static DOTweenComponent _component;

        // The tweens end with the player (a new one starts without them).
        static DOTween() => EngineHost.onReset += () => _tweens.Clear();

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween)
        {
            _tweens.Add(tween);
            if (_component) return;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _component = go.AddComponent<DOTweenComponent>();
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (tween.isKilled || tween.inSequence) { _tweens.Remove(tween); continue; }
                if (!tween.isPlaying || tween.isComplete) continue;
                tween.Goto(tween.position + deltaTime);
                if (tween.isComplete) tween.isKilled = true;
                if (tween.isKilled) _tweens.Remove(tween);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Only a Tweener takes the ease here, so SetEase on a Sequence does nothing, unlike
            // DOTween, which also eases a Sequence's timeline.
            if (t is Tweener tweener) { tweener.ease = ease; tweener.easeCurve = null; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t is Tweener tweener) { tweener.ease = Ease.INTERNAL_Custom; tweener.easeCurve = animCurve; }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s?.Add(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            s?.Add(atPosition, t);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && !t.isKilled) t.isPlaying = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.isPlaying = false;
            return t;
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            // This stub has no delays, so includeDelay is ignored; DOTween uses it to decide
            // whether rewinding also restores a tween's delay.
            if (t != null && !t.isKilled) t.Rewind();
        }
    }
}

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        float _lastTime = -1;

        void Update()
        {
            var now = Time.time;
            DOTween.Update(_lastTime < 0 ? 0 : Math.Max(0, now - _lastTime));
            _lastTime = now;
        }
    }
}
