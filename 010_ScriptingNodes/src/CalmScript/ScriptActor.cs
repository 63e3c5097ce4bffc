using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// A scene object as an actor of a script: the script acts on the object through its components, and the events
	/// sent to the actor occur in the script's <see cref="ActorEventScriptEvent"/> nodes. A port takes an actor by the
	/// path of its scene object.
	/// </summary>
	public sealed class ScriptActor
	{
		private readonly Script script;
		private readonly GameObject gameObject;

		internal ScriptActor(Script script, GameObject gameObject)
		{
			this.script = script;
			this.gameObject = gameObject;
		}

		internal Script Script { get { return script; } }

		public Transform Transform
		{
			get
			{
				return gameObject != null ? gameObject.transform : null;
			}
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public T GetOrAddComponent<T>() where T : Component
		{
			T component = gameObject.GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		/// <summary>
		/// Sends the actor event with the id that <see cref="ScriptActorEvents.AddExtraEvent"/> gave.
		/// </summary>
		public void SendEvent(int eventId, object argument)
		{
			string eventName = ScriptActorEvents.GetName(eventId);
			if (eventName == null)
			{
				Debug.LogErrorFormat("CalmScript: no actor event has the id {0}.", eventId);
				return;
			}

			SendEvent(eventName, argument);
		}

		public void SendEvent(string eventName, object argument)
		{
			if (script.CurrentStage == null)
			{
				return;
			}

			foreach (ActorEventScriptEvent node in script.CurrentStage.FindNodesOfType<ActorEventScriptEvent>())
			{
				node.Receive(this, eventName, argument);
			}
		}
	}
}
