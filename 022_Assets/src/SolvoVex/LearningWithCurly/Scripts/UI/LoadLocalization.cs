using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Unity calls Awake once per instance, before any Start runs.
    /// </summary>
    public class LoadLocalization : MonoBehaviour
    {

        // Use this for initialization
        private void Awake()
        {
        }
    }
}
