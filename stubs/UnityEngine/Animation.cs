// Stand-in for part of Unity: the legacy Animation component. It poses nothing: it keeps named states
// whose time advances each frame, fires the AnimationEvents a state passes, and stops clips that end.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum AnimationBlendMode
    {
        Blend = 0,
        Additive = 1
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }

    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public int intParameter;

        internal AnimationEvent Copy()
        {
            return (AnimationEvent)MemberwiseClone();
        }
    }

    public sealed class AnimationClip : Object
    {
        internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>Seconds. The models' clips are not shipped: a blank clip lasts one second (a test may set it).</summary>
        public float length { get; set; }

        public AnimationClip()
        {
            length = 1f;
        }

        /// <summary>Adds a copy of the event, kept in time order.</summary>
        public void AddEvent(AnimationEvent evt)
        {
            AnimationEvent copy = evt.Copy();
            int i = m_Events.Count;
            while (i > 0 && m_Events[i - 1].time > copy.time)
            {
                i--;
            }
            m_Events.Insert(i, copy);
        }
    }

    public sealed class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public float weight;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;

        public float length { get { return clip != null ? clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        /// <summary>Advances the time; returns the events passed, in order.</summary>
        internal List<AnimationEvent> Advance(float dt)
        {
            List<AnimationEvent> passed = new List<AnimationEvent>();
            float from = time;
            time += dt * speed;
            float len = length;
            bool loops = wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong;
            Collect(passed, from, loops || len <= 0f ? time : Mathf.Min(time, len));
            if (time >= len && dt * speed > 0f)
            {
                if (loops && len > 0f)
                {
                    while (time >= len)
                    {
                        time -= len;
                        Collect(passed, 0f, Mathf.Min(time, len));
                    }
                }
                else if (wrapMode == WrapMode.ClampForever)
                {
                    time = len;
                }
                else
                {
                    enabled = false;
                    time = 0f;
                    weight = 0f;
                }
            }
            return passed;
        }

        private void Collect(List<AnimationEvent> passed, float from, float to)
        {
            if (clip == null || to <= from)
            {
                return;
            }
            foreach (AnimationEvent e in clip.m_Events)
            {
                if (e.time >= from && e.time < to)
                {
                    passed.Add(e.Copy());
                }
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip;
        public bool animatePhysics;
        public AnimationCullingType cullingType;

        /// <summary>The state of that name; a name the model has no clip for gets a blank clip.</summary>
        public AnimationState this[string name]
        {
            get { return GetState(name); }
        }

        private AnimationState GetState(string name)
        {
            AnimationState state = m_States.Find(s => s.name == name);
            if (state == null)
            {
                AnimationClip blank = new AnimationClip();
                blank.name = name;
                state = new AnimationState(name, blank);
                m_States.Add(state);
            }
            return state;
        }

        public bool isPlaying
        {
            get { return m_States.Exists(s => s.enabled); }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(newName, clip));
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
        }

        /// <summary>Plays the default clip, if the component has one.</summary>
        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            AnimationState state = GetState(animation);
            foreach (AnimationState other in m_States)
            {
                if (other != state && (mode == PlayMode.StopAll || other.layer == state.layer))
                {
                    StopState(other);
                }
            }
            if (!state.enabled)
            {
                state.time = 0f;
                state.enabled = true;
            }
            state.weight = 1f;
            return true;
        }

        /// <summary>No blending is shown: the fade is immediate.</summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
        {
            Play(animation, mode);
        }

        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState state = GetState(animation);
            state.weight = targetWeight;
            if (targetWeight > 0f)
            {
                state.enabled = true;
            }
            else
            {
                StopState(state);
            }
        }

        public void Stop(string name)
        {
            AnimationState state = m_States.Find(s => s.name == name);
            if (state != null)
            {
                StopState(state);
            }
        }

        public void Rewind(string name)
        {
            AnimationState state = m_States.Find(s => s.name == name);
            if (state != null)
            {
                state.time = 0f;
            }
        }

        private static void StopState(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
            state.weight = 0f;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_States).GetEnumerator();
        }

        internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState state in m_States.ToArray())
            {
                if (!state.enabled)
                {
                    continue;
                }
                foreach (AnimationEvent e in state.Advance(dt))
                {
                    if (this == null || gameObject == null)
                    {
                        return;
                    }
                    gameObject.SendMessage(e.functionName, e, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}
