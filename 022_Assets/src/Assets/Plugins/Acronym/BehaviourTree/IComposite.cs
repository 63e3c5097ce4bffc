/*
 * Declares a runnable node that holds child runnables and lets callers add more.
 */
using System.Collections.Generic;

namespace CurlysWeather.BehaviourTree
{
    public interface IComposite : IRunnable
    {
        IEnumerable<IRunnable> GetChildren();
        IComposite AddChild(IRunnable child);
    }
}
