using UnityEngine;

namespace WelveTro.Books
{
	/// <summary>
	/// Region on the screen to allow for detecting input to turn pages in a <see cref="Book"/>.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	[AddComponentMenu("Stillwater Games/WelveTro/BookPage Turn Region")]
	public sealed class BookPageTurnRegion : MonoBehaviour
	{
		/// <summary>
		/// Indicates which page side the region will use.
		/// </summary>
		public enum PageSide
		{
			Left = 0,
			Right = 1
		}

		/// <summary>
		/// The threshold before a drag is used.
		/// </summary>
		[Tooltip("The threshold before a drag is used.")]
		[SerializeField]
		private float dragThreshold = 1f;

		/// <summary>
		/// Which page to allow for dragging within this region.
		/// </summary>
		[Tooltip("Which page to allow for dragging within this region.")]
		[SerializeField]
		private PageSide page;

		/// <summary>
		/// The camera that this region is rendered inside.
		/// </summary>
		[Tooltip("The camera that this region is rendered inside.")]
		[SerializeField]
		private Camera regionCamera;

		/// <summary>
		/// The game object to activate when input blocking is desired.
		/// </summary>
		[Tooltip("The game object to activate when input blocking is desired.")]
		[SerializeField]
		private GameObject inputBlocker;

		/// <summary>
		/// The threshold to check if a drag is going left or right.
		/// </summary>
		private const float DragPageDirectionThreshold = 0.65f;

		/// <summary>
		/// The rect transform component.
		/// </summary>
		private RectTransform rectTransform;

		/// <summary>
		/// The parent book.
		/// </summary>
		private Book book;

		/// <summary>
		/// The screen dpi.
		/// </summary>
		private float screenDpi;

		/// <summary>
		/// If the current press started within this region.
		/// </summary>
		private bool pressedInRegion;

		/// <summary>
		/// If currently dragging.
		/// </summary>
		private bool isDragging;

		/// <summary>
		/// The current drag direction.
		/// </summary>
		private Vector2 DragDirection
		{
			get
			{
				// Each page is dragged toward the other side of the book.
				return (page == PageSide.Left)
					? Vector2.right // Left page will need to be dragged rightwards
					: Vector2.left; // Right page will need to be dragged leftwards
			}
		}

		/// <summary>
		/// Returns the page that the region is allowing dragging for.
		/// </summary>
		public PageSide Page
		{
			get
			{
				return page;
			}
		}


		private void Awake()
		{
			rectTransform = transform as RectTransform;
			book = GetComponentInParent<Book>();
			screenDpi = Screen.dpi;
			// Screen.dpi is 0 when the platform cannot report it. 96 keeps the speed division
			// finite.
			if (screenDpi == 0f)
			{
				screenDpi = 96f;
			}
		}

		private void Update()
		{
			// Touch input takes priority
			if (!ProcessTouch())
			{
				// If there are no touches, use the mouse
				if (Input.mousePresent)
				{
					ProcessMouse();
				}
			}
		}

		/// <summary>
		/// Processes multitouch input.
		/// </summary>
		/// <returns>True if a touch was detected, false otherwise.</returns>
		private bool ProcessTouch()
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				var touch = Input.GetTouch(i);

				// Ignore indirect touches
				if (touch.type == TouchType.Indirect)
				{
					// Only direct and stylus touches can start or continue a drag.
					continue;
				}

				if (!isDragging)
				{
					if (touch.phase == TouchPhase.Began)
					{
						// Reset on every new press so an earlier press inside the region does not
						// carry over.
						pressedInRegion = false;

						var rectCheck = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, touch.position, regionCamera);
						if (rectCheck == true)
						{
							pressedInRegion = true;
						}
					}

					// Touch moving and within bounds
					if (pressedInRegion)
					{
						// Get x/y dot product between drag direction and allowed directions
						var dragDirection = touch.deltaPosition / touch.deltaTime / screenDpi;
						// The dot product of two unit vectors is the cosine of the angle between
						// them. The 0.65 threshold therefore accepts drags within about 49 degrees
						// of the page's drag direction.
						var direction = Vector2.Dot(dragDirection.normalized, DragDirection);

						// If dragging in a valid direction
						if (dragDirection.sqrMagnitude > dragThreshold * dragThreshold && direction >= DragPageDirectionThreshold)
						{
							isDragging = true;
							draggingFingerID = touch.fingerId;
							OnBeginDrag(touch.position);

							lastDragPoint = touch.position;
							// Once a drag begins, the remaining touches are not examined this
							// frame.
							return true;
						}
					}
				}
				else if (touch.fingerId == draggingFingerID)
				{
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						isDragging = false;
						draggingFingerID = -1;
						OnEndDrag(touch.position);

						lastDragPoint = Vector2.zero;
					}
					else if (touch.deltaPosition.sqrMagnitude > 0)
					{
						OnDrag(touch.position);

						lastDragPoint = touch.position;
					}
					// The tracked finger consumes the frame even when it has not moved.
					return true;
				}
			}

			// Release finger if set
			if (draggingFingerID != -1)
			{
				// Reached only when no touch matched the tracked finger this frame, so the drag is
				// ended at its last known point. Mouse drags keep the ID at -1 and are not ended
				// here.
				isDragging = false;
				draggingFingerID = -1;
				OnEndDrag(lastDragPoint);

				lastDragPoint = Vector2.zero;
			}

			// Any touch at all counts as handled, which stops mouse processing for that frame.
			return (Input.touchCount > 0);
		}

		/// <summary>
		/// The last drag point for touch input releases.
		/// </summary>
		private Vector2 lastDragPoint = Vector2.zero;

		/// <summary>
		/// The dragging finger ID.
		/// </summary>
		private int draggingFingerID = -1;

		/// <summary>
		/// The last known mouse position.
		/// </summary>
		private Vector2 lastMousePosition = Vector2.zero;

		/// <summary>
		/// The last mouse update time.
		/// </summary>
		private float lastMouseUpdate = 0f;


		/// <summary>
		/// Processes when a mouse is present.
		/// </summary>
		private void ProcessMouse()
		{
			// Use current time delta
			// For limited touch input mice
			var mousePos = (Vector2)Input.mousePosition;
			var posDelta = mousePos - lastMousePosition;
			// Measured between calls to this method, so the first delta after frames without it,
			// such as frames with touches, spans the whole gap.
			var timeDelta = Time.realtimeSinceStartup - lastMouseUpdate;
			lastMousePosition = mousePos;
			lastMouseUpdate = Time.realtimeSinceStartup;

			// LMB
			if (!isDragging)
			{
				if (Input.GetMouseButtonDown(0))
				{
					pressedInRegion = false;

					var rectCheck = RectTransformUtility.RectangleContainsScreenPoint(rectTransform, mousePos, regionCamera);
					if (rectCheck == true)
					{
						pressedInRegion = true;
					}
				}

				// Mouse moving and within bounds
				if (Input.GetMouseButton(0) && pressedInRegion)
				{
					// Get x/y dot product between drag direction and allowed directions
					var dragDirection = posDelta / timeDelta / screenDpi;
					var direction = Vector2.Dot(dragDirection.normalized, DragDirection);

					// If dragging in a valid direction
					if (dragDirection.sqrMagnitude >= dragThreshold * dragThreshold && direction >= DragPageDirectionThreshold)
					{
						isDragging = true;
						// -1 marks a mouse drag, so the touch release check never ends it.
						draggingFingerID = -1;
						OnBeginDrag(mousePos);

						lastDragPoint = mousePos;
					}
				}
			}
			else if (Input.GetMouseButton(0))
			{
				// Drag the page if there is a change on the mouse axes
				if (posDelta.sqrMagnitude > 0)
				{
					OnDrag(mousePos);

					lastDragPoint = mousePos;
				}
			}
			else
			{
				isDragging = false;
				draggingFingerID = -1;
				OnEndDrag(lastDragPoint);

				lastDragPoint = Vector2.zero;
			}
		}

		/// <summary>
		/// Called when beginning a drag. This function should be called once when starting a drag.
		/// </summary>
		/// <param name="screenPoint">The absolute input point in screen space.</param>
		private void OnBeginDrag(Vector2 screenPoint)
		{
			// Activate the blocker objects
			if (inputBlocker != null)
			{
				// The blocker stays active from begin to end of the drag. OnEndDrag is its only
				// point of deactivation.
				inputBlocker.SetActive(true);
			}

			if (book != null)
			{
				if (page == PageSide.Left)
				{
					book.OnBeginLeftPageDrag(screenPoint);
				}
				else
				{
					book.OnBeginRightPageDrag(screenPoint, false);
				}
			}
		}

		/// <summary>
		/// Called when ending a drag. This function should be called once when ending a drag.
		/// </summary>
		/// <param name="screenPoint">The absolute input point in screen space.</param>
		private void OnEndDrag(Vector2 screenPoint)
		{
			// Deactivate the blocker objects
			if (inputBlocker != null)
			{
				inputBlocker.SetActive(false);
			}

			if (book != null)
			{
				book.OnEndPageDrag();
			}
		}

		/// <summary>
		/// Called when dragging. This function can be called many times inside of an Update function while dragging.
		/// </summary>
		/// <param name="screenPoint">The absolute input point in screen space.</param>
		private void OnDrag(Vector2 screenPoint)
		{
			if (book != null)
			{
				book.OnPageDrag(screenPoint);
			}
		}
	}
}
