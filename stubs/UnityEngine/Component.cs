// Stand-in for the Unity engine (Component, Behaviour, MonoBehaviour): a plain .NET replacement,
// not Unity's code. MonoBehaviour lifecycle methods are found by name on the most-derived type,
// private ones included, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Queued;

        internal void InitEngineFields(GameObject go)
        {
            m_GameObject = go;
            m_Awoken = false;
            m_EnableCalled = false;
            m_Queued = false;
            m_Destroyed = false;
            NewId();
        }

        // Called by the engine when the component's object first becomes active, and on enable,
        // disable and destroy. MonoBehaviour calls the script's methods of those names.
        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        /// <summary>After Instantiate copied the fields of original into this clone.</summary>
        internal virtual void AfterClone(Component original) { }

        internal override string GetName() { return m_GameObject != null ? m_GameObject.m_Name : m_Name; }
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.m_Name = value ?? ""; else m_Name = value ?? ""; }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_GameObject != null) Engine.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return m_EnableCalled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;

        internal override void EngineAwake() { Engine.CallNoArg(this, "Awake"); }
        internal override void EngineEnable() { Engine.CallNoArg(this, "OnEnable"); }
        internal override void EngineDisable() { Engine.CallNoArg(this, "OnDisable"); }
        internal override void EngineDestroy() { Engine.CallNoArg(this, "OnDestroy"); }

        // ---- Invoke ----
        internal class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float rate = -1f;
            public int frame;
            public bool cancelled;
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new InvokeEntry { owner = this, method = methodName, at = Time.time + time, frame = Time.frameCount });
        }

        public void CancelInvoke(string methodName)
        {
            foreach (InvokeEntry e in Engine.invokes) if (ReferenceEquals(e.owner, this) && e.method == methodName) e.cancelled = true;
            Engine.invokes.RemoveAll(e => e.cancelled);
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !m_GameObject.activeInHierarchy)
            {
                Engine.Log("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step(Coroutine.Phase.Start);
            return c;
        }


    }
}
