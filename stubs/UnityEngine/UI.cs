// Stand-in for the Unity engine's UI module (UnityEngine.UI and the Canvas types): widgets as
// plain state. Setting Toggle.isOn, Slider.value or InputField.text fires onValueChanged, as in
// the engine; Button.onClick is invoked by whoever clicks (a test, or the host). Nothing renders.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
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
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The screen point is returned unchanged and the result is always true, with the
            // rectangle and camera ignored. Unity projects onto the rectangle's plane and can
            // return false.
            worldPoint = screenPoint;
            return true;
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The local point is the screen point minus the rectangle's position. Camera, rotation
            // and scale play no part, unlike in Unity.
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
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
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        string textValue = "";
        readonly TextGenerator generator = new TextGenerator();

        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
        public int fontSize { get; set; } = 14;
        public float pixelsPerUnit { get { return 1f; } }
        public TextGenerator cachedTextGenerator { get { return generator; } }
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) { return new TextGenerationSettings { fontSize = fontSize }; }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        float fill = 1f;
        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class RawImage : Graphic { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get; set; }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// The event data is ignored, so any pointer button clicks. Unity's Button responds only to
        /// the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        ToggleGroup toggleGroup;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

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

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && toggleGroup.IsOnlyOn(this)) return;
                on = value;
                if (value && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) isOn = !isOn;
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
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float maxValue { get; set; } = 1f;
        public RectTransform fillRect { get; set; }

        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp(value, 0f, maxValue);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        string textValue = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>
        /// This is always false in the stub, unlike Unity, where it reports keyboard focus.
        /// </summary>
        public bool isFocused { get { return false; } }

        public string text
        {
            get { return textValue; }
            set
            {
                string v = value ?? "";
                if (v == textValue) return;
                textValue = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public Vector2 normalizedPosition { get; set; }
        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); onValueChanged.Invoke(normalizedPosition); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get; set; } = 2;
    }

    public class ContentSizeFitter : UIBehaviour { }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }
    public class Outline : UIBehaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// The body is empty, so no layout is computed. Unity recalculates the layout at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
