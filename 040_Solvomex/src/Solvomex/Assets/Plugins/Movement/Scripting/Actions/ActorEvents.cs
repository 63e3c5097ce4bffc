using Movement.Components;
using CalmScript;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	[InitializeWithScript]
	internal static class ActorEvents
	{
		/// <summary> The name of the script event which is sent to an actor when the follower reaches its destination. </summary>
		private const string FollowerReachEventName = "OnFollowerReach";

		/// <summary> The Id of the follower reach event. </summary>
		private static int FollowerReachEvent = -1;

		//////////////////////////////////////////////////////////////////////////

		static ActorEvents()
		{
			FollowerReachEvent = ScriptActorEvents.AddExtraEvent(FollowerReachEventName);

			SplineFollower.FollowerReachedDestination += SplineFollower_FollowerReachedDestination;
		}

		//////////////////////////////////////////////////////////////////////////

		private static void SplineFollower_FollowerReachedDestination(SplineFollower follower)
		{
			ScriptActorLink actorLink = follower.GetComponent<ScriptActorLink>();
			if (actorLink != null)
			{
				SplineBehaviour splineThatReached = follower.Spline;
				var actors = actorLink.RegisteredActors;
				if (actors != null)
				{
					foreach (var actor in actors)
					{
						SendFollowerReachEvent(actor, splineThatReached);
					}
				}
			}
		}

		internal static void SendFollowerReachEvent(ScriptActor actor, SplineBehaviour spline)
		{
			if (FollowerReachEvent != -1)
			{
				actor.SendEvent(FollowerReachEvent, spline);
			}
			else
			{
				actor.SendEvent(FollowerReachEventName, spline);
			}
		}
	}
}
