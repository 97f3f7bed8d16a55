// Stand-ins for UnityEngine.ScriptableObject and TextAsset (plain .NET).
using System;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal Messages.Set m_Msg;
        bool m_Enabled;

        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                foreach (Type t in SafeTypes(a))
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t)) return CreateInstance(t);
            return null;
        }
        static Type[] SafeTypes(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return Array.FindAll(e.Types, t => t != null); } }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = CreateRaw(type);
            if (so != null) so.RunCreateMessages();
            return so;
        }
        internal static ScriptableObject CreateRaw(Type type)
        {
            // Gives null without logging here; Unity logs a message when it cannot create the
            // instance.
            if (type == null || type.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            ScriptableObject so;
            try { so = (ScriptableObject)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            so.m_Name = "";
            InitSerializedFields(so);
            EngineLoop.s_ScriptableObjects.Add(so);
            return so;
        }
        // As Unity's serializer leaves them: serialized fields of plain serializable classes, lists and arrays are never null.
        static void InitSerializedFields(object o)
        {
            for (Type t = o.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsClass && !ft.IsAbstract && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                             && (ft.IsSerializable || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
                             && ft.GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(o, Activator.CreateInstance(ft));
                }
        }
        internal void RunCreateMessages()
        {
            m_Msg = Messages.ForScriptable(GetType());
            Messages.CallAny(this, m_Msg.Awake);
            if (!m_Destroyed) { m_Enabled = true; Messages.CallAny(this, m_Msg.OnEnable); }
        }
        internal override void DestroyNow()
        {
            if (m_Msg != null)
            {
                if (m_Enabled) { m_Enabled = false; Messages.CallAny(this, m_Msg.OnDisable); }
                Messages.CallAny(this, m_Msg.OnDestroy);
            }
            base.DestroyNow();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; m_Bytes = Encoding.UTF8.GetBytes(m_Text); }
        public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }
        public string text { get { return m_Text ?? (m_Text = DecodeText(m_Bytes)); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
        static string DecodeText(byte[] b)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
            return Encoding.UTF8.GetString(b);
        }
    }
}
