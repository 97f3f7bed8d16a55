// Instantiate for the Unity stand-in (plain .NET): copies a hierarchy and its serialized fields, remapping references inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly s_StubAsm = typeof(Object).Assembly;

        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return CloneGameObject(go, parent, worldStays, pos, rot, null);
            if (original is Component c)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                CloneGameObject(c.gameObject, parent, worldStays, pos, rot, map);
                return map[c];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)ScriptableObject.CreateRaw(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object> { { so, copy } });
                copy.name = so.name + "(Clone)";
                copy.RunCreateMessages();
                return copy;
            }
            Object o = original.ShallowClone();
            o.name = original.name + "(Clone)";
            return o;
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot, Dictionary<Object, Object> map)
        {
            if (map == null) map = new Dictionary<Object, Object>();
            List<KeyValuePair<Object, Object>> pairs = new List<KeyValuePair<Object, Object>>();
            GameObject root = CloneTree(src, map, pairs);
            root.m_Name = src.m_Name + "(Clone)";
            bool active = src.m_ActiveSelf;
            root.m_ActiveSelf = false;
            foreach (KeyValuePair<Object, Object> kv in pairs) CopyFields(kv.Key, kv.Value, map);

            Transform t = root.m_Transform, st = src.m_Transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                root.SetSceneRecursive(parent.m_GameObject.m_SceneHandle);
            }
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            else if (parent == null || worldStays) { t.position = st.position; t.rotation = st.rotation; }
            root.SetActive(active);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Object, Object>> pairs)
        {
            GameObject dst = new GameObject(src.m_Name, src.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.layer = src.layer;
            dst.tag = src.tag;
            dst.hideFlags = src.hideFlags;
            map[src] = dst;
            Transform st = src.m_Transform, dt = dst.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition; dt.m_LocalRotation = st.m_LocalRotation; dt.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr) { RectTransform dr = (RectTransform)dt; dr.m_Anchored = sr.m_Anchored; dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
            foreach (Component sc in src.m_Components)
            {
                if (sc is Transform || sc.m_Destroyed) continue;
                Component.s_Constructing = dst;
                Component dc;
                try { dc = (Component)Activator.CreateInstance(sc.GetType(), true); }
                finally { Component.s_Constructing = null; }
                dc.m_GameObject = dst;
                dst.m_Components.Add(dc);
                EngineLoop.RegisterComponent(dc);
                if (sc is Behaviour sb) ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                map[sc] = dc;
                pairs.Add(new KeyValuePair<Object, Object>(sc, dc));
            }
            foreach (Transform ch in st.m_Children)
            {
                if (ch.m_Destroyed) continue;
                GameObject cc = CloneTree(ch.m_GameObject, map, pairs);
                cc.m_Transform.m_Parent = dt;
                dt.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        // Fields Unity would carry over: for game types the serialized ones; for the other stand-ins, all of their own fields.
        static FieldInfo[] FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                if (s_Fields.TryGetValue(type, out FieldInfo[] f)) return f;
                List<FieldInfo> l = new List<FieldInfo>();
                for (Type b = type; b != null && b != typeof(object); b = b.BaseType)
                {
                    if (b == typeof(MonoBehaviour) || b == typeof(Behaviour) || b == typeof(Component) || b == typeof(Object) || b == typeof(ScriptableObject) || b == typeof(Transform) || b == typeof(RectTransform)) break;
                    bool stub = b.Assembly == s_StubAsm;
                    foreach (FieldInfo fi in b.GetFields(Inst))
                    {
                        if (fi.IsInitOnly || fi.IsLiteral || typeof(Delegate).IsAssignableFrom(fi.FieldType)) continue;
                        if (fi.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                        if (!stub && !(fi.IsPublic || fi.IsDefined(typeof(SerializeField), false))) continue;
                        if (!stub && !Serializable(fi.FieldType)) continue;
                        l.Add(fi);
                    }
                }
                f = l.ToArray();
                s_Fields[type] = f;
                return f;
            }
        }

        static bool Serializable(Type t)
        {
            // Nested arrays and lists pass this check, so int[][] or List<List<int>> get copied;
            // Unity's serializer does not serialize nested containers.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface) return false;
            if (t.Assembly == s_StubAsm) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System"));
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map) { CopyFields(src, dst, map, 0); }
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo fi in FieldsOf(src.GetType()))
            {
                object v = fi.GetValue(src);
                fi.SetValue(dst, CopyValue(v, map, depth));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the copy, while Unity gives a serialized field of a plain
            // [Serializable] class a new default instance.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate) return v;
            if (depth > 10) return null;
            if (v is Array a)
            {
                if (a.Rank != 1) return a.Clone();
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0])) return Activator.CreateInstance(t);
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType) return v;
            if (t.Assembly == s_StubAsm || t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true)
            {
                object copy;
                try { copy = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return v;
        }
    }
}
