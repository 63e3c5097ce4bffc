/*
 * Builds the behaviour trees on Awake from the Animators under the two serialized objects, and
 * shuts them down in OnDestroy.
 */
using UnityEngine;

namespace CurlysWeather
{
    public class BehaviourTreeInitializer : MonoBehaviour
    {
        [SerializeField]
        private GameObject character;

        [SerializeField]
        private GameObject eccos;

        void Awake()
        {
            Animator characterAnimator = character.GetComponentInChildren<Animator>();
            Animator[] eccoAnimators = eccos.GetComponentsInChildren<Animator>();
            // GetComponentsInChildren returns an empty array, not null, when nothing is found.
            // Either way the warning does not stop Initialize.
            if (null == characterAnimator ||
                null == eccoAnimators)
            {
                LogManager.LogWarning("Can't find Character or Eccos animators.");
            }

            BehaviourTree.BehaviourTreeManager.Initialize(characterAnimator, eccoAnimators);
        }

        void OnDestroy()
        {
            BehaviourTree.BehaviourTreeManager.Shutdown();
        }
    }
}
