// Stand-in for the Unity engine (UnityEngine): Application.
// This is a stand-in written for the plain .NET build. Nothing is opened or closed here;
// the host reads what the game asked for.
namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Set once the game calls Quit; the host ends its frame loop when it sees it.</summary>
        public static bool quitRequested;

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            System.Console.WriteLine("Open URL: " + url);
        }
    }
}
