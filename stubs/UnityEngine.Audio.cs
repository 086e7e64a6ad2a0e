// Stand-in for Unity's audio mixer assets (UnityEngine.Audio): AudioMixer exposed parameters and AudioMixerSnapshot transitions, as plain state.
// Host side: AudioMixer.currentSnapshot is the snapshot last transitioned to on that mixer (a snapshot's audioMixer is
// settable here); AudioMixerSnapshot.lastTransitionTime is the time given to its last TransitionTo.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : UnityEngine.Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

        public AudioMixer() { }

        /// <summary>The snapshot last transitioned to (host-readable).</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            m_Params[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Params.TryGetValue(name, out value);
        }
    }

    public class AudioMixerSnapshot : UnityEngine.Object
    {
        public AudioMixerSnapshot() { }

        public AudioMixer audioMixer { get; set; }

        /// <summary>The time given to the last TransitionTo; -1 before any (host-readable).</summary>
        public float lastTransitionTime { get; private set; } = -1f;

        public void TransitionTo(float timeToReach)
        {
            lastTransitionTime = timeToReach;
            if (audioMixer != null) audioMixer.currentSnapshot = this;
        }
    }
}
