/*
 * Builds a fixed table from string keys to a phrase and a second name string, grouped into
 * weather, temperature and wind entries, and answers lookups by key. Find returns the stored pair.
 * For an unknown key it logs an error and returns a pair whose two strings are null. The table is
 * filled once in the constructor, and nothing in the class changes it afterwards.
 */
using System.Collections.Generic;

namespace CurlysWeather {
    public class DataPerScriptLookup {
        /// <summary>
        /// Keys use the default ordinal comparer, so lookups are case-sensitive and "phrase_wind_1"
        /// does not match.
        /// </summary>
        Dictionary<string, DataPerScript> dataPerScripts;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so each entry added here
        /// needs a key not already used.
        /// </summary>
        public DataPerScriptLookup() {
            dataPerScripts = new Dictionary<string, DataPerScript>();


            dataPerScripts.Add("PHRASE_WEATHER_SUNNY",      new DataPerScript("It's sunny. What can I play today?",                 "Curly_Sun_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_CLOUDY1",    new DataPerScript("It's cloudy. Let's do something fun.",               "Curly_Cloud1_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_CLOUDY2",    new DataPerScript("It looks a little dark.",                            "Curly_Cloud2_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_RAINDROP",   new DataPerScript("It's going to get wet!",                             "Curly_Raindrop_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_LIGHTNING",  new DataPerScript("I need to take cover.",                              "Curly_Lightning_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_SNOWFLAKE",  new DataPerScript("It's snowing. What are some activities we can do?",  "Curly_Snowflake_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_BLIZZARD",   new DataPerScript("There is so much snow!",                             "Curly_Blizzard_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_TORNADO",    new DataPerScript("TORNADO! I need to hide!",                           "Curly_Tornado_icon"));
            dataPerScripts.Add("PHRASE_WEATHER_TYPHOON",    new DataPerScript("Ahhh!",                                              "Curly_Typhoon_icon"));

            // Temperature keys run from LOW3 through MID1–MID3 to HIGH2, and their second names
            // step from -20 to 40 in tens.
            dataPerScripts.Add("PHRASE_TEMPERATURE_LOW3",   new DataPerScript("It's freezing!",                                             "Curly_-20degrees_icon"));
            dataPerScripts.Add("PHRASE_TEMPERATURE_LOW2",   new DataPerScript("Brrr! It's really cold!",                                    "Curly_-10degrees_icon"));
            dataPerScripts.Add("PHRASE_TEMPERATURE_MID1",   new DataPerScript("It's cold out here.",                                        "Curly_0degree_icon"));
            dataPerScripts.Add("PHRASE_TEMPERATURE_MID2",   new DataPerScript("Is there something I can wear to keep myself warm?",         "Curly_10degrees_icon"));
            dataPerScripts.Add("PHRASE_TEMPERATURE_MID3",   new DataPerScript("Today's temperature is juuussst right.",                     "Curly_20degrees_icon"));
            dataPerScripts.Add("PHRASE_TEMPERATURE_HIGH1",  new DataPerScript("I wish I had something refreshing to drink.",                "Curly_30degrees_icon"));
            dataPerScripts.Add("PHRASE_TEMPERATURE_HIGH2",  new DataPerScript("WOW! IT'S HOT!",                                             "Curly_40degrees_icon"));
            
            // Wind keys use plain numbers 1 to 4 rather than level names.
            dataPerScripts.Add("PHRASE_WIND_1",             new DataPerScript("I feel a small breeze.",                                     "Curly_Wind1_icon"));
            dataPerScripts.Add("PHRASE_WIND_2",             new DataPerScript("It's windy. Maybe there's something we can fly.",            "Curly_Wind2_icon"));
            dataPerScripts.Add("PHRASE_WIND_3",             new DataPerScript("It's so windy!",                                             "Curly_Wind3_icon"));
            dataPerScripts.Add("PHRASE_WIND_4",             new DataPerScript("I hope there won't be a storm!",                             "Curly_Wind4_icon"));
        }

        /// <summary>
        /// Callers always get a struct, never null; a miss shows only through the logged error and
        /// the null Script and AudioClipName.
        /// </summary>
        public DataPerScript Find(string key) {
            DataPerScript dataPerScript = new DataPerScript();
            // TryGetValue always overwrites the out value and sets it to default on a miss, so the
            // instance created just above never survives.
            if(!dataPerScripts.TryGetValue(key, out dataPerScript)) {
                LogManager.LogErrorFormat("{0} key is not included in DataPerScripts.", key);
            }
            return dataPerScript;
        }

        /// <summary>
        /// Immutable pair of a phrase and a second name; every entry above sets that name to a
        /// value ending in "_icon". The default instance holds null in both.
        /// </summary>
        public struct DataPerScript {
            readonly string script;
            readonly string audioClipName;
            /// <summary>
            /// Both arguments are stored as given, and null is accepted without a check.
            /// </summary>
            public DataPerScript(string script, string audioClipName) {
                this.script = script;
                this.audioClipName = audioClipName;
            }

            public string Script {
                get {
                    return script;
                }
            }

            public string AudioClipName {
                get {
                    return audioClipName;
                }
            }
        }
    }
}
