// Stand-in for the Unity engine's UnityEngine.UI: component state and events, no layout or
// drawing. Graphic (Text, Image), Selectable (Button, Toggle, Slider, InputField), ToggleGroup,
// ScrollRect; the host's "click" calls Button.Press, Toggle.Press or the pointer handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// Does nothing here, where Unity resizes to the sprite or texture.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }

        /// <summary>Plain: one line of the font size a line of text.</summary>
        public float preferredHeight { get { return (m_Text.Split('\n').Length) * (m_FontSize + 2f); } }
        /// <summary>
        /// Counts characters times font size rather than measuring glyphs: "ab\nxyz" at size 14
        /// gives 3 × 14 = 42.
        /// </summary>
        public float preferredWidth { get { return m_Text.Split('\n').Max(l => l.Length) * m_FontSize; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        /// <summary>
        /// Shares the field with sprite, so setting overrideSprite replaces sprite too, unlike
        /// Unity, where the override is kept apart and sprite is left alone.
        /// </summary>
        public Sprite overrideSprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public Type type { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get; set; }

        /// <summary>Interactable unless a CanvasGroup above it says otherwise.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            return true;
        }

        /// <summary>Press and release: the pressed look and the selection, which nothing here draws.</summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
        public Image image { get { return targetGraphic as Image ?? GetComponent<Image>(); } set { targetGraphic = value; } }

        /// <summary>What a tap does: onClick, while the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic { get; set; }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this); }
            }
        }

        /// <summary>Setting a new value raises onValueChanged; a toggle turned on in a group turns
        /// the others off, and the only one on stays on unless the group allows switching off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                if (!value && m_Group != null && m_Group.isActiveAndEnabled && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        void Awake() { if (m_Group != null) m_Group.RegisterToggle(this); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in m_Toggles.ToArray())
                if (t != toggle && t.isOn) { bool keep = allowSwitchOff; allowSwitchOff = true; t.isOn = false; allowSwitchOff = keep; }
        }

        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
        public IEnumerable<Toggle> ActiveToggles() { return m_Toggles.Where(t => t.isOn); }

        public void SetAllTogglesOff()
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray()) t.isOn = false;
            allowSwitchOff = keep;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] private float m_Value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, false); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, false); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { m_WholeNumbers = value; Set(m_Value, false); } }
        /// <summary>
        /// Read-only here, where Unity also lets it be set.
        /// </summary>
        public float normalizedValue { get { return m_MaxValue == m_MinValue ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue); } }

        /// <summary>Clamped to [minValue, maxValue], rounded when wholeNumbers; a change raises
        /// onValueChanged.</summary>
        public float value { get { return m_Value; } set { Set(value, true); } }

        void Set(float input, bool notify)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (v == m_Value) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }

        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public InputType inputType { get; set; }
        private Graphic m_Placeholder;
        private Text m_TextComponent;

        public Graphic placeholder { get { return m_Placeholder ?? (m_Placeholder = PlaceholderPart<Text>(null, "Placeholder")); } set { m_Placeholder = value; } }
        public Text textComponent { get { return m_TextComponent = PlaceholderPart(m_TextComponent, "Text"); } set { m_TextComponent = value; } }
        /// <summary>
        /// Always false, since nothing here takes keyboard focus.
        /// </summary>
        public bool isFocused { get { return false; } }

        /// <summary>Cut to characterLimit; a change raises onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                // Only the length limit is applied; contentType validation, which Unity applies,
                // is not done here.
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }

        /// <summary>What typing and leaving the field does (the host's "type").</summary>
        public void Type(string value)
        {
            text = value;
            onEndEdit.Invoke(m_Text);
        }

        /// <summary>
        /// Does nothing here; no field gains focus.
        /// </summary>
        public void ActivateInputField() { }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get { return m_Content = PlaceholderPart(m_Content, "Viewport/Content"); } set { m_Content = value; } }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                // Only stores the value and raises onValueChanged; the content is not moved as in
                // Unity.
                if (value == m_NormalizedPosition) return;
                m_NormalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement() { velocity = Vector2.zero; }

        /// <summary>
        /// Empty, so there is no elastic pull-back, inertia or clamping, and velocity is never
        /// used.
        /// </summary>
        protected virtual void LateUpdate() { }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (content != null) content.anchoredPosition = position;
        }

        /// <summary>
        /// All three drag handlers are empty, so dragging never scrolls the content here, unlike
        /// Unity.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
