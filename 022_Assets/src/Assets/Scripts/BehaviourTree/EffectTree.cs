/*
 * Builds, for each row of the effect metadata table, a branch that plays or stops one particle
 * effect. The Looper root runs every row's branch on each Run and ignores their results. A row's
 * branch first checks its Current triple against the previous weather values. It then plays the
 * effect if the effect's combined conditions hold and stops it otherwise. Rows are linked through
 * two lookups filled during construction: condition groups keyed by GroupId and per-effect
 * selectors keyed by Id.
 */
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using CurlysWeather.Enums;
using SolvoVex;

namespace CurlysWeather.BehaviourTree
{
    public class EffectTree
    {
        private IComposite root;

        /// <summary>
        /// blackboard and clock may be null, as BehaviourTreeManager passes them; the composite
        /// constructors ignore the blackboard.
        /// </summary>
        public EffectTree(Blackboard blackboard, Clock clock)
        {
            this.root = new Looper(blackboard);

            Dictionary<long, MetaInfoEffect> infoDic = MetaTableEffect.DeprecatedGetDic();
            Dictionary<int, Selector> itemSelectors = new Dictionary<int, Selector>();
            Dictionary<int, Sequencer> weatherSequencers = new Dictionary<int, Sequencer>();

            foreach (var pair in infoDic)
            {
                var info = pair.Value;
                CheckCondition weatherCondition = new CheckCondition(info.ConditionType, info.ConditionOperator, info.ConditionValue, false);
                Sequencer sequencer = new Sequencer(blackboard);

                root.AddChild(sequencer);

                Sequencer weatherSequencer = null;
                // Groups are keyed by GroupId alone, across all rows. For example, rows with Ids 1
                // and 2 both in group 10 put both conditions into one Sequencer, and both effects
                // then require both conditions.
                if (weatherSequencers.ContainsKey(info.GroupId))
                {
                    weatherSequencer = weatherSequencers[info.GroupId];
                }
                else
                {
                    weatherSequencer = new Sequencer(blackboard);
                    weatherSequencers.Add(info.GroupId, weatherSequencer);
                }
                weatherSequencer.AddChild(weatherCondition);

                Selector itemSelector = null;
                // Each effect's selector ORs its groups: rows Id 1 / group 10 and Id 1 / group 11
                // let effect 1 play when either group's conditions all hold. Shared groups keep
                // growing after an earlier row is built, which works because Run is only called
                // after the constructor finishes.
                if (itemSelectors.ContainsKey(info.Id))
                {
                    itemSelector = itemSelectors[info.Id];
                }
                else
                {
                    itemSelector = new Selector(blackboard);
                    itemSelectors.Add(info.Id, itemSelector);
                }
                itemSelector.AddChild(weatherSequencer);

                CheckCondition stateCondition = new CheckCondition(info.CurrentType, info.CurrentOperator, info.CurrentValue, true);

                // If playing fails, for example because SwitchEffect resolved no effect, the
                // stopper evaluates the item selector again and stops the effect only when that
                // selector is false.
                Selector changeChecker = new Selector(blackboard);
                sequencer.AddChild(stateCondition);
                sequencer.AddChild(changeChecker);

                Sequencer effectStarterOrMaintainer = new Sequencer(blackboard);
                Sequencer effectStopper = new Sequencer(blackboard);
                changeChecker.AddChild(effectStarterOrMaintainer);
                changeChecker.AddChild(effectStopper);

                // 9) Play effect or maintan effect.
                effectStarterOrMaintainer.AddChild(itemSelector);
                effectStarterOrMaintainer.AddChild(new SwitchEffect(info.Id, true));

                // 10) Stop Effect.
                Inverter invertedItemSelector = new Inverter(blackboard);
                invertedItemSelector.SetChild(itemSelector);
                effectStopper.AddChild(invertedItemSelector);
                effectStopper.AddChild(new SwitchEffect(info.Id, false));
            }
        }

        private void ShowLogAboutInfo(MetaInfoEffect info)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Id {0}, GroupId {1}, ", info.Id.ToString(), info.GroupId.ToString())
                .AppendFormat("Current type {0}, op {1}, val {2}, ", info.CurrentType.ToString(), info.CurrentOperator.ToString(), info.CurrentValue.ToString())
                .AppendFormat("Condition type {0}, op {1}, val {2}", info.ConditionType.ToString(), info.ConditionOperator.ToString(), info.ConditionValue.ToString());

            LogManager.Log(sb.ToString());
        }

        public bool Run()
        {
            return this.root.Run();
        }
    }
}
