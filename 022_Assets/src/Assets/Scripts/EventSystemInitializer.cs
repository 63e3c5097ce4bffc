/*
 * Blocks input at Start, then allows it again on the first weather change and unsubscribes, so it
 * is unblocked only once.
 */
using UnityEngine;

namespace CurlysWeather
{
    public class EventSystemInitializer : MonoBehaviour
    {
        private void Start()
        {
            BlockInputPlane.Instance.PreventInput();
            WeatherCenter.OnWeatherChanged += SetEventSystemEnabled;
        }

        private void SetEventSystemEnabled(int prev, int value)
        {
            BlockInputPlane.Instance.AllowInput();
            WeatherCenter.OnWeatherChanged -= SetEventSystemEnabled;
        }
    }
}
