/*
 * Abstract bases: Node leaves Run to subclasses, and Root also keeps the blackboard it was given
 * and leaves child storage to subclasses through AddChild and GetChildren.
 */
namespace CurlysWeather.BehaviourTree
{
    public abstract class Node : IRunnable
    {
        public abstract bool Run();
    }

    /// <summary>
    /// Start node of Behaviour tree.
    /// </summary>
    public abstract class Root : Node, IComposite
    {
        private Blackboard blackboard;

        public Blackboard Blackboard
        {
            get { return this.blackboard; }
        }

        protected Root(Blackboard blackboard)
        {
            this.blackboard = blackboard;
        }

        public abstract IComposite AddChild(IRunnable child);
        public abstract System.Collections.Generic.IEnumerable<IRunnable> GetChildren();
    }
}
