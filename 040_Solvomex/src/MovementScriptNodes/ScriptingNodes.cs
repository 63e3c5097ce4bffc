using CalmScript;
using Movement.Components;
using UnityEngine;

namespace Movement.ScriptingNodes
{
	#region Transforms

	/// <summary>
	/// Makes a transform jump to a desired position.
	/// </summary>
	[ScriptNode("Actions/Transforms/Transform/Transform Jump",
	"Makes a transform jump to a desired position.")]
	public sealed class TransformJumpScriptAction : ScriptAction
	{
		/// <summary>
		/// The transform.
		/// </summary>
		[ScriptPort("transform", "The transform.")]
		private InputPort<Transform> transform = new InputPort<Transform>();

		/// <summary>
		/// The jump destination.
		/// </summary>
		[ScriptPort("destination", "The jump destination.")]
		private InputPort<Vector3> destination = new InputPort<Vector3>();

		/// <summary>
		/// If rotation is ignored for this jump. If this is enabled, this action will
		/// not take control over the rotation.
		/// </summary>
		[ScriptPort("ignoreRotation", "If rotation is ignored for this jump. If this is enabled, " +
								"this action will not take control over the rotation.")]
		private InputPort<bool> ignoreRotation = new InputPort<bool>(true);

		/// <summary>
		/// The desired rotation.
		/// </summary>
		[ScriptPort("desiredRot", "The desired rotation.")]
		private InputPort<Quaternion> desiredRot = new InputPort<Quaternion>();

		/// <summary>
		/// The jump height.
		/// </summary>
		[ScriptPort("jumpHeight", "The jump height.")]
		private InputPort<float> jumpHeight = new InputPort<float>(2);

		/// <summary>
		/// The jump time (in seconds).
		/// </summary>
		[AllowOnlyPositive]
		[ScriptPort("jumpTime", "The jump time (in seconds).")]
		private InputPort<float> jumpTime = new InputPort<float>(1);

		private TransformJumper transformJumper = null;

        private bool addedComponent = false;

		protected override void OnInit (bool stage)
        {
 			base.OnInit (stage);
			transformJumper = null;
        }

		protected override void OnDeinit (bool stage)
		{
			base.OnDeinit (stage);
			ClearTransformJumper();
		}

		protected override void OnExecuted()
		{
			addedComponent = false;

			Transform trans = transform.GetValue();
			if (trans != null)
			{
				transformJumper = trans.GetComponent<TransformJumper>();
				if (transformJumper == null)
				{
					transformJumper = trans.gameObject.AddComponent<TransformJumper>();
					addedComponent = true;
				}

				if (transformJumper != null)
				{
					transformJumper.OnFinishedJump += OnFinishedJump;
					transformJumper.Jump(destination, ignoreRotation, desiredRot, jumpHeight,
											jumpTime);
				}
				else
				{
					SetAsDone();
				}
			}
			else
			{
				SetAsDone();
			}
		}

		private void OnFinishedJump(Vector3 startPosition, Vector3 endPosition)
		{
			ClearTransformJumper();
			SetAsDone();
		}

		private void ClearTransformJumper()
		{
			if (transformJumper != null)
			{
				transformJumper.OnFinishedJump -= OnFinishedJump;
                if (addedComponent)
                    GameObject.Destroy(transformJumper);
                transformJumper = null;
			}
		}
    }

	/// <summary>
	/// Makes a transform jump to a desired position with a configured speed.
	/// </summary>
	[ScriptNode("Actions/Transforms/Transform/Transform Jump With Speed",
	"Makes a transform jump to a desired position with a configured speed.")]
	public sealed class TransformJumpWithSpeedScriptAction : ScriptAction
	{
		/// <summary>
		/// The transform.
		/// </summary>
		[ScriptPort("transform", "The transform.")]
		private InputPort<Transform> transform = new InputPort<Transform>();

		/// <summary>
		/// The jump destination.
		/// </summary>
		[ScriptPort("destination", "The jump destination.")]
		private InputPort<Vector3> destination = new InputPort<Vector3>();

		/// <summary>
		/// If rotation is ignored for this jump. If this is enabled, this action will
		/// not take control over the rotation.
		/// </summary>
		[ScriptPort("ignoreRotation", "If rotation is ignored for this jump. " +
		"If this is enabled, this action will not take control over the rotation.")]
		private InputPort<bool> ignoreRotation = new InputPort<bool>(true);

		/// <summary>
		/// The desired rotation.
		/// </summary>
		[ScriptPort("desiredRot", "The desired rotation.")]
		private InputPort<Quaternion> desiredRot = new InputPort<Quaternion>();

		/// <summary>
		/// The jump height.
		/// </summary>
		[ScriptPort("jumpHeight", "The jump height.")]
		private InputPort<float> jumpHeight = new InputPort<float>(2);

		/// <summary>
		/// The factor to multiply the speed with. 1 is the default speed, 0.5 twice as
		/// slow, 2 is twice as fast.
		/// </summary>
		[AllowOnlyPositive]
		[ScriptPort("jumpSpeedFactor", "The factor to multiply the speed with. 1 is the" +
										" default speed, 0.5 twice as slow, 2 is twice as fast.")]
		private InputPort<float> jumpSpeedFactor = new InputPort<float>(1);

		private TransformJumper transformJumper = null;

        private bool addedComponent = false;

		protected override void OnInit (bool stage)
        {
 			base.OnInit (stage);
			transformJumper = null;
        }

		protected override void OnDeinit (bool stage)
		{
			base.OnDeinit (stage);
			ClearTransformJumper();
		}

		protected override void OnExecuted()
		{
			addedComponent = false;

			Transform trans = transform.GetValue();
			if (trans != null)
			{
				transformJumper = trans.GetComponent<TransformJumper>();
				if (transformJumper == null)
				{
					transformJumper = trans.gameObject.AddComponent<TransformJumper>();
					addedComponent = true;
				}

				if (transformJumper != null)
				{
					transformJumper.OnFinishedJump += OnFinishedJump;
					transformJumper.JumpWithSpeed(destination, ignoreRotation, desiredRot, jumpHeight,
													jumpSpeedFactor);
				}
				else
				{
					SetAsDone();
				}
			}
			else
			{
				SetAsDone();
			}
		}

		private void OnFinishedJump(Vector3 startPosition, Vector3 endPosition)
		{
			ClearTransformJumper();
			SetAsDone();
		}

		private void ClearTransformJumper()
		{
			if (transformJumper != null)
			{
				transformJumper.OnFinishedJump -= OnFinishedJump;
                if (addedComponent)
				    GameObject.Destroy(transformJumper);
                transformJumper = null;
			}
		}
	}

	#endregion
}
