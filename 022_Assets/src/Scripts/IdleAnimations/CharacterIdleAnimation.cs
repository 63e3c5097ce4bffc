/*
 * Every idleEvaluatePeriod seconds this rolls a chance to play an alternative idle. It fires
 * "IdleTrigger", or in blend-tree mode sets "IdleBlend" to 1 and resets it to 0 after
 * idleBlendTime. Update runs both the periodic roll and the reset, using the timestamps that Start
 * and PlayAlternativeAnimation record.
 */
using UnityEngine;

namespace Exercise
{
    public class CharacterIdleAnimation : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("The character animator.")]
        private Animator characterAnimator;

        [SerializeField]
        [Tooltip("Use blend tree for playing alternative animation.")]
        private bool useBlendTree;

        private float lastEvaluationTime;

        private bool blendTreeActive;

        private float blendTreeActivateTime;

        [SerializeField]
        [Tooltip("Time between each chance evaluation.")]
        private float idleEvaluatePeriod = 10f;

        [SerializeField]
        [Range (0f, 1f)]
        [Tooltip("Percentage of alternative idle animation playing.")]
        private float idleAlternativeChance = 0.4f;

        [SerializeField]
        [Tooltip("The time idle blend should be enabled.")]
        private float idleBlendTime = 1f;
	
        void Start()
        {
            this.lastEvaluationTime = Time.time;
        }

        void Update()
        {
            float currentTime = Time.time;
            // The check is strictly greater than the period, and the timestamp resets after every
            // roll whether or not it succeeds. With the default, a roll happens roughly every 10
            // s.
            if (currentTime - this.lastEvaluationTime > this.idleEvaluatePeriod)
            {
                // Evaluate chance to play alternative idle
                float chance = Random.Range(0f, 1f);
                // The roll exceeds 1 - idleAlternativeChance with that same probability; at 0.4 it
                // must exceed 0.6.
                if (chance > (1f - this.idleAlternativeChance))
                {
                    this.PlayAlternativeAnimation();
                }

                // Update last evaluate time
                this.lastEvaluationTime = currentTime;
            }

            // This is checked every frame apart from the roll. With the default 1 s, a blend set
            // at t=20 returns to 0 on the first frame after t=21.
            if (this.blendTreeActive && (currentTime - this.blendTreeActivateTime > this.idleBlendTime))
            {
                this.characterAnimator.SetFloat("IdleBlend", 0f);
                this.blendTreeActive = false;
            }
        }

        private void PlayAlternativeAnimation()
        {
            if (!this.useBlendTree)
            {
                this.characterAnimator.SetTrigger("IdleTrigger");
            }
            else
            {
                this.characterAnimator.SetFloat("IdleBlend", 1f);
                // Records when the blend started, for the reset check in Update.
                this.blendTreeActivateTime = Time.time;
                this.blendTreeActive = true;
            }
        }
    }
}
