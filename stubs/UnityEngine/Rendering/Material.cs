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
        public readonly Dictionary<int, Matrix4x4> Matrices = new Dictionary<int, Matrix4x4>();
        public readonly Dictionary<int, float[]> FloatArrays = new Dictionary<int, float[]>();
        public readonly Dictionary<int, Vector4[]> VectorArrays = new Dictionary<int, Vector4[]>();

        public void CopyFrom(PropertyStore o)
        {
            foreach (var kv in o.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in o.Ints) Ints[kv.Key] = kv.Value;
            foreach (var kv in o.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in o.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in o.Textures) Textures[kv.Key] = kv.Value;
            foreach (var kv in o.Matrices) Matrices[kv.Key] = kv.Value;
            foreach (var kv in o.FloatArrays) FloatArrays[kv.Key] = (float[])kv.Value.Clone();
            foreach (var kv in o.VectorArrays) VectorArrays[kv.Key] = (Vector4[])kv.Value.Clone();
        }
        public void Clear()
        {
            Floats.Clear(); Ints.Clear(); Colors.Clear(); Vectors.Clear(); Textures.Clear(); Matrices.Clear(); FloatArrays.Clear(); VectorArrays.Clear();
        }
        public bool Has(int id) => Floats.ContainsKey(id) || Ints.ContainsKey(id) || Colors.ContainsKey(id) || Vectors.ContainsKey(id)
            || Textures.ContainsKey(id) || Matrices.ContainsKey(id) || FloatArrays.ContainsKey(id) || VectorArrays.ContainsKey(id);
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal static readonly PropertyStore s_Globals = new PropertyStore();

        private Shader(string name) { this.name = name; }
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out Shader s)) s_Shaders[name] = s = new Shader(name);
                return s;
            }
        }
        public bool isSupported => true;
        public int renderQueue { get; set; } = 2000;
        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name ?? string.Empty, out int id)) s_Ids[name ?? string.Empty] = id = s_Ids.Count + 1;
                return id;
            }
        }
        public static void SetGlobalFloat(string name, float value) => s_Globals.Floats[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int id, float value) => s_Globals.Floats[id] = value;
        public static void SetGlobalInt(string name, int value) => s_Globals.Ints[PropertyToID(name)] = value;
        public static void SetGlobalInt(int id, int value) => s_Globals.Ints[id] = value;
        public static void SetGlobalColor(string name, Color value) => s_Globals.Colors[PropertyToID(name)] = value;
        public static void SetGlobalColor(int id, Color value) => s_Globals.Colors[id] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_Globals.Vectors[PropertyToID(name)] = value;
        public static void SetGlobalVector(int id, Vector4 value) => s_Globals.Vectors[id] = value;
        public static void SetGlobalTexture(string name, Texture value) => s_Globals.Textures[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int id, Texture value) => s_Globals.Textures[id] = value;
        public static float GetGlobalFloat(int id) => s_Globals.Floats.TryGetValue(id, out float v) ? v : 0f;
        public static Vector4 GetGlobalVector(int id) => s_Globals.Vectors.TryGetValue(id, out Vector4 v) ? v : Vector4.zero;
        public static Texture GetGlobalTexture(int id) => s_Globals.Textures.TryGetValue(id, out Texture v) ? v : null;
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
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
        public Vector2 mainTextureOffset { get => GetTextureOffset(s_MainTex); set => SetTextureOffset(s_MainTex, value); }
        public Vector2 mainTextureScale { get => GetTextureScale(s_MainTex); set => SetTextureScale(s_MainTex, value); }
        public string[] shaderKeywords { get { var a = new string[m_Keywords.Count]; m_Keywords.CopyTo(a); return a; } set { m_Keywords.Clear(); if (value != null) foreach (var k in value) m_Keywords.Add(k); } }

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int id) => true;
        public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) m_Props.CopyFrom(mat.m_Props); }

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
        public void SetMatrix(string name, Matrix4x4 value) => m_Props.Matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int id, Matrix4x4 value) => m_Props.Matrices[id] = value;
        public Matrix4x4 GetMatrix(int id) => m_Props.Matrices.TryGetValue(id, out Matrix4x4 v) ? v : Matrix4x4.identity;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int id, Texture value) => m_Props.Textures[id] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int id) => m_Props.Textures.TryGetValue(id, out Texture v) ? v : null;
        public void SetFloatArray(string name, float[] values) => m_Props.FloatArrays[Shader.PropertyToID(name)] = (float[])values.Clone();
        public void SetFloatArray(int id, float[] values) => m_Props.FloatArrays[id] = (float[])values.Clone();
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
        public bool isEmpty => !(m_Props.Floats.Count > 0 || m_Props.Ints.Count > 0 || m_Props.Colors.Count > 0 || m_Props.Vectors.Count > 0 || m_Props.Textures.Count > 0 || m_Props.Matrices.Count > 0 || m_Props.FloatArrays.Count > 0 || m_Props.VectorArrays.Count > 0);
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.m_Props.CopyFrom(m_Props); return b; }
        internal void CopyFrom(MaterialPropertyBlock o) => m_Props.CopyFrom(o.m_Props);
        public void Clear() => m_Props.Clear();
        public bool HasProperty(int id) => m_Props.Has(id);
        public void SetFloat(string name, float value) => m_Props.Floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => m_Props.Floats[id] = value;
        public float GetFloat(int id) => m_Props.Floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetInt(string name, int value) => m_Props.Ints[Shader.PropertyToID(name)] = value;
        public void SetInt(int id, int value) => m_Props.Ints[id] = value;
        public void SetColor(string name, Color value) => m_Props.Colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => m_Props.Colors[id] = value;
        public Color GetColor(int id) => m_Props.Colors.TryGetValue(id, out Color v) ? v : default(Color);
        public void SetVector(string name, Vector4 value) => m_Props.Vectors[Shader.PropertyToID(name)] = value;
        public void SetVector(int id, Vector4 value) => m_Props.Vectors[id] = value;
        public Vector4 GetVector(int id) => m_Props.Vectors.TryGetValue(id, out Vector4 v) ? v : Vector4.zero;
        public void SetTexture(string name, Texture value) => m_Props.Textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => m_Props.Textures[id] = value;
        public Texture GetTexture(int id) => m_Props.Textures.TryGetValue(id, out Texture v) ? v : null;
        public void SetMatrix(int id, Matrix4x4 value) => m_Props.Matrices[id] = value;
        public void SetFloatArray(string name, float[] values) => m_Props.FloatArrays[Shader.PropertyToID(name)] = (float[])values.Clone();
        public void SetFloatArray(int id, float[] values) => m_Props.FloatArrays[id] = (float[])values.Clone();
        public void SetVectorArray(string name, Vector4[] values) => m_Props.VectorArrays[Shader.PropertyToID(name)] = (Vector4[])values.Clone();
        public void SetVectorArray(int id, Vector4[] values) => m_Props.VectorArrays[id] = (Vector4[])values.Clone();
        public void SetVectorArray(string name, List<Vector4> values) => m_Props.VectorArrays[Shader.PropertyToID(name)] = values.ToArray();
        public void SetVectorArray(int id, List<Vector4> values) => m_Props.VectorArrays[id] = values.ToArray();
        public Vector4[] GetVectorArray(int id) => m_Props.VectorArrays.TryGetValue(id, out Vector4[] v) ? (Vector4[])v.Clone() : null;
    }
}
