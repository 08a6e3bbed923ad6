// Stand-in for DOTween (DG.Tweening): sequences of tweens on UI colours, alphas and texts, advanced
// every frame on scaled time after Update. Only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub's Ease has only five members with its own numbering; DOTween's enum has many more,
    /// such as sine, cubic and elastic, and different values.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool started, completed, killed;
        internal TweenCallback onComplete, onStart;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;

        internal abstract void Apply(float time);

        /// <summary>Moves the tween to a time from its start; returns true once it has ended.</summary>
        internal bool Goto(float time)
        {
            if (killed || completed) return completed;
            if (!started) { started = true; onStart?.Invoke(); }
            elapsed = Math.Min(time, duration);
            Apply(elapsed);
            if (time >= duration)
            {
                completed = true;
                onComplete?.Invoke();
            }
            return completed;
        }

        internal float Eased(float t)
        {
            t = duration <= 0 ? 1 : Mathf.Clamp01(t / duration);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    /// <summary>One value from where it stands when the tween starts to an end value.</summary>
    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(float duration, Func<Action<float>> begin) { this.duration = duration; this.begin = begin; DOTween.Add(this); }

        internal override void Apply(float time)
        {
            if (apply == null) apply = begin();
            apply(Eased(time));
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> items = new List<(float, Tween)>();

        internal Sequence() { ease = Ease.Linear; DOTween.Add(this); }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            items.Add((duration, t));
            duration += t.duration;
            return this;
        }

        internal override void Apply(float time)
        {
            foreach (var (at, tween) in items)
            {
                if (time >= at) tween.Goto(time - at);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween t)
        {
            if (!hooked) { hooked = true; Engine.AfterUpdate += Update; }
            running.Add(t);
        }

        internal static void Remove(Tween t) => running.Remove(t);

        static void Update()
        {
            foreach (Tween t in running.ToList())
            {
                if (t.killed || t.Goto(t.elapsed + (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))) running.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        /// <summary>With isIndependentUpdate the tween runs on unscaled time, also while paused.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t.killed) return;
            if (complete && !t.completed) t.Goto(t.duration);
            t.killed = true;
            DOTween.Remove(t);
        }
        public static bool IsActive(this Tween t) => !t.killed && !t.completed;
        /// <summary>
        /// The stub has no pausing, so IsPlaying equals IsActive; in DOTween a paused tween is
        /// active but not playing.
        /// </summary>
        public static bool IsPlaying(this Tween t) => t.IsActive();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
            => new Tweener(duration, () =>
            {
                float from = target.color.a;
                return k => { Color c = target.color; c.a = from + (endValue - from) * k; target.color = c; };
            });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
            => new Tweener(duration, () =>
            {
                Color from = target.color;
                return k => target.color = Color.Lerp(from, endValue, k);
            });

        /// <summary>Types the text: the first k of its characters show.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true)
            => new Tweener(duration, () => k => target.text = endValue.Substring(0, Mathf.Clamp(Mathf.FloorToInt(endValue.Length * k + 1e-4f), 0, endValue.Length)));
    }
}
