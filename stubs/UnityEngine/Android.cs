// Stand-in for the engine's Java bridge: prints each call with its arguments; no Java side runs.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string m_Name;
        public AndroidJavaObject(string className, params object[] args) { m_Name = className; }

        public void Call(string methodName, params object[] args) { Invoke<object>(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Invoke<T>(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Invoke<object>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Invoke<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Result<T>(fieldName); }
        public void Dispose() { }
        public override string ToString() { return m_Name; }

        T Invoke<T>(string method, object[] args)
        {
            string[] text = Array.ConvertAll(args ?? new object[] { null }, a =>
                a == null ? "null" : a is bool b ? (b ? "true" : "false") : Convert.ToString(a, CultureInfo.InvariantCulture));
            Engine.Print("java: " + m_Name + "." + method + "(" + string.Join(", ", text) + ")");
            return Result<T>(method);
        }

        // A call that answers with a Java object gets a new stand-in named after the call; other answers are defaults.
        T Result<T>(string member)
        {
            return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject(m_Name + "." + member) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
