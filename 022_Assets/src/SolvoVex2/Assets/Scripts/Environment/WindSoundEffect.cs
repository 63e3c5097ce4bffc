/*
 * Plays one wind sound per wind level: child AudioSources are indexed by level, and on each change
 * every source is stopped before the one for the new level starts.
 */
using UnityEngine;

namespace CurlysWeather
{
    public class WindSoundEffect : MonoBehaviour
    {
        AudioSource[] sources;

        void Awake()
        {
            if(sources == null)
            {
                sources = GetComponentsInChildren<AudioSource>();
            }

            WeatherCenter.OnWindLevelChanged += WeatherCenter_OnWindLevelChanged;
        }

        void OnDestroy()
        {
            WeatherCenter.OnWindLevelChanged -= WeatherCenter_OnWindLevelChanged;
        }

        void WeatherCenter_OnWindLevelChanged(int prevValue, int value)
        {
            if (prevValue == value) return;
            ChangeSound(value);
        }

        void ChangeSound(int value)
        {
            // Shifts the level so the one just above Min maps to source 0, while Min itself gives
            // -1 and leaves every source silent. Example: if Min.Value is 0, level 3 plays the
            // third child source.
            value -= (Element.WindLevel.Min.Value + 1); //min data is 0

            for (int i = 0; i < sources.Length; i++)
            {
                sources[i].Stop();
            }

            if (value < 0) return;

            sources[value].Play();
            LogManager.Log(sources[value].gameObject.name + " Play");
        }
    }
}
