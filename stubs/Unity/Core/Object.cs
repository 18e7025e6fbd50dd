// Stand-in for Unity's base object (UnityEngine.Object). Not the real Unity: ids, names, a destroyed flag that makes `== null` true, and Instantiate/Destroy/Find over the stand-in's scenes.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        [NonSerialized] int m_InstanceID = Interlocked.Increment(ref s_NextId);
        [NonSerialized] string m_Name;
        [NonSerialized] internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;
        public int GetInstanceID() => m_InstanceID;

        internal static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => !IsNull(exists);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        internal Object ShallowClone()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = Interlocked.Increment(ref s_NextId);
            copy.m_Destroyed = false;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        public static void Destroy(Object obj) => Lifecycle.DestroyLater(obj);
        public static void DontDestroyOnLoad(Object target) => SceneManagement.SceneManager.MoveToDontDestroy(target);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Lifecycle.FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }
        public static Object FindObjectOfType(Type type, bool includeInactive)
        {
            foreach (var o in Lifecycle.FindAll(type, includeInactive)) return o;
            return null;
        }
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var list = new List<Object>(Lifecycle.FindAll(type, includeInactive));
            var result = (Object[])Array.CreateInstance(type, list.Count);
            list.CopyTo(result);
            return result;
        }
    }
}
