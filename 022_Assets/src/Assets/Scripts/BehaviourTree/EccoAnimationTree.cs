/*
 * Drives one Ecco's Animator with a smaller tree under a Selector root. Touch and thunder are
 * pulsed blackboard flags, while the temperature and weather entries read live conditions. The
 * tree re-runs on touch, thunder, weather and temperature events. Wind changes are not subscribed
 * to, and no entry here tests wind.
 */
using UnityEngine;

using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.BehaviourTree
{
    public class EccoAnimationTree : AnimationTree
    {
        public EccoAnimationTree(Animator animator) :
            base(animator)
        {
            // Both keys read by the lambdas must exist before the first Run, because the casts
            // throw on a null Get.
            blackboard.Set("Touched", false);
            blackboard.Set("Thundered", false);

            this.root = new Selector(blackboard);

            // If sequence is success, move root to next sequence.

            // Sequencer is one of the compounder of behabior tree. It execute children and them until one children is fale or complete all contained sequence.
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Touched"); }, "Touched");
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Thundered"); }, "Thundered");
            // Hot starts at 26 here, one degree below the character tree's threshold; the cold
            // bands are the same.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(26, Temperature.Max.Value)), "FeelHot", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(Temperature.Min.Value, -16)), "FeelBitterlyCold", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(-15, 0)), "FeelCold", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Sun)), "Sunny", false, true);
            // Four entries share the Wet parameter, one for each wet weather, where the character
            // tree uses a single combined check. Sunny here tests Sun only, not Cloud1.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Raindrop)), "Wet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Lightning)), "Wet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Tornado)), "Wet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Typhoon)), "Wet", false, true);

            GlobalGameEvents.OnTouchedCharacter += (name) =>
            {
                // The collider is searched under the animator itself, and a missing collider is
                // treated as a touch on something else.
                var sampleCollider = animator.GetComponentInChildren<Collider>();
                if (null == sampleCollider || name != sampleCollider.gameObject.name)
                {
                    return;
                }

                blackboard.Set("Touched", true);
                Run(animator);
                blackboard.Set("Touched", false);
            };
            GlobalGameEvents.OnThundered += () =>
            {
                blackboard.Set("Thundered", true);
                Run(animator);
                blackboard.Set("Thundered", false);
            };
            // No Sunny or Rainy pulses are needed, because those entries read the current weather
            // directly.
            WeatherCenter.OnWeatherChanged += (prev, value) =>
            {
                Run(animator);
            };
            WeatherCenter.OnTemperatureChanged += (prev, value) =>
            {
                Run(animator);
            };
        }
    }
}
