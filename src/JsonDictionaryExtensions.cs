using System.Collections.Generic;

namespace Quamelio {

	public static class JsonDictionaryExtensions {

		// The value under key as a JSON object (or list) of type T; false when missing or of another type.
		public static bool TryGetJsonObject<T>(this IDictionary<string, object> dict, string key, out T value) {
			return dict.TryGetJsonValue(key, out value);
		}

		// The value under key as a JSON scalar of type T; false when missing or of another type.
		public static bool TryGetJsonValue<T>(this IDictionary<string, object> dict, string key, out T value) {
			if (dict != null && dict.TryGetValue(key, out object raw) && raw is T typed) {
				value = typed;
				return true;
			}
			value = default;
			return false;
		}
	}
}
