// Stand-in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UILabel, UITexture, UIPanel, NGUIText): they keep text, sprite names, colours, alpha, depth and clip regions and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
    public virtual float finalAlpha { get { return alpha; } }
    public virtual void Invalidate(bool includeChildren) { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected Pivot mPivot = Pivot.Center;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { var c = mColor; c.a = value; mColor = c; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int width { get { return mWidth; } set { mWidth = Math.Max(value, 2); } }
    public int height { get { return mHeight; } set { mHeight = Math.Max(value, 2); } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public bool isVisible { get { return isActiveAndEnabled && mColor.a > 0.001f; } }
    public virtual Texture mainTexture { get { return null; } set { } }

    [NonSerialized] Material mMaterial;
    /// <summary>The material the widget is drawn with (kept; nothing is drawn).</summary>
    public virtual Material material { get { return mMaterial; } set { mMaterial = value; } }

    /// <summary>The widget's size in its own space (width, height).</summary>
    public virtual Vector3 localSize { get { return new Vector3(mWidth, mHeight, 0f); } }

    /// <summary>Offset of the widget's rectangle from its pivot point, in fractions of its size (0,0 = bottom left).</summary>
    public Vector2 pivotOffset
    {
        get
        {
            switch (mPivot)
            {
                case Pivot.TopLeft: return new Vector2(0f, 1f);
                case Pivot.Top: return new Vector2(0.5f, 1f);
                case Pivot.TopRight: return new Vector2(1f, 1f);
                case Pivot.Left: return new Vector2(0f, 0.5f);
                case Pivot.Right: return new Vector2(1f, 0.5f);
                case Pivot.BottomLeft: return new Vector2(0f, 0f);
                case Pivot.Bottom: return new Vector2(0.5f, 0f);
                case Pivot.BottomRight: return new Vector2(1f, 0f);
                default: return new Vector2(0.5f, 0.5f);
            }
        }
    }

    /// <summary>The four corners (bottom left, top left, top right, bottom right) in the widget's own space.</summary>
    public Vector3[] localCorners
    {
        get
        {
            var po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public void SetDimensions(int w, int h) { width = w; height = h; }
    public virtual void MakePixelPerfect() { }
    public void ResizeCollider() { }
    public virtual void MarkAsChanged() { }
}

public abstract class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    [SerializeField] protected Flip mFlip = Flip.Nothing;

    public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = string.Empty;
    [SerializeField] float mFillAmount = 1f;

    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIBasicSprite
{
    [NonSerialized] Texture mTexture;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    /// <summary>Raised whenever a label's text changes (stand-in hook so a console can show what the screen shows).</summary>
    public static event Action<UILabel, string> TextChanged;

    [SerializeField] string mText = string.Empty;
    [SerializeField] int mFontSize = 16;
    [SerializeField] int mDefaultFontSize = 16;
    [SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] int mMaxLineCount = 0;
    [SerializeField] bool mOverflowEllipsis = false;
    [SerializeField] int mOverflowWidth = 0;
    [SerializeField] Color mEffectColor = Color.black;

    public string text
    {
        get { return mText; }
        set
        {
            if (mText == value) return;
            mText = value ?? string.Empty;
            var h = TextChanged;
            if (h != null) h(this, mText);
        }
    }
    public int fontSize { get { return mFontSize; } set { mFontSize = Mathf.Clamp(value, 0, 256); } }
    /// <summary>The size the label's font was made with (the prefab's size); setting fontSize does not change it.</summary>
    public int defaultFontSize { get { return mDefaultFontSize; } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
    public bool overflowEllipsis { get { return mOverflowEllipsis; } set { mOverflowEllipsis = value; } }
    /// <summary>Widest a ResizeFreely label may grow before it wraps (0 = no limit).</summary>
    public int overflowWidth { get { return mOverflowWidth; } set { mOverflowWidth = Math.Max(0, value); } }
    /// <summary>Colour of the shadow/outline effect.</summary>
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
}

public class UIPanel : UIRect
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public static readonly List<UIPanel> list = new List<UIPanel>();

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] int mSortingOrder = 0;
    [SerializeField] Clipping mClipping = Clipping.None;
    [SerializeField] Vector4 mClipRange = Vector4.zero;
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

    public Clipping clipping { get { return mClipping; } set { mClipping = value; } }
    public bool hasClipping { get { return mClipping == Clipping.SoftClip || mClipping == Clipping.TextureMask; } }
    /// <summary>The clip rectangle: centre x, y and size z (width), w (height).</summary>
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>Width of the panel: its clip region when clipped (or one was set), else the screen.</summary>
    public float width { get { return GetViewSize().x; } }
    public float height { get { return GetViewSize().y; } }

    public Vector2 GetViewSize()
    {
        if (mClipping != Clipping.None || mClipRange.z > 0f || mClipRange.w > 0f) return new Vector2(mClipRange.z, mClipRange.w);
        return NGUITools.screenSize;
    }

    /// <summary>Sets the clip region (centre x, y and size), clipping the panel.</summary>
    public void SetRect(float x, float y, float width, float height)
    {
        mClipRange = new Vector4(x, y, Mathf.Round(width), Mathf.Round(height));
        if (mClipping == Clipping.None) mClipping = Clipping.SoftClip;
    }

    public void Refresh() { }

    protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    protected virtual void OnDisable() { list.Remove(this); }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}
