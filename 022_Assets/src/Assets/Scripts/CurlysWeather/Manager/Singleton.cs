namespace CurlysWeather
{
    /// <summary>
    /// One instance of T for the whole game, made at its first use.
    /// </summary>
    public class Singleton<T> where T : class, new()
    {
        private static T instance;

        public static T Instance()
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }
}
