// Stand-in for the DOTween tween add-on's shortcut extensions (DOFade, DOScale, DOMove...), a plain stand-in.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Every tween here moves linearly, while DOTween eases by OutQuad unless told otherwise,
        /// so values part-way through differ from the add-on even though the start and end values
        /// match.
        /// </summary>
        static float L(float a, float b, float t) { return a + (b - a) * t; }
        static Vector3 L(Vector3 a, Vector3 b, float t) { return t >= 1 ? b : new Vector3(L(a.x, b.x, t), L(a.y, b.y, t), L(a.z, b.z, t)); }

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tween(), target, duration, () => from = target.alpha, t => target.alpha = t >= 1 ? endValue : L(from, endValue, t));
        }

        public static Tween DOFade(this Image target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tween(), target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                c.a = t >= 1 ? endValue : L(from, endValue, t);
                target.color = c;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.Add(new Tween(), target, duration, () => from = target.localScale, t => target.localScale = L(from, endValue, t));
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return DOTween.Add(new Tween(), target, duration, () => from = target.position, t => target.position = L(from, endValue, t));
        }

        // Turns each axis the short way round to the end angles.
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default, to = default;
            return DOTween.Add(new Tween(), target, duration, () =>
            {
                from = target.eulerAngles;
                to = new Vector3(from.x + Turn(from.x, endValue.x), from.y + Turn(from.y, endValue.y), from.z + Turn(from.z, endValue.z));
            }, t => target.eulerAngles = t >= 1 ? endValue : L(from, to, t));
        }

        static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return DOTween.Add(new Tween(), target, duration, () => from = target.anchoredPosition,
                t => target.anchoredPosition = t >= 1 ? endValue : new Vector2(L(from.x, endValue.x, t), L(from.y, endValue.y, t)));
        }

        /// <summary>
        /// This stub ignores randomness and snapping; DOTween uses randomness to vary each shake's
        /// direction and snapping to round the shaken position to whole numbers.
        /// </summary>
        public static Tween DOShakePosition(this Transform target, float duration, float strength, int vibrato, float randomness, bool snapping)
        {
            return Shake(target, target, duration, strength, vibrato);
        }

        public static Tween DOShakePosition(this Camera target, float duration, float strength, int vibrato, float randomness)
        {
            return Shake(target, target.transform, duration, strength, vibrato);
        }

        // Jumps to a new random offset about vibrato times a second, fading with time; ends where it began.
        static Tween Shake(object target, Transform tr, float duration, float strength, int vibrato)
        {
            Vector3 origin = default, offset = default;
            int shakes = Math.Max(1, (int)Math.Round(vibrato * duration)), last = -1;
            return DOTween.Add(new Tween(), target, duration, () => origin = tr.localPosition, t =>
            {
                if (t <= 0 || t >= 1) { tr.localPosition = origin; return; }
                int n = (int)(t * shakes);
                if (n != last)
                {
                    last = n;
                    float s = strength * (1 - t);
                    offset = new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
                }
                tr.localPosition = new Vector3(origin.x + offset.x, origin.y + offset.y, origin.z + offset.z);
            });
        }

        // Completes the live tweens on this target (end values, then OnComplete).
        public static int DOComplete(this Component target, bool withCallbacks)
        {
            var mine = DOTween.active.FindAll(t => t.target == (object)target);
            foreach (var t in mine) DOTween.Complete(t);
            return mine.Count;
        }

        // Plays the live tweens on this target again from their start values.
        public static int DORestart(this Component target)
        {
            var mine = DOTween.active.FindAll(t => t.target == (object)target);
            foreach (var t in mine) t.Rewind();
            return mine.Count;
        }
    }
}
