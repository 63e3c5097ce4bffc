/*
 * Keeps one shared record of weather, temperature and wind level. Each property assignment first
 * copies the old value into its previous field and records which property changed. Set writes the
 * three in the order weather, temperature, wind, so after it ChangedData is "wind". NotifyToCenter
 * reports each previous/current pair to WeatherCenter, wind first and weather last, then calls Set
 * with the current values.
 */
using CurlysWeather.Element;

namespace CurlysWeather {
    public class Data : Singleton<Data> {
        int weather;
        int prevWeather;
        int temperature;
        int prevTemperature;
        int windLevel;
        int prevWindLevel;
        /// <summary>
        /// Holds "weather", "temperature" or "wind" for the last property assigned, and is null
        /// until the first assignment.
        /// </summary>
        string changedData;

        public int Weather {
            get {
                return weather;
            }
            set {
                prevWeather = weather;
                weather = value;
                changedData = "weather";
            }
        }

        public int Temperature {
            get {
                return temperature;
            }
            set {
                prevTemperature = temperature;
                temperature = value;
                changedData = "temperature";
            }
        }

        public int WindLevel{
            get {
                return windLevel;
            }
            set {
                prevWindLevel = windLevel;
                windLevel = value;
                changedData = "wind";
            }
        }

        public int PrevWeather {
            get {
                return prevWeather;
            }
        }

        public int PrevTemperature {
            get {
                return prevTemperature;
            }
        }

        public int PrevWindLevel {
            get {
                return prevWindLevel;
            }
        }

        public string ChangedData {
            get {
                return changedData;
            }
        }

        public WeatherData GetWeather () {
            return new WeatherData(weather, temperature, windLevel);
        }

        public void NotifyToCenter () {
            WeatherCenter.WindLevelChanged(prevWindLevel, windLevel);
            WeatherCenter.TemperatureChanged(prevTemperature, temperature);
            WeatherCenter.WeatherChanged(prevWeather, weather);
            // Setting the same values again makes each previous field equal its current one, so a
            // later report with no new changes passes equal pairs.
            Set(new WeatherData(weather, temperature, windLevel));
        }

        public void Initialize(WeatherData weatherData) {
            // Because the defaults are written first, after the second Set the previous fields
            // hold these defaults; for example, PrevWeather equals Sun's value.
            Set(new WeatherData(Element.Weather.Sun.Value, Element.Temperature.Initial.Value, Element.WindLevel.Min.Value));
            Set(weatherData);
        }

        public void Set(WeatherData weatherData) {
            Weather = weatherData.Weather;
            Temperature = weatherData.Temperature;
            WindLevel = weatherData.WindLevel;
        }
    }
}
