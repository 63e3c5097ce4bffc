// Stand-in for Unity's SpriteState: the sprites a Selectable's image swaps to in each of its states.
using System;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        [FormerlySerializedAs("highlightedSprite")] [SerializeField] private Sprite m_HighlightedSprite;
        public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }
        [FormerlySerializedAs("pressedSprite")] [SerializeField] private Sprite m_PressedSprite;
        public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }
        [FormerlySerializedAs("selectedSprite")] [SerializeField] private Sprite m_SelectedSprite;
        public Sprite selectedSprite { get { return m_SelectedSprite; } set { m_SelectedSprite = value; } }
        [FormerlySerializedAs("disabledSprite")] [SerializeField] private Sprite m_DisabledSprite;
        public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }
    }
}
