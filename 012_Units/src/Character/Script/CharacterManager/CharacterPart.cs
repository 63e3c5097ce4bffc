/*
 * Stores inspector-set data for one character part: a flag meant for startup activity, plus its
 * offset and slot count in an atlas, exposed through read-only properties.
 */
using UnityEngine;

namespace Character
{
    public class CharacterPart : MonoBehaviour
    {
        [SerializeField, Tooltip("Should this part be active on startup?")]
        private bool isPartActive = true;
        [SerializeField, Tooltip("Slots offset in targeted atlas, southwest is zero.")]
        private Vector2 atlasOffset = Vector2.zero;
        [SerializeField, Tooltip("Slots by side in targeted atlas.")]
        private Vector2 atlasSlots = Vector2.zero;

        /// <summary>
        /// These getter-only properties let other code read the serialized values without changing
        /// them.
        /// </summary>
        public bool IsPartActive
        {
            get { return isPartActive; }
        }

        public Vector2 AtlasOffset
        {
            get { return atlasOffset; }
        }

        public Vector2 AtlasSlots
        {
            get { return atlasSlots; }
        }
    }
}
