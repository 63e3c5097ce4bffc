/*
 * Turns raw touches and the left mouse button into one swipe offset, exposed as SwipeX and SwipeY
 * in screen fractions times a per-axis scale. Each frame it refreshes one TouchState slot per
 * finger id, plus a last slot for the mouse, and queues a slot in fingerIdOrder the first time it
 * moves. In single mode the oldest queued slot is followed until its touch lifts. In multiple mode
 * the offsets of all held slots are summed. When a swipe ends, every slot's reference moves to its
 * current position, so the next swipe starts from zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ApplicationUI
{
	public class SwipeInput : MonoBehaviour
	{
		public SwipeInput()
		{
		}

		public bool IsSwiping
		{
			get
			{
				return this.isTrackingSwipe;
			}
		}

		public float SwipeX
		{
			get
			{
				return this.swipeMoveX;
			}
		}

		public float SwipeY
		{
			get
			{
				return this.swipeMoveY;
			}
		}

		public float SwipeScaleX
		{
			get
			{
				return this.swipeScaleX;
			}
			set
			{
				this.swipeScaleX = value;
			}
		}

		public float SwipeScaleY
		{
			get
			{
				return this.swipeScaleY;
			}
			set
			{
				this.swipeScaleY = value;
			}
		}

		private void Update()
		{
			this.ReadInputTouches();
			this.ReadInputMouse();
			if (!this.multipleTouchSwipe)
			{
				this.TrackSwipeMovement();
				return;
			}
			this.TrackMultipleSwipeMovement();
		}

		private void SetTouchReference()
		{
			// Rebases all 33 slots, mouse included, so fingers still held measure from where they
			// are now.
			for (int i = 0; i < 33; i++)
			{
				this.touchState[i].touchReference = this.touchState[i].touchCurrent;
			}
		}

		private void ReadInputMouse()
		{
			if (!Input.mousePresent)
			{
				return;
			}
			// The mouse uses slot 32, one past the last finger-id slot.
			int num = 32;
			SwipeInput.TouchState value = this.touchState[num];
			if (!value.touch)
			{
				value.touch = Input.GetMouseButton(0);
				if (value.touch)
				{
					value.swipe = false;
					value.touchReference = this.NormalizeInput(Input.mousePosition);
					value.touchCurrent = value.touchReference;
				}
			}
			else
			{
				value.touch = Input.GetMouseButton(0);
				if (value.touch)
				{
					Vector2 vector = this.NormalizeInput(Input.mousePosition);
					Vector2 vector2 = vector - value.touchCurrent;
					// Any non-zero movement between frames marks the press as a swipe, and the
					// slot is queued only on this first move.
					if (!value.swipe && vector2.magnitude > float.Epsilon)
					{
						this.fingerIdOrder.Add(num);
						value.swipe = true;
					}
					value.touchCurrent = vector;
				}
				else
				{
					// Releasing drops the slot from the queue, and its swipe flag stays set until
					// the next press clears it.
					value.touch = false;
					this.fingerIdOrder.Remove(num);
				}
			}
			this.touchState[num] = value;
		}

		private void ReadInputTouches()
		{
			int touchCount = Input.touchCount;
			for (int i = 0; i < touchCount; i++)
			{
				Touch touch = Input.touches[i];
				// Finger ids of 32 and up have no slot and are only logged, since slot 32 belongs
				// to the mouse.
				if (touch.fingerId < 32)
				{
					SwipeInput.TouchState state = this.touchState[touch.fingerId];
					this.UpdateTouchState(Input.touches[i], ref state);
					this.touchState[touch.fingerId] = state;
				}
				else
				{
					Debug.LogWarningFormat("Touch with fingerId {0} can't be tracked. Not enough slots ({1}) for state.", new object[]
					{
						touch.fingerId,
						32
					});
				}
			}
		}

		private void UpdateTouchState(Touch touch, ref SwipeInput.TouchState state)
		{
			// A Began phase is ignored when the slot already holds a touch, so the reference point
			// is not reset in the middle of a touch.
			if (touch.phase == TouchPhase.Began && !state.touch)
			{
				state.touch = true;
				state.swipe = false;
				state.touchReference = this.NormalizeInput(touch.position);
				state.touchCurrent = state.touchReference;
				return;
			}
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				state.touch = false;
				// On release the reference is set to the release point, so this slot reports a
				// zero offset afterwards.
				state.touchCurrent = this.NormalizeInput(touch.position);
				state.touchReference = state.touchCurrent;
				this.fingerIdOrder.Remove(touch.fingerId);
				return;
			}
			if (touch.phase == TouchPhase.Moved)
			{
				if (!state.swipe)
				{
					this.fingerIdOrder.Add(touch.fingerId);
				}
				state.touchCurrent = this.NormalizeInput(touch.position);
				state.swipe = true;
			}
		}

		private void TrackSwipeMovement()
		{
			// The queue works as first-moved, first-served: only the earliest moving slot drives
			// the swipe, and it leaves the queue once picked.
			if (!this.isTrackingSwipe && this.fingerIdOrder.Count > 0)
			{
				int swipeFingerId = this.fingerIdOrder[0];
				this.fingerIdOrder.RemoveAt(0);
				this.swipeFingerId = swipeFingerId;
				this.isTrackingSwipe = true;
			}
			if (this.isTrackingSwipe)
			{
				SwipeInput.TouchState state = this.touchState[this.swipeFingerId];
				if (state.touch)
				{
					this.UpdateSwipeMovement(state);
					return;
				}
				// SwipeX and SwipeY keep their last values after tracking stops, and only the
				// references are reset.
				this.SetTouchReference();
				this.isTrackingSwipe = false;
				this.swipeFingerId = 0;
			}
		}

		private void TrackMultipleSwipeMovement()
		{
			bool flag = false;
			// Totals are rebuilt from zero each frame, so two fingers each dragged 0.1 to the
			// right with scale 1 give SwipeX 0.2.
			this.swipeMoveX = 0f;
			this.swipeMoveY = 0f;
			for (int i = 0; i < 33; i++)
			{
				SwipeInput.TouchState state = this.touchState[i];
				if (state.touch)
				{
					flag = true;
					this.isTrackingSwipe = true;
					Vector2 vector = state.touchCurrent - state.touchReference;
					if (!this.inverseMoveX)
					{
						this.swipeMoveX += vector.x * this.swipeScaleX;
					}
					else
					{
						this.swipeMoveX -= vector.x * this.swipeScaleX;
					}
					if (!this.inverseMoveY)
					{
						this.swipeMoveY += vector.y * this.swipeScaleY;
					}
					else
					{
						this.swipeMoveY -= vector.y * this.swipeScaleY;
					}
				}
			}
			if (!flag && this.isTrackingSwipe)
			{
				this.SetTouchReference();
				this.isTrackingSwipe = false;
			}
		}

		private Vector2 NormalizeInput(Vector2 input)
		{
			// Pixels become fractions of the camera's pixel size, or of the screen when no camera
			// is set: x 540 on a 1080-wide screen gives 0.5.
			int num = 1;
			int num2 = 1;
			if (this.worldCamera != null)
			{
				num = this.worldCamera.pixelWidth;
				num2 = this.worldCamera.pixelHeight;
			}
			else
			{
				num = Screen.width;
				num2 = Screen.height;
			}
			input.x /= (float)num;
			input.y /= (float)num2;
			return input;
		}

		private void UpdateSwipeMovement(SwipeInput.TouchState state)
		{
			Vector2 vector = state.touchCurrent - state.touchReference;
			this.swipeMoveX = vector.x * this.swipeScaleX;
			if (this.inverseMoveX)
			{
				this.swipeMoveX = -this.swipeMoveX;
			}
			this.swipeMoveY = vector.y * this.swipeScaleY;
			if (this.inverseMoveY)
			{
				this.swipeMoveY = -this.swipeMoveY;
			}
		}

		private const int MaxTouches = 32;

		private const int MaxTouchesWithMouse = 33;

		[Tooltip("Track swipe for multiple touches.")]
		[SerializeField]
		private bool multipleTouchSwipe;

		[Tooltip("Inversed movement in X axis.")]
		[SerializeField]
		private bool inverseMoveX;

		[Tooltip("Inversed movement in Y axis.")]
		[SerializeField]
		private bool inverseMoveY;

		[SerializeField]
		private Camera worldCamera;

		private bool isTrackingSwipe;

		private int swipeFingerId;

		private float swipeMoveX;

		private float swipeMoveY;

		[Tooltip("Scale of swipe for X axis.")]
		[SerializeField]
		private float swipeScaleX = 1f;

		[Tooltip("Scale of swipe for Y axis.")]
		[SerializeField]
		private float swipeScaleY = 1f;

		private List<int> fingerIdOrder = new List<int>();

		private SwipeInput.TouchState[] touchState = new SwipeInput.TouchState[33];

		private struct TouchState
		{
			public bool touch;

			public bool swipe;

			public Vector2 touchReference;

			public Vector2 touchCurrent;
		}

		public delegate void MovementCallback(float swipeLocationX, float swipeLocationY);
	}
}
