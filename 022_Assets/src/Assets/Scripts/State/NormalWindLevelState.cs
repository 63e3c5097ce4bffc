/*
 * Wind-level state for levels from WindLevel.Min through WindLevel.Three, with no particle effect.
 * Any level outside that range makes it hand over to MaxWindLevelState. Enter and exit only log
 * and wait one frame.
 */
using System.Collections;
using UnityEngine;
using CurlysWeather.Element;
using CurlysWeather.Parts;

namespace CurlysWeather.State
{
    public class NormalWindLevelState : WindLevelState
    {
        public NormalWindLevelState() : base(new WindLevelCondition(WindLevel.Min.Value, WindLevel.Three.Value), null) { }

        public override bool IsOutOfCondition(int prevWindLevel, int windLevel, out WindLevelState nextState)
        {
            // Staying in range returns false with nextState set to this, so StateMachine does not
            // switch.
            if (this.Condition.IsMatched(windLevel))
            {
                nextState = this;
                return false;
            }

            nextState = new MaxWindLevelState();
            return true;
        }
        
        public override IEnumerator OnEnter()
        {
            LogManager.Log("Normal wind level state enter.");
            yield return null;
        }

        public override IEnumerator OnExit()
        {
            LogManager.Log("Normal wind level state exit.");
            yield return null;
        }
    }
    
}
