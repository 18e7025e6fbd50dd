// Stand-in for Unity's object lifecycle (no public Unity type). Not the real Unity: sends Awake/OnEnable/Start/Update/LateUpdate/
// FixedUpdate/OnGUI/OnDisable/OnDestroy/OnApplicationQuit by reflection (most-derived declaration, private ones of base classes too),
// creates components, and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit;
            public bool ticks;
        }

        static readonly ConcurrentDictionary<Type, Messages> s_Messages = new ConcurrentDictionary<Type, Messages>();
        static readonly List<Component> s_Ticking = new List<Component>();      // enabled components with Update/LateUpdate/FixedUpdate/OnGUI
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();

        internal static Messages Get(Type type) => s_Messages.GetOrAdd(type, t =>
        {
            MethodInfo Find(string name)
            {
                for (var k = t; k != null && k != typeof(Object); k = k.BaseType)
                {
                    var m = k.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (m != null && !m.IsGenericMethodDefinition) return m;
                }
                return null;
            }
            var r = new Messages
            {
                Awake = Find("Awake"), OnEnable = Find("OnEnable"), Start = Find("Start"), Update = Find("Update"),
                LateUpdate = Find("LateUpdate"), FixedUpdate = Find("FixedUpdate"), OnGUI = Find("OnGUI"), OnDisable = Find("OnDisable"),
                OnDestroy = Find("OnDestroy"), OnApplicationQuit = Find("OnApplicationQuit"),
            };
            r.ticks = r.Update != null || r.LateUpdate != null || r.FixedUpdate != null || r.OnGUI != null;
            return r;
        });

        internal static object Call(object target, MethodInfo m)
        {
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        // ---- creation ----
        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = go;
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?? throw new ArgumentException(type + " has no parameterless constructor");
            try { ctor.Invoke(c, null); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent needs a Component type, got " + type);
            if (type.IsAbstract) { Debug.LogError("AddComponent: '" + type.Name + "' is abstract."); return null; }
            if (typeof(Transform).IsAssignableFrom(type))
                return type == typeof(RectTransform) && !(go.m_Transform is RectTransform) ? ReplaceTransform(go) : go.m_Transform;
            // Only the first type of each RequireComponent (m_Type0) is added here, unlike Unity,
            // which adds every type the attribute names.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
            var c = CreateComponent(go, type);
            go.m_Components.Add(c);
            RefreshComponent(c);
            return c;
        }

        static Transform ReplaceTransform(GameObject go)
        {
            var old = go.m_Transform;
            var rt = (RectTransform)CreateComponent(go, typeof(RectTransform));
            rt.CopyPose(old);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            foreach (var child in old.m_Children) { child.m_Parent = rt; rt.m_Children.Add(child); }
            go.m_Components[0] = rt;
            go.m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        internal static ScriptableObject CreateScriptableObject(Type type, ScriptableObject copyFrom)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("ScriptableObject.CreateInstance: '" + type + "' is not a concrete ScriptableObject type.");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            if (copyFrom != null)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [copyFrom] = so };
                Cloner.CopyFields(copyFrom, so, map, 0);
                so.name = copyFrom.name + "(Clone)";
            }
            s_ScriptableObjects.Add(so);
            var m = Get(type);
            Call(so, m.Awake);
            so.m_SOEnabled = true;
            Call(so, m.OnEnable);
            return so;
        }

        // ---- enable / disable ----
        static bool Deferred(GameObject go) => go.sceneData?.composing == true;

        // Brings every component under go in line with its active state: Awake + OnEnable, or OnDisable.
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed || Deferred(go)) return;
            foreach (var g in GameObject.Descendants(go, true))
                foreach (var c in g.m_Components.ToArray()) RefreshComponent(c);
        }

        internal static void RefreshComponent(Component c)
        {
            var go = c.m_GameObject;
            if (c.m_Destroyed || c is Transform || Deferred(go)) return;
            if (go.activeInHierarchy && c.enabledForMessages) Wake(c);
            else Sleep(c);
        }

        static void Wake(Component c)
        {
            var go = c.m_GameObject;
            var m = Get(c.GetType());
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, m.Awake);
                if (c.m_Destroyed || !go.activeInHierarchy || !c.enabledForMessages) return;
            }
            if (c.m_OnEnableCalled) return;
            c.m_OnEnableCalled = true;
            if (m.ticks) s_Ticking.Add(c);
            if (!c.m_Started) s_PendingStart.Add(c);
            Call(c, m.OnEnable);
        }

        static void Sleep(Component c)
        {
            if (c is MonoBehaviour mb && !c.m_GameObject.activeInHierarchy) Coroutines.StopAll(mb);
            if (!c.m_OnEnableCalled) return;
            c.m_OnEnableCalled = false;
            s_Ticking.Remove(c);
            Call(c, Get(c.GetType()).OnDisable);
        }

        // ---- the frame's message phases ----
        internal static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var c in batch)
                {
                    if (c.m_Destroyed || c.m_Started || !c.m_OnEnableCalled) continue;
                    c.m_Started = true;
                    if (Call(c, Get(c.GetType()).Start) is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }
        }

        internal static void RunTick(Func<Messages, MethodInfo> pick)
        {
            foreach (var c in s_Ticking.ToArray())
                if (c.m_OnEnableCalled && c.m_Started && !c.m_Destroyed) Call(c, pick(Get(c.GetType())));
        }

        // ---- destruction ----
        internal static void DestroyLater(Object obj)
        {
            if (!Object.IsNull(obj) && !s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        internal static void FlushDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t: Debug.LogError("Destroying the Transform of '" + t.name + "' is not permitted; destroy the GameObject instead."); break;
                case Component c:
                    c.m_Destroyed = true;
                    if (c.m_OnEnableCalled) { c.m_OnEnableCalled = false; s_Ticking.Remove(c); Call(c, Get(c.GetType()).OnDisable); }
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    if (c.m_Awoken) Call(c, Get(c.GetType()).OnDestroy);
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    so.m_Destroyed = true;
                    if (so.m_SOEnabled) { so.m_SOEnabled = false; Call(so, Get(so.GetType()).OnDisable); }
                    Call(so, Get(so.GetType()).OnDestroy);
                    s_ScriptableObjects.Remove(so);
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>(GameObject.Descendants(go, true));
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
                    if (c.m_OnEnableCalled) { c.m_OnEnableCalled = false; s_Ticking.Remove(c); Call(c, Get(c.GetType()).OnDisable); }
                }
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    c.m_Destroyed = true;
                    if (c.m_Awoken && !(c is Transform)) Call(c, Get(c.GetType()).OnDestroy);
                }
            var t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else go.m_RootScene?.roots.Remove(go);
            foreach (var g in all) g.m_Destroyed = true;
        }

        // ---- lookup over loaded scenes, DontDestroyOnLoad objects and live ScriptableObjects ----
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (var so in s_ScriptableObjects.ToArray())
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
            foreach (var root in SceneManager.AllRoots())
                foreach (var go in GameObject.Descendants(root, includeInactive))
                {
                    if (type.IsInstanceOfType(go)) yield return go;
                    foreach (var c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
        }

        // Quits the running player: OnApplicationQuit, then every object and ScriptableObject is destroyed.
        internal static void ResetWorld()
        {
            var roots = new List<GameObject>(SceneManager.AllRoots());
            foreach (var root in roots)
                foreach (var go in GameObject.Descendants(root, true))
                    foreach (var c in go.m_Components.ToArray())
                        if (c.m_OnEnableCalled) Call(c, Get(c.GetType()).OnApplicationQuit);
            foreach (var root in roots) DestroyNow(root);
            foreach (var so in s_ScriptableObjects.ToArray()) DestroyNow(so);
            s_ScriptableObjects.Clear();
            s_Ticking.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
        }
    }
}
