/*
 * Declares a runnable node wrapping one child that can be set and read.
 */
namespace CurlysWeather.BehaviourTree
{
    public interface IDecorate : IRunnable
    {
        IRunnable SetChild(IRunnable child);
        IRunnable GetChild();
    }
}
