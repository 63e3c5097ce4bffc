using UnityEngine;

namespace WelveTro.Animation
{
    /// <summary>
    /// The AnimationTimer class invokes an event after its time has passed.
    /// </summary>
    [AddComponentMenu("WelveTro/Animation/AnimationTimer")]
    public class AnimationTimer : AnimationBase
    {
        protected override void UpdateAnimation(float normalizedTime)
        {
            // do nothing.
        }

        protected override void OnAnimationRepeat()
        {
            // notify the event listners that the time has passed.
            if (OnFinished != null)
            {
                OnFinished.Invoke();
            }
        }
    }
}
