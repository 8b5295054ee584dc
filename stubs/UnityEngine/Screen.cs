// Stand-in for the Unity engine (UnityEngine): Screen and Resolution.
// This is a stand-in written for the plain .NET build: a display that offers a fixed list of
// resolutions and remembers the size and fullscreen state the game sets.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        static readonly int[,] modes =
        {
            { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 },
            { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 }, { 2560, 1440 },
        };

        static int currentWidth = 1920;
        static int currentHeight = 1080;
        static bool currentFullScreen = true;

        public static int width { get { return currentWidth; } }
        public static int height { get { return currentHeight; } }

        public static bool fullScreen
        {
            get { return currentFullScreen; }
            set { currentFullScreen = value; }
        }

        /// <summary>Every mode the display offers, smallest first (a new array on each read, like Unity).</summary>
        public static Resolution[] resolutions
        {
            get
            {
                Resolution[] list = new Resolution[modes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                {
                    list[i].width = modes[i, 0];
                    list[i].height = modes[i, 1];
                }
                return list;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0)
            {
                currentWidth = width;
                currentHeight = height;
            }
            currentFullScreen = fullscreen;
        }
    }
}
