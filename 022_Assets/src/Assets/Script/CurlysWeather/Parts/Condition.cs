/*
 * Describes when an item can be used: a temperature condition, a wind-level condition and a list
 * of weather conditions. IsMatched checks weather data against all three and passes only when
 * every part accepts it.
 */
using System;

namespace CurlysWeather
{
    namespace Parts
    {
        /// <summary>
        /// Weather, temperature and wind level in which an item can be used.
        /// </summary>
        public class Condition
        {
            private TemperatureCondition temperature;
            private WindLevelCondition windLevel;
            /// <summary>
            /// Matching any one entry is enough, so an empty array matches no weather.
            /// </summary>
            private WeatherCondition[] weathers;

            public static Condition ALL { get { return all; } }

            /// <summary>
            /// ALL returns this one instance to every caller, built by the parameterless
            /// constructor.
            /// </summary>
            private static readonly Condition all = new Condition();

            public Condition() :
                this(TemperatureCondition.All, WindLevelCondition.All,
                    new WeatherCondition[] { WeatherCondition.GetByElement(Element.Weather.All) })
            {
            }

            /// <summary>
            /// Stores the caller's array itself, so later changes to that array change this
            /// condition.
            /// </summary>
            public Condition(TemperatureCondition temperature, WindLevelCondition windLevel, WeatherCondition[] weathers)
            {
                this.temperature = temperature;
                this.windLevel = windLevel;
                this.weathers = weathers;
            }

            public bool IsMatched(WeatherData weatherData)
            {
                // && stops at the first failing part, so temperature and wind are only checked
                // when the weather matches.
                return IsMatchWithWeatherConditions(weatherData.Weather) &&
                    IsMatchWithTemperatureCondition(weatherData.Temperature) &&
                    IsMatchWithWindLevelCondition(weatherData.WindLevel);
            }

            public bool IsMatchWithWeatherConditions(int weather)
            {
                return Array.Exists(this.weathers, condition => condition.IsMatched(weather));
            }

            public bool IsMatchWithTemperatureCondition(int temperature)
            {
                return this.temperature.IsMatched(temperature);
            }

            public bool IsMatchWithWindLevelCondition(int windLevel)
            {
                return this.windLevel.IsMatched(windLevel);
            }
        }
    }
}
