// Stand-in for Unity's GameObject (UnityEngine.GameObject). Not the real Unity: a named node holding a Transform and components, with active state, layer and component lookup.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal SceneData m_RootScene; // set on root objects only
        [NonSerialized] int m_Layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, false) { }
        public GameObject(string name, params Type[] components) : this(name, true, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool register, bool rect)
        {
            this.name = name;
            m_Transform = (Transform)Lifecycle.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            m_Components.Add(m_Transform);
            if (register) SceneManager.AttachNew(this);
        }

        public Transform transform => m_Transform;
        /// <summary>
        /// This stub stores any int, whereas Unity accepts only layers 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy);
        internal SceneData sceneData => m_Transform.root.m_GameObject.m_RootScene;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => Lifecycle.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in Descendants(this, includeInactive))
                foreach (var c in go.m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (var go in Descendants(this, includeInactive))
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (var go in Descendants(this, includeInactive))
                foreach (var c in go.m_Components) if (c is T t) results.Add(t);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            foreach (var go in Descendants(this, includeInactive))
                foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        // Depth-first, parents before children; inactive objects (and their children) skipped unless includeInactive.
        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return go;
            foreach (var child in go.m_Transform.m_Children.ToArray())
                foreach (var d in Descendants(child.m_GameObject, includeInactive)) yield return d;
        }

        // A name, or a path "a/b/c" matched upward from the object ("/a/b" anchors at a root); active objects only.
        public static GameObject Find(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var root in SceneManager.AllRoots())
                foreach (var go in Descendants(root, false))
                {
                    var t = go.m_Transform;
                    int i = parts.Length - 1;
                    for (; i >= 0 && t != null && t.m_GameObject.name == parts[i]; i--) t = t.m_Parent;
                    if (i < 0 && (!rooted || t == null)) return go;
                }
            return null;
        }
    }
}
