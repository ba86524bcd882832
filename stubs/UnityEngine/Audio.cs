// Stand-in of the engine's audio (AudioSource, AudioClip): not the engine. Plain holders: nothing
// is heard; Play and Stop keep the state that isPlaying reports (a source plays its clip until
// stopped; with playOnAwake it starts when enabled, as in the engine).
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_StereoPan;
        bool playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public float pitch { get { return m_Pitch; } set { m_Pitch = Mathf.Clamp(value, -3f, 3f); } }

        public float panStereo { get { return m_StereoPan; } set { m_StereoPan = Mathf.Clamp(value, -1f, 1f); } }

        public bool isPlaying { get { return playing; } }

        // A source without a clip plays nothing.
        public void Play() { playing = m_Clip != null; }

        public void Stop() { playing = false; }

        // Played over what the source plays, without changing its state; nothing is heard.
        public void PlayOneShot(AudioClip clip) { }

        void OnEnable() { if (m_PlayOnAwake) Play(); }

        void OnDisable() { playing = false; }
    }
}
