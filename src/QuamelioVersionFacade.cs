/*
 * Reads a version string from an asset named QuamelioVersionFacade in a Resources folder, loading
 * it again on every access.
 */
using UnityEngine;

namespace Quamelio {
	public class QuamelioVersionFacade : ScriptableObject {

		[SerializeField] private string m_Version;

		public static string version => Get().m_Version;

		public static QuamelioVersionFacade Get() => Resources.Load<QuamelioVersionFacade>(nameof(QuamelioVersionFacade));
	}
}
