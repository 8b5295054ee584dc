// Stand-in for DOTween (DG.Tweening): the DOTween class and its manager.
// This is a stand-in written for the plain .NET build. The running tweens are kept in one
// list and advanced each frame from UnityEngine.HostLoop.AfterLateUpdate.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            HostLoop.AfterLateUpdate += Update;
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        /// <summary>Kills every running tween whose target or id is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray()) {
                if (!t.isActive) continue;
                if (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)) {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        /// <summary>
        /// Advances every running tween. An error in one tween (a callback that throws) does not
        /// stop the others; the first one is passed on to the frame loop afterwards.
        /// </summary>
        static void Update()
        {
            Exception error = null;
            foreach (Tween t in tweens.ToArray()) {
                if (!t.isActive) continue;
                if (t.TargetGone()) {
                    t.isActive = false;
                    if (t is Sequence) ((Sequence)t).KillChildren();
                    tweens.Remove(t);
                    continue;
                }
                try {
                    t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                } catch (Exception e) {
                    if (error == null) error = e;
                }
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
