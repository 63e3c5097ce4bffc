/*
 * Connects a ParticleSystem to the AnimationBase states: the start, pause, resume and stop hooks
 * call the system directly. Length reports the system's main duration, so the base timer finishes
 * or repeats in step with the emission. Awake turns off playOnAwake so the system only runs when
 * this animation is played. Length cannot be set here: CanSetLength returns false and the setter
 * throws NotSupportedException.
 */
using System;
using UnityEngine;

namespace WelveTro.Animation
{
    [RequireComponent(typeof (ParticleSystem))]
    [AddComponentMenu("WelveTro/Animation/AnimationParticles")]
    public class AnimationParticles : AnimationBase
    {
        ParticleSystem particleSystem;

        public ParticleSystem ParticleSystem
        {
            get { return particleSystem; }
            set { particleSystem = value; }
        }

        public override bool CanSetLength
        {
            get { return false; }
        }

        /// <summary>
        /// Without a system Length is 0, and the base NormalizedTime then returns 0.
        /// </summary>
        public override float Length
        {
            get
            {
                if (particleSystem != null)
                {
                    return particleSystem.main.duration;
                }

                return 0.0f;
            }
            // Check CanSetLength before assigning Length.
            set { throw new NotSupportedException(); }
        }

        protected void Awake()
        {
            particleSystem = GetComponent<ParticleSystem>();

            // Make sure the particle to stop playing in all cases.
            var mainModule = particleSystem.main;

            // The main module writes through to the system, so clearing playOnAwake takes effect.
            // A system already started on awake is stopped only in this case.
            if (mainModule.playOnAwake)
            {
                mainModule.playOnAwake = false;

                if (particleSystem.isPlaying)
                {
                    particleSystem.Stop();
                }
            }
        }

        #region State Handler Methods

        protected override void OnStart()
        {
            base.OnStart();

            particleSystem.Play();
        }

        protected override void OnPaused()
        {
            base.OnPaused();

            particleSystem.Pause();
        }

        protected override void OnResumed()
        {
            base.OnResumed();

            particleSystem.Play();
        }

        protected override void OnStop()
        {
            base.OnStop();

            particleSystem.Stop();
        }

        #endregion

        /// <summary>
        /// With the Loop or PingPongRepeat style, the first pass of the base timer over the
        /// duration stops both this component and a non-looping system.
        /// </summary>
        protected override void OnAnimationRepeat()
        {
            base.OnAnimationRepeat();

            // Looping particles particle systems will never get the "finish" playhead so when one repeats and is non-looping, call Stop().
            if (!particleSystem.main.loop)
            {
                Stop();
            }
        }

        protected override void UpdateAnimation(float normalizedTime)
        {
            // Nothing to update, the particle system will take care if itself.
        }
    }
}
