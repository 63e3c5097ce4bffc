/*
 * Declares the base behaviour-tree node, whose Run call returns a bool.
 */
namespace CurlysWeather.BehaviourTree
{
    public interface IRunnable
    {
        bool Run();
    }
}
