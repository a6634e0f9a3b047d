// Stand-in for UnityEngine audio: AudioSource, AudioClip, AudioMixerGroup and enums. No sound: a playing source's time
// advances with the frames (unscaled time × pitch) and a clip that does not loop stops at its end.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0 }
    public enum AudioVelocityUpdateMode { Auto = 0 }

    public class AudioClip : Object
    {
        [SerializeField] private float m_Length = 1f;
        [SerializeField] private int m_Frequency = 44100;
        [SerializeField] private int m_Channels = 2;

        /// <summary>Seconds (a stand-in clip holds its length as data).</summary>
        public float length { get { return m_Length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Length = frequency > 0 ? lengthSamples / (float)frequency : 0f, m_Channels = channels, m_Frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private int m_Priority = 128;

        [NonSerialized] private bool m_Playing;
        [NonSerialized] private bool m_Paused;
        [NonSerialized] private float m_Time;
        [NonSerialized] private List<float> m_OneShots;

        private static readonly List<AudioSource> s_Playing = new List<AudioSource>();

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public int priority { get { return m_Priority; } set { m_Priority = Mathf.Clamp(value, 0, 256); } }
        public float maxDistance { get; set; } = 500f;
        public float minDistance { get; set; } = 1f;
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float spatialBlend { get; set; }
        public bool spatialize { get; set; }
        public float spread { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; } = AudioVelocityUpdateMode.Auto;

        /// <summary>Playback position in seconds (kept within the clip).</summary>
        public float time
        {
            get { return m_Time; }
            set { m_Time = m_audioClip == null ? 0f : Mathf.Clamp(value, 0f, m_audioClip.length); }
        }

        /// <summary>True while the clip (or a one-shot) is playing and not paused.</summary>
        public bool isPlaying
        {
            get { return !m_Paused && (m_Playing || (m_OneShots != null && m_OneShots.Count > 0)); }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            m_Playing = m_audioClip != null;
            m_Paused = false;
            m_Time = 0f;
            Track();
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            if (m_OneShots != null) m_OneShots.Clear();
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_audioClip != null && !m_Playing) Play();
        }

        private void OnDisable()
        {
            // Unity stops a source whose component or object is disabled.
            Stop();
            s_Playing.Remove(this);
        }

        private void Track() => Engine.Track(s_Playing, this, Tick);

        private static void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (AudioSource a in s_Playing.ToArray())
            {
                if (a == null || (!a.m_Playing && (a.m_OneShots == null || a.m_OneShots.Count == 0))) { s_Playing.Remove(a); continue; }
                if (a.m_Paused || !a.isActiveAndEnabled) continue;
                // The absolute pitch makes a negative pitch still move the time forward in this
                // stub, unlike Unity, which plays the clip backwards at a negative pitch.
                a.Advance(dt * Mathf.Abs(a.m_Pitch));
            }
        }

        private void Advance(float dt)
        {
            if (m_OneShots != null)
            {
                for (int i = m_OneShots.Count - 1; i >= 0; i--)
                {
                    m_OneShots[i] -= dt;
                    if (m_OneShots[i] <= 0f) m_OneShots.RemoveAt(i);
                }
            }
            if (!m_Playing) return;
            if (m_audioClip == null) { Stop(); return; }
            float len = m_audioClip.length;
            m_Time += dt;
            if (m_Time >= len)
            {
                if (m_Loop && len > 0f) m_Time %= len;
                else { m_Playing = false; m_Time = 0f; }
            }
        }
    }
}
