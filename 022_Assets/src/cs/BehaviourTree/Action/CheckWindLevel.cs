using System;
using SolvoVex;
using CurlysWeather;

namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Return true if current wind level is matched WindLevelCondition.
    /// </summary>
    public class CheckWindLevel : Action
    {
        private WindLevelCondition windLevelCondition;

        // Create each WindLevel with CheckWindLevel. Because CheckWindLevel is not singleton.
        public CheckWindLevel(WindLevelCondition windLevelCondition)
        {
            this.windLevelCondition = windLevelCondition;
        }

        override public bool Run()
        {
            var ret = this.windLevelCondition.IsMatched(WeatherCenter.GetWeather().WindLevel);

            LogManager.LogFormat("CheckWindLevel is {0}.", ret);

            return ret;
        }
    }
}
