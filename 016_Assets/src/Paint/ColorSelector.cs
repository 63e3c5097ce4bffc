/*
 * Keeps the current paint color and tracks painting progress over the MouseObject components under
 * the scene object named "Paintable". That object is looked up with GameObject.Find on first need
 * and cached in paintables, which the reset, prepare and percentage methods share. PaintReset
 * restores every paintable to defaultColor and marks it unpainted, and GetPercentagePainted counts
 * the painted ones. OnPaint computes that percentage and passes it, with the painted object, to
 * every registered IPaintEventSubscriber.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Exercise.Paint
{
    public class ColorSelector : MonoBehaviour
    {
        [Tooltip("This holds the color used for painting the objects.")]
        [SerializeField]
        private Color storedColor;

        // Set in PrepareAndCollectPaintables
        private int nrPaintables;

        [Tooltip("Default paint color.")]
        [SerializeField]
        private Color defaultColor = new Color(0.96f, 0.96f, 0.96f);

		
        /// <summary>
        /// Plain get and set over storedColor, the color used for painting.
        /// </summary>
        public Color ColorValue
        {
            get
            {
                return storedColor;
            }
            set
            {
                storedColor = value;
            }
        }

        /// <summary>
        /// Resets the paint.
        /// </summary>
        public void PaintReset()
        {
            // GameObject.Find returns only active objects. Once found, the reference is cached and
            // not searched for again.
            if (paintables == null)
            {
                paintables = GameObject.Find("Paintable");
            }

            if (paintables != null)
            {
                // Includes inactive children, so hidden paintables are reset as well.
                var list = paintables.GetComponentsInChildren<MouseObject>(true);
                foreach (var item in list)
                {
                    item.PaintColor(defaultColor);
                    item.PaintStatus = false;
                }
            }
            else
            {
                Debug.LogError("Couldn't find Paintable object.", this.gameObject);
            }
        }

        private GameObject paintables;
        /// <summary>
        /// Set by PrepareAndCollectPaintables only after the Paintable object was found, so
        /// GetPercentagePainted keeps retrying the preparation until then.
        /// </summary>
        private bool paintablesSet;
        public void PrepareAndCollectPaintables()
        {
            if (paintables == null)
            {
                paintables = GameObject.Find("Paintable");
            }

            if (paintables != null)
            {
                nrPaintables = 0;
                var list = paintables.GetComponentsInChildren<MouseObject>(true);
                // Counts inactive children too, unlike GetPercentagePainted.
                nrPaintables = list == null ? 0 : list.Length;

                paintablesSet = true;
            }
            else
            {
                Debug.LogError("Couldn't find Paintable object.", this.gameObject);
            }
        }

        /// <summary>
        /// Returns the percentage how much is painted, 
        /// 100% will we return when the object is completely painted.
        /// </summary>
        /// <returns>The percentage painted.</returns>
        public int GetPercentagePainted()
        {
            if (!paintablesSet)
            {
                PrepareAndCollectPaintables();
            }

            var completePercentage = 0;
            if (paintables == null)
            {
                paintables = GameObject.Find("Paintable");
            }

            if (paintables != null)
            {
                // Without the true argument only active MouseObjects are counted, so hidden pieces
                // neither add to nor hold back the percentage.
                var list = paintables.GetComponentsInChildren<MouseObject>();
                var objLength = list == null ? 0 : list.Length;
                var nrPainted = 0;
                for (int i = 0; i < objLength; i++)
                {
                    if (list[i].PaintStatus)
                    {
                        nrPainted++;
                    }
                }

                // Takes the integer floor of the painted share and returns 0 for an empty set,
                // which avoids dividing by zero. For example, 2 of 3 painted gives 66.67, floored
                // to 66; the result reaches 100 only when every active piece is painted.
                completePercentage = objLength == 0 ? 0 : Mathf.FloorToInt((float)nrPainted / objLength * 100);
            }
            else
            {
                Debug.LogError("Couldn't find Paintables object.");
            }

            return completePercentage;
        }

        List<IPaintEventSubscriber> subscriberList = new List<IPaintEventSubscriber>();

        /// <summary>
        /// Called when [paint]. This is being forwarded to our subscribers.
        /// </summary>
        /// <param name="paintedObject">Painted object.</param>
        public void OnPaint(GameObject paintedObject)
        {
            // Computed once before the loop, so every subscriber receives the same value.
            var paintPercentageData = GetPercentagePainted();
            // Subscribers are called in subscription order. Subscribing or unsubscribing from
            // inside a callback changes the list during enumeration, which makes List<T> throw.
            foreach (IPaintEventSubscriber subscriber in subscriberList)
            {
                subscriber.OnPaint(paintedObject, paintPercentageData);
            }
        }


        /// <summary>
        /// Subscribe the specified subscriber.
        /// </summary>
        /// <param name="subscriber">Subscriber to add.</param>
        public bool Subscribe(IPaintEventSubscriber subscriber)
        {
            // Duplicates are rejected by an equality check and reported with false, so a
            // subscriber is notified at most once per paint.
            if (!this.subscriberList.Contains(subscriber))
            {
                this.subscriberList.Add(subscriber);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unsubscribe the specified subscriber.
        /// </summary>
        /// <param name="subscriber">Unsubscribe a previously added subscriber.</param>
        public bool Unsubscribe(IPaintEventSubscriber subscriber)
        {
            // Returns false when the subscriber was not registered.
            return this.subscriberList.Remove(subscriber);
        }
    }
}
