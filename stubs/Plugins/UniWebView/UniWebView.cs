// Stand-in for the UniWebView in-app browser: keeps its frame, URL and shown state; no page is fetched or shown, so no page-finished event is raised.
using System;
using UnityEngine;

public enum UniWebViewTransitionEdge { None = 0, Top, Left, Bottom, Right }

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void OrientationChangedDelegate(UniWebView webView, ScreenOrientation orientation);

    public event PageFinishedDelegate OnPageFinished;
    public event OrientationChangedDelegate OnOrientationChanged;

    public Rect Frame { get; set; }
    public string Url { get; private set; }
    public bool BackButtonEnabled { get; private set; } = true;
    public bool Shown { get; private set; }

    /// <summary>Takes the URL; there is no browser here, so the page never finishes loading.</summary>
    public void Load(string url) { Url = url; }

    public bool Show(bool fade = false, UniWebViewTransitionEdge transitionType = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        Shown = true;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public void UpdateFrame() { }

    public void SetBackButtonEnabled(bool enabled) { BackButtonEnabled = enabled; }
}
