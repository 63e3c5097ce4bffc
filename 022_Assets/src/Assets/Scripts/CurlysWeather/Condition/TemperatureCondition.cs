/*
 * An inclusive temperature range that matches a value when min ≤ value ≤ max; the static
 * properties build common ranges from Temperature's bounds.
 */
using CurlysWeather.Element;

namespace CurlysWeather {
    public struct TemperatureCondition : ICondition {
        public int min;
        public int max;

        public TemperatureCondition(int min, int max) {
            if (min > max) {
                LogManager.LogErrorFormat("Min {0} is bigger than max {1}.", min, max);
                // A reversed range, such as (5, 2), is logged and becomes 0..0, which matches only
                // zero.
                this.min = 0;
                this.max = 0;
                return;
            }
            this.min = min;
            this.max = max;
        }

        public static TemperatureCondition BelowZero {
            get {
                // Ends at -1 and AboveZero starts at 1, so zero matches neither of them.
                return new TemperatureCondition(Temperature.Min.Value, -1);
            }
        }

        public static TemperatureCondition AboveZero {
            get {
                return new TemperatureCondition(1, Temperature.Max.Value);
            }
        }

        public static TemperatureCondition All {
            get {
                return new TemperatureCondition(Temperature.Min.Value, Temperature.Max.Value);
            }
        }

        public bool IsMatched(int temperature) {
            return min <= temperature && temperature <= max;
        }
    }
}
