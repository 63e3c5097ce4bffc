/*
 * Each frame, mirrors a Toggle's state onto up to three optional objects. toggleObject and the
 * checkmark are active while the toggle is on, and the background is active while it is off.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ApplicationUI
{
    public class ToggleObject : MonoBehaviour
    {
        [SerializeField][Tooltip("")]
        private Toggle toggle = null;
        [SerializeField][Tooltip("")]
        private GameObject toggleObject = null;
        [SerializeField][Tooltip("")]
        private Image background = null;
        [SerializeField][Tooltip("")]
        private Image checkmark = null;


        private void Start()
        {
        }

        /// <summary>
        /// The toggle itself must be assigned whenever any of the three targets is, because isOn is
        /// read without a null check.
        /// </summary>
        private void Update()
        {
            if(toggleObject != null)
            {
                if(toggle.isOn){
                    toggleObject.SetActive(true);
                }else{
                    toggleObject.SetActive(false);
                }                
            }

            if(background != null)
            {
                if(toggle.isOn){                
                    // The background is the inverse of the other two, so exactly one of background
                    // and checkmark is visible.
                    background.gameObject.SetActive(false);
                }else{
                    background.gameObject.SetActive(true);
                }                
            }
            
            if(checkmark != null)
            {
                if(toggle.isOn){
                    checkmark.gameObject.SetActive(true);
                }else{
                    checkmark.gameObject.SetActive(false);
                }
            }            
        }

        private void ToggleOnImageChange()
        {

        }
    }
}
