/*
 * Drives a character's two-handed carrying of a Pickup through animator IK. AssignPickup and
 * ForcePickup move the current pickup into previousPickup before replacing it, dropping the old
 * one if it is still parented here. On each IK pass, OnAnimatorIK places both hand goals on either
 * side of the current pickup, or the previous one while the hands fade off it. The IK weight comes
 * from animator transitions or a timer kept between frames. Gizmos draw the hand midpoint, the
 * hold point and the hand targets.
 */
using UnityEngine;

namespace Character
{
	public sealed class Carry : ResponseBehaviour
	{
		[SerializeField, Tooltip("This is a set of two multipliers applied to the Z and Y position, respectively, of the pickup's idle placement.")]
		Vector2 holdOffset = new(0.25f, 0.4f);
		[SerializeField, Tooltip("Left hand transform in rig hierarchy.")] Transform leftHand;
		[SerializeField, Tooltip("Right hand transform in rig hierarchy.")] Transform rightHand;

		/// <summary>
		/// Hold point is holdOffset.x along the facing plus holdOffset.y straight up, so the
		/// defaults give 0.25 forward and 0.4 up.
		/// </summary>
		public Vector3 CarryPosition => transform.position + transform.forward * holdOffset.x + Vector3.up * holdOffset.y;

		Pickup pickup;
		Pickup previousPickup;
		Animator animator;

		protected override void Awake()
		{
			base.Awake();

			animator = GetComponent<Animator>();
		}

		/// <summary>
		/// Both persist across frames: outside any transition, if the current state does not
		/// qualify, weight keeps its last value.
		/// </summary>
		float time;
		float weight;

		void OnAnimatorIK(int layerIndex)
		{
			// Nothing to do since we don't have a pickup or a last pickup.
			if (this.pickup == null && previousPickup == null)
			{
				return;
			}

			var current = animator.GetCurrentAnimatorStateInfo(layerIndex);
			var next = animator.GetNextAnimatorStateInfo(layerIndex);
			// We decide if we're working with the new pickup, or the old, if
			// we have a pickup at the time this function is invoked.
			var pickup =
				this.pickup != null
					? this.pickup : previousPickup;

			// These two results select which weight rule below applies.
			var nextValidCarryState = ValidStateHash(next.shortNameHash);
			var currValidCarryState = ValidStateHash(current.shortNameHash);

			if (animator.IsInTransition(layerIndex))
			{
				var next_c = animator.GetAnimatorTransitionInfo(layerIndex);

				// One came from the other.
				if (!currValidCarryState && nextValidCarryState)
				{
					// Entering a carry state, weight follows transition progress: normalizedTime
					// 0.3 gives 0.3. Leaving one gives 0.7 instead.
					weight = next_c.normalizedTime;
				}
				if (currValidCarryState && !nextValidCarryState)
				{
					weight = 1.0f - next_c.normalizedTime;
				}
				if (currValidCarryState && nextValidCarryState)
				{
					weight = 1.0f;
				}
			}
			else if (currValidCarryState)
			{
				// This is very trashy math, but it works.
				time =
					this.pickup != null
						? Mathf.Clamp01(time + Time.deltaTime) : Mathf.Clamp01(time - Time.deltaTime);
				// time rises by deltaTime while a pickup is held and falls otherwise, so weight
				// equals time (0.5 gives 0.5) until time reaches 1.
				weight = 1.0f;
				if (time < 1.0f)
				{
					weight *= time;
				}
			}

			weight = Mathf.Clamp01(weight);

			var pickupDirection =
				(pickup.transform.position - transform.position).normalized;

			// Replacing y with the facing's y keeps the IK scaling from depending on the pickup's
			// height difference.
			pickupDirection.y = transform.forward.y;

			// Pickup straight ahead gives 1, directly beside gives 0 and behind gives a negative
			// value, scaling both hand weights.
			float ikFactorBasedOnRotation = Vector3.Dot(transform.forward, pickupDirection.normalized);

			// Sideways axis across the pickup scaled by Offset.x: the right hand uses it and the
			// left its negation, so the hands sit symmetrically.
			var pickupCross =
				Vector3.Cross(
					pickup.transform.up, pickupDirection.normalized);

			pickupCross *= pickup.Offset.x;

			var pickupRCross = -pickupCross;

			// Right
			{
				// Target is the pickup centre plus the side offset, plus Offset.y along the
				// pickup's up, plus Offset.z along the direction from the character.
				var position =
					pickup.transform.position +
					pickupCross +
					pickup.transform.up * pickup.Offset.y +
					(pickupDirection * pickup.Offset.z);

				animator.SetIKPosition(
					AvatarIKGoal.RightHand,
					position);

				animator.SetIKPositionWeight(
					AvatarIKGoal.RightHand,
					weight * ikFactorBasedOnRotation);
			}

			// Left
			{
				var position =
					pickup.transform.position +
					pickupRCross +
					pickup.transform.up * pickup.Offset.y +
					(pickupDirection * pickup.Offset.z);

				animator.SetIKPosition(
					AvatarIKGoal.LeftHand,
					position);

				animator.SetIKPositionWeight(
					AvatarIKGoal.LeftHand,
					weight * ikFactorBasedOnRotation);
			}

			// Pulling the Pickup with the hands.
			if (pickup.IsParentedTo(transform))
			{
				// While parented, the pickup also follows this frame's root-motion delta.
				pickup.transform.position += animator.deltaPosition;
				pickup.transform.rotation *= animator.deltaRotation;
			}
		}

		public void AssignPickup(Pickup pickupUpdate)
		{
			// Recording the old pickup lets OnAnimatorIK keep fading the hands onto it after
			// pickup becomes null; a null argument drops nothing.
			previousPickup = pickup;
			pickup = pickupUpdate;

			// If this is nuthin, we're done.
			if (pickup == null)
			{
				return;
			}

			// Drop the previous pickup if we still hold it.
			if (previousPickup != null && previousPickup.IsParentedTo(transform))
			{
				previousPickup.Drop();
			}
		}

		public void ForcePickup(Pickup newPickup = null)
		{
			// Do nothing.
			if (pickup == null && newPickup == null)
			{
				return;
			}

			// If a new pickup is given, we set our pickup to the new one.
			previousPickup = pickup;

			if (newPickup != null)
			{
				// Drop the held pickup if another one is forced.
				if (pickup != null && pickup.IsParentedTo(transform))
				{
					pickup.Drop();
				}

				pickup = newPickup;
			}

			// With no argument the current pickup is re-snapped and picked up again, leaving
			// previousPickup equal to it.
			pickup.transform.position =
				transform.position +
				transform.forward * holdOffset.x +
				Vector3.up * holdOffset.y;

			pickup.PickUp(this);
		}

		/// <summary>
		/// Compares the hand midpoint with the midpoint of the two grips at Offset and its x-mirror
		/// in the pickup's local space; needs a non-null pickup.
		/// </summary>
		float AverageHandPickupDistance()
		{
			Vector3 handPt = HandAverage;
			var modifiedPickupOffset = pickup.Offset;

			modifiedPickupOffset.x = -modifiedPickupOffset.x;

			var pickupPt =
				(pickup.transform.TransformPoint(pickup.Offset) +
				pickup.transform.TransformPoint(modifiedPickupOffset))
				/ 2.0f;

			return Vector3.Distance(handPt, pickupPt);
		}

		public Vector3 HandAverage => (leftHand.position + rightHand.position) / 2.0f;
		public Transform RightHand => rightHand;
		public Transform LeftHand => leftHand;
		public Pickup CurrentPickup => pickup;

		void OnDrawGizmos()
		{
			var prevColor = Gizmos.color;
			Gizmos.DrawWireSphere(HandAverage, 0.1f);

			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(transform.position + transform.forward * holdOffset.x + Vector3.up * holdOffset.y, 0.1f);

			if (CurrentPickup != null)
			{
				// Gizmo targets use the direction to the hand midpoint, turned into the pickup's
				// local frame, rather than the IK direction.
				var localPt = HandAverage - CurrentPickup.transform.position;
				localPt = CurrentPickup.transform.InverseTransformDirection(localPt).normalized;

				var pickupCross =
					Vector3.Cross(
						CurrentPickup.transform.up, localPt);

				pickupCross *= CurrentPickup.Offset.x;

				var pickupRCross = -pickupCross;

				Gizmos.color = Color.blue;
				Gizmos.DrawRay(CurrentPickup.transform.position, localPt);
				Gizmos.color = Color.red;
				Gizmos.DrawRay(CurrentPickup.transform.position, pickupCross);
				Gizmos.color = prevColor;

				Gizmos.DrawWireSphere(
				  CurrentPickup.transform.position +
				  pickupCross +
				  CurrentPickup.transform.up * CurrentPickup.Offset.y +
				  (localPt * CurrentPickup.Offset.z),
				  0.1f);

				Gizmos.DrawWireSphere(
				  CurrentPickup.transform.position +
				  pickupRCross +
				  CurrentPickup.transform.up * CurrentPickup.Offset.y +
				  (localPt * CurrentPickup.Offset.z),
				  0.1f);

				Gizmos.DrawLine(CurrentPickup.transform.position, transform.position);
			}
		}
	}
}
