// Stand-in for Unity's AnimationTriggers: the animator trigger names of a Selectable's states.
using System;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public class AnimationTriggers
    {
        /// <summary>
        /// No public properties read or set these fields, unlike Unity's normalTrigger and the
        /// rest.
        /// </summary>
        [FormerlySerializedAs("normalTrigger")] [SerializeField] private string m_NormalTrigger = "Normal";
        [FormerlySerializedAs("highlightedTrigger")] [SerializeField] private string m_HighlightedTrigger = "Highlighted";
        [FormerlySerializedAs("pressedTrigger")] [SerializeField] private string m_PressedTrigger = "Pressed";
        [FormerlySerializedAs("selectedTrigger")] [SerializeField] private string m_SelectedTrigger = "Selected";
        [FormerlySerializedAs("disabledTrigger")] [SerializeField] private string m_DisabledTrigger = "Disabled";
    }
}
