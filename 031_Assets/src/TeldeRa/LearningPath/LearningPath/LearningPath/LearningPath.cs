using System;
using UnityEngine;

namespace LearningPath
{
    /// <summary>
    /// Represents a path which is a collection of buttons space out by path points inside the path.
    /// DOES NOT SUPPORT DYNAMIC BUTTON GENERATION! buttons must be added during design time.
    /// </summary>
    [AddComponentMenu("Learning Path/Path")]
    public class LearningPath : MonoBehaviour
    {
        public delegate void OnPathButtonPressed(ILearningPathButton button);

        [SerializeField]
        [HideInInspector]
        private Vector3 relativeBezier2 = new Vector3(0, 0, 1);
        [SerializeField]
        [HideInInspector]
        private Vector3 relativeBezier3 = new Vector3(1, 0, -1);
        [SerializeField]
        [HideInInspector]
        private Vector3 relativeBezier4 = new Vector3(1, 0, 0);

        [SerializeField]
        [Tooltip("This prefab is instantiated when creating path using inspector.")]
        private GameObject pathPointPrefab;
        [SerializeField]
        [Tooltip("Path index it's for add to manager")]
        private int pathIndex;

        private ILearningPathButton[] buttonsInPath;

        /// <summary>
        /// Prefab which is instantiated when creating the path using inspector
        /// </summary>
        public GameObject PathPointPrefab
        {
            get { return pathPointPrefab; }
            set { pathPointPrefab = value; }
        }

        /// <summary>
        /// Index which defines the order on the path in the scene.
        /// </summary>
        public int PathIndex
        {
            get { return pathIndex; }
            set { pathIndex = value; }
        }

        /// <summary>
        /// Relative bezier segment 1 control point 2
        /// </summary>
        public Vector3 RelativeBezier2
        {
            get { return relativeBezier2; }
            set { relativeBezier2 = value; }
        }

        /// <summary>
        /// Relative bezier segment 1 control point 3
        /// </summary>
        public Vector3 RelativeBezier3
        {
            get { return relativeBezier3; }
            set { relativeBezier3 = value; }
        }

        /// <summary>
        /// Relative bezier segment 1 control point 4
        /// </summary>
        public Vector3 RelativeBezier4
        {
            get { return relativeBezier4; }
            set { relativeBezier4 = value; }
        }

        /// <summary>
        /// ILearningPathButton list which is attached in the path.
        /// </summary>
        public ILearningPathButton[] Buttons
        {
            get { return buttonsInPath; }
            set { buttonsInPath = value; }
        }

        /// <summary>
        /// Returns a button at a specific index in this path specified.
        /// </summary>
        /// <param name="buttonIndex">The button index.</param>
        public ILearningPathButton GetButtonAtIndex(int buttonIndex)
        {
            ILearningPathButton button = null;
            if (buttonIndex >= 0 && buttonIndex < buttonsInPath.Length)
            {
                button = buttonsInPath[buttonIndex];
            }
            else
            {
                Debug.LogErrorFormat("Button index out of range ({0}).", buttonIndex);
            }
            return button;
        }

        private void Awake()
        {
            // Find all buttons currently placed on this path and set them up.
            buttonsInPath = gameObject.GetComponentsInChildren<ILearningPathButton>();
        }
    }
}
