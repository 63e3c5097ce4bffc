// Stand-in for Unity's Toggle: an on/off control telling onValueChanged when it flips; in a ToggleGroup, turning one
// on turns the others off, and the last one on stays on unless the group allows switching off. A click flips it while
// it is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn { get { return on; } set { Set(value, true); } }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null) toggleGroup.Unregister(this);
                toggleGroup = value;
                if (toggleGroup == null) return;
                toggleGroup.Register(this);
                if (on) toggleGroup.NotifyToggleOn(this);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (on == value) return;
            // Unlike Unity, this ignores whether the group is active, and a refused switch-off
            // sends no callback.
            if (!value && toggleGroup != null && !toggleGroup.allowSwitchOff && !toggleGroup.AnyOtherOn(this)) return;
            on = value;
            if (on && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
            if (sendCallback) onValueChanged?.Invoke(on);
        }
    }
}
