// Part of the Unity engine stand-in: UnityEngine Android Java bridge; each call is recorded and answers the default value.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AndroidJavaCall
    {
        public string className, method;
        public bool isStatic;
        public object[] args;
        public override string ToString() => className + (isStatic ? "." : "#") + method + "(" + string.Join(", ", args) + ")";
    }

    public class AndroidJavaObject : System.IDisposable
    {
        // every call made on any Java class or object, in order
        public static readonly List<AndroidJavaCall> calls = new List<AndroidJavaCall>();

        protected readonly string m_className;
        public AndroidJavaObject(string className, params object[] args) { m_className = className; Record("<init>", false, args); }
        protected AndroidJavaObject(string className) { m_className = className; }

        protected void Record(string method, bool isStatic, object[] args) => calls.Add(new AndroidJavaCall { className = m_className, method = method, isStatic = isStatic, args = args ?? new object[0] });

        public void Call(string methodName, params object[] args) => Record(methodName, false, args);
        public T Call<T>(string methodName, params object[] args) { Record(methodName, false, args); return default(T); }
        public void CallStatic(string methodName, params object[] args) => Record(methodName, true, args);
        public T CallStatic<T>(string methodName, params object[] args) { Record(methodName, true, args); return default(T); }
        public T Get<T>(string fieldName) { Record(fieldName, false, null); return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
