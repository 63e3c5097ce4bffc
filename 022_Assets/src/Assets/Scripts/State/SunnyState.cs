/*
 * The weather state for sun: it reports being out of condition when the weather no longer matches
 * the sun condition, logs each dropped item's id, and logs on enter and exit before waiting one
 * frame.
 */
using System.Collections;
using UnityEngine;
using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.State
{
    public class SunnyState : WeatherState
    {
        public SunnyState() : base(WeatherCondition.GetByElement(Weather.Sun), null) { }

        public override bool IsOutOfCondition(int prevWeather, int weather, out WeatherState nextState)
        {
            // nextState stays this in both cases; only the returned bool tells that the state
            // ends.
            nextState = this;
            return false == this.Condition.IsMatched(weather);
        }

        protected override void OnDroppedItem(Item obj)
        {
            LogManager.LogFormat("Sunny state dropped item {0}.", obj.Id);
        }

        public override IEnumerator OnEnter()
        {
            LogManager.Log("Sunny state enter.");
            yield return null;
        }

        public override IEnumerator OnExit()
        {
            LogManager.Log("Sunny state exit.");
            yield return null;
        }
    }
}
