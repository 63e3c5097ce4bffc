/*
 * Drives the player character's Animator from a blackboard of flags and live game checks. The
 * constructor fills the blackboard with false defaults, adds one child per animation parameter to
 * a Selector root, and subscribes handlers to game and weather events. Each handler updates the
 * blackboard or scene objects and then calls Run on the animator, so the tree is evaluated only
 * when an event fires. Short-lived flags are set, evaluated once and reset inside the handler.
 * Shutdown removes the same delegates that the constructor stored.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.BehaviourTree
{
    public class CharacterAnimationTree : AnimationTree
    {
        private Character character;
        private EquipmentManager equipmentManager;

        /// <summary>
        /// Each handler is kept in a field because removing an event handler needs the same
        /// delegate instance; Shutdown relies on these.
        /// </summary>
        private System.Action onStartTornado, onEndTornado, onThundered;
        private System.Action<bool> onChangedCloth, onUsingItem, onChangedHasItem, onDragging;
        private System.Action<string> onTouchedCharacter;
        private System.Action<int, int> onWeatherChanged, onTemperatureChanged, onWindLevelChanged;

        public CharacterAnimationTree(Animator animator) :
            base(animator)
        {
            // Both lookups happen once here; a missing EquipmentManager stays null and is checked
            // before use.
            this.character = GameObject.FindObjectOfType<Character>();
            this.equipmentManager = GameObject.FindObjectOfType<EquipmentManager>();

            // Set Defualt parameters to blackboard

            blackboard.Set("Touched", false);
            blackboard.Set("Thundered", false);
            blackboard.Set("Sunny", false);
            blackboard.Set("Rainy", false);
            blackboard.Set("UsingItem", false);
            blackboard.Set("GotCloth", false);
            blackboard.Set("GoDownWithParachute", false);
            blackboard.Set("StartTornado", false);


            this.root = new Selector(blackboard);

            // If sequence is success, move root to next sequence.

            // Sequencer is one of the compounder of behabior tree. It execute children and them until one children is fale or complete all contained sequence.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("GoDownWithParachute"); }, "GoDownWithParachute", true, true);
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("StartTornado"); }, "StartTornado");
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("UsingItem"); }, "UsingItem", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => CheckCharacterHasItem(), "GotItem", true, true);
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("GotCloth"); }, "GotCloth");
            // CharacterDrag is looked up again each time this check runs rather than cached.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => GameObject.FindObjectOfType<CharacterDrag>().IsDragging, "Dragging", true, true);
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Touched"); }, "Touched");
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Thundered"); }, "Thundered");
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Sunny"); }, "Sunny");
            MakeAnimationTreeWithTriggerParam(this.root, this.blackboard, animator, () => { return (bool)blackboard.Get("Rainy"); }, "Rainy");
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WindLevelCondition.Four), "Wind4", false, true);
            // Children are added in this order. Wind3AndWet is added before Wind3 because its
            // check passes only when Wind3's also passes, so if the root stops at the first
            // passing child, the wet variant has to be tried first.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WindLevelCondition.Three) && CheckIsWet(), "Wind3AndWet", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(WindLevelCondition.Three), "Wind3", false, true);
            // Temperature bands: 27 up to the maximum is hot, the minimum up to -16 is bitterly
            // cold, and -15 to 0 is cold, so the two cold bands adjoin at -16 and -15. For
            // example, 30 selects FeelHot and -10 selects FeelCold.
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(27, Temperature.Max.Value)), "FeelHot", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(Temperature.Min.Value, -16)), "FeelBitterlyCold", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => TryMatchCondition(new TemperatureCondition(-15, 0)), "FeelCold", false, true);
            MakeAnimationTreeWithBoolAndTriggerParam(this.root, this.blackboard, animator, () => CheckIsWet(), "Wet", false, true);

            // Read once and captured by both tornado handlers, which switch it off while the
            // tornado runs and back on when it ends.
            var characterCollider = character.GetComponent<Collider>();

            // Starting a tornado blocks input and equipping, clears the parachute flag, and
            // disables the collider and CharacterSpecifyPosition before running the tree, so
            // StartTornado is evaluated with the character out of play.
            GlobalGameEvents.OnStartTornado += onStartTornado = () =>
            {
                if (equipmentManager)
                {
                    equipmentManager.Equiptable = false;
                }
                BlockInputPlane.Instance.PreventInput();
                blackboard.Set("StartTornado", true);
                blackboard.Set("GoDownWithParachute", false);
                if (characterCollider)
                {
                    characterCollider.enabled = false;
                }
                var csp = character.GetComponent<CharacterSpecifyPosition>();
                if (csp)
                {
                    csp.enabled = false;
                }
                Run(animator);
            };
            // GoDownWithParachute is left true after this run; only the next OnStartTornado clears
            // it.
            GlobalGameEvents.OnEndTornado += onEndTornado = () =>
            {
                blackboard.Set("StartTornado", false);
                blackboard.Set("GoDownWithParachute", true);
                if (characterCollider)
                {
                    characterCollider.enabled = true;
                }
                Run(animator);
            };
            // Set, run, reset: the flag counts for this single evaluation only, so later runs from
            // other events do not replay the GotCloth trigger.
            GlobalGameEvents.OnChangedCloth += onChangedCloth = (gotCloth) =>
            {
                blackboard.Set("GotCloth", gotCloth);
                Run(animator);
                blackboard.Set("GotCloth", false);
            };
            GlobalGameEvents.OnUsingItem += onUsingItem = (usingItem) =>
            {
                blackboard.Set("UsingItem", usingItem);
                Run(animator);
                blackboard.Set("UsingItem", false);
            };
            // Needs no blackboard change because the GotItem child reads Character.HasItem
            // directly when the tree runs.
            GlobalGameEvents.OnChangedHasItem += onChangedHasItem = (hasItem) =>
            {
                Run(animator);
            };
            GlobalGameEvents.OnDragging += onDragging = (isDropped) =>
            {
                blackboard.Set("UsingItem", false);
                Run(animator);
            };
            GlobalGameEvents.OnTouchedCharacter += onTouchedCharacter = (name) =>
            {
                // Only a touch whose name equals the game object of the first Collider under the
                // animator's parent counts; touches on other characters are ignored.
                if (name != animator.transform.parent.GetComponentInChildren<Collider>().gameObject.name)
                {
                    return;
                }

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
            WeatherCenter.OnWeatherChanged += onWeatherChanged = (prev, value) =>
            {
                // Sun and Cloud1 count as sunny; Raindrop, Lightning, Tornado and Typhoon count as
                // rainy. A flag is raised only when the weather really changed: prev Sun with
                // value Raindrop sets Rainy for this run, while prev equal to value sets neither.
                bool isSunnyOrCloudy = value == Weather.Sun.Value || value == Weather.Cloud1.Value;
                bool isRainyOrLightingOrTornadoOrTyphoon = value == Weather.Raindrop.Value ||
                    value == Weather.Lightning.Value ||
                    value == Weather.Tornado.Value ||
                    value == Weather.Typhoon.Value;

                if (isSunnyOrCloudy && prev != value)
                {
                    blackboard.Set("Sunny", true);
                }
                else if (isRainyOrLightingOrTornadoOrTyphoon && prev != value)
                {
                    blackboard.Set("Rainy", true);
                }

                // Items that no longer fit the conditions are removed before the tree runs, so the
                // evaluation sees the equipment as it is after the change.
                DeleteItemIfNotInCondition();

                Run(animator);

                // Mirrors the checks above so that exactly the flag that was raised is lowered
                // again.
                if (isSunnyOrCloudy && prev != value)
                {
                    blackboard.Set("Sunny", false);
                }
                else if (isRainyOrLightingOrTornadoOrTyphoon && prev != value)
                {
                    blackboard.Set("Rainy", false);
                }
            };
            // Temperature and wind changes raise no flag of their own; the hot, cold and wind
            // children read the live conditions during Run.
            WeatherCenter.OnTemperatureChanged += onTemperatureChanged = (prev, value) =>
            {
                DeleteItemIfNotInCondition();
                Run(animator);
            };
            WeatherCenter.OnWindLevelChanged += onWindLevelChanged = (prev, value) =>
            {
                DeleteItemIfNotInCondition();
                Run(animator);
            };
        }

        /// <summary>
        /// Removes the tree's handlers from the game's and the weather's events.
        /// </summary>
        public void Shutdown()
        {
            GlobalGameEvents.OnStartTornado -= onStartTornado;
            GlobalGameEvents.OnEndTornado -= onEndTornado;
            GlobalGameEvents.OnChangedCloth -= onChangedCloth;
            GlobalGameEvents.OnUsingItem -= onUsingItem;
            GlobalGameEvents.OnChangedHasItem -= onChangedHasItem;
            GlobalGameEvents.OnDragging -= onDragging;
            GlobalGameEvents.OnTouchedCharacter -= onTouchedCharacter;
            GlobalGameEvents.OnThundered -= onThundered;
            WeatherCenter.OnWeatherChanged -= onWeatherChanged;
            WeatherCenter.OnTemperatureChanged -= onTemperatureChanged;
            WeatherCenter.OnWindLevelChanged -= onWindLevelChanged;
        }

        private void DeleteItemIfNotInCondition()
        {
            // This is a no-op when the scene had no EquipmentManager at construction.
            if (null == this.equipmentManager)
            {
                return;
            }

            this.equipmentManager.DeleteItemIfNotInCondition();
        }

        /// <summary>
        /// Check Character has item.
        /// </summary>
        private bool CheckCharacterHasItem()
        {
            // Returns false when no Character was found at construction; otherwise it looks the
            // Character up again and reads HasItem.
            if (null == this.character)
            {
                return false;
            }

            return GameObject.FindObjectOfType<Character>().HasItem;
        }

        /// <summary>
        /// Check Weahther is Wet or not. ex) rain, lightining.
        /// </summary>
        private bool CheckIsWet()
        {
            // True when any of Raindrop, Lightning, Tornado or Typhoon matches; this check also
            // gates the Wind3AndWet and Wet children.
            return TryMatchCondition(
                WeatherCondition.GetByElement(Weather.Raindrop)) ||
                TryMatchCondition(WeatherCondition.GetByElement(Weather.Lightning)) ||
                TryMatchCondition(WeatherCondition.GetByElement(Weather.Tornado)) ||
                TryMatchCondition(WeatherCondition.GetByElement(Weather.Typhoon));
        }
    }
}
