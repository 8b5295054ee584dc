// Stand-in for the Unity engine (UnityEngine): AudioClip, AudioSource and AudioListener.
// This is a stand-in written for the plain .NET build: no sound is made, but sources keep their clip,
// volume and play head, which runs in real time while they play and stops with the listener pause.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples;
        public int channels;
        public int frequency;

        /// <summary>Length in seconds.</summary>
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip c = new AudioClip();
            c.name = name;
            c.samples = lengthSamples;
            c.channels = channels;
            c.frequency = frequency;
            return c;
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>While set, every source that does not ignore the listener pause holds its play head.</summary>
        public static bool pause { get; set; }
    }

    public class AudioSource : Behaviour
    {
        // Two clocks in seconds of real time since the first source was touched: one always runs, one
        // stands still while the listener is paused. A source keeps where its play head was on
        // which clock reading, so clones and scene changes need nothing more.
        static float s_RealClock;
        static float s_ListenerClock;

        static AudioSource()
        {
            HostLoop.AfterLateUpdate += Tick;
        }

        static void Tick()
        {
            s_RealClock += Time.unscaledDeltaTime;
            if (!AudioListener.pause) s_ListenerClock += Time.unscaledDeltaTime;
        }

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        float m_Pitch = 1f;
        bool m_IgnoreListenerPause;
        bool m_Playing;
        float m_HeadAtMark;
        float m_ClockAtMark;

        float Clock { get { return m_IgnoreListenerPause ? s_RealClock : s_ListenerClock; } }

        float RawHead { get { return m_HeadAtMark + (Clock - m_ClockAtMark) * m_Pitch; } }

        /// <summary>Playback speed: the play head moves pitch seconds of clip per second.</summary>
        public float pitch
        {
            get { return m_Pitch; }
            set
            {
                m_HeadAtMark = RawHead;
                m_ClockAtMark = Clock;
                m_Pitch = value;
            }
        }

        public bool ignoreListenerPause
        {
            get { return m_IgnoreListenerPause; }
            set
            {
                float head = RawHead;
                m_IgnoreListenerPause = value;
                m_HeadAtMark = head;
                m_ClockAtMark = Clock;
            }
        }

        /// <summary>True from Play until Stop, or until a clip that does not loop has run out.</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || clip == null) return false;
                return loop || RawHead < clip.length;
            }
        }

        /// <summary>The play head in seconds inside the clip.</summary>
        public float time
        {
            get
            {
                if (!m_Playing || clip == null) return 0f;
                float head = RawHead;
                float len = clip.length;
                if (len <= 0f) return 0f;
                if (loop) return head % len;
                return head < len ? head : 0f;
            }
        }

        public void Play()
        {
            m_Playing = true;
            m_HeadAtMark = 0f;
            m_ClockAtMark = Clock;
        }

        public void Stop()
        {
            m_Playing = false;
        }

        /// <summary>Plays a clip over whatever the source plays; nothing of it can be read back.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) { }

        /// <summary>Plays a clip at a point in the world; nothing of it can be read back.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        internal override void EngineEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        internal override void EngineDisable()
        {
            m_Playing = false;
        }
    }
}
