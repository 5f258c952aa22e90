// Stand-in for NGUI's NGUITools helpers (object creation, activation, lookups, sound volume).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    static bool mLoaded;
    static float mGlobalVolume = 1f;

    /// <summary>Volume for NGUI sounds, kept in PlayerPrefs "Sound" as NGUI does.</summary>
    public static float soundVolume
    {
        get
        {
            if (!mLoaded) { mLoaded = true; mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f); }
            return mGlobalVolume;
        }
        set
        {
            if (mGlobalVolume != value || !mLoaded)
            {
                mLoaded = true;
                mGlobalVolume = value;
                PlayerPrefs.SetFloat("Sound", value);
            }
        }
    }

    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

    public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }
    /// <summary>
    /// compatibilityMode is ignored and only this object's active flag changes; NGUI's version in
    /// that mode also activates the children.
    /// </summary>
    public static void SetActive(GameObject go, bool state, bool compatibilityMode) { if (go != null) go.SetActive(state); }

    public static GameObject AddChild(GameObject parent) { return AddChild(parent, true); }
    public static GameObject AddChild(GameObject parent, bool undo)
    {
        var go = new GameObject();
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            go.transform.SetParent(parent.transform, false);
            go.layer = parent.layer;
        }
        return go;
    }
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        var go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    public static void Destroy(Object obj) { if (obj != null) Object.Destroy(obj); }
    public static void DestroyImmediate(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }

    /// <summary>Destroys every child of the transform (an extension method, as in NGUI).</summary>
    public static void DestroyChildren(this Transform t)
    {
        var children = new List<GameObject>();
        foreach (Transform c in t) children.Add(c.gameObject);
        foreach (var go in children) Object.Destroy(go);
    }

    public static T FindInParents<T>(GameObject go) where T : Component { return go == null ? null : go.GetComponentInParent<T>(); }
    public static T FindInParents<T>(Transform trans) where T : Component { return trans == null ? null : trans.gameObject.GetComponentInParent<T>(); }

    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        var cam = Camera.main;
        if (cam != null && (cam.cullingMask & mask) != 0) return cam;
        foreach (var c in Camera.allCameras) if (c != null && c.enabled && (c.cullingMask & mask) != 0) return c;
        return null;
    }

    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (var t = obj.transform.parent; t != null; t = t.parent) path = t.name + "\\" + path;
        return path;
    }

    public static AudioSource PlaySound(AudioClip clip) { return PlaySound(clip, 1f, 1f); }
    public static AudioSource PlaySound(AudioClip clip, float volume) { return PlaySound(clip, volume, 1f); }
    /// <summary>
    /// Plays nothing and always returns null; NGUI plays the clip through an AudioSource on the
    /// audio listener's object, scaled by soundVolume.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch) { return null; }
}
