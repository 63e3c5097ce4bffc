using UnityEngine;
using UnityEngine.UI;

namespace LearningLibrary
{
    public class ColorBlendImage : MonoBehaviour
    {

        [SerializeField]
        private Color blendFrom = Color.white;

        [SerializeField]
        private Color blendTo = Color.black;

        [SerializeField]
        private float blendTime = 2.0f;

        [SerializeField]
        private Image blendTarget;

        private float startTime;
        private float elapsedTime;
        private bool blendStarted;

        /// <summary>
        /// Checks if we've resolved the amount of time needed to blend.
        /// </summary>
        public bool IsDone { get { return elapsedTime >= blendTime; } }

        /// <summary>
        /// Starts the blending progress using the values configured in the editor.
        /// </summary>
        public void StartBlending()
        {
            startTime = Time.unscaledTime;
            blendTarget.color = blendFrom;
            blendStarted = true;
        }

        private void Update() {

            if (blendStarted) {

                elapsedTime = Time.unscaledTime - startTime;

                if (blendTime > 0 && elapsedTime <= blendTime) {

                    // Clamp blend t value to 0 - 1 
                    float t = Mathf.Clamp01(elapsedTime / blendTime);

                    // Blend image color based on blend time
                    var color = Color.Lerp(blendFrom, blendTo, t);
                    blendTarget.color = color;
                }

                // If the elapsed time is greater or equal to the blend time
                // we've finished blending the image.
                if (elapsedTime >= blendTime) { blendStarted = false; }
            }
        }
    }
}
