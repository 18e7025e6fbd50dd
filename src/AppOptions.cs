/*
 * Holds the app's music, sound and language settings as PlayerPrefs-backed entries, exposed
 * through read-only properties, plus a skip-main-menu flag. Unity calls OnEnable when the asset
 * loads, which calls FromPrefs on each entry with a value of that entry's type. Unity calls
 * OnDisable when the asset unloads, which flushes PlayerPrefs to disk.
 */
using UnityEngine;


namespace Quamelio {
	[CreateAssetMenu(fileName = "AppOptions", menuName = "Quamelio Studios/Kareero/App Options")]
	public class AppOptions : QuamelioScriptableObject {

		[SerializeField]
		private QuamelioPlayerPrefsEntry<bool> m_MusicEnabled = new QuamelioPlayerPrefsEntry<bool>();

		[SerializeField]
		private QuamelioPlayerPrefsEntry<float> m_MusicVolume = new QuamelioPlayerPrefsEntry<float>();

		[SerializeField]
		private QuamelioPlayerPrefsEntry<bool> m_SoundEnabled = new QuamelioPlayerPrefsEntry<bool>();

		[SerializeField]
		private QuamelioPlayerPrefsEntry<float> m_SoundVolume = new QuamelioPlayerPrefsEntry<float>();

		[SerializeField]
		private QuamelioPlayerPrefsEntry<string> m_Language = new QuamelioPlayerPrefsEntry<string>();

		/// <summary>
		/// Kept only in the serialized asset, not in PlayerPrefs; code changes it through the
		/// skipMainMenu setter.
		/// </summary>
		[Space]
		[SerializeField, ReadOnlyInInspector, Tooltip("Use the Unity toolbar to temporarily activate this option.")]
		private bool m_SkipMainMenu;

		public QuamelioPlayerPrefsEntry<bool> musicEnabled => m_MusicEnabled;

		public QuamelioPlayerPrefsEntry<float> musicVolume => m_MusicVolume;

		public QuamelioPlayerPrefsEntry<bool> soundEnabled => m_SoundEnabled;

		public QuamelioPlayerPrefsEntry<float> soundVolume => m_SoundVolume;

		public QuamelioPlayerPrefsEntry<string> language => m_Language;

		public bool skipMainMenu {
			get => m_SkipMainMenu;
			set => m_SkipMainMenu = value;
		}

		private void OnEnable() {
			m_MusicEnabled.FromPrefs(true);
			m_MusicVolume.FromPrefs(1f);
			m_SoundEnabled.FromPrefs(true);
			m_SoundVolume.FromPrefs(1f);
			m_Language.FromPrefs("");
		}

		/// <summary>
		/// PlayerPrefs.Save writes all modified preferences to disk, so changes made while the
		/// asset was loaded are kept after a quit.
		/// </summary>
		private void OnDisable() => PlayerPrefs.Save();
	}
}
