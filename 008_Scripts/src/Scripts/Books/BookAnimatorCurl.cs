using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace WelveTro.Books
{
	/// <summary>
	/// Animator component for the curl animation style.
	/// </summary>
	[RequireComponent(typeof(RectTransform), typeof(Book))]
	public sealed class BookAnimatorCurl : BookAnimator
	{
		/// <summary>
		/// The flip state of the <see cref="BookAnimatorCurl"/> class.
		/// </summary>
		private enum FlipDirection
		{
			None = 0,
			Left = 1,
			Right = 2
		}

		/// <summary>
		/// The approximate time until the page has turned to the destination in seconds.
		/// </summary>
		[Tooltip("The approximate time until the page has turned to the destination in seconds.")]
		[SerializeField]
		private float smoothTime = 0.5f;

		/// <summary>
		/// The time to tween between pages after releasing in seconds.
		/// </summary>
		[Tooltip("The time to tween between pages after releasing in seconds.")]
		[SerializeField]
		private float tweenTime = 0.15f;

		/// <summary>
		/// The parent for the pages.
		/// </summary>
		[Tooltip("The parent for the pages.")]
		[SerializeField]
		private RectTransform pagesParent;

		/// <summary>
		/// The clipping plane transform.
		/// </summary>
		[Tooltip("The clipping plane transform.")]
		[SerializeField]
		private RectTransform clippingPlane;

		/// <summary>
		/// The next page clip transform.
		/// </summary>
		[Tooltip("The next page clip transform.")]
		[SerializeField]
		private RectTransform nextPageClip;

		/// <summary>
		/// The left direction shadow transform.
		/// </summary>
		[Tooltip("The left direction shadow transform.")]
		[SerializeField]
		private RectTransform shadowLeft;

		/// <summary>
		/// The right direction shadow transform.
		/// </summary>
		[Tooltip("The right direction shadow transform.")]
		[SerializeField]
		private RectTransform shadowRight;

		/// <summary>
		/// The image for the left page.
		/// </summary>
		[Tooltip("The image for the left page.")]
		[SerializeField]
		private RawImage leftPageImage;

		/// <summary>
		/// The image for the right page.
		/// </summary>
		[Tooltip("The image for the right page.")]
		[SerializeField]
		private RawImage rightPageImage;

		/// <summary>
		/// The image for the left page on the next side.
		/// </summary>
		[Tooltip("The image for the left page on the next side.")]
		[SerializeField]
		private RawImage nextLeftPageImage;

		/// <summary>
		/// The image for the right page on the next side.
		/// </summary>
		[Tooltip("The image for the right page on the next side.")]
		[SerializeField]
		private RawImage nextRightPageImage;

		/// <summary>
		/// If the shadow effect should be used.
		/// </summary>
		[Tooltip("If the shadow effect should be used.")]
		[SerializeField]
		private bool useShadowEffect = true;

		/// <summary>
		/// The last drag position.
		/// </summary>
		private Vector3 lastDragPosition = Vector3.zero;

		/// <summary>
		/// The relative drag smoothing speed.
		/// </summary>
		private Vector3 dragSmoothVelocity = Vector3.zero;

		/// <summary>
		/// The spine bottom position.
		/// </summary>
		private Vector3 spineBottom = Vector3.zero;

		/// <summary>
		/// The spine top position.
		/// </summary>
		private Vector3 spineTop = Vector3.zero;

		/// <summary>
		/// The corner position.
		/// </summary>
		private Vector3 corner = Vector3.zero;

		/// <summary>
		/// The bottom-left edge position.
		/// </summary>
		private Vector3 edgeBottomLeft = Vector3.zero;

		/// <summary>
		/// The bottom-right edge position.
		/// </summary>
		private Vector3 edgeBottomRight = Vector3.zero;

		/// <summary>
		/// The current page turn destination position.
		/// </summary>
		private Vector3 destinationPosition = Vector3.zero;

		/// <summary>
		/// The rect transform component.
		/// </summary>
		private RectTransform rectTransform = null;

		/// <summary>
		/// The parent canvas component.
		/// </summary>
		private Canvas canvas;

		/// <summary>
		/// The book component.
		/// </summary>
		private Book book = null;

		/// <summary>
		/// If currently dragging.
		/// </summary>
		private bool isDragging = false;

		/// <summary>
		/// If the current dragging input is from hinting.
		/// </summary>
		private bool isHint = false;

		/// <summary>
		/// The animation coroutine.
		/// </summary>
		private Coroutine tweenCoroutine = null;

		/// <summary>
		/// The current flip direction.
		/// </summary>
		private FlipDirection flipDirection = FlipDirection.None;

		/// <summary>
		/// The width of each page in local space units.
		/// </summary>
		private float pageWidthLocalSpace = 0f;

		/// <summary>
		/// The diagonal length of each page, in local space units.
		/// </summary>
		private float diagonalLength = 0f;

		/// <summary>
		/// Returns if this book is currently animating.
		/// </summary>
		public override bool IsAnimating
		{
			get
			{
				return (isDragging || tweenCoroutine != null);
			}
		}

		/// <summary>
		/// Returns if this book is currently being dragged. Dragging one page then releasing it will continue to animate.
		/// </summary>
		public override bool IsDragged
		{
			get
			{
				return isDragging;
			}
		}

		/// <summary>
		/// The current page index.
		/// </summary>
		private int CurrentPageIndex
		{
			get
			{
				return book.CurrentPageIndex;
			}
		}

		/// <summary>
		/// The count of all of the pages.
		/// </summary>
		private int PageCount
		{
			get
			{
				return book.PageCount;
			}
		}


		private void Start()
		{
			rectTransform = transform as RectTransform;
			canvas = GetRootCanvas();
			book = GetComponent<Book>();

			// Set initial setup
			InitialSetup();
		}


		private void Update()
		{
			if (isDragging)
			{
				if (isHint == true)
				{
					UpdateBookHintDragging();
				}
				else
				{
					UpdateBookDragging();
				}
			}
		}

		/// <summary>
		/// Returns the root parent canvas if one exists.
		/// Canvases in sibling objects will be ignored.
		/// </summary>
		/// <returns>The parent canvas component.</returns>
		private Canvas GetRootCanvas()
		{
			Canvas[] parentCanvases = GetComponentsInParent<Canvas>();
			if (parentCanvases.Length > 0)
			{
				return parentCanvases[parentCanvases.Length - 1];
			}

			return null;
		}

		/// <summary>
		/// Sets up the initial page setup.
		/// </summary>
		private void InitialSetup()
		{
			// Get the local scaling of the screen
			float localScaleFactor = 1f;
			if (canvas != null)
			{
				localScaleFactor = canvas.scaleFactor;
			}

			// Calculate the dimensions of the bottom edges
			Rect r = rectTransform.rect;
			var w = (r.width * localScaleFactor - 1f) * 0.5f;
			var h = r.height * localScaleFactor;

			// Disable unused page images
			leftPageImage.gameObject.SetActive(false);
			rightPageImage.gameObject.SetActive(false);

			// Calculate the important anchor points for the curl in world space
			var rootPos = rectTransform.position;
			var spineBottomWorldSpace = rootPos + new Vector3(0.0f, -h * 0.5f, 0.0f);
			var spineTopWorldSpace = rootPos + new Vector3(0.0f, h * 0.5f, 0.0f);
			var edgeBottomLeftWorldSpace = rootPos + new Vector3(-w, -h * 0.5f, 0.0f);
			var edgeBottomRightWorldSpace = rootPos + new Vector3(w, -h * 0.5f, 0.0f);

			// Compute the anchor points in local space
			spineBottom = TransformWorldToLocal(spineBottomWorldSpace);
			spineTop = TransformWorldToLocal(spineTopWorldSpace);
			edgeBottomLeft = TransformWorldToLocal(edgeBottomLeftWorldSpace);
			edgeBottomRight = TransformWorldToLocal(edgeBottomRightWorldSpace);

			// Calculate the widths of the page in local space
			w = w / localScaleFactor;
			h = h / localScaleFactor;

			pageWidthLocalSpace = (spineBottom - edgeBottomRight).magnitude;
			diagonalLength = Mathf.Sqrt((w * w) + (h * h));

			// Set the canvas sizes according to the page dimensions
			clippingPlane.sizeDelta = new Vector2(w * 2.0f, h + w * 2.0f);
			nextPageClip.sizeDelta = new Vector2(w, h + w * 0.6f);
			shadowLeft.sizeDelta = new Vector2(w, h + w * 0.6f);
			shadowRight.sizeDelta = new Vector2(w, h + w * 0.6f);

			// Update the textures
			UpdateTextures();
		}

		/// <summary>
		/// Converts a position in world space to local space relative to the root.
		/// </summary>
		/// <param name="point">The world space position.</param>
		/// <returns>A local space position.</returns>
		private Vector3 TransformWorldToLocal(Vector3 point)
		{
			return (Vector2)rectTransform.InverseTransformPoint(point);
		}

		/// <summary>
		/// Converts a position in screen space to local space relative to the root.
		/// </summary>
		/// <param name="point">The screen space position.</param>
		/// <returns>A local space position.</returns>
		private Vector3 TransformScreenToLocal(Vector3 point)
		{
			Camera renderCamera = null;
			if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
			{
				renderCamera = canvas.worldCamera;
			}

			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, point, renderCamera, out localPoint);
			return localPoint;
		}

		/// <summary>
		/// Updates the left/right page textures depending on the direction, so the correct textures render on the proper sides.
		/// </summary>
		private void UpdateTextures()
		{
			// Load current page's texture
			Texture currentBook = book.GetCurrentTexture();
			Texture transitionBook = book.GetTransitionTexture();

			// Check the current page
			if (flipDirection == FlipDirection.Left)
			{
				// Right page
				rightPageImage.texture = transitionBook;

				// Left page
				leftPageImage.texture = currentBook;

				// Base pages
				nextLeftPageImage.texture = currentBook;
				nextRightPageImage.texture = transitionBook;
			}
			else if (flipDirection == FlipDirection.Right)
			{
				// Right page
				rightPageImage.texture = currentBook;

				// Left page
				leftPageImage.texture = transitionBook;

				// Base pages
				nextLeftPageImage.texture = transitionBook;
				nextRightPageImage.texture = currentBook;
			}
			else
			{
				// Neither page active
				rightPageImage.texture = null;
				leftPageImage.texture = null;

				// Set the base page to the current page
				nextLeftPageImage.texture = currentBook;
				nextRightPageImage.texture = currentBook;
			}
		}

		/// <summary>
		/// Updates the book when actively dragging.
		/// </summary>
		private void UpdateBookDragging()
		{
			destinationPosition = lastDragPosition;
			UpdatePageCurl(destinationPosition);
		}

		/// <summary>
		/// Updates the book when quick hinting.
		/// </summary>
		private void UpdateBookHintDragging()
		{
			destinationPosition = Vector3.SmoothDamp(destinationPosition, lastDragPosition, ref dragSmoothVelocity, smoothTime);
			UpdatePageCurl(destinationPosition);
		}

		/// <summary>
		/// Updates the page curl with the given destination local space position.
		/// </summary>
		/// <param name="destinationPosition">The local space drag position.</param>
		private void UpdatePageCurl(Vector3 destinationPosition)
		{
			if (flipDirection != FlipDirection.Left && flipDirection != FlipDirection.Right)
			{
				return;
			}

			// Set some parameters depending on if we're going left or right
			bool dragLeftPage = (flipDirection == FlipDirection.Left);
			RectTransform pageTransformCur = (dragLeftPage) ? rightPageImage.rectTransform : leftPageImage.rectTransform;
			RectTransform pageTransformInv = (dragLeftPage) ? leftPageImage.rectTransform : rightPageImage.rectTransform;
			RectTransform pageTransformNext = (dragLeftPage) ? nextRightPageImage.rectTransform : nextLeftPageImage.rectTransform;
			RectTransform shadowTransform = (dragLeftPage) ? shadowLeft : shadowRight;
			var rotationOffset = (dragLeftPage) ? 90.0f : -90.0f;
			var edge = (dragLeftPage) ? edgeBottomRight : edgeBottomLeft;

			// Anchor the shadow to the clipping plane so it stays within bounds
			shadowTransform.SetParent(clippingPlane, true);
			shadowTransform.localPosition = Vector3.zero;
			shadowTransform.localEulerAngles = Vector3.zero;
			pageTransformCur.SetParent(clippingPlane, true);
			pageTransformInv.SetParent(pagesParent, true);
			pageTransformNext.SetParent(pagesParent, true);

			// Get the corner with the dragging position
			corner = CalculateCornerPosition(destinationPosition);

			Vector3 t1;
			var angle = CalculateAngle(corner, edge, out t1);

			// Handle extra rotation
			if (flipDirection == FlipDirection.Right)
			{
				if (angle < 0.0f)
				{
					angle += 180.0f;
				}
			}
			else
			{
				if (angle >= -90.0f)
				{
					angle -= 180.0f;
				}
			}

			var t2 = rectTransform.TransformPoint(t1);

			// Set the pivot point
			if (flipDirection == FlipDirection.Left)
			{
				clippingPlane.pivot = new Vector2(1.0f, 0.35f);
			}

			// Position of the page clipping plane
			clippingPlane.eulerAngles = new Vector3(0, 0, angle + rotationOffset);
			clippingPlane.position = t2;

			// Position of the page itself
			var dx = t1.x - corner.x;
			var angle2 = Mathf.Atan2(t1.y - corner.y, dx) * Mathf.Rad2Deg;

			// Another rotation matrix fix
			if (flipDirection == FlipDirection.Right)
			{
				angle2 -= 180.0f;
			}

			pageTransformCur.position = rectTransform.TransformPoint(corner);
			pageTransformCur.eulerAngles = new Vector3(0, 0, angle2);

			// Set the rotation of the next page clipping plane
			nextPageClip.eulerAngles = new Vector3(0, 0, angle + rotationOffset);
			nextPageClip.position = t2;

			// Page textures all have proper pivot, parents, and rotation set now
			pageTransformNext.SetParent(nextPageClip, true);
			pageTransformInv.SetParent(clippingPlane, true);

			pageTransformInv.SetAsFirstSibling();
			shadowTransform.SetParent(pageTransformCur, true);
		}

		/// <summary>
		/// Given the current corner, and the corner it is dragging towards,
		/// compute the angle between them.
		/// Note: This is done in local space, so callers of this function
		/// should use the corners in local space.
		/// </summary>
		/// <param name="corner"></param>
		/// <param name="bookCorner"></param>
		/// <param name="t1"></param>
		/// <returns>Angle in degrees.</returns>
		private float CalculateAngle(Vector3 corner, Vector3 bookCorner, out Vector3 t1)
		{
			// Calculate the middle point between the two points
			Vector3 middle = (corner + bookCorner) * 0.5f;

			// Normalize the X point of the middle
			float dx = bookCorner.x - middle.x;
			float dy = bookCorner.y - middle.y;
			float tanPerp = Mathf.Atan2(dy, dx);
			float normalizedX = middle.x - dy * Mathf.Tan(tanPerp);
			normalizedX = NormalizeX(normalizedX, bookCorner, spineBottom);

			t1 = new Vector3(normalizedX, spineBottom.y, 0);

			// Find the angle between the points
			float dy2 = t1.y - middle.y;
			float dx2 = t1.x - middle.x;
			float deg = Mathf.Atan2(dy2, dx2) * Mathf.Rad2Deg;
			return deg;
		}

		/// <summary>
		/// Ensures the x value is normalized between the book corners.
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="corner"></param>
		/// <param name="spineBottom"></param>
		/// <returns>The normalized x value.</returns>
		private float NormalizeX(float t1, Vector3 corner, Vector3 spineBottom)
		{
			if (t1 > spineBottom.x && spineBottom.x > corner.x)
			{
				return spineBottom.x;
			}

			if (t1 < spineBottom.x && spineBottom.x < corner.x)
			{
				return spineBottom.x;
			}

			return t1;
		}

		/// <summary>
		/// Calculates the corner position.
		/// </summary>
		/// <param name="destinationPosition">compare with this corner position to get the new corner position</param>
		/// <returns>The updated corner position.</returns>
		private Vector3 CalculateCornerPosition(Vector3 destinationPosition)
		{
			Vector3 c;
			var dx = destinationPosition.x - spineBottom.x;
			var radian = Mathf.Atan2(destinationPosition.y - spineBottom.y, dx);
			var t = new Vector3(pageWidthLocalSpace * Mathf.Cos(radian), pageWidthLocalSpace * Mathf.Sin(radian), 0)
				+ spineBottom;

			if ((destinationPosition - spineBottom).magnitude < pageWidthLocalSpace)
			{
				c = destinationPosition;
			}
			else
			{
				c = t;
			}

			dx = c.x - spineTop.x;
			var cRadian = Mathf.Atan2(c.y - spineTop.y, dx);
			Vector2 t1 = new Vector3(diagonalLength * Mathf.Cos(cRadian), diagonalLength * Mathf.Sin(cRadian), 0)
				+ spineTop;

			var dist = (c - spineTop).magnitude;
			if (dist > diagonalLength)
			{
				c = t1;
			}

			return c;
		}

		/// <summary>
		/// Tweens the page the rest of the way to the other side and turns the page.
		/// </summary>
		private void TweenPageForward()
		{
			if (flipDirection == FlipDirection.Left)
			{
				tweenCoroutine = StartCoroutine(TweenPageTo(edgeBottomLeft, tweenTime, () =>
				{
					book.NextPage(true);
					OnTweenFinished();
				}));
			}
			else
			{
				tweenCoroutine = StartCoroutine(TweenPageTo(edgeBottomRight, tweenTime, () =>
				{
					book.PreviousPage(true);
					OnTweenFinished();
				}));
			}
		}

		/// <summary>
		/// Tweens the page back to where it started without turning the page.
		/// </summary>
		private void TweenPageBack()
		{
			if (flipDirection == FlipDirection.Left)
			{
				tweenCoroutine = StartCoroutine(TweenPageTo(edgeBottomRight, tweenTime, OnTweenFinished));
			}
			else
			{
				tweenCoroutine = StartCoroutine(TweenPageTo(edgeBottomLeft, tweenTime, OnTweenFinished));
			}
		}

		/// <summary>
		/// Tweens the page curl towards a destination position.
		/// </summary>
		/// <param name="destination">The local space destination position.</param>
		/// <param name="duration">The duration of the tween in seconds.</param>
		/// <param name="onFinish">Called when the tween has finished.</param>
		private IEnumerator TweenPageTo(Vector3 destination, float duration, Action onFinish)
		{
			Vector3 start = destinationPosition;
			for (float timer = 0f; timer < duration; timer += Time.deltaTime)
			{
				float progress = timer / duration;
				destinationPosition = Vector3.Lerp(start, destination, progress);
				UpdatePageCurl(destinationPosition);
				yield return null;
			}

			destinationPosition = destination;
			UpdatePageCurl(destinationPosition);

			if (onFinish != null)
			{
				onFinish.Invoke();
			}
		}

		/// <summary>
		/// Resets the pages once a tween has finished.
		/// </summary>
		private void OnTweenFinished()
		{
			// Return the pages to their parent
			nextLeftPageImage.transform.SetParent(pagesParent, true);
			leftPageImage.transform.SetParent(pagesParent, true);
			rightPageImage.transform.SetParent(pagesParent, true);
			nextRightPageImage.transform.SetParent(pagesParent, true);

			// Reset the base pages
			nextLeftPageImage.rectTransform.anchoredPosition = Vector2.zero;
			nextLeftPageImage.rectTransform.sizeDelta = Vector2.zero;
			nextLeftPageImage.transform.eulerAngles = Vector3.zero;
			nextLeftPageImage.transform.localScale = Vector3.one;
			nextRightPageImage.rectTransform.anchoredPosition = Vector2.zero;
			nextRightPageImage.rectTransform.sizeDelta = Vector2.zero;
			nextRightPageImage.transform.eulerAngles = Vector3.zero;
			nextRightPageImage.transform.localScale = Vector3.one;

			// Reset the clipping planes
			clippingPlane.eulerAngles = Vector3.zero;
			nextPageClip.eulerAngles = Vector3.zero;

			// Disable the turning pages and shadows
			leftPageImage.gameObject.SetActive(false);
			rightPageImage.gameObject.SetActive(false);
			shadowLeft.gameObject.SetActive(false);
			shadowRight.gameObject.SetActive(false);

			isDragging = false;
			isHint = false;
			flipDirection = FlipDirection.None;
			tweenCoroutine = null;

			UpdateTextures();
		}

		/// <summary>
		/// Sets the page textures to dirty so that they'll redraw.
		/// </summary>
		public override void SetTexturesDirty()
		{
			UpdateTextures();
		}

		/// <summary>
		/// Starts dragging the left page.
		/// </summary>
		/// <returns>True if the left page was able to start dragging,
		/// false otherwise.</returns>
		public override bool DragLeftPage()
		{
			// Check if we're able to turn left
			if (CurrentPageIndex <= 0)
			{
				return false;
			}

			// Stop any current coroutine
			if (tweenCoroutine != null)
			{
				StopCoroutine(tweenCoroutine);
				tweenCoroutine = null;

				OnTweenFinished();
			}

			isDragging = true;
			dragSmoothVelocity = Vector3.zero;
			flipDirection = FlipDirection.Right;
			destinationPosition = edgeBottomLeft;

			// Update based on pivot change
			nextPageClip.pivot = new Vector2(1f, 0.12f);
			clippingPlane.pivot = new Vector2(0f, 0.35f);

			// Setup Page
			rightPageImage.gameObject.SetActive(true);
			rightPageImage.transform.position = nextLeftPageImage.transform.position;
			rightPageImage.transform.eulerAngles = Vector3.zero;
			rightPageImage.transform.SetAsFirstSibling();

			// Flipping page
			leftPageImage.gameObject.SetActive(true);
			leftPageImage.rectTransform.pivot = new Vector2(1f, 0f);
			leftPageImage.transform.position = nextLeftPageImage.transform.position;
			leftPageImage.transform.eulerAngles = Vector3.zero;
			nextRightPageImage.transform.SetAsFirstSibling();

			if (useShadowEffect)
			{
				shadowRight.gameObject.SetActive(true);
			}

			UpdatePageCurl(destinationPosition);
			UpdateTextures();
			return true;
		}

		/// <summary>
		/// Starts dragging the right page.
		/// </summary>
		/// <param name="hint">If the drag is a hint.</param>
		/// <returns>True if the right page was able to start dragging,
		/// false otherwise.</returns>
		public override bool DragRightPage(bool hint)
		{
			// Check if we're able to turn right
			if (CurrentPageIndex >= PageCount - 1)
			{
				return false;
			}

			// Stop any current coroutine
			if (tweenCoroutine != null)
			{
				StopCoroutine(tweenCoroutine);
				tweenCoroutine = null;

				OnTweenFinished();
			}

			if (hint)
			{
				isHint = true;
			}

			isDragging = true;
			dragSmoothVelocity = Vector3.zero;
			flipDirection = FlipDirection.Left;
			destinationPosition = edgeBottomRight;

			// Update based on pivot change
			nextPageClip.pivot = new Vector2(0f, 0.12f);
			clippingPlane.pivot = new Vector2(1f, 0.35f);

			// Setup Page
			leftPageImage.gameObject.SetActive(true);
			leftPageImage.rectTransform.pivot = Vector2.zero;
			leftPageImage.transform.position = nextRightPageImage.transform.position;
			leftPageImage.transform.eulerAngles = Vector3.zero;
			leftPageImage.transform.SetAsFirstSibling();

			// Flipping page
			rightPageImage.gameObject.SetActive(true);
			rightPageImage.transform.position = nextRightPageImage.transform.position;
			rightPageImage.transform.eulerAngles = Vector3.zero;
			nextLeftPageImage.transform.SetAsFirstSibling();

			if (useShadowEffect)
			{
				shadowLeft.gameObject.SetActive(true);
			}

			UpdatePageCurl(destinationPosition);
			UpdateTextures();
			return true;
		}

		/// <summary>
		/// Updates the current drag position.
		/// </summary>
		/// <param name="point">The screen space drag position.</param>
		public override void UpdateDragging(Vector2 point)
		{
			lastDragPosition = TransformScreenToLocal(point);
		}

		/// <summary>
		/// Stops dragging the current page and tweens it to the nearest side.
		/// </summary>
		public override void StopDragging()
		{
			if (!isDragging)
			{
				return;
			}

			// Stop any current coroutine
			if (tweenCoroutine != null)
			{
				StopCoroutine(tweenCoroutine);
				tweenCoroutine = null;

				OnTweenFinished();
			}

			isDragging = false;
			dragSmoothVelocity = Vector3.zero;

			// Check which side the corner is closest to
			float leftDistance = (corner - edgeBottomLeft).sqrMagnitude;
			float rightDistance = (corner - edgeBottomRight).sqrMagnitude;
			if (rightDistance < leftDistance && flipDirection == FlipDirection.Left)
			{
				TweenPageBack();
			}
			else if (rightDistance > leftDistance && flipDirection == FlipDirection.Right)
			{
				TweenPageBack();
			}
			else
			{
				TweenPageForward();
			}
		}
	}
}
