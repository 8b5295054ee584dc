// Stand-in for the Unity engine (UnityEngine.Resources): a plain .NET replacement, not Unity's
// code. Loads the objects the host registered under a path (HostLoop.RegisterResource).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object o;
            return registered.TryGetValue(path, out o) && o ? o : null;
        }
    }
}
