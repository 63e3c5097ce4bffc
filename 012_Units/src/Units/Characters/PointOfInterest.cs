/*
 * A scene marker whose weight holds for lifeTime seconds and then falls linearly to zero over
 * fadeTime. It registers itself with the shared POIController so that GetPriorityPOI can weigh it.
 * Awake keeps copies of the Inspector values so that Reset can restore them and the fade can
 * interpolate from the starting weight. ForceValues replaces both the live values and these
 * copies. An optional list of allowed users restricts which LookAt components may pick this point.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Character
{
    public class PointOfInterest : MonoBehaviour
    {
        [SerializeField, Tooltip("This bool allows the system to know whether to ignore Personality, primarily Personality.ReactionDelay.")]
        private bool overridePersonality;
        [SerializeField, Tooltip("The weight of this specific point of interest, scaled by the priority of a character's look at component. Default: 0.")]
        [Range(0f, 1f)]
        private float weight;
        [SerializeField, Tooltip("How many seconds the point of interest stays at max weight before fading. Use 0 for infinity. Default: 0.")]
        [Range(0f, 30f)]
        private float lifeTime;
        [SerializeField, Tooltip("How many seconds it takes for the weight to be decreased to zero after the life time runs out. Default: 0.")]
        [Range(0f, 30f)]
        private float fadeTime;
        /// <summary>
        /// Copies of the configured weight and timers, used as the fade origin and as the values
        /// Reset restores.
        /// </summary>
        private float startWeight;
        private float startLifeTime;
        private float startFade;
        private List<LookAt> allowedUsers = new List<LookAt>();

        public bool OverridePersonality { get { return this.overridePersonality; } set { this.overridePersonality = value; } }
        public float CurrentWeight { get { return this.weight; } }
        public int UserCount { get { return this.allowedUsers.Count; } }

        private void Awake()
        {
            this.startWeight = this.weight;
            this.startLifeTime = this.lifeTime;
            this.startFade = this.fadeTime;
        }

        private void Start()
        {
            // OnEnable already registers before Start runs, and RegisterPOI ignores duplicates, so
            // this second call leaves the list unchanged.
            POIController.Instance.RegisterPOI(this);
        }

        protected virtual void OnEnable()
        {
            if (POIController.Instance == null)
            {
                return;
            }
            POIController.Instance.RegisterPOI(this);
        }

        private void OnDisable()
        {
            POIController.Instance.UnregisterPOI(this);
        }

        private void OnDestroy()
        {
            // OnDisable normally runs before destruction anyway; UnregisterPOI checks membership,
            // so removing the point again does nothing.
            this.OnDisable();
        }

        /// <summary>
        /// For example, with weight 0.8, lifeTime 2 and fadeTime 4, the weight holds for 2 seconds.
        /// One second into the fade, fadeTime is 3 and t = 1 - 3/4 = 0.25, which gives a weight of
        /// 0.6. A point with a lifeTime of 0 goes straight to fading.
        /// </summary>
        private void Update()
        {
            if (this.lifeTime > 0)
            {
                this.lifeTime -= Time.deltaTime;
            }
            else
            {
                if (this.fadeTime > 0)
                {
                    this.fadeTime -= Time.deltaTime;
                    // On the last frame fadeTime can drop below zero, but Mathf.Lerp clamps t to
                    // the 0..1 range, so the weight ends at exactly 0.
                    this.weight = Mathf.Lerp(this.startWeight, 0f, 1f - this.fadeTime / this.startFade);
                }
                else
                {
                    // When both the lifetime and the fade start at 0, the weight is never touched
                    // here and stays at its value indefinitely.
                    if (this.startLifeTime > 0)
                    {
                        this.weight = 0f;
                    }
                }
            }
        }

        public void Reset()
        {
            this.weight = this.startWeight;
            this.lifeTime = this.startLifeTime;
            this.fadeTime = this.startFade;
        }

        /// <summary>
        /// This also overwrites the stored copies, so a later Reset returns to these forced values
        /// rather than the Inspector ones. With the default zero timers, the weight holds
        /// indefinitely.
        /// </summary>
        public void ForceValues(float weight, float lifeTime = 0, float fadeTime = 0)
        {
            this.weight = this.startWeight = weight;
            this.lifeTime = this.startLifeTime = lifeTime;
            this.fadeTime = this.startFade = fadeTime;
        }

        public void AddAllowedCharacter(LookAt character)
        {
            if (!this.allowedUsers.Contains(character))
            {
                this.allowedUsers.Add(character);
            }
        }

        public void RemoveAllowedCharacter(LookAt character)
        {
            this.allowedUsers.Remove(character);
        }

        public bool IsAllowed(LookAt character)
        {
            // An empty list means every character may use this point.
            return this.allowedUsers.Count == 0 || this.allowedUsers.Contains(character);
        }
    } // PointOfInterest
} // Character namespace
