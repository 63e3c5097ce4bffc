/*
 * Wind-level state that carries a WindLevelCondition. Subclasses use it in IsOutOfCondition to
 * decide whether to switch, and which state comes next.
 */
using UnityEngine;
using CurlysWeather.Parts;

namespace CurlysWeather.State
{
    public abstract class WindLevelState : State
    {
        private readonly WindLevelCondition condition;
        public WindLevelCondition Condition { get { return condition; } }

        public WindLevelState(WindLevelCondition condition, ParticleEffect effect) : base(effect)
        {
            this.condition = condition;
        }

        public abstract bool IsOutOfCondition(int prevWindLevel, int windLevel, out WindLevelState nextState);
    }
    
}
