// Stand-in of UnityEngine.AudioSource, AudioClip and AudioListener for running the game without the engine: play state and clock only, no sound.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        int m_Samples = 300 * 44100; // placeholder length 300 s, long enough for the game's music seeks
        int m_Channels = 2;
        int m_Frequency = 44100;

        // For placeholders made by the Resources loader (Unity has no public constructor).
        internal AudioClip() { }

        public float length { get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; } }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        public static bool pause { get; set; }
    }

    // Play state runs on scaled time (Time.time), pitch aside: `time` advances while playing and a
    // non-looping clip stops at its end. PlayOneShot keeps isPlaying true for the one-shot clip's length.
    // playOnAwake is kept but does not start playback: the stand-in gets no activation call for it.
    public sealed class AudioSource : AudioBehaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f;
        bool m_Loop, m_Mute, m_PlayOnAwake = true;
        float m_SpatialBlend, m_Spread, m_MinDistance = 1f, m_MaxDistance = 500f, m_DopplerLevel = 1f;
        AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;

        bool m_Playing, m_Paused;
        float m_Position;      // clip position (s) at m_Stamp
        float m_Stamp;         // Time.time of the last start, seek or resume
        float m_OneShotEnd = float.NegativeInfinity;
        internal AudioClip m_LastOneShot;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { if (!ReferenceEquals(value, m_Clip)) { m_Playing = false; m_Paused = false; m_Position = 0f; } m_Clip = value; }
        }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { Advance(); m_Loop = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public float spread { get { return m_Spread; } set { m_Spread = value; } }
        public AudioRolloffMode rolloffMode { get { return m_RolloffMode; } set { m_RolloffMode = value; } }
        public float maxDistance { get { return m_MaxDistance; } set { m_MaxDistance = value; } }
        public float dopplerLevel { get { return m_DopplerLevel; } set { m_DopplerLevel = value; } }

        public bool isPlaying { get { Advance(); return (m_Playing && !m_Paused) || Time.time < m_OneShotEnd; } }

        public float time
        {
            get { Advance(); return m_Position; }
            set { Advance(); float len = m_Clip != null ? m_Clip.length : 0f; m_Position = Mathf.Clamp(value, 0f, len); }
        }

        // Starts the clip from the current position (0 unless `time` was set); restarts a playing clip.
        public void Play()
        {
            if (m_Clip == null) return;
            Advance();
            if (m_Playing) m_Position = 0f;
            m_Playing = true; m_Paused = false;
            m_Stamp = Time.time;
        }

        public void Stop() { m_Playing = false; m_Paused = false; m_Position = 0f; m_OneShotEnd = float.NegativeInfinity; }

        public void Pause() { Advance(); if (m_Playing) m_Paused = true; }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            m_LastOneShot = clip;
            m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
        }

        // Brings m_Position up to Time.time; a non-looping clip that reached its end stops.
        void Advance()
        {
            float now = Time.time;
            if (m_Playing && !m_Paused && m_Clip != null)
            {
                float len = m_Clip.length;
                m_Position += now - m_Stamp;
                if (m_Position >= len)
                {
                    if (m_Loop && len > 0f) m_Position %= len;
                    else { m_Playing = false; m_Position = 0f; }
                }
            }
            m_Stamp = now;
        }
    }
}
