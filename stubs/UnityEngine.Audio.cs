// Stand-in for Unity's audio mixer assets (UnityEngine.Audio): AudioMixer exposed parameters and AudioMixerSnapshot transitions, as plain state.
// Host side: AudioMixer.currentSnapshot is the snapshot last transitioned to on that mixer (a snapshot's audioMixer is
// settable here).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : UnityEngine.Object
    {
        readonly Dictionary<string, float> m_Params = new Dictionary<string, float>();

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
        public AudioMixer audioMixer { get; set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.currentSnapshot = this;
        }
    }
}
