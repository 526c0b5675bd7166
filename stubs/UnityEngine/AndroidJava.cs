// Stand-in for the engine's Android bridge (AndroidJavaObject, AndroidJavaClass), written from the
// game's callers for a headless .NET build: a plain device. Calls answer defaults, except that
// object results are new bridge objects, "versionName" answers "1.0.0" and long results a large
// byte count (free storage).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string _name;
        public AndroidJavaObject(string className, params object[] args) { _name = className; }

        T Answer<T>(string member)
        {
            Type t = typeof(T);
            if (typeof(AndroidJavaObject).IsAssignableFrom(t))
                return (T)(object)(t == typeof(AndroidJavaClass) ? new AndroidJavaClass(_name + "." + member) : new AndroidJavaObject(_name + "." + member));
            if (t == typeof(string)) return (T)(object)(member == "versionName" ? "1.0.0" : "");
            if (t == typeof(long)) return (T)(object)(64L << 30);
            return default;
        }

        public T Get<T>(string fieldName) => Answer<T>(fieldName);
        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);
        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);
        public void Call(string methodName, params object[] args) { }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
