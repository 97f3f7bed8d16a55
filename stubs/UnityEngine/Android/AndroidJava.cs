// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (plain .NET; no Java VM: calls do nothing and return defaults;
// a Java object asked for comes back as a blank AndroidJavaObject, so calls on it also do nothing).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal string ClassName { get; }

        public void Call(string method, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Blank<ReturnType>(methodName);
        public void CallStatic(string method, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Blank<ReturnType>(methodName);
        public FieldType Get<FieldType>(string fieldName) => Blank<FieldType>(fieldName);
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) => Blank<FieldType>(fieldName);
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public void Dispose() { }
        static T Blank<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
