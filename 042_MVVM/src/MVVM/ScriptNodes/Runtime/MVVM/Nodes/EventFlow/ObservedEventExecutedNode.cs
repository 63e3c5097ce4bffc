/*
 * Each update, this script event takes at most one queued invocation for its linked script, copies
 * it onto output ports, and then fires. OnInit fills the port array and fetches the event queue
 * from the global scene view's game object, so it must run before Update. While the node is busy,
 * Update skips the queue, and events wait there rather than overwriting ports mid-run.
 */
using UnityEngine;
using MVVM.Data;
using MVVM.ScriptNodes;
using MVVM.View;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Events/MVVM/Events/Observed Event Executed", "Event used for invoking Calm Script behaviour when any bound Unity event in this script is executed.")]
	internal sealed class ObservedEventExecutedNode : ScriptEvent
	{
		[ScriptPort("eventName", "Name of the executed event.")]
		private OutputPort<string> eventNamePort = new OutputPort<string>();

		[ScriptPort("argumentCountPort", "The number of arguments.")]
		private OutputPort<int> argumentCountPort = new OutputPort<int>();

		[ScriptPort("argumentOnePort", "First argument value.")]
		private OutputPort<object> argumentOnePort = new OutputPort<object>();

		[ScriptPort("argumentTwoPort", "Second argument value.")]
		private OutputPort<object> argumentTwoPort = new OutputPort<object>();

		[ScriptPort("argumentThreePort", "Third argument value.")]
		private OutputPort<object> argumentThreePort = new OutputPort<object>();

		[ScriptPort("argumentFourPort", "Fourth argument value.")]
		private OutputPort<object> argumentFourPort = new OutputPort<object>();

		/// <summary>
		/// Holds the four argument ports by position so arguments can be copied in a loop; it is
		/// filled in OnInit.
		/// </summary>
		private OutputPort<object>[] argumentPorts = new OutputPort<object>[4];

		private ObservedEventQueue observedEventQueue = null;

		protected override void OnInit(bool stage)
		{
			argumentPorts[0] = argumentOnePort;
			argumentPorts[1] = argumentTwoPort;
			argumentPorts[2] = argumentThreePort;
			argumentPorts[3] = argumentFourPort;

			var sceneView = GlobalSceneView.GetOrCreateGlobalSceneView();

			// GetEventQueue finds or adds the component on that object, so nodes reaching the same
			// scene view object share one queue.
			observedEventQueue = ObservedEventQueue.GetEventQueue(sceneView.gameObject);

			base.OnInit(stage);
		}

		public override void Update(float dt)
		{
			if (IsBusy)
				return;

			var script = LinkedScript;

			if (observedEventQueue.HasEventForScript(script))
			{
				var eventInvokation = observedEventQueue.GetEventForScript(script);

				eventNamePort.Value = eventInvokation.EventName;

				object[] arguments = eventInvokation.Arguments;

				// A null argument array counts as zero, and anything beyond four is cut off. For
				// example, six arguments give a count of 4, and arguments five and six are
				// dropped.
				int argumentsCount = arguments == null ? 0 : arguments.Length;
				argumentsCount = Mathf.Min(argumentsCount, argumentPorts.Length);

				argumentCountPort.Value = argumentsCount;

				int i = 0;

				for (; i < argumentsCount; i++)
				{
					argumentPorts[i].Value = arguments[i];
				}

				// Resets the ports past the count so values from an earlier, longer event do not
				// remain; with two arguments, ports three and four are reset.
				for (; i < 4; i++)
				{
					argumentPorts[i].ResetValue();
				}

				// Fires only after every port has been written, so linked nodes read this
				// invocation's values.
				OnEventOccured();
			}

			base.Update(dt);
		}
	}
}
