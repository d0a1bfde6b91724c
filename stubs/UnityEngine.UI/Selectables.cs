// Stand-in for UnityEngine.UI's selectables (no Unity here): Selectable, Button, Toggle, ToggleGroup, InputField, Slider hold their state and fire their events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public static ColorBlock defaultColorBlock { get { return new ColorBlock { normalColor = Color.white }; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        // As in Unity, a selectable takes the press itself, so a parent's press handler does not swallow its click.
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public virtual bool IsInteractable() { return m_Interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        internal static readonly List<Toggle> all = new List<Toggle>();

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        [NonSerialized] public ToggleEvent onValueChanged = new ToggleEvent();

        public Toggle() { lock (all) all.Add(this); }

        public ToggleGroup group { get { return m_Group; } set { m_Group = value; if (m_IsOn && value != null && IsActive()) value.NotifyToggleOn(this, true); } }
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        // The active toggles of this group (Unity registers them while enabled).
        List<Toggle> Toggles()
        {
            var list = new List<Toggle>();
            lock (Toggle.all)
            {
                Toggle.all.RemoveAll(t => t == null);
                foreach (var t in Toggle.all) if (t.group == this && t.IsActive()) list.Add(t);
            }
            return list;
        }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in Toggles())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return Toggles().Exists(t => t.isOn); }

        public void SetAllTogglesOff(bool sendCallback = true)
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (var t in Toggles()) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
            allowSwitchOff = old;
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        public ContentType contentType;
        public int characterLimit;
        [NonSerialized] public OnChangeEvent onValueChanged = new OnChangeEvent();
        [NonSerialized] public SubmitEvent onEndEdit = new SubmitEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = (value ?? "").Replace("\0", "");
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Focuses the field; a field that had the focus ends its edit (one selection at a time).</summary>
        public void ActivateInputField() { EndEdits(this); isFocused = true; }

        /// <summary>Every focused field but except ends its edit, as the selection moves elsewhere in Unity.</summary>
        internal static void EndEdits(InputField except) { foreach (var f in FindObjectsOfType<InputField>()) if (f != except) f.DeactivateInputField(); }

        /// <summary>Ends editing: drops the focus and fires onEndEdit, as leaving the field does.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class Slider : Selectable
    {
        public float value;
    }
}
