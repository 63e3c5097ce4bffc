using System.Collections;
using BackendAPI;
using UnityEngine;

namespace CalmWeather
{
    /// <summary>
    /// The real weather of the child's country, from the backend's weather/info under the account session.
    /// Data stays null without an account session or an answer: the game starts from its defaults.
    /// </summary>
    public static class CalmWeather
    {
        public static global::CalmWeather.Data.WeatherData Data { get; private set; }

        public static IEnumerator Start()
        {
            Data = null;

            Session session = Session.DefaultSession;
            if (session == null || !session.IsAccountSession)
            {
                Debug.Log("CalmWeather: no account session, no weather.");
                yield break;
            }

            APIRequest<Weather.WeatherInfo> request = Weather.GetWeather(session);
            while (!request.IsDone)
            {
                yield return null;
            }

            if (request.IsUnsuccessful || string.IsNullOrEmpty(request.Response.WeatherResult))
            {
                Debug.LogWarningFormat("CalmWeather: no weather ({0}).", request.Error);
                yield break;
            }

            Data = JsonUtility.FromJson<global::CalmWeather.Data.WeatherData>(request.Response.WeatherResult);
        }
    }
}
