/*
 * Builds a numbered text label for every marker transform inside a dot prefab. CreateTextCounters
 * first adds an empty container under parentObject. It then walks the prefab's whole transform
 * hierarchy, including inactive objects. For each transform whose name contains "TXTNR" it creates
 * a child TextMesh styled from the serialized font, size, color, character size and rotation.
 * Labels are numbered from 1 in the order the hierarchy is returned, and the number created is
 * returned.
 */
using UnityEngine;

namespace Exercise.Dot.Text
{
    public class DotToDotCounters : MonoBehaviour
    {
        [Tooltip("Holds the reference to the prefab used for the exercise.")]
        [SerializeField]
        private GameObject prefab;

        [Tooltip("Holds the reference to the parent used for the generated exercise dots.")]
        [SerializeField]
        private GameObject parentObject;

        [Tooltip("This is the default font for the counters. Most of the time you'd want the default value.")]
        [SerializeField]
        private Font fontAsset;

        [Tooltip("This is the default text size for the counters. Most of the time you'd want the default value.")]
        [SerializeField]
        private int textSize = 42;

        [Tooltip("This is the default color for the text counters.")]
        [SerializeField]
        private Color textColor = Color.blue;

        [Tooltip("This matches the z position, with the Dot object in the scene. It should be placed slightly ahead of it.")]
        [SerializeField]
        private float zDepth = -2.544f;

        [Tooltip("This will rotate each counter to an angle. Most of the time you'd only want 180 for Y. But can be set differently if required.")]
        [SerializeField]
        private Vector3 textRotation = new Vector3(0, 180, 0);

        [Tooltip("This sets the character size. Most of the time you'd want the default value.")]
        [SerializeField]
        private float characterSize = 0.02f;

        [Tooltip("Offset for the right side of the excercise pivot point.")]
        [SerializeField]
        private Vector3 rightSideOffset = new Vector3(-0.09f, 0.06f, -0.02f);

        [Tooltip("Offset for the left side of the excercise pivot point.")]
        [SerializeField]
        private Vector3 leftSideOffset = new Vector3(-0.15f, -0.06f, -0.02f);

        /// <summary>
        /// Creates a numbered text counter for each dot of the prefab.
        /// </summary>
        /// <returns>The number of counters created.</returns>
        public int CreateTextCounters()
        {
            // Running count of matched markers; it supplies the next label number (dotNr + 1) and
            // the final return value.
            int dotNr = 0;

            //I know, Monobehaviour, instantiate does not work for this... 
            //all we want is a empty game object to hold all the textmesh components...
            GameObject mainDotCounters = new GameObject();
            mainDotCounters.name = "MainDotCounters";
            mainDotCounters.transform.position = parentObject.transform.position;
            mainDotCounters.transform.localPosition = Vector3.zero;
            // With worldPositionStays false the zero local position is kept, so the container ends
            // at the parent's origin. The container is made before the prefab check, so it exists
            // even when no counters follow. parentObject must be assigned, or the position access
            // above throws.
            mainDotCounters.transform.SetParent(parentObject.transform, false);

            if (prefab != null)
            {
                if (prefab.transform != null)
                {
                    // The true argument includes inactive children. The list also holds the prefab
                    // root itself, which gets a counter too if its name contains the marker text.
                    var transforms = prefab.GetComponentsInChildren<Transform>(true);
                    foreach (Transform tt in transforms)
                    {
                        // Example: with three matching markers the labels become TXTNR1 showing
                        // "1", TXTNR2 showing "2" and TXTNR3 showing "3", and the method returns
                        // 3. Numbering follows traversal order, not any number already in a
                        // marker's name.
                        if (tt.name.Contains("TXTNR"))
                        {
                            GameObject go = new GameObject();
                            go.name = "TXTNR" + (dotNr + 1);
                            go.transform.parent = mainDotCounters.transform;
                            go.transform.localPosition = new Vector3(0, 0, zDepth);
                            TextMesh tm = go.AddComponent<TextMesh>();
                            tm.font = fontAsset;
                            tm.text = (dotNr + 1).ToString();
                            tm.color = textColor;
                            tm.fontSize = textSize;
                            tm.characterSize = characterSize;
                            // The marker's position relative to its own parent in the prefab is
                            // reused as-is in the container's local space.
                            tm.transform.localPosition = tt.transform.localPosition;
                            tm.anchor = TextAnchor.MiddleCenter;
                            tm.alignment = TextAlignment.Center;
                            // eulerAngles sets world rotation, so every label gets textRotation
                            // regardless of how parentObject is rotated.
                            tm.transform.eulerAngles = textRotation;

                            dotNr++;
                        }
                    }
                }
                else
                {
                    Debug.LogError("You are missing the transform for the prefab. Check if the resource is corrupted.");
                }
            }
            else
            {
                Debug.LogError("You are missing the prefab, the method won't work without it.");
            }

            // Zero when the prefab is missing or has no marker transforms.
            return dotNr;
        }
    }
}
