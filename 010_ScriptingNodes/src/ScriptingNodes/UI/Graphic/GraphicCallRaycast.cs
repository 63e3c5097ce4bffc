/*
 * Script action that calls Raycast on a Graphic with the Vector2 from the sp port and a Camera
 * from the eventCamera port, outputs the bool it returns and then completes.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;
namespace CalmScript
{
	/// <summary>
	/// Represents the "GraphicRaycast" script node.
	/// </summary>
	[ScriptNodeAttribute("Actions/UI/Graphic/Graphic Raycast", "When a GraphicRaycaster is raycasting into the scene it will first filter the elments using their RectTransform rect and then it will use this function to determine the elements hit by the raycast.")]
	internal sealed class GraphicCallRaycast : ScriptAction
	{
		[ScriptPortAttribute("graphic", "The Graphic.")]
		private InputPort<Graphic> graphic = new InputPort<Graphic>();
		[ScriptPortAttribute("sp", "The sp parameter.")]
		private InputPort<Vector2> sp = new InputPort<Vector2>();
		[ScriptPortAttribute("eventCamera", "The event camera parameter.")]
		private InputPort<Camera> eventCamera = new InputPort<Camera>();
		[ScriptPortAttribute("result", "The return value.")]
		private OutputPort<bool> result = new OutputPort<bool>();

		/// <summary>
		/// Performs the script action.
		/// </summary>
		protected override void OnExecuted()
		{
			Graphic _graphic = this.graphic.GetValue();
			Vector2 _sp = this.sp.GetValue();
			// The camera is passed straight through, null included; only the Graphic itself is
			// null-checked.
			Camera _eventCamera = this.eventCamera.GetValue();
			if (_graphic != null)
			{
				var _result = _graphic.Raycast(_sp, _eventCamera);
				this.result.Value = _result;
			}
			else
			{
				// A missing Graphic reports false, the same value as a Raycast call that returns
				// false, so downstream logic cannot tell the two apart.
				this.result.Value = false;
			}
			base.SetAsDone();
		}
	}
}
