/*
 * Keeps one shared, fixed table of weather conditions, one for each Weather element including None
 * and All. The static lookups return entries from that table. IsMatched tests an entry against a
 * weather id or name, and the All entry matches anything.
 */
using System.Collections.Generic;
using CurlysWeather.Element;

namespace CurlysWeather {
    public struct WeatherCondition : ICondition {
        public readonly int     id;
        public readonly string  value;

        /// <summary>
        /// The static constructor fills this before the type is first used, so lookups never see an
        /// empty table.
        /// </summary>
        static        List<WeatherCondition> conditions = new List<WeatherCondition>();

        WeatherCondition(int id, string value) {
            this.id = id;
            this.value = value;
        }

        /// <summary>
        /// The id is the element's Value and the text is its ToString, so name lookups must use
        /// that exact text.
        /// </summary>
        WeatherCondition(Weather weather): this(weather.Value, weather.ToString()) {

        }

        static WeatherCondition() {
            conditions.Add(new WeatherCondition(Weather.Sun));
            conditions.Add(new WeatherCondition(Weather.Cloud1));
            conditions.Add(new WeatherCondition(Weather.Cloud2));
            conditions.Add(new WeatherCondition(Weather.Raindrop));
            conditions.Add(new WeatherCondition(Weather.Lightning));
            conditions.Add(new WeatherCondition(Weather.Snowflake));
            conditions.Add(new WeatherCondition(Weather.Blizzard));
            conditions.Add(new WeatherCondition(Weather.Tornado));
            conditions.Add(new WeatherCondition(Weather.Typhoon));
            conditions.Add(new WeatherCondition(Weather.None));
            conditions.Add(new WeatherCondition(Weather.All));
        }

        public bool IsMatched(int id) {
            if(CheckIsAll()) {
                return true;
            }
            return this.id == id;
        }

        public bool IsMatched(string weather) {
            if (CheckIsAll()) {
                return true;
            }
            // Both sides are lowered, so "Sun" matches "sun". GetByValue instead compares
            // case-sensitively.
            return value.ToLower() == weather.ToLower();
        }

        bool CheckIsAll() {
            return id == Weather.All.Value;
        }

        /// <summary>
        /// The argument is compared with id, not with list position. If nothing matches, List.Find
        /// returns default(WeatherCondition), which has id 0 and a null value.
        /// </summary>
        public static WeatherCondition GetByIndex(int index) {
            return conditions.Find(x => {
                return x.id == index;
            });
        }

        public static WeatherCondition GetByValue(string value) {
            return conditions.Find(x => {
                return x.value == value;
            });
        }

        public static WeatherCondition GetByElement(Weather weather) {
            return conditions.Find(x => {
                return x.id == weather.Value;
            });
        }
    }
}
