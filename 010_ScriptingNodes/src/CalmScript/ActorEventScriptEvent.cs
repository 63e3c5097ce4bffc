namespace CalmScript
{
	/// <summary>
	/// Occurs when its actor is sent the event with its name, with the argument sent.
	/// </summary>
	[ScriptNode("Events/Actors/Actor Event", "An event that occurs when the actor is sent the named event.")]
	public sealed class ActorEventScriptEvent : ScriptEvent
	{
		[ScriptPort("actor", "The actor.")]
		private InputPort<ScriptActor> actor = new InputPort<ScriptActor>();

		[ScriptPort("eventName", "The name of the actor event.")]
		private InputPort<string> eventName = new InputPort<string>();

		[AllowNull]
		[ScriptPort("argument", "The argument the event was sent with.")]
		private OutputPort<object> argument = new OutputPort<object>();

		internal void Receive(ScriptActor sender, string name, object value)
		{
			if (name != eventName.GetValue() || sender != actor.GetValue())
			{
				return;
			}

			argument.Value = value;
			OnEventOccured(LinkedExecutor);
		}
	}
}
