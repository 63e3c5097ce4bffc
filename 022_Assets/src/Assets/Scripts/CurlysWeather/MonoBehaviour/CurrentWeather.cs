/*
 * Turns server weather data into a WeatherData once at startup, hands it to WeatherCenter, and
 * shows a button that brings that reading back. Start waits two seconds and then for
 * CalmWeather.CalmWeather.Start before reading its Data. If the data or its weather list is
 * missing or empty, it falls back to sun, initial temperature and minimum wind. A click restores
 * the stored reading when the current weather differs, then punches the button's scale and
 * restarts the pop-up.
 */
using CurlysWeather.Element;
using CurlysWeather.Tweener;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CurlysWeather {
    public class CurrentWeather : MonoBehaviour {
        /// <summary>
        /// Maps lowercase description words to a weather kind; several words share one kind, as
        /// "sleet" and "snow" do.
        /// </summary>
        Dictionary<string, Weather> weatherClassificationDic;
        WeatherData weatherData;

        private void Awake() {
            weatherClassificationDic = new Dictionary<string, Weather>();
            weatherClassificationDic.Add("thunderstorm",    Weather.Lightning);
            weatherClassificationDic.Add("drizzle",         Weather.Cloud1);
            weatherClassificationDic.Add("clouds",          Weather.Cloud2);
            weatherClassificationDic.Add("rain",            Weather.Raindrop);
            weatherClassificationDic.Add("snow",            Weather.Snowflake);
            weatherClassificationDic.Add("sleet",           Weather.Snowflake); //우박
            weatherClassificationDic.Add("tornado",         Weather.Tornado);
            weatherClassificationDic.Add("hurricane",       Weather.Typhoon); // 허리케인
            weatherClassificationDic.Add("storm",           Weather.Typhoon); // 그 이외의 태풍.

            // Only the weather field is compared, so when just temperature or wind differ from the
            // stored reading, nothing is restored.
            GetComponent<Button>().onClick.AddListener(() => {
                if (weatherData.Weather == WeatherCenter.GetWeather().Weather) {
                    return;
                }
                WeatherCenter.SetWeather(weatherData);
            });
            
            // Registered second, so on each click it runs after the restore listener.
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }
        IEnumerator Start () {
            yield return new WaitForSeconds(2f);
            yield return CalmWeather.CalmWeather.Start();
            weatherData = InitializeWeatherDataFromServer();

            WeatherCenter.InitializeWeather(weatherData);    //let's you know the current weather

            StartCoroutine(PopUpTodayWeatherButton());
        }

        WeatherData InitializeWeatherDataFromServer () {
            WeatherData weatherDataFromServer = new WeatherData(Weather.Sun.Value, Temperature.Initial.Value, WindLevel.Min.Value);
            CalmWeather.Data.WeatherData data = CalmWeather.CalmWeather.Data;
            if (data != null && data.weather != null && data.weather.Count > 0) {
                weatherDataFromServer = CalculateWeather(data);
            }

            return weatherDataFromServer;
        }

        WeatherData CalculateWeather (CalmWeather.Data.WeatherData data) {
            Weather weather = Weather.Sun;
            foreach (CalmWeather.Data.WeatherData.Weather element in data.weather) {
                // Every matching keyword overwrites the result, so the last match wins:
                // "thunderstorm with rain" ends as Raindrop, and a description with no known word
                // leaves Sun.
                string[] descriptions = element.description.Split(' ');
                foreach (string keyword in descriptions) {
                    if (!weatherClassificationDic.ContainsKey(keyword)) {
                        continue;
                    }
                    weather = weatherClassificationDic[keyword];
                }
            }
            // The int cast truncates toward zero, so 21.9 °C becomes 21 and -3.7 °C becomes -3.
            Temperature temperature = new Temperature((int)Temperature.KelvinToCelsius((float)data.main.temp));
            WindLevel windLevel = WindLevel.Max;
            // Thresholds are checked in rising order: a speed of 45 fails < 43 and passes < 50,
            // giving Two, while 59 and above keep Max.
            if (data.wind.speed < 43) {
                windLevel = WindLevel.One;
            } else if (data.wind.speed < 50) {
                windLevel = WindLevel.Two;
            } else if (data.wind.speed < 59) {
                windLevel = WindLevel.Three;
            }

            return new WeatherData(weather.Value, temperature.Value, windLevel.Value);
        }

        void OnButtonClicked() {
            StopCoroutine("PopUpTodayWeatherButton");
            // iTween calls the method named in "oncomplete" on this object when the punch ends, so
            // renaming OnWeatherButtonClicked stops the pop-up from restarting.
            iTween.PunchScale(gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0.5f), "time", 1f, "oncomplete", "OnWeatherButtonClicked"));
        }

        public  void OnWeatherButtonClicked() {
            StopCoroutine("PopUpTodayWeatherButton");
            StartCoroutine("PopUpTodayWeatherButton");
        }

        IEnumerator PopUpTodayWeatherButton() {
            // Waits one frame, grows to full size with a 1.5 s spring, stays for 5 s, then shrinks
            // over 0.5 s to zero x and y while z stays 1.
            yield return null;

            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "easeType", iTween.EaseType.spring, "time", 1.5f));
            yield return new WaitForSeconds(5.0f);
            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 1.0f), "easeType", iTween.EaseType.easeInBack, "time", 0.5f));
        }
    }
}
