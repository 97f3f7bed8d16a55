// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (plain .NET; no Java VM: calls do nothing and return defaults).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal string ClassName { get; }

        public void Call(string method, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default(ReturnType);
        public void CallStatic(string method, params object[] args) { }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default(ReturnType);
        public FieldType Get<FieldType>(string fieldName) => default(FieldType);
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) => default(FieldType);
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
