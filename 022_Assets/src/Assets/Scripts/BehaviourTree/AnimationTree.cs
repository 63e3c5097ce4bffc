using UnityEngine;

namespace CurlysWeather.BehaviourTree
{
    public class AnimationTree : IRunnable
    {
        protected IComposite root;
        protected Blackboard blackboard;
        protected Clock clock;

        public Blackboard Blackboard
        {
            get { return this.blackboard; }
        }

        public AnimationTree(Animator animator)
        {
            this.clock = new Clock();
            this.blackboard = new Blackboard(this.clock);
        }

        /// <summary>
        /// A subclass must assign root before Run is called, because the constructor leaves it
        /// null.
        /// </summary>
        public bool Run()
        {
            return this.root.Run();
        }

        protected void Run(Animator animator)
        {
            this.root.Run();

            // "WeatherChanged" is fired after the tree runs, whatever result root returned.
            SetTriggerToAllAnimators(animator, "WeatherChanged");
        }

        /// <summary>
        /// Check weater is matched or not. Target is Weather, Temperature and WindLevel. ICondition is interface of these three.
        /// </summary>
        protected bool TryMatchCondition(ICondition condition)
        {
            int weather = -1;
            var currentWeatherData = WeatherCenter.GetWeather();

            // Any condition that is not a weather or temperature condition is compared against
            // WindLevel.
            if (condition is WeatherCondition)
            {
                weather = currentWeatherData.Weather;
            }
            else if (condition is TemperatureCondition)
            {
                weather = currentWeatherData.Temperature;
            }
            else
            {
                weather = currentWeatherData.WindLevel;
            }
            return condition.IsMatched(weather);
        }

        protected void MakeAnimationTreeWithTriggerParam(IComposite root, Blackboard blackboard, Animator animator, LambdaAction.ActDelegate actDelegate, string triggerName)
        {
            // This is Layer for conditional execution.
            var conditionalSequencer = new Sequencer(blackboard);
            root.AddChild(conditionalSequencer);

            // 1) If can run tree then set trigger and prrform sequence.
            conditionalSequencer
                .AddChild(new LambdaAction(actDelegate))
                .AddChild(new LambdaAction(() =>
                {
                    SetTriggerToAllAnimators(animator, triggerName);
                    return true;
                }));
        }

        protected void MakeAnimationTreeWithBoolAndTriggerParam(IComposite root, Blackboard blackboard, Animator animator, LambdaAction.ActDelegate actDelegate, string triggerName, bool includeTrigger = false, bool setBoolToTrue = true)
        {
            // This is Layer for conditional execution.
            var conditionalSequencer = new Sequencer(blackboard);
            var invertedSequencer = new Sequencer(blackboard);
            root.AddChild(conditionalSequencer);
            root.AddChild(new Inverter(blackboard).SetChild(invertedSequencer));

            // For example, a triggerName of "Rain" uses the bool parameter "IsRain".
            string boolName = "Is" + triggerName;

            // 1) If can run tree then set trigger and prrform sequence.
            conditionalSequencer
                .AddChild(new LambdaAction(actDelegate))
                .AddChild(new LambdaAction(() =>
                {
                    // The bool parameters are made mutually exclusive: the others are cleared only
                    // when this one is not yet set, so repeated runs in the same state do not
                    // reset anything.
                    if (false == animator.GetBool(boolName))
                    {
                        // In referenced Animator, anothor bool parameters setting to false.
                        foreach (var param in animator.parameters)
                        {
                            if (param.type != AnimatorControllerParameterType.Bool)
                            {
                                continue;
                            }
                            SetBoolToAllAnimators(animator, param.name, false);
                        }

                        // Set My bool param.
                        SetBoolToAllAnimators(animator, boolName, setBoolToTrue);

                        // Set trigger if this param need trigger.
                        if (includeTrigger)
                        {
                            SetTriggerToAllAnimators(animator, triggerName);
                        }

                        return true;
                    }

                    // Returns false when the bool is already set, so this sequence reports failure
                    // on repeated runs instead of firing the trigger again.
                    return false;
                }));

            // 2) else reset bool and quit sequence.
            invertedSequencer
                .AddChild(new Inverter(blackboard)
                    .SetChild(new LambdaAction(actDelegate)))
                .AddChild(new LambdaAction(() =>
                {
                    SetBoolToAllAnimators(animator, boolName, false);
                    return true;
                }));
        }

        /// <summary>
        /// An Animator can have other animator as child. The child animators are not automaticaly triggererd when trigger param are setted by parent animator.
        /// So this function works going  through children animators and set trigger to child animators.
        /// </summary>
        private void SetTriggerToAllAnimators(Animator animator, string triggerName)
        {
            var animatorComponent = (animator as Component);
            Animator[] childAnimators = animatorComponent.GetComponentsInChildren<Animator>();
            if (null == childAnimators)
            {
                return;
            }

            foreach (var childAnimator in childAnimators)
            {
                childAnimator.SetTrigger(triggerName);
            }
        }

        /// <summary>
        /// Unity's GetComponentsInChildren also returns the Animator on the same GameObject, so the
        /// given animator is set along with its children. By default, children on inactive
        /// GameObjects are skipped.
        /// </summary>
        private static void SetBoolToAllAnimators(Animator animator, string paramName, bool isTrue)
        {
            var animatorComponent = (animator as Component);
            Animator[] childAnimators = animatorComponent.GetComponentsInChildren<Animator>();
            if (null == childAnimators)
            {
                return;
            }

            foreach (var childAnimator in childAnimators)
            {
                childAnimator.SetBool(paramName, isTrue);
            }
        }
    }
}
