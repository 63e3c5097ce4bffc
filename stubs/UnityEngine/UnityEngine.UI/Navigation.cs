// Stand-in for Unity's Navigation: how a Selectable finds its neighbours (by direction, or the ones set explicitly).
using System;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode
        {
            None = 0,
            Horizontal = 1,
            Vertical = 2,
            Automatic = 3,
            Explicit = 4
        }

        [FormerlySerializedAs("mode")] [SerializeField] private Mode m_Mode;
        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        [FormerlySerializedAs("selectOnUp")] [SerializeField] private Selectable m_SelectOnUp;
        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        [FormerlySerializedAs("selectOnDown")] [SerializeField] private Selectable m_SelectOnDown;
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        [FormerlySerializedAs("selectOnLeft")] [SerializeField] private Selectable m_SelectOnLeft;
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
        [FormerlySerializedAs("selectOnRight")] [SerializeField] private Selectable m_SelectOnRight;
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }
}
