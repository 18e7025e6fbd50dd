/*
 * Static helpers for scene-wide component lookups, hierarchy paths and parenting, horizontal
 * distance, streaming and persistent data paths, colour parsing and platform queries. The scene
 * searches walk each scene's root objects in SceneManager order and return the first match, so
 * results depend on scene and root order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Quamelio
{
	public static class QuamelioUnityUtility
	{
		/// <summary>
		/// Traversal: parent->loops up ancestors
		/// </summary>
		/// <param name="transform"></param>
		/// <returns>path from child to parent</returns>
		public static string GetGameObjectPath(Transform transform)
		{
			// Builds the path leaf-first by prefixing each ancestor, so Leaf under Child under
			// Root gives "Root/Child/Leaf".
			string result = transform.name;
			while (transform.parent)
			{
				transform = transform.parent;
				result = transform.name + "/" + result;
			}
			return result;
		}

		public static void MakeChildWithIdentityPose(Transform parent, Transform child)
		{
			// Passing false keeps the current local values while reparenting; they are then reset
			// so the child sits exactly at the parent's pose.
			child.SetParent(parent, false);
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.localScale = Vector3.one;
		}

		public static InterfaceType FindInterface<InterfaceType>(bool includeInactive) where InterfaceType : class
		{
			List<GameObject> rootGameObjects = new List<GameObject>();
			// Unlike FindComponentInScenes, scenes are not checked for isLoaded here, and one root
			// list is reused across scenes.
			for (int s = 0, sCount = SceneManager.sceneCount; s < sCount; s++)
			{
				Scene scene = SceneManager.GetSceneAt(s);
				scene.GetRootGameObjects(rootGameObjects);

				foreach (GameObject go in rootGameObjects)
				{
					InterfaceType data = go.GetComponentInChildren<InterfaceType>(includeInactive);
					if (data != null)
					{
						return data;
					}
				}
			}
			return default;
		}

		public static int FindInterfaces<InterfaceType>(bool includeInactive, List<InterfaceType> results) where InterfaceType : class
		{
			// results is cleared first, so the returned count covers only this search; matches
			// from every scene and root are appended in order.
			results.Clear();
			List<GameObject> rootGameObjects = new List<GameObject>();
			List<InterfaceType> list = new List<InterfaceType>();
			for (int s = 0, sCount = SceneManager.sceneCount; s < sCount; s++)
			{
				Scene scene = SceneManager.GetSceneAt(s);
				scene.GetRootGameObjects(rootGameObjects);

				foreach (GameObject go in rootGameObjects)
				{
					go.GetComponentsInChildren(includeInactive, list);
					results.AddRange(list);
				}
			}
			return results.Count;
		}

		public static Component FindComponentInScene(Scene scene, Type componentType, bool includeInactive = false)
		{
			Component result = null;
			List<GameObject> rootGameObjects = new List<GameObject>(scene.rootCount);
			scene.GetRootGameObjects(rootGameObjects);
			foreach (GameObject go in rootGameObjects)
			{
				// Inactive roots are skipped unless includeInactive is set; null is returned when
				// nothing matches.
				if (go.activeSelf || includeInactive)
				{
					result = go.GetComponentInChildren(componentType, includeInactive);
					if (result != null)
					{
						return result;
					}
				}
			}
			return result;
		}

		public static Vector2Int GetGameResolution()
		{
			return new Vector2Int(Screen.width, Screen.height);
		}

		public static ComponentType FindComponentInScene<ComponentType>(Scene scene, bool includeInactive) where ComponentType : Component
		{
			return (ComponentType)FindComponentInScene(scene, typeof(ComponentType), includeInactive);
		}

		public static Component FindComponentInScenes(Type componentType, bool includeInactive = false)
		{
			Component result = null;
			int maxRootObjects = 0;
			int numScenes = SceneManager.sceneCount;
			// The first pass sizes the root list to the largest loaded scene's root count, so the
			// second pass can reuse one list.
			for (int s = 0; s < numScenes; s++)
			{
				Scene scene = SceneManager.GetSceneAt(s);
				if (scene.isLoaded)
				{
					maxRootObjects = Mathf.Max(scene.rootCount, maxRootObjects);
				}
			}

			List<GameObject> rootGameObjects = new List<GameObject>(maxRootObjects);
			for (int s = 0; s < numScenes; s++)
			{
				Scene scene = SceneManager.GetSceneAt(s);
				if (scene.isLoaded)
				{
					scene.GetRootGameObjects(rootGameObjects);
					foreach (GameObject go in rootGameObjects)
					{
						if (go.activeSelf || includeInactive)
						{
							result = go.GetComponentInChildren(componentType, includeInactive);
							if (null != result)
							{
								return result;
							}
						}
					}
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Copying b's y into a removes the vertical term, so a (3,5,0) and b (0,1,4) give 25
		/// squared or 5 exact; squared skips the root when only comparing.
		/// </summary>
		public static float GetHorizontalDistance(Vector3 a, Vector3 b, bool squared)
		{
			// Only consider X and Z for distance, not Y
			a.y = b.y;
			// return squared distance if not required to be exact
			float sq = (a - b).sqrMagnitude;
			return squared ? sq : Mathf.Sqrt(sq);
		}

		public static ComponentType FindComponentInScenes<ComponentType>(bool includeInactive = false) where ComponentType : Component
		{
			return (ComponentType)FindComponentInScenes(typeof(ComponentType), includeInactive);
		}

		/// <summary>
		/// Walks ancestors until it finds one of type parameter or reaches the depth limit
		/// if nothing is found and there is no depth limit it will reach the scene root
		/// </summary>
		/// <typeparam name="ComponentType"></typeparam>
		/// <param name="start"></param>
		/// <returns></returns>
		public static ComponentType GetComponentInParents<ComponentType>(Transform start, int depthLimit = -1) where ComponentType : Component
		{
			ComponentType result = null;
			// A negative depthLimit means no limit. 0 returns null at once, 1 checks only start,
			// and 2 checks start and its parent. TryGetComponent resets result on failure, so null
			// comes back when no ancestor matches.
			while (depthLimit != 0 && start)
			{
				if (start.TryGetComponent<ComponentType>(out result))
				{
					break;
				}
				start = start.parent;
				if (depthLimit > 0)
				{
					depthLimit--;
				}
			}
			return result;
		}

		public static string ProjectPathToStreamingPath(string projectRelativePath)
		{
			// Strips a leading Assets/StreamingAssets/ with either slash and in any case, so
			// "Assets/StreamingAssets/Audio/a.wav" becomes "Audio/a.wav"; other paths are returned
			// unchanged.
			return Regex.Replace(projectRelativePath, @"^Assets[\\/]StreamingAssets[\\/]", "", RegexOptions.IgnoreCase);
		}

		public static string GetPersistentDataPath(string toAppend = null)
		{
			// The editor uses a PersistentData folder beside the project's Assets folder. Windows
			// Store players use a folder named after productName in Documents, and other platforms
			// use Application.persistentDataPath. A null or blank toAppend is ignored.
			string path;
			if (Application.isEditor)
			{
				//In the editor persistent path is saved in library
				//which gets reset whenever the library is refreshed
				//instead we will point to a relative file in the project

				path = Path.Combine(Application.dataPath, "../PersistentData");
				path = Path.GetFullPath(path);
			}
			else if (false
				|| Application.platform == RuntimePlatform.WSAPlayerARM
				|| Application.platform == RuntimePlatform.WSAPlayerX64
				|| Application.platform == RuntimePlatform.WSAPlayerX86
				)
			{
				//we don't want to point into build folder,
				//but we can point to documents folder
				path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				path = Path.Combine(path, Application.productName);
				path = Path.GetFullPath(path);
			}
			else
			{
				path = Application.persistentDataPath;
			}

			if (!string.IsNullOrWhiteSpace(toAppend))
			{
				path = Path.Combine(path, toAppend);
			}

			return path;
		}

		/// <param name="htmlColor">HTML color in the format #RRGGBBAA</param>
		public static Color ParseColorFromHtmlString(string htmlColor)
		{
			Color outColor = Color.white;
			if (!ColorUtility.TryParseHtmlString(htmlColor, out outColor))
			{
				QuamelioLog.LogError("Failed to parse color from HTML string '" + htmlColor + "'", null, "QuamelioUnityUtility");
			}
			return outColor;
		}

		public static RuntimePlatform TargetPlatform()
		{
			// This is always WindowsPlayer, so IsTargetPlatformMobile returns false.
			return RuntimePlatform.WindowsPlayer;
		}

		public static bool IsTargetPlatformMobile()
		{
			RuntimePlatform targetPlatform = TargetPlatform();
			bool isMobile = false
				|| targetPlatform == RuntimePlatform.Android
				|| targetPlatform == RuntimePlatform.IPhonePlayer
				|| targetPlatform == RuntimePlatform.WSAPlayerARM
				|| targetPlatform == RuntimePlatform.WSAPlayerX64
				|| targetPlatform == RuntimePlatform.WSAPlayerX86
				;
			return isMobile;
		}

		public static bool IsTargetPlatformStandalone()
		{
			return true;
		}
	}
}
