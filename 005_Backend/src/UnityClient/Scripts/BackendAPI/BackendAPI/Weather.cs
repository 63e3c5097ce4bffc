/*
 * Builds an authenticated GET for weather information on the regional endpoint, deserializing the
 * reply straight into WeatherInfo with priority 90.
 */
using System;
using BackendAPI.Helpers;
using CalmWeb;
using Utils;

namespace BackendAPI
{
	public static class Weather
	{
		private const int WeatherPriority = 90;

		private static string APIEndpoint
		{
			get
			{
				return Configuration.APIEndpoints.RegionalEndpoint;
			}
		}

		[Request(RequiresAccountAuth = true)]
		public static APIRequest<Weather.WeatherInfo> GetWeather(Session session, APIRequest.RequestDoneDelegate<Weather.WeatherInfo> doneAction = null, object userData = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			APIRequest<Weather.WeatherInfo> apiRequest = new APIRequest<Weather.WeatherInfo>(session, doneAction, userData);
			// When RequestHelper.CheckAccountSession returns false, the request goes back to the
			// caller without a priority or network call; the exam and progress methods send
			// without this check.
			if (!RequestHelper.CheckAccountSession(apiRequest))
			{
				return apiRequest;
			}
			apiRequest.Priority = Weather.WeatherPriority;
			apiRequest.MakeGetRequest<Weather.WeatherInfo>(Weather.APIEndpoint, "weather/info", null, delegate(APIRequest req, IWebRequest internalReq, Weather.WeatherInfo response)
			{
				// No field check here: whatever WeatherInfo the reply yields is stored as the
				// response.
				apiRequest.SetResponse(response);
				return true;
			});
			return apiRequest;
		}

		[Serializable]
		public struct WeatherInfo
		{
			public string WeatherResult
			{
				get
				{
					return this.weatherResult;
				}
			}

			internal WeatherInfo(string weatherResult)
			{
				this.weatherResult = weatherResult;
			}

			private string weatherResult;
		}
	}
}
