// Stand-in for part of Unity: audio. Nothing is heard: a source keeps its settings and tracks its play
// state over the clip's length.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds. No sound files are shipped: a test may set the length of a clip it makes.</summary>
        public float length { get; set; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        private readonly List<float> m_OneShotsLeft = new List<float>();
        private bool m_Playing;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public float minDistance = 1f;
        public float maxDistance = 500f;

        /// <summary>Playback position in seconds.</summary>
        public float time;

        public bool isPlaying
        {
            get { return m_Playing || m_OneShotsLeft.Count > 0; }
        }

        public void Play()
        {
            time = 0f;
            m_Playing = clip != null;
        }

        public void Stop()
        {
            m_Playing = false;
            time = 0f;
            m_OneShotsLeft.Clear();
        }

        internal override void EngineUpdate()
        {
            float step = Time.deltaTime;
            for (int i = m_OneShotsLeft.Count - 1; i >= 0; i--)
            {
                m_OneShotsLeft[i] -= step;
                if (m_OneShotsLeft[i] <= 0f)
                {
                    m_OneShotsLeft.RemoveAt(i);
                }
            }
            if (!m_Playing)
            {
                return;
            }
            if (clip == null)
            {
                Stop();
                return;
            }
            time += step;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
