// Stand-in for Unity's SpriteState: the sprites a Selectable's image swaps to in each of its states.
using System;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        [FormerlySerializedAs("highlightedSprite")] [SerializeField] private Sprite m_HighlightedSprite;
        [FormerlySerializedAs("pressedSprite")] [SerializeField] private Sprite m_PressedSprite;
        [FormerlySerializedAs("selectedSprite")] [SerializeField] private Sprite m_SelectedSprite;
        [FormerlySerializedAs("disabledSprite")] [SerializeField] private Sprite m_DisabledSprite;
    }
}
