// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (plain .NET; no Java VM: calls do nothing and return defaults;
// a Java object asked for comes back as a blank AndroidJavaObject, so calls on it also do nothing). The host may give the
// device's Java side (Device): then each call is handed to it first, and what it answers (non-null) is the call's value.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal string ClassName { get; }

        /// <summary>The device's Java side, when the host gives one: (class or object name, method, arguments) → the answer, or null.</summary>
        public static Func<string, string, object[], object> Device;

        public void Call(string method, params object[] args) { Device?.Invoke(ClassName, method, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(methodName, args);
        public void CallStatic(string method, params object[] args) { Device?.Invoke(ClassName, method, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(methodName, args);
        public FieldType Get<FieldType>(string fieldName) => Blank<FieldType>(fieldName);
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) => Blank<FieldType>(fieldName);
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public void Dispose() { }
        ReturnType Answer<ReturnType>(string methodName, object[] args) =>
            Device?.Invoke(ClassName, methodName, args) is ReturnType answer ? answer : Blank<ReturnType>(methodName);
        static T Blank<T>(string name) => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
