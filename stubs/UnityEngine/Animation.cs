// Stand-in for the Unity engine (Animator, legacy Animation, clips and events): a plain .NET
// replacement, not Unity's code. Nothing is sampled or drawn; states and clips only keep time,
// follow their transitions, send their events and tell their state scripts. The lengths, loops,
// events, transitions and state scripts are data the host supplies (what the Unity editor keeps
// in controllers and clips).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
        public float floatParameter;
        public string stringParameter;
        public Object objectReferenceParameter;
    }

    public sealed class AnimationClip : Object
    {
        public float length;
        public WrapMode wrapMode = WrapMode.Once;
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>Host helper: a named clip of that length.</summary>
        public AnimationClip(string name, float length, bool loop = false)
        {
            m_Name = name;
            this.length = length;
            wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
        }

        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }

        /// <summary>
        /// Sends the events whose times fall in (from, to] (or [from, to] when fromInclusive) to
        /// the object's scripts; times past the length wrap for looping clips.
        /// </summary>
        internal void FireEvents(GameObject target, float from, float to, bool fromInclusive, bool loop)
        {
            if (m_Events.Count == 0 || to < from) return;
            AnimationEvent[] evs = m_Events.ToArray();
            if (!loop || length <= 0f)
            {
                foreach (AnimationEvent e in evs)
                    if ((e.time > from || (fromInclusive && e.time == from)) && e.time <= to && !Send(target, e)) return;
                return;
            }
            int k0 = Mathf.FloorToInt(from / length), k1 = Mathf.FloorToInt(to / length);
            if (k1 - k0 > 100) k0 = k1 - 100;
            for (int k = k0; k <= k1; k++)
                foreach (AnimationEvent e in evs)
                {
                    float t = e.time + k * length;
                    if ((t > from || (fromInclusive && t == from)) && t <= to && !Send(target, e)) return;
                }
        }

        /// <summary>Calls the event's function on the object's scripts with the parameter its signature takes.</summary>
        static bool Send(GameObject target, AnimationEvent e)
        {
            if (target.m_Destroyed || !target.activeInHierarchy) return false;
            foreach (Component c in target.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                foreach (System.Reflection.MethodInfo mi in Engine.FindAllNamed(c.GetType(), e.functionName))
                {
                    System.Reflection.ParameterInfo[] ps = mi.GetParameters();
                    object[] args;
                    if (ps.Length == 0) args = null;
                    else if (ps.Length == 1)
                    {
                        System.Type pt = ps[0].ParameterType;
                        if (pt == typeof(int)) args = new object[] { e.intParameter };
                        else if (pt == typeof(float)) args = new object[] { e.floatParameter };
                        else if (pt == typeof(string)) args = new object[] { e.stringParameter };
                        else if (pt == typeof(AnimationEvent)) args = new object[] { e };
                        else if (typeof(Object).IsAssignableFrom(pt)) args = new object[] { e.objectReferenceParameter };
                        else continue;
                    }
                    else continue;
                    try { mi.Invoke(c, args); }
                    catch (System.Exception ex) { Engine.Report(ex); }
                    break;
                }
            }
            return !target.m_Destroyed;
        }
    }

    // ------------------------------------------------------------------ Animator

    /// <summary>A script on an animator state, told each frame the state plays (stateless: one instance serves every animator).</summary>
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        public AnimatorStateInfo(float normalizedTime) { this.normalizedTime = normalizedTime; }
        /// <summary>Time in the state over its clip's length: past 1 once a clip that does not loop has ended.</summary>
        public readonly float normalizedTime;
    }

    /// <summary>Host data: one state of a controller, the clip it plays and the state it moves to when the clip ends.</summary>
    public sealed class AnimatorStateData
    {
        public string name;
        public AnimationClip clip;
        /// <summary>State entered when a non-looping clip ends (null: stay on the last frame).</summary>
        public string next;
        public readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    /// <summary>Host data: a transition taken when all its conditions hold.</summary>
    public sealed class AnimatorTransitionData
    {
        public struct Condition { public string parameter; public bool not; }

        /// <summary>Source state; null means any state.</summary>
        public string from;
        public string to;
        public readonly List<Condition> conditions = new List<Condition>();

        /// <summary>Needs the trigger (or a true bool) of that name; a trigger is used up by the transition.</summary>
        public AnimatorTransitionData When(string parameter) { return When(parameter, false); }
        public AnimatorTransitionData WhenNot(string parameter) { return When(parameter, true); }
        AnimatorTransitionData When(string parameter, bool not)
        {
            conditions.Add(new Condition { parameter = parameter, not = not });
            return this;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public string defaultState;
        public readonly List<AnimatorStateData> states = new List<AnimatorStateData>();
        public readonly List<AnimatorTransitionData> transitions = new List<AnimatorTransitionData>();

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { m_Name = name; }

        /// <summary>Host helper: adds a state; the first one added is the default state.</summary>
        public AnimatorStateData AddState(string name, AnimationClip clip, string next = null)
        {
            AnimatorStateData s = new AnimatorStateData { name = name, clip = clip, next = next };
            states.Add(s);
            if (defaultState == null) defaultState = name;
            return s;
        }

        /// <summary>Host helper: adds a transition from a state (null: any state) to another.</summary>
        public AnimatorTransitionData AddTransition(string from, string to)
        {
            AnimatorTransitionData t = new AnimatorTransitionData { from = from, to = to };
            transitions.Add(t);
            return t;
        }

        internal AnimatorStateData GetState(string name)
        {
            foreach (AnimatorStateData s in states) if (s.name == name) return s;
            return null;
        }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        HashSet<string> m_Triggers = new HashSet<string>();
        string m_State;
        float m_Time;
        bool m_JustEntered;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; m_State = null; m_Values.Clear(); m_Triggers.Clear(); }
        }

        internal override void EngineEnable() { m_State = null; }
        internal override void AfterClone(Component original) { m_State = null; m_Triggers = new HashSet<string>(); }

        public void SetTrigger(string name) { m_Triggers.Add(name); }
        public void ResetTrigger(string name) { m_Triggers.Remove(name); }
        public void SetBool(string name, bool value) { m_Values[name] = value ? 1f : 0f; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (m_Controller == null) return;
            AnimatorStateData s = m_Controller.GetState(stateName);
            if (s == null) { Engine.Log("Animator.Play: state '" + stateName + "' not found on " + name); return; }
            Enter(s.name);
            float len = s.clip != null ? s.clip.length : 0f;
            if (normalizedTime > 0f) { m_Time = normalizedTime * len; m_JustEntered = false; }
        }

        void EnsureState()
        {
            if (m_State == null && m_Controller != null && m_Controller.defaultState != null) Enter(m_Controller.defaultState);
        }

        void Enter(string state)
        {
            m_State = state;
            m_Time = 0f;
            m_JustEntered = true;
        }

        bool Holds(AnimatorTransitionData.Condition c)
        {
            float v;
            bool set = m_Triggers.Contains(c.parameter) || (m_Values.TryGetValue(c.parameter, out v) && v != 0f);
            return set != c.not;
        }

        /// <summary>Takes the first transition whose conditions hold: any-state ones first, as Unity.</summary>
        bool TryTransition()
        {
            foreach (bool anyState in new[] { true, false })
                foreach (AnimatorTransitionData t in m_Controller.transitions)
                {
                    if (anyState != (t.from == null)) continue;
                    if (!anyState && t.from != m_State) continue;
                    bool usesTrigger = false, ok = true;
                    foreach (AnimatorTransitionData.Condition c in t.conditions)
                    {
                        if (!Holds(c)) { ok = false; break; }
                        if (m_Triggers.Contains(c.parameter)) usesTrigger = true;
                    }
                    if (!ok) continue;
                    // An any-state transition without a trigger does not restart the state it leads to.
                    if (anyState && t.to == m_State && !usesTrigger) continue;
                    foreach (AnimatorTransitionData.Condition c in t.conditions) m_Triggers.Remove(c.parameter);
                    Enter(t.to);
                    return true;
                }
            return false;
        }

        /// <summary>One frame: transitions, then time and events.</summary>
        internal void Tick()
        {
            if (m_Controller == null) return;
            EnsureState();
            if (m_State == null) return;
            AnimatorStateData s = m_Controller.GetState(m_State);
            if (s == null) return;
            float len = s.clip != null ? s.clip.length : 0f;
            bool loop = s.clip != null && s.clip.isLooping;
            if (TryTransition())
            {
                s = m_Controller.GetState(m_State);
                if (s == null) return;
                len = s.clip != null ? s.clip.length : 0f;
                loop = s.clip != null && s.clip.isLooping;
            }
            float from = m_Time, to = m_Time + Time.deltaTime;
            bool entered = m_JustEntered;
            m_JustEntered = false;
            m_Time = to;
            string state = m_State;
            if (s.clip != null) s.clip.FireEvents(m_GameObject, from, loop ? to : Mathf.Min(to, len), entered, loop);
            if (m_State != state || m_Destroyed || !m_Enabled) return;
            foreach (StateMachineBehaviour b in s.behaviours)
            {
                try { b.OnStateUpdate(this, new AnimatorStateInfo(len > 0f ? m_Time / len : 1f), 0); }
                catch (System.Exception ex) { Engine.Report(ex); }
            }
            if (!loop && m_Time >= len && s.next != null) Enter(s.next);
            else if (!loop && m_Time >= len) TryTransition();
        }
    }

    // ------------------------------------------------------------------ legacy Animation

    public sealed class AnimationState
    {
        internal readonly AnimationClip m_Clip;
        internal bool m_Playing;
        internal bool m_JustStarted;
        public string name;
        public float time;
        public float speed = 1f;
        public WrapMode wrapMode;

        internal AnimationState(AnimationClip clip, string name)
        {
            m_Clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        public AnimationClip clip { get { return m_Clip; } }
        public float length { get { return m_Clip.length; } }
    }

    public sealed class Animation : Behaviour
    {
        List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        /// <summary>The default clip, played by Play() and on enable when playAutomatically.</summary>
        public AnimationClip clip
        {
            set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = GetState(newName);
            if (old != null) m_States.Remove(old);
            m_States.Add(new AnimationState(clip, newName));
        }

        AnimationState GetState(string name)
        {
            foreach (AnimationState s in m_States) if (s.name == name) return s;
            return null;
        }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }

        /// <summary>Plays a clip, stopping the others; a clip already playing keeps its time, as in Unity.</summary>
        public bool Play(string animation)
        {
            AnimationState st = GetState(animation);
            if (st == null) { Engine.Log("The animation state " + animation + " could not be played because it couldn't be found! (" + name + ")"); return false; }
            if (m_Destroyed || !m_GameObject.activeInHierarchy) return false;
            foreach (AnimationState s in m_States) if (s != st) { s.m_Playing = false; s.time = 0f; }
            if (!st.m_Playing) { st.m_Playing = true; st.time = 0f; st.m_JustStarted = true; }
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0f; }
        }

        internal override void EngineEnable()
        {
            if (playAutomatically && m_Clip != null) Play(m_Clip.name);
        }

        internal override void EngineDisable() { Stop(); }

        internal override void AfterClone(Component original)
        {
            // The clone gets its own states for the same clips.
            Animation o = (Animation)original;
            m_States = new List<AnimationState>();
            foreach (AnimationState s in o.m_States)
                m_States.Add(new AnimationState(s.clip, s.name) { speed = s.speed, wrapMode = s.wrapMode });
        }

        /// <summary>One frame: advances playing clips, sends their events, stops ended ones.</summary>
        internal void Tick()
        {
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Playing) continue;
                WrapMode wm = s.wrapMode != WrapMode.Default ? s.wrapMode : (wrapMode != WrapMode.Default ? wrapMode : WrapMode.Once);
                bool loop = wm == WrapMode.Loop || wm == WrapMode.PingPong;
                float len = s.length;
                float from = s.time, to = s.time + Time.deltaTime * s.speed;
                bool started = s.m_JustStarted;
                s.m_JustStarted = false;
                s.time = to;
                s.clip.FireEvents(m_GameObject, from, loop ? to : Mathf.Min(to, len), started, loop);
                if (m_Destroyed || !s.m_Playing) continue;
                if (!loop && to >= len)
                {
                    if (wm == WrapMode.ClampForever) s.time = len;
                    else { s.m_Playing = false; s.time = 0f; }
                }
            }
        }
    }
}
