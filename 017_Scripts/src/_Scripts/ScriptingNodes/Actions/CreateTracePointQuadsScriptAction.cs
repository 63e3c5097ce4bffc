using UnityEngine;

using CalmScript;

using Exercise.Dot;

namespace Exercise.ScriptingNodes.Actions
{
	/// <summary>
	/// Makes the given object's all found trace points into quads with the given material.
	/// </summary>
    [ScriptNode("Actions/Exercise/Create Trace Point Quads", "Makes the given object's all found trace points into quads with the given material.")]
    internal sealed class CreateTracePointQuadsScriptAction : ScriptAction
    {
		[ScriptPort("traceable", "The traceable game object to alter the trace points for.")]
		private InputPort<GameObject> traceable = new InputPort<GameObject>();
		[ScriptPort("material", "The material to set on the trace points.")]
		private InputPort<Material> material   = new InputPort<Material>();

		protected override void OnExecuted()
		{
			// Get the stored game object
			GameObject go = traceable.GetValue();

			// Check if valid
			if(go != null)
			{
				// Check for the Traceable component
				InputModule.Traceable t = go.GetComponent<InputModule.Traceable>();
				if(t != null)
				{
					// Create the quads
					DotHelpers.CreateTracePointQuads(t, material);
				}
				else
				{
					LogError("No Traceable component found on the given game object.");
				}
			}
			else
			{
		        LogError("No input game object provided!");
			}

			SetAsDone();
        }
    }
}
