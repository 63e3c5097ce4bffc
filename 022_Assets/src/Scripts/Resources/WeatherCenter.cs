using CurlysWeather.BehaviourTree;

namespace CurlysWeather
{
	// 생명주기에 대한 설명:
	// 뭔가 변경되면 생기는 모든 일은 동기로 짤 수 있도록 하려 한다.
	// 이로 인해 버그를 최소화 할 수 있을 뿐만 아니라 관리가 쉬워질것이다.
	// 최대한 버튼을 눌러도 값이 변하지 않을때는 이벤트를 실행시키지 않는것에 포커싱 한다.

	// 실행순서
	// [유저]
	// OnWeatherButtonClicked
	// [UserWeatherData]
	// 	Set 		: [Changed]
	// 		C_Wind
	// 		Root
	// [Delegatation]
	// WeatherChanged
	// [이외의 처리]
	// Clouds, Effects, Sounds


	public static class WeatherCenter 
	{
		// 낮, 밤?
		private static bool isDay = true;

		// 이벤트 할당
		public static event System.Action<int, int>							OnWeatherChanged			= (a, b) => {};			// 날씨가 변경되었다.
		public static event System.Action<int, int>							OnTemperatureChanged		= (a, b) => {};			// 온도가 변경되었다.
		public static event System.Action<int, int>							OnWindLevelChanged			= (a, b) => {};			// 바람세기가 변경되었다.
		public static event System.Action<bool>								OnDayNightChanged			= (a)		=> {};			// 낮밤이 변경되었다.

		// Property
		public static bool IsDay { get { return isDay; } private set { isDay = value; } }


		#region Public_Function
		public static void ResetEvents()
		{
			OnWeatherChanged				= (a, b) => { };
			OnTemperatureChanged			= (a, b) => { };
			OnWindLevelChanged				= (a, b) => { };
			OnDayNightChanged				= (a)		=> { };
		}

		// 날씨가 변할때 변화가 생기는 것들을 호출한다.
		public static void WeatherChanged (int prevWeather, int weather)
		{
			OnWeatherChanged (prevWeather, weather);
		}

		// 온도가 변할때 변화가 생기는 것들을 호출한다.
		public static void TemperatureChanged (int prev, int value)
		{
			OnTemperatureChanged (prev, value);
		}

		// 바람이 변할때 변화가 생기는 것들을 호출한다.
		public static void WindLevelChanged (int prevWindLevel, int windLevel)
		{
			OnWindLevelChanged (prevWindLevel, windLevel);
		}

		// 낮밤 변경을 처리한다.
		public static void DayNightChanged (bool isDay)
		{
			IsDay	= isDay;
			OnDayNightChanged (isDay);
		}
		#endregion Public_Function

		#region Static_Function
		public static void OnWeatherButtonClicked (string kind, string value)
		{
            LogManager.LogFormat ("Notify : {0}_{1}", kind, value);
			switch (kind)
			{
			case "weather":			// Kind 가 날씨이면
                //날씨의 값이 겹치면 return 겹치지 않으면 값 변경
                if (Data.Instance().Weather == WeatherCondition.GetByValue(value).id)      return;
                {
                    Data.Instance().Weather = WeatherCondition.GetByValue(value).id;
                }

                break;

			case "temperature":		// Kind 가 온도이면
                if (Data.Instance().Temperature == int.Parse(value))     return;
                {
                    Data.Instance().Temperature = int.Parse(value);
                }

                break;

			case "wind":			// Kind 가 바람이면
                if (Data.Instance().WindLevel == int.Parse(value))    return;
                {
                    Data.Instance().WindLevel = int.Parse(value);
                }
                break;
			
			default:
				return;
			}
            
			// 유저의 날씨에 대한 값을 변경했으므로 동기로 실행 시작.
			RunBehaviourTree (kind == "weather");
		}

		// weather 초기화.
		public static void InitializeWeather (WeatherData weatherData)
		{
			Data.Instance ().Initialize (weatherData);
			RunAllWeatherAndEffectTree ();
		}

		// 날씨 설정.
		public static void SetWeather (WeatherData weatherData)
		{
			Data.Instance ().Set (weatherData);
			RunAllWeatherAndEffectTree ();
		}

		// 현재 날씨 얻어옴.
		public static WeatherData GetWeather()
		{
			return Data.Instance ().GetWeather ();
		}
		#endregion Static_Function


		#region  Local_Function
		// 행동트리를 실행한다.
		private static void RunBehaviourTree(bool changedWeather)
		{
			BehaviourTreeManager.Run (changedWeather);
		}

		// 날씨, 이펙트 행동트리를 전부 실행한다.
		private static void RunAllWeatherAndEffectTree()
		{
			BehaviourTreeManager.Run ();
		}
		#endregion Local_Function
	} 
}
