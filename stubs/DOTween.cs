// Stand-in for DOTween: sequences of tweens advanced by the stand-in's frames, with complete and kill callbacks.
// It is not DOTween.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onKill;

        internal bool Playing { get; set; }
        internal bool Killed { get; set; }
        internal float Duration { get; set; }
        internal float Elapsed { get; set; }

        internal abstract void Apply(float elapsed);

        internal void KillNow()
        {
            if (Killed)
            {
                return;
            }

            Killed = true;
            DOTween.Tweens.Remove(this);
            onKill?.Invoke();
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Transform _target;
        private readonly Vector3 _end;
        private Vector3? _start;

        internal Tweener(Transform target, Vector3 end, float duration)
        {
            _target = target;
            _end = end;
            Duration = duration;
        }

        internal override void Apply(float elapsed)
        {
            if (_target == null)
            {
                return;
            }

            _start = _start ?? _target.position;
            // Movement is always linear here. DOTween's default ease is OutQuad.
            float t = Duration <= 0f ? 1f : Mathf.Clamp(elapsed / Duration, 0f, 1f);
            _target.position = _start.Value + (_end - _start.Value) * t;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _tweens = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            DOTween.Tweens.Remove(tween);
            _tweens.Add(tween);
            Duration += tween.Duration;
            return this;
        }

        internal override void Apply(float elapsed)
        {
            float start = 0f;
            foreach (Tween tween in _tweens.TakeWhile(_ => start <= elapsed))
            {
                tween.Apply(elapsed - start);
                start += tween.Duration;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Tweens.Add(sequence);
            return sequence;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tween tween in Tweens.Where(t => t.Playing).ToList())
            {
                tween.Elapsed += deltaTime;
                tween.Apply(tween.Elapsed);
                if (tween.Elapsed >= tween.Duration)
                {
                    tween.onComplete?.Invoke();
                    tween.KillNow();
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            // Tweens here advance only after Play is called. DOTween plays new tweens
            // automatically by default.
            t.Playing = !t.Killed;
            return t;
        }

        public static void Kill(this Tween t) => t.KillNow();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var tweener = new Tweener(target, endValue, duration);
            DOTween.Tweens.Add(tweener);
            return tweener;
        }
    }
}
