/*
 * Hides this object when a touch is released anywhere except on it or on one of the listed
 * exception objects. This works like closing a popup on an outside tap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    public class DeactivateActiveObjectWhenTouchedOutside : MonoBehaviour
    {
        [SerializeField] private List<GameObject> exceptObjects;

        private void Awake()
        {
            if (exceptObjects == null)
            {
                exceptObjects = new List<GameObject>();
            }

            // Adding itself keeps a release on this object from closing it.
            exceptObjects.Add(gameObject);
        }

        private void Update()
        {
            if (!InputManager.IsTouchUp())
            {
                return;
            }

            bool isTouched = false;
            foreach (var exceptObject in exceptObjects)
            {
                // The loop stops at the first hit; with no hit, isTouched stays false after the
                // last check.
                isTouched = InputManager.IsTouchedThisUI(exceptObject);
                if (isTouched)
                {
                    break;
                }
            }

            if (gameObject.activeSelf && !isTouched)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
