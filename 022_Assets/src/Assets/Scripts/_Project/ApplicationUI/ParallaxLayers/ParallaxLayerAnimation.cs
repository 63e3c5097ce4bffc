/*
 * Scrolls each background RawImage horizontally by moving its uvRect x offset every frame while
 * not paused. One shared animation time advances at the base speed, and each layer multiplies it
 * by its own modifier, so layers drift at different rates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ApplicationUI
{
    /// <summary>
    /// Script for parallax background animation.
    /// </summary>
    public class ParallaxLayerAnimation : MonoBehaviour
    {
        // -=-=-=-=-=-=-=-=-=-=-=-= Properties -=-=-=-=-=-=-=-=-=-=-=-=

        public Boolean Paused
        {
            get { return paused; }
            set { paused = value; }
        }
        
        // -=-=-=-=-=-=-=-=-=-=-=-= Fields -=-=-=-=-=-=-=-=-=-=-=-=

        private float animationTime = 0f;

        /// <summary>
        /// Background image objects.
        /// </summary>
        [SerializeField][Tooltip("Background image objects.")] 
        private RawImage[] backgroundImages = null;

        /// <summary>
        /// Base animation speed.
        /// </summary>
        [SerializeField][Tooltip("Base animation speed.")]
        private float animationSpeed = 1f;

        /// <summary>
        /// Animation speed modifier for layers.
        /// </summary>
        [SerializeField][Tooltip("Layer speed modifier.")] 
        private float[] layerSpeedModifier = new float[0];

        private bool paused;

        // -=-=-=-=-=-=-=-=-=-=-=-= Unity Methods -=-=-=-=-=-=-=-=-=-=-=-=

        private void Update()
        {
            if (!paused)
            {
                int layerCount = backgroundImages.Length;
                for (int i = 0; i < layerCount; i++)
                {
                    // The offset is computed from the time before this frame's advance, so the
                    // first frame shows offset 0. Example: time 2 with modifier 0.5 gives x offset
                    // 1.0.
                    float animationOffset = animationTime * GetSpeedForLayer(i);
                    backgroundImages[i].uvRect = new Rect(animationOffset, 0f, 1f, 1f);
                }

                // The time only grows while unpaused, so resuming continues from where the layers
                // stopped instead of jumping.
                animationTime += Time.deltaTime * animationSpeed;
            }
        }

        private float GetSpeedForLayer(int layerIndex)
        {
            float modifier = 1f;
            // Layers with no matching modifier entry (or an empty array) scroll at modifier 1, the
            // base speed.
            if (layerIndex < layerSpeedModifier.Length)
            {
                modifier = layerSpeedModifier[layerIndex];
            }

            return modifier;
        }
    }
}
