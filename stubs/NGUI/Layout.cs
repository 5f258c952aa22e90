// Stand-in for NGUI's layout and root parts (UIGrid, UITable, UIScrollView, UIDragScrollView, SpringPanel, UIWrapContent, UIRoot, UICamera, NGUIMath): grids and tables place their children, nothing is drawn or touched.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = false;
    [NonSerialized] public OnReposition onReposition;
    [NonSerialized] public Comparison<Transform> onCustomSort;

    [NonSerialized] bool mReposition;

    /// <summary>Asks for a reposition on the next update.</summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        var list = transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf).ToList();
        switch (sorting)
        {
            case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) list.Sort(onCustomSort); break;
        }
        return list;
    }

    protected virtual void Start() { Reposition(); enabled = false; }

    protected virtual void Update() { if (mReposition) Reposition(); enabled = false; }

    /// <summary>Places the children cell by cell (first cell at the origin, rows going down).</summary>
    public virtual void Reposition()
    {
        mReposition = false;
        int x = 0, y = 0;
        foreach (var t in GetChildList())
        {
            var z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
        }
        if (onReposition != null) onReposition();
    }
}

public class UITable : UIWidgetContainer
{
    public enum Direction { Down, Up }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    [NonSerialized] public OnReposition onReposition;
    [NonSerialized] public Comparison<Transform> onCustomSort;

    [NonSerialized] bool mReposition;

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    public List<Transform> GetChildList()
    {
        var list = transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf).ToList();
        switch (sorting)
        {
            case Sorting.Alphabetic: list.Sort((a, b) => string.CompareOrdinal(a.name, b.name)); break;
            case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
            case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
            case Sorting.Custom: if (onCustomSort != null) list.Sort(onCustomSort); break;
        }
        return list;
    }

    protected virtual void Start() { Reposition(); enabled = false; }

    protected virtual void LateUpdate() { if (mReposition) Reposition(); enabled = false; }

    static Vector2 SizeOf(Transform t)
    {
        var w = t.GetComponent<UIWidget>() ?? t.GetComponentInChildren<UIWidget>();
        return w != null ? new Vector2(w.width, w.height) : Vector2.zero;
    }

    /// <summary>Places the children in rows (columns per row, 0 = one row), each cell sized by its widget.</summary>
    public virtual void Reposition()
    {
        mReposition = false;
        var children = GetChildList();
        int perRow = columns > 0 ? columns : Math.Max(children.Count, 1);
        float y = 0f;
        for (int start = 0; start < children.Count; start += perRow)
        {
            var row = children.Skip(start).Take(perRow).ToList();
            float x = 0f, rowHeight = 0f;
            foreach (var t in row)
            {
                var size = SizeOf(t);
                float py = direction == Direction.Down ? -y : y;
                t.localPosition = new Vector3(x + padding.x, py - padding.y, t.localPosition.z);
                x += size.x + padding.x * 2f;
                rowHeight = Math.Max(rowHeight, size.y);
            }
            y += rowHeight + padding.y * 2f;
        }
        if (onReposition != null) onReposition();
    }
}

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public Movement movement = Movement.Horizontal;
    public bool restrictWithinPanel = true;
    [NonSerialized] Vector2 mDragAmount;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
    public Vector2 dragAmount { get { return mDragAmount; } }

    /// <summary>The bounds of the widgets below the scroll view, in its own space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    public void ResetPosition() { SetDragAmount(0f, 0f, false); }
    public void UpdatePosition() { }
    public void UpdateScrollbars() { }
    public void UpdateScrollbars(bool recalculateBounds) { }
    public void SetDragAmount(float x, float y, bool updateScrollbars) { mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y)); }
    public void MoveRelative(Vector3 relative) { transform.localPosition += relative; }
    public void MoveAbsolute(Vector3 absolute) { MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero)); }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public static readonly List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.Flexible;
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight { get { return scalingStyle == Scaling.Flexible ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; } }

    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }
}

public class UIDragScrollView : MonoBehaviour
{
    /// <summary>The scroll view that a drag on this object moves.</summary>
    public UIScrollView scrollView;
}

/// <summary>Springs a panel's position towards a target; only enabled or disabled by the code.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;
}

/// <summary>Places its children in a row or column, itemSize apart, and hands each to onInitializeItem
/// with its real index (its position over itemSize; going down a column the index goes negative).</summary>
public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;
    public bool hideInactive = false;
    public OnInitializeItem onInitializeItem;

    [NonSerialized] bool mHorizontal;
    [NonSerialized] readonly List<Transform> mChildren = new List<Transform>();

    protected virtual void Start() { SortBasedOnScrollMovement(); }

    /// <summary>Orders the children by their position along the scroll direction and lays them out again.</summary>
    public void SortBasedOnScrollMovement()
    {
        var sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        mHorizontal = sv != null && sv.movement == UIScrollView.Movement.Horizontal;
        mChildren.Clear();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeInHierarchy) mChildren.Add(t);
        if (mHorizontal) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        for (int i = 0; i < mChildren.Count; ++i)
        {
            var t = mChildren[i];
            t.localPosition = mHorizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
            UpdateItem(t, i);
        }
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mHorizontal ? Mathf.RoundToInt(item.localPosition.x / itemSize) : Mathf.RoundToInt(item.localPosition.y / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }
}

public class UICamera : MonoBehaviour
{
    /// <summary>One touch (or the mouse) and the object it is over.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public GameObject current;
        public GameObject pressed;
    }

    /// <summary>Which touch the current event comes from: -1 the left mouse button (the default here).</summary>
    public static int currentTouchID = -1;
    public static GameObject selectedObject;
    public static GameObject hoveredObject;
    public static Camera currentCamera;
    /// <summary>Touches now on the screen (none here: no device).</summary>
    public static readonly List<MouseOrTouch> activeTouches = new List<MouseOrTouch>();

    /// <summary>Layers whose objects receive touch events.</summary>
    public LayerMask eventReceiverMask = -1;
}

public static class NGUIMath
{
    /// <summary>Moves the UI object over the point where worldCam sees worldPos (through the camera drawing the object's layer).</summary>
    public static void OverlayPosition(this Transform trans, Vector3 worldPos, Camera worldCam)
    {
        var myCam = NGUITools.FindCameraForLayer(trans.gameObject.layer);
        if (myCam != null) OverlayPosition(trans, worldPos, worldCam, myCam);
    }

    public static void OverlayPosition(this Transform trans, Vector3 worldPos, Camera worldCam, Camera myCam)
    {
        worldPos = worldCam.WorldToViewportPoint(worldPos);
        worldPos = myCam.ViewportToWorldPoint(worldPos);
        var parent = trans.parent;
        trans.localPosition = parent != null ? parent.InverseTransformPoint(worldPos) : worldPos;
    }

    /// <summary>Bounds of the active widgets under content, in relativeTo's space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool any = false;
        var b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (var w in content.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled || !w.gameObject.activeInHierarchy) continue;
            foreach (var c in w.localCorners)
            {
                var p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}
