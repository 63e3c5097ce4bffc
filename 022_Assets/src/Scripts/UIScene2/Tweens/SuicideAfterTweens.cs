/*
 * Checks this object's tweens every LateUpdate. Once none of them is enabled, it raises OnSuicide
 * and destroys the object, so an object with no tweens at all goes on its first LateUpdate.
 */
using System;
using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Destroys its object once all its tweens have finished.
    /// </summary>
    public class SuicideAfterTweens : MonoBehaviour
    {
        public event Action<SuicideAfterTweens> OnSuicide;

        private void LateUpdate()
        {
            foreach (TweenBase tween in GetComponents<TweenBase>())
            {
                if (tween.enabled)
                {
                    return;
                }
            }

            if (OnSuicide != null)
            {
                OnSuicide(this);
            }

            Destroy(gameObject);
        }
    }
}
