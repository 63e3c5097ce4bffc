/*
 * Speaks the name of the new weather, after a short delay, whenever the central weather changes.
 * It subscribes in Awake and unsubscribes in OnDestroy, so destroyed objects stop getting the
 * event.
 */
using UnityEngine;
using CurlysWeather.Element;

namespace CurlysWeather {
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayByWeather : MonoBehaviour {
        [SerializeField] AudioClipList weatherTitles;
        AudioSource audioSource;

        [SerializeField] float WaitingTimeToPlayAudio = .5f;

        void Awake() {
            audioSource = GetComponent<AudioSource>();
            WeatherCenter.OnWeatherChanged += WeatherCenter_OnWeatherChanged;
        }

        void OnDestroy() {
            WeatherCenter.OnWeatherChanged -= WeatherCenter_OnWeatherChanged;
        }

        void WeatherCenter_OnWeatherChanged(int prev, int value) {
            if (prev == value) {
                return;
            }
            // The clip is looked up by the weather element's ToString name.
            audioSource.clip = weatherTitles.FindByName(Weather.Find(value).ToString());
            audioSource.PlayDelayed(WaitingTimeToPlayAudio);
        }
    }
}
