using System.Collections.Generic;
using UnityEngine;

namespace CalmScript
{
	/// <summary>
	/// Links a scene object to the actors that scripts have of it, so that the object's components can send events to
	/// every script acting on it. Added to the object when a script first takes it as an actor.
	/// </summary>
	[DisallowMultipleComponent]
	public sealed class ScriptActorLink : MonoBehaviour
	{
		private readonly List<ScriptActor> actors = new List<ScriptActor>();

		public ScriptActor[] RegisteredActors
		{
			get
			{
				return actors.ToArray();
			}
		}

		/// <summary>
		/// The actor that the script has of the object.
		/// </summary>
		internal static ScriptActor GetActor(GameObject gameObject, Script script)
		{
			ScriptActorLink link = gameObject.GetComponent<ScriptActorLink>();
			if (link == null)
			{
				link = gameObject.AddComponent<ScriptActorLink>();
			}

			ScriptActor actor = link.actors.Find(a => a.Script == script);
			if (actor == null)
			{
				actor = new ScriptActor(script, gameObject);
				link.actors.Add(actor);
			}

			return actor;
		}
	}
}
