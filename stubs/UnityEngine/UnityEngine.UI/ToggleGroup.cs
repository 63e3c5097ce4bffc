// Stand-in for Unity's ToggleGroup: keeps at most one of its Toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void Register(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) { toggles.Remove(toggle); }
        internal bool AnyOtherOn(Toggle toggle) { return toggles.Exists(t => t != toggle && t.isOn); }

        /// <summary>
        /// A toggle outside the group is accepted here; Unity throws ArgumentException.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in toggles.ToArray()) if (other != toggle && other.isOn) other.Set(false, true);
        }
    }
}
