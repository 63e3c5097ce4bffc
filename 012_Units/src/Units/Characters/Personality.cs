/*
 * Holds per-character tuning values set in the Inspector: reaction delay, an animation speed
 * multiplier, a drag that slows animated reactions, and how long focus stays on a new event.
 */
using System;
using UnityEngine;

namespace Character
{
    public class Personality : MonoBehaviour
    {
        [SerializeField, Tooltip("The delay (in seconds) between reaction updates. Default: 1.")]
        [Range(0, 5)]
        private float reactionDelay = 1f;
        [SerializeField, Tooltip("A multiplier applied to the character's animation speed. Default: 1.")]
        [Range(0.1f, 2f)]
        private float animationSpeed = 1f;
        [SerializeField, Tooltip("A modifier that is applied to animated actions like LookAt to generate 'slowness' in reactions. Default: 0.")]
        [Range(0f, 30f)]
        private float animationDrag;
        [SerializeField, Tooltip("For how long that the character will remain focused on a new event. 0 means indefinitely. Default: 0.")]
        [Range(0f, 5f)]
        private float focus;

        /// <summary>
        /// These properties have getters only, so the values change only through serialization or
        /// the Inspector, not from other code.
        /// </summary>
        public float ReactionDelay { get { return this.reactionDelay; } }
        public float AnimationSpeed { get { return this.animationSpeed; } }
        public float AnimationDrag { get { return this.animationDrag; } }
        public float Focus { get { return this.focus; } }
    }
} // Character namespace
