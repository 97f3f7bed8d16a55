/*
 * Keeps one static T per base class, filled by the first instance's Awake or by a FindObjectOfType
 * lookup and cleared when that instance is destroyed. Subclasses put setup in Construct and
 * teardown in Release, which the held instance runs from its Awake and OnDestroy; duplicates run
 * neither while the field is taken. MonoSingleton.Inst only finds an instance, while InstAC and
 * MonoSingletonAC.Inst also create a GameObject when none exists and run OnInstConstruct once per
 * object. The static Destroy removes the held component.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Dravinix
{
    /// <summary>
    /// MonoSingleton.cs 单例基类 依赖Unity,用于管理生命周期的全局实例对象
    /// CreationTime:   2017.08.23
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        /// <summary>
        /// One field per closed generic type, shared by Inst, InstAC, Awake and OnDestroy; Unity's
        /// == makes a destroyed instance read as null here, so the getters search again.
        /// </summary>
        static T _instance;
        public string BirthSceneName { get; private set; }
        
        public static T Inst
        {
            // Finds an existing T but never creates one: with none in the scene it logs an error
            // and returns null, and unlike InstAC it does not run OnInstConstruct.
            get
            {
                if (_instance == null)
                {
                    var type = typeof(T);
                    _instance = FindObjectOfType(type) as T;
                    if (_instance == null)
                    {
                        Debug.LogError("No instance of " + type + ", if you want auto create please use InstAC (AutoCreate) or inherit MonoSingletonAC");
                    }
                }

                return _instance;
            }
        }
        
        /// <summary>
        /// 得到跟随Inst()一起创建的对象
        /// </summary>
        public static T InstAC //AutoCreate 
        {
            // Runs OnInstConstruct on every call before returning, also when Awake or Inst had
            // already filled the field; the InstInit flag keeps it to once per object.
            get
            {
                if (_instance == null)
                {
                    var type = typeof(T);
                    _instance = FindObjectOfType(type) as T;
                    if (_instance == null)
                    {
                        Debug.Log(string.Format("No instance of {0}, a temporary one is created.", type));
                        // Awake runs during the GameObject constructor, so the new T has already
                        // claimed the field and run Construct before GetComponent returns.
                        _instance = new GameObject(string.Format("A Temp Instance of {0}", type), type).GetComponent<T>();
                        if (_instance == null)
                        {
                            Debug.LogError("Problem during the creation of " + type);
                        }
                    }
                }

                (_instance as MonoSingleton<T>)?.InstConstruct();

                return _instance;
            }
        }

        /// <summary>
        /// Reads the field only, without searching the scene or creating anything.
        /// </summary>
        public static bool Exist()
        {
            return _instance != null;
        }

        /// <summary>
        /// Only the first T to wake claims the field; later copies do not call Construct.
        /// </summary>
        void Awake() 
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            // Recorded by every copy, including duplicates that do not claim the field.
            BirthSceneName = SceneManager.GetActiveScene().name;

            if (_instance == this)
            {
                _instance.Construct();//流程要求，将原有OnDestroy函数和Awake函数改成拥有
            }
        }
        
        /// <summary>
        /// Per object, not static: a T created after the previous one was destroyed starts false
        /// and runs OnInstConstruct again.
        /// </summary>
        bool InstInit { get; set; }
        private void InstConstruct()
        {
            if (InstInit)
            {
                return;
            }

            OnInstConstruct();
            InstInit = true;
        }

        protected virtual void OnInstConstruct()
        {
            
        }

        protected abstract void Construct();

        /// <summary>
        /// Only the primary runs Release and clears the field, which makes the next lookup
        /// search again.
        /// </summary>
        void OnDestroy() 
        {
            // When the field is empty, the object being destroyed takes it here, so it runs
            // Release and then clears the field again.
            if (_instance == null)
            {
                _instance = this as T;
            }
            if (_instance == this)
            {
                _instance.Release();//流程要求，将原有OnDestroy函数和Awake函数改成拥有
                _instance = null;
            }
        }

        protected abstract void Release();

        void OnValidate()
        {
            if (Application.isEditor)
            {
                // DeclaredOnly limits the scan to methods declared on the concrete subclass
                // itself, matched by name alone, so an Awake declared beside Construct, or an
                // OnDestroy beside Release, is reported in the editor.
                var method = GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                bool hasRelease=false;
                bool hasDestroy = false;
                bool hasAwake = false;
                bool hasConstruct = false;
                foreach (var m in method)
                {
                    if (m.Name == "Release")
                    {
                        hasRelease = true;
                    }
                    else if (m.Name == "OnDestroy")
                    {
                        hasDestroy = true;
                    }
                    else if (m.Name == "Awake")
                    {
                        hasAwake = true;
                    }
                    else if (m.Name == "Construct")
                    {
                        hasConstruct=true;
                    }
                }

                if (hasRelease && hasDestroy)
                {
                    Debug.LogError("Script " + GetType().Name + "  Method Release and OnDestroy Conflict",gameObject);
                }
                if (hasAwake && hasConstruct)
                {
                    Debug.LogError("Script " + GetType().Name + "  Method Construct and Awake Conflict",gameObject);
                }
            }
        }

        public static void Destroy()
        {
            // Inst is reached only after Exist confirms the field is set, so this path never
            // triggers a scene search or the error log.
            if (Exist() == false)
            {
                return;
            }
            ((MonoSingleton<T>)Inst).ManDestroy();
        }
        
        void ManDestroy()
        {
            Debug.Log(string.Format("{0} ManDestroy",typeof(T)));
            // Resolves to UnityEngine.Object.Destroy, since the static Destroy above takes no
            // arguments; it removes this component only, and its OnDestroy then runs Release and
            // clears the field.
            Destroy(this);
        }
    }
    
    //MonoSingleton拷贝版，区别是类型约束只包含T继承MonoSingletonAC的时候
    public abstract class MonoSingletonAC<T> : MonoBehaviour where T : MonoSingletonAC<T>
    {
        /// <summary>
        /// Separate from MonoSingleton's field; a type deriving from MonoSingletonAC uses only this
        /// one.
        /// </summary>
        static T _instance;
        public string BirthSceneName { get; private set; }

        /// <summary>
        /// Finds or creates T, then runs OnInstConstruct once per instance, also for one whose Awake
        /// filled the field.
        /// </summary>
        public static T Inst
        {
            get
            {
                if (_instance == null)
                {
                    var type = typeof(T);
                    _instance = FindObjectOfType(type) as T;
                    if (_instance == null)
                    {
                        Debug.Log(string.Format("No instance of {0}, a temporary one is created.", type));
                        // As in InstAC, Awake runs inside this constructor call, so Construct has
                        // run before the result is assigned.
                        _instance = new GameObject(string.Format("A Temp Instance of {0}", type), type).GetComponent<T>();
                        if (_instance == null)
                        {
                            Debug.LogError("Problem during the creation of " + type);
                        }
                    }
                }

                (_instance as MonoSingletonAC<T>)?.InstConstruct();

                return _instance;
            }
        }
        
        public static bool Exist()
        {
            return _instance != null;
        }
        
        /// <summary>
        /// Awake and OnDestroy follow the same claim rules as in MonoSingleton; this class has no
        /// OnValidate check.
        /// </summary>
        void Awake() 
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            BirthSceneName = SceneManager.GetActiveScene().name;

            if (_instance == this)
            {
                _instance.Construct();//流程要求，将原有OnDestroy函数和Awake函数改成拥有
            }
        }
        
        bool InstInit { get; set; }
        private void InstConstruct()
        {
            if (InstInit)
            {
                return;
            }

            OnInstConstruct();
            InstInit = true;
        }

        protected virtual void OnInstConstruct()
        {
            
        }

        protected abstract void Construct();

        void OnDestroy() 
        {
            if (_instance == null)
            {
                _instance = this as T;
            }
            if (_instance == this)
            {
                _instance.Release();//流程要求，将原有OnDestroy函数和Awake函数改成拥有
                _instance = null;
            }
        }

        protected abstract void Release();
        
        public static void Destroy()
        {
            // Inst is called only after Exist confirms an instance, so this path never creates
            // one.
            if (Exist() == false)
            {
                return;
            }
            ((MonoSingletonAC<T>)Inst).ManDestroy();
        }
        
        void ManDestroy()
        {
            Debug.Log(string.Format("{0} ManDestroy",typeof(T)));
            Destroy(this);
        }
    }
}
