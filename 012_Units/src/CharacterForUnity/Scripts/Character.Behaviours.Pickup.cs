/*
 * Makes an object follow a carrying character's movement and turning once PickUp links it, until
 * Drop clears the link. Each frame, Update adds the parent's position change and rotates the
 * object about the parent by the parent's signed yaw change.
 */
using UnityEngine;

namespace Character
{
	public class Pickup : MonoBehaviour
	{
		[SerializeField, Tooltip("Roughly the distance from spine to shoulder. Tomo's Default: 0.3f, 0, 0.")]
		Vector3 offset = new(0.3f, 0.0f, 0.0f);

		public Vector3 Offset { get => offset; set => offset = value; }

		Transform parent;

		Vector3 oldPosition;
		Vector3 newPosition;
		Vector3 oldForward;
		Vector3 newForward;
		float rotation;

		void Update()
		{
			if (parent != null)
			{
				newPosition = parent.position;
				newForward = parent.forward;
				// A positive cross product y means a turn to the right: forward turning from +z to
				// +x gives y = +1, and the 90° angle stays positive.
				rotation = Vector3.Angle(newForward, oldForward);
				if (Vector3.Cross(oldForward, newForward).y < 0.0f)
				{
					rotation = -rotation;
				}
				transform.position += newPosition - oldPosition;
				transform.RotateAround(parent.position, transform.up, rotation);
				oldPosition = newPosition;
				oldForward = newForward;
			}
		}

		public void PickUp(Carry owner)
		{
			// Seeding old and new values from the parent keeps the first Update from making a
			// jump.
			parent = owner.transform;
			oldPosition = parent.position;
			newPosition = parent.position;
			oldForward = parent.forward;
			newForward = parent.forward;
		}

		public void Drop()
		{
			parent = null;
		}

		public bool IsParentedTo(Transform parent)
		{
			return ReferenceEquals(this.parent, parent);
		}

		public bool Owned => parent != null;

		void OnDrawGizmos()
		{
			if (Owned)
			{
				var prevColor = Gizmos.color;
				Gizmos.color = Color.green;
				Gizmos.DrawLine(transform.position, parent.transform.position);
				Gizmos.color = prevColor;
			}
			var pickupCross = Vector3.Cross(transform.up, transform.forward);

			pickupCross *= Offset.x;

			var pickupRCross = -pickupCross;

			Gizmos.DrawWireSphere(
			  transform.position +
			  pickupCross +
			  transform.up * Offset.y +
			  (pickupCross * Offset.z),
			  0.1f);

			Gizmos.DrawWireSphere(
			  transform.position +
			  pickupRCross +
			  transform.up * Offset.y +
			  (pickupRCross * Offset.z),
			  0.1f);
		}
	}
}
