// Stand-in for the Unity engine (coroutines and yield instructions): a plain .NET replacement,
// not Unity's code. Coroutines run in HostLoop.RunFrame after Update; WaitForEndOfFrame resumes
// at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A yield that waits while keepWaiting is true, checked once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>Waits in unscaled time, so it elapses with Time.timeScale at zero.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }
        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Start, Update, EndOfFrame }
        enum Wait { NextFrame, Seconds, EndOfFrame, Routine }

        internal readonly MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        int waitFrame;
        float waitUntil;
        Coroutine waitFor;
        bool yieldedAtEnd;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Whether the coroutine should resume in this phase of the current frame.</summary>
        internal bool Ready(Phase phase)
        {
            if (done) return false;
            switch (wait)
            {
                case Wait.NextFrame: return phase == Phase.Update && Time.frameCount > waitFrame;
                case Wait.Seconds: return phase == Phase.Update && Time.frameCount > waitFrame && Time.time >= waitUntil;
                case Wait.EndOfFrame: return phase == Phase.EndOfFrame && (Time.frameCount > waitFrame || !yieldedAtEnd);
                case Wait.Routine: return phase == Phase.Update && (waitFor == null || waitFor.done);
            }
            return false;
        }

        /// <summary>Runs the coroutine up to its next yield, entering nested enumerators.</summary>
        internal void Step(Phase phase)
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object y = top.Current;
                waitFrame = Time.frameCount;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    // A custom yield instruction is an enumerator whose MoveNext is keepWaiting.
                    continue;
                }
                if (y is WaitForSeconds) { wait = Wait.Seconds; waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds; return; }
                if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; yieldedAtEnd = phase == Phase.EndOfFrame; return; }
                if (y is Coroutine) { wait = Wait.Routine; waitFor = (Coroutine)y; return; }
                wait = Wait.NextFrame;
                return;
            }
        }

        /// <summary>Resumes every coroutine due in this phase; drops those of dead or inactive owners.</summary>
        internal static void RunPhase(Phase phase)
        {
            List<Coroutine> list = Engine.coroutines;
            Coroutine[] snapshot = list.ToArray();
            foreach (Coroutine c in snapshot)
            {
                if (c.done) continue;
                if (c.owner.m_Destroyed || !c.owner.m_GameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready(phase)) c.Step(phase);
            }
            list.RemoveAll(c => c.done);
        }
    }
}
