namespace CurlysWeather.BehaviourTree
{
    /// <summary>
    /// Return revert result of its child.
    /// </summary>
    public class Inverter : Decorator
    {
        public Inverter(Blackboard blackboard) : base(blackboard)
        { }

        override public sealed bool Run()
        {
            return !this.GetChild().Run();
        }
    }
}
