// Where the YooAsset stand-in finds assets: host registrations first, then data files, page prefabs made from the game's classes, and blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace YooAsset
{
    /// <summary>
    /// Location → asset. Order: <see cref="Register"/>ed assets, then <see cref="Resolver"/>, then the defaults:
    /// GameObject → a prefab template named after the location without its lower-case prefix words
    /// ("ui_prefab_PopPage_X" → "PopPage_X"), carrying the game's component class of that name when there is one;
    /// TextAsset → the data file "&lt;DataDirectory&gt;/&lt;location&gt;[.txt|.json|.bytes]" (also found in sub-folders);
    /// ScriptableObject → an instance of the requested class (for ScriptableObject itself: the class named like the location's rest);
    /// any other type (Sprite, Texture2D, AudioClip, Material, Font…) → a blank placeholder named after the location.
    /// </summary>
    public static class AssetProvider
    {
        /// <summary>Host hook: (location, requested type) → asset, or null to fall through to the defaults. CheckLocationValid asks it with typeof(UnityEngine.Object).</summary>
        public static Func<string, Type, UnityEngine.Object> Resolver;

        static readonly Dictionary<string, UnityEngine.Object> s_Registered = new Dictionary<string, UnityEngine.Object>();
        static readonly Dictionary<string, UnityEngine.Object> s_Cache = new Dictionary<string, UnityEngine.Object>();
        static string s_DataDir;
        static string s_IndexedDir;
        static Dictionary<string, string> s_FileIndex;
        static Dictionary<string, List<Type>> s_TypeIndex;
        static GameObject s_Holder;

        internal const string PackageVersion = "local";

        static AssetProvider() { AppDomain.CurrentDomain.AssemblyLoad += (s, e) => s_TypeIndex = null; }

        /// <summary>Folder of the text data; default: env YOOASSET_DATA_DIR, else "data" next to the binaries.</summary>
        public static string DataDirectory
        {
            get
            {
                if (!string.IsNullOrEmpty(s_DataDir)) return s_DataDir;
                string env = Environment.GetEnvironmentVariable("YOOASSET_DATA_DIR");
                return !string.IsNullOrEmpty(env) ? env : Path.Combine(AppContext.BaseDirectory, "data");
            }
            set { s_DataDir = value; }
        }

        /// <summary>Makes the location answer with this asset (a prefab GameObject, a TextAsset, …); null removes it.</summary>
        public static void Register(string location, UnityEngine.Object asset)
        {
            if (asset == null) s_Registered.Remove(location);
            else s_Registered[location] = asset;
        }

        internal static bool Exists(string location)
        {
            if (string.IsNullOrEmpty(location)) return false;
            if (s_Registered.ContainsKey(location)) return true;
            if (Resolver != null && Resolver(location, typeof(UnityEngine.Object)) != null) return true;
            return FindDataFile(location) != null || FindClass(NamePart(location), typeof(Component)) != null;
        }

        internal static UnityEngine.Object Load(string location, Type type, out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(location)) { error = "Failed to load asset : location is null or empty"; return null; }
            UnityEngine.Object o;
            if (s_Registered.TryGetValue(location, out o) && o != null && type.IsInstanceOfType(o)) return o;
            if (Resolver != null)
            {
                o = Resolver(location, type);
                if (o != null && type.IsInstanceOfType(o)) return o;
            }
            string key = type.FullName + "|" + location;
            if (s_Cache.TryGetValue(key, out o) && o != null) return o;
            o = Create(location, type, out error);
            if (o != null) s_Cache[key] = o;
            return o;
        }

        static UnityEngine.Object Create(string location, Type type, out string error)
        {
            error = null;
            if (type == typeof(GameObject)) return Template(location);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                string path = FindDataFile(location);
                if (path != null) return new TextAsset(File.ReadAllBytes(path)) { name = location };
                if (type == typeof(TextAsset))
                {
                    error = "Failed to load asset : " + location + " (no data file in " + DataDirectory + ")";
                    return null;
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Type t = type.IsAbstract || type == typeof(ScriptableObject) ? FindClass(NamePart(location), type) ?? (type.IsAbstract ? null : type) : type;
                ScriptableObject so = t != null ? ScriptableObject.CreateInstance(t) : null;
                if (so == null) { error = "Failed to load asset : " + location + " (no " + type.Name + " class for it)"; return null; }
                so.name = location;
                FillSerialized(so, 0);
                return so;
            }
            UnityEngine.Object art = null;
            try { art = Placeholder(type, location); }
            catch (Exception e) { error = "Failed to load asset : " + location + " (" + e.Message + ")"; return null; }
            if (art == null) error = "Failed to load asset : " + location + " (cannot make a " + type.Name + ")";
            return art;
        }

        /// <summary>As Unity's serializer loads an asset: serialized arrays, lists, strings and [Serializable] class fields are never null.</summary>
        static void FillSerialized(object o, int depth)
        {
            for (Type t = o.GetType(); t != null && t != typeof(ScriptableObject) && depth < 7; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.GetValue(o) != null || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object v = Activator.CreateInstance(ft);
                        FillSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        // ---------- prefabs ----------
        /// <summary>The location without its leading lower-case words: "ui_prefab_PopPage_X" → "PopPage_X".</summary>
        static string NamePart(string location)
        {
            string[] parts = location.Split('_');
            int i = 0;
            while (i < parts.Length - 1 && parts[i].Length > 0 && parts[i] == parts[i].ToLowerInvariant()) i++;
            return string.Join("_", parts, i, parts.Length - i);
        }

        /// <summary>A prefab template: active itself, kept under an inactive holder so it runs nothing; Instantiate gives an active copy.</summary>
        static GameObject Template(string location)
        {
            if (s_Holder == null)
            {
                s_Holder = new GameObject("[YooAsset prefabs]");
                s_Holder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(s_Holder);
            }
            string name = NamePart(location);
            Type comp = FindClass(name, typeof(Component));
            bool ui = location.StartsWith("ui_", StringComparison.Ordinal) || location.StartsWith("lanviro_", StringComparison.Ordinal)
                      || (comp != null && typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(comp));
            GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            go.transform.SetParent(s_Holder.transform, false);
            if (comp != null)
            {
                Component c = go.AddComponent(comp);
                // The page's buttons are the game's own button class when it has one.
                if (ui && comp.Assembly != typeof(GameObject).Assembly)
                {
                    WireHandlers(c, FindClass("CustomButton", typeof(Button)) ?? typeof(Button));
                    AddTextBindings(c);
                }
            }
            return go;
        }

        /// <summary>
        /// Wires a prefab's buttons to the component's handlers (parameterless OnTap…/OnClick…/OnToggle…/Click…/Show…Page methods of
        /// the game's classes, the inherited protected ones such as a page's OnTapClose too) by persistent calls, as the
        /// prefab's inspector does: a Button or Toggle the component holds in a field named after a handler ("GuestButton" →
        /// OnTapGuestLogin, "AgreementToggle" → OnToggleAgreement) is wired to it; a "Get…CodeText" text is the label of the
        /// get-code button (OnTapGetCode or GetVerifyCode), which sits on the text's object; each other handler gets a child
        /// of buttonType of its own, named after the handler.
        /// </summary>
        public static void WireHandlers(Component component, Type buttonType)
        {
            List<MethodInfo> handlers = new List<MethodInfo>();
            foreach (MethodInfo m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.DeclaringType.Assembly != typeof(GameObject).Assembly && m.GetParameters().Length == 0 && m.ReturnType == typeof(void) && !m.IsGenericMethodDefinition
                    && HandlerPrefix(m.Name) != null && !handlers.Exists(h => h.Name == m.Name)) handlers.Add(m);
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name.StartsWith("Get", StringComparison.Ordinal) && f.Name.EndsWith("CodeText", StringComparison.Ordinal) && f.GetValue(component) is Text label
                        && label.GetComponent<Selectable>() == null
                        && (handlers.Find(h => h.Name == "OnTapGetCode") ?? component.GetType().GetMethod("GetVerifyCode", Type.EmptyTypes)) is MethodInfo getCode
                        && Wire((Selectable)label.gameObject.AddComponent(buttonType), component, getCode)) { handlers.Remove(getCode); continue; }
                    Selectable control = f.FieldType.IsSubclassOf(typeof(Selectable)) ? f.GetValue(component) as Selectable : null;
                    string x = control == null ? null : ControlName(f.Name);
                    MethodInfo best = null;
                    if (!string.IsNullOrEmpty(x))
                        foreach (MethodInfo h in handlers)
                            if (h.Name.Substring(HandlerPrefix(h.Name).Length).StartsWith(x, StringComparison.Ordinal) && (best == null || h.Name.Length < best.Name.Length)) best = h;
                    if (best == null || !Wire(control, component, best)) continue;
                    handlers.Remove(best);
                }
            foreach (MethodInfo h in handlers)
            {
                GameObject child = new GameObject(h.Name, typeof(RectTransform));
                child.transform.SetParent(component.transform, false);
                Wire((Selectable)child.AddComponent(buttonType), component, h);
            }
        }

        /// <summary>The page's texts: a child named after each string property (a field _private&lt;Name&gt;Property; not those naming art: …Icon, …Image…) with a Text and the game's UGUITextBinding of that path.</summary>
        static void AddTextBindings(Component page)
        {
            Type binding = FindClass("UGUITextBinding", typeof(Component));
            if (binding == null) return;
            for (Type t = page.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.Name.StartsWith("_private", StringComparison.Ordinal) || !f.Name.EndsWith("Property", StringComparison.Ordinal)) continue;
                    object p = f.GetValue(page);
                    MethodInfo valueType = p?.GetType().GetMethod("GetValueType");
                    if (valueType == null || (Type)valueType.Invoke(p, null) != typeof(string)) continue;
                    string name = f.Name.Substring("_private".Length, f.Name.Length - "_private".Length - "Property".Length);
                    if (Array.Exists(new[] { "Icon", "Image", "Sprite", "Texture", "Bg" }, art => name.EndsWith(art, StringComparison.Ordinal))) continue;
                    GameObject child = new GameObject(name, typeof(RectTransform), typeof(Text));
                    child.transform.SetParent(page.transform, false);
                    binding.GetField("Path").SetValue(child.AddComponent(binding), name);
                }
        }

        static string HandlerPrefix(string name)
        {
            foreach (string p in new[] { "OnTap", "OnClick", "OnToggle", "Click" })
                if (name.StartsWith(p, StringComparison.Ordinal) && name.Length > p.Length && char.IsUpper(name[p.Length])) return p;
            // A page's button that opens another page: ShowStorePage, ShowProfilePage…
            return name.StartsWith("Show", StringComparison.Ordinal) && name.EndsWith("Page", StringComparison.Ordinal) && name.Length > 8 && char.IsUpper(name[4]) ? "Show" : null;
        }

        // The field's name without the control's word: "GuestButton", "ButtonPassLogin", "CloseBtn", "AgreementToggle".
        static string ControlName(string field)
        {
            foreach (string w in new[] { "Button", "Btn", "Toggle" })
            {
                if (field.EndsWith(w, StringComparison.Ordinal)) return field.Substring(0, field.Length - w.Length);
                if (field.StartsWith(w, StringComparison.Ordinal)) return field.Substring(w.Length);
            }
            return null;
        }

        static bool Wire(Selectable control, Component target, MethodInfo handler)
        {
            var call = (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), target, handler);
            if (control is Button b) UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(b.onClick, call);
            else if (control is Toggle t) UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(t.onValueChanged, call);
            else return false;
            return true;
        }

        /// <summary>A non-abstract, non-generic class with this simple name deriving from baseType, in any loaded assembly (game classes preferred).</summary>
        static Type FindClass(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_TypeIndex == null) BuildTypeIndex();
            List<Type> list;
            if (!s_TypeIndex.TryGetValue(name, out list)) return null;
            Type best = null;
            foreach (Type t in list)
            {
                if (!baseType.IsAssignableFrom(t)) continue;
                if (best == null || (best.Assembly == typeof(GameObject).Assembly && t.Assembly != best.Assembly)) best = t;
            }
            return best;
        }

        static void BuildTypeIndex()
        {
            Dictionary<string, List<Type>> idx = new Dictionary<string, List<Type>>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                string an = a.GetName().Name;
                if (a.IsDynamic || an.StartsWith("System", StringComparison.Ordinal) || an.StartsWith("Microsoft", StringComparison.Ordinal) || an == "mscorlib" || an == "netstandard") continue;
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !typeof(UnityEngine.Object).IsAssignableFrom(t)) continue;
                    List<Type> l;
                    if (!idx.TryGetValue(t.Name, out l)) idx[t.Name] = l = new List<Type>();
                    l.Add(t);
                }
            }
            s_TypeIndex = idx;
        }

        // ---------- data files ----------
        static string FindDataFile(string location)
        {
            string dir = DataDirectory;
            if (!Directory.Exists(dir)) return null;
            foreach (string ext in new[] { "", ".txt", ".json", ".bytes" })
            {
                string p = Path.Combine(dir, location + ext);
                if (File.Exists(p)) return p;
            }
            if (s_FileIndex == null || s_IndexedDir != dir)
            {
                Dictionary<string, string> idx = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string fn = Path.GetFileName(f);
                    if (!idx.ContainsKey(fn)) idx[fn] = f;
                    string ext = Path.GetExtension(f);
                    if (ext == ".txt" || ext == ".json" || ext == ".bytes")
                    {
                        string bare = Path.GetFileNameWithoutExtension(f);
                        if (!idx.ContainsKey(bare)) idx[bare] = f;
                    }
                }
                s_FileIndex = idx;
                s_IndexedDir = dir;
            }
            string found;
            return s_FileIndex.TryGetValue(location, out found) ? found : null;
        }

        /// <summary>Data files whose relative path contains the tag; AssetPath is "Assets/" + that path (latest first).</summary>
        internal static AssetInfo[] AssetInfosByTag(string tag)
        {
            string dir = DataDirectory;
            List<AssetInfo> l = new List<AssetInfo>();
            if (string.IsNullOrEmpty(tag) || !Directory.Exists(dir)) return l.ToArray();
            List<string> rels = new List<string>();
            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                string rel = Path.GetRelativePath(dir, f).Replace('\\', '/');
                if (rel.IndexOf(tag, StringComparison.OrdinalIgnoreCase) >= 0) rels.Add(rel);
            }
            rels.Sort((a, b) => string.CompareOrdinal(b, a));
            foreach (string rel in rels) l.Add(new AssetInfo(Path.GetFileNameWithoutExtension(rel), "Assets/" + rel));
            return l.ToArray();
        }

        // ---------- placeholders ----------
        static UnityEngine.Object Placeholder(Type type, string name)
        {
            if (type.IsAbstract || type == typeof(UnityEngine.Object) || type.IsInterface) return null;
            object o;
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            else if (type.IsAssignableFrom(typeof(Texture2D))) o = new Texture2D(2, 2);
            else if (type == typeof(AudioClip)) o = AudioClip.Create(name, 4410, 1, 44100, false);
            else if (type == typeof(Material)) o = new Material((Shader)null);
            else o = Construct(type, name);
            UnityEngine.Object obj = o as UnityEngine.Object;
            if (obj != null) obj.name = name;
            return obj;
        }

        static object Construct(Type type, string name)
        {
            const BindingFlags Ins = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            if (type.GetConstructor(Ins, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(type, true);
            ConstructorInfo c = type.GetConstructor(Ins, null, new[] { typeof(int), typeof(int) }, null);
            if (c != null) return c.Invoke(new object[] { 2, 2 });
            c = type.GetConstructor(Ins, null, new[] { typeof(string) }, null);
            if (c != null) return c.Invoke(new object[] { name });
            foreach (ConstructorInfo ci in type.GetConstructors(Ins))
            {
                ParameterInfo[] ps = ci.GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
                try { return ci.Invoke(args); } catch (TargetInvocationException) { }
            }
            return null;
        }
    }
}
