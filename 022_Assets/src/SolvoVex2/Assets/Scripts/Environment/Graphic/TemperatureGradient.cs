/*
 * Tints a UI Image by temperature: each temperature change from WeatherCenter is mapped to a 0..1
 * position between minTemperature and maxTemperature, which picks a color from the gradient
 * texture along its vertical middle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CurlysWeather
{
    public class TemperatureGradient : MonoBehaviour
    {
        [SerializeField] Texture2D gradientTexture;
        [SerializeField] Image target;

        [SerializeField] int minTemperature = -20;
        [SerializeField] int maxTemperature = 40;

        public Color Lookup(float u, float v)
        {
            if (gradientTexture == null) return Color.white;

            return gradientTexture.GetPixelBilinear(u, v);
        }

        void Start()
        {
            WeatherCenter.OnTemperatureChanged += TemperatureChanged;
        }

        void OnDestroy()
        {
            WeatherCenter.OnTemperatureChanged -= TemperatureChanged;
        }

        private void TemperatureChanged(int prev, int value)
        {
            // With the defaults, 10 degrees gives (10 + 20) / 60 = 0.5, the texture's center, and
            // values outside the range are held at either end.
            float lerp = Mathf.InverseLerp(minTemperature, maxTemperature, value);
            lerp = Mathf.Clamp01(lerp);
            target.color = Lookup(lerp, 0.5f);
        }
    }
}
