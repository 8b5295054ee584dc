// Stand-in for the Unity engine (UnityEngine.SceneManagement): a plain .NET replacement, not
// Unity's code. A scene is the builder the host registered under its name (HostLoop.RegisterScene).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_Name;
        internal int m_BuildIndex;
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> order = new List<string>();
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Scene active = new Scene { m_Name = "", m_BuildIndex = -1 };
        // The scene asked for this frame; it loads at the end of the frame, as in Unity.
        internal static string pending;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Engine.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            pending = sceneName;
        }

        /// <summary>
        /// Destroys every object not kept with DontDestroyOnLoad, runs the scene's builder with
        /// Awake/OnEnable held until it returns, then raises sceneLoaded.
        /// </summary>
        internal static void LoadNow(string sceneName)
        {
            pending = null;
            foreach (GameObject go in Engine.allObjects.ToArray())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_DontDestroy && !go.m_IsPrefab)
                    Engine.DestroyNow(go);
            active = new Scene { m_Name = sceneName, m_BuildIndex = order.IndexOf(sceneName) };
            Engine.Suspend();
            try { builders[sceneName](); }
            catch (Exception e) { Engine.Report(e); }
            finally { Engine.Resume(); }
            if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
        }
    }
}
