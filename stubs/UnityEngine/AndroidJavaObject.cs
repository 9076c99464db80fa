// Stand-in for UnityEngine (Unity 4.6): AndroidJavaObject and AndroidJavaClass.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _path;

        internal AndroidJavaObject(string path, bool record)
        {
            _path = path;
        }

        public void Call(string methodName, params object[] args)
        {
            Host.AndroidCalls.Add(_path + "." + methodName + "(" + Join(args) + ")");
        }

        /// <summary>
        /// Only records the call: the result is a new recording object when an AndroidJavaObject is
        /// asked for, else the default value, unlike Unity, which calls into Java.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            string call = _path + "." + methodName + "(" + Join(args) + ")";
            Host.AndroidCalls.Add(call);
            return Answer<ReturnType>(call);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            string field = _path + "." + fieldName;
            Host.AndroidCalls.Add(field);
            return Answer<FieldType>(field);
        }

        public void Dispose()
        {
            Host.AndroidCalls.Add(_path + ".Dispose()");
        }

        public override string ToString()
        {
            return _path;
        }

        private static T Answer<T>(string path)
        {
            if (typeof(T).IsAssignableFrom(typeof(AndroidJavaObject)))
            {
                return (T)(object)new AndroidJavaObject(path, false);
            }
            return default(T);
        }

        private static string Join(object[] args)
        {
            return args == null ? "" : string.Join(", ", args.Select(a => a == null ? "null" : a.ToString()));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false)
        {
        }
    }
}
