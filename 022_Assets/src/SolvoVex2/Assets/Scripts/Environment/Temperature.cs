/*
 * Holds a temperature as a whole number clamped to -20..40 both on construction and in Set, with
 * static helpers that convert single float values between Celsius, Fahrenheit and Kelvin.
 */
using System;

namespace CurlysWeather.Element
{
    public struct Temperature : IEquatable<Temperature>
    {
        private static int min = - 20;
        private static int max = 40;
        private static int initial = 20;

        /// <summary>
        /// A default-constructed struct holds 0 rather than Initial (20), because it bypasses the
        /// clamping constructor.
        /// </summary>
        private int value;

        public Temperature(int value)
        {
            this.value = Math.Clamp(value, min, max);
        }

        public int Value { get { return value; } }

        public void Set(int changeValue)
        {
            value = Math.Clamp(changeValue, min, max);
        }

        public static Temperature Min { get { return new Temperature(min); } }
        public static Temperature Max { get { return new Temperature(max); } }
        public static Temperature Initial { get { return new Temperature(initial); } }

        public static float CelsiusToFahrenheit(float value)
        {
            // Example: 20 °C gives 20 × 1.8 + 32 = 68 °F, and FahrenheitToCelsius(68) returns 20.
            return (value * 1.8f) + 32.0f;
        }

        public static float FahrenheitToCelsius(float value)
        {
            return (value - 32.0f) / 1.8f;
        }

        public static float KelvinToCelsius(float value)
        {
            return value - 273.15f;
        }

        public bool Equals(Temperature other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Only the clamped integer is compared, so new Temperature(50) equals Max.
            return this.Value == other.Value;
        }
    }
}
