/*
 * Holds integer codes and lowercase string keys for weather condition kinds.
 */
using UnityEngine;

namespace CurlysWeather.Enums
{
    public static class WeatherType
    {
        public const int WHATEVER = 0;                                  // 모든 조건
        /// <summary>
        /// Values 1 and 2 are not defined here, so the codes run 0, 3, 4, 5.
        /// </summary>
        public const int WEATHER = 3;                                   // 날씨
        public const int TEMPERATURE = 4;                               // 온도
        public const int WIND = 5;                                      // 바람
        public const string WEATHER_STR = "weather";
        public const string TEMPERATURE_STR = "temperature";
        public const string WIND_STR = "wind";
    }
}
