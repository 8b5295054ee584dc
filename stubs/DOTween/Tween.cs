// Stand-in for DOTween (DG.Tweening): Tween, Tweener and the delegates.
// This is a stand-in written for the plain .NET build: tweens are advanced by DOTween's
// manager once a frame, after LateUpdate, over scaled or unscaled time.
using System;
using UObject = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum LoopType { Restart, Yoyo }

    /// <summary>
    /// A tween or a sequence. The time line of one loop runs from 0 to duration; a delay comes
    /// before the first loop.
    /// </summary>
    public abstract class Tween
    {
        public object id;
        public object target;

        internal float duration;
        internal float delay;
        internal float delayElapsed;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal bool isActive = true;
        internal bool isPlaying = true;
        internal bool isStarted;
        internal bool isComplete;
        internal bool isSequenced;
        internal float sequencedStart;
        internal TweenCallback onComplete;

        /// <summary>Length of all loops (one loop when the loops are endless).</summary>
        internal float FullDuration { get { return duration * (loops < 0 ? 1 : loops); } }

        /// <summary>Reads the start values, the first time the tween runs.</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to the given time inside one loop.</summary>
        internal abstract void ApplyAt(float position);

        /// <summary>True when the target is a destroyed engine object.</summary>
        internal virtual bool TargetGone()
        {
            UObject o = target as UObject;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal void EnsureStarted()
        {
            if (!isStarted) {
                isStarted = true;
                Startup();
            }
        }

        /// <summary>Goes to a time on the whole time line (all loops, delay not counted).</summary>
        internal void GotoFull(float t)
        {
            if (duration <= 0f) {
                ApplyAt(0f);
                return;
            }
            int loop = (int)(t / duration);
            float inLoop = t - loop * duration;
            if (loops >= 0 && loop >= loops) {
                loop = loops - 1;
                inLoop = duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) inLoop = duration - inLoop;
            ApplyAt(inLoop);
        }

        /// <summary>One frame of a tween that is not inside a sequence.</summary>
        internal void Advance(float dt)
        {
            if (!isActive || !isPlaying || isComplete) return;
            if (delayElapsed < delay) {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            EnsureStarted();
            elapsed += dt;
            bool done = loops >= 0 && elapsed >= FullDuration;
            if (done) elapsed = FullDuration;
            GotoFull(elapsed);
            if (done) Finish();
        }

        internal void Finish()
        {
            isComplete = true;
            isPlaying = false;
            try {
                if (onComplete != null) onComplete();
            } finally {
                if (autoKill) Kill();
            }
        }

        public void Kill(bool complete = false)
        {
            if (!isActive) return;
            if (complete) Complete();
            isActive = false;
            isPlaying = false;
            Sequence s = this as Sequence;
            if (s != null) s.KillChildren();
            DOTween.Remove(this);
        }

        public void Complete()
        {
            if (!isActive || isComplete || loops < 0) return;
            EnsureStarted();
            delayElapsed = delay;
            elapsed = FullDuration;
            GotoFull(elapsed);
            Finish();
        }

        public void Play()
        {
            if (isActive && !isComplete) isPlaying = true;
        }

        public void Pause()
        {
            if (isActive) isPlaying = false;
        }

        public void Restart()
        {
            if (!isActive) return;
            delayElapsed = 0f;
            elapsed = 0f;
            isComplete = false;
            isPlaying = true;
            if (isStarted) GotoFull(0f);
        }

        public bool IsActive() { return isActive; }

        public bool IsPlaying() { return isActive && isPlaying && !isComplete; }
    }

    /// <summary>A tween that drives one value from a start to an end.</summary>
    public abstract class Tweener : Tween
    {
        /// <summary>Makes the tween go from the end value to the current value, jumping there now.</summary>
        internal abstract void SetFrom();
    }

    /// <summary>Tweener for a value that is read and written through a getter and a setter.</summary>
    internal class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        internal T startValue;
        internal T endValue;
        internal bool isRelative;
        internal Func<T, T, T> add;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (isRelative && add != null) endValue = add(startValue, endValue);
        }

        internal override void ApplyAt(float position)
        {
            float t = duration > 0f ? Easing.Evaluate(ease, position / duration) : 1f;
            setter(lerp(startValue, endValue, t));
        }

        internal override void SetFrom()
        {
            EnsureStarted();
            T from = endValue;
            endValue = startValue;
            startValue = from;
            setter(startValue);
        }
    }

    /// <summary>Tweener whose value at each time is worked out by a function of the eased progress.</summary>
    internal class CustomTweener : Tweener
    {
        readonly Action startup;
        readonly Action<float> apply;

        internal CustomTweener(float duration, Action startup, Action<float> apply)
        {
            this.duration = duration;
            this.startup = startup;
            this.apply = apply;
        }

        internal override void Startup() { startup(); }

        internal override void ApplyAt(float position)
        {
            float t = duration > 0f ? Easing.Evaluate(ease, position / duration) : 1f;
            apply(t);
        }

        internal override void SetFrom() { }
    }
}
