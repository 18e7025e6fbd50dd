// Stand-in for Unity's Transform and RectTransform. Not the real Unity: parent, ordered children and
// positions as plain data (world position = parent's position + local; world rotation = local rotation; no scaling math).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        protected Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
        public Quaternion rotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 position
        {
            get { var p = m_Parent == null ? default : m_Parent.position; return new Vector3(p.x + m_LocalPosition.x, p.y + m_LocalPosition.y, p.z + m_LocalPosition.z); }
            set { var p = m_Parent == null ? default : m_Parent.position; m_LocalPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z); }
        }
        /// <summary>
        /// This only subtracts this transform's world position. Unity's InverseTransformPoint also
        /// undoes the rotation and scale, so the two agree only for an unrotated transform with
        /// unit scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = this.position;
            return new Vector3(position.x - p.x, position.y - p.y, position.z - p.z);
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        /// <summary>
        /// This is internal here, while Unity's Transform.root is public, so code outside this
        /// assembly cannot read it.
        /// </summary>
        internal Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

        public Transform Find(string n)
        {
            var cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                cur = cur.m_Children.Find(c => c.m_GameObject.name == part);
                if (cur == null) return null;
            }
            return cur;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            for (var t = p; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("Cannot make '" + name + "' a child of itself or of its own descendant."); return; }
            var go = m_GameObject;
            var world = position;
            var scene = go.sceneData;
            Siblings().Remove(Self());
            m_Parent = p;
            go.m_RootScene = null;
            if (p != null) p.m_Children.Add(this);
            else if (scene != null) { scene.roots.Add(go); go.m_RootScene = scene; }
            if (worldPositionStays) position = world;
            Lifecycle.Refresh(go); // active state may change, or the object may leave a scene being composed
        }

        // The list this transform is ordered in: its parent's children, or its scene's root objects (as transforms).
        IList Siblings() => m_Parent != null ? (IList)m_Parent.m_Children : (IList)(m_GameObject.m_RootScene?.roots ?? new List<GameObject>());
        object Self() => m_Parent != null ? this : (object)m_GameObject;
        public int GetSiblingIndex() => Siblings().IndexOf(Self());
        public void SetSiblingIndex(int index)
        {
            var list = Siblings();
            var self = Self();
            if (!list.Contains(self)) return;
            list.Remove(self);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), self);
        }

        internal void CopyPose(Transform from)
        {
            m_LocalPosition = from.m_LocalPosition; m_LocalRotation = from.m_LocalRotation; m_LocalScale = from.m_LocalScale;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;

        RectTransform() { }

        // Plain data: anchoredPosition is the x/y of localPosition.
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        // Anchors and pivot at the centre (as Unity's default): size = sizeDelta, placed around the pivot.
        public Rect rect => new Rect(-0.5f * m_SizeDelta.x, -0.5f * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);
    }
}
