/*
 * Drives an extra character's Animator with a smaller tree than the player's: touch and thunder
 * triggers, temperature bands, sun and wet weather. The constructor sets blackboard defaults, adds
 * children to a Selector root and subscribes handlers. Each handler calls Run on the animator, and
 * Shutdown removes the stored delegates.
 */
using UnityEngine;

using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.BehaviourTree
{
    public class EccoAnimationTree : AnimationTree
    {
        /// <summary>
        /// Handlers are kept in fields so Shutdown can unsubscribe the same instances.
        /// </summary>
        private System.Action onThundered;
        private System.Action<string> onTouchedCharacter;
        private System.Action<int, int> onWeatherChanged, onTemperatureChanged;

        public EccoAnimationTree(Animator animator) :
            base(animator)
        {
            blackboard.Set("Touched", false);
            blackboard.Set("Thundered", false);

            this.root = new Selector(blackboard);

            // If sequence is success, move root to next sequence.

            // Sequencer is one of the compounder of behabior tree. It execute children and them until one children is fale or complete all contained sequence.
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Touched"); }, "Touched");
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Thundered"); }, "Thundered");
            // The hot band starts at 26 here, one degree lower than the player's 27; the cold
            // bands match the player's, with -16 counting as bitterly cold and -15 as cold.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(26, Temperature.Max.Value)), "FeelHot", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(Temperature.Min.Value, -16)), "FeelBitterlyCold", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(-15, 0)), "FeelCold", false, true);
            // Only Sun counts as sunny here, unlike the player tree, where Cloud1 also raises
            // Sunny.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Sun)), "Sunny", false, true);
            // Four children share the Wet parameter, one per wet weather, so any of Raindrop,
            // Lightning, Tornado or Typhoon can set it.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Raindrop)), "Wet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Lightning)), "Wet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Tornado)), "Wet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WeatherCondition.GetByElement(Weather.Typhoon)), "Wet", false, true);

            GlobalGameEvents.OnTouchedCharacter += onTouchedCharacter = (name) =>
            {
                // Looks for the Collider under the animator itself, not under its parent, and
                // ignores the touch when there is no Collider or the name differs.
                var sampleCollider = animator.GetComponentInChildren<Collider>();
                if (null == sampleCollider || name != sampleCollider.gameObject.name)
                {
                    return;
                }

                // Touched and Thundered are pulsed: each is set, evaluated once, then reset so
                // that later runs do not repeat it.
                blackboard.Set("Touched", true);
                Run(animator);
                blackboard.Set("Touched", false);
            };
            GlobalGameEvents.OnThundered += onThundered = () =>
            {
                blackboard.Set("Thundered", true);
                Run(animator);
                blackboard.Set("Thundered", false);
            };
            // Weather and temperature changes only rerun the tree, because the conditions above
            // read the live values; there is no wind handler here.
            WeatherCenter.OnWeatherChanged += onWeatherChanged = (prev, value) =>
            {
                Run(animator);
            };
            WeatherCenter.OnTemperatureChanged += onTemperatureChanged = (prev, value) =>
            {
                Run(animator);
            };
        }

        /// <summary>
        /// Removes the tree's handlers from the game's and the weather's events.
        /// </summary>
        public void Shutdown()
        {
            GlobalGameEvents.OnTouchedCharacter -= onTouchedCharacter;
            GlobalGameEvents.OnThundered -= onThundered;
            WeatherCenter.OnWeatherChanged -= onWeatherChanged;
            WeatherCenter.OnTemperatureChanged -= onTemperatureChanged;
        }
    }
}
