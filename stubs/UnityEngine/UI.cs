// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems): nothing is drawn; text, images, values and click listeners are kept, and a click handed to a button runs its listeners.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerPress { get; set; }
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public virtual Texture mainTexture { get { return null; } }
        /// <summary>
        /// Empty here; in Unity it marks the graphic's layout, vertices and material for rebuild.
        /// </summary>
        public void SetAllDirty() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        string value = string.Empty;
        public string text { get { return value; } set { this.value = value ?? string.Empty; } }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        /// <summary>
        /// Not clamped here; Unity's Image clamps fillAmount to 0..1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
        public bool preserveAspect { get; set; }
        public override Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }
        /// <summary>
        /// Empty here; Unity sizes the RectTransform to the sprite's pixel size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return texture; } }
        public void SetNativeSize() { }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public virtual bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
        /// <summary>A click on an active, interactable button runs its listeners.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) clicked.Invoke(); }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float current;
        float barSize = 0.2f;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public Direction direction { get; set; }
        public int numberOfSteps { get; set; }
        public float size { get { return barSize; } set { barSize = Mathf.Clamp01(value); } }
        public float value
        {
            get { return current; }
            // Unity also rounds the clamped value to numberOfSteps when that is above 1; here
            // numberOfSteps is ignored.
            set { float v = Mathf.Clamp01(value); if (v == current) return; current = v; onValueChanged.Invoke(v); }
        }
    }
}
