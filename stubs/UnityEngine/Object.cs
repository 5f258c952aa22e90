// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;
        string objName = string.Empty;

        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() { return instanceId; }
        /// <summary>
        /// Unity prints the full type name here, such as "Cube (UnityEngine.GameObject)", but this
        /// stub gives only the short name, as in "Cube (GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && destroyed); }
        public override int GetHashCode() { return instanceId; }

        protected virtual Object CloneObject() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var copy = (T)Instantiate((Object)original, parent);
            var from = GameObject.Of(original);
            var to = GameObject.Of(copy);
            if (worldPositionStays && from != null && to != null) { to.transform.position = from.transform.position; to.transform.rotation = from.transform.rotation; }
            return copy;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copy = (T)Instantiate((Object)original);
            var go = GameObject.Of(copy);
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return copy;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var copy = (T)Instantiate((Object)original, parent);
            var go = GameObject.Of(copy);
            if (go != null) { go.transform.position = position; go.transform.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original, Transform parent)
        {
            var go = GameObject.Of(original);
            if (go == null) return Instantiate(original);
            var copy = go.CloneTree(parent);
            return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
        }
        public static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = GameObject.Of(original);
            if (go == null) { var c = original.CloneObject(); c.name = original.name + "(Clone)"; return c; }
            var copy = go.CloneTree(null);
            return original is GameObject ? (Object)copy : copy.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0f) { EngineLoop.After(t, () => Destroy(obj, 0f)); return; }
            EngineLoop.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so any object is destroyed
        /// at once; Unity refuses to destroy an asset unless that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (obj != null) EngineLoop.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = GameObject.Of(target);
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.All.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject != null ? gameObject.name : base.name; } set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObject.GetComponentsInParent<T>(includeInactive); }
        public void SendMessage(string method) { gameObject.SendMessage(method); }
        public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
        public void BroadcastMessage(string method) { gameObject.BroadcastMessage(method); }

        internal virtual void CopyFrom(Component source, Dictionary<Object, Object> map)
        {
            // Copies fields as Unity serialises them: references into the copied tree are pointed at the copy.
            var b = source as Behaviour;
            if (b != null) ((Behaviour)this).enabled = b.enabled;
            for (var t = source.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.FieldType.IsValueType) continue;
                    // A game script keeps only its serialized fields; the rest start fresh, as in Unity.
                    if (t.Assembly != typeof(Component).Assembly && (f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))) continue;
                    var v = f.GetValue(source);
                    // Unity serializes no object of a class that is not [Serializable]: the copy keeps its own field initializer's.
                    if (t.Assembly != typeof(Component).Assembly && v != null && !(v is Object) && v.GetType().IsClass && !v.GetType().IsSerializable) continue;
                    var o = v as Object;
                    Object mapped;
                    if (o != null && map.TryGetValue(o, out mapped)) v = mapped;
                    if (v is List<EventDelegate>) v = EventDelegate.Copy((List<EventDelegate>)v, map);
                    else if (t.Assembly != typeof(Component).Assembly) v = CopySerialized(v, t.Assembly, map, 0);
                    f.SetValue(this, v);
                }
            }
        }
    }

    public partial class Component
    {
        // A game script's serialized value as Unity copies it: references into the copied tree point at the copy; lists,
        // arrays and the game's [Serializable] classes are copied by value (to Unity's depth limit of 10).
        static object CopySerialized(object v, System.Reflection.Assembly game, Dictionary<Object, Object> map, int depth)
        {
            Object mapped;
            var o = v as Object;
            if (o != null) return map.TryGetValue(o, out mapped) ? mapped : v;
            if (v == null || depth > 10) return v;
            var type = v.GetType();
            var list = v as System.Collections.IList;
            if (list != null && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var copy = type.IsArray ? (System.Collections.IList)Array.CreateInstance(type.GetElementType(), list.Count) : (System.Collections.IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    var item = CopySerialized(list[i], game, map, depth + 1);
                    if (type.IsArray) copy[i] = item; else copy.Add(item);
                }
                return copy;
            }
            // A base-library class other than List, such as a Dictionary, is returned as it is, so
            // the copy shares it with the original. Unity does not serialize such a field, so in
            // Unity the copy gets its own field initializer's value.
            if (!type.IsClass || !type.IsSerializable || type.Assembly != game) return v;
            var value = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(value, f.IsNotSerialized ? f.GetValue(v) : CopySerialized(f.GetValue(v), game, map, depth + 1));
            return value;
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject != null && gameObject.activeInHierarchy) EngineLoop.EnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step(Coroutine.Phase.Update);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineLoop.FindMethod(GetType(), methodName);
            var r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return StartCoroutine(r);
        }
        public void StopCoroutine(Coroutine co) { if (co != null) co.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.ToList()) if (c.Root == routine) c.Stop(); }
        /// <summary>
        /// Unity stops by name only the coroutines that were started with the string overload. This
        /// stub stops every running coroutine whose routine came from a method of that name, even
        /// one started with an IEnumerator.
        /// </summary>
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.ToList()) if (c.Root != null && c.Root.GetType().Name.Contains("<" + methodName + ">")) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
        public static void print(object message) { Debug.Log(message); }
    }
}
