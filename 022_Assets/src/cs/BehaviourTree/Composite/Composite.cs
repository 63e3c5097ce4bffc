/*
 * Composite keeps children in insertion order and returns itself from AddChild for chaining; its
 * blackboard argument is ignored. Looper runs every child and always returns true. Selector
 * returns true at the first true child, and Sequencer returns false at the first false child. With
 * no children, a Selector returns false and a Sequencer returns true.
 */
using System.Collections.Generic;
using System.Linq;

namespace CurlysWeather.BehaviourTree
{
    public abstract class Composite : IComposite
    {
        private List<IRunnable> childs = new List<IRunnable>();

        protected Composite(Blackboard blackboard)
        {
        }

        public IEnumerable<IRunnable> GetChildren()
        {
            // AsEnumerable returns the list itself typed as a sequence, so adding a child while
            // the composite is being iterated would throw.
            return this.childs.AsEnumerable();
        }

        public IComposite AddChild(IRunnable node)
        {
            // There is no duplicate check: a node added twice runs twice per pass.
            this.childs.Add(node);
            return this;
        }

        abstract public bool Run();
    }

    /// <summary>
    /// Run all its children.
    /// </summary>
    public class Looper : Composite
    {
        public Looper(Blackboard blackboard) : base(blackboard)
        { }
        
        override public sealed bool Run()
        {
            foreach (var node in this.GetChildren())
            {
                node.Run();
            }

            return true;
        }
    }

    /// <summary>
    /// Return true if one of its children is returned true.
    /// </summary>
    public class Selector : Composite
    {
        public Selector(Blackboard blackboard) : base(blackboard)
        { }

        override public sealed bool Run()
        {
            foreach (var node in this.GetChildren())
            {
                if (node.Run())
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Return true if all of its children are returned true.
    /// </summary>
    public class Sequencer : Composite
    {
        public Sequencer(Blackboard blackboard) : base(blackboard)
        { }

        override public sealed bool Run()
        {
            foreach (var node in this.GetChildren())
            {
                if (false == node.Run())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
