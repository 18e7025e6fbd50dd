/*
 * Describes a sound as a set of clips plus random pitch and volume ranges and a mixer group, and
 * plays it on a caller's AudioSource. OneShot fires a random clip through PlayOneShot. SweepPitch
 * starts an MEC coroutine that assigns a clip, plays it and bends its pitch along a curve. Both
 * share the Random helpers and do nothing when there is no clip.
 */
using System.Collections.Generic;

using MEC;

using UnityEngine;
using UnityEngine.Audio;

namespace Quamelio {

	[CreateAssetMenu(fileName = "QuamelioSoundInfo", menuName = "Quamelio Studios/Sound Info")]
	public class QuamelioSoundInfo : QuamelioScriptableObject {

		/// <summary>
		/// x is the lower and y the upper bound handed to Random.Range.
		/// </summary>
		[MinMax(-3, 3f), SerializeField]
		private Vector2 m_PitchRange = Vector2.one;

		[MinMax(0f, 1f), SerializeField]
		private Vector2 m_VolumeRange = Vector2.one;

		[SerializeField]
		private AudioMixerGroup m_MixerGroup;

		[SerializeField]
		private AnimationCurve m_PitchSweep;

		[SerializeField]
		private float m_PitchSweepTime;

		[SerializeField]
		private float m_PitchSweepAmplitude = 1f;

		[SerializeField]
		private AudioClip[] m_Clips;

		public AudioMixerGroup mixerGroup => m_MixerGroup;

		public Vector2 pitchRange => m_PitchRange;

		public AnimationCurve pitchSweep => m_PitchSweep;

		public float pitchSweepTime => m_PitchSweepTime;

		public IReadOnlyList<AudioClip> clips => m_Clips;

		/// <summary>
		/// Outside play mode the coroutine runs in MEC's EditorUpdate segment, so the sweep also
		/// advances in the editor.
		/// </summary>
		public void SweepPitch(AudioSource audioSource) => Timing.RunCoroutine(SweepPitchRoutine(audioSource), Application.isPlaying ? Segment.Update : Segment.EditorUpdate);

		public void OneShot(AudioSource audioSource) {
			var clip = RandomClip();
			if (clip) {
				audioSource.outputAudioMixerGroup = mixerGroup;
				audioSource.pitch = RandomPitch();
				audioSource.PlayOneShot(clip, RandomVolume());
			}
		}

		public float RandomPitch() => Random.Range(pitchRange.x, pitchRange.y);
		public float RandomVolume() => Random.Range(m_VolumeRange.x, m_VolumeRange.y);

		public AudioClip RandomClip() {
			AudioClip clip = null;
			if (m_Clips != null && m_Clips.Length > 0) {
				// The int overload of Random.Range excludes the upper bound, so the index runs
				// from 0 to Length-1.
				clip = m_Clips[Random.Range(0, m_Clips.Length)];
			}
			return clip;
		}

		private IEnumerator<float> SweepPitchRoutine(AudioSource audioSource) {
			audioSource.clip = RandomClip();
			if (audioSource.clip == null) yield break;
			audioSource.outputAudioMixerGroup = mixerGroup;
			audioSource.volume = RandomVolume();
			audioSource.pitch = RandomPitch();
			audioSource.Play();
			if (m_PitchSweepTime > 0) {
				var startPitch = audioSource.pitch;
				var startTime = Timing.LocalTime;
				while (Timing.LocalTime < startTime + m_PitchSweepTime) {
					// t runs from 0 toward 1, and the curve value is added to the start pitch:
					// with start 1.2 and a sweep time of 0.5 s, at 0.25 s t is 0.5, and a curve
					// value of 0.4 at amplitude 1 sets the pitch to 1.6.
					var t = (Timing.LocalTime - startTime) / m_PitchSweepTime;
					audioSource.pitch = startPitch + m_PitchSweep.Evaluate(t) * m_PitchSweepAmplitude;
					yield return Timing.WaitForOneFrame;
				}
			}
		}

	}
}
