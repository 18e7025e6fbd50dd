// Stand-in for Unity's layers (UnityEngine.LayerMask). Not the real Unity: a fixed table of the layer names the project uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5,
            ["BackMask"] = 8, ["LeftMask"] = 9, ["RightMask"] = 10, ["FloorMask"] = 11, ["CeilingMask"] = 12,
        };

        [SerializeField] private int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        /// <summary>
        /// Unity also converts a LayerMask back to an int implicitly and offers LayerToName; this
        /// stub has neither.
        /// </summary>
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName) => layerName != null && s_Layers.TryGetValue(layerName, out int l) ? l : -1;
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var name in layerNames ?? Array.Empty<string>())
            {
                int l = NameToLayer(name);
                if (l != -1) mask |= 1 << l;
            }
            return mask;
        }
    }
}
