// Stand-in for part of Unity: particles (the ParticleSystem and the legacy ParticleEmitter). They keep
// their state and emit nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private bool m_Playing;

        /// <summary>Seconds one cycle of the system lasts.</summary>
        public float duration = 5f;
        public bool enableEmission = true;

        /// <summary>Plays this system and, with withChildren, those below it.</summary>
        public void Play(bool withChildren = true)
        {
            SetPlaying(true, withChildren);
        }

        public void Stop(bool withChildren = true)
        {
            SetPlaying(false, withChildren);
        }

        private void SetPlaying(bool playing, bool withChildren)
        {
            m_Playing = playing;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
                {
                    child.m_Playing = playing;
                }
            }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }
}
