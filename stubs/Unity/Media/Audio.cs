// Stand-in for Unity's audio (UnityEngine.AudioSource, AudioClip, UnityEngine.Audio.AudioMixerGroup). Plain: no sound is played;
// the source keeps its clip and settings as data, and isPlaying is true after Play.

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name };
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private Audio.AudioMixerGroup m_Output;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        private bool m_IsPlaying;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool isPlaying => m_IsPlaying;

        public void Play() { if (m_Clip != null) m_IsPlaying = true; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
