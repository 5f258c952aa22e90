// Stand-in for NGUI's EventDelegate: a callback or a (target, method name) pair kept in lists and executed in order.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCachedCallback;
    [NonSerialized] bool mRawDelegate;

    /// <summary>Removed from its list after it has run once.</summary>
    public bool oneShot = false;

    public EventDelegate() { }

    /// <summary>A delegate list as Instantiate copies it (Unity serialises it): a list of its own with the
    /// target-and-method delegates, the target pointed into the copy; callbacks added by code are not kept.</summary>
    internal static List<EventDelegate> Copy(List<EventDelegate> list, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
    {
        var copy = new List<EventDelegate>();
        foreach (var d in list)
        {
            if (d == null || d.mRawDelegate || d.mTarget == null) continue;
            UnityEngine.Object mapped;
            copy.Add(new EventDelegate(map.TryGetValue(d.mTarget, out mapped) ? (MonoBehaviour)mapped : d.mTarget, d.mMethodName) { oneShot = d.oneShot });
        }
        return copy;
    }
    public EventDelegate(Callback call) { Set(call); }
    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCachedCallback = null; mRawDelegate = false; } }
    public string methodName { get { return mMethodName; } set { mMethodName = value; mCachedCallback = null; mRawDelegate = false; } }

    public bool isValid
    {
        get { return (mRawDelegate && mCachedCallback != null) || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    public bool isEnabled
    {
        get
        {
            if (mRawDelegate && mCachedCallback != null) return true;
            if (mTarget == null) return false;
            return mTarget.enabled;
        }
    }

    public void Set(Callback call)
    {
        Clear();
        if (call == null) return;
        var mb = call.Target as MonoBehaviour;
        if (mb != null && !call.Method.Name.Contains("<"))
        {
            mTarget = mb;
            mMethodName = call.Method.Name;
        }
        else
        {
            mRawDelegate = true;
        }
        mCachedCallback = call;
    }

    public void Set(MonoBehaviour target, string methodName)
    {
        Clear();
        mTarget = target;
        mMethodName = methodName;
    }

    public void Clear()
    {
        mTarget = null;
        mMethodName = null;
        mRawDelegate = false;
        mCachedCallback = null;
    }

    static MethodInfo FindMethod(Type type, string name)
    {
        for (var t = type; t != null; t = t.BaseType)
        {
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == name) return m;
        }
        return null;
    }

    /// <summary>Runs the callback; false when there is nothing valid to run.</summary>
    public bool Execute()
    {
        if (mCachedCallback != null && (mRawDelegate || mTarget != null))
        {
            mCachedCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        var method = FindMethod(mTarget.GetType(), mMethodName);
        if (method == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        // Each parameter gets its declared default, or the zero value of a value type, or null;
        // NGUI's delegate passes the parameter values stored on it instead.
        var ps = method.GetParameters();
        object[] args = null;
        if (ps.Length > 0)
        {
            args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
        }
        try { method.Invoke(method.IsStatic ? null : mTarget, args); }
        catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        var cb = obj as Callback;
        if (cb != null)
        {
            if (mCachedCallback != null && mCachedCallback.Equals(cb)) return true;
            var mb = cb.Target as MonoBehaviour;
            return mb != null && mTarget == mb && string.Equals(mMethodName, cb.Method.Name);
        }
        var del = obj as EventDelegate;
        if (del != null)
        {
            if (ReferenceEquals(del, this)) return true;
            if (mRawDelegate || del.mRawDelegate) return mCachedCallback != null && mCachedCallback.Equals(del.mCachedCallback);
            return mTarget == del.mTarget && string.Equals(mMethodName, del.mMethodName);
        }
        return false;
    }

    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

    public override string ToString()
    {
        if (mTarget != null) return mTarget.GetType().Name + "/" + mMethodName;
        return mRawDelegate ? "[delegate]" : null;
    }

    /// <summary>Runs every delegate in the list; one-shot ones are removed after they ran.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count;)
        {
            var del = list[i];
            if (del != null)
            {
                try { del.Execute(); }
                catch (Exception ex) { Debug.LogException(ex); }
                if (i >= list.Count) break;
                if (list[i] != del) continue;
                if (del.oneShot) { list.RemoveAt(i); continue; }
            }
            ++i;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (var d in list) if (d != null && d.isValid) return true;
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        var del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (var d in list) if (d != null && d.Equals(callback)) return d;
        var del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        foreach (var d in list) if (d != null && d.Equals(ev)) return;
        var copy = new EventDelegate { mTarget = ev.mTarget, mMethodName = ev.mMethodName, mCachedCallback = ev.mCachedCallback, mRawDelegate = ev.mRawDelegate, oneShot = oneShot };
        list.Add(copy);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
            if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
        return false;
    }
}
