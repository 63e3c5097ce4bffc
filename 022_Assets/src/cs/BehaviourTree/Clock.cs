/*
 * Empty type; Blackboard only stores and exposes a reference to one.
 */
namespace CurlysWeather.BehaviourTree
{
    public class Clock
    {
    }

}
