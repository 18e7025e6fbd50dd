// Stand-in for Unity's rendering objects (UnityEngine.Shader, Material, MaterialPropertyBlock, Renderer, MeshRenderer, MeshFilter,
// Mesh, ReflectionProbe). Plain: no engine behind them, nothing is drawn; they keep their properties as data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        private Shader() { }

        /// <summary>
        /// Any name yields a new Shader, even one that matches no shader, whereas Unity's
        /// Shader.Find returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name ?? "", out int id)) s_Ids[name ?? ""] = id = s_Ids.Count + 1;
                return id;
            }
        }
    }

    // Property storage shared by Material and MaterialPropertyBlock.
    internal sealed class PropertyTable
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        internal void CopyFrom(PropertyTable o)
        {
            Clear();
            foreach (var kv in o.floats) floats[kv.Key] = kv.Value;
            foreach (var kv in o.vectors) vectors[kv.Key] = kv.Value;
            foreach (var kv in o.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in o.textures) textures[kv.Key] = kv.Value;
        }
        internal void Clear() { floats.Clear(); vectors.Clear(); colors.Clear(); textures.Clear(); }
        internal float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        internal Vector4 GetVector(int id) => vectors.TryGetValue(id, out var v) ? v : colors.TryGetValue(id, out var c) ? (Vector4)c : Vector4.zero;
        internal Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : vectors.TryGetValue(id, out var v) ? (Color)v : default;
        internal Texture GetTexture(int id) => textures.TryGetValue(id, out var t) ? t : null;
    }

    public class Material : Object
    {
        private static readonly int s_Color = Shader.PropertyToID("_Color");

        private readonly PropertyTable m_Props = new PropertyTable();

        /// <summary>
        /// The shader argument is ignored and only _Color starts set, to white, whereas a new Unity
        /// material takes its property defaults from its shader.
        /// </summary>
        public Material(Shader shader) { m_Props.colors[s_Color] = Color.white; }

        public Color color { get => GetColor(s_Color); set => SetColor(s_Color, value); }

        public float GetFloat(int nameID) => m_Props.GetFloat(nameID);
        public void SetFloat(int nameID, float value) => m_Props.floats[nameID] = value;
        public Vector4 GetVector(int nameID) => m_Props.GetVector(nameID);
        public Color GetColor(int nameID) => m_Props.GetColor(nameID);
        public void SetColor(int nameID, Color value) => m_Props.colors[nameID] = value;
        public Texture GetTexture(int nameID) => m_Props.GetTexture(nameID);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertyTable props = new PropertyTable();

        public MaterialPropertyBlock() { }

        public float GetFloat(int nameID) => props.GetFloat(nameID);
        public void SetFloat(int nameID, float value) => props.floats[nameID] = value;
        public Vector4 GetVector(int nameID) => props.GetVector(nameID);
        public void SetVector(int nameID, Vector4 value) => props.vectors[nameID] = value;
        public Color GetColor(int nameID) => props.GetColor(nameID);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => props.colors[nameID] = value;
        public Texture GetTexture(int nameID) => props.GetTexture(nameID);
        public void SetTexture(int nameID, Texture value) => props.textures[nameID] = value;
    }

    public sealed class Mesh : Object
    {
        [SerializeField] private Bounds m_Bounds;

        public Mesh() { }

        public Bounds bounds { get => m_Bounds; set => m_Bounds = value; }
    }

    // Plain: no per-renderer material instancing; `material` and `sharedMaterial` are the same slot.
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        [SerializeField] private bool m_HasBounds;
        [SerializeField] private Bounds m_Bounds;
        private readonly Dictionary<int, PropertyTable> m_Blocks = new Dictionary<int, PropertyTable>();

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
        }
        public Material material { get => sharedMaterial; set => sharedMaterial = value; }
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone(); }

        // Set bounds win; otherwise the MeshFilter's mesh bounds placed at the transform's position.
        public Bounds bounds
        {
            get
            {
                if (m_HasBounds) return m_Bounds;
                Mesh mesh = TryGetComponent(out MeshFilter filter) ? filter.sharedMesh : null;
                Bounds local = mesh is null ? default : mesh.bounds;
                // Rotation and scale are ignored here, whereas Unity's renderer bounds are the
                // world-space box of the transformed mesh; with no MeshFilter or mesh, the result
                // is a zero-size box at the transform's position.
                return new Bounds(transform.position + local.center, local.size);
            }
            set { m_Bounds = value; m_HasBounds = true; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (properties == null) { m_Blocks.Remove(materialIndex); return; }
            var t = new PropertyTable(); t.CopyFrom(properties.props); m_Blocks[materialIndex] = t;
        }
        public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
        {
            if (m_Blocks.TryGetValue(materialIndex, out var t)) properties.props.CopyFrom(t); else properties.props.Clear();
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh { get => m_Mesh; set => m_Mesh = value; }
        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }
    }

    public sealed class ReflectionProbe : Behaviour
    {
        private static int s_NextRenderId;

        public int RenderProbe() => RenderProbe(null);
        /// <summary>
        /// Nothing is rendered and targetTexture is ignored; the call only returns the next value
        /// of a counter shared by all probes, starting at 1.
        /// </summary>
        public int RenderProbe(RenderTexture targetTexture) => System.Threading.Interlocked.Increment(ref s_NextRenderId);
    }
}
