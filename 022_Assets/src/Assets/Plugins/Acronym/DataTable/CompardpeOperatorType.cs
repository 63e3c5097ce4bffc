/*
 * Holds integer codes that name the six comparison operators.
 */
namespace CurlysWeather.Enums
{
    public static class CompareOperatorType
    {
        /// <summary>
        /// Codes start at 1, so 0 names no operator.
        /// </summary>
        public const int BIGGER = 1;									// >
        public const int BIGGER_OR_EQUAL = 2;							// >=
        public const int LESS = 3;										// <
        public const int LESS_OR_EQUAL = 4; 							// <=
        public const int EQUAL = 5;										// ==
        public const int UNEQUAL = 6;									// !=
    }
}
