/*
 * Wraps a bool-returning delegate as a tree leaf; Run invokes it on each call and passes its
 * result straight back.
 */
namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Call lambda function and return.
    /// </summary>
    public class LambdaAction : Action
    {
        public delegate bool ActDelegate();
        private ActDelegate actHandler;
        
        public LambdaAction(ActDelegate actHandler)
        {
            this.actHandler = actHandler;
        }

        override public bool Run()
        {
            return this.actHandler();
        }
    }
}
