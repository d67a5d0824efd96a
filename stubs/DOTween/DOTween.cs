// Stand-in for the DOTween tween add-on (DG.Tweening), a plain stand-in: linear tweens stepped by EngineHost each frame.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // One tween: waits its delay, captures its start value, then moves linearly to the end over its duration.
    public class Tween
    {
        internal object target;
        internal float duration, delay, time;
        internal bool captured, killed, unscaled;
        internal TweenCallback onComplete;
        internal Action capture;       // reads the start value
        internal Action<float> apply;  // sets the value at progress 0..1

        internal Tween() { unscaled = DOTween.defaultTimeScaleIndependent; }

        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tween SetDelay(float seconds) { delay = seconds; return this; }

        // Advances by dt; returns the time left over once finished, or -1 while still running.
        internal virtual float Advance(float dt)
        {
            time += dt;
            if (time < delay) return -1;
            Capture();
            float t = duration <= 0 ? 1 : Math.Min(1f, (time - delay) / duration);
            apply?.Invoke(t);
            return t < 1 ? -1 : time - delay - duration;
        }

        // Jumps to the end value (callbacks are the caller's business).
        internal virtual void Finish() { Capture(); apply?.Invoke(1); }

        // Back to the start value, delay included, as if just begun.
        internal virtual void Rewind() { time = 0; if (captured) apply?.Invoke(0); }

        void Capture() { if (!captured) { captured = true; capture?.Invoke(); } }
    }

    // Plays its appended tweens one after another.
    public class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();
        int index;

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            items.Add(t);
            return this;
        }

        internal override float Advance(float dt)
        {
            time += dt;
            if (time < delay) return -1;
            float rest = Math.Min(dt, time - delay);
            while (index < items.Count)
            {
                var t = items[index];
                if (DOTween.Gone(t.target)) { index++; continue; }
                rest = t.Advance(rest);
                if (rest < 0) return -1;
                index++;
                t.onComplete?.Invoke();
            }
            return rest;
        }

        internal override void Finish()
        {
            while (index < items.Count)
            {
                var t = items[index++];
                t.Finish();
                t.onComplete?.Invoke();
            }
        }

        internal override void Rewind()
        {
            for (int i = Math.Min(index, items.Count - 1); i >= 0; i--) { items[i].Rewind(); }
            index = 0; time = 0;
        }
    }

    public static class DOTween
    {
        public static bool defaultTimeScaleIndependent;
        internal static readonly List<Tween> active = new List<Tween>();

        public static void Init() { }

        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float from = 0;
            return Add(new Tween(), null, duration, () => from = getter(), t => setter(t >= 1 ? endValue : from + (endValue - from) * t));
        }

        public static Tween To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            int from = 0;
            return Add(new Tween(), null, duration, () => from = getter(), t => setter((int)Math.Round(from + (endValue - from) * (double)t)));
        }

        public static Sequence Sequence() { return Add(new Sequence(), null, 0, null, null); }

        // Drops every tween; no callbacks.
        public static void Clear(bool destroy = false)
        {
            foreach (var t in active) t.killed = true;
            active.Clear();
        }

        // Completes every live tween: end values, then OnComplete.
        public static int CompleteAll(bool withCallbacks = false)
        {
            var all = active.ToArray();
            foreach (var t in all) Complete(t);
            return all.Length;
        }

        public static bool IsTweening(object target)
        {
            return active.Exists(t => !t.killed && t.target == target);
        }

        internal static T Add<T>(T tw, object target, float duration, Action capture, Action<float> apply) where T : Tween
        {
            tw.target = target; tw.duration = duration; tw.capture = capture; tw.apply = apply;
            active.Add(tw);
            return tw;
        }

        internal static void Complete(Tween t)
        {
            if (t.killed) return;
            t.Finish();
            Done(t);
        }

        static void Done(Tween t)
        {
            active.Remove(t);
            t.killed = true;
            t.onComplete?.Invoke();
        }

        // True when the tween's target, or the GameObject it is on, has been destroyed.
        internal static bool Gone(object target)
        {
            return target is UnityEngine.Object o && (o == null || o is UnityEngine.Component c && c.gameObject == null);
        }

        // Host hook: one frame of tweens. Callbacks may add, complete or clear tweens, so a copy is walked.
        public static void HostStep(float scaledDelta, float unscaledDelta)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed) continue;
                if (Gone(t.target)) { active.Remove(t); t.killed = true; continue; }
                if (t.Advance(t.unscaled ? unscaledDelta : scaledDelta) >= 0) Done(t);
            }
        }

        public static void HostReset()
        {
            Clear();
            defaultTimeScaleIndependent = false;
        }
    }
}
