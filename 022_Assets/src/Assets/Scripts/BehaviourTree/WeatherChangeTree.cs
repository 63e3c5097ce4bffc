using SolvoVex;

using CurlysWeather.Enums;

namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Changes that follow the user's change by the meta data, then notifies all to WeatherCenter.
    /// A weather is chosen: temperature and wind change to fit it. (TemperatureWindChangePerWeather)
    /// Temperature or wind is changed: the weather changes by them, by the first matching row. (WeatherChange)
    /// </summary>
    public class WeatherChangeTree
    {
        private const int WHATEVER_TEMPERATURE = 99;
        private const int WHATEVER_WIND = 499;

        private IComposite weatherTree;
        private IComposite temperatureWindTree;

        public WeatherChangeTree(Blackboard blackboard, Clock clock)
        {
            // 1) Temperature and wind per chosen weather. Each of them changes when its condition matches.
            this.weatherTree = new Looper(blackboard);
            foreach (var info in MetaTableTemperatureWindChangePerWeather.DeprecatedGetDic().Values)
            {
                var changeTemperature = new Sequencer(blackboard)
                    .AddChild(new CheckCondition(WeatherType.TEMPERATURE, info.TemperatureConditionOperator, info.TemperatureConditionValue, false))
                    .AddChild(new LambdaAction(() => SetTemperature(info.ChangeTemperatureValue)));

                var changeWind = new Sequencer(blackboard)
                    .AddChild(new CheckCondition(WeatherType.WIND, info.WindConditionOperator, info.WindConditionValue, false))
                    .AddChild(new LambdaAction(() => SetWindLevel(info.ChangeWindValue)));

                this.weatherTree.AddChild(new Sequencer(blackboard)
                    .AddChild(new CheckCondition(WeatherType.WEATHER, CompareOperatorType.EQUAL, info.ChangedWeather, false))
                    .AddChild(new Looper(blackboard).AddChild(changeTemperature).AddChild(changeWind)));
            }

            // 2) Weather by temperature and wind. Only the first matching row changes it.
            this.temperatureWindTree = new Selector(blackboard);
            foreach (var info in MetaTableWeatherChange.DeprecatedGetDic().Values)
            {
                this.temperatureWindTree.AddChild(new Sequencer(blackboard)
                    .AddChild(new CheckCondition(WeatherType.WEATHER, CompareOperatorType.EQUAL, info.CurrentWeather, false))
                    .AddChild(new CheckCondition(WeatherType.TEMPERATURE, info.TemperatureConditionOperator, info.TemperatureConditionValue, false))
                    .AddChild(new CheckCondition(WeatherType.WIND, info.WindConditionOperator, info.WindConditionValue, false))
                    .AddChild(new LambdaAction(() =>
                    {
                        Singleton<Data>.Instance().Weather = info.ChangeWeather;
                        return true;
                    })));
            }
        }

        public void Run(bool changedWeather)
        {
            if (changedWeather)
            {
                this.weatherTree.Run();
            }
            else
            {
                this.temperatureWindTree.Run();
            }

            Singleton<Data>.Instance().NotifyToCenter();
        }

        public void RunAllTree()
        {
            this.weatherTree.Run();
            this.temperatureWindTree.Run();

            Singleton<Data>.Instance().NotifyToCenter();
        }

        private static bool SetTemperature(int temperature)
        {
            if (WHATEVER_TEMPERATURE != temperature)
            {
                Singleton<Data>.Instance().Temperature = temperature;
            }
            return true;
        }

        private static bool SetWindLevel(int windLevel)
        {
            if (WHATEVER_WIND != windLevel)
            {
                Singleton<Data>.Instance().WindLevel = windLevel;
            }
            return true;
        }
    }
}
