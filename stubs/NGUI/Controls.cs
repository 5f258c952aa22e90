// Stand-in for NGUI's interactive controls (UIWidgetContainer, UIButtonColor, UIButton, UIToggle, UIProgressBar, UISlider, UIScrollBar, UIInput, UIEventTrigger): state and delegates; clicks and other touch events arrive as messages (OnClick, OnPress ...).
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    [NonSerialized] protected State mState = State.Normal;
    [NonSerialized] bool mColorKept;
    [NonSerialized] Color mDefaultColor;
    [SerializeField] GameObject mTweenTarget;

    /// <summary>The object whose widget takes the state colours (this object unless set).</summary>
    public GameObject tweenTarget
    {
        get { return mTweenTarget != null ? mTweenTarget : gameObject; }
        set { if (mTweenTarget == value) return; mTweenTarget = value; mColorKept = false; }
    }

    protected UIWidget Widget { get { var t = tweenTarget; return t != null ? t.GetComponent<UIWidget>() : null; } }

    void KeepDefaultColor()
    {
        if (mColorKept) return;
        mColorKept = true;
        var w = Widget;
        mDefaultColor = w != null ? w.color : Color.white;
    }

    public Color defaultColor
    {
        get { KeepDefaultColor(); return mDefaultColor; }
        set { KeepDefaultColor(); mDefaultColor = value; if (mState == State.Normal) ApplyColor(); }
    }

    public State state { get { return mState; } set { SetState(value, false); } }

    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    /// <summary>Sets the visual state; the widget takes the state's colour at once (nothing is drawn).</summary>
    public virtual void SetState(State state, bool instant)
    {
        // The instant argument is ignored and no TweenColor is started; NGUI's button fades to the
        // state colour over its duration unless instant is set.
        KeepDefaultColor();
        mState = state;
        ApplyColor();
    }

    void ApplyColor()
    {
        var w = Widget;
        if (w == null) return;
        switch (mState)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }
}

public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick delegates are running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite = string.Empty;
    public string hoverSprite = string.Empty;
    public string pressedSprite = string.Empty;
    public string disabledSprite = string.Empty;

    /// <summary>
    /// As in NGUI: the component is enabled and its collider (if any) is enabled. A button without
    /// any collider counts as clickable here, because the prefab colliders are not in this build.
    /// </summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            var col = GetComponent<Collider>();
            if (col != null) return col.enabled;
            var c2d = GetComponent<Collider2D>();
            if (c2d != null) return c2d.enabled;
            return true;
        }
        set
        {
            if (isEnabled == value) return;
            var col = GetComponent<Collider>();
            var c2d = GetComponent<Collider2D>();
            if (col != null || c2d != null)
            {
                if (col != null) col.enabled = value;
                if (c2d != null) c2d.enabled = value;
                foreach (var b in GetComponents<UIButton>()) b.SetState(value ? State.Normal : State.Disabled, false);
            }
            else enabled = value;
        }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        var target = tweenTarget;
        var sprite = target != null ? target.GetComponent<UISprite>() : null;
        if (sprite == null) return;
        string name;
        switch (state)
        {
            case State.Hover: name = hoverSprite; break;
            case State.Pressed: name = pressedSprite; break;
            case State.Disabled: name = disabledSprite; break;
            default: name = normalSprite; break;
        }
        // An empty name leaves the sprite unchanged, so with normalSprite empty a button going
        // back to Normal keeps its hover or pressed sprite; NGUI remembers the sprite's starting
        // name for the normal state.
        if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
    }

    /// <summary>NGUI's click message (UICamera sends it with SendMessage("OnClick")): runs onClick while enabled.</summary>
    protected virtual void OnClick()
    {
        if (current == null && isEnabled && UICamera.currentTouchID != -2 && UICamera.currentTouchID != -3)
        {
            current = this;
            try { EventDelegate.Execute(onClick); }
            finally { current = null; }
        }
    }
}

public class UIToggle : UIWidgetContainer
{
    public static readonly List<UIToggle> list = new List<UIToggle>();
    /// <summary>The toggle whose onChange delegates are running.</summary>
    public static UIToggle current;

    public int group = 0;
    public bool startsActive = false;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] bool mIsActive = true;
    [NonSerialized] bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
        }
    }

    void OnEnable() { if (!list.Contains(this)) list.Add(this); }
    void OnDisable() { list.Remove(this); }

    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        mIsActive = !startsActive;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled && UICamera.currentTouchID != -2) value = !value;
    }

    public void Set(bool state)
    {
        if (!mStarted) { mIsActive = state; startsActive = state; return; }
        if (mIsActive == state) return;
        if (group != 0 && state)
        {
            foreach (var t in list.ToArray())
                if (t != this && t.group == group) t.Set(false);
        }
        mIsActive = state;
        if (current == null)
        {
            var before = current;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = before; }
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

    /// <summary>The bar whose onChange delegates are running.</summary>
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public int numberOfSteps = 0;

    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

    public FillDirection fillDirection { get { return mFill; } set { mFill = value; } }

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set { Set(value, true); }
    }

    /// <summary>Sets the value; onChange runs when it changed and notify is set.</summary>
    public void Set(float val, bool notify = true)
    {
        float v = Mathf.Clamp01(val);
        if (mValue == v) return;
        float before = this.value;
        // Only the number changes: no foreground widget or thumb is resized here, whereas NGUI's
        // bar redraws itself when its value changes.
        mValue = v;
        if (notify && before != this.value && current == null && EventDelegate.IsValid(onChange))
        {
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
}

public class UISlider : UIProgressBar
{
    public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIScrollBar : UISlider
{
    [SerializeField] protected float mSize = 1f;

    /// <summary>The size of the bar's thumb, as a fraction of the whole (0..1).</summary>
    public float barSize { get { return mSize; } set { float v = Mathf.Clamp01(value); if (mSize != v) mSize = v; } }
}

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }

    /// <summary>The input whose delegates are running.</summary>
    public static UIInput current;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    [NonSerialized] string mDefaultText;
    public int characterLimit = 0;
    /// <summary>
    /// savedAs is never read in this stub; NGUI's input saves its value in PlayerPrefs under this
    /// key and loads it back on start.
    /// </summary>
    public string savedAs = string.Empty;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [NonSerialized] string mValue = string.Empty;

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? string.Empty;
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (mValue == v) return;
            mValue = v;
            UpdateLabel();
            if (current == null && EventDelegate.IsValid(onChange))
            {
                current = this;
                try { EventDelegate.Execute(onChange); }
                finally { current = null; }
            }
        }
    }

    /// <summary>
    /// Only stores the flag; in NGUI setting it selects or deselects the input through UICamera.
    /// </summary>
    public bool isSelected { get; set; }

    /// <summary>The text the label shows while the input is empty (the label's own text at first).</summary>
    public string defaultText
    {
        get { if (mDefaultText == null) mDefaultText = label != null ? label.text : string.Empty; return mDefaultText; }
        set { mDefaultText = value ?? string.Empty; UpdateLabel(); }
    }

    public void Submit()
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(onSubmit); }
        finally { current = null; }
    }

    public void UpdateLabel()
    {
        if (label == null) return;
        if (mDefaultText == null) mDefaultText = label.text;
        if (string.IsNullOrEmpty(mValue)) label.text = mDefaultText;
        else label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
    }
}

/// <summary>Runs delegate lists for the NGUI touch messages sent to its object.</summary>
public class UIEventTrigger : MonoBehaviour
{
    /// <summary>The trigger whose delegates are running.</summary>
    public static UIEventTrigger current;

    /// <summary>
    /// Only these lists exist, so hover, select, double-click, drag and drop messages reach no
    /// delegates here; NGUI's trigger has lists for them as well.
    /// </summary>
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();
    public List<EventDelegate> onDragOver = new List<EventDelegate>();
    public List<EventDelegate> onDragOut = new List<EventDelegate>();

    void Run(List<EventDelegate> list)
    {
        if (current != null || !isActiveAndEnabled) return;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }

    void OnPress(bool pressed) { Run(pressed ? onPress : onRelease); }
    void OnClick() { Run(onClick); }
    void OnDragStart() { Run(onDragStart); }
    void OnDragEnd() { Run(onDragEnd); }
    void OnDragOver(GameObject go) { Run(onDragOver); }
    void OnDragOut(GameObject go) { Run(onDragOut); }
}
