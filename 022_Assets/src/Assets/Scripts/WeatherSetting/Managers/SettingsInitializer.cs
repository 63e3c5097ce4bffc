/*
 * Declares empty Awake and Update methods, so attaching it changes nothing at runtime.
 */
using UnityEngine;
using CurlysWeather;

namespace CurlysWeather {
    public class SettingsInitializer : MonoBehaviour {
        void Awake() {
        }

        void Update() {
        }
    }
}
