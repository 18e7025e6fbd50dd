/*
 * Reads typed values from a dictionary tree without throwing. Each GetValue or GetList call looks
 * its key up in the current object, converts the value leniently, and on failure adds a
 * path-qualified message to m_Errors while leaving the out value at its default. Because every
 * call returns this, a whole record is read as one chain, with nested reads bracketed by
 * GetAndPushObject and PopObject. Afterwards the caller checks hasErrors and gets one report from
 * ComposeErrorMessage. Reset lets the same instance read another root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Quamelio {

	// A cursor over a MiniJSON object: reads values of the current object, pushes nested objects onto a stack
	// and pops back out. A missing or mistyped key records an error (with its path) and leaves the default.
	public class JsonDictParser {

		private IDictionary<string, object> m_Root;
		/// <summary>
		/// Each entry keeps its key as well as its object, so that PathOf can build the dotted path
		/// of an error.
		/// </summary>
		private readonly Stack<(string key, IDictionary<string, object> dict)> m_Stack = new Stack<(string, IDictionary<string, object>)>();
		private readonly List<string> m_Errors = new List<string>();

		public JsonDictParser(IDictionary<string, object> root) {
			m_Root = root;
		}

		public bool hasErrors => m_Errors.Count > 0;

		/// <summary>
		/// This is null when a pushed object was missing or mistyped, so every read under it
		/// reports as missing.
		/// </summary>
		private IDictionary<string, object> current => m_Stack.Count > 0 ? m_Stack.Peek().dict : m_Root;

		public JsonDictParser Reset(IDictionary<string, object> root) {
			m_Root = root;
			m_Stack.Clear();
			m_Errors.Clear();
			return this;
		}

		public JsonDictParser ClearErrors() {
			m_Errors.Clear();
			return this;
		}

		public JsonDictParser GetValue(string key, out int value) {
			value = default;
			if (!TryRead(key, out object raw)) {
				return this;
			}
			switch (raw) {
				case int i:
					value = i;
					break;
				// Whole numbers inside the int range are accepted from long or double. For example
				// 3.0 gives 3, but 3.5 or 3e10 records an error.
				case long l when l >= int.MinValue && l <= int.MaxValue:
					value = (int)l;
					break;
				case double d when Math.Floor(d) == d && d >= int.MinValue && d <= int.MaxValue:
					value = (int)d;
					break;
				default:
					AddError(key, "is not an integer", raw);
					break;
			}
			return this;
		}

		public JsonDictParser GetValue(string key, out bool value) {
			value = default;
			if (!TryRead(key, out object raw)) {
				return this;
			}
			switch (raw) {
				case bool b:
					value = b;
					break;
				// Numeric 0 and 1 count as booleans; any other number, such as 2, is an error.
				case int i when i == 0 || i == 1:
					value = i == 1;
					break;
				case long l when l == 0 || l == 1:
					value = l == 1;
					break;
				case double d when d == 0 || d == 1:
					value = d == 1;
					break;
				default:
					AddError(key, "is not a boolean", raw);
					break;
			}
			return this;
		}

		public JsonDictParser GetValue(string key, out string value) {
			value = default;
			if (!TryRead(key, out object raw)) {
				return this;
			}
			switch (raw) {
				// A JSON null leaves the string null without an error. The int and bool overloads
				// report null as an error instead.
				case null:
					break;
				case string s:
					value = s;
					break;
				case bool b:
					value = b ? "true" : "false";
					break;
				case double d:
					// The "R" format round-trips the double, and the invariant culture always
					// writes '.' as the decimal point.
					value = d.ToString("R", CultureInfo.InvariantCulture);
					break;
				// Other convertible scalars, such as long or int, are formatted with the invariant
				// culture.
				case IConvertible scalar:
					value = scalar.ToString(CultureInfo.InvariantCulture);
					break;
				default:
					AddError(key, "is not a scalar", raw);
					break;
			}
			return this;
		}

		public JsonDictParser GetAndPushObject(string key, out IDictionary<string, object> obj) {
			obj = null;
			if (TryRead(key, out object raw)) {
				obj = raw as IDictionary<string, object>;
				if (obj == null) {
					AddError(key, "is not an object", raw);
				}
			}
			// Pushed even when missing, so that the reads below it and the PopObject after them stay paired.
			m_Stack.Push((key, obj));
			return this;
		}

		/// <summary>
		/// Unlike GetAndPushObject, a missing key is not an error here and nothing is pushed. Call
		/// PopObject only when this returns true; a mistyped value still records an error.
		/// </summary>
		public bool TryGetAndPushObject(string key, out IDictionary<string, object> obj) {
			obj = null;
			if (current == null || !current.TryGetValue(key, out object raw)) {
				return false;
			}
			obj = raw as IDictionary<string, object>;
			if (obj == null) {
				AddError(key, "is not an object", raw);
				return false;
			}
			m_Stack.Push((key, obj));
			return true;
		}

		public JsonDictParser PopObject() {
			// Popping an empty stack is ignored, so an extra PopObject does nothing.
			if (m_Stack.Count > 0) {
				m_Stack.Pop();
			}
			return this;
		}

		public JsonDictParser GetList(string key, out IList<object> list) {
			list = null;
			if (TryRead(key, out object raw)) {
				list = raw as IList<object>;
				if (list == null) {
					AddError(key, "is not a list", raw);
				}
			}
			return this;
		}

		public string ComposeErrorMessage() {
			if (m_Errors.Count == 0) {
				return null;
			}
			var builder = new StringBuilder("Unexpected JSON response:");
			foreach (var error in m_Errors) {
				builder.Append('\n').Append(error);
			}
			return builder.ToString();
		}

		private bool TryRead(string key, out object raw) {
			raw = null;
			var dict = current;
			// Every failed lookup records an error, including every lookup while the current
			// object is null.
			if (dict == null || !dict.TryGetValue(key, out raw)) {
				m_Errors.Add($"'{PathOf(key)}' is missing");
				return false;
			}
			return true;
		}

		private void AddError(string key, string problem, object raw) {
			m_Errors.Add($"'{PathOf(key)}' {problem} ({(raw == null ? "null" : raw.GetType().Name)})");
		}

		private string PathOf(string key) {
			var keys = new List<string>();
			// Stack enumerates from the top down, so inserting at 0 puts the keys root-first. For
			// example, after pushing "car" and then "door", the key "width" gives
			// "car.door.width".
			foreach (var entry in m_Stack) {
				keys.Insert(0, entry.key);
			}
			keys.Add(key);
			return string.Join(".", keys);
		}
	}
}
