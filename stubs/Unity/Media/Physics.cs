// Stand-in for Unity's physics queries (UnityEngine.Physics, Collider, MeshCollider, RaycastHit). Plain: nothing is simulated;
// a raycast returns the colliders the host says are under the pointer (Host.SetPointerHits), in that order, whatever the ray.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_SharedMesh;

        public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }
    }

    public struct RaycastHit
    {
        private Collider m_Collider;

        internal RaycastHit(Collider collider) { m_Collider = collider; }

        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private static Collider[] s_Hits = Array.Empty<Collider>();

        // Host side: the colliders under the pointer, nearest first.
        internal static void StandInSetHits(Collider[] hits) { s_Hits = hits == null ? Array.Empty<Collider>() : (Collider[])hits.Clone(); }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            var result = new List<RaycastHit>();
            foreach (var c in s_Hits)
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((DefaultRaycastLayers & (1 << c.gameObject.layer)) == 0) continue;
                result.Add(new RaycastHit(c));
            }
            return result.ToArray();
        }
    }
}
