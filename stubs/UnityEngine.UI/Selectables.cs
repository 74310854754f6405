// Stand-in for the controls of UnityEngine.UI (Unity engine): Selectable, Button, Toggle,
// ToggleGroup, Slider and InputField. Setters fire the change events when the value changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct Navigation
    {
        public enum Mode { Automatic, Explicit }

        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
    }

    /// <summary>A control that can be selected: a press selects it; one control is selected at a time.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        internal static Selectable s_selected;

        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; }

        public virtual void Select()
        {
            if (s_selected == this)
                return;
            s_selected = this;
            OnSelect(new BaseEventData());
        }

        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsActive() && interactable)
                Select();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }

        private void Press()
        {
            if (IsActive() && interactable)
                onClick.Invoke();
        }
    }

    /// <summary>A click flips it, except that a toggle on in a group stays on.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();
        private bool _isOn;
        private ToggleGroup _group;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                if (value && _group != null)
                    _group.TurnOthersOff(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                _group = value;
                if (_isOn && value != null)
                    value.TurnOthersOff(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Flip(); }

        private void Flip()
        {
            if (IsActive() && interactable && !(_isOn && _group != null))
                isOn = !_isOn;
        }
    }

    /// <summary>The active toggles whose group is this one: turning one on turns the others off.</summary>
    public class ToggleGroup : UIBehaviour
    {
        internal void TurnOthersOff(Toggle on)
        {
            foreach (Toggle toggle in FindObjectsOfType<Toggle>())
            {
                if (toggle != on && toggle.group == this)
                    toggle.isOn = false;
            }
        }
    }

    /// <summary>A press or a drag sets the value from the pointer's place along it: minValue at its left end.</summary>
    public class Slider : Selectable, IDragHandler
    {
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }
        private float _value;

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            RectTransform rect = transform as RectTransform;
            if (!IsActive() || !interactable || rect == null)
                return;
            float v = minValue + (maxValue - minValue) * Mathf.Clamp01(rect.InverseTransformPoint(eventData.position).x / rect.rect.width + 0.5f);
            value = wholeNumbers ? (float)System.Math.Round(v) : v;
        }

        public float value
        {
            get { return _value; }
            set
            {
                if (_value == value)
                    return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>StandInPointer.Type enters text as a user would: onValueChange, then onEndEdit.</summary>
    public class InputField : Selectable
    {
        public UnityEvent<string> onValueChange { get; } = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? string.Empty;
                if (_text == value)
                    return;
                _text = value;
                onValueChange.Invoke(value);
            }
        }

        /// <summary>The caret is not kept, so there is nothing to move.</summary>
        public void MoveTextEnd(bool shift) { }
    }
}
