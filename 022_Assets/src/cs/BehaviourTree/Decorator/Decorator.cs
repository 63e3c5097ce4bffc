/*
 * Base for single-child nodes: SetChild replaces the child and returns this, and GetChild yields
 * null until a child is set.
 */
namespace CurlysWeather.BehaviourTree
{
    public abstract class Decorator : IDecorate
    {
        private IRunnable child;

        protected Decorator(Blackboard blackboard)
        {
        }

        public IRunnable SetChild(IRunnable child)
        {
            this.child = child;
            return this;
        }

        public IRunnable GetChild()
        {
            return child;
        }

        abstract public bool Run();
    }
}
