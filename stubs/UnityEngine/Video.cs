// Stand-in for the Unity engine (UnityEngine.Video): VideoClip and VideoPlayer.
// This is a stand-in written for the plain .NET build: no picture is shown, but a playing video
// runs its clock in real time and raises loopPointReached when its clip's length has passed.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>Length in seconds, given by whoever makes the clip.</summary>
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        static bool s_Ticking;

        public VideoClip clip;
        public bool isLooping;
        public double time;
        bool m_Playing;

        public event EventHandler loopPointReached;

        public bool isPlaying { get { return m_Playing; } }

        public void Play()
        {
            m_Playing = true;
            if (!s_Ticking)
            {
                s_Ticking = true;
                HostLoop.Tweens += Tick;
            }
        }

        public void Pause() { m_Playing = false; }

        public void Stop()
        {
            m_Playing = false;
            time = 0;
        }

        static void Tick()
        {
            foreach (VideoPlayer v in FindObjectsOfType<VideoPlayer>())
            {
                if (v.m_Playing && v.isActiveAndEnabled) v.Advance(Time.unscaledDeltaTime);
            }
        }

        void Advance(float dt)
        {
            time += dt;
            if (clip == null || time < clip.length) return;
            if (isLooping) time -= clip.length;
            else { time = 0; m_Playing = false; }
            if (loopPointReached != null) loopPointReached(this);
        }

        internal override void EngineDisable() { m_Playing = false; }
    }
}
