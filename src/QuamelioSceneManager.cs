using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Quamelio
{
	/// <summary>
	/// The purpose of this static class is to
	/// add some intermediate events in scene loading
	/// for key points in the loading process.
	/// </summary>
	public static class QuamelioSceneManager
	{
		/// <summary>
		/// Rich-text log tag; the hex string is the tag colour.
		/// </summary>
		public readonly static string s_Tag = QuamelioLog.MakeTag("C3E3D5", "QuamelioSceneManager");//color parsed from HTML "Scene Manager Tan" 

		/// <summary>
		/// Raised before the unload is requested, while the scene is still open. For a Single load
		/// it is raised once per open scene.
		/// </summary>
		public static event UnityAction<Scene> sceneUnloading;

		public static event UnityAction<int, LoadSceneMode> sceneLoading;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static event UnityAction<Scene> sceneUnloaded;

		/// <summary>
		/// sceneCount also includes scenes that are still loading or unloading. Only scenes
		/// reporting isLoaded are counted here.
		/// </summary>
		public static int loadedSceneCount
		{
			get
			{
				int result = 0;

				// Count the scenes that are currently loaded.
				int sceneCount = SceneManager.sceneCount;
				for (int i = 0; i < sceneCount; i++)
				{
					Scene scene = SceneManager.GetSceneAt(i);
					if (scene.isLoaded)
					{
						result++;
					}
				}
				return result;
			}
		}
		
        /// <summary>
        /// Each handler is removed before it is added, so calling Init more than once never
        /// subscribes twice.
        /// </summary>
        public static void Init()
        {
			// Listen for global UnityEngine.SceneManager callbacks, forward events to local callbacks for direct control.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// The name must match a scene path in the build settings for a valid build index to be
			// passed on.
			return LoadSceneAsync(SceneUtility.GetBuildIndexByScenePath(sceneName), mode);
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			// A Single load replaces every open scene, so each one is announced, from last to
			// first.
			if (mode == LoadSceneMode.Single && sceneUnloading != null)
			{
				// Walk backwards through open scenes issuing a call for each one.
				for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
				{
					sceneUnloading(SceneManager.GetSceneAt(i));
				}
			}
			// Listeners run before Unity starts the load, so they see the old scene set.
			sceneLoading?.Invoke(sceneBuildIndex, mode);
			return SceneManager.LoadSceneAsync(sceneBuildIndex, mode);
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			AsyncOperation result = null;

			// An invalid or not-loaded scene returns null and raises nothing, so callers must
			// handle null.
			if(scene.IsValid() == true && scene.isLoaded)
			{
				sceneUnloading?.Invoke(scene);
				result = SceneManager.UnloadSceneAsync(scene);
			}
			return result;
		}

		static void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			QuamelioLog.Log("Loaded scene:" + scene.name, null, QuamelioLog.LogLevel.Log, s_Tag);
			sceneLoaded?.Invoke(scene, loadSceneMode);
		}

		static void OnSceneUnloaded(Scene scene)
		{
			QuamelioLog.Log("Unloaded scene:" + scene.name, null, QuamelioLog.LogLevel.Log, s_Tag);
			if(IsFinalSceneUnloadBeforeSingleSceneLoad(scene))
			{
				//
				//	use this log spacer to visually seperate workflows
				//
				QuamelioLog.Log(QuamelioLog.DashedLine, null, QuamelioLog.LogLevel.Log, s_Tag);
			}
			sceneUnloaded?.Invoke(scene);
		}

		/// <summary>
		/// True only when the scene is second to last in the scene list and no scene reports
		/// isLoaded. With fewer than two scenes it is always false.
		/// </summary>
		public static bool IsFinalSceneUnloadBeforeSingleSceneLoad(Scene scene)
		{
			int numScenesLoaded = SceneManager.sceneCount;
			if(numScenesLoaded > 1)
			{
				Scene forelastScene = SceneManager.GetSceneAt(numScenesLoaded-2);
				if (forelastScene.handle == scene.handle)
				{
					// the loaded count after the scene we're unloading has finished notification will be zero
					return (loadedSceneCount <= 0);
				}
			}
			return false;
		}
	}
}
