using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Two layer object stack.
    /// </summary>
    public class TwoLayerObjectStack : MonoBehaviour
    {
        /// <summary>
        /// Array of containers for various depths.
        /// </summary>
        /// <remarks>
        /// array has three elements:
        /// - 0: normal.
        /// - 1: hight depth.
        /// - 2: camera front depth.
        /// </remarks>
        [SerializeField, Tooltip("Array of containers for various depths.")]
        GameObject[] depthGameObjectArray = null;

        /// <summary>
        /// Array of profile create screen objects.
        /// </summary>
        /// <remarks>
        /// array has three elements:
        /// - 0: userNameObject.
        /// - 1: examLevelObject.
        /// - 2: cameraObjectProfMyPicture.
        /// </remarks>
        [SerializeField, Tooltip("Array of profile create screen objects.")]
        GameObject[] profileCreateStepArray = null;

        void Start()
        {
            // Both arrays are indexed by fixed positions below, so each needs exactly three
            // elements. Otherwise the component disables itself without setting any depth.
            if (depthGameObjectArray == null || depthGameObjectArray.Length != 3)
            {
                Debug.LogError("The depthGameObjectArray must have three elements.");
                this.enabled = false;
                return;
            }

            if (profileCreateStepArray == null || profileCreateStepArray.Length != 3)
            {
                Debug.LogErrorFormat("The profileCreateStepArray must have three elements.");
                this.enabled = false;
                return;
            }

            OnDepthNormal();
        }

        /// <summary>
        /// On the depth to normal.
        /// </summary>
        /// <remarks>
        /// set depth
        ///  - userNameObject: 0(normal).
        ///  - examLevelObject: 0(normal).
        ///  - cameraObjectProfMyPicture: 0(normal).
        /// </remarks>
        public void OnDepthNormal()
        {
            // Puts every step object back under container 0. With worldPositionStays false, local
            // position, rotation and scale are kept as they are.
            for (int index = 0, max = profileCreateStepArray.Length; index < max; ++index)
            {
                profileCreateStepArray[index].transform.SetParent(depthGameObjectArray[0].transform, false);
            }
        }

        /// <summary>
        /// On the depth to higth.
        /// </summary>
        /// <remarks>
        /// set depth
        ///  - userNameObject: 0(normal).
        ///  - examLevelObject: 1(hight).
        ///  - cameraObjectProfMyPicture: 0(normal).
        /// </remarks>
        public void OnDepthHigh()
        {
            // Resetting first ensures only one object sits outside the normal container.
            OnDepthNormal();
            // With three elements, Length - 2 is index 1, so examLevelObject moves into the
            // high-depth container.
            profileCreateStepArray[profileCreateStepArray.Length - 2].transform.SetParent(depthGameObjectArray[depthGameObjectArray.Length - 2].transform, false);
        }

        /// <summary>
        /// On the camera front depth.
        /// </summary>
        /// <remarks>
        /// set depth
        ///  - cameraObjectProfMyPicture: 2(camera front).
        /// </remarks>
        public void OnCameraFrontDepth()
        {
            OnDepthNormal();
            // Index 2: cameraObjectProfMyPicture moves into the camera-front container, and the
            // other two stay in container 0.
            profileCreateStepArray[profileCreateStepArray.Length - 1].transform.SetParent(depthGameObjectArray[depthGameObjectArray.Length - 1].transform, false);
        }
    }

}
