/*
 * Describes an inclusive range of wind levels that a level must fall inside. The static properties
 * build common ranges from WindLevel values: a single level, the full Min to Max span, or Min
 * through Three.
 */
using CurlysWeather.Element;

namespace CurlysWeather {
    public struct WindLevelCondition : ICondition {
        public int min;
        public int max;

        /// <summary>
        /// An inverted range is logged and collapsed to 0..0 rather than thrown, so that condition
        /// matches only level 0.
        /// </summary>
        public WindLevelCondition(int min, int max) {
            if (min > max) {
                LogManager.LogErrorFormat("Min {0} is bigger than max {1}.", min, max);
                this.min = 0;
                this.max = 0;
                return;
            }
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Builds a single-level range whose min and max both equal the level's Value.
        /// </summary>
        public WindLevelCondition(WindLevel windLevel) :this(windLevel.Value, windLevel.Value) {

        }

        public static WindLevelCondition One {
            get {
                return new WindLevelCondition(WindLevel.Min);
            }
        }

        public static WindLevelCondition Two {
            get {
                return new WindLevelCondition(WindLevel.Two);
            }
        }

        public static WindLevelCondition Three {
            get {
                return new WindLevelCondition(WindLevel.Three);
            }
        }

        public static WindLevelCondition Four {
            get {
                return new WindLevelCondition(WindLevel.Four);
            }
        }

        public static WindLevelCondition All {
            get {
                return new WindLevelCondition(WindLevel.Min.Value, WindLevel.Max.Value);
            }
        }

        public static WindLevelCondition BelowFour {
            get {
                return new WindLevelCondition(WindLevel.Min.Value, WindLevel.Three.Value);
            }
        }

        public bool IsMatched(int windLevel) {
            // Both ends are inclusive. For example, BelowFour accepts Three.Value but not
            // Four.Value.
            return min <= windLevel && windLevel <= max;
        }
    }
}
