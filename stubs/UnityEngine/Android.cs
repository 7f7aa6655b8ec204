// Part of the Unity engine stand-in: UnityEngine Android Java bridge; each call is recorded, nothing runs.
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

    public class AndroidJavaObject
    {
        // every call made on any Java class or object, in order
        public static readonly List<AndroidJavaCall> calls = new List<AndroidJavaCall>();

        protected readonly string m_className;
        protected AndroidJavaObject(string className) { m_className = className; }

        protected void Record(string method, bool isStatic, object[] args) => calls.Add(new AndroidJavaCall { className = m_className, method = method, isStatic = isStatic, args = args ?? new object[0] });

        public void CallStatic(string methodName, params object[] args) => Record(methodName, true, args);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
