/*
 * Base for weather and wind states. It looks up the character's Animator and the item Animator
 * when constructed, so a Character must be in the scene then. An optional particle effect is also
 * held.
 */
using System.Collections;
using UnityEngine;

namespace CurlysWeather.State
{
    public abstract class State : IState
    {
        private readonly ParticleEffect effect;
        private readonly Animator animator;
        private readonly Animator itemAnimator;

        protected ParticleEffect Effect
        {
            get { return effect; }
        }

        /// <summary>   
        /// Character
        /// </summary>
        protected Animator Animator
        {
            get { return animator; }
        }

        /// <summary>     
        /// Item object that sunny, rainy, snow ball. etc.
        /// </summary>
        public Animator ItemAnimator
        {
            get { return itemAnimator; }
        }

        public abstract IEnumerator OnEnter();
        public abstract IEnumerator OnExit();

        public State()
        {
            // Uses the first child of the Character's object as the source of the character
            // Animator.
            animator = Object.FindObjectOfType<Character>().transform.GetChild(0).GetComponent<Animator>();
            // Reads through the Animator property, so animator must already be set.
            // GetComponentInChildren also checks the child object itself.
            itemAnimator = Animator.transform.GetChild(0).GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the Animators are found before the effect is
        /// stored.
        /// </summary>
        public State(ParticleEffect effect) : this()
        {
            this.effect = effect;
        }
    }
}
