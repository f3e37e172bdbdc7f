// Stands in for DOTween's core: DOTween, Tween, Tweener, Sequence, their settings and the hidden "[DOTween]" updater.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear }

    public enum UpdateType { Normal, Manual }

    public static class DOTween
    {
        private static DOTweenComponent driver;
        // The live tweens that no sequence holds, in creation order.
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        public static TweenerCore<float> To(Func<float> getter, Action<float> setter, float endValue, float duration)
            => Create(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static TweenerCore<int> To(Func<int> getter, Action<int> setter, int endValue, float duration)
            => Create(null, getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t));

        internal static TweenerCore<T> Create<T>(Component target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
            => Add(new TweenerCore<T>(getter, setter, endValue, duration, lerp) { target = target });

        private static T Add<T>(T tween) where T : Tween
        {
            // A rebooted world destroyed the old updater and, with it, the old world's tweens.
            if (driver == null)
            {
                tweens.Clear();
                driver = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
            return tween;
        }
    }

    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            foreach (Tween tween in DOTween.tweens.ToArray())
            {
                if (!tween.killed && tween.updateType == UpdateType.Normal)
                    tween.Advance(Time.deltaTime);
            }
        }
    }

    public abstract class Tween
    {
        internal UpdateType updateType;
        internal Ease ease;
        internal float delay;
        internal Action onStart, onComplete, onKill;
        internal Component target;
        internal bool nested, killed;
        private bool started;
        private float delayElapsed;

        public void ManualUpdate(float deltaTime, float unscaledDeltaTime) => Advance(deltaTime);

        public void Complete() => Advance(float.PositiveInfinity);

        public virtual void Kill(bool complete = false)
        {
            if (complete) Complete();
            if (killed) return;
            killed = true;
            DOTween.tweens.Remove(this);
            Fire(onKill);
        }

        // Moves the tween on by dt seconds: the delay first, then its play. Returns the time left over
        // once it has ended (it then fires OnComplete and, unless a sequence holds it, is killed), else -1.
        internal float Advance(float dt)
        {
            if (killed) return -1;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return -1;
                dt = delayElapsed - delay;
            }
            if (!started)
            {
                started = true;
                Fire(onStart);
            }
            float left = Play(dt);
            if (left < 0 || killed) return -1;
            Fire(onComplete);
            if (!nested) Kill();
            return left;
        }

        // Plays dt seconds; returns the time left over once the play has ended, else -1.
        internal abstract float Play(float dt);

        // As DOTween's safe mode does, an exception in a callback is logged and the tween goes on.
        private static void Fire(Action callback)
        {
            try
            {
                callback?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        // Puts the target back at the value it had before this tween changed it.
        internal abstract void Rewind();
    }

    public sealed class TweenerCore<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly float duration;
        private T start, end, original;
        private bool hasStart;
        private float elapsed;

        internal TweenerCore(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.duration = duration;
            end = endValue;
        }

        // Tweens from the given end value back to the target's current value.
        public TweenerCore<T> From()
        {
            T fromValue = end;
            end = getter();
            return From(fromValue);
        }

        public TweenerCore<T> From(T fromValue, bool setImmediately = true)
        {
            original = getter();
            start = fromValue;
            hasStart = true;
            if (setImmediately) setter(fromValue);
            return this;
        }

        internal override float Play(float dt)
        {
            if (!hasStart)
            {
                start = original = getter();
                hasStart = true;
            }
            elapsed += dt;
            if (elapsed >= duration)
            {
                setter(end);
                return elapsed - duration;
            }
            float t = elapsed / duration;
            setter(lerp(start, end, ease == Ease.Linear ? t : t * (2 - t)));
            return -1;
        }

        internal override void Rewind()
        {
            if (hasStart) setter(original);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> children = new List<Tween>();
        private int current;

        // The tween then plays only as part of this sequence, after the tweens appended before it.
        public Sequence Append(Tween tween)
        {
            tween.nested = true;
            DOTween.tweens.Remove(tween);
            children.Add(tween);
            return this;
        }

        internal override float Play(float dt)
        {
            for (; current < children.Count; current++)
            {
                dt = children[current].Advance(dt);
                if (dt < 0 || killed) return -1;
            }
            return dt;
        }

        public override void Kill(bool complete = false)
        {
            base.Kill(complete);
            children.ForEach(child => child.Kill());
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.delay = delay;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetUpdate<T>(this T tween, UpdateType updateType) where T : Tween
        {
            tween.updateType = updateType;
            return tween;
        }

        public static T OnStart<T>(this T tween, Action action) where T : Tween
        {
            tween.onStart = action;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        public static T OnKill<T>(this T tween, Action action) where T : Tween
        {
            tween.onKill = action;
            return tween;
        }
    }
}
