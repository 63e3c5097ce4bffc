/*
 * Wraps an integer wind level code. The four named levels run from One to Four, with Min and Max
 * aliasing the two ends, and the constructor accepts any integer without checking it.
 */
namespace CurlysWeather.Element
{
    public struct WindLevel
    {
        public static WindLevel One { get { return new WindLevel(401); } }
        public static WindLevel Two { get { return new WindLevel(402); } }
        public static WindLevel Three { get { return new WindLevel(403); } }
        public static WindLevel Four { get { return new WindLevel(404); } }
        public static WindLevel Min { get { return One; } }
        public static WindLevel Max { get { return Four; } }

        private int value;

        public WindLevel(int value)
        {
            this.value = value;
        }

        public int Value { get { return value; } }
    }
}
