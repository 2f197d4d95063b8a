// Stand-in for Demigiant's DOTween core (DG.Tweening): tweens and sequences advanced by the engine loop (the asset is not available here).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash,
    }

    // Incremental loops play like Restart here.
    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    // A tween plays after its delay from the frame it is created, unless it is put into a Sequence.
    // position runs over all loops (0..duration*loops); Apply(loop, time) shows one point of one loop.
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsedDelay, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool unscaled, autoKill = true, active = true, playing = true, started, complete;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;
        internal Action onFinished; // completion or kill, for awaiters
        internal Sequence parent;

        internal Tween(Ease ease)
        {
            this.ease = ease;
            DOTween.Track(this);
            EngineLoop.Register(Tick);
        }

        internal float FullDuration => duration <= 0f ? 0f : loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Startup() { }

        internal abstract void Apply(int loop, float time);

        internal virtual void Rewind() { position = 0f; complete = false; playing = true; if (started) Apply(0, 0f); }

        bool Tick()
        {
            if (!active || parent != null) return false;
            if (target is UnityEngine.Object o && o == null) { DoKill(false, true); return false; }
            if (!playing || complete) return active;
            try
            {
                float dt = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (elapsedDelay < delay)
                {
                    elapsedDelay += dt;
                    if (elapsedDelay < delay) return true;
                    dt = elapsedDelay - delay;
                }
                Goto(position + dt);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                DoKill(false, true);
            }
            return active && parent == null;
        }

        int LoopsDone(float p, bool finished) => finished ? Math.Max(loops, 1) : duration > 0f ? (int)(p / duration) : 0;

        internal void Goto(float to)
        {
            if (!started) { started = true; Startup(); onStart?.Invoke(); }
            float full = FullDuration;
            to = Math.Max(0f, to > full - 1e-5f ? full : to); // tolerance for float sums of deltaTime
            bool finished = loops >= 0 && to >= full;
            int before = LoopsDone(position, complete), after = LoopsDone(to, finished);
            for (int i = before; i < after; i++) Apply(i, duration);
            position = to;
            if (!finished)
            {
                int loop = duration > 0f ? (int)(to / duration) : 0;
                Apply(loop, to - loop * duration);
            }
            onUpdate?.Invoke();
            for (int i = before; i < after; i++) onStepComplete?.Invoke();
            if (!finished) { complete = false; return; }
            if (complete) return;
            complete = true;
            playing = false;
            onComplete?.Invoke();
            Finish();
            if (autoKill && parent == null) DoKill(false);
        }

        internal void DoComplete()
        {
            if (!active || complete || loops < 0) return;
            elapsedDelay = delay;
            Goto(FullDuration);
        }

        internal virtual void DoKill(bool completeFirst, bool silent = false)
        {
            if (!active) return;
            if (completeFirst) DoComplete();
            if (!active) return;
            active = playing = false;
            DOTween.tweens.Remove(this);
            if (!silent) onKill?.Invoke();
            Finish();
        }

        void Finish()
        {
            var finished = onFinished;
            onFinished = null;
            finished?.Invoke();
        }

        // Ease fraction for a point of one loop (Yoyo loops of odd index play backwards).
        internal float Fraction(int loop, float time)
        {
            if (loopType == LoopType.Yoyo && (loop & 1) == 1) time = duration - time;
            return duration > 0f ? EaseManager.Evaluate(ease, time, duration) : 1f;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(Ease.OutQuad) { }

        internal abstract void SetFrom(float value, bool setImmediately);
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastAppendAt;
        int appliedLoop = -1;

        internal Sequence() : base(Ease.Linear) { }

        public Sequence Append(Tween t)
        {
            lastAppendAt = duration;
            return Insert(duration, t);
        }

        public Sequence Join(Tween t) => Insert(lastAppendAt, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this || started) return this;
            DOTween.tweens.Remove(t);
            t.parent = this;
            t.autoKill = false;
            if (t.loops < 0) t.loops = 1;
            atPosition += t.delay;
            t.delay = t.elapsedDelay = 0f;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.FullDuration);
            return this;
        }

        internal override void Apply(int loop, float time)
        {
            float at = Fraction(loop, time) * duration;
            if (loop != appliedLoop)
            {
                if (appliedLoop >= 0 && loopType != LoopType.Yoyo)
                    for (int i = items.Count - 1; i >= 0; i--) items[i].Value.Rewind();
                appliedLoop = loop;
            }
            foreach (var item in items)
            {
                var t = item.Value;
                if (!t.active) continue;
                float local = at - item.Key;
                if (local >= 0f)
                {
                    local = Math.Min(local, t.FullDuration);
                    if (!t.started || local != t.position) t.Goto(local);
                }
                else if (t.started && t.position > 0f) t.Goto(0f);
            }
        }

        internal override void Rewind()
        {
            for (int i = items.Count - 1; i >= 0; i--) items[i].Value.Rewind();
            appliedLoop = 0;
            position = 0f;
            complete = false;
            playing = true;
        }

        internal override void DoKill(bool completeFirst, bool silent = false)
        {
            base.DoKill(completeFirst, silent);
            foreach (var item in items) item.Value.DoKill(false, true);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static int lastFrame;

        // Frames counting from 0 again mean EngineLoop.Reset dropped the ticks: the old tweens are forgotten.
        internal static void Track(Tween t)
        {
            if (Time.frameCount < lastFrame)
            {
                foreach (var old in tweens) old.active = old.playing = false;
                tweens.Clear();
            }
            lastFrame = Time.frameCount;
            tweens.Add(t);
        }

        public static Sequence Sequence(object target = null) => new Sequence { target = target };

        // Kills the tweens whose target is the given object; returns how many.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && (ReferenceEquals(t.target, targetOrId) || !(targetOrId is UnityEngine.Object) && Equals(t.target, targetOrId))) { t.DoKill(complete); count++; }
            return count;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
            => new ValueTweener<float>(() => from, v => onVirtualUpdate(v), to, duration, (a, b, k) => a + (b - a) * k);

        public static Tweener Int(int from, int to, float duration, TweenCallback<int> onVirtualUpdate)
            => new ValueTweener<int>(() => from, v => onVirtualUpdate(v), to, duration, (a, b, k) => (int)Math.Round(a + (b - a) * (double)k));

        // An empty timed tween whose step callback runs the action (so OnComplete stays free for callers).
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => new Sequence { duration = Math.Max(delay, 0f), onStepComplete = callback, unscaled = ignoreTimeScale };
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops < 0 ? (t.parent != null ? 1 : -1) : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.unscaled = isIndependentUpdate; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        // Plays from the given value to the end value of the shortcut (all axes for vectors); applied at once by default.
        public static T From<T>(this T t, float fromValue, bool setImmediately = true) where T : Tweener
        {
            if (t != null && !t.started) t.SetFrom(fromValue, setImmediately);
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && !t.complete && t.parent == null) t.playing = true;
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.playing = false;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    // One value tweened from its value at startup (or a From value) to an end value through a setter.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T end;
        readonly bool endIsValue;
        T start;
        bool hasFrom;

        internal ValueTweener(Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp, object target = null, bool endIsValue = true)
        {
            this.getter = getter;
            this.setter = setter;
            this.end = end;
            this.lerp = lerp;
            this.endIsValue = endIsValue;
            this.duration = Math.Max(duration, 0f);
            this.target = target;
        }

        internal override void Startup()
        {
            if (!hasFrom) start = getter();
        }

        internal override void Apply(int loop, float time)
        {
            float k = Fraction(loop, time);
            setter(k >= 1f && endIsValue ? end : k <= 0f ? start : lerp(start, end, k));
        }

        internal override void SetFrom(float value, bool setImmediately)
        {
            object boxed = typeof(T) == typeof(Vector3) ? new Vector3(value, value, value)
                : typeof(T) == typeof(Vector2) ? new Vector2(value, value)
                : typeof(T) == typeof(int) ? (int)value : (object)value;
            start = (T)boxed;
            hasFrom = true;
            if (setImmediately) setter(start);
        }
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>
        /// Back eases always overshoot by this fixed amount here, whereas DOTween's own Evaluate
        /// takes the overshoot and the period as arguments.
        /// </summary>
        const float Back = 1.70158f, HalfPi = (float)(Math.PI / 2);

        // Eased fraction (0..1 at the ends) for time out of duration; Unset is DOTween's default OutQuad, Flash eases are linear.
        public static float Evaluate(Ease ease, float time, float duration)
        {
            float x = time / duration;
            if (x <= 0f) return 0f;
            if (x >= 1f) return 1f;
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease < Ease.InSine || ease > Ease.InOutBounce) return x;
            int family = (ease - Ease.InSine) / 3, mode = (ease - Ease.InSine) % 3;
            if (mode == 0) return In(family, x);
            if (mode == 1) return 1f - In(family, 1f - x);
            return x < 0.5f ? In(family, 2f * x) / 2f : 1f - In(family, 2f - 2f * x) / 2f;
        }

        static float In(int family, float x)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(x * HalfPi);
                case 1: case 2: case 3: case 4: return (float)Math.Pow(x, family + 1);
                case 5: return x <= 0f ? 0f : (float)Math.Pow(2, 10 * x - 10);
                case 6: return 1f - (float)Math.Sqrt(1 - x * x);
                case 7: return x <= 0f ? 0f : x >= 1f ? 1f : -(float)(Math.Pow(2, 10 * x - 10) * Math.Sin((10 * x - 10.75) * (2 * Math.PI / 3)));
                case 8: return (Back + 1f) * x * x * x - Back * x * x;
                default: return 1f - OutBounce(1f - x);
            }
        }

        static float OutBounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1f / d) return n * x * x;
            if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d;
            return n * x * x + 0.984375f;
        }
    }
}
