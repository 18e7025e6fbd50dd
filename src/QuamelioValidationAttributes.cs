/*
 * Holds attributes built on QuamelioValidateAttribute. AutoFindComponentAttribute fills an empty
 * Component-typed field, which can be a single reference, an array or a List<>. It searches the
 * owner's own object, its ancestors, its children or descendants, or the whole scene, depending on
 * the mode. The search honors the include-inactive flag and skips transforms carrying the
 * exclusion component. When nothing is found, the field is left as it was and an error is logged
 * if requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Quamelio
{
	public class AutoFindAssetAttribute : QuamelioValidateAttribute
	{
		private string m_AssetPathOrSearchKeyword;

		public AutoFindAssetAttribute(string assetPathOrSearchKeyword = null)
		{
			m_AssetPathOrSearchKeyword = assetPathOrSearchKeyword;
		}

		public override void Validate(object caller, FieldInfo field)
		{
			DoValidate(caller, field, m_AssetPathOrSearchKeyword);
		}

		private void DoValidate(object caller, FieldInfo field, string assetPathOrSearchKeyword)
		{
		}
	}

	public class AutoFindComponentAttribute : QuamelioValidateAttribute
	{
		private AutoFindMode m_SearchMode;
		private bool m_IncludeInactive;
		private Type m_ExcludeByComponent;
		private bool m_SearchWithinPrefabInstance;
		private bool m_SearchWithinPrefabStage;
		private bool m_ErrorIfNotFound;

		/// <summary>
		/// FinderMode and Mode read and write the same field, so named attribute arguments may use
		/// either.
		/// </summary>
		public AutoFindMode FinderMode { get => m_SearchMode; set => m_SearchMode = value; }
		public AutoFindMode Mode { get => m_SearchMode; set => m_SearchMode = value; }
		public bool IncludeInactive { get => m_IncludeInactive; set => m_IncludeInactive = value; }

		public AutoFindComponentAttribute(AutoFindMode searchMode = AutoFindMode.Self, bool includeInactive = false,
			Type excludeByComponent = null, bool searchWithinPrefabInstance = false,
			bool searchWithinPrefabStage = false, bool errorIfNotFound = true)
		{
			this.m_SearchMode = searchMode;
			this.m_IncludeInactive = includeInactive;
			this.m_ExcludeByComponent = excludeByComponent;
			this.m_SearchWithinPrefabInstance = searchWithinPrefabInstance;
			this.m_SearchWithinPrefabStage = searchWithinPrefabStage;
			this.m_ErrorIfNotFound = errorIfNotFound;
		}

		public override void Validate(object caller, FieldInfo field)
		{
			// Callers that are not Components, or are destroyed ones (Unity equality), are left
			// untouched.
			Component owner = caller as Component;
			if (owner == null)
				return;

			Type fieldType = field.FieldType;
			// Finds the element type: Collider[] and List<Collider> both give Collider. Any other
			// generic type, such as a HashSet, gets null and is treated as a single reference.
			Type elementType = fieldType.IsArray ? fieldType.GetElementType()
				: fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>) ? fieldType.GetGenericArguments()[0]
				: null;
			bool isCollection = elementType != null;
			Type searchType = elementType ?? fieldType;

			// An already assigned field is never overwritten, so a manual assignment always wins
			// over the search.
			if (IsSet(field.GetValue(caller), isCollection))
				return;

			List<Component> found = new List<Component>();
			Transform origin = owner.transform;
			switch (m_SearchMode)
			{
				case AutoFindMode.Self:
					AddMatches(origin, searchType, found);
					break;
				case AutoFindMode.Parent:
					// Walks every ancestor up to the root, nearest first. An ancestor whose own
					// active flag is off is skipped unless inactive objects are included.
					for (Transform parent = origin.parent; parent != null; parent = parent.parent)
						if (m_IncludeInactive || parent.gameObject.activeSelf)
							AddMatches(parent, searchType, found);
					break;
				case AutoFindMode.Child:
					foreach (Transform child in Children(origin))
						AddMatches(child, searchType, found);
					break;
				case AutoFindMode.GrandChildren:
					foreach (Transform child in Children(origin))
						foreach (Transform grandChild in Children(child))
							AddMatches(grandChild, searchType, found);
					break;
				case AutoFindMode.ChildRecurse:
					// Depth-first, parent before its children. Because Children filters first, an
					// inactive child excluded by the flag also hides its whole subtree.
					AddDescendants(origin, searchType, found);
					break;
				case AutoFindMode.GrandChildOfTopChild:
					foreach (Transform topChild in origin)
					{
						if (m_IncludeInactive || topChild.gameObject.activeSelf)
							foreach (Transform grandChild in Children(topChild))
								AddMatches(grandChild, searchType, found);
						break;
					}
					break;
				case AutoFindMode.Scene:
					// FindObjectsOfType needs a UnityEngine.Object type, so a non-Component search
					// type such as an interface falls back to scanning every MonoBehaviour and
					// filtering with IsInstanceOfType.
					Type findType = typeof(Component).IsAssignableFrom(searchType) ? searchType : typeof(MonoBehaviour);
					foreach (UnityEngine.Object sceneObject in UnityEngine.Object.FindObjectsOfType(findType, m_IncludeInactive))
						if (sceneObject is Component component && searchType.IsInstanceOfType(component) && !IsExcluded(component.transform))
							found.Add(component);
					break;
			}

			// With no match, the field keeps its empty value and the optional error names the
			// mode, type, field and owner.
			if (found.Count == 0)
			{
				if (m_ErrorIfNotFound)
					QuamelioLog.LogError($"AutoFindComponent ({m_SearchMode}) found no {searchType.Name} for {owner.GetType().Name}.{field.Name} on {owner.name}", owner);
				return;
			}

			if (fieldType.IsArray)
			{
				// Builds an array of exactly the found length. Three matches give a new
				// Collider[3] in search order.
				Array array = Array.CreateInstance(elementType, found.Count);
				for (int i = 0; i < found.Count; i++)
					array.SetValue(found[i], i);
				field.SetValue(caller, array);
			}
			else if (isCollection)
			{
				// Creates a fresh instance of the field's List<> type and replaces the field with
				// it, instead of adding to an existing list.
				IList list = (IList)Activator.CreateInstance(fieldType);
				foreach (Component component in found)
					list.Add(component);
				field.SetValue(caller, list);
			}
			else
			{
				// A single field takes the first match in search order: the nearest ancestor for
				// Parent, or the first matching GetComponents entry for Self.
				field.SetValue(caller, found[0]);
			}
		}

		// A field already set is left as it is: a single reference that isn't (Unity-)null, a collection with entries.
		private static bool IsSet(object current, bool isCollection)
		{
			if (isCollection)
				return current is ICollection collection && collection.Count > 0;
			// A destroyed Unity object compares equal to null, so a reference to one counts as
			// unset and is searched for again.
			if (current is UnityEngine.Object unityObject)
				return unityObject != null;
			return current != null;
		}

		// The children that count: all with includeInactive, otherwise only the active ones (active relative to the caller).
		private IEnumerable<Transform> Children(Transform parent)
		{
			// Uses activeSelf, the child's own flag, not whether its parents are active.
			foreach (Transform child in parent)
				if (m_IncludeInactive || child.gameObject.activeSelf)
					yield return child;
		}

		private void AddDescendants(Transform parent, Type searchType, List<Component> found)
		{
			foreach (Transform child in Children(parent))
			{
				AddMatches(child, searchType, found);
				AddDescendants(child, searchType, found);
			}
		}

		private void AddMatches(Transform target, Type searchType, List<Component> found)
		{
			// Exclusion only stops this transform's own components. In ChildRecurse its
			// descendants are still visited, because AddDescendants recurses regardless.
			if (IsExcluded(target))
				return;
			// Checking every component with IsInstanceOfType allows base classes and interfaces,
			// so one transform can add several matches.
			foreach (Component component in target.GetComponents<Component>())
				if (searchType.IsInstanceOfType(component))
					found.Add(component);
		}

		private bool IsExcluded(Transform target)
		{
			return m_ExcludeByComponent != null && target.GetComponent(m_ExcludeByComponent) != null;
		}
	}
}
