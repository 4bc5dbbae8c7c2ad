// Stand-in for Unity UI's controls (Selectable, ColorBlock, Button, Toggle, Slider, Scrollbar,
// InputField): they keep their state and fire their events like Unity, and draw nothing.
// The host clicks a Button or Toggle through OnPointerClick, or calls onClick.Invoke() directly.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        private Image m_Image;

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

        // The Image on the same object, which Unity sets up as the target graphic.
        public Image image => m_Image != null ? m_Image : (m_Image = GetComponent<Image>());

        public virtual void Select()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Unity also refuses clicks when a parent CanvasGroup turns interaction off; only the
        /// control's own flag counts here.
        /// </summary>
        protected bool CanClick(PointerEventData eventData)
        {
            return eventData.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; set; } = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanClick(eventData))
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        private bool m_IsOn;

        public UnityEvent<bool> onValueChanged { get; set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (CanClick(eventData))
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;

        public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

        public float minValue
        {
            get => m_MinValue;
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set { m_MaxValue = value; Set(m_Value); }
        }

        public virtual float value
        {
            get => m_Value;
            set => Set(value);
        }

        // Values are rounded to whole numbers.
        public bool wholeNumbers { get; set; }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp(wholeNumbers ? Mathf.Round(input) : input, m_MinValue, m_MaxValue);
            if (m_Value == newValue)
                return;
            m_Value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }

    /// <summary>
    /// Unlike Unity's Scrollbar, there is no onValueChanged event, so setting value notifies
    /// nothing.
    /// </summary>
    public class Scrollbar : Selectable
    {
        private float m_Value;

        public float value
        {
            get => m_Value;
            set => m_Value = Mathf.Clamp01(value);
        }
    }

    public class InputField : Selectable
    {
        private bool m_Active;

        // Focused while activated and still the selected object.
        public bool isFocused => m_Active && EventSystem.current.currentSelectedGameObject == gameObject;

        public void ActivateInputField()
        {
            m_Active = true;
        }

        public void DeactivateInputField()
        {
            m_Active = false;
        }
    }
}
