/*
 * Immutable triple of weather, temperature and wind-level ints that Data, CurrentWeather and
 * WeatherCenter pass around; the default instance holds zero in all three.
 */
using CurlysWeather.Element;

namespace CurlysWeather {
    public struct WeatherData {
        readonly int weather;
        readonly int temperature;
        readonly int windLevel;

        public WeatherData(int weather, int temperature, int windLevel) {
            this.weather = weather;
            this.temperature = temperature;
            this.windLevel = windLevel;
        }

        public int Weather {
            get {
                return weather;
            }
        }

        public int Temperature {
            get {
                return temperature;
            }
        }

        public int WindLevel {
            get {
                return windLevel;
            }
        }
    }
}
