/*
 * Gives a pressed look: ButtonDown offsets the object by (-2,-2) from its Start position and
 * ButtonUp restores it.
 */
using UnityEngine;

namespace ApplicationUI
{
    public class AnimationButton : MonoBehaviour
    {
        Vector3 defaultPos = Vector3.zero;
        Vector3 setPos = Vector3.zero;

        void Start()
        {
            defaultPos = transform.localPosition;
            // Positions are captured once in Start, so ButtonDown before Start moves the object to
            // zero.
            setPos = transform.localPosition - new Vector3(2,2,0);
        }

        public void ButtonDown()
        {
            transform.localPosition = setPos;
        }

        public void ButtonUp()
        {
            transform.localPosition = defaultPos;
        }
    }
}
