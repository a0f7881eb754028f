// Stand-in for the DOTween tweening library (DG.Tweening). Tweens play on creation and are advanced
// each frame by a hidden behaviour the library creates for itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float position, duration;
        internal bool playing = true, unscaled;

        protected Tween(object target)
        {
            this.target = target;
            DOTween.Add(this);
        }

        public bool IsPlaying() => playing;

        // Moves to time t, then stops there unless andPlay; a tween that reaches its end is done.
        public void Goto(float t, bool andPlay = false)
        {
            position = Math.Min(t, duration);
            Apply(t);
            playing = andPlay && position < duration;
        }

        internal void Advance(float seconds)
        {
            Goto(position + seconds, true);
        }

        protected abstract void Apply(float t);
    }

    public class Tweener : Tween
    {
        readonly Action<float> setter;

        internal Tweener(object target, float duration, Action<float> setter) : base(target)
        {
            this.duration = duration;
            this.setter = setter;
        }

        /// <summary>
        /// Progress here is linear, while DOTween eases tweens by default with OutQuad.
        /// </summary>
        protected override void Apply(float t) => setter(duration <= 0f ? 1f : Math.Min(1f, t / duration));
    }

    public class Sequence : Tween
    {
        readonly List<(float time, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        int next;

        internal Sequence() : base(null) { }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add((duration, callback));
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence Play()
        {
            playing = position < duration || next < callbacks.Count;
            return this;
        }

        // Runs, in order, every callback up to time t that has not run yet.
        protected override void Apply(float t)
        {
            while (next < callbacks.Count && callbacks[next].time <= t)
            {
                callbacks[next++].callback();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static Runner runner;

        public static Sequence Sequence() => new Sequence();

        /// <summary>
        /// The complete argument is ignored: tweens just stop, whereas DOTween with true first
        /// sends them to their end and fires their callbacks.
        /// </summary>
        public static void KillAll(bool complete)
        {
            tweens.ForEach(t => t.playing = false);
            tweens.Clear();
        }

        public static int TotalPlayingTweens() => tweens.Count(t => t.playing);

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<Runner>();
            }
        }

        internal static int Goto(object target, float t)
        {
            var targeted = tweens.Where(x => x.target == target).ToList();
            targeted.ForEach(x => x.Goto(t));
            return targeted.Count;
        }

        // The hidden behaviour that advances the tweens; scene loads destroy it and kill the tweens.
        class Runner : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in tweens.Where(t => t.playing).ToList())
                {
                    tween.Advance(tween.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                tweens.RemoveAll(t => !t.playing);
            }

            /// <summary>
            /// DOTween keeps its [DOTween] object across scene loads, so its tweens are not killed
            /// by a load as they are here.
            /// </summary>
            void OnDestroy() => KillAll(false);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform transform, Vector3 endValue, float duration)
        {
            var start = transform.position;
            return new Tweener(transform, duration, t => transform.position = start + (endValue - start) * t);
        }

        public static Tweener DOShakePosition(this Transform transform, float duration, float strength)
        {
            var start = transform.localPosition;
            return new Tweener(transform, duration, t => transform.localPosition = t >= 1f ? start :
                start + new Vector3(UnityEngine.Random.Range(-strength, strength), UnityEngine.Random.Range(-strength, strength)) * (1f - t));
        }

        public static Tweener DOColor(this SpriteRenderer renderer, Color endValue, float duration)
        {
            var start = renderer.color;
            return new Tweener(renderer, duration, t => renderer.color = t >= 1f ? endValue :
                new Color(start.r + (endValue.r - start.r) * t, start.g + (endValue.g - start.g) * t, start.b + (endValue.b - start.b) * t, start.a + (endValue.a - start.a) * t));
        }

        // Sends every tween of this target to time t; returns how many there were.
        public static int DOGoto(this Component target, float t) => DOTween.Goto(target, t);

        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.unscaled = isIndependentUpdate;
            return tween;
        }
    }
}
