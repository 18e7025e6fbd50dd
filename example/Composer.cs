// The start: does the Unity player's part. Composer: builds a scene's objects in code, fills the widget fields a scene
// would have wired, and runs the [AutoFindComponent] validators once the scene is composed (the editor's part).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Quamelio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Velvavan.Example
{
    public static class Composer
    {
        /// <summary>
        /// DeclaredOnly returns one class's own fields, so FindField and the field walks below
        /// climb BaseType themselves; this is how private fields of base classes are found.
        /// </summary>
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Type[] WidgetTypes = { typeof(Button), typeof(Toggle), typeof(TMP_InputField), typeof(TMP_Text), typeof(TMP_Dropdown),
            typeof(Slider), typeof(Image), typeof(ScrollRect), typeof(ToggleGroup), typeof(CanvasGroup), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
        /// <summary>
        /// Every Node made while a build runs, so Compose can find the roots afterwards.
        /// </summary>
        static readonly List<GameObject> s_Created = new();

        /// Runs a scene's build code, then fills the widget fields and runs the validators over what it made.
        public static void Compose(Action build)
        {
            s_Created.Clear();
            build();
            // Only parentless objects: GetComponentsInChildren from each root already covers the
            // rest, and starting from every object would visit children more than once.
            var roots = s_Created.Where(go => go.transform.parent == null).ToList();
            // This list is taken before filling, so the widget children FillWidgets creates are
            // not filled in turn.
            foreach (var c in ComponentsUnder(roots)) FillWidgets(c);
            // The list is taken again, so the validators also run over the filled widgets. They
            // run only after every field of every component is filled.
            foreach (var c in ComponentsUnder(roots)) Validate(c);
            // Cleared again so the list does not keep the scene's objects alive between
            // compositions.
            s_Created.Clear();
        }

        /// An object of the scene being composed; under a RectTransform (or asked to) it is a UI object with a RectTransform.
        public static GameObject Node(string name, GameObject parent = null, bool active = true, bool rect = false)
        {
            // && binds tighter than ||: a RectTransform is used when asked for, or when the parent
            // already has one.
            var go = rect || parent != null && parent.transform is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // worldPositionStays false keeps the new object's local position, rotation and scale
            // as created.
            if (parent != null) go.transform.SetParent(parent.transform, false);
            if (!active) go.SetActive(false);
            s_Created.Add(go);
            return go;
        }

        public static GameObject Node(string name, Component parent, bool active = true) => Node(name, parent.gameObject, active);

        public static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        /// A page: its own object with a CanvasGroup (hidden unless visible) and the page component.
        public static T Page<T>(Component parent = null, bool visible = false) where T : Component
        {
            var go = Node(typeof(T).Name, parent != null ? parent.gameObject : null, rect: true);
            var group = go.AddComponent<CanvasGroup>();
            group.alpha = visible ? 1f : 0f;
            group.interactable = visible;
            group.blocksRaycasts = visible;
            return go.AddComponent<T>();
        }

        /// A widget made by hand: a child named after the owner's field, with the component, set into that field.
        public static T Widget<T>(Component owner, string field) where T : Component
        {
            var widget = AddComponent(Node(field, owner.gameObject, rect: true), typeof(T));
            Set(owner, field, widget);
            return (T)widget;
        }

        /// Sets a field (private ones and those of base classes too) by name.
        public static void Set(object target, string field, object value) => FindField(target.GetType(), field).SetValue(target, value);

        public static T Get<T>(object target, string field) => (T)FindField(target.GetType(), field).GetValue(target);

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, Declared);
                if (f != null) return f;
            }
            // Thrown only when no class in the chain declares the name, so a mistyped field name
            // fails loudly instead of being skipped.
            throw new MissingFieldException(type.Name, name);
        }

        static List<Component> ComponentsUnder(List<GameObject> roots)
        {
            var all = new List<Component>();
            foreach (var root in roots)
            {
                var list = new List<Component>();
                root.GetComponentsInChildren(true, list);
                all.AddRange(list);
            }
            return all;
        }

        // Serialized fields of the project's own classes (the engine's own classes keep what they have).
        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // The walk stops at the first engine class, so fields declared in UnityEngine types
            // are never touched.
            for (var t = type; t != null && t.Assembly != typeof(UnityEngine.Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    if (!f.IsInitOnly && (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(SerializeField), false)))
                        yield return f;
        }

        /// <summary>
        /// A destroyed UnityEngine.Object is not a C# null, but Unity's overloaded == makes it
        /// equal null; both count as unset.
        /// </summary>
        static bool IsUnset(object value) => value == null || value is UnityEngine.Object o && o == null;

        // What the scene would hold: each unset widget field gets a child named after it with that component;
        // arrays and lists are never null after Unity loads a scene.
        static void FillWidgets(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                // A field already set by the build code is kept.
                if (!IsUnset(f.GetValue(c))) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                else if (WidgetTypes.Contains(f.FieldType) && !f.IsDefined(typeof(QuamelioValidateAttribute), true))
                {
                    // A field whose name contains "Mobile" gets an inactive child, so only the
                    // Desktop widgets are live.
                    var child = Node(f.Name, c.gameObject, active: !f.Name.Contains("Mobile"), rect: true); // the Desktop layout runs here
                    object value = f.FieldType == typeof(GameObject) ? child
                        : f.FieldType == typeof(Transform) ? child.transform
                        : AddComponent(child, f.FieldType);
                    f.SetValue(c, value);
                }
            }
        }

        /// The editor's part: each validating attribute (AutoFindComponent…) fills its field.
        static void Validate(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(UnityEngine.Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                    foreach (QuamelioValidateAttribute a in f.GetCustomAttributes(typeof(QuamelioValidateAttribute), true))
                        a.Validate(c, f);
        }

        public static Component AddComponent(GameObject go, Type type)
        {
            // Any abstract type gets a TextMeshProUGUI, because AddComponent cannot add an
            // abstract type.
            if (type.IsAbstract) type = typeof(TextMeshProUGUI); // TMP_Text: the UI text
            return go.AddComponent(type);
        }
    }
}
