using UnityEngine;
using CurlysWeather.Parts;

namespace CurlysWeather.State
{
    /// <summary>
    /// Weather state with a WeatherCondition. Each subclass decides its own successor in
    /// IsOutOfCondition and handles dropped items in OnDroppedItem.
    /// </summary>
    public abstract class WeatherState : State
    {
        private readonly WeatherCondition condition;

        protected WeatherCondition Condition
        {
            get { return condition; }
        }

        public WeatherState(WeatherCondition condition, ParticleEffect effect) : base(effect)
        {
            this.condition = condition;
        }

        public abstract bool IsOutOfCondition(int prevWeather, int weather, out WeatherState nextState);
        protected abstract void OnDroppedItem(Item obj);
    }
}
