/*
 * Slides this object horizontally between fixed page x positions. While SwipeInput reports a
 * swipe, the object follows SwipeX from where the swipe began, with elastic resistance past the
 * outer pages. When the swipe ends it snaps to the nearest page and eases there. SetPage jumps to
 * a page directly.
 */
using UnityEngine;

namespace ApplicationUI
{
	public class SwipeMove : MonoBehaviour
	{
		public SwipeMove()
		{
		}

		public int PageIndex
		{
			get
			{
				return this.pageIndex;
			}
		}

		public void SetPage(int pageIndex)
		{
			int num = (this.pageLocations != null) ? this.pageLocations.Length : 0;
			float x = 0f;
			if (num > 0)
			{
				// The index is clamped to the page list. With no pages the target x becomes 0 and
				// the index is stored unclamped.
				pageIndex = Mathf.Clamp(pageIndex, 0, num - 1);
				x = this.pageLocations[pageIndex];
			}
			Vector3 localPosition = base.transform.localPosition;
			localPosition.x = x;
			this.targetLocation = localPosition;
			this.pageIndex = pageIndex;
			// For half a second the end of a swipe does not snap to the nearest page, so this
			// target is kept.
			this.ignoreSwipeCancelUntilTime = Time.unscaledTime + 0.5f;
		}

		private float FindPageLocation(float position, out int index)
		{
			int num = 0;
			float num2 = 3.4028235E+38f;
			float result = 0f;
			int num3 = (this.pageLocations != null) ? this.pageLocations.Length : 0;
			// Strict less-than keeps the lower index on ties, and with no pages the result is 0
			// with index 0.
			for (int i = 0; i < num3; i++)
			{
				float num4 = Mathf.Abs(position - this.pageLocations[i]);
				if (num4 < num2)
				{
					num = i;
					num2 = num4;
					result = this.pageLocations[i];
				}
			}
			index = num;
			return result;
		}

		private void OnEnable()
		{
			this.defaultLocation = base.transform.localPosition;
			this.targetLocation = this.defaultLocation;
			// Snapping from the enabled position makes the nearest page the first target.
			this.MoveToPage();
		}

		private void Update()
		{
			if (this.swipeInput.IsSwiping)
			{
				if (!this.isSwiping)
				{
					this.initialSwipeLocation = base.transform.localPosition;
					this.isSwiping = true;
				}
				float num = float.MaxValue;
				float num2 = float.MinValue;
				for (int i = 0; i < this.pageLocations.Length; i++)
				{
					if (this.pageLocations[i] < num)
					{
						num = this.pageLocations[i];
					}
					if (this.pageLocations[i] > num2)
					{
						num2 = this.pageLocations[i];
					}
				}
				// A finger moving right (positive SwipeX, unless inverted) moves the object toward
				// smaller x.
				Vector3 b = Vector3.left * this.swipeInput.SwipeX;
				base.transform.localPosition = this.initialSwipeLocation + b;
				float num3 = 0f;
				if (base.transform.localPosition.x < num)
				{
					num3 = num - base.transform.localPosition.x;
				}
				else if (base.transform.localPosition.x > num2)
				{
					num3 = num2 - base.transform.localPosition.x;
				}
				// Past an edge the overshoot is pulled back in proportion to its size: with
				// elasticEdgeSize 2, an overshoot of 1 is halved to 0.5, and an overshoot of 2 or
				// more is cancelled, pinning the object at the edge.
				float num4 = Mathf.Abs(num3);
				if (num4 > float.Epsilon)
				{
					float num5 = Mathf.Clamp01(num4 / this.elasticEdgeSize);
					Vector3 localPosition = base.transform.localPosition;
					localPosition.x += num3 * num5;
					base.transform.localPosition = localPosition;
					return;
				}
			}
			else
			{
				if (this.isSwiping && Time.unscaledTime >= this.ignoreSwipeCancelUntilTime)
				{
					this.isSwiping = false;
					this.MoveToPage();
				}
				float num6 = Mathf.Abs(base.transform.localPosition.x - this.targetLocation.x);
				// Speed grows with distance beyond normalSpeedDistance: 20 units away with the
				// defaults 5 and 180 gives 4 × 180 = 720 units per second.
				float num7 = Mathf.Clamp(num6 / this.normalSpeedDistance, 1f, float.MaxValue);
				base.transform.localPosition = Vector3.MoveTowards(base.transform.localPosition, this.targetLocation, num7 * this.moveSpeed * Time.deltaTime);
			}
		}

		private void MoveToPage()
		{
			int num = 0;
			float x = this.FindPageLocation(base.transform.localPosition.x, out num);
			this.pageIndex = num;
			Vector3 localPosition = base.transform.localPosition;
			localPosition.x = x;
			this.targetLocation = localPosition;
		}

		[Tooltip("Swipe input behaviour.")]
		[SerializeField]
		private SwipeInput swipeInput;

		[Tooltip("Speed (units per second) moving to new location.")]
		[SerializeField]
		private float moveSpeed = 180f;

		[Tooltip("Normal speed distance. If distance is higher than this the speed will linearly scale up.")]
		[SerializeField]
		private float normalSpeedDistance = 5f;

		[Tooltip("Elastic edge if user try to move outside pages.")]
		[SerializeField]
		private float elasticEdgeSize = 2f;

		[Tooltip("Page locations.")]
		[SerializeField]
		private float[] pageLocations = new float[0];

		private bool isSwiping;

		private int pageIndex;

		private float ignoreSwipeCancelUntilTime;

		private Vector3 defaultLocation = Vector3.zero;

		private Vector3 targetLocation = Vector3.zero;

		private Vector3 initialSwipeLocation = Vector3.zero;
	}
}
