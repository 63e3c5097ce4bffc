/*
 * Keeps one first-in, first-out queue of event invocations per script. Callers get a script's
 * IActionRouter from GetActionRouterForScript, and each InvokeAction on it records the action name
 * and arguments. The reader polls HasEventForScript and then takes one invocation with
 * GetEventForScript. GetEventQueue finds or adds the component on a game object, so callers
 * passing the same object share one instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CalmScript;
using MVVM.Data;
using MVVM.ViewModel;

namespace MVVM.ScriptNodes
{
	[AddComponentMenu("")]
	internal sealed class ObservedEventQueue : MonoBehaviour
	{
		private Dictionary<Script, ScriptEventQueue> scriptEventQueues = new Dictionary<Script, ScriptEventQueue>();

		public IActionRouter GetActionRouterForScript(Script script)
		{
			ScriptEventQueue actionRouter;

			// The queue is created lazily and stored, so every call for a script returns the same
			// router and its pending events persist.
			if (!scriptEventQueues.TryGetValue(script, out actionRouter))
			{
				actionRouter = new ScriptEventQueue();

				scriptEventQueues[script] = actionRouter;
			}

			return actionRouter;
		}

		public bool HasEventForScript(Script script)
		{
			ScriptEventQueue scriptEventQueue;

			if (scriptEventQueues.TryGetValue(script, out scriptEventQueue))
			{
				return scriptEventQueue.HasEvent();
			}

			// A script that never requested a router has no queue, so it reports no events.
			return false;
		}

		public EventInvokation GetEventForScript(Script script)
		{
			ScriptEventQueue scriptEventQueue;

			if (scriptEventQueues.TryGetValue(script, out scriptEventQueue))
			{
				return scriptEventQueue.PopEvent();
			}

			// Returns null for a script without a queue; an empty queue also yields null, so check
			// HasEventForScript first.
			return null;
		}

		public static ObservedEventQueue GetEventQueue(GameObject gameObject)
		{
			var observedEventQueue = gameObject.GetComponent<ObservedEventQueue>();

			if (observedEventQueue == null)
			{
				observedEventQueue = gameObject.AddComponent<ObservedEventQueue>();
			}

			return observedEventQueue;
		}

		public class EventInvokation
		{
			private string eventName = null;
			private object[] arguments = null;

			public string EventName { get { return eventName; } }
			public object[] Arguments { get { return arguments; } }

			public EventInvokation(string eventName, object[] arguments)
			{
				this.eventName = eventName;
				this.arguments = arguments;
			}
		}

		private class ScriptEventQueue : IActionRouter
		{
			private Queue<EventInvokation> events = new Queue<EventInvokation>();

			public bool HasAction(string action)
			{
				// Accepts every action name, so any invoked action is queued.
				return true;
			}

			public void InvokeAction(string action, params object[] args)
			{
				// The args array is stored as passed, and the reader later sees exactly that
				// array.
				EventInvokation eventInvokation = new EventInvokation(action, args);

				events.Enqueue(eventInvokation);
			}

			public bool HasEvent()
			{
				return events.Count > 0;
			}

			public EventInvokation PopEvent()
			{
				EventInvokation eventInvokation = null;

				if (events.Count > 0)
				{
					eventInvokation = events.Dequeue();
				}

				return eventInvokation;
			}
		}
	}
}
