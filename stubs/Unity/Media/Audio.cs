// Stand-in for Unity's audio (UnityEngine.AudioSource, AudioClip, UnityEngine.Audio.AudioMixerGroup). Plain: no sound is played;
// the source keeps its clip and settings as data, and isPlaying is true from Play until Stop.
using System;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_Length;
        [SerializeField] private int m_Frequency = 44100;
        [SerializeField] private int m_Channels = 2;

        public float length => m_Length;
        public int frequency => m_Frequency;
        public int channels => m_Channels;
        public int samples => (int)(m_Length * m_Frequency);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Frequency = frequency, m_Channels = channels, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private Audio.AudioMixerGroup m_Output;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool m_IsPlaying;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool isPlaying => m_IsPlaying;
        public float time { get; set; }

        public void Play() { if (m_Clip != null) { m_IsPlaying = true; time = 0f; } }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Stop() { m_IsPlaying = false; time = 0f; }
        public void Pause() { m_IsPlaying = false; }
        public void UnPause() { if (m_Clip != null) m_IsPlaying = true; }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
