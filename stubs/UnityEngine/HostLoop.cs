// Part of the Unity engine stand-in, but not a Unity name: HostLoop is the host's door into the
// stand-in (the start program and the tests use it; nothing in the game calls it). Through it the
// host registers what the Unity editor would hold (scenes, layers, resources, the collision
// matrix), sets key states and runs frames.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class HostLoop
    {
        /// <summary>Raised once a frame after LateUpdate; the DOTween and iTween tweens, the audio clocks, the
        /// Photon stand-in's answers and Rewired's input mappers tick on it.</summary>
        public static event Action AfterLateUpdate;

        // ---------------------------------------------------------------- registration

        /// <summary>A scene: SceneManager.LoadScene(name) runs builder (build index = registration order).</summary>
        public static void RegisterScene(string name, Action builder)
        {
            if (!SceneManager.builders.ContainsKey(name)) SceneManager.order.Add(name);
            SceneManager.builders[name] = builder;
        }

        /// <summary>A layer name for LayerMask.NameToLayer/LayerToName/GetMask.</summary>
        public static void RegisterLayer(int index, string name) { LayerMask.names[index] = name; }

        /// <summary>What Resources.Load(path) returns (usually a prefab made with MakePrefab).</summary>
        public static void RegisterResource(string path, Object obj) { Resources.registered[path] = obj; }

        /// <summary>The collision matrix: colliders on these two layers never touch.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) Contacts.ignoredLayers.Add((layer1, layer2));
            else { Contacts.ignoredLayers.Remove((layer1, layer2)); Contacts.ignoredLayers.Remove((layer2, layer1)); }
        }

        /// <summary>
        /// Marks a GameObject as a prefab (an asset): it and its children get no Awake, Update or
        /// contacts, are not found by FindObjectOfType, and survive scene loads; Instantiate makes
        /// live copies. Build its components inside a scene builder (or after this call)
        /// so that Awake does not run on it first.
        /// </summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            go.m_IsPrefab = true;
            Engine.RefreshTree(go);
            return go;
        }

        /// <summary>Where PlayerPrefs are kept (default: PlayerPrefs.txt beside the program).</summary>
        public static string PlayerPrefsPath
        {
            get { return PlayerPrefs.path; }
            set { PlayerPrefs.path = value; }
        }

        // ---------------------------------------------------------------- input

        /// <summary>Holds or releases a key (or KeyCode.Mouse0.. for mouse buttons) from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Input.hostHeld.Add(key); else Input.hostHeld.Remove(key);
        }


        // ---------------------------------------------------------------- frames and scenes

        /// <summary>Loads a scene at once (the game's own SceneManager.LoadScene waits for the frame's end).</summary>
        public static void LoadScene(string name) { SceneManager.LoadNow(name); }

        /// <summary>
        /// One frame of the given length: Start and Update, coroutines and invokes, animations,
        /// trigger checks, LateUpdate, tweens, end-of-frame coroutines, deferred destroys, then a
        /// scene load asked for during the frame.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Time.Advance(seconds);
            Input.BeginFrame();

            // Only behaviours enabled when the frame begins are updated in it (Update and
            // LateUpdate); one switched on by another's Update gets its first Update next frame, so
            // it can't read the same press.
            List<MonoBehaviour> scripts = LiveScripts().FindAll(b => b.m_EnableCalled);
            foreach (MonoBehaviour b in scripts)
                if (b.m_EnableCalled && !b.m_Started && !b.m_Destroyed)
                {
                    b.m_Started = true;
                    Engine.CallNoArg(b, "Start");
                }
            foreach (MonoBehaviour b in scripts)
                if (b.m_EnableCalled && b.m_Started && !b.m_Destroyed) Engine.CallNoArg(b, "Update");

            Coroutine.RunPhase(Coroutine.Phase.Update);
            RunInvokes();

            foreach (Component c in LiveComponents())
            {
                if (c.m_Destroyed || !c.m_EnableCalled) continue;
                if (c is Animator) ((Animator)c).Tick();
                else if (c is Animation) ((Animation)c).Tick();
            }

            Contacts.Step();

            foreach (MonoBehaviour b in scripts)
                if (b.m_EnableCalled && b.m_Started && !b.m_Destroyed) Engine.CallNoArg(b, "LateUpdate");

            if (AfterLateUpdate != null)
            {
                try { AfterLateUpdate(); }
                catch (Exception e) { Engine.Report(e); }
            }

            Coroutine.RunPhase(Coroutine.Phase.EndOfFrame);
            Engine.ProcessDestroys(false);
            if (SceneManager.pending != null) SceneManager.LoadNow(SceneManager.pending);
        }

        static void RunInvokes()
        {
            foreach (MonoBehaviour.InvokeEntry e in Engine.invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.m_Destroyed) { e.cancelled = true; continue; }
                if (Time.frameCount <= e.frame || Time.time < e.at) continue;
                if (e.rate > 0f) e.at += e.rate; else e.cancelled = true;
                if (!Engine.CallNoArg(e.owner, e.method))
                    Engine.Log("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
            }
            Engine.invokes.RemoveAll(x => x.cancelled);
        }

        static List<Component> LiveComponents()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in Engine.allObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsPrefab || !go.activeInHierarchy || Engine.InPrefab(go)) continue;
                list.AddRange(go.m_Components);
            }
            return list;
        }

        static List<MonoBehaviour> LiveScripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in LiveComponents()) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        // ---------------------------------------------------------------- inspection

        /// <summary>Every live GameObject of the scene (prefabs left out), in creation order.</summary>
        public static IEnumerable<GameObject> GameObjects
        {
            get
            {
                foreach (GameObject go in Engine.allObjects.ToArray())
                    if (!go.m_Destroyed && !Engine.InPrefab(go)) yield return go;
            }
        }

        /// <summary>Exceptions thrown by game code that the loop caught and logged (Unity logs them and goes on).</summary>
        public static IReadOnlyList<Exception> Exceptions { get { return Engine.exceptions; } }

        /// <summary>
        /// For tests: destroys every object now (DontDestroyOnLoad ones and prefabs too), drops
        /// coroutines, invokes, contacts, registered resources, keys and caught exceptions, and
        /// resets Time (timeScale 1). Scenes, layers and the collision matrix stay registered.
        /// </summary>
        public static void Reset()
        {
            SceneManager.pending = null;
            foreach (GameObject go in Engine.allObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) Engine.DestroyNow(go);
            Engine.allObjects.Clear();
            Engine.pendingDestroys.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.exceptions.Clear();
            Engine.suspend = 0;
            Engine.pendingAwake.Clear();
            Contacts.Clear();
            Resources.registered.Clear();
            SceneManager.active = new Scene { m_Name = "", m_BuildIndex = -1 };
            Input.hostHeld.Clear();
            Input.held.Clear();
            Input.heldLastFrame.Clear();
            Input.resetThisFrame = false;
            Time.Reset();
        }
    }
}
