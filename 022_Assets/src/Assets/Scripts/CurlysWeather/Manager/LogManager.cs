/*
 * Passes messages straight to Unity's Debug logging at three levels (info, warning, error), each
 * in a plain and a format form, adding nothing and keeping no state.
 */
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Log of the game, to the Unity console.
    /// </summary>
    public static class LogManager
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        /// <summary>
        /// The format is read by string.Format rules, so args must cover every placeholder index
        /// the format uses.
        /// </summary>
        public static void LogFormat(string format, params object[] args)
        {
            Debug.LogFormat(format, args);
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            Debug.LogWarningFormat(format, args);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Debug.LogErrorFormat(format, args);
        }
    }
}
