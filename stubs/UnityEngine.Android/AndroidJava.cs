// Stand-in for UnityEngine AndroidJavaObject / AndroidJavaClass / AndroidJNI: written from the calls in
// src/ (AdMobPlugin, InneractiveAdsManager, SWNativePlugin, SWGameEntry, SWGM). There is no Java here:
// each call is recorded in AndroidJavaObject.Calls and logged; a call or field read that yields a Java
// object yields a recording stand-in for it, any other result is the type's default.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Every call in order, e.g. "com.google.unity.AdMobPlugin.hideBannerView()".</summary>
        public static readonly List<string> Calls = new List<string>();

        protected readonly string javaName;

        internal AndroidJavaObject(string javaName) { this.javaName = javaName; }

        public void Call(string method, params object[] args) { Record(method, args); }

        public T Call<T>(string method, params object[] args) { return Result<T>(Record(method, args)); }

        protected string Record(string member, object[] args)
        {
            string call = javaName + "." + member + (args == null ? "" : "(" + string.Join(", ", args.Select(a => a == null ? "null" : a is AndroidJavaObject o ? o.javaName : a.ToString())) + ")");
            Calls.Add(call);
            Debug.Log("Java (not present): " + call);
            return call;
        }

        protected static T Result<T>(string source)
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(source) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string field) { return Result<T>(javaName + "." + field); }

        public void CallStatic(string method, params object[] args) { Record(method, args); }

        public T CallStatic<T>(string method, params object[] args) { return Result<T>(Record(method, args)); }
    }

    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { return 0; }
    }
}
