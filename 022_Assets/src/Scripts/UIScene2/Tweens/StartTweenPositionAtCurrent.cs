using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Moves its position tweens to start where the object was placed, keeping their travel.
    /// </summary>
    public class StartTweenPositionAtCurrent : MonoBehaviour
    {
        private void Start()
        {
            foreach (RectTweenPosition tween in GetComponents<RectTweenPosition>())
            {
                Vector2 travel = tween.to - tween.from;
                tween.SetFromToCurrentValue();
                tween.to = tween.from + travel;
            }
        }
    }
}
