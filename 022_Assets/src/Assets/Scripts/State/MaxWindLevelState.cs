/*
 * The wind level state for the maximum level: it stays itself while the level matches
 * WindLevel.Max and otherwise hands over to a new NormalWindLevelState. Entering and leaving only
 * log and wait one frame.
 */
using System.Collections;
using UnityEngine;
using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.State
{
    public class MaxWindLevelState : WindLevelState
    {
        public MaxWindLevelState() : base(new WindLevelCondition(WindLevel.Max), null) { }

        public override bool IsOutOfCondition(int prevWindLevel, int windLevel, out WindLevelState nextState)
        {
            if (this.Condition.IsMatched(windLevel))
            {
                nextState = this;
                return false;
            }

            // Any non-max level leads to the normal state, whatever prevWindLevel was.
            nextState = new NormalWindLevelState();
            return true;
        }

        public override IEnumerator OnEnter()
        {
            LogManager.Log("Max wind level state enter.");
            yield return null;
        }

        public override IEnumerator OnExit()
        {
            LogManager.Log("Max wind level state exit.");
            yield return null;
        }
    }
}
