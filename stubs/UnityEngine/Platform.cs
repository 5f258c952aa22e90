// Stand-in for the Unity engine's Android Java bridge, the test-runner attribute (UnityEngine.TestTools) and the editor namespace (UnityEditor): no Java VM and no editor are here.
using System;

namespace UnityEngine
{
    /// <summary>No Java VM here: calls do nothing and answer the type's default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        internal readonly string className;
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public void Set<T>(string fieldName, T val) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void SetStatic<T>(string fieldName, T val) { }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.TestTools
{
    /// <summary>Marks a test that runs as a coroutine over frames, as in Unity's test runner.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class UnityTestAttribute : Attribute { }
}

namespace UnityEditor
{
    /// <summary>The game's files name this namespace only in `using`; the editor is not here.</summary>
    internal static class EditorNamespace { }
}
