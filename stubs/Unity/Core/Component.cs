// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject. Not the real Unity: components live on a stand-in GameObject and get their messages from the stand-in's player loop.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal bool m_Awoken, m_OnEnableCalled, m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;
        internal override string GetName() => m_GameObject?.name;
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; }
        internal virtual bool enabledForMessages => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t) => m_GameObject.GetComponentsInChildren(t, false);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (m_GameObject != null) Lifecycle.RefreshComponent(this); }
        }
        internal override bool enabledForMessages => m_Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// This stub gives StartCoroutine only an IEnumerator overload and StopCoroutine only a
        /// Coroutine overload. Unity's MonoBehaviour also has string overloads, StopAllCoroutines,
        /// Invoke and more.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.m_Done = true; }
    }

    public class ScriptableObject : Object
    {
        [NonSerialized] internal bool m_SOEnabled;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) => Lifecycle.CreateScriptableObject(type, null);
    }
}
