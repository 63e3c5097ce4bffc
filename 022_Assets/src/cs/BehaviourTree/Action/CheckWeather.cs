namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Return true if current weather is matched WeatherCondition.
    /// </summary>
    public class CheckWeather : Action
    {
        private WeatherCondition weatherCondition;

        // Create each Weather with CheckWeather. Because CheckWeather is not singleton.
        public CheckWeather(WeatherCondition weatherCondition)
        {
            this.weatherCondition = weatherCondition;
        }

        override public bool Run()
        {
            var ret = weatherCondition.IsMatched(WeatherCenter.GetWeather().Weather);

            LogManager.LogFormat("CheckWeather is {0}.", ret);

            return ret;
        }
    }
}
