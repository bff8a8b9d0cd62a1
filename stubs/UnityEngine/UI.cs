// Stand-in for the Unity engine's UI module (UnityEngine.UI and the Canvas types): widgets as
// plain state. Setting Toggle.isOn, Slider.value or InputField.text fires onValueChanged, as in
// the engine; Button.onClick is invoked by whoever clicks (a test, or the host). Nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }
        public string sortingLayerName { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    /// <summary>Measures text as if each character were a square of the font size (half width for ASCII).</summary>
    public class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            float w = 0;
            foreach (char c in str ?? "") w += c < 128 ? settings.fontSize / 2f : settings.fontSize;
            return w;
        }
        public float GetPreferredHeight(string str, TextGenerationSettings settings) { return settings.fontSize; }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return rect.rect.Contains(screenPoint - (Vector2)rect.position);
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return RectangleContainsScreenPoint(rect, screenPoint);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public virtual Material material { get; set; }
        public virtual Texture mainTexture { get { return null; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Text : MaskableGraphic
    {
        string textValue = "";
        readonly TextGenerator generator = new TextGenerator();

        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public float pixelsPerUnit { get { return 1f; } }
        public TextGenerator cachedTextGenerator { get { return generator; } }
        public TextGenerator cachedTextGeneratorForLayout { get { return generator; } }
        public virtual float preferredWidth { get { return generator.GetPreferredWidth(text, GetGenerationSettings(Vector2.zero)); } }
        public virtual float preferredHeight { get { return fontSize * lineSpacing; } }
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) { return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents }; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }

        float fill = 1f;
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
        public Type type { get; set; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool fillClockwise { get; set; } = true;
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
        public bool preserveAspect { get; set; }
        public override Texture mainTexture { get { return sprite == null ? null : sprite.texture; } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture { get { return texture; } }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f }; } }
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public virtual void Select() { }
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public enum ToggleTransition { None, Fade }

        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public Graphic graphic { get; set; }
        public ToggleTransition toggleTransition { get; set; }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null) toggleGroup.UnregisterToggle(this);
                toggleGroup = value;
                if (value != null) { value.RegisterToggle(this); if (on) value.NotifyToggleOn(this); }
            }
        }

        public bool isOn { get { return on; } set { Set(value, true); } }

        void Set(bool value, bool send)
        {
            if (on == value) return;
            if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && toggleGroup.IsOnlyOn(this) && send) return;
            on = value;
            if (graphic != null) graphic.enabled = value;
            if (value && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
            if (send) onValueChanged.Invoke(value);
        }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        protected override void OnDestroy() { if (toggleGroup != null) toggleGroup.UnregisterToggle(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        public void UnregisterToggle(Toggle t) { toggles.Remove(t); }
        internal bool IsOnlyOn(Toggle t)
        {
            foreach (Toggle o in toggles) if (o != t && o.isOn) return false;
            return true;
        }
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle && t.isOn)
                {
                    bool keep = allowSwitchOff;
                    allowSwitchOff = true;
                    t.isOn = false;
                    allowSwitchOff = keep;
                }
        }
        public bool AnyTogglesOn() { foreach (Toggle t in toggles) if (t.isOn) return true; return false; }
        public IEnumerable<Toggle> ActiveToggles() { foreach (Toggle t in toggles.ToArray()) if (t.isOn) yield return t; }
        public void SetAllTogglesOff()
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles.ToArray()) t.isOn = false;
            allowSwitchOff = keep;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        float current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public Direction direction { get; set; }

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = Mathf.Round(v);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
        public float normalizedValue
        {
            get { return maxValue == minValue ? 0f : (current - minValue) / (maxValue - minValue); }
            set { this.value = minValue + (maxValue - minValue) * value; }
        }
        public void SetValueWithoutNotify(float input) { current = Mathf.Clamp(input, minValue, maxValue); }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value { get; set; }
        public float size { get; set; }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
        public enum InputType { Standard, AutoCorrect, Password }

        string textValue = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public LineType lineType { get; set; }
        public InputType inputType { get; set; }
        public Graphic placeholder { get; set; }
        public Text textComponent { get; set; }
        public bool readOnly { get; set; }
        public bool isFocused { get { return false; } }

        public string text
        {
            get { return textValue; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == textValue) return;
                textValue = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }
        public void ActivateInputField() { }
        public void DeactivateInputField() { }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float elasticity { get; set; } = 0.1f;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 normalizedPosition { get; set; }
        public float horizontalNormalizedPosition
        {
            get { return normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, normalizedPosition.y); onValueChanged.Invoke(normalizedPosition); }
        }
        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); onValueChanged.Invoke(normalizedPosition); }
        }
        public void StopMovement() { velocity = Vector2.zero; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Corner startCorner { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
        public float minHeight { get; set; } = -1;
        public float preferredWidth { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(750, 1334);
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public class GraphicRaycaster : UIBehaviour { }
    public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
    public class RectMask2D : UIBehaviour { }

    public abstract class BaseMeshEffect : UIBehaviour { }
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0, 0, 0, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1, -1);
        public bool useGraphicAlpha { get; set; } = true;
    }
    public class Outline : Shadow { }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
