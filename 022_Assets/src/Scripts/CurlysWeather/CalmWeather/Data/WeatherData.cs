using System;
using System.Collections.Generic;

namespace CalmWeather.Data
{
    /// <summary>
    /// The weather the backend answers: its conditions, temperature in Kelvin and wind speed.
    /// </summary>
    [Serializable]
    public class WeatherData
    {
        public List<Weather> weather;
        public Main main;
        public Wind wind;

        [Serializable]
        public class Weather
        {
            public string description;
        }

        [Serializable]
        public class Main
        {
            public float temp;
        }

        [Serializable]
        public class Wind
        {
            public float speed;
        }
    }
}
