// Stand-in for the Unity engine (UnityEngine.Object): a plain .NET replacement, not Unity's code.
// Holds Unity's null semantics, Instantiate (deep clone of a hierarchy), Destroy and the object
// finders, plus the internal bookkeeping (Engine) that the frame loop in HostLoop drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Gives engine objects Unity's null and lifetime rules: a destroyed object equals null and is
    /// false as a bool, Destroy queues a removal that Engine.ProcessDestroys applies once its time
    /// is due, and Instantiate clones a GameObject hierarchy, points references inside it at the
    /// copies and wakes all the copies as one batch before returning.
    /// </summary>
    public class Object
    {
        static int nextId = 1;
        internal string m_Name = "";
        internal bool m_Destroyed;
        internal int m_Id = nextId++;
        internal void NewId() { m_Id = nextId++; }

        public string name
        {
            // A destroyed object still gives its stored name in this stub, unlike Unity, which
            // throws MissingReferenceException when a destroyed object's name is read.
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }
        public override int GetHashCode() { return m_Id; }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Instantiate(original, null, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, false, null, null);
        }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Engine.Instantiate(original, parent, worldPositionStays, null, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Instantiate(original, null, true, position, rotation);
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.pendingDestroys.Add(new Engine.PendingDestroy { obj = obj, at = Time.time + t });
        }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = Engine.GameObjectOf(target);
            if (IsNull(go)) return;
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        // ---- finders (active objects only, as Unity) ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindAll(type, true)) return o;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindAll(typeof(T), false)) list.Add((T)o);
            return list.ToArray();
        }
    }

    /// <summary>
    /// The stand-in's internal state: every GameObject, the lifecycle calls by name, deferred
    /// destroys, coroutines, invokes and the deep clone. HostLoop is the host's public door to it.
    /// </summary>
    internal static class Engine
    {
        internal struct PendingDestroy { public Object obj; public float at; }

        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour.InvokeEntry> invokes = new List<MonoBehaviour.InvokeEntry>();
        internal static readonly List<Exception> exceptions = new List<Exception>();

        // While > 0, components that would get Awake/OnEnable wait in pendingAwake (scene build,
        // Instantiate) so that all fields are set first, as when Unity loads a scene or a prefab.
        internal static int suspend;
        internal static readonly List<Component> pendingAwake = new List<Component>();

        // ---------- errors ----------
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            exceptions.Add(e);
            Console.Error.WriteLine("[engine] " + e);
        }
        internal static void Log(string message) { Console.Error.WriteLine("[engine] " + message); }

        // ---------- reflection helpers ----------
        static readonly Dictionary<(Type, string), MethodInfo> noArgCache = new Dictionary<(Type, string), MethodInfo>();
        const BindingFlags InstanceAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The parameterless method of that name on the most-derived type that declares one.</summary>
        internal static MethodInfo FindNoArg(Type type, string name)
        {
            MethodInfo m;
            if (noArgCache.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(InstanceAll))
                    if (mi.Name == name && mi.GetParameters().Length == 0 && !mi.IsGenericMethodDefinition) { m = mi; break; }
                if (m != null) break;
            }
            noArgCache[(type, name)] = m;
            return m;
        }

        /// <summary>All methods of that name up the type chain, most-derived first.</summary>
        internal static List<MethodInfo> FindAllNamed(Type type, string name)
        {
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(InstanceAll))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition) list.Add(mi);
            return list;
        }

        /// <summary>Calls a lifecycle or message method by name; returns whether one existed.</summary>
        internal static bool CallNoArg(Component target, string name)
        {
            MethodInfo m = FindNoArg(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(target, null);
                IEnumerator routine = r as IEnumerator;
                if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
            }
            catch (Exception e) { Report(e); }
            return true;
        }

        /// <summary>
        /// Calls method `name` on target with an optional value, as SendMessage does: a method that
        /// takes the value's type, or no parameter; returns whether one was called.
        /// </summary>
        internal static bool CallWithValue(Component target, string name, object value, bool hasValue)
        {
            foreach (MethodInfo mi in FindAllNamed(target.GetType(), name))
            {
                ParameterInfo[] ps = mi.GetParameters();
                object[] args = null;
                if (ps.Length == 0) args = null;
                else if (ps.Length == 1 && hasValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    args = new object[] { value };
                else if (ps.Length == 1 && !hasValue && ps[0].IsOptional)
                    args = new object[] { ps[0].DefaultValue };
                else continue;
                try
                {
                    object r = mi.Invoke(target, args);
                    IEnumerator routine = r as IEnumerator;
                    if (routine != null && target is MonoBehaviour) ((MonoBehaviour)target).StartCoroutine(routine);
                }
                catch (Exception e) { Report(e); }
                return true;
            }
            return false;
        }

        // ---------- lifecycle ----------
        internal static bool InPrefab(GameObject go)
        {
            Transform t = go.m_Transform;
            while (t.m_Parent != null) t = t.m_Parent;
            return t.m_GameObject.m_IsPrefab;
        }

        /// <summary>
        /// Brings a component's Awake/OnEnable/OnDisable up to date with its object's state.
        /// </summary>
        internal static void Refresh(Component c)
        {
            if (c.m_Destroyed) return;
            GameObject go = c.m_GameObject;
            bool live = !go.m_Destroyed && go.activeInHierarchy && !InPrefab(go);
            if (live && !c.m_Awoken)
            {
                if (suspend > 0) { if (!c.m_Queued) { c.m_Queued = true; pendingAwake.Add(c); } return; }
                c.m_Awoken = true;
                c.EngineAwake();
                if (c.m_Destroyed) return;
                live = !go.m_Destroyed && go.activeInHierarchy;
            }
            Behaviour b = c as Behaviour;
            bool wantEnabled = live && c.m_Awoken && (b == null || b.m_Enabled);
            if (wantEnabled && !c.m_EnableCalled)
            {
                c.m_EnableCalled = true;
                c.EngineEnable();
            }
            else if (!wantEnabled && c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                c.EngineDisable();
            }
        }

        /// <summary>Refreshes every component of go and its children (parents first).</summary>
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray()) Refresh(c);
            if (!go.activeInHierarchy)
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour) StopCoroutinesOf((MonoBehaviour)c);
            Transform t = go.m_Transform;
            for (int i = 0; i < t.m_Children.Count; i++) RefreshTree(t.m_Children[i].m_GameObject);
        }

        internal static void Suspend() { suspend++; }
        internal static void Resume()
        {
            suspend--;
            if (suspend > 0) return;
            // Taken as a batch, so an Instantiate inside one of these Awakes wakes only its own copies.
            List<Component> batch = new List<Component>(pendingAwake);
            pendingAwake.Clear();
            foreach (Component c in batch) { c.m_Queued = false; Refresh(c); }
        }

        internal static void StopCoroutinesOf(MonoBehaviour b)
        {
            foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, b)) c.done = true;
        }

        // ---------- finders ----------
        internal static GameObject GameObjectOf(Object o)
        {
            GameObject go = o as GameObject;
            if (!ReferenceEquals(go, null)) return go;
            Component c = o as Component;
            return ReferenceEquals(c, null) ? null : c.m_GameObject;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool first)
        {
            foreach (GameObject go in allObjects.ToArray())
            {
                if (go.m_Destroyed || InPrefab(go) || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) { yield return c; if (first) yield break; }
            }
        }

        // ---------- destroy ----------
        internal static void ProcessDestroys(bool all)
        {
            List<PendingDestroy> due = new List<PendingDestroy>();
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                if (all || pendingDestroys[i].at <= Time.time) { due.Add(pendingDestroys[i]); pendingDestroys.RemoveAt(i); i--; }
            }
            foreach (PendingDestroy p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null)) { DestroyGameObject(go); return; }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                if (c is Transform) { Log("Destroying the transform component is not allowed: " + c.name); return; }
                DestroyComponent(c);
                c.m_GameObject.m_Components.Remove(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_EnableCalled) { c.m_EnableCalled = false; c.EngineDisable(); }
            if (c.m_Awoken) c.EngineDestroy();
            c.m_Destroyed = true;
            if (c is MonoBehaviour) { StopCoroutinesOf((MonoBehaviour)c); }
        }

        static void DestroyGameObject(GameObject go)
        {
            Transform t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_EnableCalled) { c.m_EnableCalled = false; c.EngineDisable(); }
            // Every OnDestroy runs while all the components are still reachable, as in Unity.
            foreach (GameObject g in tree)
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed && c.m_Awoken) c.EngineDestroy();
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                    if (!c.m_Destroyed)
                    {
                        c.m_Destroyed = true;
                        if (c is MonoBehaviour) { StopCoroutinesOf((MonoBehaviour)c); }
                    }
                g.m_Destroyed = true;
                allObjects.Remove(g);
            }
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform c in go.m_Transform.m_Children.ToArray()) Collect(c.m_GameObject, into);
        }

        // ---------- instantiate ----------
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = GameObjectOf(original);
            if (ReferenceEquals(srcGo, null))
            {
                // Assets such as materials: a copy of their fields.
                Dictionary<object, object> m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                CopyFields(original, copy, original.GetType(), m);
                copy.NewId();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }

            Suspend();
            GameObject clone;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            try
            {
                List<(Component, Component)> pairs = new List<(Component, Component)>();
                clone = CloneStructure(srcGo, map, pairs);
                foreach ((Component from, Component to) in pairs) CopyComponent(from, to, map);
                clone.m_Name = srcGo.m_Name + "(Clone)";

                Transform st = srcGo.m_Transform, ct = clone.m_Transform;
                if (position.HasValue)
                {
                    ct.SetParent(parent, false);
                    ct.position = position.Value;
                    ct.rotation = rotation.Value;
                }
                else if (parent != null && !worldStays)
                {
                    ct.SetParent(parent, false);
                }
                else
                {
                    ct.m_LocalPosition = st.position;
                    ct.m_LocalRotation = st.rotation;
                    if (parent != null) ct.SetParent(parent, true);
                }
                foreach ((Component from, Component to) in pairs) Refresh(to);
            }
            finally { Resume(); }

            if (original is GameObject) return clone;
            return (Object)map[original];
        }

        static GameObject CloneStructure(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            bool rect = src.m_Transform is RectTransform;
            GameObject go = new GameObject(src.m_Name, rect);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Layer = src.m_Layer;
            go.m_Tag = src.m_Tag;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            pairs.Add((src.m_Transform, go.m_Transform));
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
                n.InitEngineFields(go);
                go.m_Components.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cg = CloneStructure(child.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return go;
        }

        static void CopyComponent(Component from, Component to, Dictionary<object, object> map)
        {
            Transform tf = from as Transform;
            if (tf != null)
            {
                Transform tt = (Transform)to;
                tt.m_LocalPosition = tf.m_LocalPosition;
                tt.m_LocalRotation = tf.m_LocalRotation;
                tt.m_LocalScale = tf.m_LocalScale;
            }
            Behaviour bf = from as Behaviour;
            if (bf != null) ((Behaviour)to).m_Enabled = bf.m_Enabled;
            CopyFields(from, to, from.GetType(), map);
            to.AfterClone(from);
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>Instance fields of type and its bases, leaving out the engine's own bookkeeping.</summary>
        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fs;
            if (fieldCache.TryGetValue(type, out fs)) return fs;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(Transform) || t == typeof(GameObject)) continue;
                list.AddRange(t.GetFields(InstanceAll));
            }
            fs = list.ToArray();
            fieldCache[type] = fs;
            return fs;
        }

        /// <summary>
        /// Every instance field of the script's own types is copied, public or private, serialized
        /// or not, into a copy whose constructor and field initializers never ran; Unity's
        /// Instantiate copies only serialized fields and leaves the rest at the values the newly
        /// constructed script gives them.
        /// </summary>
        static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(type)) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool IsPlainValue(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        }

        static readonly Dictionary<Type, bool> flatStruct = new Dictionary<Type, bool>();
        static bool IsFlatStruct(Type t)
        {
            bool r;
            if (flatStruct.TryGetValue(t, out r)) return r;
            flatStruct[t] = true;
            r = true;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!IsPlainValue(f.FieldType) && !(f.FieldType.IsValueType && IsFlatStruct(f.FieldType))) { r = false; break; }
            flatStruct[t] = r;
            return r;
        }

        /// <summary>A delegate whose target lies inside the cloned hierarchy points at the clone's copy.</summary>
        static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                object target;
                Delegate p = part;
                if (part.Target != null && map.TryGetValue(part.Target, out target))
                    p = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                result = Delegate.Combine(result, p);
            }
            return result;
        }

        /// <summary>
        /// Copies a field value for a clone: references into the cloned hierarchy are remapped,
        /// other engine objects are kept, arrays, lists and serializable classes are copied.
        /// </summary>
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (IsPlainValue(t)) return v;
            if (t.IsValueType)
            {
                if (IsFlatStruct(t)) return v;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(box, CopyValue(f.GetValue(v), map));
                return box;
            }
            object done;
            if (map.TryGetValue(v, out done)) return done;
            if (v is Object) return v;
            Delegate del = v as Delegate;
            if (del != null) return CopyDelegate(del, map);
            if (v is Type || v is MemberInfo) return v;
            Array arr = v as Array;
            if (arr != null && arr.Rank > 1) return arr.Clone();
            if (arr != null)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                map[v] = na;
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType)
            {
                Type g = t.GetGenericTypeDefinition();
                if (g == typeof(List<>))
                {
                    IList src = (IList)v;
                    IList nl = (IList)Activator.CreateInstance(t, src.Count);
                    map[v] = nl;
                    foreach (object o in src) nl.Add(CopyValue(o, map));
                    return nl;
                }
                if (g == typeof(HashSet<>) || g == typeof(Queue<>) || g == typeof(Stack<>) || g == typeof(LinkedList<>))
                {
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(t.GetGenericArguments()[0]));
                    foreach (object o in (IEnumerable)v) items.Add(CopyValue(o, map));
                    if (g == typeof(Stack<>)) ArrayList.Adapter(items).Reverse();
                    object nc = Activator.CreateInstance(t, items);
                    map[v] = nc;
                    return nc;
                }
                if (g == typeof(Dictionary<,>))
                {
                    IDictionary src = (IDictionary)v;
                    IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                    map[v] = nd;
                    foreach (DictionaryEntry e in src) nd[CopyValue(e.Key, map)] = CopyValue(e.Value, map);
                    return nd;
                }
            }
            bool serializable = t.IsDefined(typeof(SerializableAttribute), false);
            if (serializable && t.Namespace != null && t.Namespace.StartsWith("System")) return v;
            if (serializable)
            {
                object n = RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                    foreach (FieldInfo f in b.GetFields(InstanceAll)) f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }
    }
}
