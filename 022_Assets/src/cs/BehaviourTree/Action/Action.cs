namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Leaf node of Behaviour tree that checks or does something.
    /// </summary>
    public abstract class Action : Node
    {
    }
}
