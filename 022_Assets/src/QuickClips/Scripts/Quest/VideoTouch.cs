/*
 * Each pointer press on this object alternates the parent Animator between its "big" and "small"
 * triggers, starting with "big"; isBig records which trigger was sent last.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace QuickClips
{
    public class VideoTouch : MonoBehaviour, IPointerDownHandler
    {
        private Animator videoAnim;

        private bool isBig = false;

        void Start()
        {
            videoAnim = transform.parent.GetComponent<Animator>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!isBig)
            {
                videoAnim.SetTrigger("big");
                isBig = true;
            }
            else
            {
                videoAnim.SetTrigger("small");
                isBig = false;
            }
        }

    }
}
