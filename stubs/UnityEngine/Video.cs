// Stand-in for the Unity engine (UnityEngine.Video): VideoPlayer.
// This is a stand-in written for the plain .NET build: the game only unsubscribes from the end of a
// trailer, and nothing here plays a video, so loopPointReached is never raised.
namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        /// <summary>Raised when the video reaches its end.</summary>
        public event EventHandler loopPointReached;
    }
}
