// Stand-in for Unity's AnimationTriggers: the animator trigger names of a Selectable's states.
using System;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public class AnimationTriggers
    {
        [FormerlySerializedAs("normalTrigger")] [SerializeField] private string m_NormalTrigger = "Normal";
        public string normalTrigger { get { return m_NormalTrigger; } set { m_NormalTrigger = value; } }
        [FormerlySerializedAs("highlightedTrigger")] [SerializeField] private string m_HighlightedTrigger = "Highlighted";
        public string highlightedTrigger { get { return m_HighlightedTrigger; } set { m_HighlightedTrigger = value; } }
        [FormerlySerializedAs("pressedTrigger")] [SerializeField] private string m_PressedTrigger = "Pressed";
        public string pressedTrigger { get { return m_PressedTrigger; } set { m_PressedTrigger = value; } }
        [FormerlySerializedAs("selectedTrigger")] [SerializeField] private string m_SelectedTrigger = "Selected";
        public string selectedTrigger { get { return m_SelectedTrigger; } set { m_SelectedTrigger = value; } }
        [FormerlySerializedAs("disabledTrigger")] [SerializeField] private string m_DisabledTrigger = "Disabled";
        public string disabledTrigger { get { return m_DisabledTrigger; } set { m_DisabledTrigger = value; } }
    }
}
