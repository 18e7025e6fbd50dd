// Stand-in for Unity's Instantiate cloning (no public Unity type). Not the real Unity: copies serialized fields (public or
// [SerializeField], not [NonSerialized]/static/const/readonly) of every component of a hierarchy, remapping references into the
// cloned hierarchy (also inside lists and arrays) and giving each UnityEvent a fresh instance without listeners.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go: return CloneHierarchy(go, parent, out _);
                case Component c:
                    CloneHierarchy(c.m_GameObject, parent, out var map);
                    return (Object)map[c];
                case ScriptableObject so: return Lifecycle.CreateScriptableObject(so.GetType(), so);
                default:
                    var copy = original.ShallowClone();
                    copy.name = original.name + "(Clone)";
                    return copy;
            }
        }

        static GameObject CloneHierarchy(GameObject source, Transform parent, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(source, map, pairs);
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, 0);
            root.name = source.name + "(Clone)";
            if (parent != null) { root.m_Transform.m_Parent = parent; parent.m_Children.Add(root.m_Transform); }
            else SceneManager.AttachNew(root);
            Lifecycle.Refresh(root);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name, false, src.m_Transform is RectTransform) { layer = src.layer };
            dst.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = dst;
            foreach (var c in src.m_Components)
            {
                var d = c is Transform ? dst.m_Transform : Lifecycle.CreateComponent(dst, c.GetType());
                if (!(c is Transform)) dst.m_Components.Add(d);
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cc = CloneTree(child.m_GameObject, map, pairs);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        // Serialized fields of a type, base classes first, stopping at UnityEngine.Object's own bookkeeping.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) yield return f;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out var v)) f.SetValue(dst, v);
        }

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
            && !(t.Namespace ?? "").StartsWith("System");

        internal static object NewInstance(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static bool TryCopy(object v, Type ft, Dictionary<object, object> map, int depth, out object result)
        {
            result = v;
            if (depth > MaxDepth) return false;
            if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (v != null && map.TryGetValue(v, out var mapped)) result = mapped;
                return true;
            }
            // Unity serializes a UnityEvent's persistent listeners, so a clone keeps the listeners
            // set in the inspector; here none of them survive.
            if (typeof(UnityEventBase).IsAssignableFrom(ft))
            {
                var et = v?.GetType() ?? ft;
                result = et.IsAbstract ? null : Activator.CreateInstance(et);
                return true;
            }
            // The copy keeps the value's runtime type, whereas Unity's serializer, outside
            // SerializeReference, copies only the fields of the declared type.
            if (v != null && v.GetType() != ft && !ft.IsValueType) ft = v.GetType();
            if (ft.IsArray && ft.GetArrayRank() == 1)
            {
                // A null array stays null here; Unity gives the clone an empty array.
                if (v == null) return true;
                var src = (Array)v;
                var arr = Array.CreateInstance(ft.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                {
                    if (!TryCopy(src.GetValue(i), ft.GetElementType(), map, depth + 1, out var e)) return false;
                    arr.SetValue(e, i);
                }
                result = arr;
                return true;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                // A null list stays null here; Unity gives the clone an empty list.
                if (v == null) return true;
                var et = ft.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(ft);
                foreach (var item in (IList)v)
                {
                    if (!TryCopy(item, et, map, depth + 1, out var e)) return false;
                    list.Add(e);
                }
                result = list;
                return true;
            }
            if (ft.IsValueType) return true;
            if (IsSerializableClass(ft))
            {
                // A null stays null here; Unity's serializer gives the clone a new instance with
                // default fields.
                if (v == null) return true;
                var copy = NewInstance(ft);
                CopyFields(v, copy, map, depth + 1);
                result = copy;
                return true;
            }
            // Stand-in data classes of this assembly (AnimationCurve, RectOffset, …) are shared, other types are left alone.
            return ft.Assembly == typeof(Object).Assembly;
        }
    }
}
