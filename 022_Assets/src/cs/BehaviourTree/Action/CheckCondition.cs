/*
 * Leaf that compares one weather value with a stored operand through an integer-coded operator.
 * The type selects the value: 0 matches anything, 3 is weather, 4 is temperature and 5 is wind
 * level. When the flag is true the previous value is read from the Data singleton, and when it is
 * false the current value is read.
 */
using SolvoVex;

namespace CurlysWeather.BehaviourTree
{
    public class CheckCondition : Action
    {
        private int type;
        private int iOperator;
        private int value;

        private readonly bool currentOrChangedCondition;

        public CheckCondition(int type, int iOperator, int value, 
            bool currentOrChangedCondition)
        {
            this.type = type;
            this.iOperator = iOperator;
            this.value = value;
            this.currentOrChangedCondition = currentOrChangedCondition;
        }

        override public bool Run()
        {
            return IsMatching(this.type, this.iOperator, this.value);
        }

        private bool IsMatching(int type, int iOperator, int value)
        {
            int lhsValue = -999;

            LogManager.LogFormat("CheckCondition Current or Change ? {0}", this.currentOrChangedCondition);

            // Type 0 is accepted only when the flag is true. EffectTree passes true for a row's
            // Current triple and false for its Condition triple, so a Condition type of 0 never
            // matches.
            if (0 == type) // Whatever
            {
                if (false == this.currentOrChangedCondition)
                {
                    LogManager.LogErrorFormat("WHATEVER type Can't use in change condition.");
                    return false;
                }

                return true;
            }
            else if (3 == type) // Weather
            {
                if (0 > WeatherCondition.GetByIndex(value).id)
                {
                    return false;
                }
                lhsValue = this.currentOrChangedCondition ? Singleton<Data>.Instance().PrevWeather : Singleton<Data>.Instance().Weather;
                LogManager.LogFormat("Compare Weather, {0} and {1}", lhsValue, value);
            }
            else if (4 == type) // 온도
            {
                // These sentinel operands skip both the range check and the comparison: 99 for
                // temperature and 499 for wind.
                if (99 == value) // WHATEVER
                {
                    return true;
                }

                // Operands outside the full temperature range are rejected before comparing; wind
                // is handled the same way below.
                if (false == TemperatureCondition.All.IsMatched(value))
                {
                    LogManager.LogErrorFormat("Temperature {0} is out of range.", value);
                    return false;
                }

                lhsValue = this.currentOrChangedCondition ? Singleton<Data>.Instance().PrevTemperature : Singleton<Data>.Instance().Temperature;
                LogManager.LogFormat("Compare Temperature, {0} and {1}", lhsValue, value);
            }
            else if (5 == type) // 바람 
            {
                if (499 == value) // WHATEVER
                {
                    return true;
                }

                if (false == WindLevelCondition.All.IsMatched(value))
                {
                    LogManager.LogErrorFormat("WindLevel {0} is out of range.", value);
                    return false;
                }

                lhsValue = this.currentOrChangedCondition ? Singleton<Data>.Instance().PrevWindLevel : Singleton<Data>.Instance().WindLevel;
                LogManager.LogFormat("Compare Wind, {0} and {1}", lhsValue, value);
            }
            else
            {
                // Wrong type!
                LogManager.LogErrorFormat("Type should be 3 to 5. Now is {0}", type);
                return false;
            }

            // The selected value is the left operand. For example, type 4 with the flag true and
            // operand 20 compares PrevTemperature with 20 using iOperator.
            return Math.CompareWithOperator(lhsValue, iOperator, value);
        }
    }
}
