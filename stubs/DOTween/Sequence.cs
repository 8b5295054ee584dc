// Stand-in for DOTween (DG.Tweening): Sequence.
// This is a stand-in written for the plain .NET build. A sequence owns the tweens put into
// it and moves them along its own time line; its ease applies to that whole time line.
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Moves the tweens put in by Append along one eased time line: each child starts at the
    /// sequence's length so far plus its own delay and is started, moved and completed as the
    /// position passes it, then rewound latest first when the position goes back.
    /// </summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        float lastPosition;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            Nest(t, duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        void Nest(Tween t, float at)
        {
            DOTween.Remove(t);
            t.isSequenced = true;
            t.isPlaying = true;
            if (t.loops < 0) t.loops = 1;
            t.sequencedStart = at + t.delay;
            children.Add(t);
            float end = t.sequencedStart + t.FullDuration;
            if (end > duration) duration = end;
        }

        internal override void Startup() { }

        internal override void ApplyAt(float position)
        {
            float p = duration > 0f ? Easing.Evaluate(ease, position / duration) * duration : position;
            if (p >= lastPosition) {
                for (int i = 0; i < children.Count; i++) {
                    Tween c = children[i];
                    if (c.isComplete || p < c.sequencedStart) continue;
                    c.EnsureStarted();
                    float local = p - c.sequencedStart;
                    bool done = local >= c.FullDuration;
                    if (done) local = c.FullDuration;
                    c.GotoFull(local);
                    if (done) {
                        c.isComplete = true;
                        if (c.onComplete != null) c.onComplete();
                    }
                }
            } else {
                // Going back (a restart or a yoyo loop): later tweens are rewound first.
                for (int i = children.Count - 1; i >= 0; i--) {
                    Tween c = children[i];
                    if (!c.isStarted) continue;
                    float local = p - c.sequencedStart;
                    if (local >= c.FullDuration) continue;
                    if (local < 0f) local = 0f;
                    c.GotoFull(local);
                    c.isComplete = false;
                }
            }
            lastPosition = p;
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone()) return true;
            for (int i = 0; i < children.Count; i++) {
                if (children[i].TargetGone()) return true;
            }
            return false;
        }

        internal void KillChildren()
        {
            for (int i = 0; i < children.Count; i++) {
                children[i].isActive = false;
                children[i].isPlaying = false;
            }
        }
    }
}
