/*
 * Plays a short voice clip when WeatherCenter reports a wind or temperature change, or when a
 * cloud button passes its name. Each handler returns early while the AudioSource is already
 * playing, so clips never overlap and a change during playback gets no clip. Subscriptions are
 * made in Awake and removed in OnDestroy, so they stay active while the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using CurlysWeather.Element;

namespace CurlysWeather {
    [RequireComponent(typeof(AudioSource))]
    public class AudioPlayByButtons : MonoBehaviour {
        [SerializeField] AudioClipList  windButtonAudioList;
        [SerializeField] AudioClipList  temperatureButtonAudioList;
        [SerializeField] AudioClipList  cloudButtonAudioList;
        AudioSource audioSource;

        void Awake() {

            audioSource = GetComponent<AudioSource>();

            WeatherCenter.OnWindLevelChanged += OnWindLevelChanged;
            WeatherCenter.OnTemperatureChanged += OnTemperatureChanged;
        }


        void OnDestroy() {
            WeatherCenter.OnWindLevelChanged -= OnWindLevelChanged;
            WeatherCenter.OnTemperatureChanged -= OnTemperatureChanged;
        }

        void OnWindLevelChanged(int prev, int value) {
            // Equal pairs, which Data.NotifyToCenter sends when nothing changed since its last
            // Set, play nothing.
            if (prev == value) {
                return;
            }
            
            if (audioSource.isPlaying) {
                return;
            }
            
            if (WindLevel.One.Value == value) {
                audioSource.PlayOneShot(windButtonAudioList.FindByName("WindButton_NoWind"));
            } else if (WindLevel.Two.Value == value) {
                audioSource.PlayOneShot(windButtonAudioList.FindByName("WindButton_LightWind"));
            } else if (WindLevel.Three.Value == value) {
                audioSource.PlayOneShot(windButtonAudioList.FindByName("WindButton_Windy"));
            } else {
                audioSource.PlayOneShot(windButtonAudioList.FindByName("WindButton_HeavyWind"));
            }
        }

        void OnTemperatureChanged(int prev, int value) {
            if (prev == value) {
                return;
            }

            if (audioSource.isPlaying) {
                return;
            }

            // The ranges cover every int: ≤0 very cold, 1–7 cold, 8–21 cool, 22–29 warm, 30–34
            // hot, ≥35 very hot; for example, 25 plays Warm.
            if (value <= 0) {
                audioSource.PlayOneShot(temperatureButtonAudioList.FindByName("TempButton_VeryCold"));
            } else if (1 <= value && value < 8) {
                audioSource.PlayOneShot(temperatureButtonAudioList.FindByName("TempButton_Cold"));
            } else if (8 <= value && value <= 21) {
                audioSource.PlayOneShot(temperatureButtonAudioList.FindByName("TempButton_Cool"));
            } else if (22 <= value && value <= 29) {
                audioSource.PlayOneShot(temperatureButtonAudioList.FindByName("TempButton_Warm"));
            } else if (30 <= value && value <= 34) {
                audioSource.PlayOneShot(temperatureButtonAudioList.FindByName("TempButton_Hot"));
            } else if (35 <= value) {
                audioSource.PlayOneShot(temperatureButtonAudioList.FindByName("TempButton_VeryHot"));
            }
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively, and an unknown name plays nothing.
        /// </summary>
        public void OnCloudButtonClicked(string name) {
            if (audioSource.isPlaying) {
                return;
            }

            if (name == "NormalCloud") {
                audioSource.PlayOneShot(cloudButtonAudioList.FindByName("CloudButton_Cloud"));
            } else if(name == "RainCloud") {
                audioSource.PlayOneShot(cloudButtonAudioList.FindByName("CloudButton_RainCloud"));
            } else if(name == "SnowCloud") {
                audioSource.PlayOneShot(cloudButtonAudioList.FindByName("CloudButton_SnowCloud"));
            } else if(name == "Lightning") {
                audioSource.PlayOneShot(cloudButtonAudioList.FindByName("CloudButton_Lightning"));
            } else if(name == "Tornado") {
                // Here the name passed in and the clip name differ: Tornado plays WhirlWind and
                // Typhoon plays Storm.
                audioSource.PlayOneShot(cloudButtonAudioList.FindByName("CloudButton_WhirlWind"));
            } else if (name == "Typhoon") {
                audioSource.PlayOneShot(cloudButtonAudioList.FindByName("CloudButton_Storm"));
            }
        }
    }
}
