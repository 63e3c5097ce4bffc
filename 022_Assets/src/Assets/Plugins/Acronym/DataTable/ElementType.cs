/*
 * Holds string names for weather element kinds.
 */
namespace CurlysWeather.Enums
{
    public static class ElementType
    {
        public const string CLOUD = "Cloud";
        /// <summary>
        /// The three cloud variants each add a prefix to the plain Cloud name.
        /// </summary>
        public const string NORMALCLOUD = "NormalCloud";
        public const string RAINCLOUD = "RainCloud";
        public const string SNOWCLOUD = "SnowCloud";
        public const string LIGHTNING = "Lightning";
        public const string TORNADO = "Tornado";
        public const string TYPHOON = "Typhoon";
    }
}
