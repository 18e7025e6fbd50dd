/*
 * Asset holding a list of scene paths indexed by build index, with a helper that gives the asset's
 * own Resources.Load path.
 */
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace Quamelio {
	public class ScenesInBuild : ScriptableObject {

		// ReSharper disable once UnusedMember.Global
		public const string AssetPath = "Assets/AssetsQuamelio/Resources/ScenesInBuild.asset";

		[SerializeField]
		private List<string> m_ScenePaths = new List<string>();

		public int sceneCount => m_ScenePaths.Count;

		public IList<string> paths => m_ScenePaths;

		/// <summary>
		/// Takes what follows "Resources/" and drops the extension, so the constant gives
		/// "ScenesInBuild.asset" and then "ScenesInBuild".
		/// </summary>
		public static string GetResourcePath() {
			var assetPath = AssetPath;
			const string subfolderStart = "Resources/";
			var resourceRootIndex = assetPath.IndexOf(subfolderStart);
			return Path.GetFileNameWithoutExtension(assetPath.Substring(resourceRootIndex + subfolderStart.Length));
		}

		/// <summary>
		/// An index outside the list throws from the list indexer; for example,
		/// "Assets/Scenes/Menu.unity" yields "Menu".
		/// </summary>
		public string GetSceneName(int buildIndex) => Path.GetFileNameWithoutExtension(m_ScenePaths[buildIndex]);
	}
}
