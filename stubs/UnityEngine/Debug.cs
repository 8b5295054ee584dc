// Stand-in for the Unity engine (UnityEngine): Debug writes the game's log lines to standard output.
// This is a stand-in written for the plain .NET build.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }
}
