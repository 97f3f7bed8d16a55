// Stand-in for UnityEngine's Material, Shader and MaterialPropertyBlock (plain .NET; properties kept in dictionaries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class PropertyStore
    {
        public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
        public readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        public readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();
        public readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        public readonly Dictionary<int, Vector4[]> VectorArrays = new Dictionary<int, Vector4[]>();

        public void CopyFrom(PropertyStore o)
        {
            foreach (var kv in o.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in o.Ints) Ints[kv.Key] = kv.Value;
            foreach (var kv in o.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in o.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in o.Textures) Textures[kv.Key] = kv.Value;
            foreach (var kv in o.VectorArrays) VectorArrays[kv.Key] = (Vector4[])kv.Value.Clone();
        }
        public void Clear()
        {
            Floats.Clear(); Ints.Clear(); Colors.Clear(); Vectors.Clear(); Textures.Clear(); VectorArrays.Clear();
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal static readonly PropertyStore s_Globals = new PropertyStore();

        private Shader(string name) { this.name = name; }
        /// <summary>
        /// Find makes a shader for any non-null name in this stub, unlike Unity, which returns null
        /// when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader(name);
                return s;
            }
        }
        /// <summary>
        /// Fixed at true in this stub; Unity reports whether the shader can run on the current
        /// graphics device.
        /// </summary>
        public bool isSupported => true;
        /// <summary>
        /// Settable in this stub, while Unity's Shader.renderQueue is read-only.
        /// </summary>
        public int renderQueue { get; set; } = 2000;
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name ?? string.Empty, out int id)) s_Ids[name ?? string.Empty] = id = s_Ids.Count + 1;
                return id;
            }
        }
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals.Vectors[PropertyToID(name)] = value;
        public static void SetGlobalVector(int id, Vector4 value) => s_Globals.Vectors[id] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_Globals.Textures[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int id, Texture value) => s_Globals.Textures[id] = value;
    }

    public class Material : Object
    {
        private readonly PropertyStore m_Props = new PropertyStore();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();
        private int m_RenderQueue = -1;
        private static readonly int s_Color = Shader.PropertyToID("_Color");
        private static readonly int s_MainTex = Shader.PropertyToID("_MainTex");

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader; name = source.name; m_RenderQueue = source.m_RenderQueue;
            m_Props.CopyFrom(source.m_Props);
            foreach (string k in source.m_Keywords) m_Keywords.Add(k);
        }

        public Shader shader { get; set; }
        public int renderQueue { get => m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); set => m_RenderQueue = value; }
        public Color color { get => GetColor(s_Color); set => SetColor(s_Color, value); }
        public Texture mainTexture { get => GetTexture(s_MainTex); set => SetTexture(s_MainTex, value); }

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// HasProperty always gives true in this stub, unlike Unity, which checks whether the
        /// material's shader declares the property.
        /// </summary>
        public bool HasProperty(int id) => true;

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => m_Props.Floats[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => m_Props.Floats.TryGetValue(id, out float v) ? v : (m_Props.Ints.TryGetValue(id, out int i) ? i : 0f);
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int id, int value) => m_Props.Ints[id] = value;
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int id) => m_Props.Ints.TryGetValue(id, out int v) ? v : (int)(m_Props.Floats.TryGetValue(id, out float f) ? f : 0f);
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int id, Color value) => m_Props.Colors[id] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int id) => m_Props.Colors.TryGetValue(id, out Color v) ? v : (m_Props.Vectors.TryGetValue(id, out Vector4 w) ? (Color)w : (id == s_Color ? Color.white : default(Color)));
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int id, Vector4 value) => m_Props.Vectors[id] = value;
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int id) => m_Props.Vectors.TryGetValue(id, out Vector4 v) ? v : (m_Props.Colors.TryGetValue(id, out Color c) ? (Vector4)c : Vector4.zero);
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => m_Props.Textures[id] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => m_Props.Textures.TryGetValue(id, out Texture v) ? v : null;
        public void SetVectorArray(string name, Vector4[] values) => m_Props.VectorArrays[Shader.PropertyToID(name)] = (Vector4[])values.Clone();
        public void SetVectorArray(int id, Vector4[] values) => m_Props.VectorArrays[id] = (Vector4[])values.Clone();
        public void SetVectorArray(string name, List<Vector4> values) => m_Props.VectorArrays[Shader.PropertyToID(name)] = values.ToArray();
        public void SetVectorArray(int id, List<Vector4> values) => m_Props.VectorArrays[id] = values.ToArray();

        private static int StId(int id, string name) => Shader.PropertyToID(name + "_ST#" + id);
        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int id, Vector2 value) { Vector4 st = GetST(id); m_Props.Vectors[StId(id, "")] = new Vector4(st.x, st.y, value.x, value.y); }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int id) { Vector4 st = GetST(id); return new Vector2(st.z, st.w); }
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int id, Vector2 value) { Vector4 st = GetST(id); m_Props.Vectors[StId(id, "")] = new Vector4(value.x, value.y, st.z, st.w); }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int id) { Vector4 st = GetST(id); return new Vector2(st.x, st.y); }
        private Vector4 GetST(int id) => m_Props.Vectors.TryGetValue(StId(id, ""), out Vector4 v) ? v : new Vector4(1f, 1f, 0f, 0f);
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly PropertyStore m_Props = new PropertyStore();
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.m_Props.CopyFrom(m_Props); return b; }
        internal void CopyFrom(MaterialPropertyBlock o) => m_Props.CopyFrom(o.m_Props);
        public void Clear() => m_Props.Clear();
        public void SetFloat(string name, float value) => m_Props.Floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => m_Props.Floats[id] = value;
        public void SetInt(string name, int value) => m_Props.Ints[Shader.PropertyToID(name)] = value;
        public void SetInt(int id, int value) => m_Props.Ints[id] = value;
        public void SetColor(string name, Color value) => m_Props.Colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => m_Props.Colors[id] = value;
        public void SetVector(string name, Vector4 value) => m_Props.Vectors[Shader.PropertyToID(name)] = value;
        public void SetVector(int id, Vector4 value) => m_Props.Vectors[id] = value;
        public void SetTexture(string name, Texture value) => m_Props.Textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => m_Props.Textures[id] = value;
        public void SetVectorArray(string name, Vector4[] values) => m_Props.VectorArrays[Shader.PropertyToID(name)] = (Vector4[])values.Clone();
        public void SetVectorArray(int id, Vector4[] values) => m_Props.VectorArrays[id] = (Vector4[])values.Clone();
        public void SetVectorArray(string name, List<Vector4> values) => m_Props.VectorArrays[Shader.PropertyToID(name)] = values.ToArray();
        public void SetVectorArray(int id, List<Vector4> values) => m_Props.VectorArrays[id] = values.ToArray();
    }
}
