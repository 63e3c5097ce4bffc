/*
 * Shows a cloud's count in the first child Text. It listens to the global cloud-count event from
 * Awake until OnDestroy and only reacts when the event's cloud name matches this GameObject's
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CurlysWeather
{
    public class CloudCounter : MonoBehaviour
    {
        private Text textUI;

        private void Awake()
        {
            textUI = GetComponentInChildren<Text>();

            GlobalGameEvents.OnUpdateCloudCount += GlobalGameEvents_OnUpdateCloudCount;
        }

        private void OnDestroy()
        {
            GlobalGameEvents.OnUpdateCloudCount -= GlobalGameEvents_OnUpdateCloudCount;
        }

        private void GlobalGameEvents_OnUpdateCloudCount(string cloudName, int count)
        {
            // Every counter receives every cloud's update, so this name match is what routes a
            // count to its own label.
            if (gameObject.name != cloudName)
            {
                return;
            }

            textUI.text = count.ToString();
        }
    }
}
